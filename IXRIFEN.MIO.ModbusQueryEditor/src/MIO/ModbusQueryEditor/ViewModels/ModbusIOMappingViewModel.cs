/*
 * Builds and filters the Modbus IO mapping shown in a window, and exports the whole mapping to an
 * .xlsx workbook. The constructor takes the caller's ModbusIOMapping and rebuilds its
 * IOMappingStatusControl list in place, so anyone holding the same object sees the new rows.
 * Choosing an entry from ExecutionMethod through SelectedItem replaces the two filtered
 * collections the view binds to. ExportToExcel writes a status block, a query block and a
 * consumption line. It checks that the target file is not locked by another process, saves the
 * workbook, and reports problems and success through the log message repository. Close only raises
 * CloseSignal, which the view is expected to observe.
 */
using C1.WPF.Excel;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using IXRIFEN.MIO.DataControl.Models.ModbusEditor;
using IXRIFEN.MIO.DataControl.Repositories;
using IXRIFEN.MIO.Infrastructure;
using IXRIFEN.MIO.ModbusQueryEditor.Properties;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace IXRIFEN.MIO.ModbusQueryEditor.ViewModels
{
    public class ModbusIOMappingViewModel : ViewModelBase
    {
        /// <summary>
        /// Assigned in the constructor after LoadStatusControlData, which never logs.
        /// IsFileAlreadyOpen and SaveExcel use it to report errors and the saved path.
        /// </summary>
        ILogMessageRepository messageRepository;
        private bool closeSignal;
        /// <summary>
        /// Set raises a property change, so a bound view can react when Close sets this to true.
        /// </summary>
        public bool CloseSignal
        {
            get { return closeSignal; }
            set { Set(() => CloseSignal, ref closeSignal, value); }
        }

        /// <summary>
        /// The filtered collections are replaced with new instances on each selection rather than
        /// edited, and each replacement raises a property change.
        /// </summary>
        private ObservableCollection<ModbusIOStatusControl> ioMappingFilterStatusControl;
        private ObservableCollection<ModbusIOMappingQuery> ioMappingFilterData;
        private KeyValuePair<string, string> selectedItem;
        /// <summary>
        /// Keys are localized labels from Resources and values are the memory-type codes compared
        /// against MemoryType. The value "IW and QW Mapping" is a sentinel meaning no filter.
        /// </summary>
        public Dictionary<string, string> ExecutionMethod { get; set; }

        public KeyValuePair<string, string> SelectedItem
        {
            get { return selectedItem; }
            set
            {
                selectedItem = value;

                // A default KeyValuePair has a null Key, so nothing is filtered until a real entry
                // is chosen.
                if (selectedItem.Key != null)
                {
                    // The sentinel copies every row into new collection objects, so adding or
                    // removing rows in the filtered lists leaves IOMapping's own lists untouched.
                    if (selectedItem.Value == "IW and QW Mapping")
                    {
                        IOMappingFilterStatusControl = new ObservableCollection<ModbusIOStatusControl>(IOMapping.IOMappingStatusControl);
                        // If IOMappingQueryDetail is null here, the ObservableCollection
                        // constructor throws ArgumentNullException.
                        IOMappingFilterData = new ObservableCollection<ModbusIOMappingQuery>(IOMapping.IOMappingQueryDetail);
                    }
                    else
                    {
                        // Where is consumed at once by the constructor, so it reads the
                        // selectedItem just assigned. The match is exact, case-sensitive string
                        // equality. For example, "QW" keeps only rows whose MemoryType equals
                        // "QW", which is the three QW status rows when the list comes from
                        // LoadStatusControlData.
                        IOMappingFilterStatusControl = new ObservableCollection<ModbusIOStatusControl>(IOMapping.IOMappingStatusControl.Where(x => x.MemoryType == selectedItem.Value));
                        IOMappingFilterData = new ObservableCollection<ModbusIOMappingQuery>(IOMapping.IOMappingQueryDetail.Where(x => x.MemoryType == selectedItem.Value));
                    }
                }
            }
        }
        /// <summary>
        /// Source for the filters and for the export. The export reads the full lists here, not the
        /// filtered ones, so the current selection does not change the file's contents.
        /// </summary>
        public ModbusIOMapping IOMapping { get; set; }
        public ObservableCollection<ModbusIOStatusControl> IOMappingFilterStatusControl
        {
            get { return ioMappingFilterStatusControl; }
            set { Set(() => IOMappingFilterStatusControl, ref ioMappingFilterStatusControl, value); }
        }
        public ObservableCollection<ModbusIOMappingQuery> IOMappingFilterData
        {
            get { return ioMappingFilterData; }
            set { Set(() => IOMappingFilterData, ref ioMappingFilterData, value); }
        }

        public ICommand ExportToExcelCommand { get; set; }
        public ICommand CloseCommand { get; set; }
        /// <summary>
        /// The order matters here. IOMapping must hold the caller's object before
        /// LoadStatusControlData reads its starting offsets and writes its status list. A null
        /// mapping argument therefore fails with NullReferenceException before the commands exist.
        /// </summary>
        public ModbusIOMappingViewModel(ModbusIOMapping ModbusIOMappnig, ILogMessageRepository LogmessageRepository)
        {
            IOMapping = new ModbusIOMapping();
            IOMappingFilterData = new ObservableCollection<ModbusIOMappingQuery>();
            IOMappingFilterStatusControl = new ObservableCollection<ModbusIOStatusControl>();
            // Replaces the placeholder from the line above, so the status rows built next are
            // written into the caller's object.
            IOMapping = ModbusIOMappnig;
            LoadStatusControlData();
            messageRepository = LogmessageRepository;

            ExecutionMethod = new Dictionary<string, string>
            {
                { Resources.OnlyIW, "IW" },
                { Resources.OnlyQW, "QW" },
                { Resources.IWQW, "IW and QW Mapping" }
            };

            // No canExecute delegate is supplied, so both commands are always executable.
            ExportToExcelCommand = new RelayCommand(ExportToExcel, false);
            CloseCommand = new RelayCommand(Close, false);
        }

        /// <summary>
        /// Replaces the status list with eight fixed rows: IW words numbered 1–5 and QW words
        /// numbered 1–3, with byte labels from resources. Each address is the prefix plus the
        /// starting offset plus the row's index. For example, StartingIWOffset 10 gives IW10 to
        /// IW14, and StartingQWOffset 4 gives QW4, QW5 and QW6. The trailing "IW"/"QW" argument
        /// uses the same codes as ExecutionMethod's values.
        /// </summary>
        private void LoadStatusControlData()
        {
            try
            {
                IOMapping.IOMappingStatusControl = new ObservableCollection<ModbusIOStatusControl>();

                IOMapping.IOMappingStatusControl.Add(new ModbusIOStatusControl(1, MIO.ModbusQueryEditor.Properties.Resources.IW1Byte1, MIO.ModbusQueryEditor.Properties.Resources.IW1Byte0, "IW" + IOMapping.StartingIWOffset.ToString(), "IW"));
                IOMapping.IOMappingStatusControl.Add(new ModbusIOStatusControl(2, MIO.ModbusQueryEditor.Properties.Resources.IW2Byte1, MIO.ModbusQueryEditor.Properties.Resources.IW2Byte0, "IW" + (IOMapping.StartingIWOffset + 1).ToString(), "IW"));
                IOMapping.IOMappingStatusControl.Add(new ModbusIOStatusControl(3, MIO.ModbusQueryEditor.Properties.Resources.IW3Byte1, MIO.ModbusQueryEditor.Properties.Resources.IW3Byte0, "IW" + (IOMapping.StartingIWOffset + 2).ToString(), "IW"));
                IOMapping.IOMappingStatusControl.Add(new ModbusIOStatusControl(4, MIO.ModbusQueryEditor.Properties.Resources.IW4Byte1, MIO.ModbusQueryEditor.Properties.Resources.IW4Byte0, "IW" + (IOMapping.StartingIWOffset + 3).ToString(), "IW"));
                IOMapping.IOMappingStatusControl.Add(new ModbusIOStatusControl(5, MIO.ModbusQueryEditor.Properties.Resources.IW5Byte1, MIO.ModbusQueryEditor.Properties.Resources.IW5Byte0, "IW" + (IOMapping.StartingIWOffset + 4).ToString(), "IW"));

                IOMapping.IOMappingStatusControl.Add(new ModbusIOStatusControl(1, MIO.ModbusQueryEditor.Properties.Resources.QW1Byte1, MIO.ModbusQueryEditor.Properties.Resources.QW1Byte0, "QW" + IOMapping.StartingQWOffset.ToString(), "QW"));
                IOMapping.IOMappingStatusControl.Add(new ModbusIOStatusControl(2, MIO.ModbusQueryEditor.Properties.Resources.QW2Byte1, MIO.ModbusQueryEditor.Properties.Resources.QW2Byte0, "QW" + (IOMapping.StartingQWOffset + 1).ToString(), "QW"));
                IOMapping.IOMappingStatusControl.Add(new ModbusIOStatusControl(3, MIO.ModbusQueryEditor.Properties.Resources.QW3Byte1, MIO.ModbusQueryEditor.Properties.Resources.QW3Byte0, "QW" + (IOMapping.StartingQWOffset + 2).ToString(), "QW"));
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Closing the window is left to whatever watches CloseSignal.
        /// </summary>
        public void Close()
        {
            CloseSignal = true;
        }
        public void ExportToExcel()
        {
            try
            {
                // A null query list ends the export silently, with no message and no file.
                if (IOMapping.IOMappingQueryDetail == null)
                {
                    return;
                }

                // For example, project "Plant", path "C:\Proj", header "H1" and module "M2" give
                // "C:\Proj\Plant_H1_M2.xlsx". An empty project name or path gives null.
                // File.Exists(null) is false, so the workbook is still built, but SaveExcel then
                // returns without saving or logging.
                var fileName = GenerateFileName(IOMapping.SelectedIOModule.ProjecName, IOMapping.SelectedIOModule.ProjecPath, IOMapping.SelectedIOModule.Header + "_" + IOMapping.SelectedIOModule.Module);
                if (!IsFileAlreadyOpen(fileName))
                {
                    // The wait cursor is cleared only after SaveExcel returns.
                    Mouse.OverrideCursor = Cursors.Wait;

                    // create book and its sheet
                    C1XLBook book = new C1XLBook();
                    // The whole export is written to the first sheet. Rows and columns are
                    // addressed from index 1, up to column 7.
                    XLSheet sheet = book.Sheets[0];

                    // Three styles are used: boldStyle for section titles, the gray styleLabel
                    // with medium borders for column headers, and the thin-bordered cellStyle for
                    // data cells.
                    XLStyle boldStyle = new XLStyle(book);
                    boldStyle.Font = new XLFont("Arial", 12, true, false);
                    boldStyle.BorderBottom = XLLineStyleEnum.Thin;
                    boldStyle.BorderTop = XLLineStyleEnum.Thin;
                    boldStyle.BorderLeft = XLLineStyleEnum.Thin;
                    boldStyle.BorderRight = XLLineStyleEnum.Thin;
                    boldStyle.AlignHorz = XLAlignHorzEnum.Left;

                    // style for the label
                    XLStyle styleLabel = new XLStyle(book);
                    styleLabel.BackColor = (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("Gray");
                    styleLabel.BorderBottom = XLLineStyleEnum.Medium;
                    styleLabel.BorderTop = XLLineStyleEnum.Medium;
                    styleLabel.BorderLeft = XLLineStyleEnum.Medium;
                    styleLabel.BorderRight = XLLineStyleEnum.Medium;

                    XLStyle cellStyle = new XLStyle(book);
                    cellStyle.Font = new XLFont("Arial", 10, false, false);
                    cellStyle.BorderBottom = XLLineStyleEnum.Thin;
                    cellStyle.BorderTop = XLLineStyleEnum.Thin;
                    cellStyle.BorderLeft = XLLineStyleEnum.Thin;
                    cellStyle.BorderRight = XLLineStyleEnum.Thin;

                    // set column widths
                    sheet.Columns[1].Width = 1000;
                    sheet.Columns[2].Width = 2000;
                    sheet.Columns[3].Width = 2000;
                    sheet.Columns[4].Width = 2000;
                    sheet.Columns[5].Width = 2000;
                    sheet.Columns[6].Width = 1000;
                    sheet.Columns[7].Width = 3000;

                    // XLCellRange arguments are read as first row, last row, first column, last
                    // column, matching how every merge below uses them. Row 1 holds the title
                    // across columns 1–7.
                    XLCellRange DocHeaderCellRange = new XLCellRange(1, 1, 1, 7);
                    book.Sheets[0].MergedCells.Add(DocHeaderCellRange);
                    sheet[1, 1].Value = @"Modbus IO Mapping for : " + IOMapping.SelectedIOModule.Header + " / " + IOMapping.SelectedIOModule.Module;
                    sheet[1, 1].Style = boldStyle;

                    // Row 2 is merged and left empty as a spacer before the status section title
                    // in row 3.
                    XLCellRange cellRangeMergeRow2 = new XLCellRange(2, 2, 1, 7);
                    book.Sheets[0].MergedCells.Add(cellRangeMergeRow2);

                    XLCellRange cellRangeMergeRow3 = new XLCellRange(3, 3, 1, 7);
                    book.Sheets[0].MergedCells.Add(cellRangeMergeRow3);
                    sheet[3, 1].Value = Resources.IOMapStatusControl;
                    sheet[3, 1].Style = boldStyle;

                    // Merging Header Cell(No., Byte1 byte0)
                    XLCellRange cellRangeMergeStatusHeader1 = new XLCellRange(4, 4, 2, 3);
                    book.Sheets[0].MergedCells.Add(cellRangeMergeStatusHeader1);
                    XLCellRange cellRangeMergeStatusHeader2 = new XLCellRange(4, 4, 4, 5);
                    book.Sheets[0].MergedCells.Add(cellRangeMergeStatusHeader2);
                    XLCellRange cellRangeMergeStatusHeader3 = new XLCellRange(4, 4, 6, 7);
                    book.Sheets[0].MergedCells.Add(cellRangeMergeStatusHeader3);

                    int rownoheader = 4;
                    sheet[rownoheader, 1].Value = Resources.IOMapNo;
                    sheet[rownoheader, 1].Style = styleLabel;
                    sheet[rownoheader, 2].Value = Resources.IOMapByte1;
                    sheet[rownoheader, 2].Style = styleLabel;
                    sheet[rownoheader, 4].Value = Resources.IOMapByte0;
                    sheet[rownoheader, 4].Style = styleLabel;
                    sheet[rownoheader, 6].Value = Resources.IOMapAddress;
                    sheet[rownoheader, 6].Style = styleLabel;

                    // rowno is a running cursor shared by both blocks. colno stays 1, so colno + k
                    // always names a fixed column.
                    int rowno = 5;
                    int colno = 1;

                    // Each status row merges the same column pairs as header row 4 so the values
                    // line up. With LoadStatusControlData's eight rows, the layout is: status in
                    // rows 5–12, a spacer in 13, the query title in 14, the query header in 15,
                    // and queries from row 16.
                    foreach (var item in IOMapping.IOMappingStatusControl)
                    {
                        sheet[rowno, colno].Value = item.No.ToString();
                        sheet[rowno, colno].Style = cellStyle;
                        XLCellRange cellRangeStatusNo = new XLCellRange(rowno, rowno, colno + 1, 3);
                        book.Sheets[0].MergedCells.Add(cellRangeStatusNo);

                        sheet[rowno, colno + 1].Value = item.Byte1;
                        sheet[rowno, colno + 1].Style = cellStyle;
                        XLCellRange cellRangeStatusTwice = new XLCellRange(rowno, rowno, colno + 3, 5);
                        book.Sheets[0].MergedCells.Add(cellRangeStatusTwice);

                        sheet[rowno, colno + 3].Value = item.Byte0;
                        sheet[rowno, colno + 3].Style = cellStyle;
                        XLCellRange cellRangeStatustriple = new XLCellRange(rowno, rowno, colno + 5, 7);
                        book.Sheets[0].MergedCells.Add(cellRangeStatustriple);

                        sheet[rowno, colno + 5].Value = item.IWQWAddress;
                        sheet[rowno, colno + 5].Style = cellStyle;
                        rowno++;
                    }

                    //Add blank row
                    sheet[rowno, 1].Value = string.Empty;
                    XLCellRange cellRange3 = new XLCellRange(rowno, rowno, 1, 7);
                    book.Sheets[0].MergedCells.Add(cellRange3);
                    rowno++;

                    //Merge Row and set heading
                    sheet[rowno, 1].Value = Resources.IOmapQueryHeader;
                    sheet[rowno, 1].Style = boldStyle;

                    XLCellRange cellRange4 = new XLCellRange(rowno, rowno, 1, 7);
                    book.Sheets[0].MergedCells.Add(cellRange4);
                    rowno++;


                    sheet[rowno, 1].Value = Resources.IOMapGroup;
                    sheet[rowno, 1].Style = styleLabel;
                    sheet[rowno, 2].Value = Resources.IOMapQuery;
                    sheet[rowno, 2].Style = styleLabel;
                    sheet[rowno, 3].Value = Resources.Station;
                    sheet[rowno, 3].Style = styleLabel;
                    sheet[rowno, 4].Value = Resources.FunctionCode;
                    sheet[rowno, 4].Style = styleLabel;
                    sheet[rowno, 5].Value = Resources.StartingAddress;
                    sheet[rowno, 5].Style = styleLabel;
                    sheet[rowno, 6].Value = Resources.Quantity;
                    sheet[rowno, 6].Style = styleLabel;
                    sheet[rowno, 7].Value = Resources.IOMapAddress;
                    sheet[rowno, 7].Style = styleLabel;
                    rowno++;
                    //export the data in worksheet
                    foreach (var item in IOMapping.IOMappingQueryDetail)
                    {
                        sheet[rowno, colno].Value = item.GroupNo.ToString();
                        sheet[rowno, colno].Style = cellStyle;

                        sheet[rowno, colno + 1].Value = item.QueryNo.ToString();
                        sheet[rowno, colno + 1].Style = cellStyle;

                        sheet[rowno, colno + 2].Value = item.SlaveDevice;
                        sheet[rowno, colno + 2].Style = cellStyle;

                        sheet[rowno, colno + 3].Value = item.Functioncode;
                        sheet[rowno, colno + 3].Style = cellStyle;

                        sheet[rowno, colno + 4].Value = item.StartingAddress;
                        sheet[rowno, colno + 4].Style = cellStyle;

                        sheet[rowno, colno + 5].Value = item.Quanity;
                        sheet[rowno, colno + 5].Style = cellStyle;

                        sheet[rowno, colno + 6].Value = item.IWQWAddress;
                        sheet[rowno, colno + 6].Style = cellStyle;

                        rowno++;

                    }

                    // Writing at rowno + 1 leaves one blank row after the last query before the
                    // memory consumption line.
                    sheet[rowno + 1, 1].Value = (Resources.IOMemoryConsumption + " " + IOMapping.IOConsumption);
                    sheet[rowno + 1, 1].Style = boldStyle;
                    XLCellRange cellRange5 = new XLCellRange(rowno + 1, rowno + 1, 1, 7);
                    book.Sheets[0].MergedCells.Add(cellRange5);
                    // save the content to the excel file
                    SaveExcel(book, fileName);

                    Mouse.OverrideCursor = null;
                }
            }
            catch (Exception)
            {
                throw;
            }

        }

        /// <summary>
        /// generate the file full name with a given folder and project.
        /// </summary>
        /// <param name="projectName"></param>
        /// <param name="path"></param>
        /// <returns></returns>
        private string GenerateFileName(string projectName, string path, string IOModule)
        {
            // Only the project name and path are checked. The module part is appended as given.
            if (string.IsNullOrEmpty(projectName) || string.IsNullOrEmpty(path))
            {
                return null;
            }

            try
            {
                string extension = Path.GetExtension(path);
                string fullName = string.Empty;

                // A path without an extension is treated as a folder. With an extension, it is
                // treated as a file and its directory is used. For example, "C:\Proj\Plant.prj"
                // yields "C:\Proj\Plant_H1_M2.xlsx". A folder name containing a dot takes the file
                // branch too.
                if (string.IsNullOrEmpty(extension))
                {
                    fullName = Path.Combine(path, projectName + "_" + IOModule + ".xlsx");
                }
                else
                {
                    fullName = Path.GetDirectoryName(path);
                    fullName = Path.Combine(fullName, projectName + "_" + IOModule + ".xlsx");
                }

                return fullName;
            }
            catch (Exception)
            {

                throw;
            }
        }
        /// <summary>
        /// check wheter the file is opened or not.
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        private bool IsFileAlreadyOpen(string fileName)
        {
            // Probes an existing file by opening it for read with FileShare.None, which fails with
            // IOException while another process holds it. A true result, logged as an error, makes
            // ExportToExcel skip building and saving. A missing file returns false. Exceptions
            // other than IOException, such as UnauthorizedAccessException, propagate to the
            // caller.
            FileStream fileStream = null;
            if (File.Exists(fileName))
            {
                try
                {
                    fileStream = File.Open(fileName, FileMode.Open, FileAccess.Read, FileShare.None);
                    return false;
                }
                catch (IOException ex)
                {
                    messageRepository.AddNewMessage(ex.Message, MessageTypes.Error);
                    return true;
                }
                finally
                {
                    // The probe stream is disposed in finally, so the file is released again
                    // before the workbook is saved to it.
                    if (fileStream != null)
                        fileStream.Dispose();
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// An empty or null path returns with no save and no message. On success, the info message
        /// is formatted with the saved path. UnauthorizedAccessException logs the exception text,
        /// and any other failure logs a generic resource message.
        /// </summary>
        private void SaveExcel(C1XLBook book, string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
            {
                return;
            }

            try
            {
                book.Save(filePath);
                messageRepository.AddNewMessage(string.Format(MIO.ModbusQueryEditor.Properties.Resources.DataExportedToExcelAndSaved, filePath), MessageTypes.Info);
            }
            catch (UnauthorizedAccessException ex)
            {
                messageRepository.AddNewMessage(ex.Message, MessageTypes.Error);
            }
            catch (Exception)
            {
                messageRepository.AddNewMessage(MIO.ModbusQueryEditor.Properties.Resources.ErrorOccuredWhileSavingFile, MessageTypes.Error);
            }
        }
    }
}
