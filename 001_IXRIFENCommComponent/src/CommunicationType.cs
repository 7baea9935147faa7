namespace IXRIFEN.CommComponent
{
    /// <summary>
    /// The values are implicit from 0, so reordering the members changes the numbers.
    /// </summary>
    public enum CommunicationType
    {
        USB = 0,
        EthernetDirect,
        EthernetViaHub,
        Serial,
        /// <summary>
        /// No link chosen yet
        /// </summary>
        None,
        SerialPort = Serial,
    }
}
