namespace belmeto
{
    partial class FrmOutput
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
            this.rtbLog = new System.Windows.Forms.RichTextBox();
            this.SuspendLayout();
            // 
            // rtbLog
            // 
            this.rtbLog.BackColor = System.Drawing.SystemColors.Window;
            this.rtbLog.Dock = System.Windows.Forms.DockStyle.Fill;
            this.rtbLog.Name = "rtbLog";
            this.rtbLog.ReadOnly = true;
            this.rtbLog.WordWrap = false;
            // 
            // FrmOutput
            // 
            this.ClientSize = new System.Drawing.Size(600, 160);
            this.Controls.Add(this.rtbLog);
            this.HideOnClose = true;
            this.Name = "FrmOutput";
            this.ShowIcon = false;
            this.Text = "Output";
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.RichTextBox rtbLog;
    }
}
