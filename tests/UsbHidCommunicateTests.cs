using System;
using System.Threading;
using TALDAREN.USBHid.Core;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The HID library against the simulated writer in stubs/native (VID 0x1209, PID 0x0010).
    /// </summary>
    [Collection("writer")]
    public class UsbHidCommunicateTests
    {
        const ushort Vid = 0x1209, Pid = 0x0010;

        /// <summary>A framed request: count in byte 0, plain payload (key 0), sum in byte 62.</summary>
        static byte[] Request(params byte[] payload)
        {
            byte[] output = new byte[UsbHidCommunicate.MAX_OUTPUT_DATA_LEN];
            output[1] = (byte)(payload.Length + 1);
            int sum = output[1];
            for (int i = 0; i < payload.Length; i++)
            {
                output[2 + i] = payload[i];
                sum += payload[i];
            }
            output[63] = (byte)sum;
            return output;
        }

        /// <summary>Unscrambles a reply in place and checks its sum.</summary>
        static bool Unframe(byte[] input)
        {
            int sum = input[0];
            for (int i = 1; i < input[0]; i++)
            {
                input[i] ^= input[63];
                sum += input[i];
            }
            return (byte)sum == input[62];
        }

        [Fact]
        public void ExchangesVersionRequestWithTheWriter()
        {
            using (var hid = new UsbHidCommunicate(Vid, Pid))
            {
                byte[] input = new byte[UsbHidCommunicate.MAX_INPUT_DATA_LEN];
                Assert.True(hid.Communicate(Request(0x02), input));
                Assert.True(Unframe(input));
                Assert.Equal(0x02, input[1]);

                Assert.True(hid.ConnectDevice());
                Assert.Equal(65, hid.Write(Request(0x35, 0)));
                byte[] ack = new byte[64];
                Assert.Equal(64, hid.Read(ref ack));
                Assert.True(Unframe(ack));
                Assert.Equal(new byte[] { 0, 2 }, new[] { ack[1], ack[2] });

                Assert.Equal(64, hid.Communicate(Request(0x02)).Length);
            }
        }

        [Fact]
        public void TimerReportsAttachmentAndRemoval()
        {
            using (var hid = new UsbHidCommunicate(Vid, Pid))
            {
                var seen = new System.Collections.Concurrent.BlockingCollection<bool>();
                hid.GetDeviceConnectStatus += seen.Add;
                hid.SetDeviceConnetcTimer();
                Assert.True(seen.TryTake(out bool first, 3000) && first);
                try
                {
                    Environment.SetEnvironmentVariable("WRITER_ABSENT", "1");
                    bool status = true;
                    DateTime until = DateTime.Now.AddSeconds(3);
                    while (status && DateTime.Now < until && seen.TryTake(out status, 1000)) { }
                    Assert.False(status);
                }
                finally
                {
                    Environment.SetEnvironmentVariable("WRITER_ABSENT", null);
                }
            }
        }

        [Fact]
        public void AbsentWriterIsNotConnectedAndCannotBeOpened()
        {
            try
            {
                Environment.SetEnvironmentVariable("WRITER_ABSENT", "1");
                Assert.False(UsbHidCommunicate.IsConnected(Vid, Pid));
                using (var hid = new UsbHidCommunicate(Vid, Pid))
                {
                    Assert.False(hid.ConnectDevice());
                    Assert.False(hid.Communicate(Request(0x02), new byte[64]));
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("WRITER_ABSENT", null);
            }
            Assert.True(UsbHidCommunicate.IsConnected(Vid, Pid));
        }

        [Fact]
        public void DisposeClosesTheDeviceAndStopsTheAttachmentTimer()
        {
            var hid = new UsbHidCommunicate(Vid, Pid);
            var seen = new System.Collections.Concurrent.BlockingCollection<bool>();
            hid.GetDeviceConnectStatus += seen.Add;
            hid.SetDeviceConnetcTimer();
            Assert.True(hid.ConnectDevice());
            Assert.True(seen.TryTake(out bool first, 3000) && first);
            hid.Dispose();
            Assert.Null(hid.Communicate(Request(0x02)));
            Thread.Sleep(100);   // a tick already under way when Dispose ran
            while (seen.TryTake(out first)) { }
            Assert.False(seen.TryTake(out first, 1500));
        }
    }
}
