using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using IXRIFEN.MIO.DataControl.Models.ModbusEditor;
using IXRIFEN.MIO.DataControlLogic.Model;
using IXRIFEN.MIO.ModbusQueryEditor.Services;
using IXRIFEN.MIO.ModbusQueryEditor.ViewModels;
using Xunit;

namespace IXRIFEN.MIO.Tests
{
    /// <summary>
    /// The jobs of the Modbus query editor that run without WPF. The export is encrypted in the system settings'
    /// language, so the class reads the shipped settings.
    /// </summary>
    [Collection("Shipped data")]
    public class ModbusEditorTests
    {
        [Fact]
        public void ExportedFileReadsBackToTheSameQueriesSlaveDevicesAndSettings()
        {
            var export = new ModbusImportExport
            {
                SlaveDevices = new ObservableCollection<ImportSlaveDevices>
                {
                    new ImportSlaveDevices { StationName = "Station 2", StationID = 7, Number = 23, DisplayStationName = "Station 2" }
                },
                ModbusQueries = new ObservableCollection<ImportModbusQuery>
                {
                    new ImportModbusQuery
                    {
                        GroupNo = 1, QueryNo = 2, IDNumber = 3, Name = "Function code", DisplayName = "Function code", Group = "Group 1",
                        SubGroup = "Query 2", Id = "3", Value = "Read Holding Registers (FC03)", SizeOfIW = 4, IsEnabled = true,
                        Comment = "Select Modbus function code from list",
                        EditMethod = new ImportEditMethod
                        {
                            Type = "MultiChoice", ParentValue = "Function code", Rule = new RuleModbus { ParentName = "Function code" },
                            Options = new ObservableCollection<OptionModbus>
                            {
                                new OptionModbus { Id = "3", Value = "Read Holding Registers (FC03)", DisplayValue = "FC03", parentValue = "Function code", GroupNo = 1, QueryNo = 2 }
                            }
                        },
                        SelectingMappingAddress = new ObservableCollection<ImportSelectingMapping>
                        {
                            new ImportSelectingMapping { Address = 40, IsSelected = true, IsEnabled = true, IsSelectable = true }
                        }
                    }
                },
                Settings = new ObservableCollection<ImportModbusSetting>
                {
                    new ImportModbusSetting
                    {
                        ParameterName = "Size of read data", ParameterNameDefaultText = "Size of read data", ParameterValue = "16", Comment = "Words",
                        EditMethod = new ImportEditMethod
                        {
                            Type = "Range", ParentValue = "Size of read data", Options = new ObservableCollection<OptionModbus>(),
                            Rule = new RuleModbus { Min = 0, Max = 240, ParentName = "Size of read data" }
                        }
                    }
                }
            };
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            string file = Path.Combine(folder, "Line1.mioexp");
            string plain = Path.Combine(folder, "TmpExport.mioexp");

            // ExportData's steps after its file dialog: serialize, copy aside, encrypt the copy over the file.
            export.Serialize(file);
            File.Copy(file, plain, true);
            EncryptFile(plain, file);

            // ImportData's steps: its DecryptFile reads the language code ahead of the cipher text and decrypts
            // the rest with the same key (it is not run here, as it holds a WPF message box), then deserializes.
            byte[] bytes = File.ReadAllBytes(file);
            Assert.Equal("en-US", Encoding.UTF8.GetString(bytes, 0, 5));
            string decrypted = Path.Combine(folder, "TmpImport.mioexp");
            byte[] key = new UnicodeEncoding().GetBytes("KEY_HERE");
            using (Aes aes = Aes.Create())
            {
                File.WriteAllBytes(decrypted, aes.CreateDecryptor(key, key).TransformFinalBlock(bytes, 5, bytes.Length - 5));
            }
            ModbusImportExport read = SerializeExtensions.DeSerialize<ModbusImportExport>(decrypted);

            // Written again, what was read gives the file that was exported, every member alike. (A member left
            // null comes back as an empty text or list: XmlSerializer, which reads, does not take DataContract's nil.)
            string again = Path.Combine(folder, "Again.mioexp");
            read.Serialize(again);
            Assert.Equal(File.ReadAllText(plain), File.ReadAllText(again));
            Directory.Delete(folder, true);
        }

        [Fact]
        public void NextSlaveDeviceTakesTheLowestFreeStationAndTheLowestFreeId()
        {
            var service = new SlaveDeviceOperationService();

            SlaveDevice first = service.GetNextSlaveDevice(null);
            SlaveDevice next = service.GetNextSlaveDevice(new[]
            {
                new SlaveDevice("Station 1", 1, 22, "Station 1"),
                new SlaveDevice("Station 3", 2, 24, "Station 3")
            });

            Assert.Equal(("Station 1", 1, 22, "Station 1"), (first.StationName, first.StationID, first.Number, first.DisplayStationName));
            Assert.Equal(("Station 2", 3, 23, "Station 2"), (next.StationName, next.StationID, next.Number, next.DisplayStationName));
        }

        [Fact]
        public void NoSlaveDeviceIsGivenOnceSixteenStationsExist()
        {
            SlaveDevice[] all = Enumerable.Range(1, 16).Select(n => new SlaveDevice("Station " + n, n, 21 + n, "Station " + n)).ToArray();

            Assert.Null(new SlaveDeviceOperationService().GetNextSlaveDevice(all));
        }

        /// <summary>
        /// The view model's own EncryptFile, which uses none of its state: the view model itself cannot be built
        /// here, because its rows (ModbusQuery) hold a WPF type.
        /// </summary>
        private static void EncryptFile(string inputFile, string outputFile)
        {
            object viewModel = RuntimeHelpers.GetUninitializedObject(typeof(ModbusQueriesViewModel));
            typeof(ModbusQueriesViewModel).GetMethod("EncryptFile", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(viewModel, new object[] { inputFile, outputFile });
        }
    }
}
