/*
 * Holds one row of fieldbus-to-master address mapping for UI binding, built from a master's make
 * and model and one fieldbus memory type. Setting the fieldbus start address or point count
 * recomputes the fieldbus end address. Setting the point count also copies it to the master point
 * count, and setting the master start address recomputes the master end address in the selected
 * device's notation. Choosing a master device resets the master start to "0", which in turn
 * recomputes the master end. Make, model, range and limit properties have plain setters with no
 * change notification.
 */
using GalaSoft.MvvmLight;
using IXRIFEN.MIO.DataControl.Models;
using System;
using System.Collections.Generic;

namespace IXRIFEN.MIO.DataControlLogic.Models
{
    public class MasterPLCMappingSettings : ViewModelBase
    {
        #region FIELDS

        private MasterMemoryType selectedDeviceName;
        private string make;
        private string model;
        private int settingRange;
        private long minimumValue;
        private long maximumValue;
        private int fbPoints;
        private string fbDeviceName;
        private string fbStartAddress;
        private string fbEndAddress;
        private List<MasterMemoryType> mDeviceName;
        private int mPoints;
        private string mStartAddress;
        private string mEndAddress;

        #endregion FIELDS


        #region PROPERTIES

        public MasterMemoryType SelectedDeviceName
        {
            get
            {
                return selectedDeviceName;
            }
            set
            {
                selectedDeviceName = value;
                RaisePropertyChanged("SelectedDeviceName");
                // Resetting the start goes through the MStartAddress setter, so the end is
                // recomputed in the new device's notation; for example, 8 points gives "7" in
                // decimal or "0007" in hex.
                MStartAddress = "0";
            }
        }
        public string Make
        {
            get
            {
                return make;
            }
            set
            {
                make = value;
            }
        }
        public string Model
        {
            get
            {
                return model;
            }
            set
            {
                model = value;
            }
        }
        public int SettingRange
        {
            get
            {
                return settingRange;
            }
            set
            {
                settingRange = value;
            }
        }
        public long MinimumValue
        {
            get
            {
                return minimumValue;
            }
            set
            {
                minimumValue = value;
            }
        }
        public long MaximumValue
        {
            get
            {
                return maximumValue;
            }
            set
            {
                maximumValue = value;
            }
        }
        public int FBPoints
        {
            get
            {
                return fbPoints;
            }
            set
            {
                fbPoints = value;
                RaisePropertyChanged("FBPoints");
                // The master count follows the fieldbus count and is set before the master end is
                // computed below, so that computation uses the new count.
                MPoints = FBPoints;
                if (fbStartAddress != "")
                {
                    // Fieldbus addresses are hex: the start is parsed in base 16 and the end is
                    // start + points - 1 in four hex digits, so "00A0" with 16 points gives
                    // "00AF". With 0 points the end equals the start.
                    if (FBPoints != 0)
                    {
                        FBEndAddress = (Convert.ToInt32(FBStartAddress, 16) + FBPoints - 1).ToString("X4");
                    }
                    else
                    {
                        FBEndAddress = (Convert.ToInt32(FBStartAddress, 16) + FBPoints).ToString("X4");
                    }
                }
                // Requires a selected master device, whose Notation, compared case-insensitively
                // with "hex", decides the output format.
                if(SelectedDeviceName != null && MStartAddress != "")
                {
                    if (SelectedDeviceName.Notation.ToLower().Equals("hex"))
                    {
                        // For example, start "0" with 16 points ends at 15, written "000F" for hex
                        // notation and "15" otherwise.
                        MEndAddress = (int.Parse(MStartAddress) + MPoints - 1).ToString("X4");
                    }
                    else
                    {
                        MEndAddress = (int.Parse(MStartAddress) + MPoints - 1).ToString();
                    }
                }
            }
        }
        public string FBDeviceName
        {
            get
            {
                return fbDeviceName;
            }
            set
            {
                fbDeviceName = value;
            }
        }
        public string FBStartAddress
        {
            get
            {
                return fbStartAddress;
            }
            set
            {
                fbStartAddress = value;
                RaisePropertyChanged("FBStartAddress");
                // An empty start leaves the fieldbus end address as it was.
                if (fbStartAddress != "")
                {
                    if (FBPoints != 0)
                    {
                        FBEndAddress = (Convert.ToInt32(FBStartAddress, 16) + FBPoints - 1).ToString("X4");
                    }
                    else
                    {
                        FBEndAddress = (Convert.ToInt32(FBStartAddress, 16) + FBPoints).ToString("X4");
                    }
                }
            }
        }
        public string FBEndAddress
        {
            get
            {
                return fbEndAddress;
            }
            set
            {
                fbEndAddress = value;
                RaisePropertyChanged("FBEndAddress");
            }
        }
        public List<MasterMemoryType> MDeviceName
        {
            get
            {
                return mDeviceName;
            }
            set
            {
                mDeviceName = value;
            }
        }
        public int MPoints
        {
            get
            {
                return mPoints;
            }
            set
            {
                // Changing the master count alone does not recompute MEndAddress; only the
                // FBPoints and MStartAddress setters do.
                mPoints = value;
                RaisePropertyChanged("MPoints");
            }
        }
        public string MStartAddress
        {
            get
            {
                return mStartAddress;
            }
            set
            {
                mStartAddress = value;
                RaisePropertyChanged("MStartAddress");
                // Without a selected device the end address is not recomputed.
                if(SelectedDeviceName != null)
                {
                    // Same rule as the fieldbus side: the end is start + points - 1, or the start
                    // itself when there are no points.
                    if (MPoints != 0)
                    {
                        if (SelectedDeviceName.Notation.ToLower().Equals("hex"))
                        {
                            MEndAddress = (int.Parse(mStartAddress) + MPoints - 1).ToString("X4");
                        }
                        else
                        {
                            MEndAddress = (int.Parse(mStartAddress) + MPoints - 1).ToString();
                        }
                    }
                    else
                    {
                        if (SelectedDeviceName.Notation.ToLower().Equals("hex"))
                        {
                            MEndAddress = (int.Parse(mStartAddress) + MPoints).ToString("X4");
                        }
                        else
                        {
                            MEndAddress = (int.Parse(mStartAddress) + MPoints).ToString();
                        }
                    }
                }
            }
        }
        public string MEndAddress
        {
            get
            {
                return mEndAddress;
            }
            set
            {
                mEndAddress = value;
                RaisePropertyChanged("MEndAddress");
            }
        }

        #endregion PROPERTIES

        public MasterPLCMappingSettings(MasterInfo mInfo, FieldBusMemoryType fbMT)
        {
            make = mInfo.Make;
            model = mInfo.ModelName;
            fbDeviceName = fbMT.Name;
            // The master device choices are the fieldbus type's own MasterMemoryTypes list, which
            // HeaderReposiratory fills from the .mmd definitions.
            mDeviceName = fbMT.MasterMemoryTypes;
            // Limits and setting unit come from the fieldbus type's edit rule and are only stored
            // here.
            minimumValue = fbMT.EditMethod.Rule.Min;
            maximumValue = fbMT.EditMethod.Rule.Max;
            settingRange = fbMT.SettingUnit;
        }
    }
}
