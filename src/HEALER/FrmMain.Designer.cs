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
            // FrmMain
            // 
            this.ClientSize = new System.Drawing.Size(1400, 860);
            this.Controls.Add(this.splitContainerControl1);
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
    }
}
