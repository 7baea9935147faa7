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
            // The view model sets DialogResult and then CloseSignal, at times from the download's continuation.
            viewModel.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(DownloadConfigurationViewModel.CloseSignal) && viewModel.CloseSignal)
                {
                    Dispatcher.BeginInvoke(new System.Action(() => { if (IsVisible) DialogResult = viewModel.DialogResult ?? false; }));
                }
            };
        }
    }
}
