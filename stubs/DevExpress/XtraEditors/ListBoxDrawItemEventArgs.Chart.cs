// Stand-in for DevExpress (DevExpress.XtraEditors.ListBoxDrawItemEventArgs for a ListBoxControl item): the real DevExpress WinForms suite can't be had here.
using System.Windows.Forms;

namespace DevExpress.XtraEditors
{
    public partial class ListBoxDrawItemEventArgs
    {
        // The ListBoxControl paints the item itself after DrawItem with e.Appearance (DefaultDraw is for the combo's list).
        internal ListBoxDrawItemEventArgs(ListBox owner, DrawItemEventArgs e)
        {
            _e = e;
            _drawn = true;
        }
    }
}
