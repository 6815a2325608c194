/*
 * Reads and writes a tagged binary file in which every record is a type byte, a four-byte
 * little-endian length and that many payload bytes. ReadDatas loads the whole file into a list and
 * walks the records in order. It switches the shared Global.mcu to the named chip, hands each data
 * record to Global.mcu, and folds the one-byte option records into two bit fields stored in
 * Global.OfflineOption0 and Global.OfflineOption1. SaveFile reverses this: FormatDatas rebuilds
 * the same layout from Global.mcu and the option bytes, writing the chip name first so that a
 * later read selects the chip before its data records arrive. SetDataSize and GetDataSize are the
 * matching length writer and reader.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Windows.Forms;
using Writer;
using CMS.Forms;

namespace belmeto
{
    class CfgFileDataProcessor : IFileDataProcessor
    {
        #region 变量
        private string _fileName = string.Empty;
        #endregion

        #region 构造 引用
        public CfgFileDataProcessor(string fileName)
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
        private string _mcuName;                    // 芯片名
        public event Action McuNameChanged;         // 主界面刷新MCU芯片名
        public event Action UpdateControlValue;
        private List<byte> _romDatas = new List<byte>();
        private List<byte> _eepromDatas = new List<byte>();
        // 返回ROM区的DynamicByteProvider结构
        public DynamicByteProvider RomByteProvider
        {
            // Builds a new provider over the shared Global.mcu.RomDatas on every read, so it shows
            // whatever ReadDatas last loaded there.
            get { return new DynamicByteProvider(Global.mcu.RomDatas); }
        }

        /// <summary>
        /// Returns null when the chip holds no boot ROM bytes, and the EEPROM property below
        /// follows the same rule, so callers must check for null.
        /// </summary>
        public DynamicByteProvider BootRomByteProvider
        {
            get
            {
                if (Global.mcu.BootRomDatas.Count > 0)
                {
                    return new DynamicByteProvider(Global.mcu.BootRomDatas);
                }
                return null;
            }
        }

        // 返回EEPROM区的DynamicByteProvider结构
        public DynamicByteProvider EepromByteProvider
        {
            get
            {
                if (Global.mcu.EeDatas.Count > 0)
                {
                    return new DynamicByteProvider(Global.mcu.EeDatas);
                }
                return null;
            }
        }

        // 读取数据
        private readonly int DataSizeLength = 4;
        /// <summary>
        /// Returns false only when the chip name is not in Global.McuNameList, after showing a
        /// message. In that case the option bytes and UpdateControlValue are skipped, though
        /// records before the name have already been applied. Open errors, and length fields or
        /// payloads that run past the end of the file, surface as exceptions rather than false.
        /// </summary>
        public bool ReadDatas()
        {
            using (BinaryReader datReader = new BinaryReader(File.Open(_fileName, FileMode.Open, FileAccess.Read, FileShare.Read)))
            {
                List<byte> datas = new List<byte>();
                try
                {
                    // The only way out of this loop is the EndOfStreamException caught below,
                    // which marks the end of the file.
                    while (true)
                    {
                        datas.Add(datReader.ReadByte());
                    }
                }
                catch (EndOfStreamException) { }

                // offset is the cursor into datas. Each case calls GetDataSize, which sets len and
                // steps past the length field, and then steps offset past the payload itself.
                int offset = 0;
                int len = 0;

                // Bit layout filled by the records below: PowerDataType in bits 0-2,
                // IsIncludeErase in bit 3, IsIncludeDataRegion in bit 4, WriterMethod from bit 5
                // and StartMode in bit 7. Bit 7 starts set, and only a StartMode payload of 0
                // clears it. Example: power 2, erase 1, data region 0 and writer method 1 give
                // 0x80 | 0x02 | 0x08 | 0x20 = 0xAA.
                Int32 quickMode = 0x80;                     //快速方式 起始位置无操作、结束位置无操作、开机启动关闭、禁止擦除、禁止数据区写入
                // EndMethod fills bits 0-1, IsWriterOkSound bit 2, IsWriterFailSound bit 3 and
                // RewriteMode bit 4. Every step only ORs into this value, so bit 7 stays set and
                // no bit is ever cleared.
                Int32 cptMode = 0x80;
                string strName = String.Empty;
                FileDataType fileType = FileDataType.UnknownDataType;
                while (offset < datas.Count)
                {
                    fileType = (FileDataType)datas[offset++];
                    if (fileType == FileDataType.UnknownDataType)
                    {
                        break;
                    }
                    switch (fileType)
                    {
                        // The payload holds one ASCII character per byte. A name missing from
                        // Global.McuNameList ends the whole read with false. A listed name whose
                        // GetMcuBaseInfo fails leaves the current chip in place and raises no
                        // event.
                        case FileDataType.McuName:
                            GetDataSize(datas, ref offset, ref len);
                            StringBuilder sb = new StringBuilder();
                            byte b;
                            for (int i = 0; i < len; i++)
                            {
                                b = datas[offset + i];
                                sb.Append(Global.AsciiToChar(b));
                            }
                            offset += len;
                            strName = sb.ToString();
                            if (Global.McuNameList.Contains(strName))
                            {
                                if (Global.mcu.GetMcuBaseInfo(strName))
                                {
                                    // InitDatas runs before McuNameChanged is raised and before
                                    // any later data record is applied.
                                    Global.mcu.InitDatas();
                                    if (McuNameChanged != null)
                                    {
                                        McuNameChanged();
                                    }
                                }
                            }
                            else
                            {
                                Global.ShowMessage (string .Format (WriterStrings.VersionNotSupport, strName));
                                return false;
                            }
                            break;
                        case FileDataType.RomData:
                            GetDataSize(datas, ref offset, ref len);
                            // Advances offset by the record length, not by any count SetRomDatas
                            // might return, so the next type byte is always found right after the
                            // payload.
                            Global.mcu.SetRomDatas(datas, offset);
                            offset += len;
                            break;
                        case FileDataType.BootRomData:
                            GetDataSize(datas, ref offset, ref len);
                            // Boot ROM, EEPROM and rolling-code records are applied only when
                            // their length is non-zero. A zero length leaves offset on the next
                            // type byte.
                            if (len > 0)
                            {
                                Global.mcu.SetBootRomDatas(datas, offset);
                                offset += len;
                            }
                            break;
                        case FileDataType.ConfigData:
                            GetDataSize(datas, ref offset, ref len);
                            Global.mcu.SetConfigDatas(datas, offset);
                            offset += len;
                            break;
                        case FileDataType.EEPRomData:
                            GetDataSize(datas, ref offset, ref len);
                            if (len > 0)
                            {
                                Global.mcu.SetEEDatas(datas, offset);
                                offset += len;
                            }
                            break;
                        case FileDataType.RollingCode:
                            GetDataSize(datas, ref offset, ref len);
                            if (len > 0)
                            {
                                byte[] rollingCodeBytes = new byte[len];
                                datas.CopyTo(offset, rollingCodeBytes, 0, len);
                                Global.mcu.RcodeDatas.DecodeByteStream(rollingCodeBytes);
                                offset += len;
                            }
                            break;
                        case FileDataType.PowerDataType:
                            GetDataSize(datas, ref offset, ref len);
                            // Only the first payload byte is used, but offset still moves by the
                            // full length, so a longer payload does not throw off the parse.
                            quickMode |= datas[offset];
                            offset += len;
                            break;
                        case FileDataType.IsIncludeErase:
                            GetDataSize(datas, ref offset, ref len);
                            quickMode |= (datas[offset] << 3);
                            offset += len;
                            break;
                        case FileDataType.IsIncludeDataRegion:
                            GetDataSize(datas, ref offset, ref len);
                            quickMode |= (datas[offset] << 4);
                            offset += len;
                            break;
                        case FileDataType.WriterMethod:
                            GetDataSize(datas, ref offset, ref len);
                            quickMode |= (datas[offset] << 5);
                            offset += len;
                            break;
                        case FileDataType.EndMethod:
                            GetDataSize(datas, ref offset, ref len);
                            cptMode |= datas[offset];
                            offset += len;
                            break;
                        case FileDataType.IsWriterOkSound:
                            GetDataSize(datas, ref offset, ref len);
                            cptMode |= (datas[offset] << 2);
                            offset += len;
                            break;
                        case FileDataType.IsWriterFailSound:
                            GetDataSize(datas, ref offset, ref len);
                            cptMode |= (datas[offset] << 3);
                            offset += len;
                            break;
                        case FileDataType.StartMode:
                            GetDataSize(datas, ref offset, ref len);
                            // A 0 clears bit 7 and keeps bits 0-6. Any higher bits it also clears
                            // are dropped by the byte cast anyway.
                            if (datas[offset] == 0)
                            {
                                quickMode &= 0x7f;
                            }
                            else
                            {
                                quickMode |= 0x80;
                            }
                            offset += len;
                            break;
                        case FileDataType.RewriteMode:
                            GetDataSize(datas, ref offset, ref len);
                            cptMode |= (datas[offset] << 4);
                            offset += len;
                            break;
                        default:
                            break;
                    }

                }
                // The casts keep bits 0-7 only, so a payload shifted past bit 7, such as 8 << 5 =
                // 0x100, is lost here.
                Global.OfflineOption0 = (byte)quickMode;
                Global.OfflineOption1 = (byte)cptMode;

                datReader.Close();
                // Raised only after both option bytes are stored.
                if (UpdateControlValue != null)
                {
                    UpdateControlValue();
                }
            }
            return true;
        }

        /// <summary>
        /// FormatDatas builds the whole image before the file is opened, so a failure there leaves
        /// the existing file untouched. FileMode.Create then truncates or creates the file, and any
        /// I/O error reaches the caller.
        /// </summary>
        public void SaveFile()
        {
            List<byte> datas = FormatDatas();
            try
            {
                using (BinaryWriter binWrite = new BinaryWriter(File.Open(_fileName, FileMode.Create, FileAccess.Write)))
                {
                    binWrite.Write(datas.ToArray());
                    binWrite.Close();
                }
            }
            catch (Exception) { throw; }

        }

        /// <summary>
        /// Record order is name, ROM, boot ROM, config, EEPROM, rolling code, then one single-byte
        /// record per option. The name, ROM, config and rolling-code records and the eight option
        /// records before RewriteMode are always written, even with zero-length payloads. Boot ROM
        /// and EEPROM records appear only when non-empty, matching the len &gt; 0 checks in
        /// ReadDatas.
        /// </summary>
        private List<byte> FormatDatas()
        {
            int i = 0;
            List<byte> datas = new List<byte>();

            #region MCU名称
            datas.Add((byte)FileDataType.McuName);
            byte[] nameBytes = Encoding.ASCII.GetBytes(Global.mcu.Name);
            SetDataSize(nameBytes.Length, datas);
            for (i = 0; i < nameBytes.Length; i++)
            {
                datas.Add(nameBytes[i]);
            }
            #endregion
            #region MCURom数据
            datas.Add((byte)FileDataType.RomData);
            SetDataSize(Global.mcu.RomDatas.Count, datas);
            for (i = 0; i < Global.mcu.RomDatas.Count; i++)
            {
                datas.Add(Global.mcu.RomDatas[i]);
            }
            #endregion
            #region 启动Rom
            if (Global.mcu.BootRomDatas.Count > 0)
            {
                datas.Add((byte)FileDataType.BootRomData);
                SetDataSize(Global.mcu.BootRomDatas.Count, datas);
                for (i = 0; i < Global.mcu.BootRomDatas.Count; i++)
                {
                    datas.Add(Global.mcu.BootRomDatas[i]);
                }
            }
            #endregion
            #region 配置区数据
            datas.Add((byte)FileDataType.ConfigData);
            List<byte> configBytes = Global.mcu.CfgDataProcessor.GetConfigByteDatas();
            SetDataSize(configBytes.Count, datas);
            for (i = 0; i < configBytes.Count; i++)
            {
                datas.Add(configBytes[i]);
            }
            #endregion
            #region EEPROM数据
            if (Global.mcu.EeDatas.Count > 0)
            {
                datas.Add((byte)FileDataType.EEPRomData);
                SetDataSize(Global.mcu.EeDatas.Count, datas);
                for (i = 0; i < Global.mcu.EeDatas.Count; i++)
                {
                    datas.Add(Global.mcu.EeDatas[i]);
                }
            }
            #endregion
            #region 滚动码数据区
            datas.Add((byte)FileDataType.RollingCode);
            List<byte> rolling = Global.mcu.RcodeDatas.GetByteStream();
            SetDataSize(rolling.Count, datas);
            for (i = 0; i < rolling.Count; i++)
            {
                datas.Add(rolling[i]);
            }
            #endregion
            #region 离线编程选项
            // Each option record carries one value cut from the option bytes with a mask and
            // shift, the inverse of the ORs in ReadDatas. Example: OfflineOption0 = 0xAA gives
            // power 0xAA & 7 = 2, erase 1, data region 0, writer method (0xAA & 0x60) >> 5 = 1 and
            // start mode 1.
            int optionValue = 0;
            datas.Add((byte)FileDataType.PowerDataType);
            SetDataSize(1, datas);
            optionValue = Global.OfflineOption0 & 0x7;
            datas.Add((byte)optionValue);

            datas.Add((byte)FileDataType.IsIncludeErase);
            SetDataSize(1, datas);
            optionValue = (Global.OfflineOption0 & 0x8) >> 3;
            datas.Add((byte)optionValue);

            datas.Add((byte)FileDataType.IsIncludeDataRegion);
            SetDataSize(1, datas);
            optionValue = (Global.OfflineOption0 & 0x10) >> 4;
            datas.Add((byte)optionValue);

            datas.Add((byte)FileDataType.WriterMethod);
            SetDataSize(1, datas);
            optionValue = (Global.OfflineOption0 & 0x60) >> 5;
            datas.Add((byte)optionValue);

            datas.Add((byte)FileDataType.EndMethod);
            SetDataSize(1, datas);
            optionValue = Global.OfflineOption1 & 0x03;
            datas.Add((byte)optionValue);

            datas.Add((byte)FileDataType.IsWriterOkSound);
            SetDataSize(1, datas);
            optionValue = (Global.OfflineOption1 & 0x04) >> 2;
            datas.Add((byte)optionValue);

            datas.Add((byte)FileDataType.IsWriterFailSound);
            SetDataSize(1, datas);
            optionValue = (Global.OfflineOption1 & 0x08) >> 3;
            datas.Add((byte)optionValue);

            datas.Add((byte)FileDataType.StartMode);
            SetDataSize(1, datas);
            optionValue = (Global.OfflineOption0 & 0x80) >> 7;
            datas.Add((byte)optionValue);

            optionValue = (Global.OfflineOption1 & 0x10) >> 4;
            // RewriteMode is written only when rewrite mode is enabled globally, the chip's
            // McuCrafts equals "OTP" ignoring case, and bit 4 of OfflineOption1 is set. Otherwise
            // the record is left out, and a later read leaves that bit clear.
            if (Global.IsEnableReWriteMode && string.Compare(Global .mcu .McuCrafts ,"OTP", true) == 0 && optionValue == 1)
            {
                datas.Add((byte)FileDataType.RewriteMode);
                SetDataSize(1, datas);
                datas.Add((byte)optionValue);
            }
            #endregion
            return datas;
        }

        /// <summary>
        /// Writes the size low byte first over DataSizeLength bytes, so 300 becomes 2C 01 00 00.
        /// </summary>
        private void SetDataSize(int dataSize, List<byte> datas)
        {
            for (int i = 0; i < DataSizeLength; i++)
            {
                datas.Add((byte)((dataSize >> (i * 8)) & 0xff));
            }
        }

        /// <summary>
        /// Reads DataSizeLength bytes at offset, low byte first, and moves offset past them: 2C 01
        /// 00 00 gives 0x2C + (0x01 &lt;&lt; 8) = 300. A last byte of 0x80 or more yields a
        /// negative len. CopyTo throws if fewer than four bytes remain.
        /// </summary>
        private void GetDataSize(List<byte> datas, ref int offset, ref int len)
        {
            len = 0;
            byte[] tmp = new byte[DataSizeLength];
            datas.CopyTo(offset, tmp, 0, DataSizeLength);
            for (int i = 0; i < DataSizeLength; i++)
            {
                len += (tmp[i] << (i * 8));
            }
            offset += DataSizeLength;
        }
        #endregion
    }
}
