/*
 * Shows a window bound to an add-header view model and forwards tree selection changes through the
 * MVVM Light default messenger. Both handler overloads, one for WPF tree events and one for C1
 * selection events, send the selected HeaderViewModel under the token "HeaderSelectionChanged".
 */
using C1.WPF;
using GalaSoft.MvvmLight.Messaging;
using MahApps.Metro.Controls;
using IXRIFEN.MIO.View.ViewModel;

namespace IXRIFEN.MIO.View.TreeView
{
    public partial class AddHeaderView : MetroWindow
    {
        /// <summary>
        /// Leaves DataContext and AddHeaderViewModel unset, so bindings resolve nothing until the
        /// caller assigns one.
        /// </summary>
        public AddHeaderView()
        {
            this.InitializeComponent();
        }

        public AddHeaderView(AddHeaderViewModel addHeaderViewModel)
        {
            this.InitializeComponent();
            this.DataContext = addHeaderViewModel;
            AddHeaderViewModel = addHeaderViewModel;
        }

        public AddHeaderViewModel AddHeaderViewModel { get; set; }

        private void TreeView_SelectedItemChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<object> e)
        {
            // A cleared selection arrives as a null NewValue and sends no message.
            if (e?.NewValue == null)
            {
                return;
            }

            // Selected items of any other type are ignored.
            if (e.NewValue is HeaderViewModel)
            {
                Messenger.Default.Send(
                    new NotificationMessage<HeaderViewModel>(e.NewValue as HeaderViewModel, string.Empty),
                    "HeaderSelectionChanged");
            }
        }

        private void TreeView_SelectedItemChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (e?.AddedItems?.Count > 0)
            {
                // Only the first added item is checked, and only when it is a C1TreeViewItem whose
                // DataContext is a HeaderViewModel.
                if ((e.AddedItems[0] as C1TreeViewItem)?.DataContext is HeaderViewModel)
                {
                    var selectedItem = (e.AddedItems[0] as C1TreeViewItem)?.DataContext as HeaderViewModel;

                    if (selectedItem == null)
                    {
                        return;
                    }

                    // Only recipients registered with this exact token receive the message.
                    Messenger.Default.Send(new NotificationMessage<HeaderViewModel>(selectedItem, string.Empty),
                        "HeaderSelectionChanged");
                }
            }
        }
    }
}
