using MahApps.Metro.Controls;
using IXRIFEN.MIO.View.ViewModel;

namespace IXRIFEN.MIO.View.Views
{
    /// <summary>
    /// Interaction logic for ScanIOModuleView.xaml: scans the modules of the connected station and adds them to the project.
    /// </summary>
    public partial class ScanIOModuleView : MetroWindow
    {
        public ScanIOModuleView(ScanIOModuleViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}
