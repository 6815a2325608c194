/*
 * Declares the cdecl entry points of the native SqlciperDll.dll library that SQLiteHelper uses:
 * connect with a path and a passcode passed as ANSI string pointers, run a query that returns a
 * QureyResult, free that result, and close the connection.
 */
using System;
using System.Runtime.InteropServices;

namespace belmeto
{
    /// <summary>
    /// Field order and types must match the native struct. SQLiteHelper reads pResult as an array
    /// of string pointers, with the header row first.
    /// </summary>
    public struct QureyResult
    {
        public Int32 nRow;      //行数
        public Int32 nColumn;   //列数
        public IntPtr pResult;  //查询结果
    }
    public class NativeMethod
    {
        [DllImport(@"SqlciperDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern QureyResult sqlite_query(IntPtr sql);
        
        [DllImport(@"SqlciperDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void sqlite_free(QureyResult result);

        [DllImport(@"SqlciperDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int sqlite_connect(IntPtr dbPath, IntPtr dbPasscode);

        [DllImport(@"SqlciperDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void sqlite_close();

    }
}
