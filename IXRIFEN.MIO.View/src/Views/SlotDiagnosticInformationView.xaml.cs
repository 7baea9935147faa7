using MahApps.Metro.Controls;
using IXRIFEN.MIO.View.ViewModel;

namespace IXRIFEN.MIO.View.Views
{
    /// <summary>
    /// Interaction logic for SlotDiagnosticInformationView.xaml: the diagnostics of every slot, polled while it is open.
    /// </summary>
    public partial class SlotDiagnosticInformationView : MetroWindow
    {
        public SlotDiagnosticInformationView(SlotDiagnosticInformationViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}
