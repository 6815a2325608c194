using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using belmeto;
using Writer;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The writer jobs of FrmMain through Run, SendCmd and Usb against the simulated writer in
    /// stubs/native (writer.c), which keeps what a download sends.
    /// </summary>
    [Collection("writer")]
    public class WriterJobsTests
    {
        [DllImport("libwriter.so")]
        static extern int sim_ended();

        const int EndOk = Global.CMD_END_WORK, EndFail = Global.CMD_END_WORK + 1;

        static string Log
        {
            get { return App.Run(() => App.Field<RichTextBox>(FrmOutput.Instance, "rtbLog").Text); }
        }

        /// <summary>Selects mcu with random data and downloads it as the toolbar does, count 7.</summary>
        static void Download(string mcu)
        {
            FrmMain main = App.Main;
            App.SelectMcu(mcu);
            App.Run(() => Global.mcu.FillWithRandom());
            App.Dialogs[typeof(FrmDownload)] = f =>
            {
                App.Field<TextBox>(f, "tbWriterNum").Text = "7";
                App.Field<Button>(f, "btnDownload").PerformClick();
            };
            App.Open(() => App.Call(main, "Download_Click"));
            App.Answered(milliseconds: 30000);
        }

        static void WithEnv(string name, string value, Action action)
        {
            Environment.SetEnvironmentVariable(name, value);
            try { action(); }
            finally { Environment.SetEnvironmentVariable(name, null); }
        }

        [Fact]
        public void AttachLogsVersionAndIdAndWarnsOfOtherFirmwareDetachIsLogged()
        {
            Global.TarWriterType = WriterType.BELMETO8;
            FrmMain main = App.Main;
            var timer = App.Field<System.Timers.Timer>(main, "timer");
            Func<bool> connected = () => App.Field<bool>(main, "usbConnect");
            Assert.True(App.WaitFor(connected));
            App.TakeMessages();
            // Waits until the tick that logged the writer has ended, its message box closed.
            Action replug = () =>
            {
                WithEnv("WRITER_ABSENT", "1", () => Assert.True(App.WaitFor(() => !connected())));
                Assert.Contains(WriterStrings.WriterDisconnected, Log);
                Assert.True(App.WaitFor(() => Log.Contains(WriterStrings.WriterID + "12345678") && timer.Enabled));
            };
            replug();
            Assert.Empty(App.TakeMessages());
            Assert.Equal(" V1.02-240315", Global.WriterAppVersion);

            WithEnv("WRITER_APP", "0x01052216", replug);
            Assert.Contains(WriterStrings.WriterVersion + " V1.05-230615", Log);
            string message = Assert.Single(App.TakeMessages());
            Assert.StartsWith(WriterStrings.WriterBsicInfoMsg1, message);
            Assert.Contains(" V1.05-230615", message);
            Assert.Contains(" V1.02-240315", message);
        }

        [Fact]
        public void DownloadThenReadOnAnotherImageGivesTheDownloadedData()
        {
            Download("BM8F4E");
            Assert.Contains(WriterStrings.DownloadOK, Log);
            Assert.Equal(EndOk, sim_ended());
            var rom = Global.mcu.RomDatas.ToList();
            var boot = Global.mcu.BootRomDatas.ToList();
            Assert.NotEmpty(boot);
            var config = Global.mcu.CfgDataProcessor.GetConfigByteDatas().ToList();

            App.Run(() => Global.mcu.FillWithZero());
            App.Call(App.Main, "Read_Click");
            Assert.Contains(WriterStrings.ReadOK, Log);
            Assert.Equal(rom, Global.mcu.RomDatas);
            Assert.Equal(boot, Global.mcu.BootRomDatas);
            Assert.Equal(config, Global.mcu.CfgDataProcessor.GetConfigByteDatas());
            var hex = App.Field<CMS.Forms.HexBox>(App.Field<FrmHexEditor>(App.Main, "_frmRom"), "hexBox");
            Assert.Equal(rom[1], App.Run(() => hex.ByteProvider.ReadByte(1)));
        }

        [Fact]
        public void VerifyPassesThenLogsAndMarksAChangedByte()
        {
            Download("BM8F4E");
            App.Call(App.Main, "Verify_Click");
            Assert.Contains(WriterStrings.VerifyOK, Log);

            var hex = App.Field<CMS.Forms.HexBox>(App.Field<FrmHexEditor>(App.Main, "_frmRom"), "hexBox");
            byte chip = Global.mcu.RomDatas[5];
            App.Run(() => hex.ByteProvider.WriteByte(5, (byte)~chip));
            App.Call(App.Main, "Verify_Click");
            string log = Log;
            Assert.Contains(WriterStrings.VerifyFail, log);
            Assert.Contains(string.Format(WriterStrings.InvalidRomDataCount, 1), log);
            Assert.Contains(string.Format(WriterStrings.InvalidDataPair, 5, ((byte)~chip).ToString("X2"), chip.ToString("X2")), log);
            Assert.Equal(new long[] { 5 }, App.Run(() => App.Field<HashSet<long>>(hex, "_marks").ToArray()));
            Assert.Equal(EndFail, sim_ended());
        }

        [Fact]
        public void EepromIsReadAndVerifiedAndAChipWithoutItSaysSo()
        {
            Download("BM8F4E");
            var ee = Global.mcu.EeDatas.ToList();
            App.Run(() => Global.mcu.FillWithZero());
            App.Call(App.Main, "ReadEeprom");
            Assert.Contains(WriterStrings.ReadEedataOK, Log);
            Assert.Equal(ee, Global.mcu.EeDatas);

            App.Call(App.Main, "VerifyEE_Click");
            Assert.Contains(WriterStrings.VerifyEedataOK, Log);
            Global.mcu.EeDatas[3] ^= 0xFF;
            App.Call(App.Main, "VerifyEE_Click");
            Assert.Contains(string.Format(WriterStrings.InvalidEEPROMDataCount, 1), Log);

            Download("BM8F2");
            App.TakeMessages();
            App.Call(App.Main, "ReadEeprom");
            Assert.Equal(new[] { WriterStrings.ChipHasNoInternalEedata }, App.TakeMessages());
            Assert.Equal(EndFail, sim_ended());
        }

        [Fact]
        public void McuInfoLogsTheRomCrcWriterVersionAndCount()
        {
            Download("BM8F4E");
            App.Call(App.Main, "ReadProtectMcuInfo");
            string log = Log;
            Assert.Contains("CODE CRC : " + Global.CodeCrc16.ToString("X4"), log);
            Assert.Contains("WRITER Ver : 1.02", log);
            Assert.Contains("WRITER Num : 0007", log);
        }

        [Fact]
        public void NoWriterNoChipWrongChipAndARefusedDownloadAreLoggedAndStopTheWriter()
        {
            App.SelectMcu("BM8F4E");
            WithEnv("WRITER_ABSENT", "1", () => App.Call(App.Main, "Read_Click"));
            Assert.Contains(WriterStrings.WriterNotFound, Log);

            WithEnv("WRITER_CHIP", "none", () => App.Call(App.Main, "Read_Click"));
            Assert.Contains(WriterStrings.MCUConnectFail, Log);
            WithEnv("WRITER_CHIP", "wrong", () => App.Call(App.Main, "Verify_Click"));
            Assert.Contains(WriterStrings.MCUTypeError, Log);

            WithEnv("WRITER_NACK", Global.CMD_DOWNLOAD_CONFIG.ToString(), () => Download("BM8F4E"));
            Assert.Contains(WriterStrings.DownloadCONFIGFail, Log);
            Assert.DoesNotContain(WriterStrings.DownloadOK, Log);
            Assert.Equal(EndFail, sim_ended());
        }

        [Fact]
        public void SendCmdSendsChunksOf57AtTheirOffsetsAndReadsChunksOf64()
        {
            var usb = new Usb(Global.VID, Global.PID);
            var cmd = new SendCmd(usb);
            var bars = new List<int>();
            Action<int> bar = bars.Add;
            var data = Enumerable.Range(0, 130).Select(i => (byte)(i * 7)).ToList();
            DelegateCollection.SetProcessBar += bar;
            try
            {
                Assert.True(App.Run(() => usb.CheckDeviceConnect()));
                App.Run(() => usb.StartUsb());
                Assert.True(App.Run(() => cmd.SendDataCmd(Global.CMD_DOWNLOAD_DATA, new List<byte>())));
                Assert.True(App.Run(() => cmd.SendDataCmd(Global.CMD_DOWNLOAD_DATA, data)));
                Assert.Equal(new[] { 56, 113, 129 }, bars);
                bars.Clear();
                byte[] read = null;
                Assert.True(App.Run(() => cmd.SendReadDataCmd(Global.CMD_READ_DATA, 130, out read)));
                Assert.Equal(data, read);
                Assert.Equal(new[] { 64, 128, 130 }, bars);
            }
            finally
            {
                DelegateCollection.SetProcessBar -= bar;
                usb.Destroy();
            }
        }

        [Fact]
        public void ProtocolCountsScramblesAndSumsTheRequest()
        {
            var usb = new Usb(0, 0);
            byte[] data = new byte[64];
            data[0] = 3; data[1] = 0x10; data[2] = 0x20; data[3] = 0x77;
            usb.UsbSetProtocol(ref data);
            Assert.Equal(0x33, data[62]);
            Assert.Equal(new byte[] { (byte)(0x10 ^ data[63]), (byte)(0x20 ^ data[63]), 0x77 }, data.Skip(1).Take(3));
            byte[] copy = (byte[])data.Clone();
            Assert.True(usb.UsbCheckProtocol(ref data));
            Assert.Equal(new byte[] { 3, 0x10, 0x20 }, data.Take(3));

            copy[2] ^= 1;
            Assert.False(usb.UsbCheckProtocol(ref copy));
            byte[] shortReport = new byte[63];
            Assert.False(usb.UsbCheckProtocol(ref shortReport));
        }

        [Fact]
        public void InvalidDatasPairsConfigWordsOfTheTwoByteCoreAndBytesOtherwise()
        {
            var origin = new List<byte> { 0, 0, 0, 0, 0, 0, 0x34, 0x12 };
            byte[] chip = { 0, 0, 0, 0, 0, 0, 0x35, 0x13 };
            var words = new InvalidDatas(McuSeriesType.CMSCore, DataType.Config);
            words.AddInvalidData(origin, 6, chip, 6);
            words.AddInvalidData(origin, 7, chip, 7);
            var pair = Assert.Single(words.InvalidDataPairs);
            Assert.Equal(3, pair.Key);
            Assert.Equal(new[] { "1234", "1335" }, new[] { pair.Value.OriginData, pair.Value.McuData });

            var bytes = new InvalidDatas(McuSeriesType.MCU51, DataType.Config);
            bytes.AddInvalidData(origin, 6, chip, 6);
            bytes.AddInvalidData(origin, 7, chip, 7);
            Assert.Equal(new[] { 6, 7 }, bytes.InvalidDataPairs.Keys);
            Assert.Equal("12", bytes.InvalidDataPairs[7].OriginData);
        }

        [Fact]
        public void ProcessErrorMessageLogsEachErrorsTextAfterTheFailStop()
        {
            App.SelectMcu("BM8F4E");
            Run run = App.Field<Run>(App.Main, "_run");
            Assert.True(App.Run(() => run.CheckDeviceConnect()));
            App.Run(() => App.Field<Usb>(run, "usb").StartUsb());
            App.Call(run, "SendStopDeviceCmd", E_STOP_DEVICE_MODE.ALL_OK_MODE);
            App.Run(() => FrmOutput.Instance.ClearLog());
            App.Call(run, "ProcessErrorMessage", E_ERROR_TYPE.NO_ERROR);
            Assert.Equal(EndOk, sim_ended());
            App.Call(run, "ProcessErrorMessage", E_ERROR_TYPE.ERROR_PROTOCOL);
            Assert.Equal(EndFail, sim_ended());
            Assert.Equal("", Log.Trim());

            var texts = new Dictionary<E_ERROR_TYPE, string>
            {
                { E_ERROR_TYPE.ERROR_DISCONNECT, WriterStrings.WriterNotFound },
                { E_ERROR_TYPE.ERROR_NO_MCU, WriterStrings.MCUConnectFail },
                { E_ERROR_TYPE.ERROR_SEND_EEDATA, WriterStrings.WriteEedataFail },
                { E_ERROR_TYPE.ERROR_DOWNLOAD_BOOTROM, WriterStrings.DownloadROMFail },
                { E_ERROR_TYPE.ERROR_WORNG_WRITERID, WriterStrings.WorngWriterID },
                { E_ERROR_TYPE.ERROR_DUPLICATE_DOWNLOAD, WriterStrings.DuplicateFile },
            };
            foreach (var text in texts)
            {
                App.Call(run, "ProcessErrorMessage", text.Key);
                Assert.EndsWith(text.Value, Log.TrimEnd());
            }
        }
    }
}
