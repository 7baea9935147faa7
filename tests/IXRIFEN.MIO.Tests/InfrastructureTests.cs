using System.IO;
using IXRIFEN.MIO.Infrastructure;
using Xunit;

namespace IXRIFEN.MIO.Tests
{
    public class InfrastructureTests
    {
        [Fact]
        public void SavedConfigurationFileReadsBack()
        {
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            byte[] data = { 0x4D, 0x49, 0x4F, 0x00, 0xFF, 0x10 };

            FileUtility.SaveData(data, path);
            FileUtility.SaveData(new byte[] { 1, 2 }, path);

            Assert.Equal(new byte[] { 1, 2 }, FileUtility.ReadConfigFile(path));
            File.Delete(path);
        }

        [Theory]
        [InlineData("2.0.0", "3.0.0", true)]
        [InlineData("2.3.0", "2.0.0", true)]
        [InlineData("3.0.0", "2.9.9", false)]
        public void CompareVersionComparesMajorParts(string configured, string target, bool expected)
        {
            Assert.Equal(expected, FileUtility.CompareVersion(configured, target));
        }

        [Fact]
        public void CsvWriterQuotesValuesHoldingTheSeparator()
        {
            var stream = new MemoryStream();
            using (var writer = new CsvWriter(stream))
            {
                writer.WriteRow(new CsvLine { "Slot", "Name" });
                writer.WriteRow(new CsvLine { "1", "DI 8, 24V \"fast\"" });
            }

            string[] lines = System.Text.Encoding.UTF8.GetString(stream.ToArray()).TrimStart('\uFEFF').Split(System.Environment.NewLine);
            Assert.Equal("Slot,Name", lines[0]);
            Assert.Equal("1,\"DI 8, 24V \"\"fast\"\"\"", lines[1]);
        }
    }
}
