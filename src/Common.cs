/*
 * Shared helpers for the add-in: a timestamped in-memory log written out by Save, helpers for COM
 * release and the assembly directory, skin names built from a color scheme, and a snapshot of the
 * running Excel. Initialize must run before adxExcelUtils.Application is read; until then it is
 * null.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using ObroVik.MSO;
using Excel = Microsoft.Office.Interop.Excel;
using Office = Microsoft.Office.Core;

namespace ObroVik.AddIns.Common
{
  /// <summary>
  /// The add-in's log, kept in memory and saved at shutdown.
  /// </summary>
  public static class Log
  {
    /// <summary>
    /// Grows until the process ends; Save writes every line but does not clear them, so a second
    /// Save writes the earlier lines again.
    /// </summary>
    private static readonly List<string> Lines = new List<string>();

    public static void AddMessage(string message)
    {
      // Prefixes the local time as year-month-day hour:minute:second followed by a space.
      Lines.Add(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss ") + message);
    }

    public static void AddException(string message, string exception)
    {
      AddMessage(message + ": " + exception);
    }

    public static void Save(string path)
    {
      File.WriteAllLines(path, Lines);
    }
  }

  public static class adxUtils
  {
    /// <summary>
    /// Releases a COM object; null and managed objects are left alone.
    /// </summary>
    public static void ReleaseComObject(object obj)
    {
      if (obj != null && Marshal.IsComObject(obj)) Marshal.ReleaseComObject(obj);
    }

    public static string GetAssemblyDirectory(Assembly assembly)
    {
      return Path.GetDirectoryName(assembly.Location);
    }
  }

  public static class adxSkinUtils
  {
    public static string GetSkinName(OfficeColorScheme scheme)
    {
      // E.g. Blue gives 'Ixnenex_Blue1'.
      return "Ixnenex_" + scheme + "1";
    }
  }
}

namespace ObroVik.AddIns.Common.XL
{
  /// <summary>
  /// The Excel versions the add-in supports, by major version number.
  /// </summary>
  public enum ExcelVersion
  {
    /// <summary>
    /// The values are major version numbers; 13 has no member, so version 13 maps to this one.
    /// </summary>
    OtherExcelVersion = 0,
    Excel2002 = 10,
    Excel2003 = 11,
    Excel2007 = 12,
    Excel2010 = 14,
    Excel2013 = 15,
    Excel2016 = 16
  }

  public class adxExcelApplication
  {
    public Excel._Application excelApp;
    public ExcelVersion appVersion;
    public CultureInfo excelCulture;
    public string ProductName;
    public string ProductVersion;
    public string ProductServicePack;
    public bool Is64bit;
  }

  public static class adxExcelUtils
  {
    public static adxExcelApplication Application { get; private set; }

    public static void Initialize(Excel._Application app)
    {
      // Parsed with the invariant culture and truncated, e.g. '16.0' gives 16; a non-numeric
      // version throws FormatException.
      int major = (int)double.Parse(app.Version, CultureInfo.InvariantCulture);
      Application = new adxExcelApplication
      {
        excelApp = app,
        appVersion = Enum.IsDefined(typeof(ExcelVersion), major) ? (ExcelVersion)major : ExcelVersion.OtherExcelVersion,
        excelCulture = new CultureInfo(app.LanguageSettings.get_LanguageID(Office.MsoAppLanguageID.msoLanguageIDUI)),
        ProductName = "Microsoft Excel",
        ProductVersion = app.Version,
        ProductServicePack = string.Empty,
        // The add-in runs inside Excel's process, so the process tells Excel's bitness.
        Is64bit = Environment.Is64BitProcess
      };
    }
  }

  public static class adxWorksheetUtils
  {
    public static bool IsWorksheet(object sheet)
    {
      // Any other sheet type, such as a chart sheet, gives false, and so does null.
      return sheet is Excel.Worksheet;
    }
  }
}
