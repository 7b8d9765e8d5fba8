namespace HEALER
{
    partial class FrmMain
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

        private void InitializeComponent()
        {
            this.splitContainerControl1 = new DevExpress.XtraEditors.SplitContainerControl();
            this.splitContainerLeft = new DevExpress.XtraEditors.SplitContainerControl();
            this.ucBookmark1 = new HEALER.ucBookmark();
            this.ucThema1 = new HEALER.ucThema();
            this.pnl메뉴 = new System.Windows.Forms.FlowLayoutPanel();
            this.btn호가 = new DevExpress.XtraEditors.SimpleButton();
            this.btn잔고 = new DevExpress.XtraEditors.SimpleButton();
            this.btn시세로그 = new DevExpress.XtraEditors.SimpleButton();
            this.btn알람 = new DevExpress.XtraEditors.SimpleButton();
            this.btn매매설정 = new DevExpress.XtraEditors.SimpleButton();
            this.btn룰북 = new DevExpress.XtraEditors.SimpleButton();
            this.btn설정 = new DevExpress.XtraEditors.SimpleButton();
            this.chk예약매수 = new DevExpress.XtraEditors.CheckEdit();
            this.chk익절 = new DevExpress.XtraEditors.CheckEdit();
            this.chk손절 = new DevExpress.XtraEditors.CheckEdit();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerControl1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerLeft)).BeginInit();
            this.SuspendLayout();
            // 
            // splitContainerControl1
            // 
            this.splitContainerControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainerControl1.Name = "splitContainerControl1";
            this.splitContainerControl1.Panel1.Controls.Add(this.splitContainerLeft);
            // 
            // splitContainerLeft
            // 
            this.splitContainerLeft.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainerLeft.Horizontal = false;
            this.splitContainerLeft.Name = "splitContainerLeft";
            this.splitContainerLeft.Panel1.Controls.Add(this.ucBookmark1);
            this.splitContainerLeft.Panel2.Controls.Add(this.ucThema1);
            // 
            // ucBookmark1
            // 
            this.ucBookmark1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ucBookmark1.Name = "ucBookmark1";
            this.ucBookmark1.TabIndex = 0;
            // 
            // ucThema1
            // 
            this.ucThema1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ucThema1.Name = "ucThema1";
            this.ucThema1.TabIndex = 1;
            // 
            // pnl메뉴 (창 열기 버튼)
            // 
            this.pnl메뉴.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnl메뉴.Height = 30;
            this.pnl메뉴.Name = "pnl메뉴";
            this.pnl메뉴.Controls.AddRange(new System.Windows.Forms.Control[] { this.btn호가, this.btn잔고, this.btn시세로그, this.btn알람, this.btn매매설정, this.btn룰북, this.btn설정 });
            this.btn호가.Name = "btn호가"; this.btn호가.Text = "호가"; this.btn호가.Click += new System.EventHandler(this.btn호가_Click);
            this.btn잔고.Name = "btn잔고"; this.btn잔고.Text = "잔고/미체결"; this.btn잔고.Click += new System.EventHandler(this.btn잔고_Click);
            this.btn시세로그.Name = "btn시세로그"; this.btn시세로그.Text = "시세로그"; this.btn시세로그.Click += new System.EventHandler(this.btn시세로그_Click);
            this.btn알람.Name = "btn알람"; this.btn알람.Text = "알람"; this.btn알람.Click += new System.EventHandler(this.btn알람_Click);
            this.btn매매설정.Name = "btn매매설정"; this.btn매매설정.Text = "매매설정"; this.btn매매설정.Click += new System.EventHandler(this.btn매매설정_Click);
            this.btn룰북.Name = "btn룰북"; this.btn룰북.Text = "룰북"; this.btn룰북.Click += new System.EventHandler(this.btn룰북_Click);
            this.btn설정.Name = "btn설정"; this.btn설정.Text = "설정"; this.btn설정.Click += new System.EventHandler(this.btn설정_Click);
            // 자동매매 켜기/끄기 (TradingOperation.매수가능/익절가능/손절가능)
            this.pnl메뉴.Controls.AddRange(new System.Windows.Forms.Control[] { this.chk예약매수, this.chk익절, this.chk손절 });
            this.chk예약매수.Name = "chk예약매수"; this.chk예약매수.Properties.Caption = "예약매수"; this.chk예약매수.AutoSize = true; this.chk예약매수.CheckedChanged += new System.EventHandler(this.chk자동매매_CheckedChanged);
            this.chk익절.Name = "chk익절"; this.chk익절.Properties.Caption = "익절"; this.chk익절.AutoSize = true; this.chk익절.CheckedChanged += new System.EventHandler(this.chk자동매매_CheckedChanged);
            this.chk손절.Name = "chk손절"; this.chk손절.Properties.Caption = "손절"; this.chk손절.AutoSize = true; this.chk손절.CheckedChanged += new System.EventHandler(this.chk자동매매_CheckedChanged);
            // 
            // FrmMain
            // 
            this.ClientSize = new System.Drawing.Size(1400, 860);
            this.Controls.Add(this.splitContainerControl1);
            this.Controls.Add(this.pnl메뉴);
            this.Name = "FrmMain";
            this.Text = "HEALER";
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerLeft)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerControl1)).EndInit();
            this.ResumeLayout(false);
            this.splitContainerControl1.SplitterPosition = 280;
            this.splitContainerLeft.SplitterPosition = 420;
        }

        public DevExpress.XtraEditors.SplitContainerControl splitContainerControl1;
        private DevExpress.XtraEditors.SplitContainerControl splitContainerLeft;
        private HEALER.ucBookmark ucBookmark1;
        private HEALER.ucThema ucThema1;
        private System.Windows.Forms.FlowLayoutPanel pnl메뉴;
        internal DevExpress.XtraEditors.SimpleButton btn호가;
        internal DevExpress.XtraEditors.SimpleButton btn잔고;
        internal DevExpress.XtraEditors.SimpleButton btn시세로그;
        internal DevExpress.XtraEditors.SimpleButton btn알람;
        internal DevExpress.XtraEditors.SimpleButton btn매매설정;
        internal DevExpress.XtraEditors.SimpleButton btn룰북;
        internal DevExpress.XtraEditors.SimpleButton btn설정;
        internal DevExpress.XtraEditors.CheckEdit chk예약매수;
        internal DevExpress.XtraEditors.CheckEdit chk익절;
        internal DevExpress.XtraEditors.CheckEdit chk손절;
    }
}
