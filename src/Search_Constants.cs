/*
 * Groups the search process's compile-time constants into structs used only as namespaces: pixel
 * widths for grid columns, integer error codes, string keys for layout, library setup, parameters
 * and print template parts, peak display defaults, and table names. Nothing here holds state or
 * runs code. The imported namespace supplies the display mode enum used by the peak defaults.
 */
using Dralaren.GarmeNex.MSInterfaces ;


namespace Dralaren.GarmeNex.MSSearchProcess
{
    /// <summary>
    /// Grid column widths in pixels.
    /// </summary>
    public struct SearchColumnWidths
    {
        /// <summary>
        /// These are const fields, so their values are copied into any assembly that uses them, and
        /// changing a width takes effect there only after that assembly is rebuilt.
        /// </summary>
        public const int OperandGuid = 100;
        public const int NameID = 120;
        public const int Description = 170;
        public const int SearchRange = 120;
        public const int HitSpectrumID = 120;
        public const int HitDescription = 120;
        public const int HitCorrelation = 150;
        public const int LibraryName = 120;
        public const int LibraryPath = 170;
        public const int LibraryDescription = 170;
        public const int LibraryType = 100;
        public const int LibrariesSearched = 170;
        public const int ProcessChainID = 100;
        public const int ProcessChainRunID = 100;
        public const int ExecutionOrder = 100;
        public const int ExecutionSummary = 150;
        public const int StepVisibilityFlag = 100;
        public const int SearchError = 150;
    }

    /// <summary>
    /// The codes are plain ints rather than an enum, so nothing limits a variable to these values.
    /// NoError is zero, three codes are negative, and the rest are positive values from 1005 to
    /// 1045.
    /// </summary>
    public struct SearchErrorCode
    {
        public const int NoReference = -3;
        public const int Unspecified = -2;
        public const int InvalidReference = -1;
        public const int NoError = 0;
        public const int DsInvalid = 1005;
        public const int DsIncompatible = 1007;
        public const int InvalidRange = 1011;
        public const int XAxisIsNotValid = 1012;
        public const int DeltaDifferent = 1019;
        public const int DsNoIntersect = 1020;
        public const int InvalidNoPoints = 1028;
        public const int NoSpace = 1035;
        public const int TooFewPoints = 1045;
    }
    /// <summary>
    /// Each value is the key text itself. DefaultID is the only field here whose text,
    /// "DefaultGraphID", differs from its field name.
    /// </summary>
    public struct SearchLayoutIDs
    {
        public const string GraphID = "GraphID";
        public const string Grid1Layout = "Grid1Layout";
        public const string Grid2Layout = "Grid2Layout";
        public const string HorizontalSplitter = "HorizontalSplitter";
        public const string VerticalSplitter = "VerticalSplitter";
        public const string SelectedSourceRow = "SelectedSourceRow";
        public const string SelectedDetailsRows = "SelectedDetailsRows";
        public const string ActiveSourceRow = "ActiveSourceRow";
        public const string ActiveDetailsRow = "ActiveDetailsRow";
        public const string DefaultID = "DefaultGraphID";
        public const string VerticalSplitter2 = "VerticalSplitter2";
        public const string Grid3Layout = "Grid3Layout";
    }

    public struct SearchLibrarySetupIDs
    {
        /// <summary>
        /// The stored text drops the "Add" prefix, so "LibraryFolder" and "LibraryFile" are the
        /// keys, not the field names.
        /// </summary>
        public const string AddFolderLibrary = "LibraryFolder";
        public const string AddFileLibrary = "LibraryFile";
    }

    public struct SearchParameterIDs
    {
        public const string ResolutionWeighting   = "ResolutionWeighting";
        public const string IntensityWeighting    = "IntensityWeighting";
        public const string NoiseWeighting        = "NoiseWeighting";
        public const string CO2Blanking           = "CO2Blanking";
        public const string H2OBlanking           = "H2OBlanking";
        public const string H2OWeighting          = "H2OWeighting";
        public const string DisplayHits           = "DisplayHits";
        public const string UseOverlap            = "UseOverlap";
        public const string RangeStart            = "RangeStart";
        public const string RangeEnd              = "RangeEnd";
        /// <summary>
        /// References is the only parameter key whose text, "Libraries", differs from its field
        /// name.
        /// </summary>
        public const string References            = "Libraries";
        public const string BlankRegions          = "BlankRegions";
    }

    public struct SearchPeakDefaults
    {
        public const int StartWidth       = 70;
        public const int EndWidth         = 70;
        public const int PeakWidth        = 100;
        public const int NameWidth        = 70;
        public const int DescriptionWidth = 100;
        /// <summary>
        /// An enum member can be a const, so this default is also fixed when callers are compiled.
        /// </summary>
        public const ProcessingDisplayDisplayMode Mode = ProcessingDisplayDisplayMode.OverlayOperand;
    }

    /// <summary>
    /// The struct has no access modifier and its fields are internal, so only code in the same
    /// assembly can use these print keys.
    /// </summary>
    struct SearchPrintIDs
    {
        internal const string TemplateFileName = "SearchPrintTemplate.xml";
        internal const string ApplicationInfo = "ApplicationInfo";
        internal const string Graph = "Graph";
        internal const string SourceSpectra = "SourceSpectra";
        internal const string SearchedSpectra = "SearchedSpectra";
    }

    public struct SearchProcessInfo
    {
        /// <summary>
        /// The value includes its leading colon.
        /// </summary>
        public const string ProcessTableNamePostFix = ":References";
        public const string LayoutTableName = "SearchSetupLayout";
    }

}
