// Stand-in for DevExpress (DevExpress.XtraGrid.Views.Grid.GridView: data binding, rows, focus, editing, auto-filter row, sorting, column menu): the real DevExpress WinForms suite can't be had here.
// The view drives the DataGridView of its GridControl in virtual mode. It reads the bound list (BindingList<T>, List<T>,
// DataTable/DataView, any IList or IListSource) through property descriptors by column FieldName, keeps its own list of
// shown rows (filtered by the auto-filter row, then sorted) and gives them to the DataGridView by index.
// Row handles are the indexes of that list (0 = first shown row). With OptionsView.ShowAutoFilterRow the DataGridView's
// first row (frozen) is the auto-filter row, whose handle is GridControl.AutoFilterRowHandle.
// Painting: the stand-in has no skins; the project sets white row text in its grids (a dark DevExpress skin), so a grid
// is drawn on a dark background unless Appearance says otherwise.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.Utils.Menu;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Menu;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;

namespace DevExpress.XtraGrid.Views.Grid
{
    public partial class GridView
    {
        internal static readonly Color DefaultBack = Color.FromArgb(37, 37, 38);
        internal static readonly Color DefaultFore = Color.FromArgb(222, 222, 222);
        internal static readonly Color HeaderBack = Color.FromArgb(56, 56, 60);
        internal static readonly Color GridLines = Color.FromArgb(64, 64, 68);
        internal static readonly Color FocusBack = Color.FromArgb(51, 88, 134);
        internal static readonly Color FilterRowBack = Color.FromArgb(48, 48, 52);

        private const int Invalid = GridControl.InvalidRowHandle;
        private const int FilterHandle = GridControl.AutoFilterRowHandle;

        private GridColumnCollection _columns;
        private GridOptionsBehavior _optionsBehavior;
        private GridOptionsView _optionsView;
        private GridOptionsSelection _optionsSelection;
        private GridOptionsFilter _optionsFilter;
        private GridOptionsDetail _optionsDetail;
        private GridOptionsFind _optionsFind;
        private GridViewAppearances _appearance;
        private GridColumn _autoFillColumn;

        private IList _list;
        private PropertyDescriptorCollection _props;
        private IBindingList _observed;
        private List<int> _rows = new List<int>();
        private int _focused = Invalid;
        private object _focusedRow;     // the row object last focused: the list may already have changed when it is compared

        private DataGridView _hooked;
        private bool _syncing, _pushed, _pushing, _mouseDownOnFocused;   // _pushing: the editor's value is being written (the row may move)
        private int _editHandle = Invalid;
        private GridColumn _editColumn;
        private Control _editControl;

        public GridColumnCollection Columns { get { return _columns ?? (_columns = new GridColumnCollection(this)); } }
        public GridOptionsBehavior OptionsBehavior { get { return _optionsBehavior ?? (_optionsBehavior = Hook(new GridOptionsBehavior())); } }
        public GridOptionsView OptionsView { get { return _optionsView ?? (_optionsView = Hook(new GridOptionsView())); } }
        public GridOptionsSelection OptionsSelection { get { return _optionsSelection ?? (_optionsSelection = Hook(new GridOptionsSelection())); } }
        public GridOptionsFilter OptionsFilter { get { return _optionsFilter ?? (_optionsFilter = new GridOptionsFilter()); } }
        public GridOptionsDetail OptionsDetail { get { return _optionsDetail ?? (_optionsDetail = new GridOptionsDetail()); } }
        public GridOptionsFind OptionsFind { get { return _optionsFind ?? (_optionsFind = new GridOptionsFind()); } }

        public GridViewAppearances Appearance
        {
            get
            {
                if (_appearance == null)
                {
                    _appearance = new GridViewAppearances();
                    _appearance.Changed += () => { ApplyOptions(); _hooked?.Invalidate(); };
                }
                return _appearance;
            }
        }

        // Kept for the code that sets them: the DataGridView draws its own border, focus rectangle and scroll bars.
        public BorderStyles BorderStyle { get; set; }
        public int DetailHeight { get; set; }
        public DrawFocusRectStyle FocusRectStyle { get; set; }
        public ScrollVisibility VertScrollVisibility { get; set; }

        // Used when OptionsView.ColumnAutoWidth is off: this column takes the free width.
        public GridColumn AutoFillColumn { get { return _autoFillColumn; } set { _autoFillColumn = value; OnColumnsChanged(); } }

        public event FocusedRowChangedEventHandler FocusedRowChanged;
        public event FocusedRowObjectChangedEventHandler FocusedRowObjectChanged;
        public event CellValueChangedEventHandler CellValueChanging;
        public event CellValueChangedEventHandler CellValueChanged;
        public event RowCellStyleEventHandler RowCellStyle;
        public event RowCellClickEventHandler RowCellClick;
        public event CustomRowCellEditEventHandler CustomRowCellEdit;
        public event CancelEventHandler ShowingEditor;
        public event EventHandler ShownEditor;
        public event EventHandler HiddenEditor;

        private T Hook<T>(T options) where T : GridOptionsBase
        {
            options.Changed += OnOptionsChanged;
            return options;
        }

        // ───────────────────────── rows and handles ─────────────────────────

        public int RowCount { get { return _rows.Count; } }
        /// <summary>
        /// Both counts give the number of shown rows; in DevExpress RowCount also counts group
        /// rows, which this view never has.
        /// </summary>
        public int DataRowCount { get { return _rows.Count; } }

        public bool IsValidRowHandle(int rowHandle) { return rowHandle >= 0 && rowHandle < _rows.Count; }
        public bool IsDataRow(int rowHandle) { return IsValidRowHandle(rowHandle); }
        public bool IsGroupRow(int rowHandle) { return false; }   // no grouping in the stand-in
        public bool IsFilterRow(int rowHandle) { return rowHandle == FilterHandle && OptionsView.ShowAutoFilterRow; }

        public int FocusedRowHandle
        {
            get { return _focused; }
            set { SetFocused(IsValidRowHandle(value) || IsFilterRow(value) ? value : Invalid, false); }
        }

        public object GetRow(int rowHandle)
        {
            if (_list == null || !IsValidRowHandle(rowHandle) || _rows[rowHandle] >= _list.Count) return null;   // the list has just changed
            return _list[_rows[rowHandle]];
        }
        public DataRow GetDataRow(int rowHandle) { return (GetRow(rowHandle) as DataRowView)?.Row; }
        public object GetFocusedRow() { return GetRow(_focused); }
        public DataRow GetFocusedDataRow() { return GetDataRow(_focused); }

        // Handle of the row at this index of the data source (InvalidRowHandle when the filter hides it).
        public int GetRowHandle(int dataSourceIndex)
        {
            int h = _rows.IndexOf(dataSourceIndex);
            return h < 0 ? Invalid : h;
        }

        public int GetDataSourceRowIndex(int rowHandle) { return IsValidRowHandle(rowHandle) ? _rows[rowHandle] : Invalid; }

        // Any field of the data source, shown in a column or not.
        public int LocateByValue(string fieldName, object value) { return LocateByValue(0, Columns[fieldName] ?? new GridColumn { FieldName = fieldName }, value); }

        public int LocateByValue(int startRowHandle, GridColumn column, object value)
        {
            if (column == null) return Invalid;
            for (int h = Math.Max(0, startRowHandle); h < _rows.Count; h++)
                if (SameValue(GetRowCellValue(h, column), value)) return h;
            return Invalid;
        }

        public object GetRowCellValue(int rowHandle, string fieldName) { return GetRowCellValue(rowHandle, Columns[fieldName] ?? new GridColumn { FieldName = fieldName }); }

        public object GetRowCellValue(int rowHandle, GridColumn column)
        {
            if (column == null) return null;
            if (rowHandle == FilterHandle) return column.AutoFilterText.Length == 0 ? null : column.AutoFilterText;
            object row = GetRow(rowHandle);
            PropertyDescriptor pd = Property(column.FieldName);
            if (row == null || pd == null) return null;
            object v = pd.GetValue(row);
            return v == DBNull.Value ? null : v;
        }

        public object GetFocusedRowCellValue(string fieldName) { return GetRowCellValue(_focused, fieldName); }
        public object GetFocusedRowCellValue(GridColumn column) { return GetRowCellValue(_focused, column); }

        public string GetRowCellDisplayText(int rowHandle, string fieldName) { return GetRowCellDisplayText(rowHandle, Columns[fieldName] ?? new GridColumn { FieldName = fieldName }); }

        public string GetRowCellDisplayText(int rowHandle, GridColumn column)
        {
            if (column == null) return "";
            return FormatValue(column, column.ColumnEdit, GetRowCellValue(rowHandle, column));
        }

        public void SetRowCellValue(int rowHandle, string fieldName, object value) { SetRowCellValue(rowHandle, Columns[fieldName] ?? new GridColumn { FieldName = fieldName }, value); }

        // On the auto-filter row this sets the column's filter text; on a data row it writes the value into the row.
        public void SetRowCellValue(int rowHandle, GridColumn column, object value)
        {
            if (column == null) return;
            if (rowHandle == FilterHandle)
            {
                SetAutoFilterText(column, value == null ? "" : Convert.ToString(value, CultureInfo.CurrentCulture));
                return;
            }
            if (!WriteValue(rowHandle, column, value)) return;
            _hooked?.InvalidateRow(DgvRowOf(rowHandle));
            CellValueChanged?.Invoke(this, new CellValueChangedEventArgs(rowHandle, column, GetRowCellValue(rowHandle, column)));
        }

        public void RefreshRow(int rowHandle)
        {
            int r = DgvRowOf(rowHandle);
            if (_hooked != null && r >= 0 && r < _hooked.RowCount) _hooked.InvalidateRow(r);
        }

        public override void RefreshData() { ReloadRows(false); }

        public void LayoutChanged() { RebuildColumns(); }

        public void ClearSorting()
        {
            foreach (GridColumn c in Columns) { c.SortIndex = -1; c.SetSortOrderSilently(ColumnSortOrder.None); }
            OnSortChanged();
        }

        public void ClearColumnsFilter()
        {
            foreach (GridColumn c in Columns) c.AutoFilterText = "";
            ReloadRows(false);
        }

        public GridHitInfo CalcHitInfo(int x, int y) { return CalcHitInfo(new Point(x, y)); }

        // pt: client coordinates of the GridControl.
        public GridHitInfo CalcHitInfo(Point pt)
        {
            DataGridView g = _hooked;
            if (g == null || !g.Bounds.Contains(pt)) return new GridHitInfo(pt, GridHitTest.None, Invalid, null);   // Mono finds rows below the grid
            DataGridView.HitTestInfo ht = g.HitTest(pt.X - g.Left, pt.Y - g.Top);
            GridColumn col = ht.ColumnIndex >= 0 && ht.ColumnIndex < g.ColumnCount ? g.Columns[ht.ColumnIndex].Tag as GridColumn : null;
            switch (ht.Type)
            {
                case DataGridViewHitTestType.Cell: return new GridHitInfo(pt, GridHitTest.RowCell, HandleOf(ht.RowIndex), col);
                case DataGridViewHitTestType.RowHeader: return new GridHitInfo(pt, GridHitTest.RowIndicator, HandleOf(ht.RowIndex), null);
                case DataGridViewHitTestType.ColumnHeader: return new GridHitInfo(pt, GridHitTest.Column, Invalid, col);
                case DataGridViewHitTestType.TopLeftHeader: return new GridHitInfo(pt, GridHitTest.ColumnPanel, Invalid, null);
                case DataGridViewHitTestType.VerticalScrollBar: return new GridHitInfo(pt, GridHitTest.VScrollBar, Invalid, null);
                case DataGridViewHitTestType.HorizontalScrollBar: return new GridHitInfo(pt, GridHitTest.HScrollBar, Invalid, null);
                default:
                    return g.ClientRectangle.Contains(pt.X - g.Left, pt.Y - g.Top)
                        ? new GridHitInfo(pt, GridHitTest.EmptyRow, Invalid, null)
                        : new GridHitInfo(pt, GridHitTest.None, Invalid, null);
            }
        }

        // ───────────────────────── editing ─────────────────────────

        public bool IsEditing { get { return _hooked != null && _hooked.IsCurrentCellInEditMode; } }

        public object EditingValue
        {
            // The getter returns the editing control's text as a string, and the setter writes
            // text; in DevExpress, EditingValue is the in-place editor's edit value, which can be
            // of any type (a number for a spin editor, a bool for a check editor).
            get { return IsEditing ? _hooked.EditingControl?.Text : null; }
            set { if (IsEditing && _hooked.EditingControl != null) _hooked.EditingControl.Text = Convert.ToString(value, CultureInfo.CurrentCulture); }
        }

        // Opens the editor of the focused cell (when the view, the column and the row allow editing).
        public void ShowEditor()
        {
            if (_hooked == null || _hooked.CurrentCell == null || IsEditing) return;
            _hooked.BeginEdit(true);
        }

        public void HideEditor()
        {
            if (IsEditing) _hooked.CancelEdit();
            if (IsEditing) _hooked.EndEdit();
        }

        public bool PostEditor()
        {
            if (!IsEditing) return true;
            return _hooked.CommitEdit(DataGridViewDataErrorContexts.Commit);
        }

        public void CloseEditor()
        {
            if (IsEditing) _hooked.EndEdit();
        }

        // ───────────────────────── internals: binding ─────────────────────────

        internal int NextVisibleIndex()
        {
            int max = -1;
            foreach (GridColumn c in Columns) max = Math.Max(max, c.VisibleIndex);
            return max + 1;
        }

        internal override void OnGridControlChanged()
        {
            if (GridControl == null || GridControl.MainView != this) return;
            HookSurface(GridControl.Surface);
            Bind();
        }

        internal override void OnDataSourceChanged() { Bind(); }
        internal override void OnEndUpdate() { ReloadRows(false); }

        internal override void OnEndInit()
        {
            ApplyOptions();
            RebuildColumns();
            ReloadRows(false);
        }

        private void Bind()
        {
            if (_observed != null) _observed.ListChanged -= OnListChanged;
            object ds = GridControl?.DataSource;
            _list = ds == null ? null : ListBindingHelper.GetList(ds) as IList;
            _props = ds == null ? null : ListBindingHelper.GetListItemProperties(ds);
            _observed = _list as IBindingList;
            if (_observed != null) _observed.ListChanged += OnListChanged;
            ReloadRows(true);
        }

        private PropertyDescriptor Property(string fieldName)
        {
            if (_props == null || string.IsNullOrEmpty(fieldName)) return null;
            return _props.Find(fieldName, false) ?? _props.Find(fieldName, true);
        }

        private void OnListChanged(object sender, ListChangedEventArgs e)
        {
            if (IsUpdateLocked) return;     // EndUpdate re-reads the rows
            if (e.ListChangedType == ListChangedType.ItemChanged && !SortedOrFiltered())
            {
                RefreshRow(GetRowHandle(e.NewIndex));
                return;
            }
            if (e.ListChangedType == ListChangedType.PropertyDescriptorAdded || e.ListChangedType == ListChangedType.PropertyDescriptorDeleted
                || e.ListChangedType == ListChangedType.PropertyDescriptorChanged)
                _props = ListBindingHelper.GetListItemProperties(GridControl?.DataSource);
            ReloadRows(false);
        }

        private bool SortedOrFiltered()
        {
            foreach (GridColumn c in Columns)
                if (c.SortOrder != ColumnSortOrder.None || c.AutoFilterText.Length > 0) return true;
            return false;
        }

        // Re-reads the rows. bind: a new data source (focus goes to the first row, as DevExpress does on binding);
        // otherwise focus stays on the same row object when it is still shown (sorting, filtering), else on the same
        // handle moved into range; rows arriving in an empty grid focus the first row.
        private void ReloadRows(bool bind)
        {
            if (IsUpdateLocked) return;
            int prev = _focused, prevCount = _rows.Count;
            object prevRow = _focusedRow;

            var rows = new List<int>();
            if (_list != null)
                for (int i = 0; i < _list.Count; i++)
                    if (PassesFilter(_list[i])) rows.Add(i);
            List<GridColumn> sort = Columns.Where(c => c.SortOrder != ColumnSortOrder.None).OrderBy(c => c.SortIndex).ToList();
            if (sort.Count > 0)
            {
                IOrderedEnumerable<int> ordered = null;
                foreach (GridColumn c in sort)
                {
                    PropertyDescriptor pd = Property(c.FieldName);
                    Func<int, object> key = i => pd == null ? null : pd.GetValue(_list[i]);
                    bool desc = c.SortOrder == ColumnSortOrder.Descending;
                    ordered = ordered == null
                        ? (desc ? rows.OrderByDescending(key, ValueComparer.Instance) : rows.OrderBy(key, ValueComparer.Instance))
                        : (desc ? ordered.ThenByDescending(key, ValueComparer.Instance) : ordered.ThenBy(key, ValueComparer.Instance));
                }
                rows = ordered.ToList();
            }
            // the row under the open cell editor has gone: the editor goes with it (not onto the row that takes its place)
            if (IsEditing && _editHandle >= 0 && _editHandle == prev && !(prevRow != null && _list != null && _list.IndexOf(prevRow) is int e && e >= 0 && rows.Contains(e))) HideEditor();
            _rows = rows;

            int f = prev;
            if (bind) f = _rows.Count > 0 ? 0 : Invalid;
            else if (f >= 0 && prevRow != null && _list.IndexOf(prevRow) is int at && at >= 0 && _rows.IndexOf(at) >= 0) f = _rows.IndexOf(at);
            else if (f >= 0) f = Math.Min(f, _rows.Count - 1) < 0 ? Invalid : Math.Min(f, _rows.Count - 1);
            else if (f == FilterHandle) f = OptionsView.ShowAutoFilterRow ? f : Invalid;
            else if (prevCount == 0 && _rows.Count > 0) f = 0;
            if (_editHandle >= 0 && _editHandle == prev) _editHandle = f;   // the edited row keeps its editor's handle
            _focused = f;
            _focusedRow = GetRow(f);

            SyncRowCount();
            if (!_pushing) ApplyCurrentCell();   // not while the editor commits: Mono would push the value again into the row now there
            _hooked?.Invalidate();
            if (f != prev) FocusedRowChanged?.Invoke(this, new FocusedRowChangedEventArgs(prev, f));
            object row = GetRow(f);
            if (!ReferenceEquals(row, prevRow)) FocusedRowObjectChanged?.Invoke(this, new FocusedRowObjectChangedEventArgs(f, row));
        }

        private bool PassesFilter(object row)
        {
            foreach (GridColumn c in Columns)
            {
                string f = c.AutoFilterText;
                if (f.Length == 0) continue;
                PropertyDescriptor pd = Property(c.FieldName);
                string text = FormatValue(c, c.ColumnEdit, pd == null ? null : pd.GetValue(row));
                bool ok;
                switch (c.OptionsFilter.AutoFilterCondition)
                {
                    case AutoFilterCondition.Contains: ok = text.IndexOf(f, StringComparison.OrdinalIgnoreCase) >= 0; break;
                    case AutoFilterCondition.Equals: ok = string.Equals(text, f, StringComparison.OrdinalIgnoreCase); break;
                    case AutoFilterCondition.EndsWith: ok = text.EndsWith(f, StringComparison.OrdinalIgnoreCase); break;
                    default: ok = text.StartsWith(f, StringComparison.OrdinalIgnoreCase); break;   // Default, Like, BeginsWith
                }
                if (!ok) return false;
            }
            return true;
        }

        private void SetAutoFilterText(GridColumn column, string text)
        {
            text = text ?? "";
            if (column.AutoFilterText == text) return;
            column.AutoFilterText = text;
            ReloadRows(false);
        }

        private bool WriteValue(int rowHandle, GridColumn column, object value)
        {
            object row = GetRow(rowHandle);
            PropertyDescriptor pd = Property(column.FieldName);
            if (row == null || pd == null || pd.IsReadOnly) return false;
            try
            {
                Type t = Nullable.GetUnderlyingType(pd.PropertyType) ?? pd.PropertyType;
                object v = value;
                if (v == null || (v is string s && s.Length == 0 && t != typeof(string)))
                    v = pd.PropertyType.IsValueType && Nullable.GetUnderlyingType(pd.PropertyType) == null ? Activator.CreateInstance(t) : null;
                else if (!t.IsInstanceOfType(v))
                    v = Convert.ChangeType(v, t, CultureInfo.CurrentCulture);
                if (v == null && row is DataRowView) v = DBNull.Value;
                pd.SetValue(row, v);
                return true;
            }
            catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is OverflowException || ex is ArgumentException)
            {
                return false;
            }
        }

        internal static string FormatValue(GridColumn column, RepositoryItem item, object value)
        {
            if (value == null || value == DBNull.Value) return "";
            if (!column.DisplayFormat.IsEmpty) return column.DisplayFormat.Format(value);
            // Only a spin editor's display format is used; any other repository item shows the
            // value's plain string, so a check or lookup column that DevExpress draws as a check
            // box or a display member shows its raw value as text here.
            if (item is RepositoryItemSpinEdit spin && !spin.DisplayFormat.IsEmpty) return spin.DisplayFormat.Format(value);
            return Convert.ToString(value, CultureInfo.CurrentCulture);
        }

        private static bool SameValue(object a, object b)
        {
            if (a == null || b == null) return a == null && b == null;
            if (a.Equals(b)) return true;
            try { return a.Equals(Convert.ChangeType(b, a.GetType(), CultureInfo.InvariantCulture)); }
            catch { return false; }
        }

        private sealed class ValueComparer : IComparer<object>
        {
            internal static readonly ValueComparer Instance = new ValueComparer();

            public int Compare(object x, object y)
            {
                if (x == DBNull.Value) x = null;
                if (y == DBNull.Value) y = null;
                if (x == null || y == null) return x == null ? (y == null ? 0 : -1) : 1;
                if (x is string sx && y is string sy) return string.Compare(sx, sy, StringComparison.CurrentCulture);
                if (x is IComparable cx && x.GetType() == y.GetType()) return cx.CompareTo(y);
                try { return Convert.ToDouble(x, CultureInfo.InvariantCulture).CompareTo(Convert.ToDouble(y, CultureInfo.InvariantCulture)); }
                catch { return string.Compare(x.ToString(), y.ToString(), StringComparison.CurrentCulture); }
            }
        }

        // ───────────────────────── internals: focus ─────────────────────────

        private bool FilterRowShown { get { return OptionsView.ShowAutoFilterRow; } }

        private int DgvRowOf(int handle)
        {
            if (handle == FilterHandle) return FilterRowShown ? 0 : -1;
            return IsValidRowHandle(handle) ? handle + (FilterRowShown ? 1 : 0) : -1;
        }

        private int HandleOf(int dgvRow)
        {
            if (dgvRow < 0) return Invalid;
            if (FilterRowShown)
            {
                if (dgvRow == 0) return FilterHandle;
                dgvRow--;
            }
            return dgvRow < _rows.Count ? dgvRow : Invalid;
        }

        private void SetFocused(int handle, bool fromSurface)
        {
            if (handle == _focused)
            {
                if (!fromSurface) ApplyCurrentCell();
                return;
            }
            int prev = _focused;
            object prevRow = _focusedRow;
            _focused = handle;
            _focusedRow = GetRow(handle);
            if (!fromSurface) ApplyCurrentCell();
            _hooked?.Invalidate();
            FocusedRowChanged?.Invoke(this, new FocusedRowChangedEventArgs(prev, handle));
            object row = GetRow(handle);
            if (!ReferenceEquals(row, prevRow)) FocusedRowObjectChanged?.Invoke(this, new FocusedRowObjectChangedEventArgs(handle, row));
        }

        // Puts the DataGridView's current cell on the focused row (none when nothing is focused).
        private void ApplyCurrentCell()
        {
            DataGridView g = _hooked;
            if (g == null || g.ColumnCount == 0) return;
            int r = DgvRowOf(_focused);
            _syncing = true;
            try
            {
                if (r < 0 || r >= g.RowCount)
                {
                    if (g.CurrentCell != null) g.CurrentCell = null;
                    g.ClearSelection();
                }
                else if (g.CurrentCell == null || g.CurrentCell.RowIndex != r)
                {
                    int c = g.CurrentCell != null ? g.CurrentCell.ColumnIndex : 0;
                    g.CurrentCell = g.Rows[r].Cells[c];
                }
            }
            catch (InvalidOperationException) { }
            finally { _syncing = false; }
        }

        // ───────────────────────── internals: the DataGridView ─────────────────────────

        private void HookSurface(DataGridView g)
        {
            if (_hooked == g) return;
            _hooked = g;
            g.VirtualMode = true;
            g.AutoGenerateColumns = false;
            g.AllowUserToAddRows = false;
            g.AllowUserToDeleteRows = false;
            g.AllowUserToResizeRows = false;
            g.AllowUserToOrderColumns = false;
            g.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            g.MultiSelect = false;
            g.EditMode = DataGridViewEditMode.EditOnKeystrokeOrF2;
            g.BorderStyle = System.Windows.Forms.BorderStyle.None;
            g.EnableHeadersVisualStyles = false;
            g.CellBorderStyle = DataGridViewCellBorderStyle.Single;
            g.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            g.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            g.RowHeadersWidth = 24;

            g.CellValueNeeded += Surface_CellValueNeeded;
            g.CellValuePushed += Surface_CellValuePushed;
            g.CellFormatting += Surface_CellFormatting;
            g.CellPainting += Surface_CellPainting;
            g.CurrentCellChanged += Surface_CurrentCellChanged;
            g.CellBeginEdit += Surface_CellBeginEdit;
            g.CellEndEdit += Surface_CellEndEdit;
            g.EditingControlShowing += Surface_EditingControlShowing;
            g.CellMouseClick += Surface_CellMouseClick;
            g.ColumnHeaderMouseClick += Surface_ColumnHeaderMouseClick;
            g.DataError += (s, e) => { e.ThrowException = false; e.Cancel = true; };
            g.FontChanged += (s, e) => ApplyOptions();
            if (g is GridSurface surface) surface.Rebound += (s, e) => { SyncRowCount(); ApplyCurrentCell(); };
            g.MouseDown += (s, e) =>
            {
                var hit = g.HitTest(e.X, e.Y);
                _mouseDownOnFocused = hit.Type == DataGridViewHitTestType.Cell && HandleOf(hit.RowIndex) == _focused;
                RaiseMouseDown(ToGrid(g, e));
            };
            g.MouseUp += (s, e) => RaiseMouseUp(ToGrid(g, e));
            g.MouseMove += (s, e) => RaiseMouseMove(ToGrid(g, e));
            g.Click += (s, e) => RaiseClick(e);
            g.DoubleClick += (s, e) => RaiseDoubleClick(e);
            g.KeyDown += (s, e) => RaiseKeyDown(e);
            g.KeyUp += (s, e) => RaiseKeyUp(e);
            g.KeyPress += (s, e) => RaiseKeyPress(e);
            ApplyOptions();
            RebuildColumns();
        }

        private static MouseEventArgs ToGrid(DataGridView g, MouseEventArgs e)
        {
            return new MouseEventArgs(e.Button, e.Clicks, e.X + g.Left, e.Y + g.Top, e.Delta);
        }

        private void OnOptionsChanged()
        {
            if (_hooked == null || IsInitializing) return;
            bool rowsStale = _hooked.RowCount != (_hooked.ColumnCount == 0 ? 0 : _rows.Count + (FilterRowShown ? 1 : 0));
            ApplyOptions();
            if (rowsStale) { SyncRowCount(); ApplyCurrentCell(); }   // the auto-filter row was shown or hidden
            _hooked.Invalidate();
        }

        private void ApplyOptions()
        {
            DataGridView g = _hooked;
            if (g == null) return;
            g.ColumnHeadersVisible = OptionsView.ShowColumnHeaders;
            g.RowHeadersVisible = OptionsView.ShowIndicator;
            Color back = Appearance.Empty.Options.UseBackColor ? Appearance.Empty.BackColor
                       : Appearance.Row.Options.UseBackColor ? Appearance.Row.BackColor : DefaultBack;
            g.BackgroundColor = back;
            g.GridColor = GridLines;
            g.DefaultCellStyle.BackColor = back;
            g.DefaultCellStyle.ForeColor = Appearance.Row.Options.UseForeColor ? Appearance.Row.ForeColor : DefaultFore;
            g.DefaultCellStyle.SelectionBackColor = back;
            g.DefaultCellStyle.SelectionForeColor = g.DefaultCellStyle.ForeColor;
            AppearanceObject h = Appearance.HeaderPanel;
            g.ColumnHeadersDefaultCellStyle.BackColor = h.Options.UseBackColor ? h.BackColor : HeaderBack;
            g.ColumnHeadersDefaultCellStyle.ForeColor = h.Options.UseForeColor ? h.ForeColor : DefaultFore;
            g.ColumnHeadersDefaultCellStyle.SelectionBackColor = g.ColumnHeadersDefaultCellStyle.BackColor;
            g.ColumnHeadersDefaultCellStyle.Font = h.Options.UseFont && h.Font != null ? h.Font : null;
            g.RowHeadersDefaultCellStyle.BackColor = HeaderBack;
            g.RowHeadersDefaultCellStyle.SelectionBackColor = HeaderBack;
            int lineHeight = TextRenderer.MeasureText("가Ag", g.Font).Height;
            g.RowTemplate.Height = Math.Max(20, lineHeight + 6);
            g.ColumnHeadersHeight = Math.Max(22, lineHeight + 8);
        }

        private void RebuildColumns()
        {
            DataGridView g = _hooked;
            if (g == null || IsInitializing) return;
            _syncing = true;
            try
            {
                if (g.IsCurrentCellInEditMode) g.CancelEdit();
                g.CurrentCell = null;
                g.RowCount = 0;
                g.Columns.Clear();
                int n = 0;
                foreach (GridColumn c in Columns.Where(c => c.Visible).OrderBy(c => c.VisibleIndex).ThenBy(c => c.AbsoluteIndex))
                {
                    bool fill = OptionsView.ColumnAutoWidth ? !c.OptionsColumn.FixedWidth : c == _autoFillColumn;
                    int min = Math.Max(2, c.MinWidth);
                    int width = Math.Max(min, c.MaxWidth > 0 ? Math.Min(c.Width, c.MaxWidth) : c.Width);
                    // Every column is a plain text box column, whatever its ColumnEdit, so the
                    // cell editor is always a text box; in DevExpress, the column's repository
                    // item supplies the in-place editor (check box, spin editor, lookup and so
                    // on).
                    var dc = new DataGridViewTextBoxColumn
                    {
                        Name = string.IsNullOrEmpty(c.Name) ? c.FieldName + "_" + n : c.Name,
                        HeaderText = c.GetCaption(),
                        Tag = c,
                        SortMode = DataGridViewColumnSortMode.Programmatic,
                        MinimumWidth = min,
                        Width = width,
                        AutoSizeMode = fill ? DataGridViewAutoSizeColumnMode.Fill : DataGridViewAutoSizeColumnMode.None,
                        Resizable = c.OptionsColumn.AllowSize && !c.OptionsColumn.FixedWidth ? DataGridViewTriState.True : DataGridViewTriState.False,
                    };
                    if (fill) dc.FillWeight = Math.Max(1, Math.Min(c.Width, 10000));
                    if (c.AppearanceHeader.Options.UseTextOptions)
                        dc.HeaderCell.Style.Alignment = Align(c.AppearanceHeader.TextOptions.HAlignment, c.AppearanceHeader.TextOptions.VAlignment, false);
                    dc.HeaderCell.SortGlyphDirection = c.SortOrder == ColumnSortOrder.Ascending ? SortOrder.Ascending
                                                     : c.SortOrder == ColumnSortOrder.Descending ? SortOrder.Descending : SortOrder.None;
                    g.Columns.Add(dc);
                    n++;
                }
            }
            finally { _syncing = false; }
            SyncRowCount();
            ApplyCurrentCell();
        }

        private void SyncRowCount()
        {
            DataGridView g = _hooked;
            if (g == null) return;
            int n = g.ColumnCount == 0 ? 0 : _rows.Count + (FilterRowShown ? 1 : 0);
            _syncing = true;
            try
            {
                if (g.RowCount != n) g.RowCount = n;
                if (n > 0 && g.Rows[0].Frozen != FilterRowShown) g.Rows[0].Frozen = FilterRowShown;   // the filter row stays on top
            }
            catch (InvalidOperationException) { }
            finally { _syncing = false; }
        }

        internal void OnColumnChanged(GridColumn column) { OnColumnsChanged(); }

        internal void OnColumnsChanged()
        {
            if (IsInitializing) return;
            RebuildColumns();
        }

        internal void OnSortChanged()
        {
            if (_hooked != null && !IsInitializing)
                foreach (DataGridViewColumn dc in _hooked.Columns)
                {
                    var c = (GridColumn)dc.Tag;
                    dc.HeaderCell.SortGlyphDirection = c.SortOrder == ColumnSortOrder.Ascending ? SortOrder.Ascending
                                                     : c.SortOrder == ColumnSortOrder.Descending ? SortOrder.Descending : SortOrder.None;
                }
            ReloadRows(false);
        }

        private static DataGridViewContentAlignment Align(HorzAlignment h, VertAlignment v, bool numeric)
        {
            if (h == HorzAlignment.Default) h = numeric ? HorzAlignment.Far : HorzAlignment.Near;
            int col = h == HorzAlignment.Center ? 1 : h == HorzAlignment.Far ? 2 : 0;
            int row = v == VertAlignment.Top ? 0 : v == VertAlignment.Bottom ? 2 : 1;
            var table = new[,]
            {
                { DataGridViewContentAlignment.TopLeft, DataGridViewContentAlignment.TopCenter, DataGridViewContentAlignment.TopRight },
                { DataGridViewContentAlignment.MiddleLeft, DataGridViewContentAlignment.MiddleCenter, DataGridViewContentAlignment.MiddleRight },
                { DataGridViewContentAlignment.BottomLeft, DataGridViewContentAlignment.BottomCenter, DataGridViewContentAlignment.BottomRight },
            };
            return table[row, col];
        }

        private void Surface_CellValueNeeded(object sender, DataGridViewCellValueEventArgs e)
        {
            if (!(_hooked.Columns[e.ColumnIndex].Tag is GridColumn c)) return;
            int h = HandleOf(e.RowIndex);
            e.Value = h == FilterHandle ? c.AutoFilterText : GetRowCellValue(h, c);
        }

        private void Surface_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            if (e.RowIndex < 0 || !(_hooked.Columns[e.ColumnIndex].Tag is GridColumn c)) return;
            int h = HandleOf(e.RowIndex);
            object value = h == FilterHandle ? c.AutoFilterText : GetRowCellValue(h, c);
            var edit = new CustomRowCellEditEventArgs(h, c, value, c.ColumnEdit);
            // In this stub, the item a CustomRowCellEdit handler picks only changes this cell's
            // display format and appearance, never the editor that opens.
            CustomRowCellEdit?.Invoke(this, edit);
            RepositoryItem item = edit.RepositoryItem;

            var a = new AppearanceObject();
            Copy(a, Appearance.Row);
            if (!a.Options.UseBackColor) a.BackColor = _hooked.DefaultCellStyle.BackColor;
            if (!a.Options.UseForeColor) a.ForeColor = _hooked.DefaultCellStyle.ForeColor;
            if (a.Font == null) a.Font = e.CellStyle.Font ?? _hooked.Font;   // as in DevExpress, the cell appearance always has a font
            if (h == FilterHandle)
            {
                a.BackColor = FilterRowBack;
                e.Value = c.AutoFilterText;
            }
            else
            {
                if (h == _focused && OptionsSelection.EnableAppearanceFocusedRow)
                {
                    a.BackColor = FocusBack;
                    Copy(a, Appearance.FocusedRow);
                }
                Copy(a, c.AppearanceCell);
                RowCellStyle?.Invoke(this, new RowCellStyleEventArgs(h, c, value, a));
                e.Value = FormatValue(c, item, value);
            }
            if (item != null) Copy(a, item.Appearance);
            e.FormattingApplied = true;
            e.CellStyle.BackColor = e.CellStyle.SelectionBackColor = a.BackColor;
            e.CellStyle.ForeColor = e.CellStyle.SelectionForeColor = a.ForeColor;
            if (a.Options.UseFont && a.Font != null) e.CellStyle.Font = a.Font;
            bool numeric = value != null && value.GetType().IsPrimitive || value is decimal;
            HorzAlignment ha = c.AppearanceCell.Options.UseTextOptions ? c.AppearanceCell.TextOptions.HAlignment : HorzAlignment.Default;
            VertAlignment va = c.AppearanceCell.Options.UseTextOptions ? c.AppearanceCell.TextOptions.VAlignment : VertAlignment.Default;
            e.CellStyle.Alignment = Align(ha, va, numeric && h != FilterHandle);
        }

        // Mono's column header ignores the header text alignment: headers are painted here (background, caption, sort glyph).
        private void Surface_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            if (e.RowIndex != -1 || e.ColumnIndex < 0 || !(_hooked.Columns[e.ColumnIndex].Tag is GridColumn c)) return;
            e.Paint(e.ClipBounds, DataGridViewPaintParts.Background | DataGridViewPaintParts.Border);
            bool sorted = c.SortOrder != ColumnSortOrder.None;
            Rectangle r = Rectangle.Inflate(e.CellBounds, -3, 0);
            if (sorted) r.Width -= 12;
            HorzAlignment h = c.AppearanceHeader.Options.UseTextOptions ? c.AppearanceHeader.TextOptions.HAlignment : HorzAlignment.Near;
            VertAlignment v = c.AppearanceHeader.Options.UseTextOptions ? c.AppearanceHeader.TextOptions.VAlignment : VertAlignment.Center;
            TextFormatFlags flags = TextFormatFlags.SingleLine | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix
                | (h == HorzAlignment.Center ? TextFormatFlags.HorizontalCenter : h == HorzAlignment.Far ? TextFormatFlags.Right : TextFormatFlags.Left)
                | (v == VertAlignment.Top ? TextFormatFlags.Top : v == VertAlignment.Bottom ? TextFormatFlags.Bottom : TextFormatFlags.VerticalCenter);
            TextRenderer.DrawText(e.Graphics, c.GetCaption(), e.CellStyle.Font ?? _hooked.Font, r, e.CellStyle.ForeColor, flags);
            if (sorted)
            {
                int x = e.CellBounds.Right - 13, y = e.CellBounds.Top + e.CellBounds.Height / 2;
                Point[] tri = c.SortOrder == ColumnSortOrder.Ascending
                    ? new[] { new Point(x, y + 2), new Point(x + 8, y + 2), new Point(x + 4, y - 3) }
                    : new[] { new Point(x, y - 2), new Point(x + 8, y - 2), new Point(x + 4, y + 3) };
                using (var b = new SolidBrush(e.CellStyle.ForeColor)) e.Graphics.FillPolygon(b, tri);
            }
            e.Handled = true;
        }

        private static void Copy(AppearanceObject to, AppearanceObject from)
        {
            if (from.Options.UseBackColor && !from.BackColor.IsEmpty && from.BackColor.A > 0) to.BackColor = from.BackColor;
            if (from.Options.UseForeColor && !from.ForeColor.IsEmpty) to.ForeColor = from.ForeColor;
            if (from.Options.UseFont && from.Font != null) to.Font = from.Font;
        }

        private void Surface_CurrentCellChanged(object sender, EventArgs e)
        {
            if (_syncing || (_hooked as GridSurface)?.Rebinding == true) return;
            SetFocused(HandleOf(_hooked.CurrentCell?.RowIndex ?? -1), true);
        }

        private void Surface_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
            int h = HandleOf(e.RowIndex);
            var c = _hooked.Columns[e.ColumnIndex].Tag as GridColumn;
            bool allowed = c != null && (h == FilterHandle
                ? c.OptionsFilter.AllowAutoFilter && c.OptionsFilter.AllowFilter
                : OptionsBehavior.Editable && !OptionsBehavior.ReadOnly && c.OptionsColumn.AllowEdit && !c.OptionsColumn.ReadOnly
                  && EditingMode != GridEditingMode.EditForm && EditingMode != GridEditingMode.EditFormInplace);   // edit-form views edit in their form only
            if (allowed)
            {
                var showing = new CancelEventArgs();
                ShowingEditor?.Invoke(this, showing);
                allowed = !showing.Cancel;
            }
            if (!allowed) { e.Cancel = true; return; }
            _editHandle = h;
            _editColumn = c;
            _pushed = false;
        }

        private void Surface_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            _editControl = e.Control;
            e.Control.TextChanged += Editor_TextChanged;
            ShownEditor?.Invoke(this, EventArgs.Empty);
        }

        // Typing: in the auto-filter row the filter follows the text at once; in a data row CellValueChanging reports it.
        private void Editor_TextChanged(object sender, EventArgs e)
        {
            if (_editColumn == null || !IsEditing) return;
            string text = ((Control)sender).Text;
            if (_editHandle == FilterHandle) SetAutoFilterText(_editColumn, text);
            else CellValueChanging?.Invoke(this, new CellValueChangedEventArgs(_editHandle, _editColumn, text));
        }

        private void Surface_CellValuePushed(object sender, DataGridViewCellValueEventArgs e)
        {
            if (!(_hooked.Columns[e.ColumnIndex].Tag is GridColumn c)) return;
            int h = HandleOf(e.RowIndex);
            if (h == FilterHandle) SetAutoFilterText(c, Convert.ToString(e.Value, CultureInfo.CurrentCulture));
            else try { _pushing = true; _pushed = WriteValue(h, c, e.Value) || _pushed; } finally { _pushing = false; }
        }

        // CellValueChanged comes once the editor has closed and the row holds the new value.
        private void Surface_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            if (_editControl != null) _editControl.TextChanged -= Editor_TextChanged;
            _editControl = null;
            int h = _editHandle;
            GridColumn c = _editColumn;
            bool pushed = _pushed;
            _editHandle = Invalid;
            _editColumn = null;
            _pushed = false;
            ApplyCurrentCell();   // the edited row may have moved to its sorted place
            HiddenEditor?.Invoke(this, EventArgs.Empty);
            if (pushed && c != null && IsValidRowHandle(h))
                CellValueChanged?.Invoke(this, new CellValueChangedEventArgs(h, c, GetRowCellValue(h, c)));
        }

        // A click on the auto-filter row opens its editor; a click on a cell of the row that was already focused
        // opens the cell editor (when editing is allowed); otherwise the click is a RowCellClick.
        private void Surface_CellMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (e.RowIndex < 0 || e.ColumnIndex < 0) return;
            int h = HandleOf(e.RowIndex);
            var c = _hooked.Columns[e.ColumnIndex].Tag as GridColumn;
            if (e.Button == MouseButtons.Left && !IsEditing && (h == FilterHandle || _mouseDownOnFocused || OptionsBehavior.EditorShowMode == EditorShowMode.Click))
            {
                if (_hooked.BeginEdit(true)) return;
            }
            Rectangle cell = _hooked.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, false);
            var me = new MouseEventArgs(e.Button, e.Clicks, cell.X + e.X + _hooked.Left, cell.Y + e.Y + _hooked.Top, e.Delta);
            RowCellClick?.Invoke(this, new RowCellClickEventArgs(me, h, c, h == FilterHandle ? null : GetRowCellValue(h, c)));
        }

        // Left click: sort by the column (again: the other way round). Right click: the column menu.
        private void Surface_ColumnHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (e.ColumnIndex < 0 || !(_hooked.Columns[e.ColumnIndex].Tag is GridColumn c)) return;
            if (e.Button == MouseButtons.Left && c.OptionsColumn.AllowSort != DefaultBoolean.False)
            {
                ColumnSortOrder next = c.SortOrder == ColumnSortOrder.Ascending ? ColumnSortOrder.Descending : ColumnSortOrder.Ascending;
                // Without Ctrl, a click drops every other column's sorting; with Ctrl, the column
                // is added as the next sort key. DevExpress uses Shift+click to add a sort column
                // and Ctrl+click to clear a column's sorting.
                if ((Control.ModifierKeys & Keys.Control) == 0)
                    foreach (GridColumn other in Columns)
                        if (other != c) { other.SortIndex = -1; other.SetSortOrderSilently(ColumnSortOrder.None); }
                c.SetSortOrderSilently(next);
                if (c.SortIndex < 0) c.SortIndex = Columns.Count(x => x.SortOrder != ColumnSortOrder.None) - 1;
                OnSortChanged();
            }
            else if (e.Button == MouseButtons.Right)
            {
                Rectangle header = _hooked.GetCellDisplayRectangle(e.ColumnIndex, -1, false);
                var pt = new Point(header.X + e.X + _hooked.Left, header.Y + e.Y + _hooked.Top);
                ShowColumnMenu(c, pt);
            }
        }

        private void ShowColumnMenu(GridColumn column, Point pt)
        {
            var menu = new GridViewColumnMenu(this, column);
            var args = new PopupMenuShowingEventArgs(GridMenuType.Column, menu) { HitInfo = CalcHitInfo(pt), Point = pt };
            PopupMenuShowing?.Invoke(this, args);
            if (args.Allow && args.Menu != null && args.Menu.Items.Count > 0) DXMenuPresenter.Show(args.Menu, GridControl, pt);
        }

        internal void SortBy(GridColumn column, ColumnSortOrder order)
        {
            foreach (GridColumn other in Columns)
                if (other != column) { other.SortIndex = -1; other.SetSortOrderSilently(ColumnSortOrder.None); }
            column.SortIndex = order == ColumnSortOrder.None ? -1 : 0;
            column.SetSortOrderSilently(order);
            OnSortChanged();
        }

        // Widens (or narrows) the column to its caption and the texts it shows.
        internal void BestFit(GridColumn column)
        {
            DataGridView g = _hooked;
            if (g == null) return;
            int w = TextRenderer.MeasureText(column.GetCaption(), g.ColumnHeadersDefaultCellStyle.Font ?? g.Font).Width + 24;
            for (int h = 0; h < _rows.Count; h++)
                w = Math.Max(w, TextRenderer.MeasureText(GetRowCellDisplayText(h, column), g.Font).Width + 10);
            column.Width = Math.Max(column.MinWidth, column.MaxWidth > 0 ? Math.Min(w, column.MaxWidth) : w);
        }
    }
}
