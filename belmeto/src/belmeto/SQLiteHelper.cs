/*
 * Wraps the native library as a shared instance that is created on first use. The constructor
 * connects once to .\data\database.db. SQLiteExe runs one statement and keeps its results by
 * column: ColumnNames[i] names column i, and QueryResult[i][row] holds its text.
 * Mcu.GetMcuBaseInfo reads results this way.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace belmeto
{
    public class SQLiteHelper
    {
        private bool _isDbConnected;
        private IntPtr _dbPasscodePtr;
        private IntPtr _dbPathPtr;
        private List<string> _columnNames = new List<string>();     //列名
        private Dictionary<int, List<string>> _queryResult = new Dictionary<int, List<string>>();   //结果集
        public static SQLiteHelper _instance;

        public static SQLiteHelper Instance
        {
            get
            {
                if(_instance == null)
                {
                    _instance = new SQLiteHelper();
                }
                return _instance;
            }
        }

        public List<string> ColumnNames { get { return _columnNames; } }
        public Dictionary<int, List<string>> QueryResult { get { return _queryResult; } }

        public SQLiteHelper()
        {
            // The path and passcode are copied to unmanaged ANSI memory held in fields. A return
            // value of 1 counts as connected. Any other value shows a message, but the object is
            // still created.
            _dbPathPtr = Marshal.StringToHGlobalAnsi(@".\data\database.db");
            _dbPasscodePtr = Marshal.StringToHGlobalAnsi(@"DB_PASSCODE_PLACEHOLDER");
            int ret = NativeMethod.sqlite_connect(_dbPathPtr, _dbPasscodePtr);

             _isDbConnected = (ret == 1);
             if (!_isDbConnected)
             {
                 Global.ShowMessage(Writer.WriterStrings.DatabaseConnectedFail);
             }
        }

        public bool SQLiteExe(string sql)
        {
            bool hasRows = false;
            IntPtr sqlPtr = Marshal.StringToHGlobalAnsi(sql);
            QureyResult nativeResult = NativeMethod.sqlite_query(sqlPtr);
            // The query text is freed as soon as sqlite_query returns.
            Marshal.FreeHGlobal(sqlPtr);
            // A result with no rows returns false and leaves the previous ColumnNames and
            // QueryResult in place.
            if (nativeResult.nRow > 0 && nativeResult.nColumn > 0)
            {
                // One extra row holds the column names. For example, 2 rows and 3 columns give 9
                // pointers: 3 names followed by the values row by row. The inner k loop deals each
                // row's values out to the columns.
                int cellCount = (nativeResult.nRow + 1) * nativeResult.nColumn;
                IntPtr[] cellPtrs = new IntPtr[cellCount];
                Marshal.Copy(nativeResult.pResult, cellPtrs, 0, cellCount);
                _queryResult.Clear();
                _columnNames.Clear();
                int i;
                for (i = 0; i < nativeResult.nColumn; i++)    //添加字典键值、列名
                {
                    _queryResult.Add(i, new List<string>());
                    _columnNames.Add(Marshal.PtrToStringAnsi(cellPtrs[i]));
                }
                for (int j = nativeResult.nColumn; j < cellCount; )
                {
                    for (int k = 0; k < nativeResult.nColumn; k++)
                    {
                        _queryResult[k].Add(Marshal.PtrToStringAnsi(cellPtrs[j++]));
                    }
                }
                hasRows = true;
            }
            // Called in every case, after all strings have been copied into managed memory.
            NativeMethod.sqlite_free(nativeResult);
            return hasRows;
        }
    }
}
