using MahApps.Metro.Controls;
using IXRIFEN.MIO.View.ViewModel;

namespace IXRIFEN.MIO.View.Views
{
    /// <summary>
    /// Interaction logic for UploadConfigurationView.xaml: reads the station's configuration back from the device.
    /// </summary>
    public partial class UploadConfigurationView : MetroWindow
    {
        public UploadConfigurationView(UploadConfigurationViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}
