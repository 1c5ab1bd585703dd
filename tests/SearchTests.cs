/*
 * Runs the spectrum search from a graph in a test host and checks its results panel. The panel
 * shows one results row per searched spectrum and run, a hit list per row, the drawn curves and
 * markers, the menus and buttons, and the layout kept when the tab closes. The later tests write
 * reference libraries into temporary folders to show which points the range, blanks and regions
 * let into the comparison, how per-pair errors are reported and when a search is refused. Run
 * waits for the host's Searching event with Data false, and Set changes the plugin's parameters
 * for the next Run.
 */
using System;
using System.Collections;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using AxGSGRAPH32Lib;
using Dralaren.GarmeNex.MSControls;
using Dralaren.GarmeNex.MSInterfaces;
using Dralaren.GarmeNex.MSProcessBase;
using Dralaren.GarmeNex.MSSearchProcess;
using Dralaren.GarmeNex.Support;
using HostStandIn;
using Infragistics.Win.UltraWinGrid;
using PEDATASERVERLib;
using Xunit;

namespace Tests;

// Search > Search spectra and the results panel (jobs R1-R4), then the rules the search rests on.
public class SearchTests
{
    const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

    /// <summary>
    /// Walks from the runtime type through its base types, asking each for its own declared field,
    /// so private fields of a base display are found; a name no type declares ends with t null and
    /// an exception.
    /// </summary>
    static object F(object o, string name)
    {
        for (Type t = o.GetType(); ; t = t.BaseType)
            if (t.GetField(name, Any | BindingFlags.DeclaredOnly) is FieldInfo f) return f.GetValue(o);
    }

    static TestHost Start(params string[] files)
    {
        // Files are names under the test data, Sample.txt and Component.txt when none are given;
        // the window is shown before any run.
        var t = new TestHost(null, (files.Length > 0 ? files : new[] { "Sample.txt", "Component.txt" }).Select(TestHost.Data).ToArray());
        Ui.Run(() => t.Host.MainWindow.Show());
        return t;
    }

    /// <summary>
    /// Found by type, so the order of the host's processes doesn't matter here.
    /// </summary>
    static PEProcessPluginBase P(TestHost t) => t.Host.Processes.Find(p => p is PESearchProcessPlugin);
    /// <summary>
    /// Replaces the whole Parameter on the plugin, which the next Run reads.
    /// </summary>
    static void Set(TestHost t, string name, object value) => Ui.Run(() => P(t).CentralTransformParameters[name] = new Parameter(name, value));

    // Search > Search spectra on the graph's toolbar; true when the search ended in time.
    static bool Run(TestHost t, int milliseconds = 30000)
    {
        bool done = false;
        // Once the ending event arrives, done stays true. The handler is removed in finally so it
        // can't see a later run's event, and a timeout returns false.
        SynchDelegate ended = (s, e) => done |= e.EventID == "Searching" && false.Equals(e.Data);
        t.Host.Synchronize += ended;
        Ui.Run(() => t.Graph.RunProcess(P(t).ProcessID));
        try { return Ui.WaitFor(() => done, milliseconds); } finally { t.Host.Synchronize -= ended; }
    }

    // Includes the global library (no name) or a new one of a folder or file.
    static void Library(TestHost t, string name = null, string path = null) => Ui.Run(() =>
    {
        DataTable table = t.Host.Storage.GetDataTable("Libraries");
        // Row 0 is the global library; without a name it is only included and nothing else is set.
        DataRow row = name == null ? table.Rows[0] : table.NewRow();
        row["Include"] = true;
        if (name == null) return;
        row["ID"] = Guid.NewGuid().ToString(); row["Name"] = name; row["Path"] = path; row["ReadOnly"] = false;
        table.Rows.Add(row);
    });

    // Search regions 3100-2800 and 1850-1600 on the graph, as the component panel sets them.
    static void Regions(TestHost t) =>
        Ui.Run(() => t.SearchRegions(3100, 2800, 1850, 1600));

    // A spectrum file in dir on the sample's x (shifted), y = f(x, sample's y).
    static void Write(string dir, string file, string name, Func<double, double, double> f, double shift = 0)
    {
        // Keeps the sample's points, skipping # lines, with x shifted and y = f(x, y), written
        // with invariant formatting under a # line holding the name.
        Directory.CreateDirectory(dir);
        File.WriteAllLines(Path.Combine(dir, file), new[] { "# " + name }.Concat(File.ReadAllLines(TestHost.Data("Sample.txt")).Where(l => !l.StartsWith("#"))
            .Select(l => l.Split(' ').Select(double.Parse).ToArray()).Select(v => FormattableString.Invariant($"{v[0] + shift} {f(v[0], v[1])}"))));
    }

    /// <summary>
    /// A band of height 1 centred on at: 20 away it is e^-0.5, about 0.61, and 40 away it is e^-2,
    /// about 0.14.
    /// </summary>
    static double Band(double x, double at) => Math.Exp(-(x - at) * (x - at) / 800);
    static string Temp() => Path.Combine(Path.GetTempPath(), "searchlib-" + Guid.NewGuid().ToString("N"));

    static PESearchProcessDisplay Display(TestHost t) => (PESearchProcessDisplay)t.Graph.ProcessTabs[P(t).ProcessID].Panel.Controls[0];
    static UltraGrid Results(TestHost t) => (UltraGrid)F(Display(t), "resultsGrid");
    static UltraGrid Details(TestHost t) => (UltraGrid)F(Display(t), "detailsGrid");
    static AxGsgraph32 Graph(TestHost t) => (AxGsgraph32)F(Display(t), "axGsgraph321");
    /// <summary>
    /// Curve indices start at 1, and the tests read curve 1 as the searched spectrum.
    /// </summary>
    static string Curve(TestHost t, short i) => ((IDSet2C1I)Graph(t).get_DSHandles(i)).Alias;
    static string[] Column(UltraGrid grid, string key) => grid.Rows.Cast<UltraGridRow>().Select(r => r.Cells[key].Value.ToString()).ToArray();

    // The hit list of a results row (reference, correlation) in its order.
    static (string Name, double C)[] Hits(TestHost t, int row) => Ui.Run(() =>
    {
        // Activating the results row is what makes the details grid show that row's hits.
        Results(t).Rows[row].Activate();
        return Details(t).Rows.Cast<UltraGridRow>().Select(r => (r.Cells["HitSpectrumID"].Value.ToString(), (double)r.Cells["HitCorrelation"].Value)).ToArray();
    });

    static double Hit(TestHost t, int row, string name) => Hits(t, row).Single(h => h.Name == name).C;

    // A user's click on a grid row (made the active and only selected row), on a context menu item.
    static void Click(UltraGrid grid, int row)
    {
        // Clearing first leaves only this row selected, as a plain click does.
        grid.Selected.Rows.Clear();
        grid.Rows[row].Activate();
        grid.Rows[row].Selected = true;
    }

    static void Menu(Control control, string key)
    {
        // A right button down comes first, as a real right click gives. The menu is then shown and
        // closed so its opening runs before the item is clicked.
        typeof(Control).GetMethod("OnMouseDown", Any).Invoke(control, new object[] { new MouseEventArgs(MouseButtons.Right, 1, 5, 5, 0) });
        control.ContextMenuStrip.Show(control, new Point(5, 5));
        ToolStripItem item = control.ContextMenuStrip.Items[key];
        control.ContextMenuStrip.Close();
        item.PerformClick();
    }

    static string Dialog(Action action)
    {
        // Ui.Dialogs records each shown message as caption|text; Single demands exactly one new
        // message from the action.
        int count = Ui.Dialogs.Count;
        action();
        return Ui.Dialogs.Skip(count).Single();
    }

    [Fact]
    public void R1_SearchListsEachSelectedSpectrumWithItsHitsByCorrelation()
    {
        using var t = Start();
        Library(t);
        Assert.True(Run(t));
        Ui.Run(() => Assert.Equal(new[] { "Sample", "Component" }, Column(Results(t), "Name(ID)")));
        Ui.Run(() => Assert.Equal(new[] { "Polyester", "1" }, new[] { "HitSpectrumID", "HitCorrelation" }.Select(c => Results(t).Rows[0].Cells[c].Value)));
        // Appending 4 to the sorted list and the count to the list itself lets one comparison
        // check both descending order and four hits per row.
        foreach (var c in new[] { 0, 1 }.Select(row => Hits(t, row).Select(h => h.C).ToList()))
            Assert.Equal(c.OrderByDescending(x => x).Append(4), c.Append(c.Count));
    }

    [Fact]
    public void R2_ARowDrawsItsSpectrumRegionsAndTopHit_SelectedHitsAreOverlaid()
    {
        using var t = Start();
        Library(t);
        Regions(t);
        Assert.True(Run(t));
        Ui.Run(() =>
        {
            // Row 1 is the Component result: curve 1 is its spectrum, curve 2 its top hit, and the
            // second marker is the region 1850-1600 that Regions set.
            Results(t).Rows[1].Activate();
            string[] hits = Column(Details(t), "HitSpectrumID");
            Assert.Equal(new[] { "Component", hits[0] }, new[] { Curve(t, 1), Curve(t, 2) });
            double start = 0, end = 0; int color = 0;
            Graph(t).GetRangeMarkerValues(2, ref start, ref end, ref color);
            Assert.Equal(new[] { 2.0, 1850, 1600 }, new[] { Graph(t).GetRangeMarkerCount(), start, end });
            // Selecting a further hit overlays it as curve 3.
            Details(t).Rows[2].Selected = true;
            Assert.Equal(new[] { "3", hits[2] }, new[] { Graph(t).NumberOfCurves.ToString(), Curve(t, 3) });
            var fields = (PECustomFieldsUserControl)F(Display(t), "peCustomFieldsUserControl1"); // the first selected hit's
            Assert.Equal("Custom Fields of " + hits[0] + ": Class", fields.Caption + ": " + fields.DataView.Table.Rows[0][1]);
        });
    }

    [Fact]
    public void R3_ResultsMenuAndButtons()
    {
        using var t = Start();
        Library(t);
        Assert.True(Run(t));
        string file = Path.GetTempFileName();
        Ui.Run(() =>
        {
            UltraGrid results = Results(t), details = Details(t);
            // Copy puts the active results row on the clipboard with its name and top hit
            // separated by a tab.
            Click(results, 0);
            Menu(results, "CopyResults");
            Assert.Contains("Sample\tPolyester", Clipboard.GetText());
            string[] hits = Column(details, "HitSpectrumID");
            Click(details, 1);
            ((Button)F(Display(t), "btnSetAsResult")).PerformClick(); // Set as Result
            // Set as Result made the second hit the row's top hit; Mixture Search then hands the
            // process key with the sample and that hit.
            Assert.Equal(hits[1], results.Rows[0].Cells["HitSpectrumID"].Value);
            ((Button)F(Display(t), "btnMixtureSearch")).PerformClick(); // Mixture Search
            var handed = t.Graph.StartedWithData.Single();
            Assert.Equal(new[] { "Process:DiffMixtureSearch", "Sample", hits[1] }, new[] { handed.Key }.Concat(handed.Value.Select(s => s.DisplayName)));
            // Print preview shows one recorded message with an empty text; SendActiveTabTo writes
            // the export that is read after the block.
            Assert.Equal("Print preview - Search|", Dialog(() => t.Graph.PrintActiveTab(true)));
            Assert.True(t.Graph.SendActiveTabTo(file));

            var other = new HostGraph(t.Host, Guid.NewGuid().ToString(), "Graph 2", new NamedIDSet2C1I[0]);
            t.Host.AddGraph(other);
            details.Rows[0].Selected = true;
            // Row 1 is still selected from the Click above, so the new graph's item sends both
            // hits; ordering by the hit list compares them regardless of the order received.
            Menu(details, other.ID);
            Assert.Equal(new[] { hits[0], hits[1] }, other.Spectra.Select(s => s.DisplayName).OrderBy(n => Array.IndexOf(hits, n)));

            ((TabControl)F(t.Host.MainWindow, "graphs")).SelectedIndex = 0;
            Click(results, 1);
            // Delete must work while a cell of the clicked row is in edit, and it leaves only the
            // Sample row.
            results.Controls.OfType<DataGridView>().Single().BeginEdit(true); // the clicked cell edits, as in the window
            Menu(results, "Delete");
            Assert.Equal(new[] { "Sample" }, Column(results, "Name(ID)"));
            Menu(results, "DeleteAll");
            // DeleteAll closes the tab and clears the graph's stored Search result.
            Assert.False(t.Graph.ProcessTabs.ContainsKey(P(t).ProcessID));
            Assert.Equal(0, t.Graph.ProcessResult("Search").NumberOfResults);
        });
        // the export's hit list, highest correlation first
        double[] exported = File.ReadAllLines(file).SkipWhile(l => l != "Searched references:").Skip(2).TakeWhile(l => l.Length > 0)
            .Select(l => double.Parse(l.Split('\t')[0])).ToArray();
        // The lines after the Searched references: header and one more line, up to the first empty
        // one, start with a correlation; the same check as R1 wants four of them in descending
        // order.
        Assert.Equal(exported.OrderByDescending(c => c).Append(4), exported.Append(exported.Length));
    }

    [Fact]
    public void R3_SendToWithNoResultOrHitChosenSendsNothing()
    {
        using var t = Start();
        Library(t);
        Assert.True(Run(t));
        Ui.Run(() =>
        {
            var other = new HostGraph(t.Host, Guid.NewGuid().ToString(), "Graph 2", new NamedIDSet2C1I[0]);
            t.Host.AddGraph(other);
            UltraGrid results = Results(t), details = Details(t);
            Click(results, 0);
            foreach (UltraGrid grid in new[] { details, results }) // no hit chosen, then no result either
            {
                // The first pass clears only the hit list's choice and the second also the results
                // row's; Send to on the details menu sends nothing in either.
                grid.Selected.Rows.Clear();
                grid.ActiveRow = null;
                Menu(details, other.ID);
            }
            Assert.Empty(other.Spectra);
        });
    }

    [Fact]
    public void R3_MixtureSearchHandsTheSourceOfAResultWhoseFileMoved()
    {
        // Two empty temporary folders, with the sample copied into the first.
        string[] files = new[] { Temp(), Temp() }.Select(d => Path.Combine(Directory.CreateDirectory(d).FullName, "Sample.txt")).ToArray();
        File.Copy(TestHost.Data("Sample.txt"), files[0]);
        string data;
        using (var t = Start(files[0]))
        {
            Library(t);
            Assert.True(Run(t));
            // The host's user data keeps the results for the second host.
            data = t.UserData;
        }
        File.Move(files[0], files[1]); // its spectrum gets a new ID; the kept result has the old one
        using var moved = new TestHost(data, files[1]);
        Ui.Run(() => moved.Host.MainWindow.Show());
        // The stored result reappears once the restored host has shown its process tab.
        Assert.True(Ui.WaitFor(() => moved.Graph.ProcessTabs.Count > 0));
        Ui.Run(() =>
        {
            Click(Results(moved), 0);
            ((Button)F(Display(moved), "btnMixtureSearch")).PerformClick();
            // The source named Sample is still handed with the hit, though the result was made
            // under the old path.
            Assert.Equal(new[] { "Sample", "Polyester" }, moved.Graph.StartedWithData.Single().Value.Select(s => s.DisplayName));
        });
    }

    [Fact]
    public void R4_LayoutIsKeptPerGraphAcrossClosingTheTab()
    {
        using var t = Start();
        Library(t);
        Assert.True(Run(t));
        Ui.Run(() =>
        {
            // Every changed setting, the column, both splitters and the active and selected rows,
            // is checked after the tab is closed and the stored results are shown.
            Results(t).Rows.Band.Columns["HitCorrelation"].Hidden = false;
            // The horizontal splitter stays: moving it resizes the vertical one before the panel's one restore is over.
            foreach (var (i, d) in new[] { (2, 234), (3, 345) })
                ((SplitContainer)F(Display(t), "splitContainer" + i)).SplitterDistance = d;
            Click(Results(t), 1);
            Click(Details(t), 2);
            t.Graph.CloseActiveTab();
            t.Graph.ShowStoredResults();
        });
        // A second Ui.Run reads the restored panel after the first block has returned.
        Ui.Run(() =>
        {
            Assert.False(Results(t).Rows.Band.Columns["HitCorrelation"].Hidden);
            Assert.Equal(new[] { 1, 2 }, new[] { Results(t).ActiveRow.Index, Details(t).ActiveRow.Index });
            Assert.True(Details(t).Rows[2].Selected);
            // Results row 1 is active again, so its spectrum Component is curve 1.
            Assert.Equal("Component", Curve(t, 1));
            Assert.Equal(new[] { 234, 345 }, new[] { 2, 3 }.Select(i => ((SplitContainer)F(Display(t), "splitContainer" + i)).SplitterDistance));
        });
    }

    [Fact]
    public void HitsOfAllLibrariesAreRankedAndCutToDisplayHits()
    {
        // Only the sample is loaded, so each run adds one results row: row 0 from the default run,
        // and row 1 from the run after DisplayHits is set to 3.
        using var t = Start("Sample.txt");
        Library(t);
        Library(t, "Extra", TestHost.Data("Extra.spl"));
        Assert.True(Run(t));
        Set(t, "DisplayHits", 3);
        Assert.True(Run(t));
        var all = Hits(t, 0);
        // Row 0 lists six hits from both libraries; row 1 keeps the first three in the same order.
        Assert.Equal(new[] { "Acetone", "Hexane", "Methanol", "Polyester", "Polystyrene", "Water" }, all.Select(h => h.Name).OrderBy(n => n));
        Assert.Equal(all.Take(3), Hits(t, 1));
    }

    [Fact]
    public void RangeBlanksAndRegionsDecideThePointsCompared()
    {
        string dir = Temp();
        // The Rules library holds the sample plus a band at 2300, the component, and Fine.
        Write(dir, "Extra2300.txt", "Extra2300", (x, y) => y + Band(x, 2300));
        File.Copy(TestHost.Data("Component.txt"), Path.Combine(dir, "Component.txt"));
        // ascending, twice as fine, 3y + 2 at the sample's x and 0 between: read at the sample's x, it has the sample's shape
        var points = File.ReadAllLines(TestHost.Data("Sample.txt")).Where(l => !l.StartsWith("#")).Select(l => l.Split(' ').Select(double.Parse).ToArray()).Reverse();
        File.WriteAllLines(Path.Combine(dir, "Fine.txt"), new[] { "# Fine" }.Concat(points.SelectMany(v =>
            new[] { FormattableString.Invariant($"{v[0] - 10} 0"), FormattableString.Invariant($"{v[0]} {3 * v[1] + 2}") }).Skip(1)));
        using var t = Start("Sample.txt");
        Library(t, "Rules", dir);
        Assert.True(Run(t)); // overlap: all points
        // Each run adds a results row: row 0 with overlap, row 1 with range 1850-1600, row 2 with
        // overlap and 2400-2200 blanked, and row 3 with the two regions. The blanks are emptied
        // before the regions are set.
        Set(t, "UseOverlap", false); Set(t, "RangeStart", 1850.0); Set(t, "RangeEnd", 1600.0);
        Assert.True(Run(t)); // 1850-1600 only: the component's band
        Set(t, "UseOverlap", true); Set(t, "BlankRegions", new ArrayList { new BlankRegion(2400, 2200) });
        Assert.True(Run(t)); // the extra band left out
        Set(t, "BlankRegions", new ArrayList());
        Regions(t);
        Assert.True(Run(t)); // 3100-2800 and 1850-1600: the gap left out
        // Extra2300 equals the sample wherever its band at 2300 is not compared, which holds in
        // every run but the first.
        Assert.Equal(new[] { false, true, true, true }, Enumerable.Range(0, 4).Select(row => Hit(t, row, "Extra2300") == 1));
        // The component matches the sample only when 1850-1600 alone is compared.
        Assert.Equal(new[] { false, true, false, false }, Enumerable.Range(0, 4).Select(row => Hit(t, row, "Component") == 1));
        // Fine matches in every run: the test expects 3y + 2, read at the sample's x, to give
        // correlation 1.
        Assert.All(Enumerable.Range(0, 4), row => Assert.Equal(1, Hit(t, row, "Fine")));
        // Flags tell how the points were chosen: 0 for overlap, 1 for range and 2 for regions;
        // blanks under overlap keep 0.
        Ui.Run(() => Assert.Equal(new[] { "0", "1", "0", "2" }, Column(Results(t), "Flags")));
    }

    [Fact]
    public void PerPairErrorsGoToTheErrorLinkAndList()
    {
        string dir = Temp();
        // Far is the sample shifted by 6000 so the x ranges don't meet, Two has only two points,
        // and Broken is not a spectrum. The loop adds twelve single bands at 3600, 3500 and so on
        // down to 2500.
        Write(dir, "C_Far.txt", "Far", (x, y) => y, 6000);
        File.WriteAllLines(Path.Combine(dir, "C_Two.txt"), new[] { "# Two", "3000 1", "2980 0.5" });
        File.WriteAllText(Path.Combine(dir, "A_Broken.txt"), "not a spectrum");
        File.Copy(TestHost.Data("Component.txt"), Path.Combine(dir, "B_Component.txt"));
        // 16 references: read in batches of 2, the unloadable one with a loadable one
        for (int i = 0; i < 12; i++)
            Write(dir, "D" + i + ".txt", "Band" + i, (x, y) => Band(x, 3600 - 100 * i));
        using var t = Start("Sample.txt");
        Library(t, "Bad", dir);
        Assert.True(Run(t));
        // The failing references don't stop the search, and Component still ranks first.
        Assert.Equal("Component", Hits(t, 0)[0].Name);
        Ui.Run(() =>
        {
            // An unloadable reference is reported once against All spectra, and pair errors
            // against the searched spectrum, each with reference, library and message.
            Assert.Equal(new[] { "All spectra|A_Broken.txt#0|Bad|The reference spectrum is not valid.", "Sample|Far|Bad|The x-ranges of the spectra do not overlap.",
                "Sample|Two|Bad|Too few points to compare." },
                ((DataTable)F(Display(t), "errorTable")).Rows.Cast<DataRow>().Select(r => string.Join("|", r.ItemArray)));
            var link = (LinkLabel)F(Display(t), "errorLinkLabel");
            Assert.True(link.Visible);
            // The visible link opens one Search Errors message listing the spectra of the errors.
            Assert.Equal("Search Errors|All spectra,Sample,Sample", Dialog(() => typeof(LinkLabel).GetMethod("OnLinkClicked", Any).Invoke(link, new object[] { new LinkLabelLinkClickedEventArgs(link.Links[0]) })));
        });
    }

    [Fact]
    public void RefusedWithoutLibraryReferencesOrSelectedSpectrum()
    {
        // An empty folder serves as a library with no spectra.
        string empty = Temp();
        Directory.CreateDirectory(empty);
        using var t = Start("Sample.txt");
        // A refusal shows one message and neither ends a search within a second nor leaves
        // results; the ?. covers a graph without a Search result.
        Func<string> refusal = () => Dialog(() => Assert.False(Run(t, 1000) || t.Graph.ProcessResult("Search")?.NumberOfResults > 0));
        Assert.Equal("No Library|No library is included in the search.", refusal());
        Library(t, "Empty", empty);
        Assert.Equal("Search|The included libraries hold no spectra.", refusal());
        Library(t);
        // Unchecking the graph's list entry deselects the only spectrum while both libraries are
        // included.
        Ui.Run(() => ((CheckedListBox)F(t.Graph, "list")).SetItemChecked(0, false));
        Assert.Equal("Search|No spectrum is selected.", refusal());
    }
}
