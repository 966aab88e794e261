// Stand-in for the ObroVik.MSO / ObroVik.XL add-in framework: the add-in module, its registration and loader,
// ribbon and command bar controls, Excel application events and Excel task panes, with just the members the
// add-in calls. The host program (the example) loads registered modules with ADXAddinModule.Load and fires
// the clicks of their controls with Press.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.Win32;
using Excel = Microsoft.Office.Interop.Excel;

namespace ObroVik.MSO
{
  public enum ADXOfficeHostApp { ohaExcel }
  public enum ADXRibbons { supportExcelRibbon }
  public enum ADXRibbonXControlSize { controlSizeRegular, controlSizeLarge }
  public enum ADXMsoButtonStyle { adxMsoButtonIcon, adxMsoButtonIconAndCaption }
  public enum ADXMsoButtonState { adxMsoButtonUp, adxMsoButtonDown }
  public enum OfficeColorScheme { Blue, Silver, Black }

  public delegate void ADXEvents_EventHandler(object sender, EventArgs e);
  public delegate void ADXError_EventHandler(ADXErrorEventArgs e);
  public delegate void OfficeColorSchemeChanged_EventHandler(object sender, OfficeColorScheme theme);
  public delegate void ADXRibbonOnAction_EventHandler(object sender, IRibbonControl control, bool pressed);
  public delegate void ADXClick_EventHandler(object sender);
  public delegate void ADXExcelSheet_EventHandler(object sender, object sheet, object range);
  public delegate void ADXHostActiveObject_EventHandler(object sender, object hostObj);
  public delegate void ADXHostWindow_EventHandler(object sender, object hostObj, object window);

  public class ADXErrorEventArgs : EventArgs
  {
    public ADXErrorEventArgs(Exception error) { ADXError = error; }
    public Exception ADXError { get; }
    public bool Handled { get; set; }
  }

  public interface IRibbonControl { string Id { get; } }

  public class ADXAddinModule : Component
  {
    private const string AddinsKey = @"Software\Microsoft\Office\Excel\Addins\";
    private const string ClassesKey = @"Software\Classes\";

    public ADXAddinModule() { CurrentInstance = this; }

    public static ADXAddinModule CurrentInstance { get; private set; }
    public string AddinName { get; set; }
    public string Description { get; set; }
    public string Namespace { get; set; }
    public ADXOfficeHostApp SupportedApps { get; set; }
    public bool RegisterForAllUsers { get; set; }
    public object HostApplication { get; private set; }
    public int HostMajorVersion => (int)double.Parse(((Excel._Application)HostApplication).Version, CultureInfo.InvariantCulture);
    /// <summary>The module's own key under HKEY_CURRENT_USER, created at registration.</summary>
    public string RegistryKey => @"Software\ObroVik\" + AddinName;
    public OfficeColorScheme OfficeColorScheme { get; private set; }

    public event ADXEvents_EventHandler AddinInitialize, AddinStartupComplete, AddinBeginShutdown;
    public event ADXError_EventHandler OnError;
    public event OfficeColorSchemeChanged_EventHandler OfficeColorSchemeChanged;

    public virtual IContainer GetContainer() => null;
    public virtual void UninstallControls() { }

    private static string ProgId(Type t) => t.GetCustomAttribute<ProgIdAttribute>()?.Value ?? t.FullName;

    /// <summary>Registers the module for Excel under HKEY_CURRENT_USER: the add-in key Excel reads, and the class that the loader creates.</summary>
    public static void ADXRegister(Type t)
    {
      var module = (ADXAddinModule)Activator.CreateInstance(t);
      using (RegistryKey key = Registry.CurrentUser.CreateSubKey(AddinsKey + ProgId(t)))
      {
        key.SetValue("LoadBehavior", 3, RegistryValueKind.DWord);
        key.SetValue("FriendlyName", module.AddinName);
        key.SetValue("Description", module.Description);
      }
      using (RegistryKey key = Registry.CurrentUser.CreateSubKey(ClassesKey + ProgId(t)))
      {
        // The class name and the assembly path sit directly under the ProgId key. A COM
        // registration keeps a CLSID there that leads to an InprocServer32 entry, and Load in this
        // stub creates the class by reflection rather than through COM.
        key.SetValue("Class", t.FullName);
        key.SetValue("CodeBase", t.Assembly.Location);
      }
      Registry.CurrentUser.CreateSubKey(module.RegistryKey).Close();
      Console.WriteLine("Registered " + ProgId(t));
    }

    public static void ADXUnregister(Type t)
    {
      Registry.CurrentUser.DeleteSubKeyTree(AddinsKey + ProgId(t), false);
      Registry.CurrentUser.DeleteSubKeyTree(ClassesKey + ProgId(t), false);
      Console.WriteLine("Unregistered " + ProgId(t));
    }

    /// <summary>The loader Excel calls: creates each registered module and connects it, lets the host open its
    /// files, then completes the start-up. Quitting Excel raises AddinBeginShutdown.</summary>
    public static List<ADXAddinModule> Load(Excel._Application app, Action openFiles)
    {
      var modules = new List<ADXAddinModule>();
      using (RegistryKey addins = Registry.CurrentUser.OpenSubKey(AddinsKey))
        foreach (string progId in addins?.GetSubKeyNames() ?? new string[0])
          using (RegistryKey key = addins.OpenSubKey(progId))
          using (RegistryKey cls = Registry.CurrentUser.OpenSubKey(ClassesKey + progId))
          {
            if (!Equals(key.GetValue("LoadBehavior"), 3) || cls == null) continue;
            var module = (ADXAddinModule)Assembly.LoadFrom((string)cls.GetValue("CodeBase")).CreateInstance((string)cls.GetValue("Class"));
            module.HostApplication = app;
            foreach (var events in module.Components.OfType<ADXExcelAppEvents>()) events.Connect(app, module);
            module.Run(() => module.AddinInitialize?.Invoke(module, EventArgs.Empty));
            app.Quitting += () => module.Run(() => module.AddinBeginShutdown?.Invoke(module, EventArgs.Empty));
            modules.Add(module);
          }
      openFiles();
      foreach (var module in modules)
      {
        module.Run(() => module.AddinStartupComplete?.Invoke(module, EventArgs.Empty));
        foreach (var manager in module.Components.OfType<XL.ADXExcelTaskPanesManager>()) manager.CreatePanes();
      }
      return modules;
    }

    public IEnumerable<object> Components => GetContainer()?.Components.Cast<object>() ?? new object[0];

    /// <summary>Office's colour scheme changed: the module takes it and raises OfficeColorSchemeChanged.</summary>
    public void ChangeOfficeColorScheme(OfficeColorScheme scheme)
    {
      OfficeColorScheme = scheme;
      Run(() => OfficeColorSchemeChanged?.Invoke(this, scheme));
    }

    /// <summary>Runs an add-in handler; what it throws goes to OnError.</summary>
    internal void Run(Action handler)
    {
      try { handler(); }
      catch (Exception ex)
      {
        var e = new ADXErrorEventArgs(ex is TargetInvocationException && ex.InnerException != null ? ex.InnerException : ex);
        OnError?.Invoke(e);
        if (!e.Handled) Console.WriteLine("Add-in error: " + e.ADXError);
      }
    }
  }

  /// <summary>What ribbon and command bar controls share.</summary>
  public class ADXControl : Component, IRibbonControl
  {
    public ADXControl(IContainer container) { container.Add(this); }
    public string Caption { get; set; }
    public string Id { get; set; }
    public string ControlTag { get; set; }
    public List<ADXControl> Controls { get; } = new List<ADXControl>();
    public ADXRibbons Ribbons { get; set; }
    public int Image { get; set; }
    public ImageList ImageList { get; set; }
    public Color ImageTransparentColor { get; set; }
    public int UpdateCounter { get; set; }
    public bool Enabled { get; set; } = true;

    /// <summary>The user clicks the control in Excel; a disabled control does nothing.</summary>
    public void Press()
    {
      if (!Enabled) { Console.WriteLine(Caption + ": disabled"); return; }
      ADXAddinModule.CurrentInstance.Run(OnPress);
    }
    protected virtual void OnPress() { }
  }

  public class ADXRibbonTab : ADXControl
  {
    public ADXRibbonTab(IContainer container) : base(container) { }
    public bool Shared { get; set; }
  }

  public class ADXRibbonGroup : ADXControl
  {
    public ADXRibbonGroup(IContainer container) : base(container) { }
  }

  public class ADXRibbonButton : ADXControl
  {
    public ADXRibbonButton(IContainer container) : base(container) { }
    public string ScreenTip { get; set; }
    public ADXRibbonXControlSize Size { get; set; }
    public bool Pressed { get; set; }
    public event ADXRibbonOnAction_EventHandler OnClick;
    protected override void OnPress() => OnClick?.Invoke(this, this, Pressed);
  }

  public class ADXCommandBar : ADXControl
  {
    public ADXCommandBar(IContainer container) : base(container) { }
    public string CommandBarName { get; set; }
    public string CommandBarTag { get; set; }
    public ADXOfficeHostApp SupportedApps { get; set; }
  }

  public class ADXCommandBarPopup : ADXControl
  {
    public ADXCommandBarPopup(IContainer container) : base(container) { }
    public int AfterID { get; set; }
  }

  public class ADXCommandBarButton : ADXControl
  {
    public ADXCommandBarButton(IContainer container) : base(container) { }
    public bool BeginGroup { get; set; }
    public ADXMsoButtonStyle Style { get; set; }
    public string TooltipText { get; set; }
    public ADXMsoButtonState State { get; set; }
    public event ADXClick_EventHandler Click;
    protected override void OnPress() => Click?.Invoke(this);
  }

  /// <summary>Re-raises the Excel application's events to the module.</summary>
  public class ADXExcelAppEvents : Component
  {
    public ADXExcelAppEvents(IContainer container) { container.Add(this); }
    public event ADXExcelSheet_EventHandler SheetSelectionChange;
    public event ADXHostActiveObject_EventHandler SheetActivate;
    public event ADXHostWindow_EventHandler WindowActivate, WindowDeactivate, WindowResize;

    internal void Connect(Excel._Application app, ADXAddinModule module)
    {
      app.SheetSelectionChange += (sh, r) => module.Run(() => SheetSelectionChange?.Invoke(this, sh, r));
      app.SheetActivate += sh => module.Run(() => SheetActivate?.Invoke(this, sh));
      app.WindowActivate += (wb, wn) => module.Run(() => WindowActivate?.Invoke(this, wb, wn));
      app.WindowDeactivate += (wb, wn) => module.Run(() => WindowDeactivate?.Invoke(this, wb, wn));
      app.WindowResize += (wb, wn) => module.Run(() => WindowResize?.Invoke(this, wb, wn));
    }
  }
}

namespace ObroVik.XL
{
  using ObroVik.MSO;

  [Flags] public enum ADXExcelAllowedDropPositions { adxExcelTaskPaneLeft = 1, adxExcelTaskPaneRight = 2 }
  public enum ADXExcelTaskPanePosition { adxExcelTaskPaneLeft, adxExcelTaskPaneRight }

  public class ADXBeforeTaskPaneInstanceCreateEventArgs : EventArgs { public bool Cancel { get; set; } }
  public class ADXAfterTaskPaneShowEventArgs : EventArgs { }
  public class ADXAfterTaskPaneHideEventArgs : EventArgs { }
  public delegate void ADXBeforeTaskPaneInstanceCreateEventHandler(object sender, ADXBeforeTaskPaneInstanceCreateEventArgs e);
  public delegate void ADXAfterTaskPaneShowEventHandler(object sender, ADXAfterTaskPaneShowEventArgs e);
  public delegate void ADXAfterTaskPaneHideEventHandler(object sender, ADXAfterTaskPaneHideEventArgs e);

  public class ADXExcelTaskPanesManager : Component
  {
    private ADXAddinModule owner;
    public ADXExcelTaskPanesManager(IContainer container) { container.Add(this); }
    public List<ADXExcelTaskPanesCollectionItem> Items { get; } = new List<ADXExcelTaskPanesCollectionItem>();
    public event ADXBeforeTaskPaneInstanceCreateEventHandler ADXBeforeTaskPaneInstanceCreate;
    public void SetOwner(ADXAddinModule module) { owner = module; }

    /// <summary>The manager's own creation of its panes, which a handler may cancel.</summary>
    internal void CreatePanes()
    {
      foreach (var item in Items)
      {
        var e = new ADXBeforeTaskPaneInstanceCreateEventArgs();
        owner.Run(() => ADXBeforeTaskPaneInstanceCreate?.Invoke(this, e));
        if (!e.Cancel && item.TaskPaneInstance == null) item.CreateTaskPane();
      }
    }
  }

  public class ADXExcelTaskPanesCollectionItem : Component
  {
    public ADXExcelTaskPanesCollectionItem(IContainer container) { container.Add(this); }
    public ADXExcelAllowedDropPositions AllowedDropPositions { get; set; }
    public bool AlwaysShowHeader { get; set; }
    public bool CloseButton { get; set; }
    public bool IsDragDropAllowed { get; set; }
    public bool IsHiddenStateAllowed { get; set; }
    public ADXExcelTaskPanePosition Position { get; set; }
    public string TaskPaneClassName { get; set; }
    public bool UseOfficeThemeForBackground { get; set; }
    public ADXExcelTaskPane TaskPaneInstance { get; private set; }

    internal void CreateTaskPane()
    {
      TaskPaneInstance = (ADXExcelTaskPane)ADXAddinModule.CurrentInstance.GetType().Assembly.CreateInstance(TaskPaneClassName);
    }
  }

  /// <summary>An Excel task pane, here a borderless window of its own.</summary>
  public class ADXExcelTaskPane : Form
  {
    public ADXExcelTaskPane() { FormBorderStyle = FormBorderStyle.None; ShowInTaskbar = false; }
    public event ADXAfterTaskPaneShowEventHandler ADXAfterTaskPaneShow;
    public event ADXAfterTaskPaneHideEventHandler ADXAfterTaskPaneHide;
    public event ADXSplitterMoveEventHandler ADXSplitterMove;
    public bool Active { get; private set; }

    public new void Show()
    {
      base.Show();
      Console.WriteLine("Task pane shown: " + Text);
      ADXAfterTaskPaneShow?.Invoke(this, new ADXAfterTaskPaneShowEventArgs());
    }

    public new void Hide()
    {
      Active = false;
      base.Hide();
      Console.WriteLine("Task pane hidden: " + Text);
      ADXAfterTaskPaneHide?.Invoke(this, new ADXAfterTaskPaneHideEventArgs());
    }

    public new void Activate()
    {
      base.Activate();
      Active = true;
    }

    /// <summary>The user drags the splitter: a width change of the shown pane that a handler may cancel.</summary>
    protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
    {
      if (Visible && width != Width)
      {
        var e = new ADXSplitterMoveEventArgs { NewRegionSize = new Size(width, height) };
        ADXSplitterMove?.Invoke(this, e);
        if (e.Cancel) return;
      }
      base.SetBoundsCore(x, y, width, height, specified);
    }

    public delegate void ADXSplitterMoveEventHandler(object sender, ADXSplitterMoveEventArgs e);
    public class ADXSplitterMoveEventArgs : EventArgs
    {
      public Size NewRegionSize { get; set; }
      public bool Cancel { get; set; }
    }
  }
}
