/*
 * Finds a main resistance price from a candle series and grades how far it can be trusted.
 * FindClusterCore finds swing highs in every bar except the last, thins them into a zigzag, and
 * gathers highs and closes from those pivots, the prior 180 bars and the last bar. It groups those
 * prices within 3% of each other, expands each group into base and round-number prices, scores
 * every price with ScoreLevel, and ranks them. Evaluate compares the winner with the top
 * HorizontalResistanceDetector candidate and maps their gap and the detector's strength to 하, 중 or
 * 상. All members are static and keep no state between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace HEALER
{
    /// <summary>
    /// 가격대별 저항 신뢰도층.
    ///
    ///   - 군집 R 탐지: 고점 fractal + ZigZag 고점 + 최근 180봉 고가/종가 + 당일 고가/종가를
    ///     가격 군집으로 묶고, 라운드 스냅 후보마다 반복 터치·당일 종가 근접·상승추세 관계·
    ///     돌파 페널티로 점수를 매겨 최고 점수 레벨을 1차 R로 사용.
    ///   - 신뢰 표시층: 수평 저항 detector 결과와 비교하여 하/중/상 판정.
    ///     detector 근거 약함(score 45 미만 또는 touches 2 미만) → 일치 시 "중", 아니면 "하".
    ///     detector 강함(score 70 이상, touches 4 이상) → 4% 넘게 벌어지면 "중", 아니면 "상".
    ///     그 외 → 1.5% 이내 일치 시 "상", 아니면 "중".
    /// </summary>
    public static class ResistanceConfidenceLayer
    {
        /// <summary>
        /// AGREE_NEAR and DISAGREE_PCT are percentages, compared against AgreementPct, which
        /// Evaluate already multiplies by 100.
        /// </summary>
        private const double HZ_SCORE_HIGH     = 70.0;
        private const double HZ_SCORE_LOW      = 45.0;
        private const int    HZ_TOUCH_HIGH     = 4;
        private const double AGREE_NEAR        = 1.5;
        private const double DISAGREE_PCT      = 4.0;

        // 라운드 후보 가격 기준:
        //   가격대                   기본 간격
        //   ~2,000원                 10 / 50 / 100
        //   ~10,000원                50 / 100 / 500
        //   ~50,000원                100 / 500 / 1,000
        //   ~200,000원               500 / 1,000 / 5,000
        //   200,000원~               1,000 / 5,000 / 10,000
        private static int[] RoundBases(double price)
        {
            // Each band's upper bound is exclusive, so a price of exactly 2,000 already uses steps
            // 50/100/500.
            if (price < 2000)   return new[] { 10, 50, 100 };
            if (price < 10000)  return new[] { 50, 100, 500 };
            if (price < 50000)  return new[] { 100, 500, 1000 };
            if (price < 200000) return new[] { 500, 1000, 5000 };
            return new[] { 1000, 5000, 10000 };
        }

        /// <summary>
        /// Returns the price itself first, then each grid-rounded value whose relative distance
        /// from the price is at most extraWindow, with no duplicates. For example, 10,230 with a
        /// 1.2% window gives 10,200 for step 100, but 10,000 for steps 500 and 1,000 is 2.25% away
        /// and is dropped, so the result is {10230, 10200}. ToEven only matters when a quotient
        /// ends in exactly .5.
        /// </summary>
        private static List<double> RoundedVariants(double price, double extraWindow = 0.012)
        {
            var vals = new List<double> { price };
            foreach (var d in RoundBases(price))
            {
                double v = Math.Round(price / d, MidpointRounding.ToEven) * d;
                if (v > 0 && Math.Abs(v / price - 1) <= extraWindow
                    && !vals.Contains(v)) vals.Add(v);
            }
            return vals;
        }

        /// <summary>
        /// Adds log10 of each grid step that the level is an exact multiple of, within 1e-9 in the
        /// quotient, and divides by 3. The steps are chosen from the level's own price band. For
        /// example, 10,000 divides by 100, 500 and 1,000, giving (2 + 2.699 + 3) / 3 ≈ 2.57, while
        /// 10,200 divides only by 100, giving about 0.67.
        /// </summary>
        private static double RoundStrength(double level)
        {
            double s = 0;
            foreach (var d in RoundBases(level))
            {
                double q = level / d;
                if (Math.Abs(q - Math.Round(q, MidpointRounding.ToEven)) < 1e-9)
                    s += Math.Log10(d);
            }
            return s / 3.0;
        }

        /// <summary>
        /// Returns 0 for an empty list and averages the two middle values when the count is even.
        /// </summary>
        private static double Median(List<double> xs)
        {
            var v = xs.OrderBy(x => x).ToList();
            int n = v.Count;
            if (n == 0)  return 0;
            if (n % 2 == 1) return v[n / 2];
            return (v[n / 2 - 1] + v[n / 2]) / 2.0;
        }

        // ---------- 1차 군집 R 탐지 ----------
        // 피벗(fractal/ZigZag) 탐지에는 당일봉을 제외한다.

        private sealed class CPivot
        {
            public int Index;
            /// <summary>
            /// "H" marks a high pivot and "L" a low pivot. Index counts positions in the list that
            /// was scanned, so ordinal sorting puts "H" before "L" at the same index.
            /// </summary>
            public string Kind;
            public double Price;
        }

        /// <summary>
        /// Bar i is a high pivot when no bar within window positions on either side has a strictly
        /// higher high, so equal highs can both qualify. Lows work the same way, and one bar can be
        /// both. The first window bars are never tested, and the result is empty when there are no
        /// more than window bars.
        /// </summary>
        private static List<CPivot> LocalExtrema(IList<CandleData> candles, int window = 5)
        {
            var pivots = new List<CPivot>();
            int n = candles.Count;
            if (n <= window) return pivots;

            for (int i = window; i < n; i++)
            {
                int l = i - window;
                // Near the end of the list the right side is clipped, so the last bars are judged
                // against fewer following bars than earlier ones.
                int r = Math.Min(n - 1, i + window);
                double high = (double)candles[i].High, low = (double)candles[i].Low;
                bool isH = true, isL = true;
                for (int j = l; j <= r; j++)
                {
                    if (j == i) continue;
                    if ((double)candles[j].High > high) isH = false;
                    if ((double)candles[j].Low  < low)  isL = false;
                    // Stops scanning early once the bar can no longer be either kind of pivot.
                    if (!isH && !isL) break;
                }
                if (isH) pivots.Add(new CPivot { Index = i, Kind = "H", Price = high });
                if (isL) pivots.Add(new CPivot { Index = i, Kind = "L", Price = low });
            }
            return pivots.OrderBy(p => p.Index).ThenBy(p => p.Kind, StringComparer.Ordinal).ToList();
        }

        /// <summary>
        /// Builds an alternating high/low chain from the pivots. A pivot of the same kind as the
        /// last kept one replaces it only if it is more extreme. A pivot of the other kind is added
        /// only if it moves at least minMove from the last kept price. For example, after a high at
        /// 10,000, a low at 9,600 (a 4% move) is skipped, while a low at 9,400 (6%) is added. The
        /// first pivot is always kept.
        /// </summary>
        private static List<CPivot> ZigzagFilter(List<CPivot> pivots, double minMove = 0.055)
        {
            var clean = new List<CPivot>();
            foreach (var p in pivots.OrderBy(x => x.Index).ThenBy(x => x.Kind, StringComparer.Ordinal))
            {
                if (clean.Count == 0) { clean.Add(p); continue; }
                var last = clean[clean.Count - 1];
                if (p.Kind == last.Kind)
                {
                    if ((p.Kind == "H" && p.Price > last.Price) ||
                        (p.Kind == "L" && p.Price < last.Price))
                        clean[clean.Count - 1] = p;
                    continue;
                }
                if (Math.Abs(p.Price / last.Price - 1.0) >= minMove) clean.Add(p);
            }
            return clean;
        }

        /// <summary>
        /// Counts groups of touches, starting a new group whenever the gap to the previous sorted
        /// index is more than gap. For example, indices 3, 5, 20, 31, 50 make three groups: {3, 5},
        /// {20, 31} and {50}. An empty list gives 0.
        /// </summary>
        private static int TouchEpisodeCount(List<int> indices, int gap = 12)
        {
            int eps = 0, prev = -9999;
            foreach (var i in indices.OrderBy(v => v))
            {
                if (i - prev > gap) eps++;
                prev = i;
            }
            return eps;
        }

        /// <summary>
        /// The fractal and zigzag indices come from candles without the last bar, so they are valid
        /// indices into candles here. Every zigzag high is also a fractal high at the same price,
        /// so such bars add their high and close twice. Each bar inside the 180-bar window adds
        /// them again. The last bar adds only its own high and close. The method expects at least
        /// one candle.
        /// </summary>
        private static List<(double Price, string Source, int Order)> BuildPriceValues(
            IList<CandleData> candles,
            List<CPivot> fractals,
            List<CPivot> zigzags)
        {
            int n = candles.Count;
            var last = candles[n - 1];
            int target = n - 1;
            var vals = new List<(double, string, int)>();

            var fractalHigh = new HashSet<int>(fractals.Where(p => p.Kind == "H").Select(p => p.Index));
            var zigzagHigh  = new HashSet<int>(zigzags.Where(p => p.Kind == "H").Select(p => p.Index));
            int recentStart = Math.Max(0, target - 180);

            for (int i = 0; i < target; i++)
            {
                var c = candles[i];
                if (fractalHigh.Contains(i))
                {
                    vals.Add(((double)c.High, "fractal_high", i));
                    vals.Add(((double)c.Close, "fractal_close", i));
                }
                if (zigzagHigh.Contains(i))
                {
                    vals.Add(((double)c.High, "zigzag_high", i));
                    vals.Add(((double)c.Close, "zigzag_close", i));
                }
                if (i >= recentStart)
                {
                    vals.Add(((double)c.High, "recent_high", i));
                    vals.Add(((double)c.Close, "recent_close", i));
                }
            }
            vals.Add(((double)last.High, "today_high", n - 1));
            vals.Add(((double)last.Close, "today_close", n - 1));
            return vals;
        }

        /// <summary>
        /// Each value in turn becomes the center of a cluster made of every value within tolerance
        /// of it. Clusters therefore overlap, and the center counts toward the minimum of two
        /// members. From each cluster, the method takes the min, median and max plus the rounded
        /// variants of every member. A price whose 4-decimal key an earlier, lower-centered cluster
        /// already produced is skipped, so the earlier cluster's count stays attached to that
        /// price.
        /// </summary>
        private static List<(double Center, string Source, int MembersCount)> ClusterRepresentatives(
            List<(double Price, string Source, int Order)> values, double tolerance = 0.03)
        {
            var reps = new List<(double, string, int)>();
            if (values.Count == 0) return reps;

            var ordered = values.OrderBy(v => v.Price).ToList();
            var seenKeys = new HashSet<double>();

            foreach (var v in ordered)
            {
                double centerPrice = v.Item1;
                var cluster = ordered
                    .Where(it => Math.Abs(it.Item1 / centerPrice - 1.0) <= tolerance)
                    .ToList();
                if (cluster.Count < 2) continue;

                var clusterPrices = cluster.Select(it => it.Item1).ToList();
                var sources = new HashSet<string>(cluster.Select(it => it.Item2));
                int sourceScore = 0;
                // A zigzag_high member always comes with a fractal_high member at the same price,
                // so its presence is worth +5 in total.
                if (sources.Contains("zigzag_high")) sourceScore += 3;
                if (sources.Contains("fractal_high")) sourceScore += 2;
                if (sources.Contains("today_close") || sources.Contains("today_high")) sourceScore += 1;

                // 중앙 대표 가격 생성 (최소, 중앙, 최대 + 라운드 변환)
                var basePrices = new List<double>
                {
                    clusterPrices.Min(),
                    Median(clusterPrices),
                    clusterPrices.Max()
                };
                foreach (var cp in clusterPrices)
                    basePrices.AddRange(RoundedVariants(cp, 0.012));

                foreach (var basePrice in basePrices)
                {
                    double key = Math.Round(basePrice, 4, MidpointRounding.ToEven);
                    if (seenKeys.Contains(key)) continue;
                    seenKeys.Add(key);
                    // The third item is the member count plus the source bonus, and it is later
                    // used as clusterSize. For example, 5 members that include a zigzag high and
                    // the last bar's close give 5 + 3 + 2 + 1 = 11.
                    reps.Add((basePrice, "cluster:" + cluster.Count, cluster.Count + sourceScore));
                }
            }

            return reps;
        }

        /// <summary>
        /// Returns null when there are fewer than two candles, or when the last bar sits too far
        /// from the level. That means its close is more than 30% below or 45% above the level, or
        /// its high is more than 30% below. It also returns null when fewer than two spaced touches
        /// exist. Only bars before the last one are checked for touches and penalties.
        /// </summary>
        private static ClusterCandidate ScoreLevel(double level, IList<CandleData> candles,
            HashSet<int> localHighIndices, int clusterSize, string source)
        {
            int n = candles.Count;
            var last = candles[n - 1];
            int target = n - 1;
            if (target <= 0) return null;

            double closeDist = (double)last.Close / level - 1.0;
            double highDist = (double)last.High  / level - 1.0;
            if (closeDist < -0.30 || closeDist > 0.45 || highDist < -0.30) return null;

            int recentStart = Math.Max(0, target - 180);
            // priorHigh is the highest high of up to 80 bars before the last one, and it is the
            // reference for trendRatio.
            int priorStart  = Math.Max(0, target - 80);

            double priorHigh = double.MinValue;
            for (int i = priorStart; i < target; i++)
                if ((double)candles[i].High > priorHigh) priorHigh = (double)candles[i].High;

            // 1) 반복 터치
            var touchIdx = new List<int>();
            int localTouches = 0;
            int exactTouches = 0;
            int closeTouches = 0;
            // A bar touches the level when its high is within 3% or its close within 2.5%. Of
            // those bars, the method counts the ones that are fractal highs, the ones that hit
            // within 0.3%, and the ones that close within 1.5%.
            for (int i = 0; i < target; i++)
            {
                var c = candles[i];
                bool touchesHigh  = Math.Abs((double)c.High / level - 1) <= 0.03;
                bool touchesClose = Math.Abs((double)c.Close / level - 1) <= 0.025;
                if (touchesHigh || touchesClose)
                {
                    touchIdx.Add(i);
                    if (localHighIndices.Contains(i)) localTouches++;
                    if (Math.Abs((double)c.High / level - 1) <= 0.003
                     || Math.Abs((double)c.Close / level - 1) <= 0.003) exactTouches++;
                    if (Math.Abs((double)c.Close / level - 1) <= 0.015) closeTouches++;
                }
            }

            int rejections = 0;
            foreach (var i in touchIdx)
            {
                var c = candles[i];
                // A rejection is a touching bar whose high reaches to within 1.5% below the level
                // and whose close ends no more than 2.5% above it.
                if ((double)c.High >= level * 0.985 && (double)c.Close <= level * 1.025) rejections++;
            }

            // A touch is counted only if it is at least 3 bars after the last counted one. For
            // example, indices 10, 11, 12, 13, 20 count as 10, 13 and 20, which is 3.
            int touches = 0;
            int prev = -999;
            foreach (var i in touchIdx)
            {
                if (i - prev >= 3) { touches++; prev = i; }
            }
            if (touches < 2) return null;

            int episodes = TouchEpisodeCount(touchIdx, 12);
            int recentTouches = touchIdx.Count(i => i >= recentStart);

            // 2) 돌파 페널티
            int violations = 0;
            // Violations are closes more than 3.5% above the level within the 180-bar window.
            // Severe violations are highs more than 8% above it within the 80-bar window.
            for (int i = recentStart; i < target; i++)
                if ((double)candles[i].Close > level * 1.035) violations++;

            int severeViolations = 0;
            for (int i = priorStart; i < target; i++)
                if ((double)candles[i].High > level * 1.08) severeViolations++;

            // Because target is at least 1, the prior loop always runs, so the 1.0 fallback is
            // used only when priorHigh is 0. That value lands in the +34 trend band.
            double trendRatio = (priorHigh != double.MinValue && priorHigh != 0)
                ? level / priorHigh : 1.0;
            // True when the level lies inside the last bar's open-to-close body, edges included.
            bool bodyTouch = Math.Min((double)last.Open, (double)last.Close) <= level
                          && level <= Math.Max((double)last.Open, (double)last.Close);

            // 3) 점수
            double score = 0;
            // The score adds capped, weighted counts, then a close-distance band, then a trend
            // band. The bands are not continuous. closeDist 0.04 gives 18 − 5.2 = 12.8, but just
            // above 0.04 gives about 16. closeDist 0.07 gives 16 − 1.35 = 14.65, and −0.20 gives
            // −4. For trend, level 10,000 against priorHigh 10,200 is a ratio of 0.980, which adds
            // 34. Against 11,500 the ratio is 0.870, which subtracts about 9.1. Ratios above 1.10
            // add nothing.
            score += Math.Min(touches, 10) * 1.6;
            score += Math.Min(episodes, 6) * 1.6;
            score += Math.Min(recentTouches, 14) * 0.7;
            score += Math.Min(localTouches, 8) * 3.0;
            score += Math.Min(exactTouches, 8) * 1.4;
            score += Math.Min(closeTouches, 8) * 0.8;
            score += Math.Min(rejections, 10) * 0.8;
            score += Math.Min(clusterSize, 30) * 0.12;
            score += RoundStrength(level) * 3.0;
            if (bodyTouch) score += 10.0;

            // 최근 종가 거리
            if (-0.04 <= closeDist && closeDist <= 0.04)
                score += 18 - Math.Abs(closeDist) * 130;
            else if (0.04 < closeDist && closeDist <= 0.10)
                score += 16 - (closeDist - 0.04) * 45;
            else if (0.10 < closeDist && closeDist <= 0.16)
                score += 8 - (closeDist - 0.10) * 20;
            else if (-0.12 <= closeDist && closeDist < -0.04)
                score += 5;
            else
                score -= Math.Min(8.0, Math.Abs(closeDist) * 20.0);

            // 상승추세와의 관계
            if (0.98 <= trendRatio && trendRatio <= 1.04) score += 34;
            else if (0.95 <= trendRatio && trendRatio < 0.98) score += 22;
            else if (0.92 <= trendRatio && trendRatio < 0.95) score += 8;
            else if (trendRatio < 0.92) score -= Math.Min(40, (0.92 - trendRatio) * 180);
            else if (1.04 < trendRatio && trendRatio <= 1.10) score += 6;

            // Each recent close above the level costs 3.5 points, with the count capped at 20, so
            // the penalty is at most 70.
            score -= Math.Min(violations, 20) * 3.5;
            score -= Math.Min(severeViolations, 20) * 0.7;

            return new ClusterCandidate
            {
                Score = score,
                Level = level,
                Source = source,
                Touches = touches,
                Episodes = episodes,
                LocalHighTouches = localTouches,
                ExactTouches = exactTouches,
                CloseTouches = closeTouches,
                Rejections = rejections,
                Violations = violations,
                TrendRatio = trendRatio,
                CloseDistance = closeDist,
                ClusterSize = clusterSize
            };
        }

        /// <summary>
        /// Needs at least 30 candles, or it returns null with an empty list. candidates is never
        /// null. Each representative is expanded again with a 1.5% rounding window and scored. Only
        /// the best score is kept for each 4-decimal level, and the earlier candidate wins a tie.
        /// The results are ranked by score, with the higher level winning a tie, and the top level
        /// is returned.
        /// </summary>
        private static double? FindClusterCore(IList<CandleData> candles,
                                               out List<ClusterCandidate> candidates)
        {
            candidates = new List<ClusterCandidate>();
            if (candles.Count < 30) return null;

            int target = candles.Count - 1;
            // Take keeps the leading bars, so pivot indices still match positions in the full
            // candles list.
            var fractals = LocalExtrema(
                candles.Take(target).ToList(), 5);
            var zigzags  = ZigzagFilter(fractals, 0.055);

            var values = BuildPriceValues(candles, fractals, zigzags);
            var reps   = ClusterRepresentatives(values, 0.03);
            var localHighsAll = new HashSet<int>(
                fractals.Where(p => p.Kind == "H").Select(p => p.Index));

            var rawCands = new List<ClusterCandidate>();
            foreach (var (clp, src, clSize) in reps)
            {
                foreach (var rounded in RoundedVariants(clp, 0.015))
                {
                    var c = ScoreLevel(rounded, candles, localHighsAll,
                        clSize, src);
                    if (c != null) rawCands.Add(c);
                }
            }

            // 동일 레벨 키로 best 유지
            var dedup = new Dictionary<double, ClusterCandidate>();
            foreach (var c in rawCands)
            {
                double key = Math.Round(c.Level, 4, MidpointRounding.ToEven);
                ClusterCandidate cur;
                if (!dedup.TryGetValue(key, out cur) || c.Score > cur.Score)
                    dedup[key] = c;
            }

            if (dedup.Count == 0) return null;

            candidates = dedup.Values
                .OrderByDescending(c => c.Score)
                .ThenByDescending(c => c.Level)
                .ToList();
            return candidates[0].Level;
        }

        public static decimal? FindClusterResistance(IList<CandleData> candles)
        {
            List<ClusterCandidate> cands;
            var core = FindClusterCore(candles, out cands);
            if (!core.HasValue) return null;
            // Math.Round on a decimal uses ToEven by default, so a level of exactly 10,250.5
            // becomes 10,250.
            return Math.Round((decimal)core.Value);
        }

        /// <summary>
        /// Returns the same result as FindClusterCore and also exposes the ranked candidate list.
        /// </summary>
        public static double?
            FindClusterCoreWithCandidates(IList<CandleData> candles,
                                          out List<ClusterCandidate> candidates)
        {
            return FindClusterCore(candles, out candidates);
        }

        public enum ConfidenceLevel { 하, 중, 상 }

        /// <summary>
        /// AgreementPct is NaN when either level is missing or the detector level is 0. HzMargin
        /// equals the top score itself when the detector returns only one candidate.
        /// </summary>
        public sealed class ResistanceConfidence
        {
            public decimal? ClusterR;
            public double ClusterScore;
            public double AgreementPct;
            public double HzTopScore;
            public double HzMargin;
            public int HzTouches;
            public bool ClusterAgrees;
            public ConfidenceLevel Level;
            public string Display;
        }

        /// <summary>
        /// hzCands[0] is used as the top detector candidate and hzCands[1] as the runner-up. If the
        /// detector returns none, HzTopScore and HzTouches stay 0, which forces the weak-detector
        /// branch.
        /// </summary>
        public static ResistanceConfidence Evaluate(IList<CandleData> candles)
        {
            var r = new ResistanceConfidence();

            List<ClusterCandidate> cCands;
            var clusterLevel = FindClusterCore(candles, out cCands);
            r.ClusterR    = clusterLevel.HasValue ? (decimal?)Math.Round((decimal)clusterLevel.Value) : null;
            r.ClusterScore = cCands.Count > 0 ? cCands[0].Score : 0.0;

            List<HResCandidate> hzCands;
            var hzLevel = HorizontalResistanceDetector.FindCoreWithCandidates(
                candles, out hzCands);

            if (hzCands.Count > 0)
            {
                var best = hzCands[0];
                r.HzTopScore = best.Score;
                r.HzMargin   = hzCands.Count > 1
                    ? best.Score - hzCands[1].Score
                    : best.Score;
                r.HzTouches  = best.TouchCount;
            }

            // For example, a cluster level of 10,200 against a detector level of 10,000 gives
            // 2.0%. That is neither within 1.5% nor more than 4% apart, so the grade is 상 for a
            // strong detector, 중 for a middle one and 하 for a weak one.
            r.AgreementPct = (clusterLevel.HasValue && hzLevel.HasValue && hzLevel.Value != 0)
                ? Math.Abs(clusterLevel.Value / hzLevel.Value - 1.0) * 100.0
                : double.NaN;

            r.ClusterAgrees = !double.IsNaN(r.AgreementPct)
                && r.AgreementPct <= AGREE_NEAR;

            bool farApart = !double.IsNaN(r.AgreementPct)
                && r.AgreementPct > DISAGREE_PCT;

            bool strongHz = r.HzTopScore >= HZ_SCORE_HIGH
                         && r.HzTouches >= HZ_TOUCH_HIGH;

            ConfidenceLevel lvl;
            // The weak check comes first, so fewer than 2 touches overrides any score. When
            // AgreementPct is NaN, both ClusterAgrees and farApart are false, so a strong detector
            // with no cluster level still grades 상.
            if (r.HzTopScore < HZ_SCORE_LOW || r.HzTouches < 2)
            {
                // detector 근거 약함
                lvl = r.ClusterAgrees ? ConfidenceLevel.중 : ConfidenceLevel.하;
            }
            else if (strongHz)
            {
                lvl = farApart ? ConfidenceLevel.중 : ConfidenceLevel.상;
            }
            else
            {
                lvl = r.ClusterAgrees ? ConfidenceLevel.상 : ConfidenceLevel.중;
            }

            r.Level   = lvl;
            // Display holds the enum member's name, one of the Korean labels.
            r.Display = lvl.ToString();
            return r;
        }
    }
}
