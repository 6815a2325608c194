using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;


namespace belmeto
{
    /// <summary>
    /// Finds a HID device by vendor and product ID through SetupAPI, opens it, and exchanges
    /// reports whose first byte is report ID 0.
    /// </summary>
    public class Usb
    {
        #region private const 

        //***************************************常量定义**********************************//

        SP_DEVINFO_DATA DevInfoData;
        SP_DEVICE_INTERFACE_DATA devInterface_data;
        SP_DEVICE_INTERFACE_DETAIL_DATA devInterfaceDetailData;
        IntPtr hDevInfo;
        HIDD_ATTRIBUTES HIDAttributes;
        HIDP_CAPS devCaps;
        int preparsed_data;
        int myDeviceHandle = -1;
        string device_pathname;
        bool device_myDeviceDetected = false;
        int VID;
        int PID;

        /// <summary>
        /// Pack = 2 makes Marshal.SizeOf return 6 (a 4-byte cbSize plus one 2-byte char). This is
        /// the cbSize that the 32-bit wide-char SetupDiGetDeviceInterfaceDetail expects.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 2)]
        internal struct SP_DEVICE_INTERFACE_DETAIL_DATA
        {
            internal int cbSize;
            internal short DevicePath;
        }

        const UInt32 GENERIC_READ = 0x80000000;
        const UInt32 GENERIC_WRITE = 0x40000000;
        const UInt32 FILE_SHARE_READ = 0x00000001;  // file share for reading
        const UInt32 FILE_SHARE_WRITE = 0x00000002;  // file share for writing
        const Int32 OPEN_EXISTING = 3;


        #endregion private void 

        #region public void 
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="vid"></param>
        /// <param name="pid"></param>
        public Usb(int vid ,int pid)
        {
            //初始化变量
            DevInfoData = new SP_DEVINFO_DATA();//设备信息创建
            DevInfoData.cbSize = Marshal.SizeOf(DevInfoData);

            devInterface_data = new SP_DEVICE_INTERFACE_DATA();//设备创建
            devInterface_data.cbSize = Marshal.SizeOf(devInterface_data);

            devInterfaceDetailData = new SP_DEVICE_INTERFACE_DETAIL_DATA();
            // cbSize is the size of the fixed header only, not of the whole buffer allocated
            // later.
            devInterfaceDetailData.cbSize = Marshal.SizeOf(typeof(SP_DEVICE_INTERFACE_DETAIL_DATA));	//Microsoft Windows XP or later

            HIDAttributes = new HIDD_ATTRIBUTES();
            HIDAttributes.Size = Marshal.SizeOf(HIDAttributes);

            VID = vid;
            PID = pid;
        }

        /// <summary>
        /// 反初始化
        /// </summary>
        public void Destroy()
        {
            try
            {
                Winapi.CloseHandle(myDeviceHandle);
                myDeviceHandle = -1;
            }
            catch (System.Exception)
            {
            }

            Winapi.SetupDiDestroyDeviceInfoList(hDevInfo);
        }

        /// <summary>
        /// Enumerates present HID interfaces and opens each one in turn. On a match it returns with
        /// myDeviceHandle still open on that device; a handle left open by an earlier search is
        /// closed first.
        /// </summary>
        private bool FindTheHid(int VendorID, int ProductID)
        {
            /*
            * Purpose : Lets Windows look for a device with a specific vendorID and productID
            * Accepts : vendorID and productID that the device should have
            * returns : true if the device is attached, false if not attached
            */
            bool deviceFound = false;
            int transferSuccess = 0;
            int Length = 0;
            System.Guid HidGuid = new System.Guid();
            UInt32 n = 0;

            if (myDeviceHandle != -1)
            {
                Winapi.CloseHandle(myDeviceHandle);
                myDeviceHandle = -1;
            }

            //1 获得系统层级标识符  hid guid系统使用的一个标识符，用于识别hid设备（适配器）
            Winapi.HidD_GetHidGuid(ref HidGuid);
          
            //2 获得设备信息集合
            hDevInfo = Winapi.SetupDiGetClassDevs(ref HidGuid, 0, IntPtr.Zero, DIGCF.DIGCF_PRESENT | DIGCF.DIGCF_DEVICEINTERFACE);
          
            while (true)
            {
                //3 获得所有设备的设备结构体
                transferSuccess = Winapi.SetupDiEnumDeviceInterfaces
                (
                hDevInfo,
                 IntPtr.Zero,
                 ref HidGuid,
                n, 
                ref devInterface_data
                );
              
                // Zero means index n is past the last interface.
                if ( transferSuccess == 0 ) break;

                //4 获得设备的大小
                transferSuccess = Winapi.SetupDiGetDeviceInterfaceDetail
                (
                hDevInfo, ref devInterface_data, IntPtr.Zero, 0, ref Length, DevInfoData
                );

                //5 创建一个Buffer，大小是设备结构体的大小
                IntPtr detailDataBuffer = Marshal.AllocHGlobal(Length);
                // Writes cbSize at the head of the buffer, because the API checks it before
                // filling in the path.
                Marshal.StructureToPtr(devInterfaceDetailData, detailDataBuffer, false);

                //6 使用大小获得设备结构体
                transferSuccess = Winapi.SetupDiGetDeviceInterfaceDetail
                (
                    hDevInfo, ref devInterface_data, detailDataBuffer, Length, ref Length, DevInfoData
                );

                //7 检索设备的设备路径名
                IntPtr pDevicePathName = IntPtr.Add(detailDataBuffer, 4);
                device_pathname = Marshal.PtrToStringAuto(pDevicePathName);
                Marshal.FreeHGlobal(detailDataBuffer);

                //8 将检索到的路径名赋给hid设备
                myDeviceHandle = Winapi.CreateFile
                    (device_pathname,//Examples of MyDevicePathName: "\\\\?\\Vid_04d8&Pid_0021"
                    GENERIC_READ | GENERIC_WRITE,//hid设备模式 读写
                    FILE_SHARE_READ | FILE_SHARE_WRITE,//hid设备共享模式 可读可写
                    0,
                    OPEN_EXISTING,//文件设备取此值
                    0,
                    0);

                //9 访问hid设备
                if (myDeviceHandle != -1)
                {
                    //9 如果访问句柄有效
                    //获取hid的id，以判断是不是需要的设备
                    transferSuccess = Winapi.HidD_GetAttributes(myDeviceHandle, ref HIDAttributes);

                    // A nonzero result means the attributes were read.
                    if (transferSuccess > 0)
                    {
                        //10 获得设备属性
                        //找到指定的hid设备
                        if ((HIDAttributes.VendorID == this.VID) 
                            && (HIDAttributes.ProductID == this.PID))
                        {
                            deviceFound = true;
                            // The handle of the matching device is left open.
                            break;
                        }
                    }
                    //关闭未找到的设备的访问句柄
                    Winapi.CloseHandle(myDeviceHandle);
                    myDeviceHandle = -1;
                }

                //迭代所有设备
                n++;
                
            }//while

            // The list is destroyed before returning, and hDevInfo no longer names it.
            Winapi.SetupDiDestroyDeviceInfoList(hDevInfo);
            hDevInfo = IntPtr.Zero;

            return deviceFound;
        }

        /// <summary>
        /// 获得设备大小以发送和发送报文格式
        /// </summary>
        private void GetDeviceCapabilities()
        {
            /*
            * Purpose : Get the device capabilities of the USB device (information from the USB device descriptor)
            * Accepts : nothing
            * Returns : nothing
            */

            /*
             API function: HidD_GetPreparsedData
             Returns: a pointer to a buffer containing the information about the device's capabilities.
             Requires: A handle returned by CreateFile.
            */
            Winapi.HidD_GetPreparsedData(myDeviceHandle, ref preparsed_data);

            /*
            API function: HidP_GetCaps
            Learn the device's capabilities.
            Requires: the pointer to a buffer containing the report descriptor, and a pointer to the
            HIDP_CAPS structure.
            Returns: the members of HIDP_CAPS.
            */
            Winapi.HidP_GetCaps(preparsed_data, ref devCaps);

            /*
            * API call:HidP_GetValueCaps
            Returns: an array of HIDP_VALUE_CAPS structures.
                     Each structure defines the capabilities of one value.
            */
            // The buffer holds the 72-byte HIDP_VALUE_CAPS of every input value, and the count
            // the call writes back goes to a copy, not to devCaps.
            short valueCapsLength = devCaps.NumberInputValueCaps;
            byte[] valueCaps = new byte[valueCapsLength * 72];
            Winapi.HidP_GetValueCaps(HIDP_REPORT_TYPE.HidP_Input, valueCaps, ref valueCapsLength, preparsed_data);
            Winapi.HidD_FreePreparsedData(preparsed_data);

        }

        /// <summary>
        /// HID设备报文格式
        /// </summary>
        public void  WriteReport( byte[] outputReportData)
        {
            /*
            * Purpose : send a report to the device
            * Accepts : outputReportData = the output report to send to the device
            */
            uint BytesWritten = 0;
            int index = 0;

            // A zero length means capabilities were never read, and then nothing is sent.
            if (devCaps.OutputReportByteLength != 0)
            {
                /*
                 * First byte is always zero (report ID) and ignored.
                 */
                byte[] outputReportBuffer = new byte[devCaps.OutputReportByteLength];
                // Byte 0 is report ID 0, so report byte i carries outputReportData[i - 1].
                outputReportBuffer[0] = 0;

                for (int i = 1; i < devCaps.OutputReportByteLength && index < Global.MAX_OUTPUT_DATA_LEN; i++)
                {
                    index = i - 1;// 
                    outputReportBuffer[i] = outputReportData[index];
                }

                Winapi.WriteFile
                    ((IntPtr)myDeviceHandle,//被操作对象的句柄
                    outputReportBuffer,//要写入文件的缓冲区的指针
                    devCaps.OutputReportByteLength,//指向以字节为单位写入要写入的缓冲区的数量的指针
                    ref BytesWritten,//指向用于返回写入的字节数的变量的指针
                    IntPtr.Zero);
            }
        }


        /// <summary>
        ///HID设备读取报文格式为HID设备格式（64byte）,USB数据为63byte+1byte数据长度
        /// </summary>
        public byte[] ReadReport()
        {
            bool success = false;

            // ReadFile is called without overlapped I/O, so it waits until a report arrives.
            byte[] inputReportBuffer = new byte[devCaps.InputReportByteLength];

            // when there's no data, exit immediately, to save time
            if (devCaps.InputReportByteLength > 0)
            {
                uint BytesRead = 0;

                success = Winapi.ReadFile((IntPtr)myDeviceHandle,//被操作对象的句柄
                                                        inputReportBuffer,//要写入文件的缓冲区的指针
                                                        devCaps.InputReportByteLength,//指向以字节为单位写入要写入的缓冲区的数量的指针
                                                        ref BytesRead,//指向用于返回写入的字节数的变量的指针
                                                        IntPtr.Zero);
            }

           
            if (success)
            { 
                // The report ID byte is stripped. For example, a 65-byte input report yields the
                // 64 bytes that UsbCheckProtocol requires. A zero report length leaves success
                // false, so null is returned.
                byte[] reportData =new byte[devCaps.InputReportByteLength-1];
                Array.ConstrainedCopy(inputReportBuffer, 1, reportData, 0, devCaps.InputReportByteLength-1);
                return reportData;
            }
            else
            {
                return null;
            }
        }

        public bool CheckDeviceConnect()
        {
            device_myDeviceDetected = false; // should disconnect by default

            // The assignment inside the condition stores FindTheHid's result in the flag.
            if (device_myDeviceDetected = FindTheHid(this.VID, this.PID))
            {
                this.HIDAttributes.VendorID = 0;
                this.HIDAttributes.ProductID = 0;
            }

            return device_myDeviceDetected;
        }


        /// <summary>
        /// 提供读写设备操作
        /// </summary>
        public void StartUsb()
        {
            // Must follow a successful CheckDeviceConnect. Capabilities are read with the handle
            // from FindTheHid, which is closed before the path is opened again.
            if (device_myDeviceDetected)
            {
                // used in later operations for checking the device.
                GetDeviceCapabilities();

                //* API function: CreateFile */
                //* Purpose: Retrieves a handle to a device. */
                //* Accepts: A device path name returned by SetupDiGetDeviceInterfaceDetail */
                //* The requested access to the device */
                //* The requested sharing mode of the device. */
                //* An optional parameter that isn't used. */
                //* Action to take if file exists or not. */
                //* File attributes and flags. */
                //* Handle to a template file. */

                Winapi.CloseHandle(myDeviceHandle);
                myDeviceHandle = Winapi.CreateFile(device_pathname,//Examples of MyDevicePathName: "\\\\?\\Vid_04d8&Pid_0021"
                        GENERIC_READ | GENERIC_WRITE,//hid设备模式 读写
                        FILE_SHARE_READ | FILE_SHARE_WRITE,//hid设备共享模式 可读可写
                        0,
                        OPEN_EXISTING,//文件设备取此值
                        0,
                        0);
            }
        }

        /// <summary>
        /// data[0] is the count; bytes 1..data[0]-1 are XORed with a random key stored in data[63],
        /// and data[62] holds the byte sum of data[0] and the plain bytes. This needs 64 bytes with
        /// data[0] ≤ 62. For example, count 3, bytes 0x10 0x20 and key 0x5A give checksum 0x33 and
        /// sent bytes 0x4A 0x7A.
        /// </summary>
        public void UsbSetProtocol(ref byte[] data)
        { 
            byte checksum = data[0];
            Random Rseed = new Random();
            // Next(255) yields 0..254, and a key of 0 leaves the payload unchanged. A new
            // clock-seeded Random in each call can repeat the key for calls made close together.
            byte key=(byte)Rseed.Next(255);
            data[63] = key;
            for (byte c = 1; c < data[0]; c++)
            {
                // The checksum is summed before the XOR, so it covers the plain bytes.
                checksum=(byte)( checksum + data[c]);
                data[c] = (byte)(data[c] ^ data[63]);
            }
            data[62] = checksum;
        }

        /// <summary>
        /// Unscrambles in place before comparing, so data is changed even when the check fails. The
        /// count byte data[0] is never scrambled.
        /// </summary>
        public bool UsbCheckProtocol(ref byte[] data)
        {
            if (data.Length != 64)
            {
                return false;
            }

            byte checksum = data[0];
            // A count of 0 or 1 means no payload, and the checksum must then equal data[0].
            for (byte c = 1; c < data[0]; c++)
            {
                data[c] = (byte)(data[c] ^ data[63]);
                checksum += data[c];
            }
            if (checksum == data[62])
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        #endregion public void 
    }

}
