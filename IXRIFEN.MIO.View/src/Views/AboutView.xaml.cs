/*
 * Shows the about window, with the view model given by its caller as the data source for its
 * bindings.
 */
using MahApps.Metro.Controls;
using IXRIFEN.MIO.View.ViewModel;
using System.Windows;

namespace IXRIFEN.MIO.View.Views
{
    /// <summary>
    /// Interaction logic for AboutView.xaml
    /// </summary>
    public partial class AboutView : MetroWindow
    {
        public AboutView(AboutViewModel aboutViewModel)
        {
            // The data context is set before the XAML loads, so bindings made during
            // InitializeComponent find it straight away.
            DataContext = aboutViewModel;
            InitializeComponent();
        }
    }
}
