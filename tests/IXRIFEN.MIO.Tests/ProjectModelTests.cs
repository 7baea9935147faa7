using System.Collections.Generic;
using System.Linq;
using IXRIFEN.MIO.DataControl.Models;
using IXRIFEN.MIO.DataControlLogic.Models;
using Xunit;

namespace IXRIFEN.MIO.Tests
{
    /// <summary>
    /// Headers and projects built in code from catalogue entries made here, as AddHeaderViewModel and the
    /// module picker build them from the catalogue.
    /// </summary>
    public class ProjectModelTests
    {
        private static List<DeviceMemoryType> Memory(int ix, int iw) => new List<DeviceMemoryType>
        {
            new DeviceMemoryType { Name = "Input Bit data (IX)", Size = ix },
            new DeviceMemoryType { Name = "Input word data (IW)", Size = iw },
        };

        private static HeaderModel Header(string orderingCode, int supply_mA) => new HeaderModel(new HeaderInfo
        {
            General = new HeaderGeneral { OrderingCode = orderingCode, Version = "1.0.0.0", Name = orderingCode, SystemCurrentConsumption_mA = supply_mA, MaxNumberOfIOModules = 8 },
            DeviceMemoryInfo = Memory(2, 4).ToArray(),
        });

        private static IOModuleModel Module(string orderingCode, int consumption_mA, int ix, int iw) => new IOModuleModel(new ModuleInfo
        {
            General = new ModuleGeneral { OrderingCode = orderingCode, Version = "1.0.0.0", Name = orderingCode, SystemCurrentConsumption_mA = consumption_mA, HasID = true, Description = new Description(), FieldPowerSupply = new FieldPowerSupply() },
            DeviceMemoryInfo = Memory(ix, iw),
            Parameters = new List<Parameter>(),
        });

        [Fact]
        public void AddingMovingAndDeletingModulesKeepsHeaderModulesOffsetsAndSlots()
        {
            HeaderModel header = Header("H-ETH", 1000);
            IOModuleModel input = Module("M-DI8", -50, 1, 0);
            IOModuleModel analog = Module("M-AI4", -80, 0, 8);

            header.AddIOModule(input);
            header.AddIOModule(analog);
            Assert.Equal(new[] { input.IOModule, analog.IOModule }, header.Header.IOModules);
            Assert.Equal(new int?[] { 1, 2 }, header.IOModuleCollection.Select(m => m.SlotNo));
            Assert.Equal(2 + 1, analog.ModuleOffsetIX);
            Assert.Equal(4, analog.ModuleOffsetIW);

            header.MoveUpModule(analog);
            Assert.Equal(new[] { analog.IOModule, input.IOModule }, header.Header.IOModules);
            Assert.Equal(new int?[] { 1, 2 }, header.IOModuleCollection.Select(m => m.SlotNo));
            Assert.Equal(4 + 8, input.ModuleOffsetIW);

            header.DeleteModule(analog);
            Assert.Equal(new[] { input.IOModule }, header.Header.IOModules);
            Assert.Equal(1, input.SlotNo);
            Assert.Equal(1, input.Position);
            Assert.Equal(4, input.ModuleOffsetIW);
        }

        [Fact]
        public void ProjectHeadersStayInStepOnAddRemoveAndReplace()
        {
            var project = new ProjectModel(new Project { ProjectName = "Line 1", Headers = new List<Header>() });
            HeaderModel first = Header("H-ETH", 1000);
            HeaderModel second = Header("H-PN", 1000);
            HeaderModel replacement = Header("H-CC", 1000);

            project.AddHeader(first);
            project.AddHeader(second);
            project.ReplaceHeader(replacement, 0);
            Assert.Equal(new[] { replacement.Header, second.Header }, project.Project.Headers);
            Assert.Equal(new[] { replacement, second }, project.HeaderCollection);

            project.RemoveHeader(replacement);
            Assert.Equal(new[] { second.Header }, project.Project.Headers);
            Assert.Same(project, second.Project);
        }

        [Fact]
        public void PowerCheckRefusesAModuleBeyondTheHeadersBudget()
        {
            HeaderModel header = Header("H-ETH", 200);
            header.AddIOModule(Module("M-DI8", -120, 1, 0));
            bool fits = true;
            float maxPower = 0, powerAfterAdding = 0;

            header.SystemPowerConsumptionCheckBeforeAdding(header, Module("M-AO4", -100, 0, 0), ref fits, ref maxPower, ref powerAfterAdding, 1);

            Assert.False(fits);
            Assert.Equal(200, maxPower);
            Assert.Equal(220, powerAfterAdding);

            header.SystemPowerConsumptionCheckBeforeAdding(header, Module("M-DO8", -80, 0, 0), ref fits, ref maxPower, ref powerAfterAdding, 1);
            Assert.True(fits);
        }
    }
}
