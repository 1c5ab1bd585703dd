/*
 * Shows the search-for-component setup panel in a graph's transform tab and reports its completion
 * back to that graph. Initialize stores the host graph, tab ID and process and copies the selected
 * spectra into operandData. ShowTransformUI then builds a PESearchPeaksSetupDisplay over that list
 * and fills the tab panel with it. CloseTransformUI tells the graph whether the user applied or
 * closed. Most execution and chain members return fixed values or do nothing, so results come only
 * through the setup control.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using PEDATASERVERLib;
using Dralaren.GarmeNex.MSInterfaces;
using Dralaren.GarmeNex.Support;

namespace Dralaren.GarmeNex.MSSearchProcess
{
    internal class PETransformUISearchPeaks : IMSTransformUI
    {
        // Member list
        private string displayName;
        private TransformUIClass uiClass;
        private string tabID;
        private ValueType helpID;
        /// <summary>
        /// Created once in the constructor and refilled by each Initialize call, so the same list
        /// object is what ShowTransformUI hands to the setup control.
        /// </summary>
        private List<NamedIDSet2C1I> operandData;              // Selected data sets and their graph id (read in from core data model database)
        private IMSPlugin parentGraph;          // Host graph for transform
        private IMSProcess parentProcess;       // Process which started this
        private PESearchPeaksSetupDisplay transformControl;
        private ProcessSettingsChangedHandler processSettingsChanged; // PSC event

        #region Construction / Initialization
        public PETransformUISearchPeaks()
        {
            displayName = "Search for Component";
            uiClass = TransformUIClass.TUIC_MULTISPECTRA;
            helpID = HelpIDs.SearchForComponent;
            // Allocated here so Initialize can clear and reuse the list instead of replacing it.
            operandData = new List<NamedIDSet2C1I>();
        }
        #endregion

        #region IMSTransformUI implementation

        #region IMSTransformUI Construction / Initialization
        /// <summary>
        /// May run more than once. Each call replaces operandData with the selected spectra.
        /// </summary>
        public void Initialize(IMSPlugin pGraph, string tabID, IMSProcess pProcess, List<NamedIDSet2C1I> sourceGraphSpectra,
                               System.Collections.CollectionBase centralParameters)
        {
            parentGraph = pGraph;
            this.tabID = tabID;
            parentProcess = pProcess;

            // Clearing first keeps repeated Initialize calls from stacking entries. For example,
            // two calls that each see 3 selected spectra leave 3 items, not 6.
            operandData.Clear();
            foreach (NamedIDSet2C1I idSet in sourceGraphSpectra)
            {
                // Only curves marked CS_SELECTED are kept, so if nothing is selected, operandData
                // ends up empty.
                if (idSet.Selected == CurveSelected.CS_SELECTED)
                {
                    // Adds a new NamedIDSet2C1I built from the source item's id, name, data set,
                    // color and selection state, not the caller's item itself.
                    operandData.Add(new NamedIDSet2C1I(idSet.dataSetId, idSet.DisplayName, idSet.Dataset, idSet.Color, idSet.Selected));
                }
            }
        }
        /// <summary>
        /// The getter returns null and the setter ignores its value. The spectra this class works
        /// on are the ones Initialize stores in operandData.
        /// </summary>
        public List<NamedIDSet2C1I> SourceGraphSpectra
        {
            get { return null; }
            set
            {
            }
        }
        #endregion

        #region IMSTransformUI Display UI Management
        /// <summary>
        /// Needs Initialize to have run first, since it passes the stored graph, process and
        /// spectra to the new control.
        /// </summary>
        public void ShowTransformUI(Panel tabPanel)
        {
            // Setup the transform UI
            transformControl = new PESearchPeaksSetupDisplay();
            // The cast uses as, so the control gets null for the graph when the host plugin is not
            // an IMSGraph.
            transformControl.Initialize(this, parentGraph as IMSGraph, parentProcess, operandData);
            // Reads through the HelpId property, so a value set through its setter replaces the
            // constructor's default.
            transformControl.HelpId = HelpId;

            // Each call creates a new control, and clearing the panel first removes any control
            // left from an earlier call.
            tabPanel.Controls.Clear();
            tabPanel.Controls.Add(transformControl);
            transformControl.Dock = DockStyle.Fill;

        }
        /// <summary>
        /// If the parent is missing or is not an IMSGraph, nothing is reported.
        /// </summary>
        public virtual void CloseTransformUI(DisplayButton Buttonpressed, bool overwrite)
        {
            // Give the graph our settings
            if (parentGraph != null)
            {
                IMSGraph graph = parentGraph as IMSGraph;
                if (graph != null)
                {
                    // The third argument is true for every button except Close. Pressing Close
                    // sends false, and any other button sends true.
                    graph.CompleteProcess(tabID, this.UIClass, (DisplayButton.Close != Buttonpressed), overwrite);
                }
            }
        }

        public bool ParametersValid()
        {
            // Performs no checks and returns true.
            return true;
        }
        #endregion

        #region IMSTransformUI Properties
        public string DisplayName
        {
            get { return displayName; }
        }
        public void UpdateGraphs()
        {
            //Not Implemented
        }

        public TransformUIClass UIClass
        {
            get { return uiClass; }
        }
        public string TabID
        {
            get
            {
                return tabID;
            }
        }
        /// <summary>
        /// Returns null, so callers get no process result object from this class.
        /// </summary>
        public IMSProcessResult ProcessResult
        {
            get { return null; }
        }
        #endregion

        #region IMSTransformUI Execution methods
        public void RunTransform()
        {
            // NA
        }
        public void RunTransformWithNoUI()
        {
            // NA
        }
        #endregion

        #region IMSTransformUI Interrupt methods
        public void InitializeForLiveIntermediateProcessResult(IMSLiveIntermediateProcessResult liveIntermediateProcessResult)
        {
            //Not Implemented
        }
        public void UpdateLiveDisplayResultsGrid(bool clearResults)
        {
            //Not Implemented
        }
        public bool IsNonUIProcessThreadProcessing()
        {
            //Not Implemented
            return false;
        }
        public bool KillNonUIProcessThreadProcessing()
        {
            //Not Implemented
            return false;
        }
        #endregion

        #region IMSTransformUI Methods for SyncContent

        public void SelectLatestResult(Panel tabPanel)
        {
            //Not Implemented
        }
        #endregion

        #region IMSTransformUI Other Support methods

        public void SetSelectedDatasetsLock(bool bLock)
        {
            //Not Implemented
        }

        public void SourceGraphRenamed(string aliasOld, string aliasNew)
        {
            //Not Implemented
        }
        public void SourceGraphDeleted(string sourceGraphName)
        {
            //Not Implemented
        }

        public ValueType HelpId
        {
            get { return helpID; }
            set { helpID = value; }
        }
        #endregion
        #endregion

        #region IMSTransformUIChain Members

        public IMSProcessChain ProcessChain
        {
            get
            {
                return null;
            }
            set
            {

            }
        }

        public int ExecutionOrder
        {
            get
            {
                return 0;
            }
            set
            {

            }
        }

        public string ProcessStepID
        {
            get
            {
                return "";
            }
            set
            {

            }
        }

        public void Initialize(DataRow[] chainParameters)
        {

        }

        public void GetChainParameters(string instanceID, DataTable table)
        {

        }

        public string ParametersSummary
        {
            get
            {
                return "";
            }
        }

        public void ShowTransformUIChainSetup(Panel panel)
        {

        }

        #region IMSTransformUI_CBv2 Members



        public event Dralaren.GarmeNex.MSInterfaces.ProcessSettingsChangedHandler ProcessSettingsChanged
        {
            add { processSettingsChanged += value; }
            remove { processSettingsChanged -= value; }
        }

        /// <summary>
        /// Does nothing when there are no subscribers; otherwise it passes sender and args through
        /// unchanged.
        /// </summary>
        public void FireProcessSettingsChanged(object sender, Dralaren.GarmeNex.MSInterfaces.ProcessSettingsChangedEventArgs e)
        {
            if (processSettingsChanged != null)
                processSettingsChanged(sender, e);
        }

        /// <summary>
        /// Returning false marks the chain setup as not valid.
        /// </summary>
        public bool ApplyChainSetup()
        {
            // Does not call ShowTransformUIChainSetup in this version. 
            // Returning false indicates the control is not valid
            return false;
        }

        public void TranslateParameters(string modification, string parameters, out System.Collections.CollectionBase centralParameters)
        {
            centralParameters = null;
        }

        public void UpdateParameters(System.Collections.CollectionBase centralParameters)
        {

        }

        /// <summary>
        /// Sets overwrite to false and returns false. It leaves both spectra lists untouched.
        /// </summary>
        public bool RunTransformEx(
            string processChainID,
            string instanceID,
            int stepIndex,
            string executionSummary,
            ref List<NamedIDSet2C1I> processingSpectra,
            ref List<NamedIDSet2C1I> resultSpectra,
            out bool overwrite,
            bool stepVisibility)
        {
            // Set the chain control flags
            overwrite = false;
            return false;
        }

        /// <summary>
        /// Runs the transform from the user interface
        /// </summary>
        /// <param name="bSeparateThread"></param>
        /// <returns></returns>
        public bool Transform(bool bSeparateThread)
        {
            return false; //Not used.
        }

        public void UpdateResultList(ref List<NamedIDSet2C1I> processingSpectra, ref List<NamedIDSet2C1I> resultSpectra, bool overwrite)
        {
            // No UI interaction except to search - the UI is taking care of the work
            return;
        }

        public virtual Dictionary<string, double[]> GetChainValuesForEquationVariables()
        {
            // Returns a new empty dictionary on each call, so no equation variables are supplied.
            return new Dictionary<string, double[]>();
        }
        #endregion

        #region IMSTransformUI implementation
        // Added for compatibility with IMSTransformUI and result display
        public string ProcessChainRunID
        {
            get
            {
                // The setter ignores its value, so this reads only what processChainRunID holds,
                // which starts as an empty string.
                return processChainRunID;
            }
            set
            {

            }
        }
        protected string processChainRunID = "";

        //Added for compatibility with IMSTransformUI and result display
        public bool IsProcessing
        {
            get
            {
                return false;
            }
            set
            {

            }
        }
        /// <summary>
        /// Comes from the parent process; without one, it is an empty string.
        /// </summary>
        public string ProcessResultID
        {
            get
            {
                string processResultId = "";
                if (parentProcess != null)
                {
                    processResultId = parentProcess.ProcessResultID;
                }
                return processResultId;
            }
        }
        #endregion

        #endregion
    }
}
