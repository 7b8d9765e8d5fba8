// Stand-in for DevExpress (DevExpress.XtraGrid.Views.Grid.PopupMenuShowingEventArgs: hit info, point, Allow): the real DevExpress WinForms suite can't be had here.
using System.Drawing;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;

namespace DevExpress.XtraGrid.Views.Grid
{
    public partial class PopupMenuShowingEventArgs
    {
        public GridHitInfo HitInfo { get; internal set; }
        public Point Point { get; internal set; }
        // False: the menu is not shown.
        public bool Allow { get; set; } = true;
    }
}
