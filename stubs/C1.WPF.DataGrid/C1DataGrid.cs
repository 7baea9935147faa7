// Stand-in for the ComponentOne WPF data grid (assembly C1.WPF.DataGrid.4), which no package registry here serves. It
// holds only what parts 002 and 003 use, and the XAML namespace URI of their .xaml files maps here. C1DataGrid shows its
// rows in a WPF DataGrid: when the items source is a collection view with group descriptions (a CollectionViewSource,
// say), each group gets a group row before its rows, which a click on its button or GroupRowsVisibility expands and
// collapses; a rebuild of the rows (after the items change) shows every group expanded. Selection, current cell,
// editing and row details are the WPF grid's, reported through the C1 events and row objects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Threading;
using WpfDataGrid = System.Windows.Controls.DataGrid;
using WpfDataGridRow = System.Windows.Controls.DataGridRow;

[assembly: XmlnsDefinition("http://schemas.componentone.com/winfx/2006/xaml", "C1.WPF.DataGrid")]

namespace C1.WPF.DataGrid
{
    public class C1DataGrid : Control
    {
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(nameof(ItemsSource),
            typeof(IEnumerable), typeof(C1DataGrid), new PropertyMetadata(null, (d, e) => ((C1DataGrid)d).OnItemsSourceChanged()));

        /// <summary>
        /// The DataItem of the selected row (a group row's is the group's name). Setting a data item, or a row of this
        /// grid, selects its row; anything else clears the selection.
        /// </summary>
        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register(nameof(SelectedItem),
            typeof(object), typeof(C1DataGrid), new FrameworkPropertyMetadata(null,
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((C1DataGrid)d).OnSelectedItemChanged()));

        public static readonly DependencyProperty RowDetailsTemplateProperty = DependencyProperty.Register(nameof(RowDetailsTemplate),
            typeof(DataTemplate), typeof(C1DataGrid), new PropertyMetadata(null, (d, e) => ((C1DataGrid)d).OnRowDetailsTemplateChanged()));

        private static readonly DataTemplate DetailsHostTemplate = MakeDetailsHostTemplate();
        private static readonly ControlTemplate GroupRowTemplate = MakeGroupRowTemplate();

        private readonly WpfDataGrid grid;
        private readonly DataGridRowCollection rows;
        private List<object> shownItems = new List<object>();
        private List<DataGridRow> selectedBefore = new List<DataGridRow>();
        private ICollectionView watchedView;
        private DataGridRow currentRow;
        private bool rowsStale;
        private bool rebuildQueued;
        private bool rebuilding;
        private bool settingSelectedItem;
        private bool applyingSelectedItem;
        private bool raisingSelectionChanging;

        public C1DataGrid()
        {
            rows = new DataGridRowCollection(this);
            Selection = new DataGridSelection(this);
            Columns.CollectionChanged += OnColumnsChanged;
            grid = new WpfDataGrid
            {
                AutoGenerateColumns = false,
                CanUserAddRows = false,
                CanUserDeleteRows = false,
            };
            // Row presenters are made anew rather than reused, so a group row's look never passes to a data row.
            VirtualizingPanel.SetVirtualizationMode(grid, VirtualizationMode.Standard);
            grid.LoadingRow += OnGridLoadingRow;
            grid.UnloadingRow += OnGridUnloadingRow;
            grid.LoadingRowDetails += OnGridLoadingRowDetails;
            grid.RowDetailsVisibilityChanged += OnGridRowDetailsVisibilityChanged;
            grid.SelectionChanged += OnGridSelectionChanged;
            grid.CurrentCellChanged += (sender, e) => currentRow = RowOfItem(grid.CurrentItem) ?? currentRow;
            grid.PreviewMouseLeftButtonDown += OnGridPreviewMouseLeftButtonDown;
            grid.BeginningEdit += (sender, e) => BeginningEdit?.Invoke(this, new DataGridRowEventArgs(RowOfItem(e.Row.Item)));
            grid.CellEditEnding += OnGridCellEditEnding;
            AddVisualChild(grid);
            AddLogicalChild(grid);
        }

        public event EventHandler<DataGridRowEventArgs> LoadingRow;

        public event EventHandler<DataGridRowEventArgs> LoadedRowPresenter;

        public event EventHandler<DataGridRowEventArgs> UnloadedRowPresenter;

        public event EventHandler<DataGridRowDetailsEventArgs> LoadedRowDetailsPresenter;

        public event EventHandler<DataGridRowEventArgs> RowDetailsVisibilityChanged;

        /// <summary>
        /// Raised before a click or a set of SelectedIndex or SelectedItem changes the selection.
        /// </summary>
        public event EventHandler<DataGridSelectionChangedEventArgs> SelectionChanging;

        public event EventHandler<DataGridSelectionChangedEventArgs> SelectionChanged;

        /// <summary>
        /// Raised when the editing of a cell begins.
        /// </summary>
        public event EventHandler<DataGridRowEventArgs> BeginningEdit;

        /// <summary>
        /// Raised after an edited cell's value has been written to the row's item.
        /// </summary>
        public event EventHandler<DataGridRowEventArgs> CommittedEdit;

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        public DataTemplate RowDetailsTemplate
        {
            get => (DataTemplate)GetValue(RowDetailsTemplateProperty);
            set => SetValue(RowDetailsTemplateProperty, value);
        }

        public DataGridRowCollection Rows => rows;

        public DataGridColumnCollection Columns { get; } = new DataGridColumnCollection();

        public DataGridSelection Selection { get; }

        /// <summary>
        /// The data items of the selected rows (a selected group row stands as its DataGridGroupRow), kept up to date.
        /// </summary>
        public IList SelectedItems => grid.SelectedItems;

        /// <summary>
        /// Index in Rows of the selected row, or -1.
        /// </summary>
        public int SelectedIndex
        {
            get
            {
                EnsureRows();
                return grid.SelectedIndex;
            }
            set
            {
                EnsureRows();
                SelectIndex(value);
                SyncSelectedItem();
            }
        }

        /// <summary>
        /// The row last clicked or holding the current cell.
        /// </summary>
        public DataGridRow CurrentRow => currentRow != null && currentRow.Index >= 0 ? currentRow : null;

        public DataGridCell CurrentCell
        {
            get
            {
                DataGridCellInfo cell = grid.CurrentCell;
                return cell.IsValid ? CellOf(cell) : null;
            }
            set
            {
                if (value?.Row == null || value.Row.Index < 0)
                {
                    return;
                }
                currentRow = value.Row;
                if (value.Column != null && !(value.Row is DataGridGroupRow))
                {
                    grid.CurrentCell = new DataGridCellInfo(shownItems[value.Row.Index], value.Column.Inner);
                }
            }
        }

        public DataGridCell this[int row, int column] => new DataGridCell(Rows[row], Columns[column]);

        public bool IsReadOnly
        {
            get => grid.IsReadOnly;
            set => grid.IsReadOnly = value;
        }

        public DataGridRowDetailsVisibilityMode RowDetailsVisibilityMode
        {
            get => grid.RowDetailsVisibilityMode;
            set => grid.RowDetailsVisibilityMode = value;
        }

        /// <summary>
        /// Style of the WPF DataGridRow that shows each data row (for example to bind its DetailsVisibility).
        /// </summary>
        public Style RowStyle
        {
            get => grid.RowStyle;
            set => grid.RowStyle = value;
        }

        protected override int VisualChildrenCount => 1;

        protected override IEnumerator LogicalChildren => new object[] { grid }.GetEnumerator();

        /// <summary>
        /// Shows every row again as its visibility and its groups say.
        /// </summary>
        public void Refresh()
        {
            foreach (DataGridRow row in Rows)
            {
                ShowRow(row);
            }
        }

        /// <summary>
        /// Same as Refresh(): the rows are always shown from their current state.
        /// </summary>
        public void Refresh(bool refreshRows, bool refreshColumns, bool refreshDetails, bool refreshGroups, bool refreshSelection)
        {
            // In this stub the five flags are ignored and every row is simply shown again, whereas
            // in ComponentOne's grid they choose which parts are refreshed.
            Refresh();
        }

        public void ScrollIntoView(int row, int column)
        {
            EnsureRows();
            if (row < 0 || row >= shownItems.Count)
            {
                return;
            }
            bool hasCells = !(rows[row] is DataGridGroupRow) && column >= 0 && column < Columns.Count;
            grid.ScrollIntoView(shownItems[row], hasCells ? Columns[column].Inner : null);
        }

        protected override Visual GetVisualChild(int index) => grid;

        protected override Size MeasureOverride(Size constraint)
        {
            grid.Measure(constraint);
            return grid.DesiredSize;
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            grid.Arrange(new Rect(arrangeBounds));
            return arrangeBounds;
        }

        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnGotKeyboardFocus(e);
            if (ReferenceEquals(e.NewFocus, this))
            {
                grid.Focus();
            }
        }

        internal void EnsureRows()
        {
            if (rowsStale && !rebuilding)
            {
                RebuildRows();
            }
        }

        /// <summary>
        /// Applies the row's visibility, its groups' expand state and its details visibility to its presenter.
        /// </summary>
        internal void ShowRow(DataGridRow row)
        {
            if (!(row.Presenter is WpfDataGridRow presenter))
            {
                return;
            }
            presenter.Visibility = row.ShownVisibility();
            if (row is DataGridGroupRow)
            {
                presenter.DetailsVisibility = Visibility.Collapsed;
            }
            else if (row.ExplicitDetailsVisibility.HasValue)
            {
                presenter.DetailsVisibility = row.ExplicitDetailsVisibility.Value;
            }
        }

        internal List<DataGridRow> SelectedRowList()
        {
            EnsureRows();
            return CurrentSelection();
        }

        /// <summary>
        /// The selected rows as they stand, without first rebuilding rows that are out of date.
        /// </summary>
        private List<DataGridRow> CurrentSelection()
        {
            return grid.SelectedItems.Cast<object>().Select(RowOfItem).Where(row => row != null).OrderBy(row => row.Index).ToList();
        }

        internal List<DataGridCell> SelectedCellList()
        {
            EnsureRows();
            List<DataGridCell> cells = grid.SelectedCells.Select(CellOf).Where(cell => cell != null).ToList();
            DataGridCell current = CurrentCell;
            int at = current == null ? -1 : cells.FindIndex(cell => cell.Row == current.Row && cell.Column == current.Column);
            if (at > 0)
            {
                cells.Insert(0, cells[at]);
                cells.RemoveAt(at + 1);
            }
            return cells;
        }

        internal void ClearSelection()
        {
            if (grid.SelectionUnit == DataGridSelectionUnit.FullRow)
            {
                grid.UnselectAll();
            }
            else
            {
                grid.UnselectAllCells();
            }
        }

        internal void AddToSelection(DataGridCell cell)
        {
            EnsureRows();
            if (cell?.Row == null || cell.Row.Index < 0)
            {
                return;
            }
            object item = shownItems[cell.Row.Index];
            if (grid.SelectionUnit == DataGridSelectionUnit.FullRow || cell.Row is DataGridGroupRow || cell.Column == null)
            {
                if (grid.SelectionMode == DataGridSelectionMode.Single)
                {
                    grid.SelectedItem = item;
                }
                else if (!grid.SelectedItems.Contains(item))
                {
                    grid.SelectedItems.Add(item);
                }
            }
            else
            {
                grid.SelectedCells.Add(new DataGridCellInfo(item, cell.Column.Inner));
            }
        }

        private void OnItemsSourceChanged()
        {
            if (watchedView != null)
            {
                CollectionChangedEventManager.RemoveHandler(watchedView, OnSourceCollectionChanged);
            }
            watchedView = ItemsSource == null ? null : ItemsSource as ICollectionView ?? CollectionViewSource.GetDefaultView(ItemsSource);
            if (watchedView != null)
            {
                CollectionChangedEventManager.AddHandler(watchedView, OnSourceCollectionChanged);
            }
            rowsStale = true;
            EnsureRows();
        }

        private void OnSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            rowsStale = true;
            if (!rebuildQueued)
            {
                rebuildQueued = true;
                Dispatcher.BeginInvoke(DispatcherPriority.DataBind, new Action(() =>
                {
                    rebuildQueued = false;
                    EnsureRows();
                }));
            }
        }

        /// <summary>
        /// Makes the rows anew from the items source: a group row for each group of the collection view, followed by
        /// its rows, every group expanded. The selected item stays selected while it is still there.
        /// </summary>
        private void RebuildRows()
        {
            rowsStale = false;
            rebuilding = true;
            var newRows = new List<DataGridRow>();
            try
            {
                if (watchedView?.Groups != null)
                {
                    foreach (object group in watchedView.Groups)
                    {
                        AddGroup(group as CollectionViewGroup, null, 0, newRows);
                    }
                }
                else if (ItemsSource != null)
                {
                    foreach (object item in (IEnumerable)watchedView ?? ItemsSource)
                    {
                        if (item != CollectionView.NewItemPlaceholder)
                        {
                            newRows.Add(new DataGridRow(this, item, null));
                        }
                    }
                }
                rows.Replace(newRows);
                shownItems = newRows.Select(row => row is DataGridGroupRow ? row : row.DataItem).ToList();
                grid.ItemsSource = shownItems;
                object wanted = SelectedItem;
                grid.SelectedIndex = wanted == null ? -1 : rows.IndexOf(wanted);
            }
            finally
            {
                rebuilding = false;
            }
            List<DataGridRow> now = CurrentSelection();
            if (now.Select(row => row.DataItem).SequenceEqual(selectedBefore.Select(row => row.DataItem)))
            {
                selectedBefore = now;
            }
            else
            {
                SelectionSettled();
            }
        }

        private void AddGroup(CollectionViewGroup group, DataGridGroupRow parent, int level, List<DataGridRow> list)
        {
            if (group == null)
            {
                return;
            }
            var groupRow = new DataGridGroupRow(this, group.Name, parent, level);
            list.Add(groupRow);
            int first = list.Count;
            foreach (object item in group.Items)
            {
                if (item is CollectionViewGroup inner)
                {
                    AddGroup(inner, groupRow, level + 1, list);
                }
                else
                {
                    list.Add(new DataGridRow(this, item, groupRow));
                }
            }
            groupRow.Rows = new DataGridRowCollection(list.GetRange(first, list.Count - first));
        }

        private DataGridRow RowOfItem(object item)
        {
            if (item is DataGridGroupRow groupRow)
            {
                return groupRow.Index >= 0 ? groupRow : null;
            }
            int index = shownItems.FindIndex(shown => ReferenceEquals(shown, item));
            return index < 0 ? null : rows.Raw[index];
        }

        private DataGridRow RowOfPresenter(WpfDataGridRow presenter)
        {
            int index = presenter.GetIndex();
            if (index >= 0 && index < shownItems.Count && ReferenceEquals(shownItems[index], presenter.Item))
            {
                return rows.Raw[index];
            }
            return RowOfItem(presenter.Item);
        }

        private DataGridCell CellOf(DataGridCellInfo cell)
        {
            DataGridRow row = RowOfItem(cell.Item);
            return row == null ? null : new DataGridCell(row, Columns.FirstOrDefault(column => column.Inner == cell.Column));
        }

        private void SelectIndex(int index)
        {
            if (index < 0 || index >= shownItems.Count)
            {
                index = -1;
            }
            bool unchanged = index == grid.SelectedIndex && grid.SelectedItems.Count == (index < 0 ? 0 : 1);
            if (!unchanged)
            {
                RaiseSelectionChanging(index < 0 ? null : rows.Raw[index]);
                grid.SelectedIndex = index;
            }
        }

        private void RaiseSelectionChanging(DataGridRow newRow)
        {
            if (raisingSelectionChanging || SelectionChanging == null)
            {
                return;
            }
            raisingSelectionChanging = true;
            try
            {
                var added = newRow == null ? new List<DataGridRow>() : new List<DataGridRow> { newRow };
                SelectionChanging(this, new DataGridSelectionChangedEventArgs(added, selectedBefore.Where(row => row != newRow).ToList()));
            }
            finally
            {
                raisingSelectionChanging = false;
            }
        }

        private void OnSelectedItemChanged()
        {
            if (settingSelectedItem)
            {
                return;
            }
            EnsureRows();
            object value = SelectedItem;
            // An item that no row holds yet stays wanted: it is selected once a rebuild of the rows brings it.
            applyingSelectedItem = true;
            try
            {
                SelectIndex(value is DataGridRow row && row.DataGrid == this ? row.Index : value == null ? -1 : rows.IndexOf(value));
            }
            finally
            {
                applyingSelectedItem = false;
            }
            if (value is DataGridRow)
            {
                SyncSelectedItem();
            }
        }

        private void SyncSelectedItem()
        {
            int index = grid.SelectedIndex;
            object selected = index >= 0 && index < shownItems.Count ? rows.Raw[index].DataItem : null;
            if (!Equals(SelectedItem, selected) || SelectedItem is DataGridRow)
            {
                settingSelectedItem = true;
                try
                {
                    SelectedItem = selected;
                }
                finally
                {
                    settingSelectedItem = false;
                }
            }
        }

        private void SelectionSettled()
        {
            List<DataGridRow> now = CurrentSelection();
            var added = now.Where(row => !selectedBefore.Contains(row)).ToList();
            var removed = selectedBefore.Where(row => !now.Contains(row)).ToList();
            selectedBefore = now;
            if (!applyingSelectedItem)
            {
                SyncSelectedItem();
            }
            if (added.Count > 0 || removed.Count > 0)
            {
                SelectionChanged?.Invoke(this, new DataGridSelectionChangedEventArgs(added, removed));
            }
        }

        private void OnGridSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selection changes of combo boxes or lists inside cells pass by; the grid's own are reported as C1 events.
            if (!ReferenceEquals(e.OriginalSource, grid))
            {
                return;
            }
            e.Handled = true;
            if (rebuilding)
            {
                return;
            }
            foreach (object item in e.AddedItems)
            {
                DataGridRow row = RowOfItem(item);
                if (row != null && !row.IsSelectable)
                {
                    grid.SelectedItems.Remove(item);
                    return;
                }
            }
            if (e.AddedItems.Count == 1)
            {
                currentRow = RowOfItem(e.AddedItems[0]) ?? currentRow;
            }
            SelectionSettled();
        }

        private void OnGridPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            WpfDataGridRow presenter = FindPresenter(e.OriginalSource as DependencyObject);
            DataGridRow row = presenter == null ? null : RowOfPresenter(presenter);
            if (row == null)
            {
                return;
            }
            currentRow = row;
            if (!(selectedBefore.Count == 1 && selectedBefore[0] == row))
            {
                RaiseSelectionChanging(row);
            }
            // A group row has no cells to take the click, so it is selected here.
            if (row is DataGridGroupRow && row.IsSelectable)
            {
                grid.SelectedItem = row;
            }
        }

        private WpfDataGridRow FindPresenter(DependencyObject element)
        {
            while (element != null && !ReferenceEquals(element, grid))
            {
                if (element is WpfDataGridRow presenter)
                {
                    return presenter;
                }
                element = element is Visual || element is System.Windows.Media.Media3D.Visual3D
                    ? VisualTreeHelper.GetParent(element)
                    : LogicalTreeHelper.GetParent(element);
            }
            return null;
        }

        private void OnGridLoadingRow(object sender, System.Windows.Controls.DataGridRowEventArgs e)
        {
            DataGridRow row = RowOfPresenter(e.Row);
            if (row == null)
            {
                return;
            }
            if (row is DataGridGroupRow groupRow)
            {
                e.Row.Template = GroupRowTemplate;
                e.Row.Padding = new Thickness(16 * groupRow.Level, 0, 0, 0);
            }
            else
            {
                e.Row.ClearValue(TemplateProperty);
                e.Row.ClearValue(PaddingProperty);
                e.Row.ClearValue(WpfDataGridRow.DetailsVisibilityProperty);
            }
            row.Presenter = e.Row;
            var args = new DataGridRowEventArgs(row);
            LoadingRow?.Invoke(this, args);
            ShowRow(row);
            LoadedRowPresenter?.Invoke(this, args);
        }

        private void OnGridUnloadingRow(object sender, System.Windows.Controls.DataGridRowEventArgs e)
        {
            DataGridRow row = rows.Raw.FirstOrDefault(candidate => ReferenceEquals(candidate.Presenter, e.Row));
            if (row != null)
            {
                UnloadedRowPresenter?.Invoke(this, new DataGridRowEventArgs(row));
                row.Presenter = null;
                row.DetailsPresenter = null;
            }
        }

        private void OnGridLoadingRowDetails(object sender, System.Windows.Controls.DataGridRowDetailsEventArgs e)
        {
            DataGridRow row = RowOfPresenter(e.Row);
            if (row == null || row is DataGridGroupRow || !(e.DetailsElement is ContentControl host) || RowDetailsTemplate == null)
            {
                return;
            }
            if (host.Content == null)
            {
                host.Content = RowDetailsTemplate.LoadContent();
            }
            row.DetailsPresenter = host;
            LoadedRowDetailsPresenter?.Invoke(this, new DataGridRowDetailsEventArgs(host.Content as FrameworkElement));
        }

        private void OnGridRowDetailsVisibilityChanged(object sender, System.Windows.Controls.DataGridRowDetailsEventArgs e)
        {
            DataGridRow row = RowOfPresenter(e.Row);
            if (row != null && !(row is DataGridGroupRow))
            {
                RowDetailsVisibilityChanged?.Invoke(this, new DataGridRowEventArgs(row));
            }
        }

        private void OnGridCellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            if (e.EditAction != DataGridEditAction.Commit)
            {
                return;
            }
            DataGridRow row = RowOfItem(e.Row.Item);
            // The cell's binding writes the value after this event, so the report waits for it.
            Dispatcher.BeginInvoke(DispatcherPriority.DataBind, new Action(() => CommittedEdit?.Invoke(this, new DataGridRowEventArgs(row))));
        }

        private void OnColumnsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            grid.Columns.Clear();
            foreach (DataGridColumn column in Columns)
            {
                column.Owner = this;
                grid.Columns.Add(column.Inner);
            }
            foreach (DataGridColumn column in e.OldItems?.Cast<DataGridColumn>() ?? Enumerable.Empty<DataGridColumn>())
            {
                if (!Columns.Contains(column))
                {
                    column.Owner = null;
                }
            }
        }

        private void OnRowDetailsTemplateChanged()
        {
            grid.RowDetailsTemplate = RowDetailsTemplate == null ? null : DetailsHostTemplate;
        }

        private static void OnGroupButtonClick(object sender, RoutedEventArgs e)
        {
            if ((sender as FrameworkElement)?.DataContext is DataGridGroupRow groupRow)
            {
                groupRow.GroupRowsVisibility = groupRow.GroupRowsVisibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        /// <summary>
        /// The details of a row are shown in a ContentControl that holds the element made from RowDetailsTemplate.
        /// </summary>
        private static DataTemplate MakeDetailsHostTemplate()
        {
            var template = new DataTemplate { VisualTree = new FrameworkElementFactory(typeof(ContentControl)) };
            template.Seal();
            return template;
        }

        /// <summary>
        /// A group row shows an expand button and the group's name, indented by the row's Padding.
        /// </summary>
        private static ControlTemplate MakeGroupRowTemplate()
        {
            var button = new FrameworkElementFactory(typeof(Button));
            button.SetValue(WidthProperty, 18d);
            button.SetValue(MarginProperty, new Thickness(2));
            button.SetBinding(ContentControl.ContentProperty, new Binding(nameof(DataGridGroupRow.GroupRowsVisibility)) { Converter = new ExpandGlyphConverter() });
            button.AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler(OnGroupButtonClick));
            var text = new FrameworkElementFactory(typeof(TextBlock));
            text.SetValue(TextBlock.VerticalAlignmentProperty, VerticalAlignment.Center);
            text.SetValue(TextBlock.FontWeightProperty, FontWeights.SemiBold);
            text.SetBinding(TextBlock.TextProperty, new Binding(nameof(DataGridRow.DataItem)));
            var panel = new FrameworkElementFactory(typeof(StackPanel));
            panel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            panel.AppendChild(button);
            panel.AppendChild(text);
            var border = new FrameworkElementFactory(typeof(Border));
            border.SetValue(Border.BackgroundProperty, new TemplateBindingExtension(BackgroundProperty));
            border.SetValue(Border.PaddingProperty, new TemplateBindingExtension(PaddingProperty));
            border.SetValue(Border.BorderBrushProperty, SystemColors.ControlDarkBrush);
            border.SetValue(Border.BorderThicknessProperty, new Thickness(0, 0, 0, 1));
            border.AppendChild(panel);
            var template = new ControlTemplate(typeof(WpfDataGridRow)) { VisualTree = border };
            template.Seal();
            return template;
        }

        private sealed class ExpandGlyphConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
                value is Visibility visibility && visibility == Visibility.Visible ? "\u2212" : "+";

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
                throw new NotSupportedException();
        }
    }
}
