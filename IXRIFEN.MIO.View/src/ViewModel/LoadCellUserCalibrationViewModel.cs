using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using IXRIFEN.MIO.DataControl;
using IXRIFEN.MIO.DataControl.Models;
using IXRIFEN.MIO.DataControl.Repositories;
using IXRIFEN.MIO.DataControl.Services;
using IXRIFEN.MIO.DataControlLogic.Models;
using IXRIFEN.MIO.Infrastructure;
using IXRIFEN.MIO.View.Services;
using IXRIFEN.MIO.View.TreeView;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace IXRIFEN.MIO.View.ViewModel
{
    public class LoadCellUserCalibrationViewModel : ViewModelBase, IDisposable
    {
        private int stepCount;
        private ObservableCollection<UserCalibrationSetting> calibrationSettings;
        /// <summary>
        /// Data Operations Service
        /// </summary>
        private IOnlineOperationsService onlineOperationsService;

        /// <summary>
        /// Organiser tree service
        /// </summary>
        private ProjectOrganiserViewModel projectOrganiserViewModel;

        /// <summary>
        /// Log repository service
        /// </summary>
        private ILogMessageRepository messageRepository;

        /// <summary>
        ///  Logger service
        /// </summary>
        private ILogger logger;

        /// <summary>
        /// message dialog service
        /// </summary>
        private IMessageDialogService messageDialogService;

        /// <summary>
        /// custom dialog service
        /// </summary>
        private ICustomDialogService customDialogService;

        /// <summary>
        /// Data Operations Service
        /// </summary>
        private IOfflineOperationsService offlineOperationsService;


        // variable to control next button enabling
        private bool isNextButtonEnabled;

        // variable to control back button enabling
        private bool isBackButtonEnabled;

        // variable to control exit button enabling
        private bool isExitButtonEnabled;


        // variable to indicate whether read calibration settings success
        private bool readSettingsDone;

        // variable to indicate whether switch to calibration mode success
        private bool switchToCalibModeSuccessful;

        // variable to indicate whether select calibration method success
        private bool selectCalibrationMethodSuccessful;

        private string selectedCalibrationMethodName;

        // store calibration method
        private string selectedMethod = string.Empty;


        //store span1,span2,zero weights
        private uint span1Weight;
        private uint span2Weight;
        private uint zeroWeight;

        // variable to indicate whether calibrate zero count success
        private bool calibrateZeroDone;

        // variable to indicate whether calibrate span1 count success
        private bool calibrateSpan1Done;

        // variable to indicate whether calibrate span2 count success
        private bool calibrateSpan2Done;

        // int to store skipped calibration value
        private int skippedCalibrationValue = int.MaxValue;

        // unit values
        private string unit;

        //string to store standard weight placement messages
        private string placeStandardWeightSpan1 = string.Empty;
        private string placeStandardWeightSpan2 = string.Empty;

        //store saved zero,span1,span2 weights
        private uint saveZeroWeight;
        private uint saveSpan1Weight;
        private uint saveSpan2Weight;

        //store zero,span1,span2 calibration count
        private int zeroPointRawCount;
        private int span1PointRawCount;
        private int span2PointRawCount;


        private uint grossZeroWeight;
        private uint grossSpanWeight;
        // store previous calib method
        private CalibrationMethod previousSelectedCalibrationMethod = CalibrationMethod.CalibrationWithStandardWeightAfterConfiguringTwoPoints;
        private uint previousSpan1Weight;
        private uint previousSpan2Weight;
        private uint previousZeroWeight;

        //variable to indicate whether read service success
        private bool isReadServiceSuccessful;

        // variable to indicate whether standard weights were already set once
        private bool isExecutedFirsttime;

        private bool isLoadcellUserCalibrationTabEnabled = true;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="projectOrganiserViewModel">Organiser tree view model</param>
        /// <param name="messageRepository">Log repository</param>
        /// <param name="logger">Logger service</param>
        /// <param name="messageDialogService">message dialog service</param>
        /// <param name="customDialogService">Custom dialog service</param>
        /// <param name="offlineOperationsService">Offline operations service</param>
        /// <param name="onlineOperationsService">Online oprations service</param>
        public LoadCellUserCalibrationViewModel(ProjectOrganiserViewModel projectOrganiserViewModel, ILogMessageRepository messageRepository, ILogger logger, IMessageDialogService messageDialogService, ICustomDialogService customDialogService, IOfflineOperationsService offlineOperationsService,IOnlineOperationsService onlineOperationsService)
        {
            // The collection must exist before InitiateCalibrationSettings runs, because that
            // method fills it only while it is empty.
            calibrationSettings = new ObservableCollection<UserCalibrationSetting>();
            InitiateCalibrationSettings();
            // This also sets the default method, which fills SelectedCalibrationMethodName for the
            // first display.
            SetCalibrationSteps();
            InitializeCommand();
            this.messageDialogService = messageDialogService;
            this.onlineOperationsService = onlineOperationsService;
            this.projectOrganiserViewModel = projectOrganiserViewModel;
            this.messageRepository = messageRepository;
            this.logger = logger;
            this.customDialogService = customDialogService;
            this.offlineOperationsService = offlineOperationsService;
            // The tab starts disabled if the add-module dialog is already open when this view
            // model is created.
            if(Constants.IsAddModuleDialogueOpen)
            {
                this.IsLoadcellUserCalibrationTabEnabled = false;
            }                
        }

        /// <summary>
        /// This function is used to initialize command and Messege register events 
        /// </summary>
        void InitializeCommand()
        {
            NextCommand = new RelayCommand(OnNextClick);

            BackCommand = new RelayCommand(OnBackClick);

            ExitCalibrationCommand = new RelayCommand(ExecuteExitCalibration);

            ReadCalibrationSettingsCommand = new RelayCommand(ExecuteReadCalibrationSettings);

            SwitchToCalibrationModeCommand = new RelayCommand(ExecuteSwitchToCalibrationMode);

            CalibrateZeroCommand = new RelayCommand(ExecuteCalibrateZero);

            // Span 1 can always be recorded.
            CalibrateSpan1Command = new RelayCommand(ExecuteCalibrateSpan1, () => true);

            // Span 2 can only be recorded when the three-point method is selected.
            CalibrateSpan2Command = new RelayCommand(ExecuteCalibrateSpan2, () => SelectedCalibrationMethod == CalibrationMethod.CalibrationWithStandardWeightAfterConfiguringThreePoints);

            SaveCalibrationValuesCommand = new RelayCommand(ExecuteSaveCalibrationValues);

            // Register the Messenger events
            MessengerInstance.Register<string>(this, "OnlineModeDeactivated", (m) => OnOnlineModeDeactivatedAsync(m));

            // Closing the project wipes every value of the session. The message argument is not
            // used.
            MessengerInstance.Register<NotificationMessageAction>(this, "ProjectClosed", ClearCalibrationSettings);
            // A language change rebuilds the settings rows so their titles use the new language.
            // This also discards values already read, and the wizard returns to step 1.
            Messenger.Default.Register<string>("ApplicationLanguageChange", UpdateCalibrationSettingCollection);
            // The tab is disabled while the add-module dialog is open and enabled again when it
            // closes.
            Messenger.Default.Register<string>(this, "NonModelDialogOpen", EnableDisableLoadcellUserCalibrationrTab);
        }

        private void EnableDisableLoadcellUserCalibrationrTab(string obj)
        {
            // The tab's state follows the global dialog flag at the moment the message arrives.
            this.IsLoadcellUserCalibrationTabEnabled = !Constants.IsAddModuleDialogueOpen;
        }

        private void UpdateCalibrationSettingCollection(string obj)
        {
            // The collection is emptied first because InitiateCalibrationSettings adds rows only
            // to an empty collection.
            CalibrationSettings.Clear();
            InitiateCalibrationSettings();
            SetCalibrationSteps();
        }

        /// <summary>
        ///  This function is used to clear Calibration settings that are assigned during current session
        /// </summary>
        /// <param name="notificationMessageAction">Project closed notification message contains the closed project name </param>
        void ClearCalibrationSettings(NotificationMessageAction notificationMessageAction = null)
        {
            try
            {
                //clear stored calibration settings
                ClearStepReadSettings();

                //set default step
                CurrentStep = CalibrationSteps[0];
                StepCount = 1;

                // clear parameters used for api responses
                switchToCalibModeSuccessful = false;
                readSettingsDone = false;
                calibrateZeroDone = false;
                calibrateSpan1Done = false;
                calibrateSpan2Done = false;
                IsReadServiceSuccessful = false;
                selectCalibrationMethodSuccessful = false;
                Span1Weight = 0;
                Span2Weight = 0;
                ZeroWeight = 0;
                SaveZeroWeight = 0;
                SaveSpan1Weight = 0;
                SaveSpan2Weight = 0;
                ZeroPointRawCount = 0;
                Span1PointRawCount = 0;
                Span2PointRawCount = 0;
                GrossZeroWeight = 0;
                GrossSpanWeight = 0;
                isExecutedFirsttime = false;
                IsNextButtonEnabled = false;
                IsExitButtonEnabled = false;

                // default method
                SelectedCalibrationMethod = CalibrationMethod.CalibrationWithStandardWeightAfterConfiguringTwoPoints;
                // The previous method matches the new default, so the next pass through step 3
                // does not ask about a method change.
                previousSelectedCalibrationMethod = CalibrationMethod.CalibrationWithStandardWeightAfterConfiguringTwoPoints;

                IsBackButtonEnabled = false;
            }
            catch (Exception ex)
            {
                //log exceptions
                logger.Log(ex, ex.Message, LogLevel.Error);
            }
        }

        /// <summary>
        /// Puts the wizard on step 1 with the default method. This does not clear flags or values.
        /// </summary>
        public void SetCalibrationSteps()
        {
            StepCount = 1;
            CurrentStep = CalibrationSteps[0];
            SelectedCalibrationMethod = CalibrationMethod.CalibrationWithStandardWeightAfterConfiguringTwoPoints;
        }
        /// <summary>
        /// This function is used to dissable next,back,exit buttons and clear calibration settings 
        /// when online mode is deactivated
        /// </summary>
        /// <param name="m">Message</param>
        private async void OnOnlineModeDeactivatedAsync(string m)
        {
            try
            {
                // The exit request is sent only once the wizard has left step 1. The device is
                // told to leave calibration mode only if the switch into that mode succeeded.
                // Otherwise only the local state is reset.
                if (StepCount != 1 && CurrentStep != CalibrationSteps[0])
                {
                    if (switchToCalibModeSuccessful)
                    {
                        try
                        {
                            //log exit initialize message
                            messageRepository.AddNewMessage(string.Format(Properties.Resources.CalibrationModeExitInitiated), MessageTypes.Information);
                            // The slot number comes from the chosen module. With no module chosen,
                            // the cast of the null value throws and the catch below handles it.
                            var errorResponse = await onlineOperationsService.ExecuteSwitchOrExitCalibrationModeServiceAsync((byte)CalibrationModeOperation.Exit, (byte)projectOrganiserViewModel.ChosenHeader?.SlotNo);
                            //If received error response print successful message
                            if (errorResponse != null && errorResponse.Length >= 2)
                            {
                                if (errorResponse[0] == 0x0 && errorResponse[1] == 0x0)
                                {
                                    ClearCalibrationSettings();
                                    //log exit success message
                                    messageRepository.AddNewMessage(string.Format(Properties.Resources.CalibrationModeExitSuccessful), MessageTypes.Information);
                                }
                                else
                                {
                                    // The two error bytes are read as a 16-bit code and looked up
                                    // in the module's error list. An unknown code gives null text,
                                    // so only the fixed message is logged.
                                    var errorText = projectOrganiserViewModel.ChosenHeader.Header.ErrorCodeList.SingleOrDefault(err => err.Value == BitConverter.ToInt16(errorResponse, 0))?.Text;
                                    //log error message with description in errorCode if error response received
                                    messageRepository.AddNewMessage(string.Format(Properties.Resources.CalibrationModeExitErrorResponseReceived + errorText), MessageTypes.Error);
                                }
                            }
                            //print invalid response received
                            else
                            {
                                //log invalid response received
                                messageRepository.AddNewMessage(string.Format(Properties.Resources.CalibrationModeExitInvalidResponseReceived), MessageTypes.Error);
                            }
                        }
                        catch (Exception ex)
                        {
                            // The exact exception message "Device is disconnected." is treated as
                            // a completed exit. The device is gone, so the wizard is reset and
                            // success is logged. Any other exception is logged as an error.
                            if (ex.Message.Equals("Device is disconnected."))
                            {
                                ClearCalibrationSettings();
                                //log exit success message
                                messageRepository.AddNewMessage(string.Format(Properties.Resources.CalibrationModeExitSuccessful), MessageTypes.Information);
                            }
                            else
                            {
                                messageRepository.AddNewMessage(string.Format(Properties.Resources.CalibrationModeExitCommunicationErrorOccurred), MessageTypes.Error);
                                logger.Log(ex, ex.Message, LogLevel.Error);
                            }
                        }
                    }
                    else
                    {
                        messageRepository.AddNewMessage(string.Format(Properties.Resources.CalibrationModeExitSuccessful), MessageTypes.Information);
                        // The device never entered calibration mode, so only the local state is
                        // reset and no exit request is sent.
                        ClearStepReadSettings();
                        StepCount = 1;
                        isExecutedFirsttime = false;
                        IsBackButtonEnabled = false;
                        IsNextButtonEnabled = false;
                        IsExitButtonEnabled = false;
                        CurrentStep = CalibrationSteps[0];
                        SelectedCalibrationMethod = CalibrationMethod.CalibrationWithStandardWeightAfterConfiguringTwoPoints;
                        // default method
                        previousSelectedCalibrationMethod = CalibrationMethod.CalibrationWithStandardWeightAfterConfiguringTwoPoints;
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// This function is used to manage calibration steps shown in UI when back button clicked
        /// This function is mapped to back button from user control
        /// </summary>
        private void OnBackClick()
        {
            try
            {
                if (StepCount > 1)
                {
                    // From the save step, back has to undo the forward jump of the method that
                    // skipped steps.
                    if (CurrentStep.StepIndex == 7)
                    {
                        if (this.SelectedCalibrationMethod == CalibrationMethod.CalibrationWithoutWeight)
                        {
                            // Without weight the span step is skipped on the way forward, so back
                            // goes from step 7 to step 5: 7 − 2 = 5, which is index 4.
                            StepCount = StepCount - 2;
                            CurrentStep = CalibrationSteps[4];
                            this.IsNextButtonEnabled = true;
                            return;
                        }
                        else if (this.SelectedCalibrationMethod == CalibrationMethod.RestoreFactoryCalibration)
                        {
                            // Restore factory calibration jumps from step 3 straight to save, so
                            // back returns to the method step: 7 - 4 = 3, which is index 2. Next is
                            // enabled only while the device is still in calibration mode.
                            StepCount = StepCount - 4;
                            CurrentStep = CalibrationSteps[2];
                            this.IsNextButtonEnabled = (switchToCalibModeSuccessful ? true : false);
                            return;
                        }
                    }

                    StepCount = StepCount - 1;
                    // StepCount is 1-based and CalibrationSteps is 0-based, so step n sits at
                    // index n − 1.
                    CurrentStep = CalibrationSteps[StepCount - 1];
                    if (CurrentStep.StepIndex == 1)
                    {
                        IsBackButtonEnabled = false;
                        IsNextButtonEnabled = readSettingsDone;
                    }
                    if (CurrentStep.StepIndex == 3)
                    {
                        // Going back to step 3 snapshots the current method. A later Next compares
                        // against it and asks before clearing the recorded values.
                        previousSelectedCalibrationMethod = this.SelectedCalibrationMethod;
                    }
                    if (CurrentStep.StepIndex == 4)
                    {
                        // Going back to step 4 snapshots the weights. CheckPreviousStandardWeight
                        // compares against this snapshot on the next Next and asks before
                        // discarding recorded counts.
                        this.previousZeroWeight = this.ZeroWeight;
                        this.previousSpan1Weight = this.Span1Weight;
                        this.previousSpan2Weight = this.Span2Weight;
                        this.isExecutedFirsttime = true;
                    }
                    // The zero and span steps can be passed without recording a point, so Next
                    // stays enabled when returning to them.
                    if (CurrentStep.StepIndex == 5 || CurrentStep.StepIndex == 6)
                    {
                        this.IsNextButtonEnabled = true;
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// This function is used to manage calibration steps shown in UI when next button clicked
        /// This function is mapped to next button from user control
        /// </summary>
        private void OnNextClick()
        {
            try
            {
                if (StepCount < CalibrationSteps.Count)
                {
                    // Leaving step 1 enables Next on step 2 only if the device is already in
                    // calibration mode.
                    if (StepCount == 1)
                    {
                        StepCount = StepCount + 1;
                        CurrentStep = CalibrationSteps[1];
                        IsNextButtonEnabled = switchToCalibModeSuccessful ? true : false;
                        IsBackButtonEnabled = true;
                    }
                    else if (StepCount == 2)
                    {
                        StepCount = StepCount + 1;
                        CurrentStep = CalibrationSteps[2];
                    }
                    else if (StepCount == 3)
                    {

                        if (!selectCalibrationMethodSuccessful)
                        {
                            // On the first pass the method is sent to the device. On success and
                            // for any method other than restore factory,
                            // ExecuteSetCalibrationMethod itself moves the wizard to step 4.
                            ExecuteSetCalibrationMethod();
                            if (SelectedCalibrationMethod == CalibrationMethod.RestoreFactoryCalibration)
                            {
                                // Restore factory goes from step 3 straight to save: 3 + 4 = 7,
                                // shown at index 6. Next is disabled there because Save ends the
                                // flow.
                                StepCount = StepCount + 4;
                                CurrentStep = CalibrationSteps[6];
                                IsNextButtonEnabled = false;
                                return;
                            }
                        }
                        else if (selectCalibrationMethodSuccessful && previousSelectedCalibrationMethod != SelectedCalibrationMethod)
                        {
                            // Changing the method after it was set clears all standard weights and
                            // recorded counts, and only after the user confirms. Cancelling
                            // restores the previous method and moves on to step 4.
                            bool? changeSetCalibration = customDialogService.ShowMessageBox(Properties.Resources.ChangingCalibrationMethodClearCalibrationValues, Properties.Resources.Calibration, MIOMessageBoxButtons.OKCancel, isInformationOnlyMessageBox: false);
                            if (changeSetCalibration.HasValue && changeSetCalibration.Value == true)
                            {
                                // The weights are reset before the new method is sent.
                                // ResetStandardWeight also clears
                                // selectCalibrationMethodSuccessful, so a new success is needed
                                // before the step advances.
                                ResetStandardWeight();
                                ExecuteSetCalibrationMethod();
                                if (SelectedCalibrationMethod == CalibrationMethod.RestoreFactoryCalibration)
                                {
                                    StepCount = StepCount + 4;
                                    CurrentStep = CalibrationSteps[6];
                                    IsNextButtonEnabled = false;
                                    return;
                                }
                            }
                            else
                            {
                                // The user cancelled the change, so the method that was already
                                // set is restored.
                                SelectedCalibrationMethod = previousSelectedCalibrationMethod;
                                StepCount = StepCount + 1;
                                CurrentStep = CalibrationSteps[3];
                            }
                        }
                        else
                        {
                            // The method was already set and is unchanged, so no request is sent.
                            if (SelectedCalibrationMethod == CalibrationMethod.RestoreFactoryCalibration)
                            {
                                StepCount = StepCount + 4;
                                CurrentStep = CalibrationSteps[6];
                                IsNextButtonEnabled = false;
                                return;
                            }
                            else
                            {
                                StepCount = StepCount + 1;
                                CurrentStep = CalibrationSteps[3];
                            }
                        }

                        if (this.selectedCalibrationMethod == CalibrationMethod.CalibrationWithStandardWeightAfterConfiguringThreePoints && !isExecutedFirsttime)
                        {
                            // This runs only until the weights have been confirmed once. Going
                            // back to step 4 sets isExecutedFirsttime, so a later pass keeps
                            // whatever the user entered. For example, a span 2 of 2000 gives a
                            // span 1 of 1000, with integer division truncating odd values.
                            Span1Weight = Span2Weight / 2;
                        }
                    }
                    else if (StepCount == 4)
                    {
                        // Changed weights that the user confirms invalidate all three recorded
                        // points. The done flags are cleared so that unrecorded points are saved
                        // as skipped.
                        if (this.CheckPreviousStandardWeight())
                        {
                            this.calibrateZeroDone = false;
                            this.calibrateSpan1Done = false;
                            this.calibrateSpan2Done = false;
                        }
                        if (this.ValidateStandardWeight())
                        {
                            StepCount = StepCount + 1;
                            CurrentStep = CalibrationSteps[4];
                            // The set weights are logged with the unit of the minimum-division
                            // setting, which is the unit read from the device.
                            messageRepository.AddNewMessage(string.Format(Properties.Resources.SetStandardWeight, ZeroWeight, CalibrationSettings[4].Unit, Span1Weight, Span2Weight), MessageTypes.Information);
                        }
                        else
                        {
                            this.messageRepository.AddNewMessage(string.Format(Properties.Resources.SetStandardWeightInvalidWeightValues), MessageTypes.Error);
                        }

                    }
                    else if (StepCount == 5)
                    {
                        // The placement prompts are built here from the weights just validated, so
                        // they show the values that will be recorded.
                        PlaceStandardWeightSpan1 = string.Format(Properties.Resources.PlaceStandardWeight1, Span1Weight, Unit);
                        PlaceStandardWeightSpan2 = string.Format(Properties.Resources.PlaceStandardWeight2, Span2Weight, Unit);
                        if (SelectedCalibrationMethod == CalibrationMethod.CalibrationWithoutWeight)
                        {
                            // Without weight only the zero point applies, so the wizard goes from
                            // step 5 to step 7 (5 + 2), and this call decides whether zero is
                            // saved or marked as skipped.
                            IsZeroValueCalibrated();
                            StepCount = StepCount + 2;
                            CurrentStep = CalibrationSteps[6];
                            IsNextButtonEnabled = false;
                        }
                        else
                        {
                            IsZeroValueCalibrated();
                            StepCount = StepCount + 1;
                            CurrentStep = CalibrationSteps[5];
                        }
                    }
                    else if (StepCount == 6)
                    {
                        // The skip decision for each span is made on leaving the span step. Span 2
                        // is evaluated only for the three-point method, so with two points its
                        // save value stays as it was.
                        IsSpan1ValueCalibrated();
                        if (SelectedCalibrationMethod == CalibrationMethod.CalibrationWithStandardWeightAfterConfiguringThreePoints)
                        {
                            IsSpan2ValueCalibrated();
                        }
                        StepCount = StepCount + 1;
                        CurrentStep = CalibrationSteps[6];
                        IsNextButtonEnabled = false;
                    }
                    else if (StepCount == 7)
                    {
                        // Step 7 is the last step, so this keeps showing the save step.
                        StepCount = StepCount + 1;
                        CurrentStep = CalibrationSteps[6];
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Log(ex, ex.Message, LogLevel.Error);
            }
        }

        /// <summary>
        /// This function is used to execute exit calibration mode
        /// </summary>
        private async void ExecuteExitCalibration()
        {
            try
            {
                //show message box to confirm
                bool? isConfirmed = customDialogService.ShowMessageBox(Properties.Resources.WantToExitCalibrationProcess, Properties.Resources.Calibration, MIOMessageBoxButtons.OKCancel, isInformationOnlyMessageBox: false);

                // The dialog returns null when it is closed without a choice, which is treated as
                // cancel.
                if (isConfirmed != null && isConfirmed == true)
                {
                    //log exit initialize message
                    messageRepository.AddNewMessage(string.Format(Properties.Resources.CalibrationModeExitInitiated), MessageTypes.Information);
                    // An exit request is sent only if the device was switched into calibration
                    // mode.
                    if (switchToCalibModeSuccessful)
                    {

                        var errorResponse = await onlineOperationsService.ExecuteSwitchOrExitCalibrationModeServiceAsync((byte)CalibrationModeOperation.Exit, (byte)projectOrganiserViewModel.ChosenHeader?.SlotNo);
                        //If received error response print successful message
                        if (errorResponse != null && errorResponse.Length >= 2)
                        {
                            if (errorResponse[0] == 0x0 && errorResponse[1] == 0x0)
                            {
                                ClearCalibrationSettings();
                                //log exit success message
                                messageRepository.AddNewMessage(string.Format(Properties.Resources.CalibrationModeExitSuccessful), MessageTypes.Information);
                            }
                            else
                            {
                                var errorText = projectOrganiserViewModel.ChosenHeader.Header.ErrorCodeList.SingleOrDefault(err => err.Value == BitConverter.ToInt16(errorResponse, 0))?.Text;
                                //log error message with description in errorCode if error response received
                                messageRepository.AddNewMessage(string.Format(Properties.Resources.CalibrationModeExitErrorResponseReceived + errorText), MessageTypes.Error);
                            }
                        }
                        //print invalid response received
                        else
                        {
                            //log invalid response received
                            messageRepository.AddNewMessage(string.Format(Properties.Resources.CalibrationModeExitInvalidResponseReceived), MessageTypes.Error);
                        }
                    }
                    else
                    {

                        //log exit success message
                        messageRepository.AddNewMessage(string.Format(Properties.Resources.CalibrationModeExitSuccessful), MessageTypes.Information);
                        // The device was never switched, so the wizard is reset locally.
                        ClearStepReadSettings();
                        StepCount = 1;
                        isExecutedFirsttime = false;
                        IsBackButtonEnabled = false;
                        IsNextButtonEnabled = false;
                        IsExitButtonEnabled = false;
                        CurrentStep = CalibrationSteps[0];
                        SelectedCalibrationMethod = CalibrationMethod.CalibrationWithStandardWeightAfterConfiguringTwoPoints;
                        // default method
                        previousSelectedCalibrationMethod = CalibrationMethod.CalibrationWithStandardWeightAfterConfiguringTwoPoints;
                    }
                }
            }
            catch (Exception ex)
            {
                //log failure message if exit calibration mode service failed
                messageRepository.AddNewMessage(string.Format(Properties.Resources.CalibrationModeExitCommunicationErrorOccurred), MessageTypes.Error);
                logger.Log(ex, ex.Message, LogLevel.Error);
            }
        }

        /// <summary>
        /// Description: check whether back can execute
        /// </summary>
        /// <returns> check whether back can execute </returns>
        private bool CanBackExecute()
        {
            try
            {
                // Back is possible from any step after the first, within the step count.
                return StepCount == 1 ? false : (StepCount <= CalibrationSteps.Count);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Description: check whether next can execute
        /// </summary>
        /// <returns> check whether next can execute </returns>
        private bool CanNextExecute()
        {
            try
            {
                // Next is allowed on step 1 only after the settings are read, on step 2 only after
                // the switch into calibration mode, on steps 3 to 6 always, and never on step 7.
                if (StepCount > 0 && StepCount <= CalibrationSteps.Count)
                {
                    if (CurrentStep.StepIndex == 1 && readSettingsDone)
                    {
                        return true;
                    }
                    else if (CurrentStep.StepIndex == 2 && switchToCalibModeSuccessful)
                    {
                        return true;
                    }
                    else if (CurrentStep.StepIndex == 3 || CurrentStep.StepIndex == 4)
                    {
                        return true;
                    }
                    else if (CurrentStep.StepIndex == 5)
                    {
                        return true;
                    }
                    else if (CurrentStep.StepIndex == 6)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// This function is used to check exit can execute
        /// </summary>
        /// <returns></returns>
        private bool CanExitExecute()
        {
            try
            {
                // On step 1, exit needs a successful read. On later steps it is always allowed.
                if (StepCount == 1)
                {
                    if (readSettingsDone)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else if (StepCount >= 2 && StepCount <= CalibrationSteps.Count)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// This function is used to collect loadcell calibration settings from the GetCalibrationSettings service
        /// </summary>
        private async void ExecuteReadCalibrationSettings()
        {
            try
            {
                //log confirm loadcell configuration initialize message
                messageRepository.AddNewMessage(string.Format(Properties.Resources.ConfirmLoadCellConfigurationInitiated), MessageTypes.Information);

                // Service to get load cell calibration settings
                byte[] response = await onlineOperationsService.ExecuteReadCalibrationSettingsServiceAsync((byte)projectOrganiserViewModel.ChosenHeader?.SlotNo).ConfigureAwait(true);

                //split first two error bytes
                byte[] errorResponse = response.Take(2).ToArray();

                //split message from 3 to response length
                byte[] settingsPayload = response.Skip(2).Take(response.Length - 2).ToArray();

                //If received load cell calibration settings print success message & enable next button for next calibration step
                if (settingsPayload != null && settingsPayload.Length > 0 && settingsPayload.Length >= 13)
                {
                    if (errorResponse[0] == 0x0 && errorResponse[1] == 0x0)
                    {
                        IsNextButtonEnabled = true;
                        ReadSettingsDone = true;
                        IsExitButtonEnabled = true;
                        // The settings payload is 13 bytes after the error code: bytes 0 to 3 hold
                        // the rated capacity as an unsigned 32-bit value, byte 4 the rated-output
                        // code, byte 5 the number of load cells, bytes 6 to 9 the maximum weighing
                        // capacity as a signed 32-bit value, byte 10 the minimum-division code,
                        // byte 11 the decimal-point code and byte 12 the unit code. BitConverter
                        // reads in the machine's byte order, which is little-endian on x86
                        // Windows.
                        UInt32 loadcellRatedCapacity = BitConverter.ToUInt32(settingsPayload.Take(4).ToArray(), 0);
                        byte loadcellRatedoutput = settingsPayload[4];
                        byte numberOfLoadcellsInConnections = settingsPayload[5];

                        Int32 loadcellMaximumWeighingCapacity = BitConverter.ToInt32(settingsPayload.Skip(6).Take(4).ToArray(), 0);
                        byte minimumDivision = settingsPayload[10];
                        byte decimalPointPosition = settingsPayload[11];
                        byte stepUnit = settingsPayload[12];

                        CalibrationSettings[0].Value = loadcellRatedCapacity.ToString();
                        CalibrationSettings[1].Value = GetFormattedLoadcellRatedOutput(loadcellRatedoutput);
                        CalibrationSettings[2].Value = numberOfLoadcellsInConnections.ToString();

                        CalibrationSettings[3].Value = loadcellMaximumWeighingCapacity.ToString();
                        CalibrationSettings[4].Value = GetFormattedMinimumDivision(minimumDivision);

                        CalibrationSettings[5].Value = GetFormmatedDecimalPointPosition(decimalPointPosition);

                        // The unit applies to the capacity, maximum-capacity and division rows.
                        // The rated-output row always shows mV/V.
                        string unit = GetStepUnit(stepUnit);

                        CalibrationSettings[0].Unit = unit;
                        CalibrationSettings[1].Unit = Properties.Resources.MilliVoltToVolt;
                        CalibrationSettings[3].Unit = unit;
                        CalibrationSettings[4].Unit = unit;
                        Unit = unit;

                        // The maximum weight is the rated capacity times the number of load cells.
                        // For example, 500 × 4 = 2000. If the settings hold anything other than an
                        // unsigned integer, Convert throws and the catch block below reports a
                        // communication error.
                        MaxWeight = Convert.ToUInt32(CalibrationSettings[0].Value) * Convert.ToUInt32(CalibrationSettings[2].Value);
                        // Both span weights start at the full maximum weight. At step 3 the
                        // three-point method then halves span 1, unless the weights were already
                        // set on an earlier pass.
                        Span1Weight = Span2Weight = Convert.ToUInt32(CalibrationSettings[0].Value) * Convert.ToUInt32(CalibrationSettings[2].Value);

                        //log succes messsage if proper response received
                        messageRepository.AddNewMessage(string.Format(Properties.Resources.ConfirmLoadCellConfigurationSuccessful, Properties.Resources.Calibration), MessageTypes.Information);
                    }
                    else
                    {
                        var errorText = projectOrganiserViewModel.ChosenHeader.Header.ErrorCodeList.SingleOrDefault(err => err.Value == BitConverter.ToInt16(errorResponse, 0))?.Text;
                        //log error message with description in errorCode if error response received
                        messageRepository.AddNewMessage(string.Format(Properties.Resources.ConfirmLoadCellConfigurationErrorResponseReceived + errorText), MessageTypes.Error);
                    }
                }
                //print invalid response received
                else
                {
                    IsNextButtonEnabled = false;
                    IsExitButtonEnabled = false;
                    ReadSettingsDone = false;
                    //log invalid response received
                    messageRepository.AddNewMessage(string.Format(Properties.Resources.ConfirmLoadCellConfigurationInvalidResponseReceived), MessageTypes.Error);
                }
            }
            catch (Exception ex)
            {
                IsNextButtonEnabled = false;
                IsExitButtonEnabled = false;
                ReadSettingsDone = false;
                //log failure message if read calibration settings service failed
                messageRepository.AddNewMessage(string.Format(Properties.Resources.ConfirmLoadCellConfigurationCommunicationErrorOccurred), MessageTypes.Error);
                logger.Log(ex, ex.Message, LogLevel.Error);
            }
        }

        /// <summary>
        /// This function is used to switch to calibration mode by sending SwitchOrExitCalibrationMode service
        /// </summary>
        private async void ExecuteSwitchToCalibrationMode()
        {
            try
            {
                // log switch to calibration initialize message
                messageRepository.AddNewMessage(string.Format(Properties.Resources.SwitchToCalibrationModeUserInitiatedUser), MessageTypes.Information);

                // Service to switch to calibration mode
                var errorResponse = await onlineOperationsService.ExecuteSwitchOrExitCalibrationModeServiceAsync((byte)CalibrationModeOperation.Switch, (byte)projectOrganiserViewModel.ChosenHeader?.SlotNo);
                //If received error response print successful message
                if (errorResponse != null && errorResponse.Length >= 2)
                {
                    if (errorResponse[0] == 0x0 && errorResponse[1] == 0x0)
                    {
                        // The exit paths check this flag to decide whether the device must be told
                        // to leave calibration mode.
                        switchToCalibModeSuccessful = true;
                        IsNextButtonEnabled = true;
                        if (switchToCalibModeSuccessful)
                        {
                            // log success message
                            messageRepository.AddNewMessage(string.Format(Properties.Resources.SwitchToCalibrationModeSuccessful), MessageTypes.Information);
                        }
                    }
                    else
                    {
                        IsNextButtonEnabled = false;
                        var errorText = projectOrganiserViewModel.ChosenHeader.Header.ErrorCodeList.SingleOrDefault(err => err.Value == BitConverter.ToInt16(errorResponse, 0))?.Text;
                        //log error message with description in errorCode if error response received
                        messageRepository.AddNewMessage(string.Format(Properties.Resources.SwitchToCalibrationModeErrorResponseReceived + errorText), MessageTypes.Error);
                    }
                }
                //print invalid response received
                else
                {
                    IsNextButtonEnabled = false;
                    //log invalid response received
                    messageRepository.AddNewMessage(string.Format(Properties.Resources.SwitchToCalibrationModeInvalidResponseReceived), MessageTypes.Error);
                }
            }
            catch (Exception ex)
            {
                IsNextButtonEnabled = false;
                //log failure message if switch to calibration mode service failed
                messageRepository.AddNewMessage(string.Format(Properties.Resources.SwitchToCalibrationModeCommunicationErrorOccurred), MessageTypes.Error);
                logger.Log(ex, ex.Message, LogLevel.Error);
            }
        }

        /// <summary>
        /// This function is used to set calibration method by sending SetCalibrationMethod service
        /// </summary>
        private async void ExecuteSetCalibrationMethod()
        {
            try
            {
                //log set calibration method initialize message
                messageRepository.AddNewMessage(string.Format(Properties.Resources.SetCalibrationMethodInitiated, selectedMethod), MessageTypes.Information);
                bool methodSet = false;
                // service to set calibration method
                var errorResponse = await onlineOperationsService.ExecuteSetCalibrationMethodServiceAsync((byte)projectOrganiserViewModel.ChosenHeader?.SlotNo, (byte)selectedCalibrationMethod);
                //if received error response print success message
                if (errorResponse != null && errorResponse.Length >= 2)
                {
                    if (errorResponse[0] == 0x0 && errorResponse[1] == 0x0)
                    {
                        methodSet = true;
                    }
                    else
                    {
                        var errorText = projectOrganiserViewModel.ChosenHeader.Header.ErrorCodeList.SingleOrDefault(err => err.Value == BitConverter.ToInt16(errorResponse, 0))?.Text;
                        //log error message with description in errorCode if error response received
                        messageRepository.AddNewMessage(string.Format(Properties.Resources.SetCalibrationMethodErrorResponseReceived + selectedMethod + errorText), MessageTypes.Error);
                    }
                }
                // print invalid response message
                else
                {
                    messageRepository.AddNewMessage(string.Format(Properties.Resources.SetCalibrationMethodInvalidResponseReceived), MessageTypes.Error);
                }

                //if request success print success message
                if (methodSet)
                {
                    //log success messsage
                    messageRepository.AddNewMessage(string.Format(Properties.Resources.SetCalibrationMethodSuccessful, selectedMethod), MessageTypes.Information);
                    selectCalibrationMethodSuccessful = true;
                    // increment stepcount when not executed from reset factory calibration
                    if (!this.selectedCalibrationMethod.Equals(CalibrationMethod.RestoreFactoryCalibration))
                    {
                        StepCount = StepCount + 1;
                        CurrentStep = CalibrationSteps[3];
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure leaves the method unset, so the next Next from step 3 sends it again.
                selectCalibrationMethodSuccessful = false;
                //log failure message if set calibration method service failed
                messageRepository.AddNewMessage(string.Format(Properties.Resources.SetCalibrationMethodCommunicationErrorOccurred, selectedMethod), MessageTypes.Error);
                logger.Log(ex, ex.Message, LogLevel.Error);
            }
        }

        /// <summary>
        /// This function is used to calibrate zero point by sending RecordCalibrationPoint service
        /// </summary>
        private async void ExecuteCalibrateZero()
        {
            try
            {
                // log Calibrate Zero initialize message
                messageRepository.AddNewMessage(string.Format(Properties.Resources.CalibrateZeroInitiated), MessageTypes.Information);
                IsNextButtonEnabled = false;

                // Service to calibrate zero
                var calibrateZeroResponse = await onlineOperationsService.ExecuteRecordCalibrationPointServiceAsync(ZeroWeight, (byte)projectOrganiserViewModel.ChosenHeader?.SlotNo, (byte)CalibrateMode.Zero);
                //split first two error bytes
                byte[] calibrateZeroErrorResponse = calibrateZeroResponse.Take(2).ToArray();

                //split message from 3 to response length
                byte[] calibrateZero = calibrateZeroResponse.Skip(2).Take(calibrateZeroResponse.Length - 2).ToArray();

                //If received raw count value print success message
                if (calibrateZero != null && calibrateZero.Length >= 4)
                {
                    if (calibrateZeroErrorResponse[0] == 0x0 && calibrateZeroErrorResponse[1] == 0x0)
                    {
                        ZeroPointRawCount = BitConverter.ToInt32(calibrateZero, 0);

                        //log zero count with weight success message
                        messageRepository.AddNewMessage(string.Format(Properties.Resources.CalibrateZeroSuccessful, ZeroWeight, CalibrationSettings[4].Unit, ZeroPointRawCount), MessageTypes.Information);
                        calibrateZeroDone = true;
                        IsNextButtonEnabled = true;
                        // After a successful zero, the live gross weight is read from the
                        // process-data channel named "Gross weight", if the module has one. The
                        // signed value is cast to uint for display.
                        var grossWeightPDChannel = projectOrganiserViewModel.ChosenHeader.ProcessDataChannels.Where(ch => ch.Name == "Gross weight").FirstOrDefault();

                        if (grossWeightPDChannel != null)
                        {
                            var grossWeightData = await onlineOperationsService.ReadMemoryServiceAsync(MemoryType.ProcessDataOut, grossWeightPDChannel.ChannelBitOffset, (short)grossWeightPDChannel.SizeoftheChannel);
                            this.GrossZeroWeight = (uint)BitConverter.ToInt32(grossWeightData, 0);
                        }
                    }
                    else
                    {
                        var errorText = projectOrganiserViewModel.ChosenHeader.Header.ErrorCodeList.SingleOrDefault(err => err.Value == BitConverter.ToInt16(calibrateZeroErrorResponse, 0))?.Text;
                        //log error message with description in errorCode if error response received
                        messageRepository.AddNewMessage(string.Format(Properties.Resources.CalibrateZeroErrorResponseReceived + errorText), MessageTypes.Error);
                        calibrateZeroDone = false;
                        // Next stays enabled after a device error or an invalid reply so the user
                        // can skip this point. Only a communication exception disables it.
                        IsNextButtonEnabled = true;
                    }
                }
                //print invalid response received
                else
                {
                    //log invalid response received
                    messageRepository.AddNewMessage(string.Format(Properties.Resources.CalibrateZeroInvalidResponseReceived), MessageTypes.Error);
                    calibrateZeroDone = false;
                    IsNextButtonEnabled = true;
                }
            }
            catch (Exception ex)
            {
                //log error message if service request failed
                messageRepository.AddNewMessage(string.Format(Properties.Resources.CalibrateZeroCommunicationErrorOccurred), MessageTypes.Error);
                logger.Log(ex, ex.Message, LogLevel.Error);
                // A communication failure disables Next, so the wizard cannot continue without a
                // new attempt.
                IsNextButtonEnabled = false;
            }
        }

        /// <summary>
        /// This function is used to calibrate span1 point by sending RecordCalibrationPoint service
        /// </summary>
        private async void ExecuteCalibrateSpan1()
        {
            try
            {
                //log calibrateSpan1 initialize message
                messageRepository.AddNewMessage(string.Format(Properties.Resources.CalibrateSpan1Initiated), MessageTypes.Information);
                // Next is disabled while the request is in flight, so the step cannot be left
                // before the reply arrives.
                IsNextButtonEnabled = false;
                // service to calibrate span
                byte[] calibrateSpan1Response = await onlineOperationsService.ExecuteRecordCalibrationPointServiceAsync(Span1Weight, (byte)projectOrganiserViewModel.ChosenHeader?.SlotNo, (byte)CalibrateMode.Span1);

                //split first two error bytes
                byte[] errorResponse = calibrateSpan1Response.Take(2).ToArray();

                //split message from 3 to response length
                byte[] calibrateSpan1 = calibrateSpan1Response.Skip(2).Take(calibrateSpan1Response.Length - 2).ToArray();

                //If received raw count value print success message
                if (calibrateSpan1 != null && calibrateSpan1.Length >= 4)
                {
                    if (errorResponse[0] == 0x0 && errorResponse[1] == 0x0)
                    {
                        Span1PointRawCount = BitConverter.ToInt32(calibrateSpan1, 0);

                        //log span count with weight success message
                        messageRepository.AddNewMessage(string.Format(Properties.Resources.CalibrateSpan1Successful, Span1Weight, CalibrationSettings[4].Unit, Span1PointRawCount), MessageTypes.Information);
                        calibrateSpan1Done = true;
                        IsNextButtonEnabled = true;
                        var grossWeightPDChannel = projectOrganiserViewModel.ChosenHeader.ProcessDataChannels.Where(ch => ch.Name == "Gross weight").FirstOrDefault();

                        if (grossWeightPDChannel != null)
                        {
                            var grossWeightData = await onlineOperationsService.ReadMemoryServiceAsync(MemoryType.ProcessDataOut, grossWeightPDChannel.ChannelBitOffset, (short)grossWeightPDChannel.SizeoftheChannel);
                            this.GrossSpanWeight = (uint)BitConverter.ToInt32(grossWeightData, 0);
                        }
                    }
                    else
                    {
                        var errorText = projectOrganiserViewModel.ChosenHeader.Header.ErrorCodeList.SingleOrDefault(err => err.Value == BitConverter.ToInt16(errorResponse, 0))?.Text;
                        //log error message with description in errorCode if error response received
                        messageRepository.AddNewMessage(string.Format(Properties.Resources.CalibrateSpan1ErrorResponseReceived + errorText), MessageTypes.Error);
                        // Next stays enabled after a device error so span 1 can be skipped.
                        IsNextButtonEnabled = true;
                        calibrateSpan1Done = false;
                    }
                }
                //print invalid response received
                else
                {
                    //log invalid response received
                    messageRepository.AddNewMessage(string.Format(Properties.Resources.CalibrateSpan1InvalidResponseReceived), MessageTypes.Error);
                    calibrateSpan1Done = false;
                    IsNextButtonEnabled = true;
                }
            }
            catch (Exception ex)
            {
                IsNextButtonEnabled = false;
                //log error message if service request failed
                messageRepository.AddNewMessage(string.Format(Properties.Resources.CalibrateSpan1CommunicationErrorOccurred), MessageTypes.Error);
                logger.Log(ex, ex.Message, LogLevel.Error);
            }
        }

        /// <summary>
        /// This function is used to calibrate span2 point by sending RecordCalibrationPoint service
        /// </summary>
        private async void ExecuteCalibrateSpan2()
        {
            try
            {
                //log calibrateSpan2 initialize message
                messageRepository.AddNewMessage(string.Format(Properties.Resources.CalibrateSpan2Initiated), MessageTypes.Information);
                IsNextButtonEnabled = false;
                // service to calibrate span
                byte[] calibrateSpan2Response = await onlineOperationsService.ExecuteRecordCalibrationPointServiceAsync(Span2Weight,(byte)projectOrganiserViewModel.ChosenHeader?.SlotNo, (byte)CalibrateMode.Span2);

                //split first two error bytes
                byte[] errorResponse = calibrateSpan2Response.Take(2).ToArray();

                //split message from 3 to response length
                byte[] calibrateSpan2 = calibrateSpan2Response.Skip(2).Take(calibrateSpan2Response.Length - 2).ToArray();

                //If received raw count value print success message
                if (calibrateSpan2 != null && calibrateSpan2.Length >= 4)
                {
                    if (errorResponse[0] == 0x0 && errorResponse[1] == 0x0)
                    {
                        Span2PointRawCount = BitConverter.ToInt32(calibrateSpan2, 0);

                        //log span count with weight success message
                        messageRepository.AddNewMessage(string.Format(Properties.Resources.CalibrateSpan2Successful, Span2Weight, CalibrationSettings[4].Unit, Span2PointRawCount), MessageTypes.Information);
                        IsNextButtonEnabled = true;
                        calibrateSpan2Done = true;
                        var grossWeightPDChannel = projectOrganiserViewModel.ChosenHeader.ProcessDataChannels.Where(ch => ch.Name == "Gross weight").FirstOrDefault();
                        if (grossWeightPDChannel != null)
                        {
                            var grossWeightData = await onlineOperationsService.ReadMemoryServiceAsync(MemoryType.ProcessDataOut, grossWeightPDChannel.ChannelBitOffset, (short)grossWeightPDChannel.SizeoftheChannel);
                            this.GrossSpanWeight = (uint)BitConverter.ToInt32(grossWeightData, 0);
                        }
                    }
                    else
                    {
                        var errorText = projectOrganiserViewModel.ChosenHeader.Header.ErrorCodeList.SingleOrDefault(err => err.Value == BitConverter.ToInt16(errorResponse, 0))?.Text;
                        //log error message with description in errorCode if error response received
                        messageRepository.AddNewMessage(string.Format(Properties.Resources.CalibrateSpan2ErrorResponseReceived + errorText), MessageTypes.Error);
                        // Next stays enabled after a device error so span 2 can be skipped.
                        IsNextButtonEnabled = true;
                        calibrateSpan2Done = false;
                    }
                }
                //print invalid response received
                else
                {
                    //log invalid response received
                    messageRepository.AddNewMessage(string.Format(Properties.Resources.CalibrateSpan2InvalidResponseReceived), MessageTypes.Error);
                    IsNextButtonEnabled = true;
                    calibrateSpan2Done = false;
                }
            }
            catch (Exception ex)
            {
                IsNextButtonEnabled = false;
                //log error message if service request failed
                messageRepository.AddNewMessage(string.Format(Properties.Resources.CalibrateSpan2CommunicationErrorOccurred), MessageTypes.Error);
                logger.Log(ex, ex.Message, LogLevel.Error);
            }
        }

        /// <summary>
        /// This function is used to save calibration values by sending SaveCalibration service
        /// </summary>
        private async void ExecuteSaveCalibrationValues()
        {
            try
            {
                //log save calibration values initialize message
                messageRepository.AddNewMessage(string.Format(Properties.Resources.SaveCalibrationValuesInitiated), MessageTypes.Information);
                if (selectedCalibrationMethod == CalibrationMethod.RestoreFactoryCalibration)
                {
                    // The flag stays false while the factory table is read, so an exception thrown
                    // there reaches the outer catch with the flag still false and is logged as a
                    // read failure.
                    IsReadServiceSuccessful = false;
                    // Service to read Factory calibration data
                    var factoryCalibrationResponse = await onlineOperationsService.ExecuteReadCalibrationDataServiceAsync((byte)projectOrganiserViewModel.ChosenHeader?.SlotNo, (byte)CalibrationDataTableType.FactoryCalibrationDataTable);
                    //If received load cell calibration settings print success message and save value
                    if (factoryCalibrationResponse != null && factoryCalibrationResponse.Length == 27)
                    {
                        if (factoryCalibrationResponse[0] == 0x0 && factoryCalibrationResponse[1] == 0x0)
                        {
                            // The 27-byte factory table is two error bytes, one byte at index 2
                            // that is not read here, then six 4-byte fields starting at offsets 3,
                            // 7, 11, 15, 19 and 23. The last field ends at 23 + 4 = 27, so each
                            // read stays inside the array.
                            SaveZeroWeight = BitConverter.ToUInt32(factoryCalibrationResponse, 3);
                            ZeroPointRawCount = BitConverter.ToInt32(factoryCalibrationResponse, 7);
                            SaveSpan1Weight = BitConverter.ToUInt32(factoryCalibrationResponse, 11);
                            Span1PointRawCount = BitConverter.ToInt32(factoryCalibrationResponse, 15);
                            SaveSpan2Weight = BitConverter.ToUInt32(factoryCalibrationResponse, 19);
                            Span2PointRawCount = BitConverter.ToInt32(factoryCalibrationResponse, 23);
                        }
                        else
                        {
                            byte[] errorResp = factoryCalibrationResponse.Take(2).ToArray();
                            var errorText = projectOrganiserViewModel.ChosenHeader.Header.ErrorCodeList.SingleOrDefault(err => err.Value == BitConverter.ToInt16(errorResp, 0))?.Text;
                            //log error message with description in errorCode if error response received
                            messageRepository.AddNewMessage(string.Format(Properties.Resources.ReadFactoryCalibrationValuesErrorResponseReceived + errorText), MessageTypes.Error);
                        }
                    }
                    //print invalid response received
                    else
                    {
                        //log invalid response received
                        messageRepository.AddNewMessage(string.Format(Properties.Resources.ReadFactoryCalibrationValuesInvalidResponseReceived), MessageTypes.Error);
                    }
                }
                try
                {
                    byte[] errorResponse = null;
                    // This flag is set before the save request, so the outer catch only reports a
                    // factory-read failure for exceptions raised while reading the factory table.
                    IsReadServiceSuccessful = true;
                    // Service to save calibration values
                    errorResponse = (await onlineOperationsService.ExecuteSaveCalibrationServiceAsync((byte)projectOrganiserViewModel.ChosenHeader?.SlotNo, (byte)CalibrationMethod.CalibrationWithStandardWeightAfterConfiguringThreePoints, SaveZeroWeight, ZeroPointRawCount, SaveSpan1Weight, Span1PointRawCount, SaveSpan2Weight, Span2PointRawCount));

                    //If received error response print successful message
                    if (errorResponse != null && errorResponse.Length >= 2)
                    {
                        if (errorResponse[0] == 0x0 && errorResponse[1] == 0x0)
                        {
                            // Any weight or count still equal to the skip marker from
                            // IsZeroValueCalibrated, IsSpan1ValueCalibrated or
                            // IsSpan2ValueCalibrated is logged as "Skipped" rather than as the raw
                            // number.
                            messageRepository.AddNewMessage(string.Format(Properties.Resources.SaveCalibrationValuesSuccessfulUser,
                                SaveZeroWeight != int.MaxValue ? SaveZeroWeight.ToString() : "Skipped",
                                ZeroPointRawCount != int.MaxValue ? ZeroPointRawCount.ToString() : "Skipped",
                                SaveSpan1Weight != int.MaxValue ? SaveSpan1Weight.ToString() : "Skipped",
                                Span1PointRawCount != int.MaxValue ? Span1PointRawCount.ToString() : "Skipped",
                                SaveSpan2Weight != int.MaxValue ? SaveSpan2Weight.ToString() : "Skipped",
                                Span2PointRawCount != int.MaxValue ? Span2PointRawCount.ToString() : "Skipped",
                                CalibrationSettings[4].Unit),
                                MessageTypes.Information);
                        }
                        else
                        {
                            var errorText = projectOrganiserViewModel.ChosenHeader.Header.ErrorCodeList.SingleOrDefault(err => err.Value == BitConverter.ToInt16(errorResponse, 0))?.Text;
                            //log error message with description in errorCode if error response received
                            messageRepository.AddNewMessage(string.Format(Properties.Resources.SaveCalibrationValuesErrorResponseReceived + errorText), MessageTypes.Error);
                        }
                    }
                    //print invalid response received
                    else
                    {
                        //log invalid response received
                        messageRepository.AddNewMessage(string.Format(Properties.Resources.SaveCalibrationValuesInvalidResponseReceived), MessageTypes.Error);
                    }
                }
                catch (Exception ex)
                {
                    //log error message if service request failed
                    messageRepository.AddNewMessage(string.Format(Properties.Resources.SaveCalibrationValuesCommunicationErrorOccurred), MessageTypes.Error);
                    logger.Log(ex, ex.Message, LogLevel.Error);
                }
            }
            catch (Exception ex)
            {
                if (!IsReadServiceSuccessful)
                {
                    //log failure message if read factory calibration settings service failed
                    messageRepository.AddNewMessage(string.Format(Properties.Resources.ReadFactoryCalibrationValuesCommunicationErrorOccurred), MessageTypes.Error);
                    logger.Log(ex, ex.Message, LogLevel.Error);
                }
            }
        }

        /// <summary>
        /// This function is used to add load cell calibration settings to collection
        /// </summary>
        private void InitiateCalibrationSettings()
        {
            //fill only if calibrationsettings is empty
            if (calibrationSettings != null && calibrationSettings.Count <= 0)
            {
                // The order of the rows is fixed, and code elsewhere reads them by index: 0 is
                // rated capacity, 1 rated output, 2 number of load cells, 3 maximum capacity, 4
                // minimum division, 5 decimal point.
                CalibrationSettings.Add(new UserCalibrationSetting(index: 1, title: Properties.Resources.LoadcellRatedCapacity, value: string.Empty, unit: string.Empty));
                CalibrationSettings.Add(new UserCalibrationSetting(index: 2, title: Properties.Resources.LoadcellRatedoutput, value: string.Empty, unit: string.Empty));
                CalibrationSettings.Add(new UserCalibrationSetting(index: 3, title: Properties.Resources.NumberOfLoadcellsInConnection, value: string.Empty, unit: string.Empty));
                CalibrationSettings.Add(new UserCalibrationSetting(index: 4, title: Properties.Resources.LoadcellMaximumWeighingCapacity, value: string.Empty, unit: string.Empty));
                CalibrationSettings.Add(new UserCalibrationSetting(index: 5, title: Properties.Resources.MinimumDivision, value: string.Empty, unit: string.Empty));
                CalibrationSettings.Add(new UserCalibrationSetting(index: 6, title: Properties.Resources.DecimalPointPosition, value: string.Empty, unit: string.Empty));
            }
        }

        /// <summary>
        /// This function returns formatted Minimum Division
        /// </summary>
        /// <param name="minimumDivisionCode">step5 value</param>
        /// <returns> step5 value formatted string</returns>
        private string GetFormattedMinimumDivision(byte minimumDivisionCode)
        {
            try
            {
                string val = null;
                // The device sends a code, not the division itself: 0 to 5 map to 1, 2, 5, 10, 20
                // and 50. Any other code gives null.
                switch (minimumDivisionCode)
                {
                    case 0x0:
                        val = "1";
                        break;
                    case 0x1:
                        val = "2";
                        break;
                    case 0x2:
                        val = "5";
                        break;
                    case 0x3:
                        val = "10";
                        break;
                    case 0x4:
                        val = "20";
                        break;
                    case 0x5:
                        val = "50";
                        break;
                    default:
                        break;
                }
                return val;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// This function returns formatted Decimal Point Position
        /// </summary>
        /// <param name="position">position value</param>
        /// <returns> position value formatted string</returns>
        private string GetFormmatedDecimalPointPosition(byte position)
        {
            try
            {
                string val = null;
                // Codes 0 to 4 map to a factor of 1 down to 0.0001. Any other code gives an empty
                // string.
                switch (position)
                {
                    case 0x0:
                        val = "x 1";
                        break;
                    case 0x1:
                        val = "0 x 0.1";
                        break;
                    case 0x2:
                        val = "0 x 0.01";
                        break;
                    case 0x3:
                        val = "0 x 0.001";
                        break;
                    case 0x4:
                        val = "0 x 0.0001";
                        break;
                    default:
                        val = string.Empty;
                        break;
                }
                return val;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// This function returns formatted Load cell rated output
        /// </summary>
        /// <param name="val">val value</param>
        /// <returns>val value formatted string</returns>
        private string GetFormattedLoadcellRatedOutput(byte val)
        {
            // The device sends the upper limit minus one. For example, code 2 is shown as "0.0 to
            // 3".
            decimal ratedOutputValue = val + 1;
            return string.Format("0.0 to {0}", ratedOutputValue);
        }

        /// <summary>
        /// This function returns unit values
        /// </summary>
        /// <param name="unitValue">unit value</param>
        /// <returns>unit value unit</returns>
        private string GetStepUnit(byte unitValue)
        {
            try
            {
                string unit;
                // Codes 0 to 3 map to kg, g, lb and t. Any other code falls back to the mV/V
                // label.
                switch (unitValue)
                {
                    case 0x0:
                        unit = Properties.Resources.Kg;
                        break;
                    case 0x1:
                        unit = Properties.Resources.Gram;
                        break;
                    case 0x2:
                        unit = Properties.Resources.Lb;
                        break;
                    case 0x3:
                        unit = Properties.Resources.Ton;
                        break;
                    default:
                        unit = Properties.Resources.MilliVoltToVolt;
                        break;
                }
                return unit;
            }
            catch (Exception)
            {

                throw;
            }
        }

        /// <summary>
        /// This function is used clear all readed calibration setting
        /// </summary>
        void ClearStepReadSettings()
        {
            try
            {
                //clear load cell calibration settings
                foreach (var setting in CalibrationSettings)
                {
                    // Only values and units are cleared. The titles stay, so the rows remain
                    // visible.
                    setting.Value = string.Empty;
                    setting.Unit = string.Empty;
                }

                //set flag false for further use
                readSettingsDone = false;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// This function is used determine zero value should be send in save calib message or not
        /// </summary>
        private void IsZeroValueCalibrated()
        {
            try
            {
                if (!calibrateZeroDone)
                {
                    // int.MaxValue marks a skipped point. Cast to uint it stays 2147483647, and
                    // the save message compares against int.MaxValue to print "Skipped" in place
                    // of the number.
                    this.saveZeroWeight = (uint)skippedCalibrationValue;
                    this.ZeroPointRawCount = skippedCalibrationValue;
                    messageRepository.AddNewMessage(string.Format(Properties.Resources.CalibrateZeroSkipped, "Skipped"), MessageTypes.Information);
                }
                else
                {
                    // A recorded zero is saved with the weight that was sent when it was recorded.
                    this.saveZeroWeight = ZeroWeight;
                }
            }
            catch (Exception)
            {

                throw;
            }
        }

        /// <summary>
        /// This function is used determine span 1 value should be send in save calib message or not
        /// </summary>
        private void IsSpan1ValueCalibrated()
        {
            try
            {
                if (!calibrateSpan1Done)
                {
                    this.saveSpan1Weight = (uint)skippedCalibrationValue;
                    this.Span1PointRawCount = skippedCalibrationValue;
                    // With three points, a skipped span 1 is reported by IsSpan2ValueCalibrated
                    // together with span 2, so the message here is limited to the two-point
                    // method.
                    if (SelectedCalibrationMethod == CalibrationMethod.CalibrationWithStandardWeightAfterConfiguringTwoPoints)
                    {
                        messageRepository.AddNewMessage(string.Format(Properties.Resources.CalibrateSpan1Skipped, "Skipped"), MessageTypes.Information);
                    }
                }
                else
                {
                    this.saveSpan1Weight = Span1Weight;
                }
            }
            catch (Exception)
            {

                throw;
            }
        }

        /// <summary>
        /// This function is used determine span 2 value should be send in save calib message or not
        /// </summary>
        private void IsSpan2ValueCalibrated()
        {
            try
            {
                if (!calibrateSpan2Done)
                {
                    this.saveSpan2Weight = (uint)skippedCalibrationValue;
                    this.Span2PointRawCount = skippedCalibrationValue;
                    // The log message depends on which spans were recorded, so the user sees which
                    // of span 1 and span 2 were skipped.
                    if (!calibrateSpan1Done)
                    {
                        this.messageRepository.AddNewMessage(string.Format(Properties.Resources.CalibrateSpan1SkippedSpan1CalibrateSpan2Weight, "Skipped"), MessageTypes.Information);
                    }
                    else
                    {
                        this.messageRepository.AddNewMessage(string.Format(Properties.Resources.CalibrateSpan2Skipped, "Skipped"), MessageTypes.Information);
                    }
                }
                else
                {
                    this.saveSpan2Weight = Span2Weight;
                    if (!calibrateSpan1Done)
                    {
                        this.messageRepository.AddNewMessage(string.Format(Properties.Resources.CalibrateSpan1Skipped, "Skipped"), MessageTypes.Information);
                    }
                }
            }
            catch (Exception)
            {

                throw;
            }
        }

        /// <summary>
        /// This function is to validate standard weights
        /// </summary>
        /// <returns></returns>
        private bool ValidateStandardWeight()
        {
            bool isValidWeight = false;
            try
            {
                // Calibration without weight uses no standard weights, so any values are accepted.
                if (CalibrationMethod.CalibrationWithoutWeight == selectedCalibrationMethod)
                {
                    return true;
                }
                // Span 1 must exceed zero by 2% of the maximum weighing capacity times the number
                // of load cells. For example, with a capacity of 1000 and 4 cells the margin is
                // 0.02 × 1000 × 4 = 80, so with zero at 0 span 1 must be above 80.
                if (CalibrationMethod.CalibrationWithStandardWeightAfterConfiguringTwoPoints == selectedCalibrationMethod && this.Span1Weight > this.ZeroWeight + 0.02 * (Convert.ToDouble(CalibrationSettings[3]?.Value)) * (Convert.ToDouble(CalibrationSettings[2]?.Value)))
                {
                    isValidWeight = true;
                }

                if (CalibrationMethod.CalibrationWithStandardWeightAfterConfiguringThreePoints == selectedCalibrationMethod)
                {
                    // For three points, the same 2% margin applies twice, so the weights must
                    // satisfy zero < span 1 < span 2 with that gap between each pair. With a
                    // margin of 80, zero 0, span 1 1000 and span 2 2000 pass, but a span 2 of 1050
                    // fails.
                    if (this.Span2Weight > this.Span1Weight + 0.02 * (Convert.ToDouble(CalibrationSettings[3]?.Value)) * (Convert.ToDouble(CalibrationSettings[2]?.Value)))
                    {
                        if (this.Span1Weight > this.ZeroWeight + 0.02 * (Convert.ToDouble(CalibrationSettings[3]?.Value)) * Convert.ToDouble(CalibrationSettings[2]?.Value))
                        {
                            isValidWeight = true;
                        }
                    }
                }

                return isValidWeight;
            }
            catch (Exception)
            {

                throw;
            }
        }

        /// <summary>
        /// Function to reset standard weights to default
        /// </summary>
        private void ResetStandardWeight()
        {
            try
            {
                ZeroWeight = 0;
                // Both spans are reset to the maximum capacity times the number of load cells, and
                // zero is reset to 0. Non-numeric settings make Convert throw.
                int selectedZeroWeight = System.Convert.ToInt32(CalibrationSettings[3].Value) * System.Convert.ToInt32(CalibrationSettings[2].Value);
                uint selectedVal = (uint)selectedZeroWeight;
                Span1Weight = (uint)selectedZeroWeight;
                Span2Weight = selectedVal;

                SaveZeroWeight = 0;
                SaveSpan1Weight = 0;
                SaveSpan2Weight = 0;
                ZeroPointRawCount = 0;
                Span1PointRawCount = 0;
                Span2PointRawCount = 0;
                previousSpan1Weight = 0;
                previousSpan2Weight = 0;
                previousZeroWeight = 0;
                GrossZeroWeight = 0;
                GrossSpanWeight = 0;
                // The current method becomes the baseline, so the next pass through step 3 does
                // not ask again.
                previousSelectedCalibrationMethod = SelectedCalibrationMethod;
                // This is cleared so that the method is sent to the device again.
                selectCalibrationMethodSuccessful = false;
                isExecutedFirsttime = false;
                calibrateZeroDone = false;
                calibrateSpan1Done = false;
                calibrateSpan2Done = false;
            }
            catch (Exception)
            {

                throw;
            }
        }
        /// <summary>
        /// This function is to check the standard weights are changed
        /// </summary>
        /// <returns></returns>
        private bool CheckPreviousStandardWeight()
        {
            try
            {
                bool standardWeightChanged = false;
                bool? confirmation;
                // Only after the weights were confirmed once, and only when one of them changed,
                // is the user asked. Cancelling restores the earlier weights.
                if (isExecutedFirsttime)
                {
                    if (previousZeroWeight != ZeroWeight || previousSpan1Weight != Span1Weight || previousSpan2Weight != Span2Weight)
                    {
                        confirmation = customDialogService.ShowMessageBox(Properties.Resources.ChangingCalibrationWeightClearCalibrationValues, Properties.Resources.Calibration, MIOMessageBoxButtons.OKCancel, isInformationOnlyMessageBox: false);

                        if (confirmation != null && confirmation == true)
                        {
                            ZeroPointRawCount = 0;
                            Span1PointRawCount = 0;
                            Span2PointRawCount = 0;
                            GrossZeroWeight = 0;
                            GrossSpanWeight = 0;
                            standardWeightChanged = true;
                        }
                        else
                        {
                            // The user kept the recorded points, so the weights that produced them
                            // are restored.
                            ZeroWeight = previousZeroWeight;
                            Span1Weight = previousSpan1Weight;
                            Span2Weight = previousSpan2Weight;
                        }
                    }
                }
                return standardWeightChanged;
            }
            catch (Exception)
            {

                throw;
            }
        }

        #region IDisposable

        /// <summary>
        /// Dispose function
        /// </summary>
        public void Dispose()
        {
            // The current step is released so the bound view stops showing it.
            CurrentStep = null;
        }
        #endregion

        #region Commands

        /// <summary>
        /// This command is used to handle Back button in UI
        /// </summary>
        public ICommand BackCommand { get; private set; }

        /// <summary>
        /// This command is used to handle Next button in UI
        /// </summary>
        public ICommand NextCommand { get; private set; }

        /// <summary>
        /// This command is used to read calibration settings
        /// </summary>
        public ICommand ReadCalibrationSettingsCommand { get; private set; }

        /// <summary>
        /// This command is used to switch to calibration mode
        /// </summary>
        public ICommand SwitchToCalibrationModeCommand { get; private set; }

        /// <summary>
        /// This command is used to calibrate zero point
        /// </summary>
        public ICommand CalibrateZeroCommand { get; private set; }

        /// <summary>
        /// This command is used to calibrate span1 point
        /// </summary>
        public ICommand CalibrateSpan1Command { get; private set; }

        /// <summary>
        /// This command is used to calibrate span2 point
        /// </summary>
        public ICommand CalibrateSpan2Command { get; private set; }

        /// <summary>
        /// This command is used to save calibration values
        /// </summary>
        public ICommand SaveCalibrationValuesCommand { get; private set; }

        /// <summary>
        /// This command is used to exit calibration
        /// </summary>
        public ICommand ExitCalibrationCommand { get; private set; }

        #endregion Commands

        #region Properties

        //Variable to store current step
        private UserCalibrationStep currentStep;
        public UserCalibrationStep CurrentStep
        {
            get { return currentStep; }
            set
            {
                currentStep = value;
                RaisePropertyChanged("CurrentStep");
            }
        }

        private CalibrationMethod selectedCalibrationMethod;
        public string SelectedCalibrationMethodName
        {
            get { return selectedCalibrationMethodName; }
            set
            {
                selectedCalibrationMethodName = value;
                RaisePropertyChanged("SelectedCalibrationMethodName");
            }
        }

        /// <summary>
        /// This function is used to hold all calibration steps and messages
        /// </summary>
        public ObservableCollection<UserCalibrationStep> CalibrationSteps
        {
            get
            {
                // Each read of this property builds a new collection of step objects from the
                // current resource strings. The step objects are never shared between reads, so
                // code compares steps by StepIndex. Index i holds the step with StepIndex i + 1.
                return new ObservableCollection<UserCalibrationStep>
                {
                    // add calibration step -1
                    new UserCalibrationStep(index:1,title:Properties.Resources.ConfirmLoadcellConfiguration,isEnabled:true,action: Properties.Resources.ClickReadButtonToTeadLoadCellConfiuration,info: Properties.Resources.ConfirmLoadcellConfigurationandClickToConfirm),

                    // add calibration step -2
                    new UserCalibrationStep(index:2,title:Properties.Resources.SwitchToCalibrationMode,isEnabled:false,action: Properties.Resources.ClickCalibrationModeToSwitchToCalibration,info: ""),

                    // add calibration step -3
                    new UserCalibrationStep(index:3,title:Properties.Resources.SelectCalibrationMethod,isEnabled:false,action: "",info:Properties.Resources.SelectCalibrationMode),

                    // add calibration step -4
                    new UserCalibrationStep(index:4,title:Properties.Resources.SetStandardWeightStep,isEnabled:false,action: "",info:Properties.Resources.ClickNextToProceed),

                    // add calibration step -5
                    new UserCalibrationStep(index:5,title:Properties.Resources.ZeroCalibration,isEnabled:false,action: Properties.Resources.MakeSureScaleIsEmpty,info:""),

                    // add calibration step -6
                    new UserCalibrationStep(index:6,title:Properties.Resources.SpanCalibration,isEnabled:false,action: "",info:""),

                    // add calibration step -7
                    new UserCalibrationStep(index:7,title:Properties.Resources.SaveCalibrationValues,isEnabled:false,action: Properties.Resources.ClickSaveButtonToSaveCalibrationValues,info: "")
                };
            }
        }

        public CalibrationMethod SelectedCalibrationMethod
        {
            get { return selectedCalibrationMethod; }
            set
            {
                selectedCalibrationMethod = value;
                // Every method change also updates the localized name used in log messages and in
                // SelectedCalibrationMethodName.
                switch (SelectedCalibrationMethod)
                {
                    case CalibrationMethod.CalibrationWithStandardWeightAfterConfiguringTwoPoints:
                        selectedMethod = Properties.Resources.CalibrationWithStandardWeightTwoPoint;
                        break;
                    case CalibrationMethod.CalibrationWithStandardWeightAfterConfiguringThreePoints:
                        selectedMethod = Properties.Resources.CalibrationWithStandardWeightThreePoint;
                        break;
                    case CalibrationMethod.CalibrationWithoutWeight:
                        selectedMethod = Properties.Resources.CalibrationWithoutWeight;
                        break;
                    case CalibrationMethod.RestoreFactoryCalibration:
                        selectedMethod = Properties.Resources.RestoreFactoryCalibration;
                        break;
                    default:
                        break;
                }
                SelectedCalibrationMethodName = string.Format(Properties.Resources.SelectedCalibrationMethodName, selectedMethod);
                RaisePropertyChanged("SelectedCalibrationMethod");
            }
        }

        /// <summary>
        /// This public variable getter and setter to notify placeStandardWeightSpan1Message changes to UI
        /// </summary>
        public string PlaceStandardWeightSpan1
        {
            get { return placeStandardWeightSpan1; }
            set
            {
                placeStandardWeightSpan1 = value;
                RaisePropertyChanged("PlaceStandardWeightSpan1");
            }
        }

        /// <summary>
        /// This public variable getter and setter to notify placeStandardWeightSpan2Message changes to UI
        /// </summary>
        public string PlaceStandardWeightSpan2
        {
            get { return placeStandardWeightSpan2; }
            set
            {
                placeStandardWeightSpan2 = value;
                RaisePropertyChanged("PlaceStandardWeightSpan2");
            }
        }

        /// <summary>
        /// This public variable getter and setter to notify unit changes to UI
        /// </summary>
        public string Unit
        {
            get { return unit; }
            set
            {
                unit = value;
                RaisePropertyChanged("Unit");
            }
        }

        /// <summary>
        /// This public variable getter and setter to notify step count changes to UI
        /// </summary>
        public int StepCount
        {
            get { return stepCount; }
            set
            {
                stepCount = value;
                RaisePropertyChanged("StepCount");
            }
        }

        /// <summary>
        /// This function is used access the loadcell settings collection from UI control part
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
        /// This public variable getter and setter to notify nextButtonEnabling changes to UI
        /// </summary>
        public bool IsNextButtonEnabled
        {
            get { return isNextButtonEnabled; }
            set
            {
                isNextButtonEnabled = value;
                RaisePropertyChanged("IsNextButtonEnabled");
            }
        }

        /// <summary>
        /// This public variable getter and setter to notify backButtonEnabling changes to UI
        /// </summary>
        public bool IsBackButtonEnabled
        {
            get { return isBackButtonEnabled; }
            set
            {
                isBackButtonEnabled = value;
                RaisePropertyChanged("IsBackButtonEnabled");
            }
        }

        /// <summary>
        /// This public variable getter and setter to notify exitButtonEnabling changes to UI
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

        /// <summary>
        /// This public variable getter and setter to notify readSettingsDone changes
        /// </summary>
        public bool ReadSettingsDone
        {
            get { return readSettingsDone; }
            set
            {
                readSettingsDone = value;
                // The name raised here is the property name.
                RaisePropertyChanged("ReadSettingsDone");
            }
        }

        /// <summary>
        /// This public variable getter and setter to notify ReadServiceSuccessful changes
        /// </summary>
        public bool IsReadServiceSuccessful
        {
            get { return isReadServiceSuccessful; }
            set
            {
                isReadServiceSuccessful = value;
                RaisePropertyChanged("IsReadServiceSuccessful");
            }
        }

        /// <summary>
        /// This public variable getter and setter to notify span1Weight changes to UI
        /// </summary>
        public uint Span1Weight
        {
            get { return span1Weight; }
            set
            {
                span1Weight = value;
                RaisePropertyChanged("Span1Weight");
            }
        }

        /// <summary>
        /// This public variable getter and setter to notify span2Weight changes to UI
        /// </summary>
        public uint Span2Weight
        {
            get { return span2Weight; }
            set
            {
                span2Weight = value;
                RaisePropertyChanged("Span2Weight");
            }
        }

        /// <summary>
        /// This public variable getter and setter to notify zeroWeight changes to UI
        /// </summary>
        public uint ZeroWeight
        {
            get { return zeroWeight; }
            set
            {
                zeroWeight = value;
                RaisePropertyChanged("ZeroWeight");
            }
        }


        public uint maxWeight;
        /// <summary>
        /// This public variable getter and setter to notify maxWeight changes to UI
        /// </summary>
        public uint MaxWeight
        {
            get { return maxWeight; }
            set
            {
                maxWeight = value;
                RaisePropertyChanged("MaxWeight");
            }
        }


        /// <summary>
        /// This public variable getter and setter to notify saveZeroWeight changes to UI
        /// </summary>
        public uint SaveZeroWeight
        {
            get { return saveZeroWeight; }
            set
            {
                saveZeroWeight = value;
                RaisePropertyChanged("SaveZeroWeight");
            }
        }

        /// <summary>
        /// This public variable getter and setter to notify saveSpan1Weight changes to UI
        /// </summary>
        public uint SaveSpan1Weight
        {
            get { return saveSpan1Weight; }
            set
            {
                saveSpan1Weight = value;
                RaisePropertyChanged("SaveSpan1Weight");
            }
        }

        /// <summary>
        /// This public variable getter and setter to notify saveSpan2Weight changes to UI
        /// </summary>
        public uint SaveSpan2Weight
        {
            get { return saveSpan2Weight; }
            set
            {
                saveSpan2Weight = value;
                RaisePropertyChanged("SaveSpan2Weight");
            }
        }

        /// <summary>
        /// This public variable getter and setter to notify zeroPointRawCount changes to UI
        /// </summary>
        public int ZeroPointRawCount
        {
            get { return zeroPointRawCount; }
            set
            {
                zeroPointRawCount = value;
                RaisePropertyChanged("ZeroPointRawCount");
            }
        }

        /// <summary>
        /// This public variable getter and setter to notify span1PointRawCount changes to UI
        /// </summary>
        public int Span1PointRawCount
        {
            get { return span1PointRawCount; }
            set
            {
                span1PointRawCount = value;
                RaisePropertyChanged("Span1PointRawCount");
            }
        }


        /// <summary>
        /// This public variable getter and setter to notify grossZeroWeight changes to UI
        /// </summary>
        public uint GrossZeroWeight
        {
            get { return grossZeroWeight; }
            set
            {
                grossZeroWeight = value;
                RaisePropertyChanged("GrossZeroWeight");
            }
        }

        /// <summary>
        /// This public variable getter and setter to notify grossSpanWeight changes to UI
        /// </summary>
        public uint GrossSpanWeight
        {
            get { return grossSpanWeight; }
            set
            {
                grossSpanWeight = value;
                RaisePropertyChanged("GrossSpanWeight");
            }
        }

        /// <summary>
        /// This public variable getter and setter to notify span2PointRawCount changes to UI
        /// </summary>
        public int Span2PointRawCount
        {
            get { return span2PointRawCount; }
            set
            {
                span2PointRawCount = value;
                RaisePropertyChanged("Span2PointRawCount");
            }
        }

        public bool IsLoadcellUserCalibrationTabEnabled
        {
            get { return isLoadcellUserCalibrationTabEnabled; }
            set { isLoadcellUserCalibrationTabEnabled = value; RaisePropertyChanged("IsLoadcellUserCalibrationTabEnabled"); }
        }

        #endregion Properties
    }
}
