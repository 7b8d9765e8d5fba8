/*
 * Handles mouse work on the price chart: a floating info box that follows the pointer, left-drag
 * scrolling, drawing diagonal lines (사선) by press and release, picking a diagonal to nudge its
 * ends from panelControl3, and right-click toggling of horizontal lines kept in lineTable. A left
 * press in diagonal mode sets 사선그리는중 and stores both ends in curJm. ExtrapolateDiagonalEndPoint
 * turns a pointer position into the curJm end date and price. Mouse-up builds a DiagonalItem,
 * inserts it through MySocket and redraws. Index mode (_jisuChartMode) uses the KOSPI/KOSDAQ date
 * arrays and DrawJisuFullChart. Stock mode maps dates through FullTime, totalCnt and extraPoints,
 * and turns log-scale Y back into price with 10^y.
 */
using DevExpress.Utils.Menu;
using HEALER.Properties;
using Newtonsoft.Json.Linq;
using ScottPlot;
using ScottPlot.Plottables;
using ScottPlot.WinForms;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Color = System.Drawing.Color;
using Label = System.Windows.Forms.Label;

namespace HEALER
{
    public partial class ucChartNew : DevExpress.XtraEditors.XtraUserControl
    {
        #region 마우스 및 정보창
        /// <summary>
        /// Creates the overlay lazily and makes a new one once the old one is disposed. Setting
        /// Owner to the parent form keeps the overlay above that window.
        /// </summary>
        private InfoOverlay GetOverlay()
        {
            if (_infoOverlay == null || _infoOverlay.IsDisposed)
            {
                _infoOverlay = new InfoOverlay();
                _infoOverlay.Owner = this.FindForm();
            }

            return _infoOverlay;
        }

        /// <summary>
        /// Reads the global cursor position rather than event coordinates, so the answer does not
        /// depend on which control raised the event. Returns true when the pointer is inside the
        /// client area of either plot.
        /// </summary>
        private bool IsMouseOverAnyChart()
        {
            Point screenPos = System.Windows.Forms.Cursor.Position;

            if (formsPlotPrice.ClientRectangle.Contains(formsPlotPrice.PointToClient(screenPos)))
                return true;
            if (formsPlotVolume.ClientRectangle.Contains(formsPlotVolume.PointToClient(screenPos)))
                return true;
            return false;
        }

        // 가격차트/거래량 패널 공통 — 계산 결과를 정보창 위치에 반영
        private void ApplyTrackResult(TrackResult r, bool fromVolume = false)
        {
            // The Y value and pixel are stored before the hide checks below, so click handlers see
            // the latest track position even while the overlay is hidden.
            currentYvalue = r.YValue;
            currentYpixel = r.YPixel;

            // The overlay is hidden while diagonal mode is on, while a diagonal is being drawn,
            // while the KOSDAQ diagonal toggle is checked in index mode, or once the pointer has
            // left both plots.
            if (btnDiagonal.Checked || 사선그리는중 || (_jisuChartMode && _btnDiagonalKosdaq != null && _btnDiagonalKosdaq.Checked) || !IsMouseOverAnyChart()) { _infoOverlay?.Hide(); return; }

            InfoOverlay overlay = GetOverlay();
            overlay.UpdateContent(r);

            // PnlLocation is in price-plot client coordinates, so both branches convert it through
            // formsPlotPrice. Over the volume panel only the Y changes. For example, with an
            // overlay 120 px tall, its top is set 120 px above the screen Y of the price plot's
            // bottom edge, so it sits just over the volume panel.
            if (fromVolume)
            {
                // 거래량 패널 위: 가격차트 하단 경계에 맞추되 x는 PnlLocation 그대로
                Point priceBottomScreen = formsPlotPrice.PointToScreen(new Point(0, formsPlotPrice.Height));
                Point priceLocScreen = formsPlotPrice.PointToScreen(r.PnlLocation);
                overlay.Location = new Point(priceLocScreen.X, priceBottomScreen.Y - overlay.Height);
            }
            else
            {
                overlay.Location = formsPlotPrice.PointToScreen(r.PnlLocation);
            }

            // Content and location are already updated above, so an overlay that is already
            // visible just moves, and Show is called only when it is hidden.
            if (!overlay.Visible) overlay.Show();
        }
        #endregion

        #region 관심 수평선
        /// <summary>
        /// True from a left press in diagonal mode until the matching mouse-up. It suppresses the
        /// info overlay, and FormsPlotPrice_MouseUp reads it to decide whether to save a diagonal.
        /// </summary>
        private bool 사선그리는중 { get; set; }
        /// <summary>
        /// Holds a price in real units; in stock log-scale mode the value is already converted back
        /// with 10^y.
        /// </summary>
        private double currentYvalue { get; set; }
        /// <summary>
        /// The integer price of the last horizontal line added by a right-click; in this code it is
        /// only written.
        /// </summary>
        int addedYvalue { get; set; }
        /// <summary>
        /// Runs in this order: right-click guards for the bookmark menu, bookmark hit test, drag
        /// start, and then either the index-mode branch, which always returns, or the stock-mode
        /// branch.
        /// </summary>
        private void FormsPlotPrice_MouseDown(object sender, MouseEventArgs e)
        {
            // 북마크 메뉴가 열려 있거나 방금 닫혔으면 우클릭 무시
            
            if (e.Button == MouseButtons.Right)
            {
                // Right-clicks are ignored while the bookmark menu is open or within 250 ms of it
                // closing, so a click that lands just after dismissing the menu does not also add
                // or delete a line. Taking the difference of TickCount values keeps working when
                // the counter wraps.
                if (_bookmarkMenuOpen) return;   // 이미 열려있으면 무시
                if (_bookmarkMenuEverClosed &&
                    Environment.TickCount - _bookmarkMenuClosedTick < 250) return;
            }

            // 마우스 커서 아래 북마크 삭제 메뉴
            if (e.Button == MouseButtons.Right && _bookmarkAnnotationItems.Count > 0)
            {
                // When a bookmark annotation lies under the pointer, only its delete menu opens
                // and nothing else runs.
                var hit = HitTestBookmark(e.X, e.Y);
                if (hit.HasValue) { ShowBookmarkDeleteMenu(hit.Value.Item1, hit.Value.Item2, e.Location); return; }
            }
            // 지수차트 시 코스닥 사선 체크박스도 해제
            if (_jisuChartMode && _btnDiagonalKosdaq != null && _btnDiagonalKosdaq.Checked)
                _btnDiagonalKosdaq.Checked = false;
            // 드래그 스크롤 시작 판정 (사선/삭제 등 다른 등급 클릭과 겹치지 않게 별도로 시작)
            if (e.Button == MouseButtons.Left && !btnDiagonal.Checked)
            {
                // A drag starts on any left press while diagonal mode is off. The scroll value at
                // that moment is saved so pointer movement can be measured against _dragStartX.
                // Handling continues below, so the same click still selects or clears a diagonal.
                _chartDragging = true;
                _dragStartX = e.X;
                _dragStartScrollVal = hScrollBar1.Value;
                formsPlotPrice.Cursor = Cursors.Hand;
            }


            // Index-mode branch. It returns at its end, so none of the stock logic below runs for
            // the index chart.
            if (_jisuChartMode)
            {
                // 좌클릭: 사선 그리기 시작
                if (btnDiagonal.Checked && e.Button == MouseButtons.Left)
                {
                    // Clearing _jisuDiagOnKosdaq marks this drawing as being on the price (KOSPI)
                    // plot. MouseUp only finishes drawings where this flag is false.
                    사선그리는중 = true;
                    _jisuDiagOnKosdaq = false;
                    _infoOverlay?.Hide();
                    사선시작X = e.X;
                    사선시작Y = e.Y;
                    사선끝X = e.X;
                    사선끝Y = e.Y;
                    ScottPlot.Coordinates pt = formsPlotPrice.Plot.GetCoordinates(new Pixel(e.X, e.Y));
                    // The data X is rounded to the nearest bar and clamped into viewTime: 41.6
                    // becomes 42, and -0.7 becomes -1 and then 0. Both ends start equal, so a
                    // click with no drag fails the xDate1 != xDate2 check in MouseUp.
                    int dataIdx = (int)Math.Round(pt.X);
                    if (dataIdx < 0) dataIdx = 0;
                    if (dataIdx >= viewTime.Length) dataIdx = viewTime.Length - 1;

                    curJm.xDate1 = viewTime[dataIdx];
                    // Index-mode Y is stored as the raw plot coordinate, with no log conversion.
                    curJm.yValue1 = pt.Y;
                    curJm.xDate2 = curJm.xDate1;
                    curJm.yValue2 = curJm.yValue1;
                    return;
                }

                // 좌클릭: 사선 클릭 판정
                if (e.Button == MouseButtons.Left && !btnDiagonal.Checked)
                {
                    // 코스피 사선 목록에서 판정
                    DiagonalItem jDiag = FindNearestJisuDiagonal(formsPlotPrice, _jisuDiagKospi, GlobalChart.KospiDates, hScrollBar1.Value, e.X, e.Y, 8.0);
                    // A KOSPI diagonal within 8 pixels of the pointer becomes 선택된사선, and
                    // panelControl3 is shown so its buttons can edit that object.
                    if (jDiag != null)
                    {
                        선택된사선 = jDiag;
                        // 조정 패널 표시
                        MoveDiagAdjustPanel(false);
                        panelControl3.Visible = true;
                        return;
                    }
                    // A left click away from every diagonal drops the selection and hides the
                    // adjust panel.
                    if (panelControl3.Visible) { 선택된사선 = null; panelControl3.Visible = false; }
                }

                // 우클릭: 사선 삭제
                if (e.Button == MouseButtons.Right)
                {
                    // A right-click always clears the selection first, whether or not anything
                    // gets deleted.
                    선택된사선 = null;
                    panelControl3.Visible = false;

                    ScottPlot.Coordinates pt = formsPlotPrice.Plot.GetCoordinates(new Pixel(e.X, e.Y));
                    double yValue = pt.Y;
                    // 지수차트는 로그 변환 없이 좌표값 그대로 사용
                    currentYvalue = yValue;

                    DiagonalItem jDiagTarget = FindNearestJisuDiagonal(formsPlotPrice, _jisuDiagKospi, GlobalChart.KospiDates, hScrollBar1.Value, e.X, e.Y, 8.0);
                    // Deleting a diagonal takes priority over horizontal lines. It is removed on
                    // the server, then from the local list, and the chart is redrawn.
                    if (jDiagTarget != null)
                    {
                        MySocket.DeleteDiagonal(jDiagTarget.Id, jDiagTarget.GroupId, jDiagTarget.Shcode);
                        _jisuDiagKospi.Remove(jDiagTarget);
                        // diagonalList is pointed at _jisuDiagKospi so both names refer to the
                        // same list; MouseUp adds to diagonalList and assigns it back.
                        diagonalList = _jisuDiagKospi;
                        DrawJisuFullChart();
                        return;
                    }

                    // Sampling Y 2 pixels above and below the pointer gives a tolerance band about
                    // 4 pixels tall. Screen Y grows downward, and the swap makes sure btmValue >=
                    // topValue. For example, if the two samples map to 2510 and 2490, any stored
                    // line between 2490 and 2510 counts as hit.
                    ScottPlot.Coordinates btmCoordinates = formsPlotPrice.Plot.GetCoordinates(new Pixel(e.X, e.Y - 2));
                    ScottPlot.Coordinates topCoordinates = formsPlotPrice.Plot.GetCoordinates(new Pixel(e.X, e.Y + 2));

                    double btmValue = btmCoordinates.Y;
                    double topValue = topCoordinates.Y;
                    if (btmValue < topValue) { double tmp = btmValue; btmValue = topValue; topValue = tmp; }

                    bool isDeleted = false;
                    // Only the first matching row is deleted, because of the break. Rows already
                    // marked Deleted are skipped, so their value column is never read.
                    foreach (DataRowView v in lineTable.DefaultView)
                    {
                        var dr = v.Row;
                        if (dr.RowState == DataRowState.Deleted) continue;
                        int dv = Convert.ToInt32(dr["value"]);
                        if (topValue <= dv && dv <= btmValue)
                        {
                            dr.Delete(); isDeleted = true; break;
                        }
                    }
                    // When no line was hit, the click adds one. Convert.ToInt32 rounds to nearest
                    // with ties to even, so 2512.5 is stored as 2512 and 2513.5 as 2514.
                    if (!isDeleted)
                    {
                        DataRow newRow = lineTable.NewRow();
                        newRow["groupid"] = MySocket.GetUserGroupid();
                        newRow["shcode"] = KOSPI_CODE;
                        newRow["value"] = Convert.ToInt32(currentYvalue);
                        // Index-mode lines are always stored under KOSPI_CODE with joogi "일".
                        newRow["joogi"] = "일";
                        lineTable.Rows.Add(newRow);
                    }

                    // lineTable is saved before the redraw, so the persisted state matches what is
                    // drawn.
                    MySave();
                    DrawJisuFullChart();
                }
                return;
            }
            // Stock mode needs loaded data; totalCnt < 1 already covers the == 0 case.
            if (this.FullTime == null || this.totalCnt < 1 || this.totalCnt == 0)
                return;
            // With horizontal lines hidden and diagonal mode off, a click does nothing past this
            // point, although a drag started above still runs.
            if (!this.isDispLine && !this.btnDiagonal.Checked)
                return;

            // 좌클릭: 사선 그리기 시작
            if (this.btnDiagonal.Checked)
            {
                if (e.Button == MouseButtons.Left)
                {
                    this.사선그리는중 = true;
                    _infoOverlay?.Hide();
                    this.사선시작X = e.X;
                    this.사선시작Y = e.Y;
                    this.사선끝X = e.X;
                    this.사선끝Y = e.Y;

                    ScottPlot.Coordinates startPt = formsPlotPrice.Plot.GetCoordinates(new Pixel(e.X, e.Y));
                    int dataIdx = (int)Math.Round(startPt.X);
                    if (dataIdx < 0) dataIdx = 0;
                    if (dataIdx >= viewTime.Length) dataIdx = viewTime.Length - 1;
                    double startY = startPt.Y;
                    // On a log scale the plot's Y is log10(price), so 10^y gives back the price;
                    // for example, y = 4.5 gives about 31,622.8.
                    if (logScaleCheck) startY = Math.Pow(10, startY);

                    curJm.xDate1 = viewTime[dataIdx];
                    curJm.yValue1 = startY;
                    curJm.xDate2 = curJm.xDate1;
                    curJm.yValue2 = curJm.yValue1;
                    return;
                }
            }
            else
            {
                // Non-diagonal mode: each click works out its price and a ±2-pixel price band for
                // hit tests against horizontal lines.
                ScottPlot.Coordinates curCoordinates = formsPlotPrice.Plot.GetCoordinates(new Pixel(e.X, e.Y));
                double yValue = curCoordinates.Y;
                if (logScaleCheck) yValue = Math.Pow(10, yValue);

                currentYvalue = yValue;
                currentYpixel = e.Y;

                ScottPlot.Coordinates btmCoordinates = formsPlotPrice.Plot.GetCoordinates(new Pixel(e.X, e.Y - 2));
                ScottPlot.Coordinates topCoordinates = formsPlotPrice.Plot.GetCoordinates(new Pixel(e.X, e.Y + 2));

                // The band ends are turned into prices before the swap, so they compare directly
                // with the stored integer line values.
                double btmValue = logScaleCheck ? Math.Pow(10, btmCoordinates.Y) : btmCoordinates.Y;
                double topValue = logScaleCheck ? Math.Pow(10, topCoordinates.Y) : topCoordinates.Y;
                if (btmValue < topValue) { double tmp = btmValue; btmValue = topValue; topValue = tmp; }

                if (e.Button == MouseButtons.Left)
                {
                    // 좌클릭: 사선 클릭 판정
                    DiagonalItem diag = FindNearestDiagonal(e.X, e.Y);
                    // Same selection rules as index mode, except the panel is shown without being
                    // repositioned.
                    if (diag != null) { 선택된사선 = diag; panelControl3.Visible = true; return; }
                    if (panelControl3.Visible) { 선택된사선 = null; panelControl3.Visible = false; }
                }
                else if (e.Button == MouseButtons.Right)
                {
                    //우클릭 대각선 해제
                    선택된사선 = null;
                    panelControl3.Visible = false;
                    // 우클릭: 사선 삭제 우선 확인
                    DiagonalItem diag = FindNearestDiagonal(e.X, e.Y);
                    // A diagonal within the pixel threshold is deleted in place of toggling a
                    // horizontal line; the method returns before MySave.
                    if (diag != null)
                    {
                        MySocket.DeleteDiagonal(diag.Id, diag.GroupId, diag.Shcode);
                        diagonalList.Remove(diag);
                        DrawChart();
                        return;
                    }

                    bool isDeleted = false;
                    foreach (DataRowView v in lineTable.DefaultView)
                    {
                        var dr = v.Row;
                        if (dr.RowState == DataRowState.Deleted) continue;
                        int dv = Convert.ToInt32(dr["value"]);
                        // With onlyJoogi set, only lines saved under the current period joogiStr
                        // can be deleted. Without it, a line from any period within the band is
                        // removed.
                        if (this.onlyJoogi)
                        {
                            if (dr["joogi"].ToString() == joogiStr && topValue <= dv && dv <= btmValue)
                            {
                                dr.Delete(); isDeleted = true; break;
                            }
                        }
                        else
                        {
                            if (topValue <= dv && dv <= btmValue)
                            {
                                dr.Delete(); isDeleted = true; break;
                            }
                        }
                    }
                    if (!isDeleted)
                    {
                        // The new line's value is kept in addedYvalue and also written to the row.
                        addedYvalue = Convert.ToInt32(currentYvalue);
                        DataRow newRow = lineTable.NewRow();
                        newRow["groupid"] = MySocket.GetUserGroupid();
                        newRow["shcode"] = this.currentJmCode;
                        newRow["value"] = Convert.ToInt32(currentYvalue);
                        newRow["joogi"] = joogiStr;
                        lineTable.Rows.Add(newRow);
                    }
                    MySave();

                    // 수평선 가격 자릿수 변경 시 축 레이블 간격 조정을 위해 차트 재조립
                    int _newMaxPrice = 0;
                    // Finds the largest remaining line value to see whether its formatted width
                    // changed. With "#,#", 98,500 has length 6 and 102,000 has length 7, so adding
                    // the latter forces a relayout; with no lines the maximum 0 formats as an
                    // empty string of length 0.
                    foreach (DataRowView _v in lineTable.DefaultView)
                    {
                        DataRow _r = _v.Row;
                        if (_r.RowState == DataRowState.Deleted) continue;
                        int _val = Convert.ToInt32(_r["value"]);
                        if (_val > _newMaxPrice) _newMaxPrice = _val;
                    }
                    if (라인글자길이 != _newMaxPrice.ToString("#,#").Length)
                    {
                        // 캔들너비는 보존하고, 라인 반영 후 표시 개수/LargeChange 재계산 + 스크롤 끝 위치 보존
                        int savedIntValue = (int)intInputCntView.Value;
                        // 표시개수측정 works out the new visible bar count with the updated lines, and
                        // 캔들너비 is saved and put back around that call.
                        int savedCandleWidth = 캔들너비;
                        int newLargeChange = 표시개수측정();   // line table 반영된 상태로 계산 (set 전)
                        캔들너비 = savedCandleWidth;   // 필드 정수 보존 (기존 동작 유지)
                        int savedVal = hScrollBar1.Value;
                        hScrollBar1.LargeChange = newLargeChange;    // 라인 추가로 겹개수 변화 반영
                        // Keeps the rightmost visible bar in place by shifting the scroll value by
                        // the change in visible count. For example, value 500 with 120 bars before
                        // and 110 after gives 510, and the result is clamped at 0.
                        int correctedScroll = savedVal + savedIntValue - newLargeChange;
                        hScrollBar1.Value = correctedScroll > 0 ? correctedScroll : 0;
                        // Setting -1 makes the cached line-area pixel width be worked out again on
                        // the next draw.
                        _cachedLineAreaPx = -1;                      // 라인 색 영역 임계 캐시 초기화
                    }
                    DrawChart();
                }
            }
        }

        // 마우스 위치에서 가장 가까운 사선 찾기
        private DiagonalItem FindNearestDiagonal(int mouseX, int mouseY, double threshold = 8.0)
        {
            // With no visible bars there is nothing to map, so nothing is found.
            if (viewTime == null || viewTime.Length == 0) return null;

            foreach (var diag in diagonalList)
            {
                // extraPoints 보정: FullTime 인덱스 → 차트 x 좌표
                int viewStart = extraPoints;
                // Works out where viewTime[extraPoints] sits in FullTime, so that chart x = full
                // index - viewFullIdx + extraPoints. For example, with extraPoints 5 and
                // viewTime[5] at FullTime index 300, a diagonal date at index 310 is drawn at x =
                // 15.
                int viewFullIdx = -1;
                if (FullTime != null && viewTime.Length > viewStart)
                    viewFullIdx = Array.IndexOf(FullTime, viewTime[Math.Min(viewStart, viewTime.Length - 1)], 0, totalCnt);

                if (viewFullIdx < 0) continue;

                // FindDateIndex extrapolates dates outside the data, so an end past the last bar
                // maps to an x beyond the last candle.
                int dateIdx1 = FindDateIndex(FullTime, totalCnt, diag.Date1);
                int dateIdx2 = FindDateIndex(FullTime, totalCnt, diag.Date2);
                if (dateIdx1 == FIND_DATE_FAIL || dateIdx2 == FIND_DATE_FAIL) continue;
                int chartX1 = dateIdx1 - viewFullIdx + viewStart;
                int chartX2 = dateIdx2 - viewFullIdx + viewStart;

                double a = diag.Price1, b = diag.Price2;
                // Only positive prices are converted to log10; zero or negative prices are left as
                // they are.
                if (logScaleCheck) { if (a > 0) a = Math.Log10(a); if (b > 0) b = Math.Log10(b); }

                Pixel p1 = formsPlotPrice.Plot.GetPixel(new Coordinates(chartX1, a));
                Pixel p2 = formsPlotPrice.Plot.GetPixel(new Coordinates(chartX2, b));

                // Distance in pixels from the pointer to the line through both ends. t is not
                // clamped to [0,1], so points beyond the ends also count. For example, with p1
                // (0,0), p2 (100,0) and the mouse at (50,6), t is 0.5 and the distance is 6, which
                // is within 8. lenSq < 1 skips lines whose ends share a pixel.
                double px = p2.X - p1.X, py = p2.Y - p1.Y;
                double lenSq = px * px + py * py;
                if (lenSq < 1) continue;

                double t = ((mouseX - p1.X) * px + (mouseY - p1.Y) * py) / lenSq;
                double projX = p1.X + t * px, projY = p1.Y + t * py;
                double dist = Math.Sqrt((mouseX - projX) * (mouseX - projX) + (mouseY - projY) * (mouseY - projY));
                // The first diagonal in list order within the threshold is returned, even if a
                // later one is closer.
                if (dist <= threshold) return diag;
            }
            return null;
        }

        // 마우스 드래그 중 끝점 DateTime 외삽
        private void ExtrapolateDiagonalEndPoint(int mx, int my)
        {
            // Sets curJm.yValue2 and xDate2 from a pointer position; any exception inside is
            // swallowed and leaves curJm as it was.
            if (formsPlotPrice == null || viewTime == null) return;

            if (_jisuChartMode)
            {
                // A drawing on the KOSDAQ panel uses the KOSDAQ dates and the volume plot in place
                // of the KOSPI dates and the price plot.
                DateTime[] jisuDates = _jisuDiagOnKosdaq ? GlobalChart.KosdaqDates : GlobalChart.KospiDates;
                var jisuPlot = _jisuDiagOnKosdaq ? formsPlotVolume : formsPlotPrice;
                if (jisuDates == null || jisuDates.Length < 2) return;
                try
                {
                    ScottPlot.Coordinates pt = jisuPlot.Plot.GetCoordinates(new Pixel(mx, my));
                    curJm.yValue2 = pt.Y;
                    int idx = (int)Math.Round(pt.X);
                    int viewStart = hScrollBar1.Value;
                    // An index inside the view maps straight to viewTime. Outside it, the global
                    // index is taken as the scroll value plus the view index.
                    if (idx >= 0 && idx < viewTime.Length) curJm.xDate2 = viewTime[idx];
                    else
                    {
                        int gIdx = viewStart + idx;
                        if (gIdx >= 0 && gIdx < jisuDates.Length) curJm.xDate2 = jisuDates[gIdx];
                        else if (gIdx >= jisuDates.Length)
                        {
                            // Past the last date, the date is extrapolated by the average spacing
                            // (last - first) / (n - 1). For example, 250 dates spanning 364 days
                            // give about 1.46 days per bar, so 3 bars past the end lands about 4.4
                            // days after the last date.
                            long avg = (jisuDates[jisuDates.Length - 1].Ticks - jisuDates[0].Ticks) / (jisuDates.Length - 1);
                            curJm.xDate2 = jisuDates[jisuDates.Length - 1].AddTicks(avg * (gIdx - (jisuDates.Length - 1)));
                        }
                        else
                        {
                            // gIdx is negative here, so AddTicks(avg * gIdx) steps back before the
                            // first date.
                            long avg = (jisuDates[jisuDates.Length - 1].Ticks - jisuDates[0].Ticks) / (jisuDates.Length - 1);
                            curJm.xDate2 = jisuDates[0].AddTicks(avg * gIdx);
                        }
                    }
                }
                catch { }
                return;
            }

            // At least two bars are needed for the average spacing used below.
            if (totalCnt < 2) return;
            try
            {
                ScottPlot.Coordinates pt = formsPlotPrice.Plot.GetCoordinates(new Pixel(mx, my));
                double endY = pt.Y;
                // The end price is turned back from log10 when log scale is on, matching the start
                // point stored at mouse-down.
                if (logScaleCheck) endY = Math.Pow(10, endY);
                curJm.yValue2 = endY;

                int idx = (int)Math.Round(pt.X);   // viewTime 인덱스 double 변환 일관
                if (idx >= 0 && idx < viewTime.Length) curJm.xDate2 = viewTime[idx];
                else if (idx >= viewTime.Length)
                {
                    // Beyond the right edge of the view, the point is mapped into FullTime with
                    // the same extraPoints offset as FindNearestDiagonal, then extrapolated past
                    // the last bar.
                    int viewStart = extraPoints;
                    int viewFullIdx = Array.IndexOf(FullTime, viewTime[Math.Min(viewStart, viewTime.Length - 1)], 0, totalCnt);
                    if (viewFullIdx < 0) return;
                    int gIdx = viewFullIdx + (idx - viewStart);
                    if (gIdx >= 0 && gIdx < totalCnt) curJm.xDate2 = FullTime[gIdx];
                    else if (gIdx >= totalCnt)
                    {
                        // Average bar spacing across all of FullTime, multiplied by how many bars
                        // past the end gIdx lies.
                        long avg = (FullTime[totalCnt - 1].Ticks - FullTime[0].Ticks) / (totalCnt - 1);
                        curJm.xDate2 = FullTime[totalCnt - 1].AddTicks(avg * (gIdx - (totalCnt - 1)));
                    }
                }
                else
                {
                    // Left of the view, idx is negative, so gIdx is always below viewFullIdx; the
                    // else branch below therefore only handles gIdx < 0.
                    int viewStart = extraPoints;
                    int viewFullIdx = Array.IndexOf(FullTime, viewTime[Math.Min(viewStart, viewTime.Length - 1)], 0, totalCnt);
                    if (viewFullIdx < 0) return;
                    int gIdx = viewFullIdx + (idx - viewStart);
                    if (gIdx >= 0 && gIdx < totalCnt) curJm.xDate2 = FullTime[gIdx];
                    else
                    {
                        long avg = (FullTime[totalCnt - 1].Ticks - FullTime[0].Ticks) / (totalCnt - 1);
                        // Because gIdx is negative, the result lands before FullTime[0] at the
                        // average spacing.
                        curJm.xDate2 = FullTime[0].AddTicks(avg * gIdx);
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Ends a drag or finishes a diagonal drawn on the price plot. Drags start only when
        /// diagonal mode is off, and drawings start only when it is on, so at most one branch
        /// applies.
        /// </summary>
        private void FormsPlotPrice_MouseUp(object sender, MouseEventArgs e)
        {
            // ★ 드래그 종료
            if (_chartDragging)
            {
                // The return leaves 사선그리는중 untouched; the drag branch exists only when diagonal
                // mode was off at press time.
                _chartDragging = false;
                formsPlotPrice.Cursor = Cursors.Default;
                return;
            }

            // Drawings on the KOSDAQ panel (_jisuDiagOnKosdaq) are not finished here.
            if (사선그리는중 && !_jisuDiagOnKosdaq)
            {
                사선그리는중 = false;
                // Diagonal mode is switched off after each drawing, so every new line needs the
                // button checked again.
                btnDiagonal.Checked = false;
                // A diagonal is saved only when a start was recorded, the two dates differ, and
                // both prices are positive. A click with no drag, or the -1 reset values, fails
                // this check.
                if (curJm.xDate1 != DateTime.MinValue && curJm.xDate1 != curJm.xDate2
                    && curJm.yValue1 > 0 && curJm.yValue2 > 0)
                {
                    DiagonalItem newDiag = new DiagonalItem
                    {
                        GroupId = MySocket.GetUserGroupid(),
                        Shcode = _jisuChartMode ? KOSPI_CODE : this.currentJmCode,
                        Joogi = _jisuChartMode ? "일" : this.joogiStr,
                        Date1 = curJm.xDate1,
                        Price1 = curJm.yValue1,
                        Date2 = curJm.xDate2,
                        Price2 = curJm.yValue2,
                        Color = ColorToArgbInt(GlobalSetting.ColorDiagonal),
                        Thickness = thicknessDiagonal
                    };
                    // The id returned by the server insert is kept on the item; the delete and
                    // update calls use it later.
                    newDiag.Id = MySocket.InsertDiagonal(newDiag);
                    diagonalList.Add(newDiag);
                    // In index mode the list reference is assigned back so the KOSPI list and
                    // diagonalList stay the same object.
                    if (_jisuChartMode) _jisuDiagKospi = diagonalList;

                    // Resets the draft ends to DateTime.MinValue and -1, the values the check
                    // above rejects.
                    curJm.xDate1 = DateTime.MinValue; curJm.yValue1 = -1;
                    curJm.xDate2 = DateTime.MinValue; curJm.yValue2 = -1;
                }
                // Redraws even when the drawing was rejected, which clears the preview.
                if (_jisuChartMode) DrawJisuFullChart();
                else DrawChart();
            }
        }

        /// <summary>
        /// Packs the colour as a 32-bit ARGB integer for the DiagonalItem.
        /// </summary>
        private static int ColorToArgbInt(Color c) => c.ToArgb();
        private void SetTxtDiagonal()
        {
        }

        /// <summary>
        /// DiagAdjustPanel 조정 버튼 생성 (2행 구성)
        /// 좌측 막대세트 / 우측 막대세트 / 적용 버튼
        /// </summary>
        private void CreateDiagonalAdjustButtons()
        {
            // Layout in pixels. Buttons step 24 px from x = 22, so ◀ sits at 22, ▶ at 46, ▲ at 70
            // and ▼ at 94, with 적용 at 122. Row 2 starts at y = 36, and the apply button is 48 px
            // tall, covering y 10 to 58 across both rows.
            int btnW = 22;  // ◀ ▶ 버튼 너비
            int btnH = 22;  // 가격 버튼 높이
            int timeBtnH = 22;  // 시간 버튼 높이
            int labelW = 20;  // "좌"/"우" 레이블 너비
            int gap = 2;  // 버튼 간격

            // ── 1행: 좌측 레이블 ──
            Label lblL = new Label
            {
                Text = "좌",
                ForeColor = Color.White,
                BackColor = Color.Transparent,
                Location = new Point(gap, 10 + 4),
                AutoSize = true,
                Font = new Font("맑은 고딕", 9f)
            };
            // Labels go straight onto panelControl3; the buttons are added together at the end.
            panelControl3.Controls.Add(lblL);

            int btnStartX = gap + labelW;

            // ◀ ▶ 시간 이동, ▲ ▼ 가격 이동
            var btnL_Left = MakeBtn("◀", new Point(btnStartX, 10), btnW, timeBtnH, btnDiagL_Left_Click);
            var btnL_Right = MakeBtn("▶", new Point(btnStartX + btnW + gap, 10), btnW, timeBtnH, btnDiagL_Right_Click);
            var btnL_Up = MakeBtn("▲", new Point(btnStartX + (btnW + gap) * 2, 10), btnW, btnH, btnDiagL_Up_Click);
            var btnL_Down = MakeBtn("▼", new Point(btnStartX + (btnW + gap) * 3, 10), btnW, btnH, btnDiagL_Down_Click);

            // ── 2행: 우측 레이블 ──
            int row2Y = 10 + btnH + 4;
            Label lblR = new Label
            {
                Text = "우",
                ForeColor = Color.White,
                BackColor = Color.Transparent,
                Location = new Point(gap, row2Y + 4),
                AutoSize = true,
                Font = new Font("맑은 고딕", 9f)
            };
            panelControl3.Controls.Add(lblR);

            // ◀ ▶ 시간 이동, ▲ ▼ 가격 이동
            var btnR_Left = MakeBtn("◀", new Point(btnStartX, row2Y), btnW, timeBtnH, btnDiagR_Left_Click);
            var btnR_Right = MakeBtn("▶", new Point(btnStartX + btnW + gap, row2Y), btnW, timeBtnH, btnDiagR_Right_Click);
            var btnR_Up = MakeBtn("▲", new Point(btnStartX + (btnW + gap) * 2, row2Y), btnW, btnH, btnDiagR_Up_Click);
            var btnR_Down = MakeBtn("▼", new Point(btnStartX + (btnW + gap) * 3, row2Y), btnW, btnH, btnDiagR_Down_Click);

            // 적용 버튼 — 두 행 높이에 걸쳐 배치
            var btnApply = new DevExpress.XtraEditors.SimpleButton
            {
                Text = "적용",
                Location = new Point(btnStartX + (btnW + gap) * 4 + 4, 10),
                Size = new Size(38, row2Y + btnH - 10),
                TabStop = false
            };
            btnApply.Appearance.Font = new Font("맑은 고딕", 9f);
            btnApply.Appearance.Options.UseFont = true;
            // Nudge buttons change only the local 선택된사선 and redraw. This button sends the edited
            // item to the server, then clears the selection and hides the panel.
            btnApply.Click += (s, e2) => {
                if (선택된사선 == null) return;
                MySocket.UpdateDiagonal(선택된사선);
                선택된사선 = null;
                panelControl3.Visible = false;
                if (_jisuChartMode) DrawJisuFullChart(); else DrawChart();
            };

            // All eight nudge buttons and the apply button are added together.
            panelControl3.Controls.AddRange(new Control[] {
                btnL_Left, btnL_Right, btnL_Up, btnL_Down,
                btnR_Left, btnR_Right, btnR_Up, btnR_Down,
                btnApply
            });
        }

        /// <summary>
        /// Builds a small button with a 7 pt font and no tab stop, with the given handler attached
        /// to Click.
        /// </summary>
        private DevExpress.XtraEditors.SimpleButton MakeBtn(string text, Point loc, int w, int h, EventHandler click)
        {
            var btn = new DevExpress.XtraEditors.SimpleButton
            {
                Text = text,
                Location = loc,
                Size = new Size(w, h),
                TabStop = false
            };
            btn.Appearance.Font = new Font("맑은 고딕", 7f);
            btn.Appearance.Options.UseFont = true;
            btn.Click += click;
            return btn;
        }

        // ★ 통합 이동: dayDelta=봉 단위 날짜 이동, priceDelta=가격
        private void AdjustDiagonal(bool isLeft, int dayDelta, double priceDelta)
        {
            // With nothing selected, the nudge buttons do nothing.
            if (선택된사선 == null) return;

            // isLeft always edits Date1/Price1 and otherwise Date2/Price2, whatever their
            // on-screen order. Dates move by whole bars, and prices move by the given delta.
            if (isLeft)
            {
                DateTime newDate = _jisuChartMode ? GetAdjustedDateJisu(선택된사선.Date1, dayDelta, 선택된사선.Shcode) : GetAdjustedDate(선택된사선.Date1, dayDelta);
                선택된사선.Date1 = newDate;
                선택된사선.Price1 += priceDelta;
            }
            else
            {
                DateTime newDate = _jisuChartMode ? GetAdjustedDateJisu(선택된사선.Date2, dayDelta, 선택된사선.Shcode) : GetAdjustedDate(선택된사선.Date2, dayDelta);
                선택된사선.Date2 = newDate;
                선택된사선.Price2 += priceDelta;
            }
            // Redraws straight away, but nothing is persisted until 적용 is pressed.
            if (_jisuChartMode) DrawJisuFullChart();
            else DrawChart();
        }

        /// <summary>
        /// Moves a date by whole bars along the KOSDAQ or KOSPI date array, chosen by shcode, and
        /// clamps to the array. With no array it falls back to calendar days. For example, index 0
        /// with a delta of -1 stays at the first date.
        /// </summary>
        private DateTime GetAdjustedDateJisu(DateTime baseDate, int dayDelta, string shcode)
        {
            DateTime[] axisArray = (shcode == KOSDAQ_CODE) ? GlobalChart.KosdaqDates : GlobalChart.KospiDates;
            if (axisArray == null || axisArray.Length < 1) return baseDate.AddDays(dayDelta);
            int idx = FindJisuDateIndex(axisArray, baseDate);
            idx += dayDelta;
            idx = Math.Max(0, Math.Min(axisArray.Length - 1, idx));
            return axisArray[idx];
        }

        // 기준 날짜의 FullTime 인덱스에서 dayDelta 봉만큼 이동한 날짜
        private DateTime GetAdjustedDate(DateTime baseDate, int dayDelta)
        {
            // With no data loaded, the date moves by calendar days in place of bars.
            if (FullTime == null || totalCnt < 1)
                return baseDate.AddDays(dayDelta);

            int idx = FindDateIndex(FullTime, totalCnt, baseDate);
            // A negative result, as returned for a date before the first bar, triggers a scan for
            // the bar with the nearest calendar day. On ties the earliest index is kept, because
            // only a strictly smaller difference replaces the best match.
            if (idx < 0)
            {
                // 정확한 날짜 없음 → 가장 가까운 날짜의 인덱스 탐색
                DateTime targetDate = baseDate.Date;
                int bestIdx = 0;
                long bestDiff = long.MaxValue;
                for (int i = 0; i < totalCnt; i++)
                {
                    long diff = Math.Abs((FullTime[i].Date - targetDate).Ticks);
                    if (diff < bestDiff) { bestDiff = diff; bestIdx = i; }
                }
                idx = bestIdx;
            }

            idx += dayDelta;
            // The result is clamped to the loaded bars, so moving past either end returns the
            // first or last bar.
            idx = Math.Max(0, Math.Min(totalCnt - 1, idx));
            return FullTime[idx];
        }

        // 날짜 → 인덱스: 범위 밖은 평균 간격으로 외삽, 범위 안은 이진 탐색 후 같은 날짜 탐색
        private int FindDateIndex(DateTime[] arr, int count, DateTime target)
        {
            // Outside the data range, the index is extrapolated by the average span per bar. For
            // example, a target 10 spans after the last bar returns count - 1 + 10, and one 3
            // spans before the first returns -3.
            if (count >= 2)
            {
                long span = (arr[count - 1].Ticks - arr[0].Ticks) / (count - 1);
                if (span > 0)
                {
                    if (target > arr[count - 1])
                    {
                        return (count - 1) + (int)Math.Round(
                            (double)(target.Ticks - arr[count - 1].Ticks) / span);
                    }
                    if (target < arr[0])
                    {
                        return -(int)Math.Round(
                            (double)(arr[0].Ticks - target.Ticks) / span);
                    }
                }
            }

            // BinarySearch expects arr[0..count) in ascending order. A miss returns the bitwise
            // complement of the insertion point.
            int idx = Array.BinarySearch(arr, 0, count, target);
            if (idx >= 0) return idx;

            int ins = ~idx;
            DateTime targetDate = target.Date;
            // Scans outward from the insertion point for a bar on the same calendar day, so a
            // target whose time of day differs from the stored timestamps still matches. The loop
            // stops once both sides run out of range.
            for (int offset = 0; offset <= count; offset++)
            {
                int a = ins - offset;
                int b = ins + offset;
                if (a >= 0 && a < count && arr[a].Date == targetDate) return a;
                if (b >= 0 && b < count && b != a && arr[b].Date == targetDate) return b;
                if (a < 0 && b >= count) break;
            }

            return FIND_DATE_FAIL; // 찾지 못함
        }

        // 가격 tick: 현재 사선의 가격대 기반 단순 판단
        private double GetPriceTick()
        {
            // With no selection, 100 is returned.
            if (선택된사선 == null) return 100;
            // The step is based on the higher end price. For example, ends at 48,000 and 52,000
            // give p = 52,000 and a step of 100.
            double p = Math.Max(선택된사선.Price1, 선택된사선.Price2);
            if (p >= 500000) return 1000;   // 50만 이상: 1000 tick
            if (p >= 100000) return 500;    // 10만 이상: 500 tick
            if (p >= 50000) return 100;    // 5만 이상: 100 tick
            if (p >= 10000) return 50;     // 1만 이상: 50 tick
            if (p >= 5000) return 10;     // 5천 이상: 10 tick
            if (p >= 1000) return 5;      // 1천 이상: 5 tick
            return 1;
        }

        // 좌측 막대세트 — 시간 1봉씩, 가격 tick 단위
        private void btnDiagL_Left_Click(object sender, EventArgs e) { AdjustDiagonal(true, -1, 0); }
        private void btnDiagL_Right_Click(object sender, EventArgs e) { AdjustDiagonal(true, +1, 0); }
        /// <summary>
        /// GetPriceTick is called at click time, so the step changes once an end crosses a price
        /// threshold.
        /// </summary>
        private void btnDiagL_Up_Click(object sender, EventArgs e) { AdjustDiagonal(true, 0, +GetPriceTick()); }
        private void btnDiagL_Down_Click(object sender, EventArgs e) { AdjustDiagonal(true, 0, -GetPriceTick()); }

        // 우측 막대세트 — 시간 1봉씩, 가격 tick 단위
        private void btnDiagR_Left_Click(object sender, EventArgs e) { AdjustDiagonal(false, -1, 0); }
        private void btnDiagR_Right_Click(object sender, EventArgs e) { AdjustDiagonal(false, +1, 0); }
        private void btnDiagR_Up_Click(object sender, EventArgs e) { AdjustDiagonal(false, 0, +GetPriceTick()); }
        private void btnDiagR_Down_Click(object sender, EventArgs e) { AdjustDiagonal(false, 0, -GetPriceTick()); }


        // GridView 우클릭 → 포커스 행 삭제 메뉴 표시
        private void gridView2_MouseDown(object sender, MouseEventArgs e)
        {
            // Tests the right button as a flag bit, so it also fires when other buttons are held
            // at the same time.
            if ((e.Button & MouseButtons.Right) != 0)
            {
                var view = sender as DevExpress.XtraGrid.Views.Grid.GridView;
                var hi = view.CalcHitInfo(new Point(e.X, e.Y));
                // Only data rows get the menu; group rows and clicks outside rows are ignored.
                if (hi.InRow && !view.IsGroupRow(hi.RowHandle))
                {
                    // The clicked row is focused first, so DeleteFocusedRow acts on that row. The
                    // menu item's Tag carries the view.
                    view.FocusedRowHandle = hi.RowHandle;
                    DevExpress.XtraGrid.Menu.ViewMenu menu = new DevExpress.XtraGrid.Menu.ViewMenu(view);
                    var menuItem = new DevExpress.Utils.Menu.DXMenuItem("삭제", DeleteFocusedRow);
                    menuItem.Tag = view;
                    menu.Items.Add(menuItem);
                    menu.Show(hi.HitPoint);
                }
            }
        }
        #endregion
    }
}
