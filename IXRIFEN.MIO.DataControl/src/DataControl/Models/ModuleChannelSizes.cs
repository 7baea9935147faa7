/*
 * Holds five integer sizes, one each for the IX, IW, QX, QW and SB channel areas, with no checks.
 */
namespace IXRIFEN.MIO.DataControl.Models
{
    public class ModuleChannelSizes
    {
        public int IXSize { get; set; }
        public int IWSize { get; set; }
        public int QXSize { get; set; }
        public int QWSize { get; set; }
        public int SBSize { get; set; }
    }
}
