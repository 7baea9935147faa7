/*
 * Backs the address-mapping window for one chosen header. It gathers the header and its IO modules
 * into ModuleList and picks out the header's mapping parameters. It then lets the user filter
 * channels, optionally set up a master PLC mapping, rebuild the address map and export it to an
 * Excel workbook. The constructor wires the commands and blanks old addresses. When master mapping
 * is on, BuildAddressMap runs in two steps: it first validates the parameters and fills the master
 * memory table, then checks that table and asks the offline service to build. A few flags
 * (EnableUpdateButton, EnableValidateMappingParam, IsTableVisible) hold button and table state;
 * property setters and parameter change events keep them in step, and Dispose removes the
 * messenger registration made in the constructor.
 */
using C1.WPF.Excel;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using MahApps.Metro;
using IXRIFEN.MIO.DataControl.Models;
using IXRIFEN.MIO.DataControl.Repositories;
using IXRIFEN.MIO.DataControl.Services;
using IXRIFEN.MIO.DataControlLogic.Models;
using IXRIFEN.MIO.Infrastructure;
using IXRIFEN.MIO.View.Properties;
using IXRIFEN.MIO.View.Services;
using IXRIFEN.MIO.View.TreeView;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace IXRIFEN.MIO.View.ViewModel
{
    public class AddressMappingViewModel :
        ViewModelBase, IDisposable
    {
        /// <summary>
        /// The header whose map is shown. It is always a primary header, because the constructor
        /// unwraps a BaseRackViewModel before storing it.
        /// </summary>
        private HeaderViewModel chosenHeader;
        private IMessageDialogService messageDialogService;
        /// <summary>
        /// Log sink for export results, save errors and locked-file errors.
        /// </summary>
        private ILogMessageRepository messageRepository;
        private bool closeSignal;
        private readonly IOfflineOperationsService offlineOperationsService;
        private ProjectOrganiserViewModel projectOrganiserViewModel;
        private ObservableCollection<ParameterModel> mappingParametersList;
        private ObservableCollection<ModuleModel> ioModuleCollection;
        #region Private memebers

        /// <summary>
        /// Default text for the master start address. Within this class it is only read and written
        /// through SelectedMStartAddress.
        /// </summary>
        private string selectedMStartAddress = "0000";

        /// <summary>
        /// The Key holds the fixed "No"/"Yes" token that every check compares against; the Value is
        /// the localized text shown to the user. It starts at "No", so master mapping is off until
        /// the user picks otherwise.
        /// </summary>
        private KeyValuePair<string, string> isMasterMappingEnable = new KeyValuePair<string, string>("No", Resources.No);
        /// <summary>
        /// The header's full master memory mapping list, set only in the constructor and only when
        /// master mapping is supported, so it stays null otherwise. SelectedMaster filters it for
        /// the model list, and BuildAddressMap filters it for the table.
        /// </summary>
        private List<MasterPLCMappingSettings> selectedPLCSettings;
        private List<MasterMappingRelationShips> selectedMappingRelationShips;
        private MasterPLCMappingSettings selectedItem;
        /// <summary>
        /// Rows shown in the master mapping table. They are the same objects held in
        /// selectedPLCSettings, so edits made in the table change the header's stored list.
        /// </summary>
        private List<MasterPLCMappingSettings> masterMappingMemoryTypes;
        private string selectedDeviceName;
        private List<string> masterModelList;
        private string selectedMaster;
        private string selectedModel;
        private bool isTableVisible;
        private ProductViewOptions productViewOption;
        /// <summary>
        /// While this is true, BuildAddressMap on a header assembly takes the validate branch: it
        /// fills the table and returns instead of building.
        /// </summary>
        private bool enableValidateMappingParam;
        /// <summary>
        /// Gates the update command in the view. BuildAddressMap clears it before saving, and each
        /// master-mapping outcome sets it again.
        /// </summary>
        private bool enableUpdateButton;
        ///////// Filter begin
        private bool filterIX = true;
        private bool filterQX = true;
        private bool filterIW = true;
        private bool filterQW = true;
        private bool filterSB = true;
        ///////// Filter end
        #endregion

        #region Publi member
        public List<string> MasterMakeList { get; set; }
        /// <summary>
        /// Filled by PopulateMasterPLCSelectionSettings with the No/Yes pair. It is a plain
        /// property with no change notification, so the constructor sets it before the view reads
        /// it.
        /// </summary>
        public List<KeyValuePair<string, string>> MasterMappingValueList { get; set; }
        /// <summary>
        /// Copied once from the header in the constructor. It decides whether the master mapping
        /// checks run in BuildAddressMap and Param_PropertyChanged.
        /// </summary>
        public bool IsMaterMappingSupported { get; set; }


        public MasterPLCMappingSettings SelectedItem
        {
            get { return selectedItem; }
            set
            {
                selectedItem = value;
                RaisePropertyChanged(nameof(SelectedItem));
            }
        }
        public string SelectedDeviceName
        {
            get { return selectedDeviceName; }
            set
            {
                selectedDeviceName = value;
                RaisePropertyChanged(nameof(SelectedDeviceName));
            }
        }
        public string SelectedMStartAddress
        {
            get { return selectedMStartAddress; }
            set
            {
                selectedMStartAddress = value;
                RaisePropertyChanged(nameof(SelectedMStartAddress));
            }
        }

        public List<MasterPLCMappingSettings> MasterMappingMemoryTypes
        {
            get { return masterMappingMemoryTypes; }
            set
            {
                masterMappingMemoryTypes = value;
                RaisePropertyChanged(nameof(MasterMappingMemoryTypes));
            }
        }

        public List<string> MasterModelList 
        {
            get { return masterModelList; }
            set
            {
                masterModelList = value;
                RaisePropertyChanged(nameof(MasterModelList));
            }
        }
        /// <summary>
        /// Choosing a make first clears the model, which through SelectedModel turns validation
        /// off. It then rebuilds MasterModelList from the distinct models of that make. Example:
        /// settings rows (A,M1), (A,M1), (A,M2), (B,M3) with make A give models M1 and M2.
        /// </summary>
        public string SelectedMaster
        {
            get { return selectedMaster; }
            set
            {
                selectedMaster = value;
                SelectedModel = "";
                MasterModelList = selectedPLCSettings
                     .Where(x => x.Make == SelectedMaster)
                     .Select(m => m.Model)
                     .Distinct()
                     .ToList();
                RaisePropertyChanged(nameof(SelectedMaster));
            }
        }
        /// <summary>
        /// A non-empty model lets the user validate. An empty model blocks validation and, when
        /// master mapping is Yes, also blocks update, so update can't run without a chosen model.
        /// Only the empty string counts as no model; null takes the first branch and enables
        /// validation.
        /// </summary>
        public string SelectedModel
        {
            get { return selectedModel; }
            set
            {
                selectedModel = value;
                if(selectedModel != "")
                {
                    EnableValidateMappingParam = true;
                }else
                {
                    EnableValidateMappingParam = false;
                    if(IsMasterMappingEnable.Key.ToLower().Equals("yes"))
                    {
                        EnableUpdateButton = false;
                    }
                }
                RaisePropertyChanged(nameof(SelectedModel));
            }
        }

        /// <summary>
        /// Switching to "No" restores plain mode: update on, validation off, model cleared and
        /// table hidden. Switching to "Yes" turns update off, so the user must choose a model and
        /// validate before building. Keys are lowercased before comparing, so "YES" also matches.
        /// </summary>
        public KeyValuePair<string, string> IsMasterMappingEnable
        {
            get
            {
                return isMasterMappingEnable;
            }
            set
            {
                isMasterMappingEnable = value;
                RaisePropertyChanged(nameof(IsMasterMappingEnable));
                if(IsMasterMappingEnable.Key.ToLower().Equals("no"))
                {
                    EnableUpdateButton = true;
                    EnableValidateMappingParam = false;
                    SelectedModel = "";
                    IsTableVisible = false;
                }
                if(IsMasterMappingEnable.Key.ToLower().Equals("yes") && EnableUpdateButton)
                {
                    EnableUpdateButton = false;
                }
            }
        }
     
        public bool IsTableVisible
        {
            get
            {
                return isTableVisible;
            }
            set
            {
                isTableVisible = value;
                RaisePropertyChanged(nameof(IsTableVisible));
            }
        }
        #endregion

        /// <summary>
        /// Resolves the header, then sets the title and visibilities, loads modules and mapping
        /// parameters, wires the commands and blanks every channel's fieldbus and master address.
        /// chosenHeader must be set first, because LoadModuleList and LoadMappingParametersList
        /// both read it. Any exception during setup shows one error box, and the remaining steps
        /// are skipped.
        /// </summary>
        public AddressMappingViewModel(ProjectOrganiserViewModel projectOrganiserViewModel, IMessageDialogService messageDialogService, HeaderViewModel chosenHeader, IOfflineOperationsService offlineOperationsService, ILogMessageRepository messageRepository)
        {
            // Other parts of the application can ask for validation through this token. Dispose
            // removes the registration, so the messenger stops calling into a closed window's
            // model.
            MessengerInstance.Register<NotificationMessage>(this, "ValidateUpdateAddressMap", ValidateUpdateAddressMap);
            this.projectOrganiserViewModel = projectOrganiserViewModel;
            this.messageDialogService = messageDialogService;
            // A base rack view model stands in for its primary header, so all later reads go to
            // that header. The check compares exact types, so subclasses of BaseRackViewModel are
            // not unwrapped.
            this.chosenHeader = chosenHeader.GetType().Equals(typeof(BaseRackViewModel)) ? ((BaseRackViewModel)chosenHeader).PrimaryHeader : chosenHeader;
            IsMaterMappingSupported = this.chosenHeader.Header.MasterMappingSupported;
            this.messageRepository = messageRepository;
            this.offlineOperationsService = offlineOperationsService;

            try
            {
                // Chooses whether the title and the export name modules by ordering code or by
                // user name. Any other option leaves Title null.
                ProductViewOption = projectOrganiserViewModel.ProductViewOption.Key;

                if (ProductViewOption == ProductViewOptions.OrderingCode)
                {
                    Title = string.Format(Resources.AddressMapping, this.chosenHeader?.OrderingCode);
                }
                else if (ProductViewOption == ProductViewOptions.UserEditable)
                {
                    Title = string.Format(Resources.AddressMapping, this.chosenHeader?.UserName);
                }
                EnableUpdateButton = true;
                EnableValidateMappingParam = false;
                LoadModuleList();
                LoadMappingParametersList(this.chosenHeader?.ParametersList);
                Note = Resources.AddressMappingNote1 + "\n" + Resources.AddressMappingNote2;
                // Without master mapping there is nothing to configure first, so the map is built
                // as soon as the view fires LoadedCommand. With master mapping, the user picks
                // settings and presses update instead.
                if (!this.chosenHeader.Header.MasterMappingSupported)
                {
                    LoadedCommand = new RelayCommand(this.BuildAddressMap);
                }
                UpdateAddressMappingCommand = new RelayCommand(this.BuildAddressMap);
                ExportToExcelCommand = new RelayCommand(this.ExportToExcel);
                // Both branches treat the note the same way: it shows only for
                // Constants.CCLinkOrderingCode. The parameters flag changes only the parameters
                // panel and the update button.
                if (this.chosenHeader.Header.MappingParametersRequired)
                {
                    MappingParametersVisibility = System.Windows.Visibility.Visible;
                    UpdateAddressMappingButtonVisibility = System.Windows.Visibility.Visible;

                    if (this.chosenHeader.OrderingCode == Constants.CCLinkOrderingCode)
                    {
                        NoteVisibility = System.Windows.Visibility.Visible;
                    }
                    else
                    {
                        NoteVisibility = System.Windows.Visibility.Collapsed;
                    }
                }
                else
                {
                    MappingParametersVisibility = System.Windows.Visibility.Collapsed;
                    UpdateAddressMappingButtonVisibility = System.Windows.Visibility.Hidden;
                    if (this.chosenHeader.OrderingCode == Constants.CCLinkOrderingCode)
                    {
                        NoteVisibility = System.Windows.Visibility.Visible;
                    }
                    else
                    {
                        NoteVisibility = System.Windows.Visibility.Collapsed;
                    }
                }

                if (this.chosenHeader.Header.MasterMappingSupported)
                {
                    ColumnVisibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    ColumnVisibility = System.Windows.Visibility.Hidden;
                }

                // Blanks the addresses on every channel and every bit, so the grid and any export
                // show empty cells until BuildAddressMap fills them. ToList is there so
                // List.ForEach can be used on the bits.
                this.chosenHeader.ProcessDataChannels.ForEach(x =>
                {
                    x.FieldBusAddress = string.Empty;
                    x.MasterAddress = string.Empty;
                    if (x.ChannelBits != null)
                    {
                        x.ChannelBits.ToList().ForEach(i =>
                        {
                            i.FieldBusAddress = string.Empty;
                            i.MasterAddress = string.Empty;

                        });
                    }
                });

                // Master selection lists come from the header, so they are loaded only when the
                // header supports master mapping. Otherwise selectedPLCSettings stays null, and
                // setting SelectedMaster would fail on the null list.
                if (this.chosenHeader.Header.MasterMappingSupported)
                {
                    selectedPLCSettings = this.chosenHeader.Header.MasterMemoryMappingList;
                    selectedMappingRelationShips = this.chosenHeader.Header.SelectedMasterMappingRelationShipList;
                    PopulateMasterPLCSelectionSettings();
                }
            }
            catch (Exception)
            {
                // Errors from any step above end here with a single message box. Setup stops at
                // the failing step.
                new CustomDialogService().ShowMessageBox(Resources.FewFieldBusAddressesCannotDisplayed, Resources.Error, MIOMessageBoxButtons.OK, false);
            }
        }

        /// <summary>
        /// Rebuilds each module's FilteredProcessDataChannels from ProcessDataChannels using the
        /// five type flags. The target collection is cleared and refilled in place, so anything
        /// bound to it sees the change without a reassignment. Modules whose ProcessDataChannels is
        /// null keep their old filtered list.
        /// </summary>
        private void FilterItems()
        {
            foreach (var module in ModuleList)
            {
                if (module.ProcessDataChannels != null)
                {
                    // IX, QX, IW and QW channels must also be visible, while SB channels are gated
                    // by not being SB-disabled instead. Channel types outside these five never
                    // pass. Example: with FilterIW off, a visible IW channel is dropped, but an SB
                    // channel passes when FilterSB is on and it isn't SB-disabled, whatever its
                    // visibility.
                    List<ChannelModel> filteredItems = module.ProcessDataChannels.Where(item =>
                      (FilterIX && item.Type == "IX" && item.IsVisible) ||
                      (FilterQX && item.Type == "QX" && item.IsVisible) ||
                      (FilterIW && item.Type == "IW" && item.IsVisible) ||
                      (FilterSB && item.Type == "SB" && !item.SBDisabled) ||
                      (FilterQW && item.Type == "QW" && item.IsVisible)
                                ).ToList();

                    module.FilteredProcessDataChannels.Clear();
                    foreach (var item in filteredItems)
                    {
                        module.FilteredProcessDataChannels.Add(item);
                    }
                }                
            }
        }
     
        /// <summary>
        /// Builds the fixed No/Yes choice list and the distinct makes found in the header's
        /// settings. A null settings list leaves MasterMakeList null.
        /// </summary>
        private void PopulateMasterPLCSelectionSettings()
        {
            MasterMappingValueList = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("No", Resources.No),
                new KeyValuePair<string, string>("Yes", Resources.Yes),
            };
            MasterMakeList = selectedPLCSettings?
            .Select(m => m.Make)
            .Distinct()
            .ToList();
        }


        /// <summary>
        /// Acts both as the messenger handler and as the first step of BuildAddressMap for header
        /// assemblies. It rounds the parameters numbered 1000 and 1001 up to the next multiple of
        /// 16 and of 4, caps them at the rule maximum, and warns with the rounded values in hex.
        /// When the message asks for a check on close, a change is flagged in
        /// Constants.bIsValueUpdated. Any exception is caught and ignored.
        /// </summary>
        private void ValidateUpdateAddressMap(NotificationMessage obj)
        {
            try
            {
                if (chosenHeader.Header.RequiresHeaderAssembly)
                {
           
                    // FirstOrDefault gives null when a parameter is absent. The Value reads below
                    // then throw, and the catch ends validation.
                    ParameterModel parameterRxyMapping =
                                    MappingParametersList.Where(p => p.Number == 1000).FirstOrDefault();
                    ParameterModel parameterRwwrMapping =
                        MappingParametersList.Where(p => p.Number == 1001).FirstOrDefault();
          
                    // Integer division drops the remainder, the multiplication restores the
                    // aligned base, and 16 is added when a remainder existed. Example: 20 gives
                    // 20/16 = 1, times 16 is 16, and remainder 4 adds 16, so 32; a value of 32
                    // stays 32. The 4-point value on the next line works the same way: 6 gives 4
                    // plus 4, so 8.
                    int updatedParamRxy = Convert.ToInt32(Math.Ceiling((Convert.ToInt32(parameterRxyMapping.Value) / 16) * 16.0) + (Convert.ToInt32(parameterRxyMapping.Value) % 16 > 0 ? 16 : 0));
                    int updatedParamRxwr = Convert.ToInt32(Math.Ceiling((Convert.ToInt32(parameterRwwrMapping.Value) / 4) * 4.0) + (Convert.ToInt32(parameterRwwrMapping.Value) % 4 > 0 ? 4 : 0));
                    // The case where both values are misaligned is checked first, because the
                    // 16-point check below returns after fixing only its own value.
                    if ((Convert.ToInt32(parameterRxyMapping.Value) % 16) != 00 && (Convert.ToInt32(parameterRwwrMapping.Value) % 4) != 00)
                    {
                        // A rounded value above the parameter's rule maximum is replaced by that
                        // maximum.
                        parameterRxyMapping.Value = updatedParamRxy > parameterRxyMapping.EditMethod.Rule.Max ?
                             parameterRxyMapping.EditMethod.Rule.Max.ToString():
                             updatedParamRxy.ToString();
                        parameterRwwrMapping.Value = updatedParamRxwr > parameterRwwrMapping.EditMethod.Rule.Max ?
                            parameterRwwrMapping.EditMethod.Rule.Max.ToString():
                            updatedParamRxwr.ToString();
                        // The "X" format writes the rounded numbers in hex for the message, so 32
                        // becomes "20".
                        new CustomDialogService().ShowMessageBox(string.Format(Resources.StartDeviceNoForRXRYInInputUnitOf16PointsAndRWwRWrInInputUnitOf4Points, updatedParamRxy.ToString("X"), updatedParamRxwr.ToString("X")), Resources.Warning, MIOMessageBoxButtons.OK, false);
                        // Only the close-time check flags a change. A null message, as sent from
                        // BuildAddressMap, never sets the flag.
                        if (obj != null && obj.Notification.Equals("CheckForChangeInValueOnClose"))
                        {
                            Constants.bIsValueUpdated = true;
                        }
                        return;
                    }
                    if ((Convert.ToInt32(parameterRxyMapping.Value) % 16) != 00)
                    {
                        parameterRxyMapping.Value = updatedParamRxy > parameterRxyMapping.EditMethod.Rule.Max ?
                               parameterRxyMapping.EditMethod.Rule.Max.ToString() :
                               updatedParamRxy.ToString();
                        new CustomDialogService().ShowMessageBox(string.Format(Resources.StartDeviceNoForRXRYInInputUnitOf16Points, updatedParamRxy.ToString("X")), Resources.Warning, MIOMessageBoxButtons.OK, false);
                        if (obj != null && obj.Notification.Equals("CheckForChangeInValueOnClose"))
                        {
                            Constants.bIsValueUpdated = true;
                        }
                        return;
                    }
                    if ((Convert.ToInt32(parameterRwwrMapping.Value) % 4) != 00)
                    {
                        parameterRwwrMapping.Value = updatedParamRxwr > parameterRwwrMapping.EditMethod.Rule.Max ?
                        parameterRwwrMapping.EditMethod.Rule.Max.ToString():
                         updatedParamRxwr.ToString();
                        new CustomDialogService().ShowMessageBox(string.Format(Resources.StartDeviceNoForRWwRWrInInputUnitOf4Points, updatedParamRxwr.ToString("X")), Resources.Warning, MIOMessageBoxButtons.OK, false);
                        MappingParametersList.Where(p => p.Number == 1001).FirstOrDefault().Value = updatedParamRxwr.ToString();
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Writes the module list to a new workbook and saves it next to the project file. Row 1
        /// holds the title and row 3 the column headers. From row 4 each module adds a bold row,
        /// then one row per shown channel and one per channel bit. The filter checkboxes don't
        /// affect what is exported; if the target file is locked, nothing is written and the lock
        /// is logged.
        /// </summary>
        private void ExportToExcel()
        {
            try
            {

                string fileName = string.Empty;
                // There is nothing to export before LoadModuleList has run.
                if (ModuleList == null) { return; }
                // Header assemblies reach their project through the base rack; other headers use
                // their own Project.
                if (chosenHeader.Header.RequiresHeaderAssembly)
                {
                    fileName = GenerateFileName(chosenHeader.BaseRack.Project.ProjectName, chosenHeader.BaseRack.Project.Project.FilePath);
                }
                else
                {
                    fileName = GenerateFileName(chosenHeader.Project.ProjectName, chosenHeader.Project.Project.FilePath);
                }
                // Export stops early when the file is held open elsewhere. A null file name passes
                // this check and reaches SaveExcel, which skips saving.
                if (!IsFileAlreadyOpen(fileName))
                {
                    // The wait cursor shows while the sheet is built. SaveExcel resets it before
                    // its success box, and the line after the save resets it again.
                    Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
                    var book = new C1XLBook();
                    // Everything is written to the book's first sheet.
                    XLSheet sheet = book.Sheets[0];

                    if (ProductViewOption == ProductViewOptions.OrderingCode)
                    {
                        sheet[1, 1].Value = string.Format(Resources.AddressMappingTitle, chosenHeader.OrderingCode);
                    }
                    else if (ProductViewOption == ProductViewOptions.UserEditable)
                    {
                        sheet[1, 1].Value = string.Format(Resources.AddressMappingTitle, chosenHeader.UserName);
                    }

                    // Fixed widths for the eight columns written below. The title style is applied
                    // across the same eight cells of the title row.
                    sheet.Columns[1].Width = 1000;
                    sheet.Columns[2].Width = 3000;
                    sheet.Columns[3].Width = 4000;
                    sheet.Columns[4].Width = 1300;
                    sheet.Columns[5].Width = 1300;
                    sheet.Columns[6].Width = 2000;
                    sheet.Columns[7].Width = 4000;
                    sheet.Columns[8].Width = 4000;
                    XLStyle xlstyle = new XLStyle(book);
                    xlstyle.Font = new XLFont("Arial", 14, true, false);
                    xlstyle.BorderBottom = XLLineStyleEnum.Thin;
                    xlstyle.BorderTop = XLLineStyleEnum.Thin;
                    xlstyle.BorderLeft = XLLineStyleEnum.Thin;
                    xlstyle.BorderRight = XLLineStyleEnum.Thin;
                    xlstyle.AlignHorz = XLAlignHorzEnum.Center;
                    sheet[1, 1].Style = xlstyle;
                    sheet[1, 2].Style = xlstyle;
                    sheet[1, 3].Style = xlstyle;
                    sheet[1, 4].Style = xlstyle;
                    sheet[1, 5].Style = xlstyle;
                    sheet[1, 6].Style = xlstyle;
                    sheet[1, 7].Style = xlstyle;
                    sheet[1, 8].Style = xlstyle;

                    // Bold with medium borders marks module rows, normal with thin borders marks
                    // channel and bit rows, and grey marks the header row.
                    XLStyle xlstyleBold = new XLStyle(book);
                    xlstyleBold.Font = new XLFont("Arial", 10, true, false);
                    xlstyleBold.BorderBottom = XLLineStyleEnum.Medium;
                    xlstyleBold.BorderTop = XLLineStyleEnum.Medium;
                    xlstyleBold.BorderLeft = XLLineStyleEnum.Medium;
                    xlstyleBold.BorderRight = XLLineStyleEnum.Medium;

                    XLStyle xlstyleNormal = new XLStyle(book);
                    xlstyleNormal.Font = new XLFont("Arial", 10, false, false);
                    xlstyleNormal.BorderBottom = XLLineStyleEnum.Thin;
                    xlstyleNormal.BorderTop = XLLineStyleEnum.Thin;
                    xlstyleNormal.BorderLeft = XLLineStyleEnum.Thin;
                    xlstyleNormal.BorderRight = XLLineStyleEnum.Thin;

                    XLStyle xlstyleGrey = new XLStyle(book);
                    xlstyleGrey.BackColor = (System.Windows.Media.Color)ColorConverter.ConvertFromString("Gray");
                    xlstyleGrey.BorderBottom = XLLineStyleEnum.Medium;
                    xlstyleGrey.BorderTop = XLLineStyleEnum.Medium;
                    xlstyleGrey.BorderLeft = XLLineStyleEnum.Medium;
                    xlstyleGrey.BorderRight = XLLineStyleEnum.Medium;

                    // Merges the title range so the title spans the table instead of sitting in a
                    // single cell.
                    XLCellRange XLrange = new XLCellRange(1, 1, 1, 7);
                    book.Sheets[0].MergedCells.Add(XLrange);
                    sheet[3, 1].Value = Resources.SlotNo;
                    sheet[3, 1].Style = xlstyleGrey;
                    sheet[3, 2].Value = Resources.Module;
                    sheet[3, 2].Style = xlstyleGrey;

                    sheet[3, 3].Value = Resources.ModuleOrChannel;
                    sheet[3, 3].Style = xlstyleGrey;
                    sheet[3, 4].Value = Resources.MemoryType;
                    sheet[3, 4].Style = xlstyleGrey;
                    sheet[3, 5].Value = Resources.DataType;
                    sheet[3, 5].Style = xlstyleGrey;
                    sheet[3, 6].Value = Resources.LocalAddress;
                    sheet[3, 6].Style = xlstyleGrey;
             

                    sheet[3, 7].Value = Resources.FieldBusAddress;
                    sheet[3, 7].Style = xlstyleGrey;
                    sheet[3, 8].Value = Resources.MasterCPUAddress;
                    sheet[3, 8].Style = xlstyleGrey;
                    // Data starts at row 4, one blank row below the header row. columns stays at
                    // 1, and every cell is addressed as an offset from it.
                    int rows = 4;
                    int columns = 1;
                    for (int i = 0; i <= ModuleList.Count - 1; i++)
                    {
                        // Reserved IO modules show "R" instead of a slot number; the header and
                        // other module types always show their slot. The same rule repeats for
                        // channel and bit rows.
                        if (ModuleList[i].GetType().Equals(typeof(IOModuleModel)))
                        {
                            if (((IOModuleModel)ModuleList[i]).IsReserved)
                            {
                                sheet[rows, columns].Value = "R";
                            }
                            else
                            {
                                sheet[rows, columns].Value = ModuleList[i].SlotNo;
                            }
                        }
                        else
                        {
                            sheet[rows, columns].Value = ModuleList[i].SlotNo;
                        }
                        sheet[rows, columns].Style = xlstyleBold;
                        if (ProductViewOption == ProductViewOptions.OrderingCode)
                        {
                            sheet[rows, columns + 1].Value = ModuleList[i].OrderingCode;
                            sheet[rows, columns + 1].Style = xlstyleBold;
                        }
                        else if (ProductViewOption == ProductViewOptions.UserEditable)
                        {
                            sheet[rows, columns + 1].Value = ModuleList[i].UserName;
                            sheet[rows, columns + 1].Style = xlstyleBold;
                        }
                        rows++;
                        // When ProcessDataChannels is null, the loop bound becomes a null int?, so
                        // the comparison is false and the loop is skipped rather than throwing.
                        for (int j = 0; j <= ModuleList[i].ProcessDataChannels?.Count - 1; j++)
                        {
                            // Hidden channels and SB-disabled channels are left out, together with
                            // all their bits.
                            if (ModuleList[i].ProcessDataChannels[j].SBDisabled == false && ModuleList[i].ProcessDataChannels[j].IsVisible)
                            {
                                if (ModuleList[i].GetType().Equals(typeof(IOModuleModel)))
                                {
                                    if (((IOModuleModel)ModuleList[i]).IsReserved)
                                    {
                                        sheet[rows, columns].Value = "R";
                                    }
                                    else
                                    {
                                        sheet[rows, columns].Value = ModuleList[i].SlotNo;
                                    }
                                }
                                else
                                {
                                    sheet[rows, columns].Value = ModuleList[i].SlotNo;
                                }
                                sheet[rows, columns].Style = xlstyleNormal;
                                if (ProductViewOption == ProductViewOptions.OrderingCode)
                                {
                                    sheet[rows, columns + 1].Value = ModuleList[i].OrderingCode;
                                    sheet[rows, columns + 1].Style = xlstyleNormal;
                                }
                                else if (ProductViewOption == ProductViewOptions.UserEditable)
                                {
                                    sheet[rows, columns + 1].Value = ModuleList[i].UserName;
                                    sheet[rows, columns + 1].Style = xlstyleNormal;
                                }

                                // Three spaces indent channel names and seven indent bit names, so
                                // the hierarchy reads within a single column.
                                sheet[rows, columns + 2].Value = "   " + ModuleList[i].ProcessDataChannels[j].Name;
                                sheet[rows, columns + 2].Style = xlstyleNormal;

                                sheet[rows, columns + 3].Value = ModuleList[i].ProcessDataChannels[j].Type;
                                sheet[rows, columns + 3].Style = xlstyleNormal;

                                sheet[rows, columns + 4].Value = ModuleList[i].ProcessDataChannels[j].DataType;
                                sheet[rows, columns + 4].Style = xlstyleNormal;

                                sheet[rows, columns + 5].Value = ModuleList[i].ProcessDataChannels[j].LocalAddressDisplay;
                                sheet[rows, columns + 5].Style = xlstyleNormal;

                                sheet[rows, columns + 6].Value = ModuleList[i].ProcessDataChannels[j].FieldBusAddress;
                                sheet[rows, columns + 6].Style = xlstyleNormal;

                                sheet[rows, columns + 7].Value = ModuleList[i].ProcessDataChannels[j].MasterAddress;
                                sheet[rows, columns + 7].Style = xlstyleNormal;

                                rows++;
                                // ChannelBits may be null. The null-conditional Count then yields
                                // null, and the test is false.
                                if (ModuleList[i].ProcessDataChannels[j].ChannelBits?.Count() > 0)
                                {
                                    for (int k = 0; k <= ModuleList[i].ProcessDataChannels[j].ChannelBits.Count() - 1; k++)
                                    {
                                        if (ModuleList[i].GetType().Equals(typeof(IOModuleModel)))
                                        {
                                            if (((IOModuleModel)ModuleList[i]).IsReserved)
                                            {
                                                sheet[rows, columns].Value = "R";
                                            }
                                            else
                                            {
                                                sheet[rows, columns].Value = ModuleList[i].SlotNo;
                                            }
                                        }
                                        else
                                        {
                                            sheet[rows, columns].Value = ModuleList[i].SlotNo;
                                        }
                                        sheet[rows, columns].Style = xlstyleNormal;
                                        if (ProductViewOption == ProductViewOptions.OrderingCode)
                                        {
                                            sheet[rows, columns + 1].Value = ModuleList[i].OrderingCode;
                                            sheet[rows, columns + 1].Style = xlstyleNormal;
                                        }
                                        else if (ProductViewOption == ProductViewOptions.UserEditable)
                                        {
                                            sheet[rows, columns + 1].Value = ModuleList[i].UserName;
                                            sheet[rows, columns + 1].Style = xlstyleNormal;
                                        }

                                        sheet[rows, columns + 2].Value = "       " + ModuleList[i].ProcessDataChannels[j].ChannelBits[k].text;
                                        sheet[rows, columns + 2].Style = xlstyleNormal;

                                        // A bit row takes its memory type from ParentChannel, so
                                        // it shows the type of the channel it belongs to.
                                        sheet[rows, columns + 3].Value = ModuleList[i].ProcessDataChannels[j].ChannelBits[k].ParentChannel.Type;
                                        sheet[rows, columns + 3].Style = xlstyleNormal;

                                        sheet[rows, columns + 4].Value = ModuleList[i].ProcessDataChannels[j].ChannelBits[k].DataType;
                                        sheet[rows, columns + 4].Style = xlstyleNormal;

                                        sheet[rows, columns + 5].Value = ModuleList[i].ProcessDataChannels[j].ChannelBits[k].LocalAddressDisplay;
                                        sheet[rows, columns + 5].Style = xlstyleNormal;

                                        sheet[rows, columns + 6].Value = ModuleList[i].ProcessDataChannels[j].ChannelBits[k].FieldBusAddress;
                                        sheet[rows, columns + 6].Style = xlstyleNormal;

                                        sheet[rows, columns + 7].Value = ModuleList[i].ProcessDataChannels[j].ChannelBits[k].MasterAddress;
                                        sheet[rows, columns + 7].Style = xlstyleNormal;
                                        rows++;
                                    }
                                }
                            }
                        }
                   
                    }
                    // The notes go one blank row below the last data row, for either of the two
                    // CC-Link ordering codes.
                    if (chosenHeader.OrderingCode == Constants.CCLinkOrderingCode || chosenHeader.OrderingCode == Constants.CCLinkRedundancyOrderingCode)
                    {
                        sheet[rows + 1, 1].Value = Resources.AddressMappingNote1;
                        sheet[rows + 2, 1].Value = Resources.AddressMappingNote2;
                    }
                    SaveExcel(book, fileName);
                    Mouse.OverrideCursor = null;

                }
            }
            catch (Exception)
            {
                // Rethrows unchanged, so export errors reach whoever ran the command.
                throw;
            }
        }
        /// <summary>
        /// Places the workbook next to the project. A path with an extension is treated as a file
        /// and its directory is used; a path without one is treated as the directory itself.
        /// Example: project "Line1" at "proj/Line1.mpj" with header user name "H1" gives
        /// "proj/Line1_H1.xlsx". Returns null when either input is null or empty.
        /// </summary>
        private string GenerateFileName(string projectName, string path)
        {
            try
            {
                if (string.IsNullOrEmpty(projectName) || string.IsNullOrEmpty(path))
                {
                    return null;
                }

                string extension = Path.GetExtension(path);
                string fileName = string.Empty;
                if (string.IsNullOrEmpty(extension))
                {
                    fileName = Path.Combine(path, (projectName + "_" + chosenHeader.UserName + ".xlsx"));
                }
                else
                {
                    fileName = Path.GetDirectoryName(path);
                    fileName = Path.Combine(fileName, (projectName + "_" + chosenHeader.UserName + ".xlsx"));
                }
                return fileName;
            }
            catch (Exception)
            {
                throw;
            }
        }
      
        /// <summary>
        /// Tries an exclusive read open. If another process holds the file, the IOException is
        /// logged and true is returned. A missing file, or a null name, counts as not open.
        /// </summary>
        private bool IsFileAlreadyOpen(string fileName)
        {
            FileStream stream = null;
            if (File.Exists(fileName))
            {
                try
                {

                    // FileShare.None makes the open fail while any other handle is open on the
                    // file. The finally block disposes the stream, so the probe itself never keeps
                    // the file locked.
                    stream = File.Open(fileName, FileMode.Open, FileAccess.Read, FileShare.None);
                    return false;

                }
                catch (IOException e)
                {
                    messageRepository.AddNewMessage(e.Message, MessageTypes.ERROR);
                    return true;
                }
                finally
                {
                    if (stream != null)
                        stream.Dispose();
                }

            }
            else
                return false;
        }
        /// <summary>
        /// Saves the book, logs the path as info and shows a success box. Access errors log the
        /// system message, other errors log a generic one, and neither is rethrown.
        /// </summary>
        private void SaveExcel(C1XLBook book, string filePath)
        {
            // A null or empty path skips saving without any log entry or success box.
            if (string.IsNullOrEmpty(filePath)) { return; }
            try
            {
                book.Save(filePath);
                messageRepository.AddNewMessage(string.Format(Resources.DataExportedToExcelAndSaved, filePath), MessageTypes.INFO);
                Mouse.OverrideCursor = null;
                new CustomDialogService().ShowMessageBox(Resources.ValuesHaveBeenExportedInExcel, Resources.Info, MIOMessageBoxButtons.OK, false);
            }
            catch (UnauthorizedAccessException uaccess)
            {
                messageRepository.AddNewMessage(uaccess.Message, MessageTypes.ERROR);
            }
            catch (Exception)
            {
                messageRepository.AddNewMessage(Resources.ErrorOccuredWhileSavingFile, MessageTypes.ERROR);
            }
        }

        /// <summary>
        /// Handles both the load and update commands. For header assemblies it first validates the
        /// mapping parameters. While the validate step is pending, it either fills the master table
        /// from the chosen make and model and returns, or reports that none is chosen. Otherwise it
        /// saves the project and builds the map, applying master settings only after every row has
        /// a device, no end address overflows and no master ranges overlap. Any exception shows one
        /// error box.
        /// </summary>
        private void BuildAddressMap()
        {
            try
            {
                if (chosenHeader.Header.RequiresHeaderAssembly)
                {
                    // Rounds parameters 1000 and 1001 before they are read below as fieldbus start
                    // addresses.
                    if (EnableUpdateButton || IsMaterMappingSupported)
                    {
                        ValidateUpdateAddressMap(null);
                    }
                    if (EnableValidateMappingParam)
                    {
                        if(IsMasterMappingEnable.Key.Equals("Yes")  && SelectedModel != "")
                        {
                            // Select returns the same setting objects it mutates, so this resets
                            // the header's stored entries for the chosen make and model. Each gets
                            // no master device, an empty fieldbus start, zeroed ends and points
                            // set to its minimum value.
                            MasterMappingMemoryTypes = selectedPLCSettings
                         .Where(m => m.Make == SelectedMaster && m.Model == selectedModel)
                         .Select(m => { m.SelectedDeviceName = null; m.FBStartAddress = ""; m.FBEndAddress = "0000";  m.MStartAddress = "0"; m.MEndAddress = "0"; m.FBPoints = (int)m.MinimumValue; return m; })
                         .ToList();

                            var RXYMappingParameter = MappingParametersList.Where(p => p.Number == 1000).FirstOrDefault();
                            var RWwrMappingParameter =
                                MappingParametersList.Where(p => p.Number == 1001).FirstOrDefault();
                       
                            if (IsMaterMappingSupported)
                            {
                                // RX/RY rows start at parameter 1000 and RWw/RWr rows at parameter
                                // 1001, written as four hex digits, so 32 becomes "0020". ToList
                                // only forces the lazy Select to run so the assignments happen.
                                MasterMappingMemoryTypes.Where(x => x.FBDeviceName.ToLower().Equals("rx") || x.FBDeviceName.ToLower().Equals("ry"))
                                .Select(m => { m.FBStartAddress = Int32.Parse(RXYMappingParameter.Value).ToString("X4"); return m; }).ToList();
                                MasterMappingMemoryTypes.Where(x => x.FBDeviceName.ToLower().Equals("rww") || x.FBDeviceName.ToLower().Equals("rwr"))
                               .Select(m => { m.FBStartAddress = Int32.Parse(RWwrMappingParameter.Value).ToString("X4"); return m; }).ToList();
                            }
                            // Validation is done: the table is shown, and the next update press
                            // takes the build path below.
                            EnableValidateMappingParam = false;
                            EnableUpdateButton = true;
                            IsTableVisible = true;
                        }else
                        {
                            // Validation was pending but the master mapping is No or no model is
                            // chosen, so the table stays hidden and update stays off.
                            new CustomDialogService().ShowMessageBox(Resources.MasterMakeModelNotSelected, Resources.Error, MIOMessageBoxButtons.OK, false);
                            EnableUpdateButton = false;
                            IsTableVisible = false;
                        }
                        return;
                    }
                }
                // Update is off during save and build; each master mapping outcome below turns it
                // back on.
                EnableUpdateButton = false;
                // The project is saved before the map is built.
                projectOrganiserViewModel.ExecuteSaveProject();
                if(IsMaterMappingSupported)
                {
                    if(IsMasterMappingEnable.Key.Equals("Yes"))
                    {
                        // TrueForAll returns true for an empty list, so a make and model with no
                        // rows passes these checks.
                        bool isMasterDeviceSelected = MasterMappingMemoryTypes.TrueForAll(x => x.SelectedDeviceName != null);
                        if (isMasterDeviceSelected)
                        {
                            bool isMasterDeviceaAddSet = MasterMappingMemoryTypes.TrueForAll(x => x.MEndAddress != "");
                            if (isMasterDeviceaAddSet)
                            {
                                // Holds the names of devices whose end address exceeds their
                                // range, joined by spaces; an empty string means none overflow.
                                string AddressOverflowingStr = string.Join(" ", CheckOverflowingEndAdress(MasterMappingMemoryTypes));
                                if (AddressOverflowingStr == string.Empty)
                                {
                                    // Only rows that share a master device name with another row
                                    // can overlap, so rows with a unique device name are dropped
                                    // before the pairwise check.
                                    var Overlaps = CheckOverlaps(MasterMappingMemoryTypes.GroupBy(i => i.SelectedDeviceName.Name).Where(group => group.Count() > 1).SelectMany(k => k).ToList());

                                    if (Overlaps.Count() == 0)
                                    {
                                        // The third argument is always true here, since this
                                        // branch runs only when the key is "Yes".
                                        offlineOperationsService.BuildAddressMap(chosenHeader.Header, MasterMappingMemoryTypes, IsMasterMappingEnable.Key.Equals("Yes"));
                                        EnableUpdateButton = true;
                                    }
                                    else
                                    {
                                        StringBuilder overlapLines = new StringBuilder();
                                        foreach (var item in Overlaps)
                                        {
                                            string  fieldName = item.Item1;
                                            string masterDeviceName = item.Item2;
                                            overlapLines.AppendLine(string.Format(Resources.MasterDeviceFieldDevice, fieldName, masterDeviceName));
                                        }
                                        // Each overlapping pair becomes one line of the message.
                                        // Update stays enabled so the user can correct the ranges
                                        // and retry.
                                        new CustomDialogService().ShowMessageBox(string.Format(Resources.OverlapInMasterAddress, overlapLines.ToString()), Resources.Error, MIOMessageBoxButtons.OK, false);
                                        EnableUpdateButton = true;
                                    }
                                }
                                else
                                {
                                    new CustomDialogService().ShowMessageBox(string.Format(Resources.FollowingEndAddressCalculated, AddressOverflowingStr), Resources.Error, MIOMessageBoxButtons.OK, false);
                                    EnableUpdateButton = true;
                                }
                            }
                            else
                            {
                                new CustomDialogService().ShowMessageBox(Resources.MasterDeviceStartAddressIsNotSet, Resources.Error, MIOMessageBoxButtons.OK, false);
                                EnableUpdateButton = true;
                            }
                        }
                        else
                        {
                            new CustomDialogService().ShowMessageBox(Resources.MasterDeviceMotSelectedForFieldBusDevice, Resources.Error, MIOMessageBoxButtons.OK, false);
                            EnableUpdateButton = true;
                        }
                    }else
                    {
                        offlineOperationsService.BuildAddressMap(chosenHeader.Header, null, false);
                    }
                }else
                {
                    offlineOperationsService.BuildAddressMap(chosenHeader.Header, null, false);
                }
            }
            catch (Exception)
            {
                // Failures in the save or the build itself also land here, with the same message
                // the constructor uses.
                new CustomDialogService().ShowMessageBox(Resources.FewFieldBusAddressesCannotDisplayed, Resources.Error, MIOMessageBoxButtons.OK, false);
                if(IsMaterMappingSupported)
                {
                    if (IsMasterMappingEnable.Key.Equals("Yes"))
                    {
                        EnableUpdateButton = true;
                    }
                }
            }
        }

        #region Public Members
        /// <summary>
        /// LoadedCommand stays null when master mapping is supported, so loading the view doesn't
        /// build anything.
        /// </summary>
        public ICommand LoadedCommand { get; set; }
        public ICommand UpdateAddressMappingCommand { get; set; }
        public ICommand ExportToExcelCommand { get; set; }
        public ICommand SelectionChangedCommand { get; set; }
        public ObservableCollection<ParameterModel> MappingParametersList
        {
            get { return mappingParametersList; }
            set
            {
                mappingParametersList = value;
                RaisePropertyChanged(nameof(MappingParametersList));
            }
        }
        /// <summary>
        /// Holds the header first, then its IO modules, as filled by LoadModuleList. The export and
        /// the filter both walk it in this order.
        /// </summary>
        public ObservableCollection<ModuleModel> ModuleList
        {
            get { return ioModuleCollection; }
            set
            {
                ioModuleCollection = value;
                RaisePropertyChanged(nameof(ModuleList));
            }
        }

        public bool Disposed { get; private set; }
        /// <summary>
        /// These visibilities are plain properties without change notification. They are set once
        /// in the constructor, before the view reads them.
        /// </summary>
        public Visibility MappingParametersVisibility { get; set; }
        public Visibility UpdateAddressMappingButtonVisibility { get; set; }
        public Visibility NoteVisibility { get; set; }
        public Visibility ColumnVisibility { get; set; }
        public ProductViewOptions ProductViewOption
        {
            get { return productViewOption; }
            set
            {
                productViewOption = value;
                RaisePropertyChanged(nameof(ProductViewOption));
            }
        }
        public string Title { get; set; }
        public int GridHeight { get; set; }
        public string ParameterValue { get; set; }

        /// <summary>
        /// Set to true by Dispose. The change notification lets the view react to the window model
        /// being disposed.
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
                RaisePropertyChanged(nameof(CloseSignal));
            }
        }
        public string Note { get; set; }
        /// <summary>
        /// Removes the messenger registration, then marks the object disposed. A repeated call
        /// unregisters again, but the guarded part runs only once.
        /// </summary>
        public void Dispose()
        {
            MessengerInstance.Unregister<NotificationMessage>(this, "ValidateUpdateAddressMap");
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (Disposed)
            {
                return;
            }

            if (disposing)
            {
                CloseSignal = true;
            }

            Disposed = true;
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Rebuilds ModuleList in place: the header goes at index 0, followed by the base rack's
        /// modules for header assemblies or the header's own module view models otherwise. Each
        /// non-null SlotNo is copied as text to SystemModuleSlotNo. It ends with FilterItems so the
        /// filtered views match the new list. Reusing the same collection keeps existing bindings
        /// attached.
        /// </summary>
        public void LoadModuleList()
        {
            try
            {
                if (ModuleList == null)
                {
                    ModuleList = new ObservableCollection<ModuleModel>();
                }
                
                    ModuleList.Clear();
                    ModuleList.Add(chosenHeader.Header);
                    // For a standalone header, its own slot becomes SystemModuleSlotNo. Under a
                    // header assembly, the header's value is left unchanged.
                    if (!chosenHeader.Header.RequiresHeaderAssembly)
                    {
                        ModuleList[0].SystemModuleSlotNo = ModuleList[0].SlotNo.ToString();
                    }

                    if (chosenHeader.Header.RequiresHeaderAssembly)
                    {
                        // Header assemblies read their modules from the organiser's chosen base
                        // rack, not from chosenHeader. The foreach cast requires every item to be
                        // an IOModuleModel.
                        if (projectOrganiserViewModel.ChosenBaseRack.BaseRackModel.IOModuleCollection != null)
                        {
                            foreach (IOModuleModel ioModelItem in projectOrganiserViewModel.ChosenBaseRack.BaseRackModel.IOModuleCollection)
                            {
                                if (ioModelItem.SlotNo != null)
                                {
                                    ioModelItem.SystemModuleSlotNo = ioModelItem.SlotNo.ToString();
                                }
                                ModuleList.Add(ioModelItem);
                            }
                        }
                    }
                    else if (chosenHeader.IOModuleCollection != null)
                    {
                        foreach (IOModuleViewModel ioModelItem in chosenHeader.IOModuleCollection)
                        {
                            if (ioModelItem.SlotNo != null)
                            {
                                ioModelItem.SystemModuleSlotNo = ioModelItem.SlotNo.ToString();
                            }
                            ModuleList.Add(ioModelItem.IOModule);
                        }
                }
                FilterItems();
            }
            catch (Exception)
            {
                throw;
            }
        }
        public bool EnableValidateMappingParam 
        {
            get
            {
                return enableValidateMappingParam;
            }
            set
            {
                enableValidateMappingParam = value;
                RaisePropertyChanged(nameof(EnableValidateMappingParam));
            }
        }

        public bool EnableUpdateButton
        {
            get
            {
                return enableUpdateButton;
            }
            set
            {
                enableUpdateButton = value;
                RaisePropertyChanged(nameof(EnableUpdateButton));
            }
        }
        #endregion
        #region Private Methods

        /// <summary>
        /// Collects the FBDeviceName of each setting whose hex end address passes the limit for its
        /// setting range: above 16383 for range 16, and above 8191 for range 4. Other ranges are
        /// never reported. Example: range 16 with end "4000" is 16384 and is listed, while "3FFF"
        /// is 16383 and is not.
        /// </summary>
        public static List<string> CheckOverflowingEndAdress(List<MasterPLCMappingSettings> devices)
        {
            List<string> overFlowingAddressList = new List<string>();
            devices.ForEach(x =>
            {
                if (x.SettingRange == 16 && Convert.ToInt32(x.FBEndAddress, 16) > 16383)
                {
                    overFlowingAddressList.Add(x.FBDeviceName);
                }
                else if (x.SettingRange == 4 && Convert.ToInt32(x.FBEndAddress, 16) > 8191)
                {
                    overFlowingAddressList.Add(x.FBDeviceName);
                }
            });
            return overFlowingAddressList;
        }

        /// <summary>
        /// Compares every pair once, since j starts after i, and reports pairs with the same master
        /// device name whose inclusive ranges intersect. Addresses are parsed as hex when the first
        /// device's notation is "HEX", and as decimal otherwise. Example in hex: 0010–001F and
        /// 001F–002F share 001F, because 0x10 &lt;= 0x2F and 0x1F &gt;= 0x1F.
        /// </summary>
        public static List<(string, string)> CheckOverlaps(List<MasterPLCMappingSettings> devices)
        {
            List<(string, string)> overlappingDevices = new List<(string, string)>();
            for (int i = 0; i < devices.Count; i++)
            {
                for (int j = i + 1; j < devices.Count; j++)
                {
                    MasterPLCMappingSettings device1 = devices[i];
                    MasterPLCMappingSettings device2 = devices[j];
                    if (device1.SelectedDeviceName.Name == device2.SelectedDeviceName.Name)
                    {
                        bool isConditionMet;
                        if(device1.SelectedDeviceName.Notation.Equals("HEX"))
                        {
                            isConditionMet = (Convert.ToInt32(device1.MStartAddress, 16) <= Convert.ToInt32(device2.MEndAddress, 16) &&
                                                Convert.ToInt32(device1.MEndAddress, 16) >= Convert.ToInt32(device2.MStartAddress, 16));
                        }else
                        {
                            isConditionMet = (Convert.ToInt32(device1.MStartAddress) <= Convert.ToInt32(device2.MEndAddress) &&
                                                Convert.ToInt32(device1.MEndAddress) >= Convert.ToInt32(device2.MStartAddress));
                        }
                        if (isConditionMet)
                        {
                            // Each entry is the master device name plus the second row's fieldbus
                            // device name. Distinct below drops repeated entries.
                            overlappingDevices.Add((device1.SelectedDeviceName.Name, device2.FBDeviceName));
                        }
                    }
                }
            }
            return overlappingDevices.Distinct().ToList();
        }


        /// <summary>
        /// Keeps only parameters whose group default text is "MAPPING PARAMETERS" in any letter
        /// case, and subscribes to each so that edits update the button state. Null or empty input
        /// clears the current list and keeps it, leaving an empty collection.
        /// </summary>
        private void LoadMappingParametersList(ObservableCollection<ParameterModel> parameterCollection)
        {
            if (parameterCollection == null || parameterCollection.Count <= 0)
            {
                MappingParametersList?.Clear();
                return;
            }
            try
            {
                MappingParametersList?.Clear();
                // A group with null default text is skipped rather than compared, so such
                // parameters never appear in the list.
                MappingParametersList = parameterCollection
                   .Where(p => p.Parameter.Group.DefaultText != null && p.Parameter.Group.DefaultText.ToUpper().Equals("MAPPING PARAMETERS")).ToObservableCollection<ParameterModel>();               
                foreach (ParameterModel item in MappingParametersList)
                {
                    item.PropertyChanged += Param_PropertyChanged;
                }
              
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Runs on any property change of a mapping parameter, but acts only when the parameter is
        /// dirty. Without master mapping (unsupported or set to No), a change makes update
        /// available and hides the old table. With master mapping Yes, it sends the user back
        /// through validation, because parameters 1000 and 1001 feed the table's start addresses.
        /// </summary>
        private void Param_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ParameterModel changedParamemter = sender as ParameterModel;
            if (changedParamemter.Parameter.Group.DefaultText != null && changedParamemter.Parameter.Group.DefaultText.ToUpper() == "MAPPING PARAMETERS".ToUpper())
            {
                if (changedParamemter.IsDirty)
                {
                    if(IsMaterMappingSupported == false || IsMasterMappingEnable.Key.ToLower().Equals("yes") == false)
                    {
                        EnableUpdateButton = true;
                        IsTableVisible = false;

                    }else
                    {
                        EnableValidateMappingParam = true;
                        EnableUpdateButton = false;
                    }
                }
            }
        }

        /// <summary>
        /// Each filter setter reruns FilterItems, so the grid reflects the change at once.
        /// </summary>
        public bool FilterIX
        {
            get
            {
                return filterIX;
            }
            set
            {
                filterIX = value;
                RaisePropertyChanged(nameof(FilterIX));
                FilterItems();
            }
        }
        public bool FilterQX
        {
            get
            {
                return filterQX;
            }
            set
            {
                filterQX = value;
                RaisePropertyChanged(nameof(FilterQX));
                FilterItems();
            }
        }
        public bool FilterIW
        {
            get
            {
                return filterIW;
            }
            set
            {
                filterIW = value;
                RaisePropertyChanged(nameof(FilterIW));
                FilterItems();
            }
        }
        public bool FilterQW
        {
            get
            {
                return filterQW;
            }
            set
            {
                filterQW = value;
                RaisePropertyChanged(nameof(FilterQW));
                FilterItems();
            }
        }
        public bool FilterSB
        {
            get
            {
                return filterSB;
            }
            set
            {
                filterSB = value;
                RaisePropertyChanged(nameof(FilterSB));
                FilterItems();
            }
        }

        #endregion

    }
}
