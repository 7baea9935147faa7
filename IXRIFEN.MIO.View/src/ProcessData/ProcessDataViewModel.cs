/*
 * A view model for a process data tab that shows the input, output and status channels of the
 * selected header or I/O module, keeps their values current while a device is online, and writes
 * or clears forced output values. It reacts to MvvmLight Messenger notifications (selection,
 * project close, online mode, reset and diagnostic dialog) and to the view's Loaded and Unloaded
 * commands. While the view is loaded and the device is online, ExecutePeriodically calls
 * ReadProcessDataAsync about every 500 ms, which reads each memory area and hands the bytes to the
 * bit and word parsers. The parsers fill the shared channel models found by
 * GetAllChannelsInTheConfiguration. The private forceValueList mirrors what is forced on the
 * device. InitializeForceList fills it from the device, ExecuteWriteForceValues rebuilds it from
 * user edits, and ExecuteClearForceOutput removes entries after a successful clear.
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
using IXRIFEN.MIO.View.ViewModel;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

// Disable warkings related to awaitable that do not return any value in the application
#pragma warning disable CS1998
namespace IXRIFEN.MIO.View.ProcessData
{
    /// <summary>
    /// This class supports the user to monitor the field process values and assists the user to
    /// perform the write operations on the output modules.
    /// @revised 10-Oct-2021
    /// </summary>
    public class ProcessDataViewModel : ViewModelBase, IHitTestVisible
    {
        #region Private Variables 
        /// <summary>
        /// Source to display the channels
        /// </summary>
        private ObservableCollection<ChannelModel> processDataChannels;

        /// <summary>
        /// This variable has the reference to the Custom Dialog Service instance
        /// </summary>
        private ICustomDialogService customDialogService;

        /// <summary>
        /// MultiConfig setting
        /// </summary>
        private ProjectOrganiserViewModel projectOrganiserViewModel;

        /// <summary>
        /// Having reference to the tracing logger
        /// </summary>
        private readonly ILogger logger;

        /// <summary>
        /// This variable holds reference to the message repository
        /// </summary>
        private ILogMessageRepository messageRepository;

        /// <summary>
        /// Having reference to the offline operations service
        /// </summary>
        private readonly IOfflineOperationsService offlineOperationsService;

        /// <summary>
        /// Having reference to the online operations service
        /// </summary>
        private readonly IOnlineOperationsService onlineOperationsService;

        /// <summary>
        /// Holds the reference to the selected module type
        /// </summary>
        private Type selectedModuleType;

        /// <summary>
        /// Flag to indicate whether the user has focused on this window
        /// </summary>
        private bool isViewLoaded = false;

        /// <summary>
        /// Having reference to the cancellation token source instance
        /// </summary>
        CancellationTokenSource processDataCancellationTokenSource;


        /// <summary>
        /// Having reference to the cancellation token instance
        /// </summary>
        CancellationToken processDataCancellationToken;

        /// <summary>
        /// Flag to indicate if the diagnostic dialog has been opened.
        /// </summary>
        private bool diagnosticDialogOpened = false;

        /// <summary>
        /// Flag to check enable write valuse on state
        /// </summary>
        private bool enabledWriteValues = false;
        #endregion

        #region Properties

        /// <summary>
        /// Backing field for IsHitTestVisible. It starts true, so the tab takes input until
        /// something turns it off.
        /// </summary>
        private bool isHitTestVisible = true;

        /// <summary>
        /// False while a special setting of the header turns this tab off (MainView.DisableTab).
        /// </summary>
        public bool IsHitTestVisible
        {
            get { return isHitTestVisible; }
            // MvvmLight's Set stores the value and raises PropertyChanged only when the value
            // actually differs.
            set { Set(ref isHitTestVisible, value); }
        }

        /// <summary>
        /// Backing field for SelectedChannel. The SelectedForcedOutput clear option uses it to find
        /// which forced entry to remove.
        /// </summary>
        private ChannelModel selectedChannel;
        /// <summary>
        /// Gets or sets the ProcessData Header ID based on the condition of the Published data on other values
        /// </summary>
        public ChannelModel SelectedChannel
        {
            get
            {

                return selectedChannel;
            }
            set
            {
                // Unlike the Set-based properties, this setter raises PropertyChanged on every
                // assignment, even when the same channel is assigned again.
                selectedChannel = value;
                RaisePropertyChanged(nameof(SelectedChannel));
            }
        }

        /// <summary>
        /// Backing field for the selected bit row of a bit-splittable channel.
        /// </summary>
        private ChannelBitModel selectedChannelBit;
        /// <summary>
        /// Gets or sets the ProcessData Header ID based on the condition of the Published data on other values
        /// </summary>
        public ChannelBitModel SelectedChannelBit
        {
            get
            {

                return selectedChannelBit;
            }
            set
            {
                selectedChannelBit = value;
                // Selecting a bit also selects its parent channel, so the clear-selected-output
                // action works on the whole channel even when the user picked a single bit row. A
                // null bit clears SelectedChannel as well.
                SelectedChannel = value?.ParentChannel;
                RaisePropertyChanged(nameof(SelectedChannelBit));
            }
        }

        /// <summary>
        /// Gets or sets the State of Main window whether it is offline or online
        /// </summary>
        private bool isOnline = false;
        /// <summary>
        /// Gets or sets the State of Main window whether it is offline or online
        /// </summary>
        public bool IsOnline
        {
            // Read by CanClearForceOutput and OnLoaded. It decides whether clearing is offered and
            // whether polling starts when the view loads.
            get { return isOnline; }
            set
            {
                // Set by the selection handlers from the selected header or rack, and by the
                // online mode activation and deactivation handlers.
                isOnline = value;
                RaisePropertyChanged(nameof(IsOnline));
            }
        }

        /// <summary>
        /// Gets the reference to the logger
        /// </summary>
        public ILogger Logger => this.logger;

        /// <summary>
        /// To Disable Performing Read Business Logic, if the flags is set to true
        /// </summary>
        public bool Flag { get; set; }

        /// <summary>
        /// Gets or sets whether the write values can be activated
        /// </summary>
        public bool EnableWriteValues
        {
            // Mirrors the device's output test mode. It is updated from the
            // EnableDisableWriteValues message and when online mode is activated.
            get { return enabledWriteValues; }
            set
            {
                // The value is stored and announced even when it has not changed.
                enabledWriteValues = value;
                RaisePropertyChanged(nameof(EnableWriteValues));
            }
        }
        /// <summary>
        /// Set this flag to enable write policy and IP address
        /// </summary>
        private bool isEnable;
        /// <summary>
        /// Set the flag value to enable or disable write policy and ip address
        /// </summary>
        public bool IsEnable
        {
            // Bound by the view to enable or disable the write policy and IP address controls.
            get { return isEnable; }
            set
            {
                // False for a project selection and for modules that need a header assembly. For a
                // header it follows IsPrimaryHeader.
                isEnable = value;
                RaisePropertyChanged(nameof(IsEnable));
            }
        }

        /// <summary>
        /// Holds the Process Data Forced write values
        /// </summary>
        private List<ChannelModel> forceValueList = new List<ChannelModel>();
        /// <summary>
        /// Holds the Process Data clear force values
        /// </summary>
        private List<ChannelModel> clearValueList = new List<ChannelModel>();

        /// <summary>
        /// Clear Force Ouput Icommand
        /// </summary>
        public ICommand ClearForceOutputCommand { get; set; }
        /// <summary>
        /// Gets or sets the command run when the view is loaded
        /// </summary>
        public ICommand LoadedCommand { get; set; }

        /// <summary>
        /// Gets or sets the command run when the view is unloaded
        /// </summary>
        public ICommand UnloadedCommand { get; set; }
        /// <summary>
        /// Gets or sets the list of ProcessDataChannels that need to be displayed
        /// </summary>
        public ObservableCollection<ChannelModel> ProcessDataChannels
        {
            // Replacing the whole collection, not its items, is how a new selection is shown. The
            // selection handlers first set it to null and then to a new collection.
            get { return processDataChannels; }
            // This Set overload takes a property expression to get the name it raises. It raises
            // only on an actual change.
            set { Set(() => ProcessDataChannels, ref processDataChannels, value); }
        }

        /// <summary>
        /// Gets or sets the Project Organiser View Model
        /// </summary>
        public ProjectOrganiserViewModel ProjectOrganiserViewModel
        {
            // The project organiser supplies the project list, the chosen header, the chosen base
            // rack, the chosen I/O module and the lock state. Most methods here read it without a
            // null check.
            get { return projectOrganiserViewModel; }
            set { Set(() => ProjectOrganiserViewModel, ref projectOrganiserViewModel, value); }
        }

        #endregion
        #region Constructors
        /// <summary>
        /// Constructor to initializing the object for process data view model
        /// </summary>
        /// <param name="customDialogService">Passing the reference for custom dialog service</param>
        /// <param name="projectOrganiserViewModel">Passing the reference for project organiser view model</param>
        /// <param name="logger">Passing the reference for logger</param>
        /// <param name="messageRepository">Passing the reference for message repository</param>
        /// <param name="offlineOperationsService">Passing the reference for offline operation service</param>
        /// <param name="onlineOperationsService">Passing the reference for online operation service</param>
        public ProcessDataViewModel(ICustomDialogService customDialogService, ProjectOrganiserViewModel projectOrganiserViewModel, ILogger logger, ILogMessageRepository messageRepository, IOfflineOperationsService offlineOperationsService, IOnlineOperationsService onlineOperationsService)
        {
            // The services are stored before any Messenger registration, because a registered
            // handler can use them as soon as a message arrives.
            this.customDialogService = customDialogService;
            // Assigned through the property so that a binding to ProjectOrganiserViewModel sees
            // the initial value.
            ProjectOrganiserViewModel = projectOrganiserViewModel;
            this.logger = logger;
            this.messageRepository = messageRepository;
            this.onlineOperationsService = onlineOperationsService;
            this.offlineOperationsService = offlineOperationsService;

            // Each registration uses a string token. Only messages sent with the same token reach
            // the handler, so sender and receiver must agree on these exact strings.
            MessengerInstance.Register<NotificationMessage<ProjectViewModel>>(this, "ProjectSelected", OnProjectSelected);
            MessengerInstance.Register<NotificationMessage<HeaderViewModel>>(this, "HeaderSelected", OnHeaderSelected);
            MessengerInstance.Register<NotificationMessage<IOModuleViewModel>>(this, "IOModuleSelected", OnIOModuleSelected);
            // The project-closed message carries a callback, which ClearAll runs after emptying
            // the channel list.
            MessengerInstance.Register<NotificationMessageAction>(this, "ProjectClosed", ClearAll);
            // A write request from elsewhere in the application. ExecuteWriteForceValues runs as a
            // fire-and-forget async method and logs its own failures.
            MessengerInstance.Register<string>(this, "WriteForceValues", m =>
            {
                ExecuteWriteForceValues(m);
            });

            // The async lambda is started and not awaited by the Messenger. OnOnlineModeActivated
            // catches and logs its own exceptions, and its polling loop keeps running after this
            // handler returns to the sender.
            MessengerInstance.Register<string>(this, "OnlineModeActivated", async m =>
            {
                await OnOnlineModeActivated(m); ;
            });
            // Deactivation is synchronous: it clears forces on every output channel and cancels
            // the polling loop.
            MessengerInstance.Register<string>(this, "OnlineModeDeactivated", m =>
            {
                OnOnlineModeDeactivated(m);
            });
            // Lets another part of the application switch the write controls on or off, for
            // example when output test mode changes.
            MessengerInstance.Register<bool>(this, "EnableDisableWriteValues", status =>
           {
               EnableWriteValues = status;
           });

            // On a header reset every forced output is cleared, with no option dialog and no check
            // that anything is forced in this view.
            MessengerInstance.Register<HeaderViewModel>(this, "Reset Initiated", async m =>
            {
                await ExecuteClearForceOutput(false);
            });
            // The clear command asks the user for options (true). CanClearForceOutput keeps the
            // command disabled unless channels are shown and the device is online.
            ClearForceOutputCommand = new RelayCommand(async () => await ExecuteClearForceOutput(true), CanClearForceOutput);

            // Loading may start the polling loop, so the Loaded command runs async, while Unloaded
            // only cancels.
            LoadedCommand = new RelayCommand<RoutedEventArgs>(async (e) => await OnLoaded(e));
            // The RoutedEventArgs parameter lets OnLoaded mark the event as handled when there is
            // no project.
            UnloadedCommand = new RelayCommand<RoutedEventArgs>(OnUnloaded);
            // The flag pauses reads in ExecutePeriodically while the diagnostic dialog is open,
            // but the loop itself keeps running.
            MessengerInstance.Register<string>(this, "DiagnosticDialogOpened", (x) =>
            {
                diagnosticDialogOpened = true;
            });
            // Resets the flag so the next loop iteration reads process data again.
            MessengerInstance.Register<string>(this, "DiagnosticDialogClosed", (x) =>
            {
                diagnosticDialogOpened = false;
            });
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// Cleans all Process data, if project is closed
        /// </summary>
        private void ClearAll(NotificationMessageAction notificationMessageAction)
        {
            // Any exception from clearing or from the sender's callback is logged and not passed
            // back to the Messenger.
            try
            {
                // The list is emptied first so the view is clear before the sender's callback
                // runs.
                ProcessDataChannels?.Clear();
                // The callback is optional. If Clear throws, the callback is skipped because the
                // jump to the catch happens first.
                notificationMessageAction?.Execute();
            }
            catch (Exception ex)
            {
                logger.Log(ex, ex.Message);
            }
        }

        /// <summary>
        /// Check weather project has been selected or not
        /// </summary>
        private void OnProjectSelected(NotificationMessage<ProjectViewModel> message)
        {
            // A new project starts with the write policy controls disabled and no channels shown,
            // until a header or module is selected.
            IsEnable = false;
            // The null-conditional call makes this a no-op when no channels have been loaded yet.
            ProcessDataChannels?.Clear();
        }

        /// <summary>
        /// Searches if the clicked menu item has channel details and binds to the view
        /// </summary>
        /// <param name="message">Passing the reference of notification message of header view model</param>
        /// <remarks>Revised 18-Dec-2020</remarks>
        private void OnHeaderSelected(NotificationMessage<HeaderViewModel> message)
        {
            // A message without a header leaves the current channels and state untouched.
            if (message == null || message.Content == null)
                return;

            // Remembered so that the SelectedModule clear option later takes the module from
            // ChosenHeader.Header rather than from ChosenIOModule.
            selectedModuleType = typeof(HeaderViewModel);
            // The online state shown for this view follows the selected header, which also governs
            // CanClearForceOutput.
            IsOnline = message.Content.IsOnline;
            // Dropping the old collection before loading ensures that a failed or empty load
            // leaves nothing from the previous selection on screen.
            ProcessDataChannels = null;

            try
            {
                // When the header has no channels, the collection stays null, because the
                // conditional Clear below has nothing to act on, and CanClearForceOutput returns
                // false.
                if (message.Content.ProcessDataChannels == null || message.Content.ProcessDataChannels.Count <= 0)
                {
                    ProcessDataChannels?.Clear();
                    return;
                }
                else
                {
                    // Write policy controls are enabled only for the primary header of a
                    // configuration.
                    IsEnable = message.Content.IsPrimaryHeader;
                }

                // Copies the header's channels into a new observable collection and wires each one
                // to this view model.
                LoadChannels(message.Content.ProcessDataChannels);

            }
            catch (Exception ex)
            {
                logger.Log(ex, ex.Message);
            }
        }

        /// <summary>
        /// Searches if the clicked menu item has channel details and binds to the view
        /// </summary>
        /// <param name="message">Passing the reference of notification message of IO Module view model</param>
        /// <remarks>Revised 18-Dec-2020</remarks>
        private void OnIOModuleSelected(NotificationMessage<IOModuleViewModel> message)
        {
            if (message == null || message.Content == null)
                return;

            // Recorded for the SelectedModule clear option, which then uses
            // ProjectOrganiserViewModel.ChosenIOModule.
            selectedModuleType = typeof(IOModuleViewModel);
            IOModuleViewModel selectedIOModule = message.Content;
            // A module mounted on a base rack takes its online state from the rack and keeps the
            // write policy controls disabled. A module under a plain header follows that header
            // and enables them.
            if (selectedIOModule.IOModule.RequiresHeaderAssembly)
            {
                IsOnline = selectedIOModule.BaseRack.IsOnline;
                IsEnable = false; ;
            }
            else
            {
                IsOnline = selectedIOModule.Header.IsOnline;
                IsEnable = true;
            }

            // Cleared before loading, for the same reason as in OnHeaderSelected.
            ProcessDataChannels = null;

            try
            {
                // An empty or null channel list leaves the view without a collection.
                if (message.Content.ProcessDataChannels == null || message.Content.ProcessDataChannels.Count <= 0)
                {
                    ProcessDataChannels?.Clear();

                    return;
                }

                // The module's channels are shown and hooked up in the same way as a header's.
                LoadChannels(message.Content.ProcessDataChannels);

            }
            catch (Exception ex)
            {
                logger.Log(ex, ex.Message);
            }
        }

        /// <summary>
        /// Creates the collection of channels
        /// </summary>
        /// <param name="processDataChannels">Passing the reference for list of process data channels</param>
        private void LoadChannels(List<ChannelModel> processDataChannels)
        {
            try
            {
                // Setting null first makes the view see two changes, so it rebinds to the new
                // collection even when the new list holds the same channel instances.
                ProcessDataChannels = null;
                // The observable collection is built from the given list, so adding or removing
                // items later does not change the module's own list, but the channel objects
                // inside are the ones the module holds.
                ProcessDataChannels = new ObservableCollection<ChannelModel>(processDataChannels);

                foreach (ChannelModel channel in ProcessDataChannels)
                {
                    // Every channel gets the same gate delegate, which refuses forcing while the
                    // project is locked.
                    channel.CanValueChange = CanForceValueChange;
                    // Subscribes to each channel so that changes to SBDisabled and IsVisible are
                    // forwarded as Messenger notifications. A channel loaded again gets the
                    // handler added again.
                    channel.PropertyChanged += Channel_PropertyChanged;
                }
            }
            catch (Exception ex)
            {
                logger.Log(ex, ex.Message);
            }
        }

        /// <summary>
        /// Channel property changed event handler to perform business logic based of channel property changed event
        /// </summary>
        private void Channel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Changes to a channel's SBDisabled flag are re-sent under the SBDisabled token, with
            // the channel as content, for other view models to act on.
            if (e.PropertyName == nameof(ChannelModel.SBDisabled))
            {
                this.MessengerInstance.Send<ChannelModel>(sender as ChannelModel, "SBDisabled");
            }
            else if (e.PropertyName == nameof(ChannelModel.IsVisible))
            {
                // Visibility changes are forwarded too, because GetAllChannelsInTheConfiguration
                // includes only visible module channels.
                this.MessengerInstance.Send<ChannelModel>(sender as ChannelModel, "VisibilityChanged");
            }
        }

        /// <summary>
        /// Channel bit property changed event handler
        /// </summary>
        private void ChannelBit_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(ChannelModel.IsVisible))
            {
            }
        }

        /// <summary>
        /// Check that weither force value has change or not
        /// </summary>
        private bool CanForceValueChange(ParameterModel arg)
        {
            // Called through ChannelModel.CanValueChange before a force value may be edited. When
            // the project is locked it logs an error message and refuses the change.
            if (ProjectOrganiserViewModel.IsProjectLocked)
            {
                messageRepository.AddNewMessage(Properties.Resources.OutputForcedNotAllowedProjectLocked, MessageTypes.Error);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Gets a value indicating whether the Clear Output Force button is enabled or not
        /// The Clear Output Force button is enabled only when the channel list contains at least one item and in online mode
        /// </summary>
        /// <returns>Returns true or false to the Clear Output Force command
        /// True : Allows the Clear Output Force operation
        /// False : Does not allow the Clear Output Force operation</returns>
        /// 
        private bool CanClearForceOutput()
        {
            // When no channels are loaded, Count is null and the lifted comparison null > 0 is
            // false, so the command stays disabled.
            return ProcessDataChannels?.Count > 0 && IsOnline;
        }

        /// <summary>
        /// Write the collected forced output values to controller
        /// </summary>
        private async void ExecuteWriteForceValues(string m)
        {
            try
            {
                // Only the first project in the organiser is searched for headers.
                if (ProjectOrganiserViewModel.Projects[0].HeaderCollection?.Count > 0)
                {
                    // The first header marked online is treated as the device that receives the
                    // write.
                    HeaderViewModel onlineHeader = ProjectOrganiserViewModel.Projects[0].HeaderCollection.FirstOrDefault(h => h.IsOnline);
                    if (onlineHeader != null)
                    {
                        // Forcing requires the device's output test mode. Without it the user gets
                        // an error box and nothing is written or cleared.
                        if (!onlineHeader.OutputTestModeEnabled)
                        {
                            customDialogService.ShowMessageBox(Resources.OutputTestModeNotActive, Resources.Error);
                            return;
                        }

                        // Without a chosen header there is no place to check limits or record the
                        // forced state, so the request is dropped silently.
                        if (projectOrganiserViewModel.ChosenHeader == null)
                        {
                            return;
                        }

                        // The header role is checked when the chosen item is a base rack, or when
                        // it needs a header assembly and its rack contains more than one
                        // HeaderModel.
                        if (ProjectOrganiserViewModel.ChosenHeader.GetType().Equals(typeof(BaseRackViewModel)) ||
                                (projectOrganiserViewModel.ChosenHeader.Header.RequiresHeaderAssembly &&
                                ProjectOrganiserViewModel.ChosenBaseRack.BaseRackModel.AssemblyModules.Where(x => x.GetType().Equals(typeof(HeaderModel))).ToList().Count > 1))
                        {
                            // Asks the device for its slot position bytes. Bytes 2 and 3 are read
                            // as an Int16 and compared with HeaderStatus.Header.
                            byte[] headerSlotPosition = await this.onlineOperationsService.ReadHeaderSlotPosition();

                            // If the read returns null the role check is skipped and the write
                            // goes ahead.
                            if (headerSlotPosition != null)
                            {
                                // Header can’t be determined if it is head or SubHead
                                HeaderStatus headerStatus = (HeaderStatus)BitConverter.ToInt16(headerSlotPosition.Skip(2).Take(2).ToArray(), 0);
                                // Any role other than HeaderStatus.Header stops the write. The
                                // error is both shown in a box and added to the message log.
                                if (!headerStatus.Equals(HeaderStatus.Header))
                                {
                                    customDialogService.ShowMessageBox(Resources.HeaderConnectedNotControlMode, Resources.Error);
                                    messageRepository.AddNewMessage(string.Format(Resources.HeaderConnectedNotControlMode), MessageTypes.Error);
                                    return;
                                }
                            }
                        }

                        // The force list is rebuilt from scratch from the channels' current edits.
                        // UpdateForceListAndClearList also replaces clearValueList in the same
                        // pass.
                        forceValueList.Clear();
                        UpdateForceListAndClearList(onlineHeader);
                        // The write step runs only when at least one channel has a pending force.
                        // The clear step below runs on its own either way.
                        if (forceValueList != null && forceValueList.Count > 0)
                        {
                            if (ProjectOrganiserViewModel.ChosenHeader.GetType().Equals(typeof(BaseRackViewModel)))
                            {
                                // For a base rack the limit comes from its primary header,
                                // otherwise from the online header. For example, with a limit of 8
                                // a list of 9 channels is rejected before any bytes are sent.
                                if (forceValueList.Count > ((BaseRackViewModel)ProjectOrganiserViewModel.ChosenHeader).PrimaryHeader.Header.MaxNumberOfForcedOutputEntries)
                                {
                                    customDialogService.ShowMessageBox(Resources.NumberOfForcedOutputEntriesExceedsMaximumLimit, Resources.Error);
                                    return;
                                }
                            }
                            else
                            {
                                if(forceValueList.Count > onlineHeader.Header.MaxNumberOfForcedOutputEntries)
                                {
                                    customDialogService.ShowMessageBox(Resources.NumberOfForcedOutputEntriesExceedsMaximumLimit, Resources.Error);
                                    return;
                                }
                            }

                            // The offline service turns the force list into the byte payload for
                            // the device. A null or empty result skips the write.
                            byte[] writeForceValues = offlineOperationsService.PrepareForceValueList(forceValueList);
                            if (writeForceValues != null && writeForceValues.Length > 0)
                            {
                                // The entry count passed with the payload is its byte length
                                // divided by 14, in integer division. For example, 42 bytes give 3
                                // and 41 bytes give 2.
                                bool writeSuccess = await onlineOperationsService.WriteForcedOutputListService(writeForceValues.Length / 14, writeForceValues);
                                // After the write, every listed channel shows the outcome. Success
                                // marks it as detected on the header, and failure marks it Error
                                // with detection off.
                                forceValueList.ForEach(channel =>
                                {
                                    // Text channels get their state through their bits further
                                    // below, not here.
                                    if (channel.DataType != DataType.Text.ToString())
                                    {
                                        channel.ForceValueState = writeSuccess ? WriteValueState.Success : WriteValueState.Error;
                                        channel.ForceValueDetectedOnHeader = writeSuccess ? true : false;
                                    }

                                    if (channel.BitSplitableChannel && channel.ChannelBits != null)
                                    {
                                        // BitArray bit i is bit (i % 8) of byte (i / 8), so each
                                        // channel bit is paired with the same bit of the pending
                                        // mask and of the forced value. A null forced value counts
                                        // as all zeros.
                                        BitArray byteInPendingMask = new BitArray(BitConverter.GetBytes(channel.PendingMask));
                                        BitArray byteInForceValue = new BitArray(BitConverter.GetBytes(channel.ForcedValue != null ? (long)channel.ForcedValue : 0));
                                        for (int i = 0; i < channel.ChannelBits.Length; i++)
                                        {
                                            // Bits outside the pending mask go back to Default, so
                                            // only the bits actually sent show the write result.
                                            if (byteInPendingMask[i])
                                            {
                                                channel.ChannelBits[i].ForceValueState = channel.ForceValueState;
                                            }
                                            else
                                            {
                                                channel.ChannelBits[i].ForceValueState = WriteValueState.Default;
                                            }

                                            // Each bit gets a reference option from its mask and
                                            // value bits. For example, mask 0b101 and value 0b100
                                            // give bit 0 Force to FALSE, bit 1 No Force and bit 2
                                            // Force to TRUE. A value bit set with its mask bit
                                            // clear leaves the option as it was.
                                            if (!byteInForceValue[i] && !byteInPendingMask[i])
                                            {
                                                channel.ChannelBits[i].ReferenceForceOption = "No Force";
                                            }

                                            if (!byteInForceValue[i] && byteInPendingMask[i])
                                            {
                                                channel.ChannelBits[i].ReferenceForceOption = "Force to FALSE";
                                            }

                                            if (byteInForceValue[i] && byteInPendingMask[i])
                                            {
                                                channel.ChannelBits[i].ReferenceForceOption = "Force to TRUE";
                                            }
                                        }

                                        // A second pass over the same mask marks every bit sent in
                                        // the write as detected on the header and copies the
                                        // channel's state to it.
                                        for (int i = 0; i < channel.ChannelBits.Length; i++)
                                        {
                                            if (byteInPendingMask[i])
                                            {
                                                channel.ChannelBits[i].ForceValueDetectedOnHeader = true;
                                                channel.ChannelBits[i].ForceValueState = channel.ForceValueState;
                                            }
                                        }
                                    }

                                    // For non-text channels the forced value just written becomes
                                    // the original value, so later edits are compared against what
                                    // the device now holds.
                                    if (channel.DataType != DataType.Text.ToString())
                                    {
                                        channel.ForceValueState = writeSuccess ? WriteValueState.Success : WriteValueState.Error;
                                        channel.OriginalForceValue = channel.ForcedValue;
                                    }

                                    //For strings, the channel bits are marked as forced
                                    //and their reference values are stored hereby the Clear command functions correctly.
                                    if (channel.DataType == DataType.Text.ToString())
                                    {
                                        // A string can only be forced as a whole, so every bit of
                                        // a text channel is marked forced and successful and keeps
                                        // its value as the reference. The Clear command relies on
                                        // these reference values.
                                        foreach (ChannelBitModel channelBit in channel.ChannelBits)
                                        {
                                            channelBit.ForceValueState = WriteValueState.Success;
                                            channelBit.ForceValueDetectedOnHeader = true;
                                            channelBit.OriginalForceValue = channelBit.ForcedValue;
                                        }

                                    }

                                });

                                // The header's ForcedOutputDetected flag records the write result.
                                // For a base rack it is kept on the primary header.
                                // InitializeForceList reads this flag to decide whether to read
                                // the list back from the device.
                                if (ProjectOrganiserViewModel.ChosenHeader.GetType().Equals(typeof(BaseRackViewModel)))
                                {
                                    ((BaseRackViewModel)ProjectOrganiserViewModel.ChosenHeader).PrimaryHeader.Header.ForcedOutputDetected = writeSuccess;
                                }
                                else
                                {
                                    ProjectOrganiserViewModel.ChosenHeader.Header.ForcedOutputDetected = writeSuccess;
                                }
                            }
                        }

                        // Channels whose force the user removed are cleared in a separate call,
                        // even when nothing new was written above.
                        if (clearValueList?.Count > 0)
                        {
                            // The clear payload is built from the channels marked ClearRequest.
                            byte[] clearForceValuesList = offlineOperationsService.PrepareClearForceOutputValueList(clearValueList);
                            ;
                            // Here the count passed is the number of channels, not the payload
                            // length divided by 14 as in the write above. The local force state is
                            // reset only when the device reports success.
                            if (await onlineOperationsService.ClearForcedOutputListService(clearValueList.Count, clearForceValuesList))
                            {
                                clearValueList.ForEach(channel =>
                                {

                                    // ClearForceValue on the channel model resets that channel's
                                    // forced state in the view.
                                    channel.ClearForceValue();

                                });
                            }

                            // If nothing remains in the force list after clearing, the online
                            // header no longer reports forced outputs.
                            if (forceValueList.Count <= 0)
                                onlineHeader.Header.ForcedOutputDetected = false;

                        }


                    }


                }
            }
            catch (Exception ex)
            {
                // Any failure in the write or clear sequence is logged and not rethrown, because
                // this method is started without being awaited.
                logger.Log(ex, ex.Message);
            }
        }

        /// <summary>
        /// Clears the output Force value based on the normal and advance mode of the Process Data.
        /// </summary>
        /// <param name="showOptionDialog">Whether the clear options are offered when something is forced</param>
        private async Task ExecuteClearForceOutput(bool showOptionDialog = true)
        {
            try
            {
                // AllForcedOutputs is the default when no dialog is shown, for example on a header
                // reset.
                ClearForceOutputOption clearForceValueOption = ClearForceOutputOption.AllForcedOutputs;
                // Check if the advanced options are enabled
                if (showOptionDialog)
                {
                    // The option dialog is shown only when something is forced; when showOptionDialog is
                    // false, as on a reset, it is skipped and every forced output is cleared.
                    if (forceValueList.Count > 0)
                    {
                        // The dialog view model collects the user's choice among the clear
                        // options.
                        var dialogViewModel = new ViewModel.ClearForcedOutputViewModel();
                        bool? dialogResult = customDialogService.ShowDialog(typeof(Views.ClearForcedOutputView), dialogViewModel);

                        // The dialog is closed explicitly once ShowDialog returns.
                        customDialogService.CloseDialog();
                        // A null or false result means the user cancelled, so nothing is sent.
                        if (!(dialogResult.HasValue && dialogResult.Value))
                        {
                            return;
                        }
                        clearForceValueOption = dialogViewModel.ClearForceOutputOption;
                    }
                    else
                    {
                        // With nothing in the force list, the user is told there is nothing to
                        // clear and no request goes to the device.
                        customDialogService.ShowMessageBox(Resources.NoForceListToClear, Resources.Error);
                        return;
                    }
                }
                // The clear list is rebuilt for the chosen option. The options AllForcedInputs,
                // AllForcedOutputs and UnusedForcedOutputs leave it empty.
                clearValueList.Clear();
                #region Operations based on various advanced force value options
                IEnumerable<ChannelModel> outputBitChannels;
                IEnumerable<ChannelModel> outputWordChannels;
                switch (clearForceValueOption)
                {
                    case ClearForceOutputOption.SelectedForcedOutput:
                        if (SelectedChannel != null)
                        {
                            ChannelModel channel = null;
                            // QX channels are matched by bit offset and QW channels by word
                            // offset, because each output area has its own offset space. Type
                            // names are compared case-insensitively.
                            if (SelectedChannel.Type.ToLower() == ChannelType.QX.ToString().ToLower())
                            {
                                //Search if the channel exists in the clear list
                                channel = forceValueList.FirstOrDefault(ch => ch.Type.ToLower() == ChannelType.QX.ToString().ToLower()
                                                                              && ch.ChannelBitOffset == SelectedChannel.ChannelBitOffset);
                            }
                            else if (SelectedChannel.Type.ToLower() == ChannelType.QW.ToString().ToLower())
                            {
                                channel = forceValueList.FirstOrDefault(ch => ch.Type.ToLower() == ChannelType.QW.ToString().ToLower()
                                                                              && ch.ChannelWordOffset == SelectedChannel.ChannelWordOffset);
                            }
                            // The matching force entry, found by type and offset, is what gets
                            // cleared on the device.
                            clearValueList.Add(channel);
                        }
                        else
                        {
                            // The SelectedForcedOutput option needs a row to be selected. Without
                            // one an error is shown and nothing is sent.
                            customDialogService.ShowMessageBox(Resources.NoOutputIsSelected, Resources.Error);
                            return;
                        }
                        break;

                    case ClearForceOutputOption.SelectedModule:
                        // When a module is selected, all force values of the output channels are populated into the list
                        // from the collection that represents the module
                        outputBitChannels = ProcessDataChannels.Where(c => c.Type.ToLower() == ChannelType.QX.ToString().ToLower());
                        // The displayed collection defines the module. Each of its output channels
                        // is looked up in the force list by offset.
                        outputWordChannels = ProcessDataChannels.Where(c => c.Type.ToLower() == ChannelType.QW.ToString().ToLower());
                        foreach (ChannelModel channel in outputBitChannels)
                        {
                            // Bit channels are matched on ChannelBitOffset alone, and word
                            // channels on ChannelWordOffset alone.
                            var localChannel = forceValueList.FirstOrDefault(c => c.ChannelBitOffset == channel.ChannelBitOffset);
                            if (localChannel != null)
                            {
                                // Only outputs that are currently forced go into the clear list.
                                // Unforced ones are skipped.
                                clearValueList.Add(localChannel);
                            }
                        }

                        foreach (ChannelModel channel in outputWordChannels)
                        {
                            var localChannel = forceValueList.FirstOrDefault(c => c.ChannelWordOffset == channel.ChannelWordOffset);
                            if (localChannel != null)
                            {
                                clearValueList.Add(localChannel);
                            }
                        }

                        break;

                    case ClearForceOutputOption.AllForcedInputs:
                        break;

                    case ClearForceOutputOption.AllForcedOutputs:
                    default:
                        break;

                    case ClearForceOutputOption.UnusedForcedOutputs:
                        break;

                }
                #endregion
                // For the options that build a list, an empty list means nothing selected is
                // forced. AllForcedOutputs goes ahead with an empty list.
                if (clearValueList.Count <= 0 && clearForceValueOption != ClearForceOutputOption.AllForcedOutputs)
                {
                    customDialogService.ShowMessageBox(Resources.NoForceListToClear, Resources.Error);

                    return;
                }

                // The payload is built even when the list is empty, as it is for AllForcedOutputs.
                byte[] clearForceValuesList = offlineOperationsService.PrepareClearForceOutputValueList(clearValueList);

                bool clearForcedOutputsSuccess = false;
                // AllForcedOutputs with an empty list sends a count of zero. Otherwise the count
                // is the payload length divided by 14, so for example a 28-byte payload gives 2.
                if (clearValueList.Count <= 0 && clearForceValueOption == ClearForceOutputOption.AllForcedOutputs)
                {
                    clearForcedOutputsSuccess = await onlineOperationsService.ClearForcedOutputListService(clearValueList.Count, clearForceValuesList);
                }
                else
                {
                    clearForcedOutputsSuccess = await onlineOperationsService.ClearForcedOutputListService(clearForceValuesList.Length / 14, clearForceValuesList);
                }

                // The local force list and channel states change only after the device reports
                // success. On failure the view keeps showing the outputs as forced.
                if (clearForcedOutputsSuccess)
                {
                    switch (clearForceValueOption)
                    {
                        case ClearForceOutputOption.SelectedForcedOutput:
                            try
                            {
                                // The search that selected the clear entry is repeated so the same
                                // channel can be removed from the force list.
                                ChannelModel channel = null;
                                //Search if the channel exists in the force list
                                if (SelectedChannel.Type.ToLower() == ChannelType.QX.ToString().ToLower())
                                {
                                    channel = forceValueList.FirstOrDefault(c => c.Type.ToLower() == SelectedChannel.Type.ToLower()
                                                                              && c.ChannelBitOffset == SelectedChannel.ChannelBitOffset);

                                }
                                else if (SelectedChannel.Type.ToLower() == ChannelType.QW.ToString().ToLower())
                                {
                                    channel = forceValueList.FirstOrDefault(c => c.Type.ToLower() == SelectedChannel.Type.ToLower()
                                                                              && c.ChannelWordOffset == SelectedChannel.ChannelWordOffset);
                                }
                                // Removing an entry that is not in the list, including null,
                                // leaves the list unchanged.
                                forceValueList.Remove(channel);

                                // SelectedChannel, not the found force entry, is the channel
                                // cleared in the view.
                                SelectedChannel.ClearForceValue();
                                // Once the last forced entry is gone, the header flag is reset so
                                // that InitializeForceList does not read forces back. Like the
                                // write path, a base rack uses its primary header.
                                if (forceValueList?.Count <= 0)
                                {
                                    if (ProjectOrganiserViewModel.ChosenHeader.GetType().Equals(typeof(BaseRackViewModel)))
                                    {
                                        ((BaseRackViewModel)ProjectOrganiserViewModel.ChosenHeader).PrimaryHeader.Header.ForcedOutputDetected = false;
                                    }
                                    else
                                    {
                                        ProjectOrganiserViewModel.ChosenHeader.Header.ForcedOutputDetected = false;
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                // A failure while updating the view after a successful clear is
                                // logged, and the device stays cleared.
                                logger.Log(ex, ex.Message);
                            }
                            break;

                        case ClearForceOutputOption.SelectedModule:
                            try
                            {

                                ModuleModel identifiedModule = null;
                                // selectedModuleType, set by the last header or module selection,
                                // decides where the module comes from. With neither, the method
                                // returns without updating the view.
                                if (selectedModuleType == typeof(HeaderViewModel))
                                {
                                    identifiedModule = ProjectOrganiserViewModel.ChosenHeader.Header;
                                }
                                else if (selectedModuleType == typeof(IOModuleViewModel))
                                {
                                    identifiedModule = ProjectOrganiserViewModel.ChosenIOModule.IOModule;
                                }
                                if (identifiedModule == null)
                                {
                                    return;
                                }
                                // The module's own channel list is walked here, not the displayed
                                // collection, and only its QX and QW channels are cleared.
                                if (identifiedModule.ProcessDataChannels != null)
                                {
                                    foreach (var channel in identifiedModule.ProcessDataChannels.Where(c => c.Type.ToLower() == ChannelType.QX.ToString().ToLower() ||
                                                                                                                c.Type.ToLower() == ChannelType.QW.ToString().ToLower()))
                                    {
                                        ChannelModel localClearChannel = null;
                                        if (channel.Type.ToLower() == ChannelType.QX.ToString().ToLower())
                                        {
                                            localClearChannel = forceValueList.FirstOrDefault(c => c.Type.ToLower() == channel.Type.ToLower()
                                                                                      && c.ChannelBitOffset == channel.ChannelBitOffset);
                                        }
                                        else
                                        {
                                            localClearChannel = forceValueList.FirstOrDefault(c => c.Type.ToLower() == channel.Type.ToLower()
                                                                                      && c.ChannelWordOffset == channel.ChannelWordOffset);
                                        }
                                        // Each output's force entry is removed from the force list
                                        // and the channel's force is cleared, whether or not it
                                        // was forced.
                                        forceValueList.Remove(localClearChannel);

                                        channel.ClearForceValue();


                                        // The header flag is reset as soon as the force list
                                        // becomes empty, which can happen partway through the
                                        // module's channels.
                                        if (forceValueList?.Count <= 0)
                                        {
                                            if (ProjectOrganiserViewModel.ChosenHeader.GetType().Equals(typeof(BaseRackViewModel)))
                                            {
                                                ((BaseRackViewModel)ProjectOrganiserViewModel.ChosenHeader).PrimaryHeader.Header.ForcedOutputDetected = false;
                                            }
                                            else
                                            {
                                                ProjectOrganiserViewModel.ChosenHeader.Header.ForcedOutputDetected = false;
                                            }
                                        }
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                logger.Log(ex, ex.Message);
                            }
                            break;

                        case ClearForceOutputOption.AllForcedInputs:
                            break;

                        case ClearForceOutputOption.AllForcedOutputs:
                            try
                            {
                                // All forces across the chosen header's whole configuration are
                                // cleared in the view, including modules on its base rack.
                                HeaderViewModel localHeader = ProjectOrganiserViewModel.ChosenHeader;
                                if (localHeader != null)
                                {
                                    foreach (var channel in GetAllChannelsInTheConfiguration(localHeader))
                                    {
                                        channel.ClearForceValue();
                                    }

                                    // The local mirror is emptied to match the device after
                                    // clearing all forces.
                                    forceValueList.Clear();

                                    if (localHeader.GetType().Equals(typeof(BaseRackViewModel)))
                                    {
                                        ((BaseRackViewModel)localHeader).PrimaryHeader.Header.ForcedOutputDetected = false;
                                    }
                                    else
                                    {
                                        localHeader.Header.ForcedOutputDetected = false;
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                logger.Log(ex, ex.Message);
                            }
                            break;

                        case ClearForceOutputOption.UnusedForcedOutputs:
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Log(ex, ex.Message);
            }
        }

        /// <summary>
        /// This method fetch force value setting and updates process data channel list.
        /// </summary>
        private async Task InitializeForceList()
        {
            // Exceptions are rethrown here. OnLoaded and OnOnlineModeActivated catch and log them,
            // and the polling loop does not start when this fails.
            try
            {
                // Only the first project's first online header is used, as in the write path.
                if (ProjectOrganiserViewModel.Projects[0].HeaderCollection?.Count > 0)
                {
                    HeaderViewModel onlineHeader = ProjectOrganiserViewModel.Projects[0].HeaderCollection.FirstOrDefault(h => h.IsOnline);
                    if (onlineHeader != null)
                    {
                        // The list is rebuilt from the device on every load or activation, so
                        // stale entries from an earlier session do not remain.
                        forceValueList?.Clear();
                        //Check if the Write Force Value setting is enabled
                        bool forcedOutputDetected = false;
                        // For a base rack the ForcedOutputDetected flag lives on its primary
                        // header.
                        if (onlineHeader.GetType().Equals(typeof(BaseRackViewModel)))
                        {
                            forcedOutputDetected = ((BaseRackViewModel)onlineHeader).PrimaryHeader.Header.ForcedOutputDetected;
                        }
                        else
                        {
                            forcedOutputDetected = onlineHeader.Header.ForcedOutputDetected;
                        }


                        // The device's forced list is read back only when the header flag says
                        // forced outputs exist. Otherwise the list stays empty.
                        if (forcedOutputDetected)
                        {
                            byte[] unmaskedForceValues = await onlineOperationsService.GetForcedOutputListServiceAsync();

                            // The offline service turns the raw bytes into channel entries with
                            // type, offsets, value bytes and written mask. A null result adds
                            // nothing.
                            List<ChannelModel> decompiledForcedList = offlineOperationsService.GetDecompiledForceValues(unmaskedForceValues);

                            if (decompiledForcedList != null)
                            {
                                forceValueList.AddRange(decompiledForcedList);
                            }

                            // Forced entries are matched against every channel of the online
                            // header's configuration, not only the channels on screen.
                            List<ChannelModel> allChannelsInTheConfiguration = GetAllChannelsInTheConfiguration(onlineHeader);
                            for (var forcedChannelIndex = 0; forcedChannelIndex < forceValueList.Count; forcedChannelIndex++)
                            {
                                ChannelModel localChannel = null;

                                //Search if the channel exists in the regular list
                                if (forceValueList[forcedChannelIndex].Type.ToLower() == ChannelType.QX.ToString().ToLower())
                                {
                                    // A QX entry is matched by bit offset. Entries of other types
                                    // find no channel and are skipped.
                                    localChannel = allChannelsInTheConfiguration.FirstOrDefault(c => c.Type.ToLower() == ChannelType.QX.ToString().ToLower()
                                                                                      && c.ChannelBitOffset == forceValueList[forcedChannelIndex].ChannelBitOffset);
                                }
                                else if (forceValueList[forcedChannelIndex].Type.ToLower() == ChannelType.QW.ToString().ToLower())
                                {
                                    localChannel = allChannelsInTheConfiguration.FirstOrDefault(c => c.Type.ToLower() == ChannelType.QW.ToString().ToLower()
                                                                                      && c.ChannelWordOffset == forceValueList[forcedChannelIndex].ChannelWordOffset);

                                    // A QW entry with no plain channel match, or one that matches
                                    // a text channel, is treated as one word of a string.
                                    if (localChannel == null || localChannel.DataType == DataType.Text.ToString())
                                    {
                                        //Strings represent a special case as their sub-bits are not
                                        //accessible for forcing (instead the whole string has to be marked as forced).
                                        //For retrieving the forcing state in this case, we mark the matching channel bits as forced.
                                        var textChannels = allChannelsInTheConfiguration.Where(c => c.Type.ToLower() == ChannelType.QW.ToString().ToLower()
                                                                                      && c.DataType == DataType.Text.ToString()).ToList();
                                        if (textChannels != null)
                                        {
                                            foreach (var textChannel in textChannels)
                                            {
                                                // Each bit of a text channel covers one word, with
                                                // word offsets advancing by 2. For example, a text
                                                // channel at offset 10 maps bit 0 to 10, bit 1 to 12
                                                // and bit 2 to 14, so an entry at offset 12 marks
                                                // bit 1.
                                                int bitWordOffset = textChannel.ChannelWordOffset;
                                                foreach (var channelBit in textChannel.ChannelBits)
                                                {
                                                    if (bitWordOffset == forceValueList[forcedChannelIndex].ChannelWordOffset)
                                                    {
                                                        // The first four value bytes are read as an Int32
                                                        // and stored as the bit's forced value. The inner
                                                        // loop stops at the first matching word.
                                                        channelBit.ForcedValue = (double)BitConverter.ToInt32(forceValueList[forcedChannelIndex].ForceValueBytes, 0);
                                                        channelBit.ForceValueDetectedOnHeader = forceValueList[forcedChannelIndex].ForceValueDetectedOnHeader;
                                                        channelBit.ForceValueState = WriteValueState.Success;
                                                        break;
                                                    }

                                                    bitWordOffset += 2;//Iterate over the words
                                                }
                                            }
                                        }
                                    }
                                }
                                // Text channels are handled through their bits above. Only
                                // non-text matches get their values restored here.
                                if (localChannel != null)
                                {
                                    if (localChannel?.DataType != DataType.Text.ToString())
                                    {
                                        // Initilalizing stays true while restored values are
                                        // assigned below, and is set back to false when the last
                                        // one is in place.
                                        localChannel.Initilalizing = true;

                                        // The value bytes are converted according to the channel's
                                        // data type. Unknown types give 0.
                                        long forcedValue = GeRetrivedForceValue(localChannel.DataType, forceValueList[forcedChannelIndex].ForceValueBytes);

                                        if (localChannel.BitSplitableChannel && localChannel.ChannelBits != null)
                                        {
                                            // Bit i of the written mask says whether bit i was
                                            // forced, and bit i of the value bytes gives its
                                            // level. Bits of the BitArray run from the lowest bit
                                            // of the first byte upward.
                                            BitArray bytesInWrittenMask = new BitArray(BitConverter.GetBytes(forceValueList[forcedChannelIndex].WrittenMask));
                                            BitArray byteInForceValue = new BitArray(forceValueList[forcedChannelIndex].ForceValueBytes);

                                            for (int i = 0; i < localChannel.ChannelBits.Length; i++)
                                            {
                                                // Each bit's forced value becomes 1.0 or 0.0 from
                                                // the value bit, whether or not it is masked.
                                                localChannel.ChannelBits[i].ForcedValue = Convert.ToDouble(byteInForceValue[i]);

                                                // Both the reference and the selected option are
                                                // restored, so the view opens with each bit's
                                                // current force choice already picked. For example,
                                                // mask bit set and value bit clear give Force to
                                                // FALSE.
                                                if (!byteInForceValue[i] && !bytesInWrittenMask[i])
                                                {
                                                    localChannel.ChannelBits[i].ReferenceForceOption = "No Force";
                                                    localChannel.ChannelBits[i].SelectedForceOption = "No Force";
                                                }

                                                if (!byteInForceValue[i] && bytesInWrittenMask[i])
                                                {
                                                    localChannel.ChannelBits[i].ReferenceForceOption = "Force to FALSE";
                                                    // Check the SelectedForceOption FALSE state on intilization 
                                                    localChannel.ChannelBits[i].SelectedForceOption = "Force to FALSE";
                                                }

                                                if (byteInForceValue[i] && bytesInWrittenMask[i])
                                                {
                                                    localChannel.ChannelBits[i].ReferenceForceOption = "Force to TRUE";
                                                    //Check the SelectedForceOption TRUE state on intilization
                                                    localChannel.ChannelBits[i].SelectedForceOption = "Force to TRUE";
                                                }
                                                // Masked bits show as forced and successful.
                                                // Unmasked bits return to Default.
                                                if (bytesInWrittenMask[i] == true)
                                                {
                                                    localChannel.ChannelBits[i].ForceValueDetectedOnHeader = true;
                                                    localChannel.ChannelBits[i].ForceValueState = WriteValueState.Success;
                                                }
                                                else
                                                {
                                                    localChannel.ChannelBits[i].ForceValueState = WriteValueState.Default;
                                                }
                                            }
                                        }

                                        // Setting OriginalForceValue equal to ForcedValue makes
                                        // the restored force count as already written and not as a
                                        // pending user change.
                                        localChannel.ForceValueDetectedOnHeader = forceValueList[forcedChannelIndex].ForceValueDetectedOnHeader;
                                        localChannel.ForcedValue = forcedValue;
                                        localChannel.OriginalForceValue = forcedValue;
                                        localChannel.ForceValueState = WriteValueState.Success;
                                        // The written mask is kept on the channel along with the
                                        // value.
                                        localChannel.WrittenMask = forceValueList[forcedChannelIndex].WrittenMask;
                                        localChannel.Initilalizing = false;
                                    }
                                }
                            }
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
        /// This method fetch force value and convert as per data type for displaying force value at channel.
        /// </summary>
        private long GeRetrivedForceValue(string dataType, byte[] forceValueBytes)
        {
            // Null or empty bytes give 0 instead of an exception.
            if (forceValueBytes == null || forceValueBytes.Length == 0)
                return 0;

            try
            {
                // The bytes are read with BitConverter at offset 0. On a little-endian machine the
                // bytes FE FF give -2 as INT and 65534 as UINT.
                if (dataType.ToLower() == ChannelAndParameterDataType.INT.ToString().ToLower())
                {
                    return BitConverter.ToInt16(forceValueBytes, 0);
                }
                else if (dataType.ToLower() == ChannelAndParameterDataType.DINT.ToString().ToLower())
                {
                    // DINT and UDINT read four bytes. Fewer than four bytes make BitConverter
                    // throw, and the exception is rethrown to InitializeForceList.
                    return BitConverter.ToInt32(forceValueBytes, 0);
                }
                else if (dataType.ToLower() == ChannelAndParameterDataType.UINT.ToString().ToLower())
                {
                    return BitConverter.ToUInt16(forceValueBytes, 0);
                }
                else if (dataType.ToLower() == ChannelAndParameterDataType.UDINT.ToString().ToLower())
                {
                    return BitConverter.ToUInt32(forceValueBytes, 0);
                }
                else if (dataType.ToLower() == DataType.Text.ToString().ToLower())
                {
                    // Text values are not kept as numbers. Their bits carry the forced words, as
                    // set in InitializeForceList.
                    return 0;
                }
                else if (dataType.ToLower() == ChannelAndParameterDataType.INT8.ToString().ToLower())
                {
                    // INT8 returns the first byte as its unsigned value, from 0 to 255.
                    return forceValueBytes[0];
                }
                else
                {
                    // Any data type not listed gives 0.
                    return 0;
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// THis event called when online mode is activated, invoke to update process data channel value and start periodic timer.
        /// </summary>
        /// <param name="m">Passing the notification message to this method. </param>
        private async Task OnOnlineModeActivated(string m)
        {
            // Set before the try so the view and the clear command reflect online mode even if the
            // steps below fail.
            IsOnline = true;
            try
            {
                // The first online header decides whether write controls are enabled, based on its
                // output test mode.
                HeaderViewModel onlineHeader = ProjectOrganiserViewModel.Projects[0].HeaderCollection.FirstOrDefault(h => h.IsOnline);
                if (onlineHeader != null)
                {
                    //Get the Write Force Value setting
                    EnableWriteValues = onlineHeader.OutputTestModeEnabled;
                }

                // Polling starts here only when the view is already loaded. Otherwise OnLoaded
                // starts it later, because IsOnline is now true.
                if (isViewLoaded)
                {
                    await InitializeForceList();
                    // ExecutePeriodically does not return until it is cancelled, so this await
                    // stays pending for the whole online session.
                    await ExecutePeriodically();
                }
            }
            catch (Exception ex)
            {
                logger.Log(ex, ex.Message);
            }
        }

        /// <summary>
        ///THis event called when online mode is deactivated, clears the force values of the output channels.
        /// </summary>
        /// <param name="m"></param>
        private void OnOnlineModeDeactivated(string m)
        {
            // Set before the try so the clear command is disabled right away.
            IsOnline = false;
            try
            {
                // With no project or no headers there are no channels to reset, and the polling
                // loop is not cancelled here.
                if (ProjectOrganiserViewModel.Projects.Count <= 0 ||
                    ProjectOrganiserViewModel.Projects[0].HeaderCollection == null ||
                    ProjectOrganiserViewModel.Projects[0].HeaderCollection.Count <= 0)
                {
                    return;
                }

                // Every header of the first project is reset, not only the one that was online.
                foreach (HeaderViewModel headerViewModel in ProjectOrganiserViewModel.Projects[0].HeaderCollection)
                {
                    List<ChannelModel> allChannelsInTheConfiguration = GetAllChannelsInTheConfiguration(headerViewModel);

                    if (allChannelsInTheConfiguration == null)
                        return;
                    // Only output channels carry forces. Inputs and status bytes are left
                    // untouched.
                    IEnumerable<ChannelModel> outputChannels = allChannelsInTheConfiguration.Where(c => c.Type.ToLower() == ChannelType.QX.ToString().ToLower()
                                                                                                     || c.Type.ToLower() == ChannelType.QW.ToString().ToLower());
                    if (outputChannels != null)
                    {
                        // ToList materializes the filtered sequence before ClearForceValue changes
                        // each channel.
                        outputChannels.ToList().ForEach(c => c.ClearForceValue());
                    }
                }
                // The local mirror is emptied because the session that held those forces is over.
                forceValueList?.Clear();

                // Cancelling the source ends the pending Task.Delay in ExecutePeriodically, which
                // stops the polling.
                processDataCancellationTokenSource?.Cancel();
            }
            catch (Exception ex)
            {
                logger.Log(ex, ex.Message);
            }
        }

        /// <summary>
        /// Stops processing when the View is Unloaded.
        /// </summary>
        /// <param name="e">The Arguments to cancel query.</param>
        private void OnUnloaded(RoutedEventArgs e)
        {
            // Marks the view as not loaded so that OnOnlineModeActivated does not start polling
            // for a hidden view.
            isViewLoaded = false;
            // Polling stops when the view unloads, and isViewLoaded keeps it from restarting when
            // online mode is activated again.
            processDataCancellationTokenSource?.Cancel();
        }

        /// <summary>
        /// If the View is open ,retrieves the values from the input/outputs.
        /// </summary>
        /// <param name="e">The action to retrieve the input/output values.</param>
        /// <returns>Do the actions.</returns>
        private async Task OnLoaded(RoutedEventArgs e)
        {
            // Without a project nothing is read. The event is marked handled and isViewLoaded
            // stays false.
            if (ProjectOrganiserViewModel == null || ProjectOrganiserViewModel.Projects == null || ProjectOrganiserViewModel.Projects.Count <= 0)
            {
                e.Handled = true;
                return;
            }

            // Set before the online check, so a later activation message knows the view is
            // showing.
            isViewLoaded = true;

            // When already online at load time, the force list is read back first and then polling
            // begins.
            if (IsOnline)
            {
                try
                {
                    // The force list must be filled before polling, because the clear paths rely
                    // on it matching the device.
                    await InitializeForceList();
                    await ExecutePeriodically();
                }
                catch (Exception ex)
                {
                    logger.Log(ex, ex.Message);
                }
            }
        }
        #endregion

        /// <summary>
        /// Using the parameters,executes the methods at a particular time interval.
        /// </summary>
        /// <returns>Executes the operation to retrieve the input/output values continuously.</returns>
        async Task ExecutePeriodically()
        {
            // Each start creates a new source, and the field always refers to the most recent
            // loop. Deactivation or unload cancels that one.
            processDataCancellationTokenSource = new CancellationTokenSource();
            processDataCancellationToken = processDataCancellationTokenSource.Token;
            try
            {
                // Each cycle reads process data, unless it is paused, and then waits 500 ms. A
                // cycle's total period is therefore 500 ms plus the read time.
                while (!processDataCancellationToken.IsCancellationRequested)
                {
                    // While the diagnostic dialog is open, reads are skipped but the delay still
                    // runs, so polling resumes on its own after the dialog closes.
                    if (!diagnosticDialogOpened)
                    {
                        try
                        {
                            // Flag lets other code suspend reads without ending the loop.
                            if (!Flag)
                            {
                                await ReadProcessDataAsync();
                            }
                        }
                        catch (Exception ex)
                        {

                            // Cancelling the operation
                            processDataCancellationTokenSource.Cancel();

                            // A SocketException is taken as the device being gone. It is logged
                            // and reported as information. Any other error's message is reported
                            // as an error.
                            if (ex.GetType() == typeof(SocketException))
                            {
                                logger.Log(ex, ex.Message);
                                messageRepository.AddNewMessage(Resources.TheTargetDeviceIsDisconnectedOrSwitchedOff, MessageTypes.Information);
                            }
                            else
                            {
                                messageRepository.AddNewMessage(ex.Message, MessageTypes.Error);
                            }

                            // After a read failure the online header and its tree nodes are
                            // switched to offline, so the rest of the UI stops treating the device
                            // as connected.
                            HeaderViewModel onlineHeader = ProjectOrganiserViewModel.Projects[0].HeaderCollection.FirstOrDefault(h => h.IsOnline);
                            if (onlineHeader != null)
                            {
                                // Switching off offline and making it to ofline mode
                                if (onlineHeader.GetType().Equals(typeof(HeaderViewModel)))
                                {
                                    // A header on a base rack also takes the rack and every
                                    // sub-module offline, and drops the USB connection flag of any
                                    // header among the sub-modules.
                                    if (onlineHeader.Header.RequiresHeaderAssembly)
                                    {
                                        onlineHeader.BaseRack.IsOnline = false;
                                        // Tree view controls
                                        onlineHeader.BaseRack.SubModulesGroups[0].SubModules.ToList().ForEach(s => { s.IsOnline = false; });
                                        onlineHeader.BaseRack.SubModulesGroups[0].SubModules.Where(x => x.GetType().Equals(typeof(HeaderViewModel)) && ((HeaderViewModel)x).IsConnectedToUsb).ToList().ForEach(x => { ((HeaderViewModel)x).IsConnectedToUsb = false; });
                                    }
                                }
                                else
                                {
                                    ((BaseRackViewModel)onlineHeader).BaseRackModel.PrimaryHeader.IsOnline = false;
                                    // Tree view controls
                                    ((BaseRackViewModel)onlineHeader).SubModulesGroups[0].SubModules.ToList().ForEach(s => { s.IsOnline = false; });
                                    ((BaseRackViewModel)onlineHeader).SubModulesGroups[0].SubModules.Where(x => x.GetType().Equals(typeof(HeaderViewModel)) && ((HeaderViewModel)x).IsConnectedToUsb).ToList().ForEach(x => { ((HeaderViewModel)x).IsConnectedToUsb = false; });
                                }
                                // Switching off offline and making it to ofline mode
                                onlineHeader.IsOnline = false;
                            }

                            // The loop is cancelled after the failure, so the next Task.Delay
                            // throws and no further reads are tried.
                            processDataCancellationTokenSource.Cancel();
                        }
                    }
                    // The delay uses the loop's token, so cancelling it wakes the loop at once
                    // with an OperationCanceledException.
                    await Task.Delay(500, processDataCancellationToken);
                }
                // Reached only when cancellation is seen by the loop condition. Cancellation
                // during the delay goes to the catch below and leaves the field set.
                processDataCancellationTokenSource = null;
            }
            catch (OperationCanceledException ex)
            {
                // Cancellation is the normal way the loop ends. It is only logged.
                logger.Log(ex, ex.Message);
            }
            catch (Exception ex)
            {
                logger.Log(ex, ex.Message);
            }
        }

        /// <summary>
        /// Based on Online mode and Header, it is identified for which devices it has to read Input / output  process values
        /// </summary>
        private async Task ReadProcessDataAsync()
        {
            // With no chosen header, or one that is offline, the cycle reads nothing and throws no
            // error.
            if (ProjectOrganiserViewModel.ChosenHeader == null)
            {
                return;
            }

            if(!ProjectOrganiserViewModel.ChosenHeader.IsOnline)
            {
                return;
            }
            try
            {
                ModuleChannelSizes moduleChannelSizes = null;
                List<DeviceMemoryTypeModel> deviceMemoryInfo = null;
                HeaderViewModel selectedHeaderViewModel = null;
                // Based on Online mode and Header, it is identified for which devices it has to read Input/Output  process values.
                if (ProjectOrganiserViewModel.ChosenHeader.GetType().Equals(typeof(HeaderViewModel)))
                {
                    if (ProjectOrganiserViewModel.ChosenHeader.Header.RequiresHeaderAssembly)
                    {
                        BaseRackViewModel baseRackVM = ProjectOrganiserViewModel.ChosenHeader.BaseRack;

                        deviceMemoryInfo = baseRackVM.PrimaryHeader.Header.DeviceMemoryInfo;
                        moduleChannelSizes = ProjectOrganiserViewModel.ChosenBaseRack.BaseRackModel.GetSizesForReadMemory();
                        selectedHeaderViewModel = ProjectOrganiserViewModel.ChosenHeader;
                    }
                    else
                    {
                        deviceMemoryInfo = ProjectOrganiserViewModel.ChosenHeader.Header.DeviceMemoryInfo;
                        moduleChannelSizes = ProjectOrganiserViewModel.ChosenHeader.Header?.GetSizesForReadMemory();
                        selectedHeaderViewModel = ProjectOrganiserViewModel.ChosenHeader;
                    }
                }
                else if (ProjectOrganiserViewModel.ChosenHeader.GetType().Equals(typeof(BaseRackViewModel)))
                {
                    BaseRackViewModel chosenBaseRack = (BaseRackViewModel)ProjectOrganiserViewModel.ChosenHeader;
                    deviceMemoryInfo = chosenBaseRack.PrimaryHeader.Header.DeviceMemoryInfo;
                    moduleChannelSizes = chosenBaseRack.BaseRackModel.GetSizesForReadMemory();
                    selectedHeaderViewModel = chosenBaseRack.PrimaryHeader;
                }
                //Get the Memory Information
                byte[] ixBytes = new byte[0];
                // Areas left empty here skip the bit parser's updates, because it ignores empty
                // data.
                byte[] iwBytes = new byte[0];
                byte[] qxBytes = new byte[0];
                byte[] qwBytes = new byte[0];
                byte[] sbBytes = new byte[0];
                byte[] qxActualValue = new byte[0];
                byte[] qwActualValue = new byte[0];

                // Each memory area is found by comparing its name case-insensitively. An area
                // missing from the device map is not read.
                DeviceMemoryTypeModel ixMemory = deviceMemoryInfo?.FirstOrDefault(m => m.Name.ToLower().Equals("Input Bit data (IX)".ToLower()));
                if (ixMemory != null)
                {
                    // Each read uses the area's offset from the device map and the configured
                    // size, cast to short.
                    ixBytes = await this.onlineOperationsService.ReadMemoryServiceAsync(MemoryType.InputBitData, ixMemory.Offset, (short)moduleChannelSizes.IXSize);
                }

                DeviceMemoryTypeModel iwMemory = deviceMemoryInfo?.FirstOrDefault(m => m.Name.ToLower().Equals("Input word data (IW)".ToLower()));
                if (iwMemory != null)
                {
                    iwBytes = await this.onlineOperationsService.ReadMemoryServiceAsync(MemoryType.InputWordData, iwMemory.Offset, (short)moduleChannelSizes.IWSize);
                }

                DeviceMemoryTypeModel qx = deviceMemoryInfo?.FirstOrDefault(m => m.Name.ToLower().Equals("Output Bit data (QX)".ToLower()));
                if (qx != null)
                {
                    // Outputs are read twice at the same offset and size: once from the output
                    // data and once from the actual output data.
                    qxBytes = await this.onlineOperationsService.ReadMemoryServiceAsync(MemoryType.OutputBitData, qx.Offset, (short)moduleChannelSizes.QXSize);
                    qxActualValue = await this.onlineOperationsService.ReadMemoryServiceAsync(MemoryType.OutputActualBitData, qx.Offset, (short)moduleChannelSizes.QXSize);
                }

                DeviceMemoryTypeModel qw = deviceMemoryInfo?.FirstOrDefault(m => m.Name.ToLower().Equals("Output word data (QW)".ToLower()));
                if (qw != null)
                {
                    qwBytes = await this.onlineOperationsService.ReadMemoryServiceAsync(MemoryType.OutputWordData, qw.Offset, (short)moduleChannelSizes.QWSize);
                    qwActualValue = await this.onlineOperationsService.ReadMemoryServiceAsync(MemoryType.OutputActualWordData, qw.Offset, (short)moduleChannelSizes.QWSize);
                }

                DeviceMemoryTypeModel sb = deviceMemoryInfo?.FirstOrDefault(m => m.Name.ToLower().Equals("Status Bytes (SB)".ToLower()));
                if (sb != null)
                {
                    // Status bytes are read only when the device map lists that area.
                    sbBytes = await this.onlineOperationsService.ReadMemoryServiceAsync(MemoryType.StatusByte, sb.Offset, (short)moduleChannelSizes.SBSize);
                }

                // The order matters. The output pass sets FieldBusValue, and the following
                // actual-value pass sets ActualValue for the same QX and QW channels.
                ProcessChannelDataBitData(selectedHeaderViewModel, ixBytes, ChannelType.IX);
                ProcessChannelDataBitData(selectedHeaderViewModel, qxBytes, ChannelType.QX);
                ProcessChannelDataBitData(selectedHeaderViewModel, qxActualValue, ChannelType.QX, true);

                // Status bytes go through the bit parser with the SB type, so their
                // ChannelBitOffset selects the bytes.
                ProcessChannelDataBitData(selectedHeaderViewModel, sbBytes, ChannelType.SB);

                // Word areas use the word parser, which slices by ChannelWordOffset and handles
                // BIT16 channels.
                ProcessChannelDataWordData(selectedHeaderViewModel, iwBytes, ChannelType.IW);
                ProcessChannelDataWordData(selectedHeaderViewModel, qwBytes, ChannelType.QW);
                ProcessChannelDataWordData(selectedHeaderViewModel, qwActualValue, ChannelType.QW, true);
            }
            catch (Exception ex)
            {
                // Errors go up to ExecutePeriodically, which reports them and takes the device
                // offline.
                throw;
            }
        }

        /// <summary>
        /// Using the data bytes,processes the channel data.
        /// </summary>
        /// <param name="onlineHeader">Passing the reference for online header view model</param>
        /// <param name="dataBytes">Passing the reference for Byte in memory</param>
        /// <param name="channelType">Passing the reference for type of channel</param>
        /// <param name="calculateActualValueOnly"> Set it to true if the actual value of the associated output is to be calculated</param>
        private void ProcessChannelDataBitData(HeaderViewModel onlineHeader, byte[] dataBytes, ChannelType channelType, bool calculateActualValueOnly = false)
        {
            try
            {
                // Channels are filtered by type name, compared case-insensitively with the enum
                // name, for example "qx" matches QX.
                List<ChannelModel> channelModels = GetAllChannelsInTheConfiguration(onlineHeader)?.Where(c => c.Type.ToLower() == channelType.ToString().ToLower()).ToList();
                if (channelModels == null)
                    return;
                channelModels.ForEach(channel =>
                {
                    if (dataBytes.Count() > 0 && dataBytes != null)
                    {
                        //Get the channel data
                        byte[] bytes = dataBytes.Skip(channel.ChannelBitOffset).Take(channel.SizeoftheChannel).ToArray();
                        // An empty slice leaves the channel's values unchanged.
                        if (bytes != null && bytes.Length > 0)
                        {
                            string value = string.Empty;
                            // Each data type is decoded with BitConverter from offset 0. A type
                            // not listed leaves value as an empty string.
                            if (channel.DataType.ToLower() == ChannelAndParameterDataType.INT.ToString().ToLower())
                            {
                                value = BitConverter.ToInt16(bytes, 0).ToString();
                            }
                            else if (channel.DataType.ToLower() == ChannelAndParameterDataType.DINT.ToString().ToLower())
                            {
                                value = BitConverter.ToInt32(bytes, 0).ToString();
                            }
                            else if (channel.DataType.ToLower() == ChannelAndParameterDataType.UINT.ToString().ToLower())
                            {
                                // A one-byte UINT slice is widened directly, because
                                // BitConverter.ToUInt16 needs two bytes. For example, a byte of
                                // 200 shows as "200".
                                if (bytes.Length == 1)
                                    value = Convert.ToUInt16(bytes[0]).ToString();
                                else if (bytes.Length > 1)
                                    value = BitConverter.ToUInt16(bytes, 0).ToString();
                            }
                            else if (channel.DataType.ToLower() == ChannelAndParameterDataType.UDINT.ToString().ToLower())
                            {
                                value = BitConverter.ToUInt32(bytes, 0).ToString();
                            }
                            else if (channel.DataType.ToLower() == DataType.Text.ToString().ToLower())
                            {
                                // Text channels show their bytes decoded as UTF-8.
                                value = Encoding.UTF8.GetString(bytes);
                            }
                            else if (channel.DataType.ToLower() == ChannelAndParameterDataType.INT8.ToString().ToLower())
                            {
                                // INT8 shows the byte's unsigned value, from 0 to 255.
                                value = Convert.ToInt32(bytes[0]).ToString();
                            }
                            else if (channel.DataType.ToLower() == ChannelAndParameterDataType.BYTE.ToString().ToLower())
                            {
                                // BYTE channels show one byte directly, or the first two bytes as
                                // a UInt16.
                                if (bytes.Length == 1)
                                    value = Convert.ToUInt16(bytes[0]).ToString();
                                else if (bytes.Length > 1)
                                    value = BitConverter.ToUInt16(bytes, 0).ToString();
                                else
                                {
                                    value = "0";
                                }
                            }

                            // In the regular pass each channel gets its field bus value. Non-QX
                            // channels also take it as their actual value, while QX actual values
                            // come from the second pass.
                            if (!calculateActualValueOnly)
                            {
                                channel.FieldBusValue = value;
                                //With the process data page only one value is required which is taken from the output channels as the inputs
                                //must be always updated in the UI
                                if (channel.Type != ChannelType.QX.ToString())
                                {
                                    channel.ActualValue = value;
                                }
                                if (channel.BitSplitableChannel)
                                {

                                    // Each channel bit shows "True" or "False" from the matching
                                    // bit of the slice. For example, a byte of 0x05 sets bits 0
                                    // and 2.
                                    BitArray bytesInMask = new BitArray(bytes);

                                    for (int i = 0; i < channel.ChannelBits.Length; i++)
                                    {
                                        // Bits beyond the slice keep their previous values.
                                        if (bytesInMask.Length > i)
                                        {
                                            channel.ChannelBits[i].FieldBusValue = bytesInMask[i].ToString();
                                            if (channel.Type != ChannelType.QX.ToString())
                                            {
                                                channel.ChannelBits[i].ActualValue = bytesInMask[i].ToString();
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // In the actual-value pass only ActualValue is set, on the channel
                                // and on each bit the slice covers.
                                channel.ActualValue = value;
                                if (channel.BitSplitableChannel)
                                {
                                    BitArray bytesInMask = new BitArray(bytes);
                                    for (int bitChannel = 0; bitChannel < channel.ChannelBits.Length; bitChannel++)
                                    {
                                        if (bytesInMask.Length <= bitChannel)
                                            break;
                                        channel.ChannelBits[bitChannel].ActualValue = bytesInMask[bitChannel].ToString();
                                    }
                                }
                            }

                        }
                    }
                });
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Using the words, processes channel data.
        /// </summary>
        /// <param name="onlineHeader">Passing the reference for online header view model</param>
        /// <param name="dataBytes">Passing the reference for Bytes in the memory</param>
        /// <param name="channelType"> Passing the reference for type of channel</param>
        /// <param name="calculateActualValueOnly"> Set it to true if the actual value of the associated output is to be calculated</param>
        private void ProcessChannelDataWordData(HeaderViewModel onlineHeader, byte[] dataBytes, ChannelType channelType, bool calculateActualValueOnly = false)
        {
            try
            {
                // All channels are gathered once and then filtered by type.
                List<ChannelModel> allChannels = GetAllChannelsInTheConfiguration(onlineHeader);
                List<ChannelModel> channelModels = allChannels != null ? allChannels.Where(c => c.Type.ToLower() == channelType.ToString().ToLower()).ToList() : null;
                if (channelType != ChannelType.SB)
                {
                    channelModels = allChannels != null ? allChannels.Where(c => c.Type.ToLower() == channelType.ToString().ToLower()).ToList() : null;
                }
                else
                {
                    // For the SB type, channels whose SBDisabled flag is set are left out.
                    channelModels = allChannels != null ? allChannels.Where(c => c.Type.ToLower() == channelType.ToString().ToLower() && c.SBDisabled == false).ToList() : null;
                }

                if (channelModels == null)
                    return;

                else
                {
                    foreach (var channel in channelModels)
                    {
                        // ChannelWordOffset is used as a byte index into the word area.
                        // SizeoftheChannel bytes are taken from there.
                        byte[] bytes = dataBytes.Skip(channel.ChannelWordOffset).Take(channel.SizeoftheChannel).ToArray();


                        string value = string.Empty;
                        // BIT16 channels map each two-byte pair to one bit entry. For example, six
                        // bytes fill bits 0, 1 and 2, and a trailing odd byte is skipped.
                        if (channel.DataType.ToLower() == ChannelAndParameterDataType.BIT16.ToString().ToLower())
                        {
                            int skip = 0;
                            int counter = 0;
                            for (int i = 0; i < bytes.Length; i = i + 2)
                            {
                                byte[] readBytes = bytes.Skip(skip).Take(2).ToArray();

                                if (readBytes.Length > 1)
                                {
                                    if (!calculateActualValueOnly)
                                    {

                                        channel.ChannelBits[counter].FieldBusValue = BitConverter.ToUInt16(readBytes, 0).ToString();

                                    }
                                    else
                                    {

                                        // In the actual-value pass the pair's UInt16 value goes to
                                        // the bit's ActualValue instead of its FieldBusValue.
                                        channel.ChannelBits[counter].ActualValue = BitConverter.ToUInt16(readBytes, 0).ToString();

                                    }
                                }

                                skip = skip + 2;
                                counter = counter + 1;
                            }
                            // BIT16 channels have no single channel value, so the rest of the loop
                            // body is skipped.
                            continue;
                        }
                        else if (channel.DataType.ToLower() == ChannelAndParameterDataType.INT.ToString().ToLower())
                        {
                            // Numeric word types are decoded from the start of the slice. A type
                            // not listed leaves value empty.
                            value = BitConverter.ToInt16(bytes, 0).ToString();
                        }
                        else if (channel.DataType.ToLower() == ChannelAndParameterDataType.DINT.ToString().ToLower())
                        {
                            value = BitConverter.ToInt32(bytes, 0).ToString();
                        }
                        else if (channel.DataType.ToLower() == ChannelAndParameterDataType.UINT.ToString().ToLower())
                        {
                            value = BitConverter.ToUInt16(bytes, 0).ToString();
                        }
                        else if (channel.DataType.ToLower() == ChannelAndParameterDataType.UDINT.ToString().ToLower())
                        {
                            value = BitConverter.ToUInt32(bytes, 0).ToString();
                        }
                        else if (channel.DataType.ToLower() == DataType.Text.ToString().ToLower())
                        {
                            // Text word channels decode their whole slice as UTF-8.
                            value = Encoding.UTF8.GetString(bytes);
                        }
                        else if (channel.DataType.ToLower() == ChannelAndParameterDataType.INT8.ToString().ToLower())
                        {
                            value = Convert.ToInt32(bytes[0]).ToString();
                        }
                        else if (channel.DataType.ToLower() == ChannelAndParameterDataType.BYTE.ToString().ToLower())
                        {
                            // BYTE word channels show one byte directly, or the first two bytes as
                            // a UInt16. An empty slice leaves value empty.
                            if (bytes.Length == 1)
                                value = Convert.ToUInt16(bytes[0]).ToString();
                            else if (bytes.Length > 1)
                                value = BitConverter.ToUInt16(bytes, 0).ToString();
                        }

                        // As in the bit parser, QW actual values are left to the actual-value
                        // pass.
                        if (!calculateActualValueOnly)
                        {
                            channel.FieldBusValue = value;
                            if (channel.Type != ChannelType.QW.ToString())
                            {
                                channel.ActualValue = value;
                            }
                            //The process data page requires individual bit values for words marked bit-splittable
                            if (channel.BitSplitableChannel)
                            {
                                // Every channel bit reads the matching bit of the slice, so the
                                // slice must hold at least as many bits as the channel has bit
                                // entries.
                                BitArray bytesInMask = new BitArray(bytes);
                                for (int i = 0; i < channel.ChannelBits.Length; i++)
                                {
                                    channel.ChannelBits[i].FieldBusValue = bytesInMask[i].ToString();
                                    if (channel.Type != ChannelType.QW.ToString())
                                    {
                                        channel.ChannelBits[i].ActualValue = bytesInMask[i].ToString();
                                    }
                                }
                            }
                            //But on the other hand, some words are not supposed to represent such individual bits.
                            //The following code avoids it on every update by explicitly resetting them.
                            if (channel.DataType.ToLower() == ChannelAndParameterDataType.BYTE.ToString().ToLower() ||
                                channel.DataType.ToLower() == ChannelAndParameterDataType.BIT16.ToString().ToLower())
                            {
                                // For BYTE channels whose slice has one byte per channel bit, the
                                // bits show a field bus value of "0". Their actual value shows the
                                // decimal value of the byte with the same index.
                                for (int i = 0; i < channel.ChannelBits?.Length; i++)
                                {
                                    if (bytes?.Length == channel.ChannelBits?.Length)
                                    {
                                        channel.ChannelBits[i].FieldBusValue = "0";
                                        if (channel.Type != ChannelType.QW.ToString())
                                        {
                                            channel.ChannelBits[i].ActualValue = bytes[i].ToString();
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // The actual-value pass updates the channel and, for bit-splittable
                            // channels, every bit.
                            channel.ActualValue = value;
                            if (channel.BitSplitableChannel)
                            {
                                BitArray bytesInMask = new BitArray(bytes);
                                for (int i = 0; i < channel.ChannelBits.Length; i++)
                                {
                                    channel.ChannelBits[i].ActualValue = bytesInMask[i].ToString();
                                }
                            }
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
        /// Gets all channels in Base rack and Individual headers, which are populated with pre-configured values,in their process data tab.
        /// This method retrieves this information and returns the list.
        /// </summary>
        /// <param name="onlineHeader">Passing the reference for online header view model</param>
        /// <returns>Returns all process tab channel values.</returns>
        private List<ChannelModel> GetAllChannelsInTheConfiguration(HeaderViewModel onlineHeader)
        {
            // Get all channels in the configuration
            if (onlineHeader == null)
                return null;

            // A fresh list is built on each call. The channel objects in it are the ones held by
            // the header and modules, so parsers and force code update what the view shows.
            List<ChannelModel> allChannelsInTheConfiguration = new List<ChannelModel>();
            try
            {
                // Base rack connected header or a header as onlineheader
                if (onlineHeader.GetType().Equals(typeof(BaseRackViewModel)))
                {
                    // From the header that is the online header -- From the baserack
                    List<ChannelModel> headerChannels = ((BaseRackViewModel)onlineHeader).PrimaryHeader.ProcessDataChannels;
                    // The primary header's channels are included whatever their visibility.
                    if (headerChannels != null)
                    {
                        allChannelsInTheConfiguration.AddRange(headerChannels);
                    }
                    //Get the channels of all modules in the respective input/output tab
                    if (((BaseRackViewModel)onlineHeader).BaseRackModel.IOModuleCollection != null)
                    {
                        // Module channels come only from modules with an ID and a channel list,
                        // and only visible channels are kept.
                        IEnumerable<ChannelModel> ioChannels = ((BaseRackViewModel)onlineHeader).BaseRackModel.IOModuleCollection.
                                                                                Where(m => m.HasID && m.ProcessDataChannels != null).
                                                                                SelectMany(m => m.ProcessDataChannels).Where(m => m.IsVisible == true);
                        if (ioChannels != null)
                        {
                            allChannelsInTheConfiguration.AddRange(ioChannels);
                        }
                    }
                }
                else
                {
                    // For a plain header, its own channels come first, as with a base rack.
                    List<ChannelModel> headerChannels = onlineHeader.ProcessDataChannels;
                    if (headerChannels != null)
                    {
                        allChannelsInTheConfiguration.AddRange(headerChannels);
                    }

                    // A header on a base rack takes its module channels from the rack's
                    // collection. A standalone header uses its own module collection.
                    if (onlineHeader.Header.RequiresHeaderAssembly)
                    {
                        if (onlineHeader.BaseRack.BaseRackModel.IOModuleCollection != null)
                        {
                            IEnumerable<ChannelModel> ioChannels = onlineHeader.BaseRack.BaseRackModel.IOModuleCollection.
                                                                                Where(m => m.HasID && m.ProcessDataChannels != null).
                                                                                SelectMany(m => m.ProcessDataChannels).Where(m => m.IsVisible == true);
                            if (ioChannels != null)
                            {
                                allChannelsInTheConfiguration.AddRange(ioChannels);
                            }
                        }
                    }
                    else
                    {
                        if (onlineHeader.IOModuleCollection != null)
                        {
                            IEnumerable<ChannelModel> ioChannels = onlineHeader.IOModuleCollection.Where(m => m.HasID && m.ProcessDataChannels != null).
                                                                            SelectMany(m => m.ProcessDataChannels).Where(m => m.IsVisible == true);
                            if (ioChannels != null)
                            {
                                allChannelsInTheConfiguration.AddRange(ioChannels);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }

            // Callers get an empty list when nothing is configured, and null only when the header
            // is null.
            return allChannelsInTheConfiguration;
        }

        /// <summary>
        /// Updates the lists that maintain the channels (one to be applied and one to be cleared)
        /// </summary>
        /// <param name="onlineHeader">Passing the reference for online header view model</param>
        private void UpdateForceListAndClearList(HeaderViewModel onlineHeader)
        {
            try
            {
                // Both lists are built from the same set of channels. The force list gains or
                // updates the edited outputs, and clearValueList is replaced by the channels whose
                // ForcedValue is null and whose state is ClearRequest.
                List<ChannelModel> allChannels = GetAllChannelsInTheConfiguration(onlineHeader);
                if (forceValueList == null)
                {
                    forceValueList = new List<ChannelModel>();
                }

                //Add new items to the forced value list
                List<ChannelModel> changedItems = allChannels.Where(ch => ch.ForcedValue != null && ch.ForceValueState != WriteValueState.Default ||
                                                ch.DataType == DataType.Text.ToString() &&
                                                ch.ChannelBits.Any(cb => cb.ForcedValue != null && cb.ForcedValue >= 0)).ToList();
                // An item is picked when it has a forced value and a non-Default state, or when it
                // is a text channel with any bit forced to 0 or more, because && binds tighter
                // than ||.
                foreach (var item in changedItems)
                {
                    ChannelModel existingForcedChannel = null;

                    // Only output channels can be forced. Any other selected type is skipped.
                    if (item.Type.ToLower() != ChannelType.QX.ToString().ToLower() && item.Type.ToLower() != ChannelType.QW.ToString().ToLower())
                    {
                        continue;
                    }

                    if (item.Type.ToLower() == ChannelType.QX.ToString().ToLower())
                    {
                        // Existing entries are matched by the exact type string and by offset, so
                        // each output address appears in the list only once.
                        existingForcedChannel = forceValueList.FirstOrDefault(c => c.Type == ChannelType.QX.ToString() && c.ChannelBitOffset == item.ChannelBitOffset);
                    }
                    else if (item.Type.ToLower() == ChannelType.QW.ToString().ToLower())
                    {
                        existingForcedChannel = forceValueList.FirstOrDefault(c => c.Type == ChannelType.QW.ToString() && c.ChannelWordOffset == item.ChannelWordOffset);
                    }

                    // A new output is added. An existing one takes the edited value and pending
                    // mask, so the latest edit is what gets written.
                    if (existingForcedChannel == null)
                    {
                        forceValueList.Add(item);
                    }
                    else
                    {
                        existingForcedChannel.ForcedValue = item.ForcedValue;
                        existingForcedChannel.PendingMask = item.PendingMask;
                    }
                }

                //Update the clear list items
                clearValueList = allChannels.Where(ch => ch.ForcedValue == null && ch.ForceValueState == WriteValueState.ClearRequest).ToList();
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }

}
