/*
 * Holds the add-in's fixed strings and numbers: product title, registry key, release GUID, help
 * file name and web addresses, a trial use limit, error and message texts, number masks and
 * caption arrays for the selection dialog. The caption arrays are ordered to line up with the
 * enums SelectSpecialCellsMethods, ValuesMethods and FormatMethods, and AdxThreadInfo picks
 * entries of RegSuffixes by activation state, so reordering or resizing any of these arrays
 * changes what the user sees or which text a value maps to.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Security.Permissions;

using Excel = Microsoft.Office.Interop.Excel;
using ObroVik;
using AddInXLSP = ObroVik.AddIns.xlSelectSpecialCells;
using ObroVik.XL;
using ObroVik.AddIns.Common.XL;
using Office = Microsoft.Office.Core;
using ObroVik.AddIns;

namespace ObroVik.AddIns.xlSelectSpecialCells
{
  #region Consts
  public static partial class Consts
  {
    #region "Addin Specific Definitions"
    /// <summary>
    /// The same title is repeated as literals in AdxThreadInfo's dialogs, message box and support
    /// mail, so renaming it here leaves those texts unchanged.
    /// </summary>
    public const string ProductProjectName = "PridaTix Select Special Cells for Microsoft Excel";
    /// <summary>
    /// A path relative to a registry hive; the part after SOFTWARE\ is the same text AdxThreadInfo
    /// passes to Method1.
    /// </summary>
    public const string ProductRegistryKey = "SOFTWARE\\ObroVik\\Select Special Cells for Excel";
    /// <summary>
    /// ShowTrialForm passes this value in the RegistratorInfo slot where the about forms pass the
    /// assembly version.
    /// </summary>
    public const string ReleaseGUID = "{8284CA0A-20A5-4F0A-A746-BB81EAC3AE08}";

    public const string ProductHelpFileName = "PridaTix_Select_Special_Cells_for_Microsoft_Excel.html";
    /// <summary>
    /// AdxThreadInfo builds its RegistratorInfo objects from identical literal copies of this and
    /// the purchase address rather than from these constants, so an edit must be made in both
    /// places.
    /// </summary>
    public const string ProductAboutURL = "http://www.pridatix/excel-select-special-cells/index.php?r1=visitsite&r2=xl-select-special-cells&r3=about";
    public const string ProductPurchaseURL = "http://www.pridatix/purchase/index.php?r1=purchase&r2=xl-select-special-cells&r3=about";


    public const int SBYRegExpConst = 9;



    #endregion

    #region "Main Definitions"
    /// <summary>
    /// The two xlFunctions error texts below state the same limit of 10 uses, so changing this
    /// number needs matching edits to them.
    /// </summary>
    public const int CallingsLimit = 10;

    #region AdxThreadOperations

    #region AdxThreadOperationsErorrs
    public const string AdxInstallationError = "Installation error";
    public const string RegistrationError = "Registration Error";
    public const string AdxErrorMessage = "Some problems with installing this add-in. Please re-install it. ";
    #endregion

    /// <summary>
    /// Entry 0 is the empty suffix, 1 the trial and 2 the activated one; GenerateSupportMail uses 2
    /// when activated and 1 otherwise, and the leading space separates each suffix from the version
    /// it is appended to.
    /// </summary>
    public static readonly string[] RegSuffixes = {"", " (Trial)", " (Activated)"};
    #endregion

    #region Messages
    public const string MessageCaption = "PridaTix Select Special Cells";
    public const string xlRegistratorDisabled = "This function is available only in the registered version of the add-in.";
    /// <summary>
    /// Shorter counterpart of vTrialHasExpired in the popup section, which also tells the user what
    /// stays available after expiry.
    /// </summary>
    public const string xlTrialHasExpired = "This trial version of the add-in has expired. Please register it first. ";
    public const string HelpFileNotFoundError = "Help file not found. Please Re-Register the Add-in and try again.";
    #endregion

    #region Mask Settings
    public const string maskThousands = "999";
    public const string maskMillions = "99.99M";
    public const string maskBillions = "99.99B";
    #endregion

    #region xlFunctions
    #region xlFunctions errors
    /// <summary>
    /// Each text names the trial limit of 10 uses as part of its failure message.
    /// </summary>
    public const string ErrSelectCellsByCondition = "Failed to select cells by values. The feature has been limited in the trial mode to 10 uses.";
    public const string ErrSelectUniqueCellsValues = "Failed to select unique values. The feature has been limited in the trial mode to 10 uses.";
    #endregion
    #endregion


    #region AdxPopup

    #region Menu Captions
    public const string vAdvancedAutofilter = "Advanced Autofilter";
    public const string vOr = "Or";
    public const string vAnd = "And";
    public const string vNote = "Note";
    public const string vTrialHasExpired = "This trial version of the add-in has expired. Now you can do only Advanced autofilter replacemennt. To continue working in a regular mode, please register it first.";
    public const string vRegistratorDisabled = "This function is available only in the registered version.";
    #endregion

    #region Buttons
    public const string vBtnAll = "All";
    public const string vBtnOk = "OK";
    public const string vBtnClose = "Close";
    public const string vBtnContinue = "Continue";
    public const string vBtnRegister = "Register Now";
    #endregion

    /// <summary>
    /// Position i is the caption of SelectSpecialCellsMethods value i, from None = 0 to Values = 8,
    /// so array and enum must keep the same length and order; e.g. Format = 7 gives "Format".
    /// </summary>
    public static readonly string[] SelectSpecialCellsMethodsCaptions = {"None",
                                                                          "Comments",
                                                                          "Constants",
                                                                          "Formulas",
                                                                          "Blanks",
                                                                          "Objects",
                                                                          "Conditional Formats",
                                                                          "Format",
                                                                          "Values"};

    /// <summary>
    /// Index-aligned with ValuesMethods 0 to 8 in the same way: InRange = 4 gives "In Range" and
    /// Uniques = 8 gives "Uniques".
    /// </summary>
    public static readonly string[] ValuesMethodsCaptions = {"Equals",
                                                              "Not equal to",
                                                              "Greater Than",
                                                              "Less Than",
                                                              "In Range",
                                                              "Not In Range",
                                                              "Max",
                                                              "Min",
                                                              "Uniques"};
    /// <summary>
    /// Ordered like FormatMethods, whose members are the bit values 1, 2, 4, 8 and 16, so a caption
    /// is found by bit position, not by value: Bold = 4 is bit 2 and gives "Bold", whereas index 4
    /// would give "Underline".
    /// </summary>
    public static readonly string[] FormatMethodsCaptions = {"Font Color",
                                                              "Cell Color",
                                                              "Bold",
                                                              "Italic",
                                                              "Underline"};
    #endregion
    #endregion
  };
  #endregion
}
