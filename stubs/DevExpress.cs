// Stand-in for the DevExpress libraries: just the members the add-in calls. The editors are thin subclasses of
// the matching Windows Forms controls; a skin is only a name that the look-and-feel objects keep.
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.LookAndFeel;

namespace DevExpress.UserSkins
{
  /// <summary>The add-in's own skins.</summary>
  public class IxnenexSP
  {
    public static readonly string[] Skins = { "Ixnenex_MetroXL", "Ixnenex_Blue1", "Ixnenex_Silver1", "Ixnenex_Black1" };
  }
}

namespace DevExpress.Skins
{
  public class SkinManager
  {
    public static SkinManager Default { get; } = new SkinManager();
    internal readonly List<string> Skins = new List<string> { "DevExpress Style" };
    public void RegisterAssembly(Assembly assembly)
    {
      if (assembly == typeof(UserSkins.IxnenexSP).Assembly) Skins.AddRange(UserSkins.IxnenexSP.Skins);
    }
  }
}

namespace DevExpress.LookAndFeel
{
  public class UserLookAndFeel
  {
    public static UserLookAndFeel Default { get; } = new UserLookAndFeel();
    public string SkinName { get; set; } = "DevExpress Style";
    /// <summary>Takes a registered skin; an unknown name leaves the skin as it is.</summary>
    public void SetSkinStyle(string skinName)
    {
      if (Skins.SkinManager.Default.Skins.Contains(skinName)) SkinName = skinName;
    }
  }

  public class DefaultLookAndFeel : Component
  {
    public DefaultLookAndFeel(IContainer container) { container.Add(this); }
    public UserLookAndFeel LookAndFeel => UserLookAndFeel.Default;
  }
}

namespace DevExpress.XtraEditors
{
  public static class XtraMessageBox
  {
    public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
    {
      // Unlike the DevExpress box, this one also prints the caption and the trimmed text to the
      // console before it shows a plain Windows Forms box.
      System.Console.WriteLine("[" + caption + "] " + text.Trim());
      return MessageBox.Show(text, caption, buttons, icon);
    }
  }

  public class XtraUserControl : UserControl
  {
    /// <summary>
    /// This copies the default skin once. DevExpress controls follow later changes of the default
    /// skin unless told otherwise.
    /// </summary>
    public UserLookAndFeel LookAndFeel { get; } = new UserLookAndFeel { SkinName = UserLookAndFeel.Default.SkinName };
  }

  public class SimpleButton : Button { }
  public class TextEdit : TextBox { }
  public class PanelControl : Panel { }
  public class HyperlinkLabelControl : LinkLabel { }

  public class LabelControl : Label
  {
    public bool AllowHtmlString { get; set; }
  }

  public class CheckButton : CheckBox
  {
    public CheckButton() { Appearance = Appearance.Button; }
  }

  public class CheckEdit : CheckBox
  {
    public CheckEdit Properties => this;
    public string Caption { get => Text; set => Text = value; }
  }

  public class ComboBoxEdit : ComboBox
  {
    public ComboBoxEdit() { DropDownStyle = ComboBoxStyle.DropDownList; }
    public ComboBoxEdit Properties => this;
  }
}
