namespace belmeto
{
    public enum DataType
    {
        Rom,
        Eeprom,
        BootRom,
        Config,
        Data,
        Address,
        Program
    }

    /// <summary>
    /// MCU8, BASE, M0516, Mcu_1B and SMCMC are other names for the CMSCore core, two bytes per cell.
    /// </summary>
    public enum McuSeriesType
    {
        CMSCore = 0,
        MCU8 = CMSCore,
        BASE = CMSCore,
        M0516 = CMSCore,
        Mcu_1B = CMSCore,
        SMCMC = CMSCore,
        MCU51 = 1,
        ARM = 2
    }

    public enum E_ERROR_TYPE
    {
        NO_ERROR,
        ERROR_DISCONNECT,
        ERROR_MCU_TYPE,
        ERROR_NO_MCU,
        ERROR_BLANK,
        ERROR_PROTOCOL,
        ERROR_SEND_DATA,
        ERROR_SEND_EEDATA,
        ERROR_SEND_CONFIG,
        ERROR_READ_DATA,
        ERROR_READ_EEDATA,
        ERROR_READ_CONFIG,
        ERROR_VERIFY,
        ERROR_DOWNLOAD_INFO,
        ERROR_DOWNLOAD_ROM,
        ERROR_DOWNLOAD_BOOTROM,
        ERROR_DOWNLOAD_CONFIG,
        ERROR_DOWNLOAD_EE,
        ERROR_DOWNLOAD_VERIFY,
        ERROR_DOWNLOAD_ENCRYPT,
        ERROR_WORNG_WRITERID,
        ERROR_DUPLICATE_DOWNLOAD
    }

    public enum E_STOP_DEVICE_MODE
    {
        ALL_OK_MODE,
        ALL_FAIL_MODE
    }

    public enum WriterType
    {
        Normal,
        BELMETO8,
        BELMETO8_PRO,
        BELMETO8_LITE,
        CMS_ICE8,
        CMS_ICE8_PRO
    }

    public enum CompanyType
    {
        CMS,
        SCMCU,
        BHX
    }

    public enum MCU8Series
    {
        SN8F27 = 19
    }

    /// <summary>
    /// Record tags of a .cfg file; UnknownDataType ends the file.
    /// </summary>
    public enum FileDataType
    {
        UnknownDataType = 0,
        McuName,
        RomData,
        BootRomData,
        ConfigData,
        EEPRomData,
        RollingCode,
        PowerDataType,
        IsIncludeErase,
        IsIncludeDataRegion,
        WriterMethod,
        EndMethod,
        IsWriterOkSound,
        IsWriterFailSound,
        StartMode,
        RewriteMode
    }

    public enum ConfigAttrDispType
    {
        RadioButton,
        CheckBox,
        TextBox
    }

    public enum LogType
    {
        Info,
        Warning,
        Error
    }
}
