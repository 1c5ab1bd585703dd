/*
 * Drives the component-search setup panel inside a test host on the UI thread. It reaches the
 * panel's private buttons, grids, graphs and tables by reflection and feeds mouse events straight
 * to the controls. C1 to C3 open the panel from the graph's toolbar, add Component.txt through a
 * hooked file dialog, and check which regions stay included, how they are labelled and how their
 * markers are coloured. C4 runs the whole search against two library files written to a temporary
 * folder. The last two tests build a bare panel with only its tables configured and call its peak
 * matching and peak region setup directly.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using AxGSGRAPH32Lib;
using Dralaren.GarmeNex.MSInterfaces;
using Dralaren.GarmeNex.MSSearchProcess;
using HostStandIn;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win.UltraWinToolbars;
using Xunit;

namespace Tests
{
    // Search for component (C1-C4) on the sample (bands at 2960, 1740, 1240, 1100) with Component.txt (its 1740 band).
    public class ComponentTests
    {
        /// <summary>
        /// Covers public and non-public instance members, so F and Call reach private fields and
        /// protected handlers such as OnMouseDown; a private field declared only on a base class is
        /// not found this way.
        /// </summary>
        const BindingFlags All = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
        static T F<T>(object o, string name) => (T)o.GetType().GetField(name, All).GetValue(o);
        /// <summary>
        /// Call takes the first method with the given name and argument count, so overloads with
        /// equal counts are not told apart.
        /// </summary>
        static object Call(object o, string name, params object[] args) =>
            o.GetType().GetMethods(All).First(m => m.Name == name && m.GetParameters().Length == args.Length).Invoke(o, args);

        // The test on the UI thread, the host's window shown with the files (the sample by default).
        static void With(Action<TestHost> body, params string[] files)
        {
            // The host is disposed once the body has returned on the UI thread, also when an
            // assertion in it throws.
            using (var t = new TestHost(null, files))
                Ui.Run(() => { t.Host.MainWindow.Show(); body(t); });
        }

        /// <summary>
        /// The component search is the host's second process; C4 reads the spectrum search's
        /// results from the first.
        /// </summary>
        static string ComponentID(TestHost t) => t.Host.Processes[1].ProcessID;

        // Search > Search for component on the graph's toolbar.
        static PESearchPeaksSetupDisplay Open(TestHost t) => Ui.Run(() =>
        {
            t.Graph.RunProcess(ComponentID(t));
            // The setup display is the only control the tests expect on the process tab's panel,
            // taken as Controls[0].
            return (PESearchPeaksSetupDisplay)t.Graph.ProcessTabs[ComponentID(t)].Panel.Controls[0];
        });

        static void Press(object p, string button) => F<Button>(p, button).PerformClick();

        // Add Component, the storage's file dialog answered with the file.
        static void AddComponent(PESearchPeaksSetupDisplay p, string file)
        {
            // The storage shows its dialogs through this hook, so setting it fills in the file and
            // answers OK without a window. The finally puts back a hook that shows the real
            // dialog, so a failed press can't leave later tests answered.
            HostStorage.ShowDialog = d => { ((OpenFileDialog)d).FileName = file; return DialogResult.OK; };
            try { Ui.Run(() => Press(p, "addComponentButton")); }
            finally { HostStorage.ShowDialog = d => d.ShowDialog(); }
        }

        static DataTable Regions(object p) => F<DataTable>(p, "regionsTable");
        static IEnumerable<DataRow> Rows(DataTable t) => t.Rows.Cast<DataRow>();
        /// <summary>
        /// One flag per region row in table order, so the expected arrays below read row 0 first.
        /// </summary>
        static bool[] Included(object p) => Rows(Regions(p)).Select(r => (bool)r["Include"]).ToArray();
        /// <summary>
        /// n = 1 is the upper graph with the regions' markers; n = 2 is the lower one with the
        /// components' curves and peak windows.
        /// </summary>
        static AxGsgraph32 Graph(object p, int n = 1) => F<AxGsgraph32>(p, "axGsgraph32" + n);
        /// <summary>
        /// Marker colours come back as OLE colour numbers, held as double so they compare inside
        /// Marker's array.
        /// </summary>
        static readonly double Red = ColorTranslator.ToOle(Color.DarkRed);

        static double[] Marker(AxGsgraph32 g, int index)
        {
            // The graph fills start, end and colour through ref arguments. Start and end are
            // rounded to 2 decimals so dragged positions compare, and a marker's index is one more
            // than its region's row, as marker 5 for row 4 in C3.
            double s = 0, e = 0; int c = 0;
            g.GetRangeMarkerValues(index, ref s, ref e, ref c);
            return new[] { Math.Round(s, 2), Math.Round(e, 2), c };
        }

        static void Edit(UltraGrid g, int row, string key, string text)
        {
            // ExitEditMode commits the typed text, and that commit is where the panel accepts or
            // refuses it, as C3's refused Start shows.
            Click(g, row, key);
            g.ActiveCell.SelText = text;
            g.PerformAction(UltraGridAction.ExitEditMode);
        }

        static void Click(UltraGrid g, int row, string key)
        {
            // The grid draws its rows with a DataGridView kept in its view field; down, up and
            // click are raised in that order at the centre of the cell's display rectangle, as one
            // left click.
            var view = F<DataGridView>(g, "view");
            var r = view.GetCellDisplayRectangle(view.Columns[key].Index, row, false);
            foreach (string m in new[] { "OnMouseDown", "OnMouseUp", "OnMouseClick" })
                Call(view, m, new MouseEventArgs(MouseButtons.Left, 1, r.X + r.Width / 2, r.Y + r.Height / 2, 0));
        }

        // The mouse drags a marker from x to x2 on the graph (4000 on the left, 400 on the right).
        static void Drag(AxGsgraph32 g, double x, double x2)
        {
            // x maps linearly onto pixels, with 4000 at pixel 0 and 400 at Width - 1. With Width
            // 361, x = 1740 gives (4000 - 1740) / 3600 * 360 = 226. Down goes to x and move and up
            // go to x2, all at height 20.
            foreach (string m in new[] { "OnMouseDown", "OnMouseMove", "OnMouseUp" })
                Call(g, m, new MouseEventArgs(MouseButtons.Left, 1, (int)((4000 - (m == "OnMouseDown" ? x : x2)) / 3600 * (g.Width - 1)), 20, 0));
        }

        [Fact]
        public void C1_PanelOpensForTheSelectedSpectrumAndFindsItsPeaks() => With(t =>
        {
            // the search takes one spectrum
            Assert.False(F<Button>(Open(t), "searchButton").Enabled);
            // With both files' spectra selected the button stays disabled; closing the tab makes
            // the next Open build the panel anew for the Sample alone.
            t.Graph.CloseTab(ComponentID(t));
            t.Graph.Spectra[1].Selected = CurveSelected.CS_UNSELECTED;
            var p = Open(t);
            // The source peaks come from the sample alone, listed from high to low x as the data
            // runs.
            Assert.Equal(new[] { 2960.0, 1740.0, 1240.0, 1100.0 }, Rows(F<DataTable>(p, "sourceRegionsTable")).Select(r => (double)r["PeakX"]));
            Assert.Equal(1, Graph(p).NumberOfCurves);
            // the default region: a narrow included marker in the middle of the data
            DataRow region = Rows(Regions(p)).Single();
            Assert.Equal(new object[] { 1, true }, new[] { region["ID"], region["Include"] });
            // x falls along the data, so Start is the larger bound and End the smaller, and 2200
            // lies between them.
            Assert.InRange(2200.0, (double)region["End"], (double)region["Start"]);
            Assert.True(F<Button>(p, "searchButton").Enabled);
            // chosen again while the panel shows: still the one spectrum
            Assert.True(F<Button>(Open(t), "searchButton").Enabled);
        }, TestHost.Data("Sample.txt"), TestHost.Data("Component.txt"));

        [Fact]
        public void C2_AKnownComponentLeavesOutTheRegionOfItsPeakUntilRemoved() => With(t =>
        {
            var p = Open(t);
            // One region per sample peak, all included while no component is known, so rows 0 to 3
            // hold 2960, 1740, 1240 and 1100.
            Press(p, "unmatchedRegionsButton");
            Assert.Equal(new[] { true, true, true, true }, Included(p));
            // Unchecking the 1240 row pins it, so adding the component below must not change it.
            Click(F<UltraGrid>(p, "ultraGrid1"), 2, "Include");
            AddComponent(p, TestHost.Data("Component.txt"));
            var components = F<UltraGrid>(p, "ultraGrid2");
            // the region pinned by the user keeps its state
            Assert.Equal(new[] { true, false, false, true }, Included(p));
            // The matched row's label starts with the component's name and the matching peak's x.
            Assert.StartsWith("Component 1740", (string)Regions(p).Rows[1]["Region"]);
            // Row 1 is marker 2, drawn dark red while its region is left out for the component.
            Assert.Equal(Red, Marker(Graph(p), 2)[2]);
            // the component, its curve and its peak's window on the lower graph
            Assert.Equal(new object[] { "Component", 1, 1 }, new object[] { components.Rows[0].Cells["Name"].Text, Graph(p, 2).NumberOfCurves, Graph(p, 2).GetRangeMarkerCount() });

            components.Rows[0].Selected = true;
            Press(p, "removeComponentButton");
            // The sum is 0 only if both the component's grid row and its curve are gone.
            Assert.Equal(0, components.Rows.Count + Graph(p, 2).NumberOfCurves);
            // Without a component the 1740 row is included again and its label cleared, while the
            // pinned 1240 row keeps both its state and the User defined label.
            Assert.Equal(new[] { true, true, false, true }, Included(p));
            Assert.Equal(new[] { "", "User defined" }, Rows(Regions(p)).Skip(1).Take(2).Select(r => r["Region"]));
        });

        [Fact]
        public void C3_RegionsEditedInTheGridAndAsMarkersOnTheSplitOrOverlaidGraph() => With(t =>
        {
            var p = Open(t);
            var grid = F<UltraGrid>(p, "ultraGrid1");
            AxGsgraph32 g = Graph(p);
            AddComponent(p, TestHost.Data("Component.txt"));
            Press(p, "unmatchedRegionsButton");
            // The component's 1740 row is left out; the added region becomes row 4 and marker 5.
            Assert.Equal(new[] { true, false, true, true }, Included(p));
            Press(p, "addRegionButton");
            // the first edit in the added row: a Start below its End is refused
            Edit(grid, 4, "Start", "3900");
            // The added row's Start stays 4000 after 3900 is refused, and CancelEdit drops the
            // refused text so the next cell can be edited.
            Assert.Equal(4000.0, Regions(p).Rows[4]["Start"]);
            F<DataGridView>(grid, "view").CancelEdit();
            Edit(grid, 4, "End", "3800");
            // The accepted End moves marker 5 at once.
            Assert.Equal(new[] { 4000.0, 3800.0 }, Marker(g, 5).Take(2));

            // dragged onto the component's band the region is left out; the user pins it back in
            Drag(g, 3900, 1740);
            DataRow moved = Regions(p).Rows[4];
            // The drag carries the region onto the 1740 band. The row's bounds follow the marker,
            // and matching the component leaves the region out and draws it red.
            Assert.Equal(new[] { (double)moved["Start"], (double)moved["End"], Red }, Marker(g, 5));
            Assert.False((bool)moved["Include"]);
            Assert.StartsWith("Component 1740", (string)moved["Region"]);
            Click(grid, 4, "Include");
            // Clicking Include sets OverrideComponentUpdate, which the second drag shows: on the
            // band the region stays included and is not drawn red.
            Assert.Equal(new object[] { true, true, "User defined" }, new[] { "Include", "OverrideComponentUpdate", "Region" }.Select(c => moved[c]));
            Assert.NotEqual(Red, Marker(g, 5)[2]);
            Drag(g, 1740, 1760);
            Assert.NotEqual(Red, Marker(g, 5)[2]);

            grid.ActiveRow = grid.Rows[0];
            grid.Rows[0].Selected = true;
            Press(p, "removeRegionButton");
            // Removing row 0 renumbers the remaining rows from 1 and drops its marker, leaving 4.
            Assert.Equal(new[] { 1, 2, 3, 4 }, Rows(Regions(p)).Select(r => (int)r["ID"]));
            Assert.Equal(4, g.GetRangeMarkerCount());

            // The view tools sit on the first toolbar; Call raises each tool's Click.
            var views = F<UltraToolbarsManager>(p, "ultraToolbarsManager1").Toolbars[0].Tools;
            var split = F<SplitContainer>(p, "splitContainer1");
            int distance = split.SplitterDistance;
            Call(views["Split"], "Click");
            // Choosing Split while already split leaves the splitter where it was.
            Assert.Equal(distance, split.SplitterDistance);
            Call(views["Overlaid"], "Click");
            // Overlaid draws the sample and the component on the upper graph and hides the lower
            // one; removing the component then takes its curve off the upper graph.
            Assert.Equal(new object[] { 2, false }, new object[] { g.NumberOfCurves, Graph(p, 2).Visible });
            F<UltraGrid>(p, "ultraGrid2").Rows[0].Selected = true;
            Press(p, "removeComponentButton");
            Assert.Equal(1, g.NumberOfCurves);
            Call(views["Split"], "Click");
            // Back in Split, the upper graph keeps only the sample and the lower one is empty.
            Assert.Equal(new[] { 1, 0 }, new[] { g.NumberOfCurves, Graph(p, 2).NumberOfCurves });
        });

        // The sample with its bands in [from, to] flattened to the baseline, as a library file.
        static void Without(string folder, string name, double from, double to)
        {
            // The first two lines are skipped as header. Each remaining line is x and y split on
            // one space, with y set to 0.02 for x in [from, to], both ends included.
            var lines = File.ReadAllLines(TestHost.Data("Sample.txt")).Skip(2).Select(l => l.Split(' ')).Select(v =>
                v[0] + " " + (double.Parse(v[0]) >= from && double.Parse(v[0]) <= to ? "0.02" : v[1]));
            // A # line with the name heads the written file; the hits in C4 are keyed by this
            // name.
            File.WriteAllLines(Path.Combine(folder, name + ".txt"), new[] { "# " + name }.Concat(lines));
        }

        [Fact]
        public void C4_SearchRunsTheRegionSearchOverTheIncludedRegionsOnly()
        {
            string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "componenttests-" + Guid.NewGuid())).FullName;
            // NoSharedBand lacks the 1740 band that Component.txt shares with the sample;
            // NoFirstBand lacks the 2960 band, which stays in an included region.
            Without(folder, "NoSharedBand", 1660, 1820);
            Without(folder, "NoFirstBand", 2840, 3080);
            using (var t = new TestHost())
            {
                bool done = false;
                // The search raises Searching with Data false when it ends; the flag is read by
                // Ui.WaitFor outside the UI-thread block.
                t.Host.Synchronize += (s, e) => { if (e.EventID == "Searching" && false.Equals(e.Data)) done = true; };
                double[] included = null;
                Ui.Run(() =>
                {
                    t.Host.MainWindow.Show();
                    var p = Open(t);
                    AddComponent(p, TestHost.Data("Component.txt"));
                    Press(p, "unmatchedRegionsButton");
                    // The included regions' bounds as Start, End pairs in row order, to compare
                    // with the range array that the result records.
                    included = Rows(Regions(p)).Where(r => (bool)r["Include"]).SelectMany(r => new[] { (double)r["Start"], (double)r["End"] }).ToArray();
                    // refused while no library is included, leaving the graph's next search unrestricted
                    Press(p, "searchButton");
                    Assert.Equal("No Library|No library is included in the search.", Ui.Dialogs.Last());
                    // The refused press leaves no region restriction on the graph's Tag.
                    Assert.Null(t.Graph.Tag);
                    // Row 0 of Libraries is pointed at the temporary folder and included, so only
                    // the two written references are searched.
                    DataRow library = t.Host.Storage.GetDataTable("Libraries").Rows[0];
                    library["Path"] = folder;
                    library["Include"] = true;
                    Press(p, "searchButton");
                });
                Assert.True(Ui.WaitFor(() => done));
                Ui.Run(() =>
                {
                    // The started search took the restriction, so the Tag is empty again
                    // afterwards.
                    Assert.Null(t.Graph.Tag);
                    var results = (PESearchProcessDisplay)t.Graph.ProcessTabs[t.Host.Processes[0].ProcessID].Panel.Controls[0];
                    UltraGridRow row = F<UltraGrid>(results, "resultsGrid").Rows.Single();
                    // Flags 2 marks a search over regions, and the recorded ranges equal the
                    // included bounds to 6 decimals; one marker is drawn per included region.
                    Assert.Equal(2, row.Cells["Flags"].Value);
                    Assert.Equal(included.Select(v => Math.Round(v, 6)), ((double[])row.Cells["RangeDoubleArray"].Value).Select(v => Math.Round(v, 6)));
                    Assert.Equal(3, Graph(results).GetRangeMarkerCount());
                    // the shared band lies in a gap between included regions: the reference without it is the same there
                    var hits = F<UltraGrid>(results, "detailsGrid").Rows.ToDictionary(r => r.Cells["HitSpectrumID"].Text, r => (double)r.Cells["HitCorrelation"].Value);
                    // Compared to 9 decimals; NoFirstBand misses a band inside a compared region
                    // and falls below 0.99.
                    Assert.Equal(1.0, hits["NoSharedBand"], 9);
                    Assert.True(hits["NoFirstBand"] < 0.99);
                });
            }
            Directory.Delete(folder, true);
        }

        static PESearchPeaksSetupDisplay Tables()
        {
            // A panel built outside any host; ConfigureDataTables alone creates the tables that
            // the matching and setup methods fill and read.
            var p = new PESearchPeaksSetupDisplay();
            Call(p, "ConfigureDataTables");
            return p;
        }

        static void Peaks(DataTable table, string id, params double[] xw)
        {
            table.Clear();
            // After the table is cleared, xw holds pairs of x and width. Each pair adds one row of
            // ID, x, three empty cells, x as text and width.
            for (int i = 0; i < xw.Length; i += 2)
                table.Rows.Add(id, xw[i], null, null, null, xw[i].ToString(), xw[i + 1]);
        }

        // Whether region (start, end) with the source peak 1740 (width 40) matches component peaks (x, width, ...); its label.
        static string Match(PESearchPeaksSetupDisplay p, double start, double end, params double[] component)
        {
            Peaks(F<DataTable>(p, "sourceRegionsTable"), "Sample", 1740, 40);
            Peaks(F<DataTable>(p, "componentsRegionsTable"), "C", component);
            DataRow region = Regions(p).NewRow();
            region["Start"] = start;
            region["End"] = end;
            object[] args = { region, "" };
            // Invoke writes the method's by-reference label back into args[1], so the result reads
            // as the bool, a space and that label; the region row is created but never added to
            // the table.
            return Call(p, "IsComponentPeakRegion", args) + " " + args[1];
        }

        [Fact]
        public void PeaksMatchWithinTheXToleranceAndAWidthToleranceRelativeToTheComponentsWidth() => Ui.Run(() =>
        {
            var p = Tables();
            // Lists the component spectrum whose name leads each label below.
            F<List<NamedIDSet2C1I>>(p, "componentGraphSpectra").Add(new NamedIDSet2C1I("c", "C", null, Color.Empty, CurveSelected.CS_SELECTED));
            // The source peak is 1740 with width 40. Component x 1745 matches and 1746 doesn't, so
            // a difference of 5 passes and 6 fails. Width 50 matches and 30 doesn't, though both
            // differ from 40 by 10.
            Assert.Equal("True C 1745 ", Match(p, 1760, 1720, 1745, 40));
            Assert.Equal("False ", Match(p, 1760, 1720, 1746, 40));
            Assert.Equal("True C 1740 ", Match(p, 1760, 1720, 1740, 50));
            Assert.Equal("False ", Match(p, 1760, 1720, 1740, 30));
            // the source peak may lie up to the x tolerance outside the region
            Assert.Equal("True C 1740 ", Match(p, 1800, 1744.9, 1740, 40));
            // The region ends at 1744.9, 4.9 above the peak, which passes. At 1745 the gap is
            // exactly 5 and fails, while a component x 5 away passes.
            Assert.Equal("False ", Match(p, 1800, 1745, 1740, 40));
        });

        [Fact]
        public void EachPeakGetsTheRegionBetweenItsBasesAndASearchWindowOfItsWidthInsideIt() => Ui.Run(() =>
        {
            var p = Tables();
            DataTable table = F<DataTable>(p, "sourceRegionsTable");
            // The sample's first spectrum, passed to SetupPeaks for its x range.
            var sample = PEDATASERVERLib.DSet2C1IClass.ReadFile(TestHost.Data("Sample.txt"))[0]; // 4000 down to 400
            // Peaks and bases are flat arrays of two numbers each, x first; w holds one width per
            // peak, and the table receives one row per peak.
            Action<string, double[], double[], double[]> setup = (id, peaks, bases, w) => Call(p, "SetupPeaks", id, sample, w.Length, peaks, 0, bases, w, table);
            // the valleys before each peak, in the data's order; the window is peak x +- 1.5 widths within them
            setup("a", new[] { 3000.0, 1, 2000, 1, 1000, 1 }, new[] { 3500.0, 0, 2500, 0, 1500, 0 }, new[] { 40.0, 400, 10 });
            // a valley after the first peak; a peak with no valley of its own
            setup("b", new[] { 3000.0, 1, 2000, 1 }, new[] { 2500.0, 0 }, new[] { 40.0, 40 });
            // In a, peak 3000 of width 40 lies between bases 3500 and 2500 with window 3000 ± 60 =
            // 3060 to 2940. Peak 2000 of width 400 would get 2600 to 1400, clipped to its bases
            // 2500 to 1500. Peak 1000 runs to the data's end at 400. In b, the first peak starts
            // at the data's 4000 and the second ends at the data's end.
            Assert.Equal(new[] { "a 3500 2500 3060 2940", "a 2500 1500 2500 1500", "a 1500 400 1015 985", "b 4000 2500 3060 2940", "b 2500 400 2060 1940" },
                         Rows(table).Select(r => string.Join(" ", r["ID"], r["Start"], r["End"], r["regionStart"], r["regionEnd"])));
        });
    }
}
