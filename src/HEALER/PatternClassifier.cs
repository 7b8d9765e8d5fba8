/*
 * Classifies a daily candle series, oldest first with the last element as the current bar, into a
 * label, a PatternFamily and a resistance price, and also offers a cheaper pre-screen.
 * NearResistanceScreen checks rally size, two trend filters and either closeness to the prior high
 * or a touch or break of the detector's diagonal. Classify runs ClassifyCore and can then
 * downgrade a 수평 result with ResistanceConfidenceLayer. ClassifyCore first applies the numeric
 * exclusions, then measures the confirmed recent peak, the horizontal level and a filtered
 * screener diagonal, and walks ordered branches keyed on pullback depth and the close-to-level
 * percentage. Its small helpers scan only completed bars below index hist.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;


namespace HEALER
{
    public static class PatternClassifier
    {
        /// <summary>
        /// Window lengths are counted in bars. SLINE_WIN (150) bounds the pivot-high scans for the
        /// horizontal fallback and the support throwback. PEAK_W = 1 lets a peak be confirmed only
        /// by its immediate left and right neighbours.
        /// </summary>
        const int WIN = 90, SLINE_WIN = 150, PEAK_W = 1;
        /// <summary>
        /// This is the extra SupportLineFit score that a nearby pivot low must reach over the
        /// chosen pivot high before DetectSupportThrowback uses the low as the support level.
        /// </summary>
        const int SUPPORT_FIT_MARGIN = 6;
        /// <summary>
        /// SPIKE_K is the half-width, in bars on each side, of the neighbourhood a high is compared
        /// against.
        /// </summary>
        const int SPIKE_K = 3;
        /// <summary>
        /// HIGHS_WIN is the regression window of IsDowntrend. YEAR_WIN caps IsYearHalfDeclining at
        /// 252 completed bars, and HALF_MIN makes that check need at least 60 of them.
        /// </summary>
        const int HIGHS_WIN = 126, YEAR_WIN = 252, HALF_MIN = 60;
        /// <summary>
        /// FRESH_CRASH_AGE is the largest number of bars since the peak for the 신선폭락 exclusion.
        /// NEWLOW_WIN is the window of the E2신저가 check in IsExcluded.
        /// </summary>
        const int FRESH_CRASH_AGE = 40, NEWLOW_WIN = 30, VSHAPE_AGO = 78;
        const int SLINE_RISE_WIN = 120;
        /// <summary>
        /// This is an optional sink for diagnostics. Classify reports confidence-layer exceptions
        /// here, and an exception thrown by the hook itself is swallowed.
        /// </summary>
        public static System.Action<string> LogHook;
        /// <summary>
        /// HasDenseOverhead needs at least 38 of the last 60 completed bars to have highs above the
        /// close. The CEIL_* values bound the ceiling checks: a 10-bar low window, a last touch no
        /// more than 15 bars old, and at least 5 touches.
        /// </summary>
        const int OVERHEAD_WIN = 60, OVERHEAD_MIN = 38, CEIL_LOW_WIN = 10, CEIL_AGE_MAX = 15, CEIL_FRESH_TOUCH = 5;
        /// <summary>
        /// IsFreshPeakDescent and IsFreshPeakDescentBreak need the peak within 5 bars of today.
        /// IsFreshPeakDescent also needs the first reach of the level within 15 bars.
        /// </summary>
        const int FP_AGE = 5, FP_CROSS_AGE = 15;
        /// <summary>
        /// LongAboveResidence returns true once 19 closes above the level are found in the 90-bar
        /// window that stops 5 bars before today.
        /// </summary>
        const int LONG_ABOVE_WIN = 90, LONG_ABOVE_CNT = 19;
        /// <summary>
        /// MIDTERM_WIN is the 44-bar look-back used by MidTermCloseAbove, DetectBreakoutHold and
        /// DetectSupportThrowback. FPB_BRK_LOOK is the 15-bar window searched for upward crossings.
        /// </summary>
        const int MIDTERM_WIN = 44, FPB_BRK_LOOK = 15;

        /// <summary>
        /// 추출 사전 필터 — 저항 인근 종목 화면.
        ///  - 최근 봉을 제외한 peakWindow 봉 고점과 전체 저점으로 상승폭(minRally) 확인
        ///  - (선택) 하락 추세 / 연간 상·하반기 고점 하락 종목 제외
        ///  - 종가가 고점 대비 일정 수준 이상이면 통과, 아니면 사선 저항 걸침/돌파 여부로 판정
        /// </summary>
        public static bool NearResistanceScreen(IList<CandleData> c, int peakWindow = 120,
                                                 decimal minRally = 1.3m, bool requireUptrend = true)
        {
            // Index n - 1 is the current bar. The peak and low scans below stop before it, so
            // today's own high enters only through the rally ratio.
            int n = c.Count;
            if (n < 20) return false;

            // (1) 저항선 프록시 + 직전 저점
            int hist = Math.Max(0, n - 1 - peakWindow);        // 최근 봉 제외
            // recMax is the highest high over at most peakWindow completed bars. For example, with
            // n = 200 and peakWindow = 120, hist = 79 and bars 79..198 are scanned.
            decimal recMax = decimal.MinValue;
            for (int i = hist; i < n - 1; i++) if (c[i].High > recMax) recMax = c[i].High;
            decimal recMin = decimal.MaxValue;
            // recMin is the lowest low of the whole history except today, so the rally is measured
            // from the series' deepest point rather than a recent one.
            for (int i = 0; i < n - 1; i++) if (c[i].Low < recMin) recMin = c[i].Low;
            if (recMax <= 0 || recMin <= 0) return false;
            if (requireUptrend && (IsDowntrend(c) || IsYearHalfDeclining(c))) return false;
            // The rally ratio uses the higher of recMax and today's high. With recMin 10,000 and a
            // best high of 12,000 the ratio is 1.2, which fails the default 1.3.
            if (Math.Max(recMax, c[n - 1].High) / recMin < minRally) return false;

            // A close above 78% of recMax passes without any diagonal check. With recMax 10,000,
            // any close above 7,800 returns true here.
            if (c[n - 1].Close > recMax * 0.78m) return true;

            // Otherwise the diagonal detector, called with true, decides. Only a Touch or Break
            // state passes, and a null result rejects.
            DiagonalResistanceResult dcScreen = DiagonalResistanceDetector.Find(c, true);
            return dcScreen != null && (dcScreen.State == DiagonalResistanceState.Touch || dcScreen.State == DiagonalResistanceState.Break);
        }

        /// <summary>
        /// 다운트렌드 체크: 최근 고가 구간의 선형회귀 기울기/평균 × 100 × 구간길이 &lt; -3 이면 하락 추세.
        /// 단, 현재가가 60일 평균 이상이고 20거래일 전 종가 대비 +5% 넘게 오른 종목은 예외.
        /// </summary>
        static bool IsDowntrend(IList<CandleData> c)
        {
            // At least 60 bars are required because the moving-average loop reads back to c[n -
            // 60].
            int n = c.Count;
            if (n < 60) return false;
            // The regression runs over up to 126 completed bars ending yesterday. Fewer than 20
            // bars in that window means the series is not called a downtrend.
            int win = Math.Min(HIGHS_WIN, n - 1);
            if (win < 20) return false;
            int hist = n - 1 - win;
            // mean is the centre of x = 0..win-1. Centring x makes num / den the least-squares
            // slope of the highs per bar.
            double mean = (win - 1) / 2.0;
            double sum = 0;
            for (int i = hist; i < n - 1; i++) sum += (double)c[i].High;
            // sum now holds the average high, which is used to express the slope as a percentage.
            sum /= win;
            if (sum <= 0) return false;
            double num = 0, den = 0;
            for (int i = hist; i < n - 1; i++)
            {
                double x = i - hist - mean, y = (double)c[i].High - sum;
                num += x * y;
                den += x * x;
            }
            if (den == 0) return false;
            // slope / average × 100 × win is the fitted percent change across the whole window.
            // For an average of 10,000, a slope of -3 per bar and win 126, this gives -3.78, which
            // is below -3, so the check continues toward a downtrend result.
            if ((num / den / sum * 100.0 * win) >= (double)HIGHS_TREND_THETA) return false;
            decimal today = c[n - 1].Close;
            decimal ma60 = 0;
            // This is the 60-bar average of closes, including today's close.
            for (int i = n - 60; i < n; i++) ma60 += c[i].Close;
            ma60 /= 60m;
            bool above = ma60 > 0 && today >= ma60;
            bool greenMove = false;
            if (n > 21)
            {
                // c[n - 21] is the close 20 bars before today.
                decimal ref20 = c[n - 21].Close;
                // greenMove needs a gain of more than 5% over that close. From 10,000, today's
                // close must exceed 10,500.
                if (ref20 > 0) greenMove = (today / ref20 - 1m) * 100m > REBOUND_PCT;
            }
            // Only the combination of being above the 60-bar average and this 20-bar gain exempts
            // a sloping-down series.
            if (above && greenMove) return false;
            return true;
        }

        /// <summary>
        /// 최근 1년(당일 제외) 상반기 평균 High &gt; 하반기 평균 High &times; 1.16 이면 true. 분모 0 방어.
        /// </summary>
        static bool IsYearHalfDeclining(IList<CandleData> c)
        {
            // n here is the number of completed bars, which is also the index of today.
            int n = c.Count - 1;           // 당일 제외
            int yth = Math.Min(YEAR_WIN, n);
            if (yth < HALF_MIN) return false;
            int hist = n - yth;
            // With an odd length, the extra bar goes to the second half. For example, yth = 61
            // gives half = 30 and rem = 31.
            int half = yth / 2;
            int rem = yth - half;
            if (half == 0 || rem == 0) return false;
            decimal first = 0;
            for (int i = hist; i < hist + half; i++) first += c[i].High;
            decimal second = 0;
            for (int i = hist + half; i < n; i++) second += c[i].High;
            decimal avgFirst = first / half;
            decimal avgSecond = second / rem;
            if (avgSecond <= 0) return false;
            // With a second-half average high of 10,000, the first-half average must exceed 11,600
            // for the year to count as declining.
            return avgFirst > avgSecond * HALF_MARGIN;
        }

        /// <summary>
        /// Only 수평 results are re-checked. A 하 confidence turns them into 해당없음 / 제외 while keeping
        /// the resistance price and appending a note. If the evaluation throws, the core result is
        /// returned unchanged.
        /// </summary>
        public static JudgeResult Classify(IList<CandleData> candles)
        {
            var r = ClassifyCore(candles);
            if (r != null && r.Family == PatternFamily.수평)
            {
                try
                {
                    var conf = ResistanceConfidenceLayer.Evaluate(candles);
                    if (conf != null && conf.Level == ResistanceConfidenceLayer.ConfidenceLevel.하)
                        return Make("해당없음", PatternFamily.제외, r.Resistance, r.Note + "·수평신뢰도하");
                }
                catch (Exception ex)
                {
                    // The inner try keeps a failing LogHook from turning a logged exception into a
                    // thrown one.
                    try { LogHook?.Invoke("[추출] 수평신뢰도 평가 예외 — 원판정 유지: " + ex.GetType().Name + ": " + ex.Message); } catch { }
                }
            }
            return r;
        }

        /// <summary>
        /// The branches below are ordered, and the first one that matches returns, so moving a
        /// check changes which label wins when several conditions hold.
        /// </summary>
        static JudgeResult ClassifyCore(IList<CandleData> candles)
        {
            int n = candles.Count;
            // Fewer than 5 bars returns 해당없음 with the 데이터부족 note.
            if (n < 5) return Make("해당없음", PatternFamily.제외, 0, "데이터부족");
            // hist is today's index. Every helper treats it as an exclusive end for history and
            // reads today separately.
            var today = candles[n - 1]; int hist = n - 1;

            // 제외(E3폭락/신선폭락/E2신저가): 숫자 가드지 패턴 아님 → 사선/수평 전에 컷
            if (IsExcluded(candles, hist, today.Close, out string why))
            {
                if (why == "신선폭락")   // E3폭락은 바로 제외, 신선폭락만 꼭지 사선으로 구제
                {
                    // Only 신선폭락 can be rescued. The screener diagonal must be Touch or Break, with
                    // no violations, at least 4 touches and a score of at least 110.
                    var dgEx = ComputeDiagonalScreener(candles);
                    if (dgEx != null && (dgEx.State == DiagState.Touch || dgEx.State == DiagState.Break) &&
                        dgEx.Violations == 0 && dgEx.Touches >= 4 && dgEx.Score >= 110)
                    {
                        bool archRisingBlock = false;
                        // An anchor above index 20 keeps the earlier range, anchor-120 to
                        // anchor-20, non-empty.
                        if (dgEx.AnchorIndex > 20)
                        {
                            // 앵커 이전 구간(앵커-120 ~ 앵커-20)의 최고가가 앵커보다 뚜렷이 높으면 꼭지 사선으로 보지 않는다.
                            decimal anchorHigh = candles[dgEx.AnchorIndex].High;
                            decimal anchorPriorHi = 0m;
                            int rbLoC = Math.Max(0, dgEx.AnchorIndex - PatternClassifier.SLINE_RISE_WIN);
                            int rbHiC = dgEx.AnchorIndex - 20;
                            for (int i = rbLoC; i <= rbHiC; i++)
                                if (candles[i].High > anchorPriorHi) anchorPriorHi = candles[i].High;
                            // The rescue is blocked when the anchor high is less than 10.5% above
                            // the earlier high and today still closes below that earlier high.
                            // With an earlier high of 10,000, this means an anchor under 10,500
                            // and a close under 10,000.
                            if (anchorPriorHi > 0 && anchorHigh < anchorPriorHi * 1.105m && today.Close < anchorPriorHi) archRisingBlock = true;
                        }
                        if (!archRisingBlock)
                        {
                            // The second block applies when the diagonal sits below the horizontal
                            // level, today closes within 90–100% of that level, and the level was
                            // first reached (at 98.5%) at least 60 bars before the anchor.
                            decimal? hXEx = HorizontalResistanceDetector.FindHorizontalResistance(candles);
                            if (hXEx.HasValue && dgEx.Line < hXEx.Value && today.Close >= hXEx.Value * 0.90m && today.Close < hXEx.Value)
                            {
                                int pkXEx = -1;
                                // pkXEx is the earliest bar in the whole history whose high
                                // reaches 98.5% of the level.
                                for (int i = 0; i < hist; i++) if (candles[i].High >= hXEx.Value * 0.985m) { pkXEx = i; break; }
                                if (pkXEx >= 0 && (dgEx.AnchorIndex - pkXEx) >= 60) archRisingBlock = true;
                            }
                        }
                        if (!archRisingBlock)
                            return AttachDiag(Make(dgEx.State == DiagState.Break ? "사선돌파" : "사선걸침", PatternFamily.사선, dgEx.Line, "신선폭락·꼭지사선"), dgEx, candles);
                    }
                }
                // E3폭락, E2신저가 and any 신선폭락 that was not rescued all end here as 제외, with the
                // reason stored in the note.
                return Make("해당없음", PatternFamily.제외, 0, why);
            }

            // The recent peak is searched in the last 90 completed bars only.
            int SLw = Math.Max(0, hist - 90);
            decimal recMax = decimal.MinValue; int recMaxIdx = -1;
            // 전고점: 인접 봉 중 하나가 98% 이상 도달한 고점만 확정 고점으로 인정
            for (int i = SLw; i < hist; i++)
            {
                // Neighbours lie within PEAK_W bars and are clipped to the window and to completed
                // bars.
                int lo3 = Math.Max(SLw, i - PEAK_W), hi3 = Math.Min(hist - 1, i + PEAK_W);
                bool conf3 = false;
                // A high is confirmed when a neighbour reaches at least 98% of it. A 10,000 high
                // next to 9,850 is confirmed, while a lone 10,000 between two 9,500 highs is not.
                for (int k = lo3; k <= hi3; k++) { if (k == i) continue; if (candles[k].High >= candles[i].High * PEAK_CONF) { conf3 = true; break; } }
                if (conf3 && candles[i].High > recMax) { recMax = candles[i].High; recMaxIdx = i; }
            }
            // If no high is confirmed, the plain maximum of the window is used instead. Since n ≥
            // 5, the window always holds at least one bar.
            if (recMaxIdx < 0) { recMax = decimal.MinValue; recMaxIdx = SLw; for (int i = SLw; i < hist; i++) if (candles[i].High > recMax) { recMax = candles[i].High; recMaxIdx = i; } }
            // These pivots, found with parameter 5, are shared by the horizontal fallback and the
            // throwback checks.
            var extrema = PivotPointDetector.FindLocalExtrema(candles, 5);
            // The detector's level is preferred. Only when it returns null is the level rebuilt
            // from pivot highs around recMax.
            decimal horizontal = HorizontalResistanceDetector.FindHorizontalResistance(candles) ?? ComputeHorizontalResistance(candles, extrema, recMax, hist);
            decimal tc = today.Close; decimal highToday = today.High;
            // A new high means today's high or close is within 0.1% of recMax.
            bool isNewHigh = highToday >= recMax * 0.999m || tc >= recMax * 0.999m;
            decimal minHighAfterPeak = recMax;
            // This is the lowest high between the peak and yesterday. If the peak is yesterday,
            // the loop does not run and postDrop is 0.
            for (int i = recMaxIdx + 1; i < hist; i++) if (candles[i].High < minHighAfterPeak) minHighAfterPeak = candles[i].High;
            // postDrop is the percent decline of highs after the peak. With recMax 10,000 and a
            // minimum high of 9,000, it is 10.
            decimal postDrop = (recMax - minHighAfterPeak) / recMax * 100;
            // tcVp is the close relative to the peak, negative below it. A close of 8,400 against
            // 10,000 gives -16, which falls at or below SUPPORT_TC and enters the deep-pullback
            // path.
            decimal tcVp = (tc - recMax) / recMax * 100;

            var dg = new DiagResult { State = DiagState.None, Line = 0 };
            // The screener diagonal can be set to null by the next two filters. After that, only
            // ShouldPreferDiagonalOverHorizontal and DiagFallback read it.
            var dgSc = ComputeDiagonalScreener(candles);
            // 사선이 수평 저항보다 낮고 종가가 수평 저항 90%~100% 구간이면,
            // 수평 저항(98.5%) 첫 도달이 앵커보다 60봉 이상 이전인 경우 사선을 버린다.
            if (dgSc != null && dgSc.AnchorIndex > 0 && horizontal > 0 && dgSc.Line < horizontal
                && today.Close >= horizontal * 0.90m && today.Close < horizontal)
            {
                int firstReachIdx = -1;
                for (int i = 0; i < hist; i++) if (candles[i].High >= horizontal * 0.985m) { firstReachIdx = i; break; }
                // The diagonal is dropped when the horizontal level was first touched at least 60
                // bars before the diagonal's anchor.
                if (firstReachIdx >= 0 && (dgSc.AnchorIndex - firstReachIdx) >= 60) dgSc = null;
            }
            // This is the same earlier-high filter used in the 신선폭락 rescue, applied here only to
            // Touch or Break diagonals without violations.
            if (dgSc != null && (dgSc.State == DiagState.Touch || dgSc.State == DiagState.Break) && dgSc.Violations == 0
                && dgSc.AnchorIndex > 20)
            {
                decimal anchorHigh = candles[dgSc.AnchorIndex].High;
                decimal anchorPriorHi = 0m;
                int rbLo = Math.Max(0, dgSc.AnchorIndex - PatternClassifier.SLINE_RISE_WIN);
                int rbHi = dgSc.AnchorIndex - 20;
                for (int i = rbLo; i <= rbHi; i++)
                    if (candles[i].High > anchorPriorHi) anchorPriorHi = candles[i].High;
                if (anchorPriorHi > 0m && anchorHigh < anchorPriorHi * 1.105m && today.Close < anchorPriorHi) dgSc = null;
            }

            // slope is the close's percent distance from the horizontal level and drives the later
            // splits: 3 or more counts as a breakout, -5 up to but not including 3 is the touching
            // zone when the range spans the level, and -8 or more counts as near the ceiling.
            decimal slope = (tc - horizontal) / horizontal * 100;
            // touchToday means the candle body between open and close contains the level.
            bool touchToday = Math.Min(today.Open, tc) <= horizontal && horizontal <= Math.Max(today.Open, tc);
            // cloud means the full high–low range contains the level.
            bool cloud = today.High >= horizontal && today.Low <= horizontal;

            // 위반 없는 강한 사선이 수평보다 우선하는 경우
            if (ShouldPreferDiagonalOverHorizontal(dgSc, horizontal, today, isNewHigh, tcVp, postDrop))
            {
                // Even a preferred diagonal falls through when it is a Touch, the close is under
                // 97.79% of the line, and a close above the line occurred in the last 5 bars. For
                // a line of 10,000, that means a close below 9,779.
                if (dgSc.State != DiagState.Touch || today.Close >= dgSc.Line * DIAG_FAR || !RecentCloseAboveDiag(candles, dgSc, hist))
                    return AttachDiag(Make(dgSc.State == DiagState.Break ? "사선돌파" : dgSc.State == DiagState.Touch ? "사선걸침" : "사선선아래",
                        PatternFamily.사선, dgSc.Line, "사선우선"), dgSc, candles);
            }

            // 깊은 눌림 경로
            if (!isNewHigh && tcVp <= SUPPORT_TC)
            {
                // In the deep path, tcVp is -15 or lower and today is not a new high.
                bool overheadSupply = HasDenseOverhead(candles, tc, hist);
                // The ceiling-pullback test runs only when no dense overhead was found, so the tag
                // names the overhead case first.
                bool ceilingPullback = !overheadSupply && IsCeilingPullback(candles, tc, horizontal, hist);
                // Both cases also need the horizontal level to be more than 1% above today's
                // close.
                if ((overheadSupply || ceilingPullback) && horizontal > tc * 1.01m)
                {
                    string ohTag = overheadSupply ? "매물대→수평" : "천장눌림→수평";
                    if (touchToday || (cloud && slope >= -5m && slope < 3m))
                    {
                        // Ladder order: a fresh peak-descent retest gives 지지, then a fresh
                        // self-break retest, then a breakout hold, then plain suppression. All of
                        // these need a close above the level in the last 5 bars. MidTermCloseAbove
                        // instead looks at bars 6–44 back.
                        if (RecentCloseAbove(candles, horizontal, hist) && IsFreshPeakDescentBreak(candles, horizontal, hist, tc))
                            return Make("지지걸침", PatternFamily.지지, horizontal, "꼭지직후하락리테스트");
                        if (RecentCloseAbove(candles, horizontal, hist) && IsFreshSelfBreakRetest(candles, horizontal, hist))
                            return Make("수평걸침", PatternFamily.수평, horizontal, ohTag + "·신선자기돌파리테스트");
                        if (RecentCloseAbove(candles, horizontal, hist) && DetectBreakoutHold(candles, hist, out decimal holdLvlA, out int holdAgeA))
                            return Make("돌파유지", PatternFamily.수평, horizontal, "유지선" + ((long)holdLvlA) + "·" + holdAgeA + "일차");
                        if (RecentCloseAbove(candles, horizontal, hist))
                            return Make("수평", PatternFamily.수평, horizontal, ohTag + "·위관통걸침억제");
                        if (MidTermCloseAbove(candles, horizontal, hist))
                            return Make("수평", PatternFamily.수평, horizontal, ohTag + "·위체류이력억제");
                        return Make("수평걸침", PatternFamily.수평, horizontal, ohTag);
                    }
                    // Outside the touching zone, 19 or more earlier closes above the level exclude
                    // the series.
                    if (LongAboveResidence(candles, horizontal, hist))
                        return Make("해당없음", PatternFamily.제외, horizontal, "장기위체류");
                    return Make("수평", PatternFamily.수평, horizontal, ohTag + "watch");
                }
                if (dg.State == DiagState.Break)
                    return AttachDiag(Make("사선돌파", PatternFamily.사선, dg.Line, "deep+사선"), dg, candles);
                if (dg.State == DiagState.Touch)
                    return AttachDiag(Make("사선걸침", PatternFamily.사선, dg.Line, "deep+사선"), dg, candles);
                // Without overhead, a level more than 5% above the close with a fresh ceiling is
                // kept as a watch.
                if (horizontal > tc * 1.05m && HasFreshCeiling(candles, horizontal, hist))
                    return Make("수평", PatternFamily.수평, horizontal, "최근천장→수평watch");
                // This is the same retest ladder as above, with 'deep' notes.
                if (touchToday || (cloud && slope >= -5m && slope < 3m))
                {
                    if (RecentCloseAbove(candles, horizontal, hist) && IsFreshPeakDescentBreak(candles, horizontal, hist, tc))
                        return Make("지지걸침", PatternFamily.지지, horizontal, "꼭지직후하락리테스트");
                    if (RecentCloseAbove(candles, horizontal, hist) && IsFreshSelfBreakRetest(candles, horizontal, hist))
                        return Make("수평걸침", PatternFamily.수평, horizontal, "deep걸침·신선자기돌파리테스트");
                    if (RecentCloseAbove(candles, horizontal, hist) && DetectBreakoutHold(candles, hist, out decimal holdLvl, out int holdAge))
                        return Make("돌파유지", PatternFamily.수평, horizontal, "유지선" + ((long)holdLvl) + "·" + holdAge + "일차");
                    if (RecentCloseAbove(candles, horizontal, hist))
                        return Make("수평", PatternFamily.수평, horizontal, "deep걸침·위관통걸침억제");
                    if (MidTermCloseAbove(candles, horizontal, hist))
                        return Make("수평", PatternFamily.수평, horizontal, "deep걸침·위체류이력억제");
                    return Make("수평걸침", PatternFamily.수평, horizontal, "deep걸침");
                }
                // 근접-천장: 종가가 저항 아래이고 당일 고가가 저항 97% 이상에 닿은 경우만
                if (horizontal > tc * 1.01m && today.High >= horizontal * 0.97m && HasFreshCeiling(candles, horizontal, hist))
                    return Make("수평", PatternFamily.수평, horizontal, "근접천장→수평watch");
                // freshDescent false uses the 5% close cap and adds the gap-run check.
                if (DetectSupportThrowback(candles, extrema, recMax, today, hist, out decimal vShapeSupport, freshDescent: false))
                    return Make("지지걸침", PatternFamily.지지, vShapeSupport, "throwback");
                // Remaining deep cases are decided by DiagFallback using the filtered screener
                // diagonal.
                return DiagFallback(candles, dgSc, horizontal, "깊은눌림");
            }

            // 사선 경로: 고점 대비 조정 + 고점 이후 하락폭 충분
            if (!isNewHigh && tcVp <= SLINE_TC && postDrop >= SLINE_DROP)
            {
                // This path is for closes at least 6% below the peak after highs fell at least 8%
                // from it.
                if (dg.State == DiagState.Break) return AttachDiag(Make("사선돌파", PatternFamily.사선, dg.Line, ""), dg, candles);
                if (dg.State == DiagState.Touch) return AttachDiag(Make("사선걸침", PatternFamily.사선, dg.Line, ""), dg, candles);
                // Here a close 3% or more above the horizontal level is labelled a breakout even
                // though the peak is still well above.
                if (slope >= 3m) return Make("수평돌파", PatternFamily.수평, horizontal, "사선미달→돌파");
                if (touchToday || (cloud && slope >= -5m && slope < 3m))
                {
                    // A fresh peak descent with a throwback to a lower pivot high takes precedence
                    // over the horizontal retests.
                    if (!isNewHigh && IsFreshPeakDescent(candles, horizontal, hist)
                        && DetectSupportThrowback(candles, extrema, recMax, today, hist, out decimal throwbackSupport, freshDescent: true))
                        return Make("지지걸침", PatternFamily.지지, throwbackSupport, "꼭지직후하락throwback");
                    if (RecentCloseAbove(candles, horizontal, hist) && IsFreshPeakDescentBreak(candles, horizontal, hist, tc))
                        return Make("지지걸침", PatternFamily.지지, horizontal, "꼭지직후하락리테스트");
                    if (RecentCloseAbove(candles, horizontal, hist) && IsFreshSelfBreakRetest(candles, horizontal, hist))
                        return Make("수평걸침", PatternFamily.수평, horizontal, "사선미달·신선자기돌파리테스트");
                    if (RecentCloseAbove(candles, horizontal, hist) && DetectBreakoutHold(candles, hist, out decimal holdLvl, out int holdAge))
                        return Make("돌파유지", PatternFamily.수평, horizontal, "유지선" + ((long)holdLvl) + "·" + holdAge + "일차");
                    if (RecentCloseAbove(candles, horizontal, hist))
                        return Make("수평", PatternFamily.수평, horizontal, "사선미달·위관통걸침억제");
                    if (MidTermCloseAbove(candles, horizontal, hist))
                        return Make("수평", PatternFamily.수평, horizontal, "사선미달·위체류이력억제");
                    return Make("수평걸침", PatternFamily.수평, horizontal, "사선미달");
                }
                // The close is 8% or less below the level, so the result is a ceiling watch unless
                // a hold or long residence applies.
                if (slope >= -8m)
                {
                    if (DetectBreakoutHold(candles, hist, out decimal holdLvl2, out int holdAge2))
                        return Make("돌파유지", PatternFamily.수평, horizontal, "유지선" + ((long)holdLvl2) + "·" + holdAge2 + "일차");
                    if (LongAboveResidence(candles, horizontal, hist))
                        return Make("해당없음", PatternFamily.제외, horizontal, "장기위체류");
                    return Make("수평", PatternFamily.수평, horizontal, "천장근접watch");
                }
                string ohWhy;
                // HasOverheadResistance fills ohWhy only when it returns true.
                if (HasOverheadResistance(candles, tc, horizontal, hist, out ohWhy)) return Make("수평", PatternFamily.수평, horizontal, ohWhy);
                return DiagFallback(candles, dgSc, horizontal, "사선선아래");
            }

            // 갭업 리테스트: 전일 종가는 저항 아래, 당일 저가가 저항 위에서 약하게 돌파
            bool gapUpRetest = slope > 0 && slope < 3m && today.Low > horizontal && hist >= 1 && candles[hist - 1].Close < horizontal;
            // gapUpRetest, set on the line above, needs yesterday's close below the level, today's
            // low above it and a gain of under 3%. RoundCapBreak adds closes over a round level
            // and every prior close.
            if (slope >= 3m || gapUpRetest || RoundCapBreak(candles, horizontal, tc, hist))
            {
                if (dg.State == DiagState.Break) return Make("이중돌파", PatternFamily.수평, horizontal, "");
                // A range spanning the level after a fresh peak is treated as a support retest
                // rather than a breakout.
                if (!isNewHigh && cloud && IsFreshPeakDescentBreak(candles, horizontal, hist, tc))
                    return Make("지지걸침", PatternFamily.지지, horizontal, "꼭지직후하락리테스트");
                // The 갭업약돌파 note is written only for the weak gap case. Strong breakouts get an
                // empty note.
                return Make("수평돌파", PatternFamily.수평, horizontal, (gapUpRetest && slope < 3m) ? "갭업약돌파" : "");
            }
            if (touchToday || (cloud && slope >= -5m && slope < 3m))
            {
                if (!isNewHigh && dg.State == DiagState.Break) return AttachDiag(Make("사선돌파", PatternFamily.사선, dg.Line, "수평걸침×사선돌파"), dg, candles);
                // This is the same throwback-first order as in the diagonal path, but reached
                // without the peak-distance conditions.
                if (!isNewHigh && IsFreshPeakDescent(candles, horizontal, hist)
                    && DetectSupportThrowback(candles, extrema, recMax, today, hist, out decimal throwbackSupport, freshDescent: true))
                    return Make("지지걸침", PatternFamily.지지, throwbackSupport, "꼭지직후하락throwback");
                if (RecentCloseAbove(candles, horizontal, hist) && IsFreshPeakDescentBreak(candles, horizontal, hist, tc))
                    return Make("지지걸침", PatternFamily.지지, horizontal, "꼭지직후하락리테스트");
                if (RecentCloseAbove(candles, horizontal, hist) && IsFreshSelfBreakRetest(candles, horizontal, hist))
                    return Make("수평걸침", PatternFamily.수평, horizontal, "신선자기돌파리테스트");
                if (RecentCloseAbove(candles, horizontal, hist) && DetectBreakoutHold(candles, hist, out decimal holdLvl, out int holdAge))
                    return Make("돌파유지", PatternFamily.수평, horizontal, "유지선" + ((long)holdLvl) + "·" + holdAge + "일차");
                if (RecentCloseAbove(candles, horizontal, hist))
                    return Make("수평", PatternFamily.수평, horizontal, "위관통걸침억제");
                if (MidTermCloseAbove(candles, horizontal, hist))
                    return Make("수평", PatternFamily.수평, horizontal, "위체류이력억제");
                return Make("수평걸침", PatternFamily.수평, horizontal, "");
            }
            if (!isNewHigh && dg.State == DiagState.Break) return AttachDiag(Make("사선돌파", PatternFamily.사선, dg.Line, ""), dg, candles);
            if (!isNewHigh && dg.State == DiagState.Touch) return AttachDiag(Make("사선걸침", PatternFamily.사선, dg.Line, ""), dg, candles);
            // A new high that neither breaks the level nor touches it is a hold, a long-residence
            // exclusion, or a watch.
            if (isNewHigh)
            {
                if (DetectBreakoutHold(candles, hist, out decimal holdLvlN, out int holdAgeN))
                    return Make("돌파유지", PatternFamily.수평, horizontal, "유지선" + ((long)holdLvlN) + "·" + holdAgeN + "일차");
                if (LongAboveResidence(candles, horizontal, hist))
                    return Make("해당없음", PatternFamily.제외, horizontal, "장기위체류");
                return Make("수평", PatternFamily.수평, horizontal, "신고가·저항미달watch");
            }
            if (slope >= -8m)
            {
                if (DetectBreakoutHold(candles, hist, out decimal holdLvl, out int holdAge))
                    return Make("돌파유지", PatternFamily.수평, horizontal, "유지선" + ((long)holdLvl) + "·" + holdAge + "일차");
                if (LongAboveResidence(candles, horizontal, hist))
                    return Make("해당없음", PatternFamily.제외, horizontal, "장기위체류");
                return Make("수평", PatternFamily.수평, horizontal, "천장근접watch");
            }
            string ohUp;
            // This is the last chance for a 수평 watch before the diagonal fallback.
            if (HasOverheadResistance(candles, tc, horizontal, hist, out ohUp)) return Make("수평", PatternFamily.수평, horizontal, ohUp);
            return DiagFallback(candles, dgSc, horizontal, "수평미달·사선없음");
        }

        /// <summary>
        /// This maps the screener diagonal to a result when horizontal handling gave up. R and why
        /// are carried into every result.
        /// </summary>
        static JudgeResult DiagFallback(IList<CandleData> candles, DiagResult dg, decimal R, string why)
        {
            if (dg != null)
            {
                if (dg.Violations > 0)
                {
                    // A violated diagonal becomes 수평 only if the top horizontal candidate scores
                    // at least 70. No candidates counts as a failure.
                    HorizontalResistanceDetector.FindCoreWithCandidates(candles, out List<HResCandidate> cands);
                    if (cands == null || cands.Count == 0 || cands[0].Score < 70d)
                        return Make("해당없음", PatternFamily.제외, R, why + "·사선위반보류");
                    return Make("수평", PatternFamily.수평, R, why + "·사선위반");
                }
                var today = candles[candles.Count - 1];
                // A Below diagonal on a day closing 5% or more under its open is held back.
                if (dg.State == DiagState.Below && today.Close <= today.Open * 0.95m)
                    return Make("해당없음", PatternFamily.제외, R, why + "·붕괴일사선보류");
                // This applies the same Touch-with-recent-close-above rule as in ClassifyCore.
                if (dg.State == DiagState.Touch && today.Close < dg.Line * DIAG_FAR && RecentCloseAboveDiag(candles, dg, candles.Count - 1))
                    return Make("해당없음", PatternFamily.제외, R, why + "·사선위관통보류");
                return AttachDiag(Make(dg.State == DiagState.Break ? "사선돌파" : dg.State == DiagState.Touch ? "사선걸침" : "사선선아래",
                    PatternFamily.사선, dg.Line, "수평제외→사선:" + why), dg, candles);
            }
            // With no diagonal at all, the result is excluded with the caller's reason.
            return Make("해당없음", PatternFamily.제외, R, why);
        }

        /// <summary>
        /// This stores two points for drawing the line: the anchor's date and price, and today's
        /// date with the line value. Nothing is written when the line is not positive or the anchor
        /// date was never set.
        /// </summary>
        static JudgeResult AttachDiag(JudgeResult j, DiagResult d, IList<CandleData> candles)
        {
            if (j != null && d != null && d.Line > 0m)
            {
                if (d.AnchorDate != default(DateTime) && candles != null && candles.Count > 0)
                {
                    j.DiagDate1 = d.AnchorDate;
                    j.DiagPrice1 = d.AnchorPrice;
                    j.DiagDate2 = candles[candles.Count - 1].Date;
                    j.DiagPrice2 = d.Line;
                }
            }
            return j;
        }

        /// <summary>
        /// This counts completed bars among the last 60 whose high is more than 2% above the close.
        /// For a close of 10,000, highs above 10,200 count, and 38 such bars are needed.
        /// </summary>
        static bool HasDenseOverhead(IList<CandleData> candles, decimal tc, int hist)
        {
            int from = Math.Max(0, hist - OVERHEAD_WIN);
            int cnt = 0;
            for (int i = from; i < hist; i++) if (candles[i].High > tc * 1.02m) cnt++;
            return cnt >= OVERHEAD_MIN;
        }

        /// <summary>
        /// R must be more than 5% above the close, and the latest high reaching 97% of R must be
        /// within 15 bars. The close must also sit at least 6% above the lowest low of the last 10
        /// bars; a 9,000 low needs a close of 9,540 or more.
        /// </summary>
        static bool IsCeilingPullback(IList<CandleData> candles, decimal tc, decimal R, int hist)
        {
            if (R <= tc * CEIL_OVERHEAD) return false;
            int lastTouch = -1;
            for (int i = hist - 1; i >= 0; i--) if (candles[i].High >= R * 0.97m) { lastTouch = i; break; }
            if (lastTouch < 0 || hist - lastTouch > CEIL_AGE_MAX) return false;
            int from = Math.Max(0, hist - CEIL_LOW_WIN);
            decimal low = decimal.MaxValue;
            for (int i = from; i < hist; i++) if (candles[i].Low < low) low = candles[i].Low;
            return low > 0m && (tc - low) / low >= CEIL_LIFT;
        }

        /// <summary>
        /// This counts highs within ±3% of R across all completed history. The ascending loop
        /// leaves lastTouch at the newest touch, which must be no more than 15 bars old, and at
        /// least 5 touches are required.
        /// </summary>
        static bool HasFreshCeiling(IList<CandleData> candles, decimal R, int hist)
        {
            if (R <= 0m) return false;
            int lastTouch = -1;
            int touches = 0;
            for (int i = 0; i < hist; i++)
            {
                if (Math.Abs(candles[i].High / R - 1m) <= 0.03m)
                {
                    touches++;
                    if (i > lastTouch) lastTouch = i;
                }
            }
            if (lastTouch < 0 || hist - lastTouch > CEIL_AGE_MAX) return false;
            return touches >= CEIL_FRESH_TOUCH;
        }

        /// <summary>
        /// This repeats the deep-path overhead, ceiling and fresh-ceiling tests as one check. why
        /// stays null when it returns false.
        /// </summary>
        static bool HasOverheadResistance(IList<CandleData> candles, decimal tc, decimal R, int hist, out string why)
        {
            why = null;
            bool overheadSupply = HasDenseOverhead(candles, tc, hist);
            bool ceilingPullback = !overheadSupply && IsCeilingPullback(candles, tc, R, hist);
            if ((overheadSupply || ceilingPullback) && R > tc * 1.01m)
            {
                why = (overheadSupply ? "매물대" : "천장눌림") + "→수평watch";
                return true;
            }
            if (R > tc * 1.05m && HasFreshCeiling(candles, R, hist))
            {
                why = "최근천장→수평watch";
                return true;
            }
            return false;
        }

        /// <summary>하강 고점 연결선(첫 고점 → 마지막 고점)을 당일로 연장한 사선과 당일 봉의 관계.</summary>
        static DiagResult ComputeDiagonal(IList<CandleData> candles, CandleData today, int hist)
        {
            var r = new DiagResult { State = DiagState.None, Line = 0 };
            int from = Math.Max(0, hist - SLINE_WIN);
            var path = BuildDescendingHull(PivotPointDetector.FindLocalExtrema(candles, 3), from, hist, candles);
            if (path.Count < 2) return r;
            var first = path[0];
            var last = path[path.Count - 1];
            if (last.Price >= first.Price) return r;
            int riseFrom = Math.Max(0, first.Index - SLINE_RISE_WIN);
            decimal priorHi = decimal.MinValue;
            for (int k = riseFrom; k < first.Index; k++) if (candles[k].High > priorHi) priorHi = candles[k].High;
            if (priorHi >= first.Price) return r;
            decimal lowAfter = first.Price;
            for (int k = first.Index + 1; k < hist; k++) if (candles[k].Low < lowAfter) lowAfter = candles[k].Low;
            if ((first.Price - lowAfter) / first.Price < 0.12m) return r;
            if (today.Close >= first.Price * 0.97m) return r;
            if (today.High >= first.Price) return r;
            int age = hist - first.Index;
            decimal up20 = hist >= 20 && candles[hist - 20].Close > 0m ? (today.Close / candles[hist - 20].Close - 1m) * 100m : 0m;
            if (age >= VSHAPE_AGO && up20 >= VSHAPE_UP20) return r;
            double perBar = (double)(last.Price - first.Price) / (last.Index - first.Index);
            decimal line = first.Price + (decimal)(perBar * (hist - first.Index));
            if (line <= 0m) return r;
            if (today.Close > line * 3.0m) return r;
            r.Line = Math.Round(line);
            r.AnchorDate = candles[first.Index].Date;
            r.AnchorPrice = first.Price;
            if (today.Close > line) r.State = DiagState.Break;
            else if (today.High >= line) r.State = DiagState.Touch;
            else r.State = DiagState.Below;
            return r;
        }

        /// <summary>
        /// This converts the detector's result into DiagResult. The line value is rounded to a
        /// whole price, and AnchorIndex stays -1 when there are no anchors. Any state other than
        /// Break or Touch becomes Below, and no detection returns null.
        /// </summary>
        static DiagResult ComputeDiagonalScreener(IList<CandleData> c)
        {
            DiagonalResistanceResult found = DiagonalResistanceDetector.Find(c, false);
            if (found == null) return null;
            var r = new DiagResult();
            r.Line = Math.Round(found.LineToday);
            r.Score = found.Score;
            r.Touches = found.Touches;
            r.Violations = found.Violations;
            r.AnchorIndex = found.Anchors != null && found.Anchors.Count > 0 ? found.Anchors[0].Index : -1;
            if (found.Anchors != null && found.Anchors.Count > 0)
            {
                r.AnchorDate = found.Anchors[0].Date;
                r.AnchorPrice = found.Anchors[0].Price;
            }
            if (found.State == DiagonalResistanceState.Break) r.State = DiagState.Break;
            else if (found.State == DiagonalResistanceState.Touch) r.State = DiagState.Touch;
            else r.State = DiagState.Below;
            return r;
        }

        /// <summary>
        /// These are percent thresholds compared with tcVp and postDrop. Below -6 with a drop of at
        /// least 8 enters the diagonal path, and -15 or lower enters the deep path.
        /// </summary>
        const decimal SLINE_TC = -6.0m, SLINE_DROP = 8.0m, SUPPORT_TC = -15.0m;
        /// <summary>
        /// These are ratio multipliers: a peak confirms at 98%, a crash exclusion starts at 1.8× or
        /// 1.35×, a ceiling needs a 6% lift, and DIAG_FAR marks a close as far below the line.
        /// </summary>
        const decimal PEAK_CONF = 0.98m, SPIKE_RATIO = 1.04m, HIGHS_TREND_THETA = -3.0m, REBOUND_PCT = 5.0m, HALF_MARGIN = 1.16m, CRASH_EXCL = 1.8m, FRESH_CRASH_EXCL = 1.35m, VSHAPE_UP20 = 15m, CEIL_LIFT = 0.06m, CEIL_OVERHEAD = 1.05m, FP_PEAK_OVER = 1.12m, DIAG_FAR = 0.9779m, MIDTERM_CONQ = 1.0378m, FPB_PEAK_EXIT = 0.92m, FPB_HOLD_PEAK_MIN = 1.03m;

        /// <summary>위반 없는 사선이 수평 저항보다 우선해야 하는지 판정.</summary>
        static bool ShouldPreferDiagonalOverHorizontal(DiagResult dg, decimal horizontal, CandleData today, bool isNewHigh, decimal tcVp, decimal postDrop)
        {
            if (dg == null || horizontal <= 0m || dg.Line <= 0m || dg.Violations > 0) return false;
            decimal diagGapPct = (horizontal / dg.Line - 1m) * 100m;
            decimal hClosePct = (today.Close / dg.Line - 1m) * 100m;
            decimal hHighPct  = (today.High  / dg.Line - 1m) * 100m;
            decimal hSlopePct = (today.Close / horizontal - 1m) * 100m;
            // On a new high, only a Break with large distances qualifies, such as 20% above both
            // lines with a score of at least 90.
            if (isNewHigh)
            {
                if (dg.State == DiagState.Break && hClosePct >= 20m && hSlopePct >= 20m && diagGapPct >= 3m && dg.Score >= 90)
                    return true;
                if (dg.State == DiagState.Break && dg.Touches >= 3 && hClosePct >= 6m && hSlopePct <= 0m && diagGapPct >= 3m && dg.Score >= 95d)
                    return true;
                return false;
            }
            // lowCross uses the same bounds as the diagonal-path entry. fallCross allows a
            // shallower pullback but needs a 15% drop. Both can hold, so both rule sets are tried
            // in turn.
            bool lowCross   = tcVp <= -6.0m  && postDrop >= 8.0m;
            bool fallCross  = tcVp <= -2m    && postDrop >= 15m;
            if (lowCross)
            {
                if (dg.State == DiagState.Touch       && hHighPct <= 3.0m && diagGapPct >= 2.3m && dg.Score >= 130d) return true;
                if (dg.State == DiagState.Break       && diagGapPct >= 2.3m && hClosePct >= 3.5m  && dg.Score >= 110d) return true;
                if (dg.State == DiagState.Break       && dg.Score >= 128d && diagGapPct >= 3.0m && hClosePct >= 1.4m && hSlopePct <= 0m) return true;
                if (dg.State == DiagState.Break       && dg.Touches <= 3 && diagGapPct >= 2.0m && diagGapPct <= 3.2m && hClosePct >= 1.4m && hClosePct <= 2.8m && hHighPct >= 3.5m && hHighPct <= 5.0m && dg.Score >= 105d) return true;
                if (dg.State == DiagState.Break       && dg.Score >= 150d && diagGapPct >= 3.5m && hSlopePct <= 0m) return true;
            }
            if (fallCross)
            {
                if (dg.State == DiagState.Break  && diagGapPct >= 7.5m && hClosePct >= 3m && hHighPct >= 5m  && dg.Score >= 125d) return true;
                if (dg.State == DiagState.Break  && diagGapPct >= 4m && diagGapPct <= 7m && hClosePct >= 6m && dg.Score >= 125d) return true;
            }
            return false;
        }

        static List<PivotPoint> BuildDescendingHull(IList<PivotPoint> extrema, int fromIndex, int toIndexExclusive, IList<CandleData> candles)
        {
            int n = candles.Count; var path = new List<PivotPoint>();
            PivotPoint first = null;
            foreach (var p in extrema) if (p.Kind == PivotKind.High && p.Index >= fromIndex && p.Index < toIndexExclusive && !IsSpikeBar(candles, p.Index, n)) { if (first == null || p.Price > first.Price) first = p; }
            if (first == null) return path;
            path.Add(first); decimal last = first.Price;
            foreach (var p in extrema) if (p.Kind == PivotKind.High && p.Index > first.Index && p.Index < toIndexExclusive && !IsSpikeBar(candles, p.Index, n) && p.Price < last * 0.999m) { path.Add(p); last = p.Price; }
            return path;
        }

        // 주변 ±SPIKE_K 봉 최고가보다 4% 이상 튄 단발 고점
        static bool IsSpikeBar(IList<CandleData> candles, int i, int n)
        {
            int lo = Math.Max(0, i - SPIKE_K), hi = Math.Min(n - 1, i + SPIKE_K);
            decimal nb = decimal.MinValue;
            for (int k = lo; k <= hi; k++) if (k != i && candles[k].High > nb) nb = candles[k].High;
            if (nb <= 0) return false;
            return candles[i].High / nb >= SPIKE_RATIO;
        }

        /// <summary>
        /// This uses pivot highs in the last 150 completed bars and returns recMax when there are
        /// none. A single top more than 5% above the highest of the highs below 95% of it is
        /// replaced by that lower high. The result is the highest pivot within 97–100.01% of the
        /// top, then snapped. For highs 11,000, 10,200, 10,150 and 9,900: 11,000 exceeds 10,710, so
        /// 10,200 is chosen.
        /// </summary>
        static decimal ComputeHorizontalResistance(IList<CandleData> candles, List<PivotPoint> extrema, decimal recMax, int hist)
        {
            int from = Math.Max(0, hist - SLINE_WIN);
            var hs = extrema.Where(p => p.Kind == PivotKind.High && p.Index >= from && p.Index < hist).Select(p => p.Price).ToList();
            if (hs.Count == 0) return recMax;
            decimal top = hs.Max();
            int nearTop = hs.Count(h => h >= top * PEAK_CONF);
            var lower = hs.Where(h => h < top * 0.95m).ToList();
            // 단독 돌출 고점이면 그 아래 고점군을 저항으로
            if (nearTop == 1 && lower.Count > 0 && top > lower.Max() * 1.05m)
                top = lower.Max();
            return SnapRound(hs.Where(h => h >= top * 0.97m && h <= top * 1.0001m).DefaultIfEmpty(top).Max(), extrema, hist);
        }

        /// <summary>
        /// This tries round steps from largest to smallest. It returns the first multiple within 2%
        /// of the level that at least two pivot highs lie within 1.5% of; otherwise it returns the
        /// level rounded. For example, 10,150 snaps to 10,000 if two pivot highs lie between 9,850
        /// and 10,150.
        /// </summary>
        static decimal SnapRound(decimal level, List<PivotPoint> extrema, int hist)
        {
            decimal[] stepsDesc = { 1000000m, 500000m, 100000m, 50000m, 10000m, 5000m, 1000m, 500m, 100m, 50m, 10m };
            var hs = extrema.Where(p => p.Kind == PivotKind.High && p.Index < hist).Select(p => p.Price).ToList();
            foreach (var step in stepsDesc)
            {
                if (step > level) continue;
                decimal mult = Math.Round(level / step) * step;
                if (mult <= 0) continue;
                if (Math.Abs(mult - level) / level <= 0.02m &&
                    hs.Count(h => Math.Abs(h - mult) / mult <= 0.015m) >= 2)
                    return mult;
            }
            return Math.Round(level);
        }

        // 라운드 가격 저항을 과거 최고 종가 위로 돌파
        static bool RoundCapBreak(IList<CandleData> candles, decimal R, decimal tc, int hist)
        {
            // A level counts as round when it is a multiple of 1,000 at or above 1,000, or a
            // multiple of 100 below that. The close must exceed both R and every earlier close.
            bool isRound = (R >= 1000m && R % 1000m == 0m) || (R < 1000m && R % 100m == 0m);
            if (!isRound) return false;
            decimal maxClose = decimal.MinValue;
            for (int i = 0; i < hist; i++) if (candles[i].Close > maxClose) maxClose = candles[i].Close;
            return tc > R && tc > maxClose;
        }

        /// <summary>
        /// The highest completed high must be no more than 5 bars old and at least 12% above R, one
        /// of the last 5 closes must be above R, and the earliest bar ever reaching 99% of R must
        /// be within 15 bars. On ties, the earliest peak is kept.
        /// </summary>
        static bool IsFreshPeakDescent(IList<CandleData> c, decimal R, int hist)
        {
            if (R <= 0m || hist < 2) return false;
            decimal peak = decimal.MinValue;
            int peakIdx = 0;
            for (int i = 0; i < hist; i++) if (c[i].High > peak) { peak = c[i].High; peakIdx = i; }
            if (hist - peakIdx > FP_AGE) return false;
            if (peak < R * FP_PEAK_OVER) return false;
            bool recentAbove = false;
            for (int i = Math.Max(0, hist - 5); i < hist; i++) if (c[i].Close > R) { recentAbove = true; break; }
            if (!recentAbove) return false;
            for (int i = 0; i < hist; i++)
                if (c[i].High >= R * 0.99m) return hist - i <= FP_CROSS_AGE;
            return false;
        }

        /// <summary>
        /// This checks only the five completed bars before today; today's own close is not
        /// considered.
        /// </summary>
        static bool RecentCloseAbove(IList<CandleData> c, decimal R, int hist)
        {
            if (R <= 0m || hist < 1) return false;
            for (int i = Math.Max(0, hist - 5); i < hist; i++) if (c[i].Close > R) return true;
            return false;
        }

        /// <summary>
        /// The line is interpolated between (AnchorIndex, AnchorPrice) and (hist, Line). With
        /// 12,000 at index 100 and 10,000 at 200, bar 195 gives 10,100, and a close must beat it by
        /// 0.1%.
        /// </summary>
        static bool RecentCloseAboveDiag(IList<CandleData> c, DiagResult dg, int hist)
        {
            if (dg == null || dg.AnchorIndex < 0 || hist <= dg.AnchorIndex) return false;
            for (int i = Math.Max(0, hist - 5); i < hist; i++)
            {
                decimal lineAt = dg.AnchorPrice + (dg.Line - dg.AnchorPrice) * (i - dg.AnchorIndex) / (hist - dg.AnchorIndex);
                if (lineAt > 0m && c[i].Close > lineAt * 1.001m) return true;
            }
            return false;
        }

        /// <summary>
        /// The count covers bars from 90 back to 6 back and stops early once it reaches 19.
        /// </summary>
        static bool LongAboveResidence(IList<CandleData> c, decimal R, int hist)
        {
            if (R <= 0m) return false;
            int cnt = 0;
            for (int i = Math.Max(0, hist - LONG_ABOVE_WIN); i < hist - 5; i++)
                if (c[i].Close > R && ++cnt >= LONG_ABOVE_CNT) return true;
            return false;
        }

        /// <summary>
        /// A single close more than 3.78% above R in bars 6–44 back is enough.
        /// </summary>
        static bool MidTermCloseAbove(IList<CandleData> c, decimal R, int hist)
        {
            if (R <= 0m) return false;
            for (int i = Math.Max(0, hist - MIDTERM_WIN); i < hist - 5; i++)
                if (c[i].Close > R * MIDTERM_CONQ) return true;
            return false;
        }

        /// <summary>최근 돌파한 수평 후보선 위에서 종가가 유지되는지. holdL = 유지선, holdAge = 돌파 후 경과 봉 수.</summary>
        static bool DetectBreakoutHold(IList<CandleData> c, int hist, out decimal holdL, out int holdAge)
        {
            holdL = 0m;
            holdAge = 0;
            // At least 30 completed bars are needed.
            if (hist < 30) return false;
            var today = c[hist];
            // A day closing 5% or more below its open cannot be a hold.
            if (today.Close <= today.Open * 0.95m) return false;
            HorizontalResistanceDetector.FindCoreWithCandidates(c, out List<HResCandidate> cands);
            if (cands == null) return false;
            double bestScore = double.MinValue;
            foreach (var cand in cands)
            {
                decimal lv = (decimal)cand.Level;
                // Today's close must lie above the candidate and at most 10% over it. For level
                // 10,000, that means a close in (10,000, 11,000].
                if (lv <= 0m || today.Close <= lv || today.Close > lv * 1.10m) continue;
                // The scan runs from the newest bar back over up to 15 bars. Every failed test
                // breaks out of the loop, so only the most recent crossing of each candidate is
                // judged. Starting at h ≥ 1 keeps c[h - 1] valid.
                for (int h = hist - 1; h >= Math.Max(1, hist - FPB_BRK_LOOK); h--)
                {
                    if (!(c[h].Close > lv && c[h - 1].Close <= lv)) continue;

                    // 돌파 전 10봉 중 70% 이상이 선 아래
                    int cnt = 0, below = 0;
                    for (int k = Math.Max(0, h - 10); k < h; k++) { cnt++; if (c[k].Close <= lv) below++; }
                    // At least 5 prior bars are needed, and 70% of them must close at the level or
                    // below; 7 of 10 passes.
                    if (cnt < 5 || below * 10 < cnt * 7) break;

                    // 돌파 전 120봉 안에서 선에 3회 이상 닿음
                    int touches = 0;
                    // The high must be within ±1.5% of the level.
                    for (int k = Math.Max(0, h - 120); k < h; k++) if (Math.Abs(c[k].High / lv - 1m) <= 0.015m) touches++;
                    if (touches < 3) break;

                    // 돌파 전 중기 구간에 선 위 종가가 없어야 함
                    bool priorAbove = false;
                    for (int k = Math.Max(0, h - MIDTERM_WIN); k < h; k++) if (c[k].Close > lv) { priorAbove = true; break; }
                    if (priorAbove) break;

                    // 돌파 이후 종가가 선 위 ~ +10% 이내 유지
                    bool held = true;
                    // Closes from the crossing up to yesterday must stay in (lv, 1.1·lv]. Today
                    // was already checked above.
                    for (int k = h + 1; k < hist; k++) if (c[k].Close <= lv || c[k].Close > lv * 1.10m) { held = false; break; }
                    if (!held) break;

                    decimal peak = 0m;
                    for (int k = h; k <= hist; k++) if (c[k].High > peak) peak = c[k].High;
                    // The high from the crossing to today must stay within 20% of the level. Among
                    // passing candidates, the one with the highest Score wins.
                    if (peak > lv * 1.20m || !(cand.Score > bestScore)) break;

                    bestScore = cand.Score;
                    holdL = lv;
                    holdAge = hist - h;
                    break;
                }
            }
            return holdL > 0m;
        }

        /// <summary>
        /// This looks for an upward crossing in the last 5 completed bars whose later high stays
        /// under 12% above R. Closes after it must hold above R, or today's close must be above R.
        /// At least 70% of the up to 10 prior closes must be at or below R, with at least 5 such
        /// bars.
        /// </summary>
        static bool IsFreshSelfBreakRetest(IList<CandleData> c, decimal R, int hist)
        {
            if (R <= 0m || hist < 2) return false;
            for (int a = Math.Max(1, hist - 5); a < hist; a++)
            {
                if (!(c[a].Close > R && c[a - 1].Close <= R)) continue;
                decimal peak = 0m;
                for (int i = a; i < hist; i++) if (c[i].High > peak) peak = c[i].High;
                if (peak >= R * 1.12m) continue;
                bool held = true;
                for (int i = a + 1; i < hist; i++) if (c[i].Close <= R) { held = false; break; }
                if (!held && c[hist].Close <= R) continue;
                int cnt = 0, below = 0;
                for (int i = Math.Max(0, a - 10); i < a; i++) { cnt++; if (c[i].Close <= R) below++; }
                if (cnt >= 5 && below * 10 >= cnt * 7) return true;
            }
            return false;
        }

        /// <summary>
        /// The peak must be no more than 5 bars old and yesterday must close above R. The fast path
        /// needs a peak at least 12% above R and today's close at 92% of the peak or less; with R
        /// 10,000 and peak 11,500, that is a close of 10,580 or less.
        /// </summary>
        static bool IsFreshPeakDescentBreak(IList<CandleData> c, decimal R, int hist, decimal tc)
        {
            if (R <= 0m || hist < 2) return false;
            decimal peak = decimal.MinValue;
            int peakIdx = 0;
            for (int i = 0; i < hist; i++) if (c[i].High > peak) { peak = c[i].High; peakIdx = i; }
            if (hist - peakIdx > FP_AGE) return false;
            if (c[hist - 1].Close <= R) return false;
            if (peak >= R * FP_PEAK_OVER && tc <= peak * FPB_PEAK_EXIT) return true;
            if (hist - peakIdx < 2) return false;
            if (tc <= R) return false;
            if (peak < R * FPB_HOLD_PEAK_MIN) return false;
            if (tc >= peak) return false;
            // Otherwise, an upward crossing in the last 15 bars, at or before the peak and
            // preceded by 70% closes strictly below R, confirms the break.
            for (int e = Math.Max(1, hist - FPB_BRK_LOOK); e < hist; e++)
            {
                if (c[e].Close > R && c[e - 1].Close <= R && e <= peakIdx)
                {
                    int cnt = 0, below = 0;
                    for (int i = Math.Max(0, e - 10); i < e; i++) { cnt++; if (c[i].Close < R) below++; }
                    if (cnt >= 5 && below * 10 >= cnt * 7) return true;
                }
            }
            return false;
        }

        /// <summary>과거 고점(또는 더 잘 맞는 인근 저점)이 지지로 바뀐 뒤 되돌림 테스트 중인지. level = 지지선.</summary>
        static bool DetectSupportThrowback(IList<CandleData> candles, List<PivotPoint> extrema, decimal recMax, CandleData today, int hist, out decimal level, bool freshDescent = false)
        {
            // Candidate highs must be more than 8% below recMax, with today's low no more than 2%
            // above them and today's close between 95% and 105% of them (110% for a fresh
            // descent). The one closest to the close is chosen.
            level = 0m;
            int from = Math.Max(0, hist - SLINE_WIN);
            decimal closeCap = freshDescent ? 1.10m : 1.05m;
            var highs = extrema.Where(p => p.Kind == PivotKind.High && p.Index >= from && p.Index < hist)
                               .Select(p => p.Price)
                               .Where(h => h < recMax * 0.92m && today.Low <= h * 1.02m && today.Close >= h * 0.95m && today.Close <= h * closeCap)
                               .ToList();
            if (highs.Count == 0) return false;
            decimal support = highs.OrderBy(h => Math.Abs(h - today.Close)).First();
            int baseFit = SupportLineFit(candles, from, hist, support);
            decimal bestLow = 0m;
            // A low replaces the high only if it scores at least 6 fit points more. Ties with the
            // current best go to the later low in extrema order.
            int bestFit = baseFit + SUPPORT_FIT_MARGIN;
            foreach (var p in extrema)
            {
                if (p.Kind == PivotKind.Low && p.Index >= from && p.Index < hist)
                {
                    decimal lv = p.Price;
                    // Lows are considered only between 4.5% below and 0.5% above the chosen high.
                    if (lv < support * 0.955m || lv > support * 1.005m) continue;
                    if (today.Low <= lv * 1.02m && today.Close >= lv * 0.95m && today.Close <= lv * 1.05m)
                    {
                        int fit = SupportLineFit(candles, from, hist, lv);
                        if (fit >= bestFit) { bestFit = fit; bestLow = lv; }
                    }
                }
            }
            if (bestLow > 0m) support = bestLow;

            int firstAbove = -1;
            // There must have been a close more than 3% above support in the window; otherwise it
            // never acted as a floor.
            for (int i = from; i < hist; i++) if (candles[i].Close > support * 1.03m) { firstAbove = i; break; }
            if (firstAbove < 0) return false;
            int start = Math.Max(0, hist - 20);
            // A fresh descent counts only from that first strong close and needs at least 3 bars.
            if (freshDescent)
            {
                start = Math.Max(start, firstAbove);
                if (hist - start < 3) return false;
            }
            int span = hist - start;
            int above = 0;
            for (int i = start; i < hist; i++) if (candles[i].Close > support) above++;
            // At least 60% of closes must be above support; over 20 bars, that means 12.
            if (span <= 0 || above * 10 < span * 6) return false;
            if (!freshDescent)
            {
                // 중기 구간에서 선 아래 연속 4봉 이상 이탈이 있었으면 지지 아님
                int scanFrom = Math.Max(from, hist - MIDTERM_WIN);
                int firstIdx = -1, lastIdx = -1;
                for (int i = scanFrom; i < hist; i++)
                {
                    if (candles[i].Close > support)
                    {
                        if (firstIdx < 0) firstIdx = i;
                        lastIdx = i;
                    }
                }
                if (firstIdx >= 0)
                {
                    int run = 0, maxRun = 0;
                    for (int i = firstIdx; i <= lastIdx; i++)
                    {
                        if (candles[i].Close > support) run = 0;
                        else { run++; if (run > maxRun) maxRun = run; }
                    }
                    if (maxRun >= 4) return false;
                }
            }
            // The returned level is snapped to a round price when pivot highs support one.
            level = SnapRound(support, extrema, hist);
            return true;
        }

        // 선 근처(±1.5%) 고가/저가 접촉 수 - 관통 봉 수 × 2
        static int SupportLineFit(IList<CandleData> candles, int from, int hist, decimal L)
        {
            // A non-positive level returns int.MinValue. Each bar can add two hits, and a cut is a
            // bar spanning the whole ±1.5% band without touching it. For example, 6 hits and 1 cut
            // give 4.
            if (L <= 0m) return int.MinValue;
            int hits = 0, cuts = 0;
            for (int i = from; i < hist; i++)
            {
                var bar = candles[i];
                bool highHit = Math.Abs(bar.High / L - 1m) <= 0.015m;
                bool lowHit = Math.Abs(bar.Low / L - 1m) <= 0.015m;
                if (highHit) hits++;
                if (lowHit) hits++;
                if (!highHit && !lowHit && bar.Low < L * 0.985m && bar.High > L * 1.015m) cuts++;
            }
            return hits - cuts * 2;
        }

        static bool IsExcluded(IList<CandleData> c, int hist, decimal tc, out string why)
        {
            why = "";
            // A non-positive close skips all exclusions.
            if (tc <= 0m) return false;
            decimal peak = decimal.MinValue;
            int peakIdx = 0;
            // This peak includes today's bar, unlike most scans in this class.
            for (int i = 0; i <= hist; i++) if (c[i].High > peak) { peak = c[i].High; peakIdx = i; }
            // E3폭락 applies when the peak is at least 1.8× the close; for example, a peak of 18,000
            // with a close of 10,000.
            if (peak / tc >= CRASH_EXCL) { why = "E3폭락"; return true; }
            // 신선폭락 needs a peak at least 1.35× the close that is no more than 40 bars old.
            if (peak / tc >= FRESH_CRASH_EXCL && hist - peakIdx <= FRESH_CRASH_AGE) { why = "신선폭락"; return true; }
            int from = Math.Max(0, hist - NEWLOW_WIN);
            int span = hist - from;
            // E2신저가 needs at least 20 bars in the 30-bar window, all but at most one high above
            // today's close, and at least half of the last 60 completed closes above it.
            if (span >= 20)
            {
                int highAbove = 0;
                for (int i = from; i < hist; i++) if (c[i].High > tc) highAbove++;
                int from60 = Math.Max(0, hist - 60);
                int span60 = hist - from60;
                int closeAbove = 0;
                for (int i = from60; i < hist; i++) if (c[i].Close > tc) closeAbove++;
                if (highAbove >= span - 1 && closeAbove >= span60 / 2) { why = "E2신저가"; return true; }
            }
            return false;
        }

        static JudgeResult Make(string label, PatternFamily fam, decimal res, string note)
        {
            return new JudgeResult { Label = label, Family = fam, Resistance = res, Note = note };
        }

        /// <summary>
        /// Score, Touches and Violations come from the screener. An AnchorIndex of -1 makes
        /// RecentCloseAboveDiag return false.
        /// </summary>
        sealed class DiagResult
        {
            public DiagState State; public decimal Line;
            public double Score; public int Touches, Violations;
            public DateTime AnchorDate; public decimal AnchorPrice;
            public int AnchorIndex = -1;
        }
        /// <summary>
        /// None appears only in freshly built results. ComputeDiagonalScreener never returns None.
        /// </summary>
        enum DiagState { None, Break, Touch, Below }
    }
}
