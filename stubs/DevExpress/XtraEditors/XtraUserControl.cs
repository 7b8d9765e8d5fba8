// Stand-in for DevExpress (DevExpress.XtraEditors.XtraUserControl): the real DevExpress WinForms suite can't be had here.
// Built on System.Windows.Forms.UserControl, which does the same work (there are no skins to apply).
using System.Windows.Forms;

namespace DevExpress.XtraEditors
{
    public partial class XtraUserControl : UserControl
    {
    }

    // The ToolTip text of a DevExpress control (SimpleButton.ToolTip, ToggleSwitch.ToolTip …), shown by one
    // System.Windows.Forms.ToolTip per UI thread.
    internal static class ControlToolTip
    {
        [System.ThreadStatic] private static ToolTip _tip;

        internal static void Set(Control control, string text)
        {
            if (_tip == null) _tip = new ToolTip();
            _tip.SetToolTip(control, text);
        }
    }
}
