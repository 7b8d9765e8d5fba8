/*
 * Loads candle data into the chart and keeps it in step with the user's choices. Stock clicks,
 * period buttons, the minute input, the date picker and date jumps set joogiInt/joogiStr/joogiMin,
 * then either copy a cached table from the JM object or call 불러올차트선정. That method resets state and
 * sends an 8410 (day/week/month) or 8412 (minute/30s) request on a background task, retrying once
 * by timer if the request-time check fails. The two receive handlers move to the UI thread, drop
 * responses whose code or period no longer match, put rows at the front of chartDt, save caches
 * and call SoojungApply. _chartExpectJoogi is set at request time and reset to -1 once a response
 * or cache is applied, which blocks later duplicates.
 */
using DevExpress.XtraEditors;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

using DevExpress.Utils.Svg;


using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using ScottPlot.Plottables;

namespace HEALER
{
    public partial class ucChartNew : DevExpress.XtraEditors.XtraUserControl
    {
        /// <summary>
        /// 종목 리스트박스 클릭
        /// </summary>
        private void lbxJm_MouseDown(object sender, MouseEventArgs e)
        {
            // IndexFromPoint gives -1 when the click hits no item. The list is hidden only when
            // Suntack actually got a code out of the item.
            int idx = lbxJm.IndexFromPoint(e.Location); // BaseListBoxControl.IndexFromPoint
            if (idx > -1 && Suntack(idx))
            {
                if (lbxJm.Visible)
                    lbxJm.Visible = false;
            }
        }

        /// <summary>
        /// 리스트 항목에서 종목코드를 꺼내 선정
        /// </summary>
        private bool Suntack(int index)
        {
            // The code is the text before the first space, so an item "A123 name" gives "A123".
            // With no space, or a space only at index 0, the whole trimmed text is used instead: "
            // A123 name" gives "A123 name".
            string fullText = lbxJm.Items[index].ToString();
            int spaceIdx = fullText.IndexOf(' ');
            string code = spaceIdx > 0 ? fullText.Substring(0, spaceIdx) : fullText.Trim();
            if (!string.IsNullOrEmpty(code))
            {
                NewSelectCode(code);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Selecting the code that is already current is skipped, so no redundant global selection
        /// is made.
        /// </summary>
        private void NewSelectCode(string _code)
        {
            if (currentJmCode != _code)
                GlobalCurrent.종목선정(_code);
        }


        /// <summary>
        /// 날짜 선택 시 일봉 차트를 해당 일자로 이동.
        /// 종목이 다르면 종목을 선정하고, 차트 로드 후 _pendingFmDate 위치로 스크롤한다.
        /// </summary>
        private void OnFmDateSelected(string _shcode, DateTime _date)
        {
            // The call can come from a non-UI thread, so it re-posts itself with BeginInvoke. A
            // failure to post, for example after the handle is gone, is swallowed.
            if (this.InvokeRequired)
            {
                try { this.BeginInvoke(new Action(() => OnFmDateSelected(_shcode, _date))); }
                catch { }
                return;
            }
            if (string.IsNullOrEmpty(_shcode)) return;

            // The pending code and date are stored before any branch. The load that follows can
            // then scroll to the date through ScrollToPendingFmDate.
            _pendingFmCode = _shcode;
            _pendingFmDate = _date.Date;

            bool codeChanged = currentJmCode != _shcode;
            // 출력은 일자 차트(btnDay)로 강제한다.
            // checked 토글을 이벤트 차단 상태에서 직접 맞추고(btnDay_CheckedChanged 재진입 방지),
            // joogiStr/joogiInt 도 동기화한다.
            bool needDayChart = (joogiInt == 2 && btnDay.Checked);
            if (!needDayChart)
            {
                // The handler is detached while Checked is set. Otherwise btnDay_CheckedChanged
                // would run and send its own request, in addition to the one sent below.
                btnDay.CheckedChanged -= btnDay_CheckedChanged;
                btnDay.Checked = true;
                btnDay.CheckedChanged += btnDay_CheckedChanged;
                joogiStr = "일";
                joogiInt = 2;
            }

            // For a different stock only the global selection is made here. The pending date stays
            // set for ScrollToPendingFmDate after that stock's chart loads.
            if (codeChanged)
            {
                GlobalCurrent.종목선정(_shcode);
                return;
            }

            // The period has just been switched to day, so day data is requested. Because
            // _pendingFmDate is set, 불러올차트선정 asks for FM_DAILY_CNT bars instead of
            // DEFAULT_DAILY_CNT.
            if (!needDayChart)
            {
                불러올차트선정(false);
                return;
            }
            // Already on the day chart: scroll at once only if the cached day data is marked big.
            // Otherwise reload so that the larger count is fetched.
            if (curJm != null && curJm.cachedDayBig)
                ScrollToPendingFmDate();
            else
                불러올차트선정(false);
        }

        /// <summary>
        /// target 과 가장 가까운 일봉 인덱스. target 이후 날짜를 만나면 탐색을 멈춘다.
        /// </summary>
        private int FindNearestDayIndex(DateTime target)
        {
            // The scan assumes FullTime is ascending. Because a later date stops the scan, the
            // result is the exact match, else the closer neighbour, with the earlier day winning
            // ties. With days 1,3,5 and target 4: index 0 diff 3, index 1 diff 1 is best, index 2
            // diff 1 is not smaller and 5>4 stops the loop, so 1 is returned. A target before
            // every bar returns 0; one after every bar returns the last index.
            if (FullTime == null || totalCnt < 1) return -1;
            DateTime t = target.Date;
            int best = 0;
            long bestDiff = long.MaxValue;
            for (int i = 0; i < totalCnt; i++)
            {
                DateTime d = FullTime[i].Date;
                long diff = Math.Abs((d - t).Ticks);
                if (diff == 0) return i;
                if (diff < bestDiff) { bestDiff = diff; best = i; }
                if (d > t) break;
            }
            return best;
        }

        /// <summary>
        /// 인덱스 idx 가 캔버스 오른쪽 끝에 오도록 하는 스크롤 값.
        /// </summary>
        private int ComputeRightAlignedScroll(int idx, int vCnt)
        {
            // The start index puts idx in the last of vCnt visible slots, then is clamped to [0,
            // totalCnt-vCnt]. With totalCnt 300 and vCnt 100: idx 150 gives 51, idx 290 gives 191
            // clamped to 200, idx 50 gives -49 clamped to 0.
            int scroll = idx - vCnt + 1;
            if (scroll > totalCnt - vCnt) scroll = totalCnt - vCnt;
            if (scroll < 0) scroll = 0;
            return scroll;
        }

        /// <summary>
        /// 로드 완료 후 대기 중인 _pendingFmDate 를 적용한다.
        /// 스크롤 값이 이미 맞으면 ValueChanged 가 발화하지 않으므로 DrawChart 를 직접 호출.
        /// </summary>
        private void ScrollToPendingFmDate()
        {
            if (!_pendingFmDate.HasValue) return;

            // 일봉 차트이고 같은 종목의 데이터가 있을 때만 적용
            bool canApply = joogiInt == 2 && _pendingFmCode == currentJmCode && FullTime != null && totalCnt > 0;
            // The pending values are cleared before the canApply check. A jump that no longer fits
            // the shown stock or period is dropped rather than kept for a later load.
            DateTime target = _pendingFmDate.Value;
            _pendingFmDate = null;
            _pendingFmCode = null;
            if (!canApply) return;

            // LargeChange is used as the number of visible bars, the page width of the scroll bar.
            int vCnt = hScrollBar1.LargeChange;
            int idx = FindNearestDayIndex(target);
            if (idx < 0) return;

            int scroll = ComputeRightAlignedScroll(idx, vCnt);
            if (hScrollBar1.Value == scroll)
                DrawChart();     // ValueChanged 미발화 → 직접 다시 그림
            else
                hScrollBar1.Value = scroll;
        }


        private void btnDay_CheckedChanged(object sender, EventArgs e)
        {
            // One handler serves all period buttons, matched by control Name. It also fires on
            // uncheck, which the b.Checked test filters out.
            CheckButton b = sender as CheckButton;

            // In index-chart mode the handler returns before changing any joogi field. That is why
            // code elsewhere can set Checked while the mode is still on.
            if (_jisuChartMode) return;  // 지수차트에서는 분/초·일/주/월 변경 차단

            if (b != null && b.Checked)
            {
                switch (b.Name)
                {
                    case "btnDay":
                        joogiStr = "일";
                        joogiInt = 2;
                        break;
                    case "btnWeek":
                        joogiStr = "주";
                        joogiInt = 3;
                        break;
                    case "btnMonth":
                        joogiStr = "월";
                        joogiInt = 4;
                        break;
                    // 30-second bars use joogiMin 0, the value sent as the minute unit in the 8412
                    // request.
                    case "btn30s":
                        joogiMin = 0;
                        joogiStr = "초30";
                        joogiInt = 0;
                        break;
                    case "btnMin":
                        // The minute unit is clamped to at least 1 so that it is never sent as 0,
                        // which stands for 30 seconds.
                        joogiInt = 1;
                        if (iptMin.Value < 1)
                            iptMin.Value = 1;
                        joogiMin = (int)iptMin.Value;
                        joogiStr = "분" + joogiMin;
                        break;
                }

                // 주/월봉: 캐시가 있으면 즉시 로드
                if ((joogiInt == 3 || joogiInt == 4) && curJm != null)
                {
                    if (LoadFromCache(curJm))
                        return;
                }

                // 캐시 없으면 API 호출
                불러올차트선정(false);
            }
        }

        private void iptMin_KeyDown(object sender, KeyEventArgs e)
        {
            // Only the Enter key acts. In index-chart mode the minute index data is requested
            // instead, again with a unit of at least 1.
            if (e.KeyCode == Keys.Return)
            {
                if (_jisuChartMode)
                {
                    if (iptMin.Value < 1) iptMin.Value = 1;
                    RequestJisuMinute(dateEdit1.DateTime);
                    return;
                }
                // A date outside the editor's MinValue/MaxValue range leaves the chart unchanged.
                if (dateEdit1.Properties.MinValue <= dateEdit1.DateTime
                    && dateEdit1.DateTime <= dateEdit1.Properties.MaxValue)
                {
                    if (btnMin.Checked)
                    {
                        if (iptMin.Value < 1)
                            iptMin.Value = 1;
                        joogiMin = (int)iptMin.Value;
                        joogiStr = "분" + joogiMin;
                        joogiInt = 1;
                        불러올차트선정(false);
                    }
                    else
                    {
                        // If minute mode is not active, checking btnMin hands the work to its
                        // CheckedChanged handling, which in btnDay_CheckedChanged reads iptMin.
                        btnMin.Checked = true;
                    }
                }
            }
        }

        private void dateEdit1_EditValueChanged(object sender, EventArgs e)
        {
            if (_jisuChartMode) return;  // 지수차트에서는 조회일자 변경 무시
            // The date only affects 8412 requests. In day/week/month mode a date change switches
            // to minute mode through btnMin.
            if (dateEdit1.Properties.MinValue <= dateEdit1.DateTime
                && dateEdit1.DateTime <= dateEdit1.Properties.MaxValue)
            {
                if (btn30s.Checked)
                {
                    joogiMin = 0;
                    joogiStr = "초30";
                    joogiInt = 0;
                    불러올차트선정(false);
                }
                else if (btnMin.Checked)
                {
                    if (iptMin.Value < 1)
                        iptMin.Value = 1;
                    joogiMin = (int)iptMin.Value;
                    joogiStr = "분" + joogiMin;
                    joogiInt = 1;
                    불러올차트선정(false);
                }
                else
                {
                    btnMin.Checked = true;
                }

            }
        }

        /// <summary>
        /// 차트 데이터 요청 시작.
        /// - 요청 전 테이블/스크롤 상태 초기화.
        /// - 다른 코드의 응답이 도착할 수 있으므로 ClassEbest_EbestChartReceive8410/12 에서 종목코드 일치 체크를 같이 둠.
        /// 요청 전송은 Task.Run 으로 비동기, 전송 실패 시에만 재시도 Timer 동작.
        /// </summary>
        private void 불러올차트선정(bool _추가인지여부)
        {
            // Old rows and scroll state are reset or saved first, so the response handlers see an
            // empty chartDt (first batch) or the saved append position.
            PrepareChartRequest(_추가인지여부);
            // Responses whose period differs from this value are discarded by both receive
            // handlers.
            _chartExpectJoogi = joogiInt;    // 이 요청 주기(joogiInt) — 늦게 도착하는 응답 차단용
            // Every input is copied into locals because the task and the retry timer run later,
            // when the user may have changed the fields or controls.
            string reqCode = currentJmCode;
            int reqJoogi = joogiInt;
            int reqJoogiMin = joogiMin;
            string reqCtsDate = chart_cts_date;
            string reqCtsTime = chart_cts_time;
            bool reqOnlyToday = onlyToday;
            DateTime reqDate = dateEdit1.DateTime;
            // 날짜 지정 대기 중인 일봉 요청은 더 많은 봉을 요청
            bool fmBig = (reqJoogi == 2 && _pendingFmDate.HasValue);
            // A day request made while a date jump is pending asks for FM_DAILY_CNT bars.
            string reqCnt = fmBig ? FM_DAILY_CNT : DEFAULT_DAILY_CNT;

            // Only the request is sent off the UI thread. The result comes back later through the
            // receive handlers.
            Task.Run(() =>
            {
                if (TryRequestChartBg(reqCode, reqJoogi, reqJoogiMin, reqCtsDate, reqCtsTime,
                                      reqOnlyToday, reqDate, _추가인지여부, reqCnt))
                    return; // 성공

                // 재시도는 Timer 로 1회
                if (!IsHandleCreated || IsDisposed) return;
                BeginInvoke(new Action(() =>
                {
                    // A previous retry timer is stopped and disposed, so at most one retry is
                    // pending.
                    if (_chartRetryTimer != null) { _chartRetryTimer.Stop(); _chartRetryTimer.Dispose(); }
                    // The single retry waits 1100 ms. It runs on the UI thread as a WinForms timer
                    // and then sends from a new task.
                    _chartRetryTimer = new System.Windows.Forms.Timer { Interval = 1100 };
                    _chartRetryTimer.Tick += (s, e) =>
                    {
                        _chartRetryTimer.Stop();
                        _chartRetryTimer.Dispose();
                        _chartRetryTimer = null;
                        // 재시도까지 기다리는 동안 사용자가 코드/주기를 바꿨으면 전송하지 않는다
                        if (currentJmCode != reqCode || joogiInt != reqJoogi) return;
                        Task.Run(() => TryRequestChartBg(reqCode, reqJoogi, reqJoogiMin, reqCtsDate, reqCtsTime,
                                                         reqOnlyToday, reqDate, _추가인지여부, reqCnt));
                    };
                    _chartRetryTimer.Start();
                }));
            });
        }

        /// <summary>
        /// 요청 시도 (Task.Run 에서 호출).
        /// 요청 가능하면 해당 주기로 전송, 불가하면 false (호출자가 재시도).
        /// </summary>
        private bool TryRequestChartBg(string code, int joogi, int joogiMin, string ctsDate, string ctsTime,
            bool onlyTd, DateTime dt, bool 추가, string cnt)
        {
            // A period above 1 means day/week/month and uses 8410 with the period number as text.
            // Minute and 30s use 8412 with joogiMin.
            if (joogi > 1)
            {
                // If the request-time check fails, false is returned and the caller schedules the
                // retry.
                if (ClassEbest.CheckRequestTime(8410))
                {
                    ClassEbest.Get8410(code, joogi.ToString(), cnt, 추가, ctsDate);
                    return true;
                }
                return false;
            }
            if (ClassEbest.CheckRequestTime(8412))
            {
                // The three 8412 calls differ only in the third and sixth arguments: append passes
                // true as the sixth with the continuation keys, and onlyTd passes true as the
                // third. The count is always DEFAULT_DAILY_CNT.
                if (추가)
                    ClassEbest.Get8412(code, joogiMin.ToString(), false, dt, DEFAULT_DAILY_CNT, true, ctsDate, ctsTime);
                else if (onlyTd)
                    ClassEbest.Get8412(code, joogiMin.ToString(), true, dt, DEFAULT_DAILY_CNT, false, ctsDate, ctsTime);
                else
                    ClassEbest.Get8412(code, joogiMin.ToString(), false, dt, DEFAULT_DAILY_CNT, false, ctsDate, ctsTime);
                return true;
            }
            return false;
        }

        /// <summary>
        /// 전역 종목 변경 핸들러.
        /// - 지수차트 모드였으면 일반 차트 모드로 복원.
        /// - 새 종목의 차트·상승사유·설정 정보 갱신.
        /// </summary>
        private void ClassCurrent_CurrentJmcodeChanged(JM _jm)
        {
            // 지수차트 모드에서 다른 종목 선택 시 → 일반 차트 모드로 전환
            if (_jisuChartMode)
            {
                // 버튼 체크 상태를 현재 주기에 맞게 복원
                CheckButton restoreBtn = joogiInt == 0 ? btn30s
                    : joogiInt == 1 ? btnMin
                    : joogiInt == 3 ? btnWeek
                    : joogiInt == 4 ? btnMonth
                    : btnDay;
                // Setting Checked here can raise CheckedChanged. _jisuChartMode is still true at
                // this point, so btnDay_CheckedChanged returns without a request. The mode is
                // cleared only afterwards.
                if (restoreBtn != null && !restoreBtn.Checked)
                    restoreBtn.Checked = true;

                _jisuChartMode = false;
                _jisuMinuteMode = false;
                if (btnDiagonal != null) btnDiagonal.Enabled = true;
                btnWeek.Visible = true;
                btnMonth.Visible = true;
                btn30s.Visible = true;
                hasFinishedInitial = false;
                pnlTop2.Visible = chkedBtnHadan.Checked;
                panelControl4.Visible = true;
                panel매매Header.Visible = true;
                ApplySplitChartRatio();
                lblTrade.Visible = true;
                if (panel알람Section != null) panel알람Section.Visible = true;
                RemoveJisuReportBox();
                RemoveKosdaqLineUI();
                // 지수차트 닫으면 splitterPosition 원복
                if (_savedSplitterPos >= 0)
                {
                    splitContainerControlLineSognal.FixedPanel = _savedFixedPanel;
                    splitContainerControlLineSognal.SplitterPosition = _savedSplitterPos;
                    _savedSplitterPos = -1;
                }
            }

            // Everything below runs only for a new stock. Reselecting the same stock after leaving
            // index mode keeps the current chart.
            if (currentJmCode != _jm.종목코드)
            {
                // A pending retry for the previous stock is cancelled before the current code
                // changes.
                if (_chartRetryTimer != null) { _chartRetryTimer.Stop(); _chartRetryTimer.Dispose(); _chartRetryTimer = null; }
                curJm = _jm;
                currentJmCode = curJm.종목코드;
                Broker.Current?.SubscribeReal(currentJmCode);   // 마지막 봉을 움직일 실시간 체결
                _pendingChartCode = _jm.종목코드;
                yScaleDownFactor = 1;

                // customMa 초기화 (필드 또는 설정에서 로드)
                if (string.IsNullOrEmpty(_jm.customMa))
                    _jm.customMa = GlobalSetting.GetCustomMa(_jm.종목코드);
                if (spinMaQuestion2 != null)
                    spinMaQuestion2.Text = _jm.customMa ?? "";

                // 분봉 실시간 캔들 상태 초기화
                _drawnOpen = _drawnHigh = _drawnLow = _drawnClose = 0;
                // -1 marks that no live minute candle has been drawn yet.
                _drawnCount = -1;

                // 실시간 캔들 상태 초기화 (종목 변경 시)
                _realMinuteCandleStart = DateTime.MinValue;
                _realMinuteHigh = 0;
                // The low starts at double.MaxValue so that the first live price always becomes
                // the low.
                _realMinuteLow = double.MaxValue;
                _realMinuteCode = null;
                sanghanga = _jm.상한가;
                txtJmCode.Text = _jm.종목코드;

                txtJmCode.SelectAll();
                // The market cap is divided by 100000000 and truncated, so 12,345,000,000 shows as
                // 123. "#,#" formats 0 as an empty string, hence the explicit "0".
                long 시총 = (long)(curJm.시가총액 / 100000000);
                lblJmName.Text = curJm.종목명 + "   시총 " + (시총 > 0 ? 시총.ToString("#,#") : "0");
                SetTxtDiagonal();

                // 상승사유 리스트: 캐시가 있으면 사용, 없으면 백그라운드로 서버 조회 후 캐시
                string shReason = _jm.종목코드;
                // The reason list is fetched once per JM and kept on it. The continuation runs on
                // the UI context and is discarded if the stock changed before the reply.
                if (_jm.reasonList != null)
                {
                    상승사유리스트 = _jm.reasonList;
                }
                else
                {
                    System.Threading.Tasks.Task.Run(() => MySocket.GetReasonViewFromServer(shReason))
                        .ContinueWith(t =>
                        {
                            if (!t.IsFaulted && currentJmCode == shReason)
                            {
                                // A null server result becomes an empty list, so the JM is not
                                // fetched again.
                                var rlist = t.Result ?? new System.Collections.Generic.List<SReasonInfo>();
                                상승사유리스트 = rlist;
                                _jm.reasonList = rlist;
                            }
                        }, System.Threading.Tasks.TaskScheduler.FromCurrentSynchronizationContext());
                }

                MySocket.GetLineGroupShcode(MySocket.GetUserGroupid(), _jm.종목코드);

                // 캐시 있으면 즉시 표시, 없으면 API 요청
                if (!LoadFromCache(curJm))
                    불러올차트선정(false);

                토큰추가(_jm.종목코드, _jm.종목명);

                Refresh매매설정정보(_jm.종목코드);
                Refresh알람설정정보(_jm.종목코드);

                // 편집 컨트롤이 이미 열려있으면 종목만 교체 반영
                if (_tradingEdit != null && _tradingEdit.Visible)
                    _tradingEdit.ShowFor(_jm.종목코드, TradingOperation.매매설정찾기(_jm.종목코드) == null);
                // Open edit panels are pointed at the new stock. For trading, the second argument
                // is true when no trading setting exists for it.
                if (_alarmEdit != null && _alarmEdit.Visible)
                    _alarmEdit.ShowFor(_jm.종목코드);
                panelControl3.Visible = false;
            }
        }




        /// <summary>
        /// 새 데이터 요청 직전의 상태 리셋.
        /// 추가 요청이면 현재 개수·스크롤 위치만 보관한다.
        /// </summary>
        private void PrepareChartRequest(bool 추가)
        {
            // An append keeps the rows already loaded. It only records the count and scroll
            // position and sets the flag used while new rows are merged.
            if (추가)
            {
                _isAppendingData = true;
                _prevTotalCnt = totalCnt;
                _prevScrollVal = hScrollBar1.Value;
                return;
            }

            // A fresh load clears the rows, the sj state and both continuation keys, so the
            // request is sent without a continuation key. The scroll bar stays disabled until data
            // arrives.
            _isAppendingData = false;
            totalCnt = 0;
            chartDt.Rows.Clear();
            sjCheck = false;
            sjDic.Clear();
            chart_cts_date = "";
            chart_cts_time = "";
            hScrollBar1.Enabled = false;
        }

        /// <summary>
        /// 8412(분/초) / 8410(일/주/월) TR 요청을 보낸다.
        /// 전송 실패(시간 제한) 시 false 반환.
        /// </summary>
        private bool TryRequestChart(bool 추가)
        {
            // 일/주/월봉 8410
            if (joogiInt > 1)
            {
                // This variant reads the fields and controls directly, so it must run on the UI
                // thread. It builds the same requests as TryRequestChartBg.
                if (ClassEbest.CheckRequestTime(8410))
                {
                    if (추가)
                        ClassEbest.Get8410(currentJmCode, joogiInt.ToString(), DEFAULT_DAILY_CNT, true, chart_cts_date);
                    else
                        ClassEbest.Get8410(currentJmCode, joogiInt.ToString(), DEFAULT_DAILY_CNT, false, chart_cts_date);
                    return true;
                }
            }
            else
            {
                // 분/초 8412
                if (ClassEbest.CheckRequestTime(8412))
                {
                    if (추가)
                        ClassEbest.Get8412(currentJmCode, joogiMin.ToString(), false, dateEdit1.DateTime, DEFAULT_DAILY_CNT, true, chart_cts_date, chart_cts_time);
                    else if (onlyToday)
                        ClassEbest.Get8412(currentJmCode, joogiMin.ToString(), true, dateEdit1.DateTime, DEFAULT_DAILY_CNT, false, chart_cts_date, chart_cts_time);
                    else
                    {
                        ClassEbest.Get8412(currentJmCode, joogiMin.ToString(), false, dateEdit1.DateTime, DEFAULT_DAILY_CNT, false, chart_cts_date, chart_cts_time);
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// JM 캐시에서 일/주/월봉 즉시 로드.
        /// 캐시 있으면 SoojungApply 호출해 차트 그리고 true 반환.
        /// 캐시 없으면 false 반환 → 호출자가 API 요청.
        /// </summary>
        private bool LoadFromCache(JM jm)
        {
            // joogiInt 에 따라 캐시 테이블·연속조회 키 선택
            DataTable sourceTable;
            string src_date, src_time;
            // The cache is used only when it meets the rules for its period, otherwise false. Day
            // needs a non-empty table that came from the API, and a big one while a date jump is
            // pending. Week and month need a snapshot saved today and a successful 캐시주월봉백필.
            switch (joogiInt)
            {
                case 2:
                    if (jm.cachedDayChart == null || jm.cachedDayChart.Rows.Count == 0) return false;
                    if (!jm.cachedDayFromApi) return false;
                    // 날짜 지정 대기 중인데 일봉 캐시가 작으면 거부 — 호출부가 재요청
                    if (_pendingFmDate.HasValue && !jm.cachedDayBig) return false;

                    // 캐시오늘봉백필 is called before the table is copied, so the copy includes whatever
                    // it changes.
                    jm.캐시오늘봉백필();

                    sourceTable = jm.cachedDayChart;
                    src_date = jm.cachedDayCtsDate;
                    src_time = jm.cachedDayCtsTime;
                    break;

                case 3:
                    if (jm.cachedWeekChart == null || jm.cachedWeekChart.Rows.Count == 0) return false;
                    // 저장 스냅샷이 오늘 것이 아니면 캐시를 쓰지 않는다
                    if (jm.cachedWeekSavedDate != DateTime.Today) return false;
                    sourceTable = jm.cachedWeekChart;
                    if (!jm.캐시주월봉백필(3)) return false;
                    src_date = jm.cachedWeekCtsDate;
                    src_time = jm.cachedWeekCtsTime;
                    break;

                case 4:
                    if (jm.cachedMonthChart == null || jm.cachedMonthChart.Rows.Count == 0) return false;
                    // 주봉과 동일 — 오늘 스냅샷 아니면 폴백
                    if (jm.cachedMonthSavedDate != DateTime.Today) return false;
                    sourceTable = jm.cachedMonthChart;
                    if (!jm.캐시주월봉백필(4)) return false;
                    src_date = jm.cachedMonthCtsDate;
                    src_time = jm.cachedMonthCtsTime;
                    break;

                default:
                    return false;
            }

            // This is the same reset as a fresh request, but the continuation keys come from the
            // cache below.
            totalCnt = 0;
            chartDt.Rows.Clear();
            sjCheck = false;
            sjDic.Clear();
            hScrollBar1.Enabled = false;
            _isAppendingData = false;

            // Any request still in flight will now fail the _chartExpectJoogi test in the receive
            // handlers, so it cannot overwrite the cached rows. A pending retry is cancelled too.
            _chartExpectJoogi = -1;   // 캐시 적용 — 이후 늦게 도착하는 응답 차단
            if (_chartRetryTimer != null) { _chartRetryTimer.Stop(); _chartRetryTimer.Dispose(); _chartRetryTimer = null; }

            // 캐시 → chartDt (BeginLoadData로 인덱스 재빌드 지연)
            chartDt.BeginLoadData();
            try
            {
                // The JM's chartLock is held while its cached table is read.
                lock (jm.chartLock)
                {
                    foreach (DataRow src_row in sourceTable.Rows)
                    {
                        DataRow new_row = chartDt.NewRow();
                        foreach (DataColumn col in chartDt.Columns)
                        {
                            // Only columns present in both tables are copied. Others, such as the
                            // sj columns if absent, keep their defaults and are filled by
                            // SoojungApply.
                            if (sourceTable.Columns.Contains(col.ColumnName))
                                new_row[col.ColumnName] = src_row[col.ColumnName];
                        }
                        chartDt.Rows.Add(new_row);
                    }
                }
            }
            finally
            {
                chartDt.EndLoadData();
            }

            // A null key becomes "". btnDataPlus_Click then sees no continuation.
            chart_cts_date = src_date ?? "";
            chart_cts_time = src_time ?? "";
            totalCnt = chartDt.Rows.Count;
            SoojungApply();
            return true;
        }

        private void btnDataPlus_Click(object sender, EventArgs e)
        {
            // More data is fetched only when a chart is loaded and the last response gave a
            // continuation date.
            if (totalCnt > 0 && !string.IsNullOrEmpty(chart_cts_date))
            {
                불러올차트선정(true);
            }
        }



        /// <summary>
        /// 일/주/월봉 응답 수신.
        /// 호출 스레드 = TR 수신 스레드. UI 스레드로 넘긴 후 처리하고 캐시에 저장.
        /// </summary>
        private void ClassEbest_EbestChartReceive8410(ChartItems _chartItems)
        {
            // The code check runs before marshalling, so responses for another stock never reach
            // the UI queue.
            if (_chartItems.shcode != currentJmCode) return;
            if (!IsHandleCreated) return;
            if (this.InvokeRequired)
            {
                try { this.BeginInvoke(new Action(() => ClassEbest_EbestChartReceive8410(_chartItems))); }
                catch { }
                return;
            }
            // 현재 주기(joogiInt)가 기다리는 주기(_chartExpectJoogi)나 응답이 요청한 주기(_chartItems.joogi)와 다르면 차단한다.
            // joogiInt<=1 이면 Get8410 으로 요청하지 않은 응답 → 차단.
            if (joogiInt <= 1 || _chartExpectJoogi != joogiInt || _chartItems.joogi != joogiInt) return;

            // An empty chartDt means this response starts the chart. Otherwise it is an append
            // from the 더보기 request.
            bool isFirstBatch = chartDt.Rows.Count == 0;

            // chartDt에 응답 데이터 반영. BeginLoadData로 인덱스 재빌드 지연.
            chartDt.BeginLoadData();
            try
            {
                if (isFirstBatch)
                {
                    // 첫 배치: 응답에서 직접 역순 추가
                    for (int i = _chartItems.chartTable.Rows.Count - 1; i >= 0; i--)
                    {
                        DataRow src_row = _chartItems.chartTable.Rows[i];
                        DataRow new_row = chartDt.NewRow();
                        new_row["date"] = src_row["date"];
                        new_row["open"] = src_row["open"];
                        new_row["high"] = src_row["high"];
                        new_row["low"] = src_row["low"];
                        new_row["close"] = src_row["close"];
                        new_row["jdiff_vol"] = src_row["jdiff_vol"];
                        new_row["value"] = src_row["value"];
                        new_row["jongchk"] = src_row["jongchk"];
                        new_row["rate"] = src_row["rate"];
                        new_row["pricechk"] = src_row["pricechk"];
                        new_row["ratevalue"] = src_row["ratevalue"];
                        new_row["sign"] = src_row["sign"];
                        chartDt.Rows.Add(new_row);
                    }
                }
                else
                {
                    // 이후 배치: 역순 insertAt (앞쪽 누적)
                    int inserted = 0;
                    // Inserting at a rising position keeps the reversed batch together ahead of
                    // the existing rows. With rows [C,D] and a response [r0,r1], r1 goes to 0 and
                    // r0 to 1, giving [r1,r0,C,D].
                    for (int i = _chartItems.chartTable.Rows.Count - 1; i >= 0; i--)
                    {
                        DataRow src_row = _chartItems.chartTable.Rows[i];
                        DataRow new_row = chartDt.NewRow();
                        new_row["date"] = src_row["date"];
                        new_row["open"] = src_row["open"];
                        new_row["high"] = src_row["high"];
                        new_row["low"] = src_row["low"];
                        new_row["close"] = src_row["close"];
                        new_row["jdiff_vol"] = src_row["jdiff_vol"];
                        new_row["value"] = src_row["value"];
                        new_row["jongchk"] = src_row["jongchk"];
                        new_row["rate"] = src_row["rate"];
                        new_row["pricechk"] = src_row["pricechk"];
                        new_row["ratevalue"] = src_row["ratevalue"];
                        new_row["sign"] = src_row["sign"];
                        chartDt.Rows.InsertAt(new_row, inserted++);
                    }
                }
            }
            finally
            {
                chartDt.EndLoadData();
            }
            // The continuation keys are replaced by the response's keys. An empty date is later
            // read as "no more data".
            chart_cts_date = _chartItems.chart_cts_date;
            chart_cts_time = _chartItems.chart_cts_time;
            totalCnt = chartDt.Rows.Count;

            // 일/주/월봉 캐시 저장
            if (joogiInt == 2 && curJm != null)
            {
                // Copy stores an independent table, so later appends to chartDt do not change the
                // cache until it is saved again.
                curJm.cachedDayChart = chartDt.Copy();
                curJm.cachedDayCtsDate = chart_cts_date;
                curJm.cachedDayCtsTime = chart_cts_time;
                curJm.cachedDayFromApi = true;
                // 봉이 충분히 많거나 더 받을 데이터가 없으면 '큰 캐시'
                curJm.cachedDayBig = chartDt.Rows.Count >= 2000
                                     || string.IsNullOrEmpty(chart_cts_date);
            }
            else if (joogiInt == 3 && curJm != null)
            {
                curJm.cachedWeekChart = chartDt.Copy();
                curJm.cachedWeekCtsDate = chart_cts_date;
                curJm.cachedWeekCtsTime = chart_cts_time;
                // The saved date is compared with DateTime.Today by LoadFromCache. The day's
                // volume and value are stored with the snapshot.
                curJm.cachedWeekSavedDate = DateTime.Today;
                curJm.cachedWeekSavedDayVol = curJm.거래량;
                curJm.cachedWeekSavedDayValue = curJm.거래대금;
            }
            else if (joogiInt == 4 && curJm != null)
            {
                curJm.cachedMonthChart = chartDt.Copy();
                curJm.cachedMonthCtsDate = chart_cts_date;
                curJm.cachedMonthCtsTime = chart_cts_time;
                curJm.cachedMonthSavedDate = DateTime.Today;
                curJm.cachedMonthSavedDayVol = curJm.거래량;
                curJm.cachedMonthSavedDayValue = curJm.거래대금;
            }

            _chartExpectJoogi = -1;   // 응답 적용 완료 — 이후 중복 응답 차단
            SoojungApply();
        }

        /// <summary>
        /// 분/초봉 응답 수신.
        /// 상·하한가를 벗어난 봉은 로그로 남기고, 응답을 chartDt 에 반영한다.
        /// </summary>
        private void ClassEbest_EbestChartReceive8412(ChartItems _chartItems)
        {
            // Unlike the 8410 handler there is no IsHandleCreated check or try around BeginInvoke
            // here.
            if (_chartItems.shcode != currentJmCode) return;
            // UI 스레드로 넘김
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new Action(() => ClassEbest_EbestChartReceive8412(_chartItems)));
                return;
            }
            // 분/초(0/1) 차트가 아니거나 요청 주기·분 단위(joogiMin)와 다르면 차단
            if (joogiInt > 1 || _chartExpectJoogi != joogiInt || _chartItems.joogi != joogiMin) return;

            // 상·하한가를 벗어난 이상 데이터 진단 로그
            {
                // Diagnostics only. When both limits are known, a bar with open, high or close
                // above the upper limit, or a non-zero low below the lower limit, is logged. Such
                // rows are still applied below.
                double 상한 = curJm?.상한가 ?? 0;
                double 하한 = curJm?.하한가 ?? 0;
                if (상한 > 0 && 하한 > 0)
                {
                    foreach (DataRow dr in _chartItems.chartTable.Rows)
                    {
                        double h = Convert.ToDouble(dr["high"]);
                        double l = Convert.ToDouble(dr["low"]);
                        double o = Convert.ToDouble(dr["open"]);
                        double c = Convert.ToDouble(dr["close"]);
                        if (h > 상한 || (l < 하한 && l > 0) || o > 상한 || c > 상한)
                        {
                            MyLog.WriteNetLog(string.Format(
                                "[8412 이상 데이터] {0} date={1} O={2} H={3} L={4} C={5} 상한={6} 하한={7}",
                                _chartItems.shcode, dr["date"], o, h, l, c, 상한, 하한));
                        }
                    }
                }
            }

            // The merge matches the 8410 handler: reversed on the first batch, inserted at the
            // front on appends.
            bool isFirstBatch = chartDt.Rows.Count == 0;

            // chartDt에 응답 데이터 반영. BeginLoadData 로 인덱스 재빌드 지연.
            chartDt.BeginLoadData();
            try
            {
                if (isFirstBatch)
                {
                    // 첫 배치: 응답에서 직접 역순 추가
                    for (int i = _chartItems.chartTable.Rows.Count - 1; i >= 0; i--)
                    {
                        DataRow src_row = _chartItems.chartTable.Rows[i];
                        DataRow new_row = chartDt.NewRow();
                        new_row["date"] = src_row["date"];
                        new_row["open"] = src_row["open"];
                        new_row["high"] = src_row["high"];
                        new_row["low"] = src_row["low"];
                        new_row["close"] = src_row["close"];
                        new_row["jdiff_vol"] = src_row["jdiff_vol"];
                        new_row["value"] = src_row["value"];
                        new_row["jongchk"] = src_row["jongchk"];
                        new_row["rate"] = src_row["rate"];
                        new_row["pricechk"] = src_row["pricechk"];
                        new_row["ratevalue"] = src_row["ratevalue"];
                        new_row["sign"] = src_row["sign"];
                        chartDt.Rows.Add(new_row);
                    }
                }
                else
                {
                    // 이후 배치: 역순 insertAt (앞쪽 누적)
                    int inserted = 0;
                    for (int i = _chartItems.chartTable.Rows.Count - 1; i >= 0; i--)
                    {
                        DataRow src_row = _chartItems.chartTable.Rows[i];
                        DataRow new_row = chartDt.NewRow();
                        new_row["date"] = src_row["date"];
                        new_row["open"] = src_row["open"];
                        new_row["high"] = src_row["high"];
                        new_row["low"] = src_row["low"];
                        new_row["close"] = src_row["close"];
                        new_row["jdiff_vol"] = src_row["jdiff_vol"];
                        new_row["value"] = src_row["value"];
                        new_row["jongchk"] = src_row["jongchk"];
                        new_row["rate"] = src_row["rate"];
                        new_row["pricechk"] = src_row["pricechk"];
                        new_row["ratevalue"] = src_row["ratevalue"];
                        new_row["sign"] = src_row["sign"];
                        chartDt.Rows.InsertAt(new_row, inserted++);
                    }
                }
            }
            finally
            {
                chartDt.EndLoadData();
            }
            chart_cts_date = _chartItems.chart_cts_date;
            chart_cts_time = _chartItems.chart_cts_time;
            totalCnt = chartDt.Rows.Count;

            // No cache is saved for minute or 30s data. Only the awaited period is cleared.
            _chartExpectJoogi = -1;   // 응답 적용 완료 — 이후 중복 응답 차단
            SoojungApply();
        }

        /// <summary>
        /// chartDt → sjopen/sjhigh/sjlow/sjclose 채우기, FullTime/FullOpen/... 배열 재구성,
        /// 대각선 리스트 백그라운드 갱신.
        /// </summary>
        private void SoojungApply()
        {
            // _swChart is restarted here.
            _swChart.Restart();

            for (int i = 0; i < totalCnt; i++)
            {
                DataRow dr = chartDt.Rows[i];

                // Rows whose sjopen is already a non-zero double are skipped, so after an append
                // only the new rows are computed. DBNull or 0 means the row is not set yet, and
                // the raw OHLC is copied in.
                var oc = dr["sjopen"];
                if ((oc is double))
                {
                    if ((double)oc != 0) continue;  // 이미 계산됨
                }

                dr["sjopen"] = Convert.ToDouble(dr["open"]);
                dr["sjhigh"] = Convert.ToDouble(dr["high"]);
                dr["sjlow"] = Convert.ToDouble(dr["low"]);
                dr["sjclose"] = Convert.ToDouble(dr["close"]);
            }

            {
                // The Full* arrays are reallocated on every apply with at least 256 slots. Only
                // the first totalCnt entries are filled by 최대최소구하기.
                int fullCap = Math.Max(totalCnt, 256);
                FullTime = new DateTime[fullCap]; FullOpen = new double[fullCap]; FullHigh = new double[fullCap];
                FullLow = new double[fullCap]; FullClose = new double[fullCap];
                FullVol = new double[fullCap];    // 거래량 차트용
                FullValue = new double[fullCap];  // 거래대금 차트용
                _fullCapacity = fullCap;
                // -1 for both fields forces the next draw to rebuild its slice.
                _lastSliceStart = -1; _lastSliceDataVersion = -1;   // SkiaSharp 슬라이스 캐시 무효화
                최대최소구하기();

                // The group id, code and period text are copied before the task, so a later change
                // cannot alter the request.
                int _snapGroupid = MySocket.GetUserGroupid();
                string _snapCode = currentJmCode;
                string _snapJoogi = joogiStr;
                System.Threading.Tasks.Task.Run(() => MySocket.GetDiagonals(_snapGroupid, _snapCode, _snapJoogi))
                    .ContinueWith(t =>
                    {
                        // A faulted or stale result keeps the old diagonalList. InitializeControls
                        // still runs in either case.
                        if (!t.IsFaulted && currentJmCode == _snapCode)
                            diagonalList = t.Result;
                        InitializeControls();   // 대각선 리스트 갱신 (백그라운드 완료 후 1회)
                    }, System.Threading.Tasks.TaskScheduler.FromCurrentSynchronizationContext());
            }
        }


        private void 최대최소구하기()
        {
            // The range is seeded from row 0, then every row up to totalCnt updates the min/max
            // and fills the Full* arrays.
            if (chartDt == null || chartDt.Rows.Count == 0) return;
            DataRow drL = chartDt.Rows[0];
            chart_Min = Convert.ToDouble(drL["sjlow"]); chart_Max = Convert.ToDouble(drL["sjhigh"]);
            chart_MaxJdValue = Convert.ToDouble(drL["jdiff_vol"]);
            for (int i = 0; i < totalCnt; i++)
            {
                DataRow dr = chartDt.Rows[i];
                FullTime[i] = Convert.ToDateTime(dr["date"]);
                FullOpen[i] = Convert.ToDouble(dr["sjopen"]);
                FullHigh[i] = Convert.ToDouble(dr["sjhigh"]);
                FullLow[i] = Convert.ToDouble(dr["sjlow"]);
                FullClose[i] = Convert.ToDouble(dr["sjclose"]);
                FullVol[i] = Convert.ToDouble(dr["jdiff_vol"]);
                FullValue[i] = Convert.ToDouble(dr["value"]);

                if (Convert.ToDouble(dr["sjlow"]) < chart_Min) chart_Min = Convert.ToDouble(dr["sjlow"]);
                if (Convert.ToDouble(dr["sjhigh"]) > chart_Max) chart_Max = Convert.ToDouble(dr["sjhigh"]);
                if (Convert.ToDouble(dr["jdiff_vol"]) > chart_MaxJdValue) chart_MaxJdValue = Convert.ToDouble(dr["jdiff_vol"]);
            }

            // The price range is widened to a minimum ratio: max is raised to at least 1.5×min for
            // minute/30s and 5×min for day/week/month. Minute data with min 10000 and max 12000
            // (ratio 1.2) gets max 15000; day data with the same values gets 50000.
            double value = chart_Max / chart_Min;
            if (joogiInt <= 1)
            {
                if (value < 1.5) chart_Max = chart_Min * 1.5;
            }
            else
            {
                if (value < 5.0) chart_Max = chart_Min * 5.0;
            }
        }
        /// <summary>
        /// The value is split by walking sj64 in stored order and subtracting each entry that still
        /// fits. With entries 8,4,2,1 and value 5, 4 and 1 are taken. A reason is added only for
        /// taken entries in fineList that have a text in sjReasonDic. Exactly one such entry
        /// returns its text; zero or several return "변동".
        /// </summary>
        private string SjString(long _value)
        {
            string rtString = "";
            int sjCnt = 0;
            long value = _value;
            for (int i = 0; i < sj64.Length; i++)
            {
                if (value >= sj64[i])
                {
                    if (fineList.Contains(sj64[i]))
                        if (sjReasonDic.ContainsKey(sj64[i]))
                        {
                            rtString += sjReasonDic[sj64[i]];
                            sjCnt++;
                        }
                    value = value - sj64[i];
                }
            }
            return (sjCnt == 1) ? rtString : "변동";
        }

        /// <summary>
        /// The number of valid rows in chartDt and in the filled part of the Full* arrays. It is
        /// set from chartDt.Rows.Count after each apply.
        /// </summary>
        private int totalCnt { get; set; }


        /// <summary>
        /// FullTime / FullOpen / FullHigh / FullLow / FullClose / FullVol / FullValue 배열의 용량을 보장한다.
        /// 기존 내용을 보존하면서 requiredCount 개의 원소가 들어갈 자리를 확보.
        /// </summary>
        private void EnsureFullCapacity(int requiredCount)
        {
            // Growth at least doubles the capacity and never goes below 256. Needing 300 with
            // capacity 256 gives 512. Array.Resize keeps the existing entries.
            if (requiredCount <= _fullCapacity) return;

            int newCap = Math.Max(requiredCount, _fullCapacity * 2);
            if (newCap < 256) newCap = 256;

            Array.Resize(ref FullTime, newCap);
            Array.Resize(ref FullOpen, newCap);
            Array.Resize(ref FullHigh, newCap);
            Array.Resize(ref FullLow, newCap);
            Array.Resize(ref FullClose, newCap);
            Array.Resize(ref FullVol, newCap);
            Array.Resize(ref FullValue, newCap);
            _fullCapacity = newCap;
        }

        private int isDrawJisu { get; set; }

    }
}
