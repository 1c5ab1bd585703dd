/*
 * Runs a correlation search over selected spectra against the included reference libraries, and
 * connects that search to the host's transform UI contracts. Initialize must run first, and
 * ProcessChain decides its mode. In chain mode it copies the storage "Libraries" table, merges in
 * the libraries stored by the chain's search steps, and builds a setup control. In interactive
 * mode it copies the selected datasets and takes the host's included libraries. Interactive and
 * no-UI runs validate the data and start PESearchTransform on a background STA thread; chain runs
 * go through RunTransformEx synchronously. Library choices move through the chain as a
 * SOAP-serialized DataTable, written by GetChainParameters and read by DecodeReferences.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Soap;
using System.Threading;
using System.Windows.Forms;

using Infragistics.Win;
using Infragistics.Win.Misc;
using Infragistics.Win.UltraWinEditors;
using Infragistics.Win.UltraWinDataSource;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win.UltraWinStatusBar;
using Infragistics.Win.UltraWinTabControl;
using Infragistics.Win.UltraWinToolbars;

using Dralaren;
using Dralaren.GarmeNex.MSInterfaces;
using Dralaren.GarmeNex.MSProcessBase;
using Dralaren.GarmeNex.Support;

namespace Dralaren.GarmeNex.MSSearchProcess
{
  /// <summary>
  /// Most members forward to processDisplay, transformControl or the process plugin, so those
  /// objects must exist before the forwarding members are called.
  /// </summary>
  public class PESearchTransformUI : IMSTransformUIResultsVisibility, IMSProcessPeakLabel, IMSTransformGsgraph32, IMSTransformUIOutputSupport, IMSTransformUI
  {
    /// <summary>
    /// Created by ShowTransformUI on its first call, or always by
    /// InitializeForLiveIntermediateProcessResult. Every PESearchParameters receives it, so a run
    /// started before either call passes null.
    /// </summary>
    private PESearchProcessDisplay processDisplay = null;
    private IMSPlugin graphPlugin = null;
    private IMSPlugin processPlugin = null;
    /// <summary>
    /// Holds every spectrum of the source graph as handed in. searchSourceGraphSpectra keeps only
    /// the Selected ones, and chain-mode Initialize sets both to null.
    /// </summary>
    public List<NamedIDSet2C1I> sourceGraphSpectra = null;
    public List<NamedIDSet2C1I> searchSourceGraphSpectra = null;
    /// <summary>
    /// Interactive Initialize fills this from the host's included libraries; RunTransformEx
    /// replaces it with the libraries resolved from tableLibraries.
    /// </summary>
    public List<IMSLibrary> searchLibraries = null;
    private TransformParameters transformParameters = null;
    /// <summary>
    /// Working libraries table. The code here reads a bool "Include" column and a string "ID"
    /// column, and the table is serialized as the chain's "Libraries" parameter.
    /// </summary>
    private DataTable tableLibraries = null;    
    protected ValueType m_HelpId;
    private ModuleLocalString localString = null;
    private PESearchSetupDisplay transformControl = null;
    /// <summary>
    /// Nothing in this class changes it, so UIClass always reports Intermediate.
    /// </summary>
    private TransformUIClass uiClass = TransformUIClass.Intermediate;
    private string tabID = "";
    protected string processStepID = "";
    protected string processChainRunID = "";
    /// <summary>
    /// Set only by RunTransformEx after its synchronous search; published as "Search Score" by
    /// GetChainValuesForEquationVariables.
    /// </summary>
    private double[] correlationValues = null;

    /// <summary>
    /// Only RunTransformWithNoUI assigns this, so the thread-state checks ignore searches started
    /// by RunTransform.
    /// </summary>
    private Thread searchWorkerForRunTransformWithNoUI = null;

    /// <summary>
    /// Once set, ProcessResult reads and configures the "Search" result here instead of on the
    /// graph plugin.
    /// </summary>
    private IMSLiveIntermediateProcessResult liveIntermediateProcessResult = null;


    public PESearchTransformUI()
    {
      // Every message box in this class draws its text from the first module of this assembly
      // through this object.
      this.localString = new ModuleLocalString(Assembly.GetExecutingAssembly().GetModules()[0]);
    }

    /// <summary>
    /// The checks run in a fixed order: source spectra, then libraries, then references. The first
    /// failure stops the rest, so the user sees at most one warning. The method returns true only
    /// when all three pass.
    /// </summary>
    private bool IsDataSelected(bool showErrorMessage)
    {
      bool ret = !WarnNoSourceSpectra(showErrorMessage);
      if (ret == true)
      {
        ret = !WarnNoReferenceLibraries(showErrorMessage);
      }
      if (ret == true)
      {
        ret = !WarnNoReferenceSpectra(showErrorMessage);
      }
      return ret;
    }


    /// <summary>
    /// Returns true when there is nothing to search. With Count 0 and showErrorMessage false,
    /// neither branch runs and true comes back silently. When the list is null, as after chain-mode
    /// Initialize, reading Count throws, the catch swallows it, and the result stays true.
    /// </summary>
    private bool WarnNoSourceSpectra(bool showErrorMessage)
    {
      bool bRet = true;
      try
      {
        if ((searchSourceGraphSpectra.Count == 0) && showErrorMessage)
        {
          MessageBox.Show(localString.LString(ResIds.IDS_SEARCH_NO_SPECTRA_SELECTED_MESSAGE),
                          localString.LString(ResIds.IDS_PROCESS_DISPLAYNAME),
                          MessageBoxButtons.OK,
                          MessageBoxIcon.Warning);
        }
        else if (searchSourceGraphSpectra.Count > 0)
        {
          bRet = false;
        }
      }
      catch (Exception)
      {
      }
      return bRet;
    }

    /// <summary>
    /// Returns true when no libraries are included. If the libraries plugin is not found, bRet
    /// stays true and the same warning is shown. An exception before the message also leaves true.
    /// </summary>
    private bool WarnNoReferenceLibraries(bool showErrorMessage)
    {
      bool bRet = true;
      try
      {
        IMSLibraries libs = processPlugin.HostApplication.FindPlugin("F38AAB66-8F1D-46e3-8A15-BD5EF4ADC832") as IMSLibraries;

        if (libs != null)
        {
          bRet = libs.IncludedLibraries.Count == 0;
        }

        if (bRet)
        {
          if (showErrorMessage)
          {
            MessageBox.Show(
                localString.LString(ResIds.IDS_SEARCH_NO_LIBRARY_SELECTED_MESSAGE),
                localString.LString(ResIds.IDS_PROCESS_DISPLAYNAME),
                MessageBoxButtons.OK,
                MessageBoxIcon.Warning);
          }
        }

      }
      catch (Exception)
      {
      }
      return bRet;
    }

    /// <summary>
    /// Sums ReferenceCount over the included libraries. For example, counts 0 and 0 give 0, which
    /// warns; counts 0 and 12 give 12, which passes. One non-empty library is enough.
    /// </summary>
    private bool WarnNoReferenceSpectra(bool showErrorMessage)
    {
      bool bRet = true;
      try
      {
        IMSLibraries libs = processPlugin.HostApplication.FindPlugin("F38AAB66-8F1D-46e3-8A15-BD5EF4ADC832") as IMSLibraries;

        if (libs != null)
        {
          int totalReferences = 0;
          foreach (IMSLibrary library in libs.IncludedLibraries)
          {
            totalReferences += library.ReferenceCount;
          }
          bRet = totalReferences == 0;
        }

        if (bRet)
        {
          if (showErrorMessage)
          {
            MessageBox.Show(
                localString.LString(ResIds.IDS_SEARCH_EMPTY_LIBRARIES_MESSAGE),
                localString.LString(ResIds.IDS_PROCESS_DISPLAYNAME),
                MessageBoxButtons.OK,
                MessageBoxIcon.Warning);
          }
        }

      }
      catch (Exception)
      {
      }
      return bRet;
    }

    #region IMSTransformUI Members
    #region Properties

    public List<NamedIDSet2C1I> SourceGraphSpectra
    {
      set
      {
        sourceGraphSpectra = value;
      }
      get
      {
        return sourceGraphSpectra;
      }
    }

    /// <summary>
    /// The mode depends on ProcessChain, so the host must assign it before this call. Any exception
    /// ends the method silently and can leave fields partly assigned.
    /// </summary>
    public void Initialize(IMSPlugin pGraph, string tabID, IMSProcess pProcess, List<NamedIDSet2C1I> sourceGraphSpectra, CollectionBase centralParameters)
    {
      try
      {
        if (this.ProcessChain != null)
        {
          this.graphPlugin = pGraph;
          this.tabID = tabID;
          this.processPlugin = pProcess as IMSPlugin;
          this.sourceGraphSpectra = null;
          this.searchSourceGraphSpectra = null;
          this.transformParameters = new TransformParameters(centralParameters as TransformParameters);

          IMSHost host = processPlugin.HostApplication;
          IMSDataStorage storage = host.FindPlugin("59e77e29-f9e9-11da-99d7-00142250015e") as IMSDataStorage;
          // The table is copied so that merges and Include edits change only this instance's table
          // until GetChainParameters serializes it.
          this.tableLibraries = storage.GetDataTable("Libraries").Copy();
          // This must follow the table copy and come before the setup control is built, so the
          // control receives the merged table.
          this.MergeChainAndCurrentLibraries();

          this.transformControl = new PESearchSetupDisplay(processPlugin, storage, this.tableLibraries, transformParameters, this);

          this.HelpId = HelpIDs.IDR_PEAKS_FROM_CORRELATION_SEARCH;

        }
        else
        {
          this.graphPlugin = pGraph;
          this.tabID = tabID;
          this.processPlugin = pProcess as IMSPlugin;
          this.sourceGraphSpectra = sourceGraphSpectra;
          this.transformParameters = new TransformParameters(centralParameters as TransformParameters);
          this.HelpId = HelpIDs.IDR_PEAKS_FROM_CORRELATION_SEARCH;
          this.searchSourceGraphSpectra = new List<NamedIDSet2C1I>();

          // Only datasets marked Selected enter the search list; unselected ones are skipped.
          foreach (NamedIDSet2C1I dataset in this.sourceGraphSpectra)
          {
            if (dataset.Selected == CurveSelected.Selected)
            {
              this.searchSourceGraphSpectra.Add(NamedIDSet2C1I.DatasetCopy(dataset));
            }
          }
          this.searchLibraries = new List<IMSLibrary>();

          IMSLibraries libs = processPlugin.HostApplication.FindPlugin("F38AAB66-8F1D-46e3-8A15-BD5EF4ADC832") as IMSLibraries;
          if (libs != null)
          {
            // The list stays empty when the libraries plugin cannot be found.
            this.searchLibraries = libs.IncludedLibraries;
          }
        }
      }
      catch (Exception)
      {
      }
    }

    /// <summary>
    /// On the first call it builds the display, sets the tab caption when the panel sits on a tab
    /// page, docks the display, hooks tab changes, then activates it and loads the graph. Later
    /// calls only push the current source spectra. If a search for this graph is running, they warn
    /// and leave the display unchanged.
    /// </summary>
    public void ShowTransformUI(Panel tabPanel)
    {
      if (processDisplay == null)
      {
        HelpId = HelpIDs.IDR_PEAKS_FROM_CORRELATION_SEARCH;
        processDisplay = new PESearchProcessDisplay();
        if (processDisplay != null)
        {
          string text;
          if (tabPanel.Parent is UltraTabPageControl)
          {
            text = localString.LString(ResIds.IDS_SEARCH_PROCESS_TAB_CAPTION);
            ((UltraTabPageControl)tabPanel.Parent).Tab.Text = text;
          }

          processDisplay.TransformUI = this;
          processDisplay.GraphPlugin = graphPlugin;
          processDisplay.ProcessPlugin = processPlugin;
          processDisplay.SourceGraphSpectra = sourceGraphSpectra;
          processDisplay.TabID = tabID;

          // Clearing the panel leaves the display as its only child, and SelectLatestResult relies
          // on that by reading Controls[0].
          tabPanel.Controls.Clear();
          tabPanel.Controls.Add(processDisplay);
          processDisplay.Dock = DockStyle.Fill;
          // The handler is attached only when the panel's grandparent is an UltraTabControl; other
          // layouts get no tab-change notifications.
          UltraTabControl tabControl = tabPanel.Parent.Parent as UltraTabControl;
          if (tabControl != null)
          {
            tabControl.ActiveTabChanged += processDisplay.tabControl_ActiveTabChanged;
          }
          processDisplay.OnSearchTabActivate();
          processDisplay.LoadGraph(sourceGraphSpectra);
        }
      }
      else
      {
        // The processing state belongs to the process plugin and is keyed by graph ID, so this
        // also sees searches that other UI instances started for the same graph.
        if (IsProcessing)
        {
          string format = localString.LString(ResIds.IDS_SEARCH_ALREADY_RUNNING);
          string caption = localString.LString(ResIds.IDS_SEARCH_RUNNING_CAPTION);
          MessageBox.Show(string.Format(format, graphPlugin.DisplayName), 
                          caption,
                          MessageBoxButtons.OK, 
                          MessageBoxIcon.Hand);
        }
        else
        {
          this.processDisplay.SourceGraphSpectra = sourceGraphSpectra;
        }
      }
    }

    public bool ParametersValid()
    {
      return true;
    }

    public string DisplayName
    {
      get
      {
        string displayName = "";
        if (processPlugin != null)
        {
          displayName = processPlugin.DisplayName;
        }
        return displayName;
      }
    }

    public void UpdateGraphs()
    {
      processDisplay.UpdateGraph();
    }

    public void RefreshPeaks()
    {
      processDisplay.RefreshPeaks();
    }

    public void CloseTransformUI(DisplayButton Buttonpressed, bool overwrite)
    {
      if (processDisplay != null)
      {
        processDisplay.Cleanup();
      }
    }

    public TransformUIClass UIClass
    {
      get
      {
        return this.uiClass;
      }
    }

    public string TabID
    {
      get
      {
        return this.tabID;
      }
    }

    /// <summary>
    /// Picks a source: the live intermediate result if one is set, otherwise the graph plugin's
    /// IMSGraphProcessResults. It asks that source for an existing "Search" result and, when there
    /// is none, creates one with ConfigureResult using the host and graph ID. Outside live mode it
    /// returns null when graphPlugin is null.
    /// </summary>
    public IMSProcessResult ProcessResult
    {
      get
      {
        IMSProcessResult ret = null;
        if (liveIntermediateProcessResult == null)
        {
          if (graphPlugin != null)
          {
            IMSGraphProcessResults results = graphPlugin as IMSGraphProcessResults;
            if (results != null)
            {
              ret = results.ProcessResult("Search");
            }
            if (ret == null)
            {
              IMSHost host = graphPlugin.HostApplication;
              string graphID = graphPlugin.ID;
              ret = results.ConfigureResult("Search", host, graphID);
            }
          }
        }
        else
        {
          if (liveIntermediateProcessResult != null)
          {
            ret = liveIntermediateProcessResult.ProcessResult("Search");
          }
          if (ret == null)
          {
            IMSHost host = graphPlugin.HostApplication;
            string graphID = graphPlugin.ID;
            ret = liveIntermediateProcessResult.ConfigureResult("Search", host, graphID);
          }
        }
        return ret;
      }
    }

    /// <summary>
    /// Uses the display found in the given panel, not the field. The cast expects the panel's first
    /// control to be the PESearchProcessDisplay that ShowTransformUI placed there.
    /// </summary>
    public void SelectLatestResult(Panel tabPanel)
    {
      if (tabPanel != null)
      {
        PESearchProcessDisplay processDisplay = (PESearchProcessDisplay)tabPanel.Controls[0];
        processDisplay.SelectLatestResult();
      }
    }


    #endregion
    #region Methods

    /// <summary>
    /// Does nothing while sourceGraphSpectra is null, which is the case after chain-mode
    /// Initialize. Each dataSetId must parse as a GUID, or the Guid constructor throws.
    /// </summary>
    public void SetSelectedDatasetsLock(bool bLock)
    {
      if (sourceGraphSpectra != null)
      {
        // Lock/Unlock datasets that are used by this search process.
        IMSPlugin plugin = this.graphPlugin;
        IMSDataStorage storage = (IMSDataStorage)plugin.HostApplication.FindPlugin("59e77e29-f9e9-11da-99d7-00142250015e");
        foreach (NamedIDSet2C1I dataset in this.sourceGraphSpectra)
        {
          if (dataset.Selected == CurveSelected.Selected)
          {
            Guid datasetID = new Guid(dataset.dataSetId);
            storage.SetLockFlag(datasetID, bLock);
          }
        }
      }
    }

    public void SourceGraphRenamed(string aliasOld, string aliasNew)
    {
      if (processDisplay != null)
      {
        processDisplay.SourceGraphRenamed(aliasOld, aliasNew);
      }
    }

    public void SourceGraphDeleted(string sourceGraphName)
    {
      if (processDisplay != null)
      {
        processDisplay.SourceGraphDeleted(sourceGraphName);
      }
    }

    #endregion
    #endregion

    #region IMSTransformUIBase Members
    #region Properties
    public ValueType HelpId
    {
      get { return m_HelpId; }
      set { m_HelpId = value; }
    }

    /// <summary>
    /// Always replaces any existing display with a new one that is not added to a panel. From here
    /// on, ProcessResult routes through the live result.
    /// </summary>
    public void InitializeForLiveIntermediateProcessResult(IMSLiveIntermediateProcessResult liveIntermediateProcessResult)
    {
      this.liveIntermediateProcessResult = liveIntermediateProcessResult;
      this.processDisplay = new PESearchProcessDisplay();

      if (processDisplay != null)
      {
        processDisplay.TransformUI = this;
        processDisplay.GraphPlugin = this.graphPlugin;
        processDisplay.ProcessPlugin = this.processPlugin;
        processDisplay.SourceGraphSpectra = this.sourceGraphSpectra;
      }
    }

    /// <summary>
    /// Does nothing unless InitializeForLiveIntermediateProcessResult has set a live result.
    /// </summary>
    public void UpdateLiveDisplayResultsGrid(bool clearResults)
    {
      if (this.liveIntermediateProcessResult != null)
      {
        this.liveIntermediateProcessResult.UpdateLiveResults(clearResults);
      }
    }

    /// <summary>
    /// True only while the thread started by RunTransformWithNoUI is alive; returns false if no
    /// such thread has been started.
    /// </summary>
    public bool IsNonUIProcessThreadProcessing()
    {
      bool bRet = false;
      if (this.searchWorkerForRunTransformWithNoUI != null)
      {
        bRet = this.searchWorkerForRunTransformWithNoUI.IsAlive;
      }
      return bRet;
    }

    /// <summary>
    /// Sets IsCancelled on the shared display, which every search receives through
    /// PESearchParameters, then polls the thread for up to 1000 ms. It returns true when the thread
    /// has ended or never existed. If the thread is still alive after one second, it returns false.
    /// </summary>
    public bool KillNonUIProcessThreadProcessing()
    {
      bool bRet = false;
      if (this.processDisplay != null)
      {
        this.processDisplay.IsCancelled = true;
      }

      //check that the process has been terminated.  Wait and retry if needed.
      bRet = this.IsNonUIProcessThreadProcessing();
      if ((bRet == true) && (this.searchWorkerForRunTransformWithNoUI != null))
      {
        DateTime endTime = DateTime.Now.AddMilliseconds(1000);
        while ((bRet == true) && (DateTime.Now < endTime))
        {
          bRet = this.IsNonUIProcessThreadProcessing();
        }
      }
      //return success if process is terminated
      return bRet == false;
    }

    /// <summary>
    /// Mirrors RunTransform, with three differences: validation shows no messages, the thread
    /// reference is kept so it can be checked or cancelled, and the worker runs RunSearchNoUI with
    /// no audit entry. Datasets are locked before the thread starts, and the call returns at once.
    /// </summary>
    public void RunTransformWithNoUI()
    {
      if ((IsDataSelected(false)) && (!IsProcessing))
      {
        // Lock datasets
        SetSelectedDatasetsLock(true);
        // Region limits come from the graph plugin's Tag only when the plugin implements
        // IMSExtraData and the Tag holds a RegionSearchParameters; otherwise the search gets null.
        RegionSearchParameters regionSearchParameters = null;
        IMSExtraData qi = graphPlugin as IMSExtraData;
        if (qi != null)
        {
          regionSearchParameters = qi.Tag as RegionSearchParameters;
        }

        string message = GlobalStrings.LString(GlobalStringId.IDS_PROCESSING_MESSAGE);
        // ProcessResult.Result is evaluated here on the calling thread, which creates the "Search"
        // result if it is absent. The empty IDs and the -1 fill the chain-ID, instance-ID and
        // step-index slots that RunTransformEx fills from the chain.
        PESearchParameters searchParameters = new PESearchParameters(
                                                searchSourceGraphSpectra,
                                                transformParameters,
                                                searchLibraries,
                                                processDisplay,
                                                regionSearchParameters,
                                                ProcessResult.Result,
                                                true,
                                                "",
                                                "",
                                                -1,
                                                message,
                                                0);

        PESearchTransform transform = new PESearchTransform();
        this.searchWorkerForRunTransformWithNoUI = new Thread(new ParameterizedThreadStart(transform.RunSearchNoUI));
        // The worker gets an STA apartment, and IsBackground lets the application exit without
        // waiting for the search to finish.
        this.searchWorkerForRunTransformWithNoUI.SetApartmentState(ApartmentState.STA);
        this.searchWorkerForRunTransformWithNoUI.Priority = ThreadPriority.Normal;
        this.searchWorkerForRunTransformWithNoUI.IsBackground = true;
        this.searchWorkerForRunTransformWithNoUI.Start(searchParameters);
      }
    }

    /// <summary>
    /// Validates with visible warnings and refuses to start while this graph is processing. It
    /// locks the selected datasets and starts RunSearch on a background STA thread without keeping
    /// a reference to it. It then writes an audit record without waiting for the search to finish.
    /// </summary>
    public void RunTransform()
    {
      if ((IsDataSelected(true)) && (!IsProcessing))
      {
        // Lock datasets
        SetSelectedDatasetsLock(true);
        RegionSearchParameters regionSearchParameters = null;
        IMSExtraData qi = graphPlugin as IMSExtraData;
        if (qi != null)
        {
          regionSearchParameters = qi.Tag as RegionSearchParameters;
        }

        string message = GlobalStrings.LString(GlobalStringId.IDS_PROCESSING_MESSAGE);
        PESearchParameters searchParameters = new PESearchParameters(
                                                searchSourceGraphSpectra,
                                                transformParameters,
                                                searchLibraries,
                                                processDisplay,
                                                regionSearchParameters,
                                                ProcessResult.Result,
                                                true,
                                                "",
                                                "",
                                                -1,
                                                message,
                                                0);

        PESearchTransform transform = new PESearchTransform();
        Thread worker = new Thread(new ParameterizedThreadStart(transform.RunSearch));
        worker.SetApartmentState(ApartmentState.STA);
        worker.Priority = ThreadPriority.Normal;
        worker.IsBackground = true;
        worker.Start(searchParameters);
        // Each ID is followed by the separator, so datasets "a" and "b" give "a"+sep+"b"+sep. The
        // audit runs only when at least one dataset was searched, and the same string is passed in
        // both ID arguments.
        string datasetIDs = string.Empty;
        foreach (NamedIDSet2C1I dataset in searchSourceGraphSpectra)
        {
          datasetIDs += dataset.dataSetId + PEAudit.NameSeperator;
        }

        if (datasetIDs != string.Empty)
        {
          PEAudit.AuditProcessMenu(AuditPoint.DoSearch, datasetIDs, datasetIDs, searchSourceGraphSpectra, null);
        }
      }
    }
    #endregion
    #endregion
    #region IMSTransformUIChainSupport Members

    /// <summary>
    /// Must be assigned before Initialize(IMSPlugin, ...) for that call to take the chain path.
    /// </summary>
    public IMSProcessChain ProcessChain { get; set; }
    public int ExecutionOrder { get; set; }

    public string ProcessStepID
    {
      set 
      {
        processStepID = value;
      }

      get 
      {
        return processStepID;
      }
    }

    /// <summary>
    /// Clears the parameters and rebuilds them from Name/Value rows. The "Libraries" row is decoded
    /// and merged into tableLibraries instead of being stored, so transformParameters never holds
    /// it. This needs transformParameters to have been created by the other Initialize first. The
    /// setup control is refreshed afterwards so it shows the new values.
    /// </summary>
    public virtual void Initialize(DataRow[] chainParameters)
    {
      this.transformParameters.Clear();
      if (chainParameters != null)
      {
        for (int i = 0; i < chainParameters.Length; i++)
        {
          string ParameterName = chainParameters[i]["Name"].ToString();
          string ParameterValue = chainParameters[i]["Value"].ToString();
          if (ParameterName == "Libraries")
          {
            DataTable chainLibraries = PESearchTransformUI.DecodeReferences(ParameterValue);
            this.MergeChainAndExcludeCurrentLibraries(chainLibraries);
          }
          else
          {
            this.transformParameters.Add(new Parameter(ParameterName, ParameterValue));
          }
        }
      }
      if (this.transformControl != null)
      {
        this.transformControl.RefreshGUI();
      }
    }

    /// <summary>
    /// Appends one row per parameter, then one "Libraries" row holding tableLibraries as SOAP XML;
    /// Initialize(DataRow[]) reads both kinds back. If serialization throws, the exception is
    /// swallowed, and the parameter rows already added stay in the table without a Libraries row.
    /// </summary>
    public void GetChainParameters(string instanceID, System.Data.DataTable table)
    {
      try
      {
        foreach (Parameter p in this.transformParameters)
        {
          DataRow row = table.NewRow();
          row[ProcessStepParameterIDs.ProcessID] = instanceID;
          row[ProcessStepParameterIDs.Name] = p.Name;
          row[ProcessStepParameterIDs.Value] = p.Value;
          table.Rows.Add(row);
        }
        DataRow row2 = table.NewRow();
        using (MemoryStream stream = new MemoryStream())
        {
          SoapFormatter soapFormatter = new SoapFormatter();
          soapFormatter.Serialize(stream, this.tableLibraries);
          // The stream is rewound after serializing; otherwise the reader would start at the end
          // and read an empty string.
          stream.Position = 0;
          using (StreamReader sr = new StreamReader(stream))
          {
            string value = sr.ReadToEnd();
            row2[ProcessStepParameterIDs.ProcessID] = instanceID;
            row2[ProcessStepParameterIDs.Name] = "Libraries";
            row2[ProcessStepParameterIDs.Value] = value;
            table.Rows.Add(row2);
          }
        }
      }
      catch (Exception)
      {
      }
    }

    /// <summary>
    /// Writes the text into a memory stream, rewinds it and deserializes it through
    /// LibrariesBinder. Any failure returns null, including text whose root type the binder
    /// rejects.
    /// </summary>
    public static System.Data.DataTable DecodeReferences(string value)
    {
      DataTable table = null;
      try
      {
        MemoryStream stream = new MemoryStream();
        StreamWriter sw = new StreamWriter(stream);
        sw.Write(value);
        // Flushing pushes the writer's buffered text into the stream before the rewind; without it
        // the formatter could read an empty or truncated stream.
        sw.Flush();
        stream.Position = 0;
        SoapFormatter soapFormatter = new SoapFormatter();
        soapFormatter.Binder = new LibrariesBinder();
        table = (DataTable)soapFormatter.Deserialize(stream);
      }
      catch (Exception)
      {
      }
      return table;
    }

    /// <summary>
    /// Binds only the types GetChainParameters writes: the libraries table and its remoting version.
    /// </summary>
    private class LibrariesBinder : SerializationBinder
    {
      /// <summary>
      /// The full type name must match exactly, but only the simple assembly name is compared,
      /// parsed by AssemblyName, so version and key in the serialized name do not matter. Throwing
      /// instead of returning null aborts the whole deserialization, and DecodeReferences then
      /// returns null.
      /// </summary>
      public override Type BindToType(string assemblyName, string typeName)
      {
        foreach (Type type in new Type[] { typeof(DataTable), typeof(Version) })
        {
          if (type.FullName == typeName && new AssemblyName(assemblyName).Name == type.Assembly.GetName().Name)
          {
            return type;
          }
        }
        throw new SerializationException(typeName);
      }
    }
    #endregion

    /// <summary>
    /// Stays empty until chain-mode Initialize has built the setup control.
    /// </summary>
    public string ParametersSummary
    {
      get
      {
        string ret = "";
        if (this.transformControl != null)
        {
          ret = this.transformControl.ParametersSummary;
        }
        return ret;
      }
    }

    /// <summary>
    /// The panel is cleared even when there is no setup control, as in interactive mode, and is
    /// then left empty.
    /// </summary>
    public void ShowTransformUIChainSetup(Panel panel)
    {
      panel.Controls.Clear();
      if (this.transformControl != null)
      {
        panel.Controls.Add(this.transformControl);
        this.transformControl.Dock = DockStyle.Fill;
      }
    }

    #region IMSTransformUIWithSettingsNotify Members

    public event ProcessSettingsChangedHandler ProcessSettingsChanged;
    /// <summary>
    /// Raises the event only when it has subscribers; otherwise the call does nothing.
    /// </summary>
    public void FireProcessSettingsChanged(object sender, ProcessSettingsChangedEventArgs e)
    {
      if (ProcessSettingsChanged != null)
      {
        ProcessSettingsChanged(sender, e);
      }
    }
    public virtual bool ApplyChainSetup()
    {
      return true;
    }

    #endregion

    #region IMSTransformUIDXWeb Members

    public virtual void TranslateParameters(string modification, string parameters, out CollectionBase centralParameters)
    {
      centralParameters = null;
      return;
    }

    public virtual void UpdateParameters(CollectionBase centralParameters)
    {
      return;
    }

    public virtual bool Transform(bool bSeparateThread)
    {
      return true;
    }

    #endregion

    /// <summary>
    /// Runs one chain step synchronously on the caller's thread. It resolves each Include row of
    /// tableLibraries through FindPlugin. Unresolved libraries are skipped, except under touch
    /// execution, where the first unresolved one stops the loop and the search runs with no
    /// libraries. Afterwards it stores the correlation values, empties resultSpectra and returns
    /// true, with overwrite always false.
    /// </summary>
    public bool RunTransformEx(string processChainID, string instanceID, int stepIndex, string executionSummary, ref List<NamedIDSet2C1I> processingSpectra, ref List<NamedIDSet2C1I> resultSpectra, out bool overwrite, bool stepVisibility)
    {
      overwrite = false;

      // Lock datasets
      this.SetSelectedDatasetsLock(true);

      //load the libraries for this search.  Based upon user selection of inclusion.
      List<IMSLibrary> libsList = new List<IMSLibrary>();
      bool fRemoveScope = false;

      if (this.tableLibraries != null)
      {
        foreach(DataRow entry in this.tableLibraries.Rows)
        {
          // The casts expect non-null bool and string cells; a DBNull value throws
          // InvalidCastException and ends the run.
          bool include = (bool) entry["Include"];
          string guidText = (string) entry["ID"];
          if (include == true)
          {
            IMSLibrary lib = this.processPlugin.HostApplication.FindPlugin(guidText) as IMSLibrary;

            if (lib != null)
            {
              libsList.Add(lib);
            }
            else
            {
              if (PEExecutionEnvironment.TouchExecution)
              {
                fRemoveScope = true;
                break;
              }
            }
          }
        }
        // searchLibraries is replaced only when a table exists; otherwise the previous list from
        // Initialize stays in use.
        this.searchLibraries = libsList;
      }
      if (fRemoveScope)
      {
        this.searchLibraries = new List<IMSLibrary>();  //this will cause processing without the geneator library
      }

      RegionSearchParameters regionSearchParameters = null;
      IMSExtraData qi = this.graphPlugin as IMSExtraData;
      if (qi != null)
      {
        regionSearchParameters = qi.Tag as RegionSearchParameters;
      }
      // A visible step gets Update|UserCreated, and a hidden step gets Intermediate|Update; the
      // combined value is cast to short for the constructor.
      ResultFlags resultFlags = stepVisibility ? ResultFlags.Update | ResultFlags.UserCreated : (ResultFlags.Intermediate | ResultFlags.Update);
      // Unlike the interactive runs, it passes the chain's processingSpectra, false in place of
      // true, and the real chain ID, instance ID, step index and summary.
      PESearchParameters searchParameters = new PESearchParameters(
                                              processingSpectra,
                                              this.transformParameters,
                                              this.searchLibraries,
                                              this.processDisplay,
                                              regionSearchParameters,
                                              this.ProcessResult.Result,
                                              false,
                                              processChainID,
                                              instanceID,
                                              stepIndex,
                                              executionSummary,
			                                        (short) resultFlags);
      //run the transform finally

      PESearchTransform transform = new PESearchTransform();
      transform.RunSearch(searchParameters);
      this.correlationValues = transform.correlationValues;

      // Results go to ProcessResult, so this step hands no spectra forward to the chain.
      resultSpectra.Clear();
      return true;
    }

    public virtual void UpdateResultList(ref List<NamedIDSet2C1I> processingSpectra, ref List<NamedIDSet2C1I> resultSpectra, bool overwrite)
    {
      //This function intentionally does nothing!
    }

    public string ProcessChainRunID
    {
      set
      {
        this.processChainRunID = value;
      }

      get
      {
        return this.processChainRunID;
      }
    }

    /// <summary>
    /// The state is stored in the process plugin by graph ID, so every UI on the same graph shares
    /// it. Both accessors need processPlugin to be a PESearchProcessPlugin and graphPlugin to be
    /// set.
    /// </summary>
    public bool IsProcessing
    {
      set
      {
        PESearchProcessPlugin proc = (PESearchProcessPlugin)this.processPlugin;
        proc.SetProcessingState(this.graphPlugin.ID, value);
      }

      get
      {
        PESearchProcessPlugin proc = (PESearchProcessPlugin)this.processPlugin;
        return proc.GetProcessingState(this.graphPlugin.ID);
      }
    }

    public string ProcessResultID
    {
      get
      {
        string result = "";
        IMSProcess pr = this.processPlugin as IMSProcess;
        if (pr != null)
        {
          result = pr.ProcessResultID;
        }
        return result;
      }
    }

    #region PEMergedSearch

    /// <summary>
    /// Finds the chain steps whose ProcessPluginID equals a fixed ID and looks up each step's
    /// "Libraries" parameter with Rows.Find. It decodes each value and merges it into
    /// tableLibraries. Rows.Find needs the parameters table's primary key to be (InstanceID, Name)
    /// in that order. Steps with no such row, or with text that does not decode, are skipped, and
    /// several search steps are merged one after another.
    /// </summary>
    private void MergeChainAndCurrentLibraries()
    {
      try
      {
                DataTable tableProcessSteps = this.ProcessChain.ProcessChain.Tables["ProcessSteps"];
                DataTable tableProcessStepParameters = this.ProcessChain.ProcessChain.Tables["ProcessStepParameters"];

                //check ProcessPluginIDs
                string filter = string.Format("{0} = '{1}'", "ProcessPluginID", "59e77e3e-f9e9-11da-99d7-00142250015e");
                DataRow[] rowsSearch = tableProcessSteps.Select(filter);

                foreach (DataRow rowSearchProcess in rowsSearch)
                {
                    string instanceID = rowSearchProcess["InstanceID"].ToString();
                    string parameterName = "Libraries";
                    object[] values = new object[] { instanceID, parameterName };
                    DataRow rowParameter = tableProcessStepParameters.Rows.Find(values);
                    if (rowParameter == null) continue;
                    string sz = rowParameter[ProcessStepParameterIDs.Value].ToString();

                    DataTable chainLibraries = PESearchTransformUI.DecodeReferences(sz);
                    if (chainLibraries != null) this.tableLibraries.Merge(chainLibraries, false, MissingSchemaAction.Ignore); //merge without regard to any changes made to any row - thus retaining current state of things
                }
            }
      catch (Exception)
      {
      }
    }

    /// <summary>
    /// If there is no current table, the chain's table becomes it. Otherwise every current row is
    /// unticked before the merge, so a library stays included only if the merged chain data sets
    /// Include again. After the merge, each row whose ID does not resolve to a loaded library is
    /// passed to AddLibrary. GuiContext.Send does this on the GUI thread and waits for it to
    /// finish.
    /// </summary>
    private void MergeChainAndExcludeCurrentLibraries(DataTable chainLibraries)
    {
      try
      {
        if (this.tableLibraries == null)
        {
          this.tableLibraries = chainLibraries;
        }
        else
        {
          foreach (DataRow row in this.tableLibraries.Rows)
          {
            row["Include"] = false;
          }
        }
        this.tableLibraries.Merge(chainLibraries, false, MissingSchemaAction.Ignore);

                // Synchronize with collection that are currently loaded. Add any missing libraries 
                // from the chain to the object model. Call to object model must be made from the
                // same thread that created the object. Use GuiContext to Send/Post.

                for (int i = 0; i < this.tableLibraries.Rows.Count;i++)
                {
                    DataRow row = this.tableLibraries.Rows[i];
                    string guidText = row["ID"].ToString();
                    IMSLibrary lib = this.processPlugin.HostApplication.FindPlugin(guidText) as IMSLibrary;

                    if (lib == null)
                    {
                        SendOrPostCallback callback = new SendOrPostCallback(this.AddLibrary); 
                        this.processPlugin.HostApplication.GuiContext.Send(callback, row);
                    }
                }
      }
      catch (Exception)
      {
      }
    }
    /// <summary>
    /// Copies the row's values into a new row of the storage "Libraries" table with Include false,
    /// adds it, and fires an "AddLibrary" synch event carrying that row. Nothing is added when the
    /// host does not implement IMSSynch. Assigning ItemArray assumes the source row has the storage
    /// table's column layout.
    /// </summary>
    private void AddLibrary(object state)
    {
      try
      {

        DataRow source = (DataRow)state;
        IMSDataStorage store = this.processPlugin.HostApplication.FindPlugin("59e77e29-f9e9-11da-99d7-00142250015e") as IMSDataStorage;
        DataTable libraries = store.GetDataTable("Libraries");

        IMSSynch sync = this.processPlugin.HostApplication as IMSSynch;
        if (sync != null)
        {
          DataRow row = libraries.NewRow();
          row.ItemArray = source.ItemArray;
          row["Include"] = false;
          libraries.Rows.Add(row);

          SynchEventArgs args = new SynchEventArgs("AddLibrary", row);
          sync.FireSynch(this, args);
        }

      }
      catch (Exception)
      {
      }
    }
    #endregion

    /// <summary>
    /// Before any chain run, correlationValues is null, so this returns an empty dictionary;
    /// afterwards it holds the last run's values under "Search Score".
    /// </summary>
    public virtual Dictionary<string, double[]> GetChainValuesForEquationVariables()
    {
        Dictionary<string, double[]> chainValues = new Dictionary<string, double[]>();
        if (this.correlationValues != null)
        {
            chainValues["Search Score"] = this.correlationValues;
        }
        return chainValues;

    }
    #region IMSTransformUIResultsVisibility Members

    /// <summary>
    /// Always defers to the process setting, which is why ReEvaluateResultsVisibility has nothing
    /// to recompute.
    /// </summary>
    public virtual ResultsVisibility ProcessResultsVisibility
    {
      get
      {
        return ResultsVisibility.UseProcessSetting;
      }
    }

    public virtual void ReEvaluateResultsVisibility()
    {
        //do nothing - no need to do anything in the end.
    }

    /// <summary>
    /// Forwards to the display, which must already exist.
    /// </summary>
    public object Gsgraph32
    {
      get
      {
        return processDisplay.Gsgraph32;
      }
    }

    /// <summary>
    /// Returns an empty string instead of null when no graph plugin is set.
    /// </summary>
    public string GraphPluginID
    {
      get
      {
        if (this.graphPlugin != null)
        {
          return this.graphPlugin.ID;
        }
        else
        {
          return String.Empty;
        }
      }
    }
    #endregion
    #region IMSTransformUIOutputSupport
    /// <summary>
    /// Assigned by the host; until then ChainStepTransformUI and OutputSupport return null.
    /// </summary>
    protected IMSChainTransformUIOutputSupport chainTransformUI = null;
    virtual public IMSChainTransformUIOutputSupport ChainTransformUI
    {
      get
      {
        return this.chainTransformUI;
      }
      set 
      {
        this.chainTransformUI = value;
      }
    }

    /// <summary>
    /// Delegates the lookup to the chain UI. If the chain UI does not implement
    /// IMSTransformUIOutputSupport, the cast yields null, the call throws, the catch swallows it,
    /// and null is returned.
    /// </summary>
    public IMSTransformUI ChainStepTransformUI(int stepIndex)
    {
      IMSTransformUI ui = null;

      try
      {
        if (this.chainTransformUI != null)
        {
          IMSTransformUIOutputSupport ctui = this.ChainTransformUI as IMSTransformUIOutputSupport;
          ui = ctui.ChainStepTransformUI(stepIndex);
        
        }
      }
      catch (Exception)
      {
      }
      return ui;
    }

    /// <summary>
    /// Asks the chain UI for the graph that shows these spectra, finds the process plugin on that
    /// graph's host and builds a PEOutputDataSourceSearch over the graph and spectra. Any failure,
    /// or no chain UI, returns null.
    /// </summary>
    public IMSOutputSupport OutputSupport(List<NamedIDSet2C1I> chainGraphSpectra, bool topLevelGraph, IMSTransformUI transformUIProcess, IMSTransformUI transformUIChain)
    {
      IMSOutputSupport support = null;
      try
      {
        if (this.chainTransformUI != null)
        {
          IMSGraph g = chainTransformUI.GraphPlugin(chainGraphSpectra, topLevelGraph);
          IMSHost host = g.HostApplication;
          IMSProcess proc = host.FindPlugin("59e77e3e-f9e9-11da-99d7-00142250015e") as IMSProcess;
          string resultID = proc.ProcessResultID;
          support = new PEOutputDataSourceSearch(host, transformUIProcess, transformUIChain, g, chainGraphSpectra);
        }
      }
      catch (Exception)
      {
      }
      return support;
    }

    /// <summary>
    /// Uses the same "Search" key under which ProcessResult stores and configures results.
    /// </summary>
    public string OutputProcessID 
    {
      get { return "Search"; }
    }


    /// <summary>
    /// Returns the field itself, not a copy, so callers see Initialize(DataRow[]) clear and refill
    /// it.
    /// </summary>
    public CollectionBase TransformParameters
    {
      get { return this.transformParameters;}
    }
    #endregion
  }
}
