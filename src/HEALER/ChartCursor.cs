namespace HEALER
{
    /// <summary>
    /// 차트 TR(분/틱/일/주/월봉) 연속조회 커서.
    /// 키움은 연속키 + 기준일시 조합, 이트레이드는 조회표시건수 + 고유정보 + 다음조회키로 응답이 옴.
    /// UI가 어떤 브로커 커서인지 몰라도 다음 요청에 그대로 넘길 수 있게 합집합으로 들고 다님.
    /// </summary>
    public sealed class ChartCursor
    {
        /// <summary>과거 방향 조회 가능 여부(키움 CONT=Y / 이트레이드 다음조회키 유무).</summary>
        public bool HasMore { get; set; }

        /// <summary>UI 표시용 마지막 일자. 키움은 기준일자, 이트레이드는 고유정보.</summary>
        public string CtsDate { get; set; } = "";

        /// <summary>UI 표시용 마지막 시각(HHmmss).</summary>
        public string CtsTime { get; set; } = "";

        /// <summary>이트레이드 다음조회키(빈칸이면 첫 요청 취급).</summary>
        public string PrevNextKey { get; set; } = "";

        /// <summary>
        /// Each access builds a new cursor with HasMore false and empty keys, so a caller can
        /// change it without affecting another chart's paging.
        /// </summary>
        public static ChartCursor Start { get { return new ChartCursor(); } }
    }
}
