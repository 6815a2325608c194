using System;
using System.Windows.Forms;
using System.Timers;
using belmeto;
using Writer.Common;
using System.Collections.Generic;

namespace Writer.View
{
    public partial class FormUpdate_Lite : Form
    {
        public const int PAGESIZE = 2048;
        public const int STARTPAGE = 8;

        private bool _firstLoad = true;
        private static readonly UInt16 VID = 0x1209;
        private static readonly UInt16 PID = 0x0101;

        /// <summary>
        /// Static, so every instance of this dialog shares one device handle and the cached version
        /// fields.
        /// </summary>
        private static Usb _cmsbootsim = new Usb(VID, PID);
        private static string _idstr;
        private static string _hardverstr;
        private static string _appVerStr;
        private static int _hardwarever;
        System.Timers.Timer _devConnectTimer;

        private void OnIsDeviceConnected(Object source, ElapsedEventArgs e)
        {
            const string s_Mode = "WRITER8 LITE ";

            // Polling stops once a device is seen. Only the disconnected branch turns the timer
            // back on.
            _devConnectTimer.Enabled = false;

            if (_cmsbootsim.CheckDeviceConnect())
            {
                if (_firstLoad)
                {
                    if (getsimver(_cmsbootsim))
                    {
                        lbHardwareId.Text = _idstr;
                        lbHardwareVer.Text = s_Mode + _hardverstr;
                        lbHardAppVer.Text = _appVerStr;

                        if (Global.TarWriterType == WriterType.BELMETO8_LITE)
                        {
                            // Hardware versions above 1 use the second image, whose version sits
                            // at 216 (0xD8), right after its 0xD0 stamp. Otherwise the version
                            // sits at 2056 (0x808), right after the 0x800 stamp.
                            if (_hardwarever > 1)
                            {
                                var buf = Global.DESDecrypt(Global.WriterLitePath2);
                                lbFileAppVer.Text = GetVerFromCode(buf, 216);
                            }
                            else
                            {
                                var buf = Global.DESDecrypt(Global.WriterLitePath);
                                lbFileAppVer.Text = GetVerFromCode(buf, 2056);
                            }
                        }
                    }

                    // This is set even when getsimver fails, so the read is not repeated while the
                    // device stays connected.
                    _firstLoad = false;
                }
            }
            else
            {
                lbHardwareId.Text = WriterStrings.Disconnected;
                lbHardwareVer.Text = WriterStrings.Disconnected;
                _firstLoad = true;
                _devConnectTimer.Enabled = true;
            }
        }

        private bool EraseCodePage(byte page)
        {
            // Byte 0 of every request holds the count of used bytes, itself included. 0x03 here
            // covers bytes 0 to 2, and the same rule gives 0x0e for the 14-byte verify request and
            // 0x04 for the launch request.
            byte[] buffer = new byte[64];
            byte[] ret;

            buffer[1] = 0x0a;
            buffer[2] = page;
            buffer[0] = 0x03;

            _cmsbootsim.UsbSetProtocol(ref buffer);

            _cmsbootsim.WriteReport(buffer);
            ret = _cmsbootsim.ReadReport();

            if (ret == null || _cmsbootsim.UsbCheckProtocol(ref ret) == false)
                return false;
            // A reply counts as success only when byte 1 is 0 and byte 2 is 0x02. The same test
            // follows every request here that reads a reply.
            if ((ret[1] != 0) || (ret[2] != 0x02))
                return false;
            return true;
        }

        private bool WriteCodePage(byte[] buffer, byte page)
        {
            int offset;
            byte[] codebuf = new byte[64];
            byte[] ret = null;

            // Every page write erases the target page and page 0 first. If either erase fails, no
            // data is sent.
            if (EraseCodePage(page) == false)
                return false;
            if (EraseCodePage(0) == false)
                return false;

            offset = 0;
            // A full 2048-byte page goes out as 35 packets of 57 bytes (1995) plus one of 53, 36
            // packets in all. The in-page offset travels as 16 bits little-endian in bytes 2 and
            // 3.
            while (buffer.Length > offset)
            {
                // 57 data bytes plus the five header bytes fill 62 of the 64-byte report.
                if ((buffer.Length - offset) > 57)
                {
                    codebuf[0] = 58 + 4;  //58(data size)+4(protocol)
                    codebuf[1] = 0x0b;
                    codebuf[2] = (byte)(offset);
                    codebuf[3] = (byte)(offset >> 8);
                    codebuf[4] = 57;
                    for (int i = 0; i < 57; i++)
                        codebuf[5 + i] = buffer[offset + i];
                    offset += 57;
                }
                else
                {
                    codebuf[0] = (byte)(buffer.Length - offset + 5);
                    codebuf[1] = 0x0b;
                    codebuf[2] = (byte)(offset);
                    codebuf[3] = (byte)(offset >> 8);
                    codebuf[4] = (byte)(buffer.Length - offset);
                    for (int i = 0; i < (buffer.Length - offset); i++)
                        codebuf[5 + i] = buffer[offset + i];
                    offset += (buffer.Length - offset);
                }

                _cmsbootsim.UsbSetProtocol(ref codebuf);
                _cmsbootsim.WriteReport(codebuf);
                ret = _cmsbootsim.ReadReport();
                if (ret == null || _cmsbootsim.UsbCheckProtocol(ref ret) == false)
                    return false;
                if ((ret[1] != 0) || (ret[2] != 0x02))
                    return false;
            }

            //終止寫入程序
            codebuf[1] = 0x0c;
            // Bytes after index 2 still hold the last chunk, but byte 0 = 3 limits the request to
            // bytes 0 to 2.
            codebuf[2] = page;
            codebuf[0] = 0x03;
            _cmsbootsim.UsbSetProtocol(ref codebuf);
            _cmsbootsim.WriteReport(codebuf);
            ret = _cmsbootsim.ReadReport();
            if (ret == null || _cmsbootsim.UsbCheckProtocol(ref ret) == false)
                return false;
            if ((ret[1] != 0) || (ret[2] != 0x02))
                return false;
            return true;
        }

        private bool WriteCodeUnlock(byte code)
        {
            byte[] sendbuf = new byte[64];
            byte[] ret = new byte[64];

            sendbuf[1] = 0x0e;
            sendbuf[2] = code;
            sendbuf[0] = 0x03;
            _cmsbootsim.UsbSetProtocol(ref sendbuf);
            _cmsbootsim.WriteReport(sendbuf);
            ret = _cmsbootsim.ReadReport();
            if (ret == null || _cmsbootsim.UsbCheckProtocol(ref ret) == false)
                return false;
            return true;
        }

        private bool VerifyCode(byte[] code, byte startpage)
        {
            byte[] sendbuf = new byte[64];
            uint crc;
            int addr, length;

            crc = Global.GetCRC32(code);
            // With STARTPAGE 8 this is 8 * 2048 = 16384 (0x4000), sent as three little-endian
            // bytes.
            addr = startpage * PAGESIZE;
            length = code.Length;
            // Length is rounded up to a multiple of 4, so 10001 becomes 10004. An exact multiple
            // gives n = 4 and stays unchanged.
            int n = 4 - code.Length % 4;
            if (n > 0 && n < 4)
            {
                for (int i = 0; i < n; i++)
                {
                    length++;
                }
            }

            sendbuf[1] = 0x0d;
            sendbuf[2] = (byte)addr;
            sendbuf[3] = (byte)(addr >> 8);
            sendbuf[4] = (byte)(addr >> 16);
            sendbuf[5] = 0x08;
            sendbuf[6] = (byte)length;
            sendbuf[7] = (byte)(length >> 8);
            sendbuf[8] = (byte)(length >> 16);
            sendbuf[9] = (byte)(length >> 24);
            sendbuf[10] = (byte)crc;
            sendbuf[11] = (byte)(crc >> 8);
            sendbuf[12] = (byte)(crc >> 16);
            sendbuf[13] = (byte)(crc >> 24);
            sendbuf[0] = 0x0e;

            _cmsbootsim.UsbSetProtocol(ref sendbuf);
            _cmsbootsim.WriteReport(sendbuf);
            var ret = _cmsbootsim.ReadReport();
            if (ret == null || _cmsbootsim.UsbCheckProtocol(ref ret) == false)
                return false;
            if ((ret[1] != 0) || (ret[2] != 0x02))
                return false;
            return true;
        }

        private void Code_Update(byte[] code, byte startpage)
        {
            const int pagesize = PAGESIZE;
            byte[] write_buffer = new byte[pagesize];
            byte page;
            int offset = 0;
            int totalPage, totalCount;
            byte[] sendbuf = new byte[64];
            byte[] ret = new byte[64];
            // This aliases the caller's array, so the stamp below changes it in place. The image
            // must be longer than 0x807 bytes or the indexing below throws.
            byte[] buffer = code;

            // Example: 10000 bytes gives 10000 / 2048 + 1 = 5, matching the five page writes, so
            // the bar reaches 100.
            totalPage = buffer.Length / PAGESIZE + 1;
            totalCount = 0;
            offset = 0;
            page = startpage;

            // The stamp slot 0x800 to 0x807 is zeroed before the CRC, so the CRC never covers an
            // earlier stamp. Running this again over an image that FileAddLenAndCrc already
            // stamped gives the same CRC.
            buffer[pagesize] = 0;
            buffer[0x801] = 0;
            buffer[0x802] = 0;
            buffer[0x803] = 0;
            buffer[0x804] = 0;
            buffer[0x805] = 0;
            buffer[0x806] = 0;
            buffer[0x807] = 0;

            //convert crc and length from big-endian to little-endian
            uint crc, length;
            crc = Global.GetCRC32(code);
            length = (uint)code.Length;

            int n = 4 - code.Length % 4;
            if (n > 0 && n < 4)
            {
                for (int i = 0; i < n; i++)
                {
                    length++;
                }
            }

            // getsimver calls Destroy after reading, so the USB session has to be opened again
            // before any request.
            _cmsbootsim.StartUsb();
            // 0x5a is sent before writing. 0xa5 is sent only after verification passes.
            if (WriteCodeUnlock(0x5a) == false)
            {
                MessageBox.Show(WriterStrings.UpgradeError, WriterStrings.UpgradeError,
                    MessageBoxButtons.OK);
                return;
            }

            buffer[pagesize] = (byte)crc;
            buffer[pagesize + 1] = (byte)(crc >> 8);
            buffer[pagesize + 2] = (byte)(crc >> 16);
            buffer[pagesize + 3] = (byte)(crc >> 24);
            buffer[pagesize + 4] = (byte)length;
            buffer[pagesize + 5] = (byte)(length >> 8);
            buffer[pagesize + 6] = (byte)(length >> 16);
            buffer[pagesize + 7] = (byte)(length >> 24);

            while (buffer.Length > offset)
            {
                if ((buffer.Length - offset) > pagesize)
                {
                    Array.Resize(ref write_buffer, pagesize);
                    Array.ConstrainedCopy(buffer, offset, write_buffer, 0, pagesize);
                    offset += pagesize;
                }
                else
                {
                    Array.Resize(ref write_buffer, buffer.Length - offset);
                    Array.ConstrainedCopy(buffer, offset, write_buffer, 0, buffer.Length - offset);
                    offset += (buffer.Length - offset);
                }

                // On failure the method returns without sending the 0xa5 unlock or the launch
                // request.
                if (WriteCodePage(write_buffer, page++) == false)
                {
                    MessageBox.Show(WriterStrings.UpgradeError, WriterStrings.UpgradeError,
                        MessageBoxButtons.OK);
                    return;
                }

                totalCount++;

                progressBar1.Value = (totalCount * 100) / totalPage;
                // Keeps the dialog painting during this synchronous loop. Other UI events can also
                // run between pages.
                Application.DoEvents();
            }
            if (VerifyCode(code, startpage) == false)
            {
                MessageBox.Show(WriterStrings.VerificationError,
                    WriterStrings.VerificationError, MessageBoxButtons.OK);
                return;
            }
            //code end
            WriteCodeUnlock(0xa5);

            // No reply is read for this request.
            sendbuf[1] = 0x03;
            sendbuf[2] = 0x5a;
            sendbuf[3] = 0xa5;
            sendbuf[0] = 0x04; //lunch
            _cmsbootsim.UsbSetProtocol(ref sendbuf);
            _cmsbootsim.WriteReport(sendbuf);
            MessageBox.Show(WriterStrings.UpgradeComplete, WriterStrings.UpgradeComplete,
                MessageBoxButtons.OK);
        }

        /// <summary>
        /// The length is sent as given with no rounding, since Code_Update2 has already padded the
        /// buffer. Byte 5 is 0 here, where VerifyCode sends 0x08.
        /// </summary>
        private bool VerifyCode2(List<byte> code, byte startpage)
        {
            byte[] sendbuf = new byte[64];
            uint crc;
            int addr, length;

            crc = Global.GetCRC16L_1021_FFFF_0000_Type2(code);
            addr = startpage * PAGESIZE;
            length = code.Count;

            sendbuf[1] = 0x0d;
            sendbuf[2] = (byte)addr;
            sendbuf[3] = (byte)(addr >> 8);
            sendbuf[4] = (byte)(addr >> 16);
            sendbuf[5] = 0x0;
            sendbuf[6] = (byte)length;
            sendbuf[7] = (byte)(length >> 8);
            sendbuf[8] = (byte)(length >> 16);
            sendbuf[9] = (byte)(length >> 24);
            sendbuf[10] = (byte)crc;
            sendbuf[11] = (byte)(crc >> 8);
            sendbuf[12] = (byte)(crc >> 16);
            sendbuf[13] = (byte)(crc >> 24);
            sendbuf[0] = 0x0e;

            _cmsbootsim.UsbSetProtocol(ref sendbuf);
            _cmsbootsim.WriteReport(sendbuf);
            var ret = _cmsbootsim.ReadReport();
            if (ret == null || _cmsbootsim.UsbCheckProtocol(ref ret) == false)
                return false;
            if ((ret[1] != 0) || (ret[2] != 0x02))
                return false;
            return true;
        }

        private void Code_Update2(byte[] code, byte startpage)
        {
            const int pagesize = PAGESIZE;
            byte[] write_buffer = new byte[pagesize];
            byte page;
            int offset = 0;
            int totalPage, totalCount;
            byte[] sendbuf = new byte[64];
            byte[] ret = new byte[64];
            // This works on a copy, so the caller's array is left unchanged. It pads with 0xFF to
            // a multiple of 4, so 10001 bytes become 10004. The image must be at least 0xD8 bytes
            // long for the stamp below.
            List<byte> buffer = new List<byte>(code);
            while (buffer.Count % 4 != 0)
                buffer.Add(0xFF);

            totalPage = buffer.Count / PAGESIZE + 1;
            totalCount = 0;
            offset = 0;
            page = startpage;

            // In this layout the stamp slot is 0xD0 to 0xD7. It is zeroed so the CRC below covers
            // it as zeros.
            buffer[0xD0] = 0;
            buffer[0xD1] = 0;
            buffer[0xD2] = 0;
            buffer[0xD3] = 0;
            buffer[0xD4] = 0;
            buffer[0xD5] = 0;
            buffer[0xD6] = 0;
            buffer[0xD7] = 0;

            //convert crc and length from big-endian to little-endian
            uint crc, length;
            crc = Global.GetCRC16L_1021_FFFF_0000_Type2(buffer);
            length = (uint)buffer.Count;

            _cmsbootsim.StartUsb();
            if (WriteCodeUnlock(0x5a) == false)
            {
                MessageBox.Show(WriterStrings.UpgradeError, WriterStrings.UpgradeError,
                    MessageBoxButtons.OK);
                return;
            }

            buffer[0xD0] = (byte)crc;
            buffer[0xD1] = (byte)(crc >> 8);
            buffer[0xD2] = (byte)(crc >> 16);
            buffer[0xD3] = (byte)(crc >> 24);
            buffer[0xD4] = (byte)length;
            buffer[0xD5] = (byte)(length >> 8);
            buffer[0xD6] = (byte)(length >> 16);
            buffer[0xD7] = (byte)(length >> 24);

            while (buffer.Count > offset)
            {
                if ((buffer.Count - offset) > pagesize)
                {
                    Array.Resize(ref write_buffer, pagesize);
                    // ToArray copies the whole list on every page.
                    Array.ConstrainedCopy(buffer.ToArray(), offset, write_buffer, 0, pagesize);
                    offset += pagesize;
                }
                else
                {
                    Array.Resize(ref write_buffer, buffer.Count - offset);
                    Array.ConstrainedCopy(buffer.ToArray(), offset, write_buffer, 0, buffer.Count - offset);
                    offset += (buffer.Count - offset);
                }

                if (WriteCodePage(write_buffer, page++) == false)
                {
                    MessageBox.Show(WriterStrings.UpgradeError, WriterStrings.UpgradeError,
                        MessageBoxButtons.OK);
                    return;
                }

                totalCount++;

                progressBar1.Value = (totalCount * 100) / totalPage;
                Application.DoEvents();
            }
            if (VerifyCode2(buffer, startpage) == false)
            {
                MessageBox.Show(WriterStrings.VerificationError,
                    WriterStrings.VerificationError, MessageBoxButtons.OK);
                return;
            }
            //code end
            WriteCodeUnlock(0xa5);

            sendbuf[1] = 0x03;
            sendbuf[2] = 0x5a;
            sendbuf[3] = 0xa5;
            sendbuf[0] = 0x04; //lunch
            _cmsbootsim.UsbSetProtocol(ref sendbuf);
            _cmsbootsim.WriteReport(sendbuf);
            MessageBox.Show(WriterStrings.UpgradeComplete, WriterStrings.UpgradeComplete,
                MessageBoxButtons.OK);
        }

        /// <summary>
        /// Reads a 16-bit little-endian value at startaddr that packs (year * 12 + month) * 31 +
        /// day, with month counted from 0. Day 0 stands for day 31 of the previous month. Example:
        /// 372 gives day 0, month 0, year 1, which becomes day 31, month 11, year 0 and prints as
        /// "001231". With bytes startaddr+3 = 3 and startaddr+2 = 7 the result is " V3.07-001231".
        /// </summary>
        private string GetVerFromCode(byte[] code, int startaddr)
        {
            var dateWord = code[startaddr + 1] * 256 + code[startaddr];
            var day = (uint)dateWord % 31u;
            var monthCount = (uint)dateWord / 31u;
            var month = monthCount % 12u;
            var year = monthCount / 12u;
            if (day == 0)
            {
                if (month == 0)
                {
                    day = 31;
                    month = 11;
                    year--;
                }
                else
                {
                    day = 31;
                    month--;
                }
            }

            var dateStr = year.ToString("D2");
            dateStr += (month + 1).ToString("D2");
            dateStr += day.ToString("D2");
            return string.Format(" V{0}.{1}-{2}", code[startaddr + 3].ToString(), code[startaddr + 2].ToString("D2"), dateStr);
        }

        private bool getsimver(Usb writer)
        {
            byte[] sendbuf = new byte[64];

            sendbuf[0] = 0x02;
            sendbuf[1] = 0x02;
            writer.StartUsb();
            writer.UsbSetProtocol(ref sendbuf);
            writer.WriteReport(sendbuf);

            byte[] ret = writer.ReadReport();
            if (ret != null)
            {
                if (_cmsbootsim.UsbCheckProtocol(ref ret))
                {
                    // Reply layout: hardware date version at 18, app version at 22, hardware
                    // version in bytes 26 to 29 and ID in bytes 2 to 5, all little-endian.
                    _appVerStr = GetVerFromCode(ret, 22);
                    _hardwarever = (ret[29] << 24) + (ret[28] << 16) + (ret[27] << 8) + ret[26];
                    _hardverstr = "V" + ((ret[29] << 24) + (ret[28] << 16) + (ret[27] << 8) + ret[26]).ToString() + " -- ";
                    _hardverstr += GetVerFromCode(ret, 18);
                    // The ID is shown zero-padded to at least nine digits.
                    _idstr = ((ret[5] << 24) + (ret[4] << 16) + (ret[3] << 8) + ret[2]).ToString("D9");
                    // Destroy runs on both paths, which is why the update methods call StartUsb
                    // again.
                    writer.Destroy();
                    return true;
                }
            }
            writer.Destroy();
            return false;
        }

        /// <summary>
        /// Stamps the CRC32 and length at 0x800 in place and returns the same array. The length is
        /// rounded up to a multiple of 4, but the array itself is not padded.
        /// </summary>
        private byte[] FileAddLenAndCrc(byte[] code)
        {
            byte[] buffer = code;

            buffer[PAGESIZE] = 0;
            buffer[0x801] = 0;
            buffer[0x802] = 0;
            buffer[0x803] = 0;
            buffer[0x804] = 0;
            buffer[0x805] = 0;
            buffer[0x806] = 0;
            buffer[0x807] = 0;

            //convert crc and length from big-endian to little-endian
            uint crc;
            uint length;
            crc = Global.GetCRC32(buffer);
            length = (uint)code.Length;

            int n = 4 - code.Length % 4;
            if (n > 0 && n < 4)
            {
                for (int i = 0; i < n; i++)
                {
                    length++;
                }
            }

            buffer[PAGESIZE] = (byte)crc;
            buffer[PAGESIZE + 1] = (byte)(crc >> 8);
            buffer[PAGESIZE + 2] = (byte)(crc >> 16);
            buffer[PAGESIZE + 3] = (byte)(crc >> 24);
            buffer[PAGESIZE + 4] = (byte)length;
            buffer[PAGESIZE + 5] = (byte)(length >> 8);
            buffer[PAGESIZE + 6] = (byte)(length >> 16);
            buffer[PAGESIZE + 7] = (byte)(length >> 24);

            return buffer;
        }

        public FormUpdate_Lite()
        {
            InitializeComponent();
            StartPosition = FormStartPosition.CenterScreen;
            SetDeviceConnetcTimer();
        }

        private void FormUpdate_Load(object sender, EventArgs e)
        {
            lbHardwareVer.Text = WriterStrings.Disconnected;
            lbHardwareId.Text = WriterStrings.Disconnected;
            lbHardAppVer.Text = "";
            lbFileAppVer.Text = "";

            if (!string.IsNullOrEmpty(Global.Logo_icon))
            {
                Icon = new System.Drawing.Icon(Global.Logo_icon);
            }
        }

        private void btAppUpdate_Click(object sender, EventArgs e)
        {
            if (_cmsbootsim.CheckDeviceConnect())
            {
                // _hardwarever comes from the last getsimver and is static. It stays 0 until a
                // device has been read, and 0 selects the first image.
                if (_hardwarever > 1)
                {
                    var buf = Global.DESDecrypt(Global.WriterLitePath2);
                    Code_Update2(buf, STARTPAGE);
                }
                else
                {
                    byte[] buf = Global.DESDecrypt(Global.WriterLitePath);
                    buf = FileAddLenAndCrc(buf);
                    Code_Update(buf, STARTPAGE);
                }
            }
            else
            {
                MessageBox.Show(WriterStrings.WriterNotFound, WriterStrings.WriterNotFound,
                    MessageBoxButtons.OK);
            }
        }

        private void button3_Click(object sender, EventArgs e)
        {
            Dispose();
        }

        private void SetDeviceConnetcTimer()
        {
            // Polls every 500 ms.
            _devConnectTimer = new System.Timers.Timer(500);
            _devConnectTimer.Elapsed += OnIsDeviceConnected;
            _devConnectTimer.AutoReset = true;
            _devConnectTimer.Enabled = true;
            // Elapsed is raised on the UI thread through this form, which the handler needs
            // because it updates labels.
            _devConnectTimer.SynchronizingObject = this;
        }
    }
}
