/*
 * Holds the diagnostic details of one slot as strings and raises a change notification whenever
 * any of them is set, so bound views refresh. Every setter stores the value and then raises
 * PropertyChanged with the property's name. There is no equality check, so assigning the same
 * value again still notifies. ShowDescriptionCommand is the one property that raises nothing when
 * replaced.
 */
using GalaSoft.MvvmLight;
using System.Windows.Input;

namespace IXRIFEN.MIO.DataControlLogic.Models
{
    public class DiagnosticInfo : ObservableObject
    {
        #region Private variables
        /// <summary>
        /// Backing fields, each read and written only through its matching property; all start as
        /// null.
        /// </summary>
        private string slotNo;
        private string vendor;
        private string configuredModule;
        private string presentModule;
        private string configuredModuleVersion;
        private string presentModuleVersion;
        private string hardwareVersion;
        private string firmwareVersion;
        private string backplaneBusVersion;
        private string slotErrorCode;
        private string description;
        #endregion

        #region Properties

        /// <summary>
        /// Replacing the command raises no change notification, so a command assigned after binding
        /// is not announced to the view.
        /// </summary>
        public ICommand ShowDescriptionCommand { get; set; }

        /// <summary>
        /// Gets slot number
        /// </summary>
        public string SlotNo
        {
            get => slotNo;
            set
            {
                // The field is stored before notifying, so handlers that read SlotNo see the new
                // value.
                slotNo = value;
                RaisePropertyChanged("SlotNo");
            }
        }

        /// <summary>
        /// Gets vendor
        /// </summary>
        public string Vendor
        {
            get => vendor;
            set
            {
                vendor = value;
                RaisePropertyChanged("Vendor");
            }
        }

        /// <summary>
        /// Gets configured module
        /// </summary>
        public string ConfiguredModule
        {
            get => configuredModule;
            set
            {
                configuredModule = value;
                RaisePropertyChanged("ConfiguredModule");
            }
        }

        /// <summary>
        /// Gets present module
        /// </summary>
        public string PresentdModule
        {
            get => presentModule;
            set
            {
                presentModule = value;
                // The raised name must match the property name exactly, including its spelling
                // PresentdModule, or bindings to it will not update.
                RaisePropertyChanged("PresentdModule");
            }
        }

        /// <summary>
        /// Gets configured module version
        /// </summary>
        public string ConfiguredModuleVersion
        {
            get => configuredModuleVersion;
            set
            {
                configuredModuleVersion = value;
                RaisePropertyChanged("ConfiguredModuleVersion");
            }
        }

        /// <summary>
        /// Gets present module version
        /// </summary>
        public string PresentModuleVersion
        {
            get => presentModuleVersion;
            set
            {
                presentModuleVersion = value;
                RaisePropertyChanged("PresentModuleVersion");
            }
        }

        /// <summary>
        /// Gets hardware version
        /// </summary>
        public string HardwareVersion
        {
            get => hardwareVersion;
            set
            {
                hardwareVersion = value;
                RaisePropertyChanged("HardwareVersion");
            }
        }

        /// <summary>
        /// Gets firmware version
        /// </summary>
        public string FirmwareVersion
        {
            get => firmwareVersion;
            set
            {
                firmwareVersion = value;
                RaisePropertyChanged("FirmwareVersion");
            }
        }

        /// <summary>
        /// Gets backplane bus version
        /// </summary>
        public string BackplaneBusVersion
        {
            get => backplaneBusVersion;
            set
            {
                backplaneBusVersion = value;
                RaisePropertyChanged("BackplaneBusVersion");
            }
        }

        /// <summary>
        /// Gets slot error code
        /// </summary>
        public string SlotErrorCode
        {
            get => slotErrorCode;
            set
            {
                // Kept as a string, so no parsing or range check of the error code happens here.
                slotErrorCode = value;
                RaisePropertyChanged("SlotErrorCode");
            }
        }

        /// <summary>
        /// Gets description
        /// </summary>
        public string Description
        {
            get => description;
            set
            {
                // Plain text here, unlike the Description objects used by other models.
                description = value;
                RaisePropertyChanged("Description");
            }
        }
        #endregion
    }
}
