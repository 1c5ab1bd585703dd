namespace Dralaren.GarmeNex.MSSearchProcess
{
    partial class PESearchProcessDisplay
    {
        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.panel1 = new System.Windows.Forms.Panel();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.splitContainer2 = new System.Windows.Forms.SplitContainer();
            this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
            this.resultsLabel = new Infragistics.Win.Misc.UltraLabel();
            this.resultsGrid = new Infragistics.Win.UltraWinGrid.UltraGrid();
            this.tableLayoutPanel7 = new System.Windows.Forms.TableLayoutPanel();
            this.detailsLabel = new Infragistics.Win.Misc.UltraLabel();
            this.detailsGrid = new Dralaren.GarmeNex.MSControls.PEUltraGrid();
            this.btnSetAsResult = new Infragistics.Win.Misc.UltraButton();
            this.btnMixtureSearch = new Infragistics.Win.Misc.UltraButton();
            this.splitContainer3 = new System.Windows.Forms.SplitContainer();
            this.axGsgraph321 = new AxGSGRAPH32Lib.AxGsgraph32();
            this.tableLayoutPanel6 = new System.Windows.Forms.TableLayoutPanel();
            this.peCustomFieldsUserControl1 = new Dralaren.GarmeNex.MSControls.PECustomFieldsUserControl();
            this.tableLayoutPanel4 = new System.Windows.Forms.TableLayoutPanel();
            this.searchProgressBar = new Infragistics.Win.UltraWinProgressBar.UltraProgressBar();
            this.btnCancel = new Infragistics.Win.Misc.UltraButton();
            this.tableLayoutPanel5 = new System.Windows.Forms.TableLayoutPanel();
            this.errorImage = new System.Windows.Forms.PictureBox();
            this.errorLinkLabel = new Infragistics.Win.FormattedLinkLabel.UltraFormattedLinkLabel();
            this.ultraToolbarsManager1 = new Infragistics.Win.UltraWinToolbars.UltraToolbarsManager(this.components);
            this._PESearchProcessDisplay_Toolbars_Dock_Area_Left = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
            this._PESearchProcessDisplay_Toolbars_Dock_Area_Right = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
            this._PESearchProcessDisplay_Toolbars_Dock_Area_Top = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
            this._PESearchProcessDisplay_Toolbars_Dock_Area_Bottom = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
            this.imageListSmall = new System.Windows.Forms.ImageList(this.components);
            this.imageListLarge = new System.Windows.Forms.ImageList(this.components);
            this.ultraToolTipManager1 = new Infragistics.Win.UltraWinToolTip.UltraToolTipManager(this.components);
            this.panel1.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.splitContainer2.Panel1.SuspendLayout();
            this.splitContainer2.Panel2.SuspendLayout();
            this.splitContainer2.SuspendLayout();
            this.tableLayoutPanel3.SuspendLayout();
            this.tableLayoutPanel7.SuspendLayout();
            this.splitContainer3.Panel1.SuspendLayout();
            this.splitContainer3.Panel2.SuspendLayout();
            this.splitContainer3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.axGsgraph321)).BeginInit();
            this.tableLayoutPanel6.SuspendLayout();
            this.tableLayoutPanel4.SuspendLayout();
            this.tableLayoutPanel5.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ultraToolbarsManager1)).BeginInit();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.tableLayoutPanel1);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(800, 500);
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel2, 0, 0);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 1;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(800, 500);
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.ColumnCount = 1;
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel2.Controls.Add(this.splitContainer1, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.tableLayoutPanel4, 0, 1);
            this.tableLayoutPanel2.Controls.Add(this.tableLayoutPanel5, 0, 2);
            this.tableLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel2.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 3;
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 0F));
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 0F));
            this.tableLayoutPanel2.Size = new System.Drawing.Size(800, 500);
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.splitContainer1.Panel1.Controls.Add(this.splitContainer2);
            this.splitContainer1.Panel2.Controls.Add(this.splitContainer3);
            this.splitContainer1.Size = new System.Drawing.Size(794, 438);
            this.splitContainer1.SplitterDistance = 210;
            this.splitContainer1.SizeChanged += new System.EventHandler(this.splitContainer1_SizeChanged);
            this.splitContainer1.SplitterMoved += new System.Windows.Forms.SplitterEventHandler(this.splitContainer1_SplitterMoved);
            // 
            // splitContainer2
            // 
            this.splitContainer2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer2.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainer2.Name = "splitContainer2";
            this.splitContainer2.Panel1.Controls.Add(this.tableLayoutPanel3);
            this.splitContainer2.Panel2.Controls.Add(this.tableLayoutPanel7);
            this.splitContainer2.Size = new System.Drawing.Size(794, 210);
            this.splitContainer2.SplitterDistance = 397;
            this.splitContainer2.SizeChanged += new System.EventHandler(this.splitContainer2_SizeChanged);
            this.splitContainer2.SplitterMoved += new System.Windows.Forms.SplitterEventHandler(this.splitContainer2_SplitterMoved);
            // 
            // tableLayoutPanel3
            // 
            this.tableLayoutPanel3.ColumnCount = 1;
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel3.Controls.Add(this.resultsLabel, 0, 0);
            this.tableLayoutPanel3.Controls.Add(this.resultsGrid, 0, 1);
            this.tableLayoutPanel3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel3.Name = "tableLayoutPanel3";
            this.tableLayoutPanel3.RowCount = 2;
            this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.AutoSize));
            this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            // 
            // resultsLabel
            // 
            this.resultsLabel.AutoSize = true;
            this.resultsLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.resultsLabel.Name = "resultsLabel";
            // 
            // resultsGrid
            // 
            this.resultsGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.resultsGrid.Name = "resultsGrid";
            this.resultsGrid.AfterColPosChanged += new Infragistics.Win.UltraWinGrid.AfterColPosChangedEventHandler(this.resultsGrid_AfterColPosChanged);
            this.resultsGrid.AfterRowActivate += new System.EventHandler(this.resultsGrid_AfterRowActivate);
            this.resultsGrid.AfterSelectChange += new Infragistics.Win.UltraWinGrid.AfterSelectChangeEventHandler(this.resultsGrid_AfterSelectChange);
            this.resultsGrid.BeforeColumnChooserDisplayed += new Infragistics.Win.UltraWinGrid.BeforeColumnChooserDisplayedEventHandler(this.resultsGrid_BeforeColumnChooserDisplayed);
            this.resultsGrid.BeforeSortChange += new Infragistics.Win.UltraWinGrid.BeforeSortChangeEventHandler(this.resultsGrid_BeforeSortChange);
            this.resultsGrid.InitializeLayout += new Infragistics.Win.UltraWinGrid.InitializeLayoutEventHandler(this.resultsGrid_InitializeLayout);
            this.resultsGrid.MouseEnterElement += new Infragistics.Win.UIElementEventHandler(this.resultsGrid_MouseEnterElement);
            this.resultsGrid.KeyDown += new System.Windows.Forms.KeyEventHandler(this.resultsGrid_KeyDown);
            this.resultsGrid.MouseDown += new System.Windows.Forms.MouseEventHandler(this.resultsGrid_MouseDown);
            // 
            // tableLayoutPanel7
            // 
            this.tableLayoutPanel7.ColumnCount = 2;
            this.tableLayoutPanel7.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel7.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel7.Controls.Add(this.detailsLabel, 0, 0);
            this.tableLayoutPanel7.Controls.Add(this.detailsGrid, 0, 1);
            this.tableLayoutPanel7.Controls.Add(this.btnSetAsResult, 0, 2);
            this.tableLayoutPanel7.Controls.Add(this.btnMixtureSearch, 1, 2);
            this.tableLayoutPanel7.SetColumnSpan(this.detailsLabel, 2);
            this.tableLayoutPanel7.SetColumnSpan(this.detailsGrid, 2);
            this.tableLayoutPanel7.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel7.Name = "tableLayoutPanel7";
            this.tableLayoutPanel7.RowCount = 3;
            this.tableLayoutPanel7.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.AutoSize));
            this.tableLayoutPanel7.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel7.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.AutoSize));
            // 
            // detailsLabel
            // 
            this.detailsLabel.AutoSize = true;
            this.detailsLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.detailsLabel.Name = "detailsLabel";
            // 
            // detailsGrid
            // 
            this.detailsGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.detailsGrid.Name = "detailsGrid";
            this.detailsGrid.AfterColPosChanged += new Infragistics.Win.UltraWinGrid.AfterColPosChangedEventHandler(this.detailsGrid_AfterColPosChanged);
            this.detailsGrid.AfterSelectChange += new Infragistics.Win.UltraWinGrid.AfterSelectChangeEventHandler(this.detailsGrid_AfterSelectChange);
            this.detailsGrid.BeforeColumnChooserDisplayed += new Infragistics.Win.UltraWinGrid.BeforeColumnChooserDisplayedEventHandler(this.detailsGrid_BeforeColumnChooserDisplayed);
            this.detailsGrid.BeforeSortChange += new Infragistics.Win.UltraWinGrid.BeforeSortChangeEventHandler(this.detailsGrid_BeforeSortChange);
            this.detailsGrid.MouseEnterElement += new Infragistics.Win.UIElementEventHandler(this.detailsGrid_MouseEnterElement);
            this.detailsGrid.KeyDown += new System.Windows.Forms.KeyEventHandler(this.detailsGrid_KeyDown);
            this.detailsGrid.MouseClick += new System.Windows.Forms.MouseEventHandler(this.detailsGrid_MouseClick);
            this.detailsGrid.MouseDown += new System.Windows.Forms.MouseEventHandler(this.detailsGrid_MouseDown);
            // 
            // btnSetAsResult
            // 
            this.btnSetAsResult.AutoSize = true;
            this.btnSetAsResult.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btnSetAsResult.Name = "btnSetAsResult";
            this.btnSetAsResult.Click += new System.EventHandler(this.btnSetAsResult_Click);
            // 
            // btnMixtureSearch
            // 
            this.btnMixtureSearch.AutoSize = true;
            this.btnMixtureSearch.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btnMixtureSearch.Name = "btnMixtureSearch";
            this.btnMixtureSearch.Click += new System.EventHandler(this.btnMixtureSearch_Click);
            // 
            // splitContainer3
            // 
            this.splitContainer3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer3.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainer3.Name = "splitContainer3";
            this.splitContainer3.Panel1.Controls.Add(this.axGsgraph321);
            this.splitContainer3.Panel2.Controls.Add(this.tableLayoutPanel6);
            this.splitContainer3.Size = new System.Drawing.Size(794, 224);
            this.splitContainer3.SplitterDistance = 560;
            this.splitContainer3.SizeChanged += new System.EventHandler(this.splitContainer3_SizeChanged);
            this.splitContainer3.SplitterMoved += new System.Windows.Forms.SplitterEventHandler(this.splitContainer3_SplitterMoved);
            // 
            // axGsgraph321
            // 
            this.axGsgraph321.Dock = System.Windows.Forms.DockStyle.Fill;
            this.axGsgraph321.Name = "axGsgraph321";
            this.axGsgraph321.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.axGsgraph321_PreviewKeyDown);
            // 
            // tableLayoutPanel6
            // 
            this.tableLayoutPanel6.ColumnCount = 1;
            this.tableLayoutPanel6.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel6.Controls.Add(this.peCustomFieldsUserControl1, 0, 0);
            this.tableLayoutPanel6.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel6.Name = "tableLayoutPanel6";
            this.tableLayoutPanel6.RowCount = 1;
            this.tableLayoutPanel6.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            // 
            // peCustomFieldsUserControl1
            // 
            this.peCustomFieldsUserControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.peCustomFieldsUserControl1.Name = "peCustomFieldsUserControl1";
            // 
            // tableLayoutPanel4
            // 
            this.tableLayoutPanel4.ColumnCount = 2;
            this.tableLayoutPanel4.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel4.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.AutoSize));
            this.tableLayoutPanel4.Controls.Add(this.searchProgressBar, 0, 0);
            this.tableLayoutPanel4.Controls.Add(this.btnCancel, 1, 0);
            this.tableLayoutPanel4.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel4.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanel4.Name = "tableLayoutPanel4";
            this.tableLayoutPanel4.RowCount = 1;
            this.tableLayoutPanel4.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            // 
            // searchProgressBar
            // 
            this.searchProgressBar.Dock = System.Windows.Forms.DockStyle.Fill;
            this.searchProgressBar.Name = "searchProgressBar";
            // 
            // btnCancel
            // 
            this.btnCancel.AutoSize = true;
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Text = "Cancel";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // tableLayoutPanel5
            // 
            this.tableLayoutPanel5.ColumnCount = 2;
            this.tableLayoutPanel5.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 26F));
            this.tableLayoutPanel5.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel5.Controls.Add(this.errorImage, 0, 0);
            this.tableLayoutPanel5.Controls.Add(this.errorLinkLabel, 1, 0);
            this.tableLayoutPanel5.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel5.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanel5.Name = "tableLayoutPanel5";
            this.tableLayoutPanel5.RowCount = 1;
            this.tableLayoutPanel5.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            // 
            // errorImage
            // 
            this.errorImage.Dock = System.Windows.Forms.DockStyle.Fill;
            this.errorImage.Name = "errorImage";
            this.errorImage.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.errorImage.TabStop = false;
            // 
            // errorLinkLabel
            // 
            this.errorLinkLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.errorLinkLabel.Name = "errorLinkLabel";
            this.errorLinkLabel.LinkClicked += new Infragistics.Win.FormattedLinkLabel.LinkClickedEventHandler(this.errorLinkLabel_LinkClicked);
            // 
            // ultraToolbarsManager1
            // 
            this.ultraToolbarsManager1.DockWithinContainer = this;
            this.ultraToolbarsManager1.ToolClick += new Infragistics.Win.UltraWinToolbars.ToolClickEventHandler(this.ultraToolbarsManager1_ToolClick);
            // 
            // _PESearchProcessDisplay_Toolbars_Dock_Area_Left
            // 
            this._PESearchProcessDisplay_Toolbars_Dock_Area_Left.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Left;
            this._PESearchProcessDisplay_Toolbars_Dock_Area_Left.Name = "_PESearchProcessDisplay_Toolbars_Dock_Area_Left";
            this._PESearchProcessDisplay_Toolbars_Dock_Area_Left.ToolbarsManager = this.ultraToolbarsManager1;
            // 
            // _PESearchProcessDisplay_Toolbars_Dock_Area_Right
            // 
            this._PESearchProcessDisplay_Toolbars_Dock_Area_Right.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Right;
            this._PESearchProcessDisplay_Toolbars_Dock_Area_Right.Name = "_PESearchProcessDisplay_Toolbars_Dock_Area_Right";
            this._PESearchProcessDisplay_Toolbars_Dock_Area_Right.ToolbarsManager = this.ultraToolbarsManager1;
            // 
            // _PESearchProcessDisplay_Toolbars_Dock_Area_Top
            // 
            this._PESearchProcessDisplay_Toolbars_Dock_Area_Top.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Top;
            this._PESearchProcessDisplay_Toolbars_Dock_Area_Top.Name = "_PESearchProcessDisplay_Toolbars_Dock_Area_Top";
            this._PESearchProcessDisplay_Toolbars_Dock_Area_Top.ToolbarsManager = this.ultraToolbarsManager1;
            // 
            // _PESearchProcessDisplay_Toolbars_Dock_Area_Bottom
            // 
            this._PESearchProcessDisplay_Toolbars_Dock_Area_Bottom.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Bottom;
            this._PESearchProcessDisplay_Toolbars_Dock_Area_Bottom.Name = "_PESearchProcessDisplay_Toolbars_Dock_Area_Bottom";
            this._PESearchProcessDisplay_Toolbars_Dock_Area_Bottom.ToolbarsManager = this.ultraToolbarsManager1;
            // 
            // imageListSmall
            // 
            this.imageListSmall.ImageSize = new System.Drawing.Size(16, 16);
            this.imageListSmall.Images.Add("delete.ico", new System.Drawing.Bitmap(16, 16));
            this.imageListSmall.Images.Add("copy.ico", new System.Drawing.Bitmap(16, 16));
            this.imageListSmall.Images.Add("graph.ico", new System.Drawing.Bitmap(16, 16));
            // 
            // imageListLarge
            // 
            this.imageListLarge.ImageSize = new System.Drawing.Size(32, 32);
            this.imageListLarge.Images.Add("delete.ico", new System.Drawing.Bitmap(32, 32));
            this.imageListLarge.Images.Add("copy.ico", new System.Drawing.Bitmap(32, 32));
            this.imageListLarge.Images.Add("graph.ico", new System.Drawing.Bitmap(32, 32));
            // 
            // ultraToolTipManager1
            // 
            this.ultraToolTipManager1.ContainingControl = this;
            // 
            // PESearchProcessDisplay
            // 
            this.Controls.Add(this.panel1);
            this.Controls.Add(this._PESearchProcessDisplay_Toolbars_Dock_Area_Left);
            this.Controls.Add(this._PESearchProcessDisplay_Toolbars_Dock_Area_Right);
            this.Controls.Add(this._PESearchProcessDisplay_Toolbars_Dock_Area_Top);
            this.Controls.Add(this._PESearchProcessDisplay_Toolbars_Dock_Area_Bottom);
            this.Name = "PESearchProcessDisplay";
            this.Size = new System.Drawing.Size(800, 500);
            this.Load += new System.EventHandler(this.PESearchProcessDisplay_Load);
            this.panel1.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel2.ResumeLayout(false);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            this.splitContainer2.Panel1.ResumeLayout(false);
            this.splitContainer2.Panel2.ResumeLayout(false);
            this.splitContainer2.ResumeLayout(false);
            this.tableLayoutPanel3.ResumeLayout(false);
            this.tableLayoutPanel3.PerformLayout();
            this.tableLayoutPanel7.ResumeLayout(false);
            this.tableLayoutPanel7.PerformLayout();
            this.splitContainer3.Panel1.ResumeLayout(false);
            this.splitContainer3.Panel2.ResumeLayout(false);
            this.splitContainer3.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.axGsgraph321)).EndInit();
            this.tableLayoutPanel6.ResumeLayout(false);
            this.tableLayoutPanel4.ResumeLayout(false);
            this.tableLayoutPanel4.PerformLayout();
            this.tableLayoutPanel5.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ultraToolbarsManager1)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
