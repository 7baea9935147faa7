/*
 * Holds a slave station's name, station ID, parameter number and display name as bindable values.
 * The four-argument constructor is the only one, so every instance starts with all four values
 * given.
 */
using GalaSoft.MvvmLight;

namespace IXRIFEN.MIO.DataControl.Models.ModbusEditor
{
    /// <summary>
    /// A slave station of the Modbus editor; Number is the module parameter that stores its station ID.
    /// </summary>
    public class SlaveDevice : ObservableObject
    {
        /// <summary>
        /// The constructor writes the backing fields directly rather than through the setters, so
        /// building a device raises no PropertyChanged. Later assignments through the properties do
        /// notify.
        /// </summary>
        public SlaveDevice(string stationName, int stationID, int number, string displayStationName)
        {
            this.stationName = stationName;
            this.stationID = stationID;
            this.number = number;
            this.displayStationName = displayStationName;
        }

        private string stationName;

        public string StationName
        {
            get { return stationName; }
            set { Set(() => StationName, ref stationName, value); }
        }
        private int stationID;

        public int StationID
        {
            get { return stationID; }
            set { Set(() => StationID, ref stationID, value); }
        }
        private int number;

        public int Number
        {
            get { return number; }
            set { Set(() => Number, ref number, value); }
        }
        private string displayStationName;

        public string DisplayStationName
        {
            get { return displayStationName; }
            set { Set(() => DisplayStationName, ref displayStationName, value); }
        }
    }
}
