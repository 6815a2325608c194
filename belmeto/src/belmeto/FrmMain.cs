/*
 * Main window of the programming tool. It hosts three hex-editor windows (ROM, EEPROM, boot ROM)
 * and the config and output windows in a DockPanel, opens and saves data files through processor
 * objects chosen by file extension, and runs device commands through one Run instance. A 500 ms
 * timer polls the device connection; each device command turns the timer off, clears the log and
 * progress bar, blocks while it runs, then restores both and clears isBusy. GetConfigurationInfos
 * packs the offline option toolbar into Global.OfflineOption0/1 before a save or download, and
 * UpdateCfgControlValue unpacks those bytes when a cfg file is loaded. The selected MCU, writer
 * type and recent files go to data\data.dat on close, and the dock layout goes to
 * DockPanel.config.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using System.Threading;
using System.Drawing;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using WeifenLuo.WinFormsUI.Docking;

namespace belmeto
{
	public partial class FrmMain : Form
	{
		/// <summary>
		/// Upper bound on _recentFileList; AddRecentFile trims the list to this many entries after
		/// each insert.
		/// </summary>
		private const int RECENT_OPEN_FILE_COUNT = 5;
		/// <summary>
		/// Created in the constructor, and ConfigDataChanged is hooked straight away, so
		/// device-side config changes refresh the config view and the ROM CRC.
		/// </summary>
		private Run _run;
		/// <summary>
		/// Connection state from the previous timer tick. A false-to-true change triggers a writer
		/// info read, and a true-to-false change logs a disconnect, so each is done once per
		/// transition rather than on every tick.
		/// </summary>
		private bool usbConnect = false;
		/// <summary>
		/// Busy flag shared by the open, save and device command paths. It is checked and set on
		/// the UI thread only.
		/// </summary>
		private bool isBusy = false;

		/// <summary>
		/// The editor windows are created with the form because InitDockPanel builds persist
		/// strings from their Text and must hand back these instances when the saved layout is
		/// loaded.
		/// </summary>
		private FrmHexEditor _frmRom = new FrmHexEditor(DataType.Rom);
		private FrmHexEditor _frmEEPRom = new FrmHexEditor(DataType.Eeprom);
		private FrmHexEditor _frmBootRom = new FrmHexEditor(DataType.BootRom);

		/// <summary>
		/// Most recent first. It is filled from data.dat in FrmMain_Load and written back on close
		/// under keys File0, File1 and so on.
		/// </summary>
		private List<string> _recentFileList = new List<string>();
		private string openedFilePath = string.Empty;
		/// <summary>
		/// The layout file sits beside the executable, while data.dat and the doc folder are
		/// resolved from the current directory.
		/// </summary>
		private string dockPanelPath = string.Empty;
		/// <summary>
		/// Stays null until SetTimer runs from FrmMain_Load; every device command and the encrypted
		/// download path turn it off and on.
		/// </summary>
		private System.Timers.Timer timer;
		/// <summary>
		/// Last-write time of the watched file when it was opened or last reported. A Changed event
		/// whose file time equals this value is ignored.
		/// </summary>
		private DateTime _lastRead = DateTime.MinValue;
		private FileSystemWatcher _fileSystemWatcher = new FileSystemWatcher();
		private readonly object _watcherLock = new object();

		public FrmMain()
		{
			//
			// The InitializeComponent() call is required for Windows Forms designer support.
			//
			this.InitializeComponent();
			// Replaces the Dpi scaling set by the designer. The font assigned on the next line
			// then becomes the basis for scaling.
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Font = new System.Drawing.Font("Microsoft Sans Serif", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((Byte)(134)));
			
			// Manual placement keeps the Location computed below. Example: a 1920x1040 working
			// area at (0,0) and a 1200x900 form give a location of (360,70); a form 1100 high is
			// clipped to 1040 and placed at Y=0.
			this.StartPosition = FormStartPosition.Manual;
			Rectangle workingArea = Screen.PrimaryScreen.WorkingArea;
			int formWidth = this.Width >= workingArea.Width ? workingArea.Width : this.Width;
			int formHeight = this.Height >= workingArea.Height ? workingArea.Height : this.Height;
			this.Location = new Point(workingArea.X + (workingArea.Width - formWidth) / 2, workingArea.Y + (workingArea.Height - formHeight) / 2);
			this.Size = new Size(formWidth, formHeight);

			this._run = new Run();
			this._run.ConfigDataChanged += UpdateConfigView;

			// These settings are applied before InitDockPanel loads the saved layout, so the
			// restored windows use them.
			this.dpMainFrm.DocumentStyle = DocumentStyle.DockingMdi;
			this.dpMainFrm.Dock = DockStyle.Fill;
			this.dpMainFrm.RightToLeftLayout = true;
			this.dockPanelPath = Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "DockPanel.config");
			this.InitDockPanel(dockPanelPath);

			//process status bar
			tspbRun.Style = ProgressBarStyle.Continuous;
			// Progress comes in through DelegateCollection from the device code. SetProcessBar
			// pumps messages, so the bar repaints while a command blocks the UI thread.
			DelegateCollection.SetProcessBarMax += this.SetProcessBarMax;
			DelegateCollection.SetProcessBar += this.SetProcessBar;

			//set show config delegate
			FrmAction.Instance.ShowConfigDialog += Config_Click;

			// Only last-write changes are reported. The folder and file filter are set per opened
			// file in SetFileSystemWatcher, and events stay off until then.
			_fileSystemWatcher.NotifyFilter = NotifyFilters.LastWrite;
			_fileSystemWatcher.Changed += FileSystemWatcherChanged;
			// When the boot ROM window reports a change, the ROM window recomputes its CRC and
			// checksum.
			_frmBootRom.UpdateOtherFrmCrc += _frmRom.UpdateCRCAndChecksum;
		}

		/// <summary>
		/// Enables or disables EEPROM read and verify in both the menu and the toolbar. The
		/// include-data combo is touched only while config editing is on; when disabled, it is
		/// forced to index 1, which GetConfigurationInfos encodes as bit 4 = 0.
		/// </summary>
		public void SetMenuProcessEepromStatus(bool enable)
		{
			menuReadEedata.Enabled = enable;
			menuVerifyEedata.Enabled = enable;
			tsbtnEERead.Enabled = enable;
			tsbtnEEVerify.Enabled = enable;

			if (this.tsmiEnableCfg.Checked)
			{
				tscmbIncludeData.Enabled = enable;
				if (!enable)
				{
					tscmbIncludeData.SelectedIndex = 1;
				}
			}
		}

		/// <summary>
		/// Packs the toolbar into two bytes. OfflineOption0 holds: bits 0-2 power index, bit 3
		/// erase, bit 4 data, bits 5-6 (3 - write-method index), bit 7 start mode. The erase, data
		/// and start combos map index 0 to 1. Example: power 2, erase 0, data 1, write method 0,
		/// start 0 gives 2|8|0|96|128 = 234 (0xEA). The power, write-method and end-mode combos
		/// must have a selection, because SelectedItem.ToString is called on each.
		/// </summary>
		public void GetConfigurationInfos()
		{
			int value = 0;
			int index = -1;

			//POWER
			index = Global.GetSelectedIndex(Global.POWER, tscmbPower.SelectedItem.ToString());
			// GetSelectedIndex returns -1 for text not in the list; the power bits then stay 0.
			if (index != -1)
			{
				value |= index;
			}

			//Erase bit3
			value |= ((1 - tscmbIncludeErase.SelectedIndex) << 3);

			//Data bit4
			value |= ((1 - tscmbIncludeData.SelectedIndex) << 4);

			

			//Writing Method
			index = Global.GetSelectedIndex(Global.WRITE_METHOD, tscmbWriterMode.SelectedItem.ToString());
			if (index != -1)
			{
				// The index is stored reversed: index 0 becomes 3 (both bits set) and index 3
				// becomes 0. UpdateCfgControlValue reverses this again.
				value |= ((3 - index) << 5);
			}

			//Start Mode
			value |= ((1 - tscmbStartMode.SelectedIndex) << 7);
			
			// The cast keeps the low eight bits, which hold every field set above.
			Global.OfflineOption0 = (byte)value;

			// OfflineOption1 holds: bits 0-1 end-mode index, bit 2 OK sound, bit 3 fail sound, bit
			// 4 rewrite, bit 7 set. Example: end index 1, OK sound on, fail off, rewrite off gives
			// 1|4|128 = 133 (0x85).
			value = 0;
			//End Work Mode
			index = Global.GetSelectedIndex(Global.ENDWORK_METHOD, tscmbEndMode.SelectedItem.ToString());
			if (index != -1)
			{
				value |= index;
			}

			//Ok Sound
			Global.IsWriterOkSound = toolStripCheckedListBox1.CheckedListBoxControl.GetItemChecked(0);
			// Checked-list item 0 is the success buzzer and item 1 the failure buzzer, the order
			// InitialControl adds them in.
			value |= Global.IsWriterOkSound ? 1 << 2 : 0;

			//Fail Sound
			Global.IsWriterFailSound = toolStripCheckedListBox1.CheckedListBoxControl.GetItemChecked(1);
			value |= Global.IsWriterFailSound ? 1 << 3 : 0;

            //Rewrite Mode
            int rewrite = this.menuEnableRewrite.Checked ? 1 : 0;
            value |= rewrite << 4;

			// Bit 7 is set on every call, whatever the toolbar holds.
			Global.OfflineOption1 = (byte)(value | (1 << 7));
		}

		/// <summary>
		/// The order matters. Recent files are read before the menu is built. The MCU is loaded
		/// before InitialControl, which reads Global.mcu for the erase and rewrite rules. The timer
		/// starts last, so polling begins only once the UI is ready.
		/// </summary>
		private void FrmMain_Load(object sender, EventArgs e)
		{
			this.SetCaption();
			GetRecentFilesFromFile();
			UpdateRecentFileMenu();
			InitialDataInfo();
			InitialControl();
			AddHelpDoc();
			SetTimer();
		}

		/// <summary>
		/// Applies restrictions from global flags once the window is visible.
		/// </summary>
		private void FrmMain_Shown(object sender, EventArgs e)
		{
			if (Global.IsFactoryUse)
			{
                //out factory mode item disable
				tsbtnCfg.Enabled = false;
				tsbtnRCSet.Enabled = false;
                
				// In factory use, every Setting submenu item except the update item is disabled.
				// Items are matched by display text.
				foreach (ToolStripMenuItem item in menuSetting.DropDownItems)
                {
					if (item.Text != this.menuUpdate.Text)
					{
						item.Enabled = false;
					}
                }
			}

			if (Global.IsEnableSaveAsHex)
			{
				this.menuSaveHex.Visible = true;
			}

			if (Global.TarWriterType == WriterType.CMS_ICE8_PRO)
			{
				this.menuSaveEncrypt.Visible = false;
				tsbtnRCSet.Enabled = false;
			}

			if (Global.TarWriterType == WriterType.BELMETO8 || Global.TarWriterType == WriterType.BELMETO8_PRO)
			{
				// The config-data loader is enabled here only for 51-series MCUs on these writer
				// types; otherwise it keeps the state it already has.
				if (Global.mcu.McuType == McuSeriesType.MCU51)
				{
					menuLoadCfGData.Enabled = true;
				}
			}
		}

		/// <summary>
		/// Runs whenever a loaded file or the config dialog changes the MCU. It resets the offline
		/// controls to defaults, reapplies the EEPROM and erase rules, starts new rolling code
		/// data, and returns the rewrite menu to its off state. The menu is visible only for OTP
		/// parts when rewrite is enabled.
		/// </summary>
		private void SetDefaultControlStatus()
		{
			this.UpdateDefaultUICfgData();
			this.SetMenuEedataStatus();
			this.SetEraseControlStatus();
			Global.mcu.RcodeDatas = new RollingCodeDataBase();
			//对OTP类型MCU进行写入模式初始化
			if (Global.IsEnableReWriteMode && string.Compare(Global.mcu.McuCrafts, "OTP", true) == 0)
			{
				this.InitRewriteMode(true);
			}
			else
			{
				this.InitRewriteMode(false);
			}
		}

		/// <summary>
		/// FrmMain FormClosing Event
		/// </summary>
		private void FrmMain_FormClosing(object sender, FormClosingEventArgs e)
		{
			//Save data.dat
			FileAssist.SetKeyValue("McuType", "Data", Global.mcu.Name, ".\\data\\data.dat");
			// The writer type name is looked up by the enum's numeric value, so WriterTypes must
			// list names in enum order.
			FileAssist.SetKeyValue("WriterType", "Data", Global.WriterTypes[(int)Global.TarWriterType], ".\\data\\data.dat");
			// Keys are written by index. A shorter list leaves higher-numbered keys from earlier
			// runs in the file.
			for (int i = 0; i < this._recentFileList.Count; i++)
			{
				FileAssist.SetKeyValue("RecentFile", string.Format("File{0}", i), this._recentFileList[i], ".\\data\\data.dat");
			}
			// Written to the path InitDockPanel reads at the next start.
			this.dpMainFrm.SaveAsXml(dockPanelPath);
			this.Exit();
		}

		/// <summary>
		/// Dispatches toolbar clicks by item Name. tsbtnRCSet has its own Click handler, and
		/// separators and the checked list match no case.
		/// </summary>
		private void toolBar_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
		{
			switch (e.ClickedItem.Name)
			{
				case "tsbtnOpen":
					this.OpenFile_Click();
					break;
				case "tsbtnSave":
					this.SaveFile_Click();
					break;
				case "tsbtnRead":
					this.Read_Click();
					break;
				case "tsbtnVerify":
					this.Verify_Click();
					break;
				case "tsbtnDownload":
					this.Download_Click();
					break;
				case "tsbtnCfg":
					this.Config_Click();
					break;
				case "tsbtnEERead":
					this.ReadEeprom();
                    break;
                case "tsbtnEEVerify":
                    this.VerifyEE_Click();
                    break;
            }
		}

        private void tsbtnSave_ButtonClick(object sender, EventArgs e)
        {
            this.SaveFile_Click();
        }

		private void menuNew_Click(object sender, EventArgs e)
		{
			// Resets the MCU data, then reloads all three hex views and the config view from it.
			Global.mcu.InitDatas();
			DelegateCollection.OnLoadHexByteProvider(DataType.Rom);
			DelegateCollection.OnLoadHexByteProvider(DataType.BootRom);
			DelegateCollection.OnLoadHexByteProvider(DataType.Eeprom);
			FrmAction.Instance.UpdateConfigView();
		}

		private void menuOpen_Click(object sender, EventArgs e)
		{
			this.OpenFile();
		}

		private void menuSave_Click(object sender, EventArgs e)
		{
            this.SaveFile_Click();
		}

		/// <summary>
		/// The file is chosen first, then the encrypt dialog supplies the writer ID and count.
		/// Cancelling either dialog writes nothing. The options are repacked before the processor
		/// writes, so the file carries the current toolbar settings.
		/// </summary>
		private void menuSaveEncrypt_Click(object sender, EventArgs e)
		{
			SaveFileDialog saveFileDialog = new SaveFileDialog();
			saveFileDialog.Title = Writer.WriterStrings.SaveEncryptFile;
			saveFileDialog.FilterIndex = 0;
			saveFileDialog.Filter = "*.ecfg|*.ecfg";
			saveFileDialog.RestoreDirectory = true;
			if (saveFileDialog.ShowDialog() == DialogResult.OK)
			{
				FrmEncryptFile frmEncrypt = new FrmEncryptFile();
				frmEncrypt.Icon = this.Icon;
				if (frmEncrypt.ShowDialog() == DialogResult.OK)
				{
					this.GetConfigurationInfos();
					EcfgFileDataProcessor processor = new EcfgFileDataProcessor(saveFileDialog.FileName);
					processor.SaveEncryptFile(frmEncrypt.WriterID, frmEncrypt.WriterCount);
					// Pending hex edits are applied after saving, so CheckDataChanged no longer
					// reports them.
					_frmRom.HexBoxApplyChange();
					_frmEEPRom.HexBoxApplyChange();
					_frmBootRom.HexBoxApplyChange();
					FrmOutput.Instance.LogAppend(string.Format(Writer.WriterStrings.SavedEncryptedFile,saveFileDialog.FileName), Color.Black);
				}
			}
		}

		/// <summary>
		/// Writes a hex file through HexFileDataProcessor without repacking the offline option
		/// bytes and without adding it to the recent list.
		/// </summary>
		private void menuSaveHex_Click(object sender, EventArgs e)
		{
			SaveFileDialog saveFileDialog = new SaveFileDialog();
			saveFileDialog.Title = Writer.WriterStrings.SaveHexFile;
			saveFileDialog.FilterIndex = 0;
			saveFileDialog.Filter = "*.hex|*.hex";
			saveFileDialog.RestoreDirectory = true;
			if (saveFileDialog.ShowDialog() == DialogResult.OK)
			{
				IFileDataProcessor processor = new HexFileDataProcessor(saveFileDialog.FileName, Global.mcu.McuType);
				processor.SaveFile();
				_frmRom.HexBoxApplyChange();
				_frmEEPRom.HexBoxApplyChange();
				_frmBootRom.HexBoxApplyChange();
				FrmOutput.Instance.LogAppend(string.Format(Writer.WriterStrings.SaveAsHexFile, saveFileDialog.FileName), Color.Black);
			}
		}

		private void menuExit_Click(object sender, EventArgs e)
		{
			this.Close();
		}

        private void menuAutoRun_Click(object sender, EventArgs e)
        {
        }

        private void menuRead_Click(object sender, EventArgs e)
        {
            this.Read_Click();
        }

        private void menuVerify_Click(object sender, EventArgs e)
        {
            this.Verify_Click();
        }

        private void menuReadEedata_Click(object sender, EventArgs e)
        {
			ReadEeprom();
        }

        private void menuVerifyEedata_Click(object sender, EventArgs e)
        {
            this.VerifyEE_Click();
        }

		private void menuReadProtectMcuInfo_Click(object sender, EventArgs e)
		{
			this.ReadProtectMcuInfo();
		}

		private void menuModifyEnable_Click(object sender, EventArgs e)
		{
			// The enable and disable items form a radio pair kept in step by hand, and all three
			// editors switch together.
			this.menuModifyEnable.Checked = true;
			this.menuModifyDisable.Checked = false;
			this._frmRom.SetHexBoxEditState(true);
			this._frmEEPRom.SetHexBoxEditState(true);
			this._frmBootRom.SetHexBoxEditState(true);
		}

		private void menuModifyDisable_Click(object sender, EventArgs e)
		{
			this.menuModifyEnable.Checked = false;
			this.menuModifyDisable.Checked = true;
			this._frmRom.SetHexBoxEditState(false);
			this._frmEEPRom.SetHexBoxEditState(false);
			this._frmBootRom.SetHexBoxEditState(false);
		}

        private void menuMcuCfg_Click(object sender, EventArgs e)
        {
            this.Config_Click();
        }

        private void menuAbout_Click(object sender, EventArgs e)
        {
            FrmAbout.GetInstance().ShowDialog();
        }

		private void menuRomDataWin_Click(object sender, EventArgs e)
		{
			this._frmRom.Show(this.dpMainFrm);
		}

		private void menuEepromWin_Click(object sender, EventArgs e)
		{
			this._frmEEPRom.Show(this.dpMainFrm);
		}

		private void menuCfgInfoWin_Click(object sender, EventArgs e)
		{
			FrmAction.Instance.Show(this.dpMainFrm, Global.ms_FrmConfigDisp);
		}

		private void menuMsgWin_Click(object sender, EventArgs e)
		{
			FrmOutput.Instance.Show(this.dpMainFrm, Global.ms_FrmMessage);
		}

		private void menuDefaultLayout1_Click(object sender, EventArgs e)
		{
            // LockWindowUpdate stops the form repainting while windows move; IntPtr.Zero unlocks
            // it. The action window is undocked with DockStyle.None before it is docked again.
            Winapi.LockWindowUpdate(this.Handle);
			FrmAction.Instance.DockTo(dpMainFrm, DockStyle.None);
            FrmAction.Instance.DockTo(dpMainFrm, DockStyle.Right);
            FrmOutput.Instance.DockTo(this.dpMainFrm, DockStyle.Right);
            this.dpMainFrm.CustomDefaultLayout2(Global.DataFormNames);
            Winapi.LockWindowUpdate(IntPtr.Zero);
		}

		private void menuDefaultLayout2_Click(object sender, EventArgs e)
		{
            // Output goes to the bottom and actions to the left, then CustomDefaultLayout1
            // arranges the data windows.
            Winapi.LockWindowUpdate(this.Handle);
            FrmAction.Instance.DockTo(dpMainFrm, DockStyle.None);
            FrmOutput.Instance.DockTo(this.dpMainFrm, DockStyle.Bottom);
            FrmAction.Instance.DockTo(dpMainFrm, DockStyle.Left);
            this.dpMainFrm.CustomDefaultLayout1(Global.DataFormNames);
            Winapi.LockWindowUpdate(IntPtr.Zero);
		}

		private void menuDefaultLayout3_Click(object sender, EventArgs e)
		{
            // Same docking as the second layout, but the data windows use CustomDefaultLayout2.
            Winapi.LockWindowUpdate(this.Handle);
            FrmAction.Instance.DockTo(dpMainFrm, DockStyle.None);
            FrmOutput.Instance.DockTo(this.dpMainFrm, DockStyle.Bottom);
            FrmAction.Instance.DockTo(dpMainFrm, DockStyle.Left);
            this.dpMainFrm.CustomDefaultLayout2(Global.DataFormNames);
            Winapi.LockWindowUpdate(IntPtr.Zero);
		}

		private void GetRecentFilesFromFile()
		{
			// A missing data.dat leaves the recent list empty.
			string strfilename = Environment.CurrentDirectory + "\\data\\data.dat";
			if (File.Exists(strfilename))
			{
				FileAssist.GetAllKeyValues("RecentFile", strfilename, this._recentFileList);
			}
		}

		/// <summary>
		/// Adds one Help item per PDF in the doc folder. Each is inserted at index 0, so they
		/// appear in reverse search order above About. The separator then goes at index
		/// files.Count: two files a and b give [b, a, separator, About].
		/// </summary>
		private void AddHelpDoc()
		{
			string strFolder = Environment.CurrentDirectory + "\\doc";
			if (Directory.Exists(strFolder))
			{
				List<string> files = FileAssist.SearchDirectory(strFolder, "*.pdf");
				foreach (string file in files)
				{
					// The item text is the file name without extension; HelpDoc_Click rebuilds the
					// path from that text.
					this.menuHelp.DropDownItems.Insert(0, new ToolStripMenuItem(Path.GetFileNameWithoutExtension(file), null, HelpDoc_Click));
				}

				if (files.Count > 0)
				{
					this.menuHelp.DropDownItems.Insert(files.Count, new ToolStripSeparator());
				}
			}
		}

		private void Exit()
		{
			// Process.CloseMainWindow sends a close message to the main window, and Process.Close
			// only releases the Process object's resources.
			System.Diagnostics.Process.GetCurrentProcess().CloseMainWindow();
			System.Diagnostics.Process.GetCurrentProcess().Close();
		}

		private void InitDockPanel(string xmlPath)
		{
			// Persist strings take the form "type name.window Text". They are added to
			// Global.DataFormNames, which the default layout menus pass on.
			string romPersistString = string.Format("{0}.{1}", typeof(FrmHexEditor).ToString(), this._frmRom.Text);
			string eePersistString = string.Format("{0}.{1}", typeof(FrmHexEditor).ToString(), this._frmEEPRom.Text);
			string bootRomPersistString = string.Format("{0}.{1}", typeof(FrmHexEditor).ToString(), this._frmBootRom.Text);

			Global.DataFormNames.Add(romPersistString);
			Global.DataFormNames.Add(eePersistString);
			Global.DataFormNames.Add(bootRomPersistString);

			// Counts saved entries that map to one of the five known windows; the lambda captures
			// and increments it.
			byte windowCount = 0;
			try
			{
				this.dpMainFrm.LoadFromXml(xmlPath, persistString =>
				{
					if (persistString == romPersistString)
					{
						windowCount++;
						return this._frmRom;
					}
					else if (persistString == eePersistString)
					{
						windowCount++;
						return this._frmEEPRom;
					}
					else if (persistString == bootRomPersistString)
					{
						windowCount++;
						return this._frmBootRom;
					}
					else if (persistString == string.Format("{0}.{1}", typeof(FrmOutput).ToString(), FrmOutput.Instance.Text))
					{
						windowCount++;
						return FrmOutput.Instance;
					}
					else if (persistString == string.Format("{0}.{1}", typeof(FrmAction).ToString(), FrmAction.Instance.Text))
					{
						windowCount++;
						return FrmAction.Instance;
					}
					// Returning null for an unknown persist string leaves that entry without a
					// window.
					return null;
				});

				// Any count other than five (for example, a file naming only four windows) or any
				// load exception shows all five windows in their default places.
				if (windowCount != 5)
				{
					ResetDockPanel();
				}
			}
			catch (Exception)
			{
				ResetDockPanel();
			}
			finally
			{
				// Runs on every path. ActivateDockWindow shows the EEPROM window first if no
				// layout placed it.
				this.ActivateDockWindow(this._frmEEPRom);
			}
		}

		private void ResetDockPanel()
		{
			FrmAction.Instance.Show(this.dpMainFrm, Global.ms_FrmConfigDisp);
			FrmOutput.Instance.Show(this.dpMainFrm, Global.ms_FrmMessage);
			this._frmRom.Show(this.dpMainFrm);
			this._frmEEPRom.Show(this.dpMainFrm);
			this._frmBootRom.Show(this.dpMainFrm);
		}

		private void ActivateDockWindow(DockContent window)
		{
			// DockPanel is null while the window has never been shown in a panel.
			if (window.DockPanel == null)
				window.Show(this.dpMainFrm);
			window.Activate();
		}

		/// <summary>
		/// Load data into the data display frame
		/// </summary>
		private void InitialDataInfo()
		{
			// Views are loaded only when MCU info was found. Setting the power list also fires the
			// power handler, which fills the end-mode list.
			if (this.InitialMcu())
			{
				DelegateCollection.OnLoadHexByteProvider(DataType.Rom);
				DelegateCollection.OnLoadHexByteProvider(DataType.BootRom);
				DelegateCollection.OnLoadHexByteProvider(DataType.Eeprom);
				FrmAction.Instance.UpdateConfigView();
				this.UpdatePowerItems(Global.mcu.VDDType);
			}
		}

		private void SetEraseControlStatus()
		{

			// MTP-family parts keep the erase combo locked at index 0, which encodes bit 3 = 1.
			// Other parts re-enable it only while config editing is on.
			if (Global.mcu.McuCrafts.EndsWith("MTP", StringComparison.OrdinalIgnoreCase))
			{
				this.tscmbIncludeErase.Enabled = false;
				this.tscmbIncludeErase.SelectedIndex = 0;
			}
			else
			{
				if (tsmiEnableCfg.Checked)
				{
					this.tscmbIncludeErase.Enabled = true;
				}
			}

			// For an exact OTP match the label reads as an empty check instead of include erase.
			if (Global.mcu.McuCrafts.Equals("OTP", StringComparison.OrdinalIgnoreCase))
			{
				this.tslbErase.Text = Writer.WriterStrings.EmptyCheck;
			}
			else
			{
				this.tslbErase.Text = Writer.WriterStrings.IncludeErase;
			}
		}

		/// <summary>
		/// Initialization Mcu information
		/// </summary>
		/// <returns></returns>
		private bool InitialMcu()
		{
			string filePath = Environment.CurrentDirectory + "\\data\\data.dat";
			string mcuName = string.Empty;
			if (File.Exists(filePath))
			{
				mcuName = FileAssist.GetKeyValue("McuType", "Data", filePath);
				if (!Global.McuNameList.Contains(mcuName))
				{
					mcuName = string.Empty;
				}
			}

			if (string.IsNullOrEmpty(mcuName) && Global.McuNameList.Count > 0)
			{
				mcuName = Global.McuNameList.First();
			}

			bool result = Global.mcu.GetMcuBaseInfo(mcuName);
			if (result)
			{
				Global.mcu.InitDatas();
			}
			return result;
		}

		/// <summary>
		/// Open file And Select File Path
		/// </summary>
		private void OpenFile()
		{
			OpenFileDialog openFileDialog = new OpenFileDialog();
			openFileDialog.Title = Writer.WriterStrings.OpenFile;
			// The filter depends on MCU type and company; one series accepts .sn8 files as well.
			if (Global.mcu.McuType == McuSeriesType.MCU8)
			{
				if (Global.Company == CompanyType.CMS)
				{
					if (Global.mcu.Series == (byte)MCU8Series.SN8F27)
					{
						openFileDialog.Filter = @"All Files(*.cmx;*.cfg;*.ecfg;*.sn8)|*.cmx;*.cfg;*.ecfg;*.sn8";
					}
					else
					{
						openFileDialog.Filter = @"All Files(*.cmx;*.cfg;*.ecfg)|*.cmx;*.cfg;*.ecfg";
					}
				}
				else if (Global.Company == CompanyType.SCMCU)
				{
					openFileDialog.Filter = @"All Files(*.scx;*.cfg;*.ecfg)|*.scx;*.cfg;*.ecfg";
				}
			}
			else
			{
				if (Global.Company == CompanyType.CMS)
				{
					openFileDialog.Filter = @"All Files(*.hex;*.bin;*.cfg;*.ecfg)|*.hex;*.bin;*.cfg;*.ecfg";
				}
				else if (Global.Company == CompanyType.SCMCU)
				{
					openFileDialog.Filter = @"All Files(*.hex;*.bin;*.cfg;*.ecfg)|*.hex;*.bin;*.cfg;*.ecfg";
				}
			}

			// This check comes last, so it replaces any filter set by the branches above.
			if (Global.Company == CompanyType.BHX)
			{
				openFileDialog.Filter = @"All Files(*.imx;*.cfg)|*.imx;*.cfg";
			}
			
			openFileDialog.FilterIndex = 1;
			openFileDialog.RestoreDirectory = true;
			if (openFileDialog.ShowDialog() == DialogResult.OK)
			{
				this.OpenFile(openFileDialog.FileName);
			}
			// Disposed on both OK and Cancel.
			openFileDialog.Dispose();
		}

        private void OpenEcfgFile(string filePath)
        {
            EcfgFileDataProcessor processor = new EcfgFileDataProcessor(filePath);
        }

		/// <summary>
		/// Open file
		/// </summary>
		/// <param name="filePath"></param>
		private void OpenFile(string filePath)
		{
			// Marshals to the UI thread when called from another thread, then returns; the Invoke
			// call reruns this method.
			if (this.InvokeRequired)
			{
				Action<string> method = this.OpenFile;
				this.Invoke(method, new object[] { filePath });
				return;
			}

			if (!File.Exists(filePath))
			{
				MessageBox.Show(string.Format("{0} {1}", filePath, Writer.WriterStrings.NotFound));
				return;
			}

			// Cancel in the save prompt stops the open, leaving the current data and edits in
			// place.
			if (!CheckDataChanged())
				return;
			IFileDataProcessor processor = GetFileDataProcessor(filePath);
			// Encrypted files are not shown in the editors. After a successful read, a
			// confirmation dialog leads straight to an encrypted download, and the file joins
			// neither the watcher nor the recent list.
			if (processor is EcfgFileDataProcessor)
			{
				OpenEcfgFile(filePath);
				if (processor.ReadDatas())
				{
					FrmDownloadEncrypt frmEncryptDownload = new FrmDownloadEncrypt()
					{
						StartPosition = FormStartPosition.CenterParent,
						Icon = this.Icon,
					};

					if (frmEncryptDownload.ShowDialog() == DialogResult.OK)
					{
						// Inline form of StartWork_ClearOutput and EndWork. Clearing isBusy here
						// also releases the flag set by OpenFile_Click, whose finally clears it
						// again.
						this.timer.Enabled = false;
						tspbRun.Value = 0;
						FrmOutput.Instance.ClearLog();
						System.Windows.Forms.Application.DoEvents();
						this._run.DownloadEncrypt();
						tspbRun.Value = 0;
						this.timer.Enabled = true;
						this.isBusy = false;
					}
				}
				return;
			}

			// All three windows share one processor, because each window's ProcessFileData pulls
			// its own region from it.
			this._frmEEPRom.FileDataProcessor = this._frmBootRom.FileDataProcessor = this._frmRom.FileDataProcessor = processor;
			if (!processor.ReadDatas())
				return;

			// The watcher is armed only after a successful read, so a failed load keeps watching
			// the previous file.
			SetFileSystemWatcher(filePath);

			// cmx and cfg files fill all three windows and then run the conflict check, which may
			// open the config dialog.
			if ((processor is CmxFileDataProcessor) || (processor is CfgFileDataProcessor))
			{
				this._frmRom.ProcessFileData();
				this._frmEEPRom.ProcessFileData();
				this._frmBootRom.ProcessFileData();
				this.ConfigDataChanged();
				FrmOutput.Instance.LogAppend(string.Format(Writer.WriterStrings.LoadDataFile, filePath), Color.Black);
			}
			else if ((processor is BinFileDataProcessor) || (processor is HexFileDataProcessor))
			{
				_frmRom.ProcessFileData();
				FrmOutput.Instance.LogAppend(string.Format(Writer.WriterStrings.LoadDataFile, filePath), Color.Black);

				if (processor is HexFileDataProcessor)
				{
					AddressInfoOfHexFile addrInfo = null;

					addrInfo = (processor as HexFileDataProcessor).GetAddressInfo(DataType.Rom);
					// EndDataAddr is -1 when the hex file held no ROM data, and AbandonAddr is -1
					// when no record fell outside the ROM range.
					if (addrInfo.EndDataAddr != -1)//ROM Data Address
					{
						FrmOutput.Instance.LogAppend(string.Format(Writer.WriterStrings.LoadROMDataAddressRange, addrInfo.StartDataAddr, addrInfo.EndDataAddr), Color.Black);
						if (addrInfo.AbandonAddr != -1)
						{
							FrmOutput.Instance.LogAppend(String.Format(Writer.WriterStrings.HexAddressExceedROMAddressRange, addrInfo.AbandonAddr), Color.Black);
						}
					}
					//Eeprom in HexFile            
					if ((processor as HexFileDataProcessor).IsIncludeEE && Global.mcu.EEStartAddr > 0 && Global.mcu.EepromSize > 0)
					{
						_frmEEPRom.ProcessFileData();
						addrInfo = (processor as HexFileDataProcessor).GetAddressInfo(DataType.Eeprom);
						if (addrInfo.EndDataAddr != -1)
						{
							FrmOutput.Instance.LogAppend(string.Format(Writer.WriterStrings.LoadEEPROMDataAddressRange, addrInfo.StartDataAddr, addrInfo.EndDataAddr), Color.Black);
							if (addrInfo.AbandonAddr != -1)
							{
								FrmOutput.Instance.LogAppend(String.Format(Writer.WriterStrings.HexAddressExceedEEPROMAddressRange, addrInfo.AbandonAddr), Color.Black);
							}
						}
					}
				}
			}
			else if (processor is Sn8FileDataProcessor)
			{
				_frmRom.ProcessFileData();
				FrmOutput.Instance.LogAppend(string.Format(Writer.WriterStrings.LoadDataFile, filePath), Color.Black);
			}

			// Reached only after a successful non-encrypted load.
			AddRecentFile(filePath);
		}

		private void SetFileSystemWatcher(string path)
		{
			// Watches only this file name in its folder, for last-write changes as set in the
			// constructor. _lastRead is the baseline, so a Changed event counts only once the
			// timestamp has moved. It is stopped first, as Mono's running watcher keeps its old
			// folder and filter.
			_fileSystemWatcher.EnableRaisingEvents = false;
			_fileSystemWatcher.Path = Path.GetDirectoryName(path);
			_fileSystemWatcher.Filter = Path.GetFileName(path);
            _fileSystemWatcher.EnableRaisingEvents = true;
			_lastRead = File.GetLastWriteTime(path);
		}

		/// <summary>
		/// Runs on a worker thread. One save can raise several Changed events, and comparing the
		/// last-write time drops those with no new timestamp. Invoke blocks here until the question
		/// is answered, and _lastRead is refreshed only afterwards. Mono raises the events of one
		/// save on several threads at once, so they take turns under the lock.
		/// </summary>
		private void FileSystemWatcherChanged(object sender, FileSystemEventArgs e)
		{
			lock (_watcherLock)
			{
				if (File.GetLastWriteTime(e.FullPath) != _lastRead)
				{
					Action<string> method = this.ShowModifiedMessage;
					this.Invoke(method,new object[] { e.FullPath });
					// If the user chose Yes, OpenFile has already reset _lastRead through
					// SetFileSystemWatcher; this read stores the same time unless the file changed
					// again meanwhile.
					_lastRead = File.GetLastWriteTime(e.FullPath);
				}
			}
		}

		private void ShowModifiedMessage(string fullPath)
		{
			if (MessageBox.Show(string.Format("{0}\n" + Writer.WriterStrings.ModifiedFileMessage, fullPath), Global.SoftwareName, 
				MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
			{
				// A reload goes through the full OpenFile path, including the unsaved-changes
				// prompt.
				this.OpenFile(fullPath);
			}
		}

		/// <summary>
		/// Based on file type, Get the corresponding data resolution method
		/// </summary>
		/// <param name="fileName"></param>
		/// <returns></returns>
		private IFileDataProcessor GetFileDataProcessor(string fileName)
		{
			IFileDataProcessor processor = null;
			// The extension is lowercased, so ".HEX" and ".hex" both match. An unrecognised
			// extension leaves the result null.
			string ext = Path.GetExtension(fileName).ToLower();
			if (ext == ".bin")
			{
				processor = new BinFileDataProcessor(fileName);
			}
			else if (ext == ".hex")
			{
				processor = new HexFileDataProcessor(fileName, Global.mcu.McuType, true);
			}
			else if (ext == ".cmx" || ext == ".scx" || ext == ".imx")
			{
				// Three extensions share one processor. Its MCU-change event resets the controls
				// to that MCU's defaults.
				processor = new CmxFileDataProcessor(fileName);
                (processor as CmxFileDataProcessor).McuNameChanged += this.SetDefaultControlStatus;
			}
			else if (ext == ".cfg")
			{
				// A cfg file also carries the option bytes; UpdateControlValue lets
				// UpdateCfgControlValue push them into the toolbar.
				processor = new CfgFileDataProcessor(fileName);
                (processor as CfgFileDataProcessor).McuNameChanged += this.SetDefaultControlStatus;
				(processor as CfgFileDataProcessor).UpdateControlValue += this.UpdateCfgControlValue;
			}
			else if (ext == ".sn8")
			{
				processor = new Sn8FileDataProcessor(fileName);
			}
			else if (ext == ".ecfg")
			{
				processor = new EcfgFileDataProcessor(fileName);
			}
			return processor;
		}

		/// <summary>
		/// Check whether there is any data in the data_bin file and ask whether it has been saved if the data has been modified
		/// </summary>
		private bool CheckDataChanged()
		{
			// Only Yes saves. Cancel returns false, keeping the edits pending and the file unopened;
			// after Yes or No the pending hex changes are applied, so the same edits are not asked
			// about again.
			if (this._frmRom.HexBoxHasChanges() || this._frmEEPRom.HexBoxHasChanges() || this._frmBootRom.HexBoxHasChanges())
			{
				DialogResult result = MessageBox.Show(Writer.WriterStrings.SaveChangesQuestion, Global.SoftwareName, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning);
				if (result == DialogResult.Cancel)
				{
					return false;
				}
				if (result == DialogResult.Yes)
				{
					// SaveFile shows its own dialog. Cancelling that dialog still falls through,
					// and the edits are applied as handled.
					this.SaveFile();
				}
				this._frmRom.HexBoxApplyChange();
				this._frmEEPRom.HexBoxApplyChange();
				this._frmBootRom.HexBoxApplyChange();
			}
			return true;
		}

		private void UpdateRecentFileMenu()
		{
			// Removes items from the end so the indexes of items not yet removed stay valid.
			for (int i = this.menuRecentFiles.DropDownItems.Count - 1; i >= 0; i--)
			{
				this.menuRecentFiles.DropDownItems.RemoveAt(i);
			}
			for (int i = 0; i < this._recentFileList.Count; i++)
			{
				ToolStripItem tsMenu = new ToolStripMenuItem();
				// The full path is the item text, and RecentFileMenuItem_Click opens whatever text
				// the item shows.
				tsMenu.Text = this._recentFileList[i];
				tsMenu.Click += RecentFileMenuItem_Click;
				this.menuRecentFiles.DropDownItems.Add(tsMenu);
			}
		}

		private void RecentFileMenuItem_Click(object sender, EventArgs e)
		{
			ToolStripItem tsMenu = sender as ToolStripItem;
			this.OpenFile(tsMenu.Text);
		}
		
		/// <summary>
		/// Puts the path first, drops later duplicates, then trims to RECENT_OPEN_FILE_COUNT.
		/// Example: [b, a, b] plus "a" gives [a, b, a, b]; i=3 matches j=1 and is removed, i=2
		/// matches j=0 and is removed, leaving [a, b]. Paths are compared case-sensitively.
		/// </summary>
		private void AddRecentFile(string filePath)
		{
			this._recentFileList.Insert(0, filePath);
			for (int i = this._recentFileList.Count - 1; i > 0; i--)
			{
				for (int j = 0; j < i; j++)
				{
					if (this._recentFileList[i] == this._recentFileList[j])
					{
						this._recentFileList.RemoveAt(i);
						break;
					}
				}
			}

			// Keeps indexes 0 to RECENT_OPEN_FILE_COUNT-1, that is, at most five entries.
			for (int i = this._recentFileList.Count - 1; i > RECENT_OPEN_FILE_COUNT - 1; i--)
			{
				this._recentFileList.RemoveAt(i);
			}

			this.UpdateRecentFileMenu();
		}

		private void OpenFile_Click()
		{
			// isBusy is a busy flag. While a dialog or device operation runs, a second open, save
			// or device command through these paths is ignored, because DoEvents in the progress
			// updates can deliver clicks meanwhile.
			if (!isBusy)
			{
				isBusy = true;
				try { this.OpenFile(); } finally { isBusy = false; }
			}
		}

		private void SaveFile_Click()
		{
			// Same guard as OpenFile_Click, using the shared isBusy flag.
			if (!isBusy)
			{
				isBusy = true;
				this.SaveFile();
				isBusy = false;
			}
		}

		/// <summary>
		/// Save data in CFG_file format
		/// </summary>
		private void SaveFile()
		{
			SaveFileDialog saveFileDialog = new SaveFileDialog();
			saveFileDialog.Title = Writer.WriterStrings.SaveFile;
			saveFileDialog.FilterIndex = 0;
			saveFileDialog.Filter = "*.cfg|*.cfg";
			saveFileDialog.RestoreDirectory = true;
			if (saveFileDialog.ShowDialog() == DialogResult.OK)
			{
				this.GetConfigurationInfos();
				CfgFileDataProcessor cfgInfo = new CfgFileDataProcessor(saveFileDialog.FileName);
				cfgInfo.SaveFile();
				_frmRom.HexBoxApplyChange();
				_frmEEPRom.HexBoxApplyChange();
				_frmBootRom.HexBoxApplyChange();
				FrmOutput.Instance.LogAppend(string.Format(Writer.WriterStrings.LoadDataFile, saveFileDialog.FileName), Color.Black);
				this.AddRecentFile(saveFileDialog.FileName);
			}
		}

		private void InitialControl()
		{
			//初始化进入二次烧录模式选择控件
			if (Global.IsEnableReWriteMode && string.Compare(Global.mcu.McuCrafts, "OTP", true) == 0)
			{
				// The rewrite menu exists only for OTP parts when the global rewrite feature is
				// on.
				menuRewrite.Visible= true;
			}
			else
			{
				menuRewrite.Visible = false;
			}

			tslabelRewriteMode.Visible = false;

			// The end-mode combo is not filled here. Its items come from
			// tscmbPower_SelectedIndexChanged, which fired when InitialDataInfo selected a power
			// item.
			this.tscmbWriterMode.Items.AddRange(Global.WRITE_METHOD);
			this.tscmbWriterMode.SelectedIndex = 0;

			this.tscmbStartMode.Items.AddRange(Global.START_METHOD);
			this.tscmbStartMode.SelectedIndex = Global.DefaultStartMode;

			this.toolStripCheckedListBox1.Margin = new Padding(5, 10, 0, 5);
			this.toolStripCheckedListBox1.CheckedListBoxControl.CheckOnClick = true;
			// Item order matters: index 0 is read as the success buzzer and index 1 as the failure
			// buzzer by the packing and unpacking code.
			this.toolStripCheckedListBox1.CheckedListBoxControl.Items.Add(Writer.WriterStrings.BuzzerSoundsOnceAfterWriteSuccess, Global.DefaultBuzzerOk);
			this.toolStripCheckedListBox1.CheckedListBoxControl.Items.Add(Writer.WriterStrings.BuzzerSoundsTwiceAfterWriteFailure , Global.DefaultBuzzerFail);
			this.tscmbIncludeErase.SelectedIndex = 0;
			this.tscmbIncludeData.SelectedIndex = 1;

			// The resource text holds a {0} placeholder that is filled with the software name.
			menuAbout.Text = string.Format(menuAbout.Text, Global.SoftwareName);

			// Starts at 16 bytes per line, the item tagged "16", and sets all three editors to
			// match.
			foreach (ToolStripMenuItem item in this.menuColsPerLine.DropDownItems)
			{
				if (((string)item.Tag) == "16")
				{
					item.Checked = true;
					_frmRom.SetBytesPerLineOfHexBox(16);
					_frmEEPRom.SetBytesPerLineOfHexBox(16);
					_frmBootRom.SetBytesPerLineOfHexBox(16);
				}
				else
				{
					item.Checked = false;
				}
			}

			// Config controls start disabled, matching the disable item that is checked in the
			// designer.
			this.SetConfigurationControlStatus(false);

			//set control status
			tsbtnEERead.Enabled = Global.DefaultReadDataMode;
			tsbtnEEVerify.Enabled = Global.DefaultVerifyDataMode;
			tsbtnCfg.Enabled = Global.DefaultMcuSettingMode;
			tsbtnRCSet.Enabled = Global.DefaultRollingCodeSettingMode;
			menuReadEedata.Enabled = Global.DefaultReadDataMode;
			menuVerifyEedata.Enabled = Global.DefaultVerifyDataMode;
			menuMcuCfg.Enabled = Global.DefaultMcuSettingMode;
		}

		private void SetTimer()
		{
			// SynchronizingObject makes Elapsed run on the UI thread, so the handler updates
			// controls directly. AutoReset is on, but the handler switches the timer off while it
			// works.
			this.timer = new System.Timers.Timer(500);
			this.timer.Elapsed += OnTimerEvent;
			this.timer.AutoReset = true;
			this.timer.SynchronizingObject = this;
			this.timer.Enabled = true;
		}

		/// <summary>
		/// The timer method to dispaly the connected information
		/// </summary>
		private void OnTimerEvent(object source, System.Timers.ElapsedEventArgs e)
		{
			// Switching the timer off here stops a slow device check from overlapping the next
			// tick.
			this.timer.Enabled = false;
			if (this._run.CheckDeviceConnect())
			{
				this.tsslConnectState.Text = Writer.WriterStrings.DeviceConnected;
				this.tsslConnectState.ForeColor = Color.Green;
				System.Windows.Forms.Application.DoEvents();
				if (this.usbConnect == false)
				{
					// Writer info is read only on the tick where the device first appears.
					this._run.GetWriterBsicInfo();
				}
				this.usbConnect = true;
				this._run.Destroy();   //do not monitor device connected when check device
			}
			else
			{
				this.tsslConnectState.Text = Writer.WriterStrings.DeviceNoConnected;
				this.tsslConnectState.ForeColor = Color.Red;
				// The disconnect is logged once, on the connected-to-disconnected change.
				if (this.usbConnect == true)
				{
					FrmOutput.Instance.ClearLog();
					FrmOutput.Instance.LogAppend(Writer.WriterStrings.WriterDisconnected, Color.Red);
				}
				this.usbConnect = false;
			}
			this.timer.Enabled = true;
		}

		/// <summary>
		/// Set Writer Informations
		/// </summary>
		private void SetCaption()
		{
			// A non-empty icon path loads the icon from that path and clears the info label.
			bool hasIcon = Global.Logo_icon != string.Empty;
			this.Text = string.Format("{0} {1}", Global.SoftwareName, Global.SoftwareVersion);
			tsslInfo.Text = string.Format("Dalratia Co.,Ltd."); //Set tsslInfo Text  
			if (hasIcon)
			{
				//Set form icon
				this.Icon = new Icon(Global.Logo_icon);

				tsslInfo.Text = "";  //If only the logo is left, do not display Dalratia Co.,Ltd.
			}
		}

		/// <summary>
		/// Get filename without extension
		/// </summary>
		private string GetFileName(string filePath)
		{
			string strName = "";
			if (filePath.Length > 0)
			{
				strName = filePath.Substring(filePath.LastIndexOf("\\") + 1);
				if (strName.LastIndexOf(".") != -1)
				{
					strName = strName.Substring(0, strName.LastIndexOf("."));
				}
			}
			return strName;
		}

		/// <summary>
		/// Method of setting process
		/// </summary>
		/// <param name="value"></param>
		private void SetProcessBar(int value)
		{
			// The value must lie within the bar's Minimum and Maximum or ProgressBar throws
			// ArgumentOutOfRangeException, so SetProcessBarMax is expected first. DoEvents also
			// delivers clicks, which isBusy guards against.
			this.tspbRun.Value = value;
			Application.DoEvents();
		}

		private void SetProcessBarMax(int value)
		{
			this.tspbRun.Maximum = value;
		}

		/// <summary>
		/// value is a bit mask of allowed supplies: each set bit i below 8 adds POWER[i]. Example:
		/// 0b101 offers POWER[0] and POWER[2]. The first item is selected, which fires the power
		/// handler and rebuilds the end-mode list.
		/// </summary>
		private void UpdatePowerItems(byte value)
		{
			string selectedText = string.Empty;
			if (this.tscmbPower.SelectedItem != null)
			{
				selectedText = this.tscmbPower.SelectedItem.ToString();
			}
			int i = 0;
			this.tscmbPower.Items.Clear();
			for (i = 0; i < Global.POWER.Length; i++)
			{
				if (i >= 8)
				{
					break;
				}
				if ((value & (1 << i)) > 0)
				{
					this.tscmbPower.Items.Add(Global.POWER[i]);
				}
			}

			if (this.tscmbPower.Items.Count > 0)
			{
				this.tscmbPower.SelectedIndex = 0;
			}
		}

		/// <summary>
		/// Reverse of GetConfigurationInfos. Power is set first, because its change handler
		/// rebuilds the end-mode list that the end-mode lookup below searches. Values whose item is
		/// not currently offered leave that combo unchanged.
		/// </summary>
		private void UpdateCfgControlValue()
		{
			int value = 0;
			int index = 0;
			
			value = Global.OfflineOption0 & 0x07;
			if (value < Global.POWER.Length && this.tscmbPower.Items.Contains(Global.POWER[value]))
			{
				this.tscmbPower.SelectedItem = Global.POWER[value];
			}

			// A set bit maps to index 0 and a clear bit to index 1, mirroring the (1 - index)
			// encoding.
			value = (Global.OfflineOption0 & 0x08) >> 3;
			this.tscmbIncludeErase.SelectedIndex = value == 1 ? 0 : 1;
			value = (Global.OfflineOption0 & 0x10) >> 4;
			this.tscmbIncludeData.SelectedIndex = value == 1 ? 0 : 1;


			value = (Global.OfflineOption0 & 0x60) >> 5;
			// Reverses the encoder's (3 - index). Example: bits 5-6 = 3 with a four-entry
			// WRITE_METHOD gives 4 - 3 - 1 = 0. The two sides agree only while WRITE_METHOD has
			// four entries.
			index = Global.WRITE_METHOD.Length - value - 1;
			if (index < Global.WRITE_METHOD.Length && this.tscmbWriterMode.Items.Contains(Global.WRITE_METHOD[index]))
			{
				this.tscmbWriterMode.SelectedItem = Global.WRITE_METHOD[index];
			}

			value = (Global.OfflineOption0 & 0x80) >> 7;
			this.tscmbStartMode.SelectedIndex = value == 1 ? 0 : 1;


			// Only bits 0-1 hold the end mode; bit 7, always set by the encoder, is ignored.
			value = Global.OfflineOption1 & 0x03;
			if (value < Global.ENDWORK_METHOD.Length && this.tscmbEndMode.Items.Contains(Global.ENDWORK_METHOD[value]))
			{
				this.tscmbEndMode.SelectedItem = Global.ENDWORK_METHOD[value];
			}

			bool enable = true;
			value = (Global.OfflineOption1 & 0x04) >> 2;
			enable = value == 1;
			this.toolStripCheckedListBox1.CheckedListBoxControl.SetItemChecked(0, enable);
			Global.IsWriterOkSound = enable;

			value = (Global.OfflineOption1 & 0x08) >> 3;
			enable = value == 1;
			this.toolStripCheckedListBox1.CheckedListBoxControl.SetItemChecked(1, enable);
			Global.IsWriterFailSound = enable;

			// With the rewrite feature off, bit 4 is cleared in the stored byte rather than
			// applied to the UI.
			if (Global.IsEnableReWriteMode)
			{
                value = (Global.OfflineOption1 & 0x10) >> 4;
                this.SetRewriteMode(value == 1);
			}
			else
			{
                Global.OfflineOption1 &= 0xef;
			}
		}

		/// <summary>
		/// Resets the offline controls to their defaults. Rebuilding the power list runs the
		/// end-mode rebuild before index 0 is chosen; the start-mode combo is left as it is.
		/// </summary>
		private void UpdateDefaultUICfgData()
		{
			this.UpdatePowerItems(Global.mcu.VDDType);
			this.tscmbEndMode.SelectedIndex = 0;
			this.tscmbWriterMode.SelectedIndex = 0;
			this.tscmbIncludeErase.SelectedIndex = 0;
			this.tscmbIncludeData.SelectedIndex = 1;
			this.toolStripCheckedListBox1.CheckedListBoxControl.SetItemChecked(0, Global.DefaultBuzzerOk);
			this.toolStripCheckedListBox1.CheckedListBoxControl.SetItemChecked(1, Global.DefaultBuzzerFail);
		}

		private void SetMenuEedataStatus()
		{
			// An MCU with no EEPROM gets its EEPROM commands disabled and its data option forced
			// off.
			if (Global.mcu.EepromSize > 0)
			{
				this.SetMenuProcessEepromStatus(true);
			}
			else
			{
				this.SetMenuProcessEepromStatus(false);
			}
		}

		/// <summary>
		/// Sets every config toolbar item and the buzzer list together, then reapplies the EEPROM
		/// and erase rules. Those rules may disable the data or erase combos again even when
		/// enabling, which is why they run after the loop. The rewrite label stays enabled either
		/// way.
		/// </summary>
		private void SetConfigurationControlStatus(bool isEnable)
		{
			foreach (ToolStripItem item in this.toolStripConfiguration.Items)
			{
                item.Enabled = isEnable;
			}
            this.toolStripCheckedListBox1.Enabled = isEnable;
			this.tslabelRewriteMode.Enabled = true;
			this.SetMenuEedataStatus();
			this.SetEraseControlStatus();
		}

		private void UpdateHexByteProvider(DataType dataType)
		{
			// Sends a reload to the window for the given type; other values are ignored.
			switch (dataType)
			{
				case DataType.Rom:
					this._frmRom.LoadHexByteProvider(DataType.Rom);
					break;
				case DataType.BootRom:
					this._frmBootRom.LoadHexByteProvider(DataType.BootRom);
					break;
				case DataType.Eeprom:
					this._frmEEPRom.LoadHexByteProvider(DataType.Eeprom);
					break;
			}
		}

		private void ConfigDataChanged()
		{
			// IsExistConflict returns -1 when the config has no conflict; any other value is the
			// conflicting index handed to the dialog.
			int result = Global.mcu.CfgDataProcessor.IsExistConflict();
			if (result != -1)
			{
				this.ShowConfigDialog(result);
			}
			else
			{
				FrmAction.Instance.UpdateConfigView();
			}
		}

		/// <summary>
		/// Target of Run.ConfigDataChanged and of the config-file loader; the ROM checksum depends
		/// on config data.
		/// </summary>
		private void UpdateConfigView()
		{
			FrmAction.Instance.UpdateConfigView();
			_frmRom.UpdateCRCAndChecksum();
		}

		/// <summary>
		/// Start to work before clear output control and initial process bar
		/// </summary>
		private void StartWork_ClearOutput()
		{
			// Connection polling stops while a device operation runs. DoEvents lets the cleared
			// log and bar repaint before the blocking call. EndWork turns the timer back on and
			// clears isBusy.
			this.timer.Enabled = false;
			tspbRun.Value = 0;
			FrmOutput.Instance.ClearLog();
			Application.DoEvents();
		}

		/// <summary>
		/// Eed to work after enable timer and initial process bar
		/// </summary>
		private void EndWork()
		{
			tspbRun.Value = 0;
			this.timer.Enabled = true;
			this.isBusy = false;
		}

		/// <summary>
		/// Read mcu data to form
		/// </summary>
		private void Read_Click()
		{
            // The power choice is stored before the busy check, so even an ignored click updates
            // it. Text not in POWER gives -1, which the cast turns into 255.
            Global.OnlinePowerSel = (byte)Global.GetSelectedIndex(Global.POWER, this.tscmbPower.Text.ToString());
			if (!isBusy)
			{
                isBusy = true;
				this.StartWork_ClearOutput();
				this._run.ReadData();
				this.EndWork();
			}
		}

		/// <summary>
		/// Verify mcu data
		/// </summary>
		private void Verify_Click()
		{
            // Same guard and bracketing as Read_Click, around the device verify.
            Global.OnlinePowerSel = (byte)Global.GetSelectedIndex(Global.POWER, this.tscmbPower.Text.ToString());
			if (!isBusy)
			{
                isBusy = true;
                this.StartWork_ClearOutput();
                this._run.Verify();
                this.EndWork();
			}
		}

		/// <summary>
		/// Verify EEPROM data
		/// </summary>
		private void VerifyEE_Click()
		{
            // Same pattern, for an EEPROM verify.
            Global.OnlinePowerSel = (byte)Global.GetSelectedIndex(Global.POWER, this.tscmbPower.Text.ToString());
			if (!isBusy)
			{
                isBusy = true;
                this.StartWork_ClearOutput();
                this._run.VerifyEE();
                this.EndWork();
			}
		}

		/// <summary>
		/// Read EEPROM Data to form
		/// </summary>
		public void ReadEeprom()
		{
            // Public so code outside this form can start an EEPROM read under the same busy guard.
            Global.OnlinePowerSel = (byte)Global.GetSelectedIndex(Global.POWER, this.tscmbPower.Text.ToString());
			if (!isBusy)
			{
                isBusy = true;
                this.StartWork_ClearOutput();
                this._run.ReadEeprom();
                this.EndWork();
			}
		}

		public void ReadProtectMcuInfo()
		{
			// Same pattern, reading the protection info from the MCU.
			Global.OnlinePowerSel = (byte)Global.GetSelectedIndex(Global.POWER, this.tscmbPower.Text.ToString());
			if (!isBusy)
			{
				isBusy = true;
				this.StartWork_ClearOutput();
				this._run.ReadProtectMcuInfo();
				this.EndWork();
			}
		}

		/// <summary>
		/// Config Menu Clicked
		/// </summary>
		public void Config_Click()
		{
			// Also reached through FrmAction's ShowConfigDialog event, hooked in the constructor.
			this.ShowConfigDialog();
		}

		private void ShowConfigDialog(int conflictIndex = -1)
		{
			FrmConfig fcfg = new FrmConfig()
			{
				ConflictIndex = conflictIndex  // -1 Non-Config Conflict
			};
			// The dialog's events feed back into this form: an MCU change resets the controls,
			// data changes reload the affected editor, and config or CRC changes refresh those
			// views.
			fcfg.McuNameChanged += this.SetDefaultControlStatus;
			fcfg.UpdateDataDisplay += this.UpdateHexByteProvider;
			fcfg.UpdateConfigView += FrmAction.Instance.UpdateConfigView;
			fcfg.UpdateCRCAndChecksum += _frmRom.UpdateCRCAndChecksum;
			if (fcfg.ShowDialog() == DialogResult.OK)
			{
                // OK gave Global.mcu a new clone, so the data windows move to its lists.
                this.UpdateHexByteProvider(DataType.Rom);
                this.UpdateHexByteProvider(DataType.Eeprom);
                this.UpdateHexByteProvider(DataType.BootRom);
                // The config-data loader is offered only for 51-series MCUs after the dialog
                // closes with OK.
                if (Global.mcu.McuType == McuSeriesType.MCU51)
                {
                    this.menuLoadCfGData.Enabled = true;
                }
                else
                {
                    this.menuLoadCfGData.Enabled = false;
                }
			}
		}

		/// <summary>
		/// Download menu clicked
		/// </summary>
		private void Download_Click()
		{
			// Options are packed before the download dialog opens, so it works with the current
			// toolbar values.
			this.GetConfigurationInfos();
            FrmDownload frmdownload = new FrmDownload()
            {
                StartPosition = FormStartPosition.CenterParent,
                Icon = this.Icon,
            };

            // The busy check comes after the dialog closes; if another operation is running, the
            // OK result is dropped.
            if (frmdownload.ShowDialog() == DialogResult.OK && this.isBusy == false)
            {
                this.isBusy = true;
                this.timer.Enabled = false;
                tspbRun.Value = 0;
                FrmOutput.Instance.ClearLog();
                Application.DoEvents();
                this._run.Download();
                tspbRun.Value = 0;
                this.timer.Enabled = true;
                this.isBusy = false;
            }
        }

		private void menuFillWithFF_Click(object sender, EventArgs e)
		{
            Global.mcu.FillWithFF();
		}

		private void menuFillWithZero_Click(object sender, EventArgs e)
		{
			Global.mcu.FillWithZero();
		}

		private void menuFillWithRandom_Click(object sender, EventArgs e)
		{
			Global.mcu.FillWithRandom();
		}

        private void menuUpdate_Click(object sender, EventArgs e)
        {
            Form form = null;

            // Picks the update form by writer type. Two writer types share one form, and any other
            // type opens nothing.
            switch (Global.TarWriterType)
            {
                case WriterType.BELMETO8:
                    form = new Writer.View.FormUpdate_Writer8();
                    break;
				case WriterType.BELMETO8_PRO:
					form = new Writer.View.FormUpdate_Writer8Pro();
					break;
				case WriterType.CMS_ICE8_PRO:
					form = new Writer.View.FormUpdate_Writer8Pro();
					break;
                case WriterType.BELMETO8_LITE:
                    form = new Writer.View.FormUpdate_Lite();
                    break;
            }
            if (form != null)
            {
                form.Icon = this.Icon;
                form.ShowDialog();
            }
        }

        private void menuUILanguage_Click(object sender, EventArgs e)
        {
			FrmUILanguage frmLanguage = new FrmUILanguage();
			frmLanguage.Icon = this.Icon;
			frmLanguage.ShowDialog();
        }

        private void tsbtnRCSet_Click(object sender, EventArgs e)
        {
			FormRollCode frmSetRollingCode = new FormRollCode();
            frmSetRollingCode.Icon = this.Icon;
            frmSetRollingCode.ShowDialog();
            // A form shown with ShowDialog is not disposed when it closes, so it is disposed here.
            frmSetRollingCode.Dispose();
        }

        private void tscmbPower_SelectedIndexChanged(object sender, EventArgs e)
        {
			// Reads the current end mode's position in the full ENDWORK_METHOD list before the
			// list is rebuilt. An empty combo (-1) becomes 0.
			var index = Global.GetSelectedIndex(Global.ENDWORK_METHOD, this.tscmbEndMode.Text.ToString());
			if (index < 0)
			{
				index = 0;
			}
			// A power index above 1 removes the first two end modes, shifting the old index down
			// by two. Example: old index 3 becomes 1; old index 0 or 1 becomes 0. Otherwise the
			// full list returns and the old index is kept.
			if (Global.GetSelectedIndex(Global.POWER, this.tscmbPower.Text.ToString()) > 1)
			{
				this.tscmbEndMode.Items.Clear();
                this.tscmbEndMode.Items.AddRange(Global.ENDWORK_METHOD.Skip(2).ToArray());
                if (index > 1)
                {
                    this.tscmbEndMode.SelectedIndex = index - 2;
                }
                else
                {
                    this.tscmbEndMode.SelectedIndex = 0;
                }
            }
			else
			{
				this.tscmbEndMode.Items.Clear();
				this.tscmbEndMode.Items.AddRange(Global.ENDWORK_METHOD);
				this.tscmbEndMode.SelectedIndex = index;
			}
        }

		/// <summary>
		/// The items act as a radio group, and clicking the checked one does nothing. Tags give
		/// bytes per line (1 to 32). A Tag that does not parse still checks the item but leaves the
		/// editors unchanged.
		/// </summary>
		private void menuColsPerLine_DropDownItemClicked(object sender, ToolStripItemClickedEventArgs e)
		{
			ToolStripMenuItem item = (ToolStripMenuItem)e.ClickedItem;
			if (item.Checked)
			{
				return;
			}
			foreach (ToolStripMenuItem subItem in this.menuColsPerLine.DropDownItems)
			{
				if (subItem == item)
				{
					subItem.Checked = true;
					int cols = 16;

					if (int.TryParse(((string)subItem.Tag), out cols))
					{
						this._frmRom.SetBytesPerLineOfHexBox(cols);
						this._frmEEPRom.SetBytesPerLineOfHexBox(cols);
						this._frmBootRom.SetBytesPerLineOfHexBox(cols);
					}
				}
				else
				{
					subItem.Checked = false;
				}
			}
		}

		private void tsmiDisableCfg_Click(object sender, EventArgs e)
		{
			// Disabling also reruns the EEPROM and erase rules through
			// SetConfigurationControlStatus.
			this.tsmiDisableCfg.Checked = true;
			this.tsmiEnableCfg.Checked = false;
			this.SetConfigurationControlStatus(false);
		}

		private void tsmiEnableCfg_Click(object sender, EventArgs e)
		{
			this.tsmiDisableCfg.Checked = false;
			this.tsmiEnableCfg.Checked = true;
			SetConfigurationControlStatus(true);
		}

		/// <summary>
		/// Help menu doc  clicked
		/// </summary>
		private void HelpDoc_Click(object sender, EventArgs e)
		{
			if (sender is ToolStripMenuItem)
			{
				// The path is rebuilt from the menu text added by AddHelpDoc and passed to
				// Process.Start only if the file exists.
				string strFilePath = Environment.CurrentDirectory + "\\doc\\" + ((sender as ToolStripMenuItem).Text) + ".pdf";
				if (File.Exists(strFilePath))
				{
					System.Diagnostics.Process.Start(strFilePath);
				}
			}
		}

        private void MenuLoadCfGData_Click(object sender, EventArgs e)
        {
            var openFileDialog = new OpenFileDialog();
            // Suggests McuConfig.xml as the default file name.
            openFileDialog.FileName = "McuConfig.xml";
            openFileDialog.Filter = @"(*.xml)|*.xml";
            openFileDialog.RestoreDirectory = true;
            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                this.ReadConfigDataFile(openFileDialog.FileName);
            }
        }

        /// <summary>
        /// Reads an XML file whose root holds an mcuName element and a config element of data
        /// children, each a hex byte (for example "1F" gives 31). DTDs are prohibited and no
        /// resolver is used. A bad byte shows an error and stops before anything is applied.
        /// </summary>
        private void ReadConfigDataFile(string filePath)
        {
            if (!File.Exists(filePath))
            {
                Global.ShowMessage(string.Format("{0} : {1}", filePath, Writer.WriterStrings.FileDoesNotExist));
                return;
            }
            try
            {
                string mcuName = "";
                List<byte> configDatas = new List<byte>();
                XDocument doc = new XDocument();
                XElement root;
                XmlReaderSettings settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
                using (XmlReader reader = XmlReader.Create(filePath, settings))
                {
                    root = XDocument.Load(reader).Root;
                }
                // Other root children are ignored; several config elements append to one list.
                foreach (XElement ele in root.Elements())
                {
                    string name = ele.Name.ToString();
                    switch (name)
                    {
                        case "mcuName":
                            mcuName = ele.Value;
                            break;
                        case "config":
                            foreach (XElement config in ele.Elements("data"))
                            {
                                try
                                {
                                    configDatas.Add(Convert.ToByte(config.Value, 16));
                                }
                                catch (Exception ex)
                                {
                                    Global.ShowError(ex);
                                    return;
                                }
                            }
                            break;
                    }
                }

                // Bytes are applied from index 0 only when the file names the current MCU;
                // otherwise a mismatch is logged in red.
                if (Global.mcu.Name == mcuName)
                {
                    Global.mcu.SetConfigDatas(configDatas, 0);
                    this.UpdateConfigView();
                    FrmOutput.Instance.LogAppend(string.Format("{0}: {1}", Writer.WriterStrings.LoadConfigFileSucess, filePath), Color.Black);
                }
                else
                {
                    FrmOutput.Instance.LogAppend(Writer.WriterStrings.McuMismatchLoadConfigFail, Color.Red);
                }
            }
            catch (Exception ex)
            {
                Global.ShowError(string.Format("{0} : {1}", filePath, ex.Message));
            }
        }

        /// <summary>
        /// Both rewrite items share this handler. It does nothing when the feature is off or the
        /// clicked item is already checked. Enabling needs a Yes to the confirmation question.
        /// </summary>
        private void MenuRewriteModeClicked(object sender, EventArgs e)
        {
            if (!Global.IsEnableReWriteMode)
            {
                return;
            }
            var menuItem = sender as ToolStripMenuItem;
            if (menuItem.Checked)
            { 
                return;
            }

            if (menuItem == this.menuDisableRewrite)
            {
                this.SetRewriteMode(false);
            }
            else if(menuItem == this.menuEnableRewrite)
            {
				if (Global.ShowQuestion("OTP二次烧录不保证结果的可靠性，需谨慎使用！是否开启？") == DialogResult.No)
                {
                    return;
                }

                this.SetRewriteMode(true);
            }
        }

        /// <summary>
        /// Rewrite mode hides the write-method selector and forces it to index 0, which
        /// GetConfigurationInfos encodes as bits 5-6 = 3. The red label is shown, and the menu
        /// checks mirror the state; GetConfigurationInfos later reads menuEnableRewrite.Checked
        /// into bit 4.
        /// </summary>
        private void SetRewriteMode(bool isEnable)
        {
            this.tslabelWriteMode.Visible = !isEnable;
            this.tscmbWriterMode.Visible = !isEnable;
            if (isEnable)
                this.tscmbWriterMode.SelectedIndex = 0;
            this.tslabelRewriteMode.Visible = isEnable;
            this.menuDisableRewrite.Checked = !isEnable;
            this.menuEnableRewrite.Checked = isEnable;
        }

        /// <summary>
        /// Sets only the menu's visibility from the argument. Every call returns to the non-rewrite
        /// state, with the write-method selector shown.
        /// </summary>
        private void InitRewriteMode(bool isEnable)
        {
            this.menuRewrite.Visible = isEnable;
            this.tslabelRewriteMode.Visible = false;
            this.menuEnableRewrite.Checked = false;
            this.menuDisableRewrite.Checked = true;

            this.tslabelWriteMode.Visible = true;
            this.tscmbWriterMode.Visible = true;
        }
	}
}
