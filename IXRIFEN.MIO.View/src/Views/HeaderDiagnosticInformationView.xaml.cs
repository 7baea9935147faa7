using MahApps.Metro.Controls;
using IXRIFEN.MIO.View.ViewModel;

namespace IXRIFEN.MIO.View.Views
{
    /// <summary>
    /// Interaction logic for HeaderDiagnosticInformationView.xaml: the header's diagnostics, polled while it is open.
    /// </summary>
    public partial class HeaderDiagnosticInformationView : MetroWindow
    {
        public HeaderDiagnosticInformationView(HeaderDiagnosticInformationViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}
