using System.Collections.Generic;

namespace IXRIFEN.MIO.Infrastructure
{
    /// <summary>
    /// IOLink Open Object
    /// </summary>
    public class IOLinkOpenObject
    {
        /// <summary>
        /// Slot Number
        /// </summary>
        public int SlotNo;

        /// <summary>
        /// project status
        /// </summary>
        public bool OnlineStatus;

        /// <summary>
        /// IOLink Project file path
        /// </summary>
        public string IOLinkprojectFilePath;

        /// <summary>
        /// Project Path
        /// </summary>
        public string ProjectPath;

        /// <summary>
        /// IOLink master name
        /// </summary>
        public string IOLinkMasterName;

        /// <summary>
        /// IO Mapping Data Start Address
        /// </summary>
        public Dictionary<AddressMappingMemoryType, int> IOMappingStartAddress;

        /// <summary>
        /// Port Info
        /// </summary>
        public List<SlaveDeviceIdentification> SlaveInfo;

        /// <summary>
        /// Maximum Memory
        /// </summary>
        public Dictionary<AddressMappingMemoryType, int> MaxMemory;
    }

    /// <summary>
    /// Device Identification
    /// </summary>
    public class SlaveDeviceIdentification
    {
        /// <summary>
        /// Port No
        /// </summary>
        public IOLinkSlaveChannel PortNo;

        /// <summary>
        /// Vendor ID
        /// </summary>
        public int VendorID;

        /// <summary>
        /// Device ID
        /// </summary>
        public int DeviceID;

        /// <summary>
        /// IODD Version
        /// </summary>
        public string IODDVersion;

        /// <summary>
        /// IOLink version
        /// </summary>
        public string IOLinkVersion;

        /// <summary>
        /// Inspection Level
        /// </summary>
        public InspectionLevel InspectionLevel;
        
        /// <summary>
        /// Operating mode
        /// </summary>
        public OperatingMode OperatingMode;

        /// <summary>
        /// Data Storage Mode
        /// </summary>
        public DataStorageMode DataStorageMode;

        /// <summary>
        /// Cycle Time
        /// </summary>
        public float CycleTime;

        /// <summary>
        /// PQI Bit Enable
        /// </summary>
        public bool PQIBitEnable;

        /// <summary>
        /// OE BIt Enable
        /// </summary>
        public bool OEBitEnable;
    }

    /// <summary>
    /// IO addres consumed for each module port
    /// </summary>
    public class IOAddressConsumed
    {
        /// <summary>
        /// Stays null until the first Add, so ListIOAddress returns null for an object that has
        /// never had an address added.
        /// </summary>
        private Dictionary<IOLinkSlaveChannel, List<KeyValuePair<AddressMappingMemoryType, int>>> listIOAddress;
        /// <summary>
        /// get list of io address
        /// </summary>
        public Dictionary<IOLinkSlaveChannel, List<KeyValuePair<AddressMappingMemoryType, int>>> ListIOAddress
        {
            get
            {
                return this.listIOAddress;
            }
        }

        /// <summary>
        /// Add the  address into IO Address consumed by each port
        /// </summary>
        /// <param name="PortNo">port number</param>
        /// <param name="memoryType">mapping memory type</param>
        /// <param name="value">memory value</param>
        public void Add(IOLinkSlaveChannel PortNo, AddressMappingMemoryType memoryType, int value)
        {
            try
            {
                if (this.listIOAddress == null)
                {
                    this.listIOAddress = new Dictionary<IOLinkSlaveChannel, List<KeyValuePair<AddressMappingMemoryType, int>>>();
                }

                List<KeyValuePair<AddressMappingMemoryType, int>> portAddresses = new List<KeyValuePair<AddressMappingMemoryType, int>>();

                // Each port keeps at most one entry per memory type; a second Add for the same
                // type leaves the first value in place.
                if (listIOAddress.ContainsKey(PortNo))
                {
                    listIOAddress.TryGetValue(PortNo, out portAddresses);
                    if (portAddresses != null)
                    {
                        bool hasMemoryType = false;
                        foreach (var item in portAddresses)
                        {
                            if (item.Key == memoryType)
                            {
                                hasMemoryType = true;
                                break;
                            }
                        }
                        if (!hasMemoryType)
                        {
                            portAddresses.Add(new KeyValuePair<AddressMappingMemoryType, int>(memoryType, value));
                            // The list is the same instance already stored for this port, so this
                            // assignment changes nothing.
                            this.listIOAddress[PortNo] = portAddresses;
                        }

                    }
                }
                else
                {
                    // The first address for a port creates that port's list.
                    portAddresses.Add(new KeyValuePair<AddressMappingMemoryType, int>(memoryType,value));
                    this.listIOAddress.Add(PortNo, portAddresses);
                }
            }
            catch
            {
                throw;
            }
        }
    }

    /// <summary>
    /// IOLink Close Object
    /// </summary>
    public class IOLinkCloseObject
    {
        /// <summary>
        /// Slot No
        /// </summary>
        public int SlotNo;

        /// <summary>
        /// IOLink ProjectFile Path
        /// </summary>
        public string IOLinkprojectFilePath;
        
        /// <summary>
        /// IOMapping Data EndAddress
        /// </summary>
        public Dictionary<AddressMappingMemoryType, int> IOMappingDataEndAddress;

    }

    /// <summary>
    /// IOLink Save Object
    /// </summary>
    public class IOLinkSaveObject
    {
        /// <summary>
        /// Slot No
        /// </summary>
        public int SlotNo;

        /// <summary>
        /// IOLink project file path
        /// </summary>
        public string IOLinkprojectFilePath;
        
        /// <summary>
        /// IO Assigned modules size
        /// </summary>
        public IOAddressConsumed IOAddressConsumed;

        /// <summary>
        /// Port Info
        /// </summary>
        public List<SlaveDeviceIdentification> SlaveInfo;
    }
}
