// TEMP: removed at merge, the real uct comes from FrmMain.Chart.cs
// 이 사본에는 차트(ucChartNew, 11개 조각)가 아직 빌드에 없다. FrmTradeSetting·FrmRoleBookTest 가 uct 에서 부르는 멤버만
// 같은 모양으로 둔다: uct 는 만들지 않으므로 null (매매설정 창은 차트 갱신을 건너뛰고, 룰북 창은 "캔들 없음"을 알린다).
using System.Windows.Forms;

namespace HEALER
{
    public partial class FrmMain
    {
        public ucChartNew uct;
    }

    public partial class ucChartNew : UserControl
    {
        public string currentJmCode { get; set; } = "000000";
        public void Refresh매매설정정보(string code) { }
        public string GetVisibleCandleText() { return null; }
        public void SaveChartImage(string pngPath, int scale = 2) { }
    }
}
