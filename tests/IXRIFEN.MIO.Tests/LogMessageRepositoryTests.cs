using System.IO;
using System.Linq;
using IXRIFEN.MIO.DataControl.Repositories;
using IXRIFEN.MIO.Infrastructure;
using Xunit;

namespace IXRIFEN.MIO.Tests
{
    public class LogMessageRepositoryTests
    {
        [Fact]
        public void MessagesAreListedNewestFirstAndSavedToAFile()
        {
            ILogMessageRepository log = new LogMessageRepository();
            log.AddNewMessage("Project created.", MessageTypes.Info);
            log.AddNewMessage("Header added.", MessageTypes.Warning);
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

            log.SaveMessageLog(path);

            Assert.Equal(new[] { "Header added.", "Project created." }, log.GetMessageLogList().Select(m => m.MessageText));
            string[] lines = File.ReadAllLines(path);
            Assert.Equal(2, lines.Length);
            Assert.StartsWith("1  ", lines[0]);
            Assert.EndsWith("Warning  Header added.", lines[0]);
            File.Delete(path);
        }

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
