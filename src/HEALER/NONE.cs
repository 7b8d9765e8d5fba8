namespace HEALER
{
    // 미체결 주문 1건 (Boyoo.ArrayNone)
    public class NONE
    {
        private readonly object _lock = new object();
        private long _수정가능수량;

        public JM jm { get; }
        public string 종목코드 => jm?.종목코드;
        public string 종목명 => jm?.종목명;
        public string 주문번호 { get; }
        public string 원주문번호 { get; set; }
        public MDMSGB 매도수구분 { get; set; }
        public string 호가유형코드 { get; set; }
        public long 주문가격 { get; set; }
        public long 주문수량 { get; set; }
        public long 체결수량 { get; set; }
        public long 미체결수량 { get; set; }
        public 거래소 거래소구분 { get; set; }

        public bool is신용 { get; set; }
        public string 신용구분코드 { get; set; } = "";
        public string 대출일자 { get; set; } = "";
        public long 적용증거금율 { get; set; } = 100;

        // 정정/취소를 걸 수 있는 수량 (진행 중인 정정·취소분 제외)
        public long 수정가능수량 { get { lock (_lock) return _수정가능수량; } }

        public NONE(JM _jm, string _주문번호, string _원주문번호, MDMSGB _매도수구분, string _호가유형코드, long _주문가격, long _주문수량, long _체결수량, long _미체결수량, 거래소 _거래소구분)
        {
            jm = _jm;
            주문번호 = _주문번호;
            원주문번호 = _원주문번호;
            매도수구분 = _매도수구분;
            호가유형코드 = _호가유형코드;
            주문가격 = _주문가격;
            주문수량 = _주문수량;
            체결수량 = _체결수량;
            미체결수량 = _미체결수량;
            거래소구분 = _거래소구분;
            // The modifiable quantity starts equal to the unfilled quantity. After that it changes
            // only through 수정가능수량조정, under the lock.
            _수정가능수량 = _미체결수량;
        }

        // 1은 추가 , 0은 설정 , -1은 차감 (Boyoo.SetCash 와 같은 규칙)
        public void 수정가능수량조정(int _isUpDwnFix, long _수량)
        {
            // The lock makes each read-modify-write atomic with respect to the getter and to other
            // adjusters, so concurrent partial fills and amendments cannot lose an update.
            lock (_lock)
            {
                if (_isUpDwnFix == 1) _수정가능수량 += _수량;
                else if (_isUpDwnFix == 0) _수정가능수량 = _수량;
                else if (_isUpDwnFix == -1) _수정가능수량 -= _수량;
                // Clamped at zero, so over-subtraction such as 3 − 5 gives 0 rather than −2. A
                // mode other than 1, 0 or −1 changes nothing except this clamp.
                if (_수정가능수량 < 0) _수정가능수량 = 0;
            }
        }
    }
}
