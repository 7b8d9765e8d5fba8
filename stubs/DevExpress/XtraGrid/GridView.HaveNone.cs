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
    public partial class GridColumnSortInfoCollection
    {
        public void ClearAndAddRange(GridColumnSortInfo[] infos)
        {
            foreach (GridColumnSortInfo i in this) if (i.Column != null) i.Column.SortOrder = ColumnSortOrder.None;
            Clear();
            AddRange(infos);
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
    public partial class GridOptionsPrint
    {
        public bool AutoWidth { get; set; } = true;
    }

    public partial class GridOptionsView
    {
        public ShowButtonModeEnum ShowButtonMode { get; set; }
    }

    public partial class GridView
    {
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
