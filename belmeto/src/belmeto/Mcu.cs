/*
 * Holds one chip's description and its in-memory code space (ROM), boot area and EEPROM images,
 * and hands configuration-word work to a ConfigDataProcessor. GetMcuBaseInfo must run first: it
 * reads the chip's row through SQLiteHelper, fills the size, pin and architecture fields, sets
 * McuType, and initializes the processor, which supplies HexMcu. InitDatas then takes the ROM and
 * boot sizes from the current config table and fills each buffer with the HexMcu pattern. The
 * Fill, Set and resize methods change the buffers afterwards, and the public Fill methods and
 * UpdateBootRomSize report changes through DelegateCollection.OnLoadHexByteProvider.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;

namespace belmeto
{
    /// <summary>
    /// Clone serializes the whole object graph with BinaryFormatter, so every object reachable from
    /// these fields must be serializable as well, or Clone throws.
    /// </summary>
    [Serializable]
    public class Mcu
    {
        /// <summary>
        /// Owns the configuration words and the current config table that InitDatas,
        /// UpdateBootRomSize and the SetConfigDatas overloads read. SetMcuType passes McuType on to
        /// it.
        /// </summary>
        private ConfigDataProcessor           _cfgDataProcessor;
        /// <summary>
        /// For CMSCore each ROM location takes two bytes, low byte first, so Count is RomSize * 2.
        /// For other types it takes one byte, so Count equals RomSize.
        /// </summary>
        private List<byte>                    _romDatas;
        public  List<byte>  RomDatas    { get { return _romDatas; } }
        /// <summary>
        /// Each EEPROM location takes two bytes when EEBitNum is 9 to 16 and one byte otherwise.
        /// </summary>
        private List<byte>                    _eeDatas;
        public  List<byte>  EeDatas     { get { return _eeDatas; } }
        /// <summary>
        /// Uses the same byte layout as the ROM buffer, but its size comes from BootRomSize.
        /// </summary>
        private List<byte>                    _bootRomDatas;
        public  List<byte>  BootRomDatas{ get { return _bootRomDatas; } }
        public  ConfigDataProcessor         CfgDataProcessor{ get { return _cfgDataProcessor; } }

        /// <summary>
        /// Stays at 31 unless a VDDTYPE column overwrites it. ResetMcuInfo does not reset it.
        /// </summary>
        public  byte VDDType     = 31;
        public  RollingCodeDataBase RcodeDatas = new RollingCodeDataBase();
        /// <summary>
        /// GetPinNumber fills this with four pins in the order VCC, GND, DAT, CLK. It holds four
        /// zeros when the pin set is rejected.
        /// </summary>
        private List<byte> _proPin;
        public  List<byte> ProPin { get { return _proPin; } }
        public  List<byte> EcfgDatas;
        public  byte EEBitNum;
        /// <summary>
        /// OriginRomSize is the size read from the database. RomSize can be smaller once InitDatas
        /// or UpdateBootRomSize subtracts a boot area.
        /// </summary>
        public  int OriginRomSize;
        public  int RomSize;
        public  int EepromSize;
        public  int BootRomSize;
        /// <summary>
        /// EE_START_ADDR and ROM_START_ADDR are parsed as hexadecimal text.
        /// </summary>
        public  int EEStartAddr;
        public  int RomStartAddr;
        public  byte PinNum;
        public  byte PinVCC;
        public  byte PinGND;
        public  byte PinDAT;
        public  byte PinCLK;
        public  McuSeriesType McuType          { get; private set; }
        public  string Name                    { get; set; }
        public  string McuConfigSeries;
        public  string McuArch;
        public  string McuCrafts;
        public  byte CRCType;

        //拓展基本信息
        public  int HexMcu       { get; private set; }
        /// <summary>
        /// Parsed from MCU_TYPE as hexadecimal, so "1A" gives 26.
        /// </summary>
        public  int Type         { get; private set; }
        public  int Series       { get; private set; }

        /// <summary>
        /// McuType starts as CMSCore until SetMcuType runs, so the fill methods use two bytes per
        /// location before any chip is loaded.
        /// </summary>
        public Mcu()
        {
            _romDatas = new List<byte>();
            _eeDatas = new List<byte>();
            _bootRomDatas = new List<byte>();
            _proPin = new List<byte>();
            EcfgDatas = new List<byte>();
            McuType      = McuSeriesType.CMSCore;
            _cfgDataProcessor = new ConfigDataProcessor();
        }

        /// <summary>
        /// 深拷贝
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            // The stream is rewound to position 0 before Deserialize, because Serialize leaves it
            // at the end.
            BinaryFormatter f = new BinaryFormatter();
            MemoryStream ms = new MemoryStream();
            f.Serialize(ms, this);
            ms.Position = 0;
            return f.Deserialize(ms);
        }

        #region 一、单片机基本信息操作

        //读取库内选中单片机基本信息
        public bool GetMcuBaseInfo(string mcuName)
        {
            // With no table names, false is returned and no field is changed.
            if (Global.McuDbTableNames.Count == 0)
            {
                return false;
            }

            bool selSuccess = false;
            foreach (string tableName in Global.McuDbTableNames)
            {
                StringBuilder sql = new StringBuilder();
                // Doubling each single quote keeps the name inside the SQL string literal. A null
                // name is formatted as an empty string, so the query matches MCU_NAME = ''.
                string safeMcuName = mcuName == null ? null : mcuName.Replace("'", "''");
                sql.AppendFormat("SELECT m.*, s.* FROM {0} AS m INNER JOIN TABLE_SERIES AS s WHERE m.MCU_SERIES = s.ID AND m.MCU_NAME = '{1}'", tableName, safeMcuName);
                // SQLiteExe returns true only when at least one row came back. The first table
                // that matches wins, and the break stops the search.
                if (SQLiteHelper.Instance.SQLiteExe(sql.ToString()))
                {
                    // Clears the fields ResetMcuInfo covers, so a column that is missing for this
                    // chip does not leave the previous chip's value. Fields it does not cover,
                    // such as VDDType, CRCType and RomStartAddr, keep their old values.
                    ResetMcuInfo();
                    Name = mcuName;
                    // SQLiteHelper stores results by column, so QueryResult[i][0] is the first
                    // row's value for ColumnNames[i]. Any other rows and unlisted columns are
                    // ignored.
                    for (int i = 0; i < SQLiteHelper.Instance.ColumnNames.Count; i++)
                    {
                        switch (SQLiteHelper.Instance.ColumnNames[i])
                        {
                            case "MCU_TYPE":
                                // Convert throws on text that is not valid hexadecimal, and the
                                // exception leaves this method.
                                Type = Convert.ToInt32(SQLiteHelper.Instance.QueryResult[i][0], 16);
                                break;
                            case "MCU_SERIES":
                                Series = Convert.ToInt32(SQLiteHelper.Instance.QueryResult[i][0]);
                                break;
                            case "MCU_PINNUM":
                                PinNum = Convert.ToByte(SQLiteHelper.Instance.QueryResult[i][0]);
                                break;
                            case "MCU_PINVCC":
                                PinVCC = Convert.ToByte(SQLiteHelper.Instance.QueryResult[i][0]);
                                break;
                            case "MCU_PINGND":
                                PinGND = Convert.ToByte(SQLiteHelper.Instance.QueryResult[i][0]);
                                break;
                            case "MCU_PINDAT":
                                PinDAT = Convert.ToByte(SQLiteHelper.Instance.QueryResult[i][0]);
                                break;
                            case "MCU_PINCLK":
                                PinCLK = Convert.ToByte(SQLiteHelper.Instance.QueryResult[i][0]);
                                break;
                            case "MCU_ROM_SIZE":
                                OriginRomSize = Convert.ToInt32(SQLiteHelper.Instance.QueryResult[i][0]);
                                // RomSize starts equal to the database size. InitDatas later
                                // subtracts any boot area from it.
                                RomSize = OriginRomSize;
                                break;
                            case "MCU_EEPROM_SIZE":
                                EepromSize = Convert.ToInt32(SQLiteHelper.Instance.QueryResult[i][0]);
                                break;
                            case "NAME":
                                McuConfigSeries = Convert.ToString(SQLiteHelper.Instance.QueryResult[i][0]);
                                break;
                            case "ARCH":
                                McuArch = Convert.ToString(SQLiteHelper.Instance.QueryResult[i][0]);
                                break;
                            case "CRAFTS":
                                McuCrafts = Convert.ToString(SQLiteHelper.Instance.QueryResult[i][0]);
                                break;
                            case "EEBITNUM":
                                EEBitNum = Convert.ToByte(SQLiteHelper.Instance.QueryResult[i][0]);
                                break;
                            case "VDDTYPE":
                                VDDType = Convert.ToByte(SQLiteHelper.Instance.QueryResult[i][0]);
                                break;
                            case "CRCTYPE":
                                CRCType = Convert.ToByte(SQLiteHelper.Instance.QueryResult[i][0]);
                                break;
                            case "EE_START_ADDR":
                                EEStartAddr = Convert.ToInt32(SQLiteHelper.Instance.QueryResult[i][0], 16);
                                break;
                            case "ROM_START_ADDR": 
                                RomStartAddr = Convert.ToInt32(SQLiteHelper.Instance.QueryResult[i][0], 16);
                                break;
                        }
                    }

                    // Both calls must follow the loop, because they read the pin fields and
                    // McuArch it has just filled.
                    GetPinNumber();
                    SetMcuType(McuArch);
                    selSuccess = true;
                    break;
                }
            }

            // The config processor is tried with the chip name first. If that fails, it is tried
            // with McuConfigSeries, which at this point holds the series NAME column.
            if (selSuccess)
            {
                if ((selSuccess = _cfgDataProcessor.Initial(mcuName)))
                {
                    // After a direct match, McuConfigSeries is replaced by the chip name itself.
                    McuConfigSeries = mcuName;
                }
                else
                {
                    if (_cfgDataProcessor.Initial(McuConfigSeries))
                    {
                        selSuccess = _cfgDataProcessor.Initial(McuConfigSeries);
                    }
                }
                if (selSuccess) 
                { 
                    // HexMcu is the blank value. The Init methods fill with it, the IsDefault
                    // methods compare against it, and the random fills mask with it.
                    HexMcu = _cfgDataProcessor.DefautValue;
                }
            }

            return selSuccess;
        }

        /// <summary>
        /// 根据当前单片机信息初始化数据
        /// </summary>
        public void InitDatas()
        {
            // Must come first, because it rebuilds CurCfgDataTable, which the loop below reads.
            InitConfigDatas();
            foreach (CurrentConfigData curConfigData in CfgDataProcessor.CurCfgDataTable)
            {
                if (curConfigData.ValidBootArea)
                {
                    // The first entry with ValidBootArea sets the sizes. For example,
                    // OriginRomSize 4096 and RomDifSize 512 give RomSize 3584. With no such entry,
                    // RomSize and BootRomSize keep their current values.
                    RomSize = OriginRomSize - curConfigData.RomDifSize;
                    BootRomSize = curConfigData.BootRomSize;
                    break;
                }
            }
            // The buffers are rebuilt only after the sizes are final, because each Init method
            // loops over RomSize, BootRomSize or EepromSize.
            InitRomDatas();
            InitBootRomDatas();
            InitEeDatas();
        }

        public void UpdateBootRomSize()
        {
            // A value of -1 means no config entry has ValidBootArea, and that size is left
            // unchanged.
            int realRomSize = -1, realBootRomSize = -1;
            bool isSizeChanged = false;
            // Reads the table and OriginRomSize from Global.mcu rather than from this instance,
            // then resizes this instance's buffers.
            foreach (CurrentConfigData curConfigData in Global.mcu.CfgDataProcessor.CurCfgDataTable)
            {
                if (curConfigData.ValidBootArea)
                {
                    realRomSize = Global.mcu.OriginRomSize - curConfigData.RomDifSize;
                    realBootRomSize = curConfigData.BootRomSize;
                    break;
                }
            }
            if (realRomSize != -1)
            {
                if (realRomSize != RomSize)
                {
                    SetRomDatas(realRomSize);
                    isSizeChanged = true;
                }
            }
            if (realBootRomSize != -1)
            {
                if (realBootRomSize != BootRomSize)
                {
                    SetBootRomDatas(realBootRomSize);
                    isSizeChanged = true;
                }
            }
            if (isSizeChanged)
            {
                // Both views are reloaded even when only one of the two sizes changed.
                DelegateCollection.OnLoadHexByteProvider(DataType.Rom);
                DelegateCollection.OnLoadHexByteProvider(DataType.BootRom);
            }
        }

        /// <summary>
        /// 根据当前代码空间信息初始化代码空间数据
        /// </summary>
        public void InitRomDatas()
        {
            // For example, HexMcu 0x3FFF on CMSCore with RomSize 2 gives the bytes FF 3F FF 3F. On
            // other types the high byte is not stored.
            _romDatas.Clear();
            for (int i = 0; i < RomSize; i++)
            {
                _romDatas.Add((byte)(HexMcu & 0xff));
                if (McuType == McuSeriesType.CMSCore)
                {
                    _romDatas.Add((byte)(HexMcu >> 8));
                }
            }
        }

        /// <summary>
        /// 根据当前Boot信息初始化Boot空间数据
        /// </summary>
        public void InitBootRomDatas()
        {
            _bootRomDatas.Clear();
            for (int i = 0; i < BootRomSize; i++)
            {
                _bootRomDatas.Add((byte)(HexMcu & 0xff));
                if (McuType == McuSeriesType.CMSCore)
                {
                    _bootRomDatas.Add((byte)(HexMcu >> 8));
                }
            }
        }
        /// <summary>
        /// 根据当前EEPROM信息初始化EEPROM空间数据
        /// </summary>
        public void InitEeDatas()
        {
            _eeDatas.Clear();
            for (int i = 0; i < EepromSize; i++)
            {
                _eeDatas.Add((byte)(HexMcu & 0xff));
                // An EEBitNum above 16 falls back to one byte per location, the same as 8 or less.
                if(EEBitNum > 8 && EEBitNum <=16)
                {
                    _eeDatas.Add((byte)(HexMcu >> 8));
                }
            }
        }

        /// <summary>
        /// 初始化配置字
        /// </summary>
        public void InitConfigDatas()
        {
            // Defaults are written first, so the current table is built from them.
            _cfgDataProcessor.SetDefaultConfigDatas();
            _cfgDataProcessor.InitialCurrentConfigDataTable();
        }

        /// <summary>
        /// 重置配置字
        /// </summary>
        public void ResetConfigDatas()
        {
            // The current table is rebuilt after the reset so it matches the new config words.
            _cfgDataProcessor.ResetConfigDatas();
            _cfgDataProcessor.InitialCurrentConfigDataTable();
        }

        /// <summary>
        /// 设置配置字
        /// </summary>
        public void SetConfigDatas(List<byte> datas, int offset = 0)
        {
            _cfgDataProcessor.SetConfigDatas(datas, offset);
            // The current table is rebuilt so views and conflict checks see the new words.
            _cfgDataProcessor.InitialCurrentConfigDataTable();
        }

        /// <summary>
        /// Radio-button change: the chosen attribute is written to the item, then the table is
        /// updated. realSelIndex receives the index the table reports. The return value is
        /// IsExistConflict's result.
        /// </summary>
        public int SetConfigDatas(string cfgId, int cfgIndex, int attrIndex, ref int realSelIndex)
        {
            ConfigDataBase cfgItem = _cfgDataProcessor.GetCurConfigDataBase(cfgId);
            _cfgDataProcessor.SetConfigDatas(attrIndex, cfgItem, null);
            realSelIndex = _cfgDataProcessor.UpdateCurCfgDataTableOnRadioSelChanged(cfgIndex, cfgItem);
            return _cfgDataProcessor.IsExistConflict();
        }

        /// <summary>
        /// Check-box change. realCheckState receives the state the table reports after the update,
        /// which is not necessarily isChecked.
        /// </summary>
        public int SetConfigDatas(string cfgId, int cfgIndex, int attrIndex, bool isChecked, ref bool realCheckState)
        {
            ConfigDataBase cfgItem = _cfgDataProcessor.GetCurConfigDataBase(cfgId);
            _cfgDataProcessor.SetConfigDatas(attrIndex, isChecked, cfgItem);
            realCheckState = _cfgDataProcessor.UpdateCurCfgDataTableOnCheckChanged(cfgIndex, attrIndex, cfgItem);
            return _cfgDataProcessor.IsExistConflict();
        }

        /// <summary>
        /// Text-box change: the raw bytes for cfgId are written, then the table is refreshed from
        /// the same bytes.
        /// </summary>
        public int SetConfigDatas(string cfgId, List<byte> datas)
        {
            _cfgDataProcessor.SetConfigDatas(cfgId, datas);
            _cfgDataProcessor.UpdateCurCfgDataTableOnTextBoxChanged(cfgId, datas);
            return _cfgDataProcessor.IsExistConflict();
        }

        #endregion

        #region 二、芯片数据操作

        /// <summary>
        /// 使用0xFF填充代码空间、EEPROM空间、和Boot空间
        /// </summary>
        public void FillWithFF()
        {
            // Refills with the HexMcu pattern through the Init methods, so the byte written is
            // HexMcu's low byte. The buffer sizes are recomputed from RomSize, EepromSize and
            // BootRomSize, and each area's view is reloaded right after that area is refilled.
            InitRomDatas();
            DelegateCollection.OnLoadHexByteProvider(DataType.Rom);
            InitEeDatas();
            DelegateCollection.OnLoadHexByteProvider(DataType.Eeprom);
            InitBootRomDatas();
            DelegateCollection.OnLoadHexByteProvider(DataType.BootRom);
        }
        /// <summary>
        /// 使用0x00填充代码空间、EEPROM空间、和Boot空间
        /// </summary>
        public void FillWithZero()
        {
            // Only the contents are zeroed. The buffer sizes do not change.
            SetDataZero();
            DelegateCollection.OnLoadHexByteProvider(DataType.Rom);
            SetEEDataZero();
            DelegateCollection.OnLoadHexByteProvider(DataType.Eeprom);
            SetBootRomDataZero();
            DelegateCollection.OnLoadHexByteProvider(DataType.BootRom);
        }

        /// <summary>
        /// 使用随机数填充代码空间、EEPROM空间、和Boot空间
        /// </summary>
        public void FillWithRandom()
        {
            SetRandomRomDatas();
            DelegateCollection.OnLoadHexByteProvider(DataType.Rom);
            SetEEDataRandom();
            DelegateCollection.OnLoadHexByteProvider(DataType.Eeprom);
            SetBootRomDataRandom();
            DelegateCollection.OnLoadHexByteProvider(DataType.BootRom);
        }

        /// <summary>
        /// 使用随机数填充代码空间
        /// </summary>
        private void SetRandomRomDatas()
        {
            int i = 0;
            while (i < RomDatas.Count)
            {
                // Random.Next(HexMcu) returns a value from 0 to HexMcu - 1, and the AND clears any
                // bit not set in HexMcu. For example, HexMcu 0x3FFF gives at most 0x3FFE.
                int nextNum = Global.random.Next(HexMcu) & HexMcu;
                RomDatas[i++] = (byte)(nextNum & 0xff);
                // On CMSCore, one random value fills both bytes of a location, and the index
                // advances twice.
                if (McuType == McuSeriesType.CMSCore)
                {
                    RomDatas[i++] = (byte)((nextNum >> 8) & 0xff);
                }
            }
        }

        /// <summary>
        /// 使用随机数填充EEPROM空间
        /// </summary>
        private void SetEEDataRandom()
        {
            int i = 0;
            while (i < EeDatas.Count)
            {
                // Same scheme as the ROM fill, but the second byte depends on EEBitNum instead of
                // McuType.
                int nextNum = Global.random.Next(HexMcu) & HexMcu;
                EeDatas[i++] = (byte)(nextNum & 0xff);
                if (EEBitNum > 8 && EEBitNum <= 16)
                {
                    EeDatas[i++] = (byte)((nextNum >> 8) & 0xff);
                }
            }
        }

        /// <summary>
        /// 使用随机数填充Boot空间
        /// </summary>
        private void SetBootRomDataRandom()
        {
            int i = 0;
            while (i < BootRomDatas.Count)
            {
                int nextNum = Global.random.Next(HexMcu) & HexMcu;
                BootRomDatas[i++] = (byte)(nextNum & 0xff);
                if (McuType == McuSeriesType.CMSCore)
                {
                    BootRomDatas[i++] = (byte)((nextNum >> 8) & 0xff);
                }
            }
        }

        /// <summary>
        /// 设置代码空间内容
        /// </summary>
        public int SetRomDatas(List<byte> datas, int offset = 0)
        {
            // Copies byte by byte, starting at datas[offset], until either the buffer or the
            // source runs out. The buffer size never changes. For example, 4 buffer bytes, 6
            // source bytes and offset 3 copy 3 bytes and return 3.
            int count = 0;
            for (int i = 0; i < _romDatas.Count; i++)
            {
                if (i + offset >= datas.Count)
                {
                    break;
                }

                _romDatas[i] = datas[i + offset];
                count++;
            }

            return count;
        }

        /// <summary>
        /// 重设代码空间大小
        /// </summary>
        public void SetRomDatas(int newSize)
        {
            // newSize counts locations, not bytes. The shrink branch relies on the buffer holding
            // exactly RomSize locations.
            if (RomSize > newSize)
            {
                if (McuType == McuSeriesType.CMSCore)
                {
                    // For example, CMSCore going from 1024 to 768 locations removes 512 bytes
                    // starting at index 1536.
                    _romDatas.RemoveRange(newSize * 2, (RomSize - newSize) * 2);
                }
                else
                {
                    _romDatas.RemoveRange(newSize, RomSize - newSize);
                }
            }
            else if(RomSize < newSize)
            {
                // Growth appends the HexMcu pattern, so existing contents are kept.
                for (int i = newSize - RomSize, j = 0; j < i; j++)
                {
                    _romDatas.Add((byte)(HexMcu & 0xff));
                    if (McuType == McuSeriesType.CMSCore)
                    {
                        _romDatas.Add((byte)(HexMcu >> 8));
                    }
                }
            }
            // RomSize is updated last, because both branches compute with the old size.
            RomSize = newSize;
        }

        /// <summary>
        /// 设置Boot空间内容
        /// </summary>
        public int SetBootRomDatas(List<byte> datas, int offset = 0)
        {
            // Same copy rule as SetRomDatas, applied to the boot buffer.
            int count = 0;
            for (int i = 0; i < _bootRomDatas.Count; i++)
            {
                if (i + offset >= datas.Count)
                {
                    break;
                }

                _bootRomDatas[i] = datas[i + offset];
                count++;
            }

            return count;
        }
        /// <summary>
        /// 重设Boot空间大小
        /// </summary>
        public void SetBootRomDatas(int newSize)
        {
            // Same resize rule as SetRomDatas(int), with sizes counted in boot locations.
            if (BootRomSize > newSize)
            {
                if (McuType == McuSeriesType.CMSCore)
                {
                    _bootRomDatas.RemoveRange(newSize * 2, (BootRomSize - newSize) * 2);
                }
                else
                {
                    _bootRomDatas.RemoveRange(newSize, BootRomSize - newSize);
                }
            }
            else if (BootRomSize < newSize)
            {
                for (int i = newSize - BootRomSize, j = 0; j < i; j++)
                {
                    _bootRomDatas.Add((byte)(HexMcu & 0xff));
                    if (McuType == McuSeriesType.CMSCore)
                    {
                        _bootRomDatas.Add((byte)(HexMcu >> 8));
                    }
                }
            }
            BootRomSize = newSize;
        }

        /// <summary>
        /// 设置EEPROM内容
        /// </summary>
        public int SetEEDatas(List<byte> datas, int offset = 0)
        {
            // EEPROM bytes are copied as they are. The EEBitNum layout is not checked.
            int count = 0;
            for (int i = 0; i < _eeDatas.Count; i++)
            {
                if (i + offset >= datas.Count)
                {
                    break;
                }

                _eeDatas[i] = datas[i + offset];
                count++;
            }

            return count;
        }

        /// <summary>
        /// 设置代码空间内容
        /// </summary>
        public int SetRomDatas(byte[] datas, int offset = 0)
        {
            // Array overload with the same behavior as the List version.
            int count = 0;
            for (int i = 0; i < _romDatas.Count; i++)
            {
                if (i + offset >= datas.Length)
                {
                    break;
                }

                _romDatas[i] = datas[i + offset];
                count++;
            }

            return count;
        }
        /// <summary>
        /// 设置Boot空间内容
        /// </summary>
        public int SetBootRomDatas(byte[] datas, int offset = 0)
        {
            int count = 0;
            for (int i = 0; i < _bootRomDatas.Count; i++)
            {
                if (i + offset >= datas.Length)
                {
                    break;
                }

                _bootRomDatas[i] = datas[i + offset];
                count++;
            }

            return count;
        }
        /// <summary>
        /// 设置EEPROM空间内容
        /// </summary>
        public int SetEEDatas(byte[] datas, int offset = 0)
        {
            int count = 0;
            for (int i = 0; i < _eeDatas.Count; i++)
            {
                if (i + offset >= datas.Length)
                {
                    break;
                }

                _eeDatas[i] = datas[i + offset];
                count++;
            }

            return count;
        }

        /// <summary>
        ///  判断是否是默认的代码空间
        /// </summary>
        public bool IsDefaultRomDatas()
        {
            // Returns false at the first location that differs from the HexMcu pattern. An empty
            // buffer counts as default.
            int id = 0;
            while (id < _romDatas.Count)
            {
                if (_romDatas[id++] == (byte)(HexMcu & 0xff))
                {
                    if (McuType == McuSeriesType.CMSCore)
                    {
                        if (_romDatas[id++] != (byte)(HexMcu >> 8))
                        {
                            return false;
                        }
                    }
                }
                else
                {
                    return false;
                }
            }

            return true;
        }
        /// <summary>
        /// 判断是否是默认的Boot空间
        /// </summary>
        /// <returns></returns>
        public bool IsDefaultBootRomDatas()
        {
            int id = 0;
            while (id < _bootRomDatas.Count)
            {
                if (_bootRomDatas[id++] == (byte)(HexMcu & 0xff))
                {
                    if (McuType == McuSeriesType.CMSCore)
                    {
                        if (_bootRomDatas[id++] != (byte)(HexMcu >> 8))
                        {
                            return false;
                        }
                    }
                }
                else
                {
                    return false;
                }
            }

            return true;
        }
        /// <summary>
        ///  判断是否是默认的eeprom空间
        /// </summary>
        /// <returns></returns>
        public bool IsDefaultEeDatas()
        {
            // The second byte is compared only when EEBitNum is 9 to 16, matching InitEeDatas.
            int id = 0;
            while (id < _eeDatas.Count)
            {
                if (_eeDatas[id++] == (byte)(HexMcu & 0xff))
                {
                    if (EEBitNum > 8 && EEBitNum <= 16)
                    {
                        if (_eeDatas[id++] != (byte)(HexMcu >> 8))
                        {
                            return false;
                        }
                    }
                }
                else
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        ///  获取校验和
        /// </summary>
        /// <returns></returns>
        public int GetCheckSum()
        {
            // Adds every ROM and boot byte, then each config entry's low byte plus, on CMSCore,
            // the entry shifted right by 8. EEPROM is not included.
            int id = 0;
            int sum = 0;
            for (id = 0; id < _romDatas.Count; id++)
            {
                sum += _romDatas[id] & 0xff;
            }
            for (id = 0; id < _bootRomDatas.Count; id++)
            {
                sum += _bootRomDatas[id] & 0xff;
            }
            for (id = 0; id < _cfgDataProcessor.ConfigDatas.Count; id++)
            {
                sum += (_cfgDataProcessor.ConfigDatas[id] & 0xff);
                if (McuType == McuSeriesType.CMSCore)
                {
                    sum += (_cfgDataProcessor.ConfigDatas[id] >> 8);
                }
            }
            // Only the low 16 bits are kept, so a total of 0x12345 returns 0x2345.
            sum &= 0xffff;
            return sum;
        }

        public ushort GetDataCRC16()
        {
            // The order is ROM bytes, then boot bytes if any, then the processor's config bytes,
            // and the CRC starts from seed 0xffff. Changing this order changes the result.
            List<byte> datas = new List<byte>();
            datas.AddRange(_romDatas);
            if (_bootRomDatas.Count > 0)
                datas.AddRange(_bootRomDatas);
            datas.AddRange(_cfgDataProcessor.GetConfigByteDatas());
            return Global.GetCRC16L_1021_FFFF_0000(0xffff, datas);
        }
        #endregion
        /// <summary>
        /// 格式化单片机四个引脚排号
        /// </summary>
        private void GetPinNumber()
        {
            // A pin number above half of PinNum is shifted up by 40 - PinNum, so the upper row of
            // pins ends at 40. For example, with PinNum 8, VCC 1 stays 1, GND 8 becomes 40, and
            // DAT 5 becomes 37.
            byte[] pinArray = new byte[4];
            bool isPinValid = true;
            pinArray[0] = PinVCC > (PinNum / 2) ? (byte)(40 - PinNum + PinVCC) : PinVCC;
            pinArray[1] = PinGND > (PinNum / 2) ? (byte)(40 - PinNum + PinGND) : PinGND;
            pinArray[2] = PinDAT > (PinNum / 2) ? (byte)(40 - PinNum + PinDAT) : PinDAT;
            pinArray[3] = PinCLK > (PinNum / 2) ? (byte)(40 - PinNum + PinCLK) : PinCLK;
            for (int i = 0; i < 4; i++)
            {
                // A pin of 0, a pin above 40, or two equal pins rejects the whole set.
                if(pinArray[i] == 0 || pinArray[i] > 40)
                {
                    isPinValid = false;
                }
                for (int j = i + 1; j < 4; j++)
                {
                    if (pinArray[i] == pinArray[j])
                    {
                        isPinValid = false;
                    }
                }
            }

            // A rejected set is stored as four zeros, not dropped, so ProPin always holds four
            // entries after this runs.
            if (!isPinValid)
            {
                for (int i = 0; i < 4; i++)
                {
                    pinArray[i] = 0;
                }
            }

            _proPin.Clear();
            _proPin.AddRange(pinArray);
        }
        /// <summary>
        /// 设置芯片数据为0
        /// </summary>
        private void SetDataZero()
        {
            for (int i = 0; i < RomDatas.Count; i++)
            {
                RomDatas[i] = 0x00;
            }
        }

        private void SetEEDataZero()
        {
            for (int i = 0; i < EeDatas.Count; i++)
            {
                EeDatas[i] = 0x00;
            }
        }

        /// <summary>
        /// 设置Boot数据为0
        /// </summary>
        private void SetBootRomDataZero()
        {
            for (int i = 0; i < BootRomDatas.Count; i++)
            {
                BootRomDatas[i] = 0x00;
            }
        }

        private void ResetMcuInfo()
        {
            Type                = 0;
            Series              = 0;
            // The pins all start at 1. If the query leaves them unchanged, they count as
            // duplicates and GetPinNumber stores zeros.
            PinNum              = 1;
            PinVCC              = 1;
            PinGND              = 1;
            PinDAT              = 1;
            PinCLK              = 1;
            RomSize             = 0;
            OriginRomSize       = 0;
            EepromSize          = 0;
            BootRomSize         = 0;
            EEStartAddr         = 0;
            Name                = "";
        }

        private void SetMcuType(string arch)
        {
            // Only "51" and "ARM" are recognized. Any other value, including null, gives CMSCore.
            if (arch == "51")
            {
                McuType = McuSeriesType.MCU51;
            }
            else if (arch == "ARM")
            {
                McuType = McuSeriesType.ARM;
            }
            else
            {
                McuType = McuSeriesType.CMSCore;
            }
            // The processor gets the same type, so its config-word handling matches this object's
            // byte layout.
            _cfgDataProcessor.McuType = McuType;
        }
    }
}
