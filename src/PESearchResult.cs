using System;
using System.Data;
using System.Text;
using System.IO;
using System.Reflection;
using System.Collections.Generic;
using Dralaren.GarmeNex.MSInterfaces;
using Dralaren.GarmeNex.Support;
using Dralaren.GarmeNex.MSProcessResultBase;



namespace Dralaren.GarmeNex.MSSearchProcess
{
    public class PESearchResult : Dralaren.GarmeNex.MSProcessResultBase.PEProcessResultBase
    {
        #region Constructor

        /// <summary>
        /// Initializes an instance of the <see cref="PESearchResult"/> class.
        /// The constructor sets up the module resources and the display
        /// column names.
        /// </summary>
        public PESearchResult()
        {
            // prepare local resource
            localString = new ModuleLocalString(Assembly.GetExecutingAssembly().GetModules()[0]);

            // setup up the summary table column name mapping
            summaryReportColumnCaptions = new Dictionary<string,string>();
            string nhdr = GlobalStrings.LString(GlobalStringId.IDS_COLUMN_RESULTNAME);
            summaryReportColumnCaptions.Add("Name(ID)", nhdr);
            summaryReportColumnCaptions.Add(PEProcessResultDataNames.Operand, "Operand");

            string dhdr = GlobalStrings.LString(GlobalStringId.IDS_COLUMN_DESCRIPTION);
            summaryReportColumnCaptions.Add(PEProcessResultDataNames.Description, dhdr);

            string rhdr = localString.LString(ResIds.IDS_COLUMN_RANGE, "Range");
            summaryReportColumnCaptions.Add(PEProcessSearchResultDataNames.SearchRange, rhdr);

            string bhdr = localString.LString(ResIds.IDS_COLUMN_BEST_HIT, "Best Hit");
            summaryReportColumnCaptions.Add(PEProcessSearchResultDataNames.HitSpectrumID, bhdr);

            string bddhdr = localString.LString(ResIds.IDS_COLUMN_BEST_HIT_DESCRIPTION, "Best Hit Description");
            summaryReportColumnCaptions.Add(PEProcessSearchResultDataNames.HitDescription, bddhdr);

            string bchdr = localString.LString(ResIds.IDS_COLUMN_BEST_HIT_CORRELATION, "Best Hit Correlation");
            summaryReportColumnCaptions.Add(PEProcessSearchResultDataNames.HitCorrelation, bchdr);

            string lnhdr = localString.LString(ResIds.IDS_COLUMN_LIBRARY_NAME, "Library Name");
            summaryReportColumnCaptions.Add(PEProcessSearchResultDataNames.LibraryName, lnhdr);
            
            string lphdr = localString.LString(ResIds.IDS_COLUMN_LIBRARY_PATH, "Library Path");
            summaryReportColumnCaptions.Add(PEProcessSearchResultDataNames.LibraryPath, lphdr);

            string ldhdr = localString.LString(ResIds.IDS_COLUMN_LIBRARY_DESCRIPTION, "Library Description");
            summaryReportColumnCaptions.Add(PEProcessSearchResultDataNames.LibraryDescription, ldhdr); 
            
            string lshdr = localString.LString(ResIds.IDS_COLUMN_LIBRARIES_SEARCHED, "Libraries Searched");
            summaryReportColumnCaptions.Add(PEProcessSearchResultDataNames.LibrariesSearched, lshdr); 
            
            string pcidhdr = SearchBestHitIDs.ProcessChainID;
            summaryReportColumnCaptions.Add(SearchBestHitIDs.ProcessChainID, pcidhdr);

            string pcrid = SearchBestHitIDs.ProcessChainRunID;
            summaryReportColumnCaptions.Add(SearchBestHitIDs.ProcessChainRunID, pcrid);

            string peol = SearchBestHitIDs.ExecutionOrder;
            summaryReportColumnCaptions.Add(SearchBestHitIDs.ExecutionOrder, peol);

            string esshdr1 = localString.LString(ResIds.IDS_COLUMN_EXECUTION_SUMMARY, "Execution Summary");
            string esshdr2 = localString.LString(ResIds.IDS_SEARCH_PROCESS_TAB_CAPTION);
            string esshdr = String.Format("{0} ({1})", esshdr1, esshdr2);
            summaryReportColumnCaptions.Add(SearchBestHitIDs.ExecutionSummary, esshdr);

            if (PEExecutionEnvironment.TouchExecution)
            {
                string sehdr = localString.LString(ResIds.IDS_ERR_TOUCH_COLUMNNAME, "Search Error");
                summaryReportColumnCaptions.Add(SearchBestHitIDs.SearchError, sehdr);
            }

            // setup up the summary table column tooltips mapping
            summaryReportColumnTooltips = new Dictionary<string, string>();
            string nttp = localString.LString(ResIds.IDS_TOOLTIP_RESULT_NAME, "Name");
            summaryReportColumnTooltips.Add("Name(ID)", nttp);
            string attp = "";
            summaryReportColumnTooltips.Add(PEProcessResultDataNames.Operand, attp);
            string dttp = localString.LString(ResIds.IDS_TOOLTIP_RESULT_DESCRIPTION, "Description");
            summaryReportColumnTooltips.Add(PEProcessResultDataNames.Description, dttp);
            string rttp = localString.LString(ResIds.IDS_TOOLTIP_RESULT_RANGE, "ranges over which the comparison is made");
            summaryReportColumnTooltips.Add(PEProcessSearchResultDataNames.SearchRange, rttp);
            string bttp = localString.LString(ResIds.IDS_TOOLTIP_RESULT_BEST_MATCH, "Best match");
            summaryReportColumnTooltips.Add(PEProcessSearchResultDataNames.HitSpectrumID, bttp);
            string bdttp = localString.LString(ResIds.IDS_TOOLTIP_RESULT_BEST_HIT_DESCRIPTION, "Description of the matched spectrum");
            summaryReportColumnTooltips.Add(PEProcessSearchResultDataNames.HitDescription, bdttp);
            string bcttp = localString.LString(ResIds.IDS_TOOLTIP_RESULT_BEST_HIT_CORRELATION, "Correlation of the matched spectrum");
            summaryReportColumnTooltips.Add(PEProcessSearchResultDataNames.HitCorrelation, bcttp);
            string lnttp = localString.LString(ResIds.IDS_TOOLTIP_RESULT_LIBRARY_NAME, "Library contaning the matched spectrum"); 
            summaryReportColumnTooltips.Add(PEProcessSearchResultDataNames.LibraryName, lnttp);
            string lpttp = localString.LString(ResIds.IDS_TOOLTIP_RESULT_LIBRARY_PATH, "library path containing the matched spectrum");
            summaryReportColumnTooltips.Add(PEProcessSearchResultDataNames.LibraryPath, lpttp);
            string ldttp = localString.LString(ResIds.IDS_TOOLTIP_RESULT_LIBRARY_DESCRIPTION, "Description of the library containing the matched spectrum");
            summaryReportColumnTooltips.Add(PEProcessSearchResultDataNames.LibraryDescription, ldttp);
            string lsttp = localString.LString(ResIds.IDS_TOOLTIP_RESULT_LIBRARIES_SEARCHED, "Libraries Searched");
            summaryReportColumnTooltips.Add(PEProcessSearchResultDataNames.LibrariesSearched, lsttp);
            string esttp = localString.LString(ResIds.IDS_TOOLTIP_EXECUTION_SUMMARY, "Indicates how the comparison was initiated");
            summaryReportColumnTooltips.Add(SearchBestHitIDs.ExecutionSummary, esttp);
        }
        #endregion Constructor

        #region PEProcessResultBase member implementations
        /// <summary>
        /// Loads this result's share of the plugin-wide results once: the SearchBestHits and
        /// SearchDetails rows whose GraphID equals graphID. If result is already set, it is reused
        /// untouched. Returns true only when at least one best-hit row is present. Any exception,
        /// such as a missing source table, is swallowed and yields false.
        /// </summary>
        public override bool Load(DataSet AllResults)
        {
            bool bSuccess = false;

            try
            {
                // Lazy load: a later call with a different AllResults has no effect once result
                // exists.
                if (result == null)
                {
                    // get the extract result dataset from the current plugin result dataset
                    result = new DataSet();

                    // get the subset of the current plug-in dataset for the active PlotSpectrumData control
                    DataTable srcBestHitResult = AllResults.Tables["SearchBestHits"];
                    DataTable srcHitListResult = AllResults.Tables["SearchDetails"];

                    // Clone copies the schema only (columns, constraints, keys), so rows are added
                    // one by one from the filtered selection.
                    DataTable dstBestHitResult = srcBestHitResult.Clone();
                    DataTable dstHitListResult = srcHitListResult.Clone();

                    // choose best hit table rows that match this result's graph ID
                    StringBuilder expression = new StringBuilder();
                    expression.Append(PEProcessSearchResultDataNames.GraphID);
                    expression.Append("= '");
                    // graphID is inserted into a quoted filter expression as it is, so an ID
                    // containing a single quote breaks the expression, and the exception is
                    // swallowed by the catch below.
                    expression.Append(graphID);
                    expression.Append("'");

                    DataRow[] bestHitRows = srcBestHitResult.Select(expression.ToString());

                    foreach (DataRow srcRow in bestHitRows)
                    {
                        DataRow dstRow = dstBestHitResult.NewRow();
                        // Copying ItemArray into a new row places an independent copy in the
                        // destination table. A DataRow cannot belong to two tables.
                        dstRow.ItemArray = srcRow.ItemArray;
                        dstBestHitResult.Rows.Add(dstRow);
                    }

                    // choose search result details table rows that match this result's graph ID
                    StringBuilder hitListExpression = new StringBuilder();
                    hitListExpression.Append(PEProcessSearchResultDataNames.GraphID);
                    hitListExpression.Append("= '");
                    hitListExpression.Append(graphID);
                    hitListExpression.Append("'");

                    DataRow[] hitListRows = srcHitListResult.Select(hitListExpression.ToString());
                    foreach (DataRow srcRow in hitListRows)
                    {
                        DataRow dstRow = dstHitListResult.NewRow();
                        dstRow.ItemArray = srcRow.ItemArray;
                        dstHitListResult.Rows.Add(dstRow);
                    }

                    // add the search tables to the result dataset
                    result.Tables.Add(dstBestHitResult);
                    result.Tables.Add(dstHitListResult);

                    // set the batch search results relation
                    DataRelationCollection relations = result.Relations;
                    // The relation is what GetChildRows("SearchHits") uses in the filter and
                    // delete methods. Without it those calls throw, because the relation name is
                    // unknown.
                    if (relations != null)
                    {
                        if (!relations.Contains("SearchHits"))
                        {
                            // SearchBestHits is the parent table and SearchDetails is the child table
                            relations.Add("SearchHits",   
                                dstBestHitResult.Columns[PEProcessSearchResultDataNames.SearchID],
                                dstHitListResult.Columns[PEProcessSearchResultDataNames.SearchID]);
                        }
                    }

                }
                // Runs whether the tables were just built or already loaded, so a second call
                // reports the current row count.
                if (result.Tables["SearchBestHits"].Rows.Count > 0)
                    bSuccess = true;
            }
            catch (Exception)
            {
            }

            return bSuccess;
        }

        /// <summary>
        /// Performs plugin specific save processing on workflow save command.
        /// </summary>
        /// <param name="host">Dataset Host</param>
        /// <param name="graphID">GraphID of the results to be saved</param>
        public override void Save(IMSHost host, string graphID)
        {
            // get results
            IMSProcess searchProcess = host.FindPlugin("59e77e3e-f9e9-11da-99d7-00142250015e") as IMSProcess;
            DataSet searchResult = searchProcess.Results;

            try
            {
                // filter existing results
                DataTable bestHitResults = searchResult.Tables["SearchBestHits"];
                DataTable hitListResults = searchResult.Tables["SearchDetails"];

                // remove search rows for which the search started from this result's graph ID
                ResetTable(graphID, hitListResults);
                ResetTable(graphID, bestHitResults);

                // add new Search analysis results
                bestHitResults.Merge(result.Tables["SearchBestHits"], false);
                hitListResults.Merge(result.Tables["SearchDetails"], false);
            }
            catch (Exception)
            {
                // The caller learns that this graph's results were not saved, or only in part.
                throw;
            }
        }

        /// <summary>
        /// return the number of results contained in this result
        /// </summary>
        public override int NumberOfResults
        {
            get
            {
                int cnt = 0;
                DataTable dt = result.Tables["SearchBestHits"];
                if (dt != null)
                {
                    cnt = dt.Rows.Count;
                }
                return cnt;
            }
        }

        /// <summary>
        /// return a new result containing only those results that match the selected data set IDs.
        /// </summary>
        /// <param name="newGraphID">The graph ID.</param>
        /// <param name="datasetID">The dataset ID.</param>
        /// <param name="filteredResult">The ProcessResult object.</param>
        /// <returns>true if the filtered ProcessResult object is valid; false if error.</returns>
        public override bool GetFilteredResult(string newGraphID, string datasetID, IMSProcessResult filteredResult)
        {
            bool bSuccess = false;

            StringBuilder selectstring = new StringBuilder();
            selectstring.Append(PEProcessSearchResultDataNames.Operand);
            selectstring.Append(" = '");
            selectstring.Append(datasetID);
            selectstring.Append("'");

            DataRow[] bestHitRows = base.Result.Tables["SearchBestHits"].Select(selectstring.ToString());
            int bestHitCount = bestHitRows.Length;
            if (bestHitCount > 0)
            {
                // get the data tables from the ProcessResult object
                DataTable dstBestHitView = filteredResult.Result.Tables["SearchBestHits"];
                DataTable dstHitListView = filteredResult.Result.Tables["SearchDetails"];

                // get the number of columns in each table
                int dstBestHitColumnCount = dstBestHitView.Columns.Count;

                // add matching table rows from the current results to each corresponding filtered table
                for (int k = 0; k < bestHitCount; k++)
                {
                    DataRow searchRow = bestHitRows[k];

                    // see if this row is already there
                    object[] searchKey = new object[2] { searchRow[PEProcessSearchResultDataNames.SearchID], newGraphID };
                    DataRow dstSearchRow = dstBestHitView.Rows.Find(searchKey);

                    // get some column indexes; copy row contents to new row for of each destination table
                    int searchIDColumnIndex = dstBestHitView.Columns.IndexOf(dstBestHitView.Columns[PEProcessSearchResultDataNames.SearchID]);
                    int graphIDColumnIndex = dstBestHitView.Columns.IndexOf(dstBestHitView.Columns[PEProcessSearchResultDataNames.GraphID]);
                    if (dstSearchRow == null)
                    {
                        dstSearchRow = dstBestHitView.NewRow();
                        for (int i = 0; i < dstBestHitColumnCount; i++)
                        {
                            if (i == graphIDColumnIndex)                            // assign different graph ID to dest. table
                                dstSearchRow[PEProcessSearchResultDataNames.GraphID] = newGraphID;
                            else
                                dstSearchRow[i] = searchRow[i];
                        }
                        dstBestHitView.Rows.Add(dstSearchRow);
                    }
                    else
                    {
                        for (int j = 0; j < dstBestHitColumnCount; j++)
                        {
                            // When the row already exists, its key column SearchID is not written
                            // again. Rewriting a key value would risk a constraint violation.
                            if (j != searchIDColumnIndex)                           // some column values must stay the same                 
                            {
                                if (j == graphIDColumnIndex)
                                    dstSearchRow[PEProcessSearchResultDataNames.GraphID] = newGraphID;
                                else
                                    dstSearchRow[j] = searchRow[j];
                            }
                        }
                    }
                    // create the search details rows in the filtered result's table
                    DataRow[] detailsRows = bestHitRows[k].GetChildRows("SearchHits");
                    int detailsRowCount = detailsRows.Length;
                    int dstDetailsColumnCount = dstHitListView.Columns.Count;
                    for (int k1 = 0; k1 < detailsRowCount; k1++)
                    {
                        DataRow detailsRow = detailsRows[k1];

                        // see if this row is already there
                        object[] detailsKey = new object[2] { detailsRow[PEProcessSearchResultDataNames.RowID], newGraphID };
                        DataRow dstDetailsRow = dstHitListView.Rows.Find(detailsKey);

                        // get some column indexes; copy row contents to new row for of each destination table
                        int dstSearchIDColumnIndex = dstHitListView.Columns.IndexOf(dstHitListView.Columns[PEProcessSearchResultDataNames.SearchID]);
                        int dstGraphIDColumnIndex = dstHitListView.Columns.IndexOf(dstHitListView.Columns[PEProcessSearchResultDataNames.GraphID]);
                        if (dstDetailsRow == null)
                        {
                            dstDetailsRow = dstHitListView.NewRow();
                            for (int i = 0; i < dstDetailsColumnCount; i++)
                            {
                                if (i == dstGraphIDColumnIndex)                            // assign different graph ID to dest. table
                                    dstDetailsRow[PEProcessSearchResultDataNames.GraphID] = newGraphID;
                                else
                                    dstDetailsRow[i] = detailsRow[i];
                            }
                            dstHitListView.Rows.Add(dstDetailsRow);
                        }
                        else
                        {
                            for (int j = 0; j < dstDetailsColumnCount; j++)
                            {
                                if (j != dstSearchIDColumnIndex)                           // some column values must stay the same                 
                                {
                                    if (j == dstGraphIDColumnIndex)
                                        dstDetailsRow[PEProcessSearchResultDataNames.GraphID] = newGraphID;
                                    else
                                        dstDetailsRow[j] = detailsRow[j];
                                }
                            }
                        }
                    }                    
                }


                // remove any rows added to the filtered table that are not in the current result
                int totalSearchRows = dstBestHitView.Rows.Count;
                // The loop walks backwards because deleting may drop rows from the collection.
                // Child rows are deleted before the parent so that the "SearchHits" relation is
                // not broken.
                for (int y = totalSearchRows - 1; y >= 0; y--)
                {
                    string resultsSearchID = dstBestHitView.Rows[y][PEProcessSearchResultDataNames.SearchID].ToString();

                    bool bFound = false;
                    // Matching uses the string form of SearchID, so the comparison is culture- and
                    // type-independent.
                    for (int k = 0; k < bestHitCount && !bFound; k++)
                    {
                        bFound = bestHitRows[k][PEProcessSearchResultDataNames.SearchID].ToString() == resultsSearchID;
                    }

                    if (!bFound)
                    {
                        DataRow[] childRows = dstBestHitView.Rows[y].GetChildRows("SearchHits");
                        int childRowCount = childRows.Length;
                        for (int t = childRowCount - 1; t >= 0; t--)
                            childRows[t].Delete();
                        dstBestHitView.Rows[y].Delete();
                    }
                }

                // Counts only rows not marked Deleted in the positional view, so true means at
                // least one kept row.
                bSuccess = dstBestHitView.Rows.Count > 0;
            }
            return bSuccess;
        }


        /// <summary>
        /// return a new result containing only those results that match the selected data set GUIDs.
        /// if there are no results for the input graphID in the selected then add new results
        /// for this graphID
        /// </summary>
        /// <param name="newGraphID">The graph ID.</param>
        /// <param name="datasetID">The dataset ID.</param>
        /// <param name="filteredResult">The ProcessResult object.</param>
        /// <returns>true if the filtered ProcessResult object is valid; false if error.</returns>
        public override bool GetFilteredResultFromAllGraphPlugin(string newGraphID, string datasetID, IMSProcessResult filteredResult)
        {
            bool bSuccess = false;

            StringBuilder selectstring = new StringBuilder();
            selectstring.Append(PEProcessSearchResultDataNames.Operand);
            selectstring.Append(" = '");
            selectstring.Append(datasetID);
            selectstring.Append("'");
            DataRow[] bestHitRows = base.Result.Tables["SearchBestHits"].Select(selectstring.ToString());
            int bestHitCount = bestHitRows.Length;
            if (bestHitCount > 0)
            {
                // get the data tables from the ProcessResult object
                DataTable dstBestHitView = filteredResult.Result.Tables["SearchBestHits"];
                DataTable dstHitListView = filteredResult.Result.Tables["SearchDetails"];

                // get the number of columns in the target search result table
                int dstBestHitColumnCount = dstBestHitView.Columns.Count;

                // add matching table rows from the current results to each corresponding filtered table
                for (int k = 0; k < bestHitCount; k++)
                {
                    DataRow searchRow = bestHitRows[k];
     
                    // get some column indexes
                    int searchIDColumnIndex = dstBestHitView.Columns.IndexOf(dstBestHitView.Columns[PEProcessSearchResultDataNames.SearchID]);
                    int graphIDColumnIndex = dstBestHitView.Columns.IndexOf(dstBestHitView.Columns[PEProcessSearchResultDataNames.GraphID]);

                    // See if this row is already in the target result table
                    StringBuilder searchIDSelect = new StringBuilder();
                    searchIDSelect.Append(PEProcessSearchResultDataNames.SearchID);
                    searchIDSelect.Append(" = '");
                    searchIDSelect.Append(searchRow[PEProcessSearchResultDataNames.SearchID].ToString());
                    searchIDSelect.Append("'");
                    // Existence is checked across all graphs in the target, not per newGraphID,
                    // unlike GetFilteredResult.
                    bool bDstResultRowExists = dstBestHitView.Select(searchIDSelect.ToString()).Length > 0;

                    // add new blank row to the best hit table
                    // copy row contents to new row for of each destination table
                    DataRow dstSearchRow = dstBestHitView.NewRow();
                    for (int i = 0; i < dstBestHitColumnCount; i++)
                    {
                        if (i == graphIDColumnIndex) // assign the current graph ID
                            dstSearchRow[PEProcessSearchResultDataNames.GraphID] = newGraphID; 
                        else if (!bDstResultRowExists || i != searchIDColumnIndex)  // copy source values that don't exist in dst
                            dstSearchRow[i] = searchRow[i];
                    }
                    dstBestHitView.Rows.Add(dstSearchRow);
    

                    // create the search details rows in the filtered result's table
                    DataRow[] hitListRows = bestHitRows[k].GetChildRows("SearchHits");
                    int hitListRowCount = hitListRows.Length;
                    int dstHitListColumnCount = dstHitListView.Columns.Count;
                    for (int k1 = 0; k1 < hitListRowCount; k1++)
                    {
                        DataRow hitListRow = hitListRows[k1];

                        // get some destination table column indexes
                        int dstSearchIDColumnIndex = dstHitListView.Columns.IndexOf(dstHitListView.Columns[PEProcessSearchResultDataNames.SearchID]);
                        int dstGraphIDColumnIndex = dstHitListView.Columns.IndexOf(dstHitListView.Columns[PEProcessSearchResultDataNames.GraphID]);
                        int dstrowIDColumnIndex = dstHitListView.Columns.IndexOf(dstHitListView.Columns[PEProcessSearchResultDataNames.RowID]);

                        // See if this details row is already in the target table
                        StringBuilder rowIDSelect = new StringBuilder();
                        rowIDSelect.Append(PEProcessSearchResultDataNames.RowID);
                        rowIDSelect.Append(" = '");
                        rowIDSelect.Append(hitListRow[PEProcessSearchResultDataNames.RowID].ToString());
                        rowIDSelect.Append("'");
                        bool bDstHitListRowExists = dstHitListView.Select(rowIDSelect.ToString()).Length > 0;

                        // add new blank row to the hit list table
                        // copy row contents to new row for of each destination table
                        DataRow dstHitListRow = dstHitListView.NewRow();
                        for (int i = 0; i < dstHitListColumnCount; i++)
                        {
                            if (i == dstGraphIDColumnIndex)                     // assign different graph ID to dest. table
                                dstHitListRow[PEProcessSearchResultDataNames.GraphID] = newGraphID;

                            // combine the hit list results across all graphs
                            else if (bDstResultRowExists && i == dstSearchIDColumnIndex)
                                dstHitListRow[PEProcessSearchResultDataNames.SearchID] = dstSearchRow[PEProcessSearchResultDataNames.SearchID];
                            else if (!bDstHitListRowExists || i != dstrowIDColumnIndex)  // copy source values that don't exist in dst
                                dstHitListRow[i] = hitListRow[i];
                        }
                        dstHitListView.Rows.Add(dstHitListRow);

                        // set the RowID string for this result if it's not already there
                        if (bDstHitListRowExists && k1 == 0)
                            dstSearchRow[PEProcessSearchResultDataNames.RowID] = dstHitListRow[PEProcessSearchResultDataNames.RowID].ToString();
                    }                    
                }
                bSuccess = dstBestHitView.Rows.Count > 0;
            }
            return bSuccess;
        }

        /// <summary>
        /// Delete a single search result from the best hit table
        /// </summary>
        /// <param name="graphID">The graph ID from which the results will be deleted</param>
        /// <param name="keyID">The result to be deleted</param>
        public override void DeleteResult(string graphID, string keyID)
        {
            object[] key = new object[2] { keyID, graphID };

            DataTable bestHitTab = base.Result.Tables["SearchBestHits"];
            DataRow bestHitRow = bestHitTab.Rows.Find(key);
            if (bestHitRow != null)
            {
                // Remove the child rows first
                DataRow[] childRows = bestHitRow.GetChildRows("SearchHits");
                int childRowCount = childRows.Length;
                // Children are deleted first, in reverse order, so the parent never loses its
                // dependants while still being current.
                for (int k = childRowCount - 1; k >= 0; k--)
                    childRows[k].Delete();

                // remove the search row
                bestHitRow.Delete();
            }
        }
 
        /// <summary>
        /// find and return the search key of the last result
        /// </summary>
        /// <returns>search key string</returns>
        public override string LastResultKey
        {
            get 
            {
                string newkey = "";

                // get the best hit results table from the current results 
                DataTable bestHitTab = base.Result.Tables["SearchBestHits"];
                if (bestHitTab.Rows.Count > 0)
                {
                    // return the last search ID
                    DataRow lastRow = bestHitTab.Rows[bestHitTab.Rows.Count - 1];

                    newkey = lastRow[PEProcessSearchResultDataNames.SearchID2].ToString();
                }
                return newkey;
            }
        }

        /// <summary>
        /// Deletes every best-hit row for operandID together with its detail rows. Select never
        /// returns null, so the null checks only guard against nothing.
        /// </summary>
        public override void DeleteResults(string operandID)
        {
            DataTable bestHitTab = base.Result.Tables["SearchBestHits"];

            StringBuilder selectstring = new StringBuilder();
            selectstring.Append(PEProcessSearchResultDataNames.Operand);
            selectstring.Append("= '");
            selectstring.Append(operandID);
            selectstring.Append("'");
            DataRow[] bestHitRows = bestHitTab.Select(selectstring.ToString());
            if (bestHitRows != null)
            {
                int rowCount = bestHitRows.Length;
                for (int k = rowCount - 1; k >= 0; k--)
                {
                    DataRow[] hitListRows = bestHitRows[k].GetChildRows("SearchHits");
                    if (hitListRows != null)
                    {
                        int hitListRowCount = hitListRows.Length;
                        for (int t = hitListRowCount - 1; t >= 0; t--)
                            hitListRows[t].Delete();
                    }
                    bestHitRows[k].Delete();
                }
            }
        }

        /// <summary>
        /// Delete a single search result from the best hit table
        /// </summary>
        /// <param name="graphID">The graph ID from which the results will be deleted</param>
        /// <param name="keyID">The result to be deleted</param>
        /// <param name="operandID">The result to be deleted</param>
        public override void DeleteResult(string graphID, string keyID, string operandID)
        {
            DataTable bestHitTab = base.Result.Tables["SearchBestHits"];
            for (int k = 0; k < bestHitTab.Rows.Count; k++)
            {
                DataRow bestHitRow = bestHitTab.Rows[k];
                if (String.Compare((string)bestHitRow[PEProcessSearchResultDataNames.GraphID], graphID, true) == 0 &&
                    String.Compare((string)bestHitRow[PEProcessSearchResultDataNames.SearchID2], keyID, true) == 0 &&
                    String.Compare((string)bestHitRow[PEProcessSearchResultDataNames.Operand], operandID, true) == 0 )
                {
                    // Remove the child rows first
                    DataRow[] childRows = bestHitRow.GetChildRows("SearchHits");
                    int childRowCount = childRows.Length;
                    for (int t = childRowCount - 1; t >= 0; t--)
                        childRows[t].Delete();

                    // remove the search row
                    bestHitRow.Delete();
                    // The break is needed: Delete may remove an Added row from Rows, which would
                    // shift the index under the loop.
                    break;
                }
            }
        }

        /// <summary>
        /// the summary result table built from the best hit table.
        /// </summary>
        public override DataTable SummaryResult
        {
            get 
            {
                List<string> operandIDs = GetOperandIDs();

                if (operandIDs.Count > 1)
                    return MakeSummaryResultsTable(operandIDs);
                else
                    return MakeSummaryResultTable();
            }
        }

        /// <summary>
        /// Modify the best hit result table.
        /// </summary>
        public override void ModifyResults(string datasetID, IDSet2C1IModificationState status, object contextData)
        {
            List<string> operands = GetOperandIDs();
            if (operands.Contains(datasetID))
            {
                switch(status)
                {
                    case IDSet2C1IModificationState.MODIFY_STATUS_NAME_CHANGED:
                        DatasetRenamed(datasetID, (string)contextData);
                        break;

                    case IDSet2C1IModificationState.MODIFY_STATUS_SUBSET_DATA_CHANGED:
                        DatasetChanged(datasetID, contextData);
                        break;
                }
            }
        }

        /// <summary>
        /// Modify the existing search result table by changing the dataset ID wherever there is a match with InputOperand column.
        /// </summary>
        /// <param name="datasetID">The old matching input operand.</param>
        /// <param name="datasetIDReplacement">The new input operand.</param>
        /// <param name="status">The IDSet2 modification status.</param>
        public override void ModifyResults(string datasetID, string datasetIDReplacement, IDSet2C1IModificationState status)
        {
            DataTable srcBestHitResult = base.Result.Tables["SearchBestHits"];
            for (int i = 0; i < srcBestHitResult.Rows.Count; i++)
            {
                DataRow row = srcBestHitResult.Rows[i];
                if (row[PEProcessSearchResultDataNames.Operand].ToString() == datasetID)
                    row[PEProcessSearchResultDataNames.Operand] = datasetIDReplacement;
            }
        }
        #endregion

        #region PESearchResult member implementations
        
        /// <summary>
        /// get a list of all the variable names that could be used in an
        /// expression
        /// </summary>
        /// <returns>list of variable names</returns>
        public override List<string> VariableNames
        {
            get
            {
                //--	plan
                // 1 -   get the Search Performed table from the results
                // 2 -   get all unique Operand strings
                // 3 -   get all the unique operands
                // 4 -   using the list above for looping, add each set of significant ID strings that match each Operand
                string sourceTblName = "SearchBestHits";
                string operandColumnName = PEProcessSearchResultDataNames.Operand;
                List<string> operandIDs = GetOperandIDs(sourceTblName, operandColumnName);
                return GetVariableNames(sourceTblName, operandColumnName, operandIDs);
            }
        }

        /// <summary>
        /// Update the search performed result.  
        /// </summary>
        /// <remarks>
        /// This is used for example when the user changes the best hit selection
        /// from within the Plot and Analysis control. 
        /// 
        /// The passed search ID and operand ID must match the last search in the
        /// workflow
        /// </remarks>
        /// <param name="searchID">The search ID</param>
        /// <param name="operandID">The operand ID</param>
        /// <param name="detailsRow">The details row, offering the user a different best match</param>
        public override void ModifyBestHitResult(string searchID, string operandID, DataRow detailsRow)
        {
            string expression = String.Format(
                    "{0} = '{1}' AND {2} = '{3}'",
                    PEProcessSearchResultDataNames.SearchID, 
                    searchID,
                    PEProcessSearchResultDataNames.Operand,
                    operandID);

            DataTable searchResult = this.result.Tables["SearchBestHits"];
            DataRow[] operandRows = searchResult.Select(expression);

            if (operandRows.Length > 0)
            {
                DataRow row = operandRows[0];
                row[PEProcessSearchResultDataNames.RowID] = detailsRow[PEProcessSearchResultDataNames.RowID];
                row[PEProcessSearchResultDataNames.HitCorrelation]  = detailsRow[PEProcessSearchResultDataNames.HitCorrelation];
                row[PEProcessSearchResultDataNames.HitDescription]  = detailsRow[PEProcessSearchResultDataNames.HitDescription];
                row[PEProcessSearchResultDataNames.HitSpectrumID]   = detailsRow[PEProcessSearchResultDataNames.HitSpectrumID];
                row[PEProcessSearchResultDataNames.ReferenceID]     = detailsRow[PEProcessSearchResultDataNames.ReferenceID];
                row[PEProcessSearchResultDataNames.LibraryDescription] = detailsRow[PEProcessSearchResultDataNames.LibraryDescription];
                row[PEProcessSearchResultDataNames.LibraryName]     = detailsRow[PEProcessSearchResultDataNames.LibraryName];
                row[PEProcessSearchResultDataNames.LibraryPath]     = detailsRow[PEProcessSearchResultDataNames.LibraryPath];
                row[PEProcessSearchResultDataNames.LibraryType]     = detailsRow[PEProcessSearchResultDataNames.LibraryType];
                row[PEProcessSearchResultDataNames.LibraryDescription] = detailsRow[PEProcessSearchResultDataNames.LibraryDescription];
                row[PEProcessSearchResultDataNames.LibraryID]       = detailsRow[PEProcessSearchResultDataNames.LibraryID];
            }
        }
        
        /// <summary>
        /// get the column names and their mapping to their respective display name
        /// </summary>
        /// <param name="culture">The language culture format code, "e.g. "en-US"</param>
        /// <returns>a dictionary containing the column name (key) and the display name</returns>
        public override Dictionary<string, string> GetColumnDisplayName(string culture)
        {
            Dictionary<string, string> colDisplayName = new Dictionary<string, string>();
            ModuleLocalString localString = new ModuleLocalString(Assembly.GetExecutingAssembly().GetModules()[0], culture);

            colDisplayName.Add("Name(ID)", GlobalStrings.LString(GlobalStringId.IDS_COLUMN_RESULTNAME));
            colDisplayName.Add(PEProcessResultDataNames.Description, GlobalStrings.LString(GlobalStringId.IDS_COLUMN_DESCRIPTION));
            colDisplayName.Add(PEProcessSearchResultDataNames.LibraryName, localString.LString(ResIds.IDS_COLUMN_LIBRARY_NAME));
            colDisplayName.Add(PEProcessSearchResultDataNames.LibraryPath, localString.LString(ResIds.IDS_COLUMN_LIBRARY_PATH));
            colDisplayName.Add(PEProcessSearchResultDataNames.LibraryDescription, localString.LString(ResIds.IDS_COLUMN_LIBRARY_DESCRIPTION));
            colDisplayName.Add(PEProcessSearchResultDataNames.HitSpectrumID, localString.LString(ResIds.IDS_COLUMN_HIT_SPECTRUM_ID));
            colDisplayName.Add(PEProcessSearchResultDataNames.HitDescription, localString.LString(ResIds.IDS_COLUMN_HIT_DESCRIPTION));
            colDisplayName.Add(PEProcessSearchResultDataNames.HitCorrelation, localString.LString(ResIds.IDS_COLUMN_HIT_CORRELATION));
            colDisplayName.Add("SetBestHitCaption", localString.LString(ResIds.IDS_SEARCH_SET_AS_RESULT_TOUCH));

            return colDisplayName;
        }

        /// <summary>
        /// get a sequential list of all the variable names that could be used in an
        /// expression used in a calculation plugin that follows the search 
        /// process plugin in the process chain
        /// </summary>
        /// <returns>
        /// sequential list of variable names corresponding to the order the in which
        /// operands will be used in a downstream calculation plugin that takes the
        /// chain search result as an operand</returns>
        public override List<string> ChainVariableNames
        {
            get
            {

                List<string> variableNames = new List<string>();
                try
                {
                    variableNames.Add("Search Score");             
                }
                catch (Exception)
                {
                }

                return variableNames;
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// remove all rows of the table that belong to the passed graph ID
        /// </summary>
        /// <param name="graphID">The graph ID whose rows are removed</param>
        /// <param name="table">The table to reset</param>
        private void ResetTable(string graphID, DataTable table)
        {
            StringBuilder selectstring = new StringBuilder();
            selectstring.Append(PEProcessSearchResultDataNames.GraphID);
            selectstring.Append("= '");
            selectstring.Append(graphID);
            selectstring.Append("'");
            DataRow[] graphRows = table.Select(selectstring.ToString());
            if (graphRows != null)
            {
                int rowCount = graphRows.Length;
                for (int k = rowCount - 1; k >= 0; k--)
                    graphRows[k].Delete();
            }
        }

        /// <summary>
        /// build a collection of operand for which there are analysis
        /// </summary>
        /// <returns>list of operand IDs</returns>
        private List<string> GetOperandIDs()
        {
            List<string> operands = new List<string>();
            
            // get the best hit search results table from the current results 
            DataTable bestHitTab = result.Tables["SearchBestHits"];

            foreach (DataRow row in bestHitTab.Rows)
            {
                string strOp = row[PEProcessSearchResultDataNames.Operand].ToString();
                if (strOp.Length > 0 && !operands.Contains(strOp))
                    operands.Add(strOp);
            }
            return operands;
        }

        private void DatasetRenamed(string datasetID, string newName)
        {
            // get the best hit search results table from the current results 
            DataTable bestHitTab = result.Tables["SearchBestHits"];

            StringBuilder selectstring = new StringBuilder();
            selectstring.Append(PEProcessSearchResultDataNames.Operand);
            selectstring.Append("= '");
            selectstring.Append(datasetID);
            selectstring.Append("'");
            DataRow[] bestHitRows = bestHitTab.Select(selectstring.ToString());
            foreach (DataRow row in bestHitRows)
            {
                row["Name(ID)"] = newName;
            }
        }

        /// <summary>
        /// contextData must be an IDSet2C1I. Anything else is ignored silently.
        /// </summary>
        private void DatasetChanged(string datasetID, object contextData)
        {
            PEDATASERVERLib.IDSet2C1I ids = contextData as PEDATASERVERLib.IDSet2C1I;

            // if context data is not IDSet2C1I object then return
            if (ids == null)
                return;

            // take the description of the updated IDSet2C1I
            String strHeader = IDSet2C1Iex.GetDescription(ids);

            // get the best hit search results table from the current results 
            DataTable bestHitTab = result.Tables["SearchBestHits"];

            StringBuilder selectstring = new StringBuilder();
            selectstring.Append(PEProcessSearchResultDataNames.Operand);
            selectstring.Append("= '");
            selectstring.Append(datasetID);
            selectstring.Append("'");
            DataRow[] bestHitRows = bestHitTab.Select(selectstring.ToString());
            foreach (DataRow row in bestHitRows)
            {
                row[PEProcessSearchResultDataNames.Description] = strHeader;
            }            
        }

        /// <summary>
        /// make a list of all available variables in the result table
        /// </summary>
        /// <param name="resultTableName">the name of the result table</param>
        /// <param name="operandGuidColumnID">the name of the operand guid column</param>
        /// <param name="operandIDs">the list of operand guids</param>
        /// <returns>list of all available variables in the results table</returns>
        private List<string> GetVariableNames(string resultTableName, string operandGuidColumnID, List<string> operandIDs)
        {
            //--	plan
            // 1 -   get the Search Results table from the results
            // 2 -   get all unique Operand strings
            // 3 -   using the list above for looping, add each set of significant ID strings that match each Operand

            // this question is asked during formula construction, but performed
            // in an other contexts.
            List<string> variableNames = new List<string>();
            for (int i = 0, last = operandIDs.Count; i < last; i++)
            {
                List<string> operandVariableNames = GetOperandVariableNames(resultTableName, operandGuidColumnID, operandIDs[i]);
                foreach (string variablename in operandVariableNames)
                {
                    if (!variableNames.Contains(variablename))
                        variableNames.Add(variablename);
                }
            }
            return variableNames;
        }

        /// <summary>
        /// One indexed HitCorrelation name per search row of the operand. The flags are read but
        /// not used here.
        /// </summary>
        private List<string> GetOperandVariableNames(string resultTableName, string operandGuidColumnID, string operandID)
        {
            //--	plan
            // 1 -   get the Search Results table from the results
            // 2 -   for each search row found that matches the passed operand string
            // 3 -       create an indexed hit correlation variable name
            // 4 -           store the variable name in the return list of variable names

            List<string> variableNames = new List<string>();

            // get the data for the individual operand matching this source and operand and datasetType index
            DataTable sourceResult = result.Tables[resultTableName];
            StringBuilder selectstring = new StringBuilder();
            selectstring.Append(PEProcessSearchResultDataNames.Operand);
            selectstring.Append(" = '");
            selectstring.Append(operandID);
            selectstring.Append("'");
            DataRow[] operandRows = sourceResult.Select(selectstring.ToString());
            int operandCount = operandRows.Length;

            for (int i = 0; i < operandCount; i++)
            {
                // get the search flags
                SearchFlags flags = (SearchFlags)operandRows[i][PEProcessSearchResultDataNames.Flags];

                // best hit is relative correlation between 0 and 1
                string variableName = GetIndexedColumnID(PEProcessSearchResultDataNames.HitCorrelation, i);
                variableNames.Add(variableName);
            }
            return variableNames;
        }

        /// <summary>
        /// Makes a summary result table of operands for which a search result was found
        /// </summary>
        /// <returns>Table Of Operand rows, one for each operand for which there are results</returns>
        private DataTable MakeSummaryResultTable()
        {
            DataTable summaryTab = new DataTable("SummaryResults");

            // get the best hit search results table from the current results 
            DataTable bestHitTab = result.Tables["SearchBestHits"];

            int operandCount = bestHitTab.Rows.Count;

            // set up column names by adding row indices for non-first rows
            int normalSearchCount = 0;
            int fomSearchCount = 0;
            SearchFlags flags;

            for (int i = 0; i < operandCount; i++)
            {
                // get the search flags
                flags = (SearchFlags)bestHitTab.Rows[i][PEProcessSearchResultDataNames.Flags];

                if (flags != SearchFlags.FOM)
                {
                    // column names include component boundary rows and operand rows
                    MakeColumns(summaryTab, normalSearchCount, flags);
                    normalSearchCount++;
                }
                else
                {
                    // column names include component boundary rows
                    MakeColumns(summaryTab, fomSearchCount, flags);
                    fomSearchCount++;
                }
            }


            // create a row with the named ID String columns, and fill with column values for names and values
            DataRow dstrow = summaryTab.NewRow();

            // populate each of the correct columns with data, counting the searches of each kind as above
            normalSearchCount = fomSearchCount = 0;
            for (int i = 0; i < operandCount; i++)
            {
                DataRow searchRow = bestHitTab.Rows[i];
                PopulateRow(searchRow, (SearchFlags)searchRow[PEProcessSearchResultDataNames.Flags] != SearchFlags.FOM ? normalSearchCount++ : fomSearchCount++, dstrow);
            }
            summaryTab.Rows.Add(dstrow);
            return summaryTab;
        }

        /// <summary>
        /// Makes a summary result table of operands for which a search result was found
        /// </summary>
        /// <returns>Table Of Operand rows, one for each operand for which there are results</returns>
        private DataTable MakeSummaryResultTable(string operandID)
        {
            DataTable summaryTab = new DataTable("SummaryResults");

            // get the best hit search results table from the current results 
            DataTable bestHitTab = result.Tables["SearchBestHits"];

            // get the searches for this operand
            StringBuilder expression = new StringBuilder();
            expression.Append(PEProcessSearchResultDataNames.Operand);
            expression.Append(" = '");
            expression.Append(operandID);
            expression.Append("'");
            DataRow[] operandSearchRows = bestHitTab.Select(expression.ToString());
            int operandCount = operandSearchRows.Length;

            // set up column names by adding row indices for non-first rows
            int normalSearchCount = 0;
            int fomSearchCount = 0;
            SearchFlags flags;

            for (int i = 0; i < operandCount; i++)
            {
                // get the search flags
                flags = (SearchFlags)operandSearchRows[i][PEProcessSearchResultDataNames.Flags];

                if (flags != SearchFlags.FOM)
                {
                    // column names include component boundary rows and operand rows
                    MakeColumns(summaryTab, normalSearchCount, flags);
                    normalSearchCount++;
                }
                else
                {
                    // column names include component boundary rows
                    MakeColumns(summaryTab, fomSearchCount, flags);
                    fomSearchCount++;
                }
            }

            summaryTab.PrimaryKey = new DataColumn[] { summaryTab.Columns[PEProcessSearchResultDataNames.Operand] };

            // With no matching searches the table keeps its columns but gets no row.
            if (operandCount > 0)
            {
                // create a row with the named ID String columns, and fill with column values for names and values
                DataRow dstrow = summaryTab.NewRow();

                // populate each of the correct columns with data, counting the searches of each kind as above
                normalSearchCount = fomSearchCount = 0;
                for (int i = 0; i < operandCount; i++)
                {
                    DataRow searchRow = operandSearchRows[i];
                    PopulateRow(searchRow, (SearchFlags)searchRow[PEProcessSearchResultDataNames.Flags] != SearchFlags.FOM ? normalSearchCount++ : fomSearchCount++, dstrow);
                }
                summaryTab.Rows.Add(dstrow);
            }
            return summaryTab;
        }

        /// <summary>
        /// Creates a summary result table of all operands for which results were found
        /// </summary>
        /// <param name="operandIDs">A list of the operand IDs</param>
        /// <returns>A DataTable with columns corresponding to each operand ID for which an analysis was performed</returns>
        private DataTable MakeSummaryResultsTable(List<string> operandIDs)
        {
            // get the number of operand IDs for which an analysis was performed
            int operandCount = operandIDs.Count;

            // create a summary table corresponding to each operand ID
            DataTable[] operandSummaryTables = new DataTable[operandCount];

            // examine each summary table and figure out which has the greatest number of columns
            int highestColumnCount = 0;
            int highestColumnCountIndex = 0;

            for (int i = 0; i < operandCount; i++)
            {
                // get the individual operand summary result table and store it in the array
                operandSummaryTables[i] = MakeSummaryResultTable(operandIDs[i]);

                if (operandSummaryTables[i].Columns.Count > highestColumnCount)
                {
                    highestColumnCount = operandSummaryTables[i].Columns.Count;
                    highestColumnCountIndex = i;
                }
            }

            // create a summary table based on the longest operand summary table
            DataTable newSummaryTable = operandSummaryTables[highestColumnCountIndex].Clone();
            newSummaryTable.TableName = "SummaryResults";

            for (int i = 0; i < operandCount; i++)
            {
                // Merging on the Operand primary key keeps one row per operand. Operand IDs are
                // distinct, so no row is overwritten.
                newSummaryTable.Merge(operandSummaryTables[i], false, MissingSchemaAction.Add);
            }
            return newSummaryTable;
        }


        /// <summary>
        /// Adds the set of summary columns for one search at index "row". The Operand and Name(ID)
        /// columns are shared by all searches, so they are created only once per table. Every other
        /// column is indexed through GetIndexedColumnID, so each further search adds its own
        /// suffixed copy.
        /// </summary>
        private void MakeColumns(DataTable table, int row, SearchFlags flags)
        {
            string idcolumn;

            // add the smaller operand and batch columns once for the search op
            if (!table.Columns.Contains(PEProcessSearchResultDataNames.Operand))
            {
                // add operand column, which is used by UI controls to
                // display the operand names, but not designed to be displayed itself.
                string hdr = summaryReportColumnCaptions[PEProcessSearchResultDataNames.Operand];
                // The Operand column is the primary key in MakeSummaryResultTable(operandID), and
                // it is what Merge uses to match rows across operands.
                MakeColumn(table, hdr, row, typeof(string), false, SearchColumnWidths.OperandGuid, summaryReportColumnTooltips[PEProcessSearchResultDataNames.Operand], true, false);

                // add the name(d) column
                string nhdr = summaryReportColumnCaptions["Name(ID)"];
                MakeColumn(table, nhdr, row, typeof(string), true, SearchColumnWidths.NameID, summaryReportColumnTooltips["Name(ID)"], false, false);
            }

            // add a description column
            string dhdr = summaryReportColumnCaptions[PEProcessSearchResultDataNames.Description];
            MakeColumn(table, dhdr, row, typeof(string), true, SearchColumnWidths.Description, summaryReportColumnTooltips[PEProcessSearchResultDataNames.Description], false, false);

            idcolumn = GetIndexedColumnID(PEProcessSearchResultDataNames.SearchRange, row, flags);
            MakeColumn(table, idcolumn, row, typeof(string), false, SearchColumnWidths.SearchRange, summaryReportColumnTooltips[PEProcessSearchResultDataNames.SearchRange], false, false);

            idcolumn = GetIndexedColumnID(PEProcessSearchResultDataNames.HitCorrelation, row, flags);
            MakeColumn(table, idcolumn, row, typeof(string), true, SearchColumnWidths.HitCorrelation, summaryReportColumnTooltips[PEProcessSearchResultDataNames.HitCorrelation], false, true);

            idcolumn = GetIndexedColumnID(PEProcessSearchResultDataNames.HitSpectrumID, row, flags);
            MakeColumn(table, idcolumn, row, typeof(string), true, SearchColumnWidths.HitSpectrumID, summaryReportColumnTooltips[PEProcessSearchResultDataNames.HitSpectrumID], false, false);

            idcolumn = GetIndexedColumnID(PEProcessSearchResultDataNames.HitDescription, row, flags);
            MakeColumn(table, idcolumn, row, typeof(string), true, SearchColumnWidths.HitDescription, summaryReportColumnTooltips[PEProcessSearchResultDataNames.HitDescription], false, false);

            idcolumn = GetIndexedColumnID(PEProcessSearchResultDataNames.LibraryName, row, flags);
            MakeColumn(table, idcolumn, row, typeof(string), false, SearchColumnWidths.LibraryName, summaryReportColumnTooltips[PEProcessSearchResultDataNames.LibraryName], false, false);

            idcolumn = GetIndexedColumnID(PEProcessSearchResultDataNames.LibraryPath, row, flags);
            MakeColumn(table, idcolumn, row, typeof(string), false, SearchColumnWidths.LibraryPath, summaryReportColumnTooltips[PEProcessSearchResultDataNames.LibraryPath], false, false);

            idcolumn = GetIndexedColumnID(PEProcessSearchResultDataNames.LibraryDescription, row, flags);
            MakeColumn(table, idcolumn, row, typeof(string), false, SearchColumnWidths.LibraryDescription, summaryReportColumnTooltips[PEProcessSearchResultDataNames.LibraryDescription], false, false);

            idcolumn = GetIndexedColumnID(PEProcessSearchResultDataNames.LibrariesSearched, row, flags);
            MakeColumn(table, idcolumn, row, typeof(string), false, SearchColumnWidths.LibrariesSearched, summaryReportColumnTooltips[PEProcessSearchResultDataNames.LibrariesSearched], false, false);

            // The process chain columns have no entry in the tooltip dictionary, so an empty
            // tooltip is passed here. Reading summaryReportColumnTooltips with those keys would
            // throw KeyNotFoundException.
            idcolumn = GetIndexedColumnID(SearchBestHitIDs.ProcessChainID, row);
            MakeColumn(table, idcolumn, row, typeof(string), false, SearchColumnWidths.ProcessChainID, "", true, false);

            idcolumn = GetIndexedColumnID(SearchBestHitIDs.ProcessChainRunID, row);
            MakeColumn(table, idcolumn, row, typeof(string), false, SearchColumnWidths.ProcessChainRunID, "", true, false);

            idcolumn = GetIndexedColumnID(SearchBestHitIDs.ExecutionOrder, row);
            MakeColumn(table, idcolumn, row, typeof(string), false, SearchColumnWidths.ExecutionOrder, "", true, false);

            idcolumn = GetIndexedColumnID(SearchBestHitIDs.ExecutionSummary, row);
            // The tooltip is looked up with SearchSourceIDs.ExecutionSummary, while the
            // constructor stored it under SearchBestHitIDs.ExecutionSummary. Both keys have to
            // name the same string for this lookup to succeed.
            MakeColumn(table, idcolumn, row, typeof(string), false, SearchColumnWidths.ExecutionSummary, summaryReportColumnTooltips[SearchSourceIDs.ExecutionSummary], false, false);

            // StepVisibilityFlag is the only column typed Int16, so the value copied into it in
            // PopulateRow must convert to a short.
            idcolumn = GetIndexedColumnID(SearchBestHitIDs.StepVisibilityFlag, row);
            MakeColumn(table, idcolumn, row, typeof(Int16), false, SearchColumnWidths.StepVisibilityFlag, "", true, false);

            // The SearchError column exists only under touch execution. The caption for it is
            // added in the constructor under the same condition, so the two checks must stay in
            // step.
            if (PEExecutionEnvironment.TouchExecution)
            {
                idcolumn = GetIndexedColumnID(SearchBestHitIDs.SearchError, row);
                MakeColumn(table, idcolumn, typeof(string), true, SearchColumnWidths.SearchError, "", false, false, true);
            }
        }

        /// <summary>
        /// Copies one best-hit row into the single summary row at the columns that MakeColumns
        /// created for rowIndex. The flags are read from the source row, so the column names match
        /// only if MakeColumns was called with the same index and flags.
        /// </summary>
        private void PopulateRow(DataRow rowSource, int rowIndex, DataRow rowDest)
        {
            string idcolumn;

            // get the search flags
            SearchFlags flags = (SearchFlags)rowSource[PEProcessSearchResultDataNames.Flags];

            // The shared columns are addressed by their caption, not by an indexed ID. So when
            // several searches are written to one summary row, each later search overwrites
            // Operand, Name(ID) and Description, and the last search wins.
            idcolumn = summaryReportColumnCaptions[PEProcessSearchResultDataNames.Operand];
            rowDest[idcolumn] = rowSource[PEProcessSearchResultDataNames.Operand];

            idcolumn = summaryReportColumnCaptions["Name(ID)"];
            rowDest[idcolumn] = rowSource["Name(ID)"];

            idcolumn = summaryReportColumnCaptions[PEProcessSearchResultDataNames.Description];
            rowDest[idcolumn] = rowSource[PEProcessSearchResultDataNames.Description];

            idcolumn = GetIndexedColumnID(PEProcessSearchResultDataNames.SearchRange, rowIndex, flags);
            rowDest[idcolumn] = rowSource[PEProcessSearchResultDataNames.SearchRange];

            idcolumn = GetIndexedColumnID(PEProcessSearchResultDataNames.HitSpectrumID, rowIndex, flags);
            rowDest[idcolumn] = rowSource[PEProcessSearchResultDataNames.HitSpectrumID];

            idcolumn = GetIndexedColumnID(PEProcessSearchResultDataNames.HitDescription, rowIndex, flags);
            rowDest[idcolumn] = rowSource[PEProcessSearchResultDataNames.HitDescription];

            idcolumn = GetIndexedColumnID(PEProcessSearchResultDataNames.HitCorrelation, rowIndex, flags);
            rowDest[idcolumn] = rowSource[PEProcessSearchResultDataNames.HitCorrelation];

            idcolumn = GetIndexedColumnID(PEProcessSearchResultDataNames.LibraryName, rowIndex, flags);
            rowDest[idcolumn] = rowSource[PEProcessSearchResultDataNames.LibraryName];

            idcolumn = GetIndexedColumnID(PEProcessSearchResultDataNames.LibraryPath, rowIndex, flags);
            rowDest[idcolumn] = rowSource[PEProcessSearchResultDataNames.LibraryPath];

            idcolumn = GetIndexedColumnID(PEProcessSearchResultDataNames.LibraryDescription, rowIndex, flags);
            rowDest[idcolumn] = rowSource[PEProcessSearchResultDataNames.LibraryDescription];

            idcolumn = GetIndexedColumnID(PEProcessSearchResultDataNames.LibrariesSearched, rowIndex, flags);
            rowDest[idcolumn] = rowSource[PEProcessSearchResultDataNames.LibrariesSearched];

            // The target column name comes from SearchBestHitIDs, but the source value is read
            // with the SearchSourceIDs names. The two sets of identifiers must name the same
            // source columns.
            idcolumn = GetIndexedColumnID(SearchBestHitIDs.ProcessChainID, rowIndex);
            rowDest[idcolumn] = rowSource[SearchSourceIDs.ProcessChainID];

            idcolumn = GetIndexedColumnID(SearchBestHitIDs.ProcessChainRunID, rowIndex);
            rowDest[idcolumn] = rowSource[SearchSourceIDs.ProcessChainRunID];

            idcolumn = GetIndexedColumnID(SearchBestHitIDs.ExecutionOrder, rowIndex);
            rowDest[idcolumn] = rowSource[SearchSourceIDs.ExecutionOrder];

            idcolumn = GetIndexedColumnID(SearchBestHitIDs.ExecutionSummary, rowIndex);
            rowDest[idcolumn] = rowSource[SearchSourceIDs.ExecutionSummary];

            idcolumn = GetIndexedColumnID(SearchBestHitIDs.StepVisibilityFlag, rowIndex);
            // The flag is copied only when both columns exist, so best-hit tables without a
            // StepVisibilityFlag column still produce a summary.
            if (rowDest.Table.Columns.Contains(idcolumn) &&
                rowSource.Table.Columns.Contains(SearchBestHitIDs.StepVisibilityFlag))
            {
                rowDest[idcolumn] = rowSource[SearchBestHitIDs.StepVisibilityFlag];
            }

            if (PEExecutionEnvironment.TouchExecution)
            {
                idcolumn = GetIndexedColumnID(SearchBestHitIDs.SearchError, rowIndex);
                // The same guard applies here: the SearchError column exists only in touch mode,
                // and the source table may not carry it.
                if (rowDest.Table.Columns.Contains(idcolumn) &&
                    rowSource.Table.Columns.Contains(SearchBestHitIDs.SearchError))
                {
                    rowDest[idcolumn] = rowSource[SearchBestHitIDs.SearchError];
                }
            }
        }

        /// <summary>
        /// Builds a summary column name from the localized caption for columnID, adding
        /// "_&lt;row&gt;" for every row after the first and a " (Components Search)" suffix for FOM
        /// searches. Example: row 2 with FOM gives "&lt;caption&gt;_2 (Components Search)", and row
        /// 0 with NORMAL gives the bare caption. MakeColumns and PopulateRow must call it with the
        /// same row and flags, or the row write will look up a column that was never created.
        /// </summary>
        protected string GetIndexedColumnID(string columnID, int row, SearchFlags flags)
        {
            StringBuilder sb = new StringBuilder();

            // get the base column ID string
            sb.Append(summaryReportColumnCaptions[columnID]);

            // add the row index to the columns for rows beyond the first 
            if (row > 0)
            {
                // add an index and an FOM flag
                sb.Append('_');
                sb.Append(row.ToString());
            }

            // The FOM suffix is added even for row 0, so a NORMAL search and an FOM search with
            // the same index land in different columns. This is what lets the normal and FOM
            // counters in MakeSummaryResultTable both start at zero without colliding.
            if (flags == SearchFlags.FOM)
                sb.Append(" (Components Search)");

            return sb.ToString();
        }

        #region Chain Summary methods
        public override DataTable ChainSummaryResult(string runID)
        {
            // make a summary table of the group results
            return MakeChainSummaryResultsTable(runID);
        }


        /// <summary>
        /// Makes a summary result table of all operands for which results were found
        /// </summary>
        /// <param name="runID">The process chain run ID</param>
        /// <returns>A DataTable with columns corresponding to each operand ID for which an analysis was performed</returns>
        private DataTable MakeChainSummaryResultsTable(string runID)
        {
            // get the source results
            DataTable srcResult = this.result.Tables["SearchBestHits"];

            // get the number of operand IDs for which an analysis was performed
            List<string> operandIDs = GetOperandIDs("SearchBestHits", PEProcessSearchResultDataNames.Operand); 
            int operandCount = operandIDs.Count;

            DataTable dstResult = new DataTable("SummaryResults");       

            // now process each operand and add data to the new summary table
            for (int i = 0; i < operandCount; i++)
            {
                #region Get chain rows and rows related to operand
                // get the source results
                DataRow[] srcOperandRows = srcResult.Select(String.Format(
                        "{0} = '{1}' And {2} = {3}",
                        PEProcessSearchResultDataNames.Operand,
                        operandIDs[i],
                        SearchBestHitIDs.StepVisibilityFlag,
                        (short)StepVisibility.CHAIN_ONLY));

                DataRow[] srcOperandRowsInChain = srcResult.Select(String.Format(
                        "{0} = '{1}' AND {2} = '{3}' And {4} = {5}",
                        PEProcessSearchResultDataNames.Operand,
                        operandIDs[i],
                        SearchBestHitIDs.ProcessChainRunID,
                        runID,
                        SearchBestHitIDs.StepVisibilityFlag,
                        (short)StepVisibility.CHAIN_ONLY));
                #endregion

                DataTable dstOperandResult = this.MakeChainSummaryResultTable(
                    srcOperandRows, srcOperandRowsInChain, runID);

                // dstResult starts with no schema and no key, so Merge adds every column and
                // appends each operand's row.
                dstResult.Merge(dstOperandResult, false, MissingSchemaAction.Add);
            }
            return dstResult;
        }

        /// <summary>
        /// Makes a summary result table of the operand rows that belong to the process chain run
        /// </summary>
        /// <param name="operandRows">The operand rows</param>
        /// <param name="operandRowsInChain">The operand rows of the process chain run</param>
        /// <param name="runID">The process chain run ID</param>
        /// <returns>A DataTable with columns corresponding to each operand row in the chain</returns>
        private DataTable MakeChainSummaryResultTable(DataRow[] operandRows, 
            DataRow[] operandRowsInChain, string runID)
        {
            // creat a temp datatable to store column structure
            DataTable tempResult = new DataTable();

            // create column structure in table
            for (int i = 0; i < operandRowsInChain.Length; i++)
            {
                int index = -1;
                // find matching row to retreive flags value
                for (int j = 0; j < operandRows.Length && index == -1; j++)
                {
                    if (operandRows[j][SearchBestHitIDs.ProcessChainRunID].ToString() == 
                        operandRowsInChain[i][SearchBestHitIDs.ProcessChainRunID].ToString() &&
                        operandRows[j][SearchBestHitIDs.ExecutionOrder].ToString() ==
                        operandRowsInChain[i][SearchBestHitIDs.ExecutionOrder].ToString())
                    {
                        // The row's own flags, as PopulateRow reads them, so an FOM row's columns
                        // carry the Components Search suffix.
                        this.MakeColumns(tempResult, j, (SearchFlags)operandRows[j][PEProcessSearchResultDataNames.Flags]);
                        index = j;
                    }
                }
            }

            // create a row with the named ID String columns, and fill with column values for names and values
            DataRow dstrow = tempResult.NewRow();

            // populate each of the correct columns with data
            // NOTE: must make sure row is populated with all columns matching 
            // operanRowsInChain not all columns in current search
            for (int i = 0; i < operandRowsInChain.Length; i++)
            {
                bool bFound = false;
                for (int j = 0; j < operandRows.Length && !bFound; j++)
                {
                    if (operandRows[j][SearchBestHitIDs.ProcessChainRunID].ToString() ==
                        operandRowsInChain[i][SearchBestHitIDs.ProcessChainRunID].ToString() &&
                        operandRows[j][SearchBestHitIDs.ExecutionOrder].ToString() ==
                        operandRowsInChain[i][SearchBestHitIDs.ExecutionOrder].ToString())
                    {
                        this.PopulateRow(operandRows[j], j, dstrow);
                        bFound = true;
                    }
                }
            }
            // One row is added even when no chain rows match, giving an empty row with no columns.
            tempResult.Rows.Add(dstrow);
            return tempResult;
        }

        #endregion Chain Summary methods  
        #endregion
    }
}
