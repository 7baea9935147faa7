/*
 * Represents one address row of a query's mapping sub grid as a bindable object whose setters
 * notify only on real changes. GroupNo and QueryNo link the row back to its query row, and
 * ModbusQuery.Clone copies all six values into a new instance.
 */
using GalaSoft.MvvmLight;

namespace IXRIFEN.MIO.DataControl.Models.ModbusEditor
{
    /// <summary>
    /// One address of a query's selective mapping area; a row of the mapping sub grid.
    /// </summary>
    public class SelectingMapping : ObservableObject
    {
        private int address;

        public int Address
        {
            get { return address; }
            set { Set(() => Address, ref address, value); }
        }
        private int groupNo;

        public int GroupNo
        {
            get { return groupNo; }
            set { Set(() => GroupNo, ref groupNo, value); }
        }
        private int queryNo;

        public int QueryNo
        {
            get { return queryNo; }
            set { Set(() => QueryNo, ref queryNo, value); }
        }
        /// <summary>
        /// IsSelected, IsEnabled and IsSelectable are independent; the class does not stop a row
        /// from being selected while it is not selectable.
        /// </summary>
        private bool isSelected;

        public bool IsSelected
        {
            get { return isSelected; }
            set { Set(() => IsSelected, ref isSelected, value); }
        }
        private bool isEnabled;

        public bool IsEnabled
        {
            get { return isEnabled; }
            set { Set(() => IsEnabled, ref isEnabled, value); }
        }
        private bool isSelectable;

        public bool IsSelectable
        {
            get { return isSelectable; }
            set { Set(() => IsSelectable, ref isSelectable, value); }
        }
    }
}
