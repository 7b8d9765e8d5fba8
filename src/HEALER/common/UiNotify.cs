using System;
using System.Threading;
using System.Windows.Forms;

namespace HEALER
{
    // 타이머/증권사 스레드에서 부르는 알림창 — 부른 스레드를 막지 않고 UI 스레드에 띄운다
    public static class UiNotify
    {
        public static void ShowAsync(string msg, string caption)
        {
            Form owner = null;
            try { owner = Application.OpenForms.Count > 0 ? Application.OpenForms[0] : null; } catch (InvalidOperationException) { }

            if (owner != null && owner.IsHandleCreated && !owner.IsDisposed)
            {
                owner.BeginInvoke(new Action(() => MessageBox.Show(owner, msg, caption, MessageBoxButtons.OK, MessageBoxIcon.Warning)));
                return;
            }
            var t = new Thread(() => MessageBox.Show(msg, caption, MessageBoxButtons.OK, MessageBoxIcon.Warning));
            t.SetApartmentState(ApartmentState.STA);
            t.IsBackground = true;
            t.Start();
        }
    }
}
