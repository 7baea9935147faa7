/*
 * Declares the operations on the loaded project: load from the default source or from a given
 * file, save, and change the tree of headers, base racks and IO modules. The check methods return
 * void and report their outcome through ref parameters. Several edits accept either a header or a
 * base rack through overloads of the same name.
 */
using IXRIFEN.MIO.DataControl.Models;
using IXRIFEN.MIO.DataControlLogic.Models;
using System;
using System.Collections.Generic;

namespace IXRIFEN.MIO.DataControl.Repositories
{
    /// <summary>
    /// Holds the open project and changes its headers, base racks and IO modules.
    /// </summary>
    public interface IProjectRepository
    {
        event EventHandler<ProjectEventArgs> ProjectAdded;

        List<ProjectModel> GetProjects();

        List<ProjectModel> GetProjects(string filePath);

        void AddProject(ProjectModel project);

        /// <summary>
        /// filePath defaults to null, so SaveProject() can be called with no argument.
        /// </summary>
        void SaveProject(string filePath = null);

        void SaveIOModules(string OrderingCode, string UserName);

        void ClearProjects();

        void AddHeader(HeaderModel headerModel);

        void AddHeader(BaseRackModel baseRackModel);

        /// <summary>
        /// Both overloads take an optional pos of -1, so callers may omit the position.
        /// </summary>
        void AddIOModule(HeaderModel parent, IOModuleModel ioModuleModel, int pos = -1);

        void AddIOModule(BaseRackModel parent, IOModuleModel ioModuleModel, int pos = -1);

        void DeleteHeader(HeaderModel headerModel);

        void DeleteIOModule(IOModuleModel ioModuleModel);

        void MoveHeaderUp(HeaderModel headerModel);

        void MoveHeaderDown(HeaderModel headerModel);

        void MoveIOModuleUp(HeaderModel headerModel, IOModuleModel ioModuleModel);

        void MoveIOModuleDown(HeaderModel headerModel, IOModuleModel ioModuleModel);

        void EditHeader(HeaderModel headerModel);

        /// <summary>
        /// Takes the header as ordering code, version and current user name strings, plus the new
        /// user name. updatedStationNumber is int?, so null can be passed when no station number is
        /// given.
        /// </summary>
        void EditHeader(string headerOrderingCode, string headerVersion, string headerUserName, string updatedHeaderUserName, int? updatedStationNumber);

        void EditIOModule(string orderingCode, string versionInfo, string userName, string updatedUserName, string headerOrderingCode, string headerVersion, string headerUserName);

        /// <summary>
        /// Results come back only through the ref arguments. Because they are ref rather than out,
        /// C# requires the caller's variables to be assigned before the call, and the
        /// implementation may read the values passed in.
        /// </summary>
        void SystemPowerConsumptionCheckBeforeAdding(HeaderModel selectedHeader, IOModuleModel iOModuleToBeAdded, ref bool checkStatus, ref float maxPower, ref float powerAfterAdding, int moduleCount);

        void SystemPowerConsumptionCheckBeforeAdding(BaseRackModel selectedHeader, IOModuleModel iOModuleToBeAdded, ref bool checkStatus, ref float maxPower, ref float powerAfterAdding, int moduleCount);

        void SystemPowerConsumptionCheckBeforeAdding(IOModuleModel selectedModule, IOModuleModel iOModuleToBeAdded, ref bool checkStatus, ref float maxPower, ref float powerAfterAdding, int moduleCount);

        void FieldPowerDistributionCheckBeforeAdding(HeaderModel selectedHeader, IOModuleModel iOModuleToBeAdded, ref bool checkStatus, ref int errorAtSlotNo);

        void FieldPowerDistributionCheckBeforeAdding(BaseRackModel selectedHeader, IOModuleModel iOModuleToBeAdded, ref bool checkStatus, ref int errorAtSlotNo);

        void FieldPowerDistributionCheckBeforeAdding(IOModuleModel selectedModule, IOModuleModel iOModuleToBeAdded, ref bool checkStatus, ref int errorAtSlotNo);

        void IOModuleLimitCheck(HeaderModel selectedHeader, IOModuleModel iOModule, ref bool checkStatus);

        /// <summary>
        /// Only module and updatedVersion are required; replaceAll, resetToDefault and
        /// isRedundantHeader default to false, true and false.
        /// </summary>
        void ChangeModuleVersion(ModuleModel module, string updatedVersion, bool replaceAll = false, bool resetToDefault = true, bool isRedundantHeader = false);

        void UnreservedIOModule(IOModuleModel ioModule, HeaderModel header);

        void ReplaceHeader(HeaderModel headerModel, int index);

        void AddBaseRack(BaseRackModel baseRackModel);

        void RecalculateModbusQueryAddressinParameters(HeaderModel headerModel);

        void ReplaceBaseRack(BaseRackModel baseRackModel, int index);

        void ImportIOModuleCollection(HeaderModel selectedheader, string path);
    }
}
