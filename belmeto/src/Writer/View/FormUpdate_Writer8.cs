/*
 * Upgrades the firmware of a USB writer device found by fixed vendor and product ids. A 500 ms
 * timer polls for the device on the UI thread. When a device first appears, the handler queries
 * its id and version strings, stores them in static fields, and shows them next to the version
 * read from the decrypted firmware file. Clicking the upgrade button decrypts that file again and
 * picks one of two flows by hardware version: stamp a checksum and length header into the image,
 * send WriteCodeUnlock with 0x5A, write the image page by page in 57-byte reports, send
 * WriteCodeUnlock with 0xA5, then ask the device to verify. Every exchange writes one 64-byte
 * report and reads one back.
 */
using System;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using System.Collections.Generic;
using System.Windows.Forms;

using belmeto;

namespace Writer.View
{
	public partial class FormUpdate_Writer8 : System.Windows.Forms.Form
	{
		public const int PAGESIZE = 2048;
		public const int STARTPAGE = 96;        //byte
		public const int FLASH_PAGESIZE = (PAGESIZE * 2);
		/// <summary>
		/// USB vendor and product ids for the static Usb instance, so every form instance talks
		/// through the same device object.
		/// </summary>
		private static readonly UInt16 VID = 0x1209;
		private static readonly UInt16 PID = 0x0011;
		/// <summary>
		/// Filled by getsimver and read by the timer handler to fill the labels; being static, they
		/// outlive the form.
		/// </summary>
		private static string _idstr;
		private static string _hardverstr;
		private static string _appVerStr;

		/// <summary>
		/// True until device info has been read for the current connection; reset on disconnect so
		/// the next connect reads it again.
		/// </summary>
		private bool _firstLoad = true;
		private static belmeto.Usb _cmsbootsim = new belmeto.Usb(VID, PID);
		/// <summary>
		/// Hardware version reported by the device, or 0 when the reply is short or all 0xFF; it
		/// chooses both the upgrade flow and where the file's version is read.
		/// </summary>
		private static uint _hardwarever = 0;
		private System.Timers.Timer _devConnectTimer = null;
		public FormUpdate_Writer8()
		{
			//
			// Windows Form 設計工具支援所必需的。
			//
			InitializeComponent();

			StartPosition = FormStartPosition.CenterScreen;
			SetDeviceConnetcTimer();					//設置timer 尋找CMS-WRITER8

		}

		private void FormUpdate_Load(object sender, EventArgs e)
		{
			lbHardwareVer.Text = "未连接";
			lbHardwareId.Text = "未连接";
			lbHardAppVer.Text = "";
			lbFileAppVer.Text = "";

			// The icon is replaced only when a logo path is configured.
			if (!string.IsNullOrEmpty(belmeto.Global.Logo_icon))
			{
				Icon = new System.Drawing.Icon(belmeto.Global.Logo_icon);
			}
		}
		private void btAppUpdate_Click(object sender, EventArgs e)
		{
			if (_cmsbootsim.CheckDeviceConnect())
			{
				// The image is decrypted on each click, so each upgrade gets a fresh array;
				// ProgramUpgrade1 writes its header into that array in place.
				byte[] code = Global.DESDecrypt(Global.GetHardwareFilePath((int)_hardwarever, 1));

				// StartUsb opens the device for the whole upgrade and Destroy closes it
				// afterwards; the upgrade methods expect it to be open already.
				_cmsbootsim.StartUsb();
				// Versions 0 and 1 use the CRC32 image with its header at 0x4000; versions 2 and 3
				// use the CRC16 image with its header at 0xD0. Any other version does nothing and
				// shows no message.
				switch (_hardwarever)
				{
					case 0:
					case 1:
						ProgramUpgrade1(code);
						break;
					case 2:
					case 3:
						ProgramUpgrade2(code);
						break;
					default:
						break;
				}
				_cmsbootsim.Destroy();
			}
			else
			{
				MessageBox.Show("未找到烧写器", "未找到烧写器", MessageBoxButtons.OK);
			}
		}
		private void button3_Click(object sender, EventArgs e)
		{
			// Disposing the form closes it and releases the designer components.
			this.Dispose();
		}
		private void SetDeviceConnetcTimer()
		{
			// Polls every 500 ms; SynchronizingObject makes Elapsed run on the form's thread so
			// the handler can touch the labels.
			_devConnectTimer = new System.Timers.Timer(500);

			_devConnectTimer.Elapsed += OnIsDeviceConnected;
			_devConnectTimer.AutoReset = true;
			_devConnectTimer.Enabled = true;
			_devConnectTimer.SynchronizingObject = this;
		}
		private void OnIsDeviceConnected(Object source, System.Timers.ElapsedEventArgs e)
		{
			string hardv = "CMS-WRITER V8 ";
			// The timer is stopped while the handler runs and only the disconnected branch
			// restarts it, so polling stops once a device is found.
			_devConnectTimer.Enabled = false;
			if (_cmsbootsim.CheckDeviceConnect())
			{
				if (_firstLoad)
				{
					// A failed query still clears _firstLoad, so the labels keep their initial
					// text for this connection.
					if (getsimver(_cmsbootsim))
					{
						lbHardwareId.Text = _idstr;
						lbHardwareVer.Text = hardv + _hardverstr;
						lbHardAppVer.Text = _appVerStr;
						byte[] code = Global.DESDecrypt(Global.GetHardwareFilePath((int)_hardwarever, 1));
						// The file's version sits 8 bytes after the header that the matching flow
						// stamps: 0xD8 for versions above 1, otherwise 0x4008.
						lbFileAppVer.Text = _hardwarever > 1 ? GetVerFromCode(code, 0xD8) : GetVerFromCode(code, 0x4008);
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
		/// <summary>
		/// Reads a 16-bit little-endian date word at startaddr, with the minor version at +2 and
		/// the major at +3. The word is day + 31 * monthCount, and monthCount is split by 12 into month and
		/// year. For example, word 4669 gives day 19, monthCount 150, month 6 and year 12, so the text
		/// is "120719".
		/// </summary>
		private string GetVerFromCode(byte[] code, int startaddr)
		{
			int dateWord = (code[startaddr + 1] * 256) + code[startaddr];
			uint day = (uint)(dateWord % 31);
			uint monthCount = (uint)(dateWord / 31);
			uint month = monthCount % 12;
			uint year = monthCount / 12;
			// A day of 0 borrows from the previous unit. For example, 4650 becomes day 31 and month
			// 5, giving "120631".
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
			// Month is 0-based here, hence the +1 when formatting; each part is zero-padded to two
			// digits.
			string yymmdd = year.ToString("D2");
			yymmdd += (month + 1).ToString("D2");
			yymmdd += day.ToString("D2");
			// Gives text such as " V1.05-120719": the major version from +3, then the minor from
			// +2 padded to two digits.
			return string.Format(" V{0}.{1}-{2}", code[startaddr + 3].ToString(), code[startaddr + 2].ToString("D2"), yymmdd);
		}
		private bool getsimver(Usb writer)
		{
			// Byte 0 holds the length and byte 1 the request. UsbSetProtocol is applied to every
			// report before writing, and UsbCheckProtocol to every reply before its bytes are
			// used.
			byte[] report = new byte[64];
			report[0] = 0x02;
			report[1] = 0x02;
			writer.StartUsb();
			writer.UsbSetProtocol(ref report);
			writer.WriteReport(report);
			var check_byte = writer.ReadReport();
			if (check_byte != null && _cmsbootsim.UsbCheckProtocol(ref check_byte))
			{
				// check_byte[0] is read as the reply's length; a reply of 14 or less carries no
				// id, so the version falls back to 0.
				if (check_byte[0] > 14)
				{
					// The id is little-endian in bytes 14–17, and all 0xFF shows as 00000000. For
					// example, bytes 0x39, 0x30, 0, 0 give 12345, shown as 00012345.
					UInt32 _uid = (UInt32)(check_byte[17] << 24) | (UInt32)(check_byte[16] << 16) | (UInt32)(check_byte[15] << 8) | (UInt32)check_byte[14];
					if (_uid == 0xFFFFFFFF)
					{
						_uid = 0;
					}
					_idstr = _uid.ToString("D8");

					// The hardware version is little-endian in bytes 18–21. The hardware date
					// follows at 22 and the application date at 26, both decoded by
					// GetVerFromCode.
					UInt32 hardwarever = (UInt32)(check_byte[21] << 24) | (UInt32)(check_byte[20] << 16) | (UInt32)(check_byte[19] << 8) | (UInt32)check_byte[18];
					if (hardwarever == 0xFFFFFFFF)
					{
						hardwarever = 0;
					}
					_hardwarever = hardwarever;
					_hardverstr = "-- V" + hardwarever.ToString() + " -- ";
					_hardverstr += GetVerFromCode(check_byte, 22);
					_appVerStr = GetVerFromCode(check_byte, 26);
				}
				else
				{
					_hardwarever = 0;
					_hardverstr = "V0";
					_idstr = 0.ToString("D8");
				}
				// The device is closed on both paths, so a caller must call StartUsb again before
				// further exchanges, as btAppUpdate_Click does.
				writer.Destroy();
				return true;
			}
			writer.Destroy();
			return false;
		}
		private bool VerifyCode(byte[] code)
		{
			byte[] report = new byte[64];
			// The CRC covers the image as passed, while the length sent is rounded up to a
			// multiple of 4. For example, 4097 bytes give mod 3 and length 4100; 4096 gives mod 4,
			// which is skipped.
			uint crc = belmeto.Global.GetCRC32(code);
			int length = code.Length;

			int mod = 4 - code.Length % 4;
			if (mod > 0 && mod < 4)
			{
				for (int i = 0; i < mod; i++)
				{
					length++;
				}
			}

			// Bytes 2–5 are fixed; the length goes little-endian into bytes 6–9 and the CRC into
			// bytes 10–13.
			report[0] = 0x0e;
			report[1] = 0x0D;
			report[2] = 0x00;
			report[3] = 0x80;
			report[4] = 0;
			report[5] = 0x08;
			report[6] = (byte)length;
			report[7] = (byte)(length >> 8);
			report[8] = (byte)(length >> 16);
			report[9] = (byte)(length >> 24);
			report[10] = (byte)(crc);
			report[11] = (byte)(crc >> 8);
			report[12] = (byte)(crc >> 16);
			report[13] = (byte)(crc >> 24);
			_cmsbootsim.UsbSetProtocol(ref report);
			_cmsbootsim.WriteReport(report);
			var check_byte = _cmsbootsim.ReadReport();
			if (check_byte == null || !_cmsbootsim.UsbCheckProtocol(ref check_byte))
			{
				return false;
			}
			// A reply is accepted only when bytes 1 and 2 are 0x00 and 0x02; the erase, write and
			// verify exchanges all use this test.
			if (check_byte[1] != 0x00 || check_byte[2] != 0x02)
			{
				return false;
			}
			
			return true;
		}
		private bool EraseCodePage(byte page)
		{
			byte[] report = new byte[64];

			// A three-byte request: length, the value 0x0A, and the page number in byte 2.
			report[1] = 0x0A;
			report[2] = page;
			report[0] = 0x03; // length
			_cmsbootsim.UsbSetProtocol(ref report);
			_cmsbootsim.WriteReport(report);
			var check_byte = _cmsbootsim.ReadReport();
			if (check_byte == null || !_cmsbootsim.UsbCheckProtocol(ref check_byte))
			{
				return false;
			}
			if (check_byte[1] != 0x00 || check_byte[2] != 0x02)
			{
				return false;
			}
			return true;
		}
		private bool WriteCodePage(byte[] buffer, byte page)
		{
			byte[] report = new byte[64];
			byte[] check_byte = null;
			// Both the target page and page 0 are erased before each page's data is sent.
			if (!EraseCodePage(page))
			{
				return false;
			}
			if (!EraseCodePage(0))
			{
				return false;
			}
			int cnt = 0;
			while (buffer.Length > cnt)
			{
				// Data goes out in slices of at most 57 bytes, so 5 header bytes plus 57 give the
				// 62 in byte 0. Bytes 2–3 hold the little-endian byte offset within the page. A
				// 2048-byte page takes 35 full reports (1995 bytes) and one of 53 bytes with
				// length 58.
				if (buffer.Length - cnt > 57)
				{
					report[0] = 0x3e;  //62
					report[1] = 0x0B;
					report[2] = (byte)(cnt);
					report[3] = (byte)(cnt >> 8);
					report[4] = 57;
					for (int i = 0; i < 57; i++)
					{
						report[5 + i] = buffer[cnt + i];
					}
					cnt += 57;
				}
				else
				{
					report[0] = (byte)(5 + buffer.Length - cnt);
					report[1] = 0x0B;
					report[2] = (byte)(cnt);
					report[3] = (byte)(cnt >> 8);
					report[4] = (byte)(buffer.Length - cnt);
					for (int i = 0; i < buffer.Length - cnt; i++)
					{
						report[5 + i] = buffer[cnt + i];
					}
					cnt += buffer.Length - cnt;
				}
				// Any bad reply ends the page with false; slices already sent are not sent again.
				_cmsbootsim.UsbSetProtocol(ref report);
				_cmsbootsim.WriteReport(report);
				check_byte = _cmsbootsim.ReadReport();
				if (check_byte == null || !_cmsbootsim.UsbCheckProtocol(ref check_byte))
				{
					return false;
				}
				if (check_byte[1] != 0x00 || check_byte[2] != 0x02)
				{
					return false;
				}
			}
			// After all slices, one more request with 0x0C and the page number is sent; its reply
			// must pass the same status test.
			report[1] = 0x0C;
			report[2] = page;
			report[0] = 0x03; // length
			_cmsbootsim.UsbSetProtocol(ref report);
			_cmsbootsim.WriteReport(report);
			check_byte = _cmsbootsim.ReadReport();
			if (check_byte == null || !_cmsbootsim.UsbCheckProtocol(ref check_byte))
			{
				return false;
			}
			if (check_byte[1] != 0x00 || check_byte[2] != 0x02)
			{
				return false;
			}
			return true;
		}
		private bool WriteCodeUnlock(byte code)
		{
			byte[] report = new byte[64];
			byte[] check_byte = new byte[64];

			report[1] = 0x0E;
			report[2] = code;
			report[0] = 0x03; // length
			_cmsbootsim.UsbSetProtocol(ref report);
			_cmsbootsim.WriteReport(report);
			check_byte = _cmsbootsim.ReadReport();
			// Only UsbCheckProtocol is tested here; unlike the other requests, status bytes 1 and
			// 2 are not examined.
			if (check_byte == null || !_cmsbootsim.UsbCheckProtocol(ref check_byte))
			{
				return false;
			}
			return true;
		}
		private void ProgramUpgrade1(byte[] code)
		{
			// The 8 header bytes are zeroed so the CRC covers the image with an empty header; the
			// CRC and padded length are then written there, little-endian. The image must be at
			// least 0x4008 bytes long.
			for (int i = 0; i < 8; i++)
			{
				code[0x4000 + i] = 0;
			}
			UInt32 crc = Global.GetCRC32(code);
			UInt32 length = (UInt32)code.Length;
			int mod = 4 - code.Length % 4;
			if (mod > 0 && mod < 4)
			{
				for (int i = 0; i < mod; i++)
				{
					length++;
				}
			}
			code[0x4000] = (byte)(crc);
			code[0x4001] = (byte)(crc >> 8);
			code[0x4002] = (byte)(crc >> 16);
			code[0x4003] = (byte)(crc >> 24);
			code[0x4004] = (byte)(length);
			code[0x4005] = (byte)(length >> 8);
			code[0x4006] = (byte)(length >> 16);
			code[0x4007] = (byte)(length >> 24);
			// temp starts at 3072 bytes and is resized to each slice's length, so WriteCodePage
			// sends exactly that slice.
			byte[] temp = new byte[3072];
			// Pages are numbered from 0x10 and advance by one for each 2048-byte slice.
			byte page = 0x10;
			int cnt = 0;
			int finish = 0;
			byte[] report = new byte[64];
			byte[] check_byte = new byte[64];

			// For example, a 5000-byte image gives page_sum 3 and slices of 2048, 2048 and 904
			// bytes, so the bar reaches 33, 66 and then 100.
			int page_sum = code.Length / PAGESIZE + 1;
			cnt = 0;
			if (!WriteCodeUnlock(0x5a))
			{
				MessageBox.Show(WriterStrings.UpgradeError, WriterStrings.UpgradeError, MessageBoxButtons.OK);
				return;
			}
			while (code.Length > cnt)
			{
				if (code.Length - cnt > PAGESIZE)
				{
					Array.ConstrainedCopy(code, cnt, temp, 0, PAGESIZE);
					Array.Resize(ref temp, PAGESIZE);
					cnt += PAGESIZE;
				}
				else
				{
					Array.ConstrainedCopy(code, cnt, temp, 0, code.Length - cnt);
					Array.Resize(ref temp, (code.Length - cnt));
					cnt += code.Length - cnt;
				}
				if (!WriteCodePage(temp, page++))
				{
					MessageBox.Show(WriterStrings.UpgradeError, WriterStrings.UpgradeError, MessageBoxButtons.OK);
					return;
				}
				finish++;
				progressBar1.Value = finish * 100 / page_sum;
				// DoEvents lets the form repaint the bar during this blocking loop.
				Application.DoEvents();
			}
			WriteCodeUnlock(0xA5);
			// Verification sends the length and CRC of the image, which now includes its stamped
			// header.
			if (!VerifyCode(code))
			{
				MessageBox.Show(WriterStrings.VerificationError, WriterStrings.VerificationError, MessageBoxButtons.OK);
			}
			else
			{
				MessageBox.Show(WriterStrings.UpgradeComplete, WriterStrings.UpgradeComplete, MessageBoxButtons.OK);
			}
		}
		private bool VerifyCode2(List<byte> code)
		{
			byte[] report = new byte[64];
			// A CRC16 over the list exactly as given, header included; no padding is added here
			// because ProgramUpgrade2 has already padded it.
			UInt32 crc = Global.GetCRC16L_1021_FFFF_0000_Type2(code);
			int length = code.Count;
			report[1] = 0x0D;
			report[2] = 0x00;
			report[3] = 0x80;
			report[4] = 0x00;
			report[5] = 0x08;
			report[6] = (byte)(length);
			report[7] = (byte)(length >> 8);
			report[8] = (byte)(length >> 16);
			report[9] = (byte)(length >> 24);
			report[10] = (byte)(crc);
			report[11] = (byte)(crc >> 8);
			report[12] = (byte)(crc >> 16);
			report[13] = (byte)(crc >> 24);
			report[0] = 0x0e;
			_cmsbootsim.UsbSetProtocol(ref report);
			_cmsbootsim.WriteReport(report);
			var check_byte = _cmsbootsim.ReadReport();
			if (check_byte == null || !_cmsbootsim.UsbCheckProtocol(ref check_byte))
			{
				return false;
			}
			if (check_byte[1] != 0x00 || check_byte[2] != 0x02)
			{
				return false;
			}

			return true;
		}
		private void ProgramUpgrade2(byte[] code_in)
		{
			byte[] report = new byte[64];
			byte[] check_byte = new byte[64];
			// The list is padded with 0xFF to a multiple of 4 before the header is stamped, so
			// both length and CRC cover the padding. For example, 4097 bytes become 4100.
			List<byte> code = new List<byte>(code_in);
			int mod = 4 - code.Count % 4;
			if (mod > 0 && mod < 4)
			{
				for (int i = 0; i < mod; i++)
				{
					code.Add(0xFF);
				}
			}
			// The header at 0xD0 is zeroed and the CRC16 is computed; then the CRC and the padded
			// length are written there, little-endian.
			for (int i = 0; i < 8; i++)
			{
				code[0xD0 + i] = 0;
			}
			UInt32 crc = Global.GetCRC16L_1021_FFFF_0000_Type2(code);
			UInt32 length = (UInt32)code.Count;
			code[0xD0] = (byte)(crc);
			code[0xD1] = (byte)(crc >> 8);
			code[0xD2] = (byte)(crc >> 16);
			code[0xD3] = (byte)(crc >> 24);
			code[0xD4] = (byte)(length);
			code[0xD5] = (byte)(length >> 8);
			code[0xD6] = (byte)(length >> 16);
			code[0xD7] = (byte)(length >> 24);


			byte[] temp = new byte[3072];
			byte page = 0x10;
			int cnt = 0;
			int finish = 0;

			int page_sum = code.Count / PAGESIZE + 1;
			cnt = 0;
			if (!WriteCodeUnlock(0x5a))
			{
				MessageBox.Show(WriterStrings.UpgradeError, WriterStrings.UpgradeError, MessageBoxButtons.OK);
				return;
			}
			while (code.Count > cnt)
			{
				if (code.Count - cnt > PAGESIZE)
				{
					// code.ToArray() copies the list for each slice; otherwise the slicing matches
					// ProgramUpgrade1.
					Array.ConstrainedCopy(code.ToArray(), cnt, temp, 0, PAGESIZE);
					Array.Resize(ref temp, PAGESIZE);
					cnt += PAGESIZE;
				}
				else
				{
					Array.ConstrainedCopy(code.ToArray(), cnt, temp, 0, code.Count - cnt);
					Array.Resize(ref temp, (code.Count - cnt));
					cnt += code.Count - cnt;
				}
				if (!WriteCodePage(temp, page++))
				{
					MessageBox.Show(WriterStrings.UpgradeError, WriterStrings.UpgradeError, MessageBoxButtons.OK);
					return;
				}
				finish++;
				progressBar1.Value = finish * 100 / page_sum;
				Application.DoEvents();
			}
			WriteCodeUnlock(0xA5);
			if (!this.VerifyCode2(code))
			{
				MessageBox.Show(WriterStrings.VerificationError, WriterStrings.VerificationError, MessageBoxButtons.OK);
			}
			else
			{
				MessageBox.Show(WriterStrings.UpgradeComplete, WriterStrings.UpgradeComplete, MessageBoxButtons.OK);
			}
		}
	}
}
