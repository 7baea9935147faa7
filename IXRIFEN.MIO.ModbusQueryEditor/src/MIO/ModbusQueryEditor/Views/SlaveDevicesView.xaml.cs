/*
 * Code-behind for the station grid. It locks or unlocks the grid's second column according to
 * whether the project is locked or online. On load it reads that state from Constants, and
 * afterwards it follows messenger updates. It also re-reads column headers from resources on a
 * language change, blocks the Delete key, and moves the selection down one row on Tab or Down.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using C1.WPF.DataGrid;
using GalaSoft.MvvmLight.Messaging;
using IXRIFEN.MIO.Infrastructure;
using IXRIFEN.MIO.ModbusQueryEditor.Properties;

namespace IXRIFEN.MIO.ModbusQueryEditor.Views
{
    /// <summary>
    /// Interaction logic for SlaveDevicesView.xaml
    /// </summary>
    public partial class SlaveDevicesView
    {
        #region Constructor
        public SlaveDevicesView()
        {
            InitializeComponent();
            // Both status messages share one handler, so whichever arrives last decides the
            // column's read-only state. A true payload makes the column read-only.
            Messenger.Default.Register<bool>(this, "ProjectLockedStatusChanged",
            DisableRowEditing);
            Messenger.Default.Register<bool>(this, "NotifyOnlineStateToModules",
            DisableRowEditing);
            Messenger.Default.Register<string>("ApplicationLanguageChange", UpdateSlaveDeviceTabUI);
        }

        private void UpdateSlaveDeviceTabUI(string obj)
        {
            foreach (var item in StationGrid.Columns)
            {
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
        /// Disables Row Editing based on project status changed.
        /// </summary>
        /// <param name="status">Project status.</param>
        private void DisableRowEditing(bool status)
        {
            if ((null != StationGrid))
            {
                //Column Key is editable
                if (StationGrid.Columns.Count >= 2)
                {
                    StationGrid.Columns[1].IsReadOnly = status;
                }
            }
        }

        /// <summary>
        /// Key down of Queries
        /// </summary>
        /// <param name="sender">Object</param>
        /// <param name="e">KeyEventArgs</param>
        private void UserControl_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Delete)
            {
                e.Handled = true;
            }
            else if (e.Key == Key.Tab || e.Key == Key.Down)
            {
                // For example, with SelectedIndex 2 and 5 rows the selection moves to 3. On the
                // last row, index 4, the test 5 < 5 fails and the selection stays. With no
                // selection (-1), the first row is selected.
                int rowIndex = StationGrid.SelectedIndex;
                if (rowIndex + 1 < StationGrid.Rows.Count)
                {
                    StationGrid.SelectedIndex = rowIndex + 1;
                }
            }
        }
     
        #endregion

        #region Events

        /// <summary>
        /// Datagrid loaded event
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">RoutedEventArgs</param>
        private void StationGrid_Loaded(object sender, RoutedEventArgs e)
        {
            // If rows exist but none is selected, the first row is selected so that keyboard moves
            // have a starting point.
            if (null != StationGrid && StationGrid.Rows.Count > 0 && StationGrid.SelectedIndex < 0)
            {
                StationGrid.SelectedIndex = 0;
            }

            // The status messages only report changes, so the current state is read from Constants
            // when the grid loads.
            if (Constants.bIsProjectOnline || Constants.bIsProjectLocked)
            {
                //Column Key is not editable.
                if (null != StationGrid && StationGrid.Columns.Count >= 2)
                {
                    StationGrid.Columns[1].IsReadOnly = true;
                }
            }
            else
            {
                //Column Key is editable
                if (null != StationGrid && StationGrid.Columns.Count >= 2)
                {
                    StationGrid.Columns[1].IsReadOnly = false;
                }
            }

        }
        #endregion Events
    }
}
