namespace belmeto
{
	partial class FrmConfig : System.Windows.Forms.Form
	{
		/// <summary>
		/// 覆盖窗体的Dispose方法，以清理组件列表。
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			if (disposing)
			{
				_tipInfo.Dispose();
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmConfig));
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnReset = new System.Windows.Forms.Button();
			this.cmbMcu = new System.Windows.Forms.ComboBox();
			this.label2 = new System.Windows.Forms.Label();
			this.dgvCfgEditor = new System.Windows.Forms.DataGridView();
			this.panel1 = new System.Windows.Forms.Panel();
			((System.ComponentModel.ISupportInitialize)(this.dgvCfgEditor)).BeginInit();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// btnCancel
			// 
			resources.ApplyResources(this.btnCancel, "btnCancel");
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.UseVisualStyleBackColor = false;
			// 
			// btnOK
			// 
			resources.ApplyResources(this.btnOK, "btnOK");
			this.btnOK.Name = "btnOK";
			this.btnOK.UseVisualStyleBackColor = false;
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnReset
			// 
			resources.ApplyResources(this.btnReset, "btnReset");
			this.btnReset.Name = "btnReset";
			this.btnReset.UseVisualStyleBackColor = false;
			this.btnReset.Click += new System.EventHandler(this.btnReset_Click);
			// 
			// cmbMcu
			// 
			resources.ApplyResources(this.cmbMcu, "cmbMcu");
			this.cmbMcu.FormattingEnabled = true;
			this.cmbMcu.Name = "cmbMcu";
			this.cmbMcu.TextUpdate += new System.EventHandler(this.cmbMcu_TextUpdate);
			this.cmbMcu.SelectedValueChanged += new System.EventHandler(this.cmbMcu_SelectedValueChanged);
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// dgvCfgEditor
			// 
			resources.ApplyResources(this.dgvCfgEditor, "dgvCfgEditor");
			this.dgvCfgEditor.AllowUserToAddRows = false;
			this.dgvCfgEditor.AllowUserToDeleteRows = false;
			this.dgvCfgEditor.AllowUserToResizeColumns = false;
			this.dgvCfgEditor.AllowUserToResizeRows = false;
			dataGridViewCellStyle1.BackColor = System.Drawing.Color.White;
			this.dgvCfgEditor.AlternatingRowsDefaultCellStyle = dataGridViewCellStyle1;
			this.dgvCfgEditor.BackgroundColor = System.Drawing.Color.White;
			this.dgvCfgEditor.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.dgvCfgEditor.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dgvCfgEditor.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
			this.dgvCfgEditor.EnableHeadersVisualStyles = false;
			this.dgvCfgEditor.Name = "dgvCfgEditor";
			this.dgvCfgEditor.ReadOnly = true;
			this.dgvCfgEditor.RowHeadersVisible = false;
			this.dgvCfgEditor.RowTemplate.Height = 23;
			this.dgvCfgEditor.Scroll += new System.Windows.Forms.ScrollEventHandler(this.dgvCfgEditor_Scroll);
			this.dgvCfgEditor.SelectionChanged += new System.EventHandler(this.dgvCfgEditor_SelectionChanged);
			this.dgvCfgEditor.Resize += new System.EventHandler(this.dgvCfgEditor_Resize);
			// 
			// panel1
			// 
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panel1.Controls.Add(this.btnReset);
			this.panel1.Controls.Add(this.cmbMcu);
			this.panel1.Controls.Add(this.btnCancel);
			this.panel1.Controls.Add(this.label2);
			this.panel1.Controls.Add(this.btnOK);
			this.panel1.Name = "panel1";
			// 
			// FrmConfig
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.dgvCfgEditor);
			this.Name = "FrmConfig";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FrmConfig_FormClosing);
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.FrmConfig_FormClosed);
			this.Load += new System.EventHandler(this.FrmConfig_Load);
			this.Shown += new System.EventHandler(this.FrmConfig_Shown);
			((System.ComponentModel.ISupportInitialize)(this.dgvCfgEditor)).EndInit();
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnReset;
		private System.Windows.Forms.ComboBox cmbMcu;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.DataGridView dgvCfgEditor;
		private System.Windows.Forms.Panel panel1;
	}
}
