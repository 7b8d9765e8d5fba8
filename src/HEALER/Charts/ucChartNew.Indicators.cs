/*
 * Draws overlays onto a ScottPlot price chart: moving averages and Bollinger bands from close
 * prices, the KOSPI or KOSDAQ index as a line or as OHLC bars rescaled into the price axis range,
 * a labeled horizontal price line, and diagonal lines anchored by two dates and prices. Each
 * indicator has two overloads. One works over a full close series and plots only a view window,
 * with x counted from the window start. The other works over an OHLC list and uses the list index
 * as x. The index and diagonal methods read shared control state (viewTime, FullTime, totalCnt,
 * extraPoints, logScaleCheck, _currentYMin/_currentYMax), so that state must already describe the
 * current view. In log mode every y value is passed through Log10 before plotting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using ScottPlot;
using ScottPlot.Plottables;
namespace HEALER
{
    public partial class ucChartNew : DevExpress.XtraEditors.XtraUserControl
    {
        /// <summary>
        /// Builds a simple moving average over the whole close series with a running sum, so bars
        /// at the left edge of the view still average real earlier history, then plots only the
        /// visible slice. Example with period 3 and closes 10, 11, 12, 13: ma[2] = 11 and ma[3] =
        /// 12. Entries before index period-1 stay 0 and are never plotted.
        /// </summary>
        private void DrawMA(ScottPlot.Plot plot, double[] fullClose, int fullCount, int viewStartFull, int viewCount, int period, System.Drawing.Color color, bool useLog = false)
        {
            // Nothing is drawn when the series is shorter than one full window.
            if (fullClose == null || fullCount < period) return;

            double[] ma = new double[fullCount];
            double sum = 0;
            for (int i = 0; i < fullCount; i++)
            {
                sum += fullClose[i];
                // Once more than period values have been added, the value leaving the window is
                // subtracted, so sum always holds exactly the last period closes.
                if (i >= period) sum -= fullClose[i - period];
                if (i >= period - 1) ma[i] = sum / period;
            }

            int viewEndFull = viewStartFull + viewCount;
            // Clamps the view end so that a view extending past the data never indexes beyond ma.
            if (viewEndFull > fullCount) viewEndFull = fullCount;

            var xs = new System.Collections.Generic.List<double>();
            var ys = new System.Collections.Generic.List<double>();

            // Starts at the later of the view start and the first full-window bar, which skips the
            // zero warm-up entries. The x value is relative to the view: with viewStartFull 100,
            // bar 105 is plotted at x = 5.
            for (int i = Math.Max(viewStartFull, period - 1); i < viewEndFull; i++)
            {
                double yVal = ma[i];
                // Only positive averages are logged; any others are plotted raw.
                if (useLog && yVal > 0) yVal = Math.Log10(yVal);
                xs.Add(i - viewStartFull);
                ys.Add(yVal);
            }

            // At least two points are needed to form a line, so a single visible value draws
            // nothing.
            if (xs.Count > 1)
            {
                var plottable = plot.Add.SignalXY(xs.ToArray(), ys.ToArray());
                plottable.Color = ScottPlot.Color.FromColor(color);
                plottable.LineWidth = 1;
                plottable.LineStyle.AntiAlias = false;
            }
        }

        /// <summary>
        /// This overload recomputes each window sum from scratch, so it costs period additions per
        /// bar. It uses the list index directly as x, with no view offset and no log transform.
        /// </summary>
        private void DrawMA(ScottPlot.Plot plot, List<ScottPlot.OHLC> ohlcList, int period, System.Drawing.Color color)
        {
            if (ohlcList.Count < period) return;

            var xs = new System.Collections.Generic.List<double>();
            var ys = new System.Collections.Generic.List<double>();

            for (int i = period - 1; i < ohlcList.Count; i++)
            {
                double sum = 0;
                for (int j = i - period + 1; j <= i; j++)
                    sum += ohlcList[j].Close;

                xs.Add(i);
                ys.Add(sum / period);
            }

            if (xs.Count > 1)
            {
                var plottable = plot.Add.SignalXY(xs.ToArray(), ys.ToArray());
                plottable.Color = ScottPlot.Color.FromColor(color);
                plottable.LineWidth = 1;
                plottable.LineStyle.AntiAlias = false;
            }
        }

        /// <summary>
        /// Computes the mean with a running sum, then the standard deviation of each window around
        /// that mean, and places the bands at mean ± stdDevMult·stdDev. Example window 10, 12, 14:
        /// the mean is 12 and the variance is (4+0+4)/3 ≈ 2.67, giving a deviation of about 1.633.
        /// With a multiplier of 2 the bands are about 15.27 and 8.73.
        /// </summary>
        private void DrawBollinger(ScottPlot.Plot plot, double[] fullClose, int fullCount, int viewStartFull, int viewCount, int period, double stdDevMult, System.Drawing.Color borderColor, System.Drawing.Color fillColor, bool useLog = false)
        {
            if (fullClose == null || fullCount < period) return;

            double[] ma = new double[fullCount];
            double[] stdDev = new double[fullCount];

            double sum = 0;
            for (int i = 0; i < fullCount; i++)
            {
                sum += fullClose[i];
                if (i >= period) sum -= fullClose[i - period];
                if (i >= period - 1)
                {
                    double m = sum / period;
                    ma[i] = m;
                    double variance = 0;
                    for (int j = i - period + 1; j <= i; j++)
                    {
                        double diff = fullClose[j] - m;
                        variance += diff * diff;
                    }
                    // Dividing by period rather than period-1 gives the population standard
                    // deviation.
                    stdDev[i] = Math.Sqrt(variance / period);
                }
            }

            int viewEndFull = viewStartFull + viewCount;
            if (viewEndFull > fullCount) viewEndFull = fullCount;

            var xs = new System.Collections.Generic.List<double>();
            var yUpper = new System.Collections.Generic.List<double>();
            var yLower = new System.Collections.Generic.List<double>();
            var yMid = new System.Collections.Generic.List<double>();

            // Uses the same visible-range and relative-x rule as DrawMA, which skips warm-up bars
            // whose ma and stdDev are still 0.
            for (int i = Math.Max(viewStartFull, period - 1); i < viewEndFull; i++)
            {
                double xFull = i - viewStartFull;
                double m = ma[i];
                double upper = m + stdDevMult * stdDev[i];
                double lower = m - stdDevMult * stdDev[i];

                // The positivity test is applied to the mean only, and when it passes all three
                // values are converted to Log10 together.
                if (useLog && m > 0)
                {
                    m = Math.Log10(m);
                    upper = Math.Log10(upper);
                    lower = Math.Log10(lower);
                }

                xs.Add(xFull);
                yMid.Add(m);
                yUpper.Add(upper);
                yLower.Add(lower);
            }

            if (xs.Count > 1)
            {
                double[] xArr = xs.ToArray();
                // The translucent fill (alpha 80 of 255) is added before the band lines, so the
                // lines draw on top of it.
                var fill = plot.Add.FillY(xArr, yUpper.ToArray(), yLower.ToArray());
                fill.FillColor = ScottPlot.Color.FromColor(fillColor).WithAlpha(80);

                var bU = plot.Add.SignalXY(xArr, yUpper.ToArray());
                bU.Color = ScottPlot.Color.FromColor(borderColor);
                bU.LineWidth = 1;
                bU.LineStyle.AntiAlias = false;

                var bL = plot.Add.SignalXY(xArr, yLower.ToArray());
                bL.Color = ScottPlot.Color.FromColor(borderColor);
                bL.LineWidth = 1;
                bL.LineStyle.AntiAlias = false;

                var bM = plot.Add.SignalXY(xArr, yMid.ToArray());
                bM.Color = ScottPlot.Color.FromColor(borderColor);
                bM.LineWidth = 1;
                // The dashed middle line keeps the moving average distinct from the two solid band
                // edges, which share the same color.
                bM.LinePattern = ScottPlot.LinePattern.Dashed;
                bM.LineStyle.AntiAlias = false;
            }
        }

        /// <summary>
        /// Same band math as the full-series overload, with each window recomputed from the list, x
        /// equal to the list index, and no log transform.
        /// </summary>
        private void DrawBollinger(ScottPlot.Plot plot, List<ScottPlot.OHLC> ohlcList, int period, double stdDevMult, System.Drawing.Color borderColor, System.Drawing.Color fillColor)
        {
            if (ohlcList.Count < period) return;

            var xs = new System.Collections.Generic.List<double>();
            var yUpper = new System.Collections.Generic.List<double>();
            var yLower = new System.Collections.Generic.List<double>();
            var yMid = new System.Collections.Generic.List<double>();

            for (int i = period - 1; i < ohlcList.Count; i++)
            {
                double sum = 0;
                for (int j = i - period + 1; j <= i; j++)
                    sum += ohlcList[j].Close;

                double m = sum / period;

                double variance = 0;
                for (int j = i - period + 1; j <= i; j++)
                {
                    double diff = ohlcList[j].Close - m;
                    variance += diff * diff;
                }

                double stdDev = Math.Sqrt(variance / period);

                xs.Add(i);
                yMid.Add(m);
                yUpper.Add(m + stdDevMult * stdDev);
                yLower.Add(m - stdDevMult * stdDev);
            }

            if (xs.Count > 1)
            {
                double[] xArr = xs.ToArray();
                
                var fillArea = plot.Add.FillY(xArr, yUpper.ToArray(), yLower.ToArray());
                fillArea.FillColor = ScottPlot.Color.FromColor(fillColor).WithAlpha(80);

                var bU = plot.Add.SignalXY(xArr, yUpper.ToArray());
                bU.Color = ScottPlot.Color.FromColor(borderColor);
                bU.LineWidth = 1;
                bU.LineStyle.AntiAlias = false;

                var bL = plot.Add.SignalXY(xArr, yLower.ToArray());
                bL.Color = ScottPlot.Color.FromColor(borderColor);
                bL.LineWidth = 1;
                bL.LineStyle.AntiAlias = false;

                var bM = plot.Add.SignalXY(xArr, yMid.ToArray());
                bM.Color = ScottPlot.Color.FromColor(borderColor);
                bM.LineWidth = 1;
                bM.LinePattern = ScottPlot.LinePattern.Dashed;
                bM.LineStyle.AntiAlias = false;
            }
        }

        /// <summary>
        /// 지수(KOSPI/KOSDAQ) 종가를 차트 위에 라인으로 그림
        /// 현재 종목의 시장구분(1=KOSPI, 그 외=KOSDAQ)에 따라 GlobalChart의 해당 시장 지수를 사용
        /// </summary>
        private void DrawJisuLine(ScottPlot.Plot plot)
        {
            bool isKospi = curJm.시장구분 == "1";
            var jisuDates = isKospi ? GlobalChart.KospiDates : GlobalChart.KosdaqDates;
            var jisuClose = isKospi ? GlobalChart.KospiClose : GlobalChart.KosdaqClose;
            // Stops quietly when the index data for the chosen market is missing or empty.
            if (jisuDates == null || jisuClose == null || jisuDates.Length == 0) return;
            var xs = new System.Collections.Generic.List<double>();
            var closes = new System.Collections.Generic.List<double>();
            int j = 0;
            // Walks viewTime and the index dates together with a cursor j that only moves forward,
            // so both sequences must be in ascending date order. The cursor stops at the last
            // index entry and never runs past the array.
            for (int i = 0; i < viewTime.Length; i++)
            {
                var vDate = viewTime[i].Date;
                while (j < jisuDates.Length - 1 && jisuDates[j].Date < vDate) j++;
                // Only exact calendar-date matches with a positive close are kept. If several view
                // bars fall on the same date, each of them receives that day's close.
                if (jisuDates[j].Date == vDate && jisuClose[j] > 0)
                {
                    xs.Add(i);
                    closes.Add(jisuClose[j]);
                }
            }
            // A line needs two points. This check also guards closes.Min/Max below, which would
            // fail on an empty list.
            if (xs.Count <= 1) return;
            // 전체기간 체크: 지수 전체 기간의 min/max로 매핑
            // 보기기간 체크: 차트에 표시되는 기간의 min/max로 매핑 (기본값)
            double closeMin, closeMax;
            if (allScaleCheck)
            {
                // Scans the whole index history, ignoring non-positive closes, so the scale stays
                // the same however the view is scrolled.
                closeMin = double.MaxValue; closeMax = double.MinValue;
                for (int idx = 0; idx < jisuClose.Length; idx++)
                {
                    if (jisuClose[idx] <= 0) continue;
                    if (jisuClose[idx] > closeMax) closeMax = jisuClose[idx];
                    if (jisuClose[idx] < closeMin) closeMin = jisuClose[idx];
                }
            }
            else
            {
                closeMin = closes.Min(); closeMax = closes.Max();
            }
            // A flat range, or no positive close at all (min still at MaxValue), would make
            // rawRange zero or negative, so nothing is drawn.
            if (closeMin >= closeMax) return;
            // 주가/지수 Y축을 각각 선형(또는 로그)으로 직접 매핑
            double yMin = logScaleCheck && _currentYMin > 0 ? Math.Log10(_currentYMin) : _currentYMin;
            double yMax = logScaleCheck && _currentYMax > 0 ? Math.Log10(_currentYMax) : _currentYMax;
            // The index range [closeMin, closeMax] is stretched linearly onto the current
            // price-axis range [yMin, yMax]. The index therefore fills the price pane's height and
            // its own units are not shown.
            double yRange = yMax - yMin;

            double rawMin = logScaleCheck && closeMin > 0 ? Math.Log10(closeMin) : closeMin;
            double rawMax = logScaleCheck && closeMax > 0 ? Math.Log10(closeMax) : closeMax;
            double rawRange = rawMax - rawMin;

            var ys = new double[closes.Count];
            for (int i = 0; i < closes.Count; i++)
            {
                double raw = logScaleCheck && closes[i] > 0 ? Math.Log10(closes[i]) : closes[i];
                // Worked example on a linear axis: price axis 1000..2000, index min 2400 and max
                // 2600. A close of 2500 maps to 1000 + (100/200)·1000 = 1500.
                ys[i] = yMin + (raw - rawMin) / rawRange * yRange;
            }

            var jisuPlot = plot.Add.SignalXY(xs.ToArray(), ys);
            var c = GlobalSetting.ColorJisu;
            // Alpha 100 of 255 keeps the index line translucent over the price candles.
            jisuPlot.Color = ScottPlot.Color.FromColor(System.Drawing.Color.FromArgb(100, c.R, c.G, c.B));
            jisuPlot.LineWidth = 1;
            jisuPlot.LineStyle.AntiAlias = false;
        }

        /// <summary>
        /// Draws the index as OHLC bars, each a vertical high-low stroke with an open tick to the
        /// left and a close tick to the right. It matches dates the same way as DrawJisuLine and
        /// maps values into the price axis through the high/low range with 5% padding.
        /// </summary>
        private void DrawJisuBar(ScottPlot.Plot plot)
        {
            // curJm.시장구분: "1"=KOSPI, 그 외(e.g. "2")=KOSDAQ.
            bool isKospi = curJm.시장구분 == "1";
            var jisuDates = isKospi ? GlobalChart.KospiDates : GlobalChart.KosdaqDates;
            var jisuOpen = isKospi ? GlobalChart.KospiOpen : GlobalChart.KosdaqOpen;
            var jisuHigh = isKospi ? GlobalChart.KospiHigh : GlobalChart.KosdaqHigh;
            var jisuLow = isKospi ? GlobalChart.KospiLow : GlobalChart.KosdaqLow;
            var jisuClose = isKospi ? GlobalChart.KospiClose : GlobalChart.KosdaqClose;
            // All five series must be present. Open, high, low and close are read at the same
            // index j as the date.
            if (jisuDates == null || jisuOpen == null || jisuHigh == null || jisuLow == null || jisuClose == null || jisuDates.Length == 0) return;

            // 상승은 빨강, 하락은 파랑
            var upColor = ScottPlot.Color.FromColor(System.Drawing.Color.FromArgb(100, 221, 51, 51));   // 상승: 빨강
            var downColor = ScottPlot.Color.FromColor(System.Drawing.Color.FromArgb(100, 51, 51, 221));  // 하락: 파랑

            var xs = new System.Collections.Generic.List<int>();
            var opens = new System.Collections.Generic.List<double>();
            var highs = new System.Collections.Generic.List<double>();
            var lows = new System.Collections.Generic.List<double>();
            var closes = new System.Collections.Generic.List<double>();

            int j = 0;
            for (int i = 0; i < viewTime.Length; i++)
            {
                var vDate = viewTime[i].Date;
                while (j < jisuDates.Length - 1 && jisuDates[j].Date < vDate) j++;
                // Index days with a non-positive high are treated as missing and skipped.
                if (jisuDates[j].Date == vDate && jisuHigh[j] > 0)
                {
                    xs.Add(i);
                    opens.Add(jisuOpen[j]);
                    highs.Add(jisuHigh[j]);
                    lows.Add(jisuLow[j]);
                    closes.Add(jisuClose[j]);
                }
            }
            // Unlike the line version, one bar is enough here because each bar is drawn as its own
            // separate segments.
            if (xs.Count < 1) return;

            // 전체기간 체크: 지수 전체 기간의 max/min으로 매핑
            // 보기기간 체크: 차트에 표시되는 기간의 max/min으로 매핑 (기본값)
            double jLow = double.MaxValue, jHigh = double.MinValue;
            if (allScaleCheck)
            {
                for (int idx = 0; idx < jisuHigh.Length; idx++)
                {
                    if (jisuHigh[idx] <= 0) continue;
                    if (jisuHigh[idx] > jHigh) jHigh = jisuHigh[idx];
                    // Lows count only when positive, and only on days whose high passed the check.
                    if (jisuLow[idx] > 0 && jisuLow[idx] < jLow) jLow = jisuLow[idx];
                }
            }
            else
            {
                for (int i = 0; i < highs.Count; i++)
                {
                    if (highs[i] > jHigh) jHigh = highs[i];
                    if (lows[i] > 0 && lows[i] < jLow) jLow = lows[i];
                }
            }
            // Also catches the case where no positive low was found, since jLow then stays at
            // MaxValue.
            if (jLow >= jHigh) return;
            // 상하 5% 여백 추가 (캔들 끝부분이 패인팅 경계에 닿지 않도록)
            double jRangePad = (jHigh - jLow) * 0.05;
            // Example: low 2400 and high 2600 give a padding of 10, so the mapped range becomes
            // 2390..2610.
            jLow -= jRangePad;
            jHigh += jRangePad;
            // 주가/지수 Y축을 각각 선형(또는 로그)으로 직접 매핑 (ScottPlot 축 변환 우회)
            double priceYMin = logScaleCheck && _currentYMin > 0 ? Math.Log10(_currentYMin) : _currentYMin;
            double priceYMax = logScaleCheck && _currentYMax > 0 ? Math.Log10(_currentYMax) : _currentYMax;
            double priceRange = priceYMax - priceYMin;

            double logJisuMin, logJisuMax;
            // The padded low must still be positive for log mapping. Otherwise both ends and Norm
            // work in raw units, although Norm still logs positive inputs whenever log mode is on.
            if (logScaleCheck && jLow > 0) { logJisuMin = Math.Log10(jLow); logJisuMax = Math.Log10(jHigh); }
            else { logJisuMin = jLow; logJisuMax = jHigh; }
            double logJisuRange = logJisuMax - logJisuMin;

            // Maps one index value to a y coordinate on the price axis using the padded index
            // range. Non-positive inputs are not logged.
            double Norm(double v)
            {
                double logged = logScaleCheck && v > 0 ? Math.Log10(v) : v;
                return priceYMin + (logged - logJisuMin) / logJisuRange * priceRange;
            }

            // 바 차트: 세로 심지, 왼쪽 시가 눈금, 오른쪽 종가 눈금 (NaN으로 구간 분리)
            double halfW = 0.5;
            var upXs = new System.Collections.Generic.List<double>();
            var upYs = new System.Collections.Generic.List<double>();
            var dnXs = new System.Collections.Generic.List<double>();
            var dnYs = new System.Collections.Generic.List<double>();
            // Each bar adds three two-point strokes separated by NaN points, so a single
            // ScatterLine can draw every bar of one color. For x = 5 this gives (5,low)-(5,high),
            // (4.5,open)-(5,open) and (5,close)-(5.5,close).
            for (int i = 0; i < xs.Count; i++)
            {
                double x = xs[i];
                double oP = Norm(opens[i]), cP = Norm(closes[i]);
                double hP = Norm(highs[i]), lP = Norm(lows[i]);
                // A bar whose close equals its open counts as rising.
                bool up = closes[i] >= opens[i];
                var barXs = up ? upXs : dnXs;
                var barYs = up ? upYs : dnYs;
                barXs.Add(x); barYs.Add(lP);
                barXs.Add(x); barYs.Add(hP);
                barXs.Add(double.NaN); barYs.Add(double.NaN);
                barXs.Add(x - halfW); barYs.Add(oP);
                barXs.Add(x); barYs.Add(oP);
                barXs.Add(double.NaN); barYs.Add(double.NaN);
                barXs.Add(x); barYs.Add(cP);
                barXs.Add(x + halfW); barYs.Add(cP);
                barXs.Add(double.NaN); barYs.Add(double.NaN);
            }

            // 상승 (빨강)
            if (upXs.Count > 0)
            {
                // At most two plottables are added here, one per direction, however many bars are
                // visible.
                var upSc = plot.Add.ScatterLine(upXs.ToArray(), upYs.ToArray());
                upSc.Color = upColor;
                upSc.LineWidth = 1;
                upSc.LineStyle.AntiAlias = false;
            }
            // 하락 (파랑)
            if (dnXs.Count > 0)
            {
                var dnSc = plot.Add.ScatterLine(dnXs.ToArray(), dnYs.ToArray());
                dnSc.Color = downColor;
                dnSc.LineWidth = 1;
                dnSc.LineStyle.AntiAlias = false;
            }
        }


        /// <summary>
        /// Draws a horizontal line at a price. The line's y position is logged in log mode, but the
        /// label shows the raw price with thousands separators. The label is anchored at its
        /// lower-right corner on (labelX, y), so it sits just above the line and ends at labelX.
        /// </summary>
        private void DrawHLine(ScottPlot.Plot plot, double priceValue, double labelX)
        {
            double yVal = logScaleCheck && priceValue > 0 ? Math.Log10(priceValue) : priceValue;
            var line = plot.Add.HorizontalLine(yVal, 2f);
            var lineColor = ScottPlot.Color.FromColor(GlobalSetting.ColorLine);
            line.Color = lineColor;
            line.LineStyle.Width = 1;
            line.LineStyle.AntiAlias = false;
            var label = plot.Add.Text(priceValue.ToString("#,#"), labelX, yVal);
            label.LabelFontSize = 11;
            label.LabelFontColor = ScottPlot.Color.FromColor(GlobalSetting.ColorChartText);
            label.LabelBackgroundColor = ScottPlot.Colors.Transparent;
            label.LabelAlignment = ScottPlot.Alignment.LowerRight;
        }

        /// <summary>
        /// 기간np지지저항 전용: GlobalCurrent.추출차트라인이 이 차트의 종목을 가리키면 true
        /// </summary>
        private bool ChoochoolLineActive
        {
            get
            {
                var l = GlobalCurrent.추출차트라인;
                // Also false in index-chart mode and when no stock is loaded, so DrawDiagonals
                // skips the extracted line in those cases.
                return l != null && !_jisuChartMode && curJm != null && l.종목코드 == curJm.종목코드;
            }
        }

        /// <summary>
        /// 추출차트라인 변경 시 차트 재그림. 차트갯수(=spinEdit 값)는 사용자 개별 설정값을
        /// 건드리지 않고, 차트 폭에 맞춰 봉 너비(캔들너비)만 재계산해 표시갯수를 규정한다.
        /// </summary>
        private void OnChoochoolChartLineChanged()
        {
            if (_jisuChartMode) return;
            // The cached value is cleared before the initialization check, so it is invalidated
            // even when no redraw follows.
            _cachedLineAreaPx = -1;
            if (!hasFinishedInitial || totalCnt <= 0) return;

            // The spin-edit count the user set; it is read but never changed here.
            int userCount = (int)intInputCntView.Value;
            int savedW = 캔들너비;
            int fitted = 표시개수측정();
            캔들너비 = savedW; // 표시개수측정 내부 캔들너비 변경 되돌림

            if (fitted > 0 && fitted != userCount)
            {
                int oldStart = hScrollBar1.Value;
                hScrollBar1.LargeChange = fitted;
                // Keeps the right edge fixed: oldStart + userCount is the old end, and the new
                // start backs off from it by the fitted count. Example: start 100, user count 120,
                // fitted 150 gives a new start of 70, with the same last bar at the right edge. A
                // negative result is clamped to 0.
                int newStart = oldStart + userCount - fitted;
                hScrollBar1.Value = newStart > 0 ? newStart : 0;
            }
            // Redraws whenever the chart is initialized, even when the fitted count equals the
            // user count.
            DrawChart();
        }

        // 우측 마진 확장분(캔들 수)만큼 END를 확장한다
        private void DrawDiagonals(ScottPlot.Plot plot, double lineExtraCandles = 0, double cclLabelX = double.NaN)
        {
            // View slot extraPoints is looked up in the first totalCnt entries of FullTime to find
            // startFull. Every diagonal is then computed in full-series indices and converted back
            // to view x.
            int startIdx = extraPoints;
            int startFull = -1;
            if (FullTime != null && viewTime != null && viewTime.Length > startIdx)
            {
                startFull = Array.IndexOf(FullTime, viewTime[Math.Min(startIdx, viewTime.Length - 1)], 0, totalCnt);
            }
            if (startFull < 0) return; // 매핑 불가 시 사선 계산 자체가 무의미하므로 조기 종료
            // Example: extraPoints 2, viewTime length 52, startFull 300 and lineExtraCandles 3.2
            // give endPos 49 and endFull 300 + 49 + 4 = 353. The extra margin is rounded up to
            // whole candles.
            int endPos = (viewTime.Length - 1) - startIdx;
            int endFull = startFull + endPos + (int)Math.Ceiling(lineExtraCandles);

            // 같은 (색상, 두께) 사선들을 NaN-분리된 폴리라인 하나로 합쳐 스캐터 객체 수를 줄인다(성능)
            var lineGroups = new System.Collections.Generic.Dictionary<ValueTuple<int, int>, ValueTuple<System.Collections.Generic.List<double>, System.Collections.Generic.List<double>>>();

            // 1. 사용자 그린 사선
            if (isDispDiagonal)
            {
                // User lines are grouped in lineGroups by (color, thickness). Each group becomes
                // one NaN-separated polyline.
                foreach (var dg in diagonalList)
                {
                    if (FullTime != null && totalCnt >= 1)
                    {
                        int i1 = FindDateIndex(FullTime, totalCnt, dg.Date1);
                        int i2 = FindDateIndex(FullTime, totalCnt, dg.Date2);
                        // A line is skipped if either anchor date is not found, or if both anchors
                        // fall on the same bar, because the slope would divide by zero.
                        if (i1 != FIND_DATE_FAIL && i2 != FIND_DATE_FAIL && i1 != i2)
                        {
                            // Both anchors are clamped into [startFull, endFull], so the segment
                            // is drawn only across the visible span plus the right margin. i1 may
                            // be later than i2, since the names only mean first and second.
                            int fullMinIdx = Math.Max(startFull, Math.Min(endFull, i1));
                            int fullMaxIdx = Math.Max(startFull, Math.Min(endFull, i2));
                            // If both anchors clamp to the same edge, the line lies wholly beyond
                            // one side of the view. It is then extended across the whole span.
                            // Example: anchors 10 and 20 with startFull 300 both clamp to 300, so
                            // the line is evaluated from 300 to 353.
                            if (fullMinIdx == fullMaxIdx) { fullMinIdx = startFull; fullMaxIdx = endFull; }

                            double priceMin, priceMax;
                            // In log mode, log prices are interpolated so the segment is straight
                            // on the log axis. Example: 100 at i1 = 0 and 200 at i2 = 10 give 400
                            // at index 20.
                            if (logScaleCheck && dg.Price1 > 0 && dg.Price2 > 0)
                            {
                                double lr = (Math.Log(dg.Price2) - Math.Log(dg.Price1)) / (i2 - i1);
                                priceMin = Math.Exp(Math.Log(dg.Price1) + lr * (fullMinIdx - i1));
                                priceMax = Math.Exp(Math.Log(dg.Price1) + lr * (fullMaxIdx - i1));
                            }
                            else
                            {
                                double r = (dg.Price2 - dg.Price1) / (i2 - i1);
                                priceMin = dg.Price1 + r * (fullMinIdx - i1);
                                priceMax = dg.Price1 + r * (fullMaxIdx - i1);
                            }

                            // Converts full indices back to view x, undoing the startFull mapping
                            // done at the top.
                            int xMin = (fullMinIdx - startFull) + startIdx;
                            int xMax = (fullMaxIdx - startFull) + startIdx;
                            double yMin = logScaleCheck && priceMin > 0 ? Math.Log10(priceMin) : priceMin;
                            double yMax = logScaleCheck && priceMax > 0 ? Math.Log10(priceMax) : priceMax;

                            // Diagonals with the same color value and thickness share one group,
                            // and so one plottable.
                            var lineKey = (dg.Color, dg.Thickness);
                            if (!lineGroups.ContainsKey(lineKey)) lineGroups[lineKey] = (new System.Collections.Generic.List<double>(), new System.Collections.Generic.List<double>());
                            var grp = lineGroups[lineKey];
                            // Adds the two end points followed by a NaN break, so the next segment
                            // in the group is not joined to this one.
                            grp.Item1.Add(xMin); grp.Item2.Add(yMin);
                            grp.Item1.Add(xMax); grp.Item2.Add(yMax);
                            grp.Item1.Add(double.NaN); grp.Item2.Add(double.NaN);
                        }
                    }
                }
            }

            // 2. 추출차트라인(기간np지지저항)이 이 차트의 종목에 해당할 때 그린다.
            var _cLine = ChoochoolLineActive ? GlobalCurrent.추출차트라인 : null;
            if (_cLine != null)
            {
                // A non-diagonal extracted line is drawn as a horizontal line at 저항선, and only
                // when that value is positive.
                if (!_cLine.사선 && _cLine.저항선 > 0)
                {
                    // 가로줄
                    double yL = logScaleCheck ? Math.Log10(_cLine.저항선) : _cLine.저항선;
                    var cl = plot.Add.HorizontalLine(yL, 2f);
                    cl.Color = ScottPlot.Color.FromColor(GlobalSetting.ColorChoochoolLine);
                    cl.LineStyle.Width = 1;
                    cl.LineStyle.AntiAlias = false;
                    // cclLabelX defaults to NaN, which means no label is drawn.
                    if (!double.IsNaN(cclLabelX))
                    {
                        var cclLabelText = plot.Add.Text(_cLine.저항선.ToString("#,#"), cclLabelX, yL);
                        cclLabelText.LabelFontSize = 11;
                        cclLabelText.LabelFontColor = ScottPlot.Color.FromColor(GlobalSetting.ColorChoochoolLine);
                        cclLabelText.LabelBackgroundColor = ScottPlot.Colors.Transparent;
                        cclLabelText.LabelAlignment = ScottPlot.Alignment.LowerRight;
                    }
                }
                else if (_cLine.사선 && FullTime != null && totalCnt > 0 && _cLine.가격1 > 0 && _cLine.가격2 > 0)
                {
                    // Both prices were already checked to be positive, so the log branch below
                    // needs no further check.
                    int ci1 = FindDateIndex(FullTime, totalCnt, _cLine.날자1);
                    int ci2 = FindDateIndex(FullTime, totalCnt, _cLine.날자2);
                    if (ci1 != FIND_DATE_FAIL && ci2 != FIND_DATE_FAIL && ci1 != ci2)
                    {
                        int span = Math.Abs(ci2 - ci1);
                        int ext = Math.Max(1, (int)Math.Ceiling(span * 0.2)); // 각 방향 20% 확장
                        int lo = Math.Min(ci1, ci2) - ext;
                        int hi = Math.Max(ci1, ci2) + ext;

                        int fullMinIdx = Math.Max(startFull, Math.Min(endFull, lo));
                        int fullMaxIdx = Math.Max(startFull, Math.Min(endFull, hi));
                        // Same fallback as for user lines: a line that lies wholly beyond one edge
                        // of the view is extended across the full visible span.
                        if (fullMinIdx == fullMaxIdx) { fullMinIdx = startFull; fullMaxIdx = endFull; }

                        double priceMin, priceMax;
                        if (logScaleCheck)
                        {
                            double lr = (Math.Log(_cLine.가격2) - Math.Log(_cLine.가격1)) / (ci2 - ci1);
                            priceMin = Math.Exp(Math.Log(_cLine.가격1) + lr * (fullMinIdx - ci1));
                            priceMax = Math.Exp(Math.Log(_cLine.가격1) + lr * (fullMaxIdx - ci1));
                        }
                        else
                        {
                            double rr = (_cLine.가격2 - _cLine.가격1) / (ci2 - ci1);
                            priceMin = _cLine.가격1 + rr * (fullMinIdx - ci1);
                            priceMax = _cLine.가격1 + rr * (fullMaxIdx - ci1);
                        }

                        int xMin = (fullMinIdx - startFull) + startIdx;
                        int xMax = (fullMaxIdx - startFull) + startIdx;
                        double cyMin = logScaleCheck && priceMin > 0 ? Math.Log10(priceMin) : priceMin;
                        double cyMax = logScaleCheck && priceMax > 0 ? Math.Log10(priceMax) : priceMax;
                        // Uses a fixed thickness of 1, so this line joins any user diagonal with
                        // the same color and thickness 1.
                        var cklKey = (GlobalSetting.ColorChoochoolLine.ToArgb(), 1);
                        if (!lineGroups.ContainsKey(cklKey)) lineGroups[cklKey] = (new System.Collections.Generic.List<double>(), new System.Collections.Generic.List<double>());
                        var cklGrp = lineGroups[cklKey];
                        cklGrp.Item1.Add(xMin); cklGrp.Item2.Add(cyMin);
                        cklGrp.Item1.Add(xMax); cklGrp.Item2.Add(cyMax);
                        cklGrp.Item1.Add(double.NaN); cklGrp.Item2.Add(double.NaN);
                    }
                }
            }

            // 3. 그리는 중인 사선
            if (사선그리는중)
            {
                // A preview of the line being drawn, taken from the current stock's two anchors.
                // It needs a set first date and two positive prices.
                if (curJm != null && curJm.xDate1 != DateTime.MinValue && curJm.yValue1 > 0 && curJm.yValue2 > 0)
                {
                    int i1 = FindDateIndex(FullTime, totalCnt, curJm.xDate1);
                    int i2 = FindDateIndex(FullTime, totalCnt, curJm.xDate2);
                    if (i1 != FIND_DATE_FAIL && i2 != FIND_DATE_FAIL && i1 != i2)
                    {
                        // Unlike the saved lines, anchors that clamp to the same edge are not
                        // widened here, so the preview then reduces to a single point.
                        int fullMinIdx = Math.Max(startFull, Math.Min(endFull, i1));
                        int fullMaxIdx = Math.Max(startFull, Math.Min(endFull, i2));

                        double priceMin, priceMax;
                        if (logScaleCheck && curJm.yValue1 > 0 && curJm.yValue2 > 0)
                        {
                            double lr = (Math.Log(curJm.yValue2) - Math.Log(curJm.yValue1)) / (i2 - i1);
                            priceMin = Math.Exp(Math.Log(curJm.yValue1) + lr * (fullMinIdx - i1));
                            priceMax = Math.Exp(Math.Log(curJm.yValue1) + lr * (fullMaxIdx - i1));
                        }
                        else
                        {
                            double r = (curJm.yValue2 - curJm.yValue1) / (i2 - i1);
                            priceMin = curJm.yValue1 + r * (fullMinIdx - i1);
                            priceMax = curJm.yValue1 + r * (fullMaxIdx - i1);
                        }

                        int xMin = (fullMinIdx - startFull) + startIdx;
                        int xMax = (fullMaxIdx - startFull) + startIdx;
                        double yMin = logScaleCheck && priceMin > 0 ? Math.Log10(priceMin) : priceMin;
                        double yMax = logScaleCheck && priceMax > 0 ? Math.Log10(priceMax) : priceMax;
                        // The preview uses the current diagonal color and thickness setting, so it
                        // joins any saved line with that same style.
                        var drawKey = (GlobalSetting.ColorDiagonal.ToArgb(), thicknessDiagonal);
                        if (!lineGroups.ContainsKey(drawKey)) lineGroups[drawKey] = (new System.Collections.Generic.List<double>(), new System.Collections.Generic.List<double>());
                        var draw = lineGroups[drawKey];
                        draw.Item1.Add(xMin); draw.Item2.Add(yMin);
                        draw.Item1.Add(xMax); draw.Item2.Add(yMax);
                        draw.Item1.Add(double.NaN); draw.Item2.Add(double.NaN);
                    }
                }
            }

            // 4. 그룹별 폴리라인 일괄 출력 (객체 수 O(n) → O(종류) 수준으로 감소)
            foreach (var kvg in lineGroups)
            {
                // Emits one ScatterLine per style group. The color is rebuilt from the ARGB key
                // and the line width from the thickness key.
                var grp = kvg.Value;
                if (grp.Item1.Count > 0)
                {
                    var sc = plot.Add.ScatterLine(grp.Item1.ToArray(), grp.Item2.ToArray());
                    sc.Color = ScottPlot.Color.FromARGB(kvg.Key.Item1);
                    sc.LineWidth = kvg.Key.Item2;
                    sc.LineStyle.AntiAlias = false;
                }
            }
        }
    }
}
