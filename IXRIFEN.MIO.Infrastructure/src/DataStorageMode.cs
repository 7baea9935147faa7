using System.Xml.Serialization;

namespace IXRIFEN.MIO.Infrastructure
{
    /// <summary>
    /// Data Storage Mode
    /// </summary>
    public enum DataStorageMode : byte
    {
        /// <summary>
        ///  OFF
        /// </summary>
        Off = 0,
        /// <summary>
        ///  Backup_Restore
        /// </summary>
        Backup_Restore = 1,
        /// <summary>
        ///  Restore
        /// </summary>
        Restore = 2
    }
}
