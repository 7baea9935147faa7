/*
 * Gives out a single static link object for the requested communication type. The same instance is
 * returned for as long as the requested kind matches the cached one. Requesting a different kind
 * replaces the cached object, and no Dispose call is made on the old one here. Both Ethernet modes
 * share one DataLinkEthernet2, so the mode comes from its Initialize call. Any unlisted type falls
 * back to serial.
 */
namespace IXRIFEN.CommComponent
{
    public class DataLinkFactory
    {
        /// <summary>
        /// The data link handed out until another kind is requested
        /// </summary>
        private static IDataLinkLayer2 cachedDataLink;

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
                    // Type test instead of a null check: it creates the object on first use and
                    // replaces it when another kind is cached.
                    if (!(cachedDataLink is DataLinkSerial2))
                    {
                        cachedDataLink = new DataLinkSerial2();
                    }

                    break;
                // Direct and hub modes map to the same class, so switching between them keeps the
                // cached instance.
                case CommunicationType.EthernetDirect:
                case CommunicationType.EthernetViaHub:
                    if (!(cachedDataLink is DataLinkEthernet2))
                    {
                        cachedDataLink = new DataLinkEthernet2();
                    }

                    break;
                case CommunicationType.USB:
                    if (!(cachedDataLink is DataLinkUSB2))
                    {
                        cachedDataLink = new DataLinkUSB2();
                    }

                    break;

                // Unrecognised types are served by the serial link.
                default:
                    if (!(cachedDataLink is DataLinkSerial2))
                    {
                        cachedDataLink = new DataLinkSerial2();
                    }

                    break;
            }

            return cachedDataLink;
        }
    }
}
