/*
 * Recover-password window bound to a RecoverPasswordViewModel. It closes itself when a
 * NotificationMessage with the "RecoverPassword" token arrives on the default MvvmLight messenger.
 */
using System.Windows;
using System.Windows.Controls;
using MahApps.Metro.Controls;
using IXRIFEN.MIO.View.ViewModel;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight;

namespace IXRIFEN.MIO.View.SecuritySetting.Views
{
    /// <summary>
    /// Interaction logic for RecoverPasswordView.xaml
    /// </summary>
    public partial class RecoverPasswordView : MetroWindow
    {
        public RecoverPasswordView(RecoverPasswordViewModel recoverPasswordViewModel)
        {
            InitializeComponent();
            this.DataContext =recoverPasswordViewModel;
            // Only messages sent with this exact token reach CloseWindow; their text is not
            // inspected.
            Messenger.Default.Register<NotificationMessage>(this, "RecoverPassword", CloseWindow);
        }
        private void CloseWindow(NotificationMessage obj)
        {
            this.Close();
        }
    }
}
