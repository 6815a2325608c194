/*
 * Drives a device over a Usb link with request/reply frames. Each command fills a byte array whose
 * byte 0 is the frame length and byte 1 the command code, passes it through usb.UsbSetProtocol,
 * writes it and reads one reply. Most methods then run the reply through usb.UsbCheckProtocol, and
 * where a status is tested, bytes 1 and 2 equal to 0 and 2 mean success. Bulk buffers (ROM,
 * config, EEPROM, boot ROM, encryption file) go out in chunks addressed by a 24-bit offset, with
 * progress reported through DelegateCollection. The info and verify frames carry sizes and CRCs
 * taken from Global.mcu and other Global values, so those must be loaded before these methods run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Timers;
using System.IO.Ports;

namespace belmeto
{
    public class SendCmd
    {
        protected const byte SEND_DATA_LEN_BIT16 = 28;
        /// <summary>
        /// The largest payload per write frame. 57 data bytes plus 5 header bytes fill indices 0 to
        /// 61, so Global.MAX_OUTPUT_DATA_LEN must be at least 62.
        /// </summary>
        protected const byte SEND_DATA_LEN_BIT8 = 57;
        protected const byte READ_DATA_LEN_BIT16 = 32;
        /// <summary>
        /// The most bytes requested per read frame. Each reply carries them starting at index 0.
        /// </summary>
        protected const byte READ_DATA_LEN_BIT8 = 64;
        /// <summary>
        /// Must be set through the Usb constructor before any command is sent, because the
        /// parameterless constructor leaves it null.
        /// </summary>
        protected Usb usb;
        /// <summary>
        /// Set by the timer's Elapsed handler to end the wait loop in Delay.
        /// </summary>
        bool delayFlag;
        System.Timers.Timer delayTimer;

        public SendCmd()
        { }

        public SendCmd(Usb usb)
        {
            this.usb = usb;
        }

        public bool SendDataCmd(byte cmd, List<byte> datas)
        {
            int dataIndex = 0;
            int sendCnt = 0;
            // One frame buffer is reused for every chunk, so bytes beyond the length in byte 0 can
            // still hold the previous chunk's data.
            byte[] sendData = new byte[Global.MAX_OUTPUT_DATA_LEN];
            int dataLen = datas.Count;
            DelegateCollection.OnSetProcessBarMax(dataLen);
            // An empty list sends no frame and returns true.
            while (dataIndex < dataLen)
            {
                // Example: 130 bytes go out as chunks of 57, 57 and 16 at offsets 0, 57 and 114.
                // Byte 0 is set to 62, 62 and 21.
                if (dataLen - dataIndex >= SEND_DATA_LEN_BIT8)
                {
                    sendCnt = SEND_DATA_LEN_BIT8;
                }
                else
                {
                    sendCnt = dataLen - dataIndex;
                }
                sendData[0] = (byte)(sendCnt + 5);
                sendData[1] = cmd;
                // The offset of the chunk's first byte is sent little-endian over three bytes,
                // which addresses up to 16,777,215.
                sendData[2] = (byte)(dataIndex & 0xff);
                sendData[3] = (byte)(dataIndex >> 8);
                sendData[4] = (byte)(dataIndex >> 16);
                for (int i = 0; i < sendCnt; i++)
                {
                    sendData[i + 5] = datas[dataIndex];
                    dataIndex++;
                }

                usb.UsbSetProtocol(ref sendData);
                usb.WriteReport(sendData);
                byte[] readData = usb.ReadReport();
                if (null == readData)
                    return false;
                // Any failure returns false at once without a retry, and the progress bar stays at
                // the last acknowledged chunk.
                if (!usb.UsbCheckProtocol(ref readData))
                    return false;
                if ((readData[1] != 0) || (readData[2] != 2))
                    return false;
                // Reports the index of the last byte sent, against the maximum set to the total
                // count.
                DelegateCollection.OnSetProcessBar(dataIndex - 1);
            }
            return true;
        }

        public E_ERROR_TYPE SendData()
        {
            // Each Send* wrapper pushes one Global.mcu buffer under its own command code and maps
            // a failure to its own error value.
            if (!SendDataCmd(Global.CMD_DOWNLOAD_DATA, Global.mcu.RomDatas))
                return E_ERROR_TYPE.ERROR_DOWNLOAD_ROM;
            return E_ERROR_TYPE.NO_ERROR;
        }

        public E_ERROR_TYPE SendConfig()
        {
            if (!SendDataCmd(Global.CMD_DOWNLOAD_CONFIG, Global.mcu.CfgDataProcessor.GetConfigByteDatas()))
                return E_ERROR_TYPE.ERROR_DOWNLOAD_CONFIG;
            return E_ERROR_TYPE.NO_ERROR;
        }

        public E_ERROR_TYPE SendEEData()
        {
            if (!SendDataCmd(Global.CMD_DOWNLOAD_EEDATA, Global.mcu.EeDatas))
                return E_ERROR_TYPE.ERROR_DOWNLOAD_EE;
            return E_ERROR_TYPE.NO_ERROR;
        }

        public E_ERROR_TYPE SendBootRom()
        {
            if (!SendDataCmd(Global.CMD_DOWNLOAD_BOOTROM, Global.mcu.BootRomDatas))
                return E_ERROR_TYPE.ERROR_DOWNLOAD_BOOTROM;
            return E_ERROR_TYPE.NO_ERROR;
        }

        public bool SendReadDataCmd(byte cmd, int dataLen, out byte[] datas)
        {
            int dataIndex = 0;
            int i = 0;
            int readCnt = 0;
            int offset = 0;
            byte[] sendData = new byte[Global.MAX_OUTPUT_DATA_LEN];
            // datas is allocated at full length up front, so after a failed read the caller sees
            // zeros past the bytes received.
            datas = new byte[dataLen];
            DelegateCollection.OnSetProcessBarMax(dataLen);
            while (dataIndex < dataLen)
            {
                // The request carries the command, the 24-bit offset, the chunk size and the
                // 24-bit total length in bytes 1 to 8, so byte 0 is 9.
                sendData[0] = 9;
                sendData[1] = cmd;
                sendData[2] = (byte)(dataIndex & 0xff);
                sendData[3] = (byte)(dataIndex >> 8);
                sendData[4] = (byte)(dataIndex >> 16);
                // Example: dataLen 150 is requested as 64, 64 and 22 bytes.
                if (dataLen - dataIndex >= READ_DATA_LEN_BIT8)
                {
                    readCnt = READ_DATA_LEN_BIT8;
                }
                else
                {
                    readCnt = dataLen - dataIndex;
                }
                sendData[5] = (byte)(readCnt);
                sendData[6] = (byte)(dataLen & 0xff);
                sendData[7] = (byte)((dataLen & 0xff00) >> 8);
                sendData[8] = (byte)((dataLen & 0xff0000) >> 16);
                if (Global.CMD_READ_BOOTROM == cmd)
                {
                    sendData[0] += 2;
                    // Boot ROM reads also send OriginRomSize minus RomSize as a 16-bit value in
                    // bytes 9 and 10, which grows the length to 11.
                    offset = Global.mcu.OriginRomSize - Global.mcu.RomSize;
                    sendData[9] = (byte)(offset & 0xff);
                    sendData[10] = (byte)((offset & 0xff00) >> 8);
                }
                usb.UsbSetProtocol(ref sendData);
                usb.WriteReport(sendData);
                byte[] readData = usb.ReadReport();
                // Only a missing reply fails here. The reply is not passed through
                // UsbCheckProtocol, and its bytes from index 0 are copied as data.
                if (null == readData)
                {
                    return false;
                }
                i = 0;
                for (; i < readCnt; i++)
                {
                    datas[dataIndex] = readData[i];
                    dataIndex++;
                    // Copying stops at dataLen even if readCnt would reach further.
                    if (dataIndex >= dataLen)
                    {
                        break;
                    }
                }
                DelegateCollection.OnSetProcessBar(dataIndex);
            }

            return true;
        }

        public bool VerifyData(byte cmd, List<byte> originDatas, InvalidDatas invalidData)
        {
            bool retValue = true;
            int dataLen = originDatas.Count;
            byte[] readDatas = null;
            // Comparison still runs when the read fails. Unread positions then hold zeros and show
            // up as mismatches wherever the original byte is non-zero.
            retValue = SendReadDataCmd(cmd, dataLen, out readDatas);
            for (int i = 0; i < readDatas.Length; i++)
            {
                if (readDatas[i] != originDatas[i])
                    invalidData.AddInvalidData(originDatas, i, readDatas, i);
            }
            // invalidData is not cleared here, so entries it held before the call also make the
            // result false. With no entries, the read result decides.
            if (invalidData.InvalidDataPairs.Count > 0)
                return false;
            return retValue;
        }

        public E_ERROR_TYPE SendMcutypeOnlineCmd(Mcu mcu)
        {
            if (null == mcu)
            {
                return E_ERROR_TYPE.ERROR_NO_MCU;
            }
            byte[] sendData = new byte[Global.MAX_OUTPUT_DATA_LEN];
            sendData[1] = Global.CMD_SEND_MCUTYPE;
            // Series and type go out as 16-bit little-endian values, and the four pin bytes come
            // from Global.mcu, not from the mcu argument.
            sendData[2] = (byte)(mcu.Series & 0xff);
            sendData[3] = (byte)((mcu.Series >> 8) & 0xff);
            sendData[4] = (byte)(mcu.Type & 0xff);
            sendData[5] = (byte)((mcu.Type >> 8) & 0xff);
            sendData[6] = Global.OnlinePowerSel;
            for (int i = 0; i < 4; i++)
            {
                sendData[7 + i] = Global.mcu.ProPin[i];
            }

            // Byte 0 is filled last with 11, the count of bytes 0 to 10.
            sendData[0] = 11;
            usb.UsbSetProtocol(ref sendData);
            usb.WriteReport(sendData);
            byte[] readData = usb.ReadReport();
            if (null == readData)
                return E_ERROR_TYPE.ERROR_PROTOCOL;
            if (!usb.UsbCheckProtocol(ref readData))
                return E_ERROR_TYPE.ERROR_PROTOCOL;
            // Success needs status 0 and 2. Otherwise byte 2 equal to 0x11 gives ERROR_NO_MCU, and
            // any other value gives ERROR_MCU_TYPE.
            if ((readData[1] == 0) && (readData[2] == 2))
                return E_ERROR_TYPE.NO_ERROR;
            else if (readData[2] != 0x11)
                return E_ERROR_TYPE.ERROR_MCU_TYPE;
            else
                return E_ERROR_TYPE.ERROR_NO_MCU;
        }

        public E_ERROR_TYPE SendReadProtectMcuInfoCmd(out byte[] datas)
        {
            byte[] sendData = new byte[Global.MAX_OUTPUT_DATA_LEN];
            sendData[0] = 2;
            sendData[1] = Global.CMD_READ_MCUINFO;
            usb.UsbSetProtocol(ref sendData);
            usb.WriteReport(sendData);
            // The reply array itself is returned in datas and no status bytes are tested. On
            // ERROR_PROTOCOL, datas can be null.
            datas = usb.ReadReport();
            if (null == datas)
                return E_ERROR_TYPE.ERROR_PROTOCOL;

            if (!usb.UsbCheckProtocol(ref datas))
                return E_ERROR_TYPE.ERROR_PROTOCOL;
            return E_ERROR_TYPE.NO_ERROR;
        }

        public E_ERROR_TYPE SendMcutypeOfflineInfo1()
        {
            int i = 0;
            int index = 0;
            byte[] sendData = new byte[Global.MAX_OUTPUT_DATA_LEN];
            // A fixed 62-byte frame: with at most four Rcode addresses and data bytes, the fields
            // fill bytes 2 to 56 and byte 57 is padding. A CRC32 over bytes 2 to 57 fills bytes 58
            // to 61.
            sendData[index++] = 62;
            sendData[index++] = Global.CMD_DOWNLOAD_OPTION1;
            sendData[index++] = (byte)(Global.mcu.Series & 0xff);
            sendData[index++] = (byte)((Global.mcu.Series >> 8) & 0xff);
            sendData[index++] = (byte)(Global.mcu.Type & 0xff);
            sendData[index++] = (byte)((Global.mcu.Type >> 8) & 0xff);

            uint crc32_code;
            int codeLength = Global.mcu.RomDatas.Count;
            int configLength = Global.mcu.CfgDataProcessor.GetConfigByteLength();

            sendData[index++] = (byte)(codeLength & 0xff);
            sendData[index++] = (byte)((codeLength >> 8) & 0xff);
            sendData[index++] = (byte)((codeLength >> 16) & 0xff);

            sendData[index++] = (byte)(configLength & 0xff);
            sendData[index++] = (byte)((configLength >> 8) & 0xff);

            // The EEPROM size is split: its low 16 bits go here, and bits 16 to 23 go later at
            // byte 23.
            int eepSize = Global.mcu.EeDatas.Count;
            sendData[index++] = (byte)(eepSize & 0xff);
            sendData[index++] = (byte)((eepSize >> 8) & 0xff);

            // WriterCount is sent as a 32-bit little-endian value.
            sendData[index++] = (byte)((Global.WriterCount & 0x000000ff));
            sendData[index++] = (byte)((Global.WriterCount >> 8) & 0x000000ff);
            sendData[index++] = (byte)((Global.WriterCount >> 16) & 0x000000ff);
            sendData[index++] = (byte)((Global.WriterCount >> 24) & 0x000000ff);

            sendData[index++] = (byte)(Global.CodeCrc16 & 0xff);
            sendData[index++] = (byte)((Global.CodeCrc16 & 0xff00) >> 8);

            sendData[index++] = (byte)(Global.ConfigCrc16 & 0xff);
            sendData[index++] = (byte)((Global.ConfigCrc16 & 0xff00) >> 8);

            sendData[index++] = (byte)(Global.EECrc16 & 0xff);
            sendData[index++] = (byte)((Global.EECrc16 & 0xff00) >> 8);

            eepSize = Global.mcu.EeDatas.Count;
            sendData[index++] = (byte)((eepSize & 0xff0000) >> 16);

            sendData[index++] = 0x01;

            int bootCodeSize = Global.mcu.BootRomDatas.Count;
            sendData[index++] = (byte)(bootCodeSize & 0xff);
            sendData[index++] = (byte)(((bootCodeSize) & 0xff00) >> 8);

            sendData[index++] = Global.OfflineOption0;

            // Four 3-byte address slots are always written, with zeros past the addresses present.
            for (i = 0; i < 4; i++)
            {
                if (i < Global.mcu.RcodeDatas.Address.Count)
                {
                    sendData[index++] = (byte)((Global.mcu.RcodeDatas.Address[i] & 0x000000ff));
                    sendData[index++] = (byte)((Global.mcu.RcodeDatas.Address[i] >> 8) & 0x000000ff);
                    sendData[index++] = (byte)((Global.mcu.RcodeDatas.Address[i] >> 16) & 0x000000ff);
                }
                else
                {
                    sendData[index++] = 0;
                    sendData[index++] = 0;
                    sendData[index++] = 0;
                }
            }

            foreach (byte rcodeData in Global.mcu.RcodeDatas.Datas)
            {
                sendData[index++] = rcodeData;
            }

            // Data bytes are padded with zeros up to four. More than four would shift every later
            // field.
            for (i = Global.mcu.RcodeDatas.Datas.Count; i < 4; i++)
            {
                sendData[index++] = 0;
            }

            sendData[index++] = Global.mcu.RcodeDatas.Step;
            // When enabled, the length byte is Length, or Length plus 4 when Position is non-zero.
            // When disabled it is 0.
            if (Global.mcu.RcodeDatas.Enable)
            {
                if (Global.mcu.RcodeDatas.Position == 0)
                {
                    sendData[index++] = (byte)(Global.mcu.RcodeDatas.Length);
                }
                else
                {
                    sendData[index++] = (byte)(Global.mcu.RcodeDatas.Length + 4);
                }
            }
            else
            {
                sendData[index++] = 0;
            }
            sendData[index++] = Global.OfflineOption1;

            // bootCodeSize is reused as scratch for several 16-bit fields: the ROM size
            // difference, three verify CRC16 values and the checksum.
            bootCodeSize = Global.mcu.OriginRomSize - Global.mcu.RomSize;
            sendData[index++] = (byte)(bootCodeSize & 0xff);
            sendData[index++] = (byte)(((bootCodeSize) & 0xff00) >> 8);
            bootCodeSize = Global.VerifyCodeCRC16;
            sendData[index++] = (byte)(bootCodeSize & 0xff);
            sendData[index++] = (byte)(((bootCodeSize) & 0xff00) >> 8);

            bootCodeSize = Global.VerifyBootCRC16;
            sendData[index++] = (byte)(bootCodeSize & 0xff);
            sendData[index++] = (byte)(((bootCodeSize) & 0xff00) >> 8);

            bootCodeSize = Global.VerifyDataCRC16;
            sendData[index++] = (byte)(bootCodeSize & 0xff);
            sendData[index++] = (byte)(((bootCodeSize) & 0xff00) >> 8);

            bootCodeSize = Global.checkSum;
            sendData[index++] = (byte)(bootCodeSize & 0xff);
            sendData[index++] = (byte)(((bootCodeSize) & 0xff00) >> 8);

            // Fills any unused bytes up to 57 with 0xff so the CRC always covers defined content.
            for (i = index; i < 58; i++)
            {
                sendData[i] = 0xff;
            }
            // Skip(2).Take(56) covers bytes 2 to 57, leaving out the length and command bytes. The
            // result goes out little-endian in the last four bytes.
            crc32_code = Global.GetCRC32(sendData.Skip(2).Take(56).ToArray());
            sendData[0 + 58] = (byte)((crc32_code & 0x000000ff));
            sendData[1 + 58] = (byte)((crc32_code >> 8) & 0x000000ff);
            sendData[2 + 58] = (byte)((crc32_code >> 16) & 0x000000ff);
            sendData[3 + 58] = (byte)((crc32_code >> 24) & 0x000000ff);

            usb.UsbSetProtocol(ref sendData);
            usb.WriteReport(sendData);
            byte[] readData = usb.ReadReport();
            if (null == readData)
                return E_ERROR_TYPE.ERROR_PROTOCOL;
            if (!usb.UsbCheckProtocol(ref readData))
                return E_ERROR_TYPE.ERROR_PROTOCOL;
            if ((readData[1] == 0) && (readData[2] == 2))
                return E_ERROR_TYPE.NO_ERROR;
            return E_ERROR_TYPE.ERROR_DOWNLOAD_INFO;
        }

        public E_ERROR_TYPE SendVerifyDownload()
        {
            int index = 0;
            byte[] sendData = new byte[Global.MAX_OUTPUT_DATA_LEN];
            // Fields start at byte 1. Byte 0 is written last with the final index, which is 24 for
            // this layout.
            index = 1;
            sendData[index++] = Global.CMD_DOWNLOAD_VERIFY;
            uint crc32_code;
            int dataLength = Global.mcu.RomDatas.Count;
            sendData[index++] = (byte)(dataLength & 0xff);
            sendData[index++] = (byte)((dataLength >> 8) & 0xff);
            sendData[index++] = (byte)((dataLength >> 16) & 0xff);

            int cfgLength = Global.mcu.CfgDataProcessor.GetConfigByteLength();
            sendData[index++] = (byte)(cfgLength & 0xff);
            sendData[index++] = (byte)((cfgLength >> 8) & 0xff);

            int eepLength = Global.mcu.EeDatas.Count;
            sendData[index++] = (byte)(eepLength & 0xff);
            sendData[index++] = (byte)((eepLength >> 8) & 0xff);

            crc32_code = 0xffffffff;
            // The ROM CRC is seeded with 0xffffffff. When a boot ROM exists, that result seeds a
            // second pass over the boot ROM, giving one CRC over both in that order.
            crc32_code = Global.GetCRC32(crc32_code, Global.mcu.RomDatas);
            if (Global.mcu.BootRomDatas.Count > 0)
                crc32_code = Global.GetCRC32(crc32_code, Global.mcu.BootRomDatas);
            sendData[index++] = (byte)((crc32_code & 0x000000ff));
            sendData[index++] = (byte)((crc32_code >> 8) & 0x000000ff);
            sendData[index++] = (byte)((crc32_code >> 16) & 0x000000ff);
            sendData[index++] = (byte)((crc32_code >> 24) & 0x000000ff);

            crc32_code = 0xffffffff;
            crc32_code = Global.GetCRC32(crc32_code, Global.mcu.CfgDataProcessor.GetConfigByteDatas());
            sendData[index++] = (byte)((crc32_code & 0x000000ff));
            sendData[index++] = (byte)((crc32_code >> 8) & 0x000000ff);
            sendData[index++] = (byte)((crc32_code >> 16) & 0x000000ff);
            sendData[index++] = (byte)((crc32_code >> 24) & 0x000000ff);

            crc32_code = 0xffffffff;
            // With EepromSize 0, the seed 0xffffffff itself is sent as the EEPROM CRC.
            if (Global.mcu.EepromSize > 0)
                crc32_code = Global.GetCRC32(crc32_code, Global.mcu.EeDatas);
            sendData[index++] = (byte)((crc32_code & 0x000000ff));
            sendData[index++] = (byte)((crc32_code >> 8) & 0x000000ff);
            sendData[index++] = (byte)((crc32_code >> 16) & 0x000000ff);
            sendData[index++] = (byte)((crc32_code >> 24) & 0x000000ff);

            eepLength = Global.mcu.EeDatas.Count;
            // Bits 16 to 23 of the EEPROM length, completing the 16-bit field sent above.
            sendData[index++] = (byte)((eepLength & 0xff0000) >> 16);

            // The same OriginRomSize minus RomSize value that boot ROM reads send.
            int bootSize = Global.mcu.OriginRomSize - Global.mcu.RomSize;
            sendData[index++] = (byte)(bootSize & 0xff);
            sendData[index++] = (byte)(((bootSize) & 0xff00) >> 8);

            sendData[0] = (byte)index;
            usb.UsbSetProtocol(ref sendData);
            usb.WriteReport(sendData);
            byte[] readData = usb.ReadReport();
            if (null == readData)
                return E_ERROR_TYPE.ERROR_PROTOCOL;
            if (!usb.UsbCheckProtocol(ref readData))
                return E_ERROR_TYPE.ERROR_PROTOCOL;
            if ((readData[1] == 0) && (readData[2] == 2))
                return E_ERROR_TYPE.NO_ERROR;
            return E_ERROR_TYPE.ERROR_DOWNLOAD_VERIFY;
        }

        public E_ERROR_TYPE SendEncryptFile()
        {
            List<byte> datas = null;
            // Uses the same chunked transfer as SendDataCmd, applied to Global.mcu.EcfgDatas under
            // CMD_DOWNLOAD_ENCRYPT_FILE, but each failure maps to its own error.
            datas = Global.mcu.EcfgDatas;

            int dataIndex = 0;
            int sendCnt = 0;
            byte[] sendData = new byte[Global.MAX_OUTPUT_DATA_LEN];
            int dataLen = datas.Count;
            DelegateCollection.OnSetProcessBarMax(dataLen);

            while (dataIndex < dataLen)
            {
                if (dataLen - dataIndex >= SEND_DATA_LEN_BIT8)
                {
                    sendCnt = SEND_DATA_LEN_BIT8;
                }
                else
                {
                    sendCnt = dataLen - dataIndex;
                }
                sendData[0] = (byte)(sendCnt + 5);
                sendData[1] = Global.CMD_DOWNLOAD_ENCRYPT_FILE;
                sendData[2] = (byte)(dataIndex & 0xff);
                sendData[3] = (byte)(dataIndex >> 8);
                sendData[4] = (byte)(dataIndex >> 16);
                for (int i = 0; i < sendCnt; i++)
                {
                    sendData[i + 5] = datas[dataIndex];
                    dataIndex++;
                }

                usb.UsbSetProtocol(ref sendData);
                usb.WriteReport(sendData);
                byte[] readData = usb.ReadReport();
                // A missing reply reports ERROR_DOWNLOAD_ENCRYPT, while a failed protocol check
                // reports ERROR_PROTOCOL.
                if (null == readData)
                    return E_ERROR_TYPE.ERROR_DOWNLOAD_ENCRYPT;
                if (!usb.UsbCheckProtocol(ref readData))
                    return E_ERROR_TYPE.ERROR_PROTOCOL;
                // A rejected chunk is classified by byte 1: 1 gives ERROR_WORNG_WRITERID, 2 gives
                // ERROR_DUPLICATE_DOWNLOAD, and anything else gives ERROR_DOWNLOAD_ENCRYPT.
                if ((readData[1] != 0) || (readData[2] != 2))
                {
                    if (readData[1] == 1)
                    {
                        return E_ERROR_TYPE.ERROR_WORNG_WRITERID;
                    }
                    else if (readData[1] == 2)
                    {
                        return E_ERROR_TYPE.ERROR_DUPLICATE_DOWNLOAD;
                    }
                    else
                    {
                        return E_ERROR_TYPE.ERROR_DOWNLOAD_ENCRYPT;
                    }
                }
                DelegateCollection.OnSetProcessBar(dataIndex - 1);
            }
            return E_ERROR_TYPE.NO_ERROR;
        }

        public E_ERROR_TYPE SendVerifyEncrypt()
        {
            int index = 0;
            List<byte> datas = null;
            datas = Global.mcu.EcfgDatas;
            byte[] sendData = new byte[Global.MAX_OUTPUT_DATA_LEN];
            index = 1;
            sendData[index++] = Global.CMD_DOWNLOAD_ENCRYPT_VERIFY;
            uint crc32_code;
            int dataLength = datas.Count;
            sendData[index++] = (byte)(dataLength & 0xff);
            sendData[index++] = (byte)((dataLength >> 8) & 0xff);
            sendData[index++] = (byte)((dataLength >> 16) & 0xff);

            // The frame holds the command, the 24-bit length and a CRC32 seeded with 0xffffffff
            // over the whole encryption file, so byte 0 ends up as 9.
            crc32_code = 0xffffffff;
            crc32_code = Global.GetCRC32(crc32_code, datas);
            sendData[index++] = (byte)((crc32_code & 0x000000ff));
            sendData[index++] = (byte)((crc32_code >> 8) & 0x000000ff);
            sendData[index++] = (byte)((crc32_code >> 16) & 0x000000ff);
            sendData[index++] = (byte)((crc32_code >> 24) & 0x000000ff);

            sendData[0] = (byte)index;
            usb.UsbSetProtocol(ref sendData);
            usb.WriteReport(sendData);
            byte[] readData = usb.ReadReport();
            if (null == readData)
                return E_ERROR_TYPE.ERROR_PROTOCOL;
            if (!usb.UsbCheckProtocol(ref readData))
                return E_ERROR_TYPE.ERROR_PROTOCOL;
            if ((readData[1] == 0) && (readData[2] == 2))
                return E_ERROR_TYPE.NO_ERROR;
            return E_ERROR_TYPE.ERROR_DOWNLOAD_ENCRYPT;
        }

        public void Delay(int delayTime)
        {
            delayFlag = false;
            // The timer is created once and reused, with later calls only changing Interval.
            // delayTime must be positive, since System.Timers.Timer rejects zero or negative
            // intervals.
            if (null == delayTimer)
            {
                delayTimer = new System.Timers.Timer(delayTime);
                delayTimer.Elapsed += OnDelayTimerEvent;
            }
            else
            { delayTimer.Interval = delayTime; }
            delayTimer.Enabled = true;
            // Loops while pumping Windows messages, so the UI keeps responding but this caller is
            // held. Elapsed runs on a thread-pool thread and ends the loop by setting delayFlag.
            while (false == delayFlag)
            { Application.DoEvents(); }
            // AutoReset is left at its default of true, so the timer keeps firing until it is
            // disabled here.
            delayTimer.Enabled = false;
        }

        private void OnDelayTimerEvent(object source, ElapsedEventArgs e)
        {
            delayFlag = true;
        }
    }
}
