/*
 * Implements the search-results side of the search display: it keeps the results grid, the details
 * (library hit) grid, an error table and a spectrum graph in step with each other. Selecting a
 * result row clears the graph and draws the source spectrum, and selecting detail rows or cells
 * overlays the matching library references. Removal events from the graph plugin delete matching
 * result rows and their hits, while rename and delete notifications rewrite or drop rows in the
 * error table. Load wires up these events and sets updateDefaultLayout only at its end, so the
 * splitter and grid-layout handlers start writing layout values into defaultLayoutRow only after
 * initial setup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Drawing.Design;
using System.Runtime.Serialization.Formatters.Soap;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Microsoft.Win32;
using Dralaren.GarmeNex.MSInterfaces;
using Dralaren.GarmeNex.MSSupport;
using Dralaren.GarmeNex.Support;
using DrawingLib;
using Infragistics.Win.UltraWinGrid;
using BCLog;
using PEDATASERVERLib;

namespace Dralaren.GarmeNex.MSSearchProcess
{
    public partial class PESearchProcessDisplay : System.Windows.Forms.UserControl, IMSLayout, IMSReportGenerator, IMSPrintReport, Infragistics.Win.IUIElementDrawFilter
    {
        /// <summary>
        /// Hands the deletion to the graph plugin under the "Search" category. It does nothing when
        /// the plugin does not implement IMSGraphProcessResults.
        /// </summary>
        private void DeleteResult(string graphID, string operandGuid, string searchID)
        {
            IMSGraphProcessResults iface = GraphPlugin as IMSGraphProcessResults;
            if (iface == null)
            {
                return;
            }

            iface.DeleteResult("Search", graphID, operandGuid, searchID);
        }

        /// <summary>
        /// searchString is a DataTable.Select filter expression over the table behind sourceView.
        /// For each matched row, its child rows through the SearchHits relation are deleted before
        /// the row itself. DataRow.Delete removes newly added rows at once and marks other rows
        /// Deleted until changes are accepted. The graph is cleared first.
        /// </summary>
        private void DeleteResult(string searchString)
        {
            ClearGraph();

            DataTable searchResults = sourceView.Table;
            DataRow[] delRows = searchResults.Select(searchString);

            if (delRows != null)
            {
                int delRowCount = delRows.Length;
                for (int rowIndex = delRowCount - 1; rowIndex >= 0; rowIndex--)
                {
                    DataRow[] foundRows = delRows[rowIndex].GetChildRows("SearchHits");
                    if (foundRows != null)
                    {
                        int foundRowCount = foundRows.Length;
                        for (int hitsRowIndex = foundRowCount - 1; hitsRowIndex >= 0; hitsRowIndex--)
                        {
                            foundRows[hitsRowIndex].Delete();
                        }
                    }
                    delRows[rowIndex].Delete();
                }
            }
        }

        /// <summary>
        /// Finds the entry in sourceGraphSpectra for a source spectrum and returns it through
        /// namedDS. It tries an exact dataSetId match first and falls back to a DisplayName match.
        /// Returns false and leaves namedDS unchanged when neither matches.
        /// </summary>
        private bool LookupNamedIDSet2C1I(string sourceID, string srcName, ref NamedIDSet2C1I namedDS)
        {
            bool found = false;

            int countNamedIDs = sourceGraphSpectra.Count;

            for (int i = 0; i < countNamedIDs && !found; i++)
            {

                if (sourceGraphSpectra[i].dataSetId == sourceID)
                {
                    namedDS = sourceGraphSpectra[i];
                    found = true;
                }
            }

            // This second pass runs only when the ID pass found nothing, because the found flag
            // ends both loops.
            for (int i = 0; i < countNamedIDs && !found; i++)
            {

                if (sourceGraphSpectra[i].DisplayName == srcName)
                {
                    // On a name match, the dataset is reloaded from the storage plugin (found by a
                    // fixed plugin ID) using sourceID, so the returned entry carries sourceID. If
                    // storage returns null, the entry keeps its old dataset and ID but is still
                    // reported as found. new Guid throws if sourceID is not in GUID format.
                    namedDS = sourceGraphSpectra[i];

                    IMSDataStorage storageService =
                                        processPlugin.HostApplication.FindPlugin("59e77e29-f9e9-11da-99d7-00142250015e") as IMSDataStorage;

                    IDSet2C1I IDSet2C1IPtr = storageService.GetIDSet2C1I(new Guid(sourceID));

                    if (IDSet2C1IPtr != null)
                    {
                        namedDS.Dataset = IDSet2C1IPtr;
                        namedDS.dataSetId = sourceID;
                    }

                    found = true;
                }
            }
            return found;
        }

        /// <summary>
        /// Relabels peaks only when peak labels are already showing, after refreshing the label
        /// parameters, so labels track the current curves.
        /// </summary>
        public void RefreshPeaks()
        {
            if (axGsgraph321.ArePeakLabelsShowing())
            {
                UpdatePeakLabelParameters();
                axGsgraph321.LabelPeaksOnSelectedCurves();
            }
        }

        /// <summary>
        /// Joins the non-empty messages, one per line, into a single message box. If every entry is
        /// empty, or the list is empty, no box is shown.
        /// </summary>
        private void ShowErrors(List<string> errors)
        {
            StringBuilder sbError = new StringBuilder();
            for (int i = 0; i < errors.Count; i++)
            {
                if(errors[i] != string.Empty)
                    sbError.AppendFormat("{0}\n", errors[i]);
            }

            string errorMsg = GlobalStrings.LString(GlobalStringId.sMSP_SearchError_MessageTitle);

            if (sbError.Length != 0)
            {
                MessageBox.Show(sbError.ToString(), errorMsg);
            }
        }

        /// <summary>
        /// Collapses the progress row of the table layout to zero height, or gives it its fixed
        /// height, and hides or shows the progress bar and cancel button with it.
        /// </summary>
        private void ShowInProgressControls(bool bShow)
        {
            if (bShow)
            {
                // Show progress controls.
                tableLayoutPanel2.RowStyles[(int)tableLayoutRows.inProgress].Height = inProgressControlsAbsRowHeight;
            }
            else
            {
                // Hide progress controls.
                tableLayoutPanel2.RowStyles[(int)tableLayoutRows.inProgress].Height = 0;
            }
            searchProgressBar.Visible = bShow;
            btnCancel.Visible = bShow;
        }

        /// <summary>
        /// Same row-collapse pattern as the progress controls, applied to the error image and link
        /// row.
        /// </summary>
        private void ShowErrorLinkControl(bool bShow)
        {
            if (bShow)
            {
                // Show error link control.
                tableLayoutPanel2.RowStyles[(int)tableLayoutRows.errorLink].Height = errorLinkLabelAbsRowHeight;
            }
            else
            {
                // Hide error link control.
                tableLayoutPanel2.RowStyles[(int)tableLayoutRows.errorLink].Height = 0;
            }
            errorImage.Visible = bShow;
            errorLinkLabel.Visible = bShow;
        }

        /// <summary>
        /// Closes any open column chooser and clears its field. The FormClosing handlers also null
        /// these fields, so each field is non-null only while its dialog is open.
        /// </summary>
        private void CloseChooserDialogs()
        {
            if (detailsGridColumnChooserDialog != null)
            {
                detailsGridColumnChooserDialog.Close();
                detailsGridColumnChooserDialog = null;
            }
            if (resultsGridColumnChooserDialog != null)
            {
                resultsGridColumnChooserDialog.Close();
                resultsGridColumnChooserDialog = null;
            }
        }

        /// <summary>
        /// Returns true only when a new curve was added. error is set only when the reference fails
        /// to load or fails to display, so a false result with an empty error means the library was
        /// not found or the reference was already shown.
        /// </summary>
        private bool AddLibraryGraph(string libraryID, string referenceID, string referenceName, ref string error)
        {
            bool bSuccess = false;

            try
            {
                Dralaren.GarmeNex.MSInterfaces.IMSLibrary libraryService = null;
                libraryService = processPlugin.HostApplication.FindPlugin(libraryID) as Dralaren.GarmeNex.MSInterfaces.IMSLibrary;

                if (libraryService != null)
                {
                    IDSet2C1I refDataset = libraryService.ReferenceIDSet2C1I(referenceID, true);
                    if (refDataset == null)
                    {
                        string errorLocator = localString.LString(ResIds.IDS_ERROR_LOAD_GRAPH_PREFIX, "Cannot load: ");
                        error = errorLocator + referenceName;
                    }
                    else
                    {
                        try
                        {
                            // displayedSpectra is keyed by reference name, so a reference already
                            // on the graph is skipped. The call then returns false with no error.
                            if (!displayedSpectra.ContainsKey(referenceName))
                            {
                                // Curve indices are one-based, so the new curve goes at
                                // NumberOfCurves + 1. For example, with 2 curves shown, the
                                // reference becomes curve 3.
                                short nCurve = (short)axGsgraph321.NumberOfCurves;
                                ++nCurve;
                                axGsgraph321.set_DSHandles(nCurve, refDataset);
                                displayedSpectra.Add(referenceName, refDataset);
                                // Readout lines follow the curve count only up to maxReadoutLines.
                                // Beyond that the readout count stays at its last value.
                                if (nCurve <= maxReadoutLines)
                                {
                                    axGsgraph321.NumberOfReadoutLines = nCurve;
                                }
                                bSuccess = true;
                            }
                        }
                        catch (Exception)
                        {
                            string errorLocator = localString.LString(ResIds.IDS_ERROR_DISPLAY_GRAPH_PREFIX, "Cannot display: ");
                            error = errorLocator + referenceName;
                        }
                    }
                }
            }
            catch (Exception)
            {
                error = localString.LString(ResIds.IDS_ERROR_LOAD_GRAPH_PREFIX, "Cannot load: ") + referenceName;
            }
            return bSuccess;
        }

        /// <summary>
        /// rangeMarkers holds flat start/end pairs. [100, 200, 300, 400] splits into starts [100,
        /// 300] and ends [200, 400], giving two markers. Any exception is swallowed.
        /// </summary>
        private void SetupGraphRangeMarkers(double[] rangeMarkers)
        {
            try
            {
                int numberMarkers = rangeMarkers.Length / 2;

                double[] firstRangeMarker = new double[numberMarkers];
                double[] secondRangeMarker = new double[numberMarkers];

                int j = 0;
                for (int i = 0; i < rangeMarkers.Length; i++)
                {
                    firstRangeMarker[j] = rangeMarkers[i];
                    // The pre-increment reads the pair's second value and makes the loop step by
                    // two. With an odd length such as 3, this read goes past the end and throws.
                    // That happens before ClearRangeMarkers, so the old markers remain.
                    secondRangeMarker[j] = rangeMarkers[++i];
                    j++;
                }

                axGsgraph321.ClearRangeMarkers();

                // Every range marker is drawn in dark green. The colour and bounds are boxed into
                // objects because AddRangeMarkers takes them by ref.
                object oleColor = OLECOLOR.FromColor(Color.DarkGreen);
                for (int i = 0; i < numberMarkers; i++)
                {
                    object firstRange = firstRangeMarker[i];
                    object secondRange = secondRangeMarker[i];

                    axGsgraph321.AddRangeMarkers(ref firstRange, ref secondRange, ref oleColor);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Redraws the graph for the active results row: it clears the graph and the details
        /// selection, draws the source spectrum, and sets the Y units. Range markers are shown only
        /// when the row's Flags equals FlagsRows.Range. Nothing happens when no row is active.
        /// </summary>
        private void ShowResultsSpectrum()
        {
            UltraGridRow sourceRow = resultsGrid.ActiveRow;
            if (sourceRow != null)
            {
                string operand = sourceRow.Cells["Operand"].Value.ToString();
                string nameID = sourceRow.Cells["Name(ID)"].Value.ToString();

                ClearGraph();
                ClearDetailsGridSelection();
                AddGraph(operand, nameID);
                axGsgraph321.YUnits = (int)GetGraphYDisplayUnit();

                // The Flags cell value is unboxed straight to int, so it must hold an int.
                int flags = (int)sourceRow.Cells["Flags"].Value;
                if (flags == (int)FlagsRows.Range)
                {
                    SetupGraphRangeMarkers((double[])sourceRow.Cells["RangeDoubleArray"].Value);
                }
                else
                {
                    axGsgraph321.ClearRangeMarkers();
                }
            }
        }

        /// <summary>
        /// Writes each curve's dataset handle back to itself, for curves 1 through NumberOfCurves,
        /// so the control reloads it. It then rebuilds the results and topmost details spectra.
        /// </summary>
        public void UpdateGraph()
        {
            int nCurve = axGsgraph321.NumberOfCurves;
            for (short i = 1; i <= nCurve; i++)
            {
                object handle = axGsgraph321.get_DSHandles(i);
                axGsgraph321.set_DSHandles(i, handle);
                short nReadoutLines = (short)axGsgraph321.NumberOfCurves;
                if (nReadoutLines <= maxReadoutLines)
                {
                    axGsgraph321.NumberOfReadoutLines = nReadoutLines;
                }
            }
            ShowResultsSpectrum();
            ShowTopmostDetailsSpectrum();
        }

        /// <summary>
        /// Removes the RemoveSpectraEvent subscription added in Load.
        /// </summary>
        public void Cleanup()
        {
            IMSGraph graphService = graphPlugin as IMSGraph;
            if (graphService != null)
            {
                graphService.RemoveSpectraEvent -= graphPlugin_RemoveSpectra;
            }
        }

        /// <summary>
        /// Activates and selects only the last grid row, after clearing any other selected rows.
        /// Both BeforeSortChange handlers cancel sorting, so user sorting does not change which row
        /// is last. It does nothing on an empty grid.
        /// </summary>
        public void SelectLatestResult()
        {
            int rows = resultsGrid.Rows.Count;
            if (rows > 0)
            {
                resultsGrid.Selected.Rows.Clear();
                resultsGrid.Rows[rows - 1].Activate();
                resultsGrid.Rows[rows - 1].Selected = true;
            }
        }

        /// <summary>
        /// Stored on transformUI, not in this control.
        /// </summary>
        public bool IsProcessing
        {
            get
            {
                return transformUI.IsProcessing;
            }
            set
            {
                transformUI.IsProcessing = value;
            }
        }

        public bool IsCancelled
        {
            get
            {
                return isCancelled;
            }
            set
            {
                isCancelled = value;
            }
        }

        public void UpdateLiveDisplayResultsGrid(bool clearResults)
        {
            transformUI.UpdateLiveDisplayResultsGrid(clearResults);
        }

        /// <summary>
        /// Enables the set-as-result button only when asked to and the details grid has at least
        /// one row. Otherwise the button is disabled.
        /// </summary>
        private void EnableAcceptResults(bool bCanEnable)
        {
            if (bCanEnable)
            {
                btnSetAsResult.Enabled = detailsGrid.Rows.Count > 0;
            }
            else
            {
                btnSetAsResult.Enabled = false;
            }
        }

        /// <summary>
        /// Builds the error table once. The column order matters: AddError adds rows by position,
        /// and SourceGraphRenamed writes the new name into column 0.
        /// </summary>
        private void CreateErrorTable()
        {
            if (errorTable == null)
            {
                errorTable = new DataTable("SearchErrors");
                errorTable.Columns.Add("SourceSpectrumName", typeof(String));
                errorTable.Columns.Add("ReferenceSpectrumName", typeof(String));
                errorTable.Columns.Add("Library", typeof(String));
                errorTable.Columns.Add("ErrorMessage", typeof(String));
            }
        }

        /// <summary>
        /// state must be an ArrayList of SearchErrorEntry. Any exception, including a bad cast, is
        /// swallowed.
        /// </summary>
        public void AddError(object state)
        {
            try
            {
                // In touch mode, only the first entry is used, and its message goes into the
                // result data rather than the error table. An empty list throws at index 0, and
                // the catch drops it.
                if (PEExecutionEnvironment.TouchExecution)
                {
                    ArrayList errorList = (ArrayList)state;
                    PESearchProcessPlugin plugin = (PESearchProcessPlugin)processPlugin;

                    IMSProcessResult processResult = transformUI.ProcessResult;

                    String newErrorMsg = String.Empty;
                    SearchErrorEntry entry = (SearchErrorEntry)errorList[0];
                    // A spectra-mismatch entry uses its library field as the message text. Other
                    // codes use the mapped localized string, or the unspecified-error text
                    // formatted with the code.
                    if (entry.errorCode == (int)ErrorCodes.PE_ERROR_SPECTRA_MISMATCH)
                    {
                        newErrorMsg = entry.library;
                    }
                    else if (errorMap.ContainsKey(entry.errorCode))
                    {
                        newErrorMsg = localString.LString(errorMap[entry.errorCode]);
                    }
                    else
                    {
                        newErrorMsg = String.Format(localString.LString(ResIds.IDS_SEARCH_ERROR_UNSPECIFIED), entry.errorCode);
                    }
                    if (processResult != null)
                    {
                        DataSet resultData = processResult.Result;
                        if (errorList.Count > 0)
                        {
                            // The SearchError column is added on first use. Rows that already
                            // existed read as DBNull there, and DBNull.ToString() is empty, so
                            // they pass the emptiness test below.
                            if (!resultData.Tables["SearchBestHits"].Columns.Contains(SearchBestHitIDs.SearchError))
                            {
                                resultData.Tables["SearchBestHits"].Columns.Add(SearchBestHitIDs.SearchError, typeof(String));
                                resultData.Tables["SearchBestHits"].Columns[SearchBestHitIDs.SearchError].DefaultValue = string.Empty;
                            }
                            // Writes the message into only the first row that has no hit spectrum
                            // and no error yet. Each call therefore fills the next such row, which
                            // is why the loop breaks.
                            foreach (DataRow row in resultData.Tables["SearchBestHits"].Rows)
                            {
                                if (string.IsNullOrEmpty(row["HitSpectrumID"].ToString())
                                    && string.IsNullOrEmpty(row[SearchBestHitIDs.SearchError].ToString()))
                                {
                                    row[SearchBestHitIDs.SearchError] = newErrorMsg;
                                    break;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Outside touch mode, every entry becomes one row in the error table, which is
                    // created on first use.
                    if (errorTable == null)
                    {
                        CreateErrorTable();
                    }
                    ArrayList errorList = (ArrayList)state;
                    PESearchProcessPlugin plugin = (PESearchProcessPlugin)processPlugin;

                    foreach (SearchErrorEntry entry in errorList)
                    {
                        String error = string.Empty;
                        if (errorMap.ContainsKey(entry.errorCode))
                        {
                            error = localString.LString(errorMap[entry.errorCode]);
                        }
                        else
                        {
                            error = String.Format(localString.LString(ResIds.IDS_SEARCH_ERROR_UNSPECIFIED), entry.errorCode);
                        }
                        errorTable.Rows.Add(entry.source, entry.reference, entry.library, error);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Rewrites the source name on the error rows that used the old alias. It is skipped when
        /// the parent is a single graph.
        /// </summary>
        internal void SourceGraphRenamed(string aliasOld, string aliasNew)
        {
            if (parentIsSingleGraph)
            {
                return;
            }
            if (errorTable != null)
            {
                DataView errorView = new DataView(errorTable);
                string filter = "SourceSpectrumName = '{0}'";
                // Single quotes are doubled for the RowFilter expression. For example, a'b gives
                // SourceSpectrumName = 'a''b'. A null alias matches only empty names.
                errorView.RowFilter = String.Format(filter, (aliasOld ?? string.Empty).Replace("'", "''"));
                if (errorView.Count > 0)
                {
                    // Rows are copied into a list before editing. Changing SourceSpectrumName
                    // makes a row stop matching the filter, and a live DataView would drop it
                    // during enumeration.
                    IEnumerator errorViewEnum = errorView.GetEnumerator();
                    List<DataRow> errorRows = new List<DataRow>();
                    while (errorViewEnum.MoveNext())
                    {
                        errorRows.Add(((DataRowView)errorViewEnum.Current).Row);
                    }
                    errorView = null;

                    foreach (DataRow row in errorRows)
                    {
                        row[0] = aliasNew;
                    }
                }
            }
        }

        /// <summary>
        /// Removes every error-table row for the deleted source. It uses the same quoted filter and
        /// copy-first pattern as the rename, because removing rows changes the DataView.
        /// </summary>
        internal void SourceGraphDeleted(string sourceGraphName)
        {
            if (parentIsSingleGraph)
            {
                return;
            }
            if (errorTable != null)
            {
                DataView errorView = new DataView(errorTable);
                string filter = "SourceSpectrumName = '{0}'";
                errorView.RowFilter = String.Format(filter, (sourceGraphName ?? string.Empty).Replace("'", "''"));
                if (errorView.Count > 0)
                {
                    IEnumerator errorViewEnum = errorView.GetEnumerator();
                    List<DataRow> errorRows = new List<DataRow>();
                    while (errorViewEnum.MoveNext())
                    {
                        errorRows.Add(((DataRowView)errorViewEnum.Current).Row);
                    }
                    errorView = null;

                    foreach (DataRow row in errorRows)
                    {
                        errorTable.Rows.Remove(row);
                    }
                }
            }
        }

        /// <summary>
        /// updateDefaultLayout stays false while layouts are initialized. This stops the layout and
        /// splitter handlers from overwriting defaultLayoutRow with values produced by setup.
        /// </summary>
        private void PESearchProcessDisplay_Load(object sender, System.EventArgs e)
        {
            updateDefaultLayout = false;
            InitializeLayouts();

            AddSourceGridContextMenu();

            // Lets the first SizeChanged of splitContainer1 apply the stored splitter distance
            // once.
            bOneTimeSetSplitterDistance = true;

            errorLinkLabel.Value = localString.LString(ResIds.IDS_SEARCH_ERROR_LINK_LABEL);

            Bitmap errImage = new Bitmap(Dralaren.GarmeNex.MSSearchProcess.Properties.Resources.ErrorImage);
            // The colour of the image's top-left pixel becomes transparent.
            errImage.MakeTransparent(errImage.GetPixel(0, 0));
            errorImage.Image = errImage;

            ShowInProgressControls(false);
            ShowErrorLinkControl(false);

            splitContainer1.BackColor = Infragistics.Win.Office2003Colors.MainMenuBarGradientLight;
            splitContainer2.BackColor = Infragistics.Win.Office2003Colors.MainMenuBarGradientLight;
            splitContainer3.BackColor = Infragistics.Win.Office2003Colors.MainMenuBarGradientLight;

            // Subscribes to spectrum removal, which Cleanup undoes. The host must implement
            // IMSSynch, because the cast result is used without a check.
            IMSGraph graphService = graphPlugin as IMSGraph;
            if (graphService != null)
            {
                graphService.RemoveSpectraEvent += graphPlugin_RemoveSpectra;
            }

            EnableAcceptResults(true);
            EnableMixtureSearch(true);
            IMSSynch hostSync = graphPlugin.HostApplication as IMSSynch;
            hostSync.Synchronize += SynchEventHandler;

            SetupGraphCopyToClipboard(axGsgraph321);

            axGsgraph321.InteractionFlags |= 0x100;

            axGsgraph321.UseNewFeatures = true;
            axGsgraph321.ToolBarPosition = 1;

            string acceptResult = localString.LString(ResIds.IDS_SEARCH_SET_AS_RESULT);
            btnSetAsResult.Text = acceptResult;
            Infragistics.Win.UltraWinToolTip.UltraToolTipInfo toolTipInfoSetAsResult = new Infragistics.Win.UltraWinToolTip.UltraToolTipInfo();
            toolTipInfoSetAsResult.ToolTipText = localString.LString(ResIds.IDS_SEARCH_TOOLTIP_SET_AS_RESULT);
            ultraToolTipManager1.SetUltraToolTip(btnSetAsResult, toolTipInfoSetAsResult);

            string mixtureSearch = localString.LString(ResIds.IDS_SEARCH_MIXTURE_SEARCH);
            btnMixtureSearch.Text = mixtureSearch;
            Infragistics.Win.UltraWinToolTip.UltraToolTipInfo toolTipInfoMixtureSearch = new Infragistics.Win.UltraWinToolTip.UltraToolTipInfo();
            toolTipInfoMixtureSearch.ToolTipText = localString.LString(ResIds.IDS_SEARCH_MIXTURE_SEARCH_TOOLTIP);
            ultraToolTipManager1.SetUltraToolTip(btnMixtureSearch, toolTipInfoMixtureSearch);

            besthitColumnChooserTooltip = localString.LString(ResIds.IDS_TOOLTIP_COLUMN_CHOOSER_BEST_HIT);
            detailsColumnChooserTooltip = localString.LString(ResIds.IDS_TOOLTIP_COLUMN_CHOOSER_DETAILS);

            // Layout tracking starts only now, so later user changes to columns and splitters
            // update defaultLayoutRow.
            updateDefaultLayout = true;

            bLoaded = true;
        }

        /// <summary>
        /// For each removed spectrum, deletes the result rows whose Operand equals its dataSetId,
        /// with quotes doubled. An ID of ab'c becomes Operand= 'ab''c'. The default result is then
        /// reselected, the layout updated, and empty tabs closed.
        /// </summary>
        private void graphPlugin_RemoveSpectra(System.Collections.ArrayList removedNamedIDSet2C1Is)
        {
            for (int i = 0; i < removedNamedIDSet2C1Is.Count; i++)
            {
                string deleteOperandID = ((NamedIDSet2C1I)removedNamedIDSet2C1Is[i]).dataSetId;
                StringBuilder sb = new StringBuilder();
                sb.Append("Operand");
                sb.Append("= '");
                sb.Append((deleteOperandID ?? string.Empty).Replace("'", "''"));
                sb.Append("'");
                DeleteResult(sb.ToString());
            }
            SelectDefaultResult();
            UpdateLayout(graphPlugin.ID);
            CloseEmptyTabs();
        }

        /// <summary>
        /// Saves the results grid layout as XML text in Grid1Layout. The stream is rewound to 0
        /// because SaveAsXml leaves it at the end. Nothing is saved before Load finishes or without
        /// a default layout row.
        /// </summary>
        private void resultsGrid_AfterColPosChanged(object sender, AfterColPosChangedEventArgs e)
        {
            if (defaultLayoutRow != null)
            {
                if (updateDefaultLayout)
                {
                    MemoryStream stream = new MemoryStream();
                    resultsGrid.DisplayLayout.SaveAsXml(stream);
                    stream.Position = 0;
                    StreamReader sr = new StreamReader(stream, System.Text.Encoding.UTF8);
                    string resultsLayoutString = sr.ReadToEnd();
                    defaultLayoutRow["Grid1Layout"] = resultsLayoutString;
                }
            }
        }

        /// <summary>
        /// Details-grid counterpart of the results-grid handler, saving into Grid2Layout.
        /// </summary>
        private void detailsGrid_AfterColPosChanged(object sender, AfterColPosChangedEventArgs e)
        {
            if (defaultLayoutRow != null)
            {
                if (updateDefaultLayout)
                {
                    MemoryStream stream = new MemoryStream();
                    detailsGrid.DisplayLayout.SaveAsXml(stream);
                    stream.Position = 0;
                    StreamReader sr = new StreamReader(stream, System.Text.Encoding.UTF8);
                    string detailsLayoutString = sr.ReadToEnd();
                    defaultLayoutRow["Grid2Layout"] = detailsLayoutString;
                }
            }
        }

        /// <summary>
        /// When column headers are selected, their selection becomes a cell selection of that
        /// column in every row, replacing any earlier cell selection.
        /// </summary>
        private void resultsGrid_AfterSelectChange(object sender, Infragistics.Win.UltraWinGrid.AfterSelectChangeEventArgs e)
        {
            if (e.Type.Name == "ColumnHeader")
            {
                resultsGrid.Selected.Cells.Clear();

                foreach (Infragistics.Win.UltraWinGrid.ColumnHeader header in resultsGrid.Selected.Columns)
                {
                    if (header != null)
                    {
                        int index = header.Column.Index;
                        foreach (UltraGridRow row in resultsGrid.Rows)
                        {
                            if (row != null)
                                resultsGrid.Selected.Cells.Add(row.Cells[index]);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Each selection type redraws the graph the same way. It clears the graph, draws the
        /// source spectrum of the active results row, and overlays one reference per selected
        /// detail row or cell. Any load or display errors are shown together in one box.
        /// </summary>
        private void detailsGrid_AfterSelectChange(object sender, AfterSelectChangeEventArgs e)
        {
            // Type-safe way to determine if a row got selected.

            if (e.Type == typeof(UltraGridRow))
            {
                ClearGraph();

                UltraGridRow sourceRow = resultsGrid.ActiveRow;
                string operand = (string)sourceRow.Cells["Operand"].Value;
                String nameID = sourceRow.Cells["Name(ID)"].Value.ToString();

                AddGraph(operand, nameID);

                int selRow = detailsGrid.Selected.Rows.Count;
                List<string> errorList = new List<string>();
                for (int i = 0; i < selRow; i++)
                {
                    UltraGridRow libraryRow = detailsGrid.Selected.Rows[i];

                    if (libraryRow != null)
                    {
                        string errorString = "";
                        string referenceID = libraryRow.Cells["ReferenceID"].Value.ToString();
                        string libraryID = libraryRow.Cells["LibraryID"].Value.ToString();
                        string referenceName = libraryRow.Cells["HitSpectrumID"].Value.ToString();
                        if (!AddLibraryGraph(libraryID, referenceID, referenceName, ref errorString))
                        {
                            if (errorString.Length > 0)
                            {
                                errorList.Add(errorString);
                            }
                        }

                        // Only the first selected row fills the custom fields grid.
                        if (i == 0)
                        {
                            PopulateCustomFieldsGrid(libraryID, referenceID, libraryRow.Cells["HitSpectrumID"].Value.ToString());
                        }
                    }
                }
                if (errorList.Count > 0)
                {
                    ShowErrors(errorList);
                }
                EnableMixtureSearch(true);
            }
            else if (e.Type.Name == "ColumnHeader")
            {
                detailsGrid.Selected.Cells.Clear();

                foreach (Infragistics.Win.UltraWinGrid.ColumnHeader header in detailsGrid.Selected.Columns)
                {
                    if (header != null)
                    {
                        int index = header.Column.Index;
                        foreach (UltraGridRow row in detailsGrid.Rows)
                        {
                            if (row != null)
                                detailsGrid.Selected.Cells.Add(row.Cells[index]);
                        }
                    }
                }
            }
            else if (e.Type == typeof(UltraGridCell))
            {
                ClearGraph();

                UltraGridRow sourceRow = resultsGrid.ActiveRow;
                string operand = (string)sourceRow.Cells["Operand"].Value;
                String nameID = sourceRow.Cells["Name(ID)"].Value.ToString();

                AddGraph(operand, nameID);

                List<string> errorList = new List<string>();
                int i = 0;
                foreach (UltraGridCell cell in detailsGrid.Selected.Cells)
                {
                    UltraGridRow libraryRow = cell.Row;
                    if (libraryRow != null)
                    {
                        string errorString = "";
                        string referenceID = libraryRow.Cells["ReferenceID"].Value.ToString();
                        string libraryID = libraryRow.Cells["LibraryID"].Value.ToString();
                        string referenceName = libraryRow.Cells["HitSpectrumID"].Value.ToString();
                        if (!AddLibraryGraph(libraryID, referenceID, referenceName, ref errorString))
                        {
                            if (errorString.Length > 0)
                            {
                                errorList.Add(errorString);
                            }
                        }

                        if (i == 0)
                        {
                            PopulateCustomFieldsGrid(libraryID, referenceID, libraryRow.Cells["HitSpectrumID"].Value.ToString());
                        }
                    }
                    i++;
                }
                if (errorList.Count > 0)
                {
                    ShowErrors(errorList);
                }
                EnableMixtureSearch(true);
            }
        }

        /// <summary>
        /// Runs its body only once, after Load sets the flag. The saved layout row's
        /// HorizontalSplitter wins over the default distance, and -1 means neither exists, so the
        /// splitter is left alone.
        /// </summary>
        private void splitContainer1_SizeChanged(object sender, EventArgs e)
        {
            if (bOneTimeSetSplitterDistance)
            {
                int splitterDistance = -1;
                if (layoutRow != null)
                {
                    splitterDistance = int.Parse(layoutRow["HorizontalSplitter"].ToString());
                }
                else if (defaultLayoutRow != null)
                {
                    splitterDistance = defaultHorizontalDistance;
                }
                if (splitterDistance > -1)
                {
                    splitContainer1.SplitterDistance = splitterDistance;
                }

                // Only this handler clears the one-time flag. The other two SizeChanged handlers
                // apply their stored distance on every resize until this one has run.
                bOneTimeSetSplitterDistance = false;
            }
        }

        /// <summary>
        /// Records user splitter moves in the default layout row, but only once layout tracking is
        /// on.
        /// </summary>
        private void splitContainer1_SplitterMoved(object sender, SplitterEventArgs e)
        {
            if (defaultLayoutRow != null)
            {
                if (updateDefaultLayout)
                {
                    int splitterDistance = splitContainer1.SplitterDistance;
                    defaultLayoutRow["HorizontalSplitter"] = splitterDistance;
                }
            }
        }

        /// <summary>
        /// Uses the same precedence as splitContainer1: VerticalSplitter from the saved layout row,
        /// then the default vertical distance.
        /// </summary>
        private void splitContainer2_SizeChanged(object sender, EventArgs e)
        {
            if (bOneTimeSetSplitterDistance)
            {
                int splitterDistance = -1;
                if (layoutRow != null)
                {
                    splitterDistance = int.Parse(layoutRow["VerticalSplitter"].ToString());
                }
                else if (defaultLayoutRow != null)
                {
                    splitterDistance = defaultVerticalDistance;
                }
                if (splitterDistance > -1)
                {
                    splitContainer2.SplitterDistance = splitterDistance;
                }

            }
        }

        private void splitContainer2_SplitterMoved(object sender, SplitterEventArgs e)
        {
            if (defaultLayoutRow != null)
            {
                if (updateDefaultLayout)
                {
                    int splitterDistance = splitContainer2.SplitterDistance;
                    defaultLayoutRow["VerticalSplitter"] = splitterDistance;
                }
            }
        }

        /// <summary>
        /// Uses the same precedence, reading VerticalSplitter2 and the second default vertical
        /// distance.
        /// </summary>
        private void splitContainer3_SizeChanged(object sender, EventArgs e)
        {
            if (bOneTimeSetSplitterDistance)
            {
                int splitterDistance = -1;
                if (layoutRow != null)
                {
                    splitterDistance = int.Parse(layoutRow["VerticalSplitter2"].ToString());
                }
                else if (defaultLayoutRow != null)
                {
                    splitterDistance = defaultVerticalDistance2;
                }
                if (splitterDistance > -1)
                {
                    splitContainer3.SplitterDistance = splitterDistance;
                }

            }
        }

        private void splitContainer3_SplitterMoved(object sender, SplitterEventArgs e)
        {
            if (defaultLayoutRow != null)
            {
                if (updateDefaultLayout)
                {
                    int splitterDistance = splitContainer3.SplitterDistance;
                    defaultLayoutRow["VerticalSplitter2"] = splitterDistance;
                }
            }
            // This runs after any move of this splitter, even when tracking was off or no default
            // row exists, so later changes are recorded.
            updateDefaultLayout = true;
        }

        /// <summary>
        /// Titles the chooser and places it at the grid's bounds origin converted to screen
        /// coordinates. The dialog is kept in a field so CloseChooserDialogs can close it. The
        /// closing handler clears the field.
        /// </summary>
        private void resultsGrid_BeforeColumnChooserDisplayed(object sender, Infragistics.Win.UltraWinGrid.BeforeColumnChooserDisplayedEventArgs e)
        {
            ColumnChooserDialog dialog = e.Dialog;
            string title = localString.LString(ResIds.IDS_COLUMN_CHOOSER_SEARCH_RESULTS, "Search Results");
            dialog.ColumnChooserControl.Style = ColumnChooserStyle.SingleNestedList;
            dialog.Text = title;
            dialog.StartPosition = FormStartPosition.Manual;
            Rectangle gridBounds = resultsGrid.Bounds;
            Point gridLocation = new Point(gridBounds.Left, gridBounds.Top);
            Point screenLocation = resultsGrid.PointToScreen(gridLocation);
            dialog.Location = screenLocation;
            dialog.FormClosing += new FormClosingEventHandler(ResultsGridChooserFormClosing_EventHandler);
            resultsGridColumnChooserDialog = dialog;
        }

        /// <summary>
        /// Unsubscribes itself and clears the field, so CloseChooserDialogs does not close this
        /// dialog a second time.
        /// </summary>
        public void ResultsGridChooserFormClosing_EventHandler(object sender, FormClosingEventArgs args)
        {
            resultsGridColumnChooserDialog.FormClosing -= ResultsGridChooserFormClosing_EventHandler;
            resultsGridColumnChooserDialog = null;
        }

        /// <summary>
        /// Same setup as the results chooser, but it keeps the default chooser style.
        /// </summary>
        private void detailsGrid_BeforeColumnChooserDisplayed(object sender, Infragistics.Win.UltraWinGrid.BeforeColumnChooserDisplayedEventArgs e)
        {
            ColumnChooserDialog dialog = e.Dialog;
            string title = localString.LString(ResIds.IDS_COLUMN_CHOOSER_SEARCH_DETAILS, "Search Details");
            dialog.Text = title;
            dialog.StartPosition = FormStartPosition.Manual;
            Rectangle gridBounds = detailsGrid.Bounds;
            Point gridLocation = new Point(gridBounds.Left, gridBounds.Top);
            Point screenLocation = detailsGrid.PointToScreen(gridLocation);
            dialog.Location = screenLocation;
            dialog.FormClosing += new FormClosingEventHandler(DetailsGridChooserFormClosing_EventHandler);
            detailsGridColumnChooserDialog = dialog;
        }

        public void DetailsGridChooserFormClosing_EventHandler(object sender, FormClosingEventArgs args)
        {
            detailsGridColumnChooserDialog.FormClosing -= DetailsGridChooserFormClosing_EventHandler;
            detailsGridColumnChooserDialog = null;
        }

        /// <summary>
        /// Cancels every sort request, so rows keep their data order in both grids.
        /// </summary>
        private void resultsGrid_BeforeSortChange(object sender, BeforeSortChangeEventArgs e)
        {
            e.Cancel = true;
        }

        private void detailsGrid_BeforeSortChange(object sender, BeforeSortChangeEventArgs e)
        {
            e.Cancel = true;
        }

    }

}
