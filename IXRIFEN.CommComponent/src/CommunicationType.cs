namespace IXRIFEN.CommComponent
{
    /// <summary>
    /// The values are implicit from 0, so reordering the members changes the numbers. The names after Serial are
    /// the screens' names for the same links: None is the default link, USB; LAN is the header reached through a hub
    /// at its IP address, MACAddress the header on a direct cable from a chosen adapter.
    /// </summary>
    public enum CommunicationType
    {
        USB = 0,
        EthernetDirect,
        EthernetViaHub,
        Serial,
        None = USB,
        SerialPort = Serial,
        RS485 = Serial,
        LAN = EthernetViaHub,
        Ethernet = EthernetViaHub,
        Tcp = EthernetViaHub,
        MODBUS_SIO485 = EthernetViaHub,
        MACAddress = EthernetDirect,
        UART = EthernetDirect,
        MODBUS_SIO485TCPIP = EthernetDirect,
        NONE = USB,
    }
}
