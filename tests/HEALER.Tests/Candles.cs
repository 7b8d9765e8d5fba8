/*
 * Builds synthetic daily bars for the chart tests. Path takes (index, close) vertex pairs and
 * draws closes on straight lines between them. Zig turns a low/high zigzag into such pairs, and
 * Today appends one hand-set bar after the last date.
 */
using System;
using System.Collections.Generic;
using HEALER;

namespace HEALER.Tests
{
    /// <summary>테스트용 합성 일봉. 꼭짓점 사이를 직선 보간한 종가로 봉을 만든다.</summary>
    internal static class Candles
    {
        /// <summary>(봉번호, 종가) 꼭짓점 쌍. 시가=전일·당일 종가 중간, 고가=max(시가,종가), 저가=min×0.995.</summary>
        public static List<CandleData> Path(params int[] pts)
        {
            var list = new List<CandleData>();
            // Starting prev at the first close makes the first bar's open equal its close.
            decimal prev = pts[1];
            for (int k = 0; k + 3 < pts.Length; k += 2)
            {
                // Inner segments stop before their end vertex, which the next segment starts on.
                // Only the last segment includes it, so no bar repeats.
                bool lastSeg = k + 4 >= pts.Length;
                for (int i = pts[k]; i < pts[k + 2] || (lastSeg && i == pts[k + 2]); i++)
                {
                    // Example: vertices (0, 1000) and (10, 1500) give bar 4 a close of 1000 + 500
                    // × 4 / 10 = 1200.
                    decimal c = Math.Round(pts[k + 1] + (decimal)(pts[k + 3] - pts[k + 1]) * (i - pts[k]) / (pts[k + 2] - pts[k]));
                    decimal o = Math.Round((prev + c) / 2);
                    list.Add(new CandleData { Date = new DateTime(2024, 1, 1).AddDays(i), Open = o, Close = c, High = Math.Max(o, c), Low = Math.Min(o, c) * 0.995m, Volume = 1000 });
                    prev = c;
                }
            }
            return list;
        }

        /// <summary>lo↔hi 를 half 봉마다 오가는 톱니 (봉 n+1 개, lo 에서 시작).</summary>
        public static List<CandleData> Zig(int n, int lo, int hi, int half)
        {
            var pts = new List<int>();
            // Vertices sit at each multiple of half up to n, even ones at lo and odd ones at hi;
            // if n is not a multiple, bars stop at the last multiple.
            for (int i = 0; i <= n; i += half)
            {
                pts.Add(i);
                pts.Add(i / half % 2 == 0 ? lo : hi);
            }
            return Path(pts.ToArray());
        }

        /// <summary>당일 봉을 덧붙인다.</summary>
        public static List<CandleData> Today(this List<CandleData> list, decimal o, decimal h, decimal l, decimal c)
        {
            list.Add(new CandleData { Date = list[list.Count - 1].Date.AddDays(1), Open = o, High = h, Low = l, Close = c, Volume = 1000 });
            return list;
        }
    }
}
