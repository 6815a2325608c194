/*
 * Loads a raw binary file whole and takes the bytes from 0x100 onward as the ROM image for the
 * chip already selected in Global.mcu; the file carries no chip name. Before the image goes to
 * SetRomDatas, the last eight bytes of the ROM range are forced to 0xFF. The boot ROM and EEPROM
 * providers are null, and saving does nothing.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Windows.Forms;
using CMS.Forms;

namespace belmeto
{
    public class Sn8FileDataProcessor : IFileDataProcessor
    {
        #region 变量
        private string _fileName;
        private string _mcuName;
        private List<byte> _allDatas = new List<byte>();          // 转存整个文件的数据
        private List<byte> _romDatas = new List<byte>();          // 仅从芯片源程序中提取的数据
        private const int RomDataOffset = 0x100;
        #endregion

        #region 构造 引用
        public Sn8FileDataProcessor(string fileName)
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
                // Copies onto the shared ROM as many bytes as both lists hold, then wraps
                // Global.mcu.RomDatas in a new provider.
                for (int i = 0; i < Global.mcu.RomDatas.Count && i < _romDatas.Count; i++ )
                {
                    Global.mcu.RomDatas[i] = _romDatas[i];
                }
                return new DynamicByteProvider (Global .mcu .RomDatas); 
            }
        }

        public DynamicByteProvider BootRomByteProvider
        {
            get { return null; }
        }

        // 返回EEPROM区的DynamicByteProvider结构
        public DynamicByteProvider EepromByteProvider
        {
            get { return null; }
        }

        public string McuName
        {
            get { return _mcuName; }
        }
        // 读取数据
        public bool ReadDatas()
        {
            // The size check below needs the whole file, so ReadFileData must run first.
            ReadFileData();
            // A file too short to hold the whole ROM image is refused.
            if (_allDatas.Count < RomDataOffset + Global.mcu.RomDatas.Count)
            {
                return false;
            }

            // Overwrites the last eight ROM bytes in the file buffer; with a 0x1000-byte ROM,
            // indices 0x10F8 to 0x10FF become 0xFF.
            for (int i = 0; i < 8; i++)
            {
                _allDatas[RomDataOffset + Global.mcu.RomDatas.Count - 1 - i] = 0x0ff;
            }

            Global.mcu.SetRomDatas(_allDatas, RomDataOffset);
            return true;
        }
        public void SaveFile() { }

        private void ReadFileData()
        {
            BinaryReader datReader = null;
            try
            {
                // Opens with shared-read access first, then retries in a mode that tolerates
                // writers; a second failure propagates.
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

        private string AsciiToChar(byte ascCode)
        {
            ASCIIEncoding asc = new ASCIIEncoding();
            byte[] byteArray = new byte[] { ascCode };
            return asc.GetString(byteArray);
        }

        #endregion
    }
}
