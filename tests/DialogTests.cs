using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using belmeto;
using CMS.Forms;
using CMSUserControl;
using WeifenLuo.WinFormsUI.Docking;
using Writer;
using Xunit;

namespace Tests
{
    /// <summary>Dialogs, settings and view jobs, driven through FrmMain's own handlers.</summary>
    public class DialogTests
    {
        static readonly EventArgs E = EventArgs.Empty;

        [Fact]
        public void ConfigOkAppliesRadioCheckAndTextOptionsWhileAConflictLocksTheButtons()
        {
            FrmMain main = App.Main;
            App.SelectMcu("BM8F4E");
            FrmConfig form = App.Modal<FrmConfig>(main.Config_Click);
            Button ok = App.Field<Button>(form, "btnOK"), cancel = App.Field<Button>(form, "btnCancel");
            App.TakeMessages();

            Pick(form, "RESET", "IO");
            Assert.Equal(new[] { "RESET: IO, LVR: DISABLE, " + WriterStrings.ConfigConflictMsg }, App.TakeMessages());
            Assert.False(App.Run(() => ok.Enabled || cancel.Enabled));
            Pick(form, "LVR", "2.0V");
            Assert.True(App.Run(() => ok.Enabled && cancel.Enabled));
            Pick(form, "BOOT", "512");
            App.Run(() =>
            {
                ColorCodedCheckedListBox protect = App.Field<List<ColorCodedCheckedListBox>>(form, "_clbAttrList")[0];
                protect.SetItemChecked(0, true);   // a click checks CP, then selects it
                protect.SelectedIndex = 0;
                TextBox id = App.Field<List<TextBox>>(form, "_tbList")[0];
                id.Text = "12AB";
                App.Call(form, "Tb_Leave", id, E);
                Assert.Equal("000012AB", id.Text);
            });
            App.Close(form, () => ok.PerformClick());

            Assert.Equal(new[] { 0x3D6F, 0x3FFE, 0x3FFF, 0x3FFF, 0x12AB, 0, 0x3FFF, 0x3FFF }, Global.mcu.CfgDataProcessor.ConfigDatas);
            Assert.Equal((4096 - 512) * 2, Global.mcu.RomDatas.Count);
            Assert.Equal(512 * 2, Global.mcu.BootRomDatas.Count);
            FrmHexEditor rom = App.Field<FrmHexEditor>(main, "_frmRom");
            Assert.Equal(Global.mcu.RomDatas.Count, App.Run(() => App.Field<HexBox>(rom, "hexBox").ByteProvider.Length));
            Assert.StartsWith(string.Format("CRC16 = 0x{0:X4}", Global.mcu.GetDataCRC16()), App.Run(() => App.Field<Label>(rom, "lbCrc").Text));
            ListView list = App.Field<ListView>(FrmAction.Instance, "lvConfigDisp");
            Assert.Equal("512", App.Run(() => list.Items.Cast<ListViewItem>().Single(i => i.Text == "BOOT").SubItems[1].Text));
        }

        [Fact]
        public void ConfigResetKeepsMaskedOptionsSwitchingReloadsTheCopyAndCancelLeavesTheMcu()
        {
            App.SelectMcu("BM8F4E");
            List<int> before = Global.mcu.CfgDataProcessor.ConfigDatas.ToList();
            FrmConfig form = App.Modal<FrmConfig>(App.Main.Config_Click);
            Pick(form, "OSC", "XT");
            Pick(form, "BOOT", "NONE");
            App.Call(form, "btnReset_Click", null, E);
            Assert.True(App.Run(() => Radio(form, "OSC", "HIRC 16M").Checked && Radio(form, "BOOT", "NONE").Checked));

            DataGridView grid = App.Field<DataGridView>(form, "dgvCfgEditor");
            App.Run(() => App.Field<ComboBox>(form, "cmbMcu").SelectedItem = "BM8M2");
            Assert.Equal(new[] { "OSC", "WDT", "PROTECT", "LVR", "ID" }, App.Run(() => grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells[0].Value.ToString()).ToArray()));
            App.Close(form, () => App.Field<Button>(form, "btnCancel").PerformClick());

            Assert.Equal("BM8F4E", Global.mcu.Name);
            Assert.Equal(before, Global.mcu.CfgDataProcessor.ConfigDatas);
        }

        [Fact]
        public void RollingCodeRefusesBadFieldsAndOkStoresWhatTheDownloadDialogShows()
        {
            FrmMain main = App.Main;   // shown first, it loads its start MCU
            App.SelectMcu("BM8F4E");
            Global.mcu.RcodeDatas = new RollingCodeDataBase();
            Global.mcu.RomDatas[0x22] = 0;   // the cell of address 0x11 already holds data
            FormRollCode form = App.Modal<FormRollCode>(() => App.Call(main, "tsbtnRCSet_Click", null, E));
            App.TakeMessages();
            App.Run(() =>
            {
                App.Field<CheckBox>(form, "cbEnableRC").Checked = true;
                App.Field<ComboBox>(form, "cmbBytes").SelectedIndex = 1;
            });
            Enter(form, "tbStartAddr", "10 10", "tbStartAddr_Leave");
            Enter(form, "tbStartAddr", "10 FFFF", "tbStartAddr_Leave");
            Enter(form, "tbStartAddr", "10 FFFFFFFF", "tbStartAddr_Leave");
            Enter(form, "tbStep", "0");
            Enter(form, "tbStartValueInt", "1x");
            App.Call(form, "VerifyRCData", App.Field<TextBox>(form, "tbStartValueInt"), 10);   // as typing in the decimal box does
            App.Call(form, "btnOK_Click", null, E);
            Assert.Equal(new[] { WriterStrings.RollingAddressRepeatError, WriterStrings.RollingAddressExceedROMAdressRange, WriterStrings.RollingAddressExceedROMAdressRange,
                WriterStrings.InputError, WriterStrings.InputFormatError, WriterStrings.InputDataError }, App.TakeMessages());
            Assert.True(App.Run(() => form.Visible));

            Enter(form, "tbStartAddr", "10 11", "tbStartAddr_Leave");
            Enter(form, "tbStartValueHex", "12 34", "tbStartValueHex_Leave");
            Enter(form, "tbStep", "2");
            Assert.Equal("4660", App.Run(() => App.Field<TextBox>(form, "tbStartValueInt").Text));
            App.Close(form, () => App.Call(form, "btnOK_Click", null, E));
            Assert.Equal(new[] { WriterStrings.RollingAddressUnequalWarning }, App.TakeMessages());
            RollingCodeDataBase rc = Global.mcu.RcodeDatas;
            Assert.True(rc.Enable);
            Assert.Equal(new object[] { 2, 2, (byte)0 }, new object[] { rc.Length, (int)rc.Step, rc.Position });
            Assert.Equal(new[] { 0x11, 0x10 }, rc.Address);
            Assert.Equal(new byte[] { 0x34, 0x12 }, rc.Datas);

            FrmDownload download = App.Modal<FrmDownload>(() => App.Call(main, "Download_Click"));
            Assert.Contains("000010 000011", App.Run(() => App.Field<Label>(download, "lbRCAddrs").Text));
            Assert.Contains("12 34", App.Run(() => App.Field<Label>(download, "lbRCDatas").Text));
            App.Close(download, () => download.DialogResult = DialogResult.Cancel);

            form = App.Modal<FormRollCode>(() => App.Call(main, "tsbtnRCSet_Click", null, E));   // reopened, it shows what OK kept
            Assert.Equal(new[] { "12 34", "4660" }, App.Run(() => new[] { App.Field<TextBox>(form, "tbStartValueHex").Text, App.Field<TextBox>(form, "tbStartValueInt").Text }));
            App.Close(form, form.Close);

            // An ARM chip's start address must be a multiple of 4.
            typeof(Mcu).GetProperty("McuType").SetValue(Global.mcu, McuSeriesType.ARM);
            try
            {
                form = App.Modal<FormRollCode>(() => App.Call(main, "tsbtnRCSet_Click", null, E));
                App.Run(() => App.Field<CheckBox>(form, "cbEnableRC").Checked = true);
                Enter(form, "tbStartAddr", "000102", "tbStartAddr_Leave");
                App.Call(form, "btnOK_Click", null, E);
                Assert.Equal(new[] { WriterStrings.CodeAddressMust, WriterStrings.InputDataError }, App.TakeMessages());
                Assert.True(App.Run(() => form.Visible));
                App.Close(form, form.Close);
            }
            finally
            {
                typeof(Mcu).GetProperty("McuType").SetValue(Global.mcu, McuSeriesType.CMSCore);
            }
            Global.mcu.RcodeDatas = new RollingCodeDataBase();
        }

        [Fact]
        public void FillAndHexEditingChangeTheMcuDataTheWindowsShowAndTheRomCrc()
        {
            FrmMain main = App.Main;
            App.SelectMcu("BM8F4E");
            FrmHexEditor[] windows = new[] { "_frmRom", "_frmEEPRom", "_frmBootRom" }.Select(n => App.Field<FrmHexEditor>(main, n)).ToArray();
            HexBox[] boxes = windows.Select(w => App.Field<HexBox>(w, "hexBox")).ToArray();
            List<byte>[] datas = { Global.mcu.RomDatas, Global.mcu.EeDatas, Global.mcu.BootRomDatas };

            App.Call(main, "menuFillWithZero_Click", null, E);
            Assert.All(datas, d => Assert.All(d, b => Assert.Equal(0, b)));
            App.Call(main, "menuFillWithRandom_Click", null, E);
            Assert.All(datas, d => Assert.Contains(d, b => b != 0));
            Assert.Contains(Global.mcu.EeDatas.Where((b, i) => i % 2 == 1), b => b > 0x3F);   // 8-bit cells: no 14-bit high bytes
            App.Call(main, "menuFillWithFF_Click", null, E);
            Assert.True(Global.mcu.IsDefaultRomDatas() && Global.mcu.IsDefaultEeDatas() && Global.mcu.IsDefaultBootRomDatas());
            for (int i = 0; i < 3; i++)
                Assert.Equal(datas[i][1], App.Run(() => boxes[i].ByteProvider.ReadByte(1)));

            ToolStripMenuItem cols = App.Field<ToolStripMenuItem>(main, "menuColsPerLine");
            Action<string> perLine = tag => App.Call(main, "menuColsPerLine_DropDownItemClicked", cols,
                new ToolStripItemClickedEventArgs(cols.DropDownItems.Cast<ToolStripItem>().First(i => (string)i.Tag == tag)));
            perLine("32");
            Assert.All(boxes, b => Assert.Equal(32, b.BytesPerLine));
            perLine("16");

            ConfigOk("BM8F4E");   // Global.mcu becomes the dialog's clone; the windows must follow it
            Label crc = App.Field<Label>(windows[0], "lbCrc");
            string blank = App.Run(() => crc.Text);
            TypeInto(boxes[0], "AB");
            Assert.Equal(0xFF, Global.mcu.RomDatas[0]);   // editing is off: the keys are ignored
            App.Call(main, "menuModifyEnable_Click", null, E);
            Assert.All(boxes, b => Assert.False(b.ReadOnly));
            TypeInto(boxes[0], "AB");
            Assert.Equal(0xAB, Global.mcu.RomDatas[0]);
            Assert.NotEqual(blank, App.Run(() => crc.Text));
            TypeInto(boxes[2], "00");
            Assert.Equal(0, Global.mcu.BootRomDatas[0]);
            Assert.StartsWith(string.Format("CRC16 = 0x{0:X4}", Global.mcu.GetDataCRC16()), App.Run(() => crc.Text));
            App.Call(main, "menuModifyDisable_Click", null, E);
            Assert.All(boxes, b => Assert.True(b.ReadOnly));
        }

        [Fact]
        public void OfflineOptionsFollowTheMcuAndRoundTripThroughTheOptionBytes()
        {
            FrmMain main = App.Main;
            App.SelectMcu("BM8F4E");
            App.Call(main, "SetDefaultControlStatus");
            ToolStripComboBox power = Combo(main, "tscmbPower"), erase = Combo(main, "tscmbIncludeErase"), data = Combo(main, "tscmbIncludeData"),
                write = Combo(main, "tscmbWriterMode"), end = Combo(main, "tscmbEndMode"), start = Combo(main, "tscmbStartMode");
            CheckedListBox buzzers = App.Field<ToolStripCheckedListBox>(main, "toolStripCheckedListBox1").CheckedListBoxControl;
            App.Call(main, "tsmiEnableCfg_Click", null, E);
            Assert.True(App.Run(() => power.Enabled && erase.Enabled && data.Enabled && write.Enabled && end.Enabled && start.Enabled));

            App.Call(main, "UpdatePowerItems", (byte)0x05);
            Assert.Equal(new[] { Global.POWER[0], Global.POWER[2] }, App.Run(() => power.Items.Cast<string>().ToArray()));
            App.Call(main, "UpdatePowerItems", Global.mcu.VDDType);
            App.Run(() =>
            {
                power.SelectedItem = Global.POWER[3];
                Assert.Equal(Global.ENDWORK_METHOD.Skip(2), end.Items.Cast<string>());
                end.SelectedItem = Global.ENDWORK_METHOD[3];
                erase.SelectedIndex = 1;
                data.SelectedIndex = 0;
                write.SelectedIndex = 2;
                start.SelectedIndex = 1;
                buzzers.SetItemChecked(0, false);
                buzzers.SetItemChecked(1, true);
            });
            App.Call(main, "GetConfigurationInfos");
            Assert.Equal(new byte[] { 0x33, 0x8B }, new[] { Global.OfflineOption0, Global.OfflineOption1 });
            App.Call(main, "UpdateDefaultUICfgData");
            App.Call(main, "UpdateCfgControlValue");
            Assert.Equal(new object[] { Global.POWER[3], 1, 0, 2, Global.ENDWORK_METHOD[3], 1, false, true },
                App.Run(() => new object[] { power.SelectedItem, erase.SelectedIndex, data.SelectedIndex, write.SelectedIndex, end.SelectedItem, start.SelectedIndex, buzzers.GetItemChecked(0), buzzers.GetItemChecked(1) }));

            ConfigOk("BM8M2");   // MTP, no EEPROM
            Assert.Equal(new object[] { false, 0, false, 1 }, App.Run(() => new object[] { erase.Enabled, erase.SelectedIndex, data.Enabled, data.SelectedIndex }));

            ConfigOk("BM8P1");   // OTP
            ToolStripMenuItem rewriteOn = App.Field<ToolStripMenuItem>(main, "menuEnableRewrite");
            Assert.True(App.Run(() => App.Field<ToolStripMenuItem>(main, "menuRewrite").Available));
            App.TakeMessages();
            App.NextAnswer = DialogResult.No;
            App.Call(main, "MenuRewriteModeClicked", rewriteOn, E);
            Assert.False(rewriteOn.Checked);
            App.NextAnswer = DialogResult.Yes;
            App.Call(main, "MenuRewriteModeClicked", rewriteOn, E);
            Assert.Equal(2, App.TakeMessages().Count(m => m.StartsWith("OTP")));
            Assert.True(App.Run(() => rewriteOn.Checked && !write.Available && App.Field<ToolStripLabel>(main, "tslabelRewriteMode").Available));
            App.Call(main, "GetConfigurationInfos");
            Assert.Equal(0x10, Global.OfflineOption1 & 0x10);

            ConfigOk("BM8F4E");
            App.Call(main, "tsmiDisableCfg_Click", null, E);
        }

        [Fact]
        public void ViewMenuShowsEachWindowAndTheLayoutSavedAtExitIsRestoredElseTheDefault()
        {
            FrmMain main = App.Main;
            DockPanel panel = App.Field<DockPanel>(main, "dpMainFrm");
            var menus = new Dictionary<string, DockContent>
            {
                { "menuRomDataWin_Click", App.Field<FrmHexEditor>(main, "_frmRom") }, { "menuEepromWin_Click", App.Field<FrmHexEditor>(main, "_frmEEPRom") },
                { "menuCfgInfoWin_Click", FrmAction.Instance }, { "menuMsgWin_Click", FrmOutput.Instance },
            };
            foreach (var menu in menus)
            {
                App.Run(() => menu.Value.Hide());
                App.Call(main, menu.Key, null, E);
                Assert.NotEqual(DockState.Hidden, menu.Value.DockState);
            }
            Func<DockState[]> sides = () => App.Run(() => new[] { FrmAction.Instance.DockState, FrmOutput.Instance.DockState });
            App.Call(main, "menuDefaultLayout2_Click", null, E);
            Assert.Equal(new[] { DockState.DockLeft, DockState.DockBottom }, sides());
            App.Call(main, "menuDefaultLayout1_Click", null, E);
            Assert.Equal(new[] { DockState.DockRight, DockState.DockRight }, sides());

            string path = Path.Combine(App.Directory, "DockPanel.config");
            App.Run(() => panel.SaveAsXml(path));   // as FrmMain_FormClosing saves it
            App.Call(main, "menuDefaultLayout3_Click", null, E);
            Assert.Equal(new[] { DockState.DockLeft, DockState.DockBottom }, sides());
            App.Call(main, "InitDockPanel", path);   // as the next start restores it
            Assert.Equal(new[] { DockState.DockRight, DockState.DockRight }, sides());
            Assert.Equal(5, App.Run(() => panel.Contents.Count(c => c.DockState != DockState.Hidden)));

            File.WriteAllLines(path, File.ReadAllLines(path).Where(l => !l.Contains("FrmOutput")));
            App.Call(main, "InitDockPanel", path);
            Assert.Equal(new[] { Global.ms_FrmConfigDisp, Global.ms_FrmMessage }, sides());
            App.Call(main, "menuDefaultLayout1_Click", null, E);
            File.Delete(path);
            App.Call(main, "InitDockPanel", path);
            Assert.Equal(new[] { Global.ms_FrmConfigDisp, Global.ms_FrmMessage }, sides());
        }

        [Fact]
        public void ExitSavesTheMcuWriterTypeAndRecentFilesThatTheNextStartReads()
        {
            FrmMain main = App.Main;
            List<string> recent = App.Field<List<string>>(main, "_recentFileList");
            string[] kept = App.Run(() => recent.ToArray());
            App.SelectMcu("BM8F2");
            App.Run(() =>
            {
                recent.Clear();
                recent.AddRange(new[] { "b.hex", "a.cfg" });
                // FrmMain_FormClosing's lines before its Exit(), which ends the process under Mono
                FileAssist.SetKeyValue("McuType", "Data", Global.mcu.Name, ".\\data\\data.dat");
                FileAssist.SetKeyValue("WriterType", "Data", Global.WriterTypes[(int)Global.TarWriterType], ".\\data\\data.dat");
                for (int i = 0; i < recent.Count; i++)
                    FileAssist.SetKeyValue("RecentFile", string.Format("File{0}", i), recent[i], ".\\data\\data.dat");
            });
            App.SelectMcu("BM8F4E");
            App.Run(() => recent.Clear());
            Assert.True((bool)App.Call(main, "InitialMcu"));
            App.Call(main, "GetRecentFilesFromFile");
            Assert.Equal("BM8F2", Global.mcu.Name);
            Assert.Equal(new[] { "b.hex", "a.cfg" }, recent);
            Assert.Equal(Global.TarWriterType.ToString(), FileAssist.GetKeyValue("WriterType", "Data", Path.Combine(App.Directory, "data", "data.dat")));
            App.Run(() => { FileAssist.SetKeyValue("McuType", "Data", "BM8F4E", ".\\data\\data.dat"); recent.Clear(); recent.AddRange(kept); });
            App.SelectMcu("BM8F4E");
        }

        [Fact]
        public void LanguageDialogSavesTheChoiceThatTheNextStartLoads()
        {
            string english = WriterStrings.DeviceConnected;
            FrmUILanguage form = App.Modal<FrmUILanguage>(() => App.Call(App.Main, "menuUILanguage_Click", null, E));
            ComboBox languages = App.Run(() => form.Controls.OfType<ComboBox>().Single());
            Assert.Equal(2, App.Run(() => languages.Items.Count));
            App.TakeMessages();
            App.Close(form, () => { languages.SelectedIndex = 1; form.AcceptButton.PerformClick(); });
            Assert.Equal(new[] { WriterStrings.LanguageChangeMessage }, App.TakeMessages());
            Assert.Equal("zh-CN", FileAssist.GetKeyValue("Language", "Data", Path.Combine(App.Directory, "data", "data.dat")));
            try
            {
                App.Run(() => ResourceService.Instance.LoadLanguageResources());   // as Program.Main starts
                Assert.NotEqual(english, WriterStrings.DeviceConnected);
            }
            finally
            {
                App.Run(() => { ResourceService.Instance.CurrentLanguage = "en-US"; ResourceService.Instance.LoadLanguageResources(); });
                App.TakeMessages();
            }
            Assert.Equal(english, WriterStrings.DeviceConnected);
        }

        [Fact]
        public void HelpListsTheDocPdfsAboutNamesTheProductAndStartSettingsTakeEffect()
        {
            FrmMain main = App.Main;
            ToolStripItemCollection help = App.Field<ToolStripMenuItem>(main, "menuHelp").DropDownItems;
            Assert.Equal("belmeto_User_Manual", help[0].Text);
            Assert.IsType<ToolStripSeparator>(help[1]);
            FrmAbout about = App.Modal<FrmAbout>(() => App.Call(main, "menuAbout_Click", null, E));
            Assert.Contains(Global.SoftwareName + " " + Global.SoftwareVersion, App.Run(() => about.Controls.OfType<Label>().Single().Text));
            App.Close(about, () => about.AcceptButton.PerformClick());

            ToolStripMenuItem setting = App.Field<ToolStripMenuItem>(main, "menuSetting"), saveHex = App.Field<ToolStripMenuItem>(main, "menuSaveHex");
            ToolStripButton cfg = App.Field<ToolStripButton>(main, "tsbtnCfg");
            try
            {
                Global.IsFactoryUse = Global.IsEnableSaveAsHex = true;
                App.Run(() => saveHex.Visible = false);
                App.Call(main, "FrmMain_Shown", main, E);
                Assert.Equal(new[] { "menuUpdate" }, App.Run(() => setting.DropDownItems.Cast<ToolStripItem>().Where(i => i.Enabled).Select(i => i.Name).ToArray()));
                Assert.False(cfg.Enabled || App.Field<ToolStripButton>(main, "tsbtnRCSet").Enabled);
                Assert.True(saveHex.Available);
            }
            finally
            {
                Global.IsFactoryUse = false;
                App.Run(() =>
                {
                    foreach (ToolStripItem item in setting.DropDownItems)
                        item.Enabled = true;
                    cfg.Enabled = App.Field<ToolStripButton>(main, "tsbtnRCSet").Enabled = true;
                });
            }
        }

        [Fact]
        public void ConflictsNeedEveryPathOfAGroupSelected()
        {
            Mcu mcu = NewMcu("BM8F4E");
            int selected = 0;
            Assert.Equal(-1, mcu.CfgDataProcessor.IsExistConflict());
            Assert.Equal(0, mcu.SetConfigDatas("RESET", Row(mcu, "RESET"), 1, ref selected));
            Assert.Equal("RESET: IO, LVR: DISABLE, " + WriterStrings.ConfigConflictMsg, mcu.CfgDataProcessor.GetConflictMsg(0));
            Assert.Equal(-1, mcu.SetConfigDatas("LVR", Row(mcu, "LVR"), 1, ref selected));
            Assert.Equal(1, selected);
        }

        [Fact]
        public void WordsKeepTheDefaultLockAndResetKeepsOnlyMaskedBits()
        {
            Mcu mcu = NewMcu("BM8F4E");
            // Words little-endian: FFFF 0002 FFFF 0000 1234 5678 0000 0000
            mcu.SetConfigDatas(new List<byte> { 0xFF, 0xFF, 0x02, 0, 0xFF, 0xFF, 0, 0, 0x34, 0x12, 0x78, 0x56, 0, 0, 0, 0 });
            Assert.Equal(new[] { 0x3FFF, 0x0002, 0x3FFF, 0, 0x1234, 0x5678, 0, 0 }, mcu.CfgDataProcessor.ConfigDatas);
            Assert.Equal(1, mcu.CfgDataProcessor.CurCfgDataTable[Row(mcu, "BOOT")].SelRadioAttrIndex);
            mcu.ResetConfigDatas();
            Assert.Equal(new[] { 0x3FFF, 0x3FFE, 0x3FFF, 0x3FFF, 0x1234, 0x5678, 0x3FFF, 0x3FFF }, mcu.CfgDataProcessor.ConfigDatas);

            Mcu otp = NewMcu("BM8P1");   // no mask: a reset gives the defaults
            otp.SetConfigDatas(new List<byte>(new byte[8]));
            otp.ResetConfigDatas();
            Assert.All(otp.CfgDataProcessor.ConfigDatas, w => Assert.Equal(0x3FFF, w));

            // Default 0xFFFF with bit 15 of word 0 and bit 2 of word 1 locked to 0
            ConfigDataProcessor locked = TestSeries("TBASE");
            locked.ResetConfigDatas();
            Assert.Equal(new[] { 0x7FFF, 0xFFFB, 0xFFFF, 0xFFFF }, locked.ConfigDatas);
            ConfigDataBase boot = locked.GetCurConfigDataBase("BOOT");
            int row = locked.CurCfgDataTable.FindIndex(c => c.CfgId == "BOOT");
            locked.SetConfigDatas(1, boot);
            Assert.Equal(1, locked.UpdateCurCfgDataTableOnRadioSelChanged(row, boot));
            locked.SetConfigDatas(0, boot);   // 1K's bit 2 is locked, so no choice matches: the first is taken
            Assert.Equal(0, locked.UpdateCurCfgDataTableOnRadioSelChanged(row, boot));
            Assert.Equal(1024, locked.CurCfgDataTable[row].BootRomSize);
        }

        [Fact]
        public void InheritedSeriesDeletesAndAddsOnCopiesOfItsBase()
        {
            Mcu f2 = NewMcu("BM8F2");
            ConfigDataBase[] derived = f2.CfgDataProcessor.CurMcuConfig.ConfigDataBaseList.ToArray();
            Assert.Equal(new[] { "default", "OSC", "WDT", "PROTECT", "LVR", "RESET", "ID" }, derived.Select(c => c.Id));
            Assert.Equal(new[] { "HIRC 16M", "HIRC 8M", "LIRC 32K", "XT", "EC" }, derived[1].CfgAttrList.Select(a => a.Name));
            Assert.Equal(new[] { "CP" }, derived[3].CfgAttrList.Select(a => a.Name));
            Assert.Equal(8, f2.CfgDataProcessor.CfgSize);

            ConfigDataBase[] baseList = NewMcu("BM8F4E").CfgDataProcessor.CurMcuConfig.ConfigDataBaseList.ToArray();
            Assert.Contains(baseList, c => c.Id == "BOOT");
            Assert.Equal(4, baseList[1].CfgAttrList.Count);
            Assert.Equal(2, baseList[3].CfgAttrList.Count);

            // A partly deleted boot option stays a boot area; each derived series has its own mask.
            Assert.True(TestSeries("TFIRST").CurMcuConfig.ConfigDataBaseList.Single(c => c.Id == "BOOT").ValidBootArea);
            XMLDataProcessor xml = XMLDataProcessor.Instance;
            Func<string, int[]> mask = name => xml.MaskDatasList[xml.NameInfoList.Single(n => n.McuCfgSeries == name).McuMaskDatasId]
                .SelectMany(p => p.Offsets).Select(o => (int)o).ToArray();
            Assert.Equal(new[] { 0 }, mask("TFIRST"));
            Assert.Equal(new[] { 1 }, mask("TSECOND"));
        }

        static RadioButton Radio(FrmConfig form, string cfgId, string name)
        {
            DataGridView grid = App.Field<DataGridView>(form, "dgvCfgEditor");
            return App.Field<List<RadioButtonList>>(form, "_rbtnlAttrList").Single(l => grid.Rows[(int)l.Tag].Cells[0].Value.ToString() == cfgId)
                .Controls.OfType<RadioButton>().Single(b => b.Text == name);
        }

        /// <summary>Selects an option as a click on its radio button does.</summary>
        static void Pick(FrmConfig form, string cfgId, string name)
        {
            App.Run(() => Radio(form, cfgId, name).Checked = true);
        }

        static void Enter(Form form, string box, string text, string leave = null)
        {
            App.Run(() =>
            {
                TextBox tb = App.Field<TextBox>(form, box);
                tb.Text = text;
                if (leave != null)
                    App.Call(form, leave, tb, E);
            });
        }

        static void TypeInto(HexBox box, string keys)
        {
            foreach (char c in keys)
                App.Call(box, "OnKeyPress", new KeyPressEventArgs(c));
        }

        static ToolStripComboBox Combo(FrmMain main, string name)
        {
            return App.Field<ToolStripComboBox>(main, name);
        }

        /// <summary>Chooses the MCU in FrmConfig and applies it with OK, as the user does.</summary>
        static void ConfigOk(string name)
        {
            FrmConfig form = App.Modal<FrmConfig>(App.Main.Config_Click);
            App.Run(() => App.Field<ComboBox>(form, "cmbMcu").SelectedItem = name);
            App.Close(form, () => App.Field<Button>(form, "btnOK").PerformClick());
            Assert.Equal(name, Global.mcu.Name);
        }

        static Mcu NewMcu(string name)
        {
            Mcu mcu = new Mcu();
            App.Run(() =>
            {
                Assert.True(mcu.GetMcuBaseInfo(name));
                mcu.InitDatas();
            });
            return mcu;
        }

        /// <summary>A series of tests/data/series.xml, read once beside the shipped one, with its default data.</summary>
        static ConfigDataProcessor TestSeries(string name)
        {
            var cfg = new ConfigDataProcessor(McuSeriesType.CMSCore, new int[0]);
            App.Run(() =>
            {
                if (!XMLDataProcessor.Instance.IsExistMcuCfgSeries(name))
                    XMLDataProcessor.Instance.ReadXml(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "testdata", "series.xml"));
                Assert.True(cfg.Initial(name));
                cfg.SetDefaultConfigDatas();
                cfg.InitialCurrentConfigDataTable();
            });
            return cfg;
        }

        static int Row(Mcu mcu, string cfgId)
        {
            return mcu.CfgDataProcessor.CurCfgDataTable.FindIndex(c => c.CfgId == cfgId);
        }
    }
}
