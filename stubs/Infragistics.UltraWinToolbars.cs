// Stand-in for Infragistics.Win.UltraWinToolbars (toolbars manager, tools, toolbars, popup menus): tools keep their
// properties; toolbars and popup menus are shown as WinForms ToolStrip / ContextMenuStrip items that raise ToolClick.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Infragistics.Win.UltraWinToolbars
{
    /// <summary>
    /// Models the toolbars manager with tools kept in lists of unique keys: an instance tool placed
    /// in a toolbar or popup menu reads the SharedProps of the manager's tool of the same key. Each
    /// toolbar is rebuilt as a WinForms ToolStrip in a dock panel, and its items raise the
    /// manager's ToolClick, whereas the library draws its own toolbars. The enums hold only a few
    /// of the library's members.
    /// </summary>
    public enum DockedPosition { Top, Bottom, Left, Right }
    public enum GrabHandleStyle { Default, None }
    public enum RuntimeCustomizationOptions { Default, None }
    public enum ToolDisplayStyle { Default, ImageAndText }
    public enum ToolOrientation { Default, Vertical }
    public enum ToolbarStyle { Default, Office2003 }

    public class AppearanceHolder
    {
        internal Action Changed;
        Appearance appearance;
        public Appearance Appearance { get { return appearance; } set { appearance = value; Changed?.Invoke(); } }
    }

    /// <summary>Properties shared by every instance of a tool key.</summary>
    public class SharedProps
    {
        internal Action Changed;
        string caption;
        bool enabled = true;
        public SharedProps()
        {
            AppearancesSmall.Changed = () => Changed?.Invoke();
        }
        public string Caption { get { return caption; } set { caption = value; Changed?.Invoke(); } }
        public bool Enabled { get { return enabled; } set { enabled = value; Changed?.Invoke(); } }
        public bool ShowInCustomizer { get; set; }
        public Shortcut Shortcut { get; set; }
        public string Category { get; set; }
        public string ToolTipText { get; set; }
        public ToolDisplayStyle DisplayStyle { get; set; }
        public AppearanceHolder AppearancesSmall { get; } = new AppearanceHolder();
        public AppearanceHolder AppearancesLarge { get; } = new AppearanceHolder();
    }

    public class InstanceProps
    {
        public bool IsFirstInGroup { get; set; }
        public bool RecentlyUsed { get; set; }
    }

    public abstract class ToolBase
    {
        readonly SharedProps ownProps = new SharedProps();
        internal ToolsCollection Owner;
        protected ToolBase(string key) { Key = key; }
        public string Key { get; }
        public object Tag { get; set; }
        public InstanceProps InstanceProps { get; } = new InstanceProps();
        internal UltraToolbarsManager Manager => Owner?.Manager;
        /// <summary>The manager's tool of the same key shares its properties with this instance.</summary>
        public SharedProps SharedProps
        {
            get
            {
                ToolsCollection root = Manager?.Tools;
                return root != null && root != Owner && root.Exists(Key) ? root[Key].SharedProps : ownProps;
            }
        }
        public bool EnabledResolved => SharedProps.Enabled;
        internal abstract ToolBase CreateInstance();

        /// <summary>A WinForms item for this tool; clicking it raises the manager's ToolClick.</summary>
        internal virtual ToolStripItem CreateItem(bool inMenu)
        {
            ToolStripItem item = inMenu ? new ToolStripMenuItem() : (ToolStripItem)new ToolStripButton();
            item.Click += (s, e) => Click();
            return Bind(item);
        }
        internal ToolStripItem Bind(ToolStripItem item)
        {
            SharedProps sp = SharedProps;
            item.Name = Key;
            item.Tag = this;
            // Only caption, enabled state and small image reach the item. ToolTipText, Shortcut
            // and DisplayStyle are kept but never shown, whereas the library displays tool tips
            // and raises ToolClick for a tool's shortcut.
            Action apply = () =>
            {
                item.Text = sp.Caption ?? Key;
                item.Enabled = sp.Enabled;
                item.Image = sp.AppearancesSmall.Appearance?.Image as Image;
            };
            sp.Changed += apply;
            apply();
            return item;
        }
        internal virtual void Click() { Manager?.OnToolClick(new ToolClickEventArgs(this, null)); }
    }

    public class ButtonTool : ToolBase
    {
        public ButtonTool(string key) : base(key) { }
        internal override ToolBase CreateInstance() => new ButtonTool(Key);
    }

    public class StateButtonTool : ToolBase
    {
        bool isChecked;
        internal Action CheckedChanged;
        public StateButtonTool(string key) : base(key) { }
        public StateButtonTool(string key, string optionSetKey) : base(key) { OptionSetKey = optionSetKey; }
        public string OptionSetKey { get; set; }
        public bool Checked { get { return isChecked; } set { isChecked = value; CheckedChanged?.Invoke(); } }
        internal override ToolBase CreateInstance() => new StateButtonTool(Key, OptionSetKey);
        internal override ToolStripItem CreateItem(bool inMenu)
        {
            ToolStripItem item = base.CreateItem(inMenu);
            CheckedChanged = () =>
            {
                if (item is ToolStripButton b) b.Checked = isChecked; else ((ToolStripMenuItem)item).Checked = isChecked;
            };
            CheckedChanged();
            return item;
        }
        internal override void Click()
        {
            if (OptionSetKey == null) Checked = !Checked;
            else
            {
                foreach (ToolBase t in Owner)
                    if (t is StateButtonTool s && s != this && s.OptionSetKey == OptionSetKey) s.Checked = false;
                Checked = true;
            }
            base.Click();
        }
    }

    public class PopupMenuTool : ToolBase
    {
        public PopupMenuTool(string key) : base(key) { Tools = new ToolsCollection(null, this); }
        public ToolsCollection Tools { get; }
        internal override ToolBase CreateInstance() => new PopupMenuTool(Key);
        void Fill(ToolStripItemCollection items)
        {
            ToolsCollection tools = Manager != null && Manager.Tools.Exists(Key) ? ((PopupMenuTool)Manager.Tools[Key]).Tools : Tools;
            items.Clear();
            foreach (ToolBase t in tools)
            {
                if (t.InstanceProps.IsFirstInGroup && items.Count > 0) items.Add(new ToolStripSeparator());
                items.Add(t.CreateItem(true));
            }
        }
        internal ContextMenuStrip CreateContextMenu()
        {
            ContextMenuStrip menu = new ContextMenuStrip();
            menu.Items.Add(new ToolStripMenuItem());
            menu.Opening += (s, e) => { Fill(menu.Items); e.Cancel = menu.Items.Count == 0; };
            return menu;
        }
        internal override ToolStripItem CreateItem(bool inMenu)
        {
            ToolStripDropDownItem item = inMenu ? new ToolStripMenuItem() : (ToolStripDropDownItem)new ToolStripDropDownButton();
            item.DropDownItems.Add(new ToolStripMenuItem());
            item.DropDownOpening += (s, e) => Fill(item.DropDownItems);
            return Bind(item);
        }
    }

    public class ToolClickEventArgs : EventArgs
    {
        /// <summary>
        /// listToolItem is dropped, unlike the library's args, which expose it as ListToolItem.
        /// </summary>
        public ToolClickEventArgs(ToolBase tool, object listToolItem) { Tool = tool; }
        public ToolBase Tool { get; }
    }
    public delegate void ToolClickEventHandler(object sender, ToolClickEventArgs e);

    public class ToolsCollection : List<ToolBase>
    {
        readonly UltraToolbarsManager manager;
        readonly object owner;
        internal Action Changed;
        internal ToolsCollection(UltraToolbarsManager manager, object owner) { this.manager = manager; this.owner = owner; }
        internal UltraToolbarsManager Manager => manager ?? (owner as ToolBase)?.Manager ?? (owner as UltraToolbar)?.Manager;
        public ToolBase this[string key]
        {
            get
            {
                int i = IndexOf(key);
                if (i < 0) throw new KeyNotFoundException(key);
                return this[i];
            }
        }
        public int IndexOf(string key) => FindIndex(t => t.Key == key);
        public bool Exists(string key) => IndexOf(key) >= 0;
        public ToolBase GetItem(int index) => this[index];
        public new void Add(ToolBase tool)
        {
            if (Exists(tool.Key)) throw new ArgumentException("A tool with key '" + tool.Key + "' already exists.");
            base.Add(tool);
            if (tool.Owner == null || manager != null) tool.Owner = this;
            Changed?.Invoke();
        }
        public void AddRange(ToolBase[] tools) { foreach (ToolBase t in tools) Add(t); }
        /// <summary>Adds an instance of the manager's tool of this key.</summary>
        public ToolBase AddTool(string key)
        {
            ToolBase tool = Manager.Tools[key].CreateInstance();
            Add(tool);
            return tool;
        }
    }

    public class OptionSet
    {
        public OptionSet(string key) { Key = key; }
        public string Key { get; }
        public bool AllowAllUp { get; set; }
    }
    public class OptionSetsCollection : List<OptionSet> { }

    public class UltraToolbar
    {
        internal UltraToolbarsManager Manager;
        internal ToolStrip Strip;
        public UltraToolbar(string key)
        {
            Key = key;
            Tools = new ToolsCollection(null, this);
            Tools.Changed = Refresh;
        }
        public string Key { get; }
        public string Text { get; set; }
        public ToolsCollection Tools { get; }
        public DockedPosition DockedPosition { get; set; }
        public int DockedColumn { get; set; }
        public int DockedRow { get; set; }
        public Point FloatingLocation { get; set; }
        public Size FloatingSize { get; set; }
        public bool ShowInToolbarList { get; set; }
        internal void Refresh()
        {
            if (Strip == null) return;
            Strip.Items.Clear();
            foreach (ToolBase t in Tools)
            {
                if (t.InstanceProps.IsFirstInGroup && Strip.Items.Count > 0) Strip.Items.Add(new ToolStripSeparator());
                Strip.Items.Add(t.CreateItem(false));
            }
        }
    }

    public class ToolbarsCollection : List<UltraToolbar>
    {
        readonly UltraToolbarsManager manager;
        internal ToolbarsCollection(UltraToolbarsManager manager) { this.manager = manager; }
        public UltraToolbar this[string key] => Find(t => t.Key == key) ?? throw new KeyNotFoundException(key);
        public new void Add(UltraToolbar toolbar)
        {
            base.Add(toolbar);
            toolbar.Manager = manager;
            manager.Place(toolbar);
        }
        public void AddRange(UltraToolbar[] toolbars) { foreach (UltraToolbar t in toolbars) Add(t); }
    }

    public class ToolbarSettings
    {
        public DefaultableBoolean AllowCustomize { get; set; }
        public DefaultableBoolean AllowDockBottom { get; set; }
        public DefaultableBoolean AllowDockLeft { get; set; }
        public DefaultableBoolean AllowDockRight { get; set; }
        public DefaultableBoolean AllowDockTop { get; set; }
        public DefaultableBoolean AllowFloating { get; set; }
        public DefaultableBoolean AllowHiding { get; set; }
        public TextPlacement CaptionPlacement { get; set; }
        public DefaultableBoolean FillEntireRow { get; set; }
        public GrabHandleStyle GrabHandleStyle { get; set; }
        public ToolDisplayStyle ToolDisplayStyle { get; set; }
        public ToolOrientation ToolOrientation { get; set; }
    }

    /// <summary>Holds the tools and toolbars; each toolbar is shown as a ToolStrip in the dock area of its side.</summary>
    public class UltraToolbarsManager : Component, ISupportInitialize
    {
        internal readonly List<UltraToolbarsDockArea> DockAreas = new List<UltraToolbarsDockArea>();
        public UltraToolbarsManager(IContainer container) : this() { container?.Add(this); }
        public UltraToolbarsManager()
        {
            Tools = new ToolsCollection(this, null);
            Toolbars = new ToolbarsCollection(this);
            Tools.Changed = () => Toolbars.ForEach(t => t.Refresh());
        }
        public ToolsCollection Tools { get; }
        public ToolbarsCollection Toolbars { get; }
        public OptionSetsCollection OptionSets { get; } = new OptionSetsCollection();
        /// <summary>
        /// ToolbarSettings, Style and the other settings below are only stored and change nothing
        /// on screen, while the library applies them to its toolbars.
        /// </summary>
        public ToolbarSettings ToolbarSettings { get; } = new ToolbarSettings();
        public Control DockWithinContainer { get; set; }
        public int DesignerFlags { get; set; }
        public int ShowFullMenusDelay { get; set; }
        public TextRenderingMode TextRenderingMode { get; set; }
        public RuntimeCustomizationOptions RuntimeCustomizationOptions { get; set; }
        public ToolbarStyle Style { get; set; }
        public event ToolClickEventHandler ToolClick;
        internal void OnToolClick(ToolClickEventArgs e) { ToolClick?.Invoke(this, e); }

        /// <summary>Shows the popup menu tool of this key as the control's context menu.</summary>
        public void SetContextMenuUltra(Control control, string key)
        {
            control.ContextMenuStrip = ((PopupMenuTool)Tools[key]).CreateContextMenu();
        }

        internal void Place(UltraToolbar toolbar)
        {
            UltraToolbarsDockArea area = DockAreas.Find(a => a.DockedPosition == toolbar.DockedPosition);
            if (area == null && DockWithinContainer != null)
            {
                area = new UltraToolbarsDockArea { DockedPosition = toolbar.DockedPosition };
                DockWithinContainer.Controls.Add(area);
                area.ToolbarsManager = this;
            }
            if (area == null || toolbar.Strip != null) return;
            bool vertical = toolbar.DockedPosition == DockedPosition.Left || toolbar.DockedPosition == DockedPosition.Right;
            toolbar.Strip = new ToolStrip
            {
                Dock = vertical ? DockStyle.Fill : DockStyle.Top,
                GripStyle = ToolStripGripStyle.Hidden,
                LayoutStyle = vertical ? ToolStripLayoutStyle.VerticalStackWithOverflow : ToolStripLayoutStyle.HorizontalStackWithOverflow,
                Text = toolbar.Text
            };
            toolbar.Refresh();
            area.Controls.Add(toolbar.Strip);
        }

        public void BeginInit() { }
        public void EndInit() { }
    }

    public class UltraToolbarsDockArea : Panel
    {
        DockedPosition position;
        UltraToolbarsManager manager;
        public UltraToolbarsDockArea() { Size = Size.Empty; }
        public DockedPosition DockedPosition
        {
            get { return position; }
            set
            {
                position = value;
                Dock = value == DockedPosition.Left ? DockStyle.Left : value == DockedPosition.Right ? DockStyle.Right
                     : value == DockedPosition.Bottom ? DockStyle.Bottom : DockStyle.Top;
            }
        }
        public UltraToolbarsManager ToolbarsManager
        {
            get { return manager; }
            set
            {
                manager = value;
                manager.DockAreas.Add(this);
                foreach (UltraToolbar t in manager.Toolbars) manager.Place(t);
            }
        }
        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);
            if (Dock == DockStyle.Left || Dock == DockStyle.Right) Width = e.Control.PreferredSize.Width;
            else Height = e.Control.PreferredSize.Height;
        }
    }
}
