// The example start: the host stand-in (stubs/Host*.cs) with this plug-in, as the host application starts it.
// Usage: Example.exe [-data <user data folder>] [spectrum files...]  (default: Data/Sample.txt)
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Windows.Forms;
using HostStandIn;

static class Program
{
    [STAThread]
    static void Main(string[] args)
    {
        // BaseDirectory is the executable's folder. Both the default sample file and a relative
        // user data folder are resolved against it, not against the working directory.
        string folder = AppDomain.CurrentDomain.BaseDirectory;
        string userData = ConfigurationManager.AppSettings["UserDataFolder"];
        List<string> files = new List<string>();
        for (int i = 0; i < args.Length; i++)
        {
            // Only "-data" followed by a value sets the user data folder, overriding the
            // UserDataFolder app setting. A trailing "-data" with nothing after it is added as a
            // spectrum file name instead.
            if (args[i] == "-data" && i + 1 < args.Length)
                userData = Path.GetFullPath(args[++i]);
            else
                files.Add(args[i]);
        }
        if (files.Count == 0)
            files.Add(Path.Combine(folder, "Data", "Sample.txt"));

        Application.EnableVisualStyles();
        // Path.Combine returns userData unchanged when it is rooted, so a -data path (already made
        // absolute) stays as given, while a relative configured folder ends up under the
        // executable folder. The dictionary gives Host two pairs of assembly-qualified type names.
        Host host = new Host(Path.GetFullPath(Path.Combine(folder, userData)), files, new Dictionary<string, string>
        {
            { "Dralaren.GarmeNex.MSSearchProcess.PESearchProcessPlugin, MSSearchProcess", "Dralaren.GarmeNex.MSSearchProcess.PESearchTransformUI, MSSearchProcess" },
            { "Dralaren.GarmeNex.MSSearchProcess.PEProcessPluginSearchPeaks, MSSearchProcess", "Dralaren.GarmeNex.MSSearchProcess.PETransformUISearchPeaks, MSSearchProcess" }
        });
        // Application.Run blocks here until the host's main window closes.
        Application.Run(host.MainWindow);
    }
}
