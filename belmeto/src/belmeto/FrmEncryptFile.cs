/*
 * A modal dialog that collects a writer ID and a writer count before an encrypted file is saved.
 * Save accepts an empty ID after a confirmation, or exactly eight digits; the count must parse as
 * a uint no greater than 0xFFFF. The values go into WriterID and WriterCount, and the dialog
 * returns OK.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Writer;


namespace belmeto
{
    public partial class FrmEncryptFile : Form
    {
        public uint WriterID { get; set; }
        public uint WriterCount { get; set; }

        public FrmEncryptFile()
        {
            InitializeComponent();
            this.StartPosition = FormStartPosition.CenterParent;
        }

        private void FrmEncryptFile_Load(object sender, EventArgs e)
        {
            this.tbWriterID.Focus();
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            // Matches exactly eight ASCII digits; the largest, 99999999, fits in a uint.
            Regex reg = new Regex("^[0-9]{8}$");

            if (this.tbWriterID.Text == "")
            {
                if (MessageBox.Show("不固定烧写器编号可能导致文件重复下载！确认是否继续", "警告", MessageBoxButtons.OKCancel) != DialogResult.OK)
                {
                    return;
                }
            }
            else if (!reg.IsMatch(this.tbWriterID.Text))
            {
                Global.ShowMessage(WriterStrings.WrongWriterID);
                return;
            }

            uint result = 0;
            if (!uint.TryParse(this.tbWriterNum.Text, out result))
            {
                Global.ShowMessage(WriterStrings.DownloadMessage);
                return;
            }
            // 0xFFFF is 65535, so 65536 and above are rejected.
            if (result > 0xFFFF)
            {
                Global.ShowMessage(WriterStrings.TimeLimit);
                return;
            }
            else
            {
                this.WriterCount = result;
            }

            // An empty ID fails to parse, which leaves result at 0, so WriterID becomes 0.
            uint.TryParse(this.tbWriterID.Text, out result);
            this.WriterID = result;

            this.DialogResult = DialogResult.OK;
        }
    }
}
