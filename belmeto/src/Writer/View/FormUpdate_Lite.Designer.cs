namespace Writer.View
{
    partial class FormUpdate_Lite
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormUpdate_Lite));
            this.label1 = new System.Windows.Forms.Label();
            this.button3 = new System.Windows.Forms.Button();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.lbHardwareVer = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.lbHardwareId = new System.Windows.Forms.Label();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.label5 = new System.Windows.Forms.Label();
            this.lbHardAppVer = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.btAppUpdate = new System.Windows.Forms.Button();
            this.lbFileAppVer = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // button3
            // 
            this.button3.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.button3, "button3");
            this.button3.Name = "button3";
            this.button3.UseVisualStyleBackColor = true;
            this.button3.Click += new System.EventHandler(this.button3_Click);
            // 
            // progressBar1
            // 
            resources.ApplyResources(this.progressBar1, "progressBar1");
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Step = 1;
            // 
            // lbHardwareVer
            // 
            resources.ApplyResources(this.lbHardwareVer, "lbHardwareVer");
            this.lbHardwareVer.Name = "lbHardwareVer";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // lbHardwareId
            // 
            resources.ApplyResources(this.lbHardwareId, "lbHardwareId");
            this.lbHardwareId.Name = "lbHardwareId";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // lbHardAppVer
            // 
            resources.ApplyResources(this.lbHardAppVer, "lbHardAppVer");
            this.lbHardAppVer.Name = "lbHardAppVer";
            // 
            // label9
            // 
            resources.ApplyResources(this.label9, "label9");
            this.label9.Name = "label9";
            // 
            // btAppUpdate
            // 
            resources.ApplyResources(this.btAppUpdate, "btAppUpdate");
            this.btAppUpdate.Name = "btAppUpdate";
            this.btAppUpdate.UseVisualStyleBackColor = true;
            this.btAppUpdate.Click += new System.EventHandler(this.btAppUpdate_Click);
            // 
            // lbFileAppVer
            // 
            resources.ApplyResources(this.lbFileAppVer, "lbFileAppVer");
            this.lbFileAppVer.Name = "lbFileAppVer";
            // 
            // FormUpdate_Lite
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lbFileAppVer);
            this.Controls.Add(this.btAppUpdate);
            this.Controls.Add(this.label9);
            this.Controls.Add(this.lbHardAppVer);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.lbHardwareId);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.lbHardwareVer);
            this.Controls.Add(this.progressBar1);
            this.Controls.Add(this.button3);
            this.Controls.Add(this.label1);
            this.Name = "FormUpdate_Lite";
            this.Load += new System.EventHandler(this.FormUpdate_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button button3;
        private System.Windows.Forms.ProgressBar progressBar1;
        private System.Windows.Forms.Label lbHardwareVer;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label lbHardwareId;
        private System.Windows.Forms.Timer timer1;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label lbHardAppVer;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Button btAppUpdate;
        private System.Windows.Forms.Label lbFileAppVer;
    }
}
