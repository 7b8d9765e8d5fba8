// Stand-in for DevExpress (DevExpress.XtraGrid: sort info, list-source cell values and the layout settings the holdings
// window sets): the real DevExpress WinForms suite can't be had here.
// SortInfo sorts through the columns' SortOrder/SortIndex; RowHeight sets the DataGridView's row height; the rest is kept.
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;

namespace DevExpress.XtraGrid.Views.Base
{
    public enum ShowButtonModeEnum { Default, ShowAlways, ShowForFocusedRow, ShowForFocusedCell, ShowOnlyInEditor }

    public partial class BaseView
    {
        public int RowCount { get { return this is Grid.GridView g ? g.DataRowCount : 0; } }
    }
}

namespace DevExpress.XtraGrid.Columns
{
    public partial class GridColumnSortInfo
    {
        public GridColumnSortInfo(GridColumn column, ColumnSortOrder sortOrder) { Column = column; SortOrder = sortOrder; }
        public GridColumn Column { get; }
        public ColumnSortOrder SortOrder { get; }
    }

    public partial class GridColumnSortInfoCollection
    {
        private readonly Views.Grid.GridView _view;
        internal GridColumnSortInfoCollection(Views.Grid.GridView view) { _view = view; }

        public void ClearAndAddRange(GridColumnSortInfo[] infos)
        {
            foreach (GridColumn c in _view.Columns) { c.SortIndex = -1; c.SetSortOrderSilently(ColumnSortOrder.None); }
            for (int i = 0; i < infos.Length; i++)
            {
                if (infos[i].Column == null) continue;
                infos[i].Column.SortIndex = i;
                infos[i].Column.SetSortOrderSilently(infos[i].SortOrder);
            }
            _view.OnSortChanged();
        }
    }
}

namespace DevExpress.XtraGrid
{
    public partial class ControlNavigator
    {
        public Padding Margin { get; set; }
    }

    public partial class GridControl
    {
        public ControlNavigator EmbeddedNavigator { get; } = new ControlNavigator();
    }
}

namespace DevExpress.XtraGrid.Views.Grid
{
    public partial class GridOptionsCustomization
    {
        public bool AllowFilter { get; set; } = true;
        public bool AllowSort { get; set; } = true;
    }

    public partial class GridOptionsPrint
    {
        public bool AutoWidth { get; set; } = true;
    }

    public partial class GridOptionsView
    {
        public bool RowAutoHeight { get; set; }
        public ShowButtonModeEnum ShowButtonMode { get; set; }
    }

    public partial class GridView
    {
        private Columns.GridColumnSortInfoCollection _sortInfo;

        public Columns.GridColumnSortInfoCollection SortInfo { get { return _sortInfo ?? (_sortInfo = new Columns.GridColumnSortInfoCollection(this)); } }
        public GridOptionsCustomization OptionsCustomization { get; } = new GridOptionsCustomization();
        public GridOptionsPrint OptionsPrint { get; } = new GridOptionsPrint();

        public int RowHeight
        {
            get { return _hooked?.RowTemplate.Height ?? 0; }
            set { if (_hooked != null && value > 0) { _hooked.RowTemplate.Height = value; foreach (DataGridViewRow r in _hooked.Rows) r.Height = value; } }
        }

        // A field of the row at this index of the bound list (shown or not).
        public object GetListSourceRowCellValue(int listSourceRowIndex, string fieldName)
        {
            if (_list == null || listSourceRowIndex < 0 || listSourceRowIndex >= _list.Count) return null;
            PropertyDescriptor pd = Property(fieldName);
            object v = pd?.GetValue(_list[listSourceRowIndex]);
            return v == System.DBNull.Value ? null : v;
        }
    }
}
