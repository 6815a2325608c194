using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using belmeto;
using WeifenLuo.WinFormsUI.Docking;
using Xunit;

namespace Tests
{
    public class StartTests
    {
        [Fact]
        public void MainWindowOpensWithItsFiveWindowsAndFindsTheWriter()
        {
            FrmMain main = App.Main;
            Assert.Contains("BM8F4E", Global.McuNameList);
            Assert.Equal("BM8F4E", Global.mcu.Name);

            DockPanel panel = App.Field<DockPanel>(main, "dpMainFrm");
            Assert.Equal(5, App.Run(() => panel.Contents.Count(c => c.Visible || c.DockState != DockState.Hidden)));
            var rom = App.Field<CMS.Forms.HexBox>(App.Field<FrmHexEditor>(main, "_frmRom"), "hexBox");
            Assert.Equal(Global.mcu.RomDatas.Count, App.Run(() => rom.ByteProvider.Length));

            var state = App.Field<ToolStripStatusLabel>(main, "tsslConnectState");
            Assert.True(App.WaitFor(() => state.Text == Writer.WriterStrings.DeviceConnected));
            Assert.True(App.WaitFor(() => Global.WriterId == "12345678"));
        }

        [Fact]
        public void IniValuesAreReadWrittenAndListed()
        {
            string path = Path.Combine(App.Directory, "test.ini");
            FileAssist.SetKeyValue("RecentFile", "File0", "x", path);
            Assert.False(File.Exists(path));
            File.WriteAllText(path, "[Language]\r\nData=en-US\r\n");
            FileAssist.SetKeyValue("RecentFile", "File0", "a.cfg", path);
            FileAssist.SetKeyValue("RecentFile", "File1", "b.hex", path);
            FileAssist.SetKeyValue("RecentFile", "File0", "c.bin", path);
            Assert.Equal("c.bin", FileAssist.GetKeyValue("RecentFile", "File0", path));
            var values = new List<string>();
            FileAssist.GetAllKeyValues("RecentFile", path, values);
            Assert.Equal(new[] { "c.bin", "b.hex" }, values);
            FileAssist.SetKeyValue("RecentFile", "File2", "文件.cfg", path);
            Assert.Equal("文件.cfg", FileAssist.GetKeyValue("RecentFile", "File2", path));

            // Comments, lines without '=' and values holding '=' in the line readers
            File.WriteAllText(path, "[Empty]\r\n[Files]\r\n; recent\r\nFile0=a=b.cfg\r\nnote\r\nFile1=c.hex\r\n");
            FileAssist.GetAllKeyValues("Files", path, values);
            Assert.Equal(new[] { "a=b.cfg", "c.hex" }, values);
            var pairs = new Dictionary<string, string>();
            FileAssist.GetKeyValuePairs("Empty", path, pairs);
            Assert.Empty(pairs);
            FileAssist.GetKeyValuePairs("Files", path, pairs);
            Assert.Equal(new[] { "File0=a=b.cfg", "File1=c.hex" }, pairs.Select(p => p.Key + "=" + p.Value));
            FileAssist.GetAllKey("Files", path, values);
            Assert.Equal(new[] { "File0=a=b.cfg", "note", "File1=c.hex" }, values);
        }

        [Fact]
        public void DatabaseGivesEachMcuItsBaseInfo()
        {
            var mcu = new Mcu();
            Assert.True(App.Run(() => mcu.GetMcuBaseInfo("BM51F16")));
            Assert.Equal(McuSeriesType.MCU51, mcu.McuType);
            Assert.Equal(16384, mcu.OriginRomSize);
            Assert.Equal(512, mcu.EepromSize);
            Assert.Equal("FLASH", mcu.McuCrafts);
            Assert.False(App.Run(() => mcu.GetMcuBaseInfo("NO_SUCH_MCU")));
        }
    }
}
