// Stand-in for Microsoft Excel and its object model (Microsoft.Office.Interop.Excel, Microsoft.Office.Core):
// a plain in-memory Excel with real Excel's member names for just the members the add-in and the example call.
// Workbooks are plain text files (see README.md). It prints each new selection and each status bar text.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Core
{
  public enum MsoAppLanguageID { msoLanguageIDInstall = 1, msoLanguageIDUI = 2, msoLanguageIDHelp = 3 }

  public class LanguageSettings
  {
    public int UILanguage = CultureInfo.InstalledUICulture.LCID == 127 ? 1033 : CultureInfo.InstalledUICulture.LCID;
    public int get_LanguageID(MsoAppLanguageID id) => UILanguage;
  }
}

namespace Microsoft.Office.Interop.Excel
{
  public enum XlWindowState { xlMaximized = -4137, xlMinimized = -4140, xlNormal = -4143 }
  public enum XlCellType { xlCellTypeComments = -4144, xlCellTypeConstants = 2, xlCellTypeFormulas = -4123, xlCellTypeBlanks = 4, xlCellTypeAllFormatConditions = -4172 }
  public enum XlSpecialCellsValue { xlNumbers = 1, xlTextValues = 2, xlLogical = 4, xlErrors = 16 }
  public enum XlUnderlineStyle { xlUnderlineStyleNone = -4142, xlUnderlineStyleSingle = 2 }

  public class Application : _Application { }

  public class _Application
  {
    public _Application() { Workbooks = new Workbooks(this); }
    public bool UserControl { get; set; } = true;
    public string Version { get; set; } = "16.0";
    public Office.Core.LanguageSettings LanguageSettings { get; } = new Office.Core.LanguageSettings();
    public Workbooks Workbooks { get; }
    /// <summary>
    /// The most recently opened workbook that is still open counts as active here. Excel instead
    /// takes the workbook of the active window.
    /// </summary>
    public Workbook ActiveWorkbook => Workbooks.Count > 0 ? Workbooks[Workbooks.Count] : null;
    public Window ActiveWindow => ActiveWorkbook?.Window;
    public object ActiveSheet => ActiveWindow?.ActiveSheet;
    public Range ActiveCell => (ActiveSheet as Worksheet)?.activeCell;
    public object Selection => ActiveSheet is Worksheet ws ? ws.selection : ActiveSheet;
    public object ActiveProtectedViewWindow { get; set; }
    private object statusBar = false;
    /// <summary>Text shown in the status bar; false gives it back to Excel.</summary>
    public object StatusBar
    {
      get { return statusBar; }
      set { statusBar = value; Console.WriteLine("Status bar: " + (value is bool ? "(Excel's own)" : value)); }
    }
    /// <summary>
    /// The cells of Arg2 are taken as cells of Arg1's sheet. Excel raises an error when the two
    /// ranges are on different sheets.
    /// </summary>
    public Range Union(Range Arg1, Range Arg2) => new Range(Arg1.Worksheet, Arg1.cells.Union(Arg2.cells));
    public void Quit() { Quitting?.Invoke(); }

    public event Action<object, Range> SheetSelectionChange;
    public event Action<object> SheetActivate;
    public event Action<Workbook, Window> WindowActivate, WindowDeactivate, WindowResize;
    internal event Action Quitting;
    internal void OnSheetSelectionChange(object sh, Range r) => SheetSelectionChange?.Invoke(sh, r);
    internal void OnSheetActivate(object sh) => SheetActivate?.Invoke(sh);
    internal void OnWindowActivate(Workbook wb) => WindowActivate?.Invoke(wb, wb.Window);
    internal void OnWindowDeactivate(Workbook wb) => WindowDeactivate?.Invoke(wb, wb.Window);
    internal void OnWindowResize(Workbook wb) => WindowResize?.Invoke(wb, wb.Window);
  }

  public class ProtectedViewWindow { }

  public class Workbooks
  {
    private readonly _Application app;
    internal readonly List<Workbook> list = new List<Workbook>();
    internal Workbooks(_Application app) { this.app = app; }
    public int Count => list.Count;
    public Workbook this[int index] => list[index - 1];

    /// <summary>Opens a plain text workbook: "sheet Name", "chart Name", "object Name" and
    /// "A1 value | bold | italic | underline | color N | fill N | comment text | formula =... | cf" lines.</summary>
    public Workbook Open(string Filename)
    {
      var wb = new Workbook(app, Path.GetFileName(Filename));
      Worksheet ws = null;
      foreach (string raw in File.ReadAllLines(Filename))
      {
        string line = raw.Trim();
        if (line.Length == 0 || line.StartsWith("#")) continue;
        string[] words = line.Split(new[] { ' ' }, 2);
        string rest = words.Length > 1 ? words[1].Trim() : "";
        if (words[0] == "sheet") wb.Sheets.Add(ws = new Worksheet(wb, rest));
        else if (words[0] == "chart") wb.Sheets.Add(new Chart(wb, rest));
        else if (words[0] == "object") ws.Shapes.names.Add(rest);
        else
        {
          string[] parts = rest.Split('|');
          Cell cell = ws.CellAt(Worksheet.ParseCell(words[0]), true);
          cell.Value = Cell.Parse(parts[0].Trim());
          foreach (string part in parts.Skip(1))
          {
            string[] attr = part.Trim().Split(new[] { ' ' }, 2);
            string arg = attr.Length > 1 ? attr[1] : "";
            switch (attr[0])
            {
              case "bold": cell.Font.Bold = true; break;
              case "italic": cell.Font.Italic = true; break;
              case "underline": cell.Font.Underline = (int)XlUnderlineStyle.xlUnderlineStyleSingle; break;
              case "color": cell.Font.Color = double.Parse(arg, CultureInfo.InvariantCulture); break;
              case "fill": cell.Interior.Color = double.Parse(arg, CultureInfo.InvariantCulture); break;
              case "comment": cell.Comment = arg; break;
              case "formula": cell.Formula = arg; break;
              case "cf": cell.FormatConditions = true; break;
              default: throw new FormatException("Unknown cell attribute: " + part);
            }
          }
        }
      }
      wb.Window.ActiveSheet = wb.Sheets[0];
      list.Add(wb);
      app.OnWindowActivate(wb);
      return wb;
    }
  }

  public class Workbook
  {
    internal readonly _Application app;
    internal Workbook(_Application app, string name) { this.app = app; Name = name; Window = new Window(this); }
    public string Name { get; }
    /// <summary>
    /// This is a 0-based list, whereas Excel's Sheets collection is indexed from 1.
    /// </summary>
    public List<object> Sheets { get; } = new List<object>();
    public Window Window { get; }
    public void Close()
    {
      app.OnWindowDeactivate(this);
      app.Workbooks.list.Remove(this);
      Console.WriteLine("Closed " + Name);
      if (app.ActiveWorkbook != null) app.OnWindowActivate(app.ActiveWorkbook);
    }
  }

  public class Window
  {
    private readonly Workbook wb;
    private XlWindowState state = XlWindowState.xlMaximized;
    internal Window(Workbook wb) { this.wb = wb; }
    public object ActiveSheet { get; internal set; }
    public XlWindowState WindowState
    {
      get { return state; }
      set { state = value; wb.app.OnWindowResize(wb); }
    }
  }

  /// <summary>A sheet of the workbook; Activate makes it the window's active sheet.</summary>
  public abstract class Sheet
  {
    internal readonly Workbook wb;
    protected Sheet(Workbook wb, string name) { this.wb = wb; Name = name; }
    public string Name { get; }
    public void Activate()
    {
      wb.Window.ActiveSheet = this;
      Console.WriteLine("Active sheet: " + Name);
      wb.app.OnSheetActivate(this);
    }
  }

  public class Chart : Sheet { internal Chart(Workbook wb, string name) : base(wb, name) { } }

  public class Worksheet : Sheet
  {
    internal readonly Dictionary<(int Row, int Col), Cell> cells = new Dictionary<(int, int), Cell>();
    internal object selection;
    internal Range activeCell;
    internal Worksheet(Workbook wb, string name) : base(wb, name)
    {
      activeCell = new Range(this, new[] { (1, 1) });
      selection = activeCell;
      Shapes = new Shapes(this);
    }
    public Shapes Shapes { get; }

    public Range UsedRange
    {
      get
      {
        if (cells.Count == 0) return activeCell;
        int r1 = cells.Keys.Min(k => k.Row), r2 = cells.Keys.Max(k => k.Row);
        int c1 = cells.Keys.Min(k => k.Col), c2 = cells.Keys.Max(k => k.Col);
        return new Range(this, from c in Enumerable.Range(c1, c2 - c1 + 1) from r in Enumerable.Range(r1, r2 - r1 + 1) select (r, c));
      }
    }

    /// <summary>A range by its A1 address, as "B2", "B2:C5" or "A1,C3:C4".</summary>
    public Range get_Range(object Cell1)
    {
      var list = new List<(int, int)>();
      foreach (string area in ((string)Cell1).Split(','))
      {
        string[] ends = area.Split(':');
        var a = ParseCell(ends[0]);
        var b = ParseCell(ends[ends.Length - 1]);
        for (int c = Math.Min(a.Col, b.Col); c <= Math.Max(a.Col, b.Col); c++)
          for (int r = Math.Min(a.Row, b.Row); r <= Math.Max(a.Row, b.Row); r++) list.Add((r, c));
      }
      return new Range(this, list);
    }

    internal static (int Row, int Col) ParseCell(string address)
    {
      string s = address.Replace("$", "").ToUpperInvariant();
      int i = 0, col = 0;
      for (; i < s.Length && char.IsLetter(s[i]); i++) col = col * 26 + s[i] - 'A' + 1;
      return (int.Parse(s.Substring(i), CultureInfo.InvariantCulture), col);
    }

    internal Cell CellAt((int, int) key, bool create = false)
    {
      if (cells.TryGetValue(key, out Cell cell)) return cell;
      cell = new Cell();
      if (create) cells[key] = cell;
      return cell;
    }

    internal void Select(object what, Range active, string text)
    {
      selection = what;
      activeCell = active;
      Console.WriteLine("Selection: " + Name + "!" + text);
      if (what is Range r) wb.app.OnSheetSelectionChange(this, r);
    }
  }

  public class Shapes
  {
    private readonly Worksheet sheet;
    internal readonly List<string> names = new List<string>();
    internal Shapes(Worksheet sheet) { this.sheet = sheet; }
    public int Count => names.Count;
    public void SelectAll() => sheet.Select(this, sheet.activeCell, "objects " + string.Join(", ", names) + " (" + Count + ")");
  }

  internal class Cell
  {
    public object Value;
    public string Formula, Comment;
    public bool FormatConditions;
    public Font Font = new Font();
    public Interior Interior = new Interior();
    private static readonly string[] Errors = { "#NULL!", "#DIV/0!", "#VALUE!", "#REF!", "#NAME?", "#NUM!", "#N/A" };
    private static readonly int[] ErrorCodes = { 2000, 2007, 2015, 2023, 2029, 2036, 2042 };

    /// <summary>Value2 as Excel gives it: double, string, bool, an error as its Int32 code, or null.</summary>
    public static object Parse(string s)
    {
      if (s.Length == 0) return null;
      if (s.StartsWith("'")) return s.Substring(1);
      if (s == "TRUE" || s == "FALSE") return s == "TRUE";
      int error = Array.IndexOf(Errors, s);
      if (error >= 0) return unchecked((int)0x800A0000) + ErrorCodes[error];
      return double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out double d) ? (object)d : s;
    }

    /// <summary>The XlSpecialCellsValue bit of the value's kind.</summary>
    public int Kind => Value is double ? 1 : Value is string ? 2 : Value is bool ? 4 : Value is int ? 16 : 0;
  }

  public class Font
  {
    public object Color { get; set; } = 0d;
    public object Bold { get; set; } = false;
    public object Italic { get; set; } = false;
    public object Underline { get; set; } = (int)XlUnderlineStyle.xlUnderlineStyleNone;
  }

  public class Interior
  {
    public object Color { get; set; } = 16777215d;
  }

  public class Range : IEnumerable
  {
    internal readonly List<(int Row, int Col)> cells;
    internal Range(Worksheet sheet, IEnumerable<(int, int)> cells) { Worksheet = sheet; this.cells = cells.Distinct().ToList(); }
    public Worksheet Worksheet { get; }
    public int Count => cells.Count;
    public Range Cells => this;
    private Cell First => Worksheet.CellAt(cells[0]);
    /// <summary>
    /// This gives the first cell's value even for a range of several cells, where Excel's Value2
    /// gives a two-dimensional array.
    /// </summary>
    public object Value2 => First.Value;
    public Font Font => First.Font;
    public Interior Interior => First.Interior;
    public IEnumerator GetEnumerator() => cells.Select(c => new Range(Worksheet, new[] { c })).GetEnumerator();

    /// <summary>Absolute A1 address; runs of cells in one column are joined, as "$A$1:$A$3,$C$2".</summary>
    public string Address
    {
      get
      {
        var parts = new List<string>();
        // Cells are joined only down a column. For example, "B2:C3" comes back as
        // "$B$2:$B$3,$C$2:$C$3", where Excel gives "$B$2:$C$3".
        var sorted = cells.OrderBy(c => c.Col).ThenBy(c => c.Row).ToList();
        for (int i = 0; i < sorted.Count; i++)
        {
          int j = i;
          while (j + 1 < sorted.Count && sorted[j + 1].Col == sorted[i].Col && sorted[j + 1].Row == sorted[j].Row + 1) j++;
          parts.Add(Name(sorted[i]) + (j > i ? ":" + Name(sorted[j]) : ""));
          i = j;
        }
        return string.Join(",", parts);
      }
    }

    private static string Name((int Row, int Col) c)
    {
      string col = "";
      for (int n = c.Col; n > 0; n = (n - 1) / 26) col = (char)('A' + (n - 1) % 26) + col;
      return "$" + col + "$" + c.Row;
    }

    /// <summary>The cells of the range, within the used range, of the given type; raises an error when none are found.</summary>
    public Range SpecialCells(XlCellType Type, object Value = null)
    {
      int kinds = Value == null || Value is System.Reflection.Missing ? 23 : Convert.ToInt32(Value);
      var used = new HashSet<(int, int)>(Worksheet.UsedRange.cells);
      // Only the cells of this range are searched, even when it is a single cell. Excel searches
      // the whole used range when the range is one cell.
      var found = cells.Where(p => used.Contains(p) && Matches(Worksheet.CellAt(p), Type, kinds)).ToList();
      if (found.Count == 0) throw new COMException("No cells were found.", unchecked((int)0x800A03EC));
      return new Range(Worksheet, found);
    }

    private static bool Matches(Cell c, XlCellType type, int kinds)
    {
      switch (type)
      {
        case XlCellType.xlCellTypeComments: return c.Comment != null;
        case XlCellType.xlCellTypeConstants: return c.Formula == null && (c.Kind & kinds) != 0;
        case XlCellType.xlCellTypeFormulas: return c.Formula != null && (c.Kind & kinds) != 0;
        case XlCellType.xlCellTypeBlanks: return c.Formula == null && c.Value == null;
        case XlCellType.xlCellTypeAllFormatConditions: return c.FormatConditions;
        // Any other cell type throws here, while Excel supports more types, such as visible cells
        // and the last cell.
        default: throw new NotSupportedException(type.ToString());
      }
    }

    public object Select()
    {
      Worksheet.Select(this, new Range(Worksheet, cells.Take(1)), Address + " (" + Count + " cell" + (Count == 1 ? ")" : "s)"));
      return true;
    }
  }
}
