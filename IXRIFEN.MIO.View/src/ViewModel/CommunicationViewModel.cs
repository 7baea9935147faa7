/*
 * Drives the dialog that changes how the software talks to a header: serial (RS485), LAN with an
 * IP address, or a direct MACAddress connection through a local Ethernet adapter. The constructor
 * lists Ethernet adapters, loads the header's current settings, then snapshots mode and IP into an
 * OriginalCopy so later edits can be compared against it. Setters feed each other: changing the
 * mode re-selects an adapter and may reset the IP, and the mode, IP and adapter setters all update
 * CanApply, which gates ApplyCommand. Applying sends the new mode to the online service and to the
 * project organiser, then closes the dialog.
 */
using IXRIFEN.MIO.DataControlLogic.Models;
using IXRIFEN.MIO.DataControl.Repositories;
using GalaSoft.MvvmLight.CommandWpf;
using System.Collections.ObjectModel;
using System.Windows.Input;
using System;
using IXRIFEN.MIO.View.Services;
using IXRIFEN.CommComponent;
using System.Linq;
using IXRIFEN.MIO.DataControl.Services;
using IXRIFEN.MIO.View.TreeView;
using IXRIFEN.MIO.Infrastructure;
using GalaSoft.MvvmLight;
using System.Net.NetworkInformation;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;

namespace IXRIFEN.MIO.View.ViewModel
{
    public class CommunicationViewModel : ViewModelBase
    {
        /// <summary>
        /// Snapshot of the two values CheckForChanges compares; it is taken once, at the end of
        /// construction.
        /// </summary>
        public struct OriginalCopy
        {
            public string IPAddress;
            public CommunicationType SelectedCommunicationMode;
        }

        private ILogMessageRepository messageRepository;
        private ICustomDialogService customDialogService;
        private CommunicationType selectedCommunicationMode;
        private IOnlineOperationsService onlineOperationsService;
        private ProjectOrganiserViewModel projectOrganiserViewModel;        
        private OriginalCopy _originalCopy;
        private string networkInterfaceId;
        private readonly ILogger logger;
        private bool closeSignal;
        private bool ethernetSupport;
        private string iPAddress;
        private bool _canApply;
        /// <summary>
        /// True only during construction, so CheckForChanges ignores the setter calls made while
        /// defaults are loaded.
        /// </summary>
        private bool isLoading;
        private KeyValuePair<string, NetworkInterface> selectedAdapter;
        private string adapterIPAddress;
        /// <summary>
        /// Filled once by GetAdaptersList with Ethernet interfaces keyed by their description.
        /// </summary>
        public ObservableCollection<KeyValuePair<string, NetworkInterface>> ethernetAdapters = new ObservableCollection<KeyValuePair<string, NetworkInterface>>();

        public bool CloseSignal
        {
            get { return closeSignal; }
            set { closeSignal = value; RaisePropertyChanged("CloseSignal"); }
        }

        public CommunicationType SelectedCommunicationMode
        {
            get
            {
                return selectedCommunicationMode;
            }
            set
            {
                selectedCommunicationMode = value;
                RaisePropertyChanged("SelectedCommunicationMode");
                // Selects the first adapter on every mode change, which also refreshes
                // AdapterIPAddress and can set CanApply in MACAddress mode.
                UpdateSelectedAdapter();

                // Any mode other than LAN resets IPAddress to a fixed default, so a typed address
                // is dropped when leaving LAN.
                if (value != CommunicationType.LAN)
                {
                    IPAddress = "192.168.3.15";
                }
                // Runs after the IP reset and overrides the CanApply set by the IP setter; e.g. if
                // the original was LAN with another address, switching to RS485 and back to LAN
                // leaves the default address, so the snapshot no longer matches and CanApply stays
                // true.
                CheckForChanges();
            }
        }

        public bool EthernetSupport
        {
            get { return ethernetSupport; }
            set { ethernetSupport = value; RaisePropertyChanged("EthernetSupport"); }
        }

        public string IPAddress
        {
            get
            {
                return iPAddress;
            }
            set
            {
                var oldIpAddress = iPAddress;
                iPAddress = value;
                // The first assignment, from null, counts as loading and disables Apply; later
                // assignments enable it only when the text differs, and assigning the same text
                // leaves CanApply untouched.
                if (oldIpAddress == null)
                {
                    CanApply = false;
                }
                else if (oldIpAddress != iPAddress)
                {
                    CanApply = true;
                }
                RaisePropertyChanged("IPAddress");
            }
        }

        public bool CanApply
        {
            get { return _canApply; }
            set { _canApply = value; RaisePropertyChanged("CanApply"); }
        }

        public ICommand ApplyCommand { get; set; }

        public CommunicationViewModel(ICustomDialogService customDialogService, ILogMessageRepository messageRepository, IOnlineOperationsService onlineOperationsService, ProjectOrganiserViewModel projectOrganiserViewModel, ILogger logger, HeaderModel header)
        {
            isLoading = true;

            this.customDialogService = customDialogService;
            this.messageRepository = messageRepository;
            this.onlineOperationsService = onlineOperationsService;
            this.projectOrganiserViewModel = projectOrganiserViewModel;
            this.logger = logger;

            // Adapters must be listed before the mode is set, because the mode setter selects the
            // first adapter.
            GetAdaptersList();
            // networkInterfaceId is still unset here, so in MACAddress mode the adapter picked by
            // the mode setter counts as different and enables Apply; the first IPAddress
            // assignment inside the same setter disables it again.
            SelectedCommunicationMode = header.CommunicationMode;
            EthernetSupport = header.EthernetSupport;
            networkInterfaceId = header.NetworkInterfaceId;

            if (SelectedCommunicationMode.Equals(CommunicationType.MACAddress))
            {
                if (EthernetAdapters != null && !string.IsNullOrEmpty(header.NetworkInterfaceId) && !string.IsNullOrEmpty(header.NetworkInterfacePhysicalAddress))
                {
                    // Restores the saved adapter only when both interface id and physical address
                    // match; no match gives a default pair with a null Value, and SingleOrDefault
                    // throws if more than one adapter matches.
                    SelectedAdapter = EthernetAdapters.SingleOrDefault(adp => adp.Value.Id.Equals(header.NetworkInterfaceId) && adp.Value.GetPhysicalAddress().ToString().Equals(header.NetworkInterfacePhysicalAddress));
                }
                else
                {
                    // Without saved adapter details the first adapter is used, or a default pair
                    // when none exist; an adapter whose id differs from the saved one enables
                    // Apply here, and that can remain after construction.
                    SelectedAdapter = EthernetAdapters.FirstOrDefault();
                }
            }

            // Headers without Ethernet support are forced to RS485, and the header model itself is
            // changed to match.
            if (!EthernetSupport)
            {
                if (!SelectedCommunicationMode.Equals(CommunicationType.RS485))
                {
                    //If serial port is not selected, then make serial port as a value and update header also.
                    SelectedCommunicationMode = CommunicationType.RS485;
                    header.CommunicationMode = CommunicationType.RS485;
                }
            }

            // Repeats the setter's default for non-LAN modes; for LAN the header's address is
            // loaded, and as the first assignment it leaves Apply disabled.
            if (!SelectedCommunicationMode.Equals(CommunicationType.LAN))
            {
                IPAddress = "192.168.3.15";
            }
            else
            {
                IPAddress = header.IPAddress;
            }

            isLoading = false;
            // Taken after all defaults are applied, so the initial state compares equal to it.
            _originalCopy = Clone();

            // The can-execute check reads CanApply each time the command is queried.
            ApplyCommand = new RelayCommand(ChangeCommunicationType, () => CanApply);
        }

        public void ChangeCommunicationType()
        {
            try
            {
                if (SelectedCommunicationMode.Equals(CommunicationType.MACAddress))
                {
                    // Direct connection needs a selected adapter; nothing is sent otherwise.
                    if (EthernetAdapters.Count == 0 || SelectedAdapter.Value == null)
                    {
                        customDialogService.ShowMessageBox(Properties.Resources.SelectAdapterForDirectConnection, Properties.Resources.Error, MIOMessageBoxButtons.OK);
                        return;
                    }
                }
                // MACAddress mode sends the adapter's own IPv4 address with one fixed number;
                // other modes send the entered IPAddress with a different fixed number.
                onlineOperationsService.UpdateCommunicationModeOfHeader(SelectedCommunicationMode, (SelectedCommunicationMode == CommunicationType.MACAddress) ? 52035 : 52034, (SelectedCommunicationMode == CommunicationType.MACAddress) ? adapterIPAddress : IPAddress);

                //Call Project Organiser to update Header.
                if (SelectedCommunicationMode == CommunicationType.MACAddress)
                {
                    // The organiser always receives the entered IPAddress in the tuple; only
                    // MACAddress mode also passes the adapter id and physical address.
                    projectOrganiserViewModel.UpdateCommunicationModeOfHeader(new Tuple<CommunicationType, string>(SelectedCommunicationMode, IPAddress), SelectedAdapter.Value.Id, SelectedAdapter.Value.GetPhysicalAddress().ToString());
                }
                else
                {
                    projectOrganiserViewModel.UpdateCommunicationModeOfHeader(new Tuple<CommunicationType, string>(SelectedCommunicationMode, IPAddress), null, null);
                }
                // Reached only after both updates return; on an exception the dialog stays open.
                CloseSignal = true;
            }
            catch (ArgumentNullException)
            {
                // An ArgumentNullException from either update is reported in the message list as a
                // missing IP address; any other exception is logged as critical.
                messageRepository.AddNewMessage(Properties.Resources.EnterTheValueOfIPAddress, MessageTypes.Error);
            }
            catch (Exception ex)
            {
                logger.Log(ex, ex.Message, LogLevel.CRITICAL);
            }
        }

        public ObservableCollection<KeyValuePair<string, NetworkInterface>> EthernetAdapters
        {
            get { return ethernetAdapters; }
            set
            {
                ethernetAdapters = value;
                RaisePropertyChanged("EthernetAdapters");
            }
        }

        public KeyValuePair<string, NetworkInterface> SelectedAdapter
        {
            get
            {
                return selectedAdapter;
            }
            set
            {
                selectedAdapter = value;
                RaisePropertyChanged("SelectedAdapter");
                // AdapterIPAddress is refreshed on every selection, including a default pair.
                SetAdapterIPAddress(SelectedAdapter);
                if (SelectedCommunicationMode.Equals(CommunicationType.MACAddress))
                {
                    // Only a real adapter whose id differs from the header's saved one enables
                    // Apply; reselecting the saved adapter leaves CanApply as it was rather than
                    // clearing it.
                    if (SelectedAdapter.Value != null && !SelectedAdapter.Value.Id.Equals(networkInterfaceId))
                    {
                        CanApply = true;
                    }
                }
            }
        }

        public string AdapterIPAddress
        {
            get { return adapterIPAddress; }
            set { adapterIPAddress = value; RaisePropertyChanged("AdapterIPAddress"); }
        }

        #region Private methods
        private void GetAdaptersList()
        {
            try
            {
                var nics = NetworkInterface.GetAllNetworkInterfaces();
                foreach (var networkInterface in nics)
                {
                    // Only interfaces reported as Ethernet are listed; wireless and loopback
                    // interfaces are left out.
                    if (networkInterface.NetworkInterfaceType == NetworkInterfaceType.Ethernet)
                    {
                        EthernetAdapters.Add(new KeyValuePair<string, NetworkInterface>(networkInterface.Description, networkInterface));
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        private void UpdateSelectedAdapter()
        {
            try
            {
                if (EthernetAdapters.Count > 0)
                {
                    // Does nothing when no Ethernet adapter exists, keeping the previous
                    // selection.
                    SelectedAdapter = EthernetAdapters[0];
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        private void SetAdapterIPAddress(KeyValuePair<string, NetworkInterface> selectedAdapter)
        {
            try
            {
                // The property holds the same pair the setter just passed in; a default pair gives
                // an empty string rather than null.
                if (SelectedAdapter.Value != null)
                {
                    IPInterfaceProperties properties = selectedAdapter.Value.GetIPProperties();
                    // With exactly two unicast addresses, the first IPv4 one is used as-is; if
                    // there is none, AdapterIPAddress becomes null.
                    if (properties.UnicastAddresses.Count == 2)
                    {
                        var ipAddress = properties.UnicastAddresses.FirstOrDefault(ip => ip.Address.AddressFamily == AddressFamily.InterNetwork)?.Address;
                        AdapterIPAddress = ipAddress == null ? null : ipAddress.ToString();
                    }
                    else
                    {
                        // Otherwise link-local IPv4 addresses are skipped, so an adapter with a
                        // link-local and a configured IPv4 address reports the configured one.
                        var ipAddress = properties.UnicastAddresses.FirstOrDefault(ip => ip.Address.AddressFamily == AddressFamily.InterNetwork && !ip.Address.ToString().StartsWith("169.254"))?.Address;
                        AdapterIPAddress = ipAddress == null ? null : ipAddress.ToString();
                    }
                }
                else
                {
                    AdapterIPAddress = string.Empty;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        private void CheckForChanges()
        {
            if (!isLoading)
            {
                // Calls the Equals override below with the snapshot, so CanApply becomes true
                // whenever mode or IP differs from it.
                CanApply = !Equals(_originalCopy);
            }
        }

        private OriginalCopy Clone()
        {
            return new OriginalCopy
            {
                IPAddress = IPAddress,
                SelectedCommunicationMode = SelectedCommunicationMode
            };
        }

        /// <summary>
        /// Compares this view model's current mode and IP with an OriginalCopy; any other object,
        /// including another CommunicationViewModel, compares unequal.
        /// </summary>
        public override bool Equals(object obj)
        {
            bool equals = false;
            if (obj is OriginalCopy)
            {
                var item = (OriginalCopy)obj;
                if ((IPAddress == item.IPAddress)
                   && (SelectedCommunicationMode == item.SelectedCommunicationMode))
                {
                    equals = true;
                }
            }

            return equals;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        #endregion
    }
}
