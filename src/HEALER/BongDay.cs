using System;

namespace HEALER
{
    // 일봉 1개 (JM.serverDayList / dayList, HEALER 서버 GET_DAY)
    public class BongDay
    {
        public DateTime 날자 { get; set; }
        public double 시가 { get; set; }
        public double 고가 { get; set; }
        public double 저가 { get; set; }
        public double 종가 { get; set; }
        public double 거래량 { get; set; }
        public double 거래대금 { get; set; }

        // 7, 9~12번째 인자는 호출하는 쪽이 모두 0 / "" 로 넘긴다 (쓰는 곳 없음)
        public BongDay(DateTime _날자, double _시가, double _고가, double _저가, double _종가, double _거래량,
            double _예비1, double _거래대금, double _예비2, double _예비3, double _예비4, string _비고)
        {
            // Only the date, OHLC, volume and 거래대금 are stored; the four 예비 arguments and 비고 are
            // accepted but dropped here.
            날자 = _날자;
            시가 = _시가;
            고가 = _고가;
            저가 = _저가;
            종가 = _종가;
            거래량 = _거래량;
            거래대금 = _거래대금;
        }
    }
}
