// Stand-in for DevExpress (DevExpress.XtraGrid.Columns.GridColumn and its options): the real DevExpress WinForms suite can't be had here.
// A column names the field it shows (FieldName) and how; the GridView turns its visible columns into the columns of
// its DataGridView and rebuilds them whenever a column changes.
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.ComponentModel;
using System.Text;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Views.Grid;

namespace DevExpress.XtraGrid.Columns
{
    public enum AutoFilterCondition { Default, Like, Equals, Contains, BeginsWith, EndsWith }

    public partial class OptionsColumn
    {
        internal event Action Changed;
        private bool _allowEdit = true, _readOnly, _fixedWidth, _allowSize = true, _allowFocus = true;
        private DefaultBoolean _allowSort = DefaultBoolean.Default;

        public bool AllowEdit { get { return _allowEdit; } set { _allowEdit = value; Changed?.Invoke(); } }
        public bool ReadOnly { get { return _readOnly; } set { _readOnly = value; Changed?.Invoke(); } }
        public bool FixedWidth { get { return _fixedWidth; } set { _fixedWidth = value; Changed?.Invoke(); } }
        public bool AllowSize { get { return _allowSize; } set { _allowSize = value; Changed?.Invoke(); } }
        public bool AllowFocus { get { return _allowFocus; } set { _allowFocus = value; Changed?.Invoke(); } }
        public DefaultBoolean AllowSort { get { return _allowSort; } set { _allowSort = value; Changed?.Invoke(); } }
    }

    public partial class OptionsColumnFilter
    {
        public bool AllowAutoFilter { get; set; } = true;
        public bool AllowFilter { get; set; } = true;
        public AutoFilterCondition AutoFilterCondition { get; set; }
    }

    public partial class GridColumn : Component
    {
        private string _fieldName = "", _caption = "";
        private int _visibleIndex = -1, _width = 75, _minWidth = 20, _maxWidth;
        private ColumnSortOrder _sortOrder;
        private RepositoryItem _columnEdit;

        public GridColumn()
        {
            OptionsColumn.Changed += OnChanged;
            AppearanceCell.Changed += (s, e) => OnChanged();
            AppearanceHeader.Changed += (s, e) => OnChanged();
        }

        internal GridView View { get; set; }

        public string Name { get; set; }
        public string FieldName { get { return _fieldName; } set { _fieldName = value ?? ""; OnChanged(); } }
        public string Caption { get { return _caption; } set { _caption = value ?? ""; OnChanged(); } }
        /// <summary>
        /// Width is stored as given, even below MinWidth, unlike DevExpress, which keeps a column's
        /// width no smaller than MinWidth.
        /// </summary>
        public int Width { get { return _width; } set { _width = value; OnChanged(); } }
        public int MinWidth { get { return _minWidth; } set { _minWidth = value; OnChanged(); } }
        public int MaxWidth { get { return _maxWidth; } set { _maxWidth = value; OnChanged(); } }
        public RepositoryItem ColumnEdit { get { return _columnEdit; } set { _columnEdit = value; OnChanged(); } }
        public object Tag { get; set; }

        public OptionsColumn OptionsColumn { get; } = new OptionsColumn();
        public OptionsColumnFilter OptionsFilter { get; } = new OptionsColumnFilter();
        public AppearanceObject AppearanceCell { get; } = new AppearanceObject();
        public AppearanceObject AppearanceHeader { get; } = new AppearanceObject();
        public FormatInfo DisplayFormat { get; } = new FormatInfo();

        // Visible and VisibleIndex are one setting, as in DevExpress: a hidden column has VisibleIndex -1,
        // showing a column puts it after the visible ones.
        public bool Visible
        {
            get { return _visibleIndex >= 0; }
            set
            {
                if (value == Visible) return;
                _visibleIndex = value ? (View?.NextVisibleIndex() ?? 0) : -1;
                OnChanged();
            }
        }

        public int VisibleIndex { get { return _visibleIndex; } set { _visibleIndex = value < 0 ? -1 : value; OnChanged(); } }

        public ColumnSortOrder SortOrder
        {
            get { return _sortOrder; }
            set
            {
                if (value == ColumnSortOrder.None) SortIndex = -1;
                else if (SortIndex < 0) SortIndex = View == null ? 0 : View.Columns.Count(c => c != this && c.SortOrder != ColumnSortOrder.None);
                _sortOrder = value;
                View?.OnSortChanged();
            }
        }

        /// <summary>
        /// Setting SortIndex alone changes neither SortOrder nor the view's sorting in this stub.
        /// In DevExpress, -1 clears the column's sort and a non-negative index sorts an unsorted
        /// column ascending.
        /// </summary>
        public int SortIndex { get; set; } = -1;

        internal void SetSortOrderSilently(ColumnSortOrder order) { _sortOrder = order; }

        public int AbsoluteIndex { get { return View == null ? -1 : View.Columns.IndexOf(this); } }

        // The text of the auto-filter row cell of this column ("" = no filter).
        internal string AutoFilterText { get; set; } = "";

        // DevExpress makes a caption out of the field name when none is given ("themaName" → "Thema Name").
        public string GetCaption()
        {
            if (!string.IsNullOrEmpty(_caption)) return _caption;
            var sb = new StringBuilder();
            for (int i = 0; i < _fieldName.Length; i++)
            {
                char c = _fieldName[i];
                if (i == 0) c = char.ToUpperInvariant(c);
                else if (char.IsUpper(c) && !char.IsUpper(_fieldName[i - 1])) sb.Append(' ');
                sb.Append(c);
            }
            return sb.ToString();
        }

        public override string ToString() { return GetCaption(); }

        private void OnChanged() { View?.OnColumnChanged(this); }
    }

    public partial class GridColumnCollection : Collection<GridColumn>
    {
        private readonly GridView _view;

        internal GridColumnCollection(GridView view) { _view = view; }

        // By field name, then by column name; null when there is none.
        public GridColumn this[string fieldName]
        {
            get
            {
                foreach (GridColumn c in this) if (c.FieldName == fieldName) return c;
                foreach (GridColumn c in this) if (c.Name == fieldName) return c;
                return null;
            }
        }

        public GridColumn ColumnByFieldName(string fieldName)
        {
            foreach (GridColumn c in this) if (c.FieldName == fieldName) return c;
            return null;
        }

        public void AddRange(GridColumn[] columns)
        {
            foreach (GridColumn c in columns) Add(c);
        }

        public GridColumn AddField(string fieldName)
        {
            var c = new GridColumn { FieldName = fieldName };
            Add(c);
            return c;
        }

        protected override void InsertItem(int index, GridColumn item) { base.InsertItem(index, item); item.View = _view; _view.OnColumnsChanged(); }
        protected override void SetItem(int index, GridColumn item) { this[index].View = null; base.SetItem(index, item); item.View = _view; _view.OnColumnsChanged(); }
        protected override void RemoveItem(int index) { this[index].View = null; base.RemoveItem(index); _view.OnColumnsChanged(); }
        protected override void ClearItems() { foreach (GridColumn c in this) c.View = null; base.ClearItems(); _view.OnColumnsChanged(); }
    }
}
