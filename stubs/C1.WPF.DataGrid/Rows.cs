// Stand-in for the ComponentOne WPF data grid (assembly C1.WPF.DataGrid.4), which no package registry here serves: the
// rows of C1DataGrid, their collection, the selected cells and rows, and the event args that parts 002 and 003 read.
// Rows is flat: a group's row comes first, then the rows inside it, and a group row's DataItem is the group's name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using C1.WPF;

namespace C1.WPF.DataGrid
{
    public enum DataGridRowType
    {
        Item,
        Group
    }

    /// <summary>
    /// One row of a C1DataGrid: a data item, or (as DataGridGroupRow) the head of a group.
    /// </summary>
    public class DataGridRow
    {
        private Visibility visibility = Visibility.Visible;
        private Visibility? detailsVisibility;

        internal DataGridRow(C1DataGrid dataGrid, object dataItem, DataGridGroupRow parentGroup)
        {
            DataGrid = dataGrid;
            DataItem = dataItem;
            ParentGroup = parentGroup;
        }

        public C1DataGrid DataGrid { get; }

        public object DataItem { get; }

        /// <summary>
        /// The group row this row is in, or null at the top level.
        /// </summary>
        public DataGridGroupRow ParentGroup { get; }

        /// <summary>
        /// Position in the grid's Rows; -1 once the grid has rebuilt its rows without this one.
        /// </summary>
        public int Index { get; internal set; } = -1;

        public virtual DataGridRowType Type => DataGridRowType.Item;

        public bool IsSelectable { get; set; } = true;

        /// <summary>
        /// The row's own visibility; the row is also hidden while a group above it is collapsed.
        /// </summary>
        public Visibility Visibility
        {
            get => visibility;
            set
            {
                visibility = value;
                DataGrid.ShowRow(this);
            }
        }

        public Visibility DetailsVisibility
        {
            get => detailsVisibility ?? (Presenter as System.Windows.Controls.DataGridRow)?.DetailsVisibility ?? Visibility.Collapsed;
            set
            {
                detailsVisibility = value;
                DataGrid.ShowRow(this);
            }
        }

        /// <summary>
        /// The element that shows the row while it is on screen, otherwise null.
        /// </summary>
        public Control Presenter { get; internal set; }

        /// <summary>
        /// Holds the element made from the grid's RowDetailsTemplate once the row's details have been shown.
        /// </summary>
        public ContentControl DetailsPresenter { get; internal set; }

        internal Visibility? ExplicitDetailsVisibility => detailsVisibility;

        /// <summary>
        /// Shows the row again as its visibility and its groups say.
        /// </summary>
        public void Refresh(bool refreshDetails)
        {
            DataGrid.ShowRow(this);
        }

        internal Visibility ShownVisibility()
        {
            if (visibility != Visibility.Visible)
            {
                return visibility;
            }
            for (DataGridGroupRow group = ParentGroup; group != null; group = group.ParentGroup)
            {
                if (group.GroupRowsVisibility != Visibility.Visible)
                {
                    return Visibility.Collapsed;
                }
            }
            return Visibility.Visible;
        }
    }

    /// <summary>
    /// The head row of a group; GroupRowsVisibility shows or hides the rows inside it.
    /// </summary>
    public class DataGridGroupRow : DataGridRow, INotifyPropertyChanged
    {
        private Visibility groupRowsVisibility = Visibility.Visible;

        internal DataGridGroupRow(C1DataGrid dataGrid, object groupName, DataGridGroupRow parentGroup, int level)
            : base(dataGrid, groupName, parentGroup)
        {
            Level = level;
        }

        public event EventHandler<PropertyChangedEventArgs<Visibility>> GroupRowsVisibilityChanged;

        public event PropertyChangedEventHandler PropertyChanged;

        public override DataGridRowType Type => DataGridRowType.Group;

        public override string ToString() => Convert.ToString(DataItem);

        /// <summary>
        /// Depth of the group: 0 for a top-level group, 1 for a group inside it, and so on.
        /// </summary>
        public int Level { get; }

        /// <summary>
        /// The rows inside the group, its inner groups' rows included.
        /// </summary>
        public DataGridRowCollection Rows { get; internal set; }

        public Visibility GroupRowsVisibility
        {
            get => groupRowsVisibility;
            set
            {
                if (groupRowsVisibility == value)
                {
                    return;
                }
                groupRowsVisibility = value;
                foreach (DataGridRow row in Rows)
                {
                    DataGrid.ShowRow(row);
                }
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(GroupRowsVisibility)));
                GroupRowsVisibilityChanged?.Invoke(this, new PropertyChangedEventArgs<Visibility>());
            }
        }
    }

    /// <summary>
    /// The rows of a grid or of a group, in display order. The grid's own collection follows its items source.
    /// </summary>
    public class DataGridRowCollection : IEnumerable<DataGridRow>
    {
        private readonly C1DataGrid owner;
        private List<DataGridRow> rows = new List<DataGridRow>();

        internal DataGridRowCollection(C1DataGrid owner)
        {
            this.owner = owner;
        }

        internal DataGridRowCollection(List<DataGridRow> rows)
        {
            this.rows = rows;
        }

        public int Count => Current.Count;

        public DataGridRow this[int index] => Current[index];

        /// <summary>
        /// The first row whose DataItem equals dataItem (a data item, or a group's name), or null.
        /// </summary>
        public DataGridRow this[object dataItem] => Current.FirstOrDefault(row => Equals(row.DataItem, dataItem));

        public int IndexOf(object dataItem) => Current.FindIndex(row => Equals(row.DataItem, dataItem));

        public void ExpandAll() => SetGroupRowsVisibility(Visibility.Visible);

        public void CollapseAll() => SetGroupRowsVisibility(Visibility.Collapsed);

        public IEnumerator<DataGridRow> GetEnumerator() => Current.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        internal List<DataGridRow> Current
        {
            get
            {
                owner?.EnsureRows();
                return rows;
            }
        }

        /// <summary>
        /// The rows as they stand, for the grid's own lookups while it handles its events.
        /// </summary>
        internal List<DataGridRow> Raw => rows;

        internal void Replace(List<DataGridRow> newRows)
        {
            foreach (DataGridRow row in rows)
            {
                row.Index = -1;
                row.Presenter = null;
                row.DetailsPresenter = null;
            }
            rows = newRows;
            for (int i = 0; i < rows.Count; i++)
            {
                rows[i].Index = i;
            }
        }

        private void SetGroupRowsVisibility(Visibility visibility)
        {
            foreach (DataGridGroupRow group in Current.OfType<DataGridGroupRow>().ToList())
            {
                group.GroupRowsVisibility = visibility;
            }
        }
    }

    /// <summary>
    /// A cell: a row and a column of the grid.
    /// </summary>
    public class DataGridCell
    {
        public DataGridCell(DataGridRow row, DataGridColumn column)
        {
            Row = row;
            Column = column;
        }

        public DataGridRow Row { get; }

        public DataGridColumn Column { get; }
    }

    /// <summary>
    /// The grid's selection, read from and written to the WPF grid that shows the rows.
    /// </summary>
    public class DataGridSelection
    {
        private readonly C1DataGrid owner;

        internal DataGridSelection(C1DataGrid owner)
        {
            this.owner = owner;
        }

        public IList<DataGridRow> SelectedRows => owner.SelectedRowList();

        /// <summary>
        /// The selected cells, the current cell first when it is one of them.
        /// </summary>
        public IList<DataGridCell> SelectedCells => owner.SelectedCellList();

        public void Clear() => owner.ClearSelection();

        public void Add(DataGridCell cell) => owner.AddToSelection(cell);
    }

    public class DataGridRowEventArgs : EventArgs
    {
        public DataGridRowEventArgs(DataGridRow row)
        {
            Row = row;
        }

        public DataGridRow Row { get; }
    }

    public class DataGridRowDetailsEventArgs : EventArgs
    {
        public DataGridRowDetailsEventArgs(FrameworkElement detailsElement)
        {
            DetailsElement = detailsElement;
        }

        /// <summary>
        /// The element made from the grid's RowDetailsTemplate for this row.
        /// </summary>
        public FrameworkElement DetailsElement { get; }
    }

    /// <summary>
    /// Rows that were added to or removed from the selection together.
    /// </summary>
    public class DataGridSelectionRange
    {
        internal DataGridSelectionRange(IList<DataGridRow> rows)
        {
            Rows = rows;
        }

        public IList<DataGridRow> Rows { get; }
    }

    public class DataGridSelectionChangedEventArgs : EventArgs
    {
        public DataGridSelectionChangedEventArgs(IList<DataGridRow> addedRows, IList<DataGridRow> removedRows)
        {
            AddedRanges = Ranges(addedRows);
            RemovedRanges = Ranges(removedRows);
        }

        /// <summary>
        /// One range for each run of neighbouring rows, in row order.
        /// </summary>
        public IList<DataGridSelectionRange> AddedRanges { get; }

        public IList<DataGridSelectionRange> RemovedRanges { get; }

        private static IList<DataGridSelectionRange> Ranges(IList<DataGridRow> rows)
        {
            var ranges = new List<DataGridSelectionRange>();
            List<DataGridRow> run = null;
            foreach (DataGridRow row in rows.OrderBy(r => r.Index))
            {
                if (run == null || row.Index < 0 || row.Index != run[run.Count - 1].Index + 1)
                {
                    run = new List<DataGridRow>();
                    ranges.Add(new DataGridSelectionRange(run));
                }
                run.Add(row);
            }
            return ranges;
        }
    }
}
