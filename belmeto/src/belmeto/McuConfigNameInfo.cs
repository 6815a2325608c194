/*
 * A plain record that ties one series name to three integer indexes, which XMLDataProcessor fills
 * to point into its lists.
 */
namespace belmeto
{
    public class McuConfigNameInfo
    {
        public string McuCfgSeries { get; set; }
        public int McuCfgId { get; set; }
        public int McuBaseInfoId { get; set; }
        public int McuMaskDatasId { get; set; }
    }
}
