/*
 * Sets up a peak-region search for one source spectrum. The user marks x ranges on the upper graph
 * and loads known component spectra, which the lower graph shows. Each range is then flagged as
 * included or excluded, depending on whether its source peaks match component peaks. Peaks of the
 * source and of each component come from FindPeaksFWHH and are stored as rows in
 * sourceRegionsTable and componentsRegionsTable, which IsComponentPeakRegion compares by x
 * position and half-height width. Range markers on axGsgraph321 and rows of regionsTable are kept
 * in step both ways, with handleRangeMarkerChangedEvent cleared whenever code moves a marker so
 * the change does not echo back. Regions run from a higher Start down to a lower End in x, and
 * Load binds the grids to tables that only Initialize creates.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win.UltraWinToolbars;
using Infragistics.Win.UltraWinToolTip;
using PEDATASERVERLib;
using static peftmathu.NativeMethods;

using Dralaren.GarmeNex.MSInterfaces;
using System.Runtime.InteropServices;
using Dralaren.GarmeNex.Support;

namespace Dralaren.GarmeNex.MSSearchProcess
{
  public partial class PESearchPeaksSetupDisplay : System.Windows.Forms.UserControl
  {
    /// <summary>
    /// Backing field for HelpId; the constructor fills it with this control's help identifier.
    /// </summary>
    protected System.ValueType m_HelpId;
    /// <summary>
    /// Splitter position saved by ShowOverlaid before it collapses the lower panel, and restored by
    /// ShowSplit only when it is above zero, so the designer distance stays in use until overlaid
    /// mode has been shown once.
    /// </summary>
    private int splitterDistance;

    /// <summary>
    /// Graph that opened this setup: its toolbar manager and extra-data Tag are used by the search
    /// button, and its host is used by FindPeaks to reach data storage.
    /// </summary>
    private IMSGraph parentGraph;
    /// <summary>
    /// Must be an IMSPlugin for Initialize to build the tables, and a PEProcessPluginSearchPeaks
    /// for LString to resolve any text.
    /// </summary>
    private IMSProcess parentProcess;
    private ProcessingDisplayDisplayMode displayMode;
    /// <summary>
    /// Search process found by plugin id in Initialize; CanRun and the tool key used by the search
    /// button both come from it.
    /// </summary>
    private IMSProcess searchProcess;
    /// <summary>
    /// Spectra to be searched, held as the caller's list; EnableSearchButton allows a search only
    /// when it holds exactly one entry.
    /// </summary>
    private List<NamedIDSet2C1I> sourceGraphSpectra;
    /// <summary>
    /// Component spectra added by the user, unique by dataSetId; indices into this list key the
    /// match dictionaries in IsComponentPeakRegion.
    /// </summary>
    private List<NamedIDSet2C1I> componentGraphSpectra;
    /// <summary>
    /// Largest x distance between a source peak and a component peak that still counts as a match,
    /// and the margin added around a region when picking peaks; replaced from the app settings in
    /// the constructor.
    /// </summary>
    private double peakToleranceX = 5.0;
    /// <summary>
    /// Allowed half-height width difference as a fraction of the component peak width; 0.25 with a
    /// component width of 8 accepts source widths from 6 to 10.
    /// </summary>
    private double peakToleranceHalfHeightWidth = 0.25;
    /// <summary>
    /// Multiplier on a peak's half-height width that sets how far its search region reaches on each
    /// side of the peak x in SetupPeaks.
    /// </summary>
    private double peakRegionFactor = 1.5;
    /// <summary>
    /// Rows shown in ultraGrid2, one per entry of componentGraphSpectra, holding its display name
    /// and description.
    /// </summary>
    private DataTable componentsTable;
    /// <summary>
    /// Rows shown in ultraGrid1, one per range marker on axGsgraph321; the ID column holds the
    /// marker index, so IDs are kept contiguous from 1 when rows are removed.
    /// </summary>
    private DataTable regionsTable;
    /// <summary>
    /// Peaks found in the source spectra, one row per peak with its base-to-base range and its
    /// clipped search region.
    /// </summary>
    private DataTable sourceRegionsTable;
    /// <summary>
    /// Peaks found in each component spectrum, with the same columns as sourceRegionsTable; the ID
    /// column holds the component's display name.
    /// </summary>
    private DataTable componentsRegionsTable;
    /// <summary>
    /// Marker and row colour for regions that will be searched; excludeRegionColor marks regions
    /// matched to component peaks and all merged component regions on the lower graph.
    /// </summary>
    private System.Drawing.Color includeRegionColor = System.Drawing.Color.DarkGreen;
    private System.Drawing.Color excludeRegionColor = System.Drawing.Color.DarkRed;
    /// <summary>
    /// Localized text written into the Region column of rows whose Include the user set by hand.
    /// </summary>
    private string overrideLabel = string.Empty;
    /// <summary>
    /// When false, axGsgraph321_RangeMarkerChanged ignores marker events; each method that moves or
    /// recolours markers saves it, clears it and puts the saved value back, so its own changes do
    /// not come back as grid edits.
    /// </summary>
    private bool handleRangeMarkerChangedEvent = true;
    /// <summary>
    /// When false, ultraGrid1_AfterSelectChange does nothing; UpdateGridRegionMarker clears it
    /// while selecting the row that matches a marker, so the selection does not select the marker
    /// again.
    /// </summary>
    private bool handleGrid1SelectChangedEvent = true;
    /// <summary>
    /// Data storage plugin used to open component files and to keep the SearchPeakLayout table of
    /// grid column widths.
    /// </summary>
    private IMSDataStorage storage;
    private IMSTransformUI transformUI;

    /// <summary>
    /// Builds the designer controls, then reads the three tolerance settings from the application
    /// configuration. AppSettingsReader.GetValue throws when a key is missing, so the field
    /// initializer values never act as a fallback and construction fails without all three keys.
    /// </summary>
    public PESearchPeaksSetupDisplay()
    {
      InitializeComponent();
      HelpId = HelpIDs.PESearchPeaksSetupDisplay;
      componentGraphSpectra = new List<NamedIDSet2C1I>();
      AppSettingsReader reader = new AppSettingsReader();
      peakToleranceX = (double)reader.GetValue("PeakMatchToleranceX", typeof(double));
      peakToleranceHalfHeightWidth = (double)reader.GetValue("PeakWidthToleranceX", typeof(double));
      peakRegionFactor = (double)reader.GetValue("PeakRegionFactorX", typeof(double));
    }

    public System.ValueType HelpId
    {
      get 
      { 
        return m_HelpId; 
      }
      set 
      { 
        m_HelpId = value; 
      }
    }

    /// <summary>
    /// Stores the host references and, when the parent process is a plugin, finds the search and
    /// storage plugins, creates the tables, registers the layout table and finds the source peaks.
    /// When the parent process is not an IMSPlugin, only the references are stored and the tables
    /// stay null.
    /// </summary>
    public void Initialize(IMSTransformUI transformUI, IMSGraph parentGraph, IMSProcess parentProcess, List<NamedIDSet2C1I> sourceGraphSpectra)
    {
      this.transformUI = transformUI;
      this.parentGraph = parentGraph;
      this.parentProcess = parentProcess;
      this.sourceGraphSpectra = sourceGraphSpectra;

      IMSPlugin plugin = parentProcess as IMSPlugin;
      if (plugin != null)
      {
        // Store user override label.
        overrideLabel = LString(ResIds.IDS_USER_OVERRIDE);

        // Get useful plugin/process interfaces.
        searchProcess = plugin.HostApplication.FindPlugin("59e77e3e-f9e9-11da-99d7-00142250015e") as IMSProcess;
        storage = plugin.HostApplication.FindPlugin("59e77e29-f9e9-11da-99d7-00142250015e") as IMSDataStorage;

        // Setup the tables for regions and components.
        ConfigureDataTables();

        // ConfigureLayout runs before the grids are bound in Load, so InitializeRegionsGrid and
        // InitializeComponentsGrid can already read stored widths from SearchPeakLayout.
        ConfigureLayout();

        // Needs sourceRegionsTable from ConfigureDataTables above; the peaks found here are what
        // IsComponentPeakRegion compares against for every region added later.
        InitializeSourcePeakTable();
      }
    }

    /// <summary>
    /// Sets the icon, caption and tooltip of one of the two view buttons on the first toolbar. The
    /// first image from the icon file becomes the small appearance and the second the large one;
    /// caption and tooltip are replaced only when the localized text is not empty, so the designer
    /// text is kept otherwise.
    /// </summary>
    private void InitializeStateButton(string toolID, ValueType residCaption, ValueType residTooltip, string iconName)
    {
      StateButtonTool tool = (StateButtonTool)ultraToolbarsManager1.Toolbars[0].Tools[toolID];

      Image[] images = Dralaren.GarmeNex.Support.Load.ImagesFromIconFile(iconName);
      if (images != null)
      {
        if (images[0] != null)
        {
          Infragistics.Win.Appearance appearance = new Infragistics.Win.Appearance();
          appearance.Image = images[0];
          tool.SharedProps.AppearancesSmall.Appearance = appearance;
        }
        if (images[1] != null)
        {
          Infragistics.Win.Appearance appearance = new Infragistics.Win.Appearance();
          appearance.Image = images[1];
          tool.SharedProps.AppearancesLarge.Appearance = appearance;
        }
      }

      string caption = LString(residCaption);
      if (caption != string.Empty)
      {
        tool.SharedProps.Caption = caption;
      }

      string tooltip = LString(residTooltip);
      if (tooltip != string.Empty)
      {
        tool.SharedProps.ToolTipText = tooltip;
      }
    }

    /// <summary>
    /// Creates the four tables once each; a table that already exists is left as it is, so a second
    /// call keeps its rows.
    /// </summary>
    private void ConfigureDataTables()
    {
      try
      {
        if (regionsTable == null)
        {
          regionsTable = new DataTable("SearchPeakRegions");
          DataColumn idCol = new DataColumn("ID", typeof(int));
          regionsTable.Columns.Add(idCol);
          regionsTable.Columns.Add(new DataColumn("Start", typeof(double)));
          regionsTable.Columns.Add(new DataColumn("End", typeof(double)));
          regionsTable.Columns.Add(new DataColumn("Include", typeof(bool)));
          regionsTable.Columns.Add(new DataColumn("Region", typeof(string)));
          regionsTable.Columns.Add(new DataColumn("Color", typeof(System.Drawing.Color)));
          regionsTable.Columns.Add(new DataColumn("OverrideComponentUpdate", typeof(bool)));
          // The primary key on ID lets UpdateGridRegionMarker find a region row with Rows.Find by
          // marker index.
          regionsTable.PrimaryKey = new DataColumn[] { idCol };
        }

        if (componentsTable == null)
        {
          componentsTable = new DataTable("SearchPeakComponents");
          componentsTable.Columns.Add(new DataColumn("Name", typeof(string)));
          componentsTable.Columns.Add(new DataColumn("Description", typeof(string)));
        }

        // Component and source peak tables share one schema, so SetupPeaks can fill either and
        // IsComponentPeakRegion can filter both on PeakX.
        if (componentsRegionsTable == null)
        {
          componentsRegionsTable = new DataTable("ComponentPeakTable");
          componentsRegionsTable.Columns.Add(new DataColumn("ID", typeof(string)));
          componentsRegionsTable.Columns.Add(new DataColumn("PeakX", typeof(double)));
          componentsRegionsTable.Columns.Add(new DataColumn("PeakY", typeof(double)));
          componentsRegionsTable.Columns.Add(new DataColumn("Start", typeof(double)));
          componentsRegionsTable.Columns.Add(new DataColumn("End", typeof(double)));
          componentsRegionsTable.Columns.Add(new DataColumn("Label", typeof(string)));
          componentsRegionsTable.Columns.Add(new DataColumn("HalfHeightPeakWidth", typeof(double)));
          componentsRegionsTable.Columns.Add(new DataColumn("regionStart", typeof(double)));
          componentsRegionsTable.Columns.Add(new DataColumn("regionEnd", typeof(double)));
        }

        if (sourceRegionsTable == null)
        {
          sourceRegionsTable = new DataTable("SourcePeakTable");
          sourceRegionsTable.Columns.Add(new DataColumn("ID", typeof(string)));
          sourceRegionsTable.Columns.Add(new DataColumn("PeakX", typeof(double)));
          sourceRegionsTable.Columns.Add(new DataColumn("PeakY", typeof(double)));
          sourceRegionsTable.Columns.Add(new DataColumn("Start", typeof(double)));
          sourceRegionsTable.Columns.Add(new DataColumn("End", typeof(double)));
          sourceRegionsTable.Columns.Add(new DataColumn("Label", typeof(string)));
          sourceRegionsTable.Columns.Add(new DataColumn("HalfHeightPeakWidth", typeof(double)));
          sourceRegionsTable.Columns.Add(new DataColumn("regionStart", typeof(double)));
          sourceRegionsTable.Columns.Add(new DataColumn("regionEnd", typeof(double)));
        }
      }
      catch (Exception)
      {
        // On failure the regions, components and component peak tables are set back to null;
        // sourceRegionsTable is not reset here.
        regionsTable = null;
        componentsTable = null;
        componentsRegionsTable = null;
      }
    }

    /// <summary>
    /// Runs peak finding on every source spectrum and adds its peaks to sourceRegionsTable, asking
    /// for at most 100 peaks per spectrum. A spectrum whose FindPeaks call does not return 0 adds
    /// no rows, and any exception ends the loop with the rows added so far.
    /// </summary>
    private void InitializeSourcePeakTable()
    {
      try
      {
        int nSpectra = sourceGraphSpectra.Count;
        for (int i = 0; i < nSpectra; i++)
        {
          NamedIDSet2C1I namedIDset = sourceGraphSpectra[i];

          double[] peaks = null;
          double[] bases = null;
          double[] peakWidths = null;
          int nPeaksFound = 0;
          int nBasesFound = 0;
          int nMaxPeaks = 100;
          // SetupPeaks keys the rows by display name and skips a name that already has rows, so
          // running this again adds nothing for spectra already processed.
          if (FindPeaks(namedIDset.Dataset, nMaxPeaks, ref nPeaksFound, out peaks, ref nBasesFound, out bases, out peakWidths) == 0)
            SetupPeaks(namedIDset.DisplayName, namedIDset.Dataset, nPeaksFound, peaks, nBasesFound, bases, peakWidths, sourceRegionsTable);
        }
      }
      catch (Exception)
      {}
    }

    #region Form Control Event Handlers...

    /// <summary>
    /// Starts the search: builds RegionSearchParameters from regionsTable, finds the tool whose key
    /// is the search process id in the parent graph's toolbar manager, and, when the search process
    /// reports it can run, attaches the parameters to the parent graph and executes that tool click
    /// through the host. Nothing happens when the parent graph has no extra data, and any exception
    /// is swallowed.
    /// </summary>
    private void searchButton_Click(object sender, EventArgs e)
    {
      try
      {
        IMSExtraData extraData = parentGraph as IMSExtraData;
        if (extraData != null)
        {
          RegionSearchParameters searchParams = new RegionSearchParameters();
          // Parameters are built from the whole regionsTable, including rows whose Include is
          // false.
          searchParams.Initialize(regionsTable);

          IMSPlugin searchPlugin = parentProcess as IMSPlugin;
          IMSPlugin plugin = parentGraph as IMSPlugin;

          UltraToolbarsManager manager = (UltraToolbarsManager)parentGraph.ToolbarsManager;
          string processID = searchProcess.ProcessID;
          // Throws when the manager has no tool with this key, which the catch below turns into a
          // silent no-op.
          ToolBase toolBase = manager.Tools[processID];
          ToolClickEventArgs toolClickEventArgs = new ToolClickEventArgs(toolBase, null);

          if (CanRun)
          {
            // The Tag is assigned before the tool click is executed, so the parameters are already
            // on the parent graph when the search process is dispatched.
            extraData.Tag = searchParams;
            transformUI.CloseTransformUI(DisplayButton.dbOK, false);
            IMSPlugin parentPlugin = plugin.HostApplication.ActivePlugin;
            searchPlugin.HostApplication.ExecuteToolClick(parentPlugin, manager, toolClickEventArgs);
          }
        }
      }
      catch (System.Exception)
      {}
    }

    private void cancelButton_Click(object sender, EventArgs e)
    {
      if (transformUI != null)
        transformUI.CloseTransformUI(DisplayButton.dbCancel, false);
    }

    /// <summary>
    /// Both tools belong to the ProcessView option set, which the designer creates with AllowAllUp
    /// false, so one of them stays checked; the view switches only when the clicked tool ends up
    /// checked.
    /// </summary>
    private void ultraToolbarsManager1_ToolClick(object sender, ToolClickEventArgs e)
    {
      switch (e.Tool.Key)
      {
        case "Split":
          if (((StateButtonTool)e.Tool).Checked == true)
            ShowSplit();
          break;
        case "Overlaid":
          if (((StateButtonTool)e.Tool).Checked == true)
            ShowOverlaid();
          break;
      }
    }

    /// <summary>
    /// Localizes buttons and group boxes, configures both graphs, puts the curves on them, binds
    /// the grids and adds one default region marker. It relies on Initialize having already created
    /// the tables and filled sourceGraphSpectra.
    /// </summary>
    private void PESearchPeaksSetupDisplay_Load(object sender, EventArgs e)
    {
      InitializeStateButton("Split", ResIds.IDS_SPLIT_BUTTON, ResIds.IDS_SPLIT_BUTTON_TOOLTIP, @"overlay_split.ico");
      InitializeStateButton("Overlaid", ResIds.IDS_OVERLAID_BUTTON, ResIds.IDS_OVERLAID_BUTTON_TOOLTIP, @"overlay.ico");

      searchButton.Text = LString(ResIds.IDS_SEARCH_BUTTON);
      string tooltip = LString(ResIds.IDS_SEARCH_BUTTON_TOOLTIP);
      if (tooltip != string.Empty)
        ultraToolTipManager1.GetUltraToolTip(searchButton).ToolTipText = tooltip;
      cancelButton.Text = LString(ResIds.IDS_CANCEL_BUTTON);
      tooltip = LString(ResIds.IDS_CANCEL_BUTTON_TOOLTIP);
      if (tooltip != string.Empty)
        ultraToolTipManager1.GetUltraToolTip(cancelButton).ToolTipText = tooltip;
      addRegionButton.Text = LString(ResIds.IDS_ADD_REGION_BUTTON);
      tooltip = LString(ResIds.IDS_ADD_REGION_BUTTON_TOOLTIP);
      if (tooltip != string.Empty)
        ultraToolTipManager1.GetUltraToolTip(addRegionButton).ToolTipText = tooltip;
      removeRegionButton.Text = LString(ResIds.IDS_REMOVE_REGION_BUTTON);
      tooltip = LString(ResIds.IDS_REMOVE_BUTTON_TOOLTIP);
      if (tooltip != string.Empty)
        ultraToolTipManager1.GetUltraToolTip(removeRegionButton).ToolTipText = tooltip;
      addComponentButton.Text = LString(ResIds.IDS_ADD_COMPONENT_BUTTON);
      tooltip = LString(ResIds.IDS_ADD_COMPONENT_BUTTON_TOOLTIP);
      if (tooltip != string.Empty)
        ultraToolTipManager1.GetUltraToolTip(addComponentButton).ToolTipText = tooltip;
      ultraGroupBox1.Text = LString(ResIds.IDS_SEARCH_REGIONS_GROUP);
      ultraGroupBox2.Text = LString(ResIds.IDS_SEARCH_COMPONENTS_GROUP);

      // Enable the new graph features, hide the legends and the graph toolbar.
      axGsgraph321.UseNewFeatures = true;
      // Readout lines and the graph toolbar are turned off here; UpdateGraphs below sets the
      // readout line count again to the number of curves.
      axGsgraph321.NumberOfReadoutLines = 0;
      axGsgraph321.ToolBarPosition = 0;

      axGsgraph322.UseNewFeatures = true;
      axGsgraph322.NumberOfReadoutLines = 0;
      axGsgraph322.ToolBarPosition = 0;
      axGsgraph322.InteractionFlags |= 256;

      // Curves must be on axGsgraph321 before SetupDefaultPeakRangeMarkers, which does nothing
      // when the graph has no curves and sizes its marker from the first curve. The grids are
      // bound before that marker is added, so the row created for it from the marker event shows
      // up and can be selected.
      UpdateGraphs();

      // Setup regions table.
      ultraGrid1.DataSource = regionsTable;

      // Setup components table.
      ultraGrid2.DataSource = componentsTable;

      // Setup the default range marker.
      SetupDefaultPeakRangeMarkers();

      // Enable/disable bottom panel.
      EnableRegionsButtons();
      EnableComponentsButtons();
      EnableSearchButton();
    }

    /// <summary>
    /// Lets the user pick component spectrum files through data storage and adds each one not
    /// already listed. Each new component gets a grid row, a curve on the component graph and its
    /// peaks in componentsRegionsTable. Afterwards the last component row is selected, the merged
    /// exclusion regions are redrawn and every region's include state is recomputed against the new
    /// component set.
    /// </summary>
    private void addComponentButton_Click(object sender, EventArgs e)
    {
      try
      {
        if (storage != null)
        {
          // Get a list of component spectra.
          string fileSelectorCaption = LString(ResIds.IDS_ADD_COMPONENT_FILE_SELECTOR_CAPTION);
          List<NamedIDSet2C1I> componentSpectra = new List<NamedIDSet2C1I>();
          if (storage.OpenSPFiles(storage.CurrentDirectory, fileSelectorCaption, false, false, componentSpectra) == DialogResult.OK)
          {
            foreach (NamedIDSet2C1I namedIDset in componentSpectra)
            {
              // Check that spectrum is in list of component spectra.
              bool bFound = false;
              // A component counts as already present when a listed one has the same dataSetId;
              // because the list grows inside the loop, a spectrum chosen twice in one dialog is
              // also added once.
              for (int i = 0; i < componentGraphSpectra.Count && !bFound; i++)
                 bFound = (componentGraphSpectra[i].dataSetId == namedIDset.dataSetId);

              // Add to list of component spectra?
              if (!bFound)
              {
                // Add component to component spectra list.
                componentGraphSpectra.Add(namedIDset);
                AddComponentToTable(namedIDset);
                UpdateGraphs();

                double[] peaks = null;
                double[] bases = null;
                double[] peakWidths = null;
                int nPeaksFound = 0;
                int nBasesFound = 0;
                int nMaxPeaks = 100;
                // Component peaks are stored under the display name; when another component
                // already has rows under the same display name, SetupPeaks adds none for this one.
                if (FindPeaks(namedIDset.Dataset, nMaxPeaks, ref nPeaksFound, out peaks, ref nBasesFound, out bases, out peakWidths) == 0)
                  SetupPeaks(namedIDset.DisplayName, namedIDset.Dataset, nPeaksFound, peaks, nBasesFound, bases, peakWidths, componentsRegionsTable);
              }
            }

            // Select last row and enable bottom panel.
            ultraGrid2.Selected.Rows.Clear();
            // After adding, the last grid row is selected and made active; with an empty grid
            // nothing is selected.
            int index = ultraGrid2.Rows.Count - 1;
            if (index > -1)
            {
              ultraGrid2.Rows[index].Selected = true;
              ultraGrid2.ActiveRow = ultraGrid2.Rows[index];
            }
            EnableComponentsButtons();
            // Exclusion markers on the lower graph are rebuilt before region states are
            // recomputed; UpdateRegionsIncludeState then compares each region with the peaks of
            // all current components.
            UpdateComponentRegions();
            UpdateRegionsIncludeState();
            EnableSearchButton();
          }
        }
      }
      catch (System.Exception)
      {}
    }

    /// <summary>
    /// Removes the selected components from the list, their peak rows from componentsRegionsTable
    /// and their grid rows, then redraws the graphs and recomputes regions as adding does. Each
    /// selected row is matched to the first component with the same display name;
    /// InitializeComponentsGrid sets single row selection, so this normally handles one row. Two
    /// selected rows mapping to the same list index would make selectionDictionary.Add throw, and
    /// the catch would then skip the whole removal.
    /// </summary>
    private void removeComponentButton_Click(object sender, EventArgs e)
    {
      try
      {
        // Get selection row indices and row.
        List<int> indices = new List<int>();
        Dictionary<int, UltraGridRow> selectionDictionary = new Dictionary<int, UltraGridRow>();
        int numRows = ultraGrid2.Selected.Rows.Count;
        for (int i = 0; i < numRows; i++)
        {
          UltraGridRow row = ultraGrid2.Selected.Rows[i];
          string displayName = row.Cells["Name"].Text;
          bool bFound = false;
          for (int j = 0; j < componentGraphSpectra.Count && !bFound; j++)
          {
            if (componentGraphSpectra[j].DisplayName == displayName)
            {
              bFound = true;
              indices.Add(j);
              selectionDictionary.Add(j, row);
            }
          }
        }

        // Remove the rows.
        indices.Sort();
        // Indices are sorted and removed from the highest down, so each RemoveAt leaves the lower
        // indices still to be removed pointing at the same components.
        for (int i = indices.Count - 1; i >= 0; i--)
        {
          componentGraphSpectra.RemoveAt(indices[i]);
          UltraGridRow selectedRow = selectionDictionary[indices[i]];
          string rowName = selectedRow.Cells["Name"].Text;
          // The name is escaped because it is placed inside a quoted literal of a DataTable filter
          // expression.
          string search = string.Format("{0} = '{1}'", "ID", EscapeFilterValue(rowName));
          DataRow[] rows = componentsRegionsTable.Select(search);
          for (int j = rows.Length - 1; j >= 0; j--)
            rows[j].Delete();
          // Deleted without the grid's confirmation prompt; the last remaining row is then
          // selected again after each removal.
          selectedRow.Delete(false);

          // Select last row.
          ultraGrid2.Selected.Rows.Clear();
          int index = ultraGrid2.Rows.Count - 1;
          if (index > -1)
          {
            ultraGrid2.Rows[index].Selected = true;
            ultraGrid2.ActiveRow = ultraGrid2.Rows[index];
          }
        }

        // Update graphs.
        UpdateGraphs();

        // Enable/disable bottom panel.
        EnableComponentsButtons();
        UpdateComponentRegions();
        UpdateRegionsIncludeState();
        EnableSearchButton();
      }
      catch (System.Exception)
      {}
    }

    private void ultraGrid1_InitializeLayout(object sender, InitializeLayoutEventArgs e)
    {
      InitializeRegionsGrid();
    }

    private void ultraGrid2_InitializeLayout(object sender, InitializeLayoutEventArgs e)
    {
      InitializeComponentsGrid();
    }

    /// <summary>
    /// Column moving and swapping are disabled for this grid in the designer, so what remains to
    /// save here are the column widths, which SaveLayout writes to the layout table in storage.
    /// </summary>
    private void ultraGrid1_AfterColPosChanged(object sender, AfterColPosChangedEventArgs e)
    {
      SaveLayout();
    }

    private void ultraGrid2_AfterColPosChanged(object sender, AfterColPosChangedEventArgs e)
    {
      SaveLayout();
    }

    private void ultraGrid2_AfterSelectChange(object sender, AfterSelectChangeEventArgs e)
    {
      EnableComponentsButtons();
    }

    private void addRegionButton_Click(object sender, EventArgs e)
    {
      try
      {
        AddPeakRangeMarker();
      }
      catch (System.Exception)
      {}
    }

    private void removeRegionButton_Click(object sender, EventArgs e)
    {
      try
      {
        RemovePeakRangeMarker();
      }
      catch (System.Exception)
      {}
    }

    /// <summary>
    /// Mirrors range marker changes on axGsgraph321 into regionsTable when marker events are
    /// enabled. Marker indices are compared with the number of rows: an index past the table with
    /// change flag 1 adds a row, an index within it with flag -1 deletes its row, and any other
    /// flag within the table updates it. Example with 3 rows: index 4 with flag 1 adds row ID 4,
    /// index 2 with flag -1 deletes ID 2, index 2 with flag 0 updates it; index 5 with flag 0 is
    /// ignored.
    /// </summary>
    private void axGsgraph321_RangeMarkerChanged(object sender, AxGSGRAPH32Lib._DGsgraph32Events_RangeMarkerChangedEvent e)
    {
      int nIndex = e.nIndex;
      int nChangeFlags = e.nChangeFlags;
      bool vbSelected = e.vbSelected;
      double xEnd = e.xEnd;
      double xStart = e.xStart;
      System.Drawing.Color color = OLECOLOR.ToColor(e.color);

      if (handleRangeMarkerChangedEvent)
      {
        // Start and end are rounded to two decimals by formatting and parsing in the current
        // culture, so 1234.567 becomes 1234.57, the same precision the grid's edit mask allows.
        string xs = string.Format("{0:F2}", xStart);
        double start = double.Parse(xs);

        string xe = string.Format("{0:F2}", xEnd);
        double end = double.Parse(xe);

        // GetGridRow checks below keep a repeated add event from creating a second row for the
        // same marker and a delete event from acting on a row already gone.
        int count = regionsTable.Rows.Count;
        if (nIndex > count && nChangeFlags == 1)
        {
          if (GetGridRow(nIndex) == null)
            AddGridRegionMarker(nIndex, start, end, color);
        }
        else if (nIndex <= count && nChangeFlags == -1)
        {
          if (GetGridRow(nIndex) != null)
            DeleteGridRegionMarker(nIndex);
        }
        else if (nIndex <= count)
          UpdateGridRegionMarker(nIndex, vbSelected, start, end, color);
      }
    }

    /// <summary>
    /// After a Start or End edit, writes the new value into the matching marker and reads the
    /// marker back, because the graph may adjust the value; the cell then shows the graph's value
    /// to two decimals. Marker events are suppressed for the whole step so this write does not call
    /// UpdateGridRegionMarker.
    /// </summary>
    private void ultraGrid1_AfterExitEditMode(object sender, EventArgs e)
    {
      // Save flag state.
      bool bSaveState = handleRangeMarkerChangedEvent;

      // Set the flag state for the ranage marker changed event handler.
      handleRangeMarkerChangedEvent = false;

      try
      {
        UltraGridCell cell = ultraGrid1.ActiveCell;
        if (cell != null)
        {
          UltraGridRow row = cell.Row;
          // The hidden ID column holds the marker index used by the graph calls below.
          int index = int.Parse(row.Cells["ID"].Text);

          if (cell.Column.Key == "Start" || cell.Column.Key == "End")
          {
            string value = ultraGrid1.ActiveCell.Value.ToString();
            double newValue = double.Parse(value);

            double xStart = 0.0;
            double xEnd = 0.0;
            int color = 0;
            // The current values are read first so the edge that was not edited, and the marker
            // colour, are written back unchanged.
            axGsgraph321.GetRangeMarkerValues(index, ref xStart, ref xEnd, ref color);

            if (cell.Column.Key == "Start")
              xStart = newValue;
            else if (cell.Column.Key == "End")
              xEnd = newValue;

            // Update range marker.
            axGsgraph321.SetRangeMarkerValues(index, xStart, xEnd, (uint)color);

            // Update the grid with the current values incase they were changed elsewhere.
            double start = 0.0;
            double end = 0.0;
            int clr = 0;
            // Reading the marker again picks up any change the graph made to the values just set.
            axGsgraph321.GetRangeMarkerValues(index, ref start, ref end, ref clr);
            if (cell.Column.Key == "Start")
              cell.Value = string.Format("{0:F2}", start);
            else if (cell.Column.Key == "End")
              cell.Value = string.Format("{0:F2}", end);
          }
        }
      }
      catch (System.Exception)
      {}

      // Restore flag state.
      handleRangeMarkerChangedEvent = bSaveState;
    }

    /// <summary>
    /// Validates a Start or End edit before the cell leaves edit mode: Start must stay above End
    /// and End below Start, otherwise the edit is cancelled and the cell stays in edit mode.
    /// Example: with End 990, typing 980 into Start is cancelled and 1000 is accepted. Empty text
    /// or text that does not parse also cancels.
    /// </summary>
    private void ultraGrid1_BeforeExitEditMode(object sender, BeforeExitEditModeEventArgs e)
    {
      try
      {
        UltraGridCell cell = ultraGrid1.ActiveCell;
        if (cell != null)
        {
          UltraGridRow row = cell.Row;
          if (cell.Column.Key == "Start" || cell.Column.Key == "End")
          {
            if (cell.Text != null)
            {

              double value = double.Parse(cell.Text);
              if (cell.Column.Key == "Start")
              {
                double endValue = double.Parse(row.Cells["End"].Text);
                // Equal values are rejected too, so a region never has zero width.
                if (value <= endValue)
                {
                  e.Cancel = true;
                }
              }
              else if (cell.Column.Key == "End")
              {
                double startValue = double.Parse(row.Cells["Start"].Text);
                if (value >= startValue)
                {
                  e.Cancel = true;
                }
              }
            }
            else
            {
              e.Cancel = true;
            }
          }
        }
      }
      catch (System.Exception)
      {
        e.Cancel = true;
      }
    }

    /// <summary>
    /// Selects the range marker whose index is in the ID of the newly active row, with marker
    /// events off so the selection does not come back as an update. It is skipped while
    /// handleGrid1SelectChangedEvent is false, which is how UpdateGridRegionMarker selects a row
    /// without selecting the marker again.
    /// </summary>
    private void ultraGrid1_AfterSelectChange(object sender, AfterSelectChangeEventArgs e)
    {
      if (handleGrid1SelectChangedEvent)
      {
        // Save flag state.
        bool bSaveState = handleRangeMarkerChangedEvent;

        // Set the flag state for the range marker changed event handler.
        handleRangeMarkerChangedEvent = false;

        try
        {
          // When the selection change is about cells, the row of the active cell is used instead;
          // the marker index again comes from the ID cell.
          UltraGridRow row = ultraGrid1.ActiveRow;
          if (e.Type == typeof(UltraGridRow))
            row = ultraGrid1.ActiveRow;
          if (e.Type == typeof(UltraGridCell))
          {
            UltraGridCell cell = ultraGrid1.ActiveCell;
            row = cell.Row;
          }
          if (row != null)
          {
            int markerIndex = int.Parse(row.Cells["ID"].Text);
            axGsgraph321.SelectRangeMarker(markerIndex);
          }
        }
        catch (System.Exception)
        {
        }

        // Activate/deactivate buttons.
        EnableRegionsButtons();

        // Restore flag state.
        handleRangeMarkerChangedEvent = bSaveState;
      }
    }

    /// <summary>
    /// Activating any cell of a region row selects its range marker, under the same suppression of
    /// marker events as a row selection.
    /// </summary>
    private void ultraGrid1_AfterCellActivate(object sender, EventArgs e)
    {
      // Save flag state.
      bool bSaveState = handleRangeMarkerChangedEvent;

      // Set the flag state for the ranage marker changed event handler.
      handleRangeMarkerChangedEvent = false;

      try
      {
        UltraGridCell cell = ultraGrid1.ActiveCell;
        if (cell != null)
        {
          UltraGridRow row = cell.Row;
          if (row != null)
          {
            int markerIndex = int.Parse(row.Cells["ID"].Text);
            axGsgraph321.SelectRangeMarker(markerIndex);
          }
        }
      }
      catch (System.Exception)
      {
      }

      // Activate/deactivate buttons.
      EnableRegionsButtons();

      // Restore flag state.
      handleRangeMarkerChangedEvent = bSaveState;
    }

    /// <summary>
    /// Handles a click on the Include checkbox: the row is marked as a user override, its label is
    /// replaced by overrideLabel, the marker is recoloured and the change is committed to
    /// regionsTable. The handler detaches itself while it runs, so the cell writes and UpdateData
    /// below do not run it again.
    /// </summary>
    private void ultraGrid1_CellChange(object sender, CellEventArgs e)
    {
      // Remove event handler.
      ultraGrid1.CellChange -= new CellEventHandler(ultraGrid1_CellChange);

      // Save flag state.
      bool bSaveState = handleRangeMarkerChangedEvent;

      // Set the flag state for the ranage marker changed event handler.
      handleRangeMarkerChangedEvent = false;

      try
      {
        UltraGridCell cell = e.Cell;
        if (cell != null)
        {
          if (cell.Column.Key == "Include")
          {
            // The rest of the row is read only after the Include text parses; other columns leave
            // the row untouched.
            bool include = bool.Parse(cell.Text);
            UltraGridRow row = cell.Row;
            // From here on UpdateRegionsIncludeState and UpdateGridRegionMarker keep this row's
            // Include instead of recomputing it from component peaks.
            row.Cells["OverrideComponentUpdate"].Value = true;
            row.Cells["Region"].Value = overrideLabel;
            int markerIndex = int.Parse(row.Cells["ID"].Text);
            SetGraphRegionIncludeState(markerIndex, include);
            // Commits the cell edits to regionsTable before EnableSearchButton reads the Include
            // column from the table.
            ultraGrid1.UpdateData();
            EnableSearchButton();
          }
        }
      }
      catch (System.Exception)
      {}

      // Restore flag state.
      handleRangeMarkerChangedEvent = bSaveState;

      // Restore event handler.
      ultraGrid1.CellChange += new CellEventHandler(ultraGrid1_CellChange);
    }

    /// <summary>
    /// Keeps the Region column read only, since its text is produced by IsComponentPeakRegion or
    /// set to overrideLabel.
    /// </summary>
    private void ultraGrid1_BeforeEnterEditMode(object sender, CancelEventArgs e)
    {
      try
      {
        UltraGridCell cell = ultraGrid1.ActiveCell;
        if (cell != null)
        {
          if (cell.Column.Key == "Region")
            e.Cancel = true;
        }
      }
      catch (System.Exception)
      {}
    }

    #endregion Form Control Event Handlers...

    #region User Interface State Management...

    /// <summary>
    /// Shows both graphs with the lower one for components, restoring the splitter position saved
    /// by ShowOverlaid, and rebuilds the curves for the split layout.
    /// </summary>
    private void ShowSplit()
    {
      displayMode = ProcessingDisplayDisplayMode.pdSplit;
      splitContainer1.Panel2Collapsed = false;
      splitContainer1.IsSplitterFixed = false;
      // A zero distance means overlaid mode has not been shown yet, and the current splitter
      // position is kept.
      if (splitterDistance > 0)
        splitContainer1.SplitterDistance = splitterDistance;
      axGsgraph321.Caption = LString(ResIds.IDS_GRAPH_SPECTRA);
      axGsgraph322.Caption = LString(ResIds.IDS_GRAPH_COMPONENTS);

      UpdateGraphs();
    }

    /// <summary>
    /// Saves the splitter position, hides the lower graph and rebuilds the curves so the components
    /// are drawn on the upper graph.
    /// </summary>
    private void ShowOverlaid()
    {
      displayMode = ProcessingDisplayDisplayMode.pdOverlaid;
      splitterDistance = splitContainer1.SplitterDistance;
      splitContainer1.Panel2Collapsed = true;
      splitContainer1.IsSplitterFixed = true;
      axGsgraph321.Caption = LString(ResIds.IDS_GRAPH_SPECTRA_AND_COMPONENTS);

      UpdateGraphs();
    }
    public AxGSGRAPH32Lib.AxGsgraph32 SourceGraph
    {
      get { return axGsgraph321; }
    }

    /// <summary>
    /// In overlaid mode the components go on the upper graph, so this returns axGsgraph321 there
    /// and axGsgraph322 otherwise.
    /// </summary>
    public AxGSGRAPH32Lib.AxGsgraph32 ComponentGraph
    {
      get
      {
        AxGSGRAPH32Lib.AxGsgraph32 graph;

        switch (displayMode)
        {
          case ProcessingDisplayDisplayMode.pdSplit:
            graph = axGsgraph322;
            break;
          case ProcessingDisplayDisplayMode.pdOverlaid:
            graph = axGsgraph321;
            break;
          // Any other mode, including the default value of displayMode before a view button is
          // clicked, falls back to the lower graph as in split mode.
          default:
            graph = axGsgraph322;
            break;
        }
        return graph;
      }
    }

    /// <summary>
    /// Split mode syncs each graph with its own list. Overlaid mode clears the source graph down to
    /// sourceGraphSpectra and adds the component curves to it. Switching back to split removes them
    /// again through ClearStrangers, because they are not in sourceGraphSpectra.
    /// </summary>
    public virtual void UpdateGraphs()
    {
      switch (displayMode)
      {
        case ProcessingDisplayDisplayMode.pdSplit:
        default:
          {
            ClearStrangers(ComponentGraph, componentGraphSpectra);
            EnsurePresent(ComponentGraph, componentGraphSpectra);
            // One readout line per curve on each graph.
            ComponentGraph.NumberOfReadoutLines = (short)ComponentGraph.NumberOfCurves;
            ComponentGraph.AutorangeX();
            ComponentGraph.AutorangeY();

            ClearStrangers(SourceGraph, sourceGraphSpectra);
            EnsurePresent(SourceGraph, sourceGraphSpectra);
            SourceGraph.NumberOfReadoutLines = (short)SourceGraph.NumberOfCurves;
            SourceGraph.AutorangeX();
            SourceGraph.AutorangeY();
          }
          break;
        case ProcessingDisplayDisplayMode.pdOverlaid:
          {
            // Overlay component graphs.
            ClearStrangers(SourceGraph, sourceGraphSpectra);
            // Source curves are not re-added in this mode: the graph keeps those already present
            // that belong to sourceGraphSpectra, and the component curves are added on top.
            EnsurePresent(SourceGraph, componentGraphSpectra);
            SourceGraph.NumberOfReadoutLines = (short)SourceGraph.NumberOfCurves;
            SourceGraph.AutorangeX();
            SourceGraph.AutorangeY();
          }
          break;
      }
    }

    /// <summary>
    /// Removes from a graph every curve whose dataset id is not in the given list. Curves are
    /// scanned from index 1 to the curve count and collected first, then each removal looks its
    /// index up again from the dataset, so removing one does not depend on positions read during
    /// the scan. Curves whose handle is not a DSet2C1I are left on the graph.
    /// </summary>
    private void ClearStrangers(AxGSGRAPH32Lib.AxGsgraph32 graph,  List<NamedIDSet2C1I> list)
    {
      int numCurves = graph.NumberOfCurves;
      ArrayList datasetsToRemove = new ArrayList();
      for (short i = 1; i <= numCurves; i++)
      {
        DSet2C1I dataset = graph.get_DSHandles(i) as DSet2C1I;
        bool bFound = false;
        for (short j = 0; j < list.Count && !bFound; j++)
          if (dataset != null)
            bFound = list[j].Dataset.DSID == dataset.DSID;
        if (!bFound)
          if (dataset != null)
            datasetsToRemove.Add(dataset);
      }
      // An index of zero or above is treated as present on the graph.
      foreach (DSet2C1I dataset in datasetsToRemove)
      {
        short index = graph.get_IndexFromDispatch(dataset);
        if (index >= 0)
          graph.set_DSHandles(index, null);
      }
    }

    /// <summary>
    /// Adds each dataset of the list that the graph does not show yet and syncs its curve colour. A
    /// list colour other than Transparent is pushed to the curve; a Transparent one is replaced by
    /// the colour the graph gave the curve. A null list adds nothing.
    /// </summary>
    private void EnsurePresent(AxGSGRAPH32Lib.AxGsgraph32 graph, List<NamedIDSet2C1I> list)
    {
      if (list != null)
      {
        for (int i = 0; i < list.Count; i++)
        {
          NamedIDSet2C1I namedIDset = list[i];
          short index = graph.get_IndexFromDispatch(namedIDset.Dataset);
          // A negative index means the dataset is not on the graph; it is then written to slot 0
          // and its index is looked up again.
          if (index < 0)
          {
            graph.set_DSHandles(0, namedIDset.Dataset);
            index = graph.get_IndexFromDispatch(namedIDset.Dataset);
          }
          if (index > 0)
          {
            // Colours are only synced when the lookup returns an index above zero.
            if (namedIDset.Color != System.Drawing.Color.Transparent)
              graph.set_CurveColors(index, OLECOLOR.FromColor(namedIDset.Color));
            else
            {
              System.Drawing.Color color = graph.get_CurveColors(index);
              namedIDset.Color = color;
            }
          }
        }
      }
    }

    #endregion User Interface State Management...

    #region Layout Management...

    /// <summary>
    /// Registers the SearchPeakLayout table in storage with integer width columns for the three
    /// region columns and the two component columns. The columns are added only when AddDataTable
    /// returns a table.
    /// </summary>
    protected void ConfigureLayout()
    {
      try
      {
        if (storage != null)
        {
          DataTable layoutTable = storage.AddDataTable("SearchPeakLayout");
          if (layoutTable != null)
          {
            storage.AddDataColumn("SearchPeakLayout", "Start", typeof(int));
            storage.AddDataColumn("SearchPeakLayout", "End", typeof(int));
            storage.AddDataColumn("SearchPeakLayout", "Region", typeof(int));
            storage.AddDataColumn("SearchPeakLayout", "Name", typeof(int));
            storage.AddDataColumn("SearchPeakLayout", "Description", typeof(int));
          }
        }
      }
      catch (Exception)
      {}
    }

    /// <summary>
    /// Localizes the region grid headers, sets their widths from the first row of SearchPeakLayout
    /// when there is one, and hides the ID, Color and override columns. Header Tag carries tooltip
    /// text that SetGridInCellBehaviour shows when the pointer enters a header. Without storage the
    /// grid keeps the designer settings.
    /// </summary>
    private void InitializeRegionsGrid()
    {
      // Detached during setup so the width assignments below are not passed to SaveLayout, and
      // attached again at the end.
      ultraGrid1.AfterColPosChanged -= new AfterColPosChangedEventHandler(ultraGrid1_AfterColPosChanged);

      try
      {
        if (storage != null)
        {
          // Get the layout table.
          DataTable layoutTable = storage.GetDataTable("SearchPeakLayout");
          DataRow layoutRow = null;
          if (layoutTable != null && layoutTable.Rows.Count > 0)
            layoutRow = layoutTable.Rows[0];

          UltraGridColumn column = ultraGrid1.Rows.Band.Columns["Start"];
          column.Header.Caption = LString(ResIds.IDS_START_REGION_COLUMN);
          column.Header.Tag = LString(ResIds.IDS_START_REGION_TOOLTIP);
          column.Width = 70;
          // A stored width replaces the default of 70; a null value in the layout row would make
          // the cast throw and end the setup at this point.
          if (layoutRow != null)
            column.Width = (int)layoutRow["Start"];
          // The mask takes up to six integer digits and two decimals, matching the two-decimal
          // rounding of marker values.
          column.MaskInput = "{double:6.2}";
          column.PromptChar = ' ';

          column = ultraGrid1.Rows.Band.Columns["End"];
          column.Header.Caption = LString(ResIds.IDS_END_REGION_COLUMN);
          column.Header.Tag = LString(ResIds.IDS_END_REGION_TOOLTIP);
          column.Width = 70;
          if (layoutRow != null)
            column.Width = (int)layoutRow["End"];
          column.MaskInput = "{double:6.2}";
          column.PromptChar = ' ';

          column = ultraGrid1.Rows.Band.Columns["Region"];
          column.CellMultiLine = DefaultableBoolean.True;
          column.Header.Caption = LString(ResIds.IDS_PEAK_REGION_COLUMN);
          column.Header.Tag = LString(ResIds.IDS_PEAK_REGION_TOOLTIP);
          column.Width = 100;
          if (layoutRow != null)
            column.Width = (int)layoutRow["Region"];

          column = ultraGrid1.Rows.Band.Columns["ID"];
          column.Hidden = true;
          column.ExcludeFromColumnChooser = ExcludeFromColumnChooser.True;

          column = ultraGrid1.Rows.Band.Columns["Color"];
          column.Hidden = true;
          column.ExcludeFromColumnChooser = ExcludeFromColumnChooser.True;

          column = ultraGrid1.Rows.Band.Columns["Include"];
          column.Header.Tag = LString(ResIds.IDS_REGION_TOOLTIP);
          column.ExcludeFromColumnChooser = ExcludeFromColumnChooser.True;

          column = ultraGrid1.Rows.Band.Columns["OverrideComponentUpdate"];
          column.Hidden = true;
          column.ExcludeFromColumnChooser = ExcludeFromColumnChooser.True;
        }
      }
      catch (System.Exception)
      { }

      ultraGrid1.AfterColPosChanged += new AfterColPosChangedEventHandler(ultraGrid1_AfterColPosChanged);
    }

    /// <summary>
    /// Localizes the component grid headers, applies stored widths, and switches the grid to single
    /// row selection. Like the region grid, it stays with the designer settings when storage is
    /// missing.
    /// </summary>
    private void InitializeComponentsGrid()
    {
      ultraGrid2.AfterColPosChanged -= new AfterColPosChangedEventHandler(ultraGrid2_AfterColPosChanged);

      try
      {
        if (storage != null)
        {
          // Get the layout table.
          DataTable layoutTable = storage.GetDataTable("SearchPeakLayout");
          DataRow layoutRow = null;
          if (layoutTable != null && layoutTable.Rows.Count > 0)
            layoutRow = layoutTable.Rows[0];

          UltraGridColumn column = ultraGrid2.Rows.Band.Columns["Name"];
          column.Header.Caption = LString(ResIds.IDS_COMPONENT_NAME_COLUMN);
          column.Header.Tag = LString(ResIds.IDS_COMPONENT_NAME_TOOLTIP);
          column.Width = 70;
          if (layoutRow != null)
            column.Width = (int)layoutRow["Name"];

          column = ultraGrid2.Rows.Band.Columns["Description"];
          column.Header.Caption = LString(ResIds.IDS_COMPONENT_DESCRIPTION_COLUMN);
          column.Header.Tag = LString(ResIds.IDS_COMPONENT_DESCRIPTION_TOOLTIP);
          column.Width = 100;
          if (layoutRow != null)
            column.Width = (int)layoutRow["Description"];

          // Overrides the designer's edit-on-click, so clicking a component cell selects its row
          // instead of editing it; together with single selection, removeComponentButton_Click
          // then sees one row.
          ultraGrid2.DisplayLayout.Override.CellClickAction = CellClickAction.RowSelect;
          ultraGrid2.DisplayLayout.Override.SelectTypeRow = SelectType.Single;
        }
      }
      catch (System.Exception)
      {}

      ultraGrid2.AfterColPosChanged += new AfterColPosChangedEventHandler(ultraGrid2_AfterColPosChanged);
    } 

    /// <summary>
    /// Writes the current widths of both grids into the single row of SearchPeakLayout. Both grids
    /// share one row, so a change in either grid saves the widths of both.
    /// </summary>
    private void SaveLayout()
    {
      try
      {
        if (storage != null)
        {
          DataTable layoutTable = storage.GetDataTable("SearchPeakLayout");
          if (layoutTable != null)
          {
            DataRow layoutRow = null;
            // The first save creates the row; it is filled before being added to the table.
            if (layoutTable.Rows.Count == 0)
              layoutRow = layoutTable.NewRow();
            else
              layoutRow = layoutTable.Rows[0];

            // Grid1.
            UltraGridColumn column = ultraGrid1.Rows.Band.Columns["Start"];
            layoutRow["Start"] = column.Width;
            column = ultraGrid1.Rows.Band.Columns["End"];
            layoutRow["End"] = column.Width;
            column = ultraGrid1.Rows.Band.Columns["Region"];
            layoutRow["Region"] = column.Width;

            // Grid2.
            column = ultraGrid2.Rows.Band.Columns["Name"];
            layoutRow["Name"] = column.Width;
            column = ultraGrid2.Rows.Band.Columns["Description"];
            layoutRow["Description"] = column.Width;
            if (layoutTable.Rows.Count == 0)
              layoutTable.Rows.Add(layoutRow);
          }
        }
      }
      catch (Exception)
      {}
    }

    /// <summary>
    /// Resolves a localized string through the parent process, which must be a
    /// PEProcessPluginSearchPeaks; otherwise the call throws a NullReferenceException.
    /// </summary>
    private string LString(System.ValueType stringID)
    {
      PEProcessPluginSearchPeaks plugin  = (parentProcess as PEProcessPluginSearchPeaks);
      return plugin.GetLString(stringID);
    }
    #endregion Layout Management...

    #region Graph/Grid Management...

    /// <summary>
    /// False when no search process was found, otherwise whatever that process reports.
    /// </summary>
    private bool CanRun
    {
      get
      {
        bool canRun = false;
        if (searchProcess != null)
          canRun = searchProcess.CanRun;
        return canRun;
      }
    }
    
    public IMSTransformUI TransformUI
    {
      set { transformUI = value; }
    }

    /// <summary>
    /// Doubles single quotes so the value can sit inside a quoted DataTable filter literal; a'b
    /// becomes a''b, and null stays null.
    /// </summary>
    private static string EscapeFilterValue(string value)
    {
      return value == null ? null : value.Replace("'", "''");
    }

    /// <summary>
    /// Adds one grid row for a component, with its display name and the description reported by its
    /// dataset.
    /// </summary>
    private void AddComponentToTable(NamedIDSet2C1I namedIDset)
    {
      DataRow row = componentsTable.NewRow();
      if (row != null)
      {
        row["Name"] = namedIDset.DisplayName;
        row["Description"] = namedIDset.Dataset.GetDescription();
        componentsTable.Rows.Add(row);
      }
    }

    private void EnableRegionsButtons()
    {
      try
      {
        int nRows = ultraGrid1.Selected.Rows.Count;

        removeRegionButton.Enabled = (nRows > 0);
      }
      catch (System.Exception)
      { }
    }

    private void EnableComponentsButtons()
    {
      try
      {
        int nRows = ultraGrid2.Selected.Rows.Count;
        removeComponentButton.Enabled = (nRows > 0);
      }
      catch (System.Exception)
      { }
    }

    /// <summary>
    /// Enables search only when there is exactly one source spectrum and at least one region row
    /// has Include true. Any exception, such as a null Include value, leaves the button as it was.
    /// </summary>
    private void EnableSearchButton()
    {
      try
      {
        bool bEnable = (sourceGraphSpectra.Count == 1);
        bool bInclude = false;
        if (bEnable)
        {
          // The loop reads Include in its increment step and stops at the first true value; with
          // rows [false, true] it reads row 0, then row 1, and ends with bInclude true.
          for (int i = 0; i < regionsTable.Rows.Count && !bInclude; bInclude = (Boolean)(regionsTable.Rows[i]["Include"]), i++);
        }
        searchButton.Enabled = bEnable ? bInclude : false;
      }
      catch (System.Exception)
      { }
    }

    /// <summary>
    /// Calls the native FindPeaksFWHH over the full x range of a dataset and returns its result, or
    /// -1 when the graph host, the storage plugin or a PeakLableSetup row is missing or a call
    /// throws. The threshold and the algorithm come from the first row of PeakLableSetup. Each
    /// output array is set only when the native call returned one, so callers must expect null
    /// arrays.
    /// </summary>
    private int FindPeaks(IDSet2C1I dataset, int nMaxPeaks, ref int nPeaksFound, out double[] peaks, ref int nBasesFound, out double[] bases, out double[] peakWidths)
    {
      int nReturn = -1;

      peaks = null;
      bases = null;
      peakWidths = null;

      try
      {
        IMSPlugin graphPlugin = parentGraph as IMSPlugin;
        if (graphPlugin != null)
        {
          IMSHost host = graphPlugin.HostApplication;
          // Storage is looked up again through the graph's host instead of using the storage
          // field.
          IMSDataStorage storage = host.FindPlugin("59e77e29-f9e9-11da-99d7-00142250015e") as IMSDataStorage;
          if (storage != null)
          {
            // Peak labelling settings are read from the first row of this table; an empty table
            // leaves the result at -1.
            DataTable peakLabelTable = storage.GetDataTable("PeakLableSetup");
            if (peakLabelTable != null && peakLabelTable.Rows.Count > 0)
            {
              DataRow peakLabelRow = peakLabelTable.Rows[0];

              double delta = dataset.Delta;
              double xStart = dataset.X0;
              // Last x of the dataset; with X0 4000, Delta -1 and 3601 used points it is 400, so
              // the range may run from high to low.
              double xEnd = xStart + (dataset.UsedPts - 1) * delta;
              double dThreshold = (double)peakLabelRow["OtherUnits"];
              UnitType unit = dataset.YAxisUnitType;
              // The threshold column depends on the y unit: OtherUnits by default,
              // ThresholdPercentT for absorption and transmission, ThresholdAbs for the
              // unknown-absorption and double-transmission units.
              if (unit == UnitType.uAbsorption || unit == UnitType.uTransmission)
                dThreshold = (double)peakLabelRow["ThresholdPercentT"];
              else if (unit == UnitType.uAbsorptionUnknown || unit == UnitType.uTransmissionDouble)
                dThreshold = (double)peakLabelRow["ThresholdAbs"];

              int nOptions = 15;
              string lpszTableName = dataset.Alias;
              int nAlgorithm = (int)peakLabelRow["Algorithm"];
              object peakObject = null;
              object baseObject = null;
              object widths = null;
              // The dataset alias is passed as the table name, and the result arrays come back
              // boxed in objects.
              nReturn = FindPeaksFWHH(dataset, xStart, xEnd, dThreshold, nOptions, nMaxPeaks, lpszTableName, ref nPeaksFound, ref nBasesFound, ref peakObject, ref baseObject, ref widths, nAlgorithm);
              if (peakObject != null)
                peaks = (double[])peakObject;
              if (baseObject != null)
                bases = (double[])baseObject;
              if (widths != null)
                peakWidths = (double[])widths;
            }
          }
        }
      }
      catch (System.Exception)
      {}

      return nReturn;
    }

    /// <summary>
    /// Turns the native peak output into rows of a peak table, one per found peak, all with the
    /// given id. Each row has the peak x and y, the range to the neighbouring bases, the
    /// half-height width, a label, and a search region of the peak x plus and minus width times
    /// peakRegionFactor clipped to the base range. Nothing is added when the table already holds
    /// rows for this id or no peaks or bases were returned.
    /// </summary>
    private void SetupPeaks(string id, IDSet2C1I dataset, int foundPeaks, double[] peaks, int foundBases, double[] bases, double[] peakWidths, DataTable table)
    {
      try
      {
        double delta = dataset.Delta;
        double xStart = dataset.X0;
        double xEnd = xStart + (dataset.UsedPts - 1) * delta;
        string search = string.Format("{0} = '{1}'", "ID", EscapeFilterValue(id));
        DataRow[] rows = table.Select(search);
        // Peaks arrive as x,y pairs, so foundPeaks of 3 means a peaks array of 6 values.
        if (rows.Length == 0 && foundPeaks > 0 && peaks.Length > 0 && bases.Length > 0)
        {
          for (int i = 0; i < foundPeaks; i++)
          {
            // The same even offset 2*i selects the peak's x in peaks and its matching entry in
            // bases.
            int index = (2 * i);
            int next = index + 1;
            double regionStart = xStart;
            double regionEnd = xEnd;
            double peakx = peaks[index];
            double peaky = peaks[next];
            double peakWidth = peakWidths[i];
            // When the peak lies above its base, that base closes the range on the low side and
            // the base one pair back opens it; otherwise the base opens the range and the next
            // pair closes it. Missing neighbours leave the whole dataset range in place.
            if (index < bases.Length)
            {
              // Example: bases at offsets 0 and 2 are 1040 and 1005, peak 2 has x 1020 and base
              // 1005, so its range runs from 1040 down to 1005.
              if (peakx > bases[index])
              {
                regionEnd = bases[index];
                if (index > 1)
                  regionStart = bases[index - 2];
              }
              else
              {
                regionStart = bases[index];
                if (index < bases.Length - 2)
                  regionEnd = bases[index + 2];
              }
            }
            else
            {
              // A peak beyond the bases array takes the second-to-last base entry as its start and
              // the dataset's last x as its end.
              if (bases.Length > 1)
                regionStart = bases[bases.Length - 2];
              regionEnd = xEnd;
            }

            string xLabel = peakx.ToString("F0");
            string xUnits = dataset.XAxisLabel;
            string yLabel = peaky.ToString("F2");
            string yUnits = dataset.YAxisLabel;
            string separator = System.Threading.Thread.CurrentThread.CurrentCulture.TextInfo.ListSeparator + " ";
            string labelFormat = "{0} {1}{2}{3} {4}";
            // With x 1000.4, y 0.5 and a comma list separator, the label reads 1000, the x axis
            // label, a comma and space, 0.50 and the y axis label.
            string label = string.Format(labelFormat, xLabel, xUnits, separator, yLabel, yUnits);

            // Example: peak 1000, width 8 and factor 1.5 give 1012 down to 988; with a base range
            // of 1010 to 980 the start is clipped to 1010 and the end stays 988.
            double searchRegionStart = peakx + peakWidth * peakRegionFactor;
            double searchRegionEnd = peakx - peakWidth * peakRegionFactor;
            if (searchRegionStart > regionStart)
              searchRegionStart = regionStart;
            if (searchRegionEnd < regionEnd)
              searchRegionEnd = regionEnd;

            DataRow row = table.NewRow();
            row["ID"] = id;
            row["Label"] = label;
            row["PeakX"] = peakx;
            row["PeakY"] = peaky;
            row["Start"] = regionStart;
            row["End"] = regionEnd;
            row["HalfHeightPeakWidth"] = peakWidth;
            row["regionStart"] = searchRegionStart;
            row["regionEnd"] = searchRegionEnd;
            table.Rows.Add(row);
          }
        }
      }
      catch (System.Exception)
      {}
    }

    /// <summary>
    /// Adds one include-coloured region marker centred on the middle of the first curve's x range
    /// and about six pixels of the current graph width wide. Its grid row is created when the
    /// marker event reaches axGsgraph321_RangeMarkerChanged.
    /// </summary>
    private void SetupDefaultPeakRangeMarkers()
    {
      try
      {
        double range = 6.0;
        int nCurves = axGsgraph321.NumberOfCurves;
        if (nCurves > 0)
        {
          int scanWidth  = axGsgraph321.Size.Width;
          IDSet2C1I dataset = axGsgraph321.get_DSHandles(1) as IDSet2C1I;
          double delta = dataset.Delta;
          double xStart = dataset.X0;
          double xEnd = xStart + (dataset.UsedPts - 1) * delta;
          double graphWidth = Math.Abs(xStart - xEnd);
          // Example: an x span of 3600 on a 720 pixel graph gives round(6 * 3600 / 720) = 30 x
          // units.
          double pointWidth = Math.Round(range * graphWidth / scanWidth);
          double middle = xStart + (xEnd - xStart) / 2.0;
          // Start is placed above End, keeping the higher-to-lower order the grid validation
          // expects.
          double start = middle + pointWidth / 2.0;
          double end = middle - pointWidth / 2.0;

          System.Drawing.Color color = includeRegionColor;
          axGsgraph321.SetRangeMarkerColor(OLECOLOR.FromColor(color));
          AddGraphRegionMarker(start, end, color);
        }
      }
      catch (System.Exception)
      { }
    }

    /// <summary>
    /// Adds a new include-coloured marker at the first curve's X0, about six pixels of graph width
    /// wide, for the user to drag into place. As with the default marker, its grid row comes from
    /// the marker event.
    /// </summary>
    private void AddPeakRangeMarker()
    {
      try
      {
        double range = 6.0;
        int nCurves = axGsgraph321.NumberOfCurves;
        if (nCurves > 0)
        {
          int scanWidth  = axGsgraph321.Size.Width;
          IDSet2C1I dataset = axGsgraph321.get_DSHandles(1) as IDSet2C1I;
          double delta = dataset.Delta;
          double xStart = dataset.X0;
          double xEnd = xStart + (dataset.UsedPts - 1) * delta;
          double graphWidth = Math.Abs(xStart - xEnd);
          double pointWidth = Math.Round(range * graphWidth / scanWidth);
          double start = xStart;
          // End is pointWidth below X0, so Start stays above End.
          double end = xStart - pointWidth;
          System.Drawing.Color color = includeRegionColor;
          AddGraphRegionMarker(start, end, color);
        }
      }
      catch (System.Exception)
      { }
    }

    /// <summary>
    /// Adds a region row for a marker the graph just created, using the marker index as ID and the
    /// marker's rounded edges. The row is classified against component peaks before it is added,
    /// its marker is recoloured to match, and it becomes the active and only selected row.
    /// </summary>
    private void AddGridRegionMarker(int nIndex, double start, double end, System.Drawing.Color color)
    {
      try
      {
        DataRow row = regionsTable.NewRow();
        row["ID"] = nIndex;
        row["Start"] = start;
        row["End"] = end;
        row["Color"] = color;
        row["OverrideComponentUpdate"] = false;
        string region = "";
        // A region matching any component peak is excluded; the matched component peaks become its
        // Region text.
        bool bInclude = !IsComponentPeakRegion(row, ref region);
        UpdateRegionIncludeState(row, bInclude, region);
        regionsTable.Rows.Add(row);
        // The row can be found in the grid only after it is in regionsTable, which is why the
        // selection follows Rows.Add.
        UltraGridRow gridRow = GetGridRow(nIndex);
        if (gridRow != null)
        {
          ultraGrid1.ActiveRow = gridRow;
          ultraGrid1.Selected.Rows.Clear();
          gridRow.Selected = true;
        }
        EnableSearchButton();
      }
      catch (System.Exception)
      { }
    }

    /// <summary>
    /// Adds one marker to the upper graph, boxing the values because the control takes them by
    /// reference. A return of -1 shows the localized message that the region exists, filled with
    /// the start and end.
    /// </summary>
    private void AddGraphRegionMarker(double start, double end, System.Drawing.Color color)
    {
      try
      {
        object oStart = start;
        object oEnd = end;
        object oColor = OLECOLOR.FromColor(color);
        int nIndex = axGsgraph321.AddRangeMarkers(ref oStart, ref oEnd, ref oColor);
        if (nIndex == -1)
        {
          string text = LString(ResIds.IDS_REGION_EXISTS);
          MessageBox.Show(string.Format(text, oStart, oEnd));
        }
      }
      catch (System.Exception)
      { }
    }

    /// <summary>
    /// Brings the region row for a moved or reselected marker up to date: new edges, include state
    /// and colour recomputed unless the user overrode them, the row selected, and the marker
    /// recoloured when its colour disagrees with the row. Grid selection events are off for the
    /// whole step so selecting the row does not select the marker again.
    /// </summary>
    private void UpdateGridRegionMarker(int nIndex, bool vbSelected, double start, double end, System.Drawing.Color color)
    {
      // Save flag state.
      bool bSaveState = handleGrid1SelectChangedEvent;

      // Set the flag state for the select change event handler.
      handleGrid1SelectChangedEvent = false;

      try
      {
        // Looks the row up by the ID primary key; an unknown index leaves the table untouched but
        // still refreshes the search button.
        DataRow row = regionsTable.Rows.Find(nIndex);
        if (row != null)
        {
          row["Start"] = start;
          row["End"] = end;
          string region = "";
          // For override rows the user's Include is kept and region stays empty; for the others
          // the new edges are matched against component peaks.
          bool bInclude = (Boolean)row["OverrideComponentUpdate"] ? (bool)row["Include"] : !IsComponentPeakRegion(row, ref region);
          System.Drawing.Color regionColor = includeRegionColor;
          if (!bInclude) regionColor = excludeRegionColor;
          // Rows whose Include the user set by hand keep it and their colour when the marker
          // moves. Their Region label is not recomputed.
          if (!(Boolean)row["OverrideComponentUpdate"])
          {
            row["Region"] = region;
            row["Color"] = regionColor;
            row["Include"] = bInclude;
          }

          // Select active row.
          UltraGridRow gridRow = GetGridRow(nIndex);
          if (gridRow != null)
          {
            ultraGrid1.Selected.Rows.Clear();
            ultraGrid1.ActiveRow = gridRow;
            gridRow.Selected = true;
          }

          // Update Region Marker.
          if (OLECOLOR.FromColor(color) != OLECOLOR.FromColor(regionColor))
          {
            // Save flag state.
            bool bSaveMarkerState = handleRangeMarkerChangedEvent;

            // Set the flag state for the ranage marker changed event handler.
            handleRangeMarkerChangedEvent = false;

            // Only the colour is rewritten, with the marker's current edges read back first;
            // marker events are off meanwhile so this does not call this method again.
            double xStart = 0.0;
            double xEnd = 0.0;
            int clr = 0;
            axGsgraph321.GetRangeMarkerValues(nIndex, ref xStart, ref xEnd, ref clr);
            axGsgraph321.SetRangeMarkerValues(nIndex, xStart, xEnd, OLECOLOR.FromColor(regionColor));

            // Restore flag state.
            handleRangeMarkerChangedEvent = bSaveMarkerState;
          }
        }
        EnableSearchButton();
      }
      catch (System.Exception)
      { }

      // Restore flag state.
      handleGrid1SelectChangedEvent = bSaveState;
    }

    /// <summary>
    /// Scans the region grid for the row whose ID text equals the marker index and returns the
    /// first match, or null when there is none.
    /// </summary>
    private UltraGridRow GetGridRow(int markerIndex)
    {
      UltraGridRow row = null;
      for (int i = 0; i < ultraGrid1.Rows.Count && row == null; i++)
      {
        if (markerIndex == int.Parse(ultraGrid1.Rows[i].Cells["ID"].Text))
          row = ultraGrid1.Rows[i];
      }
      return row;
    }

    /// <summary>
    /// Removes the active row's marker and row, then shifts down every ID above it so IDs again
    /// match marker indices. Example: with IDs 1 to 4, removing 2 turns 3 and 4 into 2 and 3. If no
    /// row stays active afterwards, the first row is selected.
    /// </summary>
    private void RemovePeakRangeMarker()
    {
      try
      {
        UltraGridRow row = ultraGrid1.ActiveRow;
        if (row != null)
        {
          int markerIndex = int.Parse(row.Cells["ID"].Text);
          axGsgraph321.RemoveRangeMarker(markerIndex);
          row.Delete(false);

          // Readjust table ID's and number of ranges.
          string search = string.Format("{0} > '{1}'", "ID", markerIndex);
          // The filter compares ID with a quoted literal, which the DataTable converts to the
          // integer column type before comparing.
          DataRow[] rows = regionsTable.Select(search);
          for (int i = 0; i < rows.Length; i++)
          { 
            int index = (int)rows[i]["ID"];
            rows[i]["ID"] = --index;
          }

          // Select first row if no row is active.
          UltraGridRow selectedRow = ultraGrid1.ActiveRow;
          // Row deletion can leave no active row, so the first remaining row is made active to
          // keep the remove button usable.
          if (selectedRow == null && ultraGrid1.Rows.Count > 0)
          {
            selectedRow = ultraGrid1.Rows[0];
            ultraGrid1.Selected.Rows.Clear();
            ultraGrid1.ActiveRow = selectedRow;
            selectedRow.Selected = true;
          }

          // Enable buttons.
          EnableRegionsButtons();
          EnableSearchButton();
        }
      }
      catch (System.Exception)
      { }
    }

    /// <summary>
    /// Deletes the row for a marker the graph has already removed, renumbering higher IDs as
    /// RemovePeakRangeMarker does, but without touching the graph.
    /// </summary>
    private void DeleteGridRegionMarker(int nIndex)
    {
      try
      {
        UltraGridRow row = GetGridRow(nIndex);
        if (row != null)
        {
          row.Delete(false);

          // Readjust table ID's and number of ranges.
          string search = string.Format("{0} > '{1}'", "ID", nIndex);
          DataRow[] rows = regionsTable.Select(search);
          for (int i = 0; i < rows.Length; i++)
          { 
            int index = (int)rows[i]["ID"];
            rows[i]["ID"] = --index;
          }

          // Select first row if no row is active.
          UltraGridRow selectedRow = ultraGrid1.ActiveRow;
          if (selectedRow == null && ultraGrid1.Rows.Count > 0)
          {
            selectedRow = ultraGrid1.Rows[0];
            ultraGrid1.Selected.Rows.Clear();
            ultraGrid1.ActiveRow = selectedRow;
            selectedRow.Selected = true;
          }

          // Enable buttons.
          EnableRegionsButtons();
          EnableSearchButton();
        }
      }
      catch (System.Exception)
      { }
    }

    /// <summary>
    /// Decides whether a region covers peaks of known components and builds a label of the matched
    /// ones. Source peaks within the region widened by peakToleranceX on both sides are taken from
    /// highest x down, and each is tried against the peaks of every component in the same window.
    /// Returns true as soon as any source peak matches, and the label lists each matched
    /// component's name followed by its matched peak labels. With no components, or no source peaks
    /// in the window, it returns false and the label is empty.
    /// </summary>
    private bool IsComponentPeakRegion(DataRow searchRegion, ref string labelMatchedComponentPeaks)
    {
      bool bReturn = false;
      try
      {
        double start = (double)searchRegion["Start"];
        double end = (double)searchRegion["End"];
        double tolX = peakToleranceX;
        double startPlusTolX = start + tolX;
        double endMinusTolX = end - tolX;

        // Example: Start 1010, End 990 and tolerance 5 select peaks with x strictly between 985
        // and 1015.
        string search = string.Format("{0} < '{1}' AND {2} > '{3}'", "PeakX", startPlusTolX, "PeakX", endMinusTolX);
        string sort = string.Format("{0} {1}", "PeakX", "DESC");
        DataRow[] sourceRows = sourceRegionsTable.Select(search, sort);

        Dictionary<int, int> matchCount = new Dictionary<int, int>();
        Dictionary<int, List<string>> matchDictionary = new Dictionary<int, List<string>>();
        for (int sourceIndex = 0; sourceIndex < sourceRows.Length; sourceIndex++)
        {
          DataRow sourceRow = sourceRows[sourceIndex];
          for (int i = 0; i < componentGraphSpectra.Count; i++)
          {
            // Check if component has any peaks within tolerance.
            List<string> componentPeakLabels = null;
            matchDictionary.TryGetValue(i, out componentPeakLabels);
            int componentPeakMatchIndex = 0;
            // Each component keeps a cursor in matchCount, so a component peak used by one source
            // peak is skipped for the next, lower source peak.
            matchCount.TryGetValue(i, out componentPeakMatchIndex);
            string id = componentGraphSpectra[i].DisplayName;
            search = string.Format("{0} = '{1}' AND {2} < '{3}' AND {4} > '{5}'", "ID", EscapeFilterValue(id),  "PeakX", startPlusTolX, "PeakX", endMinusTolX);
            DataRow[] componentRows = componentsRegionsTable.Select(search, sort);

            // A match advances the cursor past the matched peak and ends the loop for this
            // component; without a match the cursor stays where it was.
            bool bMatched = false;
            for (int j = 0; j < componentRows.Length && !bMatched; j++)
            {
              // Check if source peak falls into the component peak pass band.
              bMatched = SourcePeakMatchesComponentPeak(sourceRow, componentRows, ref componentPeakMatchIndex);
              if (bMatched)
              {
                string peakLabelString = string.Format("{0} ", componentRows[componentPeakMatchIndex]["Label"].ToString());
                if (componentPeakLabels == null)
                {
                  componentPeakLabels = new List<string>();
                  matchDictionary.Add(i, componentPeakLabels);
                }
                componentPeakLabels.Add(peakLabelString);
                componentPeakMatchIndex++;
                matchCount[i] = componentPeakMatchIndex;
                bReturn = true;
              }
            }
          }
        }

        string label = "";
        string separator = System.Threading.Thread.CurrentThread.CurrentCulture.TextInfo.ListSeparator + " ";
        // Components appear once each in the label, separated by the culture's list separator,
        // with their matched peak labels after the name.
        if (matchDictionary.Count > 0)
        {
          int[] keys = new int[matchDictionary.Count];
          matchDictionary.Keys.CopyTo(keys, 0);
          for (int i = 0; i < keys.Length; i++)
          {
            if (i > 0)
              label += separator;

            string name = string.Format("{0} ", componentGraphSpectra[keys[i]].DisplayName);
            List<string> peaks = matchDictionary[keys[i]];
            string peaksLabel = "";
            for (int j = 0; j < peaks.Count; j++)
            {
              peaksLabel += peaks[j];
            }
            label += string.Format("{0}{1}", name, peaksLabel);
          }
        }
        labelMatchedComponentPeaks = label;
      }
      catch (System.Exception)
      { }
      return bReturn;
    }

    /// <summary>
    /// Finds, from the cursor onward, the component peak closest in x to the source peak (the first
    /// one on ties) and accepts it when the x distance is within peakToleranceX and the width
    /// difference is within peakToleranceHalfHeightWidth times the component width. On success the
    /// cursor is set to the matched index; otherwise it is left unchanged. A cursor at or past the
    /// end of the array gives false.
    /// </summary>
    private bool SourcePeakMatchesComponentPeak(DataRow sourcePeak, DataRow[] componentPeaks, ref int componentPeakMatchIndex)
    {
      bool bReturn = false;
      try
      {
        // Get the closest component peak in x.
        int initialMatchIndex = componentPeakMatchIndex;
        int bestMatchIndex = initialMatchIndex;
        double minimumDifference = 0.0;
        double sourcePeakX = (double)sourcePeak["PeakX"];
        double refPeakX = 0.0;
        for (int i = initialMatchIndex; i < componentPeaks.Length; i++)
        {
          refPeakX = (double)componentPeaks[i]["PeakX"];
          double diff = Math.Abs(sourcePeakX - refPeakX);
          if (i == initialMatchIndex)
          {
            minimumDifference = diff;
            bestMatchIndex = i;
          }
          else
          {
            if (diff < minimumDifference)
            {
              minimumDifference = diff;
              bestMatchIndex = i;
            }
          }
        }

        // Check source peak x against component peak pass band.
        if (bestMatchIndex < componentPeaks.Length)
        {
          DataRow componentPeak = componentPeaks[bestMatchIndex];
          refPeakX = (double)componentPeak["PeakX"];
          double difference = Math.Abs(sourcePeakX - refPeakX);
          // Example: source x 1003 against component x 1000 is a distance of 3, within a tolerance
          // of 5, so the widths are checked next.
          if (difference <= peakToleranceX)
          {
            // Check source peak width against component peak pass band.
            double sourcePeakWidth = (double)sourcePeak["HalfHeightPeakWidth"];
            double refPeakWidth = (double)componentPeak["HalfHeightPeakWidth"];
            double diff = Math.Abs(sourcePeakWidth - refPeakWidth);
            // The width tolerance scales with the component peak, so wider component peaks accept
            // larger width differences.
            double toleranceWidth = refPeakWidth * peakToleranceHalfHeightWidth;
            bReturn = (diff <= toleranceWidth);
            if (bReturn)
              componentPeakMatchIndex = bestMatchIndex;
          }
        }
      }
      catch (System.Exception)
      { }
      return bReturn;
    }

    /// <summary>
    /// Recomputes every region after the component set changes and redraws all upper markers from
    /// the table. Rows without an override are matched against component peaks again; override rows
    /// keep their Include and get overrideLabel as their Region text. The graph's markers are
    /// cleared and re-added in one call from the row order, then the active row, or ID 1 when none
    /// is active, is selected.
    /// </summary>
    private void UpdateRegionsIncludeState()
    {
      try
      {
        int nMarkers = regionsTable.Rows.Count;
        if (nMarkers > 0)
        {
          double[] xStart = new double[nMarkers];
          double[] xEnd = new double[nMarkers];
          uint[] colors = new uint[nMarkers];

          for (int i = 0; i < nMarkers; i++)
          {
            DataRow row = regionsTable.Rows[i];
            // Starts as overrideLabel, so override rows keep that text; for the others
            // IsComponentPeakRegion replaces it.
            string region = overrideLabel;
            bool bInclude = (bool)row["Include"];
            bool bOverride = (bool)row["OverrideComponentUpdate"];
            if (!bOverride)
              bInclude = !IsComponentPeakRegion(row, ref region);
            row["Region"] = region;
            System.Drawing.Color regionColor = includeRegionColor;
            if (!bInclude) regionColor = excludeRegionColor;
            row["Color"] = regionColor;
            row["Include"] = bInclude;
            xStart[i] = (double)row["Start"];
            xEnd[i] = (double)row["End"];
            colors[i] = OLECOLOR.FromColor(regionColor);
          }

          // Actualiza range markers.
          bool bSave = handleRangeMarkerChangedEvent;
          handleRangeMarkerChangedEvent = false;
          // Marker events are off while markers are cleared and re-added, so they do not delete or
          // add grid rows.
          axGsgraph321.ClearRangeMarkers();
          object oXStart = xStart;
          object oXEnd = xEnd;
          object oColor = colors;
          axGsgraph321.AddRangeMarkers(ref oXStart, ref oXEnd, ref oColor);
          handleRangeMarkerChangedEvent = bSave;

          // Select active row.
          UltraGridRow row1 = ultraGrid1.ActiveRow;
          // Without an active row the first region by ID is selected.
          if (row1 == null)
            row1 = GetGridRow(1);
          if (row1 != null)
          {
            ultraGrid1.Selected.Rows.Clear();
            ultraGrid1.ActiveRow = row1;
            row1.Selected = true;
          }
        }
      }
      catch (System.Exception)
      { }
    }

    /// <summary>
    /// Writes a region's label, include flag and colour into the row, then recolours its marker
    /// when needed, with marker events off throughout.
    /// </summary>
    private void UpdateRegionIncludeState(DataRow row, bool include, string label)
    {
      // Save flag state.
      bool bSaveState = handleRangeMarkerChangedEvent;

      // Set the flag state for the ranage marker changed event handler.
      handleRangeMarkerChangedEvent = false;

      try
      {
        System.Drawing.Color color = includeRegionColor;
        if (!include) color = excludeRegionColor;
        row["Region"] = label;
        row["Include"] = include;
        row["Color"] = color;
        int index = (int)row["ID"];
        SetGraphRegionIncludeState(index, include);
      }
      catch (System.Exception)
      { }

      // Restore flag state.
      handleRangeMarkerChangedEvent = bSaveState;
    }

    /// <summary>
    /// Redraws the lower graph's markers as the merged search regions of all component peaks, all
    /// in the exclude colour. Regions come from componentsRegionsTable in order of descending Start
    /// and are merged through AddRegionDefinition. Markers are cleared first, so regions of removed
    /// components disappear, and with no component peaks the graph is left with none.
    /// </summary>
    private void UpdateComponentRegions()
    {
      try
      {
        List<RegionDefinition> regions = new List<RegionDefinition>();
        string search = "";
        string sort = string.Format("{0} {1}", "Start", "DESC");
        // An empty filter with a sort string selects every row in that order.
        DataRow[] rows = componentsRegionsTable.Select(search, sort);
        for (int i = 0; i < rows.Length; i++)
        {
          double start = (double)rows[i]["regionStart"];
          double end = (double)rows[i]["regionEnd"];
          AddRegionDefinition(regions, start, end);
        }

        // Update range markers.
        axGsgraph322.ClearRangeMarkers();
        // Sets the marker colour for the lower graph before adding; each marker also gets the
        // exclude colour below.
        axGsgraph322.SetRangeMarkerColor(OLECOLOR.FromColor(excludeRegionColor));
        int nMarkers = regions.Count;
        if (nMarkers > 0)
        {
          double[] starts = new double[nMarkers];
          double[] ends = new double[nMarkers];
          uint[] colors = new uint[nMarkers];
          for (int i = 0; i < regions.Count; i++)
          {
            starts[i] = regions[i].Start;
            ends[i] = regions[i].End;
            colors[i] = OLECOLOR.FromColor(excludeRegionColor);
          }
          object oStarts = starts;
          object oEnds = ends;
          object oColors = colors;
          axGsgraph322.AddRangeMarkers(ref oStarts, ref oEnds, ref oColors);
        }

        // Redraw graph 2 with the updated regions.
        axGsgraph322.Update();
      }
      catch (System.Exception)
      { }
    }

    /// <summary>
    /// Adds a region to the list, merging it with existing regions that contain either of its ends;
    /// regions hold Start at or above End. The merged region spans the outer ends of the regions it
    /// touches, those regions are removed, and the merged one is appended. Example: with
    /// [1010..990] present, adding 995..980 finds 995 inside it, removes it and appends
    /// [1010..980].
    /// </summary>
    private void AddRegionDefinition(List<RegionDefinition> regions, double start, double end)
    {
      try
      {
        int startInRange = -1;
        int endInRange = -1;
        for (int i = 0; i < regions.Count; i++)
        {
          // An existing region contains a value when its Start is at or above it and its End at or
          // below it; only regions containing an end of the new region are merged.
          if (regions[i].Start >= start && regions[i].End <= start)
            startInRange = i;
          if (regions[i].Start >= end && regions[i].End <= end)
            endInRange = i;
        }

        double mergedStart = start;
        double mergedEnd = end;
        if (startInRange >= 0)
          mergedStart = regions[startInRange].Start;
        if (endInRange >= 0)
          mergedEnd = regions[endInRange].End;

        // Removing the higher index first keeps the lower index valid; when both ends fall in the
        // same region it is removed once.
        if (startInRange == endInRange && startInRange >= 0)
          regions.RemoveAt(startInRange);
        else if (startInRange < endInRange)
        {
          if (endInRange >= 0) regions.RemoveAt(endInRange);
          if (startInRange >= 0) regions.RemoveAt(startInRange);
        }
        else
        {
          if (startInRange >= 0) regions.RemoveAt(startInRange);
          if (endInRange >= 0) regions.RemoveAt(endInRange);
        }

        RegionDefinition region = new RegionDefinition(mergedStart, mergedEnd);
        regions.Add(region);
      }
      catch (System.Exception)
      { }
    }

    /// <summary>
    /// Sets a marker's colour from its include state, keeping its edges, and redraws the upper
    /// graph only when the colour actually changes. Marker events are off meanwhile so the
    /// recolouring does not update the grid again.
    /// </summary>
    private void SetGraphRegionIncludeState(int index, bool bInclude)
    {
      // Save flag state.
      bool bSaveState = handleRangeMarkerChangedEvent;

      // Set the flag state for the ranage marker changed event handler.
      handleRangeMarkerChangedEvent = false;

      try
      {
        // Save color value for region.
        uint color = OLECOLOR.FromColor(includeRegionColor);
        if (!bInclude)
          color = OLECOLOR.FromColor(excludeRegionColor);

        // Update range marker attributes.
        double start = 0.0;
        double end = 0.0;
        int clr = 0;
        axGsgraph321.GetRangeMarkerValues(index, ref start, ref end, ref clr);
        // The stored colour comes back as an int, so the wanted colour is cast for the comparison.
        if ((int)color != clr)
        {
          // Update range marker color if any changes were made.
          axGsgraph321.SetRangeMarkerValues(index, start, end, color);
          axGsgraph321.Update();
        }
      }
      catch (System.Exception)
      { }

      // Restore flag state.
      handleRangeMarkerChangedEvent = bSaveState;
    }

    /// <summary>
    /// Shows the header Tag text as a tooltip when the pointer enters a column header of the region
    /// grid.
    /// </summary>
    private void ultraGrid1_MouseEnterElement(object sender, UIElementEventArgs e)
    {
      try
      {
        if (e != null)
        {
          if (e.Element != null)
            this.SetGridInCellBehaviour(ultraGrid1, e.Element);
        }
      }
      catch (System.Exception)
      { }
    }

    private void ultraGrid2_MouseEnterElement(object sender, UIElementEventArgs e)
    {
      try
      {
        if (e != null)
        {
          if (e.Element != null)
            this.SetGridInCellBehaviour(ultraGrid2, e.Element);
        }
      }
      catch (System.Exception)
      { }
    }

    /// <summary>
    /// Assigns the tooltip for a control unless a grid cell is being edited, then switches the
    /// tooltip manager off and on after the new text is set.
    /// </summary>
    private void SetTooltip(Control control, string tooltipText)
    {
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
    /// True when the active cell of either grid is in edit mode.
    /// </summary>
    private bool IsInEditMode
    {
      get
      {
        bool bInEditMode = false;
        if (ultraGrid1.ActiveCell != null)
          if (ultraGrid1.ActiveCell.IsInEditMode)
            bInEditMode = true;
        if (ultraGrid2.ActiveCell != null)
          if (ultraGrid2.ActiveCell.IsInEditMode)
            bInEditMode = true;
        return bInEditMode;
      }
    }

    /// <summary>
    /// Reacts only to header elements: the hovered column's header Tag, filled with localized
    /// tooltips in the grid setup methods, becomes the grid's tooltip, and a header without a Tag
    /// clears it.
    /// </summary>
    private void SetGridInCellBehaviour(UltraGrid grid, UIElement e)
    {
      if (e.GetType() == typeof(HeaderUIElement))
      {
        UltraGridColumn column = e.GetContext(typeof(UltraGridColumn)) as UltraGridColumn;
        if (column != null)
        {
          if (grid.Rows.Band.Columns[column.Index].Header.Tag != null)
            SetTooltip(grid, grid.Rows.Band.Columns[column.Index].Header.Tag.ToString());
          else
            SetTooltip(grid, "");
        }
      }
    }

    /// <summary>
    /// Replaces all regions with one region per source peak, using each peak's search region as its
    /// edges and IDs 1 to n. Every region is matched against component peaks, so regions over known
    /// component peaks are still added but excluded. All markers are added in one call with both
    /// event flags off, then the flags are set back to true and the region with ID 1 is selected.
    /// </summary>
    private void SetupUnknownPeakRegions()
    {
      try
      {
        handleGrid1SelectChangedEvent = false;
        handleRangeMarkerChangedEvent = false;

        // Clear any range markers.
        ClearAllRangeMarkers();

        // Setup unknown peak regions in regions table and graph range markers.
        int numRegions = sourceRegionsTable.Rows.Count;
        if (numRegions > 0)
        {
          double[] xStart = new double[numRegions];
          double[] xEnd = new double[numRegions];
          uint[] colors = new uint[numRegions];
          // Row i gets ID i+1, so IDs follow the order of sourceRegionsTable and match the indices
          // the graph gives the markers added in this single call.
          for (int i = 0; i < numRegions; i++)
          {
            DataRow row = sourceRegionsTable.Rows[i];
            DataRow regionRow = regionsTable.NewRow();
            // IsComponentPeakRegion reads only Start and End from the row, so the row can be
            // classified before it is added to the table.
            regionRow["ID"] = i + 1;
            regionRow["Start"] = (double)row["regionStart"];
            regionRow["End"] = (double)row["regionEnd"];
            regionRow["OverrideComponentUpdate"] = false;
            string region = "";
            bool bInclude = !IsComponentPeakRegion(regionRow, ref region);
            System.Drawing.Color regionColor = includeRegionColor;
            if (!bInclude) regionColor = excludeRegionColor;
            regionRow["Region"] = region;
            regionRow["Include"] = bInclude;
            regionRow["Color"] = regionColor;
            regionsTable.Rows.Add(regionRow);
            xStart[i] = (double)row["regionStart"];
            xEnd[i] = (double)row["regionEnd"];
            colors[i] = OLECOLOR.FromColor(regionColor);
          }

          object oXStart = xStart;
          object oXEnd = xEnd;
          object oColors = colors;
          axGsgraph321.AddRangeMarkers(ref oXStart, ref oXEnd, ref oColors);
        }

        // Activate the first range marker.
        handleGrid1SelectChangedEvent = true;
        // Both flags are set to true here rather than restored, so later marker and selection
        // events are handled again.
        handleRangeMarkerChangedEvent = true;
        UltraGridRow row1 = GetGridRow(1);
        if (row1 != null)
        {
          ultraGrid1.ActiveRow = row1;
          ultraGrid1.Selected.Rows.Clear();
          row1.Selected = true;
        }
      }
      catch (System.Exception)
      {
        // On any failure all markers and region rows are cleared, so no half-built set remains.
        ClearAllRangeMarkers();
      }
    }

    private void ClearAllRangeMarkers()
    {
      try
      {
        // Clear all range markers.
        int nMarkers = axGsgraph321.GetRangeMarkerCount();
        // Markers are removed from the last index down to 1, so each removal takes the last marker
        // present and the indices still to be removed keep their positions.
        for (int i = nMarkers; i > 0; i--)
          axGsgraph321.RemoveRangeMarker(i);

        // Clear regions table.
        regionsTable.Clear();
      }
      catch (System.Exception)
      { }
    }

    /// <summary>
    /// Rebuilds the regions from all source peaks and refreshes the search button, which stays
    /// disabled when every new region matched a component peak.
    /// </summary>
    private void unmatchedRegionsButton_Click(object sender, EventArgs e)
    {
      try
      {
        // Setup regions that are not matched to known component peaks.
        SetupUnknownPeakRegions();

        // Enable/disable bottom panel.
        EnableSearchButton();
      }
      catch (System.Exception)
      {}
    }
    #endregion  Graph/Grid Management...
  }
}
