using System;
using System.Drawing;
using System.Windows.Forms;

namespace belmeto
{
    /// <summary>
    /// The About box: software name, version and company.
    /// </summary>
    public class FrmAbout : Form
    {
        private static FrmAbout _instance;

        public static FrmAbout GetInstance()
        {
            if (_instance == null || _instance.IsDisposed)
            {
                _instance = new FrmAbout();
            }
            return _instance;
        }

        private FrmAbout()
        {
            this.Text = Global.SoftwareName;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.ClientSize = new Size(320, 120);
            Label label = new Label();
            label.Text = string.Format("{0} {1}\r\n{2}", Global.SoftwareName, Global.SoftwareVersion, Global.Company);
            label.TextAlign = ContentAlignment.MiddleCenter;
            label.Dock = DockStyle.Fill;
            Button btnOk = new Button();
            btnOk.Text = "OK";
            btnOk.DialogResult = DialogResult.OK;
            btnOk.Dock = DockStyle.Bottom;
            this.Controls.Add(label);
            this.Controls.Add(btnOk);
            this.AcceptButton = btnOk;
        }
    }
}
