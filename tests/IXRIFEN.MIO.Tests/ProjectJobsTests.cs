/*
 * Drives the project management service through the same steps the dialogs use. Each test creates
 * a project in its own temporary folder and adds catalogue headers, modules or a base rack. It
 * then checks the view models, the underlying project data and the files written to that folder.
 * The constructor clears the shared project list before wiring a new service to it, and Dispose
 * removes the folder, so every test starts with no project open. The AddHeader, AddModule and
 * NewBaseRack helpers build models from the static catalogues before handing them to the service,
 * and the log messages the service writes are read back from the one LogMessageRepository.
 */
using System;
using System.IO;
using System.Linq;
using IXRIFEN.MIO.DataControl.Models;
using IXRIFEN.MIO.DataControl.Repositories;
using IXRIFEN.MIO.DataControlLogic;
using IXRIFEN.MIO.DataControlLogic.Models;
using IXRIFEN.MIO.View.Localization;
using IXRIFEN.MIO.View.Services;
using Xunit;

namespace IXRIFEN.MIO.Tests
{
    /// <summary>
    /// The project jobs on the shipped catalogues, called through the project management service
    /// the way the application's dialogs call it. The repository keeps one static project list,
    /// so these tests share the "Shipped data" collection and never run side by side.
    /// </summary>
    [Collection("Shipped data")]
    public class ProjectJobsTests : IDisposable
    {
        /// <summary>
        /// The same log instance goes to every ProjectRepository built in this class, so messages
        /// written by the service during a test can be read back here, as the save and power-check
        /// tests do.
        /// </summary>
        private readonly LogMessageRepository log = new LogMessageRepository();
        private readonly IProjectManagementService service;
        /// <summary>
        /// xUnit builds a new instance of the class for each test, so each test gets its own empty
        /// folder, deleted recursively in Dispose together with any .mio, .expio or log file
        /// written into it.
        /// </summary>
        private readonly string folder = Directory.CreateTempSubdirectory().FullName;

        public ProjectJobsTests()
        {
            var repository = new ProjectRepository(log);
            // Clearing before the service is built drops projects left open by an earlier test in
            // the collection, which would otherwise still be listed by GetProjectsService().
            repository.ClearProjects();
            service = new ProjectManagementService(repository);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        /// <summary>
        /// Single throws unless exactly one catalogue entry has both the ordering code and the
        /// version, so a code with several versions, such as M-AO4, must be asked for with the
        /// version wanted.
        /// </summary>
        private static ModuleInfo Module(string orderingCode, string version = "1.0.0.0")
        {
            return IOModuleReposiratory.IOModulerDeviceDescriptionCollection.Single(m => m.General.OrderingCode == orderingCode && m.General.Version == version);
        }

        /// <summary>As the add header dialog: a catalogue header, named, numbered and put on the project's fieldbus.</summary>
        private HeaderModel AddHeader(string userName, int stationNumber)
        {
            // The header is taken from the catalogue by ordering code; Single fails the test if
            // the catalogue holds none or more than one M-MTCP-H.
            var header = new HeaderModel(HeaderReposiratory.HeaderDeviceDescriptionCollection.Single(h => h.General.OrderingCode == "M-MTCP-H"));
            header.StationNumber = stationNumber;
            header.UserName = userName;
            // Fieldbus 1 matches the second argument the Line1 projects are created with; the rack
            // projects use 2 instead.
            header.FieldBusId = 1;
            service.AddHeaderService(header);
            return header;
        }

        private IOModuleModel AddModule(HeaderModel header, string orderingCode, string version = "1.0.0.0")
        {
            // The user name takes the header's module count before the add, so the first M-DI8 is
            // "M-DI8_0" and a second is "M-DI8_1", keeping names unique on one header.
            var module = new IOModuleModel(Module(orderingCode, version)) { UserName = orderingCode + "_" + header.IOModuleCollection.Count };
            service.AddIOModuleService(header, module);
            return module;
        }

        /// <summary>As the header assembly dialog: the rack's slots filled with the header, the power supply and the adapter.</summary>
        private BaseRackModel NewBaseRack(string userName)
        {
            // The base rack catalogue is expected to hold exactly one entry; its slot
            // configuration decides which modules the rack is filled with.
            BaseRackInfo rackInfo = BaseRackReposiratory.BaseRackDescriptionCollection.Single();
            var rack = new BaseRackModel(rackInfo) { UserName = userName, Name = userName };
            foreach (RackSlotInfo slot in rackInfo.SlotConfig.RackSlots)
            {
                ModuleModel module;
                // A slot that accepts module type 17 gets an M-EIF-H header, and any other slot
                // gets the first catalogue IO module whose ModuleType the slot supports; on the
                // shipped rack this gives M-DPSU, M-EIF-H and M-ADP in slot order.
                if (slot.SupportedModules.Contains(17))
                {
                    var header = new HeaderModel(HeaderReposiratory.HeaderDeviceDescriptionCollection.Single(h => h.General.OrderingCode == "M-EIF-H"));
                    header.FieldBusId = 2;
                    // Copying the slot's primary flag is what lets the rack's PrimaryHeader
                    // resolve to this header, as checked after reopening.
                    header.IsPrimaryHeader = slot.IsPrimaryHeader;
                    header.UserName = header.OrderingCode + "_" + slot.SystemModuleSlotNo;
                    module = header;
                }
                else
                {
                    var ioModule = new IOModuleModel(IOModuleReposiratory.IOModulerDeviceDescriptionCollection.First(m => slot.SupportedModules.Contains(m.General.ModuleType)));
                    ioModule.UserName = ioModule.OrderingCode + "_" + slot.SystemModuleSlotNo;
                    module = ioModule;
                }
                // Both slot numbers come from the slot configuration, not from the order of
                // adding, and the user names above already use SystemModuleSlotNo.
                module.SlotNo = slot.SlotNo;
                module.SystemModuleSlotNo = slot.SystemModuleSlotNo;
                rack.AssemblyModules.Add(module);
            }
            return rack;
        }

        /// <summary>
        /// Reads only the static catalogues: mapping tables, icon path, tab settings and parameter
        /// defaults must all be filled in; no project or service call is needed.
        /// </summary>
        [Fact]
        public void CataloguesAreReadFromTheInstalledFolder()
        {
            var header = HeaderReposiratory.HeaderDeviceDescriptionCollection.Single(h => h.General.OrderingCode == "M-MTCP-H");
            var serial = Module("M-1R4");

            Assert.True(header.General.AMDFilePresent);
            Assert.Equal(6, header.MappingRelationships.Length);
            Assert.Equal("X", header.MasterMapping.Single().FieldBusMemoryTypes[0].MasterMemoryTypes.Single().Name);
            Assert.True(File.Exists(header.General.Icon));
            Assert.Equal("Modbus Query Editor", serial.General.TabSettings.Single().TabName.DefaultText);
            Assert.Equal("3", serial.Parameters.Single(p => p.Name.DefaultText == "Operation mode").Value);
            // Two M-AO4 entries exist, one per version, which is why the version-change and export
            // tests can ask for 1.1.0.0.
            Assert.Equal(2, IOModuleReposiratory.IOModulerDeviceDescriptionCollection.Count(m => m.General.OrderingCode == "M-AO4"));
            Assert.Equal("B3", BaseRackReposiratory.BaseRackDescriptionCollection.Single().General.AssemblyVariant);
        }

        [Fact]
        public void NewProjectIsSavedAsItsMioFileAndTheJobsAreLogged()
        {
            // The project's file path is the folder plus the project name with the .mio extension,
            // and saving writes to that path.
            ProjectModel project = service.AddProjectService("Line1", 1, folder);
            service.SaveProjectService();
            string logFile = Path.Combine(folder, "Messages.txt");
            // The log is written after the save, so it holds exactly the creation and save jobs.
            log.SaveMessageLog(logFile);

            Assert.Equal(Path.Combine(folder, "Line1.mio"), project.FilePath);
            Assert.True(File.Exists(project.FilePath));
            // Numbered newest first: number, time, type and text.
            string[] lines = File.ReadAllLines(logFile);
            // Only two lines: creating and saving each log one Info message, and nothing else in
            // the test writes to the log.
            Assert.Equal(2, lines.Length);
            Assert.StartsWith("1  ", lines[0]);
            Assert.EndsWith("  Info  Project Saved", lines[0]);
            Assert.StartsWith("2  ", lines[1]);
            Assert.EndsWith("  Info  New project created", lines[1]);
        }

        [Fact]
        public void SavedProjectOpensWithItsHeadersAndModules()
        {
            service.AddProjectService("Line1", 1, folder);
            HeaderModel header = AddHeader("Station1", 1);
            AddModule(header, "M-DI8");
            AddModule(header, "M-AI4");
            service.SaveProjectService();
            string path = Path.Combine(folder, "Line1.mio");
            // A fresh repository clears the same static list, so the project checked below is
            // rebuilt from the file rather than kept from memory.
            new ProjectRepository(log).ClearProjects();

            // Opening by path returns the open projects; Single shows the reopened file is the
            // only one.
            ProjectModel opened = service.GetProjectsService(path).Single();

            Assert.True(opened.IsInEditMode);
            HeaderModel openedHeader = opened.HeaderCollection.Single();
            Assert.Equal("Station1", openedHeader.UserName);
            Assert.Equal(new[] { "M-DI8", "M-AI4" }, openedHeader.IOModuleCollection.Select(m => m.OrderingCode));
            // The analog input sits second, behind the digital input, yet its first channel is at
            // IW 0, since the digital module's address lies in IX.
            Assert.Equal("IW 0", openedHeader.IOModuleCollection[1].ProcessDataChannels[0].LocalAddressDisplay);
        }

        [Fact]
        public void SaveAsWritesTheProjectToTheChosenFile()
        {
            service.AddProjectService("Line1", 1, folder);
            AddHeader("Station1", 1);
            string copy = Path.Combine(folder, "Copy.mio");

            // Saving with a path writes only that file; the check on Line1.mio shows the project's
            // own file is not written as well.
            service.SaveProjectService(copy);

            Assert.Contains("Station1", File.ReadAllText(copy));
            Assert.False(File.Exists(Path.Combine(folder, "Line1.mio")));
        }

        [Fact]
        public void HeaderFromTheCatalogueIsAddedToTheProject()
        {
            ProjectModel project = service.AddProjectService("Line1", 1, folder);

            HeaderModel header = AddHeader("Station1", 1);

            // Assert.Same shows the model wraps the very object stored in the project's header
            // list, so changes through either side are seen by both.
            Assert.Same(header.Header, project.Project.Headers.Single());
            Assert.Same(project, header.Project);
            Assert.Equal(3, header.ParametersList.Count);
            Assert.Equal(6, header.MappingRelationshipList.Length);
        }

        [Fact]
        public void ModulesAddedToAHeaderGetSlotsAndAddresses()
        {
            service.AddProjectService("Line1", 1, folder);
            HeaderModel header = AddHeader("Station1", 1);

            AddModule(header, "M-DI8");
            AddModule(header, "M-DI8");
            IOModuleModel serial = AddModule(header, "M-1R4");

            // Slot numbers start at 1 and follow the order the modules were added.
            Assert.Equal(new int?[] { 1, 2, 3 }, header.IOModuleCollection.Select(m => m.SlotNo));
            // The first M-DI8 uses input byte 0, so the second starts at IX 1, and its bit 7 is
            // shown as IX 1.7.
            Assert.Equal("IX 1", header.IOModuleCollection[1].ProcessDataChannels[0].LocalAddressDisplay);
            Assert.Equal("IX 1.7", header.IOModuleCollection[1].ProcessDataChannels[0].ChannelBits[7].LocalAddressDisplay);
            Assert.Equal(8, serial.ProcessDataChannels.Single(c => c.Name == "Read data").SizeoftheChannel);
            // The header's data list holds the same module objects as the view collection, in the
            // same order.
            Assert.Equal(header.IOModuleCollection.Select(m => m.IOModule), header.Header.IOModules);
        }

        [Fact]
        public void HeadersMoveUpAndDown()
        {
            ProjectModel project = service.AddProjectService("Line1", 1, folder);
            HeaderModel first = AddHeader("Station1", 1);
            HeaderModel second = AddHeader("Station2", 2);

            // Moving the first header down swaps it with the second in the project data; moving it
            // up again restores both the model collection and the data order.
            service.MoveHeaderDownService(first);
            Assert.Equal(new[] { "Station2", "Station1" }, project.Project.Headers.Select(h => h.UserName));

            service.MoveHeaderUpService(first);
            Assert.Equal(new[] { first, second }, project.HeaderCollection);
            Assert.Equal(new[] { "Station1", "Station2" }, project.Project.Headers.Select(h => h.UserName));
        }

        [Fact]
        public void ModulesMoveUpAndDownAndKeepTheirAddressesInOrder()
        {
            service.AddProjectService("Line1", 1, folder);
            HeaderModel header = AddHeader("Station1", 1);
            IOModuleModel analog = AddModule(header, "M-AI4");
            IOModuleModel serial = AddModule(header, "M-1R4");

            // After the serial module moves ahead, the analog module's first channel moves from IW
            // 0 to IW 4, so addresses are worked out again in slot order after each move.
            service.MoveIOModuleUpService(header, serial);
            Assert.Equal(new[] { serial, analog }, header.IOModuleCollection);
            Assert.Equal("IW 4", analog.ProcessDataChannels[0].LocalAddressDisplay);

            // Moving back restores the data order and returns the analog channel to IW 0.
            service.MoveIOModuleDownService(header, serial);
            Assert.Equal(new[] { "M-AI4", "M-1R4" }, header.Header.IOModules.Select(m => m.OrderingCode));
            Assert.Equal("IW 0", analog.ProcessDataChannels[0].LocalAddressDisplay);
        }

        [Fact]
        public void HeaderAndModuleAreRenamed()
        {
            service.AddProjectService("Line1", 1, folder);
            HeaderModel header = AddHeader("Station1", 1);
            IOModuleModel module = AddModule(header, "M-DO8");

            // The header is found by ordering code, version and current name "Station1", then
            // renamed "Press" and given station 5; the module edit names its header as "Press", so
            // it only matches after this edit has run.
            service.EditHeaderService("M-MTCP-H", "1.0.0.0", "Station1", "Press", 5);
            service.EditIOModuleService("M-DO8", "1.0.0.0", module.UserName, "Valves", "M-MTCP-H", "1.0.0.0", "Press");

            Assert.Equal("Press", header.Header.UserName);
            Assert.Equal(5, header.StationNumber);
            Assert.Equal("Valves", header.Header.IOModules.Single().UserName);
        }

        [Fact]
        public void ModuleAndHeaderAreDeleted()
        {
            ProjectModel project = service.AddProjectService("Line1", 1, folder);
            // The header added first, with station 2, should be the one left after the later
            // header is deleted.
            HeaderModel other = AddHeader("Station0", 2);
            HeaderModel header = AddHeader("Station1", 1);
            IOModuleModel first = AddModule(header, "M-DI8");
            IOModuleModel second = AddModule(header, "M-DI8");

            // Deleting the first module moves the second down to slot 1 and recomputes its address
            // from IX 1 to IX 0.
            service.DeleteIOModuleService(first);
            Assert.Same(second, header.IOModuleCollection.Single());
            Assert.Same(second.IOModule, header.Header.IOModules.Single());
            Assert.Equal(1, second.SlotNo);
            Assert.Equal("IX 0", second.ProcessDataChannels[0].LocalAddressDisplay);

            // Deleting the header removes it, with its remaining module, from both the model
            // collection and the project data.
            service.DeleteHeaderService(header);
            Assert.Same(other, project.HeaderCollection.Single());
            Assert.Same(other.Header, project.Project.Headers.Single());
        }

        [Fact]
        public void PowerCheckRefusesModulesBeyondTheHeadersSystemCurrent()
        {
            service.AddProjectService("Line1", 1, folder);
            HeaderModel header = AddHeader("Station1", 1);
            AddModule(header, "M-DI8");
            AddModule(header, "M-DI8");
            // The candidate module is never added; the check only works out the current that
            // adding it would draw.
            var analogOutput = new IOModuleModel(Module("M-AO4"));
            bool checkStatus = true;
            float maxPower = 0, powerAfterAdding = 0;

            // The header supplies 1000 mA, the two input modules take 100: four more analog outputs of 300 exceed it.
            service.SystemPowerConsumptionCheckBeforeAdding(header, analogOutput, ref checkStatus, ref maxPower, ref powerAfterAdding, 4);

            // The total reported is 100 + 4 × 300 = 1300 against the header's 1000, so checkStatus
            // is set to false.
            Assert.False(checkStatus);
            Assert.Equal(1000, maxPower);
            Assert.Equal(1300, powerAfterAdding);
            // The refusal is also logged, and being the newest message it is first in the list.
            Assert.StartsWith("Cannot Add New modules", log.GetMessageLogList().First().MessageText);

            // Three take the rest exactly.
            maxPower = 0;
            // 100 + 3 × 300 = 1000 equals the limit and is accepted, so checkStatus, left false by
            // the first call, is set back to true.
            service.SystemPowerConsumptionCheckBeforeAdding(header, analogOutput, ref checkStatus, ref maxPower, ref powerAfterAdding, 3);
            Assert.True(checkStatus);
        }

        [Fact]
        public void FieldPowerCheckRefusesAModuleOfAnotherVoltage()
        {
            service.AddProjectService("Line1", 1, folder);
            HeaderModel header = AddHeader("Station1", 1);
            AddModule(header, "M-DI8");
            bool checkStatus = true;
            int errorAtSlot = 0;

            // The M-LCI2 is refused beside the only module on the header, and errorAtSlot reports
            // 1, the slot of that M-DI8.
            service.FieldPowerDistributionCheckBeforeAdding(header, new IOModuleModel(Module("M-LCI2")), ref checkStatus, ref errorAtSlot);

            Assert.False(checkStatus);
            Assert.Equal(1, errorAtSlot);
        }

        [Fact]
        public void ModuleLimitCheckRefusesASecondSerialModule()
        {
            service.AddProjectService("Line1", 1, folder);
            HeaderModel header = AddHeader("Station1", 1);
            var second = new IOModuleModel(Module("M-1R4"));
            bool checkStatus = true;

            // With no serial module yet the candidate passes; once one M-1R4 is added the same
            // candidate is refused, with checkStatus reused and set to false.
            service.IOModuleLimitCheck(header, second, ref checkStatus);
            Assert.True(checkStatus);

            AddModule(header, "M-1R4");
            service.IOModuleLimitCheck(header, second, ref checkStatus);
            Assert.False(checkStatus);
        }

        [Fact]
        public void ModuleVersionIsChanged()
        {
            service.AddProjectService("Line1", 1, folder);
            HeaderModel header = AddHeader("Station1", 1);
            IOModuleModel module = AddModule(header, "M-AO4");

            service.ChangeModuleVersionService(module, "1.1.0.0");

            IOModuleModel changed = header.IOModuleCollection.Single();
            Assert.Equal("1.1.0.0", changed.VersionInfo);
            Assert.Equal(module.UserName, changed.UserName);
            Assert.Contains(changed.ParametersList, p => p.Name == "Ramp time");
            Assert.Same(changed.IOModule, header.Header.IOModules.Single());
        }

        [Fact]
        public void HeaderIsReplaced()
        {
            ProjectModel project = service.AddProjectService("Line1", 1, folder);
            HeaderModel first = AddHeader("Station1", 1);
            AddHeader("Station2", 2);
            var replacement = new HeaderModel(HeaderReposiratory.HeaderDeviceDescriptionCollection.Single(h => h.General.OrderingCode == "M-MTCP-H")) { UserName = "Uploaded" };

            // Index 1 is the position of Station2, which the replacement takes in both lists while
            // the first header stays, and the replacement is tied to the project.
            service.ReplaceHeader(replacement, 1);

            Assert.Equal(new[] { first, replacement }, project.HeaderCollection);
            Assert.Equal(new[] { first.Header, replacement.Header }, project.Project.Headers);
            Assert.Same(project, replacement.Project);
        }

        [Fact]
        public void BaseRackWithModulesIsSavedAndOpened()
        {
            // Fieldbus 2 matches the FieldBusId NewBaseRack gives its M-EIF-H header.
            service.AddProjectService("Rack1", 2, folder);
            BaseRackModel rack = NewBaseRack("Assembly1");
            service.AddBaseRackService(rack);
            var module = new IOModuleModel(Module("M-DI8")) { UserName = "Inputs" };
            // The input module goes through the overload that takes the rack, and after reopening
            // it is the rack's only IO module, apart from the three assembly modules.
            service.AddIOModuleService(rack, module);
            service.SaveProjectService();
            new ProjectRepository(log).ClearProjects();

            // The rack is stored among the project's headers and comes back from the file as a
            // BaseRackModel, which the cast needs.
            var opened = (BaseRackModel)service.GetProjectsService(Path.Combine(folder, "Rack1.mio")).Single().HeaderCollection.Single();

            Assert.Equal("M-B3", opened.OrderingCode);
            Assert.Equal(new[] { "M-DPSU", "M-EIF-H", "M-ADP" }, opened.AssemblyModules.Select(m => m.OrderingCode));
            Assert.Equal("M-EIF-H", opened.PrimaryHeader.OrderingCode);
            Assert.Equal("Inputs", opened.IOModuleCollection.Single().UserName);
        }

        [Fact]
        public void BaseRackIsReplaced()
        {
            ProjectModel project = service.AddProjectService("Rack1", 2, folder);
            service.AddBaseRackService(NewBaseRack("Assembly1"));
            BaseRackModel replacement = NewBaseRack("Assembly2");

            // Index 0 is the only rack, so the replacement takes its place in both the model
            // collection and the project data.
            service.ReplaceBaseRackService(replacement, 0);

            Assert.Same(replacement, project.HeaderCollection.Single());
            Assert.Equal("Assembly2", project.Project.Headers.Single().UserName);
        }

        [Fact]
        public void ExportedModulesAreImportedIntoAnotherHeader()
        {
            service.AddProjectService("Line1", 1, folder);
            HeaderModel source = AddHeader("Station1", 1);
            AddModule(source, "M-DI8");
            AddModule(source, "M-AO4", "1.1.0.0");
            HeaderModel target = AddHeader("Station2", 2);
            // The project is saved before the export, and the export is then read back from
            // Line1.expio in the same folder.
            service.SaveProjectService();

            // The source header is chosen by ordering code and user name.
            service.SaveIOModulesService("M-MTCP-H", "Station1");
            service.ImportIOModuleCollection(target, Path.Combine(folder, "Line1.expio"));

            Assert.Equal(new[] { "M-DI8", "M-AO4" }, target.IOModuleCollection.Select(m => m.OrderingCode));
            Assert.Equal("1.1.0.0", target.Header.IOModules[1].VersionInfo);
            // The analog output's first channel starts at QW 0 on the target header, so addresses
            // are assigned anew on import.
            Assert.Equal("QW 0", target.IOModuleCollection[1].ProcessDataChannels[0].LocalAddressDisplay);
        }

        [Fact]
        public void SecondLanguageTranslatesTheCatalogueTexts()
        {
            Language japanese = SystemSettings.SystemSetting.SupportedLanguages.Single(l => l.LanguageName == "Japanese");

            // The language file is read for the language just set, and module texts are then found
            // by the identifier the catalogue entry carries.
            SystemSettings.SetAppLanguage(japanese);
            AppLanguage.ReadLanguageFile(SystemSettings.GetAppLanguage());

            string description = Module("M-DI8").General.Description.identifier;
            Assert.Equal("8点デジタル入力、24 V DC、3 ms フィルタ", AppLanguage.GetLanguageStringForModule("M-DI8").Single(s => s.identifier == description).text);
            LanguageHandler.ChangeApplicationLangauge(japanese);
            // After the change the language's own display name is shown in that language.
            Assert.Equal("日本語", japanese.DisplayLanguageName);

            // Back to English as the language dialog does it: the catalogues are read again, then the language changes.
            HeaderReposiratory.LoadReposiratory();
            IOModuleReposiratory.LoadReposiratory();
            BaseRackReposiratory.LoadReposiratory();
            LanguageHandler.ChangeApplicationLangauge(SystemSettings.SystemSetting.SupportedLanguages.Single(l => l.LanguageName == "English"));
            // Settings are static and shared by the collection, so English is restored for the
            // later tests; its display names are then shown in English again.
            Assert.Equal(new[] { "English", "Japanese" }, SystemSettings.SystemSetting.SupportedLanguages.Select(l => l.DisplayLanguageName));
        }

        [Fact]
        public void OpeningAMissingProjectFileLeavesNoProjectOpen()
        {
            // Opening a missing file throws, and the later listing with no path shows that the
            // failed open leaves no project open.
            Assert.Throws<FileNotFoundException>(() => service.GetProjectsService(Path.Combine(folder, "Missing.mio")));

            Assert.Empty(service.GetProjectsService());
        }
    }
}
