/*
 * Polls a USB device every 500 ms on the UI thread, reads its id, hardware version and firmware
 * version stamps, and shows them next to the version stamp of the matching firmware file. On the
 * update button it decrypts two firmware images chosen by the hardware version and writes each one
 * through the same sequence: unlock with 0x5A, erase, chunked write and commit per 2048-byte page,
 * unlock with 0xA5, then CRC verify. All exchanges use 64-byte buffers whose byte 0 counts the
 * used bytes including itself and byte 1 holds the command. The static device object and the
 * static fields filled by getsimver are shared state, so getsimver must succeed before
 * _hardwarever selects the right files.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using belmeto;
using System.Threading;
using System.Timers;

namespace Writer.View
{
    public partial class FormUpdate_Writer8Pro : Form
    {
        /// <summary>
        /// Size of each chunk that ProgramUpgrade hands to WriteCodePage; one chunk goes to one
        /// page number.
        /// </summary>
        public const int PAGESIZE = 2048;
        public const int STARTPAGE = 0x60;
        public const int FLASH_PAGESIZE = 4096;

        private static readonly ushort VID = 4617;
        private static readonly ushort PID = 33;
        /// <summary>
        /// Static, so every instance of this form shares one device handle; each operation opens it
        /// with StartUsb and closes it with Destroy.
        /// </summary>
        static Usb _cmsbootsim = new Usb(VID, PID);
        private static string _idstr;
        private static string _hardverstr;
        private static string _appVerStr;
        /// <summary>
        /// Set only by getsimver; stays 0 until a device answers, and it picks which firmware files
        /// GetHardwareFilePath returns.
        /// </summary>
        private static uint _hardwarever;
 
        private System.Timers.Timer _devConnectTimer;
        private bool _firstLoad = true;

        public FormUpdate_Writer8Pro()
        {
            InitializeComponent();
            this.StartPosition = FormStartPosition.CenterScreen;

            // The timer starts from the constructor, before Load runs, so the first poll can
            // happen as soon as the form's handle exists.
            SetDeviceConnetcTimer();

        }


        private void FormUpdate_Load(object sender, EventArgs e)
        {

            // These are the same disconnected texts that OnIsDeviceConnected writes back when the
            // device disappears.
            lbHardwareVer.Text = "未连接";
            lbHardwareId.Text = "未连接";
            lbHardAppVer.Text = "";
            lbFileAppVer.Text = "";
            if (!String.IsNullOrEmpty(Global.Logo_icon))
            {
                this.Icon = new Icon(Global.Logo_icon);
            }
        }

 

        private void btAppUpdate_Click(object sender, EventArgs e)
        {
            // Only checks presence; the files are still selected by whatever _hardwarever the last
            // successful getsimver left.
            if (_cmsbootsim.CheckDeviceConnect())
            {
                byte[] code;

                //更新硬件原理图对应的程序
                code = Global.DESDecrypt(Global.GetHardwareFilePath((int)_hardwarever, 1));
                // One StartUsb covers both images, and every exit path ends with Destroy so the
                // device is released even after a failed write.
                _cmsbootsim.StartUsb();
                // The first image fills the progress bar from 0 to 50 and the second from 50 to
                // 100. ProgramUpgrade already shows its own error box, so a failure here only
                // closes the device.
                if (!ProgramUpgrade(code, 0, 50))
                {
                    _cmsbootsim.Destroy();
                    return;
                }

                //更新附加功能
                code = Global.DESDecrypt(Global.GetHardwareFilePath((int)_hardwarever, 2));
                if (!ProgramUpgrade(code, 50, 100))
                {
                    _cmsbootsim.Destroy();
                    return;
                }

                MessageBox.Show(WriterStrings.UpgradeComplete, WriterStrings.UpgradeComplete, MessageBoxButtons.OK);
                _cmsbootsim.Destroy();
            }
            else
            {
                MessageBox.Show("未找到烧写器", "未找到烧写器", MessageBoxButtons.OK);
            }
        }

        private void button3_Click(object sender, EventArgs e)
        {
            // Disposing runs the designer's Dispose override, which releases the components
            // container before the base form is disposed.
            Dispose();            
        }

        private void SetDeviceConnetcTimer()
        {
            _devConnectTimer = new System.Timers.Timer(500);
            _devConnectTimer.Elapsed += new System.Timers.ElapsedEventHandler(OnIsDeviceConnected);
            _devConnectTimer.AutoReset = true;
            _devConnectTimer.Enabled = true;
            // SynchronizingObject makes Elapsed run on the form's thread, so the handler can touch
            // labels directly.
            _devConnectTimer.SynchronizingObject = this;
        }

        private void OnIsDeviceConnected(Object source, System.Timers.ElapsedEventArgs e)
        {
            string name = "CMS-WRITER V8 PRO";
            // Disabling on entry stops overlapping ticks. Only the disconnected branch turns it
            // back on, so polling stops once a device is seen.
            _devConnectTimer.Enabled = false; 

            if (_cmsbootsim.CheckDeviceConnect())
            {
                // _firstLoad ensures the version query and file decryption happen once per
                // connection, not on every tick.
                if (_firstLoad)
                {
                    if (getsimver(_cmsbootsim))
                    {
                        lbHardwareId.Text = _idstr;
                        lbHardwareVer.Text = name + _hardverstr;
                        lbHardAppVer.Text = _appVerStr;


                        byte[] code;
                        code = Global.DESDecrypt(Global.GetHardwareFilePath((int)_hardwarever, 1));
                        // Offset 216 in the decrypted image is the version stamp that sits right
                        // after the CRC and length block ProgramUpgrade fills at 208.
                        lbFileAppVer.Text = GetVerFromCode(code, 216);
                    }
                    _firstLoad = false;
                }
            }
            else
            {
                lbHardwareId.Text = "未连接";
                lbHardwareVer.Text = "未连接";
                _firstLoad = true;
                _devConnectTimer.Enabled = true;
            }
        }

        private string GetVerFromCode(byte[] code, int startaddr)
        {
            //年月日用 2 字节叠加起来表述(year- 2012)* 12 * 31 + (month- 1)*31 + day 
            int datevalue;
            // Reads the packed date little-endian; bytes startaddr+2 and startaddr+3 are printed
            // as the two version numbers.
            datevalue = code[startaddr + 1] * 0x100 + code[startaddr];
            uint day, month, year;
            day = (uint)datevalue % 31;
            year = (uint)datevalue / 31;
            month = year % 12;
            year = year / 12;

            //考虑到到 0 的情况，直接+1 会不对，减出来的会是 FF FF，所以变处理成最大值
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

            string strout;
            // The year printed is the offset from 2012 and month is stored zero-based, hence month
            // + 1 below.
            strout = year.ToString("D2");
            strout += (month + 1).ToString("D2");
            strout += day.ToString("D2");
            return String.Format(" V{0}.{1}-{2}", code[startaddr + 3].ToString(), code[startaddr + 2].ToString("D2"), strout);
        }

        private bool getsimver(Usb writer)
        {
            byte[] buffer = new byte[64];
            byte[] outbuffer;
            // Byte 0 = 2 because only bytes 0 and 1 are used; byte 1 is the version query command.
            buffer[0] = 2;
            buffer[1] = 2;

            writer.StartUsb();
            writer.UsbSetProtocol(ref buffer);

            writer.WriteReport(buffer);
            outbuffer = writer.ReadReport();

            if ((null != outbuffer) &&
                 _cmsbootsim.UsbCheckProtocol(ref outbuffer))
            {
                // A reply longer than 14 bytes carries id at 14..17, hardware version at 18..21
                // and two 4-byte version stamps at 22 and 26, all little-endian.
                if (outbuffer[0] > 14)
                {
                    uint id;
                    uint version;
                    id = (uint)outbuffer[17] << 24 | (uint)outbuffer[16] << 16 | (uint)outbuffer[15] << 8 | (uint)outbuffer[14];

                    ////此处读出  FF FF  的时候，会有错误，所以我在烧写芯片的时候，在此处添加了记录，当读到 -1 的时候，说明是 0
                    if (id == 4294967295)
                    {
                        id = 0;
                    }
                    _idstr = id.ToString("D8");


                    version = (uint)outbuffer[21] << 24 | (uint)outbuffer[20] << 16 | (uint)outbuffer[19] << 8 | (uint)outbuffer[18];
                    if (version == 4294967295)
                    {
                        version = 0;
                    }
                    _hardwarever = version;
                    _hardverstr = "-- V" + version.ToString() + " -- ";
                    _hardverstr += GetVerFromCode(outbuffer, 22);
                    _appVerStr = GetVerFromCode(outbuffer, 26);
                }
                else
                {
                    // A short but valid reply still counts as success, with version 0 selecting
                    // the default files.
                    _hardwarever = 0;
                    _hardverstr = "V0";
                    _idstr = 0.ToString("D8");
                }

                writer.Destroy();
                return true;
            }
            writer.Destroy();
            return false;
        }

        bool EraseCodePage(byte page)
        {
            byte[] inbuffer = new byte[64];
            byte[] outbuffer = null;

            //下载数据信息
            inbuffer[1] = 10;
            inbuffer[2] = page;
            inbuffer[0] = 3;
            _cmsbootsim.UsbSetProtocol(ref inbuffer);
            _cmsbootsim.WriteReport(inbuffer);
            outbuffer = _cmsbootsim.ReadReport();
            if ((outbuffer == null) ||
                  !(_cmsbootsim.UsbCheckProtocol(ref outbuffer)))
            {
                return false;
            }

            // Only a reply with byte 1 equal to 0 and byte 2 equal to 2 counts as success; the
            // write, commit and verify steps use the same test.
            if (outbuffer[1] != 0x00 ||
               outbuffer[2] != 2)
            {
                return false;
            }

            return true;
        }


        bool WriteCodePage(byte[] buffer, byte page)
        {
            int offset = 0;
            byte[] inbuffer = new byte[64];
            byte[] outbuffer = null;

            if (false == EraseCodePage(page))
            {
                return false;
            }

            //先处理一下 0 所在的那一块，第一次写是写入 PAGE 0 导致的
            if (!EraseCodePage(0)) return false;

            offset = 0;
            while (buffer.Length > offset)
            {
                // Each data report has a 5-byte header (length, command 11, 16-bit little-endian
                // offset within the page, data count) plus up to 57 data bytes, so byte 0 is 62
                // for a full chunk. A 2048-byte page takes 35 full chunks (1995 bytes) and one
                // last chunk of 53.
                if ((buffer.Length - offset) > 57)
                {
                    inbuffer[0] = 62;
                    inbuffer[1] = 11;
                    inbuffer[2] = (byte)((offset));
                    inbuffer[3] = (byte)((offset) >> 8);
                    inbuffer[4] = 57;
                    for (int i = 0; i < 57; i++)
                    {
                        inbuffer[5 + i] = buffer[offset + i];
                    }

                    offset += 57;
                }
                else
                {
                    inbuffer[0] = (byte)(5 + buffer.Length - offset);
                    inbuffer[1] = 11;
                    inbuffer[2] = (byte)((offset));
                    inbuffer[3] = (byte)((offset) >> 8);
                    inbuffer[4] = (byte)(buffer.Length - offset);
                    for (int i = 0; i < (buffer.Length - offset); i++)
                    {
                        inbuffer[5 + i] = buffer[offset + i];
                    }

                    offset += (buffer.Length - offset);
                }
                _cmsbootsim.UsbSetProtocol(ref inbuffer);
                _cmsbootsim.WriteReport(inbuffer);
                outbuffer = _cmsbootsim.ReadReport();
                if ((outbuffer == null) || !(_cmsbootsim.UsbCheckProtocol(ref outbuffer)))
                {
                    return false;
                }
                if (outbuffer[1] != 0x00 || outbuffer[2] != 2)
                {
                    return false;
                }

            }

            // Command 12 with the page number commits the streamed data; it runs only after every
            // chunk was acknowledged.
            inbuffer[1] = 12;
            inbuffer[2] = page;
            inbuffer[0] = 3;
            _cmsbootsim.UsbSetProtocol(ref inbuffer);
            _cmsbootsim.WriteReport(inbuffer);
            outbuffer = _cmsbootsim.ReadReport();
            if ((outbuffer == null) ||
                  !(_cmsbootsim.UsbCheckProtocol(ref outbuffer)))
            {
                return false;
            }

            if (outbuffer[1] != 0x00 ||
               outbuffer[2] != 2)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Command 14 with a key byte; unlike the others, only the protocol check is applied, not
        /// the status bytes.
        /// </summary>
        bool WriteCodeUnlock(byte code)
        {
            byte[] inbuffer = new byte[64];
            byte[] outbuffer = new byte[64];

            //下载数据信息
            inbuffer[1] = 14;
            inbuffer[2] = code;
            inbuffer[0] = 3;
            _cmsbootsim.UsbSetProtocol(ref inbuffer);
            _cmsbootsim.WriteReport(inbuffer);
            outbuffer = _cmsbootsim.ReadReport();
            if ((outbuffer == null) ||
                  !(_cmsbootsim.UsbCheckProtocol(ref outbuffer)))
            {
                return false;
            }
            return true;

        }

        bool VerifyCode(List<byte> code)
        {
            byte[] inbuffer = new byte[64];
            byte[] outbuffer = null;
            // The CRC covers the padded image including the CRC and length block already written
            // into it, matching what was sent.
            uint crcval = Global.GetCRC16L_1021_FFFF_0000_Type2(code);
            int codelen = code.Count;

            // Command 13 asks the device to check length and CRC; bytes 2 to 5 hold a fixed
            // constant, bytes 6 to 9 the length and bytes 10 to 13 the CRC, all little-endian, so
            // byte 0 is 14.
            inbuffer[1] = 13;
            inbuffer[2] = 0x00;
            inbuffer[3] = 0x80;
            inbuffer[4] = 0x00;
            inbuffer[5] = 0x08;
            inbuffer[6] = (byte)codelen;
            inbuffer[7] = (byte)(codelen >> 8);
            inbuffer[8] = (byte)(codelen >> 16);
            inbuffer[9] = (byte)(codelen >> 24);
            inbuffer[10] = (byte)crcval;
            inbuffer[11] = (byte)(crcval >> 8);
            inbuffer[12] = (byte)(crcval >> 16);
            inbuffer[13] = (byte)(crcval >> 24);
            inbuffer[0] = 14;
            _cmsbootsim.UsbSetProtocol(ref inbuffer);
            _cmsbootsim.WriteReport(inbuffer);
            outbuffer = _cmsbootsim.ReadReport();

            if ((outbuffer == null) || !(_cmsbootsim.UsbCheckProtocol(ref outbuffer)))
            {
                return false;
            }
            if (outbuffer[1] != 0x00 || outbuffer[2] != 2)
            {
                return false;
            }
            return true;
        }

        bool ProgramUpgrade(byte[] code_in, int progress_start, int progress_end)
        {
            // Works on a copy, so the padding and embedded CRC never change the caller's array.
            List<byte> code = new List<byte>(code_in);
            uint crcval;
            int codelen;

            //数据长度要按 32bit 对齐
            int code_align_byte = 4 - code.Count%4;
            if (code_align_byte > 0 && code_align_byte < 4)
            {
                for (int i = 0; i < code_align_byte; i++)
                {
                    code.Add(0xFF);
                }
            }

            //必须先清除校验中的存储数据信息，因为此处要用到 CRC 校验，后续烧写会把 CRC 算进去
            for (int i = 0; i < 8; i++)
            {
                // The image must be at least 216 bytes or these list writes throw.
                code[208 + i] = 0;
            }

            crcval = Global.GetCRC16L_1021_FFFF_0000_Type2(code);
            codelen = code.Count;

            //将 CRC 及长度信息写入到地址对应的物理位置
            code[208] = (byte)crcval;
            code[208 + 1] = (byte)(crcval >> 8);
            code[208 + 2] = (byte)(crcval >> 16);
            code[208 + 3] = (byte)(crcval >> 24);
            code[208 + 4] = (byte)codelen;
            code[208 + 5] = (byte)(codelen >> 8);
            code[208 + 6] = (byte)(codelen >> 16);
            code[208 + 7] = (byte)(codelen >> 24);

            byte[] buffer = new byte[3072];
            int offset = 0;
            byte curpage;
            // Used as the page count for progress. For 5000 bytes, step is 3 and pages of 2048,
            // 2048 and 904 move the bar in thirds of the range.
            int step = code.Count / PAGESIZE + 1;
            int pagesWritten = 0;

            // Firmware pages start at 16 and increase by one per chunk.
            curpage = 16;
            offset = 0;

            if (false == WriteCodeUnlock(0x5A))
            {
                MessageBox.Show(WriterStrings.UpgradeError, WriterStrings.UpgradeError, MessageBoxButtons.OK);
                return false;
            }

            while (code.Count > offset)
            {
                if ((code.Count - offset) > PAGESIZE)
                {
                    Array.ConstrainedCopy(code.ToArray(), offset, buffer, 0, PAGESIZE);
                    // Resizing makes the buffer length equal the chunk size, since WriteCodePage
                    // sends exactly buffer.Length bytes.
                    Array.Resize(ref buffer, PAGESIZE);
                    offset += PAGESIZE;
                }
                else
                {
                    Array.ConstrainedCopy(code.ToArray(), offset, buffer, 0, code.Count - offset);
                    Array.Resize(ref buffer, code.Count - offset);
                    offset += (code.Count - offset);
                }

                if (false == WriteCodePage(buffer, curpage++))
                {
                    MessageBox.Show(WriterStrings.UpgradeError, WriterStrings.UpgradeError, MessageBoxButtons.OK);
                    return false;
                }
                else
                {
                    pagesWritten++;
                    progressBar1.Value = progress_start + (int)(( (double)pagesWritten / step) * (progress_end - progress_start));
                    // The transfer runs on the UI thread, so this keeps the progress bar
                    // repainting between pages.
                    Application.DoEvents();
                }
            }

            // Sent after the last page and before verification, closing the sequence opened with
            // 0x5A.
            WriteCodeUnlock(0xA5);
            if (false == VerifyCode(code))
            {
                MessageBox.Show(WriterStrings.VerificationError, WriterStrings.VerificationError, MessageBoxButtons.OK);
                return false;
            }

            return true;
        }
 
    }
}
