using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Windows.Forms;
using belmeto;
using Writer;
using Writer.View;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Settings > Update of FrmMain: each firmware update dialog against the simulated writer's
    /// boot loaders (stubs/native/writer.c, present with WRITER_BOOT=1; its flash is read back).
    /// </summary>
    [Collection("writer")]
    public class UpdateDialogTests
    {
        [DllImport("libwriter.so")]
        static extern void sim_flash(byte[] buf, int addr, int n);

        static byte[] Flash(int addr, int n)
        {
            byte[] buf = new byte[n];
            sim_flash(buf, addr, n);
            return buf;
        }

        /// <summary>The decrypted firmware file with the CRC and length stamped at its header.</summary>
        static byte[] Stamped(string path, int header, bool type2)
        {
            byte[] image = Global.DESDecrypt(path);
            Array.Clear(image, header, 8);
            uint crc = type2 ? Global.GetCRC16L_1021_FFFF_0000_Type2(image.ToList()) : Global.GetCRC32(image);
            BitConverter.GetBytes(crc).CopyTo(image, header);
            BitConverter.GetBytes(image.Length).CopyTo(image, header + 4);
            return image;
        }

        /// <summary>
        /// Opens the dialog of the writer type through the menu, checks it says "not connected"
        /// until the boot loader (hardware version hw) appears, then shows its versions; runs
        /// update and returns the messages, with the dialog closed again.
        /// </summary>
        static string[] Update(WriterType type, int hw, string notConnected, string id, Type dialogType, string nack = null)
        {
            Global.TarWriterType = type;
            Environment.SetEnvironmentVariable("WRITER_HW", hw.ToString());
            FrmMain main = App.Main;
            App.Open(() => App.Call(main, "menuUpdate_Click", null, EventArgs.Empty));
            Form dialog = null;
            try
            {
                Assert.True(App.WaitFor(() => (dialog = Application.OpenForms.OfType<Form>().FirstOrDefault(f => f.Modal && f.GetType().Namespace == "Writer.View")) != null));
                Assert.IsType(dialogType, dialog);
                Func<string, string> label = name => App.Run(() => App.Field<Label>(dialog, name).Text);
                App.WaitFor(() => false, 700);
                Assert.Equal(notConnected, label("lbHardwareId"));

                Environment.SetEnvironmentVariable("WRITER_BOOT", "1");
                Assert.True(App.WaitFor(() => label("lbHardwareId") == id));
                Assert.Contains("V" + hw + " -- ", label("lbHardwareVer"));
                Assert.Equal(" V1.02-240315", label("lbHardAppVer"));
                Assert.Equal(" V1.02-240315", label("lbFileAppVer"));

                App.TakeMessages();
                Environment.SetEnvironmentVariable("WRITER_NACK", nack);
                App.Call(dialog, "btAppUpdate_Click", null, EventArgs.Empty);
                return App.TakeMessages().ToArray();
            }
            finally
            {
                Environment.SetEnvironmentVariable("WRITER_NACK", null);
                Environment.SetEnvironmentVariable("WRITER_BOOT", null);
                Environment.SetEnvironmentVariable("WRITER_HW", null);
                if (dialog != null)
                    App.Close(dialog, dialog.Close);
                Global.TarWriterType = WriterType.BELMETO8;
            }
        }

        [Fact]
        public void Writer8WritesTheImageWithItsCrc32HeaderFromPage16()
        {
            Assert.Equal(new[] { WriterStrings.UpgradeComplete }, Update(WriterType.BELMETO8, 1, "未连接", "12345678", typeof(FormUpdate_Writer8)));
            byte[] image = Stamped(App.Directory + "/data/firmware/BELMETO8_HW1_1.bin", 0x4000, false);
            Assert.Equal(image, Flash(16 * 2048, image.Length));
        }

        [Fact]
        public void Writer8ProAndIce8ProWriteBothImagesWithTheirCrc16HeadersAndReportAFailedVerify()
        {
            Assert.Equal(new[] { WriterStrings.UpgradeComplete }, Update(WriterType.BELMETO8_PRO, 2, "未连接", "12345678", typeof(FormUpdate_Writer8Pro)));
            byte[] image = Stamped(App.Directory + "/data/firmware/BELMETO8_PRO_HW2_2.bin", 208, true);
            Assert.Equal(image, Flash(16 * 2048, image.Length));

            Assert.Equal(new[] { WriterStrings.VerificationError },
                Update(WriterType.CMS_ICE8_PRO, 1, "未连接", "12345678", typeof(FormUpdate_Writer8Pro), "0x0D"));
            image = Stamped(App.Directory + "/data/firmware/CMS_ICE8_PRO_HW1_1.bin", 208, true);
            Assert.Equal(image, Flash(16 * 2048, image.Length));
        }

        [Fact]
        public void LiteWritesTheImageWithItsCrc16HeaderFromPage8()
        {
            Assert.Equal(new[] { WriterStrings.UpgradeComplete }, Update(WriterType.BELMETO8_LITE, 2, WriterStrings.Disconnected, "012345678", typeof(FormUpdate_Lite)));
            byte[] image = Stamped(App.Directory + "/data/firmware/BELMETO8_LITE_HW2_1.bin", 0xD0, true);
            Assert.Equal(image, Flash(8 * 2048, image.Length));
        }

        [Fact]
        public void VersionWordsAreDayPlus31TimesMonthsWithDayZeroTheLastOfThePreviousMonth()
        {
            var cases = new[]
            {
                (new byte[] { 0x2D, 0x23, 0x02, 0x01 }, " V1.02-240315"),
                (new byte[] { 0x2A, 0x12, 0x00, 0x01 }, " V1.00-120631"),
                (new byte[] { 0x74, 0x01, 0x07, 0x03 }, " V3.07-001231"),
            };
            foreach (Type type in new[] { typeof(Run), typeof(FormUpdate_Writer8), typeof(FormUpdate_Writer8Pro), typeof(FormUpdate_Lite) })
            {
                object owner = FormatterServices.GetUninitializedObject(type);
                foreach (var (code, text) in cases)
                    Assert.Equal(text, App.Call(owner, "GetVerFromCode", code, 0));
            }
        }
    }
}
