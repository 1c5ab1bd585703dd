// Stand-in for the host application's process-chain window: one step of a process (its chain-mode setup panel,
// the step's parameters in the chain's ProcessSteps / ProcessStepParameters tables, ValidateStep) run on a
// graph with RunTransformEx, showing the equation values, the chain summary and the chain output.
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using System.Windows.Forms;
using Dralaren.GarmeNex.MSInterfaces;
using Dralaren.GarmeNex.MSProcess;
using Dralaren.GarmeNex.MSProcessBase;
using Dralaren.GarmeNex.Support;

namespace HostStandIn
{
    public class HostChainWindow : Form, IMSProcessChain, IMSChainTransformUIOutputSupport
    {
        private readonly Host host;
        private readonly HostGraph graph;
        private readonly PEProcessPluginBase process;
        private readonly IMSTransformUI setupUI;
        private readonly Panel resultsPanel = new Panel { Dock = DockStyle.Fill };
        private readonly TabControl pages = new TabControl { Dock = DockStyle.Fill };

        public readonly string ChainID = Guid.NewGuid().ToString();
        public readonly string InstanceID = Guid.NewGuid().ToString();
        public DataSet ProcessChain { get; private set; }

        public HostChainWindow(Host host, HostGraph graph, PEProcessPluginBase process)
        {
            this.host = host;
            this.graph = graph;
            this.process = process;
            Text = "Process chain: " + process.ProcessDisplayName + " on " + graph.DisplayName;
            Size = new System.Drawing.Size(1100, 760);
            ProcessChain = new DataSet("ProcessChain");
            DataTable steps = ProcessChain.Tables.Add("ProcessSteps");
            steps.Columns.Add("InstanceID");
            steps.Columns.Add("ProcessPluginID");
            steps.Columns.Add("ExecutionOrder", typeof(int));
            DataTable parameters = ProcessChain.Tables.Add("ProcessStepParameters");
            parameters.Columns.Add(ProcessStepParameterIDs.ProcessID);
            parameters.Columns.Add(ProcessStepParameterIDs.Name);
            parameters.Columns.Add(ProcessStepParameterIDs.Value);
            parameters.PrimaryKey = new[] { parameters.Columns[0], parameters.Columns[1] };

            setupUI = host.CreateTransformUI(process);
            setupUI.ProcessChain = this;
            setupUI.Initialize(graph, process.ProcessID, process, graph.Spectra, process.CentralTransformParameters);
            Panel setupPanel = new Panel { Dock = DockStyle.Fill };
            setupUI.ShowTransformUIChainSetup(setupPanel);
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 34 };
            buttons.Controls.Add(new Button { Text = "Save step", AutoSize = true });
            buttons.Controls.Add(new Button { Text = "Run on graph", AutoSize = true });
            buttons.Controls[0].Click += (sender, e) => MessageBox.Show(this, SaveStep());
            buttons.Controls[1].Click += (sender, e) => Run();
            AddPage("Step setup", setupPanel, buttons);
            AddPage("Run results", resultsPanel);
            Controls.Add(pages);
        }

        private void AddPage(string caption, params Control[] controls)
        {
            TabPage page = new TabPage(caption);
            page.Controls.AddRange(controls);
            pages.TabPages.Add(page);
        }

        // OK on the setup: the step's parameters are stored and checked; gives the summary or the refusal.
        public string SaveStep()
        {
            if (!setupUI.ApplyChainSetup())
                return "The setup is not valid.";
            DataTable steps = ProcessChain.Tables["ProcessSteps"], parameters = ProcessChain.Tables["ProcessStepParameters"];
            steps.Clear();
            parameters.Clear();
            DataRow step = steps.Rows.Add(InstanceID, process.ID, 0);
            setupUI.GetChainParameters(InstanceID, parameters);
            string message = string.Empty;
            return process.ValidateStep(ProcessChain, step, ref message) ? setupUI.ParametersSummary : message;
        }

        // Runs the saved step on the graph's selected spectra as a chain-only step, then shows what it gave; a step
        // that ValidateStep refuses is not run, its refusal is shown.
        public IMSTransformUI Run()
        {
            if (ProcessChain.Tables["ProcessStepParameters"].Rows.Count == 0)
                SaveStep();
            string message = string.Empty;
            if (!process.ValidateStep(ProcessChain, ProcessChain.Tables["ProcessSteps"].Rows[0], ref message))
            {
                MessageBox.Show(this, message);
                return null;
            }
            string runID = Guid.NewGuid().ToString();
            List<NamedIDSet2C1I> processing = graph.Spectra.FindAll(s => s.Selected == CurveSelected.CS_SELECTED);
            List<NamedIDSet2C1I> result = new List<NamedIDSet2C1I>();
            bool overwrite;
            IMSTransformUI ui = host.CreateTransformUI(process);
            ui.Initialize(graph, process.ProcessID, process, graph.Spectra, process.CentralTransformParameters);
            ui.Initialize(ProcessChain.Tables["ProcessStepParameters"].Select(ProcessStepParameterIDs.ProcessID + " = '" + InstanceID + "'"));
            ui.ProcessChainRunID = runID;
            ui.ExecutionOrder = 0;
            ui.ShowTransformUI(resultsPanel);
            ui.RunTransformEx(ChainID, runID, 0, "Search step", ref processing, ref result, out overwrite, false);

            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, double[]> values in ui.GetChainValuesForEquationVariables())
                lines.Add(values.Key + ": " + string.Join(", ", values.Value));
            lines.Add("Variable names: " + string.Join(", ", ((IMSProcessChainEquationSupport)process).ChainVariableNames(this, 0)));
            List<DataTable> tables = new List<DataTable> { graph.ProcessResult(process.ProcessResultID).ChainSummaryResult(runID) };
            IMSTransformUIOutputSupport outputSupport = (IMSTransformUIOutputSupport)ui;
            outputSupport.ChainTransformUI = this;
            object output = outputSupport.OutputSupport(processing, true, ui, null);
            foreach (PropertyInfo property in output.GetType().GetProperties())
            {
                object value = property.GetValue(output, null);
                if (value is DataTable && property.Name != "SearchDetails")
                    tables.Add((DataTable)value);
                else if (value is GraphOutput)
                    lines.Add(property.Name + ": " + string.Join(", ", ((GraphOutput)value).Spectra.ConvertAll(s => s.DisplayName)));
            }
            // A details table is one spectrum's: each spectrum's own output gives it.
            foreach (NamedIDSet2C1I spectrum in processing)
            {
                object own = outputSupport.OutputSupport(new List<NamedIDSet2C1I> { spectrum }, true, ui, null);
                if (own.GetType().GetProperty("SearchDetails").GetValue(own, null) is DataTable details)
                {
                    details.TableName += " " + spectrum.DisplayName;
                    tables.Add(details);
                }
            }
            HostMainWindow.TablesWindow("Chain run " + runID, lines, tables).Show(this);
            return ui;
        }

        public IMSGraph GraphPlugin(List<NamedIDSet2C1I> chainGraphSpectra, bool topLevelGraph)
        {
            return graph;
        }
    }
}
