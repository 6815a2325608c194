/*
 * Handles an encrypted file. ReadDatas reads the whole file, passes it to TEAEncryptTool.Decrypt,
 * and checks for a ten-byte marker at the start. If the marker is there, it stores the entire
 * list, marker included, in Global.mcu.EcfgDatas. SaveEncryptFile builds the plain image with
 * FormatEncryptFileDatas from Global.mcu and the Global CRC and option values, then has Encrypt
 * write it under the file name. That image is a 512-byte identity block and a 64-byte parameter
 * block, followed by ROM, boot ROM, config and EEPROM, each padded with 0xFF to a multiple of
 * eight bytes. The byte-provider properties all return null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Security.Cryptography;
using System.Windows.Forms;
using Writer;
using CMS.Forms;

namespace belmeto
{
    class EcfgFileDataProcessor : IFileDataProcessor
    {
        #region 变量
        private string _fileName;
        #endregion

        #region 构造 引用
        public EcfgFileDataProcessor(string fileName)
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
            get { return null; }
        }

        public DynamicByteProvider BootRomByteProvider
        {
            get
            {
                return null;
            }
        }

        // 返回EEPROM区的DynamicByteProvider结构
        public DynamicByteProvider EepromByteProvider
        {
            get { return null; }
        }

        // 读取数据
        private readonly int DataSizeLength = 4;
        public bool ReadDatas()
        {
            using (BinaryReader datReader = new BinaryReader(File.Open(_fileName, FileMode.Open, FileAccess.Read, FileShare.Read)))
            {
                List<byte> datas = new List<byte>();
                try
                {
                    while (true)
                    {
                        datas.Add(datReader.ReadByte());
                    }
                }
                catch (EndOfStreamException) { }

                EncryptionTool.TEAEncryptTool.Decrypt (datas);
                
                // Fewer than ten bytes, or any mismatch with the marker that
                // FormatEncryptFileDatas writes first, is rejected with a message and false.
                if (datas.Count < 10 || datas[0] != 0xff || datas[1] != 0xff
                    || datas[2] != 0xa5 || datas[3] != 0xa5
                    || datas[4] != 0x5a || datas[5] != 0x5a
                    || datas[6] != 0x55 || datas[7] != 0xaa
                    || datas[8] != 0xaa || datas[9] != 0x55)
                {
                    Global.ShowMessage("错误的ECFG文件");
                    return false;
                }
                // Clear followed by AddRange replaces the previous contents rather than appending
                // to them.
                Global.mcu.EcfgDatas.Clear();
                Global.mcu.EcfgDatas.AddRange(datas);
                datReader.Close();
            }
            return true;
        }
        /// <summary>
        /// Plain saving does nothing; SaveEncryptFile is the writing path.
        /// </summary>
        public void SaveFile() { }
        public void SaveEncryptFile(UInt32 writerID, UInt32 writerCount)
        {
            EncryptionTool.TEAEncryptTool.Encrypt (FormatEncryptFileDatas (writerID, writerCount), _fileName);

        }

        private List<byte> FormatEncryptFileDatas (UInt32 writerID, UInt32 writerCount)
        {
            int i = 0;
            int j = 0;
            int offset = 0;
            int number = 0;
            // The buffer must hold at least 62 bytes, since the parameter block indexes up to 61
            // directly. It serves first for the opening 26 bytes, then is refilled for the
            // parameter block.
            byte[] tmpDatas = new byte[Global.MAX_OUTPUT_DATA_LEN ];
            List<byte> datas = new List<byte>();

            // Runs before any of Global's CRC and checksum fields are read below.
            Global .GetAllCRC ();

            // Cut to 16 bits, so every later write of bits 16-31 of the count writes zeros.
            writerCount = writerCount & 0xffff;

            //生成时间戳（秒）
            long timestamp = (DateTime.Now.Ticks - 621356256000000000) / 10000;
            // The tick difference divided by 10000 and then by 1000 gives whole seconds since the
            // instant the constant marks. Only its low 32 bits are stored, low byte first.
            timestamp /= 1000;

            //生成随机数种子
            RNGCryptoServiceProvider csp = new RNGCryptoServiceProvider();
            byte[] seedRandom = new byte[4];
            csp.GetBytes(seedRandom);

            // These ten bytes must stay in step with the marker check in ReadDatas.
            j = 0;
            tmpDatas[j++] = 0xff;
            tmpDatas[j++] = 0xff;
            tmpDatas[j++] = 0xa5;
            tmpDatas[j++] = 0xa5;
            tmpDatas[j++] = 0x5a;
            tmpDatas[j++] = 0x5a;
            tmpDatas[j++] = 0x55;
            tmpDatas[j++] = 0xaa;
            tmpDatas[j++] = 0xaa;
            tmpDatas[j++] = 0x55; 

            tmpDatas[j++] = (byte)(timestamp & 0xff);
            tmpDatas[j++] = (byte)((timestamp >> 8) & 0xff);
            tmpDatas[j++] = (byte)((timestamp >> 16) & 0xff);
            tmpDatas[j++] = (byte)((timestamp >> 24) & 0xff);

            // The 16-bit writer count is split around the four random seed bytes: low byte at
            // index 14, high byte at index 19, with the writer ID at 20-23 and 0xFF at 24-25.
            tmpDatas[j++] = (byte)(writerCount & 0xffu);
            tmpDatas[j++] = seedRandom[0];
            tmpDatas[j++] = seedRandom[1];
            tmpDatas[j++] = seedRandom[2];
            tmpDatas[j++] = seedRandom[3];

            tmpDatas[j++] = (byte)((writerCount >> 8) & 0xffu);
            tmpDatas[j++] = (byte)(writerID & 0xff);
            tmpDatas[j++] = (byte)((writerID >> 8) & 0xff);
            tmpDatas[j++] = (byte)((writerID >> 16) & 0xff);
            tmpDatas[j++] = (byte)((writerID >> 24) & 0xff);

            tmpDatas[j++] = 0xff;
            tmpDatas[j++] = 0xff;
            
            
            datas.AddRange(tmpDatas.Take(26));
            offset += 26;

            
            // The name is stored reversed and followed by its length, so "AB" is written as 'B',
            // 'A', 2.
            byte[] name = Encoding.ASCII.GetBytes(Global.mcu.Name).Reverse().ToArray();

            // Sizes the tail so the block comes out at exactly 512 bytes: 26 header bytes, random
            // filler up to 512 - tailLength, then the name, its length byte, 7 writer bytes and 8
            // CRC and checksum bytes. With an 8-character name, tailLength is 24 and the filler
            // covers indices 26 to 487.
            int tailLength = name.Length + 1/*芯片名字长度*/ +
                      7/*写器信息长度*/ + 8 /*CRC等*/;

            seedRandom = new byte[512];
            csp.GetBytes(seedRandom);
            // Each filler byte comes from the same index of the fresh 512-byte random buffer, so
            // index 26 of the block gets seedRandom[26].
            for (; offset < (512 - tailLength); offset++)
            {
                datas.Add(seedRandom[offset]);
            }

            for (i = 0; i < name.Length; i++)
            {
                datas.Add(name[i]);
            }
            datas.Add((byte)name.Length);

            //PC写器类型，1字节
            datas.Add((byte)((int)Global.TarWriterType & 0xff));
            ////写器计数器，2字节
            datas.Add((byte)(writerCount & 0xff));
            datas.Add((byte)((writerCount >> 8) & 0xff));
            //写器ID，4字节
            datas.Add((byte)(writerID & 0xff));
            datas.Add((byte)((writerID >> 8) & 0xff));
            datas.Add((byte)((writerID >> 16) & 0xff));
            datas.Add((byte)((writerID >> 24) & 0xff));
            //所有产品crc16值，每个2字节
            datas.Add((byte)(Global.CodeCrc16 &0xff));
            datas.Add((byte)((Global.CodeCrc16 >> 8) &0xff));
            datas.Add((byte)(Global.ConfigCrc16 & 0xff));
            datas.Add((byte)((Global.ConfigCrc16 >> 8) & 0xff));
            datas.Add((byte)(Global.EECrc16 & 0xff));
            datas.Add((byte)((Global.EECrc16 >> 8) &0xff));
            //checksum, 2字节
            datas.Add((byte)(Global.checkSum & 0xff));
            datas.Add((byte)((Global.checkSum >> 8) & 0xff));  

            // The parameter block is built from index 0 of the reused buffer. Bytes 0 and 1 (0x3E
            // and the command byte) are left out of both the CRC and the output; only bytes 2 to
            // 61 are written.
            offset = 0;
            tmpDatas[offset++] = 0x3e;
            tmpDatas[offset++] = Global.CMD_DOWNLOAD_OPTION1;
            tmpDatas[offset++] = (byte)(Global .mcu .Series & 0xff);
            tmpDatas[offset++] = (byte)(Global .mcu .Series >> 8 & 0xff);
            tmpDatas[offset++] = (byte)(Global.mcu.Type & 0xff);
            tmpDatas[offset++] = (byte)(Global.mcu.Type >> 8 & 0xff);
            
            //第一次数据检验用到的参数
            i = Global.mcu.RomDatas.Count;
            // ROM size takes three bytes, and config length and EEPROM count take two each. Bits
            // 16-23 of the EEPROM count follow further on, ahead of a fixed 1.
            j = Global.mcu.CfgDataProcessor.GetConfigByteLength();
            tmpDatas[offset++] = (byte)(i & 0xff);
            tmpDatas[offset++] = (byte)((i >> 8) & 0xff);
            tmpDatas[offset++] = (byte)((i >> 16) & 0xff);
            tmpDatas[offset++] = (byte)(j & 0xff);
            tmpDatas[offset++] = (byte)((j >> 8) & 0xff);
            j = Global.mcu.EeDatas.Count;
            tmpDatas[offset++] = (byte)(j & 0xff);
            tmpDatas[offset++] = (byte)((j >> 8) & 0xff);

            //数据检验用到的参数
            tmpDatas[offset++] = (byte)(writerCount & 0xff);
            tmpDatas[offset++] = (byte)((writerCount >> 8) & 0xff);
            tmpDatas[offset++] = (byte)((writerCount >> 16) & 0xff);
            tmpDatas[offset++] = (byte)((writerCount >> 24) & 0xff);
            tmpDatas[offset++] = (byte)(Global .CodeCrc16 & 0xff);
            tmpDatas[offset++] = (byte)((Global.CodeCrc16 >> 8) & 0xff);
            tmpDatas[offset++] = (byte)(Global.ConfigCrc16 & 0xff);
            tmpDatas[offset++] = (byte)((Global.ConfigCrc16 >> 8) & 0xff);
            tmpDatas[offset++] = (byte)(Global.EECrc16 & 0xff);
            tmpDatas[offset++] = (byte)((Global.EECrc16 >> 8) & 0xff);

            //OTP加密
            j = Global .mcu .EeDatas.Count;
            tmpDatas[offset++] = (byte)((j >> 16) & 0xff);
            tmpDatas[offset++] = 1;

            //BootRom数量
            i = Global.mcu.BootRomDatas.Count;
            tmpDatas[offset++] = (byte)(i & 0xff);
            tmpDatas[offset++] = (byte)((i & 0xff00) >> 8);

            //OfflineOption
            tmpDatas[offset++] = Global.OfflineOption0;

            //滚动码
            for (i = 0; i < 4; i++)
            {
                // Four rolling-code address slots of three bytes each, low byte first; slots
                // beyond the address list are zero.
                if (i < Global.mcu.RcodeDatas.Address.Count)
                {
                    tmpDatas[offset++] = (byte)(Global.mcu.RcodeDatas.Address[i] & 0xff);
                    tmpDatas[offset++] = (byte)((Global.mcu.RcodeDatas.Address[i] >> 8) & 0xff);
                    tmpDatas[offset++] = (byte)((Global.mcu.RcodeDatas.Address[i] >> 16) & 0xff);
                }
                else
                {
                    tmpDatas[offset++] = 0;
                    tmpDatas[offset++] = 0;
                    tmpDatas[offset++] = 0;
                }
            }
            foreach (byte b in Global.mcu.RcodeDatas.Datas)
            {
                tmpDatas[offset++] = b;
            }
            // Pads the rolling-code values to four bytes with zeros.
            for (i = Global.mcu.RcodeDatas.Datas.Count; i < 4; i++)
            {
                tmpDatas[offset++] = 0;
            }
            tmpDatas[offset++] = Global.mcu.RcodeDatas.Step;
            // The length byte is 0 when rolling code is disabled, Length when Position is 0, and
            // Length + 4 otherwise, so Length 2 with Position 1 gives 6.
            if (Global.mcu.RcodeDatas.Enable)
            {
                if (Global.mcu.RcodeDatas.Position == 0)
                {
                    tmpDatas[offset++] = (byte)Global.mcu.RcodeDatas.Length;
                }
                else
                {
                    tmpDatas[offset++] = (byte)(Global.mcu.RcodeDatas.Length + 4);
                }
            }
            else
            {
                tmpDatas[offset++] = 0;
            }
            tmpDatas[offset++] = Global.OfflineOption1;

            //BootLoader offset
            i = Global.mcu.OriginRomSize - Global.mcu.RomSize;
            // Difference between the chip's original and current ROM sizes, keeping the low 16
            // bits.
            tmpDatas[offset++] = (byte)(i & 0xff);
            tmpDatas[offset++] = (byte)((i & 0xff00) >> 8);

            //CoderVerify
            i = Global.VerifyCodeCRC16;
            tmpDatas[offset++] = (byte)(i & 0xff);
            tmpDatas[offset++] = (byte)((i & 0xff00) >> 8);
            i = Global.VerifyBootCRC16;
            tmpDatas[offset++] = (byte)(i & 0xff);
            tmpDatas[offset++] = (byte)((i & 0xff00) >> 8);
            i = Global.VerifyDataCRC16;
            tmpDatas[offset++] = (byte)(i & 0xff);
            tmpDatas[offset++] = (byte)((i & 0xff00) >> 8);
            i = Global.checkSum;
            tmpDatas[offset++] = (byte)(i & 0xff);
            tmpDatas[offset++] = (byte)((i & 0xff00) >> 8);

            // With at most four rolling-code values, offset reaches 57 here, so only byte 57 is
            // padded with 0xFF.
            for (i = offset; i < 58; i++)
            {
                tmpDatas[i] = 0xff;
            }

            // The CRC32 covers bytes 2 to 57 (56 bytes) and is stored low byte first at 58-61.
            UInt32 crc = Global .GetCRC32(tmpDatas.Skip (2).Take(58 - 2).ToArray());
            tmpDatas[58] = (byte)(crc & 0xff);
            tmpDatas[59] = (byte)((crc >> 8) & 0xff);
            tmpDatas[60] = (byte)((crc >> 16) & 0xff);
            tmpDatas[61] = (byte)((crc >> 24) & 0xff);

            // Sixty bytes plus four 0xFF bytes make the 64-byte parameter block.
            datas.AddRange(tmpDatas.Skip(2).Take(62 - 2));
            datas.Add(0xff);
            datas.Add(0xff);
            datas.Add(0xff);
            datas.Add(0xff);
            
            for (i = 0; i < Global.mcu.RomDatas.Count; i++)
            {
                datas.Add(Global.mcu.RomDatas[i]);
            }
            number = Global.mcu.RomDatas.Count;
            // Each region is padded with 0xFF to the next multiple of eight, so a 1000-byte ROM
            // gets no padding and a 1001-byte ROM gets seven bytes. Boot ROM and EEPROM are
            // included only when non-empty; config is always written.
            while (number % 8 != 0)
            {
                number++;
                datas.Add(0xff);
            }

            if (Global.mcu.BootRomDatas.Count > 0)
            {
                for (i = 0; i < Global.mcu.BootRomDatas.Count; i++)
                {
                    datas.Add(Global.mcu.BootRomDatas[i]);
                }
                number = Global.mcu.BootRomDatas.Count;
                while (number % 8 != 0)
                {
                    number++;
                    datas.Add(0xff);
                }
            }
            List<byte> configBytes = Global.mcu.CfgDataProcessor.GetConfigByteDatas();
            for (i = 0; i < configBytes.Count; i++)
            {
                datas.Add(configBytes[i]);
            }
            number = configBytes.Count;
            while (number % 8 != 0)
            {
                number++;
                datas.Add(0xff);
            }

            if (Global.mcu.EeDatas.Count > 0)
            {
                for (i = 0; i < Global.mcu.EeDatas.Count; i++)
                {
                    datas.Add(Global.mcu.EeDatas[i]);
                }
                number = Global.mcu.EeDatas.Count;
                while (number % 8 != 0)
                {
                    number++;
                    datas.Add(0xff);
                }
            }

            return datas;
        }

        private void SetDataSize(int dataSize, List<byte> datas)
        {
            for (int i = 0; i < DataSizeLength; i++)
            {
                datas.Add((byte)((dataSize >> (i * 8)) & 0xff));
            }
        }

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
