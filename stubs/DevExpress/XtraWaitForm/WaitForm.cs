// Stand-in for DevExpress (DevExpress.XtraWaitForm.WaitForm): the real DevExpress WinForms suite can't be had here.
// The base of a wait form shown by SplashScreenManager: a borderless XtraForm with a thin frame. Subclasses
// override SetCaption/SetDescription to put the texts on their own labels.
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace DevExpress.XtraWaitForm
{
    public partial class WaitForm : XtraForm
    {
        public WaitForm()
        {
            FormBorderStyle = FormBorderStyle.None;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
        }

        public virtual void SetCaption(string caption) { }
        public virtual void SetDescription(string description) { }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            ControlPaint.DrawBorder(e.Graphics, ClientRectangle, SystemColors.ControlDark, ButtonBorderStyle.Solid);
        }
    }
}
