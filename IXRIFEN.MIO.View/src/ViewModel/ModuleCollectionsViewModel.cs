/*
 * Named group of module view models shown as one tree node, as built by BaseRackViewModel;
 * ContainsItems is computed from SubModules on each read.
 */
using System.Collections.ObjectModel;

namespace IXRIFEN.MIO.View.ViewModel
{
    public class ModuleCollectionsViewModel : TreeNodeViewModel
    {
        private string moduleGroupName;

        public string ModuleGroupName
        {
            get
            {
                return moduleGroupName;
            }
            set
            {
                moduleGroupName = value;
                RaisePropertyChanged("ModuleGroupName");
            }
        }

        public bool ContainsItems
        {
            get
            {
                // False both for a null list and an empty one; true only when at least one module
                // is present.
                if (SubModules != null)
                {
                    if (SubModules.Count != 0)
                    {
                        return true;
                    }
                    return false;
                }
                return false;
            }
        }

        /// <summary>
        /// Public field behind SubModules; assigning it directly skips the change notification the
        /// property raises.
        /// </summary>
        public ObservableCollection<ModuleViewModel> subModules;
        public ObservableCollection<ModuleViewModel> SubModules
        {
            get
            {
                return subModules;
            }
            set
            {
                subModules = value;
                RaisePropertyChanged("SubModules");
            }
        }
    }
}
