using MahApps.Metro.Controls;
using IXRIFEN.MIO.View.ViewModel;

namespace IXRIFEN.MIO.View.Views
{
    /// <summary>
    /// Interaction logic for ShowDescriptionView.xaml: the text of a slot's error code.
    /// </summary>
    public partial class ShowDescriptionView : MetroWindow
    {
        public ShowDescriptionView(ShowDescriptionViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}
