using System;

namespace HEALER
{
    // 메인 창 메뉴: 호가창, 잔고/미체결, 시세로그
    public partial class FrmMain
    {
        private FrmHaveNone _frmHaveNone;

        // 호가창은 차트의 현재 종목으로 연다 (여러 개 열 수 있다)
        private void btn호가_Click(object sender, EventArgs e)
        {
            GlobalValue.jmDic.TryGetValue(GlobalCurrent.현재종목코드 ?? "", out JM jm);
            new FrmHoga(jm).Show(this);
        }

        private void btn잔고_Click(object sender, EventArgs e)
        {
            if (_frmHaveNone == null || _frmHaveNone.IsDisposed) { _frmHaveNone = new FrmHaveNone(); _frmHaveNone.계좌설정불러옴 += 자동매매표시; }
            _frmHaveNone.Show();
            _frmHaveNone.Activate();
        }

        private void btn시세로그_Click(object sender, EventArgs e) { new FrmSiseLog().Show(this); }
    }
}
