using System;

namespace HEALER
{
    // 메인 창 메뉴: 알람, 매매설정, 룰북, 설정(키)
    public partial class FrmMain
    {
        private FrmAlarm frmAlarm;                 // 한 개: 닫으면 숨김, 다시 열면 Open()
        private FrmTradeSetting frmTradeSetting;   // 한 개: 닫으면 숨김 (Owner = 메인 창: 차트 매매정보 갱신)
        private FrmRoleBookTest frmRoleBookTest;   // Owner = 메인 창: 차트에 보이는 캔들

        private void btn알람_Click(object sender, EventArgs e)
        {
            if (frmAlarm == null || frmAlarm.IsDisposed) frmAlarm = new FrmAlarm();
            frmAlarm.Open();
        }

        private void btn매매설정_Click(object sender, EventArgs e)
        {
            if (frmTradeSetting == null || frmTradeSetting.IsDisposed) frmTradeSetting = new FrmTradeSetting { Owner = this };
            frmTradeSetting.Open();
        }

        private void btn룰북_Click(object sender, EventArgs e)
        {
            if (frmRoleBookTest == null || frmRoleBookTest.IsDisposed) frmRoleBookTest = new FrmRoleBookTest { Owner = this };
            frmRoleBookTest.Show();
            frmRoleBookTest.Activate();
        }

        private void btn설정_Click(object sender, EventArgs e)
        {
            using (var f = new FrmKeySetting()) f.ShowDialog(this);
        }

        private bool _자동매매표시중;

        /// <summary>불러온 자동매매 스위치를 체크박스에 (시작 때, 계좌를 골라 그 계좌 설정을 불러온 뒤)</summary>
        private void 자동매매표시()
        {
            _자동매매표시중 = true;
            chk예약매수.Checked = TradingOperation.매수가능;
            chk익절.Checked = TradingOperation.익절가능;
            chk손절.Checked = TradingOperation.손절가능;
            _자동매매표시중 = false;
        }

        private void chk자동매매_CheckedChanged(object sender, EventArgs e)
        {
            if (_자동매매표시중) return;
            TradingOperation.매수가능 = chk예약매수.Checked;
            TradingOperation.익절가능 = chk익절.Checked;
            TradingOperation.손절가능 = chk손절.Checked;
            try { GlobalSetting.SaveTradeSetting(); }
            catch { /* 저장 실패해도 스위치는 이미 바뀜 (ucTradingEdit 와 같이) */ }
        }
    }
}
