/*
 * Edits the rolling code settings held in Global.mcu.RcodeDatas: whether it is enabled, its ROM or
 * EEPROM position, its byte length, its start address, its start value (as hex and decimal), and
 * its step. On load, the stored settings are copied into the controls. Leave and TextChanged
 * handlers then check each field, colour the field, and add or remove entries in the shared _error
 * and _warning sets. The byte-length combo, through _lastSelIndex, decides how many address and
 * value tokens each check expects. btnOK writes everything back through SetData only while _error
 * is empty; a _warning entry only shows a warning.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using Writer;
using System.Text.RegularExpressions;

namespace belmeto
{
    public class FormRollCode : Form
    {
        /// <summary>
        /// Kinds of input failure, used as keys in _error and _warning so that each field can set
        /// or clear its own entry without disturbing the others.
        /// </summary>
        enum ERROR_TYPE
        {
            ADDRESS_ERROR,
            HEXVALUE_ERROR,
            DECVALUE_ERROR,
            STEP_ERROR,
            /// <summary>
            /// Only ever stored in _warning. It is set when a chosen ROM or EEPROM byte is not
            /// 0xff, and it does not block saving.
            /// </summary>
            ROMVALUE_ERROR,
        }
        /// <summary>
        /// Chooses which token-count rule ValidateRcodeText applies and which error kind it sets or
        /// clears.
        /// </summary>
        enum DataType
        {
            Data,
            Address
        }
        private System.ComponentModel.IContainer components = null;
        private Label label1;
        private ComboBox cmbBytes;
        private Label label2;
        private ComboBox cmbRCPos;
        private CheckBox cbEnableRC;
        private Label label3;
        private TextBox tbStartAddr;
        private Label label4;
        private Label label5;
        private TextBox tbStartValueHex;
        private TextBox tbStep;
        private Button btnOK;
        private TextBox tbStartValueInt;
        private ToolTip _toolTip = new ToolTip();
        /// <summary>
        /// One entry per field that currently fails validation. Each handler adds its own kind on
        /// failure and removes it on success, and btnOK_Click refuses to save while any entry
        /// remains.
        /// </summary>
        private HashSet<ERROR_TYPE> _error = new HashSet<ERROR_TYPE>();
        /// <summary>
        /// Cleared at the start of each address check and refilled only with ROMVALUE_ERROR.
        /// btnOK_Click shows a warning for it but still saves.
        /// </summary>
        private HashSet<ERROR_TYPE> _warning = new HashSet<ERROR_TYPE>();
        /// <summary>
        /// Placeholder texts that are put back when a box is left empty. They are rebuilt whenever
        /// the byte length changes, so their token count always matches it.
        /// </summary>
        private string _rcDefaultAddrText;
        private string _rcDefaultValueText;
        /// <summary>
        /// Combo index of the byte length last applied. Address and value checks expect
        /// _lastSelIndex + 1 tokens, and cmbBytes_SelectedIndexChanged uses it to skip events that
        /// did not change the length.
        /// </summary>
        private int _lastSelIndex;
        /// <summary>
        /// Byte count handed to the ARM address expansion. It is refreshed from cmbBytes on every
        /// tbStartAddr_Leave.
        /// </summary>
        private int addrLen = 4;
        public FormRollCode()
        {

            InitializeComponent();
            AutoScaleMode = AutoScaleMode.Font;
            // Index 0 is RCPosion0. tbStartAddr_Leave compares the selected text with this string
            // to decide that the code is stored in ROM rather than EEPROM.
            cmbRCPos.Items.Add(WriterStrings.RCPosion0);
            cmbRCPos.Items.Add(WriterStrings.RCPosion1);
            cmbRCPos.SelectedIndex = 0;
            //关掉滚动码功能
            ManageRollingCodeAbility(false);
            StartPosition = FormStartPosition.CenterScreen;
        }

        private void FormRollCode_Load(object sender, EventArgs e)
        {
            InitialControlData();
        }

        /// <summary>
        /// Copies the stored rolling code settings into the controls. The combo boxes are set
        /// first, because their change events can reset the text boxes; the text boxes are filled
        /// afterwards so that the stored values win.
        /// </summary>
        private void InitialControlData()
        {
            //初始化滚动码配置
            cbEnableRC.Checked = Global.mcu.RcodeDatas.Enable;
            cmbRCPos.SelectedIndex = Global.mcu.RcodeDatas.Position;
            // Stored lengths 1 to 4 map to combo indices 0 to 3. The assignment can raise
            // cmbBytes_SelectedIndexChanged, which writes defaults into the boxes that the lines
            // below then overwrite.
            cmbBytes.SelectedIndex = Global.mcu.RcodeDatas.Length - 1;
            // Resynchronised by hand so that a later change of byte length is compared against the
            // index that was just loaded.
            _lastSelIndex = cmbBytes.SelectedIndex;
            int i = 0;
            StringBuilder sb = new StringBuilder();
            // Addresses are listed from the last list entry to the first. On ARM the loop stops
            // after one entry, so only the last stored address is shown.
            for (i = Global.mcu.RcodeDatas.Address.Count - 1; i >= 0; i--)
            {
                if (Global.mcu.McuType == McuSeriesType.ARM)
                {
                    sb.Append(string.Format("{0:X6} ", Global.mcu.RcodeDatas.Address[i]));
                    break;
                }
                else
                {
                    sb.Append(string.Format("{0:X6} ", Global.mcu.RcodeDatas.Address[i]));
                }
            }
            tbStartAddr.Text = sb.ToString().Trim();
            //Hex字符串格式的滚动码初始值
            sb.Clear();
            uint startValInt = 0;
            // Hex text puts Datas[Count-1] first, while the shift makes Datas[0] the least
            // significant byte. For example, Datas {0x34, 0x12} gives "12 34" and 0x1234 = 4660.
            for (i = Global.mcu.RcodeDatas.Datas.Count - 1; i >= 0; i--)
            {
                sb.Append(string.Format("{0:X2} ", Global.mcu.RcodeDatas.Datas[i]));
                startValInt = startValInt + (((uint)Global.mcu.RcodeDatas.Datas[i]) << (i * 8));
            }
            tbStartValueHex.Text = sb.ToString().Trim();
            //整型字符串格式的滚动码初始值
            tbStartValueInt.Text = Convert.ToString(startValInt);
            tbStep.Text = Convert.ToString(Global.mcu.RcodeDatas.Step);
            // Only computes the placeholder texts for the loaded length; the boxes keep the stored
            // values.
            SetRCodeDefaultAddrText(cmbBytes);//设置默认滚动码地址
            SetRCodeDefaultDataText(cmbBytes);//设置滚动码默认初始值d
        }
        /// <summary>
        /// Saves the dialog. The byte length is SelectedIndex + 1 and the position is the combo
        /// index cast to byte.
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            bool isOk = true;
            byte rcStep = 1;
            if (_error.Count > 0)
            {
                Global.ShowMessage(WriterStrings.InputDataError);
                return;
            }
            if (_warning.Count > 0)
            {
                Global.ShowWarning(WriterStrings.RollingAddressUnequalWarning);
            }
            // An empty or unparsable step box falls back to a step of 1 rather than blocking the
            // save.
            if (!byte.TryParse(tbStep.Text, out rcStep))
            {
                rcStep = 1;
            }
            if (isOk)
            {
                Global.mcu.RcodeDatas.SetData(tbStartAddr.Text, tbStartValueHex.Text, rcStep, cmbBytes.SelectedIndex + 1, (byte)cmbRCPos.SelectedIndex, cbEnableRC.Checked);
                this.DialogResult = DialogResult.OK;
            }
        }

        private void cbEnableRC_CheckedChanged(object sender, EventArgs e)
        {
            ManageRollingCodeAbility(cbEnableRC.Checked);
        }
        /// <summary>
        /// Enables or disables every rolling-code input together.
        /// </summary>
        private void ManageRollingCodeAbility(bool isEnable)
        {
            cmbBytes.Enabled = isEnable;
            tbStartAddr.Enabled = isEnable;
            tbStartValueHex.Enabled = isEnable;
            tbStartValueInt.Enabled = isEnable;
            tbStep.Enabled = isEnable;
            // Without EEPROM the position combo stays disabled even when rolling codes are on, so
            // the position cannot be changed from the dialog.
            if (Global.mcu.EepromSize > 0)
            {
                cmbRCPos.Enabled = isEnable;
            }
            else
            {
                cmbRCPos.Enabled = false;
            }
            // ARM always uses a four-byte code: index 3 is forced and the byte combo is locked in
            // both the enabled and the disabled state. Changing the index can raise
            // cmbBytes_SelectedIndexChanged and reset the text boxes.
            if (Global.mcu.McuType == McuSeriesType.ARM)
            {
                cmbBytes.SelectedIndex = 3;
                cmbBytes.Enabled = false;
            }

        }
        /// <summary>
        /// 滚动码地址输入数据的验证
        /// </summary>
        /// <param name="text">文本框内容</param>
        private void ValidateRcodeText(string text, TextBox tb, int byteLength, DataType type)
        {
            if (!string.IsNullOrEmpty(text))
            {
                bool isOk = true;
                StringBuilder sb = new StringBuilder();
                string[] tokens = text.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                uint startValInt = 0;
                if (DataType.Data == type && tokens.Length != byteLength || (DataType.Address == type && Global.mcu.McuType != McuSeriesType.ARM && tokens.Length != byteLength) || (DataType.Address == type && Global.mcu.McuType == McuSeriesType.ARM && tokens.Length > 1))
                {

                    isOk = false;
                }
                else
                {
                    for (int i = 0; i < tokens.Length; i++)
                    {
                        sb.Clear();
                        // The pattern "[A-Fa-f0-9]{n}" uses n = token length, so even without
                        // anchors it matches only when every character of the token is a hex
                        // digit.
                        sb.AppendFormat("[A-Fa-f0-9]{0}{1}{2}", '{', tokens[i].Length, '}');
                        isOk = Regex.IsMatch(tokens[i], sb.ToString());
                        if (!isOk)
                        {
                            break;
                        }
                        if (DataType.Data == type)
                        {
                            try
                            {
                                // Convert.ToByte with base 16 throws for tokens above FF, such as
                                // "100". That is reported here as a hex value error, and the
                                // method leaves early.
                                byte val = Convert.ToByte(tokens[i], 16);
                                // The first token is the most significant byte. For example, "12
                                // 34" gives (0x12 << 8) + 0x34 = 4660, and the decimal box shows
                                // the running total after each token.
                                startValInt = startValInt + (((uint)val) << (8 * (tokens.Length - i - 1)));
                                tbStartValueInt.Text = Convert.ToString(startValInt);
                            }
                            catch (Exception) //转换出错，找出具体位置提示
                            {
                                Global.ShowMessage(WriterStrings.InputFormatError);
                                tb.ForeColor = Color.Red;
                                _error.Add(ERROR_TYPE.HEXVALUE_ERROR);
                                return;
                            }
                        }

                    }
                }
                if (isOk)
                {
                    tb.ForeColor = Color.Black;
                    if (DataType.Data == type)
                    {
                        // The decimal box now shows this value, so an earlier decimal error is gone.
                        _error.Remove(ERROR_TYPE.HEXVALUE_ERROR);
                        _error.Remove(ERROR_TYPE.DECVALUE_ERROR);
                    }
                    else if (DataType.Address == type)
                    {
                        // The address passed the format check only. tbStartAddr_Leave then runs
                        // ValidateRcodeAddressText to check the range and duplicates.
                        _error.Remove(ERROR_TYPE.ADDRESS_ERROR);

                    }
                    return;
                }
            }
            //输入数据有误
            Global.ShowMessage(WriterStrings.InputFormatError);
            tb.ForeColor = Color.Red;
            if (DataType.Data == type)
            {
                _error.Add(ERROR_TYPE.HEXVALUE_ERROR);
            }
            else if (DataType.Address == type)
            {
                _error.Add(ERROR_TYPE.ADDRESS_ERROR);

            }

        }
        /// <summary>
        /// 地址 设置滚动码地址默认数据
        /// </summary>
        /// <param name="cmb">下拉框控件</param>
        private void SetRCodeDefaultAddrText(ComboBox cmb)
        {
            StringBuilder sb = new StringBuilder();
            int addr = 0;
            if (Global.mcu.McuType == McuSeriesType.ARM)
            {
                _rcDefaultAddrText = "000000";
                return;
            }
            for (int i = 0; i <= cmb.SelectedIndex; i++)
            {
                sb.Append(string.Format(" {0:X6}", addr++));
            }
            _rcDefaultAddrText = sb.ToString().Trim();
        }
        /// <summary>
        /// 数据 地址设置滚动码初始值默认数据
        /// </summary>
        /// <param name="cmb">下拉框控件</param>
        private void SetRCodeDefaultDataText(ComboBox cmb)
        {
            StringBuilder sb = new StringBuilder("00");
            for (int i = 0; i < cmb.SelectedIndex; i++)
            {
                sb.Append(" 00");
            }
            _rcDefaultValueText = sb.ToString();


        }
        /// <summary>
        /// 设置文本框默认显示数据
        /// </summary>
        /// <param name="tb">文本框控件</param>
        /// <param name="text">默认显示数据</param>
        private void SetRCodeDefaultTextBox(TextBox tb, string text)
        {
            tb.Text = text;
            tb.ForeColor = Color.Gray;
        }
        /// <summary>
        /// 地址及数据的字节长度下拉框改变响应事件，响应用户对滚动码地址或初值的字节长度
        /// 的配置，后续再接收存放起始地址和起始地址中数据的文本框中的数据
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cmbBytes_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Programmatic index assignments can raise this event without a real change; returning
            // here keeps user-entered text.
            if (_lastSelIndex == cmbBytes.SelectedIndex)
            {
                return;
            }
            _lastSelIndex = cmbBytes.SelectedIndex;
            SetRCodeDefaultAddrText(sender as ComboBox);
            SetRCodeDefaultDataText(sender as ComboBox);
            SetRCodeDefaultTextBox(tbStartAddr, _rcDefaultAddrText);
            SetRCodeDefaultTextBox(tbStartValueHex, _rcDefaultValueText);
            tbStartValueInt.Text = "0";
            tbStep.Text = "1";

        }

        private void tbStartAddr_Enter(object sender, EventArgs e)
        {
        }


        /// <summary>
        /// Validates the address box in two stages. First the token format and count, then the
        /// range, duplicates and alignment, but only if the first stage left no ADDRESS_ERROR.
        /// </summary>
        private void tbStartAddr_Leave(object sender, EventArgs e)
        {
            TextBox tb = sender as TextBox;
            addrLen = cmbBytes.SelectedIndex + 1;
            // An empty box gets the grey default back and is not validated. An earlier
            // ADDRESS_ERROR stays in _error.
            if (string.IsNullOrEmpty(tb.Text))
            {
                tb.Text = _rcDefaultAddrText;
                tb.ForeColor = Color.Gray;
                return;

            }
            tb.Text = tb.Text.Trim();
            ValidateRcodeText(tb.Text, tb, _lastSelIndex + 1, DataType.Address);
            // ValidateRcodeText removes ADDRESS_ERROR on success, so any entry found here comes
            // from this input's format failure.
            foreach (ERROR_TYPE et in _error)
            {
                if (et.Equals(ERROR_TYPE.ADDRESS_ERROR))
                {
                    return;
                }
            }
            ValidateRcodeAddressText(tb, cmbRCPos.SelectedItem.ToString() == WriterStrings.RCPosion0, addrLen);




        }

        private void tbStartAddr_MouseHover(object sender, EventArgs e)
        {
            if (Global.mcu.McuType == McuSeriesType.ARM)
            {
                _toolTip.Show(WriterStrings.RcAddressTipARM, sender as TextBox);
            }
            else
            {
                _toolTip.Show(WriterStrings.RcAddressTip, sender as TextBox);

            }
        }

        /// <summary>
        /// Gives live colour feedback while typing, based only on the token count. It changes
        /// neither _error nor anything on ARM, where a single address is expected.
        /// </summary>
        private void tbStartAddr_TextChanged(object sender, EventArgs e)
        {
            TextBox tb = sender as TextBox;
            string[] strAddr = tb.Text.Trim().Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (Global.mcu.McuType == McuSeriesType.ARM)
                return;
            if (strAddr.Length != _lastSelIndex + 1)
            {
                tb.ForeColor = Color.Red;
            }
            else
            {
                tb.ForeColor = Color.Black;
            }
        }
        /// <summary>
        /// 判断地址是否合理
        /// </summary>
        /// <param name="tb">要判断的文本框</param>
        /// <param name="isrom">是否是ROM</param>
        /// <returns></returns>
        private bool ValidateRcodeAddressText(TextBox tb, bool isrom, int addrLen)
        {
            string[] strAddr = tb.Text.Trim().Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            _warning.Remove(ERROR_TYPE.ROMVALUE_ERROR);
            ISet<int> addressSet = new HashSet<int>();
            for (int i = strAddr.Length - 1; i >= 0; i--)
            {
                // An address of more than six hex digits lies past every memory: the rolling code
                // keeps three bytes of each address.
                if (strAddr[i].TrimStart('0').Length > 6)
                {
                    Global.ShowError(isrom ? WriterStrings.RollingAddressExceedROMAdressRange : WriterStrings.RollingAddressExceedDataAdressRange);
                    tb.ForeColor = Color.Red;
                    _error.Add(ERROR_TYPE.ADDRESS_ERROR);
                    return false;
                }
                // Duplicates are compared by numeric value, so "10" and "010" collide.
                if (!addressSet.Add(Convert.ToInt32(strAddr[i], 16)))
                {
                    Global.ShowError(WriterStrings.RollingAddressRepeatError);
                    tb.ForeColor = Color.Red;
                    _error.Add(ERROR_TYPE.ADDRESS_ERROR);
                    return false;
                }
            }
            // An ARM start address must be a multiple of 4 and is expanded to addrLen consecutive
            // addresses, which ManageRollingCodeAbility fixes at 4. For example, 0x100 becomes
            // 0x100, 0x101, 0x102 and 0x103.
            if (Global.mcu.McuType == McuSeriesType.ARM && addressSet.Count == 1)
            {
                int addr = addressSet.ElementAt(0);
                if (addr % 4 != 0)
                {
                    Global.ShowError(String.Format("{0}", WriterStrings.CodeAddressMust));
                    tb.ForeColor = Color.Red;
                    _error.Add(ERROR_TYPE.ADDRESS_ERROR);
                    return false;
                }
                for (int i = 1; i < addrLen; i++)
                {
                    addressSet.Add(++addr);
                }
            }

            if (isrom)
            {
                //滚动码数据存放在ROM中
                if (Global.mcu.McuType == McuSeriesType.SMCMC)
                {
                    // For SMCMC each address maps to index addr * 2 in RomDatas, so address 5 is
                    // checked at index 10. Only that entry is compared with 0xff.
                    foreach (int addr in addressSet)
                    {
                        if (addr * 2 < Global.mcu.RomDatas.Count)
                        {
                            if (Global.mcu.RomDatas[addr * 2] != 0xff)
                            {
                                _warning.Add(ERROR_TYPE.ROMVALUE_ERROR);
                            }
                        }
                        else
                        {
                            Global.ShowError(WriterStrings.RollingAddressExceedROMAdressRange);
                            tb.ForeColor = Color.Red;
                            _error.Add(ERROR_TYPE.ADDRESS_ERROR);
                            return false;
                        }

                    }
                }
                else
                {
                    // Other series index RomDatas directly by address. An address at or past Count
                    // is out of range.
                    foreach (int addr in addressSet)
                    {
                        if (addr < Global.mcu.RomDatas.Count)
                        {
                            if (Global.mcu.RomDatas[addr] != 0xff)
                            {
                                _warning.Add(ERROR_TYPE.ROMVALUE_ERROR);
                            }
                        }
                        else
                        {
                            Global.ShowError(WriterStrings.RollingAddressExceedROMAdressRange);
                            tb.ForeColor = Color.Red;
                            _error.Add(ERROR_TYPE.ADDRESS_ERROR);
                            return false;
                        }

                    }
                }

            }
            else
            {
                //滚动码数据存放在EEPROM中
                if (Global.mcu.McuType == McuSeriesType.SMCMC && Global.mcu.EEBitNum > 8)
                {
                    foreach (int addr in addressSet)
                    {
                        if (addr * 2 < Global.mcu.EeDatas.Count)
                        {
                            if (Global.mcu.EeDatas[addr * 2] != 0xff)
                            {
                                _warning.Add(ERROR_TYPE.ROMVALUE_ERROR);
                            }
                        }
                        else
                        {
                            Global.ShowError(WriterStrings.RollingAddressExceedDataAdressRange);
                            tb.ForeColor = Color.Red;
                            _error.Add(ERROR_TYPE.ADDRESS_ERROR);
                            return false;
                        }
                    }
                }
                else
                {
                    foreach (int addr in addressSet)
                    {
                        if (addr < Global.mcu.EeDatas.Count)
                        {
                            if (Global.mcu.EeDatas[addr] != 0xff)
                            {
                                _warning.Add(ERROR_TYPE.ROMVALUE_ERROR);
                            }
                        }
                        else
                        {
                            Global.ShowError(WriterStrings.RollingAddressExceedDataAdressRange);
                            tb.ForeColor = Color.Red;
                            _error.Add(ERROR_TYPE.ADDRESS_ERROR);
                            return false;
                        }

                    }
                }

            }
            tb.ForeColor = Color.Black;
            _error.Remove(ERROR_TYPE.ADDRESS_ERROR);
            return true;
        }


        private void tbStartValueHex_Enter(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// An empty box gets the grey default back. Otherwise the strict check runs, which demands
        /// exactly the selected number of tokens, unlike the looser check used while typing.
        /// </summary>
        private void tbStartValueHex_Leave(object sender, EventArgs e)
        {
            TextBox tb = sender as TextBox;
            if (string.IsNullOrEmpty(tb.Text))
            {
                tb.Text = _rcDefaultValueText;
                tb.ForeColor = Color.Gray;
                return;

            }
            ValidateRcodeText(tb.Text.Trim(), tb, _lastSelIndex + 1, DataType.Data);
        }

        private void tbStartValueHex_MouseHover(object sender, EventArgs e)
        {
            _toolTip.Show(WriterStrings.RcDataHexTip, sender as TextBox);
        }
        /// <summary>
        /// Only reacts to the user's typing. When code sets this text while the box is not focused,
        /// for example from ChangeStartValueFormart, the event is ignored, so the two value boxes
        /// do not update each other in a loop.
        /// </summary>
        private void tbStartValueHex_TextChanged(object sender, EventArgs e)
        {
            TextBox tb = sender as TextBox;
            if (tb.Focused)
            {
                tbStartValueHex.ForeColor = Color.Black;
                VerifyRCData(tb, 16);
            }

        }
        /// <summary>
        /// Also gated on focus, so updates to the decimal box from the hex checks do not run the
        /// decimal check.
        /// </summary>
        private void tbStartValueInt_TextChanged(object sender, EventArgs e)
        {
            TextBox tb = sender as TextBox;
            if (tb.Focused)
            {
                tbStartValueInt.ForeColor = Color.Black;
                VerifyRCData(tb, 10);
            }
        }
        /// <summary>
        /// Live check for the hex (base 16) or decimal (base 10) start value. It updates the
        /// matching error kind and shows a failure as a red background, separate from the text
        /// colour that the Leave checks use.
        /// </summary>
        private bool VerifyRCData(TextBox tb, int fromBase)
        {
            string value = tb.Text.Trim();
            int byteLen = cmbBytes.SelectedIndex + 1;
            bool isCompliant = false;
            if (fromBase == 16)
            {//十六进制转换
                isCompliant = ValidateRcodeHexText(value, byteLen, 1);
                if (isCompliant)
                {
                    _error.Remove(ERROR_TYPE.HEXVALUE_ERROR);
                }
                else
                {
                    _error.Add(ERROR_TYPE.HEXVALUE_ERROR);
                }
            }
            else if (fromBase == 10)
            {//十进制转换
                isCompliant = ValidateRcodeDecText(value, byteLen);
                if (isCompliant)
                {
                    _error.Remove(ERROR_TYPE.DECVALUE_ERROR);
                }
                else
                {
                    _error.Add(ERROR_TYPE.DECVALUE_ERROR);
                }
            }
            tb.BackColor = Color.White;
            if (!isCompliant)
            {
                tb.BackColor = Color.Red;
            }
            return isCompliant;
        }
        /// <summary>
        /// With type 1, the check accepts up to byteLength hex tokens, so partial input passes
        /// while typing, and it mirrors the big-endian value into the decimal box. For example, "12
        /// 3" gives 0x1203 = 4611. With type 0, it checks hex characters only. Empty text passes.
        /// </summary>
        private bool ValidateRcodeHexText(string text, int byteLength, byte type)
        {
            if (!string.IsNullOrEmpty(text))
            {
                bool isOk = true;
                StringBuilder sb = new StringBuilder();
                string[] strData = text.Split(new char[] { ' ' });
                uint startValInt = 0;
                if (1 == type && strData.Length > byteLength)
                {
                    isOk = false;
                }
                else
                {
                    for (int i = 0; i < strData.Length; i++)
                    {
                        sb.Clear();
                        if (type == 0)
                        {
                            sb.AppendFormat("[A-Fa-f0-9]{0}{1}{2}", '{', strData[i].Length, '}');
                        }
                        else if (1 == type)
                        {
                            sb.AppendFormat("[A-Fa-f0-9]{0}{1}{2}", '{', strData[i].Length, '}');
                        }
                        isOk = Regex.IsMatch(strData[i], sb.ToString());
                        if (!isOk)
                        {
                            Global.ShowMessage(WriterStrings.InputFormatError);
                            return false;
                        }
                        if (1 == type)
                        {
                            try
                            {
                                // Tokens above FF, such as "1FF", make Convert.ToByte throw and
                                // are reported as out of range.
                                byte val = Convert.ToByte(strData[i], 16);
                                startValInt = startValInt + (((uint)val) << (8 * (strData.Length - i - 1)));
                            }
                            catch (Exception) //转换出错，找出具体位置提示
                            {
                                Global.ShowMessage(WriterStrings.InputDataOutRangeError);
                                return false;
                            }
                        }
                    }
                }
                if (isOk)
                {
                    if (1 == type)
                    {
                        tbStartValueInt.Text = Convert.ToString(startValInt);
                        tbStartValueInt.BackColor = Color.White;
                        // The decimal box now holds a value that was derived correctly, so an
                        // earlier decimal failure is cleared along with its red background.
                        _error.Remove(ERROR_TYPE.DECVALUE_ERROR);
                    }
                }
                return isOk;

            }
            return true;
        }
        /// <summary>
        /// Accepts plain digits that fit the selected byte length, then rewrites the hex box to
        /// match. For example, 4660 with two bytes becomes "12 34", while 65536 with two bytes is
        /// rejected.
        /// </summary>
        private bool ValidateRcodeDecText(string text, int byteLen)
        {

            if (IsNumber(text))
            {
                try
                {
                    // Values above 4294967295 make Convert.ToUInt32 throw; the catch below reports
                    // them as out of range.
                    ulong valInt = Convert.ToUInt32(text);
                    ulong maxValue;
                    switch (byteLen)
                    {
                        case 1:
                            maxValue = 0xff;
                            break;
                        case 2:
                            maxValue = 0xffff;
                            break;
                        case 3:
                            maxValue = 0xffffff;
                            break;
                        default:
                            maxValue = 0xffffffff;
                            break;
                    }
                    if (valInt > maxValue)
                    {
                        Global.ShowMessage(WriterStrings.InputDataOutRangeError);
                        return false;
                    }
                    // Always eight hex digits, so ChangeStartValueFormart can cut the needed bytes
                    // from the right end.
                    string hexValue = string.Format("{0:X8}", valInt);
                    ChangeStartValueFormart(hexValue, byteLen);
                    return true;
                }
                catch (Exception)
                {
                    Global.ShowMessage(WriterStrings.InputDataOutRangeError);
                    return false;
                }

            }
            else
            {
                Global.ShowMessage(WriterStrings.InputFormatError);
                return false;
            }


        }

        private void tbStartValueInt_MouseHover(object sender, EventArgs e)
        {
            _toolTip.Show(WriterStrings.RcDataIntTip, sender as TextBox);
        }

        /// <summary>
        /// Accepts 1 to 255. byte.TryParse already refuses values above 255 and signs, so the range
        /// test only rejects 0. An empty box returns without touching _error, and btnOK_Click then
        /// saves a step of 1.
        /// </summary>
        private void tbStep_TextChanged(object sender, EventArgs e)
        {
            byte step = 0;
            if (tbStep.Text.Length == 0)
            {
                return;
            }
            else if (byte.TryParse(tbStep.Text.Trim(), out step) && (step >= 1 && step <= 255))
            {
                (sender as TextBox).ForeColor = Color.Black;
                _error.Remove(ERROR_TYPE.STEP_ERROR);

            }
            else
            {
                _error.Add(ERROR_TYPE.STEP_ERROR);
                (sender as TextBox).ForeColor = Color.Red;
                Global.ShowMessage(WriterStrings.InputError);

            }
        }

        private void tbStep_MouseHover(object sender, EventArgs e)
        {
            _toolTip.Show(WriterStrings.RcStepTip, sender as TextBox);
        }

        /// <summary>
        /// 判断数字
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        bool IsNumber(string s)
        {
            if (string.IsNullOrWhiteSpace(s))
            {
                return false;
            }
            else
            {
                Regex digitsOnly = new Regex("^[0-9]*$");
                return digitsOnly.IsMatch(s);
            }
        }
        /// <summary>
        /// 调整十进制转换十六进制的字符串格式，是字符串长度与需求相匹配
        /// </summary>
        /// <param name="value">十进制转换的十六进制字符串</param>
        /// <param name="byteLen">滚动码地址字节数</param>
        private void ChangeStartValueFormart(string value, int byteLen)
        {
            value = value.Substring(8 - byteLen * 2);
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < byteLen; i++)
            {
                sb.Append(value.Substring(i * 2, 2));
                sb.Append(" ");
            }
            tbStartValueHex.Text = sb.ToString().Trim();
            // The hex box now matches a decimal value that was just checked, so its error and
            // colour are reset.
            _error.Remove(ERROR_TYPE.HEXVALUE_ERROR);
            tbStartValueHex.ForeColor = Color.Black;
        }

        /// <summary>
        /// _toolTip is created outside the components container, so it is disposed of here
        /// explicitly.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            if (disposing)
            {
                _toolTip.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls and wires their events. Texts, layout and the four byte-length items
        /// come from the form's resources. cmbBytes is a drop-down list, so its index always names
        /// one of those four lengths.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormRollCode));
            this.label1 = new Label();
            this.cmbBytes = new ComboBox();
            this.label2 = new Label();
            this.cmbRCPos = new ComboBox();
            this.cbEnableRC = new CheckBox();
            this.label3 = new Label();
            this.tbStartAddr = new TextBox();
            this.label4 = new Label();
            this.label5 = new Label();
            this.tbStartValueHex = new TextBox();
            this.tbStep = new TextBox();
            this.btnOK = new Button();
            this.tbStartValueInt = new TextBox();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // cmbBytes
            // 
            resources.ApplyResources(this.cmbBytes, "cmbBytes");
            this.cmbBytes.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cmbBytes.FormattingEnabled = true;
            this.cmbBytes.Items.AddRange(new object[] {
                resources.GetString("cmbBytes.Items"),
                resources.GetString("cmbBytes.Items1"),
                resources.GetString("cmbBytes.Items2"),
                resources.GetString("cmbBytes.Items3")});
            this.cmbBytes.Name = "cmbBytes";
            this.cmbBytes.SelectedIndexChanged += new EventHandler(this.cmbBytes_SelectedIndexChanged);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // cmbRCPos
            // 
            resources.ApplyResources(this.cmbRCPos, "cmbRCPos");
            this.cmbRCPos.FormattingEnabled = true;
            this.cmbRCPos.Name = "cmbRCPos";
            // 
            // cbEnableRC
            // 
            resources.ApplyResources(this.cbEnableRC, "cbEnableRC");
            this.cbEnableRC.Name = "cbEnableRC";
            this.cbEnableRC.UseVisualStyleBackColor = true;
            this.cbEnableRC.CheckedChanged += new EventHandler(this.cbEnableRC_CheckedChanged);
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // tbStartAddr
            // 
            resources.ApplyResources(this.tbStartAddr, "tbStartAddr");
            this.tbStartAddr.Name = "tbStartAddr";
            this.tbStartAddr.TextChanged += new EventHandler(this.tbStartAddr_TextChanged);
            this.tbStartAddr.Enter += new EventHandler(this.tbStartAddr_Enter);
            this.tbStartAddr.Leave += new EventHandler(this.tbStartAddr_Leave);
            this.tbStartAddr.MouseHover += new EventHandler(this.tbStartAddr_MouseHover);
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // tbStartValueHex
            // 
            resources.ApplyResources(this.tbStartValueHex, "tbStartValueHex");
            this.tbStartValueHex.Name = "tbStartValueHex";
            this.tbStartValueHex.TextChanged += new EventHandler(this.tbStartValueHex_TextChanged);
            this.tbStartValueHex.Enter += new EventHandler(this.tbStartValueHex_Enter);
            this.tbStartValueHex.Leave += new EventHandler(this.tbStartValueHex_Leave);
            this.tbStartValueHex.MouseHover += new EventHandler(this.tbStartValueHex_MouseHover);
            // 
            // tbStep
            // 
            resources.ApplyResources(this.tbStep, "tbStep");
            this.tbStep.Name = "tbStep";
            this.tbStep.TextChanged += new EventHandler(this.tbStep_TextChanged);
            this.tbStep.MouseHover += new EventHandler(this.tbStep_MouseHover);
            // 
            // btnOK
            // 
            resources.ApplyResources(this.btnOK, "btnOK");
            this.btnOK.Name = "btnOK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new EventHandler(this.btnOK_Click);
            // 
            // tbStartValueInt
            // 
            resources.ApplyResources(this.tbStartValueInt, "tbStartValueInt");
            this.tbStartValueInt.Name = "tbStartValueInt";
            this.tbStartValueInt.TextChanged += new EventHandler(this.tbStartValueInt_TextChanged);
            this.tbStartValueInt.MouseHover += new EventHandler(this.tbStartValueInt_MouseHover);
            // 
            // FormRollCode
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.tbStep);
            this.Controls.Add(this.tbStartValueInt);
            this.Controls.Add(this.tbStartValueHex);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.tbStartAddr);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.cbEnableRC);
            this.Controls.Add(this.cmbRCPos);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.cmbBytes);
            this.Controls.Add(this.label1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormRollCode";
            this.Load += new EventHandler(this.FormRollCode_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
