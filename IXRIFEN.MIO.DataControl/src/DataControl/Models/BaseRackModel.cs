/*
 * Presents a BaseRack data object as a bindable rack model made of header models and an ordered
 * list of I/O module models. One constructor builds an empty rack from a BaseRackInfo description;
 * the other two wrap an existing BaseRack, wrap its headers and modules, and snapshot the
 * collections so later edits can be compared against them. Add, insert, delete and move operations
 * renumber each module's one-based Position and its SlotNo, keep BaseRack.IOModules in the same
 * order as IOModuleCollection, and then recompute memory offsets, channel sizes and local
 * addresses. Module PropertyChanged events feed the rack's IsDirty flag, and AcceptChanges makes
 * the current state the new baseline. Two helper checks estimate whether a new module fits the
 * system power budget and the field voltage of the last module.
 */
using GalaSoft.MvvmLight;
using Infra=IXRIFEN.MIO.Infrastructure;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Xml.Linq;
using System.Xml.Serialization;
using IXRIFEN.MIO.DataControlLogic.Models;
using System.Collections.Specialized;
using IXRIFEN.MIO.DataControlLogic;

namespace IXRIFEN.MIO.DataControl.Models
{
    /// <summary>
    /// A rack is itself a HeaderModel, so it carries the inherited IOModuleCollection, IsDirty and
    /// ModuleOffset values used throughout; the simple properties below read and write the wrapped
    /// BaseRack directly.
    /// </summary>
    public class BaseRackModel : HeaderModel
    {
        #region Constructors

        /// <summary>
        /// Raised in this class only by the UserName setter, after PropertyChanged, and only when
        /// the name actually changes.
        /// </summary>
        public event EventHandler PropertiesChanged;

        /// <summary>
        /// Backing data object; Position, OrderingCode, UserName, VersionInfo and NumberOfRackSlots
        /// all read and write this object, so it must be set before any of them is used.
        /// </summary>
        private BaseRack baseRack;

        /// <summary>
        /// Baseline for dirty tracking: AssemblyModules_CollectionChanged compares the live list
        /// against it with SequenceEqual. It is rebuilt by the wrapping constructors and by
        /// AcceptChanges.
        /// </summary>
        private ObservableCollection<ModuleModel> originalassemblyModules;

        /// <summary>
        /// Builds a new, empty rack from its description. No header or module models are created
        /// here, so PrimaryHeader stays null until a header is added to AssemblyModules.
        /// </summary>
        public BaseRackModel(BaseRackInfo baseRackInfo)
        {
            baseRack = new BaseRack();
            // Both lists must exist before anything is added to AssemblyModules, because the
            // collection handler inserts the wrapped data objects into baseRack.AssemblyModules.
            baseRack.AssemblyModules = new List<GenericModule>();
            baseRack.IOModules = new List<IOModule>();
            this.OrderingCode = baseRackInfo.General.OrderingCode;

            this.AssemblyModules = new ObservableCollection<ModuleModel>();
            this.originalassemblyModules = new ObservableCollection<ModuleModel>();
            this.OrderingCode = baseRackInfo.General.OrderingCode;
            this.AssemblyVariant = baseRackInfo.General.AssemblyVariant;
            this.Name = "Header Assembly - " + baseRackInfo.General.OrderingCode;
            this.UserName = "Header Assembly - " + baseRackInfo.General.OrderingCode;
            this.NumberOfRackSlots = baseRackInfo.SlotConfig.NumberOfRackSlots;
            this.ModuleType = baseRackInfo.General.ModuleType;
            this.VersionInfo = baseRackInfo.General.Version;

            this.SlotNo = (int?)baseRackInfo.General.SlotNo;

            // Handlers are attached after the collections are created, so items added from now on
            // are mirrored into the BaseRack.
            this.IOModuleCollection.CollectionChanged += IOModuleCollection_CollectionChanged;
            this.AssemblyModules.CollectionChanged += AssemblyModules_CollectionChanged;

           
        }

        /// <summary>
        /// Keeps the BaseRack in step with AssemblyModules and re-derives IsDirty. An Add inserts
        /// the wrapped data object at the same index and hooks dirty tracking. A Replace moves the
        /// PropertyChanged subscription from the old item to the new one. Only the first entry of
        /// NewItems and OldItems is read, which matches ObservableCollection, since it raises one
        /// event for each single-item change.
        /// </summary>
        private void AssemblyModules_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    (e.NewItems[0] as ModuleModel).PropertyChanged += Module_PropertyChanged;
                    // A HeaderModel contributes its Header; anything else is treated as an
                    // IOModuleModel and contributes its IOModule. Example: adding a HeaderModel at
                    // index 0 inserts its Header at index 0 of baseRack.AssemblyModules.
                    baseRack.AssemblyModules.Insert(e.NewStartingIndex, (e.NewItems[0] as HeaderModel)?.Header ?? (GenericModule)(e.NewItems[0] as IOModuleModel).IOModule);
                    break;

                case NotifyCollectionChangedAction.Replace:
                    // This is an exact type comparison, so an instance of a class derived from
                    // HeaderModel takes the else branch.
                    if ((e.NewItems[0] as ModuleModel).GetType().Equals(typeof(HeaderModel)))
                    {
                        if (e.OldItems[0] != null)
                        {
                            (e.OldItems[0] as HeaderModel).PropertyChanged -= Module_PropertyChanged;
                        }
                        if (e.NewItems[0] != null)
                        {
                            (e.NewItems[0] as HeaderModel).PropertyChanged += Module_PropertyChanged;

                        }
                    }
                    else
                    {
                        if (e.OldItems[0] != null)
                        {
                            (e.OldItems[0] as IOModuleModel).PropertyChanged -= Module_PropertyChanged;
                        }
                        if (e.NewItems[0] != null)
                        {
                            (e.NewItems[0] as IOModuleModel).PropertyChanged += Module_PropertyChanged;

                        }
                    }
                    break;

                case NotifyCollectionChangedAction.Move: break;
                case NotifyCollectionChangedAction.Reset: break;
            }
            // SequenceEqual compares element by element and in order, so restoring the exact
            // original items and order clears the flag, while a swap of two modules sets it.
            this.IsDirty = !this.AssemblyModules.SequenceEqual(this.originalassemblyModules);

        }

        /// <summary>
        /// The rack is dirty while any assembly module reports IsDirty or
        /// IsParameterCollectionDirty. The last module to become clean clears it. This can override
        /// the collection comparison made in AssemblyModules_CollectionChanged.
        /// </summary>
        private void Module_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsDirty" || e.PropertyName == "IsParameterCollectionDirty")
            {
                this.IsDirty = (this.AssemblyModules.Any(m => m.IsDirty || m.IsParameterCollectionDirty));
            }

        }

        /// <summary>
        /// Wraps an existing BaseRack. The steps run in a fixed order: fill in description data,
        /// build the header and module models, snapshot both collections, and only then attach the
        /// I/O collection handler.
        /// </summary>
        public BaseRackModel(BaseRack baseRack)
        {
            this.baseRack = baseRack;

            UpdateFromDeviceDescription();

            // BuildAssemblyModuleList attaches its CollectionChanged handler only after the loop,
            // so the initial models are not inserted a second time into baseRack.AssemblyModules.
            BuildAssemblyModuleList();
            BuildIOModuleList();

            // The ObservableCollection constructor copies the items into a separate collection, so
            // later edits to IOModuleCollection do not change this baseline.
            this.originalIOModuleCollection = new ObservableCollection<IOModuleModel>(this.IOModuleCollection);

            this.originalassemblyModules = new ObservableCollection<ModuleModel>(this.AssemblyModules);

           
            // Attached after the list is built, so the initial additions made by BuildIOModuleList
            // do not reach the handler.
            this.IOModuleCollection.CollectionChanged += IOModuleCollection_CollectionChanged;
            
        }

        /// <summary>
        /// A call with only a BaseRack argument binds to the constructor above, because C# prefers
        /// the candidate that needs no default arguments. This one is reached only when the flag is
        /// passed explicitly, and the flag is forwarded to every header and module wrapper.
        /// </summary>
        public BaseRackModel(BaseRack baseRack, bool isUpload = false)
        {
            this.baseRack = baseRack;

            UpdateFromDeviceDescription();

            BuildAssemblyModuleList(isUpload);
            BuildIOModuleList(isUpload);

            this.originalIOModuleCollection = new ObservableCollection<IOModuleModel>(this.IOModuleCollection);

            this.originalassemblyModules = new ObservableCollection<ModuleModel>(this.AssemblyModules);


            this.IOModuleCollection.CollectionChanged += IOModuleCollection_CollectionChanged;

        }
        #endregion Constructors

        #region Properties
        public override string ErrorCode
        {
            get
            { return base.ErrorCode; }
            set
            {
                base.ErrorCode = value;
            }
        }
        /// <summary>
        /// Copies version, module type and description from the repository entry whose ordering
        /// code matches the rack. When a BaseRackInfo is passed, nothing is updated; every call in
        /// this class passes none.
        /// </summary>
        private void UpdateFromDeviceDescription(BaseRackInfo baseRackInfo = null)
        {
            if (this.baseRack == null)
                return;

            if (baseRackInfo == null)
            {
                // The first match wins if the repository holds more than one entry with the same
                // ordering code. With no match, the method returns and leaves the current values
                // untouched.
                var baseRackDescription = BaseRackReposiratory.BaseRackDescriptionCollection.FirstOrDefault(m => m.General.OrderingCode.Equals(this.baseRack.OrderingCode));
                if (baseRackDescription == null)
                {
                    return;
                }

                this.VersionInfo = baseRackDescription.General.Version;
                this.ModuleType = baseRackDescription.General.ModuleType;

                this.Description = baseRackDescription.General.Description.ToString();
            }
        }

        /// <summary>
        /// Gives the extent of the rack's process data. It takes the last I/O module that has an
        /// ID, or the primary header if there is none, and adds that module's device memory sizes
        /// to its own offsets. Example: the last module has IXSize 8 at ModuleOffsetIX 16, so
        /// IXSize is 24.
        /// </summary>
        public ModuleChannelSizes GetSizesForReadMemory()
        {
            ModuleChannelSizes sizes = new ModuleChannelSizes();
            ModuleModel module = null;
            if (this.IOModuleCollection != null && this.IOModuleCollection.Count > 0)
            {
                // Scans backwards so that the nearest module with an ID to the end of the rack is
                // chosen; modules without an ID have no memory of their own to measure.
                for (int i = this.IOModuleCollection.Count - 1; i >= 0; i--)
                {
                    if (this.IOModuleCollection[i].HasID)
                    {
                        module = this.IOModuleCollection[i];
                        break;
                    }
                }

            }
            else
            {
                // With no I/O modules the sizes come from the primary header alone.
                module = this.PrimaryHeader;
            }

            // If the collection has modules but none of them has an ID, the primary header is
            // used as well.
            if (module == null)
            {
                module = this.PrimaryHeader;
            }

            ModuleChannelSizes moduleSizes = GetModuleChannelSizedFromDeviceMemoryInfo(module.DeviceMemoryInfo);

            // If no sizes can be derived from the device memory information, the newly constructed
            // ModuleChannelSizes is returned unchanged.
            if (moduleSizes != null)
            {
                sizes.IXSize = moduleSizes.IXSize + module.ModuleOffsetIX;
                sizes.SBSize = moduleSizes.SBSize + module.ModuleOffsetSB;
                sizes.QXSize = moduleSizes.QXSize + module.ModuleOffsetQX;
                sizes.QWSize = moduleSizes.QWSize + module.ModuleOffsetQW;
                sizes.IWSize = moduleSizes.IWSize + module.ModuleOffsetIW;
            }

            return sizes;
        }

        /// <summary>
        /// Wraps each entry of baseRack.AssemblyModules in order. Headers with slot 131 become
        /// primary. A header with slot 132 shares the process data channels of a slot-131 header
        /// that is already in the list, so the primary header must come first in the data.
        /// </summary>
        private void BuildAssemblyModuleList(bool isUpload = false)
        {
            if (this.baseRack == null)
                return;
            if (this.AssemblyModules == null)
            {
                this.AssemblyModules = new ObservableCollection<ModuleModel>();
            }
            foreach (var module in this.baseRack.AssemblyModules)
            {

                if (module is Header)
                {
                    var header = (Header)module ;
                    // The rack's field bus ID is pushed onto the header data before it is wrapped,
                    // so the HeaderModel is built from the updated value.
                    header.FieldBusId = this.baseRack.FieldBusId;
                    var headerModel = new HeaderModel(header, isUpload);
                    if (header.SlotNo.HasValue)
                    {
                        if (header.SlotNo.Value.Equals(131))
                        {
                            headerModel.IsPrimaryHeader = true;
                        }
                        else if(header.SlotNo.Value.Equals(132))
                        {
                            // Searches only the models added so far. A slot-132 header listed
                            // before its slot-131 header finds nothing and keeps its own channels.
                            var PrimaryHeader = (HeaderModel)this.AssemblyModules.FirstOrDefault(h => h.SlotNo == 131);
                            if (PrimaryHeader != null)
                            {
                                headerModel.IsPrimaryHeader = false;
                                // The property is set to null and then to the primary header's
                                // ProcessDataChannels, so both header models read their channels
                                // through the primary's collection.
                                headerModel.ProcessDataChannels = null;
                                headerModel.ProcessDataChannels = PrimaryHeader.ProcessDataChannels;
                            }
                        }
                    }

                    headerModel.PropertyChanged += Module_PropertyChanged;
                    this.AssemblyModules.Add(headerModel);
                }
                else if (module is IOModule)
                {
                    IOModuleModel ioModuleModel = new IOModuleModel((IOModule)module);
                    ioModuleModel.PropertyChanged += Module_PropertyChanged;
                    this.AssemblyModules.Add(ioModuleModel);
                }
            }

            // Attached after the initial fill; see the wrapping constructors for why the order
            // matters.
            this.AssemblyModules.CollectionChanged += AssemblyModules_CollectionChanged;
        }

        /// <summary>
        /// UserName is stored on the BaseRack. Assigning an equal value does nothing. A different
        /// value sets IsDirty and raises both PropertyChanged and PropertiesChanged.
        /// </summary>
        public override string UserName
        {
            get { return this.BaseRack.UserName; }
            set
            {
                if (this.BaseRack.UserName != value)
                {
                    this.IsDirty = true;
                    this.BaseRack.UserName = value;
                    RaisePropertyChanged("UserName");
                    this.PropertiesChanged?.Invoke(this, new EventArgs() );;
                }
            }
        }

        public BaseRack BaseRack
        {
            get { return this.baseRack; }
        }

        public int Position
        {
            get { return this.BaseRack.Position; }
            set
            {
                // Moving back to the accepted position clears the dirty flag unless the user name
                // has also changed.
                if (originalPosition == value)
                {
                    // Example: AcceptChanges recorded position 3. Setting 5 marks the rack dirty;
                    // setting 3 again clears it only if UserName still equals the name recorded at
                    // the same time.
                    this.IsDirty = origiralUserName != UserName;
                }
                else
                {
                    this.IsDirty = true;
                }
                this.BaseRack.Position = value;
                RaisePropertyChanged("Position");
            }
        }

        public string OrderingCode
        {
            get { return this.BaseRack.OrderingCode; }
            set
            {
                this.BaseRack.OrderingCode = value;
                RaisePropertyChanged("OrderingCode");
            }
        }

        public string AssemblyVariant { get; set; }

     
        /// <summary>
        /// Returns the first header model flagged as primary, or null when there is none, for
        /// example on a rack built from a BaseRackInfo. CalculateOffsets, CalculateSizesOfChannel
        /// and the power check dereference it without a null check.
        /// </summary>
        public HeaderModel PrimaryHeader
        {
            get
            {
                return (HeaderModel)this.AssemblyModules.FirstOrDefault(m => m is HeaderModel  && m.IsPrimaryHeader==true);
            }
        }

        /// <summary>
        /// Maps directly to BaseRack.NumberOfSlots with no range check.
        /// </summary>
        public int NumberOfRackSlots { get { return baseRack.NumberOfSlots; } set { baseRack.NumberOfSlots = value; } }

        public ObservableCollection<ModuleModel> AssemblyModules { get; set; }

        public string SystemModuleSlotNo { get; set; }

        public override string VersionInfo
        {
            get { return this.baseRack.VersionInfo; }
            set
            {
                this.baseRack.VersionInfo = value;
            }
        }

        /// <summary>
        /// Makes the current state the new clean baseline: position and user name for the Position
        /// setter, and fresh copies of both collections for later comparisons.
        /// </summary>
        public override void AcceptChanges()
        {
            originalPosition = Position;


            origiralUserName = UserName;

            this.originalIOModuleCollection.Clear();
            this.originalIOModuleCollection = null;

            this.originalIOModuleCollection = new ObservableCollection<IOModuleModel>(this.IOModuleCollection);

            // Clear empties only the old snapshot object. The live AssemblyModules is untouched,
            // because the snapshot was built as a separate collection.
            this.originalassemblyModules.Clear();
            this.originalassemblyModules = null;
            this.originalassemblyModules = new ObservableCollection<ModuleModel>(this.AssemblyModules);

            this.IsDirty = false;
        }
        public override string Description { get; set; }

        #endregion   Properties
        #region Methods
        /// <summary>
        /// Module deletion code 1/2
        /// </summary>
        public void DeleteModule(IOModuleModel ioModuleModel)
        {
            // The previous memory details are read before any change; the add and move methods
            // later pass PreviousOffsetIW and PreviousOffsetQW to ResetModbusQueryOffset.
            try
            {
                GetPreviousMemoryDetails();
                if (ioModuleModel == null || IOModuleCollection == null)
                {
                    return;
                }

                if (!IOModuleCollection.Contains(ioModuleModel))
                {
                    return;
                }

                // Every module after the deleted one moves up one position. Slot numbers drop by
                // one only when the deleted module had an ID and was not reserved, because only
                // such modules use a slot number. Example: deleting position 2 (slot 2) turns
                // position 3, slot 3 into position 2, slot 2.
                foreach (var ioModule in IOModuleCollection)
                {
                    if (ioModule.Position > ioModuleModel.Position)
                    {
                        ioModule.Position = ioModule.Position - 1;

                        if (ioModuleModel.HasID && !ioModuleModel.IOModule.IsReserved)
                        {
                            if (ioModule.SlotNo != null)
                            {
                                ioModule.SlotNo = ioModule.SlotNo - 1;
                            }
                        }
                    }
                }

                // Unsubscribing keeps the removed module from changing the rack's dirty flag
                // afterwards.
                ioModuleModel.PropertyChanged -= IoModule_PropertyChanged;
                IOModuleCollection.Remove(ioModuleModel);
                // The data list is kept in step with the model collection.
                BaseRack.IOModules.Remove(ioModuleModel.IOModule);
                CalculateSizesOfChannel();

            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Module addition code 1/2
        /// </summary>
        public void AddIOModule(IOModuleModel ioModuleModel, int pos = -1)
        {
            // With pos equal to -1 the module is appended. Otherwise pos is the zero-based index
            // to insert at. In both modes, a module with an ID that is not reserved gets a numeric
            // slot, a reserved module is shown as "R", and a module without an ID is shown as "x"
            // with no slot.
            try
            {
                GetPreviousMemoryDetails();

                if (pos == -1)  // for adding
                {
                    int? newSlotNumber = 0;
                    int? maxSlotNumber = 0;

                    if (IOModuleCollection == null)
                    {
                        IOModuleCollection = new ObservableCollection<IOModuleModel>();
                    }
                    // Positions are one-based, so the new module takes the count before adding
                    // plus one. Example: 3 existing modules give Position 4.
                    ioModuleModel.Position = this.IOModuleCollection.Count + 1;

                    if (ioModuleModel.HasID && !ioModuleModel.IsReserved)
                    {
                        foreach (var ioModule in IOModuleCollection)
                        {
                            // A lifted comparison against a null SlotNo is false, so reserved and
                            // ID-less modules are skipped. Example: slots 1, null and 2 give a
                            // maximum of 2 and a new slot of 3.
                            if (ioModule.SlotNo > maxSlotNumber)
                            {
                                maxSlotNumber = ioModule.SlotNo;
                            }
                        }
                        newSlotNumber = maxSlotNumber + 1;
                        ioModuleModel.SlotNo = newSlotNumber;
                        ioModuleModel.SystemModuleSlotNo = string.Empty;
                    }
                    else if(ioModuleModel.HasID && ioModuleModel.IsReserved)
                    {
                        ioModuleModel.SlotNo = null;
                        ioModuleModel.SystemModuleSlotNo = "R";
                    }
                    else
                    {
                        ioModuleModel.SlotNo = null;
                        ioModuleModel.SystemModuleSlotNo = "x";
                    }
                    ioModuleModel.BaseRack = this;
                    IOModuleCollection.Add(ioModuleModel);
                    BaseRack.IOModules?.Add(ioModuleModel.IOModule);


                    // The module is already in IOModuleCollection, which CalculateOffsets walks,
                    // so its offsets can be set; local addresses come last because they depend on
                    // those offsets.
                    ioModuleModel.ChannelVisible();
                    ioModuleModel.UpdateDeviceMemoryInfo();
                    CalculateOffsets();
                    ioModuleModel.CalculateLocalAddresses();
                }
                else // for inserting after backup
                {
                    int? newSlotNumber = 0;
                    int? maxSlotNumber = 0;

                    if (IOModuleCollection == null)
                    {
                        IOModuleCollection = new ObservableCollection<IOModuleModel>();
                    }


                    // pos is zero-based and Position is one-based. Example: pos 2 inserts at index
                    // 2 with Position 3.
                    ioModuleModel.Position = pos + 1;
                    if (ioModuleModel.HasID && !ioModuleModel.IsReserved)
                    {
                        // This reads the module just before the insertion point when pos is at
                        // least 1. At pos 0 the search below gives slot 1.
                        if (pos > 0 && IOModuleCollection[pos-1].SlotNo != null)
                        {
                            // Example: the module before the insertion point has slot 4, so the
                            // new module gets slot 5.
                            ioModuleModel.SlotNo = IOModuleCollection[pos-1].SlotNo + 1;
                        }
                        else //previus module is reserved
                        {
                            foreach (var ioModule in IOModuleCollection)
                            {
                                // Positions 1 through pos are the modules before the insertion
                                // point. The new slot follows the highest numeric slot among them,
                                // or is 1 if none has one.
                                if (ioModule.Position<= pos)
                                {
                                    if (ioModule.SlotNo > maxSlotNumber)
                                    {
                                        maxSlotNumber = ioModule.SlotNo;
                                    }
                                }
                            }
                            newSlotNumber = maxSlotNumber + 1;
                            ioModuleModel.SlotNo = newSlotNumber;
                        }
                        ioModuleModel.SystemModuleSlotNo = string.Empty;
                    }
                    else if (ioModuleModel.HasID && ioModuleModel.IsReserved)
                    {
                        ioModuleModel.SlotNo = null;
                        ioModuleModel.SystemModuleSlotNo = "R";
                    }
                    else
                    {
                        ioModuleModel.SlotNo = null;
                        ioModuleModel.SystemModuleSlotNo = "x";
                    }

                    ioModuleModel.BaseRack = this;
                    // Modules at or after the insertion point shift down one position. Their slot
                    // numbers also grow by one when the new module has an ID and is not reserved.
                    foreach (var ioModule in IOModuleCollection)
                    {
                        // This runs before the Insert, so the new module is not in the collection
                        // yet and is not shifted itself.
                        if (ioModule.Position > pos)
                        {
                            ioModule.Position = ioModule.Position + 1;
                            if (ioModuleModel.HasID && !ioModuleModel.IsReserved)
                            {
                                if (ioModule.SlotNo != null)
                                {
                                    ioModule.SlotNo = ioModule.SlotNo + 1;
                                }
                            }
                        }
                    }
                    // Both lists receive the new entry at the same index, so their order stays
                    // identical.
                    IOModuleCollection.Insert(pos, ioModuleModel); 
                    BaseRack.IOModules?.Insert(pos, ioModuleModel.IOModule);
                    ioModuleModel.ChannelVisible();
                    ioModuleModel.UpdateDeviceMemoryInfo();
                    CalculateOffsets();
                    ioModuleModel.CalculateLocalAddresses();

                    // The insert changes the offsets of every later module, so local addresses are
                    // recomputed from the new module's index to the end, for modules with an ID
                    // only.
                    if (ioModuleModel.Position > 0)
                    {
                        for (int i = ioModuleModel.Position - 1; i < IOModuleCollection.Count; i++)
                        {
                            if (IOModuleCollection[i].HasID)
                            {
                                IOModuleCollection[i].CalculateLocalAddresses();
                            }
                        }
                    }
                }
                // Runs for both the append and the insert path.
                CalculateSizesOfChannel();
                ResetModbusQueryOffset(PreviousOffsetIW, PreviousOffsetQW, IOModuleCollection);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Module addition code 2/2
        /// </summary>
        public void CalculateOffsets()
        {
            // Lays the modules out one after another in process memory. The first module, if it
            // has an ID, starts right after the primary header's channel sizes. Each later module
            // starts at its predecessor's offset plus that predecessor's sizes. Example: header
            // IXSize 8 and first module IXSize 16 give IX offsets 8 and 24.
            try
            {
                ModuleOffsetIX = 0;
                ModuleOffsetIW = 0;

                ModuleOffsetQX = 0;
                ModuleOffsetQW = 0;

                ModuleOffsetSB = 0;
                // With no modules, only the rack's own offsets are reset to zero.
                if (IOModuleCollection == null || IOModuleCollection.Count <= 0)
                    return;

                if (IOModuleCollection[0].HasID)
                {
                    IOModuleCollection[0].ModuleOffsetIX = this.PrimaryHeader.ModuleChannelSizes.IXSize + ModuleOffsetIX;
                    IOModuleCollection[0].ModuleOffsetIW = PrimaryHeader.ModuleChannelSizes.IWSize + ModuleOffsetIW;

                    IOModuleCollection[0].ModuleOffsetQX = PrimaryHeader.ModuleChannelSizes.QXSize + ModuleOffsetQX;
                    IOModuleCollection[0].ModuleOffsetQW = PrimaryHeader.ModuleChannelSizes.QWSize + ModuleOffsetQW;
                    IOModuleCollection[0].ModuleOffsetSB = PrimaryHeader.ModuleChannelSizes.SBSize + ModuleOffsetSB;
                }
                else
                {
                    // A first module without an ID has no memory of its own and is placed at
                    // offset zero.
                    IOModuleCollection[0].ModuleOffsetIX = 0;
                    IOModuleCollection[0].ModuleOffsetIW = 0;

                    IOModuleCollection[0].ModuleOffsetQX = 0;
                    IOModuleCollection[0].ModuleOffsetQW = 0;
                    IOModuleCollection[0].ModuleOffsetSB = 0;
                }

                if (IOModuleCollection.Count > 0)
                {
                    for (int i = 1; i < IOModuleCollection.Count; i++)
                    {
                        // The model returned may be this rack, which is checked below; in that
                        // case the primary header's sizes are added to the rack's own offsets,
                        // which are zero at this point.
                        var previousModule = GetPreviousModule(IOModuleCollection[i]);
                        // previousModule equals header

                        if (previousModule.GetType().Equals(typeof(BaseRackModel)))
                        {
                            IOModuleCollection[i].ModuleOffsetIX = this.PrimaryHeader.ModuleChannelSizes.IXSize + previousModule.ModuleOffsetIX;
                            IOModuleCollection[i].ModuleOffsetIW = this.PrimaryHeader.ModuleChannelSizes.IWSize + previousModule.ModuleOffsetIW;

                            IOModuleCollection[i].ModuleOffsetQX = this.PrimaryHeader.ModuleChannelSizes.QXSize + previousModule.ModuleOffsetQX;
                            IOModuleCollection[i].ModuleOffsetQW = this.PrimaryHeader.ModuleChannelSizes.QWSize + previousModule.ModuleOffsetQW;
                            IOModuleCollection[i].ModuleOffsetSB = this.PrimaryHeader.ModuleChannelSizes.SBSize + previousModule.ModuleOffsetSB;
                        }
                        else
                        {
                            IOModuleCollection[i].ModuleOffsetIX = previousModule.ModuleChannelSizes.IXSize + previousModule.ModuleOffsetIX;
                            IOModuleCollection[i].ModuleOffsetIW = previousModule.ModuleChannelSizes.IWSize + previousModule.ModuleOffsetIW;

                            IOModuleCollection[i].ModuleOffsetQX = previousModule.ModuleChannelSizes.QXSize + previousModule.ModuleOffsetQX;
                            IOModuleCollection[i].ModuleOffsetQW = previousModule.ModuleChannelSizes.QWSize + previousModule.ModuleOffsetQW;
                            IOModuleCollection[i].ModuleOffsetSB = previousModule.ModuleChannelSizes.SBSize + previousModule.ModuleOffsetSB;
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
        /// Module order organising(up) code 1/2
        /// </summary>
        public void MoveUpModule(IOModuleModel selectedModule)
        {
            // Swaps the selected module with the one above it and fixes the Position and SlotNo of
            // both. The first position is a no-op. The data list, offsets, local addresses and
            // Modbus offsets are then refreshed.
            try
            {
                GetPreviousMemoryDetails();

                int? maxSlotNumber = 0;
                if (selectedModule == null || IOModuleCollection == null)
                {
                    return;
                }

                if (!IOModuleCollection.Contains(selectedModule))
                {
                    return;
                }

                if (selectedModule.Position == 1)
                {
                    return;
                }

                // Collection indices are Position minus one, so this moves the item from index p-1
                // to p-2. tempPosition is read afterwards but still holds the old position,
                // because Position is not changed by Move.
                IOModuleCollection.Move(selectedModule.Position - 1, selectedModule.Position - 2);
                int tempPosition = selectedModule.Position;

                // Example: A (position 1, slot 1) and B (position 2, slot 2); moving B up gives
                // tempPosition 2. B becomes position 1 and, since the displaced A holds a slot,
                // slot 1. A becomes position 2 and takes the highest slot below position 2, which
                // is B's 1, plus one, giving 2.
                foreach (var ioModule in IOModuleCollection)
                {
                    if (ioModule.Position == tempPosition)
                    {
                        ioModule.Position = ioModule.Position - 1;
                        // After the move, index tempPosition-1 holds the displaced module. The
                        // selected module loses a slot number only if that module had one to give
                        // up.
                        if (IOModuleCollection[tempPosition - 1].HasID && !IOModuleCollection[tempPosition - 1].IOModule.IsReserved)
                        {
                            ioModule.SlotNo = ioModule.SlotNo - 1;
                        }
                        else
                        {
                            ioModule.SlotNo = ioModule.SlotNo;
                        }  
                    }
                    else if (ioModule.Position == tempPosition - 1)
                    {
                        ioModule.Position = ioModule.Position + 1;

                        if (ioModule.HasID && !ioModule.IOModule.IsReserved)
                        {
                            // The selected module has already been processed earlier in this loop,
                            // so its new Position and SlotNo are included in this maximum.
                            foreach (var ioModuleslot in IOModuleCollection)
                            {
                                if (ioModuleslot.Position < tempPosition)
                                {
                                    if (ioModuleslot.SlotNo > maxSlotNumber)
                                    {
                                        maxSlotNumber = ioModuleslot.SlotNo;
                                    }
                                }
                            }
                            ioModule.SlotNo = maxSlotNumber + 1;
                        }
                        else if(ioModule.HasID && ioModule.IOModule.IsReserved)
                        {
                            ioModule.SlotNo = null;
                            ioModule.SystemModuleSlotNo = "R";
                        }
                        else
                        {
                            ioModule.SlotNo = null;
                            ioModule.SystemModuleSlotNo = "x";
                        }

                    }
                }

                // The data list is rebuilt from the reordered collection so both keep the same
                // order.
                BaseRack?.IOModules?.Clear();
                this.BaseRack.IOModules = IOModuleCollection.Select(m => m.IOModule).ToList();
                // ObservableCollection.Move raises a Move notification even when both indices are
                // equal, so listeners see a change after the Position and SlotNo updates without
                // the order changing.
                IOModuleCollection.Move(0, 0);
                CalculateOffsets();
                // selectedModule.Position already holds the new position here, so recomputation
                // starts at the selected module's new index.
                if (selectedModule.Position > 0)
                {
                    for (int i = selectedModule.Position - 1; i < IOModuleCollection.Count; i++)
                    {
                        if (IOModuleCollection[i].HasID)
                        {
                            IOModuleCollection[i].CalculateLocalAddresses();
                        }
                    }
                } 
                ResetModbusQueryOffset(PreviousOffsetIW, PreviousOffsetQW, IOModuleCollection);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Module order organising(down) code 1/2
        /// </summary>
        public void MoveDownModule(IOModuleModel selectedModule)
        {
            // The mirror of MoveUpModule: swaps the selected module with the one below it. The
            // last position is a no-op.
            try
            {
                GetPreviousMemoryDetails();

                int? maxSlotNumber = 0;

                if (selectedModule == null || IOModuleCollection == null)
                {
                    return;
                }
                if (!IOModuleCollection.Contains(selectedModule))
                {
                    return;
                }

                if (selectedModule.Position == IOModuleCollection.Count)
                {
                    return;
                }

                IOModuleCollection.Move(selectedModule.Position - 1, selectedModule.Position);
                int tempPosition = selectedModule.Position;

                // Example: A (position 1, slot 1) and B (position 2, slot 2); moving A down gives
                // tempPosition 1. B is met first, becomes position 1, and with no slots below
                // position 1 gets slot 1. A then becomes position 2 and, since B holds a slot,
                // gets slot 2.
                foreach (var ioModule in IOModuleCollection)
                {
                    if (ioModule.Position == tempPosition)  //selected moduule down
                    {
                        ioModule.Position = ioModule.Position + 1;
                        if (IOModuleCollection[tempPosition - 1].HasID && !IOModuleCollection[tempPosition - 1].IOModule.IsReserved)
                        { 
                            ioModule.SlotNo = ioModule.SlotNo + 1;
                        }
                        else
                        {
                            ioModule.SlotNo = ioModule.SlotNo;
                        }
                    }
                    else if (ioModule.Position == tempPosition + 1)
                    {
                        ioModule.Position = ioModule.Position - 1;
                        if (ioModule.HasID && !ioModule.IOModule.IsReserved)
                        {
                            foreach (var ioModuleslot in IOModuleCollection)
                            {
                                // This excludes both swapped modules: the displaced one now has
                                // Position tempPosition, and the selected one has not been updated
                                // yet.
                                if (ioModuleslot.Position < tempPosition)
                                {
                                    if (ioModuleslot.SlotNo > maxSlotNumber)
                                    {
                                        maxSlotNumber = ioModuleslot.SlotNo;
                                    }
                                }
                            }
                            ioModule.SlotNo = maxSlotNumber + 1;
                        }
                        else if(ioModule.HasID && ioModule.IOModule.IsReserved)
                        {
                            ioModule.SlotNo = null;
                            ioModule.SystemModuleSlotNo = "R";
                        }
                        else
                        {
                            ioModule.SlotNo = null;
                            ioModule.SystemModuleSlotNo = "x";
                        }
                    }
                }
                BaseRack?.IOModules?.Clear();
                this.BaseRack.IOModules = IOModuleCollection.Select(m => m.IOModule).ToList();
                IOModuleCollection.Move(0, 0);
                CalculateOffsets();
                // tempPosition is the old position of the selected module, which is the displaced
                // module's new index plus one, so every module whose offset changed is recomputed.
                if (tempPosition > 0)
                {
                    for (int i = tempPosition - 1; i < IOModuleCollection.Count; i++)
                    {
                        if (IOModuleCollection[i].HasID)
                        {
                            IOModuleCollection[i].CalculateLocalAddresses();
                        }
                    }
                }
                ResetModbusQueryOffset(PreviousOffsetIW, PreviousOffsetQW, IOModuleCollection);
            }
            catch (Exception)
            {
                throw;
            }

        }

        /// <summary>
        /// System Power Distribution check code 1/2
        /// </summary>
        public void SystemPowerConsumptionCheckBeforeAdding(BaseRackModel parentHeader, IOModuleModel iOModuleToBeAdded, ref bool checkStatus, ref float maxPower, ref float powerAfterAdding, int moduleCount)
        {
            // Checks the system power segment that a new module would join, measured from the last
            // module that extends system power. SystemCurrentConsumption is summed with its sign,
            // and a negative total fails the check. Example: header 100 with modules -30 and -40,
            // adding two modules of -20, gives a sum of -10, so the check fails with maxPower 100
            // and powerAfterAdding 110. maxPower is added to, not reset, and powerAfterAdding is
            // left unchanged when the check passes.
            int systemPowerMarginSum = 0;                                   //Variable to save system power margin
            int segmentStartIndex = 0;
            int lastModuleIndex = 0;
            // A module that extends system power starts its own segment, so it always passes.
            if (iOModuleToBeAdded.ExtendsSystemPower)
            {
                checkStatus = true;
                maxPower = 0;
                powerAfterAdding = 0;
                return;
            }

            //Code begin
            if (parentHeader.IOModuleCollection == null)
            {
                parentHeader.IOModuleCollection = new ObservableCollection<IOModuleModel>();
            }

            //Getting search startig point
            for (int modCnt = parentHeader.IOModuleCollection.Count - 1; modCnt >= 0; modCnt--)
            {
                //Checking that module is extending the system power or not
                if (parentHeader.IOModuleCollection[modCnt].ExtendsSystemPower)
                {
                    segmentStartIndex = modCnt;
                    break;
                }
                // Assigned on every pass, so with no extending module the segment starts at index
                // 0 and covers the whole rack.
                segmentStartIndex = modCnt;
            }

            lastModuleIndex = parentHeader.IOModuleCollection.Count - 1;

            //Summation of system power margin in  IO module collection
            for (int modCnt = segmentStartIndex; modCnt <= lastModuleIndex; modCnt++)
            {
                systemPowerMarginSum = systemPowerMarginSum + parentHeader.IOModuleCollection[modCnt].SystemCurrentConsumption;
                // maxPower collects only the positive values, that is the supply available in the
                // segment.
                if (parentHeader.IOModuleCollection[modCnt].SystemCurrentConsumption > 0)
                    maxPower = maxPower + parentHeader.IOModuleCollection[modCnt].SystemCurrentConsumption;
            }

            //Considering primary header SPP
            if (segmentStartIndex == 0 && (parentHeader.IOModuleCollection.Count == 0 || !parentHeader.IOModuleCollection[0].ExtendsSystemPower))
            {
                // The primary header feeds only the first segment, so it counts only when no
                // module has started a segment of its own.
                systemPowerMarginSum = systemPowerMarginSum + parentHeader.PrimaryHeader.SystemCurrentConsumption;
                maxPower = maxPower + parentHeader.PrimaryHeader.SystemCurrentConsumption;
            }

            //Summation of module power
            systemPowerMarginSum = systemPowerMarginSum + iOModuleToBeAdded.SystemCurrentConsumption * moduleCount;
            
            if (systemPowerMarginSum >= 0)
            {
                checkStatus = true;
            }
            else
            {
                powerAfterAdding = maxPower + Math.Abs(systemPowerMarginSum);
                checkStatus = false;
            }
        }

        /// <summary>
        /// Compares the new module only with the last module in the rack. It passes when the new
        /// module isolates field power, when the rack is empty, when the last module isolates, or
        /// when the new module's voltage is 0 or matches. Example: a last module at 24 V, a new
        /// module at 12 V and 5 modules give a failure with errorAtSlotNo 5, the last module's
        /// position.
        /// </summary>
        public void FieldPowerDistributionCheckBeforeAdding(BaseRackModel selectedHeader, IOModuleModel iOModuleToBeAdded, ref bool checkStatus, ref int errorAtSlotNo)
        {
            if (iOModuleToBeAdded.IsolatesFieldPower)
            {
                checkStatus = true;
                errorAtSlotNo = 0;
                return;
            }

            if (selectedHeader.IOModuleCollection.Count != 0)
            {
                if (selectedHeader.IOModuleCollection[selectedHeader.IOModuleCollection.Count - 1].IsolatesFieldPower)
                {
                    checkStatus = true;
                    errorAtSlotNo = 0;
                    return;
                }

                if (iOModuleToBeAdded.InputVoltageInVolts != 0)
                {
                    if (iOModuleToBeAdded.InputVoltageInVolts == selectedHeader.IOModuleCollection[selectedHeader.IOModuleCollection.Count - 1].InputVoltageInVolts)
                    {
                        checkStatus = true;
                        errorAtSlotNo = 0;
                        return;
                    }
                    else
                    {
                        checkStatus = false;
                        errorAtSlotNo = selectedHeader.IOModuleCollection.Count;
                        return;
                    }
                }
                else
                {
                    checkStatus = true;
                    errorAtSlotNo = 0;
                    return;
                }
            }
            else
            {
                checkStatus = true;
                errorAtSlotNo = 0;
                return;
            }
        }

        /// <summary>
        /// Local address calculation for all modules
        /// </summary>

        public void CalculateAllLocalAddresses()
        {
            // Recomputes addresses for the primary header and then for every I/O module in order,
            // including modules without an ID.
            try
            {
                HeaderModel baseRackAsheader = (HeaderModel)this.AssemblyModules.FirstOrDefault(x => x.IsPrimaryHeader == true && x is HeaderModel);

                if (baseRackAsheader != null)
                {
                    baseRackAsheader.CalculateLocalAddresses();
                }
                if (IOModuleCollection != null && IOModuleCollection.Count > 0)
                {
                    foreach (IOModuleModel ioModule in IOModuleCollection)
                    {
                        ioModule.CalculateLocalAddresses();
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Calculate Module sizes
        /// </summary>
        public void CalculateSizesOfChannel()
        {
            // Rebuilds the channel size totals on the primary header. It resets them, adds every
            // header channel with the header's SBDisabled, then adds the visible channels of each
            // module with an ID using that module's SBDisabled. If the header has no channels, it
            // returns before counting any module.
            try
            {
                HeaderModel baseRackAsheader = (HeaderModel)this.AssemblyModules.FirstOrDefault(x => x.IsPrimaryHeader == true && x is HeaderModel);
                if (baseRackAsheader.ProcessDataChannels == null || baseRackAsheader.ProcessDataChannels.Count < 1)
                {
                    return;
                }
                baseRackAsheader.ResetSizesOfChannel();
              
                foreach (ChannelModel channel in baseRackAsheader.ProcessDataChannels)
                {
                    baseRackAsheader.CalculateSizesOfChannel2(channel, baseRackAsheader.SBDisabled);
                }
                

                foreach (IOModuleModel ioModule in IOModuleCollection)
                {
                    if (ioModule.HasID)
                    {
                        foreach (ChannelModel channel in ioModule.ProcessDataChannels.Where(ch => ch.IsVisible).ToList())
                        {
                            baseRackAsheader.CalculateSizesOfChannel2(channel, ioModule.SBDisabled);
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
        /// Build IO module collection from the XML
        /// </summary>
        protected void BuildIOModuleList(bool isUpload = false)
        {
            // Wraps each entry of BaseRack.IOModules in order, taking Position and UserName from
            // the data. The slot number of a module with an ID that is not reserved is its
            // position minus the number of reserved and ID-less modules before it. Example: ID, no
            // ID, ID at positions 1 to 3 give slots 1, none and 2.
            if (BaseRack == null)
                return;
            if (IOModuleCollection == null)
            {
                IOModuleCollection = new ObservableCollection<IOModuleModel>();
            }

            int numberOfSystemModules = 0;
            int numberOfReservedModules = 0;
            try
            {

                BaseRack.IOModules?.ForEach(module =>
                {
                    var ioModuleModel = new IOModuleModel(module, isUpload);

                    // Header and BaseRack both point at this rack, which the module model uses in
                    // later calculations.
                    ioModuleModel.Header = this;
                    ioModuleModel.BaseRack = this;
                    ioModuleModel.Position = module.Position;
                    ioModuleModel.UserName = module.UserName;

                    ioModuleModel.PropertyChanged += IoModule_PropertyChanged;

                   // The module is added before CalculateOffsets runs, so it is included in the
                   // layout. Offsets are recomputed for the whole collection after each module
                   // with an ID.
                   IOModuleCollection.Add(ioModuleModel);
                    if (ioModuleModel.HasID && !ioModuleModel.IOModule.IsReserved)
                    {
                        ioModuleModel.SlotNo = ioModuleModel.Position - (numberOfSystemModules + numberOfReservedModules);
                        ioModuleModel.SystemModuleSlotNo = string.Empty;
                        ioModuleModel.ChannelVisible();
                        ioModuleModel.UpdateDeviceMemoryInfo();
                        CalculateOffsets();
                        ioModuleModel.CalculateLocalAddresses();
                    }
                    else if(ioModuleModel.HasID && ioModuleModel.IOModule.IsReserved)
                    {
                        // The counter is raised only after this module's own slot handling, so it
                        // affects only the modules that follow.
                        numberOfReservedModules++;
                        ioModuleModel.SlotNo = null;
                        ioModuleModel.SystemModuleSlotNo = "R";
                        ioModuleModel.ChannelVisible();
                        ioModuleModel.UpdateDeviceMemoryInfo();
                        CalculateOffsets();
                        ioModuleModel.CalculateLocalAddresses();
                    }
                    else
                    {
                        numberOfSystemModules++;
                        ioModuleModel.SlotNo = null;
                        ioModuleModel.SystemModuleSlotNo = "x";
                    }
                });
                // Sizes are totalled once, after all modules and their visible channels exist.
                CalculateSizesOfChannel();
            }
            catch (Exception)
            {
                throw;
            }
        }

        private void HeaderModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsDirty")
            {
            }
            else if (e.PropertyName == "IsParameterCollectionDirty")
            {
            }
        }

        /// <summary>
        /// Subscribed in BuildIOModuleList and removed in DeleteModule. The rack is dirty while any
        /// I/O module is dirty or has a dirty parameter collection.
        /// </summary>
        private void IoModule_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsDirty" || e.PropertyName == "IsParameterCollectionDirty")
            {
                this.IsDirty = (this.IOModuleCollection.Any(m => m.IsDirty || m.IsParameterCollectionDirty));
            }
        }

        #endregion Methods
    }
}
