/*
 * Shows a message window bound to a MessageBoxViewModel and reports the user's choice through
 * MessageDialogResult once the window has closed. When the view model asks for it, the bound text
 * is replaced by a fixed version-mismatch explanation with a clickable download link. Button
 * presses arrive as MVVM Light messenger tokens, not as direct event handlers. Each of the three
 * tokens sets the result and closes the window, and the OK path first broadcasts the state of the
 * "do not show" checkbox.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Navigation;

using GalaSoft.MvvmLight.Messaging;

using MahApps.Metro.Controls;

using IXRIFEN.MIO.View.ViewModel;

namespace IXRIFEN.MIO.View.Views
{
    /// <summary>
    /// Interaction logic for MessageBoxView.xaml
    /// </summary>
    public partial class MessageBoxView : MetroWindow
    {
        #region Construction

        public MessageBoxView(MessageBoxViewModel messageBoxViewModel)
        {
            // The view model is assigned before InitializeComponent so the XAML bindings resolve
            // against it as soon as they are created.
            this.DataContext = messageBoxViewModel;
            InitializeComponent();
            if (messageBoxViewModel.ShowMismatchErrorMessage)
            {
                // Clearing first drops whatever text the XAML placed in the block, so the mismatch
                // text replaces it instead of being appended to it.
                this.txtMessageBox.Inlines.Clear();
               
                this.txtMessageBox.Inlines.Add(
                                   "Module version of at least one module is not recognized by configuration tool.\nThis may be due to,\n" +
                                   "\n" +
                                   "    1) You are trying to open project created using newer tool version\n" +
                                   "         OR\n" +
                                   "      2) You are trying upload from modular IO station with newer version modules\n" +
                                   "         OR\n" + 
                                   "      3) Modules in project are added by scanning from modular IO station with newer version modules  \n" +
                                   "\n" +
                                   "It is recommended to update Modular IO configurator tool.\n" +
                                   "Visit '");

                Hyperlink link = new Hyperlink() { NavigateUri = new System.Uri("https://www.io-configurator.example/fa/io-tool-download.php") };
                link.Inlines.Add("https://www.io-configurator.example/fa/io-tool-download.php");
                // A Hyperlink in a plain window does not navigate by itself, so the click is
                // routed to Hyperlink_RequestNavigate, which opens the link's NavigateUri.
                link.RequestNavigate += Hyperlink_RequestNavigate;
                this.txtMessageBox.Inlines.Add(link);

                this.txtMessageBox.Inlines.Add("' to download." +
                                   "\n\nOR\n\n"+
                                   "Module version can be changed to version available in configurator tool.\n" +
                                   "Please note, replacing module may lead to loss of parameter data in configuration.\n" + 
                                   "\nClick ‘OK’ to change device version.");

                // Resetting the flag makes the mismatch text one-shot, so a later window built
                // from the same view model shows its normal text.
                messageBoxViewModel.ShowMismatchErrorMessage = false;
            }

            // Each handler is registered with this window as recipient, so it runs only for
            // messages sent with the exact token string.
            Messenger.Default.Register<string>(this, "NoClicked", s =>
            {
                this.MessageDialogResult = false;
                this.Close();
            });
            Messenger.Default.Register<string>(this, "OkClicked", s =>
            {
                // The checkbox value goes out under its own token before Close, while the window
                // and its controls still exist.
                Messenger.Default.Send(new GalaSoft.MvvmLight.Messaging.NotificationMessage<bool>((bool)this.checkboxDoNotShow.IsChecked, "CheckBoxValueChanged"), "CheckBoxValueChanged");
                this.MessageDialogResult = true;
                this.Close();
            });
            Messenger.Default.Register<bool>(this, "CancelClicked", msg =>
            {
                // The cancel message carries a flag: true leaves the result null, meaning no
                // decision was made, and false gives the same result as No.
                if (msg)
                {
                    this.MessageDialogResult = null;
                }
                else
                {
                    this.MessageDialogResult = false;
                }
                this.Close();
            });
        }

        #endregion Construction

        #region Properties

        /// <summary>
        /// Stays null until one of the button messages sets it, so a window closed any other way
        /// reports null.
        /// </summary>
        public bool? MessageDialogResult { get; set; }

        #endregion Properties

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // The URL is handed to the shell, which opens the default browser.
            Process.Start(new ProcessStartInfo(e.Uri.ToString()) { UseShellExecute = true });
        }

    }
}
