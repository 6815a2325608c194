/*
 * A modal confirmation dialog shown before downloading. On Load it computes the CRCs and fills
 * labels with the MCU name, sound settings, checksums and remote-code settings. Several labels
 * hold resource text containing {0}, which is used as a format template and replaced once. The
 * Download button stores the parsed writer count in Global.WriterCount and closes with OK; button2
 * closes with Cancel.
 */
using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using Writer;


namespace belmeto
{
    public partial class FrmDownload : Form
    {
        public FrmDownload()
        {
            InitializeComponent();
            this.StartPosition = FormStartPosition.CenterParent;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        }

        private void FrmDownload_Load(object sender, EventArgs e)
        {
            // This has to run first, because the CRC and checksum fields read below are filled by
            // it.
            Global.GetAllCRC();

            this.lbeMcuname.Text = Global.mcu.Name;
            this.lbOkSoundEnable.Text = Global.IsWriterOkSound ? WriterStrings.Yes : WriterStrings.No;
            this.lbFailSoundEnable.Text = Global.IsWriterFailSound ? WriterStrings.Yes : WriterStrings.No;

            // X4 pads to four uppercase hex digits, so 0x1A2B shows as "RomCRC = 0x1A2B".
            this.lbCodeCRC.Text = string.Format("RomCRC = 0x{0:X4}", Global.CodeCrc16);
            this.lbConfigCRC.Text = string.Format("CfgCRC = 0x{0:X4}", Global.ConfigCrc16);
            this.lbDataCRC.Text = string.Format("DatCRC = 0x{0:X4}", Global.EECrc16);
            this.lbCheckSum.Text = string.Format("CfgSum = 0x{0:X4}", Global.checkSum);
            if (Global.TarWriterType == WriterType.CMS_ICE8)         //此型号以红色显示校验和
            {
                this.lbCheckSum.ForeColor = Color.Red;
            }

            //显示远程代码配置
            this.lbRCEnable.Text = string.Format(this.lbRCEnable.Text, Global.mcu.RcodeDatas.Enable);
            if (Global.mcu.RcodeDatas.Enable)
            {
                // When remote code is disabled, the length is shown as 0 instead of the stored
                // length.
                this.lbRCByteLen.Text = string.Format(this.lbRCByteLen.Text, Global.mcu.RcodeDatas.Length);
            }
            else
            {
                this.lbRCByteLen.Text = string.Format(this.lbRCByteLen.Text, 0);
            }
            // Position 0 selects RCPosion0, and any other value selects RCPosion1.
            this.lbRCPos.Text = string.Format(this.lbRCPos.Text, (Global.mcu.RcodeDatas.Position == 0 ? WriterStrings.RCPosion0 : WriterStrings.RCPosion1));
            int i = 0;
            StringBuilder builder = new StringBuilder(50);
            i = Global.mcu.RcodeDatas.Address.Count - 1;
            // Addresses are listed from last to first, each as six hex digits followed by a space.
            // Example: {0x10, 0x2000} gives "002000 000010 ".
            for (; i >= 0; i--)
            {
                builder.AppendFormat("{0:X6} ", Global.mcu.RcodeDatas.Address[i]);
            }
            this.lbRCAddrs.Text = string.Format(this.lbRCAddrs.Text, builder.ToString());

            builder.Clear();
            i = Global.mcu.RcodeDatas.Datas.Count - 1;
            for (; i >= 0; i--)
            {
                // Data bytes are listed from last to first in the same way, as two hex digits
                // each.
                builder.AppendFormat("{0:X2} ", Global.mcu.RcodeDatas.Datas[i]);
            }
            this.lbRCDatas.Text = string.Format(this.lbRCDatas.Text, builder.ToString());
            this.lbRCStep.Text = string.Format(this.lbRCStep.Text, Global.mcu.RcodeDatas.Step);
            
            //此型号无烧写器编号
            if (Global.TarWriterType == WriterType.CMS_ICE8_PRO)
            {
                // The box is disabled, but its existing text is still parsed when Download is
                // clicked.
                tbWriterNum.Enabled = false;
            }
        }

        //下载键
        private void btnDownload_Click(object sender, EventArgs e)
        {
            uint result = 0;
            // TryParse rejects empty, negative or non-digit text and values above uint.MaxValue;
            // the message is shown and the dialog stays open.
            if (uint.TryParse(tbWriterNum.Text, out result))
            {
                Global.WriterCount = result;
                // Assigning DialogResult closes the modal dialog and returns OK to its caller.
                DialogResult = DialogResult.OK;
            }
            else
            {
                Global.ShowMessage(WriterStrings.DownloadMessage);
            }
        }
    }
}
