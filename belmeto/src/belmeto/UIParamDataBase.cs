/*
 * Plain holder of write settings: three option indexes, a success-sound flag, and VDDType.
 */
namespace belmeto
{
    //UIParamDataBase中每个参数的数据类型需要注意和 belmeto.BurnMsgInfo 、belmeto.MessageHelper等类同步修改--------
   public class UIParamDataBase
    {
        public byte WriteMethodIndex;
        public byte IncludeEraseIndex;
        public byte IncludeDataRegionIndex;
        public bool IsWriterSuccessSound;
        public byte VDDType = 0x1F;
    }
}
