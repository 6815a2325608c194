/*
 * Parses Intel HEX text into _allDatas, a sorted map from absolute start address to record bytes,
 * and writes byte lists back out as Intel HEX. ReadDatas must run first. The ROM, boot ROM and
 * EEPROM getters then copy the parsed bytes into the matching Global.mcu buffers and wrap those
 * buffers in DynamicByteProvider objects. The ROM and EEPROM getters also record first, last and
 * out-of-range addresses in _addrInfos, which GetAddressInfo copies out afterwards. SaveFile emits
 * 16-byte data records from _startAdress, inserting a type 04 record at each 64 KiB boundary.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using CMS.Forms;

namespace belmeto
{
    public class HexFileDataProcessor : IFileDataProcessor
    {
        #region Public Members

        /// <summary>
        /// 构造函数
        /// <param name="fileName">hex 文件名</param>
        /// <param name="mcuType">mcu 类型</param>
        /// <param name="isIncludeEE">是否包含EEPROM 位置信息</param>
        /// </summary>
        public HexFileDataProcessor(string fileName, McuSeriesType mcuType, bool isIncludeEE = false)
        {
            _fileName = fileName;
            _mcuType = mcuType;
            _isIncludeEE = isIncludeEE;

            // Both regions get an entry up front, so GetAddressInfo returns an object rather than
            // null even before any getter has run.
            _addrInfos.Add(DataType.Rom, new AddressInfoOfHexFile());
            _addrInfos.Add(DataType.Eeprom, new AddressInfoOfHexFile());
        }
        
		/// <summary>
        /// 构造函数
        /// <param name="fileName">hex 文件名</param>
        /// <param name="mcuType">mcu 类型</param>
        /// </summary>
        public HexFileDataProcessor(string fileName, McuSeriesType mcuType)
        {
            // A call with exactly two arguments binds to this overload rather than the one with
            // the optional flag, so _isIncludeEE stays false.
            _fileName = fileName;
            _mcuType = mcuType;

            _addrInfos.Add(DataType.Rom, new AddressInfoOfHexFile());
            _addrInfos.Add(DataType.Eeprom, new AddressInfoOfHexFile());
        }

        /// <summary>
        /// 构造函数
        /// <param name="fileName">hex 文件名</param>
        /// <param name="datas">数据集合</param>
        /// </summary>
        public HexFileDataProcessor(string fileName, List<byte> datas, int startAdress = 0)
        {
            // This overload is meant for saving. It leaves _mcuType at its default and adds no
            // _addrInfos entries, so GetAddressInfo returns null for such an instance.
            _fileName   = fileName;
            _startAdress = startAdress;

            _datas.Clear();
            // AddRange copies the elements, so later changes to the caller's list do not reach
            // _datas.
            _datas.AddRange(datas);
        }

        public string FileName
        {
            get
            {
                return _fileName;
            }
        }

        public bool IsIncludeEE
        {
            get
            {
                return _isIncludeEE;
            }
        }

        public DynamicByteProvider RomByteProvider
        {
            get
            {
                // Addresses here are byte offsets in the file. The EEPROM and ROM windows are
                // half-open ranges, start inclusive and end exclusive.
                int dataAddr = 0;

                // EEPROM
                int eeStartAddr = 0;
                int eeEndAddr = 0;

                // ROM
                int romStartAddr = 0;
                int romEndAddr = 0;

                int abandonAddr = -1;

                // When EEPROM is excluded, both EE bounds stay 0, which makes the EE range test
                // below never match.
                if (_isIncludeEE)
                {
                    // get ee area info
                    if (Global.mcu.EEStartAddr > 0 && Global.mcu.EepromSize > 0)
                    {
                        // Above 8 bits each EE location takes two file bytes, so the range
                        // doubles. For example, EEStartAddr 0x2100 with size 256 covers file bytes
                        // 0x4200 to 0x43FF.
                        if (Global.mcu.EEBitNum > 8)
                        {
                            eeStartAddr = Global.mcu.EEStartAddr * 2;
                            eeEndAddr = eeStartAddr + Global.mcu.EepromSize * 2;
                        }
                        else
                        {
                            eeStartAddr = Global.mcu.EEStartAddr;
                            eeEndAddr = eeStartAddr + Global.mcu.EepromSize;
                        }
                    }
                }

                // Mcu_1B doubles ROM addresses the same way. For example, RomStartAddr 0 and
                // RomSize 0x1000 give the file range 0 to 0x1FFF.
                if (_mcuType == McuSeriesType.Mcu_1B)
                {
                    romStartAddr = Global.mcu.RomStartAddr * 2;
                    romEndAddr = romStartAddr + Global.mcu.RomSize * 2;
                }
                else
                {
                    romStartAddr = Global.mcu.RomStartAddr;
                    romEndAddr = romStartAddr + Global.mcu.RomSize;
                }

                // The ROM statistics are rebuilt on every read of this property, so they describe
                // only the latest pass.
                _addrInfos[DataType.Rom] = new AddressInfoOfHexFile();

                bool isIncludeEEData = false;

                foreach (KeyValuePair<int, List<byte>> record in _allDatas)
                {
                    for (int i = 0; i < record.Value.Count; i++)
                    {
                        dataAddr = record.Key + i;

                        // rom area include ee area,so remove it
                        if (dataAddr >= eeStartAddr && dataAddr < eeEndAddr) // ee
                        {
                            isIncludeEEData = true;
                            break;
                        }

                        if (dataAddr >= romStartAddr)
                        {
                            if (dataAddr < romEndAddr)
                            {
                                if (_addrInfos[DataType.Rom].StartDataAddr == -1)
                                {
                                    _addrInfos[DataType.Rom].StartDataAddr = dataAddr;
                                }

                                // The index is relative to romStartAddr, so RomDatas must hold at
                                // least romEndAddr minus romStartAddr bytes. Bytes below
                                // romStartAddr are passed over.
                                Global.mcu.RomDatas[(dataAddr - romStartAddr)] = record.Value[i];

                                _addrInfos[DataType.Rom].EndDataAddr = dataAddr;
                            }
                            else
                            {
                                // This keeps the last out-of-range address seen, overwriting
                                // earlier ones.
                                abandonAddr = dataAddr;
                            }
                        }
                    }
                }

                // AbandonAddr is set only when no EE byte was met during the scan.
                if (!isIncludeEEData && abandonAddr != -1)
                {
                    _addrInfos[DataType.Rom].AbandonAddr = abandonAddr;
                }

                return new DynamicByteProvider(Global.mcu.RomDatas);
            }
        }

        public DynamicByteProvider BootRomByteProvider
        {
            get
            {
                // Addresses index the buffer directly from 0. The property returns null when the
                // buffer is empty.
                if (Global.mcu.BootRomDatas.Count > 0)
                {
                    int dataAddr = 0;
                    foreach (KeyValuePair<int, List<byte>> record in _allDatas)
                    {
                        for (int i = 0; i < record.Value.Count; i++)
                        {
                            dataAddr = record.Key + i;

                            // This ends only the current record; the next record is still
                            // examined.
                            if (dataAddr >= Global.mcu.BootRomDatas.Count)
                            {
                                break;
                            }
                            else
                            {
                                Global.mcu.BootRomDatas[dataAddr] = record.Value[i];
                            }
                        }
                    }

                    return new DynamicByteProvider(Global.mcu.BootRomDatas);
                }

                return null;
            }
        }

        public DynamicByteProvider EepromByteProvider
        {
            get
            {
                int dataAddr = 0;

                if (_isIncludeEE)
                {
                    // EEPROM
                    int eeStartAddr = 0;
                    int eeEndAddr = 0;

                    // Unlike the ROM getter, this computes the range even when EEStartAddr or
                    // EepromSize is 0.
                    if (Global.mcu.EEBitNum > 8)
                    {
                        eeStartAddr = Global.mcu.EEStartAddr * 2;
                        eeEndAddr = eeStartAddr + Global.mcu.EepromSize * 2;
                    }
                    else
                    {
                        eeStartAddr = Global.mcu.EEStartAddr;
                        eeEndAddr = eeStartAddr + Global.mcu.EepromSize;
                    }

                    _addrInfos[DataType.Eeprom] = new AddressInfoOfHexFile();

                    bool isBreak = false;

                    foreach (KeyValuePair<int, List<byte>> record in _allDatas)
                    {
                        for (int i = 0; i < record.Value.Count; i++)
                        {
                            dataAddr = record.Key + i;

                            if (dataAddr >= eeStartAddr)
                            {
                                if (dataAddr < eeEndAddr)
                                {
                                    if (_addrInfos[DataType.Eeprom].StartDataAddr == -1)
                                    {
                                        _addrInfos[DataType.Eeprom].StartDataAddr = dataAddr;
                                    }

                                    // EeDatas must hold at least eeEndAddr minus eeStartAddr
                                    // entries.
                                    Global.mcu.EeDatas[(dataAddr - eeStartAddr)] = record.Value[i];

                                    _addrInfos[DataType.Eeprom].EndDataAddr = dataAddr;
                                }
                                else
                                {
                                    // The first address at or beyond the end is stored, and
                                    // isBreak then stops both loops, so no later record is read.
                                    _addrInfos[DataType.Eeprom].AbandonAddr = dataAddr;
                                    isBreak = true;
                                    break;
                                }
                            }
                        }

                        if (isBreak)
                        {
                            break;
                        }
                    }
                }
                else
                {
                    // Without the EE flag, file addresses map straight onto EeDatas from index 0,
                    // and each record stops at the buffer's end.
                    foreach (KeyValuePair<int, List<byte>> record in _allDatas)
                    {
                        for (int i = 0; i < record.Value.Count; i++)
                        {
                            dataAddr = record.Key + i;

                            if (dataAddr >= Global.mcu.EeDatas.Count)
                            {
                                break;
                            }
                            else
                            {
                                Global.mcu.EeDatas[dataAddr] = record.Value[i];
                            }
                        }
                    }
                }

                return new DynamicByteProvider(Global.mcu.EeDatas);
            }
        }

        public List<byte> Datas
        {
            get
            {
                return _datas;
            }
        }

        /// <summary>
        /// 读取Hex文件数据
        /// </summary>
        /// <returns></returns>
        public bool ReadDatas()
        {
            // Each line is expected as ":LLAAAATT" followed by data and a checksum: length at
            // offset 1, address at 3, type at 7, data from 9.
            using (StreamReader sr = new StreamReader(_fileName, System.Text.Encoding.Default))
            {
                byte    recordType  = 0;        // record types
                int     dataLen     = 0;
                int     dataAddr    = 0;
                string  line;
                string  strData     = "";
                bool    multipleData = false;

                int orgAddress = 0;

                //clear all data.
                _allDatas.Clear();

                // Peek returns -1 at end of stream, which ends the loop.
                while (sr.Peek() > 0)
                {
                    line = sr.ReadLine();
                    try 
                    {
                        dataLen = Convert.ToInt32(line.Substring(1, 2), 0x10);
                        recordType = Convert.ToByte(line.Substring(7, 2), 0x10);

                        // A type 01 end-of-file record stops reading, and any lines after it are
                        // ignored.
                        if (1 == recordType)
                        {
                            break;     // file end identifier
                        }
						// 如果是扩展地址行，暂存高位地址
                        else if (2 == recordType || 4 == recordType)
                        {
                            strData = line.Substring(9, dataLen << 1);

                            orgAddress = 0;

                            for (int i = 0; i < dataLen; i++)
                            {
                                // The bytes are assembled most significant first. For "0001" with
                                // dataLen 2, byte 0x00 shifts by 8 and 0x01 by 0, giving 1.
                                orgAddress += (Convert.ToByte(strData.Substring(i * 2, 2), 0x10) << ((dataLen - (1 + i)) << 3));
                            }

                            if (2 == recordType)
                            {
                                // Type 02 is a segment base and is shifted by 4. For example, data
                                // 0x1000 gives 0x10000. Type 04 is shifted by 16, so 0x0001 also
                                // gives 0x10000.
                                orgAddress <<= 4;
                            }
                            else if (4 == recordType)
                            {
                                orgAddress <<= 16;
                            }

                            // A base record holds no data and only updates orgAddress for the
                            // lines that follow.
                            continue;
                        }

                        // The 16-bit field plus the current base gives the absolute address. Other
                        // record types compute it but store nothing.
                        dataAddr = Convert.ToInt32(line.Substring(3, 4), 0x10) + orgAddress;

                        if (dataLen > 0 && (recordType == 0))         // and data line position
                        {
                            strData = line.Substring(9, dataLen << 1);    // data string

                            List<byte> bytes = new List<byte>();

                            for (int i = 0; i < dataLen; i++)
                            {
                                bytes.Add(Convert.ToByte(strData.Substring(i * 2, 2), 0x10));     // data to byte array
                            }

                            // Only records sharing the same start address count as duplicates. The
                            // later record replaces the earlier one, and a single message appears
                            // after the whole file is read.
                            if (_allDatas.ContainsKey(dataAddr))
                            {
                                _allDatas[dataAddr] = bytes;
                                multipleData = true;
                            }
                            else
                            {
                                _allDatas.Add(dataAddr, bytes);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Malformed lines, such as short lines or bad hex digits, reach the caller
                        // as exceptions.
                        throw ex;
                    }
                }

                sr.Close();

                if (multipleData)
                {
                    Global.ShowMessage(Writer.WriterStrings.MultipleDataForSameAddressWithHexFile);
                }
            }

            // The result is true whenever the method finishes; failures surface only as
            // exceptions.
            return true;
        }

        /// <summary>
        /// 保存HEX文件
        /// </summary>
        public void SaveFile()
        {
            // The packed image is built only when _datas is empty. Because it is stored in _datas,
            // later calls reuse it rather than rebuilding it.
            if (_datas.Count == 0)
            {
                _datas.AddRange(GetAllData());
            }

            SaveFile(_datas);
        }

        /// <summary>
        /// 保存HEX文件
        /// </summary>
        /// <param name="datas"></param>
        public void SaveFile(List<byte> datas)
        {
            int indexOfData                 = 0;
            int dataLen                     = datas.Count;
            int currentDataLenPerLine       = 0;
            StringBuilder stringBuilder     = new StringBuilder();
            // The start address is split into a 64 KiB base and an offset. For example, 0x12345
            // gives orgAdrr 0x10000 and addr 0x2345.
            int orgAdrr                     = _startAdress & ~0xFFFF;
            int addr                        = _startAdress & 0xFFFF;

            // A start above 64 KiB begins with the type 04 record of its upper address bits.
            if (orgAdrr != 0)
            {
                string strBase = string.Format("02000004{0:X4}", (orgAdrr >> 0x10));
                stringBuilder.AppendFormat(":{0}{1:X2}\r\n", strBase, GetChecksum(strBase));
            }

            while (indexOfData < dataLen)
            {
                if ((dataLen - indexOfData) >= DefaultDataLenPerLine)
                {
                    currentDataLenPerLine = DefaultDataLenPerLine;
                }
                else
                {
                    currentDataLenPerLine = dataLen - indexOfData;
                }

                string recordText;

                // A line that would pass 0xFFFF is cut at the boundary. For example, addr 0xFFF8
                // with 16 bytes writes 8 bytes, then the next base record, and the rest go out on
                // the next pass from address 0.
                if ((addr + currentDataLenPerLine - 1) > 0xFFFF)
                {
                    orgAdrr += 0x10000;

                    currentDataLenPerLine = 0x10000 - addr;

                    // The length is 0 when the previous line ended exactly at 0x10000. For
                    // example, 16 bytes written at 0xFFF0 leave addr at 0x10000, so this pass
                    // writes only the base record.
                    if (currentDataLenPerLine > 0)
                    {
                        recordText = string.Format("{0:X2}{1:X4}00", currentDataLenPerLine, addr);

                        for (int i = 0; i < currentDataLenPerLine; i++)
                        {
                            recordText += string.Format("{0:X2}", datas[indexOfData++]);
                        }

                        stringBuilder.AppendFormat(":{0}{1:X2}\r\n", recordText, GetChecksum(recordText));

                        addr += currentDataLenPerLine;
                    }

                    recordText = string.Format("02000004{0:X4}", (orgAdrr >> 0x10));

                    stringBuilder.AppendFormat(":{0}{1:X2}\r\n", recordText, GetChecksum(recordText));

                    addr = 0;
                }
                else
                {
                    recordText = string.Format("{0:X2}{1:X4}00", currentDataLenPerLine, addr);

                    for (int i = 0; i < currentDataLenPerLine; i++)
                    {
                        recordText += string.Format("{0:X2}", datas[indexOfData++]);
                    }

                    stringBuilder.AppendFormat(":{0}{1:X2}\r\n", recordText, GetChecksum(recordText));

                    addr += currentDataLenPerLine;
                }
            }

            // The end-of-file record closes the text, with no line break after it.
            stringBuilder.Append(":00000001FF");

            try
            {
                // The false argument overwrites any existing file rather than appending to it.
                using (StreamWriter sw = new StreamWriter(_fileName, false))
                {
                    sw.Write(stringBuilder.ToString());
                    sw.Close();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Returns a copy. For Mcu_1B the byte addresses become word addresses, for example byte
        /// 0x1FFF becomes word 0xFFF. The shift keeps the -1 of "none" as -1.
        /// </summary>
        public AddressInfoOfHexFile GetAddressInfo(DataType dataType)
        {
            if (!_addrInfos.ContainsKey(dataType))
            {
                return null;
            }

            AddressInfoOfHexFile addressInfoOfHexFile = new AddressInfoOfHexFile();

            if (_mcuType == McuSeriesType.Mcu_1B)
            {
                addressInfoOfHexFile.StartDataAddr = _addrInfos[dataType].StartDataAddr >> 1;
                addressInfoOfHexFile.EndDataAddr = _addrInfos[dataType].EndDataAddr >> 1;
                addressInfoOfHexFile.AbandonAddr = _addrInfos[dataType].AbandonAddr >> 1;
            }
            else
            {
                addressInfoOfHexFile.StartDataAddr = _addrInfos[dataType].StartDataAddr;
                addressInfoOfHexFile.EndDataAddr = _addrInfos[dataType].EndDataAddr;
                addressInfoOfHexFile.AbandonAddr = _addrInfos[dataType].AbandonAddr;
            }

            return addressInfoOfHexFile;
        }

        #endregion

        #region Private Const Members
        /// <summary>
        /// This is the largest number of data bytes placed in one record.
        /// </summary>
        private readonly int DefaultDataLenPerLine = 16;

        #endregion

        #region Private Members
        private int         _startAdress;
        private bool        _isIncludeEE;
        private McuSeriesType _mcuType;
        /// <summary>
        /// Holds the bytes that the parameterless SaveFile writes. They come from the third
        /// constructor or from GetAllData.
        /// </summary>
        private List<byte>  _datas      = new List<byte>();

        // 排序
        SortedDictionary<int, List<byte>>   _allDatas   = new SortedDictionary<int, List<byte>>();

        private string                      _fileName   = string.Empty;

        /// <summary>
        /// Holds per-region address statistics. Only the first two constructors add the Rom and
        /// Eeprom keys.
        /// </summary>
        private Dictionary<DataType, AddressInfoOfHexFile>  _addrInfos
                                                        = new Dictionary<DataType, AddressInfoOfHexFile>();
        #endregion

        #region Private Methods

        /// <summary>
        /// 计算检验和
        /// </summary>
        /// <param name="strDatas">带 ':'或 不带 ':'的数据字符串</param>
        /// <returns></returns>
        private byte GetChecksum(string strDatas)
        {
            // The result is the two's complement of the byte sum. For example, "020000040001" sums
            // to 7 and gives 0xF9. A sum that is a multiple of 256 gives 0 after the cast.
            int checksum = 0;

            if (strDatas.StartsWith(":"))
            {
                strDatas = strDatas.Substring(1);
            }

            for (int i = 0; i < strDatas.Length / 2; i++)
            {
                checksum += Convert.ToByte(strDatas.Substring(i * 2, 2), 16);
            }

            return (byte)(0x100 - checksum % 0x100);
        }
        
		/// <summary>
		/// Packs a header of three 4-byte lengths in BitConverter machine byte order, followed by
		/// ROM, boot ROM, config and EEPROM bytes. The EEPROM length field is written even when
		/// EepromSize is 0 and the EEPROM bytes are omitted.
		/// </summary>
		private List<byte> GetAllData()
        {
            List<byte>  datas       = new List<byte>();
            List<byte>  cfgBytes    = Global.mcu.CfgDataProcessor.GetConfigByteDatas();

            byte[]      romLen      = BitConverter.GetBytes(Global.mcu.RomDatas.Count + Global.mcu.BootRomDatas.Count);
            byte[]      cgfLen      = BitConverter.GetBytes(cfgBytes.Count);
            byte[]      eeLen       = BitConverter.GetBytes(Global.mcu.EeDatas.Count);

            datas.AddRange(romLen);
            datas.AddRange(cgfLen);
            datas.AddRange(eeLen);
            
            datas.AddRange(Global.mcu.RomDatas);

            if (Global.mcu.BootRomDatas.Count > 0)
            {
                datas.AddRange(Global.mcu.BootRomDatas); 
            }

            datas.AddRange(cfgBytes);

            if (Global.mcu.EepromSize > 0)
            {
                datas.AddRange(Global.mcu.EeDatas);
            }

            return datas;
        }

        #endregion
    }
}
