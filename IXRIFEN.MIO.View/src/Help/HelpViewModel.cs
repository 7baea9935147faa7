/*
 * Shows help text for the item selected in the project tree and, while the view is loaded and
 * online mode is on, reads the online header's process memory every 500 ms. Messenger
 * registrations in the constructor drive all state: selection messages set TextBoxText, online
 * messages toggle IsOnline and start or cancel polling, and dialog messages pause reads. Polling
 * starts from OnLoaded when already online, or from OnOnlineModeActivated when the view is already
 * loaded. It stops through a shared cancellation token source, which is cancelled on unload, on
 * deactivation, or after a failed read, when the online header and its sub-modules are marked
 * offline.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using IXRIFEN.MIO.DataControl.Repositories;
using IXRIFEN.MIO.DataControl.Services;
using IXRIFEN.MIO.Infrastructure;
using IXRIFEN.MIO.View.TreeView;
using IXRIFEN.MIO.View.ViewModel;
using System;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace IXRIFEN.MIO.View.Help
{
    public class HelpViewModel : ViewModelBase
    {
        private ILogger logger;
        /// <summary>
        /// Set by OnLoaded only after the project check passes and cleared by OnUnloaded; online
        /// activation starts polling only while it is true.
        /// </summary>
        private bool isViewLoaded;
        /// <summary>
        /// Created anew by each ExecutePeriodically run and shared with OnUnloaded and
        /// OnOnlineModeDeactivated, which cancel it to stop the loop.
        /// </summary>
        private CancellationTokenSource processDataCancellationTokenSource;
        private CancellationToken processDataCancellationToken;
        /// <summary>
        /// While true, the polling loop keeps ticking every 500 ms but skips the memory read.
        /// </summary>
        private bool diagnosticDialogOpened;
        private ProjectOrganiserViewModel projectOrganiserViewModel;
        private readonly ILogMessageRepository messageRepository;
        private readonly IOnlineOperationsService onlineOperationsService;
        private string textBoxText;
        private bool isOnline;

        public HelpViewModel(ILogger logger, ProjectOrganiserViewModel projectOrganiserViewModel, ILogMessageRepository messageRepository, IOnlineOperationsService onlineOperationsService)
        {
            this.logger = logger;
            this.projectOrganiserViewModel = projectOrganiserViewModel;
            this.messageRepository = messageRepository;
            this.onlineOperationsService = onlineOperationsService;

            // Handlers receive only messages sent with these exact tokens.
            MessengerInstance.Register<NotificationMessage<IOModuleViewModel>>(this, "IOModuleSelected", OnIOModuleSelected);
            MessengerInstance.Register<NotificationMessage<HeaderViewModel>>(this, "HeaderSelected", OnHeaderSelected);
            // The async lambda hands control back to the messenger at its first await, so the
            // polling loop keeps running without blocking the sender.
            MessengerInstance.Register<string>(this, "OnlineModeActivated", async m => await OnOnlineModeActivated(m));
            MessengerInstance.Register<string>(this, "OnlineModeDeactivated", m => OnOnlineModeDeactivated(m));

            // OnLoaded awaits the whole polling run, so the async lambda returns at its first
            // await and the command does not block.
            LoadedCommand = new RelayCommand<RoutedEventArgs>(async(e) => await OnLoaded(e));
            UnloadedCommand = new RelayCommand<RoutedEventArgs>(OnUnloaded);
            MessengerInstance.Register<string>(this, "DiagnosticDialogOpened", x => { diagnosticDialogOpened = true; });
            MessengerInstance.Register<string>(this, "DiagnosticDialogClosed", x => { diagnosticDialogOpened = false; });
        }

        public ILogger Logger
        {
            get
            {
                return logger;
            }
        }
        public ICommand LoadedCommand { get; set; }
        public ICommand UnloadedCommand { get; set; }

        private void OnHeaderSelected(NotificationMessage<HeaderViewModel> obj)
        {
            //Set the default text of the help text box when a new item in the tree view is selected
            TextBoxText = "";
            TextBoxText = obj.Content?.OrderingCode;
        }
        private void OnIOModuleSelected(NotificationMessage<IOModuleViewModel> obj)
        {
            // ToLower makes the group match case-insensitive; groups not listed fall to the
            // default case and leave the text as it was.
            switch (obj.Content?.IOModule?.Group?.DefaultText.ToLower())
            {
                case "digital input":
                    TextBoxText = "6 Digital IO Modules";
                    break;
                case "digital output":
                    TextBoxText = "6 Digital IO Modules";
                    break;
                case "analog input":
                    TextBoxText = "7 Analog IO Modules";
                    break;
                case "analog output":
                    TextBoxText = "7 Analog IO Modules";
                    break;
                default:
                    break;
            }
            TextBoxText = obj.Content?.OrderingCode;
        }
        public string TextBoxText
        {
            get
            {
                return textBoxText;
            }

            set
            {
                // PropertyChanged is raised on every assignment, even when the value is unchanged.
                textBoxText = value; RaisePropertyChanged("TextBoxText");
            }
        }
        public bool IsOnline
        {
            get
            {
                return isOnline;
            }

            set
            {
                isOnline = value;
                RaisePropertyChanged("IsOnline");
            }
        }
        /// <summary>
        /// Returns at once unless the first project has a header marked online; otherwise it reads
        /// process memory every 500 ms until the token is cancelled. A failed read posts a message,
        /// marks the header or base rack and its first group's sub-modules offline, and cancels the
        /// token, so the next Task.Delay throws OperationCanceledException, which is logged.
        /// </summary>
        private async Task ExecutePeriodically()
        {
            #region CHECK ONLINE STATUS

            // Only the first project is checked; a missing or empty tree leaves nothing to poll.
            if (projectOrganiserViewModel == null
                || projectOrganiserViewModel.Projects == null
                || projectOrganiserViewModel.Projects.Count <= 0
                || projectOrganiserViewModel.Projects[0].HeaderCollection == null)
            {
                return;
            }

            // The header is captured once, and every later read in this run goes to it.
            var onlineHeader = projectOrganiserViewModel.Projects[0].HeaderCollection.FirstOrDefault(h => h.IsOnline);

            if (onlineHeader == null)
            {
                return;
            }

            #endregion CHECK ONLINE STATUS

            // Storing the source in the field lets OnUnloaded and OnOnlineModeDeactivated cancel
            // this run.
            processDataCancellationTokenSource = new CancellationTokenSource();
            processDataCancellationToken = processDataCancellationTokenSource.Token;
            try
            {
                while (!processDataCancellationToken.IsCancellationRequested)
                {
                    if (!diagnosticDialogOpened)
                    {
                        #region PROCESS OUT DATA

                        try
                        {
                            await ReadProcessDataAsync(onlineHeader);
                        }
                        catch (Exception e)
                        {
                            // Exact type check: a SocketException is logged and reported as a
                            // disconnected device, while subclasses and all other exceptions show
                            // their raw message as an error.
                            if (e.GetType() == typeof(SocketException))
                            {
                                logger.Log(e, e.Message, LogLevel.Error);
                                messageRepository.AddNewMessage(Properties.Resources.TheTargetDeviceIsDisconnectedOrSwitchedOff, MessageTypes.Information);
                            }
                            else
                            {
                                messageRepository.AddNewMessage(e.Message, MessageTypes.Error);
                            }

                            // Looked up again because the online flag may have changed during
                            // polling; if no header is online, no flags are reset, but the loop is
                            // still cancelled.
                            var header = projectOrganiserViewModel.Projects[0].HeaderCollection.FirstOrDefault(h => h.IsOnline);
                            if (header != null)
                            {
                                // Exact type check: a HeaderViewModel is handled here, and any
                                // other online entry is cast to BaseRackViewModel below.
                                if (header.GetType().Equals(typeof(HeaderViewModel)))
                                {
                                    // Headers that need an assembly are reset through their base
                                    // rack; in both branches only SubModulesGroups[0] is cleared.
                                    if (header.Header.RequiresHeaderAssembly)
                                    {
                                        header.BaseRack.IsOnline = false;
                                        header.BaseRack.SubModulesGroups[0].SubModules.ToList().ForEach(s => s.IsOnline = false);
                                        header.BaseRack.SubModulesGroups[0].SubModules.Where(x => x.GetType().Equals(typeof(HeaderViewModel)) && ((HeaderViewModel)x).IsConnectedToUsb).ToList().ForEach(x => ((HeaderViewModel)x).IsConnectedToUsb = false);
                                    }
                                    else
                                    {
                                        header.IsConnectedToUsb = false;
                                    }
                                }
                                else
                                {
                                    ((BaseRackViewModel)header).BaseRackModel.PrimaryHeader.IsOnline = false;
                                    ((BaseRackViewModel)header).SubModulesGroups[0].SubModules.ToList().ForEach(s => s.IsOnline = false);
                                    ((BaseRackViewModel)header).SubModulesGroups[0].SubModules.Where(x => x.GetType().Equals(typeof(HeaderViewModel)) && ((HeaderViewModel)x).IsConnectedToUsb).ToList().ForEach(x => ((HeaderViewModel)x).IsConnectedToUsb = false);
                                }
                                header.IsOnline = false;
                            }


                            // Cancelling makes the Task.Delay below throw at once, ending the loop
                            // through the OperationCanceledException catch.
                            processDataCancellationTokenSource.Cancel();
                        }

                        #endregion PROCESS OUT DATA
                    }

                    // The delay observes the token, so a cancellation during the wait also ends
                    // the loop with OperationCanceledException.
                    await Task.Delay(500, processDataCancellationToken);
                }

                // Reached only when cancellation arrives outside Task.Delay and the loop condition
                // sees it.
                processDataCancellationTokenSource = null;
            }
            catch (OperationCanceledException ex)
            {
                logger.Log(ex, ex.Message, LogLevel.Error);
            }
            catch (Exception ex)
            {
                logger.Log(ex, ex.Message, LogLevel.Error);
            }
        }
        /// <summary>
        /// Reads ProcessInMemory from offset 0 for the QX size the header reports; a null header or
        /// null sizes make it a no-op, and errors propagate to ExecutePeriodically.
        /// </summary>
        private async Task ReadProcessDataAsync(HeaderViewModel onlineHeader)
        {
            try
            {
                if (onlineHeader == null)
                {
                    return;
                }

                var moduleChannelSizes = onlineHeader.Header?.GetSizesForReadMemory();

                if (moduleChannelSizes != null)
                {
#pragma warning disable CS0612 // Type or member is obsolete
                    // QXSize is cast to short without a check, so a size above 32767 wraps to a
                    // negative value.
                    await onlineOperationsService.ReadMemoryServiceAsync(
                        MemoryType.ProcessInMemory,
                        0,
                        (short)moduleChannelSizes.QXSize
                    );
#pragma warning restore CS0612 // Type or member is obsolete
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// A later Loaded restarts polling only if IsOnline is still true.
        /// </summary>
        private void OnUnloaded(RoutedEventArgs obj)
        {
            isViewLoaded = false;
            processDataCancellationTokenSource?.Cancel();
        }
        private async Task OnLoaded(RoutedEventArgs e)
        {
            #region CHECK PROJECT TREE

            // With no projects, the event is marked handled and isViewLoaded stays false, so
            // online activation will not start polling either.
            if (projectOrganiserViewModel == null
                 || projectOrganiserViewModel.Projects == null
                 || projectOrganiserViewModel.Projects.Count <= 0)
            {
                e.Handled = true;
                return;
            }

            #endregion CHECK PROJECT TREE

            isViewLoaded = true;

            // Awaiting keeps this handler running for the whole polling run.
            if (IsOnline)
            {
                await ExecutePeriodically();
            }
        }
        /// <summary>
        /// IsOnline is cleared along with the cancel, so a later Loaded does not restart polling.
        /// </summary>
        private void OnOnlineModeDeactivated(string m)
        {
            processDataCancellationTokenSource?.Cancel();
            this.IsOnline = false;
        }
        private async Task OnOnlineModeActivated(string m)
        {
            // Set even when the view is not loaded, so that OnLoaded can start polling later.
            this.IsOnline = true;
            try
            {
                if (isViewLoaded)
                {
                    await ExecutePeriodically();
                }
            }
            catch (Exception e)
            {
                logger.Log(e, e.Message, LogLevel.Error);
            }
        }
    }
}
