namespace belmeto
{
    partial class FrmDownloadEncrypt
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmDownloadEncrypt));
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.lbCheckSum = new System.Windows.Forms.Label();
            this.lbDataCRC = new System.Windows.Forms.Label();
            this.lbConfigCRC = new System.Windows.Forms.Label();
            this.lbCodeCRC = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.lbWriterID = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.lbeMcuname = new System.Windows.Forms.Label();
            this.button2 = new System.Windows.Forms.Button();
            this.btnDownload = new System.Windows.Forms.Button();
            this.lbWriterCount = new System.Windows.Forms.Label();
            this.groupBox2.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.groupBox3);
            this.groupBox2.Controls.Add(this.groupBox1);
            this.groupBox2.Controls.Add(this.button2);
            this.groupBox2.Controls.Add(this.btnDownload);
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.lbCheckSum);
            this.groupBox3.Controls.Add(this.lbDataCRC);
            this.groupBox3.Controls.Add(this.lbConfigCRC);
            this.groupBox3.Controls.Add(this.lbCodeCRC);
            resources.ApplyResources(this.groupBox3, "groupBox3");
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.TabStop = false;
            // 
            // lbCheckSum
            // 
            resources.ApplyResources(this.lbCheckSum, "lbCheckSum");
            this.lbCheckSum.Name = "lbCheckSum";
            // 
            // lbDataCRC
            // 
            resources.ApplyResources(this.lbDataCRC, "lbDataCRC");
            this.lbDataCRC.Name = "lbDataCRC";
            // 
            // lbConfigCRC
            // 
            resources.ApplyResources(this.lbConfigCRC, "lbConfigCRC");
            this.lbConfigCRC.Name = "lbConfigCRC";
            // 
            // lbCodeCRC
            // 
            resources.ApplyResources(this.lbCodeCRC, "lbCodeCRC");
            this.lbCodeCRC.Name = "lbCodeCRC";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.lbWriterCount);
            this.groupBox1.Controls.Add(this.lbWriterID);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.lbeMcuname);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // lbWriterID
            // 
            resources.ApplyResources(this.lbWriterID, "lbWriterID");
            this.lbWriterID.Name = "lbWriterID";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // lbeMcuname
            // 
            resources.ApplyResources(this.lbeMcuname, "lbeMcuname");
            this.lbeMcuname.Name = "lbeMcuname";
            // 
            // button2
            // 
            this.button2.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.button2, "button2");
            this.button2.Name = "button2";
            this.button2.UseVisualStyleBackColor = true;
            // 
            // btnDownload
            // 
            resources.ApplyResources(this.btnDownload, "btnDownload");
            this.btnDownload.Name = "btnDownload";
            this.btnDownload.UseVisualStyleBackColor = true;
            this.btnDownload.Click += new System.EventHandler(this.btnDownload_Click);
            // 
            // lbWriterCount
            // 
            resources.ApplyResources(this.lbWriterCount, "lbWriterCount");
            this.lbWriterCount.Name = "lbWriterCount";
            // 
            // FrmDownloadEncrypt
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBox2);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmDownloadEncrypt";
            this.Load += new System.EventHandler(this.FrmDownload_Load);
            this.groupBox2.ResumeLayout(false);
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Button btnDownload;
        private System.Windows.Forms.Button button2;
        private System.Windows.Forms.Label lbeMcuname;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.Label lbCheckSum;
        private System.Windows.Forms.Label lbDataCRC;
        private System.Windows.Forms.Label lbConfigCRC;
        private System.Windows.Forms.Label lbCodeCRC;
        private System.Windows.Forms.Label lbWriterID;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label lbWriterCount;
    }
}
