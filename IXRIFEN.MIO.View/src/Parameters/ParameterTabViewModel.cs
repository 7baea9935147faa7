/*
 * Drives the parameter tab: it shows the parameters of the header or I/O module chosen in the
 * project tree, reacts to each edited value by recomputing memory layout, subnet masks or the
 * secondary header's copy, and keeps a module's Modbus parameters in step with the Modbus editor.
 * Input arrives almost entirely as Messenger messages registered in the constructor and keyed by
 * token strings, and many handlers answer on Get ParameterCollection or set static flags on the
 * query editor's Constants class. The ProjectOrganiserViewModel is the shared state: handlers read
 * and change its chosen header, base rack and module. The selectedModuleType field, set on
 * selection, decides whether later edits take the header or the module path. While a device is
 * online, the class writes and clears online parameters through the offline and online operation
 * services. It polls process data every 500 ms from the time the view is loaded and online until
 * the view is unloaded, goes offline or a read fails.
 */
using IXRIFEN.MIO.DataControl.Models;
using IXRIFEN.MIO.DataControl.Models.ModbusEditor;
using IXRIFEN.MIO.DataControl.Repositories;
using IXRIFEN.MIO.DataControl.Services;
using IXRIFEN.MIO.DataControlLogic.Models;
using IXRIFEN.MIO.Infrastructure;
using IXRIFEN.MIO.ModbusQueryEditor.Utilities;
using IXRIFEN.MIO.ModbusQueryEditor.ViewModels;
using IXRIFEN.MIO.View.Properties;
using IXRIFEN.MIO.View.Services;
using IXRIFEN.MIO.View.TreeView;
using IXRIFEN.MIO.View.ViewModel;
using IXRIFEN.MIO.View.Views;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Constants = IXRIFEN.MIO.Infrastructure.Constants;
using QueryEditorConstants = IXRIFEN.MIO.ModbusQueryEditor.Utilities.Constants;

namespace IXRIFEN.MIO.View.Parameters
{
    /// <summary>
    /// Registers for its messages once, in the constructor, on the default Messenger, and no code
    /// here unregisters them, so an instance keeps receiving tree selections, editor updates and
    /// online mode changes for as long as the Messenger holds it.
    /// </summary>
    public sealed class ParameterTabViewModel : ViewModelBase, IHitTestVisible
    {
        #region Fields
        /// <summary>
        /// Range for the last segment of an address parameter. LoadParametersList rewrites both
        /// bounds on every successful load: 1 to 254 when the chosen header's ordering code is
        /// CCLinkRedundancyOrderingCode and its FieldBusId is 5, and back to 0 to 255 for any other
        /// header, so a range from a previous selection does not carry over.
        /// </summary>
        public int LastSegmentMinValue { get; set; } = 0;
        public int LastSegmentMaxValue { get; set; } = 255;
        private ILogMessageRepository messageRepository;
        /// <summary>
        /// Type of the last selected tree node, HeaderViewModel or IOModuleViewModel, set by the
        /// selection handlers before they check the message, so an empty message still switches it.
        /// Parameter_PropertyChanged and ExecuteClearParameters branch on it to decide whether a
        /// change belongs to a header or to a module.
        /// </summary>
        private Type selectedModuleType;
        /// <summary>
        /// Starts as an empty collection so the view has a list to bind to before any selection;
        /// LoadParametersList later swaps in a fresh copy.
        /// </summary>
        private ObservableCollection<ParameterModel> parametersList = new ObservableCollection<ParameterModel>();
        private IMessageDialogService messageDialogService;
        private readonly ICustomDialogService customDialogService;
        private readonly ILogger logger;
        private readonly IOfflineOperationsService offlineOperationsService;
        private readonly IOnlineOperationsService onlineOperationsService;
        /// <summary>
        /// Owned by ExecutePeriodically, which creates a new source for every polling run.
        /// OnUnloaded, OnOnlineModeDeactivated and a failed process data read cancel it, which ends
        /// the loop at its next delay.
        /// </summary>
        private CancellationTokenSource processDataCancellationTokenSource;
        /// <summary>
        /// Token of the current source, read by the polling loop both as its loop condition and by
        /// Task.Delay, so cancellation interrupts the wait.
        /// </summary>
        private CancellationToken processDataCancellationToken;
        /// <summary>
        /// Set and cleared by the DiagnosticDialogOpened and DiagnosticDialogClosed messages. While
        /// it is true, the polling loop keeps ticking every 500 ms but skips the process data read.
        /// </summary>
        private bool diagnosticDialogOpened;
        /// <summary>
        /// True between the view's Loaded and Unloaded events. OnOnlineModeActivated starts polling
        /// only when it is true, and OnLoaded starts polling itself when the tab is already online.
        /// </summary>
        private bool isViewLoaded;
        /// <summary>
        /// Starts true; the selection handlers then set it per node: false after a project is
        /// selected, the header's IsPrimaryHeader for headers, and true only for modules that don't
        /// require a header assembly.
        /// </summary>
        private bool isEnable = true;
        private ParameterModel selectedParameter;
        private ProjectOrganiserViewModel projectOrganiserViewModel;
        private bool isOnline;
        #endregion

        #region Constructor
        /// <summary>
        /// Every message this tab handles is wired here to the default Messenger, keyed by a token
        /// string, with this instance as the recipient.
        /// </summary>
        public ParameterTabViewModel(ProjectOrganiserViewModel projectOrganiserViewModel, ILogMessageRepository messageRepository, ILogger logger, IMessageDialogService messageDialogService,
            ICustomDialogService customDialogService, IOfflineOperationsService offlineOperationsService, IOnlineOperationsService onlineOperationsService)
        {
            // Set through the property so change notification is raised; all later handlers reach
            // the chosen header, base rack and module through this shared organiser.
            ProjectOrganiserViewModel = projectOrganiserViewModel;
            this.messageRepository = messageRepository;
            this.messageDialogService = messageDialogService;
            this.customDialogService = customDialogService;
            this.logger = logger;
            this.onlineOperationsService = onlineOperationsService;

            this.offlineOperationsService = offlineOperationsService;
            InitializeCommands();
            // Selecting a project only disables and clears the tab; header and module selections
            // load their parameter lists.
            Messenger.Default.Register<NotificationMessage<ProjectViewModel>>(this, "ProjectSelected", ProjectSelected);
            Messenger.Default.Register<NotificationMessage<HeaderViewModel>>(this, "HeaderSelected", HeaderModuleSelected);
            Messenger.Default.Register<NotificationMessage<IOModuleViewModel>>(this, "IOModuleSelected", IOModuleSelected);
            Messenger.Default.Register<NotificationMessageAction>(this, "ProjectClosed", ClearAll);
            // An async lambda stands in for an Action here, so Send returns at the first await
            // inside ExecuteWriteValues, which then goes on writing and polling the write status
            // without the sender waiting.
            Messenger.Default.Register<string>(this, "WriteValues", async (m) => await ExecuteWriteValues(m));
            // OnOnlineModeActivated awaits the polling loop when the view is loaded, so the task
            // started here runs until polling is cancelled.
            Messenger.Default.Register<string>(this, "OnlineModeActivated", async m => await OnOnlineModeActivated(m));
            Messenger.Default.Register<string>(this, "OnlineModeDeactivated", m => OnOnlineModeDeactivated(m));
            // Loaded and Unloaded reach this view model through these commands and gate the
            // process data polling.
            LoadedCommand = new RelayCommand<RoutedEventArgs>(async (e) => await OnLoaded(e));
            UnloadedCommand = new RelayCommand<RoutedEventArgs>(OnUnloaded);
            Messenger.Default.Register<string>(this, "DiagnosticDialogOpened", x => diagnosticDialogOpened = true);
            Messenger.Default.Register<string>(this, "DiagnosticDialogClosed", x => diagnosticDialogOpened = false);
            // The Modbus editor and this tab talk through the following tokens: the editor sends
            // slave device, setting and query changes in, and the handlers write them into the
            // chosen module's parameters, most of them answering on Get ParameterCollection.
            Messenger.Default.Register<NotificationMessage<ObservableCollection<SlaveDevice>>>(this, "DeleteSlaveDevice", DeleteSlaveDevice);
            Messenger.Default.Register<NotificationMessage<SlaveDevice>>(this, "InsertOrUpdateSlaveDeviceValues", InsertOrUpdateSlaveDeviceValues);
            // Token strings, including the ones with spaces, must match the sender's exactly; with
            // a different spelling the message reaches no handler.
            Messenger.Default.Register<NotificationMessage<ObservableCollection<mddQueryData>>>(this, "Apply Modbus Changes", ApplyModbusQueriesChanges);
            Messenger.Default.Register<NotificationMessage<ObservableCollection<ModbusSetting>>>(this, "ApplySettingChangesToMdd", ApplySettingChangesToMdd);
            Messenger.Default.Register<NotificationMessage<ModbusSetting>>(this, "UpdateModbusSettingData", UpdateModbusSettingData);
            Messenger.Default.Register<NotificationMessage<ObservableCollection<ModbusSetting>>>(this, "UpdateModbusSettingAllData", UpdateModbusSettingAllData);
            // Revert reuses the update handler: a reverted settings list is written into the
            // parameters the same way as an updated one, marking the Modbus tab modified wherever
            // a value differs.
            Messenger.Default.Register<NotificationMessage<ObservableCollection<ModbusSetting>>>(this, "RevertModbusSettingAllData", UpdateModbusSettingAllData);
            Messenger.Default.Register<NotificationMessage<ObservableCollection<mddQueryData>>>(this, "UpdateModbusQueryData", UpdateModbusQueryData);
            Messenger.Default.Register<NotificationMessage<ObservableCollection<SlaveDevice>>>(this, "Update SlaveDevices for Modbus Queries", ApplySlaveDeviceChanges);
            Messenger.Default.Register<NotificationMessage<int>>(this, "UpdateTotalQueriesDisplay", UpdateTotalQueriesParameter);
            // This class sends LoadModbusEditorTabData itself after a reset to default and after
            // Operation mode changes to "3", so the editor is rebuilt from the parameter list.
            Messenger.Default.Register<ObservableCollection<ParameterModel>>(this, "LoadModbusEditorTabData", LoadModbusEditorTabData);
            Messenger.Default.Register<NotificationMessage<ObservableCollection<ModbusSetting>>>(this, "ValidateMemoryRange", ValidateMemoryRange);
        }

        /// <summary>
        /// Stores the check's result in the shared static bisWithinMemoryRange flag instead of
        /// returning it; the message content is handed over as the settings list the check reads by
        /// position.
        /// </summary>
        private void ValidateMemoryRange(NotificationMessage<ObservableCollection<ModbusSetting>> obj)
        {
            // Validate if total sizeofread and sizeofwrite exceeded probed IO Memory or not
            QueryEditorConstants.bisWithinMemoryRange = MaxMemoryConsumptionCheck(obj.Content.ToList(), obj.Notification);
        }

        /// <summary>
        /// Sums the input (IW) and output (QW) word sizes of all modules under the chosen header
        /// and compares them with that header's maximum IW and QW memory. IW is checked first, so
        /// when both overflow only the IW error is shown and only the read out-of-range flag is
        /// set. On overflow it clears the override cursor, shows an error box with the limit and
        /// the computed total, sets the matching static flag and returns false; otherwise it
        /// returns true. The out-of-range flags are only ever set to true here.
        /// </summary>
        bool MaxMemoryConsumptionCheck(List<ModbusSetting> lstModbusSetting, string notif = "")
        {
            int maxSize_IW = 0;
            int maxSize_QW = 0;
            ObservableCollection<ModuleViewModel> submods = new ObservableCollection<ModuleViewModel>();
            HeaderModel selectedHeader = new HeaderModel();
            try
            {
                int IWSize = 0;
                int QWSize = 0;
                // A base rack takes its modules from the second sub module group and its limits
                // from the primary header; a plain header uses its own module collection and
                // limits.
                if (projectOrganiserViewModel.ChosenHeader.GetType().Equals(typeof(BaseRackViewModel)))
                {
                    submods = projectOrganiserViewModel.ChosenBaseRack.SubModulesGroups[1].SubModules;
                    selectedHeader = projectOrganiserViewModel.ChosenBaseRack.PrimaryHeader.Header;
                }
                else
                {
                    submods = projectOrganiserViewModel.ChosenHeader.IOModuleCollection.Cast<ModuleViewModel>().ToObservableCollection();
                    selectedHeader = projectOrganiserViewModel.ChosenHeader.Header;
                }
                foreach(ModuleViewModel sub in submods)
                {
                    // With the static selection-changed flag set, every module counts its stored
                    // channel sizes. Without it, the selected module with
                    // OneChSerialCOMOrderingCode counts the sizes pending in the settings list
                    // instead, so a new read or write size is checked before it is applied.
                    if (QueryEditorConstants.bIsSelectionchanged)
                    {
                        // The cast assumes that every sub module here is an
                        // IOModuleViewModel. Any other ModuleViewModel throws
                        // InvalidCastException.
                        IWSize += ((IOModuleViewModel)sub).IOModule.ModuleChannelSizes.IWSize;
                        QWSize += ((IOModuleViewModel)sub).IOModule.ModuleChannelSizes.QWSize;
                    }
                    else
                    {
                        if (sub.OrderingCode == Constants.OneChSerialCOMOrderingCode && sub.IsSelected)
                        {
                            // The settings list must hold the read size first and the write size
                            // second. A read size of 20 adds 20 * 2 + 10 = 50 to IWSize, and a
                            // write size of 8 adds 8 * 2 + 6 = 22 to QWSize.
                            IWSize += Convert.ToInt32(lstModbusSetting[0].ParameterValue) * 2 + 10;
                            QWSize += Convert.ToInt32(lstModbusSetting[1].ParameterValue) * 2 + 6;
                        }
                        else
                        {
                            IWSize += ((IOModuleViewModel)sub).IOModule.ModuleChannelSizes.IWSize;
                            QWSize += ((IOModuleViewModel)sub).IOModule.ModuleChannelSizes.QWSize;
                        }
                    }
                }
                // Needs exactly one device memory entry with this exact name: with none,
                // SingleOrDefault yields null and reading MaxSize throws, and with two
                // SingleOrDefault throws itself. Exceptions pass unchanged to the caller.
                maxSize_IW = selectedHeader.DeviceMemoryInfo.Where(x => x.Name == "Input word data (IW)").SingleOrDefault().MaxSize;

                if (IWSize > maxSize_IW)
                {
                    // Clears any override cursor, such as the wait cursor LoadModbusEditorTabData
                    // sets, so the error box isn't shown under a busy cursor.
                    Mouse.OverrideCursor = null;
                    customDialogService.ShowMessageBox(string.Format(Resources.CannotUpdateModulesMemoryInputMemoryExceed, maxSize_IW, IWSize), Resources.Error, MIOMessageBoxButtons.Ok);
                    QueryEditorConstants.bIsSizeOfReadMomoryOutOfRange = true;
                    return false;
                }

                // QW is only checked once IW fits.
                maxSize_QW = selectedHeader.DeviceMemoryInfo.Where(x => x.Name == "Output word data (QW)").SingleOrDefault().MaxSize;

                if (QWSize > maxSize_QW)
                {
                    Mouse.OverrideCursor = null;
                    customDialogService.ShowMessageBox(string.Format(Resources.CannotUpdateModulesMemoryOutputMemoryExceed, maxSize_QW, QWSize), Resources.Error, MIOMessageBoxButtons.Ok);
                    QueryEditorConstants.bIsSizeOfWriteMomoryOutOfRange = true;
                    return false;
                }
            }
            catch (Exception)
            {

                throw;
            }

            return true;
        }

        #endregion

        #region Commands
        public ICommand ResetToDefaultCommand { get; set; }
        public ICommand ClearOnlineParameterCommand { get; set; }
        public ICommand SelectionChangedCommand { get; set; }
        public ICommand LoadedCommand { get; set; }
        public ICommand UnloadedCommand { get; set; }
        #endregion

        #region Properties

        private bool isHitTestVisible = true;

        /// <summary>
        /// False while a special setting of the header turns this tab off (MainView.DisableTab).
        /// </summary>
        public bool IsHitTestVisible
        {
            get { return isHitTestVisible; }
            set { Set(ref isHitTestVisible, value); }
        }
        public ILogger Logger => logger;
        public ILogMessageRepository MessageRepository => messageRepository;
        public IMessageDialogService MessageDialogService => messageDialogService;
        public ICustomDialogService CustomDialogService => customDialogService;
        public IOfflineOperationsService OfflineOperationsService => offlineOperationsService;
        public IOnlineOperationsService OnlineOperationsService => onlineOperationsService;
        /// <summary>
        /// IsEnable and IsOnline raise their change notification on every set, even when the value
        /// is unchanged.
        /// </summary>
        public bool IsEnable
        {
            get { return isEnable; }
            set
            {
                isEnable = value;
                RaisePropertyChanged("IsEnable");
            }
        }
        public ParameterModel SelectedParameter
        {
            get { return selectedParameter; }
            set
            {
                selectedParameter = value;
                RaisePropertyChanged("SelectedParameter");
            }
        }
        public ProjectOrganiserViewModel ProjectOrganiserViewModel
        {
            get { return projectOrganiserViewModel; }
            set
            {
                projectOrganiserViewModel = value;
                RaisePropertyChanged(() => ProjectOrganiserViewModel);
            }
        }
        /// <summary>
        /// Set raises PropertyChanged only when a different collection is assigned;
        /// LoadParametersList assigns a new one on each load so bindings refresh.
        /// </summary>
        public ObservableCollection<ParameterModel> ParametersList
        {
            get { return parametersList; }
            set { Set(() => ParametersList, ref parametersList, value); }
        }
        public bool IsOnline
        {
            get { return isOnline; }
            set
            {
                isOnline = value;
                RaisePropertyChanged("IsOnline");
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Each command checks its CanExecute delegate against the organiser's projects, lock state
        /// and online state.
        /// </summary>
        private void InitializeCommands()
        {
            // Asks for confirmation and resets on OK. Then, whatever the answer, it resends the
            // chosen module's parameters on LoadModbusEditorTabData when that module has
            // OneChSerialCOMOrderingCode, so the Modbus editor tabs follow the current values.
            ResetToDefaultCommand = new RelayCommand(() =>
            {
                var result = customDialogService.ShowMessageBox(Resources.WantToResetTheValuesToDefault, Resources.Warning, MIOMessageBoxButtons.OkCancel);

                if (result.HasValue && result.Value)
                    ExecuteResetToDefault();

                if (ProjectOrganiserViewModel.ChosenIOModule?.OrderingCode == Constants.OneChSerialCOMOrderingCode)
                {
                    Messenger.Default.Send(ProjectOrganiserViewModel.ChosenIOModule?.ParametersList, "LoadModbusEditorTabData");
                }
            }, () => CanExecuteResetToDefault());

            // The async lambda makes the command fire and forget; ExecuteClearParameters logs its
            // own errors.
            ClearOnlineParameterCommand = new RelayCommand(async () => await ExecuteClearParameters(), () => CanExecuteClearParameters());
        }

        /// <summary>
        /// Resets either the chosen header or the chosen module, picked by the organiser's
        /// SelectedNodeType; any other node type does nothing. Failures inside the reset are logged
        /// and not rethrown, so the command does not throw into the UI.
        /// </summary>
        internal void ExecuteResetToDefault()
        {
            try
            {
                if (ProjectOrganiserViewModel.SelectedNodeType == typeof(HeaderViewModel))
                {
                    ProjectOrganiserViewModel.ChosenHeader.ResetParametersToDefault();
                }
                else if (ProjectOrganiserViewModel.SelectedNodeType == typeof(IOModuleViewModel))
                {
                    ProjectOrganiserViewModel.ChosenIOModule.ResetParametersToDefault();
                }
            }
            catch (Exception exp)
            {
                logger.Log(exp, exp.Message, LogLevel.Error);
            }
        }

        /// <summary>
        /// Reset is offline-only: it needs at least one project, the first project must not be
        /// locked, and the organiser must not be online.
        /// </summary>
        private bool CanExecuteResetToDefault()
        {
            if (ProjectOrganiserViewModel == null || ProjectOrganiserViewModel.Projects?.Count <= 0)
                return false;

            return !ProjectOrganiserViewModel.Projects[0].IsLocked && !ProjectOrganiserViewModel.IsOnline;
        }

        /// <summary>
        /// Clearing written parameters is the reverse case: it needs the organiser to be online,
        /// plus at least one project.
        /// </summary>
        private bool CanExecuteClearParameters()
        {
            if (ProjectOrganiserViewModel == null || ProjectOrganiserViewModel.Projects?.Count <= 0 || !ProjectOrganiserViewModel.IsOnline)
                return false;

            return true;
        }

        /// <summary>
        /// Runs on ProjectClosed: empties the shown list and sends Close on Token_ClearTabs.
        /// </summary>
        private void ClearAll(NotificationMessageAction obj)
        {
            ParametersList?.Clear();
            Messenger.Default.Send("Close", "Token_ClearTabs");
        }

        /// <summary>
        /// A project node has no parameters of its own, so the tab is emptied and disabled until a
        /// header or module is chosen.
        /// </summary>
        private void ProjectSelected(NotificationMessage<ProjectViewModel> message)
        {
            IsEnable = false;
            ParametersList?.Clear();
        }

        /// <summary>
        /// Records the header type before the null check, takes the online state from the header,
        /// and allows edits only for the primary header. Before the list is loaded, the H2 header
        /// of an assembly has its offline edit rights cut by DisableH2Param.
        /// </summary>
        private void HeaderModuleSelected(NotificationMessage<HeaderViewModel> message)
        {
            selectedModuleType = typeof(HeaderViewModel);

            if (message == null || message.Content == null)
                return;

            IsOnline = message.Content.IsOnline;
            IsEnable = message.Content.IsPrimaryHeader;

            // Only a header with RequiresHeaderAssembly whose SystemModuleSlotNo is exactly "[H2]"
            // goes through DisableH2Param.
            if (message.Content.Header.RequiresHeaderAssembly)
                if (message.Content.SystemModuleSlotNo.Equals("[H2]"))
                {
                    DisableH2Param(message.Content.ParametersList);
                }

            LoadParametersList(message.Content.ParametersList);
        }

        /// <summary>
        /// Locks offline editing of the H2 header's parameters. When the parameter with index 4355
        /// and sub-index 3 has the value "2", all of them are locked; with any other value, the
        /// parameters numbered 10, 11 and 12 stay editable. Parameter_PropertyChanged applies the
        /// same split when it copies primary header edits to the secondary header, skipping 10 to
        /// 12 in the second case.
        /// </summary>
        private void DisableH2Param(ObservableCollection<ParameterModel> parameterCollection)
        {
            // The lookup needs exactly one parameter with that index pair in the collection.
            if (parameterCollection?.SingleOrDefault(x => x.Index == 4355 && x.SubIndex == 3).Value.Equals("2") == true)
            {
                parameterCollection?.ToList().ForEach(param => param.OfflineEditable = false);
            }
            else
            {
                parameterCollection?.ToList().ForEach(param => param.OfflineEditable = false);
                parameterCollection?.Where(param => param.Number == 10 || param.Number == 11 || param.Number == 12).ToList().ForEach(param => param.OfflineEditable = true);
            }
        }

        /// <summary>
        /// A module outside a header assembly takes its online state from its header and is
        /// editable. A module inside an assembly takes its online state from the base rack, and the
        /// tab is disabled.
        /// </summary>
        private void IOModuleSelected(NotificationMessage<IOModuleViewModel> message)
        {
            selectedModuleType = typeof(IOModuleViewModel);

            if (message == null || message.Content == null)
                return;

            var moduleViewModel = message.Content;

            if (!moduleViewModel.IOModule.RequiresHeaderAssembly)
            {
                IsOnline = moduleViewModel.Header.IsOnline;
                IsEnable = true;
            }
            else
            {
                IsOnline = moduleViewModel.BaseRack.IsOnline;
                IsEnable = false;
            }

            LoadParametersList(message.Content.ParametersList);
        }

        /// <summary>
        /// Shows a copy of the given collection and hooks every parameter so that edits run through
        /// Parameter_PropertyChanged and CanParameterValueChange. Errors are logged and leave
        /// whatever state had been reached.
        /// </summary>
        private void LoadParametersList(ObservableCollection<ParameterModel> parameterCollection)
        {
            // A null or empty input just empties the current copy; the address segment bounds keep
            // their previous values.
            if (parameterCollection == null || parameterCollection.Count <= 0)
            {
                ParametersList.Clear();
                return;
            }

            try
            {
                // Clearing empties only the tab's own copy. The new collection is built from the
                // items of the given one, so the module's own list is never cleared here.
                ParametersList.Clear();
                ParametersList = new ObservableCollection<ParameterModel>(parameterCollection);

                // Removing the handler first makes the following add leave exactly one
                // subscription per parameter, even when the same parameter is loaded again after
                // another selection.
                foreach (var param in ParametersList)
                {
                    param.PropertyChanged -= Parameter_PropertyChanged;
                }

                foreach (var param in ParametersList)
                {
                    // Each parameter gets CanParameterValueChange as its CanValueChange delegate.
                    param.CanValueChange = CanParameterValueChange;
                    param.PropertyChanged += Parameter_PropertyChanged;
                }

                // Evaluated against the organiser's chosen header, not against the node being
                // loaded, so for a module its current header decides the bounds.
                if (projectOrganiserViewModel.ChosenHeader?.OrderingCode == Constants.CCLinkRedundancyOrderingCode
                    && projectOrganiserViewModel.ChosenHeader?.Header.FieldBusId == 5)
                {
                    LastSegmentMinValue = 1;
                    LastSegmentMaxValue = 254;
                }
                else
                {
                    LastSegmentMinValue = 0;
                    LastSegmentMaxValue = 255;
                }


            }
            catch (Exception exp)
            {
                logger.Log(exp, exp.Message, LogLevel.Error);
            }

        }

        /// <summary>
        /// Rebuilds the Modbus editor's data from a module parameter list and sends it in four
        /// messages: the list itself on Get ParameterCollection with the module's UserName as
        /// notification, slave devices on LoadSlaveDevices, operation mode settings on
        /// LoadSettingParameter, and queries with project details on LoadModbusQueryTabData. The
        /// wait cursor is shown for the whole build. The chosen module and the chosen header must
        /// be set, because their names and the project path are read directly.
        /// </summary>
        private void LoadModbusEditorTabData(ObservableCollection<ParameterModel> parameterCollection)
        {
            try
            {
                Mouse.OverrideCursor = Cursors.Wait;

                Messenger.Default.Send(new NotificationMessage<ObservableCollection<ParameterModel>>(parameterCollection, projectOrganiserViewModel.ChosenIOModule.UserName), "Get ParameterCollection");

                ObservableCollection<SlaveDevice> slaveDeviceLists = new ObservableCollection<SlaveDevice>();

                // A slave device value of "0" counts as unassigned and is turned into an empty
                // string before the list is built, so both mean no device. For example, a
                // parameter with ModbusValue "0" ends as "" and produces no SlaveDevice.
                parameterCollection?.Where(x => x.Parameter.Group.DefaultText != null && x.Parameter.Group.DefaultText == "SlaveDevice" && x.ModbusValue == "0").ToList().ForEach(x => x.ModbusValue = "");

                var SlaveDeviceParam = parameterCollection?.Where(x => x.Parameter.Group.DefaultText != null && x.Parameter.Group.DefaultText == "SlaveDevice" && x.ModbusValue != "");

                if (SlaveDeviceParam != null)
                {
                    foreach (var param in SlaveDeviceParam)
                    {
                        // The station ID comes from Convert.ToInt32 of ModbusValue, so every
                        // remaining slave device value must be numeric; "12" gives station 12.
                        SlaveDevice slaveDevice = new SlaveDevice(param.Parameter.Name.DefaultText, Convert.ToInt32(param.ModbusValue), param.Number, param.Name);
                        slaveDeviceLists.Add(slaveDevice);
                    }
                }

                Messenger.Default.Send(new NotificationMessage<ObservableCollection<SlaveDevice>>(slaveDeviceLists, "LoadSlaveDevices"), "LoadSlaveDevices");

                ObservableCollection<ModbusSetting> objectModbusSetting = new ObservableCollection<ModbusSetting>();

                // Only the parameters numbered 16, 17 and 18 of the Operation mode parameters
                // group become settings, in the order they appear in the collection.
                var operationModeparams = parameterCollection?.Where(x => x.Parameter.Group.DefaultText != null && x.Parameter.Group.DefaultText == "Operation mode parameters"
                && (x.Number == 16
                || x.Number == 17
                || x.Number == 18));

                if (operationModeparams != null)
                {
                    foreach (var param in operationModeparams)
                    {
                        // Each setting carries the parameter's name, default-text name, comment
                        // and value; ActualValue starts equal to ParameterValue.
                        ModbusSetting modbusSetting = new ModbusSetting();
                        modbusSetting.EditMethod = new EditMethodModbus();
                        modbusSetting.EditMethod.ParentValue = param.Name;
                        modbusSetting.ParameterName = param.Name;
                        modbusSetting.ParameterNameDefaultText = param.Parameter.Name.DefaultText;
                        modbusSetting.ParameterValue = param.ModbusValue;
                        modbusSetting.Comment = param.Description;
                        modbusSetting.CommentDefaultText = param.Parameter.Description.DefaultText;
                        modbusSetting.ActualValue = param.ModbusValue;

                        EditMethodModbus editMethodModbus = new EditMethodModbus();
                        editMethodModbus.Rule = new RuleModbus();
                        editMethodModbus.Rule.ParentName = param.Name;
                        editMethodModbus.Options = new ObservableCollection<OptionModbus>();
                        editMethodModbus.Type = param.EditMethod.Type;
                        // Range copies the minimum and maximum as Int64, and MultiChoice copies
                        // every option with its id as a string. Any other edit type leaves the
                        // rule without bounds and the options empty.
                        if (editMethodModbus.Type == "Range")
                        {
                            editMethodModbus.Rule.Min = (Int64)param.EditMethod.Rule.Min;
                            editMethodModbus.Rule.Max = (Int64)param.EditMethod.Rule.Max;
                        }
                        else if (editMethodModbus.Type == "MultiChoice")
                        {
                            foreach (var item in param.EditMethod.Options.ToList())
                            {
                                OptionModbus optionModbus = new OptionModbus();
                                optionModbus.Id = item.Id.ToString();
                                optionModbus.Value = item.text;
                                optionModbus.parentValue = param.Name;
                                editMethodModbus.Options.Add(optionModbus);
                            }
                        }

                        // The edit method assigned first, with ParentValue set, is replaced by
                        // this one, which instead carries the parameter name in Rule.ParentName
                        // and in each option's parentValue.
                        modbusSetting.EditMethod = editMethodModbus;
                        objectModbusSetting.Add(modbusSetting);

                        if (param.Parameter.Name.DefaultText == "Size of read data")
                        {
                            int readSize = Convert.ToInt32(modbusSetting.ParameterValue);
                        }
                        else if (param.Parameter.Name.DefaultText == "Size of write data")
                        {
                            int writeSize = Convert.ToInt32(modbusSetting.ParameterValue);
                        }
                    }
                }

                Messenger.Default.Send(new NotificationMessage<ObservableCollection<ModbusSetting>>(objectModbusSetting, "LoadSettingParameter"), "LoadSettingParameter");

                ModbusQueryTabData modbusQueryTabData = new ModbusQueryTabData();

                modbusQueryTabData.QueryParameter = new ObservableCollection<mddQueryData>();
                modbusQueryTabData.IOModule = new IOModuleModel();
                modbusQueryTabData.SelectedProjectDetail = new ProjectDetail();

                // Each query parameter with a non-empty ModbusValue becomes one entry whose
                // QueryNo is the parameter's Name and whose Value is its ModbusValue.
                var modbusQueryParam = parameterCollection?.Where(x => x.Parameter.Group.DefaultText != null && x.Parameter.Group.DefaultText == "Modbus Query"
                 && x.ModbusValue != "").ToList();

                if (modbusQueryParam != null)
                {
                    for (int i = 0, modbusQueryCount = modbusQueryParam.Count(); i < modbusQueryCount; i++)
                    {
                        mddQueryData mddQueryDatadetail = new mddQueryData();

                        mddQueryDatadetail.QueryNo = modbusQueryParam[i].Name;
                        mddQueryDatadetail.Value = modbusQueryParam[i].ModbusValue;
                        modbusQueryTabData.QueryParameter.Add(mddQueryDatadetail);
                    }
                }

                // The placeholder IOModuleModel stays in place when the chosen module has no
                // model.
                if (projectOrganiserViewModel.ChosenIOModule.IOModule != null)
                {
                    modbusQueryTabData.IOModule = projectOrganiserViewModel.ChosenIOModule.IOModule;
                }

                // The project name and file path come from the chosen header's project. The header
                // ordering code and the module name are filled in only when a module is chosen.
                ProjectDetail projectDetail = new ProjectDetail();

                projectDetail.ProjecName = projectOrganiserViewModel.ChosenHeader.Project.ProjectName;
                projectDetail.ProjecPath = projectOrganiserViewModel.ChosenHeader.Project.Project.FilePath;

                if (projectOrganiserViewModel.ChosenIOModule != null)
                {
                    projectDetail.Header = projectOrganiserViewModel.ChosenHeader.OrderingCode;
                    projectDetail.Module = projectOrganiserViewModel.ChosenIOModule.UserName;
                }

                modbusQueryTabData.SelectedProjectDetail = projectDetail;
                Messenger.Default.Send(new NotificationMessage<ModbusQueryTabData>(modbusQueryTabData, "LoadModbusQueryTabData"), "LoadModbusQueryTabData");
            }
            catch (Exception exp)
            {
                throw exp;
            }
            finally
            {
                // Runs on success and on failure, so the wait cursor does not outlive the method.
                Mouse.OverrideCursor = null;
            }
                     
        }

        /// <summary>
        /// Writes the active query count sent by the editor, as a string, into the No. of Query
        /// Configured parameter of the Modbus Query Editor group. The value is only set when it
        /// differs, so an unchanged count raises no Value change. A missing parameter or parameter
        /// list is ignored.
        /// </summary>
        private void UpdateTotalQueriesParameter(NotificationMessage<int> queryInfo)
        {
            int totalActiveModbusQueries = queryInfo.Content;
            var ioParameters = projectOrganiserViewModel.ChosenIOModule.ParametersList;

            var queryCountParameter = ioParameters?.Where(x => x.Parameter.Group.DefaultText != null &&
                                                 x.Parameter.Group.DefaultText == "Modbus Query Editor" &&
                                                          x.Name == "No. of Query Configured").FirstOrDefault();

            if (queryCountParameter != null && queryCountParameter.Value != totalActiveModbusQueries.ToString())
            { queryCountParameter.Value = totalActiveModbusQueries.ToString(); }

        }
        /// <summary>
        /// Resizes the chosen module's read and write data channels from the new read (IW) and
        /// write (QW) sizes and totals the visible channels of each kind into the module's device
        /// memory info. It then regenerates the channel bits and recomputes the offsets, local
        /// addresses and channel sizes of the whole header or base rack. Each channel size is twice
        /// the count passed in, so IW = 20 gives a read channel of 40.
        /// </summary>
        private void ReCalculateIOMemory(int IW, int QW)
        {
            #region Input Memory Calculation from Modbus Query Info
            if (projectOrganiserViewModel.ChosenIOModule != null)
            {
                // Finding the Channel that is of type Read from the collection
                var processDataRead = projectOrganiserViewModel.ChosenIOModule.IOModule?.ProcessDataChannels
            .Where(x => x.Channel.Name.DefaultText == "Read data").FirstOrDefault();

                // Setting the IW size to the read Channel Size
                processDataRead.SizeoftheChannel = IW * 2;

                // Finding IW Device Memory Size
                var iwMemoryInfo = projectOrganiserViewModel.ChosenIOModule.IOModule?.DeviceMemoryInfo
                .Where(mInfo => mInfo.Name.Contains("(IW)")).SingleOrDefault();

                // Finding Total Input Size Count
                var visibleIwChannels = projectOrganiserViewModel.ChosenIOModule.IOModule?.ProcessDataChannels.Where(pInfo => pInfo.Type == "IW" && pInfo.IsVisible == true).ToList();
                // The sum runs after the read channel was resized, so it includes the new size
                // when that channel is visible. With IW = 20 and one more visible IW channel of
                // size 4, the IW memory Size becomes 44.
                int totalIW = 0;
                foreach (var x in visibleIwChannels)
                {
                    totalIW += x.SizeoftheChannel;
                }

                // Assigning the calculated Input Size Count to Device Memory Info of IW
                iwMemoryInfo.Size = totalIW;

                // The channel bits are rebuilt from the new channel size.
                projectOrganiserViewModel.ChosenIOModule.IOModule?.CreateChannelBitsForModbusQueries(processDataRead, processDataRead.SizeoftheChannel, "IW");

                var processDataWrite = projectOrganiserViewModel.ChosenIOModule.IOModule?.ProcessDataChannels
            .Where(x => x.Channel.Name.DefaultText == "Write data").FirstOrDefault();

                // Setting the QW size to the write Channel Size
                processDataWrite.SizeoftheChannel = QW * 2;

                // Finding QW Device Memory Size
                var qwMemoryInfo = projectOrganiserViewModel.ChosenIOModule.IOModule?.DeviceMemoryInfo
                .Where(mInfo => mInfo.Name.Contains("(QW)")).SingleOrDefault();

                // Finding Total Output Size Count
                var visibleQwChannels = projectOrganiserViewModel.ChosenIOModule.IOModule?.ProcessDataChannels.Where(pInfo => pInfo.Type == "QW" && pInfo.IsVisible == true).ToList();
                // Same summing for the visible QW channels, after the write channel was resized.
                int totalQW = 0;
                foreach (var x in visibleQwChannels)
                {
                    totalQW += x.SizeoftheChannel;
                }

                // Assigning the calculated Output Size Count to Device Memory Info of QW
                qwMemoryInfo.Size = totalQW;

                projectOrganiserViewModel.ChosenIOModule.IOModule?.CreateChannelBitsForModbusQueries(processDataWrite, processDataWrite.SizeoftheChannel, "QW");

                // Refreshes channel visibility first; the header or base rack then recomputes
                // offsets, local addresses and channel sizes in that order.
                projectOrganiserViewModel.ChosenIOModule.IOModule.ChannelVisible();

                // The module's Header decides the path: a BaseRackViewModel recomputes through the
                // organiser's chosen base rack, and any other header through its own model.
                if (projectOrganiserViewModel.ChosenIOModule.Header.GetType().Equals(typeof(BaseRackViewModel)))
                {
                    projectOrganiserViewModel.ChosenBaseRack.BaseRackModel.CalculateOffsets();
                    projectOrganiserViewModel.ChosenBaseRack.BaseRackModel.CalculateAllLocalAddresses();
                    projectOrganiserViewModel.ChosenBaseRack.BaseRackModel.CalculateSizesOfChannel();
                }
                else
                {
                    projectOrganiserViewModel.ChosenIOModule.Header.Header.CalculateOffsets();
                    projectOrganiserViewModel.ChosenIOModule.Header.Header.CalculateAllLocalAddresses();
                    projectOrganiserViewModel.ChosenIOModule.Header.Header.CalculateSizesOfChannel();
                }
            }
            #endregion
        }

        /// <summary>
        /// For each deleted device, empties both ModbusValue and Value of every SlaveDevice group
        /// parameter with the same Number and marks the Modbus tab modified. It then resends the
        /// module's parameter list on Get ParameterCollection so the editor sees the cleared
        /// entries.
        /// </summary>
        private void DeleteSlaveDevice(NotificationMessage<ObservableCollection<SlaveDevice>> slaveDevicesDeleteList)
        {
            foreach (var slaveDeviceToDelete in slaveDevicesDeleteList.Content)
            {
                var SlaveDeviceParam = projectOrganiserViewModel.ChosenIOModule.ParametersList?.
                    Where(x => x.Parameter.Group.DefaultText != null &&
                    x.Parameter.Group.DefaultText == "SlaveDevice" &&
                    x.Number == slaveDeviceToDelete.Number);

                if (SlaveDeviceParam != null)
                {
                    foreach (var param in SlaveDeviceParam)
                    {
                        param.ModbusValue = "";
                        param.Value = "";
                        QueryEditorConstants.bIsModbusTabModified = true;
                    }
                }
            }

            // sending the message to modbus editor 
            Messenger.Default.Send(new NotificationMessage<ObservableCollection<ParameterModel>>(projectOrganiserViewModel.ChosenIOModule?.ParametersList, projectOrganiserViewModel.ChosenIOModule?.UserName), "Get ParameterCollection");
        }
        /// <summary>
        /// Writes the device's station ID as a string into ModbusValue and Value of the SlaveDevice
        /// parameters with the matching Number, then resends the list. Where never returns null, so
        /// the modified flag is set whenever the module has a parameter list, even when no Number
        /// matched.
        /// </summary>
        private void InsertOrUpdateSlaveDeviceValues(NotificationMessage<SlaveDevice> slaveDevice)
        {
            var SlaveDeviceParam = projectOrganiserViewModel.ChosenIOModule.ParametersList?
                .Where(x => x.Parameter.Group.DefaultText != null
                && x.Parameter.Group.DefaultText == "SlaveDevice"
                && x.Number == slaveDevice.Content.Number);

            if (SlaveDeviceParam != null)
            {
                foreach (var param in SlaveDeviceParam)
                {
                    param.ModbusValue = slaveDevice.Content.StationID.ToString();
                    param.Value = slaveDevice.Content.StationID.ToString();
                }
                QueryEditorConstants.bIsModbusTabModified = true;
            }

            // sending the message to modbus editor 
            Messenger.Default.Send(new NotificationMessage<ObservableCollection<ParameterModel>>(projectOrganiserViewModel.ChosenIOModule?.ParametersList, projectOrganiserViewModel.ChosenIOModule?.UserName), "Get ParameterCollection");
        }

        /// <summary>
        /// Reconciles the SlaveDevice group parameters with the editor's full device list in three
        /// passes. The UpdateChangesAfterDiscard notification changes nothing. Nothing is resent
        /// afterwards.
        /// </summary>
        private void ApplySlaveDeviceChanges(NotificationMessage<ObservableCollection<SlaveDevice>> slaveDeviceList)
        {
            try
            {
                if (!slaveDeviceList.Notification.Equals("UpdateChangesAfterDiscard"))
                {
                    var ioParameters = projectOrganiserViewModel.ChosenIOModule.ParametersList;
                    if (ioParameters == null)
                        return;

                    // First pass: a parameter whose ModbusValue differs from its Value loses its
                    // ModbusValue.
                    ioParameters.Where(x => x.Parameter.Group.DefaultText != null && x.Parameter.Group.DefaultText == "SlaveDevice"
                && x.ModbusValue != x.Value).ToList().ForEach(x => x.ModbusValue = "");

                    // Second pass: every device in the list sets both values of the parameters
                    // with its Number to its station ID.
                    foreach (var slaveDevice in slaveDeviceList.Content)
                    {
                        var ioParameterModbusValues = projectOrganiserViewModel.ChosenIOModule.ParametersList?.Where(x => x.Parameter.Group.DefaultText != null && x.Parameter.Group.DefaultText == "SlaveDevice"
                                         && x.Number == slaveDevice.Number);

                        if (ioParameterModbusValues != null)
                        {
                            foreach (var slaveDeviceModbusParameter in ioParameterModbusValues)
                            {
                                slaveDeviceModbusParameter.ModbusValue = slaveDevice.StationID.ToString();

                                if (slaveDeviceModbusParameter.Value != slaveDeviceModbusParameter.ModbusValue)
                                { slaveDeviceModbusParameter.Value = slaveDevice.StationID.ToString(); }
                            }
                        }

                    }
                    // Last pass: any parameter whose Value still differs from its ModbusValue
                    // takes the ModbusValue. Example: device 3 had Value "5" and ModbusValue "7";
                    // the first pass empties ModbusValue, and if device 3 is not in the list,
                    // Value becomes "" here. A parameter with both values "5" and no device in the
                    // list keeps "5".
                    var slaveParameters = projectOrganiserViewModel.ChosenIOModule.ParametersList?.Where(x => x.Parameter.Group.DefaultText != null && x.Parameter.Group.DefaultText == "SlaveDevice" && x.Value != x.ModbusValue);

                    if (slaveParameters != null)
                    {
                        foreach (var x in slaveParameters)
                        {
                            x.Value = x.ModbusValue;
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
        /// Writes the editor's queries into the Modbus Query group parameters and then recalculates
        /// the query addresses in the parameters of the chosen header or base rack. The loop runs
        /// over the larger of two counts, the non-empty query parameters and the queries sent. With
        /// 5 filled parameters and 3 queries, it visits the first 5 parameters of the group.
        /// </summary>
        private void ApplyModbusQueriesChanges(NotificationMessage<ObservableCollection<mddQueryData>> queriesData)
        {
            // finding total Modbus Query Parameters from already configured Parameter Settings in IO Module
            var ioParameters = projectOrganiserViewModel.ChosenIOModule.ParametersList;

            List<ParameterModel> ModbusQueryParameters = ioParameters?.Where(x => x.Parameter.Group.DefaultText != null && x.Parameter.Group.DefaultText == "Modbus Query").ToList();

            int totalModbusQueryParamsFromParameters = 0;

            if (projectOrganiserViewModel.ChosenIOModule.ParametersList != null)
            {
                totalModbusQueryParamsFromParameters = projectOrganiserViewModel.ChosenIOModule.ParametersList.Where(x => x.Parameter.Group.DefaultText != null && x.Parameter.Group.DefaultText == "Modbus Query" && x.Value != "").ToList().Count;
            }

            // finding total modbus queries from mddfile provided to this new function
            int totalModbusQueriesFromMddFile = queriesData.Content.Count();

            int finalCalculatedQueries = (totalModbusQueryParamsFromParameters >= totalModbusQueriesFromMddFile) ? totalModbusQueryParamsFromParameters : totalModbusQueriesFromMddFile;

            for (int i = 0; i < finalCalculatedQueries; i++)
            {
                //finding the query object from mdd file; if mdd file doesn't have this instance, assigning null to this query object
                mddQueryData queryObjFromQueriesData = null;

                // A query matches a parameter when its QueryNo equals the parameter's default-text
                // name, and the first match wins. Parameters without a matching query have both
                // values emptied.
                if (queriesData.Content.Where(x => x.QueryNo == ModbusQueryParameters[i].Parameter.Name.DefaultText).ToList().Count > 0)
                {
                    queryObjFromQueriesData = queriesData.Content.Where(x => x.QueryNo == ModbusQueryParameters[i].Parameter.Name.DefaultText).ToList().First();

                    // Based on the query object found from the mdd file; update the respective parameter string
                    ModbusQueryParameters[i].ModbusValue = queryObjFromQueriesData.Value;
                    // Value is only assigned when it differs from the new ModbusValue.
                    if (ModbusQueryParameters[i].Value != ModbusQueryParameters[i].ModbusValue)
                    {
                        ModbusQueryParameters[i].Value = queryObjFromQueriesData.Value;
                    }
                }
                else   // the query object found from the mdd file == null; reset the corresponding parameter by Query No
                {
                    ModbusQueryParameters[i].ModbusValue = "";
                    ModbusQueryParameters[i].Value = "";
                }
            }

            // calling function to update address for the below scenarios:
            // scenario 1 : total no of modbus queries got reduced - when user deletes/changes some queries from modbus editor
            // scenario 2 : total no of modbus queries got increased - when user adds some queries from modbus editor but doesnt assign address in parameter stage
            // applying the generic logic of calling an update for modbus query each time data control sends message

            if (projectOrganiserViewModel.ChosenHeader.GetType().Equals(typeof(BaseRackViewModel)))
            {
                // A base rack header is passed as its BaseRackModel, and a plain header as its
                // HeaderModel.
                projectOrganiserViewModel.RecalculateModbusQueryAddressinParameters(((BaseRackViewModel)projectOrganiserViewModel.ChosenHeader).BaseRackModel);
            }
            else
            {
                projectOrganiserViewModel.RecalculateModbusQueryAddressinParameters(projectOrganiserViewModel.ChosenHeader.Header);
            }
        }

        /// <summary>
        /// Replaces the Modbus Query parameters' ModbusValue with the editor's list. Every
        /// non-empty ModbusValue is emptied first. Then each query sets ModbusValue, and Value if
        /// it differs, on the parameters whose default-text name equals its QueryNo. Parameters
        /// with no query keep their Value but end with an empty ModbusValue. The list is resent on
        /// Get ParameterCollection at the end.
        /// </summary>
        private void UpdateModbusQueryData(NotificationMessage<ObservableCollection<mddQueryData>> modbusQuery)
        {
            // I - need to reset all modbusquery values

            var ioParamModbusQuery = projectOrganiserViewModel.ChosenIOModule?.ParametersList?.Where(x => x.Parameter.Group.DefaultText != null && x.Parameter.Group.DefaultText == "Modbus Query");
            // ToList takes the snapshot before any value is cleared.
            var ioParameters = projectOrganiserViewModel.ChosenIOModule?.ParametersList?.Where(x => x.Parameter.Group.DefaultText != null && x.Parameter.Group.DefaultText == "Modbus Query" && x.ModbusValue != "").ToList();
            if (ioParameters != null)
            {
                foreach (var x in ioParameters)
                {
                    x.ModbusValue = "";
                }
            }

            // II - need to assign modbus query values

            if (ioParamModbusQuery != null && modbusQuery.Content.Count > 0)
            {
                for (int i = 0; i < modbusQuery.Content.Count; i++)
                {
                    var ioParameterModbusQuery = projectOrganiserViewModel.ChosenIOModule?.ParametersList?.Where(x => x.Parameter.Group.DefaultText != null && x.Parameter.Group.DefaultText == "Modbus Query" && x.Parameter.Name.DefaultText == modbusQuery.Content[i].QueryNo);

                    if (ioParameterModbusQuery != null)
                    {
                        foreach (var x in ioParameterModbusQuery)
                        {
                            x.ModbusValue = modbusQuery.Content[i].Value;

                            if (x.Value != x.ModbusValue)
                            { x.Value = modbusQuery.Content[i].Value; }

                            // Assignments made while the static loading flag is set don't mark the
                            // Modbus tab modified.
                            if (!QueryEditorConstants.bIsLoading)
                            {
                                QueryEditorConstants.bIsModbusTabModified = true;
                            }
                        }
                    }
                }
            }

            Messenger.Default.Send(new NotificationMessage<ObservableCollection<ParameterModel>>(projectOrganiserViewModel.ChosenIOModule?.ParametersList, projectOrganiserViewModel.ChosenIOModule?.UserName), "Get ParameterCollection");
        }

        /// <summary>
        /// Applies the editor's settings to the module parameters with the same Name and remembers
        /// the values of the Size of read data and Size of write data settings. It resends the
        /// list, then resizes the I/O memory from those two sizes. A size whose setting is absent
        /// stays 0, which ReCalculateIOMemory turns into a channel size of 0.
        /// </summary>
        private void ApplySettingChangesToMdd(NotificationMessage<ObservableCollection<ModbusSetting>> obj)
        {
            int readSize = 0;
            int writeSize = 0;
            foreach (ModbusSetting settingParameter in obj.Content)
            {
                if (settingParameter.ParameterNameDefaultText == "Size of read data")
                {
                    // Convert.ToInt32 turns null into 0 and throws on an empty or non-numeric
                    // string.
                    readSize = Convert.ToInt32(settingParameter.ParameterValue);
                }

                if (settingParameter.ParameterNameDefaultText == "Size of write data")
                {
                    writeSize = Convert.ToInt32(settingParameter.ParameterValue);
                }

                // Parameters are matched by Name here, while the two size checks above use the
                // default-text name.
                var operationModeParameters = projectOrganiserViewModel.ChosenIOModule.ParametersList?.
                    Where(x => x.Name == settingParameter.ParameterName);
                foreach (ParameterModel parameterModel in operationModeParameters)
                {
                    // Only parameters whose Value differs are touched; for them, ModbusValue and
                    // Value both take the setting's value.
                    if (parameterModel.Value != settingParameter.ParameterValue)
                    {
                        parameterModel.ModbusValue = settingParameter.ParameterValue;

                        if (parameterModel.Value != parameterModel.ModbusValue)
                        { parameterModel.Value = settingParameter.ParameterValue; }
                    }
                }
            }
            Messenger.Default.Send(new NotificationMessage<ObservableCollection<ParameterModel>>(projectOrganiserViewModel.ChosenIOModule.ParametersList, projectOrganiserViewModel.ChosenIOModule?.UserName), "Get ParameterCollection");

            // Runs after the list was resent, using the sizes collected over the whole settings
            // list.
            ReCalculateIOMemory(readSize, writeSize);
        }

        /// <summary>
        /// Applies one edited setting: parameters with the same Name whose ModbusValue differs take
        /// the new value in both ModbusValue and Value, and the Modbus tab is marked modified. By
        /// contrast, ApplySettingChangesToMdd compares against Value and sets no flag.
        /// </summary>
        private void UpdateModbusSettingData(NotificationMessage<ModbusSetting> obj)
        {
            var operationModeParameters = projectOrganiserViewModel.ChosenIOModule.ParametersList?.Where(x => x.Name == obj.Content.ParameterName);
            foreach (ParameterModel parameterModel in operationModeParameters)
            {
                if (parameterModel.ModbusValue != obj.Content.ParameterValue)
                {
                    parameterModel.ModbusValue = obj.Content.ParameterValue;
                    parameterModel.Value = obj.Content.ParameterValue;
                    QueryEditorConstants.bIsModbusTabModified = true;
                }
            }
            Messenger.Default.Send(new NotificationMessage<ObservableCollection<ParameterModel>>(projectOrganiserViewModel.ChosenIOModule.ParametersList, projectOrganiserViewModel.ChosenIOModule?.UserName), "Get ParameterCollection");
        }

        /// <summary>
        /// Same as UpdateModbusSettingData for a whole settings list; it also serves
        /// RevertModbusSettingAllData.
        /// </summary>
        private void UpdateModbusSettingAllData(NotificationMessage<ObservableCollection<ModbusSetting>> obj)
        {
            foreach (ModbusSetting setting in obj.Content)
            {
                var ioParameters = projectOrganiserViewModel.ChosenIOModule.ParametersList?.Where(x => x.Name == setting.ParameterName);
                foreach (var x in ioParameters)
                {
                    if (x.ModbusValue != setting.ParameterValue)
                    {
                        x.ModbusValue = setting.ParameterValue;
                        x.Value = setting.ParameterValue;
                        QueryEditorConstants.bIsModbusTabModified = true;
                    }
                }
            }
            Messenger.Default.Send(new NotificationMessage<ObservableCollection<ParameterModel>>(projectOrganiserViewModel.ChosenIOModule.ParametersList, projectOrganiserViewModel.ChosenIOModule?.UserName), "Get ParameterCollection");
        }

        /// <summary>
        /// Reacts to each change on a loaded parameter. ModbusValue changes and any change on a
        /// Modbus Query group parameter are ignored, and IsVisible changes are forwarded on
        /// ParameterValueChanged. A Value change takes one of three paths: the parameter at index
        /// 6151, sub-index 5 sets the SBDisabled flag; the IP address parameter sets the subnet
        /// mask; any other parameter recomputes the memory layout and copies header edits to the
        /// secondary header of a five-module assembly.
        /// </summary>
        private void Parameter_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (sender is ParameterModel)
            {
                // ModbusValue is written by the editor handlers above; returning here keeps those
                // writes away from the recalculation paths below.
                if (e.PropertyName == "ModbusValue")
                {
                    return;
                }

                ParameterModel parameter = (ParameterModel)sender;

                if (parameter.Parameter.Group.DefaultText == "Modbus Query")
                {
                    return;
                }

                if (e.PropertyName == "IsVisible")
                {
                    Messenger.Default.Send(parameter, "ParameterValueChanged");
                }

                if (e.PropertyName == "Value")
                {
                    if (parameter.Index == 6151 && parameter.SubIndex == 5)
                    {
                        // A value of "1" gives status false and any other value gives true, and
                        // the status is stored as SBDisabled. So "1" leaves SB enabled, and "0",
                        // for example, disables it.
                        bool status = parameter.Value == "1" ? false : true;

                        try
                        {
                            // For a module, the flag goes on the module, and the offsets and local
                            // addresses of its base rack or header are recomputed.
                            if (selectedModuleType == typeof(IOModuleViewModel))
                            {
                                projectOrganiserViewModel.ChosenIOModule.IOModule.SBDisabled = status;

                                if (projectOrganiserViewModel.ChosenHeader.GetType().Equals(typeof(BaseRackViewModel)))
                                {
                                    projectOrganiserViewModel.ChosenIOModule.BaseRack.BaseRackModel.CalculateOffsets();
                                    projectOrganiserViewModel.ChosenIOModule.BaseRack.BaseRackModel.CalculateAllLocalAddresses();
                                }
                                else
                                {
                                    projectOrganiserViewModel.ChosenIOModule.Header.Header.CalculateOffsets();
                                    projectOrganiserViewModel.ChosenIOModule.Header.Header.CalculateAllLocalAddresses();
                                }
                            }

                            // For a header, the flag lands on the base rack's primary header
                            // whenever a base rack or a header assembly is involved; a standalone
                            // header keeps the flag itself.
                            if (selectedModuleType == typeof(HeaderViewModel))
                            {
                                if (projectOrganiserViewModel.ChosenHeader?.GetType().Equals(typeof(BaseRackViewModel)) == true)
                                {
                                    //SB is applicable only for primary H1 module
                                    //Finding the Secondary H1 module and update SB Parameter of that module instance
                                    if (projectOrganiserViewModel.ChosenBaseRack.BaseRackModel.AssemblyModules.Count() == 5)
                                    {
                                        // Reached only when the base rack holds five assembly
                                        // modules. The HeaderModel with IsPrimaryHeader false is
                                        // the secondary header, and it receives the same value
                                        // through the parameter with the same Name.
                                        var secondaryHeaderModule = projectOrganiserViewModel.ChosenBaseRack?.BaseRackModel.AssemblyModules.Where(asm => asm.GetType().
                                                                                            Equals(typeof(HeaderModel)) &&
                                                                                            asm.IsPrimaryHeader == false).SingleOrDefault();
                                        if (secondaryHeaderModule != null)
                                        {
                                            var SBSecondaryParameter = secondaryHeaderModule.ParametersList.SingleOrDefault(p => p.Name.Equals(parameter.Name));
                                            // The handler is detached while the secondary header's
                                            // value is written, so the copy does not run this
                                            // method again for the secondary parameter. It is
                                            // attached afterwards, even if it was not attached
                                            // before.
                                            SBSecondaryParameter.PropertyChanged -= Parameter_PropertyChanged;
                                            SBSecondaryParameter.Value = parameter.Value;
                                            SBSecondaryParameter.PropertyChanged += Parameter_PropertyChanged;
                                        }
                                    }

                                    projectOrganiserViewModel.ChosenBaseRack.PrimaryHeader.Header.SBDisabled = status;

                                    projectOrganiserViewModel.ChosenBaseRack?.BaseRackModel.CalculateOffsets();
                                    projectOrganiserViewModel.ChosenBaseRack?.BaseRackModel.CalculateAllLocalAddresses();
                                }
                                else
                                {
                                    // A plain header inside an assembly counts only when it is the
                                    // primary header.
                                    if (projectOrganiserViewModel.ChosenBaseRack?.BaseRackModel.AssemblyModules.Count() == 5 &&
                                        (projectOrganiserViewModel.ChosenHeader.Header.RequiresHeaderAssembly == true && projectOrganiserViewModel.ChosenHeader.IsPrimaryHeader == true))
                                    {
                                        var secondaryHeaderModule = projectOrganiserViewModel.ChosenBaseRack?.BaseRackModel.AssemblyModules.Where(asm => asm.GetType().
                                                                                            Equals(typeof(HeaderModel)) &&
                                                                                            asm.IsPrimaryHeader == false).SingleOrDefault();
                                        if (secondaryHeaderModule != null)
                                        {
                                            var SBSecondaryParameter = secondaryHeaderModule.ParametersList.SingleOrDefault(p => p.Name.Equals(parameter.Name));
                                            SBSecondaryParameter.PropertyChanged -= Parameter_PropertyChanged;
                                            SBSecondaryParameter.Value = parameter.Value;
                                            SBSecondaryParameter.PropertyChanged += Parameter_PropertyChanged;
                                        }
                                    }

                                    if (projectOrganiserViewModel.ChosenHeader.Header.RequiresHeaderAssembly == true)
                                    {
                                        projectOrganiserViewModel.ChosenBaseRack.PrimaryHeader.Header.SBDisabled = status;

                                        projectOrganiserViewModel.ChosenBaseRack?.BaseRackModel.CalculateOffsets();
                                        projectOrganiserViewModel.ChosenBaseRack?.BaseRackModel.CalculateAllLocalAddresses();
                                    }
                                    else
                                    {
                                        projectOrganiserViewModel.ChosenHeader.Header.SBDisabled = status;

                                        projectOrganiserViewModel.ChosenHeader.Header.CalculateOffsets();
                                        projectOrganiserViewModel.ChosenHeader.Header.CalculateAllLocalAddresses();
                                    }
                                }
                            }
                        }
                        catch (Exception)
                        {
                            throw;
                        }
                    }
                    else if (parameter.Name.ToLower() == "IP address".ToLower())
                    {
                        // Only the first octet of the typed address is used.
                        string[] values = parameter.Value.Split('.');

                        if (values == null || values.Length == 0)
                        {
                            return;
                        }

                        string firstValue = values[0];

                        if (firstValue != string.Empty)
                        {
                            // Convert.ToInt32 throws on a non-numeric first octet, and the
                            // exception propagates out of this handler to the code that set the
                            // value.
                            int val = Convert.ToInt32(firstValue);

                            if (val >= 1 && val < 127)
                            {
                                var subnetMaskParameter = projectOrganiserViewModel.ChosenHeader.ParametersList.FirstOrDefault(h => h.Name.ToLower() == "Subnet mask".ToLower());

                                if (subnetMaskParameter.Value != "255.0.0.0")
                                {
                                    subnetMaskParameter.Value = "255.0.0.0";
                                }
                            }
                            else if (val >= 128 && val < 192)
                            {
                                var subnetMaskParameter = projectOrganiserViewModel.ChosenHeader.ParametersList.FirstOrDefault(h => h.Name.ToLower() == "Subnet mask".ToLower());

                                if (subnetMaskParameter.Value != "255.255.0.0")
                                {
                                    subnetMaskParameter.Value = "255.255.0.0";
                                }
                            }
                            else if (val >= 192 && val < 224)
                            {
                                var subnetMaskParameter = projectOrganiserViewModel.ChosenHeader.ParametersList.FirstOrDefault(h => h.Name.ToLower() == "Subnet mask".ToLower());

                                if (subnetMaskParameter.Value != "255.255.255.0")
                                {
                                    subnetMaskParameter.Value = "255.255.255.0";
                                }
                            }
                        }
                    }
                    else
                    {
                        // Every other Value change: recompute the layout, then handle the module
                        // with OneChSerialCOMOrderingCode and the copy to the secondary header.
                        try
                        {
                            if (selectedModuleType == typeof(IOModuleViewModel))
                            {
                                // Refreshes visibility first, then the offsets, local addresses
                                // and channel sizes of the base rack or header, in that order.
                                projectOrganiserViewModel.ChosenIOModule?.IOModule.ChannelVisible();

                                if (projectOrganiserViewModel.ChosenHeader.GetType().Equals(typeof(BaseRackViewModel)))
                                {
                                    projectOrganiserViewModel.ChosenIOModule?.BaseRack.BaseRackModel.CalculateOffsets();

                                    projectOrganiserViewModel.ChosenIOModule?.BaseRack.BaseRackModel.CalculateAllLocalAddresses();

                                    projectOrganiserViewModel.ChosenIOModule?.BaseRack.BaseRackModel.CalculateSizesOfChannel();
                                }
                                else
                                {
                                    projectOrganiserViewModel.ChosenIOModule?.Header.Header.CalculateOffsets();

                                    projectOrganiserViewModel.ChosenIOModule?.Header.Header.CalculateAllLocalAddresses();

                                    projectOrganiserViewModel.ChosenIOModule?.Header.Header.CalculateSizesOfChannel();
                                }

                                // For the module with OneChSerialCOMOrderingCode, device memory
                                // info is refreshed after every value change. An Operation mode
                                // change also sends the module on Token_AddTabs. The value "3"
                                // additionally reloads the Modbus editor data, collapses all
                                // queries through the static flag and sends SelectionChanged.
                                if (projectOrganiserViewModel.ChosenIOModule?.OrderingCode == Constants.OneChSerialCOMOrderingCode)
                                {
                                    projectOrganiserViewModel.ChosenIOModule?.IOModule.UpdateDeviceMemoryInfo();

                                    if (parameter.Parameter.Name.DefaultText.Equals("Operation mode"))
                                    {
                                        Messenger.Default.Send(projectOrganiserViewModel.ChosenIOModule, "Token_AddTabs");

                                        if (parameter.Value.Equals("3"))
                                        {
                                            Messenger.Default.Send(projectOrganiserViewModel.ChosenIOModule?.ParametersList, "LoadModbusEditorTabData");
                                            QueryEditorConstants.bCollapsedAllModbusQuery = true;
                                            Messenger.Default.Send("SelectionChanged", "SelectionChanged");
                                        }
                                    }
                                }
                            }

                            if (selectedModuleType == typeof(HeaderViewModel))
                            {
                                // Copies primary header edits to the secondary header of a
                                // five-module base rack. When the primary's parameter at index
                                // 4355, sub-index 3 is "2", changing that parameter copies every
                                // primary parameter by Name, and changing any other parameter
                                // copies just that one. With any other value, parameters numbered
                                // 10, 11 and 12 are not copied, matching the ones DisableH2Param
                                // leaves editable on H2.
                                if (projectOrganiserViewModel.ChosenHeader?.GetType().Equals(typeof(BaseRackViewModel)) == true)
                                {
                                    // Changes flow from the primary header to the other header.
                                    if (projectOrganiserViewModel.ChosenBaseRack.BaseRackModel.AssemblyModules.Count() == 5)
                                    {
                                        var primaryHeaderModule = projectOrganiserViewModel.ChosenBaseRack?.BaseRackModel.AssemblyModules.Where(asm => asm.GetType().
                                                                                            Equals(typeof(HeaderModel)) &&
                                                                                            asm.IsPrimaryHeader == true).SingleOrDefault();
                                        var secondaryHeaderModule = projectOrganiserViewModel.ChosenBaseRack?.BaseRackModel.AssemblyModules.Where(asm => asm.GetType().
                                                                                            Equals(typeof(HeaderModel)) &&
                                                                                            asm.IsPrimaryHeader == false).SingleOrDefault();

                                        if (secondaryHeaderModule != null)
                                        {
                                            // Needs the primary header to be found and to hold
                                            // exactly one parameter with that index pair.
                                            if (primaryHeaderModule.ParametersList?.SingleOrDefault(x => x.Index == 4355 && x.SubIndex == 3).Value.Equals("2") == true)
                                            {
                                                if (parameter.Index == 4355 && parameter.SubIndex == 3)
                                                {
                                                    foreach (ParameterModel H1parameter in primaryHeaderModule.ParametersList)
                                                    {
                                                        var SBSecondaryParameter = secondaryHeaderModule.ParametersList.SingleOrDefault(p => p.Name.Equals(H1parameter.Name));
                                                        SBSecondaryParameter.PropertyChanged -= Parameter_PropertyChanged;
                                                        SBSecondaryParameter.Value = H1parameter.Value;
                                                        SBSecondaryParameter.PropertyChanged += Parameter_PropertyChanged;
                                                    }
                                                }
                                                else
                                                {
                                                    var SBSecondaryParameter = secondaryHeaderModule.ParametersList.SingleOrDefault(p => p.Name.Equals(parameter.Name));
                                                    SBSecondaryParameter.PropertyChanged -= Parameter_PropertyChanged;
                                                    SBSecondaryParameter.Value = parameter.Value;
                                                    SBSecondaryParameter.PropertyChanged += Parameter_PropertyChanged;
                                                }
                                            }
                                            else
                                            {
                                                if (parameter.Number != 10 && parameter.Number != 11 && parameter.Number != 12)
                                                {
                                                    var SBSecondaryParameter = secondaryHeaderModule.ParametersList.SingleOrDefault(p => p.Name.Equals(parameter.Name));
                                                    SBSecondaryParameter.PropertyChanged -= Parameter_PropertyChanged;
                                                    SBSecondaryParameter.Value = parameter.Value;
                                                    SBSecondaryParameter.PropertyChanged += Parameter_PropertyChanged;
                                                }
                                            }
                                        }
                                    }

                                    // Only the base rack's primary header recomputes offsets and
                                    // addresses here; channel sizes are not recalculated for
                                    // header edits.
                                    projectOrganiserViewModel.ChosenBaseRack?.PrimaryHeader?.Header.CalculateOffsets();
                                    projectOrganiserViewModel.ChosenBaseRack?.PrimaryHeader?.Header.CalculateAllLocalAddresses();
                                }
                                else
                                {
                                    // The same copy rules apply to a plain header that is the
                                    // primary header of an assembly in a five-module base rack.
                                    if (projectOrganiserViewModel.ChosenBaseRack?.BaseRackModel.AssemblyModules.Count() == 5 &&
                                              (projectOrganiserViewModel.ChosenHeader.Header.RequiresHeaderAssembly == true && projectOrganiserViewModel.ChosenHeader.IsPrimaryHeader == true))
                                    {
                                        var primaryHeaderModule = projectOrganiserViewModel.ChosenBaseRack?.BaseRackModel.AssemblyModules.Where(asm => asm.GetType().
                                                                                            Equals(typeof(HeaderModel)) &&
                                                                                            asm.IsPrimaryHeader == true).SingleOrDefault();
                                        var secondaryHeaderModule = projectOrganiserViewModel.ChosenBaseRack?.BaseRackModel.AssemblyModules.Where(asm => asm.GetType().
                                                                                            Equals(typeof(HeaderModel)) &&
                                                                                            asm.IsPrimaryHeader == false).SingleOrDefault();

                                        if (secondaryHeaderModule != null)
                                        {
                                            if (primaryHeaderModule.ParametersList?.SingleOrDefault(x => x.Index == 4355 && x.SubIndex == 3).Value.Equals("2") == true)
                                            {
                                                if (parameter.Index == 4355 && parameter.SubIndex == 3)
                                                {
                                                    foreach (ParameterModel H1parameter in primaryHeaderModule.ParametersList)
                                                    {
                                                        var SBSecondaryParameter = secondaryHeaderModule.ParametersList.SingleOrDefault(p => p.Name.Equals(H1parameter.Name));
                                                        SBSecondaryParameter.PropertyChanged -= Parameter_PropertyChanged;
                                                        SBSecondaryParameter.Value = H1parameter.Value;
                                                        SBSecondaryParameter.PropertyChanged += Parameter_PropertyChanged;
                                                    }
                                                }
                                                else
                                                {
                                                    var SBSecondaryParameter = secondaryHeaderModule.ParametersList.SingleOrDefault(p => p.Name.Equals(parameter.Name));
                                                    SBSecondaryParameter.PropertyChanged -= Parameter_PropertyChanged;
                                                    SBSecondaryParameter.Value = parameter.Value;
                                                    SBSecondaryParameter.PropertyChanged += Parameter_PropertyChanged;
                                                }
                                            }
                                            else
                                            {
                                                if (parameter.Number != 10 && parameter.Number != 11 && parameter.Number != 12)
                                                {
                                                    var SBSecondaryParameter = secondaryHeaderModule.ParametersList.SingleOrDefault(p => p.Name.Equals(parameter.Name));
                                                    SBSecondaryParameter.PropertyChanged -= Parameter_PropertyChanged;
                                                    SBSecondaryParameter.Value = parameter.Value;
                                                    SBSecondaryParameter.PropertyChanged += Parameter_PropertyChanged;
                                                }
                                            }
                                        }
                                    }

                                    // In this branch the chosen header recomputes offsets and
                                    // local addresses in every case, whether or not anything was
                                    // copied.
                                    projectOrganiserViewModel.ChosenHeader?.Header.CalculateOffsets();
                                    projectOrganiserViewModel.ChosenHeader?.Header.CalculateAllLocalAddresses();
                                }
                            }
                        }
                        catch (Exception)
                        {

                            throw;
                        }
                    }
                }
            }

            ChangeParamValue();
        }

        private void ChangeParamValue()
        {
        }

        /// <summary>
        /// Alternative SB handler for modules: "1" clears SBDisabled on the chosen module, any
        /// other value sets it, and every module of that module's header recomputes its local
        /// addresses.
        /// </summary>
        private void SbParam_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Value" && selectedModuleType == typeof(IOModuleViewModel))
            {
                bool status = ((ParameterModel)sender).Value == "1" ? true : false;
                projectOrganiserViewModel.ChosenIOModule.IOModule.SBDisabled = !status;

                foreach (IOModuleViewModel ioModule in projectOrganiserViewModel.ChosenIOModule.Header.IOModuleCollection)
                {
                    ioModule.IOModule.CalculateLocalAddresses();
                }
            }
        }

        /// <summary>
        /// Each loaded parameter receives this as its CanValueChange delegate. Editing is refused,
        /// with a warning in the message log, when the project is locked and the organiser is
        /// offline. It is also refused when the static uploaded-project flag is set, the project is
        /// locked and the chosen header is offline. Otherwise it returns true.
        /// </summary>
        private bool CanParameterValueChange(ParameterModel parameter)
        {
            if (projectOrganiserViewModel.IsProjectLocked && !projectOrganiserViewModel.IsOnline)
            {
                messageRepository.AddNewMessage(Resources.ParameterEditingNotAllowed, MessageTypes.Warning);
                return false;
            }

            if (Constants.IsGxWorksProjectUploaded && projectOrganiserViewModel.IsProjectLocked && !projectOrganiserViewModel.ChosenHeader.IsOnline)
            {
                messageRepository.AddNewMessage(Resources.ParameterEditingNotAllowed, MessageTypes.Warning);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Writes every parameter marked Pending under the chosen header to the device, then polls
        /// the write status every 500 ms until the device reports completion or the organiser goes
        /// offline. Each parameter is paired with a slot number: the header's own slot for header
        /// parameters and each module's slot for module parameters. Any exception, including those
        /// rethrown from the write and the poll, is logged here, so the message handler doesn't
        /// throw.
        /// </summary>
        private async Task ExecuteWriteValues(string m)
        {
            try
            {
                if (projectOrganiserViewModel.ChosenHeader == null)
                    return;

                List<KeyValuePair<int, ParameterModel>> updatedOnlineParametersList = new List<KeyValuePair<int, ParameterModel>>();

                // SlotNo is read with .Value, so the header's slot number must be set.
                var onlineEditedParametersListHeaderModule = projectOrganiserViewModel.ChosenHeader.ParametersList.
                               Where(p => p.ParameterOnlineState == WriteValueState.Pending).Select(p => new KeyValuePair<int, ParameterModel>(projectOrganiserViewModel.ChosenHeader.SlotNo.Value, p)).ToList();

                if (onlineEditedParametersListHeaderModule != null || onlineEditedParametersListHeaderModule.Count > 0)
                {
                    updatedOnlineParametersList.AddRange(onlineEditedParametersListHeaderModule);
                }

                // Modules without a parameter list are skipped; each Pending parameter of a module
                // is keyed by that module's SlotNo.Value.
                foreach (var module in projectOrganiserViewModel.ChosenHeader.IOModuleCollection)
                {
                    if (module.ParametersList != null)
                    {
                        var onlineEditedParametersList = module.ParametersList.
                            Where(p => p.ParameterOnlineState == WriteValueState.Pending).Select(p => new KeyValuePair<int, ParameterModel>(module.SlotNo.Value, p)).ToList();

                        if (onlineEditedParametersList != null && onlineEditedParametersList.Count > 0)
                        {
                            updatedOnlineParametersList.AddRange(onlineEditedParametersList);
                        }
                    }
                }

                if (updatedOnlineParametersList == null)
                    return;

                // The total count is checked against the header's
                // MaxNumberOfDynamicParameterEntries before anything is sent. Exceeding it shows
                // an error and writes nothing: 12 pending entries against a limit of 10 are
                // refused as a whole.
                if (updatedOnlineParametersList.Count > projectOrganiserViewModel.ChosenHeader.Header.MaxNumberOfDynamicParameterEntries)
                {
                    customDialogService.ShowMessageBox(Resources.NumberOfDynamicParameterEntriesExceedsMaximumLimit, Resources.Error, MIOMessageBoxButtons.Ok);
                    return;
                }

                // The offline service turns the list into the byte payload; a null or empty
                // payload ends the method without contacting the device.
                byte[] onlineParametersList = offlineOperationsService.PrepareOnlineEditedParametersList(updatedOnlineParametersList);

                if (onlineParametersList == null || onlineParametersList.Length == 0)
                    return;

                try
                {
                    var success = await onlineOperationsService.WriteParametersServiceAsync(updatedOnlineParametersList.Count, onlineParametersList);

                    // Both outcomes are logged with message type Success; only the text differs.
                    messageRepository.AddNewMessage(success ? Resources.WriteParameterExecuted : Resources.WriteParameterFailed, MessageTypes.Success);

                    bool writePending = true;

                    // Each round rebuilds the status request, reads the status bytes, updates each
                    // parameter's online state and asks the offline service whether the write is
                    // still pending. Leaving online mode ends the loop at the next check.
                    while (writePending && projectOrganiserViewModel.IsOnline)
                    {
                        byte[] onlineParametersListWithStatus = offlineOperationsService.PrepareOnlineEditedParametersStatusServiceDataList(updatedOnlineParametersList);
                        byte[] writeStatusData = await onlineOperationsService.GetParameterWriteStatusService(updatedOnlineParametersList.Count, onlineParametersListWithStatus);

                        UpdateParameterWriteStatus(updatedOnlineParametersList, writeStatusData);
                        writePending = offlineOperationsService.CheckWriteParameterComplete(updatedOnlineParametersList.Count, writeStatusData);
                        messageRepository.AddNewMessage(writePending ? Resources.WriteStatingPending : Resources.WriteStatingCompleted, MessageTypes.Success);
                        await Task.Delay(500);
                    }

                    // Set after every write, whatever success the service reported, so the next
                    // OnOnlineModeActivated reads the dynamic parameters back from the device.
                    projectOrganiserViewModel.ChosenHeader.Header.DynamicParamswithValueDetected = true;
                }
                catch (Exception)
                {
                    throw;
                }
            }
            catch (Exception exp)
            {
                logger.Log(exp, "Error in ParameterTabViewModel : ExecuteWriteValues", LogLevel.Error);
            }
        }

        /// <summary>
        /// Maps one status byte per parameter, by position, onto ParameterOnlineState: 0x1 to
        /// Nulll, 0x2 to Pending, 0x3 to Inprogress, 0x4 to Success, and any other byte to Nulll.
        /// For example, bytes 04 02 for two parameters give Success, then Pending. When the byte
        /// count differs from the parameter count, nothing is updated.
        /// </summary>
        private void UpdateParameterWriteStatus(List<KeyValuePair<int, ParameterModel>> updatedOnlineParametersList, byte[] writeStatusData)
        {
            if (updatedOnlineParametersList == null || writeStatusData == null)
                return;

            try
            {
                if (updatedOnlineParametersList.Count == writeStatusData.Length)
                {
                    for (int i = 0; i < updatedOnlineParametersList.Count; i++)
                    {
                        byte condition = writeStatusData[i];

                        WriteValueState newWriteValueResult = WriteValueState.Nulll;

                        switch (condition)
                        {
                            case 0x1:
                                newWriteValueResult = WriteValueState.Nulll;
                                break;
                            case (0x2):
                                newWriteValueResult = WriteValueState.Pending;
                                break;
                            case (0x3):
                                newWriteValueResult = WriteValueState.Inprogress;
                                break;
                            case (0x4):
                                newWriteValueResult = WriteValueState.Success;
                                break;
                        }
                        updatedOnlineParametersList[i].Value.ParameterOnlineState = newWriteValueResult;
                    }
                }
            }
            catch (Exception exception)
            {
                logger.Log(exception, "Error in ParameterTabViewModel : UpdateparameterWriteStatus", LogLevel.Error);
            }
        }

        /// <summary>
        /// Takes the first online header of the first project and snapshots the current values of
        /// it and its modules as their original online values. It reads dynamically written
        /// parameters back when the header has them, and starts process data polling if the view is
        /// loaded. The returned task completes only after polling stops.
        /// </summary>
        private async Task OnOnlineModeActivated(string message)
        {
            // Needs at least one project; a project with no headers returns here.
            if (projectOrganiserViewModel.Projects[0].HeaderCollection?.Count <= 0)
                return;

            var onlineHeader = projectOrganiserViewModel.Projects[0].HeaderCollection.FirstOrDefault(h => h.IsOnline);

            if (onlineHeader == null)
                return;

            IsOnline = true;
            // When the chosen header sits in an assembly or is a base rack, the online header is
            // cast to BaseRackViewModel and its primary header's parameters are used, so the first
            // online header must then be a BaseRackViewModel.
            var header = (projectOrganiserViewModel.ChosenHeader.Header.RequiresHeaderAssembly || projectOrganiserViewModel.ChosenHeader.GetType().Equals(typeof(BaseRackViewModel)))
                                            ? ((BaseRackViewModel)onlineHeader).PrimaryHeader : onlineHeader;

            try
            {
                foreach (var param in header.ParametersList)
                {
                    // Header parameters edited as IpAddress, SubnetMask or GatewayAddress keep
                    // their previous online values.
                    if (!param.EditMethod.Type.Equals("IpAddress") &&
                        !param.EditMethod.Type.Equals("SubnetMask") &&
                        !param.EditMethod.Type.Equals("GatewayAddress"))
                    {
                        param.SetOriginalOnlineValue(param.Value);
                        param.OnlineValue = param.Value;
                    }
                }

                // Assembly or base rack headers walk the module collection of the base rack model;
                // plain headers walk the header's own module collection.
                if (projectOrganiserViewModel.ChosenHeader.Header.RequiresHeaderAssembly || projectOrganiserViewModel.ChosenHeader.GetType().Equals(typeof(BaseRackViewModel)))
                {
                    foreach (var moduleModel in ((BaseRackViewModel)onlineHeader).BaseRackModel.IOModuleCollection)
                    {
                        if (moduleModel.ParametersList != null)
                        {
                            foreach (var param in moduleModel.ParametersList)
                            {
                                // Module parameters are snapshotted in full, except on the module
                                // with OneChSerialCOMOrderingCode, where only the visible
                                // parameters are.
                                if (moduleModel.OrderingCode != Constants.OneChSerialCOMOrderingCode)
                                {
                                    param.SetOriginalOnlineValue(param.Value);
                                    param.OnlineValue = param.Value;
                                }
                                else if (param.IsVisible)
                                {
                                    param.SetOriginalOnlineValue(param.Value);
                                    param.OnlineValue = param.Value;
                                }
                            }
                        }
                    }
                }
                else
                {
                    foreach (var ioModule in onlineHeader.IOModuleCollection)
                    {
                        if (ioModule.ParametersList != null)
                        {
                            foreach (var param in ioModule.ParametersList)
                            {
                                if (ioModule.OrderingCode != Constants.OneChSerialCOMOrderingCode)
                                {
                                    param.SetOriginalOnlineValue(param.Value);
                                    param.OnlineValue = param.Value;
                                }
                                else if (param.IsVisible)
                                {
                                    param.SetOriginalOnlineValue(param.Value);
                                    param.OnlineValue = param.Value;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                logger.Log(exp, exp.Message, LogLevel.Error);
            }

            // ExecuteWriteValues sets this after a write. When it is true, the earlier written
            // values are read back and overwrite the snapshot just taken.
            if (onlineHeader.Header.DynamicParamswithValueDetected)
                await UpdateDynamicParameters();

            try
            {
                if (isViewLoaded)
                {
                    await ExecutePeriodically(onlineHeader);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Asks the user what to clear, collects the matching parameters with their slot keys,
        /// sends the clear request and, when the device reports success, resets the online values
        /// locally. Header parameters use key 0 and module parameters their slot number, the same
        /// keys UpdateModuleParametersWithReadDynamicParameters expects. Errors are logged.
        /// </summary>
        private async Task ExecuteClearParameters()
        {
            var objClearParameterViewModel = new ClearParameterValueViewModel();
            var result = customDialogService.ShowDialog(typeof(ClearParameterValueView), new object[] { objClearParameterViewModel });
            if (!result.HasValue || !result.Value)
                return;

            var onlineWrittenParameters = new List<KeyValuePair<int, ParameterModel>>();
            var selectedClearOption = objClearParameterViewModel.ClearParameterOption;

            try
            {
                byte[] onlineParametersList;

                switch (selectedClearOption)
                {
                    case ClearParameterOption.SelectedParameter:

                        // The selected parameter must be set; without it, a message box is shown
                        // and nothing is sent.
                        if (SelectedParameter == null)
                        {
                            customDialogService.ShowMessageBox(Resources.PleaseSelectParameterToClear, string.Empty, MIOMessageBoxButtons.Ok);
                            return;
                        }

                        if (selectedModuleType == typeof(HeaderViewModel))
                        {
                            if (ProjectOrganiserViewModel?.ChosenHeader == null || SelectedParameter == null || !ProjectOrganiserViewModel.ChosenHeader.IsOnline)
                                return;

                            // Returns without a message when the header is not online.
                            onlineWrittenParameters.Add(new KeyValuePair<int, ParameterModel>(0, SelectedParameter));
                        }
                        else if (selectedModuleType == typeof(IOModuleViewModel))
                        {
                            if (ProjectOrganiserViewModel?.ChosenIOModule == null || SelectedParameter == null || !ProjectOrganiserViewModel.ChosenIOModule.Header.IsOnline)
                                return;

                            onlineWrittenParameters.Add(new KeyValuePair<int, ParameterModel>(ProjectOrganiserViewModel.ChosenIOModule.SlotNo ?? 0, SelectedParameter));
                        }

                        break;

                    case ClearParameterOption.AllParametersInModule:

                        int slotNo = 0;

                        if (selectedModuleType == typeof(IOModuleViewModel))
                        {
                            slotNo = ProjectOrganiserViewModel.ChosenIOModule.SlotNo ?? 0;
                        }

                        // Only online-editable parameters whose state is Inprogress or Success are
                        // sent; pending or untouched ones are left out. For a header, the key
                        // stays 0.
                        var onlineParamList = ParametersList.Where(p => p.OnlineEditable && (p.ParameterOnlineState == WriteValueState.Inprogress || p.ParameterOnlineState == WriteValueState.Success));

                        foreach (var item in onlineParamList)
                            onlineWrittenParameters.Add(new KeyValuePair<int, ParameterModel>(slotNo, item));

                        break;

                    // Clearing the whole device collects nothing, and the request is sent with
                    // count 0 and whatever payload the offline service builds from the empty list.
                    case ClearParameterOption.AllParametersInDevice:
                        break;
                }

                // For the other options, an empty collection shows the nothing-to-clear message
                // and stops.
                if (onlineWrittenParameters.Count <= 0 && selectedClearOption != ClearParameterOption.AllParametersInDevice)
                {
                    customDialogService.ShowMessageBox(Resources.NothingToClear, "Error", MIOMessageBoxButtons.Ok);
                    return;
                }

                onlineParametersList = offlineOperationsService.PrepareClearParameterList(onlineWrittenParameters);

                if (selectedClearOption != ClearParameterOption.AllParametersInDevice && (onlineParametersList == null || onlineParametersList.Length == 0))
                    return;

                // Local values are reset only when the service reports success; a false result
                // leaves every parameter as it was.
                if (await onlineOperationsService.ClearOnlineWriteParameterListService(onlineWrittenParameters.Count, onlineParametersList))
                {
                    try
                    {
                        switch (selectedClearOption)
                        {
                            case ClearParameterOption.SelectedParameter:
                                SelectedParameter.ResetOnlineValue();
                                break;

                            case ClearParameterOption.AllParametersInModule:

                                // Resets every parameter in the shown list, not just the ones that
                                // were sent.
                                ParametersList.ToList().ForEach(param => param.ResetOnlineValue());

                                break;

                            case ClearParameterOption.AllParametersInDevice:
                                // The device-wide reset walks the chosen header's parameters and
                                // those of every module that has a parameter list.
                                var selectedHeader = ProjectOrganiserViewModel.ChosenHeader;

                                foreach (var headerModuleParams in selectedHeader.ParametersList)
                                {
                                    headerModuleParams.ResetOnlineValue();
                                }

                                foreach (var ioModule in selectedHeader.IOModuleCollection)
                                {
                                    if (ioModule.ParametersList != null)
                                    {
                                        foreach (var moduleParams in ioModule.ParametersList)
                                        {
                                            moduleParams.ResetOnlineValue();
                                        }
                                    }
                                }
                                break;
                        }
                    }
                    catch (Exception exp)
                    {
                        logger.Log(exp, exp.Message, LogLevel.Error);
                    }
                }
            }
            catch (Exception exp)
            {
                logger.Log(exp, exp.Message, LogLevel.Error);
            }
        }

        /// <summary>
        /// Reads the list of parameters written online from the device, decodes it into slot-keyed
        /// parameters through the offline service, and copies their online values onto the shown
        /// model. Failures are logged, and the snapshot stays in place.
        /// </summary>
        private async Task UpdateDynamicParameters()
        {
            try
            {
                var onlineEditedParametersList = await onlineOperationsService.GetOnlineWriteParameterListServiceAsync();
                var onlineWrittenParameters = offlineOperationsService.GetOnlineWrittenParameters(onlineEditedParametersList);

                UpdateModuleParametersWithReadDynamicParameters(onlineWrittenParameters);

            }
            catch (Exception exp)
            {
                logger.Log(exp, exp.Message, LogLevel.Error);
            }
        }

        /// <summary>
        /// Applies read-back parameters: entries with key 0 go to the chosen header, and the others
        /// go to the module whose SlotNo equals the key. A parameter matches when Index and
        /// SubIndex are equal. The matched model parameter takes the written parameter's online
        /// value, as both its original and its current online value, along with its online state.
        /// </summary>
        private void UpdateModuleParametersWithReadDynamicParameters(List<KeyValuePair<int, ParameterModel>> onlineWrittenParameters)
        {
            if (ProjectOrganiserViewModel.ChosenHeader == null || onlineWrittenParameters == null || onlineWrittenParameters.Count <= 0)
                return;

            try
            {
                // Slots of all module entries, used below to visit only modules that received
                // writes.
                List<int> moduleSlotNumbers = onlineWrittenParameters.Where(p => p.Key != 0).Select(l => l.Key).ToList();

                List<ParameterModel> headerOnlineWrittenParameters = onlineWrittenParameters.Where(p => p.Key == 0).Select(p => p.Value).ToList();

                // With no header parameters written, no header parameter matches below and the
                // modules are still updated.
                if (ProjectOrganiserViewModel.ChosenHeader.ParametersList?.Count <= 0)
                    return;

                // Update Header Parameters
                var updatedHeaderParametersList = headerOnlineWrittenParameters.SelectMany(hp => ProjectOrganiserViewModel.ChosenHeader.ParametersList, (hp, pp) => new { hp, pp }).
                                                  Where(a => a.hp.Index == a.pp.Index && a.hp.SubIndex == a.pp.SubIndex).Select(a => a.pp).ToList();

                if (updatedHeaderParametersList == null)
                    return;

                // Values are paired by position, which lines up only when each written parameter
                // matches exactly one model parameter: written A and B matching X and Y give X its
                // values from A and Y its values from B.
                for (int i = 0; i < updatedHeaderParametersList.Count; i++)
                {
                    updatedHeaderParametersList[i].SetOriginalOnlineValue(headerOnlineWrittenParameters[i].OnlineValue);
                    updatedHeaderParametersList[i].OnlineValue = headerOnlineWrittenParameters[i].OnlineValue;
                    updatedHeaderParametersList[i].ParameterOnlineState = headerOnlineWrittenParameters[i].ParameterOnlineState;
                }

                // A header without modules stops after the header parameters.
                if (ProjectOrganiserViewModel.ChosenHeader.IOModuleCollection?.Count <= 0)
                    return;

                // Update Module Parameters
                foreach (var ioModule in ProjectOrganiserViewModel.ChosenHeader.IOModuleCollection.Where(m => m.SlotNo.HasValue && moduleSlotNumbers.Contains(m.SlotNo.Value)))
                {
                    // Module pairing follows the same position rule as the header pairing above.
                    var moduleOnlineWrittenParameters = onlineWrittenParameters.Where(p => p.Key == ioModule.SlotNo).Select(p => p.Value).ToList();

                    if (moduleOnlineWrittenParameters?.Count <= 0)
                        continue;

                    if (ioModule.ParametersList?.Count <= 0)
                        continue;

                    var updatedModuleParametersList = moduleOnlineWrittenParameters.SelectMany(mp => ioModule.ParametersList, (mp, pp) => new { mp, pp }).
                                                      Where(a => a.mp.Index == a.pp.Index && a.mp.SubIndex == a.pp.SubIndex).Select(a => a.pp).ToList();

                    if (updatedModuleParametersList == null)
                        return;

                    for (int i = 0; i < updatedModuleParametersList.Count; i++)
                    {
                        updatedModuleParametersList[i].SetOriginalOnlineValue(moduleOnlineWrittenParameters[i].OnlineValue);
                        updatedModuleParametersList[i].OnlineValue = moduleOnlineWrittenParameters[i].OnlineValue;
                        updatedModuleParametersList[i].ParameterOnlineState = moduleOnlineWrittenParameters[i].ParameterOnlineState;
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Polls process data every 500 ms until its token is cancelled, skipping reads while the
        /// diagnostic dialog is open. A failed read logs or reports the error, takes the first
        /// online header and its modules offline, and cancels the loop. Cancellation surfaces as an
        /// OperationCanceledException from Task.Delay and is logged as an error.
        /// </summary>
        private async Task ExecutePeriodically(HeaderViewModel onlineHeader)
        {
            // OnLoaded passes null, so the first online header of the first project is used.
            if (onlineHeader == null)
            {
                onlineHeader = ProjectOrganiserViewModel.Projects[0].HeaderCollection.FirstOrDefault(h => h.IsOnline);
            }

            // A new source replaces the field on each call; cancelling through the field reaches
            // the loop started last.
            processDataCancellationTokenSource = new CancellationTokenSource();
            processDataCancellationToken = processDataCancellationTokenSource.Token;

            try
            {
                while (!processDataCancellationToken.IsCancellationRequested)
                {
                    if (!diagnosticDialogOpened)
                    {
                        try
                        {
                            await ReadProcessDataAsync(onlineHeader);
                        }
                        catch (Exception exceptionData)
                        {
                            // Only an exception whose type is exactly SocketException is treated
                            // as a disconnect and written to the log; any other exception only
                            // appears as a warning with its message.
                            if (exceptionData.GetType() == typeof(SocketException))
                            {
                                logger.Log(exceptionData, exceptionData.Message, LogLevel.Error);
                                messageRepository.AddNewMessage(Resources.TheTargetDeviceIsDisconnectedOrSwitchedOff, MessageTypes.Failed);
                            }
                            else
                            {
                                messageRepository.AddNewMessage(exceptionData.Message, MessageTypes.Warning);
                            }

                            // The header to take offline is looked up again instead of being taken
                            // from the argument.
                            var chosenHeader = ProjectOrganiserViewModel.Projects[0].HeaderCollection.FirstOrDefault(h => h.IsOnline);

                            if (chosenHeader != null)
                            {
                                // A HeaderViewModel in an assembly takes its base rack and the
                                // first group's sub modules offline and clears every USB
                                // connection flag there; a standalone header clears only its own
                                // USB flag. A base rack takes its primary header and the first
                                // group's sub modules offline and clears their USB flags.
                                if (chosenHeader.GetType().Equals(typeof(HeaderViewModel)))
                                {
                                    if (chosenHeader.Header.RequiresHeaderAssembly)
                                    {
                                        chosenHeader.BaseRack.IsOnline = false;
                                        chosenHeader.BaseRack.SubModulesGroups[0].SubModules.ToList().ForEach(s => s.IsOnline = false);
                                        chosenHeader.BaseRack.SubModulesGroups[0].SubModules.Where(x => x.GetType().Equals(typeof(HeaderViewModel)) && ((HeaderViewModel)x).IsConnectedToUsb == true).ToList().ForEach(x => ((HeaderViewModel)x).IsConnectedToUsb = false);
                                    }
                                    else
                                    {
                                        chosenHeader.IsConnectedToUsb = false;
                                    }
                                }
                                else
                                {
                                    ((BaseRackViewModel)chosenHeader).BaseRackModel.PrimaryHeader.IsOnline = false;
                                    ((BaseRackViewModel)chosenHeader).SubModulesGroups[0].SubModules.ToList().ForEach(s => s.IsOnline = false);
                                    ((BaseRackViewModel)chosenHeader).SubModulesGroups[0].SubModules.Where(x => x.GetType().Equals(typeof(HeaderViewModel)) && ((HeaderViewModel)x).IsConnectedToUsb == true).ToList().ForEach(x => ((HeaderViewModel)x).IsConnectedToUsb = false);
                                }

                                // Finally, the header itself goes offline, whatever its kind.
                                chosenHeader.IsOnline = false;
                            }

                            // Cancelling here makes the following Task.Delay throw at once, so
                            // polling ends after the first failed read.
                            processDataCancellationTokenSource.Cancel();
                        }
                    }

                    // The token is passed so that cancellation from OnUnloaded or
                    // OnOnlineModeDeactivated interrupts the wait instead of running out the 500
                    // ms.
                    await Task.Delay(500, processDataCancellationToken);
                }

                // Reached only when the loop condition sees the cancellation. An exit through an
                // exception leaves the cancelled source in the field, where cancelling it again
                // has no effect.
                processDataCancellationTokenSource = null;
            }
            catch (OperationCanceledException exp)
            {
                logger.Log(exp, exp.Message, LogLevel.Error);
            }
            catch (Exception exp)
            {
                logger.Log(exp, exp.Message, LogLevel.Error);
            }
        }

        /// <summary>
        /// Picks the channel sizes of the memory layout in use and reads IXSize of process data
        /// memory, starting at offset 0. A missing header or missing sizes skip the read, and
        /// exceptions go to ExecutePeriodically.
        /// </summary>
        private async Task ReadProcessDataAsync(HeaderViewModel onlineHeader)
        {
            try
            {
                if (projectOrganiserViewModel.ChosenHeader == null || onlineHeader == null)
                    return;

                ModuleChannelSizes channelSizes = null;

                // A HeaderViewModel in an assembly reads the base rack's sizes, and a standalone
                // one reads the online header's own sizes; a base rack reads its model's sizes.
                if (projectOrganiserViewModel.ChosenHeader.GetType().Equals(typeof(HeaderViewModel)))
                {
                    if ((projectOrganiserViewModel.ChosenHeader.Header.RequiresHeaderAssembly))
                    {
                        channelSizes = projectOrganiserViewModel.ChosenBaseRack.BaseRackModel?.GetSizesForReadMemory();
                    }
                    else
                    {
                        channelSizes = onlineHeader.Header?.GetSizesForReadMemory();
                    }
                }
                else
                {
                    channelSizes = ((BaseRackViewModel)projectOrganiserViewModel.ChosenHeader).BaseRackModel.GetSizesForReadMemory();
                }

                // IXSize is narrowed to short for the service call, so it has to fit in 16 bits.
                if (channelSizes != null)
                    await onlineOperationsService.ReadMemoryServiceAsync(MemoryType.ProcessDataMemory, 0, (short)channelSizes.IXSize);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Marks the view unloaded and stops any running polling loop.
        /// </summary>
        private void OnUnloaded(RoutedEventArgs obj)
        {
            isViewLoaded = false;
            processDataCancellationTokenSource?.Cancel();
        }

        /// <summary>
        /// Ignores loads when no project is open, marking the event handled. Otherwise it records
        /// the loaded state and, when already online, starts polling; the command's task then runs
        /// until polling stops.
        /// </summary>
        private async Task OnLoaded(RoutedEventArgs e)
        {
            if (ProjectOrganiserViewModel == null || ProjectOrganiserViewModel.Projects == null || ProjectOrganiserViewModel.Projects.Count <= 0)
            {
                e.Handled = true;
                return;
            }

            isViewLoaded = true;

            if (IsOnline)
            {
                await ExecutePeriodically(null);
            }
        }

        /// <summary>
        /// Stops polling and marks the tab offline; the snapshots taken on activation stay on the
        /// parameters.
        /// </summary>
        private void OnOnlineModeDeactivated(string m)
        {
            processDataCancellationTokenSource?.Cancel();
            IsOnline = false;
        }
        #endregion
    }
}
