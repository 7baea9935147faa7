using System;
using MahApps.Metro.Controls;
using IXRIFEN.MIO.View.ViewModel;

namespace IXRIFEN.MIO.View.Views
{
    /// <summary>
    /// Interaction logic for ClearForcedOutputView.xaml: the choice of which forced outputs to clear.
    /// </summary>
    public partial class ClearForcedOutputView : MetroWindow
    {
        public ClearForcedOutputView(ClearForcedOutputViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
            // The view model confirms by setting DialogResult and then CloseSignal; ShowDialog returns that result.
            viewModel.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(ClearForcedOutputViewModel.CloseSignal) && viewModel.CloseSignal)
                {
                    Dispatcher.BeginInvoke(new Action(() => { if (IsVisible) DialogResult = viewModel.DialogResult ?? false; }));
                }
            };
        }
    }
}
