// Stand-in for DevExpress (DevExpress.XtraGrid.Views.Grid.GridView popup menus, DevExpress.Utils.Menu): the real DevExpress WinForms suite can't be had here.
using System;
using System.Collections.ObjectModel;
using DevExpress.Utils.Menu;

namespace DevExpress.Utils.Menu
{
    public partial class DXMenuItem
    {
        public string Caption { get; set; }
    }

    public partial class DXMenuItemCollection : Collection<DXMenuItem>
    {
    }

    public partial class DXPopupMenu : DXMenuItem
    {
        public DXMenuItemCollection Items { get; } = new DXMenuItemCollection();
    }
}

namespace DevExpress.XtraGrid.Views.Grid
{
    public enum GridMenuType { User, Summary, Column, Group, Row }

    public partial class PopupMenuShowingEventArgs : EventArgs
    {
        public PopupMenuShowingEventArgs(GridMenuType menuType, DXPopupMenu menu)
        {
            MenuType = menuType;
            Menu = menu;
        }

        public GridMenuType MenuType { get; }
        /// <summary>
        /// This stub types Menu as DXPopupMenu, while in DevExpress the property is a GridViewMenu.
        /// </summary>
        public DXPopupMenu Menu { get; }
    }

    public delegate void PopupMenuShowingEventHandler(object sender, PopupMenuShowingEventArgs e);
}
