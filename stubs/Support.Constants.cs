// Stand-in for the host framework's Dralaren.GarmeNex.Support assembly (column-name constants). Each
// value is the column name the plug-in writes, so the names it reads under another class are equal.
namespace Dralaren.GarmeNex.Support
{
    public static class SearchSourceIDs
    {
        public const string ProcessChainID = "ProcessChainID";
        public const string ProcessChainRunID = "ProcessChainRunID";
        public const string ExecutionOrder = "ExecutionOrder";
        public const string ExecutionSummary = "ExecutionSummary";
    }

    public static class SearchBestHitIDs
    {
        public const string ProcessChainID = SearchSourceIDs.ProcessChainID;
        public const string ProcessChainRunID = SearchSourceIDs.ProcessChainRunID;
        public const string ExecutionOrder = SearchSourceIDs.ExecutionOrder;
        public const string ExecutionSummary = SearchSourceIDs.ExecutionSummary;
        public const string StepVisibilityFlag = "StepVisibilityFlag";
        public const string SearchError = "SearchError";
    }

    public static class PEProcessResultDataNames
    {
        public const string Operand = "Operand";
        public const string Description = "Description";
    }

    public static class PEProcessSearchResultDataNames
    {
        public const string SearchID = "SearchID";
        public const string GraphID = "GraphID";
        public const string RowID = "RowID";
        public const string Operand = PEProcessResultDataNames.Operand;
        public const string Description = PEProcessResultDataNames.Description;
        public const string SearchRange = "SearchRange";
        public const string HitSpectrumID = "HitSpectrumID";
        public const string HitDescription = "HitDescription";
        public const string HitCorrelation = "HitCorrelation";
        public const string LibraryName = "LibraryName";
        public const string LibraryPath = "LibraryPath";
        public const string LibraryDescription = "LibraryDescription";
        public const string LibrariesSearched = "LibrariesSearched";
        public const string SearchID2 = "SearchID2";
        public const string Flags = "Flags";
        public const string ReferenceID = "ReferenceID";
        public const string LibraryType = "LibraryType";
        public const string LibraryID = "LibraryID";
    }

    // Columns of the process chain's ProcessStepParameters table.
    public static class ProcessStepParameterIDs
    {
        public const string ProcessID = "ProcessID";
        public const string Name = "Name";
        public const string Value = "Value";
    }

    public static class TableExtendedProperties
    {
        public const string ColumnBaseCaptions = "ColumnBaseCaptions";
        public const string ColumnPostfix = "ColumnPostfix";
    }
}
