// Stand-in for DevExpress (DevExpress.XtraEditors.XtraForm): the real DevExpress WinForms suite can't be had here.
// Built on System.Windows.Forms.Form, which does the same work.
using System.Windows.Forms;

namespace DevExpress.XtraEditors
{
    public class XtraForm : Form
    {
    }
}
