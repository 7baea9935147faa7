/*
 * Tests the memory card dialog, the add-module dialog and the security settings dialog against a
 * temporary folder and a project built through the project management service. Each test builds
 * its own project, usually with Station, which also produces a validated configuration image. The
 * dialogs run through their commands as a user would. MessageBoxes stands in for the dialog
 * service and records every message text in order, so most tests end by comparing that list.
 * Because xUnit creates a new instance per test, each test gets a fresh folder and a cleared
 * repository, and Dispose deletes the folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GalaSoft.MvvmLight.Messaging;
using IXRIFEN.MIO.DataControl.Repositories;
using IXRIFEN.MIO.DataControl.Services;
using IXRIFEN.MIO.DataControlLogic.Models;
using IXRIFEN.MIO.Infrastructure;
using IXRIFEN.MIO.View.ProjectOrganiser;
using IXRIFEN.MIO.View.Properties;
using IXRIFEN.MIO.View.Services;
using IXRIFEN.MIO.View.ViewModel;
using Xunit;

namespace IXRIFEN.MIO.Tests
{
    /// <summary>
    /// The memory card dialog's jobs, on a folder standing for the card and a project built through the project
    /// management service on the shipped catalogues.
    /// </summary>
    [Collection("Shipped data")]
    public class DialogsTests : IDisposable
    {
        private readonly LogMessageRepository log = new LogMessageRepository();
        private readonly ProjectRepository repository;
        private readonly IProjectManagementService projects;
        private readonly MessageBoxes messageBoxes = new MessageBoxes();
        /// <summary>
        /// A new temporary folder per test stands for the memory card and also serves as the
        /// project path; Dispose removes it with its contents.
        /// </summary>
        private readonly string card = Directory.CreateTempSubdirectory().FullName;

        public DialogsTests()
        {
            repository = new ProjectRepository(log);
            // Cleared first, because the tests read the project at index 0 and expect it to be the
            // one they add.
            repository.ClearProjects();
            projects = new ProjectManagementService(repository);
        }

        public void Dispose()
        {
            Directory.Delete(card, true);
        }

        /// <summary>A Modbus TCP project holding a header with two modules, and its checked configuration image.</summary>
        private byte[] Station(out HeaderModel header)
        {
            // The second argument is matched against the header's FieldBusId of 1; the read test
            // later adds a project with 2 to get a field-bus mismatch.
            projects.AddProjectService("Line1", 1, card);
            // Single throws unless the catalogue holds exactly one M-MTCP-H header.
            header = new HeaderModel(HeaderReposiratory.HeaderDeviceDescriptionCollection.Single(h => h.General.OrderingCode == "M-MTCP-H"))
            { UserName = "Station1", StationNumber = 1, FieldBusId = 1 };
            projects.AddHeaderService(header);
            // Each user name ends in the module count before the add, which gives M-DI8_0 and
            // M-AI4_1, the names checked in the module dialog test.
            foreach (string orderingCode in new[] { "M-DI8", "M-AI4" })
            {
                projects.AddIOModuleService(header, new IOModuleModel(IOModuleReposiratory.IOModulerDeviceDescriptionCollection
                    .Single(m => m.General.OrderingCode == orderingCode)) { UserName = orderingCode + "_" + header.IOModuleCollection.Count });
            }
            // Validation must pass; errMessage is given to the assertion so that a failing test
            // shows why the image was refused.
            new OfflineOperationsService(log).ValidateConfigurationService(header, out bool status, out byte[] configData, out string errMessage);
            Assert.True(status, errMessage);
            return configData;
        }

        private ReadWriteSDCardViewModel Dialog(Operation operation, byte[] configData = null)
        {
            // The operation is passed by its enum name, and SelectedDrive points the dialog at the
            // card folder.
            return new ReadWriteSDCardViewModel(operation.ToString(), null, messageBoxes, projects, log, configData) { SelectedDrive = card };
        }

        [Fact]
        public void WrittenCardReadsBackAsTheStationIntoTheProject()
        {
            byte[] configData = Station(out HeaderModel header);
            ReadWriteSDCardViewModel write = Dialog(Operation.WriteToPLCSDCard, configData);

            write.ExecuteCommand.Execute(null);

            // The write puts exactly the validated image into MIOcnfg.bin at the root of the card
            // folder.
            Assert.Equal(configData, File.ReadAllBytes(Path.Combine(card, "MIOcnfg.bin")));
            Assert.True(write.CloseSignal);
            // The header is removed before reading back; otherwise the read is refused because the
            // user name already exists, as the next test shows.
            projects.DeleteHeaderService(header);
            ReadWriteSDCardViewModel read = Dialog(Operation.ReadFromPLCSDCard);

            read.ExecuteCommand.Execute(null);

            HeaderModel added = projects.GetProjectsService()[0].HeaderCollection.Single();
            Assert.Equal(("M-MTCP-H", "Station1"), (added.OrderingCode, added.UserName));
            Assert.Equal(new[] { "M-DI8", "M-AI4" }, added.IOModuleCollection.Select(m => m.OrderingCode));
            // Exactly two message boxes are expected, one success message per operation.
            Assert.Equal(new[] { Resources.SDCardWriteSuccessful, Resources.SDCardReadSuccessful }, messageBoxes.Shown);
        }

        [Fact]
        public void ReadRefusesACardWithoutTheFileAStationOfTheProjectAndAnotherFieldBus()
        {
            ReadWriteSDCardViewModel read = Dialog(Operation.ReadFromPLCSDCard);
            File.WriteAllBytes(Path.Combine(card, "MIOcnfg.bin"), Station(out _));
            // An empty subfolder has no MIOcnfg.bin, which produces the first expected message.
            read.SelectedDrive = Directory.CreateDirectory(Path.Combine(card, "empty")).FullName;
            read.ExecuteCommand.Execute(null);

            // The station on the card is still in the project under its user name.
            read.SelectedDrive = card;
            read.ExecuteCommand.Execute(null);

            // A project of the other fieldbus.
            repository.ClearProjects();
            projects.AddProjectService("Rack1", 2, card);
            read.ExecuteCommand.Execute(null);

            Assert.Equal(new[] { Resources.ConfigurationFileNotAvailableInSourceDrive, Resources.HeaderUserNameExitsCanNotAddConfigurationFromSDcard,
                Resources.ErrorWhileReadingSDCardFieldBusIDMismatch }, messageBoxes.Shown);
            // None of the three refusals closes the dialog, and the new project stays empty.
            Assert.False(read.CloseSignal);
            Assert.Empty(projects.GetProjectsService()[0].HeaderCollection);
        }

        /// <summary>Picks the module as AddModuleView announces it, and clicks the dialog's button.</summary>
        private static void PickAndClick(AddModuleViewModel dialog, IOModuleViewModel module)
        {
            // Sends the selection on the shared default messenger under the token the dialog
            // listens for, in place of the view.
            Messenger.Default.Send(new NotificationMessage<IOModuleViewModel>(module, string.Empty), "IOModuleSelectionChanged");
            dialog.AddCommand.Execute(null);
            // Unregistering matters because Messenger.Default is static; a registration left
            // behind would keep receiving selections sent later in the test run.
            dialog.UnregisterMessage();
        }

        [Fact]
        public void ModuleDialogAddsThePickedModuleRenamesARackModuleAndNamesASlotsModule()
        {
            Station(out HeaderModel header);
            var add = new AddModuleViewModel(new HeaderViewModel(header), null, messageBoxes, projects, null);
            // Takes the first model under the M-DO8 key across all groups of the dialog's
            // catalogue.
            PickAndClick(add, add.ModuleCollection.SelectMany(g => g.Value).Single(o => o.Key == "M-DO8").Value[0]);
            Assert.Equal(new[] { "M-DI8_0", "M-AI4_1", "M-DO8_3" }, header.IOModuleCollection.Select(m => m.UserName));

            // Single requires the catalogue to hold exactly one base rack.
            var rack = new DataControl.Models.BaseRackModel(BaseRackReposiratory.BaseRackDescriptionCollection.Single()) { UserName = "Rack1", Name = "Rack1" };
            projects.AddBaseRackService(rack);
            var module = new IOModuleModel(IOModuleReposiratory.IOModulerDeviceDescriptionCollection.First(m => m.General.OrderingCode == "M-DI8")) { UserName = "DI" };
            rack.IOModuleCollection.Add(module);
            // With the trailing true, the dialog edits the given rack module, so Add renames it to
            // the UserName set here instead of adding a module.
            var edit = new AddModuleViewModel(new IOModuleViewModel(module, new BaseRackViewModel(rack, null)), null, messageBoxes, projects, null, true) { UserName = "Inputs" };
            edit.AddCommand.Execute(null);
            Assert.Equal("Inputs", module.UserName);

            // A rack slot's dialog adds nothing: it hands the picked module back under the name it shows.
            var slot = new AddModuleViewModel(new List<int> { 18 });
            PickAndClick(slot, slot.ModuleCollection.Single().Value.Single().Value[0]);
            // The rack dialog's CloseSignal is checked here, together with the slot dialog's
            // button flag.
            Assert.True(slot.IsChangeButtonClicked && edit.CloseSignal);
            Assert.Equal("M-DPSU", slot.SelectedIOModule.UserName);
            // None of the three dialogs showed a message box.
            Assert.Empty(messageBoxes.Shown);
        }

        [Fact]
        public void SecuritySettingsStoreTheChangedPasswordAndTheFunctionsWhereTheyAreReadBack()
        {
            // Both files are placed in the temporary folder; the test expects 123456 to be
            // accepted as the current password.
            var security = new SecurityFunctionViewModel(null, null, messageBoxes, projects, repository, null, null)
            {
                SecurityPasswordFilePath = Path.Combine(card, "SecurityPassword.txt"),
                SpecialSettingFilePath = Path.Combine(card, "SpecialSettings.txt"),
                CurrentPassword = "123456",
                NewPassword = "secret12",
                ConfirmNewPassword = "secret12"
            };

            // Flipping the first function's flag makes the settings differ from what was loaded,
            // so Apply has a change to store.
            security.ItemCollectionViewSource[0].Enable = !security.ItemCollectionViewSource[0].Enable;
            security.ChangePasswordCommand.Execute(null);
            security.ApplyCommand.Execute(null);

            // The password is read back as 16 bytes from offset 0 of the password file and then
            // decrypted.
            Assert.Equal("secret12", SecurityFunctionViewModel.GetDecryptedPassword(
                SecurityFunctionViewModel.ReadMemoryService(MemoryType.EEPROM, 0, 16, security.SecurityPasswordFilePath)));
            // The settings file holds the flags as 0 or 1 bytes in an 8-byte area from offset 16;
            // only the first Count bytes are compared.
            Assert.Equal(security.ItemCollectionViewSource.Select(f => Convert.ToByte(f.Enable)),
                SecurityFunctionViewModel.ReadMemoryService(MemoryType.EEPROM, 16, 8, security.SpecialSettingFilePath).Take(security.ItemCollectionViewSource.Count));
            Assert.Equal(new[] { Resources.PasswordIsChangedSuccessfully, Resources.SpecialSecuritySettingsChangedSuccessfully }, messageBoxes.Shown);
        }

        /// <summary>Records the texts of the message boxes the dialog shows and answers OK.</summary>
        private sealed class MessageBoxes : ICustomDialogService
        {
            /// <summary>
            /// Message texts in the order they were shown.
            /// </summary>
            public List<string> Shown { get; } = new List<string>();

            public bool? ShowMessageBox(string message, string title, MIOMessageBoxButtons buttons = MIOMessageBoxButtons.Ok, bool isCheckboxVisible = false, bool isInformationOnlyMessageBox = false)
            {
                Shown.Add(message);
                // true stands for the user answering OK.
                return true;
            }

            public bool? ShowMessageBox(bool isMismatchErrorMessage) => true;

            /// <summary>
            /// Reports a dialog as confirmed without showing anything.
            /// </summary>
            public bool? ShowDialog(Type type, params object[] parameters) => true;

            public void Show(Type type, params object[] parameters)
            {
            }

            public void CloseDialog()
            {
            }
        }
    }
}
