namespace HEALER
{
    partial class ucBookmark
    {
        private System.ComponentModel.IContainer components = null;

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ucBookmark));
            DevExpress.XtraEditors.Controls.EditorButtonImageOptions editorButtonImageOptions1 = new DevExpress.XtraEditors.Controls.EditorButtonImageOptions();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject1 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject2 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject3 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject4 = new DevExpress.Utils.SerializableAppearanceObject();
            this.splitContainerControl1 = new DevExpress.XtraEditors.SplitContainerControl();
            this.gridControlParent = new DevExpress.XtraGrid.GridControl();
            this.gridViewParent = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.gridColumn1 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.panelControl1 = new DevExpress.XtraEditors.PanelControl();
            this.toggleSwitchEdit = new DevExpress.XtraEditors.ToggleSwitch();
            this.txtGroupName = new DevExpress.XtraEditors.TextEdit();
            this.labelControl1 = new DevExpress.XtraEditors.LabelControl();
            this.btnDeleteGroup = new DevExpress.XtraEditors.SimpleButton();
            this.btnAddGroup = new DevExpress.XtraEditors.SimpleButton();
            this.gridControlChild = new DevExpress.XtraGrid.GridControl();
            this.gridViewChild = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.gridColumnGb = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gClmChildCode = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumn3 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.repositoryItemSpinEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemSpinEdit();
            this.gridColumn4 = new DevExpress.XtraGrid.Columns.GridColumn();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerControl1)).BeginInit();
            this.splitContainerControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridControlParent)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridViewParent)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelControl1)).BeginInit();
            this.panelControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.toggleSwitchEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtGroupName.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridControlChild)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridViewChild)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemSpinEdit1)).BeginInit();
            this.SuspendLayout();
            // 
            // splitContainerControl1
            // 
            this.splitContainerControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainerControl1.Horizontal = false;
            this.splitContainerControl1.Location = new System.Drawing.Point(0, 0);
            this.splitContainerControl1.Name = "splitContainerControl1";
            this.splitContainerControl1.Panel1.Controls.Add(this.gridControlParent);
            this.splitContainerControl1.Panel1.Controls.Add(this.panelControl1);
            this.splitContainerControl1.Panel1.Text = "Panel1";
            this.splitContainerControl1.Panel2.Controls.Add(this.gridControlChild);
            this.splitContainerControl1.Panel2.Text = "Panel2";
            this.splitContainerControl1.Size = new System.Drawing.Size(346, 927);
            this.splitContainerControl1.SplitterPosition = 327;
            this.splitContainerControl1.TabIndex = 1;
            // 
            // gridControlParent
            // 
            this.gridControlParent.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridControlParent.Location = new System.Drawing.Point(0, 29);
            this.gridControlParent.MainView = this.gridViewParent;
            this.gridControlParent.Name = "gridControlParent";
            this.gridControlParent.Size = new System.Drawing.Size(346, 298);
            this.gridControlParent.TabIndex = 0;
            this.gridControlParent.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gridViewParent});
            // 
            // gridViewParent
            // 
            this.gridViewParent.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.gridViewParent.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.gridColumn1});
            this.gridViewParent.DetailHeight = 379;
            this.gridViewParent.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.RowFocus;
            this.gridViewParent.GridControl = this.gridControlParent;
            this.gridViewParent.Name = "gridViewParent";
            this.gridViewParent.OptionsBehavior.Editable = false;
            this.gridViewParent.OptionsDetail.EnableMasterViewMode = false;
            this.gridViewParent.OptionsFilter.AllowColumnMRUFilterList = false;
            this.gridViewParent.OptionsFilter.AllowFilterEditor = false;
            this.gridViewParent.OptionsFilter.AllowFilterIncrementalSearch = false;
            this.gridViewParent.OptionsFilter.AllowMRUFilterList = false;
            this.gridViewParent.OptionsFilter.ShowAllTableValuesInCheckedFilterPopup = false;
            this.gridViewParent.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.gridViewParent.OptionsSelection.EnableAppearanceHideSelection = false;
            this.gridViewParent.OptionsView.ShowColumnHeaders = false;
            this.gridViewParent.OptionsView.ShowGroupPanel = false;
            this.gridViewParent.OptionsView.ShowIndicator = false;
            this.gridViewParent.MouseDown += new System.Windows.Forms.MouseEventHandler(this.gridViewParent_MouseDown);
            // 
            // gridColumn1
            // 
            this.gridColumn1.Caption = "gridColumn1";
            this.gridColumn1.FieldName = "groupName";
            this.gridColumn1.MinWidth = 23;
            this.gridColumn1.Name = "gridColumn1";
            this.gridColumn1.OptionsColumn.AllowSort = DevExpress.Utils.DefaultBoolean.False;
            this.gridColumn1.OptionsFilter.AllowAutoFilter = false;
            this.gridColumn1.OptionsFilter.AllowFilter = false;
            this.gridColumn1.Visible = true;
            this.gridColumn1.VisibleIndex = 0;
            this.gridColumn1.Width = 86;
            // 
            // panelControl1
            // 
            this.panelControl1.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.panelControl1.Controls.Add(this.toggleSwitchEdit);
            this.panelControl1.Controls.Add(this.txtGroupName);
            this.panelControl1.Controls.Add(this.labelControl1);
            this.panelControl1.Controls.Add(this.btnDeleteGroup);
            this.panelControl1.Controls.Add(this.btnAddGroup);
            this.panelControl1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelControl1.Location = new System.Drawing.Point(0, 0);
            this.panelControl1.Name = "panelControl1";
            this.panelControl1.Size = new System.Drawing.Size(346, 29);
            this.panelControl1.TabIndex = 2;
            // 
            // toggleSwitchEdit
            // 
            this.toggleSwitchEdit.Location = new System.Drawing.Point(219, 5);
            this.toggleSwitchEdit.Name = "toggleSwitchEdit";
            this.toggleSwitchEdit.Properties.OffText = "";
            this.toggleSwitchEdit.Properties.OnText = "";
            this.toggleSwitchEdit.Properties.Toggled += new System.EventHandler(this.toggleSwitchEdit_Properties_Toggled);
            this.toggleSwitchEdit.Size = new System.Drawing.Size(52, 19);
            this.toggleSwitchEdit.TabIndex = 53;
            this.toggleSwitchEdit.ToolTip = "북마크명 변경 모드";
            // 
            // txtGroupName
            // 
            this.txtGroupName.EditValue = "";
            this.txtGroupName.ImeMode = System.Windows.Forms.ImeMode.Hangul;
            this.txtGroupName.Location = new System.Drawing.Point(39, 5);
            this.txtGroupName.Name = "txtGroupName";
            this.txtGroupName.Properties.MaxLength = 20;
            this.txtGroupName.Size = new System.Drawing.Size(122, 20);
            this.txtGroupName.TabIndex = 51;
            this.txtGroupName.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtGroupName_KeyDown);
            // 
            // labelControl1
            // 
            this.labelControl1.Location = new System.Drawing.Point(5, 8);
            this.labelControl1.Name = "labelControl1";
            this.labelControl1.Size = new System.Drawing.Size(30, 13);
            this.labelControl1.TabIndex = 52;
            this.labelControl1.Text = "그룹:";
            // 
            // btnDeleteGroup
            // 
            this.btnDeleteGroup.Appearance.Font = new System.Drawing.Font("굴림", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(129)));
            this.btnDeleteGroup.Appearance.ForeColor = System.Drawing.Color.Black;
            this.btnDeleteGroup.Appearance.Options.UseFont = true;
            this.btnDeleteGroup.Appearance.Options.UseForeColor = true;
            this.btnDeleteGroup.Appearance.Options.UseTextOptions = true;
            this.btnDeleteGroup.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.btnDeleteGroup.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("btnDeleteGroup.ImageOptions.Image")));
            this.btnDeleteGroup.ImageOptions.Location = DevExpress.XtraEditors.ImageLocation.MiddleLeft;
            this.btnDeleteGroup.Location = new System.Drawing.Point(190, 4);
            this.btnDeleteGroup.Name = "btnDeleteGroup";
            this.btnDeleteGroup.PaintStyle = DevExpress.XtraEditors.Controls.PaintStyles.Light;
            this.btnDeleteGroup.ShowFocusRectangle = DevExpress.Utils.DefaultBoolean.False;
            this.btnDeleteGroup.Size = new System.Drawing.Size(19, 22);
            this.btnDeleteGroup.TabIndex = 50;
            this.btnDeleteGroup.ToolTip = "그룹삭제";
            this.btnDeleteGroup.Click += new System.EventHandler(this.btnDeleteGroup_Click);
            // 
            // btnAddGroup
            // 
            this.btnAddGroup.Appearance.Font = new System.Drawing.Font("굴림", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(129)));
            this.btnAddGroup.Appearance.ForeColor = System.Drawing.Color.Black;
            this.btnAddGroup.Appearance.Options.UseFont = true;
            this.btnAddGroup.Appearance.Options.UseForeColor = true;
            this.btnAddGroup.Appearance.Options.UseTextOptions = true;
            this.btnAddGroup.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.btnAddGroup.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("btnAddGroup.ImageOptions.Image")));
            this.btnAddGroup.ImageOptions.Location = DevExpress.XtraEditors.ImageLocation.MiddleLeft;
            this.btnAddGroup.Location = new System.Drawing.Point(165, 3);
            this.btnAddGroup.Name = "btnAddGroup";
            this.btnAddGroup.PaintStyle = DevExpress.XtraEditors.Controls.PaintStyles.Light;
            this.btnAddGroup.ShowFocusRectangle = DevExpress.Utils.DefaultBoolean.False;
            this.btnAddGroup.Size = new System.Drawing.Size(19, 22);
            this.btnAddGroup.TabIndex = 50;
            this.btnAddGroup.ToolTip = "그룹추가";
            this.btnAddGroup.Click += new System.EventHandler(this.btnAddGroup_Click);
            // 
            // gridControlChild
            // 
            this.gridControlChild.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridControlChild.Font = new System.Drawing.Font("굴림", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.gridControlChild.Location = new System.Drawing.Point(0, 0);
            this.gridControlChild.MainView = this.gridViewChild;
            this.gridControlChild.Name = "gridControlChild";
            this.gridControlChild.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.repositoryItemSpinEdit1});
            this.gridControlChild.Size = new System.Drawing.Size(346, 590);
            this.gridControlChild.TabIndex = 2;
            this.gridControlChild.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gridViewChild});
            // 
            // gridViewChild
            // 
            this.gridViewChild.Appearance.HeaderPanel.Options.UseFont = true;
            this.gridViewChild.Appearance.Row.ForeColor = System.Drawing.Color.White;
            this.gridViewChild.Appearance.Row.Options.UseForeColor = true;
            this.gridViewChild.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.gridViewChild.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.gridColumnGb,
            this.gClmChildCode,
            this.gridColumn3,
            this.gridColumn4});
            this.gridViewChild.DetailHeight = 325;
            this.gridViewChild.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.RowFocus;
            this.gridViewChild.GridControl = this.gridControlChild;
            this.gridViewChild.Name = "gridViewChild";
            this.gridViewChild.OptionsBehavior.AllowAddRows = DevExpress.Utils.DefaultBoolean.False;
            this.gridViewChild.OptionsBehavior.AllowDeleteRows = DevExpress.Utils.DefaultBoolean.False;
            this.gridViewChild.OptionsBehavior.Editable = false;
            this.gridViewChild.OptionsBehavior.ReadOnly = true;
            this.gridViewChild.OptionsFilter.AllowColumnMRUFilterList = false;
            this.gridViewChild.OptionsFilter.AllowFilterEditor = false;
            this.gridViewChild.OptionsFilter.AllowFilterIncrementalSearch = false;
            this.gridViewChild.OptionsFilter.AllowMRUFilterList = false;
            this.gridViewChild.OptionsFilter.ShowAllTableValuesInCheckedFilterPopup = false;
            this.gridViewChild.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.gridViewChild.OptionsSelection.EnableAppearanceHideSelection = false;
            this.gridViewChild.OptionsView.ShowGroupPanel = false;
            this.gridViewChild.OptionsView.ShowIndicator = false;
            this.gridViewChild.RowCellClick += new DevExpress.XtraGrid.Views.Grid.RowCellClickEventHandler(this.gridViewChild_RowCellClick);
            this.gridViewChild.FocusedRowObjectChanged += new DevExpress.XtraGrid.Views.Base.FocusedRowObjectChangedEventHandler(this.gridViewChild_FocusedRowObjectChanged);
            this.gridViewChild.KeyDown += new System.Windows.Forms.KeyEventHandler(this.gridViewChild_KeyDown);
            this.gridViewChild.MouseDown += new System.Windows.Forms.MouseEventHandler(this.gridViewChild_MouseDown);
            // 
            // gridColumnGb
            // 
            this.gridColumnGb.Caption = "시장";
            this.gridColumnGb.FieldName = "gb";
            this.gridColumnGb.MinWidth = 23;
            this.gridColumnGb.Name = "gridColumnGb";
            this.gridColumnGb.Width = 86;
            // 
            // gClmChildCode
            // 
            this.gClmChildCode.AppearanceCell.Options.UseTextOptions = true;
            this.gClmChildCode.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.gClmChildCode.AppearanceHeader.Options.UseFont = true;
            this.gClmChildCode.AppearanceHeader.Options.UseTextOptions = true;
            this.gClmChildCode.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.gClmChildCode.AppearanceHeader.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Bottom;
            this.gClmChildCode.Caption = "코드";
            this.gClmChildCode.FieldName = "shcode";
            this.gClmChildCode.MaxWidth = 69;
            this.gClmChildCode.MinWidth = 69;
            this.gClmChildCode.Name = "gClmChildCode";
            this.gClmChildCode.OptionsColumn.AllowSize = false;
            this.gClmChildCode.OptionsColumn.FixedWidth = true;
            this.gClmChildCode.OptionsFilter.AllowFilter = false;
            this.gClmChildCode.Visible = true;
            this.gClmChildCode.VisibleIndex = 0;
            this.gClmChildCode.Width = 69;
            // 
            // gridColumn3
            // 
            this.gridColumn3.AppearanceCell.Options.UseTextOptions = true;
            this.gridColumn3.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
            this.gridColumn3.AppearanceHeader.Options.UseTextOptions = true;
            this.gridColumn3.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.gridColumn3.Caption = "%";
            this.gridColumn3.ColumnEdit = this.repositoryItemSpinEdit1;
            this.gridColumn3.DisplayFormat.FormatString = "#0.00";
            this.gridColumn3.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Custom;
            this.gridColumn3.FieldName = "rate";
            this.gridColumn3.MaxWidth = 55;
            this.gridColumn3.MinWidth = 55;
            this.gridColumn3.Name = "gridColumn3";
            this.gridColumn3.OptionsColumn.FixedWidth = true;
            this.gridColumn3.OptionsFilter.AllowFilter = false;
            this.gridColumn3.Visible = true;
            this.gridColumn3.VisibleIndex = 1;
            this.gridColumn3.Width = 55;
            // 
            // repositoryItemSpinEdit1
            // 
            this.repositoryItemSpinEdit1.AutoHeight = false;
            this.repositoryItemSpinEdit1.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo, "", -1, true, false, false, editorButtonImageOptions1, new DevExpress.Utils.KeyShortcut(System.Windows.Forms.Keys.None), serializableAppearanceObject1, serializableAppearanceObject2, serializableAppearanceObject3, serializableAppearanceObject4, "", null, null, DevExpress.Utils.ToolTipAnchor.Default)});
            this.repositoryItemSpinEdit1.DisplayFormat.FormatString = "#0.00";
            this.repositoryItemSpinEdit1.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Custom;
            this.repositoryItemSpinEdit1.Name = "repositoryItemSpinEdit1";
            this.repositoryItemSpinEdit1.Padding = new System.Windows.Forms.Padding(0, 0, 1, 0);
            // 
            // gridColumn4
            // 
            this.gridColumn4.AppearanceHeader.Options.UseTextOptions = true;
            this.gridColumn4.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.gridColumn4.AppearanceHeader.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Bottom;
            this.gridColumn4.Caption = "종목명";
            this.gridColumn4.FieldName = "shname";
            this.gridColumn4.MinWidth = 23;
            this.gridColumn4.Name = "gridColumn4";
            this.gridColumn4.OptionsColumn.AllowSort = DevExpress.Utils.DefaultBoolean.True;
            this.gridColumn4.OptionsFilter.AllowFilter = false;
            this.gridColumn4.Visible = true;
            this.gridColumn4.VisibleIndex = 2;
            this.gridColumn4.Width = 173;
            // 
            // ucBookmark
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.splitContainerControl1);
            this.DoubleBuffered = true;
            this.Name = "ucBookmark";
            this.Size = new System.Drawing.Size(346, 927);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerControl1)).EndInit();
            this.splitContainerControl1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gridControlParent)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridViewParent)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelControl1)).EndInit();
            this.panelControl1.ResumeLayout(false);
            this.panelControl1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.toggleSwitchEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtGroupName.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridControlChild)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridViewChild)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemSpinEdit1)).EndInit();
            this.ResumeLayout(false);
        }

        private DevExpress.XtraEditors.SplitContainerControl splitContainerControl1;
        private DevExpress.XtraGrid.GridControl gridControlParent;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumn1;
        private DevExpress.XtraGrid.GridControl gridControlChild;
        private DevExpress.XtraGrid.Views.Grid.GridView gridViewChild;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumnGb;
        private DevExpress.XtraGrid.Columns.GridColumn gClmChildCode;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumn3;
        private DevExpress.XtraEditors.Repository.RepositoryItemSpinEdit repositoryItemSpinEdit1;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumn4;
        private DevExpress.XtraEditors.PanelControl panelControl1;
        private DevExpress.XtraEditors.SimpleButton btnAddGroup;
        private DevExpress.XtraEditors.TextEdit txtGroupName;
        private DevExpress.XtraGrid.Views.Grid.GridView gridViewParent;
        private DevExpress.XtraEditors.LabelControl labelControl1;
        private DevExpress.XtraEditors.SimpleButton btnDeleteGroup;
        private DevExpress.XtraEditors.ToggleSwitch toggleSwitchEdit;
    }
}
