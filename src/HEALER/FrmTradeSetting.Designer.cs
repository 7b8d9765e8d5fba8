namespace HEALER
{
    partial class FrmTradeSetting
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.tableLayout = new System.Windows.Forms.TableLayoutPanel();
            this.panel종목 = new System.Windows.Forms.Panel();
            this.gridControl종목 = new DevExpress.XtraGrid.GridControl();
            this.gv종목 = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.lbl종목 = new DevExpress.XtraEditors.LabelControl();
            this.panel매매설정 = new System.Windows.Forms.Panel();
            this.gridControl매매설정 = new DevExpress.XtraGrid.GridControl();
            this.gv매매설정 = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.panelHeader매매설정 = new System.Windows.Forms.Panel();
            this.lbl매매설정 = new DevExpress.XtraEditors.LabelControl();
            this.chkConnectionJmTo = new DevExpress.XtraEditors.CheckEdit();
            this.ucEdit = new ucTradingEdit();
            this.tableLayout.SuspendLayout();
            this.panel종목.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridControl종목)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gv종목)).BeginInit();
            this.panel매매설정.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridControl매매설정)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gv매매설정)).BeginInit();
            this.panelHeader매매설정.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.chkConnectionJmTo.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // tableLayout
            // 
            this.tableLayout.ColumnCount = 3;
            this.tableLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 27.95591F));
            this.tableLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 44.98998F));
            this.tableLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 27F));
            this.tableLayout.Controls.Add(this.panel종목, 0, 0);
            this.tableLayout.Controls.Add(this.panel매매설정, 1, 0);
            this.tableLayout.Controls.Add(this.ucEdit, 2, 0);
            this.tableLayout.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayout.Location = new System.Drawing.Point(0, 0);
            this.tableLayout.Name = "tableLayout";
            this.tableLayout.RowCount = 1;
            this.tableLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayout.Size = new System.Drawing.Size(998, 758);
            this.tableLayout.TabIndex = 0;
            // 
            // panel종목
            // 
            this.panel종목.Controls.Add(this.gridControl종목);
            this.panel종목.Controls.Add(this.lbl종목);
            this.panel종목.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel종목.Location = new System.Drawing.Point(3, 3);
            this.panel종목.Name = "panel종목";
            this.panel종목.Size = new System.Drawing.Size(273, 752);
            this.panel종목.TabIndex = 0;
            // 
            // gridControl종목
            // 
            this.gridControl종목.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridControl종목.Location = new System.Drawing.Point(0, 22);
            this.gridControl종목.MainView = this.gv종목;
            this.gridControl종목.Name = "gridControl종목";
            this.gridControl종목.Size = new System.Drawing.Size(273, 730);
            this.gridControl종목.TabIndex = 0;
            this.gridControl종목.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gv종목});
            // 
            // gv종목
            // 
            this.gv종목.DetailHeight = 379;
            this.gv종목.GridControl = this.gridControl종목;
            this.gv종목.Name = "gv종목";
            this.gv종목.OptionsView.ShowGroupPanel = false;
            // 
            // lbl종목
            // 
            this.lbl종목.Appearance.Font = new System.Drawing.Font("굴림", 9F, System.Drawing.FontStyle.Bold);
            this.lbl종목.Appearance.Options.UseFont = true;
            this.lbl종목.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
            this.lbl종목.Dock = System.Windows.Forms.DockStyle.Top;
            this.lbl종목.Location = new System.Drawing.Point(0, 0);
            this.lbl종목.Name = "lbl종목";
            this.lbl종목.Size = new System.Drawing.Size(273, 22);
            this.lbl종목.TabIndex = 2;
            this.lbl종목.Text = "종목(추가:더블클릭 or 엔터)";
            // 
            // panel매매설정
            // 
            this.panel매매설정.Controls.Add(this.gridControl매매설정);
            this.panel매매설정.Controls.Add(this.panelHeader매매설정);
            this.panel매매설정.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel매매설정.Location = new System.Drawing.Point(282, 3);
            this.panel매매설정.Name = "panel매매설정";
            this.panel매매설정.Size = new System.Drawing.Size(443, 752);
            this.panel매매설정.TabIndex = 1;
            // 
            // gridControl매매설정
            // 
            this.gridControl매매설정.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridControl매매설정.Location = new System.Drawing.Point(0, 22);
            this.gridControl매매설정.MainView = this.gv매매설정;
            this.gridControl매매설정.Name = "gridControl매매설정";
            this.gridControl매매설정.Size = new System.Drawing.Size(443, 730);
            this.gridControl매매설정.TabIndex = 0;
            this.gridControl매매설정.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gv매매설정});
            // 
            // gv매매설정
            // 
            this.gv매매설정.DetailHeight = 379;
            this.gv매매설정.GridControl = this.gridControl매매설정;
            this.gv매매설정.Name = "gv매매설정";
            this.gv매매설정.OptionsView.ShowGroupPanel = false;
            // 
            // panelHeader매매설정
            // 
            this.panelHeader매매설정.Controls.Add(this.lbl매매설정);
            this.panelHeader매매설정.Controls.Add(this.chkConnectionJmTo);
            this.panelHeader매매설정.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelHeader매매설정.Location = new System.Drawing.Point(0, 0);
            this.panelHeader매매설정.Name = "panelHeader매매설정";
            this.panelHeader매매설정.Size = new System.Drawing.Size(443, 22);
            this.panelHeader매매설정.TabIndex = 1;
            // 
            // lbl매매설정
            // 
            this.lbl매매설정.Appearance.Font = new System.Drawing.Font("굴림", 9F, System.Drawing.FontStyle.Bold);
            this.lbl매매설정.Appearance.ForeColor = System.Drawing.Color.MediumOrchid;
            this.lbl매매설정.Appearance.Options.UseFont = true;
            this.lbl매매설정.Appearance.Options.UseForeColor = true;
            this.lbl매매설정.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
            this.lbl매매설정.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lbl매매설정.Location = new System.Drawing.Point(0, 0);
            this.lbl매매설정.Name = "lbl매매설정";
            this.lbl매매설정.Size = new System.Drawing.Size(391, 22);
            this.lbl매매설정.TabIndex = 0;
            this.lbl매매설정.Text = "매매설정";
            // 
            // chkConnectionJmTo
            // 
            this.chkConnectionJmTo.Dock = System.Windows.Forms.DockStyle.Right;
            this.chkConnectionJmTo.EditValue = true;
            this.chkConnectionJmTo.Location = new System.Drawing.Point(391, 0);
            this.chkConnectionJmTo.Name = "chkConnectionJmTo";
            this.chkConnectionJmTo.Properties.Caption = "연동";
            this.chkConnectionJmTo.Size = new System.Drawing.Size(52, 22);
            this.chkConnectionJmTo.TabIndex = 1;
            // 
            // ucEdit
            // 
            this.ucEdit.AutoScroll = true;
            this.ucEdit.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ucEdit.Location = new System.Drawing.Point(731, 3);
            this.ucEdit.Name = "ucEdit";
            this.ucEdit.Size = new System.Drawing.Size(264, 752);
            this.ucEdit.TabIndex = 2;
            this.ucEdit.Visible = false;
            // 
            // FrmTradeSetting
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(998, 758);
            this.Controls.Add(this.tableLayout);
            this.DoubleBuffered = true;
            this.MaximizeBox = false;
            this.Name = "FrmTradeSetting";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "매매설정";
            this.tableLayout.ResumeLayout(false);
            this.panel종목.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gridControl종목)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gv종목)).EndInit();
            this.panel매매설정.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gridControl매매설정)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gv매매설정)).EndInit();
            this.panelHeader매매설정.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.chkConnectionJmTo.Properties)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel tableLayout;
        private System.Windows.Forms.Panel panel종목;
        private DevExpress.XtraEditors.LabelControl lbl종목;
        private DevExpress.XtraGrid.GridControl gridControl종목;
        private DevExpress.XtraGrid.Views.Grid.GridView gv종목;
        private System.Windows.Forms.Panel panel매매설정;
        private DevExpress.XtraGrid.GridControl gridControl매매설정;
        private DevExpress.XtraGrid.Views.Grid.GridView gv매매설정;
        private System.Windows.Forms.Panel panelHeader매매설정;
        private DevExpress.XtraEditors.LabelControl lbl매매설정;
        private DevExpress.XtraEditors.CheckEdit chkConnectionJmTo;
        private ucTradingEdit ucEdit;
    }
}
