// Stand-in for the host framework's Dralaren.GarmeNex.MSInterfaces assembly (enums).
// Where two plug-in files name one member differently, both names are members with equal values.
namespace Dralaren.GarmeNex.MSInterfaces
{
    public enum ProcessingDisplayDisplayMode
    {
        pdSplit,
        pdOverlaid,
        OverlayOperand = pdOverlaid
    }

    public enum UILocation
    {
        ControlPanel,
        UIL_AFTERPROCESSING
    }

    public enum TransformUIClass
    {
        SetupAndResults,
        Intermediate,
        MANIPULATEUICLASS,
        TUIC_MULTISPECTRA
    }

    // Folder libraries: LibraryUnknown (global folders) == UserDefined (added folders) == Local.
    // File libraries by extension: .lbd, .idx/.sdb/.sdbx, .dlb, .spl.
    public enum LibraryType
    {
        Invalid = -1,
        LibraryUnknown = 0,
        UserDefined = LibraryUnknown,
        Local = LibraryUnknown,
        LibraryGC = 1,
        NIST = LibraryGC,
        LibraryMS = 2,
        Spectrum = LibraryMS,
        LibraryMSDL = 3,
        Commercial = LibraryMSDL,
        LibrarySpl = 4,
        Proprietary = LibrarySpl,
        LibraryAggregate = 5
    }

    public enum Permissions
    {
        Search,
        ManageSpectralLibraries,
        AddModifyDeleteCompounds,
        COPY_TO_CLIPBOARD,
        BUILT_IN_PERM_ITI_COPY
    }

    public enum IDSet2C1IModificationState
    {
        ADDED,
        MODIFY_STATUS_NAME_CHANGED,
        MODIFY_STATUS_SUBSET_DATA_CHANGED
    }

    // The Flags column of a search result: 0 overlap, 1 start/end range, 2 regions (search for component).
    public enum SearchFlags
    {
        NORMAL = 0,
        FOM = 2,
        MIXTURE_COMPONENT = 4
    }

    [System.Flags]
    public enum ResultFlags
    {
        Update = 1,
        UserCreated = 2,
        Intermediate = 4
    }

    public enum StepVisibility : short
    {
        CHAIN_ONLY = (short)(ResultFlags.Intermediate | ResultFlags.Update)
    }

    public enum CurveSelected
    {
        CS_UNSELECTED = 0,
        CS_SELECTED = 1,
        Selected = CS_SELECTED,
        CURVE_INCLUDE = CS_SELECTED,
        Vis_TR = 2
    }

    public enum DisplayButton
    {
        dbOK,
        dbCancel,
        Close
    }

    public enum ResultsVisibility
    {
        UseProcessSetting
    }

    [System.Flags]
    public enum GraphInteractionFlags
    {
        enableCopyToClipboard = 1,
        disableCopyToClipboard = 2
    }

    public enum FontTextStyle
    {
        REGULAR,
        BOLD
    }

    public enum TextAlignment
    {
        LEFT,
        CENTER
    }

    public enum SurfaceType
    {
    }

    public enum ErrorCodes
    {
        PE_ERROR_SPECTRA_MISMATCH = 1007
    }
}
