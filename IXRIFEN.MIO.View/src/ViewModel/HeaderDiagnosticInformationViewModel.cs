/*
 * Polls a connected header's diagnostic memory area about twice a second and decodes it into a
 * grid of diagnostic parameters. The grid can be exported to an Excel workbook. When the view
 * raises LoadedCommand, a loop reads the memory type chosen by the selected tab, slices each read
 * by parameter offset and size, and turns it into display text, including per-bit values. The loop
 * stops when ClosingCommand or Dispose cancels its source, when CloseSignal is set, or when the
 * header goes offline. An "OnlineModeDeactivated" message or a failed read marks the header, its
 * base rack and the first sub-module group offline.
 */
using C1.WPF.Excel;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using IXRIFEN.MIO.DataControl;
using IXRIFEN.MIO.DataControl.Models;
using IXRIFEN.MIO.DataControl.Repositories;
using IXRIFEN.MIO.DataControl.Services;
using IXRIFEN.MIO.DataControlLogic.Models;
using IXRIFEN.MIO.Infrastructure;
using IXRIFEN.MIO.View.Services;
using IXRIFEN.MIO.View.TreeView;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace IXRIFEN.MIO.View.ViewModel
{
    /// <summary>
    /// Holds the dialog state shared by the polling loop, the decoder and the export: one header
    /// view model, one parameter list whose Value fields are rewritten in place on each cycle, and
    /// one cancellation source per loop run.
    /// </summary>
    public class HeaderDiagnosticInformationViewModel : ViewModelBase, IDisposable
    {
        #region Fields

        private string title;
        /// <summary>
        /// A new list made in the constructor, but its items are the caller's objects, so decoded
        /// values also show through the caller's references. It stays null when the constructor
        /// receives null, and export then returns at once.
        /// </summary>
        private List<DiagnosticParameter> headerDiagnosticList;
        private HeaderViewModel header;
        /// <summary>
        /// Visibility of the second tab, taken from the constructor argument, which defaults to
        /// Hidden.
        /// </summary>
        private Visibility isVisibleH2;
        /// <summary>
        /// Read at the start of each polling cycle: 0 selects the first tab and its memory type,
        /// and any other value selects the second.
        /// </summary>
        private int selectedTabIndex;
        /// <summary>
        /// Stop flag for the polling loop, set by OkCommand, Dispose and the offline handler.
        /// </summary>
        private bool closeSignal;
        private ProjectOrganiserViewModel projectOrganiserViewModel;
        private readonly IOnlineOperationsService onlineOperationsService;
        /// <summary>
        /// Created anew by each BuildHeaderDiagnosticList run. Cancelling it makes the pending 500
        /// ms delay throw TaskCanceledException, which ends the loop without logging.
        /// </summary>
        private CancellationTokenSource processDataCancellationTokenSource;
        private CancellationToken processDataCancellationToken;
        internal ILogger logger;
        private ILogMessageRepository messageRepository;
        /// <summary>
        /// Memory layout entries of the header, or of the base rack's primary header, searched by
        /// name for the diagnostic area.
        /// </summary>
        private List<DeviceMemoryTypeModel> deviceMemoryInfo;
        private string tabName_H1;
        private string tabName_H2;

        #endregion

        #region Constructor

        /// <summary>
        /// Copies the parameter list, sets the title and tab names, and subscribes to the offline
        /// message. Polling does not start here; it starts only when LoadedCommand runs.
        /// </summary>
        public HeaderDiagnosticInformationViewModel(
            List<DiagnosticParameter> headerDiagnosticList,
            IMessageDialogService messageDialogService,
            IOnlineOperationsService onlineOperationsService,
            HeaderViewModel header,
            ILogger logger,
            ILogMessageRepository messageRepository,
            Visibility visibility = Visibility.Hidden)
        {
            this.header = header;
            isVisibleH2 = visibility;
            // Commands are created before the fields below are set. ClosingCommand touches the
            // cancellation source only when it actually runs.
            InitializeCommands();
            if (headerDiagnosticList != null)
            {
                this.headerDiagnosticList = new List<DiagnosticParameter>(headerDiagnosticList);
            }

            this.logger = logger;
            this.messageRepository = messageRepository;
            this.onlineOperationsService = onlineOperationsService;

            // Must follow the logger assignment, because its catch block logs through that logger.
            SettingHeaderTitleAndTabName();
            
            // Only string messages sent with the token "OnlineModeDeactivated" reach the handler,
            // and the message text itself is ignored.
            MessengerInstance.Register<string>(this, "OnlineModeDeactivated", m => OnOnlineModeDeactivated(m));
            // The loop is awaited inside the command's async lambda. The command returns once the
            // first read is pending, and polling continues after each await on the context that
            // invoked it.
            LoadedCommand = new GalaSoft.MvvmLight.Command.RelayCommand<RoutedEventArgs>(
               async (r) =>
               {
                   await OnLoaded(r);
               });
        }

        /// <summary>
        /// A base rack takes its title and tab layout from its primary header; any other header
        /// uses itself. A header that requires header assembly gets two tabs, H1 and H2. Any other
        /// header gets one tab with the localized header name, and TabName_H2 stays null.
        /// </summary>
        private void SettingHeaderTitleAndTabName()
        {
            try
            {
                HeaderViewModel headerViewModel = null;
                // Exact type comparison: only an instance of BaseRackViewModel itself takes this
                // branch.
                if (header.GetType().Equals(typeof(BaseRackViewModel)))
                {
                    headerViewModel = ((BaseRackViewModel)header).PrimaryHeader;
                    Title = String.Format(Properties.Resources.HeaderDiagnosticInformation, ((BaseRackViewModel)header).PrimaryHeader.UserName);
                }
                else
                {
                    headerViewModel = header;
                    Title = String.Format(Properties.Resources.HeaderDiagnosticInformation, header.UserName);
                }

                if (headerViewModel.Header.RequiresHeaderAssembly)
                {
                    TabName_H1 = "H1";
                    TabName_H2 = "H2";
                }
                else
                {
                    TabName_H1 = Properties.Resources.Header;
                }
            }
            catch (Exception ex)
            {
                // Failures here are only logged, and Title and the tab names may then stay unset.
                logger.Log(ex, ex.Message, LogLevel.Error);
            }
        }

        /// <summary>
        /// Marks the header and the related rack and sub-modules offline, blanks the grid, then
        /// raises CloseSignal.
        /// </summary>
        private void OnOnlineModeDeactivated(string m)
        {
            try
            {
                if (header.GetType().Equals(typeof(HeaderViewModel)))
                {
                    // An assembled header belongs to a base rack. The rack, every sub-module of
                    // its first group and every USB-connected header in that group are reset, and
                    // each header in the group gets the Offline status.
                    if (header.Header.RequiresHeaderAssembly)
                    {
                        header.BaseRack.IsOnline = false;
                        // Only group 0 is touched here; sub-modules in other groups keep their
                        // state.
                        header.BaseRack.SubModulesGroups[0].SubModules.ToList().ForEach(s => s.IsOnline = false);
                        header.BaseRack.SubModulesGroups[0].SubModules.Where(x => (x.GetType().Equals(typeof(HeaderViewModel))) && ((HeaderViewModel)x).IsConnectedToUsb).ToList().ForEach(x => ((HeaderViewModel)x).IsConnectedToUsb = false);
                        header.BaseRack.SubModulesGroups[0].SubModules.Where(x => (x.GetType().Equals(typeof(HeaderViewModel)))).ToList().ForEach(h => ((HeaderViewModel)h).HeaderStatus = HeaderStatus.Offline);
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
                    ((BaseRackViewModel)header).SubModulesGroups[0].SubModules.Where(x => (x.GetType().Equals(typeof(HeaderViewModel))) && ((HeaderViewModel)x).IsConnectedToUsb).ToList().ForEach(x => ((HeaderViewModel)x).IsConnectedToUsb = false);
                }

                // Set after the rack-level flags. The polling loop checks this flag before each
                // cycle and again before decoding.
                header.IsOnline = false;
                // Blanks every value and bit value so the grid no longer shows the last reading.
                ClearOnlineValuesInGrid();
            }
            catch (Exception ex)
            {
                logger.Log(ex, ex.Message, LogLevel.Error);
            }
            finally
            {
                // Runs in finally, so the close signal is raised even when the reset above throws.
                // The property is set from a thread-pool task, not from the handler's thread.
                Task.Factory.StartNew(() => CloseSignal = true);
            }
        }

        /// <summary>
        /// Announces the dialog with the "DiagnosticDialogOpened" message, then awaits the polling
        /// loop, which returns only when polling ends.
        /// </summary>
        private async Task OnLoaded(RoutedEventArgs obj)
        {
            MessengerInstance.Send<string>("DiagnosticDialogOpened", "DiagnosticDialogOpened");
            await BuildHeaderDiagnosticList();
        }

        /// <summary>
        /// Each cycle reads the diagnostic area from offset 0 for its full MaxSize, decodes it if
        /// the header is still online, then waits 500 ms. When no memory entry matches the name,
        /// the byte array stays empty, decoding returns at once and the loop only waits.
        /// </summary>
        private async Task BuildHeaderDiagnosticList()
        {
            processDataCancellationTokenSource = new CancellationTokenSource();
            processDataCancellationToken = processDataCancellationTokenSource.Token;
            // For a base rack, the memory layout comes from its primary header model.
            deviceMemoryInfo = header.GetType().Equals(typeof(BaseRackViewModel)) ? ((BaseRackViewModel)header).BaseRackModel.PrimaryHeader.DeviceMemoryInfo : header.DeviceMemoryInfo;
            byte[] headerDiagnosticBytes = new byte[] { };
            // Case-insensitive name match. A null memory list or no match leaves headerDiagnostic
            // null.
            DeviceMemoryTypeModel headerDiagnostic = deviceMemoryInfo?.FirstOrDefault(o => o.Name.ToLower().Equals("Header Diagnostic Information".ToLower()));
            try
            {
                // CloseSignal and IsOnline are checked only here, once per cycle. Cancellation
                // also interrupts the pending delay.
                while (!processDataCancellationToken.IsCancellationRequested && !CloseSignal && header.IsOnline)
                {
                    // The tab is read every cycle, so a tab switch changes the memory type on the
                    // next read. H1 reads the READ_WRITE area and H2 the READ_OR_WRITE area.
                    if (SelectedTabIndex == 0)//H1
                    {
                        if (headerDiagnostic != null)
                            headerDiagnosticBytes = await onlineOperationsService.ReadMemoryServiceAsync(MemoryType.READ_WRITE, 0, (short)headerDiagnostic.MaxSize);
                        // Rechecked after the await, since the header may have gone offline while
                        // the read was pending.
                        if (header.IsOnline)
                            ProcessChannelData(headerDiagnosticBytes, MemoryType.READ_WRITE);
                        await Task.Delay(500, processDataCancellationToken);
                    }
                    else//H2
                    {
                        if (headerDiagnostic != null)
                            headerDiagnosticBytes = await onlineOperationsService.ReadMemoryServiceAsync(MemoryType.READ_OR_WRITE, 0, (short)headerDiagnostic.MaxSize);
                        if (header.IsOnline)
                            ProcessChannelData(headerDiagnosticBytes, MemoryType.READ_OR_WRITE);
                        await Task.Delay(500, processDataCancellationToken);
                    }
                }
            }
            catch (Exception ex)
            {
                // Cancellation by ClosingCommand or Dispose ends the loop silently, skipping the
                // offline handling below. Only the exact TaskCanceledException type is matched.
                if (ex.GetType() == typeof(TaskCanceledException))
                    return;
                // Any other failure, from the read or from decoding, is handled as a lost
                // connection. The header and its rack are marked offline as in
                // OnOnlineModeDeactivated, but here sub-module HeaderStatus is left as it is.
                logger.Log(ex, ex.Message, LogLevel.Error);

                if (header.GetType().Equals(typeof(HeaderViewModel)))
                {
                    if (header.Header.RequiresHeaderAssembly)
                    {
                        header.BaseRack.IsOnline = false;
                        header.BaseRack.SubModulesGroups[0].SubModules.ToList().ForEach(s => s.IsOnline = false);
                        header.BaseRack.SubModulesGroups[0].SubModules.Where(x => (x.GetType().Equals(typeof(HeaderViewModel))) && ((HeaderViewModel)x).IsConnectedToUsb).ToList().ForEach(x => ((HeaderViewModel)x).IsConnectedToUsb = false);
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
                    ((BaseRackViewModel)header).SubModulesGroups[0].SubModules.Where(x => (x.GetType().Equals(typeof(HeaderViewModel))) && ((HeaderViewModel)x).IsConnectedToUsb).ToList().ForEach(x => ((HeaderViewModel)x).IsConnectedToUsb = false);
                }

                header.IsOnline = false;

                // The loop has already exited at this point, so cancelling only marks this run's
                // source as cancelled. The error text then goes to the message repository.
                processDataCancellationTokenSource?.Cancel();
                messageRepository.AddNewMessage(ex.Message, MessageTypes.Error);

            }
        }

        /// <summary>
        /// Decodes one memory read into the parameter list in place, and null or empty input leaves
        /// the previous values showing. Otherwise every value is blanked first, and each parameter
        /// takes Size bytes from DiagOffset and is decoded by DataType. A type that matches no
        /// branch keeps the blank value.
        /// </summary>
        private void ProcessChannelData(byte[] headerDiagnosticBytes, MemoryType memoryType)
        {
            if (headerDiagnosticBytes == null || headerDiagnosticBytes.Length == 0)
            {
                return;
            }

            try
            {
                ClearOnlineValuesInGrid();
                foreach (var diag in HeaderDiagnosticList)
                {
                    // Skip and Take clip rather than throw, so a parameter reaching past the end
                    // of the read gets fewer bytes, or none. For example, DiagOffset 10 and Size 4
                    // on a 12-byte read give two bytes.
                    var values = headerDiagnosticBytes.Skip(diag.DiagOffset).Take(diag.Size).ToArray();
                    // The CUSTOM codes are matched case-sensitively. The standard types below are
                    // compared, ignoring case, against the enum member names.
                    if (diag.DataType == "CUSTOM1")
                    {
                        //Take 1st parameter value, i.e Major Rev
                        var param2 = values.Skip(0).Take(1).ToArray();
                        // Each byte is converted on its own, so bytes 0 to 3 become the four parts
                        // in order.
                        var major_Rev = Decompiler.ByteArrayToInt(param2);

                        //Take 2nd parameter value, i.e Minor Rev
                        var param3 = values.Skip(1).Take(1).ToArray();
                        var minor_Rev = Decompiler.ByteArrayToInt(param3);

                        //Take 3rd parameter value, i.e Middle Rev
                        var param4 = values.Skip(2).Take(1).ToArray();
                        var middle_Rev = Decompiler.ByteArrayToInt(param4);

                        //Take 4th parameter value, i.e MCU Version
                        var param5 = values.Skip(3).Take(1).ToArray();
                        var mcu_Version = Decompiler.ByteArrayToInt(param5);

                        diag.Value = Decompiler.VersionJoiner(major_Rev, minor_Rev, middle_Rev, mcu_Version);
                    }

                    else if (diag.DataType == "CUSTOM2")
                    {
                        // Same four-byte split as CUSTOM1, passed on as four octets in byte order.
                        var param2 = values.Skip(0).Take(1).ToArray();
                        var octet1 = Decompiler.ByteArrayToInt(param2);

                        var param3 = values.Skip(1).Take(1).ToArray();
                        var octet2 = Decompiler.ByteArrayToInt(param3);

                        var param4 = values.Skip(2).Take(1).ToArray();
                        var octet3 = Decompiler.ByteArrayToInt(param4);

                        var param5 = values.Skip(3).Take(1).ToArray();
                        var octet4 = Decompiler.ByteArrayToInt(param5);

                        diag.Value = Decompiler.IPAddressJoiner(octet1, octet2, octet3, octet4);
                    }
                    else if (diag.DataType == "CUSTOM3")
                    {
                        // Builds one character per DiagBits entry, taking bits from the first
                        // byte's least significant bit upward, then reverses the string so the
                        // lowest bit is rightmost. For example, byte 0x06 with three bits gives
                        // "011" before reversal and "110" after. More DiagBits than available bits
                        // makes the BitArray index throw.
                        var bitdata = new BitArray(values);
                        diag.Value = string.Empty;
                        for (int i = 0; i < diag.DiagBits.Length; i++)
                        {
                            // bool.ToString yields "True" or "False", so exactly one branch
                            // applies to each bit.
                            if (bitdata[i].ToString() == "True")
                            {
                                diag.Value = diag.Value + "1";
                            }
                            else if (bitdata[i].ToString() == "False")
                            {
                                diag.Value = diag.Value + "0";
                            }
                        }
                        diag.Value = new string(diag.Value.Reverse().ToArray());
                    }
                    else if (diag.DataType == "CUSTOM4")
                    {
                        // Hex pairs joined by hyphens in memory order. For example, bytes 0x0A and
                        // 0xFF give "0A-FF".
                        diag.Value = BitConverter.ToString(values);
                    }
                    else if (diag.DataType == "CUSTOM5")
                    {
                        string hexText = null;
                        // A zero-filled four-byte buffer, so a one- or two-byte value can be read
                        // as a 32-bit integer with the high bytes left at zero.
                        byte[] paddedBytes = new byte[4];
                        int k = 0;
                        try
                        {
                            // If values holds more than four bytes, writing paddedBytes[4] throws, the
                            // empty catch below swallows it, and the value is shown with whatever
                            // hex was built before, or with none.
                            foreach (var i in values)
                            {
                                paddedBytes[k] = values[k];
                                k++;
                            }
                            // BitConverter uses machine byte order, which is little-endian on
                            // common Windows hardware. So bytes 0x34 0x12 with Size 2 give 0x1234
                            // and then "16# 1234". The width is a minimum: X2 pads to two digits,
                            // but a longer value prints in full.
                            if (diag.Size == 4)
                            {
                                int num = BitConverter.ToInt32(paddedBytes, 0);
                                hexText = num.ToString("X8");
                            }
                            else if (diag.Size == 2)
                            {
                                int num = BitConverter.ToInt32(paddedBytes, 0);
                                hexText = num.ToString("X4");
                            }
                            else
                            {
                                int num = BitConverter.ToInt32(paddedBytes, 0);
                                hexText = num.ToString("X2");
                            }
                        }
                        catch (Exception)
                        {
                        }
                        // The "16# " prefix is added even when formatting failed and hexText is
                        // still null, so the cell then shows only the prefix.
                        diag.Value = "16# " + hexText;
                    }
                    else if (diag.DataType.ToLower() == ChannelAndParameterDataType.INT_16.ToString().ToLower())
                    {
                        // Read from index 0 in machine byte order. A slice shorter than the type's
                        // width makes BitConverter throw, and polling then ends through the loop's
                        // error handling.
                        diag.Value = BitConverter.ToInt16(values, 0).ToString();
                    }
                    else if (diag.DataType.ToLower() == ChannelAndParameterDataType.INT_32.ToString().ToLower())
                    {
                        diag.Value = BitConverter.ToInt32(values, 0).ToString();
                    }
                    else if (diag.DataType.ToLower() == ChannelAndParameterDataType.UINT_16.ToString().ToLower())
                    {
                        diag.Value = BitConverter.ToUInt16(values, 0).ToString();
                    }
                    else if (diag.DataType.ToLower() == ChannelAndParameterDataType.UINT_32.ToString().ToLower())
                    {
                        diag.Value = BitConverter.ToUInt32(values, 0).ToString();
                    }
                    else if (diag.DataType.ToLower() == ChannelAndParameterDataType.USINT_8.ToString().ToLower())
                    {
                        // Only the first byte is used, and an empty slice throws.
                        diag.Value = Convert.ToInt32(values[0]).ToString();
                    }
                    else if (diag.DataType.ToLower() == ChannelAndParameterDataType.STRING.ToString().ToLower())
                    {
                        // Decoded as UTF-8 with every NUL character removed, not only trailing
                        // ones, so a zero-padded field shows just its text.
                        string text = System.Text.Encoding.UTF8.GetString(values);
                        diag.Value = text.Replace("\0", string.Empty);
                    }
                    // Apart from the branch above, parameters flagged as bit-splittable also get a
                    // "True" or "False" per DiagBits entry. This uses the same bit order as
                    // CUSTOM3, starting at bit 0 of the first byte. CUSTOM1 and CUSTOM2 never get
                    // bit values.
                    if (diag.DataType != "CUSTOM1" && diag.DataType != "CUSTOM2" && Convert.ToBoolean(diag.BitSplitableDignostic))
                    {
                        var bitdata = new BitArray(values);
                        for (int i = 0; i < diag.DiagBits.Length; i++)
                        {
                            diag.DiagBits[i].Value = bitdata[i].ToString();
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Rethrows unchanged, so the polling loop's catch decides how the failure is
                // handled.
                throw;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// To export data present in grid to excel
        /// </summary>
        private void ExportToExcel()
        {
            try
            {
                string fileName = string.Empty;
                // Nothing is exported when no parameter list was given.
                if (headerDiagnosticList == null)
                {
                    return;
                }
                // The file goes beside the project file. A base rack uses its own name and
                // project, and an assembled header uses its parent base rack's name and project.
                // Any other header uses its own name and project.
                if(header.GetType().Equals(typeof(BaseRackViewModel)))
                {
                    fileName = GenerateFileName(((BaseRackViewModel)header).UserName, ((BaseRackViewModel)header).BaseRackModel.Project.FilePath);
                }
                else if (header.Header.RequiresHeaderAssembly)
                {
                    fileName = GenerateFileName(header.BaseRack.UserName, header.BaseRack.Project.Project.FilePath);
                }
                else
                {
                    fileName = GenerateFileName(header.UserName, header.Project.Project.FilePath);
                }

                // A file locked by another program is not overwritten, and IsFileAlreadyOpen has
                // already posted the error. A file that doesn't exist yet passes this check.
                if (!IsFileAlreadyOpen(fileName))
                {
                    // Wait cursor during the build. SaveExcel clears it before showing its dialog,
                    // and it is cleared again after the save.
                    Mouse.OverrideCursor = Cursors.Wait;
                    C1XLBook book = new C1XLBook();
                    XLSheet sheet = book.Sheets[0];
                    // Row 1 holds the title, merged across columns 1 to 3 below. Row 2 holds the
                    // column heads, and data starts at row 3.
                    sheet[1, 1].Value = string.Format(Title);
                    sheet.Columns[1].Width = 5000;
                    sheet.Columns[2].Width = 3000;
                    sheet.Columns[3].Width = 5000;
                    XLStyle titlestyle = new XLStyle(book);
                    titlestyle.Font = new XLFont("Arial", 14, true, false);
                    titlestyle.BorderBottom = XLLineStyleEnum.Thin;
                    titlestyle.BorderTop = XLLineStyleEnum.Thin;
                    titlestyle.BorderLeft = XLLineStyleEnum.Thin;
                    titlestyle.BorderRight = XLLineStyleEnum.Thin;
                    titlestyle.AlignHorz = XLAlignHorzEnum.Center;
                    sheet[1, 1].Style = titlestyle;
                    sheet[1, 2].Style = titlestyle;
                    sheet[1, 3].Style = titlestyle;
                    XLStyle nonheaderstyle = new XLStyle(book);
                    nonheaderstyle.Font = new XLFont("Arial", 10, false, false);
                    nonheaderstyle.BorderBottom = XLLineStyleEnum.Thin;
                    nonheaderstyle.BorderTop = XLLineStyleEnum.Thin;
                    nonheaderstyle.BorderLeft = XLLineStyleEnum.Thin;
                    nonheaderstyle.BorderRight = XLLineStyleEnum.Thin;
                    XLStyle headerstyle = new XLStyle(book);
                    headerstyle.BackColor = (Color)ColorConverter.ConvertFromString("Gray");
                    headerstyle.BorderBottom = XLLineStyleEnum.Medium;
                    headerstyle.BorderTop = XLLineStyleEnum.Medium;
                    headerstyle.BorderLeft = XLLineStyleEnum.Medium;
                    headerstyle.BorderRight = XLLineStyleEnum.Medium;
                    XLStyle nonheaderstyle1 = new XLStyle(book);
                    nonheaderstyle1.BackColor = (Color)ColorConverter.ConvertFromString("LightGray");
                    nonheaderstyle1.BorderBottom = XLLineStyleEnum.Medium;
                    nonheaderstyle1.BorderTop = XLLineStyleEnum.Medium;
                    nonheaderstyle1.BorderLeft = XLLineStyleEnum.Medium;
                    nonheaderstyle1.BorderRight = XLLineStyleEnum.Medium;
                    XLCellRange cpmergecell;
                    // Merges row 1, columns 1 through 3, into a single title cell.
                    cpmergecell = new XLCellRange(1, 1, 1, 3);
                    book.Sheets[0].MergedCells.Add(cpmergecell);
                    sheet[2, 1].Value = Properties.Resources.Diagnostics;
                    sheet[2, 1].Style = headerstyle;
                    sheet[2, 2].Value = Properties.Resources.Value;
                    sheet[2, 2].Style = headerstyle;
                    sheet[2, 3].Value = Properties.Resources.Description;
                    sheet[2, 3].Style = headerstyle;
                    // j is the next free row and l is a fixed column offset of 0, so columns 1 to
                    // 3 hold name, value and description.
                    int j = 3;
                    int l = 0;

                    for (int i = 0; i <= headerDiagnosticList.Count - 1; i++)
                    {
                        // Each parameter fills one light-gray row, followed by one plain row per
                        // bit. For example, with two parameters where the first has three bits,
                        // row 3 is the first parameter, rows 4 to 6 its bits, and row 7 the second
                        // parameter.
                        sheet[j, l + 1].Value = headerDiagnosticList[i].Name.text;
                        sheet[j, l + 1].Style = nonheaderstyle1;
                        sheet[j, l + 2].Value = headerDiagnosticList[i].Value;
                        sheet[j, l + 2].Style = nonheaderstyle1;
                        sheet[j, l + 3].Value = headerDiagnosticList[i].Description.text;
                        sheet[j, l + 3].Style = nonheaderstyle1;
                        j = j + 1;
                        // A null DiagBits makes this comparison false, so the bit rows are
                        // skipped.
                        if (headerDiagnosticList[i].DiagBits?.Count() > 0)
                        {
                            for (int k = 0; k <= headerDiagnosticList[i].DiagBits.Count() - 1; k++)
                            {

                                sheet[j, l + 1].Value = headerDiagnosticList[i].DiagBits[k].Name.text;
                                sheet[j, l + 1].Style = nonheaderstyle;
                                sheet[j, l + 2].Value = headerDiagnosticList[i].DiagBits[k].Value;
                                sheet[j, l + 2].Style = nonheaderstyle;
                                sheet[j, l + 3].Value = headerDiagnosticList[i].DiagBits[k].Description.text;
                                sheet[j, l + 3].Style = nonheaderstyle;
                                j = j + 1;
                            }
                        }
                    }
                    // Writes whatever the grid holds at that moment, including blank text after
                    // the header went offline.
                    SaveExcel(book, fileName);
                    Mouse.OverrideCursor = null;
                }
            }
            catch (Exception ex)
            {
                logger.Log(ex, ex.Message, LogLevel.Error);
            }
        }

        /// <summary>
        /// Builds "&lt;name&gt;_HeaderDiag.xlsx" in the project's folder. A path with an extension
        /// is treated as the project file and replaced by its directory; a path without one is used
        /// as the directory itself. For example, path "Projects/plant.prj" and name "Rack1" give
        /// "Projects/Rack1_HeaderDiag.xlsx".
        /// </summary>
        private string GenerateFileName(string headerUserName, string path)
        {
            try
            {
                // A null return makes SaveExcel skip the save silently, and no success dialog is
                // shown.
                if (string.IsNullOrEmpty(headerUserName) || string.IsNullOrEmpty(path))
                {
                    return null;
                }
                string ext = Path.GetExtension(path);
                string fileName = String.Empty;
                if (string.IsNullOrEmpty(ext))
                {
                    fileName = Path.Combine(path, headerUserName + "_HeaderDiag.xlsx");
                }
                else
                {
                    path = Path.GetDirectoryName(path);
                    fileName = Path.Combine(path, headerUserName + "_HeaderDiag.xlsx");
                }
                return fileName;
            }
            catch (Exception)
            {
                // Any exception from the path calls is rethrown to ExportToExcel, which logs it.
                throw;
            }
        }

        /// <summary>
        /// Validation to check whether the file is open or not
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        private bool IsFileAlreadyOpen(string fileName)
        {
            FileStream stream = null;

            if (File.Exists(fileName))
            {
                try
                {
                    // Opening with FileShare.None fails with an IOException while another process
                    // holds the file, and that is read as the file being open. Other exceptions,
                    // such as access denial, are not caught here and reach ExportToExcel's log.
                    stream = File.Open(fileName, FileMode.Open, FileAccess.Read, FileShare.None);
                    return false;
                }
                catch (IOException ex)
                {
                    messageRepository.AddNewMessage(ex.Message, MessageTypes.Error);
                    return true;
                }
                finally
                {
                    // The probe handle is released before the workbook is saved to the same path.
                    if (stream != null)
                        stream.Dispose();
                }
            }
            return false;
        }

        /// <summary>
        /// Save a workbook in .xlsx
        /// </summary>
        /// <param name="book"></param>
        /// <param name="filePath"></param>
        private void SaveExcel(C1XLBook book, string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
            {
                return;
            }

            try
            {
                // Only after Save returns does it post the success message with the path, clear
                // the wait cursor and show the information dialog.
                book.Save(filePath);
                messageRepository.AddNewMessage(string.Format(Properties.Resources.DataExportedToExcelAndSaved, filePath), MessageTypes.Success);
                Mouse.OverrideCursor = null;
                new CustomDialogService().ShowMessageBox(IXRIFEN.MIO.View.Properties.Resources.ValuesHaveBeenExportedInExcel, Properties.Resources.Info, Infrastructure.MIOMessageBoxButtons.Ok);
            }
            catch (UnauthorizedAccessException ex)
            {
                // Access denial reports the exception text. Any other save failure reports a fixed
                // localized message instead.
                messageRepository.AddNewMessage(ex.Message, MessageTypes.Error);
            }
            catch
            {
                messageRepository.AddNewMessage(Properties.Resources.ErrorOccuredWhileSavingFile, MessageTypes.Error);
            }
        }

        /// <summary>
        /// Blanks each parameter's value and each bit value, but keeps the list and its items.
        /// Called before every decode and when online mode ends.
        /// </summary>
        private void ClearOnlineValuesInGrid()
        {
            if (HeaderDiagnosticList != null)
            {
                foreach (var diagnosticParameter in HeaderDiagnosticList)
                {
                    diagnosticParameter.Value = string.Empty;
                    if(diagnosticParameter.DiagBits != null)
                    {
                        foreach (var bit in diagnosticParameter.DiagBits)
                        {
                            bit.Value = string.Empty;
                        }
                    }
                }
            }
        }
        #endregion

        #region Commands

        /// <summary>
        /// OkCommand only raises CloseSignal, which the polling loop sees at the start of its next
        /// cycle.
        /// </summary>
        public ICommand OkCommand { get; set; }
        public ICommand LoadedCommand { get; set; }
        public ICommand LoadedCommandForH2 { get; set; }

        public ICommand ClosingCommand { get; set; }
        public ICommand ExportToExcelCommand { get; set; }

        #endregion

        /// <summary>
        /// To know whether the instance is disposed.
        /// </summary>
        public bool Disposed { get; private set; }
        public Visibility IsVisibleH2
        {
            get { return isVisibleH2; }
            set
            {
                isVisibleH2 = value;
                RaisePropertyChanged("IsVisibleH2");
            }
        }
        /// <summary>
        /// Changing this switches the memory area that the next polling cycle reads.
        /// </summary>
        public int SelectedTabIndex
        {
            get
            {
                return selectedTabIndex;
            }
            set
            {
                selectedTabIndex = value;
                RaisePropertyChanged("SelectedTabIndex");
            }
        }

        private void InitializeCommands()
        {
            OkCommand = new RelayCommand(() =>
            {
                CloseSignal = true;
            });

            // Cancels and disposes the current loop's source, then clears the field so Dispose
            // skips it through its null checks. The source exists only once
            // BuildHeaderDiagnosticList has started.
            ClosingCommand = new RelayCommand<CancelEventArgs>((CancelEventArgs e) =>
            {
                processDataCancellationTokenSource.Cancel();
                processDataCancellationTokenSource.Dispose();
                processDataCancellationTokenSource = null;
            });
            // Export runs synchronously on the thread that executes the command.
            ExportToExcelCommand = new RelayCommand(ExportToExcel);
        }

        public ProjectOrganiserViewModel ProjectOrganiserViewModel
        {
            get
            {
                return projectOrganiserViewModel;
            }
            set
            {
                Set(ref projectOrganiserViewModel, value);
            }
        }
        
        /// <summary>
        /// Raises a change notification on every set, even when the value is unchanged, unlike the
        /// Set-based properties.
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

        #region Properties

        /// <summary>
        /// Property to hold title
        /// </summary>
        public string Title
        {
            get { return title; }
            // Set raises PropertyChanged only when the value actually changes.
            set { Set(() => Title, ref title, value); }
        }
        public string TabName_H1
        {
            get
            {
                return tabName_H1;
            }
            set
            {
                tabName_H1 = value;
                RaisePropertyChanged("TabName_H1");
            }
        }
        public string TabName_H2
        {
            get
            {
                return tabName_H2;
            }
            set
            {
                tabName_H2 = value;
                RaisePropertyChanged("TabName_H2");
            }
        }

        /// <summary>
        /// Assigning a new list replaces the decode target, and the next cycle writes into the new
        /// list.
        /// </summary>
        public List<DiagnosticParameter> HeaderDiagnosticList
        {
            get { return headerDiagnosticList; }
            set { Set(() => HeaderDiagnosticList, ref headerDiagnosticList, value); }
        }
        #endregion

        #region Dispose Pattern

        /// <summary>
        /// Dispose viewModel
        /// </summary>

        public void Dispose()
        {
            // Releases managed state, then suppresses finalization.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Runs its work once, guarded by Disposed. With disposing true, it stops the polling loop
        /// in two ways: CloseSignal for the next cycle check, and cancellation for the pending
        /// delay.
        /// </summary>
        private void Dispose(Boolean disposing)
        {
            if (Disposed)
                return;
            if (disposing)
            {
                // Dispose any managed objects
                CloseSignal = true;
                processDataCancellationTokenSource?.Cancel();
                processDataCancellationTokenSource?.Dispose();
            }
            Disposed = true;
        }
        #endregion
    }
}
