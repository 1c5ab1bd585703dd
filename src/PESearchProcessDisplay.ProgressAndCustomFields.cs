/*
 * Runs the search-results control while a search is in progress and after it ends. It reports
 * progress, lists errors, handles keys and menu clicks in the grids, applies a chosen hit as best
 * result, keeps other open results views in step, and fills the custom-fields panel. A search is
 * expected to call StartProgress (int array state), then DoProgressStep any number of times, then
 * EndProgress (bool array state); the first and last send "Searching" synch events with true and
 * false. Shared state ties the methods together. errorTable feeds the error link. displayedSpectra
 * is filled by LoadGraph and read by PopulateCustomFieldsGrid. statusFormat is built by
 * ShowInProgressControls and formatted by DoProgressStep and EndProgress.
 */
using System;
using System.Data;
using System.IO;
using System.Resources;
using System.Windows.Forms;
using System.Drawing;
using System.Threading;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime.Remoting;
using System.Runtime.Serialization.Formatters.Soap;

using Dralaren.GarmeNex.Support;
using Dralaren.GarmeNex.MSInterfaces;
using PEDATASERVERLib;
using AxGSGRAPH32Lib;
using Infragistics;
using Infragistics.Win;
using Infragistics.Win.FormattedLinkLabel;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win.UltraWinStatusBar;
using Infragistics.Win.UltraWinToolbars;
using Infragistics.Win.UltraWinEditors;
using Infragistics.Win.UltraWinProgressBar;
using Infragistics.Win.UltraWinTabControl;
using Infragistics.Win.Misc;

namespace Dralaren.GarmeNex.MSSearchProcess
{
    public partial class PESearchProcessDisplay : UserControl, IMSLayout, IMSReportGenerator, IMSPrintReport, IUIElementDrawFilter
    {
        //Shows a modal form that lists the errors.
        private void errorLinkLabel_LinkClicked(object sender, Infragistics.Win.FormattedLinkLabel.LinkClickedEventArgs e)
        {
            // The DataView is built fresh over errorTable, so its RowFilter affects only the
            // dialog and leaves errorTable.DefaultView untouched.
            SearchErrorReportDlg errorReport = new SearchErrorReportDlg(processPlugin);
            //apply error filter if processing a single spectrum
            DataView filteredErrorView = new DataView(errorTable);
            if (parentIsSingleGraph)
            {
                // Single quotes in the display name are doubled so the RowFilter expression stays
                // valid; a name Mix'A becomes SourceSpectrumName = 'Mix''A'.
                string filter = "SourceSpectrumName = '{0}'";
                filteredErrorView.RowFilter = String.Format(filter, graphPlugin.DisplayName.Replace("'", "''"));
            }
            errorReport.DataView = filteredErrorView;
            // ShowDialog blocks until the user closes the error list.
            errorReport.ShowDialog();
        }

        /// <summary>
        /// Curves are added only when the graph has none, so calling this again on a populated
        /// graph changes nothing. Any exception ends the loop silently, and the curves already
        /// added stay.
        /// </summary>
        public void LoadGraph(List<NamedIDSet2C1I> sourceGraphSpectra)
        {
            try
            {
                if (axGsgraph321.NumberOfCurves == 0)
                {
                    foreach (NamedIDSet2C1I namedIDSet2d in sourceGraphSpectra)
                    {
                        string displayName = namedIDSet2d.DisplayName;
                        IDSet2C1I ds = namedIDSet2d.Dataset;

                        uint color = OLECOLOR.FromColor(namedIDSet2d.Color);

                        // The curve count is pre-incremented, so with 0 curves the dataset goes
                        // into handle slot 1, then slot 2, and so on. The colour is then set
                        // through the index the graph reports for that dataset rather than the
                        // slot number.
                        short numberOfCurves = (short)axGsgraph321.NumberOfCurves;
                        axGsgraph321.set_DSHandles(++numberOfCurves, ds);
                        short index = axGsgraph321.get_IndexFromDispatch(ds);
                        axGsgraph321.set_CurveColors(index, color);

                        // A duplicate display name keeps the last spectrum of that name.
                        displayedSpectra[displayName] = ds;
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Only acts when this display belongs to a single graph. It finds the parent graph,
        /// locates the one control with this control's Name in the parent's search tab panel, and
        /// takes over that control's errorTable. It then shows the error link only if some error
        /// rows name this graph's spectrum.
        /// </summary>
        internal void OnSearchTabActivate()
        {
            if (parentIsSingleGraph)
            {
                IMSPlugin host = GraphPlugin.HostApplication.FindPlugin(((IMSGraph)GraphPlugin).ParentPluginID);
                if (host != null && host is IMSGraph)
                {
                    IMSGraph hostGraph = (IMSGraph)host;
                    Panel searchPanel = hostGraph.GetTabPanel(tabID);
                    if (searchPanel != null)
                    {
                        Control[] resultsControl = searchPanel.Controls.Find(Name, true);
                        // Exactly one matching control is required; zero or several matches leave
                        // the error link as it was.
                        if (resultsControl != null && resultsControl.Length == 1 && resultsControl[0] is PESearchProcessDisplay)
                        {
                            PESearchProcessDisplay resultsDisplay = (PESearchProcessDisplay)resultsControl[0];
                            errorTable = resultsDisplay.errorTable;
                            if (errorTable != null && errorTable.Rows.Count > 0)
                            {
                                // Unlike the dialog, this filter is set on the shared table's
                                // DefaultView, and Count then gives the number of error rows for
                                // this spectrum.
                                DataView filteredErrorView = errorTable.DefaultView;
                                string filter = "SourceSpectrumName = '{0}'";
                                filteredErrorView.RowFilter = String.Format(filter, graphPlugin.DisplayName.Replace("'", "''"));
                                ShowErrorLinkControl(filteredErrorView.Count > 0);
                            }
                            else //no error table this graph
                            {
                                ShowErrorLinkControl(false);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Activation work runs only when the new tab's key is TabID and its Tag differs from tabID
        /// (or is null while tabID is set). Every other tab change falls through, closes chooser
        /// dialogs and detaches the permissions handler.
        /// </summary>
        internal void tabControl_ActiveTabChanged(object sender, Infragistics.Win.UltraWinTabControl.ActiveTabChangedEventArgs e)
        {
            if (e.Tab.Key == TabID)
            {
                if ((e.Tab.Tag == null && tabID != null)
                    || (e.Tab.Tag != null && e.Tab.Tag.ToString() != tabID))
                {
                    // The error link state is refreshed before permissions are read again, so both
                    // reflect the current search results on activation.
                    OnSearchTabActivate();

                    //permissions have changed since last time
                    SetupGraphCopyToClipboard(axGsgraph321);

                    // The handler is attached while this tab is active and detached at the end of
                    // the method when another tab is activated, so permission changes are only
                    // handled for the visible search tab.
                    Dralaren.GarmeNex.Support.PECommandEnabler.PermissionsChanged += PermissionsChanged_EventHandler;
                    return;
                }
            }
            CloseChooserDialogs(); //Seems to be the only consistent way to catch this event
            Dralaren.GarmeNex.Support.PECommandEnabler.PermissionsChanged -= PermissionsChanged_EventHandler;
        }

        private void SetupGraphCopyToClipboard(AxGsgraph32 graph)
        {
            graph.InteractionFlags = 0;
            graph.InteractionFlags |= (int)Dralaren.GarmeNex.MSInterfaces.GraphInteractionFlags.enableCopyToClipboard;
            if (!PECommandEnabler.CanRunWithPermission(Dralaren.GarmeNex.MSInterfaces.Permissions.COPY_TO_CLIPBOARD))
            {
                graph.InteractionFlags = (int)GraphInteractionFlags.disableCopyToClipboard;
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            // Only raises the flag; nothing here stops the search directly, so the running search
            // has to read IsCancelled to stop.
            IsCancelled = true;
        }

        private void btnSetAsResult_Click(object sender, EventArgs e)
        {
            //Apply hit from MSSDetailsSpectrum on to User record.
            try
            {
                //Get Hit details.
                if (detailsGrid.ActiveRow != null)
                {
                    // The active row of the details grid supplies the three keys used below: its
                    // own RowID, the SearchID of the query and the GraphID.
                    UltraGridRow row = detailsGrid.ActiveRow;

                    string detailsRowID = row.Cells["RowID"].Value.ToString();
                    string queryID = row.Cells["SearchID"].Value.ToString();
                    string graphID = row.Cells["GraphID"].Value.ToString();

                    //Work out the library id for which we need to apply the hit.
                    DataTable dt = sourceView.Table;

                    // Rows.Find with a two-value array needs the source table's primary key to be
                    // two columns in the order SearchID, GraphID. If no row matches,
                    // querySourceRow is null and the next line throws into the empty catch.
                    Object[] keys = new Object[2];
                    keys[0] = queryID;
                    keys[1] = graphID;
                    DataRow querySourceRow = dt.Rows.Find(keys);
                    // The query source row's Operand column holds the library ID that the hit is
                    // applied against.
                    string libraryID = querySourceRow["Operand"].ToString();

                    //Get result row.
                    DataTable detTable = detailView.Table;
                    // The first details row whose RowID matches is the one applied; any further
                    // matches are ignored.
                    string strExpr = string.Format("RowID='{0}'", detailsRowID);
                    DataRow[] rows = detTable.Select(strExpr);
                    if (rows.Length > 0)
                    {
                        DataRow r = rows[0];

                        //Apply hit details to table.  Apply to the current graphPlugin
                        IMSGraphProcessResults results = this.graphPlugin as IMSGraphProcessResults;
                        IMSProcessResult processResult = null;
                        if (results != null)
                        {
                            // Results are looked up under the "Search" key. If this graph has no
                            // such result, only the other plugin below is updated.
                            processResult = results.ProcessResult("Search");
                            if (processResult != null)
                            {
                                processResult.ModifyBestHitResult(queryID, libraryID, r);
                                results.UpdateResultsTab(); //Update grid
                            }
                        }

                        /*Apply hit to the host because of the possibility of 
                         * having open results windows for both a sr* result and the associated 
                         * hstr* search host*/
                        string otherGraphPluginID;
                        // Picks the second plugin to update. If this graph is the library itself,
                        // that is its parent; otherwise it is the library. For example, with ID
                        // "L1" and libraryID "L1" the parent is updated, while with libraryID "L2"
                        // plugin "L2" is updated.
                        if (GraphPlugin.ID == libraryID)
                        {
                            otherGraphPluginID = GraphPlugin.ParentID;
                        }
                        else
                        {
                            otherGraphPluginID = libraryID;
                        }
                        IMSHost appHost = GraphPlugin.HostApplication;
                        IMSGraphProcessResults processResults = appHost.FindPlugin(otherGraphPluginID) as IMSGraphProcessResults;
                        if (processResults != null)
                        {
                            processResult = processResults.ProcessResult("Search");
                            if (processResult != null)
                            {
                                processResult.ModifyBestHitResult(queryID, libraryID, r);
                                processResults.UpdateResultsTab(); //Update grid.
                                // If the host does not implement IMSSynch, FireSynch throws after
                                // the other plugin's results were already modified, so the synch
                                // event is lost but the change stays.
                                IMSSynch synchroniser = appHost as IMSSynch;
                                ApplyHitDetails data = new ApplyHitDetails(otherGraphPluginID, r);
                                SynchEventArgs synchEventArgs = new SynchEventArgs("NewBestHit", data);
                                // Other displays receive this through SynchEventHandler, which
                                // selects the row only in the display whose graph ID matches.
                                synchroniser.FireSynch(this, synchEventArgs);
                            }
                        }
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Reacts to two synch events. "NewBestHit" aimed at this graph selects the matching
        /// details row. "RefreshExplorer" re-runs the details selection handler. Any other event
        /// ID, and any exception, is ignored.
        /// </summary>
        public void SynchEventHandler(object sender, SynchEventArgs e)
        {
            try
            {
                if (e.EventID == "NewBestHit")
                {
                    string graphID = ((ApplyHitDetails)e.Data).graphID;

                    if (graphID == GraphPlugin.ID)//for this graph
                    {
                        DataRow r = ((ApplyHitDetails)e.Data).details;

                        string detailsRowID = r["RowID"].ToString();
                        
                        //Find the row.
                        UltraGridRow ultraRow = null;
                        // Linear scan comparing RowID as strings; it stops at the first match.
                        for (int i = 0; i < detailsGrid.Rows.Count && ultraRow == null; i++)
                        {
                            UltraGridRow row = detailsGrid.Rows[i];
                            if (row.Cells["RowID"].Value.ToString() == detailsRowID)
                            {
                                ultraRow = row;
                            }
                        }

                        if (ultraRow != null)
                        {
                            // Earlier selections are cleared so that, after Activate, the hit row
                            // is the only selected one.
                            this.ClearDetailsGridSelection();

                            ultraRow.Activate();
                            ultraRow.Selected = true;
                        }
                    }
                }
                else if (e.EventID == "RefreshExplorer")
                {
                    AfterSelectChangeEventArgs ultraEventArgs = new AfterSelectChangeEventArgs(typeof(UltraGridRow));
                    // The handler is detached while it is called directly, so any selection change
                    // it makes cannot raise it again before it returns; it is reattached
                    // afterwards.
                    this.detailsGrid.AfterSelectChange -= new AfterSelectChangeEventHandler(this.detailsGrid_AfterSelectChange);
                    this.detailsGrid_AfterSelectChange(null, ultraEventArgs);
                    this.detailsGrid.AfterSelectChange += new AfterSelectChangeEventHandler(this.detailsGrid_AfterSelectChange);
                }
            }
            catch { }
        }

        private void ultraToolbarsManager1_ToolClick(object sender, ToolClickEventArgs e)
        {
            string id;
            // The tool key is mapped to a menu ID; any ID other than the four named ones, and a
            // null ID, both end in SendToSampleNode with the same lookup.
            if ((id = ToolID.ID(e.Tool.Key)) != null)
            {
                switch (id)
                {
                    case sourceGridMenuDeleteID:    //delete
                        DeleteSelectedResult();
                        break;
                    case sourceGridMenuDeleteAllID: //Delete all results
                        DeleteAllResults();
                        break;
                    case copyResultsMenuID:
                        CopyResults();
                        break;
                    case copyDetailsMenuID:
                        CopyDetails();
                        break;
                    case sendSpectraToSampleNode:
                        SendToSampleNode(ToolID.ID(e.Tool.Key));
                        break;
                    default: 
                        SendToSampleNode(ToolID.ID(e.Tool.Key)); 
                        break;                
                }
            }
            else
            {
                SendToSampleNode(ToolID.ID(e.Tool.Key));
            }
        }

        private void axGsgraph321_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            // Marking Up and Down as input keys lets the graph control receive them instead of the
            // form using them to move focus.
            if (e.KeyCode == Keys.Down || e.KeyCode == Keys.Up)
            {
                e.IsInputKey = true;
            }
        }

        private void resultsGrid_MouseEnterElement(object sender, Infragistics.Win.UIElementEventArgs e)
        {
            try
            {
                if (e != null && e.Element != null)
                {
                    // Hovering over a grid element adjusts that grid's in-cell behaviour for the
                    // element under the mouse.
                    SetGridInCellBehaviour(resultsGrid, e.Element);
                }
            }
            catch { }
        }

        private void detailsGrid_MouseEnterElement(object sender, Infragistics.Win.UIElementEventArgs e)
        {
            try
            {
                if (e != null && e.Element != null)
                {
                    SetGridInCellBehaviour(detailsGrid, e.Element);
                }
            }
            catch { }
        }

        private void resultsGrid_KeyDown(object sender, KeyEventArgs e)
        {
            UltraGridCell cell = resultsGrid.ActiveCell;
            bool inEditMode = false;
            if (cell != null)
            {
                inEditMode = cell.IsInEditMode;
            }

            switch (e.KeyCode)
            {
                case Keys.Delete:
                    // Delete is acted on only outside cell edit mode. In edit mode it reaches the
                    // cell editor unchanged.
                    if (inEditMode == false)
                    {
                        // Under enhanced security the key is swallowed without deleting. Otherwise
                        // deletion happens only when the context menu's delete button is enabled,
                        // so keyboard and menu share the same rule.
                        if (!PECommandEnabler.IsEnhancedSecurity)
                        {
                            PopupMenuTool popupMenuTool;
                            ButtonTool buttonTool;
                            bool enabled;

                            popupMenuTool = (PopupMenuTool)ultraToolbarsManager1.Tools[sourceGridContextMenuID];
                            buttonTool = (ButtonTool)popupMenuTool.Tools[sourceGridMenuDeleteID];
                            enabled = buttonTool.EnabledResolved;

                            if (enabled == true)
                            {
                                DeleteSelectedResult();
                            }
                        }

                        // Marking the key handled stops the grid from applying its own row
                        // deletion whether or not a result was deleted.
                        e.Handled = true;
                    }
                    break;
            }
        }

        private void detailsGrid_KeyDown(object sender, KeyEventArgs e)
        {
            UltraGridCell cell = detailsGrid.ActiveCell;
            Boolean inEditMode = false;
            if (cell != null)
            {
                inEditMode = cell.IsInEditMode;
            }

            switch (e.KeyCode)
            {
                case Keys.Delete:
                    // Delete is always swallowed while processing, even in edit mode. When idle it
                    // is swallowed only outside edit mode, so rows are never deleted from the
                    // details grid by key.
                    if (IsProcessing)
                    {
                        e.Handled = true;
                    }
                    else if (inEditMode == false)
                    {
                        e.Handled = true;
                    }
                    break;
            }
        }

        /// <summary>
        /// State must be an int array of four values: minimum, maximum, step and a flag whose
        /// positive value shows the Cancel button. For example, {0, 50, 1, 1} gives a 0 to 50 bar
        /// advancing by 1 with Cancel visible. A null or shorter array throws, and the remaining
        /// setup is skipped.
        /// </summary>
        public void StartProgress(object state)
        {
            try
            {
                EnableContextMenus(false);

                int[] data = state as int[];

                searchProgressBar.Minimum = data[0];
                searchProgressBar.Value = data[0];
                searchProgressBar.Maximum = data[1];
                searchProgressBar.Step = data[2];
                bool showSpectrumLookUpInProgress = (data[3] > 0);
                if (errorTable != null)
                {
                    // Errors from a previous run are removed so the error link reflects only this
                    // search.
                    errorTable.Rows.Clear(); //reinitialize
                }
                this.ShowInProgressControls(true, showSpectrumLookUpInProgress, false);

                EnableAcceptResults(false);
                EnableMixtureSearch(false);
                // The cancel flag is reset before IsProcessing is set, so a cancel left over from
                // an earlier run does not stop this one.
                IsCancelled = false;
                IsProcessing = true;

                //Send synch now to deactivate system synch.
                IMSSynch synchroniser = processPlugin.HostApplication as IMSSynch;
                // Tells the host a search has started; EndProgress sends the matching false value.
                SynchEventArgs synchEventArgs = new SynchEventArgs("Searching", true);
                synchroniser.FireSynch(this, synchEventArgs);
            }
            catch { }
        }

        public void ShowInProgressControls(bool bShow, bool bShowCancel, bool showErrorLink)
        {
            try
            {
                if (bShow)
                {
                    // The in-progress row gets its fixed height to reveal the bar; the hide branch
                    // sets it to 0.
                    this.tableLayoutPanel2.RowStyles[inProgressControlsIndex].Height = inProgressControlsAbsRowHeight;
                    ShowErrorLinkControl(false);
                    this.searchProgressBar.Visible = true;
                    this.btnCancel.Visible = bShowCancel;

                    //Get host incase we are doing user library search.
                    UltraTabPageControl parentTab = this.Parent.Parent as UltraTabPageControl;
                    if (parentTab != null)
                    {
                        IMSPlugin processHost = processPlugin.HostApplication.FindPlugin(processPlugin.ParentID);
                        if (processHost != null)
                        {
                            // "{0}" is passed in as an argument, so the built statusFormat still
                            // contains a {0} placeholder that DoProgressStep later fills with the
                            // current bar value. The maximum is fixed into the text now, so it
                            // must already be set, as StartProgress does. If there is no tab page
                            // parent or host plugin, statusFormat and the status panel are left as
                            // before.
                            this.statusFormat = String.Format(localString.LString(ResIds.IDS_SEARCH_STATUS_FORMAT),
                                processHost.DisplayName, parentTab.Tab.Text, "{0}",
                                this.searchProgressBar.Maximum);
                            processPlugin.HostApplication.CreateStatusBarPanel(processPlugin.ID);
                        }
                    }
                }
                else
                {
                    this.tableLayoutPanel2.RowStyles[inProgressControlsIndex].Height = 0;
                    // On hide, the error link visibility comes from the caller, so EndProgress can
                    // reveal it once the bar is gone.
                    ShowErrorLinkControl(showErrorLink);
                    this.searchProgressBar.Visible = false;
                    this.btnCancel.Visible = false;

                    processPlugin.HostApplication.RemoveStatusBarPanel(processPlugin.ID);
                }
            }
            catch { }
        }

        public void DoProgressStep(object state)
        {
            try
            {
                // A null state or 1 uses the bar's own Step. Any other int is added directly and
                // capped at Maximum; with Value 45, Maximum 50 and state 10 the bar ends at 50. A
                // non-int state fails the cast, and the status update is skipped.
                if (state == null || (int)state == 1)
                {
                    this.searchProgressBar.PerformStep();
                }
                else
                {
                    if (this.searchProgressBar.Value + (int)state > this.searchProgressBar.Maximum)
                    {
                        this.searchProgressBar.Value = this.searchProgressBar.Maximum;
                    }
                    else
                    {
                        this.searchProgressBar.Value += (int)state;
                    }
                }
                // The host status text is refreshed with the new value after every step.
                processPlugin.HostApplication.SetStatus(processPlugin.ID, String.Format(this.statusFormat, this.searchProgressBar.Value));
            }
            catch { }
        }

        //Complete the progress bar if the search finishes early.
        public void EndProgress(object state)
        {
            // Clearing the graph plugin's Tag is the first step of ending a search.
            IMSExtraData tagData = GraphPlugin as IMSExtraData;
            if (tagData != null)
            {
                tagData.Tag = null;
            }

            // State must be a bool array: index 0 shows the error link, index 1 asks the graph to
            // complete the process.
            bool[] data = state as bool[];

            this.searchProgressBar.Value = this.searchProgressBar.Maximum;

            UltraStatusPanel panel = processPlugin.HostApplication.SetStatus(processPlugin.ID, String.Format(this.statusFormat, this.searchProgressBar.Maximum)) as UltraStatusPanel;
            if (panel != null && panel.UIElement != null)
            {
                panel.UIElement.Control.Refresh();
                // The status panel is repainted and the UI thread pauses one second so the full
                // bar and final count stay visible before the controls are hidden.
                Thread.Sleep(1000);
            }
            this.ShowInProgressControls(false, false, data[0]); 
            
            // The bar is reset after hiding so the next StartProgress begins from a clean value.
            this.searchProgressBar.Value = 0;
            IsProcessing = false;

            ShowTopmostDetailsSpectrum();

            EnableAcceptResults(true);  //Change results menu item to Accept
            EnableMixtureSearch(true);

            // If we are searching single spectrum, update the graph.

            IMSGraph graph = graphPlugin as IMSGraph;
            if (graph != null)
            {
                if (data[1] == true)
                {
                    // Runs only when the caller set data[1]; the graph is told to complete
                    // processing for this search tab.
                    graph.CompleteProcess(tabID, TransformUIClass.MANIPULATEUICLASS, true, false);
                }

                // With several graphs, each child graph whose active tab is this search tab
                // refreshes its own error link from the shared error table.
                if (!parentIsSingleGraph) //activate the search pane of each graph
                {
                    List<IMSPlugin> graphs = GraphPlugin.HostApplication.FindChildPlugins(GraphPlugin.ID);
                    foreach (IMSPlugin child in graphs)
                    {
                        if (child is IMSGraph)
                        {
                            UltraTab tab = ((IMSGraph)child).ActiveTab as UltraTab;
                            if (tab != null &&  tab.Key == tabID)
                            {
                                Control[] resultsControl = (tab.TabPage as Control).Controls.Find(Name, true);
                                if (resultsControl != null && resultsControl.Length == 1 && resultsControl[0] is PESearchProcessDisplay)
                                {
                                    ((PESearchProcessDisplay)resultsControl[0]).OnSearchTabActivate();
                                }
                            }
                        }
                    }
                }
            }
            // Context menus were disabled in StartProgress and are re-enabled only here.
            EnableContextMenus(true);

            //Send synch now to re-activate system synch.
            IMSSynch synchroniser = processPlugin.HostApplication as IMSSynch;
            SynchEventArgs synchEventArgs = new SynchEventArgs("Searching", false);
            synchroniser.FireSynch(this, synchEventArgs);
        }

        //Set row selection depending on row SearchID
        public void SetResultSelection(Object state)
        {
            // State must be a boxed int, and each row's SearchID cell must hold an int, or the
            // cast throws. With no match the first row is selected instead; an empty grid is left
            // with its selection unchanged.
            int idSelection = (int)state;
            foreach (UltraGridRow row in resultsGrid.Rows)
            {
                if ((int)row.Cells["SearchID"].Value == idSelection)
                {
                    resultsGrid.Selected.Rows.Clear();
                    row.Activate();
                    row.Selected = true;
                    return;
                }
            }
            if (this.resultsGrid.Rows.Count > 0)
            {
                resultsGrid.Selected.Rows.Clear();
                resultsGrid.Rows[0].Activate();
                resultsGrid.Rows[0].Selected = true;
            }
        }

        public void GetLatestReference(object state)
        {
            try
            {
                // Fills the arrays of the LibraryComSynch object for library indices StartIndex
                // through EndIndex inclusive. j is the array offset from 0, so StartIndex 10 and
                // EndIndex 12 write slots 0, 1 and 2. A null dataset leaves its alias, description
                // and dsUnk slots untouched, although referenceID and libraryID are still passed
                // by reference.
                LibraryComSynch libComData = state as LibraryComSynch;
                if (libComData != null)
                {                  
                    int j = 0;
                    for (int i = libComData.StartIndex; i <= libComData.EndIndex; i++)
                    {
                        IDSet2C1I ds = libComData.Library.ReferenceIDSet2C1I(i, libComData.CanLoad,
                                        ref libComData.referenceID[j],
                                        ref libComData.libraryID);

                        if (ds != null)
                        {
                            // GetIUnknownForObject returns an AddRef'd COM pointer, so whoever
                            // consumes dsUnk is responsible for releasing it.
                            libComData.dsUnk[j] = Marshal.GetIUnknownForObject(ds);
                            libComData.alias[j] = ds.Alias;
                            libComData.description[j] = PESearchTransform.GetSpectrumDescription(ds);
                        }
                        j++;
                    }
                }
            }
            catch { }
        }
        private void InitializeCustomFieldsControl()
        {
            try
            {
                // Sets up the custom-fields grid over an empty three-column table. Captions and
                // tooltips come from resources; only Property and Information get column
                // configurations, and ID gets none.
                String pluginID = this.graphPlugin.ID;

                DataTable dt = ConfigureCustomFieldsTable();
                DataView dv = dt.DefaultView;

                Dictionary<string, Dralaren.GarmeNex.MSControls.CustomFieldColumnConfiguration> columnConfigurations = new Dictionary<string, Dralaren.GarmeNex.MSControls.CustomFieldColumnConfiguration>();

                ColumnVisibility externalVisibility = ColumnVisibility.VisibleFilterable;
                string caption = localString.LString(ResIds.IDS_CUSTOM_PROPERTY);
                string tooltip = localString.LString(ResIds.IDS_CUSTOM_PROPERTY_TOOLTIP);
                Dralaren.GarmeNex.MSControls.CustomFieldColumnConfiguration columnData1 = new Dralaren.GarmeNex.MSControls.CustomFieldColumnConfiguration(caption, externalVisibility, tooltip);
                columnConfigurations["Property"] = columnData1;

                externalVisibility = ColumnVisibility.VisibleFilterable;
                caption = localString.LString(ResIds.IDS_CUSTOM_INFORMATION);
                tooltip = localString.LString(ResIds.IDS_CUSTOM_INFORMATION_TOOLTIP);
                Dralaren.GarmeNex.MSControls.CustomFieldColumnConfiguration columnData2 = new Dralaren.GarmeNex.MSControls.CustomFieldColumnConfiguration(caption, externalVisibility, tooltip);
                columnConfigurations["Information"] = columnData2;

                this.peCustomFieldsUserControl1.InitializeControl(localString.LString(ResIds.IDS_CUSTOM_GRID_CAPTION), dv, null, columnConfigurations);

                // Column moves in the grid are saved into the default layout by
                // AfterCustomFieldsColPosChanged.
                this.peCustomFieldsUserControl1.AfterGridColPosChanged += new Infragistics.Win.UltraWinGrid.AfterColPosChangedEventHandler(AfterCustomFieldsColPosChanged);
            }
            catch { }
        }

        private DataTable ConfigureCustomFieldsTable()
        {
            DataTable dt = null;
            try
            {
                // The Information column is typed PEXmlSerializableObject so it can hold either
                // text or a thumbnail wrapped by PopulateCustomFieldsGrid. If construction fails,
                // null is returned.
                dt = new DataTable("LibraryCustomParameters");

                dt.Columns.Add(new System.Data.DataColumn("ID", typeof(System.String)));
                dt.Columns.Add(new System.Data.DataColumn("Property", typeof(System.String)));
                dt.Columns.Add(new System.Data.DataColumn("Information", typeof(PEXmlSerializableObject)));
            }
            catch { }

            return dt;
        }

        public void AfterCustomFieldsColPosChanged(object sender, Infragistics.Win.UltraWinGrid.AfterColPosChangedEventArgs args)
        {
            // The layout is saved into Grid3Layout only when a default layout row exists and
            // updateDefaultLayout allows it.
            if (defaultLayoutRow != null && updateDefaultLayout)
            {
                var columnLayout = this.peCustomFieldsUserControl1.GetGridLayout();

                defaultLayoutRow["Grid3Layout"] = columnLayout;
            }
        }

        private void PopulateCustomFieldsGrid(String libraryID, String referenceID, String path)
        {
            try
            {
                //Get reference.
                DataView dv = this.peCustomFieldsUserControl1.DataView;
                // Rows are cleared first, so a path not in displayedSpectra, or any later
                // exception, leaves an empty grid.
                DataTable dt = dv.Table;
                dt.Rows.Clear();
                this.peCustomFieldsUserControl1.ResetLastColumnWidth();

                // The lookup key must match the display names stored by LoadGraph.
                if (displayedSpectra.ContainsKey(path))
                {
                    IDSet2C1I set = displayedSpectra[path];
                    if (set != null)
                    {
                        //If only the query is selected display the reference instead record.
                        if (libraryID.Length > 0 && referenceID.Length > 0)
                        {
                            IMSLibrary lib = processPlugin.HostApplication.FindPlugin(libraryID) as IMSLibrary;
                            if (lib != null)
                            {
                                IDSet2C1I rec = lib.ReferenceIDSet2C1I(referenceID, true);
                                if (rec != null)
                                {
                                    set = rec;
                                }
                            }
                        }

                        // Only the file name part of the path goes into the caption.
                        string filename = Path.GetFileName(path);
                        String caption = String.Format(localString.LString(ResIds.IDS_SEARCH_CUSTOM_FIELDS_CAPTION), filename);
                        this.peCustomFieldsUserControl1.Caption = caption;
                        Object customFieldsObject = null;
                        set.GetCustomFields(ref customFieldsObject);

                        ICustomFields fields = customFieldsObject as ICustomFields;
                        if (fields != null)
                        {
                            foreach (ICustomField field in fields)
                            {
                                string name = field.Name;
                                Object valueObject = field.Value;

                                // Fields with a null value produce no row.
                                if (valueObject != null)
                                {
                                    tagCustomFieldTypes type = field.Type;

                                    PEXmlSerializableObject xmlObject = new Dralaren.GarmeNex.Support.PEXmlSerializableObject();
                                    switch (type)
                                    {
                                        case tagCustomFieldTypes.CUSTOMFIELDSTRING:
                                            if (valueObject is string)
                                            {
                                                xmlObject.Object = valueObject;
                                            }
                                            else continue;
                                            break;
                                        case tagCustomFieldTypes.CUSTOMFIELDBINARY:
                                            if (valueObject != null && valueObject.ToString() != string.Empty)
                                            {
                                                // Binary values are read as image bytes and shown as
                                                // a thumbnail. Bytes that are not a valid image make
                                                // FromStream throw, which ends the whole population
                                                // with the rows added so far.
                                                byte[] data = (byte[])valueObject;
                                                MemoryStream ms = new MemoryStream(data);
                                                Image image = Image.FromStream(ms);

                                                PEThumbnail thumb = new PEThumbnail(image, false);

                                                xmlObject.Object = thumb;
                                            }
                                            else
                                            {
                                                xmlObject.Object = string.Empty;
                                            }
                                            break;
                                        case tagCustomFieldTypes.CUSTOMFIELDAUTO:
                                            if (valueObject is string)
                                            {
                                                xmlObject.Object = valueObject;
                                            }
                                            else continue;
                                            break;
                                        default:
                                            // Other field types keep their value as is inside the
                                            // serializable wrapper.
                                            xmlObject.Object = valueObject;
                                            break;
                                    }

                                    //Add row.
                                    DataRow newRow = dt.NewRow();
                                    // The ID column is left unset; only Property and Information
                                    // are filled.
                                    newRow["Property"] = name;
                                    newRow["Information"] = xmlObject;

                                    dt.Rows.Add(newRow);
                                }
                            }
                        }
                    }
                }
            }
            catch { }
        }
    }
}
