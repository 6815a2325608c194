/*
 * Keeps a chip's configuration as a list of integer words and converts it to and from a table of
 * radio, check-box and text-box entries, using layout data loaded into XMLDataProcessor.Instance.
 * Initial(series) must run first: it picks the McuConfig, the base info and the optional mask
 * table that nearly every other method reads. Next, SetDefaultConfigDatas, ResetConfigDatas or
 * SetConfigDatas(bytes, offset) fills the words, and InitialCurrentConfigDataTable builds the
 * entry table from them. After that, the Update… methods re-read bits to keep each table entry in
 * step with the words. SetDefaultConfigDatas, ResetConfigDatas and every SetConfigDatas overload
 * end by forcing the bits of the "default" entry. For M0516 each word is 16 bits and travels as
 * two bytes, low byte first; other series use one byte per word.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace belmeto
{
    /// <summary>
    /// Clone relies on this attribute, because it copies the object by running it through
    /// BinaryFormatter.
    /// </summary>
    [Serializable()]
    public class ConfigDataProcessor
    {
        //是否已经初始化完毕
        public bool IsInitCfgDataSource;
        //配置数据
        private List<int> _configDatas = new List<int>();
        /// <summary>
        /// Returns the live list rather than a copy, so changes a caller makes here change this
        /// processor's words directly.
        /// </summary>
        public List<int> ConfigDatas
        {
            get { return _configDatas; }
        }
        //当前配置数据表
        private List<CurrentConfigData> _curCfgDataTable = new List<CurrentConfigData>();
        /// <summary>
        /// InitialCurrentConfigDataTable swaps in a new list, so a reference taken before that call
        /// keeps pointing at the old, now cleared list.
        /// </summary>
        public List<CurrentConfigData> CurCfgDataTable
        {
            get { return _curCfgDataTable; }
        }
        /// <summary>
        /// Stays null when the series has a mask id of -1 or an out-of-range id; ResetConfigDatas
        /// then falls back to plain default words.
        /// </summary>
        private List<DataPosition> _curMaskDatas;

        /// <summary>
        /// Selects the word width used throughout: M0516 packs two bytes per word, and any other
        /// value uses one byte per word.
        /// </summary>
        private McuSeriesType _mcuType; //芯片系列
        public McuSeriesType McuType
        {
            get { return _mcuType; }
            set { _mcuType = value; }
        }
        /// <summary>
        /// Set only by Initial; most methods throw when it is still null.
        /// </summary>
        private McuConfig _curMcuConfig;
        public McuConfig CurMcuConfig
        {
            get { return _curMcuConfig; }
        }
        /// <summary>
        /// Supplies Size, the number of words, and DefaultValue, the value every word starts from
        /// in SetDefaultConfigDatas and ResetConfigDatas.
        /// </summary>
        private ConfigDataBaseInfo _curBaseInfo;
        public ConfigDataBaseInfo CurBaseInfo
        {
            get { return _curBaseInfo; }
        }
        /// <summary>
        /// Until Initial finds base info, this reports 4 words, so the byte-parsing methods can
        /// still read a buffer.
        /// </summary>
        public int CfgSize
        {
            get
            {
                if (_curBaseInfo != null)
                {
                    return _curBaseInfo.Size;
                }
                else
                {
                    return 4;
                }
            }
        }
        /// <summary>
        /// Falls back to 0xffff when no base info is loaded.
        /// </summary>
        public int DefautValue
        {
            get
            {
                if (_curBaseInfo != null)
                {
                    return _curBaseInfo.DefaultValue;
                }
                else
                {
                    return 0xffff;
                }
            }
        }
        /// <summary>
        /// Leaves McuType at its enum default and the word list empty; Initial still has to be
        /// called before any data method.
        /// </summary>
        public ConfigDataProcessor()
        {

        }
        /// <summary>
        /// Copies the array's elements into the word list; a null array makes AddRange throw
        /// ArgumentNullException.
        /// </summary>
        public ConfigDataProcessor(McuSeriesType mcuType, int[] configDatas)
        {
            _mcuType = mcuType;
            _configDatas.AddRange(configDatas);
        }
        /// <summary>
        /// Makes a deep copy by serializing into memory and deserializing at position 0, so the
        /// clone shares no lists with this instance; every object reachable from the fields must be
        /// serializable or Serialize throws.
        /// </summary>
        public object Clone()
        {
            System.Runtime.Serialization.Formatters.Binary.BinaryFormatter Formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            System.IO.MemoryStream stream = new System.IO.MemoryStream();
            Formatter.Serialize(stream, this);
            stream.Position = 0;
            return Formatter.Deserialize(stream);
        }
        #region Public Method

        /// <summary>
        /// 初始化核心数据
        /// </summary>
        /// <param name="mcuCfgSeries"></param>
        public bool Initial(string mcuCfgSeries)
        {
            // Clearing all three first means a failed lookup leaves nulls, not the previous
            // series' data.
            _curMcuConfig = null;
            _curBaseInfo = null;
            _curMaskDatas = null;
            //先找到对应的配置文件、基础信息和掩码数据表id
            foreach (McuConfigNameInfo info in XMLDataProcessor.Instance.NameInfoList)
            {
                // Only the first name entry for the series counts, because of the break below.
                if (info.McuCfgSeries.Equals(mcuCfgSeries))
                {
                    // An id that is too large leaves the field null, and Initial then returns
                    // false.
                    if (info.McuCfgId < XMLDataProcessor.Instance.McuConfigList.Count)
                    {
                        _curMcuConfig = XMLDataProcessor.Instance.McuConfigList[info.McuCfgId];
                    }
                    if (info.McuBaseInfoId < XMLDataProcessor.Instance.BaseInfoList.Count)
                    {
                        _curBaseInfo = XMLDataProcessor.Instance.BaseInfoList[info.McuBaseInfoId];
                    }
                    // The mask table is optional, so -1 or an out-of-range id leaves it null
                    // without failing Initial.
                    if (info.McuMaskDatasId != -1 && info.McuMaskDatasId < XMLDataProcessor.Instance.MaskDatasList.Count)
                    {
                        _curMaskDatas = XMLDataProcessor.Instance.MaskDatasList[info.McuMaskDatasId];
                    }
                    break;
                }
            }
            // Returns false when no name entry matches or either required table is missing; a
            // missing mask table does not cause failure.
            if (_curMcuConfig == null || _curBaseInfo == null)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// 设置当前数据(根据XML上的Default值)
        /// </summary>
        public void SetDefaultConfigDatas()
        {
            if (_curBaseInfo == null)
            {
                throw new Exception("current config base info is null!");
            }
            // Rebuilds the list to exactly Size words. For example, Size 4 with DefaultValue
            // 0xffff gives four 0xffff words before the "default" bits are forced.
            _configDatas.Clear();
            for (int i = 0; i < _curBaseInfo.Size; i++)
            {
                _configDatas.Add(_curBaseInfo.DefaultValue);
            }
            SetLimitedConfigDatas();
        }
        /// <summary>
        /// 重置配值数据（根据掩码数据表中对应配置的值）
        /// </summary>
        public void ResetConfigDatas()
        {
            if (_curBaseInfo == null)
            {
                throw new Exception("current config base info is null!");
            }
            // With no mask table, a reset is the same as loading defaults.
            if (_curMaskDatas == null)
            {
                SetDefaultConfigDatas();
                return;
            }
            //强制给CON0赋值，这样满足：boot config data写入后，用户读配置时会去CON0加扇区，而不是CON3减扇区。
            _configDatas[3] = 0xceff;
            int data;
            int target;
            byte bitValue;
            // Maps word index to the rebuilt word. Each word starts from DefaultValue and takes
            // only the masked bits from the current word. Example: default 0xffff, current 0x00f0,
            // offsets {0,4}: bit 0 is 0 and gets cleared, bit 4 is 1 and stays set, giving 0xfffe.
            Dictionary<int, int> targetCfg = new Dictionary<int, int>();
            foreach (DataPosition pos in _curMaskDatas)
            {
                //得到配置字的起始值
                if (targetCfg.ContainsKey(pos.Index))
                {
                    // Several mask entries can name the same word, and later ones continue from
                    // the partly rebuilt value.
                    target = targetCfg[pos.Index];
                }
                else
                {
                    target = _curBaseInfo.DefaultValue;
                    targetCfg.Add(pos.Index, target);
                }

                //得到来源值
                data = _configDatas[pos.Index];
                // The source is read from _configDatas, which is not written until the loop ends,
                // so each bit comes from the words as they were before the reset.
                foreach (byte offset in pos.Offsets)
                {
                    bitValue = (byte)((data >> offset) & 1);
                    if (bitValue == 0)
                    {
                        target &= ~(1 << offset);
                    }
                    else if (1 == bitValue)
                    {
                        target |= (1 << offset);
                    }
                }
                targetCfg[pos.Index] = target;
            }
            // Words the mask table never names fall back to DefaultValue, so after this step the
            // list holds only masked bits plus defaults, with the locked "default" bits forced on
            // top. Indexes past the current list length throw.
            for (int ii = 0; ii < _curBaseInfo.Size; ii++)
            {
                // Size controls the loop, so a list shorter than Size throws here.
                if (targetCfg.ContainsKey(ii))
                {
                    _configDatas[ii] = targetCfg[ii];
                }
                else
                {
                    _configDatas[ii] = _curBaseInfo.DefaultValue;
                }
            }
            SetLimitedConfigDatas();

        }
        /// <summary>
        /// 初始化当前配置数据表信息
        /// </summary>
        public void InitialCurrentConfigDataTable()
        {
            // The old list is cleared before it is replaced. If the build throws, the field keeps
            // that emptied list and IsInitCfgDataSource keeps its previous value.
            _curCfgDataTable.Clear();
            try
            {
                _curCfgDataTable = GetConfigInfoPairsByDatas(_configDatas);
                IsInitCfgDataSource = true;
            }
            catch (Exception e)
            {
                throw e;
            }
        }
        /// <summary>
        /// Builds one table entry per ConfigDataBase except "default". Text-box attributes copy
        /// bytes, and check or radio attributes are judged by whether all their bits match. The
        /// radio fallback can write bits into configDatas, so passing _configDatas changes the
        /// processor's own words.
        /// </summary>
        public List<CurrentConfigData> GetConfigInfoPairsByDatas(List<int> configDatas)
        {
            if (_curMcuConfig == null)
            {
                throw new Exception("current mcu config is null!");
            }
            List<CurrentConfigData> curCfgDataTable = new List<CurrentConfigData>();
            int radioIndex;
            foreach (ConfigDataBase db in _curMcuConfig.ConfigDataBaseList)
            {
                // The "default" entry holds locked bits that SetLimitedConfigDatas enforces; it is
                // never shown as a table entry.
                if ("default" == db.Id)
                {
                    continue;
                }
                CurrentConfigData curData = new CurrentConfigData();
                curData.CfgId = db.Id;
                curData.Describe = db.Describe;
                curData.ValidBootArea = db.ValidBootArea;
                radioIndex = 0;
                foreach (ConfigAttribute cfgAttr in db.CfgAttrList)
                {
                    if (cfgAttr.DispType == ConfigAttrDispType.TextBox)
                    {
                        int dataIndex;
                        curData.TextBoxData.index = cfgAttr.textBoxData.Index;
                        curData.TextBoxData.byteLen = cfgAttr.textBoxData.Bytelen;
                        // For M0516, Bytelen counts bytes at two per word, so Bytelen 4 reads 2
                        // words and emits 4 bytes, low then high for each word.
                        int textBoxMaxCount = (_mcuType == McuSeriesType.M0516) ?
                            cfgAttr.textBoxData.Bytelen / 2 : cfgAttr.textBoxData.Bytelen;
                        for (int i = 0; i < textBoxMaxCount; i++)
                        {
                            dataIndex = cfgAttr.textBoxData.Index + i;
                            // A word list that is too short gives fewer bytes instead of throwing.
                            if (dataIndex >= configDatas.Count)
                            {
                                break;
                            }
                            curData.TextBoxData.TextBoxDataList.Add((byte)(configDatas[dataIndex] & 0xff));
                            if (_mcuType == McuSeriesType.M0516)
                            {
                                curData.TextBoxData.TextBoxDataList.Add((byte)((configDatas[dataIndex] >> 8) & 0xff));
                            }
                        }
                        continue;
                    }

                    // count becomes nonzero at the first bit that differs from Bitvalue, and the
                    // loop stops there. Example: bit 0 against Bitvalue 1 gives 0 ^ 1 = 1, a
                    // mismatch. An empty CheckAttrDataList leaves count 0 and counts as a match.
                    int count = 0;
                    int bitValue;
                    foreach (ConfigAttrData attrData in cfgAttr.CheckAttrDataList)
                    {
                        // Every attrData.Index must be inside configDatas, otherwise the indexer
                        // throws.
                        bitValue = (configDatas[attrData.Index] >> attrData.Offset) & 1;
                        count += bitValue ^ attrData.Bitvalue;
                        if (count != 0)
                        {
                            break;
                        }
                    }
                    if (cfgAttr.DispType == ConfigAttrDispType.CheckBox)
                    {
                        CurrentCheckAttr chkAttr = new CurrentCheckAttr();
                        chkAttr.Name = cfgAttr.Name;
                        if (count == 0)
                        {
                            chkAttr.Checked = true;
                            chkAttr.DefChecked = true;
                            // Check-box paths build up as "id//name;" pieces with a trailing
                            // semicolon; IsExistConflict uses that semicolon to tell them from
                            // radio paths.
                            curData.Path += curData.CfgId + "//" + chkAttr.Name + ";";
                        }
                        curData.CheckAttrList.Add(chkAttr);
                    }
                    else if (cfgAttr.DispType == ConfigAttrDispType.RadioButton)
                    {
                        curData.RadioAttrList.Add(cfgAttr.Name);
                        if (count == 0)
                        {
                            // There is no break after a match, so if several radio choices match,
                            // the last one becomes both the selection and the default.
                            curData.SelRadioAttrIndex = radioIndex;
                            curData.DefRadioAttrIndex = radioIndex;

                            // A radio path is a single "id//name" with no semicolon, and each new
                            // match replaces it.
                            curData.Path = curData.CfgId + "//" + curData.RadioAttrList[radioIndex];
                            if (db.ValidBootArea)
                            {
                                curData.RomDifSize = cfgAttr.RomDifSize;
                                curData.BootRomSize = cfgAttr.BootRomSize;
                            }
                        }
                        radioIndex++;
                    }
                }

                // An entry that has radio choices but whose SelRadioAttrIndex is still -1 matched
                // nothing. It is set to the first choice, and that choice's bits are written into
                // configDatas so the words agree with the display.
                if (curData.RadioAttrList.Count > 0 && -1 == curData.SelRadioAttrIndex)
                {
                    curData.SelRadioAttrIndex = 0;
                    curData.DefRadioAttrIndex = 0;
                    if (db.ValidBootArea)
                    {
                        curData.RomDifSize = db.CfgAttrList[0].RomDifSize;
                        curData.BootRomSize = db.CfgAttrList[0].BootRomSize;
                    }
                    //如果存在选择项目数据不存在则选择第一个数据
                    SetConfigDatas(0, db, configDatas);
                }
                curCfgDataTable.Add(curData);
            }

            return curCfgDataTable;
        }
        /// <summary>
        /// 在单选框选择改变时更新当前配置数据表信息
        /// </summary>
        /// <param name="cfgIndex">配置下标</param>
        /// <param name="curDataBase">database</param>
        public int UpdateCurCfgDataTableOnRadioSelChanged(int cfgIndex,ConfigDataBase curDataBase)
        {
            if (curDataBase == null)
            {
                throw new Exception("current mcu ConfigDataBase is null!");
            }
            // Selects the first radio choice whose bits all match. When none matches, the first
            // choice is selected and its bits are written, as GetConfigInfoPairsByDatas does.
            int radioIndex = 0;
            foreach (ConfigAttribute cfgAttr in curDataBase.CfgAttrList)
            {
                int count = 0;
                int bitValue;
                foreach (ConfigAttrData attrData in cfgAttr.CheckAttrDataList)
                {
                    // Reads _configDatas, so call this after SetConfigDatas(attrIndex,
                    // curDataBase) has written the chosen bits.
                    bitValue = (_configDatas[attrData.Index] >> attrData.Offset) & 1;
                    count += bitValue ^ attrData.Bitvalue;
                    if (count != 0)
                    {
                        break;
                    }
                }
                if (count == 0)
                {
                    _curCfgDataTable[cfgIndex].SelRadioAttrIndex = radioIndex;
                    _curCfgDataTable[cfgIndex].Path = _curCfgDataTable[cfgIndex].CfgId + "//" + _curCfgDataTable[cfgIndex].RadioAttrList[radioIndex];
                    break;
                }
                radioIndex++;
            }
            // radioIndex reaches Count only when the loop finished without a break, meaning no
            // choice matched.
            if (radioIndex == curDataBase.CfgAttrList.Count)
            {
                radioIndex = 0;
                SetConfigDatas(0, curDataBase);
                _curCfgDataTable[cfgIndex].SelRadioAttrIndex = 0;
                _curCfgDataTable[cfgIndex].Path = _curCfgDataTable[cfgIndex].CfgId + "//" + _curCfgDataTable[cfgIndex].RadioAttrList[0];
            }
            // Here radioIndex indexes CfgAttrList, the same position used to select the radio
            // choice.
            if (curDataBase.ValidBootArea)
            {
                _curCfgDataTable[cfgIndex].RomDifSize = curDataBase.CfgAttrList[radioIndex].RomDifSize;
                _curCfgDataTable[cfgIndex].BootRomSize = curDataBase.CfgAttrList[radioIndex].BootRomSize;
            }
            return radioIndex;
        }
        /// <summary>
        /// 设置当前配置数据(Writer->PcConfig)
        /// </summary>
        public void SetConfigDatas(string cfgId, List<byte> byteDatas)
        {
            if (_curMcuConfig == null)
            {
                throw new Exception("current mcu config is null!");
            }
            // Turns the text-box bytes into words, writes them from the entry's first text-box
            // Index, forces the default bits, and then copies the adjusted words back into
            // byteDatas so the caller sees any bits that were forced.
            List<int> datas = GetDatas(byteDatas);
            int dataIndex = 0;
            int startIndex = 0;

            foreach (ConfigDataBase db in _curMcuConfig.ConfigDataBaseList)
            {
                if (cfgId == db.Id)
                {
                    if (db.CfgAttrList.Count > 0)
                    {
                        // If no entry matches cfgId or it has no attributes, startIndex stays 0,
                        // and the copy-back loop below reads words from index 0.
                        startIndex = db.CfgAttrList[0].textBoxData.Index;
                        for (int i = 0; i < datas.Count; i++)
                        {
                            dataIndex = startIndex + i;
                            if (dataIndex >= _configDatas.Count)
                            {
                                break;
                            }
                            _configDatas[dataIndex] = datas[i];
                        }
                    }
                    break;
                }
            }
            SetLimitedConfigDatas();
            //修改并返回受默认值影响后的数据
            int byteindex = 0;
            // For M0516, datas holds byteDatas.Count / 2 words, so the copy-back fits in the list;
            // with an odd byte count the last byte is left as it was. Example: bytes {0x34,0x12}
            // became word 0x1234 and are written back the same unless a default bit changed.
            for (int i = 0; i < datas.Count; i++)
            {
                dataIndex = startIndex + i;
                if (dataIndex >= _configDatas.Count)
                {
                    break;
                }
                byteDatas[byteindex++] = (byte)(_configDatas[dataIndex] & 0xff);
                if (_mcuType == McuSeriesType.M0516)
                {
                    byteDatas[byteindex++] = (byte)(_configDatas[dataIndex] >> 8);
                }
            }
        }
        /// <summary>
        /// 在文本框中的数据改变后，更新数据表
        /// </summary>
        public void UpdateCurCfgDataTableOnTextBoxChanged(string cfgId, List<byte> datas)
        {
            // Only the stored display bytes of the first entry with this id are replaced; the
            // words are not touched, and an unknown id changes nothing.
            foreach (CurrentConfigData curData in _curCfgDataTable)
            {
                if (cfgId == curData.CfgId)
                {
                    curData.TextBoxData.TextBoxDataList.Clear();
                    curData.TextBoxData.TextBoxDataList.AddRange(datas);
                    break;
                }
            }
        }
        /// <summary>
        /// 设置当前配置数据
        /// </summary>
        /// <param name="attrIndex">配置项下标</param>
        /// <param name="curDataBase">数据面板</param>
        public void SetConfigDatas(int attrIndex, ConfigDataBase curDataBase, List<int> datas = null)
        {
            // Writes the checked bit pattern of one attribute and then forces the default bits on
            // the same list; an attrIndex out of range writes nothing but still applies the
            // default bits.
            if (curDataBase == null)
            {
                throw new Exception("current mcu ConfigDataBase is null!");
            }
            // A null list means the processor's own words; GetConfigInfoPairsByDatas passes its
            // own list here instead.
            if (null == datas)
            {
                datas = _configDatas;
            }
            if (attrIndex < curDataBase.CfgAttrList.Count)
            {
                foreach (ConfigAttrData attrData in curDataBase.CfgAttrList[attrIndex].CheckAttrDataList)
                {
                    if (attrData.Bitvalue == 1)
                    {
                        datas[attrData.Index] |= (1 << attrData.Offset);
                    }
                    else if (attrData.Bitvalue == 0)
                    {
                        datas[attrData.Index] &= ~(1 << attrData.Offset);
                    }
                }
            }
            SetLimitedConfigDatas(datas);
        }
        /// <summary>
        /// 选中一个复选框后，更新当前配置数据表数据
        /// </summary>
        /// <param name="attrIndex"></param>
        /// <returns></returns>
        public bool UpdateCurCfgDataTableOnCheckChanged(int cfgIndex, int attrIndex, ConfigDataBase curDataBase)
        {
            if (curDataBase == null)
            {
                throw new Exception("current mcu ConfigDataBase is null!");
            }
            // attrIndex is used as the index into both curDataBase.CfgAttrList and the entry's
            // CheckAttrList.
            ConfigAttribute cfgAttr = curDataBase.CfgAttrList[attrIndex];
            int count = 0;
            int bitValue;
            foreach (ConfigAttrData attrData in cfgAttr.CheckAttrDataList)
            {
                bitValue = (_configDatas[attrData.Index] >> attrData.Offset) & 1;
                count += bitValue ^ attrData.Bitvalue;
                if (count != 0)
                {
                    break;
                }
            }
            _curCfgDataTable[cfgIndex].CheckAttrList[attrIndex].Checked = false;
            if (count == 0)
            {
                _curCfgDataTable[cfgIndex].CheckAttrList[attrIndex].Checked = true;
            }
            // The path is rebuilt from scratch, so it lists the checked boxes in CheckAttrList
            // order, each followed by a semicolon.
            _curCfgDataTable[cfgIndex].Path = "";
            foreach (CurrentCheckAttr curAttr in _curCfgDataTable[cfgIndex].CheckAttrList)
            {
                if (curAttr.Checked)
                {
                    _curCfgDataTable[cfgIndex].Path += _curCfgDataTable[cfgIndex].CfgId + "//" + curAttr.Name + ";";
                }
            }
            return _curCfgDataTable[cfgIndex].CheckAttrList[attrIndex].Checked;
        }
        /// <summary>
        /// 设置当前配置数据
        /// </summary>
        /// <param name="attrIndex">配置项下标</param>
        /// <param name="isChecked">是否选中</param>
        /// <param name="curDataBase">数据面板</param>
        public void SetConfigDatas(int attrIndex, bool isChecked, ConfigDataBase curDataBase)
        {
            if (curDataBase == null)
            {
                throw new Exception("current mcu ConfigDataBase is null!");
            }
            // Checking applies CheckAttrDataList, unchecking applies UncheckAttrDataList, and
            // Bitvalue entries other than 0 or 1 are skipped.
            if (attrIndex < curDataBase.CfgAttrList.Count)
            {
                if (isChecked)
                {
                    foreach (ConfigAttrData attrData in curDataBase.CfgAttrList[attrIndex].CheckAttrDataList)
                    {
                        if (attrData.Bitvalue == 1)
                        {
                            _configDatas[attrData.Index] |= (1 << attrData.Offset);
                        }
                        else if (attrData.Bitvalue == 0)
                        {
                            _configDatas[attrData.Index] &= ~(1 << attrData.Offset);
                        }
                    }
                }
                else
                {
                    foreach (ConfigAttrData attrData in curDataBase.CfgAttrList[attrIndex].UncheckAttrDataList)
                    {
                        if (attrData.Bitvalue == 1)
                        {
                            _configDatas[attrData.Index] |= (1 << attrData.Offset);
                        }
                        else if (attrData.Bitvalue == 0)
                        {
                            _configDatas[attrData.Index] &= ~(1 << attrData.Offset);
                        }
                    }
                }
            }
            SetLimitedConfigDatas();
        }
        /// <summary>
        /// 设置当前配置数据(PcConfig->Writer)
        /// </summary>
        public void SetConfigDatas(List<byte> datas, int offset)
        {
            // Replaces every word from a byte buffer starting at offset, reading at most CfgSize
            // words; a short buffer leaves the list shorter than CfgSize.
            _configDatas.Clear();
            if (_mcuType == McuSeriesType.M0516)
            {
                int highByteIndex = 0; //低位为偶数,高位为奇数
                int lowByteIndex = 0;
                for (int i = 0; i < CfgSize; i++)
                {
                    // Example: with offset 0, bytes {0x34,0x12} give (0x12 << 8) + 0x34 = 0x1234.
                    lowByteIndex = i * 2 + offset;
                    highByteIndex = i * 2 + 1 + offset;
                    // Only the high index needs checking, because it is always the larger of the
                    // pair.
                    if (highByteIndex >= datas.Count)
                    {
                        break;
                    }
                    _configDatas.Add((datas[highByteIndex] << 8) + datas[lowByteIndex]);
                }
            }
            else
            {
                int dataIndex = 0;
                for (int i = 0; i < CfgSize; i++)
                {
                    dataIndex = i + offset;
                    if (dataIndex >= datas.Count)
                    {
                        break;
                    }
                    _configDatas.Add(datas[dataIndex]);
                }
            }
            SetLimitedConfigDatas();
        }
        /// <summary>
        /// 获取配置数据字符串
        /// </summary>
        /// <returns></returns>
        public string GetConfigStringData()
        {
            // Each word is written after a space. For M0516, words 0x1234 and 0xff give " 1234
            // 00FF"; for other series X2 sets only a minimum width, so larger values print more
            // digits.
            StringBuilder strData = new StringBuilder();
            foreach (int data in _configDatas)
            {
                if (_mcuType == McuSeriesType.M0516)
                {
                    strData.AppendFormat(" {0:X4}", data);
                }
                else
                {
                    strData.AppendFormat(" {0:X2}", data);
                }
            }
            return strData.ToString();
        }
        /// <summary>
        /// 恢复默认选项
        /// </summary>
        public void RestoreDefaultOption()
        {
            // Puts the selections back to the defaults recorded when the table was built; neither
            // the words nor each entry's Path are changed.
            List<int> radio = new List<int>();
            foreach (CurrentConfigData curData in _curCfgDataTable)
            {
                curData.SelRadioAttrIndex = curData.DefRadioAttrIndex;
                radio.Add(curData.DefRadioAttrIndex);
                foreach (CurrentCheckAttr chkAttr in curData.CheckAttrList)
                {
                    chkAttr.Checked = chkAttr.DefChecked;
                }
            }
        }
        /// <summary>
        /// 获取配置的字节数据
        /// </summary>
        public List<byte> GetConfigByteDatas()
        {
            // Uses the same layout SetConfigDatas(bytes, 0) reads: low byte then high byte for
            // M0516, and only the low byte for other series.
            List<byte> bytesData = new List<byte>();
            for (int i = 0; i < _configDatas.Count; i++)
            {
                bytesData.Add((byte)(_configDatas[i] & 0xff));
                if (_mcuType == McuSeriesType.M0516)
                {
                    bytesData.Add((byte)(_configDatas[i] >> 8));
                }
            }
            return bytesData;
        }
        /// <summary>
        /// 获取配置的字节长度
        /// </summary>
        public int GetConfigByteLength()
        {
            // The length comes from CfgSize, not from the current list count.
            if (_mcuType == McuSeriesType.M0516)
            {
                return CfgSize * 2;
            }
            else
            {
                return CfgSize;
            }
        }
        /// <summary>
        /// 获取指定文本框的数据源
        /// </summary>
        public List<byte> GetDatas(CurrentTextBox curTb)
        {
            int dataIndex = 0;
            // Extracts bytes the same way as the text-box branch of GetConfigInfoPairsByDatas, but
            // from the processor's own words.
            int textBoxMaxCount = (_mcuType == McuSeriesType.M0516) ? curTb.byteLen / 2 : curTb.byteLen;
            List<byte> datas = new List<byte>();
            for (int i = 0; i < textBoxMaxCount; i++)
            {
                dataIndex = curTb.index + i;
                if (dataIndex >= _configDatas.Count)
                {
                    break;
                }
                datas.Add((byte)(_configDatas[dataIndex] & 0xff));
                if (_mcuType == McuSeriesType.M0516)
                {
                    datas.Add((byte)((_configDatas[dataIndex] >> 8) & 0xff));
                }
            }
            return datas;
        }
        /// <summary>
        /// 获取所有的配置信息
        /// </summary>
        public void GetConfigInfoPairs(Dictionary<string, string> cfgInfoPairs)
        {
            // Adds to the caller's dictionary with Add, which throws ArgumentException on a
            // duplicate key, for example when the same dictionary is filled twice.
            foreach (CurrentConfigData curData in CurCfgDataTable) //Mcu配置属性键值队
            {
                if (curData.RadioAttrList.Count > 0)
                {
                    cfgInfoPairs.Add(curData.CfgId, curData.RadioAttrList[curData.SelRadioAttrIndex]);
                }
                foreach (CurrentCheckAttr chkAttr in curData.CheckAttrList)
                {
                    cfgInfoPairs.Add(string.Format("{0}[{1}]", curData.CfgId, chkAttr.Name), chkAttr.Checked ? "ENABLE" : "DISABLE");
                }
                if (curData.TextBoxData.TextBoxDataList.Count > 0)
                {
                    StringBuilder addressStr = new StringBuilder("0x");
                    // Bytes are written from the last to the first, so the stored bytes
                    // {0x00,0x10,0x00,0x00} become "0x00001000".
                    for (int i = curData.TextBoxData.TextBoxDataList.Count - 1; i >= 0; i--)
                    {
                        addressStr.AppendFormat("{0:X2}", curData.TextBoxData.TextBoxDataList[i]);
                    }
                    cfgInfoPairs.Add(curData.CfgId, addressStr.ToString());
                }
            }
        }
        /// <summary>
        /// 获取具体数据表中的数据
        /// </summary>
        /// <param name="cfgId"></param>
        /// <returns></returns>
        public ConfigDataBase GetCurConfigDataBase(string cfgId)
        {
            if (_curMcuConfig == null)
            {
                throw new Exception("current mcu config is null!");
            }
            // Returns the first entry whose Id equals cfgId, or null when there is none.
            foreach (ConfigDataBase db in _curMcuConfig.ConfigDataBaseList)
            {
                if (db.Id.Equals(cfgId))
                {
                    return db;
                }
            }
            return null;
        }
        /// <summary>
        /// 是否存在冲突数据
        /// </summary>
        /// <value>返回冲突下标，-1则不存在</value>
        public int IsExistConflict()
        {
            if (_curMcuConfig == null)
            {
                throw new Exception("current mcu config is null!");
            }
            // Each conflict group lists paths in "id//name" form, and a group counts only if every
            // one of its paths is currently selected.
            for (int i = 0; i < _curMcuConfig.ConflictInfo.Count; i++)
            {
                bool pathFound = false;
                foreach (string path in _curMcuConfig.ConflictInfo[i])
                {
                    pathFound = false;
                    foreach (CurrentConfigData curData in _curCfgDataTable)
                    {
                        // A path containing a semicolon is a check-box path, matched by looking
                        // for "path;" inside it; a radio path must equal the conflict path
                        // exactly.
                        if (curData.Path.Contains(";"))
                        {
                            if (curData.Path.Contains(path + ";"))
                            {
                                pathFound = true;
                                break;
                            }
                            continue;
                        }
                        if (curData.Path.Equals(path))
                        {
                            pathFound = true;
                            break;
                        }
                    }
                    if (!pathFound)
                    {
                        break;
                    }
                }
                // Returns the index of the first conflict group whose paths are all selected, or
                // -1 when none is. An empty group leaves pathFound false, so it never reports a
                // conflict.
                if (pathFound)
                {
                    return i;
                }
            }
            return -1;
        }
        /// <summary>
        /// 获取冲突信息
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public string GetConflictMsg(int index)
        {
            if (_curMcuConfig == null)
            {
                throw new Exception("current mcu config is null!");
            }
            // An index past the group count returns null.
            if (index < _curMcuConfig.ConflictInfo.Count)
            {
                StringBuilder conflictMsg = new StringBuilder();
                foreach (string path in _curMcuConfig.ConflictInfo[index])
                {
                    // Turns "id//name" into "id: name", joins the paths with ", ", and appends the
                    // shared conflict message.
                    conflictMsg.Append(path.Replace("//", ": "));
                    conflictMsg.Append(", ");
                }
                conflictMsg.Append(Writer.WriterStrings.ConfigConflictMsg);
                return conflictMsg.ToString();
            }
            return null;
        }
        #endregion

        #region Private Method

        /// <summary>
        /// 如果掩码被设置成DEFAULT则其值必须为掩码数据表指定的值
        /// </summary>
        private void SetLimitedConfigDatas(List<int> datas = null)
        {
            // Uses the first ConfigDataBase with Id "default"; if there is none, the words are
            // left unchanged.
            if (_curMcuConfig == null)
            {
                throw new Exception("current mcu config is null!");
            }
            if (null == datas)
            {
                datas = _configDatas;
            }
            // Every setter runs this last, so locked bits cannot be changed by user edits.
            // Example: Bitvalue 0 at offset 7 turns 0xffff into 0xff7f.
            foreach (ConfigDataBase db in _curMcuConfig.ConfigDataBaseList)
            {
                if ("default" == db.Id)
                {
                    foreach (ConfigAttribute cfgAttr in db.CfgAttrList)
                    {
                        foreach (ConfigAttrData attrData in cfgAttr.CheckAttrDataList)
                        {
                            if (attrData.Bitvalue == 0)
                            {
                                datas[attrData.Index] &= ~(1 << attrData.Offset);
                            }
                            else if (1 == attrData.Bitvalue)
                            {
                                datas[attrData.Index] |= (1 << attrData.Offset);
                            }
                        }
                    }
                    break;
                }
            }
        }
        /// <summary>
        /// 以mcu类型进行归类
        /// </summary>
        /// <param name="byteDatas"></param>
        /// <returns></returns>
        private List<int> GetDatas(List<byte> byteDatas)
        {
            List<int> datas = new List<int>();
            // For M0516, bytes are paired low then high, and an odd trailing byte is dropped; for
            // other series each byte becomes one word.
            int textBoxMaxCount = (_mcuType == McuSeriesType.M0516) ? byteDatas.Count / 2 : byteDatas.Count;
            for (int i = 0, j = 0; i < textBoxMaxCount; i++)
            {
                if (_mcuType == McuSeriesType.M0516)
                {
                    // C# evaluates operands left to right, so the first j++ reads the low byte and
                    // the second reads the high byte.
                    datas.Add(byteDatas[j++] + (byteDatas[j++] << 8));
                }
                else
                {
                    datas.Add(byteDatas[j++]);
                }
            }
            return datas;
        }
        #endregion
    }
}
