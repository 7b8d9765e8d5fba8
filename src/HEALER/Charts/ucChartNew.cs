/*
 * Hosts a stock chart with separate ScottPlot price and volume plots, a code-search box with a
 * suggestion list, trading and alarm edit panels, and an index (jisu) chart mode with day and
 * minute views. The FrmMain constructor builds the extra panels and buttons, binds the line grid,
 * subscribes to static data and setting events, and starts a 300 ms timer. The built-in plot input
 * is turned off, so every drag, wheel and double-click goes through this control's own mouse
 * handlers. The search handlers fill lbxJm from the typed text and hand the chosen code on through
 * NewSelectCode or Suntack.
 */
using DevExpress.XtraEditors;
using ScottPlot;
using ScottPlot.Plottables;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace HEALER
{
    public partial class ucChartNew : DevExpress.XtraEditors.XtraUserControl
    {
        FrmMain fmain;
        private ucTradingEdit _tradingEdit;
        private ucAlarmEdit _alarmEdit;
        /// <summary>
        /// Starts as "000000" until a code is selected.
        /// </summary>
        public string currentJmCode { get; set; } = "000000";
        /// <summary>
        /// Runs only InitializeComponent: no events, timer, panels or grid binding are set up, and
        /// fmain stays null.
        /// </summary>
        public ucChartNew()
        {
            InitializeComponent();
        }

        public ucChartNew(FrmMain _fmain)
        {
            InitializeComponent();

            // panelControl3 초기화: 숨김
            panelControl3.Visible = false;
            // Keeps the current width and fixes the hidden panel's height at 65.
            panelControl3.Size = new System.Drawing.Size(panelControl3.Width, 65);

            Setup매매설정버튼();   // btn매매설정 생성 (panel매매Header에)
            Setup매매EditPanel();  // panel매매Edit 생성 (pnlCurrent 자리에)
            Setup알람설정버튼();
            Setup알람EditPanel();

            // 사선조정 버튼 보장 생성
            CreateDiagonalAdjustButtons();


            // 추가 컨트롤 바인딩
            this.fmain = _fmain;

            // The grid is bound to this same table object, so rows changed in it show in
            // lineGgrid.
            lineTable = MySocket.GetLineTable();

            lineGgrid.DataSource = lineTable;

            _fmain.thisReady += _fmain_thisReady1;            
            

            #region [서버 통신 이벤트]

            ClassEbest.EbestChartReceive8412 += ClassEbest_EbestChartReceive8412;
            ClassEbest.EbestChartReceive8410 += ClassEbest_EbestChartReceive8410;

            GlobalCurrent.CurrentJmcodeChanged += this.ClassCurrent_CurrentJmcodeChanged;
            GlobalCurrent.FmDateSelected += OnFmDateSelected;
            GlobalCurrent.추출차트라인변경 += OnChoochoolChartLineChanged;
            AlarmOperation.알람변경됨 += On알람외부변경;
            AlarmOperation.알람삭제됨 += On알람외부변경;
            // Only these four static subscriptions are detached here; the others stay attached
            // when the control is disposed.
            this.Disposed += (s, e) =>
            {
                GlobalCurrent.FmDateSelected -= OnFmDateSelected;
                GlobalCurrent.추출차트라인변경 -= OnChoochoolChartLineChanged;
                AlarmOperation.알람변경됨 -= On알람외부변경;
                AlarmOperation.알람삭제됨 -= On알람외부변경;
            };
            ClassEbest.EbestJisuUpdated += OnJisuUpdated;
            ClassEbest.EbestJisuMinuteUpdated += OnJisuMinuteReceived;
            MySocket.OnLineNotify += OnLineNotifyReceived;
            GlobalSetting.ColorsChanged += GlobalSetting_ColorsChanged;

            // This is the Windows Forms timer, so RealChartTimer_Tick runs on the UI thread about
            // three times a second.
            _realChartTimer = new Timer();
            _realChartTimer.Interval = 300;
            _realChartTimer.Tick += RealChartTimer_Tick;
            _realChartTimer.Start();

            #endregion
            ucJmInfor jmInfo = new ucJmInfor();
            pnlTop2.Controls.Add(jmInfo);
            jmInfo.Dock = DockStyle.Fill;

            상승사유리스트 = new List<SReasonInfo>();

            SetBookmark();

            txtJmCode.Focus();

            // The date is set before the handler is attached, so this first assignment does not
            // fire dateEdit1_EditValueChanged.
            dateEdit1.DateTime = DateTime.Now;
            dateEdit1.EditValueChanged += dateEdit1_EditValueChanged;

            // ScottPlot 차트: 드래그/줌/팬 비활성화
            formsPlotPrice.UserInputProcessor.IsEnabled = false;
            formsPlotVolume.UserInputProcessor.IsEnabled = false;
            formsPlotPrice.MouseMove += FormsPlotPrice_MouseMove;
            formsPlotPrice.MouseDown += FormsPlotPrice_MouseDown;
            formsPlotPrice.MouseUp += FormsPlotPrice_MouseUp;
            formsPlotPrice.MouseWheel += FormsPlotPrice_MouseWheel;
            formsPlotPrice.MouseEnter += FormsPlotPrice_MouseEnter;
            formsPlotPrice.MouseLeave += FormsPlotPrice_MouseLeave;
            formsPlotPrice.DoubleClick += FormsPlotPrice_DoubleClick;

            // The volume plot shares the price plot's wheel, enter and leave handlers, so those
            // act the same over either plot.
            formsPlotVolume.MouseWheel += FormsPlotPrice_MouseWheel;
            formsPlotVolume.MouseMove += FormsPlotVolume_MouseMove;
            formsPlotVolume.MouseDown += FormsPlotVolume_MouseDown;
            formsPlotVolume.MouseUp += FormsPlotVolume_MouseUp;
            formsPlotVolume.MouseEnter += FormsPlotPrice_MouseEnter;
            formsPlotVolume.MouseLeave += FormsPlotPrice_MouseLeave;

            pnlCurrent.Visible = false;

            // 지수 버튼 클릭 이벤트

            lblJisu.Click += (s, ev) => BtnJisuChart_Click(s, ev);
            lblJisu.Cursor = Cursors.Hand;
            // Minute mode opens only in index mode, when not already in minute mode and when no
            // diagonal is being drawn.
            formsPlotVolume.DoubleClick += (s, ev) => { if (_jisuChartMode && !_jisuMinuteMode && !사선그리는중) TryEnterJisuMinute(formsPlotVolume, ev as MouseEventArgs); };

            // btnDay acts only in index minute mode; btnMin requests minute data for the date
            // chosen in dateEdit1.
            btnDay.Click += (s, ev) => { if (_jisuChartMode && _jisuMinuteMode) ExitJisuMinuteMode(); };
            btnMin.Click += (s, ev) => { if (_jisuChartMode) RequestJisuMinute(dateEdit1.DateTime); };

            // 포커스가 차트 영역 밖으로 나가면 사선그리기 취소
            this.Leave += (s, ev) => CancelDiagonalMode();

            // Set again in GlobalSetting_ColorsChanged whenever the colour settings change.
            splitChart.BackColor = GlobalSetting.ColorChartGrid;
            splitContainerControlLineSognal.BackColor = GlobalSetting.ColorChartGrid;
        }

        /// <summary>
        /// Unchecks both diagonal buttons (the Kosdaq one can be null) and clears 사선그리는중, which
        /// also lets a double-click on the volume plot enter minute mode again.
        /// </summary>
        void CancelDiagonalMode()
        {
            if (btnDiagonal.Checked) btnDiagonal.Checked = false;
            if (_btnDiagonalKosdaq != null && _btnDiagonalKosdaq.Checked) _btnDiagonalKosdaq.Checked = false;
            사선그리는중 = false;
        }

        private void GlobalSetting_ColorsChanged()
        {
            // The event is static and can fire from any thread, so the handler returns once the
            // control is disposed and otherwise re-queues itself through BeginInvoke onto the UI
            // thread.
            if (IsDisposed || Disposing) return;
            if (InvokeRequired) { try { BeginInvoke((MethodInvoker)GlobalSetting_ColorsChanged); } catch { } return; }
            // Each step has its own try, so a failure in one still lets the others run, including
            // the redraw.
            try { splitChart.BackColor = GlobalSetting.ColorChartGrid; } catch { }
            try { splitContainerControlLineSognal.BackColor = GlobalSetting.ColorChartGrid; } catch { }
            try { DrawChart(); } catch { }
        }

        private void MoveDiagAdjustPanel(bool toKosdaq)
        {
            // Works only in index mode once the Kosdaq line panel exists; otherwise the panel
            // stays where it is.
            if (!_jisuChartMode || _pnlKosdaqLine == null) return;
            var p1 = this.splitContainerControlLineSognal.Panel1;
            // The panel is detached from its current parent first, so it can be added to either
            // target.
            panelControl3.Parent?.Controls.Remove(panelControl3);
            panelControl3.Dock = DockStyle.Top;
            if (toKosdaq)
            {
                if (_pnlKosdaqLine.Controls.IndexOf(_pnlKosdaqDiag) >= 0)
                    _pnlKosdaqLine.Controls.Add(panelControl3);
                else
                    _pnlKosdaqLine.Controls.Add(panelControl3);
                // Moving the panel to _pnlKosdaqDiag's z-order slot decides where it stacks among
                // the top-docked siblings; panelControl6 is used the same way in Panel1.
                _pnlKosdaqLine.Controls.SetChildIndex(panelControl3, _pnlKosdaqLine.Controls.IndexOf(_pnlKosdaqDiag));
            }
            else
            {
                p1.Controls.Add(panelControl3);
                p1.Controls.SetChildIndex(panelControl3, p1.Controls.IndexOf(panelControl6));
            }
        }

        #region 검색
        private void txtJmCode_TextChanged(object sender, System.EventArgs e)
        {
            // Reacts only to user typing; text set from code, such as the clear on Backspace, does
            // not refill the list.
            if (txtJmCode.IsEditorActive)
            {
                string text = txtJmCode.Text.Trim();
                if (text.Length != 0)
                {
                    if (!lbxJm.Visible) lbxJm.Visible = true;
                    lbxJm.BeginUpdate(); lbxJm.Items.Clear();
                    DataRow[] rows = GlobalCurrent.종목타이핑검색(text);
                    if (rows != null)
                    {
                        for (int i = 0; i < rows.Length; i++)
                        {
                            // Rows whose gb column is DBNull are skipped; each kept row shows as
                            // "code name", and the first item is preselected.
                            if (rows[i]["gb"] != DBNull.Value)
                                lbxJm.Items.Add(rows[i]["code"].ToString() + " " + rows[i]["name"].ToString());
                        }
                        if (lbxJm.Items.Count != 0) lbxJm.SelectedIndex = 0;
                    }
                    lbxJm.EndUpdate();
                }
            }
        }

        private void txtJmCode_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return || e.KeyCode == Keys.Space)
            {
                // A trimmed six-character entry is taken as a full code and selected directly; any
                // other length uses the highlighted suggestion.
                if (txtJmCode.Text.Trim().Length == 6)
                {
                    if (lbxJm.Visible) lbxJm.Visible = false;
                    NewSelectCode(txtJmCode.Text.Trim());
                }
                else
                {
                    int selectIndex = lbxJm.SelectedIndex;
                    if (selectIndex > -1)
                    {
                        // The list is hidden only when Suntack reports success, so a failed pick
                        // leaves the suggestions open.
                        if (Suntack(selectIndex))
                        {
                            if (lbxJm.Visible) lbxJm.Visible = false;
                        }
                    }
                    else { txtJmCode.SelectAll(); }
                }
            }
            else if (e.KeyCode == Keys.Up)
            {
                // Handled stops the text box from moving its caret; Up and Down wrap around the
                // list, e.g. Up from index 0 of 5 items goes to index 4.
                e.Handled = true;
                if (lbxJm.Items.Count != 0)
                {
                    if (lbxJm.SelectedItem != null)
                    { if (lbxJm.SelectedIndex > 0) { lbxJm.SelectedIndex--; } else { lbxJm.SelectedIndex = lbxJm.Items.Count - 1; } }
                    else { lbxJm.SelectedIndex = 0; }
                }
            }
            else if (e.KeyCode == Keys.Down)
            {
                e.Handled = true;
                if (lbxJm.Items.Count != 0)
                {
                    if (lbxJm.SelectedItem != null)
                    { if (lbxJm.SelectedIndex < lbxJm.Items.Count - 1) { lbxJm.SelectedIndex++; } else { lbxJm.SelectedIndex = 0; } }
                    else { lbxJm.SelectedIndex = 0; }
                }
            }
            else if (e.KeyCode == Keys.Back)
            {
                // Backspace clears the whole entry, not just one character.
                txtJmCode.Text = "";
            }
            else if (e.KeyCode == Keys.Escape)
            {
                lbxJm.Visible = false;
            }
        }

        private void lbxJm_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return || e.KeyCode == Keys.Tab)
            {
                int num = lbxJm.SelectedIndex;
                if (num > -1)
                {
                    if (Suntack(num))
                    {
                        if (lbxJm.Visible) lbxJm.Visible = false;
                    }
                }
            }
            else if (e.KeyCode == Keys.Up)
            {
                // Up on the first item sends focus back to the text box with its text selected;
                // other Up presses are left to the list box.
                if (lbxJm.SelectedIndex == 0) { txtJmCode.Focus(); txtJmCode.SelectAll(); }
            }
        }

        #endregion

        private void txtJmCode_Leave(object sender, EventArgs e)
        {
            lbxJm.Visible = false;
        }

    }
}
