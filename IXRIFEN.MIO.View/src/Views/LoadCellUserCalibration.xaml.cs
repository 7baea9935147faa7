/*
 * UserControl defined by its XAML; its constructor only loads the markup, leaving DataContext to
 * XAML or the parent.
 */
using C1.WPF.Excel;
using IXRIFEN.MIO.View.Properties;
using IXRIFEN.MIO.View.ViewModel;
using System.Windows;
using System.Windows.Controls;

namespace IXRIFEN.MIO.View.Views
{
    /// <summary>
    /// Interaction logic for LoadCellUserCalibration.xaml
    /// </summary>
    public partial class LoadCellUserCalibration : UserControl
    {
        public LoadCellUserCalibration()
        {
            InitializeComponent();
        }
    }
}
