/*
 * Wraps a stored IOModule for the UI and fills it from the matching device description. Most
 * observable properties read and write through to the IOModule, while icons, paths and display
 * flags live only in the model. Given an IOModule, construction searches IOModuleReposiratory by
 * ordering code and version; given a ModuleInfo, it copies that description into a fresh IOModule.
 * A known ordering code with an unknown version yields a version-mismatched placeholder, and an
 * unknown ordering code yields an unknown-module placeholder; neither builds parameters. Dirty
 * tracking compares UserName and Position with a baseline taken at construction and renewed by
 * AcceptChanges.
 */
#region NameSpaces

using IXRIFEN.MIO.DataControl.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;

#endregion NameSpaces

namespace IXRIFEN.MIO.DataControlLogic.Models
{
    /// <summary>
    /// Model for IO UI module model
    /// </summary>
    public class IOModuleModel : ModuleModel
    {
        #region Private Fields

        /// <summary>
        /// The persisted module behind this model; the pass-through properties read and write it
        /// directly.
        /// </summary>
        private IOModule ioModule;

        private HeaderModel header;
        /// <summary>
        /// Backing field of UserNameOrderingCodeBinding, which is copied from the IOModule user
        /// name during description updates and is not updated by the UserName setter.
        /// </summary>
        private string userNameOrderingCodeBinding;
        private BaseRackModel baseRack;

        /// <summary>
        /// Raised only by the UserName setter, and only when the stored name actually changes.
        /// </summary>
        public event EventHandler PropertiesChanged;

        private string userName = string.Empty;
        private List<Tuple<string, Type, object>> originalValues = new List<Tuple<string, Type, object>>();
        private List<Tuple<string, Type, object>> changedValues = new List<Tuple<string, Type, object>>();
        #endregion Private Fields

        #region Construcotr                
        /// <summary>
        /// Gives the model an empty IOModule so accessors that read through IOModule have a target;
        /// the other constructors chain here and then replace or refill it.
        /// </summary>
        public IOModuleModel()
        {
            if (ioModule == null)
            {
                ioModule = new IOModule();
            }
        }

        /// <summary>
        /// A call with only an IOModule binds here rather than to the overload with the optional
        /// flag, because C# prefers the candidate that needs no default argument; parameters are
        /// therefore built as a non-upload.
        /// </summary>
        public IOModuleModel(IOModule ioModule) : this()
        {
            this.ioModule = ioModule;
            // Baseline for dirty tracking: the Position and UserName setters compare against these
            // values, and AcceptChanges renews them.
            originalPosition = ioModule.Position;
            origiralUserName = ioModule.UserName;
            // Copied before the lookup so the model has the flag even when
            // UpdateFromDeviceDescription returns early on a placeholder path.
            RequiresHeaderAssembly = ioModule.RequiresHeaderAssembly;
            UpdateFromDeviceDescription(updateParameters:true, isUpload:false);
        }

        /// <summary>
        /// Same as the single-argument constructor, except that isUpload is forwarded to the
        /// parameter build.
        /// </summary>
        public IOModuleModel(IOModule ioModule,bool isUpload = false) : this()
        {
            this.ioModule = ioModule;
            originalPosition = ioModule.Position;
            origiralUserName = ioModule.UserName;
            RequiresHeaderAssembly = ioModule.RequiresHeaderAssembly;
            UpdateFromDeviceDescription(updateParameters:true, isUpload:isUpload);
        }

        /// <summary>
        /// Starts a new module from a catalogue description; UpdateFromDeviceDescription writes the
        /// ordering code and version into the new IOModule, and no dirty baseline is set here.
        /// </summary>
        public IOModuleModel(ModuleInfo moduleInfo) : this()
        {
            ioModule = new IOModule();
            ioModule.RequiresHeaderAssembly = moduleInfo.General.RequiresHeaderAssembly;
            UpdateFromDeviceDescription(moduleInfo);
        }

        /// <summary>
        /// Updates model from device description once moduleInfo is set in Module Model.
        /// </summary>
        private void UpdateFromDeviceDescription(ModuleInfo moduleInfo = null, bool updateParameters = false,bool isUpload = false)
        {
            // Nothing to fill without a module to write into.
            if (ioModule == null)
                return;
            // Without a description, one is looked up in the repository using the IOModule's
            // ordering code and version.
            if (moduleInfo == null)
            {
                try
                {
                    // Reading the collection loads the repository from disk on first use, so a
                    // scan failure surfaces here.
                    List<ModuleInfo> matchingModule = IOModuleReposiratory.IOModulerDeviceDescriptionCollection.Where(m => m.General.OrderingCode.Equals(ioModule.OrderingCode)).ToList();
                    if (matchingModule?.Count > 0)
                    {
                        // Both ordering code and version must match; more than one exact match
                        // makes SingleOrDefault throw InvalidOperationException, which the catch
                        // below rethrows.
                        moduleInfo = matchingModule?.SingleOrDefault(m => m.General.OrderingCode.Equals(ioModule.OrderingCode) && m.General.Version == ioModule.VersionInfo);
                        // Ordering code known but version not: the model becomes a placeholder
                        // with empty collections and zero channel sizes, and returns before names,
                        // parameters or memory info are copied.
                        if (moduleInfo == null)
                        {
                            IsVersionMismatched = true;
                            IsUnknown = false;
                            DeviceDescriptionPresent = false;
                            Name = "Version Mismatched Module";
                            // Taken from the first description with the same ordering code,
                            // whatever its version.
                            HasID = matchingModule.FirstOrDefault()?.General.HasID ?? false;
                            var imagePath = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData), "IXRIFEN", "IOConfigurator", "IOModules", ioModule?.OrderingCode);
                            // The icon and image sit in a folder named after the ordering code;
                            // for ordering code X the path is IOModules\X\X followed by the
                            // constant suffix.
                            IconPath = Path.Combine(imagePath, ioModule.OrderingCode + Infrastructure.Constants.VersionMismatchedModuleIcon);
                            ImagePath = Path.Combine(imagePath, ioModule.OrderingCode + Infrastructure.Constants.VersionMismatchedModuleImage);
                            ErrorCodeList = new List<ErrorCode>();
                            DeviceMemoryInfo = new List<DeviceMemoryTypeModel>();
                            ProcessDataChannels = new List<ChannelModel>();
                            FilteredProcessDataChannels = new ObservableCollection<ChannelModel>();
                            DownloadableParameters = new List<ParameterModel>();
                            ModuleChannelSizes = new ModuleChannelSizes();
                            ModuleChannelSizes.IXSize = 0;
                            ModuleChannelSizes.IWSize = 0;
                            ModuleChannelSizes.QXSize = 0;
                            ModuleChannelSizes.QWSize = 0;
                            ModuleChannelSizes.SBSize = 0;
                            return;
                        }
                    }
                    else
                    {
                        // No description has this ordering code: the unknown-module placeholder
                        // uses shared icons in the IOModules folder and leaves the collections as
                        // they were.
                        IsUnknown = true;
                        IsVersionMismatched = false;
                        DeviceDescriptionPresent = false;
                        Name = "Unknown Module";
                        var imagePath = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData), "IXRIFEN", "IOConfigurator", "IOModules");
                        IconPath = Path.Combine(imagePath, "UnknownIOModule_Icon.png");
                        ImagePath = Path.Combine(imagePath, "UnknownIOModule_Image.png");
                        return;
                    }
                }
                catch (Exception)
                {
                    // Rethrown unchanged to the constructor's caller.
                    throw;
                }
            }
            else
            {
                // A description passed in directly defines the module, so its ordering code and
                // version are written into the IOModule.
                OrderingCode = moduleInfo.General.OrderingCode;
                VersionInfo = moduleInfo.General.Version;
            }
            Name = moduleInfo.General.Name;
            Group = moduleInfo.General.Group;
            // Seeds the binding text from the stored user name.
            UserNameOrderingCodeBinding = ioModule.UserName;
            ExtendsSystemPower = moduleInfo.General.ExdendsSystemPower;
            IsolatesFieldPower = moduleInfo.General.IsolatesFieldPower;
            TerminatesBackplaneBus = moduleInfo.General.TerminatesBackplaneBus;
            ImagePath = moduleInfo.General.Image;
            IconPath = moduleInfo.General.Icon;
            Description = moduleInfo.General.Description.ToString();
            SystemCurrentConsumption = moduleInfo.General.SystemCurrentConsumption_mA;
            DeviceDescriptionPresent = true;
            InputVoltageInVolts = moduleInfo.General.FieldPowerSupply.InputVoltageInVolts;

            // A module that is already reserved, or one of type 0x50 whose description has an ID,
            // is put in the reserved state: type 0x50, no slot number and system slot "R". Because
            // 0x50 is written back, such a module stays reserved on every later reload.
            if (this.IOModule.IsReserved || (this.IOModule.ModuleType == 0x50 && moduleInfo.General.HasID))
            {
                ModuleType = 0x50;
                SlotNo = null;
                SystemModuleSlotNo = "R";
                IsReserved = true;
            }
            else
            {
                // Otherwise the type comes from the description and replaces whatever the IOModule
                // held.
                ModuleType = moduleInfo.General.ModuleType;
            }
            DeviceDriverUsed = moduleInfo.General.DeviceDriverUsed;
            ModuleDefinedWithStructure = moduleInfo.General.ModuleDefinedWithStructure;
            // Falls back to "I" when the description gives no byte order.
            ByteOrder = moduleInfo.General.ByteOrder ?? "I";
            HasID = moduleInfo.General.HasID;
            RequiresHeaderAssembly = moduleInfo.General.RequiresHeaderAssembly;
            Adapters = moduleInfo.General.Adapters;
            TabSettings = moduleInfo.General.TabSettings;
            MaxNumberOfIOmoduleAllowed = moduleInfo.General.MaxNumberOfIOmoduleAllowed;
            VersionInfo = moduleInfo.General.Version;
            Specifications=moduleInfo.Specifications;
           
            // Each description entry is wrapped in a DeviceMemoryTypeModel; a list is created only
            // when the property has none.
            if (moduleInfo.DeviceMemoryInfo != null && moduleInfo.DeviceMemoryInfo.Count > 0)
            {
                if (DeviceMemoryInfo == null)
                {
                    DeviceMemoryInfo = new List<DeviceMemoryTypeModel>();
                }
                foreach (var dmt in moduleInfo.DeviceMemoryInfo)
                {
                    DeviceMemoryInfo.Add(new DeviceMemoryTypeModel(dmt));
                }
            }
            if (moduleInfo.ErrorCodes != null && moduleInfo.ErrorCodes.Length > 0)
            {
                if (ErrorCodeList == null)
                {
                    ErrorCodeList = new List<ErrorCode>();
                }
                // Error codes already held by the IOModule are kept; the description's codes are
                // copied only into an empty list.
                if (ErrorCodeList.Count == 0)
                {
                    ErrorCodeList.AddRange(moduleInfo.ErrorCodes);
                }
            }
            // Channel sizes are derived from the device memory entries just added.
            ModuleChannelSizes = GetModuleChannelSizedFromDeviceMemoryInfo(DeviceMemoryInfo);
            if (moduleInfo.ProcessDataChannels != null && moduleInfo.ProcessDataChannels.Count > 0)
            {
                // Each description channel is wrapped in a ChannelModel; the filtered collection
                // starts empty.
                ProcessDataChannels = moduleInfo.ProcessDataChannels.Select(c => new ChannelModel(c)).ToList();
                FilteredProcessDataChannels = new ObservableCollection<ChannelModel>();
            }
            if (moduleInfo.Parameters != null)
            {
                // Only parameters whose DownloadEvent is DownLoad are offered for download.
                DownloadableParameters = moduleInfo.Parameters.Where(p => p.DownloadEvent == ParameterEvent.DownLoad).Select(p => new ParameterModel(p)).ToList();
            }
            // Merges the description's parameters with the values stored on the IOModule; isUpload
            // is passed on unchanged.
            BuildParameterList(moduleInfo, isUpload);
            // Channel sizes are computed again once the parameter list has been built.
            ModuleChannelSizes = GetModuleChannelSizedFromDeviceMemoryInfo(DeviceMemoryInfo);
        }

        #endregion Construcotr

        #region Properties Observable

        /// <summary>
        /// IO Module
        /// </summary>
        public IOModule IOModule
        {
            get { return ioModule; }
        }

        /// <summary>
        /// ByteOrder
        /// </summary>
        public override string ByteOrder
        {
            get
            {
                return IOModule.ByteOrder;
            }
            set
            {
                // Writes through to the IOModule and then notifies; the other pass-through setters
                // below follow the same pattern.
                IOModule.ByteOrder = value;
                RaisePropertyChanged("ByteOrder");
            }
        }

        /// <summary>
        /// ModuleType
        /// </summary>
        public override int ModuleType
        {
            get
            {
                return IOModule.ModuleType;
            }
            set
            {
                IOModule.ModuleType = value;
                RaisePropertyChanged("ModuleType");
            }
        }

        /// <summary>
        /// DeviceDriverUsed
        /// </summary>
        public override int DeviceDriverUsed
        {
            get
            {
                return IOModule.DeviceDriverUsed;
            }
            set
            {
                IOModule.DeviceDriverUsed = value;
                RaisePropertyChanged("DeviceDriverUsed");
            }
        }

        /// <summary>
        /// ModuleDefinedWithStructure
        /// </summary>
        public override int ModuleDefinedWithStructure
        {
            get
            {
                return IOModule.ModuleDefinedWithStructure;
            }
            set
            {
                IOModule.ModuleDefinedWithStructure = value;
                RaisePropertyChanged("ModuleDefinedWithStructure");
            }
        }

        /// <summary>
        /// OrderingCode
        /// </summary>
        public override string OrderingCode
        {
            get
            {
                return IOModule.OrderingCode;
            }
            set
            {
                IOModule.OrderingCode = value;
                RaisePropertyChanged("OrderingCode");
            }
        }

        /// <summary>
        /// VersionInfo
        /// </summary>
        public override string VersionInfo
        {
            get
            {
                return IOModule.VersionInfo;
            }
            set
            {
                // Unlike the neighbouring pass-through setters, this one raises no change
                // notification.
                IOModule.VersionInfo = value;
            }
        }

        /// <summary>
        /// IconPath
        /// </summary>
        public override string IconPath
        {
            // Icon, image, current consumption and description are held only by the model and are
            // rebuilt from the description on each update; they are not stored on the IOModule.
            get;
            set;
        }

        /// <summary>
        /// ImagePath
        /// </summary>
        public override string ImagePath
        {
            get;
            set;
        }

        /// <summary>
        /// SystemCurrentConsumption
        /// </summary>
        public override int SystemCurrentConsumption
        {
            get;
            set;
        }

        /// <summary>
        /// HasID
        /// </summary>
        public bool HasID
        {
            get;
            set;
        }

        /// <summary>
        /// Group
        /// </summary>
        public Group Group
        {
            get;
            set;
        }

        /// <summary>
        /// Description
        /// </summary>
        public override string Description
        {
            get;
            set;
        }
        
        /// <summary>
        /// UserName
        /// </summary>
        public override string UserName
        {
            get
            {
                return IOModule.UserName;
            }
            set
            {
                // Going back to the original name clears the dirty flag, unless the position has
                // also changed, and stores the value.
                if (origiralUserName == value)
                {
                    IsDirty = originalPosition != Position;
                    if (this.IOModule.UserName != value)
                    {
                        IOModule.UserName = value;
                        RaisePropertyChanged("UserName");
                        PropertiesChanged?.Invoke(this, new EventArgs());
                    }
                    return;
                }

                // Any other new name marks the model dirty, for example original "A" changed to
                // "B"; assigning the current name again changes nothing.
                if (this.IOModule.UserName != value)
                {
                    this.IsDirty = true;
                    IOModule.UserName = value;
                    RaisePropertyChanged("UserName");
                    PropertiesChanged?.Invoke(this, new EventArgs());
                }
            }
        }

        /// <summary>
        /// Name
        /// </summary>
        public override string Name
        {
            get
            {
                return IOModule.Name;
            }
            set
            {
                IOModule.Name = value;
                RaisePropertyChanged("Name");
            }
        }

        /// <summary>
        /// ExtendsSystemPower
        /// </summary>
        public bool ExtendsSystemPower
        {
            get;
            set;
        }

        /// <summary>
        /// IsolatesFieldPower
        /// </summary>
        public bool IsolatesFieldPower
        {
            get;
            set;
        }

        /// <summary>
        /// TerminatesBackplaneBus
        /// </summary>
        public bool TerminatesBackplaneBus
        {
            get;
            set;
        }

        /// <summary>
        /// SlotNo
        /// </summary>
        public override int? SlotNo
        {
            get
            {
                return IOModule.SlotNo;
            }
            set
            {
                IOModule.SlotNo = value;
                RaisePropertyChanged("SlotNo");
                // SlotNumberDisplay is computed, so it is notified explicitly whenever a value it
                // reads changes.
                RaisePropertyChanged("SlotNumberDisplay");
            }
        }

        /// <summary>
        /// Gets SlotNumberDisplay
        /// </summary>
        public string SlotNumberDisplay
        {
            get
            {
                // Shows the slot number, such as "[3]", only when a group is set, SlotNo has a
                // value and the group text is not "Assembly module"; every other case shows the
                // system slot, such as "[R]" for a reserved module.
                if (Group != null)
                {
                    if (SlotNo != null && !Group.DefaultText.Equals("Assembly module"))
                    {
                        return string.Format("[{0}]", IOModule.SlotNo);
                    }
                }
                return string.Format("[{0}]", IOModule.SystemModuleSlotNo);
            }
        }

        /// <summary>
        /// ErrorCode
        /// </summary>
        public override string ErrorCode
        {
            get
            {
                return (base.ErrorCode);
            }
            set
            {
                base.ErrorCode = value;
            }
        }

        /// <summary>
        /// ErrorCodeList
        /// </summary>
        public override List<ErrorCode> ErrorCodeList
        {
            get
            {
                // Error codes live on the IOModule, so filling this list during an update fills
                // the stored module too.
                return ioModule.ErrorCodeList;
            }
            set
            {
                ioModule.ErrorCodeList = value;
                RaisePropertyChanged("ErrorCodeList");
            }
        }

        /// <summary>
        /// InputVoltageInVolts
        /// </summary>
        public int InputVoltageInVolts { get; set; }

        /// <summary>
        /// Gets or sets SystemModuleSlotNo.
        /// </summary>
        public override string SystemModuleSlotNo
        {
            get
            {
                return ioModule.SystemModuleSlotNo;
            }
            set
            {
                ioModule.SystemModuleSlotNo = value;
                RaisePropertyChanged("SystemModuleSlotNo");
                RaisePropertyChanged("SlotNumberDisplay");
            }
        }

        /// <summary>
        /// Gets or sets UserNameOrderingCodeBinding.
        /// </summary>
        public string UserNameOrderingCodeBinding
        {
            get
            {
                return userNameOrderingCodeBinding;
            }
            set
            {
                Set(() => UserNameOrderingCodeBinding, ref userNameOrderingCodeBinding, value);
                RaisePropertyChanged("UserNameOrderingCodeBinding");
            }
        }

        /// <summary>
        /// Gets or sets Position.
        /// </summary>
        public int Position
        {
            get
            {
                return IOModule.Position;
            }
            set
            {
                // The dirty flag follows the position; going back to the original clears it
                // unless the user name has also changed.
                if (originalPosition == value)
                {
                    IsDirty = origiralUserName != UserName;
                }
                else
                {
                    IsDirty = true;
                }
                // The position is written after the flag is decided. For example, with baseline 2,
                // setting 5 marks the model dirty, and setting 2 again with the name unchanged
                // makes it clean.
                IOModule.Position = value;
                RaisePropertyChanged("Position");
            }
        }

        /// <summary>
        /// ProjectParameters
        /// </summary>
        public override List<Parameter> ProjectParameters
        {
            get
            {
                // Backed by the IOModule's parameters, which are the stored values
                // BuildParameterList merges with the description.
                return ioModule.Parameters;
            }
            set
            {
                ioModule.Parameters = value;
            }
        }

        /// <summary>
        /// Gets or sets Header.
        /// </summary>
        public HeaderModel Header
        {
            get
            {
                return header;
            }
            set
            {
                // Reference equality: assigning the same header again raises no notification.
                if (header == value)
                {
                    return;
                }
                header = value;
                RaisePropertyChanged("Header");
            }
        }

        /// <summary>
        /// Addpters collection of Module Model.
        /// </summary>
        public List<Adapter> Adapters { get; set; }
        /// <summary>
        /// Tab settings copied from the description on each update.
        /// </summary>
        public List<TabSetting> TabSettings { get; set; }

        /// <summary>
        /// Gets or sets MaxNumberOfIOmoduleAllowed.
        /// </summary>
        public int MaxNumberOfIOmoduleAllowed { get; set; }

        /// <summary>
        /// Gets or sets BaseRack.
        /// </summary>
        public BaseRackModel BaseRack
        {
            get
            {
                return baseRack;
            }
            set
            {
                // Same rule as Header: the same instance raises no notification.
                if (baseRack == value)
                {
                    return;
                }
                baseRack = value;
                RaisePropertyChanged("BaseRack");
            }
        }
        
        /// <summary>
        /// Gets or sets isReserved.
        /// </summary>
        private bool isReserved { get; set; }

        /// <summary>
        /// The getter reads only the model's copy while the setter writes both, so a reserved
        /// IOModule reports false here until UpdateFromDeviceDescription sets the flag.
        /// </summary>
        public bool IsReserved
        {
            get
            {
                return isReserved;
            }
            set
            {
                isReserved = value;
                IOModule.IsReserved = value;
                RaisePropertyChanged("IsReserved");
            }
        }

        #endregion Properties Observable

        /// <summary>
        /// AcceptChanges
        /// </summary>
        public override void AcceptChanges()
        {
            // Makes the current name and position the new baseline, then clears every parameter's
            // dirty flag before clearing the model's own.
            origiralUserName = UserName;
            originalPosition = Position;
            if (ParametersList != null)
            {
                foreach (var param in ParametersList)
                {
                    param.ResetParameterDirtyFlag();
                }
            }
            IsDirty = false;
        }

        #region Private Methods

        /// <summary>
        /// Builds ParametersList
        /// </summary>
        /// <param name="moduleInfo">moduleInfo is ModuleInfo object.</param>
        private void BuildParameterList(ModuleInfo moduleInfo,bool isUpload=false)
        {
            // No description means no parameters to build; the placeholder paths never reach here.
            if (moduleInfo == null)
            {
                return;
            }
            // Parameters are taken from a clone of the description rather than the repository's
            // cached instance, and are copied into a new list.
            List<Parameter> parameters = new List<Parameter>(((ModuleInfo)moduleInfo?.Clone()).Parameters);
            // The IOModule's stored parameters are passed alongside, or null when no module is
            // set.
            BuildParametersList(parameters, ioModule?.Parameters,isUpload);
        }

        #endregion

    }
}
