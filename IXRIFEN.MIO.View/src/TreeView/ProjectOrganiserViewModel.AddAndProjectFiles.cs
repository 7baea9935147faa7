/*
 * Handles the tree-view commands that add security settings, headers and IO modules to a project,
 * save a project under a new path, open and close a project, and recompute IO-Link master channel
 * sizes. The add methods check the chosen project, header or rack in turn for an unknown header, a
 * version-mismatched header and a full module count. The first failed check shows a message box
 * and returns; only when all pass does the matching dialog open through customDialogService.
 * SaveProjectAs saves, closes without a prompt and reopens the saved path, so the tree reloads
 * from the new file. ExecuteCloseProject may save or discard pending changes, then sends a
 * "ProjectClosed" message whose action clears Projects, the chosen nodes and the repository.
 */
using IXRIFEN.MIO.DataControl;
using IXRIFEN.MIO.DataControl.Models;
using IXRIFEN.MIO.DataControl.Repositories;
using IXRIFEN.MIO.DataControl.Services;
using IXRIFEN.MIO.DataControlLogic;
using IXRIFEN.MIO.DataControlLogic.Models;
using IXRIFEN.MIO.Infrastructure;
using IXRIFEN.MIO.View.Properties;
using IXRIFEN.MIO.View.ProjectOrganiser;
using IXRIFEN.MIO.View.Services;
using IXRIFEN.MIO.View.SecuritySetting.Views;
using IXRIFEN.MIO.View.ViewModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace IXRIFEN.MIO.View.TreeView
{
    public sealed partial class ProjectOrganiserViewModel : GalaSoft.MvvmLight.ViewModelBase
    {
        #region Private Methods
        /// <summary>
        /// Add security setting function to selected project.
        /// </summary>
        /// <param name="project">Instance of ProjectViewModel.</param>
        private void AddSecuritSetting(ProjectViewModel project)
        {
            try
            {
                // A null project returns without opening any dialog; nothing is logged.
                if (project == null)
                {
                    return;
                }

                // The project itself is not handed to the dialog, so the parameter acts only as a
                // guard. The dialog gets this view model and the shared services and works from
                // them.
                this.customDialogService.ShowDialog(typeof(SecurityFunctionView), new SecurityFunctionViewModel(this, messageDialogService, customDialogService, projectManagementService,
                    projectRepository, logger, offlineOperationsService));
            }
            catch (Exception ex)
            {
                this.logger.Log(ex, ex.Message, LogLevel.Error);
            }
        }

        /// <summary>
        /// Add header function to selected project.
        /// </summary>
        /// <param name="project">Instance of ProjectViewModel.</param>
        private void AddHeader(ProjectViewModel project)
        {
            try
            {
                if (project == null)
                {
                    return;
                }
                // Before the header dialog opens, an auto-save request is sent under the
                // "CallForAutoSave" token. This happens only when the selected node is a
                // single-channel serial COM module and the static Modbus-modified flag is set.
                if (selectedNodeType != null && selectedNodeType.Equals(typeof(IOModuleViewModel)) && SelectedIOModuleOrderingCode == Constants.OneChSerialCOMOrderingCode && IXRIFEN.MIO.ModbusQueryEditor.Utilities.Constants.bIsModbusTabModified)
                {
                    this.MessengerInstance.Send(new GalaSoft.MvvmLight.Messaging.NotificationMessage<string>("CallForAutoSave", "CallForAutoSave"), "CallForAutoSave");
                }

                // Resolves the project's field bus name from the system settings by FieldBusId.
                // This is null when no field bus has that id.
                var fieldBusName = DataControlLogic.SystemSettings.SystemSetting.FieldBuses.FirstOrDefault(f => f.Id == project.Project.FieldBusId)?.Name;
                // Both sides are trimmed before they are compared. When fieldBusName is null, no
                // description can match, but the check below is then skipped and the method goes
                // on to the header count check.
                var deviceDescriptionFile =
                    HeaderReposiratory.HeaderDeviceDescriptionCollection.FirstOrDefault(h => h.General.FieldBus.Trim() == fieldBusName?.Trim());
                // This branch runs only when the field bus is known but no header device
                // description exists for it. In that case adding a header is blocked.
                if (fieldBusName != null && deviceDescriptionFile == null)
                {
                    // When headers already exist, an error appears only if the first header is
                    // unknown; otherwise this branch returns without any message.
                    if (project.HeaderCollection.Count > 0)
                    {
                        if (project.HeaderCollection[0].Header.IsUnknown)
                        {
                            customDialogService.ShowMessageBox(string.Format(IXRIFEN.MIO.View.Properties.Resources.UpdateToolVersionHeaderNotSupported,
                                project.HeaderCollection[0].Header.OrderingCode), "Error", MIOMessageBoxButtons.OK);
                        }
                    }
                    else
                    {
                        // With no headers at all, the message names the trimmed field bus that
                        // lacks a header description.
                        customDialogService.ShowMessageBox(string.Format(IXRIFEN.MIO.View.Properties.Resources.NoHeaderIsAvailable,
                            fieldBusName.Trim()), Properties.Resources.Error, MIOMessageBoxButtons.OK);
                    }
                    // Both sub-cases end here, so the add-header dialog never opens without a
                    // matching description file.
                    return;
                }

                // The lifted comparison is false when HeaderCollection is null, so the dialog
                // still opens in that case. With MaxHeadersAllowed 2 and two headers, 2 >= 2
                // blocks the add.
                if (project.HeaderCollection?.Count >= project.Project.MaxHeadersAllowed)
                {
                    this.customDialogService.ShowMessageBox(string.Format(Properties.Resources.CannotAddHeaderMoreThanSpecified,
                       project.Project.MaxHeadersAllowed), Properties.Resources.MaximumHeaderCountReached, MIOMessageBoxButtons.OK);

                    return;
                }
                // The dialog receives the project's live HeaderCollection and field bus id.
                this.customDialogService.ShowDialog(typeof(AddHeaderView),
                    new AddHeaderViewModel(project.Project.FieldBusId, project.HeaderCollection, this.projectManagementService,
                    this.messageDialogService, this.customDialogService, this.projectRepository));
            }
            catch (Exception ex)
            {
                this.logger.Log(ex, ex.Message, LogLevel.Error);
            }
        }
        /// <summary>
        /// Add IO Module function to selected project.
        /// </summary>
        /// <param name="header">Instance of HeaderViewModel.</param>
        /// <param name="ioModule">Instance of IOModuleViewModel.</param>
        private void AddIOModule(HeaderViewModel header = null, IOModuleViewModel ioModule = null)
        {
            // Unlike AddHeader, this tests the passed ioModule instead of the selected node type
            // before requesting the auto-save.
            if (ioModule != null && ioModule.OrderingCode == Constants.OneChSerialCOMOrderingCode && IXRIFEN.MIO.ModbusQueryEditor.Utilities.Constants.bIsModbusTabModified)
            {
                this.MessengerInstance.Send(new GalaSoft.MvvmLight.Messaging.NotificationMessage<string>("CallForAutoSave", "CallForAutoSave"), "CallForAutoSave");
            }

            // A null ioModule means the command came from a header node; otherwise it came from a
            // module node.
            if (ioModule == null) // From header
            {
                // In the rack path, every check reads ChosenHeader cast to BaseRackViewModel. The
                // dialog, however, is built from the header argument cast the same way, and a
                // failed cast is caught and logged below.
                if (ChosenHeader is BaseRackViewModel)
                {
                    try
                    {
                        if (header == null)
                        {
                            return;
                        }

                        // Unknown is read on the rack's PrimaryHeader, while the mismatch check
                        // below goes one level deeper to PrimaryHeader.Header.
                        if (((BaseRackViewModel)ChosenHeader).PrimaryHeader.IsUnknown)
                        {
                            customDialogService.ShowMessageBox(Properties.Resources.CannotAddIOModulesToUnknownHeader, Properties.Resources.Error, MIOMessageBoxButtons.OK);
                            return;
                        }

                        if (((BaseRackViewModel)ChosenHeader).PrimaryHeader.Header.IsVersionMismatched)
                        {
                            customDialogService.ShowMessageBox(Properties.Resources.CannotAddIOModulesToVersionMismatchHeader, Properties.Resources.Error, MIOMessageBoxButtons.OK);
                            return;
                        }

                        // A null IOModuleCollection makes the count null, so the comparison is
                        // false and the dialog opens. With a maximum of 8, eight modules block the
                        // add and seven allow it.
                        var ioModuleCount = ((BaseRackViewModel)ChosenHeader).BaseRackModel.IOModuleCollection?.Count;
                        var maxIOModuleCount = ((BaseRackViewModel)ChosenHeader).BaseRackModel.PrimaryHeader.MaxNumberOfIOModules;
                        if (ioModuleCount >= maxIOModuleCount)
                        {
                            customDialogService.ShowMessageBox(string.Format(Properties.Resources.CannotAddIOModulesMoreThanSpecified,
                                ((BaseRackViewModel)ChosenHeader).BaseRackModel.PrimaryHeader.MaxNumberOfIOModules), Properties.Resources.MaximumIOModuleCountReached, MIOMessageBoxButtons.OK);

                            return;
                        }

                        // This path opens the dialog with Show, whereas AddHeader and
                        // AddSecuritSetting use ShowDialog.
                        this.customDialogService?.Show(typeof(AddModuleView), new AddModuleViewModel((BaseRackViewModel)header, this.messageDialogService, this.customDialogService, projectManagementService, chosenHeader));
                    }
                    catch (Exception ex)
                    {
                        this.logger.Log(ex, ex.Message, LogLevel.Error);
                    }
                    // Returning here stops the rack case from falling into the header-type tests
                    // below.
                    return;
                }

                // This is an exact type test, so only a plain HeaderViewModel (or no chosen header,
                // which returns at once) takes this path.
                // Other header types fall through to the adapter-based lookup below.
                if (ChosenHeader == null || ChosenHeader.GetType().Equals(typeof(HeaderViewModel)))
                {
                    // Both the chosen header and the argument must be present, because the two
                    // branches below read different ones.
                    if (ChosenHeader == null || header == null)
                    {
                        return;
                    }
                    // For headers that need header assembly, the checks read ChosenHeader. The
                    // module count is taken from ChosenBaseRack, and the dialog is built on
                    // ChosenBaseRack instead of the header argument.
                    if (ChosenHeader.Header.RequiresHeaderAssembly)
                    {
                        if (ChosenHeader.Header.IsUnknown)
                        {
                            customDialogService.ShowMessageBox(Properties.Resources.CannotAddIOModulesToUnknownHeader, Properties.Resources.Error, MIOMessageBoxButtons.OK);
                            return;
                        }

                        if (ChosenHeader.Header.IsVersionMismatched)
                        {
                            customDialogService.ShowMessageBox(Properties.Resources.CannotAddIOModulesToVersionMismatchHeader, Properties.Resources.Error, MIOMessageBoxButtons.OK);
                            return;
                        }

                        // The count comes from ChosenBaseRack's model, but the limit comes from
                        // ChosenHeader's Header. The two must refer to the same assembly for the
                        // limit to hold.
                        var ioModuleCount = ChosenBaseRack.BaseRackModel.IOModuleCollection?.Count;
                        var maxIOModuleCount = ChosenHeader.Header?.MaxNumberOfIOModules;
                        if (ioModuleCount >= maxIOModuleCount)
                        {
                            customDialogService.ShowMessageBox(string.Format(Properties.Resources.CannotAddIOModulesMoreThanSpecified,
                                ChosenHeader.Header?.MaxNumberOfIOModules), Properties.Resources.MaximumIOModuleCountReached, MIOMessageBoxButtons.OK);

                            return;
                        }

                        this.customDialogService?.Show(typeof(AddModuleView), new AddModuleViewModel(ChosenBaseRack, this.messageDialogService, this.customDialogService, projectManagementService, chosenHeader));
                        return;
                    }

                    // Without header assembly, the header argument's own Header supplies the
                    // unknown and mismatch flags and the module limit.
                    if (header.Header.IsUnknown)
                    {
                        customDialogService.ShowMessageBox(Properties.Resources.CannotAddIOModulesToUnknownHeader, Properties.Resources.Error, MIOMessageBoxButtons.OK);
                        return;
                    }

                    if (header.Header.IsVersionMismatched)
                    {
                        customDialogService.ShowMessageBox(Properties.Resources.CannotAddIOModulesToVersionMismatchHeader, Properties.Resources.Error, MIOMessageBoxButtons.OK);
                        return;
                    }

                    // Both sides may be null through the null-conditional operators; a null on
                    // either side makes the comparison false and lets the dialog open.
                    var iOModuleCount = header.Header.IOModuleCollection?.Count;
                    var maximumIOModuleCount = header.Header?.MaxNumberOfIOModules;
                    if (iOModuleCount >= maximumIOModuleCount)
                    {
                        customDialogService.ShowMessageBox(string.Format(Properties.Resources.CannotAddIOModulesMoreThanSpecified,
                            header.Header.MaxNumberOfIOModules), Properties.Resources.MaximumIOModuleCountReached, MIOMessageBoxButtons.OK);

                        return;
                    }

                    this.customDialogService?.Show(typeof(AddModuleView), new AddModuleViewModel(header, this.messageDialogService, this.customDialogService, projectManagementService, chosenHeader));
                }
                else
                {
                    try
                    {
                        // This branch covers chosen headers that are neither racks nor plain
                        // HeaderViewModel. A module description qualifies if any of its adapters
                        // has Role.IOModule and shares both ProductType and Interface with one of
                        // the chosen header's adapters.
                        var modules =
                         new List<ModuleInfo>(IOModuleReposiratory.IOModulerDeviceDescriptionCollection).Where(mInfo =>
                         mInfo.General.Adapters.Any(IOAdapter => this.chosenHeader.Header.Adapters.Any(HAdapter => HAdapter.ProductType == IOAdapter.ProductType
                       && HAdapter.Interface == IOAdapter.Interface
                      && IOAdapter.Role == Role.IOModule)))
                          .ToList();
                        // The filtered list only gates the dialog and is not passed on. An empty
                        // result shows the info message instead, and this path has no unknown,
                        // mismatch or count checks.
                        if (modules == null || modules.Count <= 0)
                        {
                            customDialogService.ShowMessageBox(Properties.Resources.NoExtensionModulesDetectedForBaseModule, "Info", MIOMessageBoxButtons.OK);
                            return;
                        }
                        // The dialog gets the header argument and the current ChosenHeader.
                        this.customDialogService?.Show(typeof(AddModuleView), new AddModuleViewModel(header, this.messageDialogService, this.customDialogService, projectManagementService, ChosenHeader));
                    }
                    catch (Exception ex)
                    {
                        this.logger.Log(ex, ex.Message, LogLevel.Error);
                    }
                }
            }
            else
            {
                // From module
                if (header == null)
                {
                    // Reached only when header is null. A call that passes both header and
                    // ioModule ends without any action.
                    if (ChosenHeader is BaseRackViewModel)
                    {
                        try
                        {
                            if (ioModule == null)
                            {
                                return;
                            }
                            // In the rack path, the mismatch check runs before the unknown check,
                            // which is the reverse of the header paths. A header that is both
                            // shows the mismatch message.
                            if (ioModule.BaseRack.BaseRackModel.PrimaryHeader.IsVersionMismatched)
                            {
                                customDialogService.ShowMessageBox(Properties.Resources.CannotAddIOModulesToVersionMismatchHeader, Properties.Resources.Error, MIOMessageBoxButtons.OK);
                                return;
                            }
                            if (ioModule.BaseRack.PrimaryHeader.IsUnknown)
                            {
                                customDialogService.ShowMessageBox(Properties.Resources.CannotAddIOModulesToUnknownHeader, Properties.Resources.Error, MIOMessageBoxButtons.OK);
                                return;
                            }

                            // Counts and limits come from the module's own base rack, not from
                            // ChosenHeader.
                            var ioModuleCount = ioModule.BaseRack.BaseRackModel?.IOModuleCollection?.Count;
                            var maxIOModuleCount = ioModule.BaseRack.BaseRackModel.PrimaryHeader?.MaxNumberOfIOModules;
                            if (ioModuleCount >= maxIOModuleCount)
                            {
                                customDialogService.ShowMessageBox(string.Format(Properties.Resources.CannotAddIOModulesMoreThanSpecified,
                                    ioModule.BaseRack.BaseRackModel.PrimaryHeader?.MaxNumberOfIOModules), Properties.Resources.MaximumIOModuleCountReached, MIOMessageBoxButtons.OK);

                                return;
                            }

                            // The dialog is built on the clicked module rather than on a header,
                            // with ChosenHeader passed alongside.
                            this.customDialogService?.Show(typeof(AddModuleView), new AddModuleViewModel(ioModule, this.messageDialogService, this.customDialogService, projectManagementService, ChosenHeader));
                        }
                        catch (Exception ex)
                        {
                            this.logger.Log(ex, ex.Message, LogLevel.Error);
                        }
                    }
                    else
                    {
                        try
                        {
                            if (ioModule == null)
                            {
                                return;
                            }
                            // Outside racks, the flags are read through the module's parent Header
                            // view model.
                            if (ioModule.Header.Header.IsVersionMismatched)
                            {
                                customDialogService.ShowMessageBox(Properties.Resources.CannotAddIOModulesToVersionMismatchHeader, Properties.Resources.Error, MIOMessageBoxButtons.OK);
                                return;
                            }
                            if (ioModule.Header.Header.IsUnknown)
                            {
                                customDialogService.ShowMessageBox(Properties.Resources.CannotAddIOModulesToUnknownHeader, Properties.Resources.Error, MIOMessageBoxButtons.OK);
                                return;
                            }

                            // The count comes from the parent header view model's collection and
                            // the limit from its Header model. Nulls on either side let the dialog
                            // open.
                            var ioModuleCount = ioModule.Header?.IOModuleCollection?.Count;
                            var maxIOModuleCount = ioModule.Header.Header?.MaxNumberOfIOModules;
                            if (ioModuleCount >= maxIOModuleCount)
                            {
                                customDialogService.ShowMessageBox(string.Format(Properties.Resources.CannotAddIOModulesMoreThanSpecified,
                                    ioModule.Header.Header.MaxNumberOfIOModules), Properties.Resources.MaximumIOModuleCountReached, MIOMessageBoxButtons.OK);

                                return;
                            }

                            this.customDialogService?.Show(typeof(AddModuleView), new AddModuleViewModel(ioModule, this.messageDialogService, this.customDialogService, projectManagementService, ChosenHeader));
                        }
                        catch (Exception ex)
                        {
                            this.logger.Log(ex, ex.Message, LogLevel.Error);
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Save project function with Save As dialog.
        /// </summary>
        /// <param name="filePath">Path of project file.</param>
        private void SaveProjectAs(string filePath)
        {
            try
            {

                // A null or empty path, such as from a cancelled dialog, returns before anything
                // is saved.
                if (string.IsNullOrEmpty(filePath))
                {
                    return;
                }

                // The current name is kept so it can be restored after the save writes the file
                // under its new name.
                var strProjectName = this.Projects[0].ProjectName;

                if (this.Projects?.Count > 0)
                {
                   
                    // The project name is taken from the file name without its extension; a path
                    // ending in Plant2.mio gives Plant2.
                    var fileName = System.IO.Path.GetFileNameWithoutExtension(filePath);

                    if(!string.IsNullOrEmpty(fileName))
                    {
                        this.Projects[0].ProjectName = fileName;
                    }
                }


                // The save runs while the first project temporarily carries the new file's name.
                this.projectManagementService?.SaveProjectService(filePath);

                // The in-memory name is restored. The close and reopen that follow then load the
                // project from the saved file.
                this.Projects[0].ProjectName = strProjectName;

                // The close is called with notify false. It still prompts if IsDirty is set, and
                // the clearing happens through the "ProjectClosed" message.
                this.ExecuteCloseProject(notify: false);

                // Reopening points ProjectFilePath and FileUtility.ProjectPath at the new file.
                this.ExecuteOpenProject(filePath);
            }
            catch (Exception exception)
            {
                logger.Log(exception, exception.Message, LogLevel.Error);
            }
        }

        /// <summary>
        /// Open project function.
        /// </summary>
        /// <param name="path">Path of project file.</param>
        private void ExecuteOpenProject(string path)
        {
            try
            {
                // When ProjectCheck returns false, nothing changes and no error is logged.
                if (this.ProjectCheck())
                {

                    if (string.IsNullOrEmpty(path))
                    {
                        // This exception is caught by the handler below, so an empty path ends as
                        // a logged error only.
                        throw new ArgumentNullException("path");
                    }
                    this.ProjectFilePath = path;
                    // FileUtility.ProjectPath holds the project file's directory, not the file
                    // path.
                    FileUtility.ProjectPath = System.IO.Path.GetDirectoryName(path);
                }
            }
            catch (Exception exception)
            {
                logger.Log(exception, exception.Message, LogLevel.Error);
            }
        }

        #endregion

        #region Public Methods
        /// <summary>
        /// Method to generate Module Information Parameters.
        /// </summary>
        public void GenerateIOLMasterModuleData()
        {
            try
            {
                // Every header of every loaded project is visited.
                foreach (ProjectViewModel project in this.Projects)
                {
                    foreach (HeaderViewModel header in project.HeaderCollection)
                    {
                        // IO-Link master modules are picked by ordering code. Headers without any
                        // are skipped entirely, including the recalculation below.
                        List<IOModuleViewModel> IOLMasterModulesList = header.IOModuleCollection.Where(pModule => pModule.OrderingCode == Constants.IOLinkOrderingCode).ToList();

                        if (IOLMasterModulesList.Count > 0)
                        {
                            foreach (IOModuleViewModel ioLinkMasterModule in IOLMasterModulesList)
                            {
                                // Both offsets start at zero for each module and are passed by ref
                                // through the four calls below. Each call therefore continues from
                                // the offsets the previous one left.
                                int IWOffset = 0;
                                int QWOffset = 0;
                                // Takes the input and output data-length parameters with index
                                // 8490 and passes them with 1. The next three pairs repeat this
                                // for 8491 to 8493 with 2 to 4.
                                var objModuleInformationParameter = ioLinkMasterModule.ParametersList.Where(pInfo => pInfo.Index == 8490 && (pInfo.Name == "Process I/P data length" || pInfo.Name == "Process O/P data length")).ToList();
                                ioLinkMasterModule.SlaveAddressToParameter(objModuleInformationParameter, 1, ref IWOffset, ref QWOffset);
                                objModuleInformationParameter = ioLinkMasterModule.ParametersList.Where(pInfo => pInfo.Index == 8491 && (pInfo.Name == "Process I/P data length" || pInfo.Name == "Process O/P data length")).ToList();
                                ioLinkMasterModule.SlaveAddressToParameter(objModuleInformationParameter, 2, ref IWOffset, ref QWOffset);
                                objModuleInformationParameter = ioLinkMasterModule.ParametersList.Where(pInfo => pInfo.Index == 8492 && (pInfo.Name == "Process I/P data length" || pInfo.Name == "Process O/P data length")).ToList();
                                ioLinkMasterModule.SlaveAddressToParameter(objModuleInformationParameter, 3, ref IWOffset, ref QWOffset);
                                objModuleInformationParameter = ioLinkMasterModule.ParametersList.Where(pInfo => pInfo.Index == 8493 && (pInfo.Name == "Process I/P data length" || pInfo.Name == "Process O/P data length")).ToList();
                                ioLinkMasterModule.SlaveAddressToParameter(objModuleInformationParameter, 4, ref IWOffset, ref QWOffset);

                                // Input-word channel sizes are summed with each odd size rounded
                                // up to the next even number. For example, sizes 3, 2 and 1 give 4
                                // + 2 + 2 = 8.
                                List<DataControl.Models.ChannelModel> listIWChannels = ioLinkMasterModule.ProcessDataChannels.Where(pInfo => pInfo.Type == "IW").ToList();
                                int iChannelSizeBytes = 0;
                                foreach (DataControl.Models.ChannelModel channel in listIWChannels)
                                {
                                    if (channel.SizeoftheChannel % 2 == 0)
                                    {
                                        iChannelSizeBytes += channel.SizeoftheChannel;
                                    }
                                    else
                                    {
                                        iChannelSizeBytes += (channel.SizeoftheChannel + 1);
                                    }
                                }
                                // The padded input total becomes the module's IWSize.
                                ioLinkMasterModule.IOModule.ModuleChannelSizes.IWSize = iChannelSizeBytes;

                                // The device memory entry whose name contains "(IW)" gets the
                                // padded size and the input offset left by the four calls.
                                // SingleOrDefault throws if more than one entry matches.
                                var deviceMemoryInstance = ioLinkMasterModule.DeviceMemoryInfo.Where(mInfo => mInfo.Name.Contains("(IW)")).SingleOrDefault();
                                deviceMemoryInstance.Size = iChannelSizeBytes;
                                deviceMemoryInstance.Offset = IWOffset;

                                // Output-word channels are summed with the same odd-to-even
                                // rounding, reusing the counter after it is reset.
                                List<DataControl.Models.ChannelModel> listQWChannels = ioLinkMasterModule.ProcessDataChannels.Where(pInfo => pInfo.Type == "QW").ToList();
                                iChannelSizeBytes = 0;
                                foreach (DataControl.Models.ChannelModel channel in listQWChannels)
                                {
                                    if (channel.SizeoftheChannel % 2 == 0)
                                    {
                                        iChannelSizeBytes += channel.SizeoftheChannel;
                                    }
                                    else
                                    {
                                        iChannelSizeBytes += (channel.SizeoftheChannel + 1);
                                    }
                                }
                                ioLinkMasterModule.IOModule.ModuleChannelSizes.QWSize = iChannelSizeBytes;

                                // The "(QW)" memory entry gets the output total and the output
                                // offset accumulated above.
                                deviceMemoryInstance = ioLinkMasterModule.DeviceMemoryInfo.Where(mInfo => mInfo.Name.Contains("(QW)")).SingleOrDefault();
                                deviceMemoryInstance.Size = iChannelSizeBytes;
                                deviceMemoryInstance.Offset = QWOffset;
                            }
                            // The header recalculates only after all of its IO-Link modules are
                            // updated, in the order offsets, local addresses, then channel sizes.
                            header.Header.CalculateOffsets();
                            header.Header.CalculateAllLocalAddresses();
                            header.Header.CalculateSizesOfChannel();
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Unlike the other methods, errors here are rethrown with their stack trace for
                // the caller to handle.
                throw;
            }
        }

        /// <summary>
        /// Close project function.
        /// </summary>
        /// <param name="notify">Notify.</param>
        internal void ExecuteCloseProject(bool notify = false)
        {
            try
            {

                // Runs before the IsDirty check. If the selected node is a serial COM module with
                // modified Modbus data, its parameters and user name are first passed to
                // ModBusSelectionChanged.
                if (this.SelectedNodeType != null && this.SelectedNodeType.Equals(typeof(IOModuleViewModel)))
                {
                    if (this.ChosenIOModule?.OrderingCode == Constants.OneChSerialCOMOrderingCode && IXRIFEN.MIO.ModbusQueryEditor.Utilities.Constants.bIsModbusTabModified)
                    {
                        this.ModBusSelectionChanged(this.ChosenIOModule?.ParametersList, this.ChosenIOModule?.UserName);
                    }
                }

                if (IsDirty)
                {
                    // The Yes/No answer comes back as a nullable value.
                    var result = this.customDialogService.ShowMessageBox(Properties.Resources.DoYouWantSaveChangedData,
                    Properties.Resources.Warning, MIOMessageBoxButtons.YesNo);

                    // A null result leaves the project open: no save is made, nothing is cleared
                    // and no close message is sent.
                    if (result != null)
                    {
                        // Yes saves the project; No discards changes by clearing IsDirty. Both go
                        // on to close.
                        if ((bool)result)
                        {
                            this.ExecuteSaveProject();
                        }
                        else
                        {
                            this.IsDirty = false;
                        }
                        // The close work is sent as a callback under the "ProjectClosed" token.
                        // The clearing runs only when a registered receiver executes that
                        // callback.
                        this.MessengerInstance.Send(new GalaSoft.MvvmLight.Messaging.NotificationMessageAction(string.Empty, () =>
                    {
                        // The project name is captured before Projects is cleared, so the closed
                        // message can still name it.
                        string projectName = string.Empty;

                        if (this.Projects?.Count > 0)
                        {
                            projectName = this.Projects[0].ProjectName;
                        }

                        // When online, CustomAction runs before any project state is cleared.
                        if (this.IsOnline)
                        {
                            this.CustomAction?.Invoke();
                        }

                        this.IsProjectLocked = false;
                        this.Projects?.Clear();
                        this.ChosenProject = null;
                        this.ChosenHeader = null;
                        this.ChosenIOModule = null;
                        // The repository is cleared after the view model's own collection and
                        // selections.
                        this.projectRepository?.ClearProjects();
                        SelectedHeaderName = string.Empty;
                        SelectedIOModuleName = string.Empty;

                        // With no loaded project, the name stays empty and no closed message is
                        // added.
                        if (!string.IsNullOrEmpty(projectName))
                        {
                            this.messageRepository?.AddNewMessage(string.Format(IXRIFEN.MIO.View.Properties.Resources.ProjectClosed,
                                 projectName), MessageTypes.Info);
                        }
                    }), "ProjectClosed");
                    }
                }
                else
                {
                    // When nothing is dirty, the same callback is sent without a prompt. Its body
                    // duplicates the dirty branch, so changes to one need to be made in both.
                    this.MessengerInstance.Send(new GalaSoft.MvvmLight.Messaging.NotificationMessageAction(string.Empty, () =>
                    {
                        string projectName = string.Empty;

                        if (this.Projects?.Count > 0)
                        {
                            projectName = this.Projects[0].ProjectName;
                        }

                        if (this.IsOnline)
                        {
                            this.CustomAction?.Invoke();
                        }

                        this.IsProjectLocked = false;
                        this.Projects?.Clear();
                        this.ChosenProject = null;
                        this.ChosenHeader = null;
                        this.ChosenIOModule = null;
                        this.projectRepository?.ClearProjects();
                        SelectedHeaderName = string.Empty;
                        SelectedIOModuleName = string.Empty;

                        if (!string.IsNullOrEmpty(projectName))
                        {
                            this.messageRepository?.AddNewMessage(string.Format(IXRIFEN.MIO.View.Properties.Resources.ProjectClosed,
                                 projectName), MessageTypes.Info);
                        }
                    }), "ProjectClosed");
                }
            }
            catch (Exception ex)
            {
                // Errors are logged rather than rethrown, so a failed close leaves whatever state
                // was already changed.
                this.logger.Log(ex, ex.Message, LogLevel.Error);
            }
        }
        #endregion
    }
}
