// Stand-in for DevExpress (DevExpress.XtraGrid.Views.Grid.GridView): the real DevExpress WinForms suite can't be had here.
using DevExpress.XtraGrid.Views.Base;

namespace DevExpress.XtraGrid.Views.Grid
{
    public partial class GridView : BaseView
    {
        public event PopupMenuShowingEventHandler PopupMenuShowing;
    }
}
