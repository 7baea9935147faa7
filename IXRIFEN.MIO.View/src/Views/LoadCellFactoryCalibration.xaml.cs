/*
 * UserControl whose behaviour lies in its XAML; the constructor only loads that markup and sets no
 * DataContext here.
 */
using IXRIFEN.MIO.View.Properties;
using IXRIFEN.MIO.View.ViewModel;
using System.Windows;
using System.Windows.Controls;

namespace IXRIFEN.MIO.View.Views
{
    /// <summary>
    /// Interaction logic for LoadCellFactoryCalibration.xaml
    /// </summary>
    public partial class LoadCellFactoryCalibration : UserControl
    {
        public LoadCellFactoryCalibration()
        {
            InitializeComponent();
        }
    }
}
