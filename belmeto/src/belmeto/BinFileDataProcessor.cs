/*
 * Holds the bytes of a raw binary image file and hands them out as byte providers for the memory
 * regions on Global.mcu. ReadDatas appends every byte of the file to _datas, and SaveFile writes
 * _datas back to the same file name, so the constructor that takes a list is how bytes not read
 * from disk get saved. Each region property copies _datas, from its start, into the matching list
 * on Global.mcu, so reading a property changes that shared state and every region receives the
 * same leading bytes.
 */
using System.Collections.Generic;
using System.Linq;
using System.IO;

using CMS.Forms;

namespace belmeto
{
    public class BinFileDataProcessor : IFileDataProcessor
    {
        #region 新定义
        /// <summary>
        /// 二进制文件中读取的数据
        /// </summary>
        private List<byte> _datas = new List<byte>();

        private string _fileName = string.Empty;
        #endregion
        public BinFileDataProcessor(string fileName)
        {
            this._fileName = fileName;
        }

        /// <summary>
        /// Copies the given bytes into the list this instance owns, so later changes to the
        /// caller's list do not reach _datas.
        /// </summary>
        public BinFileDataProcessor(string fileName, List<byte> datas)
        {
            this._fileName = fileName;
            this._datas.Clear();
            this._datas.AddRange(datas);
        }

        /// <summary>
        /// 文件名
        /// </summary>
        public string FileName
        {
            get
            {
                return this._fileName;
            }
        }

        /// <summary>
        /// ROM区域字节流
        /// </summary>
        public DynamicByteProvider RomByteProvider
        {
            get
            {
                // Copies only as many bytes as both lists hold: with 4 ROM bytes and 2 file bytes,
                // entries 0 and 1 are replaced and entries 2 and 3 keep their old values.
                for (int i = 0; i < Global.mcu.RomDatas.Count && i < _datas.Count; i++)
                {
                    Global.mcu.RomDatas[i] = this._datas[i];
                }
                return new DynamicByteProvider(Global.mcu.RomDatas);
            }
        }

        /// <summary>
        /// BOOTROM区域字节流
        /// </summary>
        public DynamicByteProvider BootRomByteProvider
        {
            get
            {
                // A region whose list is empty gets null instead of a provider, so callers must
                // check for it; the EEPROM property below behaves the same way.
                if (Global.mcu.BootRomDatas.Count > 0)
                {
                    for (int i = 0; i < Global.mcu.BootRomDatas.Count && i < _datas.Count; i++)
                    {
                        Global.mcu.BootRomDatas[i] = this._datas[i];
                    }
                    return new DynamicByteProvider(Global.mcu.BootRomDatas);
                }

                return null;
            }
        }
        /// <summary>
        /// EEPROM区域字节流
        /// </summary>
        public DynamicByteProvider EepromByteProvider
        {
            get
            {
                if (Global.mcu.EeDatas.Count > 0)
                {
                    for (int i = 0; i < Global.mcu.EeDatas.Count && i < _datas.Count; i++)
                    {
                        Global.mcu.EeDatas[i] = this._datas[i];
                    }
                    return new DynamicByteProvider(Global.mcu.EeDatas);
                }

                return null;
                
            }
        }

        public bool ReadDatas()
        {
            BinaryReader br = new BinaryReader(new FileStream(_fileName, FileMode.Open, FileAccess.Read));
            try
            {
                // ReadByte throws EndOfStreamException at the end of the file, and that exception
                // is the loop's only exit; the catch below swallows it. Bytes are added after
                // anything _datas already holds.
                while (true)
                {
                    this._datas.Add(br.ReadByte());
                }
            }
            catch (System.IO.EndOfStreamException)
            {
            }
            finally
            {
                // Closing the BinaryReader also closes the FileStream it wraps.
                br.Close();
            }

            return true;
        }

        public void SaveFile()
        {
            // FileMode.Create truncates an existing file, so afterwards the file holds exactly the
            // bytes in _datas.
            BinaryWriter bw = new BinaryWriter(new FileStream(_fileName, FileMode.Create, FileAccess.Write));
            try
            {
                bw.Write(_datas.ToArray());
            }
            catch (System.IO.EndOfStreamException)
            {
            }
            finally
            {
                bw.Close();
            }
        }
    }
}
