/*
 * Window code-behind that takes its view model through the constructor as DataContext and limits
 * the ipAdrsHub control's last segment to 0 through 255.
 */
using MahApps.Metro.Controls;
using IXRIFEN.MIO.View.ViewModel;
using System.Windows;

namespace IXRIFEN.MIO.View.Views
{
    /// <summary>
    /// CommunicationView.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class CommunicationView : MetroWindow
    {
        public CommunicationView(CommunicationViewModel viewModel)
        {
            InitializeComponent();
            this.DataContext = viewModel;
            ipAdrsHub.LastSegmentMinValue = 0;
            ipAdrsHub.LastSegmentMaxValue = 255;
        }
    }
}
