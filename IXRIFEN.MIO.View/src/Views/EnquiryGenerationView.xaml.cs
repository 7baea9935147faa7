/*
 * Hosts the view model passed in as its data context, set before InitializeComponent so the XAML's
 * bindings resolve against it as it loads.
 */
using MahApps.Metro.Controls;
using IXRIFEN.MIO.View.ViewModel;

namespace IXRIFEN.MIO.View.Views
{
    /// <summary>
    /// Interaction logic for EnquiryGenerationView.xaml
    /// </summary>
    public partial class EnquiryGenerationView : MetroWindow
    {
        public EnquiryGenerationView(EnquiryGenerationViewModel enquiryGenerationViewModel)
        {
            DataContext = enquiryGenerationViewModel;
            InitializeComponent();
        }
    }
}
