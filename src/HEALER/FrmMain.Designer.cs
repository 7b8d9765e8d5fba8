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
            this.SuspendLayout();
            // 
            // splitContainerControl1
            // 
            this.splitContainerControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainerControl1.Name = "splitContainerControl1";
            // 
            // FrmMain
            // 
            this.ClientSize = new System.Drawing.Size(1400, 860);
            this.Controls.Add(this.splitContainerControl1);
            this.Name = "FrmMain";
            this.Text = "HEALER";
            this.ResumeLayout(false);
            this.splitContainerControl1.SplitterPosition = 280;
        }

        public DevExpress.XtraEditors.SplitContainerControl splitContainerControl1;
    }
}
