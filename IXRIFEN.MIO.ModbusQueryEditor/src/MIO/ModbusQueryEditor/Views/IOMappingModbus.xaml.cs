/*
 * Shows the Modbus I/O mapping window for the given view model. It closes itself when that model
 * raises CloseSignal as true, and expands every row of grdIOQuery once loaded.
 */
using IXRIFEN.MIO.ModbusQueryEditor.ViewModels;
using MahApps.Metro.Controls;
using System.Windows;

namespace IXRIFEN.MIO.ModbusQueryEditor.Views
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
            IOMappingViewModel.PropertyChanged += (sender, e) =>
            {
                // A change of CloseSignal back to false leaves the window open.
                if (e.PropertyName == nameof(ModbusIOMappingViewModel.CloseSignal) && IOMappingViewModel.CloseSignal)
                {
                    Close();
                }
            };
        }

        private void MetroWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // This runs from the Loaded handler.
            grdIOQuery.Rows.ExpandAll();
        }
    }
}
