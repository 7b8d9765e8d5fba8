namespace HEALER
{
    /// <summary>실시간 체결. 이트레이드 tiwz211(시세현황), 키움 OnReceiveRealData(주식체결).</summary>
    public sealed class RealChegyul
    {
        public string 종목코드 { get; set; }
        /// <summary>
        /// Prices here are double, while OrderReport prices are long, so convert explicitly when
        /// comparing them.
        /// </summary>
        public double 현재가 { get; set; }
        public double 등락률 { get; set; }
        public double 고가 { get; set; }
        public double 저가 { get; set; }
        /// <summary>
        /// Volume is cumulative for the session, so per-tick volume is the difference between two
        /// updates.
        /// </summary>
        public long 누적거래량 { get; set; }
        /// <summary>누적거래대금. 키움 FID 14는 단위 백만원 정수 → 원화로 환산해 저장.</summary>
        public long 누적거래대금 { get; set; }
        /// <summary>체결구분 1:매수/2:매도/3:체결없음 (이트레이드 cheg_gbcode).</summary>
        public string 체결구분 { get; set; }
        public string 장정보 { get; set; }
        public string 거래소 { get; set; }
    }

    /// <summary>실시간 호가. 이트레이드 jnugi1(*1) / 키움 실시간호가(OB).</summary>
    public sealed class RealHoga
    {
        public string 종목코드 { get; set; }
        public string 거래소 { get; set; }
        public HOGA 호가 { get; set; }
    }
}
