using System;
using System.IO;
using System.Runtime.CompilerServices;
using IXRIFEN.MIO.DataControlLogic;
using Xunit;

namespace IXRIFEN.MIO.Tests
{
    /// <summary>
    /// Installs the shipped data folder where the program reads it (the shared application data
    /// folder, as the README says) before any catalogue is read, and loads the system settings as
    /// the program does at start. The catalogues are cached in statics, so every test class that
    /// reads them belongs to the "Shipped data" collection.
    /// </summary>
    public sealed class ShippedDataFixture
    {
        public ShippedDataFixture()
        {
            string source = Path.Combine(RepositoryFolder(), "IXRIFEN.MIO.DataControl", "ProgramData", "IXRIFEN", "IOConfigurator");
            string target = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "IXRIFEN", "IOConfigurator");
            if (Directory.Exists(target))
            {
                Directory.Delete(target, true);
            }
            foreach (string file in Directory.EnumerateFiles(source, "*", SearchOption.AllDirectories))
            {
                string copy = Path.Combine(target, Path.GetRelativePath(source, file));
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy);
            }
            SystemSettings.LoadSystemSettings();
        }

        /// <summary>The repository root, found from this source file's path, so the test runs from any build folder.</summary>
        private static string RepositoryFolder([CallerFilePath] string sourceFile = null)
        {
            return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(sourceFile), "..", ".."));
        }
    }

    [CollectionDefinition("Shipped data")]
    public class ShippedDataCollection : ICollectionFixture<ShippedDataFixture>
    {
    }
}
