namespace HEALER
{
    partial class ucJmInfor
    {
        private System.ComponentModel.IContainer components = null;

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            DevExpress.XtraEditors.ButtonsPanelControl.ButtonImageOptions buttonImageOptions4 = new DevExpress.XtraEditors.ButtonsPanelControl.ButtonImageOptions();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ucJmInfor));
            DevExpress.XtraEditors.ButtonsPanelControl.ButtonImageOptions buttonImageOptions5 = new DevExpress.XtraEditors.ButtonsPanelControl.ButtonImageOptions();
            DevExpress.XtraEditors.ButtonsPanelControl.ButtonImageOptions buttonImageOptions1 = new DevExpress.XtraEditors.ButtonsPanelControl.ButtonImageOptions();
            this.groupControl1 = new DevExpress.XtraEditors.GroupControl();
            this.btnThemaChart = new DevExpress.XtraEditors.SimpleButton();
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
            this.grpSayoo = new DevExpress.XtraEditors.GroupControl();
            this.gridSayoo = new DevExpress.XtraGrid.GridControl();
            this.gridView2 = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.colmydate1 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colgubun = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colsayoo = new DevExpress.XtraGrid.Columns.GridColumn();
            this.repositoryItemMemoEdit2 = new DevExpress.XtraEditors.Repository.RepositoryItemMemoEdit();
            this.gridJminfor = new DevExpress.XtraGrid.GridControl();
            this.gridView1 = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.colmydate = new DevExpress.XtraGrid.Columns.GridColumn();
            this.coltext = new DevExpress.XtraGrid.Columns.GridColumn();
            this.repositoryItemMemoEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemMemoEdit();
            this.memoEditTodayReason = new DevExpress.XtraEditors.MemoEdit();
            this.groupControl5 = new DevExpress.XtraEditors.GroupControl();
            this.panelControl1 = new DevExpress.XtraEditors.PanelControl();
            this.mEditScenario = new DevExpress.XtraEditors.MemoEdit();
            this.sidePanel1 = new DevExpress.XtraEditors.SidePanel();
            this.sidePanel2 = new DevExpress.XtraEditors.SidePanel();
            this.sidePanel3 = new DevExpress.XtraEditors.SidePanel();
            this.sidePanel4 = new DevExpress.XtraEditors.SidePanel();
            this.btnHdrRefresh = new DevExpress.XtraEditors.SimpleButton();
            this.btnHdrAdd = new DevExpress.XtraEditors.SimpleButton();
            this.btnHdrDel = new DevExpress.XtraEditors.SimpleButton();
            this.tabPane1 = new DevExpress.XtraBars.Navigation.TabPane();
            this.tabNavigationPage1 = new DevExpress.XtraBars.Navigation.TabNavigationPage();
            this.tabNavigationPage2 = new DevExpress.XtraBars.Navigation.TabNavigationPage();
            this.sidePanel5 = new DevExpress.XtraEditors.SidePanel();
            ((System.ComponentModel.ISupportInitialize)(this.groupControl1)).BeginInit();
            this.groupControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridControl1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridViewThema)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.grpConThemaJms)).BeginInit();
            this.grpConThemaJms.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridControl2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridViewThemaJm)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.grpSayoo)).BeginInit();
            this.grpSayoo.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridSayoo)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemMemoEdit2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridJminfor)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemMemoEdit1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.memoEditTodayReason.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.groupControl5)).BeginInit();
            this.groupControl5.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.panelControl1)).BeginInit();
            this.panelControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.mEditScenario.Properties)).BeginInit();
            this.sidePanel1.SuspendLayout();
            this.sidePanel2.SuspendLayout();
            this.sidePanel3.SuspendLayout();
            this.sidePanel4.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.tabPane1)).BeginInit();
            this.tabPane1.SuspendLayout();
            this.tabNavigationPage1.SuspendLayout();
            this.tabNavigationPage2.SuspendLayout();
            this.sidePanel5.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupControl1
            // 
            this.groupControl1.AppearanceCaption.Font = new System.Drawing.Font("굴림", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(129)));
            this.groupControl1.AppearanceCaption.Options.UseFont = true;
            this.groupControl1.Controls.Add(this.btnThemaChart);
            this.groupControl1.Controls.Add(this.gridControl1);
            this.groupControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupControl1.Location = new System.Drawing.Point(0, 0);
            this.groupControl1.Name = "groupControl1";
            this.groupControl1.Size = new System.Drawing.Size(181, 297);
            this.groupControl1.TabIndex = 0;
            this.groupControl1.Text = "테마군";
            // 
            // btnThemaChart
            // 
            this.btnThemaChart.Location = new System.Drawing.Point(106, 1);
            this.btnThemaChart.Name = "btnThemaChart";
            this.btnThemaChart.Size = new System.Drawing.Size(75, 21);
            this.btnThemaChart.TabIndex = 2;
            this.btnThemaChart.Text = "테마차트";
            // 
            // gridControl1
            // 
            this.gridControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridControl1.Location = new System.Drawing.Point(2, 23);
            this.gridControl1.MainView = this.gridViewThema;
            this.gridControl1.Name = "gridControl1";
            this.gridControl1.Size = new System.Drawing.Size(177, 272);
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
            this.gridViewThema.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.gridViewThema.OptionsView.ShowColumnHeaders = false;
            this.gridViewThema.OptionsView.ShowGroupPanel = false;
            this.gridViewThema.OptionsView.ShowIndicator = false;
            this.gridViewThema.RowCellClick += new DevExpress.XtraGrid.Views.Grid.RowCellClickEventHandler(this.gridViewThema_RowCellClick);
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
            this.grpConThemaJms.AppearanceCaption.Font = new System.Drawing.Font("굴림", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(129)));
            this.grpConThemaJms.AppearanceCaption.Options.UseFont = true;
            this.grpConThemaJms.Controls.Add(this.gridControl2);
            this.grpConThemaJms.Dock = System.Windows.Forms.DockStyle.Fill;
            this.grpConThemaJms.Location = new System.Drawing.Point(0, 0);
            this.grpConThemaJms.Name = "grpConThemaJms";
            this.grpConThemaJms.Size = new System.Drawing.Size(288, 297);
            this.grpConThemaJms.TabIndex = 0;
            this.grpConThemaJms.Text = "현재 테마군에 속한 종목들";
            // 
            // gridControl2
            // 
            this.gridControl2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridControl2.Location = new System.Drawing.Point(2, 23);
            this.gridControl2.MainView = this.gridViewThemaJm;
            this.gridControl2.Name = "gridControl2";
            this.gridControl2.Size = new System.Drawing.Size(284, 272);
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
            // grpSayoo
            // 
            this.grpSayoo.AppearanceCaption.Font = new System.Drawing.Font("굴림", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(129)));
            this.grpSayoo.AppearanceCaption.Options.UseFont = true;
            this.grpSayoo.Controls.Add(this.gridSayoo);
            buttonImageOptions4.Image = ((System.Drawing.Image)(resources.GetObject("buttonImageOptions4.Image")));
            buttonImageOptions5.Image = ((System.Drawing.Image)(resources.GetObject("buttonImageOptions5.Image")));
            this.grpSayoo.CustomHeaderButtons.AddRange(new DevExpress.XtraEditors.ButtonPanel.IBaseButton[] {
            new DevExpress.XtraEditors.ButtonsPanelControl.GroupBoxButton("add", false, buttonImageOptions4, DevExpress.XtraBars.Docking2010.ButtonStyle.PushButton, "", -1, true, null, true, false, true, null, -1),
            new DevExpress.XtraEditors.ButtonsPanelControl.GroupBoxButton("delete", false, buttonImageOptions5, DevExpress.XtraBars.Docking2010.ButtonStyle.PushButton, "", -1, true, null, true, false, true, null, -1)});
            this.grpSayoo.CustomHeaderButtonsLocation = DevExpress.Utils.GroupElementLocation.AfterText;
            this.grpSayoo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.grpSayoo.Location = new System.Drawing.Point(0, 0);
            this.grpSayoo.Name = "grpSayoo";
            this.grpSayoo.Size = new System.Drawing.Size(246, 297);
            this.grpSayoo.TabIndex = 2;
            this.grpSayoo.Text = "등락사유";
            this.grpSayoo.CustomButtonClick += new DevExpress.XtraBars.Docking2010.BaseButtonEventHandler(this.grpSayoo_CustomButtonClick);
            // 
            // gridSayoo
            // 
            this.gridSayoo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridSayoo.ImeMode = System.Windows.Forms.ImeMode.Hangul;
            this.gridSayoo.Location = new System.Drawing.Point(2, 23);
            this.gridSayoo.MainView = this.gridView2;
            this.gridSayoo.Name = "gridSayoo";
            this.gridSayoo.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.repositoryItemMemoEdit2});
            this.gridSayoo.Size = new System.Drawing.Size(242, 272);
            this.gridSayoo.TabIndex = 1;
            this.gridSayoo.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gridView2});
            // 
            // gridView2
            // 
            this.gridView2.Appearance.Row.ForeColor = System.Drawing.Color.White;
            this.gridView2.Appearance.Row.Options.UseForeColor = true;
            this.gridView2.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.colmydate1,
            this.colgubun,
            this.colsayoo});
            this.gridView2.DetailHeight = 379;
            this.gridView2.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.None;
            this.gridView2.GridControl = this.gridSayoo;
            this.gridView2.Name = "gridView2";
            this.gridView2.OptionsBehavior.EditingMode = DevExpress.XtraGrid.Views.Grid.GridEditingMode.EditForm;
            this.gridView2.OptionsBehavior.EditorShowMode = DevExpress.Utils.EditorShowMode.MouseDown;
            this.gridView2.OptionsCustomization.AllowColumnMoving = false;
            this.gridView2.OptionsEditForm.EditFormColumnCount = 4;
            this.gridView2.OptionsEditForm.PopupEditFormWidth = 500;
            this.gridView2.OptionsEditForm.ShowOnDoubleClick = DevExpress.Utils.DefaultBoolean.True;
            this.gridView2.OptionsEditForm.ShowOnEnterKey = DevExpress.Utils.DefaultBoolean.False;
            this.gridView2.OptionsEditForm.ShowOnF2Key = DevExpress.Utils.DefaultBoolean.False;
            this.gridView2.OptionsFilter.AllowFilterEditor = false;
            this.gridView2.OptionsFind.AllowFindPanel = false;
            this.gridView2.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.gridView2.OptionsView.RowAutoHeight = true;
            this.gridView2.OptionsView.ShowColumnHeaders = false;
            this.gridView2.OptionsView.ShowGroupExpandCollapseButtons = false;
            this.gridView2.OptionsView.ShowGroupPanel = false;
            this.gridView2.OptionsView.ShowIndicator = false;
            this.gridView2.SortInfo.AddRange(new DevExpress.XtraGrid.Columns.GridColumnSortInfo[] {
            new DevExpress.XtraGrid.Columns.GridColumnSortInfo(this.colmydate1, DevExpress.Data.ColumnSortOrder.Descending)});
            this.gridView2.ShowingPopupEditForm += new DevExpress.XtraGrid.Views.Grid.ShowingPopupEditFormEventHandler(this.gridView2_ShowingPopupEditForm);
            this.gridView2.RowDeleted += new DevExpress.Data.RowDeletedEventHandler(this.gridView2_RowDeleted);
            this.gridView2.RowUpdated += new DevExpress.XtraGrid.Views.Base.RowObjectEventHandler(this.gridView2_RowUpdated);
            // 
            // colmydate1
            // 
            this.colmydate1.AppearanceCell.Options.UseTextOptions = true;
            this.colmydate1.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.colmydate1.Caption = "일자";
            this.colmydate1.FieldName = "mydate";
            this.colmydate1.MinWidth = 23;
            this.colmydate1.Name = "colmydate1";
            this.colmydate1.OptionsColumn.FixedWidth = true;
            this.colmydate1.Visible = true;
            this.colmydate1.VisibleIndex = 0;
            this.colmydate1.Width = 91;
            // 
            // colgubun
            // 
            this.colgubun.AppearanceCell.Options.UseTextOptions = true;
            this.colgubun.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
            this.colgubun.AppearanceCell.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Center;
            this.colgubun.Caption = "변동";
            this.colgubun.DisplayFormat.FormatString = "0.00";
            this.colgubun.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Custom;
            this.colgubun.FieldName = "rate";
            this.colgubun.MinWidth = 23;
            this.colgubun.Name = "colgubun";
            this.colgubun.OptionsColumn.FixedWidth = true;
            this.colgubun.OptionsEditForm.StartNewRow = true;
            this.colgubun.Visible = true;
            this.colgubun.VisibleIndex = 1;
            this.colgubun.Width = 57;
            // 
            // colsayoo
            // 
            this.colsayoo.AppearanceCell.Options.UseTextOptions = true;
            this.colsayoo.AppearanceCell.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Center;
            this.colsayoo.AppearanceCell.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.colsayoo.Caption = "등락사유";
            this.colsayoo.ColumnEdit = this.repositoryItemMemoEdit2;
            this.colsayoo.FieldName = "sayoo";
            this.colsayoo.MinWidth = 23;
            this.colsayoo.Name = "colsayoo";
            this.colsayoo.OptionsEditForm.CaptionLocation = DevExpress.XtraGrid.EditForm.EditFormColumnCaptionLocation.Near;
            this.colsayoo.Visible = true;
            this.colsayoo.VisibleIndex = 2;
            this.colsayoo.Width = 386;
            // 
            // repositoryItemMemoEdit2
            // 
            this.repositoryItemMemoEdit2.Appearance.Options.UseTextOptions = true;
            this.repositoryItemMemoEdit2.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Center;
            this.repositoryItemMemoEdit2.Name = "repositoryItemMemoEdit2";
            // 
            // gridJminfor
            // 
            this.gridJminfor.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridJminfor.ImeMode = System.Windows.Forms.ImeMode.Hangul;
            this.gridJminfor.Location = new System.Drawing.Point(0, 0);
            this.gridJminfor.MainView = this.gridView1;
            this.gridJminfor.Name = "gridJminfor";
            this.gridJminfor.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.repositoryItemMemoEdit1});
            this.gridJminfor.Size = new System.Drawing.Size(549, 262);
            this.gridJminfor.TabIndex = 0;
            this.gridJminfor.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gridView1});
            // 
            // gridView1
            // 
            this.gridView1.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.gridView1.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.colmydate,
            this.coltext});
            this.gridView1.DetailHeight = 325;
            this.gridView1.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.None;
            this.gridView1.GridControl = this.gridJminfor;
            this.gridView1.Name = "gridView1";
            this.gridView1.OptionsBehavior.EditingMode = DevExpress.XtraGrid.Views.Grid.GridEditingMode.EditForm;
            this.gridView1.OptionsBehavior.EditorShowMode = DevExpress.Utils.EditorShowMode.MouseDown;
            this.gridView1.OptionsCustomization.AllowColumnMoving = false;
            this.gridView1.OptionsEditForm.EditFormColumnCount = 5;
            this.gridView1.OptionsEditForm.PopupEditFormWidth = 500;
            this.gridView1.OptionsEditForm.ShowOnDoubleClick = DevExpress.Utils.DefaultBoolean.True;
            this.gridView1.OptionsEditForm.ShowOnEnterKey = DevExpress.Utils.DefaultBoolean.False;
            this.gridView1.OptionsEditForm.ShowOnF2Key = DevExpress.Utils.DefaultBoolean.False;
            this.gridView1.OptionsFilter.AllowFilterEditor = false;
            this.gridView1.OptionsFind.AllowFindPanel = false;
            this.gridView1.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.gridView1.OptionsView.RowAutoHeight = true;
            this.gridView1.OptionsView.ShowColumnHeaders = false;
            this.gridView1.OptionsView.ShowGroupExpandCollapseButtons = false;
            this.gridView1.OptionsView.ShowGroupPanel = false;
            this.gridView1.OptionsView.ShowIndicator = false;
            this.gridView1.SortInfo.AddRange(new DevExpress.XtraGrid.Columns.GridColumnSortInfo[] {
            new DevExpress.XtraGrid.Columns.GridColumnSortInfo(this.colmydate, DevExpress.Data.ColumnSortOrder.Descending)});
            this.gridView1.ShowingPopupEditForm += new DevExpress.XtraGrid.Views.Grid.ShowingPopupEditFormEventHandler(this.gridView1_ShowingPopupEditForm);
            this.gridView1.RowDeleted += new DevExpress.Data.RowDeletedEventHandler(this.gridView1_RowDeleted);
            this.gridView1.RowUpdated += new DevExpress.XtraGrid.Views.Base.RowObjectEventHandler(this.gridView1_RowUpdated);
            // 
            // colmydate
            // 
            this.colmydate.AppearanceCell.Options.UseTextOptions = true;
            this.colmydate.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.colmydate.Caption = "일자";
            this.colmydate.FieldName = "mydate";
            this.colmydate.MinWidth = 23;
            this.colmydate.Name = "colmydate";
            this.colmydate.OptionsColumn.AllowGroup = DevExpress.Utils.DefaultBoolean.False;
            this.colmydate.OptionsColumn.AllowMerge = DevExpress.Utils.DefaultBoolean.False;
            this.colmydate.OptionsColumn.AllowMove = false;
            this.colmydate.OptionsColumn.AllowSize = false;
            this.colmydate.OptionsColumn.FixedWidth = true;
            this.colmydate.OptionsColumn.ShowInCustomizationForm = false;
            this.colmydate.OptionsColumn.ShowInExpressionEditor = false;
            this.colmydate.OptionsEditForm.Caption = "일자:";
            this.colmydate.OptionsEditForm.CaptionLocation = DevExpress.XtraGrid.EditForm.EditFormColumnCaptionLocation.Near;
            this.colmydate.OptionsFilter.AllowFilter = false;
            this.colmydate.Visible = true;
            this.colmydate.VisibleIndex = 0;
            this.colmydate.Width = 96;
            // 
            // coltext
            // 
            this.coltext.AppearanceCell.Options.UseTextOptions = true;
            this.coltext.AppearanceCell.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Center;
            this.coltext.AppearanceCell.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.coltext.Caption = "내용";
            this.coltext.ColumnEdit = this.repositoryItemMemoEdit1;
            this.coltext.FieldName = "text";
            this.coltext.MinWidth = 23;
            this.coltext.Name = "coltext";
            this.coltext.OptionsColumn.AllowGroup = DevExpress.Utils.DefaultBoolean.False;
            this.coltext.OptionsColumn.AllowMove = false;
            this.coltext.OptionsColumn.AllowSort = DevExpress.Utils.DefaultBoolean.False;
            this.coltext.OptionsColumn.ShowInCustomizationForm = false;
            this.coltext.OptionsColumn.ShowInExpressionEditor = false;
            this.coltext.OptionsEditForm.Caption = "내용:";
            this.coltext.OptionsEditForm.CaptionLocation = DevExpress.XtraGrid.EditForm.EditFormColumnCaptionLocation.Near;
            this.coltext.OptionsEditForm.ColumnSpan = 3;
            this.coltext.OptionsEditForm.RowSpan = 8;
            this.coltext.OptionsEditForm.StartNewRow = true;
            this.coltext.OptionsEditForm.UseEditorColRowSpan = false;
            this.coltext.OptionsFilter.AllowFilter = false;
            this.coltext.Visible = true;
            this.coltext.VisibleIndex = 1;
            this.coltext.Width = 414;
            // 
            // repositoryItemMemoEdit1
            // 
            this.repositoryItemMemoEdit1.MaxLength = 500;
            this.repositoryItemMemoEdit1.Name = "repositoryItemMemoEdit1";
            // 
            // memoEditTodayReason
            // 
            this.memoEditTodayReason.Dock = System.Windows.Forms.DockStyle.Fill;
            this.memoEditTodayReason.Location = new System.Drawing.Point(0, 0);
            this.memoEditTodayReason.Name = "memoEditTodayReason";
            this.memoEditTodayReason.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.memoEditTodayReason.Size = new System.Drawing.Size(549, 262);
            this.memoEditTodayReason.TabIndex = 6;
            // 
            // groupControl5
            // 
            this.groupControl5.AppearanceCaption.Font = new System.Drawing.Font("굴림", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(129)));
            this.groupControl5.AppearanceCaption.Options.UseFont = true;
            this.groupControl5.Controls.Add(this.panelControl1);
            buttonImageOptions1.Image = ((System.Drawing.Image)(resources.GetObject("buttonImageOptions1.Image")));
            this.groupControl5.CustomHeaderButtons.AddRange(new DevExpress.XtraEditors.ButtonPanel.IBaseButton[] {
            new DevExpress.XtraEditors.ButtonsPanelControl.GroupBoxButton("save", false, buttonImageOptions1, DevExpress.XtraBars.Docking2010.ButtonStyle.PushButton, "", -1, true, null, true, false, true, null, -1)});
            this.groupControl5.CustomHeaderButtonsLocation = DevExpress.Utils.GroupElementLocation.AfterText;
            this.groupControl5.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupControl5.Location = new System.Drawing.Point(1, 0);
            this.groupControl5.Name = "groupControl5";
            this.groupControl5.Size = new System.Drawing.Size(279, 297);
            this.groupControl5.TabIndex = 0;
            this.groupControl5.Text = "시나리오";
            this.groupControl5.CustomButtonClick += new DevExpress.XtraBars.Docking2010.BaseButtonEventHandler(this.groupControl5_CustomButtonClick);
            // 
            // panelControl1
            // 
            this.panelControl1.Appearance.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(50)))), ((int)(((byte)(50)))), ((int)(((byte)(50)))));
            this.panelControl1.Appearance.Options.UseBackColor = true;
            this.panelControl1.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.panelControl1.Controls.Add(this.mEditScenario);
            this.panelControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelControl1.Location = new System.Drawing.Point(2, 23);
            this.panelControl1.Name = "panelControl1";
            this.panelControl1.Padding = new System.Windows.Forms.Padding(0, 3, 0, 0);
            this.panelControl1.Size = new System.Drawing.Size(275, 272);
            this.panelControl1.TabIndex = 1;
            // 
            // mEditScenario
            // 
            this.mEditScenario.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mEditScenario.EditValue = "";
            this.mEditScenario.ImeMode = System.Windows.Forms.ImeMode.Hangul;
            this.mEditScenario.Location = new System.Drawing.Point(0, 3);
            this.mEditScenario.Name = "mEditScenario";
            this.mEditScenario.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.mEditScenario.Size = new System.Drawing.Size(275, 269);
            this.mEditScenario.TabIndex = 2;
            // 
            // sidePanel1
            // 
            this.sidePanel1.Controls.Add(this.groupControl1);
            this.sidePanel1.Dock = System.Windows.Forms.DockStyle.Left;
            this.sidePanel1.Location = new System.Drawing.Point(0, 0);
            this.sidePanel1.Name = "sidePanel1";
            this.sidePanel1.Size = new System.Drawing.Size(182, 297);
            this.sidePanel1.TabIndex = 3;
            this.sidePanel1.Text = "sidePanel1";
            // 
            // sidePanel2
            // 
            this.sidePanel2.Controls.Add(this.grpConThemaJms);
            this.sidePanel2.Dock = System.Windows.Forms.DockStyle.Left;
            this.sidePanel2.Location = new System.Drawing.Point(182, 0);
            this.sidePanel2.Name = "sidePanel2";
            this.sidePanel2.Size = new System.Drawing.Size(289, 297);
            this.sidePanel2.TabIndex = 3;
            this.sidePanel2.Text = "sidePanel1";
            // 
            // sidePanel3
            // 
            this.sidePanel3.Controls.Add(this.grpSayoo);
            this.sidePanel3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.sidePanel3.Location = new System.Drawing.Point(471, 0);
            this.sidePanel3.Name = "sidePanel3";
            this.sidePanel3.Size = new System.Drawing.Size(246, 297);
            this.sidePanel3.TabIndex = 3;
            this.sidePanel3.Text = "sidePanel1";
            // 
            // sidePanel4
            // 
            this.sidePanel4.Controls.Add(this.btnHdrRefresh);
            this.sidePanel4.Controls.Add(this.btnHdrAdd);
            this.sidePanel4.Controls.Add(this.btnHdrDel);
            this.sidePanel4.Controls.Add(this.tabPane1);
            this.sidePanel4.Dock = System.Windows.Forms.DockStyle.Right;
            this.sidePanel4.Location = new System.Drawing.Point(717, 0);
            this.sidePanel4.Name = "sidePanel4";
            this.sidePanel4.Size = new System.Drawing.Size(550, 297);
            this.sidePanel4.TabIndex = 3;
            this.sidePanel4.Text = "sidePanel1";
            // 
            // btnHdrRefresh
            // 
            this.btnHdrRefresh.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnHdrRefresh.Appearance.Font = new System.Drawing.Font("굴림", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(129)));
            this.btnHdrRefresh.Appearance.Options.UseFont = true;
            this.btnHdrRefresh.Location = new System.Drawing.Point(520, 6);
            this.btnHdrRefresh.Name = "btnHdrRefresh";
            this.btnHdrRefresh.PaintStyle = DevExpress.XtraEditors.Controls.PaintStyles.Light;
            this.btnHdrRefresh.Size = new System.Drawing.Size(22, 22);
            this.btnHdrRefresh.TabIndex = 20;
            this.btnHdrRefresh.Text = "";
            // 
            // btnHdrAdd
            // 
            this.btnHdrAdd.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnHdrAdd.Appearance.Font = new System.Drawing.Font("굴림", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(129)));
            this.btnHdrAdd.Appearance.Options.UseFont = true;
            this.btnHdrAdd.Location = new System.Drawing.Point(496, 6);
            this.btnHdrAdd.Name = "btnHdrAdd";
            this.btnHdrAdd.PaintStyle = DevExpress.XtraEditors.Controls.PaintStyles.Light;
            this.btnHdrAdd.Size = new System.Drawing.Size(22, 22);
            this.btnHdrAdd.TabIndex = 21;
            this.btnHdrAdd.Text = "";
            this.btnHdrAdd.Visible = false;
            // 
            // btnHdrDel
            // 
            this.btnHdrDel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnHdrDel.Appearance.Font = new System.Drawing.Font("굴림", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(129)));
            this.btnHdrDel.Appearance.Options.UseFont = true;
            this.btnHdrDel.Location = new System.Drawing.Point(520, 6);
            this.btnHdrDel.Name = "btnHdrDel";
            this.btnHdrDel.PaintStyle = DevExpress.XtraEditors.Controls.PaintStyles.Light;
            this.btnHdrDel.Size = new System.Drawing.Size(22, 22);
            this.btnHdrDel.TabIndex = 22;
            this.btnHdrDel.Text = "";
            this.btnHdrDel.Visible = false;
            // 
            // tabPane1
            // 
            this.tabPane1.AppearanceButton.Hovered.Font = new System.Drawing.Font("굴림", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(129)));
            this.tabPane1.AppearanceButton.Hovered.Options.UseFont = true;
            this.tabPane1.AppearanceButton.Normal.Font = new System.Drawing.Font("굴림", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(129)));
            this.tabPane1.AppearanceButton.Normal.Options.UseFont = true;
            this.tabPane1.AppearanceButton.Pressed.Font = new System.Drawing.Font("굴림", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(129)));
            this.tabPane1.AppearanceButton.Pressed.ForeColor = System.Drawing.Color.Yellow;
            this.tabPane1.AppearanceButton.Pressed.Options.UseFont = true;
            this.tabPane1.AppearanceButton.Pressed.Options.UseForeColor = true;
            this.tabPane1.Controls.Add(this.tabNavigationPage1);
            this.tabPane1.Controls.Add(this.tabNavigationPage2);
            this.tabPane1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabPane1.Location = new System.Drawing.Point(1, 0);
            this.tabPane1.Name = "tabPane1";
            this.tabPane1.Pages.AddRange(new DevExpress.XtraBars.Navigation.NavigationPageBase[] {
            this.tabNavigationPage1,
            this.tabNavigationPage2});
            this.tabPane1.RegularSize = new System.Drawing.Size(549, 297);
            this.tabPane1.SelectedPage = this.tabNavigationPage1;
            this.tabPane1.Size = new System.Drawing.Size(549, 297);
            this.tabPane1.TabIndex = 1;
            this.tabPane1.Text = "tabPane1";
            // 
            // tabNavigationPage1
            // 
            this.tabNavigationPage1.Caption = "오늘등락사유";
            this.tabNavigationPage1.Controls.Add(this.memoEditTodayReason);
            this.tabNavigationPage1.Name = "tabNavigationPage1";
            this.tabNavigationPage1.Size = new System.Drawing.Size(549, 262);
            // 
            // tabNavigationPage2
            // 
            this.tabNavigationPage2.Caption = "정보모임";
            this.tabNavigationPage2.Controls.Add(this.gridJminfor);
            this.tabNavigationPage2.Name = "tabNavigationPage2";
            this.tabNavigationPage2.Size = new System.Drawing.Size(549, 262);
            // 
            // sidePanel5
            // 
            this.sidePanel5.Controls.Add(this.groupControl5);
            this.sidePanel5.Dock = System.Windows.Forms.DockStyle.Right;
            this.sidePanel5.Location = new System.Drawing.Point(1267, 0);
            this.sidePanel5.Name = "sidePanel5";
            this.sidePanel5.Size = new System.Drawing.Size(280, 297);
            this.sidePanel5.TabIndex = 3;
            this.sidePanel5.Text = "sidePanel1";
            // 
            // ucJmInfor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.sidePanel3);
            this.Controls.Add(this.sidePanel4);
            this.Controls.Add(this.sidePanel2);
            this.Controls.Add(this.sidePanel1);
            this.Controls.Add(this.sidePanel5);
            this.DoubleBuffered = true;
            this.Name = "ucJmInfor";
            this.Padding = new System.Windows.Forms.Padding(0, 0, 3, 3);
            this.Size = new System.Drawing.Size(1550, 300);
            ((System.ComponentModel.ISupportInitialize)(this.groupControl1)).EndInit();
            this.groupControl1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gridControl1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridViewThema)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.grpConThemaJms)).EndInit();
            this.grpConThemaJms.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gridControl2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridViewThemaJm)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.grpSayoo)).EndInit();
            this.grpSayoo.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gridSayoo)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemMemoEdit2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridJminfor)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemMemoEdit1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.memoEditTodayReason.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.groupControl5)).EndInit();
            this.groupControl5.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.panelControl1)).EndInit();
            this.panelControl1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.mEditScenario.Properties)).EndInit();
            this.sidePanel1.ResumeLayout(false);
            this.sidePanel2.ResumeLayout(false);
            this.sidePanel3.ResumeLayout(false);
            this.sidePanel4.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.tabPane1)).EndInit();
            this.tabPane1.ResumeLayout(false);
            this.tabNavigationPage1.ResumeLayout(false);
            this.tabNavigationPage2.ResumeLayout(false);
            this.sidePanel5.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private DevExpress.XtraEditors.GroupControl groupControl1;
        private DevExpress.XtraEditors.GroupControl grpConThemaJms;
        private DevExpress.XtraEditors.GroupControl grpSayoo;
        private DevExpress.XtraEditors.GroupControl groupControl5;
        private DevExpress.XtraEditors.PanelControl panelControl1;
        private DevExpress.XtraGrid.GridControl gridJminfor;
        private DevExpress.XtraGrid.Views.Grid.GridView gridView1;
        private DevExpress.XtraEditors.MemoEdit mEditScenario;
        private DevExpress.XtraGrid.Columns.GridColumn colmydate;
        private DevExpress.XtraGrid.Columns.GridColumn coltext;
        private DevExpress.XtraEditors.Repository.RepositoryItemMemoEdit repositoryItemMemoEdit1;
        private DevExpress.XtraGrid.GridControl gridSayoo;
        private DevExpress.XtraEditors.Repository.RepositoryItemMemoEdit repositoryItemMemoEdit2;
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
        private DevExpress.XtraGrid.Views.Grid.GridView gridView2;
        private DevExpress.XtraGrid.Columns.GridColumn colmydate1;
        private DevExpress.XtraGrid.Columns.GridColumn colgubun;
        private DevExpress.XtraGrid.Columns.GridColumn colsayoo;
        private DevExpress.XtraEditors.SidePanel sidePanel1;
        private DevExpress.XtraEditors.SidePanel sidePanel2;
        private DevExpress.XtraEditors.SidePanel sidePanel3;
        private DevExpress.XtraEditors.SidePanel sidePanel4;
        private DevExpress.XtraEditors.SidePanel sidePanel5;
        private DevExpress.XtraEditors.SimpleButton btnThemaChart;
        private DevExpress.XtraEditors.MemoEdit memoEditTodayReason;
        private DevExpress.XtraBars.Navigation.TabPane tabPane1;
        private DevExpress.XtraBars.Navigation.TabNavigationPage tabNavigationPage1;
        private DevExpress.XtraBars.Navigation.TabNavigationPage tabNavigationPage2;
        private DevExpress.XtraEditors.SimpleButton btnHdrRefresh;
        private DevExpress.XtraEditors.SimpleButton btnHdrAdd;
        private DevExpress.XtraEditors.SimpleButton btnHdrDel;
    }
}
