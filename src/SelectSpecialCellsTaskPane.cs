/*
 * Provides an Excel task pane that hosts a single MainControls child, which fills the pane. The
 * child is created lazily when the pane loads or is shown. Selection, sheet activation and color
 * scheme notifications are forwarded to the child only while it exists. The pane's width is kept
 * between DPI-scaled limits: the starting width is scaled, and splitter drags outside the range
 * are cancelled. Disposal releases the child and clears the field.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ObroVik.XL;
using Microsoft.Win32;
using DevExpress.XtraEditors;
using ObroVik.MSO;
using System.Resources;
using IxnenexSP;

namespace ObroVik.AddIns.xlSelectSpecialCells
{
    public class SelectSpecialCellsTaskPane : ADXExcelTaskPane
    {
        internal MainControls mainControls;
        /// <summary>
        /// Designer components and the child are released only on an explicit dispose. Clearing
        /// mainControls makes every later forwarding call skip it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null) components.Dispose();
                if (mainControls != null)
                {
                    mainControls.Dispose();
                    mainControls = null;
                }
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// object designer
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Required method for designer
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectSpecialCellsTaskPane));
            this.SuspendLayout();
            // 
            // SelectSpecialCellsTaskPane
            // 
            this.ClientSize = new System.Drawing.Size(300, 300);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Location = new System.Drawing.Point(0, 0);
            this.Name = "SelectSpecialCellsTaskPane";
            this.Text = global::ObroVik.AddIns.xlSelectSpecialCells.Consts.ProductName;
            this.ADXAfterTaskPaneShow += new ObroVik.XL.ADXAfterTaskPaneShowEventHandler(this.SelectSpecialCellsTaskPane_ADXAfterTaskPaneShow);
            this.ADXAfterTaskPaneHide += new ObroVik.XL.ADXAfterTaskPaneHideEventHandler(this.SelectSpecialCellsTaskPane_ADXAfterTaskPaneHide);
            this.ADXSplitterMove += new ObroVik.XL.ADXExcelTaskPane.ADXSplitterMoveEventHandler(this.SelectSpecialCellsTaskPane_ADXSplitterMove);
            this.Load += new System.EventHandler(this.SelectSpecialCellsTaskPane_Load);
            this.ResumeLayout(false);

        }
        /// <summary>
        /// InitializeComponent first sets a 300 by 300 size. The width is then replaced by the
        /// DPI-scaled minimum, which is 375 at 120 DPI.
        /// </summary>
        public SelectSpecialCellsTaskPane()
        {
            InitializeComponent();
            this.ClientSize = new Size(GetSizeFromDpiInt(Consts.MinTaskPaneWidth), 300);
        }
        /// <summary>
        /// The null check makes the repeated calls from Load and each show harmless, because at
        /// most one MainControls exists at a time.
        /// </summary>
        private void CreateMainControls()
        {
            if (mainControls == null)
            {
                mainControls = new MainControls();
                mainControls.Parent = this;
                mainControls.Dock = DockStyle.Fill;
            }
        }

        private void SelectSpecialCellsTaskPane_Load(object sender, EventArgs e)
        {
            this.Text = Consts.ProductName;
            CreateMainControls();
        }


        /// <summary>
        /// The controls are created here as well in case Load has not yet run. Enabled states,
        /// saved settings and the current selection are then applied in that order.
        /// </summary>
        private void SelectSpecialCellsTaskPane_ADXAfterTaskPaneShow(object sender, ObroVik.XL.ADXAfterTaskPaneShowEventArgs e)
        {
            CreateMainControls();
            if (mainControls != null)
            {
                mainControls.CheckControlsEnabled();
                mainControls.RestoreFormSettings();
                mainControls.ExcelSelectionChange();
            }
        }

        /// <summary>
        /// Creates a Graphics for this pane only to read its horizontal DPI, and disposes it
        /// afterwards.
        /// </summary>
        private int GetSizeFromDpiInt(int BaseSize)
        {
            System.Drawing.Graphics graph = this.CreateGraphics();
            int res = GetSizeFromDpiInt(graph, BaseSize);
            graph.Dispose();
            return res;
        }

        private int GetSizeFromDpiInt(System.Drawing.Graphics graph, int BaseSize)
        {
            // The size scales linearly from 96 DPI. Convert.ToInt32 rounds to the nearest integer,
            // with halves going to even.
            float res = BaseSize * (graph.DpiX / 96.0f);
            return Convert.ToInt32(res);
        }

        private void SelectSpecialCellsTaskPane_ADXSplitterMove(object sender, ObroVik.XL.ADXExcelTaskPane.ADXSplitterMoveEventArgs e)
        {
            int MinW = GetSizeFromDpiInt(Consts.MinTaskPaneWidth);
            int MaxW = GetSizeFromDpiInt(Consts.MaxTaskPaneWidth);
            Size NewSize = e.NewRegionSize;
            // Any drag that leaves the scaled range is cancelled. At 96 DPI, widths of 299 or 451
            // are refused, while widths from 300 to 450 are accepted.
            if (NewSize.Width < MinW || e.NewRegionSize.Width > MaxW) e.Cancel = true;
        }

        public void ExcelSelectionChange()
        {
            if (mainControls != null) mainControls.ExcelSelectionChange();
        }

        public void ExcelSheetActivate()
        {
            if (mainControls != null) mainControls.ExcelSheetActivate();
        }

        private void SelectSpecialCellsTaskPane_ADXAfterTaskPaneHide(object sender, ObroVik.XL.ADXAfterTaskPaneHideEventArgs e)
        {}

        public void OfficeColorSchemeChanged(object sender, OfficeColorScheme theme)
        {
            if (mainControls != null) mainControls.OfficeColorSchemeChanged(theme);
        }
    }
}
