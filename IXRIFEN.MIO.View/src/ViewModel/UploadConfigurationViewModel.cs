/*
 * Drives a dialog that reads a configuration back from a connected device and puts it into the
 * open project in place of the selected header. When the view executes LoadedCommand, OnLoaded
 * logs the start, asks the online service for the data size, streams the bytes while updating
 * bound progress properties, and checks the byte count. It then rebuilds a header from the bytes,
 * checks it against the project in a way that depends on the kind of header selected, and has the
 * project service replace the old header at the same index. Bound properties such as CloseSignal
 * and DialogResult let the view close itself. A single cancellation token source is shared by the
 * transfer, the cancel and closing commands, and Dispose.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using IXRIFEN.MIO.DataControl;
using IXRIFEN.MIO.DataControl.Models;
using IXRIFEN.MIO.DataControl.Repositories;
using IXRIFEN.MIO.DataControl.Services;
using IXRIFEN.MIO.DataControlLogic.Models;
using IXRIFEN.MIO.Infrastructure;
using IXRIFEN.MIO.View.Properties;
using IXRIFEN.MIO.View.Services;
using IXRIFEN.MIO.View.TreeView;
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using IXRIFEN.CommComponent;

namespace IXRIFEN.MIO.View.ViewModel
{
    /// <summary>
    /// Implements IDisposable only to release the cancellation token source it creates in the
    /// constructor.
    /// </summary>
    public sealed class UploadConfigurationViewModel : ViewModelBase, IDisposable
    {
        /// <summary>
        /// Static, so a value set through CloseOnCompletion on one instance is seen by every
        /// instance of this view model, including ones created later.
        /// </summary>
        private static bool closeOnCompletion;
        private int currentProgress;
        private bool closeSignal = false;
        private readonly IOnlineOperationsService onlineOperationsService;
        private readonly IProjectManagementService projectManagementService;
        private readonly ILogMessageRepository messageRepository;
        private ICustomDialogService customDialogService;
        private CancellationTokenSource cancellationTokenSource;
        /// <summary>
        /// Taken from the source once at construction and passed to the byte transfer, so Cancel or
        /// Closing signals that transfer through it.
        /// </summary>
        private CancellationToken cancellationToken;
        private ProjectOrganiserViewModel projectOrganiserViewModel;
        private bool uploadComplete;
        private string progressText;
        private string uploadStep;
        private bool okEnabled;
        private bool? dialogResult;
        private bool canCancel;

        /// <summary>
        /// Stores the services and builds the commands and the token source; no transfer starts
        /// until the view executes LoadedCommand.
        /// </summary>
        public UploadConfigurationViewModel(IOnlineOperationsService onlineOperationsService, ProjectOrganiserViewModel projectOrganiserViewModel, IProjectManagementService projectManagementService, ICustomDialogService customDialogService, ILogMessageRepository messageRepository)
        {      
            this.onlineOperationsService = onlineOperationsService;                                        
            this.projectOrganiserViewModel = projectOrganiserViewModel;
            this.customDialogService = customDialogService;
            this.projectManagementService = projectManagementService;
            this.messageRepository = messageRepository;
            try
            {
                // RelayCommand runs this async lambda without awaiting it, so this try/catch is
                // where anything escaping OnLoaded is handled: it cancels the transfer and closes
                // the dialog with a false result.
                this.LoadedCommand = new RelayCommand<RoutedEventArgs>(async r =>
                {
                    try
                    {
                        await OnLoaded(r);
                    }
                    catch (Exception)
                    {
                        cancellationTokenSource?.Cancel();
                        DialogResult = false;
                        CloseSignal = true;

                    }
                });
            }

            catch (Exception)
            {
                throw;
            }
            // The commands read cancellationTokenSource only when they execute, so building them
            // before the source exists is harmless unless one runs during construction.
            InitializeCommands();
            
            cancellationTokenSource = new CancellationTokenSource();
            cancellationToken = cancellationTokenSource.Token;

        }

        public ProjectOrganiserViewModel ProjectOrganiserViewModel 
        { get { return projectOrganiserViewModel; } set { Set(ref projectOrganiserViewModel, value); } }

        private void InitializeCommands()
        {
            OkCommand = new RelayCommand(() =>
            {
                // Set Dialog Result
                DialogResult = true;
                // Set close signal
                CloseSignal = true;
            });

            CancelCommand = new RelayCommand(() =>
            {
                // The null-conditional call makes a missing source a no-op; DialogResult false
                // with CloseSignal true lets the view close as cancelled.
                cancellationTokenSource?.Cancel();
                // Set Dialog Result
                DialogResult = false;
                // Set close signal
                CloseSignal = true;
            });
            // Cancels the shared source so a transfer still running sees the token as cancelled,
            // then disposes it; the CancelEventArgs is not used, so closing is never vetoed here.
            ClosingCommand = new RelayCommand<CancelEventArgs>(e =>
            {
                cancellationTokenSource.Cancel();
                cancellationTokenSource.Dispose();
            });
        }

        public bool CloseOnCompletion
        {
            get { return closeOnCompletion; }
            set
            {
                closeOnCompletion = value;
                RaisePropertyChanged(() => CloseOnCompletion);
            }
        }        

        /// <summary>
        /// These setters raise PropertyChanged on every assignment, even when the value is
        /// unchanged; only CurrentProgress compares first.
        /// </summary>
        public bool CloseSignal
        {
            get { return closeSignal; }
            set
            {
                closeSignal = value;

                RaisePropertyChanged(() => CloseSignal);
            }
        }

        public bool UploadComplete
        {
            get { return uploadComplete; }
            set
            {
                uploadComplete = value;
                RaisePropertyChanged(() => UploadComplete);
            }
        }

        public int CurrentProgress
        {
            get { return currentProgress; }
            // Only OnLoaded and its progress callback change this, and the equality check skips
            // the notification when a callback reports the same value again.
            private set
            {
                if (currentProgress != value)
                {
                    currentProgress = value;
                    RaisePropertyChanged(() => CurrentProgress);
                }
            }
        }

        public string ProgressText
        {
            get { return progressText; }
            set
            {
                progressText = value;
                RaisePropertyChanged(() => ProgressText);
            }
        }

        public string UploadStep
        {
            get { return uploadStep; }
            set
            {
                uploadStep = value;
                RaisePropertyChanged(() => UploadStep);
            }
        }

        public bool OkEnabled
        {
            get { return okEnabled; }
            set
            {
                okEnabled = value;
                RaisePropertyChanged(() => OkEnabled);
            }
        }

        public bool? DialogResult
        {
            get { return dialogResult; }
            set
            {
                dialogResult = value;
                RaisePropertyChanged(() => DialogResult);
            }
        }

        public bool CanCancel
        {
            get { return canCancel; }
            set
            {
                canCancel = value;
                RaisePropertyChanged(() => CanCancel);
            }
        }

        /// <summary>
        /// Runs the whole upload once per load. Each validation failure shows a message box, logs
        /// an error and returns before ReplaceHeader is called; the dialog closes on those paths
        /// only when the box returns true.
        /// </summary>
        private async Task OnLoaded(RoutedEventArgs obj)
        {
            try
            {
                string uploadedModuleUserName = "";
                string uploadedModuleOrderingCode = "";

                OkEnabled = false;
                UploadComplete = false;
                // Starts at 50 and is overwritten by the first progress callback from the
                // transfer.
                CurrentProgress = 50;
                CanCancel = true;

                // Replaced by Uploading on the next line, so a bound label may never show it.
                UploadStep = Resources.StartingUpload;

                UploadStep = Resources.Uploading;
                // Exact type comparison: a subclass of BaseRackViewModel takes the else branch.
                // For a base rack, the names logged come from its primary header rather than from
                // the rack node.
                if (ProjectOrganiserViewModel.ChosenHeader.GetType().Equals(typeof(BaseRackViewModel)))
                {
                    uploadedModuleUserName = (ProjectOrganiserViewModel.ChosenHeader as BaseRackViewModel).PrimaryHeader.Header.UserName;
                    uploadedModuleOrderingCode = (ProjectOrganiserViewModel.ChosenHeader as BaseRackViewModel).PrimaryHeader.Header.OrderingCode;
                }
                else
                {
                    uploadedModuleUserName = ProjectOrganiserViewModel.ChosenHeader.Header.UserName;
                    uploadedModuleOrderingCode = ProjectOrganiserViewModel.ChosenHeader.Header.OrderingCode;
                }

                messageRepository?.AddNewMessage(string.Format(Resources.ConfigurationDataUploadStarted,
                    uploadedModuleUserName,
                    uploadedModuleOrderingCode), MessageTypes.Information);
                // The size returned here is both the expected byte count and part of the progress
                // text; with 2048 expected and 512 received so far, ProgressText is formatted from
                // 512 and 2048.
                var fileSize = await onlineOperationsService.StartUploadConfigurationDataServiceAsync();
                var receivedBytes
                    = await onlineOperationsService.UploadConfigurationDataServiceAsync(
                        fileSize,
                        (receivedBytesCount, progress) =>
                        {
                            // Runs for each progress report from the service and only updates
                            // bound properties.
                            CurrentProgress = progress;
                            ProgressText = string.Format(Resources.BytesReceived, receivedBytesCount, fileSize);
                        }, cancellationToken);
                

                // A received count that differs from the announced size in either direction stops
                // the upload here, before the project is touched.
                if (fileSize != receivedBytes.Count())
                {
                    var value = customDialogService?.ShowMessageBox(Resources.ErrorWhileUploadingTheFile, Resources.Error,
                        MIOMessageBoxButtons.Ok, false);
                    messageRepository.AddNewMessage(Resources.ErrorWhileUploadingFileUserCancelledOperation, MessageTypes.Error);

                    if (value != null && value == true)
                        CloseSignal = true;

                    return;
                }
                UploadStep = Resources.CreatingProject;

                var currentHeaderName = string.Empty;
                var headerIndex = -1;
                if ((ProjectOrganiserViewModel.ChosenHeader.Header as ModuleModel).RequiresHeaderAssembly 
                    || ProjectOrganiserViewModel.ChosenHeader.GetType().Equals(typeof(BaseRackViewModel)))
                {
                    currentHeaderName = ProjectOrganiserViewModel.ChosenBaseRack.UserName;
                    
                    // Read before ReplaceHeader so the new header lands at the old one's position
                    // in HeaderCollection.
                    headerIndex = ProjectOrganiserViewModel.ChosenProject.HeaderCollection.IndexOf(ProjectOrganiserViewModel.ChosenBaseRack);         
                    var receivedHeaderFromUpload = HeaderAssemblyDecompiler.CreateProjectFromConfiguration(receivedBytes.ToArray(), ProjectOrganiserViewModel.ChosenProject.Project.FieldBusId);

                    // Modules with ModuleType 80 that carry both a parameter list and process data
                    // channels are flagged reserved before the header enters the project.
                    receivedHeaderFromUpload.IOModuleCollection.Where(x => x.ModuleType == 80 && x.ParametersList != null && x.ProcessDataChannels != null)
                        .ToList().ForEach(x => { x.IsReserved = true; });

                    // The node header is the assembly module in slot 131. If no module sits there,
                    // the next line throws on null and the outer catch reports a generic upload
                    // error.
                    var headerNodeModel = (HeaderModel)receivedHeaderFromUpload.AssemblyModules.FirstOrDefault(x => x.SlotNo == 131);
                    // SingleOrDefault throws when more than one parameter has index 0x1100 and
                    // sub-index 255, which also reaches the outer catch; no match takes the
                    // mismatch branch further down.
                    Parameter fieldBusIdParameter = headerNodeModel.ProjectParameters.SingleOrDefault(p => p.Index == 0x1100 && p.SubIndex == 255);
                    if (fieldBusIdParameter != null)
                    {
                        // Compared as text against FieldBusId.ToString(), so the stored value must
                        // match that string character for character.
                        if (headerNodeModel.ProjectParameters.SingleOrDefault(p => (p.Index == 0x1100) && (p.SubIndex == 255)).Value == ProjectOrganiserViewModel.ChosenProject.Project.FieldBusId.ToString())
                        {
                            // Rejects the upload when another header in the project already uses
                            // the received user name, comparing a base rack by its rack model's
                            // name. The chosen rack's own name is exempt: with racks "A" and "B"
                            // and "A" chosen, an upload named "B" is rejected and one named "A"
                            // proceeds.
                            if (projectOrganiserViewModel.ChosenProject.HeaderCollection.Any(h => (h.GetType().Equals(typeof(BaseRackViewModel))) 
                            ? (h as BaseRackViewModel).BaseRackModel.UserName == receivedHeaderFromUpload.UserName : h.UserName == receivedHeaderFromUpload.UserName)
                                && projectOrganiserViewModel.ChosenBaseRack.BaseRackModel.UserName != receivedHeaderFromUpload.UserName)
                            {
                                var val0 = customDialogService?.ShowMessageBox(string.Format(Resources.HeaderWithSameUserNameExits, receivedHeaderFromUpload.UserName), Resources.Error,
                                        MIOMessageBoxButtons.Ok, false);
                                messageRepository.AddNewMessage(string.Format(Resources.HeaderWithSameUsernameExistsInProject, receivedHeaderFromUpload.UserName), MessageTypes.Error);
                                Constants.IsGxWorksProjectUploaded = false;
                                if (val0 != null && val0 == true)
                                    CloseSignal = true;
                                return;
                            }
                            // Takes the first rack description whose ordering code matches the
                            // received header; if none matches, indexing [0] throws and the outer
                            // catch reports the error.
                            var availableSlots = BaseRackReposiratory.BaseRackDescriptionCollection.Where(rack => rack.General.OrderingCode == receivedHeaderFromUpload.OrderingCode).Select(rack => rack.SlotConfig).
                                ToList()[0].RackSlots;
                            // Copies SystemModuleSlotNo from each description slot to the assembly
                            // module with the same SlotNo; modules whose slot is not listed keep
                            // their current value.
                            foreach (var slot in availableSlots)
                            {
                                foreach (var assemblyModule in receivedHeaderFromUpload.AssemblyModules)
                                {
                                    if (slot.SlotNo == assemblyModule.SlotNo)
                                    {
                                        assemblyModule.SystemModuleSlotNo = slot.SystemModuleSlotNo;
                                    }
                                }
                            }

                            // The project is changed from here on, so cancel is no longer offered;
                            // the token is only passed to the transfer, which has already
                            // finished.
                            CanCancel = false;
                            projectManagementService.ReplaceHeader(receivedHeaderFromUpload,
                                headerIndex);

                        }
                        else
                        {
                            // A fieldbus id parameter whose value differs from the project's and a
                            // missing parameter (the else below) produce the same mismatch error
                            // and clear the shared flag.
                            var val = customDialogService?.ShowMessageBox(Resources.ErrorWhileUploadingFieldBusIDMismatch, Resources.Error,
                                MIOMessageBoxButtons.Ok, false);
                            messageRepository.AddNewMessage(string.Format(Resources.ErrorWhileUploadingFieldBusIDMismatch), MessageTypes.Error);
                            Constants.IsGxWorksProjectUploaded = false;
                            if (val != null && val == true)
                                CloseSignal = true;
                            return;
                        }
                    }
                    else
                    {
                        var val = customDialogService?.ShowMessageBox(Resources.ErrorWhileUploadingFieldBusIDMismatch, Resources.Error,
                                MIOMessageBoxButtons.Ok, false);
                        messageRepository.AddNewMessage(string.Format(Resources.ErrorWhileUploadingFieldBusIDMismatch), MessageTypes.Error);
                        Constants.IsGxWorksProjectUploaded = false;
                        if (val != null && val == true)
                            CloseSignal = true;
                        return;
                    }
                }
                else
                {
                    currentHeaderName = ProjectOrganiserViewModel.ChosenHeader.Header.UserName;
                    headerIndex = ProjectOrganiserViewModel.ChosenProject.HeaderCollection.IndexOf(ProjectOrganiserViewModel.ChosenHeader);
                    
                    // Rebuilt from the same bytes and project FieldBusId; on this path there is no
                    // fieldbus id parameter check, reserved flagging or slot mapping.
                    var receivedHeaderFromUpload = Decompiler.CreateProjectFromConfiguration(receivedBytes.ToArray(), ProjectOrganiserViewModel.ChosenProject.Project.FieldBusId);
                    // Same duplicate-name rule as the base rack path, except that the exemption is
                    // the chosen header's own user name.
                    if (projectOrganiserViewModel.ChosenProject.HeaderCollection.Any(h => (h.GetType().Equals(typeof(BaseRackViewModel))) 
                    ? (h as BaseRackViewModel).BaseRackModel.UserName == receivedHeaderFromUpload.UserName : h.UserName == receivedHeaderFromUpload.UserName)
                                && projectOrganiserViewModel.ChosenHeader.UserName != receivedHeaderFromUpload.UserName)
                    {
                        var val0 = customDialogService?.ShowMessageBox(string.Format(Resources.HeaderWithSameUserNameExits, receivedHeaderFromUpload.UserName), Resources.Error,
                                MIOMessageBoxButtons.Ok, false);
                        messageRepository.AddNewMessage(string.Format(Resources.HeaderWithSameUsernameExistsInProject, receivedHeaderFromUpload.UserName), MessageTypes.Error);
                        Constants.IsGxWorksProjectUploaded = false;
                        if (val0 != null && val0 == true)
                            CloseSignal = true;
                        return;
                    }
                    else
                    {
                        CanCancel = false;
                        // Connection settings are overwritten from the header being replaced: TCP
                        // keeps its IP address, RS485 clears the IP and keeps the network
                        // interface id and physical address, and any other mode clears the IP.
                        receivedHeaderFromUpload.CommunicationMode = ProjectOrganiserViewModel.ChosenHeader.CommunicationMode;
                        if (receivedHeaderFromUpload.CommunicationMode == CommunicationType.Tcp)
                        {
                            receivedHeaderFromUpload.IPAddress = ProjectOrganiserViewModel.ChosenHeader.IPAddress;
                        }
                        else if (receivedHeaderFromUpload.CommunicationMode == CommunicationType.RS485)
                        {
                            receivedHeaderFromUpload.IPAddress = string.Empty;
                            receivedHeaderFromUpload.NetworkInterfaceId = ProjectOrganiserViewModel.ChosenHeader.NetworkInterfaceId;
                            receivedHeaderFromUpload.NetworkInterfacePhysicalAddress = ProjectOrganiserViewModel.ChosenHeader.NetworkInterfacePhysicalAddress;
                        }
                        else
                        {
                            receivedHeaderFromUpload.IPAddress = string.Empty;
                        }

                        projectManagementService.ReplaceHeader(receivedHeaderFromUpload, headerIndex);
                    }
                     
                }                
 
                // Reached only after ReplaceHeader has run on one of the two paths.
                UploadComplete = true;
                CanCancel = false;
                UploadStep = Resources.UploadComplete;
                messageRepository?.AddNewMessage(Resources.ConfigurationDataUploadComplete, MessageTypes.Information);
                // None of the failure paths above call DisconnectService; only this success path
                // does.
                await this.onlineOperationsService.DisconnectService();
                // When the shared flag is true, the chosen base rack's primary header is marked as
                // a GX Works3 project and a message is sent with the same string as both content
                // and token.
                if (Constants.IsGxWorksProjectUploaded)
                {
                    projectOrganiserViewModel.ChosenBaseRack.PrimaryHeader.Header.IsGxWorks3Project = Constants.IsGxWorksProjectUploaded;                    
                    MessengerInstance.Send("LockProjectOnUploadViaGXWorks", "LockProjectOnUploadViaGXWorks");
                }

                // With CloseOnCompletion set, the dialog closes itself with a true result;
                // otherwise it stays open and the user confirms through OK.
                if (CloseOnCompletion)
                {                    
                    DialogResult = true;                    
                    CloseSignal = true;
                }
                OkEnabled = true;
            }
            catch (Exception)
            {
                messageRepository?.AddNewMessage(Resources.ConfigurationDataUploadError, MessageTypes.Error);
                var val = customDialogService?.ShowMessageBox(Resources.ErrorWhileUploadingTheFile, Resources.Error,
                    MIOMessageBoxButtons.Ok, false);
                Constants.IsGxWorksProjectUploaded = false;
                if (val != null && val == true)
                    CloseSignal = true;
            }
        }

        #region IDisposable Support
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Guarded by Disposed, so repeated calls dispose the token source once; ClosingCommand
        /// disposes it directly without setting this flag.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (this.Disposed)
            {
                return;
            }

            if (disposing)
            {
                cancellationTokenSource.Dispose();
            }

            // Indicate that the instance has been disposed.
            Disposed = true;
        }

        /// <summary>
        /// Public setter: setting it to true from outside makes Dispose skip releasing the token
        /// source.
        /// </summary>
        public bool Disposed { get; set; }
        #endregion

        /// <summary>
        /// LoadedCommand is assigned in the constructor and the other three in InitializeCommands;
        /// the view binds to all four.
        /// </summary>
        public ICommand LoadedCommand { get; set; }
        public ICommand OkCommand { get; set; }
        public ICommand CancelCommand { get; set; }
        public ICommand ClosingCommand { get; set; }
    }
}
