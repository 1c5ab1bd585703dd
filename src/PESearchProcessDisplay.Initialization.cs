/*
 * Builds and restores a search-results control that pairs a best-hits grid with a grid of searched
 * references, plus a graph control. The constructor loads localized labels, creates the two
 * DataViews and applies current permissions. InitializeLayouts then binds the grids to the
 * SearchBestHits and SearchDetails tables of the transform's process result. It then either builds
 * and saves a fresh default layout, applies the default layout, or loads the layout stored for the
 * graph plugin. A static constructor fills errorMap so that search error codes resolve to resource
 * string IDs.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.ComponentModel;
using System.Data;
using System.Reflection;
using System.IO;
using System.Windows.Forms;

using Dralaren.GarmeNex.Support;
using Dralaren.GarmeNex.MSControls;
using Dralaren.GarmeNex.MSInterfaces;

using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;
using AxGSGRAPH32Lib;
using PEDATASERVERLib;

namespace Dralaren.GarmeNex.MSSearchProcess
{
    #region PESearchProcessDisplay

    public partial class PESearchProcessDisplay : System.Windows.Forms.UserControl, IMSLayout, IMSReportGenerator, IMSPrintReport, IUIElementDrawFilter
    {
        #region Private Fields

        /// <summary>
        /// Identifier of the hosting tab, read and written only through TabID; empty until
        /// assigned.
        /// </summary>
        private string tabID = "";

        private string statusFormat = "";
        private String detailsColumnChooserTooltip = "";
        private String besthitColumnChooserTooltip = "";
        private bool bCopyAllowed = true;

        /// <summary>
        /// Splitter distances read once from the default layout row in InitializeLayouts; -1
        /// remains when no default row was found or its value did not parse as an integer.
        /// </summary>
        private int defaultHorizontalDistance = -1;
        private int defaultVerticalDistance = -1;
        private int defaultVerticalDistance2 = -1;

        #endregion

        #region IMSLayout interface
        /// <summary>
        /// Only the save flag is consulted. When it is true, the current layout is stored under the
        /// graph plugin's ID through the two-argument overload; saveData has no effect here.
        /// </summary>
        public void SaveLayout(bool save, bool saveData)
        {
            if (save)
            {
                SaveLayout(graphPlugin.ID, false);
            }
        }
        #endregion

        /// <summary>
        /// Runs once for the type before first use, so errorMap is filled a single time and shared
        /// by every instance of the control.
        /// </summary>
        static PESearchProcessDisplay()
        {
            // error mapping note: to be compatible with PEDATASERVER.CPP -1 is to be used for invalid reference
            errorMap[SearchErrorCode.InvalidReference] = ResIds.IDS_SEARCH_ERROR_INVALID_REFERENCE;
            errorMap[SearchErrorCode.DsInvalid] = ResIds.IDS_SEARCH_WARN_DSINVALID;
            errorMap[SearchErrorCode.DsIncompatible] = ResIds.IDS_SEARCH_ERROR_INCOMPATIBLE;
            errorMap[SearchErrorCode.InvalidRange] = ResIds.IDS_SEARCH_ERROR_INVALID_RANGE;
            errorMap[SearchErrorCode.XAxisIsNotValid] = ResIds.IDS_SEARCH_ERROR_XAXIS_INVALID;
            errorMap[SearchErrorCode.DeltaDifferent] = ResIds.IDS_SEARCH_ERROR_DELTA_DIFFERENT;
            errorMap[SearchErrorCode.DsNoIntersect] = ResIds.IDS_SEARCH_ERROR_NO_INTERSECT;
            errorMap[SearchErrorCode.InvalidNoPoints] = ResIds.IDS_SEARCH_ERROR_INVALID_NO_POINTS;
            errorMap[SearchErrorCode.NoSpace] = ResIds.IDS_SEARCH_ERROR_NO_SPACE;
            errorMap[SearchErrorCode.TooFewPoints] = ResIds.IDS_SEARCH_ERROR_TOO_FEW_POINTS;
        }

        /// <summary>
        /// Order matters here: localString must exist before the labels are localized, and both
        /// DataViews exist before any layout code binds them to the grids.
        /// </summary>
        public PESearchProcessDisplay()
        {
            // Resource strings are looked up in the first module of the executing assembly, so
            // they come from this assembly's own resources.
            localString = new ModuleLocalString(System.Reflection.Assembly.GetExecutingAssembly().GetModules()[0]);
            sourceView = new DataView();
            detailView = new DataView();

            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
            // Captures the synchronization context of the constructing thread, or creates a
            // Windows Forms one when none is current, so SynchContext can later post work back to
            // this UI thread.
            _context = System.Threading.SynchronizationContext.Current ?? new WindowsFormsSynchronizationContext();

            this.resultsLabel.Text = localString.LString(ResIds.IDS_PROCESS_SOURCE_SEARCH_RESULTS, "Source Spectra Search Results:");
            this.detailsLabel.Text = localString.LString(ResIds.IDS_PROCESS_DETAILS_SEARCH_RESULTS, "Searched references:");

            // Calling the handler directly with null arguments applies the current permissions at
            // once, instead of waiting for the first change event.
            PermissionsChanged_EventHandler(null, null);

            // Subscribes to a static event, so the event holds a delegate to this control for as
            // long as the subscription stays in place.
            PECommandEnabler.PermissionsChanged += new EventHandler(PermissionsChanged_EventHandler);
        }

        #region Properties

        public System.Threading.SynchronizationContext SynchContext
        {
            get { return _context; }
        }   

        public IMSTransformUI TransformUI
        {
            get { return transformUI; }
            set { transformUI = value; }
        }

        /// <summary>
        /// The getter returns the field whether or not it is null. The setter also recomputes
        /// parentIsSingleGraph.
        /// </summary>
        public IMSPlugin GraphPlugin
        {
            get
            {
                if (graphPlugin != null)
                {
                    return graphPlugin;
                }
                return null;
            }
            set
            {
                graphPlugin = value;
                IMSGraph graph = graphPlugin as IMSGraph;
                if (graph != null)
                {
                    // True whenever the graph's parent plugin ID is anything other than this fixed
                    // GUID string; the comparison is an exact, case-sensitive string match.
                    parentIsSingleGraph = (graph.ParentPluginID != "59e77e27-f9e9-11da-99d7-00142250015e");
                }
                else
                {
                    // A value that is not an IMSGraph, including null, always clears
                    // parentIsSingleGraph.
                    parentIsSingleGraph = false;
                }
            }
        }

        public IMSPlugin ProcessPlugin
        {
            get
            {
                if (processPlugin != null)
                {
                    return processPlugin;
                }
                return null;
            }
            set { processPlugin = value; }
        }

        public string TabID
        {
            get { return tabID; }
            set { tabID = value; }
        }

        /// <summary>
        /// Write-only: the spectra list can be handed in but not read back through this property.
        /// </summary>
        public List<NamedIDSet2C1I> SourceGraphSpectra
        {
            set { sourceGraphSpectra = value; }
        }

        /// <summary>
        /// Exposes the hosted ActiveX graph control so other code can draw into it.
        /// </summary>
        public AxGsgraph32 Gsgraph32
        {
            get { return axGsgraph321; }
        }

        #endregion

        /// <summary>
        /// Requires transformUI to be set, because SetupDataViews reads its ProcessResult. Without
        /// a process plugin, a graph plugin or a layout store, no layout rows are fetched, so on
        /// the first call the fresh-layout branch runs.
        /// </summary>
        private void InitializeLayouts()
        {
            if (processPlugin != null &&
                graphPlugin != null)
            {
                IMSLayoutStore store = processPlugin as IMSLayoutStore;
                if (store != null)
                {
                    // The default layout row is fetched only once per control; later calls reuse
                    // the cached row and the splitter defaults parsed from it.
                    if (defaultLayoutRow == null)
                    {
                        defaultLayoutRow = store.GetDefaultLayout();
                        if (defaultLayoutRow != null)
                        {
                            int value;
                            // A DBNull cell yields an empty string from ToString, TryParse fails
                            // and the default distance stays at -1.
                            if (int.TryParse(defaultLayoutRow["HorizontalSplitter"].ToString(), out value))
                            {
                                defaultHorizontalDistance = value;
                            }
                            if (int.TryParse(defaultLayoutRow["VerticalSplitter"].ToString(), out value))
                            {
                                defaultVerticalDistance = value;
                            }
                            if (int.TryParse(defaultLayoutRow["VerticalSplitter2"].ToString(), out value))
                            {
                                defaultVerticalDistance2 = value;
                            }
                        }
                    }

                    // Unlike the default row, the per-graph layout row is fetched again on every
                    // call, keyed by the graph plugin's ID.
                    layoutRow = store.GetLayout(graphPlugin.ID);
                }
            }

            // Grids are bound before any layout step, because the layout code indexes grid columns
            // by name and those columns only exist once a data source is set.
            SetupDataViews();
            InitializeCustomFieldsControl();

            if (defaultLayoutRow == null)
            {
                InitializeNewLayout();

                // With no default layout, the freshly built layout is saved under the default
                // layout ID. The early return skips SetNewCreatedColumns, since
                // InitializeResultsGridLayout already hides those columns.
                SaveLayout(PESearchProcessPlugin.defaultLayoutID, true);
                return;
            }
            else if (layoutRow == null)
            {
                // With a default layout but none for this graph, the default is applied and the
                // details row matching this graph's hit in the parent is selected.
                LoadDefaultLayout();

                SetupChildSelectionAsParent();
            }
            else
            {
                LoadLayout();
            }

            // Runs after a loaded or default layout, so these two columns end up hidden and out of
            // the column chooser even if the layout showed them.
            SetNewCreatedColumns();
        }

        /// <summary>
        /// Each column is touched only if the bound table supplied it; absent columns are skipped
        /// without error.
        /// </summary>
        private void SetNewCreatedColumns()
        {
            if (resultsGrid.Rows.Band.Columns.Exists(SearchBestHitIDs.StepVisibilityFlag))
            {
                UltraGridColumn col = resultsGrid.Rows.Band.Columns[SearchBestHitIDs.StepVisibilityFlag];
                col.Hidden = true;
                col.ExcludeFromColumnChooser = ExcludeFromColumnChooser.True;
            }
            if (resultsGrid.Rows.Band.Columns.Exists(SearchBestHitIDs.SearchError))
            {
                UltraGridColumn col = resultsGrid.Rows.Band.Columns[SearchBestHitIDs.SearchError];
                col.Hidden = true;
                col.ExcludeFromColumnChooser = ExcludeFromColumnChooser.True;
            }
        }

        /// <summary>
        /// The results grid is bound before SetupDetailView, which reads resultsGrid.ActiveRow. The
        /// details grid is bound only after its filter and sort are set. A null process result or
        /// data set leaves both grids unbound.
        /// </summary>
        private void SetupDataViews()
        {
            IMSProcessResult processResult = this.transformUI.ProcessResult;
            if (processResult != null)
            {
                DataSet ds = processResult.Result;
                if (ds != null)
                {
                    DataTable dt = ds.Tables["SearchBestHits"];
                    sourceView.Table = dt;
                    this.resultsGrid.DataSource = sourceView;

                    DataTable dt2 = ds.Tables["SearchDetails"];
                    detailView.Table = dt2;

                    SetupDetailView();

                    this.detailsGrid.DataSource = detailView;
                }
            }
        }

        /// <summary>
        /// Looks up the parent plugin through HostApplication. It takes the first best-hit row in
        /// the parent's Search result whose Operand is this graph's ID, then selects the details
        /// row with the same HitSpectrumID.
        /// </summary>
        private void SetupChildSelectionAsParent()
        {
            //retrieve parent spectrum
            IMSGraphProcessResults graph = graphPlugin.HostApplication.FindPlugin(graphPlugin.ParentID) as IMSGraphProcessResults;
            if (graph != null)
            {
                // Assumes the parent has a "Search" result whose data set contains a
                // SearchBestHits table.
                IMSProcessResult processResult = graph.ProcessResult("Search");
                DataTable dt = processResult.Result.Tables["SearchBestHits"];

                // For a graph ID of abc this yields the filter Operand = 'abc', matched by
                // DataTable.Select.
                string searchFilter = string.Format(@"{0} = '{1}'", "Operand", graphPlugin.ID);

                DataRow[] drs = dt.Select(searchFilter);
                if (drs.Length > 0)
                {
                    DataRow dr = drs[0];
                    String hitSpectrumID = dr["HitSpectrumID"].ToString();

                    //search for row with hit spectrum id
                    UltraGridRow row = null;
                    // Linear scan over the details grid rows; the row == null condition stops it
                    // at the first match, so duplicate hit IDs resolve to the earliest row.
                    for (int i = 0; i < detailsGrid.Rows.Count && row == null; i++)
                    {
                        UltraGridRow curRow = detailsGrid.Rows[i];
                        if (curRow.Cells["HitSpectrumID"].Value.ToString() == hitSpectrumID)
                        {
                            row = curRow;
                        }
                    }
                    // When no row matches, the existing selection is left untouched.
                    if (row != null)
                    {
                        ClearDetailsGridSelection();
                        row.Activate();
                        row.Selected = true;
                    }
                }
            }
        }

        /// <summary>
        /// Without an active results row, the filter and sort keep whatever values they had before.
        /// </summary>
        private void SetupDetailView()
        {
            UltraGridRow activeRow = resultsGrid.ActiveRow;
            if (activeRow != null)
            {
                string searchId = activeRow.Cells["SearchID"].Value.ToString();

                // For SearchID 7 the filter becomes SearchID= '7', so only references from that
                // search remain visible.
                StringBuilder filter = new StringBuilder();
                filter.Append("SearchID");
                filter.Append("= '");
                filter.Append(searchId);
                filter.Append("'");

                detailView.RowFilter = filter.ToString();
                // Highest correlation first, so the best match leads the details grid.
                detailView.Sort = @"HitCorrelation DESC";
            }
        }
        /// <summary>
        /// Returns the first selected results row, or null when nothing is selected; this can
        /// differ from the active row that SetupDetailView uses.
        /// </summary>
        private UltraGridRow SelectedResultGridRow
        {
            get
            {
                UltraGridRow row = null;
                if (resultsGrid.Selected.Rows.Count > 0)
                {
                    row = resultsGrid.Selected.Rows[0];
                }
                return row;
            }
        }

        /// <summary>
        /// Any exception is caught and discarded, so a failure part way through skips the remaining
        /// steps and leaves earlier settings in place.
        /// </summary>
        private void InitializeNewLayout()
        {
            try
            {
                InitializeResultsGridLayout();
                InitializeDetailsGridLayout();

                // Splitters are set from the control's width, truncated by the cast: a width of
                // 1000 gives 400 and 750.
                splitContainer2.SplitterDistance = (int)(this.Width * 0.40);
                splitContainer3.SplitterDistance = (int)(this.Width * 0.75);
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Indexes columns by name, so every unconditional name here must exist in the bound
        /// SearchBestHits table. Only StepVisibilityFlag and SearchError are checked with Exists
        /// first. Each Header.Tag carries the column's tooltip text.
        /// </summary>
        private void InitializeResultsGridLayout()
        {
            this.resultsLabel.Text = localString.LString(ResIds.IDS_PROCESS_SOURCE_SEARCH_RESULTS, "Source Spectra Search Results:");

            UltraGridColumn column = resultsGrid.Rows.Band.Columns["SearchID"];
            String caption = localString.LString(ResIds.IDS_COLUMN_SEARCH_ID, "SearchID");
            column.Header.Caption = caption;
            column.Hidden = true;
            column.ExcludeFromColumnChooser = ExcludeFromColumnChooser.True;

            column = resultsGrid.Rows.Band.Columns["GraphID"];
            caption = localString.LString(ResIds.IDS_COLUMN_GRAPH_ID, "GraphID");
            column.Header.Caption = caption;
            column.Hidden = true;
            column.ExcludeFromColumnChooser = ExcludeFromColumnChooser.True;

            column = resultsGrid.Rows.Band.Columns["Operand"];
            caption = localString.LString(ResIds.IDS_COLUMN_OPERAND_GUID, "Operand");
            column.Header.Caption = caption;
            column.Hidden = true;
            column.ExcludeFromColumnChooser = ExcludeFromColumnChooser.True;

            // Name(ID) stays visible and is excluded from the column chooser, so the user cannot
            // hide it.
            column = resultsGrid.Rows.Band.Columns["Name(ID)"];
            caption = GlobalStrings.LString(GlobalStringId.tagSPECTRUM);
            column.Header.Caption = caption;      //spectrum set name(ID)
            column.ExcludeFromColumnChooser = ExcludeFromColumnChooser.True;
            column.CellAppearance.TextTrimming = TextTrimming.EllipsisCharacter;
            String tooltip = localString.LString(ResIds.IDS_TOOLTIP_RESULT_NAME);//Search for these spectra
            column.Header.Tag = tooltip;

            // Hidden by default but still offered in the column chooser, so the user can bring it
            // back; the same holds for the other hidden columns not excluded below.
            column = resultsGrid.Rows.Band.Columns["Description"];
            caption = GlobalStrings.LString(GlobalStringId.IDS_TAG_DESCRIPTION);
            column.Header.Caption = caption;//Spectrum set description
            column.Hidden = true;
            tooltip = localString.LString(ResIds.IDS_TOOLTIP_RESULT_DESCRIPTION);//Search description
            column.Header.Tag = tooltip;

            column = resultsGrid.Rows.Band.Columns["SearchRange"];
            caption = localString.LString(ResIds.IDS_COLUMN_RANGE, "Start");
            column.Header.Caption = caption;//Start value of the spectrum
            column.Hidden = true;
            tooltip = localString.LString(ResIds.IDS_TOOLTIP_RESULT_RANGE);//start of search
            column.Header.Tag = tooltip;

            column = resultsGrid.Rows.Band.Columns["RowID"];
            caption = localString.LString(ResIds.IDS_COLUMN_ROW_ID, "RowID");
            column.Header.Caption = caption;
            column.Hidden = true;
            column.ExcludeFromColumnChooser = ExcludeFromColumnChooser.True;

            column = resultsGrid.Rows.Band.Columns["HitSpectrumID"];
            caption = localString.LString(ResIds.IDS_COLUMN_BEST_HIT, "Best Hit");
            column.Header.Caption = caption;//The spectrum id of the best search hit
            column.CellAppearance.TextTrimming = TextTrimming.EllipsisCharacter;
            tooltip = localString.LString(ResIds.IDS_TOOLTIP_RESULT_BEST_MATCH);//The reference name(NMR) of the best search hit
            column.Header.Tag = tooltip;

            column = resultsGrid.Rows.Band.Columns["HitDescription"];
            caption = localString.LString(ResIds.IDS_COLUMN_BEST_HIT_DESCRIPTION, "Best Hit Description");
            column.Header.Caption = caption;
            tooltip = localString.LString(ResIds.IDS_TOOLTIP_RESULT_BEST_HIT_DESCRIPTION);//The description of the best hit of all searches
            column.Header.Tag = tooltip;
            column.ExcludeFromColumnChooser = ExcludeFromColumnChooser.True;

            column = resultsGrid.Rows.Band.Columns["HitCorrelation"];
            caption = localString.LString(ResIds.IDS_COLUMN_BEST_HIT_CORRELATION, "Best Hit Correlation");
            column.Header.Caption = caption;
            column.Hidden = true;
            tooltip = localString.LString(ResIds.IDS_TOOLTIP_RESULT_BEST_HIT_CORRELATION);//The correlation of the best search hit
            column.Header.Tag = tooltip;

            column = resultsGrid.Rows.Band.Columns["LibraryName"];
            caption = localString.LString(ResIds.IDS_COLUMN_LIBRARY_NAME, "Library Name");
            column.Header.Caption = caption;
            column.Hidden = true;
            tooltip = localString.LString(ResIds.IDS_TOOLTIP_RESULT_LIBRARY_NAME);
            column.Header.Tag = tooltip;

            column = resultsGrid.Rows.Band.Columns["LibraryPath"];
            caption = localString.LString(ResIds.IDS_COLUMN_LIBRARY_PATH, "Library Path");
            column.Header.Caption = caption;
            column.CellAppearance.TextTrimming = TextTrimming.EllipsisCharacter;
            column.Hidden = true;
            tooltip = localString.LString(ResIds.IDS_TOOLTIP_RESULT_LIBRARY_PATH);
            column.Header.Tag = tooltip;

            column = resultsGrid.Rows.Band.Columns["LibraryDescription"];
            caption = localString.LString(ResIds.IDS_COLUMN_LIBRARY_DESCRIPTION, "Library Description");
            column.Header.Caption = caption;
            column.Hidden = true;
            tooltip = localString.LString(ResIds.IDS_TOOLTIP_RESULT_LIBRARY_DESCRIPTION);//"Library description of library searched";
            column.Header.Tag = tooltip;

            column = resultsGrid.Rows.Band.Columns["LibraryType"];
            caption = localString.LString(ResIds.IDS_COLUMN_LIBRARY_TYPE, "Library Type");
            column.Header.Caption = caption;
            column.Hidden = true;
            column.ExcludeFromColumnChooser = ExcludeFromColumnChooser.True;

            column = resultsGrid.Rows.Band.Columns["LibrariesSearched"];
            caption = localString.LString(ResIds.IDS_COLUMN_LIBRARIES_SEARCHED, "Libraries Searched");
            column.Header.Caption = caption;
            column.Hidden = true;
            tooltip = localString.LString(ResIds.IDS_TOOLTIP_RESULT_LIBRARIES_SEARCHED);
            column.Header.Tag = tooltip;


            // These identifier columns are hidden, kept out of the chooser and given no caption,
            // so they never reach the user.
            column = resultsGrid.Rows.Band.Columns["ReferenceID"];
            column.Hidden = true;
            column.ExcludeFromColumnChooser = ExcludeFromColumnChooser.True;

            column = resultsGrid.Rows.Band.Columns["LibraryID"];
            column.Hidden = true;
            column.ExcludeFromColumnChooser = ExcludeFromColumnChooser.True;

            column = resultsGrid.Rows.Band.Columns["RangeDoubleArray"];
            column.Hidden = true;
            column.ExcludeFromColumnChooser = ExcludeFromColumnChooser.True;

            column = resultsGrid.Rows.Band.Columns["Flags"];
            column.Hidden = true;
            column.ExcludeFromColumnChooser = ExcludeFromColumnChooser.True;
        
            column = resultsGrid.Rows.Band.Columns[SearchSourceIDs.ProcessChainID];
            column.Hidden = true;
            column.ExcludeFromColumnChooser = ExcludeFromColumnChooser.True;

            column = resultsGrid.Rows.Band.Columns[SearchSourceIDs.ProcessChainRunID];
            column.Hidden = true;
            column.ExcludeFromColumnChooser = ExcludeFromColumnChooser.True;

            column = resultsGrid.Rows.Band.Columns[SearchSourceIDs.ExecutionOrder];
            column.Hidden = true;
            column.ExcludeFromColumnChooser = ExcludeFromColumnChooser.True;

            // Execution Summary gets a caption but is hidden; it stays in the column chooser so
            // the user can show it.
            column = resultsGrid.Rows.Band.Columns[SearchSourceIDs.ExecutionSummary];
            caption = localString.LString(ResIds.IDS_COLUMN_EXECUTION_SUMMARY, "Execution Summary");
            column.Header.Caption = caption;
            column.Hidden = true;

            column = resultsGrid.Rows.Band.Columns["SearchID2"];
            column.Hidden = true;
            column.ExcludeFromColumnChooser = ExcludeFromColumnChooser.True;

            if (resultsGrid.Rows.Band.Columns.Exists(SearchBestHitIDs.StepVisibilityFlag))
            {
                column = resultsGrid.Rows.Band.Columns[SearchBestHitIDs.StepVisibilityFlag];
                column.Hidden = true;
                column.ExcludeFromColumnChooser = ExcludeFromColumnChooser.True;
            }
            if (resultsGrid.Rows.Band.Columns.Exists(SearchBestHitIDs.SearchError))
            {
                column = resultsGrid.Rows.Band.Columns[SearchBestHitIDs.SearchError];
                column.Hidden = true;
                column.ExcludeFromColumnChooser = ExcludeFromColumnChooser.True;
            }

            // Clicking a cell enters edit mode with its text selected.
            this.resultsGrid.DisplayLayout.Override.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.EditAndSelectText;

            //display numbers in the row headers
            this.resultsGrid.DisplayLayout.Override.RowSelectorNumberStyle = Infragistics.Win.UltraWinGrid.RowSelectorNumberStyle.VisibleIndex;

            // Copying several cells also copies their column headers.
            this.resultsGrid.DisplayLayout.Override.AllowMultiCellOperations = AllowMultiCellOperation.CopyWithHeaders;
        }
    }

    #endregion
}
