/*
 * Backs the main window and turns Messenger broadcasts and window commands into device operations
 * on the chosen header or base rack: connect, disconnect, download, upload, reset, output test,
 * diagnostics, module scan, address map and communication mode. Nearly every handler reads the
 * current selection from the shared ProjectOrganiserViewModel. It validates the offline model
 * through IOfflineOperationsService to get configuration bytes, then talks to the device through
 * IOnlineOperationsService and reports results to the log-message repository and dialogs. Connect,
 * download and upload share the isServiceStarted flag, so only one of them runs at a time. Online,
 * USB and output-test flags are written back onto the header, rack and assembly nodes so the tree
 * mirrors the device.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.CommandWpf;
using System.Windows;
using IXRIFEN.MIO.View.TreeView;
using GalaSoft.MvvmLight.Messaging;
using C1.WPF;
using IXRIFEN.MIO.View.Services;
using GalaSoft.MvvmLight;
using System.ComponentModel;
using IXRIFEN.MIO.View.Views;
using IXRIFEN.MIO.Infrastructure;
using IXRIFEN.MIO.DataControl.Services;
using IXRIFEN.MIO.DataControl.Models;
using IXRIFEN.MIO.DataControl.Repositories;
using IXRIFEN.MIO.DataControlLogic.Models;
using IXRIFEN.MIO.DataControlLogic;
using Utilities = IXRIFEN.MIO.ModbusQueryEditor.Utilities;
using System.IO;
using IXRIFEN.MIO.View.Properties;
using IXRIFEN.MIO.View.Localization;
using System.Windows.Input;
using System.Windows.Controls;
using IXRIFEN.MIO.View.SecuritySetting;
using IXRIFEN.MIO.View.ProjectOrganiser;
using IXRIFEN.MIO.View.SecuritySetting.Views;
using System.Net;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using IXRIFEN.CommComponent;

namespace IXRIFEN.MIO.View.ViewModel
{
    /// <summary>
    /// Provides properties and commands for the MainWindow.
    /// </summary>
    public class MainViewModel : ViewModelBase
    {
        #region Private Fields
        /// <summary>
        /// Services handed in by the constructor. They are readonly, so every handler works with
        /// the same dialog, project, offline, online, message and logger instances for the lifetime
        /// of the view model.
        /// </summary>
        private readonly ICustomDialogService customDialogService;
        private readonly IProjectManagementService projectManagementService;
        private readonly IProjectRepository projectRepository;
        private readonly IOfflineOperationsService offlineOperationsService;
        private readonly ILogMessageRepository messageRepository;
        private readonly IOnlineOperationsService onlineOperationsService;
        private readonly IMessageDialogService messageDialogService;
        /// <summary>
        /// Holds the last header-diagnostics dialog model; each ExecuteHeaderDiagnosticMonitoring
        /// call replaces it with a new instance before showing the dialog.
        /// </summary>
        private HeaderDiagnosticInformationViewModel diagnosticInformationViewModel;
        /// <summary>
        /// Holds the last slot-diagnostics dialog model; each ExecuteSlotDiagnosticMonitoring call
        /// replaces it before the dialog opens.
        /// </summary>
        private SlotDiagnosticInformationViewModel slotDiagnosticInformationViewModel;
        private readonly ILogger logger;
        /// <summary>
        /// Shared busy flag for ExecuteConnect, ExecuteDownloadConfiguration and
        /// ExecuteUploadConfiguration. A request that finds it set returns at once. The call that
        /// set it clears it in its finally block.
        /// </summary>
        private bool isServiceStarted;
        /// <summary>
        /// Backing store for SelectedModule, written by ModuleSelected when a header or IO module
        /// node is chosen in the tree.
        /// </summary>
        private ModuleViewModel selectedModule;
        /// <summary>
        /// Starts Collapsed from the constructor. ModuleSelected shows it for header and IO module
        /// nodes and hides it for the project node. ClearAll hides it when a project closes.
        /// </summary>
        private Visibility specificationsVisibility;
        private System.Threading.CancellationToken cancellationToken;
        /// <summary>
        /// Backing store for the organiser. Its PropertyChanged event drives the window title and
        /// the dirty marker.
        /// </summary>
        private ProjectOrganiserViewModel projectOrganiserViewModel;
        /// <summary>
        /// Window title text. ProjectOrganiserViewModel_PropertyChanged rebuilds it with the
        /// project name and appends or strips a trailing '*' to follow the dirty flag.
        /// </summary>
        private string welcomeTitle = string.Empty;
        /// <summary>
        /// File that ConnectAs passes to SecurityFunctionViewModel.ReadMemoryService when deciding
        /// whether the login dialog is needed.
        /// </summary>
        private string SpecialSettingFilePath = @"D:\SpecialSettings.txt";
        /// <summary>
        /// Set by the CheckBoxValueChanged message. While true, ConnectAs skips the warning that
        /// the device has no password protection.
        /// </summary>
        private bool bDoNotShowMsg = false;

        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the MainViewModel class.
        /// </summary>
        public MainViewModel(ICustomDialogService customDialogService,
            ProjectOrganiserViewModel projectOrganiserViewModel,
            IProjectManagementService projectManagementService,
            IMessageDialogService messageDialogService,
            IOnlineOperationsService onlineOperationsService,
            ILogMessageRepository messageRepository,
            IOfflineOperationsService offlineOperationsService,
            IProjectRepository projectRepository,
            ILogger logger)

        {
            // Plain title with no project. The Projects change handler later extends it with the
            // project name.
            WelcomeTitle = "Modular IO Configurator";
            this.customDialogService = customDialogService;
            ProjectOrganiserViewModel = projectOrganiserViewModel;
            this.projectManagementService = projectManagementService;
            this.projectRepository = projectRepository;
            this.offlineOperationsService = offlineOperationsService;
            this.messageRepository = messageRepository;
            this.onlineOperationsService = onlineOperationsService;
            this.messageDialogService = messageDialogService;
            this.logger = logger;

            // Subscribed in the constructor, so name and dirty-flag changes raised by the
            // organiser from now on update WelcomeTitle.
            ProjectOrganiserViewModel.PropertyChanged += ProjectOrganiserViewModel_PropertyChanged;

            // Tab selection from the view goes to OnSelectionChanged, which rebroadcasts the
            // selected tab's Tag on the "TabChanged" token.
            SelectionChangedCommand = new RelayCommand<SelectionChangedEventArgs>(e =>
            {
                OnSelectionChanged(e);
            });

            // Window closing is routed to OnClosing, which may set Cancel on the event args when
            // the user cancels the save prompt.
            ClosingCommand = new RelayCommand<CancelEventArgs>(OnClosing);

            // The async lambda becomes the command's Action, so OnLoaded runs fire-and-forget and
            // must catch its own errors.
            LoadedCommand = new RelayCommand<RoutedEventArgs>(async obj =>
            {
                await OnLoaded(obj);
            });
            // The specifications panel stays hidden until a header or IO module node is selected.
            SpecificationsVisibility = Visibility.Collapsed;
            // Registers all Messenger tokens that start device operations; see RegisterMessages.
            RegisterMessages();
            // Gives the organiser the parameterless disconnect routine as its CustomAction member.
            ProjectOrganiserViewModel.CustomAction = ExecuteDisconnect;
            // When the online service raises PortClosed, the handler marks the online header and
            // its rack nodes offline.
            onlineOperationsService.PortClosed += OnlineOperationsService_PortClosed;
            // Tree nodes broadcast themselves under "ModuleSelected"; ModuleSelected updates
            // SelectedModule and the panel visibility.
            Messenger.Default.Register<TreeNodeViewModel>(this, "ModuleSelected", ModuleSelected);
        }
        #endregion

       

        /// <summary>
        /// Chooses by the runtime type name, so a node changes anything only when its exact class
        /// is HeaderViewModel, IOModuleViewModel or ProjectViewModel. A BaseRackViewModel node, for
        /// example, matches no case and leaves the panel as it was. Selecting the project hides the
        /// panel but keeps SelectedModule on the last module. A null message throws on GetType and
        /// is only logged.
        /// </summary>
        private void ModuleSelected(TreeNodeViewModel moduleViewModel)
        {
            try
            {
                switch (moduleViewModel.GetType().Name)
                {
                    case "HeaderViewModel":
                        SelectedModule = (HeaderViewModel)moduleViewModel;
                        SpecificationsVisibility = Visibility.Visible;
                        break;

                    case "IOModuleViewModel":
                        SelectedModule = (IOModuleViewModel)moduleViewModel;
                        SpecificationsVisibility = Visibility.Visible;
                        break;

                    // Project node: only the panel is hidden; SelectedModule is not cleared.
                    case "ProjectViewModel":
                        SpecificationsVisibility = Visibility.Collapsed;
                        break;

                    default:
                        break;
                };
            }
            catch (Exception ex)
            {
                logger.Log(ex, ex.Message, LogLevel.Error);
            }
        }

        /// <summary>
        /// Loads the device description repositories on a worker thread, then applies the saved
        /// language and broadcasts the plain string "ApplicationLanguageChange" with no token. A
        /// failure in the language steps is logged as fatal and shown in a box, and the application
        /// shuts down only when that box returns true.
        /// </summary>
        private async Task OnLoaded(RoutedEventArgs obj)
        {
            try
            {
                // LoadSystemData catches and reports its own exceptions, so failures while loading
                // the repositories do not reach the catch below.
                await Task.Run(() => LoadSystemData());

                //check user selected language and set the language
                Language selectedLanguage = SystemSettings.GetAppLanguage();
                // The language handler is called only for a saved language other than English; the
                // broadcast below is sent in both cases.
                if (selectedLanguage.LanguageName != "English")
                {
                    LanguageHandler.ChangeApplicationLangauge(selectedLanguage);
                }
                // Sent without a token, so only recipients registered for string messages with no
                // token receive it.
                Messenger.Default.Send("ApplicationLanguageChange");
            }
            catch (Exception ex)
            {
                logger.Log(ex, "Error while reading device description and other configuration files", LogLevel.Fatal);
                var result = customDialogService.ShowMessageBox(ex.Message, Resources.Error, MIOMessageBoxButtons.OK, false);
                // ShowMessageBox returns a nullable bool. Only an explicit true shuts down; false
                // or a closed box (null) keeps the application running.
                if (result != null && (bool)result)
                {
                    Application.Current.Shutdown();
                }
            }
        }

        /// <summary>
        /// Runs when the online service reports that its port closed. It finds the first online
        /// header in the chosen project, logs that the device was switched off or removed, and
        /// clears that header's online state. For a base rack it also clears the primary header and
        /// every module of the first sub-module group, and drops the USB flag on header nodes
        /// there. The finally block sets the organiser offline in every case, including no chosen
        /// project or no online header.
        /// </summary>
        private void OnlineOperationsService_PortClosed(object sender, EventArgs e)
        {
            try
            {
                if (ProjectOrganiserViewModel.ChosenProject != null)
                {
                    // Only the first online header is handled; a project is expected to have at
                    // most one header online at a time.
                    var onlineHeader = ProjectOrganiserViewModel.ChosenProject.HeaderCollection.FirstOrDefault(h => h.IsOnline);
                    if (onlineHeader != null)
                    {
                        messageRepository.AddNewMessage(Resources.DeviceSwitchedOffOrRemoved, MessageTypes.Normal);
                        onlineHeader.IsOnline = false;
                        // Exact type test: a BaseRackViewModel takes the rack branch; any other
                        // header only loses its USB flag.
                        if (onlineHeader.GetType().Equals(typeof(BaseRackViewModel)))
                        {
                            ((BaseRackViewModel)onlineHeader).PrimaryHeader.IsOnline = false;
                            ((BaseRackViewModel)onlineHeader).SubModulesGroups[0].SubModules.ToList().ForEach(s => s.IsOnline = false);
                            ((BaseRackViewModel)onlineHeader).SubModulesGroups[0].SubModules.Where(x => x.GetType().Equals(typeof(HeaderViewModel)) && ((HeaderViewModel)x).IsConnectedToUsb).ToList().ForEach(x => ((HeaderViewModel)x).IsConnectedToUsb = false);
                        }
                        else
                        {
                            // A single header only needs its own USB flag cleared, since IsOnline
                            // was reset just above.
                            onlineHeader.IsConnectedToUsb = false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Log(ex, ex.Message, LogLevel.Error);
            }
            finally
            {
                // Runs even after an exception, so the organiser never stays online once the port
                // is gone.
                ProjectOrganiserViewModel.IsOnline = false;
            }
        }

        #region Properties

        /// <summary>
        /// Main window title
        /// </summary>
        public string WelcomeTitle
        {
            // Set raises PropertyChanged only when the new value differs from the stored one.
            get { return welcomeTitle; }
            set { Set(ref welcomeTitle, value); }
        }

        /// <summary>
        /// Bound to Project Organiser Project Navigator View
        /// </summary>
        public ProjectOrganiserViewModel ProjectOrganiserViewModel
        {
            get { return projectOrganiserViewModel; }
            // The setter raises PropertyChanged; the constructor's event subscription stays on the
            // instance passed to it.
            set { Set(ref projectOrganiserViewModel, value); }
        }

        /// <summary>
        /// Bound to User Name Text
        /// </summary>
        public string UserNameViewText
        {
            // Fixed text; nothing changes it and no change notification is raised.
            get { return "User Name View"; }
        }

        /// <summary>
        /// Bound to Ordering Code Text
        /// </summary>
        public string OrderingCodeViewText
        {
            get { return "Ordering Code View"; }
        }

        /// <summary>
        /// Expose Selected Module
        /// </summary>
        public ModuleViewModel SelectedModule
        {
            get
            {
                return selectedModule;
            }
            set
            {
                // Unlike the Set calls elsewhere, this setter raises SelectedModule every time,
                // even when the same module is assigned again.
                selectedModule = value;
                RaisePropertyChanged("SelectedModule");
            }
        }

        /// <summary>
        /// Expose Specifications View
        /// </summary>
        public Visibility SpecificationsVisibility
        {
            get { return specificationsVisibility; }
            // Bound to the specifications panel. ModuleSelected and ClearAll are the only writers
            // apart from the constructor.
            set { Set(ref specificationsVisibility, value); }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Fills the static header, IO module and base-rack description repositories, in that
        /// order. It runs on a worker thread from OnLoaded. Any failure is logged as fatal and
        /// reported in a message box. If that box returns true the application shuts down, so later
        /// repository loads are skipped once one throws.
        /// </summary>
        private void LoadSystemData()
        {
            try
            {
                // A throw here skips the IO module and base-rack loads as well, because all three
                // share one try block.
                HeaderReposiratory.LoadReposiratory();
                IOModuleReposiratory.LoadReposiratory();
                BaseRackReposiratory.LoadReposiratory();
            }
            catch(Exception ex)
            {
                logger.Log(ex, Resources.ErrorWhileReadingDeviceDescriptionFiles, LogLevel.Fatal);
                var result = customDialogService.ShowMessageBox(ex.Message, Resources.Error, MIOMessageBoxButtons.OK, false);
                if (result != null && (bool)result)
                {
                    Application.Current.Shutdown();
                }
            }
        }

        /// <summary>
        /// Wires every Messenger token this view model answers. MvvmLight's Register takes an
        /// Action, so the async lambdas run fire-and-forget and each Execute method catches its own
        /// errors. Registrations match the exact payload type, which lets two handlers share the
        /// "CheckHeader" token: a HeaderModel payload reaches ExecuteCheckHeader, and a
        /// BaseRackModel payload reaches only ExecuteCheckBaseRack.
        /// </summary>
        private void RegisterMessages()
        {
            //register for check header configuration
            Messenger.Default.Register<HeaderModel>(this, "CheckHeader", ExecuteCheckHeader);

            //register for check base rack configuration
            Messenger.Default.Register<BaseRackModel>(this, "CheckHeader", ExecuteCheckBaseRack);

            //register for connect to header
            Messenger.Default.Register<bool>(this, "ConnectToHeader", async flag =>
            {
                // The bool payload is ignored. The organiser's IsOnline decides whether this
                // message connects or disconnects, so it acts as a toggle.
                if (!ProjectOrganiserViewModel.IsOnline)
                    await ExecuteConnect();
                else
                    await ExecuteDisconnect();
            });

            //register for reset to header
            Messenger.Default.Register<string>(this, "ResetHeader", async m =>
            {
                await ExecuteResetHeader(m);
            });

            //register for Enable Output Test
            Messenger.Default.Register<string>(this, "EnableOutputTest", async m =>
            {
                await ExecuteEnableOutputTest(m);
            });

            //register for download configuration
            Messenger.Default.Register<string>(this, "Download", async m =>
            {
                await ExecuteDownloadConfiguration(m);
            });

            //register for upload configuration
            Messenger.Default.Register<string>(this, "Upload", async m =>
           {
               await ExecuteUploadConfiguration(m);
           });

            //register for Enable/Disable Output Test
            Messenger.Default.Register<string>(this, "EnableDisableOutput", async m =>
            {
                await ExecuteEnableDisableOutput(m);
            });

            //register for diagnostic information
            Messenger.Default.Register<string>(this, "HeaderDiagnosticMonitoring", m =>
            {
                ExecuteHeaderDiagnosticMonitoring(m);
            });

            //register for diagnostic information
            Messenger.Default.Register<string>(this, "SlotDiagnosticMonitoring", m =>
            {
                ExecuteSlotDiagnosticMonitoring(m);
            });

            //register for scan IO module
            Messenger.Default.Register<string>(this, "ScanIOModule", m =>
            {
                ExecuteScanIOModule(m);
            });

            //register for Show Address Mapping
            Messenger.Default.Register<string>(this, "ShowAddressMap", m =>
            {
                ExecuteShowAddressMap(m);
            });

            //ProjectClosed
            Messenger.Default.Register<NotificationMessageAction>(this, "ProjectClosed", ClearAll);

            //UpdateCommunicationMode
            Messenger.Default.Register<string>(this, "UpdateCommunicationMode", m =>
            {
                ExecuteUpdateCommunicationMode(m);
            });
            // Stores the "do not show again" checkbox state that ConnectAs reads before warning
            // about missing password protection.
            Messenger.Default.Register<NotificationMessage<bool>>(this, "CheckBoxValueChanged", CheckBoxValueChanged);

            //Enable tab which has condition for header
            Messenger.Default.Register<NotificationMessage<TabSetting>>(this, "EnableDisableTab", ExecuteCheckForTabVisibility);


        }

        /// <summary>
        /// Handles "UpdateCommunicationMode". The header model comes from the chosen header itself
        /// or, for a base rack, from its primary header. Any other header type leaves it null and
        /// the call ends. The text "SetCommunicationModeOnSelectionChange" pushes the header's
        /// current mode straight to the online service; any other text opens the communication
        /// dialog. Exceptions, including a null chosen header, are only logged.
        /// </summary>
        private void ExecuteUpdateCommunicationMode(string message)
        {
            try
            {
                HeaderModel onlineHeader = null;
                // Exact type comparisons: a BaseRackViewModel fails the first test and is caught
                // by the second.
                if (projectOrganiserViewModel.ChosenHeader.GetType().Equals(typeof(HeaderViewModel)))
                    onlineHeader = projectOrganiserViewModel?.ChosenHeader?.Header;
                else if (projectOrganiserViewModel.ChosenHeader.GetType().Equals(typeof(BaseRackViewModel)))
                    onlineHeader = (((BaseRackViewModel)projectOrganiserViewModel.ChosenHeader).BaseRackModel.PrimaryHeader);

                if (onlineHeader == null)
                    return;

                // String comparison is exact and case-sensitive; every other message text goes to
                // the dialog branch.
                if (message.Equals("SetCommunicationModeOnSelectionChange"))
                {
                    if (onlineHeader.CommunicationMode == CommunicationType.MODBUS_SIO485)
                    {
                        // Serial mode passes the header's configured IPAddress along with the
                        // first numeric argument used in this method.
                        onlineOperationsService.UpdateCommunicationModeOfHeader(onlineHeader.CommunicationMode, 52034, onlineHeader.IPAddress, null);//SubnetMask not required here
                    }
                    else if (onlineHeader.CommunicationMode == CommunicationType.MODBUS_SIO485TCPIP)
                    {
                        string hostIP = string.Empty;
                        // A host address is searched only when the header has no
                        // NetworkInterfaceId. With an interface id set, this branch sends nothing
                        // to the device.
                        if (onlineHeader.NetworkInterfaceId == null)
                        {
                            // Only the first Ethernet adapter is examined, because every path
                            // through the body breaks out of the loop.
                            foreach (NetworkInterface adapter in NetworkInterface.GetAllNetworkInterfaces())   //check in Local_Area_Connections 
                                if (adapter.NetworkInterfaceType == NetworkInterfaceType.Ethernet)
                                {
                                    IPInterfaceProperties properties = adapter?.GetIPProperties();

                                    // Missing IP properties end the search and leave hostIP at its
                                    // initial value.
                                    if (properties == null)
                                        break;
                                    else if (properties.UnicastAddresses.Count == 2)
                                    {
                                        // With exactly two unicast addresses, for example one IPv6
                                        // and one IPv4, the first IPv4 address is taken as is.
                                        hostIP = properties.UnicastAddresses.FirstOrDefault(ip => ip.Address.AddressFamily == AddressFamily.InterNetwork)?.Address?.ToString();
                                        break;
                                    }
                                    else
                                    {
                                        // Otherwise the first IPv4 address not starting with
                                        // 169.254 is taken. If none qualifies, the
                                        // null-conditional chain leaves hostIP null.
                                        hostIP = properties.UnicastAddresses.FirstOrDefault(ip => (ip.Address.AddressFamily == AddressFamily.InterNetwork && !ip.Address.ToString().StartsWith("169.254")))?.Address?.ToString();
                                        break;
                                    }
                                }

                            // Sends whatever address the search produced, with the second numeric
                            // argument used in this method and no subnet mask.
                            onlineOperationsService.UpdateCommunicationModeOfHeader(onlineHeader.CommunicationMode, 52035, hostIP, null);//SubnetMask not required here
                        }
                    }
                    else if (onlineHeader.CommunicationMode == CommunicationType.NONE)
                    {
                        // With no communication type, both address arguments are null.
                        onlineOperationsService.UpdateCommunicationModeOfHeader(onlineHeader.CommunicationMode, 52034, null, null);//IPAddress , SubnetMask null in case of NONE
                    }
                }
                else
                {
                    // Any other message opens the communication dialog for the resolved header
                    // model. CloseDialog runs once ShowDialog returns.
                    CommunicationViewModel communicationViewModel = new CommunicationViewModel(customDialogService, messageRepository, onlineOperationsService, projectOrganiserViewModel, logger, onlineHeader);
                    customDialogService.ShowDialog(typeof(CommunicationView), new object[] { communicationViewModel });
                    customDialogService.CloseDialog();
                }
            }
            catch(Exception ex)
            {
                logger.Log(ex, "Error in MainViewModel : ExecuteUpdateCommunicationMode", LogLevel.Error);
            }
        }

        /// <summary>
        /// Evaluates a tab's visibility conditions against the chosen IO module's parameters and
        /// stores the answer in the static Constants.bIsTabVisible for the tab to read. A null
        /// message gives false, no conditions gives true, and a condition whose parameter is
        /// missing, duplicated or has an empty value gives false. Conditions are folded from left
        /// to right, each combined with the running result through the previous condition's
        /// NextOperation.
        /// </summary>
        private void ExecuteCheckForTabVisibility(NotificationMessage<TabSetting> tabSettingMessage)
        {
            if (tabSettingMessage == null)
            {
                Constants.bIsTabVisible = false;
                return;
            }

            try
            {
                // Visible may be null, in which case the tab counts as having no conditions and is
                // shown.
                var conditions = tabSettingMessage.Content.Visible?.Conditions;
                if (conditions == null || conditions.Length <= 0)
                {
                    Constants.bIsTabVisible = true;
                    return;
                }

                bool isConditionsPass = true;
                string previousConditionOperand = null;

                foreach (var condition in conditions)
                {
                    ParameterModel conditionParameter = null;
                    try
                    {
                        // SingleOrDefault throws when two parameters share the number; the catch
                        // below turns that into a hidden tab.
                        conditionParameter = ProjectOrganiserViewModel.ChosenIOModule.ParametersList.SingleOrDefault(p => p.Number == condition.ParameterNumber);
                    }
                    catch (Exception)
                    {
                        //more than one parameter found
                        Constants.bIsTabVisible = false;
                        return;
                    }

                    // Any condition that cannot be checked hides the tab at once; later conditions
                    // are not looked at.
                    if (conditionParameter == null || string.IsNullOrEmpty(conditionParameter.Value))
                    {
                        Constants.bIsTabVisible = false;
                        return;
                    }

                    // Both values are parsed as integers. A non-numeric value throws, and the
                    // outer catch rethrows it to the messenger caller.
                    int actualOperandValue = Convert.ToInt32(conditionParameter.Value);
                    int defaultOperandValue = Convert.ToInt32(condition.Operand);

                    // The first condition, or any condition after an empty NextOperation, sets the
                    // result on its own. For example, with condition A whose NextOperation is op
                    // and condition B, B's comparison is combined with A's result through
                    // CalculateCondition(bool, bool, op).
                    if (string.IsNullOrEmpty(previousConditionOperand))
                        isConditionsPass = ProjectOrganiserViewModel.ChosenIOModule.IOModule.CalculateCondition(actualOperandValue, defaultOperandValue, condition.Operator);
                    else
                        isConditionsPass = ProjectOrganiserViewModel.ChosenIOModule.IOModule.CalculateCondition(isConditionsPass, ProjectOrganiserViewModel.ChosenIOModule.IOModule.CalculateCondition(actualOperandValue, defaultOperandValue, condition.Operator), previousConditionOperand);

                    // An empty or null NextOperation on a middle condition makes the next
                    // condition replace the running result instead of combining with it.
                    previousConditionOperand = condition.NextOperation;
                }

                Constants.bIsTabVisible = isConditionsPass;
            }
            catch (Exception)
            {
                // The exception is passed on unchanged; bIsTabVisible keeps whatever value it had
                // before the call.
                throw;
            }
        }

        /// <summary>
        /// Answers "ProjectClosed" by restoring the plain title and hiding the specifications
        /// panel. The notification's callback is not invoked here.
        /// </summary>
        private void ClearAll(NotificationMessageAction obj)
        {
            try
            {
                WelcomeTitle = "Modular IO Configurator";
                SpecificationsVisibility = Visibility.Collapsed;
            }
            catch(Exception ex)
            {
                logger.Log(ex, ex.Message, LogLevel.Error);
            }
        }

        /// <summary>
        /// Handles "ScanIOModule". Pending Modbus tab edits of the one-channel serial module are
        /// first handed to ModBusSelectionChanged. ConnectAs then runs the password check, and the
        /// scan dialog opens. The view model sits in a using block, so it is disposed as soon as
        /// the modal dialog returns and the service closes it. Failures are logged and a generic
        /// error box is shown.
        /// </summary>
        private void ExecuteScanIOModule(string m)
        {
            try
            {
                // Only the serial module with edited Modbus tab data triggers the extra step;
                // other selections go straight to the password check.
                if (ProjectOrganiserViewModel.ChosenIOModule?.OrderingCode == Constants.OneChSerialCOMOrderingCode && Utilities.Constants.bIsModbusTabModified)
                {
                    ProjectOrganiserViewModel.ModBusSelectionChanged(ProjectOrganiserViewModel.ChosenIOModule?.ParametersList, ProjectOrganiserViewModel.ChosenIOModule?.UserName);
                }

                ConnectAs();
                using (ScanIOModuleViewModel scanIOModuleViewModel = new ScanIOModuleViewModel(onlineOperationsService, ProjectOrganiserViewModel, customDialogService, messageDialogService, projectManagementService, messageRepository))
                {
                    customDialogService.ShowDialog(typeof(ScanIOModuleView), new object[] { scanIOModuleViewModel });//dialogResult cant be bound to MessageBox after windows is closed.
                    customDialogService.CloseDialog();
                }
            }
            catch (Exception ex)
            {
                logger.Log(ex, "Error in MainViewModel : ExecuteScanIOModule", LogLevel.Error);
                customDialogService.ShowMessageBox(Resources.ErrorWhileExecutingScanIOModules, string.Empty, MIOMessageBoxButtons.OK, false);
            }
        }

        /// <summary>
        /// Needs a chosen header. When an IO module node is selected, pending Modbus edits of the
        /// serial module go to ModBusSelectionChanged first. A base rack reads its slot diagnostic
        /// list from the chosen base rack's primary header; any other header uses its own model.
        /// After the modal dialog closes, the string "DiagnosticDialogClosed" is broadcast with the
        /// same text as its token.
        /// </summary>
        private void ExecuteSlotDiagnosticMonitoring(string m)
        {
            if (ProjectOrganiserViewModel.ChosenHeader == null)
                return;

            try
            {
                // Unlike the scan and connect handlers, this Modbus check runs only when the
                // selected tree node is an IO module.
                if (ProjectOrganiserViewModel.SelectedNodeType.Equals(typeof(IOModuleViewModel)))
                {
                    if (ProjectOrganiserViewModel.ChosenIOModule?.OrderingCode == Constants.OneChSerialCOMOrderingCode && Utilities.Constants.bIsModbusTabModified)
                    {
                        ProjectOrganiserViewModel.ModBusSelectionChanged(ProjectOrganiserViewModel.ChosenIOModule?.ParametersList, ProjectOrganiserViewModel.ChosenIOModule?.UserName);
                    }
                }

                // Exact type match: a header that merely belongs to an assembly takes the else
                // branch and uses its own slot list.
                if (ProjectOrganiserViewModel.ChosenHeader.GetType().Equals(typeof(BaseRackViewModel)))
                {
                    slotDiagnosticInformationViewModel = new SlotDiagnosticInformationViewModel(
                                                                    ProjectOrganiserViewModel.ChosenBaseRack.BaseRackModel.PrimaryHeader.SlotDiagnosticList,
                                                                    messageDialogService,
                                                                    onlineOperationsService,
                                                                    ProjectOrganiserViewModel.ChosenHeader,
                                                                    customDialogService,
                                                                    offlineOperationsService,
                                                                    logger,
                                                                    messageRepository
                                                                    );
                }
                else
                {
                    slotDiagnosticInformationViewModel = new SlotDiagnosticInformationViewModel(
                                                                    ProjectOrganiserViewModel.ChosenHeader.Header.SlotDiagnosticList,
                                                                    messageDialogService,
                                                                    onlineOperationsService,
                                                                    ProjectOrganiserViewModel.ChosenHeader,
                                                                    customDialogService,
                                                                    offlineOperationsService,
                                                                    logger,
                                                                    messageRepository
                                                                    );
                }
                // Modal dialog; the broadcast below is sent only after the user closes it.
                customDialogService.ShowDialog(typeof(SlotDiagnosticInformationView), new object[] { slotDiagnosticInformationViewModel });
                customDialogService.CloseDialog();
                Messenger.Default.Send("DiagnosticDialogClosed", "DiagnosticDialogClosed");
            }
            catch (Exception ex)
            {                
                logger.Log(ex, "Error in MainViewModel : ExecuteSlotDiagnosticMonitoring", LogLevel.Error);
                customDialogService.ShowMessageBox(Resources.ErrorWhileExecutingSlotDiagnosticMonitoring, string.Empty, MIOMessageBoxButtons.OK, false);
            }
        }

        /// <summary>
        /// Same flow as slot diagnostics, but for the header diagnostic list. For a base rack, or a
        /// header that requires an assembly, the list comes from the base rack's primary header. In
        /// that case the dialog's header tab is shown only when the assembly holds more than one
        /// HeaderModel. Failures are logged and a generic error box is shown.
        /// </summary>
        private void ExecuteHeaderDiagnosticMonitoring(string m)
        {
            if (ProjectOrganiserViewModel.ChosenHeader == null)
                return;

            try
            {
                if (ProjectOrganiserViewModel.SelectedNodeType.Equals(typeof(IOModuleViewModel)))
                {
                    if (ProjectOrganiserViewModel.ChosenIOModule?.OrderingCode == Constants.OneChSerialCOMOrderingCode && Utilities.Constants.bIsModbusTabModified)
                    {
                        ProjectOrganiserViewModel.ModBusSelectionChanged(ProjectOrganiserViewModel.ChosenIOModule?.ParametersList, ProjectOrganiserViewModel.ChosenIOModule?.UserName);
                    }
                }
                // An assembly header reads the rack's primary-header list here, unlike the slot
                // dialog, which uses the header's own list.
                if (ProjectOrganiserViewModel.ChosenHeader.GetType().Equals(typeof(BaseRackViewModel)) || ProjectOrganiserViewModel.ChosenHeader.Header.RequiresHeaderAssembly)
                {
                    Visibility headerTabVisibility = Visibility.Hidden;
                    // Counts modules whose exact type is HeaderModel. With two such entries the
                    // tab becomes Visible; with one it stays Hidden.
                    if (ProjectOrganiserViewModel.ChosenBaseRack.BaseRackModel.AssemblyModules.Count(h => h.GetType() == typeof(HeaderModel)) > 1)
                    {
                        headerTabVisibility = Visibility.Visible;
                    }
                    diagnosticInformationViewModel = new HeaderDiagnosticInformationViewModel(
                                                                    ProjectOrganiserViewModel.ChosenBaseRack.BaseRackModel.PrimaryHeader.HeaderDiagnosticList,
                                                                    messageDialogService,
                                                                    onlineOperationsService,
                                                                    ProjectOrganiserViewModel.ChosenHeader,
                                                                    logger,
                                                                    messageRepository,
                                                                    headerTabVisibility
                                                                    );
                }
                else
                {
                    // A stand-alone header always hides the header tab.
                    diagnosticInformationViewModel = new HeaderDiagnosticInformationViewModel(
                                                                    ProjectOrganiserViewModel.ChosenHeader.Header.HeaderDiagnosticList,
                                                                    messageDialogService,
                                                                    onlineOperationsService,
                                                                    ProjectOrganiserViewModel.ChosenHeader,
                                                                    logger,
                                                                    messageRepository,
                                                                    Visibility.Hidden
                                                                    );
                }

                // The "DiagnosticDialogClosed" broadcast follows only after this modal dialog has
                // been closed.
                customDialogService.ShowDialog(typeof(HeaderDiagnosticInformationView), new object[] { diagnosticInformationViewModel });
                customDialogService.CloseDialog();
                Messenger.Default.Send("DiagnosticDialogClosed", "DiagnosticDialogClosed");
            }
            catch(Exception ex)
            {
                logger.Log(ex, "Error in MainViewModel : ExecuteHeaderDiagnosticMonitoring", LogLevel.Error);
                customDialogService.ShowMessageBox(Resources.ErrorWhileExecutingHeaderDiagnosticMonitoring, string.Empty, MIOMessageBoxButtons.OK, false);
            }
        }

        /// <summary>
        /// Validates the configuration of the base rack (for a rack or assembly header) or of the
        /// single header. The address map opens only when validation succeeds; an invalid
        /// configuration shows nothing. The produced bytes and error text are not used here. Any
        /// exception shows a generic error box without logging.
        /// </summary>
        private void ExecuteShowAddressMap(string m)
        {
            if (ProjectOrganiserViewModel.ChosenHeader == null)
                return;

            try
            {
                bool status = false;
                byte[] configData = new byte[0];
                string errMessage = string.Empty;
                // Comparing with true turns the null-propagated bool? into a plain bool, so a null
                // part of the chain reads as false.
                if (ProjectOrganiserViewModel?.ChosenHeader.Header.RequiresHeaderAssembly == true || ProjectOrganiserViewModel?.ChosenHeader.GetType().Equals(typeof(BaseRackViewModel)) == true)
                    offlineOperationsService.ValidateConfigurationService(ProjectOrganiserViewModel?.ChosenBaseRack.BaseRackModel, out status, out configData, out errMessage);
                else
                    offlineOperationsService.ValidateConfigurationService(ProjectOrganiserViewModel?.ChosenHeader.Header, out status, out configData, out errMessage);

                // Validation failure is silent here; the error message returned by the service is
                // ignored.
                if (status)
                {
                    // The view model is disposed when the using block ends, right after the dialog
                    // service closes the window.
                    using (AddressMappingViewModel addressMappingViewModel = new AddressMappingViewModel(ProjectOrganiserViewModel, messageDialogService, ProjectOrganiserViewModel.ChosenHeader, offlineOperationsService, messageRepository))
                    {
                        customDialogService.ShowDialog(typeof(AddressMappingView), new object[] { addressMappingViewModel });
                        customDialogService.CloseDialog();
                    }
                }
            }
            catch (Exception)
            {
                customDialogService.ShowMessageBox(Resources.ErrorWhileExecutingShowAddressMapping, string.Empty, MIOMessageBoxButtons.OK, false);
            }
        }

        /// <summary>
        /// Needs a chosen header. After the password check and a Yes/No confirmation, it asks the
        /// device to reset; only a true result changes the model. On success, output test mode is
        /// cleared on the header, the base rack and every HeaderModel in its assembly. "Reset
        /// Initiated" is sent with the primary header (for a rack) or the chosen header, a log line
        /// is added, and write-value controls are told to disable. Errors are only logged.
        /// </summary>
        private async Task ExecuteResetHeader(string message)
        {
            if (ProjectOrganiserViewModel.ChosenHeader == null)
                return;

            try
            {
                ConnectAs();
                bool? result = customDialogService.ShowMessageBox(Resources.WantToResetModularIOStation, Resources.Reset, buttons: MIOMessageBoxButtons.YesNo, isCheckboxVisible: false);

                // Only an explicit Yes resets; No or a closed box (null) does nothing.
                if (result != null && (bool)result)
                {
                    // A false result from the device skips every flag update and shows no message.
                    bool status = await onlineOperationsService.ResetHeaderService();

                    if (status)
                    {
                        // For a rack the broadcast and log line name the primary header; the
                        // ordering code still comes from the chosen rack node.
                        if (ProjectOrganiserViewModel.ChosenHeader.GetType().Equals(typeof(BaseRackViewModel)))
                        {
                            ((BaseRackViewModel)ProjectOrganiserViewModel.ChosenHeader).BaseRackModel.AssemblyModules.Where(asm => asm.GetType().Equals(typeof(HeaderModel))).Cast<HeaderModel>().ToList().ForEach(h => h.OutputTestModeEnabled = false);
                            ((BaseRackViewModel)ProjectOrganiserViewModel.ChosenHeader).Header.OutputTestModeEnabled = false;
                            Messenger.Default.Send(((BaseRackViewModel)ProjectOrganiserViewModel.ChosenHeader).PrimaryHeader, "Reset Initiated");
                            messageRepository.AddNewMessage(string.Format(Resources.ResetHeader, ((BaseRackViewModel)ProjectOrganiserViewModel.ChosenHeader).PrimaryHeader.UserName, ProjectOrganiserViewModel.ChosenHeader.OrderingCode), MessageTypes.Normal);
                        }
                        else
                        {
                            ProjectOrganiserViewModel.ChosenHeader.OutputTestModeEnabled = false;
                            if (ProjectOrganiserViewModel.ChosenHeader.Header.RequiresHeaderAssembly)
                            {
                                ProjectOrganiserViewModel.ChosenBaseRack.BaseRackModel.AssemblyModules.Where(asm => asm.GetType().Equals(typeof(HeaderModel))).Cast<HeaderModel>().ToList().ForEach(h => h.OutputTestModeEnabled = false);
                                ProjectOrganiserViewModel.ChosenBaseRack.Header.OutputTestModeEnabled = false;
                            }
                            Messenger.Default.Send(ProjectOrganiserViewModel.ChosenHeader, "Reset Initiated");
                            messageRepository.AddNewMessage(string.Format(Resources.ResetHeader, ProjectOrganiserViewModel.ChosenHeader.UserName, ProjectOrganiserViewModel.ChosenHeader.OrderingCode), MessageTypes.Normal);
                        }

                        // A false payload on "EnableDisableWriteValues" tells listeners that
                        // writing values is no longer possible.
                        Messenger.Default.Send(false, "EnableDisableWriteValues");
                        customDialogService.ShowMessageBox(Resources.ModularIOStationResetDone, "Info", MIOMessageBoxButtons.OK, false);
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Log(ex, ex.Message, LogLevel.Error);
            }
        }

        /// <summary>
        /// Handles "CheckHeader" with a HeaderModel. It validates that model, or the chosen
        /// header's model when the payload is null. A valid model has its bytes saved as a .bin
        /// file beside the project through SaveData. Failed validation writes nothing and adds no
        /// message. An exception logs and adds the 'cannot create configuration file' error to the
        /// message list.
        /// </summary>
        private void ExecuteCheckHeader(HeaderModel header = null)
        {
            try
            {
                if (ProjectOrganiserViewModel.ChosenIOModule?.OrderingCode == Constants.OneChSerialCOMOrderingCode && Utilities.Constants.bIsModbusTabModified)
                {
                    ProjectOrganiserViewModel.ModBusSelectionChanged(ProjectOrganiserViewModel.ChosenIOModule?.ParametersList, ProjectOrganiserViewModel.ChosenIOModule?.UserName);
                }

                bool status;
                byte[] configData;
                string errMessage;
                // The payload wins over the chosen header, so a sender can check a header other
                // than the selected one.
                offlineOperationsService.ValidateConfigurationService(header ?? ProjectOrganiserViewModel?.ChosenHeader.Header, out status, out configData, out errMessage);
                // The file name uses the chosen header's project and user name even when a
                // different HeaderModel was passed in.
                if (status)
                    SaveData(configData, projectOrganiserViewModel?.ChosenHeader?.Project?.ProjectName, ProjectOrganiserViewModel?.ChosenHeader, ProjectOrganiserViewModel?.ChosenHeader?.Header?.Project?.FilePath);
            }
            catch (Exception ex)
            {
                logger.Log(ex, ex.Message, LogLevel.Error);
                messageRepository.AddNewMessage(string.Format(Resources.InvalidDataCannotCreateConfigurationFile), MessageTypes.Error);
            }
        }

        /// <summary>
        /// Handles "CheckHeader" with a BaseRackModel. It validates that rack, or the chosen base
        /// rack's model when the payload is null, and on success saves the bytes through the rack
        /// overload of SaveData. Error handling matches ExecuteCheckHeader.
        /// </summary>
        private void ExecuteCheckBaseRack(BaseRackModel baseRack = null)
        {
            try
            {
                if (ProjectOrganiserViewModel.ChosenIOModule?.OrderingCode == Constants.OneChSerialCOMOrderingCode && Utilities.Constants.bIsModbusTabModified)
                {
                    ProjectOrganiserViewModel.ModBusSelectionChanged(ProjectOrganiserViewModel.ChosenIOModule?.ParametersList, ProjectOrganiserViewModel.ChosenIOModule?.UserName);
                }
                bool status;
                byte[] configData;
                string errMessage;
                offlineOperationsService.ValidateConfigurationService(baseRack ?? ProjectOrganiserViewModel?.ChosenBaseRack.BaseRackModel, out status, out configData, out errMessage);
                // The project name and file path come from the rack itself when the chosen header
                // is a BaseRackViewModel. Otherwise they come from the rack that the chosen header
                // belongs to. The file is named after the chosen base rack.
                if (status)
                    SaveData(configData, ProjectOrganiserViewModel?.ChosenHeader?.GetType().Equals(typeof(BaseRackViewModel)) == true ? ((BaseRackViewModel)ProjectOrganiserViewModel?.ChosenHeader)?.Project?.ProjectName : ProjectOrganiserViewModel?.ChosenHeader?.BaseRack?.Project?.ProjectName, ProjectOrganiserViewModel?.ChosenBaseRack, ProjectOrganiserViewModel?.ChosenHeader?.GetType().Equals(typeof(BaseRackViewModel)) == true ? ((BaseRackViewModel)ProjectOrganiserViewModel?.ChosenHeader)?.Project?.Project?.FilePath : ProjectOrganiserViewModel?.ChosenHeader?.BaseRack?.Project?.Project?.FilePath);
            }
            catch (Exception ex)
            {
                logger.Log(ex, ex.Message, LogLevel.Error);
                messageRepository.AddNewMessage(string.Format(Resources.InvalidDataCannotCreateConfigurationFile), MessageTypes.Error);
            }
        }

        /// <summary>
        /// Looks for IO modules whose Modbus-related parameters differ from their stored
        /// ModbusValue. The modules come from the base rack model for rack or assembly headers,
        /// otherwise from the chosen header. Three groups are checked in order: "Modbus Query",
        /// "Operation mode parameters" numbered 16 to 18, and "SlaveDevice". The search stops at
        /// the first module with a difference and returns true with that module's UserName;
        /// otherwise it returns false with an empty name.
        /// </summary>
        private bool ValidateModbusUnSavedChanges(out string nameOfIOModule)
        {
            bool modbusFieldsModified = false;
            string moduleName = "";
            int modbusChanges = 0;
            // Placeholder that is replaced before the loop whenever the chosen header has a model.
            HeaderModel onlineHeader = new HeaderModel();
            if (ProjectOrganiserViewModel != null)
            {
                if (ProjectOrganiserViewModel.ChosenHeader.Header != null)
                {
                    if (ProjectOrganiserViewModel.ChosenHeader.Header.RequiresHeaderAssembly || ProjectOrganiserViewModel.ChosenHeader.GetType().Equals(typeof(BaseRackViewModel)))
                        onlineHeader = ProjectOrganiserViewModel.ChosenBaseRack.BaseRackModel;
                    else
                        onlineHeader = ProjectOrganiserViewModel.ChosenHeader.Header;

                    foreach (IOModuleModel ioModule in onlineHeader.IOModuleCollection)
                    {
                        // A module with a non-null parameter list qualifies whatever its ordering
                        // code.
                        if (ioModule.OrderingCode == Constants.OneChSerialCOMOrderingCode || ioModule.ParametersList != null)
                        {

                            // Counts parameters whose Value text differs from ModbusValue; the
                            // next groups are checked only while the count is zero.
                            modbusChanges = ioModule.ParametersList.Where(x => x.Parameter.Group.DefaultText != null && x.Parameter.Group.DefaultText == "Modbus Query" && x.Value != x.ModbusValue).Count();
                            if (modbusChanges > 0)
                            {
                                moduleName = ioModule.UserName;
                                break;
                            }
                            else if (modbusChanges == 0)
                            {
                                // Only parameter numbers 16, 17 and 18 count here. For example,
                                // parameter 17 with Value "2" and ModbusValue "1" gives a count of
                                // 1, and this module is reported.
                                modbusChanges = ioModule.ParametersList.Where(x => x.Parameter.Group.DefaultText != null && x.Parameter.Group.DefaultText == "Operation mode parameters" && x.Number >= 16 && x.Number <= 18 && x.Value != x.ModbusValue).Count();
                            }

                            if (modbusChanges > 0)
                            {
                                moduleName = ioModule.UserName;
                                break;
                            }
                            else if (modbusChanges == 0)
                            {
                                modbusChanges = ioModule.ParametersList.Where(x => x.Parameter.Group.DefaultText != null && x.Parameter.Group.DefaultText == "SlaveDevice" && x.Value != x.ModbusValue).Count();
                            }

                            if (modbusChanges > 0)
                            {
                                moduleName = ioModule.UserName;
                                break;
                            }
                               
                        }
                    }
                }
            }

            // The loop breaks as soon as a count is positive, so a positive count here means a
            // module was found.
            if (modbusChanges > 0)
            {
                modbusFieldsModified = true;
            }
            nameOfIOModule = moduleName;
            return modbusFieldsModified;
        }

        /// <summary>
        /// Applies the same three group filters as ValidateModbusUnSavedChanges, but only to
        /// modules with the serial ordering code. Each differing parameter gets ModbusValue
        /// overwritten with its Value, so a later validation finds no difference. Afterwards the
        /// chosen serial module is sent again on "IOModuleSelected".
        /// </summary>
        private void DiscardModbusChanges()
        {
            HeaderModel onlineHeader = new HeaderModel();
            if (ProjectOrganiserViewModel != null)
            {
                if (ProjectOrganiserViewModel.ChosenHeader.Header != null)
                {
                    if (ProjectOrganiserViewModel.ChosenHeader.Header.RequiresHeaderAssembly || ProjectOrganiserViewModel.ChosenHeader.GetType().Equals(typeof(BaseRackViewModel)))
                        onlineHeader = ProjectOrganiserViewModel.ChosenBaseRack.BaseRackModel;
                    else
                        onlineHeader = ProjectOrganiserViewModel.ChosenHeader.Header;

                    foreach (IOModuleModel ioModule in onlineHeader.IOModuleCollection)
                    {
                        // Unlike the validation method, only the serial module is touched here;
                        // other modules keep their differences.
                        if (ioModule.OrderingCode == Constants.OneChSerialCOMOrderingCode)
                        {
                            // ToList is needed because ForEach is defined on List, not on the
                            // Where sequence.
                            ioModule.ParametersList.Where(x => x.Parameter.Group.DefaultText != null && x.Parameter.Group.DefaultText == "Modbus Query" && x.Value != x.ModbusValue).ToList().ForEach(x => x.ModbusValue = x.Value);
                            ioModule.ParametersList.Where(x => x.Parameter.Group.DefaultText != null && x.Parameter.Group.DefaultText == "Operation mode parameters" && x.Number >= 16 && x.Number <= 18 && x.Value != x.ModbusValue).ToList().ForEach(x => x.ModbusValue = x.Value);
                            ioModule.ParametersList.Where(x => x.Parameter.Group.DefaultText != null && x.Parameter.Group.DefaultText == "SlaveDevice" && x.Value != x.ModbusValue).ToList().ForEach(x => x.ModbusValue = x.Value);
                        }
                    }
                    // The re-sent selection notification reaches the subscribers of
                    // "IOModuleSelected" with the same module instance.
                    if( ProjectOrganiserViewModel.ChosenIOModule?.OrderingCode == Constants.OneChSerialCOMOrderingCode)
                        Messenger.Default.Send(new NotificationMessage<IOModuleViewModel>(ProjectOrganiserViewModel.ChosenIOModule, "IOModuleSelected"), "IOModuleSelected");
                }
            }
        }

        /// <summary>
        /// Compares two checksum arrays: different lengths give false, otherwise only the first
        /// four bytes decide. For example, {1,2,3,4} against {1,2,3,4} is true and {1,2,3,5} is
        /// false.
        /// </summary>
        private bool CheckSumEqual(byte[] checksumSource, byte[] checksumTarget)
        {
            if (checksumSource.Length != checksumTarget.Length)
                return false;

            if (checksumSource[0] == checksumTarget[0] &&
               checksumSource[1] == checksumTarget[1] &&
               checksumSource[2] == checksumTarget[2] &&
               checksumSource[3] == checksumTarget[3])
                return true;

            return false;
        }

        /// <summary>
        /// Connects to the chosen header. It validates the offline configuration, checks bus type
        /// and password, opens the connection, and compares the device's stored configuration with
        /// the project. The comparison is by checksum and, when checksums agree, by a full upload.
        /// A mismatch or an invalid device configuration offers a download; declining disconnects.
        /// Only after a successful connect or download are the header, rack and assembly nodes
        /// marked online and the USB flag set on the slot the device reported.
        /// </summary>
        private async Task ExecuteConnect()
        {

            if (ProjectOrganiserViewModel.ChosenHeader == null)
                return;

            if (isServiceStarted) //Return; if the request is already in process, so ignoring subsequent requests in case user clicks on connect button after short interval
                return;
            else
                isServiceStarted = true;

            // The try starts only after the busy flag is taken, so its finally never clears a flag
            // owned by another running request.
            try
            {

                if (ProjectOrganiserViewModel.ChosenIOModule?.OrderingCode == Constants.OneChSerialCOMOrderingCode && Utilities.Constants.bIsModbusTabModified)
                {
                    //check if module has modbus changes and prompt for discarding changes
                    ProjectOrganiserViewModel.ModBusSelectionChanged(ProjectOrganiserViewModel.ChosenIOModule?.ParametersList, ProjectOrganiserViewModel.ChosenIOModule?.UserName);
                }


                bool status = false;
                byte[] configData = new byte[0];
                string errMessage = string.Empty;
                int connectedHeaderID = 0;
                BaseRackModel tempBaseRackModel = null;
                string configuredHeaderVersion = "";
                string configuredHeaderOrderingCode = "";

                // Any existing connection is closed before a new one is opened.
                if (projectOrganiserViewModel.IsOnline)
                    await ExecuteDisconnect();

                // Rack nodes and headers that require an assembly take the assembly path; a
                // stand-alone header only validates its own model.
                if (projectOrganiserViewModel.ChosenHeader.Header.RequiresHeaderAssembly || ProjectOrganiserViewModel.ChosenHeader.GetType().Equals(typeof(BaseRackViewModel)))
                {
                    // For assemblies the device's slot-position record is read first. A null reply
                    // is reported as the device being a different header from the configured one.
                    byte[] assemblyConfiguration = await onlineOperationsService.ReadHeaderSlotPosition();

                    if (assemblyConfiguration == null)
                    {
                        string ConfiguredOrderingCode = string.Empty;
                        string ConfiguredVersion = string.Empty;
                        if (ProjectOrganiserViewModel.ChosenHeader.GetType().Equals(typeof(BaseRackViewModel)))
                        {
                            ConfiguredOrderingCode = ((BaseRackViewModel)ProjectOrganiserViewModel.ChosenHeader).PrimaryHeader.Header.OrderingCode;
                            ConfiguredVersion = ((BaseRackViewModel)ProjectOrganiserViewModel.ChosenHeader).PrimaryHeader.Header.VersionInfo;
                        }
                        else
                        {
                            ConfiguredOrderingCode = ProjectOrganiserViewModel.ChosenHeader.OrderingCode;
                            ConfiguredVersion = ProjectOrganiserViewModel.ChosenHeader.Header.VersionInfo;
                        }

                        // The header info is read only to build the mismatch message; NUL
                        // characters are stripped from the ordering code before printing.
                        HeaderVersionInfo headerVersionInfo = await onlineOperationsService.RequestHeaderInfoService();
                        string targetDeviceVersion = headerVersionInfo.DeviceVersion;
                        string targetOrderingCode = headerVersionInfo.HeaderOrderingCode.Replace("\0", string.Empty);

                        messageRepository.AddNewMessage(string.Format(Resources.TargetHeaderIsDifferentThanConfiguredHeaderInProject, targetOrderingCode, targetDeviceVersion, ConfiguredOrderingCode, ConfiguredVersion), MessageTypes.Error);
                        // This return inside the try still runs the finally, so the busy flag is
                        // released.
                        return;
                    }

                    // The first two bytes are read as a 16-bit slot ID in machine byte order; on
                    // little-endian hardware {5, 0} gives 5. This ID selects the USB node later
                    // and gates the refusal case below.
                    connectedHeaderID = BitConverter.ToInt16((assemblyConfiguration.Take(2)).ToArray(), 0);
                    // The rack model is kept so the device flags returned by ConnectService can be
                    // stored on it.
                    tempBaseRackModel = ProjectOrganiserViewModel.ChosenHeader.GetType().Equals(typeof(BaseRackViewModel)) ? ((BaseRackViewModel)ProjectOrganiserViewModel?.ChosenHeader).BaseRackModel : ProjectOrganiserViewModel?.ChosenHeader.BaseRack.BaseRackModel;
                    offlineOperationsService.ValidateConfigurationService(tempBaseRackModel, out status, out configData, out errMessage);
                }
                else
                    offlineOperationsService.ValidateConfigurationService(ProjectOrganiserViewModel?.ChosenHeader.Header, out status, out configData, out errMessage);


                // Bus-type and other-tool prompts run before the validation result is looked at. A
                // false answer aborts without a further message here.
                bool isConfigurationInfoRequested = await GetRequestConfigurationInfo("connect");
                if (!isConfigurationInfoRequested)
                    return;

                if (status)
                {
                    bool connected = false;
                    bool configDataInvalid = false;
                    bool outputTestModeEnabled = false;
                    bool forcedOutputDetected = false;
                    bool dynamicParamswithValueDetected = false;
                    byte[] checksumData;



                    // Skip(22).Take(4) takes bytes 22 to 25 of the generated configuration, which
                    // are compared with the checksum bytes the device returns.
                    byte[] configCheckSum = (configData.Skip(22).Take(4)).ToArray();


                    // The password check runs before the connection is opened, so a login dialog
                    // can appear first.
                    ConnectAs();

                    Tuple<bool, bool, bool, bool, bool, byte[]> connectStatus = null;
                    if (ProjectOrganiserViewModel.ChosenHeader.GetType().Equals(typeof(BaseRackViewModel)))
                    {
                        configuredHeaderVersion = ((BaseRackViewModel)ProjectOrganiserViewModel?.ChosenHeader).BaseRackModel.PrimaryHeader.Header.VersionInfo;
                        configuredHeaderOrderingCode = ((BaseRackViewModel)ProjectOrganiserViewModel?.ChosenHeader).BaseRackModel.PrimaryHeader.Header.OrderingCode;
                    }
                    else
                    {
                        configuredHeaderVersion = ProjectOrganiserViewModel.ChosenHeader.Header.VersionInfo;
                        configuredHeaderOrderingCode = ProjectOrganiserViewModel.ChosenHeader.OrderingCode;

                    }

                    // The tuple holds, in order: connect success, device configuration invalid,
                    // output test mode on, forced outputs present, dynamic online parameters
                    // present, and the device's checksum bytes.
                    connectStatus = await onlineOperationsService.ConnectService(configuredHeaderOrderingCode, configuredHeaderVersion);
                    // A null or failed connect sets the organiser offline and returns without a
                    // message.
                    if (connectStatus == null || !connectStatus.Item1)
                    {
                        ProjectOrganiserViewModel.IsOnline = false;
                        return;
                    };
                    connected = connectStatus.Item1;
                    configDataInvalid = connectStatus.Item2;
                    outputTestModeEnabled = connectStatus.Item3;
                    forcedOutputDetected = connectStatus.Item4;
                    dynamicParamswithValueDetected = connectStatus.Item5;
                    checksumData = connectStatus.Item6;
                    // For assemblies the flags go to the rack model and to every HeaderModel in
                    // the assembly, so all headers there show the same device state.
                    if (ProjectOrganiserViewModel.ChosenHeader.Header.RequiresHeaderAssembly || ProjectOrganiserViewModel.ChosenHeader.GetType().Equals(typeof(BaseRackViewModel)))
                    {
                        tempBaseRackModel.ConfigDataInvalid = configDataInvalid;
                        ProjectOrganiserViewModel.ChosenBaseRack.OutputTestModeEnabled = outputTestModeEnabled;
                        tempBaseRackModel.ForcedOutputDetected = forcedOutputDetected;
                        tempBaseRackModel.DynamicParamswithValueDetected = dynamicParamswithValueDetected;
                        ProjectOrganiserViewModel.ChosenBaseRack.BaseRackModel.AssemblyModules.Where(asm => asm.GetType().Equals(typeof(HeaderModel))).Cast<HeaderModel>().ToList().ForEach(h => { h.OutputTestModeEnabled = outputTestModeEnabled; h.ConfigDataInvalid = configDataInvalid; h.ForcedOutputDetected = forcedOutputDetected; h.DynamicParamswithValueDetected = dynamicParamswithValueDetected; });
                    }
                    else
                    {
                        ProjectOrganiserViewModel.ChosenHeader.Header.ConfigDataInvalid = configDataInvalid;
                        ProjectOrganiserViewModel.ChosenHeader.OutputTestModeEnabled = outputTestModeEnabled;
                        ProjectOrganiserViewModel.ChosenHeader.Header.ForcedOutputDetected = forcedOutputDetected;
                        ProjectOrganiserViewModel.ChosenHeader.Header.DynamicParamswithValueDetected = dynamicParamswithValueDetected;
                    }

                    // When the static upload flag in Constants is set, the checksum and
                    // verification steps are skipped and connected stays as ConnectService
                    // reported.
                    if (!Constants.IsGxWorksProjectUploaded)
                    {
                        // Only the first four bytes of the two checksums are compared; see
                        // CheckSumEqual.
                        bool checkSumMatched = CheckSumEqual(configCheckSum, checksumData);
                        bool configurationFetchStatus = false;
                        // configurationFetchStatus is true when the uploaded bytes differ from the
                        // project's, so false covers both 'equal' and 'not fetched'.
                        if (checkSumMatched)
                            configurationFetchStatus = await UploadConfigurationForVerification(configData); //if checksum matches then only try to fetch the configuration data, otherwise configDataInvalid
                        if (configDataInvalid || !checkSumMatched || configurationFetchStatus)
                        {
                            string message = string.Empty;
                            string title = string.Empty;
                            // With this particular slot ID and a checksum difference, the
                            // connection is refused and closed with no download offer.
                            if (connectedHeaderID == 132 && !checkSumMatched)
                            {
                                customDialogService.ShowMessageBox(Resources.ConfigurationOfHeaderIsNotMatching, Resources.ConfigurationMismatched, MIOMessageBoxButtons.OK, false);
                                messageRepository.AddNewMessage(Resources.ConfigurationOfHeaderIsNotMatching, MessageTypes.Error);
                                await onlineOperationsService.DisconnectService();
                                return;
                            }

                            // Each of the two cases sets the prompt text; both lead to the same
                            // Yes/No download question.
                            if (configDataInvalid)
                            {
                                message = Resources.InvalidConfigurationDetectedWantToDownloadNewConfiguration;
                                title = Resources.InvalidConfigurationDetected;
                            }
                            // Checked after the invalid case, so when both apply, the
                            // 'configuration changed' text replaces the 'invalid configuration'
                            // text.
                            if (!checkSumMatched || configurationFetchStatus)
                            {
                                message = Resources.ConfigurationChangedWantDownloadNewConfiguration;
                                title = Resources.ConfigurationChanged;
                            }


                            // Yes moves on to the download. No or a closed box disconnects through
                            // ExecuteDisconnect and ends the call.
                            bool? result = customDialogService.ShowMessageBox(message, title, MIOMessageBoxButtons.YesNo, false);
                            if (result != null && (bool)result)
                            {
                                string targetDeviceVersionText = (await onlineOperationsService.RequestHeaderInfoService()).DeviceVersion;
                                // Only major versions are compared. Configured "1.4" against
                                // device "2.0" asks whether to continue; "2.1" against "2.7" does
                                // not. Version needs at least two numeric parts, so a one-part
                                // string throws into the outer catch.
                                Version configuredVersion = new Version(configuredHeaderVersion);
                                Version targetDeviceVersion = new Version(targetDeviceVersionText);
                                if (configuredVersion.Major < targetDeviceVersion.Major)
                                {
                                    bool? continueWithNewerDevice = customDialogService.ShowMessageBox(string.Format(Resources.ConfiguredDeviceVersionLowerThanTargetDeviceVersion + Resources.AdditionalSupportedFunctionWithDefaultSeting, ProjectOrganiserViewModel.ChosenHeader.Header.VersionInfo, targetDeviceVersionText), Resources.Info, MIOMessageBoxButtons.YesNo, false);
                                    // Only an explicit No disconnects; closing the box (null)
                                    // continues with the download.
                                    if (continueWithNewerDevice != null && (bool)!continueWithNewerDevice)
                                    {
                                        await onlineOperationsService.DisconnectService();
                                        return;
                                    }
                                }

                                // Output test mode is switched off on the device and on the view
                                // models before the download.
                                await onlineOperationsService.EnableDisableOutputTestService(false);
                                ProjectOrganiserViewModel.ChosenHeader.OutputTestModeEnabled = false;
                                if (ProjectOrganiserViewModel.ChosenHeader.GetType().Equals(typeof(BaseRackViewModel)) || ProjectOrganiserViewModel.ChosenHeader.Header.RequiresHeaderAssembly)
                                {
                                    ProjectOrganiserViewModel.ChosenBaseRack.OutputTestModeEnabled = false;
                                    ProjectOrganiserViewModel.ChosenBaseRack.BaseRackModel.AssemblyModules.Where(asm => asm.GetType().Equals(typeof(HeaderModel))).Cast<HeaderModel>().ToList().ForEach(h => h.OutputTestModeEnabled = false);
                                }
                                //stop forcing of outputs 
                                await onlineOperationsService.ClearForcedOutputListService(0, new byte[0]);
                                // Only a true result clears the forced-output flag, and only on
                                // the primary header for a rack.
                                if (await onlineOperationsService.ClearForcedOutputListService(0, new byte[0]))
                                {
                                    if (ProjectOrganiserViewModel.ChosenHeader.GetType().Equals(typeof(BaseRackViewModel)))
                                        ((BaseRackViewModel)ProjectOrganiserViewModel.ChosenHeader).PrimaryHeader.Header.ForcedOutputDetected = false;
                                    else
                                        ProjectOrganiserViewModel.ChosenHeader.Header.ForcedOutputDetected = false;
                                }

                                //stop dynamically changing online parameters
                                await onlineOperationsService.ClearOnlineWriteParameterListService(0, new byte[0]);

                                try
                                {
                                    string targetHeaderName =  "" ;

                                    if (projectOrganiserViewModel.ChosenHeader.GetType().Equals(typeof(BaseRackViewModel)))
                                    {
                                        targetHeaderName = ((BaseRackViewModel)ProjectOrganiserViewModel.ChosenHeader).PrimaryHeader.UserName;
                                    }
                                    else
                                    {
                                        targetHeaderName = ProjectOrganiserViewModel.ChosenHeader.UserName;
                                    }


                                    // The dialog result decides the connection: true keeps it,
                                    // false or null leads to the disconnect below.
                                    using (DownloadConfigurationViewModel downloadConfigurationViewModel = new DownloadConfigurationViewModel(onlineOperationsService, messageDialogService, customDialogService, messageRepository, configData, targetHeaderName , configuredHeaderOrderingCode ))
                                    {
                                        bool? dialogResult = customDialogService.ShowDialog(typeof(DownloadConfigurationView), new object[] { downloadConfigurationViewModel });
                                        customDialogService.CloseDialog();
                                        downloadConfigurationViewModel.Dispose();
                                        connected = dialogResult != null && (bool)dialogResult ? true : false;
                                    }
                                }
                                catch(Exception ex)
                                {
                                    logger.Log(ex, ex.Message, LogLevel.Error);
                                    connected = false;
                                }
                                
                            }
                            else
                            {
                                // The chosen header is passed explicitly, so ExecuteDisconnect
                                // does not search the project for an online header.
                                await ExecuteDisconnect(ProjectOrganiserViewModel.ChosenHeader);
                                return;
                            }
                        }
                    }
                    // connected still holds ConnectService's true when no mismatch needed a
                    // download, so the normal path reaches the marking below.
                    if (!connected)
                    {
                        await onlineOperationsService.DisconnectService();
                        return;
                    }
                    // The chosen node is marked online first; the organiser's own IsOnline is set
                    // last.
                    ProjectOrganiserViewModel.ChosenHeader.IsOnline = connected;
                    if (ProjectOrganiserViewModel.ChosenHeader.Header.RequiresHeaderAssembly || projectOrganiserViewModel.ChosenHeader.GetType().Equals(typeof(BaseRackViewModel)))
                    {
                        // The rack is found in the project's header list by UserName and
                        // OrderingCode. Its group named "Assembly Modules", compared
                        // case-insensitively, supplies the nodes to mark online.
                        var targetBaseRack = projectOrganiserViewModel.ChosenProject.HeaderCollection.FirstOrDefault(h => (h is BaseRackViewModel) && ((BaseRackViewModel)h).UserName == ProjectOrganiserViewModel.ChosenBaseRack.UserName && h.OrderingCode == ProjectOrganiserViewModel.ChosenBaseRack.OrderingCode);
                        int index = projectOrganiserViewModel.ChosenProject.HeaderCollection.IndexOf(targetBaseRack);
                        var IOCollection = ((BaseRackViewModel)projectOrganiserViewModel.ChosenProject.HeaderCollection[index]).SubModulesGroups.FirstOrDefault(s => s.ModuleGroupName.ToLower().Equals("Assembly Modules".ToLower())).SubModules;
                        foreach (var IO in IOCollection)
                        {
                            IO.IsOnline = connected;
                        }
                        ProjectOrganiserViewModel.ChosenBaseRack.IsOnline = connected;
                        // After the rack and primary header, the header node whose SlotNo equals
                        // the slot ID read from the device is flagged as the USB connection.
                        ProjectOrganiserViewModel.ChosenBaseRack.PrimaryHeader.IsOnline = connected;
                        ((HeaderViewModel)IOCollection.FirstOrDefault(x => x is HeaderViewModel && x.SlotNo == connectedHeaderID)).IsConnectedToUsb = true;
                    }
                    else
                    {
                        ProjectOrganiserViewModel.ChosenHeader.IsConnectedToUsb = true;
                    }
                    // Set last, after all node flags, so listeners of the organiser see a complete
                    // online state.
                    ProjectOrganiserViewModel.IsOnline = connected;
                    return;
                }
                // Reached only when the offline configuration failed validation; the device was
                // never connected.
                messageRepository.AddNewMessage(Resources.ConfigurationNotValidConnectionToHeaderAborted, MessageTypes.Error);
            }
            catch(HeaderISConnectedToAnotherInstanceViaUSBException ex)
            {
                logger.Log(ex, ex.Message, LogLevel.Error);
                messageRepository.AddNewMessage(ex.Message, MessageTypes.Error);
            }
            catch(HeaderISConnectedToAnotherInstanceViaEthernetException ex)
            {
                logger.Log(ex, ex.Message, LogLevel.Error);
                messageRepository.AddNewMessage(ex.Message, MessageTypes.Error);
            }
            catch (SocketException ex)
            {
                // Only an unreachable network is logged; other socket errors just add the generic
                // communication message.
                if (ex.SocketErrorCode.ToString().Equals("NetworkUnreachable"))
                {
                    logger.Log(ex, ex.Message, LogLevel.Error);
                    messageRepository.AddNewMessage(Resources.TheTargetDeviceIsUnreachable, MessageTypes.Error);
                }
                else
                    messageRepository.AddNewMessage(string.Format(Resources.ErrorWhileCommunicatingToHeader, ProjectOrganiserViewModel.ChosenHeader?.UserName, ProjectOrganiserViewModel.ChosenHeader?.OrderingCode), MessageTypes.Error);
            }
            catch (Exception ex)
            {
                logger.Log(ex, "Error in MainViewModel : ExecuteConnect", LogLevel.Error);
                messageRepository.AddNewMessage(string.Format(Resources.ErrorWhileCommunicatingToHeader, ProjectOrganiserViewModel.ChosenHeader?.UserName, ProjectOrganiserViewModel.ChosenHeader?.OrderingCode), MessageTypes.Error);
                // Exact text matches on the exception message add a second, resource-based message
                // to the list.
                if (ex.Message.Equals("Invalid Acknowledgement received from Header."))
                {
                    messageRepository.AddNewMessage((Resources.InvalidAcknowledgementReceivedFromHeader), MessageTypes.Error);
                }
                else if (ex.Message.Equals("Operation not allowed as more than one headers are connected via ethernet"))
                {
                    messageRepository.AddNewMessage((Resources.OperationNotAllowedAsMoreThanOneHeadersAreConnectedViaEthernet), MessageTypes.Error);
                }
            }
            finally
            {
                // Clears the busy flag on every path that got past the guard, including early
                // returns and exceptions.
                isServiceStarted = false;
            }

        }

        /// <summary>
        /// Reads the device's whole stored configuration and compares it with the project's bytes
        /// minus their last two. Returns true when they differ. Reversing both sequences before
        /// SequenceEqual gives the same answer as comparing forward. For example, a 100-byte
        /// project configuration matches only when the device returns exactly the same first 98
        /// bytes.
        /// </summary>
        private async Task<bool> UploadConfigurationForVerification(byte[] configData)
        {
            byte[] uploadedConfigData;
            // The start call reports how many bytes the device will send; that count is passed to
            // the read.
            int totalBytesToRead = await onlineOperationsService.StartUploadConfigurationDataServiceAsync();
            uploadedConfigData = await onlineOperationsService.UploadConfigurationForVerification(totalBytesToRead);
            // Take(configData.Length - 2) drops the last two bytes before the comparison.
            var configWithoutCheckSum = configData.Take(configData.Length - 2);
            return (!(uploadedConfigData.Reverse().SequenceEqual(configWithoutCheckSum.Reverse()))); // if both configs are equal return False, Otherwise Return True       
        }

        /// <summary>
        /// Asks the device which field bus its stored configuration was made for, and decides
        /// whether the operation named by operation may go on. The name is "connect", "download" or
        /// "upload", matched case-insensitively. Bytes 0 and 1 form a status pair and bytes 2 and 3
        /// a bus ID. An eight-byte reply ending in four 0xFF bytes leads to the prompts about
        /// another software tool. Returns false to abort; several paths ask the user first.
        /// </summary>
        private async Task<bool> GetRequestConfigurationInfo(String operation)
        {
            bool status = false;
            try
            {
                // The project's FieldBusId is sent with the request; a null reply aborts.
                byte[] configurationInformation = await onlineOperationsService.RequestConfigurationInfoServiceAsync(projectOrganiserViewModel.ChosenProject.Project.FieldBusId);
                if (configurationInformation == null)
                    return false;

                // This status pair aborts silently.
                if (configurationInformation[0] == 0x0A && configurationInformation[1] == 0x00)
                    return false;

                // Bus ID from bytes 2 and 3 in machine byte order. Its name is looked up in the
                // system settings, and "Unknown" is shown when no entry matches.
                int fieldBus = BitConverter.ToInt16((configurationInformation.Skip(2).Take(2)).ToArray(), 0);
                string fieldBuses = SystemSettings.SystemSetting?.FieldBuses?.FirstOrDefault(f => f.Id == fieldBus)?.Name;

                // This pair only informs the user; status remains false, so the caller aborts.
                if (configurationInformation[0] == 0x03 && configurationInformation[1] == 0x01)
                    customDialogService.ShowMessageBox(string.Format(Resources.ExistingProjectOnTargetHeaderTypeNotMatchingWithBusBypeConfiguredInProject, fieldBuses == null ? Resources.Unknown : fieldBuses), "Info", MIOMessageBoxButtons.OK, false);
                else if (configurationInformation[0] == 0x00 && configurationInformation[1] == 0x00)
                {

                    // With the 00 00 pair, a zero bus ID allows the operation with no prompt.
                    if (configurationInformation[2] == 0x00 && configurationInformation[3] == 0x00)
                        return true;
                    else if (fieldBus == projectOrganiserViewModel.ChosenProject.Project.FieldBusId) // Project Bus and Highforward message bus types are similar
                    {
                        //validate gxworks target project against highforward
                        if (configurationInformation.Length == 8 && (configurationInformation[4] == 0xFF && configurationInformation[5] == 0xFF && configurationInformation[6] == 0xFF && configurationInformation[7] == 0xFF))
                        {
                            bool? foreignToolConfirmed = false;
                            switch (operation.ToLower())
                            {
                                case "download":
                                case "connect":
                                    // For connect and download on a project with this flag set,
                                    // the call passes only when the base rack's primary header
                                    // carries the same flag; otherwise an info box is shown and
                                    // the call fails.
                                    if (projectOrganiserViewModel.ChosenProject.Project.IsGxWorks3Project)
                                    {
                                        if (projectOrganiserViewModel.ChosenBaseRack.PrimaryHeader.Header.IsGxWorks3Project)
                                            break; //Project OK then just break
                                        else
                                        {
                                            customDialogService.ShowMessageBox(string.Format(Resources.ConfigurationFromAnotherSoftwareIsUploadedUnderDifferentHeaderInThisProject), "Info", MIOMessageBoxButtons.OK, false);
                                            return false;
                                        }
                                    }
                                    // Otherwise the user is asked. Only an explicit No aborts; a
                                    // closed box continues.
                                    foreignToolConfirmed = customDialogService.ShowMessageBox(string.Format(Resources.TheHeaderConfigurationIsDownloadedFromanotherSoftwareTool), "Info", MIOMessageBoxButtons.YesNo, false);
                                    if (foreignToolConfirmed != null && !((bool)foreignToolConfirmed))
                                            { 
                                                return false; 
                                            }

                                    break;
                                case "upload":
                                    foreignToolConfirmed = customDialogService.ShowMessageBox(string.Format(Resources.UploadedHeaderConfigurationIsCreatedUsingAnotherSoftwareTool), "Info", MIOMessageBoxButtons.YesNo, false);
                                    if (foreignToolConfirmed != null && !((bool)foreignToolConfirmed))
                                    { 
                                        return false; 
                                    }
                                    break;
                                default:
                                    break;
                            }

                        }
                        // With a matching bus every operation name reaches this return, including
                        // names that match no case.
                        return true;
                    }
                    else
                    {
                        // The device's bus differs from the project's bus.
                        switch (operation.ToLower())
                        {
                            case "download":
                            case "connect":
                                bool? busMismatchConfirmed = customDialogService.ShowMessageBox(string.Format(Resources.ExistingProjectOnTargetHeaderTypeNotMatchingWithBusBypeConfiguredInProject, fieldBuses == null ? Resources.Unknown : fieldBuses), "Info", MIOMessageBoxButtons.YesNo, false);
                                // Only an explicit Yes sets status. After that, a reply ending in
                                // four 0xFF bytes asks again, and No revokes it.
                                if (busMismatchConfirmed != null && (bool)busMismatchConfirmed)
                                {
                                    status = true;
                                }
                                // If the Highforward message bus type matches the highforwad type , so validate the target against GxWorks highforwad data. If OK then return true
                                if (configurationInformation.Length == 8 && status && (configurationInformation[4] == 0xFF && configurationInformation[5] == 0xFF && configurationInformation[6] == 0xFF && configurationInformation[7] == 0xFF))
                                {
                                    bool? foreignToolConfirmed = customDialogService.ShowMessageBox(string.Format(Resources.TheHeaderConfigurationIsDownloadedFromanotherSoftwareTool), "Info", MIOMessageBoxButtons.YesNo, false);
                                    if (foreignToolConfirmed != null && !((bool)foreignToolConfirmed))
                                    {
                                        status = false;
                                    }
                                }
                                break;
                            case "upload":
                                // Upload is refused on a bus mismatch after an info box.
                                customDialogService.ShowMessageBox(string.Format(Resources.ExistingProjectOnTargetHeaderTypeNotMatchingWithBusBypeConfiguredInProject, fieldBuses == null ? Resources.Unknown : fieldBuses), "Info", MIOMessageBoxButtons.OK, false);
                                status = false;
                                break;
                            default :
                                status = false;
                                break;
                        }
                        
                    }

                }
            }
            catch (Exception) { throw; }
            // Status stays false for every status pair not handled above.
            return status;

        }

        /// <summary>
        /// Parameterless form used by the messenger toggle, the organiser's CustomAction and window
        /// closing; it searches for the online header itself.
        /// </summary>
        private async Task ExecuteDisconnect()
        {
            await ExecuteDisconnect(null);
        }

        /// <summary>
        /// Disconnects the given header or, when none is passed, the first online header of the
        /// first project. Before disconnecting it offers to clear forced outputs and dynamic online
        /// parameters, reading those flags from the primary header for a rack. It switches off
        /// output test mode if that mode was on. The disconnect result drives every flag, so a
        /// failed disconnect leaves the header online.
        /// </summary>
        private async Task ExecuteDisconnect(HeaderViewModel onlineHeader = null)
        {
            try
            {
                if (onlineHeader == null)
                {
                    // The lookup runs only when the chosen project has a header list, and then it
                    // searches Projects[0].
                    if (projectOrganiserViewModel?.ChosenProject?.HeaderCollection != null)
                        onlineHeader = projectOrganiserViewModel?.Projects[0]?.HeaderCollection.FirstOrDefault(h => h.IsOnline);

                }

                // With no online header the call does nothing and adds no message.
                if (onlineHeader != null) //Proceed Disconnect only if we have any online device
                {

                    if (onlineHeader.GetType().Equals(typeof(BaseRackViewModel)))
                    {
                        if (((BaseRackViewModel)onlineHeader).PrimaryHeader.Header.ForcedOutputDetected)
                        {
                            var result = customDialogService.ShowMessageBox(Resources.WantToClearForcedOutputs, Resources.Warning, buttons: MIOMessageBoxButtons.YesNo, isCheckboxVisible: false);

                            // Only an explicit Yes clears forced outputs; No or a closed box
                            // leaves them active on the device.
                            if (result != null && (bool)result)
                            {
                                //stop forcing of outputs                            
                                await onlineOperationsService.ClearForcedOutputListService(0, null);
                            }
                        }
                        if (onlineHeader.OutputTestModeEnabled)
                            await onlineOperationsService.EnableDisableOutputTestService(false);

                        if (((BaseRackViewModel)onlineHeader).PrimaryHeader.Header.DynamicParamswithValueDetected)
                        {
                            var result = customDialogService.ShowMessageBox(Resources.WantToClearOnlineParameters, Resources.Warning, buttons: MIOMessageBoxButtons.YesNo, isCheckboxVisible: false);

                            if (result != null && (bool)result)
                            {
                                //stop dynamically changing online parameters
                                await onlineOperationsService.ClearOnlineWriteParameterListService(0, null);
                            }
                        }

                        ((BaseRackViewModel)onlineHeader).BaseRackModel.AssemblyModules.Where(asm => asm.GetType().Equals(typeof(HeaderModel))).Cast<HeaderModel>().ToList().ForEach(h => h.OutputTestModeEnabled = false);
                        ((BaseRackViewModel)onlineHeader).Header.OutputTestModeEnabled = false;
                    }
                    else
                    {
                        //stop forcing of outputs                        
                        if (onlineHeader.Header.ForcedOutputDetected)
                        {
                            var result = customDialogService.ShowMessageBox(Resources.WantToClearForcedOutputs, Resources.Warning, buttons: MIOMessageBoxButtons.YesNo, isCheckboxVisible: false);

                            if (result != null && (bool)result)
                            {
                                //stop forcing of outputs                            
                                await onlineOperationsService.ClearForcedOutputListService(0, null);
                            }
                        }
                        if (onlineHeader.OutputTestModeEnabled)
                            await onlineOperationsService.EnableDisableOutputTestService(false);

                        if (onlineHeader.Header.DynamicParamswithValueDetected)
                        {
                            var result = customDialogService.ShowMessageBox(Resources.WantToClearOnlineParameters, Resources.Warning, buttons: MIOMessageBoxButtons.YesNo, isCheckboxVisible: false);

                            if (result != null && (bool)result)
                            {

                                //stop dynamically changing online parameters
                                await onlineOperationsService.ClearOnlineWriteParameterListService(0, null);
                            }
                        }
                    }
                    // Cleared on the view model before disconnecting, whatever the device
                    // answered.
                    onlineHeader.OutputTestModeEnabled = false;

                    bool status = await onlineOperationsService.DisconnectService();
                    // IsOnline becomes the opposite of the disconnect result: true (disconnected)
                    // marks the header offline, false keeps it online.
                    onlineHeader.IsOnline = !status;
                    // Both branches leave the organiser at !status; the test only skips assigning
                    // a value it already holds.
                    if (ProjectOrganiserViewModel.IsOnline == status)
                        ProjectOrganiserViewModel.IsOnline = !status;

                    //Make All modules offline if the header is connected as an assembly
                    if (ProjectOrganiserViewModel.ChosenHeader != null)
                    {
                        // The assembly nodes to update are found from the chosen header, whichever
                        // header was disconnected.
                        if (ProjectOrganiserViewModel.ChosenHeader.Header.RequiresHeaderAssembly || projectOrganiserViewModel.ChosenHeader.GetType().Equals(typeof(BaseRackViewModel)))
                        {
                            var targetBaseRack = projectOrganiserViewModel.ChosenProject.HeaderCollection.FirstOrDefault(h => (h is BaseRackViewModel) && ((BaseRackViewModel)h).UserName == ProjectOrganiserViewModel.ChosenBaseRack.UserName && h.OrderingCode == ProjectOrganiserViewModel.ChosenBaseRack.OrderingCode);
                            int index = projectOrganiserViewModel.ChosenProject.HeaderCollection.IndexOf(targetBaseRack);
                            var ioModules = ((BaseRackViewModel)projectOrganiserViewModel.ChosenProject.HeaderCollection[index]).SubModulesGroups.FirstOrDefault(s => s.ModuleGroupName.ToLower().Equals("Assembly Modules".ToLower())).SubModules;
                            foreach (var ioModule in ioModules)
                            {
                                ioModule.IsOnline = !status;
                            }
                            ioModules.Where(x => x.GetType().Equals(typeof(HeaderViewModel)) && ((HeaderViewModel)x).IsConnectedToUsb).ToList().ForEach(x => ((HeaderViewModel)x).IsConnectedToUsb = false);

                            ProjectOrganiserViewModel.ChosenBaseRack.IsOnline = !status;
                            ProjectOrganiserViewModel.ChosenBaseRack.PrimaryHeader.IsOnline = !status;
                        }
                        else
                        {
                            ProjectOrganiserViewModel.ChosenHeader.IsConnectedToUsb = false;
                        }
                    }
                    messageRepository.AddNewMessage(string.Format(Resources.DisconnectedFromHeader, onlineHeader.UserName, onlineHeader.OrderingCode), MessageTypes.Normal);
                }
            }
            catch(Exception ex)
            {
                logger.Log(ex, "Error in MainViewModel : ExecuteDisconnect", LogLevel.Error);
                // Any error forces the organiser offline, even though the device state is unknown.
                ProjectOrganiserViewModel.IsOnline = false;
                messageRepository.AddNewMessage(string.Format(Resources.ErrorWhileCommunicatingToHeader, ProjectOrganiserViewModel.ChosenHeader?.UserName, ProjectOrganiserViewModel.ChosenHeader?.OrderingCode), MessageTypes.Error);
                if (ex.Message.Equals("Invalid Acknowledgement received from Header."))
                {
                    messageRepository.AddNewMessage((Resources.InvalidAcknowledgementReceivedFromHeader), MessageTypes.Error);
                }
                else if (ex.Message.Equals("Operation not allowed as more than one headers are connected via ethernet"))
                {
                    messageRepository.AddNewMessage((Resources.OperationNotAllowedAsMoreThanOneHeadersAreConnectedViaEthernet), MessageTypes.Error);
                }
            }
        }

        /// <summary>
        /// Downloads the project configuration to the device. It reads the device identity and
        /// checks the slot for assemblies, then checks bus type and takes the busy flag. After
        /// validating the configuration and comparing versions it connects, stops output test,
        /// forced outputs and online writes, and shows the download dialog. Once the dialog closes
        /// it disconnects, and header nodes are never marked online here.
        /// </summary>
        private async Task ExecuteDownloadConfiguration(string message)
        {
            if (ProjectOrganiserViewModel.ChosenHeader == null)
                return;

            // Records whether this call took isServiceStarted, so the finally does not clear a
            // flag held by another running operation.
            bool serviceFlagTaken = false;
            try
            {
                if (ProjectOrganiserViewModel.ChosenIOModule?.OrderingCode == Constants.OneChSerialCOMOrderingCode && Utilities.Constants.bIsModbusTabModified)
                {
                    //check if module has modbus changes and prompt for discarding changes
                    ProjectOrganiserViewModel.ModBusSelectionChanged(ProjectOrganiserViewModel.ChosenIOModule?.ParametersList, ProjectOrganiserViewModel.ChosenIOModule?.UserName);
                }

               
                HeaderVersionInfo headerVersionInfo = await onlineOperationsService.RequestHeaderInfoService();
                string deviceVersion = headerVersionInfo.DeviceVersion;
                // NUL characters are removed so the ordering code prints cleanly in the mismatch
                // message.
                string targetOrderingCode = headerVersionInfo.HeaderOrderingCode.Replace("\0", string.Empty);
                string configuredHeaderOrderingCode = string.Empty;
                string configuredHeaderVersion = string.Empty;
                if (ProjectOrganiserViewModel.ChosenHeader.GetType().Equals(typeof(BaseRackViewModel)))
                {
                    configuredHeaderOrderingCode = ((BaseRackViewModel)ProjectOrganiserViewModel.ChosenHeader).PrimaryHeader.Header.OrderingCode;
                    configuredHeaderVersion = ((BaseRackViewModel)ProjectOrganiserViewModel.ChosenHeader).PrimaryHeader.Header.VersionInfo;
                }
                else
                {
                    configuredHeaderOrderingCode = ProjectOrganiserViewModel.ChosenHeader.OrderingCode;
                    configuredHeaderVersion = ProjectOrganiserViewModel.ChosenHeader.Header.VersionInfo;
                }

                int headerID = 0;
                if (ProjectOrganiserViewModel.ChosenHeader.Header.RequiresHeaderAssembly || ProjectOrganiserViewModel.ChosenHeader.GetType().Equals(typeof(BaseRackViewModel)))
                {
                    byte[] assemblyConfiguration = await onlineOperationsService.ReadHeaderSlotPosition();

                    if (assemblyConfiguration == null)
                    {
                        messageRepository.AddNewMessage(string.Format(Resources.TargetHeaderIsDifferentThanConfiguredHeaderInProject, targetOrderingCode, deviceVersion, configuredHeaderOrderingCode, configuredHeaderVersion), MessageTypes.Error);
                        return;
                    }

                    headerID = BitConverter.ToInt16((assemblyConfiguration.Take(2)).ToArray(), 0);
                     
                    // Slot ID 131 passes directly. Any other slot is allowed only when the chosen
                    // header is a BaseRackViewModel whose primary header sits in that same slot;
                    // otherwise the download is refused.
                    if (headerID != 131)
                    {

                        if(ProjectOrganiserViewModel?.ChosenHeader.GetType().Equals(typeof(BaseRackViewModel))  != true 
                            || (ProjectOrganiserViewModel== null ) || ProjectOrganiserViewModel.ChosenBaseRack.PrimaryHeader.SlotNo != headerID)
                        { 
                            messageRepository.AddNewMessage(string.Format(Resources.ConfigurationDataDownloadIsNotPossibleInH2Slot), MessageTypes.Error);
                            return;
                        }
                    }
                    
                }

                bool isConfigurationInfoRequested = await GetRequestConfigurationInfo("download");

                if (!isConfigurationInfoRequested)
                    return;

                // The busy flag is taken only after the device checks above, so those checks can
                // run while another operation holds it.
                if (isServiceStarted) //Return; if the request is already in process, so ignoring subsequent requests in case user clicks on connect button after short interval
                    return;
                else
                {
                    isServiceStarted = true;
                    serviceFlagTaken = true;
                }

                bool status = false;
                byte[] configData = new byte[0];
                string errMessage = string.Empty;
                if (ProjectOrganiserViewModel.ChosenHeader.Header.RequiresHeaderAssembly || ProjectOrganiserViewModel.ChosenHeader.GetType().Equals(typeof(BaseRackViewModel)))
                {
                    // Racks and assembly headers are validated as the whole base-rack model.
                    offlineOperationsService.ValidateConfigurationService(ProjectOrganiserViewModel?.ChosenBaseRack.BaseRackModel, out status, out configData, out errMessage);
                }                    
                else
                    offlineOperationsService.ValidateConfigurationService(ProjectOrganiserViewModel?.ChosenHeader.Header, out status, out configData, out errMessage);


                if (status)
                {
                    bool configDataInvalid = false;
                    bool outputTestModeEnabled = false;
                    bool forcedOutputDetected = false;
                    bool dynamicParamswithValueDetected = false;                   

                    ConnectAs();

                    bool connected = false;
                    string targetHeaderName = string.Empty;
                    BaseRackModel affectedBaseRack = null;

                    if (ProjectOrganiserViewModel.ChosenHeader.GetType().Equals(typeof(BaseRackViewModel)))
                    {
                        affectedBaseRack = ((BaseRackViewModel)ProjectOrganiserViewModel?.ChosenHeader).BaseRackModel;
                        targetHeaderName = ((BaseRackViewModel)ProjectOrganiserViewModel.ChosenHeader).PrimaryHeader.UserName;
                    }
                    else
                    {
                        if (ProjectOrganiserViewModel.ChosenHeader.Header.RequiresHeaderAssembly)
                        {
                            // A header that needs an assembly stores the device flags on its rack.
                            // A stand-alone header leaves affectedBaseRack null and uses its own
                            // model.
                            affectedBaseRack = ProjectOrganiserViewModel?.ChosenHeader?.BaseRack.BaseRackModel;
                        }
                        targetHeaderName = ProjectOrganiserViewModel.ChosenHeader.UserName;
                    }

                    deviceVersion = headerVersionInfo.DeviceVersion;
                    Version configuredVersion = new Version(configuredHeaderVersion);
                    Version targetDeviceVersion = new Version(deviceVersion);
                    // Unlike ExecuteConnect, closing this box (null) also aborts the download.
                    if (configuredVersion.Major < targetDeviceVersion.Major)
                    {
                        bool? continueWithNewerDevice = customDialogService.ShowMessageBox(string.Format(Resources.ConfiguredDeviceVersionLowerThanTargetDeviceVersion + Resources.AdditionalSupportedFunctionWithDefaultSeting, configuredHeaderVersion, deviceVersion), "Info", MIOMessageBoxButtons.YesNo, false);
                        if (continueWithNewerDevice == null || (bool)!continueWithNewerDevice)
                        {
                            return;
                        }

                    }

                    // Same tuple layout as in ExecuteConnect; Item1 tells whether a connection was
                    // made.
                    Tuple<bool, bool, bool, bool, bool, byte[]> connectStatus = await onlineOperationsService.ConnectService(configuredHeaderOrderingCode, configuredHeaderVersion);
                    bool configurationDataWithHeader = connectStatus.Item1;
                    configDataInvalid = connectStatus.Item2;
                    outputTestModeEnabled = connectStatus.Item3;
                    forcedOutputDetected = connectStatus.Item4;
                    dynamicParamswithValueDetected = connectStatus.Item5;

                    byte[] checksumData = connectStatus.Item6;


                    // For racks the flags go to the rack model and its primary header only, not to
                    // every assembly header as in ExecuteConnect.
                    if (ProjectOrganiserViewModel.ChosenHeader.Header.RequiresHeaderAssembly || ProjectOrganiserViewModel.ChosenHeader.GetType().Equals(typeof(BaseRackViewModel)))
                    {
                        affectedBaseRack.ConfigDataInvalid = configDataInvalid;
                        affectedBaseRack.ForcedOutputDetected = forcedOutputDetected;
                        affectedBaseRack.DynamicParamswithValueDetected = dynamicParamswithValueDetected;
                        affectedBaseRack.PrimaryHeader.ConfigDataInvalid = configDataInvalid;
                        affectedBaseRack.PrimaryHeader.ForcedOutputDetected = forcedOutputDetected;
                        affectedBaseRack.PrimaryHeader.DynamicParamswithValueDetected = dynamicParamswithValueDetected;
                    }
                    else
                    {
                        ProjectOrganiserViewModel.ChosenHeader.Header.ConfigDataInvalid = configDataInvalid;
                        ProjectOrganiserViewModel.ChosenHeader.Header.ForcedOutputDetected = forcedOutputDetected;
                        ProjectOrganiserViewModel.ChosenHeader.Header.DynamicParamswithValueDetected = dynamicParamswithValueDetected;
                    }

                    // No connection: return after storing the flags, without disconnecting.
                    if (!configurationDataWithHeader)
                    {
                        return;
                    }

                    //stop forcing of outputs                
                    await onlineOperationsService.EnableDisableOutputTestService(false);
                    await onlineOperationsService.ClearForcedOutputListService(0, new byte[0]);
                    await onlineOperationsService.ClearOnlineWriteParameterListService(0, new byte[0]);

                    // Disposed explicitly after the dialog rather than through a using block.
                    DownloadConfigurationViewModel downloadConfigurationViewModel = new DownloadConfigurationViewModel(onlineOperationsService, messageDialogService, customDialogService, messageRepository, configData, targetHeaderName, configuredHeaderOrderingCode );
                    customDialogService.ShowDialog(typeof(DownloadConfigurationView), new object[] { downloadConfigurationViewModel });
                    customDialogService.CloseDialog();
                    downloadConfigurationViewModel.Dispose();
                    downloadConfigurationViewModel = null;

                    // Disconnects whatever the dialog result, so a download never leaves the
                    // header connected.
                    await onlineOperationsService.DisconnectService();
                    connected = false;
                    affectedBaseRack = null;
                }
                else
                {
                    messageRepository.AddNewMessage(Resources.ConfigurationNotValidConnectionToHeaderAborted, MessageTypes.Error);
                }

                configuredHeaderOrderingCode = null;
                configuredHeaderVersion = null;               
                configData = null;
            }
            catch (HeaderISConnectedToAnotherInstanceViaUSBException ex)
            {
                logger.Log(ex, ex.Message, LogLevel.Error);
                messageRepository.AddNewMessage(ex.Message, MessageTypes.Error);
            }
            catch (HeaderISConnectedToAnotherInstanceViaEthernetException ex)
            {
                logger.Log(ex, ex.Message, LogLevel.Error);
                messageRepository.AddNewMessage(ex.Message, MessageTypes.Error);
            }
            catch (Exception ex)
            {
                
                logger.Log(ex, "Error in MainViewModel : ExecuteDownloadConfiguration", LogLevel.Error);
                customDialogService.ShowMessageBox(Resources.ErrorWhileExecutingDownloadConfiguration, string.Empty, MIOMessageBoxButtons.OK, false);
                if (ex.Message.Equals("Operation not allowed as more than one headers are connected via ethernet"))
                {
                    messageRepository.AddNewMessage((Resources.OperationNotAllowedAsMoreThanOneHeadersAreConnectedViaEthernet), MessageTypes.Error);
                }
            }
            finally
            {
                // Released only if this call took the flag.
                if (serviceFlagTaken)
                    isServiceStarted = false;
            }
        }

        private async Task ExecuteEnableDisableOutput(string message)
        {
            // The cast picks the HeaderViewModel overload; a bare null would match both overloads
            // and not compile.
            await ExecuteEnableDisableOutput((HeaderViewModel)null);
        }

        /// <summary>
        /// Toggles output test mode on the online header. Without an argument it takes the first
        /// online header of the first project, and does nothing if none is online. For racks, or
        /// assemblies with more than one HeaderModel, the device's operating mode is read first,
        /// and the toggle is refused unless it is Control. On success the new state goes to the
        /// chosen header, every assembly HeaderModel and the online header, and is broadcast on
        /// "EnableDisableWriteValues".
        /// </summary>
        private async Task ExecuteEnableDisableOutput(HeaderViewModel onlineHeader)
        {
            if (onlineHeader == null)
            {
                // The lookup runs only when the first project has at least one header.
                if (ProjectOrganiserViewModel.Projects[0].HeaderCollection?.Count > 0)
                {
                    onlineHeader = ProjectOrganiserViewModel.Projects[0].HeaderCollection.FirstOrDefault(h => h.IsOnline);
                }
            }

            if (onlineHeader == null)
                return;

            try
            {
            // A single-header assembly skips the operating-mode check.
            if ((ProjectOrganiserViewModel.ChosenHeader.GetType().Equals(typeof(BaseRackViewModel))) || (ProjectOrganiserViewModel.ChosenHeader.Header.RequiresHeaderAssembly == true && ProjectOrganiserViewModel.ChosenBaseRack.BaseRackModel.AssemblyModules.Where(x => x.GetType().Equals(typeof(HeaderModel))).Count() > 1 ))
            {
                byte[] assemblyConfiguration = await onlineOperationsService.ReadHeaderSlotPosition();

                if (assemblyConfiguration == null)
                {         
                    return;
                }
                // Bytes 2 and 3 of the slot-position record are read as a 16-bit HeaderStatus
                // value.
                HeaderStatus _operatingMode = (HeaderStatus)BitConverter.ToInt16(assemblyConfiguration.Skip(2).Take(2).ToArray(), 0);
                // header op mode should be control to enable/disable output text mode
                if (!_operatingMode.Equals(HeaderStatus.Control))
                {
                    customDialogService.ShowMessageBox(Resources.HeaderConnectedNotControlMode, Resources.Error, MIOMessageBoxButtons.OK, false);
                    messageRepository.AddNewMessage(string.Format(Resources.HeaderConnectedNotControlMode), MessageTypes.Error);
                    return;
                }
            }
                bool enableDisableFlag = false;
                // For example, output test currently on (true) sends false. On success, every
                // listed node is set to false and false is broadcast.
                enableDisableFlag = onlineHeader.OutputTestModeEnabled;
                bool status = await onlineOperationsService.EnableDisableOutputTestService(!enableDisableFlag);
                if (status)
                {
                    ProjectOrganiserViewModel.ChosenHeader.OutputTestModeEnabled = !enableDisableFlag;
                    if (onlineHeader.GetType().Equals(typeof(BaseRackViewModel)) || ProjectOrganiserViewModel.ChosenHeader.Header.RequiresHeaderAssembly)
                    {
                        ProjectOrganiserViewModel.ChosenBaseRack.BaseRackModel.AssemblyModules.Where(asm => asm.GetType().Equals(typeof(HeaderModel))).Cast<HeaderModel>().ToList().ForEach(h => h.OutputTestModeEnabled = !enableDisableFlag);
                    }
                    onlineHeader.OutputTestModeEnabled = !enableDisableFlag;
                    Messenger.Default.Send(onlineHeader.OutputTestModeEnabled, "EnableDisableWriteValues");
                }
            }
            catch (Exception ex)
            {
                logger.Log(ex, "Error in MainViewModel : ExecuteEnableDisableOutput", LogLevel.Error);
                customDialogService.ShowMessageBox(Resources.ErrorWhileExecutingEnableDisableOutput, string.Empty, MIOMessageBoxButtons.OK, false);
            }
        }

        /// <summary>
        /// Reads the configuration from the device into the project. The busy flag is taken at
        /// once, so the finally clears it on every path inside the try, including early returns.
        /// After the password and bus checks it connects. An invalid device configuration is
        /// reported and disconnected; a valid one opens the upload dialog. Afterwards either the
        /// mismatching module is passed to the organiser or the chosen header is selected. A failed
        /// connect does nothing further.
        /// </summary>
        private async Task ExecuteUploadConfiguration(string message)
        {
            // The initial value is replaced by the connect result before it is read.
            bool? configDataInvalid = true;
            string configuredHeaderOrderingCode = "";
            string configuredHeaderVersion = "";
            if (isServiceStarted) //Return; if the request is already in process, so ignoring subsequent requests in case user clicks on connect button after short interval
                return;
            else
                isServiceStarted = true;

            try
            {

                if (ProjectOrganiserViewModel.ChosenIOModule?.OrderingCode == Constants.OneChSerialCOMOrderingCode && Utilities.Constants.bIsModbusTabModified)
                {
                    //check if module has modbus changes and prompt for discarding changes
                    ProjectOrganiserViewModel.ModBusSelectionChanged(ProjectOrganiserViewModel.ChosenIOModule?.ParametersList, ProjectOrganiserViewModel.ChosenIOModule?.UserName);
                }
                ConnectAs();
                if (ProjectOrganiserViewModel.ChosenHeader.GetType().Equals(typeof(BaseRackViewModel)))
                {
                    // For a rack the ordering code and version come from the primary header node
                    // itself.
                    configuredHeaderOrderingCode = ((BaseRackViewModel)ProjectOrganiserViewModel.ChosenHeader).PrimaryHeader.OrderingCode;
                    configuredHeaderVersion = ((BaseRackViewModel)ProjectOrganiserViewModel.ChosenHeader).PrimaryHeader.VersionInfo;                                                         
                }
                else
                {
                    configuredHeaderOrderingCode = ProjectOrganiserViewModel.ChosenHeader.OrderingCode;
                    configuredHeaderVersion = ProjectOrganiserViewModel.ChosenHeader.Header.VersionInfo;
                }


                bool isConfigurationInfoRequested = await GetRequestConfigurationInfo("upload");
                if (!isConfigurationInfoRequested)
                    return;

                Tuple<bool, bool, bool, bool, bool, byte[]> connectStatus = await onlineOperationsService.ConnectService(configuredHeaderOrderingCode, configuredHeaderVersion);
                bool configurationDataWithHeader = connectStatus.Item1;
                configDataInvalid = connectStatus.Item2;

                // With no connection the call ends here with no message.
                if (configurationDataWithHeader)
                {
                    if ((bool)configDataInvalid)
                    {
                        //UI: Message
                        messageRepository.AddNewMessage(string.Format(Resources.InvalidConfigurationDataDetectedUploadCancelled), MessageTypes.Error);
                        await onlineOperationsService.DisconnectService();
                    }
                    else
                    {
                        using (UploadConfigurationViewModel uploadConfigurationViewModel = new UploadConfigurationViewModel(onlineOperationsService, projectOrganiserViewModel, projectManagementService, customDialogService, messageRepository))
                        {
                            customDialogService.ShowDialog(typeof(UploadConfigurationView), new object[] { uploadConfigurationViewModel });
                            customDialogService.CloseDialog();
                            // Passing false to the mismatch check lets the organiser report
                            // whether any module differs; the selection step depends on that
                            // answer.
                            if (projectOrganiserViewModel.ExecuteMismatchCheckForModules(false))
                                projectOrganiserViewModel.ExecuteMismatchForSelectedModule(projectOrganiserViewModel.MismatchModule);
                            else
                            {
                                if (ProjectOrganiserViewModel.Projects[0].HeaderCollection?.Count > 0)
                                {
                                    ProjectOrganiserViewModel.ChosenHeader.IsSelected = true;
                                }
                            }

                        }
                    }
                }
            }
            catch (HeaderISConnectedToAnotherInstanceViaUSBException ex)
            {
                logger.Log(ex, ex.Message, LogLevel.Error);
                messageRepository.AddNewMessage(ex.Message, MessageTypes.Error);
            }
            catch (HeaderISConnectedToAnotherInstanceViaEthernetException ex)
            {
                logger.Log(ex, ex.Message, LogLevel.Error);
                messageRepository.AddNewMessage(ex.Message, MessageTypes.Error);
            }
            catch (Exception ex)
            {
                logger.Log(ex, "Error in MainViewModel : ExecuteUpConfiguration", LogLevel.Error);
                customDialogService.ShowMessageBox(Resources.ErrorWhileExecutingUploadConfiguration, string.Empty, MIOMessageBoxButtons.OK, false);
                if (ex.Message.Equals("Operation not allowed as more than one headers are connected via ethernet"))
                {
                    messageRepository.AddNewMessage("Operation not allowed as more than one headers are connected via ethernet", MessageTypes.Error);
                }
            }
            finally
            {
                isServiceStarted = false;
            }
        }

        /// <summary>
        /// Sends false, so this handler only switches output test mode off on the device.
        /// </summary>
        private async Task ExecuteEnableOutputTest(string m)
        {
            await onlineOperationsService.EnableDisableOutputTestService(false);
        }

        /// <summary>
        /// Writes configuration bytes as &lt;project&gt;_&lt;header user name&gt;.bin. A path
        /// without an extension is treated as a folder; with an extension its directory is used.
        /// For example, project "Plant", header "H1" and path "work\Plant.prj" give
        /// "work\Plant_H1.bin", and path "work" gives the same file. A null or empty path writes
        /// nothing, and write errors are only logged.
        /// </summary>
        private void SaveData(byte[] configData, string projectName, HeaderViewModel header, string path)
        {
            if (string.IsNullOrEmpty(path))
                return;
            try
            {
                string extension = Path.GetExtension(path);
                string configFilePath = string.Empty;
                // Path.GetExtension returns an empty string for a path with no extension, which
                // selects the folder case.
                if (string.IsNullOrEmpty(extension))
                    configFilePath = Path.Combine(path, projectName + '_' + header.UserName + ".bin");
                else
                {
                    configFilePath = Path.GetDirectoryName(path);
                    configFilePath = Path.Combine(configFilePath, projectName + '_' + header.UserName + ".bin");
                }

                FileUtility.SaveData(configData, configFilePath);
                messageRepository.AddNewMessage(string.Format(Resources.ConfigurationFileCreatedAndSaved, configFilePath), MessageTypes.Normal);
            }
            catch(Exception ex)
            {
                logger.Log(ex, Resources.ErrorInMainViewModelSaveData, LogLevel.Error);
            }
        }

        /// <summary>
        /// Same naming and path rules as the header overload, but the file is named after the base
        /// rack's user name.
        /// </summary>
        private void SaveData(byte[] configData, string projectName, BaseRackViewModel chosenBaseRack, string path)
        {
            if (string.IsNullOrEmpty(path))
                return;
            try
            {
                string extension = Path.GetExtension(path);
                string configFilePath = string.Empty;
                if (string.IsNullOrEmpty(extension))
                    configFilePath = Path.Combine(path, projectName + '_' + chosenBaseRack.UserName + ".bin");
                else
                {
                    configFilePath = Path.GetDirectoryName(path);
                    configFilePath = Path.Combine(configFilePath, projectName + '_' + chosenBaseRack.UserName + ".bin");
                }

                FileUtility.SaveData(configData, configFilePath);
                messageRepository.AddNewMessage(string.Format(Resources.ConfigurationFileCreatedAndSaved, configFilePath), MessageTypes.Normal);
            }
            catch(Exception ex)
            {
                logger.Log(ex, Resources.ErrorInMainViewModelSaveData, LogLevel.Error);
            }
        }

        private void CheckBoxValueChanged(NotificationMessage<bool> checkBoxMessage)
        {
            // Keeps the checkbox state from the warning box; ConnectAs reads it before warning
            // again.
            bDoNotShowMsg = checkBoxMessage.Content;
        }

        /// <summary>
        /// Decides whether to show the login dialog before talking to a device, and runs only when
        /// the chosen header's model has security settings. It reads security bytes from the
        /// special settings file, then returns at once if the project remembers the password. With
        /// more than one byte read, a first byte of 1 opens the login dialog and any other value
        /// shows a warning unless suppressed. With fewer bytes, the Enable flag of the first
        /// special setting in the first header description with security settings decides instead.
        /// </summary>
        private void ConnectAs()
        {
            //Check for Password Protection
            if (ProjectOrganiserViewModel?.ChosenHeader.Header.SecuritySettings != null)
            {
                // The numeric arguments are passed as given. The read happens before the
                // remember-password check, so it runs even when no dialog follows.
                var securityResult = SecurityFunctionViewModel.ReadMemoryService(Infrastructure.MemoryType.File, 15, 8, SpecialSettingFilePath);
                if(ProjectOrganiserViewModel?.ChosenProject.Project.RememberPassword == true) //need to return from here so that login dialog does not open
                {
                    return;
                }
                // A reply of zero or one byte falls back to the description repository instead of
                // the device bytes.
                if (securityResult.Length > 1)
                {

                    bool isPasswordProtected = (securityResult[0] == 1);
                    if (isPasswordProtected)
                    {
                        customDialogService.ShowDialog(typeof(ConnectView), new object[] { new ConnectAsViewModel(ProjectOrganiserViewModel, customDialogService) });
                    }
                    else
                    {
                        // The last argument shows the box's checkbox, whose state comes back
                        // through CheckBoxValueChanged and sets bDoNotShowMsg.
                        if(!bDoNotShowMsg)
                            customDialogService.ShowMessageBox(Resources.PasswordProtectionNotEnabledOnDevice + Environment.NewLine + Resources.SomedeviceFeaturesWillNotAvailableLoginType, Resources.Warning, MIOMessageBoxButtons.OK , true);
                    }
                }
                else
                {
                    // Takes the first special setting of the first header description that has
                    // security settings.
                    var firstspecialSetting = HeaderReposiratory.HeaderDeviceDescriptionCollection.Where(h=>h.General.SecuritySettings!=null)?.Select(hInfo => hInfo.General.SecuritySettings.SpecialSettings).ToList()[0][0];
                    bool isPasswordProtected = firstspecialSetting.Enable;
                    if (isPasswordProtected)
                    {
                        customDialogService.ShowDialog(typeof(ConnectView), new object[] { new ConnectAsViewModel(ProjectOrganiserViewModel, customDialogService) });
                    }
                    else
                    {
                        if(!bDoNotShowMsg)
                            customDialogService.ShowMessageBox(Resources.PasswordProtectionNotEnabledOnDevice + Environment.NewLine + Resources.SomedeviceFeaturesWillNotAvailableLoginType, Resources.Warning, MIOMessageBoxButtons.OK, true);
                    }
                }
            }
        }
        #endregion

        #region Commands

        #region SelectionChangedCommand
        /// <summary>
        /// Gets the SelectionChangedCommand.
        /// </summary>
        public ICommand SelectionChangedCommand { get; set; }

        #endregion

        #region ClosingCommand
        /// <summary>
        /// Gets the ClosingCommand.
        /// </summary>
        public ICommand ClosingCommand { get; set; }

        #endregion

        #region LoadedCommand
        /// <summary>
        /// Gets the LoadedCommand.
        /// </summary>
        public ICommand LoadedCommand { get; set; }

        #endregion


        #endregion

        /// <summary>
        /// Keeps WelcomeTitle in step with the organiser: a Projects change rebuilds it with the
        /// first project's name, and an IsDirty change adds or removes a trailing '*'.
        /// </summary>
        private void ProjectOrganiserViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Projects")
            {
                string projectName = ProjectOrganiserViewModel.Projects?.Count > 0 ? ProjectOrganiserViewModel.Projects[0]?.ProjectName : string.Empty;
                WelcomeTitle = string.Empty;
                // Project "Plant" gives "Modular IO Configurator : Plant"; no project or an empty
                // name gives the plain title. Setting it empty first makes Set raise a change even
                // when the rebuilt title equals the old one, and any '*' is dropped.
                WelcomeTitle = !string.IsNullOrEmpty(projectName) ? "Modular IO Configurator : " + projectName : "Modular IO Configurator";
            }
            if (e.PropertyName == "IsDirty")
            {
                if (!string.IsNullOrEmpty(WelcomeTitle))
                {
                    if (ProjectOrganiserViewModel.IsDirty)
                    {
                        // Appended only once, so repeated dirty notifications do not stack; "… :
                        // Plant" becomes "… : Plant*".
                        if (WelcomeTitle[WelcomeTitle.Length - 1] != '*')
                            WelcomeTitle += '*';
                    }
                    else
                    {
                        // Removes exactly one trailing '*' when the project becomes clean.
                        if (WelcomeTitle[WelcomeTitle.Length - 1] == '*')
                            WelcomeTitle = WelcomeTitle.Remove(WelcomeTitle.Length - 1);
                    }
                }
            }
        }

        /// <summary>
        /// Forwards the Tag of the first added C1TabItem as a string on the "TabChanged" token.
        /// Non-null args with no added items return early. A null Tag becomes an empty string
        /// through Convert.ToString.
        /// </summary>
        private void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            if (e != null && e.AddedItems?.Count <= 0)
                return;
            Messenger.Default.Send(Convert.ToString(((C1TabItem)e.AddedItems[0]).Tag), "TabChanged");
        }

        /// <summary>
        /// Only a dirty project triggers anything; a clean project closes with no prompt and no
        /// disconnect. When the project is dirty, the first project is disconnected afterwards if
        /// it is online. That happens after Yes, No or Cancel, even when the close itself is
        /// cancelled.
        /// </summary>
        private async void OnClosing(CancelEventArgs e)
        {
            try
            {
                if (ProjectOrganiserViewModel.IsDirty)
                {
                    bool? dialogResult = customDialogService.ShowMessageBox(Resources.ProjectIsChangedWantToSaveChangedData, Resources.Warning, MIOMessageBoxButtons.YesNoCancel, false);
                    // Answering No marks the project clean and lets the window close without
                    // saving; Cancel keeps the window open; Yes saves. All of it is done before
                    // the await below.
                    if (dialogResult != null && (bool)dialogResult != true)
                    {
                        ProjectOrganiserViewModel.IsDirty = false;
                    }
                    else if (dialogResult == null)
                    {
                        //cancel the close method
                        e.Cancel = true;
                    }
                    else
                    {
                        ProjectOrganiserViewModel.ExecuteSaveProject();
                    }
                    // ExecuteDisconnect is awaited only after e.Cancel has been decided.
                    if (projectOrganiserViewModel.Projects != null && projectOrganiserViewModel.Projects.Count() > 0 && projectOrganiserViewModel.Projects[0].IsOnline)
                        await ExecuteDisconnect();
                }

            }
            catch(Exception ex)
            {
                logger.Log(ex, ex.Message, LogLevel.Error);
            }
        }

        /// <summary>
        /// MvvmLight's ViewModelBase.Cleanup unregisters this instance from its messenger, which
        /// drops the registrations made in the constructor and RegisterMessages.
        /// </summary>
        public override void Cleanup()
        {
            base.Cleanup();
        }

    }
}
