// Stand-in for the host application's main window: the main menu (a toolbars manager whose "Process" menu the
// plug-ins fill), the control panel that the setup plug-in fills (F1 asks it for help), the graph windows and
// the status bar; on closing it saves the results, the plug-ins and the storage.
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Dralaren.GarmeNex.MSInterfaces;
using Infragistics.Win.UltraWinToolbars;

namespace HostStandIn
{
    public class HostMainWindow : Form
    {
        private readonly Host host;
        private readonly TabControl graphs = new TabControl { Dock = DockStyle.Fill };
        private readonly SplitContainer split = new SplitContainer { Dock = DockStyle.Fill, FixedPanel = FixedPanel.Panel1 };

        public readonly UltraToolbarsManager MenuManager = new UltraToolbarsManager();
        public readonly StatusStrip Status = new StatusStrip();
        public readonly Panel ControlPanel = new Panel { Dock = DockStyle.Fill };

        public HostMainWindow(Host host)
        {
            this.host = host;
            Text = "Spectral library search - example host";
            Size = new Size(1500, 860);
            split.Panel1.Controls.Add(ControlPanel);
            split.Panel2.Controls.Add(graphs);
            Controls.Add(split);
            Controls.Add(Status);
            MenuManager.DockWithinContainer = this;
            UltraToolbar menuBar = new UltraToolbar("MainMenu") { Text = "Main menu" };
            MenuManager.Toolbars.Add(menuBar);
            PopupMenuTool processMenu = new PopupMenuTool("Process");
            MenuManager.Tools.Add(processMenu);
            processMenu.SharedProps.Caption = "Process";
            menuBar.Tools.AddTool("Process");
            MenuManager.ToolClick += (sender, e) => (host.ActivePlugin as HostGraph)?.RunProcess(e.Tool.Key);
            split.BringToFront();
            graphs.SelectedIndexChanged += (sender, e) => host.ActivePlugin = graphs.SelectedTab?.Controls[0] as HostGraph;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // The setup panel's pages are laid out for a width of about 750.
            split.SplitterDistance = 770;
        }

        // F1: help for the control panel, from the setup plug-in that fills it.
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (keyData != Keys.F1)
                return base.ProcessCmdKey(ref msg, keyData);
            host.Processes.OfType<IMSSetupPlugin>().LastOrDefault()?.DisplayHelp();
            return true;
        }

        public void ShowGraph(HostGraph graph)
        {
            TabPage page = new TabPage(graph.DisplayName);
            page.Controls.Add(graph);
            graphs.TabPages.Add(page);
            graphs.SelectedTab = page;
        }

        public ToolStripItem StatusPanel(string id)
        {
            if (!Status.Items.ContainsKey(id))
                Status.Items.Add(new ToolStripStatusLabel { Name = id });
            return Status.Items[id];
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            e.Cancel = host.Processes.Exists(p => !p.CanClose);
            if (!e.Cancel)
                host.Exit();
        }

        // A window of text lines over a tab for each table.
        public static Form TablesWindow(string caption, IEnumerable<string> lines, IEnumerable<DataTable> tables)
        {
            Form form = new Form { Text = caption, Size = new Size(900, 600) };
            TabControl pages = new TabControl { Dock = DockStyle.Fill };
            foreach (DataTable table in tables)
            {
                TabPage page = new TabPage(table.TableName);
                page.Controls.Add(new DataGridView { DataSource = table, Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false });
                pages.TabPages.Add(page);
            }
            form.Controls.Add(pages);
            form.Controls.Add(new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, Dock = DockStyle.Top, Height = 150, Text = string.Join(Environment.NewLine, lines) });
            return form;
        }

        public static string Prompt(string caption, string text)
        {
            using (Form form = new Form { Text = caption, ClientSize = new Size(320, 56), FormBorderStyle = FormBorderStyle.FixedDialog, StartPosition = FormStartPosition.CenterParent })
            {
                TextBox box = new TextBox { Text = text, Dock = DockStyle.Top };
                Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
                form.Controls.Add(box);
                form.Controls.Add(ok);
                form.AcceptButton = ok;
                return form.ShowDialog() == DialogResult.OK ? box.Text : null;
            }
        }
    }
}
