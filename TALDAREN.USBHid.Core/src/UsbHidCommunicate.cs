using System.Timers;
using System;

namespace TALDAREN.USBHid.Core
{
    public class UsbHidCommunicate : IDisposable
    {
        private System.Timers.Timer _devConnectTimer;
         
        /// <summary>
        /// Output length is one byte more than input length.
        /// </summary>
        public static readonly byte MAX_OUTPUT_DATA_LEN = 65;
        public static readonly byte MAX_INPUT_DATA_LEN = 64;
        public static readonly byte MAX_SEND_DATA_LEN = 56;

        public ushort VID;
        public ushort PID;

        /// <summary>
        /// Raised from a thread-pool thread on every timer tick, not from the UI thread.
        /// </summary>
        public event DelegateCollection.GetDeviceConnectStatus GetDeviceConnectStatus;

        public UsbHidCommunicate()
        {
            NativeMethods.hid_init();
        }

        public UsbHidCommunicate(ushort vid,ushort pid)
        {
            VID = vid;
            PID = pid;
            NativeMethods.hid_init();
        }
        /// <summary>
        /// Polls attachment every 500 ms until disposed; each call adds another timer.
        /// </summary>
        public void SetDeviceConnetcTimer()
        {
            _devConnectTimer = new System.Timers.Timer();
            _devConnectTimer.Interval = 500.0;
            _devConnectTimer.Elapsed += OnIsDeviceConnected;
            _devConnectTimer.AutoReset = true;
            _devConnectTimer.Enabled = true;
        }
        
        private void OnIsDeviceConnected(object source, ElapsedEventArgs e)
        {
            if (NativeMethods.IsConnected(VID,PID) == 0)
                this.OnGetDeviceConnectStatus(true);
            else
                this.OnGetDeviceConnectStatus(false);
        }
        
        /// <summary>
        /// Needs an already opened device; returns null when either transfer is short.
        /// </summary>
        public byte[] Communicate(byte[] output)
        {
            // The output array must hold at least 65 bytes.
            if (NativeMethods.WriteHid(output, MAX_OUTPUT_DATA_LEN) != MAX_OUTPUT_DATA_LEN) return null;
            byte[] ret = new byte[MAX_INPUT_DATA_LEN];
            if (NativeMethods.ReadHid(ret, MAX_INPUT_DATA_LEN) != MAX_INPUT_DATA_LEN) return null;
            return ret;
            
        }

        /// <summary>
        /// Reopens the device before every exchange; input must hold at least 64 bytes.
        /// </summary>
        public bool Communicate(byte[] output, byte[] input)
        {
            if (!ConnectDevice()) return false;
            if (NativeMethods.WriteHid(output, MAX_OUTPUT_DATA_LEN) != MAX_OUTPUT_DATA_LEN) return false;
            if (NativeMethods.ReadHid(input, MAX_INPUT_DATA_LEN) != MAX_INPUT_DATA_LEN) return false;
            return true;
        }

        public int Write(byte [] datas)
        {
            return NativeMethods.WriteHid(datas, MAX_OUTPUT_DATA_LEN);
        }

        public int Read(ref byte[] datas)
        {
            
            return NativeMethods.ReadHid(datas, MAX_INPUT_DATA_LEN);
        }

        public bool ConnectDevice()
        {
            if (NativeMethods.OpenHid(VID,PID) != 0) return false;
            return true;
        }

        public static bool IsConnected(ushort vid, ushort pid)
        {
            if (NativeMethods.IsConnected(vid, pid) == 0)
                return true;
            return false;
        }


        public void Dispose()
        {
            if (_devConnectTimer != null)
                _devConnectTimer.Dispose();
            NativeMethods.hid_exit();
            NativeMethods.CloseHid();
        }

        private void OnGetDeviceConnectStatus(bool status)
        {
            if (GetDeviceConnectStatus != null)
            {
                GetDeviceConnectStatus(status);
            }
        }

        /// <summary>
        /// In place, XORs bytes 1 to input[0]-1 with byte 63 and sums them with byte 0; the low
        /// byte must equal byte 62.
        /// </summary>
        private bool VerifyCheckSum(ref byte [] input)
        {
            int checksum =input[0];
            
            for(int i=1;i<input[0];i++)
            {
               input[i]=(byte)(input[i]^input[63]);
               checksum+=input[i];
           }
           // Keeps the sum mod 256, e.g. 0x1F3 becomes 0xF3.
           checksum&=0xff;
           if(checksum!=input[62])
           {
               return false;
           }
            return true;
        }
    }



}
