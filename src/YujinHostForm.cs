/*
 * Hosts an ActiveX agent control inside a borderless 1x1 form that sits off screen and is hidden
 * from the taskbar, so the control has a live window and message loop. CreateAgent shows the form,
 * adds the control, forces handle creation, and then attaches the control's events. System events
 * are only logged, while transaction and real-time data are handed to the owning broker. WndProc
 * sends window message 7422 to the broker's version-check callback before normal handling.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using AxChampionCommAgentLib;

namespace HEALER
{
    /// <summary>
    /// OnVersionCheckReceived가 호출되려면 실제 WndProc가 동작하는 Form이 필요하다.
    /// 화면에 보일 필요는 없다 — 크기 1x1, 화면 밖 배치, 타스크바 숨김.
    /// </summary>
    internal sealed class YujinHostForm : Form
    {
        private readonly YujinBroker _owner;

        public AxChampionCommAgentLib.AxChampionCommAgent Ax { get; private set; }

        public YujinHostForm(YujinBroker owner)
        {
            _owner = owner;
            FormBorderStyle = FormBorderStyle.None;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            Location = new Point(-32000, -32000);
            Size = new Size(1, 1);
        }

        public void CreateAgent()
        {
            // Show comes first so the form has a window handle before the control is added to it.
            Show();
            Ax = new AxChampionCommAgentLib.AxChampionCommAgent();
            ((System.ComponentModel.ISupportInitialize)Ax).BeginInit();
            Ax.Size = new System.Drawing.Size(1, 1);
            Controls.Add(Ax);
            ((System.ComponentModel.ISupportInitialize)Ax).EndInit();

            this.CreateControl();       // 부모 컨트롤 생성
            var _ = this.Handle;        // 핸들 확정

            try
            {
                // Each event is attached in its own try, so a failure on one event is logged and
                // the remaining events are still attached.
                Ax.OnAgentEventHandler += (s, ev) =>
                {
                    int code = 0; string msg = "";
                    try
                    {
                        var t = ev.GetType();
                        // Each field is looked up by reflection under two spellings. A missing
                        // field leaves code at 0 and msg empty, and any reflection error is
                        // swallowed, so the log line is always written.
                        var f1 = t.GetField("nEventID") ?? t.GetField("nEventId");
                        var f2 = t.GetField("sMessage") ?? t.GetField("sMsg");
                        if (f1 != null) code = Convert.ToInt32(f1.GetValue(ev));
                        if (f2 != null) msg = Convert.ToString(f2.GetValue(ev)) ?? "";
                    }
                    catch { }
                    MyLog.AddLogMM(string.Format("[Yujin.SysEvent] code={0} msg={1}", code, msg));
                };
            }
            catch (Exception ex) { MyLog.AddLogMM("[Yujin] OnAgentEventHandler 와이어업 예외: " + ex.Message); }

            try
            {
                Ax.OnGetTranData += (s, ev) => { _owner.OnTranData(ev); };
            }
            catch (Exception ex) { MyLog.AddLogMM("[Yujin] OnGetTranData 와이어업 예외: " + ex.Message); }

            try
            {
                Ax.OnGetRealData += (s, ev) => { _owner.OnRealData(ev); };
            }
            catch (Exception ex) { MyLog.AddLogMM("[Yujin] OnGetRealData 와이어업 예외: " + ex.Message); }
        }

        protected override void WndProc(ref Message m)
        {
            // 메시지 7422를 버전 체크 콜백으로 넘김
            if (m.Msg == 7422)
            {
                // LParam is passed as the first argument and WParam as the second. Exceptions are
                // logged and swallowed so the message still reaches base.WndProc.
                try { _owner.OnVersionCheckReceived(m.LParam.ToInt32(), m.WParam.ToInt32()); }
                catch (Exception ex) { try { MyLog.AddLogMM("[Yujin.WndProc] WM 7422 예외: " + ex.Message); } catch { } }
            }
            base.WndProc(ref m);
        }
    }
}
