// Stand-in for DevExpress (DevExpress.XtraGrid.Menu.ViewMenu, GridViewColumnMenu): the real DevExpress WinForms suite can't be had here.
// A view menu is a DXPopupMenu shown over the view's GridControl (as a ContextMenuStrip). The column menu is the one a
// right click on a column header brings up; it carries the DevExpress captions so that code filtering them by caption works.
using System.Drawing;
using DevExpress.Data;
using DevExpress.Utils.Menu;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;

namespace DevExpress.XtraGrid.Menu
{
    public partial class ViewMenu : DXPopupMenu
    {
        public ViewMenu(GridView view) { View = view; }

        public GridView View { get; }

        // pt: client coordinates of the view's GridControl.
        public void Show(Point pt)
        {
            if (View?.GridControl != null) DXMenuPresenter.Show(this, View.GridControl, pt);
        }
    }

    public partial class GridViewColumnMenu : ViewMenu
    {
        public GridViewColumnMenu(GridView view, GridColumn column) : base(view)
        {
            Column = column;
            bool sortable = column.OptionsColumn.AllowSort != Utils.DefaultBoolean.False;
            if (sortable)
            {
                Items.Add(new DXMenuItem("Sort Ascending", (s, e) => view.SortBy(column, ColumnSortOrder.Ascending)));
                Items.Add(new DXMenuItem("Sort Descending", (s, e) => view.SortBy(column, ColumnSortOrder.Descending)));
                Items.Add(new DXMenuItem("Clear Sorting", (s, e) => view.SortBy(column, ColumnSortOrder.None)) { Enabled = column.SortOrder != ColumnSortOrder.None });
            }
            Items.Add(new DXMenuItem("Clear All Sorting", (s, e) => view.ClearSorting()) { BeginGroup = sortable });
            Items.Add(new DXMenuItem("Best Fit", (s, e) => view.BestFit(column)) { BeginGroup = true });
            Items.Add(new DXMenuItem("Best Fit (all columns)", (s, e) => { foreach (GridColumn c in view.Columns) if (c.Visible) view.BestFit(c); }));
        }

        public GridColumn Column { get; }
    }
}
