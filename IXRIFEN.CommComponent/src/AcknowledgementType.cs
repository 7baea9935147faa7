namespace IXRIFEN.CommComponent
{
    /// <summary>
    /// Header Acknowledgment to the host
    /// </summary>
    public enum AcknowledgementType : ushort
    {
        /// <summary>
        /// Header receives the LAYER_4 header, length, data and checksum without Error. 
        /// </summary>
        PositiveAcknowledge = 0x0A,
        /// <summary>
        /// Received data Validation is failed (LRC Error). Re-send the data
        /// </summary>
        NegativeAcknowledge = 0x14,
        /// <summary>
        /// Header is connected to some other instance of MIO Tool through USB
        /// </summary>
        USBCommunicationInProgressAcknowledge = 0x1E,   //30
        /// <summary>
        /// Header is connected to some other instance of MIO Tool through Ethernet
        /// </summary>
        EthernetCommunicationInProgressAcknowledge = 0x28   //40
    }
}
