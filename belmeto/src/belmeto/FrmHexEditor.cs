using System;
using System.Collections.Generic;
using CMS.Forms;
using WeifenLuo.WinFormsUI.Docking;

namespace belmeto
{
    /// <summary>
    /// Docked hex window over one data area of Global.mcu (ROM, EEPROM or boot ROM). It reloads on
    /// DelegateCollection.LoadHexByteProvider and marks verify mismatches on MarkInvalidData, both
    /// only for its own DataType. Edits go straight into the Global.mcu list. The ROM window shows
    /// the data CRC16 and checksum; boot ROM edits raise UpdateOtherFrmCrc so the ROM window
    /// refreshes them.
    /// </summary>
    public partial class FrmHexEditor : DockContent
    {
        private readonly DataType _dataType;

        public event Action UpdateOtherFrmCrc;

        /// <summary>
        /// The processor of the last opened file; ProcessFileData takes this window's area from it.
        /// </summary>
        public IFileDataProcessor FileDataProcessor { get; set; }

        public FrmHexEditor(DataType dataType)
        {
            InitializeComponent();
            _dataType = dataType;
            // The Text is part of the persist string FrmMain.InitDockPanel matches, so it must not
            // change between runs.
            switch (dataType)
            {
                case DataType.Rom:
                    this.Text = "ROM";
                    break;
                case DataType.Eeprom:
                    this.Text = "EEPROM";
                    break;
                default:
                    this.Text = "Boot ROM";
                    break;
            }
            lbCrc.Visible = dataType == DataType.Rom;
            DelegateCollection.LoadHexByteProvider += this.LoadHexByteProvider;
            DelegateCollection.MarkInvalidData += this.MarkInvalidData;
        }

        public void LoadHexByteProvider(DataType dataType)
        {
            if (dataType != _dataType)
            {
                return;
            }
            switch (dataType)
            {
                case DataType.Rom:
                    SetByteProvider(new DynamicByteProvider(Global.mcu.RomDatas));
                    break;
                case DataType.Eeprom:
                    SetByteProvider(new DynamicByteProvider(Global.mcu.EeDatas));
                    break;
                case DataType.BootRom:
                    SetByteProvider(new DynamicByteProvider(Global.mcu.BootRomDatas));
                    break;
            }
        }

        /// <summary>
        /// Shows this window's area from FileDataProcessor. A null provider (no such area in the
        /// file or chip) leaves the window empty.
        /// </summary>
        public void ProcessFileData()
        {
            switch (_dataType)
            {
                case DataType.Rom:
                    SetByteProvider(FileDataProcessor.RomByteProvider);
                    break;
                case DataType.Eeprom:
                    SetByteProvider(FileDataProcessor.EepromByteProvider);
                    break;
                case DataType.BootRom:
                    SetByteProvider(FileDataProcessor.BootRomByteProvider);
                    break;
            }
        }

        private void MarkInvalidData(List<long> poses, DataType dataType)
        {
            if (dataType != _dataType)
            {
                return;
            }
            // InvalidDatas keys these areas by word number when EEBitNum is above 8, so each key
            // then marks both bytes of its word.
            List<long> bytePoses = new List<long>();
            foreach (long pos in poses)
            {
                if (Global.mcu.EEBitNum > 8)
                {
                    bytePoses.Add(pos * 2);
                    bytePoses.Add(pos * 2 + 1);
                }
                else
                {
                    bytePoses.Add(pos);
                }
            }
            hexBox.MarkPositions(bytePoses);
        }

        public bool HexBoxHasChanges()
        {
            return hexBox.ByteProvider != null && hexBox.ByteProvider.HasChanges();
        }

        public void HexBoxApplyChange()
        {
            if (hexBox.ByteProvider != null)
            {
                hexBox.ByteProvider.ApplyChanges();
            }
        }

        public void SetHexBoxEditState(bool isEnable)
        {
            hexBox.ReadOnly = !isEnable;
        }

        public void SetBytesPerLineOfHexBox(int bytesPerLine)
        {
            hexBox.BytesPerLine = bytesPerLine;
        }

        public void UpdateCRCAndChecksum()
        {
            lbCrc.Text = string.Format("CRC16 = 0x{0:X4}    CheckSum = 0x{1:X4}", Global.mcu.GetDataCRC16(), Global.mcu.GetCheckSum());
        }

        private void SetByteProvider(DynamicByteProvider provider)
        {
            if (provider != null)
            {
                provider.Changed += this.ByteProvider_Changed;
            }
            hexBox.ByteProvider = provider;
            this.DataChanged();
        }

        private void ByteProvider_Changed(object sender, EventArgs e)
        {
            this.DataChanged();
        }

        private void DataChanged()
        {
            if (_dataType == DataType.Rom)
            {
                this.UpdateCRCAndChecksum();
            }
            else if (_dataType == DataType.BootRom && UpdateOtherFrmCrc != null)
            {
                UpdateOtherFrmCrc();
            }
        }
    }
}
