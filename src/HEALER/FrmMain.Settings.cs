using System;

namespace HEALER
{
    // 메인 창 메뉴: 알람, 매매설정, 룰북, 설정(키)
    public partial class FrmMain
    {
        private void btn알람_Click(object sender, EventArgs e) { }
        private void btn매매설정_Click(object sender, EventArgs e) { }
        private void btn룰북_Click(object sender, EventArgs e) { }
        private void btn설정_Click(object sender, EventArgs e) { }
    }
}
