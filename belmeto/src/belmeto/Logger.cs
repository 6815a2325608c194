using System;
using System.IO;

namespace belmeto
{
    /// <summary>
    /// Appends timestamped lines to log.txt in the working directory.
    /// </summary>
    public class Logger
    {
        private static Logger _instance;
        private readonly object _lock = new object();
        private const string LogFile = "log.txt";

        public static Logger Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new Logger();
                }
                return _instance;
            }
        }

        public void WriteLog(string text, LogType type)
        {
            lock (_lock)
            {
                File.AppendAllText(LogFile, string.Format("{0:yyyy-MM-dd HH:mm:ss} [{1}] {2}{3}", DateTime.Now, type, text, Environment.NewLine));
            }
        }

        public void WriteException(Exception ex)
        {
            WriteLog(ex.ToString(), LogType.Error);
        }
    }
}
