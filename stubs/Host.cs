// Stand-in for the host application (the program that loads the plug-ins): the host object that finds
// plug-ins, fires synch events and holds the main menu and the status bar, and that starts process plug-ins
// created by reflection from their type names.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Dralaren.GarmeNex.MSInterfaces;
using Dralaren.GarmeNex.MSProcessBase;
using Infragistics.Win.UltraWinToolbars;

namespace HostStandIn
{
    public class Host : IMSHost, IMSSynch, IMSAppInfo
    {
        public const string StorageID = "59e77e29-f9e9-11da-99d7-00142250015e";
        public const string LibrariesID = "F38AAB66-8F1D-46e3-8A15-BD5EF4ADC832";
        public const string FirstGraphID = "0b9d5a64-3f0e-4c1a-9a57-2d1c8e0f7a01";

        private readonly List<IMSPlugin> plugins = new List<IMSPlugin>();
        private readonly Dictionary<PEProcessPluginBase, Type> transformUITypes = new Dictionary<PEProcessPluginBase, Type>();

        public readonly HostStorage Storage;
        public readonly HostLibraries Libraries;
        public readonly List<PEProcessPluginBase> Processes = new List<PEProcessPluginBase>();
        public readonly List<HostGraph> Graphs = new List<HostGraph>();
        public readonly HostMainWindow MainWindow;

        /// <summary>
        /// processTypes: the type name of each process plug-in and of its transform UI. The order is the
        /// host's: Initialize, ConfigureStorage, the storage loads, InitializeFromStorage, then the windows.
        /// </summary>
        public Host(string userDataFolder, IList<string> spectrumFiles, IDictionary<string, string> processTypes)
        {
            UserDataFolder = userDataFolder;
            Directory.CreateDirectory(userDataFolder);
            GuiContext = new WindowsFormsSynchronizationContext();
            Storage = new HostStorage(this, spectrumFiles.Count > 0 ? Path.GetDirectoryName(Path.GetFullPath(spectrumFiles[0])) : Environment.CurrentDirectory);
            Libraries = new HostLibraries(this);
            plugins.Add(Storage);
            plugins.Add(Libraries);
            foreach (KeyValuePair<string, string> types in processTypes)
            {
                PEProcessPluginBase process = (PEProcessPluginBase)Activator.CreateInstance(Type.GetType(types.Key, true), true);
                transformUITypes[process] = Type.GetType(types.Value, true);
                process.MenuID = 1000 + Processes.Count;
                Processes.Add(process);
                plugins.Add(process);
                process.Initialize(this);
            }
            Processes.ForEach(p => p.StorageConfigure());
            Storage.Load();
            Processes.ForEach(p => p.StorageLoaded());

            MainWindow = new HostMainWindow(this);
            MainWindow.Shown += (sender, e) => Graphs.ForEach(g => g.ShowStoredResults());
            string lastGroup = string.Empty;
            foreach (PEProcessPluginBase process in Processes)
            {
                (process as IMSPopupMenuSetup)?.SetupPopupMenu(MainWindow.MenuManager.Tools["Process"], ref lastGroup);
                (process as IMSSetupPlugin)?.Activate(MainWindow.ControlPanel);
            }
            AddGraph(new HostGraph(this, FirstGraphID, "Graph 1", HostStorage.ReadSpectra(spectrumFiles)));
        }

        public void AddGraph(HostGraph graph)
        {
            Graphs.Add(graph);
            plugins.Add(graph);
            MainWindow.ShowGraph(graph);
            foreach (PEProcessPluginBase process in Processes)
            {
                (process as IMSPopupToolSetup)?.SetupPopupTool(graph);
                (process as IMSGSGraphMenuSetup)?.AddCurveMenuItem("Process", graph.GraphControl);
            }
            ActivePlugin = graph;
            // Results panels are made in the shown window, where they have their size to restore their layout in.
            if (MainWindow.Visible)
                graph.ShowStoredResults();
        }

        // On exit: each graph's results panels keep their layout and its results go back to their process,
        // then the plug-ins save to the storage, the storage writes its data, and the plug-ins close.
        public void Exit()
        {
            Graphs.ForEach(g => g.SaveResults());
            Processes.ForEach(p => p.SaveToStorage());
            Storage.Save();
            Processes.ForEach(p => p.Close());
        }

        // A new transform UI of the process, by reflection as the host's registry does.
        public IMSTransformUI CreateTransformUI(PEProcessPluginBase process)
        {
            return (IMSTransformUI)Activator.CreateInstance(transformUITypes[process], true);
        }

        public PEProcessPluginBase FindProcess(string processID)
        {
            return Processes.Find(p => p.ProcessID == processID);
        }

        #region IMSHost
        public IMSPlugin FindPlugin(string id)
        {
            return plugins.Find(p => string.Equals(p.ID, id, StringComparison.OrdinalIgnoreCase)) ?? Libraries.Find(id);
        }

        public List<IMSPlugin> FindChildPlugins(string parentID)
        {
            return plugins.FindAll(p => p.ParentID == parentID);
        }

        public List<IMSPlugin> FindPluginsByInterfaceType(Type interfaceType)
        {
            return plugins.FindAll(p => interfaceType.IsInstanceOfType(p));
        }

        public IMSPlugin ActivePlugin { get; set; }
        public IMSAppInfo ApplicationInfo { get { return this; } }
        public SynchronizationContext GuiContext { get; private set; }

        public object GetTool(string key)
        {
            return MainWindow.MenuManager.Tools.Exists(key) ? MainWindow.MenuManager.Tools[key] : null;
        }

        public object GetMenuTool(string popupKey, string key)
        {
            return ((PopupMenuTool)MainWindow.MenuManager.Tools[popupKey]).Tools[key];
        }

        public void AddPopupMenuItem(object parentMenu, string key, string caption, bool beginGroup, Shortcut shortcut, Image image, Image imageLarge)
        {
            AddMenuTool(new PopupMenuTool(key), (PopupMenuTool)parentMenu, caption, beginGroup, image);
        }

        public void AddMenuItem(object popupMenu, string key, string caption, bool beginGroup, Shortcut shortcut, Image image, Image imageLarge)
        {
            AddMenuTool(new ButtonTool(key), (PopupMenuTool)popupMenu, caption, beginGroup, image);
        }

        private void AddMenuTool(ToolBase tool, PopupMenuTool parent, string caption, bool beginGroup, Image image)
        {
            if (!MainWindow.MenuManager.Tools.Exists(tool.Key))
            {
                MainWindow.MenuManager.Tools.Add(tool);
                tool.SharedProps.Caption = caption;
                tool.SharedProps.AppearancesSmall.Appearance = new Infragistics.Win.Appearance { Image = image };
            }
            if (!parent.Tools.Exists(tool.Key))
                parent.Tools.AddTool(tool.Key).InstanceProps.IsFirstInGroup = beginGroup;
        }

        // Runs a process tool (key = the process ID) on the graph, as a click on that graph's toolbar does.
        public void ExecuteToolClick(IMSPlugin plugin, object toolbarsManager, ToolClickEventArgs e)
        {
            HostGraph graph = plugin as HostGraph ?? ActivePlugin as HostGraph;
            if (graph != null)
                graph.RunProcess(e.Tool.Key);
        }

        public object SetStatus(string id, string text)
        {
            MainWindow.StatusPanel(id).Text = text;
            return null;
        }

        public void CreateStatusBarPanel(string id)
        {
            MainWindow.StatusPanel(id);
        }

        public void RemoveStatusBarPanel(string id)
        {
            MainWindow.Status.Items.RemoveByKey(id);
        }

        // The host's secondary selection only steers its own library windows, which this host does not have.
        public void SetSecondaryActivePlugin(string id)
        {
        }
        #endregion

        #region IMSSynch
        public event SynchDelegate Synchronize;

        public void FireSynch(object sender, SynchEventArgs e)
        {
            Synchronize?.Invoke(sender, e);
        }
        #endregion

        #region IMSAppInfo
        public string UserDataFolder { get; private set; }
        public string UserLoginName { get { return Environment.UserName; } }
        #endregion
    }
}
