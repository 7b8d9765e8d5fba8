namespace HEALER
{
    // 주문 1건을 ORDER로 만들어 현재 증권사(Broker.Current)로 보낸다.
    // 매수 신규주문은 송신 전에 현금·운용자금을 미리 차감한다 (거부되면 증권사 쪽이 ORDER의 차감액으로 환원).
    // 매도는 부르는 쪽이 매도가능수량을 미리 줄여 둔다.
    public static class MaemaeTime
    {
        public static void 주문전송해야함(string _로직, string _거래소, JM _jm, 신정취 _신정취, long _수량, long _가격,
            string _매도수구분, string _호가유형코드, string _원주문번호, string _신용구분코드, string _대출일자 = "")
        {
            if (_jm == null || _수량 <= 0 || !Broker.IsSet) return;

            ORDER ord = new ORDER(_거래소 ?? "", _신정취, _jm.종목코드, _수량.ToString(), _가격.ToString(), _매도수구분, _호가유형코드, _원주문번호 ?? "", _수량);
            ord.로직 = _로직 ?? "";
            ord.신용구분코드 = string.IsNullOrEmpty(_신용구분코드) ? "000" : _신용구분코드;
            ord.대출일 = _대출일자 ?? "";
            if (ord.신용구분코드 != "000" && _jm.신용증거금율 > 0 && _jm.신용증거금율 < 100)
                ord.적용증거금율 = _jm.신용증거금율;

            if (_신정취 == 신정취.신규주문 && _매도수구분 == "2")
            {
                long 단가 = _가격 > 0 ? _가격 : (long)(_jm.현재가 * 1.03);   // 시장가는 현재가+3%로 잡는다 (SC0 과 같은 기준)
                long 금액 = _수량 * 단가;
                if (ord.적용증거금율 > 0 && ord.적용증거금율 < 100) 금액 = 금액 * ord.적용증거금율 / 100;
                ord.사전차감현금 = Boyoo.SetCash(-1, 금액);
                ord.사전차감운용자금 = Boyoo.운용자금차감(금액);
            }

            MyLog.AddLogMM($"[주문전송] {ord.로직} {ord.신규정정취소구분} {ord.종목코드} 매도수={ord.매도수구분} 수량={ord.주문수량} 가격={ord.주문가격} 원주문={ord.원주문번호} 신용={ord.신용구분코드}");
            Broker.Current.SendOrder(ord);
        }
    }
}
