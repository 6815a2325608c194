/*
 * A single-instance dockable panel that lists the current MCU's configuration as name/value rows
 * and logs what changed between refreshes. DisplayConfigInfo rebuilds both the list view and
 * _configItemsDic from Global.mcu, so the dictionary always mirrors the rows on screen.
 * UpdateConfigView copies that dictionary, calls DisplayConfigInfo, then compares the old and new
 * values and sends any differences to FrmOutput. A double-click on the list runs whatever delegate
 * was assigned to ShowConfigDialog. When the form closes, the stored instance is cleared so the
 * next Instance access builds a new form.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;
using Writer;
using System.Drawing.Drawing2D;


namespace belmeto
{
    public partial class FrmAction : DockContent
    {
        /// <summary>
        /// 让外部函数执行配置窗口内容
        /// </summary>
        public Action ShowConfigDialog;

        /// <summary>
        /// 使用单例模式
        /// </summary>
        private static FrmAction _instance = null;
        /// <summary>
        /// The form is created on first access, and again on the next access after FormClosed has
        /// cleared _instance.
        /// </summary>
        public static FrmAction Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new FrmAction();
                }
                return _instance;
            }
        }

        /// <summary>
        /// 保存配置项的名字和配置值，用于对配置发生修改时产生相关修改信息
        /// </summary>
        private Dictionary<string, string> _configItemsDic;

        /// <summary>
        /// 产生配置发生改变的信息
        /// </summary>
        public List<string> _cfgDatasChangedInfos = new List<string>();

        /// <summary>
        /// 选择的MCU名字在配置表中的名称
        /// </summary>
        private readonly string MCU_NAME_LABLE = "McuType";

        public FrmAction()
        {
            InitializeComponent();
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Font = new Font("Microsoft Sans Serif", 13F, FontStyle.Regular, GraphicsUnit.Pixel, ((byte)(134)));
            _configItemsDic = new Dictionary<string, string>();             //保存配置项的名字和配置值，用于对配置发生修改时产生相关修改信息
        }

        /// <summary>
        /// 更新配置显示
        /// </summary>
        public void UpdateConfigView()
        {
            // The copy must be taken before DisplayConfigInfo clears and refills _configItemsDic;
            // otherwise the comparison below would only see the new values.
            Dictionary<string, string> tempConfigItemDic = new Dictionary<string, string>(_configItemsDic);            //暂存更新前的信息

            DisplayConfigInfo();                                                //更新配置显示

            if (tempConfigItemDic.Count == 0)                                   //暂存数据量为0，没有可比较的，跳出
            {
                return;
            }

            //与之前板子数据做比较
            _cfgDatasChangedInfos.Clear();
            // Both dictionaries hold McuType here, because DisplayConfigInfo adds it first and the
            // snapshot is known to be non-empty.
            if (tempConfigItemDic[MCU_NAME_LABLE] == _configItemsDic[MCU_NAME_LABLE])   //选择芯片型号没变，则判断哪些数据发生变化
            {
                foreach (var item in _configItemsDic)
                {
                    // Only keys present both before and after are compared, so rows that appear or
                    // disappear are not reported. Example: Osc going from 4M to 8M gives "Osc"
                    // padded to 16 characters, then ":4M->8M ".
                    if (tempConfigItemDic.ContainsKey(item.Key) && tempConfigItemDic[item.Key] != item.Value)
                    {
                        _cfgDatasChangedInfos.Add(string.Format( "{0}:{1}->{2} ", item.Key.PadRight(16), tempConfigItemDic[item.Key], item.Value));
                    }
                }
            }
            else                                                        //变了，则只判断型号是否发生变化
            {
                // When the chip changes, the item sets are not comparable, so a single line such
                // as "McuType         :A->B " is the whole report.
                _cfgDatasChangedInfos.Add(string.Format("{0}:{1}->{2} ", MCU_NAME_LABLE.PadRight(16), tempConfigItemDic[MCU_NAME_LABLE], _configItemsDic[MCU_NAME_LABLE]));
            }

            if (_cfgDatasChangedInfos.Count > 0)
            {
                // The header goes in only when there is at least one change, so nothing is logged
                // for an unchanged refresh; the list stays readable until the next call clears it.
                _cfgDatasChangedInfos.Insert(0, WriterStrings.ConfigDatasChangedInfo);
                StringBuilder text = new StringBuilder();
                foreach (var item in _cfgDatasChangedInfos)
                {
                    text.AppendLine(item);
                }
                FrmOutput.Instance.LogAppend(text.ToString(), Color.Black);
            }
        }

        /// <summary>
        /// 窗口加载时初始化列表的列
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FrmConfigDisp_Load(object sender, EventArgs e)
        {
            // The columns are added once on Load, each half the form width; Resize keeps that
            // split.
            this.lvConfigDisp.View = View.Details;
            this.lvConfigDisp.Columns.Add("Config", this.Width / 2, HorizontalAlignment.Center);
            this.lvConfigDisp.Columns.Add("Value", this.Width / 2, HorizontalAlignment.Center);
        }

        /// <summary>
        /// 显示配置信息到列表
        /// </summary>
        public void DisplayConfigInfo()
        {
            // BeginUpdate and EndUpdate suspend redrawing while every row is removed and added
            // again.
            this.lvConfigDisp.BeginUpdate();
            this.lvConfigDisp.Items.Clear();
            // The dictionary is cleared along with the rows so that both describe the same set of
            // items.
            _configItemsDic.Clear();

            //最上一行显示芯片的型号
            var itme = new ListViewItem();
            itme.Text = MCU_NAME_LABLE;
            itme.SubItems.Add(Global.mcu.Name);
            this.lvConfigDisp.Items.Add(itme);
            // Dictionary.Add throws ArgumentException on a repeated key, so every row name
            // produced below has to be unique, including against McuType.
            _configItemsDic.Add(MCU_NAME_LABLE, Global.mcu.Name);     //保存配置项的名字和配置值
            foreach (var cfgData in Global.mcu.CfgDataProcessor.CurCfgDataTable)
            {
                //显示下拉框的配置信息
                if (cfgData.RadioAttrList.Count > 0)
                {
                    string configName = cfgData.CfgId;
                    // SelRadioAttrIndex has to be a valid index into RadioAttrList, or the indexer
                    // throws.
                    string configValue = cfgData.RadioAttrList[cfgData.SelRadioAttrIndex];

                    ListViewItem itm = new ListViewItem();
                    itm.Text = configName;
                    itm.SubItems.Add(configValue);
                    this.lvConfigDisp.Items.Add(itm);

                    _configItemsDic.Add(configName, configValue);
                }

                //显示checkbox的配置信息
                foreach (var chkAttr in cfgData.CheckAttrList)
                {
                    // Each checkbox gets its own row named like "CfgId[Name]", with ENABLE or
                    // DISABLE as its value.
                    string configName = string.Format("{0}[{1}]", cfgData.CfgId, chkAttr.Name);
                    string configValue = (chkAttr.Checked) ? "ENABLE" : "DISABLE";

                    ListViewItem itm = new ListViewItem();
                    itm.Text = configName;
                    itm.SubItems.Add(configValue);
                    this.lvConfigDisp.Items.Add(itm);

                    _configItemsDic.Add(itm.Text, itm.SubItems[1].Text);
                }

                //显示自定义配置信息
                if (cfgData.TextBoxData.TextBoxDataList.Count > 0)
                {
                    StringBuilder builder = new StringBuilder("0x");
                    // The list is written from its last element to its first, each as at least two
                    // uppercase hex digits. Example: {0x34, 0x12} gives "0x1234".
                    for (int i = cfgData.TextBoxData.TextBoxDataList.Count - 1; i >= 0; i--)
                    {
                        builder.AppendFormat("{0:X2}", cfgData.TextBoxData.TextBoxDataList[i]);
                    }

                    ListViewItem itm = new ListViewItem();
                    itm.Text = cfgData.CfgId;
                    itm.SubItems.Add(builder.ToString());
                    this.lvConfigDisp.Items.Add(itm);

                    // This uses CfgId alone as the key, so a config with both a radio list and
                    // text-box data would add the same key twice.
                    _configItemsDic.Add(cfgData.CfgId, itm.SubItems[1].Text);
                }
            }

            this.lvConfigDisp.EndUpdate();
        }

        /// <summary>
        /// 改变窗体大小时
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FrmConfigDisp_Resize(object sender, EventArgs e)
        {
            foreach (ColumnHeader item in this.lvConfigDisp.Columns)
            {
                // Keeps both columns at half the form width whenever the form is resized.
                item.Width = this.Width / 2;
            }
        }

        /// <summary>
        /// 保存窗口停靠状态
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FrmConfigDisp_DockStateChanged(object sender, EventArgs e)
        {
            if (Instance != null)
            {
                // Unknown and Hidden are not stored, so the saved value stays the last docked or
                // floating state.
                if (DockState == DockState.Unknown || DockState == DockState.Hidden)
                {
                    return;
                }
                Global.ms_FrmConfigDisp = this.DockState;
            }
        }

        //关闭窗口时
        private void FrmConfigDisp_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Once cleared, the next Instance access builds a fresh form instead of returning the
            // closed one.
            _instance = null;
        }

        private void lvConfigDisp_DoubleClick(object sender, EventArgs e)
        {
            // If no handler is assigned, a double-click does nothing.
            if(this.ShowConfigDialog != null)
            {
                this.ShowConfigDialog();
            }
        }
    }
}
