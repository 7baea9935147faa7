using System;

namespace IXRIFEN.MIO.Infrastructure
{
    /// <summary>
    /// IOLink Services
    /// </summary>
    public enum IOLinkDeviceServices
    {
        /// <summary>
        /// GetParam Service 
        /// </summary>
        GetParam,
        /// <summary>
        /// SetParam Service 
        /// </summary>
        SetParam,
        /// <summary>
        ///  ReadDevIdenInfo Service 
        /// </summary>
        ReadDevIdenInfo
    }
    /// <summary>
    /// Service Request object to send the Device Service Request
    /// </summary>
    public class ServiceRequestObject
    {
        /// <summary>
        /// Slot No
        /// </summary>
        public int SlotNo;

        /// <summary>
        /// Service Command Id
        /// </summary>
        public IOLinkDeviceServices CmdId;

        /// <summary>
        /// Port No
        /// </summary>
        public IOLinkSlaveChannel PortNo;

        /// <summary>
        /// Data Size
        /// </summary>
        public int DataSize;

        /// <summary>
        /// Data
        /// </summary>
        public byte[] Data;

        /// <summary>
        /// Gets or sets the callback notification object
        /// </summary>
         public Action<ServiceAcknowledgement> RequestAcknowledgement { get; set; }

        /// <summary>
        /// Intialize RequestObject
        /// </summary>
        /// <param name="RequestAcknowledgement">Request Acknowledgement</param>
        public ServiceRequestObject(Action<ServiceAcknowledgement> RequestAcknowledgement)
        {
            // The callback is stored for use when an acknowledgement arrives, and may be null.
            this.RequestAcknowledgement = RequestAcknowledgement;
        }
    }

    /// <summary>
    /// Service Request response object
    /// </summary>
    public class ServiceResponseObject
    {
        /// <summary>
        /// Slot no
        /// </summary>
        public int SlotNo;

        /// <summary>
        /// Command Id
        /// </summary>
        public IOLinkDeviceServices CmdId;

        /// <summary>
        /// Port No
        /// </summary>
        public IOLinkSlaveChannel PortNo;

        /// <summary>
        /// Gets or sets the callback notification object
        /// </summary>
        public Action<ServiceResponseCallback> ResponseReceived { get; set; }

        /// <summary>
        /// Intializes the Response object
        /// </summary>
        /// <param name="ResponseReceived">sends the response Callback</param>
        public ServiceResponseObject(Action<ServiceResponseCallback> ResponseReceived)
        {
            // The callback is stored for use when a response arrives, and may be null.
            this.ResponseReceived = ResponseReceived;
        }
    }

    /// <summary>
    /// Response Callback Object
    /// </summary>
    public class ServiceResponseCallback
    {
        /// <summary>
        /// Slot No
        /// </summary>
        public int SlotNo;

        /// <summary>
        /// Command ID
        /// </summary>
        public IOLinkDeviceServices CmdId;

        /// <summary>
        /// PortNo
        /// </summary>
        public IOLinkSlaveChannel PortNo;

        /// <summary>
        /// Data Size
        /// </summary>
        public int DataSize;

        /// <summary>
        /// Data
        /// </summary>
        public byte[] Data;

        /// <summary>
        /// Response Acknowledgement
        /// </summary>
        public ServiceAcknowledgement ResponseAcknowledgement;
    }
}
