// Stand-in for the host application's graph window plug-in: its spectra (a list to select them and the graph
// control that draws them), its toolbars manager with the "Process" toolbar, its process tabs, and the
// process results it keeps for each process (created from the process, loaded from the process's results).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using AxGSGRAPH32Lib;
using Dralaren.GarmeNex.MSInterfaces;
using Dralaren.GarmeNex.MSProcessBase;
using Infragistics.Win.UltraWinTabControl;
using Infragistics.Win.UltraWinToolbars;

namespace HostStandIn
{
    public class HostGraph : UserControl, IMSGraph, IMSGraphProcessResults, IMSExtraData, IMSLiveIntermediateProcessResult
    {
        public class ProcessTab
        {
            public UltraTab Tab;
            public Panel Panel;
            public IMSTransformUI UI;
        }

        private readonly Host host;
        private readonly string id;
        private readonly UltraToolbarsManager toolbars = new UltraToolbarsManager();
        private readonly UltraTabControl tabs = new UltraTabControl { Dock = DockStyle.Fill };
        private readonly CheckedListBox list = new CheckedListBox { Dock = DockStyle.Left, Width = 180, CheckOnClick = true };
        private readonly Dictionary<string, IMSProcessResult> results = new Dictionary<string, IMSProcessResult>();

        public readonly AxGsgraph32 GraphControl = new AxGsgraph32 { Dock = DockStyle.Fill };
        public readonly List<NamedIDSet2C1I> Spectra = new List<NamedIDSet2C1I>();
        // The process tabs by tab ID (the process ID).
        public readonly Dictionary<string, ProcessTab> ProcessTabs = new Dictionary<string, ProcessTab>();
        // What StartProcessWithData was handed: that process (the mixture search) is not part of this project.
        public readonly List<KeyValuePair<string, List<NamedIDSet2C1I>>> StartedWithData = new List<KeyValuePair<string, List<NamedIDSet2C1I>>>();

        public HostGraph(Host host, string id, string name, IEnumerable<NamedIDSet2C1I> spectra)
        {
            this.host = host;
            this.id = id;
            Text = name;
            Dock = DockStyle.Fill;
            toolbars.DockWithinContainer = this;
            toolbars.Toolbars.Add(new UltraToolbar("Process") { Text = "Process" });
            toolbars.ToolClick += (sender, e) => RunProcess(e.Tool.Key);
            GraphControl.CurveMenuItemSelected += (sender, e) => RunProcess(host.Processes.Find(p => p.MenuID == e.nMenuID)?.ProcessID);
            UltraTab spectraTab = tabs.Tabs.Add("Spectra", "Spectra");
            spectraTab.TabPage.Controls.Add(GraphControl);
            spectraTab.TabPage.Controls.Add(list);
            Controls.Add(tabs);
            tabs.BringToFront();
            list.ItemCheck += (sender, e) => Spectra[e.Index].Selected = e.NewValue == CheckState.Checked ? CurveSelected.CS_SELECTED : CurveSelected.CS_UNSELECTED;
            list.ContextMenuStrip = new ContextMenuStrip();
            list.ContextMenuStrip.Items.Add("Remove selected spectra", null, (sender, e) => RemoveSpectra(Spectra.FindAll(s => s.Selected == CurveSelected.CS_SELECTED)));
            list.ContextMenuStrip.Items.Add("Rename spectrum...", null, (sender, e) => RenameSpectrum(list.SelectedIndex, HostMainWindow.Prompt("Rename spectrum", list.SelectedItem as string)));
            list.ContextMenuStrip.Items.Add("Copy selected spectra to a new graph", null, (sender, e) => CopyToNewGraph(Spectra.FindAll(s => s.Selected == CurveSelected.CS_SELECTED)));
            list.ContextMenuStrip.Items.Add("Results summary", null, (sender, e) => ShowSummary().Show());
            list.ContextMenuStrip.Items.Add("Process chain...", null, (sender, e) => new HostChainWindow(host, this, host.Processes.Find(p => p.IsChainProcess)).Show());
            list.ContextMenuStrip.Items.Add("Search without display", null, (sender, e) => RunWithoutDisplay(host.Processes.Find(p => p.IsChainProcess)));
            list.ContextMenuStrip.Items.Add("Stop search without display", null, (sender, e) => Headless?.KillNonUIProcessThreadProcessing());
            tabs.strip.ContextMenuStrip = new ContextMenuStrip();
            tabs.strip.ContextMenuStrip.Items.Add("Print...", null, (sender, e) => PrintActiveTab(false));
            tabs.strip.ContextMenuStrip.Items.Add("Print preview...", null, (sender, e) => PrintActiveTab(true));
            tabs.strip.ContextMenuStrip.Items.Add("Send to file...", null, (sender, e) =>
            {
                using (SaveFileDialog dialog = new SaveFileDialog { Filter = "Text files|*.txt" })
                    if (HostStorage.ShowDialog(dialog) == DialogResult.OK)
                        SendActiveTabTo(dialog.FileName);
            });
            tabs.strip.ContextMenuStrip.Items.Add("Close tab", null, (sender, e) => CloseActiveTab());
            tabs.strip.ContextMenuStrip.Items.Add("Show results", null, (sender, e) => ShowStoredResults());
            Enter += (sender, e) => host.ActivePlugin = this;
            AddSpectra(spectra);
        }

        private void AddSpectra(IEnumerable spectra)
        {
            foreach (NamedIDSet2C1I spectrum in spectra)
            {
                Spectra.Add(spectrum);
                host.Storage.Datasets[new Guid(spectrum.dataSetId)] = spectrum.Dataset;
                GraphControl.set_DSHandles(0, spectrum.Dataset);
                list.Items.Add(spectrum.DisplayName, spectrum.Selected == CurveSelected.CS_SELECTED);
            }
        }

        // A click on a process tool: the process's transform UI in its tab (made when missing), then the run.
        public void RunProcess(string processID)
        {
            PEProcessPluginBase process = host.FindProcess(processID);
            if (process == null)
                return;
            host.ActivePlugin = this;
            if (process.CanRunWithPermission && process.CanRun)
                ShowProcess(process).RunTransform();
        }

        public IMSTransformUI ShowProcess(PEProcessPluginBase process)
        {
            ProcessTab tab;
            if (!ProcessTabs.TryGetValue(process.ProcessID, out tab))
            {
                tab = new ProcessTab { UI = host.CreateTransformUI(process), Panel = new Panel { Dock = DockStyle.Fill } };
                tab.Tab = tabs.Tabs.Add(process.ProcessID, process.ProcessDisplayName);
                tab.Tab.TabPage.Controls.Add(tab.Panel);
                ProcessTabs[process.ProcessID] = tab;
            }
            tabs.SelectedTab = tab.Tab;
            tab.UI.Initialize(this, process.ProcessID, process, Spectra, process.CentralTransformParameters);
            tab.UI.ShowTransformUI(tab.Panel);
            return tab.UI;
        }

        // The tab of each process that has results for this graph (the results kept from an earlier run).
        public void ShowStoredResults()
        {
            foreach (PEProcessPluginBase process in host.Processes)
            {
                if (process.ProcessResultID.Length > 0 && !ProcessTabs.ContainsKey(process.ProcessID)
                    && ConfigureResult(process.ProcessResultID, host, id).NumberOfResults > 0)
                    ShowProcess(process);
            }
        }

        // A search with no results panel: its results go to this graph's result, shown when it ends.
        public IMSTransformUI RunWithoutDisplay(PEProcessPluginBase process)
        {
            host.ActivePlugin = this;
            Headless = host.CreateTransformUI(process);
            Headless.Initialize(this, process.ProcessID, process, Spectra, process.CentralTransformParameters);
            Headless.InitializeForLiveIntermediateProcessResult(this);
            Headless.RunTransformWithNoUI();
            return Headless;
        }

        public IMSTransformUI Headless { get; private set; }

        // The results summary of each process result: its table, the column display names and the variable names.
        public Form ShowSummary()
        {
            List<string> lines = new List<string>();
            List<DataTable> tables = new List<DataTable>();
            foreach (IMSProcessResult result in results.Values)
            {
                foreach (KeyValuePair<string, string> name in result.GetColumnDisplayName(System.Globalization.CultureInfo.CurrentUICulture.Name))
                    lines.Add(name.Key + ": " + name.Value);
                lines.Add("Variable names: " + string.Join(", ", result.VariableNames));
                tables.Add(result.SummaryResult);
            }
            return HostMainWindow.TablesWindow("Results summary of " + DisplayName, lines, tables);
        }

        public void CloseTab(string tabID)
        {
            ProcessTab tab;
            if (ProcessTabs.TryGetValue(tabID, out tab))
            {
                ProcessTabs.Remove(tabID);
                tabs.Tabs.Remove(tab.Tab);
                tab.UI.CloseTransformUI(DisplayButton.Close, false);
            }
        }

        // The host's commands on the active process tab's panel: print or preview it, send it to a file, and
        // close the tab (the panel keeps its layout first).
        private Control ActivePanel
        {
            get
            {
                ProcessTab tab;
                return tabs.ActiveTab != null && ProcessTabs.TryGetValue(tabs.ActiveTab.Key, out tab) && tab.Panel.Controls.Count > 0 ? tab.Panel.Controls[0] : null;
            }
        }

        public void PrintActiveTab(bool preview)
        {
            (ActivePanel as IMSPrintReport)?.Print(preview);
        }

        public bool SendActiveTabTo(string fileName)
        {
            IMSReportGenerator report = ActivePanel as IMSReportGenerator;
            return report != null && report.SendTo(new HostSendToTool(), fileName, default(SurfaceType));
        }

        public void CloseActiveTab()
        {
            (ActivePanel as IMSLayout)?.SaveLayout(true, true);
            if (tabs.ActiveTab != null)
                CloseTab(tabs.ActiveTab.Key);
        }

        // The open results panels keep their layout, and each result goes back to its process (on exit).
        public void SaveResults()
        {
            foreach (ProcessTab tab in ProcessTabs.Values)
                foreach (Control control in tab.Panel.Controls)
                    (control as IMSLayout)?.SaveLayout(true, true);
            foreach (IMSProcessResult result in results.Values)
                result.Save(host, id);
        }

        public void RemoveSpectra(List<NamedIDSet2C1I> removed)
        {
            foreach (NamedIDSet2C1I spectrum in removed)
            {
                int index = Spectra.IndexOf(spectrum);
                Spectra.RemoveAt(index);
                list.Items.RemoveAt(index);
                GraphControl.set_DSHandles(GraphControl.get_IndexFromDispatch(spectrum.Dataset), null);
            }
            RemoveSpectraEvent?.Invoke(new ArrayList(removed));
            foreach (NamedIDSet2C1I spectrum in removed)
                foreach (IMSProcessResult result in results.Values)
                    result.DeleteResults(spectrum.dataSetId);
        }

        public void RenameSpectrum(int index, string name)
        {
            if (index < 0 || string.IsNullOrEmpty(name))
                return;
            string oldName = Spectra[index].DisplayName;
            Spectra[index].DisplayName = Spectra[index].Dataset.Alias = name;
            list.Items[index] = name;
            foreach (IMSProcessResult result in results.Values)
                result.ModifyResults(Spectra[index].dataSetId, IDSet2C1IModificationState.MODIFY_STATUS_NAME_CHANGED, name);
            foreach (ProcessTab tab in ProcessTabs.Values)
                tab.UI.SourceGraphRenamed(oldName, name);
        }

        // A new graph with copies of the spectra (same IDs) and their results: GetFilteredResult keeps only the
        // first spectrum's results in the new graph's result, so the further spectra's results are added to them.
        public HostGraph CopyToNewGraph(List<NamedIDSet2C1I> spectra)
        {
            HostGraph graph = new HostGraph(host, Guid.NewGuid().ToString(), "Graph " + (host.Graphs.Count + 1), spectra.ConvertAll(NamedIDSet2C1I.DatasetCopy));
            host.AddGraph(graph);
            foreach (KeyValuePair<string, IMSProcessResult> result in results)
                for (int i = 0; i < spectra.Count; i++)
                {
                    IMSProcessResult copy = graph.ConfigureResult(result.Key, host, graph.ID);
                    if (i == 0)
                        result.Value.GetFilteredResult(graph.ID, spectra[i].dataSetId, copy);
                    else
                        result.Value.GetFilteredResultFromAllGraphPlugin(graph.ID, spectra[i].dataSetId, copy);
                }
            graph.ShowStoredResults();
            return graph;
        }

        #region IMSPlugin
        public string ID { get { return id; } }
        public string DisplayName { get { return Text; } }
        public string ParentID { get { return string.Empty; } }
        public IMSHost HostApplication { get { return host; } }
        #endregion

        #region IMSGraph
        public object ToolbarsManager { get { return toolbars; } }
        // A graph opened from files has the host's graph-window plug-in as its parent.
        public string ParentPluginID { get { return "59e77e27-f9e9-11da-99d7-00142250015e"; } }
        public object ActiveTab { get { return tabs.ActiveTab; } }

        public Panel GetTabPanel(string tabID)
        {
            ProcessTab tab;
            return ProcessTabs.TryGetValue(tabID, out tab) ? tab.Panel : null;
        }

        // Every graph of this host can receive spectra sent to it.
        public bool IsSingleGraphPlugin()
        {
            return false;
        }

        // A process that changed the data (the search) keeps its tab; a setup panel (search for component) closes.
        public void CompleteProcess(string tabID, TransformUIClass uiClass, bool accepted, bool overwrite)
        {
            if (uiClass != TransformUIClass.MANIPULATEUICLASS)
                CloseTab(tabID);
        }

        public void RemoveTab(string processID, string tabKey)
        {
            CloseTab(processID);
        }

        public void StartProcessWithData(string processID, IMSGraph graph, List<NamedIDSet2C1I> spectra)
        {
            StartedWithData.Add(new KeyValuePair<string, List<NamedIDSet2C1I>>(processID, spectra));
            host.SetStatus(processID, processID + " is not part of this host (" + spectra.Count + " spectra handed over)");
        }

        // Names already on the graph get a number.
        public void ValidateNames(ref ArrayList namedIDSet2C1Is)
        {
            foreach (NamedIDSet2C1I spectrum in namedIDSet2C1Is)
            {
                string name = spectrum.DisplayName;
                for (int n = 2; Spectra.Exists(s => s.DisplayName == spectrum.DisplayName); n++)
                    spectrum.DisplayName = name + " (" + n + ")";
            }
        }

        public void AddSpectraEx(ArrayList namedIDSet2C1Is)
        {
            AddSpectra(namedIDSet2C1Is);
        }

        public void SetCurveSelection(ArrayList namedIDSet2C1Is, CurveSelected selection)
        {
            foreach (NamedIDSet2C1I spectrum in namedIDSet2C1Is)
            {
                int index = Spectra.FindLastIndex(s => s.dataSetId == spectrum.dataSetId);
                if (index >= 0)
                    list.SetItemChecked(index, selection == CurveSelected.CS_SELECTED);
            }
        }

        public event RemoveSpectraEventHandler RemoveSpectraEvent;
        #endregion

        #region IMSGraphProcessResults, IMSLiveIntermediateProcessResult
        public IMSProcessResult ProcessResult(string processResultID)
        {
            IMSProcessResult result;
            return results.TryGetValue(processResultID, out result) ? result : null;
        }

        // The graph's result of the process: created once, from the process's results.
        public IMSProcessResult ConfigureResult(string processResultID, IMSHost host, string graphID)
        {
            IMSProcessResult result = ProcessResult(processResultID);
            if (result == null)
            {
                IMSProcess process = this.host.Processes.Find(p => p.ProcessResultID == processResultID);
                result = process.NewProcessResult;
                result.GraphID = graphID;
                result.Load(process.Results);
                results[processResultID] = result;
            }
            return result;
        }

        // The results panel is bound to the result's tables and shows changes itself.
        public void UpdateResultsTab()
        {
        }

        public void DeleteResult(string processResultID, string graphID, string operandID, string keyID)
        {
            ProcessResult(processResultID)?.DeleteResult(graphID, keyID, operandID);
        }

        // The end of a search without a results panel: the results are shown in the graph's tab.
        public void UpdateLiveResults(bool clearResults)
        {
            host.GuiContext.Post(state => ShowStoredResults(), null);
        }
        #endregion
    }
}
