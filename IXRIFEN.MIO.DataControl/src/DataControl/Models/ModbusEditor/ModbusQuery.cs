/*
 * Holds one editable row of the Modbus query grid as a bindable object. Every property stores into
 * a private field through MvvmLight's Set, which raises PropertyChanged only when the new value
 * differs, so a bound grid refreshes just the changed cells. Nested data hangs off the row: the
 * edit method with its rule and options, and the list of selectable mapping addresses. Clone
 * rebuilds that nested data so a copied row can be edited apart from its source. The static
 * loading flag is a single value shared by all rows, not kept per row.
 */
using GalaSoft.MvvmLight;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace IXRIFEN.MIO.DataControl.Models.ModbusEditor
{
    /// <summary>
    /// One row of the query grid: a parameter of a query, or the group row when QueryNo is 0.
    /// </summary>
    public class ModbusQuery : ObservableObject, ICloneable
    {
        /// <summary>
        /// Set while the queries of a module are built in bulk.
        /// </summary>
        public static bool bIsLoading = false;

        private int groupNo;

        public int GroupNo
        {
            get { return groupNo; }
            // Set compares with the stored value first, so assigning the same group number again
            // raises no change notice.
            set { Set(() => GroupNo, ref groupNo, value); }
        }
        private int queryNo;

        public int QueryNo
        {
            get { return queryNo; }
            set { Set(() => QueryNo, ref queryNo, value); }
        }
        private string name;

        public string Name
        {
            get { return name; }
            set { Set(() => Name, ref name, value); }
        }
        private int _queryIndex;

        /// <summary>
        /// Lowercase member names are kept as the callers and the export file use them.
        /// </summary>
        public int queryIndex
        {
            get { return _queryIndex; }
            // The property name is lowercase, so the Set expression reports queryIndex, and
            // PropertyChanged carries that lowercase name; a binding must use the same spelling.
            set { Set(() => queryIndex, ref _queryIndex, value); }
        }
        private int _mddNumber;

        public int mddNumber
        {
            get { return _mddNumber; }
            set { Set(() => mddNumber, ref _mddNumber, value); }
        }
        private string group;

        public string Group
        {
            get { return group; }
            set { Set(() => Group, ref group, value); }
        }
        private string subGroup;

        public string SubGroup
        {
            get { return subGroup; }
            set { Set(() => SubGroup, ref subGroup, value); }
        }
        private EditMethodModbus editMethod;

        public EditMethodModbus EditMethod
        {
            get { return editMethod; }
            // Only replacing the whole EditMethod notifies. Changing the Rule or Options inside
            // the same EditMethodModbus does not pass through this setter and raises nothing here.
            set { Set(() => EditMethod, ref editMethod, value); }
        }
        private bool c1SubGridVisibility;

        public bool C1SubGridVisibility
        {
            get { return c1SubGridVisibility; }
            set { Set(() => C1SubGridVisibility, ref c1SubGridVisibility, value); }
        }
        private bool isEnabled;

        public bool IsEnabled
        {
            get { return isEnabled; }
            set { Set(() => IsEnabled, ref isEnabled, value); }
        }
        private ObservableCollection<SelectingMapping> selectingMappingAddress;

        public ObservableCollection<SelectingMapping> SelectingMappingAddress
        {
            get { return selectingMappingAddress; }
            // Only swapping in a new collection raises PropertyChanged for this property. Adding
            // or removing addresses is reported by the collection's own CollectionChanged, and
            // each SelectingMapping reports its own flag changes.
            set { Set(() => SelectingMappingAddress, ref selectingMappingAddress, value); }
        }
        private string id;

        public string Id
        {
            get { return id; }
            set { Set(() => Id, ref id, value); }
        }
        /// <summary>
        /// The backing field is named _value because inside the setter the name value already means
        /// the incoming argument.
        /// </summary>
        private string _value;

        public string Value
        {
            get { return _value; }
            set { Set(() => Value, ref _value, value); }
        }
        private int sizeOfIW;

        public int SizeOfIW
        {
            get { return sizeOfIW; }
            set { Set(() => SizeOfIW, ref sizeOfIW, value); }
        }
        private int sizeOfQW;

        public int SizeOfQW
        {
            get { return sizeOfQW; }
            set { Set(() => SizeOfQW, ref sizeOfQW, value); }
        }
        private string comment;

        public string Comment
        {
            get { return comment; }
            set { Set(() => Comment, ref comment, value); }
        }
        private string displayName;

        public string DisplayName
        {
            get { return displayName; }
            set { Set(() => DisplayName, ref displayName, value); }
        }
        private int iDNumber;

        public int IDNumber
        {
            get { return iDNumber; }
            set { Set(() => IDNumber, ref iDNumber, value); }
        }
        private int iOMemoryOffset;

        public int IOMemoryOffset
        {
            get { return iOMemoryOffset; }
            set { Set(() => IOMemoryOffset, ref iOMemoryOffset, value); }
        }
        private int iOMemoryModuleOffset;

        public int IOMemoryModuleOffset
        {
            get { return iOMemoryModuleOffset; }
            set { Set(() => IOMemoryModuleOffset, ref iOMemoryModuleOffset, value); }
        }
        private string memoryType;

        public string MemoryType
        {
            get { return memoryType; }
            set { Set(() => MemoryType, ref memoryType, value); }
        }
        private string iWQWAddress;

        public string IWQWAddress
        {
            get { return iWQWAddress; }
            set { Set(() => IWQWAddress, ref iWQWAddress, value); }
        }
        /// <summary>
        /// Visibility's zero member is Visible, so a new row, whose field starts at the default,
        /// shows its group rows until IsExpanded is set to Collapsed or Hidden.
        /// </summary>
        private Visibility isExpanded;

        /// <summary>
        /// Whether the rows of this row's group are shown in the grid.
        /// </summary>
        public Visibility IsExpanded
        {
            get { return isExpanded; }
            set { Set(() => IsExpanded, ref isExpanded, value); }
        }

        /// <summary>
        /// Copies the row with its own edit method, options, rule and mapping addresses, so that
        /// later edits to the original do not reach the copy. Change subscribers are not copied.
        /// </summary>
        public object Clone()
        {
            // The initializer assigns through the public setters, so the copy raises
            // PropertyChanged for each value, but nothing is subscribed to it yet. Strings are
            // shared, which is harmless because they cannot change. EditMethod and
            // SelectingMappingAddress are handled below, because a plain assignment would share
            // the same objects.
            var copy = new ModbusQuery
            {
                GroupNo = GroupNo,
                QueryNo = QueryNo,
                Name = Name,
                queryIndex = queryIndex,
                mddNumber = mddNumber,
                Group = Group,
                SubGroup = SubGroup,
                C1SubGridVisibility = C1SubGridVisibility,
                IsEnabled = IsEnabled,
                Id = Id,
                Value = Value,
                SizeOfIW = SizeOfIW,
                SizeOfQW = SizeOfQW,
                Comment = Comment,
                DisplayName = DisplayName,
                IDNumber = IDNumber,
                IOMemoryOffset = IOMemoryOffset,
                IOMemoryModuleOffset = IOMemoryModuleOffset,
                MemoryType = MemoryType,
                IWQWAddress = IWQWAddress,
                IsExpanded = IsExpanded
            };
            // A null EditMethod stays null on the copy. Otherwise a new EditMethodModbus is built,
            // and a null Rule or Options is kept null rather than made empty.
            if (EditMethod != null)
            {
                // Example: a source with two options yields a new collection holding two new
                // OptionModbus objects with the same six values. Changing the source option's
                // Value afterwards leaves the copy's option untouched.
                copy.EditMethod = new EditMethodModbus
                {
                    Type = EditMethod.Type,
                    ParentValue = EditMethod.ParentValue,
                    Rule = EditMethod.Rule == null ? null : new RuleModbus
                    {
                        Min = EditMethod.Rule.Min,
                        Max = EditMethod.Rule.Max,
                        GroupNo = EditMethod.Rule.GroupNo,
                        QueryNo = EditMethod.Rule.QueryNo,
                        ParentName = EditMethod.Rule.ParentName
                    },
                    Options = EditMethod.Options == null ? null : new ObservableCollection<OptionModbus>(EditMethod.Options.Select(x => new OptionModbus
                    {
                        Id = x.Id,
                        Value = x.Value,
                        DisplayValue = x.DisplayValue,
                        parentValue = x.parentValue,
                        GroupNo = x.GroupNo,
                        QueryNo = x.QueryNo
                    }))
                };
            }
            // Each address becomes a new SelectingMapping, so ticking IsSelected on an address of
            // the source row does not tick it on the copy; a null list stays null.
            if (SelectingMappingAddress != null)
            {
                copy.SelectingMappingAddress = new ObservableCollection<SelectingMapping>(SelectingMappingAddress.Select(x => new SelectingMapping
                {
                    Address = x.Address,
                    GroupNo = x.GroupNo,
                    QueryNo = x.QueryNo,
                    IsSelected = x.IsSelected,
                    IsEnabled = x.IsEnabled,
                    IsSelectable = x.IsSelectable
                }));
            }
            // Returned as object to satisfy ICloneable, so callers cast it back to ModbusQuery.
            return copy;
        }
    }
}
