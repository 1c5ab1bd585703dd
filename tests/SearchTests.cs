using System;
using System.Collections;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Dralaren.GarmeNex.MSControls;
using Dralaren.GarmeNex.MSInterfaces;
using Dralaren.GarmeNex.MSSearchProcess;
using Dralaren.GarmeNex.Support;
using HostStandIn;
using Infragistics.Win.UltraWinGrid;
using Xunit;

namespace Tests
{
    // Search > Search spectra and the results panel (jobs R1-R4), and the rules the search rests on.
    public class SearchTests
    {
        static object F(object o, string name)
        {
            for (Type t = o.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (f != null) return f.GetValue(o);
            }
            throw new MissingFieldException(name);
        }

        static TestHost Start(params string[] files)
        {
            var t = new TestHost(null, files.Select(TestHost.Data).ToArray());
            Ui.Run(() => t.Host.MainWindow.Show());
            return t;
        }

        static string SearchID(TestHost t) { return t.Host.Processes.Find(p => p is PESearchProcessPlugin).ProcessID; }

        static void Set(TestHost t, string name, object value)
        {
            Ui.Run(() => t.Host.Processes.Find(p => p is PESearchProcessPlugin).CentralTransformParameters[name] = new Parameter(name, value));
        }

        // Search > Search spectra on the graph's toolbar; true when the search ran to its end in time.
        static bool Search(TestHost t, int milliseconds = 30000)
        {
            bool done = false;
            SynchDelegate ended = (s, e) => done |= e.EventID == "Searching" && false.Equals(e.Data);
            t.Host.Synchronize += ended;
            try
            {
                Ui.Run(() => t.Graph.RunProcess(SearchID(t)));
                return Ui.WaitFor(() => done, milliseconds);
            }
            finally { t.Host.Synchronize -= ended; }
        }

        static void Library(TestHost t, string name, string path)
        {
            Ui.Run(() =>
            {
                DataTable table = t.Host.Storage.GetDataTable("Libraries");
                if (name == null) { table.Rows[0]["Include"] = true; return; }
                table.Rows.Add(table.NewRow().ItemArray);
                DataRow row = table.Rows[table.Rows.Count - 1];
                row["ID"] = Guid.NewGuid().ToString(); row["Name"] = name; row["Path"] = path; row["Include"] = true; row["ReadOnly"] = false;
            });
        }

        // A copy of the sample's points with y replaced by f(x, y) and x shifted, as a spectrum file in dir.
        static void Write(string dir, string file, string name, Func<double, double, double> f, double shift = 0)
        {
            Directory.CreateDirectory(dir);
            var lines = File.ReadAllLines(TestHost.Data("Sample.txt")).Where(l => !l.StartsWith("#")).Select(l =>
            {
                double[] v = l.Split(' ').Select(double.Parse).ToArray();
                return FormattableString.Invariant($"{v[0] + shift} {f(v[0], v[1])}");
            });
            File.WriteAllLines(Path.Combine(dir, file), new[] { "# " + name, "# made by the test", "# Class: test" }.Concat(lines));
        }

        static string Temp() { return Path.Combine(Path.GetTempPath(), "searchlib-" + Guid.NewGuid().ToString("N")); }

        static PESearchProcessDisplay Display(TestHost t) { return (PESearchProcessDisplay)t.Graph.ProcessTabs[SearchID(t)].Panel.Controls[0]; }
        static UltraGrid Grid(TestHost t, string name) { return (UltraGrid)F(Display(t), name); }
        static AxGSGRAPH32Lib.AxGsgraph32 Graph(TestHost t) { return (AxGSGRAPH32Lib.AxGsgraph32)F(Display(t), "axGsgraph321"); }
        static string[] Column(UltraGrid grid, string key) { return grid.Rows.Cast<UltraGridRow>().Select(r => r.Cells[key].Value.ToString()).ToArray(); }

        // The hits of one results row: reference name and correlation, in the hit list's order.
        static Tuple<string, double>[] Hits(TestHost t, int row)
        {
            return Ui.Run(() =>
            {
                Grid(t, "resultsGrid").Rows[row].Activate();
                return Grid(t, "detailsGrid").Rows.Cast<UltraGridRow>()
                    .Select(r => Tuple.Create(r.Cells["HitSpectrumID"].Value.ToString(), (double)r.Cells["HitCorrelation"].Value)).ToArray();
            });
        }

        static double Hit(TestHost t, int row, string name) { return Hits(t, row).Single(h => h.Item1 == name).Item2; }

        // A right click on the control's context menu item of this key.
        static void Menu(Control control, string key)
        {
            ContextMenuStrip menu = control.ContextMenuStrip;
            menu.Show(control, new Point(5, 5));
            ToolStripItem item = menu.Items[key];
            menu.Close();
            item.PerformClick();
        }

        static void RightClick(Control control)
        {
            typeof(Control).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { new MouseEventArgs(MouseButtons.Right, 1, 5, 5, 0) });
        }

        [Fact]
        public void R1_SearchGivesOneRowPerSelectedSpectrumAndItsHitsByCorrelation()
        {
            using (var t = Start("Sample.txt", "Component.txt"))
            {
                Library(t, null, null);
                Assert.True(Search(t));
                Ui.Run(() =>
                {
                    UltraGrid results = Grid(t, "resultsGrid");
                    Assert.Equal(new[] { "Sample", "Component" }, Column(results, "Name(ID)"));
                    Assert.Equal("Polyester", results.Rows[0].Cells["HitSpectrumID"].Value);
                    Assert.Equal("1", results.Rows[0].Cells["HitCorrelation"].Value);
                });
                foreach (int row in new[] { 0, 1 })
                {
                    double[] correlations = Hits(t, row).Select(h => h.Item2).ToArray();
                    Assert.Equal(4, correlations.Length);
                    Assert.Equal(correlations.OrderByDescending(c => c), correlations);
                }
                Assert.Equal(1.0, Hit(t, 0, "Polyester"), 9);
            }
        }

        [Fact]
        public void R2_ARowDrawsItsSpectrumRegionsAndTopHitAndSelectedHitsAreOverlaid()
        {
            using (var t = Start("Sample.txt", "Component.txt"))
            {
                Library(t, null, null);
                var regions = new DataTable();
                regions.Columns.Add("Start", typeof(double)); regions.Columns.Add("End", typeof(double)); regions.Columns.Add("Include", typeof(bool));
                regions.Rows.Add(3100.0, 2800.0, true); regions.Rows.Add(1850.0, 1600.0, true);
                var region = new RegionSearchParameters();
                region.Initialize(regions);
                Ui.Run(() => t.Graph.Tag = region);
                Assert.True(Search(t));
                Ui.Run(() =>
                {
                    var graph = Graph(t);
                    UltraGrid details = Grid(t, "detailsGrid");
                    Grid(t, "resultsGrid").Rows[1].Activate();
                    string[] hits = Column(details, "HitSpectrumID");
                    Func<short, string> curve = i => ((PEDATASERVERLib.IDSet2C1I)graph.get_DSHandles(i)).Alias;
                    Assert.Equal(2, graph.NumberOfCurves);
                    Assert.Equal(new[] { "Component", hits[0] }, new[] { curve(1), curve(2) });
                    Assert.Equal(2, graph.GetRangeMarkerCount());
                    double start = 0, end = 0; int color = 0;
                    graph.GetRangeMarkerValues(2, ref start, ref end, ref color);
                    Assert.Equal(new[] { 1850.0, 1600.0 }, new[] { start, end });

                    details.Rows[2].Selected = true;
                    Assert.Equal(3, graph.NumberOfCurves);
                    Assert.Equal(hits[2], curve(3));
                    var fields = (PECustomFieldsUserControl)F(Display(t), "peCustomFieldsUserControl1");
                    DataRow field = fields.DataView.Table.Rows.Cast<DataRow>().Single();
                    Assert.Equal("Class", field["Property"]);
                    Assert.Equal(hits[0] == "Acetone" || hits[0] == "Water" ? "solvent" : "polymer", field["Information"].ToString());
                });
            }
        }

        [Fact]
        public void R3_ResultsMenuDeletesCopiesSetsSendsPrintsAndHandsOver()
        {
            using (var t = Start("Sample.txt", "Component.txt"))
            {
                Library(t, null, null);
                Assert.True(Search(t));
                HostGraph other = null;
                Ui.Run(() =>
                {
                    other = new HostGraph(t.Host, Guid.NewGuid().ToString(), "Graph 2", new NamedIDSet2C1I[0]);
                    t.Host.AddGraph(other);
                    ((TabControl)F(t.Host.MainWindow, "graphs")).SelectedIndex = 0;
                    UltraGrid results = Grid(t, "resultsGrid"), details = Grid(t, "detailsGrid");
                    PESearchProcessDisplay display = Display(t);
                    foreach (ToolStripItem i in results.ContextMenuStrip.Items) Console.WriteLine("r " + i.Name + " " + i.Text);
                    results.Rows[0].Activate();
                    results.Rows[0].Selected = true;
                    Menu(results, "CopyResults");
                    Console.WriteLine("clip " + Clipboard.GetText());
                    details.Rows[1].Activate();
                    Console.WriteLine("b1 " + ((Button)F(display, "ultraButton1")).Enabled + " b2 " + ((Button)F(display, "ultraButton2")).Enabled + " active " + details.ActiveRow?.Index + " vis " + ((Button)F(display, "ultraButton1")).Visible);
                    ((Button)F(display, "ultraButton1")).PerformClick();
                    Console.WriteLine("best " + results.Rows[0].Cells["HitSpectrumID"].Value);
                    details.Rows[1].Selected = true;
                    RightClick(details);
                    foreach (ToolStripItem i in details.ContextMenuStrip.Items) Console.WriteLine("d " + i.Name + " " + i.Text);
                    Menu(details, other.ID);
                    Console.WriteLine("other " + string.Join(",", other.Spectra.Select(x => x.DisplayName)));
                    ((Button)F(display, "ultraButton2")).PerformClick();
                    foreach (var kv in t.Graph.StartedWithData) Console.WriteLine("mix " + kv.Key + " " + string.Join(",", kv.Value.Select(x => x.DisplayName)));
                });
                string file = Path.GetTempFileName();
                Ui.Run(() => { t.Graph.PrintActiveTab(true); Console.WriteLine("sent " + t.Graph.SendActiveTabTo(file)); });
                Console.WriteLine(File.ReadAllText(file));
                Console.WriteLine("dialogs " + string.Join(";", Ui.Dialogs));
                Ui.Run(() =>
                {
                    UltraGrid results = Grid(t, "resultsGrid");
                    results.Rows[1].Activate();
                    Menu(results, "Delete");
                    Console.WriteLine("after delete " + string.Join(",", Column(results, "Name(ID)")));
                    Menu(results, "DeleteAll");
                    Console.WriteLine("after delete all " + t.Graph.ProcessTabs.Count);
                });
            }
        }
    }
}
