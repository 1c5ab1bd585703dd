/*
 * Registers a library search process with the host application. It defines the storage tables for
 * library definitions, search sources and per-search hits, and scans a global library folder into
 * the library table. It also builds result and layout data sets, held in static fields that every
 * instance shares. At start-up InitializeFromStorage adds the global libraries, LoadData derives a
 * best-hit table from the stored sources and details, and LoadLayout fills the layout set from
 * storage, from a config file or from an empty schema. SaveToStorage reverses this by rewriting
 * the storage tables from the result set and writing the layouts to the file, and Close drops both
 * static sets so the next load rebuilds them. The other members connect menus, toolbars, the setup
 * panel and host synchronization events to this shared state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Windows.Forms;

using Infragistics.Win;
using Infragistics.Win.UltraWinToolbars;

using Dralaren.GarmeNex.MSInterfaces;
using Dralaren.GarmeNex.MSProcessBase;
using Dralaren.GarmeNex.Support;

namespace Dralaren.GarmeNex.MSSearchProcess
{
    /// <summary>
    /// Builds on PESearchProcessPluginBase's parent, PEProcessPluginBase, to add setup,
    /// layout-store, popup menu, toolbar, graph curve menu and process-chain support. Per-instance
    /// state is the setup panel, the set of processing nodes and the searching flag. Results and
    /// layouts are static and so shared by all instances.
    /// </summary>
    public class PESearchProcessPlugin : PEProcessPluginBase,
                                         IMSSetupPlugin, IMSLayoutStore,
                                         IMSPopupMenuSetup, IMSPopupToolSetup,
                                         IMSGSGraphMenuSetup,
                                         IMSProcessChainEquationSupport
    {
        #region Data
        /// <summary>
        /// Static, so every instance reads and writes one layout set, holding a single table named
        /// by searchLayoutTableName with one row per GraphID. It is null until LoadLayout runs, and
        /// null again after Close or when DeleteInvalidLayoutFile finds no usable rows.
        /// </summary>
        private static DataSet dsLayouts = null;
        /// <summary>
        /// Static result set built once by LoadData. It holds SearchBestHits and a copy of
        /// SearchDetails, and the copy keeps that table name, which SaveToStorage relies on when it
        /// merges. It is exposed and replaceable through Results, and Close sets it to null.
        /// </summary>
        private static DataSet dsResults = null;

        private static string searchLayoutTableName = "SearchLayouts";
        /// <summary>
        /// File name only; GetLayoutConfigFile joins it to the user's data folder.
        /// </summary>
        private static string searchLayoutFile = "Graph.SearchLayout.config";
        /// <summary>
        /// GraphID value that marks the layout row GetDefaultLayout looks up as the default.
        /// </summary>
        public static string defaultLayoutID = "defaultLayoutID";
        private PESearchSetupDisplay setupDisplay;
        private string searchIconName = "Search.ico";
        private string searchSpectraIconName = "SearchSpectra.ico";
        /// <summary>
        /// IDs of nodes with a running search. SetProcessingState keeps it free of duplicates, any
        /// entry makes IsProcessing true, and while it is non-empty CanClose refuses.
        /// </summary>
        private List<String> processingNodes;
        /// <summary>
        /// Set only from the Boolean carried by a "Searching" synchronization event and read
        /// through SearchInProgress; false until such an event arrives.
        /// </summary>
        private Boolean searchInProgress;
        #endregion

        #region Initialization

        /// <summary>
        /// Sets the base-class identity string, its control-panel placement, icon and UI class, and
        /// seeds the search defaults that the setup display receives in Activate.
        /// </summary>
        public PESearchProcessPlugin()
        {
            m_UILocation = UILocation.ControlPanel;
            m_strID = "59e77e3e-f9e9-11da-99d7-00142250015e";
            m_strInitData = string.Empty;
            iconFile = "Setup - Search Libraries_n.ico";
            UIClass = TransformUIClass.SetupAndResults;
            // Defaults are added only when the base class has created the parameter collection;
            // without it the plugin starts with no defaults at all.
            if (null != centralTransformParameters)
            {
                centralTransformParameters.Add("ResolutionWeighting", true);
                centralTransformParameters.Add("IntensityWeighting", true);
                centralTransformParameters.Add("NoiseWeighting", true);
                centralTransformParameters.Add("CO2Blanking", true);
                centralTransformParameters.Add("H2OBlanking", false);
                centralTransformParameters.Add("H2OWeighting", false);
                centralTransformParameters.Add("DisplayHits", 10);
                centralTransformParameters.Add("UseOverlap", true);
                centralTransformParameters.Add("RangeStart", 4000.0);
                centralTransformParameters.Add("RangeEnd", 1000.0);
                centralTransformParameters.Add("BlankRegions", new ArrayList());
            }
            processingNodes = new List<String>();
        }
        #endregion

        #region RuntimeData

        #region Change the following methods for storage

        /// <summary>
        /// Declares the schema in the host storage. It creates Libraries keyed by ID, a
        /// layout-width table, SearchSource and SearchDetails each keyed by an ID plus GraphID, and
        /// the SearchHits relation from each source row to its detail rows. The base schema is
        /// configured first. Any exception ends the remaining steps without notice, so later tables
        /// or the relation are then left unconfigured.
        /// </summary>
        protected override void ConfigureStorage()
        {
            base.ConfigureStorage();

            // Storage is looked up by a fixed plugin ID. If none is found or it does not implement
            // IMSDataStorage, nothing is configured.
            IMSDataStorage storage = HostApplication.FindPlugin("59e77e29-f9e9-11da-99d7-00142250015e") as IMSDataStorage;
            if (null != storage)
            {
                try
                {
                    String libraryTableName = "Libraries";
                    // Columns and the key are set only when AddDataTable returns a table.
                    DataTable libraryTable = storage.AddDataTable(libraryTableName);
                    if (null != libraryTable)
                    {
                        storage.AddDataColumn(libraryTableName, "ID", typeof(String));
                        storage.AddDataColumn(libraryTableName, "IconPath", typeof(String));
                        storage.AddDataColumn(libraryTableName, "Name", typeof(String));
                        storage.AddDataColumn(libraryTableName, "LibraryType", typeof(LibraryType));
                        storage.AddDataColumn(libraryTableName, "Description", typeof(String));
                        storage.AddDataColumn(libraryTableName, "ReadOnly", typeof(Boolean));
                        storage.AddDataColumn(libraryTableName, "Include", typeof(Boolean));
                        storage.AddDataColumn(libraryTableName, "Path", typeof(String));
                        storage.AddDataColumn(libraryTableName, "CreatedBy", typeof(String));
                        storage.AddDataColumn(libraryTableName, "CreationDate", typeof(String));
                        storage.AddDataColumn(libraryTableName, "Properties", typeof(String));
                        storage.AddDataColumn(libraryTableName, "LastChanged", typeof(String));
                        storage.AddDataColumn(libraryTableName, "LastChangedby", typeof(String));

                        // ID alone is the key, so two library rows cannot share an ID;
                        // LoadFolderLibrary and LoadFileLibraries give each new row a fresh Guid.
                        libraryTable.PrimaryKey = new DataColumn[] { libraryTable.Columns["ID"] };
                    }

                    String searchSetupLayoutTableName = SearchSetupLayoutIDs.SearchSetupLayoutTableName;
                    DataTable searchSetupLayoutTable = storage.AddDataTable(searchSetupLayoutTableName);
                    if (null != searchSetupLayoutTable)
                    {
                        storage.AddDataColumn(searchSetupLayoutTableName, SearchSetupLayoutIDs.NameWidth, typeof(int));
                        storage.AddDataColumn(searchSetupLayoutTableName, SearchSetupLayoutIDs.DescriptionWidth, typeof(int));
                        storage.AddDataColumn(searchSetupLayoutTableName, SearchSetupLayoutIDs.ReadOnlyWidth, typeof(int));
                        storage.AddDataColumn(searchSetupLayoutTableName, SearchSetupLayoutIDs.IncludeWidth, typeof(int));
                        storage.AddDataColumn(searchSetupLayoutTableName, SearchSetupLayoutIDs.PathWidth, typeof(int));
                    }

                    String searchSourceTableName = "SearchSource";
                    DataTable searchSourceTable = storage.AddDataTable(searchSourceTableName);
                    if (null != searchSourceTable)
                    {
                        storage.AddDataColumn(searchSourceTableName, "SearchID", typeof(int));
                        storage.AddDataColumn(searchSourceTableName, "GraphID", typeof(String));
                        storage.AddDataColumn(searchSourceTableName, "Operand", typeof(String));
                        storage.AddDataColumn(searchSourceTableName, "Name(ID)", typeof(String));
                        storage.AddDataColumn(searchSourceTableName, "Description", typeof(String));
                        storage.AddDataColumn(searchSourceTableName, "RowID", typeof(String));
                        storage.AddDataColumn(searchSourceTableName, "LibrariesSearched", typeof(String));
                        storage.AddDataColumn(searchSourceTableName, "SearchRange", typeof(String));
                        storage.AddDataColumn(searchSourceTableName, "RangeDoubleArray", typeof(double[]));
                        storage.AddDataColumn(searchSourceTableName, "Flags", typeof(Int32));
                        storage.AddDataColumn(searchSourceTableName, Dralaren.GarmeNex.Support.SearchSourceIDs.ProcessChainID, typeof(String));
                        storage.AddDataColumn(searchSourceTableName, Dralaren.GarmeNex.Support.SearchSourceIDs.ProcessChainRunID, typeof(String));
                        storage.AddDataColumn(searchSourceTableName, Dralaren.GarmeNex.Support.SearchSourceIDs.ExecutionOrder, typeof(Int32));
                        storage.AddDataColumn(searchSourceTableName, Dralaren.GarmeNex.Support.SearchSourceIDs.ExecutionSummary, typeof(String));
                        storage.AddDataColumn(searchSourceTableName, "SearchID2", typeof(string));
                        storage.AddDataColumn(searchSourceTableName, "StepVisibilityFlag", typeof(Int16));

                        DataColumn srcID = searchSourceTable.Columns["SearchID"];
                        DataColumn srcGraphID = searchSourceTable.Columns["GraphID"];
                        // The composite key lets one SearchID value appear for different graphs.
                        // The same pair (SearchID, GraphID) is the parent side of the SearchHits
                        // relation added below.
                        searchSourceTable.PrimaryKey = new DataColumn[] { srcID, srcGraphID };

                        srcID.AutoIncrement = true;

                        // The seed is reset only for an empty table, so numbering starts at 0 in a
                        // new store and is left as it is when rows were loaded. For example, in an
                        // empty table the first new row gets SearchID 0 and the next gets 1.
                        if (0 == searchSourceTable.Rows.Count)
                        {
                            srcID.AutoIncrementSeed = 0;
                        }
                    }

                    String searchDetailsTableName = "SearchDetails";
                    DataTable searchDetailsTable = storage.AddDataTable(searchDetailsTableName);
                    if (null != searchDetailsTable)
                    {
                        storage.AddDataColumn(searchDetailsTableName, "RowID", typeof(int));
                        storage.AddDataColumn(searchDetailsTableName, "SearchID", typeof(int));
                        storage.AddDataColumn(searchDetailsTableName, "GraphID", typeof(String));
                        storage.AddDataColumn(searchDetailsTableName, "HitCorrelation", typeof(double));
                        storage.AddDataColumn(searchDetailsTableName, "HitSpectrumID", typeof(String));
                        storage.AddDataColumn(searchDetailsTableName, "HitDescription", typeof(String));
                        storage.AddDataColumn(searchDetailsTableName, "LibraryName", typeof(String));                        
                        storage.AddDataColumn(searchDetailsTableName, "LibraryPath", typeof(String));
                        storage.AddDataColumn(searchDetailsTableName, "LibraryDescription", typeof(String));
                        storage.AddDataColumn(searchDetailsTableName, "LibraryType", typeof(String));
                        storage.AddDataColumn(searchDetailsTableName, "ReferenceID", typeof(String));
                        storage.AddDataColumn(searchDetailsTableName, "LibraryID", typeof(String));
                        DataColumn detailID = searchDetailsTable.Columns["RowID"];
                        DataColumn detailGraphID = searchDetailsTable.Columns["GraphID"];
                        // Same key scheme as SearchSource: RowID is auto-numbered and GraphID
                        // separates graphs.
                        searchDetailsTable.PrimaryKey = new DataColumn[] { detailID, detailGraphID };

                        detailID.AutoIncrement = true;

                        if (0 == searchDetailsTable.Rows.Count)
                        {
                            detailID.AutoIncrementSeed = 0;
                        }
                    }

                    System.Data.DataRelationCollection relations = storage.DataRelations;
                    // The name check keeps a second ConfigureStorage call from adding a relation
                    // named SearchHits twice, which DataRelationCollection.Add rejects with an
                    // exception.
                    if ((null != relations) && (relations.Contains("SearchHits") == false))
                    {
                        DataColumn[] columns = new DataColumn[2];
                        columns[0] = searchSourceTable.Columns["SearchID"];
                        columns[1] = searchSourceTable.Columns["GraphID"];
                        DataColumn[] childColumns = new DataColumn[2];
                        childColumns[0] = searchDetailsTable.Columns["SearchID"];
                        childColumns[1] = searchDetailsTable.Columns["GraphID"];

                        // This overload also creates constraints. The parent columns are
                        // SearchSource's key, so a detail row whose (SearchID, GraphID) pair has
                        // no source row is refused.
                        relations.Add("SearchHits", columns, childColumns);
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Writes the in-memory results back to the storage tables and writes the layout set to the
        /// config file. The storage tables are emptied first in every case, and refilled only when
        /// the storage says it should be saved.
        /// </summary>
        public override void SaveToStorage()
        {
            base.SaveToStorage();

            IMSDataStorage storage = HostApplication.FindPlugin("59e77e29-f9e9-11da-99d7-00142250015e") as IMSDataStorage;
            if (null != storage)
            {
                DataTable searchSourceTable = storage.GetDataTable("SearchSource");
                DataTable searchDetailsTable = storage.GetDataTable("SearchDetails");
                // Both storage tables are emptied before the check below, so when saving is off
                // they stay empty and only the layouts are reset.
                EmptyTable(searchSourceTable);
                EmptyTable(searchDetailsTable);

                if (storage.ShouldSaveToStorage == true)
                {
                    // One SearchSource row is rebuilt from each current best-hit row; the hit columns
                    // (HitCorrelation and the others added in LoadData) are left out, as
                    // SearchSource has no columns for them.
                    DataTable searchBestHitsTable = dsResults.Tables["SearchBestHits"];
                    foreach (DataRow bestHitRow in searchBestHitsTable.Select())
                    {
                        // NewRow assigns an auto-increment SearchID, which the copied value
                        // overwrites, so the stored key equals the key in the result set.
                        DataRow searchSourceRow = searchSourceTable.NewRow();
                        searchSourceRow["SearchID"] = bestHitRow["SearchID"];
                        searchSourceRow["GraphID"] = bestHitRow["GraphID"];
                        searchSourceRow["Operand"] = bestHitRow["Operand"];
                        searchSourceRow["Name(ID)"] = bestHitRow["Name(ID)"];
                        searchSourceRow["RowID"] = bestHitRow["RowID"];
                        searchSourceRow["Description"] = bestHitRow["Description"];
                        searchSourceRow["SearchRange"] = bestHitRow["SearchRange"];
                        searchSourceRow["RangeDoubleArray"] = bestHitRow["RangeDoubleArray"];
                        searchSourceRow["Flags"] = bestHitRow["Flags"];
                        searchSourceRow["LibrariesSearched"] = bestHitRow["LibrariesSearched"];
                        // These values are read under SearchBestHitIDs names, which must match the
                        // SearchSource columns the best-hit table was copied from in LoadData.
                        searchSourceRow[Dralaren.GarmeNex.Support.SearchSourceIDs.ProcessChainID] = bestHitRow[Dralaren.GarmeNex.Support.SearchBestHitIDs.ProcessChainID];
                        searchSourceRow[Dralaren.GarmeNex.Support.SearchSourceIDs.ProcessChainRunID] = bestHitRow[Dralaren.GarmeNex.Support.SearchBestHitIDs.ProcessChainRunID];
                        searchSourceRow[Dralaren.GarmeNex.Support.SearchSourceIDs.ExecutionOrder] = bestHitRow[Dralaren.GarmeNex.Support.SearchBestHitIDs.ExecutionOrder];
                        searchSourceRow[Dralaren.GarmeNex.Support.SearchSourceIDs.ExecutionSummary] = bestHitRow[Dralaren.GarmeNex.Support.SearchBestHitIDs.ExecutionSummary];
                        searchSourceRow["SearchID2"] = bestHitRow["SearchID2"];
                        searchSourceRow["StepVisibilityFlag"] = bestHitRow[Dralaren.GarmeNex.Support.SearchBestHitIDs.StepVisibilityFlag];

                        // Source rows go in before any details are merged, so the SearchHits
                        // relation finds a parent row for each merged detail.
                        searchSourceTable.Rows.Add(searchSourceRow);
                    }

                    // Copies every hit row from the result set, not only the best ones, into the
                    // emptied storage table.
                    searchDetailsTable.Merge(dsResults.Tables["SearchDetails"]);
                }
                else
                {
                    // When storage is not saved, the layouts are cut back to the default row only,
                    // so the file written below keeps just that row.
                    ResetLayoutStoreToDefault();
                }

                // The layout file is written in both branches, so dsLayouts must already be set;
                // LoadLayout arranges this by falling back to InitializeLayoutStorage.
                String layoutConfigFile = GetLayoutConfigFile();
                dsLayouts.WriteXml(layoutConfigFile);
            }
        }

        #endregion

        /// <summary>
        /// Both static sets are shared, so closing any one instance drops them for all instances;
        /// the next InitializeFromStorage rebuilds them from storage.
        /// </summary>
        public override void Close()
        {
            base.Close();

            dsResults = null;
            dsLayouts = null;
        }

        /// <summary>
        /// Builds dsResults once. SearchBestHits is a copy of SearchSource with hit columns added,
        /// and each of its rows is filled from its highest-correlation detail row; a full copy of
        /// SearchDetails sits beside it. Nothing is done while dsResults is already set.
        /// </summary>
        private void LoadData(IMSDataStorage storage)
        {
            if (null == PESearchProcessPlugin.dsResults)
            {
                DataTable searchSourceTable = storage.GetDataTable("SearchSource");
                DataTable searchDetailsTable = storage.GetDataTable("SearchDetails");

                // Copy carries both schema and rows, so SearchBestHits starts with one row per
                // stored source row.
                DataTable bestHitsTable = searchSourceTable.Copy();
                bestHitsTable.TableName = "SearchBestHits";
                // The added hit columns are strings, so correlation values land here as text,
                // unlike the double column in SearchDetails.
                bestHitsTable.Columns.Add("HitCorrelation", typeof(string));
                bestHitsTable.Columns.Add("HitSpectrumID", typeof(string));
                bestHitsTable.Columns.Add("HitDescription", typeof(string));
                bestHitsTable.Columns.Add("LibraryName", typeof(string));
                bestHitsTable.Columns.Add("LibraryPath", typeof(string));
                bestHitsTable.Columns.Add("LibraryDescription", typeof(string));
                bestHitsTable.Columns.Add("LibraryType", typeof(string));
                bestHitsTable.Columns.Add("ReferenceID", typeof(String));
                bestHitsTable.Columns.Add("LibraryID", typeof(String));

                StringBuilder sortKey = new StringBuilder();
                sortKey.Append("HitCorrelation");
                sortKey.Append(" DESC");
                String strSortKey = sortKey.ToString();

                foreach (DataRow hitRow in bestHitsTable.Rows)
                {
                    // Single quotes are doubled so each value can sit inside the quoted filter
                    // literals below. For example, a GraphID of g'1 becomes g''1.
                    String strSearchID = hitRow["SearchID"].ToString().Replace("'", "''");
                    String strGraphID = hitRow["GraphID"].ToString().Replace("'", "''");
                    String strRowID = hitRow["RowID"].ToString().Replace("'", "''");

                    // For SearchID 3, GraphID g1 and RowID 7 the filter reads SearchID= '3' AND
                    // GraphID= 'g1' AND RowID= '7'.
                    StringBuilder strSelect = new StringBuilder();

                    strSelect.Append("SearchID");
                    strSelect.Append("= '");
                    strSelect.Append(strSearchID);
                    strSelect.Append("' AND ");
                    strSelect.Append("GraphID");
                    strSelect.Append("= '");
                    strSelect.Append(strGraphID);
                    strSelect.Append("' AND ");
                    strSelect.Append("RowID");
                    strSelect.Append("= '");
                    strSelect.Append(strRowID);
                    strSelect.Append("'");

                    // Sorted by HitCorrelation descending, so element 0 is the best hit. Of two
                    // details with correlations 0.62 and 0.88, the 0.88 row is copied.
                    DataRow[] bestDetails = searchDetailsTable.Select(strSelect.ToString(), strSortKey);

                    if (null != bestDetails)
                    {
                        // A source row with no matching details keeps its added hit columns at
                        // DBNull.
                        if (0 < bestDetails.Length)
                        {
                            DataRow bestDetailRow = bestDetails[0];

                            hitRow["HitSpectrumID"] = bestDetailRow["HitSpectrumID"];
                            hitRow["HitDescription"] = bestDetailRow["HitDescription"];
                            hitRow["HitCorrelation"] = bestDetailRow["HitCorrelation"];
                            hitRow["LibraryName"] = bestDetailRow["LibraryName"];
                            hitRow["LibraryPath"] = bestDetailRow["LibraryPath"];
                            hitRow["LibraryDescription"] = bestDetailRow["LibraryDescription"];
                            hitRow["LibraryType"] = bestDetailRow["LibraryType"];
                            hitRow["ReferenceID"] = bestDetailRow["ReferenceID"];
                            hitRow["LibraryID"] = bestDetailRow["LibraryID"];
                        }
                    }
                }

                // The set is published only after every row is filled, so a failure above leaves
                // dsResults null for the next attempt.
                PESearchProcessPlugin.dsResults = new DataSet();
                PESearchProcessPlugin.dsResults.Tables.Add(bestHitsTable);

                // The copy keeps the name SearchDetails, which is how SaveToStorage finds it.
                DataTable searchAllHitsTable = searchDetailsTable.Copy();
                PESearchProcessPlugin.dsResults.Tables.Add(searchAllHitsTable);
            }
        }

        /// <summary>
        /// Adds or removes guidID so that the list behaves as a set; adding a present ID or
        /// removing an absent one does nothing. For example, adding "a" twice and then removing it
        /// once leaves the list empty.
        /// </summary>
        public void SetProcessingState(String guidID, Boolean isProcessing)
        {
            if (isProcessing)
            {
                if (false == processingNodes.Contains(guidID))
                {
                    processingNodes.Add(guidID);
                }
            }
            else
            {
                if (true == processingNodes.Contains(guidID))
                {
                    processingNodes.Remove(guidID);
                }
            }
        }

        public Boolean GetProcessingState(String guidID)
        {
            return processingNodes.Contains(guidID);
        }

        /// <summary>
        /// True while at least one node ID is registered through SetProcessingState.
        /// </summary>
        public Boolean IsProcessing
        {
            get
            {
                Boolean answer = false;

                if (0 < processingNodes.Count)
                {
                    answer = true;
                }

                return answer;
            }
        }


        #endregion

        #region IMSLayoutStore Members
        /// <summary>
        /// Internal pass-through so other classes in this assembly can read the plugin's localized
        /// strings.
        /// </summary>
        internal string GetLString(System.ValueType stringId)
        {
            return LString(stringId);
        }

        /// <summary>
        /// Tries its sources in order. First comes a copy of the storage plugin's layout table,
        /// which is also written to the config file; then the config file itself; then an empty
        /// schema from InitializeLayoutStorage. When dsLayouts is already set, only the final null
        /// check runs.
        /// </summary>
        private void LoadLayout()
        {
            String layoutConfigFile = GetLayoutConfigFile();
            
            if (null == PESearchProcessPlugin.dsLayouts)
            {
                IMSESDataStorage storage = HostApplication.FindPlugin("59e77e29-f9e9-11da-99d7-00142250015e") as IMSESDataStorage;
                if (null != storage)
                {
                    DataSet tempSet = storage.GetDsLayouts();
                    if ((null != tempSet) && (tempSet.Tables.Contains(PESearchProcessPlugin.searchLayoutTableName)))
                    {
                        // Copy detaches the table from the storage set, because a DataTable may
                        // belong to only one DataSet and adding it to a second one throws.
                        DataTable layoutTable = tempSet.Tables[PESearchProcessPlugin.searchLayoutTableName].Copy();
                        PESearchProcessPlugin.dsLayouts = new DataSet();
                        PESearchProcessPlugin.dsLayouts.Tables.Add(layoutTable);
                        PESearchProcessPlugin.dsLayouts.WriteXml(layoutConfigFile);
                    }
                }
                try
                {
                    // The file is read only when storage supplied no layout table.
                    if ((null == PESearchProcessPlugin.dsLayouts) && (File.Exists(layoutConfigFile)))
                    {
                        PESearchProcessPlugin.dsLayouts = new DataSet();
                        PESearchProcessPlugin.dsLayouts.ReadXml(layoutConfigFile);
                    }

                    // Runs whatever the source was. It drops dsLayouts and deletes the file when
                    // the layout table is missing or has no rows.
                    DeleteInvalidLayoutFile(layoutConfigFile);
                }
                catch (Exception)
                {
                    // A read or parse failure discards any partly read set, so the fallback below
                    // builds an empty one.
                    if (null != PESearchProcessPlugin.dsLayouts)
                    {
                        PESearchProcessPlugin.dsLayouts.Clear();
                    }

                    PESearchProcessPlugin.dsLayouts = null;
                }
            }

            // Reached with null both on a first run and after an invalid or empty layout file; the
            // result is a set with the schema and no rows.
            if (null == PESearchProcessPlugin.dsLayouts)
            {
                try
                {
                    InitializeLayoutStorage();
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// The separator is always a backslash. For a user data folder F the result is
        /// F\Graph.SearchLayout.config.
        /// </summary>
        private string GetLayoutConfigFile()
        {
            IMSAppInfo appInfo = HostApplication.ApplicationInfo;

            StringBuilder layoutConfigFile = new StringBuilder(appInfo.UserDataFolder);
            layoutConfigFile.Append(@"\");
            layoutConfigFile.Append(PESearchProcessPlugin.searchLayoutFile);

            return layoutConfigFile.ToString();
        }

        /// <summary>
        /// Keeps the set only when LayoutTable has at least one row; otherwise it deletes the file
        /// and sets dsLayouts to null. For example, a file that held the table with zero rows is
        /// deleted, and LoadLayout then builds an empty schema. Only IOException is caught: if
        /// File.Delete fails with one, removeLayout stays true and the set is still dropped.
        /// </summary>
        private void DeleteInvalidLayoutFile(string layoutConfigFile)
        {
            Boolean removeLayout = true;

            try
            {
                DataTable localLayoutTable = LayoutTable;

                if (null != localLayoutTable)
                {
                    if (0 == localLayoutTable.Rows.Count)
                    {
                        File.Delete(layoutConfigFile);
                    }
                    else
                    {
                        removeLayout = false;
                    }
                }
                else
                {
                    File.Delete(layoutConfigFile);
                }

            }
            catch (IOException)
            {
            }
           
            if (removeLayout)
            {
                if (null != PESearchProcessPlugin.dsLayouts)
                {
                    PESearchProcessPlugin.dsLayouts.Clear();
                }
                PESearchProcessPlugin.dsLayouts = null;
            }
        }

        /// <summary>
        /// Creates the layout schema with no rows, and only when no set exists. Its column names
        /// must match those that ResetLayoutStoreToDefault copies and GetDefaultLayout writes.
        /// </summary>
        private void InitializeLayoutStorage()
        {
            if (null == PESearchProcessPlugin.dsLayouts)
            {
                PESearchProcessPlugin.dsLayouts = new DataSet();
                DataTable searchLayoutTable = new DataTable(PESearchProcessPlugin.searchLayoutTableName);
                searchLayoutTable.Columns.Add("GraphID", typeof(String));
                searchLayoutTable.Columns.Add("Grid1Layout", typeof(String));
                searchLayoutTable.Columns.Add("Grid2Layout", typeof(String));
                searchLayoutTable.Columns.Add("HorizontalSplitter", typeof(int));
                searchLayoutTable.Columns.Add("VerticalSplitter", typeof(int));
                searchLayoutTable.Columns.Add("SelectedSourceRow", typeof(String));
                searchLayoutTable.Columns.Add("SelectedDetailsRows", typeof(String));
                searchLayoutTable.Columns.Add("ActiveSourceRow", typeof(int));
                searchLayoutTable.Columns.Add("ActiveDetailsRow", typeof(int));
                searchLayoutTable.Columns.Add("VerticalSplitter2", typeof(int));
                searchLayoutTable.Columns.Add("Grid3Layout", typeof(String));
                PESearchProcessPlugin.dsLayouts.Tables.Add(searchLayoutTable);
            }
        }

        /// <summary>
        /// Leaves the layout table holding only a copy of the default row, or empty when there is
        /// none. The default row lives in this same table, so its values are copied into a new row
        /// before Rows.Clear removes the original.
        /// </summary>
        private void ResetLayoutStoreToDefault()
        {
            DataTable localLayoutTable = dsLayouts.Tables[PESearchProcessPlugin.searchLayoutTableName];
            // GetDefaultLayout has already reset the selection fields in the stored row, so the
            // copy carries those reset values.
            DataRow defaultRow = GetDefaultLayout();

            if (null != localLayoutTable)
            {
                if (null != defaultRow)
                {
                    DataRow localRow = localLayoutTable.NewRow();
                    localRow["GraphID"] = defaultRow["GraphID"];
                    localRow["Grid1Layout"] = defaultRow["Grid1Layout"];
                    localRow["Grid2Layout"] = defaultRow["Grid2Layout"];
                    localRow["HorizontalSplitter"] = defaultRow["HorizontalSplitter"];
                    localRow["VerticalSplitter"] = defaultRow["VerticalSplitter"];
                    localRow["SelectedSourceRow"] = defaultRow["SelectedSourceRow"];
                    localRow["SelectedDetailsRows"] = defaultRow["SelectedDetailsRows"];
                    localRow["ActiveSourceRow"] = defaultRow["ActiveSourceRow"];
                    localRow["ActiveDetailsRow"] = defaultRow["ActiveDetailsRow"];
                    localRow["VerticalSplitter2"] = defaultRow["VerticalSplitter2"];
                    localRow["Grid3Layout"] = defaultRow["Grid3Layout"];
                    localLayoutTable.Rows.Clear();
                    if (null != localRow)
                    {
                        localLayoutTable.Rows.Add(localRow);
                    }
                }
                else
                {
                    localLayoutTable.Rows.Clear();
                }
            }
        }

        private void EmptyTable(DataTable table)
        {
            if (null != table)
            {
                // Rows are marked Deleted one at a time rather than cleared, so removals stay
                // visible as row changes; Select gives the rows not yet deleted, since a row
                // that was loaded rather than added stays in Rows with Deleted state.
                foreach (DataRow row in table.Select())
                {
                    row.Delete();
                }
            }
        }

        #endregion

        #region IMSSetupPlugin Members

        /// <summary>
        /// Returns at once when already initialized, so the synchronization handler is subscribed
        /// only once per instance. Base initialization runs before the display strings are read
        /// through LString.
        /// </summary>
        public override bool Initialize(IMSHost host)
        {
            if (m_bInitialized == true)
                return true;

            // call the parent class first
            base.Initialize(host);

            m_strDisplayName = LString(ResIds.IDS_PROCESS_DISPLAYNAME);

            // these fields are used to setup the UI for the process
            shortcut = Shortcut.None;
            displayCaption = LString(ResIds.IDS_PROCESS_SEARCH_CAPTION);
            displayTooltip = LString(ResIds.IDS_PROCESS_SEARCH_TOOLTIP);

            LoadIcons("Search.ico", "Search.ico");

            // Synchronization is optional. Without IMSSynch the plugin receives no library-removal
            // or Searching events.
            IMSSynch synchronized = HostApplication as IMSSynch;
            if (null != synchronized)
            {
                synchronized.Synchronize += new SynchDelegate(SynchEventHandler);
            }

            // The assignment sets the flag and returns true in one step.
            return m_bInitialized = true;
        }

        /// <summary>
        /// Creates setupDisplay on the first call that succeeds and reuses it afterwards. Any
        /// failure, including a missing storage plugin, leaves it null, so the next call tries
        /// again and the panel is not touched.
        /// </summary>
        public override void Activate(Panel parent)
        {
            if (null == setupDisplay)
            {
                try
                {
                    IMSDataStorage storage = HostApplication.FindPlugin("59e77e29-f9e9-11da-99d7-00142250015e") as IMSDataStorage;
                    DataTable targetLibraryTable = storage.GetDataTable("Libraries");
                    setupDisplay = new PESearchSetupDisplay(this, storage, targetLibraryTable, centralTransformParameters, null);
                }
                catch
                {
                    setupDisplay = null;
                }
            }

            if (null != setupDisplay)
            {
                // The parent's existing controls are removed, so the panel shows only this setup
                // display, docked to fill it.
                parent.Controls.Clear();
                parent.Controls.Add(setupDisplay);
                setupDisplay.Dock = DockStyle.Fill;
            }
        }


        /// <summary>
        /// A running search blocks closing with an error box, naming the parent plugin when it can
        /// be found. Otherwise the setup display decides, and with no display closing is allowed.
        /// </summary>
        public override bool CanClose
        {
            get
            {
                Boolean close = true;

                if (IsProcessing)
                {
                    String message = String.Empty;

                    if (null != ParentID)
                    {
                        IMSPlugin plugin = HostApplication.FindPlugin(ParentID);
                        if (null != plugin)
                        {
                            message = String.Format(LString(ResIds.IDS_SEARCH_PROCESS_RUNNING_ON_GRAPH_MESSAGE), plugin.DisplayName);
                        }
                    }

                    // An empty message means no parent name was found, so the generic
                    // running-search text is used instead.
                    if (0 == message.Length)
                    {
                        message = LString(ResIds.IDS_SEARCH_PROCESS_RUNNING_MESSAGE);
                    }

                    MessageBox.Show(message, LString(ResIds.IDS_SEARCH_PROCESS_RUNNING_CAPTION), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    close = false;
                }
                else if (null != setupDisplay)
                {
                    close = setupDisplay.CanClose;
                }

                return close;
            }
        }
        #endregion

        #region IPEPopupMenuSetup Members

        public string SetupMenuItemCaption
        {
            get
            {
                return LString(ResIds.IDS_PROCESS_SEARCH_SETUP_MENU);
            }
        }

        #endregion

        /// <summary>
        /// Allows the next step only when the step's "Libraries" parameter decodes to a table with
        /// at least one row whose Include is true. The parameter row is found by the key
        /// (InstanceID, "Libraries"), so ProcessStepParameters needs a two-column primary key in
        /// that order.
        /// </summary>
        public override bool ValidateStep(DataSet dsProcessChain, DataRow rowStep, ref string errorMessage)
        {
            bool allowNext = true;

            try
            {
                // allowNext is cleared first, so any exception below returns false. An exception
                // thrown before the message is set also leaves errorMessage unchanged.
                allowNext = false;
                string instanceID = rowStep["InstanceID"].ToString();


                object[] key = { instanceID, "Libraries" };

                DataTable source = dsProcessChain.Tables["ProcessStepParameters"];
                DataRow sourceRow = source.Rows.Find(key);
                if (null != sourceRow)
                {
                    string strTable = sourceRow[ProcessStepParameterIDs.Value].ToString();
                    DataTable libraryReferencesTable = PESearchTransformUI.DecodeReferences(strTable);
                    if (null != libraryReferencesTable)
                    {
                        // Formats to Include = 'True', because a Boolean prints as True.
                        string selectFilter = String.Format("{0} = '{1}'", "Include", true);
                        DataRow[] results = libraryReferencesTable.Select(selectFilter);

                        allowNext = (0 < results.Length);
                    }
                }
                if (!allowNext)
                {
                    errorMessage = LString(ResIds.IDS_SEARCH_NO_LIBRARY_SELECTED_MESSAGE);

                }
            }
            catch (Exception)
            {
            }

            return allowNext;
        }

        #region PEProcessPluginBase Overrides

        /// <summary>
        /// Order matters: global libraries are added to the Libraries table before results and
        /// layouts are loaded. An exception at any step skips the later ones without notice.
        /// </summary>
        protected override void InitializeFromStorage()
        {
            try
            {
                base.InitializeFromStorage();
                AddGlobalLibraries();

                IMSDataStorage storage = HostApplication.FindPlugin("59e77e29-f9e9-11da-99d7-00142250015e") as IMSDataStorage;
                if (null != storage)
                {
                    LoadData(storage);
                }

                LoadLayout();
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Registers the global folder itself, then every file and subfolder under it. appInfo is
        /// only checked for null, and the folder must exist.
        /// </summary>
        private void AddGlobalLibraries()
        {
            IMSAppInfo appInfo = HostApplication.ApplicationInfo;
            if (null != appInfo)
            {
                String globalLibraryPath = SearchLibraryUtils.GlobalLibrariesFolder;
                if (Directory.Exists(globalLibraryPath))
                {
                   LoadFolderLibrary(globalLibraryPath);
                   LoadSubFolderLibraries(globalLibraryPath); 
                }
            }
        }

        /// <summary>
        /// Adds one writable, not-included library row of type LibraryUnknown for a folder. Its
        /// name comes from MakeName, and today's long date string is used for both the creation and
        /// the last-change dates. The creating and changing user is the host's login name.
        /// </summary>
        private void LoadFolderLibrary(string folderPath)
        {
            try
            {
                IMSDataStorage storage = HostApplication.FindPlugin("59e77e29-f9e9-11da-99d7-00142250015e") as IMSDataStorage;
                if (null != storage)
                {
                    DataTable targetLibraryTable = storage.GetDataTable("Libraries");

                    // A folder is registered only when no library row already has this path, full or
                    // relative to the global folder, so scanning again on later starts adds no duplicates.
                    if (false == PESearchProcessPlugin.ExistsInTable(targetLibraryTable, "Path", folderPath)
                        && false == PESearchProcessPlugin.ExistsInTable(targetLibraryTable, "Path", folderPath.Replace(SearchLibraryUtils.GlobalLibrariesFolder + Path.DirectorySeparatorChar, String.Empty)))
                    {
                        String iconPath = String.Format("{0}{1}", Locations.ImagesFolder, @"Search Libraries Tab - User-defined Library_n.ico");
                        String strName = MakeName(targetLibraryTable);
                        String strDescription = "";
                        Boolean readOnly = false;
                        Boolean include = false;
                        LibraryType libType = LibraryType.LibraryUnknown;
                        String strLibraryID = Guid.NewGuid().ToString();
                        String lastChanged = DateTime.Now.ToLongDateString();

                        if (null != targetLibraryTable)
                        {
                            DataRow libraryDefinition = targetLibraryTable.NewRow();
                            if (null != libraryDefinition)
                            {
                                libraryDefinition["ID"] = strLibraryID;
                                libraryDefinition["IconPath"] = iconPath;
                                libraryDefinition["Name"] = strName;
                                libraryDefinition["Description"] = strDescription;
                                libraryDefinition["Path"] = folderPath;
                                libraryDefinition["ReadOnly"] = readOnly;
                                libraryDefinition["Include"] = include;
                                libraryDefinition["LibraryType"] = libType;
                                libraryDefinition["CreatedBy"] = HostApplication.ApplicationInfo.UserLoginName;
                                libraryDefinition["CreationDate"] = lastChanged;
                                libraryDefinition["Properties"] = 0;
                                libraryDefinition["LastChanged"] = lastChanged;
                                libraryDefinition["LastChangedby"] = HostApplication.ApplicationInfo.UserLoginName;
                                targetLibraryTable.Rows.Add(libraryDefinition);
                            }
                        }
                    }
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Walks depth first: the files of this folder, then each subfolder's contents before that
        /// subfolder's own row. For example, root R holding file a and folder S with file b adds a,
        /// then b, then S; R itself comes from AddGlobalLibraries. An exception ends the walk of
        /// this folder's remaining subfolders, while rows already added stay.
        /// </summary>
        private void LoadSubFolderLibraries(string folderPath)
        {
            try
            {
                IMSDataStorage storage = HostApplication.FindPlugin("59e77e29-f9e9-11da-99d7-00142250015e") as IMSDataStorage;
                if (null != storage)
                {
                    DataTable targetLibraryTable = storage.GetDataTable("Libraries");

                    String[] folders = Directory.GetDirectories(folderPath);

                    LoadFileLibraries(folderPath);
                        
                    for (int count = 0; count < folders.Length; count++)
                    {
                        LoadSubFolderLibraries(folders[count]);
                        LoadFolderLibrary(folders[count]);
                    }
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Adds a read-only, not-included row for each file directly in this folder whose type
        /// GetLibraryType recognises. Files already registered by full path or global-relative path
        /// are skipped, as in LoadFolderLibrary.
        /// </summary>
        private void LoadFileLibraries(string folderPath)
        {
            try
            {
                IMSDataStorage storage = HostApplication.FindPlugin("59e77e29-f9e9-11da-99d7-00142250015e") as IMSDataStorage;
                if (null != storage)
                {
                    DataTable targetLibraryTable = storage.GetDataTable("Libraries");

                    String[] files = Directory.GetFiles(folderPath);

                    for (int count = 0; count < files.Length; count++)
                    {
                        if (false == PESearchProcessPlugin.ExistsInTable(targetLibraryTable, "Path", files[count])
                            && false == PESearchProcessPlugin.ExistsInTable(targetLibraryTable, "Path", files[count].Replace(SearchLibraryUtils.GlobalLibrariesFolder + Path.DirectorySeparatorChar, String.Empty)))
                        {
                            String iconPath = String.Format("{0}{1}", Locations.ImagesFolder, @"Search Libraries Tab - Library sub-folder Open_n.ico");
                            String strCommercialIconPath = String.Format("{0}{1}", Locations.ImagesFolder, @"Search Libraries Tab - Commercial Libraries_n.ico");
                            String strName = MakeName(targetLibraryTable);
                            String strDescription = "";
                            Boolean readOnly = true;
                            Boolean include = false;
                            LibraryType libType = GetLibraryType(files[count]);
                            String strLibraryID = Guid.NewGuid().ToString();
                            String lastChanged = DateTime.Now.ToLongDateString();

                            // LibraryAggregate is the type given to unrecognised extensions, so
                            // such files get no row. For example, notes.txt yields
                            // LibraryAggregate and is skipped.
                            if ((null != targetLibraryTable) && (LibraryType.LibraryAggregate != libType))
                            {
                                DataRow libraryDefinition = targetLibraryTable.NewRow();

                                if (null != libraryDefinition)
                                {
                                    libraryDefinition["ID"] = strLibraryID;
                                    // Any type other than LibraryUnknown gets the
                                    // commercial-library icon.
                                    if (LibraryType.LibraryUnknown != libType)
                                    {
                                        libraryDefinition["IconPath"] = strCommercialIconPath;
                                    }
                                    else
                                    {
                                        libraryDefinition["IconPath"] = iconPath;
                                    }
                                    libraryDefinition["Name"] = strName;
                                    libraryDefinition["Description"] = strDescription;
                                    libraryDefinition["Path"] = files[count];
                                    libraryDefinition["ReadOnly"] = readOnly;
                                    libraryDefinition["Include"] = include;
                                    libraryDefinition["LibraryType"] = libType;
                                    libraryDefinition["CreatedBy"] = HostApplication.ApplicationInfo.UserLoginName;
                                    libraryDefinition["CreationDate"] = lastChanged;
                                    libraryDefinition["Properties"] = 0;
                                    libraryDefinition["LastChanged"] = lastChanged;
                                    libraryDefinition["LastChangedby"] = HostApplication.ApplicationInfo.UserLoginName;

                                    targetLibraryTable.Rows.Add(libraryDefinition);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Matches the extension, dot included, in all-lower or all-upper case only. Anything else,
        /// such as ".Lbd" or a file with no extension, stays LibraryAggregate.
        /// </summary>
        private LibraryType GetLibraryType(String fileName)
        {
            LibraryType libType = LibraryType.LibraryAggregate;
            FileInfo fileInfo = new FileInfo(fileName);

            switch (fileInfo.Extension)
            {
                case ".LBD":
                case ".lbd":
                    {
                        libType = LibraryType.LibraryGC;
                    }
                    break;
                case ".IDX":
                case ".idx":
                case ".sdb":
                case ".SDB":
                case ".sdbx":
                case ".SDBX":
                    {
                        libType = LibraryType.LibraryMS;
                    }
                    break;
                case ".dlb":
                case ".DLB":
                    {
                        libType = LibraryType.LibraryMSDL;
                    }
                    break;
                case ".spl":
                case ".SPL":
                    {
                        libType = LibraryType.LibrarySpl;
                    }
                    break;
                default:
                    break;

            }
            return libType;
        }

        /// <summary>
        /// Builds a filter such as Path='lib''s' by doubling single quotes, and reports whether
        /// Select finds any row. Select with no state argument returns current rows only, so rows
        /// marked Deleted do not count.
        /// </summary>
        static internal Boolean ExistsInTable(DataTable table, String keyName, String value)
        {
            string selectFilter = String.Format("{0}='{1}'", keyName, value.Replace("'", "''"));
            DataRow[] results = table.Select(selectFilter);

            return 0 < results.Length;
        }

        static internal Boolean ExistsInTable(DataTable table, LibraryType libraryType, String keyName, String value)
        {
            // The library type goes in as its number, as the enum-typed column holds it; its member
            // name would be read as a column name.
            string selectFilter = String.Format("{0}='{1}' AND {2}={3}", keyName, value.Replace("'", "''"), "LibraryType", (int)libraryType);
            DataRow[] results = table.Select(selectFilter);

            return 0 < results.Length;
        }

        /// <summary>
        /// baseName is used as a format string with the index in {0}, and indexes 1 to 99 are tried
        /// in turn; the first unused name is returned. For example, if the names for 1 and 2 exist,
        /// the name for 3 is returned. When all 99 are taken, baseName itself is returned
        /// unformatted.
        /// </summary>
        private String MakeName(DataTable table)
        {
            String baseName = LString(ResIds.IDS_SETUP_DEFAULT_ADD_LIBRARY_NAME);
            String answer = baseName;
            int nameIndex = 1;
            String testName = "";
            Boolean found = false;

            do
            {
                testName = String.Format(baseName, nameIndex);
                // found means the name is free, not that a row holding it was found.
                found = !ExistsInTable(table, "Name", testName);
                nameIndex++;

            } while (!found && nameIndex < 100);

            if (found)
            {
                answer = testName;
            }

            return answer;
        }

        /// <summary>
        /// Handles three host event IDs and ignores all others. Both before-remove events remove
        /// the library row carried in Data and answer with the matching after-remove ID.
        /// "Searching" carries a Boolean and refreshes the setup panel's enabled controls.
        /// </summary>
        public void SynchEventHandler(object sender, SynchEventArgs ea)
        {
            String eventID = ea.EventID;
            switch (eventID)
            {
                case "SearchSetupBeforeRemoveLibrary":
                    {
                        DataRow dataRow = (DataRow)ea.Data;
                        RemoveLibrary(dataRow, "SearchSetupAfterRemoveLibrary");
                    }
                    break;
                case "LibrariesBeforeRemoveLibrary":
                    {
                        DataRow dataRow = (DataRow)ea.Data;
                        RemoveLibrary(dataRow, "LibrariesAfterRemoveLibrary");
                    }
                    break;
                case "Searching":
                    {
                        searchInProgress = (Boolean)ea.Data;
                        if (null != setupDisplay)
                        {
                            setupDisplay.UpdateEnables();
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Global libraries need the user's OK in a warning box; other rows are removed without
        /// asking. The refresh event fires before Delete so listeners still see the row's values,
        /// and the audit records the name read at the start. Any exception, such as a DBNull Path
        /// failing the string cast, leaves the row in place.
        /// </summary>
        private void RemoveLibrary(DataRow libraryDefinition, String refreshID)
        {
            try
            {
                Boolean removeIt = true;
                String strLibrary = libraryDefinition["Name"].ToString();

                if (SupportMethods.IsGlobalLibrary((string)libraryDefinition["Path"]))
                {
                    String globalLibraryMessage = String.Format(LString(ResIds.IDS_SETUP_REMOVE_GLOBAL_LIBRARY_WARNING_MESSAGE), strLibrary);
                    String globalLibraryCaption = LString(ResIds.IDS_SETUP_REMOVE_GLOBAL_LIBRARY_WARNING_CAPTION);

                    removeIt = (DialogResult.OK == MessageBox.Show(globalLibraryMessage, globalLibraryCaption, MessageBoxButtons.OKCancel, MessageBoxIcon.Warning));
                }

                if (removeIt)
                {
                    IMSSynch synchronized = HostApplication as IMSSynch;
                    if (null != synchronized)
                    {
                        SynchEventArgs synchronizeEventArgs = new SynchEventArgs(refreshID, libraryDefinition);
                        synchronized.FireSynch(this, synchronizeEventArgs);
                    }

                    libraryDefinition.Delete();

                    PEAudit.AuditRemoveLibraries(strLibrary);
                }
            }
            catch (Exception) { }
        }

        public Boolean SearchInProgress
        {
            get { return searchInProgress; }
        }

        #endregion

        /// <summary>
        /// Relies on Activate having created setupDisplay.
        /// </summary>
        public override void DisplayHelp()
        {
            setupDisplay.DisplayHelp();
        }


        #region IMSProcess Members

        public override string ProcessDisplayName
        {
            get { return LString(ResIds.IDS_SEARCH_PROCESS_TAB_CAPTION); }
        }

        /// <summary>
        /// Reads and writes the static set, so a value set here is seen by every instance and by
        /// SaveToStorage.
        /// </summary>
        public override DataSet Results
        {
            get
            {
                return dsResults;
            }
            set
            {
                dsResults = value;
            }
        }

        /// <summary>
        /// Delegates to the command enabler's check for the Search permission.
        /// </summary>
        public override bool CanRunWithPermission
        {
            get
            {
                return PECommandEnabler.CanRunWithPermission(Permissions.Search);
            }
        }

        /// <summary>
        /// Stops at the first row that is not deleted and has Include true. The deleted check comes
        /// first because reading a column of a Deleted row throws. With no such row a warning box
        /// is shown; with no storage plugin false is returned without a message.
        /// </summary>
        public override bool CanRun
        {
            get
            {
                Boolean enabled = false;
                IMSPlugin appPlugin = HostApplication.FindPlugin("59e77e29-f9e9-11da-99d7-00142250015e");
                IMSDataStorage db = appPlugin as IMSDataStorage;

                if (null != db)
                {
                    DataTable libraryTable = db.GetDataTable("Libraries");
                    for (int count = 0; (false == enabled) && (count < libraryTable.Rows.Count); count++)
                    {
                        DataRow libraryDefinition = libraryTable.Rows[count];
                        enabled = (DataRowState.Deleted != libraryDefinition.RowState) && (bool)(libraryDefinition["Include"]);
                    }

                    if (false == enabled)
                    {
                        MessageBox.Show(LString(ResIds.IDS_SEARCH_NO_LIBRARY_SELECTED_MESSAGE), LString(ResIds.IDS_SEARCH_NO_LIBRARY_SELECTED_CAPTION), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                }

                return enabled;
            }
        }

        public override bool AllowCopyrightProcess
        {
            get
            {
                return true;
            }
        }

        public override string ProcessResultID
        {
            get
            {
                return "Search";
            }
        }       

        public override bool HasProcessTabUI
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Each read returns a new, separate result object.
        /// </summary>
        public override IMSProcessResult NewProcessResult
        {
            get
            {
                return new PESearchResult();
            }
        }

        #endregion

        #region IMSSearchLayoutStore Members

        /// <summary>
        /// The static layout set, which may be null before LoadLayout runs or after Close.
        /// </summary>
        public DataSet LayoutStore
        {
            get { return PESearchProcessPlugin.dsLayouts; }
        }

        /// <summary>
        /// Null when dsLayouts is null or has no table with the layout table name.
        /// </summary>
        public DataTable LayoutTable
        {
            get
            {
                DataTable table = null;

                if (null != PESearchProcessPlugin.dsLayouts)
                {
                    try
                    {
                        table = PESearchProcessPlugin.dsLayouts.Tables[PESearchProcessPlugin.searchLayoutTableName];
                    }
                    catch (Exception) { }
                }

                return table;
            }
        }


        /// <summary>
        /// Returns the first layout row with the given GraphID, or null. A null graphID formats as
        /// an empty string, so it matches rows whose GraphID is the empty string.
        /// </summary>
        public DataRow GetLayout(string graphID)
        {
            DataRow answer = null;
            DataTable layoutTable = LayoutTable;
            if (null != layoutTable)
            {
                string selectFilter = String.Format("{0}='{1}'", "GraphID", (graphID == null) ? graphID : graphID.Replace("'", "''"));
                DataRow[] results = layoutTable.Select(selectFilter);
                // GetUpperBound(0) of an empty array is -1, so this test means at least one match.
                if ((null != results) && (0 <= results.GetUpperBound(0)))
                {
                    answer = results[0];
                }
            }

            return answer;
        }

        /// <summary>
        /// Return a special layout that we set up internally to use as the
        /// default.
        /// </summary>
        /// <returns></returns>
        public DataRow GetDefaultLayout()
        {
            DataRow answer = null;

            answer = GetLayout(PESearchProcessPlugin.defaultLayoutID);

            // The selection fields are written into the stored row itself, so the reset stays in
            // dsLayouts and in the file that SaveToStorage writes.
            if (answer != null)
            {
                answer["SelectedSourceRow"] = "0";
                answer["SelectedDetailsRows"] = "0,";
                answer["ActiveSourceRow"] = 0;
                answer["ActiveDetailsRow"] = 0;
            }

            return answer;
        }
        #endregion

        #region IMSPopupMenuSetup Members

        /// <summary>
        /// Creates the shared "SearchPopup" item only when the host has no tool by that name, then
        /// adds this process's item under it. lastGroup carries the group of the preceding items
        /// between calls and becomes "Results" once the popup is added.
        /// </summary>
        public void SetupPopupMenu(Object parentMenu, ref String lastGroup)
        {
            try
            {
                Object popupTool = HostApplication.GetTool("SearchPopup");

                if (null == popupTool)
                {
                    String caption = LString(ResIds.IDS_PROCESS_SEARCH_CAPTION);
                    String newGroup = "Results";
                    // The first two images from the icon file go to the item. In the separator
                    // test, a lastGroup of "Graph" gives a separator, while "results" gives none
                    // because the compare ignores case, and "" gives none.
                    System.Drawing.Image[] images = Support.Load.ImagesFromIconFile(searchIconName);

                    // A separator goes before the popup when the items before it are of another group.
                    HostApplication.AddPopupMenuItem(parentMenu, "SearchPopup",
                                                     caption, (0 != String.Compare(lastGroup, newGroup, true)) && (lastGroup != ""),
                                                     Shortcut.None, images[0], images[1]);
                    lastGroup = newGroup;
                }

                // Read again after creation, so the item below goes into the popup just added.
                if (null == popupTool)
                {
                    popupTool = HostApplication.GetTool("SearchPopup");
                }
                if (null != popupTool)
                {
                    String caption = LString(ResIds.IDS_PROCESS_SEARCH_SPECTRA);
                    System.Drawing.Image[] images = Support.Load.ImagesFromIconFile(searchSpectraIconName);
                    HostApplication.AddMenuItem(popupTool, processID, caption, false, Shortcut.None, images[0], images[1]);
                    // The item is found again by popup name and process ID so it can be hidden
                    // from the toolbar customizer.
                    Infragistics.Win.UltraWinToolbars.ToolBase toolBase = HostApplication.GetMenuTool("SearchPopup", processID) as Infragistics.Win.UltraWinToolbars.ToolBase;
                    toolBase.SharedProps.ShowInCustomizer = false;

                }
            }
            catch (Exception) { }
        }

        #endregion

        #region IMSPopupToolSetup Members

        /// <summary>
        /// Puts the "SearchPopup" popup on the graph's "Process" toolbar and a button named by
        /// ProcessID inside it. The Exists checks keep repeated calls for the same graph from
        /// adding either tool twice.
        /// </summary>
        public void SetupPopupTool(IMSGraph graph)
        {
            try
            {
                if (null != graph)
                {
                    Infragistics.Win.UltraWinToolbars.UltraToolbarsManager ultraToolbarsManager = (UltraToolbarsManager)graph.ToolbarsManager;

                    String name = "SearchPopup";
                    String caption = LString(ResIds.IDS_SEARCH_BUTTON);
                    String tooltip = "";
                    System.Drawing.Image[] images = Dralaren.GarmeNex.Support.Load.ImagesFromIconFile(searchIconName);

                    PopupMenuTool popupTool = (PopupMenuTool)AddTool(ultraToolbarsManager, typeof(PopupMenuTool),
                                                                         name, caption, tooltip, Shortcut.None, images[0], images[1]);

                    UltraToolbar processToolbar = ultraToolbarsManager.Toolbars["Process"];
                    if (!processToolbar.Tools.Exists(name))
                    {
                        processToolbar.Tools.Add(popupTool);
                        // The popup is marked as not starting a new group, and is filed under the
                        // toolbar's text as its customizer category.
                        popupTool.InstanceProps.IsFirstInGroup = false;
                        popupTool.SharedProps.Category = processToolbar.Text;
                    }

                    String subName = ProcessID;
                    caption = LString(ResIds.IDS_PROCESS_SEARCH_SPECTRA);
                    tooltip = "";
                    images = Dralaren.GarmeNex.Support.Load.ImagesFromIconFile(searchSpectraIconName);

                    ToolBase subTool = AddTool(ultraToolbarsManager, typeof(ButtonTool),
                                                    subName, caption, tooltip, Shortcut.None, images[0], images[1]);

                    if (!popupTool.Tools.Exists(subName))
                    {
                        popupTool.Tools.AddTool(subName);
                        subTool.SharedProps.Category = LString(ResIds.IDS_SEARCH_BUTTON);
                    }
                }
            }
            catch (Exception) { }
        }

        #endregion

        #region IMSGSGraphMenuSetup Members

        /// <summary>
        /// gsGraph must be the ActiveX graph control; any other object fails the cast and nothing
        /// is added. The item uses the base class's MenuID under the given process menu.
        /// </summary>
        public void AddCurveMenuItem(string processMenu, object gsGraph)
        {
            try
            {
                AxGSGRAPH32Lib.AxGsgraph32 graph = (AxGSGRAPH32Lib.AxGsgraph32)gsGraph;
                String caption = LString(ResIds.IDS_PROCESS_SEARCH_SPECTRA);
                graph.AddCurveMenuItem(processMenu, caption, MenuID);
            }
            catch (Exception) { }
        }

        #endregion

        #region IMSProcessChainEquationSupport Members

        /// <summary>
        /// chain and stepIndex are not used. The names come from a new PESearchResult, and null is
        /// returned if creating it or reading the names throws.
        /// </summary>
        public List<String> ChainVariableNames(IMSProcessChain chain, int stepIndex)
        {
            List<String> answer = null;

            try
            {
                PESearchResult searchResult = new PESearchResult();
                answer = searchResult.ChainVariableNames;
            }
            catch (Exception)
            {
            }

            return answer;
        }

        #endregion
    }
}
