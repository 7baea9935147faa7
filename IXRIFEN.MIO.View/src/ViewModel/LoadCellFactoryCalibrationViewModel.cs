/*
 * Backs a load cell factory calibration tab. Its one command reads the stored calibration set from
 * the module in the selected slot and then writes it straight back as the factory calibration. The
 * read reply is parsed into six bindable weight and raw-count properties, and these values go
 * unchanged into the save call. Every outcome is reported through the log message repository. A
 * messenger registration keeps the tab's enabled flag in step with the global add-module dialog
 * flag, and the IsReadServiceSuccessful flag, set between the two service calls, splits exceptions
 * into read or save failures.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using IXRIFEN.MIO.DataControl.Services;
using IXRIFEN.MIO.Infrastructure;
using IXRIFEN.MIO.View.Services;
using IXRIFEN.MIO.View.TreeView;
using System;
using System.Linq;
using System.Windows.Input;
using IXRIFEN.MIO.DataControlLogic.Models;
using IXRIFEN.MIO.DataControl.Repositories;
using IXRIFEN.MIO.View.Properties;

namespace IXRIFEN.MIO.View.ViewModel
{
    public class LoadCellFactoryCalibrationViewModel : ViewModelBase
    {
        private IOnlineOperationsService onlineOperationsService;
        private ProjectOrganiserViewModel projectOrganiserViewModel;
        private ILogMessageRepository messageRepository;
        private ILogger logger;
        private IMessageDialogService messageDialogService;
        private ICustomDialogService customDialogService;
        private IOfflineOperationsService offlineOperationsService;
        /// <summary>
        /// Zero-point calibration weight taken from the read reply; it pairs with
        /// zeroPointRawCount, and the two span fields below pair the same way.
        /// </summary>
        private uint saveZeroWeight;
        private int zeroPointRawCount;
        private uint saveSpan1Weight;
        private int span1PointRawCount;
        private uint saveSpan2Weight;
        private int span2PointRawCount;
        /// <summary>
        /// Initialised to true so the save button begins enabled.
        /// </summary>
        private bool isSaveFactoryCalibrationButtonEnable = true;
        private string parameterUnit;
        private string weightUnit;
        /// <summary>
        /// Set false at the start of each save attempt and true once the read reply has been
        /// parsed; the catch block uses it to tell read failures from save failures.
        /// </summary>
        private bool isReadServiceSuccessful;
        private bool isLoadcellFactoryCalibrationTabEnabled = true;

        public LoadCellFactoryCalibrationViewModel(ProjectOrganiserViewModel projectOrganiserViewModel
            , ILogMessageRepository messageRepository, ILogger logger  
            , IMessageDialogService messageDialogService, ICustomDialogService customDialogService, IOfflineOperationsService offlineOperationsService
            , IOnlineOperationsService onlineOperationsService)
        {
            // The command is created before the services are assigned, which works because the
            // lambda only touches them when it runs.
            InitializeCommand();
            this.messageDialogService = messageDialogService;
            this.onlineOperationsService = onlineOperationsService; 
            this.projectOrganiserViewModel = projectOrganiserViewModel;
            this.messageRepository = messageRepository;
            this.logger = logger;
            this.customDialogService = customDialogService;
            this.offlineOperationsService = offlineOperationsService;
            // Token-filtered registration: only string messages sent with the token
            // NonModelDialogOpen reach the handler, and their content is ignored.
            Messenger.Default.Register<string>(this, "NonModelDialogOpen", EnableDisableLoadcellFactoryCalibrationrTab);
            // Makes the tab start disabled when the add-module dialog is already open at
            // construction, without waiting for a message.
            if (Constants.IsAddModuleDialogueOpen)
            {
                this.IsLoadcellFactoryCalibrationTabEnabled = false;
            }
        }
        private void InitializeCommand()
        {
            // CanExecute always returns true, so the command never disables itself.
            this.SaveFactoryCalibrationCommand = new RelayCommand(() => SaveFactoryCalibration(), () => true);
        }

        public ICommand SaveFactoryCalibrationCommand { get; set; }
        /// <summary>
        /// Runs as async void, so callers cannot await it; every exception is caught below rather
        /// than escaping to the dispatcher.
        /// </summary>
        private async void SaveFactoryCalibration()
        {
            try
            {
                // Reset first so that an exception in the read step is classified as a read
                // failure, even after an earlier successful run.
                this.IsReadServiceSuccessful = false;
                messageRepository.AddNewMessage(string.Format(Resources.SaveFactoryCalibrationValuesInitiated), MessageTypes.Information);
                // The constant 2 is passed to the read service as given. A null ChosenHeader makes
                // the nullable-to-byte cast throw, and that ends in the catch block as a read
                // communication error.
                var response = await onlineOperationsService.ExecuteReadCalibrationDataServiceAsync((byte)projectOrganiserViewModel.ChosenHeader?.SlotNo,
                                                                                                               2);
                // Exactly 27 bytes are accepted: two status bytes, one byte not read here, then
                // six 4-byte fields at offsets 3, 7, 11, 15, 19 and 23, the last ending at byte
                // 26.
                if (response != null && response.Length == 27)
                {
                    // Both status bytes zero means success; any other pair is treated as a device
                    // error code.
                    if (response[0] == 0 && response[1] == 0)
                    {
                        // BitConverter uses host byte order; on a little-endian host, bytes 10 27
                        // 00 00 at offsets 3 to 6 give a zero weight of 10000.
                        SaveZeroWeight = BitConverter.ToUInt32(response, 3);
                        ZeroPointRawCount = BitConverter.ToInt32(response, 7);
                        SaveSpan1Weight = BitConverter.ToUInt32(response, 11);
                        Span1PointRawCount = BitConverter.ToInt32(response, 15);
                        SaveSpan2Weight = BitConverter.ToUInt32(response, 19);
                        Span2PointRawCount = BitConverter.ToInt32(response, 23);
                        // Set before the save call so that any later exception, including one from
                        // the save or from the unit lookup, is reported as a save failure.
                        IsReadServiceSuccessful = true;
                        // The values just read are written back unchanged, with 3 passed where the
                        // read passed 2.
                        var errorResponse = await onlineOperationsService.ExecuteSaveCalibrationServiceAsync((byte)projectOrganiserViewModel.ChosenHeader?.SlotNo,
                                                                                                                 3,
                                                                                                                 SaveZeroWeight,
                                                                                                                 ZeroPointRawCount,
                                                                                                                 SaveSpan1Weight,
                                                                                                                 Span1PointRawCount,
                                                                                                                 SaveSpan2Weight,
                                                                                                                 Span2PointRawCount);
                        // Runs after the save and before its reply is checked. If no parameter
                        // matches the Unit name, or no option matches, FirstOrDefault yields null
                        // and the member access throws; the catch then reports a save
                        // communication error.
                        parameterUnit = projectOrganiserViewModel.ChosenHeader.ParametersList.FirstOrDefault(u => u.Name.Equals(Resources.Unit)).Value;
                        // The parameter's Value string is parsed as an integer and matched against
                        // option Ids; for example, a Value of "2" selects the option whose Id is
                        // 2, and that option's text becomes the unit name.
                        weightUnit = projectOrganiserViewModel.ChosenHeader.ParametersList.FirstOrDefault(u => u.Name.Equals(Resources.Unit)).EditMethod.Options.FirstOrDefault(p => p.Id == Convert.ToInt32(parameterUnit)).text;
                        // Only the first two bytes of the save reply are examined, so longer
                        // replies are accepted.
                        if (errorResponse != null && errorResponse.Length >= 2)
                        {
                            if (errorResponse[0] == 0 && errorResponse[1] == 0)
                            {
                                // The success format receives the six values followed by the unit
                                // name, in that order.
                                messageRepository.AddNewMessage(string.Format(Resources.SaveCalibrationValuesSuccessful,
                                                                                            SaveZeroWeight,
                                                                                            ZeroPointRawCount,
                                                                                            SaveSpan1Weight,
                                                                                            Span1PointRawCount,
                                                                                            SaveSpan2Weight,
                                                                                            Span2PointRawCount,
                                                                                            weightUnit),
                                                                                            MessageTypes.Information);
                            }
                            else
                            {
                                // The first two reply bytes are read as a 16-bit code, so bytes 05
                                // 00 give 5 on a little-endian host. SingleOrDefault throws if two
                                // list entries share that value. An unknown code leaves error
                                // null, so only the prefix text is logged.
                                var error = projectOrganiserViewModel.ChosenHeader.Header.ErrorCodeList.SingleOrDefault(err => err.Value == BitConverter.ToInt16(errorResponse, 0))?.Text;
                                messageRepository.AddNewMessage(string.Format(Resources.SaveCalibrationValuesErrorResponseReceived + error?.ToString()),
                                                                                                    MessageTypes.Error);
                            }
                        }
                        else
                        {
                            messageRepository.AddNewMessage(string.Format(Resources.SaveCalibrationValuesInvalidResponseReceived),
                                                                                                    MessageTypes.Error);
                        }
                    }
                    else
                    {
                        // Copies just the two status bytes so the same 16-bit code lookup as the
                        // save path can be applied.
                        byte[] errorResp = response.Take(2).ToArray();
                        var error = projectOrganiserViewModel.ChosenHeader.Header.ErrorCodeList.SingleOrDefault(err => err.Value == BitConverter.ToInt16(errorResp, 0))?.Text;
                        messageRepository.AddNewMessage(string.Format(Resources.ReadCalibrationValuesErrorResponseReceived + error?.ToString()),
                                                                                                    MessageTypes.Error);
                    }
                }
                else
                {
                    // Reached for a null reply or for one whose length is not 27.
                    messageRepository.AddNewMessage(string.Format(Resources.ReadCalibrationValuesInvalidResponseReceived),
                                                                                                    MessageTypes.Error);
                }                                                                                                 
            }
            catch (Exception ex)
            {
                // The flag decides which message the user sees; both branches also pass the
                // exception to the logger at error level.
                if (!IsReadServiceSuccessful)
                {
                    messageRepository.AddNewMessage(string.Format(Resources.ReadCalibrationValuesCommunicationErrorOccurred),
                                                                                                     MessageTypes.Error);
                    logger.Log(ex, ex.Message, LogLevel.ERROR);

                }
                else
                {
                    messageRepository.AddNewMessage(string.Format(Resources.SaveCalibrationValuesCommunicationErrorOccurred),
                                                                                                     MessageTypes.Error);
                    logger.Log(ex, ex.Message, LogLevel.ERROR);
                }

            }
        }
        /// <summary>
        /// Ignores the message text and re-reads the global flag, so the tab is disabled while the
        /// add-module dialog is open and enabled otherwise.
        /// </summary>
        private void EnableDisableLoadcellFactoryCalibrationrTab(string obj)
        {
            this.IsLoadcellFactoryCalibrationTabEnabled = !Constants.IsAddModuleDialogueOpen;
        }
        /// <summary>
        /// This setter and the ones below raise PropertyChanged on every assignment, even when the
        /// value is unchanged.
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
        public uint SaveSpan1Weight
        {
            get { return saveSpan1Weight; }
            set
            {
                saveSpan1Weight = value;
                RaisePropertyChanged("SaveSpan1Weight");
            }
        }
        public uint SaveSpan2Weight
        {
            get { return saveSpan2Weight; }
            set
            {
                saveSpan2Weight = value;
                RaisePropertyChanged("SaveSpan2Weight");
            }
        }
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
        /// Changes here notify bindings both when a save attempt resets it and when a read
        /// succeeds.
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
        public int Span1PointRawCount
        {
            get { return span1PointRawCount; }
            set
            {
                span1PointRawCount = value;
                RaisePropertyChanged("Span1PointRawCount");
            }
        }
        public int Span2PointRawCount
        {
            get { return span2PointRawCount; }
            set
            {
                span2PointRawCount = value;
                RaisePropertyChanged("Span2PointRawCount");
            }
        }
        public bool IsSaveFactoryCalibrationButtonEnable
        {
            get { return isSaveFactoryCalibrationButtonEnable; }
            set
            {
                isSaveFactoryCalibrationButtonEnable = value;
                RaisePropertyChanged("IsSaveFactoryCalibrationButtonEnable");
            }
        }
        /// <summary>
        /// Within this class, it changes only through the constructor check and the messenger
        /// handler.
        /// </summary>
        public bool IsLoadcellFactoryCalibrationTabEnabled
        {
            get { return isLoadcellFactoryCalibrationTabEnabled; }
            set
            {
                isLoadcellFactoryCalibrationTabEnabled = value;
                RaisePropertyChanged("IsLoadcellFactoryCalibrationTabEnabled");
            }
        }
    }
}
