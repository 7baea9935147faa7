/*
 * Expects that opening a connection on an application layer set up and initialised for USB, with
 * no device attached, throws DeviceDisconnectedException with the fixed disconnection message.
 */
using IXRIFEN.CommComponent;
using Xunit;

namespace IXRIFEN.MIO.Tests
{
    public class CommComponentTests
    {
        [Fact]
        public void OpeningUsbWithNoDeviceAttachedReportsDisconnected()
        {
            var layer = new ApplicationLayer7(CommunicationType.USB);
            layer.Initialize(CommunicationType.USB);

            var error = Assert.Throws<DeviceDisconnectedException>(() => layer.OpenConnection());

            Assert.Equal("Device is disconnected.", error.Message);
        }
    }
}
