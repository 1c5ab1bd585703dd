/*
 * Shows and edits the setup of a spectral library search in two tabs. One tab is a grid of library
 * rows bound to a shared DataTable. The other holds search parameters: how many hits to show, an
 * overlap or fixed spectral range, and a list of blank regions. Each edit is written straight into
 * the TransformParameters. FireProcessSettingsChanged then notifies a chain setup, if any, and
 * audits the change against a cached copy of the parameters. Library adds, removals and edits are
 * also announced to the host through IMSSynch events, and row edits are audited by comparing
 * before and after summaries of the active row. The constructor's call order matters: later setup
 * steps read state that earlier steps create.
 */
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win.UltraWinMaskedEdit;
using Infragistics.Win.UltraWinTabControl;
using Infragistics.Win.UltraWinToolbars;
using Infragistics.Win.UltraWinToolTip;
using Dralaren.GarmeNex.MSControls;
using Dralaren.GarmeNex.MSInterfaces;
using Dralaren.GarmeNex.MSPluginBase;
using Dralaren.GarmeNex.MSProcessBase;
using Dralaren.GarmeNex.Support;

namespace Dralaren.GarmeNex.MSSearchProcess
{
    /// <summary>
    /// Description of Search Process Setup Display.
    /// </summary>
    public class PESearchSetupDisplay : UserControl
    {
        #region Data Fields
        private System.ComponentModel.IContainer components;
        private UltraTabControl ultraTabControl1;
        private UltraTabSharedControlsPage ultraTabSharedControlsPage1;
        private UltraTabPageControl ultraTabPageControl1;
        private UltraTabPageControl ultraTabPageControl2;
        private TableLayoutPanel tableLayoutPanel1;
        private Panel panel1;
        private Infragistics.Win.Misc.UltraButton ultraButtonClear;
        private Infragistics.Win.Misc.UltraButton ultraButtonRemove;
        private Infragistics.Win.Misc.UltraDropDownButton ultraDropDownButtonAdd;
        private Infragistics.Win.UltraWinToolbars.UltraToolbarsManager ultraToolbarsManager1;
        private UltraToolbarsDockArea _PESearchSetupDisplay_Toolbars_Dock_Area_Left;
        private UltraToolbarsDockArea _PESearchSetupDisplay_Toolbars_Dock_Area_Right;
        private UltraToolbarsDockArea _PESearchSetupDisplay_Toolbars_Dock_Area_Top;
        private UltraToolbarsDockArea _PESearchSetupDisplay_Toolbars_Dock_Area_Bottom;
        /// <summary>
        /// Library grid. SetupGrid binds it to a DataView over tableLibraries, and its
        /// InitializeLayout handler adds the unbound Icon column in front of the data columns.
        /// </summary>
        private UltraGrid ultraGrid1;
        /// <summary>
        /// Hidden, borderless button that ShowButtonInCell moves over the Icon cell under the
        /// mouse. Its Tag holds the target cell as a Point, so FloatingButton_Click knows which
        /// library row gets the new icon.
        /// </summary>
        private Infragistics.Win.Misc.UltraButton FloatingButton;
        private UltraToolTipManager ultraToolTipManager1;
        private OpenFileDialog openFileDialog1;
        private TableLayoutPanel tableLayoutPanel3;
        private GroupBox groupBox3;
        private Infragistics.Win.UltraWinEditors.UltraNumericEditor EndNum;
        private Infragistics.Win.UltraWinEditors.UltraNumericEditor StartNum;
        private Label EndLabel;
        private Label StartLabel;
        private RadioButton StartEndBut;
        private RadioButton OverlapBut;
        private GroupBox groupBox1;
        private Label label1;
        private Infragistics.Win.UltraWinEditors.UltraNumericEditor DisplayHitsSpinner;
        /// <summary>
        /// Summary of the active library row taken by SaveOldRowValue before an edit.
        /// AuditUpdatedRowValue compares the row's new summary against it and writes an audit entry
        /// only when the two differ.
        /// </summary>
        private string oldRowSummaryString = string.Empty;
        private GroupBox groupBox2;
        private Infragistics.Win.Misc.UltraButton RemoveBlankRegionBut;
        private Infragistics.Win.Misc.UltraButton AddBlankRegionBut;
        /// <summary>
        /// Blank-region grid, bound to tbBlankRegions, which SetupBlankRegions fills from the
        /// BlankRegions parameter.
        /// </summary>
        private UltraGrid ultraGrid2;
        private Infragistics.Win.Misc.UltraButton DetailsButton;
        /// <summary>
        /// Shown only when a Path cell under the global libraries folder is right-clicked. Its
        /// single item rewrites that path relative to the folder.
        /// </summary>
        private ContextMenuStrip libraryContextMenu;
        private ToolStripMenuItem makeRelPathMenuItem;
        /// <summary>
        /// Snapshot of every parameter name and value as of the last audit. AuditChange diffs
        /// transformParameters against it and then refreshes it through CopyParameters.
        /// </summary>
        private TransformParameters cachedTransformParameters;
        #endregion
        #region Protected & private Data Fields

        /// <summary>
        /// Starting folder for the add dialogs. It stays empty until the first add, is then seeded
        /// from storage.CurrentDirectory, and afterwards follows the last folder chosen in
        /// AddFolderLibrary.
        /// </summary>
        private string defaultSearchSetupDirectory = "";

        // Blank region defaults
        private double defaultRegionStart = 2855.0;
        /// <summary>
        /// Start, end and width of a newly added blank region. The constructor overwrites start and
        /// end from configuration, so only the width of 10 stays as written here.
        /// </summary>
        private double defaultRegionEnd = 2865.0;
        private double defaultRegionWidth = 10.0;

        #endregion

        #region Constructor

        /// <summary>
        /// parent is the owning plugin and gives access to the host application. storage supplies
        /// the layout table and the folder browser. tableLibraries is the library table that the
        /// grid edits in place. A non-null transformUI marks this display as part of a chain setup.
        /// </summary>
        public PESearchSetupDisplay(IMSPlugin parent, IMSDataStorage storage, System.Data.DataTable tableLibraries, TransformParameters parameters, IMSTransformUI transformUI)
        {
            this.searchProcessPlugin = parent;
            this.storage = storage;
            this.tableLibraries = tableLibraries;
            this.transformUI = transformUI;

            // Designer setup must come first, because every step below touches controls it
            // creates.
            InitializeComponent();

            InitialInstancesOfDelayAudit();
            transformParameters = parameters;
            // The cache is filled before any control is given a value. Controls set later raise
            // their change handlers, and AuditChange then finds nothing to log for the values that
            // were already loaded.
            CopyParameters(parameters);
            // Every later step that shows text reads from localString, so it must be assigned
            // before LocalizeControlsText and the setup calls that follow.
            localString = new ModuleLocalString(System.Reflection.Assembly.GetExecutingAssembly().GetModules()[0]);

            LocalizeControlsText();
            // Setting the controls raises their ValueChanged and CheckedChanged handlers, which
            // write the same values back into transformParameters. This step also creates
            // tbBlankRegions, which SetupBlankRegionsGrid binds at the end.
            SetupParameterControls();
            // Binding the grid raises its InitializeLayout event, which creates the Icon column
            // and applies column captions and widths. SetTooltips therefore has to run after this
            // call, because it looks columns up by key.
            SetupGrid();
            SetupAddButton();
            SetTooltips();
            EnableButtons();
            SetupHelp();

            // DefaultSpectralStart and DefaultSpectralEnd must exist in the application
            // configuration as integers, or GetValue throws out of the constructor.
            AppSettingsReader configurationAppSettings = new AppSettingsReader();
            int range_start = (int)configurationAppSettings.GetValue("DefaultSpectralStart", typeof(int));
            int range_end = (int)configurationAppSettings.GetValue("DefaultSpectralEnd", typeof(int));
            // Centres a region of defaultRegionWidth on the midpoint of the configured range. For
            // example, 4000 and 450 give 4000 - (4000 - 450 - 10) / 2 = 2230 as the start and 2220
            // as the end, which is 5 either side of the midpoint 2225.
            defaultRegionStart = range_start - (range_start - range_end - defaultRegionWidth) / 2.0;
            defaultRegionEnd = defaultRegionStart - defaultRegionWidth;
            // Binds the blank-region grid last. By this point SetupParameterControls has already
            // created and filled tbBlankRegions.
            SetupBlankRegionsGrid();
        }
        #endregion

        /// <summary>
        /// Creates the three deferred-audit helpers only under enhanced security. The value-changed
        /// handlers use them only in that mode. The null checks let both the constructor and Load
        /// call this without replacing helpers that already exist.
        /// </summary>
        private void InitialInstancesOfDelayAudit()
        {
            if (PECommandEnabler.IsEnhancedSecurity)
            {
                if (StartNumDelayAudit == null)
                {
                    StartNumDelayAudit = new DelayAuditWork(DelayAuditWorkForStartNum);
                }
                if (EndNumDelayAudit == null)
                {
                    EndNumDelayAudit = new DelayAuditWork(DelayAuditWorkForEndNum);
                }
                if (DisplayHitsSpinnerDelayAudit == null)
                {
                    DisplayHitsSpinnerDelayAudit = new DelayAuditWork(DelayAuditWorkForDisplayHitsSpinner);
                }
            }
        }

        #region IDisposable Implementation

        /// <summary>
        /// Only the managed path (disposing true) releases components and detaches handlers. The
        /// base class is told about both paths.
        /// </summary>
        protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
				// Detach what Load and SetupGrid attached, so a closed display is not kept alive.
				PECommandEnabler.PermissionsChanged -= new EventHandler(PermissionsChanged_EventHandler);
				PECommandEnabler.EnableControlsByActionChanged -= new EventHandler(PermissionsChanged_EventHandler);
				// Uses the same cast as Load, so it detaches exactly the Synchronize handler that
				// Load attached, and only when the host implements IMSSynch.
				IMSSynch synchParent = searchProcessPlugin.HostApplication as IMSSynch;
				if (synchParent != null)
					synchParent.Synchronize -= new SynchDelegate(SynchEventHandler);
				tableLibraries.RowChanged -= new DataRowChangeEventHandler(TableRowChangedEventHandler);
			}
			base.Dispose( disposing );
		}

		#endregion

        #region Windows Form Designer generated code
        /// <summary>
        /// This method is required for Windows Forms designer support.
        /// Do not change the contents of this method in the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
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
            Infragistics.Win.Appearance appearance25 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinTabControl.UltraTab ultraTab1 = new Infragistics.Win.UltraWinTabControl.UltraTab();
            Infragistics.Win.UltraWinTabControl.UltraTab ultraTab2 = new Infragistics.Win.UltraWinTabControl.UltraTab();
            Infragistics.Win.UltraWinToolbars.PopupMenuTool popupMenuTool1 = new Infragistics.Win.UltraWinToolbars.PopupMenuTool("idAdd");
            this.ultraTabPageControl1 = new Infragistics.Win.UltraWinTabControl.UltraTabPageControl();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.panel1 = new System.Windows.Forms.Panel();
            this.DetailsButton = new Infragistics.Win.Misc.UltraButton();
            this.FloatingButton = new Infragistics.Win.Misc.UltraButton();
            this.ultraDropDownButtonAdd = new Infragistics.Win.Misc.UltraDropDownButton();
            this.ultraButtonClear = new Infragistics.Win.Misc.UltraButton();
            this.ultraButtonRemove = new Infragistics.Win.Misc.UltraButton();
            this.ultraGrid1 = new Infragistics.Win.UltraWinGrid.UltraGrid();
            this.ultraTabPageControl2 = new Infragistics.Win.UltraWinTabControl.UltraTabPageControl();
            this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.EndNum = new Infragistics.Win.UltraWinEditors.UltraNumericEditor();
            this.StartNum = new Infragistics.Win.UltraWinEditors.UltraNumericEditor();
            this.EndLabel = new System.Windows.Forms.Label();
            this.StartLabel = new System.Windows.Forms.Label();
            this.StartEndBut = new System.Windows.Forms.RadioButton();
            this.OverlapBut = new System.Windows.Forms.RadioButton();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.DisplayHitsSpinner = new Infragistics.Win.UltraWinEditors.UltraNumericEditor();
            this.label1 = new System.Windows.Forms.Label();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.RemoveBlankRegionBut = new Infragistics.Win.Misc.UltraButton();
            this.AddBlankRegionBut = new Infragistics.Win.Misc.UltraButton();
            this.ultraGrid2 = new Infragistics.Win.UltraWinGrid.UltraGrid();
            this.ultraTabControl1 = new Infragistics.Win.UltraWinTabControl.UltraTabControl();
            this.ultraTabSharedControlsPage1 = new Infragistics.Win.UltraWinTabControl.UltraTabSharedControlsPage();
            this._PESearchSetupDisplay_Toolbars_Dock_Area_Left = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
            this._PESearchSetupDisplay_Toolbars_Dock_Area_Right = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
            this._PESearchSetupDisplay_Toolbars_Dock_Area_Top = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
            this._PESearchSetupDisplay_Toolbars_Dock_Area_Bottom = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
            this.ultraToolTipManager1 = new Infragistics.Win.UltraWinToolTip.UltraToolTipManager(this.components);
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.libraryContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.makeRelPathMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ultraToolbarsManager1 = new Infragistics.Win.UltraWinToolbars.UltraToolbarsManager(this.components);
            this.ultraTabPageControl1.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ultraGrid1)).BeginInit();
            this.ultraTabPageControl2.SuspendLayout();
            this.tableLayoutPanel3.SuspendLayout();
            this.groupBox3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.EndNum)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.StartNum)).BeginInit();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.DisplayHitsSpinner)).BeginInit();
            this.groupBox2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ultraGrid2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ultraTabControl1)).BeginInit();
            this.ultraTabControl1.SuspendLayout();
            this.libraryContextMenu.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ultraToolbarsManager1)).BeginInit();
            this.SuspendLayout();
            // 
            // ultraTabPageControl1
            // 
            this.ultraTabPageControl1.Controls.Add(this.tableLayoutPanel1);
            this.ultraTabPageControl1.Location = new System.Drawing.Point(-10000, -10000);
            this.ultraTabPageControl1.Name = "ultraTabPageControl1";
            this.ultraTabPageControl1.Size = new System.Drawing.Size(747, 161);
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.AutoScroll = true;
            this.tableLayoutPanel1.ColumnCount = 2;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 150F));
            this.tableLayoutPanel1.Controls.Add(this.panel1, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.ultraGrid1, 0, 0);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 1;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(747, 161);
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // panel1
            // 
            this.panel1.AutoScroll = true;
            this.panel1.AutoScrollMinSize = new System.Drawing.Size(100, 100);
            this.panel1.AutoSize = true;
            this.panel1.Controls.Add(this.DetailsButton);
            this.panel1.Controls.Add(this.FloatingButton);
            this.panel1.Controls.Add(this.ultraDropDownButtonAdd);
            this.panel1.Controls.Add(this.ultraButtonClear);
            this.panel1.Controls.Add(this.ultraButtonRemove);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(600, 3);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(144, 155);
            this.panel1.TabIndex = 0;
            // 
            // DetailsButton
            // 
            this.DetailsButton.Location = new System.Drawing.Point(16, 99);
            this.DetailsButton.Name = "DetailsButton";
            this.DetailsButton.Size = new System.Drawing.Size(100, 23);
            this.DetailsButton.TabIndex = 5;
            this.DetailsButton.Text = "Details";
            this.DetailsButton.Click += new System.EventHandler(this.DetailsButton_Click);
            // 
            // FloatingButton
            // 
            appearance1.ImageHAlign = Infragistics.Win.HAlign.Center;
            appearance1.ImageVAlign = Infragistics.Win.VAlign.Middle;
            this.FloatingButton.Appearance = appearance1;
            this.FloatingButton.Location = new System.Drawing.Point(16, 132);
            this.FloatingButton.Name = "FloatingButton";
            this.FloatingButton.Size = new System.Drawing.Size(26, 20);
            this.FloatingButton.TabIndex = 4;
            this.FloatingButton.Visible = false;
            this.FloatingButton.Click += new System.EventHandler(this.FloatingButton_Click);
            // 
            // ultraDropDownButtonAdd
            // 
            this.ultraDropDownButtonAdd.ButtonStyle = Infragistics.Win.UIElementButtonStyle.Flat;
            this.ultraDropDownButtonAdd.Location = new System.Drawing.Point(16, 12);
            this.ultraDropDownButtonAdd.Name = "ultraDropDownButtonAdd";
            this.ultraDropDownButtonAdd.PopupItemKey = "idAdd";
            this.ultraDropDownButtonAdd.PopupItemProvider = this.ultraToolbarsManager1;
            this.ultraDropDownButtonAdd.Size = new System.Drawing.Size(100, 23);
            this.ultraDropDownButtonAdd.Style = Infragistics.Win.Misc.SplitButtonDisplayStyle.AlwaysDropDown;
            this.ultraDropDownButtonAdd.TabIndex = 3;
            this.ultraDropDownButtonAdd.Text = "Add";
            this.ultraDropDownButtonAdd.UseOsThemes = Infragistics.Win.DefaultableBoolean.False;
            // 
            // ultraButtonClear
            // 
            this.ultraButtonClear.Location = new System.Drawing.Point(16, 70);
            this.ultraButtonClear.Name = "ultraButtonClear";
            this.ultraButtonClear.Size = new System.Drawing.Size(100, 23);
            this.ultraButtonClear.TabIndex = 0;
            this.ultraButtonClear.Text = "Clear";
            this.ultraButtonClear.Click += new System.EventHandler(this.ultraButtonClear_Click);
            // 
            // ultraButtonRemove
            // 
            this.ultraButtonRemove.Location = new System.Drawing.Point(16, 41);
            this.ultraButtonRemove.Name = "ultraButtonRemove";
            this.ultraButtonRemove.Size = new System.Drawing.Size(100, 23);
            this.ultraButtonRemove.TabIndex = 1;
            this.ultraButtonRemove.Text = "Remove";
            this.ultraButtonRemove.Click += new System.EventHandler(this.ultraButtonRemove_Click);
            // 
            // ultraGrid1
            // 
            appearance2.BorderColor = System.Drawing.SystemColors.InactiveCaption;
            this.ultraGrid1.DisplayLayout.Appearance = appearance2;
            this.ultraGrid1.DisplayLayout.AutoFitStyle = Infragistics.Win.UltraWinGrid.AutoFitStyle.ExtendLastColumn;
            this.ultraGrid1.DisplayLayout.BorderStyle = Infragistics.Win.UIElementBorderStyle.Solid;
            this.ultraGrid1.DisplayLayout.CaptionVisible = Infragistics.Win.DefaultableBoolean.False;
            appearance3.BackColor = System.Drawing.SystemColors.ActiveBorder;
            appearance3.BackColor2 = System.Drawing.SystemColors.ControlDark;
            appearance3.BackGradientStyle = Infragistics.Win.GradientStyle.Vertical;
            appearance3.BorderColor = System.Drawing.SystemColors.Window;
            this.ultraGrid1.DisplayLayout.GroupByBox.Appearance = appearance3;
            appearance4.ForeColor = System.Drawing.SystemColors.GrayText;
            this.ultraGrid1.DisplayLayout.GroupByBox.BandLabelAppearance = appearance4;
            this.ultraGrid1.DisplayLayout.GroupByBox.BorderStyle = Infragistics.Win.UIElementBorderStyle.Solid;
            this.ultraGrid1.DisplayLayout.GroupByBox.Hidden = true;
            appearance5.BackColor = System.Drawing.SystemColors.ControlLightLight;
            appearance5.BackColor2 = System.Drawing.SystemColors.Control;
            appearance5.BackGradientStyle = Infragistics.Win.GradientStyle.Horizontal;
            appearance5.ForeColor = System.Drawing.SystemColors.GrayText;
            this.ultraGrid1.DisplayLayout.GroupByBox.PromptAppearance = appearance5;
            this.ultraGrid1.DisplayLayout.MaxColScrollRegions = 1;
            this.ultraGrid1.DisplayLayout.MaxRowScrollRegions = 1;
            appearance6.BorderColor = System.Drawing.Color.Silver;
            this.ultraGrid1.DisplayLayout.Override.ActiveCellAppearance = appearance6;
            this.ultraGrid1.DisplayLayout.Override.AllowColSwapping = Infragistics.Win.UltraWinGrid.AllowColSwapping.NotAllowed;
            this.ultraGrid1.DisplayLayout.Override.AllowDelete = Infragistics.Win.DefaultableBoolean.True;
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
            appearance11.BorderColor = System.Drawing.Color.Silver;
            this.ultraGrid1.DisplayLayout.Override.RowAppearance = appearance11;
            this.ultraGrid1.DisplayLayout.Override.RowSelectorHeaderStyle = Infragistics.Win.UltraWinGrid.RowSelectorHeaderStyle.SeparateElement;
            appearance12.BackColor = System.Drawing.SystemColors.Highlight;
            appearance12.ForeColor = System.Drawing.SystemColors.HighlightText;
            this.ultraGrid1.DisplayLayout.Override.SelectedCellAppearance = appearance12;
            this.ultraGrid1.DisplayLayout.Override.SelectTypeCol = Infragistics.Win.UltraWinGrid.SelectType.None;
            appearance13.BackColor = System.Drawing.SystemColors.ControlLight;
            this.ultraGrid1.DisplayLayout.Override.TemplateAddRowAppearance = appearance13;
            this.ultraGrid1.DisplayLayout.ScrollBounds = Infragistics.Win.UltraWinGrid.ScrollBounds.ScrollToFill;
            this.ultraGrid1.DisplayLayout.ScrollStyle = Infragistics.Win.UltraWinGrid.ScrollStyle.Immediate;
            this.ultraGrid1.DisplayLayout.ViewStyle = Infragistics.Win.UltraWinGrid.ViewStyle.SingleBand;
            this.ultraGrid1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ultraGrid1.Location = new System.Drawing.Point(3, 3);
            this.ultraGrid1.Name = "ultraGrid1";
            this.ultraGrid1.Size = new System.Drawing.Size(591, 155);
            this.ultraGrid1.TabIndex = 1;
            this.ultraGrid1.Text = "ultraGrid1";
            this.ultraGrid1.UpdateMode = Infragistics.Win.UltraWinGrid.UpdateMode.OnCellChangeOrLostFocus;
            this.ultraGrid1.MouseUp += new System.Windows.Forms.MouseEventHandler(this.ultraGrid1_MouseUp);
            this.ultraGrid1.AfterExitEditMode += new System.EventHandler(this.ultraGrid1_AfterExitEditMode);
            this.ultraGrid1.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.ultraGrid1_MouseDoubleClick);
            this.ultraGrid1.Click += new System.EventHandler(this.ultraGrid1_Click);
            this.ultraGrid1.InitializeLayout += new Infragistics.Win.UltraWinGrid.InitializeLayoutEventHandler(this.ultraGrid1_InitializeLayout);
            this.ultraGrid1.AfterSelectChange += new Infragistics.Win.UltraWinGrid.AfterSelectChangeEventHandler(this.ultraGrid1_AfterSelectChange);
            this.ultraGrid1.MouseLeaveElement += new Infragistics.Win.UIElementEventHandler(this.ultraGrid1_MouseLeaveElement);
            this.ultraGrid1.DoubleClickCell += new Infragistics.Win.UltraWinGrid.DoubleClickCellEventHandler(this.ultraGrid1_DoubleClickCell);
            this.ultraGrid1.BeforeExitEditMode += new Infragistics.Win.UltraWinGrid.BeforeExitEditModeEventHandler(this.ultraGrid1_BeforeExitEditMode);
            this.ultraGrid1.AfterColPosChanged += new Infragistics.Win.UltraWinGrid.AfterColPosChangedEventHandler(this.ultraGrid1_AfterColPosChanged);
            this.ultraGrid1.AfterEnterEditMode += new System.EventHandler(this.ultraGrid1_AfterEnterEditMode);
            this.ultraGrid1.AfterCellUpdate += new Infragistics.Win.UltraWinGrid.CellEventHandler(this.ultraGrid1_AfterCellUpdate);
            this.ultraGrid1.InitializeRow += new Infragistics.Win.UltraWinGrid.InitializeRowEventHandler(this.ultraGrid1_InitializeRow);
            this.ultraGrid1.MouseClick += new System.Windows.Forms.MouseEventHandler(this.ultraGrid1_MouseClick);
            this.ultraGrid1.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.ultraGrid1_KeyPress);
            this.ultraGrid1.MouseEnterElement += new Infragistics.Win.UIElementEventHandler(this.ultraGrid1_MouseEnterElement);
            this.ultraGrid1.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ultraGrid1_KeyDown);
            // 
            // ultraTabPageControl2
            // 
            this.ultraTabPageControl2.Controls.Add(this.tableLayoutPanel3);
            this.ultraTabPageControl2.Location = new System.Drawing.Point(2, 24);
            this.ultraTabPageControl2.Name = "ultraTabPageControl2";
            this.ultraTabPageControl2.Size = new System.Drawing.Size(747, 161);
            // 
            // tableLayoutPanel3
            // 
            this.tableLayoutPanel3.ColumnCount = 4;
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 153F));
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 259F));
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 320F));
            this.tableLayoutPanel3.Controls.Add(this.groupBox3, 2, 0);
            this.tableLayoutPanel3.Controls.Add(this.groupBox1, 1, 0);
            this.tableLayoutPanel3.Controls.Add(this.groupBox2, 3, 0);
            this.tableLayoutPanel3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel3.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel3.Name = "tableLayoutPanel3";
            this.tableLayoutPanel3.RowCount = 1;
            this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel3.Size = new System.Drawing.Size(747, 161);
            this.tableLayoutPanel3.TabIndex = 1;
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.EndNum);
            this.groupBox3.Controls.Add(this.StartNum);
            this.groupBox3.Controls.Add(this.EndLabel);
            this.groupBox3.Controls.Add(this.StartLabel);
            this.groupBox3.Controls.Add(this.StartEndBut);
            this.groupBox3.Controls.Add(this.OverlapBut);
            this.groupBox3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBox3.Location = new System.Drawing.Point(171, 3);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(253, 155);
            this.groupBox3.TabIndex = 10;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Spectral range";
            // 
            // EndNum
            // 
            this.EndNum.FormatString = "";
            this.EndNum.Location = new System.Drawing.Point(109, 115);
            this.EndNum.MaskDisplayMode = Infragistics.Win.UltraWinMaskedEdit.MaskMode.Raw;
            this.EndNum.MaskInput = "{LOC}nnnnnnn.n";
            this.EndNum.MaxValue = 15000;
            this.EndNum.MinValue = 0;
            this.EndNum.Name = "EndNum";
            this.EndNum.NumericType = Infragistics.Win.UltraWinEditors.NumericType.Double;
            this.EndNum.PromptChar = ' ';
            this.EndNum.Size = new System.Drawing.Size(78, 21);
            this.EndNum.TabIndex = 15;
            this.EndNum.ValueChanged += new System.EventHandler(this.EndNum_ValueChanged);
            // 
            // StartNum
            // 
            this.StartNum.FormatString = "";
            this.StartNum.Location = new System.Drawing.Point(109, 90);
            this.StartNum.MaskDisplayMode = Infragistics.Win.UltraWinMaskedEdit.MaskMode.Raw;
            this.StartNum.MaskInput = "{LOC}nnnnnnn.n";
            this.StartNum.MaxValue = 15000;
            this.StartNum.MinValue = 0;
            this.StartNum.Name = "StartNum";
            this.StartNum.NumericType = Infragistics.Win.UltraWinEditors.NumericType.Double;
            this.StartNum.PromptChar = ' ';
            this.StartNum.Size = new System.Drawing.Size(78, 21);
            this.StartNum.TabIndex = 14;
            this.StartNum.ValueChanged += new System.EventHandler(this.StartNum_ValueChanged);
            // 
            // EndLabel
            // 
            this.EndLabel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.EndLabel.Location = new System.Drawing.Point(9, 115);
            this.EndLabel.Name = "EndLabel";
            this.EndLabel.Size = new System.Drawing.Size(89, 17);
            this.EndLabel.TabIndex = 4;
            this.EndLabel.Text = "End";
            this.EndLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // StartLabel
            // 
            this.StartLabel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.StartLabel.Location = new System.Drawing.Point(12, 94);
            this.StartLabel.Name = "StartLabel";
            this.StartLabel.Size = new System.Drawing.Size(86, 17);
            this.StartLabel.TabIndex = 3;
            this.StartLabel.Text = "Start";
            this.StartLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // StartEndBut
            // 
            this.StartEndBut.AutoSize = true;
            this.StartEndBut.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.StartEndBut.Location = new System.Drawing.Point(15, 64);
            this.StartEndBut.Name = "StartEndBut";
            this.StartEndBut.Size = new System.Drawing.Size(112, 17);
            this.StartEndBut.TabIndex = 1;
            this.StartEndBut.TabStop = true;
            this.StartEndBut.Text = "Use defined range";
            this.StartEndBut.UseVisualStyleBackColor = true;
            this.StartEndBut.CheckedChanged += new System.EventHandler(this.StartEndBut_CheckedChanged);
            // 
            // OverlapBut
            // 
            this.OverlapBut.AutoSize = true;
            this.OverlapBut.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.OverlapBut.Location = new System.Drawing.Point(15, 28);
            this.OverlapBut.Name = "OverlapBut";
            this.OverlapBut.Size = new System.Drawing.Size(114, 17);
            this.OverlapBut.TabIndex = 0;
            this.OverlapBut.TabStop = true;
            this.OverlapBut.Text = "Use overlap region";
            this.OverlapBut.UseVisualStyleBackColor = true;
            this.OverlapBut.CheckedChanged += new System.EventHandler(this.OverlapBut_CheckedChanged);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.DisplayHitsSpinner);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBox1.Location = new System.Drawing.Point(18, 3);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(147, 155);
            this.groupBox1.TabIndex = 9;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Reporting";
            // 
            // DisplayHitsSpinner
            // 
            this.DisplayHitsSpinner.Location = new System.Drawing.Point(15, 90);
            this.DisplayHitsSpinner.MaskDisplayMode = Infragistics.Win.UltraWinMaskedEdit.MaskMode.Raw;
            this.DisplayHitsSpinner.MaxValue = 100;
            this.DisplayHitsSpinner.MinValue = 1;
            this.DisplayHitsSpinner.Name = "DisplayHitsSpinner";
            this.DisplayHitsSpinner.PromptChar = ' ';
            this.DisplayHitsSpinner.Size = new System.Drawing.Size(83, 21);
            this.DisplayHitsSpinner.SpinButtonDisplayStyle = Infragistics.Win.ButtonDisplayStyle.Always;
            this.DisplayHitsSpinner.TabIndex = 7;
            this.DisplayHitsSpinner.ValueChanged += new System.EventHandler(this.DisplayHitsSpinner_ValueChanged);
            // 
            // label1
            // 
            this.label1.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.label1.Location = new System.Drawing.Point(12, 30);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(111, 45);
            this.label1.TabIndex = 6;
            this.label1.Text = "Maximum number of comparisons to display:";
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.RemoveBlankRegionBut);
            this.groupBox2.Controls.Add(this.AddBlankRegionBut);
            this.groupBox2.Controls.Add(this.ultraGrid2);
            this.groupBox2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBox2.Location = new System.Drawing.Point(430, 3);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(314, 155);
            this.groupBox2.TabIndex = 11;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Blank regions";
            // 
            // RemoveBlankRegionBut
            // 
            this.RemoveBlankRegionBut.Location = new System.Drawing.Point(223, 88);
            this.RemoveBlankRegionBut.Name = "RemoveBlankRegionBut";
            this.RemoveBlankRegionBut.Size = new System.Drawing.Size(75, 23);
            this.RemoveBlankRegionBut.TabIndex = 2;
            this.RemoveBlankRegionBut.Text = "Remove";
            this.RemoveBlankRegionBut.Click += new System.EventHandler(this.RemoveBlankRegionBut_Click);
            // 
            // AddBlankRegionBut
            // 
            this.AddBlankRegionBut.Location = new System.Drawing.Point(223, 25);
            this.AddBlankRegionBut.Name = "AddBlankRegionBut";
            this.AddBlankRegionBut.Size = new System.Drawing.Size(75, 38);
            this.AddBlankRegionBut.TabIndex = 1;
            this.AddBlankRegionBut.Text = "Add Region";
            this.AddBlankRegionBut.Click += new System.EventHandler(this.AddBlankRegionBut_Click);
            // 
            // ultraGrid2
            // 
            appearance14.BackColor = System.Drawing.SystemColors.Window;
            appearance14.BorderColor = System.Drawing.SystemColors.InactiveCaption;
            this.ultraGrid2.DisplayLayout.Appearance = appearance14;
            this.ultraGrid2.DisplayLayout.AutoFitStyle = Infragistics.Win.UltraWinGrid.AutoFitStyle.ExtendLastColumn;
            this.ultraGrid2.DisplayLayout.BorderStyle = Infragistics.Win.UIElementBorderStyle.Solid;
            this.ultraGrid2.DisplayLayout.CaptionVisible = Infragistics.Win.DefaultableBoolean.False;
            appearance15.BackColor = System.Drawing.SystemColors.ActiveBorder;
            appearance15.BackColor2 = System.Drawing.SystemColors.ControlDark;
            appearance15.BackGradientStyle = Infragistics.Win.GradientStyle.Vertical;
            appearance15.BorderColor = System.Drawing.SystemColors.Window;
            this.ultraGrid2.DisplayLayout.GroupByBox.Appearance = appearance15;
            appearance16.ForeColor = System.Drawing.SystemColors.GrayText;
            this.ultraGrid2.DisplayLayout.GroupByBox.BandLabelAppearance = appearance16;
            this.ultraGrid2.DisplayLayout.GroupByBox.BorderStyle = Infragistics.Win.UIElementBorderStyle.Solid;
            appearance17.BackColor = System.Drawing.SystemColors.ControlLightLight;
            appearance17.BackColor2 = System.Drawing.SystemColors.Control;
            appearance17.BackGradientStyle = Infragistics.Win.GradientStyle.Horizontal;
            appearance17.ForeColor = System.Drawing.SystemColors.GrayText;
            this.ultraGrid2.DisplayLayout.GroupByBox.PromptAppearance = appearance17;
            this.ultraGrid2.DisplayLayout.MaxColScrollRegions = 1;
            this.ultraGrid2.DisplayLayout.MaxRowScrollRegions = 1;
            appearance18.BackColor = System.Drawing.SystemColors.Window;
            appearance18.ForeColor = System.Drawing.SystemColors.ControlText;
            this.ultraGrid2.DisplayLayout.Override.ActiveCellAppearance = appearance18;
            appearance19.BackColor = System.Drawing.SystemColors.Highlight;
            appearance19.ForeColor = System.Drawing.SystemColors.HighlightText;
            this.ultraGrid2.DisplayLayout.Override.ActiveRowAppearance = appearance19;
            this.ultraGrid2.DisplayLayout.Override.AllowColMoving = Infragistics.Win.UltraWinGrid.AllowColMoving.NotAllowed;
            this.ultraGrid2.DisplayLayout.Override.AllowColSizing = Infragistics.Win.UltraWinGrid.AllowColSizing.None;
            this.ultraGrid2.DisplayLayout.Override.AllowColSwapping = Infragistics.Win.UltraWinGrid.AllowColSwapping.NotAllowed;
            this.ultraGrid2.DisplayLayout.Override.AllowRowFiltering = Infragistics.Win.DefaultableBoolean.False;
            this.ultraGrid2.DisplayLayout.Override.BorderStyleCell = Infragistics.Win.UIElementBorderStyle.Dotted;
            this.ultraGrid2.DisplayLayout.Override.BorderStyleRow = Infragistics.Win.UIElementBorderStyle.Dotted;
            appearance20.BackColor = System.Drawing.SystemColors.Window;
            this.ultraGrid2.DisplayLayout.Override.CardAreaAppearance = appearance20;
            appearance21.BorderColor = System.Drawing.Color.Silver;
            appearance21.TextTrimming = Infragistics.Win.TextTrimming.EllipsisCharacter;
            this.ultraGrid2.DisplayLayout.Override.CellAppearance = appearance21;
            this.ultraGrid2.DisplayLayout.Override.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.EditAndSelectText;
            this.ultraGrid2.DisplayLayout.Override.CellPadding = 0;
            appearance22.BackColor = System.Drawing.SystemColors.Control;
            appearance22.BackColor2 = System.Drawing.SystemColors.ControlDark;
            appearance22.BackGradientAlignment = Infragistics.Win.GradientAlignment.Element;
            appearance22.BackGradientStyle = Infragistics.Win.GradientStyle.Horizontal;
            appearance22.BorderColor = System.Drawing.SystemColors.Window;
            this.ultraGrid2.DisplayLayout.Override.GroupByRowAppearance = appearance22;
            appearance23.TextHAlignAsString = "Left";
            this.ultraGrid2.DisplayLayout.Override.HeaderAppearance = appearance23;
            this.ultraGrid2.DisplayLayout.Override.HeaderStyle = Infragistics.Win.HeaderStyle.WindowsXPCommand;
            appearance24.BackColor = System.Drawing.SystemColors.Window;
            appearance24.BorderColor = System.Drawing.Color.Silver;
            this.ultraGrid2.DisplayLayout.Override.RowAppearance = appearance24;
            this.ultraGrid2.DisplayLayout.Override.RowSelectors = Infragistics.Win.DefaultableBoolean.True;
            this.ultraGrid2.DisplayLayout.Override.RowSizing = Infragistics.Win.UltraWinGrid.RowSizing.Fixed;
            this.ultraGrid2.DisplayLayout.Override.SelectTypeCol = Infragistics.Win.UltraWinGrid.SelectType.None;
            this.ultraGrid2.DisplayLayout.Override.SelectTypeRow = Infragistics.Win.UltraWinGrid.SelectType.Extended;
            appearance25.BackColor = System.Drawing.SystemColors.ControlLight;
            this.ultraGrid2.DisplayLayout.Override.TemplateAddRowAppearance = appearance25;
            this.ultraGrid2.DisplayLayout.ScrollBounds = Infragistics.Win.UltraWinGrid.ScrollBounds.ScrollToFill;
            this.ultraGrid2.DisplayLayout.ScrollStyle = Infragistics.Win.UltraWinGrid.ScrollStyle.Immediate;
            this.ultraGrid2.Location = new System.Drawing.Point(17, 25);
            this.ultraGrid2.Name = "ultraGrid2";
            this.ultraGrid2.Size = new System.Drawing.Size(188, 111);
            this.ultraGrid2.TabIndex = 0;
            this.ultraGrid2.Text = "ultraGrid2";
            this.ultraGrid2.AfterExitEditMode += new System.EventHandler(this.ultraGrid2_AfterExitEditMode);
            this.ultraGrid2.InitializeLayout += new Infragistics.Win.UltraWinGrid.InitializeLayoutEventHandler(this.ultraGrid2_InitializeLayout);
            this.ultraGrid2.MouseLeaveElement += new Infragistics.Win.UIElementEventHandler(this.ultraGrid2_MouseLeaveElement);
            this.ultraGrid2.DoubleClickCell += new Infragistics.Win.UltraWinGrid.DoubleClickCellEventHandler(this.ultraGrid2_DoubleClickCell);
            this.ultraGrid2.BeforeExitEditMode += new Infragistics.Win.UltraWinGrid.BeforeExitEditModeEventHandler(this.ultraGrid2_BeforeExitEditMode);
            this.ultraGrid2.MouseEnterElement += new Infragistics.Win.UIElementEventHandler(this.ultraGrid2_MouseEnterElement);
            this.ultraGrid2.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ultraGrid2_KeyDown);
            // 
            // ultraTabControl1
            // 
            this.ultraTabControl1.Controls.Add(this.ultraTabSharedControlsPage1);
            this.ultraTabControl1.Controls.Add(this.ultraTabPageControl1);
            this.ultraTabControl1.Controls.Add(this.ultraTabPageControl2);
            this.ultraTabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ultraTabControl1.Location = new System.Drawing.Point(0, 0);
            this.ultraTabControl1.MinimumSize = new System.Drawing.Size(699, 187);
            this.ultraTabControl1.Name = "ultraTabControl1";
            this.ultraTabControl1.SharedControlsPage = this.ultraTabSharedControlsPage1;
            this.ultraTabControl1.Size = new System.Drawing.Size(751, 187);
            this.ultraTabControl1.TabIndex = 0;
            this.ultraTabControl1.TabOrientation = Infragistics.Win.UltraWinTabs.TabOrientation.TopRight;
            ultraTab1.TabPage = this.ultraTabPageControl1;
            ultraTab1.Text = "Setup Spectral Libraries";
            ultraTab2.TabPage = this.ultraTabPageControl2;
            ultraTab2.Text = "Setup Search Parameters";
            this.ultraTabControl1.Tabs.AddRange(new Infragistics.Win.UltraWinTabControl.UltraTab[] {
            ultraTab1,
            ultraTab2});
            this.ultraTabControl1.ViewStyle = Infragistics.Win.UltraWinTabControl.ViewStyle.Standard;
            // 
            // ultraTabSharedControlsPage1
            // 
            this.ultraTabSharedControlsPage1.Location = new System.Drawing.Point(-10000, -10000);
            this.ultraTabSharedControlsPage1.Name = "ultraTabSharedControlsPage1";
            this.ultraTabSharedControlsPage1.Size = new System.Drawing.Size(747, 161);
            // 
            // _PESearchSetupDisplay_Toolbars_Dock_Area_Left
            // 
            this._PESearchSetupDisplay_Toolbars_Dock_Area_Left.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this._PESearchSetupDisplay_Toolbars_Dock_Area_Left.BackColor = System.Drawing.SystemColors.Control;
            this._PESearchSetupDisplay_Toolbars_Dock_Area_Left.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Left;
            this._PESearchSetupDisplay_Toolbars_Dock_Area_Left.ForeColor = System.Drawing.SystemColors.ControlText;
            this._PESearchSetupDisplay_Toolbars_Dock_Area_Left.Location = new System.Drawing.Point(0, 0);
            this._PESearchSetupDisplay_Toolbars_Dock_Area_Left.Name = "_PESearchSetupDisplay_Toolbars_Dock_Area_Left";
            this._PESearchSetupDisplay_Toolbars_Dock_Area_Left.Size = new System.Drawing.Size(0, 187);
            this._PESearchSetupDisplay_Toolbars_Dock_Area_Left.ToolbarsManager = this.ultraToolbarsManager1;
            // 
            // _PESearchSetupDisplay_Toolbars_Dock_Area_Right
            // 
            this._PESearchSetupDisplay_Toolbars_Dock_Area_Right.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this._PESearchSetupDisplay_Toolbars_Dock_Area_Right.BackColor = System.Drawing.SystemColors.Control;
            this._PESearchSetupDisplay_Toolbars_Dock_Area_Right.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Right;
            this._PESearchSetupDisplay_Toolbars_Dock_Area_Right.ForeColor = System.Drawing.SystemColors.ControlText;
            this._PESearchSetupDisplay_Toolbars_Dock_Area_Right.Location = new System.Drawing.Point(751, 0);
            this._PESearchSetupDisplay_Toolbars_Dock_Area_Right.Name = "_PESearchSetupDisplay_Toolbars_Dock_Area_Right";
            this._PESearchSetupDisplay_Toolbars_Dock_Area_Right.Size = new System.Drawing.Size(0, 187);
            this._PESearchSetupDisplay_Toolbars_Dock_Area_Right.ToolbarsManager = this.ultraToolbarsManager1;
            // 
            // _PESearchSetupDisplay_Toolbars_Dock_Area_Top
            // 
            this._PESearchSetupDisplay_Toolbars_Dock_Area_Top.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this._PESearchSetupDisplay_Toolbars_Dock_Area_Top.BackColor = System.Drawing.SystemColors.Control;
            this._PESearchSetupDisplay_Toolbars_Dock_Area_Top.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Top;
            this._PESearchSetupDisplay_Toolbars_Dock_Area_Top.ForeColor = System.Drawing.SystemColors.ControlText;
            this._PESearchSetupDisplay_Toolbars_Dock_Area_Top.Location = new System.Drawing.Point(0, 0);
            this._PESearchSetupDisplay_Toolbars_Dock_Area_Top.Name = "_PESearchSetupDisplay_Toolbars_Dock_Area_Top";
            this._PESearchSetupDisplay_Toolbars_Dock_Area_Top.Size = new System.Drawing.Size(751, 0);
            this._PESearchSetupDisplay_Toolbars_Dock_Area_Top.ToolbarsManager = this.ultraToolbarsManager1;
            // 
            // _PESearchSetupDisplay_Toolbars_Dock_Area_Bottom
            // 
            this._PESearchSetupDisplay_Toolbars_Dock_Area_Bottom.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this._PESearchSetupDisplay_Toolbars_Dock_Area_Bottom.BackColor = System.Drawing.SystemColors.Control;
            this._PESearchSetupDisplay_Toolbars_Dock_Area_Bottom.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Bottom;
            this._PESearchSetupDisplay_Toolbars_Dock_Area_Bottom.ForeColor = System.Drawing.SystemColors.ControlText;
            this._PESearchSetupDisplay_Toolbars_Dock_Area_Bottom.Location = new System.Drawing.Point(0, 187);
            this._PESearchSetupDisplay_Toolbars_Dock_Area_Bottom.Name = "_PESearchSetupDisplay_Toolbars_Dock_Area_Bottom";
            this._PESearchSetupDisplay_Toolbars_Dock_Area_Bottom.Size = new System.Drawing.Size(751, 0);
            this._PESearchSetupDisplay_Toolbars_Dock_Area_Bottom.ToolbarsManager = this.ultraToolbarsManager1;
            // 
            // ultraToolTipManager1
            // 
            this.ultraToolTipManager1.ContainingControl = this;
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.FileName = "openFileDialog1";
            // 
            // libraryContextMenu
            // 
            this.libraryContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.makeRelPathMenuItem});
            this.libraryContextMenu.Name = "libraryContextMenuStrip";
            this.libraryContextMenu.Size = new System.Drawing.Size(172, 26);
            this.libraryContextMenu.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.libraryContextMenu_ItemClicked);
            // 
            // makeRelPathMenuItem
            // 
            this.makeRelPathMenuItem.Name = "makeRelPathMenuItem";
            this.makeRelPathMenuItem.Size = new System.Drawing.Size(171, 22);
            this.makeRelPathMenuItem.Text = "Make path relative";
            // 
            // ultraToolbarsManager1
            // 
            this.ultraToolbarsManager1.DesignerFlags = 1;
            this.ultraToolbarsManager1.DockWithinContainer = this;
            this.ultraToolbarsManager1.ShowFullMenusDelay = 500;
            this.ultraToolbarsManager1.TextRenderingMode = Infragistics.Win.TextRenderingMode.AntiAliased;
            popupMenuTool1.SharedProps.Caption = "PopupMenuTool1";
            this.ultraToolbarsManager1.Tools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
            popupMenuTool1});
            this.ultraToolbarsManager1.ToolClick += new Infragistics.Win.UltraWinToolbars.ToolClickEventHandler(this.ultraToolbarsManager1_ToolClick);
            // 
            // PESearchSetupDisplay
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;
            this.AutoScrollMinSize = new System.Drawing.Size(699, 187);
            this.Controls.Add(this.ultraTabControl1);
            this.Controls.Add(this._PESearchSetupDisplay_Toolbars_Dock_Area_Left);
            this.Controls.Add(this._PESearchSetupDisplay_Toolbars_Dock_Area_Right);
            this.Controls.Add(this._PESearchSetupDisplay_Toolbars_Dock_Area_Top);
            this.Controls.Add(this._PESearchSetupDisplay_Toolbars_Dock_Area_Bottom);
            this.Name = "PESearchSetupDisplay";
            this.Size = new System.Drawing.Size(751, 187);
            this.Load += new System.EventHandler(this.PESearchSetupDisplay_Load);
            this.ultraTabPageControl1.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ultraGrid1)).EndInit();
            this.ultraTabPageControl2.ResumeLayout(false);
            this.tableLayoutPanel3.ResumeLayout(false);
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.EndNum)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.StartNum)).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.DisplayHitsSpinner)).EndInit();
            this.groupBox2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ultraGrid2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ultraTabControl1)).EndInit();
            this.ultraTabControl1.ResumeLayout(false);
            this.libraryContextMenu.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ultraToolbarsManager1)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion
        #region Implementation

        /// <summary>
        /// Owning plugin. Its HostApplication provides the sync events, plugin lookup and the login
        /// name stamped on new rows. UpdateEnables casts it to PESearchProcessPlugin.
        /// </summary>
        private IMSPlugin searchProcessPlugin;
        /// <summary>
        /// Library table shared by reference with the caller. Rows are added and edited here in
        /// place, and RowChanged on it drives FireProcessSettingsChanged.
        /// </summary>
        private System.Data.DataTable tableLibraries;
        private IMSDataStorage storage;
        /// <summary>
        /// Two double columns, Start and End, holding the blank regions shown in ultraGrid2. It is
        /// created once and then only refilled.
        /// </summary>
        private System.Data.DataTable tbBlankRegions;
        private TransformParameters transformParameters;
        private ModuleLocalString localString;
        /// <summary>
        /// Grid cell that the mouse last entered, kept by SetGridInCellBehaviour and cleared when
        /// the mouse leaves a cell. The click handlers act on this cell rather than on the active
        /// cell.
        /// </summary>
        private UltraGridCell mouseCell;
        /// <summary>
        /// Path cell that was right-clicked when the context menu opened. It is null when the menu
        /// was not offered for the last right-click on a Path cell.
        /// </summary>
        private UltraGridCell contextMenuCell;
        /// <summary>
        /// Null when the display runs on its own. When set, it marks a chain setup and receives the
        /// ProcessSettingsChanged events.
        /// </summary>
        private IMSTransformUI transformUI;

        /// <summary>
        /// Stores help IDs in the tab Tags. DisplayHelp reads the Tag of the selected tab, so the
        /// order must follow the tabs: libraries first, then search parameters.
        /// </summary>
        private void SetupHelp() {
            ultraTabControl1.Tabs[0].Tag = HelpIDs.SpectralLibrariesSetupView;
            ultraTabControl1.Tabs[1].Tag = HelpIDs.SearchSetupView;
        }

        /// <summary>
        /// Pushes the current parameters into the controls and refills the blank-region table. It
        /// runs from the constructor, from RefreshGUI, and from SetReadOnlyByPermission when
        /// library management is allowed.
        /// </summary>
        private void SetupParameterControls() {
            DisplayHitsSpinner.Value = (int)transformParameters["DisplayHits"];
            OverlapBut.Checked = (bool)transformParameters["UseOverlap"];
            // The radio buttons are set from the same flag in opposite senses, so exactly one is
            // checked whatever UseOverlap holds.
            StartEndBut.Checked = !(bool) transformParameters["UseOverlap"];
            StartNum.Value = (double)transformParameters["RangeStart"];
            EndNum.Value = (double)transformParameters["RangeEnd"];
            StartNum.Enabled = !(bool) transformParameters["UseOverlap"];
            EndNum.Enabled = !(bool) transformParameters["UseOverlap"];
            // A null BlankRegions value leaves the existing rows in place rather than clearing the
            // table.
            SetupBlankRegions((ArrayList)transformParameters["BlankRegions"]);
        }

        /// <summary>
        /// Builds the idAdd popup behind the Add drop-down. The two tool keys, LibraryFolder and
        /// LibraryFile, are the ones ultraToolbarsManager1_ToolClick dispatches on, so a renamed
        /// key here breaks that dispatch. Any failure is swallowed and leaves the menu as built so
        /// far.
        /// </summary>
        private void SetupAddButton() {
            try {
                UltraToolbarHelper helper = new UltraToolbarHelper(ultraToolbarsManager1, "");
                PopupMenuTool popupAdd = helper.CreatePopupMenu("idAdd", "Add");
                if (popupAdd != null) {
                    helper.AddMenuTool(popupAdd, typeof(ButtonTool),
                                       "LibraryFolder", localString.LString(ResIds.IDS_SETUP_ADD_LIBRARY_FOLDER), "",
                                       Shortcut.None, "Search Libraries Tab - User-defined Library_n.ico", false);
                    helper.AddMenuTool(popupAdd, typeof(ButtonTool),
                                       "LibraryFile", localString.LString(ResIds.IDS_SETUP_ADD_LIBRARY_FILES), "",
                                       Shortcut.None, "Search Libraries Tab - Commercial Libraries_n.ico", false);
                }
            } catch (Exception) { }
        }

        /// <summary>
        /// Replaces designer captions with localized strings. One try covers every assignment, so
        /// the first failing lookup leaves all the controls after it with their designer text.
        /// </summary>
        private void LocalizeControlsText() 
        {
            try 
            {
                string strBuffer;

                // Search Libraries page
                strBuffer = localString.LString(ResIds.IDS_SETUP_SPECTRAL_LIBRARIES_TAB);
                ultraTabPageControl1.Tab.Text = strBuffer;
                strBuffer = localString.LString(ResIds.IDS_SPECTRAL_LIBRARIES_SETUP_ADD);
                ultraDropDownButtonAdd.Text = strBuffer;
                strBuffer = localString.LString(ResIds.IDS_SPECTRAL_LIBRARIES_SETUP_CLEAR);
                ultraButtonClear.Text = strBuffer;
                strBuffer = localString.LString(ResIds.IDS_SPECTRAL_LIBRARIES_SETUP_DETAILS);
                DetailsButton.Text = strBuffer;
                strBuffer = localString.LString(ResIds.IDS_SPECTRAL_LIBRARIES_SETUP_REMOVE);
                ultraButtonRemove.Text = strBuffer;

                // Search Parameters page
                strBuffer = localString.LString(ResIds.IDS_SETUP_SEARCH_PARAMETERS_TAB);
                ultraTabPageControl2.Tab.Text = strBuffer;
                
                strBuffer = localString.LString(ResIds.IDS_SETUP_FILTERS_TO_APPLY);
                groupBox1.Text = strBuffer;
                strBuffer = localString.LString(ResIds.IDS_SETUP_MAX_COMPARISONS);
                label1.Text = strBuffer;
                
                strBuffer = localString.LString(ResIds.IDS_SETUP_SPECTRAL_RANGE);
                groupBox3.Text = strBuffer;
                strBuffer = localString.LString(ResIds.IDS_SETUP_OVERLAP_REGION);
                OverlapBut.Text = strBuffer;
                strBuffer = localString.LString(ResIds.IDS_SETUP_DEFINED_RANGE);
                StartEndBut.Text = strBuffer;
                strBuffer = localString.LString(ResIds.IDS_SETUP_START);
                StartLabel.Text = strBuffer;
                strBuffer = localString.LString(ResIds.IDS_SETUP_END);
                EndLabel.Text = strBuffer;                

                strBuffer = localString.LString(ResIds.IDS_SETUP_BLANK_REGIONS);
                groupBox2.Text = strBuffer;
                strBuffer = localString.LString(ResIds.IDS_SETUP_ADD_BLANK_REGION);
                AddBlankRegionBut.Text = strBuffer;
                strBuffer = localString.LString(ResIds.IDS_SETUP_REMOVE_BLANK_REGION);
                RemoveBlankRegionBut.Text = strBuffer;
            } catch (Exception) 
            { 
                //ignore all errors
            }
        }

        /// <summary>
        /// Column header tooltips are kept in Header.Tag instead of the tooltip manager, because
        /// SetGridInCellBehaviour shows them one header at a time as the mouse moves. A column
        /// missing by key throws, and every tooltip after it is skipped.
        /// </summary>
        private void SetTooltips() 
        {
            try 
            {
                // Search Libraries tooltips
                SetTooltip(ultraDropDownButtonAdd, localString.LString(ResIds.IDS_SETUP_TOOLTIP_ADD));
                SetTooltip(ultraButtonRemove, localString.LString(ResIds.IDS_SETUP_TOOLTIP_REMOVE));
                SetTooltip(ultraButtonClear, localString.LString(ResIds.IDS_SETUP_TOOLTIP_CLEAR));
                ultraGrid1.Rows.Band.Columns["Icon"].Header.Tag = localString.LString(ResIds.IDS_SETUP_TOOLTIP_ICON);
                ultraGrid1.Rows.Band.Columns["Name"].Header.Tag = localString.LString(ResIds.IDS_SETUP_TOOLTIP_NAME);
                ultraGrid1.Rows.Band.Columns["Description"].Header.Tag = localString.LString(ResIds.IDS_SETUP_TOOLTIP_DESCRIPTION);
                ultraGrid1.Rows.Band.Columns["Path"].Header.Tag = localString.LString(ResIds.IDS_SETUP_TOOLTIP_PATH);
                ultraGrid1.Rows.Band.Columns["ReadOnly"].Header.Tag = localString.LString(ResIds.IDS_SETUP_TOOLTIP_READONLY);
                ultraGrid1.Rows.Band.Columns["Include"].Header.Tag = localString.LString(ResIds.IDS_SETUP_TOOLTIP_INCLUDE);

                // Search Parameters tooltips
                SetTooltip(DisplayHitsSpinner, localString.LString(ResIds.IDS_SETUP_TIP_DISPLAYHITS));
                SetTooltip(OverlapBut, localString.LString(ResIds.IDS_SETUP_TIP_OVERLAP));
                SetTooltip(StartEndBut, localString.LString(ResIds.IDS_SETUP_TIP_STARTEND));
                SetTooltip(StartNum, localString.LString(ResIds.IDS_SETUP_TIP_START));
                SetTooltip(EndNum, localString.LString(ResIds.IDS_SETUP_TIP_END));

                SetTooltip(AddBlankRegionBut, localString.LString(ResIds.IDS_SETUP_ADD_BLANK_REGION_TOOLTIP));
                SetTooltip(RemoveBlankRegionBut, localString.LString(ResIds.IDS_SETUP_REMOVE_BLANK_REGION_TOOLTIP));

            }
            catch (Exception) 
            { 
                // ignore it
            }
        }

        /// <summary>
        /// Replaces the tooltip of a single control through the shared tooltip manager. The manager
        /// is switched off and on again right after each change.
        /// </summary>
        private void SetTooltip(Control control, string tooltipText)
        {
            // Skipped while a library cell is being edited, so hovering during an edit never
            // changes a tooltip.
            if (!IsInEditMode)
            {
                UltraToolTipInfo toolTipInfo = new UltraToolTipInfo();
                toolTipInfo.ToolTipText = tooltipText;

                ultraToolTipManager1.SetUltraToolTip(control, toolTipInfo);
                ultraToolTipManager1.Enabled = false;
                ultraToolTipManager1.Enabled = true;
            }
        }

        /// <summary>
        /// True only while the active cell of the library grid is in edit mode. The blank-region
        /// grid is not considered.
        /// </summary>
        bool IsInEditMode
        {
            get
            {
                bool result = false;
                if ((ultraGrid1.ActiveCell != null) && ultraGrid1.ActiveCell.IsInEditMode)
                {
                    result = true;
                }
                return result;
            }
        }

        /// <summary>
        /// Wraps the library table in a new DataView and binds the grid to it. The grid-level
        /// settings made here replace the designer values; cells are click-selected instead of
        /// entering edit mode.
        /// </summary>
        private void SetupGrid() {
            DataView libraryView = new DataView(tableLibraries);
            ultraGrid1.DataSource = libraryView;
            ultraGrid1.UpdateMode = UpdateMode.OnCellChangeOrLostFocus;
            ultraGrid1.DisplayLayout.Override.CellClickAction = CellClickAction.CellSelect;
            ultraGrid1.DisplayLayout.Override.RowSelectors = DefaultableBoolean.False;
            ultraGrid1.DisplayLayout.Override.AllowColMoving = AllowColMoving.NotAllowed;

            // Any change of a library row is reported as a change of the process settings.
            libraryView.Table.RowChanged += new DataRowChangeEventHandler(TableRowChangedEventHandler);
        }
        /// <summary>
        /// Hides the bookkeeping columns, gives the visible ones localized captions and default
        /// widths, and prepares FloatingButton. It runs from ultraGrid1_InitializeLayout after the
        /// Icon column exists.
        /// </summary>
        private void SetupGridDefaults() 
        {
            // temporarily unwire the event handler so that we don't write out multiple times
            ultraGrid1.AfterColPosChanged -= new AfterColPosChangedEventHandler(ultraGrid1_AfterColPosChanged);
            
            try 
            {
                UltraGridColumn column;
                // MinWidth and MaxWidth are pinned to the same 26 pixels, so the user cannot
                // resize the Icon column. That width also matches the designer width of
                // FloatingButton, which covers the cell.
                column = ultraGrid1.Rows.Band.Columns["Icon"];
                column.Header.Caption = "";
                column.Width = DefaultIconWidth;
                column.MinWidth = column.Width;
                column.MaxWidth = column.Width;
                column.LockedWidth = true;
                
                column = ultraGrid1.Rows.Band.Columns["ID"];
                column.Hidden = true;

                column = ultraGrid1.Rows.Band.Columns["Name"];
                column.Header.Caption = localString.LString(ResIds.IDS_SPECTRAL_LIBRARIES_SETUP_COLUMN_NAME);
                column.Width = DefaultNameWidth;
                column.CellMultiLine = DefaultableBoolean.True;

                column = ultraGrid1.Rows.Band.Columns["Description"];
                column.Header.Caption = localString.LString(ResIds.IDS_SPECTRAL_LIBRARIES_SETUP_COLUMN_DESCRIPTION);
                column.Width = DefaultDescriptionWidth;
                column.CellMultiLine = DefaultableBoolean.True;

                column = ultraGrid1.Rows.Band.Columns["Path"];
                column.Header.Caption = localString.LString(ResIds.IDS_SPECTRAL_LIBRARIES_SETUP_COLUMN_PATH);
                column.Width = DefaultPathWidth;
                column.CellMultiLine = DefaultableBoolean.True;

                column = ultraGrid1.Rows.Band.Columns["ReadOnly"];
                column.Header.Caption = localString.LString(ResIds.IDS_SPECTRAL_LIBRARIES_SETUP_COLUMN_READ_ONLY);
                column.Width = DefaultReadOnlyWidth;

                column = ultraGrid1.Rows.Band.Columns["Include"];
                column.Header.Caption = localString.LString(ResIds.IDS_SPECTRAL_LIBRARIES_SETUP_COLUMN_INCLUDE);
                column.Width = DefaultIncludeWidth;

                column = ultraGrid1.Rows.Band.Columns["IconPath"];
                column.Hidden = true;

                column = ultraGrid1.Rows.Band.Columns["LibraryType"];
                column.Hidden = true;

                column = ultraGrid1.Rows.Band.Columns["CreatedBy"];
                column.Hidden = true;

                column = ultraGrid1.Rows.Band.Columns["CreationDate"];
                column.Hidden = true;

                column = ultraGrid1.Rows.Band.Columns["Properties"];
                column.Hidden = true;

                column = ultraGrid1.Rows.Band.Columns["LastChanged"];
                column.Hidden = true;

                column = ultraGrid1.Rows.Band.Columns["LastChangedby"];
                column.Hidden = true;

                FloatingButton.AutoSize = false;
                FloatingButton.UseHotTracking = DefaultableBoolean.True;
                FloatingButton.ShowFocusRect = false;
                FloatingButton.ShowOutline = false;
                FloatingButton.ButtonStyle = UIElementButtonStyle.BorderlessOS;
                // With the grid as its parent, the button's bounds are in grid coordinates, which
                // are the coordinates ShowButtonInCell reads from the cell element.
                FloatingButton.Parent = ultraGrid1;

                ultraGrid1.DisplayLayout.Appearance.ImageHAlign = HAlign.Center;
                ultraGrid1.DisplayLayout.Appearance.ImageVAlign = VAlign.Middle;
                ultraGrid1.DisplayLayout.Override.RowSizingArea = RowSizingArea.EntireRow;
                ultraGrid1.DisplayLayout.Override.RowSizing = RowSizing.AutoFree;

                makeRelPathMenuItem.Text = localString.LString(ResIds.IDS_MAKE_PATH_RELATIVE);

                // Any failure while formatting the columns skips the rest of the try block. The
                // handler below is rewired outside the try, so it is restored either way.
                PEControls.MapEnterKeyToGridExitEdit(ultraGrid1);
            }
            catch (Exception)
            { //ignore formating failures
            }

            // rewire the event handler
            ultraGrid1.AfterColPosChanged += new AfterColPosChangedEventHandler(ultraGrid1_AfterColPosChanged);
        }

        /// <summary>
        /// Makes sure tbBlankRegions exists, then replaces its rows with one row for each
        /// BlankRegion in the list, in list order. The grid is bound to this same table object, so
        /// refilling it updates ultraGrid2 without rebinding.
        /// </summary>
        private void SetupBlankRegions(ArrayList blankRegions)
        {
            try
            {
                // The columns are defined once. Later calls reuse the same table so the grid
                // binding stays valid.
                if(tbBlankRegions == null)
                {
                    tbBlankRegions = new DataTable();
                    tbBlankRegions.Columns.Add("Start", typeof(double));
                    tbBlankRegions.Columns.Add("End", typeof(double));
                }
                // A null list keeps whatever rows are already present. An item that is not a
                // BlankRegion throws, and the table keeps the rows added before it.
                if(blankRegions != null)
                {
                    tbBlankRegions.Rows.Clear();
                    for (int i = 0; i < blankRegions.Count; i++)
                    {
                        BlankRegion br = (BlankRegion)blankRegions[i];
                        DataRow row = tbBlankRegions.NewRow();
                        row["Start"] = br.Start;
                        row["End"] = br.End;
                        tbBlankRegions.Rows.Add(row);
                    }
                }
            } catch(Exception)
            { //ignore all errors
            }
        }

        /// <summary>
        /// Binds the blank-region grid to the table that SetupBlankRegions maintains. Later rebinds
        /// point at the same object.
        /// </summary>
        private void SetupBlankRegionsGrid()
        {
            ultraGrid2.DataSource = tbBlankRegions;
        }

        private void SetupBlankRegionsParameter()
        {
            // Fills a new BlankRegions list from the table rows in order and stores it, so the
            // cached copy keeps the old list for the audit. If the parameter holds no list,
            // nothing is written.
            try
            {
                ArrayList blankRegions = (ArrayList)transformParameters["BlankRegions"];
                if (blankRegions != null)
                {
                    blankRegions = new ArrayList();
                    for (int i = 0; i < tbBlankRegions.Rows.Count; i++)
                    {
                        // An empty Start or End cell holds DBNull, so the cast throws. The whole
                        // write is then abandoned and the parameter keeps its previous list.
                        double start = (double)tbBlankRegions.Rows[i]["Start"];
                        double end = (double)tbBlankRegions.Rows[i]["End"];
                        BlankRegion br = new BlankRegion(start, end);
                        blankRegions.Add(br);
                    }
                    transformParameters["BlankRegions"] = (Parameter)blankRegions;
                }
            } catch(Exception)
            { //ignore all errors
            }
        }

        //attach event handlers, enable or disable controls
        private void PESearchSetupDisplay_Load(object sender, System.EventArgs e) {
            // Recreated here as well in case enhanced security was switched on after construction.
            // The null checks keep any existing helpers.
            InitialInstancesOfDelayAudit();
            SetReadOnlyByPermission();
            // The same handler serves both permission events. Dispose detaches each of these
            // subscriptions.
            PECommandEnabler.PermissionsChanged += new EventHandler(PermissionsChanged_EventHandler);
            PECommandEnabler.EnableControlsByActionChanged += new EventHandler(PermissionsChanged_EventHandler);
            IMSSynch synchParent = searchProcessPlugin.HostApplication as IMSSynch;
            if (synchParent != null) { 
                synchParent.Synchronize += new SynchDelegate(SynchEventHandler);
            }

            // A chain setup only toggles and views libraries, so the buttons that add, remove,
            // clear and open details are hidden.
            if (IsChainSetup) {
                this.ultraDropDownButtonAdd.Visible = false;
                this.ultraButtonRemove.Visible = false;
                this.ultraButtonClear.Visible = false;
                this.DetailsButton.Visible = false;
            }
            // Activating the first blank region lets EnableBlankRegionButtons below enable Remove
            // at once.
            if (ultraGrid2.Rows.Count > 0) {
                ultraGrid2.ActiveRow = ultraGrid2.Rows[0];
            }
            EnableBlankRegionButtons();
        }

        /// <summary>
        /// The grid raises this when a data source is bound. The Icon column is inserted at
        /// position 0 before SetupGridDefaults runs, because that method and SetupGridRowIcon look
        /// the column up by key.
        /// </summary>
        private void ultraGrid1_InitializeLayout(object sender, Infragistics.Win.UltraWinGrid.InitializeLayoutEventArgs e) {
            // Add an icon column. An icon column contains properties that indicates an icon Library.
            ultraGrid1.Rows.Band.Columns.Insert(0, "Icon");

            SetupGridDefaults();
            // Runs after the defaults, so stored widths override them. Columns with no stored
            // value keep their default width.
            LoadLayout();
        }

        /// <summary>
        /// Called by the grid for each row as it is initialized. It loads the icon and greys the
        /// cells the user is not meant to change. Greying sets colour only; editability comes from
        /// SetReadOnlyByPermission.
        /// </summary>
        private void ultraGrid1_InitializeRow(object sender, InitializeRowEventArgs e) 
        { 
            SetupGridRowIcon(e.Row);

            // The Path cell is greyed for every row.
            UltraGridCell cell = e.Row.Cells["Path"];
            cell.Appearance.BackColor = SystemColors.ControlLight;
            // is a read-only column
            cell = e.Row.Cells["LibraryType"];
            // A row whose LibraryType is DBNull is left alone. Any non-Local type gets a greyed
            // ReadOnly cell, matching the click handlers, which toggle read-only only for Local
            // libraries.
            if ((cell.Value != System.DBNull.Value) && ((LibraryType)cell.Value != LibraryType.Local)) 
            {
                cell = e.Row.Cells["ReadOnly"];
                cell.Appearance.BackColor = SystemColors.ControlLight;
            }

            // In a chain setup every descriptive cell is greyed as well, leaving only Include with
            // its normal look.
            if (IsChainSetup) {
                cell = e.Row.Cells["ReadOnly"];
                cell.Appearance.BackColor = SystemColors.ControlLight;
                cell = e.Row.Cells["Description"];
                cell.Appearance.BackColor = SystemColors.ControlLight;
                cell = e.Row.Cells["Name"];
                cell.Appearance.BackColor = SystemColors.ControlLight;
                cell = e.Row.Cells["Icon"];
                cell.Appearance.BackColor = SystemColors.ControlLight;
            }
        }

        /// <summary>
        /// Gives the Start and End columns localized captions, falling back to the English words,
        /// and stores header tooltips in Header.Tag for SetGrid2InCellBehaviour.
        /// </summary>
        private void ultraGrid2_InitializeLayout(object sender, InitializeLayoutEventArgs e) {
            try 
            {
                UltraGridColumn column = ultraGrid2.Rows.Band.Columns["Start"];
                column.Header.Caption = localString.LString(ResIds.IDS_BLANK_REGIONS_START, "Start");
                column.Header.Tag = localString.LString(ResIds.IDS_SETUP_START_BLANK_REGION_TOOLTIP);
                column = ultraGrid2.Rows.Band.Columns["End"];
                column.Header.Caption = localString.LString(ResIds.IDS_BLANK_REGIONS_END, "End");
                column.Header.Tag = localString.LString(ResIds.IDS_SETUP_END_BLANK_REGION_TOOLTIP);
          
                ultraGrid2.DisplayLayout.Override.CellClickAction = CellClickAction.CellSelect;
            }
            catch (Exception)
            {
                // ignore it
            }
        }

        //enable or disable the controls on this display
        public void UpdateEnables()
        {
            // Requires the owning plugin to be a PESearchProcessPlugin; any other type makes this
            // cast throw.
            bool searching = ((PESearchProcessPlugin)searchProcessPlugin).SearchInProgress;
            if (searching)
            {
                DisplayHitsSpinner.Enabled = false;
                OverlapBut.Enabled = false;
                StartEndBut.Enabled = false;
                StartNum.Enabled = false;
                EndNum.Enabled = false;
                StartLabel.Enabled = false;
                EndLabel.Enabled = false;
                ultraGrid2.Enabled = false;
                AddBlankRegionBut.Enabled = false;
                RemoveBlankRegionBut.Enabled = false;
                ultraButtonRemove.Enabled = false;
                ultraButtonClear.Enabled = false;
                ultraDropDownButtonAdd.Enabled = false;
                ultraGrid1.Enabled = false;
            }
            else
            {
                DisplayHitsSpinner.Enabled = true;
                OverlapBut.Enabled = true;
                StartEndBut.Enabled = true;
                // Outside a search, the range editors follow the radio buttons: with Use overlap
                // region checked they stay disabled.
                if (OverlapBut.Checked)
                {
				    StartNum.Enabled = false;
                EndNum.Enabled = false;
                StartLabel.Enabled = false;
                EndLabel.Enabled = false;
                }
                else
                {
				    StartNum.Enabled = true;
                EndNum.Enabled = true;
                StartLabel.Enabled = true;
                EndLabel.Enabled = true;
                }
                ultraGrid2.Enabled = true;
                AddBlankRegionBut.Enabled = true;
                // Remove for blank regions and the library Remove and Clear buttons are derived
                // again from the current selection rather than forced on.
                EnableBlankRegionButtons();
                ultraDropDownButtonAdd.Enabled = true;
                ultraGrid1.Enabled = true;
                EnableButtons();
            }
        }

        // CAUTION: Remember to dispose the drawn image.
        private Image LoadImage(string iconPath) {
            // Reads the file as a 16 by 16 icon and returns a bitmap copy, disposing the icon
            // itself. A missing or unreadable file returns null. The caller owns the returned
            // image.
            Image image = null;
            try {
                if (File.Exists(iconPath)) {
                    Icon icon = new Icon(iconPath, 16, 16);
                    if (icon != null) {
                        image = icon.ToBitmap();
                        icon.Dispose();
                    }
                }
            } catch (Exception) {} // Ignore it.

            return image;
        }

        /// <summary>
        /// Reads the icon file named in the hidden IconPath column into the Icon cell. If the icon
        /// cannot be loaded, the cell keeps whatever image it already had.
        /// </summary>
        private void SetupGridRowIcon(UltraGridRow row) {
            string iconPath = row.Cells["IconPath"].Text;
            Image image = LoadImage(iconPath);
            if (image != null) {
                row.Cells["Icon"].Appearance.Image = image;
            }
        }

        /// <summary>
        /// Applies stored column widths from the first row of the layout table. A missing layout
        /// column or a value that is not an int throws, and the widths already applied stay.
        /// </summary>
        private void LoadLayout() {
            // temporarily unwire the event handler so that we don't write out multiple times
            this.ultraGrid1.AfterColPosChanged -= new AfterColPosChangedEventHandler(this.ultraGrid1_AfterColPosChanged);
            try 
            {
                // The layout table comes from the data storage, so the widths are kept across
                // sessions by whatever persists that storage.
                DataTable table = storage.GetDataTable(SearchSetupLayoutIDs.SearchSetupLayoutTableName);
                if (table != null && table.Rows.Count > 0) {
                    DataRow row = table.Rows[0];
                    if (row != null) 
                    {
                        UltraGridColumn column;
                        column = ultraGrid1.Rows.Band.Columns["Name"];
                        column.Width = (int)row[SearchSetupLayoutIDs.NameWidth];
                        column = ultraGrid1.Rows.Band.Columns["Description"];
                        column.Width = (int)row[SearchSetupLayoutIDs.DescriptionWidth];
                        column = ultraGrid1.Rows.Band.Columns["Path"];
                        column.Width = (int)row[SearchSetupLayoutIDs.PathWidth];
                        column = ultraGrid1.Rows.Band.Columns["ReadOnly"];
                        column.Width = (int)row[SearchSetupLayoutIDs.ReadOnlyWidth];
                        column = ultraGrid1.Rows.Band.Columns["Include"];
                        column.Width = (int)row[SearchSetupLayoutIDs.IncludeWidth];
                    }
                }
            }
            catch(Exception) {}
            finally 
            {
                // rewire the event handler
                this.ultraGrid1.AfterColPosChanged += new AfterColPosChangedEventHandler(this.ultraGrid1_AfterColPosChanged);
            }
        }

        /// <summary>
        /// Writes the five visible column widths into the single layout row. The row is created
        /// when the table is empty and added only once it is filled.
        /// </summary>
        private void SaveLayout() {
            try 
            {
                DataTable table = storage.GetDataTable(SearchSetupLayoutIDs.SearchSetupLayoutTableName);
                if (table != null) {
                    DataRow row = null;
                    if (table.Rows.Count == 0) {
                        row = table.NewRow();
                    }
                    else {
                        row = table.Rows[0];
                    }

                    UltraGridColumn column;
                    column = ultraGrid1.Rows.Band.Columns["Name"];
                    row[SearchSetupLayoutIDs.NameWidth] = column.Width;
                    column = ultraGrid1.Rows.Band.Columns["Description"];
                    row[SearchSetupLayoutIDs.DescriptionWidth] = column.Width;
                    column = ultraGrid1.Rows.Band.Columns["Path"];
                    row[SearchSetupLayoutIDs.PathWidth] = column.Width;
                    column = ultraGrid1.Rows.Band.Columns["ReadOnly"];
                    row[SearchSetupLayoutIDs.ReadOnlyWidth] = column.Width;
                    column = ultraGrid1.Rows.Band.Columns["Include"];
                    row[SearchSetupLayoutIDs.IncludeWidth] = column.Width;
                    // Rows.Count is still 0 at this point only for a freshly created row, so an
                    // existing row is never added a second time.
                    if (table.Rows.Count == 0) {
                        table.Rows.Add(row);
                    }
                }
            }
            catch(Exception) {}
        }

        /// <summary>
        /// The handler is detached while widths are set in code, so only user changes to the
        /// columns reach SaveLayout.
        /// </summary>
        private void ultraGrid1_AfterColPosChanged(object sender, AfterColPosChangedEventArgs e) {
            SaveLayout();
        }

        /// <summary>
        /// Returns true when the folder is already listed, either by its rooted path or by its path
        /// relative to the global libraries folder. For example, with a global folder of D:\Libs,
        /// the folder D:\Libs\Mine also matches a row whose Path is Mine.
        /// </summary>
        private bool LibraryFolderReferenceExists(string folderPath) 
        {
            bool result = false;
            if (!string.IsNullOrEmpty(folderPath))
            {
                string commonFolderPath = string.Empty;
                string globalLibrariesFolder = SearchLibraryUtils.GlobalLibrariesFolder;
                if (!string.IsNullOrEmpty(globalLibrariesFolder))
                {
                    // The trailing separator stops a sibling such as D:\LibsOld from counting as a
                    // child of D:\Libs.
                    if (!globalLibrariesFolder.EndsWith(Path.DirectorySeparatorChar.ToString()))
                        globalLibrariesFolder += Path.DirectorySeparatorChar;
                    // The global folder itself, with its trailing separator, is excluded. It
                    // produces no relative form, so only its rooted path is checked.
                    if (folderPath != globalLibrariesFolder && folderPath.StartsWith(globalLibrariesFolder))
                        commonFolderPath = folderPath.Replace(globalLibrariesFolder, string.Empty).Trim();
                }
                // Either form counts as a duplicate. The relative check runs only when a relative
                // form was produced.
                result = ExistsInTable("Path", SearchLibraryUtils.GetLibRootedPath(folderPath))
                        ||
                        (!string.IsNullOrEmpty(commonFolderPath) && ExistsInTable("Path", commonFolderPath));
            }
            return result;
        }

        /// <summary>
        /// Resolves a possibly relative library path through GetLibRootedPath before checking that
        /// the folder exists on disk.
        /// </summary>
        private bool LibraryFolderExists(string folderPath) 
        {
            bool result = Directory.Exists(SearchLibraryUtils.GetLibRootedPath(folderPath));
            return result; 
        }

        /// <summary>
        /// Adds one user-defined folder library unless it is already listed. A duplicate shows a
        /// warning and adds nothing. The wait cursor is restored after the try, even when an
        /// exception was swallowed.
        /// </summary>
        private void AddFolderLibrary(string folderPath) 
        {
            Cursor currCursor = this.Cursor;
            Cursor.Current = Cursors.WaitCursor;
            try 
            {
                if (LibraryFolderReferenceExists(folderPath))
                {
                    string caption = localString.LString(ResIds.IDS_SPECTRAL_LIBRARIES_ADD_EXISTS_WARNING_CAPTION);
                    string message = localString.LString(ResIds.IDS_SPECTRAL_LIBRARIES_ADD_EXISTS_WARNING_MESSAGE);
                    MessageBox.Show(message, caption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                } else
                {
                    string relpath = "Search Libraries Tab - User-defined Library_n.ico";
                    // Global library folders and network paths get the LAN icon. Every other
                    // folder gets the plain user-defined icon.
                    if (SupportMethods.IsGlobalLibrary(folderPath) || FileMgr.IsNetworkPath(folderPath))
                        relpath = "Search Libraries User Defined LAN_n.ico";
                    string iconPath = string.Format("{0}{1}", Locations.ImagesFolder, relpath);
                    // MakeName gives the new library a default name that is not yet used in the
                    // table.
                    string nameValue = MakeName();
                    string descriptionValue = "";
                    bool readOnlyValue = false;
                    bool includeValue = true;
                    LibraryType libraryType = LibraryType.UserDefined;
                    // The creation and last-changed columns hold the long date string for the
                    // current culture, not a DateTime.
                    string createDate = DateTime.Now.ToLongDateString();

                    // A read-only library indexer file in the folder marks the library as read-only.
                    string indexerPath = folderPath + Path.DirectorySeparatorChar + SupportMethods.LibraryIndexerName;
                    FileInfo idxFileInfo = new FileInfo(indexerPath);
                    if (idxFileInfo.Exists && (idxFileInfo.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                        readOnlyValue = true;



                    if (tableLibraries != null)
                    {
                        DataRow row = tableLibraries.NewRow();
                        // A fresh GUID string is the row key. GetRowFromIndex and the host's child
                        // plugins find the library by this ID.
                        string id = Guid.NewGuid().ToString();
                        if (row != null)
                        {
                            row["ID"] = id;
                            row["IconPath"] = iconPath;
                            row["Name"] = nameValue;
                            row["Description"] = descriptionValue;
                            row["Path"] = folderPath;
                            row["ReadOnly"] = readOnlyValue;
                            row["Include"] = includeValue;
                            row["LibraryType"] = libraryType;
                            row["CreatedBy"] = searchProcessPlugin.HostApplication.ApplicationInfo.UserLoginName;
                            row["CreationDate"] = createDate;
                            row["Properties"] = 0;
                            row["LastChanged"] = createDate;
                            row["LastChangedby"] = searchProcessPlugin.HostApplication.ApplicationInfo.UserLoginName;

                            // Adding the row raises RowChanged, which reports a settings change
                            // before the host is told below.
                            tableLibraries.Rows.Add(row);

                            // Inform any other plugins
                            IMSSynch synchParent = searchProcessPlugin.HostApplication as IMSSynch;
                            // In a chain setup the host is not told about new libraries; the row
                            // exists only in this table.
                            if (synchParent != null && (!IsChainSetup)) {
                                SynchEventArgs parameters = new SynchEventArgs("AddLibrary", row);
                                synchParent.FireSynch(this, parameters);
                            }
                        }
                    }
                }
            } catch (Exception) 
            { //ignore this library
            }
            Cursor.Current = currCursor;
        }

        /// <summary>
        /// Resolves the path through GetLibRootedPath before checking that the file exists.
        /// </summary>
        private bool LibraryFileExists(string filePath) {
            bool result = File.Exists(SearchLibraryUtils.GetLibRootedPath(filePath));
            return result;
        }

        /// <summary>
        /// A file counts as already listed when its rooted path matches a row, or when its bare
        /// file name does. For example, C:\Data\lib.sdb is refused if any row's Path is lib.sdb.
        /// </summary>
        private bool LibraryFileReferenceExists(string filePath) 
        {
            bool result = false;
            if (!string.IsNullOrEmpty(filePath))
            {
                result = ExistsInTable("Path", SearchLibraryUtils.GetLibRootedPath(filePath))
                        ||
                        ExistsInTable("Path", Path.GetFileName(filePath));
            }
            return result;
        }

        /// <summary>
        /// Adds a single library file. The type comes from the file extension, and unsupported
        /// extensions are refused with a warning. Like the folder version, it restores the cursor
        /// after a swallowed exception.
        /// </summary>
        private void AddFileLibrary(string filePath) 
        {
            Cursor currCursor = this.Cursor;
            Cursor.Current = Cursors.WaitCursor;
            try 
            {
                if (LibraryFileReferenceExists(filePath))
                {
                    string caption = localString.LString(ResIds.IDS_SPECTRAL_LIBRARIES_ADD_EXISTS_WARNING_CAPTION);
                    string message = localString.LString(ResIds.IDS_SPECTRAL_LIBRARIES_ADD_EXISTS_WARNING_MESSAGE);
                    MessageBox.Show(message, caption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                } 
                else 
                {
                    string relpath = "Search Libraries Tab - Commercial Libraries_n.ico";
                    // Global library files and network files each get their own icon; the global
                    // check is made first.
                    if (SupportMethods.IsGlobalLibrary(filePath))
                        relpath = "Search Libraries Tab - Library sub-folder Open_n.ico";
                    else if (FileMgr.IsNetworkPath(filePath))
                        relpath = "Search Libraries Commercial LAN_n.ico";
                    string iconPath = string.Format("{0}{1}", Locations.ImagesFolder,relpath);
                    string nameValue = MakeName();
                    string descriptionValue = "";
                    // Library files are added as read-only, unlike folders, whose flag comes from
                    // their indexer file.
                    bool readOnlyValue = true;
                    bool includeValue = true;
                    bool isUnsupportedType = false;

                    FileInfo fileInfo = new FileInfo(filePath);
                    LibraryType libraryType = LibraryType.Commercial;
                    // Extensions match only in all-lower or all-upper case, so a mixed-case name
                    // such as lib.Sdb falls to the default branch and is refused.
                    switch(fileInfo.Extension)
                    {
                        case ".LBD":
                        case ".lbd":
                            libraryType = LibraryType.NIST;
                            break;
                        case ".IDX":
                        case ".idx":
                        case ".sdb":
                        case ".SDB":
                        case ".sdbx":
                        case ".SDBX":
                            libraryType = LibraryType.Spectrum;
                            break;
                        case ".dlb":
                        case ".DLB":
                            libraryType = LibraryType.Commercial;
                            break;
                        case ".spl":
                        case ".SPL":
                            libraryType = LibraryType.Proprietary;
                            break;

                        default:
                            isUnsupportedType = true;
                            readOnlyValue = false;
                            break;
                    }

                    // At current, the Search Libraries display only identifies and manipulates the following extension libraries
                    if (isUnsupportedType)
                    {
                        string caption = localString.LString(ResIds.IDS_SPECTRAL_LIBRARIES_NOSUPPORT_WARNING_CAPTION);
                        string message = localString.LString(ResIds.IDS_SPECTRAL_LIBRARIES_NOSUPPORT_WARNING_MESSAGE);
                        MessageBox.Show(message, caption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                    else 
                    {
                        string createDate = DateTime.Now.ToLongDateString();

                        if (tableLibraries != null)
                        {
                            DataRow row = tableLibraries.NewRow();
                            string id = Guid.NewGuid().ToString();
                            if (row != null)
                            {
                                row["ID"] = id;
                                row["IconPath"] = iconPath;
                                row["Name"] = nameValue;
                                row["Description"] = descriptionValue;
                                row["Path"] = filePath;
                                row["ReadOnly"] = readOnlyValue;
                                row["Include"] = includeValue;
                                row["LibraryType"] = libraryType;
                                row["CreatedBy"] = searchProcessPlugin.HostApplication.ApplicationInfo.UserLoginName;
                                row["CreationDate"] = createDate;
                                row["Properties"] = 0;
                                row["LastChanged"] = createDate;
                                row["LastChangedby"] = searchProcessPlugin.HostApplication.ApplicationInfo.UserLoginName;

                                // As with folders, adding the row raises RowChanged and so reports
                                // a settings change.
                                tableLibraries.Rows.Add(row);

                                // Inform any other plugins
                                IMSSynch synchParent = searchProcessPlugin.HostApplication as IMSSynch;
                                if (synchParent != null && (!IsChainSetup)) {
                                    SynchEventArgs parameters = new SynchEventArgs("AddLibrary", row);
                                    synchParent.FireSynch(this, parameters);
                                }
                            }
                        }
                    }
                }
            } catch (Exception) 
            { //ignore this library
            }
            Cursor.Current = currCursor;
        }

        /// <summary>
        /// Delegates the lookup to the plugin, which searches the shared library table for a row
        /// whose keyName column equals value.
        /// </summary>
        private bool ExistsInTable(string keyName, string value) {
            return PESearchProcessPlugin.ExistsInTable(tableLibraries, keyName, value);
        }

        /// <summary>
        /// The localized default name is used as a format with the counter as argument 0. Counters
        /// 1 to 99 are tried, and the first name not yet in the Name column is returned.
        /// </summary>
        private string MakeName() {
            string origName = localString.LString(ResIds.IDS_SETUP_DEFAULT_ADD_LIBRARY_NAME);
            string defaultName = origName;
            int iName = 1; // start with 1
            string name = "";
            bool unique = false;
            do 
            {
                // With a format such as Library {0} and Library 1 and Library 2 already present,
                // the third pass returns Library 3.
                name = string.Format(origName, iName);
                unique = !ExistsInTable("Name", name);
                iName++;
            } while (!unique && iName < 100);
            if (unique)
            {
                defaultName = name;
            }
            // When all 99 names are taken, the raw format string itself is returned.
            return defaultName;
        }

        /// <summary>
        /// Recomputes Remove and Clear for the new selection. Selecting an Include or ReadOnly cell
        /// also reports a settings change.
        /// </summary>
        private void ultraGrid1_AfterSelectChange(object sender, AfterSelectChangeEventArgs e) {
            EnableButtons();
            if (e.Type == typeof(UltraGridCell) && ultraGrid1.ActiveCell != null) 
            {
                if (ultraGrid1.ActiveCell.Column.Key == "Include" ||
                    ultraGrid1.ActiveCell.Column.Key == "ReadOnly") 
                {
                    FireProcessSettingsChanged();
                }
            }
        }

        /// <summary>
        /// A click on an Include or ReadOnly cell reports a settings change, even when the click
        /// selects no new cell.
        /// </summary>
        private void ultraGrid1_Click(object sender, EventArgs e) {
            if (ultraGrid1.ActiveCell != null) 
            {
                if (ultraGrid1.ActiveCell.Column.Key == "Include" ||
                    ultraGrid1.ActiveCell.Column.Key == "ReadOnly") 
                {
                    FireProcessSettingsChanged();
                }
            }
        }

        /// <summary>
        /// Lets the user pick a new icon file for the row whose Icon cell the button covers. The
        /// row is snapshotted before any change and audited after, so a successful pick writes one
        /// audit entry.
        /// </summary>
        private void FloatingButton_Click(object sender, EventArgs e) {
            // show the browse dialog
            openFileDialog1.FileName = "";
            openFileDialog1.InitialDirectory = "";
            openFileDialog1.Title = localString.LString(ResIds.IDS_SETUP_SEARCH_ICON_OPENDLG_CAPTION);
            openFileDialog1.Filter = localString .LString(ResIds.IDS_SETUP_SEARCH_ICON_OPENDLG_FILTER);
            DialogResult result = openFileDialog1.ShowDialog();
            if (result == DialogResult.OK) {
                // User selected icon file.
                SaveOldRowValue();
                // The file must load as an icon before its path is stored. A file that does not
                // load keeps the file-error message and changes nothing.
                string iconFilePath = openFileDialog1.FileName;
                Image image = LoadImage(iconFilePath);
                string title = localString.LString(ResIds.IDS_SETUP_SEARCH_ICON_ERROR_CAPTION);
                string message = localString.LString(ResIds.IDS_SETUP_SEARCH_ICON_FILE_ERROR);
                // From here on the message names a general icon error. It is shown if locating the
                // row or notifying the host throws.
                if (image != null) {
                    message = localString.LString(ResIds.IDS_SETUP_SEARCH_ICON_ERROR);
                    // X is the grid row index that ShowButtonInCell stored when it placed the
                    // button.
                    Point cellpos = (Point)FloatingButton.Tag;
                    try {
                        GetRowFromIndex(cellpos.X)["IconPath"] = iconFilePath;
                        FloatingButton.Hide();

                        // Inform any other plugins
                        DataRow libraryRow = GetRowFromIndex(cellpos.X);
                        IMSSynch synchParent = searchProcessPlugin.HostApplication as IMSSynch;
                        if (synchParent != null && (!IsChainSetup)) {
                            SynchEventArgs parameters = new SynchEventArgs("ChangeLibraryIcon", libraryRow);
                            synchParent.FireSynch(this, parameters);
                        }
                    } catch (Exception) {
                        MessageBox.Show(message, title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                }
                else {
                    MessageBox.Show(message, title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                // Runs whether or not the icon was stored. When nothing changed, the summaries
                // match and no audit entry is written.
                AuditUpdatedRowValue();
            }
        }

        /// <summary>
        /// Gets the index of the rows to be selected in the grid.
        /// </summary>
        /// <returns>The list of index.</returns>
        private List<int> SelectedRows
        {
            // Gathers the distinct indexes of rows that have a selected cell or are selected
            // themselves, sorted ascending. For example, cells in rows 3, 1 and 3 plus row 2
            // selected give 1, 2, 3.
            get
            {
                List<int> selectedRows = new List<int>();
                // Walk through the selected cells, taking note of the rows
                // associated with them that haven't already been noted
                if (ultraGrid1.Selected.Cells != null)
                {
                    foreach (UltraGridCell cell in ultraGrid1.Selected.Cells)
                    {
                        if (!selectedRows.Contains(cell.Row.Index))
                        {
                            selectedRows.Add(cell.Row.Index);
                        }
                    }
                }
                // Walk through the selected rows
                if (ultraGrid1.Selected.Rows != null)
                {
                    foreach (UltraGridRow row in ultraGrid1.Selected.Rows)
                    {
                        if (!selectedRows.Contains(row.Index))
                        {
                            selectedRows.Add(row.Index);
                        }
                    }
                }
                // ultraButtonRemove_Click relies on the ascending order and walks the list from
                // the end.
                selectedRows.Sort();
                return selectedRows;
            }
        }

        /// <summary>
        /// Remove needs a selection and Clear needs at least one row. Both stay disabled while a
        /// cell is being edited and throughout a chain setup.
        /// </summary>
        private void EnableButtons() {
            ultraButtonRemove.Enabled = SelectedRows.Count > 0 && !IsInEditMode && ultraGrid1.Rows.Count > 0 && !IsChainSetup;
            ultraButtonClear.Enabled = ultraGrid1.Rows.Count > 0 && !IsInEditMode && !IsChainSetup;
        }

        /// <summary>
        /// Hands the entered element to SetGridInCellBehaviour, which sets tooltips, places the
        /// icon button and records mouseCell.
        /// </summary>
        private void ultraGrid1_MouseEnterElement(object sender, UIElementEventArgs e) {
            if (e != null && e.Element != null) {
                SetGridInCellBehaviour(e.Element);
            }
        }

        /// <summary>
        /// Headers get the tooltip stored in their Header.Tag, or an empty one. Cells update
        /// mouseCell. An Icon cell also gets the floating icon button, and any other cell shows its
        /// own Tag as the tooltip when it has one.
        /// </summary>
        private void SetGridInCellBehaviour(UIElement e) {
            if (e.GetType() == typeof(HeaderUIElement)) {
                // Find out which header were we over
                UltraGridColumn column = e.GetContext(typeof(UltraGridColumn)) as UltraGridColumn;
                if (column != null) {
                    if (ultraGrid1.Rows.Band.Columns[column.Index].Header.Tag != null) {
                        SetTooltip(ultraGrid1, ultraGrid1.Rows.Band.Columns[column.Index].Header.Tag.ToString());
                    }
                    else {
                        SetTooltip(ultraGrid1, "");
                    }
                }
            }
            else if (e.GetType() == typeof(CellUIElement)) {
                // Find out which cell were we over
                UltraGridColumn column = e.GetContext(typeof(UltraGridColumn)) as UltraGridColumn;
                UltraGridRow row = e.GetContext(typeof(UltraGridRow)) as UltraGridRow;
                UltraGridCell cell = e.GetContext(typeof(UltraGridCell)) as UltraGridCell;
                if (column != null && row != null) {
                    // The icon button is offered only outside editing and outside a chain setup.
                    // It starts with the cell's current image.
                    if (column.Key == "Icon") {
                        if (!IsInEditMode && !IsChainSetup)
                        {
                            if (cell.GetType() != typeof (DBNull))
                            {
                                FloatingButton.Appearance.Image = cell.Appearance.Image;
                            }
                            else
                            {
                                FloatingButton.Appearance.Image = null;
                            }
                            SetTooltip(FloatingButton, localString.LString(ResIds.IDS_SETUP_TOOLTIP_ICON_PROMPT));
                            ShowButtonInCell(e);
                        }
                    }
                    else {
                        if (cell.Tag != null) {
                            this.SetTooltip(this.ultraGrid1, (string)cell.Tag);
                        }
                    }
                    // Recorded even when the cell has no tooltip. The click handlers need it to
                    // know which cell was clicked.
                    mouseCell = cell;
                }
            }
        }

        /// <summary>
        /// Places FloatingButton over the right edge of the given cell and remembers the cell in
        /// its Tag. Any other element type is ignored.
        /// </summary>
        private void ShowButtonInCell(UIElement e) {
            if (e.GetType() == typeof(CellUIElement)) {
                CellUIElement ce = (CellUIElement)e;
                int rowIndex = ce.Cell.Row.Index;
                int columnIndex = ce.Cell.Column.Index;
                Rectangle outerRectangle = ce.Rect; // outer
                Rectangle innerRectangle = ce.RectInsideBorders; // inner
                Rectangle buttonRectangle = FloatingButton.Bounds; // floating button
                // The button stays at its own width, sits flush with the cell's right edge and
                // takes the inner height, centred vertically. For example, an outer rectangle at
                // top 40, height 20, right 126 with an inner height 18 and a 26-wide button gives
                // left 100, top 41, height 18.
                int l = outerRectangle.Right - buttonRectangle.Width;
                int w = buttonRectangle.Width;
                int h = innerRectangle.Height;
                int t = outerRectangle.Top + (outerRectangle.Height - h) / 2;
                FloatingButton.SetBounds(l, t, w, h, BoundsSpecified.All);

                // X holds the row index and Y the column index; FloatingButton_Click finds the
                // library row of grid row X.
                Point point = new Point(rowIndex, columnIndex);
                FloatingButton.Tag = point;
                // The button takes the active-row back colour on the active row and the
                // active-cell colour elsewhere, to blend with the cell it covers.
                if (ultraGrid1.ActiveRow != null && rowIndex == ultraGrid1.ActiveRow.Index) {
                    FloatingButton.Appearance.BackColor = ultraGrid1.DisplayLayout.Override.ActiveRowAppearance.BackColor;
                }
                else {
                    FloatingButton.Appearance.BackColor = ultraGrid1.DisplayLayout.Override.ActiveCellAppearance.BackColor;
                }
                FloatingButton.Show();
            }
        }

        /// <summary>
        /// Leaving an Icon cell hides the button, and leaving any cell clears mouseCell. The grid
        /// tooltip is cleared on every leave, including leaves from headers.
        /// </summary>
        private void ultraGrid1_MouseLeaveElement(object sender, UIElementEventArgs e) {
            if (e != null && e.Element != null && e.Element.GetType() == typeof(CellUIElement)) { // make sure we are leaving the cell in which the mouse is hovering
                UltraGridColumn column = e.Element.GetContext(typeof(UltraGridColumn)) as UltraGridColumn;
                UltraGridRow row = e.Element.GetContext(typeof(UltraGridRow)) as UltraGridRow;
                if (column != null && row != null) {
                    if (column.Key == "Icon") {
                        FloatingButton.Hide();
                    }
                }
                // Cleared so that a click outside any cell does not toggle the cell left last.
                mouseCell = null;
            }
            this.SetTooltip(ultraGrid1, "");
        }

        /// <summary>
        /// Return ends any edit and moves down one cell, and is marked handled so the grid does not
        /// act on it again. Ctrl+A outside editing selects every cell.
        /// </summary>
        private void ultraGrid1_KeyDown(object sender, KeyEventArgs e) {
            // Get access to the ActiveCell from UltraGrid Ultras
            UltraGridCell cell = ultraGrid1.ActiveCell;
            bool isInEditMode = false;
            if (cell != null) {
                isInEditMode = cell.IsInEditMode;
            }

            if (e.KeyCode == Keys.Return) {
                if (isInEditMode) {
                    ultraGrid1.PerformAction(UltraGridAction.ExitEditMode);
                }
                ultraGrid1.PerformAction(UltraGridAction.BelowCell);
                e.Handled = true;
            }
            else if (e.KeyCode == Keys.A && !isInEditMode && e.Control) {
                SelectAllCells(ultraGrid1);
            }
        }

        /// <summary>
        /// Clears the cell, row and column selections and then selects every cell of every row.
        /// Because SelectedRows then covers all rows, Remove applies to all of them.
        /// </summary>
        private void SelectAllCells(UltraGrid grid) {
            grid.Selected.Cells.Clear();
            grid.Selected.Rows.Clear();
            grid.Selected.Columns.Clear();
            foreach (UltraGridRow row in grid.Rows) {
                if (row != null) {
                    foreach (UltraGridCell cell in row.Cells) {
                        if (cell != null) {
                            grid.Selected.Cells.Add(cell);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Typing on a Name or Description cell that is not being edited starts an edit. The space
        /// bar toggles an Include or ReadOnly cell.
        /// </summary>
        private void ultraGrid1_KeyPress(object sender, KeyPressEventArgs e) { // avoid changing value outside EditMode.
            if (ultraGrid1.ActiveCell != null) {
                // Some keys set ExitEditMode or EnterEditMode themselves
                if (!ultraGrid1.ActiveCell.IsInEditMode &&
                    (ultraGrid1.ActiveCell.Column.Key == "Name" ||
                     ultraGrid1.ActiveCell.Column.Key == "Description")) {
                    if (!IsChainSetup) { // chained displays are disabled for editing
                        string keyText = "";
                        bool keyMeaningful = false;
                        // Backspace starts an edit with empty text. A letter or digit starts one
                        // holding just that character. Other keys are ignored here.
                        if ((Keys)e.KeyChar == Keys.Back) {
                            keyMeaningful = true;
                        }
                        else if (Char.IsLetterOrDigit(e.KeyChar)) {
                            keyText = e.KeyChar.ToString();
                            keyMeaningful = true;
                        }
                        // The typed key replaces the current selection in the editor, and the
                        // caret is placed just after it, with nothing selected.
                        if (keyMeaningful) {
                            // enter editing mode
                            ultraGrid1.PerformAction(UltraGridAction.EnterEditMode);
                            // need to replace all text with new key which added in editing mode
                            ultraGrid1.ActiveCell.SelText = keyText; // ultraGrid1.ActiveCell.SelText -> get selected text
                            ultraGrid1.ActiveCell.SelStart = keyText.Length;
                            ultraGrid1.ActiveCell.SelLength = 0; // remain cursor at the end
                        }
                    }
                }
                // Switch the boolean value on press of space bar
                if (ultraGrid1.ActiveCell.Column.Key == "ReadOnly" || ultraGrid1.ActiveCell.Column.Key == "Include") {
                    // Space toggles Include for any library, but ReadOnly only for Local libraries
                    // outside chain setup and with the AddModifyDeleteCompounds permission. The new
                    // value is written to the data table directly.
                    if (e.KeyChar == ' ') {
                        UltraGridCell cell = ultraGrid1.ActiveCell;
                        if (cell != null) {
                            UltraGridRow row = cell.Row;
                            // The flag is flipped in the library table itself. RowChanged then
                            // reports the settings change; no host sync event is sent for this
                            // keyboard toggle.
                            DataRow dataRow = GetRowFromIndex(cell.Row.Index);
                            if (cell.Column.Key == "Include") {
                                dataRow["Include"] = !((bool)dataRow["Include"]);
                            }
                            else {
                                if ((LibraryType)row.Cells["LibraryType"].Value == LibraryType.Local && !IsChainSetup && PECommandEnabler.CanRunWithPermission(Permissions.AddModifyDeleteCompounds)) {
                                    dataRow["ReadOnly"] = !((bool)dataRow["ReadOnly"]);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Opens Name and Description cells for editing on double click, since a single click only
        /// selects a cell. Other columns and chain setups are left alone.
        /// </summary>
        private void ultraGrid1_DoubleClickCell(object sender, DoubleClickCellEventArgs e) {
            try 
            {
                if ((e.Cell.Column.Key == "Name" ||
                    e.Cell.Column.Key == "Description") && !(IsChainSetup))
                {
                        ultraGrid1.PerformAction(UltraGridAction.EnterEditMode);
                }
            }
            catch (Exception) 
            { 
                // ignore it
            }
        }

        /// <summary>
        /// Maps a grid row index to its library DataRow through the hidden ID column. This keeps
        /// the mapping correct when the grid is sorted differently from the table. An index outside
        /// the grid returns null.
        /// </summary>
        private DataRow GetRowFromIndex(int index)
        {
            DataRow row = null;
            if (index >= 0 && index < ultraGrid1.Rows.Count)
            {
                string refID = ultraGrid1.Rows[index].Cells["ID"].Value.ToString();
                DataTable table = ((DataView)ultraGrid1.DataSource).Table;
                // Rows.Find searches by primary key, so the library table must have ID as its
                // primary key or this call throws.
                row = table.Rows.Find(refID);
            }
            return row;
        }

        /// <summary>
        /// A single left click on the recorded mouse cell toggles Include for any library. It
        /// toggles ReadOnly only for Local libraries outside a chain setup. The row is snapshotted
        /// first and audited after, so each toggle writes one audit entry.
        /// </summary>
        private void ultraGrid1_MouseClick(object sender, MouseEventArgs e) {    // complies to "OnMouseClick" from base class
            if (e.Button == MouseButtons.Left && e.Clicks == 1 && mouseCell != null) {
                SaveOldRowValue();
                DataRow row = GetRowFromIndex(mouseCell.Row.Index);
                IMSSynch synchParent = searchProcessPlugin.HostApplication as IMSSynch;
                if (mouseCell.Column.Key == "ReadOnly" && (LibraryType)row["LibraryType"] == LibraryType.Local && !IsChainSetup) {
                    if (PECommandEnabler.CanRunWithPermission(Permissions.AddModifyDeleteCompounds)) {
                        // Without the compounds permission the flag is left unchanged. The indexer
                        // attribute below is still set from the current value, and the host is
                        // still told.
                        row["ReadOnly"] = !((bool)row["ReadOnly"]);
                    }

                    // Set the library indexer file's attribute to match the read-only flag
                    string partialPath = (string)row["Name"];
                    string path = SearchLibraryUtils.GetLibRootedPath((string)row["Path"]);
                    try 
                    {
                        // The indexer file in the library folder carries the read-only state on
                        // disk. AddFolderLibrary reads that same attribute back when the folder is
                        // added again.
                        FileInfo fi = new FileInfo(path + Path.DirectorySeparatorChar + SupportMethods.LibraryIndexerName);
                        if ((bool)row["ReadOnly"])
                            fi.Attributes = FileAttributes.ReadOnly;
                        else if (!((bool)(row["ReadOnly"])))
                            fi.Attributes = FileAttributes.Normal;
                    }
                    catch (Exception )
                    {
                        // Ignore it.
                    }
                    

                    // Forward the event to the Library Manager
                    if (synchParent != null) {
                        SynchEventArgs parameters = new SynchEventArgs("ChangeLibraryReadOnly", row);
                        synchParent.FireSynch(this, parameters);
                    }
                }
                // Reverse the boolean value on single click of the grid cell
                if (mouseCell.Column.Key == "Include") {
                    // Include is flipped for every library type and is reported to the host only
                    // outside a chain setup.
                    row["Include"] = !((bool)row["Include"]);

                    // Forward the event to the Library Manager
                    if (synchParent != null && (!IsChainSetup)) {
                        SynchEventArgs parameters = new SynchEventArgs("ChangeLibraryInclude", row);
                        synchParent.FireSynch(this, parameters);
                    }
                }
                // When the click hit neither toggle column, the summaries match and nothing is
                // audited.
                AuditUpdatedRowValue();
            }
        }

        /// <summary>
        /// A double left click on a ReadOnly or Include cell flips it and tells the host. ReadOnly
        /// again needs the compounds permission, a Local library and no chain setup. No audit entry
        /// is written here.
        /// </summary>
        private void ultraGrid1_MouseDoubleClick(object sender, MouseEventArgs e) {
            if (e.Button == MouseButtons.Left && e.Clicks == 2 && mouseCell != null) {
                DataRow row = GetRowFromIndex(mouseCell.Row.Index);
                IMSSynch synchParent = searchProcessPlugin.HostApplication as IMSSynch;
                if (mouseCell.Column.Key == "ReadOnly" && (!IsChainSetup)) {
                    // Toggle only if a local library can have its read-only-ness toggled.
                    if (PECommandEnabler.CanRunWithPermission(Permissions.AddModifyDeleteCompounds) && (LibraryType)row["LibraryType"] == LibraryType.Local) {
                        row["ReadOnly"] = !((bool)row["ReadOnly"]);

                        // Forward the event to the Library Manager
                        if (synchParent != null) {
                            SynchEventArgs parameters = new SynchEventArgs("ChangeLibraryReadOnly", row);
                            synchParent.FireSynch(this, parameters);
                        }
                    }
                }
                // Reverse the boolean value on double click of the grid cell
                if (mouseCell.Column.Key == "Include") {
                    row["Include"] = !((bool)row["Include"]);

                    // Forward the event to the Library Manager
                    if (synchParent != null && (!IsChainSetup)) {
                        SynchEventArgs parameters = new SynchEventArgs("ChangeLibraryInclude", row);
                        synchParent.FireSynch(this, parameters);
                    }
                }
            }
        }

        /// <summary>
        /// Snapshots the row as editing begins, so AuditUpdatedRowValue can log the edit once it
        /// ends.
        /// </summary>
        private void ultraGrid1_AfterEnterEditMode(object sender, System.EventArgs e) {
            SaveOldRowValue();
        }

        /// <summary>
        /// On a right click, the context menu is offered only for a non-empty Path cell that lies
        /// inside the global libraries folder. For example, with a global folder of D:\Libs, the
        /// path D:\Libs\Mine qualifies but D:\Libs itself does not.
        /// </summary>
        private void ultraGrid1_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                UltraGrid grid = (UltraGrid)sender;

                // The element last entered by the mouse is the one under the pointer, which is how
                // the clicked cell is found.
                UIElement element = grid.DisplayLayout.UIElement.LastElementEntered;
                UltraGridCell cell = element.GetContext(typeof(UltraGridCell)) as UltraGridCell;

                if ((cell != null) && (cell.Column.Key == "Path"))
                {
                    string path = cell.Text;
                    if (!String.IsNullOrEmpty(cell.Text))
                    {
                        string globalLibrariesFolder = SearchLibraryUtils.GlobalLibrariesFolder;
                        if (!String.IsNullOrEmpty(globalLibrariesFolder) && path != globalLibrariesFolder && path.StartsWith(globalLibrariesFolder))
                        {
                            contextMenuCell = cell;
                            libraryContextMenu.Show(grid, new Point(e.X, e.Y));
                        }
                        else
                        {
                            contextMenuCell = null;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Makes the remembered Path cell relative to the global libraries folder. For example,
        /// D:\Libs\Mine becomes Mine when the global folder is D:\Libs.
        /// </summary>
        private void libraryContextMenu_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            if (e.ClickedItem == makeRelPathMenuItem && contextMenuCell != null)
            {
                string globalLibrariesFolder = SearchLibraryUtils.GlobalLibrariesFolder;
                // The separator is appended here so the relative name does not start with one.
                globalLibrariesFolder = globalLibrariesFolder + Path.DirectorySeparatorChar;
                if (!String.IsNullOrEmpty(globalLibrariesFolder) && contextMenuCell.Text != globalLibrariesFolder && contextMenuCell.Text.StartsWith(globalLibrariesFolder))
                {
                    SaveOldRowValue();
                    // Replace removes every occurrence of the folder prefix, not only the leading
                    // one.
                    string relName = contextMenuCell.Text.Replace(globalLibrariesFolder, string.Empty);
                    contextMenuCell.Value = relName;
                    AuditUpdatedRowValue();
                }
            }
        }

        /// <summary>
        /// Refuses to leave edit mode when a Name was changed to blank text. A name left unchanged,
        /// or an edit the user cancelled, passes through.
        /// </summary>
        private void ultraGrid1_BeforeExitEditMode(object sender, Infragistics.Win.UltraWinGrid.BeforeExitEditModeEventArgs e)
        {
            if (e.CancellingEditOperation)
                return;
            UltraGridCell cell = ultraGrid1.ActiveCell;
            if (cell != null && cell.Column.Key == "Name" &&
                cell.Text != cell.Value.ToString() && String.IsNullOrEmpty(cell.Text.Trim()))
            {
                MessageBox.Show(this, localString.LString(ResIds.IDS_ERR_EMPTY_LIBRARY_NAME),
                                localString.LString(ResIds.IDS_PROCESS_DISPLAYNAME),
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Stop);
                e.Cancel = true;
            }
        }

        /// <summary>
        /// True only for a Name cell whose trimmed text is non-empty and not already in the Name
        /// column. The lookup covers every row, the edited row included.
        /// </summary>
        private bool IsLibraryNameValid(UltraGridCell cell)
        {
            bool result = false;
            if (cell != null && cell.Column.Key == "Name")
            {
                string name = cell.Text.Trim();
                result = !String.IsNullOrEmpty(name) && !ExistsInTable("Name", name); 
            }
            return result;
        }

        /// <summary>
        /// Checks a Path cell against its row's library type. Local paths must be valid folder
        /// names and other types valid file paths. A blank path, an unreadable type or the Invalid
        /// type fails.
        /// </summary>
        private bool IsReferencePathValid(UltraGridCell cell)
        {
            bool result = false;
            if (cell != null && cell.Column.Key == "Path")
            {
                string path = cell.Text.Trim();
                result = !string.IsNullOrEmpty(path) ;
                if (result)
                {
                    LibraryType libraryType = GetReferenceTypeFromGridCell(cell);
                    switch(libraryType)
                    { 
                        case LibraryType.Local :
                            result = FileMgr.IsFolderNameValid(path);
                            break;
                        case LibraryType.Invalid :
                            result = false;
                            break;
                        default :
                            result = FileMgr.IsFilePathValid(path);
                            break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Parses the text of the row's LibraryType cell as an enum name. Text that is missing or
        /// unknown yields Invalid instead of throwing.
        /// </summary>
        private LibraryType GetReferenceTypeFromGridCell(UltraGridCell cell)
        {
            LibraryType result = LibraryType.Invalid;
            if(cell != null)
            {
                try
                {
                    result = (LibraryType)Enum.Parse(typeof(LibraryType), cell.Row.Cells["LibraryType"].Text);
                }
                catch (Exception)
                {
                }
            }
            return result;
        }

        /// <summary>
        /// Completes the audit started by ultraGrid1_AfterEnterEditMode. Only an edit that changed
        /// the row is logged.
        /// </summary>
        private void ultraGrid1_AfterExitEditMode(object sender, EventArgs e) {
            AuditUpdatedRowValue();
        }

        /// <summary>
        /// A committed Name or Description edit is forwarded to the host under its own event ID.
        /// Other columns, and chain setups, send nothing.
        /// </summary>
        private void ultraGrid1_AfterCellUpdate(object sender, CellEventArgs e) {
            if (!IsChainSetup)
            {
                UltraGridCell cell = e.Cell;
                DataRow row = GetRowFromIndex(cell.Row.Index);
                SynchEventArgs parameters = new SynchEventArgs();
                parameters.Data = row;

                // Inform any other plugins
                IMSSynch synchParent = searchProcessPlugin.HostApplication as IMSSynch;
                switch (cell.Column.Key) {
                    case "Name":
                        parameters.EventID = "ChangeLibraryName";
                        synchParent.FireSynch(this, parameters);
                        break;
                    case "Description":
                        parameters.EventID = "ChangeLibraryDescription";
                        synchParent.FireSynch(this, parameters);
                        break;
                }
            }
        }

        /// <summary>
        /// Activates the library manager plugin through its fixed ID, then the child plugin whose
        /// ID matches the active row. Nothing happens when no row is active or the manager plugin
        /// is not found.
        /// </summary>
        private void DetailsButton_Click(object sender, System.EventArgs e) {
            UltraGridRow row = ultraGrid1.ActiveRow;
            if (row != null) {
                // Find the search library manager plugin
                IMSPlugin plugin = searchProcessPlugin.HostApplication.FindPlugin("F38AAB66-8F1D-46e3-8A15-BD5EF4ADC832");
                if (plugin != null) {
                    // Make it active
                    searchProcessPlugin.HostApplication.SetSecondaryActivePlugin("F38AAB66-8F1D-46e3-8A15-BD5EF4ADC832");
                    string id = row.Cells["ID"].Text;
                    if (id != null) {
                        // Find the corresponding child plugin of the given id
                        searchProcessPlugin.HostApplication.SetSecondaryActivePlugin(id);
                    }
                }
            }
        }

        private void ultraButtonClear_Click(object sender, System.EventArgs e) {
            string delLibraryName = "";
            string qualifier = "\\";
            // Clear all libraries
            for (int i = tableLibraries.Rows.Count - 1; i >= 0; i--) {
                DataRow row = tableLibraries.Rows[i];
                // Rows already marked deleted are skipped, because their values can no longer be
                // read.
                if (row.RowState == DataRowState.Deleted) continue;
                // Names are joined with a leading backslash in reverse table order. For example,
                // rows A and B give \B\A for the audit.
                delLibraryName += qualifier + row["Name"];
                // Inform the library manager
                IMSSynch synchParent = searchProcessPlugin.HostApplication as IMSSynch;
                if (synchParent != null && (!IsChainSetup)) {
                    SynchEventArgs parameters = new SynchEventArgs("SearchSetupBeforeRemoveLibrary", row);
                    synchParent.FireSynch(this, parameters);
                }
            }
            // The rows are not deleted here. The handler only collects names and raises the
            // before-remove event for each row. The audit entry is written even in a chain setup,
            // where no event is sent.
            PEAudit.AuditClearLibraries(delLibraryName);
            EnableButtons();
        }

        /// <summary>
        /// Raises the before-remove event for each selected library, walking from the highest index
        /// down, and collects their names. As with Clear, no row is deleted here.
        /// </summary>
        private void ultraButtonRemove_Click(object sender, System.EventArgs e) {
            List<int> rows = SelectedRows;
            int length = rows.Count;
            string delLibraryName = "";
            string qualifier = "\\";
            // Remove the selected libraries
            for (int i = length - 1; i >= 0; i--) {
                // SelectedRows is sorted ascending, so for selected rows 1 and 3 the names are
                // collected as \row3\row1.
                int rowIndex = rows[i];
                DataRow row = GetRowFromIndex(rowIndex);
                delLibraryName += qualifier + row["Name"];

                // Inform the library manager
                IMSSynch synchParent = searchProcessPlugin.HostApplication as IMSSynch;
                if (synchParent != null && (!IsChainSetup)) {
                    SynchEventArgs parameters = new SynchEventArgs("SearchSetupBeforeRemoveLibrary", row);
                    synchParent.FireSynch(this, parameters);
                }
            }
            EnableButtons();
        }

        /// <summary>
        /// Dispatches on the tool keys that SetupAddButton created.
        /// </summary>
        private void ultraToolbarsManager1_ToolClick(object sender, ToolClickEventArgs e) {
            switch (e.Tool.Key) {
                case "LibraryFolder":
                    AddFolderLibrary();
                    break;
                case "LibraryFile":
                    AddFileLibrary();
                    break;
            }
        }

        /// <summary>
        /// The parameter is updated at once. Under enhanced security, reporting the change is
        /// handed to the delay helper, whose handler stops it and then fires.
        /// </summary>
        private void DisplayHitsSpinner_ValueChanged(object sender, System.EventArgs e) {
            transformParameters["DisplayHits"] = (int)DisplayHitsSpinner.Value;
            if (PECommandEnabler.IsEnhancedSecurity)
            {
                DisplayHitsSpinnerDelayAudit.Start();
            }
            else
            {
                FireProcessSettingsChanged();
            }
        }

        /// <summary>
        /// Runs when the deferred audit for the hits spinner comes due. It stops the helper first
        /// so it fires once, then reports and audits the change.
        /// </summary>
        private void DelayAuditWorkForDisplayHitsSpinner(object sender, EventArgs e)
        {
            DisplayHitsSpinnerDelayAudit.Stop();
            FireProcessSettingsChanged();
        }

        /// <summary>
        /// Same pattern as the hits spinner, for the range start.
        /// </summary>
        private void StartNum_ValueChanged(object sender, System.EventArgs e) {
            transformParameters["RangeStart"] = (double)StartNum.Value;
            if (PECommandEnabler.IsEnhancedSecurity)
            {
                StartNumDelayAudit.Start();
            }
            else
            {
                FireProcessSettingsChanged();
            }
        }

        /// <summary>
        /// Deferred reporting for the range start: stop the helper, then report and audit.
        /// </summary>
        private void DelayAuditWorkForStartNum(object sender, EventArgs e)
        {
            StartNumDelayAudit.Stop();
            FireProcessSettingsChanged();
        }

        /// <summary>
        /// Same pattern as the hits spinner, for the range end.
        /// </summary>
        private void EndNum_ValueChanged(object sender, System.EventArgs e) {
            transformParameters["RangeEnd"] = (double)EndNum.Value;
            if (PECommandEnabler.IsEnhancedSecurity)
            {
                EndNumDelayAudit.Start();
            }
            else
            {
                FireProcessSettingsChanged();
            }
        }

        /// <summary>
        /// Deferred reporting for the range end: stop the helper, then report and audit.
        /// </summary>
        private void DelayAuditWorkForEndNum(object sender, EventArgs e)
        {
            EndNumDelayAudit.Stop();
            FireProcessSettingsChanged();
        }

        /// <summary>
        /// Switching the radio pair runs both CheckedChanged handlers. Each one writes the same
        /// UseOverlap value and sets the same enables, so their combined result does not depend on
        /// which runs first.
        /// </summary>
        private void OverlapBut_CheckedChanged(object sender, System.EventArgs e) {
            transformParameters["UseOverlap"] = OverlapBut.Checked;
            StartNum.Enabled = !(bool) transformParameters["UseOverlap"];
            EndNum.Enabled = !(bool) transformParameters["UseOverlap"];
            StartLabel.Enabled = !(bool)transformParameters["UseOverlap"];
            EndLabel.Enabled = !(bool)transformParameters["UseOverlap"];
            FireProcessSettingsChanged();
        }

        /// <summary>
        /// Mirror of OverlapBut_CheckedChanged, deriving UseOverlap from the other button.
        /// </summary>
        private void StartEndBut_CheckedChanged(object sender, System.EventArgs e) {
            transformParameters["UseOverlap"] = !StartEndBut.Checked;
            StartNum.Enabled = !(bool) transformParameters["UseOverlap"];
            EndNum.Enabled = !(bool) transformParameters["UseOverlap"];
            StartLabel.Enabled = !(bool)transformParameters["UseOverlap"];
            EndLabel.Enabled = !(bool)transformParameters["UseOverlap"];
            FireProcessSettingsChanged();
        }

        /// <summary>
        /// Host events: after a library is removed elsewhere, the buttons are recomputed; the host
        /// can also ask this display to run its add-folder or add-file dialog.
        /// </summary>
        public void SynchEventHandler(Object sender, SynchEventArgs e) {
            string id = e.EventID;
            switch (id) {
                case "LibrariesAfterRemoveLibrary":
                    EnableButtons();
                    break;
                case "AddLibraryFolder":
                    AddFolderLibrary();
                    break;
                case "AddLibraryFile":
                    AddFileLibrary();
                    break;
            }
        }

        /// <summary>
        /// Runs the folder browser from the last folder used and adds the chosen folder. The audit
        /// entry is written only when the row count grew, so a refused duplicate is not audited.
        /// </summary>
        private void AddFolderLibrary() 
        {
            Cursor currCursor = this.Cursor;
            Cursor.Current = Cursors.WaitCursor;
            try {
                // The storage's current directory seeds the first browse. After that the last
                // chosen folder is used.
                if (defaultSearchSetupDirectory.Length == 0) {
                    defaultSearchSetupDirectory = storage.CurrentDirectory;
                }
                string folderPath = "";
                DialogResult res = storage.BrowseForDirectory(defaultSearchSetupDirectory, 
                                                      localString.LString(ResIds.IDS_SETUP_OPEN_FOLDER_DESCRIPTION),
                                                      false, ref folderPath);
                if (res == DialogResult.OK) 
                {
                    defaultSearchSetupDirectory = folderPath;
                    int count = tableLibraries.Rows.Count;
                    AddFolderLibrary(folderPath);
                    if (tableLibraries.Rows.Count > count)
                        PEAudit.AuditAddLibrary(folderPath);
                }
                EnableButtons();
            } catch (Exception) { }
            Cursor.Current = currCursor;
        }

        /// <summary>
        /// Lets the user pick several library files and adds each through AddFileLibrary, auditing
        /// only the files whose row was added.
        /// </summary>
        private void AddFileLibrary() 
        {
            Cursor currCursor = this.Cursor;
            Cursor.Current = Cursors.WaitCursor;
            try {
                if (defaultSearchSetupDirectory.Length == 0) {
                    defaultSearchSetupDirectory = storage.CurrentDirectory;
                }
                List<string> filePaths = new List<string>();
                openFileDialog1.FileName = "";
                openFileDialog1.Title = localString.LString(ResIds.IDS_ADD_LIBRARY_FILE_DIALOG_CAPTION);
                openFileDialog1.Filter = localString.LString(ResIds.IDS_SETUP_OPEN_FILE_FILTER); 
                // Each chosen file is added and audited on its own; a refused file is not audited.
                openFileDialog1.Multiselect = true;
                DialogResult result = openFileDialog1.ShowDialog();
                if (result == DialogResult.OK) 
                {
                    foreach (string file in openFileDialog1.FileNames) {
                        int count = tableLibraries.Rows.Count;
                        AddFileLibrary(file);
                        if (tableLibraries.Rows.Count > count)
                            PEAudit.AuditAddLibrary(file);
                    }
                    if (filePaths.Count > 0) {
                        defaultSearchSetupDirectory = Path.GetDirectoryName(filePaths[0]);
                    }
                }
                EnableButtons();
            } 
            catch (Exception) 
            { // dismissing the dialog may raise an exception; ignore it
            }
            Cursor.Current = currCursor;
        }

        //--call Help
        public void DisplayHelp() {
            // Falls back to the process help topic when no tab is selected or its Tag is not
            // usable.
            ValueType HelpID = HelpIDs.SearchProcessView;

            try 
            {
                if (this.ultraTabControl1.SelectedTab != null)
                {
                    HelpID = (ValueType)this.ultraTabControl1.SelectedTab.Tag;
                }

                AppHelp.ShowTopic(HelpID);
            }
            catch (Exception)
            {
            }

        }

        /// <summary>
        /// Builds a one-line description of the parameters: range or overlap, hits shown, blank
        /// regions, and the included libraries. The parts are joined by the culture's list
        /// separator plus a space. Any exception returns an empty string, since the result is
        /// assigned only at the end.
        /// </summary>
        public virtual string ParametersSummary 
        {
            get 
            {
                string result = "";
                try
                {
                    // For example, a culture whose list separator is a comma joins the parts with
                    // ", ".
                    string listSeparator = Thread.CurrentThread.CurrentCulture.TextInfo.ListSeparator + " ";
                    StringBuilder builder = new StringBuilder();
                    builder.Append(localString.LString(ResIds.IDS_SETUP_SEARCH_RANGE_SUMMARY));
                    if ((bool)transformParameters["UseOverlap"]) 
                    {
                        builder.Append(localString.LString(ResIds.IDS_SETUP_SEARCH_RANGE_FULL_SUMMARY));
                        builder.Append(listSeparator);
                    } 
                    else 
                    {
                        // The range values are converted to strings through the parameter's own
                        // conversion, not formatted here.
                        string start = (string)transformParameters["RangeStart"];
                        string end = (string)transformParameters["RangeEnd"];
                        builder.Append(start);
                        builder.Append(localString.LString(ResIds.IDS_SETUP_SEARCH_RANGE_START_END_SEP_SUMMARY));
                        builder.Append(end);
                        builder.Append(listSeparator);
                    }
                    builder.Append(localString.LString(ResIds.IDS_SETUP_SEARCH_HITS_SUMMARY));
                    string displayHits = (string)transformParameters["DisplayHits"];
                    builder.Append(displayHits);
                    builder.Append(listSeparator);
                    builder.Append(localString.LString(ResIds.IDS_BLANK_REGIONS_RANGE_PREFIX));
                    ArrayList blankRegions = (ArrayList)transformParameters["BlankRegions"];
                    string NONE = localString.LString(ResIds.IDS_BLANK_REGIONS_NONE);
                    // A missing list and an empty list both produce the localized none text.
                    if (blankRegions == null)
                    {
                        builder.Append(NONE);
                    }
                    else if (blankRegions.Count == 0)
                    {
                        builder.Append(NONE);
                    }
                    else
                    {
                        for (int i = 0; i < blankRegions.Count; i++)
                        {
                            BlankRegion br = (BlankRegion)blankRegions[i];
                            builder.Append(br.ParameterSummary);
                            if (i < blankRegions.Count - 1)
                            {
                                builder.Append(listSeparator);
                            }
                        }
                    }
                    builder.Append(listSeparator);
                    builder.Append(localString.LString(ResIds.IDS_SETUP_SEARCH_REFERENCES_SUMMARY));
                    string references = ReferencesSummary;
                    builder.Append(references);
                    // An exception in any part discards the whole summary, not just that part.
                    result = builder.ToString();
                }
                catch (Exception)
                {
                    // Ignore it.
                }
                return result;
            }
        }

        /// <summary>
        /// Outside a chain setup, only the audit runs. Inside one, the transform UI also receives
        /// the current parameters and their summary.
        /// </summary>
        private void FireProcessSettingsChanged()
        {
            if (IsChainSetup)
            {
                ProcessSettingsChangedEventArgs eventArgs = new ProcessSettingsChangedEventArgs();
                eventArgs.Parameters = transformParameters;
                eventArgs.ParametersSummary = this.ParametersSummary;
                transformUI.FireProcessSettingsChanged(this, eventArgs);
            }
            AuditChange();
        }

        /// <summary>
        /// Subscribed to the library table's RowChanged in SetupGrid, so every add, edit or toggle
        /// of a library row reports a settings change.
        /// </summary>
        public void TableRowChangedEventHandler(Object sender, DataRowChangeEventArgs e)
        {
                FireProcessSettingsChanged();
        }
        

        #endregion

        /// <summary>
        /// The whole display switches between its standalone and chain behaviour on this one test.
        /// </summary>
        private bool IsChainSetup {
            get {
                // If the transform UI is set, we are part of a chain setup
                return (transformUI != null);
            }
        }

        /// <summary>
        /// Lists the names of the libraries with Include set, joined by the culture's list
        /// separator, in the order Select returns them. When no library is included, the localized
        /// none text is used. An exception leaves whatever was built so far.
        /// </summary>
        private string ReferencesSummary
        {
            get {
                StringBuilder builder = new StringBuilder();
                try
                {
                    string listSeparator = Thread.CurrentThread.CurrentCulture.TextInfo.ListSeparator + " ";
                    // String.Format writes the bool as True, so the filter reads Include = 'True'.
                    string expr = String.Format("{0} = '{1}'", "Include", true);
                    DataRow[] rows = tableLibraries.Select(expr);
                    if (rows.Length == 0)
                    {
                        builder.Append(localString.LString(ResIds.IDS_SETUP_SEARCH_REFERENCES_NONE_SUMMARY));
                    }
                    else
                    {
                        for (int i = 0; i < rows.Length; i++)
                        {
                            string s = rows[i]["Name"].ToString();
                            builder.Append(s);
                            if (i < rows.Length - 1)
                            {
                                builder.Append(listSeparator);
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    // Ignore it.
                }
                return builder.ToString();
            }
        }

        /// <summary>
        /// Reloads the controls and the blank-region table from the current parameters. Any error
        /// is swallowed.
        /// </summary>
        public void RefreshGUI() {
            try {
                SetupParameterControls();
                SetupBlankRegionsGrid();
            } catch (Exception) {
                // Ignore it.
            }
        }
        /// <summary>
        /// Both permission events lead here, so any permission change reapplies the read-only state
        /// of the whole display.
        /// </summary>
        private void PermissionsChanged_EventHandler(object sender, EventArgs e)
        {
            SetReadOnlyByPermission();
        }

        /// <summary>
        /// Summarises the active library row. Nothing is recorded when no row is active.
        /// </summary>
        private void SaveOldRowValue()
        {
            UltraGridRow row = ultraGrid1.ActiveRow;
            if (null != row)
                oldRowSummaryString = GetRowSummary(row);
        }

        /// <summary>
        /// Writes an update audit only when the active row's summary differs from the one saved
        /// before the edit. If the active row changed in between, the two summaries come from
        /// different rows.
        /// </summary>
        private void AuditUpdatedRowValue()
        {
            UltraGridRow row = ultraGrid1.ActiveRow;
            if (null != row)
            {
                string rowSummaryString = GetRowSummary(row);
                if (rowSummaryString != oldRowSummaryString)
                    PEAudit.AuditUpdateLibrary(oldRowSummaryString, rowSummaryString);
            }
        }

        /// <summary>
        /// Builds one key-value pair per audited column. Each key is the column's header caption,
        /// so it follows localization, and each value comes from the data row. Separators are
        /// trimmed at the end.
        /// </summary>
        private string GetRowSummary(UltraGridRow row)
        {
            StringBuilder builder = new StringBuilder();
            // When the row cannot be found in the table, the first Append throws and an empty
            // summary is returned.
            DataRow dataRow = GetRowFromIndex(row.Index);
            try
            {
                builder.Append(string.Format(PEAudit.KeyValuePairFormat, row.Cells["IconPath"].Column.Header.Caption, dataRow["IconPath"]));
                builder.Append(string.Format(PEAudit.KeyValuePairFormat, row.Cells["Name"].Column.Header.Caption, dataRow["Name"]));
                builder.Append(string.Format(PEAudit.KeyValuePairFormat, row.Cells["Description"].Column.Header.Caption, dataRow["Description"]));
                builder.Append(string.Format(PEAudit.KeyValuePairFormat, row.Cells["ReadOnly"].Column.Header.Caption, dataRow["ReadOnly"]));
                builder.Append(string.Format(PEAudit.KeyValuePairFormat, row.Cells["Include"].Column.Header.Caption, dataRow["Include"]));
                builder.Append(string.Format(PEAudit.KeyValuePairFormat, row.Cells["Path"].Column.Header.Caption, dataRow["Path"]));
            }
            catch (Exception) { }
            return PEAudit.trim(builder.ToString(), PEAudit.NameSeperator);
        }

        /// <summary>
        /// Audits at most one kind of change per call, checked in this order: hits, range values,
        /// overlap switch, blank regions. For example, if hits and range change before a single
        /// call, only hits is logged. The cache is then refreshed, so the range change is not
        /// reported later.
        /// </summary>
        private void AuditChange()
        {
            // Each check compares the Value of a current parameter with the Value of its cached
            // copy.
            if (transformParameters["DisplayHits"].Value != cachedTransformParameters["DisplayHits"].Value)
            {
                PEAudit.AuditSearchParameters(AuditType.UpdateSearchParameterMaximumComparisonDisplayedField,
                                cachedTransformParameters["DisplayHits"].Value, transformParameters["DisplayHits"].Value);
            }
            else if (transformParameters["RangeStart"].Value != cachedTransformParameters["RangeStart"].Value ||
                     transformParameters["RangeEnd"].Value != cachedTransformParameters["RangeEnd"].Value)
            {
                string oldValue = StartEndBut.Text + PEAudit.NameSeperator +
                    string.Format(PEAudit.KeyValuePairFormat, StartLabel.Text, cachedTransformParameters["RangeStart"].Value) +
                    string.Format(PEAudit.KeyValuePairFormat, EndLabel.Text, cachedTransformParameters["RangeEnd"].Value);
                string newValue = StartEndBut.Text + PEAudit.NameSeperator +
                    string.Format(PEAudit.KeyValuePairFormat, StartLabel.Text, transformParameters["RangeStart"].Value) +
                    string.Format(PEAudit.KeyValuePairFormat, EndLabel.Text, transformParameters["RangeEnd"].Value);
                PEAudit.AuditSearchParameters(AuditType.UpdateSearchParameterRangeField, PEAudit.trim(oldValue, PEAudit.NameSeperator), PEAudit.trim(newValue, PEAudit.NameSeperator));
            }
            else if (transformParameters["UseOverlap"].Value != cachedTransformParameters["UseOverlap"].Value)
            {
                if((bool)transformParameters["UseOverlap"])
                {
                    string oldValue = StartEndBut.Text + PEAudit.NameSeperator +
                        string.Format(PEAudit.KeyValuePairFormat, StartLabel.Text, cachedTransformParameters["RangeStart"].Value) +
                        string.Format(PEAudit.KeyValuePairFormat, EndLabel.Text, cachedTransformParameters["RangeEnd"].Value);
                    PEAudit.AuditSearchParameters(AuditType.UpdateSearchParameterRangeField, PEAudit.trim(oldValue, PEAudit.NameSeperator), OverlapBut.Text);
                }
                else
                {
                    string newValue = StartEndBut.Text + PEAudit.NameSeperator +
                        string.Format(PEAudit.KeyValuePairFormat, StartLabel.Text, transformParameters["RangeStart"].Value) +
                        string.Format(PEAudit.KeyValuePairFormat, EndLabel.Text, transformParameters["RangeEnd"].Value);
                    PEAudit.AuditSearchParameters(AuditType.UpdateSearchParameterRangeField, OverlapBut.Text, PEAudit.trim(newValue, PEAudit.NameSeperator));
                }
            }
            else if (transformParameters["BlankRegions"].Value != cachedTransformParameters["BlankRegions"].Value)
            {
                ArrayList newBlanks = (ArrayList)transformParameters["BlankRegions"];
                ArrayList oldBlanks = (ArrayList)cachedTransformParameters["BlankRegions"];
                string oldValue = string.Empty, newValue = string.Empty;
                for (int i = 0; i < oldBlanks.Count; i++)
                    oldValue += ((BlankRegion)oldBlanks[i]).ParameterSummary + PEAudit.NameSeperator;
                for (int i = 0; i < newBlanks.Count; i++)
                    newValue += ((BlankRegion)newBlanks[i]).ParameterSummary + PEAudit.NameSeperator;
                PEAudit.AuditSearchParameters(AuditType.UpdateSearchParameterBlankRegionsField,
                    PEAudit.trim(oldValue, PEAudit.NameSeperator),
                    PEAudit.trim(newValue, PEAudit.NameSeperator));
            }
            // Refreshed even when nothing was logged, so the next call compares against the
            // current state.
            CopyParameters(transformParameters);
        }

        /// <summary>
        /// Rebuilds the cache from source one name and value at a time, reusing the same object
        /// after the first call.
        /// </summary>
        private void CopyParameters(TransformParameters source)
        {
            if (cachedTransformParameters == null)
            {
                cachedTransformParameters = new TransformParameters();
            }
            else
            {
                cachedTransformParameters.Clear();
            }
            for (int i = 0; i < source.Count; i++)
            {
                cachedTransformParameters.Add(source[i].Name, source[i].Value);
            }
        }

        /// <summary>
        /// Enables the controls of both tabs only with the library-management permission. Name,
        /// Description and ReadOnly are editable only with the compounds permission as well.
        /// </summary>
        private void SetReadOnlyByPermission()
        {
            this.SuspendLayout();
            bool canManageLibrary = PECommandEnabler.CanRunWithPermission(Permissions.ManageSpectralLibraries);
            bool canAddModifyDeleteCompounds = PECommandEnabler.CanRunWithPermission(Permissions.AddModifyDeleteCompounds);
            // Without the library-management permission, every tab's controls are disabled and the
            // column activation below is skipped.
            for (int i = 0; i < ultraTabControl1.Tabs.Count; i++)
                SupportMethods.EnableTabControls(ultraTabControl1.Tabs[i], canManageLibrary);
            if(canManageLibrary)
            {
                if (ultraGrid1.DisplayLayout != null)
                {
                    if (!canAddModifyDeleteCompounds)
                    {
                        ultraGrid1.DisplayLayout.Bands[0].Columns["Name"].CellActivation = Activation.NoEdit;
                        ultraGrid1.DisplayLayout.Bands[0].Columns["Description"].CellActivation = Activation.NoEdit;
                        ultraGrid1.DisplayLayout.Bands[0].Columns["ReadOnly"].CellActivation = Activation.NoEdit;
                    }
                    else
                    {
                        ultraGrid1.DisplayLayout.Bands[0].Columns["Name"].CellActivation = Activation.AllowEdit;
                        ultraGrid1.DisplayLayout.Bands[0].Columns["Description"].CellActivation = Activation.AllowEdit;
                        ultraGrid1.DisplayLayout.Bands[0].Columns["ReadOnly"].CellActivation = Activation.AllowEdit;
                    }
                }
                // Pushes the current parameters back into the controls after their enabled state
                // has changed.
                SetupParameterControls();
            }

            this.ResumeLayout();
        }

        /// <summary>
        /// After a blank-region edit, the table is copied into the BlankRegions parameter before
        /// the change is reported, so the audit sees the new list.
        /// </summary>
        private void ultraGrid2_AfterExitEditMode(object sender, EventArgs e)
        {
            SetupBlankRegionsParameter();
            FireProcessSettingsChanged();
        }

        /// <summary>
        /// Accepts a blank-region edit only if it parses as a double in the current culture. The
        /// value is then stored at two decimals, so 2855.5 becomes 2855.50. Empty or non-numeric
        /// text cancels the exit and keeps the cell in edit mode.
        /// </summary>
        private void ultraGrid2_BeforeExitEditMode(object sender, BeforeExitEditModeEventArgs e)
        {
            UltraGridCell cell = ultraGrid2.ActiveCell;
            if(cell != null)
            {
                string text = cell.Text;
                double result;
                if(double.TryParse(text, out result))
                {
                    text = string.Format("{0:F2}", result);
                    cell.Value = text;
                    return;
                }
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Return commits any edit and moves down a row, or moves to the next row when no cell is
        /// active. Ctrl+A selects every cell. Delete outside editing removes the selected regions
        /// through the Remove button handler.
        /// </summary>
        private void ultraGrid2_KeyDown(object sender, KeyEventArgs e)
        {
            // Get access to the ActiveCell from UltraGrid Ultras
            UltraGridCell cell = ultraGrid2.ActiveCell;
            bool isInEditMode = false;
            if (cell != null)
            {
                isInEditMode = cell.IsInEditMode;
            }

            switch(e.KeyCode)
            {
                case Keys.Return:
                    if (isInEditMode)
                    {
                        this.ultraGrid2.PerformAction(UltraGridAction.ExitEditMode);
                        // Re-activates the edited row before moving, so the move starts from the
                        // cell just committed.
                        this.ultraGrid2.ActiveRow = cell.Row;
                        this.ultraGrid2.PerformAction(UltraGridAction.BelowCell);
                    } else
                    {
                        if (cell != null)
                        {
                            this.ultraGrid2.PerformAction(UltraGridAction.BelowCell);
                        } else
                        {
                            if (this.ultraGrid2.ActiveRow != null)
                                this.ultraGrid2.PerformAction(UltraGridAction.NextRow);                            
                        }
                    }
                    e.Handled = true;
                    break;
                case Keys.A:
                    if (!isInEditMode && e.Control)
                    {
                        this.SelectAllCells(ultraGrid2);
                        e.Handled = true;
                    }
                    break;
                case Keys.Delete:
                    if (!isInEditMode)
                    {
                        this.RemoveBlankRegionBut_Click(null, null);
                        e.Handled = true;
                    }        
                    break;
            }
        }

        /// <summary>
        /// Appends a region with the default start and end, activates the new last row, copies the
        /// table into the parameter and reports the change.
        /// </summary>
        private void AddBlankRegionBut_Click(object sender, EventArgs e)
        {
            try
            {
                DataRow row = tbBlankRegions.NewRow();
                row["Start"] = this.defaultRegionStart;
                row["End"] = this.defaultRegionEnd;
                tbBlankRegions.Rows.Add(row);
                // Rows.Count - 1 is the row just added, because the grid is bound to the table
                // that received it.
                this.ultraGrid2.ActiveRow = this.ultraGrid2.Rows[this.ultraGrid2.Rows.Count-1];
                SetupBlankRegionsParameter();
                FireProcessSettingsChanged();
                this.EnableBlankRegionButtons();
            } catch(Exception )
            { //ignore all errors
            }
        }

        /// <summary>
        /// Removes every selected row, the rows of any selected cells, and the active row, with no
        /// confirmation prompt. Afterwards the row at the first collected row's old index is
        /// activated, or the last row when that index is now past the end.
        /// </summary>
        private void RemoveBlankRegionBut_Click(object sender, EventArgs e)
        {
            try
            {
                //useful UltraGridRow collections
                List<UltraGridRow> ugRows = new List<UltraGridRow>();
                int selectedRows = this.ultraGrid2.Selected.Rows.Count;
                for(int i = 0; i < selectedRows; i++)
                {
                    ugRows.Add(this.ultraGrid2.Selected.Rows[i]);
                }
                int selectedCells = this.ultraGrid2.Selected.Cells.Count;
                for(int i = 0; i < selectedCells; i++)
                {
                    UltraGridRow r = this.ultraGrid2.Selected.Cells[i].Row;
                    if(!ugRows.Contains(r))
                    {
                        ugRows.Add(r);
                    }
                }
                // The active row is always included, so Remove deletes it even when nothing is
                // selected.
                UltraGridRow activeRow = this.ultraGrid2.ActiveRow;
                if ((activeRow != null) && !ugRows.Contains(activeRow))
                {
                    ugRows.Add(activeRow);
                }

                //find the index of the first row and select it afterwards
                int firstIndex = -1;
                // Deletes in reverse order of collection and keeps the index of the first
                // collected row, read just before that row is deleted.
                for (int i = ugRows.Count-1; i >= 0; i--)
                {
                    if(i == 0)
                    {
                        firstIndex = ugRows[i].Index;
                    }
                    ugRows[i].Delete(false);
                }
                SetupBlankRegionsParameter();
                FireProcessSettingsChanged();
                // For example, with three rows, removing only the last (index 2) leaves two rows.
                // Index 2 is then past the end, so it moves back to 1 and that row is activated.
                if(firstIndex == this.ultraGrid2.Rows.Count)
                {
                    firstIndex--;
                }
                if(firstIndex > -1 && firstIndex < this.ultraGrid2.Rows.Count)
                {
                    this.ultraGrid2.ActiveRow = this.ultraGrid2.Rows[firstIndex];
                }
                this.EnableBlankRegionButtons();
            } catch(Exception)
            { //ignore all errors
            }
         }

        /// <summary>
        /// Opens a blank-region cell for editing on double click, since single clicks only select.
        /// </summary>
        private void ultraGrid2_DoubleClickCell(object sender, DoubleClickCellEventArgs e)
        {
            this.ultraGrid2.PerformAction (UltraGridAction.EnterEditMode);  
        }

        /// <summary>
        /// Looks for the first row whose Start and End equal the defaults, both rounded to two
        /// decimals as the grid stores them. For example, a default of 2230 is compared as 2230.00.
        /// Cell text that does not parse throws out of the loop.
        /// </summary>
        private bool HasDefaultRow(ref UltraGridRow ugRow)
        {
            bool found = false;
            ugRow = null;
            for(int i = 0; i < this.ultraGrid2.Rows.Count && found == false; i++)
            {
                UltraGridRow r = this.ultraGrid2.Rows[i];
                double start = double.Parse(r.Cells["Start"].Text);
                double end = double.Parse(r.Cells["End"].Text);
                double def_start = double.Parse(string.Format("{0:F2}", this.defaultRegionStart));
                double def_end = double.Parse(string.Format("{0:F2}", this.defaultRegionEnd));
                if((start == def_start) && (end == def_end)) 
                {
                    found = true;
                    ugRow = r;
                }
            }
            return found;
        }

        /// <summary>
        /// Hands the element to SetGrid2InCellBehaviour, which shows header tooltips for this grid.
        /// </summary>
        private void ultraGrid2_MouseEnterElement(object sender, UIElementEventArgs e)
        {
            SetGrid2InCellBehaviour(e.Element);
        }

        /// <summary>
        /// Clears the tooltip only when leaving a header, since cell tooltips are not used on this
        /// grid.
        /// </summary>
        private void ultraGrid2_MouseLeaveElement(object sender, UIElementEventArgs e) {
            if (e.Element.GetType() == typeof(HeaderUIElement)) {
                SetTooltip(ultraGrid2, "");
            }
        }

        /// <summary>
        /// Shows the tooltip stored in the hovered header's Tag, or clears it when the header has
        /// none. Cells are ignored.
        /// </summary>
        private void SetGrid2InCellBehaviour(UIElement e) {
            if (e.GetType() == typeof(HeaderUIElement)) {
                // Find out which header were we over
                UltraGridColumn column = e.GetContext(typeof(UltraGridColumn)) as UltraGridColumn;
                if (column != null) {
                    if (ultraGrid2.Rows.Band.Columns[column.Index].Header.Tag != null) {
                        SetTooltip(ultraGrid2, ultraGrid2.Rows.Band.Columns[column.Index].Header.Tag.ToString());
                    }
                    else {
                        SetTooltip(ultraGrid2, "");
                    }
                }
            }
        }

        /// <summary>
        /// Remove needs at least one row and some active or selected cell or row. Add is always
        /// enabled outside a search.
        /// </summary>
        private void EnableBlankRegionButtons() 
        {
            bool rowSelected = ((this.ultraGrid2.Rows.Count > 0) &&
                (this.ultraGrid2.ActiveCell != null ||
                this.ultraGrid2.ActiveRow != null ||
                this.ultraGrid2.Selected.Rows.Count > 0 ||
                this.ultraGrid2.Selected.Cells.Count > 0));
            RemoveBlankRegionBut.Enabled = rowSelected;
        }

        /// <summary>
        /// validate the name and path columns of the libraries grid to make sure the setup display can be closed
        /// </summary>
        internal bool CanClose
        {
            // True unless a library cell is being edited with invalid content: a blank Name, or a
            // Path that fails IsReferencePathValid. Other edited columns always pass.
            get
            {
                bool result = true;
                if ((this.ultraGrid1.CurrentState & UltraGridState.InEditMode) != 0) 
                {
                    UltraGridCell cell = this.ultraGrid1.ActiveCell;
                    if(cell != null)
                    {
                        if (cell.Column.Key == "Name")
                        {
                            result = !String.IsNullOrEmpty(cell.Text.Trim());
                        }
                        else if (cell.Column.Key == "Path")
                        {
                            result = IsReferencePathValid(this.ultraGrid1.ActiveCell);
                        }
                        if (!result)
                        {
                            // Leaving edit mode runs the BeforeExitEditMode check, so a blank Name
                            // shows its message there and the edit is kept open.
                            ultraGrid1.PerformAction(UltraGridAction.ExitEditMode);
                        }
                    }
                }
                return result;
            }
        }
        #region Data Fields, Properties and Methods to Showcase Delay Audit
        /// <summary>
        /// Deferred reporting helpers for the range start, range end and hits editors. They exist
        /// only under enhanced security and are created by InitialInstancesOfDelayAudit.
        /// </summary>
        private DelayAuditWork StartNumDelayAudit;
        private DelayAuditWork EndNumDelayAudit;
        private DelayAuditWork DisplayHitsSpinnerDelayAudit;
        #endregion

        /// <summary>
        /// Starting column widths applied by SetupGridDefaults. Saved widths from LoadLayout
        /// replace all of them except Icon, whose 26 pixels match the floating button.
        /// </summary>
        private static int DefaultIconWidth = 26;
        private static int DefaultNameWidth = 160;
        private static int DefaultDescriptionWidth = 160;
        private static int DefaultPathWidth = 160;
        private static int DefaultReadOnlyWidth = 100;
        private static int DefaultIncludeWidth = 100;
    }
}
