/*
 * Binds the toolbar's buttons to work on the open project. Most commands either call a method on
 * the project organiser view model or send a string token through the MvvmLight messenger, and
 * whatever handles that token does the work. A few commands open dialogs or talk to the header
 * directly. Every command's enable rule reads the organiser's current state (projects, chosen
 * header, module and rack, selected node type, lock and online flags) along with static flags in
 * Constants. Incoming messages keep the selected tab, lock state and dropdown labels in step with
 * the rest of the application.
 */
namespace IXRIFEN.MIO.View.ToolBar
{
    using System;
    using System.Collections.Generic;
    using System.Deployment.Application;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Input;

    using GalaSoft.MvvmLight;
    using GalaSoft.MvvmLight.CommandWpf;
    using GalaSoft.MvvmLight.Messaging;

    using IXRIFEN.MIO.DataControl.Models;
    using IXRIFEN.MIO.DataControl.Repositories;
    using IXRIFEN.MIO.DataControl.Services;
    using IXRIFEN.MIO.DataControlLogic.Models;
    using IXRIFEN.MIO.Infrastructure;
    using IXRIFEN.MIO.View.Services;
    using IXRIFEN.MIO.View.TreeView;
    using IXRIFEN.MIO.View.ViewModel;
    using IXRIFEN.MIO.View.Views;

    /// <summary>
    /// this view model have all the commands of the tool bar pannel
    /// all methods corresponding the specific commands
    /// individual button can be enable/disable 
    /// appropriate messages have also been added
    /// </summary>
    public sealed class ToolBarViewModel : ViewModelBase
    {
        /// <summary>
        /// Filled as an out argument by every ValidateConfigurationService call in this class. The
        /// enquiry and SD-card write commands test it right after the call to decide whether to go
        /// on.
        /// </summary>
        private bool isConfigurationValid;
        /// <summary>
        /// Slot of the header that becomes standby after a successful switch. It is worked out from
        /// the connected slot in the switch header command and is written only there.
        /// </summary>
        private int toSwapSlotNo;
        /// <summary>
        /// Configuration bytes from the latest validation. It starts as an empty array and every
        /// validation here overwrites it. Both SD-card commands hand it to the dialog, so the read
        /// command passes whatever the last validation left, or the empty array if none has run.
        /// </summary>
        private byte[] configData = new byte[] { };
        /// <summary>
        /// Error text from the latest validation, filled through the same out arguments as
        /// configData.
        /// </summary>
        private string validationErrorMessage = string.Empty;
        private ProjectOrganiserViewModel projectOrganiserViewModel;
        private readonly ICustomDialogService customDialogService;
        private readonly IProjectManagementService projectManagementService;
        private readonly IOfflineOperationsService offlineOperationsService;
        private readonly IProjectRepository projectRepository;
        private readonly ILogMessageRepository messageRepository;
        private readonly IOnlineOperationsService onlineOperationsService;
        /// <summary>
        /// Name of the tab shown in the main view. Move up and move down are allowed only on
        /// "ImageTab", and the write values command picks its message from this name.
        /// </summary>
        private string currentSelectedTab;
        /// <summary>
        /// CanSwitchHeader writes this every time WPF asks whether the switch command can run, so
        /// the button's visibility is driven by the same checks as its enabled state.
        /// </summary>
        private Visibility switchHeaderVisibility;
        /// <summary>
        /// Built once on first read and never rebuilt. The display dictionaries below are
        /// different: a language change replaces them.
        /// </summary>
        private Dictionary<ProductViewOptions, string> productViewOptions;
        /// <summary>
        /// Backing fields for the display dropdowns. UpdateDropdownList replaces both with fresh
        /// resource strings.
        /// </summary>
        private Dictionary<ShowValueOptions, string> displayShowValueOptions;
        private Dictionary<ProductViewOptions, string> diaplayProductViewOptions;
        /// <summary>
        /// Built from the process working directory when this instance is created, not from the
        /// executable's folder, and fixed for the life of the view model. The help command opens it
        /// without first checking that it exists.
        /// </summary>
        private string headerModuleManualPath = Path.Combine(Directory.GetCurrentDirectory(), "Manuals", "Modular IO User Manual.pdf");
        /// <summary>
        /// Opened by the help command only when the chosen header has the block IO ordering code
        /// and the file exists on disk.
        /// </summary>
        private string blockIOManualPath = Path.Combine(Directory.GetCurrentDirectory(), "Manuals", "UD02-A003EN-A Remote IO module, Load Cell Input, 1 CH User's Manual.pdf");

        /// <summary>
        /// Hash table for respective response codes, 
        /// to log messages in debug window and show in message box
        /// </summary>
        public Dictionary<string, string> errorCodeForSwitchHeader = new Dictionary<string, string>()
        {
            {"0091", Properties.Resources.CanNotExecuteCommandInStandbyMode},
            {"0092", Properties.Resources.StandbyHeaderNotPresent},
            {"0093", Properties.Resources.ErrorDetected},
            {"0094", Properties.Resources.HardwareErrorDetectedByStandbyHeader},
            {"0095", Properties.Resources.FatalErrorDetectedByStandbyHeader},
            {"0096", Properties.Resources.NonFatalErrorDetectedByStandbyHeader},
            {"0097", Properties.Resources.NetworkErrorDetectedByStandbyHeader},
            {"0098", Properties.Resources.OtherHeaderIsNotInStandbyMode},
            {"0099", Properties.Resources.TimeOutErrorDetected},
            {"0102", Properties.Resources.StandbyHeaderIsInStopMode},
            {"0100", Properties.Resources.StandbyHeaderBusy},
            {"0101", Properties.Resources.ErrorDetectedWhileCopyingMemory},
            {"FFEF", Properties.Resources.InitialisationIsInProgress}
        };

        /// <summary>
        /// Initializes a new instance of the <see cref="ToolBarViewModel" /> class
        /// Registers to the SelectedNodeType message to enable disable appropriate buttons
        /// </summary>
        /// <param name="projectOrganiserViewModel">Project organiser view model</param>
        /// <param name="customDialogService">custom dialog service</param>
        /// <param name="projectManagementService">project management service</param>
        /// <param name="offlineOperationsService">offline operations service</param>
        /// <param name="messageRepository">messageRepository</param>
        /// <param name="onlineOperationsService">online operations service</param>
        public ToolBarViewModel(
            ProjectOrganiserViewModel projectOrganiserViewModel,
            ICustomDialogService customDialogService,
            IProjectManagementService projectManagementService,
            IOfflineOperationsService offlineOperationsService,
            ILogMessageRepository messageRepository,
            IOnlineOperationsService onlineOperationsService,
            IProjectRepository projectRepository)
        {
            // Assigning through the property raises PropertyChanged for views bound to the
            // organiser. The services stored below are used only inside the command actions and
            // predicates, which read the organiser again each time they run.
            this.ProjectOrganiserViewModel = projectOrganiserViewModel;
            this.projectManagementService = projectManagementService;
            this.customDialogService = customDialogService;
            this.projectRepository = projectRepository;
            this.messageRepository = messageRepository;
            this.offlineOperationsService = offlineOperationsService;
            this.onlineOperationsService = onlineOperationsService;
            // Starts on the image tab so move up and move down can be enabled before any
            // TabChanged message arrives.
            this.CurrentSelectedTab = "ImageTab";
            // Creates every command. The lambdas capture this instance and read the fields above
            // only when they run, not at creation.
            this.InitializeCommands();
            // A project uploaded through GX Works is locked and marked clean when this message
            // arrives.
            this.MessengerInstance.Register<string>(
                this,
                "LockProjectOnUploadViaGXWorks",
                m =>
                {
                    this.LockProjectOnUploadViaGXWorks(m);
                });

            Messenger.Default.Register<string>(
                "ApplicationLanguageChange",
                this.UpdateDropdownList);

            // Keeps this view model and the organiser on the same tab name, so predicates and
            // organiser logic agree on which tab is showing.
            this.MessengerInstance.Register<string>(
                this,
                "TabChanged",
                message =>
                {
                    this.ProjectOrganiserViewModel.CurrentSelectedTab = this.CurrentSelectedTab = message;
                });
        }

        /// <summary>
        /// LockProject(false) sets the lock and logs a locked message every time, so it is skipped
        /// when the project is already locked. IsDirty is cleared in either case.
        /// </summary>
        private void LockProjectOnUploadViaGXWorks(string m)
        {
            if (!this.ProjectOrganiserViewModel.IsProjectLocked)
            {
                this.LockProject(false);
            }
            this.ProjectOrganiserViewModel.IsDirty = false;
        }
        /// <summary>
        /// Gets or sets the project organiser view model
        /// </summary>
        public ProjectOrganiserViewModel ProjectOrganiserViewModel
        {
            get
            {
                return this.projectOrganiserViewModel;
            }

            set
            {
                this.Set(ref this.projectOrganiserViewModel, value);
            }
        }

        /// <summary>
        /// True only when at least one project exists and the first project reports itself online.
        /// Only Projects[0] is read; the online state of any later project does not count.
        /// </summary>
        public bool IsOnline
        {
            get
            {
                return (this.ProjectOrganiserViewModel?.Projects != null) &&
                       (this.ProjectOrganiserViewModel?.Projects.Count > 0) &&
                       (bool)this.ProjectOrganiserViewModel?.Projects[0].IsOnline;
            }


        }



        // For CanSwitchHeader UI related fixes
        public Visibility SwitchHeaderVisibility
        {
            // Collapsed or Visible, as set by CanSwitchHeader; nothing else in this class writes
            // it.
            get
            {
                return this.switchHeaderVisibility;
            }

            set
            {
                this.switchHeaderVisibility = value;
                this.RaisePropertyChanged("SwitchHeaderVisibility");
            }
        }

        /// <summary>
        /// The setter raises change notification by name, so the tab shown by a bound view updates
        /// when a TabChanged message arrives.
        /// </summary>
        public string CurrentSelectedTab
        {
            get
            {
                return this.currentSelectedTab;
            }

            set
            {
                this.currentSelectedTab = value;
                this.RaisePropertyChanged("CurrentSelectedTab");
            }
        }


        /// <summary>
        /// Gets Drop down values for product view options
        /// </summary>
        public Dictionary<ProductViewOptions, string> ProductViewOptions
        {
            // Built on first read with the resource strings of whatever language is current at
            // that moment.
            get
            {
                if (this.productViewOptions == null)
                {
                    this.productViewOptions = new Dictionary<ProductViewOptions, string>()
                    {
                        { Infrastructure.ProductViewOptions.OrderingCode, Properties.Resources.OrderingCodeView },
                        { Infrastructure.ProductViewOptions.UserName, Properties.Resources.UserNameView }
                    };
                }

                return this.productViewOptions;
            }
        }


        /// <summary>
        /// Gets or sets the channel data type selection changed command
        /// </summary>
        public ICommand SelectionChangedCommand { get; set; }

        /// <summary>
        /// Gets or sets the projects create command
        /// </summary>
        public ICommand CreateProjectCommand { get; set; }

        /// <summary>
        /// Gets or sets the open project command
        /// </summary>
        public ICommand OpenProjectCommand { get; set; }

        /// <summary>
        /// Gets or sets the command for save project
        /// </summary>
        public ICommand SaveProjectCommand { get; set; }

        /// <summary>
        /// Gets or sets the command for save as project
        /// </summary>
        public ICommand SaveAsProjectCommand { get; set; }


        /// <summary>
        /// Gets or sets the close project command
        /// </summary>
        public ICommand CloseProjectCommand { get; set; }

        /// <summary>
        /// Gets or sets the command to lock project
        /// </summary>
        public ICommand LockProjectCommand { get; set; }

        /// <summary>
        /// Gets or sets the add header command
        /// </summary>
        public ICommand AddHeaderCommand { get; set; }

        /// <summary>
        /// Gets or sets the add module command
        /// </summary>
        public ICommand AddModuleCommand { get; set; }

        /// <summary>
        /// Gets or sets the delete header or module command
        /// </summary>
        public ICommand DeleteCommand { get; set; }

        /// <summary>
        /// Gets or sets the move up command
        /// </summary>
        public ICommand MoveUpCommand { get; set; }

        /// <summary>
        /// Gets or sets the move down command
        /// </summary>
        public ICommand MoveDownCommand { get; set; }

        /// <summary>
        /// Gets or sets the check header command
        /// </summary>
        public ICommand CheckHeaderCommand { get; set; }

        /// <summary>
        /// Gets or sets the connect to header command
        /// </summary>
        public ICommand ConnectCommand { get; set; }

        /// <summary>
        /// Gets or sets Show Address Map Command
        /// </summary>
        public ICommand ShowAddressMapCommand { get; set; }

        /// <summary>
        /// Gets or sets MouseRightClickCommand
        /// </summary>
        public ICommand MouseRightClickCommand { get; set; }

        /// <summary>
        /// Gets or sets the reset header command
        /// </summary>
        public ICommand ResetHeaderCommand { get; set; }

        /// <summary>
        /// Gets or sets the enable output test command
        /// </summary>
        public ICommand EnableOutputTestCommand { get; set; }

        /// <summary>
        /// Gets or sets the download command
        /// </summary>
        public ICommand DownloadCommand { get; set; }

        /// <summary>
        /// Gets or sets the upload command
        /// </summary>
        public ICommand UploadCommand { get; set; }

        /// <summary>
        /// Gets or sets the enable output enable/disable test command
        /// </summary>
        public ICommand EnableDisableOutputTestCommand { get; set; }

        /// <summary>
        /// Gets or sets the write values command
        /// </summary>
        public ICommand WriteValuesCommand { get; set; }

        /// <summary>
        /// Gets or sets the switch header command
        /// </summary>
        public ICommand SwitchHeaderStatusCommand { get; set; }

        /// <summary>
        /// Gets or sets the header diagnostic command
        /// </summary>
        public ICommand HeaderDiagnosticsCommand { get; set; }

        /// <summary>
        /// Gets or sets the slot diagnostic command
        /// </summary>
        public ICommand SlotDiagnosticsCommand { get; set; }

        /// <summary>
        /// Gets or sets the scan IO modules command
        /// </summary>
        public ICommand ScanIOModuleCommand { get; set; }

        /// <summary>
        /// Gets or sets the alarm log command
        /// </summary>
        public ICommand AlarmLogCommand { get; set; }

        /// <summary>
        /// Gets or sets the about command
        /// </summary>
        public ICommand AboutCommand { get; set; }

        /// <summary>
        /// Gets or sets the open help command
        /// </summary>
        public ICommand OpenHelpCommand { get; set; }

        /// <summary>
        /// Gets or sets the open tool help command
        /// </summary>
        public ICommand OpenToolHelpCommand { get; set; }

        /// <summary>
        /// Gets or sets the enquiry generation command
        /// </summary>
        public ICommand EnquiryGenerationCommand { get; set; }

        /// <summary>
        /// Gets or sets the write sd card command
        /// </summary>
        public ICommand WriteSDCardCommand { get; set; }

        /// <summary>
        /// Gets or sets the read sd card command
        /// </summary>
        public ICommand ReadSDCardCommand { get; set; }

        /// <summary>
        /// Gets or sets the switch to binary command
        /// </summary>
        public ICommand SwitchToBinaryCommand { get; set; }

        /// <summary>
        /// Gets or sets the switch to hex command
        /// </summary>
        public ICommand SwitchToHexCommand { get; set; }

        /// <summary>
        /// Gets or sets the switch to decimal command
        /// </summary>
        public ICommand SwitchToDecimalCommand { get; set; }

        /// <summary>
        /// Gets or sets the communication command
        /// </summary>
        public ICommand CommunicationCommand { get; set; }

        /// <summary>
        /// Gets or sets the change language command
        /// </summary>
        public ICommand ChangeLanguageCommand { get; set; }

        /// <summary>
        /// Initializes all commands
        /// </summary>
        private void InitializeCommands()
        {
            // CommandWpf's RelayCommand lets WPF re-query each predicate as the UI changes, so
            // every enable rule below is evaluated often and reads the latest organiser state.
            // Creating a project is blocked only while the add module dialogue is open.
            this.CreateProjectCommand = new RelayCommand(
                    () => this.ProjectOrganiserViewModel?.ExecuteCreateProject(),
                    () => !Constants.IsAddModuleDialogueOpen,
                    false);

            this.OpenProjectCommand = new RelayCommand(
                () =>
                {
                    // Clears the GX Works upload flag before opening. Save, add, delete and the
                    // other commands gated on that flag can then be enabled for the newly opened
                    // project.
                    Constants.IsGxWorksProjectUploaded = false;
                    this.ProjectOrganiserViewModel?.ExecuteOpenProject();
                },
                () => !Constants.IsAddModuleDialogueOpen);

            // Save and save as need at least one open project and are off while a GX Works upload
            // is loaded or the add module dialogue is open.
            this.SaveProjectCommand = new RelayCommand(
                () => this.ProjectOrganiserViewModel?.ExecuteSaveProject(),
                () => projectOrganiserViewModel.Projects?.Count > 0 &&
                      !Constants.IsGxWorksProjectUploaded &&
                      !Constants.IsAddModuleDialogueOpen);

            this.SaveAsProjectCommand = new RelayCommand(
                () => this.ProjectOrganiserViewModel?.ExecuteSaveAsProject(),
               () => projectOrganiserViewModel.Projects?.Count > 0 &&
                     !Constants.IsGxWorksProjectUploaded &&
                     !Constants.IsAddModuleDialogueOpen);

            this.CloseProjectCommand = new RelayCommand(
                () => {
                    if (this.ProjectOrganiserViewModel.IsProjectLocked)
                    {
                        // Passing true unlocks the project, so this call only runs when
                        // IsProjectLocked is set.
                        this.LockProjectCommand.Execute(true);
                    }
                    // The organiser's close runs whether or not an unlock happened first.
                    this.ProjectOrganiserViewModel?.ExecuteCloseProject(false);
                },
                () => projectOrganiserViewModel.Projects?.Count > 0 &&
                      !Constants.IsAddModuleDialogueOpen);

            this.AddHeaderCommand = new RelayCommand(
                () => this.ProjectOrganiserViewModel?.ExecuteAddHeader(),
                () =>
                    {
                        // With no selected tree node the button is off. Otherwise a header can be
                        // added only to an unlocked, offline first project, outside a GX Works
                        // upload and with no add module dialogue open.
                        if (this.ProjectOrganiserViewModel.SelectedNodeType == null)
                        {
                            return false;
                        }

                        return this.ProjectOrganiserViewModel?.Projects.Count > 0 &&
                               !this.ProjectOrganiserViewModel.Projects[0].IsLocked &&
                               !this.ProjectOrganiserViewModel.IsOnline &&
                               !Constants.IsGxWorksProjectUploaded &&
                               !Constants.IsAddModuleDialogueOpen;
                    },
                    false);

            this.AddModuleCommand = new RelayCommand(
                () => this.ProjectOrganiserViewModel?.ExecuteAddIOModule(),
                () =>
                    {
                        // A module can be added in two cases. With a chosen base rack, the
                        // selection may be a module, a header or the rack itself. Without a rack,
                        // only a module or header selection counts, and the chosen header must
                        // allow at least one IO module. Both cases need an unlocked, offline first
                        // project.
                        if (this.ProjectOrganiserViewModel?.SelectedNodeType == null ||
                            Constants.IsGxWorksProjectUploaded ||
                            Constants.IsAddModuleDialogueOpen)
                        {
                            return false;
                        }

                        if (this.ProjectOrganiserViewModel?.ChosenBaseRack != null)
                        {
                            if ((this.ProjectOrganiserViewModel?.SelectedNodeType == typeof(IOModuleViewModel) ||
                                  this.ProjectOrganiserViewModel?.SelectedNodeType == typeof(HeaderViewModel) ||
                                  this.ProjectOrganiserViewModel?.SelectedNodeType == typeof(BaseRackViewModel))
                                && this.ProjectOrganiserViewModel.Projects?.Count > 0 &&
                                !this.ProjectOrganiserViewModel.Projects[0].IsLocked && !
                                this.ProjectOrganiserViewModel.IsOnline)

                            {
                                return true;
                            }
                        }
                        else
                        {
                            if (this.ProjectOrganiserViewModel?.SelectedNodeType == typeof(IOModuleViewModel) ||
                                this.ProjectOrganiserViewModel?.SelectedNodeType == typeof(HeaderViewModel))
                            {
                                if (this.ProjectOrganiserViewModel.Projects?.Count > 0 &&
                              !this.ProjectOrganiserViewModel.Projects[0].IsLocked && !
                              this.ProjectOrganiserViewModel.IsOnline)
                                {
                                    // When ChosenHeader is null the comparison is null > 0, which
                                    // is false, so the command stays off.
                                    if (this.ProjectOrganiserViewModel?.ChosenHeader?.Header.MaxNumberOfIOModules > 0)
                                    {
                                        return true;
                                    }
                                }
                            }
                        }

                        return false;
                    },
                    false);

            // Delete and the two move commands run in the organiser. Their enable rules are
            // CanDelete and CanMoveUpDown below.
            this.DeleteCommand = new RelayCommand(
                () => this.ProjectOrganiserViewModel?.ExecuteDelete(),
                 () => this.CanDelete(),
                false);

            this.MoveUpCommand = new RelayCommand(
            () => this.ProjectOrganiserViewModel?.ExecuteMoveUp(),
              () => this.CanMoveUpDown(),
           false);

            this.MoveDownCommand = new RelayCommand(
                () => this.ProjectOrganiserViewModel?.ExecuteMoveDown(),
                () => this.CanMoveUpDown(),
             false);

            // The bool parameter is the current lock state from the bound toggle. LockProject
            // inverts it, so true unlocks the project and false locks it.
            this.LockProjectCommand = new RelayCommand<bool>(
                isLocked => this.LockProject(isLocked),
                isChecked => this.CanLockProject(isChecked),
                false);

            // Download and upload only broadcast a token carrying its own name; the handler
            // registered for that token does the transfer.
            this.DownloadCommand = new RelayCommand(
                () => this.MessengerInstance.Send("Download", "Download"),
                () => this.CanDownload(),
                false);

            this.UploadCommand = new RelayCommand(
                () => this.MessengerInstance.Send("Upload", "Upload"),
                () => this.CanUpload(),
                false);

            this.CheckHeaderCommand = new RelayCommand(
                () =>
                {
                    // Headers that need an assembly, and base racks, are checked through the rack
                    // model. Other headers send their own model.
                    if (this.ProjectOrganiserViewModel.ChosenHeader.Header.RequiresHeaderAssembly || this.ProjectOrganiserViewModel.ChosenHeader.GetType().Equals(typeof(BaseRackViewModel)))
                    {
                        // The rack model is sent under the same CheckHeader token that the
                        // plain-header branch uses, so one receiver handles both message types.
                        this.MessengerInstance.Send(this.ProjectOrganiserViewModel?.ChosenBaseRack?.BaseRackModel, "CheckHeader");
                    }
                    else
                    {
                        this.MessengerInstance.Send(
                        this.ProjectOrganiserViewModel?.ChosenHeader?.Header,
                        "CheckHeader");
                    }
                },
                () => this.ProjectOrganiserViewModel.CanCheckHeader(null),
                false);

            // Connect first sends the toggle's bool under ConnectToHeader. Then, for a one-channel
            // serial COM module or a block IO header, it also sends the selected item with the
            // Token_AddTabs token.
            this.ConnectCommand = new RelayCommand<bool>(
                flag =>
                {
                    this.MessengerInstance.Send(flag, "ConnectToHeader");

                    // Only a selected module or header can trigger the second message. Other node
                    // types send just the connect flag.
                    if (this.ProjectOrganiserViewModel?.SelectedNodeType == typeof(IOModuleViewModel))
                    {
                        if (this.ProjectOrganiserViewModel.ChosenIOModule.OrderingCode.Equals(Constants.OneChSerialCOMOrderingCode))
                        {
                            this.MessengerInstance.Send(
                  this.ProjectOrganiserViewModel?.ChosenIOModule,
                  "Token_AddTabs");
                        }
                    }else
                    if (this.ProjectOrganiserViewModel?.SelectedNodeType == typeof(HeaderViewModel))
                    {
                        if (this.ProjectOrganiserViewModel.ChosenHeader.OrderingCode.Equals(Constants.BlockIOOrderingCode))
                        {
                            this.MessengerInstance.Send(
             this.ProjectOrganiserViewModel?.ChosenHeader,
             "Token_AddTabs");
                        }
                    }
                },
                flag => this.CanConnect(),
                false);

            // Reset, address map and output test each broadcast a token equal to their own name,
            // gated by the matching predicate further down.
            this.ResetHeaderCommand = new RelayCommand(
              () => this.MessengerInstance.Send("ResetHeader", "ResetHeader"),
              () => this.CanResetHeader(),
              false);

            this.ShowAddressMapCommand = new RelayCommand(
               () => this.MessengerInstance.Send("ShowAddressMap", "ShowAddressMap"),
               () => this.CanShowAddressMap(),
               false);

            this.EnableDisableOutputTestCommand = new RelayCommand(
               () => this.MessengerInstance.Send("EnableDisableOutput", "EnableDisableOutput"),
               () => this.CanEnableDisableOutput(),
               false);

            // The tab name is compared case-insensitively. "ParametersTab" sends WriteValues,
            // "ProcessDataTab" sends WriteForceValues, and any other tab, or an empty or null
            // name, sends nothing.
            this.WriteValuesCommand = new RelayCommand(
                () =>
                {
                    if (!string.IsNullOrEmpty(this.CurrentSelectedTab))
                    {
                        if (this.CurrentSelectedTab.ToLower().Equals("ParametersTab".ToLower()))
                        {
                            this.MessengerInstance.Send(
                         "WriteValues",
                         "WriteValues");
                        }
                        else if (this.CurrentSelectedTab.ToLower().Equals(
                         "ProcessDataTab".ToLower()))
                        {
                            this.MessengerInstance.Send(
                           "WriteForceValues",
                           "WriteForceValues");
                        }
                    }
                },
                () => this.CanWiteValues(),
                false);

            // The primary header's parameter at index 4355, sub-index 3 is checked first. A value
            // of "2" shows an error box and ends the command before any device call.
            this.SwitchHeaderStatusCommand = new RelayCommand(
               async () =>
                    {
                        if (this.ProjectOrganiserViewModel.ChosenBaseRack.PrimaryHeader.ParametersList.SingleOrDefault(
                                x => x.Index == 4355 && 
                                x.SubIndex == 3).Value.Equals("2"))
                        {
                            this.customDialogService.ShowMessageBox(
                                Properties.Resources.ControlSwitchingFromMIOToolIsNotPossible,
                                Properties.Resources.Error,
                                MIOMessageBoxButtons.OK,
                                false);
                            return;
                        }
                        // Overwritten from the device reply below before it is tested.
                        var headerStatus = HeaderStatus.Standby;
                        // A null reply from the slot position read is reported in a box and in the
                        // log, and the command ends.
                        var slotPositionData = await this.onlineOperationsService.ReadHeaderSlotPosition();

                        if(slotPositionData == null)
                        {
                            this.customDialogService.ShowMessageBox(
                            Properties.Resources.ErrorDetectedWhileSwitchHeaderAction,
                            Properties.Resources.Error,
                            MIOMessageBoxButtons.OK,
                            false);
                            this.messageRepository.AddNewMessage(
                                    string.Format(Properties.Resources.ErrorDetectedWhileSwitchHeaderAction),
                                    MessageTypes.Error);
                            return;
                        }

                        // The reply holds two 16-bit values: bytes 0–1 are the connected header's
                        // slot and bytes 2–3 its status. BitConverter uses the machine's byte
                        // order, so on a little-endian PC bytes {0x83, 0x00} give slot 131.
                        var connectedHeaderSlotNo = BitConverter.ToInt16(slotPositionData.Take(2).ToArray(), 0);
                        headerStatus = (HeaderStatus)BitConverter.ToInt16(slotPositionData.Skip(2).Take(2).ToArray(), 0);

                        // Only a connected header reported as standby is switched. Any other
                        // status gives the not-in-control-mode error box and log entry.
                        if (headerStatus.Equals(HeaderStatus.Standby))
                        {
                            // The switch reply must be exactly two bytes. Null or any other length
                            // shows a generic error and ends the command without logging.
                            var result = await this.onlineOperationsService.SwitchHeaderStatus();
                            if (result == null || result.Count() != 2)
                            {
                                this.customDialogService.ShowMessageBox(
                                Properties.Resources.ErrorDetectedWhileSwitchHeaderAction,
                                Properties.Resources.Error,
                                MIOMessageBoxButtons.OK,
                                false);
                                return;
                            }

                            // Two zero bytes mean the switch succeeded.
                            if (result[0] == 0 && result[1] == 0)
                            {
                                this.customDialogService.ShowMessageBox(
                                Properties.Resources.SuccessfullySwitchedHeader,
                                Properties.Resources.Info,
                                MIOMessageBoxButtons.OK,
                                false);

                                // On success, the rack header at the connected slot is marked
                                // Control. FirstOrDefault takes the first HeaderModel at that
                                // slot.
                                this.ProjectOrganiserViewModel.ChosenBaseRack.BaseRackModel.AssemblyModules.FirstOrDefault(
                                x => x.GetType().Equals(typeof(HeaderModel)) && x.SlotNo == connectedHeaderSlotNo).HeaderStatus = HeaderStatus.Control;
                                // The partner slot is 132 when the connected slot is 131, and 131
                                // for any other slot. Every HeaderModel at the partner slot is
                                // then marked Standby.
                                this.toSwapSlotNo = connectedHeaderSlotNo == 131 ? 132 : 131;
                                this.ProjectOrganiserViewModel.ChosenBaseRack.BaseRackModel.AssemblyModules.Where(
                            x => x.GetType().Equals(typeof(HeaderModel)) && x.SlotNo == this.toSwapSlotNo)
                                    .ToList().ForEach(x => x.HeaderStatus = HeaderStatus.Standby);


                            }
                            else
                            {
                                // A non-zero reply is read as an unsigned 16-bit code in machine
                                // byte order and formatted as four upper-case hex digits, matching
                                // the keys of errorCodeForSwitchHeader. On a little-endian PC,
                                // bytes {0x91, 0x00} give 0x0091 and the key "0091". A code not in
                                // the table shows no box and logs nothing.
                                string returnCode = BitConverter.ToUInt16(result, 0).ToString("X4");

                                if (this.errorCodeForSwitchHeader.ContainsKey(returnCode))
                                {
                                    this.customDialogService.ShowMessageBox(
                                    string.Format(this.errorCodeForSwitchHeader[returnCode]),
                                    Properties.Resources.Error,
                                    MIOMessageBoxButtons.OK,
                                    false);

                                    this.messageRepository.AddNewMessage(
                                        this.errorCodeForSwitchHeader[returnCode],
                                        MessageTypes.Error);
                                }
                            }
                        }
                        else
                        {
                            this.customDialogService.ShowMessageBox(
                            Properties.Resources.ConnectedHeaderNotInControlMode,
                            Properties.Resources.Error,
                            MIOMessageBoxButtons.OK,
                            false);

                            this.messageRepository.AddNewMessage(
                                      string.Format(Properties.Resources.ConnectedHeaderNotInControlMode),
                                      MessageTypes.Error);
                        }
                    }, () => this.CanSwitchHeader(), false);

            // Header and slot diagnostics broadcast their own tokens, and their enable rules hold
            // the same checks.
            this.HeaderDiagnosticsCommand = new RelayCommand(
            () => this.MessengerInstance.Send(
                 "HeaderDiagnosticMonitoring",
                "HeaderDiagnosticMonitoring"),
            () => this.CanHeaderDiagnostic(),
            false);

            this.SlotDiagnosticsCommand = new RelayCommand(
               () => this.MessengerInstance.Send(
                    "SlotDiagnosticMonitoring",
                   "SlotDiagnosticMonitoring"),
               () => this.CanSlotDiagnostic(),
               false);

            // Scan IO module broadcasts a token; CanScanIOModule limits it to an offline, unlocked
            // project.
            this.ScanIOModuleCommand = new RelayCommand(
            () => this.MessengerInstance.Send("ScanIOModule", "ScanIOModule"),
            () => this.CanScanIOModule());

            this.AlarmLogCommand = new RelayCommand(() => { }, () => this.CanAlarmLog());

            // ApplicationDeployment.CurrentDeployment throws InvalidDeploymentException when the
            // application was not deployed through ClickOnce. In that case the version comes from
            // the executing assembly instead.
            this.AboutCommand = new RelayCommand(
                () =>
                {
                    string ClickOnceVersion = null;
                    try
                    {
                        ClickOnceVersion = ApplicationDeployment.CurrentDeployment.CurrentVersion.ToString();
                    }
                    catch (InvalidDeploymentException)
                    {
                        ClickOnceVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
                    }

                    var aboutVM = new AboutViewModel(ClickOnceVersion);
                    // ShowDialog is followed by CloseDialog and the local is set to null. The
                    // other dialogs opened in this class use the same steps, except the language
                    // dialog, whose local is not cleared.
                    this.customDialogService.ShowDialog(typeof(AboutView), aboutVM);
                    this.customDialogService.CloseDialog();
                    aboutVM = null;
                },
                false);

            // With no chosen header, or a header whose ordering code is not the block IO code, the
            // header and module manual opens through the shell. The block IO manual opens only if
            // its file exists; otherwise nothing happens. Any exception from starting the process
            // shows the cannot open help box.
            this.OpenHelpCommand = new RelayCommand(
                () =>
                {
                    try
                    {
                        if (this.ProjectOrganiserViewModel.ChosenHeader == null)
                        {
                            Process.Start(new ProcessStartInfo(this.headerModuleManualPath) { UseShellExecute = true });
                        }
                        else if (this.ProjectOrganiserViewModel.ChosenHeader?.OrderingCode.Equals(Constants.BlockIOOrderingCode) != true)
                        {
                            Process.Start(new ProcessStartInfo(this.headerModuleManualPath) { UseShellExecute = true });
                        }
                        else if (File.Exists(this.blockIOManualPath))
                        {
                            Process.Start(new ProcessStartInfo(this.blockIOManualPath) { UseShellExecute = true });
                        }
                    }
                    catch (Exception)
                    {
                        this.customDialogService.ShowMessageBox(
                        Properties.Resources.CannotOpenHelpFile,
                        string.Empty,
                        MIOMessageBoxButtons.OK,
                        false);
                    }
                },
                false);

            // Opens the Manuals folder of the working directory in Explorer. Enabled only while
            // Constants.NumberOfAllowedInstances is zero.
            this.OpenToolHelpCommand = new RelayCommand(
                () => Process.Start("explorer.exe", Path.Combine(Directory.GetCurrentDirectory(), "Manuals")),
                () => this.CanOpenToolHelp());

            this.EnquiryGenerationCommand = new RelayCommand(
                () =>
                {
                    // Every header of the first project is validated: the rack model for a base
                    // rack, the header model otherwise. Each call overwrites the three shared
                    // validation fields, so configData ends up holding the last header's result.
                    foreach (var module in this.ProjectOrganiserViewModel.Projects[0].HeaderCollection)
                    {

                        if (module.GetType().Equals(typeof(BaseRackViewModel)))
                        {
                            this.offlineOperationsService.ValidateConfigurationService(
                             (module as BaseRackViewModel).BaseRackModel,
                              out this.isConfigurationValid, out this.configData, out this.validationErrorMessage);
                        }

                        else
                        {
                            this.offlineOperationsService.ValidateConfigurationService(
                            module.Header,
                            out this.isConfigurationValid,
                            out this.configData,
                            out this.validationErrorMessage);
                        }

                      
                        // The first invalid header shows a message and ends the command, so the
                        // enquiry dialog opens only when every header validates.
                        if (!this.isConfigurationValid)
                        {
                            this.customDialogService.ShowMessageBox(
                            Properties.Resources.ErrorDetectedCannotGenerateEnquiry,
                            string.Empty,
                            MIOMessageBoxButtons.OK,
                            false);

                            return;
                        }
                    }

                    // The dialog gets the whole first project, not a single header.
                    var enquiryViewModel = new EnquiryGenerationViewModel(
                       this.ProjectOrganiserViewModel.Projects[0],
                        this.messageRepository);
                    this.customDialogService.ShowDialog(typeof(EnquiryGenerationView), enquiryViewModel);
                    this.customDialogService.CloseDialog();
                    enquiryViewModel = null;
                },
                () => this.ProjectOrganiserViewModel.Projects != null &&
                      this.ProjectOrganiserViewModel.Projects.Count > 0 &&
                      !Constants.IsAddModuleDialogueOpen);

            this.WriteSDCardCommand = new RelayCommand(
               () =>
               {
                   // The rack model is validated when the chosen header needs an assembly or is
                   // itself a base rack; otherwise the chosen header's own model is validated.
                   if ((bool)this.projectOrganiserViewModel?.ChosenHeader?.Header?.RequiresHeaderAssembly ||
                       (bool)this.projectOrganiserViewModel?.ChosenHeader?.GetType().Equals(typeof(BaseRackViewModel)))
                   {
                       this.offlineOperationsService.ValidateConfigurationService(
                       this.projectOrganiserViewModel?.ChosenBaseRack?.BaseRackModel,
                       out this.isConfigurationValid,
                       out this.configData,
                       out this.validationErrorMessage);
                   }

                   else
                   {
                       this.offlineOperationsService.ValidateConfigurationService(
                       this.projectOrganiserViewModel?.ChosenHeader?.Header,
                       out this.isConfigurationValid,
                       out this.configData,
                       out this.validationErrorMessage);
                   }

                   // A valid result opens the SD-card dialog in write mode with the configData
                   // just produced. An invalid one shows the invalid configuration box and opens
                   // nothing.
                   if (this.isConfigurationValid)
                   {
                       var sdOperationsVM = new ReadWriteSDCardViewModel(
                       Infrastructure.Operation.WriteToPLCSDCard.ToString(),
                       this.projectOrganiserViewModel,
                       this.customDialogService,
                       this.projectManagementService,
                       this.messageRepository,
                       this.configData);
                       this.customDialogService.ShowDialog(typeof(ReadWriteSDCardView), sdOperationsVM);
                       this.customDialogService.CloseDialog();
                       sdOperationsVM = null;
                   }
                   else
                   {
                       this.customDialogService.ShowMessageBox(
                       Properties.Resources.InvalidConfiguration,
                       "Error",
                       MIOMessageBoxButtons.OK,
                       false);
                   }
               },
              () => this.CanWriteSDCard(),
              false);

            // Read mode opens the same dialog type without validating first. It passes the
            // configData field as it stands after any earlier validation, or the initial empty
            // array.
            this.ReadSDCardCommand = new RelayCommand(
               () =>
               {
                   var sdOperationsVM = new ReadWriteSDCardViewModel(
                   Infrastructure.Operation.ReadFromPLCSDCard.ToString(),
                   this.projectOrganiserViewModel,
                   this.customDialogService,
                   this.projectManagementService,
                   this.messageRepository,
                   this.configData);
                   this.customDialogService.ShowDialog(typeof(ReadWriteSDCardView), sdOperationsVM);
                   this.customDialogService.CloseDialog();
                   sdOperationsVM = null;
               },
              () => this.CanReadSDCard(),
              false);

            // Broadcasts UpdateCommunicationMode for an offline, unlocked project with a header
            // node selected.
            this.CommunicationCommand = new RelayCommand(
              () => this.MessengerInstance.Send("UpdateCommunicationMode", "UpdateCommunicationMode"),
             () => this.CanOpenCommunicationDiag(),
              false);

            // The three number format commands replace the organiser's ShowValueOption pair with
            // the chosen enum value and its localised label.
            this.SwitchToBinaryCommand = new RelayCommand(
                () =>
                {
                    this.ProjectOrganiserViewModel.ShowValueOption = new KeyValuePair<ShowValueOptions, string>(
                        ShowValueOptions.Binary,
                        Properties.Resources.Binary);
                },
                false);

            this.SwitchToHexCommand = new RelayCommand(
               () =>
               {
                   this.ProjectOrganiserViewModel.ShowValueOption = new KeyValuePair<ShowValueOptions, string>(
                       ShowValueOptions.Hex,
                       Properties.Resources.Hex);
               },
               false);

            this.SwitchToDecimalCommand = new RelayCommand(
               () =>
               {
                   this.ProjectOrganiserViewModel.ShowValueOption = new KeyValuePair<ShowValueOptions, string>(
                       ShowValueOptions.Decimal,
                       Properties.Resources.Decimal);
               },
               false);

            this.ChangeLanguageCommand = new RelayCommand(
                    () =>
                    {
                        // While any project is open the language change is refused with an info
                        // box. Otherwise the language dialog opens.
                        if (this.ProjectOrganiserViewModel?.Projects.Count > 0)
                        {
                            this.customDialogService.ShowMessageBox(
                                Properties.Resources.UnableToChangeTheLanguage,
                                "Info",
                                MIOMessageBoxButtons.OK,
                                false);
                        }
                        else
                        {
                            var languageSettingVM = new LanguageSettingViewModel(
                            this.customDialogService,
                            this.messageRepository);
                            this.customDialogService.ShowDialog(typeof(LanguageSettingView), languageSettingVM);
                            this.customDialogService.CloseDialog();
                        }
                    },
                    () => this.CanChangeLanguage());
        }


        /// <summary>
        /// Language can change only while not online, not locked and with no add module dialogue
        /// open. The command's action adds its own open-project check.
        /// </summary>
        private bool CanChangeLanguage()
        {
            return !this.IsOnline && !this.ProjectOrganiserViewModel.IsProjectLocked && !Constants.IsAddModuleDialogueOpen;
        }

        /// <summary>
        /// Besides returning the enable state, this sets SwitchHeaderVisibility: Collapsed with no
        /// project or no chosen rack, Visible otherwise. The command is enabled only when the
        /// organiser and the chosen rack are both online and the rack holds more than three
        /// assembly modules. With exactly three modules the button is visible but disabled.
        /// </summary>
        private bool CanSwitchHeader()
        {
            if (this.ProjectOrganiserViewModel.Projects == null ||
                this.ProjectOrganiserViewModel.Projects.Count <= 0 ||
                this.ProjectOrganiserViewModel.ChosenBaseRack == null)
            {
                this.SwitchHeaderVisibility = Visibility.Collapsed;
                return false;
            }
            if (this.ProjectOrganiserViewModel.ChosenBaseRack != null)
            {
                this.SwitchHeaderVisibility = Visibility.Visible;

                if (this.ProjectOrganiserViewModel.IsOnline &&
                    this.ProjectOrganiserViewModel.ChosenBaseRack.BaseRackModel.AssemblyModules.Count > 3
                    && this.ProjectOrganiserViewModel.ChosenBaseRack.IsOnline)
                {
                    return true;
                }

                return false;
            }

            return false;
        }

        private bool CanOpenToolHelp()
        {
            return Constants.NumberOfAllowedInstances == 0;
        }

        /// <summary>
        /// The alarm log needs an unlocked project, an online organiser and a header node selected.
        /// </summary>
        private bool CanAlarmLog()
        {
            return !this.ProjectOrganiserViewModel.IsProjectLocked &&
                   this.ProjectOrganiserViewModel.IsOnline &&
                this.ProjectOrganiserViewModel?.SelectedNodeType == typeof(HeaderViewModel);
        }

        /// <summary>
        /// Write values needs an open project and no GX Works upload. The online check follows the
        /// selection: the chosen header for a header node, the module's header for a module node,
        /// and the rack's primary header for a rack or module collection node. Any other node type
        /// disables it.
        /// </summary>
        private bool CanWiteValues()
        {
            if (this.ProjectOrganiserViewModel.Projects == null || this.ProjectOrganiserViewModel.Projects.Count <= 0)
            {
                return false;
            }

            if (this.ProjectOrganiserViewModel?.SelectedNodeType == typeof(HeaderViewModel))
            {
                return this.ProjectOrganiserViewModel.ChosenHeader.IsOnline && !Constants.IsGxWorksProjectUploaded;
            }

            if (this.ProjectOrganiserViewModel?.SelectedNodeType == typeof(IOModuleViewModel))
            {
                return this.ProjectOrganiserViewModel.ChosenIOModule.Header.IsOnline && !Constants.IsGxWorksProjectUploaded;
            }

            if (this.ProjectOrganiserViewModel?.SelectedNodeType == typeof(BaseRackViewModel) ||
                this.ProjectOrganiserViewModel?.SelectedNodeType == typeof(ModuleCollectionsViewModel))
            {
                if (!this.ProjectOrganiserViewModel.ChosenBaseRack.PrimaryHeader.IsOnline)
                {
                    return false;
                }

                return !Constants.IsGxWorksProjectUploaded;
            }

            return false;
        }

        /// <summary>
        /// Returns false with no project, with a project node selected or with the add module
        /// dialogue open.
        /// </summary>
        private bool CanShowAddressMap()
        {
            if (this.ProjectOrganiserViewModel.Projects == null ||
                this.ProjectOrganiserViewModel.Projects.Count <= 0 ||
                this.ProjectOrganiserViewModel.SelectedNodeType == typeof(ProjectViewModel) ||
                Constants.IsAddModuleDialogueOpen)
            {
                return false;
            }

            // A base rack whose primary header has an AMD file enables the map whatever node is
            // selected. A rack without one falls through to the node-type check below, where a
            // rack node gives false. A plain header with AMDFilePresent false disables the map.
            if (this.ProjectOrganiserViewModel.ChosenHeader?.GetType().Equals(typeof(BaseRackViewModel)) == true)
            {
                if (this.ProjectOrganiserViewModel.ChosenBaseRack.PrimaryHeader.Header.AMDFilePresent)
                {
                    return true;
                }
            }
            else if (this.ProjectOrganiserViewModel.ChosenHeader?.Header?.AMDFilePresent == false)
            {
                return false;
            }
            // In the remaining cases, only a header, module or module collection node enables the
            // map.
            return this.ProjectOrganiserViewModel?.SelectedNodeType == typeof(HeaderViewModel) ||
                   this.ProjectOrganiserViewModel?.SelectedNodeType == typeof(IOModuleViewModel) ||
                   this.ProjectOrganiserViewModel?.SelectedNodeType == typeof(ModuleCollectionsViewModel);
        }

        /// <summary>
        /// Scanning needs an open project with no GX Works upload or open dialogue. It works only
        /// offline, on an unlocked project, with a header, module or rack node selected.
        /// </summary>
        private bool CanScanIOModule()
        {
            if (this.ProjectOrganiserViewModel.Projects == null ||
                this.ProjectOrganiserViewModel.Projects.Count <= 0 ||
                Constants.IsGxWorksProjectUploaded || Constants.IsAddModuleDialogueOpen)
            {
                return false;
            }

            if (!this.ProjectOrganiserViewModel.IsProjectLocked && !this.ProjectOrganiserViewModel.IsOnline)
            {
                return this.ProjectOrganiserViewModel?.SelectedNodeType == typeof(HeaderViewModel) ||
                       this.ProjectOrganiserViewModel?.SelectedNodeType == typeof(IOModuleViewModel) ||
                       this.ProjectOrganiserViewModel?.SelectedNodeType == typeof(BaseRackViewModel);
            }

            return false;
        }

        /// <summary>
        /// Slot diagnostics needs an open project, a chosen header and no add module dialogue. It
        /// does not check whether anything is online.
        /// </summary>
        private bool CanSlotDiagnostic()
        {
            if (this.ProjectOrganiserViewModel.Projects == null ||
                this.ProjectOrganiserViewModel.Projects.Count <= 0 ||
                this.ProjectOrganiserViewModel.ChosenHeader == null ||
                Constants.IsAddModuleDialogueOpen)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Same checks as CanSlotDiagnostic.
        /// </summary>
        private bool CanHeaderDiagnostic()
        {

            if (this.ProjectOrganiserViewModel.Projects == null ||
                this.ProjectOrganiserViewModel.Projects.Count <= 0 ||
                this.ProjectOrganiserViewModel.ChosenHeader == null ||
                Constants.IsAddModuleDialogueOpen)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Upload is blocked for a locked project, no chosen header, no project, an online chosen
        /// header, a GX Works upload, the open dialogue, or a module collection node. Past these
        /// checks the chosen header is offline, so the final online test always takes its branch.
        /// </summary>
        private bool CanUpload()
        {
            if (this.ProjectOrganiserViewModel.IsProjectLocked ||
                this.ProjectOrganiserViewModel.ChosenHeader == null ||
                this.ProjectOrganiserViewModel.Projects == null || this.ProjectOrganiserViewModel.Projects.Count <= 0 || this.ProjectOrganiserViewModel.ChosenHeader.IsOnline || Constants.IsGxWorksProjectUploaded || Constants.IsAddModuleDialogueOpen)
            {
                return false;
            }

            if (this.ProjectOrganiserViewModel.SelectedNodeType == typeof(ModuleCollectionsViewModel))
            {
                return false;
            }

            if (!this.ProjectOrganiserViewModel.ChosenHeader.IsOnline)
            {
                // Except removes the chosen header from the first project's header list. If any
                // remaining header is online the result is false. A null collection is treated as
                // an empty list, which gives true.
                return !(this.projectOrganiserViewModel?.Projects[0]?.HeaderCollection?.Except(new List<HeaderViewModel>() { this.ProjectOrganiserViewModel?.ChosenHeader }).ToList() ?? new List<HeaderViewModel>()).Any(h => h.IsOnline);
            }

            return true;
        }

        /// <summary>
        /// Delete needs an unlocked, offline first project and a node other than the project or a
        /// module collection, with no GX Works upload or open dialogue.
        /// </summary>
        private bool CanDelete()
        {
            if (this.ProjectOrganiserViewModel.Projects?.Count > 0 && this.ProjectOrganiserViewModel.Projects[0].IsLocked == false &&
                 this.ProjectOrganiserViewModel.IsOnline == false)
            {
                if (this.ProjectOrganiserViewModel.SelectedNodeType == typeof(ProjectViewModel) ||
                this.ProjectOrganiserViewModel.SelectedNodeType == typeof(ModuleCollectionsViewModel) ||
                Constants.IsGxWorksProjectUploaded || Constants.IsAddModuleDialogueOpen)
                {
                    return false;
                }

                return true;
            }

            return false;
        }

        private bool CanMoveUpDown()
        {
            // Moves are possible only on the image tab. The tab name is compared exactly, unlike
            // the write values command.
            if (this.CurrentSelectedTab == "ImageTab")
            {
                // The first project must be unlocked and offline, and the node must be something
                // other than the project or a module collection, with no GX Works upload.
                if (this.ProjectOrganiserViewModel.Projects?.Count > 0 &&
                this.ProjectOrganiserViewModel.Projects[0].IsLocked == false &&
                this.ProjectOrganiserViewModel.IsOnline == false)
                {
                    if (this.ProjectOrganiserViewModel.SelectedNodeType == typeof(ProjectViewModel) ||
                    this.ProjectOrganiserViewModel.SelectedNodeType == typeof(ModuleCollectionsViewModel) ||
                    Constants.IsGxWorksProjectUploaded)
                    {
                        return false;
                    }

                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Download is off with no project or chosen header, while the organiser is online, during
        /// a GX Works upload or open dialogue, and for a module collection node.
        /// </summary>
        private bool CanDownload()
        {
            if (this.ProjectOrganiserViewModel.Projects == null ||
                this.ProjectOrganiserViewModel.Projects.Count <= 0 ||
                this.ProjectOrganiserViewModel.ChosenHeader == null ||
                this.ProjectOrganiserViewModel.IsOnline ||
                Constants.IsGxWorksProjectUploaded || Constants.IsAddModuleDialogueOpen)
            {
                return false;
            }

            // A selected module that needs no header assembly is also blocked while the chosen
            // header is online.
            if (this.ProjectOrganiserViewModel.SelectedNodeType.Equals(typeof(IOModuleViewModel)) && !this.ProjectOrganiserViewModel.ChosenIOModule.IOModule.RequiresHeaderAssembly && this.ProjectOrganiserViewModel.ChosenHeader.IsOnline)
            {
                return false;
            }

            if (this.ProjectOrganiserViewModel.SelectedNodeType == typeof(ModuleCollectionsViewModel))
            {
                return false;
            }

            // An offline chosen header enables download only if no other header of the first
            // project is online. An online chosen header reaching this point enables it directly.
            if (!this.ProjectOrganiserViewModel.ChosenHeader.IsOnline)
            {
                return !(this.projectOrganiserViewModel?.Projects[0]?.HeaderCollection?.Except(
                        new List<HeaderViewModel>() { this.ProjectOrganiserViewModel?.ChosenHeader }).ToList() ?? new List<HeaderViewModel>()).Any(h => h.IsOnline);
            }

            return true;
        }

        /// <summary>
        /// Reading the SD card needs an open project, a chosen header that is offline, a header,
        /// module or rack node, and no GX Works upload or open dialogue.
        /// </summary>
        private bool CanReadSDCard()
        {
            if (this.ProjectOrganiserViewModel.Projects == null ||
                this.ProjectOrganiserViewModel.Projects.Count <= 0 ||
                this.ProjectOrganiserViewModel.ChosenHeader == null)
            {
                return false;
            }

            if (this.ProjectOrganiserViewModel.SelectedNodeType != typeof(HeaderViewModel) &&
                this.ProjectOrganiserViewModel.SelectedNodeType != typeof(IOModuleViewModel) &&
                this.ProjectOrganiserViewModel.SelectedNodeType != typeof(BaseRackViewModel))
            {
                return false;
            }

            if (this.ProjectOrganiserViewModel.ChosenHeader.IsOnline || Constants.IsGxWorksProjectUploaded || Constants.IsAddModuleDialogueOpen)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Same checks as CanReadSDCard. The write action then validates the configuration before
        /// opening its dialog.
        /// </summary>
        private bool CanWriteSDCard()
        {
            if (this.ProjectOrganiserViewModel.Projects == null ||
                this.ProjectOrganiserViewModel.Projects.Count <= 0 ||
                this.ProjectOrganiserViewModel.ChosenHeader == null)
            {
                return false;
            }

            if (this.ProjectOrganiserViewModel.SelectedNodeType != typeof(HeaderViewModel) &&
                this.ProjectOrganiserViewModel.SelectedNodeType != typeof(IOModuleViewModel) &&
                this.ProjectOrganiserViewModel.SelectedNodeType != typeof(BaseRackViewModel))
            {
                return false;
            }

            if (this.ProjectOrganiserViewModel.ChosenHeader.IsOnline || Constants.IsGxWorksProjectUploaded || Constants.IsAddModuleDialogueOpen)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The communication settings need an open project, no open dialogue, an offline and
        /// unlocked project, and a header node selected.
        /// </summary>
        private bool CanOpenCommunicationDiag()
        {
            if (this.ProjectOrganiserViewModel.Projects == null ||
                this.ProjectOrganiserViewModel.Projects.Count <= 0 ||
                Constants.IsAddModuleDialogueOpen)
            {
                return false;
            }

            return !this.IsOnline &&
                   !this.ProjectOrganiserViewModel.IsProjectLocked &&
                   this.ProjectOrganiserViewModel.SelectedNodeType == typeof(HeaderViewModel);
        }

        /// <summary>
        /// currentStatus is the lock state before the toggle. The first project and the organiser
        /// both get its inverse, and the static Constants.bIsProjectLocked receives the same value.
        /// </summary>
        private void LockProject(bool currentStatus)
        {
            // When the chosen module is the one-channel serial COM module and its Modbus tab holds
            // changes, the organiser's ModBusSelectionChanged runs with the module's parameters
            // and user name before the lock state flips.
            if (this.ProjectOrganiserViewModel.ChosenIOModule?.OrderingCode == Constants.OneChSerialCOMOrderingCode &&
                ModbusQueryEditor.Utilities.Constants.bIsModbusTabModified)
            {
                this.ProjectOrganiserViewModel.ModBusSelectionChanged(this.ProjectOrganiserViewModel.ChosenIOModule?.ParametersList, this.ProjectOrganiserViewModel.ChosenIOModule?.UserName);
            }

            this.ProjectOrganiserViewModel.Projects[0].IsLocked = !currentStatus;
            this.ProjectOrganiserViewModel.IsProjectLocked = !currentStatus;
            Constants.bIsProjectLocked = this.ProjectOrganiserViewModel.IsProjectLocked;
            // The new state is broadcast on Messenger.Default under ProjectLockedStatusChanged. A
            // locked or unlocked line naming the first project then goes to the log.
            Messenger.Default.Send(this.ProjectOrganiserViewModel.IsProjectLocked, "ProjectLockedStatusChanged");
            if (!currentStatus)
            {
                this.messageRepository.AddNewMessage(
                    string.Format(Properties.Resources.ProjectLocked, this.ProjectOrganiserViewModel.Projects[0].ProjectName),
                    MessageTypes.Information);
            }
            else
            {
                this.messageRepository.AddNewMessage(
                    string.Format(Properties.Resources.ProjectUnlocked, this.ProjectOrganiserViewModel.Projects[0].ProjectName),
                    MessageTypes.Information);
            }
        }

        /// <summary>
        /// Locking and unlocking need an open project, no GX Works upload or open dialogue, and an
        /// offline organiser.
        /// </summary>
        private bool CanLockProject(bool isChecked)
        {
            if (this.ProjectOrganiserViewModel.Projects == null || this.ProjectOrganiserViewModel.Projects.Count <= 0)
            {
                return false;
            }

            if (Constants.IsGxWorksProjectUploaded || Constants.IsAddModuleDialogueOpen)
            {
                return false;
            }

            return !this.ProjectOrganiserViewModel.IsOnline;
        }

        /// <summary>
        /// Connect needs an open project, a chosen header and no open dialogue.
        /// </summary>
        private bool CanConnect()
        {
            if (this.ProjectOrganiserViewModel.Projects == null ||
                this.ProjectOrganiserViewModel.Projects.Count <= 0 ||
                this.ProjectOrganiserViewModel.ChosenHeader == null ||
                Constants.IsAddModuleDialogueOpen)
            {
                return false;
            }

            // An offline chosen header may connect only when no other header of the first project
            // is online. An online chosen header leaves the command enabled.
            if (this.ProjectOrganiserViewModel?.ChosenHeader?.IsOnline == false)
            {
                return !(this.projectOrganiserViewModel?.Projects[0]?.HeaderCollection?.Except(new List<HeaderViewModel>() { this.ProjectOrganiserViewModel?.ChosenHeader }).ToList() ?? new List<HeaderViewModel>()).Any(h => h.IsOnline);
            }

            return true;
        }

        /// <summary>
        /// Reset needs an open project, a chosen header and no open dialogue.
        /// </summary>
        private bool CanResetHeader()
        {
            if (this.ProjectOrganiserViewModel.Projects == null || this.ProjectOrganiserViewModel.Projects.Count <= 0 || this.ProjectOrganiserViewModel.ChosenHeader == null || Constants.IsAddModuleDialogueOpen)
            {
                return false;
            }

            if (this.ProjectOrganiserViewModel.ChosenIOModule == null && this.ProjectOrganiserViewModel.ChosenHeader == null)
            {
                return false;
            }

            // With no chosen module, the chosen header's online state decides. If that header is
            // offline, the final return also gives false, because the module's header is null.
            if (this.ProjectOrganiserViewModel.ChosenIOModule == null &&
                this.ProjectOrganiserViewModel?.ChosenHeader?.IsOnline == true &&
                !Constants.IsGxWorksProjectUploaded)
            {
                return this.ProjectOrganiserViewModel?.SelectedNodeType == typeof(HeaderViewModel) ||
                       this.ProjectOrganiserViewModel?.SelectedNodeType == typeof(IOModuleViewModel) ||
                       this.ProjectOrganiserViewModel?.SelectedNodeType == typeof(BaseRackViewModel) ||
                       this.ProjectOrganiserViewModel?.SelectedNodeType == typeof(ModuleCollectionsViewModel);
            }

            // With a module chosen, that module's header must be online. Either way a GX Works
            // upload disables the command, and the node must be a header, module, rack or module
            // collection.
            return this.ProjectOrganiserViewModel.ChosenIOModule?.Header?.IsOnline == true &&
                   !Constants.IsGxWorksProjectUploaded &&
                   (this.ProjectOrganiserViewModel?.SelectedNodeType == typeof(HeaderViewModel) ||
                    this.ProjectOrganiserViewModel?.SelectedNodeType == typeof(IOModuleViewModel) ||
                    this.ProjectOrganiserViewModel?.SelectedNodeType == typeof(BaseRackViewModel) ||
                    this.ProjectOrganiserViewModel?.SelectedNodeType == typeof(ModuleCollectionsViewModel));
        }

        /// <summary>
        /// Same rule as CanWiteValues: the header whose online state counts is picked by selection
        /// type, and a GX Works upload or any other node type disables the command.
        /// </summary>
        private bool CanEnableDisableOutput()
        {
            if (this.ProjectOrganiserViewModel.Projects == null || this.ProjectOrganiserViewModel.Projects.Count <= 0)
            {
                return false;
            }

            if (this.ProjectOrganiserViewModel?.SelectedNodeType == typeof(HeaderViewModel))
            {
                return this.ProjectOrganiserViewModel.ChosenHeader.IsOnline && !Constants.IsGxWorksProjectUploaded;
            }

            if (this.ProjectOrganiserViewModel?.SelectedNodeType == typeof(IOModuleViewModel))
            {
                return this.ProjectOrganiserViewModel.ChosenIOModule.Header.IsOnline && !Constants.IsGxWorksProjectUploaded;
            }

            if (this.ProjectOrganiserViewModel?.SelectedNodeType == typeof(BaseRackViewModel) ||
                this.ProjectOrganiserViewModel?.SelectedNodeType == typeof(ModuleCollectionsViewModel))
            {
                if (!this.ProjectOrganiserViewModel.ChosenBaseRack.PrimaryHeader.IsOnline)
                {
                    return false;
                }

                return !Constants.IsGxWorksProjectUploaded;
            }

            return false;
        }

        /// <summary>
        /// Built on first read. The setter replaces the whole dictionary and raises
        /// PropertyChanged, so bound dropdowns reload their labels.
        /// </summary>
        public Dictionary<ShowValueOptions, string> DisplayShowValueOptions
        {
            get
            {
                if (this.displayShowValueOptions == null)
                {
                    this.displayShowValueOptions = new Dictionary<ShowValueOptions, string>()
                    {
                        {ShowValueOptions.Binary, Properties.Resources.Binary},
                        { ShowValueOptions.Decimal, Properties.Resources.Decimal },
                        { ShowValueOptions.Hex, Properties.Resources.Hex }
                    };
                }

                return this.displayShowValueOptions;
            }

            set
            {
                this.displayShowValueOptions = value;
                this.RaisePropertyChanged("DisplayShowValueOptions");
            }
        }

        /// <summary>
        /// Differs from ProductViewOptions: UserName comes first, and OrderingCode uses the module
        /// ordering code resource.
        /// </summary>
        public Dictionary<ProductViewOptions, string> DisplayProductViewOptions
        {
            get
            {
                if (this.diaplayProductViewOptions == null)
                {
                    this.diaplayProductViewOptions = new Dictionary<ProductViewOptions, string>()
                    {
                        {Infrastructure.ProductViewOptions.UserName, Properties.Resources.UserNameView},
                        { Infrastructure.ProductViewOptions.OrderingCode, Properties.Resources.ModuleOrderingCodeView }
                    };
                }

                return this.diaplayProductViewOptions;
            }

            set
            {
                this.diaplayProductViewOptions = value;
                this.RaisePropertyChanged("DisplayProductViewOptions");
            }
        }

        /// <summary>
        /// Handles the language change message. It rebuilds both display dictionaries from the
        /// resources of the new language and assigns them through the setters so the change
        /// notifications fire.
        /// </summary>
        private void UpdateDropdownList(string obj)
        {
            this.DisplayShowValueOptions = new Dictionary<ShowValueOptions, string>()
                    {
                        {ShowValueOptions.Binary, Properties.Resources.Binary},
                        { ShowValueOptions.Decimal, Properties.Resources.Decimal },
                        { ShowValueOptions.Hex, Properties.Resources.Hex }
                    };
            this.DisplayProductViewOptions = new Dictionary<ProductViewOptions, string>()
                    {
                        {Infrastructure.ProductViewOptions.UserName, Properties.Resources.UserNameView},
                        { Infrastructure.ProductViewOptions.OrderingCode, Properties.Resources.ModuleOrderingCodeView }
                    };
        }
    }
}
