using System;

namespace HEALER
{
    // 보유 1조각. 현금 보유는 JM.have (슬라이스키 ""), 신용/대출 보유는 구분+대출일별 조각 (JM.haveDic)
    public class HAVE
    {
        /// <summary>
        /// Guards the adjust, reset and multi-field writes so 현재가수신 sees consistent values. Plain
        /// property setters do not take it.
        /// </summary>
        private readonly object _lock = new object();

        public JM jm { get; }
        public string 종목명 => jm?.종목명;

        public bool is신용 { get; set; }
        public bool is대주 { get; set; }
        public string 신용구분코드 { get; set; } = "";   // LS "01" 유통 / "02" 융자, 유진 "030"
        public string 대출일자 { get; set; } = "";
        public string 만기일자 { get; set; } = "";
        public long 신용금액 { get; set; }

        public long 보유수량 { get; set; }
        public long 매도가능수량 { get; set; }
        public long 평균매수단가 { get; set; }
        public long 매입금액 { get; set; }
        public long 평가금액 { get; set; }
        public long 평가손익 { get; set; }
        public double 수익률 { get; set; }               // % (수수료 차감)

        /// <summary>
        /// Cash is "". Credit is code_loan date, so "01" with an empty date gives "01_".
        /// </summary>
        public string SliceKey => MakeSliceKey(is신용, 신용구분코드, 대출일자);
        public string 구분캡션 => !is신용 ? "현금" : 신용구분코드 == "01" ? "유통융자" : 신용구분코드 == "02" ? "자기융자" : "신용";

        public HAVE(JM _jm)
        {
            jm = _jm;
        }

        // 현금 = "" , 신용 = 구분_대출일
        public static string MakeSliceKey(bool _is신용, string _신용구분코드, string _대출일자)
        {
            return _is신용 ? (_신용구분코드 ?? "") + "_" + (_대출일자 ?? "") : "";
        }

        /// <summary>
        /// Adds a signed delta, and nothing stops the result from going below zero.
        /// </summary>
        public void 매도가능수량조정(long _수량) { lock (_lock) 매도가능수량 += _수량; }
        public void 보유수량조정(long _수량) { lock (_lock) 보유수량 += _수량; }

        public void 보유초기화()
        {
            lock (_lock)
            {
                보유수량 = 0; 매도가능수량 = 0; 평균매수단가 = 0; 매입금액 = 0; 평가금액 = 0; 평가손익 = 0; 수익률 = 0; 신용금액 = 0;
            }
        }

        // 잔고조회 값 반영. _수익률은 비율(0.1543)로 받아 %로 보관
        public void SetValue(long _보유수량, long _매도가능수량, long _평균매수단가, long _매입금액, long _평가금액, long _평가손익, double _수익률)
        {
            lock (_lock)
            {
                보유수량 = _보유수량; 매도가능수량 = _매도가능수량; 평균매수단가 = _평균매수단가; 매입금액 = _매입금액;
                // A ratio of 0.1543 is stored as 15.43.
                평가금액 = _평가금액; 평가손익 = _평가손익; 수익률 = _수익률 * 100.0;
            }
        }

        public void 현재가수신(long _현재가)
        {
            lock (_lock)
            {
                // Keeps the previous valuation when nothing is held or the price is not positive.
                if (보유수량 <= 0 || _현재가 <= 0) return;
                평가금액 = 보유수량 * _현재가;
                평가손익 = (_현재가 - 평균매수단가) * 보유수량;
                // With an average of 10,000, a price of 11,000 and 5 shares: 평가금액 is 55,000, 평가손익
                // is 5,000, and 수익률 is 10 minus 수수료율. Only the rate has the fee taken off.
                수익률 = 평균매수단가 > 0 ? ((_현재가 - 평균매수단가) * 100.0 / 평균매수단가) - GlobalSetting.수수료율 : 0;
            }
        }
    }
}
