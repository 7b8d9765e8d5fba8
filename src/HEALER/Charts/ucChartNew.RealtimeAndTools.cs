/*
 * Handles several parts of the stock chart control: the trade-setting and alarm-setting summary
 * panels, a bar of recently used stock buttons, live price ticks merged into the loaded candles,
 * and chart tools such as capture, export and line or diagonal deletion. Live ticks arrive through
 * RealChartTimer_Tick, which reads curJm's price and volume and passes any change to
 * ApplyRealtimeTick. ApplyRealtimeTick edits the last entries of the shared Full* arrays, bounded
 * by totalCnt, and sets _realChartPending. The next timer tick consumes that flag and redraws only
 * when the last candle's OHLC or the candle count differs from what was last drawn. OnJisuUpdated
 * likewise only sets _jisuChartPending, and the timer redraws the index chart from it.
 */
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using HEALER;
using ScottPlot;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using Newtonsoft.Json;
using ScottPlot.Plottables;
using ScottPlot.WinForms;




namespace HEALER
{
    public partial class ucChartNew : DevExpress.XtraEditors.XtraUserControl
    {
        #region 매매설정 관련 메서드

        /// <summary>
        /// Asks for confirmation and then removes the trade setting. The panel is refreshed before
        /// On매매설정삭제됨 is raised, so listeners already see the panel in its add-only state.
        /// </summary>
        void Btn매매삭제_Click(object sender, EventArgs e)
        {
            if (curJm == null) return;

            if (XtraMessageBox.Show(curJm.종목코드 + " " + curJm.종목명 + "\n매매설정을 삭제하시겠습니까?",
                "매매설정 삭제", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                return;

            TradingOperation.매매설정제거(curJm.종목코드);
            Refresh매매설정정보(curJm.종목코드);

            // 매매설정 삭제 알림
            TradingOperation.On매매설정삭제됨(curJm.종목코드);
        }

        /// <summary>
        /// Builds a text summary of the stock's trade setting in lblTrade and switches which of the
        /// add, modify and delete buttons are visible. The local F formats one take-profit stage as
        /// "rate/pct%" plus a check mark, e.g. F(5, 30, true, "") gives "  5/30% ✓".
        /// </summary>
        public void Refresh매매설정정보(string code)
        {
            // 완료일 있으면 ✓ (날짜) 로 표시
            string F(double rate, double pct, bool done, string donedate)
            {
                // A non-empty donedate always shows the check mark with the date, even when done
                // is false.
                if (string.IsNullOrEmpty(donedate))
                    return done ? $"  {rate}/{pct}% ✓" : $"  {rate}/{pct}%";
                return $"  {rate}/{pct}% ✓ ({donedate})";
            }

            StringBuilder strB = new StringBuilder();
            매매설정 ST = TradingOperation.매매설정찾기(code);

            if (ST != null)
            {
                // 예약매수
                string bAlertUse = ST.예약매수스위치
                                && ST.예약매수금액 > 0
                                && ST.예약매수호가 > 0 ? "ON" : "OFF";
                // The header reads ON only when the switch is set and both amount and price are
                // positive, so a switched-on reservation with a zero amount still shows OFF.
                strB.AppendLine($"[예약매수] {bAlertUse}");
                strB.AppendLine($"  신용: {(ST.신용매수스위치 ? "ON" : "OFF")}");
                strB.AppendLine($"  금액: {ST.예약매수금액:N0}");
                strB.AppendLine($"  호가: {ST.예약매수호가:N0}");

                // 익절
                strB.AppendLine();
                string sellUse = ST.익절스위치 ? "ON" : "OFF";
                strB.AppendLine($"[익절] {sellUse}");
                // All five take-profit stages are printed every time, including zero values,
                // unlike the stop-loss rows below.
                strB.AppendLine(F(ST.익절실행수익률1, ST.익절실행비율1, ST.익절실행여부1, ST.익절완료일1));
                strB.AppendLine(F(ST.익절실행수익률2, ST.익절실행비율2, ST.익절실행여부2, ST.익절완료일2));
                strB.AppendLine(F(ST.익절실행수익률3, ST.익절실행비율3, ST.익절실행여부3, ST.익절완료일3));
                strB.AppendLine(F(ST.익절실행수익률4, ST.익절실행비율4, ST.익절실행여부4, ST.익절완료일4));
                strB.AppendLine(F(ST.익절실행수익률5, ST.익절실행비율5, ST.익절실행여부5, ST.익절완료일5));

                // 손절 — 양수/비-0 만 표시 (기본값은 숨김)
                strB.AppendLine();
                string stopUse = ST.손절스위치 ? "ON" : "OFF";
                strB.AppendLine($"[손절] {stopUse}");
                // Stop-loss rows appear only when set: 호가 must be positive, but the rate fields
                // only need to be non-zero, so negative rates are shown.
                if (ST.손절_호가 > 0)
                    strB.AppendLine($"  호가: {ST.손절_호가:N0}");
                if (ST.손절_손실률 != 0)
                    strB.AppendLine($"  손실률: {ST.손절_손실률}%");
                if (ST.손절_5일선하락율 != 0)
                    strB.AppendLine($"  5일선하락: {ST.손절_5일선하락율}%");
                if (ST.손절_일간하락율 != 0)
                    strB.AppendLine($"  일간하락: {ST.손절_일간하락율}%");
            }

            // 미설정 시 안내 메시지
            if (strB.Length == 0)
                strB.Append("설정된 매매 자료 없음");

            // When no setting exists the builder stays empty and the placeholder text is shown.
            // Resetting the caret scrolls the box back to the top.
            lblTrade.Text = strB.ToString();
            lblTrade.SelectionStart = 0;
            lblTrade.ScrollToCaret();

            // 버튼 표시 / 숨기기
            // - 미설정 상태: [추가] 만 보임
            // - 설정된 상태: [수정] [삭제] 만 보임
            bool hasData = TradingOperation.매매설정찾기(code) != null;
            // Exactly one mode is visible: add alone when nothing is set, or modify and delete
            // together when a setting exists.
            btn매매추가.Visible = !hasData;
            btn매매삭제.Visible = hasData;
            btn매매수정.Visible = hasData;
        }
        #endregion

        #region 알람설정 관련 메서드

        /// <summary>
        /// Each call adds another subscription, so a second call would make each click run its
        /// handler twice.
        /// </summary>
        void Setup알람설정버튼()
        {
            btn알람추가.Click += Btn알람추가_Click;
            btn알람삭제.Click += Btn알람삭제_Click;
            btn알람수정.Click += Btn알람수정_Click;
        }

        // ucChartNew 의 자식으로 ucAlarmEdit 를 부착
        void Setup알람EditPanel()
        {
            // The editor starts hidden and is added as a child of this control, above the chart.
            // Completed refreshes the panel for whatever stock is current at that moment.
            _alarmEdit = new ucAlarmEdit();
            _alarmEdit.Visible = false;
            _alarmEdit.Completed += (s, e) =>
            {
                if (curJm != null) Refresh알람설정정보(curJm.종목코드);
            };
            _alarmEdit.Cancelled += (s, e) =>
            {
            };
            // The delete path inside the editor uses the code the editor reports. Like
            // Btn알람삭제_Click, it saves the alarm settings right after removing.
            _alarmEdit.삭제Clicked += (code) =>
            {
                AlarmOperation.알람제거(code);
                GlobalSetting.SaveAlarmSetting();
                _alarmEdit.Visible = false;
                Refresh알람설정정보(code);
            };
            this.Controls.Add(_alarmEdit);
            _alarmEdit.BringToFront();
        }

        // 알람 영역(인포레이블) 옆에 ucAlarmEdit 를 띄움
        void PositionAndShow알람Edit()
        {
            // The info overlay is hidden first so it does not sit over the editor.
            if (curJm == null) return;

            _infoOverlay?.Hide();

            // panelControl2 (인포레이블 영역) 좌표를 ucChartNew 좌표계로 변환
            Point screenPt = panelControl2.PointToScreen(Point.Empty);
            // Both anchors go through screen coordinates because panelControl2 and chkedBtnLeft
            // may sit in different nested containers.
            Point chartPt = this.PointToClient(screenPt);

            // 사선그리기 버튼(chkedBtnLeft) 기준 높이 재사용
            var btnScreen = chkedBtnLeft.PointToScreen(new Point(0, chkedBtnLeft.Height));
            var btnChart = this.PointToClient(btnScreen);

            // ucAlarmEdit 우측 끝을 panel 좌측 끝에서 3px 왼쪽에 배치
            int x = chartPt.X - _alarmEdit.Width - 3;
            // The editor's bottom edge lands 22px above the bottom of chkedBtnLeft, e.g. a button
            // bottom at 300 and an editor height of 200 give y = 78.
            int y = btnChart.Y - _alarmEdit.Height - 22;

            // Only the top and left edges are clamped; an editor wider or taller than the space
            // can still extend past the right or bottom.
            if (y < 0) y = 0;
            if (x < 0) x = 0;
            _alarmEdit.Location = new Point(x, y);
            _alarmEdit.BringToFront();
            // ShowFor runs after positioning, with the current stock code.
            _alarmEdit.ShowFor(curJm.종목코드);
        }

        /// <summary>
        /// Add and modify open the same editor; what it shows depends on the code passed to
        /// ShowFor.
        /// </summary>
        void Btn알람추가_Click(object sender, EventArgs e) { PositionAndShow알람Edit(); }
        void Btn알람수정_Click(object sender, EventArgs e) { PositionAndShow알람Edit(); }

        void Btn알람삭제_Click(object sender, EventArgs e)
        {
            if (curJm == null) return;

            if (XtraMessageBox.Show(curJm.종목코드 + " " + curJm.종목명 + "\n알람설정을 삭제하시겠습니까?",
                "알람설정 삭제", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                return;

            // Settings are saved right after removal, and the refresh then flips the buttons back
            // to add-only.
            AlarmOperation.알람제거(curJm.종목코드);
            GlobalSetting.SaveAlarmSetting();
            Refresh알람설정정보(curJm.종목코드);
        }

        public void Refresh알람설정정보(string code)
        {
            // Does nothing, not even the button visibility, while lblAlarm is null.
            if (lblAlarm == null) return;

            StringBuilder strB = new StringBuilder();
            AlarmSetting AS = AlarmOperation.알람찾기(code);

            // 활성 슬롯이 있을 때만 표시
            bool hasData = AS != null && AS.활성슬롯있음();
            // A setting with no active slot counts as no data, so it shows the placeholder and the
            // add button.
            if (hasData)
            {
                strB.AppendLine($"[알람] {(AS.사용 ? "ON" : "OFF")}");
                // Walks all MAX slots and skips those with a price of 0 or less. Each remaining
                // slot shows its price and ▲ or ▼ from its 이상 flag.
                for (int i = 0; i < AlarmSetting.MAX; i++)
                {
                    if (AS.가격[i] <= 0) continue;
                    strB.AppendLine($"  {AS.가격[i]:N0} {(AS.이상[i] ? "▲ 이상" : "▼ 이하")}");
                }
                // The note about alarms being switched off globally is added only when this stock
                // has an alarm.
                if (!GlobalSetting.AlarmEnabled)
                {
                    strB.AppendLine();
                    strB.AppendLine("  ※ 전역 알람 OFF");
                }
            }

            if (strB.Length == 0) strB.Append("설정된 알람 없음");

            lblAlarm.Text = strB.ToString();
            lblAlarm.SelectionStart = 0;
            lblAlarm.ScrollToCaret();

            btn알람추가.Visible = !hasData;
            btn알람삭제.Visible = hasData;
            btn알람수정.Visible = hasData;
        }

        // 외부에서 알람이 변경될 때 알람 정보 갱신
        void On알람외부변경(string code)
        {
            // Can be called from any thread. It re-posts itself to the UI thread, and an exception
            // from BeginInvoke, such as one on a control without a handle, is ignored.
            if (this.IsDisposed || lblAlarm == null) return;
            if (this.InvokeRequired)
            {
                try { this.BeginInvoke(new Action(() => On알람외부변경(code))); } catch { }
                return;
            }
            if (curJm == null) return;
            // A null or empty code refreshes unconditionally; otherwise only a change for the
            // displayed stock does. The refresh always uses curJm's code.
            if (string.IsNullOrEmpty(code) || code == curJm.종목코드)
                Refresh알람설정정보(curJm.종목코드);
        }

        #endregion

        // 지수 업데이트 (JisuOperation.OnJisuUpdated 구독)
        void OnJisuUpdated(string kospiJisu, string kospiRate, string kosdaqJisu, string kosdaqRate)
        {
            // Re-posts to lblJisu's thread, so the label is always written on the UI thread.
            if (lblJisu.InvokeRequired)
            {
                lblJisu.BeginInvoke(new Action(() => OnJisuUpdated(kospiJisu, kospiRate, kosdaqJisu, kosdaqRate)));
                return;
            }

            string GetColor(string rate)
            {
                // A rate that fails to parse leaves r at 0 and shows white. Examples: 0.8 gives
                // red, -0.7 gives light blue, 0.3 gives white.
                double.TryParse(rate, out double r);
                if (r > 0.5) return "#FF4444"; // 빨강
                if (r < -0.5) return "#87CEFA"; // 하늘색 (라이트블루)
                return "#FFFFFF"; // 흰색
            }

            string kospiColor = GetColor(kospiRate);
            string kosdaqColor = GetColor(kosdaqRate);

            // Each index value and rate is wrapped in a <color=...> tag. In index chart mode this
            // only sets _jisuChartPending, and RealChartTimer_Tick does the redraw.
            lblJisu.Text = $"코스피 <color={kospiColor}>{kospiJisu} {kospiRate}%</color>  " +
                           $"코스닥 <color={kosdaqColor}>{kosdaqJisu} {kosdaqRate}%</color>";

            // 지수 차트 모드 활성 시 자동 갱신
            if (_jisuChartMode) _jisuChartPending = true;
        }

        /// <summary>
        /// Keeps a single row of stock buttons in flowLayoutPanel1, each named and tagged with its
        /// code. A new or reused button is moved to child index 0, the front of the flow.
        /// </summary>
        private void 토큰추가(string _shcode, string _jmName)
        {
            // Searches all nested children by Name, so the stock code is the key that prevents
            // duplicate buttons.
            Control[] found = flowLayoutPanel1.Controls.Find(_shcode, true);

            if (found == null || found.Length == 0)
            {
                SimpleButton btn = new SimpleButton();
                btn.AutoSize = true;
                btn.Margin = new Padding(1, 1, 1, 1);
                btn.Text = _jmName;
                btn.Name = _shcode;
                btn.Tag = _shcode;
                btn.MouseDown += Btn_MouseDown;

                btn.Parent = flowLayoutPanel1;
                flowLayoutPanel1.Controls.SetChildIndex(btn, 0);

                // After inserting, only the final child is checked. If it has wrapped below Y = 15
                // it is removed, so each add drops at most one button.
                SimpleButton lastBtn = flowLayoutPanel1.Controls[flowLayoutPanel1.Controls.Count - 1] as SimpleButton;
                if (lastBtn != null && lastBtn.Location.Y > 15)
                    토큰제거(lastBtn);
            }
            else
            {
                SimpleButton btn = found[0] as SimpleButton;
                if (btn != null)
                    flowLayoutPanel1.Controls.SetChildIndex(btn, 0);
            }
        }

        /// <summary>
        /// A left click selects the stock only if its code is in jmDic; any other mouse button
        /// removes the button.
        /// </summary>
        private void Btn_MouseDown(object sender, MouseEventArgs e)
        {
            SimpleButton _btn = sender as SimpleButton;

            if (_btn != null)
            {
                if (e.Button == MouseButtons.Left)
                {
                    string _code = _btn.Tag.ToString();
                    JM _jm;

                    if (GlobalValue.jmDic.TryGetValue(_code, out _jm))
                        GlobalCurrent.종목선정(_code);
                }
                else
                {
                    토큰제거(_btn);
                }
            }
        }

        /// <summary>
        /// The handler is detached before the button is removed and disposed.
        /// </summary>
        private void 토큰제거(SimpleButton _btn)
        {
            _btn.MouseDown -= Btn_MouseDown;
            flowLayoutPanel1.Controls.Remove(_btn);
            _btn.Dispose();
        }

        /// <summary>
        /// Merges one live price into the last candle according to joogiInt (1 minute, 2 day, 3
        /// week, 4 month). It leaves the data untouched and sets no pending flag when there is no
        /// data, the price is not positive, or the last candle is outside the current period.
        /// </summary>
        private void ApplyRealtimeTick(double _price, double _high, double _low,double _volume)
        {
            if (FullTime == null || totalCnt < 1) return;
            if (_price <= 0) return;

            int last = totalCnt - 1;
            if (last < 0 || last >= totalCnt) return;

            // 상한가/하한가를 벗어난 가격이면 로그
            double 상한 = curJm?.상한가 ?? 0;
            double 하한 = curJm?.하한가 ?? 0;
            // An out-of-limit price is only logged and is still applied. A limit of 0 turns off
            // its side of the check.
            if ((상한 > 0 && _price > 상한) || (하한 > 0 && _price < 하한))
            {
                MyLog.WriteNetLog($"[차트 이상 price] {currentJmCode} price={_price} high={_high} low={_low} 상한={상한} 하한={하한} joogiInt={joogiInt} last={last} FullTime[last]={FullTime[last]:HH:mm} FullHigh[last]={FullHigh[last]} _realMinuteHigh={_realMinuteHigh}");
            }

            // Any other joogiInt exits before _dataVersion is incremented.
            switch (joogiInt)
            {
                case 1: // 분
                    // The minute branch treats FullTime[last] as the candle's closing time: while
                    // now has not passed it, the tick updates that candle.
                    if (FullTime[last].Date != DateTime.Today) return;

                    // A joogiMin of 0 or less falls back to 1-minute steps.
                    int minGap = (joogiMin > 0 ? joogiMin : 1);

                    if (DateTime.Now <= FullTime[last])
                    {
                        // The running high and low cache is reseeded from the arrays whenever the
                        // stock or the candle changes, so extremes from another stock or candle
                        // are not carried over.
                        if (_realMinuteCode != currentJmCode || _realMinuteCandleStart != FullTime[last])
                        {
                            _realMinuteCode = currentJmCode;
                            _realMinuteCandleStart = FullTime[last];
                            _realMinuteHigh = FullHigh[last];
                            _realMinuteLow = FullLow[last];
                        }

                        // preHigh is kept only for the log line below.
                        double preHigh = _realMinuteHigh;
                        if (_price > _realMinuteHigh) _realMinuteHigh = _price;
                        if (_price < _realMinuteLow) _realMinuteLow = _price;

                        // MinHigh가 상한가보다 높아진 순간 스냅샷
                        if (상한 > 0 && _realMinuteHigh > 상한)
                            MyLog.WriteNetLog($"[MinHigh 이상] {currentJmCode} beforeHigh={preHigh} afterHigh={_realMinuteHigh} _price={_price} 상한={상한} FullTime[last]={FullTime[last]:HH:mm}");

                        // Only high, low and close change here; open and volume keep their loaded
                        // values.
                        FullHigh[last] = _realMinuteHigh;
                        FullLow[last] = _realMinuteLow;
                        FullClose[last] = _price;
                    }
                    else
                    {
                        // Steps from the last candle's time until it is no longer earlier than
                        // now. Example: last 10:03, step 3, now 10:07:20: 10:06 is earlier, so the
                        // new candle is stamped 10:09.
                        DateTime nextCandleTime = FullTime[last].AddMinutes(minGap);
                        DateTime nowTick = DateTime.Now;
                        while (nextCandleTime < nowTick) nextCandleTime = nextCandleTime.AddMinutes(minGap);
                        // Leaves the data unchanged when a candle with that time is already last.
                        if (FullTime[totalCnt - 1] == nextCandleTime) return;

                        // Capacity must grow before writing at index totalCnt, one past the
                        // current data.
                        EnsureFullCapacity(totalCnt + 1);

                        FullTime[totalCnt] = nextCandleTime;
                        FullOpen[totalCnt] = _price;
                        FullHigh[totalCnt] = _price;
                        FullLow[totalCnt] = _price;
                        FullClose[totalCnt] = _price;
                        // A new minute candle starts with zero volume and value; the tick's volume
                        // is not used in this branch.
                        FullVol[totalCnt] = 0;
                        FullValue[totalCnt] = 0;

                        totalCnt++;

                        // 틱 기준 초기화
                        _realMinuteCode = currentJmCode;
                        _realMinuteCandleStart = nextCandleTime;
                        _realMinuteHigh = _price;
                        _realMinuteLow = _price;

                        // 최신봉을 보고 있으면 스크롤 끝 이동
                        bool followRightEdge = (hScrollBar1.Value + hScrollBar1.LargeChange >= hScrollBar1.Maximum);

                        // followRightEdge is measured before Maximum changes. The handler is
                        // detached so that moving Maximum and Value does not run
                        // hScrollBar1_ValueChanged. Example: LargeChange 100 and new totalCnt 501
                        // give Maximum 500 and Value 401.
                        hScrollBar1.ValueChanged -= hScrollBar1_ValueChanged;
                        hScrollBar1.Maximum = totalCnt - 1;

                        if (followRightEdge)
                        {
                            int nextValue = totalCnt - hScrollBar1.LargeChange;
                            if (nextValue < 0) nextValue = 0;
                            hScrollBar1.Value = nextValue;
                        }

                        hScrollBar1.ValueChanged += hScrollBar1_ValueChanged;
                    }

                    break;

                case 2: // 일
                    // The day branch overwrites high, low and volume with the supplied values when
                    // they are positive, rather than taking the max or min.
                    if (FullTime[last].Date != DateTime.Today) return;

                    if (_high > 0) FullHigh[last] = _high;
                    if (_low > 0) FullLow[last] = _low;
                    FullClose[last] = _price;
                    if (_volume > 0) FullVol[last] = _volume;

                    break;

                case 3: // 주
                    {
                        // Finds this week's Monday: Sunday (0) goes back 6 days and Wednesday (3)
                        // goes back 2. The last candle must be dated on or after that Monday.
                        DateTime today = DateTime.Today;
                        int dow = (int)today.DayOfWeek;
                        DateTime mon = today.AddDays(dow == 0 ? -6 : -(dow - 1));

                        if (FullTime[last].Date < mon) return;

                        // The week and month branches only ever widen the range, never narrow it.
                        if (_high > 0 && _high > FullHigh[last]) FullHigh[last] = _high;
                        if (_low > 0 && _low < FullLow[last]) FullLow[last] = _low;
                        FullClose[last] = _price;
                    }
                    break;

                case 4: // 월
                    // The month branch accepts the last candle only when it has the same year and
                    // month as today.
                    if (FullTime[last].Year != DateTime.Today.Year ||
                        FullTime[last].Month != DateTime.Today.Month) return;

                    if (_high > 0 && _high > FullHigh[last]) FullHigh[last] = _high;
                    if (_low > 0 && _low < FullLow[last]) FullLow[last] = _low;
                    FullClose[last] = _price;
                    break;

                default:
                    return;
            }

            // The version bump and the pending flag are what the timer uses to redraw.
            _dataVersion++;
            _realChartPending = true;
        }

        /// <summary>
        /// Runs repeatedly on the timer and drives live redraws. It hides a stale info overlay,
        /// serves a pending index chart, pulls curJm's latest price into ApplyRealtimeTick, and
        /// redraws only when the last candle really changed.
        /// </summary>
        private void RealChartTimer_Tick(object sender, EventArgs e)
        {
            // 차트 밖으로 마우스가 나간 경우 인포레이블 숨김
            if (_infoOverlay != null && _infoOverlay.Visible && !IsMouseOverAnyChart())
                _infoOverlay.Hide();

            // 지수(코스피/코스닥 ETF) 차트 모드 — OnJisuUpdated 가 SetPending
            if (_jisuChartMode && _jisuChartPending)
            {
                // The flag is cleared even in minute mode, where no redraw happens. The return
                // skips the stock path for this tick.
                _jisuChartPending = false;
                if (!_jisuMinuteMode) DrawJisuFullChart();   // 분봉 보기 중엔 실시간 갱신 중단
                return;
            }

            // Nothing is pulled or drawn until the initial load has finished.
            if (!hasFinishedInitial) return;

            if (!_jisuChartMode && curJm != null)
            {
                double currentPrice = curJm.현재가;
                double currentVol = curJm.거래량;

                // A tick is applied only when price or volume changed since the last pull; a
                // change in high or low alone is not picked up here.
                if (currentVol != _lastPullVol || currentPrice != _lastPullPrice)
                {
                    _lastPullVol = currentVol;
                    _lastPullPrice = currentPrice;

                    ApplyRealtimeTick(currentPrice, curJm.고가, curJm.저가, currentVol);
                }
            }

            if (!_realChartPending) return;

            // 스냅샷: OHLC 4개 필드 모두 비교 — 고가/저가/종가 변경도 잡음
            if (totalCnt > 0 && FullOpen != null)
            {
                int last = totalCnt - 1;
                if (last >= 0 && last < totalCnt)
                {
                    double fo = FullOpen[last];
                    double fh = FullHigh[last];
                    double fl = FullLow[last];
                    double fc = FullClose[last];

                    // When the count and all four OHLC values match the last drawing, this returns
                    // while _realChartPending is still set, so the check repeats on later ticks.
                    if (totalCnt == _drawnCount &&
                        fo == _drawnOpen && fh == _drawnHigh &&
                        fl == _drawnLow && fc == _drawnClose)
                        return;

                    _drawnCount = totalCnt;
                    _drawnOpen = fo;
                    _drawnHigh = fh;
                    _drawnLow = fl;
                    _drawnClose = fc;
                }
            }

            _realChartPending = false;
            DrawChart();

        }
        /// <summary>
        /// Focuses txtJmCode whatever value is passed.
        /// </summary>
        private void _fmain_thisReady1(bool _isready)
        {
            txtJmCode.Focus();
        }
         
        /// <summary>
        /// In index mode, a double click on the daily chart enters minute view unless a diagonal is
        /// being drawn. For stocks it acts only on the daily chart (joogiInt 2).
        /// </summary>
        private void FormsPlotPrice_DoubleClick(object sender, EventArgs e)
        {
            // 지수 차트 모드 — 일봉에서 더블클릭 시 분봉 진입
            if (_jisuChartMode)
            {
                if (!_jisuMinuteMode && !사선그리는중)
                    TryEnterJisuMinute(formsPlotPrice, e as MouseEventArgs);
                return;
            }

            if (joogiInt == 2 && !사선그리는중)
            {
                MouseEventArgs m = e as MouseEventArgs;
                if (m == null) return;

                var point = formsPlotPrice.Plot.GetCoordinates(new Pixel(m.X, m.Y));

                // The pixel's X coordinate is rounded to a candle index, e.g. 41.6 becomes 42.
                // Indexes outside viewTime are ignored.
                int index = (int)Math.Round(point.X);
                if (index < 0 || index >= viewTime.Length) return;

                DateTime clickDate = viewTime[index];
                DateTime min = DateTime.Today.AddYears(-1);  // 1년 이전 날짜 진입 차단

                // Dates a year or more in the past are rejected. The date must also lie within
                // dateEdit1's limits before it is set and btnMin is checked.
                if (clickDate.Date <= min) return;

                if (dateEdit1.Properties.MinValue <= clickDate && clickDate <= dateEdit1.Properties.MaxValue)
                {
                    dateEdit1.DateTime = clickDate;
                    btnMin.Checked = true;
                }
            }
          
        }

        /// <summary>
        /// Returns the sayoo of the first entry whose date matches the parsed date. It returns null
        /// if the text does not parse, the list is null, or nothing matches.
        /// </summary>
        private string 상승사유해당일자찾기(string _date)
        {
            DateTime selectedDate;

            if (DateTime.TryParse(_date, out selectedDate))
            {
                if (상승사유리스트 != null)
                {
                    foreach (SReasonInfo item in 상승사유리스트)
                    {
                        if (item.mydate.Date == selectedDate.Date)
                        {
                            return item.sayoo;
                        }
                    }
                }
            }
            return null;

        }

        private void iptMin_Click(object sender, EventArgs e)
        {
            SpinEdit _mEdit = sender as SpinEdit;

            if (_mEdit != null)
            {
                // SelectAll runs after moving the caret, so the whole spin value ends up selected.
                _mEdit.SelectionStart = _mEdit.Text.Length;
                _mEdit.SelectAll();
            }
        }

        private void txtJmCode_Click(object sender, EventArgs e)
        {
            txtJmCode.SelectAll();
        }

        private void gridView2_ShownEditor(object sender, EventArgs e)
        {
            // Selects all text whenever the grid's active editor is a TextEdit.
            TextEdit _tEdit = (sender as DevExpress.XtraGrid.Views.Grid.GridView).ActiveEditor as TextEdit;

            if (_tEdit != null)
            {
                _tEdit.SelectAll();
            }
        }

        private void chkTopFrm_CheckedChanged(object sender, EventArgs e)
        {
            fmain.TopMost = chkTopFrm.Checked;
        }

        /// <summary>
        /// A right click copies splitChart to the clipboard and shows notification index 1. Any
        /// other button saves splitChart to a file, only when candles exist, with a default name
        /// made from the stock name and the last visible date.
        /// </summary>
        private void btnScreenShot_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                using (Bitmap bitmap = new Bitmap(splitChart.Width, splitChart.Height))
                {
                    splitChart.DrawToBitmap(bitmap, new System.Drawing.Rectangle(0, 0, splitChart.Width, splitChart.Height));
                    Clipboard.SetImage(bitmap);
                }

                toastNotificationsManager1.ShowNotification(toastNotificationsManager1.Notifications[1]);
            }
            else
            {
                if (totalCnt > 0)
                {
                    SaveFileDialog saveFileDialog1 = new SaveFileDialog();

                    saveFileDialog1.FileName = curJm.종목명 + "_" + viewTime[viewTime.Length - 1].ToString("yyyyMMdd");
                    saveFileDialog1.DefaultExt = ".png";
                    saveFileDialog1.Filter = "JPeg Image|*.jpg|Bitmap Image|*.bmp|Gif Image|*.gif|Png Image|*.png";
                    saveFileDialog1.Title = "Save an Image File";

                    if (saveFileDialog1.ShowDialog() == DialogResult.OK)
                    {
                        string fName = saveFileDialog1.FileName;

                        using (Bitmap bitmap = new Bitmap(splitChart.Width, splitChart.Height))
                        {
                            splitChart.DrawToBitmap(bitmap, new System.Drawing.Rectangle(0, 0, splitChart.Width, splitChart.Height));
                            // The format comes from the chosen extension. .bmp, .gif and .png map
                            // directly; anything else, including .jpg, is written as JPEG.
                            bitmap.Save(fName, Path.GetExtension(fName).ToLowerInvariant() switch { ".bmp" => System.Drawing.Imaging.ImageFormat.Bmp, ".gif" => System.Drawing.Imaging.ImageFormat.Gif, ".png" => System.Drawing.Imaging.ImageFormat.Png, _ => System.Drawing.Imaging.ImageFormat.Jpeg });
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 차트 캡처 - 가격차트/거래대금차트를 각각 ScottPlot 으로 scale배 해상도로 캡처한 뒤
        /// 두 장을 위아래로 이어붙여 PNG 로 저장한다.
        /// </summary>
        public void SaveChartImage(string pngPath, int scale = 2)
        {
            // A scale below 1 is raised to 1.
            if (scale < 1) scale = 1;

            // 캡처 대상 = 차트 2개, 표시 영역만 캡처 (min 가드는 보이지 않는 컨트롤 width=1 방어용)
            int w1 = Math.Max(200, formsPlotPrice.Width)  * scale, h1 = Math.Max(120, formsPlotPrice.Height)  * scale;
            // Sizes are floored before scaling, e.g. an 800x400 price chart at scale 2 renders
            // 1600x800, and a 1px-wide hidden control still yields 400 wide.
            int w2 = Math.Max(200, formsPlotVolume.Width) * scale, h2 = Math.Max(60,  formsPlotVolume.Height) * scale;

            // The on-screen ScaleFactor is saved and restored in finally, so the displayed plots
            // keep their scale even if rendering throws.
            double p1 = formsPlotPrice.Plot.ScaleFactor;
            double p2 = formsPlotVolume.Plot.ScaleFactor;
            byte[] img1, img2;
            try
            {
                formsPlotPrice.Plot.ScaleFactor = scale;   // scale 포인트 png (가로×scale, 세로×scale)
                formsPlotVolume.Plot.ScaleFactor = scale;
                using (var i1 = formsPlotPrice.Plot.GetImage(w1, h1))
                    img1 = i1.GetImageBytes(ScottPlot.ImageFormat.Png, 100);
                using (var i2 = formsPlotVolume.Plot.GetImage(w2, h2))
                    img2 = i2.GetImageBytes(ScottPlot.ImageFormat.Png, 100);
            }
            finally
            {
                formsPlotPrice.Plot.ScaleFactor = p1;      // 화면 표시 원복
                formsPlotVolume.Plot.ScaleFactor = p2;
            }

            // The two PNGs are stacked: the width is the larger of the two and the height is their
            // sum. The chart background colour fills any width difference.
            using (MemoryStream ms1 = new MemoryStream(img1))
            using (MemoryStream ms2 = new MemoryStream(img2))
            using (System.Drawing.Image im1 = System.Drawing.Image.FromStream(ms1))
            using (System.Drawing.Image im2 = System.Drawing.Image.FromStream(ms2))
            using (Bitmap combo = new Bitmap(Math.Max(im1.Width, im2.Width), im1.Height + im2.Height))
            using (Graphics g = Graphics.FromImage(combo))
            {
                g.Clear(GlobalSetting.ColorChartDataBg);   // 차트 배경색으로 깔고 그림 (폭 다를 때 빈 부분)
                g.DrawImageUnscaled(im1, 0, 0);
                g.DrawImageUnscaled(im2, 0, im1.Height);
                combo.Save(pngPath, System.Drawing.Imaging.ImageFormat.Png);
            }
        }

        private void chkHtsTo_CheckedChanged(object sender, EventArgs e)
        {
            // Stores the checkbox state in the global setting.
            GlobalSetting.Set_isToHts(chkHtsTo.Checked);
        }

        /// <summary>
        /// After confirmation, deletes every line for this stock on the server for the user's
        /// group. It then clears the local table and calls AcceptChanges so no deleted rows stay
        /// pending, and redraws whichever chart is active.
        /// </summary>
        private void btnRemoveLine_Click(object sender, EventArgs e)
        {
            if (lineTable == null || lineTable.Rows.Count == 0) return;

            if (XtraMessageBox.Show("현재 종목의 라인을 전체 삭제하시겠습니까?", "라인 전체 지우기", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                return;

            MySocket.DeleteAllLines(MySocket.GetUserGroupid(), currentJmCode);

            lineTable.Clear();
            lineTable.AcceptChanges();

            if (_jisuChartMode) { DrawJisuFullChart(); return; }
            if (hasFinishedInitial && totalCnt > 0)
                DrawChart();
        }

        private void btnRemoveDiagonal_Click(object sender, EventArgs e)
        {
            // Works like btnRemoveLine_Click but for diagonals: the server is called first, then
            // diagonalList is cleared and the active chart redrawn.
            if (diagonalList == null || diagonalList.Count == 0) return;

            if (XtraMessageBox.Show("현재 종목의 사선을 전체 삭제하시겠습니까?",
                                    "사선 전체 지우기",
                                    MessageBoxButtons.YesNo,
                                    MessageBoxIcon.Question) != DialogResult.Yes)
                return;

            int groupId = MySocket.GetUserGroupid();
            string shcode = currentJmCode;

            MySocket.DeleteAllDiagonals(groupId, shcode);

            diagonalList.Clear();

            if (_jisuChartMode) { DrawJisuFullChart(); return; }
            if (hasFinishedInitial && totalCnt > 0)
                DrawChart();
        }
        private void chkHtsFrom_CheckedChanged(object sender, EventArgs e)
        {
            // Stores the checkbox state in the global setting.
            GlobalSetting.Set_isFromHts(chkHtsFrom.Checked);
        }

        private void txtAddLine_KeyDown(object sender, KeyEventArgs e)
        {
            // On Enter, adds a horizontal line at a positive integer price. SuppressKeyPress stops
            // the key from reaching the text box.
            if (e.KeyCode == Keys.Return)
            {
                e.SuppressKeyPress = true;

                string input = txtAddLine.Text.Trim();
                if (string.IsNullOrEmpty(input)) return;

                // Text that does not parse, or a value of 0 or less, returns early and leaves the
                // text in place.
                if (!int.TryParse(input, out int value)) return;
                if (value <= 0) return;

                // 중복 체크
                bool exists = false;

                // Duplicate check: skips deleted rows and matches on value. Only when onlyJoogi is
                // set does joogi also have to match, so the same price on another period then
                // counts as new.
                foreach (DataRowView rv in lineTable.DefaultView)
                {
                    DataRow row = rv.Row;

                    if (row.RowState == DataRowState.Deleted)
                        continue;

                    if (Convert.ToInt32(row["value"]) != value)
                        continue;

                    // shcode는 같은 테이블 안에서 이미 현재 종목만 로드하므로 따로 체크하지 않음
                    if(onlyJoogi)
                    {
                        if (row["joogi"].ToString() != joogiStr)
                            continue;
                    }

                    exists = true;
                    break;
                }

                if (!exists)
                {
                    DataRow newRow = lineTable.NewRow();

                    newRow["groupid"] = MySocket.GetUserGroupid();
                    newRow["shcode"] = currentJmCode;
                    newRow["value"] = value;
                    newRow["joogi"] = joogiStr;

                    // A new row is saved with MySave and drawn at once. The box is cleared whether
                    // or not a row was added.
                    lineTable.Rows.Add(newRow);

                    MySave();
                    DrawChart();
                }

                txtAddLine.Text = "";
            }
        }

        private void txtAddLine_Click(object sender, EventArgs e)
        {
            txtAddLine.SelectAll();
        }

        private void btnDwnLoadChartData_Click(object sender, EventArgs e)
        {
            if (FullTime == null || totalCnt <= 0) return;

            // A new menu is built on each click and shown just below the button. It offers export
            // of the visible candles or of all candles from 0 to totalCnt.
            new ContextMenuStrip
            {
                Items =
                {
                    { "보이는 캔들 내보내기", null, (s, ev) => ExportChartDataVisible() },
                    { "전체 캔들 내보내기",   null, (s, ev) => ExportChartDataRange(0, totalCnt, "전체") },
                },
            }.Show(btnDwnLoadChartData, new Point(0, btnDwnLoadChartData.Height));
        }
    }
}
