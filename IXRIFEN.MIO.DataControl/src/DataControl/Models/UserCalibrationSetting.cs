/*
 * A bindable calibration setting: a number, a name, a value and a unit. Each setter stores its
 * field and then raises PropertyChanged with the property's name, even when the value has not
 * changed. The constructor writes the fields directly, so no notifications are raised during
 * construction.
 */
using GalaSoft.MvvmLight;

namespace IXRIFEN.MIO.DataControl.Models
{
    public class UserCalibrationSetting : ObservableObject
    {
        private int settingsNumber;
        private string setting;
        private string settingValue;
        private string unit;

        public UserCalibrationSetting(int settingsNumber, string setting, string settingValue, string unit)
        {
            this.settingsNumber = settingsNumber;
            this.setting = setting;
            this.settingValue = settingValue;
            this.unit = unit;
        }

        /// <summary>
        /// Backed by settingsNumber; the event name must match the property name, so renaming the
        /// property means updating the string too.
        /// </summary>
        public int SettingNumber
        {
            get
            {
                return this.settingsNumber;
            }
            set
            {
                this.settingsNumber = value;
                this.RaisePropertyChanged("SettingNumber");
            }
        }

        public string Setting
        {
            get
            {
                return this.setting;
            }
            set
            {
                this.setting = value;
                this.RaisePropertyChanged("Setting");
            }
        }

        /// <summary>
        /// Backed by settingValue and announced as "Value"; the value is kept as a string, not
        /// parsed.
        /// </summary>
        public string Value
        {
            get
            {
                return this.settingValue;
            }
            set
            {
                this.settingValue = value;
                this.RaisePropertyChanged("Value");
            }
        }

        public string Unit
        {
            get
            {
                return this.unit;
            }
            set
            {
                this.unit = value;
                this.RaisePropertyChanged("Unit");
            }
        }

    }
}
