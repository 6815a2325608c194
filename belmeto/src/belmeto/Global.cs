using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;
using Writer;

namespace belmeto
{
    /// <summary>
    /// Program-wide state, writer protocol codes, settings and helpers.
    /// </summary>
    public static class Global
    {
        #region state
        public static Mcu mcu = new Mcu();
        public static Random random = new Random();
        public static byte OfflineOption0;
        public static byte OfflineOption1;
        public static byte OnlinePowerSel;
        public static uint WriterCount;
        public static bool IsWriterOkSound;
        public static bool IsWriterFailSound;

        public static string WriterAppVersion = string.Empty;
        public static string WriterBootVersion = string.Empty;
        public static int WriterHardwareVer;
        public static string WriterId = string.Empty;

        public static int CodeCrc16;
        public static int ConfigCrc16;
        public static int EECrc16;
        public static int VerifyCodeCRC16;
        public static int VerifyBootCRC16;
        public static int VerifyDataCRC16;
        public static int checkSum;

        public static string ConfigVer = string.Empty;
        public static List<string> DataFormNames = new List<string>();
        public static DockState ms_FrmConfigDisp = DockState.DockLeft;
        public static DockState ms_FrmMessage = DockState.DockBottom;
        #endregion

        #region protocol
        public static readonly int VID = 0x1209;
        public static readonly int PID = 0x0010;
        public static readonly byte MAX_OUTPUT_DATA_LEN = 65;

        public const byte CMD_READ_VERSION = 0x02;
        public const byte CMD_SEND_MCUTYPE = 0x20;
        public const byte CMD_DOWNLOAD_OPTION1 = 0x21;
        public const byte CMD_DOWNLOAD_DATA = 0x22;
        public const byte CMD_DOWNLOAD_CONFIG = 0x23;
        public const byte CMD_DOWNLOAD_EEDATA = 0x24;
        public const byte CMD_DOWNLOAD_BOOTROM = 0x25;
        public const byte CMD_DOWNLOAD_VERIFY = 0x26;
        public const byte CMD_DOWNLOAD_ENCRYPT_FILE = 0x27;
        public const byte CMD_DOWNLOAD_ENCRYPT_VERIFY = 0x28;
        public const byte CMD_READ_DATA = 0x30;
        public const byte CMD_READ_CONFIG = 0x31;
        public const byte CMD_READ_EEDATA = 0x32;
        public const byte CMD_READ_BOOTROM = 0x33;
        public const byte CMD_READ_MCUINFO = 0x34;
        public const byte CMD_END_WORK = 0x35;
        #endregion

        #region lists
        public static readonly string[] POWER = { WriterStrings.OutputPower0, WriterStrings.OutputPower1, WriterStrings.OutputPower2, WriterStrings.OutputPower3, WriterStrings.OutputPower4 };
        public static readonly string[] WRITE_METHOD = { WriterStrings.WriteMethod0, WriterStrings.WriteMethod1, WriterStrings.WriteMethod2, WriterStrings.WriteMethod3 };
        public static readonly string[] ENDWORK_METHOD = { WriterStrings.EndworkMethod0, WriterStrings.EndworkMethod1, WriterStrings.EndworkMethod2, WriterStrings.EndworkMethod3 };
        public static readonly string[] START_METHOD = { WriterStrings.StartMode0, WriterStrings.StartMode1 };
        public static readonly string[] WriterTypes = Enum.GetNames(typeof(WriterType));
        public static List<string> McuNameList = new List<string>();
        public static List<string> McuDbTableNames = new List<string>();
        #endregion

        #region settings
        private const string DataFile = ".\\data\\data.dat";
        private const string McuConfigFile = ".\\data\\McuConfig.xml";

        public static WriterType TarWriterType = WriterType.Normal;
        public static CompanyType Company = CompanyType.CMS;
        public static string SoftwareName = string.Empty;
        public static string SoftwareVersion = string.Empty;
        public static string Logo_icon = string.Empty;
        public static bool IsFactoryUse;
        public static bool IsEnableSaveAsHex;
        public static bool IsEnableReWriteMode;
        public static int DefaultStartMode;
        public static bool DefaultBuzzerOk;
        public static bool DefaultBuzzerFail;
        public static bool DefaultReadDataMode;
        public static bool DefaultVerifyDataMode;
        public static bool DefaultMcuSettingMode;
        public static bool DefaultRollingCodeSettingMode;

        public static string WriterLitePath = ".\\data\\firmware\\BELMETO8_LITE_HW1_1.bin";
        public static string WriterLitePath2 = ".\\data\\firmware\\BELMETO8_LITE_HW2_1.bin";

        /// <summary>
        /// Reads the settings of data.dat, the MCU configuration XML and the MCU list of the database.
        /// </summary>
        public static void Initialize()
        {
            Enum.TryParse(FileAssist.GetKeyValue("WriterType", "Data", DataFile), out TarWriterType);
            Enum.TryParse(GetSetting("Company"), out Company);
            SoftwareName = GetSetting("SoftwareName");
            SoftwareVersion = GetSetting("SoftwareVersion");
            Logo_icon = GetSetting("LogoIcon");
            IsFactoryUse = GetSetting("FactoryUse") == "1";
            IsEnableSaveAsHex = GetSetting("SaveAsHex") == "1";
            IsEnableReWriteMode = GetSetting("ReWriteMode") == "1";
            int.TryParse(GetSetting("DefaultStartMode"), out DefaultStartMode);
            DefaultBuzzerOk = GetSetting("DefaultBuzzerOk") == "1";
            DefaultBuzzerFail = GetSetting("DefaultBuzzerFail") == "1";
            DefaultReadDataMode = GetSetting("DefaultReadDataMode") == "1";
            DefaultVerifyDataMode = GetSetting("DefaultVerifyDataMode") == "1";
            DefaultMcuSettingMode = GetSetting("DefaultMcuSettingMode") == "1";
            DefaultRollingCodeSettingMode = GetSetting("DefaultRollingCodeSettingMode") == "1";

            XMLDataProcessor.Instance.ReadXml(McuConfigFile);

            McuDbTableNames.Clear();
            McuNameList.Clear();
            if (SQLiteHelper.Instance.SQLiteExe("SELECT name FROM sqlite_master WHERE type = 'table' AND name LIKE 'TABLE_MCU%' ORDER BY name"))
            {
                McuDbTableNames.AddRange(SQLiteHelper.Instance.QueryResult[0]);
            }
            foreach (string tableName in McuDbTableNames)
            {
                if (SQLiteHelper.Instance.SQLiteExe(string.Format("SELECT MCU_NAME FROM {0}", tableName)))
                {
                    McuNameList.AddRange(SQLiteHelper.Instance.QueryResult[0]);
                }
            }
        }

        private static string GetSetting(string key)
        {
            return FileAssist.GetKeyValue("Setting", key, DataFile) ?? string.Empty;
        }

        public static string GetHardwareFilePath(int hardwareVer, int index)
        {
            return string.Format(".\\data\\firmware\\{0}_HW{1}_{2}.bin", TarWriterType, hardwareVer, index);
        }
        #endregion

        #region message
        public static void ShowMessage(string message)
        {
            MessageBox.Show(message, SoftwareName, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        public static void ShowError(string message)
        {
            MessageBox.Show(message, SoftwareName, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        public static void ShowError(Exception ex)
        {
            Logger.Instance.WriteException(ex);
            ShowError(ex.Message);
        }

        public static void ShowWarning(string message)
        {
            MessageBox.Show(message, SoftwareName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        public static DialogResult ShowQuestion(string message)
        {
            return MessageBox.Show(message, SoftwareName, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
        }
        #endregion

        #region helpers
        /// <summary>
        /// Index of item in list, or -1.
        /// </summary>
        public static int GetSelectedIndex(string[] list, string item)
        {
            return Array.IndexOf(list, item);
        }

        public static char AsciiToChar(byte ascii)
        {
            return (char)ascii;
        }

        /// <summary>
        /// Deep copy through binary serialization; T must be [Serializable].
        /// </summary>
        public static T Clone<T>(T obj)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                BinaryFormatter formatter = new BinaryFormatter();
                formatter.Serialize(ms, obj);
                ms.Position = 0;
                return (T)formatter.Deserialize(ms);
            }
        }

        private static readonly uint[] Crc32Table = Enumerable.Range(0, 256).Select(n =>
        {
            uint c = (uint)n;
            for (int k = 0; k < 8; k++)
            {
                c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
            }
            return c;
        }).ToArray();

        /// <summary>
        /// CRC-32 (IEEE, reflected) of the whole array, with the final inversion.
        /// </summary>
        public static uint GetCRC32(byte[] datas)
        {
            return ~GetCRC32(0xffffffff, datas);
        }

        /// <summary>
        /// Continues a CRC-32 register over datas, without the final inversion, so calls chain.
        /// </summary>
        public static uint GetCRC32(uint crc, IEnumerable<byte> datas)
        {
            foreach (byte b in datas)
            {
                crc = Crc32Table[(crc ^ b) & 0xff] ^ (crc >> 8);
            }
            return crc;
        }

        /// <summary>
        /// CRC-16, polynomial 0x1021 shifted left (MSB first), from the given seed, no final XOR.
        /// </summary>
        public static ushort GetCRC16L_1021_FFFF_0000(ushort crc, List<byte> datas)
        {
            foreach (byte b in datas)
            {
                crc ^= (ushort)(b << 8);
                for (int i = 0; i < 8; i++)
                {
                    crc = (crc & 0x8000) != 0 ? (ushort)((crc << 1) ^ 0x1021) : (ushort)(crc << 1);
                }
            }
            return crc;
        }

        /// <summary>
        /// The firmware images' CRC-16: seed 0xFFFF over the whole list.
        /// </summary>
        public static uint GetCRC16L_1021_FFFF_0000_Type2(List<byte> datas)
        {
            return GetCRC16L_1021_FFFF_0000(0xffff, datas);
        }

        /// <summary>
        /// Fills the CRC and checksum values that the download and the encrypted file carry.
        /// </summary>
        public static void GetAllCRC()
        {
            List<byte> cfgDatas = mcu.CfgDataProcessor.GetConfigByteDatas();
            CodeCrc16 = GetCRC16L_1021_FFFF_0000(0xffff, mcu.RomDatas);
            ConfigCrc16 = GetCRC16L_1021_FFFF_0000(0xffff, cfgDatas);
            EECrc16 = GetCRC16L_1021_FFFF_0000(0xffff, mcu.EeDatas);
            VerifyCodeCRC16 = CodeCrc16;
            VerifyBootCRC16 = GetCRC16L_1021_FFFF_0000(0xffff, mcu.BootRomDatas);
            VerifyDataCRC16 = mcu.GetDataCRC16();
            checkSum = mcu.GetCheckSum();
        }

        /// <summary>
        /// Reads a DES-encrypted firmware file (CBC, PKCS7) and returns the plain image.
        /// </summary>
        public static byte[] DESDecrypt(string filePath)
        {
            byte[] key = Encoding.ASCII.GetBytes("belmeto8");
            using (DESCryptoServiceProvider des = new DESCryptoServiceProvider())
            using (ICryptoTransform decryptor = des.CreateDecryptor(key, key))
            {
                byte[] cipher = File.ReadAllBytes(filePath);
                return decryptor.TransformFinalBlock(cipher, 0, cipher.Length);
            }
        }
        #endregion
    }
}
