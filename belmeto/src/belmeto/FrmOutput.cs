using System;
using System.Drawing;
using WeifenLuo.WinFormsUI.Docking;

namespace belmeto
{
    /// <summary>
    /// The output log window: one coloured line per message.
    /// </summary>
    public partial class FrmOutput : DockContent
    {
        private static FrmOutput _instance = null;
        /// <summary>
        /// Created on first access; closing only hides it.
        /// </summary>
        public static FrmOutput Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new FrmOutput();
                }
                return _instance;
            }
        }

        public FrmOutput()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Appends the text in the colour and scrolls to it. Callable from any thread.
        /// </summary>
        public void LogAppend(string text, Color color)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new Action<string, Color>(LogAppend), text, color);
                return;
            }
            this.rtbLog.SelectionStart = this.rtbLog.TextLength;
            this.rtbLog.SelectionColor = color;
            this.rtbLog.AppendText(text.EndsWith("\n") ? text : text + Environment.NewLine);
            this.rtbLog.ScrollToCaret();
        }

        public void ClearLog()
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new Action(ClearLog));
                return;
            }
            this.rtbLog.Clear();
        }
    }
}
