using IXRIFEN.CALTEVIA.ModbusQueryEditor.ViewModels;
using MahApps.Metro.Controls;
using System.Windows;

namespace IXRIFEN.CALTEVIA.ModbusQueryEditor.Views
{
    /// <summary>
    /// Interaction logic for IOMappingModbus.xaml
    /// </summary>
    public partial class IOMappingModbus : MetroWindow
    {
        public IOMappingModbus(ModbusIOMappingViewModel IOMappingViewModel)
        {
            InitializeComponent();
            this.DataContext = IOMappingViewModel;
        }

        private void MetroWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Wired to Loaded in XAML so rows bound from the view model exist before all are
            // expanded.
            grdIOQuery.Rows.ExpandAll();
        }
    }
}
