/*
 * Code-behind for the settings grid. It re-reads column headers from the resource keys kept in
 * each column's Tag when the language changes, and blocks the Delete key. After a committed edit
 * it sets the shared Constants.bIsModbusTabModified flag. While that flag is set, the grid losing
 * focus sends an auto-save request over the messenger. Nothing here clears the flag.
 */
using System.Windows;
using System.Windows.Input;
using C1.WPF.DataGrid;
using GalaSoft.MvvmLight.Messaging;
using IXRIFEN.MIO.ModbusQueryEditor.Utilities;
using IXRIFEN.MIO.ModbusQueryEditor.ViewModels;
using IXRIFEN.MIO.ModbusQueryEditor.Views;
using IXRIFEN.MIO.ModbusQueryEditor.Properties;

namespace IXRIFEN.MIO.ModbusQueryEditor.Views
{
    /// <summary>
    /// Interaction logic for SettingsView.xaml
    /// </summary>
    public partial class SettingsView
    {
        public SettingsView()
        {
            InitializeComponent();
            Messenger.Default.Register<string>("ApplicationLanguageChange", UpdateSettingTabUI);
        }

        /// <summary>
        /// C1 Datagrid header string localization
        /// </summary>
        private void UpdateSettingTabUI(string obj)
        {
            foreach (var item in SettingGrid.Columns)
            {
                // A Tag that is not a string gives null and is skipped, as is a key with no
                // resource text.
                string headerText = item.Tag as string;
                if (!string.IsNullOrEmpty(headerText))
                {
                    string text = Properties.Resources.ResourceManager.GetString(headerText);
                    if (!string.IsNullOrEmpty(text))
                    {
                        item.Header = text;
                    }
                }
            }
        }

        /// <summary>
        /// Event:PreviewKeyDown to handle delete key
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SettingGrid_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Handling Delete in the preview stage stops the grid from ever seeing the key, so it
            // cannot delete rows or clear cells with it.
            if (e.Key == System.Windows.Input.Key.Delete)
            {
                e.Handled = true;
            }
        }

        private void SettingGrid_CommittedEdit(object sender, DataGridRowEventArgs e)
        {
            // Only committed edits set the flag; an edit that is cancelled leaves it untouched.
            Constants.bIsModbusTabModified = true;
        }

        /// <summary>
        /// Event: Lost focus to save the modified setting changes
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SettingGrid_LostFocus(object sender, RoutedEventArgs e)
        {
            // LostFocus is a bubbling routed event, so it can fire as focus moves between elements
            // inside the grid. The request may therefore be sent more than once while the flag
            // stays set.
            if (Constants.bIsModbusTabModified) //Modified in settings tab
            {
                // The request goes out as a NotificationMessage<string> under the
                // "CallForAutoSave" token. Only listeners registered with that token receive it.
                Messenger.Default.Send(new GalaSoft.MvvmLight.Messaging.
                    NotificationMessage<string>("CallForAutoSave", "CallForAutoSave"),
                    "CallForAutoSave");
            }
        }
    }
}
