using System;
using System.Threading;
using TALDAREN.USBHid.Core;

// Example: asks the writer (VID 0x1209, PID 0x0010) for its version, then watches attachment.
class Program
{
    const ushort Vid = 0x1209, Pid = 0x0010;

    static void Main()
    {
        if (!UsbHidCommunicate.IsConnected(Vid, Pid))
        {
            Console.WriteLine("writer not connected");
            return;
        }
        using (UsbHidCommunicate hid = new UsbHidCommunicate(Vid, Pid))
        {
            Console.WriteLine("ConnectDevice: " + hid.ConnectDevice());
            // A version request framed as the writer expects: count 2, command 0x02, checksum in 62.
            byte[] output = new byte[UsbHidCommunicate.MAX_OUTPUT_DATA_LEN];
            output[1] = 2;
            output[2] = 0x02;
            output[63] = (byte)(2 + 0x02);
            byte[] input = new byte[UsbHidCommunicate.MAX_INPUT_DATA_LEN];
            Console.WriteLine("Communicate: " + hid.Communicate(output, input));
            Console.WriteLine("reply: " + BitConverter.ToString(input));

            int events = 0;
            hid.GetDeviceConnectStatus += status => Console.WriteLine("attached: {0} ({1})", status, Interlocked.Increment(ref events));
            hid.SetDeviceConnetcTimer();
            while (events < 3)
            {
                Thread.Sleep(100);
            }
        }
    }
}
