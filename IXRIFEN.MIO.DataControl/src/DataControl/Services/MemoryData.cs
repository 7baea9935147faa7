/*
 * Groups four settable integers in a struct, so assignments copy all four.
 */
namespace IXRIFEN.MIO.DataControl.Services;

/// <summary>
/// 内存地址数据
/// </summary>
public struct MemoryData
{
    public int RX { get; set; }
    public int RY { get; set; }
    public int RWr { get; set; }
    public int RWw { get; set; }
}
