// Stand-in for the host framework's Dralaren.GarmeNex.MSProcessBase assembly (PEProcessPluginBase, the base
// class of process plug-ins). The host calls Initialize(host), then StorageConfigure() before its data
// storage loads its data and StorageLoaded() after it, then SaveToStorage() and Close() on exit.
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Dralaren.GarmeNex.MSInterfaces;
using Dralaren.GarmeNex.Support;
using Infragistics.Win.UltraWinToolbars;

namespace Dralaren.GarmeNex.MSProcessBase
{
    public abstract class PEProcessPluginBase : IMSPlugin, IMSProcess
    {
        protected UILocation m_UILocation;
        protected string m_strID;
        protected string m_strInitData;
        protected string m_strParentID;
        protected string m_strDisplayName;
        protected string iconFile;
        protected string displayCaption;
        protected string displayTooltip;
        protected Shortcut shortcut;
        protected bool m_bInitialized;
        protected string processID;
        protected TransformParameters centralTransformParameters;
        private Image[] icons;
        private DataSet results;

        protected PEProcessPluginBase()
        {
            centralTransformParameters = new TransformParameters();
        }

        public TransformUIClass UIClass { get; set; }

        // The host passes these to a transform UI's Initialize.
        public TransformParameters CentralTransformParameters { get { return centralTransformParameters; } }

        // The ID of this process's item in the graph control's curve menu (given by the host).
        public int MenuID { get; set; }

        #region IMSPlugin
        public string ID { get { return m_strID; } }
        public string DisplayName { get { return m_strDisplayName; } }
        public string ParentID { get { return m_strParentID; } }
        public IMSHost HostApplication { get; private set; }
        #endregion

        public virtual bool Initialize(IMSHost host)
        {
            HostApplication = host;
            processID = m_strID;
            return true;
        }

        public void StorageConfigure()
        {
            ConfigureStorage();
        }

        public void StorageLoaded()
        {
            InitializeFromStorage();
        }

        protected virtual void ConfigureStorage() { }
        protected virtual void InitializeFromStorage() { }
        public virtual void SaveToStorage() { }
        public virtual void Close() { }
        public virtual void Activate(Panel parent) { }
        public virtual bool CanClose { get { return true; } }
        public virtual void DisplayHelp() { }

        #region IMSProcess
        public string ProcessID { get { return processID; } }
        public virtual string ProcessDisplayName { get { return m_strDisplayName; } }
        public virtual DataSet Results { get { return results; } set { results = value; } }
        public virtual string ProcessResultID { get { return string.Empty; } }
        public virtual bool CanRunWithPermission { get { return true; } }
        public virtual bool CanRun { get { return true; } }
        public virtual bool AllowCopyrightProcess { get { return false; } }
        public virtual bool HasProcessTabUI { get { return true; } }
        public virtual bool IsChainProcess { get { return true; } }
        public virtual IMSProcessResult NewProcessResult { get { return null; } }
        public virtual bool ValidateStep(DataSet dsProcessChain, DataRow rowStep, ref string errorMessage) { return true; }
        #endregion

        // A string of the derived plug-in's string table.
        protected string LString(ValueType id)
        {
            return new ModuleLocalString(GetType().Module).LString(id);
        }

        protected void LoadIcons(string smallIcon, string largeIcon)
        {
            icons = new Image[] { Load.ImagesFromIconFile(smallIcon)[0], Load.ImagesFromIconFile(largeIcon)[1] };
        }

        // The manager's tool of this key; a new tool of toolType when the key is not there yet.
        protected ToolBase AddTool(UltraToolbarsManager manager, Type toolType, string key, string caption, string tooltip,
                                   Shortcut toolShortcut, Image smallImage, Image largeImage)
        {
            if (manager.Tools.Exists(key))
                return manager.Tools[key];
            ToolBase tool = (ToolBase)Activator.CreateInstance(toolType, key);
            tool.SharedProps.Caption = caption;
            tool.SharedProps.ToolTipText = tooltip;
            tool.SharedProps.Shortcut = toolShortcut;
            tool.SharedProps.AppearancesSmall.Appearance = new Infragistics.Win.Appearance { Image = smallImage };
            tool.SharedProps.AppearancesLarge.Appearance = new Infragistics.Win.Appearance { Image = largeImage };
            manager.Tools.Add(tool);
            return tool;
        }
    }
}
