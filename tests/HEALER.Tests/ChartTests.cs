/*
 * Unit-tests the support and resistance detectors and PatternClassifier on synthetic bars from
 * Candles, with no UI or server. Box and Descending build the two base shapes. Each test adds its
 * own today bar to put the close below, on or above the level.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using HEALER;
using Xunit;

namespace HEALER.Tests
{
    /// <summary>
    /// Not in a collection, so these tests take no fixture.
    /// </summary>
    public class ChartTests
    {
        // 8500↔10000 톱니: 고점이 10000 에 반복해서 닿고, 당일 봉이 10000 을 몸통으로 걸친다 (상승폭 부족)
        static List<CandleData> Box() => Candles.Zig(195, 8500, 10000, 15).Today(9800m, 10020m, 9750m, 9980m);

        // 6000→12000 급등 후 고점이 30봉마다 600씩 낮아지는 사선(당일 선 = 9700)
        static List<CandleData> Descending() => Candles.Path(0, 6000, 60, 12000, 75, 9000, 90, 11400, 105, 9000, 120, 10800, 135, 9000, 150, 10200, 165, 9000, 174, 9500);

        [Fact]
        public void Classify_수평저항_과_제외()
        {
            // The repeated 10000 peaks give a horizontal family with that level as resistance.
            var box = PatternClassifier.Classify(Box());
            Assert.Equal(PatternFamily.수평, box.Family);
            Assert.Equal(10000m, box.Resistance);

            // A today close of 5000 falls below the whole 7000 to 10000 range and is excluded with
            // an E3 note.
            var crash = PatternClassifier.Classify(Candles.Zig(195, 7000, 10000, 15).Today(5000m, 5100m, 4900m, 5000m));
            Assert.Equal(PatternFamily.제외, crash.Family);
            Assert.StartsWith("E3폭락", crash.Note);

            // Four bars are too few to classify.
            var few = PatternClassifier.Classify(Box().Take(4).ToList());
            Assert.Equal(PatternFamily.제외, few.Family);
            Assert.StartsWith("데이터부족", few.Note);

            // 위반 없는 강한 사선이 수평보다 우선 → 사선 + 그리기용 두 점
            var diag = PatternClassifier.Classify(Descending().Today(9500m, 9750m, 9450m, 9650m));
            Assert.Equal(PatternFamily.사선, diag.Family);
            // Anchors at 60, 90, 120 and 150 fall 600 per 30 bars, which is 20 per bar, so at
            // today's bar 175 the line is 10200 − 20 × 25 = 9700. DiagPrice1 is the first anchor.
            Assert.Equal(12000m, diag.DiagPrice1);
            Assert.Equal(9700m, diag.DiagPrice2);
        }

        [Fact]
        public void NearResistanceScreen_상승폭_추세_사선()
        {
            // Same today bar as Box but over a 7000 floor, so the close clears the 1.3 times rise
            // that Box misses.
            Assert.True(PatternClassifier.NearResistanceScreen(Candles.Zig(195, 7000, 10000, 15).Today(9800m, 10020m, 9750m, 9980m)));
            Assert.False(PatternClassifier.NearResistanceScreen(Box()));   // 저점 대비 1.3배 미만

            var down = Descending().Today(9500m, 9850m, 9450m, 9800m);     // 고점 회귀 기울기 하락
            Assert.False(PatternClassifier.NearResistanceScreen(down));
            // Dropping the uptrend requirement lets the falling-peak case pass.
            Assert.True(PatternClassifier.NearResistanceScreen(down, requireUptrend: false));

            // 종가가 고점의 78% 미만이면 사선 걸침/돌파일 때만 통과
            Func<decimal, List<CandleData>> deep = c => Candles.Path(0, 5000, 60, 12000, 75, 7000, 90, 11000, 105, 7000, 120, 10000, 135, 7000, 150, 9000, 165, 7000, 174, 8000).Today(c - 100, c + 50, c - 150, c);
            // 78% of the 12000 peak is 9360, so both closes, 9000 and 7500, are below it and the
            // diagonal decides.
            Assert.True(PatternClassifier.NearResistanceScreen(deep(9000m)));
            Assert.False(PatternClassifier.NearResistanceScreen(deep(7500m), requireUptrend: false));
        }

        [Fact]
        public void FindHorizontalResistance_반복고점()
        {
            Assert.Equal(10000m, HorizontalResistanceDetector.FindHorizontalResistance(Box()));
            // 19 bars give no horizontal level.
            Assert.Null(HorizontalResistanceDetector.FindHorizontalResistance(Box().Take(19).ToList()));
        }

        [Fact]
        public void DiagonalFind_돌파_걸침()
        {
            // Today's close of 9800 is above the 9700 line.
            var brk = DiagonalResistanceDetector.Find(Descending().Today(9500m, 9850m, 9450m, 9800m));
            Assert.Equal(DiagonalResistanceState.Break, brk.State);
            Assert.Equal(9700m, brk.LineToday);
            Assert.Equal(0, brk.Violations);
            // The first four anchors are the path's falling peaks.
            Assert.Equal(new[] { 60, 90, 120, 150 }, brk.Anchors.Take(4).Select(a => a.Index));
            Assert.Equal(12000m, brk.Anchors[0].Price);

            // Close 9650 is under the 9700 line while the high of 9750 crosses it.
            var touch = DiagonalResistanceDetector.Find(Descending().Today(9500m, 9750m, 9450m, 9650m));
            Assert.Equal(DiagonalResistanceState.Touch, touch.State);

            // 94% of 9700 is 9118, and the high of 8600 stays below it.
            Assert.Null(DiagonalResistanceDetector.Find(Descending().Today(8500m, 8600m, 8400m, 8500m)));   // 선의 94% 미달
        }

        [Fact]
        public void ClusterResistance_반복터치_신뢰도()
        {
            decimal? r = ResistanceConfidenceLayer.FindClusterResistance(Box());
            // Accepts a cluster level within 150 of the 10000 peaks.
            Assert.InRange(r.Value, 9850m, 10150m);
            var conf = ResistanceConfidenceLayer.Evaluate(Box());
            Assert.True(conf.ClusterAgrees);
            Assert.Equal(ResistanceConfidenceLayer.ConfidenceLevel.상, conf.Level);

            // 30봉 미만이면 군집 없음, 수평 detector 도 근거 없음(20봉 미만) → 하
            Assert.Null(ResistanceConfidenceLayer.FindClusterResistance(Box().Take(29).ToList()));
            Assert.Equal(ResistanceConfidenceLayer.ConfidenceLevel.하, ResistanceConfidenceLayer.Evaluate(Box().Take(19).ToList()).Level);
        }

        [Fact]
        public void Pivots_고저점_우측경계()
        {
            // Lows are the smaller of open and close × 0.995, so the bar at 20 closing 1000 gives
            // 995 and the last bar closing 1300 gives 1293.5. The two pivots nearest the end carry
            // IsRightEdge.
            var pivots = PivotPointDetector.FindSignificantPivots(Candles.Path(0, 1000, 10, 1500, 20, 1000, 30, 1400, 33, 1300));
            Assert.Equal(new[] { "10High1500False", "20Low995False", "30High1400True", "33Low1293.5True" },
                pivots.Select(p => p.Index + p.Kind.ToString() + p.Price.ToString("0.###") + p.IsRightEdge));
        }

        [Fact]
        public void ZigZag_같은종류교체_미세변동제거()
        {
            Func<int, PivotKind, decimal, PivotPoint> P = (i, k, v) => new PivotPoint { Index = i, Kind = k, Price = v };
            // The input is out of index order.
            var raw = new List<PivotPoint>
            {
                P(11, PivotKind.High, 120), P(1, PivotKind.High, 100), P(3, PivotKind.High, 110),
                P(5, PivotKind.Low, 108), P(7, PivotKind.Low, 90), P(9, PivotKind.High, 92),
            };
            // With a 5.5% threshold, highs 1 and 3 collapse to the higher 110, and lows 5 and 7
            // collapse to the lower 90. The high of 92 at 9 is only (92 − 90) / 90 ≈ 2.2% above
            // 90, so it is dropped, leaving 3, 7, 11.
            Assert.Equal(new[] { 3, 7, 11 }, PivotPointDetector.ApplyZigZagFilter(raw, 0.055m).Select(p => p.Index));
        }
    }
}
