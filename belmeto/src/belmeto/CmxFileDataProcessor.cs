/*
 * Loads a fixed-layout binary file whole and reads everything from fixed positions: the chip name
 * at the start of the header, rolling-code settings from byte 32, config at 0xA0 and ROM at 0x100,
 * with EEPROM placed right after the ROM. ReadDatas first switches Global.mcu to the file's chip
 * when the name differs, then loads rolling code, config, ROM and EEPROM. It raises McuNameChanged
 * only after the data is in place, and last installs the parsed rolling-code object on Global.mcu.
 * Saving does nothing.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Windows.Forms;
using CMS.Forms;

namespace belmeto
{
    public class CmxFileDataProcessor : IFileDataProcessor
    {
        #region 变量
        private const int HeadInfoLength = 0xa0;
        private const int ConfigDataOffset = 0xa0;
        private const int RomDataOffset = 0x100;
        private string _fileName;
        private string _mcuName;
        bool _isMcuNameChanged;
        public event Action McuNameChanged;             // 主界面刷新MCU芯片名
        private List<byte> _allDatas = new List<byte>();          // 转存整个文件的数据
        private List<byte> _romDatas = new List<byte>();          // 仅从单片机源程序中提取的数据
        private List<byte> _eepromDatas = new List<byte>();
        private RollingCodeDataBase _rollingCodeData = new RollingCodeDataBase();
        #endregion

        #region 构造 引用
        public CmxFileDataProcessor(string fileName)
        {
            _fileName = fileName;
        }
        #endregion

        #region 属性
        public string FileName
        {
            get { return _fileName; }
        }
        #endregion

        #region 实现接口 IFileProcessor

        // 返回ROM区的DynamicByteProvider结构
        public DynamicByteProvider RomByteProvider
        {
            get
            {
                for (int i = 0; i < Global.mcu.RomDatas.Count && i < _romDatas.Count; i++)
                {
                    Global.mcu.RomDatas[i] = _romDatas[i];
                }
                return new DynamicByteProvider(Global.mcu.RomDatas);
            }
        }

        public DynamicByteProvider BootRomByteProvider
        {
            get { return null; }
        }

        // 返回EEPROM区的DynamicByteProvider结构
        public DynamicByteProvider EepromByteProvider
        {
            get { 
                if (Global.mcu.EeDatas.Count > 0)
                {
                    for (int i = 0; i < Global.mcu.EeDatas.Count && i < _eepromDatas.Count; i++)
                    {
                        Global.mcu.EeDatas[i] = _eepromDatas[i];
                    }
                    return new DynamicByteProvider(Global.mcu.EeDatas);
                }
                return null; 
            }
        }

        public string McuName
        {
            get { return _mcuName; }
        }

        // 读取数据
        public bool ReadDatas()
        {
            ReadFileData();

            // An unlisted chip name stops the read before any data is touched.
            if (!UpdateMcuInfo())
            {
                MessageBox.Show(string.Format (Writer.WriterStrings  .VersionNotSupport, _mcuName));
                return false;
            }

            ReadRollingCodeData();

            // Config starts where the 0xA0-byte header ends. EEPROM begins at 0x100 plus the value
            // SetRomDatas returns, so a return of 0x800 puts it at 0x900.
            Global.mcu.SetConfigDatas(_allDatas, ConfigDataOffset);
            int offset = 0;
            offset = Global.mcu.SetRomDatas(_allDatas, RomDataOffset);
            offset = Global.mcu.SetEEDatas(_allDatas, RomDataOffset + offset);

            if (_isMcuNameChanged && McuNameChanged != null)
            {
                McuNameChanged();
            }
            // Replaces Global.mcu's rolling-code object with this instance's own once the data has
            // loaded.
            Global.mcu.RcodeDatas = _rollingCodeData;
            return true;
        }

        public void SaveFile() { }

        /// <summary>
        /// A byte 32 equal to 1 enables rolling code. Byte 33 is the count and byte 35 the step;
        /// addresses are little-endian 16-bit pairs from byte 36, and values are single bytes from
        /// byte 44. Example: count 2 with bytes 36-39 = 34 12 78 56 gives addresses 0x1234 and
        /// 0x5678. Four pairs exactly fill bytes 36-43.
        /// </summary>
        private void ReadRollingCodeData()
        {
            if (0x01 == _allDatas[32])
            {
                _rollingCodeData.Enable = true;

                _rollingCodeData.Length = _allDatas[33];
                _rollingCodeData.Step = _allDatas[35];

                int i = 0;
                _rollingCodeData.Address.Clear();
                for (i = 0; i < _rollingCodeData.Length; i++)
                {
                    _rollingCodeData.Address.Add((_allDatas[36 + i * 2 + 1] << 8) + _allDatas[36 + i * 2]);
                }
                _rollingCodeData.Datas.Clear();
                for (i = 0; i < _rollingCodeData.Length; i++)
                {
                    _rollingCodeData.Datas.Add(_allDatas[44 + i]);
                }
            }
            else
            {
                _rollingCodeData.Enable = false;
                _rollingCodeData.Length = 0;
                _rollingCodeData.Step = 0;
                _rollingCodeData.Address.Clear();
                _rollingCodeData.Datas.Clear();
            }
        }

        private void ReadFileData()
        {
            // Tries shared-read access first and, if that open fails, retries while allowing
            // others to hold the file for writing. A second failure propagates.
            BinaryReader datReader = null;
            try
            {
                datReader = new BinaryReader(File.Open(_fileName, FileMode.Open, FileAccess.Read, FileShare.Read));
            }
            catch (Exception)
            {
                datReader = new BinaryReader(File.Open(_fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite));
            }
            try
            {
                while (true)
                {
                    _allDatas.Add(datReader.ReadByte());
                }
            }
            catch (EndOfStreamException) { }

            datReader.Close();
        }

        /// <summary>
        /// Collects characters from byte 0 until a 0x21 byte or past index 100, so the name holds
        /// at most 101 characters, well inside the 0xA0-byte header.
        /// </summary>
        private bool UpdateMcuInfo()
        {
            // Chip Name
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < HeadInfoLength; i++)
            {
                if (0x21 == _allDatas[i] || i > 100)
                {
                    break;
                }
                sb.Append(AsciiToChar(_allDatas[i]));
            }
            _mcuName = sb.ToString();
            _isMcuNameChanged = false;
            // A name equal to the current chip causes no reload and no event. A different listed
            // name sets the event flag and returns true even if GetMcuBaseInfo fails, in which
            // case InitDatas is skipped.
            if (_mcuName != Global.mcu.Name)
            {
                if (!Global.McuNameList.Contains(_mcuName))
                {
                    return false;
                }
                _isMcuNameChanged = true;
                if (Global.mcu.GetMcuBaseInfo(_mcuName))
                {
                    Global.mcu.InitDatas();
                }
                return true;
            }
			return true;
		}

        private string AsciiToChar(byte ascCode)
        {
            ASCIIEncoding asc = new ASCIIEncoding();
            byte[] byteArray = new byte[] { ascCode };
            return asc.GetString(byteArray);
        }
        #endregion
    }
}
