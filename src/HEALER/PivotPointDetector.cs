/*
 * Finds the key highs and lows in a candle series in two passes. The first pass marks each bar
 * whose high or low is the extreme of a window around it. The second pass turns those marks into
 * alternating highs and lows, with each swing moving at least a given ratio. Both passes order
 * points by bar index, putting a High before a Low on the same bar. The class keeps no state, so
 * the methods can be called in any order.
 */
using System;
using System.Collections.Generic;

namespace HEALER
{
    /// <summary>
    /// ローソク足列から重要な高値・安値（ピボットポイント）を検出する
    ///
    /// 処理は 2 段階
    /// 1. FindLocalExtrema : ローカル高値安値を抽出
    /// 2. ApplyZigZagFilter: 連続する同種や微小な値動きを間引き、交互性を保つ
    ///    minMoveRatio 以上の比率で動いた場合にのみ採用する
    /// </summary>
    public static class PivotPointDetector
    {
        /// <summary>
        /// With the defaults, a pivot must be the extreme of up to 11 bars. The next opposite pivot
        /// must also lie at least 5.5% away from it.
        /// </summary>
        public static List<PivotPoint> FindSignificantPivots(
            IList<CandleData> candles,
            int window = 5,
            decimal minMoveRatio = 0.055m)
        {
            var extrema = FindLocalExtrema(candles, window);
            return ApplyZigZagFilter(extrema, minMoveRatio);
        }

        public static List<PivotPoint> FindLocalExtrema(IList<CandleData> candles, int window)
        {
            var result = new List<PivotPoint>();

            // At least window + 1 candles are needed, which is 6 with the default window; shorter
            // or null input yields an empty list.
            if (candles == null || candles.Count <= window)
                return result;

            // Starting at window gives every candidate a full left side. The right side is clipped
            // near the end of the series instead of being skipped.
            for (int i = window; i < candles.Count; i++)
            {
                int left  = i - window;
                int right = Math.Min(candles.Count - 1, i + window);

                // Example: 20 candles, window 5, i = 17 gives right = 19, so rightBars = 2 and the
                // point is provisional.
                int rightBars = right - i;
                bool isRightEdge = rightBars < window;

                decimal targetHigh = candles[i].High;
                decimal targetLow  = candles[i].Low;

                bool isTopExtremum = true;
                bool isBottomExtremum = true;

                for (int j = left; j <= right; j++)
                {
                    if (j == i)
                        continue;

                    // The comparisons are strict, so a neighbour with an equal high or low does
                    // not disqualify the bar. A flat top or bottom can therefore yield several
                    // pivots.
                    if (candles[j].High > targetHigh) isTopExtremum = false;
                    if (candles[j].Low < targetLow) isBottomExtremum = false;

                    if (!isTopExtremum && !isBottomExtremum)
                        break;
                }

                // A bar can be both the highest and lowest of its window, as an outside bar can
                // be, and then it produces two points.
                if (isTopExtremum)
                {
                    result.Add(new PivotPoint
                    {
                        Index = i,
                        Date = candles[i].Date,
                        Kind = PivotKind.High,
                        Price = targetHigh,
                        IsRightEdge = isRightEdge,
                        RightBars = rightBars
                    });
                }

                if (isBottomExtremum)
                {
                    result.Add(new PivotPoint
                    {
                        Index = i,
                        Date = candles[i].Date,
                        Kind = PivotKind.Low,
                        Price = targetLow,
                        IsRightEdge = isRightEdge,
                        RightBars = rightBars
                    });
                }
            }

            // The sort puts a High ahead of a Low when both come from the same bar, which is the
            // order the filter relies on.
            result.Sort(CompareByIndex);
            return result;
        }

        public static List<PivotPoint> ApplyZigZagFilter(
            IList<PivotPoint> points,
            decimal minMoveRatio)
        {
            var result = new List<PivotPoint>();

            if (points == null || points.Count == 0)
                return result;

            // Sorting a copy leaves the caller's list in its original order.
            var sorted = new List<PivotPoint>(points);
            sorted.Sort(CompareByIndex);

            for (int i = 0; i < sorted.Count; i++)
            {
                PivotPoint cur = sorted[i];

                if (result.Count == 0)
                {
                    result.Add(cur);
                    continue;
                }

                PivotPoint last = result[result.Count - 1];

                // Consecutive points of the same kind collapse into the more extreme one. A later,
                // lower high is dropped, while a higher one takes its place.
                if (cur.Kind == last.Kind)
                {
                    bool replaceHigh = (cur.Kind == PivotKind.High) && (cur.Price > last.Price);
                    bool replaceLow  = (cur.Kind == PivotKind.Low)  && (cur.Price < last.Price);

                    if (replaceHigh || replaceLow)
                        result[result.Count - 1] = cur;

                    continue;
                }

                decimal move = Math.Abs(cur.Price - last.Price);
                // The move is measured relative to the last kept price. For example, from a low of
                // 100 a high of 106 gives 0.06, which passes the default 0.055.
                decimal ratio = move / last.Price;

                // A rejected point leaves the last kept point unchanged, so a later point of that
                // kind can still replace it.
                if (ratio >= minMoveRatio)
                    result.Add(cur);
            }

            return result;
        }

        /// <summary>
        /// Index 順にソート
        /// 同 Index に High / Low が両方あれば High -> Low の順に整える
        /// </summary>
        private static int CompareByIndex(PivotPoint a, PivotPoint b)
        {
            int byIndex = a.Index.CompareTo(b.Index);
            if (byIndex != 0) return byIndex;

            if (a.Kind == b.Kind) return 0;

            // 同 Index に High / Low が両方あれば、高値を先に置く
            return a.Kind == PivotKind.High ? -1 : 1;
        }
    }
}
