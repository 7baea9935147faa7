namespace IXRIFEN.CommComponent
{
    /// <summary>
    /// The values are implicit from 0, so reordering the members changes the numbers. The names after None are
    /// the screens' names for the same links: LAN is the header reached through a hub at its IP address, MACAddress
    /// the header on a direct cable from a chosen adapter.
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
        RS485 = Serial,
        LAN = EthernetViaHub,
        Ethernet = EthernetViaHub,
        Tcp = EthernetViaHub,
        MODBUS_SIO485 = EthernetViaHub,
        MACAddress = EthernetDirect,
        UART = EthernetDirect,
        MODBUS_SIO485TCPIP = EthernetDirect,
        NONE = None,
    }
}
