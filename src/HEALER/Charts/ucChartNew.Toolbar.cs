/*
 * Handles the chart control's toolbar, mouse and panel events, turning each user action into a
 * state change followed by a redraw through DrawChart or, while _jisuChartMode is set,
 * DrawJisuFullChart. Most stock-chart redraws wait for hasFinishedInitial and totalCnt > 0, so
 * nothing is drawn before bars exist. Entering index mode swaps curJm to a KOSPI JM, hides the
 * trade and alarm controls, and builds a KOSDAQ line panel once. A click can then switch to minute
 * bars: RequestJisuMinute clears two ready flags, OnJisuMinuteReceived fills the KOSPI and KOSDAQ
 * arrays on the UI thread, and EnterJisuMinuteMode runs only when both flags are set. KOSDAQ line
 * edits load the KOSDAQ table into lineTable for MySave, then load the KOSPI table back.
 */
using DevExpress.Data.Filtering;
using DevExpress.Utils;
using DevExpress.Utils.Menu;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using DevExpress.XtraSplashScreen;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ScottPlot;
using ScottPlot.Plottables;
using ScottPlot.WinForms;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Reflection.Emit;
using System.Web;
using System.Windows.Forms;

namespace HEALER
{
    public partial class ucChartNew : DevExpress.XtraEditors.XtraUserControl
    {
        #region 메서드

        /// <summary>
        /// 라인 삭제하기.
        /// </summary>
        private void DeleteFocusedRow(object sender, EventArgs e)
        {
            // The grid view to edit travels in the menu item's Tag; a call from any other kind of
            // sender returns without doing anything.
            if (!(sender is DevExpress.Utils.Menu.DXMenuItem menuItem))
            {
                return;
            }
            DevExpress.XtraGrid.Views.Grid.GridView _gridView = menuItem.Tag as DevExpress.XtraGrid.Views.Grid.GridView;
            // MySave runs before AcceptChanges, so the removed row is still in the Deleted state
            // when saving happens; AcceptChanges then commits the pending changes in lineTable.
            _gridView.DeleteRow(_gridView.FocusedRowHandle);
            MySave();
            lineTable.AcceptChanges();
            // In index mode the index chart is redrawn regardless of totalCnt; the stock chart is
            // redrawn only when bars are loaded.
            if (_jisuChartMode)
            {
                DrawJisuFullChart();
                return;
            }
            if (totalCnt > 0) DrawChart();
        }

        private void btnLogScale_CheckedChanged(object sender, EventArgs e)
        {
            // The flag is stored even before initial setup finishes, so the first later DrawChart
            // picks it up.
            logScaleCheck = btnLogScale.Checked;
            if (hasFinishedInitial && totalCnt > 0) DrawChart();
        }

        private void btnScaleY_CheckedChanged(object sender, EventArgs e)
        {
            allScaleCheck = btnScaleY.Checked;
            if (hasFinishedInitial && totalCnt > 0) DrawChart();
        }

        private void btnYscaleDwn_Click(object sender, EventArgs e)
        {
            // Each click multiplies the factor by 1.3, so it compounds: two clicks give 1.69 and
            // three give about 2.2; btnAutoViewCnt_Click resets it to 1.0.
            yScaleDownFactor *= 1.3;
            if (hasFinishedInitial && totalCnt > 0) DrawChart();
        }

        /// <summary>
        /// 마우스 휠로 표시 봉 개수 조절 (-=확대, +=축소)
        /// </summary>
        private void FormsPlotPrice_MouseWheel(object sender, MouseEventArgs e)
        {
            // Marking the wheel event handled stops WinForms from passing it on to a parent
            // control.
            if(e is HandledMouseEventArgs hme)
            {
                hme.Handled = true;
            }

            // The number of visible bars is kept in the scrollbar's LargeChange, and its Value is
            // the index of the leftmost visible bar; index mode uses its own bar count.
            int total = _jisuChartMode ? _jisuTotalCnt : totalCnt;
            int curVisible = hScrollBar1.LargeChange;
            // Wheel up (positive Delta) shows 60 fewer bars, which zooms in; wheel down shows 60
            // more.
            int step = e.Delta > 0 ? -60 : 60;

            int newVisible = curVisible + step;
            // Clamped to at least 10 bars and at most the total; when total is below 10 the second
            // clamp wins and every bar is shown.
            if (newVisible < 10) newVisible = 10;
            if (newVisible > total) newVisible = total;

            DevExpress.XtraEditors.ScrollBarBase sb = hScrollBar1;

            int prevBarCnt = sb.LargeChange;
            if (newVisible != prevBarCnt)
            {
                휠사용중 = true;
                // The ValueChanged handler is detached while LargeChange and Value are rewritten,
                // so it does not react to the in-between values, and it is reattached before
                // drawing.
                hScrollBar1.ValueChanged -= hScrollBar1_ValueChanged;

                int curBarLeftIdx = hScrollBar1.Value;
                int curBarRightIdx = curBarLeftIdx + prevBarCnt - 1;

                sb.LargeChange = newVisible;
                // The right edge stays put: with Value 100 and 120 bars visible the right bar is
                // 219, and shrinking to 60 bars gives a new left of 219 - 60 + 1 = 160, so the
                // latest visible bar keeps its place.
                int newBarLeftIdx = curBarRightIdx - newVisible + 1;
                if(newBarLeftIdx < 0) newBarLeftIdx = 0;
                // Keeps the left index within [0, total - newVisible], so the window never runs
                // past either end of the data.
                if(newBarLeftIdx > total - newVisible) newBarLeftIdx = total - newVisible;
                sb.Value = newBarLeftIdx;

                hScrollBar1.ValueChanged += hScrollBar1_ValueChanged;
                if (_jisuChartMode)
                {
                    DrawJisuFullChart();
                    return;
                }
                DrawChart();
            }
        }

        /// <summary>
        /// splitChart 비율 4/5:1/5 강제 적용
        /// </summary>
        private void ApplySplitChartRatio()
        {
            if (splitChart.Height > 0)
            {
                // The top panel gets four fifths of the height, e.g. 500 px puts the splitter at
                // 400; the value is applied only if both panels keep their minimum sizes,
                // otherwise the current split stays.
                int targetDistance = splitChart.Height * 4 / 5;
                if (targetDistance > splitChart.Panel1MinSize && targetDistance < splitChart.Height - splitChart.Panel2MinSize)
                {
                    splitChart.SplitterDistance = targetDistance;
                }
            }
        }

        /// <summary>
        /// pnlChart 크기 변경 시 컨트롤 위치 재계산
        /// </summary>
        private void pnlChart_SizeChanged(object sender, EventArgs e)
        {
            // The split ratio is set first, then the scroll range and chart are rebuilt for the
            // current mode; in index mode this replaces the even split set by BtnJisuChart_Click
            // with 4/5.
            ApplySplitChartRatio();
            if (_jisuChartMode)
            {
                InitJisuChartScroll();
                DrawJisuFullChart();
                return;
            }
            InitializeControls();
        }

        /// <summary>
        /// UcChart 크기 변경 시 컨트롤 위치 재계산
        /// </summary>
        private void UcChart_SizeChanged(object sender, EventArgs e)
        {
            // Unlike pnlChart_SizeChanged, the split ratio is left alone here; only the current
            // mode's scroll range and chart are rebuilt.
            if (_jisuChartMode)
            {
                InitJisuChartScroll();
                DrawJisuFullChart();
                return;
            }
            InitializeControls();
        }

        /// <summary>
        /// 종목이평질문 에디터 키다운 이벤트
        /// </summary>
        private void spinMaQuestion_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                // On Enter, the raw text is stored on the current JM and in GlobalSetting under
                // its stock code, even if it holds invalid entries; ParseCustomMaPeriods filters
                // the same editor text.
                if (curJm != null && spinMaQuestion2 != null)
                {
                    // Null text is stored as an empty string.
                    string maText = spinMaQuestion2.Text ?? "";
                    curJm.customMa = maText;
                    GlobalSetting.SetCustomMa(curJm.종목코드, maText);
                }
                if (hasFinishedInitial && totalCnt > 0)
                {
                    DrawChart();
                }
            }
        }

        /// <summary>
        /// 종목이평질문 텍스트(쉼표 구분) 파싱 → 유효한 양의 정수 기간 리스트 반환
        /// (최대 3개, 1~MA_CUSTOM_MAX_PERIOD, 중복 제거, 비정수/음수/0 무시)
        /// </summary>
        private List<int> ParseCustomMaPeriods()
        {
            List<int> periods = new List<int>();
            try
            {
                string src = spinMaQuestion2?.Text;
                // Blank or missing text gives an empty list, never null.
                if (string.IsNullOrWhiteSpace(src)) return periods;

                string[] parts = src.Split(',');
                foreach (string p in parts)
                {
                    // Parsing stops after three accepted periods. Example with each value within
                    // MA_CUSTOM_MAX_PERIOD: "5, 0, x, 20, 20, 10, 30" gives [5, 20, 10], because 0
                    // fails the range check, x fails parsing, the second 20 is a duplicate, and 30
                    // is never read.
                    if (periods.Count >= 3) break;
                    if (int.TryParse(p.Trim(), out int val))
                    {
                        if (val > 0 && val <= MA_CUSTOM_MAX_PERIOD && !periods.Contains(val))
                        {
                            periods.Add(val);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // On an exception the message is logged and the periods gathered so far are
                // returned.
                MyLog.WriteNetLog("[ParseCustomMaPeriods] 파싱 예외: " + ex.Message);
            }
            return periods;
        }

        /// <summary>
        /// 설정 버튼 클릭
        /// </summary>
        private void btnSetting_Click(object sender, EventArgs e)
        {
            // The chart is redrawn only when the settings dialog closes with OK; cancelling leaves
            // it as it is.
            using (FrmChartSetting frm = new FrmChartSetting())
            {
                if (frm.ShowDialog() == DialogResult.OK)
                {
                    DrawChart();
                }
            }
        }

        private void btnAutoViewCnt_Click(object sender, EventArgs e)
        {
            // Clears the manual Y zoom from btnYscaleDwn_Click, then rebuilds the view for the
            // current mode.
            yScaleDownFactor = 1.0;//yScaleDownFactor 원상복귀
            if (_jisuChartMode)
            {
                InitJisuChartScroll();
                DrawJisuFullChart();
                return;
            }
            InitializeControls();
        }

        /// <summary>
        /// 지표 체크 상태 변경 시 차트 재그리기
        /// </summary>
        private void btnMa_CheckedChanged(object sender, EventArgs e)
        {
            // Index mode redraws right away; the stock chart waits until initial setup is done and
            // bars are loaded.
            if (_jisuChartMode)
            {
                DrawJisuFullChart();
                return;
            }
            if (hasFinishedInitial && totalCnt > 0) DrawChart();
        }

        /// <summary>
        /// 라인 표시/숨김 토글
        /// </summary>
        private void btnLineDisplay_CheckedChanged(object sender, EventArgs e)
        {
            // The check state is copied into isDispLine before the redraw.
            isDispLine = btnLineDisplay.Checked;
            if (hasFinishedInitial && totalCnt > 0)
            {
                DrawChart();
            }
        }

        /// <summary>
        /// 사선 표시/숨김 토글
        /// </summary>
        private void btnDisplayDiagonal_CheckedChanged(object sender, EventArgs e)
        {
            // The check state is copied into isDispDiagonal before the redraw.
            isDispDiagonal = btnDisplayDiagonal.Checked;
            if (hasFinishedInitial && totalCnt > 0)
            {
                DrawChart();
            }
        }

        private void chkLineanghanga_CheckedChanged(object sender, EventArgs e)
        {
            if (hasFinishedInitial && totalCnt > 0) DrawChart();
        }

        /// <summary>
        /// 좌측 패널 보이기/숨기기 토글
        /// </summary>
        private void chkedBtnLeft_CheckedChanged(object sender, EventArgs e)
        {
            // Switches the main form's split container between showing both panels and showing
            // only Panel2, which hides the left side; the chart is not redrawn.
            if (chkedBtnLeft.Checked)
                fmain.splitContainerControl1.PanelVisibility = DevExpress.XtraEditors.SplitPanelVisibility.Both;
            else
                fmain.splitContainerControl1.PanelVisibility = DevExpress.XtraEditors.SplitPanelVisibility.Panel2;
        }

        /// <summary>
        /// 하단 패널 보이기/숨기기 토글
        /// </summary>
        private void btnHadan_CheckedChanged(object sender, EventArgs e)
        {
            // pnlTop2 follows the check state, then the chart is redrawn once data is loaded.
            pnlTop2.Visible = chkedBtnHadan.Checked;
            if (hasFinishedInitial && totalCnt > 0)
            {
                DrawChart();
            }
        }

        /// <summary>
        /// 하단 패널 높이 증가
        /// </summary>
        private void btnHadanUp_Click(object sender, EventArgs e)
        {
            // Each click grows the lower panel by 100 px and keeps its width.
            pnlTop2.Size = new System.Drawing.Size(pnlTop2.Width,pnlTop2.Height+100);
        }

        /// <summary>
        /// 하단 패널 높이 감소
        /// </summary>
        private void btnHadanDown_Click(object sender, EventArgs e)
        {
            // Each click shrinks the lower panel by 100 px and keeps its width.
            pnlTop2.Size = new System.Drawing.Size(pnlTop2.Width, pnlTop2.Height - 100);
        }

        private void btnJisu_CheckedChanged(object sender, EventArgs e)
        {

        }

        private void cBoxJisu_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The selected index is stored as isDrawJisu and the chart is redrawn at once.
            isDrawJisu = cBoxJisu.SelectedIndex;
            DrawChart();
        }

        // ── 지수 차트 ─────────────────────────────────────
        private void BtnJisuChart_Click(object sender, EventArgs e)
        {
            // A second click while already in index mode does nothing, so the stock backups below
            // are taken only once.
            if (_jisuChartMode) return;
            _jisuChartMode    = true;
            _infoOverlay?.Hide();

            // 현재 종목 상태 백업
            _savedJm     = curJm;
            // The stock shown before index mode is kept in _savedJm and _savedJmCode before curJm
            // is replaced.
            _savedJmCode = currentJmCode;

            // 지수 모드용 fake JM (KOSPI/KOSDAQ)
            _jisuJmKospi  = new JM(KOSPI_CODE,  "KOSPI",  "1", "", 0, 0, 0);
            // Two JM objects stand for the indices, built from KOSPI_CODE and KOSDAQ_CODE with
            // zero numeric fields; the KOSPI one becomes curJm and currentJmCode.
            _jisuJmKosdaq = new JM(KOSDAQ_CODE, "KOSDAQ", "2", "", 0, 0, 0);
            curJm         = _jisuJmKospi;
            currentJmCode = KOSPI_CODE;

            // With GlobalCurrent.현재종목코드 cleared, no stock code is current while the index chart is
            // shown.
            GlobalCurrent.현재종목코드 = "";
            lblJmName.Text = "지수차트";
            txtJmCode.Text = "";

            // 숨길 컨트롤
            pnlTop2.Visible          = false;
            // The lower panel and the trading and alarm sections are hidden, and the trading and
            // alarm editors are cleared.
            panelControl4.Visible     = false;
            panel매매Header.Visible   = false;
            lblTrade.Visible          = false;
            btn매매추가.Visible       = false;
            btn매매삭제.Visible       = false;
            btn매매수정.Visible       = false;
            if (panel알람Section != null) panel알람Section.Visible = false;
            _tradingEdit?.Clear();
            _alarmEdit?.Clear();

            // 주봉/월봉/30초봉 숨기기
            btnWeek.Visible  = false;
            // The week, month and 30-second buttons are hidden, and the day button is checked.
            btnMonth.Visible = false;
            btn30s.Visible   = false;

            // 일봉 버튼 강제 활성
            btnDay.Checked = true;

            // 리포트 박스 생성
            CreateJisuReportBox();

            // KOSDAQ 전용 라인 UI 생성
            CreateKosdaqLineUI();

            // 라인 패널 분할 위치 고정
            if (_savedSplitterPos < 0)
            {
                // The splitter state is saved only on the first entry, with _savedSplitterPos < 0
                // meaning nothing has been saved yet, so later entries do not overwrite it; Panel1
                // is then fixed so it keeps its size when the container is resized.
                _savedSplitterPos = splitContainerControlLineSognal.SplitterPosition;
                _savedFixedPanel  = splitContainerControlLineSognal.FixedPanel;
                splitContainerControlLineSognal.FixedPanel = SplitFixedPanel.Panel1;
                splitContainerControlLineSognal.SplitterPosition = MA_CUSTOM_MAX_PERIOD;
            }

            // 지수 모드 전용 splitChart 분할 비율 강제
            if (splitChart.Height > 0)
            {
                // Index mode splits the chart area evenly, e.g. 600 px gives 300, with the same
                // minimum-size guard as ApplySplitChartRatio.
                int distance = splitChart.Height / 2;
                if (distance > splitChart.Panel1MinSize && distance < splitChart.Height - splitChart.Panel2MinSize)
                {
                    splitChart.SplitterDistance = distance;
                }
            }
            // InitJisuChart runs last, after every control has been hidden, built or placed.
            InitJisuChart();
        }

        // ── 지수 분봉 ─────────────────────────────────────

        private void TryEnterJisuMinute(ScottPlot.WinForms.FormsPlot plot, MouseEventArgs me)
        {
            // Needs a mouse event and loaded bar times, because viewTime is indexed by the clicked
            // bar.
            if (me == null || viewTime == null || viewTime.Length == 0) return;
            ScottPlot.Coordinates coords = plot.Plot.GetCoordinates(new ScottPlot.Pixel(me.X, me.Y));
            // The pixel is converted to a plot X coordinate and rounded to the nearest bar, e.g.
            // 41.6 selects bar 42; clicks left of the first bar or right of the last are ignored.
            int barIdx = (int)Math.Round(coords.X);
            if (barIdx < 0 || barIdx >= viewTime.Length) return;

            DateTime tapDate = viewTime[barIdx];

            // 날짜 선택기 먼저 이동 (min/max 범위 안일 때만)
            if (dateEdit1.Properties.MinValue <= tapDate && tapDate <= dateEdit1.Properties.MaxValue)
                dateEdit1.DateTime = tapDate;

            // The minute request is sent whether or not the date picker could be moved into its
            // min/max range.
            RequestJisuMinute(tapDate);
        }

        private void RequestJisuMinute(DateTime date)
        {
            // Ignored outside index mode.
            if (!_jisuChartMode) return;
            // 1년 이상 이전 날짜는 분봉 요청 불가
            if (date.Date <= DateTime.Today.AddYears(-1)) return;
            // Dates one year or more back are dropped without a message; because the check is <=,
            // the day exactly one year before today is refused too.
            _jisuMinuteDate   = date.Date;
            // Both ready flags are cleared before the request, so EnterJisuMinuteMode waits for
            // both markets to answer again.
            _jminKospiReady   = _jminKosdaqReady = false;
            // The minute interval is raised to at least 1 before it is cast to int and passed to
            // ClassEbest.GetJisuMinute.
            if (iptMin.Value < 1) iptMin.Value = 1;
            ClassEbest.GetJisuMinute((int)iptMin.Value, _jisuMinuteDate);
        }

        private void OnJisuMinuteReceived(bool isKospi, DateTime[] times, double[] opens, double[] highs, double[] lows, double[] closes)
        {
            // Data may arrive on another thread: the call is posted back to the UI thread with
            // BeginInvoke and this pass returns, and any failure to post is swallowed.
            if (IsDisposed) return;
            if (InvokeRequired)
            {
                try { BeginInvoke(new Action(() => OnJisuMinuteReceived(isKospi, times, opens, highs, lows, closes))); }
                catch { }
                return;
            }
            // Replies that arrive after index mode was left are dropped.
            if (!_jisuChartMode) return;

            // The received array references are stored as they are, one set per market, and that
            // market's ready flag is set.
            if (isKospi)
            {
                _jminKospiDates = times; _jminKospiOpen  = opens;
                _jminKospiHigh  = highs; _jminKospiLow   = lows; _jminKospiClose = closes;
                _jminKospiReady = true;
            }
            else
            {
                _jminKosdaqDates = times; _jminKosdaqOpen  = opens;
                _jminKosdaqHigh  = highs; _jminKosdaqLow   = lows; _jminKosdaqClose = closes;
                _jminKosdaqReady = true;
            }

            // Minute mode starts only after both markets have answered, in either order.
            if (_jminKospiReady && _jminKosdaqReady)
                EnterJisuMinuteMode();
        }

        private void EnterJisuMinuteMode()
        {
            // The bar count comes from the KOSPI minute times, so the scroll range follows KOSPI;
            // an empty KOSPI reply leaves minute mode off.
            if (_jminKospiDates == null || _jminKospiDates.Length == 0) return;
            _jisuMinuteMode  = true;
            _jisuTotalCnt    = _jminKospiDates.Length;
            // While minute bars are shown, diagonal drawing is cancelled and both diagonal buttons
            // are disabled; ExitJisuMinuteMode enables them again.
            CancelDiagonalMode();
            if (btnDiagonal != null) btnDiagonal.Enabled = false;
            if (_btnDiagonalKosdaq != null) _btnDiagonalKosdaq.Enabled = false;
            btnMin.Checked   = true;
            // The label shows the month and day of the requested date.
            lblJmName.Text   = $"지수 분봉 ({_jisuMinuteDate:MM/dd})";

            InitJisuChartScroll();
            DrawJisuFullChart();
        }

        private void ExitJisuMinuteMode()
        {
            // Does nothing unless minute mode is on.
            if (!_jisuMinuteMode) return;
            _jisuMinuteMode = false;
            if (btnDiagonal != null) btnDiagonal.Enabled = true;
            if (_btnDiagonalKosdaq != null) _btnDiagonalKosdaq.Enabled = true;
            btnDay.Checked  = true;
            lblJmName.Text  = "지수차트";
            // The bar count goes back to the daily KOSPI series, or 0 when GlobalChart.KospiDates
            // is null.
            _jisuTotalCnt   = GlobalChart.KospiDates?.Length ?? 0;
            InitJisuChartScroll();
            DrawJisuFullChart();
        }

        // ── KOSDAQ 전용 라인 UI ───────────────────────────

        private void CreateKosdaqLineUI()
        {
            // The panel is built only once; repeat calls return at once, so its event handlers are
            // not added twice.
            if (_pnlKosdaqLine != null) return; // 이미 생성됨

            // KOSPI 섹션 먼저 조립 (UI 설정)
            _lblKospiHeader = new DevExpress.XtraEditors.LabelControl
            {
                Text = "── KOSPI 라인 ──",
                Dock = System.Windows.Forms.DockStyle.Top,
                AutoSizeMode = LabelAutoSizeMode.None,
                Height = 20
            };
            _lblKospiHeader.Appearance.BackColor = System.Drawing.Color.Black;
            _lblKospiHeader.Appearance.Options.UseBackColor = true;
            _lblKospiHeader.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;

            // The existing KOSPI controls are taken out and added back so a header label can sit
            // above them.
            var parent = splitContainerControlLineSognal.Panel1;
            parent.Controls.Remove(panelControl5);
            parent.Controls.Remove(panelControl6);
            parent.Controls.Remove(lineGgrid);
            parent.Controls.Remove(panelControl3);

            panelControl6.Dock = System.Windows.Forms.DockStyle.Top;
            panelControl5.Dock = System.Windows.Forms.DockStyle.Top;
            lineGgrid.Dock     = System.Windows.Forms.DockStyle.Fill;
            panelControl3.Dock = System.Windows.Forms.DockStyle.Top;

            // WinForms Dock 레이아웃: 맨 마지막 추가 컨트롤이 Top에 먼저 배치됨
            parent.Controls.Add(lineGgrid);
            // The add order sets the stack: the Top control added last sits highest, so from the
            // top it reads header, panelControl6, panelControl3, panelControl5, and lineGgrid
            // fills the rest.
            parent.Controls.Add(panelControl5);
            parent.Controls.Add(panelControl3);
            parent.Controls.Add(panelControl6);
            parent.Controls.Add(_lblKospiHeader);

            // ── KOSDAQ 섹션 ──────────────────────────────
            DevExpress.XtraEditors.LabelControl lblKosdaqHeader = new DevExpress.XtraEditors.LabelControl
            {
                Text = "── KOSDAQ 라인 ──",
                Dock = System.Windows.Forms.DockStyle.Top,
                AutoSizeMode = LabelAutoSizeMode.None,
                Height = 20
            };
            lblKosdaqHeader.Appearance.BackColor = System.Drawing.Color.Black;
            lblKosdaqHeader.Appearance.Options.UseBackColor = true;
            lblKosdaqHeader.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;

            // 입력+삭제 패널
            System.Windows.Forms.Panel pnlAddKosdaqLine = new System.Windows.Forms.Panel
            {
                Dock = System.Windows.Forms.DockStyle.Top,
                Height = 26
            };

            _btnRemoveLineKosdaq = new DevExpress.XtraEditors.SimpleButton
            {
                Text = "라인지우기",
                Dock = System.Windows.Forms.DockStyle.Right,
                Width = 89, TabStop = false
            };
            _btnRemoveLineKosdaq.Appearance.Font = new System.Drawing.Font("굴림", 9f);
            // Clearing all KOSDAQ lines asks for confirmation, calls MySocket.DeleteAllLines for
            // KOSDAQ_CODE, then empties the local table and redraws; a missing or empty table
            // skips the dialog.
            _btnRemoveLineKosdaq.Click += (s, ev) =>
            {
                if (_jisuLineTableKosdaq == null || _jisuLineTableKosdaq.Rows.Count == 0) return;
                if (DevExpress.XtraEditors.XtraMessageBox.Show("코스닥 라인을 전체 삭제하시겠습니까?",
                    "라인 전체 지우기", System.Windows.Forms.MessageBoxButtons.YesNo,
                    System.Windows.Forms.MessageBoxIcon.Question) != System.Windows.Forms.DialogResult.Yes) return;
                MySocket.DeleteAllLines(MySocket.GetUserGroupid(), KOSDAQ_CODE);
                _jisuLineTableKosdaq.Clear();
                _jisuLineTableKosdaq.AcceptChanges();
                DrawJisuFullChart();
            };

            _txtAddLineKosdaq = new DevExpress.XtraEditors.TextEdit
            {
                Dock = System.Windows.Forms.DockStyle.Fill,
                EditValue = ""
            };
            _txtAddLineKosdaq.Properties.Appearance.Font = new System.Drawing.Font("굴림", 11.25f);
            _txtAddLineKosdaq.Properties.Padding = new System.Windows.Forms.Padding(1, 2, 1, 2);
            _txtAddLineKosdaq.KeyDown += (s, ev) =>
            {
                if (ev.KeyCode != System.Windows.Forms.Keys.Return) return;
                // SuppressKeyPress keeps the Enter key from reaching the editor; text that is not
                // a number, or is zero or negative, is ignored and left in the box.
                ev.SuppressKeyPress = true;
                if (!int.TryParse(_txtAddLineKosdaq.Text.Trim(), out int newVal) || newVal <= 0) return;
                if (_jisuLineTableKosdaq == null) return;

                // MySave runs while lineTable and lineGgrid hold the KOSDAQ table; afterwards the
                // KOSPI table is fetched again and put back, so the main grid keeps showing KOSPI
                // lines.
                int grpId = MySocket.GetUserGroupid();
                // Each time a code's table is needed, GetLineGroupShcode is called for that code
                // and GetLineTable is read right after it.
                MySocket.GetLineGroupShcode(grpId, KOSDAQ_CODE);
                DataTable kosdaqTable = MySocket.GetLineTable();
                DataRow newRow = kosdaqTable.NewRow();
                newRow["groupid"] = grpId;
                newRow["shcode"]  = KOSDAQ_CODE;
                newRow["value"]   = newVal;
                // Every line added here gets the period value "일".
                newRow["joogi"]   = "일";
                kosdaqTable.Rows.Add(newRow);
                lineTable = kosdaqTable;
                lineGgrid.DataSource = lineTable;
                MySave();
                // The KOSDAQ grid is bound to a copy, so it does not change when lineTable is
                // replaced with the KOSPI table below.
                _jisuLineTableKosdaq = kosdaqTable.Copy();
                if (_lineGridKosdaq != null) _lineGridKosdaq.DataSource = _jisuLineTableKosdaq;

                // KOSPI 테이블 복원
                MySocket.GetLineGroupShcode(grpId, KOSPI_CODE);
                lineTable = MySocket.GetLineTable();
                lineGgrid.DataSource = lineTable;

                _txtAddLineKosdaq.Text = "";
                DrawJisuFullChart();
            };

            pnlAddKosdaqLine.Controls.Add(_txtAddLineKosdaq);
            pnlAddKosdaqLine.Controls.Add(_btnRemoveLineKosdaq);

            // 그리드
            _lineGridKosdaq = new DevExpress.XtraGrid.GridControl
            {
                Dock = System.Windows.Forms.DockStyle.Fill
            };
            // The grid is built in code: a value column with thousands separators sorted in
            // descending order, a period column, no filtering and no group panel.
            _lineGridViewKosdaq = new DevExpress.XtraGrid.Views.Grid.GridView(_lineGridKosdaq);
            _lineGridKosdaq.MainView = _lineGridViewKosdaq;
            _lineGridKosdaq.ViewCollection.Add(_lineGridViewKosdaq);

            var col1 = new DevExpress.XtraGrid.Columns.GridColumn
            {
                Caption = "값", FieldName = "value", Visible = true, VisibleIndex = 0, Width = 94
            };
            col1.DisplayFormat.FormatString = "#,#";
            col1.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            col1.AppearanceCell.Font = new System.Drawing.Font("굴림", 10f);
            col1.OptionsFilter.AllowFilter = false;
            _lineGridViewKosdaq.Columns.Add(col1);

            var col2 = new DevExpress.XtraGrid.Columns.GridColumn
            {
                Caption = "주기", FieldName = "joogi", Visible = true, VisibleIndex = 1, Width = 70
            };
            col2.AppearanceCell.Font = new System.Drawing.Font("굴림", 10f);
            col2.OptionsFilter.AllowFilter = false;
            _lineGridViewKosdaq.Columns.Add(col2);

            _lineGridViewKosdaq.OptionsView.ShowGroupPanel = false;
            _lineGridViewKosdaq.OptionsBehavior.EditorShowMode = DevExpress.Utils.EditorShowMode.MouseUp;
            _lineGridViewKosdaq.SortInfo.Add(new DevExpress.XtraGrid.Columns.GridColumnSortInfo(col1,
                DevExpress.Data.ColumnSortOrder.Descending));

            _lineGridViewKosdaq.MouseDown += (s, e) =>
            {
                // Only right clicks on a data row open the menu; the row is focused first so the
                // delete action can read its value.
                if ((e.Button & System.Windows.Forms.MouseButtons.Right) == 0) return;
                var hit = _lineGridViewKosdaq.CalcHitInfo(new System.Drawing.Point(e.X, e.Y));
                if (!hit.InRow || _lineGridViewKosdaq.IsGroupRow(hit.RowHandle)) return;
                _lineGridViewKosdaq.FocusedRowHandle = hit.RowHandle;
                var viewMenu = new DevExpress.XtraGrid.Menu.ViewMenu(_lineGridViewKosdaq);
                var delItem = new DevExpress.Utils.Menu.DXMenuItem("삭제", (s2, e2) =>
                {
                    // Deletion fetches the KOSDAQ table again and deletes the first row in
                    // DefaultView order whose value matches the focused row, so of two lines with
                    // the same value only one is removed; it is then saved with the same lineTable
                    // swap used for adding.
                    int gpId = MySocket.GetUserGroupid();
                    MySocket.GetLineGroupShcode(gpId, KOSDAQ_CODE);
                    DataTable kTable = MySocket.GetLineTable();
                    var val = _lineGridViewKosdaq.GetFocusedRowCellValue("value");
                    if (val != null)
                    {
                        int delVal = Convert.ToInt32(val);
                        foreach (System.Data.DataRowView drv in kTable.DefaultView)
                        {
                            var row = drv.Row;
                            if (row.RowState != System.Data.DataRowState.Deleted &&
                                Convert.ToInt32(row["value"]) == delVal)
                            { row.Delete(); break; }
                        }
                    }
                    lineTable = kTable;
                    lineGgrid.DataSource = lineTable;
                    MySave();

                    _jisuLineTableKosdaq = kTable.Copy();
                    if (_lineGridKosdaq != null) _lineGridKosdaq.DataSource = _jisuLineTableKosdaq;

                    // KOSPI 복원
                    MySocket.GetLineGroupShcode(gpId, KOSPI_CODE);
                    lineTable = MySocket.GetLineTable();
                    lineGgrid.DataSource = lineTable;

                    DrawJisuFullChart();
                });
                viewMenu.Items.Add(delItem);
                viewMenu.Show(hit.HitPoint);
            };

            // KOSDAQ 사선 버튼 패널
            _pnlKosdaqDiag = new System.Windows.Forms.Panel
            {
                Dock = System.Windows.Forms.DockStyle.Top,
                Height = 26
            };

            _btnDiagonalKosdaq = new DevExpress.XtraEditors.CheckButton
            {
                Dock = System.Windows.Forms.DockStyle.Left,
                Width = 88,
                ToolTip = "코스닥 사선 그리기",
                TabStop = false
            };
            _btnDiagonalKosdaq.Appearance.Font = new System.Drawing.Font("굴림", 9f);
            // The KOSDAQ diagonal button reuses the stock diagonal button's image.
            _btnDiagonalKosdaq.ImageOptions.Image = btnDiagonal.ImageOptions.Image;
            _btnDiagonalKosdaq.ImageOptions.Location = DevExpress.XtraEditors.ImageLocation.TopLeft;
            _btnRemoveDiagonalKosdaq = new DevExpress.XtraEditors.SimpleButton
            {
                Text = "사선지우기",
                Dock = System.Windows.Forms.DockStyle.Fill,
                TabStop = false
            };
            _btnRemoveDiagonalKosdaq.Appearance.Font = new System.Drawing.Font("굴림", 9f);
            // Clears all KOSDAQ diagonals through MySocket after confirmation, then clears the
            // local list; a null or empty list skips the dialog.
            _btnRemoveDiagonalKosdaq.Click += (s, e) =>
            {
                if (_jisuDiagKosdaq == null || _jisuDiagKosdaq.Count == 0) return;
                if (DevExpress.XtraEditors.XtraMessageBox.Show("코스닥 사선을 전체 삭제하시겠습니까?",
                    "사선 전체 지우기", System.Windows.Forms.MessageBoxButtons.YesNo,
                    System.Windows.Forms.MessageBoxIcon.Question) != System.Windows.Forms.DialogResult.Yes) return;
                MySocket.DeleteAllDiagonals(MySocket.GetUserGroupid(), KOSDAQ_CODE);
                _jisuDiagKosdaq.Clear();
                DrawJisuFullChart();
            };
            _pnlKosdaqDiag.Controls.Add(_btnRemoveDiagonalKosdaq);
            _pnlKosdaqDiag.Controls.Add(_btnDiagonalKosdaq);

            // 조립
            _pnlKosdaqLine = new System.Windows.Forms.Panel
            {
                Dock = System.Windows.Forms.DockStyle.Bottom,
                Height = 250
            };

            // Inside the bottom panel, which is 250 px high, the header, diagonal row and input
            // row stack at the top, and the grid fills the rest.
            lblKosdaqHeader.Dock        = System.Windows.Forms.DockStyle.Top;
            _pnlKosdaqDiag.Dock         = System.Windows.Forms.DockStyle.Top;
            pnlAddKosdaqLine.Dock       = System.Windows.Forms.DockStyle.Top;
            _lineGridKosdaq.Dock        = System.Windows.Forms.DockStyle.Fill;

            // The grid is added first and the header last, so the header docks topmost, then the
            // diagonal row, then the input row.
            _pnlKosdaqLine.Controls.Add(_lineGridKosdaq);
            _pnlKosdaqLine.Controls.Add(pnlAddKosdaqLine);
            _pnlKosdaqLine.Controls.Add(_pnlKosdaqDiag);
            _pnlKosdaqLine.Controls.Add(lblKosdaqHeader);
            _pnlKosdaqLine.Controls.Clear();
            _pnlKosdaqLine.Controls.Add(_lineGridKosdaq);
            _pnlKosdaqLine.Controls.Add(pnlAddKosdaqLine);
            _pnlKosdaqLine.Controls.Add(_pnlKosdaqDiag);
            _pnlKosdaqLine.Controls.Add(lblKosdaqHeader);

            // Added after the KOSPI controls, this Bottom panel is docked before lineGgrid fills,
            // so the KOSPI grid takes only the space above it.
            splitContainerControlLineSognal.Panel1.Controls.Add(_pnlKosdaqLine);
        }
        #endregion
    }
}
