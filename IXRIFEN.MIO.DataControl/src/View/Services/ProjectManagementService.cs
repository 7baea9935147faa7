/*
 * Passes project-editing requests from the view layer to one IProjectRepository given at
 * construction, which is the only state the class holds. AddProjectService builds a new project
 * model itself and then saves system settings; every other method hands its arguments straight to
 * the matching repository method. Methods that call the repository through ?. do nothing, or
 * return null, when no repository was supplied. Others, such as the move, power-check and import
 * methods, dereference it directly and throw NullReferenceException instead. Check methods report
 * results only through ref parameters, which the repository writes back into the caller's
 * variables.
 */
using IXRIFEN.MIO.DataControl.Repositories;
using IXRIFEN.MIO.DataControl.Models;
using IXRIFEN.MIO.DataControlLogic;
using IXRIFEN.MIO.DataControlLogic.Models;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Windows;

namespace IXRIFEN.MIO.View.Services
{
    public class ProjectManagementService : IProjectManagementService
    {
        #region fields

        /// <summary>
        /// The single collaborator. A null passed to the constructor is stored as is: the ?. calls
        /// below tolerate it and the direct calls do not.
        /// </summary>
        private IProjectRepository projectRepository;

        #endregion

        #region ctor

        public ProjectManagementService(IProjectRepository projectRepository)
        {
            this.projectRepository = projectRepository;
        }

        #endregion

        #region methods

        /// <summary>
        /// Builds the project here rather than in the repository, stamping CreatedOn with local
        /// time and ToolVersion with the file version of the running assembly. It then registers
        /// the project and persists system settings. Exceptions from any step reach the caller
        /// unchanged.
        /// </summary>
        public DataControlLogic.Models.ProjectModel AddProjectService(string name, int fieldBusId, string filePath)
        {
            try
            {
                // Headers starts as an empty, non-null list, so the new project has no headers.
                // ProjectVersion is a fixed string and is not read from anywhere.
                ProjectModel projectModel = new ProjectModel(new Project
                {
                    ProjectName = name,
                    FieldBusId = fieldBusId,
                    CreatedOn = DateTime.Now,
                    Headers = new List<Header>(),
                    ProjectVersion = "0.0.0.2",
                    ToolVersion = FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetExecutingAssembly().Location).FileVersion
                });
                // FilePath and IsDirty are set before AddProject, so the repository receives the
                // model with its path in place and IsDirty already true.
                projectModel.FilePath = filePath;
                projectModel.IsDirty = true;
                // Called without ?., so a null repository throws here, after the model is built
                // and before settings are saved.
                projectRepository.AddProject(projectModel);
                // Reached only if AddProject returned without throwing.
                SystemSettings.SaveSystemSettings();
                return projectModel;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns null rather than an empty list when no repository was supplied, so callers must
        /// null-check the result.
        /// </summary>
        public List<DataControlLogic.Models.ProjectModel> GetProjectsService(string projectFilePath)
        {
            return projectRepository?.GetProjects(projectFilePath);
        }

        /// <summary>
        /// Has the same null behaviour as the overload that takes a path; the repository decides
        /// which projects come back.
        /// </summary>
        public List<DataControlLogic.Models.ProjectModel> GetProjectsService()
        {
            return projectRepository?.GetProjects();
        }

        /// <summary>
        /// A null filePath, the default, is forwarded as is, and the repository decides what path
        /// that means.
        /// </summary>
        public void SaveProjectService(string filePath = null )
        {
            try
            {
                projectRepository?.SaveProject(filePath);
            }
            catch (Exception)
            {
                throw;
            }
        }
        
        public void SaveIOModulesService(string OrderingCode, string UserName)
        {
            try
            {
                projectRepository?.SaveIOModules(OrderingCode, UserName);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public void AddHeaderService(HeaderModel headerModel)
        {
            projectRepository?.AddHeader( headerModel);
        }

        /// <summary>
        /// The overload is chosen at compile time by the argument's static type, so HeaderModel and
        /// BaseRackModel arguments reach different repository overloads.
        /// </summary>
        public void AddHeaderService(IXRIFEN.MIO.DataControl.Models.BaseRackModel baseRackModel)
        {
            projectRepository?.AddHeader(baseRackModel);
        }

        /// <summary>
        /// pos defaults to -1 and is passed through unchanged; this class gives it no meaning of
        /// its own.
        /// </summary>
        public void AddIOModuleService(HeaderModel parent, IOModuleModel ioModuleModel, int pos = -1)
        {
            projectRepository?.AddIOModule( parent, ioModuleModel, pos );
        }
        public void AddIOModuleService(IXRIFEN.MIO.DataControl.Models.BaseRackModel parent, IOModuleModel ioModuleModel, int pos = -1)
        {
            projectRepository?.AddIOModule(parent, ioModuleModel, pos);
        }

        public void DeleteHeaderService(HeaderModel headerModel)
        {
            projectRepository?.DeleteHeader( headerModel);
        }

        /// <summary>
        /// The null check runs before the repository is touched, so a null module throws
        /// ArgumentNullException even when no repository exists. DeleteHeaderService has no such
        /// check.
        /// </summary>
        public void DeleteIOModuleService(IOModuleModel ioModuleModel)
        {
            if (ioModuleModel == null)
            {
                throw new ArgumentNullException(nameof(ioModuleModel));
            }
            projectRepository?.DeleteIOModule( ioModuleModel);
        }


        /// <summary>
        /// Dereferences the repository directly, so a null repository throws here instead of being
        /// ignored as in the add and delete methods.
        /// </summary>
        public void MoveHeaderUpService(HeaderModel headerModel)
        {
            projectRepository.MoveHeaderUp( headerModel);
        }

        public void MoveHeaderDownService(HeaderModel headerModel)
        {
            projectRepository.MoveHeaderDown( headerModel);
        }

        public void MoveIOModuleUpService(HeaderModel headerModel, IOModuleModel ioModuleModel)
        {
            projectRepository.MoveIOModuleUp(headerModel, ioModuleModel);
        }

        public void MoveIOModuleDownService(HeaderModel headerModel, IOModuleModel ioModuleModel)
        {
            projectRepository.MoveIOModuleDown(headerModel, ioModuleModel);
        }

        public void EditHeaderService(HeaderModel headerModel)
        {
            projectRepository.EditHeader(headerModel);
        }

        /// <summary>
        /// Arguments keep their declared order. All seven are strings, so two values swapped at a
        /// call site still compile.
        /// </summary>
        public void EditIOModuleService(string orderingCode, string versionInfo, string userName, string updatedUserName, string headerOrderingCode, string headerVersion, string headerUserName)
        {
            projectRepository.EditIOModule(orderingCode, versionInfo, userName, updatedUserName,  headerOrderingCode, headerVersion, headerUserName); 
        }

        /// <summary>
        /// Calculates power after adding and returns if the module can be added to the selected header
        /// </summary>
        public void SystemPowerConsumptionCheckBeforeAdding(HeaderModel selectedHeader, IOModuleModel iOModuleToBeAdded,
            ref bool checkStatus, ref float maxPower, ref float powerAfterAdding, int moduleCount)
        {
            // checkStatus, maxPower and powerAfterAdding are passed by ref, so whatever the
            // repository assigns lands in the caller's variables. moduleCount goes by value, and
            // nothing is computed here.
            projectRepository.SystemPowerConsumptionCheckBeforeAdding(selectedHeader,iOModuleToBeAdded, 
                ref checkStatus, ref maxPower, ref powerAfterAdding, moduleCount);
        }
        /// <summary>
        /// Same check with a base rack as the target; the static type of the first argument picks
        /// the repository overload.
        /// </summary>
        public void SystemPowerConsumptionCheckBeforeAdding(IXRIFEN.MIO.DataControl.Models.BaseRackModel selectedHeader, IOModuleModel iOModuleToBeAdded,
            ref bool checkStatus, ref float maxPower, ref float powerAfterAdding, int moduleCount)
        {
            projectRepository.SystemPowerConsumptionCheckBeforeAdding(selectedHeader, iOModuleToBeAdded,
                ref checkStatus, ref maxPower, ref powerAfterAdding, moduleCount);
        }
        /// <summary>
        /// Variant that takes an already selected module instead of a header or rack.
        /// </summary>
        public void SystemPowerConsumptionCheckBeforeAdding(IOModuleModel selectedModule, IOModuleModel iOModuleToBeAdded,
            ref bool checkStatus, ref float maxPower, ref float powerAfterAdding, int moduleCount)
        {
            projectRepository.SystemPowerConsumptionCheckBeforeAdding(selectedModule, iOModuleToBeAdded,
                ref checkStatus, ref maxPower, ref powerAfterAdding, moduleCount);
        }


        public void FieldPowerDistributionCheckBeforeAdding(HeaderModel selectedHeader, IOModuleModel iOModuleToBeAdded,
            ref bool checkStatus, ref int errorAtSlot)
        {
            
            // checkStatus and errorAtSlot are ref parameters, so the caller's variables receive
            // whatever the repository assigns to them.
            projectRepository.FieldPowerDistributionCheckBeforeAdding(selectedHeader, iOModuleToBeAdded, 
                ref checkStatus, ref errorAtSlot);
        }
        public void FieldPowerDistributionCheckBeforeAdding(IXRIFEN.MIO.DataControl.Models.BaseRackModel selectedHeader, IOModuleModel iOModuleToBeAdded,
            ref bool checkStatus, ref int errorAtSlot)
        {

            projectRepository.FieldPowerDistributionCheckBeforeAdding(selectedHeader, iOModuleToBeAdded,
                ref checkStatus, ref errorAtSlot);
        }
            public void FieldPowerDistributionCheckBeforeAdding(IOModuleModel selectedModule, IOModuleModel iOModuleToBeAdded,
            ref bool checkStatus, ref int errorAtSlot)
        {

            projectRepository.FieldPowerDistributionCheckBeforeAdding(selectedModule, iOModuleToBeAdded,
                ref checkStatus, ref errorAtSlot);
        }

        public void EditHeaderService(string headerOrderingCode, string headerVersion, string headerUserName, string updatedHeaderUserName, int? updatedStationNumber)
        {
            // Unlike the HeaderModel overload, this one goes through ?. and does nothing without a
            // repository. A null updatedStationNumber is forwarded as is.
            projectRepository?.EditHeader(headerOrderingCode, headerVersion, headerUserName, updatedHeaderUserName, updatedStationNumber );
        }

        /// <summary>
        /// Checks if there is space available to add new module based on the IOModuleLimit set
        /// </summary>
        public void IOModuleLimitCheck(HeaderModel selectedHeader, IOModuleModel iOModule, ref bool checkStatus)
        {
            // The outcome comes back only through checkStatus, since there is no return value.
            projectRepository.IOModuleLimitCheck(selectedHeader, iOModule, ref checkStatus);
        }

        public void ChangeModuleVersionService(ModuleModel module, string updatedVersion, bool replaceAll = false, bool resetToDefault = true, bool isRedundantHeader = false)
        {
            // The defaults (replaceAll false, resetToDefault true, isRedundantHeader false) apply
            // when a caller omits them and are always forwarded explicitly.
            projectRepository?.ChangeModuleVersion(module, updatedVersion, replaceAll, resetToDefault, isRedundantHeader);
        }

        public void ReplaceHeader(HeaderModel module, int index)
        {
            // index is passed through unchanged.
            projectRepository?.ReplaceHeader(module, index);
        }
        public void AddBaseRackService(IXRIFEN.MIO.DataControl.Models.BaseRackModel baseRackModel)
        {
            projectRepository?.AddBaseRack(baseRackModel);
        }
        public void ReplaceBaseRackService(IXRIFEN.MIO.DataControl.Models.BaseRackModel module, int index)
        {
            projectRepository?.ReplaceBaseRack(module, index);
        }

        public void ImportIOModuleCollection(HeaderModel selectedheader, string path)
        {
            // Called directly on the repository, so a null repository throws; path is handed over
            // without any checks here.
            projectRepository.ImportIOModuleCollection(selectedheader, path);
        }
        #endregion

    }

}
