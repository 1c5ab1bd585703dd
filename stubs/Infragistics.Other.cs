// Stand-in for the smaller Infragistics WinForms controls (Misc buttons/labels/group boxes, tool tips, tab control,
// numeric editor, progress bar, status panel, formatted link label), built on the System.Windows.Forms controls.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Infragistics.Win.UltraWinToolbars;

namespace Infragistics.Win.UltraWinDataSource { internal static class NamespaceMarker { } }
namespace Infragistics.Win.UltraWinMaskedEdit { public enum MaskMode { Raw } }
namespace Infragistics.Win.UltraWinStatusBar
{
    public class UltraStatusPanel
    {
        public UIElement UIElement { get; set; }
    }
}
namespace Infragistics.Win.UltraWinProgressBar { public class UltraProgressBar : ProgressBar { } }

namespace Infragistics.Win.Misc
{
    public enum SplitButtonDisplayStyle { Default, AlwaysDropDown }

    public class UltraButton : Button
    {
        /// <summary>
        /// Appearance, UseHotTracking, ShowFocusRect, ShowOutline and ButtonStyle are only stored
        /// here, and the button draws as a plain Windows button; in Infragistics they set its
        /// colors, image, hot tracking and style.
        /// </summary>
        public Appearance Appearance { get; set; } = new Appearance();
        public DefaultableBoolean UseHotTracking { get; set; }
        public bool ShowFocusRect { get; set; }
        public bool ShowOutline { get; set; }
        public UIElementButtonStyle ButtonStyle { get; set; }
    }

    /// <summary>A button that shows the popup menu tool PopupItemKey of PopupItemProvider when clicked.</summary>
    public class UltraDropDownButton : UltraButton
    {
        public string PopupItemKey { get; set; }
        public UltraToolbarsManager PopupItemProvider { get; set; }
        public SplitButtonDisplayStyle Style { get; set; }
        public DefaultableBoolean UseOsThemes { get; set; }
        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            if (PopupItemProvider != null && PopupItemProvider.Tools.Exists(PopupItemKey))
                ((PopupMenuTool)PopupItemProvider.Tools[PopupItemKey]).CreateContextMenu().Show(this, new Point(0, Height));
        }
    }

    public class UltraLabel : Label { }
    public class UltraGroupBox : GroupBox, ISupportInitialize
    {
        public void BeginInit() { }
        public void EndInit() { }
    }
    public class UltraExpandableGroupBox : UltraGroupBox
    {
        public Size ExpandedSize { get; set; }
    }
    public class UltraExpandableGroupBoxPanel : Panel { }
}

namespace Infragistics.Win.UltraWinEditors
{
    public enum NumericType { Integer, Double }

    /// <summary>Number box; Value is a boxed int, or a double when NumericType is Double.</summary>
    public class UltraNumericEditor : NumericUpDown
    {
        NumericType numericType;
        public UltraNumericEditor() { Minimum = int.MinValue; Maximum = int.MaxValue; }
        public new object Value
        {
            get { return numericType == NumericType.Double ? (object)(double)base.Value : (int)base.Value; }
            set { base.Value = Math.Min(Maximum, Math.Max(Minimum, Convert.ToDecimal(value))); }
        }
        public object MinValue { get { return Minimum; } set { Minimum = Convert.ToDecimal(value); } }
        public object MaxValue { get { return Maximum; } set { Maximum = Convert.ToDecimal(value); } }
        public NumericType NumericType
        {
            get { return numericType; }
            set { numericType = value; if (value == NumericType.Double && DecimalPlaces == 0) DecimalPlaces = 1; }
        }
        /// <summary>
        /// MaskInput, MaskDisplayMode, PromptChar and FormatString are stored but not applied in
        /// this stub, so input and display follow NumericUpDown; the Infragistics editor masks and
        /// formats its text with them.
        /// </summary>
        public string MaskInput { get; set; }
        public UltraWinMaskedEdit.MaskMode MaskDisplayMode { get; set; }
        public char PromptChar { get; set; }
        public string FormatString { get; set; }
        public ButtonDisplayStyle SpinButtonDisplayStyle { get; set; }
    }
}

namespace Infragistics.Win.FormattedLinkLabel
{
    public class LinkClickedEventArgs : EventArgs { }
    public delegate void LinkClickedEventHandler(object sender, LinkClickedEventArgs e);

    public class UltraFormattedLinkLabel : LinkLabel
    {
        /// <summary>
        /// Value is shown here as plain link text, and LinkClicked carries no details of the
        /// clicked link; the Infragistics label reads Value as formatted text with markup.
        /// </summary>
        public string Value { get { return Text; } set { Text = value; } }
        public new event LinkClickedEventHandler LinkClicked;
        protected override void OnLinkClicked(LinkLabelLinkClickedEventArgs e)
        {
            base.OnLinkClicked(e);
            LinkClicked?.Invoke(this, new LinkClickedEventArgs());
        }
    }
}

namespace Infragistics.Win.UltraWinToolTip
{
    public class UltraToolTipInfo
    {
        string text;
        internal Action Changed;
        public string ToolTipText { get { return text; } set { text = value; Changed?.Invoke(); } }
    }

    public class UltraToolTipManager : Component
    {
        readonly ToolTip tip = new ToolTip();
        readonly Dictionary<Control, UltraToolTipInfo> infos = new Dictionary<Control, UltraToolTipInfo>();
        public UltraToolTipManager(IContainer container) { container?.Add(this); }
        public Control ContainingControl { get; set; }
        public bool Enabled { get { return tip.Active; } set { tip.Active = value; } }
        public UltraToolTipInfo GetUltraToolTip(Control control)
        {
            if (!infos.ContainsKey(control)) SetUltraToolTip(control, new UltraToolTipInfo());
            return infos[control];
        }
        public void SetUltraToolTip(Control control, UltraToolTipInfo info)
        {
            infos[control] = info;
            info.Changed = () => tip.SetToolTip(control, info.ToolTipText);
            info.Changed();
        }
    }
}

namespace Infragistics.Win.UltraWinTabControl
{
    public enum ViewStyle { Default, Standard }

    public class UltraTab
    {
        internal UltraTabControl Control;
        internal readonly ToolStripButton Button = new ToolStripButton();
        public UltraTab() { Button.Click += (s, e) => Control.SelectedTab = this; }
        public string Key { get; set; }
        public object Tag { get; set; }
        public string Text { get { return Button.Text; } set { Button.Text = value; } }
        UltraTabPageControl page;
        public UltraTabPageControl TabPage
        {
            get { return page; }
            set { page = value; page.Tab = this; }
        }
    }

    public class UltraTabPageControl : Panel
    {
        public UltraTab Tab { get; internal set; }
    }
    public class UltraTabSharedControlsPage : Panel { }

    public class ActiveTabChangedEventArgs : EventArgs
    {
        public ActiveTabChangedEventArgs(UltraTab tab) { Tab = tab; }
        public UltraTab Tab { get; }
    }
    public delegate void ActiveTabChangedEventHandler(object sender, ActiveTabChangedEventArgs e);

    public class UltraTabsCollection : List<UltraTab>
    {
        readonly UltraTabControl control;
        internal UltraTabsCollection(UltraTabControl control) { this.control = control; }
        public UltraTab this[string key] => Find(t => t.Key == key);
        public new void Add(UltraTab tab)
        {
            base.Add(tab);
            tab.Control = control;
            if (tab.TabPage == null) tab.TabPage = new UltraTabPageControl();
            control.strip.Items.Add(tab.Button);
            control.Controls.Add(tab.TabPage);
            if (control.SelectedTab == null) control.SelectedTab = tab; else tab.TabPage.Visible = false;
        }
        public UltraTab Add(string key, string text)
        {
            UltraTab tab = new UltraTab { Key = key, Text = text };
            Add(tab);
            return tab;
        }
        public void AddRange(UltraTab[] tabs) { foreach (UltraTab t in tabs) Add(t); }
        public new void Remove(UltraTab tab)
        {
            base.Remove(tab);
            control.strip.Items.Remove(tab.Button);
            control.Controls.Remove(tab.TabPage);
            if (control.SelectedTab == tab) control.SelectedTab = Count > 0 ? this[0] : null;
        }
    }

    /// <summary>A strip of tab buttons over the selected tab's page.</summary>
    public class UltraTabControl : Control, ISupportInitialize
    {
        internal readonly ToolStrip strip = new ToolStrip { Dock = DockStyle.Top, GripStyle = ToolStripGripStyle.Hidden };
        UltraTab selected;
        public UltraTabControl()
        {
            Tabs = new UltraTabsCollection(this);
            Controls.Add(strip);
        }
        public UltraTabsCollection Tabs { get; }
        public UltraTabSharedControlsPage SharedControlsPage { get; set; }
        /// <summary>
        /// TabOrientation and ViewStyle are only stored: the tab buttons always sit in a strip
        /// along the top, unlike Infragistics, which places and styles the tabs by them.
        /// </summary>
        public UltraWinTabs.TabOrientation TabOrientation { get; set; }
        public ViewStyle ViewStyle { get; set; }
        public event ActiveTabChangedEventHandler ActiveTabChanged;
        public UltraTab ActiveTab { get { return selected; } set { SelectedTab = value; } }
        public UltraTab SelectedTab
        {
            get { return selected; }
            set
            {
                if (selected == value) return;
                selected = value;
                foreach (UltraTab t in Tabs)
                {
                    t.Button.Checked = t == value;
                    t.TabPage.Visible = t == value;
                }
                if (value != null) ActiveTabChanged?.Invoke(this, new ActiveTabChangedEventArgs(value));
            }
        }
        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);
            if (e.Control != strip) e.Control.Dock = DockStyle.Fill;
            // The shared controls page stays hidden in this stub; in Infragistics its controls
            // show on every tab.
            if (e.Control is UltraTabSharedControlsPage) e.Control.Visible = false;
            strip.SendToBack();
        }
        public void BeginInit() { }
        public void EndInit() { }
    }
}
