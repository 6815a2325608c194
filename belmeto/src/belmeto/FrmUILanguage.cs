using System;
using System.Drawing;
using System.Windows.Forms;

namespace belmeto
{
    /// <summary>
    /// Chooses the UI language; the choice is stored through ResourceService and used at the next start.
    /// </summary>
    public class FrmUILanguage : Form
    {
        private static readonly string[] Languages = { "en-US", "zh-CN" };
        private ComboBox cmbLanguage = new ComboBox();

        public FrmUILanguage()
        {
            this.Text = "Language";
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.ClientSize = new Size(240, 80);
            cmbLanguage.DropDownStyle = ComboBoxStyle.DropDownList;
            cmbLanguage.Items.AddRange(new object[] { "English", "中文" });
            cmbLanguage.SelectedIndex = Math.Max(0, Array.IndexOf(Languages, ResourceService.Instance.CurrentLanguage));
            cmbLanguage.SetBounds(10, 10, 220, 24);
            Button btnOk = new Button();
            btnOk.Text = "OK";
            btnOk.SetBounds(155, 45, 75, 25);
            btnOk.Click += btnOk_Click;
            this.Controls.Add(cmbLanguage);
            this.Controls.Add(btnOk);
            this.AcceptButton = btnOk;
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            ResourceService.Instance.CurrentLanguage = Languages[cmbLanguage.SelectedIndex];
            this.DialogResult = DialogResult.OK;
        }
    }
}
