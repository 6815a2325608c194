/*
 * Lets the user edit the configuration of a working copy of the MCU in a grid, and copies that
 * copy back to Global.mcu only when OK is pressed. Choosing an MCU rebuilds the grid:
 * UpdateConfigDataSource adds one row per config item and creates a checked list, radio list or
 * hex text box for it, and ShowCustomColumn places these controls over column 1 whenever the grid
 * is resized or scrolled. Each edit goes through _mcuTemp.SetConfigDatas, which can adjust the
 * value the user chose and report a conflict index. ShowConflictMsg disables OK and Cancel while a
 * conflict exists. OK also resizes ROM and boot ROM and raises events so the owner can refresh its
 * views.
 */
namespace belmeto
{
	using CMSUserControl;
	using System;
	using System.Collections.Generic;
	using System.Data;
	using System.Drawing;
	using System.Linq;
	using System.Text;
	using System.Text.RegularExpressions;
	using System.Windows.Forms;
	using Writer;

	public partial class FrmConfig : System.Windows.Forms.Form
	{

		/// <summary>
		/// Working copy cloned in Load, and the only MCU this form edits until OK. It is null
		/// before Load runs.
		/// </summary>
		private Mcu _mcuTemp = null;
		/// <summary>
		/// Controls of each kind are kept in separate lists and reached through
		/// GridCellDataInfo.ControlIndex, not through the row number.
		/// </summary>
		private List<ColorCodedCheckedListBox> _clbAttrList = new List<ColorCodedCheckedListBox>();
		private List<RadioButtonList> _rbtnlAttrList = new List<RadioButtonList>();
		private List<TextBox> _tbList = new List<TextBox>();
		private ToolTip _tipInfo = new ToolTip();
		/// <summary>
		/// The "value" column. Its cells stay empty and the custom controls are drawn over them.
		/// </summary>
		private const int CHECKEDLISTBOX_COLUMN_INDEX = 1;
		/// <summary>
		/// Number of rows built by UpdateConfigDataSource, which bounds the loops in btnReset_Click
		/// and ShowCustomColumn.
		/// </summary>
		private int _curRowNum;
		/// <summary>
		/// -1 means no conflict. Any other value is passed to GetConflictMsg.
		/// </summary>
		private int _conflictIndex = -1;
		/// <summary>
		/// Read by row position: entry i describes row i, so each config item is expected to add
		/// exactly one control.
		/// </summary>
		private List<GridCellDataInfo> _attrColumnInfo = new List<GridCellDataInfo>();
		/// <summary>
		/// Created the first time the grid has no DataSource, then reused and cleared on every
		/// later rebuild.
		/// </summary>
		private DataTable _dgvDatas;

		/// <summary>
		/// Setting this does not update the buttons until ShowConflictMsg runs, for example from
		/// Shown.
		/// </summary>
		public int ConflictIndex
		{
			get
			{
				return _conflictIndex;
			}
			set
			{
				_conflictIndex = value;
			}
		}

		/// <summary>
		/// Raised by OK only when the selected MCU name differs from the one Global.mcu had before.
		/// </summary>
		public event Action McuNameChanged;

		/// <summary>
		/// Raised with Eeprom when the MCU changes, and with Rom and BootRom when the MCU or a ROM
		/// size changes.
		/// </summary>
		public event Action<DataType> UpdateDataDisplay;

		public event Action UpdateConfigView;

		public event Action UpdateCRCAndChecksum;

		/// <summary>
		/// 构造函数
		/// </summary>
		/// <remarks></remarks>
		public FrmConfig()
		{
			// The combo box is only filled here. The first selection is made in Load.
			InitializeComponent();
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ControlBox = false;
			this.StartPosition = FormStartPosition.CenterScreen;
			if (Global.McuNameList.Count > 0)
			{
				this.cmbMcu.Items.AddRange(Global.McuNameList.ToArray());
			}
		}

		/// <summary>
		/// 根据ConfigDatas表格数据中的Config列数据设置GridView Value列的内容
		/// </summary>
		/// <remarks></remarks>
		public void UpdateConfigDataSource()
		{
			try
			{
				// First build: three text columns config, value and describe. Value is never
				// filled because controls cover it.
				if (dgvCfgEditor.DataSource == null)
				{
					_dgvDatas = new DataTable();
					_dgvDatas.Columns.Add("config");
					_dgvDatas.Columns.Add("value");
					_dgvDatas.Columns.Add("describe");
				}
				else
				{
					// Later builds clear the rows and unbind the grid so that rebinding
					// regenerates its columns.
					_dgvDatas.Rows.Clear();
					dgvCfgEditor.DataSource = null;
				}

				_clbAttrList.Clear();
				_rbtnlAttrList.Clear();
				_tbList.Clear();
				_attrColumnInfo.Clear();
				// Iterates over a copy because removing from Controls while enumerating it would
				// break the enumeration. Only the three custom control types are removed.
				foreach (Control ctl in dgvCfgEditor.Controls.OfType<Control>().ToList())
				{
					ctl.GetType().ToString();
					if (ctl.GetType() == typeof(ColorCodedCheckedListBox) | ctl.GetType() == typeof(RadioButtonList) | ctl.GetType() == typeof(TextBox))
					{
						dgvCfgEditor.Controls.Remove(ctl);
					}
				}

				// The control is created before its row is added, so the _curRowNum passed as a
				// control's Tag equals the index of the row added right after it.
				_curRowNum = 0;
				foreach (CurrentConfigData item in _mcuTemp.CfgDataProcessor.CurCfgDataTable)
				{
					if (item.CheckAttrList.Count > 0)
					{
						InitGridCheckListBox(item);
					}
					if (item.RadioAttrList.Count > 0)
					{
						InitGridRadioButtonList(item);
					}
					if (item.TextBoxData.TextBoxDataList.Count > 0)
					{
						InitGridTextBox(item);
					}
					DataRow dr = _dgvDatas.NewRow();
					dr[0] = item.CfgId;
					dr[2] = item.Describe;
					_dgvDatas.Rows.Add(dr);
					_curRowNum += 1;
				}

				// Binding after all rows exist lets the grid generate its columns once, and
				// SetDataGridViewStyle then addresses those columns by index.
				dgvCfgEditor.DataSource = _dgvDatas;
			}
			catch (Exception ex)
			{
				Global.ShowError(ex);
			}
		}

		#region Window Setting
		/// <summary>
		/// Must follow UpdateConfigDataSource, because the styling indexes columns that exist only
		/// after binding.
		/// </summary>
		public void ShowConfigView()
		{
			SetDataGridViewStyle();
			ShowCustomColumn();
		}

		/// <summary>
		/// The buttons are re-enabled first, so clearing a conflict is enough to unlock them.
		/// </summary>
		public void ShowConflictMsg()
		{
			btnOK.Enabled = true;
			btnCancel.Enabled = true;
			if (_conflictIndex != -1)
			{
				btnOK.Enabled = false;
				btnCancel.Enabled = false;
				Global.ShowError(_mcuTemp.CfgDataProcessor.GetConflictMsg(_conflictIndex));
			}
		}

		private void FrmConfig_Load(object sender, System.EventArgs e)
		{
			_mcuTemp = (Mcu)Global.mcu.Clone();  // 避免这个窗体中的修改影响到父窗体中原有的数据
			// A name not found falls back to the first entry. Setting SelectedIndex fires
			// cmbMcu_SelectedValueChanged, which builds the grid.
			int index = this.cmbMcu.Items.IndexOf(_mcuTemp.Name);
			if (index != -1)
			{
				this.cmbMcu.SelectedIndex = index;
			}
			else
			{
				this.cmbMcu.SelectedIndex = 0;
			}
			// Set only after the selection above, so that first rebuild skips InitDatas and shows
			// the cloned data unchanged.
			_isCompleteLoad = true;
		}

		bool _isCompleteLoad;
		private void btnOK_Click(object sender, System.EventArgs e)
		{
			bool isMcuChanged = false;
			string oldName = Global.mcu.Name;
			// Cloned again so that Global.mcu and _mcuTemp do not share state after OK.
			Global.mcu = (Mcu)_mcuTemp.Clone();
			// 如果不一样，表明Mcu有修改
			if (!oldName.Equals(Global.mcu.Name))
			{
				if (McuNameChanged != null)
				{
					McuNameChanged();
				}
				OnUpdateDataDisplay(DataType.Eeprom);
				isMcuChanged = true;
			}

			// -1 means no item with ValidBootArea was found. The first such item wins. Example:
			// OriginRomSize 0x8000 and RomDifSize 0x1000 give romSize 0x7000, which is applied
			// only if it differs from RomSize.
			int romSize = -1;
			int romBootSize = -1;
			bool isRomConfiged = false;
			foreach (CurrentConfigData item in Global.mcu.CfgDataProcessor.CurCfgDataTable)
			{
				if (item.ValidBootArea)
				{
					romSize = _mcuTemp.OriginRomSize - item.RomDifSize;
					romBootSize = item.BootRomSize;
					break;
				}
			}
			if (romSize != -1 && romSize != Global.mcu.RomSize)
			{
				Global.mcu.SetRomDatas(romSize);
				isRomConfiged = true;
			}

			if (romBootSize != -1 && romBootSize != Global.mcu.BootRomSize)
			{
				Global.mcu.SetBootRomDatas(romBootSize);
				isRomConfiged = true;
			}


			if (isMcuChanged | isRomConfiged)
			{
				OnUpdateDataDisplay(DataType.Rom);
				OnUpdateDataDisplay(DataType.BootRom);
			}

			if (UpdateConfigView != null)
				UpdateConfigView();

			if (UpdateCRCAndChecksum != null)
				UpdateCRCAndChecksum();

			// Setting DialogResult closes the form when it is shown modally.
			this.DialogResult = System.Windows.Forms.DialogResult.OK;
		}

		private void btnReset_Click(object sender, System.EventArgs e)
		{
			btnOK.Enabled = true;
			btnCancel.Enabled = true;
			try
			{
				// Resets the working copy only. The loop below pushes the restored values into the
				// existing controls without rebuilding the grid.
				_mcuTemp.ResetConfigDatas();
				_mcuTemp.CfgDataProcessor.IsInitCfgDataSource = false;
				for (int i = 0; i < _curRowNum; i++)
				{
					string cfg = dgvCfgEditor.Rows[i].Cells[0].Value.ToString();
					if (_attrColumnInfo[i].DispType == ConfigAttrDispType.CheckBox)
					{
						for (int j = 0; j < _clbAttrList[_attrColumnInfo[i].ControlIndex].Items.Count; j++)
						{
							// Item j of the checked list corresponds to CheckAttrList[j], because
							// InitGridCheckListBox added the items in that order.
							_clbAttrList[_attrColumnInfo[i].ControlIndex].SetItemChecked(j, _mcuTemp.CfgDataProcessor.CurCfgDataTable[i].CheckAttrList[j].Checked);
						}
					}
					else if (ConfigAttrDispType.RadioButton == _attrColumnInfo[i].DispType)
					{
						_rbtnlAttrList[_attrColumnInfo[i].ControlIndex].SetItemChecked(_mcuTemp.CfgDataProcessor.CurCfgDataTable[i].SelRadioAttrIndex, true);
					}
					else if (ConfigAttrDispType.TextBox == _attrColumnInfo[i].DispType)
					{
						TextBox tb = _tbList[_attrColumnInfo[i].ControlIndex];
						// Text boxes carry their CurrentConfigData in Tag, unlike the list
						// controls, which carry a row index.
						CurrentConfigData ccd = (CurrentConfigData)tb.Tag;
						List<byte> bytes = _mcuTemp.CfgDataProcessor.GetDatas(ccd.TextBoxData);
						SetTextBoxValueOfGrid(bytes, tb);
					}
				}
			}
			catch (Exception ex)
			{
				Global.ShowError(ex);
			}
		}

		private void FrmConfig_FormClosing(object sender, FormClosingEventArgs e)
		{
		}

		private void cmbMcu_SelectedValueChanged(object sender, System.EventArgs e)
		{
			// Ignores the empty placeholder item added by cmbMcu_TextUpdate and any moment when
			// the list is empty while filtering.
			if (this.cmbMcu.Items.Count == 0 | this.cmbMcu.Text.Length == 0)
				return;
			// After Load, a new name whose base info loads reinitialises the working data before
			// the grid is rebuilt.
			if (_isCompleteLoad && _mcuTemp.GetMcuBaseInfo(this.cmbMcu.Text))
				_mcuTemp.InitDatas();
			UpdateConfigDataSource();
			ShowConfigView();
		}

		private void cmbMcu_TextUpdate(object sender, System.EventArgs e)
		{
			//在文本框发生变化时调用本事件，实现联想（模糊查询）
			//保存文本
			string text = this.cmbMcu.Text.ToUpper();
			//清空当前列表
			this.cmbMcu.Items.Clear();

			List<string> mcuArray = new List<string>();
			if (string.IsNullOrEmpty(text))
			{
				// Empty text restores the full list.
				mcuArray.AddRange(Global.McuNameList);
			}
			else
			{
				foreach (string item in Global.McuNameList)
				{
					// 收集匹配条件的项
					if (item.Contains(text))
					{
						mcuArray.Add(item);
					}
				}
			}

			if (mcuArray.Count > 0)
			{
				this.cmbMcu.Items.AddRange(mcuArray.ToArray());
				// Rebuilding Items can move the caret, so it is put back at the end of the typed
				// text.
				this.cmbMcu.SelectionStart = this.cmbMcu.Text.Length;
				this.Cursor = Cursors.Default;
				this.cmbMcu.DroppedDown = true;
			}
			else
			{
				// With no match, a single empty item keeps the list non-empty. Selecting it gives
				// empty text, which cmbMcu_SelectedValueChanged ignores.
				this.cmbMcu.Items.Add("");
				//保存光标位置
				this.cmbMcu.SelectionStart = this.cmbMcu.Text.Length;
				return;
			}
		}
		#endregion


		#region Grid Config Setting Window
		/// <summary>
		/// Records which kind of control a row uses and its position within that kind's list.
		/// </summary>
		public class GridCellDataInfo
		{
			public ConfigAttrDispType DispType;
			public int ControlIndex;
			public GridCellDataInfo(ConfigAttrDispType type, int id)
			{
				this.DispType = type;
				this.ControlIndex = id;
			}
		}

		private void InitGridCheckListBox(CurrentConfigData item)
		{
			ColorCodedCheckedListBox CLBox = new ColorCodedCheckedListBox();
			InitCheckedListBox(_curRowNum, CLBox);
			for (int index = 0; index < item.CheckAttrList.Count; index++)
			{
				CLBox.Items.Add(item.CheckAttrList[index].Name);
				CLBox.SetItemChecked(index, item.CheckAttrList[index].Checked);
			}
			_clbAttrList.Add(CLBox);
			dgvCfgEditor.Controls.Add(CLBox);
			//单元格
			_attrColumnInfo.Add(new GridCellDataInfo(ConfigAttrDispType.CheckBox, _clbAttrList.Count - 1));
		}

		private void InitGridRadioButtonList(CurrentConfigData item)
		{
			RadioButtonList RBL = new RadioButtonList();
			InitRadioButtonList(_curRowNum, RBL);
			//将表添加到DataTable中
			DataTable dt = new DataTable();
			dt.Columns.Add("Text");
			dt.Columns.Add("Value");
			for (int index = 0; index < item.RadioAttrList.Count; index++)
			{
				DataRow dr = dt.NewRow();
				dr[0] = item.RadioAttrList[index];
				// Value "1" marks the selected option. For example, SelRadioAttrIndex 2 makes the
				// third row "1" and all others "0".
				dr[1] = item.SelRadioAttrIndex == index ? "1" : "0";
				dt.Rows.Add(dr);
			}
			RBL.DataSource = dt;
			RBL.DisplayMember = "Text";
			RBL.ValueMember = "Value";
			RBL.DataBind();
			// Selection is set after DataBind, once the items exist.
			RBL.SelectedIndex = item.SelRadioAttrIndex;
			_rbtnlAttrList.Add(RBL);
			dgvCfgEditor.Controls.Add(RBL);
			//单元格
			_attrColumnInfo.Add(new GridCellDataInfo(ConfigAttrDispType.RadioButton, _rbtnlAttrList.Count - 1));
		}
		#endregion


		#region CheckListBox interaction setting
		private void InitCheckedListBox(int rowIndex, ColorCodedCheckedListBox clBox)
		{
			clBox.Items.Clear();
			// CheckOnClick makes a single click toggle a check. IntegralHeight false lets
			// ShowCustomColumn set the height exactly to PreferredHeight.
			clBox.CheckOnClick = true;
			clBox.Sorted = false;
			clBox.IntegralHeight = false;
			// Row index read back by clBox_SelectedIndexChanged to find the config id in column 0.
			clBox.Tag = rowIndex;
			clBox.BorderStyle = BorderStyle.None;
			clBox.SelectedIndexChanged += clBox_SelectedIndexChanged;
			clBox.KeyDown += clBox_KeyDown;
		}

		private void InitRadioButtonList(int rowIndex, RadioButtonList rbtnList)
		{
			rbtnList.Tag = rowIndex;
			rbtnList.BorderStyle = BorderStyle.None;
			rbtnList.RadioItemSeleted += rbtnList_RadioItemSeleted;
		}

		private void clBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			ColorCodedCheckedListBox clBoxTemp = sender as ColorCodedCheckedListBox;
			int rowIndex = (int)clBoxTemp.Tag;
			string cfgId = dgvCfgEditor.Rows[rowIndex].Cells[0].Value.ToString();
			string name = clBoxTemp.SelectedItem.ToString();
			// The current check state is sent to SetConfigDatas. If the processor changes it
			// through the ref argument, the box is updated to match.
			bool oldChecked = clBoxTemp.GetItemChecked(clBoxTemp.SelectedIndex);
			bool newChecked = oldChecked;
			_conflictIndex = _mcuTemp.SetConfigDatas(cfgId, rowIndex, clBoxTemp.SelectedIndex, oldChecked, ref newChecked);
			if (oldChecked != newChecked)
			{
				clBoxTemp.SetItemChecked(clBoxTemp.SelectedIndex, newChecked);
			}
			ShowConflictMsg();
		}

		private void rbtnList_RadioItemSeleted(object sender, RadioButtonList.SelectedEventArgs e)
		{
			RadioButtonList rBtnLTemp = sender as RadioButtonList;
			int rowIndex = (int)rBtnLTemp.Tag;
			string cfgId = dgvCfgEditor.Rows[rowIndex].Cells[0].Value.ToString();
			int segletedIndex = rBtnLTemp.SelectedIndex;
			// The processor may redirect the choice through the ref index, and the list then
			// checks the index it returned.
			_conflictIndex = _mcuTemp.SetConfigDatas(cfgId, rowIndex, rBtnLTemp.SelectedIndex, ref segletedIndex);
			if (segletedIndex != rBtnLTemp.SelectedIndex)
			{
				rBtnLTemp.SetItemChecked(segletedIndex, true);
			}
			ShowConflictMsg();
		}


		#endregion

		// CheckBoxList监听导航键的按键事件，空格键要截取掉
		private void clBox_KeyDown(object sender, KeyEventArgs e)
		{
			// Space would toggle the focused item's check. Suppressing it leaves mouse clicks,
			// which go through the selection handler, as the way to change checks.
			if (e.KeyCode == Keys.Space)
			{
				e.SuppressKeyPress = true;
			}
		}
		#region Grid Configurtion Setting
		private void dgvCfgEditor_Resize(object sender, System.EventArgs e)
		{
			// The controls sit at fixed pixel positions inside the grid, so they must be moved
			// whenever the cells move.
			ShowCustomColumn();
		}

		private void dgvCfgEditor_Scroll(object sender, ScrollEventArgs e)
		{
			ShowCustomColumn();
		}

		private void dgvCfgEditor_SelectionChanged(object sender, System.EventArgs e)
		{
			// Clears any selection so that no row appears highlighted behind the controls.
			dgvCfgEditor.ClearSelection();
		}

		private void SetDataGridViewStyle()
		{
			// The designer's AutoSize mode would override the height, so the mode is switched
			// before setting 50 pixels and then locked.
			dgvCfgEditor.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.EnableResizing;
			dgvCfgEditor.EnableHeadersVisualStyles = false;  //自定义列头样式
			dgvCfgEditor.ColumnHeadersDefaultCellStyle.BackColor = Color.LightYellow;
			//列头高度
			dgvCfgEditor.ColumnHeadersHeight = 50;
			dgvCfgEditor.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;

			//列宽（列名长度和文本框宽度固定，剩余的长度全给第三列）
			dgvCfgEditor.Columns[0].Width = dgvCfgEditor.Width / 7;
			dgvCfgEditor.Columns[1].Width = dgvCfgEditor.Width / 7;
			// Example: a 700-pixel grid gives 100, 100 and 497; the 3 pixels leave room for the
			// border.
			dgvCfgEditor.Columns[2].Width = dgvCfgEditor.Width - dgvCfgEditor.Columns[0].Width - dgvCfgEditor.Columns[1].Width - 3;

			dgvCfgEditor.Columns[0].SortMode = DataGridViewColumnSortMode.NotSortable;
			dgvCfgEditor.Columns[1].SortMode = DataGridViewColumnSortMode.NotSortable;
			dgvCfgEditor.Columns[2].SortMode = DataGridViewColumnSortMode.NotSortable;
			//设置第3列的单元格可以自动换行
			dgvCfgEditor.Columns[2].DefaultCellStyle.WrapMode = DataGridViewTriState.True;

			dgvCfgEditor.Update();
		}

		// 显示数据表格自定义列（如复选框、单选框等）
		private void ShowCustomColumn()
		{
			// Every control is hidden first, then each row's control is shown again at its cell's
			// current rectangle.
			int i = 0; // 行index			
			foreach (ColorCodedCheckedListBox clb in _clbAttrList)
			{
				clb.Visible = false;
			}
			foreach (RadioButtonList rbl in _rbtnlAttrList)
			{
				rbl.Visible = false;
			}
			foreach (TextBox tb in _tbList)
			{
				tb.Visible = false;
			}

			Rectangle rect;
			int controlIndex = 0;
			for (i = 0; i < _curRowNum; i++)
			{
				// This is an index into the control list for the row's kind, not a grid row.
				controlIndex = _attrColumnInfo[i].ControlIndex;
				//************（处理列表复选框控件）************
				if (_attrColumnInfo[i].DispType == ConfigAttrDispType.CheckBox)
				{
					// Rows only grow, to the control's preferred height plus 5, and are never
					// shrunk back.
					if (dgvCfgEditor.Rows[i].Height < _clbAttrList[controlIndex].PreferredHeight + 5)
					{
						dgvCfgEditor.Rows[i].Height = _clbAttrList[controlIndex].PreferredHeight + 5;
					}
					_clbAttrList[controlIndex].Height = _clbAttrList[controlIndex].PreferredHeight;
					rect = dgvCfgEditor.GetCellDisplayRectangle(CHECKEDLISTBOX_COLUMN_INDEX, i, false);
					_clbAttrList[controlIndex].Left = rect.Left + 1;
					_clbAttrList[controlIndex].Top = rect.Top + 1;
					_clbAttrList[controlIndex].Width = rect.Width - 5;
					_clbAttrList[controlIndex].Visible = true;
				}
				//主要处理多选1类型的列表
				else if (ConfigAttrDispType.RadioButton == _attrColumnInfo[i].DispType)
				{
					if (dgvCfgEditor.Rows[i].Height < _rbtnlAttrList[controlIndex].PreferredHeight + 5)
					{
						dgvCfgEditor.Rows[i].Height = _rbtnlAttrList[controlIndex].PreferredHeight + 5;  //调整体高度
					}
					_rbtnlAttrList[controlIndex].Height = _rbtnlAttrList[controlIndex].PreferredHeight;
					rect = dgvCfgEditor.GetCellDisplayRectangle(CHECKEDLISTBOX_COLUMN_INDEX, i, false);
					_rbtnlAttrList[controlIndex].Left = rect.Left + 1;
					_rbtnlAttrList[controlIndex].Top = rect.Top + 1;
					_rbtnlAttrList[controlIndex].Width = rect.Width - 5;
					_rbtnlAttrList[controlIndex].Visible = true;
				}
				//************（处理文本框控件）************
				else
				{
					if (dgvCfgEditor.Rows[i].Height < _tbList[controlIndex].PreferredHeight + 5)
					{
						dgvCfgEditor.Rows[i].Height = _tbList[controlIndex].PreferredHeight + 5;
					}
					_tbList[controlIndex].Height = _tbList[controlIndex].PreferredHeight;
					rect = dgvCfgEditor.GetCellDisplayRectangle(CHECKEDLISTBOX_COLUMN_INDEX, i, false);
					_tbList[controlIndex].Left = rect.Left + 1;
					_tbList[controlIndex].Top = rect.Top + 1;
					_tbList[controlIndex].Width = rect.Width - 5;
					_tbList[controlIndex].Visible = true;
				}
			}
		}
		#endregion

		#region Grid TextBox Setting
		private void InitGridTextBox(CurrentConfigData item)
		{
			TextBox tb = new TextBox();
			tb.BackColor = Color.White;
			// Tb_Leave and Tb_MouseHover read the config item back from Tag.
			tb.Tag = item;
			SetTextBoxValueOfGrid(item.TextBoxData.TextBoxDataList, tb);
			tb.MouseHover += Tb_MouseHover;
			tb.Enter += Tb_Enter;
			tb.Leave += Tb_Leave;

			_tbList.Add(tb);
			dgvCfgEditor.Controls.Add(tb);
			_attrColumnInfo.Add(new GridCellDataInfo(ConfigAttrDispType.TextBox, _tbList.Count - 1));
		}

		private void Tb_Enter(object sender, System.EventArgs e)
		{
			TextBox tbTemp = sender as TextBox;
			// Clears the red error colour set by Tb_Leave once the user re-enters the box.
			tbTemp.BackColor = System.Drawing.Color.White;
		}

		/// <summary>
		/// 离开文本框时进行解析，如果成功则确定，否则报错提示，并取消焦点
		/// </summary>
		/// <param name="sender">触发对象</param>
		/// <param name="e">具体参数</param>
		private void Tb_Leave(object sender, System.EventArgs e)
		{
			TextBox tbTemp = sender as TextBox;
			CurrentConfigData ccd = (CurrentConfigData)tbTemp.Tag;
			try
			{
				List<byte> bytes = new List<byte>();
				string str = tbTemp.Text;
				// Bytes are taken two hex digits at a time from the right, so the list is low byte
				// first. Example: "1A2B3" gives 0xB3, 0xA2, 0x01. With byteLen 4 a zero is
				// appended, and the box then shows "0001A2B3".
				if (IsHexademical(str))
				{
					while (str.Length >= 2)
					{
						bytes.Add(System.Convert.ToByte(str.Substring(str.Length - 2, 2), 16));
						str = str.Substring(0, str.Length - 2);
					}
					if (str.Length > 0)
						bytes.Add(Convert.ToByte(str, 16));

					// Too many bytes turns the box red and returns without storing anything.
					if (bytes.Count > ccd.TextBoxData.byteLen)
					{
						tbTemp.BackColor = Color.Red;
						Global.ShowError(string.Format(WriterStrings.FrmConfigErrorMessage1, ccd.TextBoxData.byteLen));
						return;
					}
					else
					{
						for (int i = bytes.Count; i < ccd.TextBoxData.byteLen; i++)
						{
							bytes.Add(0);		//不足补0
						}
					}

					_mcuTemp.SetConfigDatas(ccd.CfgId, bytes);
					ShowConflictMsg();
					SetTextBoxValueOfGrid(bytes, tbTemp);
				}
				else
				{
					tbTemp.BackColor = Color.Red;  //设置颜色来提示输入错误
					Global.ShowError(WriterStrings.FrmConfigErrorMessage2);
				}
			}
			catch (Exception ex)
			{
				// Any conversion failure only turns the box red; nothing is stored.
				ex.ToString();
				tbTemp.BackColor = Color.Red;
			}
		}
		private void Tb_MouseHover(object sender, System.EventArgs e)
		{
			TextBox tbTemp = sender as TextBox;
			// The tooltip reports how many entries the item's initial data list holds.
			int len = ((CurrentConfigData)tbTemp.Tag).TextBoxData.TextBoxDataList.Count;
			_tipInfo.Show(string.Format(WriterStrings.FrmConfigTipInfo, len), tbTemp);
		}
		private bool IsHexademical(string str)
		{
			// Requires at least one hex digit, so an empty box fails and shows the input error.
			return Regex.IsMatch(str, @"^[A-Fa-f0-9]+$");
		}
		private void SetTextBoxValueOfGrid(List<byte> datas, TextBox tb)
		{
			StringBuilder str = new StringBuilder();
			// Writes the last byte first as two upper-case digits, so [0x34, 0x12] is shown as
			// "1234".
			for (int i = datas.Count - 1; i >= 0; i--)
			{
				str.AppendFormat("{0:X2}", datas[i]);
			}
			tb.Text = str.ToString();
		}
		#endregion

		/// <summary>
		/// 关闭窗口，释放所占资源
		/// </summary>
		private void FrmConfig_FormClosed(object sender, FormClosedEventArgs e)
		{

			// The designer's Dispose also disposes _tipInfo.
			this.Dispose();
		}

		private void FrmConfig_Shown(object sender, EventArgs e)
		{
			// Reports any conflict the owner set through ConflictIndex before showing the form.
			ShowConflictMsg();
		}

		/// <summary>
		/// Raises UpdateDataDisplay only when it has subscribers.
		/// </summary>
		private void OnUpdateDataDisplay(DataType dataType)
		{
			if (UpdateDataDisplay != null)
				UpdateDataDisplay(dataType);
		}
	}
}
