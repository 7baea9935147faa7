/*
 * Backs the dialog for adding a header to a project or editing an existing one. The add
 * constructor builds a two-level catalogue of header descriptions for one field bus, pre-selects
 * its first entry and proposes the lowest free station number. Tree selection arrives through
 * SelectionChangedCommand or a messenger notification, and both copy the chosen header's name and
 * station number into this view model's own fields. The edit constructor works on a clone of an
 * existing header and compares it against the project's other headers. AddHeaderCommand and the
 * Enter key both run AddHeader, which validates, calls the project management service and sets
 * CloseSignal on success.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Text.RegularExpressions;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight;
using IXRIFEN.CommComponent;
using IXRIFEN.MIO.DataControl.Repositories;
using IXRIFEN.MIO.Infrastructure;
using IXRIFEN.MIO.DataControlLogic;
using IXRIFEN.MIO.DataControlLogic.Models;
using static IXRIFEN.MIO.DataControlLogic.SystemSettings;
using IXRIFEN.MIO.View.Properties;
using IXRIFEN.MIO.View.Services;
using IXRIFEN.MIO.View.ViewModel;
using IXRIFEN.MIO.View.Views;


namespace IXRIFEN.MIO.View.TreeView
{
    public sealed class AddHeaderViewModel : ViewModelBase
    {
        #region Declarations

        private HeaderViewModel selectedHeader;
        private IList<HeaderViewModel> projectHeaders;
        private readonly IMessageDialogService messageDialogService;
        private readonly ICustomDialogService customDialogService;
        private IProjectRepository projectRepository;
        private readonly IProjectManagementService projectManagementService;
        /// <summary>
        /// Starts true for the add dialog; the edit constructor sets it to false, and
        /// HeaderSelectionChanged sets it to false whenever the chosen header requires a header
        /// assembly.
        /// </summary>
        private bool nonRedundantHeaderSelected = true;
        private RelayCommand<RoutedPropertyChangedEventArgs<object>> selectionChangedCommand;
        private string[] otherHeaderNames;
        private string title;
        private bool closeSignal;
        /// <summary>
        /// Backing field of UserName; the edit constructor writes it directly, so no change
        /// notification is raised there.
        /// </summary>
        public string userName;
        /// <summary>
        /// Backing field of StationNumber; ApplyDefaultStationNumber writes null here directly
        /// because the property setter drops null.
        /// </summary>
        private int? stationNumber;

        #endregion

        #region Constructor

        /// <summary>
        /// Add-mode constructor: projectHeaders are the headers already in the project and serve as
        /// the reference set for the default station number and the duplicate checks in
        /// ValidateData.
        /// </summary>
        public AddHeaderViewModel(int fieldBusId, IList<HeaderViewModel> projectHeaders,
                                    IProjectManagementService projetManagementService,
                                    IMessageDialogService dialogService,
                                    ICustomDialogService customDialogService,
                                    IProjectRepository projectRepository)
        {
            // Messages sent with the token "HeaderSelectionChanged" are routed to
            // HeaderSelectionChanged.
            MessengerInstance.Register<NotificationMessage<HeaderViewModel>>(this, "HeaderSelectionChanged",
                                                                             HeaderSelectionChanged);
            this.messageDialogService = dialogService;
            this.projectRepository = projectRepository;
            this.projectManagementService = projetManagementService;
            this.customDialogService = customDialogService;
            // Both lists must exist before ApplyDefaultStationNumber runs, since it takes free
            // numbers from StationNumberList.
            LoadComPortList();
            LoadStationNumberList();
            // FieldBusId is set before LoadHeaderCollection, which uses it to pick the field bus
            // name that filters the catalogue.
            this.FieldBusId = fieldBusId;
            // A null list is replaced by an empty one so ApplyDefaultStationNumber and
            // ValidateData can query it without null checks.
            this.projectHeaders = projectHeaders ?? new List<HeaderViewModel>(0);
            LoadHeaderCollection();
            // CanAddHeader keeps the command disabled when the catalogue's first group has no
            // entries.
            AddHeaderCommand = new RelayCommand(AddHeader, CanAddHeader);
            KeyUpCommand = new RelayCommand<KeyEventArgs>(KeyUp);
            HeaderListVisibility = Visibility.Visible;
            AddOkButton = IXRIFEN.MIO.View.Properties.Resources.Add;
            this.SelectedHeader = new HeaderViewModel();
            otherHeaderNames = projectHeaders == null ? null : projectHeaders.Select(h => h.UserName).ToArray();
            ApplyDefaultStationNumber();

            this.Title = Resources.AddHeader;
        }

        /// <summary>
        /// Edit-mode constructor: the dialog edits the name and station number of an existing
        /// header and later passes them to EditHeaderService.
        /// </summary>
        public AddHeaderViewModel(HeaderViewModel header, IProjectManagementService projectManagementService,
                                                IMessageDialogService messageDialogService,
                                                ICustomDialogService customDialogService,
                                                IProjectRepository projectRepository)
        {
            // Left empty in edit mode, since the tree is hidden and the command is built without
            // CanAddHeader.
            headerCollection =
                new ObservableCollection
                <KeyValuePair
                <string, Dictionary<string[], List<HeaderViewModel>>>>();
            LoadComPortList();
            LoadStationNumberList();
            // The dialog works on the result of Clone, and the service receives the new values
            // separately, so the header shown in the project stays unchanged until AddHeader
            // saves.
            this.SelectedHeader = (HeaderViewModel)header?.Clone();
            this.projectManagementService = projectManagementService;
            this.messageDialogService = messageDialogService;
            this.customDialogService = customDialogService;
            this.projectRepository = projectRepository;
            // The current values are copied into the fields so the text boxes start with them;
            // AddHeader later passes SelectedHeader.UserName as the old name and UserName as the
            // new one.
            userName = SelectedHeader.UserName;
            stationNumber = SelectedHeader.StationNumber;
            NonRedundantHeaderSelected = false;
            InEditMode = true;
            AddOkButton = Properties.Resources.OK;
            AddHeaderCommand = new RelayCommand(AddHeader);
            HeaderListVisibility = Visibility.Collapsed;
            // A header needing a header assembly reaches its project through its base rack; any
            // other header refers to the project directly.
            if (header.Header.RequiresHeaderAssembly)
            {
                // The edited header is left out of projectHeaders, so keeping its own name or
                // station number does not fail the duplicate checks in ValidateData.
                projectHeaders = header.BaseRack.Project?.HeaderCollection.Except(new List<HeaderViewModel> { header }).ToList();
                otherHeaderNames = SelectedHeader?.BaseRack.Project.HeaderCollection?.Select(h => h.UserName).ToArray();
            }
            else
            {
                projectHeaders = header.Project?.HeaderCollection.Except(new List<HeaderViewModel> { header }).ToList();
                otherHeaderNames = SelectedHeader?.Project.HeaderCollection?.Select(h => h.UserName).ToArray();
            }
            this.Title = Resources.Properties;
        }

        /// <summary>
        /// Proposes the lowest station number not used by any header in projectHeaders. For
        /// example, with headers on 1, 2 and 5 the free list is 3, 4, 6 through 255 and 3 is
        /// chosen.
        /// </summary>
        private void ApplyDefaultStationNumber()
        {
            IEnumerable<int?> assignedNumbers = projectHeaders.Select(h => h.StationNumber);
            // Null station numbers among the assigned ones remove nothing, since StationNumberList
            // holds only 1 to 255.
            List<int?> availableStationNumbers = StationNumberList.Except(assignedNumbers)?.ToList();
            // The field is cleared directly here, since the setter ignores null. Validation skips
            // the number when it is not applicable.
            if (!SelectedHeader.StationNumberApplicable)
            {
                stationNumber = null;
                RaisePropertyChanged("StationNumber");
                return;
            }
            // When all 255 numbers are taken the list is empty and the current StationNumber is
            // kept.
            if (availableStationNumbers != null && availableStationNumbers.Count() > 0)
            {
                StationNumber = availableStationNumbers[0];
            }
        }

        #endregion

        #region MultiRack properties

        public ICommand AddHeaderCommand { get; set; }
        public ICommand KeyUpCommand { get; set; }
        public bool InEditMode { get; set; }

        /// <summary>
        /// Bound by the view; the add constructor leaves it true, while edit mode and headers
        /// requiring a header assembly set it false.
        /// </summary>
        public bool NonRedundantHeaderSelected
        {
            get
            {
                return nonRedundantHeaderSelected;
            }
            set
            {
                nonRedundantHeaderSelected = value;
                RaisePropertyChanged("NonRedundantHeaderSelected");
            }
        }

        /// <summary>
        /// Setting this to true tells the bound view to close the dialog; AddHeader sets it only
        /// after a successful add or edit.
        /// </summary>
        public bool CloseSignal
        {
            get
            {
                return closeSignal;
            }
            set
            {
                Set(() => CloseSignal, ref closeSignal, value);
            }
        }
        public int FieldBusId { get; set; }
        /// <summary>
        /// Outer key is the catalogue group name; each inner key is a two-element array of icon
        /// path and ordering code, and its list holds that ordering code's versions, newest first.
        /// </summary>
        ObservableCollection<KeyValuePair<string, Dictionary<string[], List<HeaderViewModel>>>> headerCollection =
            new ObservableCollection<KeyValuePair<string, System.Collections.Generic.Dictionary<string[], System.Collections.Generic.List<HeaderViewModel>>>>();

        public ObservableCollection<KeyValuePair<string, Dictionary<string[], List<HeaderViewModel>>>> HeaderCollection
        {
            get
            {
                return headerCollection;
            }
            set
            {
                headerCollection = value;
                RaisePropertyChanged("HeaderCollection");
            }
        }

        /// <summary>
        ///     a name used in MIO to indentify uniquely a header instance <example>Ahh+2</example>
        /// </summary>
        public string UserName
        {
            get
            {
                return userName;
            }
            set
            {
                userName = value;
                RaisePropertyChanged("UserName");
            }
        }
        /// <summary>
        ///     title of view
        /// </summary>
        public string Title
        {
            get
            {
                return title;
            }
            set
            {
                Set(() => Title, ref title, value);
            }
        }

        /// <summary>
        /// Null assignments are ignored, so copying a header with no station number keeps the
        /// previous value; only ApplyDefaultStationNumber clears it, through the field.
        /// </summary>
        public int? StationNumber
        {
            get
            {
                return stationNumber;
            }
            set
            {
                if (value != null)
                {
                    stationNumber = value;
                    RaisePropertyChanged("StationNumber");
                }
            }
        }

        /// <summary>
        ///     used when adding header
        /// </summary>
        public string IPAddress
        {
            get
            {
                // Reads through to the selected header and returns null while none is selected.
                return selectedHeader == null ? null : selectedHeader.IPAddress;
            }

            set
            {
                selectedHeader.IPAddress = value;
                RaisePropertyChanged("IPAddress");
            }
        }

        /// <summary>
        ///     used when adding header
        /// </summary>
        public string COMPort
        {
            get
            {
                return selectedHeader == null ? null : selectedHeader.COMPort;
            }

            set
            {
                // Writes straight into the selected header without raising a change notification.
                selectedHeader.COMPort = value;
            }
        }

        public System.Windows.Visibility HeaderListVisibility { get; set; }

        public string AddOkButton { get; set; }

        public List<string> COMPortList { get; set; }

        public List<int> StationNumberList1 { get; set; }
        public List<int?> StationNumberList { get; set; }

        /// <summary>
        ///     used when editing header
        /// </summary>
        public CommunicationType CommunicationMode
        {
            get
            {
                // Passes straight through to SelectedHeader without change notification.
                return SelectedHeader.CommunicationMode;
            }

            set
            {
                SelectedHeader.CommunicationMode = value;
            }
        }

        /// <summary>
        /// Created on first access and reused after that.
        /// </summary>
        public RelayCommand<RoutedPropertyChangedEventArgs<object>> SelectionChangedCommand
        {
            get
            {
                return selectionChangedCommand ??
                       (selectionChangedCommand =
                       new RelayCommand<RoutedPropertyChangedEventArgs<object>>(e =>
                           {
                               OnSelectionChanged(e);
                           }));
            }
        }

        public HeaderViewModel SelectedHeader
        {
            get
            {
                return selectedHeader;
            }
            set
            {
                Set<HeaderViewModel>((() => SelectedHeader), ref selectedHeader, value);
            }
        }

        /// <summary>
        /// on Tree Selection Changed
        /// </summary>        
        private void OnSelectionChanged(RoutedPropertyChangedEventArgs<object> e)
        {
            // The tree's new selection is expected to be a HeaderViewModel; its name and station
            // number are copied into the dialog fields.
            SelectedHeader = (HeaderViewModel)e?.NewValue;
            this.UserName = SelectedHeader.UserName;
            StationNumber = SelectedHeader.StationNumber;
        }

        /// <summary>
        /// Sets the chosen header's UserName to its ordering code as the default name, then makes
        /// it the selection and proposes the lowest free station number, or clears it when the
        /// header has no station number.
        /// </summary>
        private void HeaderSelectionChanged(NotificationMessage<HeaderViewModel> message)
        {
            var headerSelected = message?.Content;
            if (headerSelected == null)
            {
                return;
            }
            // Headers that require a header assembly hide the station and name inputs bound to
            // this flag.
            NonRedundantHeaderSelected = !headerSelected.Header.RequiresHeaderAssembly;
            headerSelected.UserName = headerSelected.OrderingCode;
            SelectedHeader = headerSelected;
            this.UserName = SelectedHeader.UserName;
            StationNumber = SelectedHeader.StationNumber;
            // Runs after the copy on the line before, so the proposed free number replaces the
            // header's own value.
            ApplyDefaultStationNumber();
        }

        #endregion 

        #region Methods

        /// <summary>
        /// Filters the repository's header descriptions by the name of the field bus with Id
        /// FieldBusId, wraps each in a HeaderViewModel and groups them by Header.Group in key
        /// order. An unknown FieldBusId makes FirstOrDefault return null, and reading Name throws;
        /// the catch rethrows it.
        /// </summary>
        private void LoadHeaderCollection()
        {
            try
            {
                string fieldBusName = SystemSetting.FieldBuses.FirstOrDefault(f => f.Id == FieldBusId).Name;
                List<HeaderViewModel> downloadHeaderCollection =
                           HeaderReposiratory.HeaderDeviceDescriptionCollection
                           .Where(h => h.General.FieldBus.Trim() == fieldBusName.Trim())
                           .Select(hInfo => new HeaderViewModel(new HeaderModel(hInfo))).ToList();

                List<IGrouping<string, HeaderViewModel>> downloadHeaderCollectionGroups = 
                            downloadHeaderCollection.GroupBy(m => m.Header.Group).OrderBy(g => g.Key).ToList();
                foreach (IGrouping<string, HeaderViewModel> downloadHeaderGroup in downloadHeaderCollectionGroups)
                {
                    List<HeaderViewModel> downloadHeaderGroupList = downloadHeaderGroup.ToList();
                    if (downloadHeaderGroupList != null && downloadHeaderGroupList.Count > 0)
                    {
                        Dictionary<string[], List<HeaderViewModel>> headerList
                                            = new Dictionary<string[], List<HeaderViewModel>>();

                        // Within each group, one dictionary entry is made per ordering code; the
                        // arrays are new objects, so every key is distinct by reference.
                        foreach (IGrouping<string, HeaderViewModel> orderingCodeGroup in
                                                    downloadHeaderGroupList.GroupBy(m => m.OrderingCode).Distinct().ToList())
                        {
                            List<HeaderViewModel> categoryList = orderingCodeGroup.ToList();
                            if (categoryList != null && categoryList.Count > 0)
                            {
                                string[] data = new string[2];
                                // Versions are sorted descending, so index 0 of each list is the
                                // newest version.
                                categoryList = categoryList.OrderByDescending(x => x.VersionInfo).ToList();
                                // The icon comes from the first header of the whole group, so
                                // every ordering code in a group shows the same icon.
                                data[0] = downloadHeaderGroupList[0].IconPath;
                                data[1] = orderingCodeGroup.Key;
                                headerList.Add(data,categoryList);
                            }
                        }
                        HeaderCollection.Add(new KeyValuePair<string, Dictionary<string[], List<HeaderViewModel>>>(downloadHeaderGroup.Key, headerList));
                        
                        // Runs after each group is added but always targets the same item: the
                        // first entry of the first group's first ordering code, that is its newest
                        // version.
                        if (HeaderCollection?.Count > 0 && HeaderCollection[0].Value.Count != 0)
                        {
                            HeaderCollection[0].Value.FirstOrDefault().Value[0].IsSelected = true;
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
        ///     checks for correct and valid data
        /// </summary>        
        private bool ValidateData()
        {
            if (SelectedHeader == null)
            {
                customDialogService.ShowMessageBox(Resources.PleaseSelectHeader, Properties.Resources.Error,
                                                    IXRIFEN.MIO.Infrastructure.MIOMessageBoxButtons.OK);

                return false;
            }
            if (string.IsNullOrEmpty(UserName))
            {
                customDialogService.ShowMessageBox(Resources.UserNameCannotBeEmpty, Properties.Resources.Error,
                                                    IXRIFEN.MIO.Infrastructure.MIOMessageBoxButtons.OK);

                return false;
            }
            // UserName is non-empty by this point, so Length can be read safely.
            if (UserName.Length > 32)
            {
                customDialogService.ShowMessageBox(Resources.MaxCharactersForUserName, Properties.Resources.Error,
                                                    IXRIFEN.MIO.Infrastructure.MIOMessageBoxButtons.OK);
                return false;
            }
            // Requires a letter as the first character; only letters, digits, '_', '-' and '.' are
            // allowed. The last character must be a letter or digit, or an underscore not preceded
            // by '-' or '.'. An earlier check caps the length at 32 characters. For example
            // "Ahh_2" passes, while "2Ahh", "Ahh-" and "Ahh-_" fail.
            if (!Regex.IsMatch(UserName, @"^(?=[a-zA-Z])[-\w.]{0,32}([a-zA-Z\d]|(?<![-.])_)$"))
            {
                customDialogService.ShowMessageBox(Resources.UserNameInvalid, Properties.Resources.Error,
                                                    IXRIFEN.MIO.Infrastructure.MIOMessageBoxButtons.OK);
                return false;
            }
            // Names are compared ignoring case, so "AHH" clashes with an existing "ahh". Both
            // branches read UserName, one through a BaseRackViewModel cast.
            if (projectHeaders.Any(header => header.GetType().Equals(typeof(BaseRackViewModel)) ? ((BaseRackViewModel)header).UserName.Equals(UserName, StringComparison.InvariantCultureIgnoreCase) :
                                       header.UserName.Equals(UserName, StringComparison.InvariantCultureIgnoreCase)))
            {
                customDialogService.ShowMessageBox(Resources.UserNameAlreadyExists, Properties.Resources.Error,
                                                   IXRIFEN.MIO.Infrastructure.MIOMessageBoxButtons.OK);
                return false;
            }
            // Only headers with a station number need a chosen, unused one; others pass regardless
            // of StationNumber.
            if (SelectedHeader.StationNumberApplicable)
            {
                if (StationNumber == null)
                {
                    customDialogService.ShowMessageBox(Resources.PleaseSelectStationNumber, Properties.Resources.Error,
                                                        IXRIFEN.MIO.Infrastructure.MIOMessageBoxButtons.OK);
                    return false;
                }
                // Headers in projectHeaders without a station number never conflict.
                if (projectHeaders.Any(header => header.StationNumber != null && header.StationNumber.Value == StationNumber.Value))
                {
                    customDialogService.ShowMessageBox(Resources.StationNumberAlreadyInUse, Properties.Resources.Error,
                                                        IXRIFEN.MIO.Infrastructure.MIOMessageBoxButtons.OK);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        ///     when addBaseBtn is clicked
        /// </summary>
        private void AddHeader()
        {
            if (!ValidateData()) return;
            if (InEditMode)
            {
                if (!SelectedHeader.Header.RequiresHeaderAssembly)
                {
                    // Passes the name before editing, from the clone, together with the new
                    // UserName and StationNumber, so the service can find the header by its old
                    // name.
                    projectManagementService.EditHeaderService(SelectedHeader.OrderingCode, SelectedHeader.Header.VersionInfo, SelectedHeader.UserName, UserName, StationNumber);
                }
            }
            else
            {
                if (SelectedHeader.Header.RequiresHeaderAssembly)
                {
                    // The field bus is set before the assembly dialog receives the header.
                    SelectedHeader.Header.FieldBusId = FieldBusId;
                    SelectHeaderAssemblyViewModel shvm = new SelectHeaderAssemblyViewModel(SelectedHeader, projectManagementService, customDialogService, projectHeaders);
                    customDialogService.ShowDialog(typeof(SelectHeaderAssemblyView), shvm);
                    if (!shvm.IsHeaderAssemblyAdded) return;
                }
                else
                {
                    // Copies the dialog values into the header just before it is handed to
                    // AddHeaderService.
                    SelectedHeader.StationNumber = StationNumber;
                    SelectedHeader.UserName = UserName;
                    SelectedHeader.Header.FieldBusId = FieldBusId;
                    projectManagementService.AddHeaderService(SelectedHeader?.Header);
                }
            }
            CloseSignal = true;
        }

        /// <summary>
        /// True only when the catalogue's first group holds at least one ordering code, which is
        /// the entry LoadHeaderCollection pre-selects.
        /// </summary>
        bool CanAddHeader()
        {
            if (HeaderCollection != null && HeaderCollection?.Count > 0 && HeaderCollection[0].Value.Count != 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Enter calls AddHeader directly, so it runs even when CanAddHeader would disable the
        /// button; ValidateData still applies.
        /// </summary>
        private void KeyUp(KeyEventArgs obj)
        {
            if (obj.Key == Key.Return)
            {
                AddHeader();
            }
        }

        /// <summary>
        /// Load ComPort List
        /// </summary>
        private void LoadComPortList()
        {
            // Offers COM1 through COM32.
            COMPortList = new List<string>();
            for (int commPortNo = 1; commPortNo <= 32; commPortNo++)
            {
                COMPortList.Add("COM" + commPortNo);
            }
        }

        /// <summary>
        /// Holds 1 through 255 as nullable ints so Except can compare them with the headers'
        /// nullable station numbers in ApplyDefaultStationNumber.
        /// </summary>
        private void LoadStationNumberList()
        {
            StationNumberList = new List<int?>();
            for (int stationNo = 1; stationNo <= 255; stationNo++)
            {
                StationNumberList.Add(stationNo);
            }
        }

        /// <summary>
        /// Validate IP Address
        /// </summary>
        /// <param name="value"> Text Changed in IP Address Text Box</param>
        /// <returns>Always true</returns>
        private bool IsIPAddressValid(string value)
        {
            // Returns true for any input.
            return true;
        }

        /// <summary>
        /// Validate Station Number
        /// </summary>
        private bool IsStationNumberValid(int value)
        {
            // Returns true for any value.
            return true;
        }
        #endregion
    }
}
