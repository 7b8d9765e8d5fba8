// Stand-in for DevExpress (DevExpress.XtraGrid.Views.Grid.GridView: PopulateColumns, CalcRowHeight, ColumnPanelRowHeight, filter options): the real DevExpress WinForms suite can't be had here.
// PopulateColumns adds one visible column per field of the data source. CalcRowHeight gives the height of each
// DataGridView row (asked for in virtual mode), ColumnPanelRowHeight the header height.
// AllowAutoFilterConditionChange is kept: the stand-in has no condition menu.
using System;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.Utils;

namespace DevExpress.XtraGrid.Views.Grid
{
    public partial class RowHeightEventArgs : EventArgs
    {
        public RowHeightEventArgs(int rowHandle, int rowHeight) { RowHandle = rowHandle; RowHeight = rowHeight; }
        public int RowHandle { get; }
        public int RowHeight { get; set; }
    }

    public delegate void RowHeightEventHandler(object sender, RowHeightEventArgs e);

    public partial class GridOptionsFilter
    {
        public DefaultBoolean AllowAutoFilterConditionChange { get; set; }
    }

    public partial class GridView
    {
        private int _columnPanelRowHeight = -1;
        private RowHeightEventHandler _calcRowHeight;
        private DataGridView _rowHeightHooked;

        public int ColumnPanelRowHeight
        {
            get { return _columnPanelRowHeight; }
            set { _columnPanelRowHeight = value; if (_hooked != null && value > 0) _hooked.ColumnHeadersHeight = value; }
        }

        public event RowHeightEventHandler CalcRowHeight
        {
            add { _calcRowHeight += value; HookRowHeights(); }
            remove { _calcRowHeight -= value; }
        }

        public void PopulateColumns() { PopulateColumns(GridControl?.DataSource); }

        public void PopulateColumns(object dataSource)
        {
            Columns.Clear();
            if (dataSource == null) return;
            foreach (PropertyDescriptor pd in ListBindingHelper.GetListItemProperties(dataSource))
            {
                var c = Columns.AddField(pd.Name);
                c.Caption = pd.DisplayName;
                c.Visible = true;
            }
        }

        private void HookRowHeights()
        {
            DataGridView g = _hooked;
            if (g == null || g == _rowHeightHooked) return;
            _rowHeightHooked = g;
            g.RowHeightInfoNeeded += (s, e) =>
            {
                var args = new RowHeightEventArgs(HandleOf(e.RowIndex), e.Height);
                _calcRowHeight?.Invoke(this, args);
                if (args.RowHeight > 0) e.Height = args.RowHeight;
            };
        }
    }
}
