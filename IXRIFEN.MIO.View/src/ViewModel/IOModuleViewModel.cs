/*
 * Wraps an IOModuleModel so the UI can bind to it. Almost every overridden property reads from and
 * writes to the wrapped model, then raises a change notification under its own name. Each
 * constructor subscribes to the model's PropertiesChanged event, and the handler pushes the
 * model's UserName back through the UserName setter so bound views refresh. The parent header or
 * base rack is kept so IsOnline can be read from the header. The slave addressing and channel
 * methods forward to the model and do nothing when no model is set.
 */
using IXRIFEN.MIO.DataControl.Models;
using IXRIFEN.MIO.DataControlLogic.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;


namespace IXRIFEN.MIO.View.ViewModel
{
    public class IOModuleViewModel : ModuleViewModel
    {
        #region Private Variables

        /// <summary>
        /// Backing field for IOModule. The getters below dereference it without a null check, so a
        /// model must be assigned before any wrapped property is read.
        /// </summary>
        private IOModuleModel ioModule;

        private HeaderViewModel header;

        /// <summary>
        /// Backing value for UserNameOrderingCodeBinding. It is held only in this view model and is
        /// not forwarded to the model.
        /// </summary>
        private string userNameOrderingCodeBinding;

        private BaseRackViewModel baseRack;

        #endregion Private Variables

        #region Constructor
        /// <summary>
        /// Builds an empty model so the getters have something to read. Header and BaseRack stay
        /// null, so a header must be assigned before IsOnline is read.
        /// </summary>
        public IOModuleViewModel()
        {
            // Writes the field directly rather than the property, so no IOModule notification is
            // raised during construction.
            ioModule = new IOModuleModel();
            IOModule.PropertiesChanged += IOModule_PropertyChanged;
        }

        public IOModuleViewModel(IOModuleModel ioModule)
        {
            IOModule = ioModule;
            IOModule.PropertiesChanged += IOModule_PropertyChanged;
        }

        /// <summary>
        /// Used for modules under a plain header; BaseRack stays null here.
        /// </summary>
        public IOModuleViewModel(IOModuleModel ioModule, HeaderViewModel parent)
        {
            IOModule = ioModule;
            Header = parent;

            IOModule.PropertiesChanged += IOModule_PropertyChanged;
        }

        /// <summary>
        /// Used for modules in a base rack. The same parent is stored as both BaseRack and Header,
        /// so IsOnline follows the rack's online state.
        /// </summary>
        public IOModuleViewModel(IOModuleModel ioModule, BaseRackViewModel parent)

        {
            IOModule = ioModule;
            // Links the data model to the rack's model before the view model keeps its own
            // reference, so model-side logic can reach its owning rack.
            IOModule.BaseRack = parent.BaseRackModel;
            BaseRack = parent;
            Header = parent;

            IOModule.PropertiesChanged += IOModule_PropertyChanged;
        }

        #endregion Constructor

        #region Public Properties

        public BaseRackViewModel BaseRack
        {
            get
            {
                return this.baseRack;
            }

            set
            {
                baseRack = value;
                RaisePropertyChanged("BaseRack");
            }
        }

        #endregion Public Properties

        #region Events

        /// <summary>
        /// The event carries no property name, so any model change refreshes the UserName binding.
        /// The setter writes the same value back into the model and raises "UserName".
        /// </summary>
        private void IOModule_PropertyChanged(object sender, EventArgs e)
        {
            UserName = ((IOModuleModel)sender)?.UserName;
        }

        #endregion Events

        #region Properties

        public HeaderViewModel Header
        {
            get
            {
                return this.header;
            }

            set
            {
                header = value;
                RaisePropertyChanged("Header");
            }
        }

        public IOModuleModel IOModule
        {
            get
            {
                return this.ioModule;
            }

            set
            {
                ioModule = value;
                RaisePropertyChanged("IOModule");
            }
        }

        public override string UserName
        {
            get { return IOModule.UserName; }

            set
            {
                IOModule.UserName = value;
                this.RaisePropertyChanged("UserName");
            }
        }

        public override string ImagePath
        {
            get { return IOModule.ImagePath; }

            set
            {
                IOModule.ImagePath = value;
                RaisePropertyChanged("ImagePath");
            }
        }

        public override string ImagePathSys
        {
            // Drops the last four characters (the extension) and appends "_SYS.png", e.g.
            // "Images/AI8.png" becomes "Images/AI8_SYS.png". The stored path must be non-null and
            // at least four characters long, or Substring throws.
            get { return IOModule.ImagePath.Substring(0, IOModule.ImagePath.Length - 4) + "_SYS.png"; }

            set
            {
                // Stores the given value as the plain ImagePath, without deriving anything. Only
                // "ImagePathSys" is raised, so listeners bound to ImagePath are not told.
                IOModule.ImagePath = value;               
                RaisePropertyChanged("ImagePathSys");
            }
        }

        public override string IconPath
        {
            get { return IOModule.IconPath; }

            set
            {
                IOModule.IconPath = value;
                RaisePropertyChanged("IconPath");
            }
        }

        public override int? SlotNo
        {
            get { return IOModule.SlotNo; }

            set
            {
                IOModule.SlotNo = value;
                RaisePropertyChanged("SlotNo");
                // SlotNumberDisplay has no setter of its own, so it is announced here. This makes
                // bound views re-read it from the model after a slot change.
                RaisePropertyChanged("SlotNumberDisplay");
            }
        }


        public string SlotNumberDisplay
        {
            get { return IOModule.SlotNumberDisplay; }
        }

        public override string SystemModuleSlotNo
        {
            get
            {
                // A non-empty slot is wrapped in brackets, e.g. "3" becomes "[3]". Null or empty
                // is returned unchanged. The setter stores the raw value without brackets.
                if (!string.IsNullOrEmpty(IOModule.SystemModuleSlotNo))
                {
                    return string.Format("[{0}]", IOModule.SystemModuleSlotNo);
                }

                else
                {
                    return IOModule.SystemModuleSlotNo;
                }
            }

            set
            {
                IOModule.SystemModuleSlotNo = value;
                RaisePropertyChanged("SystemModuleSlotNo");
            }
        }

        public string UserNameOrderingCodeBinding
        {
            get { return userNameOrderingCodeBinding;}
            set
            {
                // Set raises the notification only when the value differs. The next line raises it
                // again unconditionally, so listeners are notified even when the value is
                // unchanged.
                Set(() => UserNameOrderingCodeBinding, ref userNameOrderingCodeBinding, value);
                this.RaisePropertyChanged("UserNameOrderingCodeBinding");
            }

        }

        public override string OrderingCode
        {
            get { return IOModule.OrderingCode; }

            set
            {
                IOModule.OrderingCode = value;
                RaisePropertyChanged("OrderingCode");
            }
        }

        public override string VersionInfo
        {
            get { return IOModule.VersionInfo; }

            set
            {
                IOModule.VersionInfo = value;
                RaisePropertyChanged("VersionInfo");
            }
        }

        public override string Description
        {
            get { return IOModule.Description; }

            set
            {
                IOModule.Description = value;
                RaisePropertyChanged("Description");
            }
        }

        public override int SystemCurrentConsumption
        {
            get { return IOModule.SystemCurrentConsumption; }

            set
            {
                // Unlike the other setters, no change notification is raised, so bound views do
                // not see this write by themselves.
                IOModule.SystemCurrentConsumption = value;
            }
        }

        public override int Position
        {
            get { return IOModule.Position; }

            set
            {
                IOModule.Position = value;
                RaisePropertyChanged("Position");
            }
        }

        public override Specification[] Specifications
        {
            get { return IOModule.Specifications; }

            set
            {
                IOModule.Specifications = value;
                RaisePropertyChanged("Specifications");
            }
        }

        public override List<ChannelModel> ProcessDataChannels
        {
            // Reads the field rather than the IOModule property; both refer to the same model.
            get { return ioModule.ProcessDataChannels; }

            set
            {
                ioModule.ProcessDataChannels = value;
                this.RaisePropertyChanged("ProcessDataChannels");
            }
        }

        public override List<IXRIFEN.MIO.DataControl.Models.DeviceMemoryTypeModel> DeviceMemoryInfo
        {
            get { return ioModule.DeviceMemoryInfo; }

            set
            {
                ioModule.DeviceMemoryInfo = value;
                this.RaisePropertyChanged("DeviceMemoryInfo");
            }
        }

        //Project Parameters
        public List<IXRIFEN.MIO.DataControlLogic.Models.Parameter> ProjectParameters
        {
            get { return ioModule.ProjectParameters; }

            set
            {
                ioModule.ProjectParameters = value;
                RaisePropertyChanged("ProjectParameters");
            }
        }

        //Check HW or Project Parameters has ID field or not
        public bool HasID
        {
            // Read-only and taken from the model each time; no notification is raised here when it
            // changes.
            get { return this.IOModule.HasID; }
        }

        // Motherboard Parameters
        public override ObservableCollection<IXRIFEN.MIO.DataControlLogic.Models.ParameterModel> ParametersList
        {
            get { return ioModule.ParametersList; }

            set
            {
                ioModule.ParametersList = value;
                this.RaisePropertyChanged("ParametersList");
            }
        }

        public override bool IsUnknown
        {
            get { return IOModule.IsUnknown; }
        }

        public override bool IsOnline
        {
            // Delegates to the parent header. This class raises no "IsOnline" notification of its
            // own.
            get { return Header.IsOnline; }
        }

        public bool IsReserved
        {
            get 
            { 
                return ioModule.IsReserved; 
            }
            set 
            { 
                ioModule.IsReserved = value;
                RaisePropertyChanged("IsReserved");
            }
        }

        #endregion Properties

        #region Public Methods

        public override object Clone()
        {
            // Shallow copy: the clone shares the same model, Header and BaseRack, so writes
            // through either instance change the same model. The model's event stays wired only to
            // the original instance's handler.
            return MemberwiseClone();
        }

        public override void ResetParametersToDefault()
        {
            // With no model set, the call is skipped.
            IOModule?.ResetParametersToDefault();
        }
        #endregion Public Methods

        #region ILM Action

        public void SlaveAddressToParameter(List<ParameterModel> param, byte portNo, ref int iwOffset,
            ref int qwOffset, List<KeyValuePair<Infrastructure.AddressMappingMemoryType, int>> slaveAddressConsumed = null)
        {
            // The offsets are passed by ref, so the model's advances come back to the caller. If
            // no model is set, the offsets are left as they were.
            IOModule?.SlaveAddressToParameter(param, portNo, ref iwOffset, ref qwOffset, slaveAddressConsumed);
        }

        public void CreateChannelBitsForSlave(ChannelModel paramChannel, byte sizeOfChannel, byte portNo)
        {
            // Forwards to the model; does nothing when no model is set.
            IOModule?.CreateChannelBitsForSlave(paramChannel, sizeOfChannel, portNo);
        }

        public void ClearParameterAndChannelAddress(List<ParameterModel> param, byte portNo)
        {
            // Forwards to the model; does nothing when no model is set.
            IOModule?.ClearParameterAndChannelAddress(param, portNo);
        }

        #endregion ILM Action
    }
}
