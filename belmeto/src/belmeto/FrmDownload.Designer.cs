namespace belmeto
{
    partial class FrmDownload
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmDownload));
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.lbRCStep = new System.Windows.Forms.Label();
            this.lbRCDatas = new System.Windows.Forms.Label();
            this.lbRCAddrs = new System.Windows.Forms.Label();
            this.lbRCPos = new System.Windows.Forms.Label();
            this.lbRCByteLen = new System.Windows.Forms.Label();
            this.lbRCEnable = new System.Windows.Forms.Label();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.lbCheckSum = new System.Windows.Forms.Label();
            this.lbDataCRC = new System.Windows.Forms.Label();
            this.lbConfigCRC = new System.Windows.Forms.Label();
            this.lbCodeCRC = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.lbFailSoundEnable = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.tbWriterNum = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.lbOkSoundEnable = new System.Windows.Forms.Label();
            this.lbeMcuname = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.button2 = new System.Windows.Forms.Button();
            this.btnDownload = new System.Windows.Forms.Button();
            this.groupBox2.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox2
            // 
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Controls.Add(this.groupBox4);
            this.groupBox2.Controls.Add(this.groupBox3);
            this.groupBox2.Controls.Add(this.groupBox1);
            this.groupBox2.Controls.Add(this.button2);
            this.groupBox2.Controls.Add(this.btnDownload);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // groupBox4
            // 
            resources.ApplyResources(this.groupBox4, "groupBox4");
            this.groupBox4.Controls.Add(this.lbRCStep);
            this.groupBox4.Controls.Add(this.lbRCDatas);
            this.groupBox4.Controls.Add(this.lbRCAddrs);
            this.groupBox4.Controls.Add(this.lbRCPos);
            this.groupBox4.Controls.Add(this.lbRCByteLen);
            this.groupBox4.Controls.Add(this.lbRCEnable);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.TabStop = false;
            // 
            // lbRCStep
            // 
            resources.ApplyResources(this.lbRCStep, "lbRCStep");
            this.lbRCStep.Name = "lbRCStep";
            // 
            // lbRCDatas
            // 
            resources.ApplyResources(this.lbRCDatas, "lbRCDatas");
            this.lbRCDatas.Name = "lbRCDatas";
            // 
            // lbRCAddrs
            // 
            resources.ApplyResources(this.lbRCAddrs, "lbRCAddrs");
            this.lbRCAddrs.Name = "lbRCAddrs";
            // 
            // lbRCPos
            // 
            resources.ApplyResources(this.lbRCPos, "lbRCPos");
            this.lbRCPos.Name = "lbRCPos";
            // 
            // lbRCByteLen
            // 
            resources.ApplyResources(this.lbRCByteLen, "lbRCByteLen");
            this.lbRCByteLen.Name = "lbRCByteLen";
            // 
            // lbRCEnable
            // 
            resources.ApplyResources(this.lbRCEnable, "lbRCEnable");
            this.lbRCEnable.Name = "lbRCEnable";
            // 
            // groupBox3
            // 
            resources.ApplyResources(this.groupBox3, "groupBox3");
            this.groupBox3.Controls.Add(this.lbCheckSum);
            this.groupBox3.Controls.Add(this.lbDataCRC);
            this.groupBox3.Controls.Add(this.lbConfigCRC);
            this.groupBox3.Controls.Add(this.lbCodeCRC);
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
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.lbFailSoundEnable);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Controls.Add(this.tbWriterNum);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.lbOkSoundEnable);
            this.groupBox1.Controls.Add(this.lbeMcuname);
            this.groupBox1.Controls.Add(this.label5);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // lbFailSoundEnable
            // 
            resources.ApplyResources(this.lbFailSoundEnable, "lbFailSoundEnable");
            this.lbFailSoundEnable.Name = "lbFailSoundEnable";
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
            // tbWriterNum
            // 
            resources.ApplyResources(this.tbWriterNum, "tbWriterNum");
            this.tbWriterNum.Name = "tbWriterNum";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // lbOkSoundEnable
            // 
            resources.ApplyResources(this.lbOkSoundEnable, "lbOkSoundEnable");
            this.lbOkSoundEnable.Name = "lbOkSoundEnable";
            // 
            // lbeMcuname
            // 
            resources.ApplyResources(this.lbeMcuname, "lbeMcuname");
            this.lbeMcuname.Name = "lbeMcuname";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // button2
            // 
            resources.ApplyResources(this.button2, "button2");
            this.button2.DialogResult = System.Windows.Forms.DialogResult.Cancel;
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
            // FrmDownload
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBox2);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmDownload";
            this.Load += new System.EventHandler(this.FrmDownload_Load);
            this.groupBox2.ResumeLayout(false);
            this.groupBox4.ResumeLayout(false);
            this.groupBox4.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Button btnDownload;
        private System.Windows.Forms.Button button2;
        private System.Windows.Forms.Label lbeMcuname;
        private System.Windows.Forms.Label lbOkSoundEnable;
        private System.Windows.Forms.TextBox tbWriterNum;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.Label lbCheckSum;
        private System.Windows.Forms.Label lbDataCRC;
        private System.Windows.Forms.Label lbConfigCRC;
        private System.Windows.Forms.Label lbCodeCRC;
        private System.Windows.Forms.GroupBox groupBox4;
        private System.Windows.Forms.Label lbRCAddrs;
        private System.Windows.Forms.Label lbRCPos;
        private System.Windows.Forms.Label lbRCByteLen;
        private System.Windows.Forms.Label lbRCEnable;
        private System.Windows.Forms.Label lbRCStep;
        private System.Windows.Forms.Label lbRCDatas;
        private System.Windows.Forms.Label lbFailSoundEnable;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label5;
    }
}
