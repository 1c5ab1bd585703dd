// Stand-in for the host framework's Dralaren.GarmeNex.MSInterfaces assembly (the plug-in interfaces,
// delegates and event arguments). Only the members the plug-in calls or implements, and those the host
// stand-in calls on the plug-in, are here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using Dralaren.GarmeNex.Support;
using PEDATASERVERLib;

namespace Dralaren.GarmeNex.MSInterfaces
{
    public interface IMSPlugin
    {
        string ID { get; }
        string DisplayName { get; }
        string ParentID { get; }
        IMSHost HostApplication { get; }
    }

    public interface IMSAppInfo
    {
        string UserDataFolder { get; }
        string UserLoginName { get; }
    }

    public interface IMSHost
    {
        IMSPlugin FindPlugin(string id);
        List<IMSPlugin> FindChildPlugins(string parentID);
        List<IMSPlugin> FindPluginsByInterfaceType(Type interfaceType);
        IMSPlugin ActivePlugin { get; }
        IMSAppInfo ApplicationInfo { get; }
        SynchronizationContext GuiContext { get; }
        object GetTool(string key);
        object GetMenuTool(string popupKey, string key);
        void AddPopupMenuItem(object parentMenu, string key, string caption, bool beginGroup, Shortcut shortcut, Image image, Image imageLarge);
        void AddMenuItem(object popupMenu, string key, string caption, bool beginGroup, Shortcut shortcut, Image image, Image imageLarge);
        void ExecuteToolClick(IMSPlugin plugin, object toolbarsManager, Infragistics.Win.UltraWinToolbars.ToolClickEventArgs e);
        object SetStatus(string id, string text);
        void CreateStatusBarPanel(string id);
        void RemoveStatusBarPanel(string id);
        void SetSecondaryActivePlugin(string id);
    }

    public class SynchEventArgs : EventArgs
    {
        public SynchEventArgs() { }
        public SynchEventArgs(string eventID, object data) { EventID = eventID; Data = data; }
        public string EventID { get; set; }
        public object Data { get; set; }
    }

    public delegate void SynchDelegate(object sender, SynchEventArgs e);

    public interface IMSSynch
    {
        event SynchDelegate Synchronize;
        void FireSynch(object sender, SynchEventArgs e);
    }

    public interface IMSDataStorage
    {
        DataTable AddDataTable(string tableName);
        void AddDataColumn(string tableName, string columnName, Type type);
        DataTable GetDataTable(string tableName);
        DataRelationCollection DataRelations { get; }
        bool ShouldSaveToStorage { get; }
        string CurrentDirectory { get; }
        DialogResult BrowseForDirectory(string initialDirectory, string description, bool showNewFolderButton, ref string path);
        DialogResult OpenSPFiles(string directory, string caption, bool multiGraph, bool readOnly, List<NamedIDSet2C1I> spectra);
        IDSet2C1I GetIDSet2C1I(Guid id);
        void AddIDSet2C1I(bool notify, object parent, string name, IDSet2C1I dataset, IDSet2C1IModificationState state);
        void SetLockFlag(Guid id, bool locked);
    }

    public interface IMSESDataStorage
    {
        DataSet GetDsLayouts();
    }

    public interface IMSLibraries
    {
        List<IMSLibrary> IncludedLibraries { get; }
    }

    public interface IMSSettings
    {
        Dictionary<string, object> Settings { get; }
    }

    public interface IMSExtraData
    {
        object Tag { get; set; }
    }

    public delegate void RemoveSpectraEventHandler(ArrayList removedNamedIDSet2C1Is);

    public interface IMSGraph : IMSPlugin
    {
        object ToolbarsManager { get; }
        string ParentPluginID { get; }
        object ActiveTab { get; }
        Panel GetTabPanel(string tabID);
        bool IsSingleGraphPlugin();
        void CompleteProcess(string tabID, TransformUIClass uiClass, bool accepted, bool overwrite);
        void RemoveTab(string processID, string tabKey);
        void StartProcessWithData(string processID, IMSGraph graph, List<NamedIDSet2C1I> spectra);
        void ValidateNames(ref ArrayList namedIDSet2C1Is);
        void AddSpectraEx(ArrayList namedIDSet2C1Is);
        void SetCurveSelection(ArrayList namedIDSet2C1Is, CurveSelected selection);
        event RemoveSpectraEventHandler RemoveSpectraEvent;
    }

    public interface IMSGraphProcessResults
    {
        IMSProcessResult ProcessResult(string processResultID);
        IMSProcessResult ConfigureResult(string processResultID, IMSHost host, string graphID);
        void UpdateResultsTab();
        void DeleteResult(string processResultID, string graphID, string operandID, string keyID);
    }

    public interface IMSLiveIntermediateProcessResult
    {
        IMSProcessResult ProcessResult(string processResultID);
        IMSProcessResult ConfigureResult(string processResultID, IMSHost host, string graphID);
        void UpdateLiveResults(bool clearResults);
    }

    public interface IMSProcessResult
    {
        string GraphID { get; set; }
        DataSet Result { get; }
        Dictionary<string, string> SummaryReportColumnCaptionBases { get; }
        bool Load(DataSet allResults);
        void Save(IMSHost host, string graphID);
        int NumberOfResults { get; }
        bool GetFilteredResult(string newGraphID, string datasetID, IMSProcessResult filteredResult);
        bool GetFilteredResultFromAllGraphPlugin(string newGraphID, string datasetID, IMSProcessResult filteredResult);
        void DeleteResult(string graphID, string keyID);
        void DeleteResult(string graphID, string keyID, string operandID);
        void DeleteResults(string operandID);
        DataTable SummaryResult { get; }
        void ModifyResults(string datasetID, IDSet2C1IModificationState status, object contextData);
        void ModifyResults(string datasetID, string datasetIDReplacement, IDSet2C1IModificationState status);
        List<string> VariableNames { get; }
        void ModifyBestHitResult(string searchID, string operandID, DataRow detailsRow);
        Dictionary<string, string> GetColumnDisplayName(string culture);
        List<string> ChainVariableNames { get; }
        DataTable ChainSummaryResult(string runID);
    }

    public interface IMSProcess
    {
        string ProcessID { get; }
        string ProcessDisplayName { get; }
        DataSet Results { get; set; }
        string ProcessResultID { get; }
        bool CanRunWithPermission { get; }
        bool CanRun { get; }
        bool IsChainProcess { get; }
        IMSProcessResult NewProcessResult { get; }
        bool ValidateStep(DataSet processChain, DataRow step, ref string errorMessage);
    }

    public interface IMSProcessChain
    {
        DataSet ProcessChain { get; }
    }

    public interface IMSSetupPlugin
    {
        void Activate(Panel parent);
        bool CanClose { get; }
        void DisplayHelp();
    }

    public interface IMSLayout
    {
        void SaveLayout(bool save, bool saveData);
    }

    public interface IMSLayoutStore
    {
        DataTable LayoutTable { get; }
        DataRow GetLayout(string graphID);
        DataRow GetDefaultLayout();
    }

    public interface IMSSendToTool
    {
        void Add(string text, FontTextStyle style, TextAlignment alignment, int size);
        void Add(DataView view);
        void Add(object graph);
        bool SendTo(string filename, SurfaceType surface);
    }

    public interface IMSReportGenerator
    {
        bool SendTo(IMSSendToTool tool, string filename, SurfaceType surface);
    }

    public interface IMSPrintReport
    {
        void Print(bool doPrintPreview);
    }

    public interface IMSPopupMenuSetup
    {
        void SetupPopupMenu(object parentMenu, ref string lastGroup);
    }

    public interface IMSPopupToolSetup
    {
        void SetupPopupTool(IMSGraph graph);
    }

    public interface IMSGSGraphMenuSetup
    {
        void AddCurveMenuItem(string processMenu, object gsGraph);
    }

    public interface IMSProcessChainEquationSupport
    {
        List<string> ChainVariableNames(IMSProcessChain chain, int stepIndex);
    }

    public class ProcessSettingsChangedEventArgs : EventArgs
    {
        public TransformParameters Parameters { get; set; }
        public string ParametersSummary { get; set; }
    }

    public delegate void ProcessSettingsChangedHandler(object sender, ProcessSettingsChangedEventArgs e);

    public interface IMSTransformUI
    {
        void Initialize(IMSPlugin pGraph, string tabID, IMSProcess pProcess, List<NamedIDSet2C1I> sourceGraphSpectra, CollectionBase centralParameters);
        List<NamedIDSet2C1I> SourceGraphSpectra { get; set; }
        void ShowTransformUI(Panel tabPanel);
        void CloseTransformUI(DisplayButton buttonPressed, bool overwrite);
        string DisplayName { get; }
        void UpdateGraphs();
        TransformUIClass UIClass { get; }
        string TabID { get; }
        IMSProcessResult ProcessResult { get; }
        void RunTransform();
        void RunTransformWithNoUI();
        void InitializeForLiveIntermediateProcessResult(IMSLiveIntermediateProcessResult liveIntermediateProcessResult);
        void UpdateLiveDisplayResultsGrid(bool clearResults);
        bool IsNonUIProcessThreadProcessing();
        bool KillNonUIProcessThreadProcessing();
        void SelectLatestResult(Panel tabPanel);
        void SetSelectedDatasetsLock(bool bLock);
        void SourceGraphRenamed(string aliasOld, string aliasNew);
        void SourceGraphDeleted(string sourceGraphName);
        ValueType HelpId { get; set; }
        IMSProcessChain ProcessChain { get; set; }
        int ExecutionOrder { get; set; }
        void Initialize(DataRow[] chainParameters);
        void GetChainParameters(string instanceID, DataTable table);
        string ParametersSummary { get; }
        void ShowTransformUIChainSetup(Panel panel);
        event ProcessSettingsChangedHandler ProcessSettingsChanged;
        void FireProcessSettingsChanged(object sender, ProcessSettingsChangedEventArgs e);
        bool ApplyChainSetup();
        bool RunTransformEx(string processChainID, string instanceID, int stepIndex, string executionSummary,
                            ref List<NamedIDSet2C1I> processingSpectra, ref List<NamedIDSet2C1I> resultSpectra,
                            out bool overwrite, bool stepVisibility);
        Dictionary<string, double[]> GetChainValuesForEquationVariables();
        string ProcessChainRunID { get; set; }
        bool IsProcessing { get; set; }
        string ProcessResultID { get; }
    }

    public interface IMSTransformUIResultsVisibility
    {
    }

    public interface IMSProcessPeakLabel
    {
        void RefreshPeaks();
    }

    public interface IMSTransformGsgraph32
    {
        object Gsgraph32 { get; }
    }

    public interface IMSOutputSupport
    {
    }

    public interface IMSChainTransformUIOutputSupport
    {
        IMSGraph GraphPlugin(List<NamedIDSet2C1I> chainGraphSpectra, bool topLevelGraph);
    }

    public interface IMSTransformUIOutputSupport
    {
        IMSChainTransformUIOutputSupport ChainTransformUI { get; set; }
        IMSTransformUI ChainStepTransformUI(int stepIndex);
        IMSOutputSupport OutputSupport(List<NamedIDSet2C1I> chainGraphSpectra, bool topLevelGraph, IMSTransformUI transformUIProcess, IMSTransformUI transformUIChain);
        CollectionBase TransformParameters { get; }
    }
}
