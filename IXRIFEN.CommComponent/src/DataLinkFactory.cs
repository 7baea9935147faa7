namespace IXRIFEN.CommComponent
{
    /// <summary>
    /// Caches a single shared link instance. The same object is returned until a different link
    /// kind is requested.
    /// </summary>
    public class DataLinkFactory
    {
        /// <summary>
        /// The communication type
        /// </summary>
        private static IDataLinkLayer2 retObj;

        /// <summary>
        /// Creates the data link instance.
        /// </summary>
        /// <param name="communicationType">Type of the communication.</param>
        /// <returns></returns>
        public static IDataLinkLayer2 CreateDataLinkInstance(CommunicationType communicationType)
        {
            switch (communicationType)
            {
                case CommunicationType.Serial:
                    // A new instance replaces the old one without disposing it, so the caller must
                    // dispose the previous link before switching types.
                    if (!(retObj is DataLinkSerial2))
                    {
                        retObj = new DataLinkSerial2();
                    }

                    break;
                case CommunicationType.EthernetDirect:
                // Both Ethernet modes share one class; the mode itself is chosen later by
                // Initialize.
                case CommunicationType.EthernetViaHub:
                    if (!(retObj is DataLinkEthernet2))
                    {
                        retObj = new DataLinkEthernet2();
                    }

                    break;
                case CommunicationType.USB:
                    if (!(retObj is DataLinkUSB2))
                    {
                        retObj = new DataLinkUSB2();
                    }

                    break;

                // Any unrecognised communication type falls back to serial.
                default:
                    if (!(retObj is DataLinkSerial2))
                    {
                        retObj = new DataLinkSerial2();
                    }

                    break;
            }

            return retObj;
        }
    }
}
