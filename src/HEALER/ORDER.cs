/*
 * Carries one order request's fields, mostly as strings, plus a one-time atomic claim flag. The
 * constructor fixes the identifying fields, while credit, margin, pre-deducted amounts and 로직 stay
 * settable afterwards.
 */
using System.Threading;

namespace HEALER
{
    public class ORDER
    {
        public ORDER(string _거래소, 신정취 _신규정정취소구분, string _종목코드, string _주문수량, string _주문가격, string _매도수구분, string _호가유형코드,
             string _원주문번호, long _주문수량int)
        {
            this.거래소 = _거래소;
            신규정정취소구분 = _신규정정취소구분;
            종목코드 = _종목코드;
            주문수량 = _주문수량;
            주문가격 = _주문가격;
            매도수구분 = _매도수구분;
            호가유형코드 = _호가유형코드;
            원주문번호 = _원주문번호;
            주문수량int = _주문수량int;
        }
        /// <summary>
        /// 0 means unclaimed and 1 claimed; only Try환원클레임 changes it.
        /// </summary>
        private int _환원클레임;

        /// <summary>
        /// CompareExchange swaps 0 to 1 atomically, so across threads only the first caller gets
        /// true and every later call gets false.
        /// </summary>
        public bool Try환원클레임()
        {
            return Interlocked.CompareExchange(
                ref _환원클레임,
                1,
                0) == 0;
        }
        public string 거래소 { get; }
        public 신정취 신규정정취소구분 { get; }
        /// <summary>
        /// Set once at construction to three seconds after that moment.
        /// </summary>
        public System.DateTime 전송시각 = System.DateTime.Now.AddSeconds(3);
        public string 호가유형코드 { get; } = "03";
        public string 종목코드 { get; }
        public string 주문수량 { get; }
        public string 주문가격 { get; }
        public string 매도수구분 { get; }
        public string 원주문번호 { get; }
        public string 신용구분코드 { get; set; } = "000";
        public string 대출일 { get; set; } = "";
        public long 적용증거금율 { get; set; } = 100;
        public long 주문수량int { get; }
        public long 사전차감현금 { get; set; }
        public long 사전차감운용자금 { get; set; }
        public string 로직 { get; set; } = "";
    }
}
