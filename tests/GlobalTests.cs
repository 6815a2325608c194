using System.IO;
using System.Linq;
using System.Text;
using belmeto;
using Xunit;

namespace Tests
{
    public class GlobalTests
    {
        static readonly byte[] Check = Encoding.ASCII.GetBytes("123456789");

        [Fact]
        public void Crc32MatchesTheCheckValueAndChains()
        {
            Assert.Equal(0xCBF43926u, Global.GetCRC32(Check));
            uint register = Global.GetCRC32(0xffffffff, Check.Take(4).ToList());
            Assert.Equal(0xCBF43926u, ~Global.GetCRC32(register, Check.Skip(4).ToList()));
        }

        [Fact]
        public void Crc16MatchesTheCheckValue()
        {
            Assert.Equal(0x29B1, Global.GetCRC16L_1021_FFFF_0000(0xffff, Check.ToList()));
            Assert.Equal(0x29B1u, Global.GetCRC16L_1021_FFFF_0000_Type2(Check.ToList()));
        }

        [Fact]
        public void GetAllCrcFollowsTheRomOnly()
        {
            App.SelectMcu("BM8F4E");
            Global.GetAllCRC();
            int code = Global.CodeCrc16, config = Global.ConfigCrc16, ee = Global.EECrc16, data = Global.VerifyDataCRC16;
            Assert.Equal(Global.mcu.GetCheckSum(), Global.checkSum);

            Global.mcu.RomDatas[0] ^= 0x5a;
            Global.GetAllCRC();
            Assert.NotEqual(code, Global.CodeCrc16);
            Assert.NotEqual(data, Global.VerifyDataCRC16);
            Assert.Equal(config, Global.ConfigCrc16);
            Assert.Equal(ee, Global.EECrc16);
        }

        [Fact]
        public void DesDecryptReadsTheShippedFirmware()
        {
            Global.TarWriterType = WriterType.BELMETO8;
            byte[] image = Global.DESDecrypt(Global.GetHardwareFilePath(2, 1));
            Assert.Equal(0x2400, image.Length);
            Assert.Equal(new byte[] { 0x2D, 0x23, 0x02, 0x01 }, image.Skip(216).Take(4).ToArray());
        }

        [Fact]
        public void EcfgRoundTripsThroughTeaAndRejectsOtherFiles()
        {
            App.SelectMcu("BM8F4E");
            string path = Path.Combine(App.Directory, "round.ecfg");
            App.Run(() => new EcfgFileDataProcessor(path).SaveEncryptFile(12345678, 100));
            Assert.NotEqual(0xff, File.ReadAllBytes(path)[2] & File.ReadAllBytes(path)[0]);

            Assert.True(App.Run(() => new EcfgFileDataProcessor(path).ReadDatas()));
            Assert.Equal(new byte[] { 0xff, 0xff, 0xa5, 0xa5, 0x5a, 0x5a, 0x55, 0xaa, 0xaa, 0x55 }, Global.mcu.EcfgDatas.Take(10).ToArray());

            File.WriteAllBytes(path, Enumerable.Range(0, 64).Select(i => (byte)i).ToArray());
            App.TakeMessages();
            Assert.False(App.Run(() => new EcfgFileDataProcessor(path).ReadDatas()));
            Assert.Single(App.TakeMessages());
        }

        [Fact]
        public void GetSelectedIndexFindsTheItemOrMinusOne()
        {
            Assert.Equal(2, Global.GetSelectedIndex(Global.POWER, Global.POWER[2]));
            Assert.Equal(-1, Global.GetSelectedIndex(Global.WRITE_METHOD, "none"));
        }
    }
}
