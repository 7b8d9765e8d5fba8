/*
 * Picks one horizontal resistance price from a daily candle series, treating the last candle as
 * today and every earlier candle as history. Candidate levels are gathered from highs, closes and
 * price clusters, widened with nearby round multiples, and each is scored on its touches,
 * roundness, distance from today's close, position against the current trend high, age, and closes
 * or highs above it. The top score goes through a chain of rescue rules, an optional lift toward a
 * spike-filtered ceiling, a round-number representative snap, and then five Prefer* adjustments in
 * a fixed order, each taking the previous result. Trace and DisableTestedPeak are static and
 * shared by every caller; DisableTestedPeak skips all five Prefer* adjustments.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace HEALER
{
    /// <summary>
    /// 수평 저항선 탐지: 일봉에서 후보 가격대를 모아 채점하고,
    /// 구조 보정(rescue) 및 사후 보정 규칙으로 최종 저항선을 고른다.
    /// </summary>
    public static class HorizontalResistanceDetector
    {
        // 디버그: 후보 채점 추적 출력(운영 중엔 null)
        public static Action<string> Trace;
        /// <summary>
        /// Copies Trace into a local before the null check, so a reset of the shared delegate to
        /// null between the check and the call cannot lead to a null invocation.
        /// </summary>
        private static void T(string msg) { var tr = Trace; if (tr != null) tr(msg); }
        // true = 최종 선정 이후의 사후 보정(Prefer* 규칙) 을 모두 건너뛴다. 기본값은 false.
        public static bool DisableTestedPeak = false;
        /// <summary>
        /// Used both for counting touches and for grouping nearby prices; for a level of 10,000 a
        /// high or close between 9,700 and 10,300 counts.
        /// </summary>
        private const double TOUCH_TOLERANCE = 0.03;     // 후보 접촉(close/wick) 허용 대칭폭(±3%)
        /// <summary>
        /// The reach-up zone runs from 95% to 101% of the spike-filtered ceiling; with a ceiling of
        /// 10,000 that is 9,500 to 10,100. The 0.95 also serves as the crash-day close/open cutoff,
        /// and 1.01 as the blowout open cap.
        /// </summary>
        private const double REACH_ZONE_LO = 0.95;       // 회복선 하한(ceil 대비)
        private const double REACH_ZONE_HI = 1.01;       // 회복선 상한
        /// <summary>
        /// The wider fallback zone starts at 92% of the ceiling. Its 3% minimum lift is also the
        /// minimum distance of a blowout shelf above the selection.
        /// </summary>
        private const double REACH_EXT_LO = 0.92;        // ext 분기: ceil의 92%+ (회복선보다 넓음)
        private const double REACH_EXT_MIN_LIFT = 1.03;  // ext 분기: 현재 선택 대비 3%+ 상승 요구
        private const int REACH_MIN_TOUCH = 3;           // 회복 후보 접촉수 하한
        private const int REACH_MIN_LH = 2;              // 회복 후보 local-high 접촉 최저
        private const int REACH_HIGH_WIN = 120;
        /// <summary>
        /// Also used as the minimum number of bars from a trough to the end for a trend start, and
        /// as the maximum bars since the 120-bar high in the crash-day rule.
        /// </summary>
        private const int REACH_AGE_MAX = 15;            // 회복 선정 허용 최대 age
        private const int REACH_MIN_EPISODE = 2;         // 회복 분기 최소 에피소드
        /// <summary>
        /// The cluster-top rule runs only when the selection was last reached at least this many
        /// bars ago, or never.
        /// </summary>
        private const int CLUST_STALE_REACH = 120;       // 직전 도달 이후 경과 일수 한도
        private const int CLUST_WIN = 40;                // 최근 클러스터 창
        private const int CLUST_MIN = 4;                 // 최근 창 근접구간(±2%) 접촉 최소 수

        // 외부 호출 진입점.
        public static decimal? FindHorizontalResistance(IList<CandleData> candles)
        {
            // The candidate list is only needed by FindCoreWithCandidates; here only the chosen
            // level is used.
            List<HResCandidate> allCands;
            double? chosen = FindCore(candles, out allCands);
            if (chosen == null) return null;
            // decimal Math.Round without a mode rounds half to even, so a chosen level of 10,000.5
            // becomes 10,000.
            return Math.Round((decimal)chosen.Value);
        }

        // 현재 가격 수에 따른 round base.
        private static int[] RoundBases(double price)
        {
            // Round-number bases grow with the price tier; for example 7,500 falls in the second
            // tier and gets bases 50, 100, 500 and 1,000.
            if (price < 3000) return new[] { 10, 50, 100 };
            if (price < 10000) return new[] { 50, 100, 500, 1000 };
            if (price < 50000) return new[] { 100, 500, 1000, 5000 };
            if (price < 200000) return new[] { 500, 1000, 5000, 10000 };
            if (price < 500000) return new[] { 1000, 5000, 10000, 50000 };
            return new[] { 1000, 5000, 10000, 50000, 100000 };
        }

        // 가격이 얼마나 "둥근가". 숫자 하나로 정리
        private static double RoundStrength(double level)
        {
            // The table is checked from the largest divisor down, so the first one that divides
            // the level sets the score: 15,000 is not a multiple of 100,000, 50,000 or 10,000 but
            // is one of 5,000, giving 3.0; 250 scores 0.4; fractional levels score 0.
            var table = new (long v, double s)[]
            {
                (100_000, 6.0), (50_000, 5.0), (10_000, 4.0), (5_000, 3.0),
                (1_000, 2.0), (500, 1.2), (100, 0.7), (50, 0.4),
            };
            foreach (var (v, s) in table)
                if (level % v == 0) return s;
            return 0.0;
        }

        /// <summary>
        /// Adds the value itself plus the floor, nearest and ceiling multiple of each base that
        /// lies within ±4% of it; the set drops duplicates. For 7,480 this adds 7,480, 7,450, 7,500
        /// and 7,400, while 7,000 and 8,000 lie more than 4% away and are skipped.
        /// </summary>
        private static void AddRoundedLevels(HashSet<double> levels, double value, double window = 0.04)
        {
            if (value <= 0) return;
            levels.Add(Math.Round(value, 4));
            foreach (int b in RoundBases(value))
            {
                double[] raw = { Math.Floor(value / b) * b, Math.Round(value / b, MidpointRounding.ToEven) * b, Math.Ceiling(value / b) * b };
                foreach (double x in raw)
                    if (x > 0 && Math.Abs(x / value - 1.0) <= window) levels.Add(x);
            }
        }

        // 현재 추세의 시작점: 누적 고점 대비 저가가 15% 이상 빠진 뒤 형성된 골짜기.
        // 골짜기 이후 15봉 이상 지났을 때만 새 추세 시작으로 인정한다.
        private static int DetectCurrentTrendStart(IList<CandleData> past)
        {
            // With fewer than 40 past bars, the whole history is treated as the current trend.
            if (past.Count < CLUST_WIN) return 0;
            double runHigh = (double)past[0].High;
            int runHighIdx = 0;
            const double dropRatio = 0.15;      // 고점 대비 저가 -15%
            const double recoverRatio = 1.08;   // 골짜기 대비 종가 +8%
            int trendStart = -1;
            for (int i = 0; i < past.Count; i++)
            {
                if ((double)past[i].High > runHigh) { runHigh = (double)past[i].High; runHighIdx = i; }
                // A drop qualifies when a low is at least 15% under the running high and at least
                // 5 bars after it; with a running high of 10,000, a low of 8,500 qualifies.
                if ((double)past[i].Low / runHigh - 1.0 <= -dropRatio && i - runHighIdx >= 5)
                {
                    int trough = i; double tv = (double)past[i].Low;
                    // Follows lower lows for up to 59 bars and stops once 10 bars have passed
                    // since the lowest low and a close is at least 8% above it; with a trough of
                    // 8,000, a close of 8,640 ten bars later ends the scan.
                    for (int k = i + 1; k < past.Count && k < i + 60; k++)
                    {
                        if ((double)past[k].Low < tv) { tv = (double)past[k].Low; trough = k; }
                        if (k - trough >= 10 && (double)past[k].Close >= tv * recoverRatio) break;
                    }
                    trendStart = trough;
                    // Restarting the running high at the trough bar measures the next drop from
                    // the new leg; the loop's increment then resumes scanning at the bar after the
                    // trough.
                    runHigh = (double)past[trough].High; runHighIdx = trough;
                    i = trough; // 골짜기 이후부터 재스캔
                }
            }
            // The last trough found is accepted only if at least 15 bars run from it to the end of
            // the history; otherwise index 0 is returned and the whole history counts as the
            // trend.
            if (trendStart >= 0 && past.Count - trendStart >= REACH_AGE_MAX) return trendStart;
            return 0;
        }

        /// <summary>
        /// A bar is a local high when its high is at least the highest high of the five-bar window
        /// around it, clipped at both ends; ties count, so every bar of a flat run of equal highs
        /// is marked.
        /// </summary>
        private static HashSet<int> LocalHighIndices(IList<CandleData> past)
        {
            var local = new HashSet<int>();
            int n = past.Count;
            for (int i = 0; i < n; i++)
            {
                int lo = Math.Max(0, i - 2), hi = Math.Min(n, i + 3);
                double mx = double.MinValue;
                for (int j = lo; j < hi; j++) if ((double)past[j].High > mx) mx = (double)past[j].High;
                if ((double)past[i].High >= mx) local.Add(i); // 동률 포함 local high
            }
            return local;
        }

        /// <summary>
        /// Returns the longest run of consecutive bars whose highs all stay within ±3.5% of the
        /// level; any bar outside the band resets the run.
        /// </summary>
        private static int MaxPeakRun(IList<CandleData> past, double level, double window = 0.035)
        {
            int best = 0, run = 0;
            foreach (var p in past)
            {
                if (Math.Abs((double)p.High / level - 1.0) <= window) { run++; if (run > best) best = run; }
                else run = 0;
            }
            return best;
        }

        /// <summary>
        /// Expects ascending indices; a touch more than 20 bars after the previous touch starts a
        /// new episode. For touches 5, 10, 40, 55 and 90 the result is 3 (at 5, 40 and 90). The
        /// -999 start makes the first touch count, and an empty list gives 0.
        /// </summary>
        private static int TouchEpisodeCount(List<int> touchIdx, int gap = 20)
        {
            int episodes = 0; int lastIdx = -999;
            foreach (int idx in touchIdx)
            { if (idx - lastIdx > gap) episodes++; lastIdx = idx; }
            return episodes;
        }

        /// <summary>
        /// Sorts a copy, averages the two middle values for an even count, and returns 0 for an
        /// empty list.
        /// </summary>
        private static double Median(List<double> xs) { var s = xs.OrderBy(v => v).ToList(); int n = s.Count; if (n == 0) return 0; return n % 2 == 1 ? s[n / 2] : (s[n / 2 - 1] + s[n / 2]) / 2.0; }

        /// <summary>
        /// Derives the today/history split, trend start and local highs the same way FindCore does,
        /// so the candidate set matches the windows used in scoring.
        /// </summary>
        private static HashSet<double> CandidateLevels(IList<CandleData> candles)
        {
            var realToday = candles[candles.Count - 1];
            var past = new List<CandleData>(candles.Take(candles.Count - 1));
            int trendStart = DetectCurrentTrendStart(past);
            var localIdx = LocalHighIndices(past);
            var cands = new HashSet<double>();
            double trendHigh = double.MinValue;
            double recentHigh = double.MinValue;
            // 현재 추세 고점과 표본 전체 고점
            {
                double tr2 = double.MinValue, rc2 = double.MinValue;
                for (int i = trendStart; i < past.Count; i++) { if ((double)past[i].High > tr2) tr2 = (double)past[i].High; }
                for (int i = 0; i < past.Count; i++) { if ((double)past[i].High > rc2) rc2 = (double)past[i].High; }
                trendHigh = tr2; recentHigh = rc2;
            }
            // Seeds with the trend high, the all-history high, and today's high and close, each
            // widened with round multiples.
            var raw = new[] { trendHigh, recentHigh, (double)realToday.High, (double)realToday.Close };
            foreach (double x in raw) AddRoundedLevels(cands, x);
            // 국소 고점 날과 최근 260봉의 고가·종가를 후보로 수집
            for (int i = 0; i < past.Count; i++)
            {
                // Local-high bars from anywhere in the history and every bar of the last 260
                // contribute their high and close.
                if (localIdx.Contains(i) || i >= past.Count - 260) { AddRoundedLevels(cands, (double)past[i].High); AddRoundedLevels(cands, (double)past[i].Close); }
            }
            // 근접(±3%) 가격 조각들의 min/median/max 을 후보로
            var highClosePts = new SortedSet<double>();
            for (int i = 0; i < past.Count; i++)
            {
                if (localIdx.Contains(i) || i >= past.Count - 260) { highClosePts.Add((double)past[i].High); highClosePts.Add((double)past[i].Close); }
            }
            // The sorted set removes equal prices before clustering.
            var hcList = highClosePts.ToList();
            foreach (double v in hcList)
            {
                // Each point's cluster is every point within ±3% of it, including itself, so a
                // count below 2 means an isolated price. Points 9,800, 10,000 and 10,250 around
                // 10,000 add 9,800, 10,000 and 10,250 as min, median and max, each widened with
                // round multiples.
                var cluster = hcList.Where(x => Math.Abs(x / v - 1.0) <= TOUCH_TOLERANCE).ToList();
                if (cluster.Count < 2) continue;
                foreach (var mv in new[] { cluster.Min(), Median(cluster), cluster.Max() }) AddRoundedLevels(cands, mv);
            }
            return cands;
        }

        private static double? FindCore(IList<CandleData> candles, out List<HResCandidate> candidates)
        {
            candidates = new List<HResCandidate>();
            // Fewer than 20 candles yields no level and an empty candidate list.
            if (candles.Count < 20) return null;
            var realToday = candles[candles.Count - 1];
            var past = new List<CandleData>(candles.Take(candles.Count - 1));
            int trendStart = DetectCurrentTrendStart(past);
            var localIdx = LocalHighIndices(past);
            double trendHigh = double.MinValue, recentHigh = double.MinValue;
            for (int i = trendStart; i < past.Count; i++) { if ((double)past[i].High > trendHigh) trendHigh = (double)past[i].High; }
            for (int i = 0; i < past.Count; i++) { if ((double)past[i].High > recentHigh) recentHigh = (double)past[i].High; }
            // Recent touches and violations use the last 160 history bars.
            int recentStart = Math.Max(0, past.Count - 160);
            // 후보 채점
            {
                foreach (double p in CandidateLevels(candles))
                {
                    // A close of 9,800 against a level of 10,000 gives -0.02.
                    double closeDist = (double)realToday.Close / p - 1.0; // +면 이미 돌파(close above level), -면 미도달 거리
                    double highDist = (double)realToday.High / p - 1.0;
                    // With a close of 10,000, only levels from about 7,246 to 13,333 are kept; a
                    // level more than a third above today's high is also dropped.
                    if (closeDist < -0.25 || closeDist > 0.38) continue;   // 현재가에서 너무 먼 후보 제외
                    if (highDist < -0.25) continue;
                    var touchIdx = new List<int>(); int localHighTouches = 0, exactTouches = 0, closeCapTouches = 0, rejectionTouches = 0, recentTouch = 0, trendTouch = 0;
                    for (int i = 0; i < past.Count; i++)
                    {
                        var c = past[i];
                        // A history bar touches the level when its high or its close lies within
                        // ±3%; all touch counters below count only such bars.
                        bool wickTouch = Math.Abs((double)c.High / p - 1.0) <= TOUCH_TOLERANCE;   // 심지/종가 ±3% 터치
                        bool closeTouch = Math.Abs((double)c.Close / p - 1.0) <= TOUCH_TOLERANCE;
                        if (!(wickTouch || closeTouch)) continue;
                        touchIdx.Add(i);
                        if (i >= recentStart) recentTouch++;
                        if (i >= trendStart) trendTouch++;
                        if (localIdx.Contains(i)) localHighTouches++;
                        // A touch is exact when the high or close is within 0.15% of the level,
                        // with at least 1 unit of slack: ±15 at 10,000 and ±1 at 500.
                        if (Math.Abs((double)c.High - p) <= Math.Max(1.0, p * 0.0015) || Math.Abs((double)c.Close - p) <= Math.Max(1.0, p * 0.0015)) exactTouches++;
                        // High 가 후보에 닿았으나 close 가 후보 근처 이하에서 마감한 날은 rejection 으로 센다.
                        if ((double)c.High >= p * 0.985 && (double)c.Close <= p * 1.025) rejectionTouches++;
                        // Closes within ±1.5% count as close-cap touches.
                        if (Math.Abs((double)c.Close / p - 1.0) <= 0.015) closeCapTouches++;
                    }

                    // At least two touches are needed before the touch spacing is checked.
                    if (touchIdx.Count < 2) continue;
                    // 3일 이내 연속 터치는 한 번으로 묶는다
                    var separatedTouches = new List<int>(); int lastSeparated = -999;
                    // A touch is kept only if it comes at least 3 bars after the last kept touch,
                    // so touches at 10, 11, 12, 13 and 20 keep 10, 13 and 20.
                    foreach (int i in touchIdx) { if (i - lastSeparated >= 3) { separatedTouches.Add(i); lastSeparated = i; } }
                    if (separatedTouches.Count < 2) continue;
                    int touchEpisodes = TouchEpisodeCount(touchIdx);
                    int peakRun = MaxPeakRun(past, p);
                    // Age is the number of bars since the last touch; 0 means the final history
                    // bar touched.
                    int age = past.Count - 1 - touchIdx[touchIdx.Count - 1];
                    // Falls back to a ratio of 1.0 if the trend high is exactly zero.
                    double ratio = trendHigh != 0 ? p / trendHigh : 1.0;
                    // True when the level lies between today's open and close, whichever of them
                    // is higher.
                    bool withinBody = Math.Min((double)realToday.Open, (double)realToday.Close) <= p && p <= Math.Max((double)realToday.Open, (double)realToday.Close);

                    var breakdown = new List<KeyValuePair<string, double>>();
                    double score = 0;
                    // Each score part is summed and also recorded by name in the candidate's
                    // breakdown.
                    Action<string, double> add = (name, val) => { score += val; breakdown.Add(new KeyValuePair<string, double>(name, val)); };
                    // Each count is capped before weighting; 10 separated touches give 8 × 2.2 =
                    // 17.6.
                    add("separated_touches", Math.Min(separatedTouches.Count, 8) * 2.2);
                    add("recent_touches", Math.Min(recentTouch, 12) * 0.8);
                    add("trend_touches", Math.Min(trendTouch, 12) * 0.7);
                    add("local_high_touches", Math.Min(localHighTouches, 8) * 2.8);
                    add("exact_touches", Math.Min(exactTouches, 6) * 1.3);
                    add("rejection_touches", Math.Min(rejectionTouches, 10) * 0.8);
                    add("close_cap_touches", Math.Min(closeCapTouches, 6) * 1.0);
                    add("round_strength", RoundStrength(p) * 2.6);
                    if (withinBody) add("body_cross", 10);
                    // Closeness score: a close distance of -0.02 gives 9 − 1.2 = 7.8, 0.08 gives 8
                    // − 0.6 = 7.4, and 0.20 gives 6 − 0.8 = 5.2; levels more than about 5% above
                    // the close, or distances above 0.28, get a flat 2.
                    if (-0.05 <= closeDist && closeDist < 0.03) add("close_distance", 9.0 - Math.Abs(closeDist) * 60);
                    else if (0.03 <= closeDist && closeDist <= 0.12) add("close_distance", 8.0 - (closeDist - 0.03) * 12);
                    else if (0.12 < closeDist && closeDist <= 0.28) add("close_distance", 6.0 - (closeDist - 0.12) * 10);
                    else add("close_distance", 2.0);

                    // 후보가 현재 추세고점에 가까울수록 보상하고,
                    // 추세고점보다 크게 낮으면 감점한다.
                    if (ratio >= 0.97 && ratio <= 1.04) add("trend_ratio", 28.0);
                    else if (ratio >= 0.94 && ratio < 0.97) add("trend_ratio", 18.0);
                    else if (ratio >= 0.90 && ratio < 0.94) add("trend_ratio", 7.0);
                    else if (ratio < 0.90) add("trend_ratio", -Math.Min(30.0, (0.90 - ratio) * 120.0));
                    else if (ratio > 1.04 && ratio <= 1.10) add("trend_ratio", 8.0);

                    // trendRatio 0.94+ 이고 roundStrength 가 강한(≥2) 후보 보강.
                    if (ratio >= 0.94 && ratio <= 1.06 && RoundStrength(p) >= 2) add("major_round_near_trend_high", 8.0);

                    // A bonus applies when the level is within 3.5% of the highest high of the
                    // whole history.
                    if (Math.Abs(p / recentHigh - 1.0) <= 0.035) add("near_all_high", 5.0);
                    // Touched within 10 bars adds 5, within 40 adds 3, 41 to 160 adds nothing, and
                    // older than 160 costs 4.
                    if (age <= 10) add("age", 5.0); else if (age <= 40) add("age", 3.0); else if (age > 160) add("age", -4.0);

                    // For a level of 10,000, closes above 10,350 count as close violations and
                    // highs above 10,800 as high violations; the recent count uses the last 160
                    // bars, the other two start at the trend start.
                    int recentViol = 0, allCloseViol = 0, allHighViol = 0;
                    for (int i = recentStart; i < past.Count; i++) { if ((double)past[i].Close > p * 1.035) recentViol++; }
                    for (int i = trendStart; i < past.Count; i++) { if ((double)past[i].Close > p * 1.035) allCloseViol++; }
                    for (int i = trendStart; i < past.Count; i++) { if ((double)past[i].High > p * 1.08) allHighViol++; }
                    add("recent_violations", -Math.Min(recentViol, 20) * 2.5);
                    add("trend_violations", -Math.Min(allCloseViol, 20) * 1.2);
                    add("high_violations", -Math.Min(allHighViol, 20) * 0.7);

                    // TouchCount stores the spaced touches, not the raw touch count.
                    candidates.Add(new HResCandidate {
                        Level = p, Score = score, RatioToTrendHigh = ratio,
                        TouchCount = separatedTouches.Count, EpisodeCount = touchEpisodes,
                        LocalHighTouches = localHighTouches, ExactTouches = exactTouches, RejectionTouches = rejectionTouches,
                        PeakRun = peakRun, Age = age,
                        CloseDistance = closeDist, Breakdown = breakdown,
                    });
                }
            }
            if (candidates.Count == 0) return null;
            // Sorting by score and then by higher level puts the top at index 0, which
            // SelectWithRescue reads.
            candidates = candidates.OrderByDescending(c => c.Score).ThenByDescending(c => c.Level).ToList();
            double selected = SelectWithRescue(candidates);
            // 회복: 스파이크를 제외한 최근 천장(ceil) 아래에서 멈춘 날, 천장 부근의 반복 접촉 후보로 끌어올린다.
            double ceil = SpikeRobustCeiling(past);
            bool ceilingLifted = false;
            // The selection is a Level taken from this list, so exact equality finds its record.
            var selCand = candidates.FirstOrDefault(x => x.Level == selected);
            // An anchored line, with the close within ±1.5%, five or more spaced touches and three
            // or more local-high touches, is never lifted.
            bool selAnchored = selCand != null && Math.Abs(selCand.CloseDistance) <= 0.015 && selCand.TouchCount >= 5 && selCand.LocalHighTouches >= 3;
            // The lift is tried only when today's close is more than 3% below the ceiling.
            if (!selAnchored && ceil > 0 && (double)realToday.Close < ceil * 0.97)
            {
                double freshMax = 0;
                // The highest high of the last 90 history bars caps reach candidates at 100.5% of
                // it, so the lifted level does not sit above what recent price reached.
                for (int i = Math.Max(0, past.Count - 90); i < past.Count; i++) { if ((double)past[i].High > freshMax) freshMax = (double)past[i].High; }
                // With a ceiling of 10,000 the zone is 9,500 to 10,100, and a candidate also needs
                // enough touches, local highs and episodes plus a touch within the last 15 bars.
                var reachCands = candidates.Where(c => ceil * REACH_ZONE_LO <= c.Level && c.Level <= ceil * REACH_ZONE_HI
                    && (freshMax <= 0 || c.Level <= freshMax * 1.005)
                    && c.TouchCount >= REACH_MIN_TOUCH && c.LocalHighTouches >= REACH_MIN_LH && c.EpisodeCount >= REACH_MIN_EPISODE
                    && c.Age <= REACH_AGE_MAX).ToList();
                if (reachCands.Count > 0)
                {
                    // The highest qualifying level wins, with score breaking ties. No minimum lift
                    // is checked here, so a selection above 101% of the ceiling is replaced by a
                    // lower level.
                    double up = reachCands.OrderByDescending(c => c.Level).ThenByDescending(c => c.Score).First().Level;
                    T($"reachup {selected:0}→{up:0} (ceil {ceil:0})");
                    selected = up; ceilingLifted = true;
                }
                else
                {
                    // ext 분기: 더 넓은 구간, 에피소드 1회라도 접촉이 충분하면 허용
                    var extCands = candidates.Where(c => ceil * REACH_EXT_LO <= c.Level && c.Level <= ceil * REACH_ZONE_HI
                        && (freshMax <= 0 || c.Level <= freshMax * 1.005)
                        && c.TouchCount >= REACH_MIN_TOUCH && c.LocalHighTouches >= REACH_MIN_LH
                        && (c.EpisodeCount >= REACH_MIN_EPISODE || (c.LocalHighTouches >= 3 && c.TouchCount >= 5))
                        && c.Age <= REACH_AGE_MAX).ToList();
                    if (extCands.Count > 0)
                    {
                        double up = extCands.OrderByDescending(c => c.Level).ThenByDescending(c => c.Score).First().Level;
                        // The fallback applies only with at least a 3% gain; a selection of 9,000
                        // needs 9,270 or more.
                        if (up >= selected * REACH_EXT_MIN_LIFT)
                        {
                            T($"reachup-ext {selected:0}→{up:0} (ceil {ceil:0})");
                            selected = up; ceilingLifted = true;
                        }
                    }
                }
            }
            // Each step takes the previous step's result, so changing the order changes which rule
            // sees which level.
            selected = SelectHumanRepresentative(selected, candidates, ceilingLifted);
            selected = PreferRecentClusterTop(selected, candidates, realToday, past);
            selected = PreferTestedOverheadPeak(selected, candidates, realToday);
            selected = PreferBlowoutShelf(selected, candidates, realToday);
            selected = PreferTopBrokenShelf(selected, candidates, realToday, past);
            selected = PreferCrashDayShelf(selected, candidates, realToday, past);
            return selected;
        }

        // 최근 120봉 중 단일 스파이크(이웃 대비 4%+ 돌출)를 제외한 최고가.
        private static double SpikeRobustCeiling(List<CandleData> past)
        {
            // The ceiling comes from the last 120 history bars.
            int lb = Math.Max(0, past.Count - 120);
            var seg = past.Skip(lb).ToList();
            if (seg.Count == 0) return 0;
            double cleanMax = 0; bool found = false;
            for (int i = 0; i < seg.Count; i++)
            {
                if (!IsSpikeC(seg, i)) { if ((double)seg[i].High > cleanMax) cleanMax = (double)seg[i].High; found = true; }
            }
            // If every bar of the segment counts as a spike, the plain highest high is used.
            if (found) return cleanMax;
            double fb = 0; foreach (var c in seg) if ((double)c.High > fb) fb = (double)c.High;
            return fb;
        }

        /// <summary>
        /// A bar is a spike when its high is at least 4% above the highest high of up to two
        /// neighbours on each side; with neighbours at 10,000, a high of 10,450 is a spike and
        /// 10,300 is not. With no positive neighbour high, the bar is never a spike.
        /// </summary>
        private static bool IsSpikeC(List<CandleData> seg, int i)
        {
            int lo = Math.Max(0, i - 2), hi = Math.Min(seg.Count - 1, i + 2);
            double oth = 0; for (int j = lo; j <= hi; j++) { if (j != i && (double)seg[j].High > oth) oth = (double)seg[j].High; }
            return oth > 0 && (double)seg[i].High / oth >= 1.04;
        }
        // FindHorizontalResistance 와 동일 코드를 후보 전체 리스트도 돌려준다.
        public static double? FindCoreWithCandidates(IList<CandleData> candles, out List<HResCandidate> candidates)
        { return FindCore(candles, out candidates); }

        // 선택선에 오래 도달하지 못한 날, 최근 40봉에서 반복 접촉된 조금 낮은 군락 상단으로 내린다.
        private static double PreferRecentClusterTop(double selected, List<HResCandidate> candidates, CandleData today, List<CandleData> past)
        {
            // Needs at least 60 history bars.
            if (DisableTestedPeak || selected <= 0 || candidates == null || past == null || past.Count < 60) return selected;
            // Runs only when today's high stayed more than 3% below the selection and the close is
            // at least 3% below it.
            if ((double)today.High >= selected * 0.97) return selected;
            var sel = candidates.FirstOrDefault(x => x.Level == selected);
            if (sel == null || sel.CloseDistance > -0.03) return selected;
            int lastReach = -1;
            // Finds the last history bar whose high reached 98.5% of the selection; -1 means it
            // was never reached, and the rule continues in that case.
            for (int i = 0; i < past.Count; i++) if ((double)past[i].High >= selected * 0.985) lastReach = i;
            if (lastReach >= 0 && past.Count - 1 - lastReach < CLUST_STALE_REACH) return selected;
            int lb = Math.Max(0, past.Count - CLUST_WIN);
            HResCandidate best = null;
            foreach (var c in candidates)
            {
                // Only candidates from 90% of the selection up to just under it are considered.
                if (c.Level >= selected || c.Level < selected * 0.9) continue;
                int aboveTouches = 0; double maxAboveHigh = 0;
                for (int i = lb; i < past.Count; i++)
                {
                    double h = (double)past[i].High;
                    // At least four highs of the last 40 bars must lie within ±2% of the
                    // candidate.
                    if (Math.Abs(h / c.Level - 1.0) <= 0.02) aboveTouches++;
                    if (h > maxAboveHigh) maxAboveHigh = h;
                }
                if (aboveTouches < CLUST_MIN) continue;
                // maxAboveHigh is the window's highest high and does not depend on the candidate;
                // it must reach at least 99.85% of the level.
                if (maxAboveHigh < c.Level * 0.9985) continue;
                if (best == null || c.Level > best.Level) best = c;
            }
            if (best == null) return selected;
            {
                // Among candidates within 2% at or below the pick, the roundest with strength of
                // at least 2 that is rounder than the pick replaces it; a pick of 10,150 (0.4)
                // gives way to 10,000 (4.0).
                var upper = candidates.Where(u => Math.Abs(u.Level / best.Level - 1.0) <= 0.02 && u.Level <= best.Level && RoundStrength(u.Level) >= 2.0 && RoundStrength(u.Level) > RoundStrength(best.Level)).OrderByDescending(u => RoundStrength(u.Level)).ThenByDescending(u => u.Level).FirstOrDefault();
                if (upper != null) best = upper;
            }
            if (best.Level == selected) return selected;
            T($"recentClusterTop {selected:0}→{best.Level:0}");
            return best.Level;
        }

        // 급락일: 최근 고점 이후 당일 종가와 최근 고점 사이에서 가장 많이 접촉된 선반으로 옮긴다.
        private static double PreferCrashDayShelf(double selected, List<HResCandidate> candidates, CandleData today, List<CandleData> past)
        {
            if (DisableTestedPeak || selected <= 0 || candidates == null) return selected;
            // An open of 10,000 with a close of 9,500 qualifies.
            if ((double)today.Close > (double)today.Open * REACH_ZONE_LO) return selected; // 당일 -5% 이상 음봉만
            if (past == null || past.Count == 0) return selected;
            int segMaxIdx = 0; double segMax = 0;
            // Takes the highest high of the last 120 bars; the strict comparison keeps the
            // earliest bar on ties.
            for (int i = Math.Max(0, past.Count - 120); i < past.Count; i++) if ((double)past[i].High > segMax) { segMax = (double)past[i].High; segMaxIdx = i; }
            // The rule needs that high to fall among the last 15 history bars.
            if (past.Count - segMaxIdx > REACH_AGE_MAX) return selected;
            double tClose = (double)today.Close;
            // Shelves must lie between today's close and that recent high and have enough touches.
            var peaks = candidates.Where(u => u.Level >= tClose && u.Level <= segMax && u.TouchCount >= 3 && u.LocalHighTouches >= 2).ToList();
            if (peaks.Count == 0) return selected;
            // The most tested shelf wins (episodes, then touches, local highs, exact touches), and
            // the lower level breaks ties.
            var midPeak = peaks.OrderByDescending(u => u.EpisodeCount).ThenByDescending(u => u.TouchCount).ThenByDescending(u => u.LocalHighTouches).ThenByDescending(u => u.ExactTouches).ThenBy(u => u.Level).First();
            // The roundest shelf within 1.5% with strength of at least 2, and the lower one on
            // ties, replaces it; the pick itself can qualify.
            var lower = peaks.Where(u => Math.Abs(u.Level / midPeak.Level - 1.0) <= 0.015 && RoundStrength(u.Level) >= 2.0).OrderByDescending(u => RoundStrength(u.Level)).ThenBy(u => u.Level).FirstOrDefault();
            if (lower != null) midPeak = lower;
            if (midPeak.Level == selected) return selected;
            T($"crashDayShelf {selected:0}→{midPeak.Level:0}");
            return midPeak.Level;
        }

        // 선택선 위로 갭 상승·강한 양봉으로 뚫고 올라선 날, 돌파된 더 높은 선반으로 옮긴다.
        private static double PreferTopBrokenShelf(double selected, List<HResCandidate> candidates, CandleData today, List<CandleData> past)
        {
            if (DisableTestedPeak || selected <= 0 || candidates == null) return selected;
            HResCandidate sel = candidates.FirstOrDefault(x => x.Level == selected);
            if (sel == null) return selected;
            double lo = (double)today.Low;
            // A strong day closes more than 5% above its open, or does not close down and closes
            // more than 5% above the previous close.
            bool topDayStrong = (double)today.Close > (double)today.Open * 1.05 || ((double)today.Close >= (double)today.Open && past != null && past.Count >= 1 && (double)today.Close > (double)past[past.Count - 1].Close * 1.05);
            // 갭 상승(시가가 선택선 +11% 이상, 저가도 선택선 위)
            if (sel.CloseDistance >= 0.10 && lo > selected && (double)today.Open >= selected * 1.11)
            {
                double clJ = (double)today.Close;
                // The twin is the highest level above the selection and at or below 99.5% of the
                // close with at least 2 exact and 2 local-high touches; a rounder level within
                // ±1.5% then replaces it.
                var twin = candidates.Where(u => u.Level > selected && u.Level <= clJ * 0.995 && u.ExactTouches >= 2 && u.LocalHighTouches >= 2).OrderByDescending(u => u.Level).FirstOrDefault();
                if (twin != null)
                {
                    var upperLine = candidates.Where(u => u.Level >= twin.Level * 0.985 && u.Level <= twin.Level * 1.015 && u.Level > selected && u.Level <= clJ * 0.995 && RoundStrength(u.Level) >= 2.0 && RoundStrength(u.Level) > RoundStrength(twin.Level)).OrderByDescending(u => RoundStrength(u.Level)).ThenByDescending(u => u.Level).FirstOrDefault();
                    if (upperLine != null) twin = upperLine;
                    T($"topBrokenShelf-gapjump {selected:0}→{twin.Level:0}");
                    return twin.Level;
                }
            }
            // Example: a selection of 10,000, close 10,800 (0.08), low 10,050 and open 10,200
            // qualify, and broken candidates must lie between 10,050 and 10,746. Once this branch
            // is entered, the method returns here.
            if (sel.CloseDistance >= 0.04 && sel.CloseDistance < 0.15 && lo > selected * 0.997 && topDayStrong)
            {
                double cl = (double)today.Close;
                // A broken shelf needs a score within 5 of the selection and either 5+ touches
                // with 3+ local highs or 3+ touches with a peak run of at least 5.
                var broken = candidates.Where(u => u.Level > selected && u.Level >= lo && u.Level <= cl * 0.995 && u.Score >= sel.Score - 5.0 && ((u.TouchCount >= 5 && u.LocalHighTouches >= 3) || (u.TouchCount >= 3 && u.PeakRun >= 5))).OrderByDescending(u => u.Level).FirstOrDefault();
                if (broken != null && broken.Level != selected)
                {
                    double dayFreshMax = 0; if (past != null) { int lbD = Math.Max(0, past.Count - 90); for (int i = lbD; i < past.Count; i++) { if ((double)past[i].High > dayFreshMax) dayFreshMax = (double)past[i].High; } }
                    var twin = candidates.Where(u => u.Level >= broken.Level * 0.975 && u.Level <= broken.Level * 1.025 && u.Level >= selected && u.Level <= cl * 0.995 && RoundStrength(u.Level) >= 2.0 && (dayFreshMax <= 0 || u.Level <= dayFreshMax * 1.005) && RoundStrength(u.Level) > RoundStrength(broken.Level)).OrderByDescending(u => RoundStrength(u.Level)).ThenByDescending(u => u.Level).FirstOrDefault();
                    // The rounder twin, limited to ±2.5% and to 100.5% of the 90-bar high, is used
                    // only when the broken shelf has fewer than two exact touches.
                    if (twin != null && broken.ExactTouches < 2) broken = twin;
                    if (broken.Level == selected) return selected;
                    T($"topBrokenShelf-day {selected:0}→{broken.Level:0}");
                    return broken.Level;
                }
                return selected;
            }
            // The last branch needs the close at least 15% above the selection, a low above it,
            // and a day that did not close more than 5% above its open.
            if (sel.CloseDistance < 0.15) return selected;
            if (lo <= selected) return selected;
            if ((double)today.Close > (double)today.Open * 1.05) return selected;
            // The chosen level sits above the selection, below today's low and at least 5% under
            // the close; a rounder level within ±1.5% may replace it.
            var better = candidates.Where(u => u.Level > selected && u.Level < lo && u.CloseDistance >= 0.05 && u.Score >= sel.Score - 5.0 && ((u.TouchCount >= 5 && u.LocalHighTouches >= 3) || (u.TouchCount >= 3 && u.PeakRun >= 5))).OrderByDescending(u => u.Level).FirstOrDefault();
            if (better == null) return selected;
            var upper2 = candidates.Where(u => u.Level >= better.Level * 0.985 && u.Level <= better.Level * 1.015 && u.CloseDistance >= 0.05 && RoundStrength(u.Level) >= 2.0 && RoundStrength(u.Level) > RoundStrength(better.Level)).OrderByDescending(u => RoundStrength(u.Level)).ThenByDescending(u => u.Level).FirstOrDefault();
            if (upper2 != null) better = upper2;
            T($"topBrokenShelf {selected:0}→{better.Level:0}");
            return better.Level;
        }

        // 선택선 근처에서 시작해 종가가 6% 이상 뛰어오른 날, 추세고점 대비 낮은 선택선을 위쪽 선반으로 옮긴다.
        private static double PreferBlowoutShelf(double selected, List<HResCandidate> candidates, CandleData today)
        {
            if (DisableTestedPeak || selected <= 0 || candidates == null) return selected;
            double close = (double)today.Close, open = (double)today.Open;
            var sel = candidates.FirstOrDefault(x => x.Level == selected);
            if (sel == null) return selected;
            // Applies when the open is at most 1% above the selection, the close at least 6% above
            // it, and the selection at most 92% of the trend high.
            if (!(open <= selected * REACH_ZONE_HI) || !(close >= selected * 1.06) || !(sel.RatioToTrendHigh <= 0.92)) return selected;
            // With a selection of 10,000 and a close of 10,700, shelves must lie between 10,300
            // and 10,646.5; the best score wins, then the higher level.
            var shelves = candidates.Where(u => u.Level >= selected * REACH_EXT_MIN_LIFT && u.Level <= close * 0.995 && u.TouchCount >= 3 && u.LocalHighTouches >= 2).ToList();
            if (shelves.Count == 0) return selected;
            var pick = shelves.OrderByDescending(u => u.Score).ThenByDescending(u => u.Level).First();
            T($"blowoutShelf {selected:0}→{pick.Level:0}");
            return pick.Level;
        }

        // 당일 고가가 닿고 종가가 그 아래에서 마감한, 여러 번 시험된 위쪽 고점으로 옮긴다.
        private static double PreferTestedOverheadPeak(double selected, List<HResCandidate> candidates, CandleData today)
        {
            if (DisableTestedPeak || selected <= 0 || candidates == null) return selected;
            double high = (double)today.High, close = (double)today.Close;
            // Today's close relative to the selection, used to gate the search.
            double cdSel = close / selected - 1.0;
            // Pierced means today's high went 1.5% to 4% above the selection while the close
            // stayed at least 1.5% below it; a high of 10,300 and a close of 9,800 against 10,000
            // is pierced.
            bool pierced = high >= selected * 1.015 && high <= selected * 1.04 && close <= selected * 0.985;
            // A tested level must be at least 1.5% (pierced) or 3.7% above the selection, touched
            // by today's high within 2%, not closed more than 0.3% above, and not more than about
            // 6% over the close.
            var tested = candidates.Where(u => u.Level >= selected * (pierced ? 1.015 : 1.037)
                && high >= u.Level * 0.98 && close <= u.Level * 1.003 && u.CloseDistance >= -0.06
                && u.TouchCount >= 2 && u.LocalHighTouches >= 2
                && u.EpisodeCount >= (pierced ? 1 : 2)
                && (u.TouchCount >= 3 || u.Age >= 5)
                && (cdSel >= 0.04 || pierced || (u.EpisodeCount >= 3 && u.LocalHighTouches >= 2 && u.Age <= 10))).ToList();
            if (tested.Count == 0) return selected;
            // The lowest tested level wins; then the roundest level within 1.5% above it, with
            // strength of at least 2, replaces it.
            var best = tested.OrderBy(u => u.Level).ThenByDescending(u => u.Score).First();
            var round = tested.Where(u => u.Level <= best.Level * 1.015 && RoundStrength(u.Level) >= 2.0).OrderByDescending(u => RoundStrength(u.Level)).ThenBy(u => u.Level).FirstOrDefault();
            if (round != null) best = round;
            T($"testedPeak {selected:0}→{best.Level:0}");
            return best.Level;
        }

        // 최고점 후보의 구조적 약점을 보고 대체 후보로 구제한다.
        private static double SelectWithRescue(List<HResCandidate> candidates)
        {
            // The rules run in order and the first one that finds an alternative returns. Rules 1
            // and 2 return without the round-number snap; later rules and the default go through
            // PreferNearbyMajorRound.
            var top = candidates[0];
            if (-0.05 <= top.CloseDistance && top.CloseDistance <= 0.02 && 0.92 <= top.RatioToTrendHigh && top.RatioToTrendHigh <= 0.96 && top.EpisodeCount <= 1)
            {
                // Rule 1 needs at least four multiples of 1,000 lying 2% to 4% above the top. With
                // a top of 150,000 the levels 153,000 to 156,000 have a median of 154,500, and the
                // tie between 154,000 and 155,000 goes to the lower one.
                var cluster = candidates.Where(it => top.Level * 1.02 <= it.Level && it.Level <= top.Level * 1.04 && it.TouchCount >= 4 && it.LocalHighTouches >= 4 && it.PeakRun >= 3 && it.Score >= top.Score - 20.0 && it.Level % 1000 == 0).ToList();
                if (cluster.Count >= 4)
                {
                    double mid = Median(cluster.Select(it => it.Level).ToList());
                    double pick = cluster.OrderBy(it => Math.Abs(it.Level - mid)).ThenBy(it => it.Level).ThenByDescending(it => it.Score).First().Level;
                    T($"rescue1 upper_high_cluster {top.Level:0}→{pick:0}");
                    return pick;
                }
            }
            if (top.CloseDistance < -0.1 && 0.92 <= top.RatioToTrendHigh && top.RatioToTrendHigh <= 0.98 && top.EpisodeCount <= 1)
            {
                // Rule 2 handles a top more than about 11% above the close by picking the lowest
                // multiple of 100 lying 1.5% to 4% higher that has more episodes and a long peak
                // run.
                var floor = candidates.Where(it => top.Level * 1.015 <= it.Level && it.Level <= top.Level * 1.04 && it.CloseDistance < -0.1 && it.EpisodeCount >= top.EpisodeCount + 1 && it.LocalHighTouches >= 4 && it.PeakRun >= 4 && it.Score >= top.Score - 25.0 && it.Level % 100 == 0).ToList();
                if (floor.Count > 0)
                {
                    double pick = floor.OrderBy(it => it.Level).ThenByDescending(it => it.LocalHighTouches).ThenByDescending(it => it.PeakRun).ThenByDescending(it => it.Score).First().Level;
                    T($"rescue2 upper_wick_floor {top.Level:0}→{pick:0}");
                    return pick;
                }
            }
            // Rule 3 handles a thin top (two or fewer touches, a peak run of at most 1) with the
            // close more than 10% above it, looking for a round shelf at 88% to 94% of the trend
            // high.
            if (top.TouchCount <= 2 && top.PeakRun <= 1 && top.CloseDistance > 0.1)
            {
                var shelf = candidates.Where(it => 0.88 <= it.RatioToTrendHigh && it.RatioToTrendHigh <= 0.94 && it.PeakRun >= 3 && RoundStrength(it.Level) >= 1.2 && it.Score >= top.Score - 22.0).ToList();
                if (shelf.Count > 0)
                {
                    var pick = shelf.OrderByDescending(it => RoundStrength(it.Level)).ThenByDescending(it => it.PeakRun).ThenByDescending(it => it.Score).ThenByDescending(it => it.Level).First();
                    T($"rescue3 one_day_spike_shelf {top.Level:0}→{pick.Level:0}");
                    return PreferNearbyMajorRound(pick, candidates).Level;
                }
            }
            if (top.EpisodeCount <= 2 && top.CloseDistance > 0.08)
            {
                bool thinTop = top.TouchCount <= 2 && top.PeakRun <= 2;
                // Rule 4 allows a wider score gap and a smaller extra-touch requirement when the
                // top is thin.
                double scoreGap = thinTop ? 35 : 22;
                int touchGap = thinTop ? 2 : 3;
                var broad = candidates.Where(it => 0.88 <= it.RatioToTrendHigh && it.RatioToTrendHigh <= 0.94 && it.EpisodeCount >= top.EpisodeCount + 1 && it.TouchCount >= top.TouchCount + touchGap && RoundStrength(it.Level) >= 0.7 && it.Score >= top.Score - scoreGap).ToList();
                if (broad.Count > 0)
                {
                    var pick = thinTop
                        ? broad.OrderByDescending(it => it.EpisodeCount).ThenByDescending(it => it.Level).ThenByDescending(it => RoundStrength(it.Level)).ThenByDescending(it => it.PeakRun).ThenByDescending(it => it.Score).First()
                        : broad.OrderByDescending(it => it.EpisodeCount).ThenByDescending(it => RoundStrength(it.Level)).ThenByDescending(it => it.Level).ThenByDescending(it => it.PeakRun).ThenByDescending(it => it.Score).First();
                    T($"rescue4 broad_shelf {top.Level:0}→{pick.Level:0}");
                    return PreferNearbyMajorRound(pick, candidates).Level;
                }
            }
            // Rule 5 handles a top far under the close (more than 16%) by looking for a line at
            // 104% to 110% of the trend high that is at least 0.03 closer to the close.
            if (top.CloseDistance > 0.16 && top.RatioToTrendHigh <= 1.04 && top.EpisodeCount <= 3)
            {
                var align = candidates.Where(it => 1.04 <= it.RatioToTrendHigh && it.RatioToTrendHigh <= 1.1 && it.TouchCount >= 4 && it.EpisodeCount >= 2 && it.PeakRun >= 3 && it.CloseDistance <= top.CloseDistance - 0.03).ToList();
                if (align.Count > 0)
                {
                    var pick = align.OrderByDescending(it => it.PeakRun).ThenByDescending(it => it.RejectionTouches).ThenByDescending(it => it.LocalHighTouches).ThenByDescending(it => RoundStrength(it.Level)).ThenByDescending(it => it.Score).First();
                    T($"rescue5 upper_alignment {top.Level:0}→{pick.Level:0}");
                    return PreferNearbyMajorRound(pick, candidates).Level;
                }
            }
            // Rule 6 considers well-touched lines at 104% to 112% of the trend high with the close
            // 3% to 12% above them, used only when the top's close distance exceeds the smallest
            // of theirs by more than 0.04.
            var overhead = candidates.Where(it => 1.04 <= it.RatioToTrendHigh && it.RatioToTrendHigh <= 1.12 && it.TouchCount >= 6 && it.LocalHighTouches >= 4 && 0.03 <= it.CloseDistance && it.CloseDistance <= 0.12 && it.Score >= top.Score - 18.0).ToList();
            if (overhead.Count > 0 && top.CloseDistance > overhead.Min(it => it.CloseDistance) + 0.04)
            {
                var pick = overhead.OrderByDescending(it => it.ExactTouches).ThenByDescending(it => it.LocalHighTouches).ThenByDescending(it => it.TouchCount).ThenByDescending(it => RoundStrength(it.Level)).ThenByDescending(it => it.Score).ThenByDescending(it => it.Level).First();
                T($"rescue6 overhead {top.Level:0}→{pick.Level:0}");
                return PreferNearbyMajorRound(pick, candidates).Level;
            }
            // A strong top, round with many touches, episodes and local highs and within 8% of the
            // close, is exempt from rules 7 and 8.
            bool strongTop = RoundStrength(top.Level) >= 2.0 && top.TouchCount >= 10 && top.EpisodeCount >= 4 && top.LocalHighTouches >= 8 && Math.Abs(top.CloseDistance) <= 0.08;
            if (top.RatioToTrendHigh < 0.9 && top.PeakRun >= 3 && !strongTop)
            {
                var lowerShelf = candidates.Where(it => 0.9 <= it.RatioToTrendHigh && it.RatioToTrendHigh <= 0.94 && it.PeakRun >= 3 && RoundStrength(it.Level) >= 1.2 && it.Score >= top.Score - 22.0).ToList();
                if (lowerShelf.Count > 0)
                {
                    var pick = lowerShelf.OrderByDescending(it => RoundStrength(it.Level)).ThenByDescending(it => it.PeakRun).ThenByDescending(it => it.Score).ThenByDescending(it => it.Level).First();
                    T($"rescue7 lower_shelf_below_90 {top.Level:0}→{pick.Level:0}");
                    return PreferNearbyMajorRound(pick, candidates).Level;
                }
            }
            // Rule 8 ranks edges by score plus roundness, local-high and exact-touch bonuses, and
            // the higher level on ties.
            if (top.RatioToTrendHigh < 0.93 && top.CloseDistance <= 0.15 && !strongTop)
            {
                var edge = candidates.Where(it => 0.93 <= it.RatioToTrendHigh && it.RatioToTrendHigh <= 1.08 && it.TouchCount >= 2 && it.Score >= top.Score - 28.0).ToList();
                if (edge.Count > 0)
                {
                    var pick = edge.OrderByDescending(it => it.Score + RoundStrength(it.Level) * 2.0 + it.LocalHighTouches * 0.8 + it.ExactTouches * 0.5).ThenByDescending(it => it.Level).First();
                    T($"rescue8 upper_edge {top.Level:0}→{pick.Level:0}");
                    return PreferNearbyMajorRound(pick, candidates).Level;
                }
            }
            return PreferNearbyMajorRound(top, candidates).Level;
        }

        // 선택선 ±1.2% 안에 더 둥근 숫자 후보가 있으면 그쪽으로 스냅
        private static HResCandidate PreferNearbyMajorRound(HResCandidate chosen, List<HResCandidate> candidates)
        {
            // Looks within ±1.2% for levels with a score no more than 8 below the chosen one and
            // strength of at least 2; 10,000 (4.0) replaces a chosen 10,050 (0.4).
            var nearby = candidates.Where(it => Math.Abs(it.Level / chosen.Level - 1.0) <= 0.012 && it.Score >= chosen.Score - 8.0 && RoundStrength(it.Level) >= 2.0).ToList();
            if (nearby.Count == 0) return chosen;
            var best = nearby.OrderByDescending(it => RoundStrength(it.Level)).ThenByDescending(it => it.ExactTouches)
                .ThenByDescending(it => it.Score).ThenByDescending(it => -Math.Abs(it.Level - chosen.Level)).First();
            // Switches only when the best nearby level is strictly rounder, so ties in roundness
            // keep the chosen line.
            if (RoundStrength(best.Level) > RoundStrength(chosen.Level))
            {
                T($"majorRound {chosen.Level:0}→{best.Level:0}");
                return best;
            }
            return chosen;
        }
        // 사람이 그을 대표선: 선택선 ±1.2% 안의 후보 중 둥근 숫자를 우선하고,
        // 거부가 많은 선은 위로, 추세고점 부근의 약한 선은 아래 받침으로 옮긴다.
        private static double SelectHumanRepresentative(double selected, List<HResCandidate> candidates, bool ceilingLifted = false)
        {
            if (selected <= 0 || candidates == null || candidates.Count == 0) return selected;
            // The window is ±1.2% of the selection and normally includes the selection's own
            // record.
            var nearby = candidates.Where(it => it.Level > 0 && Math.Abs(it.Level / selected - 1.0) <= 0.012).ToList();
            if (nearby.Count == 0) return selected;
            var liftedSel = ceilingLifted ? candidates.FirstOrDefault(x => x.Level == selected) : null;
            HResCandidate chosen;
            // After a ceiling lift whose line has two or more exact touches, lower levels without
            // exact touches are excluded and exact-touch lines are preferred, so the snap does not
            // undo the lift.
            if (liftedSel != null && liftedSel.ExactTouches >= 2)
                chosen = nearby.Where(it => it.Level >= selected || it.ExactTouches >= 2)
                    .OrderByDescending(it => it.ExactTouches >= 2 ? 1 : 0).ThenByDescending(it => RoundStrength(it.Level)).ThenByDescending(it => it.Score).ThenByDescending(it => it.Level).First();
            else
                chosen = nearby.OrderByDescending(it => RoundStrength(it.Level)).ThenByDescending(it => it.Score).ThenByDescending(it => it.Level).First();
            if (chosen.Level != selected) T($"humanrep_snap {selected:0}→{chosen.Level:0}");

            // 거부가 많이 쌓인 선은 2~5% 위의 미도달 후보로 올린다.
            if (chosen.RatioToTrendHigh <= 0.99 && chosen.RejectionTouches >= 18)
            {
                // Heavily rejected lines move to a level 2% to 5% higher that the close has not
                // yet reached, meaning the close is at least about 0.5% below it.
                var upTops = candidates.Where(it => it.Level > 0 && 0.02 <= it.Level / chosen.Level - 1.0 && it.Level / chosen.Level - 1.0 <= 0.05 && it.Score >= chosen.Score - 20.0 && it.TouchCount >= 2 && it.LocalHighTouches >= 1 && it.CloseDistance <= -0.005).ToList();
                if (upTops.Count > 0)
                {
                    var up = upTops.OrderByDescending(c => c.Score).ThenByDescending(c => RoundStrength(c.Level)).ThenByDescending(c => c.Level).First();
                    T($"humanrep_crowdedUp {chosen.Level:0}→{up.Level:0}");
                    chosen = up;
                }
            }
            bool lowered = false;
            // Round lines more than about 11% above the close are not lowered.
            bool chosenRoundCentric = chosen.CloseDistance < -0.10 && RoundStrength(chosen.Level) >= 2.0;
            // 추세고점 이상이면서 거부가 적은 선은 1.5~3% 아래 받침으로 내린다.
            if (!chosenRoundCentric && chosen.RatioToTrendHigh >= 1.0 && chosen.RejectionTouches <= 10)
            {
                // For a chosen 10,300, a lower box must lie between 10,000 and about 10,148.
                var lb = candidates.Where(it => it.Level > 0 && 0.015 <= chosen.Level / it.Level - 1.0 && chosen.Level / it.Level - 1.0 <= 0.03 && it.Score >= chosen.Score - 10.0 && it.TouchCount >= 2 && it.LocalHighTouches >= 1).ToList();
                if (lb.Count > 0)
                {
                    var pick = lb.OrderByDescending(c => RoundStrength(c.Level)).ThenByDescending(c => c.Score).ThenByDescending(c => c.Level).First();
                    T($"humanrep_lowerBox {chosen.Level:0}→{pick.Level:0}");
                    chosen = pick;
                    lowered = true;
                }
            }
            // 추세고점 부근(97%+)이면서 거부가 거의 없는 선은 2~4% 아래 받침으로 내린다.
            if (!lowered)
            {
                // Recomputed because the crowded-up step may have changed the chosen line.
                bool roundCentricNow = chosen.CloseDistance < -0.10 && RoundStrength(chosen.Level) >= 2.0;
                if (!roundCentricNow && chosen.RatioToTrendHigh >= 0.97 && chosen.RejectionTouches <= 4)
                {
                    var nb = candidates.Where(it => it.Level > 0 && 0.02 <= chosen.Level / it.Level - 1.0 && chosen.Level / it.Level - 1.0 <= 0.04 && it.Score >= chosen.Score - 20.0 && it.TouchCount >= 2 && it.LocalHighTouches >= 1).ToList();
                    if (nb.Count > 0)
                    {
                        // Ranks by score plus 5 per roundness point, minus 35 per unit of distance
                        // from the trend high; a ratio of 0.95 costs 1.75.
                        var pick = nb.OrderByDescending(c => c.Score + RoundStrength(c.Level) * 5.0 - Math.Abs(c.RatioToTrendHigh - 1.0) * 35.0).ThenByDescending(c => c.Level).First();
                        T($"humanrep_lowerBase {chosen.Level:0}→{pick.Level:0}");
                        chosen = pick;
                    }
                }
            }
            return chosen.Level;
        }
    }
}
