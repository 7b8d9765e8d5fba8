using System;

namespace HEALER
{
    // 메인 창 메뉴: 호가창, 잔고/미체결, 시세로그
    public partial class FrmMain
    {
        private void btn호가_Click(object sender, EventArgs e) { }
        private void btn잔고_Click(object sender, EventArgs e) { }
        private void btn시세로그_Click(object sender, EventArgs e) { }
    }
}
