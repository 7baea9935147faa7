/*
 * Wraps a BaseRackModel for the tree view, exposing its fields as bindable properties and grouping
 * its child modules into view-model collections. The constructor builds the groups once from the
 * model: an "Assembly Modules" group that is always present, and an "IO Modules" group only when
 * the model's IO collection has items. Most properties read and write straight through to the
 * model and then raise change notifications. The model's PropertiesChanged event carries
 * model-side changes back. PrimaryHeader searches the assembly group, and MaxNumberOfIOModules
 * reads through the header it finds.
 */
using IXRIFEN.MIO.DataControl.Models;
using IXRIFEN.MIO.DataControlLogic.Models;
using System.Linq;
using System.Collections.ObjectModel;
using System;
using IXRIFEN.MIO.DataControlLogic;

namespace IXRIFEN.MIO.View.ViewModel
{
    public class BaseRackViewModel : HeaderViewModel
    {
        /// <summary>
        /// Backing field that the pass-through properties read directly, so it must be set before
        /// any of them is used, which the constructor does first.
        /// </summary>
        private BaseRackModel baseRackModel;
        /// <summary>
        /// Public field behind SubModulesGroups; writing it directly skips the change notification
        /// the property raises.
        /// </summary>
        public ObservableCollection<ModuleCollectionsViewModel> subModulesGroups;


        public BaseRackViewModel(BaseRackModel baseRack, ProjectViewModel parent)
        {
            BaseRackModel = baseRack;
            this.Project = parent;
            // Nothing in this class rebuilds these groups after construction.
            SubModulesGroups = new ObservableCollection<ModuleCollectionsViewModel>();

            ModuleCollectionsViewModel moduleCollection = new ModuleCollectionsViewModel();
            moduleCollection.ModuleGroupName = "Assembly Modules";
            moduleCollection.SubModules = new ObservableCollection<ModuleViewModel>();
            // Each assembly module is wrapped according to its runtime type; items that are
            // neither IOModuleModel nor HeaderModel are skipped.
            foreach (var subModule in baseRack.AssemblyModules)
            {
                if (subModule is IOModuleModel)
                {
                    moduleCollection.SubModules.Add(new IOModuleViewModel((IOModuleModel)subModule, this));
                }

                if (subModule is HeaderModel)
                {
                    moduleCollection.SubModules.Add(new HeaderViewModel((HeaderModel)subModule, this));
                }
            }
            // The group is added even when empty, and PrimaryHeader relies on finding it by name.
            SubModulesGroups.Add(moduleCollection);

            // A null or empty IO collection produces no IO group, so SubModulesGroups then has a
            // single entry.
            if (baseRack.IOModuleCollection != null && baseRack.IOModuleCollection.Count > 0)
            {
                ModuleCollectionsViewModel ioModuleCollection = new ModuleCollectionsViewModel() { ModuleGroupName = "IO Modules", SubModules = new ObservableCollection<ModuleViewModel>() };

                foreach (var subModule in baseRack.IOModuleCollection)
                {
                    ioModuleCollection.SubModules.Add(new IOModuleViewModel(subModule, this));
                }
                SubModulesGroups.Add(ioModuleCollection);
            }

            BaseRackModel.PropertiesChanged += BaseRack_PropertiesChanged;
        }
        private void BaseRack_PropertiesChanged(object sender, EventArgs e)
        {
            // The model already holds the new user name, so the change is raised directly
            // rather than through the setter, which compares before writing.
            RaisePropertyChanged("UserName");
            // A null sender yields null here through the null-conditional access.
            StationNumber = ((BaseRackModel)sender)?.StationNumber;
        }
        public ObservableCollection<ModuleCollectionsViewModel> SubModulesGroups
        {
            get { return subModulesGroups; }
            set
            {
                subModulesGroups = value;
                RaisePropertyChanged("SubModulesGroups");
            }
        }

        public BaseRackModel BaseRackModel
        {
            get { return baseRackModel; }
            set
            {
                baseRackModel = value;
                RaisePropertyChanged("BaseRackModel");
            }
        }

        public override string OrderingCode
        {
            get
            {
                return baseRackModel.OrderingCode;
            }
            set
            {
                baseRackModel.OrderingCode = value;
                RaisePropertyChanged("OrderingCode");
            }
        }
        public string AssemblyVariant
        {
            get
            {
                return baseRackModel.AssemblyVariant;
            }
            set
            {
                baseRackModel.AssemblyVariant = value;
                RaisePropertyChanged("AssemblyVariant");
            }
        }

        public override string Description
        {
            get
            {
                return baseRackModel.Description;
            }
            set
            {
                baseRackModel.Description = value;
                RaisePropertyChanged("Description");
            }
        }

        public string Name
        {
            get
            {
                return baseRackModel.Name;
            }
        }

        public string UserName
        {
            // Falls back to the ordering code when no user name is stored, e.g. UserName null and
            // OrderingCode set shows the ordering code.
            get { return BaseRackModel.UserName ?? BaseRackModel.OrderingCode; }
            set
            {
                // Compares against the stored name, not the displayed fallback, so writing the
                // ordering code while UserName is null stores it explicitly.
                if (BaseRackModel.UserName != value)
                {
                    BaseRackModel.UserName = value;
                    RaisePropertyChanged("UserName");
                }
            }
        }

        public HeaderViewModel PrimaryHeader
        {
            get
            {
                // Matches the group name case-insensitively, then returns the first header flagged
                // primary, or null when the group has none; it requires the assembly group to be
                // present in SubModulesGroups.
                return SubModulesGroups.FirstOrDefault(sm => sm.ModuleGroupName.ToLower().Equals("Assembly Modules".ToLower())).SubModules.Where(m => m is HeaderViewModel).Select(h => (HeaderViewModel)h).FirstOrDefault(h => h.IsPrimaryHeader);
            }
        }

        public int MaxNumberOfIOModules
        {
            get
            {
                // Requires PrimaryHeader to be non-null; with no primary header in the assembly
                // group this access throws.
                return PrimaryHeader.Header.MaxNumberOfIOModules;
            }
        }

    }
}
