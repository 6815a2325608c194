namespace TALDAREN.USBHid.Core
{


    /// <summary>
    /// Holds delegate types shared by this library's public events.
    /// </summary>
    public class DelegateCollection
    {
       
        public delegate void GetDeviceConnectStatus(bool status);

    }
}
