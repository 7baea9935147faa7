using C1.WPF;
using MahApps.Metro.Controls;
using IXRIFEN.MIO.View.ViewModel;
using System.Windows;

namespace IXRIFEN.MIO.View.Views
{
    /// <summary>
    /// Interaction logic for DownloadConfigurationView.xaml
    /// </summary>
    public partial class DownloadConfigurationView : MetroWindow
    {
        public DownloadConfigurationView(DownloadConfigurationViewModel viewModel)
        {
            // Set before InitializeComponent so the XAML bindings already see the supplied view
            // model when they are first created.
            DataContext = viewModel;
            InitializeComponent();
        }
    }
}
