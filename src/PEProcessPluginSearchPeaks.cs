using System;
using Infragistics.Win.UltraWinToolbars;
using AxGSGRAPH32Lib;
using Dralaren.GarmeNex.MSInterfaces;
using Dralaren.GarmeNex.MSProcessBase;
using Dralaren.GarmeNex.Support;

namespace Dralaren.GarmeNex.MSSearchProcess
{
    /// <summary>
    /// Table and column names under which the setup grid's column widths are stored. Each value
    /// must match the stored key exactly; ReadOnlyWidth is stored under "ProtectedWidth" and
    /// IncludeWidth under "Include Width", with a space.
    /// </summary>
    public struct SearchSetupLayoutIDs
    {
        public static string SearchSetupLayoutTableName = "SearchSetupLayout";
        public static string NameWidth = "NameWidth";                            // Pixels
        public static string DescriptionWidth = "DescriptionWidth";              // Pixels
        public static string PathWidth = "PathWidth";                            // Pixels
        public static string ReadOnlyWidth = "ProtectedWidth";                   // Pixels
        public static string IncludeWidth = "Include Width";
    }

    /// <summary>
    /// Adds the search-for-component command to popup menus, graph toolbars and curve menus. Every
    /// setup method swallows exceptions, so a failure leaves the command missing rather than
    /// stopping the host.
    /// </summary>
    internal class PEProcessPluginSearchPeaks :PEProcessPluginBase, IMSPopupMenuSetup, IMSPopupToolSetup, IMSGSGraphMenuSetup     
    {
        private string searchIconName = "Search.ico";                               // Search single spectrum against library
        private string searchComponentsIconName = "SearchComponents.ico";           // Search single component against library

        /// <summary>
        /// Constructor. 
        /// We expect these plugins to be created using the class factory of the host app
        /// </summary>
        public PEProcessPluginSearchPeaks()
        {
            m_UILocation = UILocation.UIL_AFTERPROCESSING;
            m_strParentID = string.Empty;           
            // Fixed identifier of this plug-in. Changing it makes it a different plug-in to the
            // host.
            m_strID = "0EA57F20-E1F1-4629-B674-404841975FDF";    // Interface Identifier assigned with FrmGUIDGen.exe
            m_strInitData = string.Empty;
        }
        /// <summary>
        /// Initialize the plugin object - sets the display name, caption and icons
        /// Return True once the plugin is initialized
        /// </summary>
        public override bool Initialize(IMSHost host)
        {
            // Runs the setup only once; later calls just return the stored flag.
            if (!m_bInitialized)
            {
                base.Initialize(host);

                m_strDisplayName = LString(ResIds.IDS_PROCESS_SEARCH_COMPONENTS);
                shortcut = System.Windows.Forms.Shortcut.None;
                displayCaption = LString(ResIds.IDS_PROCESS_SEARCH_COMPONENTS);
                displayTooltip = "";

                // Both icon arguments are the search icon, so the plug-in uses the same image for
                // both.
                LoadIcons(searchIconName, searchIconName);

                m_bInitialized = true;
            }
            return m_bInitialized;
        }
        /// <summary>
        /// Gets the localized strings.
        /// </summary>
        internal string GetLString(ValueType stringId)
        {
            return LString(stringId);
        }

        /// <summary>
        /// Popup support for plugin in the context menu of other plugins e.g. DataSetTable
        /// </summary>
        public void SetupPopupMenu(Object parentMenu, ref string lastGroup)
        {
            try
            {
                // The "SearchPopup" submenu is shared: it is created once and later calls only add
                // items to it.
                Object searchMenu = HostApplication.GetTool("SearchPopup");
                if (searchMenu == null)
                {
                    string captionK = LString(ResIds.IDS_PROCESS_SEARCH_CAPTION);
                    string groupK = "Results";
                    // get the three images used by this menu item
                    System.Drawing.Image[] images = Load.ImagesFromIconFile(searchIconName);
                    // A new group starts only when the previous group differs, compared
                    // case-insensitively, and is not empty. Either way, lastGroup is then set to
                    // "Results".
                    bool groupChange = (string.Compare(lastGroup, groupK, true) != 0) && (lastGroup != "");

                    // Assumes ImagesFromIconFile returns at least two images; fewer raises an
                    // exception that the catch below absorbs.
                    HostApplication.AddPopupMenuItem(parentMenu, "SearchPopup", captionK, groupChange, System.Windows.Forms.Shortcut.None, images[0], images[1]);

                    lastGroup = groupK;
                }

                // Add the Search Components menu item
                if (null == searchMenu)
                {
                    // Reads the tool again because AddPopupMenuItem does not return the menu it
                    // creates.
                    searchMenu = HostApplication.GetTool("SearchPopup");
                }
                if (searchMenu != null)
                {
                    // Search Components
                    string captionC = LString(ResIds.IDS_PROCESS_SEARCH_COMPONENTS);
                    string nameC = this.processID;
                    System.Drawing.Image[] imagesC = Load.ImagesFromIconFile(searchComponentsIconName);
                    HostApplication.AddMenuItem(searchMenu, nameC, captionC, false, System.Windows.Forms.Shortcut.None, imagesC[0], imagesC[1]);
                }
            }
            catch (System.Exception)
            {
                // Cannot access tools on CSample, Cgroup - just return
            }
        }

        /// <summary>
        /// Popup support for plugin in the context menu of the main graph
        /// </summary>
        public void SetupPopupTool(IMSGraph graph)
        {
            try
            {
                if (graph != null)
                {
                    // The cast fails for a graph whose toolbar manager is not an
                    // UltraToolbarsManager, and the catch below then skips the whole setup.
                    UltraToolbarsManager manager = (UltraToolbarsManager)graph.ToolbarsManager;

                    // Search Tool - this is a PopupMenuTool so that a toolbar button won't be created (metric)
                    string toolKSearch = "SearchPopup";
                    string captionKSearch = LString(ResIds.IDS_SEARCH_BUTTON);
                    string tooltipKSearch = "";
                    System.Drawing.Image[] imagesK = Load.ImagesFromIconFile(searchIconName);
                    PopupMenuTool searchTool = (PopupMenuTool)AddTool(manager, typeof(PopupMenuTool), toolKSearch, captionKSearch, tooltipKSearch, System.Windows.Forms.Shortcut.None, imagesK[0], imagesK[1]);
                    // A missing "Process" toolbar throws here, before the components button is
                    // added.
                    UltraToolbar processToolbar = manager.Toolbars["Process"];
                    // Checked first so that repeated setup does not add a second search button.
                    if (!processToolbar.Tools.Exists(toolKSearch))
                    {
                        processToolbar.Tools.Add(searchTool);
                        searchTool.InstanceProps.IsFirstInGroup = false;
                        searchTool.SharedProps.Category = processToolbar.Text;
                    }


                    // Search Components
                    string toolC = this.ProcessID;
                    captionKSearch = LString(ResIds.IDS_PROCESS_SEARCH_COMPONENTS);
                    tooltipKSearch = "";
                    imagesK = Load.ImagesFromIconFile(searchComponentsIconName);
                    AddTool(manager, typeof(ButtonTool), toolC, captionKSearch, tooltipKSearch, System.Windows.Forms.Shortcut.None, imagesK[0], imagesK[1]);
                    // Guards against adding the components item to the popup twice.
                    if (!searchTool.Tools.Exists(toolC))
                    {
                        searchTool.Tools.AddTool(toolC);
                    }
                }

            }
            catch (System.Exception)
            {
                // Cannot access tools on CSample - just return
            }
        }

        public override bool IsChainProcess
        {
            get { return false; }
        }

        public void AddCurveMenuItem(string processMenu, object gsGraph)
        {
            try
            {
                // have to use the type from the calling side            
                AxGsgraph32 gsGraph32 = (AxGsgraph32)gsGraph;
                String caption = LString(ResIds.IDS_PROCESS_SEARCH_COMPONENTS);
                int menuID = this.MenuID;
                gsGraph32.AddCurveMenuItem(processMenu, caption, menuID);
            }
            catch (System.Exception)
            {
                // Ignore right-click related exceptions - a more robust solution involves listening for curve deselects from graph
            }
        }
    }
}
