namespace TALDAREN.USBHid.Core
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// Entry points of hidapi.dll, called with the C calling convention.
    /// </summary>
    internal class NativeMethods
    {
        [DllImport("hidapi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int hid_init();

        [DllImport("hidapi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int hid_exit();

        /// <summary>
        /// Returns zero when the device with these IDs was opened.
        /// </summary>
        [DllImport("hidapi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int OpenHid(ushort vendor_id, ushort product_id);

        //output
        [DllImport("hidapi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int WriteHid(byte[] data, uint length);

        //input
        [DllImport("hidapi.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int ReadHid(byte[] data, uint length);

        /// <summary>
        /// Nonzero asks for reads that return without waiting for input.
        /// </summary>
        [DllImport("hidapi.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int SetNonblockingHid(int nonblock);

        /// <summary>
        /// Returns zero when the device with these IDs is attached.
        /// </summary>
        [DllImport("hidapi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int IsConnected(ushort vendor_id, ushort product_id);

        /// <summary>
        /// Takes no handle, so at most one device is open at a time.
        /// </summary>
        [DllImport("hidapi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void CloseHid();

    }
}
