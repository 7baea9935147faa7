/*
 * Hosts the add-module dialog and links its tree view to the rest of the app through the MVVM
 * Light messenger. Constructing the window sets the shared open flag and broadcasts on the
 * NonModelDialogOpen token; closing clears the flag and broadcasts again. A tree selection whose
 * item or data context is an IOModuleViewModel is sent on the IOModuleSelectionChanged token.
 * Wheel events over the tree are passed up to its parent.
 */
using C1.WPF;
using GalaSoft.MvvmLight.Messaging;
using IXRIFEN.MIO.Infrastructure;
using IXRIFEN.MIO.View.ViewModel;
using MahApps.Metro.Controls;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IXRIFEN.MIO.View.TreeView
{
    /// <summary>
    /// Interaction logic for AddModuleView.xaml
    /// </summary>
    public partial class AddModuleView : MetroWindow
    {
        #region Constructors

        public AddModuleView()
        {
            InitializeComponent();
            // The flag is set before the broadcast, so any listener that reads it on this message
            // sees the dialog as open.
            Constants.IsAddModuleDialogueOpen = true;
            Messenger.Default.Send("NonModelDialogOpen", "NonModelDialogOpen");
        }

        public AddModuleView(AddModuleViewModel addModuleViewModel)
        {
            InitializeComponent();
            DataContext = addModuleViewModel;
            AddModuleViewModel = addModuleViewModel;
            Constants.IsAddModuleDialogueOpen = true;
            Messenger.Default.Send("NonModelDialogOpen", "NonModelDialogOpen");
        }

        #endregion Constructors

        #region Properties

        public AddModuleViewModel AddModuleViewModel { get; set; }

        #endregion Properties

        #region Delegate Event Subscription Methods

        private void C1TreeView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only the first newly selected item is used; an empty or null selection sends
            // nothing.
            if (e?.AddedItems?.Count > 0)
            {
                // The selected node's own child collection is checked first, through its current
                // item.
                if (((e.AddedItems[0] as C1TreeViewItem)?.Items.CurrentItem) is IOModuleViewModel)
                {
                    IOModuleViewModel item = (((e.AddedItems[0] as C1TreeViewItem)?.Items.CurrentItem) as IOModuleViewModel);
                    if (item == null)
                    {
                        return;
                    }
                    Messenger.Default.Send(new GalaSoft.MvvmLight.Messaging.NotificationMessage<IOModuleViewModel>(item, string.Empty), "IOModuleSelectionChanged");
                }

                // This is a separate check on the node's data context, so a selection that matches
                // both checks sends two messages.
                if ((e.AddedItems[0] as C1TreeViewItem)?.DataContext is IOModuleViewModel)
                {
                    IOModuleViewModel item = ((e.AddedItems[0] as C1TreeViewItem)?.DataContext as IOModuleViewModel);
                    if (item == null)
                    {
                        return;
                    }
                    Messenger.Default.Send(new GalaSoft.MvvmLight.Messaging.NotificationMessage<IOModuleViewModel>(item, string.Empty), "IOModuleSelectionChanged");
                }
            }
        }

        #endregion Delegate Event Subscription Methods

        protected override void OnClosing(CancelEventArgs e)
        {
            ((AddModuleViewModel)this.DataContext)?.UnregisterMessage();
            base.OnClosing(e);
            Constants.IsAddModuleDialogueOpen = false;
            Messenger.Default.Send("NonModelDialogOpen", "NonModelDialogOpen");
        }

        private void C1TreeView_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (!e.Handled)
            {
                e.Handled = true;
                // A copy with the same delta is raised on the logical parent, so an enclosing
                // scroll area scrolls instead of the tree. If there is no parent, the wheel event
                // is simply consumed.
                var eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
                eventArg.RoutedEvent = UIElement.MouseWheelEvent;
                eventArg.Source = sender;
                var parent = ((Control)sender).Parent as UIElement;
                parent?.RaiseEvent(eventArg);
            }
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Close runs OnClosing, which clears the flag and broadcasts; the next lines then
            // repeat both steps.
            Close();
            Constants.IsAddModuleDialogueOpen = false;
            Messenger.Default.Send("NonModelDialogOpen", "NonModelDialogOpen");
        }
    }
}
