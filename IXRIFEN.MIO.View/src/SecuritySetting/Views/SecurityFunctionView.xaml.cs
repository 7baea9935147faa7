/*
 * Security settings window bound to a SecurityFunctionViewModel. It closes itself when a
 * NotificationMessage with the "SecuritySettings" token arrives on the default MvvmLight
 * messenger.
 */
using GalaSoft.MvvmLight.Messaging;
using MahApps.Metro.Controls;
using IXRIFEN.MIO.View.ProjectOrganiser;
using IXRIFEN.MIO.View.Properties;
using System.Windows.Controls;

namespace IXRIFEN.MIO.View.SecuritySetting.Views
{
    /// <summary>
    /// Interaction logic for SecurityFunctionView.xaml
    /// </summary>
    public partial class SecurityFunctionView : MetroWindow
    {
        public SecurityFunctionView(SecurityFunctionViewModel securityFunctionViewModel)
        {
            InitializeComponent();

            this.DataContext = securityFunctionViewModel;
            // Only messages sent with this exact token reach CloseWindow; their text is not
            // inspected.
            Messenger.Default.Register<NotificationMessage>(this, "SecuritySettings", CloseWindow);

        }
        private void CloseWindow(NotificationMessage obj)
        {
            this.Close();
        }
    }
}
