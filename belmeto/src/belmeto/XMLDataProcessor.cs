/*
 * Parses a device configuration XML file into four lists held by one lazily created shared
 * instance. ReadXml reads the document forward with an XmlReader. For each McuConfig element it
 * reads one BaseSeries and any number of InheritSeries. Each series appends a McuConfig to
 * McuConfigList, only a base series appends its size and default value to BaseInfoList, and only a
 * non-empty mask goes to MaskDatasList. After each series, CreateMcuNameInfo records every
 * comma-separated series name with the indexes of the entries just added, so it must run after
 * those lists are updated. Each nested Read method consumes the reader up to its element's closing
 * tag and returns there to its caller.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.IO;
using System.Linq;
using Writer;

namespace belmeto
{
    public class XMLDataProcessor
    {
        #region Singleton
        private static XMLDataProcessor _instance = null;

        /// <summary>
        /// Created on first access; with the constructor private, this property is the only way to
        /// get an instance.
        /// </summary>
        public static XMLDataProcessor Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new XMLDataProcessor();
                }

                return _instance;
            }
        }
        #endregion

        /// <summary>
        /// One entry per series name; its ids are indexes into the other three lists, and
        /// McuMaskDatasId is -1 when no mask applies.
        /// </summary>
        private List<McuConfigNameInfo> _nameInfoList = new List<McuConfigNameInfo>();
        private List<McuConfig> _mcuConfigList = new List<McuConfig>();
        /// <summary>
        /// Gains an entry per BaseSeries only, so several configs in McuConfigList can share one
        /// base info.
        /// </summary>
        private List<ConfigDataBaseInfo> _baseInfoList = new List<ConfigDataBaseInfo>();
        /// <summary>
        /// Only non-empty masks are stored, so indexes here do not line up with McuConfigList.
        /// </summary>
        private List<List<DataPosition>> _maskDatasList = new List<List<DataPosition>>();

        private XMLDataProcessor() { }

        public List<McuConfigNameInfo> NameInfoList
        {
            get { return _nameInfoList; }
        }

        public List<McuConfig> McuConfigList
        {
            get { return _mcuConfigList; }
        }

        public List<ConfigDataBaseInfo> BaseInfoList
        {
            get { return _baseInfoList; }
        }

        public List<List<DataPosition>> MaskDatasList
        {
            get { return _maskDatasList; }
        }

        public void ReadXml(string filePath)
        {
            using (StreamReader sr = new StreamReader(filePath, System.Text.Encoding.UTF8))
            {
                XmlReaderSettings settings = new XmlReaderSettings();
                settings.IgnoreComments = true;//忽略文档里面的注释
                settings.IgnoreWhitespace = true;//忽略文档里面的空格
                using (XmlReader reader = XmlReader.Create(sr, settings))
                {
                    string mcuCfgSeriesStr = "";
                    while (reader.Read())
                    {
                        if (reader.NodeType == XmlNodeType.Element)
                        {
                            // GetAttribute returns null when version is missing, and that null is
                            // stored.
                            if (reader.Name == "ConfigSet")
                            {
                                Global.ConfigVer = reader.GetAttribute("version");
                            }
                            else if (reader.Name == "McuConfig")
                            {
                                // Fresh objects per McuConfig element; every InheritSeries inside
                                // it derives from this element's base configs, never from an
                                // earlier derived series.
                                McuConfig mcuCfg = new McuConfig();
                                ConfigDataBaseInfo baseInfo = new ConfigDataBaseInfo();
                                List<DataPosition> baseMaskDatas = new List<DataPosition>();
                                List<DataPosition> inheritMaskDatas = new List<DataPosition>();
                                while (reader.Read())
                                {
                                    // Stops at this element's closing tag so the outer loop
                                    // resumes with the next sibling.
                                    if (reader.NodeType == XmlNodeType.EndElement && reader.Name == "McuConfig")
                                    {
                                        break;
                                    }

                                    if (reader.NodeType == XmlNodeType.Element)
                                    {
                                        if (reader.Name == "BaseSeries")
                                        {
                                            mcuCfgSeriesStr = reader.GetAttribute("name");
                                            // Size is parsed as decimal while defaultValue is
                                            // parsed as hexadecimal, e.g. "FF" gives 255 and "10"
                                            // gives 16.
                                            baseInfo.Size = Convert.ToInt32(reader.GetAttribute("size"));
                                            baseInfo.DefaultValue = Convert.ToInt32(reader.GetAttribute("defaultValue"), 16);
                                            // Must be in the list before CreateMcuNameInfo runs,
                                            // because that method takes the last index.
                                            _baseInfoList.Add(baseInfo);
                                            // Reads configs, conflicts and the mask, then appends
                                            // mcuCfg to McuConfigList on reaching the closing
                                            // BaseSeries tag.
                                            ReadBaseSeriesNode(reader, mcuCfg, baseMaskDatas);
                                            if (baseMaskDatas.Count > 0)
                                            {
                                                _maskDatasList.Add(baseMaskDatas);
                                            }

                                            // Passing 0 derived entries means the mask id depends
                                            // only on whether this series had a mask.
                                            CreateMcuNameInfo(mcuCfgSeriesStr, baseMaskDatas.Count, 0);
                                        }
                                        else if (reader.Name == "InheritSeries")
                                        {
                                            string inheritCfgSeriesStr = reader.GetAttribute("name");
                                            // No base info is added for a derived series, so
                                            // derived names share the size and default value of
                                            // the base series before them. Each derived series
                                            // reads its mask into a list of its own.
                                            inheritMaskDatas = new List<DataPosition>();
                                            // Deletions and additions are applied to the base
                                            // config list to build a separate McuConfig, which the
                                            // method appends itself.
                                            ReadInheritSeriesNode(reader, mcuCfg.ConfigDataBaseList, inheritMaskDatas);
                                            if (inheritMaskDatas.Count > 0)
                                            {
                                                _maskDatasList.Add(inheritMaskDatas);
                                            }

                                            // The base mask count lets a derived series without
                                            // its own mask still receive a mask index; see
                                            // CreateMcuNameInfo.
                                            CreateMcuNameInfo(inheritCfgSeriesStr, baseMaskDatas.Count, inheritMaskDatas.Count);
                                        }
                                    }
                                }//end while
                            }//配置单片机节点
                        }//文档元素节点结束
                    }//文档结束
                }//XmlReader使用域结束
            }//StreamReader使用域结束
        }

        /// <summary>
        /// Linear scan with string.Equals, which compares ordinally and case-sensitively; an empty
        /// list gives false.
        /// </summary>
        public bool IsExistMcuCfgSeries(string mcuCfgSeries)
        {
            foreach (McuConfigNameInfo nameInfo in _nameInfoList)
            {
                if (nameInfo.McuCfgSeries.Equals(mcuCfgSeries))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Called with the reader on a data or mask element; adds one DataPosition per position
        /// child and returns after a closing data tag. Each position carries a byte index and one
        /// or more offsets.
        /// </summary>
        private void ReadDataNode(XmlReader reader, List<DataPosition> dataPositions)
        {
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name == "data")
                {
                    break;
                }

                if (reader.NodeType == XmlNodeType.Element && reader.Name == "position")
                {
                    DataPosition position = new DataPosition();
                    position.Index = Convert.ToInt32(reader.GetAttribute("index"));
                    string offsetStr = null;
                    // A single offset attribute takes priority; offsetRange is read only when
                    // offset is missing or empty.
                    offsetStr = reader.GetAttribute("offset");//首先视为单个的offset
                    if (!string.IsNullOrEmpty(offsetStr))
                    {
                        position.Offsets.Add(Convert.ToByte(offsetStr));
                    }
                    else//如果单个的offset属性为空值，则认为是offsetRange属性
                    {
                        offsetStr = reader.GetAttribute("offsetRange");
                        // A range is written high first, e.g. "7-4" gives offsets 7, 6, 5, 4 in
                        // that order. The order matters because AddConfigAttrDatas pairs offsets
                        // with value characters by position.
                        string[] offsets = offsetStr.Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                        if (offsets.Length == 2)
                        {
                            short high = Convert.ToInt16(offsets[0]);
                            short low = Convert.ToByte(offsets[1]);
                            // If high is below low the loop adds nothing and the position keeps no
                            // offsets.
                            for (short i = high; i >= low; i--)
                            {
                                position.Offsets.Add((Byte)i);
                            }
                        }
                        else
                        {
                            // The error is only reported; the position is still added below, with
                            // no offsets.
                            Global.ShowMessage(string.Format(WriterStrings.XmlFileFormatErrorWithLocalName, reader.LocalName));
                        }
                    }

                    dataPositions.Add(position);
                }
            }//end while
        }

        /// <summary>
        /// Pairs value strings with positions: values[i] must have one character per offset of
        /// dataPositions[i], and character j becomes the bit value at offset j. For index 2,
        /// offsets 7 and 6, and value "10", it adds (2, 7, 1) and (2, 6, 0).
        /// </summary>
        private void AddConfigAttrDatas(List<string> values, List<DataPosition> dataPositions, ConfigAttribute cfgAttr, bool isCheckNode)
        {
            int i = 0;
            int j = 0;
            bool isFormatError = false;
            // A count mismatch adds nothing, while a length mismatch skips only that position;
            // either way a single message names the attribute.
            if (dataPositions.Count == values.Count)
            {
                for (i = 0; i < dataPositions.Count; i++)
                {
                    if (dataPositions[i].Offsets.Count == values[i].Length)
                    {
                        for (j = 0; j < dataPositions[i].Offsets.Count; j++)
                        {
                            ConfigAttrData data = new ConfigAttrData();
                            data.Index = dataPositions[i].Index;
                            data.Offset = dataPositions[i].Offsets[j];
                            // Subtracting '0' turns the characters '0' and '1' into the bytes 0
                            // and 1.
                            data.Bitvalue = Convert.ToByte(values[i][j] - '0');
                            if (isCheckNode)
                            {
                                cfgAttr.CheckAttrDataList.Add(data);
                            }
                            else
                            {
                                cfgAttr.UncheckAttrDataList.Add(data);
                            }
                        }
                    }
                    else
                    {
                        isFormatError = true;
                    }
                }
            }
            else
            {
                isFormatError = true;
            }

            if (isFormatError)
            {
                Global.ShowMessage(string.Format(WriterStrings.XmlFileFormatErrorWithAttrName, cfgAttr.Name));
            }
        }

        /// <summary>
        /// Reads one attr element up to its closing tag, then turns the collected strings into bit
        /// data by display type. dataPositions holds the positions its config has read so far.
        /// </summary>
        private void ReadAttrNode(XmlReader reader, ConfigAttribute cfgAttr, List<DataPosition> dataPositions)
        {
            List<DataPosition> attrDataPosList = new List<DataPosition>();
            List<string> checkValueList = new List<string>();
            List<string> unCheckValueList = new List<string>();
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name == "attr")
                {
                    break;
                }

                if (reader.NodeType == XmlNodeType.Element)
                {
                    if (reader.Name == "data")
                    {
                        ReadDataNode(reader, attrDataPosList);
                    }
                    else if (reader.Name == "check")
                    {
                        // Read moves onto the element's text node, whose Value is the bit string.
                        if (reader.Read())
                        {
                            checkValueList.Add(reader.Value);
                        }
                    }
                    else if (reader.Name == "uncheck")
                    {
                        // An uncheck element makes the attribute a check box; a check element
                        // alone does not change the display type.
                        cfgAttr.DispType = ConfigAttrDispType.CheckBox;
                        if (reader.Read())
                        {
                            unCheckValueList.Add(reader.Value);
                        }
                    }
                    else if (reader.Name == "textbox")
                    {
                        // A text box gets an index and byte length here and no bit data, since the
                        // switch below has no TextBox case.
                        cfgAttr.DispType = ConfigAttrDispType.TextBox;
                        cfgAttr.textBoxData.Index = Convert.ToInt32(reader.GetAttribute("index"));
                        cfgAttr.textBoxData.Bytelen = Convert.ToByte(reader.GetAttribute("bytelen"));
                    }
                }
            }//end while

            switch (cfgAttr.DispType)
            {
                // A check box uses the positions from its own data children for both states.
                case ConfigAttrDispType.CheckBox:
                    {
                        AddConfigAttrDatas(checkValueList, attrDataPosList, cfgAttr, true);
                        AddConfigAttrDatas(unCheckValueList, attrDataPosList, cfgAttr, false);
                        break;
                    }
                // No branch above sets RadioButton, so this runs only if the ConfigAttribute
                // already had it. It uses the config-level positions and check values only, so
                // those data elements must precede the attr inside the config.
                case ConfigAttrDispType.RadioButton:
                    {
                        AddConfigAttrDatas(checkValueList, dataPositions, cfgAttr, true);
                        break;
                    }
            }
        }

        /// <summary>
        /// Attributes are read first, while the reader still sits on the config element; the data
        /// and attr children follow, up to the closing tag.
        /// </summary>
        private void ReadConfigNode(XmlReader reader, ConfigDataBase cfgDataBase)
        {
            cfgDataBase.Id = reader.GetAttribute("id");
            string describeStr = reader.GetAttribute("describe");
            if (!string.IsNullOrEmpty(describeStr))
            {
                // Turns the two characters backslash and n written in the XML into a real line
                // break.
                cfgDataBase.Describe = describeStr.Replace("\\n", "\n");
            }

            string validBootAreaStr = reader.GetAttribute("validBootArea");
            if (!string.IsNullOrEmpty(validBootAreaStr))
            {
                // Only "1" means true; any other non-empty value sets false, and a missing
                // attribute leaves the property untouched.
                cfgDataBase.ValidBootArea = (validBootAreaStr == "1" ? true : false);
            }
			
            // Grows as data children are read, so each attr sees only the positions listed before
            // it.
            List<DataPosition> selfDataPositions = new List<DataPosition>();
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name == "config")
                {
                    break;
                }

                if (reader.NodeType == XmlNodeType.Element && reader.Name == "data")
                {
                    ReadDataNode(reader, selfDataPositions);
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == "attr")
                {
                    ConfigAttribute cfgAttr = new ConfigAttribute();
                    cfgAttr.Name = reader.GetAttribute("name");
                    // Both sizes are optional and left unset when their attribute is missing or
                    // empty.
                    string sizeStr = reader.GetAttribute("romDifSize");
                    if (!string.IsNullOrEmpty(sizeStr))
                    {
                        cfgAttr.RomDifSize = Convert.ToInt32(sizeStr);
                    }

                    sizeStr = reader.GetAttribute("bootRomSize");
                    if (!string.IsNullOrEmpty(sizeStr))
                    {
                        cfgAttr.BootRomSize = Convert.ToInt32(sizeStr);
                    }

                    ReadAttrNode(reader, cfgAttr, selfDataPositions);
                    cfgDataBase.CfgAttrList.Add(cfgAttr);
                }
            }//end while 配置节点结束
        }

        /// <summary>
        /// 读取BaseSeries节点
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="mcuCfg"></param>
        /// <param name="maskDatas"></param>
        private void ReadBaseSeriesNode(XmlReader reader, McuConfig mcuCfg, List<DataPosition> maskDatas)
        {
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name == "BaseSeries")
                {
                    break;
                }

                if (reader.NodeType == XmlNodeType.Element && reader.Name == "config")
                {
                    ConfigDataBase tmpCfg = new ConfigDataBase();
                    ReadConfigNode(reader, tmpCfg);
                    mcuCfg.ConfigDataBaseList.Add(tmpCfg);
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == "conflicts")
                {
                    ReadConflictsNode(reader, mcuCfg.ConflictInfo);
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == "mask")
                {
                    ReadMaskNode(reader, maskDatas);
                }
            }//end while

            // Appended only after the whole series is read, so it is the last entry when ReadXml
            // calls CreateMcuNameInfo.
            _mcuConfigList.Add(mcuCfg);
        }

        /// <summary>
        /// Delegates to ReadDataNode, which ends at a closing data tag rather than a closing mask
        /// tag.
        /// </summary>
        private void ReadMaskNode(XmlReader reader, List<DataPosition> maskDatas)
        {
            ReadDataNode(reader, maskDatas);
        }

        /// <summary>
        /// Each conflict child becomes one group of attribute paths, kept in document order.
        /// </summary>
        private void ReadConflictsNode(XmlReader reader, List<List<string>> conflicts)
        {
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name == "conflicts")
                {
                    break;
                }

                if (reader.NodeType == XmlNodeType.Element && reader.Name == "conflict")
                {
                    List<string> conflictList = new List<string>();
                    ReadConflictNode(reader, conflictList);
                    conflicts.Add(conflictList);
                }
            }//end while
        }

        /// <summary>
        /// Collects the path attribute of every attrpath child.
        /// </summary>
        private void ReadConflictNode(XmlReader reader, List<string> conflict)
        {
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name == "conflict")
                {
                    break;
                }

                if (reader.NodeType == XmlNodeType.Element && reader.Name == "attrpath")
                {
                    conflict.Add(reader.GetAttribute("path"));
                }
            }//end while
        }

        /// <summary>
        /// Parses every config under an add changeWay in full; merging into the derived list
        /// happens later in AddCfgDataBase.
        /// </summary>
        private void ReadAddChangeWayNode(XmlReader reader, List<ConfigDataBase> addCfgDatas)
        {
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name == "changeWay")
                {
                    break;
                }

                if (reader.NodeType == XmlNodeType.Element && reader.Name == "config")
                {
                    ConfigDataBase tmpCfg = new ConfigDataBase();
                    ReadConfigNode(reader, tmpCfg);
                    addCfgDatas.Add(tmpCfg);
                }
            }//end while
        }

        /// <summary>
        /// For each config under a del changeWay, records which base config it targets and which
        /// attributes to drop. An id that matches no base config records nothing, and its children
        /// are passed over by this loop.
        /// </summary>
        private void ReadDelChangeWayNode(XmlReader reader, List<ConfigDataBase> baseCfgDatas, List<InheritChangeInfo> changeInfoList)
        {
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name == "changeWay")
                {
                    break;
                }

                if (reader.NodeType == XmlNodeType.Element && reader.Name == "config")
                {
                    bool delAll = false;
                    string tmpStr = reader.GetAttribute("id");
                    if (!string.IsNullOrEmpty(reader.GetAttribute("delAll")))
                    {
                        // Any numeric value above 0 deletes the whole config; 0 or a missing
                        // attribute keeps it and reads its attr children.
                        delAll = (Convert.ToByte(reader.GetAttribute("delAll")) > 0 ? true : false);
                    }

                    // Only the first base config with this id is matched.
                    for (int i = 0; i < baseCfgDatas.Count; i++)
                    {
                        if (baseCfgDatas[i].Id == tmpStr)
                        {
                            int attrCount = baseCfgDatas[i].CfgAttrList.Count;
                            InheritChangeInfo changeInfo = new InheritChangeInfo(attrCount);
                            changeInfo.CfgIndex = i;
                            changeInfo.IsDelAll = delAll;
                            if (!delAll)
                            {
                                // Each attr child's text names one attribute to drop. Its state
                                // entry becomes 0, and DelCfgDataBase keeps only entries equal to
                                // 1.
                                tmpStr = "";
                                while (reader.Read())
                                {
                                    if (reader.NodeType == XmlNodeType.EndElement && reader.Name == "config")
                                    {
                                        break;
                                    }

                                    if (reader.NodeType == XmlNodeType.Element && reader.Name == "attr")
                                    {
                                        if (reader.Read())
                                        {
                                            tmpStr = reader.Value;
                                        }

                                        // A name matching no attribute is ignored; if several
                                        // attributes share a name, only the first is marked.
                                        for (int j = 0; j < attrCount; j++)
                                        {
                                            if (baseCfgDatas[i].CfgAttrList[j].Name == tmpStr)
                                            {
                                                changeInfo.AttrStateList[j] = 0;
                                                break;
                                            }
                                        }
                                    }
                                }//end while
                            }

                            changeInfoList.Add(changeInfo);
                            break;
                        }
                    }
                }
            }//end while
        }

        /// <summary>
        /// Builds a derived McuConfig from the base configs. Del and add changeWay elements may
        /// appear in any order, because both are applied only after the closing tag: deletions
        /// first, so additions merge into the surviving configs.
        /// </summary>
        private void ReadInheritSeriesNode(XmlReader reader, List<ConfigDataBase> baseCfgDatas, List<DataPosition> inheritMaskDatas)
        {
            McuConfig tmpMcuCfg = new McuConfig();
            List<ConfigDataBase> addCfgDatas = new List<ConfigDataBase>();
            List<InheritChangeInfo> changeInfoList = new List<InheritChangeInfo>();

            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name == "InheritSeries")
                {
                    break;
                }

                if (reader.NodeType == XmlNodeType.Element && reader.Name == "changeWay")
                {
                    string changeWayStr = reader.GetAttribute("way");
                    if (changeWayStr == "del")
                    {
                        ReadDelChangeWayNode(reader, baseCfgDatas, changeInfoList);
                    }
                    else if (changeWayStr == "add")
                    {
                        ReadAddChangeWayNode(reader, addCfgDatas);
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == "conflicts")
                {
                    // The derived config's conflict groups come only from this element; none are
                    // copied from the base series.
                    ReadConflictsNode(reader, tmpMcuCfg.ConflictInfo);
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == "mask")
                {
                    ReadMaskNode(reader, inheritMaskDatas);
                }
            }//end while

            DelCfgDataBase(baseCfgDatas, changeInfoList, tmpMcuCfg.ConfigDataBaseList);
            AddCfgDataBase(addCfgDatas, tmpMcuCfg.ConfigDataBaseList);
            // Added last so that CreateMcuNameInfo finds it at the end of McuConfigList.
            _mcuConfigList.Add(tmpMcuCfg);
        }

        /// <summary>
        /// Walks the base configs in order. A config without change info goes through Global.Clone
        /// whole, and a delAll config is dropped. Any other config is rebuilt with its Id, its
        /// Describe, its ValidBootArea and the attributes whose state is 1.
        /// </summary>
        private void DelCfgDataBase(List<ConfigDataBase> baseCfgDatas,List<InheritChangeInfo> changeInfoList, List<ConfigDataBase> cfgDatas)
        {
            int i = 0;
            int j = 0;
            int k = 0;
            for (i = 0; i < baseCfgDatas.Count; i++)
            {
                bool foundCfg = false;
                // After this loop, k is the index of the first change info for base config i; when
                // there is none, k equals the count and is not used.
                for (k = 0; k < changeInfoList.Count; k++)
                {
                    if (changeInfoList[k].CfgIndex == i)
                    {
                        foundCfg = true;
                        break;
                    }
                }

                if (foundCfg)
                {
                    if (!changeInfoList[k].IsDelAll)
                    {
                        ConfigDataBase tmpCfg = new ConfigDataBase();
                        tmpCfg.Id = baseCfgDatas[i].Id;
                        tmpCfg.Describe = baseCfgDatas[i].Describe;
                        tmpCfg.ValidBootArea = baseCfgDatas[i].ValidBootArea;
                        // j walks AttrStateList in order, so kept attributes keep their base
                        // order; indexing CfgAttrList[j] relies on the list having been created
                        // from this config's attribute count.
                        for (j = 0; j < changeInfoList[k].AttrStateList.Count; j++)
                        {
                            if (changeInfoList[k].AttrStateList[j] == 1)
                            {
                                tmpCfg.CfgAttrList.Add(Global.Clone<ConfigAttribute>(baseCfgDatas[i].CfgAttrList[j]));
                            }
                        }
                        cfgDatas.Add(tmpCfg);
                    }
                }
                else
                {
                    cfgDatas.Add(Global.Clone<ConfigDataBase>(baseCfgDatas[i]));
                }
            }
        }

        /// <summary>
        /// Merges added configs by Id. An attribute with a matching name gets the added check and
        /// uncheck data appended after its own, a new name adds the whole attribute, and a new Id
        /// adds the whole config at the end. Adding config A with attr x to a list holding A with x
        /// and y appends to x and leaves y as it is.
        /// </summary>
        private void AddCfgDataBase(List<ConfigDataBase> addCfgDatas, List<ConfigDataBase> cfgDatas)
        {
            foreach (ConfigDataBase tmpAddCfg in addCfgDatas)
            {
                bool foundCfg = false;
                foreach (ConfigDataBase tmpCfg in cfgDatas)
                {
                    if (tmpAddCfg.Id == tmpCfg.Id)
                    {
                        foreach (ConfigAttribute tmpAddCfgAttr in tmpAddCfg.CfgAttrList)
                        {
                            bool foundAttr = false;
                            foreach (ConfigAttribute tmpCfgAttr in tmpCfg.CfgAttrList)
                            {
                                if (tmpAddCfgAttr.Name == tmpCfgAttr.Name)
                                {
                                    if (tmpAddCfgAttr.CheckAttrDataList.Count > 0)
                                    {
                                        tmpCfgAttr.CheckAttrDataList.AddRange(tmpAddCfgAttr.CheckAttrDataList);
                                    }

                                    if (tmpAddCfgAttr.UncheckAttrDataList.Count > 0)
                                    {
                                        tmpCfgAttr.UncheckAttrDataList.AddRange(tmpAddCfgAttr.UncheckAttrDataList);
                                    }

                                    foundAttr = true;
                                    break;
                                }
                            }

                            if (!foundAttr)
                            {
                                tmpCfg.CfgAttrList.Add(tmpAddCfgAttr);
                            }
                        }
                        foundCfg = true;
                        // Only the first config with the same Id receives the merge.
                        break;
                    }
                }

                if (!foundCfg)
                {
                    cfgDatas.Add(tmpAddCfg);
                }
            }
        }

        /// <summary>
        /// Every name gets the last indexes of McuConfigList and BaseInfoList, so this must run
        /// right after a series has been added; a derived series therefore reuses the most recent
        /// base info.
        /// </summary>
        private void CreateMcuNameInfo(string mcuCfgSeries, int baseMaskDatasCount, int inheritMaskDatasCount)
        {
            int cfgIdx = _mcuConfigList.Count() - 1;
            int baseInfoIdx = _baseInfoList.Count() - 1;
            int maskDatasIdx = -1;
            // The mask id is set when either count is non-zero, and it is the last mask list
            // added. A masked base at index 0 followed by an unmasked derived series gives 0; with
            // both counts at 0 it stays -1.
            if (inheritMaskDatasCount > 0 || (inheritMaskDatasCount == 0 && baseMaskDatasCount > 0))
            {
                maskDatasIdx = _maskDatasList.Count - 1;
            }
            // RemoveEmptyEntries drops blanks, so "A,,B" yields entries A and B with identical
            // ids; surrounding spaces are not trimmed.
            string[] names = mcuCfgSeries.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string name in names)
            {
                McuConfigNameInfo nameInfo = new McuConfigNameInfo() 
                { 
                    McuCfgSeries = name, 
                    McuCfgId = cfgIdx,
                    McuBaseInfoId = baseInfoIdx,
                    McuMaskDatasId = maskDatasIdx
                };
                _nameInfoList.Add(nameInfo);
            }
        }
    }
}
