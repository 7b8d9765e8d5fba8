using System.Drawing;

namespace HEALER
{
    /// <summary>
    /// 차트 위 마우스 위치의 봉 정보 (TrackMouse 가 계산, ApplyTrackResult/InfoOverlay 가 표시).
    /// </summary>
    public class TrackResult
    {
        public string CurrentDate { get; set; }
        public string OpenPrice { get; set; }
        public string HighPrice { get; set; }
        public string LowPrice { get; set; }
        public string ClosePrice { get; set; }
        public string OpenRate { get; set; }
        public string HighRate { get; set; }
        public string LowRate { get; set; }
        public string CloseRate { get; set; }
        public string Sayoo { get; set; }          // 그날 상승사유 (없으면 null)
        public double YValue { get; set; }         // 마우스 Y 의 가격
        public int YPixel { get; set; }
        public Point PnlLocation { get; set; }     // 정보창 위치 (formsPlotPrice 좌표)
        public Size PnlSize { get; set; }          // 정보창 크기 (사유가 있으면 넓게)
        public bool PnlVisible { get; set; }
    }
}
