// Small stand-in for the maker's CMS.Forms hex view library, which is not served.
// Only the members belmeto's hex window uses.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace CMS.Forms
{
    /// <summary>
    /// Hex view over a DynamicByteProvider: an address column, BytesPerLine bytes per line and an
    /// optional ASCII column, with scroll bars. A click or the arrow keys move the caret, Shift
    /// extends the selection, and with ReadOnly off typed hex digits overwrite the caret byte,
    /// high nibble first. Marked positions are drawn in red.
    /// </summary>
    public class HexBox : Control
    {
        private DynamicByteProvider _provider;
        private int _bytesPerLine = 16;
        private bool _readOnly;
        private bool _stringViewVisible = true;
        private HashSet<long> _marks = new HashSet<long>();
        private long _caret;
        private long _anchor;
        private bool _lowNibble;
        private float _charWidth;
        private int _rowHeight;
        private readonly VScrollBar _vScroll = new VScrollBar();
        private readonly HScrollBar _hScroll = new HScrollBar();

        public HexBox()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
            BackColor = SystemColors.Window;
            _vScroll.TabStop = _hScroll.TabStop = false;
            _vScroll.ValueChanged += (s, e) => Invalidate();
            _hScroll.ValueChanged += (s, e) => Invalidate();
            Controls.Add(_vScroll);
            Controls.Add(_hScroll);
            Font = new Font(FontFamily.GenericMonospace, 9F);
            UpdateMetrics();
        }

        public DynamicByteProvider ByteProvider
        {
            get { return _provider; }
            set
            {
                _provider = value;
                _marks.Clear();
                _caret = _anchor = 0;
                _lowNibble = false;
                _vScroll.Value = _hScroll.Value = 0;
                UpdateScrollBars();
                Invalidate();
            }
        }

        public int BytesPerLine
        {
            get { return _bytesPerLine; }
            set
            {
                _bytesPerLine = Math.Max(1, value);
                UpdateScrollBars();
                EnsureCaretVisible();
                Invalidate();
            }
        }

        public bool ReadOnly
        {
            get { return _readOnly; }
            set { _readOnly = value; Invalidate(); }
        }

        public bool StringViewVisible
        {
            get { return _stringViewVisible; }
            set { _stringViewVisible = value; UpdateScrollBars(); Invalidate(); }
        }

        /// <summary>Replaces the marked byte positions; a new ByteProvider clears them.</summary>
        public void MarkPositions(IEnumerable<long> positions)
        {
            _marks = new HashSet<long>(positions);
            Invalidate();
        }

        private long Length
        {
            get { return _provider == null ? 0 : _provider.Length; }
        }

        private int ViewWidth
        {
            get { return Math.Max(0, ClientSize.Width - _vScroll.Width); }
        }

        private int ViewHeight
        {
            get { return Math.Max(0, ClientSize.Height - _hScroll.Height); }
        }

        private int VisibleLines
        {
            get { return Math.Max(1, ViewHeight / _rowHeight); }
        }

        private int AddressDigits
        {
            get { return Math.Max(4, Math.Max(0, Length - 1).ToString("X").Length); }
        }

        private float HexX
        {
            get { return 4 + (AddressDigits + 2) * _charWidth; }
        }

        private float AsciiX
        {
            get { return HexX + (_bytesPerLine * 3 + 1) * _charWidth; }
        }

        private int ContentWidth
        {
            get { return (int)(_stringViewVisible ? AsciiX + _bytesPerLine * _charWidth : HexX + _bytesPerLine * 3 * _charWidth) + 4; }
        }

        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            UpdateMetrics();
        }

        private void UpdateMetrics()
        {
            using (Bitmap bmp = new Bitmap(1, 1))
            using (Graphics g = Graphics.FromImage(bmp))
            {
                _charWidth = g.MeasureString(new string('0', 16), Font, PointF.Empty, StringFormat.GenericTypographic).Width / 16f;
            }
            _rowHeight = Font.Height + 2;
            UpdateScrollBars();
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            UpdateScrollBars();
        }

        private void UpdateScrollBars()
        {
            _vScroll.SetBounds(ViewWidth, 0, _vScroll.Width, ViewHeight);
            _hScroll.SetBounds(0, ViewHeight, ViewWidth, _hScroll.Height);

            int lines = (int)((Length + _bytesPerLine - 1) / _bytesPerLine);
            _vScroll.Maximum = Math.Max(0, lines - 1);
            _vScroll.LargeChange = VisibleLines;
            _vScroll.Enabled = lines > VisibleLines;
            _vScroll.Value = Math.Min(_vScroll.Value, Math.Max(0, lines - VisibleLines));

            _hScroll.Maximum = ContentWidth - 1;
            _hScroll.LargeChange = Math.Max(1, ViewWidth);
            _hScroll.SmallChange = Math.Max(1, (int)_charWidth);
            _hScroll.Enabled = ContentWidth > ViewWidth;
            _hScroll.Value = Math.Min(_hScroll.Value, Math.Max(0, ContentWidth - ViewWidth));
        }

        private void ScrollTo(ScrollBar bar, int value, int count)
        {
            bar.Value = Math.Max(0, Math.Min(value, bar.Maximum + 1 - count));
        }

        private void EnsureCaretVisible()
        {
            if (Length == 0)
            {
                return;
            }
            int line = (int)(_caret / _bytesPerLine);
            if (line < _vScroll.Value)
            {
                ScrollTo(_vScroll, line, VisibleLines);
            }
            else if (line >= _vScroll.Value + VisibleLines)
            {
                ScrollTo(_vScroll, line - VisibleLines + 1, VisibleLines);
            }
            int x = (int)(HexX + (_caret % _bytesPerLine) * 3 * _charWidth);
            int w = (int)(3 * _charWidth);
            if (x < _hScroll.Value)
            {
                ScrollTo(_hScroll, x - w, ViewWidth);
            }
            else if (x + w > _hScroll.Value + ViewWidth)
            {
                ScrollTo(_hScroll, x + w - ViewWidth, ViewWidth);
            }
        }

        private void MoveCaret(long pos, bool extend)
        {
            _caret = Math.Max(0, Math.Min(Length - 1, pos));
            if (!extend)
            {
                _anchor = _caret;
            }
            _lowNibble = false;
            EnsureCaretVisible();
            Invalidate();
        }

        /// <summary>The byte under a point in the hex or ASCII column, or -1 when there is none.</summary>
        private long ByteAt(Point p)
        {
            if (Length == 0)
            {
                return -1;
            }
            float x = p.X + _hScroll.Value;
            int col = (int)(_stringViewVisible && x >= AsciiX ? (x - AsciiX) / _charWidth : (x - HexX) / (3 * _charWidth));
            col = Math.Max(0, Math.Min(_bytesPerLine - 1, col));
            long line = _vScroll.Value + Math.Max(0, p.Y) / _rowHeight;
            return Math.Min(Length - 1, line * _bytesPerLine + col);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            Focus();
            long pos = ByteAt(e.Location);
            if (e.Button == MouseButtons.Left && pos >= 0)
            {
                MoveCaret(pos, (ModifierKeys & Keys.Shift) != 0);
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            long pos = ByteAt(e.Location);
            if (e.Button == MouseButtons.Left && pos >= 0 && pos != _caret)
            {
                MoveCaret(pos, true);
            }
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            ScrollTo(_vScroll, _vScroll.Value - e.Delta / 120 * 3, VisibleLines);
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            Invalidate();
        }

        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
            Invalidate();
        }

        protected override bool IsInputKey(Keys keyData)
        {
            switch (keyData & Keys.KeyCode)
            {
                case Keys.Left: case Keys.Right: case Keys.Up: case Keys.Down:
                case Keys.PageUp: case Keys.PageDown: case Keys.Home: case Keys.End:
                    return true;
            }
            return base.IsInputKey(keyData);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (Length == 0)
            {
                return;
            }
            long pos = _caret;
            long page = (long)_bytesPerLine * VisibleLines;
            switch (e.KeyCode)
            {
                case Keys.Left: pos--; break;
                case Keys.Right: pos++; break;
                case Keys.Up: pos -= _bytesPerLine; break;
                case Keys.Down: pos += _bytesPerLine; break;
                case Keys.PageUp: pos -= page; break;
                case Keys.PageDown: pos += page; break;
                case Keys.Home: pos = e.Control ? 0 : pos - pos % _bytesPerLine; break;
                case Keys.End: pos = e.Control ? Length - 1 : pos - pos % _bytesPerLine + _bytesPerLine - 1; break;
                default: return;
            }
            MoveCaret(pos, e.Shift);
            e.Handled = true;
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            base.OnKeyPress(e);
            if (_readOnly || Length == 0 || !Uri.IsHexDigit(e.KeyChar))
            {
                return;
            }
            int digit = Uri.FromHex(e.KeyChar);
            byte value = _provider.ReadByte(_caret);
            value = _lowNibble ? (byte)((value & 0xF0) | digit) : (byte)((value & 0x0F) | (digit << 4));
            _provider.WriteByte(_caret, value);
            if (_lowNibble)
            {
                MoveCaret(_caret + 1, false);
            }
            else
            {
                _lowNibble = true;
                _anchor = _caret;
                Invalidate();
            }
            e.Handled = true;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            g.Clear(BackColor);
            if (Length == 0)
            {
                return;
            }
            g.SetClip(new Rectangle(0, 0, ViewWidth, ViewHeight));
            StringFormat sf = StringFormat.GenericTypographic;
            float left = -_hScroll.Value;
            float cellWidth = 2 * _charWidth;
            long selStart = Math.Min(_anchor, _caret), selEnd = Math.Max(_anchor, _caret);
            Brush selBrush = Focused ? SystemBrushes.Highlight : SystemBrushes.ControlDark;
            string addressFormat = "X" + AddressDigits;
            using (Brush foreBrush = new SolidBrush(ForeColor))
            {
                for (int row = 0; row <= VisibleLines; row++)
                {
                    long start = (_vScroll.Value + row) * (long)_bytesPerLine;
                    if (start >= Length)
                    {
                        break;
                    }
                    float y = row * _rowHeight + 1;
                    g.DrawString(start.ToString(addressFormat), Font, Brushes.Gray, left + 4, y, sf);
                    for (int i = 0; i < _bytesPerLine && start + i < Length; i++)
                    {
                        long pos = start + i;
                        byte value = _provider.ReadByte(pos);
                        bool selected = pos >= selStart && pos <= selEnd;
                        Brush brush = selected ? SystemBrushes.HighlightText : _marks.Contains(pos) ? Brushes.Red : foreBrush;
                        float hx = left + HexX + i * 3 * _charWidth;
                        float ax = left + AsciiX + i * _charWidth;
                        if (selected)
                        {
                            g.FillRectangle(selBrush, hx, y - 1, cellWidth, _rowHeight);
                            if (_stringViewVisible)
                            {
                                g.FillRectangle(selBrush, ax, y - 1, _charWidth, _rowHeight);
                            }
                        }
                        g.DrawString(value.ToString("X2"), Font, brush, hx, y, sf);
                        if (_stringViewVisible)
                        {
                            g.DrawString(value >= 0x20 && value < 0x7F ? ((char)value).ToString() : ".", Font, brush, ax, y, sf);
                        }
                    }
                }
                // With editing on, a bar before the nibble that the next digit replaces.
                long caretRow = _caret / _bytesPerLine - _vScroll.Value;
                if (!_readOnly && Focused && caretRow >= 0 && caretRow <= VisibleLines)
                {
                    float cx = left + HexX + (_caret % _bytesPerLine) * 3 * _charWidth + (_lowNibble ? _charWidth : 0);
                    g.FillRectangle(foreBrush, cx, caretRow * _rowHeight, 2, _rowHeight);
                }
            }
        }
    }
}
