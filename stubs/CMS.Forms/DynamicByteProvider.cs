// Small stand-in for the maker's CMS.Forms hex view library, which is not served.
// Only the members belmeto and its hex window use.
using System;
using System.Collections.Generic;

namespace CMS.Forms
{
    /// <summary>
    /// Byte source for HexBox over the very list it is given: reads and writes go to that list.
    /// HasChanges tells whether bytes were written since the last ApplyChanges.
    /// </summary>
    public class DynamicByteProvider
    {
        private readonly List<byte> _bytes;
        private bool _hasChanges;

        public event EventHandler Changed;

        public DynamicByteProvider(List<byte> bytes)
        {
            _bytes = bytes;
        }

        public long Length
        {
            get { return _bytes.Count; }
        }

        public byte ReadByte(long index)
        {
            return _bytes[(int)index];
        }

        public void WriteByte(long index, byte value)
        {
            _bytes[(int)index] = value;
            _hasChanges = true;
            if (Changed != null)
            {
                Changed(this, EventArgs.Empty);
            }
        }

        public bool HasChanges()
        {
            return _hasChanges;
        }

        public void ApplyChanges()
        {
            _hasChanges = false;
        }
    }
}
