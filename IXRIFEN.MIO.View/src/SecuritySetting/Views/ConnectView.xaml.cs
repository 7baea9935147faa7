/*
 * Connect window bound to a ConnectAsViewModel. It closes itself when a NotificationMessage with
 * the "ConnectView" token arrives on the default MvvmLight messenger.
 */
using GalaSoft.MvvmLight.Messaging;
using MahApps.Metro.Controls;
using IXRIFEN.MIO.View.ProjectOrganiser;
using IXRIFEN.MIO.View.Properties;
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight;
using IXRIFEN.MIO.View.SecuritySetting;

namespace IXRIFEN.MIO.View.SecuritySetting.Views
{
    /// <summary>
    /// Interaction logic for ConnectView.xaml
    /// </summary>
    public partial class ConnectView : MetroWindow
    {
        public ConnectView(ConnectAsViewModel connectViewModel)
        {
            InitializeComponent();
            this.DataContext = connectViewModel;
            // This window is registered as the recipient under the token; the message content is
            // ignored and any matching message closes it.
            Messenger.Default.Register<NotificationMessage>(this, "ConnectView", CloseWindow);
        }
        private void CloseWindow(NotificationMessage obj)
        {
            this.Close();
        }
    }
}
