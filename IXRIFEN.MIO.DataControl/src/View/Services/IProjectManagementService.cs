using IXRIFEN.MIO.DataControl.Models;
using IXRIFEN.MIO.DataControlLogic.Models;
using System;
using System.Collections.Generic;

namespace IXRIFEN.MIO.View.Services
{
    /// <summary>
    /// Manages projects made of headers or base racks and their IO modules, including power, field
    /// power and module limit checks before a module is added.
    /// </summary>
    public interface IProjectManagementService
    {
        /// <summary>
        /// this method is used to get current operaional project to the project management service
        /// </summary>
        /// <returns></returns>
        List<ProjectModel> GetProjectsService();

        /// <summary>
        /// this method is used to get the projects definied in the project file to the project management service
        /// In a case where a project has module with additional extentions type , it will have a ioextentiontype element
        /// with the extention type. And this type is used to decide the extention type selection panels which is descirbed 
        /// in the UI.
        /// 
        /// Ex:
        /// <IoExtensionType>IM_T_STANDARD</IoExtensionType> --- For IMC Analog In
        /// <IoExtensionType>IM_T_EXTENDED</IoExtensionType> --- For WLL Input
        /// 
        /// 
        /// </summary>
        /// <returns></returns>
        List<ProjectModel> GetProjectsService(string projectFilePath);

        /// <summary>
        /// this method is used to save projects in file to the project management service
        /// </summary>
        /// <returns></returns>
        void SaveProjectService(string filePath = null);

        /// <summary>
        /// this method is used to save ioModules in file to database for IO Module manager module
        /// </summary>
        /// <returns></returns>
        void SaveIOModulesService(string OrderingCode, string UserName);

        /// <summary>
        /// this method is used to add project to the project management service
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        ProjectModel AddProjectService(string name, int FieldBusId, string filePath);

        /// <summary>
        /// this method is used to add header to the project management service
        /// </summary>
        /// <returns></returns>
        void AddHeaderService(HeaderModel headerModel);

        /// <summary>
        /// Overload that takes a base rack instead of a header model.
        /// </summary>
        void AddHeaderService(BaseRackModel baseRackModel);

        
        /// <summary>
        /// this method is used to add IO Module to the project management service - Header Model only
        /// </summary>
        /// <returns></returns>
        void AddIOModuleService(HeaderModel parent, IOModuleModel ioModuleModel, int pos = -1);

        /// <summary>
        /// this method is used to add module added to BaseRack Model
        /// </summary>
        /// <returns></returns>
        void AddIOModuleService(BaseRackModel parent, IOModuleModel ioModuleModel, int pos = -1);

        /// <summary>
        /// this method is used to delete header to the project management service
        /// </summary>
        /// <returns></returns>
        void DeleteHeaderService(HeaderModel headerModel);

        /// <summary>
        /// this method is used to delete io module in header to the project management service
        /// </summary>
        /// <returns></returns>
        void DeleteIOModuleService(IOModuleModel ioModuleModel);

        /// <summary>
        /// this method is used to move a header to upper level
        /// </summary>
        /// <returns></returns>
        void MoveHeaderUpService(HeaderModel headerModel);

        /// <summary>
        /// this method is used to move a header to lower level
        /// </summary>
        /// <returns></returns>
        void MoveHeaderDownService(HeaderModel headerModel);

        /// <summary>
        /// this method is used to move a module inside header one level up
        /// </summary>
        /// <returns></returns>
        void MoveIOModuleUpService(HeaderModel headerModel, IOModuleModel ioModuleModel);

        /// <summary>
        /// this method is used to move a module inside header one level down
        /// </summary>
        /// <returns></returns>
        void MoveIOModuleDownService(HeaderModel headerModel, IOModuleModel ioModuleModel);


        /// <summary>
        /// this method is used to change header version
        /// </summary>
        /// <returns></returns>
        void EditHeaderService(HeaderModel headerModel);

        /// <summary>
        /// this method is used to check the system power consumption before adding module to the project management service
        /// </summary>
        /// <returns></returns>
        void SystemPowerConsumptionCheckBeforeAdding(HeaderModel selectedHeader, IOModuleModel iOModuleToBeAdded, ref bool checkStatus, ref float maxPower, ref float powerAfterAdding, int moduleCount);


        /// <summary>
        /// this method is used to check the system power consumption before adding module to the project management service
        /// </summary>
        /// <returns></returns>
        void SystemPowerConsumptionCheckBeforeAdding(BaseRackModel selectedHeader, IOModuleModel iOModuleToBeAdded, ref bool checkStatus, ref float maxPower, ref float powerAfterAdding, int moduleCount);

        /// <summary>
        /// this method is used to check the system power consumption before adding module to the project management service
        /// </summary>
        /// <returns></returns>
        void SystemPowerConsumptionCheckBeforeAdding(IOModuleModel selectedModule, IOModuleModel iOModuleToBeAdded, ref bool checkStatus, ref float maxPower, ref float powerAfterAdding, int moduleCount);


        /// <summary>
        /// this method is used to check the power distribution before adding module to the project management service
        /// </summary>
        /// <returns></returns>
        void FieldPowerDistributionCheckBeforeAdding(HeaderModel selectedHeader, IOModuleModel iOModuleToBeAdded, ref bool checkStatus, ref int errorAtSlot);

        /// <summary>
        /// this method is used to check the power distribution before adding module to the project management service
        /// </summary>
        /// <returns></returns>
        void FieldPowerDistributionCheckBeforeAdding(BaseRackModel selectedHeader, IOModuleModel iOModuleToBeAdded, ref bool checkStatus, ref int errorAtSlot);

        /// <summary>
        /// this method is used to check the power distribution before adding module to the project management service
        /// </summary>
        /// <returns></returns>
        void FieldPowerDistributionCheckBeforeAdding(IOModuleModel selectedModule, IOModuleModel iOModuleToBeAdded, ref bool checkStatus, ref int errorAtSlot);

        /// <summary>
        /// The module is identified by ordering code, version and user name within the header
        /// identified by its ordering code, version and user name; updatedUserName is the new name.
        /// </summary>
        void EditIOModuleService(string orderingCode, string versionInfo, string userName, string updatedUserName, string headerOrderingCode, String headerVersion, string headerUserName);

        /// <summary>
        /// The header is found by ordering code, version and user name; a null updatedStationNumber
        /// is allowed because the parameter is nullable.
        /// </summary>
        void EditHeaderService(string headerOrderingCode, String headerVersion, string headerUserName, String updatedHeaderUserName, int? updatedStationNumber);

        /// <summary>
        /// this method is used to add ioModule check limitation by each gateway 
        /// </summary>
        /// <returns></returns>
        void IOModuleLimitCheck(HeaderModel selectedHeader, IOModuleModel iOModule, ref bool checkStatus);

        /// <summary>
        /// for replace all module tyoe adding
        /// </summary>
        /// <param name="module"></param>
        /// <param name="updatedVersion"></param>
        /// <param name="replaceAll"></param>
        /// <param name="resetToDefault"></param>
        /// <param name="isRedundantHeader"></param>
        void ChangeModuleVersionService(ModuleModel module, string updatedVersion, bool replaceAll = false, bool resetToDefault = true, bool isRedundantHeader = false);

        /// <summary>
        /// Puts the given header at position index in the project's header list.
        /// </summary>
        void ReplaceHeader(HeaderModel module,int index);

        /// <summary>
        /// this method is used to add header to the project management service for Ultra
        /// </summary>
        /// <returns></returns>
        void AddBaseRackService(BaseRackModel baseRackModel);

        /// <summary>
        /// Base rack counterpart of ReplaceHeader; it places the rack at index.
        /// </summary>
        void ReplaceBaseRackService(BaseRackModel module, int index);

        /// <summary>
        /// Loads IO modules from the file at path into the selected header.
        /// </summary>
        void ImportIOModuleCollection(HeaderModel selectedheader, string path);

    }
}
