namespace belmeto
{
    partial class FrmAction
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmAction));
            this.lvConfigDisp = new DoubleBufferListView();
            this.SuspendLayout();
            // 
            // lvConfigDisp
            // 
            resources.ApplyResources(this.lvConfigDisp, "lvConfigDisp");
            this.lvConfigDisp.GridLines = true;
            this.lvConfigDisp.Name = "lvConfigDisp";
            this.lvConfigDisp.UseCompatibleStateImageBehavior = false;
            this.lvConfigDisp.DoubleClick += new System.EventHandler(this.lvConfigDisp_DoubleClick);
            // 
            // FrmAction
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lvConfigDisp);
            this.DoubleBuffered = true;
            this.HideOnClose = true;
            this.Name = "FrmAction";
            this.ShowIcon = false;
            this.DockStateChanged += new System.EventHandler(this.FrmConfigDisp_DockStateChanged);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.FrmConfigDisp_FormClosed);
            this.Load += new System.EventHandler(this.FrmConfigDisp_Load);
            this.Resize += new System.EventHandler(this.FrmConfigDisp_Resize);
            this.ResumeLayout(false);
        }

        private DoubleBufferListView lvConfigDisp;
    }
}
