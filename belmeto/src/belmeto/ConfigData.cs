/*
 * Serializable data classes that describe the configurable attributes of MCU flash or EEPROM data,
 * and the current choices made for them. McuConfig is the root: it holds ConfigDataBase entries
 * plus a nested list of conflict strings. Each ConfigDataBase lists ConfigAttribute items, and
 * each attribute carries ConfigAttrData records for its checked state, its unchecked state and a
 * text box; each record names an Index, Offset, bit value and byte length. CurrentConfigData
 * mirrors one configuration's radio, check and text-box selections. Only InheritChangeInfo has
 * logic, in its constructors; the other classes are fields with defaults.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;

namespace belmeto
{
    /// <summary>
    /// @@ 单选与复选属性描述: 属性的选项包含默认选项，如带cchip的flash--cchip启动
    /// </summary>
    [Serializable]
    public class ConfigAttribute
    {
        public string Name;                                                    // 属性名称
        public int RomDifSize;                                                 // 与其它属性、配置的flash数据不同的字节数
        public int BootRomSize;                                                // 启动区中，不同的字节数
        public ConfigAttrDispType DispType = ConfigAttrDispType.RadioButton;   // 属性显示方式
        public List<ConfigAttrData> CheckAttrDataList = new List<ConfigAttrData>(); // 每个复选框的属性值
        public List<ConfigAttrData> UncheckAttrDataList = new List<ConfigAttrData>();
        public ConfigAttrData textBoxData = new ConfigAttrData();              // TextBox属性数据
    };

    [Serializable]
    public class ConfigAttrData
    {
        public int Index { get; set; }
        public byte Offset { get; set; }
        public byte Bitvalue { get; set; }
        public byte Bytelen { get; set; }
    }

    /// <summary>
    /// @@ 属性数组属性描述:在很多MCU上的EEPROM数据属性都是以数组的形式存在
    /// @@ 数组--属性的集合
    /// </summary>
    [Serializable]
    public class ConfigAttributeArray
    {
        public string Name { get; set; }
        public int Len { get; set; }
        public List<ConfigAttribute> CfgAttrList = new List<ConfigAttribute>();
    }

    /// <summary>
    /// @@属性的内存位置定义
    /// </summary>
    [Serializable]
    public class DataPosition
    {
        public int Index { get; set; }
        public List<byte> Offsets = new List<byte>();
    }

    /// <summary>
    /// @@ 配置数据的基本信息
    /// </summary>    
    [Serializable]
    public class ConfigDataBaseInfo
    {
        public int Size = 4;                        // 每个属性占用的空间，1、2或4字节
        public int DefaultValue = 0xff;
    }

    [Serializable]
    public class ConfigDataBase
    {
        public string Id;                           // 配置编号，用于产品名称、macro头文件搜索
        public string Describe;                     // 配置描述
        public bool ValidBootArea;                  // 不同片区的内容差异是否包含启动区
        public List<ConfigAttribute> CfgAttrList = new List<ConfigAttribute>(); // 存储属性信息的链表
    };

    /// <summary>
    /// @@ 当前产品配置信息
    /// </summary>
    [Serializable]
    public class CurrentConfigData
    {
        #region 静态字段
        public string CfgId;                        // 当前配置编号，用于搜索文件头路径，产品名称等
        public string Describe;                     // 当前配置描述
        public bool ValidBootArea;                  // 不同片区的内容差异是否包含启动区
        #endregion
        #region 导入配置文件才能有的值
        /// <summary>
        /// Defaults to the four-character text "null", not a null reference, so an unset path reads
        /// as that string.
        /// </summary>
        public string Path = "null";                // 配置文件存储路径
        /// <summary>
        /// -1 marks "not filled yet": per the region heading, both sizes only get values when a
        /// configuration file is imported.
        /// </summary>
        public int RomDifSize = -1;                 // 与其它属性、配置的flash数据不同的字节数
        public int BootRomSize = -1;                // 启动区中，不同的字节数
        #endregion
        /// <summary>
        /// -1 means no radio option is chosen. For DefRadioAttrIndex it means no default option is
        /// known.
        /// </summary>
        public int SelRadioAttrIndex = -1;          // 选择哪个单选项
        public int DefRadioAttrIndex = -1;          // 恢复默认的选项
        public List<string> RadioAttrList = new List<string>(); // 单选属性链表
        public List<CurrentCheckAttr> CheckAttrList = new List<CurrentCheckAttr>(); // 复选属性链表
        public CurrentTextBox TextBoxData = new CurrentTextBox();   // 当前TextBox
    }

    [Serializable]
    public class CurrentCheckAttr
    {
        public string Name;                         // 属性名称
        public bool Checked = false;                // 属性是否选择
        public bool DefChecked = false;             // 是否为默认属性
    }

    [Serializable]
    public class CurrentTextBox
    {
        public int index = 0;
        public int byteLen = 0;
        public List<byte> TextBoxDataList = new List<byte>();
    }


    [Serializable]
    public class InheritChangeInfo
    {
        /// <summary>
        /// Both constructors start with true.
        /// </summary>
        public bool IsDelAll;           // false表示删除部分
        public int CfgIndex;            // 这个参数默认-1，在产品继承关系中，标志哪些属性已经存在flash中
        public List<int> AttrStateList; // 属性的状态--0：在前一片区定义，1:继承前一片区的内容,2:在本片区重新定义

        /// <summary>
        /// Leaves AttrStateList null, so callers that read per-attribute states need the sized
        /// constructor.
        /// </summary>
        public InheritChangeInfo()
        {
            IsDelAll = true;
            CfgIndex = -1;
        }
        /// <summary>
        /// Sets state 1 for each of attrSize attributes; for example, attrSize 3 gives [1, 1, 1]. A
        /// size of 0 gives an empty list, and a negative size throws ArgumentOutOfRangeException
        /// from the List capacity argument.
        /// </summary>
        public InheritChangeInfo(int attrSize)
        {
            IsDelAll = true;
            CfgIndex = -1;
            AttrStateList = new List<int>(attrSize);
            for (int i = 0; i < attrSize; i++)
            {
                AttrStateList.Add(1);
            }
        }
    }

    /// <summary>
    /// 序列化存储配置文件
    /// </summary>
    [Serializable]
    public class McuConfig
    {
        public List<ConfigDataBase> ConfigDataBaseList = new List<ConfigDataBase>();
        // 存储各属性是否冲突的信息
        public List<List<string>> ConflictInfo = new List<List<string>>();
    }
}
