/*
 * Builds the right-click menus for the search results and details grids and runs their commands:
 * deleting results, copying rows with an audit entry, and sending the selected hits to a graph
 * plugin. It also exports the current results to a send-to tool and prints them through a
 * template. Every menu item is registered once in ultraToolbarsManager1 under a string key, and
 * the popup menus then refer to it by that key. AddSourceGridContextMenu builds its menu only
 * while the manager holds no tools, so it has to run before AddDetailsGridContextMenu.
 * bCopyAllowed decides whether both Copy items are enabled.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

using Dralaren.GarmeNex.MSInterfaces;
using Dralaren.GarmeNex.Support;
using Dralaren.GarmeNex.MSPrintReport;

using Infragistics.Win.UltraWinGrid;
using Infragistics.Win;
using Infragistics.Shared;

using Infragistics.Win.Misc;
using Infragistics.Win.UltraWinToolbars;
using Infragistics.Win.UltraWinToolTip;
namespace Dralaren.GarmeNex.MSSearchProcess
{
    public partial class PESearchProcessDisplay : System.Windows.Forms.UserControl, IMSLayout, IMSReportGenerator, IMSPrintReport, Infragistics.Win.IUIElementDrawFilter
    {
        /// <summary>
        /// This method will add the context menu for the source grid
        /// </summary>
        private void AddSourceGridContextMenu()
        {
            // The guard is on the manager holding no tools at all, so if any tool was registered
            // earlier the whole results menu is skipped rather than rebuilt.
            if (ultraToolbarsManager1.Tools.Count == 0)
            {
                // Under enhanced security the two delete items are never created and the menu
                // holds only Copy. EnableContextMenus checks the same flag before it looks those
                // items up.
                bool bSecurity = Dralaren.GarmeNex.Support.PECommandEnabler.IsEnhancedSecurity;

                PopupMenuTool sourceMenu = new PopupMenuTool(sourceGridContextMenuID);
                sourceMenu.SharedProps.ShowInCustomizer = false;
                // A tool must be registered with the manager before a popup menu can add it by key
                // through AddTool.
                ultraToolbarsManager1.Tools.Add(sourceMenu);

                // id carries the key of the tool being built; the same string registers the tool
                // and then adds it to the menu.
                string id = sourceGridMenuDeleteID;
                ButtonTool deleteButton = new ButtonTool(id);
                if (!bSecurity)
                {
                    string caption = localString.LString(ResIds.IDS_SEARCH_DELETE_RESULT, "Delete Selected Result");
                    deleteButton.SharedProps.Caption = caption;
                    deleteButton.SharedProps.ShowInCustomizer = false;
                    // The small and large appearances each get their own Appearance object, with
                    // the image taken from the matching image list by file name.
                    Infragistics.Win.Appearance appearance = new Infragistics.Win.Appearance();
                    appearance.Image = imageListSmall.Images["delete.ico"];
                    deleteButton.SharedProps.AppearancesSmall.Appearance = appearance;
                    Infragistics.Win.Appearance imageappearance = new Infragistics.Win.Appearance();
                    imageappearance.Image = imageListLarge.Images["delete.ico"];
                    deleteButton.SharedProps.AppearancesLarge.Appearance = imageappearance;
                    ultraToolbarsManager1.Tools.Add(deleteButton);

                    sourceMenu.Tools.AddTool(id);

                    // deleteButton is rebound to the Delete All tool; the Delete tool built above
                    // stays registered in the manager and in the menu.
                    id = sourceGridMenuDeleteAllID;
                    deleteButton = new ButtonTool(id);
                    caption = localString.LString(ResIds.IDS_SEARCH_DELETE_ALL_RESULTS, "Delete All Results");
                    deleteButton.SharedProps.Caption = caption;
                    deleteButton.SharedProps.ShowInCustomizer = false;
                    Infragistics.Win.Appearance appearance2 = new Infragistics.Win.Appearance();
                    appearance2.Image = imageListSmall.Images["delete.ico"];
                    deleteButton.SharedProps.AppearancesSmall.Appearance = appearance2;
                    Infragistics.Win.Appearance imageappearance2 = new Infragistics.Win.Appearance();
                    imageappearance2.Image = imageListLarge.Images["delete.ico"];
                    deleteButton.SharedProps.AppearancesLarge.Appearance = imageappearance2;

                    ultraToolbarsManager1.Tools.Add(deleteButton);
                    sourceMenu.Tools.AddTool(id);
                }

                id = copyResultsMenuID;
                ButtonTool copyButton = new ButtonTool(id);
                string copyCaption = localString.LString(ResIds.IDS_COPY, "Copy");
                copyButton.SharedProps.Caption = copyCaption;

                // Ctrl+C is also the shortcut of the details grid's Copy item, which is registered
                // under a different key.
                copyButton.SharedProps.Shortcut = Shortcut.CtrlC;
                copyButton.SharedProps.ShowInCustomizer = false;

                Infragistics.Win.Appearance copyappearance = new Infragistics.Win.Appearance();
                copyappearance.Image = imageListSmall.Images["copy.ico"];
                copyButton.SharedProps.AppearancesSmall.Appearance = copyappearance;
                Infragistics.Win.Appearance copyimageappearance = new Infragistics.Win.Appearance();
                copyimageappearance.Image = imageListLarge.Images["copy.ico"];
                copyButton.SharedProps.AppearancesLarge.Appearance = copyimageappearance;
                // The enabled state comes from bCopyAllowed at build time;
                // AddDetailsGridContextMenu sets it again from the same flag whenever it runs
                // after the details menu exists.
                copyButton.SharedProps.Enabled = bCopyAllowed;
                ultraToolbarsManager1.Tools.Add(copyButton);

                // AddTool returns the instance in this menu, and IsFirstInGroup on that instance
                // draws a separator above Copy in this menu only.
                ToolBase copyToolBase = sourceMenu.Tools.AddTool(id);
                copyToolBase.InstanceProps.IsFirstInGroup = true;

                // Attaching the menu by key makes it the right-click menu of the results grid.
                ultraToolbarsManager1.SetContextMenuUltra(resultsGrid, sourceGridContextMenuID);
            }
        }

        /// <summary>
        /// Safe to call repeatedly: the first call builds the details menu with Copy, and later
        /// calls refresh the results Copy state, reuse the menu and add or re-caption one Send to
        /// item per multi-graph plugin.
        /// </summary>
        private void AddDetailsGridContextMenu()
        {
            PopupMenuTool detailsMenu;
            string id;
            // IndexOf returns a negative index when no tool with this key is registered yet, which
            // marks the first call.
            int index = ultraToolbarsManager1.Tools.IndexOf(detailsGridContextMenuID);
            if (index < 0)
            {
                detailsMenu = new PopupMenuTool(detailsGridContextMenuID);
                detailsMenu.SharedProps.ShowInCustomizer = false;
                ultraToolbarsManager1.Tools.Add(detailsMenu);

                id = copyDetailsMenuID;
                ButtonTool copyButton = new ButtonTool(id);
                string copyCaption = localString.LString(ResIds.IDS_COPY, "Copy");
                copyButton.SharedProps.Caption = copyCaption;

                copyButton.SharedProps.Shortcut = Shortcut.CtrlC;
                copyButton.SharedProps.ShowInCustomizer = false;

                Infragistics.Win.Appearance copyappearance = new Infragistics.Win.Appearance();
                copyappearance.Image = imageListSmall.Images["copy.ico"];
                copyButton.SharedProps.AppearancesSmall.Appearance = copyappearance;
                Infragistics.Win.Appearance copyimageappearance = new Infragistics.Win.Appearance();
                copyimageappearance.Image = imageListLarge.Images["copy.ico"];
                copyButton.SharedProps.AppearancesLarge.Appearance = copyimageappearance;
                copyButton.SharedProps.Enabled = bCopyAllowed;
                ultraToolbarsManager1.Tools.Add(copyButton);

                detailsMenu.Tools.AddTool(id);
            }
            else
            {
                //Looks like the tool has already been created in the search results grid
                index = ultraToolbarsManager1.Tools.IndexOf(copyResultsMenuID);
                // Only the results grid's Copy tool is looked up here; its enabled state is reset
                // from bCopyAllowed.
                if (index >= 0)
                {
                    ButtonTool copyButton = (ButtonTool)ultraToolbarsManager1.Tools.GetItem(index);
                    copyButton.SharedProps.Enabled = bCopyAllowed;
                }
                // The existing menu is fetched by key so the Send to items below go into the same
                // menu.
                detailsMenu = (PopupMenuTool)ultraToolbarsManager1.Tools[detailsGridContextMenuID];
            }

            // Every plugin exposing IMSGraph is a candidate; those reporting IsSingleGraphPlugin
            // are skipped below.
            List<IMSPlugin> plugins = processPlugin.HostApplication.FindPluginsByInterfaceType(typeof(IMSGraph));
            string caption = localString.LString(ResIds.IDS_SEARCH_SENDTO_SAMPLENODE, "Send to");

            foreach (IMSPlugin plugin in plugins)
            {
                IMSGraph graph = (IMSGraph)plugin;
                IMSPlugin imsplugin = null;
                if (!graph.IsSingleGraphPlugin())
                {
                    imsplugin = graph as IMSPlugin;

                    // The caption is rebuilt from the resource on each pass so plugin names don't
                    // pile up: with plugins A then B and resource text T, captions are T+A and
                    // T+B, not T+A+B.
                    caption = localString.LString(ResIds.IDS_SEARCH_SENDTO_SAMPLENODE, "Send to");
                    caption += imsplugin.DisplayName;

                    // The plugin ID is the tool key and is also stored in Tag, so each graph
                    // plugin gets at most one item; if it already exists only its caption is
                    // refreshed.
                    index = ultraToolbarsManager1.Tools.IndexOf(imsplugin.ID);
                    if (index < 0)
                    {
                        id = imsplugin.ID;
                        ButtonTool sendTo = new ButtonTool(id);
                        sendTo.Tag = imsplugin.ID;
                        sendTo.SharedProps.Caption = caption;
                        sendTo.SharedProps.ShowInCustomizer = false;
                        Infragistics.Win.Appearance appearance = new Infragistics.Win.Appearance();
                        appearance.Image = imageListSmall.Images["graph.ico"];
                        sendTo.SharedProps.AppearancesSmall.Appearance = appearance;
                        Infragistics.Win.Appearance imageappearance = new Infragistics.Win.Appearance();
                        imageappearance.Image = imageListLarge.Images["graph.ico"];
                        sendTo.SharedProps.AppearancesLarge.Appearance = imageappearance;
                        ultraToolbarsManager1.Tools.Add(sendTo);

                        detailsMenu.Tools.AddTool(id);
                    }
                    else
                    {
                        ButtonTool sendTo = (ButtonTool)ultraToolbarsManager1.Tools.GetItem(index);
                        sendTo.SharedProps.Caption = caption;
                    }
                }
            }
            // Reattaching on every call keeps the details grid pointing at the same menu.
            ultraToolbarsManager1.SetContextMenuUltra(detailsGrid, detailsGridContextMenuID);
        }

        /// <summary>
        /// deletes the selected result
        /// </summary>
        private void DeleteSelectedResult()
        {
            // With nothing selected, the active row is promoted to selected so the focused row can
            // still be deleted.
            if (resultsGrid.Selected.Rows.Count == 0 && resultsGrid.ActiveRow != null)
            {
                resultsGrid.ActiveRow.Selected = true;
            }

            if (resultsGrid.Selected.Rows.Count > 0)
            {
                // Only the first selected row is deleted even when several are selected. Its
                // SearchID2, GraphID and Operand cells identify the result, passed to DeleteResult
                // in the order GraphID, Operand, SearchID.
                string SearchID = resultsGrid.Selected.Rows[0].Cells["SearchID2"].Value.ToString();
                string GraphID = resultsGrid.Selected.Rows[0].Cells["GraphID"].Value.ToString();
                string Operand = resultsGrid.Selected.Rows[0].Cells["Operand"].Value.ToString();
                DeleteResult(GraphID, Operand, SearchID);

                //update layouts

                if (resultsGrid.Rows.Count > 0)
                {
                    // With rows left, a default result is selected and the layout of the current
                    // graph plugin refreshed; an empty grid instead leads to closing empty tabs.
                    SelectDefaultResult();
                    UpdateLayout(this.GraphPlugin.ID);
                }
                else
                {
                    //close empty visible tabs if necessary
                    CloseEmptyTabs();
                }
            }
        }

        /// <summary>
        /// Deletes all the results
        /// </summary>
        private void DeleteAllResults()
        {
            // The same promotion doubles as a gate: Delete All does nothing unless some row is
            // selected or active.
            if (resultsGrid.Selected.Rows.Count == 0 && resultsGrid.ActiveRow != null)
            {
                resultsGrid.ActiveRow.Selected = true;
            }

            if (resultsGrid.Selected.Rows.Count > 0)
            {
                int count = resultsGrid.Rows.Count;
                // Indexes are walked from last to first, so if a deletion removes a grid row the
                // indexes still to visit stay valid; a count of 3 visits rows 2, 1, 0.
                for (int i = count - 1; i >= 0; i--)
                {
                    string SearchID = (resultsGrid.Rows[i].Cells["SearchID2"].Value).ToString();
                    string GraphID = (resultsGrid.Rows[i].Cells["GraphID"].Value).ToString();
                    string Operand = (resultsGrid.Rows[i].Cells["Operand"].Value).ToString();
                    DeleteResult(GraphID, Operand, SearchID);

                }//for
                //update layouts
                if (resultsGrid.Rows.Count > 0)
                {
                    // Rows still present after the loop lead to clearing the graph and refreshing
                    // the layout; an empty grid closes empty tabs.
                    ClearGraph();
                    UpdateLayout(this.GraphPlugin.ID);
                }
                else
                {
                    //close empty visible tabs if necessary
                    CloseEmptyTabs();
                }

            }//if (resultsGrid.Selected.Rows.Count>0)
        }

        /// <summary>
        /// Copy the currently selected rows in the results grid 
        /// </summary>
        private void CopyResults()
        {
            Infragistics.Win.UltraWinGrid.SelectedRowsCollection tmpSelectedRows = resultsGrid.Selected.Rows;
            string ids = "";
            // Each selected row's Name(ID) is appended with a trailing space; rows "A" and "B"
            // give "A B ".
            foreach (UltraGridRow aRow in tmpSelectedRows)
            {
                string id = aRow.Cells["Name(ID)"].Value.ToString();
                ids += id + " ";
            }
            // The grid's own Copy action puts the selection on the clipboard; the audit entry is
            // written afterwards with the collected IDs.
            resultsGrid.PerformAction(UltraGridAction.Copy);

            #region Enhanced Security
            PEAudit.AuditSearchResult(AuditType.COPY_SEARCH_RESULT, "", ids);
            #endregion
        }

        /// <summary>
        /// Copy the currently selected rows in the details grid 
        /// </summary>
        private void CopyDetails()
        {
            // Here the clipboard copy runs before the ReferenceIDs are gathered; both steps read
            // the same selected rows.
            detailsGrid.PerformAction(UltraGridAction.Copy);
            Infragistics.Win.UltraWinGrid.SelectedRowsCollection tmpSelectedRows = detailsGrid.Selected.Rows;
            string referenceIDs = "";
            foreach (UltraGridRow aRow in tmpSelectedRows)
            {
                string referenceID = aRow.Cells["ReferenceID"].Value.ToString();
                referenceIDs += referenceID + " ";
            }
            
            #region Enhanced Security
            PEAudit.AuditSearchResult(AuditType.COPY_SEARCH_RESULT_DETAILS,"",referenceIDs);
            #endregion 
        }
        /// <summary>
        /// Sends the selected hits to the given graph
        /// </summary>
        private void SendToSampleNode(string key)
        {
            // An ArrayList is used because graph.ValidateNames takes the collection by ref.
            System.Collections.ArrayList namedIDSet2C1ICollection = new System.Collections.ArrayList();
            // A results row must be selected, or active and promoted here, before anything is
            // sent; the hits themselves come from the details grid.
            if (resultsGrid.Selected.Rows.Count == 0 && resultsGrid.ActiveRow != null)
            {
                resultsGrid.ActiveRow.Selected = true;
            }
            if ((resultsGrid.Selected.Rows.Count >= 1) 
                || (this.resultsGrid.ActiveRow != null && this.resultsGrid.ActiveRow.Selected))
            {
                //get list of active rows.
                Infragistics.Win.UltraWinGrid.SelectedRowsCollection tmpSelectedRows = detailsGrid.Selected.Rows;
                
                // When no detail row is selected, the active detail row is added to the selection
                // and becomes the only hit sent.
                if (tmpSelectedRows.Count == 0 && detailsGrid.ActiveRow != null)
                {
                    tmpSelectedRows.Add(detailsGrid.ActiveRow);
                }

                foreach (UltraGridRow row in tmpSelectedRows)
                {
                    MSInterfaces.NamedIDSet2C1I namedIDSet2C1I = new MSInterfaces.NamedIDSet2C1I();

                    // Each detail row names a reference and the library plugin holding it; rows
                    // whose LibraryID does not resolve to an IMSLibrary are skipped.
                    string referenceID = row.Cells["ReferenceID"].Value.ToString();
                    string libraryID = row.Cells["LibraryID"].Value.ToString();
                    IMSLibrary library = processPlugin.HostApplication.FindPlugin(libraryID) as IMSLibrary;
                    
                    if (library != null)
                    {
                        PEDATASERVERLib.IDSet2C1I idset = library.ReferenceIDSet2C1I(referenceID, true);
                        PEDATASERVERLib.IDSet2C1I dataset = null;
                        object Destination = null;
                        // Copy fills Destination through ref; the result, cast back to IDSet2C1I,
                        // is what is used from here on instead of idset.
                        idset.Copy(ref Destination);
                        dataset = Destination as PEDATASERVERLib.IDSet2C1I;

                        // The data storage plugin is looked up by a fixed plugin ID and cast to
                        // IMSDataStorage.
                        IMSDataStorage ds = processPlugin.HostApplication.FindPlugin("59e77e29-f9e9-11da-99d7-00142250015e") as IMSDataStorage;

                        // The instance ID read through IInstanceID becomes, as a string, the name
                        // of the NamedIDSet2C1I together with the data set's alias.
                        PEDATASERVERLib.IInstanceID iInstanceID = dataset as PEDATASERVERLib.IInstanceID;
                        Guid guid = Guid.Empty;
                        iInstanceID.GetInstanceID(ref guid);
                        namedIDSet2C1I = new MSInterfaces.NamedIDSet2C1I(guid.ToString(), dataset.Alias, dataset);
                        // Each data set is registered with data storage with state ADDED before it
                        // is handed to the graph.
                        ds.AddIDSet2C1I(false, null, "", namedIDSet2C1I.Dataset, IDSet2C1IModificationState.ADDED);

                        namedIDSet2C1ICollection.Add(namedIDSet2C1I);
                    }
                }

                // key identifies the target graph plugin. ValidateNames runs first and may replace
                // the list through ref; the same list is then added as spectra and marked as
                // included curves.
                IMSGraph graph = processPlugin.HostApplication.FindPlugin(key) as IMSGraph;
                graph.ValidateNames(ref namedIDSet2C1ICollection);
                graph.AddSpectraEx(namedIDSet2C1ICollection);
                graph.SetCurveSelection(namedIDSet2C1ICollection, CurveSelected.CURVE_INCLUDE);
            }
        }
        
        /// <summary>
        /// This method is disable or enable the delete menu item based on security settings
        /// </summary>
        /// <param name="enable">true to enable and false to disable</param>
        private void EnableContextMenus(bool enable)
        {
            // Any exception raised while looking up or updating the items is caught and ignored,
            // leaving the items as they were.
            try
            {
                // With enhanced security the delete items were never built by
                // AddSourceGridContextMenu, so there is nothing to toggle.
                if (!PECommandEnabler.IsEnhancedSecurity)
                {
                    PopupMenuTool sourceMenu = (PopupMenuTool)ultraToolbarsManager1.Tools[sourceGridContextMenuID];
                    ButtonTool deleteButton = (ButtonTool)sourceMenu.Tools[sourceGridMenuDeleteID];
                    ButtonTool deleteAllButton = (ButtonTool)sourceMenu.Tools[sourceGridMenuDeleteAllID];
                    deleteButton.SharedProps.Enabled = enable;
                    deleteAllButton.SharedProps.Enabled = enable;
                }

            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// This method will send the current search results to the given send-to tool
        /// </summary>
        /// <param name="filename">Filename</param>
        /// <param name="surface">Surface Type</param>
        /// <returns>true or false</returns>
        public bool SendTo(IMSSendToTool tool, string filename, SurfaceType surface)
        {
            // Stays false unless tool.SendTo completes; an exception at any step leaves it false.
            bool bReturn = false;
            try
            {
                // The time is taken once, and only its long date form is written under the user
                // login name.
                DateTime time = DateTime.Now;
                string header = string.Format(localString.LString(ResIds.IDS_RESULTS), this.graphPlugin.DisplayName);
                tool.Add("\n" + header + "\n", FontTextStyle.BOLD, TextAlignment.CENTER, 20);
                tool.Add("\n" + processPlugin.HostApplication.ApplicationInfo.UserLoginName + "\n", FontTextStyle.BOLD, TextAlignment.CENTER, 11);
                tool.Add(time.ToLongDateString() + "\n", FontTextStyle.BOLD, TextAlignment.CENTER, 11);

                DataView exportSourceView = new DataView();
                DataView exportDetailView = new DataView();

                // Each export table is named after the text of the matching grid label.
                exportSourceView.Table = new DataTable(resultsLabel.Text);
                exportDetailView.Table = new DataTable(detailsLabel.Text);

                string searchID = "SearchID";
                // The active grid row's index is used directly as the row index in
                // sourceView.Table.
                int index = resultsGrid.ActiveRow.Index;
                DataRow activeSource = sourceView.Table.Rows[index];

                // The active row's SearchID selects which detail rows are exported below.
                string strSearchID = activeSource["SearchID"].ToString();
                string strName = activeSource["Name(ID)"].ToString();

                // SearchID is added first so it leads the export; the loop skips it to avoid
                // adding it twice, even when its grid column is hidden.
                exportSourceView.Table.Columns.Add(searchID);

                //copy visible columns
                foreach (DataColumn sourceColumn in sourceView.Table.Columns)
                {
                    UltraGridColumn gridColumn = resultsGrid.Rows.Band.Columns[sourceColumn.ColumnName];
                    // Only columns visible in the grid are exported, captioned with the grid
                    // header text.
                    if ((!gridColumn.Hidden) && (sourceColumn.ColumnName != searchID))
                    {
                        DataColumn dc = exportSourceView.Table.Columns.Add(sourceColumn.ColumnName);
                        dc.Caption = gridColumn.Header.Caption;
                    }
                }

                //Copy source rows.
                foreach (DataRow row0 in sourceView.Table.Rows)
                {
                    DataRow row = exportSourceView.Table.NewRow();
                    foreach (DataColumn col in exportSourceView.Table.Columns)
                    {
                        row[col.ColumnName] = row0[col.ColumnName];
                    }
                    exportSourceView.Table.Rows.Add(row);
                }

                //copy visible columns
                foreach (DataColumn datacolumn in detailView.Table.Columns)
                {
                    UltraGridColumn gridColumn = detailsGrid.Rows.Band.Columns[datacolumn.ColumnName];
                    if (!gridColumn.Hidden)
                    {
                        // Unlike the source columns, detail columns keep their DataType, so the
                        // later HitCorrelation sort compares values of that type rather than text.
                        DataColumn dc = exportDetailView.Table.Columns.Add(datacolumn.ColumnName, datacolumn.DataType);
                        dc.Caption = gridColumn.Header.Caption;
                    }
                }

                //Copy detail rows.
                foreach (DataRow row0 in detailView.Table.Rows)
                {
                    // SearchIDs are compared as strings; only hits belonging to the active search
                    // are kept.
                    if (row0[searchID].ToString() == strSearchID)
                    {
                        DataRow row = exportDetailView.Table.NewRow();
                        foreach (DataColumn col in exportDetailView.Table.Columns)
                        {
                            row[col.ColumnName] = row0[col.ColumnName];
                        }
                        exportDetailView.Table.Rows.Add(row);
                    }
                }

                //rename column
                DataColumn columnrename = exportDetailView.Table.Columns["HitSpectrumID"];
                // HitSpectrumID is only present when its grid column is visible; if so its caption
                // becomes the localized sample ID text.
                if (columnrename != null)
                {
                    columnrename.Caption = localString.LString(ResIds.IDS_SAMPLEID);
                }

                //rename column
                DataColumn sourcerename = exportSourceView.Table.Columns[searchID];
                // Here the column name itself is changed, not just the caption, to the localized
                // index text.
                if (sourcerename != null)
                {
                    sourcerename.ColumnName = localString.LString(ResIds.IDS_INDEX);
                }

                //copy custom fields

                DataView customview = new DataView();
                string caption = localString.LString(ResIds.IDS_SEARCH_SENDTO_ADDITIONAL_PROPERTIES);
                customview.Table = new DataTable(caption);



                string value = string.Empty;
                //copy columns
                foreach (DataColumn dataColumn in peCustomFieldsUserControl1.DataView.Table.Columns)
                {
                    // The ID column is left out; each other column is captioned with its custom
                    // column name when that is non-empty, otherwise with the source caption.
                    if (dataColumn.ColumnName != "ID")
                    {
                        DataColumn dc = customview.Table.Columns.Add(dataColumn.ColumnName);

                        value = peCustomFieldsUserControl1.GetCustomColumnName(dataColumn.ColumnName);

                        if (!string.IsNullOrEmpty(value))
                        {
                            dc.Caption = value;
                        }
                        else
                        {
                            dc.Caption = dataColumn.Caption;
                        }
                    }
                }
                
                //copy the row
                foreach (DataRow dataRow in peCustomFieldsUserControl1.DataView.Table.Rows)
                {
                    DataRow dr = customview.Table.NewRow();
                    foreach (DataColumn dataColumn in customview.Table.Columns)
                    {
                        // The Information column holds a PEXmlSerializableObject, exported as the
                        // ToString of its wrapped Object; other columns are copied as they are.
                        if (dataColumn.ColumnName == "Information")
                        {
                            dr[dataColumn.ColumnName] = ((PEXmlSerializableObject)dataRow[dataColumn.ColumnName]).Object.ToString();
                        }
                        else
                        {
                            dr[dataColumn.ColumnName] = dataRow[dataColumn.ColumnName];
                        }
                    }
                    customview.Table.Rows.Add(dr);
                }

                string details = localString.LString(ResIds.IDS_DETAILS);
                string spectra = localString.LString(ResIds.IDS_SPECTRA);

                // Sections are added in order: source table, Details heading and sorted hits,
                // Spectra heading and graph control, custom fields heading and table, then a
                // closing newline.
                tool.Add(exportSourceView);

                tool.Add("\n" + details + "\n", FontTextStyle.BOLD, TextAlignment.LEFT, 11);

                //sort order doesn't export, sort order needs to be in DataView.
                exportDetailView.Sort = "HitCorrelation DESC";


                // ToTable writes the rows out in sort order into a new table, so the sort survives
                // export; correlations 0.5 and 0.9 come out as 0.9 then 0.5.
                DataView sortedView = new DataView(exportDetailView.ToTable());

                tool.Add(sortedView);
                
                tool.Add("\n" + spectra + "\n\n", FontTextStyle.BOLD, TextAlignment.LEFT, 11);
                tool.Add(axGsgraph321);


                //custom fields
                tool.Add("\n" + peCustomFieldsUserControl1.Caption + "\n", FontTextStyle.BOLD, TextAlignment.LEFT, 11);
                tool.Add(customview);
                tool.Add("\n", FontTextStyle.REGULAR, TextAlignment.LEFT, 11);

                // The tool writes everything gathered above to filename in the given surface
                // format and reports success.
                bReturn = tool.SendTo(filename, surface);

            }
            catch (Exception)
            {
            }

            return bReturn;
        }

        /// <summary>
        /// This method will print
        /// </summary>
        /// <param name="doPrintPreview">true to display the print preview dialog, false to display the printer dialog box</param>
        public void Print(bool doPrintPreview)
        {
            try
            {
                // The graph plugin's active tab supplies the title of the print data source.
                Infragistics.Win.UltraWinTabControl.UltraTab tab = ((IMSGraph)this.graphPlugin).ActiveTab as Infragistics.Win.UltraWinTabControl.UltraTab;
                // The layout comes from the SearchPrintTemplate.xml template located through
                // Locations.
                string tmpl = Locations.TemplatePath("SearchPrintTemplate.xml");
                IMSPrintDataSource dataSource = new PEPrintDataSource(tab.Text);
                if (dataSource != null)
                {
                    // Each object is registered under a fixed name: application info, graph
                    // control, results grid and details grid.
                    dataSource.AddDataObject("ApplicationInfo", processPlugin.HostApplication.ApplicationInfo);
                    dataSource.AddDataObject("Graph", axGsgraph321);
                    dataSource.AddDataObject("SourceSpectra", resultsGrid);
                    dataSource.AddDataObject("SearchedSpectra", detailsGrid);
                    PEPrintingServiceProvider printingservice = new PEPrintingServiceProvider(tmpl, dataSource);
                    // Printing happens only when the service reports a valid setup; otherwise
                    // nothing is printed, and any exception is ignored.
                    if ((printingservice != null) && (printingservice.IsValid))
                    {
                        printingservice.Print(doPrintPreview);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// set the tooltip when it is used outside of the scope of the design editor
        /// </summary>
        /// <param name="control">control to associate the tooltip with</param>
        /// <param name="tooltipText">Text to display as the tooltip</param>
        private void SetTooltip(Control control, string tooltipText)
        {
            // Tool tips are assigned only outside edit mode.
            if (!this.IsInEditMode)
            {
                UltraToolTipInfo toolInfo = new UltraToolTipInfo();
                toolInfo.ToolTipText = tooltipText;
                this.ultraToolTipManager1.SetUltraToolTip(control, toolInfo);
                // The manager is switched off and back on right after the assignment, ending
                // enabled.
                this.ultraToolTipManager1.Enabled = false;
                this.ultraToolTipManager1.Enabled = true;
            }
        }

    }//class PESearchProcessDisplay
}//namespace MSSearchProcess
