/*
 * Toolbar actions for the project tree: create, open, save, save-as, delete, move up or down, and
 * add a header or I/O module. Each action reads the current selection (SelectedNodeType together
 * with ChosenIOModule, ChosenHeader, ChosenBaseRack or ChosenProject) to pick its target. It then
 * checks position and power rules, asks the user through customDialogService, and passes the
 * change to projectManagementService or sends a Messenger request for another view to handle. Most
 * actions catch any exception and only log it, so errors never reach the caller. The Modbus
 * helpers compare each serial module parameter's Value with its ModbusValue to find or settle
 * pending edits.
 */
using System;
using System.Linq;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using IXRIFEN.MIO.Infrastructure;
using IXRIFEN.MIO.View.Localization;
using IXRIFEN.MIO.View.Services;
using IXRIFEN.MIO.View.Views;
using IXRIFEN.MIO.View.ViewModel;
using IXRIFEN.MIO.DataControlLogic;
using IXRIFEN.MIO.DataControlLogic.Models;
using IXRIFEN.MIO.DataControl.Repositories;

namespace IXRIFEN.MIO.View.TreeView
{
    /// <summary>
    /// ProjectOrganizerViewModel contains the code for managing and updating the objects in the project view tree hierarchy with which the 
    /// user can take decisions based on the objects.
    /// </summary>
    public sealed partial class ProjectOrganiserViewModel : ViewModelBase
    {
        #region Public methods
        /// <summary>
        /// Opens the create-project dialog and reloads the tree from the repository when the dialog
        /// returns a result.
        /// </summary>
        internal void ExecuteCreateProject()
        {
            try
            {
                // Refreshes the application culture before any dialog is shown whenever the stored
                // language is not English.
                if(SystemSettings.GetAppLanguage().LanguageName != "English")
                {
                    LanguageHandler.UpdateApplicationCultureInfo();
                }

                // ProjectCheck gates the whole action; when it returns false, no dialog is opened
                // and nothing is closed.
                if (ProjectCheck())
                {
                    // A null dialog result means the dialog gave no answer, and the tree is left
                    // unchanged; any non-null result, true or false, triggers the reload.
                    if (customDialogService.ShowDialog(typeof(CreateProjectView),
                        new CreateProjectViewModel(messageDialogService, customDialogService, projectManagementService)).HasValue)
                    {
                        // Rebuilds Projects from the repository, wrapping each project in a new
                        // ProjectViewModel; a null repository result leaves Projects null.
                        Projects = projectRepository.GetProjects()?.Select(p => new ProjectViewModel(p)).ToObservableCollection();

                        if(Projects?.Count > 0)
                        {
                            // The first project is selected and flagged dirty so the newly created
                            // project counts as unsaved.
                            Projects[0].IsSelected = true;
                            Projects[0].IsDirty = true;
                        }
                    }

                   // Runs whether or not the dialog produced a result, but only when ProjectCheck
                   // passed.
                   customDialogService.CloseDialog();
                }
            }
            catch (Exception ex)
            {
                logger.Log(ex, ex.Message, LogLevel.Error);
            }
        }

        /// <summary>
        /// Returns true only when ProjectCheck passes and the open request was sent; a failed check
        /// or any exception gives false.
        /// </summary>
        internal bool ExecuteOpenProject()
        {
            try
            {
                if(SystemSettings.GetAppLanguage().LanguageName != "English")
                {
                    LanguageHandler.UpdateApplicationCultureInfo();
                }

                if(ProjectCheck())
                {
                    // Empties the repository before the open request is sent, so the previous
                    // project's data is gone by the time another one is chosen.
                    projectRepository.ClearProjects();
                    // Asks the view registered under OpenExistingProjectView to run the open flow,
                    // with ExecuteOpenProject passed as the callback that receives the string
                    // reply.
                    MessengerInstance.Send(new NotificationMessageAction<string>(this, string.Empty, ExecuteOpenProject), MessengerEnums.OpenExistingProjectView.ToString());
                    return true;
                }
            }
            catch (Exception ex)
            {
                logger.Log(ex, ex.Message, LogLevel.Error);
            }

            return false;
        }

        /// <summary>
        /// Saves the project through the service and then marks the first project's changes as
        /// accepted.
        /// </summary>
        internal void ExecuteSaveProject()
        {
            // When a serial COM module is selected and its Modbus tab has edits, those edits are
            // pushed into the module first. This step runs even when IsDirty is false, because it
            // comes before the dirty check.
            if (SelectedNodeType == typeof(IOModuleViewModel)
                && ChosenIOModule?.OrderingCode == Constants.OneChSerialCOMOrderingCode
                && ModbusQueryEditor.Utilities.Constants.bIsModbusTabModified)
            {
                ModBusSelectionChanged(ChosenIOModule?.ParametersList, ChosenIOModule?.UserName);
            }


            // A clean project is not written.
            if (!IsDirty)
            {
                return;
            }

            try
            {
               
                    // With a null service the call is skipped, yet AcceptChanges below still runs.
                    projectManagementService?.SaveProjectService(null);

               
                // Accepting changes after the save keeps the dirty state in line with what was
                // just written.
                Projects[0]?.AcceptChanges();
            }
            catch (Exception ex)
            {
                logger.Log(ex, ex.Message, LogLevel.Error);
            }
        }

        /// <summary>
        /// Reports whether any serial COM module in the first project has a Modbus-related
        /// parameter whose Value differs from its ModbusValue, and gives back the first such
        /// module's UserName. It returns false with an empty name when none is found.
        /// </summary>
        private bool ValidateModbusUnSavedChanges(out string nameOfIOModule)
        {
            bool result = false;
            int count = 0;
            string ioModuleName = "";

            // A null Projects or header collection skips the scan, so the result is false with an
            // empty name.
            if (Projects != null && Projects[0].Project.HeaderCollection != null)
            {
                foreach (var header in Projects[0].Project.HeaderCollection)
                {
                    foreach (var item in header.IOModuleCollection)
                    {
                        if (item.OrderingCode == Constants.OneChSerialCOMOrderingCode && item.ParametersList != null)
                        {
                            // Step one counts differing parameters in the "Modbus Query" group.
                            // For example, a parameter with Value 5 and ModbusValue 3 makes count
                            // 1, and the module's name is recorded.
                            count = item.ParametersList?.Where(x => x.Parameter.Group.DefaultText != null && x.Parameter.Group.DefaultText == "Modbus Query" && x.Value != x.ModbusValue)?.Count() ?? 0;


                            if (count > 0)
                            {
                                ioModuleName = item.UserName;
                                break;
                            }
                            else if (count == 0)
                            {
                                // Step two runs only when step one found nothing. It is limited to
                                // "Operation mode parameters" numbered 16 through 18, so a
                                // difference in parameter 19 does not count.
                                count = item.ParametersList?.Where(x => x.Parameter.Group.DefaultText != null && x.Parameter.Group.DefaultText == "Operation mode parameters" && (x.Number >= 16 && x.Number <= 18) && x.Value != x.ModbusValue)?.Count() ?? 0;
                            }


                            if (count > 0)
                            {
                                ioModuleName = item.UserName;
                                break;
                            }
                            else if (count == 0)
                            {
                                // Step three checks the "SlaveDevice" group in the same way when
                                // the first two steps found nothing.
                                count = item.ParametersList?.Where(x => x.Parameter.Group.DefaultText != null && x.Parameter.Group.DefaultText == "SlaveDevice" && x.Value != x.ModbusValue)?.Count() ?? 0;
                            }

                            if (count > 0)
                            {
                                ioModuleName = item.UserName;
                                break;
                            }
                        }

                        // A positive count breaks out of both the module loop and the header loop,
                        // so only the first module with pending edits is reported.
                        if (count > 0)
                        {
                            break;
                        }
                    } 

                    if (count > 0)
                    {
                        break;
                    }
                }
            }

            // The result comes only from the final count, which stays 0 when no serial module was
            // found or none had differences.
            if(count > 0)
            {
                result = true;
            }

            nameOfIOModule = ioModuleName;

            return result;
        }

        /// <summary>
        /// Settles pending Modbus edits by copying each differing Value into ModbusValue, then
        /// re-announces every serial COM module so listeners reload it. Afterwards
        /// ValidateModbusUnSavedChanges finds nothing for the "Modbus Query" and "SlaveDevice"
        /// groups.
        /// </summary>
        private void DiscardModbusChanges()
        {
            if (Projects != null && Projects[0].Project.HeaderCollection != null)
            {
                foreach (var header in Projects[0].Project.HeaderCollection)
                {
                    foreach(IOModuleModel ioModule in header.IOModuleCollection)
                    {
                        if (ioModule.OrderingCode == Constants.OneChSerialCOMOrderingCode)
                        {
                            // Unlike the check above, all "Operation mode parameters" are settled
                            // here, not just numbers 16 to 18; ToList runs the filter in full
                            // before any value changes.
                            ioModule.ParametersList.Where(x => x.Parameter.Group.DefaultText != null && x.Parameter.Group.DefaultText == "Modbus Query" && x.Value != x.ModbusValue).ToList().ForEach(x => x.ModbusValue = x.Value);
                            ioModule.ParametersList.Where(x => x.Parameter.Group.DefaultText != null && x.Parameter.Group.DefaultText == "Operation mode parameters" && x.Value != x.ModbusValue).ToList().ForEach(x => x.ModbusValue = x.Value);
                            ioModule.ParametersList.Where(x => x.Parameter.Group.DefaultText != null && x.Parameter.Group.DefaultText == "SlaveDevice" && x.Value != x.ModbusValue).ToList().ForEach(x => x.ModbusValue = x.Value);
                        }
                        
                    }
                }

                // The second pass walks the view-model headers rather than the models, because the
                // messages carry IOModuleViewModel instances.
                foreach (var header in Projects[0].HeaderCollection)
                {
                    // The exact type is compared, so only an instance of exactly BaseRackViewModel
                    // takes this branch; every other header type uses its own IOModuleCollection.
                    if (header.GetType().Equals(typeof(BaseRackViewModel)))
                    {
                        // For a base rack, the I/O modules are taken from the second sub-module
                        // group and filtered to IOModuleViewModel before the cast below.
                        foreach (var ioModule in ((BaseRackViewModel)header).SubModulesGroups[1].SubModules.Where(x => x is IOModuleViewModel).ToList())
                        {
                            if (ioModule.OrderingCode == Constants.OneChSerialCOMOrderingCode)
                            {
                                // Sends each serial module under IOModuleSelected, using the same
                                // token as both notification text and message token.
                                MessengerInstance.Send(new NotificationMessage<IOModuleViewModel>((IOModuleViewModel)ioModule, MessengerEnums.IOModuleSelected.ToString()), MessengerEnums.IOModuleSelected.ToString());
                            }
                                
                        }
                       
                    }
                    else
                    {
                        foreach (var ioModule in header.IOModuleCollection)
                        {
                            if (ioModule.OrderingCode == Constants.OneChSerialCOMOrderingCode)
                            {
                                MessengerInstance.Send(new NotificationMessage<IOModuleViewModel>(ioModule, MessengerEnums.IOModuleSelected.ToString()), MessengerEnums.IOModuleSelected.ToString());
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Returns without action when Projects is null or empty.
        /// </summary>
        internal void ExecuteSaveAsProject()
        {
            // Nothing happens without a loaded project, since the project name is read from the
            // first entry below.
            if (Projects == null || Projects.Count <= 0)
            {
                return;
            }

            // Flushes Modbus tab edits into the selected serial module so the saved copy includes
            // them.
            if (SelectedNodeType == typeof(IOModuleViewModel)
                && ChosenIOModule?.OrderingCode == Constants.OneChSerialCOMOrderingCode
                && ModbusQueryEditor.Utilities.Constants.bIsModbusTabModified)
            {
                ModBusSelectionChanged(ChosenIOModule?.ParametersList, ChosenIOModule?.UserName);
            }


            // The receiver of OpenSaveFileDialog gets the current project name, which may be null,
            // and calls SaveProjectAs with the string it returns.
            MessengerInstance.Send(new NotificationMessageAction<string>(Projects[0].Project?.ProjectName, SaveProjectAs), MessengerEnums.OpenSaveFileDialog.ToString());
        }

        /// <summary>
        /// Deletes the selected I/O module or header after confirmation. I/O modules that need a
        /// header assembly are handled in the header branch.
        /// </summary>
        internal void ExecuteDelete()
        {
            try
            {
                // An I/O module that requires a header assembly fails this test and falls through
                // to the header branch below.
                if (SelectedNodeType == typeof(IOModuleViewModel) && !ChosenIOModule.IOModule.RequiresHeaderAssembly)
                {
                    if (ChosenIOModule != null && ChosenIOModule.OrderingCode == Constants.OneChSerialCOMOrderingCode && ModbusQueryEditor.Utilities.Constants.bIsModbusTabModified)
                    {
                        // Asks for an auto-save of the pending Modbus edits before the delete
                        // prompt, so they are handled before the module can be removed.
                        MessengerInstance.Send(new NotificationMessage<string>("CallForAutoSave", "CallForAutoSave"), "CallForAutoSave");

                    }
                    // A module whose version does not match is deleted after confirmation alone,
                    // without the power checks.
                    if (ChosenIOModule.IOModule.IsVersionMismatched)
                    {
                        bool? dialogResult = customDialogService.ShowMessageBox(Properties.Resources.ReplaceTheVersionAndContinueDeletion, Properties.Resources.Warning, MIOMessageBoxButtons.YesNo);

                        // A dismissed dialog gives null, which counts as No.
                        if (dialogResult.HasValue && dialogResult.Value)
                        {
                            projectManagementService.DeleteIOModuleService(ChosenIOModule?.IOModule);
                        }
                    }
                    else
                    {
                        bool? dialogResult = customDialogService.ShowMessageBox(Properties.Resources.DoYouWantToDeleteTheSelectedModule, Properties.Resources.Warning, MIOMessageBoxButtons.YesNo);

                        if (dialogResult.HasValue && dialogResult.Value)
                        {
                            // The system power check must return true, not null, for the deletion
                            // to go ahead; a null header gives null and shows the power error.
                            if (ChosenHeader?.Header?.SystemPowerConsumptionCheck(ChosenIOModule?.IOModule) == true)
                            {
                                // The field power check runs only after the system power check
                                // passes, and each failure shows its own message.
                                if (ChosenHeader?.Header?.FieldPowerDistributionCheck(ChosenIOModule?.IOModule) == true)
                                {
                                    projectManagementService.DeleteIOModuleService(ChosenIOModule?.IOModule);
                                }
                                else
                                {
                                    customDialogService.ShowMessageBox(Properties.Resources.FieldPowerDistributionErrorDetected, Properties.Resources.Error, MIOMessageBoxButtons.OK);
                                }
                            }
                            else
                            {
                                customDialogService.ShowMessageBox(Properties.Resources.SystemPowerConsumptionErrorDetected, Properties.Resources.CanNotDeleteModule, MIOMessageBoxButtons.OK);
                            }
                        }
                    }
                }
                else
                {
                    // The base-rack model is deleted instead of the header when the header is a
                    // BaseRackViewModel or requires a header assembly, so the rack and its header
                    // are removed together.
                    HeaderModel popUpChosenHeader = ChosenHeader.GetType().Equals(typeof(BaseRackViewModel)) || ChosenHeader.Header.RequiresHeaderAssembly == true ? ChosenBaseRack.BaseRackModel : ChosenHeader?.Header;

                    // The version-mismatch flag is read from ChosenHeader even when the base rack
                    // is the object being deleted.
                    if (ChosenHeader.Header.IsVersionMismatched)
                    {
                        bool? dialogResult = customDialogService.ShowMessageBox(Properties.Resources.ReplaceTheVersionAndContinueDeletion, Properties.Resources.Warning, MIOMessageBoxButtons.YesNo);

                        if (dialogResult.HasValue && dialogResult.Value)
                        {
                            projectManagementService.DeleteHeaderService(popUpChosenHeader);
                        }
                    }
                    else
                    {
                        bool? dialogResult = customDialogService.ShowMessageBox(Properties.Resources.HeaderModuleAndAllAssociatedIOModulesWillBeRemoved, Properties.Resources.Warning, MIOMessageBoxButtons.YesNo);

                        if (dialogResult.HasValue && dialogResult.Value)
                        {
                            projectManagementService.DeleteHeaderService(popUpChosenHeader);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Log(ex, ex.Message, LogLevel.Error);
            }
        }

        /// <summary>
        /// Moves the selected I/O module one slot down within its header, or moves the selected
        /// header or base rack one slot down in the project.
        /// </summary>
        internal void ExecuteMoveDown()
        {
            try
            {
                if (SelectedNodeType == typeof(IOModuleViewModel) && !ChosenIOModule.IOModule.RequiresHeaderAssembly)
                {
                    // Position is one-based. A module whose Position equals the collection count
                    // is already last and cannot move down.
                    if (ChosenIOModule.IOModule.Position != ChosenIOModule.IOModule.Header.IOModuleCollection.Count)
                    {
                        // Because Position is one-based, indexing the collection with it gives the
                        // module directly below. For example, Position 2 in a four-module list
                        // reads index 2, the third module. The move is refused when that module
                        // terminates the backplane bus.
                        if (ChosenIOModule.IOModule.Header.IOModuleCollection[ChosenIOModule.IOModule.Position].TerminatesBackplaneBus)
                        {
                            customDialogService.ShowMessageBox(Properties.Resources.CannotMoveIOModuleAfterBusTerminationModule, Properties.Resources.ModulePositionChangeNotAllowed, MIOMessageBoxButtons.OK);
                        }
                        else
                        {
                            // Both power checks are run for the proposed MoveDown, and the move
                            // happens only when both pass.
                            if (ChosenIOModule.IOModule.Header.SystemPowerConsumptionCheck(ChosenIOModule.IOModule, ModuleOperation.MoveDown))
                            {
                                if (ChosenIOModule.IOModule.Header.FieldPowerDistributionCheck(ChosenIOModule.IOModule, ModuleOperation.MoveDown))
                                {
                                    projectManagementService.MoveIOModuleDownService(ChosenIOModule.IOModule.Header, ChosenIOModule.IOModule);
                                }
                                else
                                {
                                    customDialogService.ShowMessageBox(Properties.Resources.FieldPowerDistributionErrorDetectedChangeModulePosition, Properties.Resources.ModulePositionChangeNotAllowed, MIOMessageBoxButtons.OK);
                                }
                            }
                            else
                            {
                                customDialogService.ShowMessageBox(Properties.Resources.SystemPowerConsumptionErrorDetectedChangeModulePosition, Properties.Resources.ModulePositionChangeNotAllowed, MIOMessageBoxButtons.OK);
                            }
                        }
                    }
                    else
                    {
                        customDialogService.ShowMessageBox(Properties.Resources.CannotMoveModuleDown, Properties.Resources.ModulePositionChangeNotAllowed, MIOMessageBoxButtons.OK);
                    }
                }
                else
                {
                    // For a header that requires assembly, it is the base rack that sits in the
                    // project's header list, so the last-position test uses the base rack's index.
                    if (ChosenHeader.GetType().Equals(typeof(HeaderViewModel)) && ChosenHeader.Header.RequiresHeaderAssembly)
                    {
                        // Index Count - 1 is the last slot; the method returns there with a
                        // message and no move.
                        if (projects[0]?.HeaderCollection?.IndexOf(ChosenBaseRack) == projects[0]?.HeaderCollection.Count - 1)
                        {
                            customDialogService.ShowMessageBox(Properties.Resources.CannotMoveHeaderDown, Properties.Resources.HeaderPositionChangeNotAllowed, MIOMessageBoxButtons.OK);
                            return;
                        }
                    }
                    else if (projects[0]?.HeaderCollection?.IndexOf(ChosenHeader) == projects[0]?.HeaderCollection.Count - 1) //Move head down
                    {
                        customDialogService.ShowMessageBox(Properties.Resources.CannotMoveHeaderDown, Properties.Resources.HeaderPositionChangeNotAllowed, MIOMessageBoxButtons.OK);
                        return;
                    }

                    // The move target follows the same rule as deletion: the base-rack model for
                    // racks and assembled headers, otherwise the header model.
                    if (ChosenHeader.GetType().Equals(typeof(BaseRackViewModel)) || ChosenHeader.Header.RequiresHeaderAssembly == true)
                    {
                        projectManagementService.MoveHeaderDownService(ChosenBaseRack.BaseRackModel);
                    }
                    else
                    {
                        projectManagementService.MoveHeaderDownService(ChosenHeader.Header);
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Log(ex, ex.Message, LogLevel.Error);
            }
        }

        /// <summary>
        /// Moves the selected I/O module one slot up within its header, or moves the selected
        /// header or base rack one slot up in the project.
        /// </summary>
        internal void ExecuteMoveUp()
        {
            try
            {
                if (SelectedNodeType == typeof(IOModuleViewModel) && !ChosenIOModule.IOModule.RequiresHeaderAssembly) //Move IOmodule up
                {
                    // A bus-terminating module must stay last, so it is never moved up.
                    if (ChosenIOModule.IOModule.TerminatesBackplaneBus)
                    {
                        customDialogService.ShowMessageBox(Properties.Resources.BusTerminationMustLastModuleOfMIOStation, Properties.Resources.ModulePositionChangeNotAllowed, MIOMessageBoxButtons.OK);
                    }
                    else
                    {
                        // Position 1 is the first slot, so such a module cannot move up.
                        if (ChosenIOModule.IOModule.Position != 1)
                        {
                            // Both power checks are run for the proposed MoveUp, and the move
                            // happens only when both pass.
                            if (ChosenIOModule.IOModule.Header.SystemPowerConsumptionCheck(ChosenIOModule.IOModule, ModuleOperation.MoveUp))
                            {
                                if (ChosenIOModule.IOModule.Header.FieldPowerDistributionCheck(ChosenIOModule.IOModule, ModuleOperation.MoveUp))
                                {
                                    projectManagementService.MoveIOModuleUpService(ChosenIOModule.IOModule.Header, ChosenIOModule.IOModule);
                                }
                                else
                                {
                                    customDialogService.ShowMessageBox(Properties.Resources.FieldPowerDistributionErrorDetectedChangeModulePosition, Properties.Resources.ModulePositionChangeNotAllowed, MIOMessageBoxButtons.OK);
                                }
                            }
                            else
                            {
                                customDialogService.ShowMessageBox(Properties.Resources.SystemPowerConsumptionErrorDetectedChangeModulePosition, Properties.Resources.ModulePositionChangeNotAllowed, MIOMessageBoxButtons.OK);
                            }
                        }
                        else
                        {
                            customDialogService.ShowMessageBox(Properties.Resources.CannotMoveModuleUp, Properties.Resources.ModulePositionChangeNotAllowed, MIOMessageBoxButtons.OK);
                        }
                    }
                }
                else
                {
                    // As for moving down, an assembled header is checked by its base rack's index,
                    // and index 0 refuses the move.
                    if (ChosenHeader.GetType().Equals(typeof(HeaderViewModel)) && ChosenHeader.Header.RequiresHeaderAssembly)
                    {
                        if (projects[0]?.HeaderCollection?.IndexOf(ChosenBaseRack) == 0)
                        {
                            customDialogService.ShowMessageBox(Properties.Resources.CannotMoveHeaderUp, Properties.Resources.HeaderPositionChangeNotAllowed, MIOMessageBoxButtons.OK);
                            return;
                        }
                    }
                    else if (projects[0]?.HeaderCollection?.IndexOf(ChosenHeader) == 0) //Move head up
                    {
                        customDialogService.ShowMessageBox(Properties.Resources.CannotMoveHeaderUp, Properties.Resources.HeaderPositionChangeNotAllowed, MIOMessageBoxButtons.OK);
                        return;
                    }

                    // Passes the base-rack model for racks and assembled headers, and the header
                    // model otherwise.
                    if (ChosenHeader.GetType().Equals(typeof(BaseRackViewModel)) || ChosenHeader.Header.RequiresHeaderAssembly == true)
                    {
                        projectManagementService.MoveHeaderUpService(ChosenBaseRack.BaseRackModel);
                    }
                    else
                    {
                        projectManagementService.MoveHeaderUpService(ChosenHeader.Header);
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Log(ex, ex.Message, LogLevel.Error);
            }
        }

        /// <summary>
        /// Finds the project that owns the selected node and opens the add-header flow for it.
        /// </summary>
        internal void ExecuteAddHeader()
        {
            try
            {
                ProjectViewModel popUpChosenProject = null;

                // Project and module-collection nodes use ChosenProject directly.
                if (SelectedNodeType == typeof(ProjectViewModel) || SelectedNodeType == typeof(ModuleCollectionsViewModel))
                {
                    popUpChosenProject = ChosenProject;
                }
                else if (SelectedNodeType == typeof(HeaderViewModel))
                {
                    // A header that requires assembly reaches its project through its base rack.
                    if (ChosenHeader.Header.RequiresHeaderAssembly)
                    {
                        popUpChosenProject = ChosenHeader.BaseRack.Project;
                    }
                    else
                    {
                        popUpChosenProject = ChosenHeader.Project;
                    }
                }
                else if(SelectedNodeType == typeof(IOModuleViewModel))
                {
                    popUpChosenProject = ChosenHeader.Project;
                }
                else if(SelectedNodeType == typeof(BaseRackViewModel))
                {
                    popUpChosenProject = ChosenHeader.Project;
                }
                
                // Any other node type leaves the project null, and the action does nothing.
                if (popUpChosenProject == null)
                {
                    return;
                }

                AddHeader(popUpChosenProject);
            }
            catch (Exception ex)
            {
                logger.Log(ex, ex.Message, LogLevel.Error);
            }
        }

        /// <summary>
        /// Picks where a new I/O module goes based on the selected node and passes either a
        /// container as the first argument or the selected module as the second.
        /// </summary>
        internal void ExecuteAddIOModule()
        {
            try
            {
                if(SelectedNodeType == typeof(HeaderViewModel))
                {
                    // Headers that require assembly receive new modules through their base rack.
                    if (ChosenHeader.Header.RequiresHeaderAssembly)
                    {
                        AddIOModule(ChosenBaseRack, null);
                    }
                    else
                    {
                        AddIOModule(ChosenHeader, null);
                    }
                }
                else if (SelectedNodeType == typeof(IOModuleViewModel))
                {
                    if (ChosenIOModule.IOModule.RequiresHeaderAssembly)
                    {
                        AddIOModule(ChosenBaseRack, null);
                    }
                    else
                    {
                        // A stand-alone selected module is passed as the second argument, with no
                        // container given.
                        AddIOModule(null, ChosenIOModule);
                    }
                }
                else if (SelectedNodeType == typeof(BaseRackViewModel))
                {
                    // With a base rack selected, ChosenHeader is passed as the container.
                    AddIOModule(ChosenHeader, null);
                }
            }
            catch (Exception ex)
            {
                logger.Log(ex, ex.Message, LogLevel.Error);
            }
        }
        #endregion
    }
}
