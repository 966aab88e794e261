/*
 * The Select Special Cells task pane control. RestoreFormSettings loads its choices from the
 * registry, and SaveFormSettings writes them back on every change; SaveFormSettings also refreshes
 * which sections show and which choices are enabled. The Excel event methods enable the pane only
 * on worksheets and keep the selected-cell count current. The Select button runs SelectCells,
 * which picks a scope and either asks Excel's SpecialCells for matches or tests every cell with a
 * predicate from SameFormat or ValueFilter, joining matches by Union. RestoreFormSettings must run
 * once before any change is saved.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.XtraEditors;
using ObroVik.AddIns.Common.XL;
using ObroVik.AddIns.xlSelectSpecialCells;
using ObroVik.MSO;
using Excel = Microsoft.Office.Interop.Excel;

namespace IxnenexSP
{
  /// <summary>
  /// The Select Special Cells pane: what to select (type, values, format), the Select button and the count of
  /// the selected cells. The choices are kept in the registry through adxRegistry.
  /// </summary>
  public class MainControls : XtraUserControl
  {
    private CheckButton btnTypes;
    private PanelControl pnlTypes;
    private ComboBoxEdit cbTypes;
    private CheckEdit chkNumbers;
    private CheckEdit chkText;
    private CheckEdit chkLogicals;
    private CheckEdit chkErrors;
    private CheckButton btnValues;
    private PanelControl pnlValues;
    private ComboBoxEdit cbValuesMethod;
    private ComboBoxEdit cbValuesType;
    private LabelControl lblFrom;
    private TextEdit txtFrom;
    private LabelControl lblTo;
    private TextEdit txtTo;
    private CheckButton btnFormat;
    private PanelControl pnlFormat;
    private CheckEdit chkFontColor;
    private CheckEdit chkCellColor;
    private CheckEdit chkBold;
    private CheckEdit chkItalic;
    private CheckEdit chkUnderline;
    private SimpleButton btnSelect;
    private LabelControl lblCount;
    private HyperlinkLabelControl lnkAbout;
    private HyperlinkLabelControl lnkRegister;

    /// <summary>
    /// Their Tags are XlSpecialCellsValue flags that GetFlags sums into the mask passed to
    /// SpecialCells.
    /// </summary>
    private readonly CheckEdit[] specialTypeChecks;
    /// <summary>
    /// Their Tags are FormatMethods flags, summed the same way for SameFormat and the registry.
    /// </summary>
    private readonly CheckEdit[] formatChecks;
    // Nothing is written back to the registry until the saved settings have been restored.
    private bool restoring = true;

    public MainControls()
    {
      InitializeComponent();
      // Built after InitializeComponent, since the check edits are null before it.
      specialTypeChecks = new CheckEdit[] { chkNumbers, chkText, chkLogicals, chkErrors };
      formatChecks = new CheckEdit[] { chkFontColor, chkCellColor, chkBold, chkItalic, chkUnderline };
      using (AdxThreadInfo adxThreadInfo = new AdxThreadInfo())
        lnkRegister.Visible = !adxThreadInfo.ActivatedVersion;
    }

    #region Component Designer generated code
    private void InitializeComponent()
    {
      this.btnTypes = new DevExpress.XtraEditors.CheckButton();
      this.pnlTypes = new DevExpress.XtraEditors.PanelControl();
      this.cbTypes = new DevExpress.XtraEditors.ComboBoxEdit();
      this.chkNumbers = new DevExpress.XtraEditors.CheckEdit();
      this.chkText = new DevExpress.XtraEditors.CheckEdit();
      this.chkLogicals = new DevExpress.XtraEditors.CheckEdit();
      this.chkErrors = new DevExpress.XtraEditors.CheckEdit();
      this.btnValues = new DevExpress.XtraEditors.CheckButton();
      this.pnlValues = new DevExpress.XtraEditors.PanelControl();
      this.cbValuesMethod = new DevExpress.XtraEditors.ComboBoxEdit();
      this.cbValuesType = new DevExpress.XtraEditors.ComboBoxEdit();
      this.lblFrom = new DevExpress.XtraEditors.LabelControl();
      this.txtFrom = new DevExpress.XtraEditors.TextEdit();
      this.lblTo = new DevExpress.XtraEditors.LabelControl();
      this.txtTo = new DevExpress.XtraEditors.TextEdit();
      this.btnFormat = new DevExpress.XtraEditors.CheckButton();
      this.pnlFormat = new DevExpress.XtraEditors.PanelControl();
      this.chkFontColor = new DevExpress.XtraEditors.CheckEdit();
      this.chkCellColor = new DevExpress.XtraEditors.CheckEdit();
      this.chkBold = new DevExpress.XtraEditors.CheckEdit();
      this.chkItalic = new DevExpress.XtraEditors.CheckEdit();
      this.chkUnderline = new DevExpress.XtraEditors.CheckEdit();
      this.btnSelect = new DevExpress.XtraEditors.SimpleButton();
      this.lblCount = new DevExpress.XtraEditors.LabelControl();
      this.lnkAbout = new DevExpress.XtraEditors.HyperlinkLabelControl();
      this.lnkRegister = new DevExpress.XtraEditors.HyperlinkLabelControl();
      this.pnlTypes.SuspendLayout();
      this.pnlValues.SuspendLayout();
      this.pnlFormat.SuspendLayout();
      this.SuspendLayout();
      // 
      // btnTypes
      // 
      this.btnTypes.Dock = System.Windows.Forms.DockStyle.Top;
      this.btnTypes.Name = "btnTypes";
      this.btnTypes.Text = "Types";
      this.btnTypes.CheckedChanged += new System.EventHandler(this.SaveFormSettings);
      // 
      // pnlTypes
      // 
      this.pnlTypes.Controls.Add(this.cbTypes);
      this.pnlTypes.Controls.Add(this.chkNumbers);
      this.pnlTypes.Controls.Add(this.chkText);
      this.pnlTypes.Controls.Add(this.chkLogicals);
      this.pnlTypes.Controls.Add(this.chkErrors);
      this.pnlTypes.Dock = System.Windows.Forms.DockStyle.Top;
      this.pnlTypes.Name = "pnlTypes";
      this.pnlTypes.Size = new System.Drawing.Size(300, 84);
      // 
      // cbTypes
      // 
      this.cbTypes.Location = new System.Drawing.Point(8, 8);
      this.cbTypes.Name = "cbTypes";
      this.cbTypes.Properties.Items.AddRange(Consts.SelectSpecialCellsMethodsCaptions.Skip(1).ToArray());
      this.cbTypes.Size = new System.Drawing.Size(200, 21);
      this.cbTypes.SelectedIndexChanged += new System.EventHandler(this.SaveFormSettings);
      // 
      // chkNumbers
      // 
      this.chkNumbers.Location = new System.Drawing.Point(8, 36);
      this.chkNumbers.Name = "chkNumbers";
      this.chkNumbers.Properties.Caption = "Numbers";
      this.chkNumbers.Tag = Excel.XlSpecialCellsValue.xlNumbers;
      this.chkNumbers.CheckedChanged += new System.EventHandler(this.SaveFormSettings);
      // 
      // chkText
      // 
      this.chkText.Location = new System.Drawing.Point(120, 36);
      this.chkText.Name = "chkText";
      this.chkText.Properties.Caption = "Text";
      this.chkText.Tag = Excel.XlSpecialCellsValue.xlTextValues;
      this.chkText.CheckedChanged += new System.EventHandler(this.SaveFormSettings);
      // 
      // chkLogicals
      // 
      this.chkLogicals.Location = new System.Drawing.Point(8, 58);
      this.chkLogicals.Name = "chkLogicals";
      this.chkLogicals.Properties.Caption = "Logicals";
      this.chkLogicals.Tag = Excel.XlSpecialCellsValue.xlLogical;
      this.chkLogicals.CheckedChanged += new System.EventHandler(this.SaveFormSettings);
      // 
      // chkErrors
      // 
      this.chkErrors.Location = new System.Drawing.Point(120, 58);
      this.chkErrors.Name = "chkErrors";
      this.chkErrors.Properties.Caption = "Errors";
      this.chkErrors.Tag = Excel.XlSpecialCellsValue.xlErrors;
      this.chkErrors.CheckedChanged += new System.EventHandler(this.SaveFormSettings);
      // 
      // btnValues
      // 
      this.btnValues.Dock = System.Windows.Forms.DockStyle.Top;
      this.btnValues.Name = "btnValues";
      this.btnValues.Text = "Values";
      this.btnValues.CheckedChanged += new System.EventHandler(this.SaveFormSettings);
      // 
      // pnlValues
      // 
      this.pnlValues.Controls.Add(this.cbValuesMethod);
      this.pnlValues.Controls.Add(this.cbValuesType);
      this.pnlValues.Controls.Add(this.lblFrom);
      this.pnlValues.Controls.Add(this.txtFrom);
      this.pnlValues.Controls.Add(this.lblTo);
      this.pnlValues.Controls.Add(this.txtTo);
      this.pnlValues.Dock = System.Windows.Forms.DockStyle.Top;
      this.pnlValues.Name = "pnlValues";
      this.pnlValues.Size = new System.Drawing.Size(300, 90);
      // 
      // cbValuesMethod
      // 
      this.cbValuesMethod.Location = new System.Drawing.Point(8, 8);
      this.cbValuesMethod.Name = "cbValuesMethod";
      this.cbValuesMethod.Properties.Items.AddRange(Consts.ValuesMethodsCaptions);
      this.cbValuesMethod.Size = new System.Drawing.Size(200, 21);
      this.cbValuesMethod.SelectedIndexChanged += new System.EventHandler(this.SaveFormSettings);
      // 
      // cbValuesType
      // 
      this.cbValuesType.Location = new System.Drawing.Point(8, 34);
      this.cbValuesType.Name = "cbValuesType";
      this.cbValuesType.Properties.Items.AddRange(new object[] { "Number", "Text" });
      this.cbValuesType.Size = new System.Drawing.Size(200, 21);
      this.cbValuesType.SelectedIndexChanged += new System.EventHandler(this.SaveFormSettings);
      // 
      // lblFrom
      // 
      this.lblFrom.Location = new System.Drawing.Point(8, 63);
      this.lblFrom.Name = "lblFrom";
      this.lblFrom.Size = new System.Drawing.Size(36, 13);
      this.lblFrom.Text = "From";
      // 
      // txtFrom
      // 
      this.txtFrom.Location = new System.Drawing.Point(46, 60);
      this.txtFrom.Name = "txtFrom";
      this.txtFrom.Size = new System.Drawing.Size(90, 20);
      // 
      // lblTo
      // 
      this.lblTo.Location = new System.Drawing.Point(146, 63);
      this.lblTo.Name = "lblTo";
      this.lblTo.Size = new System.Drawing.Size(20, 13);
      this.lblTo.Text = "To";
      // 
      // txtTo
      // 
      this.txtTo.Location = new System.Drawing.Point(168, 60);
      this.txtTo.Name = "txtTo";
      this.txtTo.Size = new System.Drawing.Size(90, 20);
      // 
      // btnFormat
      // 
      this.btnFormat.Dock = System.Windows.Forms.DockStyle.Top;
      this.btnFormat.Name = "btnFormat";
      this.btnFormat.Text = "Format";
      this.btnFormat.CheckedChanged += new System.EventHandler(this.SaveFormSettings);
      // 
      // pnlFormat
      // 
      this.pnlFormat.Controls.Add(this.chkFontColor);
      this.pnlFormat.Controls.Add(this.chkCellColor);
      this.pnlFormat.Controls.Add(this.chkBold);
      this.pnlFormat.Controls.Add(this.chkItalic);
      this.pnlFormat.Controls.Add(this.chkUnderline);
      this.pnlFormat.Dock = System.Windows.Forms.DockStyle.Top;
      this.pnlFormat.Name = "pnlFormat";
      this.pnlFormat.Size = new System.Drawing.Size(300, 80);
      // 
      // chkFontColor
      // 
      this.chkFontColor.Location = new System.Drawing.Point(8, 8);
      this.chkFontColor.Name = "chkFontColor";
      this.chkFontColor.Properties.Caption = Consts.FormatMethodsCaptions[0];
      this.chkFontColor.Tag = FormatMethods.FontColor;
      this.chkFontColor.CheckedChanged += new System.EventHandler(this.SaveFormSettings);
      // 
      // chkCellColor
      // 
      this.chkCellColor.Location = new System.Drawing.Point(120, 8);
      this.chkCellColor.Name = "chkCellColor";
      this.chkCellColor.Properties.Caption = Consts.FormatMethodsCaptions[1];
      this.chkCellColor.Tag = FormatMethods.CellColor;
      this.chkCellColor.CheckedChanged += new System.EventHandler(this.SaveFormSettings);
      // 
      // chkBold
      // 
      this.chkBold.Location = new System.Drawing.Point(8, 30);
      this.chkBold.Name = "chkBold";
      this.chkBold.Properties.Caption = Consts.FormatMethodsCaptions[2];
      this.chkBold.Tag = FormatMethods.Bold;
      this.chkBold.CheckedChanged += new System.EventHandler(this.SaveFormSettings);
      // 
      // chkItalic
      // 
      this.chkItalic.Location = new System.Drawing.Point(120, 30);
      this.chkItalic.Name = "chkItalic";
      this.chkItalic.Properties.Caption = Consts.FormatMethodsCaptions[3];
      this.chkItalic.Tag = FormatMethods.Italic;
      this.chkItalic.CheckedChanged += new System.EventHandler(this.SaveFormSettings);
      // 
      // chkUnderline
      // 
      this.chkUnderline.Location = new System.Drawing.Point(8, 52);
      this.chkUnderline.Name = "chkUnderline";
      this.chkUnderline.Properties.Caption = Consts.FormatMethodsCaptions[4];
      this.chkUnderline.Tag = FormatMethods.Underline;
      this.chkUnderline.CheckedChanged += new System.EventHandler(this.SaveFormSettings);
      // 
      // btnSelect
      // 
      this.btnSelect.Dock = System.Windows.Forms.DockStyle.Top;
      this.btnSelect.Name = "btnSelect";
      this.btnSelect.Text = "Select";
      this.btnSelect.Click += new System.EventHandler(this.btnSelect_Click);
      // 
      // lblCount
      // 
      this.lblCount.AllowHtmlString = true;
      this.lblCount.Dock = System.Windows.Forms.DockStyle.Top;
      this.lblCount.Name = "lblCount";
      // 
      // lnkAbout
      // 
      this.lnkAbout.Dock = System.Windows.Forms.DockStyle.Top;
      this.lnkAbout.Name = "lnkAbout";
      this.lnkAbout.Text = "About";
      this.lnkAbout.Click += new System.EventHandler(this.lnkAbout_Click);
      // 
      // lnkRegister
      // 
      this.lnkRegister.Dock = System.Windows.Forms.DockStyle.Top;
      this.lnkRegister.Name = "lnkRegister";
      this.lnkRegister.Text = "Register";
      this.lnkRegister.Click += new System.EventHandler(this.lnkRegister_Click);
      // 
      // MainControls
      // 
      this.Controls.Add(this.lnkRegister);
      this.Controls.Add(this.lnkAbout);
      this.Controls.Add(this.lblCount);
      this.Controls.Add(this.btnSelect);
      this.Controls.Add(this.pnlFormat);
      this.Controls.Add(this.btnFormat);
      this.Controls.Add(this.pnlValues);
      this.Controls.Add(this.btnValues);
      this.Controls.Add(this.pnlTypes);
      this.Controls.Add(this.btnTypes);
      this.Name = "MainControls";
      this.Size = new System.Drawing.Size(300, 480);
      this.pnlTypes.ResumeLayout(false);
      this.pnlValues.ResumeLayout(false);
      this.pnlFormat.ResumeLayout(false);
      this.ResumeLayout(false);
    }
    #endregion

    private static AddinModule Module
    {
      get { return AddinModule.CurrentInstance; }
    }

    private static Excel._Application ExcelApp
    {
      get { return AddinModule.CurrentInstance.ExcelApp; }
    }

    private SelectSpecialCellsMethods Method
    {
      // The combo leaves out the first method caption, so index 0 means method value 1; no
      // selection (-1) gives 0.
      get { return (SelectSpecialCellsMethods)(cbTypes.SelectedIndex + 1); }
    }

    private ValuesMethods ValuesMethod
    {
      get { return (ValuesMethods)cbValuesMethod.SelectedIndex; }
    }

    #region Settings

    private static int GetFlags(CheckEdit[] checks)
    {
      // Adds the Tags of the checked boxes; with distinct bits the sum equals their OR, e.g.
      // Numbers (1) and Logicals (4) give 5, and none checked gives 0.
      return checks.Where(check => check.Checked).Sum(check => Convert.ToInt32(check.Tag));
    }

    private static void SetFlags(CheckEdit[] checks, int flags)
    {
      // Each box is checked when its bit is set, so 5 checks Numbers and Logicals.
      foreach (CheckEdit check in checks) check.Checked = (flags & Convert.ToInt32(check.Tag)) != 0;
    }

    public void RestoreFormSettings()
    {
      adxRegistry reg = Module.Reg;
      // Each assignment below raises a change handler; without the flag, its SaveFormSettings call
      // would write the controls' not-yet-restored values over the saved ones.
      restoring = true;
      btnTypes.Checked = reg.TypesExpanded;
      btnValues.Checked = reg.ValuesExpanded;
      btnFormat.Checked = reg.FormatExpanded;
      cbTypes.SelectedIndex = reg.TypesIndex;
      cbValuesMethod.SelectedIndex = reg.ValuesMethod;
      cbValuesType.SelectedIndex = reg.ValuesType;
      SetFlags(specialTypeChecks, reg.SpecialTypes);
      SetFlags(formatChecks, reg.FormatMethods);
      restoring = false;
      // Run once more, since assignments that change nothing raise no event.
      UpdateControls();
    }

    private void SaveFormSettings(object sender, EventArgs e)
    {
      // Runs even while restoring, so sections and enabled states follow each restored value.
      UpdateControls();
      if (restoring) return;
      adxRegistry reg = Module.Reg;
      reg.TypesExpanded = btnTypes.Checked;
      reg.ValuesExpanded = btnValues.Checked;
      reg.FormatExpanded = btnFormat.Checked;
      reg.TypesIndex = cbTypes.SelectedIndex;
      reg.ValuesMethod = cbValuesMethod.SelectedIndex;
      reg.ValuesType = cbValuesType.SelectedIndex;
      reg.SpecialTypes = GetFlags(specialTypeChecks);
      reg.FormatMethods = GetFlags(formatChecks);
    }

    /// <summary>
    /// Shows the expanded sections and enables the choices that the chosen type and value condition use.
    /// </summary>
    private void UpdateControls()
    {
      pnlTypes.Visible = btnTypes.Checked;
      pnlValues.Visible = btnValues.Checked;
      pnlFormat.Visible = btnFormat.Checked;
      // The value-type checks matter only for Constants and Formulas, the two methods that pass
      // them to SpecialCells.
      foreach (CheckEdit check in specialTypeChecks)
        check.Enabled = Method == SelectSpecialCellsMethods.Constants || Method == SelectSpecialCellsMethods.Formulas;
      // From and the value type are enabled for value methods numbered below Max, and also when
      // nothing is selected (-1).
      txtFrom.Enabled = cbValuesType.Enabled = ValuesMethod < ValuesMethods.Max;
      // A second bound is used only by the range conditions.
      txtTo.Enabled = ValuesMethod == ValuesMethods.InRange || ValuesMethod == ValuesMethods.NotInRange;
    }

    #endregion

    #region Excel events

    public void CheckControlsEnabled()
    {
      // The whole pane is disabled while a sheet that is not a worksheet is active.
      this.Enabled = adxWorksheetUtils.IsWorksheet(ExcelApp.ActiveSheet);
    }

    public void ExcelSelectionChange()
    {
      Excel.Range selection = ExcelApp.Selection as Excel.Range;
      // A selection that is not a range, such as a shape, counts as 0.
      ShowCount(selection != null ? selection.Count : 0);
    }

    public void ExcelSheetActivate()
    {
      CheckControlsEnabled();
      ExcelSelectionChange();
    }

    public void OfficeColorSchemeChanged(OfficeColorScheme theme)
    {
      // Follows the current skin of the default look and feel.
      this.LookAndFeel.SetSkinStyle(UserLookAndFeel.Default.SkinName);
    }

    private void ShowCount(int count)
    {
      // The second argument is the plural suffix: empty for 1 and 's' otherwise, including 0.
      lblCount.Text = string.Format(Consts.SelectedCellsCountText, count, count == 1 ? "" : "s");
    }

    #endregion

    #region Select

    private void btnSelect_Click(object sender, EventArgs e)
    {
      if (Module.IsProtectedView())
      {
        XtraMessageBox.Show(Consts.msgProtectViewMode, Consts.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);
        return;
      }
      string message;
      // The status bar is restored in finally, so a failing search still puts it back; any message
      // is shown only after that.
      object statusBar = ExcelApp.StatusBar;
      ExcelApp.StatusBar = Consts.StatusBarMessage;
      try
      {
        message = SelectCells();
      }
      finally
      {
        ExcelApp.StatusBar = statusBar;
      }
      if (message != null)
        XtraMessageBox.Show(message, Consts.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);
    }

    /// <summary>
    /// Selects the cells of the chosen kind in the selection, or in the used range when one cell is selected;
    /// returns the message to show when nothing is selected.
    /// </summary>
    private string SelectCells()
    {
      Excel.Worksheet sheet = (Excel.Worksheet)ExcelApp.ActiveSheet;
      Excel.Range selection = ExcelApp.Selection as Excel.Range;
      // A single cell or a non-range selection searches the used range instead; e.g. with only A1
      // selected, all of UsedRange is searched.
      Excel.Range scope = selection != null && selection.Count > 1 ? selection : sheet.UsedRange;
      Excel.Range found;
      switch (Method)
      {
        case SelectSpecialCellsMethods.Comments:
          found = SpecialCells(scope, Excel.XlCellType.xlCellTypeComments, Type.Missing);
          break;
        case SelectSpecialCellsMethods.Constants:
          // The mask comes from the type checks; with none checked it is 0.
          found = SpecialCells(scope, Excel.XlCellType.xlCellTypeConstants, (Excel.XlSpecialCellsValue)GetFlags(specialTypeChecks));
          break;
        case SelectSpecialCellsMethods.Formulas:
          found = SpecialCells(scope, Excel.XlCellType.xlCellTypeFormulas, (Excel.XlSpecialCellsValue)GetFlags(specialTypeChecks));
          break;
        case SelectSpecialCellsMethods.Blanks:
          found = SpecialCells(scope, Excel.XlCellType.xlCellTypeBlanks, Type.Missing);
          break;
        case SelectSpecialCellsMethods.ConditionalFormats:
          found = SpecialCells(scope, Excel.XlCellType.xlCellTypeAllFormatConditions, Type.Missing);
          break;
        case SelectSpecialCellsMethods.Objects:
          // Ignores the scope and selects every shape on the sheet, counting shapes rather than
          // cells.
          if (sheet.Shapes.Count == 0) return Consts.NoCellsFound;
          sheet.Shapes.SelectAll();
          ShowCount(sheet.Shapes.Count);
          return null;
        case SelectSpecialCellsMethods.Format:
          // Matches cells that share the active cell's checked format attributes.
          found = FindCells(scope, SameFormat(ExcelApp.ActiveCell));
          break;
        default:
          object from = Operand(txtFrom.Text), to = Operand(txtTo.Text);
          // Compare gives null for an unparsed number, so the check fails then too; e.g. From 10
          // and To 5 give Compare(5, 10) = -1 and the range error.
          if ((ValuesMethod == ValuesMethods.InRange || ValuesMethod == ValuesMethods.NotInRange) && !(Compare(to, from) >= 0))
            return Consts.RangeError;
          // Any other method tests each cell against the value condition.
          found = FindCells(scope, ValueFilter(scope, from, to));
          break;
      }
      if (found == null) return Consts.NoCellsFound;
      found.Select();
      ShowCount(found.Count);
      return null;
    }

    private static Excel.Range SpecialCells(Excel.Range scope, Excel.XlCellType type, object value)
    {
      try
      {
        return scope.SpecialCells(type, value);
      }
      catch (COMException)
      {
        // Excel raises an error when no cells are found.
        return null;
      }
    }

    private static Excel.Range FindCells(Excel.Range scope, Func<Excel.Range, bool> match)
    {
      Excel.Range found = null;
      // Makes one COM call per cell plus a Union per match, so time grows with the scope's size;
      // returns null when nothing matches.
      foreach (Excel.Range cell in scope.Cells)
        if (match(cell)) found = found == null ? cell : ExcelApp.Union(found, cell);
      return found;
    }

    private Func<Excel.Range, bool> SameFormat(Excel.Range active)
    {
      FormatMethods flags = (FormatMethods)GetFlags(formatChecks);
      // Each checked attribute must equal the active cell's; with none checked, every cell
      // matches.
      return cell => (!flags.HasFlag(FormatMethods.FontColor) || Equals(cell.Font.Color, active.Font.Color))
        && (!flags.HasFlag(FormatMethods.CellColor) || Equals(cell.Interior.Color, active.Interior.Color))
        && (!flags.HasFlag(FormatMethods.Bold) || Equals(cell.Font.Bold, active.Font.Bold))
        && (!flags.HasFlag(FormatMethods.Italic) || Equals(cell.Font.Italic, active.Font.Italic))
        && (!flags.HasFlag(FormatMethods.Underline) || Equals(cell.Font.Underline, active.Font.Underline));
    }

    /// <summary>
    /// The entered value as the chosen value type: a number (null when it is not one) or text.
    /// </summary>
    private object Operand(string text)
    {
      // Index 1 is 'Text', taken as typed; otherwise the text is parsed in the current culture,
      // e.g. '1,5' is 1.5 under a comma-decimal culture.
      if (cbValuesType.SelectedIndex == 1) return text;
      double number;
      return double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out number) ? (object)number : null;
    }

    /// <summary>
    /// Compares numbers as numbers and text without regard to case; null when the two are not of one type.
    /// </summary>
    private static int? Compare(object value, object operand)
    {
      if (value is double && operand is double) return ((double)value).CompareTo((double)operand);
      // Empty cells (null) and booleans give null, so they never meet a condition.
      if (value is string && operand is string) return string.Compare((string)value, (string)operand, true, CultureInfo.CurrentCulture);
      return null;
    }

    private static string UniqueKey(object value)
    {
      if (value == null) return null;
      // Text is upper-cased with a 't' prefix, and other values use their invariant string with
      // 'v', so 'abc' and 'ABC' share a key while text '1' and number 1 do not.
      return value is string ? "t" + ((string)value).ToUpper(CultureInfo.CurrentCulture) : "v" + Convert.ToString(value, CultureInfo.InvariantCulture);
    }

    private Func<Excel.Range, bool> ValueFilter(Excel.Range scope, object from, object to)
    {
      // Only Max, Min and Uniques read these values, once, while the filter is built.
      IEnumerable<object> values = scope.Cells.Cast<Excel.Range>().Select(cell => cell.Value2);
      switch (ValuesMethod)
      {
        case ValuesMethods.Max:
        case ValuesMethods.Min:
          List<double> numbers = values.OfType<double>().ToList();
          // With no numbers in the scope, nothing matches.
          if (numbers.Count == 0) return cell => false;
          double target = ValuesMethod == ValuesMethods.Max ? numbers.Max() : numbers.Min();
          // Matches every cell equal to the extreme; values 3, 7, 7 under Max select both 7s.
          return cell => cell.Value2 is double && (double)cell.Value2 == target;
        case ValuesMethods.Uniques:
          Dictionary<string, int> counts = values.Select(UniqueKey).Where(key => key != null)
            .GroupBy(key => key).ToDictionary(group => group.Key, group => group.Count());
          // Only values met once match; e.g. 'a', 'A' and 2 leave only 2.
          return cell => cell.Value2 != null && counts[UniqueKey(cell.Value2)] == 1;
        case ValuesMethods.Equals: return cell => Compare(cell.Value2, from) == 0;
        // Written as less-or-greater so that a type mismatch (null) is not counted as unequal.
        case ValuesMethods.NotEqual: return cell => Compare(cell.Value2, from) < 0 || Compare(cell.Value2, from) > 0;
        case ValuesMethods.GreaterThan: return cell => Compare(cell.Value2, from) > 0;
        case ValuesMethods.LessThan: return cell => Compare(cell.Value2, from) < 0;
        // Both ends are inclusive.
        case ValuesMethods.InRange: return cell => Compare(cell.Value2, from) >= 0 && Compare(cell.Value2, to) <= 0;
        // Matches values outside either end; cells of another type match neither side.
        default: return cell => Compare(cell.Value2, from) < 0 || Compare(cell.Value2, to) > 0;
      }
    }

    #endregion

    #region Links

    private void lnkAbout_Click(object sender, EventArgs e)
    {
      using (AdxThreadInfo adxThreadInfo = new AdxThreadInfo())
        adxThreadInfo.ShowAboutForm(this);
    }

    private void lnkRegister_Click(object sender, EventArgs e)
    {
      using (AdxThreadInfo adxThreadInfo = new AdxThreadInfo())
      {
        adxThreadInfo.Activate();
        // Hidden again only if activation succeeded.
        lnkRegister.Visible = !adxThreadInfo.ActivatedVersion;
      }
    }

    #endregion
  }
}
