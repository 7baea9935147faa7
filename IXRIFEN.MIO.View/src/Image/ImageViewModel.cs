/*
 * Drives the module image view. It keeps a flat list of the chosen header's or base rack's modules
 * with running current sums, and tracks the selected module and its display text. While the device
 * is online and the view is loaded, it polls error codes and writes them onto the module view
 * models. Selection, project, online-mode and diagnostic-dialog messages arrive through the MVVM
 * Light messenger registrations made in the constructor, and they feed LoadModules and the
 * SelectedModule setter. Polling starts from OnLoaded or OnOnlineModeActivated, whichever finds
 * the other condition already true, and stops through the shared cancellation token source. Zoom
 * values are plain properties, and the percent text is derived from CurrentZoom over MaximumZoom.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using IXRIFEN.MIO.Infrastructure;
using IXRIFEN.MIO.View.Properties;
using IXRIFEN.MIO.DataControl.Repositories;
using IXRIFEN.MIO.View.TreeView;
using IXRIFEN.MIO.View.ViewModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Collections.ObjectModel;
using System.Net.Sockets;
using IXRIFEN.MIO.DataControl.Services;
using IXRIFEN.MIO.View.Services;

namespace IXRIFEN.MIO.View.Image
{
    /// <summary>
    /// The fields below hold state shared by the messenger handlers, the selection setter and the
    /// polling loop on this one instance.
    /// </summary>
    public class ImageViewModel : ViewModelBase
    {
        #region Fields
        /// <summary>
        /// Latest result of ProcessErrorCodes. Each tuple holds a slot key (a position as text, or
        /// a label such as "0", "P1", "H2" or "ADP"), the error code text, and the text stored in
        /// ErrorCodeHex. Entries keyed "x" are skipped when codes are applied.
        /// </summary>
        List<Tuple<string, string, string>> modulesWithErrorCode;
        private bool dgVisibility;
        private int selectedModuleIndex;
        private ObservableCollection<ModuleViewModel> moduleList;
        /// <summary>
        /// Reads device memory while polling; the offline service below turns those bytes into
        /// keyed error codes.
        /// </summary>
        private readonly IOnlineOperationsService onlineOperationsService;
        private readonly IOfflineOperationsService offlineOperationsService;
        private ModuleViewModel selectedModule;
        private string productName;
        private string description;
        private string orderingCode;
        private string versionInfo;
        private int? slotNo;
        private ProjectOrganiserViewModel projectOrganiserViewModel;
        private readonly ILogger logger;
        private int slotDiagnosticMaxSize;
        /// <summary>
        /// Set by OnLoaded and cleared by OnUnloaded. OnOnlineModeActivated starts polling only
        /// while it is true.
        /// </summary>
        private bool isViewLoaded;
        /// <summary>
        /// Source of the polling run started most recently. Each ExecutePeriodically call replaces
        /// it, so a Cancel through this field stops only that run.
        /// </summary>
        private CancellationTokenSource processDataCancellationTokenSource;
        private CancellationToken processDataCancellationToken;
        /// <summary>
        /// While true, the polling loop skips the memory read and the error mapping but keeps its
        /// 500 ms wait. Polling picks up again once the dialog-closed message clears it.
        /// </summary>
        private bool diagnosticDialogOpened = false;
        /// <summary>
        /// Receives the user-facing messages posted when a polling cycle fails.
        /// </summary>
        private readonly ILogMessageRepository messageRepository;
        private ICustomDialogService customDialogService;
        private double minimumZoom;
        private double maximumZoom;
        private double currentZoom;
        /// <summary>
        /// Holds the bare number text; the CurrentZoomPercent getter appends the percent sign.
        /// </summary>
        public string currentZoomPercent;
        private bool isOnline;
        #endregion


        #region CTOR
        /// <summary>
        /// Services are stored before the messenger registrations, so handlers that fire later find
        /// them. The zoom defaults come last, with MaximumZoom set before CurrentZoom because the
        /// CurrentZoom setter divides by MaximumZoom when it builds the percent text.
        /// </summary>
        public ImageViewModel(ProjectOrganiserViewModel projectOrganiserViewModel, IOnlineOperationsService onlineOperationsService, ILogMessageRepository messageRepository, IOfflineOperationsService offlineOperationsService, ILogger logger, ICustomDialogService customDialogService)
        {
            this.logger = logger;

            ProjectOrganiserViewModel = projectOrganiserViewModel;
            this.onlineOperationsService = onlineOperationsService;
            this.offlineOperationsService = offlineOperationsService;
            this.messageRepository = messageRepository;
            this.customDialogService = customDialogService;
            this.moduleList = new ObservableCollection<ModuleViewModel>();

            // Each registration is bound to a token, so only messages sent with that exact token
            // reach the handler. The two dialog tokens do nothing but toggle
            // diagnosticDialogOpened.
            MessengerInstance.Register<NotificationMessage<ProjectViewModel>>(this, "ProjectSelected", OnProjectSelected);
            MessengerInstance.Register<NotificationMessage<HeaderViewModel>>(this, "HeaderSelected", OnHeaderSelected);
            MessengerInstance.Register<NotificationMessage<IOModuleViewModel>>(this, "IOModuleSelected", OnIOModuleSelected);

            MessengerInstance.Register<NotificationMessageAction>(this, "ProjectClosed", ClearAll);
            // The async lambda runs as a plain Action, so OnOnlineModeActivated catches and logs
            // its own failures.
            MessengerInstance.Register<string>(this, "OnlineModeActivated", async m => await OnOnlineModeActivated(m));
            MessengerInstance.Register<string>(this, "OnlineModeDeactivated", m => OnOnlineModeDeactivated(m));
            MessengerInstance.Register<string>(this, "DiagnosticDialogOpened", x => diagnosticDialogOpened = true);
            MessengerInstance.Register<string>(this, "DiagnosticDialogClosed", x => diagnosticDialogOpened = false);
            // OnLoaded awaits the whole polling loop, so the task behind this command stays
            // pending until polling stops.
            LoadedCommand = new RelayCommand<RoutedEventArgs>(async e => await OnLoaded(e));
            UnloadedCommand = new RelayCommand<RoutedEventArgs>(OnUnloaded);

            MinimumZoom = 0.5;
            MaximumZoom = 2;
            CurrentZoom = 1;
        }
        #endregion

        #region Properties
        public ICommand LoadedCommand { get; set; }
        public ICommand UnloadedCommand { get; set; }
        public ICommand ZoomCommand { get; set; }

        /// <summary>
        /// Raises the change notification on every set, even when the value is unchanged. OnLoaded
        /// reads it to decide whether to start polling.
        /// </summary>
        public bool IsOnline
        {
            get { return isOnline; }
            set { isOnline = value; RaisePropertyChanged("IsOnline"); }
        }

        /// <summary>
        /// Leaving the view stops polling. isViewLoaded makes a later online activation skip polling
        /// until the view is loaded again.
        /// </summary>
        private void OnUnloaded(RoutedEventArgs e)
        {
            isViewLoaded = false;
            // Cancels only the run whose source is currently stored in the field.
            if (processDataCancellationTokenSource != null)
                processDataCancellationTokenSource.Cancel();
        }

        /// <summary>
        /// Marks the view loaded and starts polling here if online mode was already active. The
        /// reverse case, online mode arriving after the view loads, is handled in
        /// OnOnlineModeActivated.
        /// </summary>
        private async Task OnLoaded(RoutedEventArgs e)
        {
            isViewLoaded = true;
            if (IsOnline)
            {
                await ExecutePeriodically();
            }
        }

        /// <summary>
        /// Polls the online device until its token is cancelled. Each cycle sizes and reads a
        /// memory buffer, turns the bytes into keyed error codes through ProcessErrorCodes, and
        /// copies code, hex text and looked-up description onto the matching header, assembly or IO
        /// module view models. If a cycle fails, it logs the error, posts a message, takes the
        /// online header and its rack offline and cancels this run.
        /// </summary>
        private async Task ExecutePeriodically()
        {
            // Each call creates a fresh source and publishes it through the field, so OnUnloaded
            // and OnOnlineModeDeactivated can cancel it. The loop itself watches the local token,
            // so a later run replacing the field does not change which token this loop checks.
            var cancellationTokenSource = new CancellationTokenSource();
            processDataCancellationTokenSource = cancellationTokenSource;
            processDataCancellationToken = cancellationTokenSource.Token;
            var cancellationToken = cancellationTokenSource.Token;
            try
            {
                // Only the first project's headers are considered. With an empty header collection
                // there is nothing to poll, and the method returns before looping.
                if (ProjectOrganiserViewModel.Projects[0].HeaderCollection?.Count <= 0)
                    return;

                // Polling follows the first header flagged online. If none is online the method
                // ends without looping, and the header found here is kept for the whole run.
                var onlineHeader = ProjectOrganiserViewModel.Projects[0].HeaderCollection.FirstOrDefault(h => h.IsOnline == true);
                if (onlineHeader == null)
                    return;

                // The loop condition checks the local token. Cancellation that lands during a wait
                // surfaces instead as an exception from Task.Delay.
                while (!cancellationToken.IsCancellationRequested)
                {
                    if (!diagnosticDialogOpened)
                    {
                        try
                        {
                            // Each error code occupies two bytes, and the buffer holds one code
                            // per slot that is read.
                            int errorCodeBytesSize = 2;
                            byte[] memoryData = new byte[0];
                            int bufferLength = 0;

                            // This is an exact type check: a BaseRackViewModel takes this branch
                            // and reads user memory, while any other header type reads system
                            // memory.
                            if (onlineHeader.GetType().Equals(typeof(BaseRackViewModel)))
                            {
                                var ioModules = ((BaseRackViewModel)onlineHeader).BaseRackModel.IOModuleCollection;
                                if (ioModules != null && ioModules.Count != 0)
                                {
                                    // A base rack reads five header-level codes plus one per IO
                                    // module with an ID. For example, four modules of which three
                                    // have IDs give 5 * 2 + 2 * 3 = 16 bytes. Modules without an
                                    // ID take no space in the buffer.
                                    bufferLength = (5 * errorCodeBytesSize) + (errorCodeBytesSize * ioModules.Where(m => m.HasID).ToList().Count);
                                }
                                else
                                    bufferLength = (5 * errorCodeBytesSize);

                                // The length is cast to short, so it must fit in 16 bits.
                                memoryData = await onlineOperationsService.ReadMemoryServiceAsync(MemoryType.UserMemory, 2, (short)bufferLength);
                            }
                            else
                            {
                                var ioModules = onlineHeader.Header.IOModuleCollection;
                                if (ioModules != null && ioModules.Count != 0)
                                {
                                    // A plain header reads one code for itself plus one per IO
                                    // module with an ID. With three such modules that is 2 + 2 * 3
                                    // = 8 bytes.
                                    bufferLength = errorCodeBytesSize + (errorCodeBytesSize * ioModules.Where(m => m.HasID).ToList().Count);
                                }
                                else
                                    bufferLength = errorCodeBytesSize;

                                memoryData = await onlineOperationsService.ReadMemoryServiceAsync(MemoryType.SystemMemory, 0, (short)bufferLength);
                            }

                            // ProcessErrorCodes receives the same memory type and model that the
                            // read used, so its keys line up with the slots in that buffer.
                            modulesWithErrorCode =
                                onlineHeader.GetType()
                                    .Equals(typeof(BaseRackViewModel)) ? offlineOperationsService.ProcessErrorCodes(memoryData, MemoryType.UserMemory, ((BaseRackViewModel)onlineHeader).BaseRackModel, slotDiagnosticMaxSize)
                                                                       : offlineOperationsService.ProcessErrorCodes(memoryData, MemoryType.SystemMemory, onlineHeader.Header, slotDiagnosticMaxSize);

                            // A null result ends this polling run at once. It skips both the wait
                            // and the offline handling in the catch below.
                            if (modulesWithErrorCode == null)
                                return;

                            // The entry keyed "0" carries the header-level code. The header and
                            // assembly updates below run only when that entry is present.
                            var headerErrorEntry = modulesWithErrorCode.FirstOrDefault(c => c.Item1 == "0");
                            if (headerErrorEntry != null)
                            {
                                if (onlineHeader.GetType().Equals(typeof(BaseRackViewModel)))
                                {
                                    // The assembly group is taken from ChosenBaseRack rather than
                                    // from onlineHeader, matched by name ignoring case. If the
                                    // chosen rack has no such group, the whole polling run returns
                                    // here.
                                    var assemblies = projectOrganiserViewModel.ChosenBaseRack?.SubModulesGroups.FirstOrDefault(sm => sm.ModuleGroupName.Equals("Assembly Modules", StringComparison.InvariantCultureIgnoreCase));    //System Assemblies
                                    var isAssemblyHeaderOnline = false;
                                    if (assemblies == null)
                                        return;

                                    // Codes are copied to assembly entries only if at least one
                                    // entry of exact type HeaderViewModel in that group is online.
                                    foreach (var module in assemblies.SubModules)
                                    {
                                        if (module.IsOnline && module.GetType().Equals(typeof(HeaderViewModel)))
                                            isAssemblyHeaderOnline = true;
                                    }

                                    if (isAssemblyHeaderOnline)
                                    {
                                        foreach (var module in assemblies.SubModules)
                                        {
                                            // Each slot label selects its tuple key: "[P1]" reads
                                            // "P1", "[H1]" and "[H]" read "0", "[ADP]" reads
                                            // "ADP", and "[P2]" and "[H2]" read their own keys. If
                                            // the key is absent the code becomes null, and
                                            // Convert.ToInt32 turns null into 0 for the
                                            // description lookup.
                                            if (module.SystemModuleSlotNo.Equals("[P1]"))
                                            {
                                                module.ErrorCode = modulesWithErrorCode.FirstOrDefault(c => c.Item1 == "P1")?.Item2;
                                                module.ErrorCodeHex = modulesWithErrorCode.FirstOrDefault(c => c.Item1 == "P1")?.Item3;
                                                // The description is the ErrorCodeList entry whose
                                                // Value equals the parsed code. SingleOrDefault
                                                // throws if two entries share that value, and like a
                                                // failed cast, that exception goes through the
                                                // offline handling in the catch below.
                                                module.ErrorDescription =
                                                    ((IOModuleViewModel)module).IOModule?.ErrorCodeList?.SingleOrDefault(c => c.Value.Equals(Convert.ToInt32(module.ErrorCode)))
                                                        ?.Text.ToString();
                                            }

                                            if (module.SystemModuleSlotNo.Equals("[H1]") || module.SystemModuleSlotNo.Equals("[H]"))
                                            {
                                                module.ErrorCode = modulesWithErrorCode.FirstOrDefault(c => c.Item1 == "0")?.Item2;
                                                module.ErrorCodeHex = modulesWithErrorCode.FirstOrDefault(c => c.Item1 == "0")?.Item3;
                                                module.ErrorDescription =
                                                    ((HeaderViewModel)module).Header?.ErrorCodeList?.SingleOrDefault(c => c.Value.Equals(Convert.ToInt32(module.ErrorCode)))
                                                        ?.Text.ToString();
                                            }

                                            if (module.SystemModuleSlotNo.Equals("[ADP]"))
                                            {
                                                module.ErrorCode = modulesWithErrorCode.FirstOrDefault(c => c.Item1 == "ADP")?.Item2;
                                                module.ErrorCodeHex = modulesWithErrorCode.FirstOrDefault(c => c.Item1 == "ADP")?.Item3;
                                                module.ErrorDescription =
                                                    ((IOModuleViewModel)module).IOModule?.ErrorCodeList?.SingleOrDefault(c => c.Value.Equals(Convert.ToInt32(module.ErrorCode)))
                                                        ?.Text.ToString();
                                            }

                                            // The "[P2]" and "[H2]" slots are filled only when the
                                            // group has exactly five entries, and never for a
                                            // module whose OrderingCode is "M-BC".
                                            if (assemblies.SubModules.Count == 5)
                                            {
                                                if (module.SystemModuleSlotNo.Equals("[P2]") && !module.OrderingCode.Equals("M-BC"))
                                                {
                                                    module.ErrorCode = modulesWithErrorCode.FirstOrDefault(c => c.Item1 == "P2")?.Item2;
                                                    module.ErrorCodeHex = modulesWithErrorCode.FirstOrDefault(c => c.Item1 == "P2")?.Item3;
                                                    module.ErrorDescription =
                                                        ((IOModuleViewModel)module).IOModule?.ErrorCodeList?.SingleOrDefault(c => c.Value.Equals(Convert.ToInt32(module.ErrorCode)))
                                                            ?.Text.ToString();
                                                }

                                                if (module.SystemModuleSlotNo.Equals("[H2]") && !module.OrderingCode.Equals("M-BC"))
                                                {
                                                    module.ErrorCode = modulesWithErrorCode.FirstOrDefault(c => c.Item1 == "H2")?.Item2;
                                                    module.ErrorCodeHex = modulesWithErrorCode.FirstOrDefault(c => c.Item1 == "H2")?.Item3;
                                                    module.ErrorDescription =
                                                        ((HeaderViewModel)module).Header?.ErrorCodeList?.SingleOrDefault(c => c.Value.Equals(Convert.ToInt32(module.ErrorCode)))
                                                            ?.Text.ToString();
                                                }
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // A header that is not a base rack takes the "0" entry
                                    // directly onto itself.
                                    onlineHeader.ErrorCode = headerErrorEntry.Item2;
                                    onlineHeader.ErrorCodeHex = headerErrorEntry.Item3;
                                    onlineHeader.ErrorDescription = onlineHeader.Header?.ErrorCodeList?.SingleOrDefault(c => c.Value.Equals(Convert.ToInt32(onlineHeader.ErrorCode)))?.Text.ToString();
                                }
                            }

                            // IO modules are matched by comparing their Position, as text, with
                            // each key. An entry keyed "3" updates the module at Position 3, and
                            // keys that name no module, such as slot labels, change nothing.
                            if (onlineHeader.GetType().Equals(typeof(HeaderViewModel)))
                            {
                                if (onlineHeader.IOModuleCollection != null)
                                {
                                    foreach (var item in modulesWithErrorCode)
                                    {
                                        // ToLower folds the case, so keys "x" and "X" are both
                                        // skipped before matching.
                                        if (item.Item1.ToLower() == "x")
                                            continue;

                                        var module = onlineHeader.IOModuleCollection.FirstOrDefault(md => Convert.ToString(md.Position) == item.Item1);
                                        if (module != null)
                                        {
                                            module.ErrorCode = item.Item2;
                                            module.ErrorCodeHex = item.Item3;
                                            module.ErrorDescription =
                                                module.IOModule?.ErrorCodeList?.SingleOrDefault(c => c.Value.Equals(Convert.ToInt32(module.ErrorCode)))
                                                    ?.Text.ToString();
                                        }
                                    }
                                }
                            }
                            else
                            {
                                foreach (var element in modulesWithErrorCode)
                                {
                                    if (element.Item1.ToLower() == "x")
                                        continue;

                                    // For a base rack, IO modules are searched in the group named
                                    // exactly "IO Modules", a case-sensitive comparison unlike the
                                    // assembly lookup. A missing group yields null, so the entry
                                    // is skipped.
                                    var module =
                                        ((BaseRackViewModel)onlineHeader).SubModulesGroups.FirstOrDefault(g => g.ModuleGroupName.Equals("IO Modules"))?.SubModules.FirstOrDefault(m => Convert.ToString(m.Position) == element.Item1);

                                    if (module != null)
                                    {
                                        module.ErrorCode = element.Item2;
                                        module.ErrorCodeHex = element.Item3;
                                        module.ErrorDescription =
                                            ((IOModuleViewModel)module).IOModule?.ErrorCodeList?.SingleOrDefault(c => c.Value.Equals(Convert.ToInt32(module.ErrorCode)))
                                                ?.Text.ToString();
                                    }
                                }
                            }

                            // Wait after a successful cycle. Together with the wait at the end of
                            // the loop, an iteration with the dialog closed takes about a second.
                            await Task.Delay(500, cancellationToken);
                        }
                        catch (Exception ex)
                        {
                            // Cancellation during the wait above ends the run without logging,
                            // messages or the offline handling.
                            if (ex.GetType() == typeof(TaskCanceledException))//When Diagnostic Window is Closed this exception is raised as expected.
                            {
                                return;
                            }

                            // Any other failure is logged and then reported. A SocketException
                            // posts the localized disconnected text as information; anything else
                            // posts its own message as a warning.
                            logger.Log(ex, ex.Message, IXRIFEN.MIO.Infrastructure.LogLevel.Error);
                            if (ex.GetType() == typeof(SocketException))
                            {
                                messageRepository.AddNewMessage(Resources.TheTargetDeviceIsDisconnectedOrSwitchedOff, MessageTypes.Information);
                            }
                            else
                            {
                                messageRepository.AddNewMessage(ex.Message, MessageTypes.Warning);
                            }
                            //In both cases, we show a warning and close the the Online mode:
                            // 1 . When USB cable is disconnected.
                            // 2 . When Master Module is switched off


                            var disconnectedHeader = ProjectOrganiserViewModel.Projects[0].HeaderCollection.FirstOrDefault(h => h.IsOnline == true);
                            // The online header is looked up again, so whichever header is still
                            // flagged online when the failure happens is the one taken offline.
                            if (disconnectedHeader != null)
                            {
                                if (disconnectedHeader.GetType().Equals(typeof(HeaderViewModel)))
                                {
                                    // A header that sits in an assembly also takes its base rack
                                    // offline, marks every entry of the rack's first group
                                    // offline, and clears IsConnectedToUsb on its header entries.
                                    // A header without an assembly only loses its own online flag
                                    // below.
                                    if (disconnectedHeader.Header.RequiresHeaderAssembly)
                                    {
                                        disconnectedHeader.BaseRack.IsOnline = false;
                                        disconnectedHeader.BaseRack.SubModulesGroups[0].SubModules.ToList().ForEach(s => s.IsOnline = false);
                                        disconnectedHeader.BaseRack.SubModulesGroups[0].SubModules.Where(x => x.GetType().Equals(typeof(HeaderViewModel)) && ((HeaderViewModel)x).IsConnectedToUsb).ToList().ForEach(x => ((HeaderViewModel)x).IsConnectedToUsb = false);
                                    }
                                }
                                else //BaseRack
                                {
                                    ((BaseRackViewModel)disconnectedHeader).BaseRackModel.PrimaryHeader.IsOnline = false;
                                    ((BaseRackViewModel)disconnectedHeader).SubModulesGroups[0].SubModules.ToList().ForEach(s => s.IsOnline = false);
                                    ((BaseRackViewModel)disconnectedHeader).SubModulesGroups[0].SubModules.Where(x => x.GetType().Equals(typeof(HeaderViewModel)) && ((HeaderViewModel)x).IsConnectedToUsb).ToList().ForEach(x => ((HeaderViewModel)x).IsConnectedToUsb = false);
                                }
                                disconnectedHeader.IsOnline = false;
                            }
                            // Cancelling after the offline changes makes the following Task.Delay
                            // throw at once, so the run ends through the outer
                            // OperationCanceledException catch.
                            cancellationTokenSource.Cancel();
                        }
                    }

                    // This wait runs whether or not the dialog is open. If the token is cancelled
                    // here, TaskCanceledException is thrown and the outer catch logs it.
                    await Task.Delay(500, cancellationToken);
                }
                // Clears the field only if no newer run has replaced it. This is reached only when
                // the loop ends through its own condition rather than through an exception.
                if (processDataCancellationTokenSource == cancellationTokenSource)
                    processDataCancellationTokenSource = null;
            }
            catch (OperationCanceledException ex)
            {
                logger.Log(ex, ex.Message, IXRIFEN.MIO.Infrastructure.LogLevel.Error);
            }
            catch (Exception ex)
            {
                logger.Log(ex, ex.Message, IXRIFEN.MIO.Infrastructure.LogLevel.Error);
            }
        }

        /// <summary>
        /// Ends online mode: cancels the current polling run and blanks the error codes shown on
        /// every header of the first project. Plain headers lose their code and hex text, and each
        /// of their IO modules loses code, hex and description. Base racks clear all three on every
        /// assembly entry and IO module.
        /// </summary>
        private void OnOnlineModeDeactivated(string m)
        {
            IsOnline = false;

            if (processDataCancellationTokenSource != null)
                processDataCancellationTokenSource.Cancel();

            if (ProjectOrganiserViewModel.Projects != null && ProjectOrganiserViewModel.Projects.Count > 0)
            {
                if (ProjectOrganiserViewModel.Projects[0].HeaderCollection?.Count > 0)
                {
                    foreach (var header in ProjectOrganiserViewModel.Projects[0].HeaderCollection)
                    {
                        if (header.GetType().Equals(typeof(HeaderViewModel)))
                        {
                            header.ErrorCode = string.Empty;
                            header.ErrorCodeHex = string.Empty;

                            foreach (var module in header.IOModuleCollection)
                            {
                                module.ErrorCode = string.Empty;
                                module.ErrorCodeHex = string.Empty;
                                module.ErrorDescription = string.Empty;
                            }
                        }
                        else if (header.GetType().Equals(typeof(BaseRackViewModel)))
                        {
                            // Assembly entries are found by group name ignoring case. The IO group
                            // below is cleared only when it exists.
                            foreach (var module in ((BaseRackViewModel)header).SubModulesGroups.FirstOrDefault(g => g.ModuleGroupName.Equals("Assembly Modules", StringComparison.InvariantCultureIgnoreCase)).SubModules)
                            {
                                module.ErrorCode = string.Empty;
                                module.ErrorCodeHex = string.Empty;
                                module.ErrorDescription = string.Empty;
                            }

                            var ioModuleGroup =
                                ((BaseRackViewModel)header).SubModulesGroups.FirstOrDefault(g => g.ModuleGroupName.Equals("IO Modules", StringComparison.InvariantCultureIgnoreCase));
                            if (ioModuleGroup != null)
                            {
                                foreach (var module in ioModuleGroup.SubModules)
                                {
                                    module.ErrorCode = string.Empty;
                                    module.ErrorCodeHex = string.Empty;
                                    module.ErrorDescription = string.Empty;
                                }
                            }

                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets IsOnline first so that a later OnLoaded sees it, then polls at once only if the
        /// view is already loaded. The await keeps this handler running for the life of the polling
        /// loop.
        /// </summary>
        private async Task OnOnlineModeActivated(string m)
        {
            try
            {
                IsOnline = true;

                if (isViewLoaded == true)
                {
                    await ExecutePeriodically();
                }
            }
            catch (Exception ex)
            {
                logger.Log(ex, ex.Message, IXRIFEN.MIO.Infrastructure.LogLevel.Error);
            }
        }

        /// <summary>
        /// Set without change notification; the constructor sets 0.5.
        /// </summary>
        public double MinimumZoom
        {
            get
            {
                return minimumZoom;
            }
            set
            {
                minimumZoom = value;
            }
        }

        /// <summary>
        /// CurrentZoom divides by this value when it derives the percent text. The constructor sets
        /// it to 2 and raises no notification.
        /// </summary>
        public double MaximumZoom
        {
            get
            {
                return maximumZoom;
            }
            set
            {
                maximumZoom = value;
            }
        }

        /// <summary>
        /// Setting the zoom also rewrites the percent text as value / MaximumZoom * 100, rounded by
        /// Convert.ToInt32. With the maximum at 2, a zoom of 1 gives 50, 0.5 gives 25, and 0.75
        /// gives 37.5, which rounds to the even 38. A MaximumZoom of 0 makes the quotient infinite,
        /// and Convert.ToInt32 rejects that with an OverflowException.
        /// </summary>
        public double CurrentZoom
        {
            get
            {
                return currentZoom;
            }
            set
            {
                currentZoom = value;
                RaisePropertyChanged("CurrentZoom");
                CurrentZoomPercent = Convert.ToInt32(((value) / MaximumZoom) * 100).ToString();
            }
        }

        /// <summary>
        /// The getter appends "%" to the stored number, so "50" reads back as "50%". With nothing
        /// stored, it returns just "%".
        /// </summary>
        public string CurrentZoomPercent
        {
            get
            {
                return currentZoomPercent + "%";
            }
            set
            {
                currentZoomPercent = value;
                RaisePropertyChanged("CurrentZoomPercent");
            }
        }

        public ProjectOrganiserViewModel ProjectOrganiserViewModel
        {
            get
            {
                return projectOrganiserViewModel;
            }
            set
            {
                projectOrganiserViewModel = value;
                RaisePropertyChanged(() => ProjectOrganiserViewModel);
            }
        }

        /// <summary>
        /// Set raises a change only when the index differs. The SelectedModule setter writes the
        /// backing field directly, so that update raises no notification.
        /// </summary>
        public int SelectedModuleIndex
        {
            get { return selectedModuleIndex; }
            set { if (selectedModuleIndex != value) { Set(() => SelectedModuleIndex, ref selectedModuleIndex, value); } }
        }

        /// <summary>
        /// Null is ignored. For any other value, the property changes only if it differs, but
        /// everything else runs on every set: the "ModuleSelected" message is sent, the index and
        /// ProductName are refreshed, and selection flags are moved in the project organiser.
        /// </summary>
        public ModuleViewModel SelectedModule
        {
            get { return selectedModule; }
            set
            {
                if (value != null)
                {
                    if (selectedModule != value)
                    {
                        Set(() => SelectedModule, ref selectedModule, value);
                    }

                    MessengerInstance.Send<TreeNodeViewModel>(SelectedModule, "ModuleSelected");
                    selectedModuleIndex = Convert.ToInt32(SelectedModule.SlotNo);

                    // The display name is the ordering code when the organiser's view option asks
                    // for it, and otherwise the user name. Slot 0 shows only that name; any other
                    // slot is prefixed, so SlotNo 2 with slot label "[P1]" and user name "Mod"
                    // gives "2[P1] : Mod".
                    var displayName = ProjectOrganiserViewModel?.ProductViewOption.Key == ProductViewOptions.OrderingCode ? SelectedModule.OrderingCode : SelectedModule.UserName;
                    if (SelectedModule.SlotNo == 0)
                    {
                        ProductName = string.Format("{0}", displayName);
                    }
                    else
                    {
                        ProductName = string.Format("{0}{1} : {2}", SelectedModule.SlotNo, SelectedModule.SystemModuleSlotNo, displayName);
                    }
                    Description = SelectedModule.Description;

                    var type = SelectedModule.GetType();
                    // These are exact type checks, so subclasses of these view models fall through
                    // both branches and only the display text above is updated.
                    if (type == typeof(IOModuleViewModel))
                    {
                        ProjectOrganiserViewModel.ChosenIOModule = (IOModuleViewModel)SelectedModule;
                        // For a module that needs no assembly, flags are cleared on its header's
                        // IO modules, or on every group of its header when that header is a base
                        // rack. A module that needs an assembly always treats its header as a base
                        // rack.
                        if (ProjectOrganiserViewModel.ChosenIOModule?.IOModule?.RequiresHeaderAssembly == false)
                        {
                            if (ProjectOrganiserViewModel.ChosenIOModule.Header.GetType().Equals(typeof(HeaderViewModel)))
                            {
                                foreach (var ioModule in ProjectOrganiserViewModel.ChosenIOModule.Header?.IOModuleCollection)
                                {
                                    ioModule.IsSelected = false;
                                }
                            }
                            else
                            {
                                foreach (var column in ((BaseRackViewModel)ProjectOrganiserViewModel.ChosenIOModule.Header)?.SubModulesGroups)
                                {
                                    foreach (var module in column.SubModules)
                                    {
                                        module.IsSelected = false;
                                    }
                                }
                            }

                            // After clearing, the chosen module is marked selected. Its header
                            // becomes ChosenHeader but is shown unselected, and ChosenProject
                            // follows the header's project.
                            ProjectOrganiserViewModel.ChosenIOModule.IsSelected = true;
                            ProjectOrganiserViewModel.ChosenHeader = ProjectOrganiserViewModel.ChosenIOModule?.Header;
                            ProjectOrganiserViewModel.ChosenHeader.IsSelected = false;
                            ProjectOrganiserViewModel.ChosenIOModule = ProjectOrganiserViewModel.ChosenIOModule;
                            ProjectOrganiserViewModel.ChosenProject = ProjectOrganiserViewModel.ChosenIOModule?.Header?.Project;
                        }
                        else
                        {
                            foreach (var column in ((BaseRackViewModel)ProjectOrganiserViewModel.ChosenIOModule.Header)?.SubModulesGroups)
                            {
                                foreach (var module in column.SubModules)
                                {
                                    module.IsSelected = false;
                                }
                            }

                            ProjectOrganiserViewModel.ChosenIOModule.IsSelected = true;
                            ProjectOrganiserViewModel.ChosenHeader = ProjectOrganiserViewModel.ChosenIOModule?.Header;
                            ProjectOrganiserViewModel.ChosenHeader.IsSelected = false;
                            ProjectOrganiserViewModel.ChosenIOModule = ProjectOrganiserViewModel.ChosenIOModule;
                            ProjectOrganiserViewModel.ChosenProject = ProjectOrganiserViewModel.ChosenIOModule?.Header?.Project;
                        }
                    }
                    else if (type == typeof(HeaderViewModel))
                    {
                        // Flags are cleared on the modules of the previous ChosenHeader, before it
                        // is replaced below, so the old header's or rack's entries lose their
                        // highlight. An assembly header clears the groups of the previous header's
                        // base rack, or of the previous base rack itself.
                        if (((HeaderViewModel)SelectedModule).Header.RequiresHeaderAssembly == false)
                        {
                            foreach (var ioModule in ProjectOrganiserViewModel.ChosenHeader?.IOModuleCollection)
                            {
                                ioModule.IsSelected = false;
                            }
                        }
                        else
                        {
                            if (ProjectOrganiserViewModel.ChosenHeader?.GetType().Equals(typeof(HeaderViewModel)) == true)
                            {
                                foreach (var column in ProjectOrganiserViewModel.ChosenHeader.BaseRack?.SubModulesGroups)
                                {
                                    foreach (var module in column.SubModules)
                                    {
                                        module.IsSelected = false;
                                    }
                                }
                            }
                            else if (ProjectOrganiserViewModel.ChosenHeader?.GetType().Equals(typeof(BaseRackViewModel)) == true)
                            {
                                foreach (var column in ((BaseRackViewModel)ProjectOrganiserViewModel.ChosenHeader)?.SubModulesGroups)
                                {
                                    foreach (var module in column.SubModules)
                                    {
                                        module.IsSelected = false;
                                    }
                                }
                            }
                        }
                        // The selected header becomes ChosenHeader and is highlighted, and
                        // ChosenIOModule is cleared so no module stays chosen.
                        ProjectOrganiserViewModel.ChosenHeader = (HeaderViewModel)SelectedModule;
                        ProjectOrganiserViewModel.ChosenHeader.IsSelected = true;
                        ProjectOrganiserViewModel.ChosenIOModule = null;

                    }
                }
            }
        }

        /// <summary>
        /// These text setters skip Set when the value is unchanged, so no notification fires for an
        /// equal string.
        /// </summary>
        public string ProductName
        {
            get { return productName; }
            set { if (productName != value) { Set(() => ProductName, ref productName, value); } }
        }

        public string OrderingCode
        {
            get { return orderingCode; }
            set { if (orderingCode != value) { Set(() => OrderingCode, ref orderingCode, value); } }
        }

        public string VersionInfo
        {
            get { return versionInfo; }
            set { if (versionInfo != value) { Set(() => VersionInfo, ref versionInfo, value); } }
        }

        public bool DataGridVisibility
        {
            get
            {
                return dgVisibility;
            }

            set
            {
                Set(() => DataGridVisibility, ref dgVisibility, value);
            }
        }

        public string Description
        {
            get
            {
                return description;
            }

            set
            {
                if (description != value) { Set(() => Description, ref description, value); }
            }
        }

        /// <summary>
        /// LoadModules replaces this collection as a whole rather than editing it, so bound views
        /// see a property change instead of item changes.
        /// </summary>
        public ObservableCollection<ModuleViewModel> ModuleList
        {
            get { return moduleList; }
            set
            {
                Set(() => ModuleList, ref moduleList, value);
            }
        }

        /// <summary>
        /// The token already filters on this name; the list is emptied only when the notification
        /// text also equals "ProjectSelected".
        /// </summary>
        private void OnProjectSelected(NotificationMessage<ProjectViewModel> message)
        {
            if (message.Notification.Equals("ProjectSelected"))
            {
                ModuleList?.Clear();
            }
        }

        /// <summary>
        /// Loads the header's modules, or its base rack's modules when it needs an assembly, then
        /// copies online state and selection. The SelectedModule setter runs first and writes a
        /// formatted ProductName; the plain UserName assigned afterwards replaces it.
        /// </summary>
        private void OnHeaderSelected(NotificationMessage<HeaderViewModel> message)
        {
            if (message == null || message.Content == null) return;
            try
            {
                HeaderViewModel headerViewModel = null;
                headerViewModel = message.Content;
                if (!headerViewModel.Header.RequiresHeaderAssembly)
                {
                    LoadModules(headerViewModel);
                }
                else
                {
                    LoadModules(headerViewModel.BaseRack);
                }

                IsOnline = headerViewModel.IsOnline;

                SelectedModule = headerViewModel;
                // The SelectedModule setter has just written this slot into the field, so this
                // assignment finds no difference and raises nothing.
                SelectedModuleIndex = Convert.ToInt32(headerViewModel.SlotNo);

                ProductName = headerViewModel.UserName;
                OrderingCode = headerViewModel.OrderingCode;
                VersionInfo = headerViewModel.VersionInfo;
                Description = headerViewModel.Description;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Online state is read from the header or from the base rack, depending on whether the
        /// module needs an assembly. The list is then loaded from module.Header, which may itself
        /// be a base rack view model. As with headers, the plain UserName set after SelectedModule
        /// replaces the formatted name.
        /// </summary>
        private void OnIOModuleSelected(NotificationMessage<IOModuleViewModel> message)
        {
            if (message == null || message.Content == null) return;
            try
            {
                var module = message.Content;

                if (!module.IOModule.RequiresHeaderAssembly)
                {
                    IsOnline = module.Header.IsOnline;
                }
                else
                {
                    IsOnline = module.BaseRack.IsOnline;
                }

                LoadModules(module.Header);

                SelectedModule = module;
                Description = module.Description;

                ProductName = module.UserName;
                OrderingCode = module.OrderingCode;
                VersionInfo = module.VersionInfo;
                Description = module.Description;
                slotNo = module.SlotNo;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Handles the organiser's ChosenHeader and ChosenIOModule changes the same way the
        /// selection messages do: reload the modules, select the entry and copy its text. A null
        /// choice is ignored.
        /// </summary>
        private void ProjectOrganiserViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {

                if (e.PropertyName.Equals("ChosenHeader"))
                {
                    if (ProjectOrganiserViewModel.ChosenHeader == null)
                    {
                        return;
                    }
                    LoadModules(ProjectOrganiserViewModel.ChosenHeader);

                    SelectedModule = ProjectOrganiserViewModel.ChosenHeader;
                    SelectedModuleIndex = Convert.ToInt32(ProjectOrganiserViewModel.ChosenHeader.SlotNo);

                    ProductName = ProjectOrganiserViewModel.ChosenHeader.UserName;
                    OrderingCode = ProjectOrganiserViewModel.ChosenHeader.OrderingCode;
                    Description = ProjectOrganiserViewModel.ChosenHeader.Description;
                }
                else if (e.PropertyName.Equals("ChosenIOModule"))
                {
                    if (ProjectOrganiserViewModel.ChosenIOModule == null) return;
                    LoadModules(ProjectOrganiserViewModel.ChosenIOModule.Header);


                    SelectedModule = ProjectOrganiserViewModel.ChosenIOModule;
                    Description = ProjectOrganiserViewModel.ChosenIOModule.Description;

                    ProductName = ProjectOrganiserViewModel.ChosenIOModule.UserName;
                    OrderingCode = ProjectOrganiserViewModel.ChosenIOModule.OrderingCode;
                    slotNo = ProjectOrganiserViewModel.ChosenIOModule.SlotNo;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Empties the list and runs the callback carried by the closing message. Failures are
        /// logged, and the zoom resets to 1 whether or not one occurred.
        /// </summary>
        private void ClearAll(NotificationMessageAction notificationMessageAction)
        {
            try
            {
                ModuleList?.Clear();
                notificationMessageAction?.Execute();
            }
            catch (Exception ex)
            {
                logger.Log(ex, ex.Message, IXRIFEN.MIO.Infrastructure.LogLevel.Error);
            }
            CurrentZoom = 1;
        }

        /// <summary>
        /// Rebuilds ModuleList from a header or base rack and fills each entry's
        /// SystemCurrentSummation. Plain headers list the header, then its IO modules; base racks
        /// list assembly entries, then IO modules. The sums index the list by Position, so list
        /// order must match module positions.
        /// </summary>
        private void LoadModules(HeaderViewModel headerViewModel)
        {
            if (headerViewModel == null)
            {
                return;
            }

            try
            {
                var list = new ObservableCollection<ModuleViewModel>();
                // ModuleList is set to null first and assigned again only at the end, so if
                // building fails the view is left with no list.
                ModuleList = null;


                if (headerViewModel.GetType().Equals(typeof(HeaderViewModel)))
                {
                    list.Add(headerViewModel);

                    if (headerViewModel.IOModuleCollection != null)
                    {
                        foreach (var module in headerViewModel.IOModuleCollection)
                        {
                            list.Add(module);
                        }
                    }


                }
                else if (headerViewModel.GetType().Equals(typeof(BaseRackViewModel)))
                {
                    var baseRackViewModel = (BaseRackViewModel)headerViewModel;
                    if (baseRackViewModel == null)
                        return;

                    var assemblies = baseRackViewModel.SubModulesGroups.FirstOrDefault(sm => sm.ModuleGroupName.Equals("Assembly Modules", StringComparison.InvariantCultureIgnoreCase));    //System Assemblies

                    if (assemblies != null && assemblies.SubModules != null)
                    {
                        foreach (var assembly in assemblies.SubModules)
                        {
                            list.Add(assembly);
                            // Each assembly entry starts with its own consumption as its sum.
                            assembly.SystemCurrentSummation = assembly.SystemCurrentConsumption;
                        }
                    }

                    var ios = baseRackViewModel.SubModulesGroups.FirstOrDefault(sm => sm.ModuleGroupName.Equals("IO Modules", StringComparison.InvariantCultureIgnoreCase)); //System IO Modules.

                    if (ios != null && ios.SubModules != null)
                    {
                        foreach (var io in ios.SubModules)
                        {
                            list.Add(io);
                        }
                    }
                }


                // With no chosen base rack, only a plain header is summed here. A base rack passed
                // in this state keeps just the assembly values set above, and its IO modules are
                // not summed.
                if (projectOrganiserViewModel.ChosenBaseRack == null)
                {
                    if (headerViewModel.GetType().Equals(typeof(HeaderViewModel)))
                    {
                        // Running sums restart at each entry with positive consumption. Each entry
                        // adds the list items from the segment start up to its own position,
                        // counting reserved IO modules as 0. With consumptions 100, -20, -30 and
                        // 40 at positions 0 to 3, the sums are 100, 80, 50 and 40.
                        var visitedIndex = 0;
                        foreach (var module in list)
                        {
                            if (module.SystemCurrentConsumption > 0)
                            {
                                visitedIndex = module.Position;
                            }
                            module.SystemCurrentSummation = 0;
                            for (int i = visitedIndex; i <= module.Position; i++)
                            {
                                if (list[i].GetType().Equals(typeof(HeaderViewModel)))
                                {
                                    module.SystemCurrentSummation += list[i].SystemCurrentConsumption;
                                }
                                else
                                    module.SystemCurrentSummation += ((IOModuleViewModel)list[i]).IOModule.IsReserved ? 0 : list[i].SystemCurrentConsumption;
                            }
                            // The header entry is reset to its own consumption after each step.
                            list[0].SystemCurrentSummation = list[0].SystemCurrentConsumption;
                        }
                    }
                }
                else
                {
                    // This path treats the list as assembly entries followed by IO modules, so an
                    // IO module at Position p sits at index (assembly count + p - 1).
                    var bRackViewModel = (BaseRackViewModel)headerViewModel;
                    var assemblies = bRackViewModel.SubModulesGroups.FirstOrDefault(g => g.ModuleGroupName.Equals("Assembly Modules", StringComparison.InvariantCultureIgnoreCase));    //System Assemblies
                    var segmentStartIndex = assemblies.SubModules.Count;
                    // In the base rack sum, segmentConsumption starts from the primary header's
                    // consumption, and segmentStartIndex becomes the list index where summing resumes.
                    var segmentConsumption = bRackViewModel.PrimaryHeader.SystemCurrentConsumption;
                    // With 3 assembly entries, a primary header consumption of 100, and IO modules
                    // at positions 1 to 4 consuming -20, -30, 40 and -10: positions 1 and 2 sum to
                    // 80 and 50. Position 3 is positive, so it keeps 40 and the segment restarts
                    // at index 6. Position 4 then gives 40 + (-10) = 30.
                    foreach (var module in list)
                    {
                        // Assembly entries occupy the first indices and are skipped here; the loop
                        // after this one sets their sums.
                        if (list.IndexOf(module) >= assemblies.SubModules.Count)
                        {
                            if (module.SystemCurrentConsumption > 0)
                            {
                                // The restart index is the entry after this one, and this entry's
                                // consumption becomes the segment's base value.
                                segmentStartIndex = assemblies.SubModules.Count + module.Position;
                                segmentConsumption = module.SystemCurrentConsumption;
                                module.SystemCurrentSummation = module.SystemCurrentConsumption;
                            }
                            else
                            {
                                module.SystemCurrentSummation = segmentConsumption;
                                for (int i = segmentStartIndex; i <= module.Position + (assemblies.SubModules.Count - 1); i++)
                                {
                                    module.SystemCurrentSummation += ((IOModuleViewModel)list[i]).IOModule.IsReserved ? 0 : list[i].SystemCurrentConsumption;
                                }
                            }
                        }
                    }
                    // Assembly entries always show only their own consumption.
                    foreach (var assembly in assemblies.SubModules)
                    {
                        assembly.SystemCurrentSummation = assembly.SystemCurrentConsumption;
                    }
                }

                // A new collection is assigned so the view rebinds to the finished list in a
                // single change.
                ModuleList = new ObservableCollection<ModuleViewModel>(list);
            }
            catch (Exception ex)
            {
                logger.Log(ex, ex.Message, IXRIFEN.MIO.Infrastructure.LogLevel.Error);
            }
        }
        #endregion
    }
}
