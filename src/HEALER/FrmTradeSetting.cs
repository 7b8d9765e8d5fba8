/*
 * Shows two grids bound to DataTables: a 종목 list built from GlobalValue.jmDic and a 매매설정 list
 * built from TradingOperation, plus the ucEdit panel that edits the focused setting. A 300 ms
 * timer waits until jmDic has entries, loads both tables once and stops. After that the settings
 * grid is reloaded only on add, edit-complete, delete, or the change and delete events raised by
 * TradingOperation. Focusing a settings row loads it into ucEdit and, while the 연동 check box is
 * on, passes the code to GlobalCurrent.종목선정. A user close hides the form instead of disposing it,
 * so Open can show the same instance again.
 */
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using HEALER.Properties;

namespace HEALER
{
    public partial class FrmTradeSetting : XtraForm
    {
        /// <summary>
        /// Follows chkConnectionJmTo, whose designer EditValue is true. When it is false, focusing
        /// a settings row no longer calls GlobalCurrent.종목선정.
        /// </summary>
        private bool 종목연동보내기 = true;
        /// <summary>
        /// Runs only until the 종목 data first appears, then stops itself in TiRefresh_Tick.
        /// </summary>
        private Timer tiRefresh;
        /// <summary>
        /// Keyed on 종목코드 by InitDataTables; its 종목 column holds code and name together for display
        /// and filtering.
        /// </summary>
        private DataTable dt종목;
        /// <summary>
        /// Its primary key on 종목코드 lets Refresh매매설정 use Rows.Find to update rows in place.
        /// </summary>
        private DataTable dt매매설정;
        /// <summary>
        /// Created on first use from the first ON cell's font and reused for every later ON cell,
        /// so painting does not allocate a font per cell.
        /// </summary>
        private Font _boldCellFont;
        /// <summary>
        /// Set after the first load so TiRefresh_Tick loads only once.
        /// </summary>
        private bool 종목로드완료;

        /// <summary>현재 수정 폼에서 선택 중인 종목코드(외부 갱신 시 동일 종목 재로드용).</summary>
        private string 수정종목코드 = "";

        public FrmTradeSetting()
        {
            // The tables must exist before BindGrids assigns DataSource and calls PopulateColumns.
            // The handlers are wired before the timer starts so the first load can already use
            // them.
            InitializeComponent();
            if (Broker.Current != null)
            {
                this.Text = this.Text + "  " + Broker.Current.BrokerName;
            }
            this.DoubleBuffered = true;
            InitDataTables();
            BindGrids();
            BindEvents();
            StartRefresh();
            ApplyDoubleBuffer();
            GlobalSetting.ApplyGridColumnMenuAll(this);
            ucEdit.Hide닫기버튼();
        }

        /// <summary>
        /// DoubleBuffered is protected on Control, so reflection sets it on controls this form does
        /// not own as subclasses. The null-conditional skips the call if the property is not found.
        /// </summary>
        private static void SetDoubleBuffered(Control c)
        {
            typeof(Control).GetProperty("DoubleBuffered", BindingFlags.Instance | BindingFlags.NonPublic)
                ?.SetValue(c, true, null);
        }

        private void ApplyDoubleBuffer()
        {
            SetDoubleBuffered(tableLayout);
            SetDoubleBuffered(panel종목);
            SetDoubleBuffered(gridControl종목);
            SetDoubleBuffered(panel매매설정);
            SetDoubleBuffered(gridControl매매설정);
            SetDoubleBuffered(ucEdit);
        }

        /// <summary>
        /// Win32 call that stops painting of one window; passing IntPtr.Zero releases the lock.
        /// Used only by Open.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern bool LockWindowUpdate(IntPtr hWnd);

        #region ====== 초기화 ======

        private void InitDataTables()
        {
            dt종목 = new DataTable();
            dt종목.Columns.Add("종목코드", typeof(string));
            dt종목.Columns.Add("종목", typeof(string));
            dt종목.PrimaryKey = new[] { dt종목.Columns["종목코드"] };

            dt매매설정 = new DataTable();
            dt매매설정.Columns.Add("종목코드", typeof(string));
            dt매매설정.Columns.Add("종목", typeof(string));
            dt매매설정.Columns.Add("예약매수", typeof(string));
            dt매매설정.Columns.Add("익절", typeof(string));
            dt매매설정.Columns.Add("손절", typeof(string));
            dt매매설정.PrimaryKey = new[] { dt매매설정.Columns["종목코드"] };
        }

        /// <summary>
        /// PopulateColumns creates one column per DataTable column, so the name lookups below
        /// depend on InitDataTables. Each null check skips formatting for a column that is absent.
        /// </summary>
        private void BindGrids()
        {
            gridControl종목.DataSource = dt종목;
            gridControl매매설정.DataSource = dt매매설정;

            gv종목.OptionsView.ShowGroupPanel = false;
            gv종목.OptionsView.ShowIndicator = false;
            gv종목.OptionsView.ShowAutoFilterRow = true;
            // The 종목 grid hides its column headers but keeps the auto-filter row, which works as
            // the search box.
            gv종목.OptionsView.ShowColumnHeaders = false;
            gv종목.OptionsCustomization.AllowFilter = false;
            gv종목.OptionsCustomization.AllowSort = true;
            gv종목.OptionsCustomization.AllowColumnMoving = false;
            gv종목.OptionsBehavior.Editable = false;
            gv종목.OptionsSelection.EnableAppearanceFocusedCell = false;
            gv종목.FocusRectStyle = DrawFocusRectStyle.RowFocus;

            // 행 높이 20px 고정
            gv종목.RowHeight = 20;
            gv종목.ColumnPanelRowHeight = 20;
            // Keeps the auto-filter row at the same 20 px height as the data rows.
            gv종목.CalcRowHeight += (s, ev) =>
            {
                if (ev.RowHandle == GridControl.AutoFilterRowHandle)
                    ev.RowHeight = 20;
            };

            // 포커스(선택) 행 색상: 스틸블루 + 흰색 (비활성 시에도 유지)
            gv종목.Appearance.FocusedRow.BackColor = Color.FromArgb(70, 130, 180);
            gv종목.Appearance.FocusedRow.ForeColor = Color.White;
            gv종목.Appearance.HideSelectionRow.BackColor = Color.FromArgb(70, 130, 180);
            gv종목.Appearance.HideSelectionRow.ForeColor = Color.White;

            gv종목.PopulateColumns(dt종목);

            foreach (GridColumn col in gv종목.Columns)
            {
                // With Contains, typing part of a code or part of a name matches, because the
                // visible 종목 column holds both. Blocking condition changes keeps users from
                // switching to another match mode.
                col.OptionsFilter.AutoFilterCondition = DevExpress.XtraGrid.Columns.AutoFilterCondition.Contains;
            }
            gv종목.OptionsFilter.AllowAutoFilterConditionChange = DevExpress.Utils.DefaultBoolean.False;

            if (gv종목.Columns["종목코드"] != null)
            {
                gv종목.Columns["종목코드"].Visible = false;
            }

            gv매매설정.OptionsView.ShowGroupPanel = false;
            gv매매설정.OptionsView.ShowIndicator = false;
            gv매매설정.OptionsView.ShowAutoFilterRow = true;
            gv매매설정.OptionsCustomization.AllowFilter = false;
            gv매매설정.OptionsCustomization.AllowSort = true;
            gv매매설정.OptionsCustomization.AllowColumnMoving = false;
            gv매매설정.OptionsBehavior.Editable = false;

            // 행 높이 20px 고정
            gv매매설정.RowHeight = 20;
            gv매매설정.ColumnPanelRowHeight = 20;
            gv매매설정.CalcRowHeight += (s, ev) =>
            {
                if (ev.RowHandle == GridControl.AutoFilterRowHandle)
                    ev.RowHeight = 20;
            };
            gv매매설정.OptionsSelection.EnableAppearanceFocusedCell = false;
            gv매매설정.FocusRectStyle = DrawFocusRectStyle.RowFocus;

            // 포커스(선택) 행 색상: 스틸블루 + 흰색 (비활성 시에도 유지)
            gv매매설정.Appearance.FocusedRow.BackColor = Color.FromArgb(70, 130, 180);
            gv매매설정.Appearance.FocusedRow.ForeColor = Color.White;
            gv매매설정.Appearance.HideSelectionRow.BackColor = Color.FromArgb(70, 130, 180);
            gv매매설정.Appearance.HideSelectionRow.ForeColor = Color.White;

            gv매매설정.PopulateColumns(dt매매설정);
            if (gv매매설정.Columns["종목코드"] != null)
            {
                gv매매설정.Columns["종목코드"].Visible = false;
            }

            // 컬럼별 자동 필터 조건 'Contains' 고정, 조건 변경 메뉴 숨김
            foreach (GridColumn col in gv매매설정.Columns)
            {
                col.OptionsFilter.AutoFilterCondition = DevExpress.XtraGrid.Columns.AutoFilterCondition.Contains;
            }
            gv매매설정.OptionsFilter.AllowAutoFilterConditionChange = DevExpress.Utils.DefaultBoolean.False;

            // Highlights ON cells in the three switch columns; see Gv매매설정_RowCellStyle.
            gv매매설정.RowCellStyle += Gv매매설정_RowCellStyle;

            // 컬럼 폭 고정
            if (gv매매설정.Columns["종목"] != null)
            {
                gv매매설정.Columns["종목"].Width = 150;
            }

            if (gv매매설정.Columns["예약매수"] != null)
            {
                gv매매설정.Columns["예약매수"].Width = 60;
            }

            if (gv매매설정.Columns["익절"] != null)
            {
                gv매매설정.Columns["익절"].Width = 60;
            }

            if (gv매매설정.Columns["손절"] != null)
            {
                gv매매설정.Columns["손절"].Width = 60;
            }
        }

        private void BindEvents()
        {
            gv매매설정.FocusedRowChanged += Gv매매설정_FocusedRowChanged;
            chkConnectionJmTo.CheckedChanged += (s, ev) => { 종목연동보내기 = chkConnectionJmTo.Checked; };
            gv종목.DoubleClick += (s, ev) => 종목추가();
            gv종목.KeyDown += (s, ev) =>
            {
                if (ev.KeyCode == Keys.Enter)
                {
                    종목추가();
                    ev.Handled = true;
                }
            };

            // The editor reports the code it saved. The grid is reloaded, and the chart is
            // refreshed only if it currently shows that code.
            ucEdit.완료Clicked += (code) =>
            {
                // 수정 완료 시점에 그리드와 차트 정보를 한 번 갱신한다.
                Refresh매매설정();
                Refresh차트매매설정(code);
            };

            ucEdit.삭제Clicked += (code) =>
            {
                // 삭제 후 차트/그리드를 한 번만 갱신.
                TradingOperation.매매설정제거(code);
                // Clearing 수정종목코드 means later external events for the removed code will not reload
                // it into the editor.
                ucEdit.Clear();
                수정종목코드 = "";

                Refresh매매설정();
                Refresh차트매매설정(code);

                // The handler is called directly because setting FocusedRowHandle to a row that is
                // already focused raises no change event, and the editor would stay empty.
                if (gv매매설정.RowCount > 0)
                {
                    gv매매설정.FocusedRowHandle = 0;
                    Gv매매설정_FocusedRowChanged(gv매매설정, null);
                }
            };

            // Detached again in OnFormClosed.
            TradingOperation.매매설정변경됨 += OnExternal매매설정변경;
            TradingOperation.매매설정삭제됨 += OnExternal매매설정변경;
        }

        /// <summary>
        /// These events may arrive on another thread. BeginInvoke queues the same call on the UI
        /// thread and returns at once, so the grid is only touched on the UI thread.
        /// </summary>
        private void OnExternal매매설정변경(string 종목코드)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new Action(() => OnExternal매매설정변경(종목코드)));
                return;
            }

            Refresh매매설정();

            // 수정창이 이 종목을 편집 중이면 최신 값으로 다시 로드(덮어쓰기 방지)
            if (수정종목코드 == 종목코드)
            {
                // The reload goes through Gv매매설정_FocusedRowChanged, which reads the currently
                // focused grid row, not 종목코드. If the setting no longer exists, the editor is
                // emptied instead.
                var setting = TradingOperation.매매설정찾기(종목코드);
                if (setting != null) Gv매매설정_FocusedRowChanged(null, null);
                else ucEdit.Clear();
            }
        }
        #endregion
        #region ====== 새로고침 타이머 ======

        private void StartRefresh()
        {
            tiRefresh = new Timer { Interval = 300 };
            tiRefresh.Tick += TiRefresh_Tick;
            tiRefresh.Start();
        }

        #endregion

        #region ====== 이벤트 핸들러 ======

        /// <summary>
        /// Registers the focused 종목 as a new 매매설정, refreshes the grid and chart, then focuses the
        /// new row so its values load into ucEdit.
        /// </summary>
        private void 종목추가()
        {
            DataRow row = gv종목.GetFocusedDataRow();
            if (row == null)
            {
                XtraMessageBox.Show("종목을 선택하세요.", "알림");
                return;
            }

            string 종목코드 = row["종목코드"].ToString();
            // A code that already has a setting is rejected, so each code has at most one setting.
            if (TradingOperation.매매설정찾기(종목코드) != null)
            {
                XtraMessageBox.Show("이미 등록된 종목입니다.", "알림");
                return;
            }

            JM jm;
            // If the code is not in jmDic, nothing happens and no message is shown.
            if (GlobalValue.jmDic.TryGetValue(종목코드, out jm))
            {
                TradingOperation.매매설정추가(new 매매설정(jm));
                Refresh매매설정();
                Refresh차트매매설정(종목코드);

                // This is a linear scan over the visible row handles, which follow the current
                // sort and filter. If the auto-filter hides the new row, focus does not move.
                for (int i = 0; i < gv매매설정.RowCount; i++)
                {
                    DataRow settingRow = gv매매설정.GetDataRow(i);
                    if (settingRow != null && settingRow["종목코드"].ToString() == 종목코드)
                    {
                        gv매매설정.FocusedRowHandle = i;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Both arguments are ignored, which is why other code calls this with null arguments. It
        /// clears the editor when no row is focused or the setting was removed.
        /// </summary>
        private void Gv매매설정_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
        {
            DataRow row = gv매매설정.GetFocusedDataRow();
            if (row == null)
            {
                ucEdit.Clear();
                return;
            }

            string 종목코드 = row["종목코드"].ToString();
            매매설정 setting = TradingOperation.매매설정찾기(종목코드);
            if (setting == null)
            {
                ucEdit.Clear();
                return;
            }

            // Remembered so OnExternal매매설정변경 knows which code the editor holds.
            수정종목코드 = 종목코드;
            ucEdit.Load매매설정(setting);
            if (종목연동보내기) GlobalCurrent.종목선정(종목코드);
        }

        /// <summary>현재 차트에 표시중인 종목이면 매매설정 정보만 즉시 갱신.</summary>
        private void Refresh차트매매설정(string code)
        {
            // Runs only when the owner is a FrmMain whose chart currently shows this code;
            // otherwise it does nothing.
            var frmMain = this.Owner as FrmMain;
            if (frmMain != null && frmMain.uct != null && frmMain.uct.currentJmCode == code)
            {
                frmMain.uct.Refresh매매설정정보(code);
            }
        }

        /// <summary>
        /// Any switch cell whose text starts with "ON", which covers both "ON" and "ON신용", is drawn
        /// in bold DodgerBlue. "OFF" cells keep the default look.
        /// </summary>
        private void Gv매매설정_RowCellStyle(object sender, RowCellStyleEventArgs e)
        {
            GridView gv = sender as GridView;
            if (gv == null)
            {
                return;
            }

            string fieldName = e.Column.FieldName;
            if (fieldName == "예약매수" || fieldName == "익절" || fieldName == "손절")
            {
                object value = gv.GetRowCellValue(e.RowHandle, e.Column);
                if (value != null && value.ToString().StartsWith("ON"))
                {
                    if (_boldCellFont == null)
                    {
                        _boldCellFont = new Font(e.Appearance.Font, FontStyle.Bold);
                    }
                    e.Appearance.Font = _boldCellFont;
                    e.Appearance.ForeColor = Color.DodgerBlue;
                }
            }
        }

        /// <summary>
        /// Does nothing until jmDic has entries. The first tick that sees data loads both grids and
        /// stops the timer, so the 종목 list never reloads after that.
        /// </summary>
        private void TiRefresh_Tick(object sender, EventArgs e)
        {
            // 종목 그리드: 최초 1회만 로드 (변하지 않는 데이터)
            if (!종목로드완료 && GlobalValue.jmDic.Count > 0)
            {
                Refresh종목();
                Refresh매매설정();
                종목로드완료 = true;
                tiRefresh.Stop();
            }
        }

        /// <summary>장가동 여부와 무관하게 최초 1회 로드.</summary>
        private void Refresh종목()
        {
            // BeginUpdate stops grid repaints and BeginLoadData stops table notifications while
            // the rows are rebuilt.
            gv종목.BeginUpdate();
            dt종목.BeginLoadData();
            // The table is cleared and fully rebuilt from jmDic.
            dt종목.Rows.Clear();

            foreach (KeyValuePair<string, JM> kvp in GlobalValue.jmDic)
            {
                JM jm = kvp.Value;
                DataRow row = dt종목.NewRow();
                row["종목코드"] = jm.종목코드;
                // Code and name are joined with two spaces; for code X and name Y the cell reads
                // "X  Y". The settings grid joins them with one space.
                row["종목"] = jm.종목코드 + "  " + jm.종목명;
                dt종목.Rows.Add(row);
            }

            dt종목.EndLoadData();
            gv종목.EndUpdate();
        }

        /// <summary>
        /// Merges a snapshot into the table instead of clearing it. Rows are found by key and
        /// updated, new codes are appended, then rows whose code is absent from the snapshot are
        /// removed.
        /// </summary>
        private void Refresh매매설정()
        {
            gv매매설정.BeginUpdate();
            dt매매설정.BeginLoadData();

            HashSet<string> currentCodes = new HashSet<string>();
            foreach (매매설정 setting in TradingOperation.Snapshot매매설정())
            {
                // A null setting, or one without jm, adds no code to currentCodes, so any existing
                // row for it is removed below.
                if (setting?.jm == null)
                {
                    continue;
                }

                string code = setting.jm.종목코드;
                currentCodes.Add(code);

                DataRow row = dt매매설정.Rows.Find(code);
                if (row == null)
                {
                    row = dt매매설정.NewRow();
                    row["종목코드"] = code;
                    dt매매설정.Rows.Add(row);
                }

                row["종목"] = code + " " + setting.jm.종목명;

                // Needs the switch on plus a positive amount and price. For example, switch on
                // with amount 100000 and 예약매수호가 0 shows "OFF".
                bool 예약매수ON = setting.예약매수스위치 && setting.예약매수금액 > 0 && setting.예약매수호가 > 0;
                row["예약매수"] = 예약매수ON ? (setting.신용매수스위치 ? "ON신용" : "ON") : "OFF";

                // 익절 is ON only if its switch is set and at least one of the five rates is above
                // zero.
                bool 익절설정있음 = setting.익절실행수익률1 > 0
                                 || setting.익절실행수익률2 > 0
                                 || setting.익절실행수익률3 > 0
                                 || setting.익절실행수익률4 > 0
                                 || setting.익절실행수익률5 > 0;
                bool 익절ON = setting.익절스위치 && 익절설정있음;
                row["익절"] = 익절ON ? "ON" : "OFF";

                // The price must be positive, but the three rates count when they are non-zero, so
                // a negative rate also enables 손절.
                bool 손절설정있음 = setting.손절_호가 > 0
                                 || setting.손절_손실률 != 0
                                 || setting.손절_5일선하락율 != 0
                                 || setting.손절_일간하락율 != 0;
                bool 손절ON = setting.손절스위치 && 손절설정있음;
                row["손절"] = 손절ON ? "ON" : "OFF";
            }

            // The loop walks backwards so RemoveAt does not shift rows that have not yet been
            // checked.
            for (int i = dt매매설정.Rows.Count - 1; i >= 0; i--)
            {
                string code = dt매매설정.Rows[i]["종목코드"].ToString();
                if (!currentCodes.Contains(code))
                {
                    dt매매설정.Rows.RemoveAt(i);
                }
            }

            dt매매설정.EndLoadData();
            gv매매설정.EndUpdate();
        }

        #endregion

        /// <summary>
        /// Shows the hidden instance again: it restores a minimized window, centres the form and
        /// activates it, all while painting is locked.
        /// </summary>
        public void Open()
        {
            // 닫힘/열림이 보이지 않도록 잠금
            LockWindowUpdate(this.Handle);
            // The finally block releases the paint lock even if a step throws.
            try
            {
                if (this.WindowState == FormWindowState.Minimized)
                {
                    this.WindowState = FormWindowState.Normal;
                }
                this.Visible = true;
                this.CenterToScreen();
                this.Activate();
            }
            finally
            {
                LockWindowUpdate(IntPtr.Zero);
            }
        }


        /// <summary>
        /// Only a user close is turned into a hide. Other close reasons, such as the owner or the
        /// application closing, continue to a real close.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                this.Visible = false;
                return;
            }

            base.OnFormClosing(e);
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // Detaches the handlers added in BindEvents, so the closed form is no longer called
            // when TradingOperation raises these events.
            TradingOperation.매매설정변경됨 -= OnExternal매매설정변경;
            TradingOperation.매매설정삭제됨 -= OnExternal매매설정변경;
            tiRefresh?.Stop();
            tiRefresh?.Dispose();
            base.OnFormClosed(e);
        }
    }
}
