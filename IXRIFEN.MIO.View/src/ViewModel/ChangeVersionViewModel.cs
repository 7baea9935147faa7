/*
 * Drives a dialog that moves one header or IO module to another device version. The constructor
 * reads the module's model, station name and current version from the given view model, and it
 * offers every other available version with the first one preselected. Replacing first checks
 * whether the chosen header version can hold the station's reserved IO modules and warns if it
 * cannot; it then opens a confirmation dialog with this view model as its argument. Each of the
 * two final commands applies the change through the project management service, closes the dialog
 * and raises CloseSignal for the bound window.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using IXRIFEN.MIO.DataControlLogic.Models;
using IXRIFEN.MIO.Infrastructure;
using IXRIFEN.MIO.View.Properties;
using IXRIFEN.MIO.View.Services;
using IXRIFEN.MIO.View.TreeView;
using IXRIFEN.MIO.View.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace IXRIFEN.MIO.View.ViewModel
{
    public sealed class ChangeVersionViewModel : ViewModelBase
    {
        ICustomDialogService customDialogService;
        IProjectManagementService projetManagementService;
        ProjectOrganiserViewModel projectOrganiserViewModel;

        /// <summary>
        /// Model behind the passed view model. Both final commands do nothing while it is null,
        /// which is the case when the view model is neither a HeaderViewModel nor an
        /// IOModuleViewModel.
        /// </summary>
        ModuleModel module;
        bool closeSignal, reserveModulePresent;

        /// <summary>
        /// Both commands pass this value unchanged to ChangeModuleVersionService, and nothing in
        /// this class sets it.
        /// </summary>
        public bool IsReplaceAll { get; set; }

        public string UserName { get; }
        public string SlotNo { get; }

        public string OrderingCode { get; }
        public string VersionInfo { get; }

        public string SelectedVersion { get; set; }

        public string SelectedVersionText { get; set; }

        public List<string> VersionsList { get; set; }

        public bool IsInvokedFromCM { get; set; } = false;

        public ICommand ReplaceDeviceVerCommand { get; set; }

        public ICommand ResetToDefaultCommand { get; set; }

        public ICommand KeepOriginalCommand { get; set; }

        ModuleViewModel moduleVM { get; }

        public bool CloseSignal
        {
            get { return closeSignal; }
            // MvvmLight's Set raises PropertyChanged only when the value changes, so setting true
            // twice notifies once.
            set { Set(() => CloseSignal, ref closeSignal, value); }
        }

        /// <summary>
        /// Returns before any assignment when the dialog service or the version list is null, which
        /// leaves every property and command unset.
        /// </summary>
        public ChangeVersionViewModel(ModuleViewModel module, IList<string> availableVersions, IProjectManagementService projetManagementService, ICustomDialogService customDialogService, ProjectOrganiserViewModel projectOrganiserViewModel, bool isInvokedFromCM = false)
        {
            if (customDialogService == null)
            {
                return;
            }
            if (availableVersions == null)
            {
                return;
            }
            this.projetManagementService = projetManagementService;
            this.customDialogService = customDialogService;
            this.projectOrganiserViewModel = projectOrganiserViewModel;
            this.IsInvokedFromCM = isInvokedFromCM;
            // Any subtype of HeaderViewModel takes this branch, BaseRackViewModel included, since
            // it is cast from HeaderViewModel collections in the enquiry code.
            if (module is HeaderViewModel)
            {
                moduleVM = (HeaderViewModel)module;
                this.module = ((HeaderViewModel)module).Header;
                this.UserName = module.UserName;
            }
            else
            if (module is IOModuleViewModel)
            {
                moduleVM = (IOModuleViewModel)module;
                this.module = ((IOModuleViewModel)module).IOModule;
                // The station name comes from the owning header. The exact-type test means only a
                // header whose runtime type is BaseRackViewModel is read through that type's
                // UserName.
                this.UserName = ((IOModuleViewModel)module).Header.GetType().Equals(typeof(BaseRackViewModel)) ? ((BaseRackViewModel)((IOModuleViewModel)module).Header).UserName : ((IOModuleViewModel)module).Header.UserName;
            }
            this.SlotNo = module?.SlotNo.ToString();
            this.OrderingCode = module?.OrderingCode;
            this.VersionInfo = module.VersionInfo;
            // Removes the current version from the caller's own list, so the dialog never offers a
            // no-op change. For example, ["1.0","1.1","2.0"] with current "1.1" leaves
            // ["1.0","2.0"], and "1.0" is preselected.
            availableVersions.Remove(VersionInfo);
            VersionsList = availableVersions.ToList();
            // At least one version must remain after the removal, because an empty list makes this
            // index throw.
            SelectedVersion = VersionsList[0];
            this.customDialogService = customDialogService;
            ReplaceDeviceVerCommand = new RelayCommand(() => ReplaceDeviceVersion());

            ResetToDefaultCommand = new RelayCommand(() => ResetToDefault());

            KeepOriginalCommand = new RelayCommand(() => KeepOriginal());
        }

        void ReplaceDeviceVersion()
        {
            // Formatted from the current and chosen versions on each run, so it follows the latest
            // selection.
            this.SelectedVersionText = string.Format(Resources.ChangingModuleVersion, VersionInfo, SelectedVersion);
            if (this.CheckForReservedModule())
            {
                customDialogService.ShowDialog(typeof(ConfirmReplaceParameters), new object[] { this });
            }
            else
            {
                // Only an explicit Yes continues to the confirmation. No, or a box closed without
                // an answer (null), just raises CloseSignal.
                bool? ret = customDialogService.ShowMessageBox(Resources.TheSelectedHeaderModuleVersionDoesNotSupportTheReservedIOModuleFeature, Resources.Warning, MIOMessageBoxButtons.YesNo);

                if (ret.HasValue && ret.Value)
                {
                    customDialogService.ShowDialog(typeof(ConfirmReplaceParameters), new object[] { this });
                }
                else
                {
                    CloseSignal = true;
                }
            }
        }

        /// <summary>
        /// Returns false only when all of these hold: the module is a HeaderModel, the description
        /// for its ordering code and the selected version does not support reserved modules, the
        /// module does not require a header assembly, and at least one of its IO modules is
        /// reserved. Every other case returns true, IO modules included.
        /// </summary>
        public bool CheckForReservedModule()
        {
            try
            {
                HeaderInfo newModule = (from h in HeaderReposiratory.HeaderDeviceDescriptionCollection
                                        where h.General.OrderingCode.Equals(module.OrderingCode) && h.General.Version.Equals(SelectedVersion)
                                        select h).FirstOrDefault();
                if (module is HeaderModel)
                {
                    if (newModule.General.ReservedModuleSupported || module.RequiresHeaderAssembly)
                    {
                        return true;
                    }
                    else
                    {
                        return ((HeaderModel)module).IOModuleCollection.Where(ioModule => ioModule.IsReserved).Count() == 0;
                    }
                }
                return true;
            }
            catch (Exception)
            {
                throw;
            }

        }

        public void ResetToDefault()
        {
            if (module == null)
            {
                return;
            }

            // Differs from KeepOriginal only in the fourth argument, which is true here and false
            // there. The service call runs before the dialog closes.
            projetManagementService.ChangeModuleVersionService(module, SelectedVersion, IsReplaceAll, true, IsInvokedFromCM);

            customDialogService.CloseDialog();
            CloseSignal = true;
        }

        public void KeepOriginal()
        {
            if (module == null)
            {
                return;
            }
            projetManagementService.ChangeModuleVersionService(module, SelectedVersion, IsReplaceAll, false, IsInvokedFromCM);
            customDialogService.CloseDialog();
            CloseSignal = true;
        }
    }
}
