// Stand-in for the ComponentOne WPF data grid (assembly C1.WPF.DataGrid.4), which no package registry here serves: the
// columns of C1DataGrid. Each one wraps the WPF DataGrid column that draws and edits its cells; Tag is the column's own.
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using WpfDataGridColumn = System.Windows.Controls.DataGridColumn;

namespace C1.WPF.DataGrid
{
    public abstract class DataGridColumn : DependencyObject
    {
        internal DataGridColumn(WpfDataGridColumn inner)
        {
            Inner = inner;
        }

        public object Header
        {
            get => Inner.Header;
            set => Inner.Header = value;
        }

        /// <summary>
        /// Free for the caller's use (parts 002 and 003 keep the header's resource key here).
        /// </summary>
        public object Tag { get; set; }

        public bool IsReadOnly
        {
            get => Inner.IsReadOnly;
            set => Inner.IsReadOnly = value;
        }

        public Visibility Visibility
        {
            get => Inner.Visibility;
            set => Inner.Visibility = value;
        }

        /// <summary>
        /// Position in the grid's Columns, or -1 when the column is in no grid.
        /// </summary>
        public int Index => Owner?.Columns.IndexOf(this) ?? -1;

        internal WpfDataGridColumn Inner { get; }

        internal C1DataGrid Owner { get; set; }
    }

    /// <summary>
    /// A column whose cells are made from CellTemplate.
    /// </summary>
    public class DataGridTemplateColumn : DataGridColumn
    {
        public DataGridTemplateColumn()
            : base(new System.Windows.Controls.DataGridTemplateColumn())
        {
        }

        public DataTemplate CellTemplate
        {
            get => Template.CellTemplate;
            set => Template.CellTemplate = value;
        }

        private System.Windows.Controls.DataGridTemplateColumn Template => (System.Windows.Controls.DataGridTemplateColumn)Inner;
    }

    /// <summary>
    /// A column that shows, and edits as text, the value that Binding reads from each row's item.
    /// </summary>
    public class DataGridTextColumn : DataGridColumn
    {
        public DataGridTextColumn()
            : base(new System.Windows.Controls.DataGridTextColumn())
        {
        }

        public BindingBase Binding
        {
            get => ((System.Windows.Controls.DataGridTextColumn)Inner).Binding;
            set => ((System.Windows.Controls.DataGridTextColumn)Inner).Binding = value;
        }
    }

    public class DataGridColumnCollection : ObservableCollection<DataGridColumn>
    {
    }
}
