using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using belmeto;
using CMS.Forms;
using Writer;
using Xunit;

namespace Tests
{
    /// <summary>
    /// FrmMain's file jobs on the samples in tests/data (copied to testdata/), through its menu
    /// handlers with Mono's file dialog answered.
    /// </summary>
    public class FileJobsTests : IDisposable
    {
        const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;
        static readonly Type FileDialogForm = typeof(CommonDialog).GetNestedType("DialogForm", BindingFlags.NonPublic);
        static string _filter;

        public FileJobsTests()
        {
            // The main window loads its start MCU when first shown, so it must exist before a test
            // selects one; the message its writer check may show at start is let pass first.
            Assert.True(App.WaitFor(() => App.Field<bool>(App.Main, "usbConnect")));
            App.TakeMessages();
            NewLog();
        }

        /// <summary>Leaves the start MCU (data.dat's) in Global and the windows, as other tests expect.</summary>
        public void Dispose()
        {
            App.SelectMcu("BM8F4E");
            App.Call(App.Main, "menuNew_Click", null, EventArgs.Empty);
        }

        static string Sample(string name)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "testdata", name);
        }

        static string Temp(string name)
        {
            return Path.Combine(App.Directory, Guid.NewGuid().ToString("N").Substring(0, 8) + name);
        }

        /// <summary>Runs a FrmMain menu handler whose file dialog is answered with path (null cancels).</summary>
        static void Menu(string handler, string path)
        {
            AnswerFileDialog(path);
            App.Open(() => App.Call(App.Main, handler, null, EventArgs.Empty));
            App.Answered(milliseconds: 30000);
        }

        /// <summary>Answers the next file dialog with path (null cancels).</summary>
        static void AnswerFileDialog(string path)
        {
            App.Dialogs[FileDialogForm] = form =>
            {
                var dialog = (FileDialog)App.Field<CommonDialog>(form, "owner");
                _filter = dialog.Filter;
                ((ComboBox)typeof(FileDialog).GetField("fileNameComboBox", Private).GetValue(dialog)).Text = path;
                typeof(FileDialog).GetMethod(path == null ? "OnClickCancelButton" : "OnClickOpenSaveButton", Private)
                    .Invoke(dialog, new object[] { null, EventArgs.Empty });
            };
        }

        static void Open(string path)
        {
            Menu("menuOpen_Click", path);
        }

        static byte[] Shown(string window)
        {
            var hexBox = App.Field<HexBox>(App.Field<FrmHexEditor>(App.Main, window), "hexBox");
            return App.Run(() => Enumerable.Range(0, (int)hexBox.ByteProvider.Length).Select(i => hexBox.ByteProvider.ReadByte(i)).ToArray());
        }

        static int _logLength;

        /// <summary>The log written since the last call (all of it when the program cleared it).</summary>
        static string NewLog()
        {
            string text = App.Run(() => App.Field<RichTextBox>(FrmOutput.Instance, "rtbLog").Text);
            string added = text.Substring(text.Length >= _logLength ? _logLength : 0);
            _logLength = text.Length;
            return added;
        }

        static T Control<T>(string name)
        {
            return App.Field<T>(App.Main, name);
        }

        [Fact]
        public void NewPutsEveryImageBackToTheMcuDefaults()
        {
            App.SelectMcu("BM8F4E");
            App.Run(() => { Global.mcu.RomDatas[0] = 0; Global.mcu.EeDatas[0] = 0; Global.mcu.BootRomDatas[0] = 0; });
            App.Call(App.Main, "menuNew_Click", null, EventArgs.Empty);
            Assert.True(Global.mcu.IsDefaultRomDatas() && Global.mcu.IsDefaultEeDatas() && Global.mcu.IsDefaultBootRomDatas());
            Assert.Equal(Global.mcu.RomDatas, Shown("_frmRom"));
            Assert.Equal(Global.mcu.EeDatas, Shown("_frmEEPRom"));
            Assert.Equal(Global.mcu.BootRomDatas, Shown("_frmBootRom"));
        }

        [Fact]
        public void CfgOpensAndSavesMcuDataRollingCodeAndOfflineOptions()
        {
            App.SelectMcu("BM8F4E");
            Open(Sample("sample.cfg"));
            Assert.Equal("BM8P1", Global.mcu.Name);
            Assert.Equal(new byte[] { 0x00, 0x28, 0x01, 0x28 }, Shown("_frmRom").Take(4));
            Assert.Equal(0x3FFE, Global.mcu.CfgDataProcessor.ConfigDatas[0]);
            Assert.True(Global.mcu.RcodeDatas.Enable);
            Assert.Equal(new byte[] { 0x12, 0x34 }, Global.mcu.RcodeDatas.Datas);
            Assert.Equal(new[] { 0x10, 0x11 }, Global.mcu.RcodeDatas.Address);
            Assert.Equal(0xE9, Global.OfflineOption0);
            Assert.Equal(0x85, Global.OfflineOption1);
            Assert.Equal(Global.POWER[1], App.Run(() => Control<ToolStripComboBox>("tscmbPower").Text));
            Assert.Equal(Global.ENDWORK_METHOD[1], App.Run(() => Control<ToolStripComboBox>("tscmbEndMode").Text));
            Assert.Contains(string.Format(WriterStrings.LoadDataFile, Sample("sample.cfg")), NewLog());

            // A chip with EEPROM and boot ROM, saved with the toolbar's options, comes back whole.
            App.SelectMcu("BM8F4E");
            App.Run(() =>
            {
                Global.mcu.RomDatas[2] = 0x11; Global.mcu.EeDatas[3] = 0x22; Global.mcu.BootRomDatas[4] = 0x33;
                Global.mcu.RcodeDatas.SetData("30 31", "56 78", 3, 2, 0, true);
            });
            string path = Temp("saved.cfg");
            Menu("menuSave_Click", path);
            App.SelectMcu("BM8F2");
            App.Run(() => { Control<ToolStripComboBox>("tscmbIncludeErase").SelectedIndex = 1; Global.OfflineOption0 = 0; });
            Open(path);
            Assert.Equal("BM8F4E", Global.mcu.Name);
            Assert.Equal(0x11, Shown("_frmRom")[2]);
            Assert.Equal(0x22, Shown("_frmEEPRom")[3]);
            Assert.Equal(0x33, Shown("_frmBootRom")[4]);
            Assert.Equal(new byte[] { 0x78, 0x56 }, Global.mcu.RcodeDatas.Datas);
            Assert.Equal(3, Global.mcu.RcodeDatas.Step);
            Assert.Equal(0xE9, Global.OfflineOption0);
            Assert.Equal(0, App.Run(() => Control<ToolStripComboBox>("tscmbIncludeErase").SelectedIndex));

            // A file that cannot be written is an error, not a silent success.
            string folder = App.Directory;
            Assert.Throws<UnauthorizedAccessException>(() => App.Run(() => new CfgFileDataProcessor(folder).SaveFile()));
        }

        [Fact]
        public void CmxChangesTheMcuAndLoadsItsImagesOrRefusesAnUnknownMcu()
        {
            App.SelectMcu("BM8F2");
            Open(Sample("sample.cmx"));
            Assert.Equal("BM8F4E", Global.mcu.Name);
            Assert.Equal(new byte[] { 0x00, 0x28, 0x01, 0x28 }, Shown("_frmRom").Take(4));
            Assert.Equal(Enumerable.Range(0, 256).Select(i => (byte)i), Shown("_frmEEPRom"));
            Assert.Equal(0x3FFE, Global.mcu.CfgDataProcessor.ConfigDatas[0]);
            Assert.True(Global.mcu.RcodeDatas.Enable);
            Assert.Equal(new byte[] { 0xA5, 0x5A }, Global.mcu.RcodeDatas.Datas);
            Assert.Equal(new[] { 0x20, 0x21 }, Global.mcu.RcodeDatas.Address);

            string unknown = Temp("unknown.cmx");
            File.WriteAllBytes(unknown, System.Text.Encoding.ASCII.GetBytes("BM99X!"));
            Open(unknown);
            Assert.Equal(new[] { string.Format(WriterStrings.VersionNotSupport, "BM99X") }, App.TakeMessages());
            Assert.Equal("BM8F4E", Global.mcu.Name);
            Assert.Equal(0x28, Shown("_frmRom")[1]);
        }

        [Fact]
        public void HexLoadsRomAndEepromRecordsAndSavesAsHexThatOpensBack()
        {
            App.SelectMcu("BM51F16");
            Open(Sample("sample.hex"));
            byte[] rom = Shown("_frmRom");
            Assert.Equal(Enumerable.Range(0x10, 16).Select(i => (byte)i), rom.Take(16));
            Assert.Equal(0x02, rom[0x100]);
            Assert.Equal(Enumerable.Range(0xE0, 16).Select(i => (byte)i), Shown("_frmEEPRom").Take(16));
            string log = NewLog();
            Assert.Contains(string.Format(WriterStrings.LoadROMDataAddressRange, 0, 0x107), log);
            Assert.Contains(string.Format(WriterStrings.LoadEEPROMDataAddressRange, 0x4000, 0x400F), log);
            Assert.Contains(string.Format(WriterStrings.HexAddressExceedEEPROMAddressRange, 0x4300), log);

            // Save as hex writes the packed image (lengths, ROM, boot, configuration, EEPROM) from address 0.
            string path = Temp("saved.hex");
            Menu("menuSaveHex_Click", path);
            string[] lines = File.ReadAllLines(path);
            Assert.Equal(":00000001FF", lines.Last());
            Assert.All(lines, line => Assert.Equal(0, Enumerable.Range(0, line.Length / 2).Sum(i => Convert.ToByte(line.Substring(1 + i * 2, 2), 16)) & 0xff));
            App.SelectMcu("BM51F16");
            Open(path);
            Assert.Equal(BitConverter.GetBytes(rom.Length), Shown("_frmRom").Take(4));
            Assert.Equal(rom.Take(16), Shown("_frmRom").Skip(12).Take(16));

            // A word-addressed chip: its range is logged in words, and no address lies outside it.
            App.SelectMcu("BM8F4E");
            string words = Temp("words.hex");
            File.WriteAllText(words, ":0400000000280128AB\r\n:00000001FF\r\n");
            NewLog();
            Open(words);
            log = NewLog();
            Assert.Contains(string.Format(WriterStrings.LoadROMDataAddressRange, 0, 1), log);
            Assert.DoesNotContain(string.Format(WriterStrings.HexAddressExceedROMAddressRange, 0), log);

            // Data above 64 KiB begins with the extended address of its start.
            string high = Temp("high.hex");
            App.Run(() => new HexFileDataProcessor(high, new List<byte> { 1, 2 }, 0x12000).SaveFile());
            Assert.Equal(new[] { ":020000040001F9", ":022000000102DB", ":00000001FF" }, File.ReadAllLines(high));
        }

        [Fact]
        public void BinFillsTheRomFromItsStart()
        {
            App.SelectMcu("BM51F16");
            Open(Sample("sample.bin"));
            byte[] rom = Shown("_frmRom");
            Assert.Equal(File.ReadAllBytes(Sample("sample.bin")), rom.Take(32));
            Assert.Equal(0xFF, rom[32]);
        }

        [Fact]
        public void Sn8FillsTheRomAndBlanksItsLastEightBytes()
        {
            App.SelectMcu("BM27F2");
            Open(Sample("sample.sn8"));
            byte[] rom = Shown("_frmRom");
            Assert.Equal(File.ReadAllBytes(Sample("sample.sn8")).Skip(0x100).Take(32), rom.Take(32));
            Assert.All(rom.Skip(rom.Length - 8), b => Assert.Equal(0xFF, b));
        }

        [Fact]
        public void EncryptedFileSavesThenOpensShowingItsValuesAndDownloads()
        {
            App.SelectMcu("BM8F4E");
            string path = Temp("saved");
            App.Dialogs[typeof(FrmEncryptFile)] = f =>
            {
                App.Field<TextBox>(f, "tbWriterID").Text = "12345678";
                App.Field<TextBox>(f, "tbWriterNum").Text = "100";
                App.Field<Button>(f, "btnSave").PerformClick();
            };
            Menu("menuSaveEncrypt_Click", path);
            path += ".ecfg";
            Assert.True(File.Exists(path));

            string[] shown = null;
            App.Dialogs[typeof(FrmDownloadEncrypt)] = f =>
            {
                shown = new[] { "lbeMcuname", "lbWriterID", "lbWriterCount", "lbCodeCRC", "lbConfigCRC", "lbDataCRC", "lbCheckSum" }
                    .Select(name => App.Field<Label>(f, name).Text).ToArray();
                App.Field<Button>(f, "btnDownload").PerformClick();
            };
            Open(path);
            Assert.Equal(new[] { "BM8F4E", "12345678", "100", string.Format("RomCRC = 0x{0:X4}", Global.CodeCrc16),
                string.Format("CfgCRC = 0x{0:X4}", Global.ConfigCrc16), string.Format("DatCRC = 0x{0:X4}", Global.EECrc16),
                string.Format("CfgSum = 0x{0:X4}", Global.checkSum) }, shown);
            Assert.Contains(WriterStrings.Downloading, NewLog());

            // Another file under the .ecfg name is refused before the dialog.
            File.WriteAllBytes(path, Enumerable.Range(0, 64).Select(i => (byte)i).ToArray());
            App.TakeMessages();
            shown = null;
            Open(path);
            Assert.Single(App.TakeMessages());
            Assert.Null(shown);
            App.Dialogs.Remove(typeof(FrmDownloadEncrypt));
        }

        [Fact]
        public void EncryptDialogWantsEightDigitsOrAConfirmedEmptyIdAndACountUpTo65535()
        {
            App.Run(() =>
            {
                var form = new FrmEncryptFile();
                Func<string, string, DialogResult> save = (id, count) =>
                {
                    form.DialogResult = DialogResult.None;
                    App.Field<TextBox>(form, "tbWriterID").Text = id;
                    App.Field<TextBox>(form, "tbWriterNum").Text = count;
                    App.Call(form, "btnSave_Click", null, EventArgs.Empty);
                    return form.DialogResult;
                };
                Assert.Equal(DialogResult.None, save("1234567", "1"));
                Assert.Equal(DialogResult.None, save("12345678", "65536"));
                Assert.Equal(new[] { WriterStrings.WrongWriterID, WriterStrings.TimeLimit }, App.TakeMessages());
                App.NextAnswer = DialogResult.Cancel;
                Assert.Equal(DialogResult.None, save("", "1"));
                Assert.Equal(DialogResult.OK, save("", "65535"));
                Assert.Equal(2, App.TakeMessages().Count);
                Assert.Equal(new uint[] { 0, 65535 }, new[] { form.WriterID, form.WriterCount });
                form.Dispose();
            });
        }

        [Fact]
        public void ConfigXmlAppliesToItsMcuOnlyAndReportsABadValue()
        {
            App.SelectMcu("BM51F16");
            Menu("MenuLoadCfGData_Click", Sample("sample.xml"));
            Assert.Equal(new[] { 0xFE, 0xFE }, Global.mcu.CfgDataProcessor.ConfigDatas.Take(2));
            Assert.Contains(WriterStrings.LoadConfigFileSucess, NewLog());

            App.SelectMcu("BM8F2");
            List<int> before = Global.mcu.CfgDataProcessor.ConfigDatas.ToList();
            App.Call(App.Main, "ReadConfigDataFile", Sample("sample.xml"));
            Assert.Contains(WriterStrings.McuMismatchLoadConfigFail, NewLog());

            string bad = Temp("bad.xml");
            File.WriteAllText(bad, File.ReadAllText(Sample("sample.xml")).Replace("BM51F16", "BM8F2").Replace(">12<", ">G1<"));
            App.TakeMessages();
            App.Call(App.Main, "ReadConfigDataFile", bad);
            Assert.Single(App.TakeMessages());
            Assert.Equal(before, Global.mcu.CfgDataProcessor.ConfigDatas);
        }

        [Fact]
        public void OpenDialogFilterFollowsTheMcuAndCompany()
        {
            CompanyType company = Global.Company;
            var filters = new List<string>();
            foreach (var pair in new[] { ("BM8F4E", CompanyType.CMS), ("BM27F2", CompanyType.CMS), ("BM51F16", CompanyType.CMS),
                ("BM8F4E", CompanyType.SCMCU), ("BM8F4E", CompanyType.BHX) })
            {
                App.SelectMcu(pair.Item1);
                Global.Company = pair.Item2;
                Open(null);
                filters.Add(_filter.Split('|')[1]);
            }
            Global.Company = company;
            Assert.Equal(new[] { "*.cmx;*.cfg;*.ecfg", "*.cmx;*.cfg;*.ecfg;*.sn8", "*.hex;*.bin;*.cfg;*.ecfg", "*.scx;*.cfg;*.ecfg", "*.imx;*.cfg" }, filters);
        }

        [Fact]
        public void RecentFilesKeepFiveNewestFirstAndOpenFromTheMenu()
        {
            App.SelectMcu("BM51F16");
            string bin = Temp("recent.bin");
            File.WriteAllBytes(bin, new byte[] { 0x5A });
            var list = App.Field<List<string>>(App.Main, "_recentFileList");
            App.Run(() => list.Clear());
            foreach (string file in new[] { bin, "b.cfg", "c.cfg", "d.cfg", "e.cfg", "c.cfg" })
                App.Call(App.Main, "AddRecentFile", file);
            Assert.Equal(new[] { "c.cfg", "e.cfg", "d.cfg", "b.cfg", bin }, list);
            App.Call(App.Main, "AddRecentFile", "f.cfg");
            Assert.Equal(new[] { "f.cfg", "c.cfg", "e.cfg", "d.cfg", "b.cfg" }, list);

            App.Call(App.Main, "AddRecentFile", bin);
            var menu = Control<ToolStripMenuItem>("menuRecentFiles");
            Assert.Equal(list, App.Run(() => menu.DropDownItems.Cast<ToolStripItem>().Select(i => i.Text).ToList()));
            App.Run(() => menu.DropDownItems[0].PerformClick());
            Assert.Equal(0x5A, Shown("_frmRom")[0]);
        }

        [Fact]
        public void FileChangedOnDiskAsksToReload()
        {
            App.SelectMcu("BM51F16");
            string bin = Temp("watched.bin");
            File.WriteAllBytes(bin, new byte[] { 1 });
            Open(bin);
            App.TakeMessages();
            App.NextAnswer = DialogResult.Yes;
            File.WriteAllBytes(bin, new byte[] { 2 });
            Assert.True(App.WaitFor(() => Shown("_frmRom")[0] == 2));
            Assert.Contains(WriterStrings.ModifiedFileMessage, App.TakeMessages().Single());
        }

        [Fact]
        public void AFileThatCannotBeReadLeavesTheToolbarCommandsWorking()
        {
            App.SelectMcu("BM8F4E");
            string garbled = Temp("garbled.hex");
            File.WriteAllText(garbled, ":10000000ZZZZ garbled\r\nnot hex at all\r\n");
            Action<string> toolbar = button => App.Call(App.Main, "toolBar_ItemClicked", null,
                new ToolStripItemClickedEventArgs(Control<ToolStrip>("toolBar").Items[button]));
            AnswerFileDialog(garbled);
            App.Open(() => toolbar("tsbtnOpen"));
            Exception error = Assert.ThrowsAny<Exception>(() => App.Answered(milliseconds: 30000));
            while (error is TargetInvocationException)
                error = error.InnerException;
            Assert.IsType<ArgumentOutOfRangeException>(error);   // Program.Main's ThreadException handler shows it

            NewLog();
            toolbar("tsbtnRead");
            Assert.Contains(WriterStrings.ReadOK, NewLog());
        }

        [Fact]
        public void UnsavedHexEditsAskToBeSavedBeforeAnotherFileOpens()
        {
            App.SelectMcu("BM51F16");
            App.Call(App.Main, "menuNew_Click", null, EventArgs.Empty);
            var hexBox = App.Field<HexBox>(App.Field<FrmHexEditor>(App.Main, "_frmRom"), "hexBox");
            App.Run(() => hexBox.ByteProvider.WriteByte(0, 0x42));
            App.NextAnswer = DialogResult.Cancel;
            Open(Sample("sample.bin"));
            Assert.Equal(new[] { WriterStrings.SaveChangesQuestion }, App.TakeMessages());
            Assert.Equal(0x42, Shown("_frmRom")[0]);   // the file is not opened over the edit
            App.NextAnswer = DialogResult.No;
            Open(Sample("sample.bin"));
            Assert.Equal(new[] { WriterStrings.SaveChangesQuestion }, App.TakeMessages());
            Assert.Equal(0xC0, Shown("_frmRom")[0]);
        }
    }
}
