/*
 * Represents one numbered calibration setting row with a title, a text value and a unit, for data
 * binding. Each property setter stores the new value and raises a change notification, even when
 * the new value equals the old one. The constructor fills the backing fields directly, so creating
 * a row raises no notifications.
 */
using GalaSoft.MvvmLight;

namespace IXRIFEN.MIO.View.ViewModel
{
    public class UserCalibrationSetting : ObservableObject
    {
        private int settingsNumber;

        public int SettingNumber
        {
            get => settingsNumber;
            set
            {
                settingsNumber = value;
                RaisePropertyChanged(nameof(SettingNumber));
            }
        }

        private string setting;

        public string Setting
        {
            get => setting;
            set
            {
                setting = value;
                RaisePropertyChanged(nameof(Setting));
            }
        }

        private string settingValue;

        public string Value
        {
            get => settingValue;
            set
            {
                settingValue = value;
                RaisePropertyChanged(nameof(Value));
            }
        }

        private string unit;

        public string Unit
        {
            get => unit;
            set
            {
                unit = value;
                RaisePropertyChanged(nameof(Unit));
            }
        }

        /// <summary>
        /// Assigns the backing fields rather than the properties, so no PropertyChanged events fire
        /// while the object is being built.
        /// </summary>
        public UserCalibrationSetting(int index, string title, string value, string unit)
        {
            this.settingsNumber = index;
            this.setting = title;
            this.settingValue = value;
            this.unit = unit;
        }
    }
}
