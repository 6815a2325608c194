namespace belmeto
{
    partial class FrmHexEditor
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
            this.hexBox = new CMS.Forms.HexBox();
            this.lbCrc = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // hexBox
            // 
            this.hexBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.hexBox.Name = "hexBox";
            this.hexBox.ReadOnly = true;
            this.hexBox.StringViewVisible = true;
            // 
            // lbCrc
            // 
            this.lbCrc.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.lbCrc.Height = 20;
            this.lbCrc.Name = "lbCrc";
            this.lbCrc.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // FrmHexEditor
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(560, 400);
            this.Controls.Add(this.hexBox);
            this.Controls.Add(this.lbCrc);
            this.HideOnClose = true;
            this.Name = "FrmHexEditor";
            this.ShowIcon = false;
            this.ResumeLayout(false);
        }

        private CMS.Forms.HexBox hexBox;
        private System.Windows.Forms.Label lbCrc;
    }
}
