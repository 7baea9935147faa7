/*
 * Polls a device's slot diagnostic memory while its header is online and exposes the decoded rows
 * to a dialog. It can also export those rows to an Excel workbook and show the text for a slot's
 * error code. The constructor copies the parameter list, wires the commands, subscribes to the
 * "OnlineModeDeactivated" message and sets Title. LoadedCommand then starts
 * BuildSlotDiagnosticList, which reads raw bytes through the online service every 500 ms, has the
 * offline service turn them into DiagnosticInfo rows, and assigns the result to
 * DiagnosticInfoList. The loop, the commands, the message handler and Dispose share the header,
 * CloseSignal and the cancellation token source; the loop stops when any of these says so. Every
 * method branches on the header's exact runtime type and on RequiresHeaderAssembly to pick the
 * model it reads from.
 */
using C1.WPF;
using C1.WPF.Excel;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using IXRIFEN.MIO.DataControl.Models;
using IXRIFEN.MIO.DataControl.Repositories;
using IXRIFEN.MIO.DataControl.Services;
using IXRIFEN.MIO.DataControlLogic.Models;
using IXRIFEN.MIO.Infrastructure;
using IXRIFEN.MIO.View.Properties;
using IXRIFEN.MIO.View.Services;
using IXRIFEN.MIO.View.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace IXRIFEN.MIO.View.ViewModel
{
    /// <summary>
    /// Serves as the data context of the slot diagnostic dialog; Dispose cancels the polling loop
    /// so it does not outlive the dialog.
    /// </summary>
    public class SlotDiagnosticInformationViewModel : ViewModelBase, IDisposable
    {
        private readonly ICustomDialogService customDialogService;

        private string title;
        /// <summary>
        /// Holds the constructor's own copy of the parameter list. ExportToExcel only checks it for
        /// null and takes its rows from DiagnosticInfoList.
        /// </summary>
        private List<DiagnosticParameter> slotDiagnosticList;
        private ObservableCollection<DiagnosticInfo> diagInfoList;
        private HeaderViewModel header;
        /// <summary>
        /// Backs CloseSignal; a true value ends the polling loop at its next condition check.
        /// </summary>
        private bool closeSignal;
        private readonly IOnlineOperationsService onlineOperationsService;
        private readonly IOfflineOperationsService offlineOperationsService;

        //Logger service
        internal ILogger logger;
        private ILogMessageRepository messageRepository;
        /// <summary>
        /// Size of one slot's diagnostic block, refreshed on each polling pass from the memory
        /// entry's MaxSize and passed to the decoder. It stays 0 until the first read.
        /// </summary>
        private int slotDiagnosticMaxSize;
        /// <summary>
        /// Created anew on each BuildSlotDiagnosticList call. ClosingCommand, Dispose and the
        /// loop's error path cancel it.
        /// </summary>
        CancellationTokenSource processDataCancellationTokenSource;
        CancellationToken processDataCancellationToken;
        /// <summary>
        /// Device memory layout entries searched by name for the slot diagnostic area; comes from
        /// the primary header for a base rack, otherwise from the header itself.
        /// </summary>
        private List<DeviceMemoryTypeModel> deviceMemoryInfo;
        /// <summary>
        /// Model whose IOModuleCollection sets how many module blocks are read after the header
        /// part.
        /// </summary>
        private HeaderModel diagnosticHeader;
        /// <summary>
        /// Set only by SaveExcel, so that ExportToExcel can decide whether to show the success box.
        /// </summary>
        private bool excelSaved;

        /// <summary>
        /// The header argument may be a BaseRackViewModel or a plain HeaderViewModel; most members
        /// below branch on which one it is.
        /// </summary>
        public SlotDiagnosticInformationViewModel(List<DiagnosticParameter> slotDiagnosticList,
            IMessageDialogService messageDialogService,
            IOnlineOperationsService onlineOperationsService, HeaderViewModel header, ICustomDialogService customDialogService,
            IOfflineOperationsService offlineOperationsService, ILogger logger, ILogMessageRepository messageRepository)
        {
            this.header = header;
            this.customDialogService = customDialogService;
            InitializeCommands();

            if (slotDiagnosticList != null)
            {
                // Copying the list means later changes to the caller's list do not reach this view
                // model; a null argument leaves the field null, which disables export.
                this.slotDiagnosticList = new List<DiagnosticParameter>(slotDiagnosticList);
            }

            this.onlineOperationsService = onlineOperationsService;
            this.offlineOperationsService = offlineOperationsService;

            this.logger = logger;
            this.messageRepository = messageRepository;

            // The string passed here is the messenger token, so only messages sent with that token
            // reach OnOnlineModeDeactivated.
            MessengerInstance.Register<string>(this, "OnlineModeDeactivated", (m) => OnOnlineModeDeactivated(m));

            // The comparison is on the exact runtime type, so a subclass of BaseRackViewModel
            // would take the else branch.
            if (header.GetType().Equals(typeof(BaseRackViewModel)))
            {
                Title = string.Format(Resources.SlotDiagnosticInformation, ((BaseRackViewModel)header).PrimaryHeader.UserName);
            }
            else
            {
                Title = string.Format(Resources.SlotDiagnosticInformation, header.UserName);
            }

            // Polling starts only when the view raises its Loaded event through this command, not
            // in the constructor.
            LoadedCommand = new RelayCommand<RoutedEventArgs>(async r => await OnLoaded(r));

        }

        /// <summary>
        /// Runs when online mode is switched off elsewhere. It marks the header and its submodules
        /// offline, clears the USB flags and empties the rows; it then raises CloseSignal. Setting
        /// IsOnline false also ends the polling loop at its next check.
        /// </summary>
        private void OnOnlineModeDeactivated(string m)
        {
            try
            {
                if (header.GetType().Equals(typeof(HeaderViewModel)))
                {
                    // A header that needs a header assembly is taken offline through its BaseRack,
                    // because its state lives there.
                    if (header.Header.RequiresHeaderAssembly)
                    {
                        header.BaseRack.IsOnline = false;
                        // Only the first submodule group is updated; any other groups keep their
                        // online flags.
                        header.BaseRack.SubModulesGroups[0].SubModules.ToList().ForEach(s => s.IsOnline = false);
                        // Only submodules whose exact type is HeaderViewModel and that are
                        // connected to USB have that flag cleared.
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
                // The list is still null if the message arrives before the first polling pass has
                // assigned it.
                if (DiagnosticInfoList != null)
                {
                    DiagnosticInfoList.Clear();
                }
            }
            catch (Exception ex)
            {
                logger.Log(ex, ex.Message, LogLevel.ERR);
            }
            finally
            {
                // Because this runs in finally, CloseSignal is raised even when clearing the state
                // threw. It is set from a thread-pool task, not on the calling thread.
                Task.Factory.StartNew(

                   () => this.CloseSignal = true
                   );
            }
        }

        /// <summary>
        /// The await completes only when the polling loop ends. The wait cursor is therefore
        /// cleared mainly by the loop itself after its first pass.
        /// </summary>
        private async Task OnLoaded(RoutedEventArgs r)
        {
            Mouse.OverrideCursor = Cursors.Wait;
            // The message is sent with "DiagnosticDialogOpened" as both content and token, so
            // receivers must register with that token.
            MessengerInstance.Send<string>("DiagnosticDialogOpened", "DiagnosticDialogOpened");
            await BuildSlotDiagnosticList();
            Mouse.OverrideCursor = null;
        }

        /// <summary>
        /// Builds the diagnostic list and refresh it every 500 ms
        /// </summary>
        private async Task BuildSlotDiagnosticList()
        {
            if (header.GetType().Equals(typeof(BaseRackViewModel)))
            {
                deviceMemoryInfo = ((ModuleModel)((BaseRackViewModel)header).BaseRackModel.PrimaryHeader).DeviceMemoryInfo;
            }
            else
            {
                deviceMemoryInfo = header.DeviceMemoryInfo;
            }

            ObservableCollection<DiagnosticInfo> diagnosticInfoList = new ObservableCollection<DiagnosticInfo>();
            var slotDiagnosticBytes = new byte[0];

            // Matches the entry name without regard to case; a null deviceMemoryInfo or a missing
            // entry leaves slotDiagnostic null.
            var slotDiagnostic = deviceMemoryInfo?.FirstOrDefault(o => o.Name.ToLower().Equals("Slot Diagnostic Information".ToLower()));
            int headerSlotDiagnosticSize = 0;

            // A fresh source is needed on each run because a cancelled source cannot be reset.
            processDataCancellationTokenSource = new CancellationTokenSource();
            processDataCancellationToken = processDataCancellationTokenSource.Token;

            // A base rack, or a header that needs a header assembly, reserves five MaxSize blocks
            // for the header part. A plain header reserves one. A missing slotDiagnostic gives a
            // size of zero.
            if (header.GetType().Equals(typeof(BaseRackViewModel)))
            {
                diagnosticHeader = ((BaseRackViewModel)header).BaseRackModel;
                headerSlotDiagnosticSize = ((slotDiagnostic?.MaxSize ?? 0) * 5);
            }
            else if (header.Header.RequiresHeaderAssembly)
            {
                diagnosticHeader = header.BaseRack.BaseRackModel;
                headerSlotDiagnosticSize = ((slotDiagnostic?.MaxSize ?? 0) * 5);
            }
            else
            {
                diagnosticHeader = header.Header;
                headerSlotDiagnosticSize = slotDiagnostic?.MaxSize ?? 0;
            }

            try
            {
                // Each pass rechecks three stop conditions: cancellation, CloseSignal and the
                // header going offline. Whichever changes first ends the loop after the current
                // read or delay.
                while (!processDataCancellationToken.IsCancellationRequested && !CloseSignal && header.IsOnline)
                {
                    // Without a matching memory entry nothing is read, and the decoder is still
                    // called with the empty byte array and a size of 0.
                    if (slotDiagnostic != null)
                    {
                        int slotDiagnosticReadSize = 0;

                        slotDiagnosticMaxSize = slotDiagnostic.MaxSize;

                        // With no modules only the header part is read. Example: MaxSize 20 on a
                        // base rack gives 100 bytes for the header part; three modules with HasID
                        // add 20 each, so 160 bytes are read.
                        if ((diagnosticHeader.IOModuleCollection == null || diagnosticHeader.IOModuleCollection.Count == 0))
                        {
                            slotDiagnosticReadSize = headerSlotDiagnosticSize;
                        }
                        else
                        {
                            //Getting the no. of modules with Id
                            slotDiagnosticReadSize = (headerSlotDiagnosticSize + (slotDiagnostic.MaxSize * diagnosticHeader.IOModuleCollection.Where(m => m.HasID).ToList().Count));
                        }

                        // The read starts at offset 0 of SAVED_MODULE_CONFIG memory. The cast to
                        // short keeps the size unchanged only up to 32767 bytes.
                        slotDiagnosticBytes = await onlineOperationsService.ReadMemoryServiceAsync(MemoryType.SAVED_MODULE_CONFIG, 0, (short)slotDiagnosticReadSize);
                    }

                    // The header is checked again because it can go offline while the read is
                    // awaited, for example through OnOnlineModeDeactivated.
                    if (header.IsOnline)
                    {
                        // Base racks and assembled headers are decoded against diagnosticHeader,
                        // the base rack model; a plain header is decoded against its own Header
                        // model.
                        if (header.GetType().Equals(typeof(BaseRackViewModel)) || header.Header.RequiresHeaderAssembly)
                        {
                            // The same local collection is handed in on every pass, and the
                            // returned collection is assigned to the property, which raises a
                            // change each time.
                            DiagnosticInfoList = offlineOperationsService.ProcessSlotDiagnotics(slotDiagnosticBytes, MemoryType.SAVED_MODULE_CONFIG, diagnosticHeader, slotDiagnosticMaxSize, diagnosticInfoList);
                        }
                        else
                        {
                            DiagnosticInfoList = offlineOperationsService.ProcessSlotDiagnotics(slotDiagnosticBytes, MemoryType.SAVED_MODULE_CONFIG, header.Header, slotDiagnosticMaxSize, diagnosticInfoList);
                        }
                    }

                    // Clearing the cursor here ends the wait cursor after the first pass;
                    // OnLoaded's own reset only runs once the loop has finished.
                    Mouse.OverrideCursor = null;
                    // The token makes the delay end at once with TaskCanceledException when the
                    // dialog closes or is disposed, instead of waiting out the 500 ms.
                    await Task.Delay(500, processDataCancellationToken);
                }
            }
            catch (Exception ex)
            {
                // The exact type is compared, so a cancelled delay returns quietly, while any
                // other failure, such as a read error, takes the offline path below.
                if (ex.GetType() == typeof(TaskCanceledException))
                {
                    return;
                }

                logger.Log(ex, ex.Message, LogLevel.ERR);

                // A failed read or decode is treated as a lost connection. The same offline flags
                // as in OnOnlineModeDeactivated are cleared here, but the rows are kept and
                // CloseSignal is not raised.
                if (header.GetType().Equals(typeof(HeaderViewModel)))
                {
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
                // The null-conditional call skips cancelling when no source exists.
                processDataCancellationTokenSource?.Cancel();
                logger.Log(ex, "Error in SlotDiagnosticViewModel : BuildDiagnosticList", LogLevel.ERR);
            }
        }

        public ICommand OkCommand
        {
            get;
            set;
        }

        public ICommand ShowDescriptionCommand
        {
            get;
            set;
        }
        public ICommand LoadedCommand
        {
            get;
            set;
        }

        public ICommand ClosingCommand
        {
            get;
            set;
        }
        public ICommand ExportToExcelCommand
        {
            get;
            set;
        }

        public bool Disposed
        {
            get;
            private set;
        }

        #region Functions

        private void InitializeCommands()
        {
            // Raising CloseSignal ends the polling loop at its next check, which can be up to one
            // 500 ms delay later.
            OkCommand = new RelayCommand(() => { this.CloseSignal = true; });

            // Cancelling first wakes the pending Task.Delay so the loop exits promptly; the source
            // is then disposed.
            ClosingCommand = new RelayCommand<CancelEventArgs>(e =>
            {
                processDataCancellationTokenSource.Cancel();
                processDataCancellationTokenSource.Dispose();
            });

            // The second lambda makes the command executable for every row.
            ShowDescriptionCommand = new RelayCommand<object>((object item) => ShowDescription(item), (item) => true);

            ExportToExcelCommand = new RelayCommand(ExportToExcel);
        }

        /// <summary>
        /// Setting the property raises the change every time, even when the value does not change,
        /// unlike the Set-based properties below.
        /// </summary>
        public bool CloseSignal
        {
            get { return closeSignal; }
            set
            {
                this.closeSignal = value; RaisePropertyChanged("CloseSignal");
            }
        }

        public string Title
        {
            get => title;
            // MvvmLight's Set raises PropertyChanged only when the new value differs from the
            // stored one.
            set => Set(() => Title, ref title, value);
        }

        public List<DiagnosticParameter> SlotDiagnosticList
        {
            get => slotDiagnosticList;
            set => Set(() => SlotDiagnosticList, ref slotDiagnosticList, value);
        }

        /// <summary>
        /// The setter raises a change on each assignment, so every polling pass notifies the
        /// binding even if the same collection comes back.
        /// </summary>
        public ObservableCollection<DiagnosticInfo> DiagnosticInfoList
        {
            get
            {
                return diagInfoList;
            }

            set
            {
                diagInfoList = value; RaisePropertyChanged("DiagnosticInfoList");
            }
        }

        /// <summary>
        /// Writes the current rows to an .xlsx file next to the project file. The sheet has a
        /// merged title in row 1, column headings in row 2, and one row per DiagnosticInfo from row
        /// 3. Any exception is logged and the export stops.
        /// </summary>
        private void ExportToExcel()
        {
            try
            {
                string filePath = string.Empty;
                // Export stops here when no parameter list was given to the constructor.
                if (slotDiagnosticList == null)
                {
                    return;
                }

                // The file name comes from the base rack's user name and project path for a base
                // rack or an assembled header; a plain header uses its own.
                if (header.GetType().Equals(typeof(BaseRackViewModel)))
                {
                    filePath = GenerateFileName(((BaseRackViewModel)header).UserName, ((HeaderModel)((BaseRackViewModel)header).BaseRackModel).Project.FilePath);
                }
                else if (header.Header.RequiresHeaderAssembly)
                {
                    filePath = GenerateFileName(header.BaseRack.UserName, header.BaseRack.Project.Project.FilePath);
                }
                else
                {
                    filePath = GenerateFileName(header.UserName, header.Project.Project.FilePath);
                }

                // A file locked by another program makes IsFileAlreadyOpen post an error message,
                // and nothing is written. A missing file counts as not open.
                if (!IsFileAlreadyOpen(filePath))
                {
                    Mouse.OverrideCursor = Cursors.Wait;
                    C1XLBook book = new C1XLBook();
                    XLSheet sheet = book.Sheets[0];
                    // Cells used run from column 1 to 11; row 1 holds the title, which is merged
                    // across those columns below.
                    sheet[1, 1].Value = string.Format(Title);
                    for (int i = 1; i <= 10; i++)
                    {
                        // Columns 1 to 10 get a narrow width; column 11, the description, is four
                        // times wider.
                        sheet.Columns[i].Width = 2000;
                    }
                    sheet.Columns[11].Width = 8000;

                    XLStyle styleStationInfo = new XLStyle(book);
                    styleStationInfo.Font = new XLFont("Arial", 14f, true, false);
                    styleStationInfo.BorderBottom = XLLineStyleEnum.Thin;
                    styleStationInfo.BorderTop = XLLineStyleEnum.Thin;
                    styleStationInfo.BorderLeft = XLLineStyleEnum.Thin;
                    styleStationInfo.BorderRight = XLLineStyleEnum.Thin;
                    styleStationInfo.AlignHorz = XLAlignHorzEnum.Center;
                    // The title style is put on all eleven cells before merging so the merged cell
                    // keeps its borders.
                    for (int columnIndex = 1; columnIndex <= 11; columnIndex++)
                    {
                        sheet[1, columnIndex].Style = styleStationInfo;
                    }

                    XLStyle styleModuleName = new XLStyle(book);
                    styleModuleName.Font = new XLFont("Arial", 10f, false, false);
                    styleModuleName.BorderBottom = XLLineStyleEnum.Thin;
                    styleModuleName.BorderTop = XLLineStyleEnum.Thin;
                    styleModuleName.BorderLeft = XLLineStyleEnum.Thin;
                    styleModuleName.BorderRight = XLLineStyleEnum.Thin;

                    XLStyle styleList = new XLStyle(book);
                    // The heading fill colour is parsed from the named colour "Gray".
                    styleList.BackColor = (Color)ColorConverter.ConvertFromString("Gray");
                    styleList.BorderBottom = XLLineStyleEnum.Medium;
                    styleList.BorderTop = XLLineStyleEnum.Medium;
                    styleList.BorderLeft = XLLineStyleEnum.Medium;
                    styleList.BorderRight = XLLineStyleEnum.Medium;

                    // The range covers row 1, columns 1 to 11.
                    XLCellRange cellRange = new XLCellRange(1, 1, 1, 11);
                    book.Sheets[0].MergedCells.Add(cellRange);

                    sheet[2, 1].Value = Resources.Slot;
                    sheet[2, 2].Value = Resources.Vendor;
                    sheet[2, 3].Value = Resources.ConfiguredModule;
                    sheet[2, 4].Value = Resources.PresentModule;
                    sheet[2, 5].Value = Resources.VersionConfiguredModule;
                    sheet[2, 6].Value = Resources.VersionPresentModule;
                    sheet[2, 7].Value = Resources.HWVersion;
                    sheet[2, 8].Value = Resources.FWVersion;
                    sheet[2, 9].Value = Resources.BackplaneVersion;
                    sheet[2, 10].Value = Resources.Error;
                    sheet[2, 11].Value = Resources.Description;
                    for (int columnIndex = 1; columnIndex <= 11; columnIndex++)
                    {
                        sheet[2, columnIndex].Style = styleList;
                    }

                    // column stays 0, so column + n is simply column n.
                    int row = 3, column = 0;
                    if (DiagnosticInfoList != null)
                    {
                        for (int i = 0; i <= DiagnosticInfoList.Count() - 1; i++)
                        {
                            sheet[row, column + 1].Value = DiagnosticInfoList[i].SlotNo; ;
                            sheet[row, column + 2].Value = DiagnosticInfoList[i].Vendor; ;
                            sheet[row, column + 3].Value = DiagnosticInfoList[i].ConfiguredModule; ;
                            sheet[row, column + 4].Value = DiagnosticInfoList[i].PresentdModule; ;
                            sheet[row, column + 5].Value = DiagnosticInfoList[i].ConfiguredModuleVersion; ;
                            sheet[row, column + 6].Value = DiagnosticInfoList[i].PresentModuleVersion; ;
                            sheet[row, column + 7].Value = DiagnosticInfoList[i].HardwareVersion; ;
                            sheet[row, column + 8].Value = DiagnosticInfoList[i].FirmwareVersion; ;
                            sheet[row, column + 9].Value = DiagnosticInfoList[i].BackplaneBusVersion; ;
                            sheet[row, column + 10].Value = DiagnosticInfoList[i].SlotErrorCode; ;
                            for (int columnIndex = 1; columnIndex <= 10; columnIndex++)
                            {
                                sheet[row, column + columnIndex].Style = styleModuleName;
                            }

                            // Show description
                            if (DiagnosticInfoList[i].SlotNo.Equals("R") || DiagnosticInfoList[i].SlotNo.Equals("P1")
                                                    || DiagnosticInfoList[i].SlotNo.Equals("P2") || DiagnosticInfoList[i].SlotNo.Equals("ADP"))
                            {
                                // No error for the master
                                sheet[row, column + 11].Value = Resources.NoErrorSlot;
                                sheet[row, column + 11].Style = styleModuleName;
                            }
                            else if (DiagnosticInfoList[i].SlotNo.Equals("x"))
                            {
                                sheet[row, column + 11].Value = DiagnosticInfoList[i].Description;
                                sheet[row, column + 11].Style = styleModuleName;
                            }
                            else
                            {
                                // The error texts come from the matching configured I/O module's
                                // list, or from the header's own list when no module matches.
                                IOModule ioModule = FindConfiguredIOModule(DiagnosticInfoList[i]);
                                foreach (ErrorCode err in (ioModule != null ? ioModule.ErrorCodeList : header.Header.ErrorCodeList))
                                {
                                    // The error code string is read as hexadecimal: "1A" becomes
                                    // 26 and matches an ErrorCode whose Value is 26. If several
                                    // entries match, the last one wins; if none does, the
                                    // description cell stays empty. A string that is not hex
                                    // throws FormatException, which ends the whole export.
                                    int errorCode = int.Parse(DiagnosticInfoList[i].SlotErrorCode, NumberStyles.HexNumber);
                                    if (err.Value == errorCode)
                                    {
                                        // Error Code
                                        sheet[row, column + 11].Value = err.Text.ToString();
                                        sheet[row, column + 11].Style = styleModuleName;
                                    }
                                }
                            }

                            // Each row is written whether or not a description was found.
                            row += 1;
                        }
                    }

                    // SaveExcel skips a null path, which happens when the user name or project
                    // path is empty. The success box below is shown only when the file was saved.
                    SaveExcel(book, filePath);

                    Mouse.OverrideCursor = null;
                    if (excelSaved)
                    {
                        // The box is shown through a new CustomDialogService instance, not the
                        // injected customDialogService.
                        new CustomDialogService().ShowMessageBox(Resources.ValuesHaveBeenExportedInExcel, Resources.Info, MIOMessageBoxButtons.OK, false);
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Log(ex, ex.Message, LogLevel.ERR);
            }
        }

        /// <summary>
        /// Builds the export path from a user name and a project path. A path with an extension is
        /// treated as a file and its folder is used; one without is treated as a folder. Example:
        /// user "Rack1" and a project file plant.cfg give plant.cfg's folder plus
        /// Rack1_SlotDiag.xlsx. Returns null when either input is null or empty.
        /// </summary>
        private string GenerateFileName(string HeaderUserName, string path)
        {
            try
            {
                if (string.IsNullOrEmpty(HeaderUserName) || string.IsNullOrEmpty(path))
                {
                    return null;
                }
                string ext = Path.GetExtension(path);
                string newPath = string.Empty;

                if (string.IsNullOrEmpty(ext))
                {
                    newPath = Path.Combine(path, HeaderUserName + "_SlotDiag.xlsx");
                }
                else
                {
                    newPath = Path.GetDirectoryName(path);
                    newPath = Path.Combine(newPath, HeaderUserName + "_SlotDiag.xlsx");
                }

                return newPath;
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Tests for a lock by opening the file with FileShare.None, which fails with IOException
        /// while another process has it open. File.Exists returns false for a null or missing path,
        /// so those count as not open.
        /// </summary>
        private bool IsFileAlreadyOpen(string fileName)
        {
            FileStream stream = null;
            if (File.Exists(fileName))
            {
                try
                {
                    stream = File.Open(fileName, FileMode.Open, FileAccess.Read, FileShare.None);
                    //file is not locked
                    return false;
                }
                catch (IOException ex)
                {
                    messageRepository.AddNewMessage(ex.Message, MessageTypes.Error);
                    return true;
                }
                finally
                {
                    // The test stream is closed right away so the check itself does not hold the
                    // file.
                    if (stream != null)
                    {
                        stream.Dispose();
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the first configured I/O module whose OrderingCode and VersionInfo both equal
        /// the row's configured module and version, or null when none matches. For base racks and
        /// assembled headers the modules come from the base rack model.
        /// </summary>
        private IOModule FindConfiguredIOModule(DiagnosticInfo info)
        {
            if (header.GetType().Equals(typeof(BaseRackViewModel)))
            {
                foreach (IOModule h in ((Header)((BaseRackViewModel)header).BaseRackModel.BaseRack).IOModules)
                {
                    if (h.OrderingCode == info.ConfiguredModule && h.VersionInfo == info.ConfiguredModuleVersion)
                    {
                        return h;
                    }
                }
            }
            else if (header.Header.RequiresHeaderAssembly)
            {
                foreach (IOModule h in ((Header)header.BaseRack.BaseRackModel.BaseRack).IOModules)
                {
                    if (h.OrderingCode == info.ConfiguredModule && h.VersionInfo == info.ConfiguredModuleVersion)
                    {
                        return h;
                    }
                }
            }
            else
            {
                foreach (IOModule h in header.Header.Header.IOModules)
                {
                    if (h.OrderingCode == info.ConfiguredModule && h.VersionInfo == info.ConfiguredModuleVersion)
                    {
                        return h;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// excelSaved is reset first so a success from an earlier export cannot show the box for
        /// this one. A null or empty path returns without saving and without any message.
        /// </summary>
        private void SaveExcel(C1XLBook book, string filePath)
        {
            excelSaved = false;
            if (string.IsNullOrEmpty(filePath))
            {
                return;
            }

            try
            {
                // On success an info message with the path is posted. An access error posts the
                // system message, and any other error posts a general save error.
                book.Save(filePath);
                excelSaved = true;
                messageRepository.AddNewMessage(string.Format(Resources.DataExportedToExcelAndSaved, filePath), MessageTypes.Info);
            }
            catch (UnauthorizedAccessException ex)
            {
                messageRepository.AddNewMessage(ex.Message, MessageTypes.Error);
            }
            catch (Exception)
            {
                messageRepository.AddNewMessage(Resources.ErrorOccuredWhileSavingFile, MessageTypes.Error);
            }
        }

        /// <summary>
        /// Opens a description dialog for the selected row. Slots "0", "H1" and "H2" use the
        /// header's error codes (the primary header's for a base rack). "x" uses the row's own
        /// text, and "R", "P1", "P2" and "ADP" get the no-error text. Any other slot looks up the
        /// matching configured module; if no module matches, no dialog opens.
        /// </summary>
        private void ShowDescription(Object obj)
        {
            // The command parameter is expected to be the row bound in the view.
            DiagnosticInfo diagnosticInfo = (DiagnosticInfo)obj;
            if (diagnosticInfo.SlotNo == "0" || diagnosticInfo.SlotNo == "H1" || diagnosticInfo.SlotNo == "H2")
            {
                if (header.GetType().Equals(typeof(BaseRackViewModel)))
                {
                    // Each dialog is shown and then closed through the injected dialog service.
                    ShowDescriptionViewModel showDescViewModel = new ShowDescriptionViewModel(diagnosticInfo.SlotErrorCode, ((ModuleModel)((BaseRackViewModel)header).PrimaryHeader.Header).ErrorCodeList);
                    customDialogService.ShowDialog(typeof(ShowDescriptionView), new object[] { showDescViewModel });
                    customDialogService.CloseDialog();
                    showDescViewModel = null;
                }
                else
                {
                    ShowDescriptionViewModel showDescViewModel = new ShowDescriptionViewModel(diagnosticInfo.SlotErrorCode, header.Header.ErrorCodeList);
                    customDialogService.ShowDialog(typeof(ShowDescriptionView), new object[] { showDescViewModel });
                    customDialogService.CloseDialog();
                    showDescViewModel = null;
                }
            }
            else if (diagnosticInfo.SlotNo == "x")
            {
                ShowDescriptionViewModel showDescViewModel = new ShowDescriptionViewModel(diagnosticInfo.Description);
                customDialogService.ShowDialog(typeof(ShowDescriptionView), new object[] { showDescViewModel });
                customDialogService.CloseDialog();
                showDescViewModel = null;
            }
            else if (diagnosticInfo.SlotNo == "R" || diagnosticInfo.SlotNo == "P1" || diagnosticInfo.SlotNo == "P2" || diagnosticInfo.SlotNo == "ADP")
            {
                // No error for the master
                ShowDescriptionViewModel showDescViewModel = new ShowDescriptionViewModel(Resources.NoErrorSlot);
                customDialogService.ShowDialog(typeof(ShowDescriptionView), new object[] { showDescViewModel });
                customDialogService.CloseDialog();
                showDescViewModel = null;
            }
            else
            {
                if (header.GetType().Equals(typeof(BaseRackViewModel)))
                {
                    // The loop stops at the first module matching both ordering code and version,
                    // so only one dialog opens per click.
                    foreach (IOModule h in ((Header)((BaseRackViewModel)header).BaseRackModel.BaseRack).IOModules)
                    {
                        if (h.OrderingCode == diagnosticInfo.ConfiguredModule && h.VersionInfo == diagnosticInfo.ConfiguredModuleVersion)
                        {
                            // Error Code
                            ShowDescriptionViewModel showDescViewModel = new ShowDescriptionViewModel(diagnosticInfo.SlotErrorCode, h.ErrorCodeList);
                            customDialogService.ShowDialog(typeof(ShowDescriptionView), new object[] { showDescViewModel });
                            customDialogService.CloseDialog();
                            showDescViewModel = null;
                            break;
                        }
                    }
                }
                else if (header.Header.RequiresHeaderAssembly)
                {
                    foreach (IOModule h in ((Header)header.BaseRack.BaseRackModel.BaseRack).IOModules)
                    {
                        if (h.OrderingCode == diagnosticInfo.ConfiguredModule && h.VersionInfo == diagnosticInfo.ConfiguredModuleVersion)
                        {
                            // Error Code
                            ShowDescriptionViewModel showDescViewModel = new ShowDescriptionViewModel(diagnosticInfo.SlotErrorCode, h.ErrorCodeList);
                            customDialogService.ShowDialog(typeof(ShowDescriptionView), new object[] { showDescViewModel });
                            customDialogService.CloseDialog();
                            showDescViewModel = null;
                            break;
                        }
                    }
                }
                else
                {
                    foreach (IOModule h in header.Header.Header.IOModules)
                    {
                        if (h.OrderingCode == diagnosticInfo.ConfiguredModule && h.VersionInfo == diagnosticInfo.ConfiguredModuleVersion)
                        {
                            // Error Code
                            ShowDescriptionViewModel showDescViewModel = new ShowDescriptionViewModel(diagnosticInfo.SlotErrorCode, h.ErrorCodeList);
                            customDialogService.ShowDialog(typeof(ShowDescriptionView), new object[] { showDescViewModel });
                            customDialogService.CloseDialog();
                            showDescViewModel = null;
                            break;
                        }
                    }
                }
            }
        }
        #endregion

        #region Function


        /// <summary>
        /// Pads a shorter array with trailing zero bytes to four before conversion: {0x01, 0x02}
        /// becomes {1, 2, 0, 0}, which is 513 in little-endian byte order. For four or more bytes
        /// only the first four are read. BitConverter uses the machine's byte order.
        /// </summary>
        public static int ByteArrayToInt(byte[] ba)
        {
            if (ba != null && ba.Length < 4)
            {
                byte[] destination = new byte[4];
                ba.CopyTo(destination, 0);
                return BitConverter.ToInt32(destination, 0);
            }

            return BitConverter.ToInt32(ba, 0);
        }
        private static string VersionJoiner(int a, int b, int c, int d)
        {
            return d.ToString() + "." + c.ToString() + "." + b.ToString() + "." + a.ToString();

        }

        private static string VersionJoiner(int a, int b)
        {
            return b.ToString() + "." + a.ToString();
        }
        #endregion

        #region IDisposable Members
        /// <summary>
        /// SuppressFinalize tells the runtime that no finalizer work remains once cleanup has run
        /// here.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Raising CloseSignal and cancelling the source stop the polling loop. Disposed is set
        /// even when the cleanup was skipped.
        /// </summary>
        private void Dispose(bool disposing)
        {
            // If you need thread safety, use a lock around these  
            // operations, as well as in your methods that use the resource. 
            if (!Disposed)
            {
                if (disposing)
                {
                    CloseSignal = true;
                    processDataCancellationTokenSource?.Cancel();
                    processDataCancellationTokenSource?.Dispose();
                }
            }
            Disposed = true;
        }
        #endregion
    }
}
