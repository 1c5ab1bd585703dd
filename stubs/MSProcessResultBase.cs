// Stand-in for the host framework's Dralaren.GarmeNex.MSProcessResultBase assembly (PEProcessResultBase, the
// base class of a graph's process result: its DataSet, the summary column captions and column helpers).
using System;
using System.Collections.Generic;
using System.Data;
using Dralaren.GarmeNex.MSInterfaces;
using Dralaren.GarmeNex.Support;

namespace Dralaren.GarmeNex.MSProcessResultBase
{
    public abstract class PEProcessResultBase : IMSProcessResult
    {
        protected DataSet result;
        protected string graphID;
        protected ModuleLocalString localString;
        protected Dictionary<string, string> summaryReportColumnCaptions;
        protected Dictionary<string, string> summaryReportColumnTooltips;

        public string GraphID { get { return graphID; } set { graphID = value; } }
        public DataSet Result { get { return result; } }

        // Column name -> summary caption.
        public Dictionary<string, string> SummaryReportColumnCaptionBases { get { return summaryReportColumnCaptions; } }

        public abstract bool Load(DataSet allResults);
        public abstract void Save(IMSHost host, string graphID);
        public abstract int NumberOfResults { get; }
        public abstract string LastResultKey { get; }
        public abstract bool GetFilteredResult(string newGraphID, string datasetID, IMSProcessResult filteredResult);
        public abstract bool GetFilteredResultFromAllGraphPlugin(string newGraphID, string datasetID, IMSProcessResult filteredResult);
        public abstract void DeleteResult(string graphID, string keyID);
        public abstract void DeleteResult(string graphID, string keyID, string operandID);
        public abstract void DeleteResults(string operandID);
        public abstract DataTable SummaryResult { get; }
        public abstract void ModifyResults(string datasetID, IDSet2C1IModificationState status, object contextData);
        public abstract void ModifyResults(string datasetID, string datasetIDReplacement, IDSet2C1IModificationState status);
        public abstract List<string> VariableNames { get; }
        public abstract void ModifyBestHitResult(string searchID, string operandID, DataRow detailsRow);
        public abstract Dictionary<string, string> GetColumnDisplayName(string culture);
        public abstract List<string> ChainVariableNames { get; }
        public abstract DataTable ChainSummaryResult(string runID);

        // The summary caption of a column (the column ID when it has none), with "_<row>" after the first row.
        protected string GetIndexedColumnID(string columnID, int row)
        {
            string caption;
            if (!summaryReportColumnCaptions.TryGetValue(columnID, out caption))
                caption = columnID;
            return row > 0 ? caption + "_" + row : caption;
        }

        // Adds the column once.
        protected void MakeColumn(DataTable table, string columnName, int row, Type type, bool visible, int width,
                                  string tooltip, bool hidden, bool variable)
        {
            MakeColumn(table, columnName, type, visible, width, tooltip, hidden, variable, false);
        }

        protected void MakeColumn(DataTable table, string columnName, Type type, bool visible, int width,
                                  string tooltip, bool hidden, bool variable, bool error)
        {
            if (!table.Columns.Contains(columnName))
                table.Columns.Add(columnName, type);
        }

        // The distinct operand IDs of a result table, in row order.
        protected List<string> GetOperandIDs(string tableName, string operandColumn)
        {
            List<string> ids = new List<string>();
            foreach (DataRow row in result.Tables[tableName].Rows)
            {
                if (row.RowState == DataRowState.Deleted)
                    continue;
                string id = row[operandColumn].ToString();
                if (!ids.Contains(id))
                    ids.Add(id);
            }
            return ids;
        }
    }
}
