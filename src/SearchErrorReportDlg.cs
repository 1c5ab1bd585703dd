/*
 * Shows search errors in a read-only grid with four fixed text columns, headed with strings looked
 * up through the search plug-in. The constructor builds the grid and its columns. The caller then
 * assigns a DataView, whose columns are matched to the grid columns by name.
 */
using System.Data;
using System.Windows.Forms;

using Dralaren.GarmeNex.MSInterfaces;

namespace Dralaren.GarmeNex.MSSearchProcess
{
    /// <summary>
    /// Lists the search errors of a DataView on the error table (source, reference, library,
    /// message), captioned with the search plug-in's strings.
    /// </summary>
    public class SearchErrorReportDlg : Form
    {
        private DataGridView errorGrid;

        public SearchErrorReportDlg(IMSPlugin plugin)
        {
            // The cast throws when the plug-in is any other IMSPlugin type. A null plug-in passes
            // the cast but fails at the first GetLString call.
            PESearchProcessPlugin searchPlugin = (PESearchProcessPlugin)plugin;
            errorGrid = new DataGridView();
            errorGrid.Dock = DockStyle.Fill;
            errorGrid.ReadOnly = true;
            errorGrid.AllowUserToAddRows = false;
            errorGrid.AllowUserToDeleteRows = false;
            // With auto-generation off, only the four columns added below are shown, whatever
            // other columns the assigned view has.
            errorGrid.AutoGenerateColumns = false;
            errorGrid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            AddColumn("SourceSpectrumName", searchPlugin.GetLString(ResIds.IDS_SEARCH_ERROR_SOURCE_SPECTRUM));
            AddColumn("ReferenceSpectrumName", searchPlugin.GetLString(ResIds.IDS_SEARCH_ERROR_REFERENCE_SPECTRUM));
            AddColumn("Library", searchPlugin.GetLString(ResIds.IDS_SEARCH_ERROR_LIBRARY));
            AddColumn("ErrorMessage", searchPlugin.GetLString(ResIds.IDS_SEARCH_ERROR_MESSAGE));
            Controls.Add(errorGrid);
            Text = searchPlugin.GetLString(ResIds.IDS_SEARCH_ERROR_DIALOG_CAPTION);
            Size = new System.Drawing.Size(700, 300);
            StartPosition = FormStartPosition.CenterParent;
            ShowInTaskbar = false;
        }

        private void AddColumn(string name, string caption)
        {
            DataGridViewTextBoxColumn column = new DataGridViewTextBoxColumn();
            column.Name = name;
            // The binding uses this name, so each grid column shows the DataView column with
            // exactly the same name.
            column.DataPropertyName = name;
            column.HeaderText = caption;
            errorGrid.Columns.Add(column);
        }

        public DataView DataView
        {
            // Returns null until a DataView is assigned, or when the grid's data source is some
            // other type.
            get { return errorGrid.DataSource as DataView; }
            set { errorGrid.DataSource = value; }
        }
    }
}
