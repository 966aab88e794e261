/*
 * Wraps one SBYThreadClass COM object that reports activation, registration and trial state, and
 * uses it to show the about and trial dialogs and to build a support mail link. The constructor
 * creates the object and calls Method1 on it. If creation throws, the user sees an error box and
 * the field stays null, and the flag properties, TrialDays, Activate and Dispose then fall back to
 * false or 0, or skip their call. Each dialog method builds a RegistratorInfo from fixed strings,
 * GenerateSupportMail's result and the same object, then shows a modal form and disposes it.
 */
namespace ObroVik.AddIns.xlSelectSpecialCells
{
  using System;
  using System.Resources;
  using System.Reflection;
  using System.Windows.Forms;
  using System.Runtime.InteropServices;
  using System.Security.Permissions;
  
  using Excel = Microsoft.Office.Interop.Excel;
  using ObroVik;
  using AddInXLSP = ObroVik.AddIns.xlSelectSpecialCells;
  using ObroVik.XL;
  using System.Globalization;
  using ObroVik.AddIns.Common.XL;
  using ObroVik.AddIns.Templates;
  using ObroVik.AddIns.Common.Windows;
  using Office = Microsoft.Office.Core;
  using AdxSBYThread;
  using ObroVik.AddIns;

  #region AdxThreadInfo
  internal class AdxThreadInfo: IDisposable 
  {
    #region Fields
    /// <summary>
    /// Null when creation failed in the constructor; the flags, TrialDays, Activate and Dispose
    /// check for that, while AppObject and the dialog methods pass the value on as it is.
    /// </summary>
    private SBYThreadClass appObject;
    #endregion
    internal SBYThreadClass AppObject
    {
      get { return appObject; }
    }
    internal string HelpString
    {
      get { return Consts.ProductHelpFilePath;}
    }
    internal bool ActivatedVersion
    {
      get
      {
        // True only when the object exists and its Property4 is true, so a failed creation reads
        // as not activated.
        return (this.appObject != null && appObject.Property4); 
      }
    }
    internal bool RegisteredVersion
    {
      get
      {
        // Same null guard as ActivatedVersion, reading Property3 instead.
        return (this.appObject != null && appObject.Property3);
      }
    }
    internal int TrialDays
    {
      get 
      {
        // Property7 is returned unchanged; 0 covers both a missing object and a real zero, so
        // callers cannot tell these apart.
        if (this.appObject != null)
        {
          return appObject.Property7;
        }
        return 0;
      }
    }
    internal AdxThreadInfo()
    {
      try
      {
        appObject = new SBYThreadClass();
      }
      catch
      {
        // Any exception from creating the COM object ends here after this message, so loading
        // continues with appObject null.
        MessageBox.Show(Consts.msgAdxThreadError, "Select Special Cells for Microsoft Excel",
        MessageBoxButtons.OK, MessageBoxIcon.Error);
        appObject = null;
      }
      if( appObject != null)
      {
        // Runs only on a created object; the first argument is the same text that follows
        // SOFTWARE\ in Consts.ProductRegistryKey.
        appObject.Method1(@"ObroVik\Select Special Cells for Excel", "ESLS2");
      }
    }
    
    /// <summary>
    /// Explicit implementation, so it runs only through an IDisposable reference or a using block;
    /// Method3 is called while the reference is still held, before it is handed to the release
    /// helper.
    /// </summary>
    void IDisposable.Dispose()
    {
      if (appObject != null)
      {
        appObject.Method3();
        Common.adxUtils.ReleaseComObject(appObject);
      }
    }
    /// <summary>
    /// Builds a mailto URI whose subject and body carry the add-in version and activation suffix,
    /// the Excel name, bitness, version and service pack, language pack use, Excel and user locales
    /// and the OS version.
    /// </summary>
    internal string GenerateSupportMail()
    {
      string pName = "PridaTix Select Special Cells for Microsoft Excel";
      Assembly assembly = Assembly.GetExecutingAssembly();
      string ver = assembly.GetName().Version.ToString();
      bool IsActivated = this.ActivatedVersion;
      string xPattern = "mailto:{0}?subject={1}&body={2}";
      string xMail = "support@pridatix";
      string xSubject = Uri.EscapeUriString(
        string.Format("{0} version {1}/{2}",
          pName,
          ver + Consts.RegSuffixes[IsActivated ? 2 : 1],
          adxExcelUtils.Application.ProductVersion));
      // "MUI Pack " is added only when Excel's UI language ID differs from its help language ID;
      // the user locale comes from GetUserDefaultLCID turned into a CultureInfo, shown next to
      // Excel's own culture.
      string xBody = string.Format("{0} ({1})\n{2}{3} ({4}) {5}, {6}Locale - {7}\n{8}, User locale - {9}",
        pName,
        ver + Consts.RegSuffixes[IsActivated ? 2 : 1],
        adxExcelUtils.Application.ProductName,
        adxExcelUtils.Application.Is64bit ? " 64-bit" : string.Empty,
        adxExcelUtils.Application.ProductVersion,
        adxExcelUtils.Application.ProductServicePack,
        (adxExcelUtils.Application.excelApp.LanguageSettings.get_LanguageID(Office.MsoAppLanguageID.msoLanguageIDUI) != adxExcelUtils.Application.excelApp.LanguageSettings.get_LanguageID(Office.MsoAppLanguageID.msoLanguageIDHelp)) ? "MUI Pack " : string.Empty,
        adxExcelUtils.Application.excelCulture.EnglishName,
        Environment.OSVersion.VersionString,
        new CultureInfo((int)WinAPI.GetUserDefaultLCID()).EnglishName);
      // The subject was escaped when built and the body is escaped here; the address and the
      // pattern are inserted as they are.
      return string.Format(xPattern,
        xMail,
        xSubject,
        Uri.EscapeUriString(xBody));
    }
    
    internal DialogResult ShowAboutForm()
    {
      Assembly assembly = Assembly.GetExecutingAssembly();
      string ver = assembly.GetName().Version.ToString();
      RegistratorInfo regInfo = new RegistratorInfo(
        "PridaTix Select Special Cells for Microsoft Excel",
        GenerateSupportMail(),
        "http://www.pridatix/excel-select-special-cells/index.php?r1=visitsite&r2=xl-select-special-cells&r3=about",
        "http://www.pridatix/purchase/index.php?r1=purchase&r2=xl-select-special-cells&r3=about",
        ver,
        this.HelpString,
        this.appObject);

      aboutForm frmAbout = new aboutForm(regInfo);
      DialogResult dr = frmAbout.ShowDialog();
      // A form shown with ShowDialog is not disposed when it closes, so it is disposed here once
      // the modal loop returns.
      frmAbout.Dispose();
      return dr;
    }

    internal DialogResult ShowAboutForm(Control centerInControl)
    {
      Assembly assembly = Assembly.GetExecutingAssembly();
      string ver = assembly.GetName().Version.ToString();
      RegistratorInfo regInfo = new RegistratorInfo(
        "PridaTix Select Special Cells for Microsoft Excel",
        GenerateSupportMail(),
        "http://www.pridatix/excel-select-special-cells/index.php?r1=visitsite&r2=xl-select-special-cells&r3=about",
        "http://www.pridatix/purchase/index.php?r1=purchase&r2=xl-select-special-cells&r3=about",
        ver,
        this.HelpString,
        this.appObject);

      aboutForm frmAbout = new aboutForm(regInfo);
      // Location is honoured only with a Manual start position; the form is centred over the
      // control's client area in screen coordinates, e.g. client left 100, width 800 and form
      // width 400 give Left = 100 + (800 - 400) / 2 = 300, and a form wider than the control
      // starts left of it.
      frmAbout.StartPosition = FormStartPosition.Manual;
      System.Drawing.Rectangle bounds = centerInControl.RectangleToScreen(centerInControl.ClientRectangle);
      frmAbout.Location = new System.Drawing.Point(bounds.Left + (bounds.Width - frmAbout.Width) / 2, bounds.Top + (bounds.Height - frmAbout.Height) / 2);
      DialogResult dr = frmAbout.ShowDialog();
      frmAbout.Dispose();
      return dr;
    }
    internal DialogResult ShowTrialForm()
    {
      // Same as the about forms, except that Consts.ReleaseGUID goes into the slot where they pass
      // the assembly version string.
      RegistratorInfo regInfo = new RegistratorInfo(
        "PridaTix Select Special Cells for Microsoft Excel",
        GenerateSupportMail(),
        "http://www.pridatix/excel-select-special-cells/index.php?r1=visitsite&r2=xl-select-special-cells&r3=about",
        "http://www.pridatix/purchase/index.php?r1=purchase&r2=xl-select-special-cells&r3=about",
        Consts.ReleaseGUID,
        this.HelpString,
        this.appObject);

      trialForm frmTrial = new trialForm(regInfo);
      DialogResult dr = frmTrial.ShowDialog();
      frmTrial.Dispose();
      return dr;
    }
    internal void Activate()
    {
      if (this.appObject != null)
      {
        // Calls Method2 by late binding through reflection with the display name, help path and
        // "Excel"; a missing or mismatched Method2 shows up only at run time as an exception from
        // InvokeMember.
        this.appObject.GetType().InvokeMember(@"Method2",
          BindingFlags.InvokeMethod, null, this.appObject,
          new object[] { @"Select Special Cells for Microsoft Excel",
            Consts.ProductHelpFilePath,
            "Excel"
          });
      }
    }
  };
  #endregion
}
