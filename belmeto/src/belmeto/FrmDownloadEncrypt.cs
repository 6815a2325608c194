/*
 * Shows fields read backward from the end of Global.mcu.EcfgDatas: four 16-bit sums, a 4-byte
 * writer ID, a 2-byte count and a length-prefixed name. ReadEcfgValue moves one shared index, so
 * the label assignments must keep their order. The download button returns OK and the other button
 * is wired as Cancel.
 */
using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace belmeto
{
    public partial class FrmDownloadEncrypt : Form
    {
        public FrmDownloadEncrypt()
        {
            InitializeComponent();
            StartPosition = FormStartPosition.CenterParent;
            this.AutoScaleMode = AutoScaleMode.Font;
        }

        /// <summary>
        /// 从配置区末尾向前读取多字节数值（高字节在前）
        /// </summary>
        private int ReadEcfgValue(ref int index, int byteCount)
        {
            int value = 0;

            for (int i = 0; i < byteCount; i++)
            {
                // Each step shifts the earlier bytes up. For example, 0x12 at index 511 and 0x34
                // at 510 give 0x1234 and leave index at 509 for the next field. A 4-byte value
                // whose top byte is 0x80 or more comes out negative.
                value = (value << 8) + Global.mcu.EcfgDatas[index--];
            }

            return value;
        }

        private void FrmDownload_Load(object sender, EventArgs e)
        {
            // The layout ends at index 511, so EcfgDatas needs at least 512 entries.
            int index = 511;

            lbCheckSum.Text = string.Format("CfgSum = 0x{0:X4}", ReadEcfgValue(ref index, 2));
            lbDataCRC.Text = string.Format("DatCRC = 0x{0:X4}", ReadEcfgValue(ref index, 2));
            lbConfigCRC.Text = string.Format("CfgCRC = 0x{0:X4}", ReadEcfgValue(ref index, 2));
            lbCodeCRC.Text = string.Format("RomCRC = 0x{0:X4}", ReadEcfgValue(ref index, 2));
            lbWriterID.Text = string.Format("{0:d}", ReadEcfgValue(ref index, 4));
            lbWriterCount.Text = string.Format("{0:d}", ReadEcfgValue(ref index, 2));

            // The writer type byte is skipped. The name is length-prefixed, with its characters
            // stored at descending indices.
            index--;
            // After the 14 value bytes the index is 497. The decrement skips that byte, the length
            // is read at 496 and the name starts at 495.
            int nameLength = Global.mcu.EcfgDatas[index--];
            StringBuilder mcuName = new StringBuilder();

            for (int i = 0; i < nameLength; i++)
            {
                mcuName.Append(Global.AsciiToChar(Global.mcu.EcfgDatas[index--]));
            }

            lbeMcuname.Text = mcuName.ToString();

            if (Global.TarWriterType == WriterType.Normal)
            {
                // Only the checksum label changes colour, and only for the Normal writer type.
                lbCheckSum.ForeColor = Color.Red;
            }
        }

        private void btnDownload_Click(object sender, EventArgs e)
        {
            // Setting DialogResult on a form shown modally closes it with OK.
            DialogResult = DialogResult.OK;
        }
    }
}
