/*
 * Window for choosing a rack, bound to a SelectHeaderAssemblyViewModel that also stays reachable
 * through a public property. List selection changes are sent to other components as MVVM Light
 * messages, not by calling them directly. Any click routed to the button handler closes the
 * window.
 */
#region  USING DIRECTIVES

using GalaSoft.MvvmLight.Messaging;
using MahApps.Metro.Controls;
using IXRIFEN.MIO.DataControlLogic.Models;
using IXRIFEN.MIO.View.Properties;
using IXRIFEN.MIO.View.ViewModel;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;

#endregion

namespace IXRIFEN.MIO.View.Views
{
    /// <summary>
    /// Interaction logic for SelectHeaderAssemblyView.xaml
    /// </summary>
    public partial class SelectHeaderAssemblyView : MetroWindow
    {
        #region CONSTRUCTOR
        /// <summary>
        /// DataContext is set before InitializeComponent, so bindings resolve on first build; the
        /// same instance is also kept in the property.
        /// </summary>
        public SelectHeaderAssemblyView(SelectHeaderAssemblyViewModel selectHeaderAssemblyViewModel)
        {
            DataContext = selectHeaderAssemblyViewModel;
            this.InitializeComponent();
            this.SelectHeaderAssemblyViewModel = selectHeaderAssemblyViewModel;
        }
        #endregion

        public SelectHeaderAssemblyViewModel SelectHeaderAssemblyViewModel { get; set; }


        #region EVENT HANDLERS
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// SelectedRack's General.OrderingCode is read and trimmed, then broadcast under the
        /// "BaseRackSelectionChanged" token. A cleared selection leaves SelectedRack null and
        /// nothing is sent.
        /// </summary>
        private void ListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The rack is read through DataContext, which refers to the same object as the
            // property unless either is reassigned later.
            var selectedRack = ((SelectHeaderAssemblyViewModel)this.DataContext).SelectedRack;
            if (selectedRack == null)
            {
                return;
            }
            string orderCode = selectedRack.General.OrderingCode;
            Messenger.Default.Send(new NotificationMessage<string>(orderCode.Trim(), string.Empty), "BaseRackSelectionChanged");
        }
        #endregion
    }
}
