/*
 * Drives a modal dialog that sends a configuration byte array to a device through the online
 * operations service and then verifies it, exposing progress, step text and button state as
 * bindable properties. LoadedCommand runs OnLoaded, which asks the service to start, streams the
 * bytes with a progress callback and then calls verification. One CancellationTokenSource is used
 * by the Cancel, Closing and Loaded-failure paths, and its token is passed to the transfer call.
 * Each way out ends by setting CloseSignal to true, after setting DialogResult where a result is
 * given.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using IXRIFEN.MIO.DataControl.Repositories;
using IXRIFEN.MIO.DataControl.Services;
using IXRIFEN.MIO.Infrastructure;
using IXRIFEN.MIO.View.Services;
using IXRIFEN.MIO.View.Properties;
using Resources = IXRIFEN.MIO.View.Properties.Resources;

namespace IXRIFEN.MIO.View.ViewModel
{
    /// <summary>
    /// Class to handle the download and verification of configuration data to devices.
    /// </summary>
    public sealed class DownloadConfigurationViewModel : ViewModelBase, IDisposable
    {
        /// <summary>
        /// Static, so setting CloseOnCompletion on any instance changes it for every instance of
        /// this dialog, including ones created later.
        /// </summary>
        private static bool closeOnCompletion;
        private int currentProgress;
        private bool closeSignal;
        private readonly IOnlineOperationsService onlineOperationsService;
        /// <summary>
        /// The bytes to send; its Length is the total shown in the progress text.
        /// </summary>
        private byte[] configData;
        /// <summary>
        /// Created at the end of the constructor and cancelled by Cancel, by window closing and
        /// when OnLoaded throws; both Dispose and ClosingCommand dispose it.
        /// </summary>
        private CancellationTokenSource cancellationTokenSource;
        /// <summary>
        /// Token of that source, captured once and passed to the transfer so that a Cancel reaches
        /// the running download.
        /// </summary>
        private CancellationToken cancellationToken;
        private readonly IMessageDialogService messageDialogService;
        private ICustomDialogService customDialogService;
        private readonly ILogMessageRepository messageRepository;

        /// <summary>
        /// Header name
        /// </summary>
        private string headerName;

        /// <summary>
        /// Header ordering code
        /// </summary>
        private string headerOrderingCode;

        /// <summary>
        /// Downlaod completion tracker
        /// </summary>
        private bool downloadComplete;

        /// <summary>
        /// Progress text
        /// </summary>
        private string progressText;

        /// <summary>
        /// Step through a download
        /// </summary>
        private string downloadStep;

        /// <summary>
        /// Enable OK 
        /// </summary>
        private bool okEnabled;

        /// <summary>
        /// Result of Dialog messages
        /// </summary>
        private bool? dialogResult;
        /// <summary>
        /// Bound as the dialog's permission to cancel; set true when loading starts and false only
        /// after a successful verification.
        /// </summary>
        private bool canCancel;


        #region Constructor

        /// <summary>
        /// Class constructor
        /// </summary>
        public DownloadConfigurationViewModel(IOnlineOperationsService onlineOperationsService, IMessageDialogService messageDialogService, ICustomDialogService customDialogService, ILogMessageRepository messageRepository,byte[] configData,string headerName="",string headerOrderingCode="")
        {

            this.messageDialogService = messageDialogService;
            this.customDialogService = customDialogService;
            this.onlineOperationsService = onlineOperationsService;
            this.configData = configData;
            this.messageRepository = messageRepository;
            this.headerName = headerName;
            this.headerOrderingCode = headerOrderingCode;

            try
            {
                // The handler awaits OnLoaded; any exception reaching it, such as the one rethrown
                // after a failed transfer, cancels the token and closes the dialog with a false
                // result.
                LoadedCommand = new RelayCommand<RoutedEventArgs>(async r => {

                    try
                    {
                        await OnLoaded(r);
                    }
                    catch (Exception ex)
                    {
                        cancellationTokenSource?.Cancel();
                        DialogResult = false;
                        CloseSignal = true;
                    }
                });
            }
            catch (Exception ex)
            {
                throw;
            }
            InitializeCommands();

            // The source is created after the commands; their lambdas read it only when invoked,
            // so it exists by the time any of them runs.
            cancellationTokenSource = new CancellationTokenSource();
            cancellationToken = cancellationTokenSource.Token;
        }

        #endregion

        /// <summary>
        /// Method to iniitliaze the ICommands
        /// </summary>
        private void InitializeCommands()
        {
            // OK returns DownloadComplete as the result, so it is true only after a verification
            // succeeded and false after a failed one.
            this.OkCommand = new RelayCommand(() => {

                DialogResult = DownloadComplete;
                CloseSignal = true;
            });

            // Cancel signals the token and closes at once with a false result, without waiting for
            // the download to stop.
            this.CancelCommand = new RelayCommand(() =>
            {
                cancellationTokenSource?.Cancel();
               
                {
                    DialogResult = false;
                    CloseSignal = true;
                }
            });

            ClosingCommand = new RelayCommand<CancelEventArgs>((CancelEventArgs e) => {

                // Cancels and disposes the source when the window is closing; Dispose later disposes it again,
                // which a CancellationTokenSource allows.
                cancellationTokenSource.Cancel();
                cancellationTokenSource.Dispose();
            });

        }



        /// <summary>
        /// Read in OnLoaded after verification; when true the dialog closes itself with the
        /// verification result instead of waiting for OK.
        /// </summary>
        public bool CloseOnCompletion
        {
            get {
                return closeOnCompletion;
            }
            set
            {
                closeOnCompletion = value;
                RaisePropertyChanged("CloseOnCompletion");
            }
        }




        /// <summary>
        /// Only stores the flag and raises a change notification; whatever binds to it performs the
        /// close, and setting it cancels no running work.
        /// </summary>
        public bool CloseSignal
        {
            get
            {
                return closeSignal;
            }
            set
            {
                closeSignal = value;
                RaisePropertyChanged("CloseSignal");
            }
        }


        /// <summary>
        /// Flag to show the completion of downloading
        /// </summary>
        public bool DownloadComplete
        {
            get
            {
                return downloadComplete;
            }
            set
            {
                downloadComplete = value;
                RaisePropertyChanged("DownloadComplete");
            }
        }



        /// <summary>
        /// Current Progress 
        /// </summary>
        public int CurrentProgress
        {
            get { return currentProgress; }
            // The private setter skips the notification when the value is unchanged, so writing
            // the same number twice raises only one notification.
            private set
            {
                if (currentProgress != value)
                {
                    currentProgress = value;
                    RaisePropertyChanged("CurrentProgress");
                }
            }
        }

        /// <summary>
        /// Updated from the transfer callback as bytes sent over the total, for example 512 of
        /// 2048.
        /// </summary>
        public string ProgressText
        {
            get
            {
                return progressText;
            }
            set
            {
                progressText = value;
                RaisePropertyChanged("ProgressText");
            }
        }

        /// <summary>
        /// To get and set download step
        /// </summary>
        public string DownloadStep
        {
            get
            {
                return downloadStep;
            }
            set
            {
                downloadStep = value;
                RaisePropertyChanged("DownloadStep");
            }
        }

        /// <summary>
        /// Get or set enble OK to enable with corresponding to Task completion
        /// </summary>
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





        /// <summary>
        /// Get and set Dialog Result of the task
        /// </summary>
        public bool? DialogResult
        {
            get {
                return dialogResult;
            }
            set {
                dialogResult = value;
                RaisePropertyChanged("DialogResult");
            }
        }


        /// <summary>
        /// This flag is used to allow Cancel function to Framework ProgressDialog Behavior
        /// </summary>
        public bool CanCancel
        {
            get
            {
                return canCancel;
            }
            set
            {
                canCancel = value;
                RaisePropertyChanged("CanCancel");
            }
        }




        /// <summary>
        /// Runs the whole sequence: start, transfer, then verify. A failed or faulted start shows
        /// an error and stops the later steps; a throw during the transfer also stops the
        /// run.
        /// </summary>
        private async Task OnLoaded(RoutedEventArgs obj)
        {
            // Set up bibdings and ui elements state:
            OkEnabled = false;
            DownloadComplete = false;
            // Progress shows 50 while the start request is pending and 100 once the device accepts
            // it.
            CurrentProgress = 50;
            CanCancel= true;
            DownloadStep = Resources.StartingDownload;

            // Logs the start with the header name and ordering code passed to the constructor;
            // both default to empty strings.
            messageRepository?.AddNewMessage(string.Format(Resources.ConfigurationDataDownloadStarted, headerName, headerOrderingCode), MessageTypes.Info);

            try
            {
                bool downloadInitiated = await onlineOperationsService.StartConfigurationDataDownloadService();
                if(downloadInitiated)
                {
                    CurrentProgress = 100;
                }
                else
                {
                    // A refused start shows an error and returns without transfer or verification;
                    // the dialog closes only if the message box returns true, otherwise it stays
                    // open with OK disabled.
                    var result = customDialogService.ShowMessageBox(Resources.ErrorWhileDownloadingFile, Resources.Error, MIOMessageBoxButtons.OK, false);
                    if (result.HasValue && result.Value)
                    {
                        CloseSignal = true;
                    }
                    return;
                }
                DownloadStep = Resources.Downloading;
            }
            catch(Exception ex)
            {
                // A throwing start is handled like a refused one; here customDialogService is
                // null-checked, so with no service the result has no value and the dialog stays
                // open.
                var result = customDialogService?.ShowMessageBox(Resources.ErrorWhileDownloadingFile, Resources.Error, MIOMessageBoxButtons.OK, false);
                if (result.HasValue && result.Value)
                {
                    CloseSignal = true;
                }
                return;
            }
            // The download: using progress action to track progress

            try
            {
                // Awaiting a short delay hands control back once before progress is reset to 0 for
                // the transfer.
                await Task.Delay(10);

                CurrentProgress = 0;

                // This call blocks until the transfer has finished, so the next block starts
                // verification only after it.
                onlineOperationsService.DownloadConfigurationDataService(configData, (sentBytesCount, progress) => {
                    // The callback writes the service's progress value straight into
                    // CurrentProgress and rebuilds the bytes-sent text on every report.
                    CurrentProgress = progress;
                    ProgressText = string.Format(Resources.BytesSent, sentBytesCount, configData.Length);

                }, cancellationToken);
            }
            catch (Exception ex)
            {
                // After logging and showing the error, the rethrow reaches the LoadedCommand
                // handler, which cancels the token and closes with a false result; verification is
                // skipped.
                messageRepository?.AddNewMessage(Resources.ConfigurationDataDownloadError, MessageTypes.Error);

                customDialogService.ShowMessageBox(Resources.ErrorWhileDownloadingFile, Resources.Error, MIOMessageBoxButtons.OK, false);
                throw;
            }


            // Verification of the downloaded data
            try
            {
                DownloadStep = Resources.VerifyingDownload;
                CurrentProgress = 0;

                await Task.Delay(10);

                // Progress stays at 0 while verification runs and becomes 100 only on success.
                bool verifyConfigurationData= await onlineOperationsService.VerifyConfigurationDataServiceAsync();
                if (verifyConfigurationData)
                {
                    DownloadStep = Resources.DownloadComplete;
                    messageRepository?.AddNewMessage(Resources.ConfigurationDataDownloadComplete, MessageTypes.Info);
                    DownloadComplete= true;
                    CurrentProgress = 100;
                    // Cancelling is disallowed once the data has been verified.
                    CanCancel = false;
                }
                else
                {
                    // A failed verification is logged; the dialog stays open with OK enabled, and OK
                    // then gives a false result.
                    messageRepository?.AddNewMessage(Resources.ConfigurationDataDownloadAborted, MessageTypes.Error);
                    
                }

                // Closes automatically with the verification result as the dialog result.
                if (CloseOnCompletion)
                {
                    DialogResult = verifyConfigurationData;
                    CloseSignal = true;

                }
                // OK is enabled after either verification outcome, but not when verification
                // throws.
                OkEnabled = true;
            }
            catch (Exception ex)
            {
                messageRepository?.AddNewMessage(Resources.ConfigurationDataDownloadError, MessageTypes.Error);

                // An exception here is caught rather than rethrown, so the dialog stays open with
                // OK disabled unless the message box returns true; DialogResult is left unset
                // either way.
                var result = customDialogService.ShowMessageBox(Resources.ErrorWhileVerifyingTheDownload, Resources.Error, MIOMessageBoxButtons.OK, false);
                if (result.HasValue && result.Value)
                {
                    CloseSignal = true;

                }
            }
        }

        #region IDisposable Support
        /// <summary>
        /// Public setter: setting it to true makes Dispose skip disposing the source.
        /// </summary>
        public bool Disposed { get; set; }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// A second call returns at once because of the Disposed check.
        /// </summary>
        void Dispose(bool disposing)
        {
           if (Disposed) { return; }
            if (disposing)
            {
                cancellationTokenSource.Dispose();
            }
            Disposed = true;
        }
        #endregion
        #region ICommands
          /// <summary>
          /// Bound by the view; LoadedCommand takes the routed event args, which OnLoaded does not
          /// use, and ClosingCommand takes the window's closing args without cancelling the close.
          /// </summary>
          public ICommand LoadedCommand { get; set; }
         public ICommand OkCommand { get; set; }
        public ICommand CancelCommand { get; set; }
        public ICommand ClosingCommand { get; set; }

        #endregion

       
    }
}
