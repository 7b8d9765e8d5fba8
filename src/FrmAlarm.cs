/*
 * Shows the stocks loaded into GlobalValue.jmDic, lets the user register one as a price alarm, and
 * edits that alarm's price and direction rows in a side panel. A 300 ms timer waits until jmDic
 * has entries, fills both grids once and then stops. After that, the alarm list is rebuilt from
 * AlarmOperation.Snapshot whenever this form or an AlarmOperation event changes it. Focusing an
 * alarm row loads it into the editors; saving builds a new AlarmSetting from the editors and
 * persists it through GlobalSetting.SaveAlarmSetting. The shared _syncingChk flag keeps
 * code-driven checkbox updates from being written back as user changes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Columns;

namespace HEALER
{
    /// <summary>
    /// 알람 창.
    /// 가격 알람: 종목별 최대 4개, 체결가 기준선 돌파 시 1회 알림(알람 엔진).
    /// 레이아웃: DockStyle.Fill 테이블. 종목 | 알람 목록 | [편집 사이드바]
    /// 성능: DoubleBuffered, 그리드 BeginUpdate/EndUpdate 플리커 억제,
    ///       종목 로드 확인 주기 0.3초
    /// </summary>
    public class FrmAlarm : XtraForm
    {
        /// <summary>
        /// Polls until the stock dictionary is filled, then stops itself in TiRefresh_Tick.
        /// </summary>
        private System.Windows.Forms.Timer tiRefresh;
        /// <summary>
        /// One row per stock, keyed by 종목코드; the 종목 column holds the code and name together so one
        /// filter box matches either.
        /// </summary>
        private DataTable dt종목;
        /// <summary>
        /// One row per registered alarm, keyed by 종목코드 so Refresh알람 can update rows in place with
        /// Rows.Find.
        /// </summary>
        private DataTable dt알람;
        /// <summary>
        /// Set while code assigns chkAlarmOn or chk종목사용, so their CheckedChanged handlers return
        /// without saving settings.
        /// </summary>
        private bool _syncingChk = false;
        /// <summary>
        /// Set after the first successful load so the tick does the load only once.
        /// </summary>
        private bool 종목로드완료 = false;

        // 종목연동보내기 (종목선정) 기능
        private bool 종목연동보내기 = true;

        // ── 편집 (가격 알람 최대 4개) ──
        private string 편집종목코드 = "";
        private string 편집종목명 = "";
        /// <summary>
        /// Filled by WireEditPanel so the editor rows can be handled by index in loops bounded by
        /// AlarmSetting.MAX.
        /// </summary>
        private SpinEdit[] spin가격;      // [0]~[3]
        private ComboBoxEdit[] cbo방향;    // [0]~[3] "이상"/"이하"

        private System.ComponentModel.IContainer components = null;
        private TableLayoutPanel tableLayout;
        private Panel panel종목;
        private Panel panelHeader종목;
        private LabelControl lbl종목;
        private CheckEdit chkAlarmOn;
        private DevExpress.XtraGrid.GridControl gridControl종목;
        private GridView gv종목;
        private Panel panel알람;
        private DevExpress.XtraGrid.GridControl gridControl알람;
        private GridView gv알람;
        private GridColumn col종목;
        private GridColumn col알람;
        private GridColumn col사용;
        private Panel panelHeader알람;
        private LabelControl lbl알람;
        private CheckEdit chkConnectionJmTo;
        private Panel panel편집;
        private LabelControl lblEditTitle;
        private LabelControl lbl편집종목;
        private CheckEdit chk종목사용;
        private LabelControl lblColPrice;
        private LabelControl lblColDir;
        private SpinEdit spin가격1;
        private SpinEdit spin가격2;
        private SpinEdit spin가격3;
        private SpinEdit spin가격4;
        private ComboBoxEdit cbo방향1;
        private ComboBoxEdit cbo방향2;
        private ComboBoxEdit cbo방향3;
        private ComboBoxEdit cbo방향4;
        private SimpleButton btn저장;
        private SimpleButton btn삭제;
        private LabelControl lblEditHelp;

        // 창 리드로 억제 (제목줄 깜박임 방지)
        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern bool LockWindowUpdate(IntPtr hWnd);

        public FrmAlarm()
        {
            // InitializeComponent must run first because every later step touches the controls.
            // WireEditPanel must run before 편집비우기, which indexes spin가격 and cbo방향.
            InitializeComponent();
            if (Broker.Current != null) this.Text += "  " + Broker.Current.BrokerName;
            this.DoubleBuffered = true;
            InitDataTables();
            WireEditPanel();
            BindGrids();
            BindEvents();
            StartRefresh();
            ApplyDoubleBuffer();
            GlobalSetting.ApplyGridColumnMenuAll(this);
            편집비우기();
        }

        /// <summary>테이블/패널 DoubleBuffered (내부 컨트롤 플리커 방지)</summary>
        private static void SetDoubleBuffered(Control c)
        {
            // Control.DoubleBuffered is protected, so it is set through reflection; the
            // null-conditional call skips the set if the property is not found.
            typeof(Control).GetProperty("DoubleBuffered",
                System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)?
                .SetValue(c, true, null);
        }

        private void ApplyDoubleBuffer()
        {
            SetDoubleBuffered(tableLayout);
            SetDoubleBuffered(panel종목);
            SetDoubleBuffered(gridControl종목);
            SetDoubleBuffered(panel알람);
            SetDoubleBuffered(gridControl알람);
            SetDoubleBuffered(panel편집);
        }

        // ════════════════════════════════════════════════
        //  DataTable 초기화
        // ════════════════════════════════════════════════
        private void InitDataTables()
        {
            dt종목 = new DataTable();
            dt종목.Columns.Add("종목코드", typeof(string));
            dt종목.Columns.Add("종목", typeof(string));
            // The key rejects a second row with the same code: Rows.Add throws on a duplicate.
            dt종목.PrimaryKey = new[] { dt종목.Columns["종목코드"] };

            dt알람 = new DataTable();
            dt알람.Columns.Add("종목코드", typeof(string));
            dt알람.Columns.Add("사용", typeof(string));     // "ON"/"OFF"
            dt알람.Columns.Add("종목", typeof(string));
            dt알람.Columns.Add("알람", typeof(string));     // 요약
            dt알람.PrimaryKey = new[] { dt알람.Columns["종목코드"] };
        }

        private void WireEditPanel()
        {
            // Index 0 is the top editor row, matching AlarmSetting index 0.
            spin가격 = new SpinEdit[] { spin가격1, spin가격2, spin가격3, spin가격4 };
            cbo방향 = new ComboBoxEdit[] { cbo방향1, cbo방향2, cbo방향3, cbo방향4 };
            btn저장.Click += Btn저장_Click;
            btn삭제.Click += Btn삭제_Click;
        }

        private void BindGrids()
        {
            gridControl종목.DataSource = dt종목;
            gridControl알람.DataSource = dt알람;

            // 공통: 성능 옵션/헤더/자동필터 (전 그리드 공통)
            void SetupView(GridView v)
            {
                v.OptionsView.ShowGroupPanel = false;
                v.OptionsView.ShowIndicator = false;
                v.OptionsView.ShowAutoFilterRow = true;
                v.OptionsCustomization.AllowFilter = false;
                v.OptionsCustomization.AllowSort = true;
                v.OptionsCustomization.AllowColumnMoving = false;
                v.OptionsBehavior.Editable = false;
                v.OptionsSelection.EnableAppearanceFocusedCell = false;
                v.FocusRectStyle = DrawFocusRectStyle.RowFocus;
                v.RowHeight = 20;
                v.ColumnPanelRowHeight = 20;
                // Forces the auto-filter row to the same 20-pixel height as data rows and headers.
                v.CalcRowHeight += (s, ev) => { if (ev.RowHandle == DevExpress.XtraGrid.GridControl.AutoFilterRowHandle) ev.RowHeight = 20; };
                v.Appearance.FocusedRow.BackColor = System.Drawing.Color.FromArgb(0x46, 0x82, 0xB4);
                v.Appearance.FocusedRow.ForeColor = System.Drawing.Color.White;
                v.Appearance.HideSelectionRow.BackColor = System.Drawing.Color.FromArgb(0x46, 0x82, 0xB4);
                v.Appearance.HideSelectionRow.ForeColor = System.Drawing.Color.White;
            }

            // 종목
            SetupView(gv종목);
            gv종목.OptionsView.ShowColumnHeaders = false;  // 종목만 1열이므로 헤더 불필요
            gv종목.OptionsCustomization.AllowSort = true;
            // Columns are generated from the dt종목 schema, so 종목코드 also gets a column and is hidden
            // below. A Contains filter on 종목 matches a typed fragment of either the code or the
            // name.
            gv종목.PopulateColumns(dt종목);
            foreach (GridColumn col in gv종목.Columns)
                col.OptionsFilter.AutoFilterCondition = AutoFilterCondition.Contains;
            gv종목.OptionsFilter.AllowAutoFilterConditionChange = DevExpress.Utils.DefaultBoolean.False;
            if (gv종목.Columns["종목코드"] != null) gv종목.Columns["종목코드"].Visible = false;

            // 알람 목록 (사용/종목/알람 — 열 헤더 사용)
            SetupView(gv알람);
            // gv알람 has AutoPopulateColumns off, so this loop covers only the designer columns 사용,
            // 종목 and 알람.
            foreach (GridColumn col in gv알람.Columns)
                col.OptionsFilter.AutoFilterCondition = AutoFilterCondition.Contains;
            gv알람.OptionsFilter.AllowAutoFilterConditionChange = DevExpress.Utils.DefaultBoolean.False;
        }

        private void BindEvents()
        {
            // 알람 목록 선택 → 편집에 로드
            gv알람.FocusedRowChanged += Gv알람_FocusedRowChanged;

            // 종목연동보내기 (종목선정)
            chkConnectionJmTo.CheckedChanged += (s, ev) =>
                종목연동보내기 = chkConnectionJmTo.Checked;

            // 알람 켜기/끄기
            chkAlarmOn.CheckedChanged += (s, ev) =>
            {
                // Returns early when SyncAlarmEnabled is pushing the stored value into the box.
                if (_syncingChk) return;
                GlobalSetting.AlarmEnabled = chkAlarmOn.Checked;
                GlobalSetting.SaveAlarmSetting();
                AlarmOperation.표시갱신통지(null);
            };
            // Runs after the handler is attached; the flag keeps this initial sync from saving.
            SyncAlarmEnabled();

            chk종목사용.CheckedChanged += (s, ev) =>
            {
                if (_syncingChk) return;
                if (string.IsNullOrEmpty(편집종목코드)) return;
                var a = AlarmOperation.알람찾기(편집종목코드);
                // Nothing to update if the alarm was removed after it was loaded into the editor.
                if (a == null) return;
                a.사용 = chk종목사용.Checked;
                GlobalSetting.SaveAlarmSetting();
                // Refreshes so the 사용 column shows the new ON/OFF text.
                Refresh알람();
                AlarmOperation.표시갱신통지(편집종목코드);
            };

            // 종목 더블클릭 / 엔터 → 알람 등록
            gv종목.DoubleClick += (s, ev) => 종목추가();
            gv종목.KeyDown += (s, ev) =>
            {
                // Marking the key handled stops the grid from also applying its own Enter
                // behaviour.
                if (ev.KeyCode == Keys.Return) { 종목추가(); ev.Handled = true; }
            };

            // 다른 창(비고 등)에서 알람이 등록/변경/삭제되면 목록 새로고침
            AlarmOperation.알람변경됨 += OnExternal알람변경;
            // Both events share one handler because any change needs the same full list merge.
            AlarmOperation.알람삭제됨 += OnExternal알람변경;
        }

        private void OnExternal알람변경(string 종목코드)
        {
            // These events can arrive off the UI thread; the call is posted to the UI thread and
            // re-enters this method there.
            if (InvokeRequired) { BeginInvoke((Action)(() => OnExternal알람변경(종목코드))); return; }
            Refresh알람();
        }

        private void StartRefresh()
        {
            tiRefresh = new System.Windows.Forms.Timer { Interval = 300 };
            tiRefresh.Tick += TiRefresh_Tick;
            tiRefresh.Start();
        }

        // ════════════════════════════════════════════════
        //  종목 → 알람 등록 (더블클릭/엔터)
        // ════════════════════════════════════════════════
        private void 종목추가()
        {
            var row = gv종목.GetFocusedDataRow();
            if (row == null)
            {
                XtraMessageBox.Show("종목을 선택하세요.", "알림");
                return;
            }
            string code = row["종목코드"].ToString();
            // The name falls back to empty when the code is not in jmDic.
            string name = GlobalValue.jmDic.TryGetValue(code, out var jm) ? jm.종목명 : "";

            // Registers only when no alarm exists, so adding an already registered stock just
            // selects its row.
            if (AlarmOperation.알람찾기(code) == null)
                AlarmOperation.알람등록(new AlarmSetting(code, name));

            // Rows are matched by code over visible handles, because sorting or an active filter
            // changes handle order. If the filter hides the row, nothing is focused.
            Refresh알람();
            // 추가된 종목 행 선택 + 편집
            for (int h = 0; h < gv알람.RowCount; h++)
            {
                var r = gv알람.GetDataRow(h);
                if (r != null && r["종목코드"].ToString() == code)
                {
                    gv알람.FocusedRowHandle = h;
                    // Called directly because assigning a handle equal to the current one raises
                    // no FocusedRowChanged; the handler ignores its event args.
                    Gv알람_FocusedRowChanged(gv알람, null);
                    가격입력포커스();
                    break;
                }
            }
        }

        /// <summary>등록 직후 → 가격 알람 1번을 편집 커서로</summary>
        private void 가격입력포커스()
        {
            // Does nothing while the editors are disabled, for example after 편집비우기.
            if (spin가격 == null || spin가격.Length == 0 || spin가격[0] == null || !spin가격[0].Enabled)
                return;
            spin가격[0].Focus();
            spin가격[0].SelectAll();
        }

        // ════════════════════════════════════════════════
        //  편집 패널
        // ════════════════════════════════════════════════
        private void Gv알람_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
        {
            var row = gv알람.GetFocusedDataRow();
            if (row == null) { 편집비우기(); return; }
            string code = row["종목코드"].ToString();
            string name = GlobalValue.jmDic.TryGetValue(code, out var jm) ? jm.종목명 : "";
            // A null result is allowed; 편집로드 then shows the defaults.
            편집로드(code, name, AlarmOperation.알람찾기(code));
            if (종목연동보내기)
                GlobalCurrent.종목선정(code);  // 연동 시 선택 종목 전달
        }

        private void 편집로드(string code, string name, AlarmSetting a)
        {
            편집종목코드 = code;
            편집종목명 = name;
            lbl편집종목.Text = string.IsNullOrEmpty(name) ? code : $"{code} {name}";

            _syncingChk = true;
            // With no alarm the checkbox shows checked. The flag stops this assignment from saving
            // through the chk종목사용 handler.
            try { chk종목사용.Checked = a == null || a.사용; }
            finally { _syncingChk = false; }

            for (int i = 0; i < AlarmSetting.MAX; i++)
            {
                // Non-positive stored prices are shown as 0. For example, a stored -5 appears as
                // 0, the same as an unused row.
                double v = (a != null && a.가격[i] > 0) ? a.가격[i] : 0;
                spin가격[i].Value = (decimal)v;
                // Combo index 0 is 이상 and 1 is 이하; true or a missing alarm maps to 0.
                cbo방향[i].SelectedIndex = (a == null || a.이상[i]) ? 0 : 1;
            }
            편집활성(true);
        }

        private void 편집비우기()
        {
            편집종목코드 = "";
            편집종목명 = "";
            // Shows a prompt and resets every row to price 0 and 이상, then disables the editors.
            lbl편집종목.Text = "← 종목을 추가하거나 선택하세요";
            _syncingChk = true;
            try { chk종목사용.Checked = true; }
            finally { _syncingChk = false; }
            for (int i = 0; i < AlarmSetting.MAX; i++)
            {
                spin가격[i].Value = 0;
                cbo방향[i].SelectedIndex = 0;
            }
            편집활성(false);
        }

        private void 편집활성(bool on)
        {
            for (int i = 0; i < AlarmSetting.MAX; i++)
            {
                spin가격[i].Enabled = on;
                cbo방향[i].Enabled = on;
            }
            chk종목사용.Enabled = on;
            btn저장.Enabled = on;
            btn삭제.Enabled = on;
        }

        private void Btn저장_Click(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(편집종목코드))
            {
                XtraMessageBox.Show("종목을 먼저 추가/선택하세요.", "알림");
                return;
            }
            // Prefers the current dictionary name and falls back to the name captured when the
            // editor was loaded.
            string name = GlobalValue.jmDic.TryGetValue(편집종목코드, out var jm) ? jm.종목명 : 편집종목명;
            var a = new AlarmSetting(편집종목코드, name);
            for (int i = 0; i < AlarmSetting.MAX; i++)
            {
                double v = (double)spin가격[i].Value;
                // For example, 0 stays 0, which the help text defines as "row unused". The spin
                // MinValue is 0, so negatives are also clamped here.
                a.가격[i] = v > 0 ? v : 0;        // 0 이하 → 사용 안함
                // Any index other than 1, including -1 for no selection, is stored as 이상.
                a.이상[i] = (cbo방향[i].SelectedIndex != 1);
            }
            a.사용 = chk종목사용.Checked;

            AlarmOperation.알람저장(a);
            GlobalSetting.SaveAlarmSetting();
            Refresh알람();

            // 저장 후 알람이 없으면 → 편집 해제, 첫 행 선택
            string code = 편집종목코드;
            if (AlarmOperation.알람찾기(code) == null)
            {
                편집비우기();
                if (gv알람.RowCount > 0)
                {
                    gv알람.FocusedRowHandle = 0;
                    Gv알람_FocusedRowChanged(gv알람, null);
                }
                return;
            }

            // 해당 종목 행 유지
            for (int h = 0; h < gv알람.RowCount; h++)
            {
                var row = gv알람.GetDataRow(h);
                if (row != null && row["종목코드"].ToString() == code)
                {
                    gv알람.FocusedRowHandle = h;
                    break;
                }
            }
        }

        private void Btn삭제_Click(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(편집종목코드)) return;
            // Settings are saved after removal so the deletion persists.
            AlarmOperation.알람제거(편집종목코드);
            GlobalSetting.SaveAlarmSetting();
            // After the editor is cleared and the list rebuilt, the first remaining row, if any,
            // is loaded into the editor.
            편집비우기();
            Refresh알람();
            if (gv알람.RowCount > 0)
            {
                gv알람.FocusedRowHandle = 0;
                Gv알람_FocusedRowChanged(gv알람, null);
            }
        }

        // ════════════════════════════════════════════════
        //  타이머
        // ════════════════════════════════════════════════
        private void TiRefresh_Tick(object sender, EventArgs e)
        {
            // The stock list is loaded once, on the first tick where jmDic has entries; empty
            // ticks just wait.
            if (!종목로드완료 && GlobalValue.jmDic.Count > 0)
            {
                Refresh종목();
                Refresh알람();
                종목로드완료 = true;
                // After this, only alarm events and this form's own actions refresh the alarm
                // list.
                tiRefresh.Stop();  // 종목만 1회 — 이후는 이벤트 갱신
            }
        }

        // ════════════════════════════════════════════════
        //  데이터 갱신
        // ════════════════════════════════════════════════
        private void Refresh종목()
        {
            // Grid repaint and table notifications are suspended while every row is rebuilt, then
            // resumed once.
            gv종목.BeginUpdate();
            dt종목.BeginLoadData();
            dt종목.Rows.Clear();

            foreach (var kv in GlobalValue.jmDic)
            {
                var jm = kv.Value;
                var dr = dt종목.NewRow();
                dr["종목코드"] = jm.종목코드;
                // Two spaces separate code and name, e.g. code 000001 with name ABC shows as
                // "000001  ABC".
                dr["종목"] = $"{jm.종목코드}  {jm.종목명}";
                dt종목.Rows.Add(dr);
            }

            dt종목.EndLoadData();
            gv종목.EndUpdate();
        }

        /// <summary>알람 목록 종목명 표시: 15글자 초과분 절단</summary>
        private static string 종목명표시(string name)
        {
            // Null becomes empty. A 20-character name keeps its first 15 characters, and names of
            // 15 or fewer are unchanged.
            name = name ?? "";
            return name.Length > 15 ? name.Substring(0, 15) : name;
        }

        /// <summary>
        /// Merges instead of clearing, so rows that still exist keep their position and the focused
        /// row survives the refresh.
        /// </summary>
        private void Refresh알람()
        {
            gv알람.BeginUpdate();
            dt알람.BeginLoadData();

            // 이번에 처리한 종목코드 추적 (없어진 행 제거용)
            var pickedCodes = new HashSet<string>();
            foreach (var a in AlarmOperation.Snapshot())
            {
                if (a == null || string.IsNullOrEmpty(a.종목코드)) continue;
                // The live dictionary name wins over the name stored in the alarm.
                string name = GlobalValue.jmDic.TryGetValue(a.종목코드, out var jm) ? jm.종목명 : a.종목명;
                pickedCodes.Add(a.종목코드);

                DataRow find = dt알람.Rows.Find(a.종목코드);
                if (find == null)
                {
                    find = dt알람.NewRow();
                    find["종목코드"] = a.종목코드;
                    dt알람.Rows.Add(find);
                }
                find["사용"] = a.사용 ? "ON" : "OFF";
                find["종목"] = 종목명표시(name);
                find["알람"] = a.요약();
            }

            // 알람이 없어진 종목 행 제거 (역순)
            for (int h = dt알람.Rows.Count - 1; h >= 0; h--)
            {
                string code = dt알람.Rows[h]["종목코드"].ToString();
                if (!pickedCodes.Contains(code))
                    dt알람.Rows.RemoveAt(h);
            }

            dt알람.EndLoadData();
            gv알람.EndUpdate();
        }

        /// <summary>GlobalSetting.AlarmEnabled ↔ 체크박스 (Open 시 타이밍 어긋남 방지)</summary>
        public void SyncAlarmEnabled()
        {
            // Returns quietly if called before the controls exist.
            if (chkAlarmOn == null) return;
            // InvokeRequired is only checked once the handle exists; before that the box is set
            // directly on the calling thread.
            if (IsHandleCreated && InvokeRequired)
            {
                BeginInvoke((Action)(() => SyncAlarmEnabled()));
                return;
            }
            _syncingChk = true;
            try { chkAlarmOn.Checked = GlobalSetting.AlarmEnabled; }
            finally { _syncingChk = false; }
        }

        /// <summary>
        /// 창 열기/가운데 이동 + 그 순간만 리드로 억제 후 보이기.
        /// 창을 열 때 제목줄(닫기 버튼) 깜박임 방지.
        /// </summary>
        public void Open()
        {
            SyncAlarmEnabled();
            // Reading Handle creates the window if needed. Redraw is locked during restore, show,
            // center and activate, and the finally block unlocks it even if one of these throws.
            LockWindowUpdate(this.Handle);
            try
            {
                if (WindowState == FormWindowState.Minimized)
                    WindowState = FormWindowState.Normal;
                Visible = true;
                CenterToScreen();
                Activate();
            }
            finally
            {
                LockWindowUpdate(IntPtr.Zero);
            }
        }

        // X버튼 → 숨김 (재사용)
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Only a user close is turned into hiding, so Open can show the same instance again.
            // Other close reasons fall through to a real close.
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                Visible = false;
                return;
            }
            base.OnFormClosing(e);
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // AlarmOperation events are detached on a real close so they stop calling this form.
            AlarmOperation.알람변경됨 -= OnExternal알람변경;
            AlarmOperation.알람삭제됨 -= OnExternal알람변경;
            tiRefresh?.Stop();
            tiRefresh?.Dispose();
            base.OnFormClosed(e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        // ════════════════════════════════════════════════
        //  디자이너 레이아웃
        // ════════════════════════════════════════════════
        private void InitializeComponent()
        {
            tableLayout = new TableLayoutPanel();
            panel종목 = new Panel();
            gridControl종목 = new DevExpress.XtraGrid.GridControl();
            gv종목 = new GridView();
            panelHeader종목 = new Panel();
            lbl종목 = new LabelControl();
            chkAlarmOn = new CheckEdit();
            panel알람 = new Panel();
            gridControl알람 = new DevExpress.XtraGrid.GridControl();
            gv알람 = new GridView();
            col종목 = new GridColumn();
            col알람 = new GridColumn();
            col사용 = new GridColumn();
            panelHeader알람 = new Panel();
            lbl알람 = new LabelControl();
            chkConnectionJmTo = new CheckEdit();
            panel편집 = new Panel();
            lblEditTitle = new LabelControl();
            lbl편집종목 = new LabelControl();
            chk종목사용 = new CheckEdit();
            lblColPrice = new LabelControl();
            lblColDir = new LabelControl();
            spin가격1 = new SpinEdit();
            spin가격2 = new SpinEdit();
            spin가격3 = new SpinEdit();
            spin가격4 = new SpinEdit();
            cbo방향1 = new ComboBoxEdit();
            cbo방향2 = new ComboBoxEdit();
            cbo방향3 = new ComboBoxEdit();
            cbo방향4 = new ComboBoxEdit();
            btn저장 = new SimpleButton();
            btn삭제 = new SimpleButton();
            lblEditHelp = new LabelControl();
            tableLayout.SuspendLayout();
            panel종목.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)gridControl종목).BeginInit();
            ((System.ComponentModel.ISupportInitialize)gv종목).BeginInit();
            panelHeader종목.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)chkAlarmOn.Properties).BeginInit();
            panel알람.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)gridControl알람).BeginInit();
            ((System.ComponentModel.ISupportInitialize)gv알람).BeginInit();
            panelHeader알람.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)chkConnectionJmTo.Properties).BeginInit();
            panel편집.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)chk종목사용.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)spin가격1.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)spin가격2.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)spin가격3.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)spin가격4.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)cbo방향1.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)cbo방향2.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)cbo방향3.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)cbo방향4.Properties).BeginInit();
            SuspendLayout();
            //
            // tableLayout
            //
            tableLayout.ColumnCount = 3;
            tableLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 27.95591F));
            tableLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 44.98998F));
            tableLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 27F));
            tableLayout.Controls.Add(panel종목, 0, 0);
            tableLayout.Controls.Add(panel알람, 1, 0);
            tableLayout.Controls.Add(panel편집, 2, 0);
            tableLayout.Dock = DockStyle.Fill;
            tableLayout.Location = new System.Drawing.Point(0, 0);
            tableLayout.Name = "tableLayout";
            tableLayout.RowCount = 1;
            tableLayout.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tableLayout.Size = new System.Drawing.Size(998, 758);
            tableLayout.TabIndex = 0;
            //
            // panel종목
            //
            panel종목.Controls.Add(gridControl종목);
            panel종목.Controls.Add(panelHeader종목);
            panel종목.Dock = DockStyle.Fill;
            panel종목.Location = new System.Drawing.Point(3, 3);
            panel종목.Name = "panel종목";
            panel종목.Size = new System.Drawing.Size(273, 752);
            panel종목.TabIndex = 0;
            //
            // gridControl종목
            //
            gridControl종목.Dock = DockStyle.Fill;
            gridControl종목.Location = new System.Drawing.Point(0, 22);
            gridControl종목.MainView = gv종목;
            gridControl종목.Name = "gridControl종목";
            gridControl종목.Size = new System.Drawing.Size(273, 730);
            gridControl종목.TabIndex = 0;
            gridControl종목.ViewCollection.AddRange(new BaseView[] { gv종목 });
            //
            // gv종목
            //
            gv종목.DetailHeight = 379;
            gv종목.GridControl = gridControl종목;
            gv종목.Name = "gv종목";
            gv종목.OptionsView.ShowGroupPanel = false;
            //
            // panelHeader종목
            //
            panelHeader종목.Controls.Add(lbl종목);
            panelHeader종목.Controls.Add(chkAlarmOn);
            panelHeader종목.Dock = DockStyle.Top;
            panelHeader종목.Location = new System.Drawing.Point(0, 0);
            panelHeader종목.Name = "panelHeader종목";
            panelHeader종목.Size = new System.Drawing.Size(273, 22);
            panelHeader종목.TabIndex = 1;
            //
            // lbl종목
            //
            lbl종목.Appearance.Font = new System.Drawing.Font("굴림", 9F, System.Drawing.FontStyle.Bold);
            lbl종목.Appearance.Options.UseFont = true;
            lbl종목.AutoSizeMode = LabelAutoSizeMode.None;
            lbl종목.Dock = DockStyle.Fill;
            lbl종목.Location = new System.Drawing.Point(0, 0);
            lbl종목.Name = "lbl종목";
            lbl종목.Size = new System.Drawing.Size(193, 22);
            lbl종목.TabIndex = 0;
            lbl종목.Text = "종목(더블클릭/엔터)";
            //
            // chkAlarmOn
            //
            chkAlarmOn.Dock = DockStyle.Right;
            chkAlarmOn.Location = new System.Drawing.Point(193, 0);
            chkAlarmOn.Name = "chkAlarmOn";
            chkAlarmOn.Properties.Caption = "알람켜기";
            chkAlarmOn.Size = new System.Drawing.Size(80, 22);
            chkAlarmOn.TabIndex = 1;
            //
            // panel알람
            //
            panel알람.Controls.Add(gridControl알람);
            panel알람.Controls.Add(panelHeader알람);
            panel알람.Dock = DockStyle.Fill;
            panel알람.Location = new System.Drawing.Point(282, 3);
            panel알람.Name = "panel알람";
            panel알람.Size = new System.Drawing.Size(443, 752);
            panel알람.TabIndex = 1;
            //
            // gridControl알람
            //
            gridControl알람.Dock = DockStyle.Fill;
            gridControl알람.Location = new System.Drawing.Point(0, 22);
            gridControl알람.MainView = gv알람;
            gridControl알람.Name = "gridControl알람";
            gridControl알람.Size = new System.Drawing.Size(443, 730);
            gridControl알람.TabIndex = 0;
            gridControl알람.ViewCollection.AddRange(new BaseView[] { gv알람 });
            //
            // gv알람
            //
            gv알람.Columns.AddRange(new GridColumn[] { col사용, col종목, col알람 });
            gv알람.DetailHeight = 379;
            gv알람.GridControl = gridControl알람;
            gv알람.Name = "gv알람";
            gv알람.OptionsBehavior.AutoPopulateColumns = false;
            gv알람.OptionsView.ShowGroupPanel = false;
            //
            // col사용
            //
            col사용.Caption = "사용";
            col사용.FieldName = "사용";
            col사용.Name = "col사용";
            col사용.Visible = true;
            col사용.VisibleIndex = 0;
            col사용.Width = 44;
            //
            // col종목
            //
            col종목.Caption = "종목";
            col종목.FieldName = "종목";
            col종목.Name = "col종목";
            col종목.Visible = true;
            col종목.VisibleIndex = 1;
            col종목.Width = 120;
            //
            // col알람
            //
            col알람.Caption = "알람";
            col알람.FieldName = "알람";
            col알람.Name = "col알람";
            col알람.Visible = true;
            col알람.VisibleIndex = 2;
            col알람.Width = 220;
            //
            // panelHeader알람
            //
            panelHeader알람.Controls.Add(lbl알람);
            panelHeader알람.Controls.Add(chkConnectionJmTo);
            panelHeader알람.Dock = DockStyle.Top;
            panelHeader알람.Location = new System.Drawing.Point(0, 0);
            panelHeader알람.Name = "panelHeader알람";
            panelHeader알람.Size = new System.Drawing.Size(443, 22);
            panelHeader알람.TabIndex = 1;
            //
            // lbl알람
            //
            lbl알람.Appearance.Font = new System.Drawing.Font("굴림", 9F, System.Drawing.FontStyle.Bold);
            lbl알람.Appearance.ForeColor = System.Drawing.Color.MediumOrchid;
            lbl알람.Appearance.Options.UseFont = true;
            lbl알람.Appearance.Options.UseForeColor = true;
            lbl알람.AutoSizeMode = LabelAutoSizeMode.None;
            lbl알람.Dock = DockStyle.Fill;
            lbl알람.Location = new System.Drawing.Point(0, 0);
            lbl알람.Name = "lbl알람";
            lbl알람.Size = new System.Drawing.Size(391, 22);
            lbl알람.TabIndex = 0;
            lbl알람.Text = "알람 목록";
            //
            // chkConnectionJmTo
            //
            chkConnectionJmTo.Dock = DockStyle.Right;
            chkConnectionJmTo.EditValue = true;
            chkConnectionJmTo.Location = new System.Drawing.Point(391, 0);
            chkConnectionJmTo.Name = "chkConnectionJmTo";
            chkConnectionJmTo.Properties.Caption = "연동";
            chkConnectionJmTo.Size = new System.Drawing.Size(52, 22);
            chkConnectionJmTo.TabIndex = 1;
            //
            // panel편집
            //
            panel편집.AutoScroll = true;
            panel편집.Controls.Add(lblEditTitle);
            panel편집.Controls.Add(lbl편집종목);
            panel편집.Controls.Add(chk종목사용);
            panel편집.Controls.Add(lblColPrice);
            panel편집.Controls.Add(lblColDir);
            panel편집.Controls.Add(spin가격1);
            panel편집.Controls.Add(cbo방향1);
            panel편집.Controls.Add(spin가격2);
            panel편집.Controls.Add(cbo방향2);
            panel편집.Controls.Add(spin가격3);
            panel편집.Controls.Add(cbo방향3);
            panel편집.Controls.Add(spin가격4);
            panel편집.Controls.Add(cbo방향4);
            panel편집.Controls.Add(btn저장);
            panel편집.Controls.Add(btn삭제);
            panel편집.Controls.Add(lblEditHelp);
            panel편집.Dock = DockStyle.Fill;
            panel편집.Location = new System.Drawing.Point(731, 3);
            panel편집.Name = "panel편집";
            panel편집.Size = new System.Drawing.Size(264, 752);
            panel편집.TabIndex = 2;
            //
            // lblEditTitle
            //
            lblEditTitle.Appearance.Font = new System.Drawing.Font("굴림", 9F, System.Drawing.FontStyle.Bold);
            lblEditTitle.Appearance.Options.UseFont = true;
            lblEditTitle.AutoSizeMode = LabelAutoSizeMode.None;
            lblEditTitle.Location = new System.Drawing.Point(8, 8);
            lblEditTitle.Name = "lblEditTitle";
            lblEditTitle.Size = new System.Drawing.Size(244, 18);
            lblEditTitle.TabIndex = 0;
            lblEditTitle.Text = "가격 알람 (최대 4개)";
            //
            // lbl편집종목
            //
            lbl편집종목.Appearance.Font = new System.Drawing.Font("굴림", 10F);
            lbl편집종목.Appearance.ForeColor = System.Drawing.Color.Yellow;
            lbl편집종목.Appearance.Options.UseFont = true;
            lbl편집종목.Appearance.Options.UseForeColor = true;
            lbl편집종목.AutoSizeMode = LabelAutoSizeMode.None;
            lbl편집종목.Location = new System.Drawing.Point(8, 30);
            lbl편집종목.Name = "lbl편집종목";
            lbl편집종목.Size = new System.Drawing.Size(244, 20);
            lbl편집종목.TabIndex = 1;
            //
            // chk종목사용
            //
            chk종목사용.Location = new System.Drawing.Point(8, 54);
            chk종목사용.Name = "chk종목사용";
            chk종목사용.Properties.Caption = "이 종목 알람 사용";
            chk종목사용.Size = new System.Drawing.Size(180, 20);
            chk종목사용.TabIndex = 2;
            //
            // lblColPrice
            //
            lblColPrice.AutoSizeMode = LabelAutoSizeMode.None;
            lblColPrice.Location = new System.Drawing.Point(8, 80);
            lblColPrice.Name = "lblColPrice";
            lblColPrice.Size = new System.Drawing.Size(150, 16);
            lblColPrice.TabIndex = 3;
            lblColPrice.Text = "가격";
            //
            // lblColDir
            //
            lblColDir.AutoSizeMode = LabelAutoSizeMode.None;
            lblColDir.Location = new System.Drawing.Point(164, 80);
            lblColDir.Name = "lblColDir";
            lblColDir.Size = new System.Drawing.Size(84, 16);
            lblColDir.TabIndex = 4;
            lblColDir.Text = "조건";
            //
            // spin가격1
            //
            spin가격1.Location = new System.Drawing.Point(8, 98);
            spin가격1.Name = "spin가격1";
            spin가격1.Properties.DisplayFormat.FormatString = "n0";
            spin가격1.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            spin가격1.Properties.EditFormat.FormatString = "n0";
            spin가격1.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            spin가격1.Properties.Increment = new decimal(100);
            spin가격1.Properties.IsFloatValue = false;
            spin가격1.Properties.Mask.EditMask = "N0";
            spin가격1.Properties.MaxValue = new decimal(1000000000);
            spin가격1.Properties.MinValue = decimal.Zero;
            spin가격1.Size = new System.Drawing.Size(150, 22);
            spin가격1.TabIndex = 5;
            //
            // spin가격2
            //
            spin가격2.Location = new System.Drawing.Point(8, 128);
            spin가격2.Name = "spin가격2";
            spin가격2.Properties.DisplayFormat.FormatString = "n0";
            spin가격2.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            spin가격2.Properties.EditFormat.FormatString = "n0";
            spin가격2.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            spin가격2.Properties.Increment = new decimal(100);
            spin가격2.Properties.IsFloatValue = false;
            spin가격2.Properties.Mask.EditMask = "N0";
            spin가격2.Properties.MaxValue = new decimal(1000000000);
            spin가격2.Properties.MinValue = decimal.Zero;
            spin가격2.Size = new System.Drawing.Size(150, 22);
            spin가격2.TabIndex = 7;
            //
            // spin가격3
            //
            spin가격3.Location = new System.Drawing.Point(8, 158);
            spin가격3.Name = "spin가격3";
            spin가격3.Properties.DisplayFormat.FormatString = "n0";
            spin가격3.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            spin가격3.Properties.EditFormat.FormatString = "n0";
            spin가격3.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            spin가격3.Properties.Increment = new decimal(100);
            spin가격3.Properties.IsFloatValue = false;
            spin가격3.Properties.Mask.EditMask = "N0";
            spin가격3.Properties.MaxValue = new decimal(1000000000);
            spin가격3.Properties.MinValue = decimal.Zero;
            spin가격3.Size = new System.Drawing.Size(150, 22);
            spin가격3.TabIndex = 9;
            //
            // spin가격4
            //
            spin가격4.Location = new System.Drawing.Point(8, 188);
            spin가격4.Name = "spin가격4";
            spin가격4.Properties.DisplayFormat.FormatString = "n0";
            spin가격4.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            spin가격4.Properties.EditFormat.FormatString = "n0";
            spin가격4.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            spin가격4.Properties.Increment = new decimal(100);
            spin가격4.Properties.IsFloatValue = false;
            spin가격4.Properties.Mask.EditMask = "N0";
            spin가격4.Properties.MaxValue = new decimal(1000000000);
            spin가격4.Properties.MinValue = decimal.Zero;
            spin가격4.Size = new System.Drawing.Size(150, 22);
            spin가격4.TabIndex = 11;
            //
            // cbo방향1
            //
            cbo방향1.EditValue = "이상";
            cbo방향1.Location = new System.Drawing.Point(164, 98);
            cbo방향1.Name = "cbo방향1";
            cbo방향1.Properties.Items.AddRange(new object[] { "이상", "이하" });
            cbo방향1.Properties.TextEditStyle = TextEditStyles.DisableTextEditor;
            cbo방향1.Size = new System.Drawing.Size(84, 22);
            cbo방향1.TabIndex = 6;
            //
            // cbo방향2
            //
            cbo방향2.EditValue = "이상";
            cbo방향2.Location = new System.Drawing.Point(164, 128);
            cbo방향2.Name = "cbo방향2";
            cbo방향2.Properties.Items.AddRange(new object[] { "이상", "이하" });
            cbo방향2.Properties.TextEditStyle = TextEditStyles.DisableTextEditor;
            cbo방향2.Size = new System.Drawing.Size(84, 22);
            cbo방향2.TabIndex = 8;
            //
            // cbo방향3
            //
            cbo방향3.EditValue = "이상";
            cbo방향3.Location = new System.Drawing.Point(164, 158);
            cbo방향3.Name = "cbo방향3";
            cbo방향3.Properties.Items.AddRange(new object[] { "이상", "이하" });
            cbo방향3.Properties.TextEditStyle = TextEditStyles.DisableTextEditor;
            cbo방향3.Size = new System.Drawing.Size(84, 22);
            cbo방향3.TabIndex = 10;
            //
            // cbo방향4
            //
            cbo방향4.EditValue = "이상";
            cbo방향4.Location = new System.Drawing.Point(164, 188);
            cbo방향4.Name = "cbo방향4";
            cbo방향4.Properties.Items.AddRange(new object[] { "이상", "이하" });
            cbo방향4.Properties.TextEditStyle = TextEditStyles.DisableTextEditor;
            cbo방향4.Size = new System.Drawing.Size(84, 22);
            cbo방향4.TabIndex = 12;
            //
            // btn저장
            //
            btn저장.Location = new System.Drawing.Point(8, 224);
            btn저장.Name = "btn저장";
            btn저장.Size = new System.Drawing.Size(118, 30);
            btn저장.TabIndex = 13;
            btn저장.Text = "저장";
            //
            // btn삭제
            //
            btn삭제.Location = new System.Drawing.Point(130, 224);
            btn삭제.Name = "btn삭제";
            btn삭제.Size = new System.Drawing.Size(118, 30);
            btn삭제.TabIndex = 14;
            btn삭제.Text = "삭제";
            //
            // lblEditHelp
            //
            lblEditHelp.Appearance.ForeColor = System.Drawing.Color.Gray;
            lblEditHelp.Appearance.Options.UseForeColor = true;
            lblEditHelp.AutoSizeMode = LabelAutoSizeMode.None;
            lblEditHelp.Location = new System.Drawing.Point(8, 264);
            lblEditHelp.Name = "lblEditHelp";
            lblEditHelp.Size = new System.Drawing.Size(244, 60);
            lblEditHelp.TabIndex = 15;
            lblEditHelp.Text = "* 체결가가 기준선을 돌파할 때 1회 텔레그램 알림\r\n* 가격 0 = 해당 줄 사용 안 함\r\n* '이 종목 알람 사용'을 끄면 값은 유지하고 알림만 끔\r\n* 봇 토큰/채널명은 'API/알림 설정'에서";
            //
            // FrmAlarm
            //
            AutoScaleDimensions = new System.Drawing.SizeF(8F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(998, 758);
            Controls.Add(tableLayout);
            DoubleBuffered = true;
            MaximizeBox = false;
            Name = "FrmAlarm";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "알람설정";
            tableLayout.ResumeLayout(false);
            panel종목.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)gridControl종목).EndInit();
            ((System.ComponentModel.ISupportInitialize)gv종목).EndInit();
            panelHeader종목.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)chkAlarmOn.Properties).EndInit();
            panel알람.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)gridControl알람).EndInit();
            ((System.ComponentModel.ISupportInitialize)gv알람).EndInit();
            panelHeader알람.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)chkConnectionJmTo.Properties).EndInit();
            panel편집.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)chk종목사용.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)spin가격1.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)spin가격2.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)spin가격3.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)spin가격4.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)cbo방향1.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)cbo방향2.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)cbo방향3.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)cbo방향4.Properties).EndInit();
            ResumeLayout(false);
        }
    }
}
