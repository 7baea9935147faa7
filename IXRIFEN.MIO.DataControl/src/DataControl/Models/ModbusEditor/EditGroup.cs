/*
 * Observable model for renumbering a group: it holds the old number, the new one and the list of
 * existing group numbers, and each change is reported through MvvmLight's Set.
 */
using GalaSoft.MvvmLight;
using System.Collections.Generic;

namespace IXRIFEN.MIO.DataControl.Models.ModbusEditor
{
    public class EditGroup : ObservableObject
    {
        private int oldGroupNo;

        public int OldGroupNo
        {
            get { return oldGroupNo; }
            set { Set(() => OldGroupNo, ref oldGroupNo, value); }
        }
        private int newGroupNo;

        public int NewGroupNo
        {
            get { return newGroupNo; }
            // Set raises the notification only when the number changes; the extra call raises it
            // again on every assignment, including an unchanged one.
            set { Set(() => NewGroupNo, ref newGroupNo, value); RaisePropertyChanged("NewGroupNo"); }
        }
        private List<int> exitingGroup;

        public List<int> ExitingGroup
        {
            get { return exitingGroup; }
            set { Set(() => ExitingGroup, ref exitingGroup, value); }
        }
    }
}
