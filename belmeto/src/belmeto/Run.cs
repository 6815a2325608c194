/*
 * Runs programmer operations over USB and logs each outcome to the output window. The operation
 * methods check that the writer is connected, call a private Start routine and hand its
 * E_ERROR_TYPE to ProcessErrorMessage, which sends a failing stop command and logs a matching
 * message. The Start routines open USB, either directly or through CommonProcess, which also sends
 * the online MCU-type command. They then exchange data through SendCmd and copy chip images
 * between the device and the shared Global.mcu model, telling the editors through
 * DelegateCollection and ConfigDataChanged. On success most of them send an OK stop command and
 * release USB with Destroy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using Writer;

namespace belmeto
{
    /// <summary>
    /// Keeps one Usb link and one SendCmd built on that same link for its whole life. Global.mcu
    /// must already describe the target chip before any read, verify or download, because buffer
    /// sizes and the steps taken come from it.
    /// </summary>
    public class Run
    {
        /// <summary>
        /// Raised after configuration bytes from the chip have been stored in Global.mcu and
        /// pending UI messages have been pumped, so subscribers can refresh their config views.
        /// </summary>
        public event Action ConfigDataChanged = null;

        /// <summary>
        /// The SendCmd gets the same Usb instance, so opening or destroying usb here affects every
        /// command sendCmd sends.
        /// </summary>
        public Run()
        {
            this.usb = new Usb(Global.VID, Global.PID);
            this.sendCmd = new SendCmd(usb);
        }

        public bool CheckDeviceConnect()
        {
            return this.usb.CheckDeviceConnect();
        }

        /// <summary>
        /// Reads configuration, ROM and, if the model has one, boot ROM from the chip into
        /// Global.mcu. Nothing is attempted when the writer is not connected.
        /// </summary>
        public void ReadData()
        {
            if (this.CheckDeviceConnectState())
            {
                E_ERROR_TYPE ret = this.StartReadData();
                this.ProcessErrorMessage(ret);
            }
        }

        public void Verify()
        {
            if (this.CheckDeviceConnectState())
            {
                // Mismatches found while verifying are gathered in invalidDatas. They are reported
                // even when StartVerifyData returns an error, because the report runs after the
                // error message.
                InvalidDatas invalidDatas = new InvalidDatas(Global.mcu.McuType, DataType.Rom);
                E_ERROR_TYPE ret = this.StartVerifyData(invalidDatas);
                this.ProcessErrorMessage(ret);
                this.ReportVerifyInvalidDatas(invalidDatas);
            }        
        }

        public void Download()
        {
            if (this.CheckDeviceConnectState())
            {
                E_ERROR_TYPE ret = this.StartDownload();
                this.ProcessErrorMessage(ret);
            }          
        }

        /// <summary>
        /// Same flow as Download, but it sends an encrypted file and checks it instead of the
        /// separate ROM, config, EEPROM and boot ROM images.
        /// </summary>
        public void DownloadEncrypt()
        {
            if (this.CheckDeviceConnectState())
            {
                E_ERROR_TYPE ret = this.StartDownloadEncrypt();
                this.ProcessErrorMessage(ret);
            }          
        }

        public void ReadEeprom()
        {
            if (this.CheckDeviceConnectState())
            {
                InvalidDatas invalidDatas = new InvalidDatas(Global.mcu.McuType, DataType.Rom);
                E_ERROR_TYPE ret = this.StartReadEeprom();
                this.ProcessErrorMessage(ret);
            }   
        }

        public void VerifyEE()
        {
            if (this.CheckDeviceConnectState())
            {
                InvalidDatas invalidDatas = new InvalidDatas(Global.mcu.McuType, DataType.Eeprom);
                // EEPROM mismatches are collected under DataType.Eeprom, which is never changed
                // later, so the report labels them as EEPROM.
                E_ERROR_TYPE ret = this.StartVerifyEE(invalidDatas);
                this.ProcessErrorMessage(ret);
                this.ReportVerifyInvalidDatas(invalidDatas);
            }
        }

        public void ReadProtectMcuInfo()
        {
            if (this.CheckDeviceConnectState())
            {
                E_ERROR_TYPE ret = this.StartReadProtectMcuInfo();
                this.ProcessErrorMessage(ret);
            }            
        }

        /// <summary>
        /// Releases the USB link. Each operation in this class calls StartUsb again before it talks
        /// to the device, so calling Destroy between operations is expected.
        /// </summary>
        public void Destroy()
        {
            this.usb.Destroy();
        }

        /// <summary>
        /// Decodes the version stored in the decrypted hardware file for the current writer type
        /// and hardware version. It returns "" when the type is not listed or the file is too
        /// short. SendReadVersionCmd must have run first, because WriterHardwareVer chooses both
        /// the file and the offset.
        /// </summary>
        private string GetFileAppVer()
        {
            byte[] srcData = Global.DESDecrypt(Global.GetHardwareFilePath(Global.WriterHardwareVer, 1));
            // -1 marks "no offset known", which the check below turns into an empty result.
            int startIndex = -1;
            switch(Global.TarWriterType)
            {
                case WriterType.BELMETO8:
                    // Hardware versions above 1 keep the version at offset 216. Version 1 or lower
                    // uses the position after the code image given in the trailing comment.
                    startIndex = (Global.WriterHardwareVer > 1) ? 216 : 0x4008;   //0x4008 = 0x2000 * 2 + 8
                    break;
                case WriterType.BELMETO8_PRO:
                    startIndex = 216;
                    break;
                case WriterType.CMS_ICE8_PRO:
                    startIndex = 216;
                    break;
                case WriterType.BELMETO8_LITE:
                    startIndex = (Global.WriterHardwareVer > 1) ? 216 : 2056;   //2056 = 0x800 * 2 + 8
                    break;
                default:
                    break;
            }
            if(startIndex < 0)
            {
                return "";
            }
            int length = srcData.Count();
            // GetVerFromCode reads four bytes from startIndex to startIndex + 3, so the buffer
            // must reach past startIndex + 3. A file exactly startIndex + 4 long is also rejected
            // here.
            if (length > (startIndex + 4))
            {
                return this.GetVerFromCode(srcData, startIndex);
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// Opens USB, asks the writer for its version, logs the version and ID, and warns when the
        /// version built into the hardware file is different. When the version read fails it logs
        /// an error and sends a failing stop command; USB is not destroyed on either path.
        /// </summary>
        public void GetWriterBsicInfo()
        {
            StringBuilder str = new StringBuilder();
            List<string> verBuilder = new List<string>();
            string winAppVer;
            string strMsgTitle = WriterStrings.WriterBsicInfoMsg1;
            string strMsgFileWriterAppVer = WriterStrings.WriterBsicInfoMsg2;
            string strMsgFileWinAppVer = WriterStrings.WriterBsicInfoMsg3;
            this.usb.StartUsb();
            // SendReadVersionCmd fills Global.WriterAppVersion, WriterHardwareVer and WriterId,
            // and GetFileAppVer below depends on WriterHardwareVer, so this call has to come
            // first.
            if (this.SendReadVersionCmd())
            {
                winAppVer = this.GetFileAppVer();
                FrmOutput.Instance.LogAppend(WriterStrings.WriterConnected, Color.Black);
                FrmOutput.Instance.LogAppend(WriterStrings.WriterVersion + Global.WriterAppVersion, Color.Black);
                FrmOutput.Instance.LogAppend(WriterStrings.WriterID + Global.WriterId, Color.Black);
                // GetVerFromCode output always starts with " V", so an empty result from
                // GetFileAppVer (unknown writer type or short file) always differs and shows the
                // message.
                if (winAppVer != Global.WriterAppVersion)
                {
                    Global.ShowMessage(strMsgTitle + "\r\n" + strMsgFileWriterAppVer + Global.WriterAppVersion + "\r\n" + strMsgFileWinAppVer + winAppVer);
                }
            }
            else
            {
                FrmOutput.Instance.LogAppend(WriterStrings.ErrorReadingVersionNumber, Color.Red);
                this.SendStopDeviceCmd(E_STOP_DEVICE_MODE.ALL_FAIL_MODE);           
            }
        }

        /// <summary>
        /// Reads configuration first, because the config bytes are stored and UpdateBootRomSize is
        /// called before BootRomDatas.Count decides whether a boot ROM read happens. Every read is
        /// sized from the current model buffers: ROM by RomDatas.Count, boot ROM by
        /// BootRomDatas.Count.
        /// </summary>
        private E_ERROR_TYPE StartReadData()
        {
            E_ERROR_TYPE err = E_ERROR_TYPE.NO_ERROR;
            err = this.CommonProcess();
            if (err != E_ERROR_TYPE.NO_ERROR)
            {
                return err;
            }
            FrmOutput.Instance.LogAppend(WriterStrings.Reading, Color.Black);

            byte[] buf = null;
            // The reply length comes from the config processor, so buf holds the whole config
            // block that is stored from index 0.
            bool sendRet = this.sendCmd.SendReadDataCmd(Global.CMD_READ_CONFIG, Global.mcu.CfgDataProcessor.GetConfigByteLength(), out buf);
            if (!sendRet)
            {
                return E_ERROR_TYPE.ERROR_READ_CONFIG;
            }
            Global.mcu.SetConfigDatas(new List<byte>(buf), 0);
            Global.mcu.UpdateBootRomSize();
            byte[] romBuf = null;
            sendRet = this.sendCmd.SendReadDataCmd(Global.CMD_READ_DATA, Global.mcu.RomDatas.Count, out romBuf);
            if (!sendRet)
            {
                return E_ERROR_TYPE.ERROR_READ_DATA;
            }
            // For series 19 the last 8 bytes read are overwritten with 0xFF before storing. This
            // assumes romBuf holds at least 8 bytes.
            if(Global.mcu.Series == 19) //处理"有效数据区"的特殊情况
            {
                for (int i = 0; i < 8; i++)
                {
                    romBuf[romBuf.Count() - i -1] = 255;
                }
            }
            Global.mcu.SetRomDatas(romBuf, 0);
            // Tells the hex editor to reload the ROM view from Global.mcu now that the buffer is
            // replaced.
            DelegateCollection.OnLoadHexByteProvider(DataType.Rom);

            // Boot ROM is read only when the model has a nonzero boot ROM buffer. A failure here
            // is reported as ERROR_READ_DATA, the same as a ROM failure.
            if(Global.mcu.BootRomDatas.Count > 0)
            {
                byte[] bootRomBuf = null;
                sendRet = this.sendCmd.SendReadDataCmd(Global.CMD_READ_BOOTROM, Global.mcu.BootRomDatas.Count, out bootRomBuf);
                if (!sendRet)
                {
                    return E_ERROR_TYPE.ERROR_READ_DATA;
                }
                Global.mcu.SetBootRomDatas(bootRomBuf, 0);
                DelegateCollection.OnLoadHexByteProvider(DataType.BootRom);
            }

            FrmOutput.Instance.LogAppend(WriterStrings.ReadOK, Color.Black);
            // Pumps pending window messages so the "read OK" log line is drawn before the handlers
            // and the device stop run.
            Application.DoEvents();
            if (this.ConfigDataChanged != null)
            {
                this.ConfigDataChanged();
            }
            this.SendStopDeviceCmd(E_STOP_DEVICE_MODE.ALL_OK_MODE);
            this.Destroy();
            return err;
        }

        /// <summary>
        /// The order of the checks depends on McuCrafts. "FLASH" parts check ROM and then config,
        /// and skip boot ROM. Other parts check config, ROM, then boot ROM if the model has one.
        /// The first mismatch stops the run with ERROR_VERIFY.
        /// </summary>
        private E_ERROR_TYPE StartVerifyData(InvalidDatas invalidDatas)
        {
            E_ERROR_TYPE err = E_ERROR_TYPE.NO_ERROR;
            err = this.CommonProcess();
            if (err != E_ERROR_TYPE.NO_ERROR)
            {
                return err;
            }
            FrmOutput.Instance.LogAppend(WriterStrings.Verifying, Color.Black);
            if(Global.mcu.McuCrafts == "FLASH")
            {
                // InvalidDataType is set before each stage, so the report afterwards uses the type
                // of the last stage reached, which is the failing one on an early return.
                invalidDatas.InvalidDataType = DataType.Rom;
                if (!this.VerifyData(Global.CMD_READ_DATA,invalidDatas))
                {
                    return E_ERROR_TYPE.ERROR_VERIFY;
                }
                invalidDatas.InvalidDataType = DataType.Config;
                if (!this.VerifyConfigData(Global.CMD_READ_CONFIG, invalidDatas))
                {
                    return E_ERROR_TYPE.ERROR_VERIFY;
                }
            }
            else
            {
                invalidDatas.InvalidDataType = DataType.Config;
                if (!this.VerifyConfigData(Global.CMD_READ_CONFIG, invalidDatas))
                {
                    return E_ERROR_TYPE.ERROR_VERIFY;
                }
                invalidDatas.InvalidDataType = DataType.Rom;
                if (!this.VerifyData(Global.CMD_READ_DATA, invalidDatas))
                {
                    return E_ERROR_TYPE.ERROR_VERIFY;
                }
                if(Global.mcu.BootRomDatas.Count > 0)
                {
                    invalidDatas.InvalidDataType = DataType.BootRom;
                    if (!this.VerifyBootRom(Global.CMD_READ_BOOTROM, invalidDatas))
                    {
                        return E_ERROR_TYPE.ERROR_VERIFY;
                    }
                }
            }
            FrmOutput.Instance.LogAppend(WriterStrings.VerifyOK, Color.Black);
            Application.DoEvents();
            this.SendStopDeviceCmd(E_STOP_DEVICE_MODE.ALL_OK_MODE);
            this.Destroy();
            return err;
        }

        /// <summary>
        /// Lists every mismatch held in invalidDatas and marks its position in the editor. If no
        /// pairs were recorded, nothing is logged or marked.
        /// </summary>
        private void ReportVerifyInvalidDatas(InvalidDatas invalidDatas)
        {
            StringBuilder invalidPosition = new StringBuilder();
            if (invalidDatas.InvalidDataPairs.Count > 0)
            {
                // The heading counts the pairs and is chosen by InvalidDataType. An unlisted type
                // gives no heading, but the pairs are still listed.
                switch(invalidDatas.InvalidDataType)
                {
                    case DataType.Rom:
                        invalidPosition.AppendFormat(WriterStrings.InvalidRomDataCount + "\n", invalidDatas.InvalidDataPairs.Count);
                        break;
                    case DataType.Config:
                        invalidPosition.AppendFormat(WriterStrings.InvalidConfigDataCount + "\n", invalidDatas.InvalidDataPairs.Count);
                        break;
                    case DataType.Eeprom:
                        invalidPosition.AppendFormat(WriterStrings.InvalidEEPROMDataCount + "\n", invalidDatas.InvalidDataPairs.Count);
                        break;
                    case DataType.BootRom:
                        invalidPosition.AppendFormat(WriterStrings.InvalidBootRomCount + "\n", invalidDatas.InvalidDataPairs.Count);
                        break;
                    default:
                        break;                        
                }
                
                List<long> poses = new List<long>();
                // Each key is a position in the checked buffer. The pair is printed with the
                // expected byte from the file and the byte read from the chip, and the positions
                // are gathered for OnMarkInvalidData.
                foreach(KeyValuePair<int, InvalidDataBase> item in invalidDatas.InvalidDataPairs)
                {
                    poses.Add(item.Key);
                    invalidPosition.AppendFormat(WriterStrings.InvalidDataPair + "\r\n", item.Key, item.Value.OriginData, item.Value.McuData);
                }
                DelegateCollection.OnMarkInvalidData(poses, invalidDatas.InvalidDataType);
            }
            if (invalidPosition.Length > 0)
            {
                FrmOutput.Instance.LogAppend(invalidPosition.ToString(), Color.Black);
            }
        }

        private E_ERROR_TYPE StartReadConfigData()
        {
            E_ERROR_TYPE err = E_ERROR_TYPE.NO_ERROR;
            err = this.CommonProcess();
            if (err != E_ERROR_TYPE.NO_ERROR)
            {
                return err;
            }
            FrmOutput.Instance.LogAppend(WriterStrings.Reading, Color.Black);

            byte[] buf = null;
            bool sendRet = this.sendCmd.SendReadDataCmd(Global.CMD_READ_CONFIG, Global.mcu.CfgDataProcessor.GetConfigByteLength(), out buf);
            if (!sendRet)
            {
                return E_ERROR_TYPE.ERROR_READ_CONFIG;
            }            
            FrmOutput.Instance.LogAppend(WriterStrings.ReadConfigOK, Color.Black);
            Application.DoEvents();
            Global.mcu.SetConfigDatas(new List<byte>(buf), 0);
            if (this.ConfigDataChanged != null)
            {
                this.ConfigDataChanged();
            }
            this.SendStopDeviceCmd(E_STOP_DEVICE_MODE.ALL_OK_MODE);
            this.Destroy();
            return err;
        }

        /// <summary>
        /// Verifies EEPROM only if the model has one. When the chip has no EEPROM it shows a
        /// message box and sends a failing stop, yet still returns NO_ERROR, so ProcessErrorMessage
        /// adds nothing.
        /// </summary>
        private E_ERROR_TYPE StartVerifyEE(InvalidDatas invalidDatas)
        {
            E_ERROR_TYPE err = E_ERROR_TYPE.NO_ERROR;
            err = this.CommonProcess();
            if (err != E_ERROR_TYPE.NO_ERROR)
            {
                return err;
            }
            FrmOutput.Instance.LogAppend(WriterStrings.VerifyEedata, Color.Black);
            if(Global.mcu.EepromSize > 0)
            {
                if (!this.VerifyEedata(Global.CMD_READ_EEDATA, invalidDatas))
                {
                    return E_ERROR_TYPE.ERROR_VERIFY;
                }
                // The 50 ms delays come before and after logging, so there is a pause between the
                // verify exchange and the stop command.
                this.sendCmd.Delay(50);
                FrmOutput.Instance.LogAppend(WriterStrings.VerifyEedataOK, Color.Black);
                Application.DoEvents();
                this.sendCmd.Delay(50);
                this.SendStopDeviceCmd(E_STOP_DEVICE_MODE.ALL_OK_MODE);
            }
            else
            {
                MessageBox.Show(WriterStrings.ChipHasNoInternalEedata);
                this.SendStopDeviceCmd(E_STOP_DEVICE_MODE.ALL_FAIL_MODE);
            }
            this.Destroy();
            return E_ERROR_TYPE.NO_ERROR;
        }

        /// <summary>
        /// Does not use CommonProcess. It opens USB itself and starts with the offline MCU-type
        /// information. It then sends ROM, config, EEPROM and boot ROM when the model has them, and
        /// asks the device to check the download. The first step that fails returns its error code,
        /// and ProcessErrorMessage turns it into a log line.
        /// </summary>
        private E_ERROR_TYPE StartDownload()
        {
            E_ERROR_TYPE err = E_ERROR_TYPE.NO_ERROR;
            this.usb.StartUsb();
            FrmOutput.Instance.LogAppend(WriterStrings.Downloading, Color.Black);

            err = this.sendCmd.SendMcutypeOfflineInfo1();
            if (err != E_ERROR_TYPE.NO_ERROR)
            {
                return err;
            }


            err = this.sendCmd.SendData();
            if (err != E_ERROR_TYPE.NO_ERROR)
            {
                return err;
            }

            err = this.sendCmd.SendConfig();
            if (err != E_ERROR_TYPE.NO_ERROR)
            {
                return err;
            }
            // EEPROM and boot ROM are sent only when the model has them, so chips without them
            // skip straight to the next step.
            if(Global.mcu.EepromSize > 0)
            {
                err = this.sendCmd.SendEEData();
                if (err != E_ERROR_TYPE.NO_ERROR)
                {
                    return err;
                }
            }
            if(Global.mcu.BootRomDatas.Count > 0)
            {
                err = this.sendCmd.SendBootRom();
                if (err != E_ERROR_TYPE.NO_ERROR)
                {
                    return err;
                }
            }
            err = this.sendCmd.SendVerifyDownload();
            if (err != E_ERROR_TYPE.NO_ERROR)
            {
                return err;
            }

            FrmOutput.Instance.LogAppend(WriterStrings.DownloadOK, Color.Black);
            Application.DoEvents();
            this.SendStopDeviceCmd(E_STOP_DEVICE_MODE.ALL_OK_MODE);
            this.Destroy();
            return E_ERROR_TYPE.NO_ERROR;
        }

        /// <summary>
        /// Sends the encrypted file and asks the writer to check it. Either step returns its error
        /// code unchanged so the caller can log it.
        /// </summary>
        private E_ERROR_TYPE StartDownloadEncrypt()
        {
            E_ERROR_TYPE err = E_ERROR_TYPE.NO_ERROR;
            this.usb.StartUsb();
            FrmOutput.Instance.LogAppend(WriterStrings.Downloading, Color.Black);
            err = this.sendCmd.SendEncryptFile();
            if (err != E_ERROR_TYPE.NO_ERROR)
            {
                return err;
            }
            err = this.sendCmd.SendVerifyEncrypt();
            if (err != E_ERROR_TYPE.NO_ERROR)
            {
                return err;
            }
            FrmOutput.Instance.LogAppend(WriterStrings.DownloadOK, Color.Black);
            Application.DoEvents();
            this.SendStopDeviceCmd(E_STOP_DEVICE_MODE.ALL_OK_MODE);
            this.Destroy();
            return E_ERROR_TYPE.NO_ERROR;
        }

        /// <summary>
        /// Reads EEPROM into Global.mcu with a length taken from EeDatas.Count, then reloads the
        /// EEPROM editor view. A chip without EEPROM gets a message box and a failing stop, but
        /// NO_ERROR is returned.
        /// </summary>
        private E_ERROR_TYPE StartReadEeprom()
        {
            E_ERROR_TYPE err = E_ERROR_TYPE.NO_ERROR;
            err = this.CommonProcess();
            if (err != E_ERROR_TYPE.NO_ERROR)
            {
                return err;
            }
            FrmOutput.Instance.LogAppend(WriterStrings.ReadingEedata, Color.Black);
            if(Global.mcu.EepromSize > 0)
            {
                byte[] buf = null;
                bool sendRet = this.sendCmd.SendReadDataCmd(Global.CMD_READ_EEDATA, Global.mcu.EeDatas.Count, out buf);
                if (!sendRet)
                {
                    return E_ERROR_TYPE.ERROR_READ_EEDATA;
                }
                Global.mcu.SetEEDatas(buf, 0);
                DelegateCollection.OnLoadHexByteProvider(DataType.Eeprom);
                FrmOutput.Instance.LogAppend(WriterStrings.ReadEedataOK, Color.Black);
                Application.DoEvents();
                this.SendStopDeviceCmd(E_STOP_DEVICE_MODE.ALL_OK_MODE);
            }
            else
            {
                MessageBox.Show(WriterStrings.ChipHasNoInternalEedata);
                this.SendStopDeviceCmd(E_STOP_DEVICE_MODE.ALL_FAIL_MODE);
            }
            this.Destroy();
            return E_ERROR_TYPE.NO_ERROR;
        }

        /// <summary>
        /// Reads CRC and writer details from the chip and logs them. Unlike the other readers, this
        /// routine does not call Destroy at the end.
        /// </summary>
        private E_ERROR_TYPE StartReadProtectMcuInfo()
        {
            E_ERROR_TYPE err = E_ERROR_TYPE.NO_ERROR;
            err = this.CommonProcess();
            if (err != E_ERROR_TYPE.NO_ERROR)
            {
                return err;
            }
            byte[] reply = null;
            FrmOutput.Instance.LogAppend(WriterStrings.ReadingMCUInfo, Color.Black);
            err = this.sendCmd.SendReadProtectMcuInfoCmd(out reply);
            if (err != E_ERROR_TYPE.NO_ERROR)
            {
                return err;
            }
            // Byte 1 of the reply must echo the MCU-info command. Otherwise the read is logged as
            // failed and NO_ERROR is still returned, so ProcessErrorMessage sends no second stop.
            if (reply[1] == Global.CMD_READ_MCUINFO)
            {
                // Fields are little-endian. For example, bytes 0x34,0x12 at 2..3 give CRC "1234".
                // hardver 2 and subver 5 print as "2.05". Bytes 0x07,0x00 at 6..7 print as "0007".
                int crc = reply[3] * 256 + reply[2];
                byte subver = reply[4];
                byte hardver = reply[5];
                int writerNum = reply[7] * 256 + reply[6];
                string str;
                str = WriterStrings.ReadingMCUInfoOK + "\n";
                str += string.Format("  CODE CRC : {0}\nWRITER Ver : {1}.{2}\nWRITER Num : {3}",crc.ToString("X4"), hardver.ToString(), subver.ToString("D2"), writerNum.ToString("D4"));
                FrmOutput.Instance.LogAppend(str, Color.Black);
                this.SendStopDeviceCmd(E_STOP_DEVICE_MODE.ALL_OK_MODE);
            }
            else
            {
                string str = WriterStrings.ReadingMCUInfoFail + "\n";
                FrmOutput.Instance.LogAppend(str, Color.Red);
                this.SendStopDeviceCmd(E_STOP_DEVICE_MODE.ALL_FAIL_MODE);
            }
            return E_ERROR_TYPE.NO_ERROR;
        }

        /// <summary>
        /// Every read and verify starts here: it opens USB and sends the MCU type from Global.mcu,
        /// and any error from that exchange stops the calling routine.
        /// </summary>
        private E_ERROR_TYPE CommonProcess()
        {
            this.usb.StartUsb();

            return this.sendCmd.SendMcutypeOnlineCmd(Global.mcu);
        }

        /// <summary>
        /// Verify helpers compare a device read, selected by cmd, against the matching in-memory
        /// buffer. SendCmd records mismatches into invalidDatas.
        /// </summary>
        private bool VerifyData(byte cmd, InvalidDatas invalidDatas)
        {
            return this.sendCmd.VerifyData(cmd, Global.mcu.RomDatas, invalidDatas);
        }

        private bool VerifyEedata(byte cmd,InvalidDatas invalidDatas)
        {
            return this.sendCmd.VerifyData(cmd, Global.mcu.EeDatas, invalidDatas);
        }

        private bool VerifyConfigData(byte cmd, InvalidDatas invalidDatas)
        {
            return this.sendCmd.VerifyData(cmd, Global.mcu.CfgDataProcessor.GetConfigByteDatas(), invalidDatas);
        }
        private bool VerifyBootRom(byte cmd, InvalidDatas invalidDatas)
        {
            return this.sendCmd.VerifyData(cmd, Global.mcu.BootRomDatas, invalidDatas);
        }

        /// <summary>
        /// For any error, this sends a failing stop command first and then logs the message for
        /// that error. ERROR_READ_CONFIG, ERROR_PROTOCOL and codes not listed send the stop but log
        /// nothing.
        /// </summary>
        private void ProcessErrorMessage(E_ERROR_TYPE errType)
        {
            if(errType == E_ERROR_TYPE.NO_ERROR || this.sendCmd == null)
            {
                return;
            }
            this.SendStopDeviceCmd(E_STOP_DEVICE_MODE.ALL_FAIL_MODE);
            switch (errType)
            {
                case E_ERROR_TYPE.ERROR_DISCONNECT:
                    FrmOutput.Instance.LogAppend(WriterStrings.WriterNotFound, Color.Red);
                    break;
                case E_ERROR_TYPE.ERROR_MCU_TYPE:
                    FrmOutput.Instance.LogAppend(WriterStrings.MCUTypeError, Color.Red);
                    break;
                case E_ERROR_TYPE.ERROR_BLANK:
                    FrmOutput.Instance.LogAppend(WriterStrings.EraseFail, Color.Red);
                    break;
                case E_ERROR_TYPE.ERROR_SEND_DATA:
                    FrmOutput.Instance.LogAppend(WriterStrings.ProgramFail, Color.Red);
                    break;
                case E_ERROR_TYPE.ERROR_SEND_EEDATA:
                    FrmOutput.Instance.LogAppend(WriterStrings.WriteEedataFail, Color.Red);
                    break;
                case E_ERROR_TYPE.ERROR_READ_EEDATA:
                    FrmOutput.Instance.LogAppend(WriterStrings.ReadEedataFail, Color.Red);
                    break;
                case E_ERROR_TYPE.ERROR_SEND_CONFIG:
                    FrmOutput.Instance.LogAppend(WriterStrings.ConfigFail, Color.Red);
                    break;
                case E_ERROR_TYPE.ERROR_NO_MCU:
                    FrmOutput.Instance.LogAppend(WriterStrings.MCUConnectFail, Color.Red);
                    break;
                case E_ERROR_TYPE.ERROR_VERIFY:
                    FrmOutput.Instance.LogAppend(WriterStrings.VerifyFail, Color.Red);
                    break;
                case E_ERROR_TYPE.ERROR_READ_DATA:
                    FrmOutput.Instance.LogAppend(WriterStrings.ReadFail, Color.Red);
                    break;
                case E_ERROR_TYPE.ERROR_READ_CONFIG:
                case E_ERROR_TYPE.ERROR_PROTOCOL:
                    break;
                case E_ERROR_TYPE.ERROR_DOWNLOAD_VERIFY:
                    FrmOutput.Instance.LogAppend(WriterStrings.DownloadVerifyFail, Color.Red);
                    break;
                case E_ERROR_TYPE.ERROR_DOWNLOAD_INFO:
                    FrmOutput.Instance.LogAppend(WriterStrings.DownloadInfoFail, Color.Red);
                    break;
                case E_ERROR_TYPE.ERROR_DOWNLOAD_ROM:
                    FrmOutput.Instance.LogAppend(WriterStrings.DownloadROMFail, Color.Red);
                    break;
                // Boot ROM download failures reuse the ROM failure message.
                case E_ERROR_TYPE.ERROR_DOWNLOAD_BOOTROM:
                    FrmOutput.Instance.LogAppend(WriterStrings.DownloadROMFail, Color.Red);
                    break;
                case E_ERROR_TYPE.ERROR_DOWNLOAD_CONFIG:
                    FrmOutput.Instance.LogAppend(WriterStrings.DownloadCONFIGFail, Color.Red);
                    break;
                case E_ERROR_TYPE.ERROR_DOWNLOAD_EE:
                    FrmOutput.Instance.LogAppend(WriterStrings.DownloadEEDATAFail, Color.Red);
                    break;
                case E_ERROR_TYPE.ERROR_WORNG_WRITERID:
                    FrmOutput.Instance.LogAppend(WriterStrings.WorngWriterID, Color.Red);
                    break;
                case E_ERROR_TYPE.ERROR_DUPLICATE_DOWNLOAD:
                    FrmOutput.Instance.LogAppend(WriterStrings.DuplicateFile, Color.Red);
                    break;
                case E_ERROR_TYPE.ERROR_DOWNLOAD_ENCRYPT:
                    FrmOutput.Instance.LogAppend(WriterStrings.DownloadEncryptFail, Color.Red);
                    break;
            }
        }

        /// <summary>
        /// Ends the device session. The report starts with 0x03 and CMD_END_WORK. The third byte is
        /// CMD_END_WORK for success or CMD_END_WORK + 1 for failure. The reply is read to finish
        /// the exchange, and it is thrown away.
        /// </summary>
        private void SendStopDeviceCmd(E_STOP_DEVICE_MODE type)
        {
            byte[] buf = new byte[Global.MAX_OUTPUT_DATA_LEN];
            buf[0] = 0x03;
            buf[1] = Global.CMD_END_WORK;
            if (type == E_STOP_DEVICE_MODE.ALL_OK_MODE)
            {
                buf[2] = Global.CMD_END_WORK;
            }
            else
            {
                buf[2] = (byte)(Global.CMD_END_WORK + 0x1);
            }
            // The protocol wrapper is applied in place, before the report is written.
            this.usb.UsbSetProtocol(ref buf);
            this.usb.WriteReport(buf);
            this.usb.ReadReport();
        }

        /// <summary>
        /// Decodes four bytes at startaddr into " V&lt;major&gt;.&lt;minor&gt;-&lt;YYMMDD&gt;".
        /// Bytes startaddr+3 and startaddr+2 are the major and two-digit minor numbers. The first
        /// two bytes form a little-endian count split into day = sum % 31, month and year. For
        /// example, bytes 0x2C,0x1F give sum 7980: day 13, months 257, month 5, year 21, so the
        /// suffix is "210613".
        /// </summary>
        private string GetVerFromCode(byte[] code, int startaddr)
        {
            int sum = code[startaddr + 1] * 256 + code[startaddr];
            uint day = (uint)sum % 31;
            uint months = (uint)sum / 31;
            uint month = months % 12;
            uint year = months / 12;
            // A remainder of 0 means the last day of the previous month. For example, sum 372
            // gives day 0, month 0, year 1, which becomes day 31, month 11, year 0 and prints as
            // "001231".
            if (day == 0)
            {
                if (month == 0)
                {
                    day = 31;
                    month = 11;
                    year--;
                }
                else
                {
                    day = 31;
                    month--;
                }
            }
            string verstr;
            verstr = year.ToString("D2");
            verstr += (month + 1).ToString("D2");
            verstr += day.ToString("D2");
            return string.Format(" V{0}.{1}-{2}", code[startaddr + 3].ToString(), code[startaddr + 2].ToString("D2"), verstr);
        }

        /// <summary>
        /// Sends the read-version command and parses the checked reply into the Global writer
        /// fields. It returns false when there is no reply, the protocol check fails, or byte 1
        /// does not echo the command, and then leaves those fields untouched.
        /// </summary>
        private bool SendReadVersionCmd()
        {
            bool ret = false;
            byte[] buf = new byte[Global.MAX_OUTPUT_DATA_LEN];
            buf[0] = 2;
            buf[1] = Global.CMD_READ_VERSION;
            this.usb.UsbSetProtocol(ref buf);
            this.usb.WriteReport(buf);
            byte[] rec = this.usb.ReadReport();
            byte[] tmpBuf = rec;
            if (rec != null)
            {
                if (this.usb.UsbCheckProtocol(ref tmpBuf) && tmpBuf[1] == Global.CMD_READ_VERSION)
                {
                    // Reply layout: ID in bytes 2..5, boot version at 18, app version at 22, and
                    // hardware version in bytes 26..29. Multibyte values are little-endian, so ID
                    // bytes 0x39,0x30,0,0 give "00012345".
                    Global.WriterAppVersion = this.GetVerFromCode(tmpBuf, 22);
                    Global.WriterHardwareVer = (tmpBuf[29]<<24) + (tmpBuf[28] << 16) + (tmpBuf[27] << 8) + tmpBuf[26];
                    Global.WriterBootVersion = this.GetVerFromCode(tmpBuf, 18);
                    Global.WriterId = ((tmpBuf[5] << 24) + (tmpBuf[4] << 16) + (tmpBuf[3] << 8) + tmpBuf[2]).ToString("D8");
                    ret = true;
                }
            }
            return ret;
        }

        /// <summary>
        /// Shared guard for the operation methods. When the writer is absent it logs "not found"
        /// and returns false, so no USB session is started.
        /// </summary>
        private bool CheckDeviceConnectState()
        {
            bool checkRet = true;
            if(!this.usb.CheckDeviceConnect())
            {
                FrmOutput.Instance.LogAppend(WriterStrings.WriterNotFound, Color.Red);
                checkRet = false;
            }
            return checkRet;
        }
        

        /// <summary>
        /// Created once in the constructor. Operations reopen it with StartUsb and close it with
        /// Destroy.
        /// </summary>
        private Usb usb;
        private SendCmd sendCmd;
    }
}
