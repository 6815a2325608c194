using System;
using System.IO;
using System.Windows.Forms;

namespace belmeto
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            // A lock on this file, held while the program runs, keeps a second instance out.
            using (FileStream instanceLock = new FileStream(Path.Combine(Path.GetTempPath(), "belmeto.lock"), FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite))
            {
                ResourceService.Instance.LoadLanguageResources();
                try
                {
                    instanceLock.Lock(0, 1);
                }
                catch (IOException)
                {
                    MessageBox.Show(Writer.WriterStrings.ProgramIsAlreadyRunning);
                    return;
                }
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                Global.Initialize();
                Application.ThreadException += (sender, e) => Global.ShowError(e.Exception);
                Application.Run(new FrmMain());
            }
        }
    }
}
