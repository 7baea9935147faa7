/*
 * Window whose constructor sets the given view model as DataContext before InitializeComponent
 * builds its XAML content.
 */
using C1.WPF.DataGrid;
using MahApps.Metro.Controls;
using IXRIFEN.MIO.View.ViewModel;

namespace IXRIFEN.MIO.View.Views
{
    public partial class ReadWriteSDCardView : MetroWindow
    {
        public ReadWriteSDCardView(ReadWriteSDCardViewModel viewModel)
        {
            DataContext = viewModel;
            InitializeComponent();
        }
    }
}
