/*
 * Holds version and identity text taken from a header, one settable string per item, with no
 * parsing or checks on the values.
 */
namespace IXRIFEN.MIO.DataControl.Models
{
    public class HeaderVersionInfo
    {
        public string HeaderVendorId { get; set; }
        public string HeaderOrderingCode { get; set; }
        public string DeviceVersion { get; set; }
        public string HardwareVersion { get; set; }
        public string FirmwareVersion { get; set; }
        public string BackplaneBusVersion { get; set; }
        public string ConfigPortProtocolVersion { get; set; }
        public string ConfigFileFormatVersion { get; set; }
    }
}
