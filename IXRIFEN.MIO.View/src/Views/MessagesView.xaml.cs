/*
 * Answers the "SaveMessageLog" message with a save-file dialog and passes the chosen path back
 * through the message's own callback, so the sender does the writing. The callback runs only when
 * the user confirms the dialog.
 */
using System;
using System.Windows.Controls;
using System.Windows.Forms;

using GalaSoft.MvvmLight.Messaging;

namespace IXRIFEN.MIO.View.Views
{
    /// <summary>
    /// Interaction logic for MessagesView.xaml
    /// </summary>
    public partial class MessagesView : System.Windows.Controls.UserControl
    {
        #region Construction

        public MessagesView()
        {
            InitializeComponent();

            Messenger.Default.Register<NotificationMessageAction<string>>(this, "SaveMessageLog", OpenSaveFileDialog);
        }

        #endregion Construction

        #region Methods

        private void OpenSaveFileDialog(NotificationMessageAction<string> message)
        {
            if (message == null) throw new ArgumentNullException("message");

            // The dialog offers only .txt files, adds the extension when the typed name lacks one,
            // and asks before overwriting an existing file.
            var dialog = new SaveFileDialog
            {
                Title = "Save Log File"
            ,
                OverwritePrompt = true
            ,
                DefaultExt = ".txt"
            ,
                AddExtension = true
            ,
                Filter = "Message Log Files (*.txt)|*.txt"
            ,
                ValidateNames = true
            };

            try
            {
                // Cancelling skips Execute, so the sender's callback is never called and nothing
                // is written.
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    message.Execute(dialog.FileName);
                }
            }
            finally
            {
                if (dialog != null)
                {
                    dialog.Dispose();
                }
            }
        }

        #endregion Methods
    }
}
