/*
 * Wraps a HeaderModel for data binding: nearly every property reads and writes straight through to
 * the model and raises a change notification, while a few derive display text from it. The
 * constructors link the model to its project or base rack and subscribe to the model's
 * PropertiesChanged event, whose handler pushes UserName and StationNumber back through this class
 * so bound views refresh. The child IOModuleViewModel list is built from the model's modules,
 * eagerly in two constructors and otherwise on first read. IsOnline, HeaderStatus, the parent view
 * models and the child list are kept here rather than in the model.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using IXRIFEN.MIO.DataControl.Models;
using IXRIFEN.MIO.DataControlLogic.Models;
using IXRIFEN.MIO.Infrastructure;


namespace IXRIFEN.MIO.View.ViewModel
{
    /// <summary>
    /// Header view model
    /// </summary>
    public class HeaderViewModel : ModuleViewModel
    {
        #region Fields

        /// <summary>
        /// Backing field for Header; several collection properties below read it directly instead
        /// of through the property, which yields the same object.
        /// </summary>
        private HeaderModel header;
        /// <summary>
        /// Built from Header.IOModuleCollection; null until the first build.
        /// </summary>
        ObservableCollection<IOModuleViewModel> ioModuleCollection;
        ProjectViewModel project;
        BaseRackViewModel baseRack;
        private bool isOnline;

        #endregion Fields

        #region Constructor

        /// <summary>
        /// Starts with a new HeaderModel and no parent; the module list is built on the first read
        /// of IOModuleCollection.
        /// </summary>
        public HeaderViewModel() : base()
        {
            Header = new HeaderModel();
            Header.PropertiesChanged+=new EventHandler(Header_PropertiesChanged);
        }

        /// <summary>
        /// Builds the module list before any parent is set, so each IOModuleViewModel receives this
        /// instance while Project is still null.
        /// </summary>
        public HeaderViewModel(HeaderModel header):base()
        {
            this.Header = header;
            BuildIOModuleCollection();
            Header.PropertiesChanged+=new EventHandler(Header_PropertiesChanged);
        }

        /// <summary>
        /// Sets Project before building the module list, so the child view models created with this
        /// instance as parent can already reach the project through it.
        /// </summary>
        public HeaderViewModel(HeaderModel header, ProjectViewModel parent):base()
        {
            this.Header = header;
            Project = parent;
            BuildIOModuleCollection();
            Header.PropertiesChanged+=new EventHandler(Header_PropertiesChanged);
        }

        /// <summary>
        /// Links the model to the rack's model and to the rack's project; parent.Project must be
        /// non-null because its Project is read. The module list is not built here and is created
        /// on first read.
        /// </summary>
        public HeaderViewModel(HeaderModel header, BaseRackViewModel parent)
        {
            this.Header = header;
            Header.BaseRack = parent.BaseRackModel;
            BaseRack = parent;
            Project = parent.Project;
            header.Project = Project.Project;
            Header.PropertiesChanged+=new EventHandler(Header_PropertiesChanged);
        }

        /// <summary>
        /// Copies UserName and StationNumber back through the setters, which write the same values
        /// to the model and raise notifications for both; if the sender is not a HeaderModel, both
        /// are set to null on Header.
        /// </summary>
        private void Header_PropertiesChanged(object sender, EventArgs e)
        {
            UserName = (sender as HeaderModel)?.UserName;
            StationNumber = (sender as HeaderModel)?.StationNumber;
        }

        #endregion Constructor

        #region Properties

        public ProjectViewModel Project
        {
            get { return project; }
            set { project = value; RaisePropertyChanged("Project"); }
        }

        public BaseRackViewModel BaseRack
        {
            get { return baseRack; }
            set { baseRack = value; RaisePropertyChanged("BaseRack"); }
        }



        /// <summary>
        /// Replacing the model raises only the Header notification; the PropertiesChanged
        /// subscription stays on the model given at construction and the module list is not
        /// rebuilt.
        /// </summary>
        public HeaderModel Header
        {

            get { return header; }
            set
            {
                header = value;
                RaisePropertyChanged("Header");

            }
        }

        /// <summary>
        /// Reads Header on every access, so Header must not be null here or in the other
        /// pass-through properties.
        /// </summary>
        public override string UserName
        {
            get
            {
                return Header.UserName;
            }
            set
            {
                Header.UserName = value;
                RaisePropertyChanged("UserName");
            }
        }

        public override int? SlotNo
        {
            get
            {
                return Header.SlotNo;
            }

            set
            {
                Header.SlotNo = value;
                RaisePropertyChanged("SlotNo");
            }
        }

        /// <summary>
        /// Computed on each read: headers that require header assembly show the system module slot,
        /// others the slot number, both in brackets, e.g. SlotNo 3 gives "[3]" and a null slot
        /// gives "[]". No setter here raises a notification for it.
        /// </summary>
        public string SlotNumberDisplay
        {
            get
            {
                if (Header.RequiresHeaderAssembly)
                    return $"[{Header.SystemModuleSlotNo}]";
                else
                    return $"[{Header.SlotNo}]";
            }
        }

        /// <summary>
        /// The getter brackets a non-empty value, e.g. "2" becomes "[2]", and returns null or empty
        /// unchanged; the setter stores the value exactly as given.
        /// </summary>
        public override string SystemModuleSlotNo
        {
            get
            {

                if (!string.IsNullOrEmpty(Header.SystemModuleSlotNo))
                    return $"[{Header.SystemModuleSlotNo}]";
                else
                    return Header.SystemModuleSlotNo;

            }

            set
            {
                Header.SystemModuleSlotNo = value;
                RaisePropertyChanged("SystemModuleSlotNo");
            }
        }

        /// <summary>
        /// IPAddress, NetworkInterfaceId, NetworkInterfacePhysicalAddress and COMPort hold no state
        /// here; each setter writes to Header and raises only its own notification.
        /// </summary>
        public string IPAddress
        {
            get
            {
                return Header.IPAddress;
            }

            set
            {
                Header.IPAddress = value;
                RaisePropertyChanged("IPAddress");
            }
        }

        public string NetworkInterfaceId
        {
            get
            {
                return Header.NetworkInterfaceId;
            }

            set
            {
                Header.NetworkInterfaceId = value;
                RaisePropertyChanged("NetworkInterfaceId");
            }
        }

        public string NetworkInterfacePhysicalAddress
        {
            get { return Header.NetworkInterfacePhysicalAddress; }
            set
            {
                Header.NetworkInterfacePhysicalAddress = value;
                RaisePropertyChanged("NetworkInterfacePhysicalAddress");
            }
        }

        public string COMPort
        {
            get
            {
                return Header.COMPort;
            }

            set
            {
                Header.COMPort = value;
                RaisePropertyChanged("COMPort");
            }
        }

        /// <summary>
        /// Also set by Header_PropertiesChanged whenever the model reports a change.
        /// </summary>
        public int? StationNumber
        {
            get
            {
                return Header.StationNumber;
            }

            set
            {
                Header.StationNumber = value;
                RaisePropertyChanged("StationNumber");
            }
        }


        public override string ImagePath
        {
            get
            {
                return Header.ImagePath;
            }
            set
            {
                Header.ImagePath = value;
                RaisePropertyChanged("ImagePath");
            }
        }

        /// <summary>
        /// Derives the system image path by dropping the last four characters and appending
        /// "_SYS.png", e.g. "hdr.png" becomes "hdr_SYS.png"; a non-null path shorter than four
        /// characters makes Substring throw. The setter writes the base ImagePath and raises only
        /// the ImagePathSys notification.
        /// </summary>
        public override string ImagePathSys
        {
            get
            {
                if (Header.ImagePath != null)
                {
                    return Header.ImagePath.Substring(0, Header.ImagePath.Length - 4) + "_SYS.png";
                }
                else return Header.ImagePath;
            }
            set
            {
                Header.ImagePath = value;
                RaisePropertyChanged("ImagePathSys");
            }
        }

        public override string IconPath
        {
            get
            {
                return Header.IconPath;
            }
            set
            {
                Header.IconPath = value;
                RaisePropertyChanged("IconPath");
            }
        }



        public override string OrderingCode
        {
            get
            {
                return Header.OrderingCode;
            }
            set
            {
                Header.OrderingCode = value;
                RaisePropertyChanged("OrderingCode");
            }
        }



        public override string VersionInfo
        {
            get
            {
                return Header.VersionInfo;
            }
            set
            {
                Header.VersionInfo = value;
                RaisePropertyChanged("VersionInfo");
            }
        }

        public override string Description
        {
            get
            {
                return Header.Description;
            }
            set
            {
                Header.Description = value;
                RaisePropertyChanged("Description");
            }
        }

        /// <summary>
        /// The setter writes to the model without raising a change notification.
        /// </summary>
        public override int SystemCurrentConsumption
        {
            get
            {
                return Header.SystemCurrentConsumption;
            }
            set
            {
                Header.SystemCurrentConsumption = value;
            }
        }

        public override int Position
        {
            get
            {
                return Header.Position;
            }
            set
            {
                Header.Position = value;
                RaisePropertyChanged("Position");
            }
        }

        public override Specification[] Specifications
        {
            get
            {
                return Header.Specifications;
            }
            set
            {
                Header.Specifications = value;
                RaisePropertyChanged("Specifications");
            }
        }

        /// <summary>
        /// Builds the list on the first read while it is null; the build assigns through this
        /// setter, so that first read also raises the IOModuleCollection notification.
        /// </summary>
        public ObservableCollection<IOModuleViewModel> IOModuleCollection
        {
            get
            {
                if (ioModuleCollection == null)
                    BuildIOModuleCollection();

                return ioModuleCollection;
            }
            set
            {
                ioModuleCollection = value;
                RaisePropertyChanged("IOModuleCollection");
            }
        }

        /// <summary>
        /// Kept in this view model rather than in Header, so it is not saved with the model.
        /// </summary>
        public override bool IsOnline
        {
            get
            {
                return isOnline;
            }

            set
            {
                isOnline = value;
                RaisePropertyChanged("IsOnline");
            }
        }

        public CommComponent.CommunicationType CommunicationMode
        {
            get
            {
                return Header.CommunicationMode;
            }
            set
            {
                Header.CommunicationMode = value;
                RaisePropertyChanged("CommunicationMode");
            }
        }

        /// <summary>
        /// Flag to identify whether the station number is applicable 
        /// </summary>
        public bool StationNumberApplicable
        {
            get
            {
                return Header.StationNumberApplicable;
            }
            set
            {
                Header.StationNumberApplicable = value;
                RaisePropertyChanged("StationNumberApplicable");
            }
        }

        public string StationNumberVisibility
        {
            get
            {
                return Header.StationNumberVisibility;
            }
            set
            {
                Header.StationNumberVisibility = value;
                RaisePropertyChanged("StationNumberVisibility");
            }
        }

        public bool OutputTestModeEnabled
        {
            get
            {
                return Header.OutputTestModeEnabled;
            }
            set
            {
                Header.OutputTestModeEnabled = value;
                RaisePropertyChanged("OutputTestModeEnabled");

            }
        }

        /// <summary>
        /// This and the next three properties use the header field directly; they return whatever
        /// the model's properties return and notify only when replaced through the setter.
        /// </summary>
        public override System.Collections.Generic.List<DataControl.Models.ChannelModel> ProcessDataChannels
        {
            get
            {
                return header.ProcessDataChannels;
            }
            set
            {
                header.ProcessDataChannels = value;
                RaisePropertyChanged("ProcessDataChannels");
            }
        }

        public override System.Collections.Generic.List<DataControl.Models.DeviceMemoryTypeModel> DeviceMemoryInfo
        {
            get
            {
                return header.DeviceMemoryInfo;
            }
            set
            {
                header.DeviceMemoryInfo = value;
                RaisePropertyChanged("DeviceMemoryInfo");
            }
        }
        public System.Collections.Generic.List<DataControlLogic.Models.Parameter> ProjectParameters
        {
            get
            {
                return header.ProjectParameters;
            }
            set
            {
                header.ProjectParameters = value;
                RaisePropertyChanged("ProjectParameters");
            }
        }

        public override ObservableCollection<DataControlLogic.Models.ParameterModel> ParametersList
        {
            get { return header.ParametersList; }
            set { header.ParametersList = value; RaisePropertyChanged("ParametersList"); }
        }



        public bool IsPrimaryHeader
        {
            get { return Header.IsPrimaryHeader; }
            set
            {
                Header.IsPrimaryHeader = value;
                RaisePropertyChanged("IsPrimaryHeader");
            }
        }

        public bool IsConnectedToUsb
        {
            get { return Header.IsConnectedToUsb; }
            set
            {
                Header.IsConnectedToUsb = value;
                RaisePropertyChanged("IsConnectedToUsb");
            }
        }


        /// <summary>
        /// Hidden from the debugger's variable view; a plain auto-property that raises no
        /// notification.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public HeaderStatus HeaderStatus { get; set; }

        /// <summary>
        /// Read-only pass-through to the model.
        /// </summary>
        public override bool IsUnknown => Header.IsUnknown;
        #endregion  Properties

        #region Methods

        /// <summary>
        /// Wraps each module model in an IOModuleViewModel with this instance as parent; Select
        /// throws ArgumentNullException if the model's collection is null, and the catch rethrows
        /// it unchanged.
        /// </summary>
        void BuildIOModuleCollection()
        {
            try
            {
                IOModuleCollection = Header.IOModuleCollection.Select(ioModule => new IOModuleViewModel(ioModule, this))?.ToObservableCollection();
               
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// MemberwiseClone makes a shallow copy: the clone shares the same HeaderModel, parents and
        /// module list, and the model's PropertiesChanged handler still targets the original
        /// instance.
        /// </summary>
        public override object Clone()
        {
            return MemberwiseClone();
        }
         /// <summary>
         /// Delegates to the model and does nothing when Header is null.
         /// </summary>
         public override void ResetParametersToDefault()
         {
             Header?.ResetParametersToDefault();
         }
        #endregion
    }
}
