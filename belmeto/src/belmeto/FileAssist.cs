/*
 * Reads and writes INI-style settings files and lists files in folders, all through static
 * methods. Section and key-name lists, single values and writes go through the Win32 profile
 * functions. These are imported without a CharSet, so the ANSI entry points are bound and text
 * arrives as bytes in the system code page. GetAllKey, GetAllKeyValues and GetKeyValuePairs
 * instead read the file line by line with the same default ANSI encoding. Methods that return
 * lists fill a collection the caller supplies: the line readers clear it first, while the
 * profile-API readers only append to it. The line readers log read errors through Logger and
 * swallow them, and FileIsExist logs a missing path the same way.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.IO;
using System.Collections.Generic;

namespace belmeto {
    public class FileAssist
    {
        /// <summary>
        /// Documented Win32 behaviour applies to the arguments: a null key removes the whole
        /// section, and a null val removes just that key.
        /// </summary>
        [DllImport("kernel32")] 
        private static extern int WritePrivateProfileString(string section,string key, string val, string filepath); 
        /// <summary>
        /// Returns the number of bytes copied, not counting the final zero. With a null section it
        /// lists every section name, and with a null key every key name of the section, each name
        /// ending in a zero byte.
        /// </summary>
        [DllImport("kernel32")] 
        private static extern int GetPrivateProfileString(string section,	string key, string def, byte[] retVal, int size, string filePath); 
        
        
        public FileAssist() { }

        /// <summary>
        /// 判断文件是否存在
        /// </summary>
        /// <param name="filePath">文件的路径</param>
        /// <returns></returns>
        public static bool FileIsExist(string filePath)
        {
            bool exists = true;
            // The missing path is logged at error level before false is returned, so callers such
            // as SetKeyValue need not log it themselves.
            if (!File.Exists(filePath))
            {
                exists = false;
                string errInfo = filePath + " not exist!";
                Logger.Instance.WriteLog(errInfo, LogType.Error);
            }
            return exists;
        }

        /// <summary>
        /// 查找及读取某章节下的所有项
        /// </summary>
        /// <param name="section"></param>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public static void GetAllKey(string section, string filePath,List<string> keyList)
        {
            try
            {
                using (StreamReader sr = new StreamReader(filePath, Encoding.Default))
                {
                    bool found = false;
                    int index = 0;
                    // The list is cleared only once the file has opened. It stays empty if the
                    // section is absent and keeps the lines already read if reading throws later.
                    keyList.Clear();
                    while (sr.Peek() >= 0)
                    {
                        string line = sr.ReadLine();
                        // Everything from the first ';' on is treated as a comment, even a ';'
                        // that sits inside a value.
                        index = line.IndexOf(';');
                        if (index >= 0)
                        {
                            line = line.Substring(0, index);
                        }
                        line = line.Trim();
                        // Headers are tested after trimming, and the bracketed name must equal
                        // section exactly, case included. Any other header turns collection off,
                        // so a section written twice contributes both of its parts.
                        if (line.StartsWith("[") && line.EndsWith("]"))
                        {
                            if (section.Equals(line.Substring(1, line.Length - 2)))
                            {
                                found = true;
                            }
                            else
                            {
                                found = false;
                            }
                        }
                        else
                        {
                            // The whole line is collected, not just its key. For section Main, the
                            // lines "speed=5 ; fast", "*x" and "" add only "speed=5", because
                            // empty lines and lines starting with '*' are skipped.
                            if (found && (line.Length != 0) && (!line.StartsWith("*")))
                            {
                                keyList.Add(line);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                string info = "The process failed: " + ex.Message;
                Logger.Instance.WriteLog(info, LogType.Error);

            }
        }

        /// <summary>
        /// 查找及读取某章节下的所有KEY
        /// </summary>
        /// <param name="section"></param>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public static void GetAllKeyNames(string section, string filePath,List<string> keyList)
        {
            int length = 0;
            int m = 0;
            byte[] buffer = new byte[2048];
            
            // GetUpperBound(0) is 2047, so the API is offered 2047 bytes and truncates a name list
            // that needs more.
            length = GetPrivateProfileString(section, null, null, buffer, buffer.GetUpperBound(0), filePath);
            // keyList is never cleared, so names are appended to whatever it already holds. A
            // length of zero, from a missing file or section, adds nothing.
            if (length > 0)
            {
                m = 0;
                int n = 0;
                // Splits the buffer on each zero byte. Text after the last zero within length is not
                // added.
                for (m = 0; m < length; m++)
                {
                    if (buffer[m] == 0)
                    {
                        // n marks where the current name starts. Example: a buffer holding
                        // "a\0b\0" with length 4 yields "a" and then "b".
                        string keyName = Encoding.Default.GetString(buffer, n, m - n).Trim();
                        n = m + 1;
                        if (keyName != "")
                            keyList.Add(keyName);
                    }
                }
            }
        }

        /// <summary>
        /// 查找及读取某章节下的所有KEY的值
        /// </summary>
        /// <param name="section"></param>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public static void GetAllKeyValues(string section, string filePath, List<string> valueList)
        {
            try
            {
                using (StreamReader sr = new StreamReader(filePath, Encoding.Default))
                {
                    bool found = false;
                    valueList.Clear();
                    while (sr.Peek() >= 0)
                    {
                        string line = sr.ReadLine();
                        // A header is recognised after trimming, but the compared name is cut from
                        // the untrimmed line. Only a header with no surrounding spaces, such as
                        // "[Main]", can therefore match.
                        if (line.Trim().StartsWith("[") && line.Trim().EndsWith("]"))
                        {
                            if (section == line.Substring(1, line.Length - 2))
                            {
                                found = true;
                            }
                            else
                            {
                                found = false;
                            }
                        }
                        else
                        {
                            // Here only a ';' in the first column marks a comment, and values keep
                            // their spaces and any trailing comment. For "speed= 5 ;x" the stored
                            // value is " 5 ;x".
                            if (found && (line.Length != 0) && (line[0] != ';'))
                            {
                                // The value is all that follows the first '='; a line without one
                                // holds no value.
                                string[] sList = line.Split(new char[] { '=' }, 2);
                                if (sList.Length == 2)
                                    valueList.Add(sList[1]);
                            }

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Values read before the exception stay in the list.
                Logger.Instance.WriteException(ex);
            }
        }
        
        /// <summary>
        /// 查找及读取所有章节
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public static void GetAllSections(string filePath,List<string> sectionList)
        {
            int length = 0;
            byte[] buffer = new byte[1024];
            
            // Parsing works as in GetAllKeyNames, but the buffer is 1024 bytes with 1023 offered.
            // sectionList is appended to, not cleared.
            length = GetPrivateProfileString(null, null, null, buffer, buffer.GetUpperBound(0), filePath);
            if (length > 0)
            {
                int m = 0;
                int n = 0;
                for (m = 0; m < length; m++)
                {
                    if (buffer[m] == 0)
                    {
                        string s = Encoding.Default.GetString(buffer, n, m - n).Trim();
                        n = m + 1;
                        if (s != "")
                            sectionList.Add(s);
                    }
                }
            }
        }

        /// <summary>
        /// 读取某章节下某KEY关键字的对应值
        /// </summary>
        /// <param name="section"></param>
        /// <param name="key"></param>
        /// <param name="path"></param>
        /// <returns></returns>
        public static string GetKeyValue(string section, string key, string filePath)
        {
            int length = 0;
            byte[] buffer = new byte[128];
            
            // The 128-byte buffer with 127 bytes offered limits the value length. A missing key,
            // section or file returns the null default, which reads as length 0 and becomes an
            // empty string.
            length = GetPrivateProfileString(section, key, null, buffer, buffer.GetUpperBound(0), filePath);

            if (length == 0)
            {
                return string.Empty;
            }
            // Only the reported length is decoded, so the terminator and leftover bytes are left
            // out. Code page 0 selects the system default ANSI page.
            return Encoding.GetEncoding(0).GetString(buffer, 0, length).Trim();
        }

        /// <summary>
        /// 读取某章节下所有KEY及其对应值
        /// </summary>
        /// <param name="section"></param>
        /// <param name="filePath"></param>
        /// <param name="kvp"></param>
        /// <returns></returns>
        public static void GetKeyValuePairs(string section, string filePath, Dictionary<string,string> kvp)
        {
            try
            {
                using (StreamReader sr = new StreamReader(filePath, Encoding.Default))
                {
                    bool found = false;
                    kvp.Clear();
                    while (sr.Peek() >= 0)
                    {
                        string line = sr.ReadLine();
                        if (line.Trim().StartsWith("[") && line.Trim().EndsWith("]"))
                        {
                            // Headers before the wanted section are passed over. After it, the
                            // first header with a different name ends the scan.
                            if (section == line.Substring(1, line.Length - 2))
                            {
                                found = true;
                                continue;
                            }
                            else if (found)
                                break;
                        }
                        else if (found)
                        {
                            if (line.Length > 0)
                            {
                                if (line[0] == ';')
                                    continue;
                                else
                                {
                                    // Key and value are kept as written, spaces included: "a = 1"
                                    // stores key "a " and value " 1".
                                    string[] sList = line.Split(new char[] { '=' }, 2);
                                    // A line without '=' is skipped. A duplicate key throws; the
                                    // catch then logs it and keeps the pairs already added.
                                    if (sList.Length == 2)
                                        kvp.Add(sList[0], sList[1]);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.WriteException(ex);
            }
        }
        
        /// <summary>
        /// 设置某章节下某KEY关键字的对应值
        /// </summary>
        /// <param name="section"></param>
        /// <param name="key"></param>
        /// <param name="keyValue"></param>
        /// <param name="path"></param>
        public static void SetKeyValue(string section, string key, string keyValue, string filePath)
        {
            // WritePrivateProfileString would create a missing file. With this check, a missing
            // path is only logged and nothing is written.
            if (!FileIsExist(filePath))
                return;

            // The API's return value is ignored, so a failed write is not reported to the caller.
            WritePrivateProfileString(section, key, keyValue, filePath);
        }

        /// <summary>
        /// 查找目标文件夹下的指定文件类型的文件名
        /// </summary>
        /// <param name="directory">需要查找的目标文件夹位置</param>
        /// <param name="pattern">文件名模式，如*.txt</param>
        /// <param name="iterative">是否查找子文件夹</param>
        /// <returns></returns>
        public static List<string> SearchDirectory(string directory, string pattern, bool iterative)
        {
            List<string> fileList = new List<string>();
            // Directory.GetFiles returns full paths. It throws if the directory does not exist,
            // and that exception reaches the caller.
            fileList.AddRange(Directory.GetFiles(directory, pattern,iterative ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly));
            return fileList;
        }

        /// <summary>
        /// 查找目标文件夹下的指定文件类型的文件名
        /// </summary>
        /// <param name="directory">需要查找的目标文件夹位置</param>
        /// <param name="fileMask">文件类型掩码，如*.txt样式</param>
        /// <returns></returns>
        public static List<string> SearchDirectory(string directory, string fileMask)
        {
            // This two-argument form always includes subfolders.
            return SearchDirectory(directory, fileMask, true);
        }
    }
}
