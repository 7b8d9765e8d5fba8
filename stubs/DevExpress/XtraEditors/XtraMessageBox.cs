// Stand-in for DevExpress (DevExpress.XtraEditors.XtraMessageBox): the real DevExpress WinForms suite can't be had here.
// A modal message box with the given caption, buttons and icon: System.Windows.Forms.MessageBox does the same work.
using System.Windows.Forms;

namespace DevExpress.XtraEditors
{
    public static partial class XtraMessageBox
    {
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return MessageBox.Show(text, caption, buttons, icon);
        }
    }
}
