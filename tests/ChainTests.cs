/*
 * End-to-end tests of the search plug-in run as a process-chain step and as a run without the
 * results panel. Each test builds a TestHost and finds the plug-in with Search. Most tests then
 * set up a step in a HostChainWindow, save it and run it. They check the returned IMSTransformUI,
 * the run window it opens and the tables of the graph's "Search" result. UI work happens inside
 * Ui.Run, and background searches are awaited with Ui.WaitFor between those calls, because such a
 * search needs the UI thread that Ui.Run holds. The last step of each Ui.Run closes the forms and
 * disposes the window it opened.
 */
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Soap;
using System.Windows.Forms;
using Dralaren.GarmeNex.MSInterfaces;
using Dralaren.GarmeNex.MSProcessBase;
using Dralaren.GarmeNex.MSSearchProcess;
using HostStandIn;
using Infragistics.Win.UltraWinEditors;
using Infragistics.Win.UltraWinGrid;
using Xunit;

namespace Tests
{
    /// <summary>The search as a process-chain step (H1) and the search with no results panel (H2).</summary>
    public class ChainTests
    {
        /// <summary>
        /// Compared exactly in three places: SaveStep's return, the message from ValidateStep, and
        /// the text of the dialog that Run shows.
        /// </summary>
        const string NoLibrary = "No library is included in the search.";

        /// <summary>
        /// Every test reaches the search plug-in here: it is the first of the host's processes
        /// whose IsChainProcess is true.
        /// </summary>
        static PEProcessPluginBase Search(TestHost t) { return t.Host.Processes.Find(p => p.IsChainProcess); }

        /// <summary>
        /// Walks the control tree depth first, a parent before its children, and also yields nested
        /// matches such as a grid inside a panel. First and Single in the callers therefore see
        /// controls in that order.
        /// </summary>
        static IEnumerable<T> All<T>(Control parent) where T : Control
        {
            foreach (Control c in parent.Controls)
            {
                if (c is T) yield return (T)c;
                foreach (T inner in All<T>(c)) yield return inner;
            }
        }

        // The chain window with the step set up as the user does it: the workspace's library ticked in the step's
        // library grid (it stays excluded in the workspace) and the number of hits set.
        static HostChainWindow Step(TestHost t, bool include, int hits = 10)
        {
            var w = new HostChainWindow(t.Host, t.Graph, Search(t));
            // Only the first row of the first grid with an "Include" column is set, so a step
            // built here includes exactly that one library.
            All<UltraGrid>(w).First(g => g.Rows.Band.Columns.Exists("Include")).Rows[0].Cells["Include"].Value = include;
            All<UltraNumericEditor>(w).First(e => e.Name == "DisplayHitsSpinner").Value = hits;
            return w;
        }

        static Form RunWindow(IMSTransformUI ui)
        {
            // Last takes the most recently opened form with the title if several match, and it
            // throws if none does, so a run that opened no window fails the test here.
            return Application.OpenForms.Cast<Form>().Last(f => f.Text == "Chain run " + ui.ProcessChainRunID);
        }

        /// <summary>
        /// Throws if the graph has no "Search" result yet, so callers use it only after a run has
        /// finished.
        /// </summary>
        static DataTable Hits(TestHost t) { return t.Graph.ProcessResult("Search").Result.Tables["SearchBestHits"]; }

        [Fact]
        public void ChainStepSavedRestoredAndRunGivesItsResults()
        {
            // The graph holds two spectra, Sample and Component, so every per-spectrum check below
            // expects two entries in that order.
            using (var t = new TestHost(null, TestHost.Data("Sample.txt"), TestHost.Data("Component.txt")))
                Ui.Run(() =>
                {
                    var w = Step(t, true, 2);
                    // The saved step's summary reflects the setup: hits 2 from the spinner and the
                    // library ticked in the step's grid.
                    Assert.Equal("Range: overlap, Hits: 2, Blank regions: none, Libraries: Library 1", w.SaveStep());
                    IMSTransformUI ui = w.Run();
                    // The third argument rounds both values to six decimal places before
                    // comparing, so a score of 0.9999996 passes as 1.
                    Assert.Equal(1, ui.GetChainValuesForEquationVariables()["Search Score"][0], 6);
                    Form shown = RunWindow(ui);
                    string[] lines = All<TextBox>(shown).Single().Lines;
                    Assert.Contains("Variable names: Search Score", lines);
                    Assert.Contains("SearchGraphOutput: Sample, Component", lines);
                    Assert.Contains("UserGraphOutput: Sample, Component", lines);
                    // ToDictionary throws on a repeated key, so each grid in the run window must
                    // show a table with its own name.
                    var tables = All<DataGridView>(shown).Select(g => (DataTable)g.DataSource).ToDictionary(x => x.TableName);
                    DataRow summary = tables["SummaryResults"].Rows[0];
                    Assert.Equal("Polyester", summary["Best Hit"]);
                    Assert.Equal(ui.ProcessChainRunID, summary["ProcessChainRunID"]);
                    // One best-hit row per searched spectrum, in spectrum order, although two hits
                    // per spectrum were asked for.
                    Assert.Equal(new[] { "Polyester", "Acetone" }, tables["SearchBestHits"].Rows.Cast<DataRow>().Select(r => r["HitSpectrumID"]));
                    // Each spectrum's details, found by its own best-hit row.
                    Assert.Equal(new[] { "Polyester", "Acetone" }, new[] { "Sample", "Component" }.Select(s => tables["SearchDetails " + s].Rows[0]["HitSpectrumID"]));
                    shown.Close();
                    w.Dispose();
                });
        }

        [Fact]
        public void SearchWithoutDisplayFillsTheGraphsResult()
        {
            using (var t = new TestHost())
            {
                IMSTransformUI ui = null;
                Ui.Run(() =>
                {
                    t.Host.Storage.GetDataTable("Libraries").Rows[0]["Include"] = true;
                    // Only the workspace's library table is changed here; no chain window is
                    // involved, so the run uses the workspace's included library.
                    ui = t.Graph.RunWithoutDisplay(Search(t));
                    // It loads its references through the UI thread, which this call holds.
                    Assert.True(ui.IsNonUIProcessThreadProcessing());
                });
                // Waits outside Ui.Run so the UI thread is free for the search. The check also
                // needs the graph to have gained exactly one process tab, and a false result from
                // WaitFor fails the test.
                Assert.True(Ui.WaitFor(() => !ui.IsNonUIProcessThreadProcessing() && t.Graph.ProcessTabs.Count == 1));
                Ui.Run(() =>
                {
                    DataRow hit = Hits(t).Rows.Cast<DataRow>().Single();
                    Assert.Equal("Polyester", hit["HitSpectrumID"]);
                    // Compared as text, so a correlation that prints as anything but "1", for
                    // example "0.9999", fails.
                    Assert.Equal("1", hit["HitCorrelation"].ToString());
                    Assert.Equal(4, t.Graph.ProcessResult("Search").Result.Tables["SearchDetails"].Rows.Count);
                    // The cast needs the returned UI to be the plug-in's PESearchTransformUI.
                    // IsProcessing must be false once the background run has ended.
                    Assert.False(((PESearchTransformUI)ui).IsProcessing);
                });
            }
        }

        [Fact]
        public void StoppedSearchWithoutDisplayEndsAndTheNextSearchCompletes()
        {
            using (var t = new TestHost())
            {
                IMSTransformUI ui = null;
                Ui.Run(() =>
                {
                    t.Host.Storage.GetDataTable("Libraries").Rows[0]["Include"] = true;
                    ui = t.Graph.RunWithoutDisplay(Search(t));
                    // The search is stopped inside the same Ui.Run that started it, before the UI
                    // thread is released to it.
                    ui.KillNonUIProcessThreadProcessing();
                });
                // The stopped search ends at its own checks, as a search ends: the graph's live result is updated.
                Assert.True(Ui.WaitFor(() => !ui.IsNonUIProcessThreadProcessing() && t.Graph.ProcessTabs.Count == 1));
                Ui.Run(() => ui = t.Graph.RunWithoutDisplay(Search(t)));
                // Two rows are expected: the stopped run still wrote one, and the second run
                // appends its own.
                Assert.True(Ui.WaitFor(() => !ui.IsNonUIProcessThreadProcessing() && Hits(t).Rows.Count == 2));
                // Row 1 is the second run's hit, so rows are appended in run order.
                Ui.Run(() => Assert.Equal("Polyester", Hits(t).Rows[1]["HitSpectrumID"]));
            }
        }

        [Fact]
        public void ValidateStepRefusesAStepWithoutAnIncludedLibrary()
        {
            using (var t = new TestHost())
                Ui.Run(() =>
                {
                    var w = Step(t, false);
                    Assert.Equal(NoLibrary, w.SaveStep());
                    // The dialog count is taken first, so Skip and Single check that this Run
                    // showed exactly one dialog.
                    int shown = Ui.Dialogs.Count;
                    Assert.Null(w.Run());
                    // The recorded dialog is a bar followed by the message, so its part before the
                    // bar is empty.
                    Assert.Equal("|" + NoLibrary, Ui.Dialogs.Skip(shown).Single());
                    // Nothing ran: the graph has no search result.
                    Assert.Null(t.Graph.ProcessResult("Search"));
                    // A step whose libraries were never stored.
                    DataSet chain = w.ProcessChain;
                    // Find with two values needs the table's primary key on the step ID and the
                    // parameter name. Delete marks the row deleted, so ValidateStep sees no stored
                    // Libraries parameter and gives the same message as for an empty selection.
                    chain.Tables["ProcessStepParameters"].Rows.Find(new object[] { w.InstanceID, "Libraries" }).Delete();
                    string message = "";
                    Assert.False(Search(t).ValidateStep(chain, chain.Tables["ProcessSteps"].Rows[0], ref message));
                    Assert.Equal(NoLibrary, message);
                    w.Dispose();
                });
        }

        // A value that a step's libraries row can hold but the step never writes: any type but the libraries table.
        [System.Serializable]
        class Stored : IDeserializationCallback
        {
            /// <summary>
            /// Static and never reset: it is set only when a formatter deserializes a Stored and
            /// calls the callback, so it stays false unless something reads the foreign value.
            /// </summary>
            public static bool Read;
            public void OnDeserialization(object sender) { Read = true; }
        }

        [Fact]
        public void StepLibrariesOfAnotherTypeAreNotRead()
        {
            using (var t = new TestHost())
                Ui.Run(() =>
                {
                    var w = Step(t, true);
                    w.SaveStep();
                    var stream = new MemoryStream();
                    // The SOAP XML of a Stored object is written as UTF-8 text into the Value
                    // cell, where the saved step keeps its libraries.
                    new SoapFormatter().Serialize(stream, new Stored());
                    DataSet chain = w.ProcessChain;
                    chain.Tables["ProcessStepParameters"].Rows.Find(new object[] { w.InstanceID, "Libraries" })["Value"] = System.Text.Encoding.UTF8.GetString(stream.ToArray());
                    string message = "";
                    // Validation refuses the step as having no library. Read staying false shows
                    // the foreign type was never deserialized.
                    Assert.False(Search(t).ValidateStep(chain, chain.Tables["ProcessSteps"].Rows[0], ref message));
                    Assert.Equal(NoLibrary, message);
                    Assert.False(Stored.Read);
                    w.Dispose();
                });
        }

        [Fact]
        public void StepLibrariesAreEncodedAndDecodedInAnotherWorkspace()
        {
            DataTable saved = null;
            string libraryID = null;
            using (var t = new TestHost())
                Ui.Run(() =>
                {
                    var w = Step(t, true);
                    w.SaveStep();
                    // A copy of the saved parameters, taken before the window is disposed, feeds
                    // the second workspace below.
                    saved = w.ProcessChain.Tables["ProcessStepParameters"].Copy();
                    libraryID = t.Host.Storage.GetDataTable("Libraries").Rows[0]["ID"].ToString();
                    // The step's setup opened again shows the step's libraries, not the workspace's.
                    IMSTransformUI again = t.Host.CreateTransformUI(Search(t));
                    again.ProcessChain = w;
                    again.Initialize(t.Graph, Search(t).ProcessID, Search(t), t.Graph.Spectra, Search(t).CentralTransformParameters);
                    // The step's library name ends the summary, so the reopened setup was filled
                    // from the step stored in w, not from the workspace.
                    Assert.EndsWith("Libraries: Library 1", again.ParametersSummary);
                    w.Dispose();
                });
            // A new workspace knows its own library under another ID: the step's library is added to it, excluded.
            using (var t = new TestHost())
                Ui.Run(() =>
                {
                    var w = new HostChainWindow(t.Host, t.Graph, Search(t));
                    // The new window's step gets its own ProcessSteps row, with the plug-in's ID,
                    // before any parameters are attached to it.
                    w.ProcessChain.Tables["ProcessSteps"].Rows.Add(w.InstanceID, Search(t).ID, 0);
                    foreach (DataRow r in saved.Rows)
                        w.ProcessChain.Tables["ProcessStepParameters"].Rows.Add(w.InstanceID, r[1], r[2]);
                    IMSTransformUI ui = w.Run();
                    DataRow added = t.Host.Storage.GetDataTable("Libraries").Rows.Find(libraryID);
                    // The library is found under the first workspace's ID, so the run added it,
                    // and it stays excluded in this workspace.
                    Assert.False((bool)added["Include"]);
                    DataRow hit = Hits(t).Rows.Cast<DataRow>().Single();
                    // The run still searched that library, because the step includes it.
                    Assert.Equal(libraryID, hit["LibraryID"]);
                    Assert.Equal("Polyester", hit["HitSpectrumID"]);
                    RunWindow(ui).Close();
                    w.Dispose();
                });
        }

        [Fact]
        public void ChainSummaryHoldsTheRunsChainOnlySteps()
        {
            using (var t = new TestHost())
                Ui.Run(() =>
                {
                    var w = Step(t, true);
                    w.SaveStep();
                    // Two runs of the same saved step, each with its own ProcessChainRunID.
                    IMSTransformUI first = w.Run(), second = w.Run();
                    // A step whose results are shown in the graph's results panel is no chain-only step.
                    IMSTransformUI shown = t.Graph.ShowProcess(Search(t));
                    shown.Initialize(w.ProcessChain.Tables["ProcessStepParameters"].Select());
                    var spectra = t.Graph.Spectra.ToList();
                    var results = new List<NamedIDSet2C1I>();
                    bool overwrite;
                    // A run in the results panel, under the run ID "shown run", with the same
                    // parameters. It adds a third best-hit row but no chain-only step.
                    Assert.True(shown.RunTransformEx(w.ChainID, "shown run", 0, "Shown step", ref spectra, ref results, out overwrite, true));
                    Assert.Equal(3, Hits(t).Rows.Count);

                    IMSProcessResult result = t.Graph.ProcessResult("Search");
                    DataTable summary = result.ChainSummaryResult(first.ProcessChainRunID);
                    Assert.Equal(first.ProcessChainRunID, summary.Rows.Cast<DataRow>().Single()["ProcessChainRunID"]);
                    // Each run's summary is taken separately: the first run's columns carry no
                    // suffix, so it has no "ProcessChainRunID_1" column.
                    Assert.False(summary.Columns.Contains("ProcessChainRunID_1"));
                    summary = result.ChainSummaryResult(second.ProcessChainRunID);
                    // The second run's columns end in "_1", so the suffix counts chain runs in
                    // order.
                    Assert.Equal(second.ProcessChainRunID, summary.Rows.Cast<DataRow>().Single()["ProcessChainRunID_1"]);
                    // A run shown in the results panel gets an empty summary, with no columns at
                    // all.
                    Assert.Equal(0, result.ChainSummaryResult("shown run").Columns.Count);
                    // A step run on the graph's search regions is a components search, named so in the summary.
                    t.SearchRegions(1800, 1000);
                    IMSTransformUI third = w.Run();
                    summary = result.ChainSummaryResult(third.ProcessChainRunID);
                    // The third chain run gets the suffix "_2", and because it ran on the graph's
                    // search regions, the column is also labelled as a components search.
                    Assert.Equal("Polyester", summary.Rows.Cast<DataRow>().Single()["Best Hit_2 (Components Search)"]);
                    RunWindow(first).Close();
                    RunWindow(second).Close();
                    RunWindow(third).Close();
                    w.Dispose();
                });
        }
    }
}
