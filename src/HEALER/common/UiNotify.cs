using System;
using System.Windows.Forms;

namespace HEALER
{
    // 타이머/증권사 스레드에서 부르는 알림창 — 부른 스레드를 막지 않고 UI 스레드(열린 첫 창)에 띄운다.
    // 열린 창이 없으면(UI 가 없으면) 매매 로그에만 남긴다.
    public static class UiNotify
    {
        public static void ShowAsync(string msg, string caption)
        {
            Form owner = null;
            try { owner = Application.OpenForms.Count > 0 ? Application.OpenForms[0] : null; } catch (InvalidOperationException) { }

            if (owner != null && owner.IsHandleCreated && !owner.IsDisposed)
                owner.BeginInvoke(new Action(() => MessageBox.Show(owner, msg, caption, MessageBoxButtons.OK, MessageBoxIcon.Warning)));
            else
                MyLog.AddLogMM("[알림] " + caption + " — " + msg.Replace("\n", " "));
        }
    }
}
