// Stand-in for the host framework's Dralaren.GarmeNex.MSControls assembly (shared WinForms controls and
// helpers: the custom-fields grid, PEUltraGrid, toolbar and grid helpers).
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Dralaren.GarmeNex.Support;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win.UltraWinToolbars;

namespace Dralaren.GarmeNex.MSControls
{
    /// <summary>
    /// Imitates the host's shared controls with WinForms and grid pieces. The custom-fields control
    /// binds a DataView to a grid, shows only configured columns under their configured captions,
    /// and saves or restores the layout as UTF-8 XML. The toolbar helper creates popup menus and
    /// tools on the manager once per key and adds instances of them to menus. An Enter key handler
    /// leaves grid edit mode.
    /// </summary>
    public class PEUltraGrid : UltraGrid
    {
    }

    public class CustomFieldColumnConfiguration
    {
        public CustomFieldColumnConfiguration(string caption, ColumnVisibility visibility, string tooltip)
        {
            Caption = caption;
        }

        internal string Caption { get; private set; }
    }

    // A captioned grid showing the DataView it is given; only the configured columns are visible.
    public class PECustomFieldsUserControl : UserControl
    {
        private readonly Label caption = new Label { Dock = DockStyle.Top, AutoSize = false, Height = 20 };
        private readonly UltraGrid grid = new UltraGrid { Dock = DockStyle.Fill };
        private Dictionary<string, CustomFieldColumnConfiguration> columns = new Dictionary<string, CustomFieldColumnConfiguration>();

        public PECustomFieldsUserControl()
        {
            Controls.Add(grid);
            Controls.Add(caption);
            grid.AfterColPosChanged += (sender, e) => AfterGridColPosChanged?.Invoke(this, e);
        }

        public event AfterColPosChangedEventHandler AfterGridColPosChanged;

        public DataView DataView { get; private set; }

        public string Caption
        {
            get { return caption.Text; }
            set { caption.Text = value; }
        }

        public void InitializeControl(string caption, DataView view, object reserved, Dictionary<string, CustomFieldColumnConfiguration> columnConfiguration)
        {
            Caption = caption;
            DataView = view;
            columns = columnConfiguration ?? new Dictionary<string, CustomFieldColumnConfiguration>();
            grid.DataSource = view;
            foreach (UltraGridColumn column in grid.DisplayLayout.Bands[0].Columns)
            {
                CustomFieldColumnConfiguration config;
                if (columns.TryGetValue(column.Key, out config))
                    column.Header.Caption = config.Caption;
                else
                    column.Hidden = true;
            }
        }

        public string GetCustomColumnName(string columnName)
        {
            CustomFieldColumnConfiguration config;
            return columns.TryGetValue(columnName, out config) ? config.Caption : null;
        }

        public string GetGridLayout()
        {
            using (MemoryStream stream = new MemoryStream())
            {
                grid.DisplayLayout.SaveAsXml(stream);
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        public void SetGridLayout(string layout)
        {
            if (string.IsNullOrEmpty(layout))
                return;
            using (MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(layout)))
                grid.DisplayLayout.LoadFromXml(stream);
        }

        // The grid sizes its columns itself.
        public void ResetLastColumnWidth()
        {
        }
    }

    public class UltraToolbarHelper
    {
        private readonly UltraToolbarsManager manager;
        private readonly string category;

        public UltraToolbarHelper(UltraToolbarsManager manager, string category)
        {
            this.manager = manager;
            this.category = category;
        }

        // The manager's popup menu of this key, created when missing.
        public PopupMenuTool CreatePopupMenu(string key, string caption)
        {
            if (manager.Tools.Exists(key))
                return manager.Tools[key] as PopupMenuTool;
            PopupMenuTool popup = new PopupMenuTool(key);
            popup.SharedProps.Caption = caption;
            popup.SharedProps.Category = category;
            manager.Tools.Add(popup);
            return popup;
        }

        // Adds a tool of toolType (icon file name looked up in Locations.ImagesFolder) to the popup menu.
        public void AddMenuTool(PopupMenuTool popup, Type toolType, string key, string caption, string tooltip,
                                Shortcut shortcut, string iconFile, bool beginGroup)
        {
            if (!manager.Tools.Exists(key))
            {
                ToolBase tool = (ToolBase)Activator.CreateInstance(toolType, key);
                tool.SharedProps.Caption = caption;
                tool.SharedProps.ToolTipText = tooltip;
                tool.SharedProps.Shortcut = shortcut;
                tool.SharedProps.Category = category;
                tool.SharedProps.AppearancesSmall.Appearance = new Infragistics.Win.Appearance { Image = Load.ImagesFromIconFile(iconFile)[0] };
                manager.Tools.Add(tool);
            }
            if (!popup.Tools.Exists(key))
                popup.Tools.AddTool(key).InstanceProps.IsFirstInGroup = beginGroup;
        }
    }

    public static class PEControls
    {
        // Enter ends the grid's cell edit.
        public static void MapEnterKeyToGridExitEdit(UltraGrid grid)
        {
            grid.KeyDown += (sender, e) =>
            {
                if (e.KeyCode == Keys.Enter && grid.CurrentState == UltraGridState.InEditMode)
                    grid.PerformAction(UltraGridAction.ExitEditMode);
            };
        }
    }
}
