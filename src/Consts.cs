/*
 * Holds the add-in's shared constants: message texts, pane width limits, registry paths and
 * product identifiers. It also computes two paths at run time. The product directory comes from
 * the assembly that defines Consts, and the help file path joins that directory with HelpFilename.
 * The class is partial, so members declared in other files of the same namespace belong to it too.
 */
using System.Collections.Generic;
using System.IO;

using ObroVik.AddIns.Common;

namespace ObroVik.AddIns.xlSelectSpecialCells
{
    public static partial class Consts
    {
        /// <summary>
        /// adxRegistry opens this path under HKEY_CURRENT_USER, or creates it, to keep the pane's
        /// expand states, list indexes and option values.
        /// </summary>
        public const string ADXRegistryKey = "Software\\ObroVik\\Select Special Cells for Excel";
        public const string NoCellsFound = "No cells where found.";

        public const string RangeError = "The entered range is not valid. Please make sure that To value is greater than From value.";

        public const string StatusBarMessage = "Select Special Cells for Microsoft Excel add-in is selecting cells...";
        /// <summary>
        /// {0} takes the selected count, which sits inside bold tags, and {1} is appended straight
        /// after the word cell.
        /// </summary>
        public const string SelectedCellsCountText = "Selected: <b>{0}</b> cell{1}";

        /// <summary>
        /// Both widths are in 96-DPI pixels, and the task pane scales them by the screen DPI before
        /// use, so at 144 DPI the minimum becomes 450 and the maximum 675.
        /// </summary>
        public const int MinTaskPaneWidth = 300;
        public const int MaxTaskPaneWidth = 450;

        /// <summary>
        /// The getter is evaluated on every read, because ProductDirectory is also a getter with no
        /// cached value.
        /// </summary>
        public static string ProductHelpFilePath
        {
            get
            {
                return Path.Combine(ProductDirectory, HelpFilename);
            }
        }

        /// <summary>
        /// The directory of the assembly that defines Consts, as returned by
        /// adxUtils.GetAssemblyDirectory, so it follows wherever that assembly is loaded from.
        /// </summary>
        public static string ProductDirectory
        {
            get
            {
                return adxUtils.GetAssemblyDirectory(typeof(Consts).Assembly);
            }
        }

        #region Product

        #region Product UnInstall
        /// <summary>
        /// ProductHelpFilePath combines this file name with ProductDirectory.
        /// </summary>
        public const string HelpFilename = "help.chm";
        public const string ProductUnInstall = "{8284CA0A-20A5-4F0A-A746-BB81EAC3AE08}";
        #endregion

        #region Product Activation
        public const string CollectionNameFull = "";
        public const bool ProductCollection_State = false;
        public const string ProductCollection_StateSuffixName = "";
        public const string ProductCollection_Name = "";
        public const string ProductKeyPrefix = "ESLS2";

        //Registry
        public const string ProtKey = "ObroVik\\Select Special Cells for Excel";
        #endregion

        #region Purchase/Home Page
        public const string ProductBuyPage = "http://www.vendor.example/purchase/index.php?r1=purchase&r2=xl-select-special-cells&r3=about"; 
        public const string ProductHomePage = "http://www.vendor.example/excel-select-special-cells/index.php?r1=visitsite&r2=xl-select-special-cells&r3=about"; 
        #endregion

        #region Error message
        public const string msgErrorProtectedSheet = "";
        #endregion

        #region Company Name
        public const string CompanyName = "ObroVik";
        public const string CompanyNameProduct = "IxneNex.com ";
        #endregion

        #region Product Name
        public const string ProductName = "Select Special Cells for Microsoft Excel";
        public const string ProductNameShort = "Select Special Cells for Excel";

        #endregion

        #region Support
        public const string SupportMailAddress = "support@vendor.example";
        /// <summary>
        /// A mailto format in which {0} takes the address, {1} the subject and {2} the body.
        /// </summary>
        public const string SupporEmailRequestURI = "mailto:{0}?subject={1}&body={2}";
        #endregion

        #region Message
        public const string msgTrialExpired = "Your trial period has expired.";
        #endregion

        #region License
        public const string ProductLicense = "license.rtf";
        #endregion

        #region Version not support
        /// <summary>
        /// {0} takes a product name and {1} a version.
        /// </summary>
        public const string msgNotSupportVersion =
            " Sorry, {0} version {1} does not support your Microsoft Office version.\n\r" +
                "\n\rPlease go to vendor.example website to check for updates or email to support@vendor.example.";
        /// <summary>
        /// {0} takes a collection version.
        /// </summary>
        public const string msgNotSupportVersionCollection =
            " Sorry, Excel Add-ins Collection version {0} does not support your Microsoft Office version.\n\r" +
                "\n\rPlease go to vendor.example website to check for updates or email to support@vendor.example.";
        #endregion

        #endregion Product

        #region ADX Consts

        /// <summary>
        /// This is a static field rather than a constant, so it is read at run time and code within
        /// the assembly can replace its value.
        /// </summary>
        internal static string msgAdxThreadError = 
            "   The add-in cannot load one of its dlls. \n" +
            "   Please close Excel and try to reinstall the add-in. \n" +
            "\n" +
            "   If this does not help, please contact us at: support@vendor.example";
        #endregion
    }
}
