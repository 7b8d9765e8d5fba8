namespace HEALER
{
    /// <summary>
    /// 실시간 주문/체결 통보 1건.
    /// 이트레이드 계매체결통보(tiwr980/CSPAT00600) FILLER와 키움 OnReceiveChejanData(FID 9203/913)를
    /// 같은 모양으로 합친 것. 자동매매는 이 이벤트를 기준으로 동작한다.
    /// </summary>
    public sealed class OrderReport
    {
        /// <summary>
        /// The type of notice decides which fields below apply; fill fields describe only this one
        /// fill, not the whole order.
        /// </summary>
        public OrderReportType 종류 { get; set; }

        /// <summary>주문번호(NX_ordno / FID 9203 주문번호). 정정·취소 결과까지 한 주문의 일생이 이 번호로 묶임.</summary>
        public string 주문번호 { get; set; }

        /// <summary>원주문번호(NX_orgordno / FID 904). 정정·취소 통보가 어느 원주문에 대한 것인지 가리킨다.</summary>
        public string 원주문번호 { get; set; }

        public string 종목코드 { get; set; }

        public MDMSGB 매도수구분 { get; set; }

        /// <summary>주문수량(NX_ordqty / FID 900)</summary>
        public long 주문수량 { get; set; }

        /// <summary>주문가격(NX_ordprc / FID 901). 가격이 없는 브로커·주문은 0.</summary>
        public long 주문가격 { get; set; }

        /// <summary>미체결수량(NX_misamt / FID 902). 0이면 전량 체결된 것.</summary>
        public long 미체결수량 { get; set; }

        /// <summary>이번 체결건의 체결번호(NX_trxno / FID 909). 주문 전체가 아니라 '이번 체결' 식별자.</summary>
        public string 체결번호 { get; set; }

        /// <summary>이번 체결건 수량(NX_trdamt / FID 915). 평단가 갱신은 주문수량이 아니라 이 값으로 한다.</summary>
        public long 단위체결수량 { get; set; }

        /// <summary>이번 체결건 가격(NX_trdprc / FID 916).</summary>
        public long 단위체결가 { get; set; }

        /// <summary>주문구분 한글(1 현금매수/2 현금매도/3 매수정정/4 매도정정/5 매수취소/6 매도취소/8 정정거부/9 취소거부)</summary>
        public string 주문구분 { get; set; }

        /// <summary>
        /// Kept as a plain string, exactly as the broker reports it.
        /// </summary>
        public string 거래소 { get; set; }

        /// <summary>호가유형코드(NX_hogagb / FID 906). ⚠ 체결 정보가 아니라 '호가 발주 옵션'이다.</summary>
        public string 호가유형코드 { get; set; }
    }
}
