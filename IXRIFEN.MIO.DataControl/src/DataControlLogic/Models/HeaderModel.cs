#region NameSpaces

using IXRIFEN.MIO.DataControl.Models;
using IXRIFEN.MIO.Infrastructure;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using Constants = IXRIFEN.MIO.Infrastructure.Constants;

#endregion NameSpaces

namespace IXRIFEN.MIO.DataControlLogic.Models
{
    /// <summary>
    /// Model of one header station. It wraps the stored Header and owns the station's IO modules;
    /// Header.IOModules is kept in the same order as IOModuleCollection.
    /// </summary>
    public class HeaderModel : ModuleModel
    {
        #region Private Fields

        /// <summary>
        /// The underlying header record; most overridden properties read and write through it.
        /// </summary>
        private Header header;

        private ProjectModel project;
        private BaseRackModel baseRack;
        private ObservableCollection<IOModuleModel> ioModuleCollection;
        private bool isOnline;
        private bool outputTestModeEnabled;
        private bool configDataInvalid;
        private bool dynamicParamswithValueDetected;
        private bool forcedOutputDetected;
        private bool isGxWorks3Project;

        public event EventHandler PropertiesChanged;

        #endregion Private Fields

        #region Protected Members

        /// <summary>
        /// Snapshot of the module list at the last accept; the header is dirty while the list
        /// differs from it in order or by reference.
        /// </summary>
        protected ObservableCollection<IOModuleModel> originalIOModuleCollection;

        /// <summary>
        /// IW and QW offsets of the serial module captured before a module operation, so its Modbus
        /// query addresses can be moved by the same amount afterwards.
        /// </summary>
        protected int PreviousOffsetIW { get; set; }
        protected int PreviousOffsetQW { get; set; }

        #endregion Protected Members

        #region Constructor

        /// <summary>
        /// An empty header with an empty module list. No collection handler is attached, so a
        /// derived model attaches its own after building.
        /// </summary>
        public HeaderModel()
        {
            header = new Header();
            header.IOModules = new List<IOModule>();
            ModuleChannelSizes = new ModuleChannelSizes();
            IOModuleCollection = new ObservableCollection<IOModuleModel>();
            originalIOModuleCollection = new ObservableCollection<IOModuleModel>();
        }

        public HeaderModel(Header header) : this(header, false)
        {
        }

        /// <summary>
        /// Builds the model of a stored or uploaded header. The upload flag is passed on to
        /// parameter building, where uploaded values are matched by index and subindex.
        /// </summary>
        public HeaderModel(Header header, bool isUpload)
        {
            this.header = header;
            if (this.header.IOModules == null)
            {
                this.header.IOModules = new List<IOModule>();
            }
            originalPosition = header.Position;
            origiralUserName = header.UserName;
            RequiresHeaderAssembly = header.RequiresHeaderAssembly;
            UpdateFromDeviceDescription(isUpload: isUpload);

            IOModuleCollection = new ObservableCollection<IOModuleModel>();
            BuildIOModuleList(isUpload);
            CalculateLocalAddresses();

            // Handlers are attached only after the build, so modules added while building do not
            // mark the header dirty.
            originalIOModuleCollection = new ObservableCollection<IOModuleModel>(IOModuleCollection);
            IOModuleCollection.CollectionChanged += IOModuleCollection_CollectionChanged;
        }

        /// <summary>
        /// Builds a new header from a catalogue entry; ordering code and version are taken from it.
        /// </summary>
        public HeaderModel(HeaderInfo headerInfo)
        {
            header = new Header(headerInfo.General.RequiresHeaderAssembly);
            header.IOModules = new List<IOModule>();
            IOModuleCollection = new ObservableCollection<IOModuleModel>();
            UpdateFromDeviceDescription(headerInfo);
            CalculateLocalAddresses();

            originalIOModuleCollection = new ObservableCollection<IOModuleModel>();
            IOModuleCollection.CollectionChanged += IOModuleCollection_CollectionChanged;
        }

        /// <summary>
        /// Copies the catalogue values into the model. Without a catalogue entry the header is
        /// looked up by ordering code, then by version; the fieldbus narrows the choice when the
        /// same ordering code is described for several fieldbuses.
        /// </summary>
        private void UpdateFromDeviceDescription(HeaderInfo headerInfo = null, bool isUpload = false)
        {
            if (headerInfo == null)
            {
                List<HeaderInfo> matchingHeaders = HeaderReposiratory.HeaderDeviceDescriptionCollection.Where(h => h.General.OrderingCode.Equals(header.OrderingCode)).ToList();
                string fieldBusName = SystemSettings.SystemSetting?.FieldBuses?.FirstOrDefault(f => f.Id == header.FieldBusId)?.Name;
                if (fieldBusName != null && matchingHeaders.Any(h => fieldBusName.Equals(h.General.FieldBus)))
                {
                    matchingHeaders = matchingHeaders.Where(h => fieldBusName.Equals(h.General.FieldBus)).ToList();
                }
                var imagePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "IXRIFEN", "IOConfigurator", "Headers");
                if (matchingHeaders.Count > 0)
                {
                    headerInfo = matchingHeaders.FirstOrDefault(h => h.General.Version == header.VersionInfo);
                    if (headerInfo == null)
                    {
                        // Version mismatch: collections are emptied and sizes zeroed so callers
                        // read empty data, not stale data.
                        IsVersionMismatched = true;
                        IsUnknown = false;
                        Name = Constants.VersionMismatchedHeaderModuleName;
                        IconPath = Path.Combine(imagePath, header.OrderingCode, header.OrderingCode + Constants.VersionMismatchedModuleIcon);
                        ImagePath = Path.Combine(imagePath, header.OrderingCode, header.OrderingCode + Constants.VersionMismatchedModuleImage);
                        SetEmptyDescription();
                        return;
                    }
                }
                else
                {
                    // No description with this ordering code exists.
                    IsUnknown = true;
                    IsVersionMismatched = false;
                    Name = Constants.UnKnownHeaderModuleName;
                    IconPath = Path.Combine(imagePath, Constants.UnknownHeaderIcon);
                    ImagePath = Path.Combine(imagePath, Constants.UnknownHeaderImage);
                    SetEmptyDescription();
                    return;
                }
            }
            else
            {
                OrderingCode = headerInfo.General.OrderingCode;
                VersionInfo = headerInfo.General.Version;
            }
            HeaderGeneral general = headerInfo.General;
            Name = general.Name;
            Group = general.Group?.ToString();
            ImagePath = general.Image;
            IconPath = general.Icon;
            Description = general.Description?.ToString();
            SystemCurrentConsumption = general.SystemCurrentConsumption_mA;
            DeviceDescriptionPresent = true;
            ModuleType = general.ModuleType;
            DeviceDriverUsed = general.DeviceDriverUsed;
            ModuleDefinedWithStructure = general.ModuleDefinedWithStructure;
            // A missing byte order falls back to "I".
            ByteOrder = general.ByteOrder ?? "I";
            RequiresHeaderAssembly = general.RequiresHeaderAssembly;
            Adapters = general.Adapters;
            TabSettings = general.TabSettings;
            SecuritySettings = general.SecuritySettings;
            Specifications = headerInfo.Specifications;
            MaxNumberOfIOModules = general.MaxNumberOfIOModules;
            MaxNumberOfDynamicParameterEntries = general.MaxNumberOfDynamicParameterEntries;
            MaxNumberOfForcedOutputEntries = general.MaxNumberOfForcedOutputEntries;
            StationNumberApplicable = general.StationNumberApplicable;
            StationNumberVisibility = general.StationNumberApplicable ? "Visible" : "Collapsed";
            EthernetSupport = general.EthernetSupport;
            ReservedModuleSupported = general.ReservedModuleSupported;
            SupportedAssemblies = general.SupportedAssemblies;
            AMDFilePresent = general.AMDFilePresent;
            MappingParametersRequired = general.MappingParametersRequired;
            MasterMappingSupported = general.MasterMappingSupported;
            MappingRelationshipList = headerInfo.MappingRelationships;
            if (headerInfo.MasterMapping != null)
            {
                // One settings row per fieldbus memory type of every master, and one rule set per
                // master.
                MasterMemoryMappingList = headerInfo.MasterMapping.SelectMany(m => m.FieldBusMemoryTypes.Select(fbMT => new MasterPLCMappingSettings(m.MasterInfo, fbMT))).ToList();
                SelectedMasterMappingRelationShipList = headerInfo.MasterMapping.Select(m => new MasterMappingRelationShips(m.MasterInfo, m.MappingRelationships?.ToList())).ToList();
            }

            DeviceMemoryInfo = headerInfo.DeviceMemoryInfo?.Select(dmt => new DeviceMemoryTypeModel(dmt)).ToList() ?? new List<DeviceMemoryTypeModel>();
            ErrorCodeList = headerInfo.ErrorCodes?.ToList() ?? new List<ErrorCode>();
            HeaderDiagnosticList = headerInfo.HeaderDiagnosticParameters?.ToList();
            SlotDiagnosticList = headerInfo.SlotDiagnosticParameters?.ToList();
            ModuleChannelSizes = GetModuleChannelSizedFromDeviceMemoryInfo(DeviceMemoryInfo);
            ProcessDataChannels = headerInfo.ProcessDataChannels?.Select(c => new ChannelModel(c)).ToList() ?? new List<ChannelModel>();
            FilteredProcessDataChannels = new ObservableCollection<ChannelModel>();
            if (headerInfo.Parameters != null)
            {
                // Only parameters marked for download are wrapped here.
                DownloadableParameters = headerInfo.Parameters.Where(p => p.DownloadEvent == ParameterEvent.DownLoad).Select(p => new ParameterModel(p)).ToList();
                // A copy of the list, so building does not change the shared catalogue list.
                BuildParametersList(new List<Parameter>(headerInfo.Parameters), header.Parameters, isUpload);
            }
            ModuleChannelSizes = GetModuleChannelSizedFromDeviceMemoryInfo(DeviceMemoryInfo);
        }

        /// <summary>
        /// Empty collections and zero sizes for a header without a matching description.
        /// </summary>
        private void SetEmptyDescription()
        {
            DeviceDescriptionPresent = false;
            ErrorCodeList = new List<ErrorCode>();
            DeviceMemoryInfo = new List<DeviceMemoryTypeModel>();
            ProcessDataChannels = new List<ChannelModel>();
            FilteredProcessDataChannels = new ObservableCollection<ChannelModel>();
            DownloadableParameters = new List<ParameterModel>();
            ModuleChannelSizes = new ModuleChannelSizes();
        }

        #endregion Constructor

        #region Properties

        /// <summary>
        /// Header
        /// </summary>
        public Header Header
        {
            get { return header; }
        }

        public ObservableCollection<IOModuleModel> IOModuleCollection
        {
            get { return ioModuleCollection; }
            set
            {
                ioModuleCollection = value;
                RaisePropertyChanged("IOModuleCollection");
            }
        }

        public ProjectModel Project
        {
            get { return project; }
            set
            {
                if (project == value)
                {
                    return;
                }
                project = value;
                RaisePropertyChanged("Project");
            }
        }

        public BaseRackModel BaseRack
        {
            get { return baseRack; }
            set
            {
                if (baseRack == value)
                {
                    return;
                }
                baseRack = value;
                RaisePropertyChanged("BaseRack");
            }
        }

        public override string OrderingCode
        {
            get { return Header.OrderingCode; }
            set
            {
                Header.OrderingCode = value;
                RaisePropertyChanged("OrderingCode");
            }
        }

        public override string VersionInfo
        {
            get { return Header.VersionInfo; }
            set { Header.VersionInfo = value; }
        }

        public override string Name
        {
            get { return Header.Name; }
            set
            {
                Header.Name = value;
                RaisePropertyChanged("Name");
            }
        }

        /// <summary>
        /// A changed name marks the header dirty and is reported through PropertiesChanged.
        /// </summary>
        public override string UserName
        {
            get { return Header.UserName; }
            set
            {
                if (Header.UserName != value)
                {
                    IsDirty = true;
                    Header.UserName = value;
                    RaisePropertyChanged("UserName");
                    PropertiesChanged?.Invoke(this, new EventArgs());
                }
            }
        }

        public int? StationNumber
        {
            get { return Header.StationNumber; }
            set
            {
                if (Header.StationNumber != value)
                {
                    IsDirty = true;
                    Header.StationNumber = value;
                    RaisePropertyChanged("StationNumber");
                    PropertiesChanged?.Invoke(this, new EventArgs());
                }
            }
        }

        /// <summary>
        /// Going back to the accepted position clears the dirty flag.
        /// </summary>
        public int Position
        {
            get { return Header.Position; }
            set
            {
                IsDirty = originalPosition != value;
                Header.Position = value;
                RaisePropertyChanged("Position");
            }
        }

        /// <summary>
        /// A header that is not in a rack has no stored slot; the device addresses it as slot 0.
        /// </summary>
        public override int? SlotNo
        {
            get { return Header.SlotNo ?? 0; }
            set
            {
                Header.SlotNo = value;
                RaisePropertyChanged("SlotNo");
            }
        }

        public override string SystemModuleSlotNo
        {
            get { return Header.SystemModuleSlotNo; }
            set
            {
                Header.SystemModuleSlotNo = value;
                RaisePropertyChanged("SystemModuleSlotNo");
            }
        }

        public override int ModuleType
        {
            get { return Header.ModuleType; }
            set
            {
                Header.ModuleType = value;
                RaisePropertyChanged("ModuleType");
            }
        }

        public override int DeviceDriverUsed
        {
            get { return Header.DeviceDriverUsed; }
            set
            {
                Header.DeviceDriverUsed = value;
                RaisePropertyChanged("DeviceDriverUsed");
            }
        }

        public override int ModuleDefinedWithStructure
        {
            get { return Header.ModuleDefinedWithStructure; }
            set
            {
                Header.ModuleDefinedWithStructure = value;
                RaisePropertyChanged("ModuleDefinedWithStructure");
            }
        }

        public override string ByteOrder
        {
            get { return Header.ByteOrder; }
            set
            {
                Header.ByteOrder = value;
                RaisePropertyChanged("ByteOrder");
            }
        }

        public override List<Parameter> ProjectParameters
        {
            get { return Header.Parameters; }
            set { Header.Parameters = value; }
        }

        public override List<ErrorCode> ErrorCodeList
        {
            get { return Header.ErrorCodeList; }
            set
            {
                Header.ErrorCodeList = value;
                RaisePropertyChanged("ErrorCodeList");
            }
        }

        public override List<DiagnosticParameter> HeaderDiagnosticList
        {
            get { return Header.HeaderDiagnosticList; }
            set { Header.HeaderDiagnosticList = value; }
        }

        public override List<DiagnosticParameter> SlotDiagnosticList
        {
            get { return Header.SlotDiagnosticList; }
            set { Header.SlotDiagnosticList = value; }
        }

        /// <summary>
        /// The header stores the mode as its integer value.
        /// </summary>
        public CommComponent.CommunicationType CommunicationMode
        {
            get { return (CommComponent.CommunicationType)Header.CommunicationMode; }
            set
            {
                Header.CommunicationMode = (int)value;
                RaisePropertyChanged("CommunicationMode");
            }
        }

        public string COMPort
        {
            get { return Header.COMPort; }
            set
            {
                Header.COMPort = value;
                RaisePropertyChanged("COMPort");
            }
        }

        public string IPAddress
        {
            get { return Header.IPAddress; }
            set
            {
                Header.IPAddress = value;
                RaisePropertyChanged("IPAddress");
            }
        }

        public string NetworkInterfaceId { get; set; }

        public string NetworkInterfacePhysicalAddress { get; set; }

        /// <summary>
        /// Kept on the header record, which is not saved, so it is set again after a load.
        /// </summary>
        public int FieldBusId
        {
            get { return Header.FieldBusId; }
            set { Header.FieldBusId = value; }
        }

        public int MaxNumberOfIOModules
        {
            get { return Header.MaxNumberOfIOModules; }
            set { Header.MaxNumberOfIOModules = value; }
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

        public bool OutputTestModeEnabled
        {
            get { return outputTestModeEnabled; }
            set
            {
                outputTestModeEnabled = value;
                RaisePropertyChanged("OutputTestModeEnabled");
            }
        }

        public bool ConfigDataInvalid
        {
            get { return configDataInvalid; }
            set
            {
                configDataInvalid = value;
                RaisePropertyChanged("ConfigDataInvalid");
            }
        }

        public bool DynamicParamswithValueDetected
        {
            get { return dynamicParamswithValueDetected; }
            set
            {
                dynamicParamswithValueDetected = value;
                RaisePropertyChanged("DynamicParamswithValueDetected");
            }
        }

        public bool ForcedOutputDetected
        {
            get { return forcedOutputDetected; }
            set
            {
                forcedOutputDetected = value;
                RaisePropertyChanged("ForcedOutputDetected");
            }
        }

        public bool IsGxWorks3Project
        {
            get { return isGxWorks3Project; }
            set
            {
                isGxWorks3Project = value;
                RaisePropertyChanged("IsGxWorks3Project");
            }
        }

        public bool StationNumberApplicable { get; set; }

        public string StationNumberVisibility { get; set; }

        /// <summary>
        /// Display text of the catalogue group.
        /// </summary>
        public string Group { get; set; }

        public List<Adapter> Adapters { get; set; }

        public List<TabSetting> TabSettings { get; set; }

        public SecuritySettings SecuritySettings { get; set; }

        public Assembly[] SupportedAssemblies { get; set; }

        public int MaxNumberOfDynamicParameterEntries { get; set; }

        public int MaxNumberOfForcedOutputEntries { get; set; }

        public bool EthernetSupport { get; set; }

        public bool ReservedModuleSupported { get; set; }

        public bool AMDFilePresent { get; set; }

        public bool MappingParametersRequired { get; set; }

        public bool MasterMappingSupported { get; set; }

        public MappingRelationship[] MappingRelationshipList { get; set; }

        public List<MasterMappingRelationShips> SelectedMasterMappingRelationShipList { get; set; }

        public List<MasterPLCMappingSettings> MasterMemoryMappingList { get; set; }

        /// <summary>
        /// Totals in bytes of the station's channels per area, header and modules together; set by
        /// CalculateSizesOfChannel.
        /// </summary>
        public int SizeOfIXInBytes { get; set; }
        public int SizeOfIWInBytes { get; set; }
        public int SizeOfQXInBytes { get; set; }
        public int SizeOfQWInBytes { get; set; }
        public int SizeOfSBInBytes { get; set; }

        #endregion Properties

        /// <summary>
        /// Takes the current name, position, parameters and module list as the new baseline.
        /// </summary>
        public override void AcceptChanges()
        {
            foreach (var ioModule in IOModuleCollection)
            {
                ioModule.AcceptChanges();
            }
            origiralUserName = UserName;
            originalPosition = Position;
            if (ParametersList != null)
            {
                foreach (var param in ParametersList)
                {
                    param.ResetParameterDirtyFlag();
                }
            }
            originalIOModuleCollection = new ObservableCollection<IOModuleModel>(IOModuleCollection);
            IsDirty = false;
        }

        #region Methods

        /// <summary>
        /// Appends the module, or inserts it at the 0-based index pos. Positions are 1-based; only
        /// modules with an ID that are not reserved get a slot number, reserved modules show "R"
        /// and modules without an ID show "x".
        /// </summary>
        public void AddIOModule(IOModuleModel ioModuleModel, int pos = -1)
        {
            GetPreviousMemoryDetails();
            if (pos < 0 || pos > IOModuleCollection.Count)
            {
                pos = IOModuleCollection.Count;
            }
            ioModuleModel.Position = pos + 1;
            if (ioModuleModel.HasID && !ioModuleModel.IOModule.IsReserved)
            {
                // One above the highest slot before the insertion point.
                ioModuleModel.SlotNo = (IOModuleCollection.Take(pos).Max(m => m.SlotNo) ?? 0) + 1;
                ioModuleModel.SystemModuleSlotNo = string.Empty;
            }
            else
            {
                ioModuleModel.SlotNo = null;
                ioModuleModel.SystemModuleSlotNo = ioModuleModel.HasID ? "R" : "x";
            }
            // Modules after the insertion point move down one position; their slots grow only
            // when the new module takes a slot.
            foreach (var ioModule in IOModuleCollection.Skip(pos))
            {
                ioModule.Position = ioModule.Position + 1;
                if (ioModuleModel.SlotNo != null && ioModule.SlotNo != null)
                {
                    ioModule.SlotNo = ioModule.SlotNo + 1;
                }
            }
            ioModuleModel.Header = this;
            IOModuleCollection.Insert(pos, ioModuleModel);
            Header.IOModules.Insert(pos, ioModuleModel.IOModule);

            ioModuleModel.ChannelVisible();
            ioModuleModel.UpdateDeviceMemoryInfo();
            // Offsets come first, because the addresses are derived from them; every module from
            // the new one to the end gets new addresses.
            CalculateOffsets();
            RecalculateLocalAddressesFrom(pos);
            CalculateSizesOfChannel();
            ResetModbusQueryOffset(PreviousOffsetIW, PreviousOffsetQW, IOModuleCollection);
        }

        /// <summary>
        /// Removes the module; the modules after it move up one position, and up one slot when the
        /// removed module held a slot.
        /// </summary>
        public void DeleteModule(IOModuleModel ioModuleModel)
        {
            GetPreviousMemoryDetails();
            if (ioModuleModel == null || IOModuleCollection == null)
            {
                return;
            }
            int index = IOModuleCollection.IndexOf(ioModuleModel);
            if (index < 0)
            {
                return;
            }
            foreach (var ioModule in IOModuleCollection.Skip(index + 1))
            {
                ioModule.Position = ioModule.Position - 1;
                if (ioModuleModel.SlotNo != null && ioModule.SlotNo != null)
                {
                    ioModule.SlotNo = ioModule.SlotNo - 1;
                }
            }
            IOModuleCollection.RemoveAt(index);
            Header.IOModules.Remove(ioModuleModel.IOModule);

            CalculateOffsets();
            RecalculateLocalAddressesFrom(index);
            CalculateSizesOfChannel();
            ResetModbusQueryOffset(PreviousOffsetIW, PreviousOffsetQW, IOModuleCollection);
        }

        /// <summary>
        /// Swaps the module with the one before it.
        /// </summary>
        public void MoveUpModule(IOModuleModel selectedModule)
        {
            int index = (selectedModule == null || IOModuleCollection == null) ? -1 : IOModuleCollection.IndexOf(selectedModule);
            if (index <= 0)
            {
                return;
            }
            MoveModule(index, index - 1);
        }

        /// <summary>
        /// Swaps the module with the one after it.
        /// </summary>
        public void MoveDownModule(IOModuleModel selectedModule)
        {
            int index = (selectedModule == null || IOModuleCollection == null) ? -1 : IOModuleCollection.IndexOf(selectedModule);
            if (index < 0 || index >= IOModuleCollection.Count - 1)
            {
                return;
            }
            MoveModule(index, index + 1);
        }

        private void MoveModule(int oldIndex, int newIndex)
        {
            GetPreviousMemoryDetails();
            IOModuleCollection.Move(oldIndex, newIndex);
            UpdateSlotNumbers();
            // The stored list follows the new order.
            Header.IOModules.Clear();
            Header.IOModules.AddRange(IOModuleCollection.Select(m => m.IOModule));
            CalculateOffsets();
            RecalculateLocalAddressesFrom(Math.Min(oldIndex, newIndex));
            ResetModbusQueryOffset(PreviousOffsetIW, PreviousOffsetQW, IOModuleCollection);
        }

        public void UpdateSlotNumberAfterReservingIOModule(IOModuleModel ioModule)
        {
            UpdateSlotNumbers();
        }

        public void UpdateSlotNumberAfterUnreservingIOModule(IOModuleModel ioModule)
        {
            UpdateSlotNumbers();
        }

        /// <summary>
        /// Renumbers positions from 1 and slots over the modules that have an ID and are not
        /// reserved. Example: at position 5, with one module without an ID and one reserved module
        /// before it, the slot number is 3.
        /// </summary>
        private void UpdateSlotNumbers()
        {
            int slotNo = 0;
            for (int i = 0; i < IOModuleCollection.Count; i++)
            {
                var ioModule = IOModuleCollection[i];
                // Set only on a change, because setting the position also sets the dirty flag.
                if (ioModule.Position != i + 1)
                {
                    ioModule.Position = i + 1;
                }
                if (ioModule.HasID && !ioModule.IOModule.IsReserved)
                {
                    ioModule.SlotNo = ++slotNo;
                    ioModule.SystemModuleSlotNo = string.Empty;
                }
                else
                {
                    ioModule.SlotNo = null;
                    ioModule.SystemModuleSlotNo = ioModule.HasID ? "R" : "x";
                }
            }
        }

        /// <summary>
        /// Builds the IO module list from the stored header.
        /// </summary>
        private void BuildIOModuleList(bool isUpload = false)
        {
            int numberOfSystemModules = 0;
            int numberOfReservedModules = 0;
            foreach (var module in Header.IOModules)
            {
                var ioModuleModel = new IOModuleModel(module, isUpload);
                ioModuleModel.Header = this;
                ioModuleModel.PropertyChanged += IoModule_PropertyChanged;
                IOModuleCollection.Add(ioModuleModel);
                if (ioModuleModel.HasID)
                {
                    if (module.IsReserved)
                    {
                        numberOfReservedModules++;
                        ioModuleModel.SlotNo = null;
                        ioModuleModel.SystemModuleSlotNo = "R";
                    }
                    else
                    {
                        ioModuleModel.SlotNo = ioModuleModel.Position - (numberOfSystemModules + numberOfReservedModules);
                        ioModuleModel.SystemModuleSlotNo = string.Empty;
                    }
                    ioModuleModel.ChannelVisible();
                    ioModuleModel.UpdateDeviceMemoryInfo();
                    // Offsets are recalculated after every module, so each module's addresses
                    // use offsets that include all modules before it.
                    CalculateOffsets();
                    ioModuleModel.CalculateLocalAddresses();
                }
                else
                {
                    numberOfSystemModules++;
                    ioModuleModel.SlotNo = null;
                    ioModuleModel.SystemModuleSlotNo = "x";
                }
            }
            CalculateSizesOfChannel();
        }

        /// <summary>
        /// Running offsets: the first module starts after the header's own process data, and each
        /// module starts where the previous module with an ID ends. Example: a previous QW offset
        /// of 4 plus a QW size of 2 gives 6.
        /// </summary>
        public void CalculateOffsets()
        {
            ModuleOffsetIX = 0;
            ModuleOffsetIW = 0;
            ModuleOffsetQX = 0;
            ModuleOffsetQW = 0;
            ModuleOffsetSB = 0;
            if (IOModuleCollection == null || IOModuleCollection.Count <= 0)
            {
                return;
            }
            foreach (var ioModule in IOModuleCollection)
            {
                // A module without an ID takes no process image space.
                if (!ioModule.HasID)
                {
                    ioModule.ModuleOffsetIX = 0;
                    ioModule.ModuleOffsetIW = 0;
                    ioModule.ModuleOffsetQX = 0;
                    ioModule.ModuleOffsetQW = 0;
                    ioModule.ModuleOffsetSB = 0;
                    continue;
                }
                var previousModule = GetPreviousModule(ioModule);
                ioModule.ModuleOffsetIX = previousModule.ModuleChannelSizes.IXSize + previousModule.ModuleOffsetIX;
                ioModule.ModuleOffsetIW = previousModule.ModuleChannelSizes.IWSize + previousModule.ModuleOffsetIW;
                ioModule.ModuleOffsetQX = previousModule.ModuleChannelSizes.QXSize + previousModule.ModuleOffsetQX;
                ioModule.ModuleOffsetQW = previousModule.ModuleChannelSizes.QWSize + previousModule.ModuleOffsetQW;
                ioModule.ModuleOffsetSB = previousModule.ModuleChannelSizes.SBSize + previousModule.ModuleOffsetSB;
            }
        }

        /// <summary>
        /// The nearest module with an ID before the given one, or this header when there is none.
        /// </summary>
        protected ModuleModel GetPreviousModule(IOModuleModel ioModule)
        {
            int index = IOModuleCollection.IndexOf(ioModule);
            for (int i = index - 1; i >= 0; i--)
            {
                if (IOModuleCollection[i].HasID)
                {
                    return IOModuleCollection[i];
                }
            }
            return this;
        }

        public void CalculateAllLocalAddresses()
        {
            CalculateLocalAddresses();
            foreach (IOModuleModel ioModule in IOModuleCollection)
            {
                ioModule.CalculateLocalAddresses();
            }
        }

        private void RecalculateLocalAddressesFrom(int index)
        {
            for (int i = Math.Max(index, 0); i < IOModuleCollection.Count; i++)
            {
                if (IOModuleCollection[i].HasID)
                {
                    IOModuleCollection[i].CalculateLocalAddresses();
                }
            }
        }

        /// <summary>
        /// Totals the channel sizes of the station: the header's channels and the visible channels
        /// of modules with an ID.
        /// </summary>
        public void CalculateSizesOfChannel()
        {
            if (ProcessDataChannels == null || ProcessDataChannels.Count < 1)
            {
                return;
            }
            ResetSizesOfChannel();
            foreach (ChannelModel channel in ProcessDataChannels)
            {
                CalculateSizesOfChannel2(channel, SBDisabled);
            }
            foreach (IOModuleModel ioModule in IOModuleCollection)
            {
                if (ioModule.HasID && ioModule.ProcessDataChannels != null)
                {
                    foreach (ChannelModel channel in ioModule.ProcessDataChannels.Where(ch => ch.IsVisible))
                    {
                        CalculateSizesOfChannel2(channel, ioModule.SBDisabled);
                    }
                }
            }
        }

        public void ResetSizesOfChannel()
        {
            SizeOfIXInBytes = 0;
            SizeOfIWInBytes = 0;
            SizeOfQXInBytes = 0;
            SizeOfQWInBytes = 0;
            SizeOfSBInBytes = 0;
        }

        /// <summary>
        /// Adds the channel's size to the total of its area; SB counts only while status bytes
        /// are enabled.
        /// </summary>
        public void CalculateSizesOfChannel2(ChannelModel channel, bool sbDisabled)
        {
            ChannelType channelType;
            if (channel?.Type == null || !Enum.TryParse<ChannelType>(channel.Type, true, out channelType))
            {
                return;
            }
            switch (channelType)
            {
                case ChannelType.IX:
                    SizeOfIXInBytes += channel.SizeoftheChannel;
                    break;
                case ChannelType.IW:
                    SizeOfIWInBytes += channel.SizeoftheChannel;
                    break;
                case ChannelType.QX:
                    SizeOfQXInBytes += channel.SizeoftheChannel;
                    break;
                case ChannelType.QW:
                    SizeOfQWInBytes += channel.SizeoftheChannel;
                    break;
                case ChannelType.SB:
                    if (!sbDisabled)
                    {
                        SizeOfSBInBytes += channel.SizeoftheChannel;
                    }
                    break;
            }
        }

        /// <summary>
        /// End of the process image: the offsets of the last module with an ID plus its own sizes,
        /// or the header's sizes when no module has an ID.
        /// </summary>
        public ModuleChannelSizes GetSizesForReadMemory()
        {
            ModuleChannelSizes sizes = new ModuleChannelSizes();
            ModuleModel module = IOModuleCollection?.LastOrDefault(m => m.HasID) ?? (ModuleModel)this;
            ModuleChannelSizes moduleSizes = GetModuleChannelSizedFromDeviceMemoryInfo(module.DeviceMemoryInfo);
            sizes.IXSize = moduleSizes.IXSize + module.ModuleOffsetIX;
            sizes.SBSize = moduleSizes.SBSize + module.ModuleOffsetSB;
            sizes.QXSize = moduleSizes.QXSize + module.ModuleOffsetQX;
            sizes.QWSize = moduleSizes.QWSize + module.ModuleOffsetQW;
            sizes.IWSize = moduleSizes.IWSize + module.ModuleOffsetIW;
            return sizes;
        }

        /// <summary>
        /// Captures the IW and QW offsets of the serial module before a module operation.
        /// </summary>
        protected void GetPreviousMemoryDetails()
        {
            var serialModule = IOModuleCollection?.FirstOrDefault(m => m.OrderingCode == Constants.OneChSerialCOMOrderingCode);
            PreviousOffsetIW = serialModule?.ModuleOffsetIW ?? 0;
            PreviousOffsetQW = serialModule?.ModuleOffsetQW ?? 0;
        }

        /// <summary>
        /// Moves the query addresses of the serial module by as many words as its IW or QW offset
        /// moved since the captured values. In the space-separated query value, token 4 is the
        /// query ID (below 5 reads into IW, others write from QW) and token 8 the address.
        /// </summary>
        protected void ResetModbusQueryOffset(int previousOffsetIW, int previousOffsetQW, ObservableCollection<IOModuleModel> ioModules)
        {
            var serialModule = ioModules?.FirstOrDefault(m => m.OrderingCode == Constants.OneChSerialCOMOrderingCode);
            if (serialModule?.ParametersList == null)
            {
                return;
            }
            int differenceIW = (serialModule.ModuleOffsetIW - previousOffsetIW) / 2;
            int differenceQW = (serialModule.ModuleOffsetQW - previousOffsetQW) / 2;
            if (differenceIW == 0 && differenceQW == 0)
            {
                return;
            }
            foreach (var param in serialModule.ParametersList.Where(p => p.Parameter.Group?.DefaultText == "Modbus Query" && !string.IsNullOrEmpty(p.Value)))
            {
                var strArr = param.ModbusValue.Split(' ');
                int difference = Convert.ToInt32(strArr[4]) < 5 ? differenceIW : differenceQW;
                if (difference != 0)
                {
                    strArr[8] = (Convert.ToInt32(strArr[8]) + difference).ToString();
                    param.Value = param.ModbusValue = string.Join(" ", strArr);
                }
            }
        }

        /// <summary>
        /// Keeps module change handlers in step with the list; the header is dirty while the list
        /// differs from the accepted one.
        /// </summary>
        protected void IOModuleCollection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null && e.Action != NotifyCollectionChangedAction.Move)
            {
                foreach (IOModuleModel ioModule in e.OldItems)
                {
                    ioModule.PropertyChanged -= IoModule_PropertyChanged;
                }
            }
            if (e.NewItems != null && e.Action != NotifyCollectionChangedAction.Move)
            {
                foreach (IOModuleModel ioModule in e.NewItems)
                {
                    ioModule.PropertyChanged += IoModule_PropertyChanged;
                }
            }
            IsDirty = !IOModuleCollection.SequenceEqual(originalIOModuleCollection);
        }

        private void IoModule_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsDirty" || e.PropertyName == "IsParameterCollectionDirty")
            {
                IsDirty = !IOModuleCollection.SequenceEqual(originalIOModuleCollection) || IOModuleCollection.Any(m => m.IsDirty || m.IsParameterCollectionDirty);
            }
        }

        /// <summary>
        /// The header model that supplies the system power: this header, or the primary header of
        /// a base rack.
        /// </summary>
        private static ModuleModel PowerSupplier(HeaderModel header)
        {
            return (header is BaseRackModel) ? ((BaseRackModel)header).PrimaryHeader : header;
        }

        /// <summary>
        /// Reserved modules are out of the power budget.
        /// </summary>
        private static int PowerOf(IOModuleModel ioModule)
        {
            return ioModule.IOModule.IsReserved ? 0 : ioModule.SystemCurrentConsumption;
        }

        private static bool ExtendsPower(IOModuleModel ioModule)
        {
            return ioModule.ExtendsSystemPower && !ioModule.IOModule.IsReserved;
        }

        /// <summary>
        /// System power check for modules appended to the header. Supplies are positive and
        /// consumers negative; the segment after the last power extension module (or the header)
        /// must keep a margin of at least zero. On failure powerAfterAdding is maxPower plus the
        /// deficit.
        /// </summary>
        public void SystemPowerConsumptionCheckBeforeAdding(HeaderModel parentHeader, IOModuleModel iOModuleToBeAdded, ref bool checkStatus, ref float maxPower, ref float powerAfterAdding, int moduleCount)
        {
            int last = parentHeader.IOModuleCollection.Count - 1;
            parentHeader.CheckPowerSegment(last, last, iOModuleToBeAdded, moduleCount, ref checkStatus, ref maxPower, ref powerAfterAdding);
        }

        /// <summary>
        /// System power check for modules inserted after the selected module; for an unreserved
        /// module the selected module and the module to add are the same.
        /// </summary>
        public void SystemPowerConsumptionCheckForModifications(IOModuleModel selectedModule, IOModuleModel iOModuleToBeAdded, ref bool checkStatus, ref float maxPower, ref float powerAfterAdding, int moduleCount)
        {
            int index = IOModuleCollection.IndexOf(selectedModule);
            if (index < 0)
            {
                index = IOModuleCollection.Count - 1;
            }
            // The segment runs up to the next power extension module after the selected one.
            int end = index;
            while (end + 1 < IOModuleCollection.Count && !ExtendsPower(IOModuleCollection[end + 1]))
            {
                end++;
            }
            CheckPowerSegment(index, end, iOModuleToBeAdded, moduleCount, ref checkStatus, ref maxPower, ref powerAfterAdding);
        }

        private void CheckPowerSegment(int index, int end, IOModuleModel iOModuleToBeAdded, int moduleCount, ref bool checkStatus, ref float maxPower, ref float powerAfterAdding)
        {
            // A module that extends system power always passes, and the out values are reset.
            if (iOModuleToBeAdded.ExtendsSystemPower)
            {
                checkStatus = true;
                maxPower = 0;
                powerAfterAdding = 0;
                return;
            }
            int start = index;
            while (start >= 0 && !ExtendsPower(IOModuleCollection[start]))
            {
                start--;
            }
            int systemPowerMarginSum = 0;
            if (start < 0)
            {
                // No power extension module before: the header supplies this segment.
                start = 0;
                ModuleModel supplier = PowerSupplier(this);
                systemPowerMarginSum = supplier.SystemCurrentConsumption;
                maxPower = maxPower + supplier.SystemCurrentConsumption;
            }
            for (int i = start; i <= end; i++)
            {
                int power = PowerOf(IOModuleCollection[i]);
                systemPowerMarginSum = systemPowerMarginSum + power;
                if (power > 0)
                {
                    maxPower = maxPower + power;
                }
            }
            systemPowerMarginSum = systemPowerMarginSum + iOModuleToBeAdded.SystemCurrentConsumption * moduleCount;
            if (systemPowerMarginSum >= 0)
            {
                checkStatus = true;
            }
            else
            {
                // Example: a maxPower of 500 and a margin of -120 give 620.
                powerAfterAdding = maxPower + Math.Abs(systemPowerMarginSum);
                checkStatus = false;
            }
        }

        /// <summary>
        /// Whether every power segment keeps a margin of at least zero after the operation on the
        /// module (delete by default, or a move up or down).
        /// </summary>
        public bool SystemPowerConsumptionCheck(IOModuleModel ioModule, ModuleOperation operation = ModuleOperation.Delete)
        {
            int margin = PowerSupplier(this).SystemCurrentConsumption;
            foreach (var module in ModulesAfter(ioModule, operation))
            {
                if (ExtendsPower(module))
                {
                    if (margin < 0)
                    {
                        return false;
                    }
                    margin = 0;
                }
                margin = margin + PowerOf(module);
            }
            return margin >= 0;
        }

        /// <summary>
        /// Field power check for a module appended to the header. An isolating module always
        /// passes, and so does any module after an isolating module. Otherwise a non-zero input
        /// voltage must match the last module's voltage; errorAtSlotNo reports that module's
        /// position.
        /// </summary>
        public void FieldPowerDistributionCheckBeforeAdding(HeaderModel selectedHeader, IOModuleModel iOModuleToBeAdded, ref bool checkStatus, ref int errorAtSlotNo)
        {
            CheckFieldPower(selectedHeader.IOModuleCollection.LastOrDefault(), iOModuleToBeAdded, ref checkStatus, ref errorAtSlotNo);
        }

        /// <summary>
        /// Field power check for a module inserted after the selected module.
        /// </summary>
        public void FieldPowerDistributionCheckBeforeAdding(IOModuleModel selectedModule, IOModuleModel iOModuleToBeAdded, ref bool checkStatus, ref int errorAtSlotNo)
        {
            CheckFieldPower(selectedModule, iOModuleToBeAdded, ref checkStatus, ref errorAtSlotNo);
        }

        private static void CheckFieldPower(IOModuleModel previousModule, IOModuleModel iOModuleToBeAdded, ref bool checkStatus, ref int errorAtSlotNo)
        {
            checkStatus = FieldPowerMatches(previousModule, iOModuleToBeAdded);
            errorAtSlotNo = checkStatus ? 0 : previousModule.Position;
        }

        private static bool FieldPowerMatches(IOModuleModel previousModule, IOModuleModel ioModule)
        {
            return previousModule == null || ioModule.IsolatesFieldPower || previousModule.IsolatesFieldPower
                || ioModule.InputVoltageInVolts == 0 || ioModule.InputVoltageInVolts == previousModule.InputVoltageInVolts;
        }

        /// <summary>
        /// Whether every neighbouring pair of modules still matches in field power after the
        /// operation on the module (delete by default, or a move up or down).
        /// </summary>
        public bool FieldPowerDistributionCheck(IOModuleModel ioModule, ModuleOperation operation = ModuleOperation.Delete)
        {
            var modules = ModulesAfter(ioModule, operation);
            for (int i = 1; i < modules.Count; i++)
            {
                if (!FieldPowerMatches(modules[i - 1], modules[i]))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// The module order as it would be after deleting the module or moving it one place.
        /// </summary>
        private List<IOModuleModel> ModulesAfter(IOModuleModel ioModule, ModuleOperation operation)
        {
            var modules = IOModuleCollection.ToList();
            int index = modules.IndexOf(ioModule);
            if (index < 0)
            {
                return modules;
            }
            int newIndex = index;
            switch (operation)
            {
                case ModuleOperation.Delete:
                    modules.RemoveAt(index);
                    return modules;
                case ModuleOperation.MoveUp:
                    newIndex = Math.Max(index - 1, 0);
                    break;
                case ModuleOperation.MoveDown:
                    newIndex = Math.Min(index + 1, modules.Count - 1);
                    break;
            }
            modules.RemoveAt(index);
            modules.Insert(newIndex, ioModule);
            return modules;
        }

        /// <summary>
        /// Passes while the header holds fewer modules of this ordering code than the module's
        /// catalogue limit; a limit of 0 means no limit.
        /// </summary>
        public void IOModuleLimitCheck(HeaderModel selectedHeader, IOModuleModel iOModule, ref bool checkStatus)
        {
            int count = selectedHeader.IOModuleCollection.Count(m => m.OrderingCode == iOModule.OrderingCode);
            checkStatus = iOModule.MaxNumberOfIOmoduleAllowed <= 0 || count < iOModule.MaxNumberOfIOmoduleAllowed;
        }

        #endregion Methods
    }
}
