/*
 * Shows, for the stock selected elsewhere in the program, its theme groups, the stocks of the
 * focused theme with live change rates, a rise/fall reason grid, a notes grid, a scenario memo and
 * an automatically fetched reason text for today. Everything is driven by
 * GlobalCurrent.CurrentJmcodeChanged: the handler fills the scenario and starts the today-reason
 * fetch. A worker task then reads notes, reasons and theme ids, using the JM object's cached lists
 * or the server, and the results are applied on the UI thread. Trade events only set a dirty flag,
 * and a 300 ms timer copies rates from GlobalValue.jmDic into the theme-stock rows. "000000" means
 * no stock is selected.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using System.Data.Common;

namespace HEALER
{
    public partial class ucJmInfor : DevExpress.XtraEditors.XtraUserControl
    {
        /// <summary>
        /// Sentinel value for "no stock selected". The add, delete, save and refresh handlers all
        /// return early while it holds, and CurrentJmcodeChanged uses it to tell a real code from a
        /// cleared one.
        /// </summary>
        string currentCode = "000000";

        /// <summary>
        /// These four BindingLists are bound once in the constructor. The loaders refill them in
        /// place and never reassign them, so each grid's DataSource stays attached to the same
        /// list.
        /// </summary>
        System.ComponentModel.BindingList<SJminforInfo> jminforList = new System.ComponentModel.BindingList<SJminforInfo>();
        System.ComponentModel.BindingList<SReasonInfo> reasonViewList = new System.ComponentModel.BindingList<SReasonInfo>();
        System.ComponentModel.BindingList<SThemaInfo> viewTmList = new System.ComponentModel.BindingList<SThemaInfo>();
        System.ComponentModel.BindingList<SThemaJmInfo> viewJmList = new System.ComponentModel.BindingList<SThemaJmInfo>();
        /// <summary>
        /// Id of the theme whose members fill viewJmList, or -1 when the current stock has no
        /// theme. It is remembered across stock changes so a pinned theme can be refocused.
        /// </summary>
        int currentThemaid = -1;
        /// <summary>
        /// Set only by a click in the theme-stock grid. It is copied and cleared at the start of
        /// the next real stock change, so the pin affects exactly one change.
        /// </summary>
        bool 테마고정여부 = false;  // true면 테마 포커스 자동변경 안 함
        System.Windows.Forms.Timer _themaRateTimer;
        /// <summary>
        /// Set by OnRealChegyul and by the Get8407 callback, and cleared by ThemaRateTimer_Tick.
        /// Any number of trades between two ticks therefore cause a single rate refresh.
        /// </summary>
        bool _themaRateDirty;  // 등락률 갱신 필요 플래그, 타이머에서 일괄 처리
        /// <summary>
        /// Each ShowTodayReason call increments this counter, and async results carry the value
        /// they started with. Example: choose stock A (gen 1), then stock B (gen 2); A's late reply
        /// still carries 1 and is discarded.
        /// </summary>
        int _todayReasonGen;   // AI 응답 stale 방지
        /// <summary>
        /// Raised around the programmatic FocusedRowHandle assignment during a stock change.
        /// Without it, gridViewThema_FocusedRowChanged would load the theme members a second time,
        /// without the explicit focus logic.
        /// </summary>
        bool _suppressThemaFocusEvent;  // 종목전환 시 테마 선택 이벤트 억제

        public ucJmInfor()
        {
            InitializeComponent();

            // Bindings must come after InitializeComponent, because the grid controls do not exist
            // before it runs.
            gridJminfor.DataSource = jminforList;
            gridSayoo.DataSource = reasonViewList;
            gridControl1.DataSource = viewTmList;
            gridControl2.DataSource = viewJmList;

            // Plus 아이콘 생성
            SetPlusIcon(grpSayoo);

            // 현재종목 변경 이벤트 등록
            GlobalCurrent.CurrentJmcodeChanged += ClassCurrent_CurrentJmcodeChanged;

            // 실시간 체결 수신 시 갱신 플래그만 세우고, 타이머에서 테마종목 등락률 일괄 반영
            ClassEbest.EbestRealChegyul += OnRealChegyul;
            // The 300 ms tick is the upper bound on how often the theme-stock grid repaints
            // because of real-time data.
            _themaRateTimer = new System.Windows.Forms.Timer { Interval = 300 };
            _themaRateTimer.Tick += ThemaRateTimer_Tick;
            _themaRateTimer.Start();

            // 테마종목 등락률 상승 빨간색, 하락 하늘색으로
            gridViewThemaJm.RowCellStyle += GridViewThemaJm_RowCellStyle;

            btnThemaChart.Click += btnThemaChart_Click;

            // 헤더 버튼 이벤트
            btnHdrRefresh.Click += btnRefleshTodayReason_Click;
            // Delete removes the focused notes row through the view, which raises
            // gridView1_RowDeleted. That handler updates the JM cache and the server, so this
            // lambda needs no extra work.
            btnHdrAdd.Click += (s, e) => { if (currentCode != "000000") ShowJminforAddForm(); };
            btnHdrDel.Click += (s, e) => { if (currentCode != "000000" && gridView1.FocusedRowHandle > -1) gridView1.DeleteRow(gridView1.FocusedRowHandle); };
            // All three buttons sit on sidePanel4 together with tabPane1, which fills the panel,
            // so they are raised to draw over the tab header. Refresh and delete share the point
            // (520,6); UpdateHeaderButtons keeps only one of them visible.
            btnHdrRefresh.BringToFront();
            btnHdrAdd.BringToFront();
            btnHdrDel.BringToFront();
            // The buttons have empty text in the designer, so these built-in DevExpress SVG icons
            // at 16x16 are their only visible content.
            DevExpress.Utils.Design.IDXImagesProviderEx imgP = DevExpress.Utils.DxImageAssemblyUtil.ImageProvider;
            btnHdrRefresh.ImageOptions.SvgImage = imgP.GetSvgImageByPath("devav/actions/refresh.svg");
            btnHdrAdd.ImageOptions.SvgImage = imgP.GetSvgImageByPath("devav/actions/add.svg");
            btnHdrDel.ImageOptions.SvgImage = imgP.GetSvgImageByPath("devav/actions/delete.svg");
            foreach (DevExpress.XtraEditors.SimpleButton svgBtn in new DevExpress.XtraEditors.SimpleButton[] { btnHdrRefresh, btnHdrAdd, btnHdrDel })
                svgBtn.ImageOptions.SvgImageSize = new System.Drawing.Size(16, 16);
            btnHdrRefresh.ToolTip = "갱신";
            btnHdrAdd.ToolTip = "추가";
            btnHdrDel.ToolTip = "삭제";
            tabPane1.SelectedPageChanged += tabPane1_SelectedPageChanged;
            // Applies the visibility for the initial page, tabNavigationPage1: refresh is shown
            // and add/delete are hidden until the notes tab is chosen.
            UpdateHeaderButtons();

            // 오늘등락사유: 시나리오(mEditScenario) 기본 폰트보다 약간 크게
            memoEditTodayReason.Properties.Appearance.Font = new System.Drawing.Font(mEditScenario.Font.FontFamily, mEditScenario.Font.SizeInPoints + 1.5f);
            // The size is derived from the scenario editor's font. Example: a 9 pt scenario font
            // gives 10.5 pt here.
            memoEditTodayReason.Properties.Appearance.Options.UseFont = true;
        }

        /// <summary>
        /// Passes the focused theme's name, or null when no theme row is focused, so the chart
        /// window can select it. The host form is cast with as, so any other form type gives null.
        /// </summary>
        private void btnThemaChart_Click(object sender, EventArgs e)
        {
            string preferredName = null;
            SThemaInfo focused = gridViewThema.GetFocusedRow() as SThemaInfo;
            if (focused != null) preferredName = focused.themaName;
            FrmThemaChart.ShowOrFocus(this.FindForm() as FrmMain, preferredName);
        }

        // === 뷰 종목 집합 캐시 ===
        readonly HashSet<string> _viewJmShcodes = new HashSet<string>();
        /// <summary>
        /// The lock pairs RebuildViewJmShcodes, which rewrites the set, with OnRealChegyul, which
        /// reads it from the trade event.
        /// </summary>
        readonly object _viewJmShcodesLock = new object();

        // 현재 테마종목 목록의 종목코드 집합 재구성
        void RebuildViewJmShcodes()
        {
            lock (_viewJmShcodesLock)
            {
                // Null rows and empty codes are skipped, and a code that appears twice in the list
                // is stored once.
                _viewJmShcodes.Clear();
                for (int i = 0; i < viewJmList.Count; i++)
                {
                    var sc = viewJmList[i]?.shcode;
                    if (!string.IsNullOrEmpty(sc)) _viewJmShcodes.Add(sc);
                }
            }
        }

        // 실시간 체결 수신 시 호출 — 테마종목이면 갱신 플래그 설정
        void OnRealChegyul(string _code, double _price, double _high, double _low, double _volume)
        {
            // When a refresh is already pending, the lock is not taken at all, so a burst of
            // trades costs almost nothing until the next tick clears the flag.
            if (_themaRateDirty) return;
            if (string.IsNullOrEmpty(_code)) return;
            bool contained;
            lock (_viewJmShcodesLock)
            {
                if (_viewJmShcodes.Count == 0) return;
                contained = _viewJmShcodes.Contains(_code);
            }
            // Price, high, low and volume are not read here. The timer takes the rate from jmDic
            // instead, so this method only decides whether a refresh is needed.
            if (contained) _themaRateDirty = true;
        }

        void GridViewThemaJm_RowCellStyle(object sender, RowCellStyleEventArgs e)
        {
            // Only the rate column is colored. The thresholds are ±0.5: 0.7 turns red, -0.6 light
            // blue, 0.3 white. A null cell converts to 0 and stays white.
            if (e.Column.FieldName == "rate")
            {
                double val = Convert.ToDouble(e.CellValue);
                if (val > 0.5)
                {
                    e.Appearance.ForeColor = System.Drawing.Color.Red;
                }
                else if (val < -0.5)
                {
                    e.Appearance.ForeColor = System.Drawing.Color.LightBlue;
                }
                else
                {
                    e.Appearance.ForeColor = System.Drawing.Color.White;
                }
            }
        }

        void ThemaRateTimer_Tick(object sender, EventArgs e)
        {
            // With an empty list the flag stays set. The first tick after a list is loaded then
            // performs one refresh.
            if (!_themaRateDirty) return;
            if (viewJmList.Count == 0) return;
            // The flag is cleared before the loop, not after it, so a trade that arrives while
            // rows are being updated sets it again and is handled on the next tick.
            _themaRateDirty = false;

            gridViewThemaJm.BeginUpdate();
            try
            {
                // 항목별 ListChanged 발생 차단
                viewJmList.RaiseListChangedEvents = false;

                // Rows whose code is missing from jmDic keep their previous rate. No ResetBindings
                // follows; the repaint comes from EndUpdate in the finally block.
                for (int i = 0; i < viewJmList.Count; i++)
                {
                    var jt = viewJmList[i];
                    if (jt == null) continue;
                    if (GlobalValue.jmDic.TryGetValue(jt.shcode, out JM jm))
                        jt.rate = jm.등락률;
                }

                viewJmList.RaiseListChangedEvents = true;
            }
            catch { }  // 데이터 갱신 타이밍 race 대응
            finally
            {
                gridViewThemaJm.EndUpdate();
            }
        }

        /// <summary>
        /// Finds the first header button captioned "add" and replaces its image with a 16x16
        /// bitmap. Two 3 px lime-green lines cross at (8,8) to form a plus sign. The break stops
        /// after that single button.
        /// </summary>
        void SetPlusIcon(DevExpress.XtraEditors.GroupControl grp)
        {
            foreach (DevExpress.XtraEditors.ButtonPanel.IBaseButton btn in grp.CustomHeaderButtons)
            {
                if (btn.Properties.Caption == "add")
                {
                    Bitmap bmp = new Bitmap(16, 16);
                    using (Graphics g = Graphics.FromImage(bmp))
                    {
                        g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                        using (Pen pen = new Pen(Color.LimeGreen, 3f))
                        {
                            g.DrawLine(pen, 8, 2, 8, 14);  // 세로선
                            g.DrawLine(pen, 2, 8, 14, 8);   // 가로선
                        }
                    }
                    btn.Properties.ImageOptions.Image = bmp;
                    break;
                }
            }
        }

        /// <summary>
        /// Three outcomes. A new, non-sentinel code triggers a full reload. The sentinel clears the
        /// notes, the reasons and today's text. A repeat of the current code does nothing, which
        /// ends the select-select loop that theme-stock clicks could otherwise cause.
        /// </summary>
        void ClassCurrent_CurrentJmcodeChanged(JM _jm)  //종목변경
        {
            if (_jm.종목코드 != "000000" && _jm.종목코드 != currentCode)
            {
                // 버튼 다시 활성화
                btnHdrAdd.Enabled = true;
                btnHdrDel.Enabled = true;

                currentCode = _jm.종목코드;

                // A stock with no stored scenario shows an empty editor instead of null.
                mEditScenario.Text = _jm.scenario ?? "";

                ShowTodayReason(currentCode, _jm.종목명);

                // These values are captured before the async work: _reqCode for the staleness
                // check, plus the pin state and pinned theme. The field is reset immediately, so a
                // later stock change is not pinned by accident.
                string _reqCode = currentCode;
                bool _테마고정 = 테마고정여부;
                int _고정ThemaId = currentThemaid;
                테마고정여부 = false;

                // 종목 전환 전 포커스된 테마 id 보존
                int _이전포커스ThemaId = -1;
                // Remembers which theme was focused before the list is replaced. Example: theme 12
                // was focused and the new stock's themes are [5, 12, 30]; row 1 is refocused
                // instead of row 0.
                int _prevHandle = gridViewThema.FocusedRowHandle;
                if (_prevHandle >= 0 && _prevHandle < viewTmList.Count)
                    _이전포커스ThemaId = viewTmList[_prevHandle].id;

                // Runs on the thread pool. Notes and reasons are fetched only when the JM object
                // has no cached list; a null server reply becomes an empty list and is cached too.
                // Theme ids are requested on every change. The local jminforList shadows the field
                // of the same name.
                Task.Run(() =>
                {
                    // 캐시 히트면 즉시 반환, 미스면 서버 조회
                    var jminforList = _jm.jminforList;
                    if (jminforList == null)
                    {
                        jminforList = MySocket.GetJminforFromServer(_reqCode) ?? new List<SJminforInfo>();
                        _jm.jminforList = jminforList;
                    }
                    var reasonList = _jm.reasonList;
                    if (reasonList == null)
                    {
                        reasonList = MySocket.GetReasonViewFromServer(_reqCode) ?? new List<SReasonInfo>();
                        _jm.reasonList = reasonList;
                    }
                    var themaIds = MySocket.GetThemaIdsByShcode(_reqCode);
                    return (jminforList, reasonList, themaIds);
                }).ContinueWith(t =>
                {
                    // The continuation runs on the UI context captured here. A faulted task or a
                    // code that has changed in the meantime ends it without touching any grid.
                    // This stops a slow reply for stock A from overwriting stock B.
                    if (t.IsFaulted || currentCode != _reqCode) return;
                    LoadJminforResult(t.Result.Item1);
                    LoadReasonViewResult(t.Result.Item2);
                    LoadThemaViewTm(_reqCode, t.Result.Item3);
                    // Focus order: first the pinned theme if the change came from a theme-stock
                    // click, then the previously focused theme, and otherwise row 0. Row 0 is also
                    // used when the wanted id is not among the new stock's themes.
                    if (viewTmList.Count > 0)
                    {
                        int fRow = 0;
                        int _focusThemaid = -1;
                        if (_테마고정 && _고정ThemaId > -1)
                            _focusThemaid = _고정ThemaId;
                        else if (_이전포커스ThemaId > -1)
                            _focusThemaid = _이전포커스ThemaId;
                        if (_focusThemaid > -1)
                        {
                            for (int fi = 0; fi < viewTmList.Count; fi++)
                                if (viewTmList[fi].id == _focusThemaid) { fRow = fi; break; }
                        }
                        // LoadThemaViewJm is called explicitly below with _reqCode, so the row of
                        // the new stock is focused inside the member list.
                        _suppressThemaFocusEvent = true;
                        gridViewThema.FocusedRowHandle = fRow;
                        _suppressThemaFocusEvent = false;
                        currentThemaid = viewTmList[fRow].id;
                        grpConThemaJms.Text = viewTmList[fRow].themaName;
                        LoadThemaViewJm(currentThemaid, _reqCode);
                    }
                    else
                    {
                        // The rates set is also emptied, so OnRealChegyul returns at its Count
                        // check for every trade.
                        viewJmList.Clear();
                        // 종목코드 집합도 비워 실시간 갱신 대상에서 제외
                        RebuildViewJmShcodes();
                        grpConThemaJms.Text = "테마없음";
                        currentThemaid = -1;
                    }
                }, TaskScheduler.FromCurrentSynchronizationContext());
            }
            else if (_jm.종목코드 == "000000")
            {
                // 헤더 버튼 비활성화
                btnHdrAdd.Enabled = false;
                btnHdrDel.Enabled = false;

                // Only notes, reasons and today's text are cleared. The theme lists, the member
                // list and the scenario keep showing the last stock.
                currentCode = "000000";
                jminforList.Clear();
                reasonViewList.Clear();
                SetReasonText("");
            }
        }

        void SetReasonText(string s)
        {
            memoEditTodayReason.Text = s ?? "";
        }

        /// <summary>
        /// The generation is taken before any early return. A stock without a key or with a cached
        /// text therefore still invalidates a fetch that is pending for the previous stock.
        /// </summary>
        void ShowTodayReason(string code, string name, bool force = false)
        {
            // gen 증가 시점을 먼저 잡아 stale 응답(이전 요청의 결과)을 폐기.
            int gen = System.Threading.Interlocked.Increment(ref _todayReasonGen);
            string apiKey = HEALER.GlobalSetting.DeepSeekApiKey;
            // Without an API key from GlobalSetting, no fetch is started and the text is blank.
            if (string.IsNullOrEmpty(apiKey))
            {
                // 키 없으면 사유 본문을 비워 둔다.
                SetReasonText("");
                return;
            }

            // force skips the cache, so the refresh button always triggers a new fetch even when a
            // cached text exists.
            if (!force)
            {
                string cached = TodayReasonService.GetCachedTodayReason(code);
                if (cached != null)
                {
                    SetReasonText(cached);
                    return;
                }
            }

            SetReasonText("분석 중… (네이버 뉴스 + DeepSeek)");
            // The task is not awaited. Its result arrives later through SetTodayReasonText,
            // guarded by gen.
            _ = LoadTodayReasonAsync(gen, code, name, apiKey);
        }

        // 헤더 갱신 버튼 클릭 핸들러 — 오늘등락사유 강제 갱신.
        void btnRefleshTodayReason_Click(object sender, EventArgs e)
        {
            // Refresh needs a selected stock. Without a key it shows a hint instead of silently
            // clearing the text.
            if (currentCode == "000000") return;

            if (string.IsNullOrEmpty(HEALER.GlobalSetting.DeepSeekApiKey))
            {
                SetReasonText("DeepSeek API 키 없음 — FrmMain '설정'에서 키 등록 후 이용");
                return;
            }

            string name;
            // The name falls back to the code when jmDic has no entry for it.
            if (!HEALER.GlobalValue.jmDic.TryGetValue(currentCode, out HEALER.JM jm))
                name = currentCode;  // 종목정보 없으면 코드로 표시
            else
                name = jm.종목명;
            ShowTodayReason(currentCode, name, force: true);
        }

        void tabPane1_SelectedPageChanged(object sender, DevExpress.XtraBars.Navigation.SelectedPageChangedEventArgs e)
        {
            UpdateHeaderButtons();
        }

        // 오늘등락사유 탭이면 갱신 버튼, 정보모임 탭이면 추가/삭제 버튼 표시
        void UpdateHeaderButtons()
        {
            // Tying visibility to the selected page makes refresh act only on today's reason text
            // and add/delete only on the notes grid.
            bool isTodayReason = tabPane1.SelectedPage == tabNavigationPage1;
            btnHdrRefresh.Visible = isTodayReason;
            btnHdrAdd.Visible = !isTodayReason;
            btnHdrDel.Visible = !isTodayReason;
        }

        // 응답 도착 시 그 사이 다른 요청이 있었으면 결과 폐기, 실패 시 캐시 또는 안내 문구 표시.
        async Task LoadTodayReasonAsync(int gen, string code, string name, string apiKey)
        {
            (bool ok, string txt) = await TodayReasonService.FetchTodayAsync(code, name, apiKey)
                .ConfigureAwait(false);

            // Because of ConfigureAwait(false), the code from here on may run off the UI thread.
            // This check is only an early exit, and the UI-side check in SetTodayReasonText is the
            // one that decides.
            if (gen != _todayReasonGen) return;  // 그 사이 다른 종목으로 전환 — 결과 폐기

            if (ok)
            {
                SetTodayReasonText(gen, txt);
                return;
            }

            // 실패 — 캐시가 있으면 캐시, 없으면 응답 문구 표시
            string cached = TodayReasonService.GetCachedTodayReason(code);
            // On failure the cached text is preferred. Only when nothing is cached is the
            // service's failure text shown.
            SetTodayReasonText(gen, cached ?? txt);
        }

        // UI 스레드로 라우팅 + 핸들/디스포즈 가드.
        void SetTodayReasonText(int gen, string text)
        {
            try
            {
                // A control without a handle, or a disposed one, cannot accept BeginInvoke, so the
                // text is dropped. The generation is checked again inside the posted action,
                // because another stock may be chosen between posting and running.
                if (!memoEditTodayReason.IsHandleCreated || memoEditTodayReason.IsDisposed) return;
                memoEditTodayReason.BeginInvoke(new Action(() =>
                {
                    if (gen != _todayReasonGen) return;  // 그 사이 종목 바뀌었으면 무시
                    SetReasonText(text);
                }));
            }
            catch { /* 폼 닫히는 중 경합 무시 */ }
        }

        /// <summary>
        /// Fetches and fills synchronously on the calling thread, with the same fill steps as
        /// LoadJminforResult.
        /// </summary>
        void LoadJminfor(string shcode)
        {
            gridView1.BeginUpdate();
            try
            {
                // Events are muted during Clear and Add, and ResetBindings then sends a single
                // reset, so the grid rebuilds once instead of once per item.
                jminforList.RaiseListChangedEvents = false;
                jminforList.Clear();
                List<SJminforInfo> serverList = MySocket.GetJminforFromServer(shcode);
                if (serverList != null)
                {
                    foreach (var item in serverList)
                        jminforList.Add(item);
                }
                jminforList.RaiseListChangedEvents = true;
                jminforList.ResetBindings();
            }
            finally
            {
                gridView1.EndUpdate();
            }
        }

        /// <summary>
        /// Fills the notes grid from a list fetched elsewhere; null leaves it empty. The items are
        /// the same objects as in the JM cache, which is why gridView1_RowDeleted can remove them
        /// from that cache by reference.
        /// </summary>
        void LoadJminforResult(List<SJminforInfo> serverList)
        {
            gridView1.BeginUpdate();
            try
            {
                // 항목별 ListChanged 억제 후 ResetBindings로 한 번에 반영
                jminforList.RaiseListChangedEvents = false;
                jminforList.Clear();
                if (serverList != null)
                {
                    foreach (var item in serverList)
                        jminforList.Add(item);
                }
                jminforList.RaiseListChangedEvents = true;
                jminforList.ResetBindings();
            }
            finally
            {
                gridView1.EndUpdate();
            }
        }

        /// <summary>
        /// Synchronous counterpart of LoadReasonViewResult: it performs the server call itself
        /// before filling.
        /// </summary>
        void LoadReasonView(string shcode)
        {
            gridView2.BeginUpdate();
            try
            {
                reasonViewList.RaiseListChangedEvents = false;
                reasonViewList.Clear();
                List<SReasonInfo> serverList = MySocket.GetReasonViewFromServer(shcode);
                if (serverList != null)
                {
                    foreach (var item in serverList)
                        reasonViewList.Add(item);
                }
                reasonViewList.RaiseListChangedEvents = true;
                reasonViewList.ResetBindings();
            }
            finally
            {
                gridView2.EndUpdate();
            }
        }

        /// <summary>
        /// Fills the reason grid with the same muted-events-then-reset steps. Items are shared by
        /// reference with the JM's reasonList.
        /// </summary>
        void LoadReasonViewResult(List<SReasonInfo> serverList)
        {
            gridView2.BeginUpdate();
            try
            {
                reasonViewList.RaiseListChangedEvents = false;
                reasonViewList.Clear();
                if (serverList != null)
                {
                    foreach (var item in serverList)
                        reasonViewList.Add(item);
                }
                reasonViewList.RaiseListChangedEvents = true;
                reasonViewList.ResetBindings();
            }
            finally
            {
                gridView2.EndUpdate();
            }
        }

        /// <summary>
        /// Each id is looked up in MySocket.ServerThema. Ids missing there are skipped, and the
        /// order follows themaIds. New SThemaInfo objects carry only the id and the name. The
        /// shcode parameter is not read.
        /// </summary>
        void LoadThemaViewTm(string shcode, List<int> themaIds)
        {
            gridViewThema.BeginUpdate();
            try
            {
                viewTmList.RaiseListChangedEvents = false;
                viewTmList.Clear();
                if (themaIds != null)
                {
                    foreach (var tid in themaIds)
                    {
                        var th = MySocket.ServerThema.Find(x => x.id == tid);
                        if (th != null) viewTmList.Add(new SThemaInfo { id = th.id, themaName = th.themaName });
                    }
                }
                viewTmList.RaiseListChangedEvents = true;
                viewTmList.ResetBindings();
            }
            finally { gridViewThema.EndUpdate(); }
        }

        /// <summary>
        /// Called on the UI thread, so the member fetch blocks until the server answers. Each
        /// member takes its name from GlobalCurrent.종목정보찾기 (index 1) when that returns data, and
        /// its rate from jmDic.
        /// </summary>
        void LoadThemaViewJm(int themaid, string focusShcode = null)
        {
            gridViewThemaJm.BeginUpdate();
            try
            {
                // 항목별 ListChanged 억제 후 ResetBindings로 한 번에 반영
                viewJmList.RaiseListChangedEvents = false;
                viewJmList.Clear();

                var fetched = MySocket.GetThemaJmFromServer(themaid);
                if (fetched != null && fetched.Count > 0)
                {
                    foreach (var item in fetched)
                    {
                        string[] parts = GlobalCurrent.종목정보찾기(item.shcode);
                        if (parts != null)
                        {
                            item.name = parts[1];
                            item.jmname = parts[1];
                        }
                        if (GlobalValue.jmDic.TryGetValue(item.shcode, out JM jm))
                            item.rate = jm.등락률;  // 등락률은 jmDic 통일 소스 사용
                        viewJmList.Add(item);
                    }
                }

                viewJmList.RaiseListChangedEvents = true;
                viewJmList.ResetBindings();
                // The code set is rebuilt after the list is final, so real-time filtering matches
                // exactly the rows shown.
                RebuildViewJmShcodes();
                // The callback only raises the dirty flag. Fresh rates therefore reach the grid
                // through the next timer tick, not directly from this request.
                ClassEbest.Get8407(_viewJmShcodes, () => _themaRateDirty = true);   // 보이는 종목의 현재가·등락률 (LS)
            }
            finally { gridViewThemaJm.EndUpdate(); }

            // 해당 종목이 리스트에 포함되면 그 행 포커싱, 없으면 포커스 행 강조 해제.
            if (viewJmList.Count > 0 && !string.IsNullOrEmpty(focusShcode))
            {
                // Searches the hidden shcode column from row 0 for the given code; int.MinValue
                // means it was not found. In that case the focused-row highlight is turned off, so
                // no unrelated row looks selected. With an empty list or no code, the highlight
                // setting stays as it was.
                int jmRow = gridViewThemaJm.LocateByDisplayText(0, colshcode, focusShcode);
                if (jmRow != int.MinValue)
                {
                    gridViewThemaJm.OptionsSelection.EnableAppearanceFocusedRow = true;
                    gridViewThemaJm.FocusedRowHandle = jmRow;
                    gridViewThemaJm.FocusedColumn = colname;
                }
                else
                {
                    gridViewThemaJm.OptionsSelection.EnableAppearanceFocusedRow = false;
                }
            }
        }



        /// <summary>
        /// Titles the built-in edit form with the stock name, or with the code while jmDic has no
        /// entry, and enables Hangul input for typing.
        /// </summary>
        void gridView1_ShowingPopupEditForm(object sender, ShowingPopupEditFormEventArgs e)
        {
            DevExpress.XtraEditors.XtraForm frm = e.EditForm;
            if (frm != null)
            {
                string jmName;
                if (!HEALER.GlobalValue.jmDic.TryGetValue(currentCode, out HEALER.JM jm))
                    jmName = currentCode;  // 갱신중
                else
                    jmName = jm.종목명;
                frm.Text = "정보모임 " + jmName;
                frm.FormBorderStyle = FormBorderStyle.FixedToolWindow;
                frm.ImeMode = ImeMode.Hangul;
            }
        }

        /// <summary>
        /// Same titling as the notes form, for the rise/fall reason edit form.
        /// </summary>
        void gridView2_ShowingPopupEditForm(object sender, ShowingPopupEditFormEventArgs e)
        {
            DevExpress.XtraEditors.XtraForm frm = e.EditForm;
            if (frm != null)
            {
                string jmName;
                if (!HEALER.GlobalValue.jmDic.TryGetValue(currentCode, out HEALER.JM jm))
                    jmName = currentCode;  // 갱신중
                else
                    jmName = jm.종목명;
                frm.Text = "등락사유 " + jmName;
                frm.FormBorderStyle = FormBorderStyle.FixedToolWindow;
                frm.ImeMode = ImeMode.Hangul;
            }
        }

        /// <summary>
        /// Builds a modal add dialog in code. The using block disposes the form and the controls it
        /// holds. The OK and Cancel buttons only set DialogResult, which closes the modal form.
        /// </summary>
        void ShowJminforAddForm()
        {
            using (DevExpress.XtraEditors.XtraForm frm = new DevExpress.XtraEditors.XtraForm())
            {
                string jmName;
                if (!HEALER.GlobalValue.jmDic.TryGetValue(currentCode, out HEALER.JM jm))
                    jmName = currentCode;  // 갱신중
                else
                    jmName = jm.종목명;

                frm.Text = "정보모임 " + jmName;
                frm.Size = new System.Drawing.Size(500, 300);
                frm.FormBorderStyle = FormBorderStyle.FixedToolWindow;
                frm.StartPosition = FormStartPosition.CenterParent;
                frm.BackColor = System.Drawing.Color.FromArgb(30, 30, 30);
                frm.ImeMode = ImeMode.Hangul;

                Label lblDate = new Label { Text = "일자:", ForeColor = Color.White, Location = new System.Drawing.Point(15, 18), AutoSize = true };

                DevExpress.XtraEditors.DateEdit dateEdit = new DevExpress.XtraEditors.DateEdit();
                dateEdit.Location = new System.Drawing.Point(55, 15);
                dateEdit.Width = 150;
                dateEdit.DateTime = DateTime.Now;
                // The date is shown as yyMMdd followed by the abbreviated day name of the current
                // culture.
                dateEdit.Properties.DisplayFormat.FormatString = "yyMMdd ddd";
                dateEdit.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.DateTime;

                Label lblText = new Label { Text = "내용:", ForeColor = Color.White, Location = new System.Drawing.Point(15, 48), AutoSize = true };

                DevExpress.XtraEditors.MemoEdit memoEdit = new DevExpress.XtraEditors.MemoEdit();
                memoEdit.Location = new System.Drawing.Point(55, 45);
                memoEdit.Size = new System.Drawing.Size(420, 170);
                memoEdit.ImeMode = ImeMode.Hangul;
                memoEdit.Properties.Appearance.BackColor = Color.FromArgb(40, 40, 40);
                memoEdit.Properties.Appearance.ForeColor = Color.White;

                DevExpress.XtraEditors.SimpleButton btnOK = new DevExpress.XtraEditors.SimpleButton { Text = "추가", Location = new System.Drawing.Point(310, 225), Width = 80 };
                DevExpress.XtraEditors.SimpleButton btnCancel = new DevExpress.XtraEditors.SimpleButton { Text = "Cancel", Location = new System.Drawing.Point(395, 225), Width = 80 };

                btnOK.Click += (s, ev) => { frm.DialogResult = DialogResult.OK; };
                btnCancel.Click += (s, ev) => { frm.DialogResult = DialogResult.Cancel; };

                frm.Controls.AddRange(new Control[] { lblDate, dateEdit, lblText, memoEdit, btnOK, btnCancel });
                frm.AcceptButton = btnOK;
                frm.CancelButton = btnCancel;

                // OK with empty or whitespace-only content adds nothing.
                if (frm.ShowDialog() == DialogResult.OK && !string.IsNullOrEmpty(memoEdit.Text.Trim()))

                {
                    SJminforInfo newItem = new SJminforInfo
                    {
                        shcode = currentCode,
                        mydate = dateEdit.DateTime,
                        text = memoEdit.Text.Trim()
                    };

                    // Note dates are sent with the time of day, unlike reasons, which send only
                    // the date.
                    var saveResp = HEALER.MySocket.Server.SendRequest("SAVE_JMINFOR",
                        new System.Collections.Generic.Dictionary<string, object> {
                            { "shcode", newItem.shcode },
                            { "mydate", newItem.mydate.ToString("yyyy-MM-dd HH:mm:ss") },
                            { "text", newItem.text }
                        });
                    // When the reply carries no id, the item keeps the id it was built with.
                    // SaveJminforToServer later treats any id of 0 or less as unsaved and sends
                    // SAVE again.
                    if (saveResp?.data != null)
                    {
                        var d = saveResp.data as System.Collections.Generic.Dictionary<string, object>;
                        if (d != null && d.ContainsKey("id"))
                            newItem.id = Convert.ToInt32(d["id"]);
                    }
                    // The item goes into both the grid list and the JM cache, which are separate
                    // list objects. A cache that was never loaded (null) is skipped, and the next
                    // fetch will include the item from the server.
                    jminforList.Add(newItem);

                    if (HEALER.GlobalValue.jmDic.TryGetValue(currentCode, out HEALER.JM jm2))
                        jm2.jminforList?.Add(newItem);
                }
            }
        }

        /// <summary>
        /// Any edit resends every row of the notes grid, not just the edited one.
        /// </summary>
        private void gridView1_RowUpdated(object sender, RowObjectEventArgs e)
        {
            SaveJminforToServer();
        }

        private void gridView1_RowDeleted(object sender, DevExpress.Data.RowDeletedEventArgs e)
        {
            // The cache removal happens before the id check, so rows that were never saved also
            // leave the JM cache.
            SJminforInfo item = e.Row as SJminforInfo;
            if (item == null) return;

            if (!string.IsNullOrEmpty(item.shcode) && HEALER.GlobalValue.jmDic.TryGetValue(item.shcode, out HEALER.JM jm))
                jm.jminforList?.Remove(item);

            // Rows that were never saved on the server have no server id and are only dropped
            // locally.
            if (item.id <= 0) return;  // 저장 전 삭제 — 서버 전송 불필요

            int deleteId = item.id;
            var response = HEALER.MySocket.Server.SendRequest("DELETE_JMINFOR", new System.Collections.Generic.Dictionary<string, object> {
                { "id", deleteId }
            });

            // Failure is only logged; the row stays deleted in the grid and the cache.
            if (response == null || response.result != "OK")
                HEALER.MyLog.AddLogMM($"[정보모임삭제실패] id:{deleteId} {response?.msg ?? "응답없음"}");
        }

        void SaveJminforToServer()
        {
            foreach (var item in jminforList)
            {
                var ht = new System.Collections.Generic.Dictionary<string, object> {
                    { "shcode", item.shcode },
                    { "mydate", item.mydate.ToString("yyyy-MM-dd HH:mm:ss") },
                    { "text", item.text }
                };

                // Unsaved rows are created and get the id from the reply. Saved rows send only id
                // and text, so a date changed in the edit form is not sent.
                if (item.id <= 0)
                {
                    var resp = HEALER.MySocket.Server.SendRequest("SAVE_JMINFOR", ht);
                    if (resp?.data != null)
                    {
                        var d = resp.data as System.Collections.Generic.Dictionary<string, object>;
                        if (d != null && d.ContainsKey("id"))
                            item.id = Convert.ToInt32(d["id"]);
                    }
                }
                else
                {
                    var updHt = new System.Collections.Generic.Dictionary<string, object> {
                        { "id", item.id },
                        { "text", item.text }
                    };
                    HEALER.MySocket.Server.SendRequest("UPDATE_JMINFOR", updHt);
                }
            }
        }

        /// <summary>
        /// Saves the scenario with a single timestamp line at the top.
        /// </summary>
        private void groupControl5_CustomButtonClick(object sender, DevExpress.XtraBars.Docking2010.BaseButtonEventArgs e)
        {
            if (e.Button.Properties.Caption == "save")
            {
                if (currentCode != "000000")
                {
                    string text = mEditScenario.Text?.Trim() ?? "";
                    // 시간정보(첫 줄)는 맨 위에 한 번만 유지 — 중복 방지 위해 기존 시간정보 먼저 제거
                    int nl = text.IndexOf('\n');
                    // Trim also removes a trailing '\r', so a CRLF first line is tested without
                    // it.
                    string firstLine = (nl < 0 ? text : text.Substring(0, nl)).Trim();
                    // Example: "250611 101500\r\nbuy dip" gives body "buy dip", then "<now>\r\nbuy
                    // dip". Text that is only a timestamp becomes "" and is saved empty.
                    if (IsTimeInfoLine(firstLine))
                        text = nl < 0 ? "" : text.Substring(nl + 1).TrimStart('\r', '\n');
                    if (text.Length > 0)    // 본문만 있는 경우에만 시간정보 첨가
                        text = DateTime.Now.ToString("yyMMdd HHmmss") + "\r\n" + text;
                    mEditScenario.Text = text;
                    // The editor, the JM cache and the server all receive the same final text, so
                    // switching back to this stock shows it without a refetch.
                    if (GlobalValue.jmDic.TryGetValue(currentCode, out JM jmObj)) jmObj.scenario = text;
                    MySocket.Server.SendRequest("SAVE_SCENARIO", new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "useridint", MySocket.GetUseridInt() },
                        { "shcode", currentCode },
                        { "datetime", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") },
                        { "scenario", text }
                    });
                }
            }
        }

        // 시나리오 첫 줄이 시간정보("yyMMdd HHmmss" 등)인지 판별
        static bool IsTimeInfoLine(string line)
        {
            // A line is accepted when it has at most 25 characters, only digits and the separators
            // space / - : ., and at least 4 digits. "250612 093000" has 12 digits and passes;
            // "1/2" fails; any letter fails. A first line such as "1000 2000" also qualifies and
            // is stripped.
            if (string.IsNullOrEmpty(line) || line.Length > 25) return false;
            int digits = 0;
            foreach (char c in line)
            {
                if (char.IsDigit(c)) { digits++; continue; }
                if (c == ' ' || c == '/' || c == '-' || c == ':' || c == '.') continue;
                return false;
            }
            return digits >= 4; // "250612 093000", "2025-06-12 09:30:00" 등
        }

        private void grpSayoo_CustomButtonClick(object sender, DevExpress.XtraBars.Docking2010.BaseButtonEventArgs e)
        {
            // Both header buttons are ignored while no stock is selected.
            if (currentCode != "000000")
            {
                switch (e.Button.Properties.Caption)
                {
                    case "add":
                        ShowReasonAddForm();
                        break;
                    case "delete":
                        // Deleting through the view raises gridView2_RowDeleted, which updates the
                        // cache and the server.
                        if (gridView2.FocusedRowHandle > -1)
                            gridView2.DeleteRow(gridView2.FocusedRowHandle);
                        break;
                }
            }
        }

        /// <summary>
        /// Same dialog pattern as ShowJminforAddForm, with an extra change-rate field.
        /// </summary>
        void ShowReasonAddForm()
        {
            using (DevExpress.XtraEditors.XtraForm frm = new DevExpress.XtraEditors.XtraForm())
            {
                string jmName;
                if (!HEALER.GlobalValue.jmDic.TryGetValue(currentCode, out HEALER.JM jm))
                    jmName = currentCode;  // 갱신중
                else
                    jmName = jm.종목명;

                frm.Text = "등락사유 " + jmName;
                frm.Size = new System.Drawing.Size(500, 300);
                frm.FormBorderStyle = FormBorderStyle.FixedToolWindow;
                frm.StartPosition = FormStartPosition.CenterParent;
                frm.BackColor = System.Drawing.Color.FromArgb(30, 30, 30);
                frm.ImeMode = ImeMode.Hangul;

                Label lblDate = new Label { Text = "일자:", ForeColor = Color.White, Location = new System.Drawing.Point(15, 18), AutoSize = true };

                DevExpress.XtraEditors.DateEdit dateEdit = new DevExpress.XtraEditors.DateEdit();
                dateEdit.Location = new System.Drawing.Point(55, 15);
                dateEdit.Width = 150;
                dateEdit.DateTime = DateTime.Now;
                dateEdit.Properties.DisplayFormat.FormatString = "yyMMdd ddd";
                dateEdit.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.DateTime;

                Label lblRate = new Label { Text = "등락률:", ForeColor = Color.White, Location = new System.Drawing.Point(220, 18), AutoSize = true };

                DevExpress.XtraEditors.TextEdit rateEdit = new DevExpress.XtraEditors.TextEdit();
                rateEdit.Location = new System.Drawing.Point(270, 15);
                rateEdit.Width = 70;

                Label lblSayoo = new Label { Text = "사유:", ForeColor = Color.White, Location = new System.Drawing.Point(15, 48), AutoSize = true };

                DevExpress.XtraEditors.MemoEdit memoEdit = new DevExpress.XtraEditors.MemoEdit();
                memoEdit.Location = new System.Drawing.Point(55, 45);
                memoEdit.Size = new System.Drawing.Size(420, 170);
                memoEdit.ImeMode = ImeMode.Hangul;
                memoEdit.Properties.Appearance.BackColor = Color.FromArgb(40, 40, 40);
                memoEdit.Properties.Appearance.ForeColor = Color.White;

                DevExpress.XtraEditors.SimpleButton btnOK = new DevExpress.XtraEditors.SimpleButton { Text = "추가", Location = new System.Drawing.Point(310, 225), Width = 80 };
                DevExpress.XtraEditors.SimpleButton btnCancel = new DevExpress.XtraEditors.SimpleButton { Text = "Cancel", Location = new System.Drawing.Point(395, 225), Width = 80 };

                btnOK.Click += (s, ev) => { frm.DialogResult = DialogResult.OK; };
                btnCancel.Click += (s, ev) => { frm.DialogResult = DialogResult.Cancel; };

                frm.Controls.AddRange(new Control[] { lblDate, dateEdit, lblRate, rateEdit, lblSayoo, memoEdit, btnOK, btnCancel });
                frm.AcceptButton = btnOK;
                frm.CancelButton = btnCancel;

                if (frm.ShowDialog() == DialogResult.OK && !string.IsNullOrEmpty(memoEdit.Text.Trim()))
                {
                    double rateVal;
                    // The TryParse result is ignored, so empty or non-numeric input such as "abc"
                    // stores 0. "3.5" stores 3.5 under the current culture's number format.
                    double.TryParse(rateEdit.Text.Trim(), out rateVal);

                    SReasonInfo newItem = new SReasonInfo
                    {
                        shcode = currentCode,
                        mydate = dateEdit.DateTime,
                        rate = rateVal,
                        sayoo = memoEdit.Text.Trim()
                    };

                    var saveResp = HEALER.MySocket.Server.SendRequest("SAVE_REASON",
                        new System.Collections.Generic.Dictionary<string, object> {
                            { "mydate", newItem.mydate.ToString("yyyy-MM-dd") },
                            { "shcode", newItem.shcode },
                            { "rate", newItem.rate },
                            { "sayoo", newItem.sayoo }
                        });
                    // Reason ids are strings; a null id value becomes "". An empty id marks the
                    // row as unsaved in gridView2_RowUpdated and gridView2_RowDeleted.
                    if (saveResp?.data != null)
                    {
                        var d = saveResp.data as System.Collections.Generic.Dictionary<string, object>;
                        if (d != null && d.ContainsKey("id"))
                            newItem.id = d["id"]?.ToString() ?? "";
                    }
                    reasonViewList.Add(newItem);

                    if (HEALER.GlobalValue.jmDic.TryGetValue(currentCode, out HEALER.JM jm2))
                        jm2.reasonList?.Add(newItem);
                }
            }
        }

        private void gridView2_RowUpdated(object sender, RowObjectEventArgs e)
        {
            SReasonInfo item = e.Row as SReasonInfo;
            if (item == null) return;

            // Rows without an id are created. On failure the row keeps an empty id, so the next
            // edit tries SAVE again.
            if (string.IsNullOrEmpty(item.id))
            {
                var response = HEALER.MySocket.Server.SendRequest("SAVE_REASON", new System.Collections.Generic.Dictionary<string, object> {
                    { "mydate", item.mydate.ToString("yyyy-MM-dd") },
                    { "shcode", item.shcode },
                    { "rate", item.rate },
                    { "sayoo", item.sayoo }
                });
                if (response == null || response.result != "OK")
                {
                    HEALER.MyLog.AddLogMM($"[등락사유저장실패] {item.shcode} {response?.msg ?? "응답없음"}");
                    return;
                }
                if (response.data is System.Collections.Generic.Dictionary<string, object> d && d.ContainsKey("id"))
                    item.id = d["id"]?.ToString() ?? "";
            }
            else
            {
                // The update sends id, rate and reason text; a changed date is not sent.
                var updHt = new System.Collections.Generic.Dictionary<string, object> {
                    { "id", item.id },
                    { "rate", item.rate },
                    { "sayoo", item.sayoo }
                };
                var updResp = HEALER.MySocket.Server.SendRequest("UPDATE_REASON", updHt);
                if (updResp == null || updResp.result != "OK")
                    HEALER.MyLog.AddLogMM($"[등락사유수정실패] id:{item.id} {updResp?.msg ?? "응답없음"}");
            }
        }

        private void gridView2_RowDeleted(object sender, DevExpress.Data.RowDeletedEventArgs e)
        {
            SReasonInfo item = e.Row as SReasonInfo;
            if (item == null) return;

            // The row is removed from the JM cache by reference before the id check, just like in
            // gridView1_RowDeleted.
            if (!string.IsNullOrEmpty(item.shcode) && HEALER.GlobalValue.jmDic.TryGetValue(item.shcode, out HEALER.JM jm))
                jm.reasonList?.Remove(item);

            if (string.IsNullOrEmpty(item.id)) return;  // 저장 전 삭제 — 서버 전송 불필요

            var delHt = new System.Collections.Generic.Dictionary<string, object> {
                { "id", item.id }
            };
            var response = HEALER.MySocket.Server.SendRequest("DELETE_REASON", delHt);
            if (response == null || response.result != "OK")
                HEALER.MyLog.AddLogMM($"[등락사유삭제실패] id:{item.id} {response?.msg ?? "응답없음"}");
        }

        private void gridViewThema_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
        {
            // Fires only for user focus changes. The stock-change path sets focus itself and loads
            // the members explicitly.
            if (_suppressThemaFocusEvent) return;  // 종목전환 시 설정한 포커스는 무시
            if (e.FocusedRowHandle < 0) return;
            if (e.FocusedRowHandle >= viewTmList.Count) return;  // list 비우는 중 race 가드
            int newThemaid = viewTmList[e.FocusedRowHandle].id;
            currentThemaid = newThemaid;
            // currentCode를 focusShcode로 전달해 현재 종목 행 포커스 유지.
            LoadThemaViewJm(newThemaid, currentCode);
            grpConThemaJms.Text = viewTmList[e.FocusedRowHandle].themaName;
        }

        void gridViewThema_RowCellClick(object sender, RowCellClickEventArgs e)
        {
            // Only left clicks on real data rows reach 테마선정; group and header rows have negative
            // handles.
            if (e.Button != System.Windows.Forms.MouseButtons.Left) return;
            if (e.RowHandle < 0 || e.RowHandle >= viewTmList.Count) return;
            int themaId = viewTmList[e.RowHandle].id;
            GlobalCurrent.테마선정(themaId);
        }

        private void gridViewThemaJm_RowCellClick(object sender, RowCellClickEventArgs e)
        {
            // Handles can go out of range while the list is being refilled, so they are checked
            // before indexing.
            if (e.RowHandle < 0 || e.RowHandle >= viewJmList.Count) return;
            string shcode = viewJmList[e.RowHandle].shcode;
            if (currentCode != shcode) // 동일 종목 재클릭 시 무한 루프 방지
            {
                테마고정여부 = true; // 종목 변경 이벤트 중 테마 자동 덮어쓰기 방지
                GlobalCurrent.종목선정(shcode);
            }
        }

        private void toolTipController1_GetActiveObjectInfo(object sender, DevExpress.Utils.ToolTipControllerGetActiveObjectInfoEventArgs e)
        {
            // memo 컬럼의 셀에 툴팁 표시하기 위한 ToolTip 제공

            if (e.Info == null && e.SelectedControl == gridControl2)
            {
                // The tooltip text is the hidden memo column of the hovered row. The key combines
                // the row handle and the column, so moving to another cell shows a new tooltip.
                // The designer's AutoPopDelay keeps it visible for 10 s.
                DevExpress.XtraGrid.Views.Grid.GridView view = gridViewThemaJm;
                DevExpress.XtraGrid.Views.Grid.ViewInfo.GridHitInfo hi = view.CalcHitInfo(e.ControlMousePosition);

                if (hi.InRowCell)
                {
                    string text = view.GetRowCellDisplayText(hi.RowHandle, gridViewThemaJm.Columns["memo"]);
                    string info = hi.RowHandle.ToString() + " - " + hi.Column.ToString();
                    e.Info = new DevExpress.Utils.ToolTipControlInfo(info, text);
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Removing these handlers stops GlobalCurrent and ClassEbest from holding this
                // control or calling into it after disposal. The timer is stopped so no tick runs
                // on disposed grids.
                GlobalCurrent.CurrentJmcodeChanged -= ClassCurrent_CurrentJmcodeChanged;
                ClassEbest.EbestRealChegyul -= OnRealChegyul;
                _themaRateTimer?.Stop();
                _themaRateTimer?.Dispose();
                if (components != null) components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
