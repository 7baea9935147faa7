/*
 * Provides the toolbar control. It listens on the default messenger for a request to pick a
 * project file, and for string messages that reset its two option combo boxes. When the control
 * loads, it copies its keyboard and mouse bindings to the window that hosts it, so the shortcuts
 * work anywhere in that window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GalaSoft.MvvmLight.Messaging;
using IXRIFEN.MIO.Infrastructure;
using Forms = System.Windows.Forms;

namespace IXRIFEN.MIO.View.ToolBar
{
    /// <summary>
    /// Interaction logic for ToolBar.xaml
    /// </summary>
    public partial class ToolBar : UserControl
    {
        public ToolBar()
        {
            InitializeComponent();

            // Only messages sent with this token reach the handler, and the sender's callback
            // receives the chosen file path.
            Messenger.Default.Register<NotificationMessageAction<string>>(this, "OpenExistingProjectView", OpenExistingProjectView);

            Messenger.Default.Register<string>("ApplicationLanguageChange", UpdateDropdownListLanguage);

            Loaded += ToolBar_Loaded;
        }

        /// <summary>
        /// The argument is ignored, and both combo boxes are reset to their default options.
        /// </summary>
        private void UpdateDropdownListLanguage(string obj)
        {
            ShowValueOptionComboBox.SelectedValue = ShowValueOptions.Continuously;
            ProductViewOptionComboBox.SelectedValue = ProductViewOptions.NormalView;
        }

        private void ToolBar_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // GetWindow returns null if the control is not hosted in a window, and the
                // null-conditional operators then skip the copy.
                var mainWindow = Window.GetWindow(this);
                foreach (InputBinding inputBinding in InputBindings)
                {
                    mainWindow?.InputBindings?.Add(inputBinding);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        private void OpenExistingProjectView(NotificationMessageAction<string> message)
        {
            try
            {
                if (message == null)
                {
                    // A null message is ignored, so no dialog is shown.
                    return;
                }

                using (var dialog = new System.Windows.Forms.OpenFileDialog())
                {
                    dialog.Filter = Properties.Resources.ProjectFiles + " (*.mio)|*.mio";
                    dialog.Title = Properties.Resources.PleaseSelectProjectFileToLoad;

                    // If the user cancels, the sender's callback is never run.
                    if (dialog.ShowDialog() == Forms.DialogResult.OK)
                    {
                        message.Execute(dialog.FileName);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
