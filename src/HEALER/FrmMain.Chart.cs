using System;
using System.Windows.Forms;

namespace HEALER
{
    // 메인 창의 차트 자리 (splitContainerControl1.Panel2): ucChartNew
    public partial class FrmMain
    {
        /// <summary>종목 차트 (FrmRoleBookTest · FrmTradeSetting 이 Owner 를 통해 쓴다)</summary>
        public ucChartNew uct;

        /// <summary>창이 처음 보인 뒤 한 번 (차트가 종목 입력칸에 포커스를 준다)</summary>
        public event Action<bool> thisReady;

        void 차트붙이기()
        {
            GlobalSetting.LoadChartColors();   // 차트 색 (없으면 기본색)
            uct = new ucChartNew(this) { Dock = DockStyle.Fill, Name = "uct" };
            splitContainerControl1.Panel2.Controls.Add(uct);
            Shown += (s, e) => thisReady?.Invoke(true);
        }
    }
}
