/*
 * Runs the commands behind the project organiser's device tree: adding, editing, deleting,
 * reordering, reserving and checking headers and I/O modules, plus version change, reset to
 * defaults, download and import. Handlers that take a general tree node first pick the case by its
 * exact runtime type, then hand off to typed overloads, to projectManagementService, or to
 * MessengerInstance with a string token. Most handlers act on the shared selection (ChosenHeader,
 * ChosenIOModule, ChosenBaseRack) and on projects[0] rather than only on the passed node. Their
 * can-execute predicates all look at the first project's lock and online state, and most of them
 * also check the static add-module-dialog flag.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using IXRIFEN.MIO.DataControlLogic.Models;
using IXRIFEN.MIO.DataControl.Repositories;
using IXRIFEN.MIO.DataControl.Models;
using IXRIFEN.MIO.Infrastructure;
using IXRIFEN.MIO.View.Services;
using IXRIFEN.MIO.View.Properties;
using IXRIFEN.MIO.View.ViewModel;
using ModbusConstants = IXRIFEN.MIO.ModbusQueryEditor.Utilities.Constants;
using System;
using System.Linq;

namespace IXRIFEN.MIO.View.TreeView
{
    /// <summary>
    /// Contains all the logic for working with the TreeView.
    /// </summary>
    public sealed partial class ProjectOrganiserViewModel: ViewModelBase
    {
        /// <summary>
        /// Represent Add header to the project
        /// </summary>
        /// <param name="item"></param>
        private void AddHeader(TreeNodeViewModel item)
        {
            // A null item gives a null type, so no branch matches and nothing is added. The checks
            // compare exact types, so a node matches only the branch written for its own class.
            Type itemType = item?.GetType();
            if (itemType == typeof(ProjectViewModel))
            {
                // A project node receives the new header directly.
                AddHeader((ProjectViewModel)item);
            }
            else if (itemType == typeof(HeaderViewModel))
            {
                // For a header node, the owning project is used; if it is null, null is passed on
                // to the project overload.
                AddHeader(((HeaderViewModel)item)?.Project);
            }
            else if (itemType == typeof(IOModuleViewModel))
            {
                // An I/O module node reaches its project through its parent header, and either
                // null step passes null on.
                AddHeader(((IOModuleViewModel)item)?.Header?.Project);
            }
            else if (itemType == typeof(BaseRackViewModel))
            {
                // A base rack node adds to its own project.
                AddHeader(((BaseRackViewModel)item)?.Project);
            }
        }

        /// <summary>
        /// Can add header?
        /// </summary>
        /// <param name="item"></param>
        /// <returns>true or false</returns>
        private bool CanAddHeader(TreeNodeViewModel item)
        {
            // Only the first project is consulted, and with no projects the command is disabled.
            if (Projects.Count > 0)
            {
                // Enabled only when that project is unlocked, the view is offline and the static
                // add-module dialog flag is clear.
                return (Projects[0].IsLocked == false && IsOnline == false && Constants.IsAddModuleDialogueOpen == false) ? true : false;
            }
            return false;
        }

        /// <summary>
        /// Edit header details
        /// </summary>
        /// <param name="header"></param>
        private void EditHeaderDetails(HeaderViewModel header)
        {
            // With no header selected, the command does nothing.
            if (header == null)
            {
                return;
            }
            // The typed edit routine does the actual work once a header is known.
            EditHeader(header);
        }

        /// <summary>
        /// Can edit header details?
        /// </summary>
        /// <param name="item"></param>
        /// <returns>true or false</returns>
        private bool CanEditHeaderDetails(HeaderViewModel item)
        {
            // Uses the same gate as adding a header, so it doesn't depend on which header is
            // passed.
            return (this.Projects.Count > 0 && this.Projects[0].IsLocked == false &&
               this.IsOnline == false && Constants.IsAddModuleDialogueOpen == false);
        }

        /// <summary>
        /// AddIOModule
        /// </summary>
        /// <param name="item"></param>
        private void AddIOModule(TreeNodeViewModel item)
        {
            // The arguments are arranged by node type: a header or base rack is passed as the
            // first argument with null as the second, and an I/O module node goes second with null
            // first.
            Type itemType = item?.GetType();
            if (itemType == typeof(HeaderViewModel))
            {
                AddIOModule((HeaderViewModel)item, null);
            }
            else if (itemType == typeof(IOModuleViewModel))
            {
                AddIOModule(null, (IOModuleViewModel)item);
            }
            else if (itemType == typeof(BaseRackViewModel))
            {
                AddIOModule((BaseRackViewModel)item, null);
            }
        }

        /// <summary>
        /// Canaddmodule
        /// </summary>
        /// <param name="item"></param>
        /// <returns>true or false</returns>
        private bool CanAddIOModule(TreeNodeViewModel item)
        {
            // Adding modules is blocked while the first project is locked, while online, or while
            // an add-module dialog is already open.
            return (Projects.Count > 0 && Projects[0].IsLocked == false &&
                IsOnline == false && Constants.IsAddModuleDialogueOpen == false);

        }

        /// <summary>
        /// Edit Io Module details
        /// </summary>
        /// <param name="ioModule"></param>
        private void EditIOModuleDetails(IOModuleViewModel ioModule)
        {
            // A null module means nothing is selected, and the call returns without editing.
            if (ioModule == null)
            {
                return;
            }
            // The typed edit routine does the actual work once a module is known.
            EditIOModule(ioModule);
        }

        /// <summary>
        /// Can edit Io module
        /// </summary>
        /// <param name="header"></param>
        /// <returns></returns>
        private bool CanEditIOModuleDetails(IOModuleViewModel item)
        {
            // Same gate as the other editing commands.
            return (this.Projects.Count > 0 && this.Projects[0].IsLocked == false &&
              this.IsOnline == false && Constants.IsAddModuleDialogueOpen == false);
        }

        /// <summary>
        /// DeleteIOModule
        /// </summary>
        /// <param name="item"></param>
        private void DeleteIOModule(TreeNodeViewModel item)
        {
            // A null node stops here before any dialog is shown.
            Type itemType = item?.GetType();
            if (itemType == null)
            {
                return;
            }

            // This branch works on ChosenIOModule, not on item, so the tree selection and
            // ChosenIOModule must refer to the same module.
            if (itemType == typeof(IOModuleViewModel))
            {
                //Check if CODESYS version mismatch is exist
                if (ChosenIOModule.IOModule.IsVersionMismatched == true)
                {
                    // When the module's version is mismatched, one Yes/No confirmation is enough,
                    // and the module is deleted without the power checks.
                    var result = customDialogService.ShowMessageBox(Properties.Resources.ReplaceTheVersionAndContinueDeletion,
                    Properties.Resources.Warning, MIOMessageBoxButtons.YesNo, false);
                    // ShowMessageBox returns a nullable bool, and only an explicit true (Yes)
                    // continues; null or false cancels the deletion.
                    if (result != null && result == true)
                    {
                        //Delete the selected IOmdoule
                        projectManagementService.DeleteIOModuleService(ChosenIOModule?.IOModule);
                    }
                }
                else
                {
                    // When the version is not mismatched, the user confirms first, and then the
                    // removal must pass both power checks.
                    var result = customDialogService.ShowMessageBox(Properties.Resources.DoYouWantToDeleteTheSelectedModule,
                   Properties.Resources.Warning, MIOMessageBoxButtons.YesNo, false);
                    if (result != null && result == true)
                    {
                        // The system power consumption check runs first, with the DELETE
                        // operation. The field power distribution check runs only if it passes,
                        // and the module is deleted only if both return true.
                        bool? sysResult = ChosenHeader?.Header?.SystemPowerConsumptionCheck(ChosenIOModule?.IOModule, ModuleOperation.DELETE);
                        if (sysResult.Value)
                        {
                            bool? fielResult = ChosenHeader?.Header?.FieldPowerDistributionCheck(ChosenIOModule?.IOModule, ModuleOperation.DELETE);
                            if (fielResult.Value)
                            {
                                //Delete the selected IOmdoule
                                projectManagementService.DeleteIOModuleService(ChosenIOModule?.IOModule);
                            }
                            else
                            {
                                // The field power check failed, so the module stays and an error
                                // is shown.
                                customDialogService.ShowMessageBox(Properties.Resources.FieldPowerDistributionErrorDetected, Properties.Resources.Error);
                            }
                        }
                        else
                        {
                            // The system power check failed, so the field check is skipped and the
                            // module stays.
                            customDialogService.ShowMessageBox(Properties.Resources.SystemPowerConsumptionErrorDetected, Properties.Resources.Error);
                        }
                    }
                }
            }
            else
            {
                //Check if CODESYS version mismatch is exist
                if (ChosenHeader.Header.IsVersionMismatched == true)
                {
                    // Every node type other than an I/O module reaches this path, and it deletes
                    // ChosenHeader. A version mismatch asks only the replace-version question.
                    var result = customDialogService.ShowMessageBox(Properties.Resources.ReplaceTheVersionAndContinueDeletion,
                    Properties.Resources.Warning, MIOMessageBoxButtons.YesNo, false);
                    if (result != null && result == true)
                    {
                        //Delete the selected module
                        projectManagementService.DeleteHeaderService(ChosenHeader?.Header);
                    }
                }
                else
                {
                    // In the normal case the user is warned that the header and all of its I/O
                    // modules will be removed.
                    var result = customDialogService.ShowMessageBox(Properties.Resources.HeaderModuleAndAllAssociatedIOModulesWillBeRemoved,
                    Properties.Resources.Warning, MIOMessageBoxButtons.YesNo, false);
                    // Deletion goes ahead only on an explicit Yes.
                    if (result != null && result == true)
                    {
                        // A base rack passes its BaseRackModel to the service, and a plain header
                        // passes its Header model. The check is for the exact BaseRackViewModel
                        // type.
                        if(ChosenHeader.GetType().Equals(typeof(BaseRackViewModel)))
                            projectManagementService.DeleteHeaderService(((BaseRackViewModel)ChosenHeader)?.BaseRackModel);
                        else
                            projectManagementService.DeleteHeaderService(ChosenHeader?.Header);
                    }
                }
            }
        }

        /// <summary>
        /// Can delete io module if the io module isn't locked
        /// </summary>
        /// <param name="item"></param>
        /// <returns>true or false</returns>
        private bool CanDeleteIOModule(TreeNodeViewModel item)
        {
            // Same lock, online and dialog gate as the add and edit commands.
            return (this.Projects.Count > 0 && this.Projects[0].IsLocked == false &&
               this.IsOnline == false && Constants.IsAddModuleDialogueOpen == false);
        }

        /// <summary>
        /// ChangeVersion
        /// </summary>
        /// <param name="item"></param>
        private void ChangeVersion(ModuleViewModel module)
        {
            if (module == null)
            {
                return;
            }

            // The new version is applied first. The call is told whether the chosen header needs a
            // header assembly, so ChosenHeader must be set.
            ExecuteChangeVersion(module, ChosenHeader.Header.RequiresHeaderAssembly);

            //Ensure the IOModules
            if (SelectedNodeType.Equals(typeof(IOModuleViewModel)))
            {
                // Only a selected I/O module whose ordering code is the one-channel serial COM
                // code triggers the Modbus follow-up.
                if (ChosenIOModule?.OrderingCode == Constants.OneChSerialCOMOrderingCode)
                {
                    //avoid displaying the modbus messages twice
                    if (ModbusConstants.bIsModbusTabModified)
                    {
                        // The Modbus selection is refreshed only while the static Modbus-tab flag
                        // is set, so the Modbus messages are not shown twice.
                        ModBusSelectionChanged(ChosenIOModule?.ParametersList, ChosenIOModule?.UserName);
                    }
                }
            }
        }

        /// <summary>
        /// Can change version
        /// </summary>
        /// <param name="item"></param>
        /// <returns>true or false</returns>
        private bool CanChangeVersion(ModuleViewModel item)
        {
            // Besides the usual gate, unknown modules cannot change version.
            return (this.Projects.Count > 0 && this.Projects[0].IsLocked == false &&
                this.IsOnline == false && IsUnknownModule(item) == false && Constants.IsAddModuleDialogueOpen == false);
        }

        /// <summary>
        /// Move a module up in device tree list
        /// </summary>
        /// <param name="item"></param>
        private void MoveUp(TreeNodeViewModel item)
        {
            try
            {
                //Move up the selected module
                if (item?.GetType() == typeof(IOModuleViewModel))
                {
                    // The node is the module to move, and its Position counts from 1.
                    var ioModule = ((IOModuleViewModel)item);
                    if (ioModule == null)
                    {
                        return;
                    }
                    // Position 1 is the top slot under its header, so it cannot move up. For
                    // example, a module at position 3 is checked for moving to position 2.
                    if (ioModule.IOModule.Position != 1)
                    {
                        // The power checks are told the operation is MOVEUP, so they judge the
                        // order after the move. The system check must pass before the field check
                        // runs.
                        bool sysResult = ioModule.IOModule.Header.SystemPowerConsumptionCheck(ioModule.IOModule, ModuleOperation.MOVEUP);
                        if (sysResult == true)
                        {
                            bool fielResult = ioModule.IOModule.Header.FieldPowerDistributionCheck(ioModule.IOModule, ModuleOperation.MOVEUP);
                            if (fielResult == true)
                            {
                                // Both checks passed, so the service swaps the module upward
                                // within its header.
                                projectManagementService.MoveIOModuleUpService(ioModule.IOModule.Header, ioModule.IOModule);
                            }
                            else if (fielResult == false)
                            {
                                // The move is refused because the field power distribution would
                                // fail at the new position.
                                customDialogService.ShowMessageBox(Properties.Resources.FieldPowerDistributionErrorDetectedChangeModulePosition,
                                Properties.Resources.ModulePositionChangeNotAllowed);
                            }
                        }
                        else if (sysResult == false)
                        {
                            // The move is refused because the system power consumption would fail,
                            // and the field check is skipped.
                            customDialogService.ShowMessageBox(Properties.Resources.SystemPowerConsumptionErrorDetectedChangeModulePosition,
                            Properties.Resources.ModulePositionChangeNotAllowed);
                        }
                    }
                    else
                    {
                        // The module is already first, so nothing moves.
                        customDialogService.ShowMessageBox(Properties.Resources.CannotMoveModuleUp, Properties.Resources.ModulePositionChangeNotAllowed);
                    }
                }
                else
                {
                    // Any node that is not an I/O module is handled as a header here.
                    var header = ((HeaderViewModel)item);
                    if (header == null)
                    {
                        return;
                    }
                    // The index is looked up for the chosenHeader field in the first project's
                    // HeaderCollection, not for item.
                    int? chosenHeaderIndex = projects[0]?.HeaderCollection?.IndexOf(chosenHeader);
                    // Index 0 is the top header, so it stays in place. For example, with headers
                    // A, B and C, choosing A is refused.
                    if (chosenHeaderIndex.Value == 0)
                    {
                        customDialogService.ShowMessageBox(Properties.Resources.CannotMoveModuleUp, Properties.Resources.ModulePositionChangeNotAllowed);
                        return;
                    }
                    else
                    {
                        // A base rack passes its BaseRackModel, cast to HeaderModel, so the
                        // service gets the rack model instead of the header view's model.
                        if(header.GetType().Equals(typeof(BaseRackViewModel)))
                            projectManagementService.MoveHeaderUpService((HeaderModel)((BaseRackViewModel)header).BaseRackModel);
                        else
                            projectManagementService.MoveHeaderUpService(header.Header);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Can move up
        /// </summary>
        /// <param name="item"></param>
        /// <returns>true or false</returns>
        private bool CanMoveUp(TreeNodeViewModel item)
        {
            // Unlike the add and edit gates, moving needs the image tab to be active and reads the
            // online state from the first project. It does not look at the add-module dialog flag.
            return (this.Projects.Count > 0 && this.Projects[0].IsLocked == false && this.CurrentSelectedTab == "ImageTab" &&
                (this.Projects[0].IsOnline == false && this.CurrentSelectedTab == "ImageTab"));
        }

        /// <summary>
        /// Move a module down in device tree list
        /// </summary>
        /// <param name="item"></param>
        private void MoveDown(TreeNodeViewModel item)
        {
            try
            {
                if (item?.GetType() == typeof(IOModuleViewModel))
                {
                    // The node is the module to move, and its Position runs from 1 to the module
                    // count.
                    var ioModule = ((IOModuleViewModel)item);
                    if (ioModule == null)
                    {
                        return;
                    }
                    // The last slot equals the count of the header's modules. For example, with 4
                    // modules, a module at position 4 cannot move down.
                    if (ioModule.IOModule.Position != ioModule.IOModule.Header.IOModuleCollection.Count)
                    {
                        // The power checks are told the operation is MOVEDOWN, so they judge the
                        // order after the move. The system check must pass before the field check
                        // runs.
                        bool sysResult = ioModule.IOModule.Header.SystemPowerConsumptionCheck(ioModule.IOModule, ModuleOperation.MOVEDOWN);
                        if (sysResult == true)
                        {
                            // The field check reads item's module, while the service call below
                            // passes ChosenIOModule's model as the module to move.
                            bool fielResult = ioModule.IOModule.Header.FieldPowerDistributionCheck(ioModule.IOModule, ModuleOperation.MOVEDOWN);
                            if (fielResult == true)
                            {
                                //Move Down the selected IOModule
                                projectManagementService.MoveIOModuleDownService(ioModule.IOModule.Header, ChosenIOModule.IOModule);
                            }
                            else if (fielResult == false)
                            {
                                // The move is refused because the field power distribution would
                                // fail at the new position.
                                customDialogService.ShowMessageBox(Properties.Resources.FieldPowerDistributionErrorDetectedChangeModulePosition,
                                Properties.Resources.ModulePositionChangeNotAllowed);
                            }
                        }
                        else if (sysResult == false)
                        {
                            // The move is refused because the system power consumption would fail,
                            // and the field check is skipped.
                            customDialogService.ShowMessageBox(Properties.Resources.SystemPowerConsumptionErrorDetectedChangeModulePosition,
                            Properties.Resources.ModulePositionChangeNotAllowed);
                        }
                    }
                    else
                    {
                        // The module is already last, so nothing moves.
                        customDialogService.ShowMessageBox(Properties.Resources.CannotMoveModuleDown, Properties.Resources.ModulePositionChangeNotAllowed);
                    }
                }
                else
                {
                    // Any node that is not an I/O module is handled as a header here.
                    var header = ((HeaderViewModel)item);
                    if (header == null)
                    {
                        return;
                    }
                    // The chosenHeader field's index is found in the first project's header list.
                    int? chosenHeaderIndex = projects[0]?.HeaderCollection?.IndexOf(chosenHeader);
                    // The last index is the count minus 1. For example, with three headers, index
                    // 2 cannot move down.
                    if (chosenHeaderIndex.Value == projects[0].HeaderCollection.Count - 1)
                    {
                        // Unlike MoveUp, this uses header-specific text for the refusal.
                        customDialogService.ShowMessageBox(Properties.Resources.CannotMoveHeaderDown, Properties.Resources.HeaderPositionChangeNotAllowed);
                        return;
                    }
                    else
                    {
                        // A base rack passes its rack model cast to HeaderModel, and other headers
                        // pass their Header.
                        if (header.GetType().Equals(typeof(BaseRackViewModel)))
                            projectManagementService.MoveHeaderDownService((HeaderModel)((BaseRackViewModel)header).BaseRackModel);
                        else
                            projectManagementService.MoveHeaderDownService(header.Header);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Can move down
        /// </summary>
        /// <param name="item"></param>
        /// <returns>true or false</returns>
        private bool CanMoveDown(TreeNodeViewModel item)
        {
            return (this.Projects.Count > 0 && this.Projects[0].IsLocked == false && this.CurrentSelectedTab == "ImageTab" &&
                (this.Projects[0].IsOnline == false && this.CurrentSelectedTab == "ImageTab"));
        }

        /// <summary>
        /// Represents check header
        /// </summary>
        /// <param name="item"></param>
        private void CheckHeader(TreeNodeViewModel item)
        {
            // The node is first reduced to a HeaderModel, and that model is what gets sent for
            // checking.
            Type itemType = item?.GetType();
            HeaderModel header = null;

            if (itemType == typeof(HeaderViewModel))
            {
                // A header node uses its own model.
                header = ((HeaderViewModel)item)?.Header;
            }
            else if (itemType == typeof(IOModuleViewModel))
            {
                var IOmodule = ((IOModuleViewModel)item);
                if (IOmodule == null)
                {
                    return;
                }

                // When a module's parent header view is a base rack, its BaseRackModel is used,
                // and otherwise the parent's Header.
                header = (bool)(IOmodule.Header?.GetType().Equals(typeof(BaseRackViewModel))) ?
                   ((BaseRackViewModel)IOmodule.Header)?.BaseRackModel : IOmodule.Header?.Header;

                // A module without a resolvable header sends nothing.
                if (header == null)
                {
                    return;
                }
            }
            else if (itemType == typeof(BaseRackViewModel))
            {
                // A base rack node uses its rack model.
                header = ((BaseRackViewModel)item)?.BaseRackModel;
            }

            //Send the item to header check
            if (header.GetType().Equals(typeof(BaseRackModel)))
            {
                // MVVM Light delivers by the message's static type and token, so a BaseRackModel
                // sent here reaches listeners registered for BaseRackModel with the "CheckHeader"
                // token.
                MessengerInstance.Send((BaseRackModel)header, "CheckHeader");
            }
            else
            {
                // A header that needs a header assembly is checked through ChosenBaseRack's rack
                // model, not through itself.
                if (header.RequiresHeaderAssembly == true)
                {
                    MessengerInstance.Send(this.ChosenBaseRack.BaseRackModel, "CheckHeader");
                }
                else
                {
                    // A plain header is sent typed as HeaderModel with the same token.
                    MessengerInstance.Send(header, "CheckHeader");
                }
            }
        }

        /// <summary>
        /// Toggle Module Reserve
        /// </summary>
        /// <param name="item"></param>
        private void ToggleModuleReserve(ModuleViewModel item)
        {
            try
            {
                //reserve or  unreserve IO modulees
                bool isPowerConsumptionPermitted = true;
                // maxPower and powerAfterUnreserving are ref outputs of the power check and stay 0
                // unless it writes them.
                float maxPower = 0;
                float powerAfterUnreserving = 0;

                // Only I/O module nodes can toggle, and any other node does nothing.
                if (item?.GetType() == typeof(IOModuleViewModel))
                {
                    var ioModule = ((IOModuleViewModel)item);
                    if (ioModule == null)
                    {
                        return;
                    }
                    // The owning model is resolved the same way as in CheckHeader, so a module
                    // under a base rack uses the rack model.
                    HeaderModel headerModel = (bool)(ioModule.Header?.GetType().Equals(typeof(BaseRackViewModel))) ?
                       ((BaseRackViewModel)ioModule.Header)?.BaseRackModel : ioModule.Header?.Header;

                    // An identified, unreserved module becomes reserved. The else branch is taken
                    // both for reserved modules and for unreserved ones whose HasID is false.
                    if (ioModule.HasID == true && ioModule.IOModule.IsReserved == false)
                    {
                        // The module type becomes 80, the slot number is cleared to null and the
                        // system slot label becomes "R". The slot numbers are then recomputed for
                        // the header.
                        ioModule.IsReserved = true;
                        ioModule.IOModule.ModuleType = 80;
                        ioModule.IOModule.SlotNo = new int?();
                        ioModule.IOModule.SystemModuleSlotNo = "R";
                        //update the slot number logic after reserving the io module
                        headerModel.UpdateSlotNumberAfterReservingIOModule(ioModule.IOModule);

                        // The same node is sent again as "IOModuleSelected" so that listeners
                        // refresh their view of the changed module.
                        MessengerInstance.Send(new NotificationMessage<IOModuleViewModel>(ioModule, "IOModuleSelected"),
                            "IOModuleSelected");
                        // IsDirty marks the project as having unsaved changes.
                        IsDirty = true;
                        // A hint with the module's user name is added to the message list.
                        messageRepository.AddNewMessage(string.Format(Properties.Resources.MarkedAsReservedModule, ioModule.UserName),
                        MessageTypes.DESCRIPTIVEHINTMESSAGE);
                    }
                    else
                    {
                        //Check for Power Consumption Logic for the project break rack moduule b4 reserving & unreserving IO Modules
                        headerModel.SystemPowerConsumptionCheckForModifications(ioModule.IOModule, ioModule.IOModule, ref isPowerConsumptionPermitted, ref maxPower, ref powerAfterUnreserving, 1);
                        // Unreserving is allowed only if the power check left
                        // isPowerConsumptionPermitted true. Reserving skips this check.
                        if (isPowerConsumptionPermitted == true)
                        {
                            ioModule.IsReserved = false;
                            // The module type is restored from the device description with the
                            // same ordering code and version. SingleOrDefault expects at most one
                            // match and throws if there are several.
                            var moduleinfo = IOModuleReposiratory.IOModulerDeviceDescriptionCollection.SingleOrDefault(m =>
                            m.General.OrderingCode == ioModule.OrderingCode && m.General.Version == ioModule.VersionInfo);
                            ioModule.IOModule.ModuleType = moduleinfo.General.ModuleType;
                            // The "R" slot label is cleared, and the header's slot numbering is
                            // recomputed with the module counted again.
                            ioModule.IOModule.SystemModuleSlotNo = string.Empty;
                            //update the slot number logic after unreserving the io module
                            headerModel.UpdateSlotNumberAfterUnreservingIOModule(ioModule.IOModule);

                            // The node is sent again as "IOModuleSelected" after unreserving as
                            // well.
                            MessengerInstance.Send(new NotificationMessage<IOModuleViewModel>(ioModule, "IOModuleSelected"),
                           "IOModuleSelected");
                            // The project is marked as changed and a hint naming the module is
                            // added.
                            IsDirty = true;
                            messageRepository.AddNewMessage(string.Format(Properties.Resources.MarkedAsUnreservedModule, ioModule.UserName),
                            MessageTypes.DESCRIPTIVEHINTMESSAGE);
                        }
                        else
                        {
                            // maxPower and powerAfterUnreserving are filled in by the power check and
                            // reported as the shortfall that blocks unreserving.
                            customDialogService.ShowMessageBox(string.Format(Properties.Resources.CannotUnreservedTheModules, maxPower, powerAfterUnreserving),
                                    Properties.Resources.Error);
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Can Toggle Module Reserve if the ModuleType is R
        /// </summary>
        /// <param name="item"></param>
        /// <returns>true or false</returns>
        private bool CanToggleModuleReserve(ModuleViewModel module)
        {
            // Reserving is blocked for unknown modules and when the first project is locked or
            // online.
            return (this.Projects.Count > 0 && this.Projects[0].IsLocked == false &&
                this.Projects[0].IsOnline == false && IsUnknownModule(module) == false
                && Constants.IsAddModuleDialogueOpen == false) ? true : false;
        }

        /// <summary>
        /// Add SecuritSetting
        /// </summary>
        /// <param name="item"></param>
        private void AddSecuritSetting(TreeNodeViewModel item)
        {
            // A null node or a node of an unlisted type, such as a base rack, adds no security
            // setting.
            Type itemType = item?.GetType();
            if (itemType == typeof(ProjectViewModel))
            {
                //Add security setting
                AddSecuritSetting((ProjectViewModel)item);
            }
            else if (itemType == typeof(HeaderViewModel))
            {
                // A header node adds the setting to its owning project.
                AddSecuritSetting(((HeaderViewModel)item)?.Project);
            }
            else if (itemType == typeof(IOModuleViewModel))
            {
                // An I/O module node reaches the project through its header.
                AddSecuritSetting(((IOModuleViewModel)item)?.Header?.Project);
            }
        }

        /// <summary>
        /// Can AddSecuritSetting
        /// </summary>
        /// <param name="item"></param>
        /// <returns>true or false</returns>
        private bool CanAddSecuritSetting(TreeNodeViewModel item)
        {
            // This gate checks only the first project's lock and online state, and not the
            // add-module dialog flag.
            return (this.Projects.Count > 0 && this.Projects[0].IsLocked == false &&this.Projects[0].IsOnline == false) ? true : false;
        }

        /// <summary>
        /// Reset To Default
        /// </summary>
        /// <param name="item"></param>
        private void ResetToDefault(ModuleViewModel item)
        {
            // The OK/Cancel confirmation returns true only for OK.
            var result = customDialogService.ShowMessageBox(Properties.Resources.WantToResetTheValuesToDefault,
            Properties.Resources.ResetToDefault, MIOMessageBoxButtons.OKCancel, false);

            if (result != null && result == true)
            {
                // The module restores its own default parameter values.
                item?.ResetParametersToDefault();

                //Update the default ModBus values
                if (item?.OrderingCode == Constants.OneChSerialCOMOrderingCode)
                {
                    // For the serial COM module, the reset parameter list is sent to the Modbus
                    // editor with the "LoadModbusEditorTabData" token.
                    MessengerInstance.Send(item?.ParametersList, "LoadModbusEditorTabData");
                }
            }
            // The node is marked selected again whether or not the reset was confirmed.
            item.IsSelected = true;
        }

        /// <summary>
        /// HardwareSwitchButton
        /// </summary>
        /// <param name="item"></param>
        private void HardwareSwitchButton(ModuleViewModel item)
        {
            // A string message is sent with the "UpdateCommunicationMode" token, and item is not
            // part of it.
            MessengerInstance.Send("UpdateCommunicationMode", "UpdateCommunicationMode");
        }

        /// <summary>
        /// Downloads the IO Modules
        /// </summary>
        /// <param name="item"></param>
        private void DownloadIO(ModuleViewModel item)
        {
            try
            {
                // The project is saved first, and then the I/O modules are downloaded.
                ExecuteSaveProject();

                // A header that needs an assembly is downloaded under the chosen base rack's
                // ordering code and user name, and otherwise under the chosen header's own.
                if (ChosenHeader.Header.RequiresHeaderAssembly == true)
                {
                    projectManagementService?.SaveIOModulesService(this.ChosenBaseRack.BaseRackModel.OrderingCode, ChosenBaseRack.BaseRackModel.UserName);
                }
                else
                {
                    projectManagementService?.SaveIOModulesService(this.ChosenHeader.OrderingCode, ChosenHeader.UserName);
                }
            }
            catch (System.Exception ex)
            {
                // Any failure in the save or the download is logged at Error level here and is not
                // passed to the caller.
                this.logger.Log(ex, ex.Message, LogLevel.Error);
            }
        }

        /// <summary>
        /// Import
        /// </summary>
        /// <param name="item"></param>
        private void Import(ModuleViewModel item)
        {
            try
            {
                // The import routine does the work.
                ImportIOModules();
            }
            catch (System.Exception ex)
            {
                // Import failures are logged at Error level and are not passed to the caller.
                this.logger.Log(ex, ex.Message, LogLevel.Error);
            }

        }

        /// <summary>
        /// Can modules adapters contains Header Adapter
        /// </summary>
        /// <param name="mInfo">Selected Module</param>
        /// <returns>Selected Header Module has Adapters or not</returns>
        private bool IsFieldBusMatchHeaderInterface(ModuleInfo mInfo)
        {
            // True when the module has any adapter with the I/O module role whose product type and
            // interface both match an adapter of the chosen header.
            return mInfo.General.Adapters.Any(IOAdapter => chosenHeader.Header.Adapters.Any(HAdapter => HAdapter.ProductType == IOAdapter.ProductType && HAdapter.Interface == IOAdapter.Interface && IOAdapter.Role == Role.IOModule));
        }
    }
}
