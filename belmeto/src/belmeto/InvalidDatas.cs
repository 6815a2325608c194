/*
 * Records mismatches between expected data and data read back from an MCU, keyed by position and
 * stored as pairs of hex strings. AddInvalidData picks a 16-bit word view or an 8-bit byte view.
 * Program and Config data use words only for the BASE series. Other data types use words when
 * Global.mcu.EEBitNum is above 8. For each key, the first mismatch recorded is kept.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace belmeto
{
    public class InvalidDatas
    {
        private McuSeriesType _mcuSeriesType;
        private DataType _invalidDataType;
        public DataType InvalidDataType
        {
            get { return _invalidDataType; }
            set { _invalidDataType = value; }
        }
        /// <summary>
        /// Keyed by word index (byte index / 2) in 16-bit mode or by byte index in 8-bit mode. Each
        /// key holds one pair.
        /// </summary>
        public Dictionary<int, InvalidDataBase> InvalidDataPairs = new Dictionary<int, InvalidDataBase>();

        public InvalidDatas(McuSeriesType mcuSeriesType, DataType dataType)
        {
            _mcuSeriesType = mcuSeriesType;
            _invalidDataType = dataType;
        }

        /// <summary>
        /// index addresses datas and mcuDataIndex addresses mcuDatas. Both should point at the same
        /// byte, so that even and odd positions line up in the word path.
        /// </summary>
        public void AddInvalidData(List<byte> datas, int index, byte[] mcuDatas, int mcuDataIndex)
        {
            if (_invalidDataType == DataType.Program || _invalidDataType == DataType.Config)
            {
                if (_mcuSeriesType == McuSeriesType.BASE)
                {
                    SetInvalidDataBit16(datas, index, mcuDatas, mcuDataIndex);
                }
                else
                {
                    SetInvalidDataBit8(datas, index, mcuDatas, mcuDataIndex);
                }
            }
            else
            {
                if (Global.mcu.EEBitNum > 8)
                {
                    SetInvalidDataBit16(datas, index, mcuDatas, mcuDataIndex);
                }
                else
                {
                    SetInvalidDataBit8(datas, index, mcuDatas, mcuDataIndex);
                }
            }
        }

        private void SetInvalidDataBit16(List<byte> datas, int index, byte[] mcuDatas, int mcuDataIndex)
        {
            int dataTmp = 0;
            int mcuDataTmp = 0;
            int wordIndex = 0;
            InvalidDataBase invalidData = new InvalidDataBase();

            // Byte indices 4 and 5 both map to word 2, so a mismatch in either byte lands under
            // the same key.
            wordIndex = index / 2;

            // An even index with no following byte is recorded as that byte alone. The mcuDatas
            // index is not bounds-checked here.
            if ((index % 2 == 0) && (index + 1 < datas.Count))
            {
                // The first byte is the low byte. For example, datas[4]=0x34 and datas[5]=0x12
                // give 0x1234, stored as "1234".
                dataTmp = datas[index] + (datas[index + 1] << 8);
                mcuDataTmp = mcuDatas[mcuDataIndex] + (mcuDatas[mcuDataIndex + 1] << 8);
            }
            else if (index % 2 == 1)
            {
                // An odd index pairs with the byte before it, so either byte of a word yields the
                // same word value.
                dataTmp = datas[index - 1] + (datas[index] << 8);
                mcuDataTmp = mcuDatas[mcuDataIndex - 1] + (mcuDatas[mcuDataIndex] << 8);
            }
            else
            {
                dataTmp = datas[index];
                mcuDataTmp = mcuDatas[mcuDataIndex];
            }
            

            invalidData.OriginData = dataTmp.ToString("X4");
            invalidData.McuData = mcuDataTmp.ToString("X4");
            // A later mismatch in the same word or byte is dropped, not overwritten.
            if (!InvalidDataPairs.ContainsKey(wordIndex))
            {
                InvalidDataPairs.Add(wordIndex, invalidData);
            }
        }

        private void SetInvalidDataBit8(List<byte> datas, int index, byte[] mcuDatas, int mcuDataIndex)
        {
            InvalidDataBase invalidData = new InvalidDataBase();
            // Each byte becomes two hex digits, so 0x0A becomes "0A".
            invalidData.OriginData = datas[index].ToString("X2");
            invalidData.McuData = mcuDatas[mcuDataIndex].ToString("X2");
            if (!InvalidDataPairs.ContainsKey(index))
            {
                InvalidDataPairs.Add(index, invalidData);
            }
        }
    }

    /// <summary>
    /// Holds the expected value (OriginData) and the value read from the MCU (McuData) as uppercase
    /// hex text.
    /// </summary>
    public class InvalidDataBase
    {
        private string _originData;
        private string _mcuData;
        public string OriginData
        {
            get { return _originData; }
            set { _originData = value; }
        }
        public string McuData
        {
            get { return _mcuData; }
            set { _mcuData = value; }
        }
    }
}
