using System;
using System.Threading;
using System.Windows.Forms;

namespace belmeto
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            bool createdNew;
            using (Mutex mutex = new Mutex(true, "belmeto.single.instance", out createdNew))
            {
                ResourceService.Instance.LoadLanguageResources();
                if (!createdNew)
                {
                    MessageBox.Show(Writer.WriterStrings.ProgramIsAlreadyRunning);
                    return;
                }
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                Global.Initialize();
                Application.Run(new FrmMain());
            }
        }
    }
}
