/*
 * UserControl defined entirely by its XAML; the constructor just loads the markup and assigns no
 * DataContext.
 */
using IXRIFEN.MIO.View.Properties;
using IXRIFEN.MIO.View.ViewModel;
using System.Windows;
using System.Windows.Controls;

namespace IXRIFEN.MIO.View.Views
{
    /// <summary>
    /// Interaction logic for LoadCellInputModuleCalibration.xaml
    /// </summary>
    public partial class LoadCellInputModuleCalibration : UserControl
    {
        public LoadCellInputModuleCalibration()
        {
            InitializeComponent();
        }
    }
}
