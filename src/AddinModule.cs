/*
 * Excel add-in module that puts a "Select Special Cells" command on a ribbon tab, a classic
 * toolbar and a worksheet menu, and turns one task pane on or off when any of the three is
 * clicked. AddinInitialize runs first: it switches the thread culture to Excel's UI language,
 * initializes adxExcelUtils and applies a DevExpress skin. AddinStartupComplete then creates the
 * registry helper, checks the Excel version, and shows the first-start and trial forms. Automatic
 * task pane creation is cancelled, so the pane exists only after a click passes the licence check
 * in ActivateTaskPane and ShowPane creates it through reflection. Excel window and sheet events
 * enable or disable the buttons and pass selection and sheet changes on to the pane once it
 * exists.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using ObroVik.MSO;
using ObroVik.XL;
using Excel = Microsoft.Office.Interop.Excel;
using Office = Microsoft.Office.Core;
using System.ComponentModel;
using DevExpress.LookAndFeel;
using DevExpress.UserSkins;
using DevExpress.XtraEditors;
using System.IO;
using ObroVik.AddIns.Common;
using ObroVik.AddIns.Common.XL;

namespace ObroVik.AddIns.xlSelectSpecialCells {
  /// <summary>
  ///   OBROVIK ADD-IN
  /// </summary>
  [ProgId("xlSelectSpecialCells.AddinModule")]
  [Guid("9F2B5393-7E08-4CAE-886D-845A7AF66401")]
  public class AddinModule : ADXAddinModule {
    public int excelVersion = 0;

    /// <summary>
    /// Created in AddinStartupComplete from the module's registry key. ShowHelpAbout reads and
    /// clears its FirstStart flag, so it must not run before that assignment.
    /// </summary>
    internal adxRegistry Reg;

    #region Cultures

    /// <summary>
    /// Holds the thread culture as it was before AddinInitialize replaced it. newCulture holds the
    /// replacement, built from Excel's UI language ID.
    /// </summary>
    private System.Globalization.CultureInfo OldCulture = null;    
    private System.Globalization.CultureInfo newCulture = null;

    #endregion
    private ObroVik.MSO.ADXRibbonGroup rgSelectSpecialCells;
    private ObroVik.MSO.ADXRibbonButton rbSelectSpecialCells;
    private ObroVik.MSO.ADXCommandBar adxCommandBar;
    private ObroVik.MSO.ADXCommandBarButton cbSelectSpecialCells;
    private System.Windows.Forms.ImageList imageList16;
    private System.Windows.Forms.ImageList imageList32;
    private ObroVik.MSO.ADXCommandBar cmdIxnenexMenu;
    private ObroVik.MSO.ADXCommandBarPopup cmdIxnenexPopupMenu;
    private ObroVik.MSO.ADXCommandBarPopup cmdIxnenexToolboxPopupMenu;
    private ObroVik.MSO.ADXCommandBarButton mbSelectSpecialCells;
    private ObroVik.MSO.ADXExcelAppEvents adxExcelEvents;
    private ObroVik.MSO.ADXRibbonTab adxRibbonTab;
    internal DevExpress.LookAndFeel.DefaultLookAndFeel defaultLookAndFeel;
    private ObroVik.XL.ADXExcelTaskPanesManager ExcelTaskPanesManager;
    private ObroVik.XL.ADXExcelTaskPanesCollectionItem adxSelectSpecialCellsTaskPane;

    private System.ComponentModel.IContainer components;

    /// <summary>
    /// Set once the startup trial form has been shown, so later calls to ShowTrialForm in the same
    /// session return at once.
    /// </summary>
    private bool TrialFormShown = false;

    /// <summary>
    /// The custom skin assembly is registered before InitializeComponent, so the skin name that
    /// InitializeComponent gives defaultLookAndFeel is already known to the skin manager.
    /// </summary>
    public AddinModule() : base() {
      System.Windows.Forms.Application.EnableVisualStyles();
      DevExpress.Skins.SkinManager.Default.RegisterAssembly(typeof(DevExpress.UserSkins.IxnenexSP).Assembly);
      InitializeComponent();
      // Please add any initialization code to the AddinInitialize event handler
      this.RegisterForAllUsers = false;
    }

    #region Component Designer generated code
    /// <summary>
    /// All three buttons are wired to handlers that call DoButtonClick. The task pane manager's
    /// before-create event is also wired here, and its handler cancels automatic pane creation.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AddinModule));
     this.adxRibbonTab = new ObroVik.MSO.ADXRibbonTab(this.components);
     this.rgSelectSpecialCells = new ObroVik.MSO.ADXRibbonGroup(this.components);
     this.rbSelectSpecialCells = new ObroVik.MSO.ADXRibbonButton(this.components);
     this.imageList32 = new System.Windows.Forms.ImageList(this.components);
     this.defaultLookAndFeel = new DevExpress.LookAndFeel.DefaultLookAndFeel(this.components);
     this.ExcelTaskPanesManager = new ObroVik.XL.ADXExcelTaskPanesManager(this.components);
     this.adxSelectSpecialCellsTaskPane = new ObroVik.XL.ADXExcelTaskPanesCollectionItem(this.components);
     this.adxCommandBar = new ObroVik.MSO.ADXCommandBar(this.components);
     this.cbSelectSpecialCells = new ObroVik.MSO.ADXCommandBarButton(this.components);
     this.imageList16 = new System.Windows.Forms.ImageList(this.components);
     this.adxExcelEvents = new ObroVik.MSO.ADXExcelAppEvents(this.components);
     this.cmdIxnenexMenu = new ObroVik.MSO.ADXCommandBar(this.components);
     this.cmdIxnenexPopupMenu = new ObroVik.MSO.ADXCommandBarPopup(this.components);
     this.cmdIxnenexToolboxPopupMenu = new ObroVik.MSO.ADXCommandBarPopup(this.components);
     this.mbSelectSpecialCells = new ObroVik.MSO.ADXCommandBarButton(this.components);
     // 
     // adxRibbonTab
     // 
     this.adxRibbonTab.Caption = "IxneNex.com Toolbox";
     this.adxRibbonTab.Controls.Add(this.rgSelectSpecialCells);
     this.adxRibbonTab.Id = "IXNENEX-TOOLBOX.TAB";
     this.adxRibbonTab.Ribbons = ObroVik.MSO.ADXRibbons.supportExcelRibbon;
     this.adxRibbonTab.Shared = true;
     // 
     // rgSelectSpecialCells
     // 
     this.rgSelectSpecialCells.Caption = "Selection";
     this.rgSelectSpecialCells.Controls.Add(this.rbSelectSpecialCells);
     this.rgSelectSpecialCells.Id = "IXNENEX-TOOLBOX.TAB.GROUPS.SelectSpecialCells";
     this.rgSelectSpecialCells.ImageTransparentColor = System.Drawing.Color.Transparent;
     this.rgSelectSpecialCells.Ribbons = ObroVik.MSO.ADXRibbons.supportExcelRibbon;
     // 
     // rbSelectSpecialCells
     // 
     this.rbSelectSpecialCells.Caption = "Select Special Cells";
     this.rbSelectSpecialCells.Id = "IXNENEX-TOOLBOX.RIBBON.SelectSpecialCells";
     this.rbSelectSpecialCells.Image = 0;
     this.rbSelectSpecialCells.ImageList = this.imageList32;
     this.rbSelectSpecialCells.ImageTransparentColor = System.Drawing.Color.Transparent;
     this.rbSelectSpecialCells.Ribbons = ObroVik.MSO.ADXRibbons.supportExcelRibbon;
     this.rbSelectSpecialCells.ScreenTip = "Select Special Cells for Microsoft Excel";
     this.rbSelectSpecialCells.Size = ObroVik.MSO.ADXRibbonXControlSize.controlSizeLarge;
     this.rbSelectSpecialCells.OnClick += new ObroVik.MSO.ADXRibbonOnAction_EventHandler(this.rbSelectSpecialCells_OnClick);
     // 
     // imageList32
     // 
     this.imageList32.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList32.ImageStream")));
     this.imageList32.TransparentColor = System.Drawing.Color.Transparent;
     this.imageList32.Images.SetKeyName(0, "selectspecialcells32.png");
     // 
     // defaultLookAndFeel
     // 
     this.defaultLookAndFeel.LookAndFeel.SkinName = "Ixnenex_Blue1";
     // 
     // ExcelTaskPanesManager
     // 
     this.ExcelTaskPanesManager.Items.Add(this.adxSelectSpecialCellsTaskPane);
     this.ExcelTaskPanesManager.ADXBeforeTaskPaneInstanceCreate += new ObroVik.XL.ADXBeforeTaskPaneInstanceCreateEventHandler(this.ExcelTaskPanesManager_ADXBeforeTaskPaneInstanceCreate);
     this.ExcelTaskPanesManager.SetOwner(this);
     // 
     // adxSelectSpecialCellsTaskPane
     // 
     this.adxSelectSpecialCellsTaskPane.AllowedDropPositions = ObroVik.XL.ADXExcelAllowedDropPositions.adxExcelTaskPaneLeft | ObroVik.XL.ADXExcelAllowedDropPositions.adxExcelTaskPaneRight;
     this.adxSelectSpecialCellsTaskPane.AlwaysShowHeader = true;
     this.adxSelectSpecialCellsTaskPane.CloseButton = true;
     this.adxSelectSpecialCellsTaskPane.IsDragDropAllowed = true;
     this.adxSelectSpecialCellsTaskPane.IsHiddenStateAllowed = false;
     this.adxSelectSpecialCellsTaskPane.Position = ObroVik.XL.ADXExcelTaskPanePosition.adxExcelTaskPaneRight;
     this.adxSelectSpecialCellsTaskPane.TaskPaneClassName = "ObroVik.AddIns.xlSelectSpecialCells.SelectSpecialCellsTaskPane";
     this.adxSelectSpecialCellsTaskPane.UseOfficeThemeForBackground = true;
     // 
     // adxCommandBar
     // 
     this.adxCommandBar.CommandBarName = "IxneNex.com Toolbox";
     this.adxCommandBar.CommandBarTag = "45c7454e-aea1-4346-8705-a26f1eadf0cd";
     this.adxCommandBar.Controls.Add(this.cbSelectSpecialCells);
     this.adxCommandBar.SupportedApps = ADXOfficeHostApp.ohaExcel;
     this.adxCommandBar.UpdateCounter = 17;
     // 
     // cbSelectSpecialCells
     // 
     this.cbSelectSpecialCells.BeginGroup = true;
     this.cbSelectSpecialCells.Caption = "Select Special Cells for Excel";
     this.cbSelectSpecialCells.ControlTag = "e47f19f6-5db4-465d-8751-fd793d567351";
     this.cbSelectSpecialCells.Image = 0;
     this.cbSelectSpecialCells.ImageList = this.imageList16;
     this.cbSelectSpecialCells.ImageTransparentColor = System.Drawing.Color.Fuchsia;
     this.cbSelectSpecialCells.Style = ObroVik.MSO.ADXMsoButtonStyle.adxMsoButtonIcon;
     this.cbSelectSpecialCells.TooltipText = "Select Special Cells for Microsoft Excel";
     this.cbSelectSpecialCells.UpdateCounter = 16;
     this.cbSelectSpecialCells.Click += new ObroVik.MSO.ADXClick_EventHandler(this.cbSelectSpecialCells_Click);
     // 
     // imageList16
     // 
     this.imageList16.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList16.ImageStream")));
     this.imageList16.TransparentColor = System.Drawing.Color.Transparent;
     this.imageList16.Images.SetKeyName(0, "selectspecialcells16.png");
     // 
     // adxExcelEvents
     // 
     this.adxExcelEvents.SheetSelectionChange += new ObroVik.MSO.ADXExcelSheet_EventHandler(this.adxExcelEvents_SheetSelectionChange);
     this.adxExcelEvents.SheetActivate += new ObroVik.MSO.ADXHostActiveObject_EventHandler(this.adxExcelEvents_SheetActivate);
     this.adxExcelEvents.WindowResize += new ObroVik.MSO.ADXHostWindow_EventHandler(this.OnExcelEventsWindowResize);
     this.adxExcelEvents.WindowActivate += new ObroVik.MSO.ADXHostWindow_EventHandler(this.OnExcelEventsWindowActivate);
     this.adxExcelEvents.WindowDeactivate += new ObroVik.MSO.ADXHostWindow_EventHandler(this.OnExcelEventsWindowDeactivate);
     // 
     // cmdIxnenexMenu
     // 
     this.cmdIxnenexMenu.CommandBarName = "Worksheet Menu Bar";
     this.cmdIxnenexMenu.CommandBarTag = "aea304f4-b77e-49f1-9eb0-070dc2e39754";
     this.cmdIxnenexMenu.Controls.Add(this.cmdIxnenexPopupMenu);
     this.cmdIxnenexMenu.SupportedApps = ADXOfficeHostApp.ohaExcel;
     this.cmdIxnenexMenu.UpdateCounter = 8;
     // 
     // cmdIxnenexPopupMenu
     // 
     this.cmdIxnenexPopupMenu.AfterID = 30010;
     this.cmdIxnenexPopupMenu.Caption = "IxneNex.com";
     this.cmdIxnenexPopupMenu.Controls.Add(this.cmdIxnenexToolboxPopupMenu);
     this.cmdIxnenexPopupMenu.ControlTag = "IXNENEX.ADDINS.TOOLBAR";
     this.cmdIxnenexPopupMenu.UpdateCounter = 4;
     // 
     // cmdIxnenexToolboxPopupMenu
     // 
     this.cmdIxnenexToolboxPopupMenu.Caption = "IxneNex.com Toolbox";
     this.cmdIxnenexToolboxPopupMenu.Controls.Add(this.mbSelectSpecialCells);
     this.cmdIxnenexToolboxPopupMenu.ControlTag = "G=5/OG=10";
     this.cmdIxnenexToolboxPopupMenu.UpdateCounter = 3;
     // 
     // mbSelectSpecialCells
     // 
     this.mbSelectSpecialCells.Caption = "Select Special Cells for Excel";
     this.mbSelectSpecialCells.ControlTag = "84876d08-808d-4b39-863c-e0ab7b421db1";
     this.mbSelectSpecialCells.Image = 0;
     this.mbSelectSpecialCells.ImageList = this.imageList16;
     this.mbSelectSpecialCells.ImageTransparentColor = System.Drawing.Color.Fuchsia;
     this.mbSelectSpecialCells.Style = ObroVik.MSO.ADXMsoButtonStyle.adxMsoButtonIconAndCaption;
     this.mbSelectSpecialCells.UpdateCounter = 8;
     this.mbSelectSpecialCells.Click += new ObroVik.MSO.ADXClick_EventHandler(this.mbSelectSpecialCells_Click);
     // 
     // AddinModule
     // 
     this.AddinName = "Select Special Cells for Microsoft Excel";
     this.Description = "Ixnenex.com Select Special Cells for Microsoft Excel";
     this.Namespace = "http://schemas.add-in-express.com/excel/customui";
     this.SupportedApps = ObroVik.MSO.ADXOfficeHostApp.ohaExcel;
     this.AddinInitialize += new ObroVik.MSO.ADXEvents_EventHandler(this.AddinModule_AddinInitialize);
     this.AddinStartupComplete += new ObroVik.MSO.ADXEvents_EventHandler(this.AddinModule_AddinStartupComplete);
     this.AddinBeginShutdown += new ObroVik.MSO.ADXEvents_EventHandler(this.AddinModule_AddinBeginShutdown);
     this.OnError += new ObroVik.MSO.ADXError_EventHandler(this.AddinModule_OnError);
     this.OfficeColorSchemeChanged += new ObroVik.MSO.OfficeColorSchemeChanged_EventHandler(this.AddinModule_OfficeColorSchemeChanged);

    }
    #endregion

    /// <summary>
    ///   Required by the ObroVik Add-in Module.
    /// </summary>
    /// <remarks>
    ///   Do not remove this method, otherwise your Add-in Module will not work.
    /// </remarks>
    public override System.ComponentModel.IContainer GetContainer() {
      // Creates the container on first use, so GetContainer never returns null, even before
      // InitializeComponent has run.
      if (components == null)
        components = new System.ComponentModel.Container();
      return components;
    }

    [ComRegisterFunction()]
    public static void AddinRegister(Type t) {
      // Runs when the assembly is registered for COM and passes the type to the module's own
      // registration.
      ADXAddinModule.ADXRegister(t);
    }

    [ComUnregisterFunction()]
    public static void AddinUnregister(Type t) {
      ADXAddinModule.ADXUnregister(t);
    }

    public override void UninstallControls() {
      base.UninstallControls();
    }

    /// <summary>
    ///   Returns a reference to the instance of the AddinModule object created by the ObroVik Loader.
    /// </summary>
    /// <remarks>
    ///   Please use the CurrentInstance property instead of any global variables in modules and forms.
    /// </remarks>
    /// <example>
    ///   The code example demonstrates how to declare a global variable.
    /// <code>
    /// public class Form1 : System.Windows.Forms.Form {
    ///    private AddinModule FAddinModule = AddinModule.CurrentInstance; &lt;---
    ///    ....
    /// }
    /// </code>
    /// </example>
    public static AddinModule CurrentInstance {
      // The "as" cast gives null if no current instance exists or if it is not this type.
      get { return ADXAddinModule.CurrentInstance as AddinModule;}
    }

    /// <summary>
    ///   Returns a reference to the Excel Application object that hosts the current add-in.
    /// </summary>
    public Excel._Application ExcelApp {
      // Null when the host is not Excel. Every event handler checks for this before doing any
      // work.
      get { return this.HostApplication as Excel._Application; }
    }

    internal bool IsProtectedView()
    {
      // XL 2010
      bool res = false;
      try {
        // Read by late binding because the property is missing from older Excel object models. If
        // the property is missing or the call fails, the empty catch leaves the result false.
        object protectedView = ExcelApp.GetType().InvokeMember("ActiveProtectedViewWindow", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.GetProperty, null, ExcelApp, null);
        if (protectedView != null)
        {
          res = true;
          // Only whether a Protected View window exists matters, so the window's COM reference is
          // released at once.
          Marshal.ReleaseComObject(protectedView);
        }
      }
      catch { }
      return res;
    }

    private void ChangeSkin() {
      Log.AddMessage(" #### AddinModule.ChangeSkin");
      // Any Excel newer than 2010 gets the fixed Ixnenex_MetroXL skin regardless of colour scheme;
      // 2010 and older follow the Office colour scheme.
      if (adxExcelUtils.Application.appVersion > ExcelVersion.Excel2010)
      {
        UserLookAndFeel.Default.SetSkinStyle("Ixnenex_MetroXL");
        return;
      }
      // Update Colors
      UserLookAndFeel.Default.SetSkinStyle(adxSkinUtils.GetSkinName(this.OfficeColorScheme));
    }

    /// <summary>
    /// Checks add-in version is conistent with installed Excel version
    /// </summary>
    public bool CheckForSupportedExcelVersion()
    {
      Log.AddMessage(" #### AddinModule.CheckForSupportedExcelVersion");
      // OtherExcelVersion means the host version matched none of the known versions. This check
      // runs at startup and again on every button click.
      if (adxExcelUtils.Application.appVersion == ExcelVersion.OtherExcelVersion)
      {
        System.Reflection.Assembly asmConnect = System.Reflection.Assembly.GetExecutingAssembly();
        string strVer = asmConnect.GetName().Version.ToString();
        // {0} receives the product name and {1} the version of the executing assembly.
        XtraMessageBox.Show(String.Format(" Sorry, {0} version {1} does not support your Microsoft Office version.\n\r\n\rPlease go to ixnenex.example website to check for updates or email to support@ixnenex.example.", "Select Special Cells for Microsoft Excel", strVer), "Select Special Cells for Microsoft Excel",
                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
        return false;
      }
      return true;
    }

    private void DisposeAddinComponents()
    {
      Log.AddMessage(" #### AddinModule.DisposeAddinComponents");
      // Writes the messages gathered by the Log.AddMessage calls to adxlog.txt in the product
      // directory.
      Log.Save(Path.Combine(Consts.ProductDirectory, "adxlog.txt"));
    }

    /// <summary>
    /// Show AboutBox in a new thread and open default browser with some info
    /// </summary>
    private void ShowHelpAbout() {
			Log.AddMessage(" #### AddinModule.ShowHelpAbout");
      // The flag is cleared before the about form and help page are shown, so they appear only on
      // the first start.
      if (Reg.FirstStart)
      {
        Reg.FirstStart = false;
        using (AdxThreadInfo adxThreadInfo = new AdxThreadInfo())
        {
          adxThreadInfo.ShowAboutForm();
        }
        adxHtmlHelp.ShowHelp(Consts.ProductHelpFilePath, "/first-start.html");
      }
    }

    /// <summary>
    /// Show Trial form in a new thread
    /// </summary>
    private void ShowTrialForm() {
      if (TrialFormShown) return;

      using (AdxThreadInfo adxThreadInfo = new AdxThreadInfo()) {
        // At startup the form appears only for a version that is not activated with 15 or fewer
        // trial days left. With 20 days left nothing is shown; with 10 days left the form is shown
        // once and TrialFormShown is set.
        if (!adxThreadInfo.ActivatedVersion && (adxThreadInfo.TrialDays <= 15))
        {
          adxThreadInfo.ShowTrialForm();
          TrialFormShown = true;
        }
      }
    }

    #region Excel events

    private void AddinModule_AddinBeginShutdown(object sender, EventArgs e) {
      if (this.ExcelApp == null)
        return;

      DisposeAddinComponents();
    }

		private void AddinModule_AddinInitialize(object sender, EventArgs e) {

      if (this.ExcelApp == null)
        return;

      // UserControl is false when Excel was started by automation rather than by a user. In that
      // case culture, utilities and skin are left untouched.
      if (!this.ExcelApp.UserControl) 
          return;

			OldCulture = System.Threading.Thread.CurrentThread.CurrentCulture;
			// The culture follows Excel's UI language rather than the Windows locale.
			newCulture = new System.Globalization.CultureInfo(this.ExcelApp.LanguageSettings.get_LanguageID(Office.MsoAppLanguageID.msoLanguageIDUI));
			System.Threading.Thread.CurrentThread.CurrentCulture = newCulture;
      adxExcelUtils.Initialize(this.ExcelApp);
      ChangeSkin();
    }

    private void AddinModule_AddinStartupComplete(object sender, EventArgs e) {
      if (this.ExcelApp == null)
        return;
      
      if (!this.ExcelApp.UserControl) 
        return;

      Log.AddMessage(" #### AddinModule.OnAddinModuleAddinStartupComplete");

      Reg = new adxRegistry(AddinModule.CurrentInstance.RegistryKey);

      // On an unsupported version all three buttons are disabled, and the first-start and trial
      // forms are skipped.
      if (!CheckForSupportedExcelVersion()) {
        SetButtonsEnabled(false);
        return;
      }

      ShowHelpAbout();
      ShowTrialForm();

    }

    private void AddinModule_OfficeColorSchemeChanged(object sender, OfficeColorScheme theme) {
      if (this.ExcelApp == null)
        return;
      Log.AddMessage(" #### AddinModule.OnAddinModuleOfficeColorSchemeChanged");
      ChangeSkin();
      // The pane only needs restyling if it has already been created.
      if (this.adxSelectSpecialCellsTaskPane.TaskPaneInstance == null)
        return;
      (this.adxSelectSpecialCellsTaskPane.TaskPaneInstance as SelectSpecialCellsTaskPane).OfficeColorSchemeChanged(sender, theme);
    }

		private void AddinModule_OnError(ADXErrorEventArgs e) {
			// Marking the error handled keeps ObroVik from showing its own error dialog;
			// the message is only logged.
			e.Handled = true;
			Log.AddException(" #### OnAddinModuleOnError", e.ADXError.Message);
		}

		#endregion

    #region Ribbons & command bar actions

    /// <summary>
    /// The ribbon button, toolbar button and menu item all use the same path through DoButtonClick.
    /// </summary>
    private void rbSelectSpecialCells_OnClick(object sender, ObroVik.MSO.IRibbonControl control, bool pressed) {
			DoButtonClick();
		}

		private void cbSelectSpecialCells_Click(object sender) {
			DoButtonClick();
		}

    private void mbSelectSpecialCells_Click(object sender) {
      DoButtonClick();
    }

    private void SetButtonsEnabled(bool AEnabled){
      rbSelectSpecialCells.Enabled = AEnabled;
      cbSelectSpecialCells.Enabled = AEnabled;
      mbSelectSpecialCells.Enabled = AEnabled;
    }

    /// <summary>
    /// Ribbon buttons show their state through Pressed, while command bar buttons use the down and
    /// up button states.
    /// </summary>
    private void SetButtonsPressed(bool APresed)
    {
      rbSelectSpecialCells.Pressed = APresed;

      cbSelectSpecialCells.State = APresed ? ADXMsoButtonState.adxMsoButtonDown : ADXMsoButtonState.adxMsoButtonUp;
      mbSelectSpecialCells.State = APresed ? ADXMsoButtonState.adxMsoButtonDown : ADXMsoButtonState.adxMsoButtonUp;
    }

    public bool ButtonPressed {
      get {
        // From Excel 2007 onward the ribbon button holds the state. For older hosts the state is
        // read from the toolbar button.
        if (this.HostMajorVersion >= (int)ExcelVersion.Excel2007) {
          return rbSelectSpecialCells.Pressed;
        }
        else { // 10 or 11
          if (cbSelectSpecialCells.State != ADXMsoButtonState.adxMsoButtonDown )
            return false;
          else
              return true;
        }
      }
      set {
        SetButtonsPressed(false);
      }
    }

    #endregion

    #region TaskPane events

    private void ExcelTaskPanesManager_ADXBeforeTaskPaneInstanceCreate(object sender, ADXBeforeTaskPaneInstanceCreateEventArgs e) {
      // Cancelling here stops the manager from creating the pane by itself. The pane is created
      // only in ShowPane, after the licence check.
      e.Cancel = true;
    }

    private void DoButtonClick() {
      if (!this.CheckForSupportedExcelVersion()) {
        return;
      }
			// ActivateTaskPane returns true when the version is activated or has more than 5 trial
			// days left. Otherwise it shows the trial form and returns true only if the form
			// closes with OK. For example, with 3 days left and the form cancelled, ShowPane
			// receives false.
			bool ShowFlag = ActivateTaskPane(true);
			ShowPane(ShowFlag);
		}

		private bool ActivateTaskPane(bool Activate) {
			if (Activate) {
				using (AdxThreadInfo adxThreadInfo = new AdxThreadInfo()) {
					if (adxThreadInfo != null) {
						if (!adxThreadInfo.ActivatedVersion && (adxThreadInfo.TrialDays <= 5)) {
                            if (adxThreadInfo.ShowTrialForm() == DialogResult.OK) {
								return true;
							}
							else {
								return false;
							}
						} else 
							return true;
					} else 
            return false;
				}
			}
			else
				return false;
		}

		private void ShowPane(bool Show) {
			if (Show) {
                // CreateTaskPane is non-public, so it is invoked by reflection; a rename of that
                // member inside ObroVik would surface here as a MissingMethodException at
                // run time.
                if (this.adxSelectSpecialCellsTaskPane.TaskPaneInstance == null)
                  this.adxSelectSpecialCellsTaskPane.GetType().InvokeMember("CreateTaskPane", System.Reflection.BindingFlags.InvokeMethod | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, null, this.adxSelectSpecialCellsTaskPane, null);

        // Works as a toggle: a pane that is both active and visible is hidden, and in every other
        // case it is shown and activated. Items[0] is adxSelectSpecialCellsTaskPane, the only item
        // added to the manager.
        if (this.adxSelectSpecialCellsTaskPane.TaskPaneInstance.Active && this.adxSelectSpecialCellsTaskPane.TaskPaneInstance.Visible)
          this.adxSelectSpecialCellsTaskPane.TaskPaneInstance.Hide();
        else {
          this.ExcelTaskPanesManager.Items[0].TaskPaneInstance.Show();
          this.ExcelTaskPanesManager.Items[0].TaskPaneInstance.Activate();
        }
			}
			else {
        // When the licence check fails, any pane already open is hidden.
        if (this.adxSelectSpecialCellsTaskPane.TaskPaneInstance != null)
          this.adxSelectSpecialCellsTaskPane.TaskPaneInstance.Hide();
			}
		}

    #endregion

    private void EnableButtons(bool AEnabled)
    {
      rbSelectSpecialCells.Enabled = AEnabled;
      cbSelectSpecialCells.Enabled = AEnabled;
      mbSelectSpecialCells.Enabled = AEnabled;
    }
    
    #region AdxExcelEvents
    private void adxExcelEvents_SheetSelectionChange(object sender, object sheet, object range)
    {
      // Selection changes are passed on only while a pane instance exists.
      if (this.adxSelectSpecialCellsTaskPane.TaskPaneInstance == null)
        return;
      (this.adxSelectSpecialCellsTaskPane.TaskPaneInstance as SelectSpecialCellsTaskPane).ExcelSelectionChange();
    }

    private void adxExcelEvents_SheetActivate(object sender, object hostObj)
    {
      if (this.ExcelApp == null)
        return;
      // The buttons stay enabled only while the activated sheet is a worksheet.
      this.EnableButtons(adxWorksheetUtils.IsWorksheet(hostObj));
      if (this.adxSelectSpecialCellsTaskPane.TaskPaneInstance == null)
        return;
      (this.adxSelectSpecialCellsTaskPane.TaskPaneInstance as SelectSpecialCellsTaskPane).ExcelSheetActivate();

    }

    private void OnExcelEventsWindowActivate(object sender, object hostObj, object window)
    {
      if (this.ExcelApp == null)
        return;
      object obj = null;
      try
      {
        // WindowState is read by late binding with Excel's culture.
        Excel.XlWindowState state = (Excel.XlWindowState)window.GetType().InvokeMember("WindowState", System.Reflection.BindingFlags.GetProperty,
          null, window, null, adxExcelUtils.Application.excelCulture);
        // The active sheet's COM reference is released in finally even if the state read or cast
        // throws. A minimized window, or one whose active sheet is not a worksheet, disables the
        // buttons.
        obj = (window as Excel.Window).ActiveSheet;

        this.EnableButtons(state != Excel.XlWindowState.xlMinimized &&  adxWorksheetUtils.IsWorksheet(obj)); 
      }
      finally
      {
        adxUtils.ReleaseComObject(obj);
      }

    }

    private void OnExcelEventsWindowDeactivate(object sender, object hostObj, object window)
    {
      if (this.ExcelApp == null)
        return;
      Excel.Workbooks workbooks = null;
      try
      {
        workbooks = this.ExcelApp.Workbooks;
        // When one or no workbooks remain as a window loses focus, the buttons are disabled. With
        // more workbooks open, the next WindowActivate sets their state.
        if (workbooks.Count <= 1)
        {
          this.EnableButtons(false);
        }
      }
      finally
      {
        adxUtils.ReleaseComObject(workbooks);
      }
    }
    /// <summary>
    /// Uses the same check as WindowActivate, so minimizing a window disables the buttons and
    /// restoring it enables them again.
    /// </summary>
    private void OnExcelEventsWindowResize(object sender, object hostObj, object window)
    {
      if (this.ExcelApp == null)
        return;
      object obj = null;
      try
      {
        Excel.XlWindowState state = (Excel.XlWindowState)window.GetType().InvokeMember("WindowState", System.Reflection.BindingFlags.GetProperty,
          null, window, null, adxExcelUtils.Application.excelCulture);
        obj = (window as Excel.Window).ActiveSheet;

        this.EnableButtons(state != Excel.XlWindowState.xlMinimized && adxWorksheetUtils.IsWorksheet(obj));
      }
      finally
      {
        adxUtils.ReleaseComObject(obj);
      }
    }
    #endregion
  }
}
