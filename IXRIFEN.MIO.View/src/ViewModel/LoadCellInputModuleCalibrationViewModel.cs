/*
 * Runs a step-by-step load cell calibration wizard for the chosen IO module. Each wizard action
 * forces a value onto a named process data channel or channel bit of that module through the
 * offline and online operations services. A background loop then reads the header's calibration
 * status byte and error code channel, which decide the Status text, the error message and whether
 * Next and Clear are enabled. StepCount and CurrentStep move from channel selection through
 * calibration mode, method choice, zero, span and save, and currentOperationInfo is shared by the
 * command handlers, the polling loop and the clear and exit logic. Messenger notifications about
 * online state, write enabling, tree selection and online deactivation either allow calibration or
 * reset it through ExecuteExitCalibration.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using IXRIFEN.MIO.DataControl.Models;
using IXRIFEN.MIO.DataControl.Repositories;
using IXRIFEN.MIO.DataControl.Services;
using IXRIFEN.MIO.DataControlLogic.Models;
using IXRIFEN.MIO.Infrastructure;
using IXRIFEN.MIO.View;
using IXRIFEN.MIO.View.Services;
using IXRIFEN.MIO.View.TreeView;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

/// <summary>
/// Namespace related to loadcell input module view model 
/// </summary>
namespace IXRIFEN.MIO.View.ViewModel
{
    /// <summary>
    /// Class related to loadcell input module view model.
    /// </summary>
    public class LoadCellInputModuleCalibrationViewModel: ViewModelBase, IDisposable
    {
        #region Fields
        /// <summary>
        /// One-based wizard step number, 1 to 6. OnNextClick moves it forward one step at a time,
        /// and SetCalibrationSteps and ExecuteExitCalibration set it back to 1. CurrentStep is kept
        /// in step with it as CalibrationSteps[StepCount - 1].
        /// </summary>
        private int stepCount;
        private ObservableCollection<UserCalibrationSetting> calibrationSettings;
        private IOnlineOperationsService onlineOperationsService;
        public ProjectOrganiserViewModel projectOrganiserViewModel;
        private ILogMessageRepository messageRepository;
        private ILogger logger;
        private IMessageDialogService messageDialogService;
        private ICustomDialogService customDialogService;
        private IOfflineOperationsService offlineOperationsService;
        /// <summary>
        /// Stops the gross weight loop. OnNextClick creates it when leaving step 3 and cancels and
        /// disposes it when leaving step 5. ExecuteExitCalibration also cancels and disposes it.
        /// </summary>
        private CancellationTokenSource grossWeightCancellationTokenSource;
        private CancellationToken grossWeightCancellationToken;
        /// <summary>
        /// Shared by every acknowledgement polling loop. PerformCalibrationOperation creates it
        /// only when it is null, so a second operation issued before Next, Clear or Exit reuses it
        /// and starts another loop on the same token. Cancelling it once therefore stops all of
        /// those loops together.
        /// </summary>
        private CancellationTokenSource ackCancellationTokenSource;
        private CancellationToken ackCancellationToken;
        private string status = string.Empty;
        private string errorMessage = string.Empty;
        private bool isClearButtonEnabled;
        private bool isNextButtonEnabled;
        private bool isExitButtonEnabled;
        private bool isSelectChannelButtonEnabled;
        private string selectedCalibrationChannelName;
        private string selectedCalibrationMethodName;
        /// <summary>
        /// The three weights are uint values bound to the view. Each is forced as a double onto its
        /// "standard weight value ..." channel just before the matching calibrate command fires,
        /// and clear or exit puts it back to 0.
        /// </summary>
        private uint span1Weight;
        private uint span2Weight;
        private uint zeroWeight;
        private string selectedMethod = string.Empty;
        private int grossWeight;
        private bool isReadServiceSuccessful;
        /// <summary>
        /// Process data channels of the module being calibrated. Every lookup in this class matches
        /// a channel by its DefaultText, and most of them lowercase that text before comparing. The
        /// constructor assigns the list, and SelectionChanged replaces it only for the two-channel
        /// load cell ordering code.
        /// </summary>
        private List<ChannelModel> moduleChannels;
        /// <summary>
        /// Table that turns the code read from the "calibration process error code" channel into
        /// display text. LoadCalibrationErrorList rebuilds it from the resources.
        /// </summary>
        private List<ErrorCode> calibrationError;
        /// <summary>
        /// Table that maps each operation name to the control channel and bit it forces and to the
        /// status channel and bit that acknowledge it. The lookups compare these names with
        /// lowercased DefaultText, so they must stay lowercase.
        /// </summary>
        private List<CalibrationStepInfo> calibrationStepInfo;
        /// <summary>
        /// The operation last started by PerformCalibrationOperation. It stays null until the first
        /// operation, and ExecuteExitCalibration skips its reset and force clearing while it is
        /// null. The polling loop reads it on every pass.
        /// </summary>
        private CalibrationStepInfo currentOperationInfo;
        private Task ackPollingTask;
        private UserCalibrationStep currentStep;
        public bool isCalibrationAllowed;
        public string headerForSelectChannel;
        private CalibrationMethod selectedCalibrationMethod;
        private Visibility twoPointCalibrationVisibility;
        private Visibility threePointCalibrationVisibility;
        private Visibility calibrationWithoutWeightVisibility;
        private Visibility selectChannelHeaderVisibility;
        /// <summary>
        /// SelectedChannel is what the user has picked. PreviousSelectedChannel is the channel last
        /// confirmed with Select channel. The SelectedChannel setter compares the two to decide
        /// whether the Select channel button is enabled.
        /// </summary>
        private CalibrationChannel selectedChannel;
        private CalibrationChannel previousSelectedChannel;
        #endregion

        #region Constructor

        /// <summary>
        /// Constructor of LoadCellInputModuleCalibrationViewModel.
        /// </summary>
        /// <param name="projectOrganiserViewModel">project organizer view model.</param>
        /// <param name="messageRepository">Log message repository.</param>
        /// <param name="logger">Logger instance.</param>
        /// <param name="messageDialogService">Message dialog service.</param>
        /// <param name="customDialogService">Custom dialog service.</param>
        /// <param name="offlineOperationsService">Offline operation service.</param>
        /// <param name="onlineOperationsService">Online operation service.</param>
        public LoadCellInputModuleCalibrationViewModel(ProjectOrganiserViewModel projectOrganiserViewModel, ILogMessageRepository messageRepository, 
            ILogger logger, IMessageDialogService messageDialogService, ICustomDialogService customDialogService, 
            IOfflineOperationsService offlineOperationsService, IOnlineOperationsService onlineOperationsService)
        {
            // The collections must exist before the Load and Initiate calls below, because those
            // methods add to them.
            calibrationSettings = new ObservableCollection<UserCalibrationSetting>();
            calibrationError = new List<ErrorCode>();
            calibrationStepInfo = new List<CalibrationStepInfo>();
            // Builds the step table before anything can start an operation that looks up
            // currentOperationInfo in it.
            LoadCalibrationStepInfo();
            LoadCalibrationErrorList();
            InitiateCalibrationSettings();
            // Runs before the services are assigned. It only sets properties, and the setters it
            // triggers update visibilities, the method name text and the select button state, none
            // of which needs a service. The SelectedChannel setter compares against
            // PreviousSelectedChannel, which still holds the enum's default value at this point.
            SetCalibrationSteps();
            InitializeCommand();
            HeaderForSelectChannel = Properties.Resources.EnableOutputTestModeToBeginCalibrationProcess;
            this.messageDialogService = messageDialogService;
            this.onlineOperationsService = onlineOperationsService;
            this.projectOrganiserViewModel = projectOrganiserViewModel;
            this.messageRepository = messageRepository;
            this.logger = logger;
            this.customDialogService = customDialogService;
            this.offlineOperationsService = offlineOperationsService;
            // Reads ChosenIOModule directly, so the organiser must already have a module chosen. A
            // null ChosenIOModule makes this constructor throw.
            moduleChannels = projectOrganiserViewModel.ChosenIOModule.ProcessDataChannels;
            // EnableDisableWriteValues goes through the base MessengerInstance, while the
            // online-state and selection handlers use Messenger.Default, each keyed by its string
            // token. Each registration passes false for keepTargetAlive.
            base.MessengerInstance.Register<bool>(this, "EnableDisableWriteValues", EnableDisableWriteValues, false);
            Messenger.Default.Register<bool>(this, "NotifyOnlineStateToModules", OnlineMode, false); 
            Messenger.Default.Register<string>(this, "SelectionChanged", SelectionChanged, false);
        }

        /// <summary>
        /// Resets the wizard whenever another tree item is selected while the header is online and
        /// output test mode is on. The message payload is not read. The channel list is reloaded
        /// only when the newly chosen module has the two-channel load cell ordering code; for any
        /// other module, moduleChannels keeps the previous list.
        /// </summary>
        private void SelectionChanged(string obj)
        {
            // Only ChosenHeader is null-checked here. ChosenIOModule is checked separately before
            // its ordering code is read.
            if (projectOrganiserViewModel.ChosenHeader != null && projectOrganiserViewModel.ChosenHeader.IsOnline && projectOrganiserViewModel.ChosenHeader.OutputTestModeEnabled)
            {
                ExecuteExitCalibration();
                if (projectOrganiserViewModel.ChosenIOModule != null && projectOrganiserViewModel.ChosenIOModule.OrderingCode.Equals(Constants.TwoChannelLoadcellOrderingCode))
                {
                    moduleChannels = projectOrganiserViewModel.ChosenIOModule.ProcessDataChannels;
                }
            }
        }

        /// <summary>
        /// Allows calibration only when the notification says online and the chosen header is also
        /// online with output test mode enabled. The other two outcomes, going offline or online
        /// without test mode, block calibration and show the header text that asks for test mode.
        /// </summary>
        private void OnlineMode(bool isOnline)
        {
            if(!isOnline)
            {
                IsCalibrationAllowed = false;
                SelectChannelHeaderVisibility = Visibility.Visible;
                HeaderForSelectChannel = Properties.Resources.EnableOutputTestModeToBeginCalibrationProcess;
            }
            else
            {
                if (projectOrganiserViewModel.ChosenHeader != null && projectOrganiserViewModel.ChosenHeader.IsOnline && projectOrganiserViewModel.ChosenHeader.OutputTestModeEnabled)
                {
                    IsCalibrationAllowed = true;
                    SelectChannelHeaderVisibility = Visibility.Hidden;
                    // Rebuilding the table reads the resource strings again, so the error texts
                    // follow whatever resource culture is current when calibration becomes
                    // allowed.
                    LoadCalibrationErrorList();
                }
                else
                {
                    IsCalibrationAllowed = false;
                    SelectChannelHeaderVisibility = Visibility.Visible;
                    HeaderForSelectChannel = Properties.Resources.EnableOutputTestModeToBeginCalibrationProcess;
                }
            }         
        }

        /// <summary>
        /// The bool argument is ignored; the decision comes from the header state alone. Unlike the
        /// other handlers, ChosenHeader is not null-checked, so it must be set whenever this
        /// message arrives.
        /// </summary>
        private void EnableDisableWriteValues(bool isEnabled)
        {
            if (projectOrganiserViewModel.ChosenHeader.IsOnline && projectOrganiserViewModel.ChosenHeader.OutputTestModeEnabled)
            {
                IsCalibrationAllowed = true;
                SelectChannelHeaderVisibility = Visibility.Hidden;
            }
            else
            {
                SelectChannelHeaderVisibility = Visibility.Visible;
                HeaderForSelectChannel = Properties.Resources.EnableOutputTestModeToBeginCalibrationProcess;
                IsCalibrationAllowed = false;
                // The wizard is exited and the "calibration exited" message is logged every time
                // the header is not both online and in test mode, including when no calibration
                // operation had started. In that case ExecuteExitCalibration only cancels the
                // loops.
                ExecuteExitCalibration();
                messageRepository.AddNewMessage(Properties.Resources.CalibrationExited, MessageTypes.System);
            }
        }

        /// <summary>
        /// Read step info for input load cell calibration
        /// </summary>
        private void LoadCalibrationStepInfo()
        {
            try
            {
                // Fills the table only while it is empty, so calling this again cannot add
                // duplicate operations.
                if (calibrationStepInfo != null && calibrationStepInfo.Count <= 0)
                {
                    calibrationStepInfo.Add(new CalibrationStepInfo()
                    {
                        Operation = "select channel",
                        ForceToChAddr = "calibration control",
                        ForceToChBitAddr = "calibration channel selection",
                        AckChAddr = "calibration status",
                        AckChBitAddr = "ack calibration channel selection",
                    });
                    calibrationStepInfo.Add(new CalibrationStepInfo()
                    {
                        Operation = "enter calibration mode",
                        ForceToChAddr= "calibration control",
                        ForceToChBitAddr = "enter calibration mode",
                        AckChAddr= "calibration status",
                        AckChBitAddr = "ack enter calibration mode"
                    });
                    // This entry has empty bit names, and PerformCalibrationOperation returns for
                    // it before forcing anything or starting polling. The method choice is held
                    // only in this view model.
                    calibrationStepInfo.Add(new CalibrationStepInfo()
                    {
                        Operation = "select calibration method",
                        ForceToChAddr = "calibration control",
                        ForceToChBitAddr = string.Empty,
                        AckChAddr = "calibration status",
                        AckChBitAddr= string.Empty
                    });
                    calibrationStepInfo.Add(new CalibrationStepInfo()
                    {
                        Operation = "calibrate zero",
                        ForceToChAddr = "calibration control",
                        ForceToChBitAddr = "calibrate zero",
                        AckChAddr = "calibration status",
                        AckChBitAddr = "ack calibrate zero"
                    });
                    calibrationStepInfo.Add(new CalibrationStepInfo()
                    {
                        Operation = "calibrate span 1",
                        ForceToChAddr = "calibration control",
                        ForceToChBitAddr = "calibrate span 1",
                        AckChAddr = "calibration status",
                        AckChBitAddr = "ack calibrate span 1"
                    });
                    calibrationStepInfo.Add(new CalibrationStepInfo()
                    {
                        Operation = "calibrate span 2",
                        ForceToChAddr = "calibration control",
                        ForceToChBitAddr = "calibrate span 2",
                        AckChAddr = "calibration status",
                        AckChBitAddr = "ack calibrate span 2"
                    });
                    calibrationStepInfo.Add(new CalibrationStepInfo()
                    {
                        Operation = "calibrate span without weight",
                        ForceToChAddr = "calibration control",
                        ForceToChBitAddr = "calibrate span without weight",
                        AckChAddr = "calibration status",
                        AckChBitAddr = "ack calibrate span without weight"
                    });
                    calibrationStepInfo.Add(new CalibrationStepInfo()
                    {
                        Operation = "save calibration",
                        ForceToChAddr = "calibration control",
                        ForceToChBitAddr = "save calibration values",
                        AckChAddr = "calibration status",
                        AckChBitAddr = "ack save calibration values"
                    });
                    // No ForceToChBitAddr is set here, so it stays at its default.
                    calibrationStepInfo.Add(new CalibrationStepInfo()
                    {
                        Operation = "clear",
                        ForceToChAddr = "calibration control",
                        AckChAddr = "calibration status",
                        AckChBitAddr = "ack clear calibration error"
                    });
                }
            }
            catch(Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Load the error list enum values with text
        /// </summary>
        private void LoadCalibrationErrorList()
        {
            try
            {
                // Clearing first means the table is rebuilt from the current resources on every
                // call, and the following count check always passes.
                calibrationError.Clear();
                if (calibrationError != null && calibrationError.Count <= 0)
                {
                    // Value is matched against the code read from the device. Codes 1 to 6 make
                    // OnClearClick abort the whole calibration. For example, code 5, calibration
                    // timed out, leads to ExecuteExitCalibration. Any other code clears only the
                    // current step. A code with no entry here, such as 20, makes the text lookup
                    // in GetAcknowledgeAndErrorCodeValue fail, and that method's catch logs the
                    // exception.
                    calibrationError.Add(new ErrorCode()
                    {
                        Value = 0,
                        Text = new DataControl.Models.Text()
                        {
                            identifier = "0",
                            DefaultText = "No Error",
                            text = Properties.Resources.NoError
                        }
                    });
                    calibrationError.Add(new ErrorCode()
                    {
                        Value = 1,
                        Text = new DataControl.Models.Text()
                        {
                            identifier = "1",
                            DefaultText = "Communication failure",
                            text = Properties.Resources.Communicationfailure
                        }
                    });
                    calibrationError.Add(new ErrorCode()
                    {
                        Value = 2,
                        Text = new DataControl.Models.Text()
                        {
                            identifier = "2",
                            DefaultText = "Calibration input error",
                            text = Properties.Resources.Calibrationinputerror
                        }
                    });
                    calibrationError.Add(new ErrorCode()
                    {
                        Value = 3,
                        Text = new DataControl.Models.Text()
                        {
                            identifier = "3",
                            DefaultText = "Excitation power supply error is detected",
                            text = Properties.Resources.Excitationpowersupplyerrordetected
                        }
                    });
                    calibrationError.Add(new ErrorCode()
                    {
                        Value = 4,
                        Text = new DataControl.Models.Text()
                        {
                            identifier = "4",
                            DefaultText = "Invalid hardware calibration data",
                            text = Properties.Resources.Invalidhardwarecalibrationdata
                        }
                    });
                    calibrationError.Add(new ErrorCode()
                    {
                        Value = 5,
                        Text = new DataControl.Models.Text()
                        {
                            identifier = "5",
                            DefaultText = "Calibration timed out",
                            text = Properties.Resources.Calibrationtimedout
                        }
                    });
                    calibrationError.Add(new ErrorCode()
                    {
                        Value = 6,
                        Text = new DataControl.Models.Text()
                        {
                            identifier = "6",
                            DefaultText = "Calibration channel changed while in calibration mode",
                            text = Properties.Resources.Calibrationchannelchangedincalibrationmode
                        }
                    });
                    calibrationError.Add(new ErrorCode()
                    {
                        Value = 7,
                        Text = new DataControl.Models.Text()
                        {
                            identifier = "7",
                            DefaultText = "Requested channel is not enabled",
                            text = Properties.Resources.RequestedChannelIsNotEnabled
                        }
                    });
                    calibrationError.Add(new ErrorCode()
                    {
                        Value = 8,
                        Text = new DataControl.Models.Text()
                        {
                            identifier = "8",
                            DefaultText = "Invalid zero calibration data",
                            text = Properties.Resources.Invalidzerocalibrationdata
                        }
                    });
                    calibrationError.Add(new ErrorCode()
                    {
                        Value = 9,
                        Text = new DataControl.Models.Text()
                        {
                            identifier = "9",
                            DefaultText = "Invalid zero calibration weight",
                            text = Properties.Resources.Invalidzerocalibrationweight
                        }
                    });
                    calibrationError.Add(new ErrorCode()
                    {
                        Value = 10,
                        Text = new DataControl.Models.Text()
                        {
                            identifier = "10",
                            DefaultText = "Invalid span 1 calibration data",
                            text = Properties.Resources.Invalidspan1calibrationdata
                        }
                    });
                    calibrationError.Add(new ErrorCode()
                    {
                        Value = 11,
                        Text = new DataControl.Models.Text()
                        {
                            identifier = "11",
                            DefaultText = "Invalid span 1 calibration weight",
                            text = Properties.Resources.Invalidspan1calibrationweight
                        }
                    });
                    calibrationError.Add(new ErrorCode()
                    {
                        Value = 12,
                        Text = new DataControl.Models.Text()
                        {
                            identifier = "12",
                            DefaultText = "Invalid span 2 calibration data",
                            text = Properties.Resources.Invalidspan2calibrationdata
                        }
                    });
                    calibrationError.Add(new ErrorCode()
                    {
                        Value = 13,
                        Text = new DataControl.Models.Text()
                        {
                            identifier = "13",
                            DefaultText = "Invalid span 2 calibration weight",
                            text = Properties.Resources.Invalidspan2calibrationweight
                        }
                    });
                    calibrationError.Add(new ErrorCode()
                    {
                        Value = 14,
                        Text = new DataControl.Models.Text()
                        {
                            identifier = "14",
                            DefaultText = "Invalid calibration data",
                            text = Properties.Resources.Invalidcalibrationdata
                        }
                    });
                    calibrationError.Add(new ErrorCode()
                    {
                        Value = 15,
                        Text = new DataControl.Models.Text()
                        {
                            identifier = "15",
                            DefaultText = "Calibration write error",
                            text = Properties.Resources.Calibrationwriteerror
                        }
                    });
                    calibrationError.Add(new ErrorCode()
                    {
                        Value = 16,
                        Text = new DataControl.Models.Text()
                        {
                            identifier = "16",
                            DefaultText = "Zero and span calibration not performed",
                            text = Properties.Resources.Zeroandspancalibrationnotperformed
                        }
                    });
                    calibrationError.Add(new ErrorCode()
                    {
                        Value = 17,
                        Text = new DataControl.Models.Text()
                        {
                            identifier = "17",
                            DefaultText = "Zero calibration not performed",
                            text = Properties.Resources.Zerocalibrationnotperformed
                        }
                    });
                    calibrationError.Add(new ErrorCode()
                    {
                        Value = 18,
                        Text = new DataControl.Models.Text()
                        {
                            identifier = "18",
                            DefaultText = "Span1 calibration not performed",
                            text = Properties.Resources.Span1calibrationnotperformed
                        }
                    });
                    calibrationError.Add(new ErrorCode()
                    {
                        Value = 19,
                        Text = new DataControl.Models.Text()
                        {
                            identifier = "19",
                            DefaultText = "Multiple calibration commands triggered simultaneously",
                            text = Properties.Resources.Multiplecalibrationcommandstriggeredsimultaneously
                        }
                    });
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        #endregion

        #region Button Click Command

        /// <summary>
        /// Initializes instances of icommand.
        /// </summary>
        private void InitializeCommand()
        {
            // Every command is a CommandWpf RelayCommand created with keepTargetAlive false.
            // Commands without a predicate can always execute; whether they can be used in
            // practice is controlled by the bound Is...Enabled properties and the wizard step
            // shown.
            NextCommand = new RelayCommand(OnNextClick, false);
            ClearCommand = new RelayCommand(OnClearClick, false);
            ExitCalibrationCommand = new RelayCommand(ConfirmAndExit, false);
            SelectChannelCommand = new RelayCommand(ExecuteChannelSelected, false);
            SwitchToCalibrationModeCommand = new RelayCommand(ExecuteSwitchToCalibrationMode, false);
            CalibrateZeroCommand = new RelayCommand(ExecuteCalibrateSpanZero, false);
            // Span 1 is allowed for both weighted methods, span 2 only for three-point, and span
            // without weight only for the without-weight method. CommandWpf re-queries these
            // predicates through CommandManager, so a change of SelectedCalibrationMethod is
            // picked up on the next requery.
            CalibrateSpan1Command = new RelayCommand(ExecuteCalibrateSpan1, () => SelectedCalibrationMethod == CalibrationMethod.TwoPoint ||
            SelectedCalibrationMethod == CalibrationMethod.ThreePoint, false);
            CalibrateSpan2Command = new RelayCommand(ExecuteCalibrateSpan2, ()=>SelectedCalibrationMethod == CalibrationMethod.ThreePoint, false);
            CalibrateSpanWithoutWeightCommand = new RelayCommand(ExecuteCalibrateSpanWithoutWeight, () => SelectedCalibrationMethod == CalibrationMethod.WithoutWeight, false);
            SaveCalibrationValuesCommand = new RelayCommand(ExecuteSaveCalibrationValues, false);
            SelectCalibrationMethodCommand = new RelayCommand(ExecuteSelectCalibrationMethod, false);
            // When online mode is deactivated, the calibration is reset the same way as after a
            // confirmed exit.
            MessengerInstance.Register<string>(this, "OnlineModeDeactivated", delegate (string m) { OnOnlineModeDeactivated(m); }, false);
            Messenger.Default.Register<string>("ApplicationLanguageChange", UpdateCalibrationSettingCollection, false);
        }

        /// <summary>
        /// Performes operation depending on the input operation string
        /// </summary>
        /// <param name="operation">Calibration operation to perform.</param>
        /// <param name="datatoforce">Data to be forced.</param>
        private void PerformCalibrationOperation(string operation, double datatoforce)
        {
            try
            {
                // Each case selects the table entry whose Operation equals the argument. An
                // operation name not listed here leaves currentOperationInfo at its previous
                // value, and the rest of the method then acts on that earlier operation.
                switch(operation)
                {
                    case "select channel":
                        currentOperationInfo = calibrationStepInfo.SingleOrDefault(op => op.Operation == "select channel");
                        break;
                    case "enter calibration mode":
                        currentOperationInfo = calibrationStepInfo.SingleOrDefault(op => op.Operation == "enter calibration mode");
                        break;
                    case "select calibration method":
                        currentOperationInfo = calibrationStepInfo.SingleOrDefault(op => op.Operation == "select calibration method");
                        break;
                    case "calibrate zero":
                        currentOperationInfo = calibrationStepInfo.SingleOrDefault(op => op.Operation == "calibrate zero");
                        break;
                    case "calibrate span 1":
                        currentOperationInfo = calibrationStepInfo.SingleOrDefault(op => op.Operation == "calibrate span 1");
                        break;
                    case "calibrate span 2":
                        currentOperationInfo = calibrationStepInfo.SingleOrDefault(op => op.Operation == "calibrate span 2");
                        break;
                    case "calibrate span without weight":
                        currentOperationInfo = calibrationStepInfo.SingleOrDefault(op => op.Operation == "calibrate span without weight");
                        break;
                    case "save calibration":
                        currentOperationInfo = calibrationStepInfo.SingleOrDefault(op => op.Operation == "save calibration");
                        break;
                    case "clear":
                        currentOperationInfo = calibrationStepInfo.SingleOrDefault(op => op.Operation == "clear");
                        break;
                }

                // Method selection needs no device write or acknowledgement.
                // ExecuteSelectCalibrationMethod sets Status and the buttons itself.
                if(currentOperationInfo.Operation.Equals("select calibration method"))
                {
                    return;
                }

                // ForceCalibrationValueToIOData is async void, so it returns at its first await
                // and the write may still be running when the polling loop starts. The loop waits
                // 1250 ms before its first read.
                ForceCalibrationValueToIOData(currentOperationInfo.ForceToChAddr, currentOperationInfo.ForceToChBitAddr, datatoforce);
                // The source is created only when none exists, so operations issued one after
                // another without Next, Clear or Exit in between share one token.
                if (ackCancellationTokenSource == null)
                {
                    ackCancellationTokenSource = new CancellationTokenSource();
                    grossWeightCancellationToken = ackCancellationTokenSource.Token;
                }
                // The loop runs on the thread pool and keeps polling until Next, Clear or Exit
                // cancels the shared source, or until one of its own reads throws.
                Task.Run(() => GetAcknowledgeAndErrorCodeValueAsync(ackCancellationTokenSource.Token));
                // Exit becomes available as soon as any device operation has been issued.
                IsExitButtonEnabled = true;
            }
            catch (Exception) 
            {
                throw;
            }
        }

        /// <summary>
        /// Forces data in the IOData to corresponding channel and channel bit.
        /// </summary>
        /// <param name="channelname">Channel  name</param>
        /// <param name="channelbitname">Channel bit name.If it is null it is force to channel.</param>
        /// <param name="datatoforce">Data to be forced</param>
        private async void ForceCalibrationValueToIOData(string channelname, string channelbitname, double datatoforce, bool isExit = false)
        {
            // Callers cannot await this method because it is async void. An exception thrown
            // before the first await reaches the caller's try block. One thrown after it is
            // rethrown on the captured synchronization context instead of reaching the caller.
            try
            {
                // The channel name must match a DefaultText after lowercasing. If it does not,
                // channel is null and the next line throws.
                var channel = moduleChannels.SingleOrDefault(ch => ch.Channel.Name.DefaultText.ToLower() == channelname);
                // Passing null or an empty string as the bit name matches no bit, so the whole
                // channel value is forced instead. The same happens when the channel has no bits.
                var channelBit = channel.ChannelBits?.SingleOrDefault(cb => cb.ChannelBit.DefaultText.ToLower() == channelbitname);
                if (channelBit != null)
                {
                    if (channelBit.DataType == DataType.Boolean.ToString())
                    {
                        // Boolean bits are forced through their option text. For example, a
                        // datatoforce of 1 from "enter calibration mode" gives "Force to TRUE",
                        // and 0 gives "Force to FALSE".
                        channelBit.SelectedForceOption = datatoforce == 0 ? "Force to FALSE" : "Force to TRUE";
                    }
                    else
                    {
                        channelBit.ForcedValue = datatoforce;
                    }
                }
                else
                {
                    channel.ForcedValue = datatoforce;
                }
                bool status;
                // The exit path builds a clear list instead of a force list, asks the header to
                // drop the forced outputs, and then resets the channel model. The normal path only
                // writes the new forced value.
                if (isExit)
                {
                    byte[] writeExitForceList = offlineOperationsService.PrepareClearForceOutputValueList(new List<ChannelModel>() { channel });
                    status = await onlineOperationsService.ClearForcedOutputListService(Convert.ToInt32(writeExitForceList.Length / 14), writeExitForceList);
                    // Whichever path runs, the service result only sets the write state and the
                    // header-detected flag on the channel. A failed write is recorded, not thrown.
                    channel.ForceValueState = status ? WriteValueState.WriteSuccess : WriteValueState.WriteFailed;
                    channel.OriginalForceValue = channel.ForcedValue;
                    channel.ForceValueDetectedOnHeader = status ? true : false;
                    channel.ClearForceValue();
                }
                else
                {
                    byte[] writeForceList = offlineOperationsService.PrepareForceValueList(new List<ChannelModel>() { channel });
                    status = await onlineOperationsService.WriteForcedOutputListService(Convert.ToInt32(writeForceList.Length / 14), writeForceList);
                    channel.ForceValueState = status ? WriteValueState.WriteSuccess : WriteValueState.WriteFailed;
                    channel.OriginalForceValue = channel.ForcedValue;
                    channel.ForceValueDetectedOnHeader = status ? true : false;
                }

                // Copies the channel-level result onto the individual bits of a bit-splittable
                // channel. A bit is treated as forced when its PendingMask bit is set, and its
                // forced state is read from the matching bit of ForcedValue.
                if (channel.BitSplitableChannel && channel.ChannelBits != null)
                {
                    // BitArray built from BitConverter bytes numbers bits from the least
                    // significant bit of the first byte, so index i is bit i of the value.
                    // ChannelBits.Length must not exceed the number of bits produced.
                    BitArray pendingMaskArray = new BitArray(BitConverter.GetBytes(channel.PendingMask));
                    // A null ForcedValue counts as 0, and a fractional value is truncated by the
                    // cast to long.
                    BitArray forcedmaskArray = new BitArray(BitConverter.GetBytes(channel.ForcedValue.HasValue ? (long)channel.ForcedValue :0));
                    for (int i = 0; i < channel.ChannelBits.Length; i++)
                    {
                        if (pendingMaskArray[i])
                            channel.ChannelBits[i].ForceValueState = channel.ForceValueState;
                        else
                            channel.ChannelBits[i].ForceValueState = WriteValueState.Normal;


                        // Worked example: PendingMask 0b101 and ForcedValue 0b001 give bit 0
                        // "Force to TRUE", bit 1 "No Force" and bit 2 "Force to FALSE". A bit that
                        // is set in the value but not pending keeps its earlier
                        // ReferenceForceOption.
                        if (!forcedmaskArray[i] && !pendingMaskArray[i])
                        {
                            channel.ChannelBits[i].ReferenceForceOption = "No Force";
                        }
                        if (!forcedmaskArray[i] && pendingMaskArray[i])
                        {
                            channel.ChannelBits[i].ReferenceForceOption = "Force to FALSE";
                        }
                        if (forcedmaskArray[i] && pendingMaskArray[i])
                        {
                            channel.ChannelBits[i].ReferenceForceOption = "Force to TRUE";
                        }
                    }

                    // Marks every pending bit as detected on the header, even when the write
                    // itself failed.
                    for (int i = 0; i < channel.ChannelBits.Length; i++)
                    {
                        if (pendingMaskArray[i])
                        {
                            channel.ChannelBits[i].ForceValueDetectedOnHeader = true;
                            channel.ChannelBits[i].ForceValueState = channel.ForceValueState;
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
        /// Polls the gross weight from the IODatastructure until cancellation is requested.
        /// </summary>
        public async Task GetGrossWeightValueAsync(CancellationToken token)
        {
            try
            {
                // Reads every 500 ms. GetGrossWeightValue is async void, so reads are not awaited
                // and can overlap if the service takes longer than the interval.
                while (!token.IsCancellationRequested)
                {
                    GetGrossWeightValue();
                    // After cancellation, Task.Delay throws a TaskCanceledException. The catch
                    // below logs it at Error level, so every normal stop of this loop also leaves
                    // a log entry.
                    await Task.Delay(500, token);
                }
            }
            catch (Exception ex)
            {
                logger.Log(ex, ex.Message, LogLevel.Error);
            }
        }

        /// <summary>
        /// Gets the Acknowledge and error code from the header.
        /// </summary>
        public async Task GetAcknowledgeAndErrorCodeValueAsync(CancellationToken token)
        {
            try
            {
                while (!token.IsCancellationRequested)
                {
                    // Waits before each read, so the first status check comes 1250 ms after the
                    // operation was forced. The operation is read from currentOperationInfo on
                    // every pass, so starting another operation changes what this loop checks.
                    await Task.Delay(1250, token);
                    GetAcknowledgeAndErrorCodeValue(currentOperationInfo.AckChAddr, currentOperationInfo.AckChBitAddr);
                }
            }
            catch (Exception ex)
            {
                // Any failure, including cancellation, cancels the shared source so that every
                // other loop started on the same token stops as well.
                ackCancellationTokenSource?.Cancel();
                logger.Log(ex, ex.Message, LogLevel.Error);
            }
        }

        /// <summary>
        /// Gets the gross weight count and display it.
        /// </summary>
        private async void GetGrossWeightValue()
        {
            try
            {
                ChannelModel grossWeightChannel;
                // Channel choice CH_1 reads the "CH0 gross weight" channel, and any other choice
                // reads "CH1 gross weight". Unlike the other lookups, this comparison is exact and
                // not lowercased.
                if (SelectedChannel == CalibrationChannel.CH_1) 
                {
                    grossWeightChannel = moduleChannels.SingleOrDefault(ch => ch.Channel.Name.DefaultText == "CH0 gross weight");
                }
                else
                {
                    grossWeightChannel = moduleChannels.SingleOrDefault(ch => ch.Channel.Name.DefaultText == "CH1 gross weight");
                }
                if (grossWeightChannel != null)
                {
                    // Reads the channel's Input memory and decodes its first four bytes as a
                    // little-endian-order Int32 on this platform, so the channel must be at least
                    // four bytes long. If no channel matches, GrossWeight keeps its last value.
                    GrossWeight = BitConverter.ToInt32(await onlineOperationsService.ReadMemoryServiceAsync(MemoryType.Input, grossWeightChannel.ChannelWordOffset, (short)grossWeightChannel.SizeoftheChannel), 0);
                }
            }
            catch (Exception ex)
            {
                logger.Log(ex, ex.Message, LogLevel.Error);
            }
        }

        /// <summary>
        /// Gets the Error code from the io data.
        /// </summary>
        /// <returns>The calibration process error code.</returns>
        private int GetForceCalibrationErrorFromIOData()
        {
            try
            {
                // If no error code channel exists, channel is null and the NullReferenceException
                // goes to the caller. OnClearClick then logs it and skips the rest of its clear
                // logic.
                var channel = moduleChannels.SingleOrDefault(ch => ch.Channel.Name.DefaultText.ToLower() == "calibration process error code");
                byte[] data = onlineOperationsService.ReadMemoryService(MemoryType.Input, channel.ChannelWordOffset, channel.SizeoftheChannel);
                // Only the first two bytes are used, so the result is between 0 and 65535.
                return Convert.ToInt32(BitConverter.ToUInt16(data, 0));
            }
            catch(Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Gets the Acknowledge from the io data structure and checks success of the operation and updates the flag respectively.
        /// It also displays the error message decoded from the error code.
        /// </summary>
        private void GetAcknowledgeAndErrorCodeValue(string channelname, string channelbitname)
        {
            try
            {
                bool[] channelDataBits = new bool[8];
                var channel = moduleChannels.SingleOrDefault(ch => ch.Channel.Name.DefaultText.ToLower().Equals(channelname.ToLower()));
                // This reads Input memory at the status channel's word offset, which holds the
                // acknowledgement bits reported by the header.
                byte[] data = onlineOperationsService.ReadMemoryService(MemoryType.Input, channel.ChannelWordOffset, channel.SizeoftheChannel);
                // FindIndex returns -1 when no bit has that name, for example the empty bit names
                // of method selection. Reading channelDataBits[-1] then throws, and the catch logs
                // it.
                var index = channel.ChannelBits.ToList().FindIndex(cb => cb.ChannelBit.DefaultText.ToLower().Equals(channelbitname.ToLower()));
                // Only the first byte of the status channel is decoded, so acknowledgement bits
                // beyond bit 7 cannot be seen. The index found above must be between 0 and 7.
                for (var i = 0; i < 8; i++)
                {
                    // Bit i of the first status byte goes into slot i. For example, a byte of 0x0A
                    // sets slots 1 and 3.
                    channelDataBits[i] = ((data[0] >> i) & 1) == 1;
                }
                uint errorCode = 0;
                var errorCodechannel = moduleChannels.SingleOrDefault(ch => ch.Channel.Name.DefaultText.ToLower() == "calibration process error code");
                byte[] readerrorcodedata = onlineOperationsService.ReadMemoryService(MemoryType.Input, errorCodechannel.ChannelWordOffset, errorCodechannel.SizeoftheChannel);
                errorCode = BitConverter.ToUInt16(readerrorcodedata, 0);
                // The message is refreshed on every poll from the code's table entry, so it
                // follows the device while polling continues.
                ErrorMessage = calibrationError.SingleOrDefault(err => err.Value == errorCode).Text.text;
                // Channel selection counts as successful as soon as one poll completes, whatever
                // the acknowledgement bit or error code. It enables Next, Clear and Exit and skips
                // the checks below.
                if(currentOperationInfo.Operation.Equals("select channel"))
                {
                    Status = Properties.Resources.SuccessStatus;
                    IsNextButtonEnabled = true;
                    IsClearButtonEnabled = true;
                    IsExitButtonEnabled = true;
                    return;
                }

                // Status reflects only the acknowledgement bit. A device error code shows only in
                // ErrorMessage, but it still blocks Next below.
                if(channelDataBits[index] == true)
                {
                    Status = Properties.Resources.SuccessStatus;
                }
                else
                {
                    Status = Properties.Resources.ErrorStatus;
                }

                // Next needs the acknowledgement bit and error code 0, and it is only turned on
                // before step 6. At step 6, a successful save leaves Next as the save command set
                // it, which is disabled.
                if (channelDataBits[index] == true && errorCode == 0)
                {
                    if (StepCount < 6)
                    {
                        if (selectedCalibrationMethod == CalibrationMethod.ThreePoint && StepCount == 5)
                        {
                            // At step 5 with three-point calibration, both bits 3 and 4 of the
                            // status byte must be set. For example, a byte of 0x18 enables Next,
                            // while 0x08 keeps it disabled even though that step's own bit may be
                            // set.
                            IsNextButtonEnabled = (channelDataBits[3] == true && channelDataBits[4] == true) ? true : false;
                        }                        
                        else
                        {
                            IsNextButtonEnabled = true;
                        }
                    }
                }
                else
                {
                    IsNextButtonEnabled = false;
                }
                // Every poll that gets this far enables Clear, whether or not the operation
                // succeeded.
                IsClearButtonEnabled = true;
            }
            catch(Exception ex)
            {
                logger.Log(ex, ex.Message, LogLevel.Error);
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Updates the calibration setting collection while language change.
        /// </summary>
        private void UpdateCalibrationSettingCollection(string obj)
        {
            // Clearing first is needed because InitiateCalibrationSettings fills only an empty
            // collection, so this refill picks up the current language's texts.
            // SetCalibrationSteps also puts the wizard back on step 1 with the two-point method
            // and CH_1, without writing anything to the device.
            CalibrationSettings.Clear();
            InitiateCalibrationSettings();
            SetCalibrationSteps();
        }

        /// <summary>
        /// Populates the collection with default value and event.
        /// </summary>
        private void InitiateCalibrationSettings()
        {
            // Filling only when empty keeps repeated calls from adding the six settings twice. The
            // numbers 1 to 6 are passed to each UserCalibrationSetting as the first constructor
            // argument.
            if (calibrationSettings != null && calibrationSettings.Count <= 0)
            {
                CalibrationSettings.Add(new UserCalibrationSetting(1, Properties.Resources.LoadcellRatedCapacity, string.Empty, string.Empty));
                CalibrationSettings.Add(new UserCalibrationSetting(2, Properties.Resources.LoadcellRatedCapacity, string.Empty, string.Empty));
                CalibrationSettings.Add(new UserCalibrationSetting(3, Properties.Resources.NumberOfLoadcellsInConnection, string.Empty, string.Empty));
                CalibrationSettings.Add(new UserCalibrationSetting(4, Properties.Resources.LoadcellMaximumWeighingCapacity, string.Empty, string.Empty));
                CalibrationSettings.Add(new UserCalibrationSetting(5, Properties.Resources.MinimumDivision, string.Empty, string.Empty));
                CalibrationSettings.Add(new UserCalibrationSetting(6, Properties.Resources.DecimalPointPosition, string.Empty, string.Empty));
            }
        }

        /// <summary>
        /// Populates the calibration steps.
        /// </summary>
        public void SetCalibrationSteps()
        {
            // CalibrationSteps builds a new collection on every read, so CurrentStep is a fresh
            // object rather than an item of a shared list. Setting the method refreshes the
            // section visibilities and the method name, and setting the channel refreshes the
            // Select channel button.
            StepCount = 1;
            CurrentStep = CalibrationSteps[0];
            SelectedCalibrationMethod = CalibrationMethod.TwoPoint;
            SelectedChannel = CalibrationChannel.CH_1;
        }

        /// <summary>
        /// Stops the polling task on online mode deactivation.
        /// </summary>
        private void OnOnlineModeDeactivated(string m)
        {
            try
            {
                // Reuses the full exit reset, which also clears the forced weights and control
                // channel on the header if an operation had been started.
                ExecuteExitCalibration();
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Clears the force value from the io data structure.
        /// </summary>
        /// <param name="channel">Channel whose force values are cleared.</param>
        public void ClearForceValue(ChannelModel channel)
        {
            // Resets only the in-memory force state of the channel and its bits; nothing is sent
            // to the header. The channel must have a non-null ChannelBits array.
            try
            {
                foreach (var channelBit in channel.ChannelBits)
                {
                    channelBit.ForcedValue = null;
                    channelBit.ReferenceForceOption = "No Force";
                    channelBit.SelectedForceOption = "No Force";
                    channelBit.ForceValueState = WriteValueState.Normal;
                    channelBit.ForceValueDetectedOnHeader = false;
                }
                channel.ForcedValue = null;
                channel.ForceValueState = WriteValueState.Normal;
                channel.ForceValueDetectedOnHeader = false;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// On clear button click, clear the force value an go to current step.
        /// </summary>
        private void OnClearClick()
        {
            try
            {
                // Polling is stopped before anything is reset, so a late poll cannot overwrite
                // Status or re-enable buttons for the operation being cleared.
                ackCancellationTokenSource?.Cancel();
                ackCancellationTokenSource?.Dispose();
                ackCancellationTokenSource = null;
                Status = string.Empty;
                ErrorMessage = string.Empty;

                // Method selection wrote nothing to the device, so clearing it only puts the
                // choice back to two-point and disables Clear and Next.
                if (currentOperationInfo.Operation.Equals("select calibration method"))
                {
                    IsClearButtonEnabled = false;
                    SelectedCalibrationMethod = CalibrationMethod.TwoPoint;
                    IsNextButtonEnabled = false;
                    return;
                }

                int iErrorCode = 0;
                iErrorCode = GetForceCalibrationErrorFromIOData();
                // Error codes 1 to 6 end the whole calibration. For example, code 6, channel
                // changed in calibration mode, triggers ExecuteExitCalibration. Code 0 or a code
                // above 6 clears only the current step's forced bit.
                if (iErrorCode > 0 && iErrorCode <= 6)
                {
                    ExecuteExitCalibration();
                }
                else
                {
                    if (selectedCalibrationMethod == CalibrationMethod.ThreePoint)
                    {
                        // With three-point calibration, clearing either span step clears both span
                        // bits. The method clears the current one, switches currentOperationInfo
                        // to the other span operation, and clears that too. For example, starting
                        // at "calibrate span 1" leaves currentOperationInfo on "calibrate span 2".
                        if (currentOperationInfo.Operation == "calibrate span 1" || currentOperationInfo.Operation == "calibrate span 2")
                        {
                            ClearChannelAndChannelBitData();

                            if (currentOperationInfo.Operation == "calibrate span 1")
                            {
                                currentOperationInfo = calibrationStepInfo.SingleOrDefault(op => op.Operation == "calibrate span 2");
                            }
                            else
                            {
                                currentOperationInfo = calibrationStepInfo.SingleOrDefault(op => op.Operation == "calibrate span 1");
                            }
                            ClearChannelAndChannelBitData();
                        }
                        else
                        {
                            ClearChannelAndChannelBitData();
                        }
                    }
                    else
                    {
                        ClearChannelAndChannelBitData();
                    }

                    // After clearing channel selection, the channel choice goes back to CH_1 with
                    // no confirmed channel, so the user can choose again, and Exit is disabled.
                    if (currentOperationInfo.Operation == "select channel")
                    {
                        SelectedChannel = CalibrationChannel.CH_1;
                        PreviousSelectedChannel = CalibrationChannel.NONE;
                        IsSelectChannelButtonEnabled = true;
                        IsExitButtonEnabled = false;
                    }

                    // Clearing zero also writes 0 to the zero weight channel. Clearing either span
                    // writes 0 to both span weight channels, matching the clearing of both span
                    // bits above.
                    if (currentOperationInfo.Operation == "calibrate zero")
                    {
                        ForceCalibrationValueToIOData("standard weight value for zero calibration", null, 0);
                        ZeroWeight = 0;
                    }
                    else if (currentOperationInfo.Operation == "calibrate span 1" || currentOperationInfo.Operation == "calibrate span 2")
                    {
                        ForceCalibrationValueToIOData("standard weight value for span 1 calibration", null, 0);
                        ForceCalibrationValueToIOData("standard weight value for span 2 calibration", null, 0);
                        Span1Weight = 0;
                        Span2Weight = 0;
                    }
                }           
                // Reached after a step clear, a full exit or a cleared error, so Clear and Next
                // end up disabled in each of these cases.
                IsClearButtonEnabled = false;
                IsNextButtonEnabled = false;                
            }
            catch(Exception ex)
            {
                logger.Log(ex, ex.Message, LogLevel.Error);
            }
        }

        /// <summary>
        /// Clears the data from the control channel and its channel bit.
        /// </summary>
        private void ClearChannelAndChannelBitData()
        {
            try
            {
                // Uses the control channel and bit named by currentOperationInfo. If the control
                // channel does not exist, channel is null and the next line throws before the null
                // check below.
                var channel = moduleChannels.SingleOrDefault(ch => ch.Channel.Name.DefaultText.ToLower() == currentOperationInfo.ForceToChAddr);
                var channelBit = channel.ChannelBits.SingleOrDefault(cb => cb.ChannelBit.DefaultText.ToLower() == currentOperationInfo.ForceToChBitAddr);
                if (channelBit != null)
                {
                    channelBit.SelectedForceOption = "No Force";
                    channelBit.ReferenceForceOption = "No Force";
                    channelBit.ForceValueState = WriteValueState.Normal;
                }
                if (channel != null)
                {
                    // Pulses the last bit of the control channel. The method sets it to "Force to
                    // TRUE" and writes the whole channel value, waits 500 ms, then sets it to "No
                    // Force" and writes again. The wait blocks the calling thread, which is the UI
                    // thread when reached from the Clear command.
                    channel.ChannelBits[channel.ChannelBits.Length - 1].SelectedForceOption = "Force to TRUE";
                    channel.ChannelBits[channel.ChannelBits.Length - 1].ReferenceForceOption = "Force to TRUE";
                    channel.ChannelBits[channel.ChannelBits.Length - 1].ForceValueState = WriteValueState.WriteSuccess;
                    ForceCalibrationValueToIOData(currentOperationInfo.ForceToChAddr, null, Convert.ToDouble(channel.ForcedValue));
                    Thread.Sleep(500);
                    channel.ChannelBits[channel.ChannelBits.Length - 1].SelectedForceOption = "No Force";
                    channel.ChannelBits[channel.ChannelBits.Length - 1].ReferenceForceOption = "No Force";
                    channel.ChannelBits[channel.ChannelBits.Length - 1].ForceValueState = WriteValueState.Normal;
                    ForceCalibrationValueToIOData(currentOperationInfo.ForceToChAddr, null, Convert.ToDouble(channel.ForcedValue));
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// On nect button click is forces data on the channel and go to next step.
        /// </summary>
        private void OnNextClick()
        {
            try
            {
                // The old operation's polling stops before the step changes, so its
                // acknowledgement cannot enable Next on the new step.
                ackCancellationTokenSource?.Cancel();
                ackCancellationTokenSource?.Dispose();
                ackCancellationTokenSource = null;

                // CalibrationSteps has six entries, so nothing moves past step 6.
                if (StepCount >= CalibrationSteps.Count)
                    return;

                // Each branch raises StepCount by one and shows CalibrationSteps[old StepCount],
                // which is the next step because the list is zero-based. For example, StepCount 3
                // becomes 4 and shows CalibrationSteps[3], the zero calibration step.
                if (this.StepCount == 1)
                {
                    StepCount += 1;
                    CurrentStep = CalibrationSteps[1];
                }
                else if (this.StepCount == 2)
                {
                    StepCount += 1;
                    CurrentStep = CalibrationSteps[2];
                }
                else if (this.StepCount == 3)
                {
                    StepCount += 1;
                    CurrentStep = CalibrationSteps[3];
                    // Gross weight polling starts on entering step 4. A new source replaces the
                    // field each time this branch runs.
                    grossWeightCancellationTokenSource = new CancellationTokenSource();
                    Task.Run(() => GetGrossWeightValueAsync(grossWeightCancellationTokenSource.Token));
                }
                else if (this.StepCount == 4)
                {
                    StepCount += 1;
                    CurrentStep = CalibrationSteps[4];
                }
                else if (this.StepCount == 5)
                {
                    // Leaving step 5 stops gross weight polling, so the save step reads no
                    // weights.
                    grossWeightCancellationTokenSource?.Cancel();
                    grossWeightCancellationTokenSource?.Dispose();
                    grossWeightCancellationTokenSource = null;
                    StepCount += 1;
                    CurrentStep = CalibrationSteps[5];
                }          
                // Every new step starts with Next and Clear disabled and empty Status and
                // ErrorMessage texts. They are enabled again by the polling result of that step's
                // operation.
                IsNextButtonEnabled = false;
                Status = string.Empty;
                ErrorMessage = string.Empty;
                IsClearButtonEnabled = false;
                
            }
            catch (Exception ex)
            {
                logger.Log(ex, ex.Message, LogLevel.Error);
            }
        }

        /// <summary>
        /// Stops ack polling task
        /// </summary>
        private async Task StopAckPollingAsync()
        {
            if (ackCancellationTokenSource == null)
                return;

            ackCancellationTokenSource.Cancel();

            try
            {
                await ackPollingTask;
            }
            catch (OperationCanceledException)
            {
                // expected
            }

            ackCancellationTokenSource.Dispose();
            ackCancellationTokenSource = null;
            ackPollingTask = null;
        }

        /// <summary>
        /// Asks confirmation for close operation and closes the window.
        /// </summary>
        private void ConfirmAndExit()
        {
            // The dialog result is cast from a nullable bool, so a null result would throw. Only a
            // Yes answer runs the exit reset.
            if ((bool)customDialogService.ShowMessageBox(Properties.Resources.DoYouWantToExitCalibrationProcess, Properties.Resources.Calibration,
                MIOMessageBoxButtons.YesNo, false))
            {
                ExecuteExitCalibration();
            }
        }

        /// <summary>
        /// Clears the forced data and reset the variables.
        /// </summary>
        private void ExecuteExitCalibration()
        {
            try
            {
                // Both loops are cancelled first, so neither can update the UI or read the device
                // while the reset below runs.
                ackCancellationTokenSource?.Cancel();
                ackCancellationTokenSource?.Dispose();
                ackCancellationTokenSource = null;
                grossWeightCancellationTokenSource?.Cancel();
                grossWeightCancellationTokenSource?.Dispose();
                grossWeightCancellationTokenSource = null;

                // Without a started operation, nothing was forced, so only the loops are stopped.
                if (currentOperationInfo != null)
                {
                    CurrentStep = CalibrationSteps[0];
                    StepCount = 1;
                    // SelectedChannel is set while the old PreviousSelectedChannel is still in
                    // place, and the select button is then explicitly enabled, so the final button
                    // state does not depend on that comparison.
                    SelectedChannel = CalibrationChannel.CH_1;
                    PreviousSelectedChannel = CalibrationChannel.NONE;
                    IsSelectChannelButtonEnabled = true;
                    Span1Weight = 0;
                    Span2Weight = 0;
                    ZeroWeight = 0;
                    IsNextButtonEnabled = false;
                    IsExitButtonEnabled = false;
                    IsClearButtonEnabled = false;
                    SelectedCalibrationMethod = CalibrationMethod.TwoPoint;
                    Status = string.Empty;
                    ErrorMessage = string.Empty;
                    // Writes 128 as the whole value of the current operation's control channel,
                    // waits 250 ms, then clears the forces on the three weight channels and on
                    // "calibration control" through the isExit path. Both waits block the calling
                    // thread.
                    ForceCalibrationValueToIOData(currentOperationInfo.ForceToChAddr, null, 128);
                    Thread.Sleep(250);
                    ForceCalibrationValueToIOData("standard weight value for zero calibration", null, 0, true);
                    ForceCalibrationValueToIOData("standard weight value for span 1 calibration", null, 0, true);
                    ForceCalibrationValueToIOData("standard weight value for span 2 calibration", null, 0, true);
                    ForceCalibrationValueToIOData("calibration control", null, 0, true);
                    Thread.Sleep(250);
                }
            }
            catch (Exception ex)
            {
                logger.Log(ex, ex.Message, LogLevel.Error);
            }
        }

        #region ExecuteCommand

        /// <summary>
        /// This method has functionality to execute on selecting channel
        /// </summary>
        private void ExecuteChannelSelected()
        {
            try
            {
                // CH_1 is sent as 0 and any other channel as 1.
                PerformCalibrationOperation("select channel", selectedChannel == CalibrationChannel.CH_1 ? 0 : 1);
                // Recording the confirmed channel lets the SelectedChannel setter disable the
                // Select channel button until a different channel is picked.
                this.previousSelectedChannel = this.selectedChannel;
                IsSelectChannelButtonEnabled = false;
            }
            catch (Exception ex)
            {
                IsNextButtonEnabled = false;
                IsExitButtonEnabled = false;
                logger.Log(ex, ex.Message, LogLevel.Error);
            }
        }

        /// <summary>
        /// This method has functionality to execute to enter into calibration mode
        /// </summary>
        private void ExecuteSwitchToCalibrationMode()
        {
            try
            {
                // Forces 1 onto the "enter calibration mode" bit of the control channel. The
                // polling loop then watches its acknowledgement bit.
                PerformCalibrationOperation("enter calibration mode", 1);
            }
            catch (Exception ex)
            {
                IsNextButtonEnabled = false;
                logger.Log(ex, ex.Message, LogLevel.Error);
            }
        }

        /// <summary>
        /// This method has functionality to execute to select calibration method
        /// </summary>
        private void ExecuteSelectCalibrationMethod()
        {
            try
            {
                // Nothing is written to the device here, so success is reported at once and Next
                // and Clear are enabled without polling.
                PerformCalibrationOperation("select calibration method", 0);
                Status = Properties.Resources.SuccessStatus;
                ErrorMessage = Properties.Resources.NoError;
                IsNextButtonEnabled = true;
                IsClearButtonEnabled = true;
            }
            catch (Exception ex)
            {
                logger.Log(ex, ex.Message, LogLevel.Error);
            }
        }

        /// <summary>
        /// This method has functionality to execute to zero calibration, force standad weight.
        /// </summary>
        private async void ExecuteCalibrateSpanZero()
        {
            try
            {
                // The zero weight is forced first and the trigger bit one second later, so the
                // header holds the weight before the zero command arrives. The wait uses await and
                // does not block the UI thread.
                ForceCalibrationValueToIOData("standard weight value for zero calibration", null, ZeroWeight);
                await Task.Delay(1000);
                PerformCalibrationOperation("calibrate zero", 1);
            }
            catch (Exception ex)
            {
                logger.Log(ex, ex.Message, LogLevel.Error);
                IsNextButtonEnabled = false;
            }
        }

        /// <summary>
        /// This method has functionality to execute to Calibrate span 1
        /// </summary>
        private async void ExecuteCalibrateSpan1()
        {
            try
            {
                IsNextButtonEnabled = false;
                // Same order as zero calibration: the span 1 weight first, then the trigger after
                // 500 ms. Next is disabled up front so it cannot be used while the new result is
                // pending.
                ForceCalibrationValueToIOData("standard weight value for span 1 calibration", null, Span1Weight);
                await Task.Delay(500);
                PerformCalibrationOperation("calibrate span 1", 1);
            }
            catch (Exception ex)
            {
                IsNextButtonEnabled = false;
                logger.Log(ex, ex.Message, LogLevel.Error);
            }
        }

        /// <summary>
        /// This method has functionality to execute to calibrate span 2.
        /// </summary>
        private async void ExecuteCalibrateSpan2()
        {
            try
            {
                IsNextButtonEnabled = false;
                // Forces the span 2 weight, waits 1000 ms, then sets the span 2 trigger bit.
                ForceCalibrationValueToIOData("standard weight value for span 2 calibration", null, Span2Weight);
                await Task.Delay(1000);
                PerformCalibrationOperation("calibrate span 2", 1);
            }
            catch (Exception ex)
            {
                IsNextButtonEnabled = false;
                logger.Log(ex, ex.Message, LogLevel.Error);
            }
        }

        /// <summary>
        /// This method has functionality to execute to calibrate span without weight
        /// </summary>
        private void ExecuteCalibrateSpanWithoutWeight()
        {
            // No weight is forced for this method; only the trigger bit is set. With no try block
            // here, an exception from PerformCalibrationOperation goes back to the command's
            // caller.
            IsNextButtonEnabled = false;
            PerformCalibrationOperation("calibrate span without weight", 1);
        }

        /// <summary>
        /// This method has functionality to execute to Save calibration values
        /// </summary>
        private void ExecuteSaveCalibrationValues()
        {
            try
            {
                IsNextButtonEnabled = false;
                // Forces 1 onto the save bit. Because StepCount is 6 here, a successful
                // acknowledgement updates Status and Clear but does not enable Next.
                PerformCalibrationOperation("save calibration", 1);
            }
            catch (Exception ex)
            {
                logger.Log(ex, ex.Message, LogLevel.Error);
            }
        }
        #endregion
        #endregion

        #region Properties
        /// <summary>
        /// This properpty has functionality get and set the command
        /// </summary>        
        public ICommand ClearCommand { get; private set; }

        /// <summary>
        /// This properpty has functionality get and set the command
        /// </summary> 
        public ICommand NextCommand { get; private set; }

        /// <summary>
        /// This properpty has functionality get and set the command
        /// </summary>
        public ICommand SelectChannelCommand { get; private set; }

        /// <summary>
        /// This properpty has functionality get and set the command
        /// </summary>
        public ICommand SwitchToCalibrationModeCommand { get; private set; }

        /// <summary>
        /// This properpty has functionality get and set the command
        /// </summary>
        public ICommand CalibrateZeroCommand { get; private set; }

        /// <summary>
        /// This properpty has functionality get and set the command
        /// </summary>
        public ICommand CalibrateSpan1Command { get; private set; }

        /// <summary>
        /// This properpty has functionality get and set the command
        /// </summary>
        public ICommand CalibrateSpan2Command { get; private set; }

        /// <summary>
        /// This properpty has functionality get and set the command
        /// </summary>
        public ICommand SaveCalibrationValuesCommand { get; private set; }

        /// <summary>
        /// This properpty has functionality get and set the command
        /// </summary>
        public ICommand ExitCalibrationCommand { get; private set; }

        /// <summary>
        /// This properpty has functionality get and set the command
        /// </summary>
        public ICommand CalibrateSpanWithoutWeightCommand { get; private set; }

        /// <summary>
        /// This properpty has functionality get and set the command
        /// </summary>
        public ICommand SelectCalibrationMethodCommand { get; private set; }

        /// <summary>
        /// This properpty has functionality get and set the current user calibration step
        /// </summary>
        public UserCalibrationStep CurrentStep
        {
            get
            {
                return currentStep;
            }
            set
            {
                // Set by OnNextClick, SetCalibrationSteps and ExecuteExitCalibration, and set to
                // null by Dispose.
                currentStep = value;
                RaisePropertyChanged("CurrentStep");
            }
        }

        /// <summary>
        /// This properpty has functionality get and set the flag to store calibration status
        /// </summary>
        public bool IsCalibrationAllowed 
        {
            get
            {
                return isCalibrationAllowed;
            }
            set
            {
                // Set by the online, write-enable and selection handlers according to whether the
                // header is online with output test mode enabled.
                isCalibrationAllowed = value;
                RaisePropertyChanged("IsCalibrationAllowed");
            }
        }

        /// <summary>
        /// This properpty has functionality get and set the user selected channel name.
        /// </summary>
        public string SelectedCalibrationChannelName
        {
            get
            {
                return selectedCalibrationChannelName;
            }
            set
            {
                selectedCalibrationChannelName = value;
                RaisePropertyChanged("SelectedCalibrationChannelName");
            }
        }

        /// <summary>
        /// This properpty has functionality get and set the user selected calibration method name.
        /// </summary>
        public string SelectedCalibrationMethodName
        {
            get
            {
                return selectedCalibrationMethodName;
            }
            set
            {
                selectedCalibrationMethodName = value;
                RaisePropertyChanged("SelectedCalibrationMethodName");
            }
        }

        /// <summary>
        /// This properpty has functionality get and set the gross weight
        /// </summary>
        public int GrossWeight
        {
            get
            {
                return grossWeight;
            }
            set
            {
                grossWeight = value;
                RaisePropertyChanged("GrossWeight");
            }
        }

        /// <summary>
        /// This properpty has functionality get and set header value for setting output test mode
        /// </summary>
        public string HeaderForSelectChannel
        {
            get
            {
                return headerForSelectChannel;
            }
            set
            {
                headerForSelectChannel = value;
                RaisePropertyChanged("HeaderForSelectChannel");
            }
        }

        /// <summary>
        /// This properpty has functionality get the calibration steps
        /// </summary>
        public ObservableCollection<UserCalibrationStep> CalibrationSteps
        {
            get
            {
                // A new collection with new step objects is built on every read, with texts taken
                // from the current resources. Indexes 0 to 5 hold steps 1 to 6, and OnNextClick
                // depends on that order.
                var collection = new ObservableCollection<UserCalibrationStep>();
                collection.Add(new UserCalibrationStep(1, Properties.Resources.SelectChannel, true, string.Empty, Properties.Resources.ConfirmLoadcellConfigurationandClickToConfirm));
                collection.Add(new UserCalibrationStep(2, Properties.Resources.SwitchToCalibrationMode, false, Properties.Resources.ClickCalibrationModeToSwitchToCalibration, string.Empty));
                collection.Add(new UserCalibrationStep(3, Properties.Resources.SelectCalibrationMethod, false, string.Empty, Properties.Resources.SelectCalibrationMode));
                collection.Add(new UserCalibrationStep(4, Properties.Resources.ZeroCalibration, false, Properties.Resources.MakeSureScaleIsEmpty, Properties.Resources.ClickNextToProceed));
                collection.Add(new UserCalibrationStep(5, Properties.Resources.SpanCalibration, false, string.Empty, string.Empty));
                collection.Add(new UserCalibrationStep(6, Properties.Resources.SaveCalibrationValues, false, Properties.Resources.ClickSaveButtonToSaveCalibrationValues, string.Empty));
                return collection;
            }
        }

        /// <summary>
        /// This properpty has functionality get and set the selected calibration method
        /// </summary>
        public CalibrationMethod SelectedCalibrationMethod
        {
            get
            {
                return selectedCalibrationMethod;
            }
            set
            {
                selectedCalibrationMethod = value;
                // Three-point shows both the two-point and three-point sections, two-point shows
                // only its own section, and without-weight shows only its own section. A value
                // outside these three cases keeps the visibilities and the previous method text.
                switch(SelectedCalibrationMethod)
                {
                    case CalibrationMethod.TwoPoint:
                        selectedMethod = Properties.Resources.CalibrationWithStandardWeightTwoPoint;
                        TwoPointCalibrationVisibility = Visibility.Visible;
                        ThreePointCalibrationVisibility = Visibility.Hidden;
                        CalibrationWithoutWeightVisibility = Visibility.Hidden;
                        break;
                    case CalibrationMethod.ThreePoint:
                        selectedMethod = Properties.Resources.CalibrationWithStandardWeightThreePoint;
                        TwoPointCalibrationVisibility = Visibility.Visible;
                        ThreePointCalibrationVisibility = Visibility.Visible;
                        CalibrationWithoutWeightVisibility = Visibility.Hidden;
                        break;
                    case CalibrationMethod.WithoutWeight:
                        selectedMethod = Properties.Resources.CalibrationWithoutWeight;
                        TwoPointCalibrationVisibility = Visibility.Hidden;
                        ThreePointCalibrationVisibility = Visibility.Hidden;
                        CalibrationWithoutWeightVisibility = Visibility.Visible;
                        break;
                }
                // The method name is rebuilt on every set, using the text chosen above.
                SelectedCalibrationMethodName = string.Format(Properties.Resources.SelectedCalibrationMethodName, selectedMethod);
                RaisePropertyChanged("SelectedCalibrationMethod");
            }
        }

        /// <summary>
        /// This properpty has functionality get and set the visibility for two point calibration.
        /// </summary>
        public Visibility TwoPointCalibrationVisibility
        {
            get
            {
                return twoPointCalibrationVisibility;
            }
            set
            {
                twoPointCalibrationVisibility = value;
                RaisePropertyChanged("TwoPointCalibrationVisibility");
            }
        }

        /// <summary>
        /// This properpty has functionality get and set the visibility of three point calibration.
        /// </summary>
        public Visibility ThreePointCalibrationVisibility
        {
            get
            {
                return threePointCalibrationVisibility;
            }
            set
            {
                threePointCalibrationVisibility = value;
                RaisePropertyChanged("ThreePointCalibrationVisibility");
            }
        }

        /// <summary>
        /// This properpty has functionality get and set visibility of calibration without weight.
        /// </summary>
        public Visibility CalibrationWithoutWeightVisibility
        {
            get
            {
                return calibrationWithoutWeightVisibility;
            }
            set
            {
                calibrationWithoutWeightVisibility = value;
                RaisePropertyChanged("CalibrationWithoutWeightVisibility");
            }
        }

        /// <summary>
        /// This properpty has functionality get and set visibility of select channel header
        /// </summary>
        public Visibility SelectChannelHeaderVisibility
        {
            get
            {
                return selectChannelHeaderVisibility;
            }
            set
            {
                selectChannelHeaderVisibility = value;
                RaisePropertyChanged("SelectChannelHeaderVisibility");
            }
        }

        /// <summary>
        /// This properpty has functionality get the selected calibration channel
        /// </summary>
        public CalibrationChannel SelectedChannel
        {
            get
            {
                return selectedChannel;
            }
            set
            {
                // The comparison uses the new value before it is stored. For example, with CH_1
                // confirmed, picking CH_2 enables Select channel and picking CH_1 again disables
                // it.
                if(PreviousSelectedChannel != value)
                {
                    IsSelectChannelButtonEnabled = true;
                }
                else
                {
                    IsSelectChannelButtonEnabled = false;
                }
                selectedChannel = value;
                RaisePropertyChanged("SelectedChannel");
            }
        }


        /// <summary>
        /// This properpty has functionality get the previously selected calibration channel
        /// </summary>
        public CalibrationChannel PreviousSelectedChannel
        {
            get
            {
                return previousSelectedChannel;
            }
            set
            {
                previousSelectedChannel = value;
                RaisePropertyChanged("PreviousSelectedChannel");
            }
        }

        /// <summary>
        /// This properpty has functionality get and set the user calibration step count
        /// </summary>
        public int StepCount
        {
            get
            {
                return stepCount;
            }
            set
            {
                // The three-point check in GetAcknowledgeAndErrorCodeValue and the Next guard in
                // OnNextClick both read this property.
                stepCount = value;
                RaisePropertyChanged("StepCount");
            }
        }

        /// <summary>
        /// This properpty has functionality get and set the user calibration settings
        /// </summary>
        public ObservableCollection<UserCalibrationSetting> CalibrationSettings
        {
            get
            {
                return calibrationSettings;
            }
            set
            {
                calibrationSettings = value;
                RaisePropertyChanged("CalibrationSettings");
            }
        }

        /// <summary>
        /// This properpty has functionality get and set the flag to enable and disable the clear button.
        /// </summary>
        public bool IsClearButtonEnabled
        {
            get
            {
                return isClearButtonEnabled;
            }
            set
            {
                isClearButtonEnabled = value;
                RaisePropertyChanged("IsClearButtonEnabled");
            }
        }

        /// <summary>
        /// This properpty has functionality get and set the flag to enable and disable the next button.
        /// </summary>
        public bool IsNextButtonEnabled
        {
            get
            {
                return isNextButtonEnabled;
            }
            set
            {
                isNextButtonEnabled = value;
                RaisePropertyChanged("IsNextButtonEnabled");
            }
        }

        /// <summary>
        /// This property has functionality get and set the flag to enable and disable the select channle button
        /// </summary>
        public bool IsSelectChannelButtonEnabled
        {
            get
            {
                return isSelectChannelButtonEnabled;
            }
            set
            {
                isSelectChannelButtonEnabled = value;
                RaisePropertyChanged("IsSelectChannelButtonEnabled");
            }
        }

        /// <summary>
        /// This properpty has functionality get and set the flag to enable and disable the exit button.
        /// </summary>
        public bool IsExitButtonEnabled
        {
            get
            {
                return isExitButtonEnabled;
            }
            set
            {
                isExitButtonEnabled = value;
                RaisePropertyChanged("IsExitButtonEnabled");
            }
        }

        /// <summary>
        /// This properpty has functionality get and set the flag to store whether the read service was successful.
        /// </summary>
        public bool IsReadServiceSuccessful
        {
            get
            {
                return isReadServiceSuccessful;
            }
            set
            {
                isReadServiceSuccessful = value;
                RaisePropertyChanged("IsReadServiceSuccessful");
            }
        }

 
        /// <summary>
        /// This properpty has functionality get and set status of api call
        /// </summary>
        public string Status
        {
            get
            {
                return status;
            }
            set
            {
                // Set to the success or error resource text by the polling result, and emptied by
                // Next, Clear and Exit.
                status = value;
                RaisePropertyChanged("Status");
            }
        }

        /// <summary>
        /// This properpty has functionality get and set the error message
        /// </summary>
        public string ErrorMessage
        {
            get
            {
                return errorMessage;
            }
            set
            {
                // Holds the error table text for the last polled code, or the no-error text after
                // method selection.
                errorMessage = value;
                RaisePropertyChanged("ErrorMessage");
            }
        }

        /// <summary>
        /// This properpty has functionality get and set the Span1 weight
        /// </summary>
        public uint Span1Weight
        {
            get
            {
                return span1Weight;
            }
            set
            {
                // Read as the span 1 value by ExecuteCalibrateSpan1, and set back to 0 by span
                // clearing and by exit.
                span1Weight = value;
                RaisePropertyChanged("Span1Weight");
            }
        }

        /// <summary>
        /// This properpty has functionality get and set the Span2 weight
        /// </summary>
        public uint Span2Weight
        {
            get
            {
                return span2Weight;
            }
            set
            {
                span2Weight = value;
                RaisePropertyChanged("Span2Weight");
            }
        }

        /// <summary>
        /// This properpty has functionality get and set the zero weight
        /// </summary>
        public uint ZeroWeight
        {
            get
            {
                return zeroWeight;
            }
            set
            {
                // Read by ExecuteCalibrateSpanZero, and set back to 0 when zero calibration is
                // cleared or the wizard exits.
                zeroWeight = value;
                RaisePropertyChanged("ZeroWeight");
            }
        }

        #endregion

        /// <summary>
        /// Releases the resources
        /// </summary>
        public void Dispose()
        {
            // Only sets CurrentStep to null, which also raises its change notification.
            CurrentStep = null;
        }
    }
}
