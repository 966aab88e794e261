/*
 * Declares the selection modes, value comparisons and format criteria for the special-cells
 * selection; the first two enums run from 0 in the order of their caption arrays in Consts.
 */
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Excel = Microsoft.Office.Interop.Excel;
using Office = Microsoft.Office.Core;
using ObroVik.MSO;
using ObroVik.XL;
using ObroVik.AddIns.Common.XL;
using ObroVik.AddIns.xlSelectSpecialCells;

namespace ObroVik.AddIns.xlSelectSpecialCells
{
  public enum SelectSpecialCellsMethods
  {
    None = 0,
    Comments = 1,
    Constants = 2,
    Formulas = 3,
    Blanks = 4,
    Objects = 5,
    ConditionalFormats = 6,
    Format = 7,
    Values = 8
  }

  public enum ValuesMethods
  {
    Equals = 0,
    NotEqual = 1,
    GreaterThan = 2,
    LessThan = 3,
    InRange = 4,
    NotInRange = 5,
    Max = 6,
    Min = 7,
    Uniques = 8
  }

  /// <summary>
  /// Each member is a separate bit, so values can be combined with | and tested with &amp;.
  /// </summary>
  public enum FormatMethods
  {
    FontColor = 1,
    CellColor = 2,
    Bold = 4,
    Italic = 8,
    Underline = 16
  }
}
