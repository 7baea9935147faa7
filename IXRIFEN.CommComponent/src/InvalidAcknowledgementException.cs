/*
 * Defines the exceptions the communication layers raise for acknowledgement, device and
 * header-busy failures. Each class overrides Message with fixed text, taken either from the
 * Resources strings or written inline. The base constructor is called with no message, so Message
 * comes only from the override and no inner exception is kept.
 */
using IXRIFEN.CommComponent.Properties;
using System;

namespace IXRIFEN.CommComponent
{
    /// <summary>
    /// Thrown by CommunicateWithLayer2 when the first reply block is only six bytes long.
    /// </summary>
    public class InvalidAcknowledgementException : Exception
    {
        public override string Message => Resources.InvalidAcknowledgementReceivedFromHeader;

        public InvalidAcknowledgementException() : base()
        {
        }
    }

    public class DeviceDisconnectedException : Exception
    {
        public override string Message => Resources.DeviceIsDisconnected;

        public DeviceDisconnectedException() : base()
        {
        }
    }

    public class DeviceNotReadyException : Exception
    {
        public override string Message => "Device is not ready to communicate.";

        public DeviceNotReadyException() : base()
        {
        }
    }

    public class DeviceDriverException : Exception
    {
        private readonly string message;

        public DeviceDriverException(string message) : base()
        {
            // A null or empty message falls back to the default driver error text.
            this.message = !string.IsNullOrEmpty(message) ? message : "Device Driver Error.";
        }

        public override string Message => message;
    }

    public class DeviceConnectionLostException : Exception
    {
        public override string Message => "Device COnnection Lost.";

        public DeviceConnectionLostException() : base() { }
    }

    /// <summary>
    /// Thrown by TransportLayer4.CommunicateWithLayer2 when the header answers a block with code
    /// 0x1E; the Ethernet variant below matches code 0x28.
    /// </summary>
    public class HeaderISConnectedToAnotherInstanceViaUSBException : Exception
    {
        public override string Message => Resources.HeaderIsAlreadyConnectedToAnotherInstanceOfTheMIOToolViaUSB;

        public HeaderISConnectedToAnotherInstanceViaUSBException() : base() { }
    }

    public class HeaderISConnectedToAnotherInstanceViaEthernetException : Exception
    {
        public override string Message => Resources.HeaderIsAlreadyConnectedToAnotherInstanceOfTheMIOToolViaEthernet;
        public HeaderISConnectedToAnotherInstanceViaEthernetException() : base() { }
    }

}
