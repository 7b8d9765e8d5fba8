/*
 * Tracks the mouse over the index price and volume plots and handles the side panels of the chart
 * control. Hovering either plot turns the cursor pixel into a visible candle offset (the scroll
 * bar's Value plus the rounded plot X). It then moves the last crosshair on both plots to that X,
 * and in daily mode shows that date's cached report in the floating overlay and the docked report
 * box. Diagonal lines are stored by date and price and mapped back to indices by a nearest-date
 * search; they are drawn grouped by color and thickness, and hit-tested in pixel space. The rest
 * picks candle width and visible count from the plot width, shows bookmark groups in a drop-down
 * list, and builds the trade-settings header and edit panel.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace HEALER
{

    public partial class ucChartNew : DevExpress.XtraEditors.XtraUserControl
    {
        #region 지수차트 호버 정보 표시 (InfoOverlay 재활용)

        /// <summary>
        /// formsPlotPrice 마우스 이동 시 지수차트에 십자선 + 호버 정보 표시
        /// </summary>
        private void HandleJisuCrosshair(int mouseX, int mouseY)
        {
            // Minute mode reads its own date arrays, otherwise the shared daily arrays are used;
            // both must exist, although only the KOSPI array is indexed below.
            var 코스피 = _jisuMinuteMode ? _jminKospiDates : GlobalChart.KospiDates;
            var 코스닥 = _jisuMinuteMode ? _jminKosdaqDates : GlobalChart.KosdaqDates;
            if (코스피 == null || 코스닥 == null) return;

            // 차트에 현재 표시 중인 인덱스 범위
            int startIdx = hScrollBar1.Value;
            int largeChange = hScrollBar1.LargeChange;
            // The visible window starts at the scroll bar Value and spans LargeChange candles, cut
            // short at the array end; e.g. Value 100, LargeChange 120 and 180 dates give endIdx
            // 180 and duration 80.
            int endIdx = Math.Min(startIdx + largeChange, 코스피.Length);
            int duration = endIdx - startIdx;
            if (duration <= 0) return;

            // 마우스 X 픽셀 → 캔들 인덱스 (formsPlotPrice 기준)
            var mouseCoords = formsPlotPrice.Plot.GetCoordinates(new ScottPlot.Pixel(mouseX, mouseY));
            // X는 반올림해서 캔들 인덱스로 계산
            int candleIdx = (int)Math.Round(mouseCoords.X);
            // Plot X 0 is the first visible candle, so rounding gives an offset into the window (X
            // 3.4 → 3, X 3.6 → 4); offsets outside 0..duration-1 end the hover without touching
            // either crosshair.
            if (candleIdx < 0 || candleIdx >= duration) return;

            // Absolute index into the date array, e.g. Value 100 plus offset 4 gives 104.
            int dateIdx = startIdx + candleIdx;
            // 분봉 모드면 "HH:mm" 표시, 일봉이면 "yy.MM.dd"
            string dateStr = _jisuMinuteMode ? 코스피[dateIdx].ToString("HH:mm") : 코스피[dateIdx].ToString("yy.MM.dd");

            // 지수차트 십자선을 여기서 그린다
            var cs = GetLastCrosshair(formsPlotPrice.Plot);
            // GetLastCrosshair returns null when the plot holds no crosshair, and that plot is
            // then left as it was.
            if (cs != null)
            {
                cs.IsVisible = true;
                // 마우스 픽셀 → 실제 데이터 좌표 (보간값)
                double hy = mouseCoords.Y;
                // Position keeps the unrounded X, so the vertical line follows the mouse exactly
                // while its label shows the date of the rounded candle.
                cs.Position = new ScottPlot.Coordinates(mouseCoords.X, mouseCoords.Y);
                cs.HorizontalLine.IsVisible = true;
                // "#,0.00" gives thousands separators and two decimals, e.g. 2534.5 → "2,534.50".
                cs.HorizontalLine.Text = hy.ToString("#,0.00");
                cs.VerticalLine.IsVisible = true;

                // 반대편 축에는 라벨 넣지 않음
                cs.VerticalLine.LabelOppositeAxis = false;
                // VerticalLine 라벨 스타일 — 녹색 배경 + 흰 굵은 글자 11px
                cs.VerticalLine.LabelBackgroundColor = ScottPlot.Color.FromHex("#339933");
                cs.VerticalLine.LabelFontColor = ScottPlot.Colors.White;
                cs.VerticalLine.LabelBold = true;
                cs.VerticalLine.LabelFontSize = 11;
                cs.VerticalLine.LabelPixelPadding = new ScottPlot.PixelPadding(2, 2, 0, 2);
                cs.VerticalLine.LabelOffsetY = 6;
                cs.VerticalLine.Text = dateStr;
                formsPlotPrice.Refresh();
            }

            // 보조 차트에도 동일 날짜 십자선 (세로선만)
            var cs2 = GetLastCrosshair(formsPlotVolume.Plot);
            if (cs2 != null)
            {
                // The mouse is not over the volume plot, so its Y is taken at that plot's vertical
                // middle; only the X carries over, and the horizontal line there is hidden anyway.
                var volumeCoords = formsPlotVolume.Plot.GetCoordinates(new ScottPlot.Pixel(mouseX, formsPlotVolume.Height / 2));
                cs2.IsVisible = true;
                // Reuses the price plot's X coordinate, relying on both plots sharing the same
                // candle-index X axis.
                cs2.Position = new ScottPlot.Coordinates(mouseCoords.X, volumeCoords.Y);
                cs2.HorizontalLine.IsVisible = false;
                cs2.HorizontalLine.Text = "";
                cs2.VerticalLine.IsVisible = true;
                cs2.VerticalLine.Text = "";
                formsPlotVolume.Refresh();
            }

            // 분봉 모드일 때는 보고서 오버레이 없이 십자선만 그림
            if (_jisuMinuteMode) return;

            // 보고서 오버레이
            DateTime hoverDate = 코스피[dateIdx].Date;
            // Daily mode only: the date part of the hovered candle is the key for the cached
            // report lookup.
            ShowJisuReportOverlay(hoverDate, mouseX, mouseY, formsPlotPrice);
        }

        /// <summary>
        /// 지수차트용 사선 그리기 (코스피/코스닥 공용) — 색상/두께별로 묶어 ScatterLine으로 그림
        /// </summary>
        private void DrawJisuDiagonals(ScottPlot.Plot plot, DateTime[] dates, int startIdx, int duration, List<DiagonalItem> diagList)
        {
            // Nothing is drawn for a null or empty date array or a null list; an empty list falls
            // through and adds no plottables.
            if (dates == null || dates.Length == 0 || diagList == null) return;

            // Segments with the same color and thickness are gathered into one X/Y list pair, so
            // each group becomes a single ScatterLine.
            var colorGroups = new Dictionary<(int color, int thickness), (List<double> xs, List<double> ys)>();

            foreach (var diag in diagList)
            {
                // Each endpoint date maps to its nearest date index, clamped to the array ends, so
                // dates outside the loaded range snap to the first or last candle.
                int idx1 = FindJisuDateIndex(dates, diag.Date1);
                int idx2 = FindJisuDateIndex(dates, diag.Date2);
                // Equal indices would make the slope divide by zero, so lines that collapse to one
                // candle are skipped.
                if (idx1 == idx2) continue;

                double plotX1 = idx1 - startIdx;
                double plotX2 = idx2 - startIdx;

                // Price change per candle, e.g. prices 100 to 130 over indices 10 to 40 give a
                // slope of 1.0.
                double slope = (diag.Price2 - diag.Price1) / (idx2 - idx1);
                double clampedStartIdx = Math.Max(idx1, startIdx);
                double clampedEndIdx = Math.Min(idx2, startIdx + duration - 1);
                // Endpoints are clipped to the visible window and their prices recomputed on the
                // same line; e.g. idx1 10, startIdx 20, slope 1.0 and Price1 100 give a clipped
                // start of price 110 at plot X 0.
                double clippedY1 = diag.Price1 + slope * (clampedStartIdx - idx1);
                double clippedY2 = diag.Price1 + slope * (clampedEndIdx - idx1);

                // Plot X is clamped to the window the same way, so each clipped point stays on the
                // original line.
                plotX1 = Math.Max(0, plotX1);
                plotX2 = Math.Min(duration - 1, plotX2);

                if (plotX1 >= duration && plotX2 >= duration) continue;
                if (plotX1 < 0 && plotX2 < 0) continue;

                // Grouping key is the stored color value and line thickness.
                var key = (diag.Color, diag.Thickness);
                if (!colorGroups.ContainsKey(key))
                    colorGroups[key] = (new List<double>(), new List<double>());

                var g = colorGroups[key];
                g.xs.Add(plotX1); g.ys.Add(clippedY1);
                g.xs.Add(plotX2); g.ys.Add(clippedY2);
                // NaN 구분자로 선 연결 방지
                g.xs.Add(double.NaN); g.ys.Add(double.NaN);
            }

            foreach (var kv in colorGroups)
            {
                var g = kv.Value;
                if (g.xs.Count == 0) continue;

                // Each group is drawn as one ScatterLine, with the color read as a packed ARGB
                // int, the thickness used as line width, and anti-aliasing off.
                var scatter = plot.Add.ScatterLine(g.xs.ToArray(), g.ys.ToArray());
                scatter.Color = ScottPlot.Color.FromARGB(kv.Key.color);
                scatter.LineWidth = kv.Key.thickness;
                scatter.LineStyle.AntiAlias = false;
            }
        }

        /// <summary>
        /// 지수차트용 사선 찾기 — ScottPlot 좌표 변환으로 (id, price) 기반
        /// </summary>
        private DiagonalItem FindNearestJisuDiagonal(ScottPlot.WinForms.FormsPlot plot, List<DiagonalItem> diagList, DateTime[] dates, int startIdx, int mouseX, int mouseY, double threshold)
        {
            // Returns the first diagonal, in list order, whose segment lies within threshold
            // pixels of the mouse, or null when none does or the inputs are missing.
            if (dates == null || dates.Length == 0 || diagList == null) return null;

            foreach (var diag in diagList)
            {
                // DateTime → 차트 인덱스(FindJisuDateIndex)로 찾기
                int idx1 = FindJisuDateIndex(dates, diag.Date1);
                int idx2 = FindJisuDateIndex(dates, diag.Date2);
                if (idx1 == idx2) continue;

                // Unlike drawing, endpoints are not clipped here; the whole segment is mapped to
                // pixels, including any part outside the visible window.
                double plotX1 = idx1 - startIdx;
                double plotX2 = idx2 - startIdx;

                // 픽셀 좌표 (차트 보이는 부분 기준으로 두 점 찾기)
                var p1 = plot.Plot.GetPixel(new ScottPlot.Coordinates(plotX1, diag.Price1));
                var p2 = plot.Plot.GetPixel(new ScottPlot.Coordinates(plotX2, diag.Price2));

                // 점-선 거리 계산
                double dx = p2.X - p1.X;
                double dy = p2.Y - p1.Y;
                double lenSq = dx * dx + dy * dy;
                // Segments shorter than one pixel have no usable direction and are skipped, which
                // also keeps lenSq from being a zero divisor.
                if (lenSq < 1) continue;

                // t is the mouse's projection along the segment as a fraction of its length;
                // clamping to 0..1 measures to the nearer endpoint when the projection falls
                // outside. E.g. p1 (0,0), p2 (100,0), mouse (150,5): t 1.5 → 1, nearest point
                // (100,0), distance ≈ 50.2.
                double t = ((mouseX - p1.X) * dx + (mouseY - p1.Y) * dy) / lenSq;
                t = Math.Max(0, Math.Min(1, t));
                double projX = p1.X + t * dx;
                double projY = p1.Y + t * dy;
                double dist = Math.Sqrt((mouseX - projX) * (mouseX - projX) + (mouseY - projY) * (mouseY - projY));

                if (dist <= threshold) return diag;
            }
            return null;
        }

        private int FindJisuDateIndex(DateTime[] dates, DateTime target)
        {
            // Array.BinarySearch needs the dates sorted ascending; an exact match returns its
            // index directly.
            int idx = Array.BinarySearch(dates, target);
            if (idx >= 0) return idx;
            // The complement of a negative result is the insertion point; targets past the end
            // clamp to the last index and targets before the start to 0.
            idx = ~idx;
            if (idx >= dates.Length) return dates.Length - 1;
            if (idx <= 0) return 0;
            // 가장 가까운 날짜 인덱스
            return ((target - dates[idx - 1]).Ticks >= (dates[idx] - target).Ticks) ? idx : idx - 1;
        }


        /// <summary>
        /// formsPlotVolume(거래량) 영역에서 마우스 이동 시 지수차트 십자선 + 보고서 표시
        /// </summary>
        private void HandleJisuCrosshairFromVolume(int mouseX, int mouseY)
        {
            // Same window mapping as the price-plot hover, but only the KOSPI dates are required
            // and the X comes from the volume plot.
            var 코스피 = _jisuMinuteMode ? _jminKospiDates : GlobalChart.KospiDates;
            if (코스피 == null) return;

            int startIdx = hScrollBar1.Value;
            int largeChange = hScrollBar1.LargeChange;
            int endIdx = Math.Min(startIdx + largeChange, 코스피.Length);
            int duration = endIdx - startIdx;
            if (duration <= 0) return;

            // 거래량 차트의 X 픽셀 → 날짜 인덱스
            var mouseCoords = formsPlotVolume.Plot.GetCoordinates(new ScottPlot.Pixel(mouseX, mouseY));
            // X는 반올림해서 캔들 인덱스로 계산
            int candleIdx = (int)Math.Round(mouseCoords.X);
            if (candleIdx < 0 || candleIdx >= duration) return;

            int dateIdx = startIdx + candleIdx;
            string dateStr = _jisuMinuteMode ? 코스피[dateIdx].ToString("HH:mm") : 코스피[dateIdx].ToString("yy.MM.dd");

            // 거래량 차트 십자선
            var cs2 = GetLastCrosshair(formsPlotVolume.Plot);
            if (cs2 != null)
            {
                cs2.IsVisible = true;
                cs2.Position = new ScottPlot.Coordinates(mouseCoords.X, mouseCoords.Y);
                cs2.HorizontalLine.IsVisible = true;
                // The horizontal label shows the volume plot's own Y value at the mouse.
                cs2.HorizontalLine.Text = mouseCoords.Y.ToString("#,0.00");
                cs2.VerticalLine.IsVisible = true;
                cs2.VerticalLine.Text = "";
                formsPlotVolume.Refresh();
            }

            // 지수차트에도 동일 인덱스로 세로선만 표시 (날짜 축 공유)
            var cs1 = GetLastCrosshair(formsPlotPrice.Plot);
            if (cs1 != null)
            {
                cs1.IsVisible = true;
                cs1.HorizontalLine.IsVisible = false;
                cs1.HorizontalLine.Text = "";
                cs1.VerticalLine.IsVisible = true;
                // 녹색 라벨 스타일
                cs1.VerticalLine.LabelOppositeAxis = false;
                cs1.VerticalLine.LabelBackgroundColor = ScottPlot.Color.FromHex("#339933");
                cs1.VerticalLine.LabelFontColor = ScottPlot.Colors.White;
                cs1.VerticalLine.LabelBold = true;
                cs1.VerticalLine.LabelFontSize = 11;
                cs1.VerticalLine.LabelPixelPadding = new ScottPlot.PixelPadding(2, 2, 0, 2);
                cs1.VerticalLine.LabelOffsetY = 6;
                cs1.VerticalLine.Text = dateStr;

                // 지수차트의 가격축은 그대로 두고, X만 동기화
                var priceCoords = formsPlotPrice.Plot.GetCoordinates(new ScottPlot.Pixel(mouseX, formsPlotPrice.Height / 2));
                cs1.Position = new ScottPlot.Coordinates(mouseCoords.X, priceCoords.Y);
                formsPlotPrice.Refresh();
            }

            // 분봉 모드면 보고서 오버레이 없이 십자선만
            if (_jisuMinuteMode) return;

            // 보고서 오버레이
            DateTime hoverDate = 코스피[dateIdx].Date;
            // The volume plot is passed as the source control, so the overlay is placed relative
            // to that plot and flips against its edges.
            ShowJisuReportOverlay(hoverDate, mouseX, mouseY, formsPlotVolume);
        }

        /// <summary>
        /// Shows a date's report in two places, the floating overlay near the mouse and the docked
        /// report box; any hide condition or a missing report hides the overlay and empties the
        /// box.
        /// </summary>
        private void ShowJisuReportOverlay(DateTime date, int mouseX, int mouseY, System.Windows.Forms.Control sourceControl)
        {
            // 사선 그리는 중이거나 마우스가 차트 밖이면 보고서 숨김
            if (btnDiagonal.Checked || 사선그리는중 || (_btnDiagonalKosdaq != null && _btnDiagonalKosdaq.Checked) || !IsMouseOverAnyChart())
            {
                _infoOverlay?.Hide();
                if (_jisuReportBox != null)
                {
                    _jisuReportBox.Text = "";
                }
                return;
            }

            string report = null;
            // 캐시된 데이터에서만 확인 (DB 조회 없음!)
            if (MySocket.ReasonReportDic.TryGetValue(date, out string lt))
            {
                report = lt;
            }

            if (!string.IsNullOrEmpty(report))
            {
                string cleaned = report;
                // "["로 시작하면 첫 줄을 제거하고 본문만 표시
                string display = cleaned;
                // E.g. "[tag]\nbody" shows as "body"; text starting with "[" but with no newline,
                // or with the newline at index 0, is shown unchanged.
                if (cleaned.StartsWith("["))
                {
                    int newlineIdx = cleaned.IndexOf('\n');
                    if (newlineIdx > 0)
                    {
                        display = cleaned.Substring(newlineIdx + 1).TrimStart();
                    }
                }
                
                string dateStr = date.ToString("yyyy-MM-dd");
                var overlay = GetOverlay();
                // The overlay receives the full report, including any bracketed first line; only
                // the report box uses the trimmed text.
                overlay.UpdateJisuReport(dateStr, report);

                // 마우스 근처에 띄우기 (공간이 부족하면 반대쪽으로)
                int jisuX = mouseX + 50;
                int jisuY = mouseY + 50;
                // The default spot is 50 px right of and below the mouse; when less than the
                // overlay size plus 60 px remains to the control's edge, it flips to 50 px on the
                // other side. E.g. width 800, mouse X 600, overlay width 250: 200 < 310, so X
                // becomes 300.
                if (sourceControl.Width - mouseX < overlay.Width + 60)
                    jisuX = mouseX - overlay.Width - 50;
                if (sourceControl.Height - mouseY < overlay.Height + 60)
                    jisuY = mouseY - overlay.Height - 50;
                // Location is in screen coordinates, converted from the source control's client
                // point.
                overlay.Location = sourceControl.PointToScreen(new System.Drawing.Point(jisuX, jisuY));
                if (!overlay.Visible) overlay.Show();

                if (_jisuReportBox != null)
                {
                    _jisuReportBox.Text = dateStr + "\r\n" + display;

                    // The date heading (10 characters for yyyy-MM-dd) is set bold light blue, the
                    // rest goes back to the box's own font and default text color, and the caret
                    // returns to the start.
                    int firstLen = dateStr.Length;
                    _jisuReportBox.Select(0, firstLen);
                    _jisuReportBox.SelectionFont = new System.Drawing.Font(_jisuReportBox.Font, System.Drawing.FontStyle.Bold);
                    _jisuReportBox.SelectionColor = System.Drawing.Color.FromArgb(100, 180, 255);
                    _jisuReportBox.Select(firstLen, _jisuReportBox.TextLength - firstLen);
                    _jisuReportBox.SelectionFont = _jisuReportBox.Font;
                    _jisuReportBox.SelectionColor = System.Drawing.Color.FromArgb(220, 230, 240);
                    _jisuReportBox.SelectionStart = 0;
                }
            }
            else
            {
                _infoOverlay?.Hide();
                if (_jisuReportBox != null)
                {
                    _jisuReportBox.Text = "";
                }
            }
        }

        private void CreateJisuReportBox()
        {
            // A second call keeps the existing box; the new box fills Panel2 of the split
            // container and is brought to the front of the controls there.
            if (_jisuReportBox != null) return;

            _jisuReportBox = new System.Windows.Forms.RichTextBox();
            _jisuReportBox.Dock = System.Windows.Forms.DockStyle.Fill;
            _jisuReportBox.ReadOnly = true;
            _jisuReportBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            _jisuReportBox.BackColor = System.Drawing.Color.FromArgb(28, 30, 50);
            _jisuReportBox.ForeColor = System.Drawing.Color.FromArgb(220, 230, 240);
            _jisuReportBox.Font = new System.Drawing.Font("굴림", 9F);
            _jisuReportBox.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.None;
            _jisuReportBox.WordWrap = true;
            _jisuReportBox.TabStop = false;
            _jisuReportBox.Text = "";

            this.splitContainerControlLineSognal.Panel2.Controls.Add(_jisuReportBox);
            _jisuReportBox.BringToFront();
        }

        private void RemoveJisuReportBox()
        {
            // Pairs with CreateJisuReportBox; setting the field to null makes the hover code skip
            // the box and lets a later create build a fresh one.
            if (_jisuReportBox != null)
            {
                this.splitContainerControlLineSognal.Panel2.Controls.Remove(_jisuReportBox);
                _jisuReportBox.Dispose();
                _jisuReportBox = null;
            }
        }
        #endregion

        /// <summary>
        /// Plot의 마지막 Crosshair를 가져오기
        /// </summary>
        private ScottPlot.Plottables.Crosshair GetLastCrosshair(ScottPlot.Plot plot)
        {
            ScottPlot.Plottables.Crosshair crosshair = null;
            // Scans every plottable and keeps the last crosshair found in GetPlottables order, or
            // null if there is none.
            foreach (var p in plot.GetPlottables())
            {
                if (p is ScottPlot.Plottables.Crosshair ch)
                    crosshair = ch;
            }
            return crosshair;
        }

        int 추가좌측마진 { get; set; }
        int 라인글자길이 { get; set; }

        /// <summary>
        /// Picks 캔들너비 and the number of candles that fit in the price plot, writes the count to
        /// intInputCntView and returns it; it also sets 라인글자길이 and resets 추가좌측마진 to 0.
        /// </summary>
        int 표시개수측정()
        {
            int plotWidth = formsPlotPrice.Width;
            라인글자길이 = 0;
            if (isDispLine)
            {
                int max = 0;
                // The largest value among non-deleted rows in the line table's default view
                // decides how long the price labels are.
                foreach (System.Data.DataRowView drv in lineTable.DefaultView)
                {
                    System.Data.DataRow dr = drv.Row;
                    if (dr.RowState == DataRowState.Deleted) continue;
                    Int32 val = Convert.ToInt32(dr["value"]);
                    if (val > max) max = val;
                }
                if (max > 0)
                {
                    // E.g. max 12345 formats as "12,345", giving 6 characters.
                    라인글자길이 = max.ToString("#,#").Length;
                }
            }

            int 캔들cntMin = (int)this.intInputCnt.Value;

            // 호가 라벨 영역 측정 (최소값 기준)
            int 라벨폭 = 16;
            // Label width allows about 7 px per character plus 10 px, so 6 characters give 52 px;
            // with no line labels it stays 16 px.
            if (라인글자길이 > 0)
                라벨폭 = 라인글자길이 * 7 + 10;
            else
                라벨폭 = 16;

            // 저점지지선 활성이면 추출차트라인.저항선도 라벨로 그림 → 라벨 폭 최대값
            var 차트라인측정 = ChoochoolLineActive ? GlobalCurrent.추출차트라인 : null;
            // A non-diagonal 저항선 is also drawn as a label, so its width is measured the same way
            // and the larger width wins.
            if (차트라인측정 != null && !차트라인측정.사선 && 차트라인측정.저항선 > 0)
            {
                int 차트라인len = ((long)차트라인측정.저항선).ToString("#,#").Length;
                int 차트라인폭 = 차트라인len * 7 + 10;
                if (차트라인폭 > 라벨폭) 라벨폭 = 차트라인폭;
            }

            // 우측 사용 가능 공간 (최소 60px은 항상 보장 — 컨트롤 폭이 좁아도 0으로 가지 않도록)
            int 가용폭 = plotWidth - 55 - 라벨폭;
            if (가용폭 < 60) 가용폭 = 60;

            // 캔들 너비 결정: 현재 너비에서 가능한 큰 값 선택 (최대 16)
            int[] 후보너비목록 = { 16, 14, 12, 10, 7, 5 };
            int 표시개수 = 0;

            if (캔들cntMin > 0)
            {
                // Width 5 is kept when no candidate fits the requested count.
                캔들너비 = 5; // 기본값 (입력 범위 벗어나는 파라미터일 때)
                // Tries widths from widest to narrowest, each plus a 1 px gap, and keeps the first
                // that still fits 캔들cntMin candles; e.g. 793 px and 60 candles: 16 fits 46, 14
                // fits 52, 12 fits 61, so width 12.
                foreach (int 후보 in 후보너비목록)
                {
                    int 픽셀폭 = 후보 + 1;
                    if (가용폭 / 픽셀폭 >= 캔들cntMin)
                    {
                        캔들너비 = 후보;
                        break;
                    }
                }
            }
            else
            {
                // A requested count of zero or less uses the widest candle.
                캔들너비 = 16;
            }

            // Continuing the example, 793 / 13 gives 61.
            표시개수 = 가용폭 / (캔들너비 + 1);

            추가좌측마진 = 0;

            // When more fit than requested, the count is capped at 캔들cntMin (61 > 60 shows 60);
            // otherwise one slot is given up.
            if (표시개수 > 캔들cntMin)
            {
                표시개수 = 캔들cntMin;
            }
            else { 표시개수 = 표시개수 - 1; }

            // Keeps the returned and displayed count from going negative.
            if (표시개수 < 0) 표시개수 = 0;

            intInputCntView.Value = 표시개수;

            return 표시개수;
        }

        private void gridView2_CellValueChanged(object sender, DevExpress.XtraGrid.Views.Base.CellValueChangedEventArgs e)
        {
            // 초기화가 끝나기 전에는 저장/차트 그리기를 하지 않음
            if (!hasFinishedInitial) return;

            // Commits the edited row first, so the save and the redraw both see the new value.
            gridView2.UpdateCurrentRow();
            MySave();
            DrawChart();
        }

        private void MySave()
        {
            // 라인 그룹 정보를 서버에 저장
            MySocket.SaveLineGroupShcode();
        }

        private void txtJmName_MouseClick(object sender, MouseEventArgs e)
        {
            // Items are cleared before the bookmark groups are bound; groupName is displayed and
            // ID is the value.
            listBoxBookmark.Items.Clear();
            listBoxBookmark.DataSource = MySocket.ServerBookmarkParents;
            listBoxBookmark.DisplayMember = "groupName";
            listBoxBookmark.ValueMember = "ID";

            // Unsubscribing first keeps the draw handler attached once, however many times the
            // name box is clicked.
            listBoxBookmark.DrawItem -= ListBoxBookmark_DrawItem;
            listBoxBookmark.DrawItem += ListBoxBookmark_DrawItem;

            listBoxBookmark.BringToFront();
            listBoxBookmark.Visible = true;
            listBoxBookmark.Focus();
        }

        private void ListBoxBookmark_DrawItem(object sender, ListBoxDrawItemEventArgs e)
        {
            if (e.Index < 0 || e.Index >= listBoxBookmark.ItemCount) return;
            string shcode = this.txtJmCode.Text.Trim();
            if (string.IsNullOrEmpty(shcode)) return;

            var item = listBoxBookmark.GetItem(e.Index) as SBookmarkParent;
            if (item == null) return;

            // Groups that already hold the current code are painted green; other rows keep the
            // default look, and an empty code highlights nothing.
            bool exists = MySocket.ServerBookmarkChildren.Any(c => c.bookmarkPid == item.ID && c.shcode == shcode);
            if (exists)
            {
                e.Appearance.BackColor = Color.FromArgb(50, 90, 50);
                e.Appearance.ForeColor = Color.LightGreen;
                e.Appearance.Options.UseBackColor = true;
                e.Appearance.Options.UseForeColor = true;
            }
        }

        private void listBoxBookmark_MouseDown(object sender, MouseEventArgs e)
        {
            // Clicks outside any row do nothing; a row that is not an SBookmarkParent just closes
            // the list.
            int index = listBoxBookmark.IndexFromPoint(e.Location);
            if (index < 0 || index >= listBoxBookmark.ItemCount) return;
            var item = listBoxBookmark.GetItem(index) as SBookmarkParent;
            if (item == null)
            {
                listBoxBookmark.Visible = false;
                return;
            }

            string shcode = this.txtJmCode.Text.Trim();
            bool exists = !string.IsNullOrEmpty(shcode) && MySocket.ServerBookmarkChildren.Any(c => c.bookmarkPid == item.ID && c.shcode == shcode);

            // Right click only offers removal, and only for a group that already holds the code;
            // the menu handler removes it, repaints the list and redraws the chart.
            if (e.Button == MouseButtons.Right)
            {
                if (!exists) return;

                var contextMenu = new ContextMenuStrip();
                contextMenu.Font = new Font("굴림", 9F);
                var deleteItem = new ToolStripMenuItem($"[{item.groupName}]에서 삭제");
                deleteItem.Tag = item;
                deleteItem.Click += (s, ev) =>
                {
                    GlobalCurrent.북마크삭제(item.ID, shcode);
                    listBoxBookmark.Invalidate();
                    DrawChart();
                };
                contextMenu.Items.Add(deleteItem);
                contextMenu.Show(listBoxBookmark, e.Location);
            }
            else if (e.Button == MouseButtons.Left)
            {
                // Left click on a group that already holds the code just closes the list;
                // otherwise the code is added to that group.
                if (exists)
                {
                    listBoxBookmark.Visible = false;
                    return;
                }

                // The CurrentJmcodeChanged handler is detached while adding and attached again
                // afterward, so any such event raised during 북마크추가 does not reach this control.
                GlobalCurrent.CurrentJmcodeChanged -= this.ClassCurrent_CurrentJmcodeChanged;
                GlobalCurrent.북마크추가(item.ID, shcode, curJm.종목명);
                GlobalCurrent.CurrentJmcodeChanged += this.ClassCurrent_CurrentJmcodeChanged;

                listBoxBookmark.Visible = false;
                DrawChart();
            }
        }

        /// <summary>
        /// 마우스가 listBoxBookmark 또는 panelControl1(차트 영역) 위에 있는지 확인
        /// </summary>
        private bool IsMouseOverBookmarkArea()
        {
            // Cursor.Position is in screen coordinates, so each control's client rectangle is
            // converted to screen before testing.
            var mousePos = System.Windows.Forms.Cursor.Position;

            // ① listBoxBookmark 영역 확인
            var listBoxScreenRect = listBoxBookmark.RectangleToScreen(listBoxBookmark.ClientRectangle);
            if (listBoxScreenRect.Contains(mousePos)) return true;

            // ② panelControl1(차트 영역) 확인
            var panelScreenRect = panelControl1.RectangleToScreen(panelControl1.ClientRectangle);
            if (panelScreenRect.Contains(mousePos)) return true;

            return false;
        }

        private void listBoxBookmark_LostFocus(object sender, EventArgs e)
        {
            // 마우스가 panelControl1(차트 영역) 또는 listBoxBookmark 위에 있으면 숨기지 않음
            if (!IsMouseOverBookmarkArea())
                listBoxBookmark.Visible = false;
        }

        /// <summary>
        /// 마우스가 listBoxBookmark 위에서 벗어날 때 즉시 숨김
        /// </summary>
        private void listBoxBookmark_MouseLeave(object sender, EventArgs e)
        {
            // 마우스가 panelControl1(차트 영역)으로 이동하면 숨기지 않음
            if (!IsMouseOverBookmarkArea())
                listBoxBookmark.Visible = false;
        }


        void Setup매매설정버튼()
        {
            // Builds a 22 px dark header docked to the top of Panel2 with a caption and three
            // buttons, all of which start hidden.
            splitContainerControlLineSognal.Panel2.ShowCaption = false;

            // ── 매매설정 헤더 패널 (미체결 스타일) ──
            panel매매Header = new Panel();
            panel매매Header.Dock = DockStyle.Top;
            panel매매Header.Height = 22;
            panel매매Header.BackColor = Color.FromArgb(40, 40, 40);

            var lbl = new DevExpress.XtraEditors.LabelControl();
            lbl.Text = "매매설정";
            lbl.Location = new Point(2, 4);
            lbl.Appearance.Font = new Font("굴림", 9F, FontStyle.Bold);
            lbl.Appearance.Options.UseFont = true;
            panel매매Header.Controls.Add(lbl);

            btn매매추가 = new SimpleButton();
            btn매매추가.Text = "+";
            btn매매추가.Appearance.Font = new Font("굴림", 12F, FontStyle.Bold);
            btn매매추가.Appearance.Options.UseFont = true;
            btn매매추가.Size = new Size(26, 20);
            btn매매추가.Visible = false;
            btn매매추가.Click += Btn매매추가_Click;
            panel매매Header.Controls.Add(btn매매추가);

            btn매매삭제 = new SimpleButton();
            btn매매삭제.Text = "-";
            btn매매삭제.Appearance.Font = new Font("굴림", 12F, FontStyle.Bold);
            btn매매삭제.Appearance.Options.UseFont = true;
            btn매매삭제.Size = new Size(26, 20);
            btn매매삭제.Visible = false;
            btn매매삭제.Click += Btn매매삭제_Click;
            panel매매Header.Controls.Add(btn매매삭제);

            btn매매수정 = new SimpleButton();
            btn매매수정.Text = "수정";
            btn매매수정.Size = new Size(36, 20);
            btn매매수정.Visible = false;
            btn매매수정.Click += Btn매매수정_Click;
            panel매매Header.Controls.Add(btn매매수정);

            // 패널 너비 변경 시 버튼 위치 재배치
            panel매매Header.Resize += (s, e) =>
            {
                int w = panel매매Header.Width;
                btn매매추가.Location = new Point(w - 90, 1);
                btn매매수정.Location = new Point(w - 64, 1);
                btn매매삭제.Location = new Point(w - 26, 1);
            };

            splitContainerControlLineSognal.Panel2.Controls.Add(panel매매Header);

            // 매매설정 정보 표시를 헤더보다 앞으로 가져옴
            lblTrade.BringToFront();
        }


        void Setup매매EditPanel()
        {
            // The edit panel starts hidden and is hosted on this control itself rather than inside
            // Panel2, so it can be placed over other controls.
            _tradingEdit = new ucTradingEdit();
            _tradingEdit.Visible = false;

            // Completion refreshes the current code's trade info and then announces the change;
            // with no current item nothing happens.
            _tradingEdit.Completed += (s, e) =>
            {
                if (curJm != null)
                {
                    Refresh매매설정정보(curJm.종목코드);
                    TradingOperation.On매매설정변경됨(curJm.종목코드);
                }
            };
            _tradingEdit.Cancelled += (s, e) =>
            {
                // 취소 시 별도 처리 없음
            };
            // Delete acts on the code the panel passes back rather than curJm: remove the setting,
            // hide the panel, then refresh and announce as on completion.
            _tradingEdit.삭제Clicked += (code) =>
            {
                TradingOperation.매매설정제거(code);
                _tradingEdit.Visible = false;
                Refresh매매설정정보(code);
                TradingOperation.On매매설정변경됨(code);
            };
            this.Controls.Add(_tradingEdit);
            _tradingEdit.BringToFront();
        }


        void PositionAndShow매매Edit(bool isNew)
        {
            // Without a current item the panel is not shown.
            if (curJm == null) return;

            // 매매설정 다이얼로그가 열리면 보고서 오버레이를 숨김
            _infoOverlay?.Hide();

            // panelControl2 왼쪽, chkedBtnLeft 하단 기준으로 매매설정 다이얼로그를 위치시킴
            var panelScreenLoc = panelControl2.PointToScreen(Point.Empty);
            var panelClientLoc = this.PointToClient(panelScreenLoc);
            var btnScreenBottom = chkedBtnLeft.PointToScreen(new Point(0, chkedBtnLeft.Height));
            var btnClientBottom = this.PointToClient(btnScreenBottom);
            // The panel's right edge sits just left of panelControl2 (net 3 px gap from −3 −3 +2
            // +1), and its bottom sits above chkedBtnLeft's bottom edge by a net 23 px; both
            // values are clamped to 0 so it never starts off the top or left.
            int posX = panelClientLoc.X - _tradingEdit.Width - 3 - 3 + 2 + 1;
            int posY = btnClientBottom.Y - _tradingEdit.Height - 22 - 5 - 1 + 5; // 캡션바 높이 22px 포함 보정
            if (posY < 0) posY = 0;
            if (posX < 0) posX = 0;
            _tradingEdit.Location = new Point(posX, posY);
            _tradingEdit.BringToFront();
            _tradingEdit.ShowFor(curJm.종목코드, isNew);
        }

        /// <summary>
        /// The + button opens the panel with isNew true, and 수정 opens it with isNew false.
        /// </summary>
        void Btn매매추가_Click(object sender, EventArgs e)
        {
            PositionAndShow매매Edit(true);
        }

        void Btn매매수정_Click(object sender, EventArgs e)
        {
            PositionAndShow매매Edit(false);
        }
    }

}
