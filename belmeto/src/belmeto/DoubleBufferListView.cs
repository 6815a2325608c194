/*
 * A ListView subclass whose constructor turns on buffered painting, so redrawing its rows flickers
 * less.
 */
using System.Windows.Forms;

namespace belmeto
{
    /// <summary>
    /// 这是重写后的ListView控件，命名为DoubleBufferListView
    /// </summary>
    public class DoubleBufferListView : ListView
    {
        public DoubleBufferListView()
        {
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint, true);
            UpdateStyles();
        }
    }
}
