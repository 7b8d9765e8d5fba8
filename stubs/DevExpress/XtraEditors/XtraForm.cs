// Stand-in for DevExpress (DevExpress.XtraEditors.XtraForm): the real DevExpress WinForms suite can't be had here.
// Built on System.Windows.Forms.Form, which does the same work. There are no skins: FormBorderEffect and Appearance
// are kept for the code that sets them, IconOptions.Icon is the form's Icon.
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;

namespace DevExpress.XtraEditors
{
    public enum FormBorderEffect { Default, None, Shadow, Glow }

    public partial class FormIconOptions
    {
        private readonly Form _form;

        internal FormIconOptions(Form form) { _form = form; }

        public Icon Icon
        {
            get { return _form.Icon; }
            set { _form.Icon = value; }
        }
    }

    public partial class XtraForm : Form
    {
        public XtraForm()
        {
            IconOptions = new FormIconOptions(this);
        }

        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public FormBorderEffect FormBorderEffect { get; set; }
        public FormIconOptions IconOptions { get; }
    }
}
