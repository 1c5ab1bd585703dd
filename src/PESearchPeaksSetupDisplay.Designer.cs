namespace Dralaren.GarmeNex.MSSearchProcess
{
  partial class PESearchPeaksSetupDisplay
  {
    private System.ComponentModel.IContainer components = null;

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Component Designer generated code

    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PESearchPeaksSetupDisplay));
      Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance2 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance3 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance4 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance5 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance6 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance7 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance8 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance9 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance10 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance11 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance12 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance13 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance14 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance15 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance16 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance17 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance18 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance19 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance20 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance21 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance22 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance23 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance24 = new Infragistics.Win.Appearance();
      Infragistics.Win.UltraWinToolbars.OptionSet optionSet1 = new Infragistics.Win.UltraWinToolbars.OptionSet("ProcessView");
      Infragistics.Win.UltraWinToolbars.UltraToolbar ultraToolbar1 = new Infragistics.Win.UltraWinToolbars.UltraToolbar("UltraToolbar1");
      Infragistics.Win.UltraWinToolbars.StateButtonTool stateButtonTool1 = new Infragistics.Win.UltraWinToolbars.StateButtonTool("Split", "ProcessView");
      Infragistics.Win.UltraWinToolbars.StateButtonTool stateButtonTool2 = new Infragistics.Win.UltraWinToolbars.StateButtonTool("Overlaid", "ProcessView");
      Infragistics.Win.UltraWinToolbars.StateButtonTool stateButtonTool3 = new Infragistics.Win.UltraWinToolbars.StateButtonTool("Split", "ProcessView");
      Infragistics.Win.UltraWinToolbars.StateButtonTool stateButtonTool4 = new Infragistics.Win.UltraWinToolbars.StateButtonTool("Overlaid", "ProcessView");
      this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
      this.splitContainer1 = new System.Windows.Forms.SplitContainer();
      this.axGsgraph321 = new AxGSGRAPH32Lib.AxGsgraph32();
      this.axGsgraph322 = new AxGSGRAPH32Lib.AxGsgraph32();
      this.panel1 = new System.Windows.Forms.Panel();
      this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
      this.panel3 = new System.Windows.Forms.Panel();
      this.cancelButton = new Infragistics.Win.Misc.UltraButton();
      this.searchButton = new Infragistics.Win.Misc.UltraButton();
      this.ultraGroupBox1 = new Infragistics.Win.Misc.UltraGroupBox();
      this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
      this.panel2 = new System.Windows.Forms.Panel();
      this.ultraGrid1 = new Infragistics.Win.UltraWinGrid.UltraGrid();
      this.panel5 = new System.Windows.Forms.Panel();
      this.unmatchedRegionsButton = new Infragistics.Win.Misc.UltraButton();
      this.addRegionButton = new Infragistics.Win.Misc.UltraButton();
      this.removeRegionButton = new Infragistics.Win.Misc.UltraButton();
      this.ultraGroupBox2 = new Infragistics.Win.Misc.UltraGroupBox();
      this.tableLayoutPanel4 = new System.Windows.Forms.TableLayoutPanel();
      this.panel4 = new System.Windows.Forms.Panel();
      this.ultraGrid2 = new Infragistics.Win.UltraWinGrid.UltraGrid();
      this.panel6 = new System.Windows.Forms.Panel();
      this.removeComponentButton = new Infragistics.Win.Misc.UltraButton();
      this.addComponentButton = new Infragistics.Win.Misc.UltraButton();
      this._panel1_Toolbars_Dock_Area_Left = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
      this.ultraToolbarsManager1 = new Infragistics.Win.UltraWinToolbars.UltraToolbarsManager(this.components);
      this._panel1_Toolbars_Dock_Area_Right = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
      this._panel1_Toolbars_Dock_Area_Top = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
      this._panel1_Toolbars_Dock_Area_Bottom = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
      this.ultraToolTipManager1 = new Infragistics.Win.UltraWinToolTip.UltraToolTipManager(this.components);
      this.ultraExpandableGroupBox1 = new Infragistics.Win.Misc.UltraExpandableGroupBox();
      this.ultraExpandableGroupBoxPanel1 = new Infragistics.Win.Misc.UltraExpandableGroupBoxPanel();
      this.tableLayoutPanel1.SuspendLayout();
      this.splitContainer1.Panel1.SuspendLayout();
      this.splitContainer1.Panel2.SuspendLayout();
      this.splitContainer1.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.axGsgraph321)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.axGsgraph322)).BeginInit();
      this.panel1.SuspendLayout();
      this.tableLayoutPanel2.SuspendLayout();
      this.panel3.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.ultraGroupBox1)).BeginInit();
      this.ultraGroupBox1.SuspendLayout();
      this.tableLayoutPanel3.SuspendLayout();
      this.panel2.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.ultraGrid1)).BeginInit();
      this.panel5.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.ultraGroupBox2)).BeginInit();
      this.ultraGroupBox2.SuspendLayout();
      this.tableLayoutPanel4.SuspendLayout();
      this.panel4.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.ultraGrid2)).BeginInit();
      this.panel6.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.ultraToolbarsManager1)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.ultraExpandableGroupBox1)).BeginInit();
      this.ultraExpandableGroupBox1.SuspendLayout();
      this.SuspendLayout();
      // 
      // tableLayoutPanel1
      // 
      this.tableLayoutPanel1.BackColor = System.Drawing.SystemColors.Control;
      this.tableLayoutPanel1.ColumnCount = 1;
      this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.tableLayoutPanel1.Controls.Add(this.splitContainer1, 0, 0);
      this.tableLayoutPanel1.Controls.Add(this.panel1, 0, 1);
      this.tableLayoutPanel1.Cursor = System.Windows.Forms.Cursors.Default;
      this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
      this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
      this.tableLayoutPanel1.Name = "tableLayoutPanel1";
      this.tableLayoutPanel1.RowCount = 2;
      this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 200F));
      this.tableLayoutPanel1.Size = new System.Drawing.Size(870, 430);
      this.tableLayoutPanel1.TabIndex = 0;
      // 
      // splitContainer1
      // 
      this.splitContainer1.BackColor = System.Drawing.SystemColors.Control;
      this.splitContainer1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.splitContainer1.Cursor = System.Windows.Forms.Cursors.Default;
      this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
      this.splitContainer1.Location = new System.Drawing.Point(3, 3);
      this.splitContainer1.Name = "splitContainer1";
      this.splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
      this.splitContainer1.Panel1.Controls.Add(this.axGsgraph321);
      this.splitContainer1.Panel2.Controls.Add(this.axGsgraph322);
      this.splitContainer1.Size = new System.Drawing.Size(864, 224);
      this.splitContainer1.SplitterDistance = 110;
      this.splitContainer1.TabIndex = 0;
      // 
      // axGsgraph321
      // 
      this.axGsgraph321.Dock = System.Windows.Forms.DockStyle.Fill;
      this.axGsgraph321.Enabled = true;
      this.axGsgraph321.Location = new System.Drawing.Point(0, 0);
      this.axGsgraph321.Name = "axGsgraph321";
      this.axGsgraph321.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("axGsgraph321.OcxState")));
      this.axGsgraph321.Size = new System.Drawing.Size(862, 108);
      this.axGsgraph321.TabIndex = 0;
      this.axGsgraph321.RangeMarkerChanged += new AxGSGRAPH32Lib._DGsgraph32Events_RangeMarkerChangedEventHandler(this.axGsgraph321_RangeMarkerChanged);
      // 
      // axGsgraph322
      // 
      this.axGsgraph322.Dock = System.Windows.Forms.DockStyle.Fill;
      this.axGsgraph322.Enabled = true;
      this.axGsgraph322.Location = new System.Drawing.Point(0, 0);
      this.axGsgraph322.Name = "axGsgraph322";
      this.axGsgraph322.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("axGsgraph322.OcxState")));
      this.axGsgraph322.Size = new System.Drawing.Size(862, 108);
      this.axGsgraph322.TabIndex = 0;
      // 
      // panel1
      // 
      this.panel1.BackColor = System.Drawing.SystemColors.Control;
      this.panel1.Controls.Add(this.tableLayoutPanel2);
      this.panel1.Controls.Add(this._panel1_Toolbars_Dock_Area_Left);
      this.panel1.Controls.Add(this._panel1_Toolbars_Dock_Area_Right);
      this.panel1.Controls.Add(this._panel1_Toolbars_Dock_Area_Top);
      this.panel1.Controls.Add(this._panel1_Toolbars_Dock_Area_Bottom);
      this.panel1.Cursor = System.Windows.Forms.Cursors.Default;
      this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
      this.panel1.Location = new System.Drawing.Point(3, 233);
      this.panel1.Name = "panel1";
      this.panel1.Size = new System.Drawing.Size(864, 194);
      this.panel1.TabIndex = 1;
      // 
      // tableLayoutPanel2
      // 
      this.tableLayoutPanel2.ColumnCount = 3;
      this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
      this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
      this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 102F));
      this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
      this.tableLayoutPanel2.Controls.Add(this.panel3, 2, 0);
      this.tableLayoutPanel2.Controls.Add(this.ultraGroupBox1, 0, 0);
      this.tableLayoutPanel2.Controls.Add(this.ultraGroupBox2, 1, 0);
      this.tableLayoutPanel2.Cursor = System.Windows.Forms.Cursors.Default;
      this.tableLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
      this.tableLayoutPanel2.Location = new System.Drawing.Point(58, 0);
      this.tableLayoutPanel2.Name = "tableLayoutPanel2";
      this.tableLayoutPanel2.RowCount = 1;
      this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.tableLayoutPanel2.Size = new System.Drawing.Size(806, 194);
      this.tableLayoutPanel2.TabIndex = 4;
      // 
      // panel3
      // 
      this.panel3.Controls.Add(this.cancelButton);
      this.panel3.Controls.Add(this.searchButton);
      this.panel3.Cursor = System.Windows.Forms.Cursors.Default;
      this.panel3.Dock = System.Windows.Forms.DockStyle.Fill;
      this.panel3.Location = new System.Drawing.Point(707, 3);
      this.panel3.Name = "panel3";
      this.panel3.Size = new System.Drawing.Size(96, 188);
      this.panel3.TabIndex = 1;
      // 
      // cancelButton
      // 
      this.cancelButton.Cursor = System.Windows.Forms.Cursors.Default;
      this.cancelButton.Location = new System.Drawing.Point(3, 67);
      this.cancelButton.Name = "cancelButton";
      this.cancelButton.Size = new System.Drawing.Size(92, 23);
      this.cancelButton.TabIndex = 1;
      this.cancelButton.Text = "Cancel";
      this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
      // 
      // searchButton
      // 
      this.searchButton.Cursor = System.Windows.Forms.Cursors.Default;
      this.searchButton.Location = new System.Drawing.Point(4, 16);
      this.searchButton.Name = "searchButton";
      this.searchButton.Size = new System.Drawing.Size(92, 40);
      this.searchButton.TabIndex = 0;
      this.searchButton.Text = "Search Regions";
      this.searchButton.Click += new System.EventHandler(this.searchButton_Click);
      // 
      // ultraGroupBox1
      // 
      this.ultraGroupBox1.Controls.Add(this.tableLayoutPanel3);
      this.ultraGroupBox1.Dock = System.Windows.Forms.DockStyle.Fill;
      this.ultraGroupBox1.Location = new System.Drawing.Point(3, 3);
      this.ultraGroupBox1.Name = "ultraGroupBox1";
      this.ultraGroupBox1.Size = new System.Drawing.Size(346, 188);
      this.ultraGroupBox1.TabIndex = 6;
      this.ultraGroupBox1.Text = "Regions to be searched";
      // 
      // tableLayoutPanel3
      // 
      this.tableLayoutPanel3.ColumnCount = 2;
      this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 88F));
      this.tableLayoutPanel3.Controls.Add(this.panel2, 0, 0);
      this.tableLayoutPanel3.Controls.Add(this.panel5, 1, 0);
      this.tableLayoutPanel3.Dock = System.Windows.Forms.DockStyle.Fill;
      this.tableLayoutPanel3.Location = new System.Drawing.Point(3, 16);
      this.tableLayoutPanel3.Name = "tableLayoutPanel3";
      this.tableLayoutPanel3.RowCount = 1;
      this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.tableLayoutPanel3.Size = new System.Drawing.Size(340, 169);
      this.tableLayoutPanel3.TabIndex = 0;
      // 
      // panel2
      // 
      this.panel2.Controls.Add(this.ultraGrid1);
      this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
      this.panel2.Location = new System.Drawing.Point(3, 3);
      this.panel2.Name = "panel2";
      this.panel2.Size = new System.Drawing.Size(246, 163);
      this.panel2.TabIndex = 2;
      // 
      // ultraGrid1
      // 
      this.ultraGrid1.Cursor = System.Windows.Forms.Cursors.Default;
      appearance1.BackColor = System.Drawing.SystemColors.Window;
      appearance1.BorderColor = System.Drawing.SystemColors.InactiveCaption;
      this.ultraGrid1.DisplayLayout.Appearance = appearance1;
      this.ultraGrid1.DisplayLayout.AutoFitStyle = Infragistics.Win.UltraWinGrid.AutoFitStyle.ExtendLastColumn;
      this.ultraGrid1.DisplayLayout.BorderStyle = Infragistics.Win.UIElementBorderStyle.Solid;
      this.ultraGrid1.DisplayLayout.CaptionVisible = Infragistics.Win.DefaultableBoolean.False;
      appearance2.BackColor = System.Drawing.SystemColors.ActiveBorder;
      appearance2.BackColor2 = System.Drawing.SystemColors.ControlDark;
      appearance2.BackGradientStyle = Infragistics.Win.GradientStyle.Vertical;
      appearance2.BorderColor = System.Drawing.SystemColors.Window;
      this.ultraGrid1.DisplayLayout.GroupByBox.Appearance = appearance2;
      appearance3.ForeColor = System.Drawing.SystemColors.GrayText;
      this.ultraGrid1.DisplayLayout.GroupByBox.BandLabelAppearance = appearance3;
      this.ultraGrid1.DisplayLayout.GroupByBox.BorderStyle = Infragistics.Win.UIElementBorderStyle.Solid;
      appearance4.BackColor = System.Drawing.SystemColors.ControlLightLight;
      appearance4.BackColor2 = System.Drawing.SystemColors.Control;
      appearance4.BackGradientStyle = Infragistics.Win.GradientStyle.Horizontal;
      appearance4.ForeColor = System.Drawing.SystemColors.GrayText;
      this.ultraGrid1.DisplayLayout.GroupByBox.PromptAppearance = appearance4;
      this.ultraGrid1.DisplayLayout.MaxColScrollRegions = 1;
      this.ultraGrid1.DisplayLayout.MaxRowScrollRegions = 1;
      appearance5.BackColor = System.Drawing.SystemColors.Window;
      appearance5.ForeColor = System.Drawing.SystemColors.ControlText;
      this.ultraGrid1.DisplayLayout.Override.ActiveCellAppearance = appearance5;
      appearance6.BackColor = System.Drawing.SystemColors.Highlight;
      appearance6.ForeColor = System.Drawing.SystemColors.HighlightText;
      this.ultraGrid1.DisplayLayout.Override.ActiveRowAppearance = appearance6;
      this.ultraGrid1.DisplayLayout.Override.AllowColMoving = Infragistics.Win.UltraWinGrid.AllowColMoving.NotAllowed;
      this.ultraGrid1.DisplayLayout.Override.AllowColSwapping = Infragistics.Win.UltraWinGrid.AllowColSwapping.NotAllowed;
      this.ultraGrid1.DisplayLayout.Override.AllowRowFiltering = Infragistics.Win.DefaultableBoolean.False;
      this.ultraGrid1.DisplayLayout.Override.BorderStyleCell = Infragistics.Win.UIElementBorderStyle.Dotted;
      this.ultraGrid1.DisplayLayout.Override.BorderStyleRow = Infragistics.Win.UIElementBorderStyle.Dotted;
      appearance7.BackColor = System.Drawing.SystemColors.Window;
      this.ultraGrid1.DisplayLayout.Override.CardAreaAppearance = appearance7;
      appearance8.BorderColor = System.Drawing.Color.Silver;
      appearance8.TextTrimming = Infragistics.Win.TextTrimming.EllipsisCharacter;
      this.ultraGrid1.DisplayLayout.Override.CellAppearance = appearance8;
      this.ultraGrid1.DisplayLayout.Override.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.EditAndSelectText;
      this.ultraGrid1.DisplayLayout.Override.CellPadding = 0;
      appearance9.BackColor = System.Drawing.SystemColors.Control;
      appearance9.BackColor2 = System.Drawing.SystemColors.ControlDark;
      appearance9.BackGradientAlignment = Infragistics.Win.GradientAlignment.Element;
      appearance9.BackGradientStyle = Infragistics.Win.GradientStyle.Horizontal;
      appearance9.BorderColor = System.Drawing.SystemColors.Window;
      this.ultraGrid1.DisplayLayout.Override.GroupByRowAppearance = appearance9;
      appearance10.TextHAlignAsString = "Left";
      this.ultraGrid1.DisplayLayout.Override.HeaderAppearance = appearance10;
      this.ultraGrid1.DisplayLayout.Override.HeaderClickAction = Infragistics.Win.UltraWinGrid.HeaderClickAction.SortMulti;
      this.ultraGrid1.DisplayLayout.Override.HeaderStyle = Infragistics.Win.HeaderStyle.WindowsXPCommand;
      appearance11.BackColor = System.Drawing.SystemColors.Window;
      appearance11.BorderColor = System.Drawing.Color.Silver;
      this.ultraGrid1.DisplayLayout.Override.RowAppearance = appearance11;
      this.ultraGrid1.DisplayLayout.Override.RowSelectorHeaderStyle = Infragistics.Win.UltraWinGrid.RowSelectorHeaderStyle.SeparateElement;
      this.ultraGrid1.DisplayLayout.Override.RowSelectors = Infragistics.Win.DefaultableBoolean.True;
      this.ultraGrid1.DisplayLayout.Override.RowSizing = Infragistics.Win.UltraWinGrid.RowSizing.AutoFree;
      this.ultraGrid1.DisplayLayout.Override.RowSizingArea = Infragistics.Win.UltraWinGrid.RowSizingArea.EntireRow;
      appearance12.BackColor = System.Drawing.SystemColors.ControlLight;
      this.ultraGrid1.DisplayLayout.Override.TemplateAddRowAppearance = appearance12;
      this.ultraGrid1.DisplayLayout.ScrollBounds = Infragistics.Win.UltraWinGrid.ScrollBounds.ScrollToFill;
      this.ultraGrid1.DisplayLayout.ScrollStyle = Infragistics.Win.UltraWinGrid.ScrollStyle.Immediate;
      this.ultraGrid1.DisplayLayout.ViewStyle = Infragistics.Win.UltraWinGrid.ViewStyle.SingleBand;
      this.ultraGrid1.Dock = System.Windows.Forms.DockStyle.Fill;
      this.ultraGrid1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.ultraGrid1.Location = new System.Drawing.Point(0, 0);
      this.ultraGrid1.Name = "ultraGrid1";
      this.ultraGrid1.Size = new System.Drawing.Size(246, 163);
      this.ultraGrid1.TabIndex = 0;
      this.ultraGrid1.Text = "ultraGrid1";
      this.ultraGrid1.BeforeEnterEditMode += new System.ComponentModel.CancelEventHandler(this.ultraGrid1_BeforeEnterEditMode);
      this.ultraGrid1.AfterExitEditMode += new System.EventHandler(this.ultraGrid1_AfterExitEditMode);
      this.ultraGrid1.AfterCellActivate += new System.EventHandler(this.ultraGrid1_AfterCellActivate);
      this.ultraGrid1.AfterSelectChange += new Infragistics.Win.UltraWinGrid.AfterSelectChangeEventHandler(this.ultraGrid1_AfterSelectChange);
      this.ultraGrid1.InitializeLayout += new Infragistics.Win.UltraWinGrid.InitializeLayoutEventHandler(this.ultraGrid1_InitializeLayout);
      this.ultraGrid1.BeforeExitEditMode += new Infragistics.Win.UltraWinGrid.BeforeExitEditModeEventHandler(this.ultraGrid1_BeforeExitEditMode);
      this.ultraGrid1.AfterColPosChanged += new Infragistics.Win.UltraWinGrid.AfterColPosChangedEventHandler(this.ultraGrid1_AfterColPosChanged);
      this.ultraGrid1.CellChange += new Infragistics.Win.UltraWinGrid.CellEventHandler(this.ultraGrid1_CellChange);
      this.ultraGrid1.MouseEnterElement += new Infragistics.Win.UIElementEventHandler(this.ultraGrid1_MouseEnterElement);
      // 
      // panel5
      // 
      this.panel5.Controls.Add(this.unmatchedRegionsButton);
      this.panel5.Controls.Add(this.addRegionButton);
      this.panel5.Controls.Add(this.removeRegionButton);
      this.panel5.Dock = System.Windows.Forms.DockStyle.Fill;
      this.panel5.Location = new System.Drawing.Point(255, 3);
      this.panel5.Name = "panel5";
      this.panel5.Size = new System.Drawing.Size(82, 163);
      this.panel5.TabIndex = 3;
      // 
      // unmatchedRegionsButton
      // 
      this.unmatchedRegionsButton.Location = new System.Drawing.Point(3, 61);
      this.unmatchedRegionsButton.Name = "unmatchedRegionsButton";
      this.unmatchedRegionsButton.Size = new System.Drawing.Size(75, 53);
      this.unmatchedRegionsButton.TabIndex = 2;
      this.unmatchedRegionsButton.Text = "Unmatched Peak Regions";
      this.unmatchedRegionsButton.Click += new System.EventHandler(this.unmatchedRegionsButton_Click);
      // 
      // addRegionButton
      // 
      this.addRegionButton.Cursor = System.Windows.Forms.Cursors.Default;
      this.addRegionButton.Location = new System.Drawing.Point(4, 32);
      this.addRegionButton.Name = "addRegionButton";
      this.addRegionButton.Size = new System.Drawing.Size(75, 23);
      this.addRegionButton.TabIndex = 0;
      this.addRegionButton.Text = "Add Region";
      this.addRegionButton.Click += new System.EventHandler(this.addRegionButton_Click);
      // 
      // removeRegionButton
      // 
      this.removeRegionButton.Cursor = System.Windows.Forms.Cursors.Default;
      this.removeRegionButton.Location = new System.Drawing.Point(3, 3);
      this.removeRegionButton.Name = "removeRegionButton";
      this.removeRegionButton.Size = new System.Drawing.Size(75, 23);
      this.removeRegionButton.TabIndex = 1;
      this.removeRegionButton.Text = "Remove";
      this.removeRegionButton.Click += new System.EventHandler(this.removeRegionButton_Click);
      // 
      // ultraGroupBox2
      // 
      this.ultraGroupBox2.Controls.Add(this.tableLayoutPanel4);
      this.ultraGroupBox2.Dock = System.Windows.Forms.DockStyle.Fill;
      this.ultraGroupBox2.Location = new System.Drawing.Point(355, 3);
      this.ultraGroupBox2.Name = "ultraGroupBox2";
      this.ultraGroupBox2.Size = new System.Drawing.Size(346, 188);
      this.ultraGroupBox2.TabIndex = 7;
      this.ultraGroupBox2.Text = "Known components";
      // 
      // tableLayoutPanel4
      // 
      this.tableLayoutPanel4.ColumnCount = 2;
      this.tableLayoutPanel4.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.tableLayoutPanel4.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 100F));
      this.tableLayoutPanel4.Controls.Add(this.panel4, 0, 0);
      this.tableLayoutPanel4.Controls.Add(this.panel6, 1, 0);
      this.tableLayoutPanel4.Dock = System.Windows.Forms.DockStyle.Fill;
      this.tableLayoutPanel4.Location = new System.Drawing.Point(3, 16);
      this.tableLayoutPanel4.Name = "tableLayoutPanel4";
      this.tableLayoutPanel4.RowCount = 1;
      this.tableLayoutPanel4.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.tableLayoutPanel4.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 169F));
      this.tableLayoutPanel4.Size = new System.Drawing.Size(340, 169);
      this.tableLayoutPanel4.TabIndex = 0;
      // 
      // panel4
      // 
      this.panel4.Controls.Add(this.ultraGrid2);
      this.panel4.Dock = System.Windows.Forms.DockStyle.Fill;
      this.panel4.Location = new System.Drawing.Point(3, 3);
      this.panel4.Name = "panel4";
      this.panel4.Size = new System.Drawing.Size(234, 163);
      this.panel4.TabIndex = 3;
      // 
      // ultraGrid2
      // 
      this.ultraGrid2.Cursor = System.Windows.Forms.Cursors.Hand;
      appearance13.BackColor = System.Drawing.SystemColors.Window;
      appearance13.BorderColor = System.Drawing.SystemColors.InactiveCaption;
      this.ultraGrid2.DisplayLayout.Appearance = appearance13;
      this.ultraGrid2.DisplayLayout.AutoFitStyle = Infragistics.Win.UltraWinGrid.AutoFitStyle.ExtendLastColumn;
      this.ultraGrid2.DisplayLayout.BorderStyle = Infragistics.Win.UIElementBorderStyle.Solid;
      this.ultraGrid2.DisplayLayout.CaptionVisible = Infragistics.Win.DefaultableBoolean.False;
      appearance14.BackColor = System.Drawing.SystemColors.ActiveBorder;
      appearance14.BackColor2 = System.Drawing.SystemColors.ControlDark;
      appearance14.BackGradientStyle = Infragistics.Win.GradientStyle.Vertical;
      appearance14.BorderColor = System.Drawing.SystemColors.Window;
      this.ultraGrid2.DisplayLayout.GroupByBox.Appearance = appearance14;
      appearance15.ForeColor = System.Drawing.SystemColors.GrayText;
      this.ultraGrid2.DisplayLayout.GroupByBox.BandLabelAppearance = appearance15;
      this.ultraGrid2.DisplayLayout.GroupByBox.BorderStyle = Infragistics.Win.UIElementBorderStyle.Solid;
      appearance16.BackColor = System.Drawing.SystemColors.ControlLightLight;
      appearance16.BackColor2 = System.Drawing.SystemColors.Control;
      appearance16.BackGradientStyle = Infragistics.Win.GradientStyle.Horizontal;
      appearance16.ForeColor = System.Drawing.SystemColors.GrayText;
      this.ultraGrid2.DisplayLayout.GroupByBox.PromptAppearance = appearance16;
      this.ultraGrid2.DisplayLayout.MaxColScrollRegions = 1;
      this.ultraGrid2.DisplayLayout.MaxRowScrollRegions = 1;
      appearance17.BackColor = System.Drawing.SystemColors.Window;
      appearance17.ForeColor = System.Drawing.SystemColors.ControlText;
      this.ultraGrid2.DisplayLayout.Override.ActiveCellAppearance = appearance17;
      appearance18.BackColor = System.Drawing.SystemColors.Highlight;
      appearance18.ForeColor = System.Drawing.SystemColors.HighlightText;
      this.ultraGrid2.DisplayLayout.Override.ActiveRowAppearance = appearance18;
      this.ultraGrid2.DisplayLayout.Override.AllowColMoving = Infragistics.Win.UltraWinGrid.AllowColMoving.NotAllowed;
      this.ultraGrid2.DisplayLayout.Override.AllowColSwapping = Infragistics.Win.UltraWinGrid.AllowColSwapping.NotAllowed;
      this.ultraGrid2.DisplayLayout.Override.BorderStyleCell = Infragistics.Win.UIElementBorderStyle.Dotted;
      this.ultraGrid2.DisplayLayout.Override.BorderStyleRow = Infragistics.Win.UIElementBorderStyle.Dotted;
      appearance19.BackColor = System.Drawing.SystemColors.Window;
      this.ultraGrid2.DisplayLayout.Override.CardAreaAppearance = appearance19;
      appearance20.BorderColor = System.Drawing.Color.Silver;
      appearance20.TextTrimming = Infragistics.Win.TextTrimming.EllipsisCharacter;
      this.ultraGrid2.DisplayLayout.Override.CellAppearance = appearance20;
      this.ultraGrid2.DisplayLayout.Override.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.EditAndSelectText;
      this.ultraGrid2.DisplayLayout.Override.CellPadding = 0;
      appearance21.BackColor = System.Drawing.SystemColors.Control;
      appearance21.BackColor2 = System.Drawing.SystemColors.ControlDark;
      appearance21.BackGradientAlignment = Infragistics.Win.GradientAlignment.Element;
      appearance21.BackGradientStyle = Infragistics.Win.GradientStyle.Horizontal;
      appearance21.BorderColor = System.Drawing.SystemColors.Window;
      this.ultraGrid2.DisplayLayout.Override.GroupByRowAppearance = appearance21;
      appearance22.TextHAlignAsString = "Left";
      this.ultraGrid2.DisplayLayout.Override.HeaderAppearance = appearance22;
      this.ultraGrid2.DisplayLayout.Override.HeaderClickAction = Infragistics.Win.UltraWinGrid.HeaderClickAction.SortMulti;
      this.ultraGrid2.DisplayLayout.Override.HeaderStyle = Infragistics.Win.HeaderStyle.WindowsXPCommand;
      appearance23.BackColor = System.Drawing.SystemColors.Window;
      appearance23.BorderColor = System.Drawing.Color.Silver;
      this.ultraGrid2.DisplayLayout.Override.RowAppearance = appearance23;
      this.ultraGrid2.DisplayLayout.Override.RowSelectorHeaderStyle = Infragistics.Win.UltraWinGrid.RowSelectorHeaderStyle.SeparateElement;
      this.ultraGrid2.DisplayLayout.Override.RowSelectors = Infragistics.Win.DefaultableBoolean.True;
      this.ultraGrid2.DisplayLayout.Override.RowSizing = Infragistics.Win.UltraWinGrid.RowSizing.Fixed;
      appearance24.BackColor = System.Drawing.SystemColors.ControlLight;
      this.ultraGrid2.DisplayLayout.Override.TemplateAddRowAppearance = appearance24;
      this.ultraGrid2.DisplayLayout.ScrollBounds = Infragistics.Win.UltraWinGrid.ScrollBounds.ScrollToFill;
      this.ultraGrid2.DisplayLayout.ScrollStyle = Infragistics.Win.UltraWinGrid.ScrollStyle.Immediate;
      this.ultraGrid2.Dock = System.Windows.Forms.DockStyle.Fill;
      this.ultraGrid2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.ultraGrid2.Location = new System.Drawing.Point(0, 0);
      this.ultraGrid2.Name = "ultraGrid2";
      this.ultraGrid2.Size = new System.Drawing.Size(234, 163);
      this.ultraGrid2.TabIndex = 0;
      this.ultraGrid2.Text = "ultraGrid2";
      this.ultraGrid2.InitializeLayout += new Infragistics.Win.UltraWinGrid.InitializeLayoutEventHandler(this.ultraGrid2_InitializeLayout);
      this.ultraGrid2.AfterColPosChanged += new Infragistics.Win.UltraWinGrid.AfterColPosChangedEventHandler(this.ultraGrid2_AfterColPosChanged);
      this.ultraGrid2.MouseEnterElement += new Infragistics.Win.UIElementEventHandler(this.ultraGrid2_MouseEnterElement);
      // 
      // panel6
      // 
      this.panel6.Controls.Add(this.removeComponentButton);
      this.panel6.Controls.Add(this.addComponentButton);
      this.panel6.Dock = System.Windows.Forms.DockStyle.Fill;
      this.panel6.Location = new System.Drawing.Point(243, 3);
      this.panel6.Name = "panel6";
      this.panel6.Size = new System.Drawing.Size(94, 163);
      this.panel6.TabIndex = 4;
      // 
      // removeComponentButton
      // 
      this.removeComponentButton.Location = new System.Drawing.Point(0, 48);
      this.removeComponentButton.Name = "removeComponentButton";
      this.removeComponentButton.Size = new System.Drawing.Size(90, 40);
      this.removeComponentButton.TabIndex = 1;
      this.removeComponentButton.Text = "Remove Component";
      this.removeComponentButton.Click += new System.EventHandler(this.removeComponentButton_Click);
      // 
      // addComponentButton
      // 
      this.addComponentButton.Cursor = System.Windows.Forms.Cursors.Default;
      this.addComponentButton.Location = new System.Drawing.Point(0, 2);
      this.addComponentButton.Name = "addComponentButton";
      this.addComponentButton.Size = new System.Drawing.Size(90, 40);
      this.addComponentButton.TabIndex = 0;
      this.addComponentButton.Text = "Add Component";
      this.addComponentButton.Click += new System.EventHandler(this.addComponentButton_Click);
      // 
      // _panel1_Toolbars_Dock_Area_Left
      // 
      this._panel1_Toolbars_Dock_Area_Left.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
      this._panel1_Toolbars_Dock_Area_Left.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(158)))), ((int)(((byte)(190)))), ((int)(((byte)(245)))));
      this._panel1_Toolbars_Dock_Area_Left.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Left;
      this._panel1_Toolbars_Dock_Area_Left.ForeColor = System.Drawing.SystemColors.ControlText;
      this._panel1_Toolbars_Dock_Area_Left.Location = new System.Drawing.Point(0, 0);
      this._panel1_Toolbars_Dock_Area_Left.Name = "_panel1_Toolbars_Dock_Area_Left";
      this._panel1_Toolbars_Dock_Area_Left.Size = new System.Drawing.Size(58, 194);
      this._panel1_Toolbars_Dock_Area_Left.ToolbarsManager = this.ultraToolbarsManager1;
      // 
      // ultraToolbarsManager1
      // 
      this.ultraToolbarsManager1.DesignerFlags = 0;
      this.ultraToolbarsManager1.DockWithinContainer = this.panel1;
      optionSet1.AllowAllUp = false;
      this.ultraToolbarsManager1.OptionSets.Add(optionSet1);
      this.ultraToolbarsManager1.RuntimeCustomizationOptions = Infragistics.Win.UltraWinToolbars.RuntimeCustomizationOptions.None;
      this.ultraToolbarsManager1.ShowFullMenusDelay = 500;
      this.ultraToolbarsManager1.Style = Infragistics.Win.UltraWinToolbars.ToolbarStyle.Office2003;
      ultraToolbar1.DockedColumn = 0;
      ultraToolbar1.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Left;
      ultraToolbar1.DockedRow = 0;
      ultraToolbar1.FloatingLocation = new System.Drawing.Point(347, 422);
      ultraToolbar1.FloatingSize = new System.Drawing.Size(102, 78);
      ultraToolbar1.ShowInToolbarList = false;
      ultraToolbar1.Text = "UltraToolbar1";
      stateButtonTool1.Checked = true;
      stateButtonTool1.InstanceProps.RecentlyUsed = false;
      stateButtonTool2.InstanceProps.RecentlyUsed = false;
      ultraToolbar1.Tools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
            stateButtonTool1,
            stateButtonTool2});
      this.ultraToolbarsManager1.Toolbars.AddRange(new Infragistics.Win.UltraWinToolbars.UltraToolbar[] {
            ultraToolbar1});
      this.ultraToolbarsManager1.ToolbarSettings.AllowCustomize = Infragistics.Win.DefaultableBoolean.False;
      this.ultraToolbarsManager1.ToolbarSettings.AllowDockBottom = Infragistics.Win.DefaultableBoolean.False;
      this.ultraToolbarsManager1.ToolbarSettings.AllowDockLeft = Infragistics.Win.DefaultableBoolean.True;
      this.ultraToolbarsManager1.ToolbarSettings.AllowDockRight = Infragistics.Win.DefaultableBoolean.False;
      this.ultraToolbarsManager1.ToolbarSettings.AllowDockTop = Infragistics.Win.DefaultableBoolean.False;
      this.ultraToolbarsManager1.ToolbarSettings.AllowFloating = Infragistics.Win.DefaultableBoolean.False;
      this.ultraToolbarsManager1.ToolbarSettings.AllowHiding = Infragistics.Win.DefaultableBoolean.False;
      this.ultraToolbarsManager1.ToolbarSettings.CaptionPlacement = Infragistics.Win.TextPlacement.BelowImage;
      this.ultraToolbarsManager1.ToolbarSettings.FillEntireRow = Infragistics.Win.DefaultableBoolean.True;
      this.ultraToolbarsManager1.ToolbarSettings.GrabHandleStyle = Infragistics.Win.UltraWinToolbars.GrabHandleStyle.None;
      this.ultraToolbarsManager1.ToolbarSettings.ToolDisplayStyle = Infragistics.Win.UltraWinToolbars.ToolDisplayStyle.ImageAndText;
      this.ultraToolbarsManager1.ToolbarSettings.ToolOrientation = Infragistics.Win.UltraWinToolbars.ToolOrientation.Vertical;
      stateButtonTool3.Checked = true;
      stateButtonTool3.OptionSetKey = "ProcessView";
      stateButtonTool3.SharedProps.Caption = "Split";
      stateButtonTool3.SharedProps.DisplayStyle = Infragistics.Win.UltraWinToolbars.ToolDisplayStyle.ImageAndText;
      stateButtonTool4.OptionSetKey = "ProcessView";
      stateButtonTool4.SharedProps.Caption = "Overlaid";
      stateButtonTool4.SharedProps.DisplayStyle = Infragistics.Win.UltraWinToolbars.ToolDisplayStyle.ImageAndText;
      this.ultraToolbarsManager1.Tools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
            stateButtonTool3,
            stateButtonTool4});
      this.ultraToolbarsManager1.ToolClick += new Infragistics.Win.UltraWinToolbars.ToolClickEventHandler(this.ultraToolbarsManager1_ToolClick);
      // 
      // _panel1_Toolbars_Dock_Area_Right
      // 
      this._panel1_Toolbars_Dock_Area_Right.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
      this._panel1_Toolbars_Dock_Area_Right.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(158)))), ((int)(((byte)(190)))), ((int)(((byte)(245)))));
      this._panel1_Toolbars_Dock_Area_Right.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Right;
      this._panel1_Toolbars_Dock_Area_Right.ForeColor = System.Drawing.SystemColors.ControlText;
      this._panel1_Toolbars_Dock_Area_Right.Location = new System.Drawing.Point(864, 0);
      this._panel1_Toolbars_Dock_Area_Right.Name = "_panel1_Toolbars_Dock_Area_Right";
      this._panel1_Toolbars_Dock_Area_Right.Size = new System.Drawing.Size(0, 194);
      this._panel1_Toolbars_Dock_Area_Right.ToolbarsManager = this.ultraToolbarsManager1;
      // 
      // _panel1_Toolbars_Dock_Area_Top
      // 
      this._panel1_Toolbars_Dock_Area_Top.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
      this._panel1_Toolbars_Dock_Area_Top.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(158)))), ((int)(((byte)(190)))), ((int)(((byte)(245)))));
      this._panel1_Toolbars_Dock_Area_Top.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Top;
      this._panel1_Toolbars_Dock_Area_Top.ForeColor = System.Drawing.SystemColors.ControlText;
      this._panel1_Toolbars_Dock_Area_Top.Location = new System.Drawing.Point(0, 0);
      this._panel1_Toolbars_Dock_Area_Top.Name = "_panel1_Toolbars_Dock_Area_Top";
      this._panel1_Toolbars_Dock_Area_Top.Size = new System.Drawing.Size(864, 0);
      this._panel1_Toolbars_Dock_Area_Top.ToolbarsManager = this.ultraToolbarsManager1;
      // 
      // _panel1_Toolbars_Dock_Area_Bottom
      // 
      this._panel1_Toolbars_Dock_Area_Bottom.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
      this._panel1_Toolbars_Dock_Area_Bottom.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(158)))), ((int)(((byte)(190)))), ((int)(((byte)(245)))));
      this._panel1_Toolbars_Dock_Area_Bottom.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Bottom;
      this._panel1_Toolbars_Dock_Area_Bottom.ForeColor = System.Drawing.SystemColors.ControlText;
      this._panel1_Toolbars_Dock_Area_Bottom.Location = new System.Drawing.Point(0, 194);
      this._panel1_Toolbars_Dock_Area_Bottom.Name = "_panel1_Toolbars_Dock_Area_Bottom";
      this._panel1_Toolbars_Dock_Area_Bottom.Size = new System.Drawing.Size(864, 0);
      this._panel1_Toolbars_Dock_Area_Bottom.ToolbarsManager = this.ultraToolbarsManager1;
      // 
      // ultraToolTipManager1
      // 
      this.ultraToolTipManager1.ContainingControl = this;
      // 
      // ultraExpandableGroupBox1
      // 
      this.ultraExpandableGroupBox1.Controls.Add(this.ultraExpandableGroupBoxPanel1);
      this.ultraExpandableGroupBox1.ExpandedSize = new System.Drawing.Size(200, 185);
      this.ultraExpandableGroupBox1.Location = new System.Drawing.Point(4, 156);
      this.ultraExpandableGroupBox1.Name = "ultraExpandableGroupBox1";
      this.ultraExpandableGroupBox1.Size = new System.Drawing.Size(200, 21);
      this.ultraExpandableGroupBox1.TabIndex = 1;
      this.ultraExpandableGroupBox1.Text = "ultraExpandableGroupBox1";
      // 
      // ultraExpandableGroupBoxPanel1
      // 
      this.ultraExpandableGroupBoxPanel1.Location = new System.Drawing.Point(-10000, -10000);
      this.ultraExpandableGroupBoxPanel1.Name = "ultraExpandableGroupBoxPanel1";
      this.ultraExpandableGroupBoxPanel1.Size = new System.Drawing.Size(194, 163);
      this.ultraExpandableGroupBoxPanel1.TabIndex = 0;
      // 
      // PESearchPeaksSetupDisplay
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.AutoScroll = true;
      this.AutoScrollMinSize = new System.Drawing.Size(870, 350);
      this.Controls.Add(this.tableLayoutPanel1);
      this.Cursor = System.Windows.Forms.Cursors.Default;
      this.Name = "PESearchPeaksSetupDisplay";
      this.Size = new System.Drawing.Size(870, 430);
      this.Load += new System.EventHandler(this.PESearchPeaksSetupDisplay_Load);
      this.tableLayoutPanel1.ResumeLayout(false);
      this.splitContainer1.Panel1.ResumeLayout(false);
      this.splitContainer1.Panel2.ResumeLayout(false);
      this.splitContainer1.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.axGsgraph321)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.axGsgraph322)).EndInit();
      this.panel1.ResumeLayout(false);
      this.tableLayoutPanel2.ResumeLayout(false);
      this.panel3.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.ultraGroupBox1)).EndInit();
      this.ultraGroupBox1.ResumeLayout(false);
      this.tableLayoutPanel3.ResumeLayout(false);
      this.panel2.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.ultraGrid1)).EndInit();
      this.panel5.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.ultraGroupBox2)).EndInit();
      this.ultraGroupBox2.ResumeLayout(false);
      this.tableLayoutPanel4.ResumeLayout(false);
      this.panel4.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.ultraGrid2)).EndInit();
      this.panel6.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.ultraToolbarsManager1)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.ultraExpandableGroupBox1)).EndInit();
      this.ultraExpandableGroupBox1.ResumeLayout(false);
      this.ResumeLayout(false);

    }

    #endregion

    private System.Windows.Forms.SplitContainer splitContainer1;
    private Infragistics.Win.UltraWinToolbars.UltraToolbarsManager ultraToolbarsManager1;
    private System.Windows.Forms.Panel panel1;
    private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea _panel1_Toolbars_Dock_Area_Left;
    private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea _panel1_Toolbars_Dock_Area_Right;
    private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea _panel1_Toolbars_Dock_Area_Top;
    private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea _panel1_Toolbars_Dock_Area_Bottom;
    private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
    private System.Windows.Forms.Panel panel3;
    private Infragistics.Win.Misc.UltraButton searchButton;
    private System.Windows.Forms.Panel panel2;
    private System.Windows.Forms.Panel panel4;
    private Infragistics.Win.UltraWinGrid.UltraGrid ultraGrid2;
    private Infragistics.Win.Misc.UltraButton addRegionButton;
    private Infragistics.Win.Misc.UltraButton removeRegionButton;
    private Infragistics.Win.Misc.UltraButton addComponentButton;
    public System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
    private Infragistics.Win.Misc.UltraButton cancelButton;
    private Infragistics.Win.UltraWinToolTip.UltraToolTipManager ultraToolTipManager1;
    private Infragistics.Win.Misc.UltraButton removeComponentButton;
    private AxGSGRAPH32Lib.AxGsgraph32 axGsgraph321;
    private AxGSGRAPH32Lib.AxGsgraph32 axGsgraph322;
    private Infragistics.Win.Misc.UltraExpandableGroupBox ultraExpandableGroupBox1;
    private Infragistics.Win.Misc.UltraExpandableGroupBoxPanel ultraExpandableGroupBoxPanel1;
    private Infragistics.Win.UltraWinGrid.UltraGrid ultraGrid1;
    private Infragistics.Win.Misc.UltraGroupBox ultraGroupBox1;
    private System.Windows.Forms.TableLayoutPanel tableLayoutPanel3;
    private System.Windows.Forms.Panel panel5;
    private Infragistics.Win.Misc.UltraGroupBox ultraGroupBox2;
    private System.Windows.Forms.TableLayoutPanel tableLayoutPanel4;
    private System.Windows.Forms.Panel panel6;
    private Infragistics.Win.Misc.UltraButton unmatchedRegionsButton;
  }
}
