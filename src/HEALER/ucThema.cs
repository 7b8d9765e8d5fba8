/*
 * Shows a list of themes in an upper grid and the stocks of the focused theme in a lower grid, and
 * keeps those stocks' rates current. The theme list is copied from MySocket.ServerThema once
 * server data is loaded. Focusing a theme row, or a GlobalCurrent theme-change event, loads that
 * theme's stocks from MySocket.GetThemaJmFromServer and rebuilds a lock-guarded set of their
 * codes. Realtime trade events and the Get8407 callback set a dirty flag, and a 300 ms timer on
 * the UI thread then copies rates from GlobalValue.jmDic into the rows. Clicking a stock row
 * passes its code to GlobalCurrent.종목선정.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;

namespace HEALER
{
    public class ucThema : DevExpress.XtraEditors.XtraUserControl
    {
        /// <summary>
        /// Bound to gridControl1. Rows are fresh copies holding just id and themaName, so later
        /// changes to MySocket.ServerThema do not show until LoadAllThemas runs again.
        /// </summary>
        private BindingList<SThemaInfo> viewTmList = new BindingList<SThemaInfo>();
        /// <summary>
        /// Bound to gridControl2 and refilled on every theme change. Rows are the objects returned
        /// by GetThemaJmFromServer, whose name, jmname and rate are overwritten here.
        /// </summary>
        private BindingList<SThemaJmInfo> viewJmList = new BindingList<SThemaJmInfo>();

        /// <summary>
        /// Must run after every change to viewJmList, because OnRealChegyul decides relevance from
        /// this set, not from the list. Null rows and empty codes are skipped, and duplicate codes
        /// collapse into one entry. The lock matches the one OnRealChegyul takes.
        /// </summary>
        void RebuildViewJmShcodes()     // 뷰 종목코드 관련
        {
            lock (_viewJmShcodesLock)
            {
                _viewJmShcodes.Clear();
                for (int i = 0; i < viewJmList.Count; i++)
                {
                    string key = viewJmList[i]?.shcode;
                    if (string.IsNullOrEmpty(key))
                        continue;

                    _viewJmShcodes.Add(key);
                }
            }
        }

        /// <summary>
        /// -1 means no theme is shown. Both selection paths compare against it so the same theme is
        /// not reloaded twice.
        /// </summary>
        int currentThemaid = -1;

        /// <summary>
        /// Set around programmatic FocusedRowHandle changes so gridViewThema_FocusedRowChanged
        /// returns early; the caller then updates currentThemaid, the caption and the stock list
        /// itself.
        /// </summary>
        private bool _suppressThemaFocusEvent;
        
        private readonly HashSet<string> _viewJmShcodes = new HashSet<string>(); // 키 : 종목코드
        private readonly object _viewJmShcodesLock = new object();
        
        // 타이머 이벤트 변수
        private Timer _themaRateTimer;
        /// <summary>
        /// Set by OnRealChegyul or by the Get8407 callback, and cleared by the timer tick. While it
        /// stays true, further trade events skip the lock entirely.
        /// </summary>
        private bool _themaRateDirty;

        // ===== (⬇️ 테마 '종목' 필터 행: 체크박스 완전 제거 전용 수정) =====
        private RepositoryItemTextEdit _filterRowEdit;

        private System.ComponentModel.IContainer components;
        private DevExpress.XtraEditors.GroupControl groupControl1;
        private DevExpress.XtraEditors.GroupControl grpConThemaJms;
        private DevExpress.XtraGrid.GridControl gridControl1;
        private DevExpress.XtraGrid.Views.Grid.GridView gridViewThema;
        private DevExpress.XtraGrid.GridControl gridControl2;
        private DevExpress.XtraGrid.Views.Grid.GridView gridViewThemaJm;
        private DevExpress.XtraGrid.Columns.GridColumn colthemaid;
        private DevExpress.XtraGrid.Columns.GridColumn colthemaName;
        private DevExpress.XtraGrid.Columns.GridColumn colrank;
        private DevExpress.XtraGrid.Columns.GridColumn colmemo;
        private DevExpress.XtraGrid.Columns.GridColumn colrank1;
        private DevExpress.XtraGrid.Columns.GridColumn colname;
        private DevExpress.XtraGrid.Columns.GridColumn colshcode;
        private DevExpress.XtraGrid.Columns.GridColumn colrate;
        private DevExpress.XtraGrid.Columns.GridColumn colmemo1;
        private DevExpress.Utils.ToolTipController toolTipController1;
        private DevExpress.XtraEditors.SidePanel sidePanel1;
        private DevExpress.XtraEditors.SidePanel sidePanel2;

        /// <summary>
        /// Order matters: the data sources are bound before any load, and the theme list is either
        /// filled now, when 초기로딩완료 is already true, or deferred to ServerDataLoaded. Each static
        /// event subscribed here is removed in Dispose.
        /// </summary>
        public ucThema()
        {
            InitializeComponent();

            // 최초 그리드 바인딩
            gridControl1.DataSource = viewTmList;
            gridControl2.DataSource = viewJmList;

            ClassEbest.EbestRealChegyul += OnRealChegyul;

            // A System.Windows.Forms timer ticks on the UI thread. Any burst of trade events
            // therefore turns into at most one grid refresh per 300 ms tick.
            _themaRateTimer = new Timer { Interval = 300 };
            _themaRateTimer.Tick += ThemaRateTimer_Tick;
            _themaRateTimer.Start();

            gridViewThemaJm.RowCellStyle += GridViewThemaJm_RowCellStyle;


            // ===== (⬇️ 테마 '종목' 필터 행: 체크박스 제거 전용) =====
            _filterRowEdit = new RepositoryItemTextEdit();
            _filterRowEdit.LookAndFeel.UseDefaultLookAndFeel = false;
            _filterRowEdit.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Style3D;
            _filterRowEdit.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Style3D;

            _filterRowEdit.Appearance.BackColor = System.Drawing.Color.White;
            _filterRowEdit.Appearance.ForeColor = System.Drawing.Color.Black;
            _filterRowEdit.Appearance.Options.UseBackColor = true;
            _filterRowEdit.Appearance.Options.UseForeColor = true;

            gridControl1.RepositoryItems.Add(_filterRowEdit);
            // The handler is attached to gridViewThema only, so the stock grid keeps its default
            // editors.
            gridViewThema.CustomRowCellEdit += GridViewThema_CustomRowCellEdit_FilterRow;

            GlobalCurrent.CurrentThemaIdChanged += OnGlobalThemaChanged;
            // 이미 로딩 완료 상태라면 즉시 표시
            if (GlobalCurrent.초기로딩완료)
            {
                LoadAllThemas();
            }
            else
            {
                MySocket.ServerDataLoaded += OnServerDataLoaded;
            }
        }

        // ===== (⬇️ 테마 '종목' 필터 행: 해당 그리드+자동필터 행만 체크박스 제거) =====
        void GridViewThema_CustomRowCellEdit_FilterRow(object sender, CustomRowCellEditEventArgs e)
        {
            // The auto-filter row has its own negative handle. Only that row gets the plain text
            // editor, and every other row keeps its default editor.
            if (e.RowHandle == DevExpress.XtraGrid.GridControl.AutoFilterRowHandle)
            {
                e.RepositoryItem = _filterRowEdit;
                return;
            }
        }

        // 전역 테마 변경 이벤트 처리
        void OnGlobalThemaChanged(int themaid)
        {
            // The event source is static and can fire while the control is being torn down;
            // touching the grids then would fail.
            if (IsDisposed || Disposing)
                return;

            // 실시간 쓰레드 등에서 호출될 수 있으니 UI 스레드에서 처리
            if (InvokeRequired)
            {
                // BeginInvoke queues the call on the UI thread without blocking the raiser, and
                // themaid is captured by the lambda.
                BeginInvoke(new Action(() =>
                {
                    SelectThemaInternal(themaid);
                }));
                return;
            }

            SelectThemaInternal(themaid);
        }

        // 외부 테마 변경 요청 시 그리드 포커스 및 하단 리스트 갱신
        void SelectThemaInternal(int themaid)
        {
            // 이미 해당 테마가 선택되어 있으면 무시
            if (themaid == currentThemaid)
                return;

            // With no themas loaded yet, the request is dropped rather than stored. LoadAllThemas
            // later focuses the first row instead.
            if (viewTmList.Count == 0)
                return;

            // 그리드에서 해당 themaid가 몇 번째 행인지 찾기
            int rowIndex = -1;
            // Looks up the data-source index by id. GetRowHandle then converts that index into the
            // view's row handle, which can differ once the view sorts or filters.
            for (int i = 0; i < viewTmList.Count; i++)
            {
                if (viewTmList[i].id == themaid)
                {
                    rowIndex = i;
                    break;
                }
            }

            // 테마목록에 없으면 아무 것도 안 함 (요구사항)
            if (rowIndex < 0)
                return;

            // 이벤트 재진입 방지
            _suppressThemaFocusEvent = true;
            try
            {
                // With the flag set, the focus-changed handler returns early, so LoadThemaViewJm
                // is not run a second time. finally resets the flag even if focusing throws.
                gridViewThema.FocusedRowHandle = gridViewThema.GetRowHandle(rowIndex);
            }
            finally
            {
                _suppressThemaFocusEvent = false;
            }

            // 상태 동기화 (혹시 모를 경우 대비)
            currentThemaid = themaid;

            // 하단 리스트 라벨도 동기화
            grpConThemaJms.Text = viewTmList[rowIndex].themaName;

            LoadThemaViewJm(themaid);
        }

        /// <summary>
        /// May be raised off the UI thread, so the load is marshalled the same way as
        /// OnGlobalThemaChanged.
        /// </summary>
        private void OnServerDataLoaded()
        {
            if (IsDisposed || Disposing)
                return;
            if (InvokeRequired)
            {
                BeginInvoke(new Action(LoadAllThemas));
                return;
            }
            LoadAllThemas();
        }
        /// <summary>
        /// The subscription stays until Dispose, so every ServerDataLoaded rebuilds the list and
        /// resets focus to the first theme. List notifications are paused while filling, and a
        /// single ResetBindings inside BeginUpdate/EndUpdate then repaints once.
        /// </summary>
        void LoadAllThemas()
        {
            gridViewThema.BeginUpdate();
            try
            {
                viewTmList.RaiseListChangedEvents = false;
                viewTmList.Clear();

                // A null source takes the empty branch below, which clears the stock grid.
                List<SThemaInfo> thema = MySocket.ServerThema;
                if (thema != null)
                {
                    foreach (SThemaInfo th in thema)
                        viewTmList.Add(new SThemaInfo
                        {
                            id = th.id,
                            themaName = th.themaName
                            // ranking, memo 는 그리드에 표시 안함
                        });
                }

                viewTmList.RaiseListChangedEvents = true;
                viewTmList.ResetBindings();
            }
            finally
            {
                gridViewThema.EndUpdate();
            }

            // 🔹 첫 행 자동 선택 후 하단 종목 리스트 로드
            if (viewTmList.Count > 0)
            {
                // The flag keeps the handler from loading the stocks. currentThemaid, the caption
                // and the stock load are instead set explicitly on the next lines.
                _suppressThemaFocusEvent = true;   // ★ 이벤트 세션 시작
                gridViewThema.FocusedRowHandle = gridViewThema.GetRowHandle(0);
                _suppressThemaFocusEvent = false;  // ★ 이벤트 세션 종료
                currentThemaid = viewTmList[0].id;
                grpConThemaJms.Text = viewTmList[0].themaName;
                LoadThemaViewJm(currentThemaid);
            }
            else
            {
                // 테마가 하나도 없을 때
                viewJmList.Clear();
                // Emptying the code set makes OnRealChegyul return at its Count check, so trade
                // events no longer mark the grid dirty.
                RebuildViewJmShcodes();
                grpConThemaJms.Text = "테마없음";
                currentThemaid = -1;
            }
        }
        private void gridViewThema_FocusedRowChanged(object sender, DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventArgs e)
        {
            // 이벤트 재진입 방지
            if (_suppressThemaFocusEvent)
                return;

            // Negative handles, such as the auto-filter row, carry no SThemaInfo, so focusing the
            // filter row leaves the current stock list in place.
            if (e.FocusedRowHandle < 0)
                return;
            
            var row = gridViewThema.GetRow(e.FocusedRowHandle) as SThemaInfo;
            if (row == null)
                return;

            int themaid = row.id;
            if (themaid == currentThemaid)
                return;                     // 중복 응답방지

            currentThemaid = themaid;

            // 캡션: 하이라이트된 종목의 테마이름
            grpConThemaJms.Text = row.themaName;

            // 하단 : 지금 선택한 테마의 종목들
            LoadThemaViewJm(currentThemaid);            
        }

        /// <summary>
        /// Rebuilds viewJmList for one theme, fills each row's name and rate, refreshes the code
        /// set, and then requests current quotes for those codes. The code set must be rebuilt
        /// before Get8407 receives it.
        /// </summary>
        private void LoadThemaViewJm(int themaid)
        {
            gridViewThemaJm.BeginUpdate();
            try
            {
                viewJmList.RaiseListChangedEvents = false;
                viewJmList.Clear();

                List<SThemaJmInfo> items = MySocket.GetThemaJmFromServer(themaid);
                if (items != null)
                {
                    foreach (SThemaJmInfo it in items)
                    {
                        var shcode = it.shcode;

                        // 종목정보찾기 호출(리턴 배열: 0=코드, 1=종목명, etc.)
                        var info = GlobalCurrent.종목정보찾기(shcode);
                        if (info != null)
                        {
                            it.name = info[1]; 
                            // 지금 보여주는 종목이름(it.name) 의 이름으로 우리가 주로 쓰는 jmname에도 세팅을 해준다.
                            it.jmname = info[1];
                        }

                        // Codes missing from jmDic keep the rate sent by the server until a later
                        // tick finds them.
                        if (GlobalValue.jmDic.TryGetValue(it.shcode, out var jm))
                            it.rate = jm.등락률;    // GlobalValue.jmDic : <종목코드,종목정보>

                        viewJmList.Add(it);
                    }
                }

                viewJmList.RaiseListChangedEvents = true;
                viewJmList.ResetBindings();
                RebuildViewJmShcodes();
                // When the request completes, the callback only sets the flag, so the rows are
                // updated by the next timer tick on the UI thread.
                ClassEbest.Get8407(_viewJmShcodes, () => _themaRateDirty = true);   // 보이는 종목의 현재가·등락률 (LS)
            }
            finally
            {
                gridViewThemaJm.EndUpdate();
            }

            // 종목리스트 <컬럼 자체에 포커스가 가지 않도록 하고 , 컬럼 선택시 컬럼 색상 변경구현>
            gridViewThemaJm.OptionsSelection.EnableAppearanceFocusedRow = false;
            // int.MinValue is not a valid row handle, so no row is focused, and with the
            // focused-row appearance off, nothing is highlighted until a click turns it back on.
            gridViewThemaJm.FocusedRowHandle = int.MinValue;
        }
        /// <summary>
        /// Only left clicks on data rows select a stock. The first such click also re-enables the
        /// focused-row highlight switched off in LoadThemaViewJm.
        /// </summary>
        private void gridViewThemaJm_RowCellClick(object sender, RowCellClickEventArgs e)
        {
            if (e.Button != MouseButtons.Left)
                return;

            if (e.RowHandle < 0)
                return;

            var row = gridViewThemaJm.GetRow(e.RowHandle) as SThemaJmInfo;
            if (row == null)
                return;

            gridViewThemaJm.OptionsSelection.EnableAppearanceFocusedRow = true;

            // 테마 보유 종목 종목코드
            string code = row.shcode;
            if (!string.IsNullOrEmpty(code))
                GlobalCurrent.종목선정(code);
        }

        /// <summary>
        /// Only the code is used; price, high, low and volume are ignored. Example: a trade for a
        /// code in the set while the flag is false sets it, and within 300 ms the tick refreshes
        /// every visible row.
        /// </summary>
        private void OnRealChegyul(string _code, double _price, double _high, double _low, double _volume)
        {
            if (_themaRateDirty) return;                // 이미 갱신 예약됨
            if (string.IsNullOrEmpty(_code)) return;    // 코드없음

            bool found;
            lock (_viewJmShcodesLock)
            {
                if (_viewJmShcodes.Count == 0) return;  // 표시중인 종목 없음
                found = _viewJmShcodes.Contains(_code); // 현재 보고 있는 테마의 종목에 포함되는 종목인가?
            }

            if (found)
                _themaRateDirty = true;                 // 다음 타이머 틱에 화면 갱신
        }
        /// <summary>
        /// The flag is cleared before the loop, so a trade arriving mid-refresh schedules another
        /// tick. Every row's rate is re-read from jmDic with notifications paused, and EndUpdate
        /// repaints once. Exceptions are discarded, and EndUpdate still runs.
        /// </summary>
        private void ThemaRateTimer_Tick(object sender, EventArgs e)
        {
            if (!_themaRateDirty) return;
            if (viewJmList.Count == 0) return;
            _themaRateDirty = false;

            gridViewThemaJm.BeginUpdate();
            try
            {
                viewJmList.RaiseListChangedEvents = false;

                for (int i = 0; i < viewJmList.Count; i++)
                {
                    var row = viewJmList[i];
                    if (row == null) continue;
                    if (GlobalValue.jmDic.TryGetValue(row.shcode, out var jm))
                        row.rate = jm.등락률;
                }

                viewJmList.RaiseListChangedEvents = true;
            }
            catch
            {
            }
            finally
            {
                gridViewThemaJm.EndUpdate();
            }
        }
        /// <summary>
        /// Thresholds at ±0.5 percent: 0.51 is red, -0.6 is light blue, and 0.3 is white. A null
        /// cell converts to 0 and is shown in white.
        /// </summary>
        private void GridViewThemaJm_RowCellStyle(object sender, RowCellStyleEventArgs e)
        {
            if (e.Column.FieldName == "rate")
            {
                double rate = Convert.ToDouble(e.CellValue);
                if (rate > 0.5)
                    e.Appearance.ForeColor = System.Drawing.Color.Red;
                else if (rate < -0.5)
                    e.Appearance.ForeColor = System.Drawing.Color.LightBlue;
                else
                    e.Appearance.ForeColor = System.Drawing.Color.White;
            }
        }

        /// <summary>
        /// Shows the hidden memo column's text for the hovered stock cell. The id joins row handle
        /// and column, so the tooltip is rebuilt when the pointer moves to another cell.
        /// </summary>
        private void toolTipController1_GetActiveObjectInfo(object sender, DevExpress.Utils.ToolTipControllerGetActiveObjectInfoEventArgs e)
        {
            if (e.Info == null && e.SelectedControl == this.gridControl2)
            {
                DevExpress.XtraGrid.Views.Grid.GridView currentView = this.gridViewThemaJm;
                GridHitInfo info = currentView.CalcHitInfo(e.ControlMousePosition);
                if (info.InRowCell)
                {
                    string text = currentView.GetRowCellDisplayText(info.RowHandle, gridViewThemaJm.Columns["memo"]);
                    string id = (info.RowHandle.ToString() + " - " + info.Column);
                    e.Info = new DevExpress.Utils.ToolTipControlInfo(id, text);
                }
            }
        }

        /// <summary>
        /// The three events are static, so unsubscribing here stops them from reaching a disposed
        /// control. The timer is stopped before being disposed, so no tick runs afterwards.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                ClassEbest.EbestRealChegyul -= OnRealChegyul;
                MySocket.ServerDataLoaded -= OnServerDataLoaded;
                GlobalCurrent.CurrentThemaIdChanged -= OnGlobalThemaChanged;

                _themaRateTimer?.Stop();
                _themaRateTimer?.Dispose();
                if (components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Upper panel docked top: theme grid with auto-filter row, no headers and only themaName
        /// visible. Lower panel fills the rest: stock grid showing rank, rate and name, while
        /// shcode and memo stay hidden; memo feeds the tooltip.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.groupControl1 = new DevExpress.XtraEditors.GroupControl();
            this.gridControl1 = new DevExpress.XtraGrid.GridControl();
            this.gridViewThema = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.colthemaid = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colthemaName = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colrank = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colmemo = new DevExpress.XtraGrid.Columns.GridColumn();
            this.grpConThemaJms = new DevExpress.XtraEditors.GroupControl();
            this.gridControl2 = new DevExpress.XtraGrid.GridControl();
            this.gridViewThemaJm = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.colname = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colrank1 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colrate = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colshcode = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colmemo1 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.toolTipController1 = new DevExpress.Utils.ToolTipController(this.components);
            this.sidePanel1 = new DevExpress.XtraEditors.SidePanel();
            this.sidePanel2 = new DevExpress.XtraEditors.SidePanel();
            ((System.ComponentModel.ISupportInitialize)(this.groupControl1)).BeginInit();
            this.groupControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridControl1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridViewThema)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.grpConThemaJms)).BeginInit();
            this.grpConThemaJms.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridControl2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridViewThemaJm)).BeginInit();
            this.sidePanel1.SuspendLayout();
            this.sidePanel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupControl1
            // 
            this.groupControl1.AppearanceCaption.Font = new System.Drawing.Font("굴림", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(129)));
            this.groupControl1.AppearanceCaption.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(128)))));
            this.groupControl1.AppearanceCaption.Options.UseFont = true;
            this.groupControl1.AppearanceCaption.Options.UseForeColor = true;
            this.groupControl1.AppearanceCaption.Options.UseTextOptions = true;
            this.groupControl1.AppearanceCaption.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
            this.groupControl1.Controls.Add(this.gridControl1);
            this.groupControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupControl1.Location = new System.Drawing.Point(0, 0);
            this.groupControl1.Name = "groupControl1";
            this.groupControl1.Size = new System.Drawing.Size(267, 261);
            this.groupControl1.TabIndex = 0;
            this.groupControl1.Text = "테마군";
            // 
            // gridControl1
            // 
            this.gridControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridControl1.ImeMode = System.Windows.Forms.ImeMode.Hangul;
            this.gridControl1.Location = new System.Drawing.Point(2, 23);
            this.gridControl1.MainView = this.gridViewThema;
            this.gridControl1.Name = "gridControl1";
            this.gridControl1.Size = new System.Drawing.Size(263, 236);
            this.gridControl1.TabIndex = 0;
            this.gridControl1.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gridViewThema});
            // 
            // gridViewThema
            // 
            this.gridViewThema.Appearance.Row.ForeColor = System.Drawing.Color.White;
            this.gridViewThema.Appearance.Row.Options.UseForeColor = true;
            this.gridViewThema.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.colthemaid,
            this.colthemaName,
            this.colrank,
            this.colmemo});
            this.gridViewThema.DetailHeight = 325;
            this.gridViewThema.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.None;
            this.gridViewThema.GridControl = this.gridControl1;
            this.gridViewThema.Name = "gridViewThema";
            this.gridViewThema.OptionsBehavior.ReadOnly = true;
            this.gridViewThema.OptionsFind.Condition = DevExpress.Data.Filtering.FilterCondition.Contains;
            this.gridViewThema.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.gridViewThema.OptionsView.ShowAutoFilterRow = true;
            this.gridViewThema.OptionsView.ShowColumnHeaders = false;
            this.gridViewThema.OptionsView.ShowGroupPanel = false;
            this.gridViewThema.OptionsView.ShowIndicator = false;
            this.gridViewThema.VertScrollVisibility = DevExpress.XtraGrid.Views.Base.ScrollVisibility.Always;
            this.gridViewThema.FocusedRowChanged += new DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventHandler(this.gridViewThema_FocusedRowChanged);
            // 
            // colthemaid
            // 
            this.colthemaid.FieldName = "themaid";
            this.colthemaid.MinWidth = 23;
            this.colthemaid.Name = "colthemaid";
            this.colthemaid.Width = 86;
            // 
            // colthemaName
            // 
            this.colthemaName.FieldName = "themaName";
            this.colthemaName.MinWidth = 23;
            this.colthemaName.Name = "colthemaName";
            this.colthemaName.OptionsColumn.AllowEdit = false;
            this.colthemaName.OptionsFilter.AutoFilterCondition = DevExpress.XtraGrid.Columns.AutoFilterCondition.Contains;
            this.colthemaName.Visible = true;
            this.colthemaName.VisibleIndex = 0;
            this.colthemaName.Width = 86;
            // 
            // colrank
            // 
            this.colrank.FieldName = "rank";
            this.colrank.MinWidth = 23;
            this.colrank.Name = "colrank";
            this.colrank.Width = 86;
            // 
            // colmemo
            // 
            this.colmemo.FieldName = "memo";
            this.colmemo.MinWidth = 23;
            this.colmemo.Name = "colmemo";
            this.colmemo.Width = 86;
            // 
            // grpConThemaJms
            // 
            this.grpConThemaJms.AppearanceCaption.Font = new System.Drawing.Font("굴림", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(129)));
            this.grpConThemaJms.AppearanceCaption.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(128)))));
            this.grpConThemaJms.AppearanceCaption.Options.UseFont = true;
            this.grpConThemaJms.AppearanceCaption.Options.UseForeColor = true;
            this.grpConThemaJms.AppearanceCaption.Options.UseTextOptions = true;
            this.grpConThemaJms.AppearanceCaption.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
            this.grpConThemaJms.Controls.Add(this.gridControl2);
            this.grpConThemaJms.Dock = System.Windows.Forms.DockStyle.Fill;
            this.grpConThemaJms.Location = new System.Drawing.Point(0, 0);
            this.grpConThemaJms.Name = "grpConThemaJms";
            this.grpConThemaJms.Size = new System.Drawing.Size(267, 435);
            this.grpConThemaJms.TabIndex = 0;
            this.grpConThemaJms.Text = "현재 테마군에 속한 종목들";
            // 
            // gridControl2
            // 
            this.gridControl2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridControl2.Location = new System.Drawing.Point(2, 23);
            this.gridControl2.MainView = this.gridViewThemaJm;
            this.gridControl2.Name = "gridControl2";
            this.gridControl2.Size = new System.Drawing.Size(263, 410);
            this.gridControl2.TabIndex = 0;
            this.gridControl2.ToolTipController = this.toolTipController1;
            this.gridControl2.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gridViewThemaJm});
            // 
            // gridViewThemaJm
            // 
            this.gridViewThemaJm.Appearance.Row.ForeColor = System.Drawing.Color.White;
            this.gridViewThemaJm.Appearance.Row.Options.UseForeColor = true;
            this.gridViewThemaJm.AutoFillColumn = this.colname;
            this.gridViewThemaJm.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.colrank1,
            this.colrate,
            this.colname,
            this.colshcode,
            this.colmemo1});
            this.gridViewThemaJm.DetailHeight = 325;
            this.gridViewThemaJm.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.None;
            this.gridViewThemaJm.GridControl = this.gridControl2;
            this.gridViewThemaJm.Name = "gridViewThemaJm";
            this.gridViewThemaJm.OptionsBehavior.EditorShowMode = DevExpress.Utils.EditorShowMode.Click;
            this.gridViewThemaJm.OptionsBehavior.ReadOnly = true;
            this.gridViewThemaJm.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.gridViewThemaJm.OptionsView.ShowColumnHeaders = false;
            this.gridViewThemaJm.OptionsView.ShowGroupPanel = false;
            this.gridViewThemaJm.OptionsView.ShowIndicator = false;
            this.gridViewThemaJm.RowCellClick += new DevExpress.XtraGrid.Views.Grid.RowCellClickEventHandler(this.gridViewThemaJm_RowCellClick);
            // 
            // colname
            // 
            this.colname.FieldName = "name";
            this.colname.MinWidth = 23;
            this.colname.Name = "colname";
            this.colname.OptionsColumn.AllowEdit = false;
            this.colname.Visible = true;
            this.colname.VisibleIndex = 2;
            this.colname.Width = 120;
            // 
            // colrank1
            // 
            this.colrank1.AppearanceCell.Options.UseTextOptions = true;
            this.colrank1.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.colrank1.AppearanceCell.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Center;
            this.colrank1.FieldName = "rank";
            this.colrank1.MaxWidth = 60;
            this.colrank1.MinWidth = 60;
            this.colrank1.Name = "colrank1";
            this.colrank1.OptionsColumn.AllowEdit = false;
            this.colrank1.OptionsColumn.FixedWidth = true;
            this.colrank1.Visible = true;
            this.colrank1.VisibleIndex = 0;
            this.colrank1.Width = 60;
            // 
            // colrate
            // 
            this.colrate.AppearanceCell.Options.UseTextOptions = true;
            this.colrate.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
            this.colrate.AppearanceCell.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Center;
            this.colrate.DisplayFormat.FormatString = "#0.00";
            this.colrate.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Custom;
            this.colrate.FieldName = "rate";
            this.colrate.MaxWidth = 60;
            this.colrate.MinWidth = 60;
            this.colrate.Name = "colrate";
            this.colrate.OptionsColumn.AllowEdit = false;
            this.colrate.OptionsColumn.FixedWidth = true;
            this.colrate.Visible = true;
            this.colrate.VisibleIndex = 1;
            this.colrate.Width = 60;
            // 
            // colshcode
            // 
            this.colshcode.FieldName = "shcode";
            this.colshcode.MinWidth = 23;
            this.colshcode.Name = "colshcode";
            this.colshcode.Width = 86;
            // 
            // colmemo1
            // 
            this.colmemo1.FieldName = "memo";
            this.colmemo1.MinWidth = 23;
            this.colmemo1.Name = "colmemo1";
            this.colmemo1.Width = 86;
            // 
            // toolTipController1
            // 
            this.toolTipController1.AutoPopDelay = 10000;
            this.toolTipController1.GetActiveObjectInfo += new DevExpress.Utils.ToolTipControllerGetActiveObjectInfoEventHandler(this.toolTipController1_GetActiveObjectInfo);
            // 
            // sidePanel1
            // 
            this.sidePanel1.Controls.Add(this.groupControl1);
            this.sidePanel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.sidePanel1.Location = new System.Drawing.Point(0, 0);
            this.sidePanel1.Name = "sidePanel1";
            this.sidePanel1.Size = new System.Drawing.Size(267, 262);
            this.sidePanel1.TabIndex = 3;
            this.sidePanel1.Text = "sidePanel1";
            // 
            // sidePanel2
            // 
            this.sidePanel2.Controls.Add(this.grpConThemaJms);
            this.sidePanel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.sidePanel2.Location = new System.Drawing.Point(0, 262);
            this.sidePanel2.Name = "sidePanel2";
            this.sidePanel2.Size = new System.Drawing.Size(267, 435);
            this.sidePanel2.TabIndex = 3;
            this.sidePanel2.Text = "sidePanel1";
            // 
            // ucThema
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.sidePanel2);
            this.Controls.Add(this.sidePanel1);
            this.DoubleBuffered = true;
            this.Name = "ucThema";
            this.Padding = new System.Windows.Forms.Padding(0, 0, 3, 3);
            this.Size = new System.Drawing.Size(270, 700);
            ((System.ComponentModel.ISupportInitialize)(this.groupControl1)).EndInit();
            this.groupControl1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gridControl1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridViewThema)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.grpConThemaJms)).EndInit();
            this.grpConThemaJms.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gridControl2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridViewThemaJm)).EndInit();
            this.sidePanel1.ResumeLayout(false);
            this.sidePanel2.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
