namespace HEALER
{
    partial class ucChartNew
    {
        /// <summary>필수 디자이너 변수입니다. (Dispose 는 ucChartNew.Export.cs)</summary>
        private System.ComponentModel.IContainer components = null;

        #region 구성 요소 디자이너에서 생성한 코드

        /// <summary>
        /// 화면 구성
        ///  ┌ panelControl1 (위): 종목 입력 · 주기 · 개수 · 지표 토글 · 지수 · 저장/설정 ───────────┐
        ///  ├ panelControl4 (위): 최근 종목 토큰 (flowLayoutPanel1) ──────────────────────────────┤
        ///  │ pnlChart (가운데)                                         │ panelControl2 (오른쪽)   │
        ///  │   splitChart: Panel1 가격(formsPlotPrice) 4 : Panel2 1    │  splitContainerControl   │
        ///  │               거래량(formsPlotVolume)                     │  LineSognal              │
        ///  │   hScrollBar1 (아래)                                      │   Panel1 선/사선 그리드   │
        ///  │                                                           │   Panel2 매매 · 알람     │
        ///  └ pnlTop2 (아래): 종목정보 (ucJmInfor, 생성자에서 붙임) ─────────────────────────────────┘
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            DevExpress.XtraBars.ToastNotifications.ToastNotification toastNotification1 = new DevExpress.XtraBars.ToastNotifications.ToastNotification();
            DevExpress.XtraBars.ToastNotifications.ToastNotification toastNotification2 = new DevExpress.XtraBars.ToastNotifications.ToastNotification();
            this.panelControl1 = new DevExpress.XtraEditors.PanelControl();
            this.txtJmCode = new DevExpress.XtraEditors.TextEdit();
            this.lblJmName = new DevExpress.XtraEditors.LabelControl();
            this.btn30s = new DevExpress.XtraEditors.CheckButton();
            this.btnMin = new DevExpress.XtraEditors.CheckButton();
            this.iptMin = new DevExpress.XtraEditors.SpinEdit();
            this.btnDay = new DevExpress.XtraEditors.CheckButton();
            this.btnWeek = new DevExpress.XtraEditors.CheckButton();
            this.btnMonth = new DevExpress.XtraEditors.CheckButton();
            this.dateEdit1 = new DevExpress.XtraEditors.DateEdit();
            this.intInputCnt = new DevExpress.XtraEditors.SpinEdit();
            this.intInputCntView = new DevExpress.XtraEditors.SpinEdit();
            this.btnDataPlus = new DevExpress.XtraEditors.SimpleButton();
            this.btnAutoViewCnt = new DevExpress.XtraEditors.SimpleButton();
            this.btnYscaleDwn = new DevExpress.XtraEditors.SimpleButton();
            this.btnLogScale = new DevExpress.XtraEditors.CheckButton();
            this.btnScaleY = new DevExpress.XtraEditors.CheckButton();
            this.btnScreenShot = new DevExpress.XtraEditors.SimpleButton();
            this.btnDwnLoadChartData = new DevExpress.XtraEditors.SimpleButton();
            this.btnSetting = new DevExpress.XtraEditors.SimpleButton();
            this.chkTopFrm = new DevExpress.XtraEditors.CheckEdit();
            this.chkedBtnLeft = new DevExpress.XtraEditors.CheckButton();
            this.chkedBtnHadan = new DevExpress.XtraEditors.CheckButton();
            this.btnHadanUp = new DevExpress.XtraEditors.SimpleButton();
            this.btnHadanDown = new DevExpress.XtraEditors.SimpleButton();
            this.btnMa5 = new DevExpress.XtraEditors.CheckButton();
            this.btnMa20 = new DevExpress.XtraEditors.CheckButton();
            this.btnMa60 = new DevExpress.XtraEditors.CheckButton();
            this.btnMa120 = new DevExpress.XtraEditors.CheckButton();
            this.btnMa240 = new DevExpress.XtraEditors.CheckButton();
            this.btnMa330 = new DevExpress.XtraEditors.CheckButton();
            this.btnMaQuestion = new DevExpress.XtraEditors.CheckButton();
            this.spinMaQuestion2 = new DevExpress.XtraEditors.TextEdit();
            this.btnBollinger = new DevExpress.XtraEditors.CheckButton();
            this.cBoxJisu = new DevExpress.XtraEditors.ComboBoxEdit();
            this.btnJisu = new DevExpress.XtraEditors.CheckButton();
            this.lblJisu = new DevExpress.XtraEditors.LabelControl();
            this.chkHtsTo = new DevExpress.XtraEditors.CheckEdit();
            this.chkHtsFrom = new DevExpress.XtraEditors.CheckEdit();
            this.chkLineanghanga = new DevExpress.XtraEditors.CheckEdit();
            this.panelControl4 = new DevExpress.XtraEditors.PanelControl();
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.pnlChart = new DevExpress.XtraEditors.PanelControl();
            this.splitChart = new System.Windows.Forms.SplitContainer();
            this.formsPlotPrice = new ScottPlot.WinForms.FormsPlot();
            this.lblOhlcLegend = new DevExpress.XtraEditors.LabelControl();
            this.formsPlotVolume = new ScottPlot.WinForms.FormsPlot();
            this.lblDateBox = new DevExpress.XtraEditors.LabelControl();
            this.hScrollBar1 = new DevExpress.XtraEditors.HScrollBar();
            this.panelControl2 = new DevExpress.XtraEditors.PanelControl();
            this.splitContainerControlLineSognal = new DevExpress.XtraEditors.SplitContainerControl();
            this.panelControl6 = new DevExpress.XtraEditors.PanelControl();
            this.btnLineDisplay = new DevExpress.XtraEditors.CheckButton();
            this.btnDisplayDiagonal = new DevExpress.XtraEditors.CheckButton();
            this.btnDiagonal = new DevExpress.XtraEditors.CheckButton();
            this.btnRemoveDiagonal = new DevExpress.XtraEditors.SimpleButton();
            this.panelControl3 = new DevExpress.XtraEditors.PanelControl();
            this.panelControl5 = new DevExpress.XtraEditors.PanelControl();
            this.txtAddLine = new DevExpress.XtraEditors.TextEdit();
            this.btnRemoveLine = new DevExpress.XtraEditors.SimpleButton();
            this.lineGgrid = new DevExpress.XtraGrid.GridControl();
            this.gridView2 = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.gridColumnValue = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumnJoogi = new DevExpress.XtraGrid.Columns.GridColumn();
            this.lblTrade = new DevExpress.XtraEditors.MemoEdit();
            this.panel알람Section = new System.Windows.Forms.Panel();
            this.lblAlarm = new DevExpress.XtraEditors.MemoEdit();
            this.panel알람Header = new System.Windows.Forms.Panel();
            this.lbl알람Header = new DevExpress.XtraEditors.LabelControl();
            this.btn알람추가 = new DevExpress.XtraEditors.SimpleButton();
            this.btn알람수정 = new DevExpress.XtraEditors.SimpleButton();
            this.btn알람삭제 = new DevExpress.XtraEditors.SimpleButton();
            this.pnlTop2 = new DevExpress.XtraEditors.PanelControl();
            this.pnlCurrent = new DevExpress.XtraEditors.PanelControl();
            this.lbxJm = new DevExpress.XtraEditors.ListBoxControl();
            this.listBoxBookmark = new DevExpress.XtraEditors.ListBoxControl();
            this.toastNotificationsManager1 = new DevExpress.XtraBars.ToastNotifications.ToastNotificationsManager(this.components);
            this.panelControl1.SuspendLayout();
            this.panelControl4.SuspendLayout();
            this.pnlChart.SuspendLayout();
            this.splitChart.Panel1.SuspendLayout();
            this.splitChart.Panel2.SuspendLayout();
            this.splitChart.SuspendLayout();
            this.panelControl2.SuspendLayout();
            this.panelControl6.SuspendLayout();
            this.panelControl5.SuspendLayout();
            this.panel알람Section.SuspendLayout();
            this.panel알람Header.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelControl1 — 위 도구줄 2줄
            // 
            this.panelControl1.Controls.Add(this.txtJmCode);
            this.panelControl1.Controls.Add(this.lblJmName);
            this.panelControl1.Controls.Add(this.btn30s);
            this.panelControl1.Controls.Add(this.btnMin);
            this.panelControl1.Controls.Add(this.iptMin);
            this.panelControl1.Controls.Add(this.btnDay);
            this.panelControl1.Controls.Add(this.btnWeek);
            this.panelControl1.Controls.Add(this.btnMonth);
            this.panelControl1.Controls.Add(this.dateEdit1);
            this.panelControl1.Controls.Add(this.intInputCnt);
            this.panelControl1.Controls.Add(this.intInputCntView);
            this.panelControl1.Controls.Add(this.btnDataPlus);
            this.panelControl1.Controls.Add(this.btnAutoViewCnt);
            this.panelControl1.Controls.Add(this.btnYscaleDwn);
            this.panelControl1.Controls.Add(this.btnLogScale);
            this.panelControl1.Controls.Add(this.btnScaleY);
            this.panelControl1.Controls.Add(this.btnScreenShot);
            this.panelControl1.Controls.Add(this.btnDwnLoadChartData);
            this.panelControl1.Controls.Add(this.btnSetting);
            this.panelControl1.Controls.Add(this.chkTopFrm);
            this.panelControl1.Controls.Add(this.chkedBtnLeft);
            this.panelControl1.Controls.Add(this.chkedBtnHadan);
            this.panelControl1.Controls.Add(this.btnHadanUp);
            this.panelControl1.Controls.Add(this.btnHadanDown);
            this.panelControl1.Controls.Add(this.btnMa5);
            this.panelControl1.Controls.Add(this.btnMa20);
            this.panelControl1.Controls.Add(this.btnMa60);
            this.panelControl1.Controls.Add(this.btnMa120);
            this.panelControl1.Controls.Add(this.btnMa240);
            this.panelControl1.Controls.Add(this.btnMa330);
            this.panelControl1.Controls.Add(this.btnMaQuestion);
            this.panelControl1.Controls.Add(this.spinMaQuestion2);
            this.panelControl1.Controls.Add(this.btnBollinger);
            this.panelControl1.Controls.Add(this.cBoxJisu);
            this.panelControl1.Controls.Add(this.btnJisu);
            this.panelControl1.Controls.Add(this.lblJisu);
            this.panelControl1.Controls.Add(this.chkHtsTo);
            this.panelControl1.Controls.Add(this.chkHtsFrom);
            this.panelControl1.Controls.Add(this.chkLineanghanga);
            this.panelControl1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelControl1.Location = new System.Drawing.Point(0, 0);
            this.panelControl1.Name = "panelControl1";
            this.panelControl1.Size = new System.Drawing.Size(1200, 56);
            this.panelControl1.TabIndex = 0;
            // 
            // txtJmCode
            // 
            this.txtJmCode.Location = new System.Drawing.Point(3, 3);
            this.txtJmCode.Name = "txtJmCode";
            this.txtJmCode.Properties.MaxLength = 20;
            this.txtJmCode.Size = new System.Drawing.Size(70, 23);
            this.txtJmCode.TabIndex = 0;
            this.txtJmCode.TextChanged += new System.EventHandler(this.txtJmCode_TextChanged);
            this.txtJmCode.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtJmCode_KeyDown);
            this.txtJmCode.Leave += new System.EventHandler(this.txtJmCode_Leave);
            this.txtJmCode.Click += new System.EventHandler(this.txtJmCode_Click);
            // 
            // lblJmName — 클릭하면 북마크 그룹 목록
            // 
            this.lblJmName.Appearance.Font = new System.Drawing.Font("굴림", 10F, System.Drawing.FontStyle.Bold);
            this.lblJmName.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
            this.lblJmName.Cursor = System.Windows.Forms.Cursors.Hand;
            this.lblJmName.Location = new System.Drawing.Point(77, 6);
            this.lblJmName.Name = "lblJmName";
            this.lblJmName.Size = new System.Drawing.Size(190, 18);
            this.lblJmName.TabIndex = 1;
            this.lblJmName.MouseClick += new System.Windows.Forms.MouseEventHandler(this.txtJmName_MouseClick);
            // 
            // btn30s, btnMin, btnDay, btnWeek, btnMonth — 주기 (한 그룹, btnDay_CheckedChanged 하나가 Name 으로 구분)
            // 
            this.btn30s.GroupIndex = 1;
            this.btn30s.Location = new System.Drawing.Point(270, 3);
            this.btn30s.Name = "btn30s";
            this.btn30s.Size = new System.Drawing.Size(32, 23);
            this.btn30s.TabIndex = 2;
            this.btn30s.Text = "30초";
            this.btn30s.CheckedChanged += new System.EventHandler(this.btnDay_CheckedChanged);
            this.btnMin.GroupIndex = 1;
            this.btnMin.Location = new System.Drawing.Point(304, 3);
            this.btnMin.Name = "btnMin";
            this.btnMin.Size = new System.Drawing.Size(28, 23);
            this.btnMin.TabIndex = 3;
            this.btnMin.Text = "분";
            this.btnMin.CheckedChanged += new System.EventHandler(this.btnDay_CheckedChanged);
            // 
            // iptMin — 분봉 단위
            // 
            this.iptMin.EditValue = 1;
            this.iptMin.Location = new System.Drawing.Point(334, 3);
            this.iptMin.Name = "iptMin";
            this.iptMin.Properties.IsFloatValue = false;
            this.iptMin.Properties.MaxValue = new decimal(new int[] { 60, 0, 0, 0 });
            this.iptMin.Properties.MinValue = new decimal(new int[] { 1, 0, 0, 0 });
            this.iptMin.Size = new System.Drawing.Size(40, 23);
            this.iptMin.TabIndex = 4;
            this.iptMin.KeyDown += new System.Windows.Forms.KeyEventHandler(this.iptMin_KeyDown);
            this.iptMin.Click += new System.EventHandler(this.iptMin_Click);
            this.btnDay.Checked = true;
            this.btnDay.GroupIndex = 1;
            this.btnDay.Location = new System.Drawing.Point(376, 3);
            this.btnDay.Name = "btnDay";
            this.btnDay.Size = new System.Drawing.Size(28, 23);
            this.btnDay.TabIndex = 5;
            this.btnDay.Text = "일";
            this.btnDay.CheckedChanged += new System.EventHandler(this.btnDay_CheckedChanged);
            this.btnWeek.GroupIndex = 1;
            this.btnWeek.Location = new System.Drawing.Point(406, 3);
            this.btnWeek.Name = "btnWeek";
            this.btnWeek.Size = new System.Drawing.Size(28, 23);
            this.btnWeek.TabIndex = 6;
            this.btnWeek.Text = "주";
            this.btnWeek.CheckedChanged += new System.EventHandler(this.btnDay_CheckedChanged);
            this.btnMonth.GroupIndex = 1;
            this.btnMonth.Location = new System.Drawing.Point(436, 3);
            this.btnMonth.Name = "btnMonth";
            this.btnMonth.Size = new System.Drawing.Size(28, 23);
            this.btnMonth.TabIndex = 7;
            this.btnMonth.Text = "월";
            this.btnMonth.CheckedChanged += new System.EventHandler(this.btnDay_CheckedChanged);
            // 
            // dateEdit1 — 분/30초봉 조회일 (EditValueChanged 는 생성자에서 연결)
            // 
            this.dateEdit1.Location = new System.Drawing.Point(468, 3);
            this.dateEdit1.Name = "dateEdit1";
            this.dateEdit1.Properties.MaxValue = new System.DateTime(2099, 12, 31, 0, 0, 0, 0);
            this.dateEdit1.Properties.MinValue = new System.DateTime(2000, 1, 1, 0, 0, 0, 0);
            this.dateEdit1.Size = new System.Drawing.Size(104, 23);
            this.dateEdit1.TabIndex = 8;
            // 
            // intInputCnt (받은 봉 수), intInputCntView (보이는 봉 수)
            // 
            this.intInputCnt.Location = new System.Drawing.Point(576, 3);
            this.intInputCnt.Name = "intInputCnt";
            this.intInputCnt.Properties.IsFloatValue = false;
            this.intInputCnt.Properties.MaxValue = new decimal(new int[] { 100000, 0, 0, 0 });
            this.intInputCnt.Size = new System.Drawing.Size(58, 23);
            this.intInputCnt.TabIndex = 9;
            this.intInputCntView.Location = new System.Drawing.Point(636, 3);
            this.intInputCntView.Name = "intInputCntView";
            this.intInputCntView.Properties.IsFloatValue = false;
            this.intInputCntView.Properties.MaxValue = new decimal(new int[] { 100000, 0, 0, 0 });
            this.intInputCntView.Size = new System.Drawing.Size(52, 23);
            this.intInputCntView.TabIndex = 10;
            // 
            // btnDataPlus, btnAutoViewCnt, btnYscaleDwn, btnLogScale, btnScaleY
            // 
            this.btnDataPlus.Location = new System.Drawing.Point(690, 3);
            this.btnDataPlus.Name = "btnDataPlus";
            this.btnDataPlus.Size = new System.Drawing.Size(40, 23);
            this.btnDataPlus.TabIndex = 11;
            this.btnDataPlus.Text = "더받기";
            this.btnDataPlus.ToolTip = "이전 봉 더 받기";
            this.btnDataPlus.Click += new System.EventHandler(this.btnDataPlus_Click);
            this.btnAutoViewCnt.Location = new System.Drawing.Point(732, 3);
            this.btnAutoViewCnt.Name = "btnAutoViewCnt";
            this.btnAutoViewCnt.Size = new System.Drawing.Size(34, 23);
            this.btnAutoViewCnt.TabIndex = 12;
            this.btnAutoViewCnt.Text = "맞춤";
            this.btnAutoViewCnt.ToolTip = "표시 개수·Y축 원래대로";
            this.btnAutoViewCnt.Click += new System.EventHandler(this.btnAutoViewCnt_Click);
            this.btnYscaleDwn.Location = new System.Drawing.Point(768, 3);
            this.btnYscaleDwn.Name = "btnYscaleDwn";
            this.btnYscaleDwn.Size = new System.Drawing.Size(30, 23);
            this.btnYscaleDwn.TabIndex = 13;
            this.btnYscaleDwn.Text = "Y↓";
            this.btnYscaleDwn.ToolTip = "Y축 축소";
            this.btnYscaleDwn.Click += new System.EventHandler(this.btnYscaleDwn_Click);
            this.btnLogScale.Location = new System.Drawing.Point(800, 3);
            this.btnLogScale.Name = "btnLogScale";
            this.btnLogScale.Size = new System.Drawing.Size(34, 23);
            this.btnLogScale.TabIndex = 14;
            this.btnLogScale.Text = "로그";
            this.btnLogScale.CheckedChanged += new System.EventHandler(this.btnLogScale_CheckedChanged);
            this.btnScaleY.Location = new System.Drawing.Point(836, 3);
            this.btnScaleY.Name = "btnScaleY";
            this.btnScaleY.Size = new System.Drawing.Size(34, 23);
            this.btnScaleY.TabIndex = 15;
            this.btnScaleY.Text = "전체";
            this.btnScaleY.ToolTip = "Y축: 전체 기간 기준";
            this.btnScaleY.CheckedChanged += new System.EventHandler(this.btnScaleY_CheckedChanged);
            // 
            // btnScreenShot (왼쪽: 파일 저장, 오른쪽: 클립보드), btnDwnLoadChartData, btnSetting, chkTopFrm
            // 
            this.btnScreenShot.Location = new System.Drawing.Point(874, 3);
            this.btnScreenShot.Name = "btnScreenShot";
            this.btnScreenShot.Size = new System.Drawing.Size(34, 23);
            this.btnScreenShot.TabIndex = 16;
            this.btnScreenShot.Text = "캡처";
            this.btnScreenShot.ToolTip = "왼쪽 클릭: 그림 파일로 저장, 오른쪽 클릭: 클립보드로 복사";
            this.btnScreenShot.MouseDown += new System.Windows.Forms.MouseEventHandler(this.btnScreenShot_MouseDown);
            this.btnDwnLoadChartData.Location = new System.Drawing.Point(910, 3);
            this.btnDwnLoadChartData.Name = "btnDwnLoadChartData";
            this.btnDwnLoadChartData.Size = new System.Drawing.Size(54, 23);
            this.btnDwnLoadChartData.TabIndex = 17;
            this.btnDwnLoadChartData.Text = "내보내기";
            this.btnDwnLoadChartData.ToolTip = "캔들 자료를 텍스트 파일로";
            this.btnDwnLoadChartData.Click += new System.EventHandler(this.btnDwnLoadChartData_Click);
            this.btnSetting.Location = new System.Drawing.Point(966, 3);
            this.btnSetting.Name = "btnSetting";
            this.btnSetting.Size = new System.Drawing.Size(34, 23);
            this.btnSetting.TabIndex = 18;
            this.btnSetting.Text = "설정";
            this.btnSetting.ToolTip = "차트 색상 설정";
            this.btnSetting.Click += new System.EventHandler(this.btnSetting_Click);
            this.chkTopFrm.Location = new System.Drawing.Point(1004, 5);
            this.chkTopFrm.Name = "chkTopFrm";
            this.chkTopFrm.Properties.Caption = "위";
            this.chkTopFrm.Size = new System.Drawing.Size(40, 20);
            this.chkTopFrm.TabIndex = 19;
            this.chkTopFrm.CheckedChanged += new System.EventHandler(this.chkTopFrm_CheckedChanged);
            // 
            // chkedBtnLeft (왼쪽 패널), chkedBtnHadan (아래 종목정보), btnHadanUp/Down (종목정보 높이)
            // 
            this.chkedBtnLeft.Checked = true;
            this.chkedBtnLeft.Location = new System.Drawing.Point(1046, 3);
            this.chkedBtnLeft.Name = "chkedBtnLeft";
            this.chkedBtnLeft.Size = new System.Drawing.Size(30, 23);
            this.chkedBtnLeft.TabIndex = 20;
            this.chkedBtnLeft.Text = "◀";
            this.chkedBtnLeft.ToolTip = "왼쪽 패널 보이기/숨기기";
            this.chkedBtnLeft.CheckedChanged += new System.EventHandler(this.chkedBtnLeft_CheckedChanged);
            this.chkedBtnHadan.Checked = true;
            this.chkedBtnHadan.Location = new System.Drawing.Point(1078, 3);
            this.chkedBtnHadan.Name = "chkedBtnHadan";
            this.chkedBtnHadan.Size = new System.Drawing.Size(30, 23);
            this.chkedBtnHadan.TabIndex = 21;
            this.chkedBtnHadan.Text = "▼";
            this.chkedBtnHadan.ToolTip = "아래 종목정보 보이기/숨기기";
            this.chkedBtnHadan.CheckedChanged += new System.EventHandler(this.btnHadan_CheckedChanged);
            this.btnHadanUp.Location = new System.Drawing.Point(1110, 3);
            this.btnHadanUp.Name = "btnHadanUp";
            this.btnHadanUp.Size = new System.Drawing.Size(22, 23);
            this.btnHadanUp.TabIndex = 22;
            this.btnHadanUp.Text = "+";
            this.btnHadanUp.Click += new System.EventHandler(this.btnHadanUp_Click);
            this.btnHadanDown.Location = new System.Drawing.Point(1134, 3);
            this.btnHadanDown.Name = "btnHadanDown";
            this.btnHadanDown.Size = new System.Drawing.Size(22, 23);
            this.btnHadanDown.TabIndex = 23;
            this.btnHadanDown.Text = "-";
            this.btnHadanDown.Click += new System.EventHandler(this.btnHadanDown_Click);
            // 
            // 2줄: 이동평균 · 볼린저 (btnMa_CheckedChanged 하나)
            // 
            this.btnMa5.Checked = true;
            this.btnMa5.Location = new System.Drawing.Point(3, 29);
            this.btnMa5.Name = "btnMa5";
            this.btnMa5.Size = new System.Drawing.Size(30, 23);
            this.btnMa5.TabIndex = 24;
            this.btnMa5.Text = "5";
            this.btnMa5.CheckedChanged += new System.EventHandler(this.btnMa_CheckedChanged);
            this.btnMa20.Checked = true;
            this.btnMa20.Location = new System.Drawing.Point(35, 29);
            this.btnMa20.Name = "btnMa20";
            this.btnMa20.Size = new System.Drawing.Size(30, 23);
            this.btnMa20.TabIndex = 25;
            this.btnMa20.Text = "20";
            this.btnMa20.CheckedChanged += new System.EventHandler(this.btnMa_CheckedChanged);
            this.btnMa60.Checked = true;
            this.btnMa60.Location = new System.Drawing.Point(67, 29);
            this.btnMa60.Name = "btnMa60";
            this.btnMa60.Size = new System.Drawing.Size(30, 23);
            this.btnMa60.TabIndex = 26;
            this.btnMa60.Text = "60";
            this.btnMa60.CheckedChanged += new System.EventHandler(this.btnMa_CheckedChanged);
            this.btnMa120.Checked = true;
            this.btnMa120.Location = new System.Drawing.Point(99, 29);
            this.btnMa120.Name = "btnMa120";
            this.btnMa120.Size = new System.Drawing.Size(34, 23);
            this.btnMa120.TabIndex = 27;
            this.btnMa120.Text = "120";
            this.btnMa120.CheckedChanged += new System.EventHandler(this.btnMa_CheckedChanged);
            this.btnMa240.Location = new System.Drawing.Point(135, 29);
            this.btnMa240.Name = "btnMa240";
            this.btnMa240.Size = new System.Drawing.Size(34, 23);
            this.btnMa240.TabIndex = 28;
            this.btnMa240.Text = "240";
            this.btnMa240.CheckedChanged += new System.EventHandler(this.btnMa_CheckedChanged);
            this.btnMa330.Location = new System.Drawing.Point(171, 29);
            this.btnMa330.Name = "btnMa330";
            this.btnMa330.Size = new System.Drawing.Size(34, 23);
            this.btnMa330.TabIndex = 29;
            this.btnMa330.Text = "330";
            this.btnMa330.CheckedChanged += new System.EventHandler(this.btnMa_CheckedChanged);
            this.btnMaQuestion.Location = new System.Drawing.Point(207, 29);
            this.btnMaQuestion.Name = "btnMaQuestion";
            this.btnMaQuestion.Size = new System.Drawing.Size(24, 23);
            this.btnMaQuestion.TabIndex = 30;
            this.btnMaQuestion.Text = "?";
            this.btnMaQuestion.ToolTip = "종목별 이평 (쉼표로 최대 3개)";
            this.btnMaQuestion.CheckedChanged += new System.EventHandler(this.btnMa_CheckedChanged);
            // 
            // spinMaQuestion2 — 종목별 이평 기간 "10,50,200" (Enter 로 저장)
            // 
            this.spinMaQuestion2.Location = new System.Drawing.Point(233, 29);
            this.spinMaQuestion2.Name = "spinMaQuestion2";
            this.spinMaQuestion2.Size = new System.Drawing.Size(70, 23);
            this.spinMaQuestion2.TabIndex = 31;
            this.spinMaQuestion2.KeyDown += new System.Windows.Forms.KeyEventHandler(this.spinMaQuestion_KeyDown);
            this.btnBollinger.Location = new System.Drawing.Point(305, 29);
            this.btnBollinger.Name = "btnBollinger";
            this.btnBollinger.Size = new System.Drawing.Size(40, 23);
            this.btnBollinger.TabIndex = 32;
            this.btnBollinger.Text = "BB";
            this.btnBollinger.ToolTip = "볼린저 밴드 (20, 2)";
            this.btnBollinger.CheckedChanged += new System.EventHandler(this.btnMa_CheckedChanged);
            // 
            // cBoxJisu — 지수 겹쳐 보기 (0 없음, 1 선, 2 봉)
            // 
            this.cBoxJisu.Location = new System.Drawing.Point(349, 29);
            this.cBoxJisu.Name = "cBoxJisu";
            this.cBoxJisu.Properties.Items.AddRange(new object[] { "지수없음", "지수선", "지수봉" });
            this.cBoxJisu.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.cBoxJisu.SelectedIndex = 0;
            this.cBoxJisu.Size = new System.Drawing.Size(76, 23);
            this.cBoxJisu.TabIndex = 33;
            this.cBoxJisu.SelectedIndexChanged += new System.EventHandler(this.cBoxJisu_SelectedIndexChanged);
            this.btnJisu.Location = new System.Drawing.Point(427, 29);
            this.btnJisu.Name = "btnJisu";
            this.btnJisu.Size = new System.Drawing.Size(34, 23);
            this.btnJisu.TabIndex = 34;
            this.btnJisu.Text = "지수";
            this.btnJisu.Visible = false;
            this.btnJisu.CheckedChanged += new System.EventHandler(this.btnJisu_CheckedChanged);
            // 
            // lblJisu — 코스피/코스닥 (HTML <color>), 클릭하면 지수차트 (생성자에서 연결)
            // 
            this.lblJisu.AllowHtmlString = true;
            this.lblJisu.Appearance.Font = new System.Drawing.Font("굴림", 9F, System.Drawing.FontStyle.Bold);
            this.lblJisu.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
            this.lblJisu.Location = new System.Drawing.Point(465, 32);
            this.lblJisu.Name = "lblJisu";
            this.lblJisu.Size = new System.Drawing.Size(330, 18);
            this.lblJisu.TabIndex = 35;
            this.lblJisu.Text = "코스피 -  코스닥 -";
            // 
            // chkHtsTo / chkHtsFrom (HTS 종목 연동), chkLineanghanga
            // 
            this.chkHtsTo.Location = new System.Drawing.Point(800, 31);
            this.chkHtsTo.Name = "chkHtsTo";
            this.chkHtsTo.Properties.Caption = "HTS로";
            this.chkHtsTo.Size = new System.Drawing.Size(62, 20);
            this.chkHtsTo.TabIndex = 36;
            this.chkHtsTo.CheckedChanged += new System.EventHandler(this.chkHtsTo_CheckedChanged);
            this.chkHtsFrom.Location = new System.Drawing.Point(864, 31);
            this.chkHtsFrom.Name = "chkHtsFrom";
            this.chkHtsFrom.Properties.Caption = "HTS에서";
            this.chkHtsFrom.Size = new System.Drawing.Size(72, 20);
            this.chkHtsFrom.TabIndex = 37;
            this.chkHtsFrom.CheckedChanged += new System.EventHandler(this.chkHtsFrom_CheckedChanged);
            this.chkLineanghanga.Location = new System.Drawing.Point(938, 31);
            this.chkLineanghanga.Name = "chkLineanghanga";
            this.chkLineanghanga.Properties.Caption = "상한가선";
            this.chkLineanghanga.Size = new System.Drawing.Size(76, 20);
            this.chkLineanghanga.TabIndex = 38;
            this.chkLineanghanga.CheckedChanged += new System.EventHandler(this.chkLineanghanga_CheckedChanged);
            // 
            // panelControl4 — 최근 종목 토큰 (flowLayoutPanel1: 왼쪽 클릭 선택, 오른쪽 클릭 제거)
            // 
            this.panelControl4.Controls.Add(this.flowLayoutPanel1);
            this.panelControl4.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelControl4.Location = new System.Drawing.Point(0, 56);
            this.panelControl4.Name = "panelControl4";
            this.panelControl4.Size = new System.Drawing.Size(1200, 28);
            this.panelControl4.TabIndex = 1;
            this.flowLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.flowLayoutPanel1.Location = new System.Drawing.Point(2, 2);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Size = new System.Drawing.Size(1196, 24);
            this.flowLayoutPanel1.TabIndex = 0;
            // 
            // pnlChart — 가격/거래량 (splitChart) + 스크롤바
            // 
            this.pnlChart.Controls.Add(this.splitChart);
            this.pnlChart.Controls.Add(this.hScrollBar1);
            this.pnlChart.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlChart.Location = new System.Drawing.Point(0, 84);
            this.pnlChart.Name = "pnlChart";
            this.pnlChart.Size = new System.Drawing.Size(990, 556);
            this.pnlChart.TabIndex = 2;
            this.pnlChart.SizeChanged += new System.EventHandler(this.pnlChart_SizeChanged);
            // 
            // splitChart — 4:1 (ApplySplitChartRatio 가 크기 바뀔 때마다 맞춘다)
            // 
            this.splitChart.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitChart.Location = new System.Drawing.Point(2, 2);
            this.splitChart.Name = "splitChart";
            this.splitChart.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.splitChart.Panel1.Controls.Add(this.formsPlotPrice);
            this.splitChart.Panel1MinSize = 40;
            this.splitChart.Panel2.Controls.Add(this.formsPlotVolume);
            this.splitChart.Panel2MinSize = 30;
            this.splitChart.Size = new System.Drawing.Size(986, 535);
            this.splitChart.SplitterDistance = 428;
            this.splitChart.SplitterWidth = 2;
            this.splitChart.TabIndex = 0;
            this.splitChart.TabStop = false;
            // 
            // formsPlotPrice — 가격 (lblOhlcLegend 를 위에 얹음)
            // 
            this.formsPlotPrice.Controls.Add(this.lblOhlcLegend);
            this.formsPlotPrice.Dock = System.Windows.Forms.DockStyle.Fill;
            this.formsPlotPrice.Location = new System.Drawing.Point(0, 0);
            this.formsPlotPrice.Name = "formsPlotPrice";
            this.formsPlotPrice.Size = new System.Drawing.Size(986, 428);
            this.formsPlotPrice.TabIndex = 0;
            this.lblOhlcLegend.Appearance.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(30)))), ((int)(((byte)(30)))), ((int)(((byte)(30)))));
            this.lblOhlcLegend.Appearance.ForeColor = System.Drawing.Color.White;
            this.lblOhlcLegend.Location = new System.Drawing.Point(4, 24);
            this.lblOhlcLegend.Name = "lblOhlcLegend";
            this.lblOhlcLegend.Size = new System.Drawing.Size(0, 14);
            this.lblOhlcLegend.TabIndex = 0;
            this.lblOhlcLegend.Visible = false;
            // 
            // formsPlotVolume — 거래량 (lblDateBox 를 아래 가운데 얹음)
            // 
            this.formsPlotVolume.Controls.Add(this.lblDateBox);
            this.formsPlotVolume.Dock = System.Windows.Forms.DockStyle.Fill;
            this.formsPlotVolume.Location = new System.Drawing.Point(0, 0);
            this.formsPlotVolume.Name = "formsPlotVolume";
            this.formsPlotVolume.Size = new System.Drawing.Size(986, 105);
            this.formsPlotVolume.TabIndex = 0;
            this.lblDateBox.Appearance.BackColor = System.Drawing.Color.Black;
            this.lblDateBox.Appearance.ForeColor = System.Drawing.Color.Yellow;
            this.lblDateBox.Location = new System.Drawing.Point(0, 88);
            this.lblDateBox.Name = "lblDateBox";
            this.lblDateBox.Size = new System.Drawing.Size(0, 14);
            this.lblDateBox.TabIndex = 0;
            this.lblDateBox.Visible = false;
            // 
            // hScrollBar1 — Value = 첫 보이는 봉, LargeChange = 보이는 봉 수
            // 
            this.hScrollBar1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.hScrollBar1.Enabled = false;
            this.hScrollBar1.Location = new System.Drawing.Point(2, 537);
            this.hScrollBar1.Name = "hScrollBar1";
            this.hScrollBar1.Size = new System.Drawing.Size(986, 17);
            this.hScrollBar1.TabIndex = 1;
            // 
            // panelControl2 — 오른쪽: 선 목록 / 매매 · 알람
            // 
            this.panelControl2.Controls.Add(this.splitContainerControlLineSognal);
            this.panelControl2.Dock = System.Windows.Forms.DockStyle.Right;
            this.panelControl2.Location = new System.Drawing.Point(990, 84);
            this.panelControl2.Name = "panelControl2";
            this.panelControl2.Size = new System.Drawing.Size(210, 556);
            this.panelControl2.TabIndex = 3;
            // 
            // splitContainerControlLineSognal — 위(Panel1) 선 · 사선, 아래(Panel2) 매매설정 · 알람
            // 
            this.splitContainerControlLineSognal.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainerControlLineSognal.FixedPanel = DevExpress.XtraEditors.SplitFixedPanel.Panel2;
            this.splitContainerControlLineSognal.Horizontal = false;
            this.splitContainerControlLineSognal.Location = new System.Drawing.Point(2, 2);
            this.splitContainerControlLineSognal.Name = "splitContainerControlLineSognal";
            this.splitContainerControlLineSognal.Panel1.Controls.Add(this.lineGgrid);
            this.splitContainerControlLineSognal.Panel1.Controls.Add(this.panelControl5);
            this.splitContainerControlLineSognal.Panel1.Controls.Add(this.panelControl3);
            this.splitContainerControlLineSognal.Panel1.Controls.Add(this.panelControl6);
            this.splitContainerControlLineSognal.Panel2.Controls.Add(this.lblTrade);
            this.splitContainerControlLineSognal.Panel2.Controls.Add(this.panel알람Section);
            this.splitContainerControlLineSognal.Size = new System.Drawing.Size(206, 552);
            this.splitContainerControlLineSognal.SplitterPosition = 250;
            this.splitContainerControlLineSognal.TabIndex = 0;
            // 
            // panelControl6 — 선 표시 · 사선 표시 · 사선 그리기 · 사선 지우기
            // 
            this.panelControl6.Controls.Add(this.btnRemoveDiagonal);
            this.panelControl6.Controls.Add(this.btnDiagonal);
            this.panelControl6.Controls.Add(this.btnDisplayDiagonal);
            this.panelControl6.Controls.Add(this.btnLineDisplay);
            this.panelControl6.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelControl6.Name = "panelControl6";
            this.panelControl6.Size = new System.Drawing.Size(206, 26);
            this.panelControl6.TabIndex = 0;
            this.btnLineDisplay.Checked = true;
            this.btnLineDisplay.Dock = System.Windows.Forms.DockStyle.Left;
            this.btnLineDisplay.Name = "btnLineDisplay";
            this.btnLineDisplay.Size = new System.Drawing.Size(36, 22);
            this.btnLineDisplay.TabIndex = 0;
            this.btnLineDisplay.TabStop = false;
            this.btnLineDisplay.Text = "선";
            this.btnLineDisplay.ToolTip = "가로선 보이기/숨기기";
            this.btnLineDisplay.CheckedChanged += new System.EventHandler(this.btnLineDisplay_CheckedChanged);
            this.btnDisplayDiagonal.Checked = true;
            this.btnDisplayDiagonal.Dock = System.Windows.Forms.DockStyle.Left;
            this.btnDisplayDiagonal.Name = "btnDisplayDiagonal";
            this.btnDisplayDiagonal.Size = new System.Drawing.Size(36, 22);
            this.btnDisplayDiagonal.TabIndex = 1;
            this.btnDisplayDiagonal.TabStop = false;
            this.btnDisplayDiagonal.Text = "사선";
            this.btnDisplayDiagonal.ToolTip = "사선 보이기/숨기기";
            this.btnDisplayDiagonal.CheckedChanged += new System.EventHandler(this.btnDisplayDiagonal_CheckedChanged);
            this.btnDiagonal.Dock = System.Windows.Forms.DockStyle.Left;
            this.btnDiagonal.Name = "btnDiagonal";
            this.btnDiagonal.Size = new System.Drawing.Size(60, 22);
            this.btnDiagonal.TabIndex = 2;
            this.btnDiagonal.TabStop = false;
            this.btnDiagonal.Text = "사선긋기";
            this.btnDiagonal.ToolTip = "켜고 가격차트를 끌면 사선";
            this.btnRemoveDiagonal.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btnRemoveDiagonal.Name = "btnRemoveDiagonal";
            this.btnRemoveDiagonal.TabIndex = 3;
            this.btnRemoveDiagonal.TabStop = false;
            this.btnRemoveDiagonal.Text = "사선지우기";
            this.btnRemoveDiagonal.Click += new System.EventHandler(this.btnRemoveDiagonal_Click);
            // 
            // panelControl3 — 선택한 사선 조정 (버튼은 CreateDiagonalAdjustButtons 가 만든다)
            // 
            this.panelControl3.Appearance.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(45)))), ((int)(((byte)(45)))), ((int)(((byte)(48)))));
            this.panelControl3.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelControl3.Name = "panelControl3";
            this.panelControl3.Size = new System.Drawing.Size(206, 65);
            this.panelControl3.TabIndex = 1;
            this.panelControl3.Visible = false;
            // 
            // panelControl5 — 가로선 값 입력 (Enter) · 라인 지우기
            // 
            this.panelControl5.Controls.Add(this.txtAddLine);
            this.panelControl5.Controls.Add(this.btnRemoveLine);
            this.panelControl5.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelControl5.Name = "panelControl5";
            this.panelControl5.Size = new System.Drawing.Size(206, 26);
            this.panelControl5.TabIndex = 2;
            this.txtAddLine.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtAddLine.Name = "txtAddLine";
            this.txtAddLine.TabIndex = 0;
            this.txtAddLine.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtAddLine_KeyDown);
            this.txtAddLine.Click += new System.EventHandler(this.txtAddLine_Click);
            this.btnRemoveLine.Dock = System.Windows.Forms.DockStyle.Right;
            this.btnRemoveLine.Name = "btnRemoveLine";
            this.btnRemoveLine.Size = new System.Drawing.Size(89, 22);
            this.btnRemoveLine.TabIndex = 1;
            this.btnRemoveLine.TabStop = false;
            this.btnRemoveLine.Text = "라인지우기";
            this.btnRemoveLine.Click += new System.EventHandler(this.btnRemoveLine_Click);
            // 
            // lineGgrid / gridView2 — 이 종목의 가로선 (값, 주기)
            // 
            this.lineGgrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lineGgrid.MainView = this.gridView2;
            this.lineGgrid.Name = "lineGgrid";
            this.lineGgrid.TabIndex = 3;
            this.lineGgrid.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] { this.gridView2 });
            this.gridView2.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] { this.gridColumnValue, this.gridColumnJoogi });
            this.gridView2.GridControl = this.lineGgrid;
            this.gridView2.Name = "gridView2";
            this.gridView2.OptionsView.ShowGroupPanel = false;
            this.gridView2.SortInfo.AddRange(new DevExpress.XtraGrid.Columns.GridColumnSortInfo[] {
                new DevExpress.XtraGrid.Columns.GridColumnSortInfo(this.gridColumnValue, DevExpress.Data.ColumnSortOrder.Descending)});
            this.gridView2.CellValueChanged += new DevExpress.XtraGrid.Views.Base.CellValueChangedEventHandler(this.gridView2_CellValueChanged);
            this.gridView2.ShownEditor += new System.EventHandler(this.gridView2_ShownEditor);
            this.gridView2.MouseDown += new System.Windows.Forms.MouseEventHandler(this.gridView2_MouseDown);
            this.gridColumnValue.Caption = "값";
            this.gridColumnValue.DisplayFormat.FormatString = "#,#";
            this.gridColumnValue.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.gridColumnValue.FieldName = "value";
            this.gridColumnValue.Name = "gridColumnValue";
            this.gridColumnValue.Visible = true;
            this.gridColumnValue.VisibleIndex = 0;
            this.gridColumnValue.Width = 110;
            this.gridColumnJoogi.Caption = "주기";
            this.gridColumnJoogi.FieldName = "joogi";
            this.gridColumnJoogi.Name = "gridColumnJoogi";
            this.gridColumnJoogi.OptionsColumn.AllowEdit = false;
            this.gridColumnJoogi.Visible = true;
            this.gridColumnJoogi.VisibleIndex = 1;
            this.gridColumnJoogi.Width = 70;
            // 
            // lblTrade — 매매설정 요약 (헤더 panel매매Header 는 Setup매매설정버튼 이 붙인다)
            // 
            this.lblTrade.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblTrade.Name = "lblTrade";
            this.lblTrade.Properties.ReadOnly = true;
            this.lblTrade.TabIndex = 0;
            this.lblTrade.TabStop = false;
            // 
            // panel알람Section — 알람 헤더(추가/수정/삭제) + lblAlarm
            // 
            this.panel알람Section.Controls.Add(this.lblAlarm);
            this.panel알람Section.Controls.Add(this.panel알람Header);
            this.panel알람Section.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel알람Section.Name = "panel알람Section";
            this.panel알람Section.Size = new System.Drawing.Size(206, 120);
            this.panel알람Section.TabIndex = 1;
            this.lblAlarm.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblAlarm.Name = "lblAlarm";
            this.lblAlarm.Properties.ReadOnly = true;
            this.lblAlarm.TabIndex = 1;
            this.lblAlarm.TabStop = false;
            this.panel알람Header.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(40)))), ((int)(((byte)(40)))), ((int)(((byte)(40)))));
            this.panel알람Header.Controls.Add(this.lbl알람Header);
            this.panel알람Header.Controls.Add(this.btn알람추가);
            this.panel알람Header.Controls.Add(this.btn알람수정);
            this.panel알람Header.Controls.Add(this.btn알람삭제);
            this.panel알람Header.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel알람Header.Name = "panel알람Header";
            this.panel알람Header.Size = new System.Drawing.Size(206, 22);
            this.panel알람Header.TabIndex = 0;
            this.lbl알람Header.Appearance.Font = new System.Drawing.Font("굴림", 9F, System.Drawing.FontStyle.Bold);
            this.lbl알람Header.Appearance.ForeColor = System.Drawing.Color.White;
            this.lbl알람Header.Location = new System.Drawing.Point(2, 4);
            this.lbl알람Header.Name = "lbl알람Header";
            this.lbl알람Header.Text = "알람설정";
            this.btn알람추가.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.btn알람추가.Location = new System.Drawing.Point(116, 1);
            this.btn알람추가.Name = "btn알람추가";
            this.btn알람추가.Size = new System.Drawing.Size(26, 20);
            this.btn알람추가.Text = "+";
            this.btn알람수정.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.btn알람수정.Location = new System.Drawing.Point(142, 1);
            this.btn알람수정.Name = "btn알람수정";
            this.btn알람수정.Size = new System.Drawing.Size(36, 20);
            this.btn알람수정.Text = "수정";
            this.btn알람수정.Visible = false;
            this.btn알람삭제.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.btn알람삭제.Location = new System.Drawing.Point(180, 1);
            this.btn알람삭제.Name = "btn알람삭제";
            this.btn알람삭제.Size = new System.Drawing.Size(26, 20);
            this.btn알람삭제.Text = "-";
            this.btn알람삭제.Visible = false;
            // 
            // pnlTop2 — 아래 종목정보 (ucJmInfor), chkedBtnHadan 으로 보이기/숨기기
            // 
            this.pnlTop2.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlTop2.Location = new System.Drawing.Point(0, 640);
            this.pnlTop2.Name = "pnlTop2";
            this.pnlTop2.Size = new System.Drawing.Size(1200, 200);
            this.pnlTop2.TabIndex = 4;
            // 
            // pnlCurrent — 정보창 크기 기준 (숨김; 정보는 InfoOverlay 가 띄운다)
            // 
            this.pnlCurrent.Location = new System.Drawing.Point(300, 120);
            this.pnlCurrent.Name = "pnlCurrent";
            this.pnlCurrent.Size = new System.Drawing.Size(135, 150);
            this.pnlCurrent.TabIndex = 5;
            this.pnlCurrent.Visible = false;
            // 
            // lbxJm — 종목 검색 결과 (txtJmCode 아래에 뜬다)
            // 
            this.lbxJm.Location = new System.Drawing.Point(3, 29);
            this.lbxJm.Name = "lbxJm";
            this.lbxJm.Size = new System.Drawing.Size(220, 240);
            this.lbxJm.TabIndex = 6;
            this.lbxJm.Visible = false;
            this.lbxJm.MouseDown += new System.Windows.Forms.MouseEventHandler(this.lbxJm_MouseDown);
            this.lbxJm.KeyDown += new System.Windows.Forms.KeyEventHandler(this.lbxJm_KeyDown);
            // 
            // listBoxBookmark — 북마크 그룹 (lblJmName 아래에 뜬다)
            // 
            this.listBoxBookmark.Location = new System.Drawing.Point(77, 27);
            this.listBoxBookmark.Name = "listBoxBookmark";
            this.listBoxBookmark.Size = new System.Drawing.Size(190, 240);
            this.listBoxBookmark.TabIndex = 7;
            this.listBoxBookmark.Visible = false;
            this.listBoxBookmark.MouseDown += new System.Windows.Forms.MouseEventHandler(this.listBoxBookmark_MouseDown);
            this.listBoxBookmark.LostFocus += new System.EventHandler(this.listBoxBookmark_LostFocus);
            this.listBoxBookmark.MouseLeave += new System.EventHandler(this.listBoxBookmark_MouseLeave);
            // 
            // toastNotificationsManager1 — [0] 그림 저장, [1] 클립보드 복사
            // 
            toastNotification1.Body = "차트 그림을 저장했습니다.";
            toastNotification1.Caption = "HEALER";
            toastNotification1.ID = "chartImageSaved";
            toastNotification2.Body = "차트 그림을 클립보드로 복사했습니다.";
            toastNotification2.Caption = "HEALER";
            toastNotification2.ID = "chartImageClipboard";
            this.toastNotificationsManager1.ApplicationId = "HEALER";
            this.toastNotificationsManager1.Notifications.AddRange(new DevExpress.XtraBars.ToastNotifications.IToastNotificationProperties[] { toastNotification1, toastNotification2 });
            // 
            // ucChartNew
            // 
            this.Controls.Add(this.lbxJm);
            this.Controls.Add(this.listBoxBookmark);
            this.Controls.Add(this.pnlCurrent);
            this.Controls.Add(this.pnlChart);
            this.Controls.Add(this.panelControl2);
            this.Controls.Add(this.pnlTop2);
            this.Controls.Add(this.panelControl4);
            this.Controls.Add(this.panelControl1);
            this.Name = "ucChartNew";
            this.Size = new System.Drawing.Size(1200, 840);
            this.panelControl1.ResumeLayout(false);
            this.panelControl4.ResumeLayout(false);
            this.pnlChart.ResumeLayout(false);
            this.splitChart.Panel1.ResumeLayout(false);
            this.splitChart.Panel2.ResumeLayout(false);
            this.splitChart.ResumeLayout(false);
            this.panelControl2.ResumeLayout(false);
            this.panelControl6.ResumeLayout(false);
            this.panelControl5.ResumeLayout(false);
            this.panel알람Section.ResumeLayout(false);
            this.panel알람Header.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        private DevExpress.XtraEditors.PanelControl panelControl1;
        private DevExpress.XtraEditors.TextEdit txtJmCode;
        private DevExpress.XtraEditors.LabelControl lblJmName;
        private DevExpress.XtraEditors.CheckButton btn30s;
        private DevExpress.XtraEditors.CheckButton btnMin;
        private DevExpress.XtraEditors.SpinEdit iptMin;
        private DevExpress.XtraEditors.CheckButton btnDay;
        private DevExpress.XtraEditors.CheckButton btnWeek;
        private DevExpress.XtraEditors.CheckButton btnMonth;
        private DevExpress.XtraEditors.DateEdit dateEdit1;
        private DevExpress.XtraEditors.SpinEdit intInputCnt;
        private DevExpress.XtraEditors.SpinEdit intInputCntView;
        private DevExpress.XtraEditors.SimpleButton btnDataPlus;
        private DevExpress.XtraEditors.SimpleButton btnAutoViewCnt;
        private DevExpress.XtraEditors.SimpleButton btnYscaleDwn;
        private DevExpress.XtraEditors.CheckButton btnLogScale;
        private DevExpress.XtraEditors.CheckButton btnScaleY;
        private DevExpress.XtraEditors.SimpleButton btnScreenShot;
        private DevExpress.XtraEditors.SimpleButton btnDwnLoadChartData;
        private DevExpress.XtraEditors.SimpleButton btnSetting;
        private DevExpress.XtraEditors.CheckEdit chkTopFrm;
        private DevExpress.XtraEditors.CheckButton chkedBtnLeft;
        private DevExpress.XtraEditors.CheckButton chkedBtnHadan;
        private DevExpress.XtraEditors.SimpleButton btnHadanUp;
        private DevExpress.XtraEditors.SimpleButton btnHadanDown;
        private DevExpress.XtraEditors.CheckButton btnMa5;
        private DevExpress.XtraEditors.CheckButton btnMa20;
        private DevExpress.XtraEditors.CheckButton btnMa60;
        private DevExpress.XtraEditors.CheckButton btnMa120;
        private DevExpress.XtraEditors.CheckButton btnMa240;
        private DevExpress.XtraEditors.CheckButton btnMa330;
        private DevExpress.XtraEditors.CheckButton btnMaQuestion;
        private DevExpress.XtraEditors.TextEdit spinMaQuestion2;
        private DevExpress.XtraEditors.CheckButton btnBollinger;
        private DevExpress.XtraEditors.ComboBoxEdit cBoxJisu;
        private DevExpress.XtraEditors.CheckButton btnJisu;
        private DevExpress.XtraEditors.LabelControl lblJisu;
        private DevExpress.XtraEditors.CheckEdit chkHtsTo;
        private DevExpress.XtraEditors.CheckEdit chkHtsFrom;
        private DevExpress.XtraEditors.CheckEdit chkLineanghanga;
        private DevExpress.XtraEditors.PanelControl panelControl4;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
        private DevExpress.XtraEditors.PanelControl pnlChart;
        private System.Windows.Forms.SplitContainer splitChart;
        private ScottPlot.WinForms.FormsPlot formsPlotPrice;
        private DevExpress.XtraEditors.LabelControl lblOhlcLegend;
        private ScottPlot.WinForms.FormsPlot formsPlotVolume;
        private DevExpress.XtraEditors.LabelControl lblDateBox;
        private DevExpress.XtraEditors.HScrollBar hScrollBar1;
        private DevExpress.XtraEditors.PanelControl panelControl2;
        private DevExpress.XtraEditors.SplitContainerControl splitContainerControlLineSognal;
        private DevExpress.XtraEditors.PanelControl panelControl6;
        private DevExpress.XtraEditors.CheckButton btnLineDisplay;
        private DevExpress.XtraEditors.CheckButton btnDisplayDiagonal;
        private DevExpress.XtraEditors.CheckButton btnDiagonal;
        private DevExpress.XtraEditors.SimpleButton btnRemoveDiagonal;
        private DevExpress.XtraEditors.PanelControl panelControl3;
        private DevExpress.XtraEditors.PanelControl panelControl5;
        private DevExpress.XtraEditors.TextEdit txtAddLine;
        private DevExpress.XtraEditors.SimpleButton btnRemoveLine;
        private DevExpress.XtraGrid.GridControl lineGgrid;
        private DevExpress.XtraGrid.Views.Grid.GridView gridView2;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumnValue;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumnJoogi;
        private DevExpress.XtraEditors.MemoEdit lblTrade;
        private System.Windows.Forms.Panel panel알람Section;
        private DevExpress.XtraEditors.MemoEdit lblAlarm;
        private System.Windows.Forms.Panel panel알람Header;
        private DevExpress.XtraEditors.LabelControl lbl알람Header;
        private DevExpress.XtraEditors.SimpleButton btn알람추가;
        private DevExpress.XtraEditors.SimpleButton btn알람수정;
        private DevExpress.XtraEditors.SimpleButton btn알람삭제;
        private DevExpress.XtraEditors.PanelControl pnlTop2;
        private DevExpress.XtraEditors.PanelControl pnlCurrent;
        private DevExpress.XtraEditors.ListBoxControl lbxJm;
        private DevExpress.XtraEditors.ListBoxControl listBoxBookmark;
        private DevExpress.XtraBars.ToastNotifications.ToastNotificationsManager toastNotificationsManager1;
    }
}
