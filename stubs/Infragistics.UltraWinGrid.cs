// Stand-in for Infragistics.Win.UltraWinGrid (UltraGrid): a live view of a DataView/DataTable shown through an
// inner DataGridView in virtual mode, with the grid's rows, columns, cells, selection, activation, editing events,
// XML layout and copy to the clipboard.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;

namespace Infragistics.Win.UltraWinGrid
{
    public enum Activation { AllowEdit, NoEdit }
    public enum AllowColMoving { Default, NotAllowed }
    public enum AllowColSizing { Default, None }
    public enum AllowColSwapping { Default, NotAllowed }
    public enum AllowMultiCellOperation { None, CopyWithHeaders }
    public enum AutoFitStyle { None, ExtendLastColumn }
    public enum CellClickAction { Default, Edit, RowSelect, CellSelect, EditAndSelectText }
    public enum ColumnChooserStyle { Default, SingleNestedList }
    public enum ExcludeFromColumnChooser { Default, True }
    public enum HeaderClickAction { Default, SortMulti }
    public enum RowSelectorHeaderStyle { Default, SeparateElement }
    public enum RowSelectorNumberStyle { None, VisibleIndex }
    public enum RowSizing { Default, Fixed, AutoFree }
    public enum RowSizingArea { Default, EntireRow }
    public enum ScrollBounds { ScrollToFill }
    public enum ScrollStyle { Immediate }
    public enum SelectType { Default, None, Single, Extended }
    public enum UpdateMode { OnCellChangeOrLostFocus }
    public enum ViewStyle { SingleBand }
    public enum UltraGridAction { Copy, ExitEditMode, EnterEditMode, BelowCell, NextRow }
    [Flags] public enum UltraGridState { None = 0, InEditMode = 1 }

    /// <summary>
    /// Only CellClickAction, RowSelectors, AllowColMoving and AllowColSizing reach the view in this
    /// stub, through ApplyOverride; the other settings, such as the appearances, border styles, row
    /// sizing, AllowDelete and AllowRowFiltering, are only stored, unlike Infragistics, which
    /// applies them.
    /// </summary>
    public class UltraGridOverride
    {
        readonly UltraGrid grid;
        CellClickAction cellClickAction;
        DefaultableBoolean rowSelectors;
        AllowColMoving allowColMoving;
        AllowColSizing allowColSizing;
        internal UltraGridOverride(UltraGrid grid) { this.grid = grid; }
        public CellClickAction CellClickAction { get { return cellClickAction; } set { cellClickAction = value; grid.ApplyOverride(); } }
        public DefaultableBoolean RowSelectors { get { return rowSelectors; } set { rowSelectors = value; grid.ApplyOverride(); } }
        public AllowColMoving AllowColMoving { get { return allowColMoving; } set { allowColMoving = value; grid.ApplyOverride(); } }
        public AllowColSizing AllowColSizing { get { return allowColSizing; } set { allowColSizing = value; grid.ApplyOverride(); } }
        public AllowColSwapping AllowColSwapping { get; set; }
        public DefaultableBoolean AllowDelete { get; set; }
        public DefaultableBoolean AllowRowFiltering { get; set; }
        public AllowMultiCellOperation AllowMultiCellOperations { get; set; }
        public UIElementBorderStyle BorderStyleCell { get; set; }
        public UIElementBorderStyle BorderStyleRow { get; set; }
        public int CellPadding { get; set; }
        public HeaderClickAction HeaderClickAction { get; set; }
        public HeaderStyle HeaderStyle { get; set; }
        public RowSelectorHeaderStyle RowSelectorHeaderStyle { get; set; }
        public RowSelectorNumberStyle RowSelectorNumberStyle { get; set; }
        public RowSizing RowSizing { get; set; }
        public RowSizingArea RowSizingArea { get; set; }
        public SelectType SelectTypeCol { get; set; }
        public SelectType SelectTypeRow { get; set; }
        public Appearance ActiveCellAppearance { get; set; } = new Appearance();
        public Appearance ActiveRowAppearance { get; set; } = new Appearance();
        public Appearance CardAreaAppearance { get; set; } = new Appearance();
        public Appearance CellAppearance { get; set; } = new Appearance();
        public Appearance GroupByRowAppearance { get; set; } = new Appearance();
        public Appearance HeaderAppearance { get; set; } = new Appearance();
        public Appearance RowAppearance { get; set; } = new Appearance();
        public Appearance SelectedCellAppearance { get; set; } = new Appearance();
        public Appearance TemplateAddRowAppearance { get; set; } = new Appearance();
    }

    public class GroupByBox
    {
        public Appearance Appearance { get; set; } = new Appearance();
        public Appearance BandLabelAppearance { get; set; } = new Appearance();
        public Appearance PromptAppearance { get; set; } = new Appearance();
        public UIElementBorderStyle BorderStyle { get; set; }
        public bool Hidden { get; set; }
    }

    public class UltraGridUIElement : UIElement
    {
        public UIElement LastElementEntered { get; internal set; }
    }

    public class UltraGridLayout
    {
        readonly UltraGrid grid;
        internal UltraGridLayout(UltraGrid grid)
        {
            this.grid = grid;
            Override = new UltraGridOverride(grid);
            Bands = new List<UltraGridBand> { new UltraGridBand(grid) };
        }
        public Appearance Appearance { get; set; } = new Appearance();
        public AutoFitStyle AutoFitStyle { get; set; }
        public UIElementBorderStyle BorderStyle { get; set; }
        public DefaultableBoolean CaptionVisible { get; set; }
        public GroupByBox GroupByBox { get; } = new GroupByBox();
        public int MaxColScrollRegions { get; set; }
        public int MaxRowScrollRegions { get; set; }
        public UltraGridOverride Override { get; }
        public ScrollBounds ScrollBounds { get; set; }
        public ScrollStyle ScrollStyle { get; set; }
        public ViewStyle ViewStyle { get; set; }
        public List<UltraGridBand> Bands { get; }
        public UltraGridUIElement UIElement { get; } = new UltraGridUIElement();

        /// <summary>Writes each column's key, caption, position, width and hidden state as XML.</summary>
        public void SaveAsXml(Stream stream)
        {
            // Only each column's key, caption, position, width and hidden state are written, in
            // this stub's own element layout; Infragistics saves the whole display layout in its
            // own format.
            new XDocument(new XElement("Layout", Bands[0].Columns.Select(c => new XElement("Column",
                new XAttribute("Key", c.Key), new XAttribute("Caption", c.Header.Caption), new XAttribute("Position", c.Header.VisiblePosition),
                new XAttribute("Width", c.Width), new XAttribute("Hidden", c.Hidden))))).Save(stream);
        }

        /// <summary>Reads back what SaveAsXml wrote, for the columns the grid has.</summary>
        public void LoadFromXml(Stream stream)
        {
            foreach (XElement e in XDocument.Load(stream).Root.Elements("Column"))
            {
                string key = (string)e.Attribute("Key");
                if (!Bands[0].Columns.Exists(key)) continue;
                UltraGridColumn c = Bands[0].Columns[key];
                c.Header.VisiblePosition = (int)e.Attribute("Position");
                c.width = (int)e.Attribute("Width");
                c.hidden = (bool)e.Attribute("Hidden");
                if (e.Attribute("Caption") != null)
                    c.Header.Caption = (string)e.Attribute("Caption");
            }
            grid.SyncColumns();
        }
    }

    public class UltraGridBand
    {
        internal UltraGridBand(UltraGrid grid) { Columns = new ColumnsCollection(grid); }
        public ColumnsCollection Columns { get; }
    }

    public class ColumnsCollection : List<UltraGridColumn>
    {
        readonly UltraGrid grid;
        internal ColumnsCollection(UltraGrid grid) { this.grid = grid; }
        public UltraGridColumn this[string key] => Find(c => c.Key == key) ?? throw new ArgumentException("Key not found: " + key);
        public bool Exists(string key) => Find(c => c.Key == key) != null;
        /// <summary>Adds an unbound column at the index.</summary>
        public UltraGridColumn Insert(int index, string key)
        {
            UltraGridColumn c = new UltraGridColumn(grid, key, null);
            Insert(index, c);
            Reindex();
            grid.SyncColumns();
            return c;
        }
        internal void Reindex() { for (int i = 0; i < Count; i++) this[i].Index = i; }
    }

    public class ColumnHeader
    {
        internal ColumnHeader(UltraGridColumn column) { Column = column; }
        public UltraGridColumn Column { get; }
        string caption;
        public string Caption { get { return caption ?? Column.Key; } set { caption = value; Column.Changed(); } }
        public object Tag { get; set; }
        public int VisiblePosition { get; set; } = -1;
    }

    public class UltraGridColumn
    {
        readonly UltraGrid grid;
        internal int width = 100;
        internal bool hidden;
        Activation activation;
        internal UltraGridColumn(UltraGrid grid, string key, Type dataType)
        {
            this.grid = grid;
            Key = key;
            DataType = dataType;
            Header = new ColumnHeader(this);
        }
        internal void Changed() { grid.SyncColumns(); }
        public string Key { get; }
        public int Index { get; internal set; }
        /// <summary>The DataColumn's type; null for an unbound column.</summary>
        public Type DataType { get; }
        public ColumnHeader Header { get; }
        public bool Hidden { get { return hidden; } set { hidden = value; Changed(); } }
        public int Width { get { return width; } set { width = value; Changed(); } }
        /// <summary>
        /// MinWidth, MaxWidth and LockedWidth are not applied: SyncColumns only keeps a width of at
        /// least 5, and the user can still resize the column freely, unlike Infragistics, where
        /// they bound or lock its width.
        /// </summary>
        public int MinWidth { get; set; }
        public int MaxWidth { get; set; }
        public bool LockedWidth { get; set; }
        /// <summary>
        /// CellMultiLine, CellAppearance, MaskInput and PromptChar are only stored: cells draw on
        /// one line with no mask, and their colors come only from a cell's own Appearance, unlike
        /// Infragistics, which applies these column settings.
        /// </summary>
        public DefaultableBoolean CellMultiLine { get; set; }
        public Appearance CellAppearance { get; set; } = new Appearance();
        public string MaskInput { get; set; }
        public char PromptChar { get; set; }
        public Activation CellActivation { get { return activation; } set { activation = value; Changed(); } }
        public ExcludeFromColumnChooser ExcludeFromColumnChooser { get; set; }
    }

    public class RowsCollection : IEnumerable<UltraGridRow>
    {
        internal List<UltraGridRow> Items = new List<UltraGridRow>();
        internal RowsCollection(UltraGridBand band) { Band = band; }
        public UltraGridBand Band { get; }
        public int Count => Items.Count;
        public UltraGridRow this[int index] => Items[index];
        public IEnumerator<UltraGridRow> GetEnumerator() => Items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => Items.GetEnumerator();
    }

    public class UltraGridRow
    {
        readonly UltraGrid grid;
        internal readonly DataRow DataRow;
        internal UltraGridRow(UltraGrid grid, DataRow dataRow)
        {
            this.grid = grid;
            DataRow = dataRow;
            Cells = new CellsCollection(this, grid);
        }
        public int Index { get; internal set; }
        public CellsCollection Cells { get; }
        public bool Activated => grid.ActiveRow == this;
        public void Activate() { grid.SetActive(this, grid.ActiveCell?.Row == this ? grid.ActiveCell : null, false); }
        /// <summary>Setting it changes the grid's selection and raises AfterSelectChange.</summary>
        public bool Selected
        {
            get { return grid.Selected.Rows.Items.Contains(this); }
            set
            {
                if (value == Selected) return;
                if (value) grid.Selected.Rows.Items.Add(this); else grid.Selected.Rows.Items.Remove(this);
                grid.ShowSelection();
                grid.RaiseAfterSelectChange(typeof(UltraGridRow));
            }
        }
        /// <summary>
        /// displayPrompt is ignored and the row is deleted at once, with true always returned;
        /// Infragistics asks the user first when displayPrompt is true, and the delete can be
        /// refused.
        /// </summary>
        public bool Delete(bool displayPrompt)
        {
            DataRow.Delete();
            return true;
        }
    }

    public class CellsCollection : IEnumerable<UltraGridCell>
    {
        readonly UltraGridRow row;
        readonly UltraGrid grid;
        readonly Dictionary<UltraGridColumn, UltraGridCell> cells = new Dictionary<UltraGridColumn, UltraGridCell>();
        internal CellsCollection(UltraGridRow row, UltraGrid grid) { this.row = row; this.grid = grid; }
        internal UltraGridCell this[UltraGridColumn column]
        {
            get
            {
                if (!cells.TryGetValue(column, out UltraGridCell c)) cells[column] = c = new UltraGridCell(row, column, grid);
                return c;
            }
        }
        public UltraGridCell this[string key] => this[grid.Rows.Band.Columns[key]];
        public UltraGridCell this[int index] => this[grid.Rows.Band.Columns[index]];
        public IEnumerator<UltraGridCell> GetEnumerator() => grid.Rows.Band.Columns.Select(c => this[c]).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class UltraGridCell
    {
        readonly UltraGrid grid;
        object unboundValue;
        internal Appearance appearance;
        internal UltraGridCell(UltraGridRow row, UltraGridColumn column, UltraGrid grid)
        {
            Row = row;
            Column = column;
            this.grid = grid;
        }
        public UltraGridRow Row { get; }
        public UltraGridColumn Column { get; }
        public object Tag { get; set; }
        public Appearance Appearance => appearance ?? (appearance = new Appearance());
        /// <summary>The DataRow's value; a string set on a typed column is converted to the column's type.</summary>
        public object Value
        {
            get { return Column.DataType == null ? unboundValue : Row.DataRow[Column.Key]; }
            set
            {
                if (Column.DataType == null) { unboundValue = value; return; }
                object v = value;
                if (v == null || (v is string s && s.Length == 0 && Column.DataType != typeof(string))) v = DBNull.Value;
                else if (!(v is DBNull) && !Column.DataType.IsInstanceOfType(v)) v = Convert.ChangeType(v, Column.DataType);
                Row.DataRow[Column.Key] = v;
            }
        }
        /// <summary>The editor's text while in edit mode, else the value as text.</summary>
        public string Text => IsInEditMode ? grid.view.CurrentCell.EditedFormattedValue?.ToString() : Convert.ToString(Value);
        public bool IsInEditMode => grid.view.IsCurrentCellInEditMode && grid.ActiveCell == this;
        public bool Selected => grid.Selected.Cells.Items.Contains(this);
        TextBox Editor => IsInEditMode ? grid.view.EditingControl as TextBox : null;
        public string SelText
        {
            get { return Editor?.SelectedText; }
            set { if (Editor != null) Editor.SelectedText = value; }
        }
        public int SelStart
        {
            get { return Editor?.SelectionStart ?? 0; }
            set { if (Editor != null) Editor.SelectionStart = value; }
        }
        public int SelLength
        {
            get { return Editor?.SelectionLength ?? 0; }
            set { if (Editor != null) Editor.SelectionLength = value; }
        }
    }

    public class SelectedCollection<T> : IEnumerable<T>
    {
        readonly UltraGrid grid;
        internal List<T> Items = new List<T>();
        internal SelectedCollection(UltraGrid grid) { this.grid = grid; }
        public int Count => Items.Count;
        public T this[int index] => Items[index];
        public void Add(T item)
        {
            if (!Items.Contains(item)) Items.Add(item);
            grid.ShowSelection();
        }
        public void Clear()
        {
            Items.Clear();
            grid.ShowSelection();
        }
        public IEnumerator<T> GetEnumerator() => Items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => Items.GetEnumerator();
    }
    public class SelectedRowsCollection : SelectedCollection<UltraGridRow> { internal SelectedRowsCollection(UltraGrid g) : base(g) { } }
    public class SelectedCellsCollection : SelectedCollection<UltraGridCell> { internal SelectedCellsCollection(UltraGrid g) : base(g) { } }
    public class SelectedColsCollection : SelectedCollection<ColumnHeader> { internal SelectedColsCollection(UltraGrid g) : base(g) { } }

    public class Selected
    {
        internal Selected(UltraGrid grid)
        {
            Rows = new SelectedRowsCollection(grid);
            Cells = new SelectedCellsCollection(grid);
            Columns = new SelectedColsCollection(grid);
        }
        public SelectedRowsCollection Rows { get; }
        public SelectedCellsCollection Cells { get; }
        public SelectedColsCollection Columns { get; }
    }

    public class CellUIElement : UIElement
    {
        internal CellUIElement(UltraGridCell cell) { Cell = cell; contexts = new object[] { cell, cell.Row, cell.Column }; }
        public UltraGridCell Cell { get; }
        public UltraGridRow Row => Cell.Row;
    }
    public class HeaderUIElement : UIElement
    {
        internal HeaderUIElement(UltraGridColumn column) { contexts = new object[] { column }; }
    }
    public class RowSelectorUIElement : UIElement
    {
        internal RowSelectorUIElement(UltraGridRow row) { contexts = new object[] { row }; }
    }
    public class ColumnChooserButtonUIElement : UIElement { }

    public class UltraGridColumnChooser : CheckedListBox
    {
        public ColumnChooserStyle Style { get; set; }
    }

    /// <summary>Lists the grid's columns; unticking one hides it.</summary>
    public class ColumnChooserDialog : Form
    {
        internal ColumnChooserDialog(UltraGrid grid, List<UltraGridColumn> columns)
        {
            ColumnChooserControl = new UltraGridColumnChooser { Dock = DockStyle.Fill, CheckOnClick = true };
            foreach (UltraGridColumn c in columns) ColumnChooserControl.Items.Add(c.Header.Caption, !c.Hidden);
            ColumnChooserControl.ItemCheck += (s, e) => grid.SetHidden(columns[e.Index], e.NewValue != CheckState.Checked);
            Controls.Add(ColumnChooserControl);
            FormBorderStyle = FormBorderStyle.SizableToolWindow;
            Size = new Size(200, 300);
        }
        public UltraGridColumnChooser ColumnChooserControl { get; }
    }

    public class InitializeLayoutEventArgs : EventArgs
    {
        internal InitializeLayoutEventArgs(UltraGridLayout layout) { Layout = layout; }
        public UltraGridLayout Layout { get; }
    }
    public class InitializeRowEventArgs : EventArgs
    {
        internal InitializeRowEventArgs(UltraGridRow row) { Row = row; }
        public UltraGridRow Row { get; }
    }
    public class CellEventArgs : EventArgs
    {
        internal CellEventArgs(UltraGridCell cell) { Cell = cell; }
        public UltraGridCell Cell { get; }
    }
    public class DoubleClickCellEventArgs : CellEventArgs { internal DoubleClickCellEventArgs(UltraGridCell cell) : base(cell) { } }
    public class BeforeExitEditModeEventArgs : CancelEventArgs
    {
        public bool CancellingEditOperation { get; internal set; }
    }
    public class AfterSelectChangeEventArgs : EventArgs
    {
        public AfterSelectChangeEventArgs(Type type) { Type = type; }
        public Type Type { get; }
    }
    public class AfterColPosChangedEventArgs : EventArgs { }
    public class BeforeColumnChooserDisplayedEventArgs : CancelEventArgs
    {
        public ColumnChooserDialog Dialog { get; internal set; }
    }
    public class BeforeSortChangeEventArgs : CancelEventArgs { }

    public delegate void InitializeLayoutEventHandler(object sender, InitializeLayoutEventArgs e);
    public delegate void InitializeRowEventHandler(object sender, InitializeRowEventArgs e);
    public delegate void CellEventHandler(object sender, CellEventArgs e);
    public delegate void DoubleClickCellEventHandler(object sender, DoubleClickCellEventArgs e);
    public delegate void BeforeExitEditModeEventHandler(object sender, BeforeExitEditModeEventArgs e);
    public delegate void AfterSelectChangeEventHandler(object sender, AfterSelectChangeEventArgs e);
    public delegate void AfterColPosChangedEventHandler(object sender, AfterColPosChangedEventArgs e);
    public delegate void BeforeColumnChooserDisplayedEventHandler(object sender, BeforeColumnChooserDisplayedEventArgs e);
    public delegate void BeforeSortChangeEventHandler(object sender, BeforeSortChangeEventArgs e);

    /// <summary>The grid control.</summary>
    public class UltraGrid : Control, ISupportInitialize
    {
        /// <summary>
        /// Selection is always multiple here, whatever SelectTypeRow says; in Infragistics
        /// SelectType.Single or None limits or stops row selection.
        /// </summary>
        internal readonly DataGridView view = new DataGridView
        {
            Dock = DockStyle.Fill, VirtualMode = true, AllowUserToAddRows = false, AllowUserToDeleteRows = false,
            MultiSelect = true, SelectionMode = DataGridViewSelectionMode.RowHeaderSelect
        };
        readonly Dictionary<DataRow, UltraGridRow> rowMap = new Dictionary<DataRow, UltraGridRow>();
        object dataSource;
        DataView dataView;
        UltraGridRow activeRow;
        UltraGridCell activeCell;
        UIElement lastEntered;
        int quiet;
        bool pressed;

        public UltraGrid()
        {
            DisplayLayout = new UltraGridLayout(this);
            Rows = new RowsCollection(DisplayLayout.Bands[0]);
            Selected = new Selected(this);
            Controls.Add(view);
            view.CellValueNeeded += (s, e) => e.Value = DisplayValue(e.RowIndex, e.ColumnIndex);
            view.CellValuePushed += OnCellValuePushed;
            view.CellFormatting += OnCellFormatting;
            view.CellPainting += OnCellPainting;
            view.CurrentCellChanged += (s, e) => { if (quiet == 0 && view.CurrentCell != null) SetActive(Rows[view.CurrentCell.RowIndex], CellAt(view.CurrentCell.RowIndex, view.CurrentCell.ColumnIndex), true); };
            view.SelectionChanged += OnViewSelectionChanged;
            view.ColumnHeaderMouseClick += OnColumnHeaderMouseClick;
            // The cell entering edit mode is the active cell; what was selected is no longer.
            view.CellBeginEdit += (s, e) =>
            {
                SetActive(Rows[e.RowIndex], CellAt(e.RowIndex, e.ColumnIndex), true);
                CancelEventArgs c = new CancelEventArgs();
                BeforeEnterEditMode?.Invoke(this, c);
                e.Cancel = c.Cancel;
                if (!e.Cancel && Selected.Rows.Count + Selected.Cells.Count > 0) { Selected.Rows.Items.Clear(); Selected.Cells.Items.Clear(); ShowSelection(); RaiseAfterSelectChange(typeof(UltraGridCell)); }
            };
            view.EditingControlShowing += OnEditingControlShowing;
            view.CellValidating += OnCellValidating;
            view.CellEndEdit += (s, e) => AfterExitEditMode?.Invoke(this, EventArgs.Empty);
            view.CellContentClick += (s, e) => { if (view.CurrentCell is DataGridViewCheckBoxCell) RaiseCellChange(); };
            view.DataError += (s, e) => e.ThrowException = false;
            view.CellClick += (s, e) =>
            {
                CellClickAction a = DisplayLayout.Override.CellClickAction;
                if (e.RowIndex >= 0 && e.ColumnIndex >= 0 && (a == CellClickAction.Default || a == CellClickAction.Edit || a == CellClickAction.EditAndSelectText))
                    view.BeginEdit(true);
            };
            view.CellDoubleClick += (s, e) => { if (e.RowIndex >= 0 && e.ColumnIndex >= 0) DoubleClickCell?.Invoke(this, new DoubleClickCellEventArgs(CellAt(e.RowIndex, e.ColumnIndex))); };
            view.CellMouseEnter += OnCellMouseEnter;
            view.CellMouseLeave += (s, e) => { if (!Controls.Cast<Control>().Any(c => c != view && c.Visible && c.Bounds.Contains(PointToClient(MousePosition)))) RaiseMouseLeave(); };
            view.ColumnWidthChanged += (s, e) => { if (quiet == 0) { ((UltraGridColumn)e.Column.Tag).width = e.Column.Width; RaiseColPosChanged(); } };
            view.ColumnDisplayIndexChanged += (s, e) => { if (quiet == 0) { ((UltraGridColumn)e.Column.Tag).Header.VisiblePosition = e.Column.DisplayIndex; RaiseColPosChanged(); } };
            // The view keeps a scroll offset taken before it had its size also once all rows fit (the rows above
            // not drawn, no scroll bar): then it goes to the first row and back to the current one.
            view.SizeChanged += (s, e) =>
            {
                if (activeRow == null || view.CurrentCell == null || view.IsCurrentCellInEditMode
                    || view.ColumnHeadersHeight + view.Rows.GetRowsHeight(DataGridViewElementStates.Visible) > view.ClientSize.Height) return;
                quiet++;
                try { view.CurrentCell = view[view.CurrentCell.ColumnIndex, 0]; }
                catch (InvalidOperationException) { }
                finally { quiet--; }
                ShowCurrent();
            };
            view.KeyDown += (s, e) => OnKeyDown(e);
            view.KeyPress += (s, e) => OnKeyPress(e);
            view.Click += (s, e) => OnClick(e);
            view.MouseClick += (s, e) =>
            {
                DataGridView.HitTestInfo hit = view.HitTest(e.X, e.Y);
                if (hit.Type == DataGridViewHitTestType.TopLeftHeader) ShowColumnChooser();
                // A click on a row selector activates its row (the view only selects it).
                if (hit.Type == DataGridViewHitTestType.RowHeader && e.Button == MouseButtons.Left) Rows[hit.RowIndex].Activate();
                OnMouseClick(e);
            };
            view.MouseDoubleClick += (s, e) => OnMouseDoubleClick(e);
            view.MouseUp += (s, e) => { pressed = false; OnMouseUp(e); };
            view.MouseDown += (s, e) => { pressed = true; OnMouseDown(e); };
            ApplyOverride();
        }

        public UltraGridLayout DisplayLayout { get; }
        public RowsCollection Rows { get; }
        public Selected Selected { get; }
        public UpdateMode UpdateMode { get; set; }
        public IUIElementDrawFilter DrawFilter { get; set; }
        public UltraGridState CurrentState => view.IsCurrentCellInEditMode ? UltraGridState.InEditMode : UltraGridState.None;

        public event InitializeLayoutEventHandler InitializeLayout;
        public event InitializeRowEventHandler InitializeRow;
        public event AfterSelectChangeEventHandler AfterSelectChange;
        public event EventHandler AfterRowActivate;
        public event EventHandler AfterCellActivate;
        public event CellEventHandler AfterCellUpdate;
        public event CellEventHandler CellChange;
        public event DoubleClickCellEventHandler DoubleClickCell;
        public event CancelEventHandler BeforeEnterEditMode;
        public event EventHandler AfterEnterEditMode;
        public event BeforeExitEditModeEventHandler BeforeExitEditMode;
        public event EventHandler AfterExitEditMode;
        public event AfterColPosChangedEventHandler AfterColPosChanged;
        public event BeforeColumnChooserDisplayedEventHandler BeforeColumnChooserDisplayed;
        public event BeforeSortChangeEventHandler BeforeSortChange;
        public event UIElementEventHandler MouseEnterElement;
        public event UIElementEventHandler MouseLeaveElement;

        /// <summary>A DataView or DataTable; the grid follows its changes.</summary>
        public object DataSource
        {
            get { return dataSource; }
            set
            {
                if (dataView != null) dataView.ListChanged -= OnListChanged;
                dataSource = value;
                dataView = value as DataView ?? (value as DataTable)?.DefaultView;
                ColumnsCollection columns = Rows.Band.Columns;
                columns.Clear();
                rowMap.Clear();
                Rows.Items.Clear();
                Selected.Rows.Items.Clear();
                Selected.Cells.Items.Clear();
                Selected.Columns.Items.Clear();
                activeRow = null;
                activeCell = null;
                if (dataView != null)
                {
                    foreach (DataColumn c in dataView.Table.Columns) columns.Add(new UltraGridColumn(this, c.ColumnName, c.DataType));
                    columns.Reindex();
                    dataView.ListChanged += OnListChanged;
                }
                InitializeLayout?.Invoke(this, new InitializeLayoutEventArgs(DisplayLayout));
                SyncColumns();
                SyncRows();
            }
        }

        public UltraGridRow ActiveRow
        {
            get { return activeRow; }
            set { if (value == null) SetActive(null, null, false); else value.Activate(); }
        }
        public UltraGridCell ActiveCell
        {
            get { return activeCell; }
            set { SetActive(value?.Row, value, false); }
        }

        public bool PerformAction(UltraGridAction action)
        {
            switch (action)
            {
                case UltraGridAction.ExitEditMode: return view.EndEdit();
                case UltraGridAction.EnterEditMode: return view.BeginEdit(true);
                case UltraGridAction.BelowCell:
                case UltraGridAction.NextRow:
                    DataGridViewCell c = view.CurrentCell;
                    if (c == null || c.RowIndex + 1 >= view.RowCount) return false;
                    view.CurrentCell = view[c.ColumnIndex, c.RowIndex + 1];
                    return true;
                // The copy runs whatever AllowMultiCellOperations says; Infragistics copies only
                // when that setting allows it.
                case UltraGridAction.Copy:
                    Copy();
                    return true;
            }
            return false;
        }

        /// <summary>Commits the cell being edited to the data source.</summary>
        public void UpdateData() { view.CommitEdit(DataGridViewDataErrorContexts.Commit); }

        public void BeginInit() { }
        public void EndInit() { }

        // A control placed on the grid (a button over a cell) shows above the rows; the pointer over it has
        // not left the cell below, which it leaves with the control.
        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);
            if (e.Control == view) return;
            e.Control.BringToFront();
            e.Control.MouseLeave += (s, a) => RaiseMouseLeave();
        }

        protected override void OnContextMenuStripChanged(EventArgs e)
        {
            base.OnContextMenuStripChanged(e);
            view.ContextMenuStrip = ContextMenuStrip;
        }

        // The view moves its current cell to the first row when it rebinds on a new binding context (the
        // grid placed in a window); the active row and the selection stay the grid's own.
        protected override void OnBindingContextChanged(EventArgs e)
        {
            quiet++;
            try { base.OnBindingContextChanged(e); } finally { quiet--; }
            ShowCurrent();
        }

        // ---- model <-> view

        void OnListChanged(object sender, ListChangedEventArgs e)
        {
            if (InvokeRequired && IsHandleCreated) { BeginInvoke(new ListChangedEventHandler(OnListChanged), sender, e); return; }
            if (e.ListChangedType == ListChangedType.ItemChanged)
            {
                view.Invalidate();
                // A changed row is initialized again, as the grid does when a row's values change.
                if (e.NewIndex >= 0 && e.NewIndex < Rows.Count) InitializeRow?.Invoke(this, new InitializeRowEventArgs(Rows[e.NewIndex]));
                return;
            }
            if (e.PropertyDescriptor != null || e.ListChangedType == ListChangedType.PropertyDescriptorDeleted)
            {
                ColumnsCollection columns = Rows.Band.Columns;
                columns.RemoveAll(c => c.DataType != null && !dataView.Table.Columns.Contains(c.Key));
                foreach (DataColumn c in dataView.Table.Columns)
                    if (!columns.Exists(c.ColumnName)) columns.Add(new UltraGridColumn(this, c.ColumnName, c.DataType));
                columns.Reindex();
                SyncColumns();
            }
            SyncRows();
        }

        void SyncRows()
        {
            List<UltraGridRow> rows = new List<UltraGridRow>();
            List<UltraGridRow> added = new List<UltraGridRow>();
            Dictionary<DataRow, UltraGridRow> old = new Dictionary<DataRow, UltraGridRow>(rowMap);
            rowMap.Clear();
            for (int i = 0; dataView != null && i < dataView.Count; i++)
            {
                DataRow dr = dataView[i].Row;
                if (!old.TryGetValue(dr, out UltraGridRow r)) added.Add(r = new UltraGridRow(this, dr));
                r.Index = i;
                rows.Add(r);
                rowMap[dr] = r;
            }
            Rows.Items = rows;
            Selected.Rows.Items.RemoveAll(r => !rowMap.ContainsKey(r.DataRow));
            Selected.Cells.Items.RemoveAll(c => !rowMap.ContainsKey(c.Row.DataRow));
            if (activeRow != null && !rowMap.ContainsKey(activeRow.DataRow)) { activeRow = null; activeCell = null; }
            quiet++;
            try
            {
                // The view keeps its current cell on a row that is gone, and fails on it later: that cell is left first.
                if (view.CurrentCell != null && view.CurrentCell.RowIndex >= rows.Count) { view.CancelEdit(); view.CurrentCell = null; }
                view.RowCount = rows.Count;
            }
            finally { quiet--; }
            ShowCurrent();
            view.Invalidate();
            foreach (UltraGridRow r in added) InitializeRow?.Invoke(this, new InitializeRowEventArgs(r));
        }

        /// <summary>Rebuilds the view's columns from the band's visible columns, in position order.</summary>
        internal void SyncColumns()
        {
            List<UltraGridColumn> ordered = Rows.Band.Columns.OrderBy(c => c.Header.VisiblePosition >= 0 ? c.Header.VisiblePosition : c.Index).ToList();
            for (int i = 0; i < ordered.Count; i++) ordered[i].Header.VisiblePosition = i;
            quiet++;
            try
            {
                view.Columns.Clear();
                foreach (UltraGridColumn c in ordered.Where(c => !c.Hidden))
                {
                    // A column with no DataType is drawn as an image column showing the cell's
                    // Appearance.Image, not its Value; in Infragistics an unbound column shows its
                    // cells' values.
                    DataGridViewColumn dc = c.DataType == typeof(bool) ? new DataGridViewCheckBoxColumn()
                        : c.DataType == null ? new DataGridViewImageColumn()
                        : (DataGridViewColumn)new DataGridViewTextBoxColumn();
                    dc.Name = c.Key;
                    dc.HeaderText = c.Header.Caption;
                    dc.Width = Math.Max(c.Width, 5);
                    dc.Tag = c;
                    // Columns are never sortable here, whatever HeaderClickAction says, and
                    // BeforeSortChange is never raised; in Infragistics a header click sorts when
                    // HeaderClickAction asks for it.
                    dc.SortMode = DataGridViewColumnSortMode.NotSortable;
                    dc.ReadOnly = ReadOnlyInView(c);
                    view.Columns.Add(dc);
                }
                view.RowCount = view.Columns.Count > 0 ? Rows.Count : 0;
            }
            finally { quiet--; }
            ShowCurrent();
        }

        // A click toggles a check box only where a click edits; where it selects, the control's own handlers do.
        bool ReadOnlyInView(UltraGridColumn c)
        {
            CellClickAction a = DisplayLayout.Override.CellClickAction;
            return c.CellActivation != Activation.AllowEdit || c.DataType == typeof(bool) && (a == CellClickAction.CellSelect || a == CellClickAction.RowSelect);
        }

        internal void ApplyOverride()
        {
            UltraGridOverride o = DisplayLayout.Override;
            quiet++;
            try
            {
                view.SelectionMode = o.CellClickAction == CellClickAction.RowSelect ? DataGridViewSelectionMode.FullRowSelect : DataGridViewSelectionMode.RowHeaderSelect;
                view.RowHeadersVisible = o.RowSelectors != DefaultableBoolean.False;
                view.AllowUserToOrderColumns = o.AllowColMoving != AllowColMoving.NotAllowed;
                view.AllowUserToResizeColumns = o.AllowColSizing != AllowColSizing.None;
                foreach (DataGridViewColumn dc in view.Columns) dc.ReadOnly = ReadOnlyInView((UltraGridColumn)dc.Tag);
            }
            finally { quiet--; }
            ShowSelection();
        }

        int ViewColumn(UltraGridColumn c)
        {
            foreach (DataGridViewColumn dc in view.Columns) if (dc.Tag == c) return dc.Index;
            return -1;
        }
        UltraGridCell CellAt(int row, int column) => Rows[row].Cells[(UltraGridColumn)view.Columns[column].Tag];

        void ShowCurrent()
        {
            quiet++;
            try
            {
                if (activeRow != null && view.Columns.Count > 0)
                {
                    int col = activeCell != null ? ViewColumn(activeCell.Column) : -1;
                    if (col < 0) col = view.CurrentCell != null ? view.CurrentCell.ColumnIndex : 0;
                    view.CurrentCell = view[col, activeRow.Index];
                }
            }
            catch (InvalidOperationException) { }
            finally { quiet--; }
            ShowSelection();
        }

        /// <summary>Shows the model's selection in the view.</summary>
        internal void ShowSelection()
        {
            quiet++;
            try
            {
                view.ClearSelection();
                foreach (UltraGridRow r in Selected.Rows)
                    if (r.Index < view.RowCount) view.Rows[r.Index].Selected = true;
                foreach (UltraGridCell c in Selected.Cells)
                {
                    int col = ViewColumn(c.Column);
                    if (col >= 0 && c.Row.Index < view.RowCount) view[col, c.Row.Index].Selected = true;
                }
            }
            catch (InvalidOperationException) { }
            finally { quiet--; }
        }

        internal void SetActive(UltraGridRow row, UltraGridCell cell, bool fromView)
        {
            // Only the After events are raised here, and nothing can refuse the change;
            // Infragistics also raises BeforeCellActivate first, which can cancel it.
            bool rowChanged = row != activeRow, cellChanged = cell != activeCell;
            activeRow = row;
            activeCell = cell;
            if (!fromView) ShowCurrent();
            if (rowChanged) AfterRowActivate?.Invoke(this, EventArgs.Empty);
            if (cellChanged && cell != null) AfterCellActivate?.Invoke(this, EventArgs.Empty);
        }

        void ShowColumnChooser()
        {
            ColumnChooserDialog dialog = new ColumnChooserDialog(this, Rows.Band.Columns.Where(c => c.ExcludeFromColumnChooser != ExcludeFromColumnChooser.True).ToList());
            BeforeColumnChooserDisplayedEventArgs e = new BeforeColumnChooserDisplayedEventArgs { Dialog = dialog };
            BeforeColumnChooserDisplayed?.Invoke(this, e);
            if (!e.Cancel) dialog.Show(FindForm());
        }

        internal void SetHidden(UltraGridColumn column, bool hidden)
        {
            column.Hidden = hidden;
            RaiseColPosChanged();
        }

        internal void RaiseAfterSelectChange(Type type) { AfterSelectChange?.Invoke(this, new AfterSelectChangeEventArgs(type)); }
        void RaiseColPosChanged() { AfterColPosChanged?.Invoke(this, new AfterColPosChangedEventArgs()); }
        void RaiseMouseLeave() { if (lastEntered != null) MouseLeaveElement?.Invoke(this, new UIElementEventArgs(lastEntered)); }
        void RaiseCellChange() { if (activeCell != null) CellChange?.Invoke(this, new CellEventArgs(activeCell)); }

        // Only what the user selects with the pointer outside edit mode counts; the view's own highlight of its
        // current cell (on binding, in and after an edit, after a key) is not a selection.
        void OnViewSelectionChanged(object sender, EventArgs e)
        {
            if (quiet > 0 || Disposing) return;
            if (!pressed || view.IsCurrentCellInEditMode) { ShowSelection(); return; }
            Selected.Rows.Items = view.SelectedRows.Cast<DataGridViewRow>().OrderBy(r => r.Index).Select(r => Rows[r.Index]).ToList();
            Selected.Cells.Items = view.SelectedCells.Cast<DataGridViewCell>().Where(c => !c.OwningRow.Selected)
                .OrderBy(c => c.RowIndex).ThenBy(c => c.ColumnIndex).Select(c => CellAt(c.RowIndex, c.ColumnIndex)).ToList();
            Selected.Columns.Items.Clear();
            RaiseAfterSelectChange(Selected.Rows.Count > 0 ? typeof(UltraGridRow) : typeof(UltraGridCell));
        }

        void OnColumnHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (DisplayLayout.Override.SelectTypeCol == SelectType.None || e.Button != MouseButtons.Left) return;
            if ((ModifierKeys & Keys.Control) == 0) Selected.Columns.Items.Clear();
            Selected.Columns.Items.Add(((UltraGridColumn)view.Columns[e.ColumnIndex].Tag).Header);
            Selected.Rows.Items.Clear();
            Selected.Cells.Items.Clear();
            ShowSelection();
            RaiseAfterSelectChange(typeof(ColumnHeader));
        }

        static readonly Image Blank = new Bitmap(1, 1);
        object DisplayValue(int row, int column)
        {
            if (row >= Rows.Count) return null;
            UltraGridCell c = CellAt(row, column);
            if (c.Column.DataType == null) return c.appearance?.Image ?? Blank;
            object v = c.Value;
            if (c.Column.DataType == typeof(bool)) return v is bool ? v : false;
            return v is DBNull ? null : Convert.ToString(v);
        }

        void OnCellValuePushed(object sender, DataGridViewCellValueEventArgs e)
        {
            UltraGridCell c = CellAt(e.RowIndex, e.ColumnIndex);
            if (c == kept) kept = null;
            else
            {
                try { c.Value = e.Value; }
                catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is OverflowException) { return; }
            }
            AfterCellUpdate?.Invoke(this, new CellEventArgs(c));
        }

        void OnCellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            if (e.RowIndex < 0 || e.RowIndex >= Rows.Count) return;
            Appearance a = CellAt(e.RowIndex, e.ColumnIndex).appearance;
            // Only the BackColor of a cell's own Appearance is shown here; fore colors, fonts and
            // the row, column and override appearances are not, unlike Infragistics, which merges
            // them all.
            if (a != null && !a.BackColor.IsEmpty) e.CellStyle.BackColor = a.BackColor;
        }

        void OnCellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            if (DrawFilter == null || e.RowIndex < 0 || e.ColumnIndex < 0 || e.RowIndex >= Rows.Count) return;
            UIElementDrawParams p = new UIElementDrawParams { Element = CellElement(e.RowIndex, e.ColumnIndex, e.CellBounds), Graphics = e.Graphics };
            // The draw filter is asked only about cells, and only for the BeforeDrawElement phase;
            // Infragistics asks it about every element and every phase that it requests.
            if ((DrawFilter.GetPhasesToFilter(ref p) & DrawPhase.BeforeDrawElement) != 0 && DrawFilter.DrawElement(DrawPhase.BeforeDrawElement, ref p))
                e.Handled = true;
        }

        CellUIElement CellElement(int row, int column, Rectangle rect)
        {
            return new CellUIElement(CellAt(row, column)) { Rect = rect, RectInsideBorders = Rectangle.Inflate(rect, -1, -1), Control = this };
        }

        void OnCellMouseEnter(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex >= Rows.Count) return;
            UIElement el = e.RowIndex < 0 && e.ColumnIndex < 0 ? new ColumnChooserButtonUIElement()
                : e.RowIndex < 0 ? new HeaderUIElement((UltraGridColumn)view.Columns[e.ColumnIndex].Tag)
                : e.ColumnIndex < 0 ? new RowSelectorUIElement(Rows[e.RowIndex])
                : (UIElement)CellElement(e.RowIndex, e.ColumnIndex, view.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, false));
            el.Control = this;
            lastEntered = DisplayLayout.UIElement.LastElementEntered = el;
            MouseEnterElement?.Invoke(this, new UIElementEventArgs(el));
        }

        TextBox editor;
        void OnEditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            if (editor != null) editor.TextChanged -= OnEditorTextChanged;
            editor = e.Control as TextBox;
            if (editor != null) editor.TextChanged += OnEditorTextChanged;
            AfterEnterEditMode?.Invoke(this, EventArgs.Empty);
        }
        void OnEditorTextChanged(object sender, EventArgs e) { if (view.IsCurrentCellInEditMode) RaiseCellChange(); }

        void OnCellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            if (!view.IsCurrentCellInEditMode) return;
            UltraGridCell c = CellAt(e.RowIndex, e.ColumnIndex);
            object before = c.Value;
            BeforeExitEditModeEventArgs b = new BeforeExitEditModeEventArgs();
            BeforeExitEditMode?.Invoke(this, b);
            e.Cancel = b.Cancel;
            // A value that the handler gave the cell is kept, not replaced by the editor's text.
            kept = !b.Cancel && !Equals(before, c.Value) ? c : null;
        }
        UltraGridCell kept;

        /// <summary>Puts the selected rows, or the selected cells, on the clipboard as tab-separated text.</summary>
        void Copy()
        {
            List<DataGridViewColumn> cols = view.Columns.Cast<DataGridViewColumn>().OrderBy(c => c.DisplayIndex).ToList();
            IEnumerable<UltraGridRow> rows = Selected.Rows.OrderBy(r => r.Index);
            if (Selected.Rows.Count == 0)
            {
                rows = Selected.Cells.Select(c => c.Row).Distinct().OrderBy(r => r.Index);
                cols = cols.Where(dc => Selected.Cells.Any(c => c.Column == dc.Tag)).ToList();
            }
            if (!rows.Any()) return;
            List<string> lines = new List<string> { string.Join("\t", cols.Select(c => c.HeaderText)) };
            foreach (UltraGridRow r in rows)
                lines.Add(string.Join("\t", cols.Select(dc =>
                {
                    UltraGridCell c = r.Cells[(UltraGridColumn)dc.Tag];
                    return Selected.Rows.Count > 0 || c.Selected ? c.Text : "";
                })));
            Clipboard.SetText(string.Join(Environment.NewLine, lines));
        }
    }
}
