/*
 * Sets up the search-results details grid, saves and restores per-graph screen layouts, and
 * manages the curves shown in the graph control. SaveLayout writes both grids' XML layouts, the
 * custom-fields grid layout, three splitter distances and the current selection into a row of the
 * process plugin's layout table. It caches that row in layoutRow or defaultLayoutRow so later
 * saves overwrite the same row. LoadLayout and LoadDefaultLayout read a cached row back, reselect
 * rows with the grids' selection handlers detached, and redraw the matching curves. UpdateLayout
 * saves when the results grid has rows and otherwise deletes that graph's rows. The AddGraph
 * overloads append curves and record them in displayedSpectra, which ClearGraph empties together
 * with the control's curves, so the dictionary and the control must stay in step.
 */
using System;
using System.Data;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Text;
using PEDATASERVERLib;
using Dralaren.GarmeNex.MSInterfaces;
using Dralaren.GarmeNex.MSControls;
using Dralaren.GarmeNex.Support;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Shared;
using Dralaren.GarmeNex.MSPrintReport;
using AxGSGRAPH32Lib;

namespace Dralaren.GarmeNex.MSSearchProcess
{
	/// <summary>
	/// Implements an IMSLayout control for displaying search process results.
	/// </summary>
	public partial class PESearchProcessDisplay : UserControl, IMSLayout, IMSReportGenerator, IMSPrintReport, IUIElementDrawFilter
	{
        /// <summary>
        /// Gives each details-grid column, looked up by name in the first band, a localized caption
        /// with an English fallback, plus visibility and header tooltip text. Internal ID columns
        /// are hidden and kept out of the column chooser so users cannot show them. The reference
        /// and library columns start hidden but stay in the chooser.
        /// </summary>
        private void InitializeDetailsGridLayout()
        {
            detailsLabel.Text = localString.LString(ResIds.IDS_PROCESS_DETAILS_SEARCH_RESULTS,
                                        "Searched references:");

            ResIds id;

            UltraGridColumn col = detailsGrid.Rows.Band.Columns["RowID"];
            id = ResIds.IDS_COLUMN_ROW_ID;
            string captionRowID = localString.LString(id, "RowID");
            col.Header.Caption = captionRowID;
            col.Hidden = true;
            col.ExcludeFromColumnChooser = ExcludeFromColumnChooser.True;

            col = detailsGrid.Rows.Band.Columns["SearchID"];
            id = ResIds.IDS_COLUMN_SEARCH_ID;
            string captionSearchID = localString.LString(id, "SearchID");
            col.Header.Caption = captionSearchID;
            col.Hidden = true;
            col.ExcludeFromColumnChooser = ExcludeFromColumnChooser.True;

            col = detailsGrid.Rows.Band.Columns["GraphID"];
            id = ResIds.IDS_COLUMN_GRAPH_ID;
            string captionGraphID = localString.LString(id, "GraphID");
            col.Header.Caption = captionGraphID;
            col.Hidden = true;
            col.ExcludeFromColumnChooser = ExcludeFromColumnChooser.True;

            col = detailsGrid.Rows.Band.Columns["HitSpectrumID"];
            id = ResIds.IDS_COLUMN_HIT_SPECTRUM_ID;
            string captionHitSpectrumID = localString.LString(id, "Reference");
            col.Header.Caption = captionHitSpectrumID;
            // Long reference IDs are cut with an ellipsis instead of wrapping or widening the
            // column.
            col.CellAppearance.TextTrimming = TextTrimming.EllipsisCharacter;
            string tooltip = localString.LString(ResIds.IDS_TOOLTIP_DETAILS_HIT);
            // Tooltip text is kept in the header's Tag rather than as a caption; the columns below
            // follow the same pattern.
            col.Header.Tag = tooltip;
            col.Hidden = true;


            col = detailsGrid.Rows.Band.Columns["HitDescription"];
            id = ResIds.IDS_COLUMN_HIT_DESCRIPTION;
            string captionHitDescription = localString.LString(id, "Reference spectrum description");
            col.Header.Caption = captionHitDescription;
            tooltip = localString.LString(ResIds.IDS_TOOLTIP_DETAILS_HIT_DESCRIPTION);
            col.Header.Tag = tooltip;

            col = detailsGrid.Rows.Band.Columns["HitCorrelation"];
            id = ResIds.IDS_COLUMN_HIT_CORRELATION;
            string captionHitCorrelation = localString.LString(id, "Correlation");
            col.Header.Caption = captionHitCorrelation;
            col.Hidden = false;
            tooltip = localString.LString(ResIds.IDS_TOOLTIP_RESULT_BEST_HIT_CORRELATION);
            col.Header.Tag = tooltip;

            col = detailsGrid.Rows.Band.Columns["LibraryName"];
            id = ResIds.IDS_COLUMN_LIBRARY_NAME;
            string captionLibraryName = localString.LString(id, "Library Name");
            col.Header.Caption = captionLibraryName;
            col.Hidden = true;
            tooltip = localString.LString(ResIds.IDS_TOOLTIP_RESULT_LIBRARY_NAME);
            col.Header.Tag = tooltip;

            col = detailsGrid.Rows.Band.Columns["LibraryPath"];
            id = ResIds.IDS_COLUMN_LIBRARY_PATH;
            string captionLibraryPath = localString.LString(id, "Library Path");
            col.Header.Caption = captionLibraryPath;
            col.CellAppearance.TextTrimming = TextTrimming.EllipsisCharacter;
            col.Hidden = true;
            tooltip = localString.LString(ResIds.IDS_TOOLTIP_RESULT_LIBRARY_PATH);
            col.Header.Tag = tooltip;

            col = detailsGrid.Rows.Band.Columns["LibraryDescription"];
            id = ResIds.IDS_COLUMN_LIBRARY_DESCRIPTION;
            string captionLibraryDescription = localString.LString(id, "Library Description");
            col.Header.Caption = captionLibraryDescription;
            col.Hidden = true;
            tooltip = localString.LString(ResIds.IDS_TOOLTIP_RESULT_LIBRARY_DESCRIPTION);
            col.Header.Tag = tooltip;

            col = detailsGrid.Rows.Band.Columns["LibraryType"];
            id = ResIds.IDS_COLUMN_LIBRARY_TYPE;
            string captionLibraryType = localString.LString(id, "Library Type");
            col.Header.Caption = captionLibraryType;
            col.ExcludeFromColumnChooser = ExcludeFromColumnChooser.True;
            col.Hidden = true;

            // These two columns get no caption because they are never shown; LoadDefaultLayout
            // reads them to redraw library spectra for selected rows.
            col = detailsGrid.Rows.Band.Columns["ReferenceID"];
            col.Hidden = true;
            col.ExcludeFromColumnChooser = ExcludeFromColumnChooser.True;

            col = detailsGrid.Rows.Band.Columns["LibraryID"];
            col.Hidden = true;
            col.ExcludeFromColumnChooser = ExcludeFromColumnChooser.True;

            // Clicking selects single cells, row selectors number rows in visible order, and
            // multi-cell copy includes the column headers.
            detailsGrid.DisplayLayout.Override.CellClickAction = CellClickAction.CellSelect;
            detailsGrid.DisplayLayout.Override.RowSelectorNumberStyle = RowSelectorNumberStyle.VisibleIndex;
            detailsGrid.DisplayLayout.Override.AllowMultiCellOperations = AllowMultiCellOperation.CopyWithHeaders;
        }

        /// <summary>
        /// Writes the current screen state into the layout table row for graphID, or into the
        /// shared default row when saveDefault is true. The row is cached so that each later save
        /// updates it in place instead of adding another row.
        /// </summary>
        private void SaveLayout(string graphID, bool saveDefault)
        {
            // Any exception is swallowed, so callers get no signal of failure, and a failure
            // partway can leave the cached row with only some columns rewritten.
            try
            {
                // Nothing is saved unless both the graph plugin and the process plugin are set.
                if (null != graphPlugin && null != processPlugin)
                {
                    // WORKAROUND
                    if (0 == resultsGrid.Selected.Rows.Count && null != resultsGrid.ActiveRow)
                    {
                        // An active row with no selection is turned into a selection. Without
                        // this, the selected and active indexes would differ and the stored
                        // selection would be reset to zero below.
                        resultsGrid.ActiveRow.Selected = true;
                    }

                    // If processPlugin does not implement IMSLayoutStore, the cast gives null, the
                    // next line throws, and the catch ends the save.
                    IMSLayoutStore pluginLayout = processPlugin as IMSLayoutStore;
                    DataTable dt = pluginLayout.LayoutTable;
                    if (null != dt)
                    {
                        DataRow row;

                        if (saveDefault)
                        {
                            row = defaultLayoutRow;
                        }
                        else
                        {
                            row = layoutRow;
                        }

                        bool bNeedToAddNewRow = false;
                        // The first save for a layout creates a detached row; it is added to the
                        // table only after every column has been filled.
                        if (null == row)
                        {
                            row = dt.NewRow();
                            bNeedToAddNewRow = true;
                        }

                        // save grid layout
                        MemoryStream ms1 = new MemoryStream();
                        // The grid layout is serialized to XML in memory and read back as a
                        // string, so it can sit in a plain table column.
                        resultsGrid.DisplayLayout.SaveAsXml(ms1);
                        ms1.Position = 0;
                        StreamReader sr1 = new StreamReader(ms1, Encoding.UTF8);
                        string Grid1Layout = sr1.ReadToEnd();

                        MemoryStream ms2 = new MemoryStream();
                        detailsGrid.DisplayLayout.SaveAsXml(ms2);
                        ms2.Position = 0;
                        StreamReader sr2 = new StreamReader(ms2);
                        string Grid2Layout = sr2.ReadToEnd();

                        // The custom-fields control supplies its own layout string, which is
                        // stored as it is.
                        string Grid3Layout = peCustomFieldsUserControl1.GetGridLayout();

                        int horizSplitterDockingSeparatorAtPoint = splitContainer1.SplitterDistance;
                        int vertSplitterDockingSeparatorAtPoint = splitContainer2.SplitterDistance;
                        int splitter2DistanceDockingSeparatorAtPoint = splitContainer3.SplitterDistance;

                        // Only the first selected results row is recorded; "0" stands for no
                        // selection.
                        string SelectedSourceRow = "0";
                        if (resultsGrid.Selected.Rows.Count > 0)
                        {
                            int n = resultsGrid.Selected.Rows[0].Index;
                            SelectedSourceRow = n.ToString();
                        }

                        // Builds a comma-terminated index list, for example "3,5," for details
                        // rows 3 and 5; the loaders depend on that trailing comma.
                        StringBuilder indexSelDetailsStringBuilder = new StringBuilder();
                        for (int j = 0; j < detailsGrid.Selected.Rows.Count; j++)
                        {
                            indexSelDetailsStringBuilder.Append(detailsGrid.Selected.Rows[j].Index.ToString());
                            indexSelDetailsStringBuilder.Append(",");
                        }
                        string SelectedDetailsRows = indexSelDetailsStringBuilder.ToString();
                        if (0 == SelectedDetailsRows.Length)
                        {
                            SelectedDetailsRows = "0";
                        }

                        int iSelectedSourceRow = 0;
                        if (null != resultsGrid.ActiveRow)
                        {
                            iSelectedSourceRow = resultsGrid.ActiveRow.Index;
                        }

                        int iSelectedDetailsRow = 0;
                        if (null != detailsGrid.ActiveRow)
                        {
                            iSelectedDetailsRow = detailsGrid.ActiveRow.Index;
                        }

                        if (saveDefault)
                        {
                            row["GraphID"] = PESearchProcessPlugin.defaultLayoutID;
                        }
                        else
                        {
                            row["GraphID"] = graphID;
                        }

                        row["Grid1Layout"] = Grid1Layout;
                        row["Grid2Layout"] = Grid2Layout;
                        row["HorizontalSplitter"] = horizSplitterDockingSeparatorAtPoint;
                        row["VerticalSplitter"] = vertSplitterDockingSeparatorAtPoint;
                        row["VerticalSplitter2"] = splitter2DistanceDockingSeparatorAtPoint;
                        row["Grid3Layout"] = Grid3Layout;

                        // The selection is kept only when the first selected results row is also
                        // the active row. For example, selected 2 and active 2 is stored, but
                        // selected 2 and active 4 is reset to zeros. A default layout always gets
                        // the reset values, so it never carries a selection.
                        if (saveDefault || (Convert.ToInt32(SelectedSourceRow) != iSelectedSourceRow))
                        {
                            row["SelectedSourceRow"] = "0";
                            row["SelectedDetailsRows"] = "0,";
                            row["ActiveSourceRow"] = 0;
                            row["ActiveDetailsRow"] = 0;
                        }
                        else
                        {
                            row["SelectedSourceRow"] = SelectedSourceRow;
                            row["SelectedDetailsRows"] = SelectedDetailsRows;
                            row["ActiveSourceRow"] = iSelectedSourceRow;
                            row["ActiveDetailsRow"] = iSelectedDetailsRow;
                        }

                        // A new row joins the table only now, fully populated.
                        if (bNeedToAddNewRow)
                        {
                            dt.Rows.Add(row);
                        }

                        // Caching the row lets the next call update it rather than append a
                        // duplicate.
                        if (saveDefault)
                        {
                            defaultLayoutRow = row;
                        }
                        else
                        {
                            layoutRow = row;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Restores grids and selection from defaultLayoutRow and does nothing if there is none.
        /// Unlike LoadLayout, it leaves the splitter distances alone. It redraws selected details
        /// rows as library spectra through their library and reference IDs rather than by file
        /// path.
        /// </summary>
        private void LoadDefaultLayout()
        {
            if (null != defaultLayoutRow)
            {
                string Grid1Layout = defaultLayoutRow["Grid1Layout"].ToString();
                string Grid2Layout = defaultLayoutRow["Grid2Layout"].ToString();
                string Grid3Layout = defaultLayoutRow["Grid3Layout"].ToString();

                UTF8Encoding encoding = new UTF8Encoding();
                // The stored XML strings are turned back into UTF-8 byte streams for the grids'
                // LoadFromXml.
                MemoryStream ms1 = new MemoryStream(encoding.GetBytes(Grid1Layout));
                MemoryStream ms2 = new MemoryStream(encoding.GetBytes(Grid2Layout));

                ms1.Position = 0;
                resultsGrid.DisplayLayout.LoadFromXml(ms1);

                ms2.Position = 0;
                detailsGrid.DisplayLayout.LoadFromXml(ms2);

                peCustomFieldsUserControl1.SetGridLayout(Grid3Layout);

                string SelectedSourceRow = defaultLayoutRow["SelectedSourceRow"].ToString();
                // Int32.Parse throws on a non-numeric stored value, and this method has no catch.
                int iSelectedSourceRow = Int32.Parse(SelectedSourceRow);
                string SelectedDetailsRows = defaultLayoutRow["SelectedDetailsRows"].ToString();
                string[] SelectedDetailsRowsArray = SelectedDetailsRows.Split(',');

                int iActiveSourceRow = Int32.Parse(defaultLayoutRow["ActiveSourceRow"].ToString());
                int iActiveDetailsRow = Int32.Parse(defaultLayoutRow["ActiveDetailsRow"].ToString());

                updateDefaultLayout = false;

                ClearGraph(); // clear chromatogram / spectrum / fragmentogram

                // The results row is restored only when its index is still in range and equals the
                // saved active index, matching the rule SaveLayout used when writing.
                if ((iSelectedSourceRow < resultsGrid.Rows.Count) && (iActiveSourceRow == iSelectedSourceRow))
                {
                    // The selection handler is detached while the row is selected in code.
                    resultsGrid.AfterSelectChange -= resultsGrid_AfterSelectChange;
                    detailsGrid.Selected.Rows.Clear();

                    UltraGridRow row = resultsGrid.Rows[iSelectedSourceRow];
                    row.Activate();
                    row.Selected = true;

                    // Operand and Name(ID) become AddGraph's source ID and key; an empty name
                    // makes the operand the key.
                    string operand = (string)row.Cells["Operand"].Value;
                    string keyname = row.Cells["Name(ID)"].Value.ToString();
                    AddGraph(operand, keyname);
                    axGsgraph321.YUnits = (int)GetGraphYDisplayUnit();
                    // Removing before adding leaves exactly one subscription from this code,
                    // however often the layout is loaded.
                    axGsgraph321.CurveMenuItemSelected -= new _DGsgraph32Events_CurveMenuItemSelectedEventHandler(OnCurveMenuItemSelected);
                    axGsgraph321.CurveMenuItemSelected += new _DGsgraph32Events_CurveMenuItemSelectedEventHandler(OnCurveMenuItemSelected);

                    int displayType = (int)row.Cells["Flags"].Value;
                    // Only rows flagged as ranges get range markers, taken from their
                    // RangeDoubleArray cell.
                    if ((int)FlagsRows.Range == displayType)
                    {
                        double[] dRange = (double[])row.Cells["RangeDoubleArray"].Value;
                        SetupGraphRangeMarkers(dRange);
                    }
                    resultsGrid.AfterSelectChange += resultsGrid_AfterSelectChange;
                }

                // The details handler stays detached while the active row is restored and every
                // saved row is reselected.
                detailsGrid.AfterSelectChange -= detailsGrid_AfterSelectChange;
                if (iActiveDetailsRow < detailsGrid.Rows.Count)
                {
                    detailsGrid.Rows[iActiveDetailsRow].Activate();
                }

                // The loop stops before the last array element, which is the empty entry after the
                // trailing comma. For example, "3,5," splits into "3", "5" and "", the upper bound
                // is 2, and rows 3 and 5 are selected.
                for (int j = 0, iMax = SelectedDetailsRowsArray.GetUpperBound(0); j < iMax; j++)
                {
                    if (Int32.Parse(SelectedDetailsRowsArray[j]) < detailsGrid.Rows.Count)
                    {
                        UltraGridRow rowDetails = detailsGrid.Rows[Int32.Parse(SelectedDetailsRowsArray[j])];
                        rowDetails.Selected = true;

                        // get the library ID for current selected row
                        string referenceID = rowDetails.Cells["ReferenceID"].Value.ToString();
                        string libraryID = rowDetails.Cells["LibraryID"].Value.ToString();
                        string hitSpectrumID = rowDetails.Cells["HitSpectrumID"].Value.ToString();
                        string error = "";

                        // A failure to draw a library spectrum is written into error, which is
                        // then ignored.
                        AddLibraryGraph(libraryID, referenceID, hitSpectrumID, ref error);

                        // update custom fields for the first row only
                        if (0 == j)
                        {
                            // j counts list entries, so this uses the first stored index (3 for
                            // "3,5,"), and only when that index is in range.
                            PopulateCustomFieldsGrid(libraryID, referenceID, rowDetails.Cells["HitSpectrumID"].Value.ToString());
                        }
                    }
                }
                detailsGrid.AfterSelectChange += detailsGrid_AfterSelectChange;
            }
        }

        /// <summary>
        /// Restores a graph's own layout from layoutRow and does nothing if there is none. It
        /// reapplies grid layouts, splitter distances and selection, then redraws the source curve
        /// and each selected reference spectrum from its file path.
        /// </summary>
        private void LoadLayout()
        {
            if (null != layoutRow)
            {
                string Grid1Layout = layoutRow["Grid1Layout"].ToString();
                string Grid2Layout = layoutRow["Grid2Layout"].ToString();
                string Grid3Layout = layoutRow["Grid3Layout"].ToString();

                UTF8Encoding encoding = new UTF8Encoding();
                MemoryStream ms1 = new MemoryStream(encoding.GetBytes(Grid1Layout));
                MemoryStream ms2 = new MemoryStream(encoding.GetBytes(Grid2Layout));

                ms1.Position = 0;
                resultsGrid.DisplayLayout.LoadFromXml(ms1);

                ms2.Position = 0;
                detailsGrid.DisplayLayout.LoadFromXml(ms2);

                peCustomFieldsUserControl1.SetGridLayout(Grid3Layout);

                string SelectedSourceRow = layoutRow["SelectedSourceRow"].ToString();
                int iSelectedSourceRow = Int32.Parse(SelectedSourceRow);
                string SelectedDetailsRows = layoutRow["SelectedDetailsRows"].ToString();
                string[] SelectedDetailsRowsArray = SelectedDetailsRows.Split(',');

                int iActiveSourceRow = Int32.Parse(layoutRow["ActiveSourceRow"].ToString());
                int iActiveDetailsRow = Int32.Parse(layoutRow["ActiveDetailsRow"].ToString());

                int horizSplitterDockingSeparatorAtPoint = 0;
                // TryParse leaves a splitter alone when its stored value is missing or
                // non-numeric.
                if (Int32.TryParse(layoutRow["HorizontalSplitter"].ToString(), out horizSplitterDockingSeparatorAtPoint))
                {
                    // While bOneTimeSetSplitterDistance is true, saved splitter distances are not
                    // applied.
                    if (!bOneTimeSetSplitterDistance)
                        splitContainer1.SplitterDistance = horizSplitterDockingSeparatorAtPoint;
                }

                int vertSplitterDockingSeparatorAtPoint = 0;
                if (Int32.TryParse(layoutRow["VerticalSplitter"].ToString(), out vertSplitterDockingSeparatorAtPoint))
                {
                    if (!bOneTimeSetSplitterDistance)
                        splitContainer2.SplitterDistance = vertSplitterDockingSeparatorAtPoint;
                }

                int splitter2DistanceDockingSeparatorAtPoint = 0;
                if (Int32.TryParse(layoutRow["VerticalSplitter2"].ToString(), out splitter2DistanceDockingSeparatorAtPoint))
                {
                    if (!bOneTimeSetSplitterDistance)
                        splitContainer3.SplitterDistance = splitter2DistanceDockingSeparatorAtPoint;
                }

                // ClearGraph acts only when bLoaded is set, so the curves are removed again below
                // without that check before the source row is redrawn.
                ClearGraph(); // clear chromatogram / spectrum / fragmentogram

                if ((iSelectedSourceRow < resultsGrid.Rows.Count) && (iActiveSourceRow == iSelectedSourceRow))
                {
                    try
                    {
                        // Curves are removed from the highest index down to 1. Any exception is
                        // ignored so the restore continues.
                        int nCurves = axGsgraph321.NumberOfCurves;
                        for (int j = nCurves; j > 0; j--)
                        {
                            axGsgraph321.set_DSHandles((short)j, null);
                        }
                        displayedSpectra.Clear();

                    }
                    catch (Exception)
                    {
                    }

                    resultsGrid.AfterSelectChange -= resultsGrid_AfterSelectChange;
                    detailsGrid.Selected.Rows.Clear();

                    UltraGridRow row = resultsGrid.Rows[iSelectedSourceRow];
                    row.Activate();
                    row.Selected = true;

                    string operand = (string)row.Cells["Operand"].Value;
                    string keyname = row.Cells["Name(ID)"].Value.ToString();
                    AddGraph(operand, keyname);
                    axGsgraph321.YUnits = (int)GetGraphYDisplayUnit();
                    int displayType = (int)row.Cells["Flags"].Value;
                    if ((int)FlagsRows.Range == displayType)
                    {
                        double[] dRange = (double[])row.Cells["RangeDoubleArray"].Value;
                        SetupGraphRangeMarkers(dRange);
                    }
                    resultsGrid.AfterSelectChange += resultsGrid_AfterSelectChange;
                }

                detailsGrid.AfterSelectChange -= detailsGrid_AfterSelectChange;
                if (iActiveDetailsRow < detailsGrid.Rows.Count)
                {
                    detailsGrid.Rows[iActiveDetailsRow].Activate();
                }

                // Same trailing-comma bound as in LoadDefaultLayout: only entries followed by a
                // comma are read.
                for (int j = 0, iMax = SelectedDetailsRowsArray.GetUpperBound(0); j < iMax; j++)
                {
                    if (Int32.Parse(SelectedDetailsRowsArray[j]) < detailsGrid.Rows.Count)
                    {
                        UltraGridRow rowDetails = detailsGrid.Rows[Int32.Parse(SelectedDetailsRowsArray[j])];
                        rowDetails.Selected = true;
                        string hitSpectrumID = rowDetails.Cells["HitSpectrumID"].Value.ToString();
                        string error = "";

                        // The hit spectrum ID is treated as a file path and loaded directly; load
                        // or display errors are ignored.
                        AddGraph(hitSpectrumID, ref error);

                        // update custom fields for the first row only
                        if (0 == j)
                        {
                            // Custom fields are filled from the hit spectrum ID alone, with empty
                            // library and reference IDs.
                            PopulateCustomFieldsGrid("", "", rowDetails.Cells["HitSpectrumID"].Value.ToString());
                        }
                    }
                }
                detailsGrid.AfterSelectChange += detailsGrid_AfterSelectChange;

                // Reselecting the active details row happens after the handler is attached again,
                // unlike the selections in the loop.
                if (null != detailsGrid.ActiveRow)
                {
                    detailsGrid.ActiveRow.Selected = true;
                }
            }
        }

        /// <summary>
        /// Keeps the layout table in step with the results grid: a graph with results has its
        /// layout saved, and one without results has its rows removed.
        /// </summary>
        private void UpdateLayout(string graphID)
        {
            int rowsCount = 0;
            if (null != resultsGrid.Rows)
            {
                rowsCount = resultsGrid.Rows.Count;
            }

            if (rowsCount > 0) // need to save
            {
                SaveLayout(graphID, false);
            }
            else // remove it from the layout table to save space
            {
                // As in SaveLayout, processPlugin is expected to implement IMSLayoutStore; here
                // there is no catch around the call.
                IMSLayoutStore pluginLayout = processPlugin as IMSLayoutStore;
                DataTable dt = pluginLayout.LayoutTable;
                if (null != dt)
                {
                    StringBuilder sb = new StringBuilder();
                    sb.Append("GraphID = '");
                    // Single quotes are doubled for the DataTable filter syntax, so "a'b" becomes
                    // GraphID = 'a''b'; a null ID yields GraphID = ''.
                    sb.Append(null != graphID ? graphID.Replace("'", "''") : graphID);
                    sb.Append("'");

                    DataRow[] rows = dt.Select(sb.ToString());
                    int iCount = rows.Length;
                    // Rows are deleted from last to first, and every row matching the graph ID is
                    // removed.
                    for (int j = iCount - 1; j >= 0; j--)
                    {
                        rows[j].Delete();
                    }
                }
            }
        }

        /// <summary>
        /// Removes every curve from the graph control and empties displayedSpectra so AddGraph will
        /// accept those keys again. It works only after bLoaded is set, and any control error is
        /// swallowed.
        /// </summary>
        private void ClearGraph()
        {
            if (bLoaded)
            {
                try
                {
                    int nCurves = axGsgraph321.NumberOfCurves;
                    // Curve indexes start at 1, matching AddGraph's pre-increment, and are cleared
                    // from the top down.
                    for (int j = nCurves; j > 0; j--)
                    {
                        axGsgraph321.set_DSHandles((short)j, null);
                    }
                    displayedSpectra.Clear();
                    // The readout line count returns to 2 once the graph is empty.
                    axGsgraph321.NumberOfReadoutLines = 2;
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Clears the details selection with the handler detached, so clearing does not trigger its
        /// response.
        /// </summary>
        private void ClearDetailsGridSelection()
        {
            detailsGrid.AfterSelectChange -= detailsGrid_AfterSelectChange;
            detailsGrid.Selected.Rows.Clear();
            detailsGrid.AfterSelectChange += detailsGrid_AfterSelectChange;
        }
        /// <summary>
        /// Adds one colored curve for a source dataset unless a curve with the same key is already
        /// shown. The dataset and color come from LookupNamedIDSet2C1I. Any exception, including a
        /// null key, is swallowed.
        /// </summary>
        private void AddGraph(string sourceID, string key)
        {
            try
            {
                // An empty key falls back to the source ID, so the dictionary key is never empty
                // unless the source ID is.
                if (0 == key.Length)
                {
                    key = sourceID;
                }

                if (!displayedSpectra.ContainsKey(key))
                {
                    NamedIDSet2C1I namedIDSet2C1I = new NamedIDSet2C1I();
                    if (LookupNamedIDSet2C1I(sourceID, key, ref namedIDSet2C1I))
                    {
                        IDSet2C1I ds = namedIDSet2C1I.Dataset;

                        uint olecolor = OLECOLOR.FromColor(namedIDSet2C1I.Color);
                        // The new curve goes in the slot after the current last one. For example,
                        // with 2 curves shown, it becomes curve 3.
                        short curveindex = (short)axGsgraph321.NumberOfCurves;
                        axGsgraph321.set_DSHandles(++curveindex, ds);
                        // The color is applied through the index the control reports for this
                        // dataset rather than the slot just written.
                        short handleIndex = axGsgraph321.get_IndexFromDispatch(ds);
                        axGsgraph321.set_CurveColors(handleIndex, olecolor);

                        displayedSpectra.Add(key, ds);

                        // Readout lines grow with the curve count only up to maxReadoutLines. For
                        // example, with a limit of 3, a fourth curve leaves the count at 3.
                        if (curveindex <= maxReadoutLines)
                        {
                            axGsgraph321.NumberOfReadoutLines = curveindex;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Loads a dataset file at path and adds it as an uncolored curve keyed by the path. It
        /// returns true if the curve is added or was already shown. On failure it returns false and
        /// puts a localized "Cannot load" or "Cannot display" message, followed by the path, into
        /// error.
        /// </summary>
        private bool AddGraph(string path, ref string error)
        {
            bool bRetVal = false;
            if (!displayedSpectra.ContainsKey(path))
            {
                DSet2C1IClass dataSet = new PEDATASERVERLib.DSet2C1IClass();
                IDSet2C1I ds2C = null;
                try
                {
                    System.Runtime.InteropServices.ComTypes.IPersistFile pf;
                    pf = (System.Runtime.InteropServices.ComTypes.IPersistFile)dataSet;
                    // The COM dataset is read through IPersistFile.Load; any failure here leaves
                    // ds2C null, so no curve is attempted.
                    pf.Load(path, 0);
                    ds2C = dataSet;
                    IDSet2C1Iex.dsAlias(ds2C);

                }
                catch (Exception)
                {
                    string msg = localString.LString(ResIds.IDS_ERROR_LOAD_GRAPH_PREFIX, "Cannot load: ");
                    error = msg + path;
                }

                if (null != ds2C)
                {
                    try
                    {
                        // Curve slot numbering and the readout line cap work as in the other
                        // overload.
                        short curveindex = (short)axGsgraph321.NumberOfCurves;
                        axGsgraph321.set_DSHandles(++curveindex, ds2C);

                        displayedSpectra.Add(path, ds2C);

                        if (curveindex <= maxReadoutLines)
                        {
                            axGsgraph321.NumberOfReadoutLines = curveindex;
                        }

                        bRetVal = true;
                    }
                    catch (Exception)
                    {
                        string msg = localString.LString(ResIds.IDS_ERROR_DISPLAY_GRAPH_PREFIX, "Cannot display: ");
                        error = msg + path;
                    }
                }
            }
            else
            {
                // A path already displayed counts as success, and error is left unchanged.
                bRetVal = true;
            }
            return bRetVal;
        }

        /// <summary>
        /// Selects the first details row whose RowID text equals the active results row's RowID. It
        /// does nothing when the details grid is empty, there is no active results row, or nothing
        /// matches.
        /// </summary>
        private void ShowTopmostDetailsSpectrum()
        {
            if (detailsGrid.Rows.Count > 0 && null != resultsGrid.ActiveRow)
            {
                UltraGridRow row = resultsGrid.ActiveRow;
                string rowID = row.Cells["RowID"].Value.ToString();
                int count = detailsGrid.Rows.Count;
                UltraGridRow detailsRow = null;
                for (int i = 0; i < count && null == detailsRow; i++)
                {
                    UltraGridRow iRow = detailsGrid.Rows[i];
                    if (iRow.Cells["RowID"].Value.ToString() == rowID)
                    {
                        detailsRow = iRow;
                    }
                }
                if (null != detailsRow)
                {
                    // Only the clearing runs with the handler detached; the match is activated and
                    // selected after it is attached again.
                    ClearDetailsGridSelection();
                    detailsRow.Activate();
                    detailsRow.Selected = true;
                }
            }
        }

        /// <summary>
        /// Checks the parent graph plugin, found by ParentID through the host application, and then
        /// this graph plugin, and closes the Search tab on either one that has no search results.
        /// </summary>
        private void CloseEmptyTabs()
        {
            string graphPluginParentId = graphPlugin.ParentID;
            if (graphPluginParentId.Length > 0)
            {
                IMSGraph parentGraphPlugin = graphPlugin.HostApplication.FindPlugin(graphPluginParentId) as IMSGraph;
                if (null != parentGraphPlugin)
                {
                    CloseEmptyTab(parentGraphPlugin);
                }
            }

            IMSGraph thisGraphPlugin = graphPlugin as IMSGraph;
            if (null != thisGraphPlugin)
            {
                CloseEmptyTab(thisGraphPlugin);
            }
        }

        /// <summary>
        /// Removes this process's "Search" tab from the graph when the graph has no Search result
        /// or a result with zero entries. Graphs that do not implement IMSGraphProcessResults are
        /// left alone.
        /// </summary>
        private void CloseEmptyTab(IMSGraph graph)
        {
            IMSGraphProcessResults r = graph as IMSGraphProcessResults;
            if (null != r)
            {
                bool bRemoveTab = true;
                IMSProcessResult pr = r.ProcessResult("Search");
                if (null != pr)
                {
                    bRemoveTab = (pr.NumberOfResults == 0);
                }

                if (bRemoveTab)
                {
                    // The tab is keyed by the process ID, so nothing is removed if processPlugin
                    // does not implement IMSProcess.
                    IMSProcess p = processPlugin as IMSProcess;
                    if (null != p)
                    {
                        graph.RemoveTab(p.ProcessID, "Search");
                    }
                }
            }
        }

        /// <summary>
        /// Makes the first results row the current one after clearing the selection, but only once
        /// bLoaded is set.
        /// </summary>
        private void SelectDefaultResult()
        {
            if (bLoaded)
            {
                if (null != resultsGrid.Rows)
                {
                    if (resultsGrid.Rows.Count > 0)
                    {
                        resultsGrid.Selected.Rows.Clear();
                        UltraGridRow row = resultsGrid.Rows[0];
                        // If row 0 is already active, activating it again would change nothing, so
                        // the source and topmost details spectra are drawn directly. Otherwise the
                        // row is activated and selected.
                        if (row.Activated)
                        {
                            ShowResultsSpectrum();
                            ShowTopmostDetailsSpectrum();
                        }
                        else
                        {
                            row.Activate();
                            row.Selected = true;
                        }
                    }
                }
                else
                {
                    // The graph is cleared only when the grid has no row collection; an empty
                    // collection leaves the curves as they are.
                    ClearGraph();
                }
            }
        }
    }
}
