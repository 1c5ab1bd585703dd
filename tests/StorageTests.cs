/*
 * Runs whole sessions of the host on a user data folder and checks what the search plugin stores
 * and restores, and how results behave across sessions and graphs. The checks cover best hits,
 * details, the results grid layout, and how results follow spectra through rename, removal and
 * copy to another graph. Session shows the main window, runs the body, always ends with the host's
 * exit and returns the folder so the next Session can start from it. Search includes every
 * library, starts the process on a graph and waits for a given number of results. With two
 * spectrum files, 2 best hits and 8 details mean four hits per spectrum.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using Dralaren.GarmeNex.MSInterfaces;
using Dralaren.GarmeNex.MSSearchProcess;
using Dralaren.GarmeNex.Support;
using HostStandIn;
using Infragistics.Win.UltraWinGrid;
using Xunit;

namespace Tests
{
    // Results and layouts kept across sessions (P1), results that follow their spectra (R5), the results
    // summary (R6), and the rules they rest on.
    public class StorageTests
    {
        /// <summary>
        /// Looked up by type, so it does not depend on plugin order.
        /// </summary>
        static PESearchProcessPlugin Plugin(TestHost t) { return (PESearchProcessPlugin)t.Host.Processes.Find(p => p is PESearchProcessPlugin); }

        // A session of the program on the user data folder (a new one when null), shown, ended by the host's exit.
        // A save that never ends fails the test: clearing the storage's search tables from here lets the UI go on.
        static string Session(string folder, Action<TestHost> body, params string[] files)
        {
            // The file names are turned into data paths, and their spectra appear on the graph
            // under those names.
            var t = new TestHost(folder, files.Select(TestHost.Data).ToArray());
            try
            {
                Ui.Run(() => t.Host.MainWindow.Show());
                body(t);
            }
            finally
            {
                // The exit runs on a worker so this thread can keep watching it.
                Task exit = Task.Run(() => t.Exit());
                // ended records whether the exit finished within 30 seconds; the loop below waits
                // for it either way.
                bool ended = exit.Wait(30000);
                while (!exit.Wait(100))
                    foreach (string name in new[] { "SearchSource", "SearchDetails" })
                        try { t.Host.Storage.GetDataTable(name).AcceptChanges(); } catch (Exception) { }
                // The assert comes after the loop, so even a failing test leaves the host fully
                // exited.
                Assert.True(ended, "the save did not end");
            }
            // The folder is returned so the next session can reuse it.
            return t.UserData;
        }

        // Search > Search spectra on the graph with every library included; the graph's result once it has n rows.
        static IMSProcessResult Search(TestHost t, HostGraph graph, int n)
        {
            var plugin = Plugin(t);
            Ui.Run(() =>
            {
                foreach (DataRow row in t.Host.Storage.GetDataTable("Libraries").Rows)
                    row["Include"] = true;
                // Every library row is included first, then the search process starts on the given
                // graph.
                graph.RunProcess(plugin.ProcessID);
            });
            // Both conditions must hold, an idle plugin and n results on the graph; the
            // null-conditional covers a graph that has no Search result yet.
            Assert.True(Ui.WaitFor(() => !plugin.IsProcessing && graph.ProcessResult("Search")?.NumberOfResults == n));
            return graph.ProcessResult("Search");
        }

        // The results panel's grid of search rows.
        static UltraGrid ResultsGrid(HostGraph graph)
        {
            Control display = graph.ProcessTabs["59e77e3e-f9e9-11da-99d7-00142250015e"].Panel.Controls[0];
            // The results display is the first control on the graph's process tab with this key,
            // and its private resultsGrid field holds the grid.
            return (UltraGrid)typeof(PESearchProcessDisplay).GetField("resultsGrid", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(display);
        }

        static string[] Column(DataTable table, string column, string filter = "")
        {
            // Rows are ordered by SearchID so the arrays compare in a stable order; values become
            // strings, so numbers compare as text, as with the correlation "1".
            return table.Select(filter, "SearchID").Select(r => r[column].ToString()).ToArray();
        }

        [Fact]
        public void P1_ResultsAndLayoutAreBackAfterRestart()
        {
            string folder = Session(null, t =>
            {
                Search(t, t.Graph, 1);
                // A results column widened to 333, a width the later sessions must see again.
                Ui.Run(() => ResultsGrid(t.Graph).DisplayLayout.Bands[0].Columns["HitSpectrumID"].Width = 333);
            });
            // Twice, each start saving again what it loaded; the second also removes the spectrum, whose results stay gone.
            for (int run = 0; run < 2; run++)
                Session(folder, t =>
                {
                    var result = t.Graph.ProcessResult("Search");
                    // One best hit, Polyester, with four detail rows survives each restart.
                    Assert.Equal(new[] { "Polyester" }, Column(result.Result.Tables["SearchBestHits"], "HitSpectrumID"));
                    Assert.Equal(4, result.Result.Tables["SearchDetails"].Rows.Count);
                    Ui.Run(() =>
                    {
                        Assert.Equal(1, ResultsGrid(t.Graph).Rows.Count);
                        // A height over 100 is taken to mean the grid is shown, not collapsed.
                        Assert.True(ResultsGrid(t.Graph).Height > 100, "the results grid is shown");
                        UltraGridColumn column = ResultsGrid(t.Graph).DisplayLayout.Bands[0].Columns["HitSpectrumID"];
                        // The width and the Best Hit caption come back with the layout.
                        Assert.Equal(new object[] { 333, "Best Hit" }, new object[] { column.Width, column.Header.Caption });
                        if (run == 1)
                            t.Graph.RemoveSpectra(t.Graph.Spectra.ToList());
                    });
                });
            Session(folder, t =>
            {
                // The spectrum was removed in the last run, so this start has neither results nor
                // details for it.
                Assert.Equal(0, t.Graph.ProcessResult("Search").NumberOfResults);
                Assert.Equal(0, t.Graph.ProcessResult("Search").Result.Tables["SearchDetails"].Rows.Count);
            });
        }

        [Fact]
        public void R5_ResultsFollowRemovedRenamedAndCopiedSpectra()
        {
            Session(null, t =>
            {
                var result = Search(t, t.Graph, 2);
                var spectra = t.Graph.Spectra.ToList();
                HostGraph copy = Ui.Run(() => t.Graph.CopyToNewGraph(spectra));
                DataTable copied = copy.ProcessResult("Search").Result.Tables["SearchBestHits"];
                Assert.Equal(new[] { "Sample", "Component" }, Column(copied, "Name(ID)"));
                Assert.Equal(new[] { copy.ID, copy.ID }, Column(copied, "GraphID"));
                // Copying both spectra to a new graph copies their results under the copy's ID:
                // two best hits and eight details.
                Assert.Equal(8, copy.ProcessResult("Search").Result.Tables["SearchDetails"].Select("GraphID = '" + copy.ID + "'").Length);

                Ui.Run(() => t.Graph.RenameSpectrum(0, "Renamed"));
                DataTable hits = result.Result.Tables["SearchBestHits"];
                Assert.Equal(new[] { "Renamed", "Component" }, Column(hits, "Name(ID)"));
                // Renaming a spectrum in the source graph renames its best hit there and leaves
                // the name in the copy unchanged.
                Assert.Equal(new[] { "Sample", "Component" }, Column(copied, "Name(ID)"));

                Ui.Run(() => t.Graph.RemoveSpectra(new List<NamedIDSet2C1I> { t.Graph.Spectra[0] }));
                Assert.Equal(new[] { spectra[1].dataSetId }, Column(hits, "Operand"));
                Assert.Equal(4, result.Result.Tables["SearchDetails"].Rows.Count);
                // Removing the first spectrum leaves one best hit, for the second spectrum's data
                // set, and four details, while the copy keeps its two results.
                Assert.Equal(2, copy.ProcessResult("Search").NumberOfResults);
            }, "Sample.txt", "Component.txt");
        }

        [Fact]
        public void R6_SummaryListsTheResultsWithDisplayNamesAndVariables()
        {
            Session(null, t =>
            {
                Search(t, t.Graph, 2);
                Ui.Run(() =>
                {
                    using (Form summary = t.Graph.ShowSummary())
                    {
                        // The table is the data source of the grid on the first tab page; the text
                        // box holds the column descriptions and variable names.
                        var table = (DataTable)summary.Controls.OfType<TabControl>().Single().TabPages[0].Controls.OfType<DataGridView>().Single().DataSource;
                        string text = summary.Controls.OfType<TextBox>().Single().Text;
                        Assert.Equal(new[] { "Sample", "Component" }, table.Rows.Cast<DataRow>().Select(r => r["Name"]));
                        Assert.Equal(new[] { "Polyester", "Acetone" }, table.Rows.Cast<DataRow>().Select(r => r["Best Hit"]));
                        Assert.Contains("HitCorrelation: Correlation", text);
                        Assert.Contains("Name(ID): Name", text);
                        Assert.Contains("Variable names: Best Hit Correlation", text);
                    }
                    // A search over the set range gets columns of its own beside the overlap search.
                    Plugin(t).CentralTransformParameters["UseOverlap"] = new Parameter("UseOverlap", false);
                });
                // With overlap off, a second search of the same two spectra raises the count to
                // four results.
                var result = Search(t, t.Graph, 4);
                // Row 0 of the summary shows the overlap search under Range and the set range,
                // 4000 - 1000, under Range_1.
                Ui.Run(() => Assert.Equal(new[] { "Overlap", "4000 - 1000" }, new[] { "Range", "Range_1" }.Select(c => result.SummaryResult.Rows[0][c].ToString())));
            }, "Sample.txt", "Component.txt");
        }

        [Fact]
        public void BestHitIsRebuiltOnLoadFromTheDetailRowOfItsGraph()
        {
            string copyID = null, shown = null;
            string folder = Session(null, t =>
            {
                Search(t, t.Graph, 1);
                HostGraph copy = Ui.Run(() => t.Graph.CopyToNewGraph(t.Graph.Spectra.ToList()));
                copyID = copy.ID;
                // "Set as result" on the copy: Acetone, not the top hit, becomes its best hit.
                DataRow acetone = Ui.Run(() => copy.ProcessResult("Search").Result.Tables["SearchDetails"].Select("HitSpectrumID = 'Acetone'")[0]);
                // shown keeps Acetone's correlation as text, for comparing after the restart.
                shown = acetone["HitCorrelation"].ToString();
                // The copy's best hit for search 0 of the source spectrum is replaced by the
                // Acetone detail row.
                Ui.Run(() => copy.ProcessResult("Search").ModifyBestHitResult("0", t.Graph.Spectra[0].dataSetId, acetone));
            });
            Session(folder, t =>
            {
                DataTable hits = Plugin(t).Results.Tables["SearchBestHits"];
                string[] columns = { "HitSpectrumID", "HitCorrelation", "ReferenceID" };
                Assert.Equal(new[] { "Polyester", "1", "Polyester.txt#0" }, columns.Select(c => Column(hits, c, "GraphID = '" + t.Graph.ID + "'")[0]));
                // After the restart each graph's best hit is rebuilt from its own details: the
                // original keeps Polyester with correlation 1, and the copy keeps Acetone.
                Assert.Equal(new[] { "Acetone", shown, "Acetone.txt#0" }, columns.Select(c => Column(hits, c, "GraphID = '" + copyID + "'")[0]));
            });
        }

        [Fact]
        public void FilteredCopyIsRenumberedWhenItsKeysExistAndUpsertDropsTheRest()
        {
            Session(null, t =>
            {
                var result = Search(t, t.Graph, 1);
                HostGraph copy = Ui.Run(() => t.Graph.CopyToNewGraph(t.Graph.Spectra.ToList()));
                var target = copy.ProcessResult("Search");
                string operand = t.Graph.Spectra[0].dataSetId;
                Ui.Run(() =>
                {
                    // The copy already holds these keys, so the copied best hit is renumbered
                    // beside the existing one, giving SearchIDs 0 and 1.
                    Assert.True(result.GetFilteredResultFromAllGraphPlugin(copy.ID, operand, target));
                    DataTable hits = target.Result.Tables["SearchBestHits"], details = target.Result.Tables["SearchDetails"];
                    Assert.Equal(new[] { "0", "1" }, Column(hits, "SearchID"));
                    // The copied details get new RowIDs as well, eight distinct in all.
                    Assert.Equal(8, details.Rows.Cast<DataRow>().Select(r => r["RowID"]).Distinct().Count());
                    foreach (DataRow hit in hits.Rows)
                        Assert.Equal(new[] { "Acetone", "Polyester", "Polystyrene", "Water" },
                                     hit.GetChildRows("SearchHits").Select(r => (string)r["HitSpectrumID"]).OrderBy(n => n));
                    // All copied details carry the copy's GraphID.
                    Assert.Equal(new[] { copy.ID }, details.Rows.Cast<DataRow>().Select(r => (string)r["GraphID"]).Distinct());

                    Assert.True(result.GetFilteredResult(copy.ID, operand, target));
                    Assert.Equal(new[] { "0" }, Column(hits, "SearchID"));
                    // GetFilteredResult replaces instead of adding, leaving one best hit and four
                    // details.
                    Assert.Equal(4, details.Rows.Count);
                });
            });
        }

        [Fact]
        public void SummaryKeepsEachSearchOfASourceInItsOwnColumns()
        {
            Session(null, t =>
            {
                Search(t, t.Graph, 2);
                // A region search of both spectra, as the component panel starts it.
                Ui.Run(() => t.SearchRegions(1800, 1000));
                // Search here starts the plain search again and waits until the result holds four
                // results.
                var result = Search(t, t.Graph, 4);
                string[] columns = { "Name", "Range", "Best Hit", "Range (Components Search)", "Best Hit (Components Search)" };
                Ui.Run(() =>
                {
                    DataTable summary = result.SummaryResult;
                    Assert.Equal(new[] { "Sample", "Overlap", "Polyester", "1800 - 1000", "Polyester" }, columns.Select(c => summary.Rows[0][c].ToString()));
                    // Each source row has separate columns for the plain search and for the
                    // component search.
                    Assert.Equal(new[] { "Component", "Overlap", "Acetone", "1800 - 1000", "Polyester" }, columns.Select(c => summary.Rows[1][c].ToString()));
                    // One source left: the summary of a single source.
                    t.Graph.RemoveSpectra(t.Graph.Spectra.Take(1).ToList());
                    summary = result.SummaryResult;
                    Assert.Equal(1, summary.Rows.Count);
                    // After Sample is removed, the summary is rebuilt with only Component's row
                    // and the same columns.
                    Assert.Equal(new[] { "Component", "Overlap", "Acetone", "1800 - 1000", "Polyester" }, columns.Select(c => summary.Rows[0][c].ToString()));
                });
            }, "Sample.txt", "Component.txt");
        }

        [Fact]
        public void LibraryExistenceCheckComparesTheType()
        {
            using (var t = new TestHost())
                Ui.Run(() =>
                {
                    DataTable libraries = t.Host.Storage.GetDataTable("Libraries");
                    string path = (string)libraries.Rows[0]["Path"];
                    Assert.True(PESearchProcessPlugin.ExistsInTable(libraries, (LibraryType)libraries.Rows[0]["LibraryType"], "Path", path));
                    // ExistsInTable matches both the column value and the library type, so the
                    // same path with LibraryGC is not found.
                    Assert.False(PESearchProcessPlugin.ExistsInTable(libraries, LibraryType.LibraryGC, "Path", path));
                });
        }

        [Fact]
        public void AStoredLibraryRemovedInTheNextSessionLeavesTheSearchToTheOthers()
        {
            string folder = Session(null, t => Ui.Run(() =>
            {
                DataTable libraries = t.Host.Storage.GetDataTable("Libraries");
                DataRow extra = libraries.NewRow();
                extra["ID"] = Guid.NewGuid().ToString(); extra["Name"] = "Extra"; extra["Path"] = TestHost.Data("Extra.spl");
                extra["Include"] = true; extra["ReadOnly"] = false;
                // The first session stores a second library, Extra.spl, included and writable,
                // next to the global one.
                libraries.Rows.Add(extra);
            }));
            Session(folder, t =>
            {
                var plugin = Plugin(t);
                Ui.Run(() =>
                {
                    // The setup panel's Remove of the stored global library, then Search spectra.
                    DataRow global = t.Host.Storage.GetDataTable("Libraries").Select("Name = 'Library 1'")[0];
                    // SearchSetupBeforeRemoveLibrary is raised directly with the stored global
                    // row, the step the panel's Remove goes through.
                    t.Host.FireSynch(this, new SynchEventArgs("SearchSetupBeforeRemoveLibrary", global));
                    // The search starts in the same UI step, right after the removal.
                    t.Graph.RunProcess(plugin.ProcessID);
                });
                Assert.True(Ui.WaitFor(() => !plugin.IsProcessing && t.Graph.ProcessResult("Search")?.NumberOfResults == 1));
                // The search still ends with one result, and its details hold only Hexane and
                // Methanol now that the global library is gone.
                Assert.Equal(new[] { "Hexane", "Methanol" }, t.Graph.ProcessResult("Search").Result.Tables["SearchDetails"].Rows.Cast<DataRow>().Select(r => (string)r["HitSpectrumID"]).OrderBy(n => n));
            });
        }
    }
}
