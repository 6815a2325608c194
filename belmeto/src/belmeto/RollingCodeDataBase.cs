/*
 * Holds one rolling-code setting and converts it to and from a flat byte stream: an enable flag,
 * position, step, length, a list of addresses and a list of data bytes. SetData fills it from
 * space-separated hexadecimal text. GetByteStream writes the layout that DecodeByteStream reads
 * back. Clone copies the setting with new lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace belmeto
{
    [Serializable]
    public class RollingCodeDataBase
    {
        private List<byte> _datas = new List<byte>();
        private List<int> _address = new List<int>();
        private byte _step;
        private int _length ;
        private bool _enable ;
        private byte _position ;
        /// <summary>
        /// Defaults give length 4, data [0, 0, 0, 0] and addresses [3, 2, 1, 0].
        /// </summary>
        public RollingCodeDataBase()
        {
            _enable = false;
            _length = 4;
            _position = 0;
            _step = 1;
            for (int i = 0; i < _length; i++)   /*数据默认值-全0*/
            {
                _datas.Add(0);
            }
            for (int i = _length - 1; i >= 0; i--)/*地址默认值低地址在前，高地址在后*/
            {
                _address.Add(i);
            }
        }
        #region Properties

        public List<byte> Datas
        {
            get { return _datas; }
            set { _datas = value; }
        }

        public List<int> Address
        {
            get { return _address; }
            set { _address = value; }
        }

        public byte Step
        {
            get { return _step; }
            set { _step = value; }
        }

        public int Length
        {
            get { return _length; }
            set { _length = value; }
        }
        public bool Enable
        {
            get { return _enable; }
            set { _enable = value; }
        }
        public byte Position
        {
            get { return _position; }
            set { _position = value; }
        }
        #endregion Properties
        /// <summary>
        /// Copies both lists, so editing the copy's lists leaves the original untouched; a null
        /// list stays null.
        /// </summary>
        public object Clone()
        {
            RollingCodeDataBase copy = new RollingCodeDataBase();
            copy._datas = _datas == null ? null : new List<byte>(_datas);
            copy._address = _address == null ? null : new List<int>(_address);
            copy._step = _step;
            copy._length = _length;
            copy._enable = _enable;
            copy._position = _position;
            return copy;
        }
        /// <summary>
        /// Each address takes 3 bytes in the stream, lowest byte first, so only bits 0–23 survive a
        /// round trip.
        /// </summary>
        static readonly int AddressItemSize = 3;
        /// <summary>
        /// Tokens are stored in reverse order: "10 11 12" gives addresses 0x12, 0x11, 0x10. A token
        /// that is not hexadecimal throws FormatException. Length is stored as given and is not
        /// compared with either count.
        /// </summary>
        public void SetData(string addresses,string datas,byte step, int length, byte position,bool enable)
        {
            _step = step;
            _position = position;
            _enable = enable;
            string[] tokens = null;
            /*对地址列表的分割*/
            addresses=addresses.Trim();
            tokens = addresses.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            _length = length;
            _address.Clear();
            for (int i = (tokens.Length - 1); i >= 0; i--)
            {
                _address.Add(Convert.ToInt32(tokens[i], 16));
            }
           
            /*对数据列表的分割*/

            tokens = null;
            tokens = datas.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            _datas.Clear();
            for (int i = (tokens.Length - 1); i >= 0; i--)
            {
                _datas.Add(Convert.ToByte(tokens[i], 16));
            }
        }

        /// <summary>
        /// Layout is enable (0/1), position, step, low byte of length, address byte count (count ×
        /// 3), 3 bytes per address, data count, data bytes. The defaults give 0,0,1,4,12, then 03
        /// 00 00 02 00 00 01 00 00 00 00 00, then 4,0,0,0,0: 22 bytes. Above 85 addresses the count
        /// byte wraps.
        /// </summary>
        public List<byte> GetByteStream()
        {
            int i = 0;
            List<byte> byteStream = new List<byte>();
            byteStream.Add((byte)((_enable == true ? 1 : 0)));
            byteStream.Add(_position);
            byteStream.Add(_step);
           
            byteStream.Add((byte)(_length));
            byteStream.Add((byte)((_address.Count) * AddressItemSize));
            for (i = 0; i < _address.Count; i++)
            {
                 byteStream.Add((byte)((_address[i]) & 0xff));
                 byteStream.Add((byte)((_address[i] >> 8) & 0xff));
                 byteStream.Add((byte)((_address[i] >> 16) & 0xff));
                
            }
          
             byteStream.Add((byte)(_datas.Count));
             byteStream.AddRange(_datas);

            return byteStream;
        }

        /// <summary>
        /// Streams shorter than 6 bytes leave the object unchanged. A byte count that is not a
        /// multiple of 3 drops the remainder. Counts larger than the remaining bytes throw
        /// IndexOutOfRangeException after some fields are already overwritten.
        /// </summary>
        public void DecodeByteStream(byte[] byteStream)
        {
            int i = 0;
            int index = 0;
            byte length = 0;
            if (byteStream.Length < 6)
                return;
            
            _enable = byteStream[0] == 1 ? true : false;
            _position = byteStream[1] ;

            _step = byteStream[2];
            _length = byteStream[3];
            _address.Clear();
            length = byteStream[4];
            index = 5;
            for (i = 0;  i < (length/AddressItemSize); i++)
            {
                // C# evaluates operands left to right, so the three increments read the low,
                // middle and high bytes in order.
                _address.Add(byteStream[index++]+(byteStream[index++]<<8)+(byteStream[index++]<<16));
            }
            _datas.Clear();
            length = byteStream[index++];
            for (i = 0; i < (length); i++)
            {
                _datas.Add(byteStream[index++]);
            }
          
        }
    }
}
