using System;
using MahApps.Metro.Controls;
using IXRIFEN.MIO.View.ViewModel;

namespace IXRIFEN.MIO.View.Views
{
    /// <summary>
    /// Interaction logic for ClearParameterValueView.xaml: the choice of which online written parameter values to clear.
    /// </summary>
    public partial class ClearParameterValueView : MetroWindow
    {
        public ClearParameterValueView(ClearParameterValueViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
            // The view model confirms by setting DialogResult and then CloseSignal; ShowDialog returns that result.
            viewModel.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(ClearParameterValueViewModel.CloseSignal) && viewModel.CloseSignal)
                {
                    Dispatcher.BeginInvoke(new Action(() => { if (IsVisible) DialogResult = viewModel.DialogResult ?? false; }));
                }
            };
        }
    }
}
