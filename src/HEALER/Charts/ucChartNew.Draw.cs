/*
 * Draws the visible slice of the loaded bars into two ScottPlot plots, price on top and volume
 * below, that share one x scale in which x is the index within the view arrays. DrawChart cuts the
 * slice from the full arrays at the scroll position and picks a candle width that fits. It
 * computes the price range, which it stores in _currentYMin/_currentYMax, then adds the
 * plottables. Last, it sets limits and manual ticks from PriceTicks, VolumeTicks and DateTicks,
 * and refreshes both plots. StyleChartAxes hides the left axis so every tick label sits on the
 * right. AddChartCrosshair builds the hidden crosshairs that DrawChart stores in fields. The
 * Korean font name is resolved once, when the type is first used.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ScottPlot;

namespace HEALER
{
    public partial class ucChartNew
    {
        const float 우측축폭 = 55f;     // 가격/거래량 눈금 자리 (표시개수측정 · UpdateDateBox 와 같은 값)
        const float 날짜축높이 = 20f;   // 거래량 차트 아래 날짜 눈금

        /// <summary>한글이 나오는 글꼴: 글자로 찾고(윈도우), 못 찾으면 이름으로 (글자 찾기가 안 되는 Skia 빌드)</summary>
        internal static readonly string 한글글꼴 = 한글글꼴찾기();

        /// <summary>
        /// ScottPlot's glyph-based detection comes first. If it returns nothing, each listed family
        /// is probed through SkiaSharp and accepted only when the returned typeface reports exactly
        /// that family name, because FromFamilyName can return a substitute family. Otherwise the
        /// library default font is used.
        /// </summary>
        static string 한글글꼴찾기()
        {
            string f = Fonts.Detect("가");
            if (!string.IsNullOrEmpty(f)) return f;
            // Each probed typeface is disposed by the using block before the next name is tried.
            foreach (string name in new[] { "Malgun Gothic", "Gulim", "NanumGothic", "Noto Sans CJK KR" })
                using (var tf = SkiaSharp.SKTypeface.FromFamilyName(name))
                    if (tf != null && tf.FamilyName == name) return name;
            return Fonts.Default;
        }

        /// <summary>
        /// 보이는 구간(hScrollBar1.Value 부터 LargeChange 개)을 가격·거래량 차트에 그린다.
        /// 캔들 · 거래량 · 이평 · 볼린저 · 가로선 · 사선 · 지수 겹쳐보기 · 북마크 라벨 · 십자선 순서.
        /// 지수차트 모드에서는 DrawJisuFullChart 가 대신 그린다.
        /// </summary>
        private void DrawChart()
        {
            // Index-chart mode hands over the whole drawing, so nothing below runs in that mode.
            if (_jisuChartMode) { DrawJisuFullChart(); return; }
            // With no data, or with the control disposed, the previous picture is left as it is.
            if (FullTime == null || totalCnt < 1 || IsDisposed) return;

            int start = Math.Max(0, Math.Min(hScrollBar1.Value, totalCnt - 1));
            SliceViewArrays(start, hScrollBar1.LargeChange);
            if (viewTime == null || viewTime.Length == 0) return;
            start = _lastSliceStart;
            int count = viewTime.Length;
            extraPoints = 0;   // x 좌표 = 보이는 배열 인덱스

            ScottPlot.Plot pp = formsPlotPrice.Plot;
            ScottPlot.Plot vp = formsPlotVolume.Plot;
            pp.Clear();
            vp.Clear();

            // ── 캔들 폭: 가로선 라벨 자리를 빼고 들어가는 가장 큰 폭 (16…5), 안 되면 소수 픽셀 ──
            int 라벨폭 = 라인글자길이 > 0 ? 라인글자길이 * 7 + 10 : 16;
            // The data area is the plot width minus the right axis strip, never less than 60 px.
            double dataPx = Math.Max(60, formsPlotPrice.Width - 우측축폭);
            double pitch = 0;
            // Widths are tried from widest down, and the first width whose pitch (w+1) fits count
            // bars beside the label room wins. Example: width 855 gives dataPx 800, and no line
            // labels gives 라벨폭 16, so 784 px are left. With count 60, 784/17=46.1, 784/15=52.3 and
            // 784/13=60.3, so 캔들너비 becomes 12 with a pitch of 13.
            foreach (int w in new[] { 16, 14, 12, 10, 7, 5 })
                if ((dataPx - 라벨폭) / (w + 1) >= count) { 캔들너비 = w; pitch = w + 1; break; }
            // When even 5 px does not fit, the pitch becomes a fractional pixels-per-bar value (at
            // least 1) and the body width stays at 5.
            if (pitch == 0) { 캔들너비 = 5; pitch = Math.Max(1.0, (dataPx - 라벨폭) / count); }
            // xMax is in bar units: dataPx/pitch slots starting at -0.5. Continuing the example,
            // 800/13=61.54, so xMax=61.04 and lineExtra=61.04-59.5=1.54 bars after the last bar.
            double xMax = -0.5 + dataPx / pitch;             // 데이터 영역 오른쪽 끝 (라벨 자리 포함)
            double lineExtra = xMax - (count - 0.5);          // 마지막 봉 뒤 여백 (봉 수)

            // ── Y 범위: 보이는 구간(또는 전체) 고저 + 여백, yScaleDownFactor 만큼 넓힘 ──
            double lo = double.MaxValue, hi = double.MinValue;
            // Zero or negative lows, which mark bars with no trades, are left out of the low.
            for (int i = 0; i < count; i++)
            {
                if (viewLo[i] > 0 && viewLo[i] < lo) lo = viewLo[i];
                if (viewHi[i] > hi) hi = viewHi[i];
            }
            // The whole-period extremes widen the range only when chart_Min is positive.
            if (allScaleCheck && chart_Min > 0) { lo = Math.Min(lo, chart_Min); hi = Math.Max(hi, chart_Max); }
            // When no positive low was found, lo is still MaxValue, and a 1..2 range stands in.
            if (lo > hi) { lo = 1; hi = 2; }
            // Example: lo 9000 and hi 10000 give pad=max(50, 50)=50, mid 9500 and half 550, so the
            // range is 8950..10050 at factor 1.
            double pad = Math.Max((hi - lo) * 0.05, hi * 0.005);
            double mid = (hi + lo) / 2, half = (hi - lo) / 2 + pad;
            half *= yScaleDownFactor;
            _currentYMax = mid + half;
            // On a linear axis the bottom never goes below 0; on a log axis it never goes below
            // half the lowest low.
            _currentYMin = Math.Max(logScaleCheck ? lo * 0.5 : 0, mid - half);
            if (logScaleCheck && _currentYMin <= 0) _currentYMin = lo * 0.9;
            // Y turns prices into plot coordinates (log10 on a log axis).
            // _currentYMin/_currentYMax stay in price units and pass through Y only when they are
            // handed to the axes.
            double Y(double price) => logScaleCheck && price > 0 ? Math.Log10(price) : price;

            // ── 캔들 ──
            var ohlcs = new List<OHLC>(count);
            for (int i = 0; i < count; i++)
            {
                double o = viewOp[i], h = viewHi[i], l = viewLo[i], c = viewCl[i];
                if (l <= 0) { o = h = l = c = viewCl[i] > 0 ? viewCl[i] : 1; }   // 거래 없는 봉
                h = Math.Max(h, Math.Max(o, c)); l = Math.Min(l, Math.Min(o, c));  // 실시간 갱신 중 어긋난 봉 (OHLC 는 예외를 낸다)
                ohlcs.Add(new OHLC(Y(o), Y(h), Y(l), Y(c), viewTime[i], TimeSpan.FromDays(1)));
            }
            var cp = pp.Add.Candlestick(ohlcs);
            // Sequential places the candles at 0..count-1, whatever their times are, which matches
            // the volume bars' Position i and the tick indexes in DateTicks.
            cp.Sequential = true;
            // SymbolWidth is measured in x units, so the pixel width is divided by the pitch
            // (12/13≈0.92 in the example).
            cp.SymbolWidth = 캔들너비 / pitch;
            Color rColor = Color.FromColor(GlobalSetting.ColorCandleRising);
            Color fColor = Color.FromColor(GlobalSetting.ColorCandleFalling);
            int lineW = 캔들너비 >= 10 ? 2 : 1;
            cp.RisingColor = rColor; cp.FallingColor = fColor;
            cp.RisingFillStyle.Color = rColor; cp.RisingFillStyle.AntiAlias = false;
            cp.FallingFillStyle.Color = fColor; cp.FallingFillStyle.AntiAlias = false;
            cp.RisingLineStyle.Color = rColor; cp.RisingLineStyle.Width = lineW; cp.RisingLineStyle.AntiAlias = false;
            cp.FallingLineStyle.Color = fColor; cp.FallingLineStyle.Width = lineW; cp.FallingLineStyle.AntiAlias = false;

            // ── 거래량 (봉 색 따라감) ──
            var bars = new List<Bar>(count);
            // vMax sets the volume axis limit and the volume ticks.
            double vMax = 0;
            for (int i = 0; i < count; i++)
            {
                if (viewVo[i] > vMax) vMax = viewVo[i];
                // A bar whose close equals its open counts as rising and takes the rising colour.
                bool up = viewCl[i] >= viewOp[i];
                bars.Add(new Bar { Position = i, Value = viewVo[i], Size = 캔들너비 / pitch, FillColor = up ? rColor : fColor, LineWidth = 0 });
            }
            vp.Add.Bars(bars);

            // ── 이평 · 볼린저 (전체 배열로 계산, 보이는 구간만) ──
            DrawJisuIndicators(pp, FullClose, start, count, totalCnt, logScaleCheck);

            // ── 가로선 (라벨은 오른쪽 끝), 상한가선, 사선 ──
            if (isDispLine && lineTable != null)
            {
                // Rows come through DefaultView, so the view's filter applies. Deleted rows and
                // rows with a null value are skipped.
                foreach (DataRowView rv in lineTable.DefaultView)
                {
                    DataRow dr = rv.Row;
                    if (dr.RowState == DataRowState.Deleted || dr["value"] == DBNull.Value) continue;
                    // With onlyJoogi set, only lines saved under the current period string are
                    // drawn.
                    if (onlyJoogi && dr["joogi"].ToString() != joogiStr) continue;
                    DrawHLine(pp, Convert.ToDouble(dr["value"]), xMax);
                }
            }
            // The upper-limit line is drawn only when its checkbox is on and a positive limit
            // price is known.
            if (chkLineanghanga.Checked && sanghanga > 0)
            {
                var up = pp.Add.HorizontalLine(Y(sanghanga), 1f);
                up.Color = Color.FromColor(GlobalSetting.ColorUpperLine);
                up.LineStyle.AntiAlias = false;
            }
            DrawDiagonals(pp, lineExtra, xMax);   // 표시 여부는 안에서 (그리는 중인 사선은 항상)

            // ── 지수 겹쳐보기 (일봉에서 날짜로 맞춤) ──
            if (joogiInt == 2 && curJm != null)
            {
                // isDrawJisu 1 overlays a line and 2 overlays bars; any other value draws no
                // overlay.
                if (isDrawJisu == 1) DrawJisuLine(pp);
                else if (isDrawJisu == 2) DrawJisuBar(pp);
            }

            // ── 축 · 눈금 · 배치 ──
            pp.Axes.SetLimitsX(-0.5, xMax);
            // The price limits pass through Y so that a log axis gets log10 values.
            pp.Axes.SetLimitsY(Y(_currentYMin), Y(_currentYMax));
            vp.Axes.SetLimitsX(-0.5, xMax);
            // The volume axis tops out 10% above the largest bar, and at 1 when every volume is
            // zero.
            vp.Axes.SetLimitsY(0, vMax > 0 ? vMax * 1.1 : 1);
            pp.Axes.Right.Min = Y(_currentYMin); pp.Axes.Right.Max = Y(_currentYMax);   // 눈금은 오른쪽 축 (그림은 왼쪽 축)
            vp.Axes.Right.Min = 0; vp.Axes.Right.Max = vMax > 0 ? vMax * 1.1 : 1;
            // The styling runs before the tick generators are set, because StyleChartAxes replaces
            // only the top and left generators.
            StyleChartAxes(pp, false);
            StyleChartAxes(vp, true);
            pp.Axes.Right.TickGenerator = new ScottPlot.TickGenerators.NumericManual(PriceTicks(_currentYMin, _currentYMax).ToArray());
            vp.Axes.Right.TickGenerator = new ScottPlot.TickGenerators.NumericManual(VolumeTicks(vMax).ToArray());
            // Both plots get the same date tick positions. Only the volume plot shows the date
            // labels, since it is styled with showDates true.
            vp.Axes.Bottom.TickGenerator = new ScottPlot.TickGenerators.NumericManual(DateTicks().ToArray());
            pp.Axes.Bottom.TickGenerator = new ScottPlot.TickGenerators.NumericManual(DateTicks().ToArray());
            // PixelPadding takes left, right, bottom and top. Both plots keep the same right strip
            // so their x positions line up, and the volume plot also keeps 날짜축높이 px at the bottom
            // for dates.
            pp.Layout.Fixed(new PixelPadding(0, 우측축폭, 0, 0));
            vp.Layout.Fixed(new PixelPadding(0, 우측축폭, 날짜축높이, 0));

            // 마지막 종가 — 가격 눈금 자리에 초록 라벨
            var last = pp.Add.HorizontalLine(Y(viewCl[count - 1]), 0f);
            last.LineColor = Colors.Transparent;
            last.LabelOppositeAxis = true;
            last.LabelBackgroundColor = Color.FromHex("#339933");
            last.LabelFontColor = Colors.White;
            last.LabelBold = true;
            last.LabelFontSize = 11;
            last.LabelRotation = 0; last.LabelOffsetX = 2; last.LabelOffsetY = -7;
            last.LabelPixelPadding = new PixelPadding(2, 2, 0, 2);
            last.ManualLabelAlignment = Alignment.MiddleLeft;
            // The label text comes from the raw close, so it shows the price even on a log axis.
            last.Text = viewCl[count - 1].ToString("#,0");

            // ── 북마크 그룹 라벨 (데이터 영역 왼쪽 위, HitTestBookmark 와 같은 자리) ──
            _bookmarkAnnotationItems = curJm != null ? GetBookmarkGroups(curJm.종목코드) : new List<(int Id, string 그룹명)>();
            // bx collects each label's x offset in pixels: each label's measured width plus one
            // space width, using a 14 px bold GDI font.
            float bx = 5;
            using (var font = new System.Drawing.Font("굴림", 14f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel))
            {
                int space = System.Windows.Forms.TextRenderer.MeasureText(" ", font).Width;
                foreach ((int Id, string 그룹명) item in _bookmarkAnnotationItems)
                {
                    var a = pp.Add.Annotation(item.그룹명, Alignment.UpperLeft);
                    a.OffsetX = bx; a.OffsetY = 5;
                    a.LabelFontName = 한글글꼴;
                    a.LabelFontSize = 14; a.LabelBold = true;
                    a.LabelFontColor = Colors.White;
                    a.LabelBackgroundColor = Color.FromHex("#2F6B3A");
                    a.LabelBorderColor = Colors.Transparent;
                    a.LabelShadowColor = Colors.Transparent;
                    bx += System.Windows.Forms.TextRenderer.MeasureText(item.그룹명, font).Width + space;
                }
            }

            // ── 십자선 (마우스가 올라오면 보임) ──
            _crosshairPrice = AddChartCrosshair(pp);
            // pp.Clear() and vp.Clear() removed the old crosshairs, so new ones are created on
            // every draw and replace the fields.
            _crosshairVolume = AddChartCrosshair(vp);
            _crosshairVolume.VerticalLine.LabelBackgroundColor = Colors.Black;
            _crosshairVolume.VerticalLine.LabelFontColor = Colors.Yellow;
            _crosshairVolume.VerticalLine.LabelFontSize = 11;

            formsPlotPrice.Refresh();
            formsPlotVolume.Refresh();
            RestoreCrosshairIfMouseOver();
        }

        /// <summary>배경 · 테두리 · 격자 · 오른쪽 눈금 스타일 (showDates: 아래 날짜 눈금 표시)</summary>
        private static void StyleChartAxes(ScottPlot.Plot plot, bool showDates)
        {
            // Colours are read from GlobalSetting on every call, so changed settings take effect
            // on the next draw.
            plot.FigureBackground.Color = Color.FromColor(GlobalSetting.ColorChartFigureBg);
            plot.DataBackground.Color = Color.FromColor(GlobalSetting.ColorChartDataBg);
            plot.Grid.MajorLineColor = Color.FromColor(GlobalSetting.ColorChartGrid);
            Color frame = Color.FromColor(GlobalSetting.ColorChartFrame);
            Color text = Color.FromColor(GlobalSetting.ColorChartText);
            plot.Axes.Bottom.FrameLineStyle.Color = frame;
            plot.Axes.Top.FrameLineStyle.Color = frame;
            plot.Axes.Left.FrameLineStyle.Color = frame;
            plot.Axes.Right.FrameLineStyle.Color = frame;
            // The top and left axes get no ticks and the left axis is hidden, so all labels appear
            // on the right.
            plot.Axes.Top.TickGenerator = new ScottPlot.TickGenerators.EmptyTickGenerator();
            plot.Axes.Left.TickGenerator = new ScottPlot.TickGenerators.EmptyTickGenerator();
            plot.Axes.Left.IsVisible = false;
            plot.Axes.Right.IsVisible = true;
            plot.Axes.Right.TickLabelStyle.FontSize = 11;
            plot.Axes.Right.TickLabelStyle.FontName = 한글글꼴;   // 거래량 "만"
            plot.Axes.Bottom.TickLabelStyle.FontName = 한글글꼴;
            plot.Axes.Right.TickLabelStyle.ForeColor = text;
            plot.Axes.Bottom.TickLabelStyle.IsVisible = showDates;
            plot.Axes.Bottom.TickLabelStyle.ForeColor = text;
            plot.Axes.Bottom.TickLabelStyle.FontSize = 11;
            // The horizontal grid follows the right axis ticks, because the left axis has none.
            plot.Grid.YAxis = plot.Axes.Right;
            plot.Axes.AntiAlias(false);
            plot.Axes.Hairline(true);
        }

        /// <summary>가격 눈금: 1·2·5 단위로 6개 안팎, 로그축이면 위치만 log10</summary>
        private List<Tick> PriceTicks(double min, double max)
        {
            var ticks = new List<Tick>();
            double raw = (max - min) / 6.0;
            // A range of zero, a negative range or NaN gives no ticks.
            if (raw <= 0 || double.IsNaN(raw)) return ticks;
            // Example: the range 8950..10050 gives raw=183.3 and mag=100. 100 is too small but 200
            // fits, so step=200, and the ticks run from ceil(8950/200)*200=9000 up to 10000.
            double mag = Math.Pow(10, Math.Floor(Math.Log10(raw)));
            double step = mag * 10;
            foreach (double m in new[] { 1.0, 2.0, 5.0, 10.0 })
                if (mag * m >= raw) { step = mag * m; break; }
            // On a log axis the steps are still linear in price: only the positions are log10, the
            // labels stay as prices, and non-positive values are dropped.
            for (double v = Math.Ceiling(min / step) * step; v <= max; v += step)
                if (!logScaleCheck || v > 0)
                    ticks.Add(new Tick(logScaleCheck ? Math.Log10(v) : v, v.ToString("#,0")));
            return ticks;
        }

        /// <summary>거래량 눈금: 0 · 절반 · 최대 (만 단위)</summary>
        private static List<Tick> VolumeTicks(double vMax)
        {
            var ticks = new List<Tick>();
            // Two ticks are made, half and maximum. Values of 10000 or more are shown in units of
            // 만. Example: vMax 2,345,678 gives "117만" and "235만".
            if (vMax <= 0) return ticks;
            foreach (double v in new[] { vMax / 2, vMax })
                ticks.Add(new Tick(v, v >= 10000 ? (v / 10000).ToString("#,0") + "만" : v.ToString("#,0")));
            return ticks;
        }

        /// <summary>날짜 눈금: 일/주/월봉은 월·년 바뀌는 봉, 분/초봉은 날짜·시 바뀌는 봉</summary>
        private List<Tick> DateTicks()
        {
            // The loop starts at 1 because each bar is compared with the one before it, so the
            // first visible bar never gets a label.
            var ticks = new List<Tick>();
            int minGap = 6;   // 눈금 사이 최소 봉 수 (글자 겹침 방지)
            // Starting at -minGap means the first label is never blocked.
            int lastAt = -minGap;
            for (int i = 1; i < viewTime.Length; i++)
            {
                DateTime p = viewTime[i - 1], t = viewTime[i];
                string label = null;
                // For daily, weekly and monthly bars a year change gives "yy.MM". A month change
                // gives the bare month number (%M) only below monthly.
                if (joogiInt >= 2)
                {
                    if (t.Year != p.Year) label = t.ToString("yy.MM");
                    else if (t.Month != p.Month && joogiInt < 4) label = t.ToString("%M");
                }
                else
                {
                    if (t.Date != p.Date) label = t.ToString("MM/dd");
                    else if (t.Hour != p.Hour) label = t.ToString("HH:mm");
                }
                if (label == null) continue;
                // && binds tighter than ||, so a date change counts as a mark only for intraday
                // bars.
                bool yearMark = t.Year != p.Year || t.Date != p.Date && joogiInt < 2;
                // A label fewer than 6 bars after the last tick is dropped, unless it is a year
                // mark (a day mark intraday), which replaces the previous tick instead. Example:
                // month tick at 10 and year change at 13 leaves only the tick at 13.
                if (i - lastAt < minGap)
                {
                    if (!yearMark || ticks.Count == 0) continue;   // 년(분봉은 날짜) 바뀜이 우선: 가까운 앞 눈금을 밀어냄
                    ticks.RemoveAt(ticks.Count - 1);
                }
                ticks.Add(new Tick(i, label));
                lastAt = i;
            }
            return ticks;
        }

        /// <summary>점선 십자선 (숨김 상태로 만든다). 가로선 값은 오른쪽 눈금 자리에 표시</summary>
        private static ScottPlot.Plottables.Crosshair AddChartCrosshair(ScottPlot.Plot plot)
        {
            // The crosshair is created at (0,0) and hidden, so it shows up only after mouse code
            // positions it and makes it visible.
            var cs = plot.Add.Crosshair(0, 0);
            cs.IsVisible = false;
            cs.LineColor = Colors.Gray;
            cs.LineWidth = 1;
            cs.HorizontalLine.LinePattern = LinePattern.Dotted;
            cs.VerticalLine.LinePattern = LinePattern.Dotted;
            // The horizontal line's value label sits in the right strip, where the price ticks
            // are.
            cs.HorizontalLine.LabelOppositeAxis = true;
            cs.HorizontalLine.LabelBackgroundColor = Colors.Black;
            cs.HorizontalLine.LabelFontColor = Colors.Yellow;
            cs.HorizontalLine.LabelBold = true;
            cs.HorizontalLine.LabelFontSize = 11;
            cs.HorizontalLine.LabelRotation = 0;
            cs.HorizontalLine.LabelOffsetX = 2; cs.HorizontalLine.LabelOffsetY = -7;
            cs.HorizontalLine.LabelPixelPadding = new PixelPadding(1, 1, 0, 1);
            cs.HorizontalLine.ManualLabelAlignment = Alignment.MiddleLeft;
            cs.HorizontalLine.LabelFontName = 한글글꼴;
            return cs;
        }
    }
}
