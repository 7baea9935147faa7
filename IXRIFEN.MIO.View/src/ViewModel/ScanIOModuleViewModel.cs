/*
 * Runs a dialog that scans the IO modules attached to a connected device and can load the result
 * into the project tree. StartScanning first checks the device header against the header chosen in
 * the project organiser, then parses the module scan reply into the shared header field and into
 * ModuleList for display. AddModulesToProject turns that same header field into a HeaderModel and
 * uses it to replace the IO modules of the chosen header or base rack. The button text,
 * CurrentProgress and the enabled flags carry the dialog's state between these calls, and
 * CloseSignal is raised wherever the flow ends.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using IXRIFEN.MIO.DataControl;
using IXRIFEN.MIO.DataControl.Services;
using IXRIFEN.MIO.Infrastructure;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using IXRIFEN.MIO.DataControl.Models;
using IXRIFEN.MIO.DataControlLogic.Models;
using IXRIFEN.MIO.View.Services;
using IXRIFEN.MIO.View.TreeView;
using IXRIFEN.CommComponent;
using IXRIFEN.MIO.DataControl.Repositories;

namespace IXRIFEN.MIO.View.ViewModel
{
    /// <summary>
    /// Holds one scan session. The header field is filled by StartScanning and read later by
    /// AddModulesToProject, so adding only gives meaningful data after a scan has parsed
    /// successfully.
    /// </summary>
    public sealed class ScanIOModuleViewModel : ViewModelBase, IDisposable
    {
        #region Private Members

        private readonly IOnlineOperationsService onlineOperationsService;
        private ProjectOrganiserViewModel projectOrganiserViewModel;
        private readonly IMessageDialogService messageDialogService;
        private readonly IProjectManagementService projectManagementService;
        private ICustomDialogService customDialogService;
        /// <summary>
        /// Only three values are written: 10 when a scan starts, 100 when the module scan returns,
        /// and 0 on every failure path.
        /// </summary>
        private int currentProgress;
        private ObservableCollection<ModuleViewModel> moduleList;
        private CancellationToken cancellationToken;
        private CancellationTokenSource cancellationTokenSource;
        private readonly ILogMessageRepository messageRepository;
        private int numberOfModulesDetected;
        /// <summary>
        /// Kept for the whole life of the view model and reused by every scan. Each parsed scan
        /// replaces its IOModules list. Its OrderingCode and VersionInfo are overwritten only when
        /// the reply contains at least one record.
        /// </summary>
        private Header header = new Header(false);
        private bool closeOnCompletion;
        private bool closeSignal;
        private string downloadStep;
        private bool downloadComplete;
        private bool okEnabled;
        private bool addModulesToProjectEnabled;
        private bool startScanningEnabled;
        /// <summary>
        /// Holds either the OK or the Cancel resource text. OkButtonPressed compares against the OK
        /// text, so this label also decides what the button does.
        /// </summary>
        private string okCancelText;

        #endregion

        #region Constructor

        /// <summary>
        /// Starts in the idle state: scanning is allowed, adding is disabled, and the button reads
        /// OK so that pressing it closes at once. Commands are built last, after every service has
        /// been stored.
        /// </summary>
        public ScanIOModuleViewModel(IOnlineOperationsService onlineOperationsService, ProjectOrganiserViewModel projectOrganiserViewModel, ICustomDialogService customDialogService, IMessageDialogService messageDialogService, IProjectManagementService projectManagementService, ILogMessageRepository messageRepository)
        {
            this.ProjectOrganiserViewModel = projectOrganiserViewModel;
            this.onlineOperationsService = onlineOperationsService;
            this.messageDialogService = messageDialogService;
            this.customDialogService = customDialogService;
            this.messageRepository = messageRepository;
            this.projectManagementService = projectManagementService;
            // This source is disposed by Dispose. It is also disposed in OkButtonPressed when the
            // user confirms leaving an unfinished scan.
            this.cancellationTokenSource = new CancellationTokenSource();
            this.cancellationToken = this.cancellationTokenSource.Token;
            this.AddModulesToProjectEnabled = false;
            this.StartScanningEnabled = true;
            this.OkEnabled = true;
            this.OkCancelText = Properties.Resources.OK;

            this.InitialiseCommands();
        }

        #endregion
        #region Properties

        /// <summary>
        /// Set by Dispose(bool) so that a repeated Dispose call returns early. It is publicly
        /// settable.
        /// </summary>
        public bool Disposed { get; set; }

        public ProjectOrganiserViewModel ProjectOrganiserViewModel
        {
            get => projectOrganiserViewModel;
            set
            {
                projectOrganiserViewModel = value;
            }
        }
        
        public int NumberOfModulesDetected
        {
            get => numberOfModulesDetected;
            set
            {
                numberOfModulesDetected = value;
                RaisePropertyChanged("NumberOfModulesDetected");
            }
        }
        public ObservableCollection<ModuleViewModel> ModuleList
        {
            get => moduleList;
            set
            {
                moduleList = value;
                RaisePropertyChanged("ModuleList");
            }
        }
        /// <summary>
        /// Only StartScanning writes this value, and OkButtonPressed treats 100 as a finished scan.
        /// Unlike the other properties, it raises a change notification only when the value
        /// actually changes.
        /// </summary>
        public int CurrentProgress
        {
            get => currentProgress;
            private set
            {
                if (currentProgress != value)
                {
                    currentProgress = value;
                    RaisePropertyChanged("CurrentProgress");
                }
            }
        }

        public string DownloadStep
        {
            get => downloadStep;
            set
            {
                downloadStep = value;
                RaisePropertyChanged("DownloadStep");

            }
        }
        public bool DownloadComplete
        {
            get => downloadComplete;
            set
            {
                downloadComplete = value;
                RaisePropertyChanged("DownloadComplete");
            }
        }
        /// <summary>
        /// Read only at the end of a scan that got past the slot checks. When true, that scan
        /// raises CloseSignal whatever its outcome.
        /// </summary>
        public bool CloseOnCompletion
        {
            get => closeOnCompletion;
            set
            {
                closeOnCompletion = value;
                RaisePropertyChanged("CloseOnCompletion");
            }
        }
        /// <summary>
        /// Set to true at each point where the dialog flow ends. Nothing in this class sets it back
        /// to false.
        /// </summary>
        public bool CloseSignal
        {
            get => closeSignal;
            set
            {
                closeSignal = value;
                RaisePropertyChanged("CloseSignal");
            }
        }

        public bool OkEnabled
        {
            get
            {
                return okEnabled;
            }
            set
            {
                okEnabled = value;
                RaisePropertyChanged("OkEnabled");
            }
        }

        public bool AddModulesToProjectEnabled
        {
            get
            {
                return addModulesToProjectEnabled;
            }
            set
            {
                addModulesToProjectEnabled = value;
                RaisePropertyChanged("AddModulesToProjectEnabled");
            }
        }

        public bool StartScanningEnabled
        {
            get
            {
                return startScanningEnabled;
            }
            set
            {
                startScanningEnabled = value;
                RaisePropertyChanged("StartScanningEnabled");
            }
        }

        public string OkCancelText
        {
            get
            {
                return okCancelText;
            }
            set
            {
                okCancelText = value;
                RaisePropertyChanged("OkCancelText");
            }
        }
        #endregion


        #region Methods

        /// <summary>
        /// Chooses between closing and asking first. While the text is OK (idle, or reset after a
        /// header mismatch), the dialog closes directly. While the text is Cancel, it closes
        /// directly only if progress reached 100; otherwise it asks for confirmation.
        /// </summary>
        private void OkButtonPressed()
        {
            if (OkCancelText.Equals(Properties.Resources.OK))
            {
                CloseSignal = true;
            }
            else
            {
                // A successful scan leaves the text as Cancel with progress at 100, so this path
                // closes without asking.
                if (CurrentProgress == 100)
                {
                    CloseSignal = true;
                }
                else
                {
                    // Progress below 100 means the scan has not returned yet, or an error path
                    // reset progress to 0 but kept the Cancel text. Only a Yes answer closes the
                    // dialog.
                    var result = customDialogService.ShowMessageBox(Properties.Resources.AutomaticIOModuleScanNotComplete, String.Empty, MIOMessageBoxButtons.YesNo);
                    if (result.HasValue && result.Value)
                    {
                        // Disposed before closing. The null-conditional tolerates a missing
                        // source.
                        cancellationTokenSource?.Dispose();
                        CloseSignal = true;
                    }
                }
            }
        }
        
        /// <summary>
        /// Asks the user to confirm replacing the modules. On Yes, it empties the chosen target's
        /// IO module collections and re-adds every module from the scanned header through the
        /// project management service. It then requests close and runs the organiser's mismatch
        /// check. Any exception is reported through the log and a message box.
        /// </summary>
        public void AddModulesToProject()
        {
            try
            {
                var result = customDialogService.ShowMessageBox(Properties.Resources.ReplacedWithScannedIOModules, String.Empty, MIOMessageBoxButtons.YesNo);
                if (result.HasValue && result.Value)
                {
                    // The base rack path is taken when the chosen header requires header assembly
                    // or is itself a BaseRackViewModel. In that case modules belong to
                    // ChosenBaseRack rather than to ChosenHeader.
                    if (ProjectOrganiserViewModel?.ChosenHeader?.Header?.RequiresHeaderAssembly == true || ProjectOrganiserViewModel?.ChosenHeader.GetType().Equals(typeof(BaseRackViewModel)) == true)
                    {
                        // Wraps the scanned header in a new HeaderModel and names it ordering
                        // code, underscore, position. For example, code ABC at position 0 gives
                        // ABC_0.
                        var newHeader = new HeaderModel(this.header);
                        newHeader.UserName = newHeader.OrderingCode + "_" + newHeader.Position;

                        // Both the model-side collection and the underlying rack's IOModules list
                        // are cleared before re-adding, so old and scanned modules do not mix.
                        ProjectOrganiserViewModel?.ChosenBaseRack?.BaseRackModel?.IOModuleCollection.Clear();
                        ProjectOrganiserViewModel?.ChosenBaseRack?.BaseRackModel?.BaseRack?.IOModules.Clear();
                        // Finds the sub-module group whose name equals IO Modules, compared after
                        // lowercasing both sides. If found, the group is emptied and removed from
                        // the rack's groups.
                        ModuleCollectionsViewModel matchingIOModulesGroup = ProjectOrganiserViewModel?.ChosenBaseRack?.SubModulesGroups?.FirstOrDefault(s => s.ModuleGroupName.ToLower().Equals("IO Modules".ToLower()));
                        if (matchingIOModulesGroup != null)
                        {
                            matchingIOModulesGroup.subModules.Clear();
                            ProjectOrganiserViewModel?.ChosenBaseRack?.SubModulesGroups.Remove(matchingIOModulesGroup);
                        }

                        // Each scanned module is added with -1 as the third argument to
                        // AddIOModuleService.
                        foreach (var item in newHeader.IOModuleCollection)
                        {
                            // The name suffix is Position minus one. A module with Position 1, the
                            // first record after the header, becomes ORDERCODE_0.
                            item.UserName = item.OrderingCode + "_" + (item.Position - 1);
                            projectManagementService.AddIOModuleService(ProjectOrganiserViewModel?.ChosenBaseRack?.BaseRackModel, item, -1);
                        }

                        // Close is requested and the add flag is cleared before the mismatch check
                        // runs.
                        CloseSignal = true;
                        AddModulesToProjectEnabled = false;
                        // When the mismatch check passed false returns true, the organiser's
                        // MismatchModule is handed on for handling. Otherwise, if the first
                        // project has any headers, the selection is restored; Projects[0] must
                        // exist here.
                        if (projectOrganiserViewModel.ExecuteMismatchCheckForModules(false))
                        {
                            projectOrganiserViewModel.ExecuteMismatchForSelectedModule(projectOrganiserViewModel.MismatchModule);
                        }
                        else if (this.ProjectOrganiserViewModel.Projects[0].HeaderCollection?.Count > 0)
                        {
                            // For a base rack, the rack's primary header is selected instead of
                            // the rack itself.
                            if (ProjectOrganiserViewModel.ChosenHeader.GetType().Equals(typeof(BaseRackViewModel)))
                            {
                                ProjectOrganiserViewModel.ChosenBaseRack.PrimaryHeader.IsSelected = true;
                            }
                            else
                            {
                                ProjectOrganiserViewModel.ChosenHeader.IsSelected = true;
                            }
                        }
                    }
                    else
                    {
                        // Plain header path. The same conversion and naming as the base rack path
                        // are used, but the modules go to the chosen header's Header model.
                        var newHeader = new HeaderModel(this.header);
                        newHeader.UserName = newHeader.OrderingCode + "_" + newHeader.Position;

                        // Three collections are cleared: the view model's, the header model's, and
                        // the innermost header's IOModules list. All three must be empty before
                        // the scanned modules are added.
                        ProjectOrganiserViewModel?.ChosenHeader?.IOModuleCollection.Clear();
                        ProjectOrganiserViewModel?.ChosenHeader?.Header?.IOModuleCollection.Clear();
                        ProjectOrganiserViewModel?.ChosenHeader?.Header?.Header?.IOModules.Clear();

                        foreach (var item in newHeader.IOModuleCollection)
                        {
                            item.UserName = item.OrderingCode + "_" + (item.Position - 1);
                            projectManagementService.AddIOModuleService(ProjectOrganiserViewModel?.ChosenHeader.Header, item, -1);
                        }

                        CloseSignal = true;
                        AddModulesToProjectEnabled = false;
                        if (projectOrganiserViewModel.ExecuteMismatchCheckForModules(false))
                        {
                            projectOrganiserViewModel.ExecuteMismatchForSelectedModule(projectOrganiserViewModel.MismatchModule);
                        }
                        else if (this.ProjectOrganiserViewModel.Projects[0].HeaderCollection?.Count > 0)
                        {
                            ProjectOrganiserViewModel.ChosenHeader.IsSelected = true;
                        }
                    }
                }
            }
            catch (Exception)
            {
                // The dialog closes only if the error message box returns true. A missing dialog
                // service gives a null result, so the dialog stays open.
                this.messageRepository?.AddNewMessage(Properties.Resources.ScanningError, MessageTypes.Error);
                var result = customDialogService?.ShowMessageBox(Properties.Resources.ErrorWhileAddingModulesToProject, String.Empty, MIOMessageBoxButtons.OK);
                if (result.HasValue && result.Value)
                {
                    CloseSignal = true;
                }
            }

        }

        /// <summary>
        /// Sequence: read the device header info, resolve the configured header, check the slot
        /// when a header assembly or base rack is involved, connect, and compare ordering code and
        /// version. Only then does it scan and parse the modules. It disconnects on every path that
        /// reaches the connect step without throwing.
        /// </summary>
        private async Task StartScanning()
        {

            try
            {
                // Set before any await so the button shows Cancel for the whole scan. Several
                // error paths restore StartScanningEnabled but not this text.
                StartScanningEnabled = false;
                OkCancelText = Properties.Resources.Cancel;

                // When no chosen header with a Header model exists, the method ends with scanning
                // disabled and the Cancel label still shown.
                if (ProjectOrganiserViewModel?.ChosenHeader?.Header != null)
                {
                    string targetHeaderOrderingCode = string.Empty;
                    string targetHeaderVersion = string.Empty;
                    string configuredHeaderOrderingCode = string.Empty;
                    string configuredHeaderVersion = string.Empty;
                    CurrentProgress = 10;
                    DownloadStep = Properties.Resources.Scanning;
                    var response = await this.onlineOperationsService.RequestHeaderInfoService();
                    // NUL characters are stripped so that the device's ordering code can be
                    // compared as a plain string with the configured one.
                    targetHeaderOrderingCode = response.HeaderOrderingCode.Replace("\0", "");
                    targetHeaderVersion = response.DeviceVersion;
                    // A base rack takes its ordering code and version from its primary header. A
                    // plain header uses its own ordering code and its Header model's VersionInfo.
                    if (ProjectOrganiserViewModel.ChosenHeader.GetType().Equals(typeof(BaseRackViewModel)))
                    {
                        configuredHeaderOrderingCode = ((BaseRackViewModel)ProjectOrganiserViewModel.ChosenHeader).PrimaryHeader.OrderingCode;
                        configuredHeaderVersion = ((BaseRackViewModel)ProjectOrganiserViewModel.ChosenHeader).PrimaryHeader.VersionInfo;
                    }
                    else
                    {
                        configuredHeaderOrderingCode = ProjectOrganiserViewModel.ChosenHeader.OrderingCode;
                        configuredHeaderVersion = ProjectOrganiserViewModel.ChosenHeader.Header.VersionInfo;
                    }

                    int slotNumber = 0;
                    if (projectOrganiserViewModel.ChosenHeader.Header.RequiresHeaderAssembly == true || ProjectOrganiserViewModel.ChosenHeader.GetType().Equals(typeof(BaseRackViewModel)))
                    {
                        // A null slot reply is reported as a header mismatch, using the configured
                        // and target codes and versions. The state is then fully reset, including
                        // the OK label.
                        byte[] result = await onlineOperationsService.ReadHeaderSlotPosition();
                        if (result == null)
                        {
                            customDialogService.ShowMessageBox(String.Format(Properties.Resources.ConfiguredHeaderAndTargetHeaderMismatch, configuredHeaderOrderingCode, configuredHeaderVersion, targetHeaderOrderingCode, targetHeaderVersion), String.Empty, MIOMessageBoxButtons.OK);
                            messageRepository?.AddNewMessage(String.Format(Properties.Resources.ConfiguredHeaderAndTargetHeaderMismatch, configuredHeaderOrderingCode, configuredHeaderVersion, targetHeaderOrderingCode, targetHeaderVersion), MessageTypes.Error);
                            CurrentProgress = 0;
                            StartScanningEnabled = true;
                            AddModulesToProjectEnabled = false;
                            OkCancelText = Properties.Resources.OK;
                            return;
                        }
                        // The first two reply bytes are read as a 16-bit integer with
                        // BitConverter, so a reply shorter than two bytes throws and lands in the
                        // general catch. Any value other than 131 triggers the checks below.
                        slotNumber = BitConverter.ToInt16(result.Take(2).ToArray(), 0);
                        if (slotNumber != 131)
                        {
                            // On a nullable bool, negation keeps null and null == true is false.
                            // This branch therefore runs only when the chosen header is known not
                            // to be a BaseRackViewModel.
                            if (!ProjectOrganiserViewModel?.ChosenHeader.GetType().Equals(typeof(BaseRackViewModel)) == true)
                            {
                                customDialogService.ShowMessageBox(Properties.Resources.ScanIOModulesNotPossibleInH2Slot, String.Empty, MIOMessageBoxButtons.OK);
                                messageRepository.AddNewMessage(String.Format(Properties.Resources.ScanIOModulesNotPossibleInH2Slot), MessageTypes.Error);
                                CurrentProgress = 0;
                                StartScanningEnabled = true;
                                return;
                            }
                            else
                            {
                                // A base rack may still scan from a slot other than 131, provided
                                // its primary header's SlotNo equals the slot the device reported.
                                if (ProjectOrganiserViewModel?.ChosenBaseRack?.PrimaryHeader.SlotNo != slotNumber)
                                {
                                    customDialogService.ShowMessageBox(Properties.Resources.ScanIOModulesNotPossibleInH2Slot, String.Empty, MIOMessageBoxButtons.OK);
                                    messageRepository.AddNewMessage(String.Format(Properties.Resources.ScanIOModulesNotPossibleInH2Slot), MessageTypes.Error);
                                    CurrentProgress = 0;
                                    StartScanningEnabled = true;
                                    return;
                                }
                            }
                        }
                    }

                    // Every early return above happens before this connect, so none of them need
                    // to disconnect.
                    await this.onlineOperationsService.ConnectService(configuredHeaderOrderingCode, configuredHeaderVersion);

                    // Ordering codes must match exactly; only then does FileUtility.CompareVersion
                    // decide on the versions. A false result from CompareVersion shows the
                    // incompatible-version message instead of scanning.
                    if (configuredHeaderOrderingCode == targetHeaderOrderingCode)
                    {
                        if (FileUtility.CompareVersion(configuredHeaderVersion, targetHeaderVersion))
                        {
                            // Progress jumps straight from 10 to 100 once this call returns. The
                            // label says complete even if the reply's status bytes report a
                            // failure.
                            var result = await this.onlineOperationsService.ScanIOModulesService();
                            CurrentProgress = 100;
                            DownloadStep = Properties.Resources.ScanningComplete;

                            // Reply layout: two status bytes that must both be zero, one record
                            // count byte at offset 2, then 22-byte records from offset 3. If
                            // either status byte is nonzero, nothing is parsed and adding stays
                            // disabled.
                            if (result[0] == 0 && result[1] == 0)
                            {
                                // The count comes from one byte padded to an int, so it ranges
                                // from 0 to 255. For example, byte 0x04 means four records.
                                var recordCount = ByteArrayToInt(result.Skip(2).Take(1).ToArray());
                                NumberOfModulesDetected = recordCount;

                                header.IOModules = new List<IOModule>();
                                // Record i starts at byte 3 + 22·i: 17 ordering code bytes, then 4
                                // version bytes, and the 22nd byte is not read. Record 2, for
                                // example, spans offsets 47 to 68, with its code at 47 to 63 and
                                // version at 64 to 67.
                                for (int i = 0; i < recordCount; i++)
                                {
                                    // Record 0 describes the header itself and fills the shared
                                    // header field. Every later record becomes an IOModule.
                                    if (i == 0)
                                    {
                                        var orderingCodeBytes = result.Skip(3 + (i * 22)).Take(17).ToArray();

                                        // The code ends at the first zero byte. Any bytes after it
                                        // within the 17 are dropped even if they are not zero.
                                        var trimmedOrderingCodeBytes = orderingCodeBytes.TakeWhile(bt => bt != 0).ToArray();

                                        header.OrderingCode = ByteArrayToString(trimmedOrderingCodeBytes);

                                        var versionBytes = result.Skip(3 + (i * 22) + 17).Take(4).ToArray();

                                        // Each version part is a single unsigned byte, from 0 to
                                        // 255.
                                        var major = ByteArrayToInt(versionBytes.Skip(0).Take(1).ToArray());
                                        var minor = ByteArrayToInt(versionBytes.Skip(1).Take(1).ToArray());
                                        var patch = ByteArrayToInt(versionBytes.Skip(2).Take(1).ToArray());
                                        var build = ByteArrayToInt(versionBytes.Skip(3).Take(1).ToArray());
                                        header.VersionInfo = Decompiler.VersionJoiner(major, minor, patch, build);
                                        // The scanned header is always given SlotNo 0, whatever
                                        // slot was read earlier.
                                        header.SlotNo = 0;
                                    }
                                    else
                                    {
                                        var orderingCodeBytes = result.Skip(3 + (i * 22)).Take(17).ToArray();

                                        var trimmedOrderingCodeBytes = orderingCodeBytes.TakeWhile(bt => bt != 0).ToArray();
                                        var versionBytes = result.Skip(3 + (i * 22) + 17).Take(4).ToArray();

                                        var major = ByteArrayToInt(versionBytes.Skip(0).Take(1).ToArray());
                                        var minor = ByteArrayToInt(versionBytes.Skip(1).Take(1).ToArray());
                                        var patch = ByteArrayToInt(versionBytes.Skip(2).Take(1).ToArray());
                                        var build = ByteArrayToInt(versionBytes.Skip(3).Take(1).ToArray());

                                        // Position is the record index, so modules are numbered
                                        // from 1. AddModulesToProject later subtracts one from
                                        // Position when naming them.
                                        var iomodule = new IOModule()
                                        {
                                            OrderingCode = ByteArrayToString(trimmedOrderingCodeBytes),
                                            VersionInfo = Decompiler.VersionJoiner(major, minor, patch, build),
                                            Position = i,
                                        };

                                        header.IOModules.Add(iomodule);
                                    }

                                }

                                // Requires ChosenProject and its nested project models to be set.
                                // A null anywhere in that chain throws into the general catch.
                                header.FieldBusId = ProjectOrganiserViewModel.ChosenProject.Project.Project.FieldBusId;

                                // ModuleList is rebuilt on every parsed scan, with the header view
                                // model first and then its IO module view models in collection
                                // order.
                                var headerVM = new HeaderViewModel(new HeaderModel(this.header));

                                ModuleList = new ObservableCollection<ModuleViewModel>();
                                ModuleList.Add(headerVM);

                                if (headerVM.IOModuleCollection != null)
                                {
                                    foreach (var item in headerVM.IOModuleCollection)
                                    {
                                        ModuleList?.Add(item);
                                    }
                                }

                                // This is the only place that sets AddModulesToProjectEnabled to
                                // true, so adding is offered only after a fully parsed successful
                                // scan.
                                AddModulesToProjectEnabled = true;
                            }
                            // Scanning is re-enabled even when the status bytes were nonzero.
                            // Progress then stays at 100, so the Cancel button closes without
                            // asking.
                            StartScanningEnabled = true;
                        }
                        else
                        {
                            // The version check failed. Progress drops to 0 but the Cancel label
                            // stays, so pressing the button asks for confirmation before closing.
                            customDialogService.ShowMessageBox(String.Format(Properties.Resources.IncompatibleModuleVersionDetected, configuredHeaderVersion, targetHeaderVersion), String.Empty, MIOMessageBoxButtons.OK);
                            messageRepository?.AddNewMessage(String.Format(Properties.Resources.IncompatibleModuleVersionDetected, configuredHeaderVersion, targetHeaderVersion), MessageTypes.Error);
                            CurrentProgress = 0;
                            StartScanningEnabled = true;
                        }
                    }
                    else
                    {
                        // The ordering codes differ. This resets the full state, including the OK
                        // label and the add flag, so the button closes at once.
                        customDialogService.ShowMessageBox(String.Format(Properties.Resources.ConfiguredHeaderAndTargetHeaderMismatch, configuredHeaderOrderingCode, configuredHeaderVersion, targetHeaderOrderingCode, targetHeaderVersion), String.Empty, MIOMessageBoxButtons.OK);
                        messageRepository?.AddNewMessage(String.Format(Properties.Resources.ConfiguredHeaderAndTargetHeaderMismatch, configuredHeaderOrderingCode, configuredHeaderVersion, targetHeaderOrderingCode, targetHeaderVersion), MessageTypes.Error);
                        CurrentProgress = 0;
                        StartScanningEnabled = true;
                        AddModulesToProjectEnabled = false;
                        OkCancelText = Properties.Resources.OK;
                    }

                    // Reached after any of the three outcomes above, successful or not.
                    if (CloseOnCompletion)
                    {
                        CloseSignal = true;
                    }

                    // OK is re-enabled and the connection opened above is closed. An exception
                    // after ConnectService skips this disconnect.
                    OkEnabled = true;
                    await onlineOperationsService.DisconnectService();

                    targetHeaderOrderingCode = null;
                    targetHeaderVersion = null;
                    configuredHeaderOrderingCode = null;
                    configuredHeaderVersion = null;
                }
            }
            catch (HeaderISConnectedToAnotherInstanceViaUSBException ex)
            {
                // Only the exception message is logged here; no dialog is shown. The Cancel label
                // stays unchanged.
                messageRepository.AddNewMessage(ex.Message, MessageTypes.Error);
                CurrentProgress = 0;
                StartScanningEnabled = true;
                AddModulesToProjectEnabled = false;
            }
            catch (HeaderISConnectedToAnotherInstanceViaEthernetException ex)
            {
                messageRepository.AddNewMessage(ex.Message, MessageTypes.Error);
                CurrentProgress = 0;
                StartScanningEnabled = true;
                AddModulesToProjectEnabled = false;
            }
            catch (Exception)
            {
                // Any other failure is logged with a generic scanning error and shown in a message
                // box. The state is reset only when the box returns true.
                this.messageRepository?.AddNewMessage(Properties.Resources.ScanningError, MessageTypes.Error);
                var result = customDialogService?.ShowMessageBox(Properties.Resources.ErrorWhileScanning, String.Empty, MIOMessageBoxButtons.OK);
                if (result.HasValue && result.Value)
                {
                    CurrentProgress = 0;
                    StartScanningEnabled = true;
                    AddModulesToProjectEnabled = false;
                }
            }
        }

        /// <summary>
        /// Decodes the bytes as ASCII, where each byte above 127 becomes a question mark, and
        /// removes every NUL character from the result.
        /// </summary>
        public static String ByteArrayToString(byte[] ba)
        {
            string s = Encoding.ASCII.GetString(ba).Replace("\0", string.Empty);
            s.Replace("\\u", string.Empty);
            return s;
        }

        /// <summary>
        /// Reads a little- or big-endian int according to the machine's byte order. Arrays shorter
        /// than four bytes are zero-padded at the end first, so on little-endian hardware the
        /// single byte 0x05 becomes {5,0,0,0} and reads as 5. Longer arrays use their first four
        /// bytes. A null array skips the padding branch and BitConverter.ToInt32 throws
        /// ArgumentNullException.
        /// </summary>
        public int ByteArrayToInt(byte[] ba)
        {
            if (ba != null && ba.Length < 4)
            {
                byte[] paddedBytes = new byte[4];
                ba.CopyTo(paddedBytes, 0);
                return BitConverter.ToInt32(paddedBytes, 0);
            }
            return BitConverter.ToInt32(ba, 0);
        }


        /// <summary>
        /// Disposes managed state, then suppresses finalization. The class declares no finalizer of
        /// its own.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Idempotent through the Disposed flag. Only the cancellation token source is released,
        /// and only when called with disposing set to true.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (Disposed)
                return;

            if (disposing)
            {
                this.cancellationTokenSource.Dispose();
            }

            Disposed = true;
        }

        /// <summary>
        /// Must run after the services are assigned, since each command calls into them.
        /// </summary>
        private void InitialiseCommands()
        {
            this.OkCommand = new RelayCommand(this.OkButtonPressed);
            this.AddModulesToProjectCommand = new RelayCommand(this.AddModulesToProject);
            // The async lambda is void-returning for the command, so callers do not wait for the
            // scan to finish. StartScanning's own catch blocks handle its errors. The command's
            // can-execute is always true; only StartScanningEnabled, cleared at the start of a
            // scan, reflects that a scan is running.
            this.StartScanningCommand = new RelayCommand(async () => await this.StartScanning(), () => true);
        }

        #endregion

        #region Commands

        /// <summary>
        /// Assigned once by InitialiseCommands. The public setters allow replacement, but nothing
        /// in this class does that.
        /// </summary>
        public ICommand StartScanningCommand { get; set; }
        public ICommand OkCommand { get; set; }
        public ICommand AddModulesToProjectCommand { get; set; }
        #endregion
    }
}
