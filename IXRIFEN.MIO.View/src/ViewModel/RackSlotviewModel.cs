using GalaSoft.MvvmLight;
using System.Collections.Generic;

namespace IXRIFEN.MIO.View.ViewModel
{
    /// <summary>
    /// Holds one rack position and the module plugged into it. CanChange and CanDelete drive what
    /// ExecuteRackModuleChange does on click.
    /// </summary>
    public class RackSlotViewModel : ViewModelBase
    {
        private bool canChange;
        private bool canDelete;
        private ModuleViewModel insertedModule;

      
        /// <summary>
        /// Index of the slot in the rack
        /// </summary>
        public int RackSlotIndex { get; set; }

        /// <summary>
        /// Physical slot no
        /// </summary>
        public int SlotNo { get; set; }

        /// <summary>
        /// List of supported modules
        /// </summary>
        public List<int> SupportedModules { get; set; }
     
        /// <summary>
        /// Copied from the rack's slot layout. The primary header slot has both edit flags set
        /// false.
        /// </summary>
        public bool IsPrimaryHeader { get; set; }

        /// <summary>
        /// Flag represents whether the module in the slot can be changed
        /// </summary>
        /// <remarks>
        /// If PH can not change
        /// </remarks>
        public bool CanChange
        {
            get
            {
                return canChange;
            }
            set
            {
                canChange = value;
                RaisePropertyChanged("CanChange");
            }
        }
        
        /// <summary>
        /// Flag represents whether the module in the slot can be removed
        /// </summary>
        /// <remarks>
        /// If PH can not delete
        /// </remarks>
        public bool CanDelete
        {
            get
            {
                return canDelete;
            }
            set
            {
                canDelete = value;
                RaisePropertyChanged("CanDelete");
            }
        }

        /// <summary>
        /// Represents logical positon of module in assembly
        /// </summary>
        public string SystemModuleSlotNo { get; set; }

        /// <summary>
        /// Module that needs to be plugged in
        /// </summary>
        /// <remarks>
        /// This can be either Header or IOModule
        /// </remarks>
        public ModuleViewModel InsertedModule
        {
            get
            {
                return insertedModule;
            }
            set
            {
                insertedModule = value;
                RaisePropertyChanged("InsertedModule");
            }
        }
     }
}
