using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using IXRIFEN.MIO.DataControl.Models;
using IXRIFEN.MIO.DataControlLogic.Models;
using IXRIFEN.MIO.Infrastructure;
using IXRIFEN.MIO.View.Properties;
using IXRIFEN.MIO.View.Services;

namespace IXRIFEN.MIO.View.ViewModel
{
    /// <summary>
    /// The module picker of AddModuleView. It lists the catalogue's I/O modules by group, ordering code and version
    /// (newest first); the view announces the picked one with the "IOModuleSelectionChanged" message. Opened for a
    /// header or base rack it adds the module at the end, opened from a module it adds it after that module, opened to
    /// edit a module it renames it, and opened for a rack slot it only hands the picked module back (Change).
    /// </summary>
    public sealed class AddModuleViewModel : ViewModelBase
    {
        private readonly ICustomDialogService customDialogService;
        private readonly IProjectManagementService projectManagementService;
        private readonly HeaderViewModel header;
        private readonly IOModuleViewModel ioModule;
        private readonly bool isEdit;
        private IOModuleViewModel selectedIOModule;
        private string userName;
        private bool closeSignal;

        /// <summary>
        /// Adds to the end of header, a header or a base rack; chosenHeader stands in when header is null.
        /// </summary>
        public AddModuleViewModel(HeaderViewModel header, IMessageDialogService messageDialogService, ICustomDialogService customDialogService,
            IProjectManagementService projectManagementService, HeaderViewModel chosenHeader)
            : this(HeaderModules(), Resources.Add)
        {
            this.customDialogService = customDialogService;
            this.projectManagementService = projectManagementService;
            this.header = header ?? chosenHeader;
        }

        /// <summary>
        /// Adds after ioModule in its header or base rack, or renames ioModule when isEdit is set.
        /// </summary>
        public AddModuleViewModel(IOModuleViewModel ioModule, IMessageDialogService messageDialogService, ICustomDialogService customDialogService,
            IProjectManagementService projectManagementService, HeaderViewModel chosenHeader, bool isEdit = false)
            : this(isEdit ? Enumerable.Empty<ModuleInfo>() : HeaderModules(), isEdit ? Resources.OK : Resources.Add)
        {
            this.customDialogService = customDialogService;
            this.projectManagementService = projectManagementService;
            this.ioModule = ioModule;
            this.header = ioModule?.Header ?? chosenHeader;
            this.isEdit = isEdit;
            if (isEdit)
            {
                SelectedIOModule = ioModule;
                UserName = ioModule?.UserName;
            }
        }

        /// <summary>
        /// Picks a module for a rack slot from the module types the slot supports; nothing is added.
        /// </summary>
        public AddModuleViewModel(List<int> supportedModules)
            : this(IOModuleReposiratory.IOModulerDeviceDescriptionCollection.Where(m => supportedModules?.Contains(m.General.ModuleType) == true), Resources.Change)
        {
        }

        private AddModuleViewModel(IEnumerable<ModuleInfo> modules, string buttonText)
        {
            ButtonText = buttonText;
            ModuleCollection = modules.Select(m => new IOModuleViewModel(new IOModuleModel(m)))
                .GroupBy(m => m.IOModule.Group?.ToString() ?? string.Empty).OrderBy(g => g.Key)
                .Select(g => new KeyValuePair<string, List<KeyValuePair<string, List<IOModuleViewModel>>>>(g.Key,
                    g.GroupBy(m => m.OrderingCode).Select(o => new KeyValuePair<string, List<IOModuleViewModel>>(o.Key,
                        o.OrderByDescending(m => m.VersionInfo).ToList())).ToList()))
                .ToList();
            MessengerInstance.Register<NotificationMessage<IOModuleViewModel>>(this, "IOModuleSelectionChanged", message =>
            {
                if (!isEdit && message?.Content != null)
                {
                    SelectedIOModule = message.Content;
                    UserName = DefaultUserName();
                }
            });
            AddCommand = new RelayCommand(Add);
        }

        /// <summary>
        /// Groups of modules, each by ordering code with its versions.
        /// </summary>
        public List<KeyValuePair<string, List<KeyValuePair<string, List<IOModuleViewModel>>>>> ModuleCollection { get; }

        public IOModuleViewModel SelectedIOModule
        {
            get { return selectedIOModule; }
            set { Set(() => SelectedIOModule, ref selectedIOModule, value); }
        }

        public string UserName
        {
            get { return userName; }
            set { Set(() => UserName, ref userName, value); }
        }

        public string ButtonText { get; }

        /// <summary>
        /// Set when a rack slot's module was picked with Change.
        /// </summary>
        public bool IsChangeButtonClicked { get; private set; }

        public bool CloseSignal
        {
            get { return closeSignal; }
            set { Set(() => CloseSignal, ref closeSignal, value); }
        }

        public ICommand AddCommand { get; }

        /// <summary>
        /// Ends the "IOModuleSelectionChanged" registration when the view closes.
        /// </summary>
        public void UnregisterMessage()
        {
            MessengerInstance.Unregister(this);
        }

        /// <summary>
        /// The header or base rack model the module goes to; null for a rack slot.
        /// </summary>
        private HeaderModel Parent => header is BaseRackViewModel rack ? rack.BaseRackModel : header?.Header;

        /// <summary>
        /// Ordering code and the position the module takes, as scanned modules are named; a rack slot's module keeps
        /// its ordering code (the rack adds the slot).
        /// </summary>
        private string DefaultUserName()
        {
            if (Parent == null)
            {
                return SelectedIOModule.OrderingCode;
            }
            int position = ioModule == null ? Parent.IOModuleCollection.Count + 1 : Parent.IOModuleCollection.IndexOf(ioModule.IOModule) + 2;
            return SelectedIOModule.OrderingCode + "_" + position;
        }

        /// <summary>
        /// The modules a header takes: every catalogue I/O module except those of the types that only the slots of a base
        /// rack take.
        /// </summary>
        private static IEnumerable<ModuleInfo> HeaderModules()
        {
            var rackModuleTypes = BaseRackReposiratory.BaseRackDescriptionCollection.SelectMany(r => r.SlotConfig.RackSlots).SelectMany(s => s.SupportedModules).ToList();
            return IOModuleReposiratory.IOModulerDeviceDescriptionCollection.Where(m => !rackModuleTypes.Contains(m.General.ModuleType));
        }

        private void Add()
        {
            if (SelectedIOModule == null)
            {
                customDialogService?.ShowMessageBox(Resources.PleaseSelectModule_, Resources.Error, MIOMessageBoxButtons.Ok);
                return;
            }
            if (projectManagementService == null)
            {
                // The rack slot takes the picked module under the name given here.
                SelectedIOModule.UserName = UserName;
                IsChangeButtonClicked = true;
                CloseSignal = true;
                return;
            }
            HeaderModel parent = Parent;
            if (parent == null || !ValidateUserName(parent))
            {
                return;
            }
            if (isEdit)
            {
                // A base rack's own ordering code hides the header's, which a rack leaves empty.
                projectManagementService.EditIOModuleService(ioModule.OrderingCode, ioModule.VersionInfo, ioModule.UserName, UserName,
                    (parent as BaseRackModel)?.OrderingCode ?? parent.OrderingCode, parent.VersionInfo, parent.UserName);
                CloseSignal = true;
                return;
            }

            IOModuleModel newModule = new IOModuleModel(IOModuleReposiratory.IOModulerDeviceDescriptionCollection.First(m =>
                m.General.OrderingCode == SelectedIOModule.OrderingCode && m.General.Version == SelectedIOModule.VersionInfo)) { UserName = UserName };
            bool checkStatus = true;
            float maxPower = 0, powerAfterAdding = 0;
            int errorAtSlot = 0;
            // The checks run on the header (end of the list) or after the module the dialog was opened from.
            if (ioModule != null)
            {
                projectManagementService.SystemPowerConsumptionCheckBeforeAdding(ioModule.IOModule, newModule, ref checkStatus, ref maxPower, ref powerAfterAdding, 1);
            }
            else if (parent is BaseRackModel rackModel)
            {
                projectManagementService.SystemPowerConsumptionCheckBeforeAdding(rackModel, newModule, ref checkStatus, ref maxPower, ref powerAfterAdding, 1);
            }
            else
            {
                projectManagementService.SystemPowerConsumptionCheckBeforeAdding(parent, newModule, ref checkStatus, ref maxPower, ref powerAfterAdding, 1);
            }
            if (!checkStatus)
            {
                customDialogService.ShowMessageBox(Resources.CannotAddNewModulesAddSystemPowerExtensionModule, Resources.Error, MIOMessageBoxButtons.Ok);
                return;
            }

            if (ioModule != null)
            {
                projectManagementService.FieldPowerDistributionCheckBeforeAdding(ioModule.IOModule, newModule, ref checkStatus, ref errorAtSlot);
            }
            else if (parent is BaseRackModel rackModel)
            {
                projectManagementService.FieldPowerDistributionCheckBeforeAdding(rackModel, newModule, ref checkStatus, ref errorAtSlot);
            }
            else
            {
                projectManagementService.FieldPowerDistributionCheckBeforeAdding(parent, newModule, ref checkStatus, ref errorAtSlot);
            }
            if (!checkStatus)
            {
                customDialogService.ShowMessageBox(Resources.FieldPowerDistributionErrorDetected, Resources.Error, MIOMessageBoxButtons.Ok);
                return;
            }

            projectManagementService.IOModuleLimitCheck(parent, newModule, ref checkStatus);
            if (!checkStatus)
            {
                customDialogService.ShowMessageBox(Resources.CannotAddModulesMoreThanSpecified, Resources.Error, MIOMessageBoxButtons.Ok);
                return;
            }

            int position = ioModule == null ? -1 : parent.IOModuleCollection.IndexOf(ioModule.IOModule) + 1;
            if (parent is BaseRackModel baseRack)
            {
                projectManagementService.AddIOModuleService(baseRack, newModule, position);
            }
            else
            {
                projectManagementService.AddIOModuleService(parent, newModule, position);
            }
            // The dialog stays open for the next module.
            UserName = DefaultUserName();
        }

        /// <summary>
        /// The user name rules of the header dialog; the name must also be unique among the header's other modules.
        /// </summary>
        private bool ValidateUserName(HeaderModel parent)
        {
            string message = null;
            if (string.IsNullOrEmpty(UserName))
            {
                message = Resources.UserNameCannotBeEmpty;
            }
            else if (UserName.Length > 32)
            {
                message = Resources.MaxCharactersForUserName;
            }
            else if (!Regex.IsMatch(UserName, @"^(?=[a-zA-Z])[-\w.]{0,32}([a-zA-Z\d]|(?<![-.])_)$"))
            {
                message = Resources.UserNameInvalid;
            }
            else if (parent.IOModuleCollection.Any(m => m != ioModule?.IOModule && string.Equals(m.UserName, UserName, StringComparison.InvariantCultureIgnoreCase)))
            {
                message = Resources.UserNameAlreadyExists;
            }
            if (message != null)
            {
                customDialogService.ShowMessageBox(message, Resources.Error, MIOMessageBoxButtons.Ok);
            }
            return message == null;
        }
    }
}
