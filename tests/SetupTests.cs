/*
 * Drives the search setup panel as a user would, reaching private controls by reflection, and
 * checks what ends up in the host's Libraries table, in the plugin's central parameters and in the
 * recorded dialogs. Each test goes through Run, which builds a TestHost, shows its main window and
 * takes the panel as the first control of the control panel, then hands both to the test body and
 * an optional second step. F and Call find fields and methods by walking the type chain. The grid
 * helpers raise the inner view's protected On* methods in the order a mouse or keyboard would. The
 * folder and dialog helpers swap a static delegate, so each one restores the default in a finally.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Dralaren.GarmeNex.MSInterfaces;
using Dralaren.GarmeNex.MSSearchProcess;
using Dralaren.GarmeNex.Support;
using HostStandIn;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win.UltraWinToolbars;
using Xunit;
using P = Dralaren.GarmeNex.MSSearchProcess.PESearchSetupDisplay;

namespace Tests;

// The start (S1) and the setup panel's jobs (U1-U7), then the rules they rest on.
public class SetupTests
{
    /// <summary>
    /// DeclaredOnly makes each lookup see only the members one type declares, which is why F and
    /// Call step through BaseType themselves.
    /// </summary>
    const BindingFlags All = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly;
    /// <summary>
    /// Data is the folder that holds the sample files, found through one known file in it; Sub is a
    /// Polymers folder under the global libraries folder, used as a second global library in U2 to
    /// U4.
    /// </summary>
    static readonly string Data = Path.GetDirectoryName(TestHost.Data("Sample.txt")), Extra = TestHost.Data("Extra.spl"),
                           Sub = Path.Combine(SearchLibraryUtils.GlobalLibrariesFolder, "Polymers");
    /// <summary>
    /// The columns that Values compares for a library row, in this order: name, type, read-only
    /// flag and include flag.
    /// </summary>
    static readonly string[] Keys = { "Name", "LibraryType", "ReadOnly", "Include" };
    /// <summary>
    /// Expected dialog entries for an add that hits a listed path and for one with an unknown
    /// extension; U2 and the last test compare the recorded dialogs against these.
    /// </summary>
    const string Exists = "Add Library|This library is already in the list.", NotSupported = "Add Library|This type of library file is not supported.";

    /// <summary>
    /// Returns the named field's value from the object's own type or from the nearest base type
    /// that declares it, cast to T; the first match wins, so a derived field hides one of the same
    /// name further up.
    /// </summary>
    static T F<T>(object o, string name)
    {
        for (Type t = o.GetType(); ; t = t.BaseType) if (t.GetField(name, All) != null) return (T)t.GetField(name, All).GetValue(o);
    }

    /// <summary>
    /// Invokes the first method with this name and this number of parameters, searching the runtime
    /// type and then its bases; overloads with equal parameter counts are not told apart, so the
    /// first one reflection lists is taken, and its result comes back boxed, or null for void.
    /// </summary>
    static object Call(object o, string name, params object[] args)
    {
        for (Type t = o.GetType(); ; t = t.BaseType)
            foreach (MethodInfo m in t.GetMethods(All))
                if (m.Name == name && m.GetParameters().Length == args.Length) return m.Invoke(o, args);
    }

    // The host as the example starts it, window shown; test runs on the UI thread, then off it.
    static void Run(Action<TestHost, P> test, Action<TestHost, P> then = null, string folder = null)
    {
        // The using also covers the optional second step, which runs before the host is disposed.
        using var t = new TestHost(folder);
        // The window is shown first, and the setup panel is then read as the first control of its
        // control panel.
        var p = Ui.Run(() => { t.Host.MainWindow.Show(); return (P)t.Host.MainWindow.ControlPanel.Controls[0]; });
        Ui.Run(() => test(t, p));
        // The second step runs outside Ui.Run, so helpers such as Search can enter Ui.Run
        // themselves and then wait.
        then?.Invoke(t, p);
    }

    /// <summary>
    /// Index 0 is the search plugin; S1 checks this order.
    /// </summary>
    static PESearchProcessPlugin Plugin(TestHost t) => (PESearchProcessPlugin)t.Host.Processes[0];
    static DataTable Libraries(TestHost t) => t.Host.Storage.GetDataTable("Libraries");
    /// <summary>
    /// Single quotes in the path are doubled so the DataTable filter stays valid, and /x/O'Neil
    /// becomes the literal '/x/O''Neil'; Single throws unless exactly one row matches, so each use
    /// also asserts the path is listed once.
    /// </summary>
    static DataRow Row(TestHost t, string path) => Libraries(t).Select("Path = '" + path.Replace("'", "''") + "'").Single();
    /// <summary>
    /// LibraryType is cast back to the enum so it equals the enum values in the expected arrays;
    /// the other columns come back as stored.
    /// </summary>
    static object[] Values(DataRow r, params string[] keys) => keys.Select(k => k == "LibraryType" ? (LibraryType)r[k] : r[k]).ToArray();
    /// <summary>
    /// ultraGrid1 is the library grid and ultraGrid2 is the blank-region grid, as U1 and U5 use
    /// them.
    /// </summary>
    static UltraGrid Grid(P p, int n) => F<UltraGrid>(p, "ultraGrid" + n);
    static void Press(P p, string button) => F<Button>(p, button).PerformClick();
    /// <summary>
    /// Skipping the first from entries leaves only the dialogs recorded since a test noted the
    /// count.
    /// </summary>
    static string[] Dialogs(int from) => Ui.Dialogs.Skip(from).ToArray();
    /// <summary>
    /// The grid keeps its rows in a private DataGridView field named view, which the click and edit
    /// helpers drive directly.
    /// </summary>
    static DataGridView View(UltraGrid g) => F<DataGridView>(g, "view");

    // The pointer enters the cell and clicks it.
    static void Click(UltraGrid g, string key, int row, MouseButtons button = MouseButtons.Left)
    {
        // The column is looked up by key on the inner view so the event arguments carry its index.
        int col = View(g).Columns[key].Index;
        Call(View(g), "OnCellMouseEnter", new DataGridViewCellEventArgs(col, row));
        // The press lands at the centre of the cell's display rectangle; false asks for the whole
        // cell rather than its clipped part.
        var r = View(g).GetCellDisplayRectangle(col, row, false);
        // Down, up and click are raised in the order Windows sends them for one click.
        foreach (string m in new[] { "OnMouseDown", "OnMouseUp", "OnMouseClick" })
            Call(View(g), m, new MouseEventArgs(button, 1, r.X + r.Width / 2, r.Y + r.Height / 2, 0));
    }

    // A double click on the cell, its text typed over, the edit ended.
    static void Edit(UltraGrid g, int row, string key, string text)
    {
        // Setting ActiveCell first makes the double click and the typed text apply to this cell.
        g.ActiveCell = g.Rows[row].Cells[key];
        Call(View(g), "OnCellDoubleClick", new DataGridViewCellEventArgs(View(g).Columns[key].Index, row));
        // Selecting all of the current text before setting SelText replaces the text instead of
        // inserting into it.
        g.ActiveCell.SelStart = 0; g.ActiveCell.SelLength = g.ActiveCell.Text.Length; g.ActiveCell.SelText = text;
        // Leaving edit mode commits the value; a value the grid refuses keeps the cell in edit
        // mode, which U5 checks.
        g.PerformAction(UltraGridAction.ExitEditMode);
    }

    // Add > folder (the storage's dialog answers) or files.
    static void AddFolder(P p, string folder)
    {
        // The folder browser is answered with the given folder and OK without being shown.
        HostStorage.ShowDialog = d => { ((FolderBrowserDialog)d).SelectedPath = folder; return DialogResult.OK; };
        // The finally puts back the hook that really shows the dialog, so a failing add does not
        // leave later tests with every folder dialog answered.
        try { Add(p, "LibraryFolder"); } finally { HostStorage.ShowDialog = d => d.ShowDialog(); }
    }

    /// <summary>
    /// Files go through the panel's own open-file dialog, unlike folders, which go through the
    /// storage hook.
    /// </summary>
    static void AddFiles(P p, params string[] files) => Answer(p, () => Add(p, "LibraryFile"), files);

    static void Add(P p, string key)
    {
        var add = F<Infragistics.Win.Misc.UltraDropDownButton>(p, "ultraDropDownButtonAdd");
        // The Add drop-down's items are popup tools; the one with the given key, LibraryFolder or
        // LibraryFile, is clicked by calling its Click method.
        Call(((PopupMenuTool)add.PopupItemProvider.Tools[add.PopupItemKey]).Tools[key], "Click");
    }

    // The panel's file dialog, once shown, gets the names typed and Open pressed.
    static void Answer(P p, Action open, params string[] files)
    {
        // The dialog keeps its window in a private field named form, so the handler below can
        // catch that window becoming visible.
        var dialog = F<OpenFileDialog>(p, "openFileDialog1");
        var form = F<Form>(dialog, "form");
        EventHandler shown = null;
        // The handler is declared before it is assigned so it can unsubscribe itself; it acts only
        // on the first visibility change after open starts.
        shown = (s, e) =>
        {
            form.VisibleChanged -= shown;
            // Each name is quoted and the names are separated by spaces, so two files are typed as
            // "a" "b".
            F<ComboBox>(dialog, "fileNameComboBox").Text = string.Join(" ", files.Select(f => $"\"{f}\""));
            F<Button>(dialog, "openSaveButton").PerformClick();
        };
        // The handler must be attached before open runs, because open may show the dialog modally
        // and only return once it has closed.
        form.VisibleChanged += shown;
        open();
    }

    // Search > Search spectra with the global library included, till it ends.
    static void Search(TestHost t, Action<SynchEventArgs> watch)
    {
        bool done = false;
        // The search counts as over when a Searching event carries false; watch sees every event,
        // that last one included.
        t.Host.Synchronize += (s, e) => { watch(e); done |= e.EventID == "Searching" && false.Equals(e.Data); };
        // Row 0 of Libraries is included before the process starts, so at least that library is
        // searched.
        Ui.Run(() => { Libraries(t).Rows[0]["Include"] = true; t.Graph.RunProcess(Plugin(t).ProcessID); });
        // The test fails unless WaitFor reports that the closing event was seen.
        Assert.True(Ui.WaitFor(() => done));
    }

    // A blank 16x16 icon file.
    static string IconFile()
    {
        var b = new List<byte> { 0, 0, 1, 0, 1, 0, 16, 16, 0, 0, 1, 0, 32, 0 };
        foreach (int i in new[] { 1128, 22, 40, 16, 32, 0x200001 }) b.AddRange(BitConverter.GetBytes(i));
        // The icon is always written to the same temporary path, so a second call returns an equal
        // string; U3 and U4 compare IconPath against one.
        string path = Path.Combine(Path.GetTempPath(), "setuptests.ico");
        File.WriteAllBytes(path, b.Concat(new byte[1112]).ToArray());
        return path;
    }

    [Fact]
    public void S1_StartCreatesThePluginsAndPlacesTheirPanelAndTools() => Run((t, p) =>
    {
        // The two plugins must come in this order; Plugin relies on the search plugin being first.
        Assert.Equal(new[] { "PESearchProcessPlugin", "PEProcessPluginSearchPeaks" }, t.Host.Processes.Select(x => x.GetType().Name));
        // Library rows are keyed on ID alone.
        Assert.Equal("ID", Libraries(t).PrimaryKey.Single().ColumnName);
        var graph = (UltraToolbarsManager)t.Graph.ToolbarsManager;
        var menus = t.Host.MainWindow.MenuManager.Tools;
        // SearchPopup must sit both on the graph's Process toolbar and in the main window's
        // Process menu.
        Assert.True(graph.Toolbars["Process"].Tools.Exists("SearchPopup") && ((PopupMenuTool)menus["Process"]).Tools.Exists("SearchPopup"));
        var ids = t.Host.Processes.Select(x => x.ProcessID);
        // Each SearchPopup holds one tool per plugin, keyed by its ProcessID and in plugin order;
        // the graph's popup is listed first and the menu's second, so the expected sequence is the
        // IDs twice.
        Assert.Equal(ids.Concat(ids), new[] { graph.Tools, menus }.SelectMany(x => ((PopupMenuTool)x["SearchPopup"]).Tools.Select(k => k.Key)));
        var curves = ((ToolStripMenuItem)t.Graph.GraphControl.ContextMenuStrip.Items["Process"]).DropDownItems;
        // The Process item of the graph's context menu lists exactly these two commands, in this
        // order.
        Assert.Equal(new[] { "Search spectra", "Search for component" }, curves.Cast<ToolStripItem>().Select(x => x.Text));
    });

    [Fact]
    public void U1_SetupPanelShowsTheLibrariesAndTheParameters() => Run((t, p) =>
    {
        var columns = Grid(p, 1).Rows.Band.Columns;
        // A fresh host starts with one library, named Library 1.
        Assert.Equal(new[] { "Library 1" }, Grid(p, 1).Rows.Select(r => r.Cells["Name"].Text));
        // The grid has an Icon column, LastChangedby is hidden, and the overlap range option is
        // the one checked.
        Assert.True(columns.Exists("Icon") && columns["LastChangedby"].Hidden && F<RadioButton>(p, "OverlapBut").Checked);
        // The defaults are 10 hits, a range start of 4000 and no blank regions; 0 and the row
        // count widen to decimal, so both arrays are decimal[].
        Assert.Equal(new[] { 10m, 4000m, 0 }, new[] { F<NumericUpDown>(p, "DisplayHitsSpinner").Value, F<NumericUpDown>(p, "StartNum").Value, Grid(p, 2).Rows.Count });
    });

    [Fact]
    public void U2_AddFolderAndFilesRefusingDuplicatesAndOtherTypes() => Run((t, p) =>
    {
        // n counts the dialogs recorded so far, so the later check sees only those from this test.
        int n = Ui.Dialogs.Count;
        AddFolder(p, Data);
        // The second add of the same folder is refused with Exists.
        AddFolder(p, Data);
        // Of the two files only Extra.spl is added; Component.txt is refused with NotSupported.
        AddFiles(p, Extra, TestHost.Data("Component.txt"));
        // Adding Extra.spl again gives Exists.
        AddFiles(p, Extra);
        AddFolder(p, Sub);
        Row(t, Sub)["Path"] = "Polymers"; // as Make Path Relative stores it
        // The add of the absolute path is still refused, so a stored relative path matches its
        // full form under the global libraries folder.
        AddFolder(p, Sub);
        // Library 1, the Data folder, Extra.spl and Sub make four rows.
        Assert.Equal(4, Libraries(t).Rows.Count);
        // A folder becomes a user-defined library that is writable and included.
        Assert.Equal(new object[] { "Library 2", LibraryType.UserDefined, false, true }, Values(Row(t, Data), Keys));
        // An .spl file becomes a Proprietary library that is read-only.
        Assert.Equal(new object[] { "Library 3", LibraryType.Proprietary, true, true }, Values(Row(t, Extra), Keys));
        // The dialogs come in this order: duplicate folder, unsupported file, duplicate file,
        // duplicate relative folder.
        Assert.Equal(new[] { Exists, NotSupported, Exists, Exists }, Dialogs(n));
        // A closed chain step's setup no longer answers the host: one folder dialog, the panel's.
        var chain = new HostChainWindow(t.Host, t.Graph, Plugin(t));
        chain.Show();
        chain.Close();
        int browsed = 0;
        // Every folder dialog is counted and answered with a path that differs from every listed
        // library, so the add is not refused as a duplicate.
        HostStorage.ShowDialog = d => { browsed++; ((FolderBrowserDialog)d).SelectedPath = Extra + "x"; return DialogResult.OK; };
        try { t.Host.FireSynch(null, new SynchEventArgs("AddLibraryFolder", null)); } finally { HostStorage.ShowDialog = d => d.ShowDialog(); }
        // Exactly one dialog and one new row, five rows in all.
        Assert.Equal(new object[] { 1, 5 }, new object[] { browsed, Libraries(t).Rows.Count });
    });

    [Fact]
    public void U3_RemoveSelectedAndClearGoThroughThePluginAlsoForStoredLibraries()
    {
        string folder = null;
        // The first session adds Sub and Extra.spl and keeps its user data folder, so the second
        // Run starts from what was stored.
        Run((t, p) => { folder = t.UserData; AddFolder(p, Sub); AddFiles(p, Extra); });
        Run((t, p) =>
        {
            int n = Ui.Dialogs.Count;
            var grid = Grid(p, 1);
            DataRow file = Row(t, Extra);
            // Remove starts disabled while no row is selected.
            Assert.False(F<Button>(p, "ultraButtonRemove").Enabled);
            Click(grid, "Name", 1);
            Press(p, "ultraButtonRemove");
            // Removing Sub, a global library, first asks (the first expected dialog, for Library
            // 2) and then the row goes; Extra.spl moves up to row 1.
            Assert.Equal(new[] { "Library 1", "Library 3" }, grid.Rows.Select(r => r.Cells["Name"].Text));
            object renamed = null;
            // The handler keeps the object sent with ChangeLibraryName, so the test can check that
            // a rename reports the same DataRow that holds Extra.spl.
            t.Host.Synchronize += (s, e) => { if (e.EventID == "ChangeLibraryName") renamed = e.Data; };
            Edit(grid, 1, "Name", "Extra");
            Assert.Same(file, renamed);
            Click(grid, "Icon", 1);
            // Clicking the Icon cell brings up the floating button, and pressing it opens the
            // panel's file dialog, which is answered with the icon file.
            Answer(p, () => Press(p, "FloatingButton"), IconFile());
            grid.ActiveCell = grid.Rows[1].Cells["Include"];
            // A space typed on the active Include cell switches it from true to false.
            Call(View(grid), "OnKeyPress", new KeyPressEventArgs(' '));
            // Both changes reach the stored row, not only the grid.
            Assert.Equal(new object[] { IconFile(), false }, Values(file, "IconPath", "Include"));
            Click(grid, "Name", 1);
            Press(p, "ultraButtonRemove");
            // A row loaded from storage is marked Deleted rather than taken out of the table.
            Assert.Equal(DataRowState.Deleted, file.RowState);
            Press(p, "ultraButtonClear");
            Assert.Equal(0, grid.Rows.Count);
            // Clear asks once more, for the global Library 1, which gives the second expected
            // dialog.
            Assert.Equal(new[] { 2, 1 }.Select(i => $"Remove Global Library|Library {i} is a global library. Remove it from the list?"), Dialogs(n));
        }, null, folder);
    }

    [Fact]
    public void U4_IncludeReadOnlyRenameIconAndRelativePath() => Run((t, p) =>
    {
        AddFolder(p, Sub);
        AddFiles(p, Extra);
        var grid = Grid(p, 1);
        DataRow global = Libraries(t).Rows[0];
        // The global library starts not included and writable (see U6), so these clicks switch
        // both flags to true.
        Click(grid, "Include", 0);
        Click(grid, "ReadOnly", 0);
        // Row 2 is Extra.spl, which is added read-only; after the click it is still read-only.
        Click(grid, "ReadOnly", 2);
        Assert.True((bool)Row(t, Extra)["ReadOnly"]);
        Edit(grid, 0, "Name", "Polymers");
        Edit(grid, 0, "Description", "Reference polymers");
        Assert.Equal(new object[] { true, true, "Polymers", "Reference polymers" }, Values(global, "Include", "ReadOnly", "Name", "Description"));
        Click(grid, "Icon", 0);
        // Child index 0 puts the floating button in front of the cells.
        Assert.Equal(0, grid.Controls.GetChildIndex(F<Control>(p, "FloatingButton")));
        Answer(p, () => Press(p, "FloatingButton"), IconFile());
        Assert.Equal(IconFile(), global["IconPath"]);
        // The chosen icon is also shown as the cell image.
        Assert.NotNull(grid.Rows[0].Cells["Icon"].Appearance.Image);
        Click(grid, "Path", 1, MouseButtons.Right);
        var item = F<ToolStripMenuItem>(p, "makeRelPathMenuItem");
        // The right click on row 1's Path cell opens the context menu; mouse move and up on its
        // owner strip then choose the Make Path Relative item.
        foreach (string m in new[] { "OnMouseMove", "OnMouseUp" }) Call(item.Owner, m, new MouseEventArgs(MouseButtons.Left, 1, item.Bounds.X + 5, item.Bounds.Y + 5, 0));
        // Sub lies under the global libraries folder, so it is stored relative to that folder as
        // Polymers.
        Assert.Equal("Polymers", Libraries(t).Rows[1]["Path"]);
    });

    [Fact]
    public void U5_ParametersAndBlankRegionsSetTheCentralParametersTheSearchUses() => Run((t, p) =>
    {
        var tabs = F<Infragistics.Win.UltraWinTabControl.UltraTabControl>(p, "ultraTabControl1");
        tabs.SelectedTab = tabs.Tabs[1];
        // DoEvents lets the tab switch finish before the controls on that tab are set.
        Application.DoEvents();
        F<NumericUpDown>(p, "DisplayHitsSpinner").Value = 2;
        // Choosing StartEndBut turns overlap off, which reaches the plugin as UseOverlap false.
        F<RadioButton>(p, "StartEndBut").PerformClick();
        F<NumericUpDown>(p, "StartNum").Value = 3500;
        F<NumericUpDown>(p, "EndNum").Value = 800;
        Press(p, "AddBlankRegionBut");
        // Row 0 is never edited and keeps 2330 to 2320, as the expected values show.
        Press(p, "AddBlankRegionBut");
        Click(Grid(p, 2), "Start", 1);
        Edit(Grid(p, 2), 1, "Start", "abc");
        // Text that is not a number is refused and the cell stays in edit mode.
        Assert.True(Grid(p, 2).ActiveCell.IsInEditMode);
        // 1900.456 is stored rounded to two decimals, 1900.46.
        Edit(Grid(p, 2), 1, "Start", "1900.456");
        Edit(Grid(p, 2), 1, "End", "1800");
        Press(p, "AddBlankRegionBut");
        // A third region is added and removed again, which leaves two.
        Press(p, "RemoveBlankRegionBut");
        var central = Plugin(t).CentralTransformParameters;
        IEnumerable<double> regions() => ((ArrayList)central["BlankRegions"]).Cast<BlankRegion>().SelectMany(b => new[] { b.Start, b.End });
        Assert.Equal(new[] { 2330, 2320, 1900.46, 1800 }, regions());
        // Selecting a cell of row 0 decides which region Remove takes.
        Click(Grid(p, 2), "End", 0);
        Press(p, "RemoveBlankRegionBut");
        Assert.Equal(new[] { 1900.46, 1800 }, regions());
        // The hits, overlap and range settings reach the plugin's central parameters, with the
        // range stored as double.
        Assert.Equal(new object[] { 2, false, 3500.0, 800.0 }, new[] { "DisplayHits", "UseOverlap", "RangeStart", "RangeEnd" }.Select(k => central[k].Value));
    }, (t, p) =>
    {
        // This runs as the second step, after the UI step, so the search uses the parameters set
        // above; SearchDetails then holds 2 rows, matching DisplayHits.
        Search(t, e => { });
        DataSet result = t.Graph.ProcessResult("Search").Result;
        Assert.Equal(new object[] { 1, 2 }, new[] { result.Tables["SearchBestHits"].Rows[0]["Flags"], result.Tables["SearchDetails"].Rows.Count });
    });

    [Fact]
    public void U6_GlobalLibrariesAreRegisteredOnceAtStartAlsoWhenMadeRelative()
    {
        string folder = null, global = SearchLibraryUtils.GlobalLibrariesFolder, sub = Path.Combine(global, "U6"), file = sub + ".spl";
        // A folder and an .spl file are placed in the global libraries folder before the host
        // starts.
        Directory.CreateDirectory(sub);
        File.Copy(Extra, file, true);
        try
        {
            Run((t, p) =>
            {
                folder = t.UserData;
                // The global folder itself is Library 1, of unknown type, writable and not
                // included.
                Assert.Equal(new object[] { "Library 1", LibraryType.LibraryUnknown, false, false }, Values(Row(t, global), Keys));
                Row(t, sub)["Path"] = "U6";
                // Both new rows are rewritten to paths relative to the global folder, the form
                // Make Path Relative stores.
                Row(t, file)["Path"] = "U6.spl";
            });
            // A second start on the same user data still has three rows: the relative paths are
            // recognised, not added again, with the file listed before the folder.
            Run((t, p) => Assert.Equal(new[] { global, "U6.spl", "U6" }, Libraries(t).Rows.Cast<DataRow>().Select(r => r["Path"])), null, folder);
        }
        finally { Directory.Delete(sub); File.Delete(file); }
    }

    [Fact]
    public void U7_SetupIsLockedWhileASearchRunsAndClosingIsChecked() => Run((t, p) => { }, (t, p) =>
    {
        var seen = new List<string>();
        int n = Ui.Dialogs.Count;
        Search(t, e =>
        {
            // For each Searching event the test records the event data, whether the library grid
            // and the hits spinner are enabled, and CanClose.
            if (e.EventID == "Searching")
                seen.Add(e.Data + " " + Grid(p, 1).Enabled + " " + F<Control>(p, "DisplayHitsSpinner").Enabled + " " + Plugin(t).CanClose);
        });
        // While the search runs (data True) the grid, the parameters and closing are all off; when
        // it ends (False) they all come back.
        Assert.Equal(new[] { "True False False False", "False True True True" }, seen);
        Ui.Run(() =>
        {
            // F1 sent through the main window's ProcessCmdKey gives the help entry for the setup
            // view.
            Call(t.Host.MainWindow, "ProcessCmdKey", new Message(), System.Windows.Forms.Keys.F1);
            Edit(Grid(p, 1), 0, "Name", " ");
            // A name of a single space counts as empty, and while it stands CanClose is false.
            Assert.False(Plugin(t).CanClose);
            Edit(Grid(p, 1), 0, "Name", "Polymers");
            // A real name allows closing again.
            Assert.True(Plugin(t).CanClose);
        });
        string empty = "Search|The library name cannot be empty.";
        Assert.Equal(new[] { "Search Running|A search is running. Wait until it has finished.", "Help|Help topic: SpectralLibrariesSetupView", empty, empty }, Dialogs(n));
    });

    [Fact]
    public void NewLibrariesAreTypedByExtensionNamedByFreeNumberAndFoundAgainByPathOrName() => Run((t, p) =>
    {
        int n = Ui.Dialogs.Count;
        var files = new[] { "/x/a.lbd", "/x/b.IDX", "/x/c.sdbx", "/x/d.DLB", "/x/e.spl", "/x/f.Spl", "/x/g.txt" };
        // The type follows the extension; in this list only f.Spl and g.txt give 5, and those two
        // are the files refused.
        Assert.Equal(new[] { 1, 2, 2, 3, 4, 5, 5 }, files.Select(f => (int)(LibraryType)Call(Plugin(t), "GetLibraryType", f)));
        foreach (string f in files) Call(p, "AddFileLibrary", f);
        // Only the first five files were added, each stored with its type.
        Assert.Equal(new[] { 1, 2, 2, 3, 4 }, files.Take(5).Select(f => (int)Row(t, f)["LibraryType"]));
        Row(t, "/x/e.spl")["Path"] = "e.spl";
        // With e.spl stored as its bare file name, an e.spl from another folder is refused as
        // already listed.
        Call(p, "AddFileLibrary", "/y/e.spl");
        Call(p, "AddFolderLibrary", "/x/O'Neil");
        // A folder whose name has a quote is added once and refused the second time; Row's quote
        // doubling keeps the lookups working.
        Call(p, "AddFolderLibrary", "/x/O'Neil");
        // One global library, five files and the folder make seven rows.
        Assert.Equal(7, Libraries(t).Rows.Count);
        Assert.Equal(new[] { NotSupported, NotSupported, Exists, Exists }, Dialogs(n));
        Libraries(t).Rows[0]["Name"] = "Library 2";
        // With Library 1 renamed to Library 2, MakeName picks the lowest free number, 1.
        Assert.Equal("Library 1", Call(p, "MakeName"));
        var table = new DataTable();
        table.Columns.Add("Name");
        for (int i = 1; i < 100; i++) table.Rows.Add("Library " + i);
        // When Library 1 to Library 99 are all taken, MakeName returns its format string with no
        // number filled in.
        Assert.Equal("Library {0}", Call(Plugin(t), "MakeName", table));
    });
}
