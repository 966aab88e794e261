/*
 * Builds the add-in's About box and trial prompt as auto-sized Windows Forms dialogs.
 * RegistratorInfo carries the product texts and the licensing object. registratorForm stacks
 * labels, links and buttons top to bottom in one flow panel, and the two derived forms fill that
 * panel in their constructors. The licence state comes from the licensing object's Property3,
 * Property4 and Property7, read when a form is built or Register Now is clicked. A missing
 * licensing object shows as an unknown licence with no trial days.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using AdxSBYThread;
using ObroVik.AddIns.Common;
using ObroVik.AddIns.xlSelectSpecialCells;

namespace ObroVik.AddIns.Templates
{
  /// <summary>
  /// What the About box and the trial prompt show: the product, its links and the licensing object.
  /// </summary>
  public class RegistratorInfo
  {
    public readonly string ProductName, SupportMail, HomePage, BuyPage, Version, HelpFile;
    public readonly SBYThreadClass AppObject;

    public RegistratorInfo(string productName, string supportMail, string homePage, string buyPage,
      string version, string helpFile, SBYThreadClass appObject)
    {
      ProductName = productName;
      SupportMail = supportMail;
      HomePage = homePage;
      BuyPage = buyPage;
      Version = version;
      HelpFile = helpFile;
      AppObject = appObject;
    }

    public int TrialDays
    {
      // With no licensing object this counts as zero days, so the trial prompt then shows the
      // expired message and disables Continue.
      get { return AppObject != null ? AppObject.Property7 : 0; }
    }
  }

  /// <summary>
  /// A dialog of lines, links and buttons, laid out from top to bottom.
  /// </summary>
  public class registratorForm : Form
  {
    protected readonly RegistratorInfo Info;
    private readonly FlowLayoutPanel panel = new FlowLayoutPanel();

    protected registratorForm(RegistratorInfo info, string caption)
    {
      Info = info;
      Text = caption;
      FormBorderStyle = FormBorderStyle.FixedDialog;
      StartPosition = FormStartPosition.CenterScreen;
      MinimizeBox = MaximizeBox = ShowInTaskbar = false;
      // The form and the panel both auto-size, so the dialog fits whatever the derived
      // constructors add after this constructor has run.
      AutoSize = true;
      AutoSizeMode = AutoSizeMode.GrowAndShrink;
      panel.FlowDirection = FlowDirection.TopDown;
      panel.AutoSize = true;
      panel.Padding = new Padding(10);
      Controls.Add(panel);
    }

    protected void AddLabel(string text)
    {
      panel.Controls.Add(new Label { Text = text, AutoSize = true });
    }

    protected void AddLink(string text, string url)
    {
      LinkLabel link = new LinkLabel { Text = text, AutoSize = true };
      link.Click += delegate
      {
        // A URL that cannot be started is only logged with its address, and the dialog stays open.
        try { Process.Start(url); }
        catch (Exception ex) { Log.AddException(" #### Open " + url, ex.Message); }
      };
      panel.Controls.Add(link);
    }

    protected Button AddButton(string text, DialogResult result)
    {
      Button button = new Button { Text = text, DialogResult = result };
      panel.Controls.Add(button);
      return button;
    }
  }

  public class aboutForm : registratorForm
  {
    public aboutForm(RegistratorInfo info) : base(info, "About " + info.ProductName)
    {
      AddLabel(info.ProductName);
      AddLabel("Version " + info.Version);
      // Activated is tested before registered, so an object that reports both shows as activated.
      // Days left appear only when neither flag is set.
      if (info.AppObject == null) AddLabel("Licence: unknown");
      else if (info.AppObject.Property4) AddLabel("Licence: activated");
      else if (info.AppObject.Property3) AddLabel("Licence: registered");
      else AddLabel("Licence: trial, " + info.TrialDays + " days left");
      AddLink("Visit the product site", info.HomePage);
      AddLink("Purchase", info.BuyPage);
      AddLink("Mail to support", info.SupportMail);
      // The single OK button is both the Accept and the Cancel button, so Enter and Escape both
      // close the box with OK.
      AcceptButton = CancelButton = AddButton(Consts.vBtnOk, DialogResult.OK);
    }
  }

  /// <summary>
  /// The trial prompt: Continue while trial days are left, Register Now to activate, Close to cancel.
  /// </summary>
  public class trialForm : registratorForm
  {
    public trialForm(RegistratorInfo info) : base(info, info.ProductName)
    {
      AddLabel(info.TrialDays > 0 ? "Your trial period ends in " + info.TrialDays + " days." : Consts.msgTrialExpired);
      AddButton(Consts.vBtnContinue, DialogResult.OK).Enabled = info.TrialDays > 0;
      // DialogResult.None keeps the prompt open after this click. Only when Property4 is true
      // after Method2 does setting OK close a form shown with ShowDialog.
      AddButton(Consts.vBtnRegister, DialogResult.None).Click += delegate
      {
        if (info.AppObject == null) return;
        info.AppObject.Method2(info.ProductName, info.HelpFile, "Excel");
        if (info.AppObject.Property4) DialogResult = DialogResult.OK;
      };
      CancelButton = AddButton(Consts.vBtnClose, DialogResult.Cancel);
    }
  }
}
