// Stand-in for DevExpress (DevExpress.XtraSplashScreen.SplashScreenManager): the real DevExpress WinForms suite can't be had here.
// Shows the wait form as a real top-level form owned by the parent, centred on it (on the screen without a parent).
// DevExpress runs the wait form on a thread of its own; here it lives on the caller's UI thread and is repainted
// when shown and on each caption/description change. Fade-in/out is not done.
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraWaitForm;

namespace DevExpress.XtraSplashScreen
{
    public partial class SplashScreenManager
    {
        private readonly Form _form;

        private SplashScreenManager(Form form) { _form = form; }

        // The manager of the form shown by ShowForm; null when none is open.
        public static SplashScreenManager Default { get; private set; }

        private bool _open = true;                       // ShowForm 부터 Close 까지 (창이 실제로 그려졌는지와 무관)

        public bool IsSplashFormVisible { get { return _open && !_form.IsDisposed; } }

        public static void ShowForm(Form parentForm, Type splashFormType, bool useFadeIn, bool useFadeOut, bool throwExceptionIfAlreadyOpened)
        {
            if (Default != null && Default.IsSplashFormVisible)
            {
                if (throwExceptionIfAlreadyOpened) throw new InvalidOperationException("Splash Form has already been opened.");
                return;
            }
            var form = (Form)Activator.CreateInstance(splashFormType);
            form.StartPosition = FormStartPosition.Manual;
            form.ShowInTaskbar = false;
            Rectangle area = parentForm != null && parentForm.Visible ? parentForm.Bounds : Screen.PrimaryScreen.WorkingArea;
            form.Location = new Point(area.Left + (area.Width - form.Width) / 2, area.Top + (area.Height - form.Height) / 2);
            var manager = new SplashScreenManager(form);
            Default = manager;
            if (parentForm != null)
            {
                form.TopMost = parentForm.TopMost;
                parentForm.FormClosed += (s, e) => manager.Close();
                form.Show(parentForm);
            }
            else
            {
                form.TopMost = true;
                form.Show();
            }
            form.Refresh();
        }

        public static void CloseForm()
        {
            if (Default == null || !Default.IsSplashFormVisible)
                throw new InvalidOperationException("Splash Form is not opened.");
            Default.Close();
        }

        public void SetWaitFormCaption(string caption)
        {
            var wait = _form as WaitForm;
            if (wait == null || wait.IsDisposed) return;
            wait.SetCaption(caption);
            wait.Refresh();
        }

        public void SetWaitFormDescription(string description)
        {
            var wait = _form as WaitForm;
            if (wait == null || wait.IsDisposed) return;
            wait.SetDescription(description);
            wait.Refresh();
        }

        private void Close()
        {
            _open = false;
            if (Default == this) Default = null;
            if (!_form.IsDisposed) _form.Close();
        }
    }
}
