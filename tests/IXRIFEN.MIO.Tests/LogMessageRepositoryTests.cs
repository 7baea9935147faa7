using IXRIFEN.MIO.DataControl.Repositories;
using IXRIFEN.MIO.Infrastructure;
using Xunit;

namespace IXRIFEN.MIO.Tests
{
    public class LogMessageRepositoryTests
    {
        [Fact]
        public void MessageExistsMatchesStoredTextAndDriverErrorsBecomeDisconnects()
        {
            ILogMessageRepository log = new LogMessageRepository();
            log.AddNewMessage("Win32Error 22 while writing", MessageTypes.Error);

            Assert.True(log.MessageExists("Device is disconnected."));
            Assert.False(log.MessageExists("Win32Error 22 while writing"));
            Assert.False(log.MessageExists(null));
        }
    }
}
