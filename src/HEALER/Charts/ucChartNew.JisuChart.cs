/*
 * Draws two stacked index candlestick charts over one shared scroll window: KOSPI goes on
 * formsPlotPrice and KOSDAQ on formsPlotVolume, with moving averages, Bollinger bands, horizontal
 * lines and diagonals laid over them. InitJisuChart loads the line table for each index right away
 * and loads the diagonals on a background task. Back on the UI thread it sizes the scrollbar with
 * InitJisuChartScroll and then calls DrawJisuFullChart. DrawJisuFullChart picks the daily or
 * minute arrays and takes the slice from hScrollBar1.Value across LargeChange bars. It slices both
 * indexes with the same start and count, so KOSDAQ arrays are read at KOSPI positions. It calls
 * DrawJisuCandle, which clears a plot and rebuilds its axes, ticks, title, last-close label and
 * crosshair, and then adds overlays on top. RemoveKosdaqLineUI takes down the KOSDAQ line panel
 * and docks the remaining panels again.
 */
#region Using

using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Columns;
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Drawing;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using ScottPlot.TickGenerators;
using ScottPlot.WinForms;
using System.Windows.Forms;
using System.Data;
using System.Security.Policy;
using System.Data.SqlTypes;
using Font = System.Drawing.Font;
using Color = ScottPlot.Color;
using Size = System.Drawing.Size;
using System.Drawing.Printing;
using System.Drawing.Text;
using System.Linq.Expressions;
using System.Diagnostics.Contracts;

#endregion

namespace HEALER
{
    public partial class ucChartNew : DevExpress.XtraEditors.XtraUserControl
    {

        #region 지수차트

        /// <summary>KOSDAQ 라인 패널과 KOSPI 헤더를 UI에서 제거하고 라인 패널 컨트롤을 다시 배치</summary>
        private void RemoveKosdaqLineUI()
        {
            // Clearing every KOSDAQ field after disposal lets later null checks, such as the
            // _lineGridKosdaq check in InitJisuChart, skip controls that no longer exist.
            if (_pnlKosdaqLine != null)
            {
                splitContainerControlLineSognal.Panel1.Controls.Remove(_pnlKosdaqLine);
                _pnlKosdaqLine.Dispose();
                _pnlKosdaqLine = null;
                _txtAddLineKosdaq = null;
                _btnRemoveLineKosdaq = null;
                _lineGridKosdaq = null;
                _lineGridViewKosdaq = null;
                _btnDiagonalKosdaq = null;
                _btnRemoveDiagonalKosdaq = null;
            }

            if (_lblKospiHeader != null)
            {
                splitContainerControlLineSognal.Panel1.Controls.Remove(_lblKospiHeader);
                _lblKospiHeader.Dispose();
                _lblKospiHeader = null;
            }

            // The four panels are removed and added again in a new order because WinForms docks
            // from the last-added control first. Added in this order, the stack runs
            // panelControl6, then panelControl3, then panelControl5 from the top, and lineGgrid
            // fills what is left.
            var panel1 = splitContainerControlLineSognal.Panel1;
            panel1.Controls.Remove(panelControl5);
            panel1.Controls.Remove(panelControl6);
            panel1.Controls.Remove(lineGgrid);
            panel1.Controls.Remove(panelControl3);

            // Dock is set before the controls go back in, so the layout pass that runs on Add
            // already uses the new docking.
            panelControl6.Dock = DockStyle.Top;
            panelControl3.Dock = DockStyle.Top;
            panelControl5.Dock = DockStyle.Top;
            lineGgrid.Dock = DockStyle.Fill;

            panel1.Controls.Add(lineGgrid);
            panel1.Controls.Add(panelControl5);
            panel1.Controls.Add(panelControl3);
            panel1.Controls.Add(panelControl6);
        }

        /// <summary>지수 데이터 로드 후 스크롤 초기화 및 전체 차트 그리기</summary>
        private void InitJisuChart()
        {
            // Without daily KOSPI dates there is nothing to scroll or draw, so no line tables or
            // diagonals are loaded either.
            if (GlobalChart.KospiDates == null || GlobalChart.KospiDates.Length == 0) return;

            // The scroll length comes from the daily KOSPI series, even though DrawJisuFullChart
            // may later change it to the minute count.
            _jisuTotalCnt = GlobalChart.KospiDates.Length;

            // KOSPI 라인 로드
            int userGroupid = MySocket.GetUserGroupid();
            // GetLineTable is read after each GetLineGroupShcode call, so the order of the two
            // calls matters. Copy() keeps the KOSPI snapshot as a separate DataTable from whatever
            // GetLineTable returns after the KOSDAQ fetch.
            MySocket.GetLineGroupShcode(userGroupid, KOSPI_CODE);
            _jisuLineTableKospi = MySocket.GetLineTable().Copy();

            // KOSDAQ 라인 로드
            MySocket.GetLineGroupShcode(userGroupid, KOSDAQ_CODE);
            _jisuLineTableKosdaq = MySocket.GetLineTable().Copy();
            // The KOSDAQ grid is null once RemoveKosdaqLineUI has run, and then only the table is
            // kept.
            if (_lineGridKosdaq != null)
                _lineGridKosdaq.DataSource = _jisuLineTableKosdaq;

            // KOSPI는 이미 초기화된 상태이므로 lineTable 전역 변수 복원
            MySocket.GetLineGroupShcode(userGroupid, KOSPI_CODE);
            // lineTable takes the returned table without Copy, so lineGgrid and the KOSPI lines in
            // DrawJisuFullChart work on that table itself. KOSPI is fetched last so that this
            // table belongs to KOSPI and not KOSDAQ.
            lineTable = MySocket.GetLineTable();
            lineGgrid.DataSource = lineTable;

            // 대각선도 KOSPI/KOSDAQ 각각 로드
            System.Threading.Tasks.Task.Run(() =>
            {
                // Both diagonal sets are fetched one after the other on a thread-pool thread,
                // which keeps the UI free during the network calls.
                var kospiDiag = MySocket.GetDiagonals(userGroupid, KOSPI_CODE, "일");
                var kosdaqDiag = MySocket.GetDiagonals(userGroupid, KOSDAQ_CODE, "일");
                return (kospiDiag, kosdaqDiag);
            }).ContinueWith(t =>
            {
                // Reading Result of a faulted task would throw, so on failure the earlier diagonal
                // lists are kept and the chart is still set up and drawn.
                if (!t.IsFaulted)
                {
                    _jisuDiagKospi = t.Result.kospiDiag ?? new System.Collections.Generic.List<DiagonalItem>();
                    _jisuDiagKosdaq = t.Result.kosdaqDiag ?? new System.Collections.Generic.List<DiagonalItem>();
                    diagonalList = _jisuDiagKospi; // 전역 변수는 KOSPI로 유지
                }
                // FromCurrentSynchronizationContext is captured when InitJisuChart runs, so it
                // must be called from the UI thread for this continuation to touch the scrollbar
                // and plots.
                InitJisuChartScroll();
                DrawJisuFullChart();
            }, System.Threading.Tasks.TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>스크롤바 범위/Large 설정</summary>
        private void InitJisuChartScroll()
        {
            // The available width is the plot width less 55 pixels. Each candle takes w+1 pixels,
            // and the loop picks the widest w at which every bar fits.
            int plotWidth = formsPlotPrice.Width - 55;
            // For example, with plotWidth 1000 and 80 bars, 1000/17=58, 1000/15=66 and 1000/13=76
            // are too small, but 1000/11=90 is not, so w=10.
            int[] candleWidths = { 16, 14, 12, 10, 7, 5 };
            int candleWidth = 5;
            foreach (var w in candleWidths)
            {
                if (plotWidth / (w + 1) >= _jisuTotalCnt)
                {
                    candleWidth = w;
                    break;
                }
            }
            // largeChange is the number of bars visible at once. In the example above, 90 exceeds
            // the total and becomes 80. With 500 bars no width fits, so w=5, 1000/6=166, and one
            // is taken off to give 165. It is never below 10.
            int largeChange = plotWidth / (candleWidth + 1);
            if (largeChange > _jisuTotalCnt) largeChange = _jisuTotalCnt;
            else largeChange--;
            if (largeChange < 10) largeChange = 10;

            // The handler is detached so that setting Maximum and Value here does not start a
            // redraw halfway through setup, and it is attached again at the end.
            hScrollBar1.ValueChanged -= hScrollBar1_ValueChanged;
            // With Maximum = total−1, the highest Value a user can scroll to is total−LargeChange.
            // This matches defaultStart, so the thumb starts at the right end.
            hScrollBar1.Maximum = _jisuTotalCnt - 1;
            hScrollBar1.Minimum = 0;
            hScrollBar1.LargeChange = largeChange;
            hScrollBar1.SmallChange = 1;

            // The chart opens on the newest bars: with 500 bars and 165 visible, the start is 335
            // and bars 335 to 499 are shown.
            int defaultStart = _jisuTotalCnt - largeChange;
            if (defaultStart < 0) defaultStart = 0;
            hScrollBar1.Value = defaultStart;
            hScrollBar1.Enabled = true;
            hScrollBar1.ValueChanged += hScrollBar1_ValueChanged;
        }

        /// <summary>지수 차트 전체 그리기 (스크롤 슬라이스)</summary>
        private void DrawJisuFullChart()
        {
            // 십자선 hide (깜빡임 방지)
            var cs1 = GetLastCrosshair(formsPlotPrice.Plot);
            if (cs1 != null) cs1.IsVisible = false;
            var cs2 = GetLastCrosshair(formsPlotVolume.Plot);
            if (cs2 != null) cs2.IsVisible = false;

            // 분봉/일봉에 따라 사용할 데이터 선택
            DateTime[] sKospiDates = _jisuMinuteMode ? _jminKospiDates : GlobalChart.KospiDates;
            double[] sKospiOpen = _jisuMinuteMode ? _jminKospiOpen : GlobalChart.KospiOpen;
            double[] sKospiHigh = _jisuMinuteMode ? _jminKospiHigh : GlobalChart.KospiHigh;
            double[] sKospiLow = _jisuMinuteMode ? _jminKospiLow : GlobalChart.KospiLow;
            double[] sKospiClose = _jisuMinuteMode ? _jminKospiClose : GlobalChart.KospiClose;

            DateTime[] sKosdaqDates = _jisuMinuteMode ? _jminKosdaqDates : GlobalChart.KosdaqDates;
            double[] sKosdaqOpen = _jisuMinuteMode ? _jminKosdaqOpen : GlobalChart.KosdaqOpen;
            double[] sKosdaqHigh = _jisuMinuteMode ? _jminKosdaqHigh : GlobalChart.KosdaqHigh;
            double[] sKosdaqLow = _jisuMinuteMode ? _jminKosdaqLow : GlobalChart.KosdaqLow;
            double[] sKosdaqClose = _jisuMinuteMode ? _jminKosdaqClose : GlobalChart.KosdaqClose;

            // Returning here leaves the plots as they were, because nothing has been cleared yet.
            if (sKospiDates == null || sKospiClose == null || sKospiDates.Length == 0) return;
            if (sKosdaqDates == null || sKosdaqClose == null || sKosdaqDates.Length == 0) return;

            // 데이터 갱신 감지 (분봉 전환으로 _jisuTotalCnt가 바뀐 경우)
            int curTotal = sKospiDates.Length;
            // A new series length, such as after switching to minute bars or a refresh, resets
            // Maximum. wasAtEnd is measured against the old total, so if the newest bar was
            // visible the view moves to keep it visible. For example, old total 100, Value 60 and
            // LargeChange 40 is at the end, so a new total of 110 gives Value 70. Otherwise Value
            // is left as it is.
            if (curTotal != _jisuTotalCnt)
            {
                bool wasAtEnd = (hScrollBar1.Value + hScrollBar1.LargeChange >= _jisuTotalCnt);
                _jisuTotalCnt = curTotal;
                hScrollBar1.ValueChanged -= hScrollBar1_ValueChanged;
                hScrollBar1.Maximum = _jisuTotalCnt - 1;
                if (wasAtEnd)
                {
                    int newVal = _jisuTotalCnt - hScrollBar1.LargeChange;
                    if (newVal < 0) newVal = 0;
                    hScrollBar1.Value = newVal;
                }
                hScrollBar1.ValueChanged += hScrollBar1_ValueChanged;
            }

            // endIdx is inclusive here and is clamped to the last bar. Value 335 with LargeChange
            // 165 gives 335 to 499, so duration is 165.
            int startIdx = hScrollBar1.Value;
            int largeChange = hScrollBar1.LargeChange;
            int endIdx = startIdx + largeChange - 1;
            if (endIdx >= _jisuTotalCnt) endIdx = _jisuTotalCnt - 1;
            int duration = endIdx - startIdx + 1;

            extraPoints = 0;
            // viewTime is shared with the stock chart code, and for the index chart it holds the
            // KOSPI dates of the visible slice.
            viewTime = new DateTime[duration];
            _lastSliceStart = -1;   // 종목 슬라이스 캐시 무효화 (viewTime 이 지수 것으로 바뀜)
            Array.Copy(sKospiDates, startIdx, viewTime, 0, duration);

            // 뷰 인덱스 저장 (분봉 자동 새로고침 시 라인/시세 정렬 보정용)
            _viewStartIndex = startIdx;
            _viewEndIndex = endIdx;
            _viewExtraPoints = 0;

            // Layout is suspended on both plots while plottables are rebuilt, and resumed before
            // the single Refresh of each plot at the end.
            formsPlotPrice.SuspendLayout();
            formsPlotVolume.SuspendLayout();

            // ── KOSPI ──
            DrawJisuCandle(
                formsPlotPrice,
                sKospiDates, sKospiOpen, sKospiHigh, sKospiLow, sKospiClose,
                startIdx, duration, "KOSPI", true
            );
            // 지표선 (이평선/볼린저) - KOSPI
            DrawJisuIndicators(formsPlotPrice.Plot, sKospiClose, startIdx, duration);

            // 라인 표시 - KOSPI
            if (isDispLine && !_jisuMinuteMode && lineTable != null)
            {
                // Line labels sit at x = duration+1.5, the right edge of the X range
                // DrawJisuCandle sets (count−0.5+2). This puts them in the two empty slots past
                // the last candle, for example at 166.5 when 165 bars are visible.
                double xLabelR = duration - 0.5 + 2;
                foreach (DataRowView row in lineTable.DefaultView)
                {
                    DataRow dr = row.Row;
                    // Rows marked deleted but not yet accepted are skipped, because reading a
                    // deleted DataRow's fields throws.
                    if (dr.RowState != DataRowState.Deleted)
                    {
                        // The stored value is converted to an int, so both the line and its
                        // thousands-separated label use the rounded price.
                        int lineValue = Convert.ToInt32(dr["value"]);
                        var xLine = formsPlotPrice.Plot.Add.HorizontalLine(lineValue, 2f);
                        xLine.Color = ScottPlot.Color.FromColor(GlobalSetting.ColorLine);
                        xLine.LineStyle.Width = 1;
                        xLine.LineStyle.AntiAlias = false;
                        var xText = formsPlotPrice.Plot.Add.Text(lineValue.ToString("#,#"), xLabelR, lineValue);
                        xText.LabelFontSize = 11;
                        xText.LabelFontColor = ScottPlot.Color.FromColor(GlobalSetting.ColorChartText);
                        xText.LabelBackgroundColor = ScottPlot.Colors.Transparent;
                        xText.LabelAlignment = ScottPlot.Alignment.LowerCenter;
                    }
                }
            }

            // 대각선 표시 - KOSPI
            if (isDispDiagonal && !_jisuMinuteMode)
            {
                // Saved diagonals are drawn only in daily mode, and only on the panel of the index
                // they were loaded for.
                if (_jisuDiagKospi.Count > 0)
                    DrawJisuDiagonals(formsPlotPrice.Plot, sKospiDates, startIdx, duration, _jisuDiagKospi);
                // 그리는 중인 현재 대각선 미리보기 (KOSPI)
                if (사선그리는중 && !_jisuDiagOnKosdaq && curJm != null && curJm.xDate1 != DateTime.MinValue &&
                    curJm.yValue1 > 0 && curJm.yValue2 > 0)
                {
                    // The two dates are turned into positions in the full array, and startIdx is
                    // taken off to get view X. The result can fall below 0 or past duration when
                    // an end is scrolled off screen.
                    int idx1p = FindJisuDateIndex(sKospiDates, curJm.xDate1);
                    int idx2p = FindJisuDateIndex(sKospiDates, curJm.xDate2);
                    // When both ends map to the same bar, no preview is drawn.
                    if (idx1p != idx2p)
                    {
                        double xi1p = idx1p - startIdx;
                        double xi2p = idx2p - startIdx;
                        var pvLine = formsPlotPrice.Plot.Add.ScatterLine(new double[] { xi1p, xi2p }, new double[] { curJm.yValue1, curJm.yValue2 });
                        pvLine.Color = ScottPlot.Color.FromColor(GlobalSetting.ColorDiagonal);
                        pvLine.LineWidth = thicknessDiagonal;
                        pvLine.LineStyle.AntiAlias = false;
                    }
                }
            }

            // ── KOSDAQ ──
            DrawJisuCandle(
                formsPlotVolume,
                sKosdaqDates, sKosdaqOpen, sKosdaqHigh, sKosdaqLow, sKosdaqClose,
                startIdx, duration, "KOSDAQ", false
            );
            // 지표선 - KOSDAQ
            DrawJisuIndicators(formsPlotVolume.Plot, sKosdaqClose, startIdx, duration);

            // 라인 표시 - KOSDAQ
            if (isDispLine && !_jisuMinuteMode && _jisuLineTableKosdaq != null)
            {
                // Same label placement as the KOSPI lines, taken from the KOSDAQ copy of the line
                // table.
                double xLabelQ = duration - 0.5 + 2;
                foreach (DataRowView rowQ in _jisuLineTableKosdaq.DefaultView)
                {
                    DataRow drQ = rowQ.Row;
                    if (drQ.RowState != DataRowState.Deleted)
                    {
                        int lineValueQ = Convert.ToInt32(drQ["value"]);
                        var xLineQ = formsPlotVolume.Plot.Add.HorizontalLine(lineValueQ, 2f);
                        xLineQ.Color = ScottPlot.Color.FromColor(GlobalSetting.ColorLine);
                        xLineQ.LineStyle.Width = 1;
                        xLineQ.LineStyle.AntiAlias = false;
                        var xTextQ = formsPlotVolume.Plot.Add.Text(lineValueQ.ToString("#,#"), xLabelQ, lineValueQ);
                        xTextQ.LabelFontSize = 11;
                        xTextQ.LabelFontColor = ScottPlot.Color.FromColor(GlobalSetting.ColorChartText);
                        xTextQ.LabelBackgroundColor = ScottPlot.Colors.Transparent;
                        xTextQ.LabelAlignment = ScottPlot.Alignment.LowerCenter;
                    }
                }
            }

            // 대각선 표시 - KOSDAQ
            if (isDispDiagonal && !_jisuMinuteMode)
            {
                // Same rules as the KOSPI diagonals, using the KOSDAQ list and dates.
                if (_jisuDiagKosdaq.Count > 0)
                    DrawJisuDiagonals(formsPlotVolume.Plot, sKosdaqDates, startIdx, duration, _jisuDiagKosdaq);
                // 그리는 중인 현재 대각선 미리보기 (KOSDAQ)
                if (사선그리는중 && _jisuDiagOnKosdaq && curJm != null && curJm.xDate1 != DateTime.MinValue &&
                    curJm.yValue1 > 0 && curJm.yValue2 > 0)
                {
                    // The KOSDAQ preview uses KOSDAQ dates for its index lookup, so its X
                    // positions match the KOSDAQ candles.
                    int idx1q = FindJisuDateIndex(sKosdaqDates, curJm.xDate1);
                    int idx2q = FindJisuDateIndex(sKosdaqDates, curJm.xDate2);
                    if (idx1q != idx2q)
                    {
                        double xi1q = idx1q - startIdx;
                        double xi2q = idx2q - startIdx;
                        var pvLineQ = formsPlotVolume.Plot.Add.ScatterLine(new double[] { xi1q, xi2q }, new double[] { curJm.yValue1, curJm.yValue2 });
                        pvLineQ.Color = ScottPlot.Color.FromColor(GlobalSetting.ColorDiagonal);
                        pvLineQ.LineWidth = thicknessDiagonal;
                        pvLineQ.LineStyle.AntiAlias = false;
                    }
                }
            }

            // Both plots are refreshed only after every plottable is in place, so each shows the
            // finished frame at once.
            formsPlotPrice.ResumeLayout();
            formsPlotVolume.ResumeLayout();
            formsPlotPrice.Refresh();
            formsPlotVolume.Refresh();
        }

        /// <summary>지수 차트 지표선 (이동평균선, 볼린저밴드) 그리기 — 종목 차트(DrawChart)도 앞 n 개 봉과 로그 눈금으로 쓴다</summary>
        private void DrawJisuIndicators(ScottPlot.Plot plot, double[] fullClose, int startIdx, int duration, int n = -1, bool log = false)
        {
            // A series with fewer than two closes gets no indicators at all.
            if (fullClose == null || fullClose.Length < 2) return;
            // A negative n means all closes are used, and a smaller n limits the averages to the
            // first n bars.
            if (n < 0) n = fullClose.Length;

            // Each checked button adds one moving average over the same close array, start index
            // and visible count.
            if (btnMa5.Checked) DrawMA(plot, fullClose, n, startIdx, duration, 5, GlobalSetting.ColorMA5, log);
            if (btnMa20.Checked) DrawMA(plot, fullClose, n, startIdx, duration, 20, GlobalSetting.ColorMA20, log);
            if (btnMa60.Checked) DrawMA(plot, fullClose, n, startIdx, duration, 60, GlobalSetting.ColorMA60, log);
            if (btnMa120.Checked) DrawMA(plot, fullClose, n, startIdx, duration, 120, GlobalSetting.ColorMA120, log);
            if (btnMa240.Checked) DrawMA(plot, fullClose, n, startIdx, duration, 240, GlobalSetting.ColorMA240, log);
            if (btnMa330.Checked) DrawMA(plot, fullClose, n, startIdx, duration, 330, GlobalSetting.ColorMA330, log);
            if (btnMaQuestion.Checked)
            {
                // The i-th custom period gets the i-th of the three custom colours.
                System.Drawing.Color[] customColors = { GlobalSetting.ColorMACustom, GlobalSetting.ColorMACustom2, GlobalSetting.ColorMACustom3 };
                List<int> customPeriods = ParseCustomMaPeriods();
                for (int mi = 0; mi < customPeriods.Count; mi++)
                    DrawMA(plot, fullClose, n, startIdx, duration, customPeriods[mi], customColors[mi], log);
            }
            // Bollinger bands always use a 20-bar period and a width of 2.0.
            if (btnBollinger.Checked)
                DrawBollinger(plot, fullClose, n, startIdx, duration, 20, 2.0,
                              GlobalSetting.ColorBollingerBorder, GlobalSetting.ColorBollingerFill, log);
        }

        /// <summary>지수 차트 하나의 캔들스틱 그리기</summary>
        private List<ScottPlot.OHLC> DrawJisuCandle(
            ScottPlot.WinForms.FormsPlot formsPlot,
            DateTime[] dates, double[] opens, double[] highs, double[] lows, double[] closes,
            int startIdx, int duration, string title, bool showXLabels = true)
        {
            var plot = formsPlot.Plot;
            // Clearing first removes every earlier plottable on this plot, including the old
            // crosshair and any lines and diagonals.
            plot.Clear();

            int dateCount = dates.Length;
            // On empty data the plot is left cleared and an empty list comes back.
            if (dateCount == 0 || opens == null || highs == null || lows == null || closes == null) return new List<ScottPlot.OHLC>();

            // Unlike the caller's inclusive endIdx, this end is exclusive, and it is clamped to
            // this series' own length.
            int endIdx = startIdx + duration;
            if (endIdx > dateCount) endIdx = dateCount;

            // OHLC 슬라이스 생성
            List<ScottPlot.OHLC> ohlcs = new List<ScottPlot.OHLC>();
            List<DateTime> viewDates = new List<DateTime>();
            for (int i = startIdx; i < endIdx; i++)
            {
                double o = opens[i], h = highs[i], l = lows[i], c = closes[i];
                // A bar whose low is zero or negative is drawn as a flat candle with all four
                // prices set to 1.
                if (l <= 0) { o = 1; h = 1; l = 1; c = 1; }
                // Because Sequential is set below, candles sit at X = 0..count−1 by order, and the
                // one-day TimeSpan does not set their position.
                ohlcs.Add(new ScottPlot.OHLC(o, h, l, c, dates[i], TimeSpan.FromDays(1)));
                viewDates.Add(dates[i]);
            }

            if (ohlcs.Count == 0) return ohlcs;

            int count = ohlcs.Count;
            // 우측축폭 is reserved on the right for the price axis, and the candle width is chosen
            // from what remains.
            double plotWidth = formsPlot.Width - 우측축폭;

            // 캔들 폭 계산
            int[] candleWidths = { 16, 14, 12, 10, 7, 5 };
            int candleWidth = 5;
            foreach (var w in candleWidths)
            {
                if (plotWidth / (w + 1) >= count)
                {
                    candleWidth = w;
                    break;
                }
            }
            int pitch = candleWidth + 1;
            // Candles 10 pixels or wider get 2-pixel outlines and wicks, and narrower ones get 1
            // pixel.
            int lineWidth = candleWidth >= 10 ? 2 : 1;

            var cp = plot.Add.Candlestick(ohlcs);
            cp.Sequential = true;
            // SymbolWidth is the share of each one-unit slot a candle fills: 10/11 ≈ 0.91, which
            // leaves about a one-pixel gap.
            cp.SymbolWidth = (double)candleWidth / pitch;
            // GlobalSetting의 .NET Color를 Scottplot Color로 변환
            Color rColor = Color.FromColor(GlobalSetting.ColorCandleRising);
            Color fColor = Color.FromColor(GlobalSetting.ColorCandleFalling);

            cp.RisingColor = rColor;
            cp.FallingColor = fColor;
            cp.RisingFillStyle.Color = rColor;
            cp.RisingFillStyle.AntiAlias = false;
            cp.FallingFillStyle.Color = fColor;
            cp.FallingFillStyle.AntiAlias = false;
            cp.RisingLineStyle.Width = lineWidth;
            cp.RisingLineStyle.AntiAlias = false;
            cp.RisingLineStyle.Color = rColor;
            cp.FallingLineStyle.Width = lineWidth;
            cp.FallingLineStyle.AntiAlias = false;
            cp.FallingLineStyle.Color = fColor;

            // 모든 시간대 캔들 (전체 데이터 기준 Y축 고정)
            double yMax, yMin;
            // With allScaleCheck the Y range covers the whole series, so it stays fixed while
            // scrolling. After the first bar, only positive lows can lower the minimum.
            if (allScaleCheck)
            {
                yMax = highs[0]; yMin = lows[0];
                for (int i = 1; i < dateCount; i++)
                {
                    if (highs[i] > yMax) yMax = highs[i];
                    if (lows[i] > 0 && lows[i] < yMin) yMin = lows[i];
                }
                // The margins are 5% above and 3% below. For example, a high of 2800 and a low of
                // 2400 give a range of 2328 to 2940.
                yMax *= 1.05;
                yMin *= 0.97;
            }
            else
            {
                // Otherwise the range comes from the visible slice, after the flat-candle change
                // above.
                yMax = ohlcs[0].High; yMin = ohlcs[0].Low;
                for (int i = 1; i < count; i++)
                {
                    if (ohlcs[i].High > yMax) yMax = ohlcs[i].High;
                    if (ohlcs[i].Low < yMin) yMin = ohlcs[i].Low;
                }
                yMax *= 1.05;
                yMin *= 0.97;
            }

            // 축 범위 설정 (X는 뷰 기준)
            plot.Axes.SetLimitsY(yMin, yMax);
            // X runs half a slot beyond the first and last candles, plus two empty slots on the
            // right where the line labels go.
            plot.Axes.SetLimitsX(-0.5, count - 0.5 + 2);

            // Padding 적용
            plot.Layout.Fixed(new ScottPlot.PixelPadding(0, 우측축폭, 날짜축높이, 0));

            // 배경색 및 그리드 설정
            plot.FigureBackground.Color = ScottPlot.Color.FromColor(GlobalSetting.ColorChartFigureBg);
            plot.DataBackground.Color = ScottPlot.Color.FromColor(GlobalSetting.ColorChartDataBg);
            plot.Grid.MajorLineColor = ScottPlot.Color.FromColor(GlobalSetting.ColorChartGrid);
            var chartFrameColor = ScottPlot.Color.FromColor(GlobalSetting.ColorChartFrame);
            plot.Axes.Bottom.FrameLineStyle.Color = chartFrameColor;
            plot.Axes.Top.FrameLineStyle.Color = chartFrameColor;
            plot.Axes.Top.TickGenerator = new ScottPlot.TickGenerators.EmptyTickGenerator();
            plot.Axes.Left.FrameLineStyle.Color = chartFrameColor;
            plot.Axes.Right.FrameLineStyle.Color = chartFrameColor;
            plot.Axes.AntiAlias(false);
            plot.Axes.Hairline(true);

            // === 오른쪽 Y축 눈금 직접 제작 (x.00 단위) ===
            List<ScottPlot.Tick> yTicks = new List<ScottPlot.Tick>();
            // The step is the smallest of 1, 2, 5 or 10 times a power of ten that is at least one
            // fifth of the range. For the range of 2328 to 2940: 612/5 = 122.4, the power of ten
            // is 100, and 200 is the first multiple that is large enough. The ticks are then 2400,
            // 2600 and 2800.
            double yRange = yMax - yMin;
            double rawStep = yRange / 5.0;

            double tickStep;
            // A flat range gives a step of 0 (and Log10 of 0), and NaN or infinity breaks the
            // rounding. In those cases the step falls back to the range, with a minimum of 1.
            if (rawStep <= 0 || double.IsNaN(rawStep) || double.IsInfinity(rawStep))
            {
                tickStep = Math.Max(yRange, 1.0);
            }
            else
            {
                double mag = Math.Pow(10, Math.Floor(Math.Log10(rawStep)));
                double[] multiples = { 1, 2, 5, 10 };
                tickStep = mag;
                foreach (var mul in multiples)
                {
                    if (mag * mul >= rawStep)
                    {
                        tickStep = mag * mul;
                        break;
                    }
                }
            }
            if (tickStep <= 0) tickStep = 1;

            // yMin 위쪽부터 tickStep 단위로 눈금 생성
            double firstTick = Math.Ceiling(yMin / tickStep) * tickStep;
            for (double val = firstTick; val <= yMax; val += tickStep)
            {
                yTicks.Add(new ScottPlot.Tick(val, val.ToString("#,0.00")));
            }
            // More than eight ticks are cut down to eight, spread evenly by index, and the first
            // and last are always kept.
            if (yTicks.Count > 8)
            {
                var thinned = new List<ScottPlot.Tick>();
                for (int i = 0; i < 8; i++)
                {
                    thinned.Add(yTicks[(int)(i / 7.0 * (yTicks.Count - 1))]);
                }
                yTicks = thinned;
            }

            var customYTicks = new ScottPlot.TickGenerators.NumericManual(yTicks.ToArray());
            plot.Axes.Right.TickGenerator = customYTicks;
            // 폭발적인 명시적 눈금(Too many ticks) 에러 방지를 위해 시각적 스케일 한도를 원본 yMin, yMax로 직접 고정
            plot.Axes.Right.Min = yMin;
            plot.Axes.Right.Max = yMax;
            plot.Axes.Right.IsVisible = true;
            plot.Axes.Right.FrameLineStyle.Width = 1;
            plot.Axes.Right.TickLabelStyle.FontSize = 11;
            plot.Axes.Right.TickLabelStyle.ForeColor = ScottPlot.Color.FromColor(GlobalSetting.ColorChartText);
            plot.Axes.Left.TickGenerator = new ScottPlot.TickGenerators.EmptyTickGenerator();
            plot.Axes.Left.FrameLineStyle.Width = 0;
            plot.Axes.Left.IsVisible = false;
            // Horizontal grid lines follow the manual right-axis ticks instead of the hidden left
            // axis.
            plot.Grid.YAxis = plot.Axes.Right;

            // === 일, 월, 년 날짜 눈금 직접 제작 ===
            List<ScottPlot.Tick> xTicks = new List<ScottPlot.Tick>();
            // In minute mode a tick marks each hour change. lastHour starts at −1, so the first
            // visible bar is always labelled.
            if (_jisuMinuteMode)
            {
                // 분봉: 시간이 바뀌는 위치마다 HH:mm 표시
                int lastHour = -1;
                for (int i = 0; i < count; i++)
                {
                    int h = viewDates[i].Hour;
                    if (h != lastHour)
                    {
                        lastHour = h;
                        xTicks.Add(new ScottPlot.Tick(i, viewDates[i].ToString("HH:mm")));
                    }
                }
            }
            else
            {
                // On daily bars the first visible bar is never labelled. A bar that starts a new
                // month gets a two-digit year and month if the year changed, and only the month
                // number otherwise. The % in "%M" makes .NET read M as the month number rather
                // than the month-day pattern.
                int lastYear = viewDates[0].Year;
                int lastMonth = viewDates[0].Month;
                for (int i = 1; i < count; i++)
                {
                    int year = viewDates[i].Year;
                    int month = viewDates[i].Month;
                    bool monthChanged = viewDates[i - 1].Year != year || viewDates[i - 1].Month != month;

                    if (monthChanged)
                    {
                        if (year != lastYear)
                        {
                            lastYear = year;
                            lastMonth = month;
                            xTicks.Add(new ScottPlot.Tick(i, viewDates[i].ToString("yy.MM")));
                        }
                        else if (month != lastMonth)
                        {
                            lastMonth = month;
                            xTicks.Add(new ScottPlot.Tick(i, viewDates[i].ToString("%M")));
                        }
                    }
                }
            }

            var customXTicks = new ScottPlot.TickGenerators.NumericManual(xTicks.ToArray());
            plot.Axes.Bottom.TickGenerator = customXTicks;
            // Hiding the labels also drops the bottom padding, so the KOSDAQ panel uses the full
            // height.
            plot.Axes.Bottom.TickLabelStyle.IsVisible = showXLabels;
            plot.Axes.Bottom.TickLabelStyle.ForeColor = ScottPlot.Color.FromColor(GlobalSetting.ColorChartText);

            if (!showXLabels)
            {
                plot.Layout.Fixed(new ScottPlot.PixelPadding(0, 우측축폭, 0, 0));
            }

            // The title annotation is pinned to the top-left corner of the data area.
            var jisuLabel = plot.Add.Annotation(title, ScottPlot.Alignment.UpperLeft);
            jisuLabel.OffsetX = 5; jisuLabel.OffsetY = 5;
            jisuLabel.LabelFontName = "굴림"; jisuLabel.LabelFontSize = 14; jisuLabel.LabelBold = true;
            // 캔들 배경 위에 잘 보이도록 글꼴색은 검은색, 배경은 흰색으로 변경
            jisuLabel.LabelFontColor = ScottPlot.Colors.Black;
            jisuLabel.LabelBackgroundColor = ScottPlot.Colors.White;
            jisuLabel.LabelBorderColor = ScottPlot.Colors.Transparent;

            // 마지막 종가 - 우측 Y축 눈금에 초록색 라벨 표시
            double lastClose = ohlcs[count - 1].Close;
            var hLine = plot.Add.HorizontalLine(lastClose, 2f);
            hLine.LineWidth = 0;
            hLine.LineColor = ScottPlot.Colors.Transparent;
            hLine.LabelOppositeAxis = true;
            hLine.LabelBackgroundColor = ScottPlot.Color.FromHex("#339933");
            hLine.LabelFontColor = ScottPlot.Colors.White;
            hLine.LabelBold = true;
            hLine.LabelFontSize = 11;
            hLine.LabelRotation = 0; hLine.LabelOffsetX = 2; hLine.LabelOffsetY = -7;
            hLine.LabelPixelPadding = new ScottPlot.PixelPadding(2, 2, 0, 2);
            hLine.ManualLabelAlignment = ScottPlot.Alignment.MiddleLeft;
            hLine.Text = lastClose.ToString("#,0.00");

            // ── 십자선(마우스 텍스트) ─────────────────────────────────────
            var jisuCS = plot.Add.Crosshair(0, 0);
            jisuCS.IsVisible = false;
            jisuCS.LineColor = ScottPlot.Colors.Gray;
            jisuCS.LineWidth = 1;
            jisuCS.HorizontalLine.LinePattern = ScottPlot.LinePattern.Dotted;
            jisuCS.VerticalLine.LinePattern = ScottPlot.LinePattern.Dotted;
            jisuCS.HorizontalLine.LabelOppositeAxis = true;
            jisuCS.HorizontalLine.LabelBackgroundColor = ScottPlot.Colors.Black;
            jisuCS.HorizontalLine.LabelFontColor = ScottPlot.Colors.Yellow;
            jisuCS.HorizontalLine.LabelBold = true;
            jisuCS.HorizontalLine.LabelFontSize = 11;
            jisuCS.HorizontalLine.LabelRotation = 0;
            jisuCS.HorizontalLine.LabelOffsetX = 2; jisuCS.HorizontalLine.LabelOffsetY = -7;
            jisuCS.HorizontalLine.LabelPixelPadding = new ScottPlot.PixelPadding(1, 1, 0, 1);
            jisuCS.HorizontalLine.ManualLabelAlignment = ScottPlot.Alignment.MiddleLeft;

            // The visible OHLC list is returned, and the calls inside this file do not use it.
            return ohlcs;
        }
        #endregion
    }
}
