/*
 * Handles tree selection and the dialogs opened from the project organiser tree. A selection
 * change records the chosen project, base rack, header and I/O module, then broadcasts the new
 * selection through MVVM Light messenger tokens. Edit, change-version and import commands open
 * dialogs built from those chosen nodes and the shared services. OnMouseDoubleClick and
 * CanOpenCommunicationDiag read SelectedNodeType and the chosen nodes, so they depend on
 * OnSelectionChanged having run first. Static flags in Constants are read and written alongside
 * this instance state.
 */
using C1.WPF;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using MahApps.Metro.Controls.Dialogs;
using IXRIFEN.MIO.DataControl;
using IXRIFEN.MIO.DataControl.Models;
using IXRIFEN.MIO.DataControl.Repositories;
using IXRIFEN.MIO.DataControlLogic;
using IXRIFEN.MIO.DataControlLogic.Models;
using IXRIFEN.MIO.Infrastructure;
using IXRIFEN.MIO.View.Properties;
using IXRIFEN.MIO.View.Services;
using IXRIFEN.MIO.View.ViewModel;
using IXRIFEN.MIO.View.Views;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Application = System.Windows.Application;

namespace IXRIFEN.MIO.View.TreeView
{
    /// <summary>
    /// View model to show module hierarchy on the wizard
    /// </summary>
   public sealed partial class ProjectOrganiserViewModel : ViewModelBase
    {
        #region private methods
        #region Import/Export methods
        /// <summary>
        /// Method to import
        /// </summary>
        /// <exception cref="System.Exception"></exception>
        private void ImportIOModules()
        {
            try
            {
                // Import only goes ahead when the target holds no I/O modules.
                // IsIOModuleCollectioEmpty shows the error message itself, so a false result
                // simply ends here.
                if (IsIOModuleCollectioEmpty())
                {
                    // Stays empty when the dialog is cancelled or returns no file name, and an
                    // empty path skips the import below.
                    string filePath = string.Empty;
                    // The using block disposes the dialog before the import runs, so only the
                    // chosen path is kept.
                    using (var openFileDialog = new System.Windows.Forms.OpenFileDialog
                    {
                        Filter = IXRIFEN.MIO.View.Properties.Resources.ImportFiles + " (*.expio)|*.expio",
                        Title = IXRIFEN.MIO.View.Properties.Resources.Import,
                        ValidateNames = true,
                        AddExtension = true,
                        DefaultExt = "*.expio"
                    })
                    {
                        // A result other than OK, or an empty file name, leaves filePath empty.
                        if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK && !string.IsNullOrEmpty(openFileDialog.FileName))
                        {
                            filePath = openFileDialog.FileName;
                        }
                    }

                    if (!string.IsNullOrEmpty(filePath))
                    {
                        // Headers that need a header assembly, and a selected node whose exact
                        // type is BaseRackViewModel, import into the base rack model cast to
                        // HeaderModel. Any other header imports into its own header model.
                        if (ChosenHeader.Header.RequiresHeaderAssembly || ChosenHeader.GetType().Equals(typeof(BaseRackViewModel)))
                        {
                            projectManagementService.ImportIOModuleCollection((HeaderModel)ChosenBaseRack?.BaseRackModel, filePath);
                        }
                        else
                        {
                            projectManagementService.ImportIOModuleCollection(ChosenHeader.Header, filePath);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }

        }
        /// <summary>
        /// Method to verify whether an existing IOModule 
        /// </summary>
        /// <returns>True in case of empty collection, else false</returns>
        /// <exception cref="Exception"></exception>
        private bool IsIOModuleCollectioEmpty()
        {
            try
            {
                // Starts as true, so the method answers true unless it finds a non-empty
                // collection.
                bool isEmpty = true;
                // For headers that need a header assembly, the modules are held on the base rack
                // model, so that collection is checked instead of the header's own.
                if (ChosenHeader.Header.RequiresHeaderAssembly)
                {
                    if (((HeaderModel)ChosenHeader.BaseRack.BaseRackModel).IOModuleCollection.Count() > 0)
                    {
                        // The refusal is reported here, so callers don't need to show a message of
                        // their own.
                        customDialogService.ShowMessageBox(Properties.Resources.IOModulesCannotBeImported, Properties.Resources.Error, MIOMessageBoxButtons.OK, false);
                        isEmpty = false;
                    }
                }
                else
                {
                    if (ChosenHeader.Header.IOModuleCollection.Count() > 0)
                    {
                        customDialogService.ShowMessageBox(Properties.Resources.IOModulesCannotBeImported, Properties.Resources.Error, MIOMessageBoxButtons.OK, false);
                        isEmpty = false;
                    }
                }
                return isEmpty;
            }
            catch (Exception ex)
            {
                throw;
            }

        }


        #endregion


        #region Command methods
        /// <summary>
        /// Method to execute CommunicationDiagExecute
        /// </summary>
        /// <param name="obj">module</param>
        private bool CanOpenCommunicationDiag(ModuleViewModel module)
        {
            // Disabled when no project is loaded, or while the static add-module dialog flag is
            // set.
            if (Projects == null || Projects.Count <= 0 || Constants.IsAddModuleDialogueOpen)
            {
                return false;
            }
            else
            {
                // The nested conditional returns false when online and false when the project is
                // locked. Otherwise it returns true only if the selected node's exact type is
                // HeaderViewModel, so a base rack node gives false.
                return IsOnline ? false : IsProjectLocked ? false : SelectedNodeType == typeof(HeaderViewModel) ? true : false;
            }
        }

        /// <summary>
        /// Method to execute Header SecuritySetting options
        /// </summary>
        /// <param name="obj">ChosenHeader</param>
        private bool ShowSecuritySetting(HeaderViewModel ChosenHeader)
        {
            try
            {
                // The parameter named ChosenHeader hides the property of the same name, so the
                // argument is read. Any exception along this chain is swallowed by the empty
                // catch, and false is returned.
                return ChosenHeader.Header.SecuritySettings.EnableSecurity;
            }
            catch (Exception)
            {
            }
            return false;
        }


        /// <summary>
        /// Execute Method for ChangeVersion command
        /// </summary>
        /// <param name="module"></param>
        internal void ExecuteChangeVersion(ModuleViewModel module, bool isReduntantHeader = false)
        {
            // A null module opens nothing.
            if (module == null)
            {
                return;
            }
            //Get available versions
            IList<string> availableVersions = GetAvailableVersions(module);
            // The refusal only fires when at most one version exists and that version is the
            // module's current one. With ["1.0"] and the module at "1.0" the message is shown.
            // With ["1.1"] and the module at "1.0", or a null list, the dialog below still opens.
            if (availableVersions == null || availableVersions.Count <= 1)
            {
                if (availableVersions != null && availableVersions.Contains(module.VersionInfo))
                {
                    customDialogService.ShowMessageBox(Properties.Resources.NoOtherVersionsAreAvailableToReplaceTheCurrentVersion, Properties.Resources.Error, MIOMessageBoxButtons.OK, false);
                    return;
                };
            }
            //Show change version dialog
            customDialogService.ShowDialog(typeof(IXRIFEN.MIO.View.Views.ChangeVersionView), new object[] { new ChangeVersionViewModel(module, availableVersions, projectManagementService, customDialogService, this, isReduntantHeader) });
        }

        /// <summary>
        /// Method to get the available versions for the current module
        /// </summary>
        /// <param name="module"></param>
        private IList<string> GetAvailableVersions(ModuleViewModel module)
        {
            try
            {
                if (module == null)
                {
                    return null;
                }
                IList<string> availableVersions = null;
                // Headers match on the trimmed ordering code and the fieldbus name. I/O modules
                // match on the trimmed ordering code only.
                if (module is HeaderViewModel)
                {
                    // Finds the system-setting fieldbus whose Id equals the header's FieldBusId.
                    // Its Name then filters the header device descriptions.
                    FieldBus fieldbus = SystemSettings.SystemSetting?.FieldBuses?.FirstOrDefault(f => f.Id == ((HeaderViewModel)module).Header.FieldBusId);
                    // Reverse flips the repository order of the matches. For example, stored
                    // versions 1.0, 1.1, 2.0 come back as 2.0, 1.1, 1.0.
                    availableVersions = HeaderReposiratory.HeaderDeviceDescriptionCollection.Where(h => h.General.OrderingCode.Trim() == module.OrderingCode.Trim() && h.General.FieldBus.Equals(fieldbus.Name)).Select(hInfo => hInfo.General.Version).Reverse().ToList();
                }
                else if (module is IOModuleViewModel)
                {
                    availableVersions = IOModuleReposiratory.IOModulerDeviceDescriptionCollection.Where(h => h.General.OrderingCode.Trim() == module.OrderingCode.Trim()).Select(mInfo => mInfo.General.Version).Reverse().ToList();
                }
                // Stays null for module types that are neither headers nor I/O modules.
                return availableVersions;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Predicate method to initialize the command CanResetToDefault
        /// </summary>
        private bool CanResetToDefault(ModuleViewModel arg)
        {
            // With Projects null or empty there is no project to reset, so false is returned.
            if (Projects == null || Projects.Count <= 0)
            {
                return false;
            }
            // Only the first project's lock state is checked. Reset is also disabled while online
            // or while the add-module dialog flag is set.
            return Projects[0].IsLocked == true ? false : IsOnline == true ? false : Constants.IsAddModuleDialogueOpen == true ? false : true;
        }

        /// <summary>
        /// Execute method for command OpenHeaderClicked
        /// </summary>
        private void EditHeader(HeaderViewModel header)
        {
            if (header == null)
            {
                return;
            }
            // Base rack nodes are edited through the header assembly dialog. Plain headers use
            // AddHeaderView, and the early return keeps the two dialogs from both opening.
            if (header.GetType().Equals(typeof(BaseRackViewModel)))
            {
                // The rack is swapped for its primary header, so the assembly view model works on
                // that header together with the chosen project's header collection.
                header = ((BaseRackViewModel)header).PrimaryHeader;
                SelectHeaderAssemblyViewModel viewModel = new SelectHeaderAssemblyViewModel(header, projectManagementService, customDialogService, ChosenProject.HeaderCollection, true);
                customDialogService.ShowDialog(typeof(SelectHeaderAssemblyView), new object[] { viewModel });
                return;
            }
            customDialogService.ShowDialog(typeof(AddHeaderView), new object[] { new AddHeaderViewModel(header, projectManagementService, messageDialogService, customDialogService, projectRepository) });
        }

        /// <summary>
        /// Execute method for OnRightClick click command
        /// </summary>
        private void OnRightClick(MouseButtonEventArgs e)
        {
           
        }

        /// <summary>
        /// Execute method for EditTab command
        /// </summary>
        /// <param name="module"></param>
        private void EditIOModule(IOModuleViewModel ioModule)
        {
            // A null module opens no edit dialog.
            if (ioModule == null)
            {
                return;
            }
            //Edit wizard
            customDialogService?.ShowDialog(typeof(IXRIFEN.MIO.View.TreeView.AddModuleView), new object[] { new IXRIFEN.MIO.View.ViewModel.AddModuleViewModel(ioModule, messageDialogService, customDialogService, projectManagementService, ChosenHeader, true) });
        }
        #endregion

        #region Load methods
        /// <summary>
        /// Method to load project
        /// </summary>
        /// <param name="projectFilePath"></param>
        /// <returns>true if the project was loaded</returns>
        /// <exception cref="ArgumentNullException"></exception>
        private bool LoadProject(string projectFilePath)
        {
            // Stays false on every path that does not reach the end of the try block.
            bool isProjectLoaded = false;
            try
            {
                // A null or empty path throws, but the catch below turns it into an error message
                // and a false result, so callers only see the return value.
                if (string.IsNullOrEmpty(projectFilePath))
                {
                    throw new ArgumentNullException(nameof(projectFilePath));
                }
                var projectCollection = projectManagementService.GetProjectsService(projectFilePath);
                // For a non-null empty collection the method returns false without touching
                // Projects. When the service returns null, the lifted comparison is false, so
                // execution continues.
                if (projectCollection?.Count <= 0)
                {
                    return isProjectLoaded;
                }

                // Each returned project model is wrapped in a ProjectViewModel, and the whole
                // Projects collection is replaced.
                Projects = projectCollection?.Select(p => new ProjectViewModel(p))?.ToObservableCollection();
                // The first project is selected, and only its name and folder go into the opened
                // message.
                Projects[0].IsSelected = true;
                OfflineStatusText = "Offline";
                // The message shows the folder of the project file, not the full path.
                messageRepository.AddNewMessage(string.Format(IXRIFEN.MIO.View.Properties.Resources.ProjectOpenedFromPath, Projects[0].ProjectName, Path.GetDirectoryName(Projects[0].Project.FilePath)), MessageTypes.info);
                isProjectLoaded = true;
            }
            catch (Exception ex)
            {
                // Load failures are reported both in the message list and in the logger.
                messageRepository.AddNewMessage(IXRIFEN.MIO.View.Properties.Resources.ErrorWhileLoadingProject, MessageTypes.error);
                logger.Log(ex, ex.Message, LogLevel.Error);
            }
            return isProjectLoaded;
        }
        #endregion

        /// <summary>
        /// Execute method for OnSelectionChanged command
        /// </summary>
        /// <param name="e"></param>
        private void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            try
            {
                // The node being left is handled before the new one, so pending Modbus edits of a
                // deselected module trigger an autosave request.
                if (e.RemovedItems.Count > 0)
                {
                    if (((C1TreeViewItem)e.RemovedItems[0]).DataContext == null)
                        return;
                    if (((C1TreeViewItem)e.RemovedItems[0]).DataContext.GetType().Equals(typeof(IOModuleViewModel)))
                    {
                        // Only applies to the one-channel serial COM ordering code, and only while
                        // the Modbus editor flag marks its tab as modified.
                        if (((IOModuleViewModel)((C1TreeViewItem)e.RemovedItems[0]).DataContext).OrderingCode == Constants.OneChSerialCOMOrderingCode && IXRIFEN.MIO.ModbusQueryEditor.Utilities.Constants.bIsModbusTabModified)
                        {
                            ModBusSelectionChanged(((IOModuleViewModel)((C1TreeViewItem)e.RemovedItems[0]).DataContext).ParametersList, ((IOModuleViewModel)((C1TreeViewItem)e.RemovedItems[0]).DataContext).UserName);

                        }
                    }
                }
                // A change that adds nothing stops here, after the departing node has been
                // handled.
                if (e == null || e.AddedItems == null || e.AddedItems.Count <= 0)
                {
                    return;
                }
                // Tree items are treated as C1TreeViewItem containers whose DataContext holds the
                // node view model.
                C1TreeViewItem newItem = (C1TreeViewItem)e.AddedItems[0];
                C1TreeViewItem oldItem = null;
                if (e.RemovedItems.Count > 0)
                {
                    oldItem = (C1TreeViewItem)e.RemovedItems[0];
                }
                if (newItem.DataContext == null) return;
                // SelectedNodeType holds the exact runtime type, and each branch compares it with
                // Equals. So a base rack node takes its own branch, not the header branch.
                SelectedNodeType = ((C1TreeViewItem)e.AddedItems[0]).DataContext.GetType();
                if (selectedNodeType.Equals(typeof(ProjectViewModel)))
                {
                    ChosenProject = (ProjectViewModel)((C1TreeViewItem)e.AddedItems[0]).DataContext;
                    // Header and module are cleared through their backing fields, so their
                    // property setters don't run. ChosenBaseRack is cleared through its property.
                    chosenHeader = null;
                    chosenIOModule = null;
                    ChosenBaseRack = null;
                    MessengerInstance.Send(new NotificationMessage<ProjectViewModel>((ProjectViewModel)((C1TreeViewItem)e.AddedItems[0]).DataContext, "ProjectSelected"), "ProjectSelected");
                    MessengerInstance.Send<string>("ClearDynamicTab", "Token_AddTabs");
                    Messenger.Default.Send<bool>(IsProjectLocked, "ProjectLockedStatusChanged");
                    MessengerInstance.Send<bool>(IsOnline, "NotifyOnlineStateToModules");
                    // The position tuple carries a position, a flag, a header and an I/O module. A
                    // project node sends -1, false and two nulls.
                    Messenger.Default.Send((-1, false, (HeaderViewModel)null, (IOModuleModel)null), "UpdateSelectedPosition");
                    MessengerInstance.Send((TreeNodeViewModel)((C1TreeViewItem)e.AddedItems[0]).DataContext, "ModuleSelected");
                }
                else if (selectedNodeType.Equals(typeof(IXRIFEN.MIO.View.ViewModel.ModuleCollectionsViewModel)))
                {
                    // Collection nodes only broadcast the reset messages and leave the chosen
                    // nodes as they were.
                    MessengerInstance.Send<string>("ClearDynamicTab", "Token_AddTabs");
                    Messenger.Default.Send<bool>(IsProjectLocked, "ProjectLockedStatusChanged");
                    MessengerInstance.Send<bool>(IsOnline, "NotifyOnlineStateToModules");
                    Messenger.Default.Send((-1, false, (HeaderViewModel)null, (IOModuleModel)null), "UpdateSelectedPosition");
                }
                else if (selectedNodeType.Equals(typeof(BaseRackViewModel)))
                {
                    // A base rack becomes the chosen header as well, and its project becomes the
                    // chosen project.
                    ChosenBaseRack = ((BaseRackViewModel)((C1TreeViewItem)e.AddedItems[0]).DataContext);
                    ChosenProject = ChosenBaseRack.Project;
                    ChosenHeader = ((BaseRackViewModel)((C1TreeViewItem)e.AddedItems[0]).DataContext);
                    // The chosen I/O module is kept when coming from an I/O module node and
                    // cleared when coming from any other kind of node.
                    if (e.RemovedItems != null && e.RemovedItems.Count > 0 && !((C1TreeViewItem)e.RemovedItems[0]).DataContext.GetType().Equals(typeof(IXRIFEN.MIO.View.ViewModel.IOModuleViewModel)))
                    {
                        ChosenIOModule = null;
                    }
                    MessengerInstance.Send<string>("ClearDynamicTab", "Token_AddTabs");
                    Messenger.Default.Send<bool>(IsProjectLocked, "ProjectLockedStatusChanged");
                    MessengerInstance.Send<bool>(IsOnline, "NotifyOnlineStateToModules");
                    Messenger.Default.Send((-1, true,ChosenHeader,(IOModuleModel)null), "UpdateSelectedPosition");
                }
                else if (selectedNodeType.Equals(typeof(HeaderViewModel)))
                {
                    ChosenHeader = ((HeaderViewModel)((C1TreeViewItem)e.AddedItems[0]).DataContext);
                    // Standalone headers take the project from the header. Headers that need an
                    // assembly move the selection state to their base rack.
                    if (!ChosenHeader.Header.RequiresHeaderAssembly)
                    {
                        chosenProject = ChosenHeader?.Project;
                        if (ChosenHeader.Header.SecuritySettings != null)
                        {
                            VisibleSecuritySetting = ChosenHeader.Header.SecuritySettings.EnableSecurity;
                        }
                        else
                        {
                            VisibleSecuritySetting = false;
                        }
                        chosenIOModule = null;
                        // The index is the header's position in its project's header collection. A
                        // header that isn't found gives -1, which is clamped to 0 at the end.
                        choosenModuleIndex = chosenProject.HeaderCollection.IndexOf(ChosenHeader);
                        chosenBaseRack = null;
                        // This ordering code sends false in the position tuple, while other
                        // standalone headers send true.
                        if (chosenHeader.OrderingCode.Equals("B-CCB-LCI01"))
                        {
                            Messenger.Default.Send((-1, false, ChosenHeader, (IOModuleModel)null), "UpdateSelectedPosition");
                        }
                        else
                        {
                            Messenger.Default.Send((-1, true, ChosenHeader,(IOModuleModel)null), "UpdateSelectedPosition");
                        }
                    }
                    else
                    {
                        // The base rack and its project become the chosen ones, and the position
                        // message carries the rack instead of the header.
                        ChosenBaseRack = chosenHeader.BaseRack;
                        ChosenProject = chosenBaseRack.Project;
                        Messenger.Default.Send((-1, true, (HeaderViewModel) ChosenBaseRack,(IOModuleModel)null), "UpdateSelectedPosition");
                    }
                    // A communication-mode update is requested only when no header in the chosen
                    // project is online.
                    if (!ChosenProject.HeaderCollection.Any(h => h.IsOnline.Equals(true)))
                    {
                        MessengerInstance.Send<string>("SetCommunicationModeOnSelectionChange", "UpdateCommunicationMode");
                    }
                    // The header itself is sent on Token_AddTabs, whereas project and collection
                    // nodes send the clear-tab string.
                    MessengerInstance.Send((HeaderViewModel)((C1TreeViewItem)e.AddedItems[0]).DataContext, "Token_AddTabs");
                    Messenger.Default.Send<bool>(IsProjectLocked, "ProjectLockedStatusChanged");
                    MessengerInstance.Send<bool>(IsOnline, "NotifyOnlineStateToModules");
                    MessengerInstance.Send(new NotificationMessage<HeaderViewModel>((HeaderViewModel)((C1TreeViewItem)e.AddedItems[0]).DataContext, "HeaderSelected"), "HeaderSelected");
                }
                else if (selectedNodeType.Equals(typeof(IOModuleViewModel)))
                {
                    ChosenIOModule = ((IOModuleViewModel)((C1TreeViewItem)e.AddedItems[0]).DataContext);
                    // A null data context leaves the method before any shared state below is
                    // updated.
                    if (ChosenIOModule == null) return;
                    // Standalone modules take header, rack and project from the module and send
                    // the module's own Position. Modules under a header assembly send -1.
                    if (!ChosenIOModule.IOModule.RequiresHeaderAssembly)
                    {
                        chosenHeader = ChosenIOModule?.Header;
                        chosenBaseRack = ChosenIOModule?.BaseRack;
                        chosenProject = ChosenIOModule?.Header?.Project;
                        // The index is the module's position within its header's module
                        // collection, or -1 if it isn't found, which is later clamped to 0.
                        choosenModuleIndex = chosenHeader.IOModuleCollection.IndexOf(ChosenIOModule);                        
                        Messenger.Default.Send((ChosenIOModule.IOModule.Position, true, ChosenHeader, ChosenIOModule.IOModule), "UpdateSelectedPosition");
                    }
                    else
                    {
                        chosenHeader = ChosenIOModule?.Header;
                        ChosenBaseRack = ChosenIOModule.BaseRack;
                        ChosenProject = chosenBaseRack.Project;
                        Messenger.Default.Send((-1, true, ChosenHeader,ChosenIOModule.IOModule), "UpdateSelectedPosition");
                    }
                    MessengerInstance.Send((IOModuleViewModel)((C1TreeViewItem)e.AddedItems[0]).DataContext, "Token_AddTabs");
                    //Send notification about module seleciton
                    MessengerInstance.Send(new NotificationMessage<IOModuleViewModel>((IOModuleViewModel)((C1TreeViewItem)e.AddedItems[0]).DataContext, "IOModuleSelected"), "IOModuleSelected");
               
                    // For the serial COM module, an "Operation mode" value of "3" sends true on
                    // HideModbusQuery and passes the parameters to the Modbus editor. It also
                    // collapses all queries and signals SelectionChanged. Any other value sends
                    // false.
                    if (ChosenIOModule?.OrderingCode == Constants.OneChSerialCOMOrderingCode)
                    {
                            if (ChosenIOModule.ParametersList != null && ChosenIOModule.ParametersList?.FirstOrDefault(p =>p.Parameter.Name.DefaultText != null && p.Parameter.Name.DefaultText.Equals("Operation mode")).Value.Equals("3") == true)
                            {
                                MessengerInstance.Send<bool>(true, "HideModbusQuery");
                                MessengerInstance.Send<ObservableCollection<ParameterModel>>(ChosenIOModule?.ParametersList, "LoadModbusEditorTabData");
                                IXRIFEN.MIO.ModbusQueryEditor.Utilities.Constants.bCollapsedAllModbusQuery = true;
                                MessengerInstance.Send<string>("SelectionChanged", "SelectionChanged");
                            }
                            else
                            {
                                MessengerInstance.Send<bool>(false, "HideModbusQuery");
                            }

                    }
                    Messenger.Default.Send<bool>(IsProjectLocked, "ProjectLockedStatusChanged");
                    MessengerInstance.Send<bool>(IsOnline, "NotifyOnlineStateToModules");
                }
                // The static Constants mirror the lock and online state once a selection reaches
                // this point.
                Constants.bIsProjectLocked = this.IsProjectLocked;
                Constants.bIsProjectOnline = IsOnline;
                //added for TwoChannel Loadcell
                var oldItemDataContext = (oldItem)?.DataContext;
                // Leaving a standalone two-channel load cell module sends a SelectionChanged
                // notification.
                if (oldItemDataContext != null && oldItemDataContext.GetType().Equals(typeof(IOModuleViewModel)) && ((IOModuleViewModel)oldItemDataContext)?.OrderingCode == Constants.TwoChannelLoadcellOrderingCode && !((ModuleModel)((IOModuleViewModel)oldItemDataContext).IOModule).RequiresHeaderAssembly)
                {
                    MessengerInstance.Send<string>("SelectionChanged", "SelectionChanged");
                }
                // Turns a not-found index of -1 into 0, the first entry.
                if (choosenModuleIndex < 0 )
                {
                    choosenModuleIndex = 0;
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged and swallowed. The tree selection stands, even if state
                // updates stopped partway.
                logger.Log(ex, ex.Message, LogLevel.Error);
            }
        }

        public void ModBusSelectionChanged(ObservableCollection<ParameterModel> parametersList, string userName)
        {
            // The flag is true only while the autosave request is sent. MVVM Light delivers Send
            // synchronously, so handlers see it set, and it is reset straight after.
            IXRIFEN.MIO.ModbusQueryEditor.Utilities.Constants.bIsSelectionchanged = true;
            MessengerInstance.Send(new NotificationMessage<string>("CallForAutoSave", "CallForAutoSave"), "CallForAutoSave");
            IXRIFEN.MIO.ModbusQueryEditor.Utilities.Constants.bIsSelectionchanged = false;
        }

        /// <summary>
        /// Executes on mouse double click on header
        /// </summary>
        private void OnMouseDoubleClick(MouseButtonEventArgs e)
        {
            // Before any selection has been made, a double click does nothing.
            if (selectedNodeType == null)
            {
                return;
            }
            if (selectedNodeType.Equals(typeof(ProjectViewModel)))
            {
                //Do nothing for now
            }
            else if (selectedNodeType.Equals(typeof(HeaderViewModel)))
            {
                // Double-clicking a known header with a version mismatch runs the mismatch
                // handling. Unknown headers are skipped, and base rack nodes match no branch.
                if (!chosenHeader.IsUnknown && chosenHeader.Header.IsVersionMismatched)
                {
                    ExecuteMismatchForSelectedModule(chosenHeader);
                }
            }
            else if (selectedNodeType.Equals(typeof(IOModuleViewModel)))
            {
                // The same rule applies to I/O modules, using the chosen I/O module set by the
                // last selection.
                if (!chosenIOModule.IsUnknown && chosenIOModule.IOModule.IsVersionMismatched)
                {
                    ExecuteMismatchForSelectedModule(chosenIOModule);
                }
            }
        }
        #endregion  

        #region Private Methods
        /// <summary>
        /// Returns true when no project is open, or when the user agrees to save and close the open
        /// one. Returns false when the prompt is cancelled.
        /// </summary>
        private bool ProjectCheck()
        {
            if (Projects.Count > 0)
            {
                // A false result from the OK/Cancel box means the user cancelled, and the open
                // project is left as it is.
                if (customDialogService.ShowMessageBox(Properties.Resources.SaveAndCloseTheProject, Properties.Resources.Warning, MIOMessageBoxButtons.OKCancel, false) == false)
                {
                    return false;
                }
                else
                {
                    // Saving runs before closing, so the open project's edits are written before
                    // it is closed.
                    ExecuteSaveProject();
                    ExecuteCloseProject(false);
                }
            }
            return true;
        }

        #endregion
    }
}
