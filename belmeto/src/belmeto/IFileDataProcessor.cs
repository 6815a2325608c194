using CMS.Forms;

namespace belmeto
{
    /// <summary>
    /// One file format: ReadDatas parses the file, the providers hand its images to the hex windows.
    /// </summary>
    public interface IFileDataProcessor
    {
        DynamicByteProvider RomByteProvider { get; }
        DynamicByteProvider BootRomByteProvider { get; }
        DynamicByteProvider EepromByteProvider { get; }
        bool ReadDatas();
        void SaveFile();
    }
}
