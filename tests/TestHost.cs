using System;
using System.Collections.Generic;
using System.IO;
using HostStandIn;

namespace Tests
{
    /// <summary>
    /// The host stand-in started as the example starts it, on the tests' UI thread, with its own user
    /// data folder; Dispose saves and closes the plug-ins as the host does on exit.
    /// </summary>
    sealed class TestHost : IDisposable
    {
        public static readonly Dictionary<string, string> ProcessTypes = new Dictionary<string, string>
        {
            { "Dralaren.GarmeNex.MSSearchProcess.PESearchProcessPlugin, MSSearchProcess", "Dralaren.GarmeNex.MSSearchProcess.PESearchTransformUI, MSSearchProcess" },
            { "Dralaren.GarmeNex.MSSearchProcess.PEProcessPluginSearchPeaks, MSSearchProcess", "Dralaren.GarmeNex.MSSearchProcess.PETransformUISearchPeaks, MSSearchProcess" }
        };

        public readonly string UserData;
        public readonly Host Host;
        bool exited;

        public TestHost(string userData = null, params string[] files)
        {
            UserData = userData ?? Path.Combine(Path.GetTempPath(), "searchtests-" + Guid.NewGuid().ToString("N"));
            var list = new List<string>(files.Length > 0 ? files : new[] { Data("Sample.txt") });
            Host = Ui.Run(() => new Host(UserData, list, ProcessTypes));
        }

        public static string Data(string name)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", name);
        }

        public HostGraph Graph { get { return Host.Graphs[0]; } }

        /// <summary>Included search regions (start, end pairs) on the graph, as the component panel sets them; on the UI thread.</summary>
        public void SearchRegions(params double[] startEnd)
        {
            var table = new System.Data.DataTable();
            foreach (var c in new[] { "Start", "End", "Include" }) table.Columns.Add(c, c == "Include" ? typeof(bool) : typeof(double));
            for (int i = 0; i < startEnd.Length; i += 2) table.Rows.Add(startEnd[i], startEnd[i + 1], true);
            var regions = new Dralaren.GarmeNex.MSSearchProcess.RegionSearchParameters();
            regions.Initialize(table);
            Graph.Tag = regions;
        }

        public void Exit()
        {
            if (exited) return;
            exited = true;
            Ui.Run(() => { Host.Exit(); Host.MainWindow.Dispose(); });
        }

        public void Dispose() { Exit(); }
    }
}
