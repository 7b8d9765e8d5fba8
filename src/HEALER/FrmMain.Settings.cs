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
    }
}
