using System;

namespace IXRIFEN.CommComponent
{
    /// <summary>
    /// Interface for Data Link Layer 2
    /// </summary>
    public interface IDataLinkLayer2 : IDisposable
    {
        /// <summary>
        /// Indicates whether object is disposed
        /// </summary>
        bool Disposed { get; }
        /// <summary>
        /// Writable, unlike Disposed, so the connected state can be set from outside as well as by
        /// the data link.
        /// </summary>
        bool Connected { get; set; }

        /// <summary>
        /// Initialize Communication Type and other important parameters.
        /// </summary>
        void Initialize(CommunicationType communicationType = CommunicationType.USB, int portNumber = 52034, int baudRate = 9600, int timeout = 100,
            string ipAddress = null, int? usbDeviceAddress = null);

        /// <summary>
        /// Opens port Connection to packet endpooint
        /// </summary>
        /// <returns></returns>
        bool OpenConnection(string adr = null);

        /// <summary>
        /// Closes port Connection to packet endpoint
        /// </summary>
        void CloseConnection();

        /// <summary>
        /// Gets COM Ports lookup
        /// </summary>
        /// <returns></returns>
        string[] GetCOMPorts();

        /// <summary>
        /// Gets USB devices lookup and returns USB Address paired with 
        /// its status (Connected or Disconnected)
        /// </summary>
        /// <returns></returns>
        Tuple<string, int>[] GetUSBDeviceList();

        /// <summary>
        /// Writes data packet to the peripheral and retrieves the response
        /// </summary>
        /// <param name="data"></param>
        /// <param name="isDelayRequired"></param>
        /// <returns></returns>
        byte[] WritePortData(byte[] data, bool isDelayRequired = false);

        /// <summary>
        /// Occurs upon disconnecting due to failure in sending message
        /// </summary>
        event EventHandler PortClosed;
    }
}
