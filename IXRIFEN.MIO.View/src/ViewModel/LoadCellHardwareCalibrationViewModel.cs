/*
 * Drives a four-step wizard that calibrates a load cell through the device: switch the module into
 * calibration mode, record a zero point, record a span point, then save both points. Each step is
 * a command that calls the online operations service and checks the raw byte reply. Two zero
 * status bytes mean success, and any other status is looked up in the chosen module's error code
 * list; the outcome is written to the message log. StepCount and CurrentStep hold the wizard
 * position, while private flags record which device steps succeeded and drive the Next, Back and
 * Exit buttons. The zero and span counts returned by the device are kept in fields and sent back
 * unchanged when the values are saved.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using IXRIFEN.MIO.DataControl.Models;
using IXRIFEN.MIO.DataControl.Repositories;
using IXRIFEN.MIO.DataControl.Services;
using IXRIFEN.MIO.DataControlLogic.Models;
using IXRIFEN.MIO.Infrastructure;
using IXRIFEN.MIO.View.Properties;
using IXRIFEN.MIO.View.Services;
using IXRIFEN.MIO.View.TreeView;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace IXRIFEN.MIO.View.ViewModel
{
    /// <summary>
    /// Wizard state is held only in memory. Every reset (successful exit, project close,
    /// disconnection during deactivation) clears the flags, both weights and both counts together,
    /// so a later save sends only values recorded since the last reset, or zeros.
    /// </summary>
    public class LoadCellHardwareCalibrationViewModel : ViewModelBase
    {
        /// <summary>
        /// One-based wizard position from 1 to 4, normally changed through StepCount; OnNextClick
        /// also reads this field directly.
        /// </summary>
        private int stepCount;
        private UserCalibrationStep currentStep;
        private readonly IOnlineOperationsService onlineOperationsService;
        private readonly ProjectOrganiserViewModel projectOrganiserViewModel;
        private readonly ILogMessageRepository messageRepository;
        private readonly ILogger logger;
        private readonly IMessageDialogService messageDialogService;
        private readonly ICustomDialogService customDialogService;
        private readonly IOfflineOperationsService offlineOperationsService;
        /// <summary>
        /// Set only by a successful switch reply and cleared by every reset; it enables Next on
        /// step 1 and allows the exit request sent when online mode is deactivated.
        /// </summary>
        private bool switchToCalibModeSuccessful;
        /// <summary>
        /// Set by a successful zero reply and cleared by every reset; CanNextExecute checks it for
        /// step 2.
        /// </summary>
        private bool calibrateZeroDone;
        /// <summary>
        /// Set by a successful span reply and cleared by every reset; CanNextExecute checks it for
        /// step 3.
        /// </summary>
        private bool calibrateSpanDone;
        private uint zeroWeight;
        /// <summary>
        /// Raw count the device reports for the zero point, decoded from bytes 2 to 5 of its reply
        /// and passed back in the save request; reset to 0 with the wizard.
        /// </summary>
        private int zeroCal;
        /// <summary>
        /// Raw count for the span point, decoded the same way from the span reply and also sent
        /// with the save request.
        /// </summary>
        private int spanCal;
        private uint spanWeight;
        /// <summary>
        /// Display text of the selected unit, looked up during the switch step and used only in
        /// later success messages; before any switch it is null, and string.Format then shows no
        /// unit.
        /// </summary>
        private string weightUnit;
        /// <summary>
        /// Raw Value of the parameter named by Resources.Unit, parsed with Convert.ToInt32 to find
        /// the option with the matching Id.
        /// </summary>
        private string parameterUnit;
        private bool isNextButtonEnabled;
        private bool isBackButtonEnabled;
        private bool isExitButtonEnabled;
        /// <summary>
        /// Starts enabled; the NonModelDialogOpen message sets it from
        /// Constants.IsAddModuleDialogueOpen.
        /// </summary>
        private bool isLoadcellHardwareCalibrationTabEnabled = true;
        public LoadCellHardwareCalibrationViewModel(ProjectOrganiserViewModel projectOrganiserViewModel, ILogMessageRepository messageRepository
            , ILogger logger, IMessageDialogService messageDialogService, ICustomDialogService customDialogService, IOfflineOperationsService offlineOperationsService
            , IOnlineOperationsService onlineOperationsService)
        {
            // SetCalibrationSteps touches only StepCount and CurrentStep, not the services, so it
            // can run before they are assigned below; it puts the wizard on step 1.
            SetCalibrationSteps();
            InitializeCommand();
            this.messageDialogService = messageDialogService;
            this.onlineOperationsService = onlineOperationsService;
            this.projectOrganiserViewModel = projectOrganiserViewModel;
            this.messageRepository = messageRepository;
            this.logger = logger;
            this.customDialogService = customDialogService;
            this.offlineOperationsService = offlineOperationsService;
        }
        private void InitializeCommand()
        {
            NextCommand = new RelayCommand(OnNextClick);
            BackCommand = new RelayCommand(OnBackClick);
            ExitCalibrationCommand = new RelayCommand(ExecuteExitCalibration);
            SwitchToCalibrationModeCommand = new RelayCommand(ExecuteSwitchToCalibrationMode);
            CalibrateZeroCommand = new RelayCommand(ExecuteCalibrateZero);
            CalibrateSpanCommand = new RelayCommand(ExecuteCalibrateSpan, () => true);
            SaveCalibrationValuesCommand = new RelayCommand(ExecuteSaveCalibrationValues);
            // The async lambda adapts the Task-returning handler to the Action<string> the
            // messenger calls; the messenger does not await it, so the exit request can finish
            // after the message has been delivered.
            MessengerInstance.Register<string>(this, "OnlineModeDeactivated", async (m) => await OnOnlineModeDeactivatedAsync(m));
            // Closing a project resets the wizard locally without sending anything to the device.
            MessengerInstance.Register<NotificationMessageAction>(this, "ProjectClosed", ClearCalibrationSettings);
            Messenger.Default.Register<string>("ApplicationLanguageChange", SetCalibrationSteps);
            Messenger.Default.Register<string>(this, "NonModelDialogOpen", EnableDisableLoadcellHardwareCalibrationrTab);
        }

        private void EnableDisableLoadcellHardwareCalibrationrTab(string obj)
        {
            // The message payload is ignored; the tab is enabled exactly when the add-module
            // dialog flag is false.
            IsLoadcellHardwareCalibrationTabEnabled = Constants.IsAddModuleDialogueOpen == false;
        }

        /// <summary>
        /// Same reset as a successful exit: back to step 1, all three buttons off, all flags
        /// cleared, weights and counts zeroed.
        /// </summary>
        private void ClearCalibrationSettings(NotificationMessageAction obj)
        {
            StepCount = 1;
            CurrentStep = CalibrationSteps[0];
            IsExitButtonEnabled = false;
            IsNextButtonEnabled = false;
            IsBackButtonEnabled = false;
            switchToCalibModeSuccessful = false;
            calibrateSpanDone = false;
            calibrateZeroDone = false;
            ZeroWeight = 0;
            zeroCal = 0;
            spanCal = 0;
            SpanWeight = 0;
        }

        /// <summary>
        /// The optional parameter lets this serve both as a direct call and as a string message
        /// handler. Because CalibrationSteps builds its steps from Resources on each read,
        /// assigning CurrentStep here picks up the text of the current language.
        /// </summary>
        public void SetCalibrationSteps(string obj = "")
        {
            StepCount = 1;
            CurrentStep = CalibrationSteps[0];
        }
        /// <summary>
        /// Reacts to loss of online mode by asking the device to leave calibration mode, then
        /// resets the wizard either on a success reply or on the disconnect exception handled
        /// below.
        /// </summary>
        private async Task OnOnlineModeDeactivatedAsync(string m)
        {
            try
            {
                // An exit is sent once past step 1, or on step 1 after a successful switch.
                if (CanExitExecute())
                {
                    messageRepository.AddNewMessage(string.Format(Resources.CalibrationModeExitInitiated), MessageTypes.Normal);
                    try
                    {
                        // This is the same exit request as ExecuteExitCalibration, with slot 0,
                        // sent without a slot number from ChosenHeader.
                        var exitCalibrationResponse = await this.onlineOperationsService.ExecuteSwitchOrExitCalibrationModeServiceAsync((byte)CalibrationModeOperation.Exit, 0);
                        // A valid reply is exactly two status bytes; any other length, or null, is
                        // logged as an invalid response and leaves the wizard as it is.
                        if (exitCalibrationResponse != null && exitCalibrationResponse.Length == 2)
                        {
                            if (exitCalibrationResponse[0] == 0 && exitCalibrationResponse[1] == 0)
                            {
                                StepCount = 1;
                                CurrentStep = CalibrationSteps[0];
                                IsExitButtonEnabled = false;
                                IsNextButtonEnabled = false;
                                IsBackButtonEnabled = false;
                                messageRepository.AddNewMessage(string.Format(Resources.CalibrationModeExitSuccessful), MessageTypes.Normal);
                                switchToCalibModeSuccessful = false;
                                calibrateSpanDone = false;
                                calibrateZeroDone = false;
                                ZeroWeight = 0;
                                zeroCal = 0;
                                spanCal = 0;
                                SpanWeight = 0;
                            }
                            else
                            {
                                // If the status bytes match no entry, SingleOrDefault gives null
                                // and only the prefix is logged; two entries with the same code
                                // make SingleOrDefault throw, which reaches the catch below and is
                                // logged.
                                var error = projectOrganiserViewModel.ChosenHeader.Header.ErrorCodeList.SingleOrDefault(err => err.Value == BitConverter.ToInt16(exitCalibrationResponse, 0))?.Text;
                                this.messageRepository.AddNewMessage(string.Format(Resources.CalibrationModeExitErrorResponseReceived + error), MessageTypes.Error);

                            }
                        }
                        else
                        {
                            messageRepository.AddNewMessage(string.Format(Resources.CalibrationModeExitInvalidResponseReceived), MessageTypes.Error);

                        }
                    }
                    catch (Exception e)
                    {
                        // Only this exact exception message is handled as an exit. The wizard is
                        // then reset and logged as a successful exit, and any other exception is
                        // logged as a communication error.
                        if (e.Message.Equals("Device is disconnected."))
                        {
                            StepCount = 1;
                            CurrentStep = CalibrationSteps[0];
                            IsExitButtonEnabled = false;
                            IsNextButtonEnabled = false;
                            IsBackButtonEnabled = false;
                            messageRepository.AddNewMessage(string.Format(Resources.CalibrationModeExitSuccessful), MessageTypes.Normal);
                            switchToCalibModeSuccessful = false;
                            calibrateSpanDone = false;
                            calibrateZeroDone = false;
                            ZeroWeight = 0;
                            zeroCal = 0;
                            spanCal = 0;
                            SpanWeight = 0;
                        }
                        else
                        {
                            messageRepository.AddNewMessage(string.Format(Resources.CalibrationModeExitCommunicationErrorOccurred), MessageTypes.Error);
                            logger.Log(e, e.Message, LogLevel.Error);
                        }
                    }
                }
            }
            catch (Exception)
            {
                // The outer catch only rethrows, so an exception raised outside the inner try,
                // such as from the first log call, propagates to the awaiting messenger lambda.
                throw;
            }
        }
        private bool CanExitExecute()
        {
            return (StepCount != 1 || switchToCalibModeSuccessful);
        }
        /// <summary>
        /// Mirrors the button rules: on steps 1 to 3, Next is allowed only once that step's device
        /// action has succeeded, and outside that range, including step 4, the result is false. The
        /// final return true is reached only when a step's StepIndex is not 1, 2 or 3.
        /// </summary>
        private bool CanNextExecute()
        {
            if (StepCount > 0 && StepCount <= 3)
            {
                if (CurrentStep.StepIndex == 1)
                {
                    return switchToCalibModeSuccessful;
                }
                if (CurrentStep.StepIndex == 2)
                {
                    return calibrateZeroDone;
                }
                if (CurrentStep.StepIndex == 3)
                {
                    return calibrateSpanDone;
                }
                return true;
            }
            return false;
        }
        /// <summary>
        /// Going back never touches the device or the done flags. StepCount never exceeds 4, so
        /// after the decrement it is at most 3 and Next is always re-enabled, which lets the user
        /// move forward again over a step already done. Example: on step 2, Back sets StepCount to
        /// 1, shows the first step and disables Back.
        /// </summary>
        private void OnBackClick()
        {
            if (StepCount > 1)
            {
                StepCount -= 1;
                CurrentStep = CalibrationSteps[StepCount - 1];
                if (StepCount == 1)
                {
                    IsBackButtonEnabled = false;
                }
                if (StepCount != 4)
                {
                    IsNextButtonEnabled = true;
                }
            }
        }
        /// <summary>
        /// Next is turned off on arrival at steps 2, 3 and 4, and only a successful zero or span
        /// reply turns it back on; arriving at step 2 also enables Back. Example: on step 1, Next
        /// enables Back, disables Next and moves to step 2. On step 4 the guard fails and nothing
        /// happens.
        /// </summary>
        private void OnNextClick()
        {
            if (StepCount < CalibrationSteps.Count)
            {
                if (stepCount == 1)
                {
                    IsBackButtonEnabled = true;
                    IsNextButtonEnabled = false;
                }
                if (stepCount == 2)
                {
                    IsNextButtonEnabled = false;
                }
                if (stepCount == 3)
                {
                    IsNextButtonEnabled = false;
                }

                StepCount += 1;
                CurrentStep = CalibrationSteps[StepCount - 1];
            }
        }
        

        /// <summary>
        /// Requests calibration mode for the chosen module's slot with operation value 1; on
        /// success it enables Next and Exit and records the switch for CanExitExecute.
        /// </summary>
        private async void ExecuteSwitchToCalibrationMode()
        {
            try
            {
                messageRepository.AddNewMessage(string.Format(Resources.SwitchToCalibrationModeHardware), MessageTypes.Normal);
                // If ChosenHeader is null, the null slot number cannot be cast to byte; the cast
                // throws and the catch reports a communication error.
                var switchCalibrationResponse = await
                    this.onlineOperationsService.ExecuteSwitchOrExitCalibrationModeServiceAsync(1, (byte)this.projectOrganiserViewModel.ChosenHeader?.SlotNo);

                // These lookups run after the reply has arrived, so a missing Unit parameter or
                // option throws into the catch and the success branch below is not reached.
                // Example: a Unit value of "2" selects the option with Id 2, and its text becomes
                // weightUnit.
                parameterUnit = projectOrganiserViewModel.ChosenHeader.ParametersList.FirstOrDefault(u => u.Name.Equals(Resources.Unit)).Value;
                weightUnit = projectOrganiserViewModel.ChosenHeader.ParametersList.FirstOrDefault(u => u.Name.Equals(Resources.Unit)).EditMethod.Options.FirstOrDefault(p => p.Id == Convert.ToInt32(parameterUnit)).text;

                if (switchCalibrationResponse != null && switchCalibrationResponse.Length == 2)
                {
                    if (switchCalibrationResponse[0] == 0 && switchCalibrationResponse[1] == 0)
                    {
                        switchToCalibModeSuccessful = true;
                        IsNextButtonEnabled = true;
                        IsExitButtonEnabled = true;
                        messageRepository.AddNewMessage(string.Format(Resources.SwitchToCalibrationModeSuccessful), MessageTypes.Normal);
                    }
                    else
                    {
                        // The first two bytes are read by BitConverter as an Int16 in machine byte
                        // order and matched against ErrorCodeList; with no match the message
                        // carries no error text.
                        var error = projectOrganiserViewModel.ChosenHeader.Header.ErrorCodeList.SingleOrDefault(err => err.Value == BitConverter.ToInt16(switchCalibrationResponse, 0))?.Text;
                        this.messageRepository.AddNewMessage(string.Format(Resources.SwitchToCalibrationModeErrorResponseReceived + error), MessageTypes.Error);
                    }
                }
                else
                {
                    messageRepository.AddNewMessage(string.Format(Resources.SwitchToCalibrationModeInvalidResponseReceived), MessageTypes.Error);
                }
            }
            catch (Exception e)
            {
                messageRepository.AddNewMessage(string.Format(Resources.SwitchToCalibrationModeCommunicationErrorOccurred), MessageTypes.Error);
                logger.Log(e, e.Message, LogLevel.Error);
            }
        }

        /// <summary>
        /// Records the zero point at ZeroWeight for the chosen slot. A valid reply is six bytes: a
        /// two-byte status followed by a four-byte count.
        /// </summary>
        private async void ExecuteCalibrateZero()
        {
            try
            {
                messageRepository.AddNewMessage(string.Format(Resources.CalibrateZeroInitiated), MessageTypes.Normal);
                var calibrateZeroResponse = await
                 this.onlineOperationsService.ExecuteRecordCalibrationPointServiceAsync(this.ZeroWeight, (byte)projectOrganiserViewModel.ChosenHeader?.SlotNo, (byte)CalibrateMode.Zero);

                if (calibrateZeroResponse != null && calibrateZeroResponse.Length == 6)
                {
                    if (calibrateZeroResponse[0] == 0 && calibrateZeroResponse[1] == 0)
                    {
                        calibrateZeroDone = true;
                        // Example: the reply 00 00 10 27 00 00 has status 0, and on a
                        // little-endian machine the bytes 10 27 00 00 decode to 10000, which is
                        // stored as zeroCal.
                        zeroCal = BitConverter.ToInt32(calibrateZeroResponse.Skip(2).Take(calibrateZeroResponse.Length - 2).ToArray(), 0);
                        IsNextButtonEnabled = true;
                        messageRepository.AddNewMessage(string.Format(Resources.CalibrateZeroSuccessfulZeroWeight, ZeroWeight, weightUnit, zeroCal), MessageTypes.Normal);
                    }
                    else
                    {
                        // Only the two status bytes are used for the error lookup; any count bytes
                        // are ignored on failure.
                        var errorResponse = calibrateZeroResponse.Take(2).ToArray();
                        var error = projectOrganiserViewModel.ChosenHeader.Header.ErrorCodeList.SingleOrDefault(err => err.Value == BitConverter.ToInt16(errorResponse, 0))?.Text;
                        this.messageRepository.AddNewMessage(string.Format(Resources.CalibrateZeroErrorResponseReceived + error), MessageTypes.Error);
                    }
                }
                else
                {
                    messageRepository.AddNewMessage(string.Format(Resources.CalibrateZeroInvalidResponseReceived), MessageTypes.Error);
                }
            }
            catch (Exception e)
            {
                messageRepository.AddNewMessage(string.Format(Resources.CalibrateZeroCommunicationErrorOccurred), MessageTypes.Error);
                logger.Log(e, e.Message, LogLevel.Error);
            }

        }
        /// <summary>
        /// Uses the same protocol as the zero step, but with the Span1 mode and SpanWeight; the
        /// decoded count goes to spanCal and enables Next on step 3.
        /// </summary>
        private async void ExecuteCalibrateSpan()
        {
            try
            {
                messageRepository.AddNewMessage(string.Format(Resources.CalibrateSpan1Initiated), MessageTypes.Normal);
                var calibrateSpanResponse = await
                 this.onlineOperationsService.ExecuteRecordCalibrationPointServiceAsync(this.SpanWeight, (byte)projectOrganiserViewModel.ChosenHeader?.SlotNo, (byte)CalibrateMode.Span1);

                if (calibrateSpanResponse != null && calibrateSpanResponse.Length == 6)
                {
                    if (calibrateSpanResponse[0] == 0 && calibrateSpanResponse[1] == 0)
                    {
                        calibrateSpanDone = true;
                        spanCal = BitConverter.ToInt32(calibrateSpanResponse.Skip(2).Take(calibrateSpanResponse.Length - 2).ToArray(), 0);
                        IsNextButtonEnabled = true;
                        messageRepository.AddNewMessage(string.Format(Resources.CalibrateSpan1SuccessfulSpan1Weight, SpanWeight, weightUnit, spanCal), MessageTypes.Normal);
                    }
                    else
                    {
                        // Skip(0) leaves the sequence unchanged, so this takes the two status
                        // bytes, as in the zero step.
                        var errorResponse = calibrateSpanResponse.Skip(0).Take(2).ToArray();
                        var error = projectOrganiserViewModel.ChosenHeader.Header.ErrorCodeList.SingleOrDefault(err => err.Value == BitConverter.ToInt16(errorResponse, 0))?.Text;
                        this.messageRepository.AddNewMessage(string.Format(Resources.CalibrateSpan1ErrorResponseReceived + error), MessageTypes.Error);
                    }
                }
                else
                {
                    messageRepository.AddNewMessage(string.Format(Resources.CalibrateSpan1InvalidResponseReceived), MessageTypes.Error);
                }
            }
            catch (Exception e)
            {
                messageRepository.AddNewMessage(string.Format(Resources.CalibrateSpan1CommunicationErrorOccurred), MessageTypes.Error);
                logger.Log(e, e.Message, LogLevel.Error);
            }

        }
        /// <summary>
        /// Sends both weights and both device counts for the chosen slot in one request; the
        /// constant arguments are passed as they stand. No done flag is checked, so the request
        /// carries whatever the fields hold, zeros after a reset.
        /// </summary>
        private async void ExecuteSaveCalibrationValues()
        {
            try
            {
                messageRepository.AddNewMessage(string.Format(Resources.SaveCalibrationValuesInitiated), MessageTypes.Normal);
                var saveCalibrationValuesResponse = await
                 this.onlineOperationsService.ExecuteSaveCalibrationServiceAsync((byte)projectOrganiserViewModel.ChosenHeader?.SlotNo, 1, this.ZeroWeight, zeroCal, this.SpanWeight, spanCal, 0, 0);

                if (saveCalibrationValuesResponse != null && saveCalibrationValuesResponse.Length == 2)
                {
                    if (saveCalibrationValuesResponse[0] == 0 && saveCalibrationValuesResponse[1] == 0)
                    {
                        // weightUnit is passed twice because the format shows a unit after each
                        // weight.
                        messageRepository.AddNewMessage(string.Format(Resources.SaveCalibrationValuesSuccessfulHardware,
                            ZeroWeight, weightUnit, zeroCal, SpanWeight, weightUnit, spanCal), MessageTypes.Normal);
                    }
                    else
                    {
                        var error = projectOrganiserViewModel.ChosenHeader.Header.ErrorCodeList.SingleOrDefault(err => err.Value == BitConverter.ToInt16(saveCalibrationValuesResponse, 0))?.Text;
                        this.messageRepository.AddNewMessage(string.Format(Resources.SaveCalibrationValuesErrorResponseReceived + error), MessageTypes.Error);
                    }
                }
                else
                {
                    messageRepository.AddNewMessage(string.Format(Resources.SaveCalibrationValuesInvalidResponseReceived), MessageTypes.Error);
                }
            }
            catch (Exception e)
            {
                messageRepository.AddNewMessage(string.Format(Resources.SaveCalibrationValuesCommunicationErrorOccurred), MessageTypes.Error);
                logger.Log(e, e.Message, LogLevel.Error);
            }

        }
        /// <summary>
        /// Asks for confirmation first; the request is sent only when the dialog returns true, and
        /// a false or null result leaves the wizard unchanged.
        /// </summary>
        private async void ExecuteExitCalibration()
        {
            try
            {
                var yesNoDialogResult = customDialogService.ShowMessageBox(Resources.DoYouWantToExitCalibrationProcess, Resources.Calibration, MIOMessageBoxButtons.YesNo, false);
                if (yesNoDialogResult.HasValue && yesNoDialogResult.Value)
                {
                    messageRepository.AddNewMessage(string.Format(Resources.CalibrationModeExitInitiated), MessageTypes.Normal);

                    // Any reply other than success leaves the wizard position and flags unchanged,
                    // so the exit can be tried again.
                    var exitCalibrationResponse = await this.onlineOperationsService.ExecuteSwitchOrExitCalibrationModeServiceAsync((byte)CalibrationModeOperation.Exit, 0);
                    if (exitCalibrationResponse != null && exitCalibrationResponse.Length == 2)
                    {
                        if (exitCalibrationResponse[0] == 0 && exitCalibrationResponse[1] == 0)
                        {
                            StepCount = 1;
                            CurrentStep = CalibrationSteps[0];
                            IsExitButtonEnabled = false;
                            IsNextButtonEnabled = false;
                            IsBackButtonEnabled = false;
                            messageRepository.AddNewMessage(string.Format(Resources.CalibrationModeExitSuccessful), MessageTypes.Normal);
                            switchToCalibModeSuccessful = false;
                            calibrateSpanDone = false;
                            calibrateZeroDone = false;
                            ZeroWeight = 0;
                            zeroCal = 0;
                            spanCal = 0;
                            SpanWeight = 0;
                        }
                        else
                        {
                            var error = projectOrganiserViewModel.ChosenHeader.Header.ErrorCodeList.SingleOrDefault(err => err.Value == BitConverter.ToInt16(exitCalibrationResponse, 0))?.Text;
                            this.messageRepository.AddNewMessage(string.Format(Resources.CalibrationModeExitErrorResponseReceived + error), MessageTypes.Error);

                        }
                    }
                    else
                    {
                        messageRepository.AddNewMessage(string.Format(Resources.CalibrationModeExitInvalidResponseReceived), MessageTypes.Error);

                    }
                }
            }
            catch (Exception e)
            {
                // Unlike the deactivation handler, a disconnection exception here is reported as a
                // communication error and does not reset the wizard.
                messageRepository.AddNewMessage(string.Format(Resources.CalibrationModeExitCommunicationErrorOccurred), MessageTypes.Error);
                logger.Log(e, e.Message, LogLevel.Error);
            }

        }

        /// <summary>
        /// Bound to the Next button; set by the navigation methods and by successful device steps,
        /// not derived from a command's CanExecute.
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
        /// Enabled when leaving step 1 and disabled on returning to step 1 or on any reset.
        /// </summary>
        public bool IsBackButtonEnabled
        {
            get
            {
                return isBackButtonEnabled;
            }
            set
            {
                isBackButtonEnabled = value;
                RaisePropertyChanged("IsBackButtonEnabled");
            }
        }

        /// <summary>
        /// Turned on by a successful switch and off by every reset.
        /// </summary>
        public bool IsExitButtonEnabled
        {
            get { return isExitButtonEnabled; }
            set
            {
                isExitButtonEnabled = value;
                RaisePropertyChanged("IsExitButtonEnabled");
            }
        }

        public bool IsLoadcellHardwareCalibrationTabEnabled
        {
            get { return isLoadcellHardwareCalibrationTabEnabled; }
            set
            {
                isLoadcellHardwareCalibrationTabEnabled = value;
                RaisePropertyChanged("IsLoadcellHardwareCalibrationTabEnabled");
            }
        }

        public ICommand BackCommand { get; set; }
        public ICommand NextCommand { get; set; }
        /// <summary>
        /// Always the entry at StepCount - 1; every method that changes StepCount assigns this
        /// right after.
        /// </summary>
        public UserCalibrationStep CurrentStep {
            get => currentStep;
            set
            {
                currentStep = value;
                RaisePropertyChanged(nameof(CurrentStep));
            }
        }

        /// <summary>
        /// Builds a new collection on each read, so step text follows the current Resources culture
        /// and any index from 0 to 3 is present; changes made to a returned collection are not
        /// kept.
        /// </summary>
        public ObservableCollection<UserCalibrationStep> CalibrationSteps
        {
            get
            {
                return new ObservableCollection<UserCalibrationStep>
                {
                    new UserCalibrationStep(1, Resources.SwitchToCalibrationMode, false, Resources.ClickToSwitchToHardwareCalibration, ""),
                    new UserCalibrationStep(2, Resources.ZeroCalibration, false, "", Resources.ClickNextToProceed),
                    new UserCalibrationStep(3, Resources.SpanCalibration, false, "", Resources.ClickNextToProceed),
                    new UserCalibrationStep(4, Resources.SaveCalibrationValues, false, Resources.ClickSaveButtonToSaveCalibrationValues, "")
                };
            }
        }

        /// <summary>
        /// Raises change notification on every set, including when the value is unchanged.
        /// </summary>
        public int StepCount
        {
            get => stepCount;
            set
            {
                stepCount = value;
                RaisePropertyChanged(nameof(StepCount));
            }
        }

        public ICommand SwitchToCalibrationModeCommand { get; private set; }
        public ICommand CalibrateZeroCommand { get; private set; }
        public ICommand CalibrateSpanCommand { get; private set; }
        public ICommand SaveCalibrationValuesCommand { get; private set; }
        public ICommand ExitCalibrationCommand { get; private set; }
        
        /// <summary>
        /// Weight for the zero point, sent with both the zero request and the save request; as a
        /// uint it cannot be negative, and a reset sets it to 0.
        /// </summary>
        public uint ZeroWeight {
            get => zeroWeight;
            set
            {
                zeroWeight = value;
                RaisePropertyChanged(nameof(ZeroWeight));
            }
        }

        /// <summary>
        /// Weight for the span point, sent with both the span request and the save request, and
        /// reset to 0 together with the zero weight.
        /// </summary>
        public uint SpanWeight {
            get => spanWeight;
            set
            {
                spanWeight = value;
                RaisePropertyChanged(nameof(SpanWeight));
            }
        }
    }
}
