namespace TALDAREN.USBHid.Core
{
    /// <summary>
    /// Outcome of one exchange with the device.
    /// </summary>
    public enum CommunicateState
    {
        Disconenct,
        Success,
        ReadFail,
        WriteFail
    }
}
