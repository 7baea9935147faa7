/*
 * Shows address-map channels in a C1 DataGrid whose rows hold nested detail grids, and decides
 * which rows, group rows and detail panes are visible. The view model is set as DataContext before
 * InitializeComponent, so XAML bindings see it while the tree is built. Row-loading handlers
 * collapse rows named "Reserved" and otherwise follow each model's visibility flags. The
 * details-presenter handler shows a child grid's group row only when a channel of that group is
 * visible. Window clicks and closing send MVVM Light messages on the "ValidateUpdateAddressMap"
 * token, and closing then reads the shared flag Constants.bIsValueUpdated to decide whether to
 * cancel.
 */
#region  USING DIRECTIVES

using C1.WPF.DataGrid;
using GalaSoft.MvvmLight.Messaging;
using MahApps.Metro.Controls;
using IXRIFEN.MIO.DataControl.Models;
using IXRIFEN.MIO.Infrastructure;
using IXRIFEN.MIO.View.ProcessData;
using IXRIFEN.MIO.View.Properties;
using IXRIFEN.MIO.View.ViewModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DataGridRow = C1.WPF.DataGrid.DataGridRow;
using DataGridRowEventArgs = C1.WPF.DataGrid.DataGridRowEventArgs;
using DataGridRowDetailsEventArgs = C1.WPF.DataGrid.DataGridRowDetailsEventArgs;

#endregion

namespace IXRIFEN.MIO.View.Views
{
    /// <summary>
    /// Interaction logic for AddressMappingView.xaml
    /// </summary>
    public partial class AddressMappingView : MetroWindow
    {
        public AddressMappingView(AddressMappingViewModel viewModel)
        {
            DataContext = viewModel;
            InitializeComponent();
        }
        
        /// <summary>
        /// Toggles the detail panes of all top-level rows, with the button Tag holding the current
        /// state as a Visibility name. For example, Tag "Visible" means details are shown, so a
        /// click collapses every row's details, stores Collapsed in Tag and relabels the button
        /// with the ExpandAll text.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Tag is parsed from its string form, so it works both for a string set in XAML
                // and for a Visibility value stored by an earlier click.
                if ((System.Windows.Visibility)System.Enum.Parse(typeof(System.Windows.Visibility), btnCollapseAll.Tag.ToString()) == System.Windows.Visibility.Visible)
                {
                    (sender as System.Windows.Controls.Button).Tag = System.Windows.Visibility.Collapsed;
                    btnCollapseAll.Content = IXRIFEN.MIO.View.Properties.Resources.ExpandAll;
                    grdChannels.Rows.ToList().ForEach(x => x.DetailsVisibility = Visibility.Collapsed);
                    grdChannels.Refresh(false, true, true, true, true);
                }
                else
                {
                    (sender as System.Windows.Controls.Button).Tag = System.Windows.Visibility.Visible;
                    btnCollapseAll.Content = IXRIFEN.MIO.View.Properties.Resources.CollapseAll;
                    grdChannels.Rows.ToList().ForEach(x => x.DetailsVisibility = Visibility.Visible);
                    grdChannels.Refresh(false, true, true, true, true);
                }
            }
            catch(Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// All rows start expanded, and the mapping parameter grid is read-only while
        /// Constants.IsGxWorksProjectUploaded is set.
        /// </summary>
        private void MetroWindow_Loaded(object sender, RoutedEventArgs e)
        {
            grdChannels.Rows.ExpandAll();
            mappingParameterGrid.IsEnabled = !Constants.IsGxWorksProjectUploaded;
        }

        /// <summary>
        /// Handles rows of the bit-level child grid: a ChannelBitModel whose text is "Reserved" is
        /// collapsed, and any other follows IsVisible. Rows holding other item types keep their
        /// visibility.
        /// </summary>
        private void ChildC1Datagrid2_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            try
            {
                if(e.Row.DataItem is ChannelBitModel)
                {
                    ChannelBitModel channel = e.Row.DataItem as ChannelBitModel;
                    if(channel == null)
                    {
                        return;
                    }
                    // Both sides are lowercased, so "RESERVED" and "reserved" are also hidden.
                    if (channel.text.ToLower().Equals("Reserved".ToLower()))
                    {
                        e.Row.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        e.Row.Visibility = channel.IsVisible ? Visibility.Visible : Visibility.Collapsed;
                    }
                }
            }
            catch(Exception exception)
            {
                (this.DataContext as ProcessDataViewModel)?.Logger.Log(exception, exception.Message, LogLevel.Error);
            }
        }
        /// <summary>
        /// Handles channel rows: "Reserved" names are collapsed, Bit-type rows follow SBDisabled
        /// and pass that state to their group row, and any other type follows IsVisible.
        /// </summary>
        private void ChildC1Datagrid_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            try
            {
                // This runs on every child row load, so top-level rows collapsed earlier,
                // including through the toggle button, are expanded again when their children
                // load.
                grdChannels.Rows.ExpandAll();
                if (e.Row.DataItem is ChannelModel)
                {
                    ChannelModel channel = e.Row.DataItem as ChannelModel;
                    if (channel == null)
                    {
                        return;
                    }
                    if (channel.Channel.Name.DefaultText.ToLower().Equals("Reserved".ToLower()))
                    {
                        e.Row.Visibility = Visibility.Collapsed;
                    }
                    else if (channel.Type.ToLower().Equals(ChannelType.Bit.ToString().ToLower()))
                    {
                        Visibility groupRowVisibility = channel.SBDisabled ? Visibility.Collapsed : Visibility.Visible;
                        e.Row.Visibility = groupRowVisibility;
                        // The row looked up by the channel's Group gets the same visibility as the
                        // bit row, but only when such a row exists.
                        if (grdChannels.Rows[channel.Group] != null)
                        {
                            grdChannels.Rows[channel.Group].Visibility = groupRowVisibility;
                        }
                    }
                    else
                    {
                        e.Row.Visibility = channel.IsVisible ? Visibility.Visible : Visibility.Collapsed;
                    }
                }
            }
            catch (Exception exception)
            {
                (this.DataContext as ProcessDataViewModel)?.Logger.Log(exception, exception.Message, LogLevel.Error);
            }
        }
        /// <summary>
        /// When a detail pane loads, finds the child grid named "ChildC1Datagrid" inside its Grid
        /// and sets each channel group's row visibility. The group row is collapsed for an
        /// SBDisabled channel; otherwise it is shown only if some channel in that group has
        /// IsVisible true.
        /// </summary>
        private void grdChannels_LoadedRowDetailsPresenter(object sender, DataGridRowDetailsEventArgs e)
        {
            try
            {
                Grid detailsElement = e.DetailsElement as Grid;
                if (detailsElement != null)
                {
                    C1DataGrid childc1Datagrid = detailsElement.FindChild<C1DataGrid>("ChildC1Datagrid");
                    if (childc1Datagrid != null)
                    {
                        foreach (DataGridRow row in childc1Datagrid.Rows)
                        {
                            if (row != null && row.DataItem is ChannelModel)
                            {
                                ChannelModel channel = row.DataItem as ChannelModel;
                                // The loop visits every row, so a group's row ends with the state
                                // set by the last ChannelModel row of that group.
                                if (channel.SBDisabled)
                                {
                                    childc1Datagrid.Rows[channel.Group].Visibility = Visibility.Collapsed;
                                }
                                else
                                {
                                    // Example: a group holding two channels with IsVisible false
                                    // and true collects both here, one matches the visible check
                                    // below, and the group row is shown.
                                    List<ChannelModel> combinedGroupChannel = new List<ChannelModel>();
                                    foreach (DataGridRow combinedGroupRows in childc1Datagrid.Rows)
                                    {
                                        if (combinedGroupRows.DataItem is ChannelModel && ((ChannelModel)combinedGroupRows.DataItem).Group == channel.Group)
                                        {
                                            combinedGroupChannel.Add(combinedGroupRows.DataItem as ChannelModel);
                                        }
                                    }
                                    if (combinedGroupChannel.Where(c => c.Group.ToLower() == channel.Group.ToLower() && c.IsVisible == true).Count() > 0)
                                    {
                                        childc1Datagrid.Rows[channel.Group].Visibility = Visibility.Visible;
                                    }
                                    else
                                    {
                                        childc1Datagrid.Rows[channel.Group].Visibility = Visibility.Collapsed;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// A left click anywhere moves focus to the main grid, then asks the
        /// "ValidateUpdateAddressMap" recipients to check for changed values.
        /// </summary>
        private void MetroWindow_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            grdChannels.Focus();
            Messenger.Default.Send(new NotificationMessage("ValidateUpdateAddressMap", "CheckForChangeInValue"), "ValidateUpdateAddressMap");
        }

        private void MetroWindow_Closing(object sender, CancelEventArgs e)
        {
            var mapDataContext = ((AddressMappingView)sender).DataContext as AddressMappingViewModel;
            // Only the first module's RequiresHeaderAssembly decides whether the change check runs
            // on close.
            if (mapDataContext.ModuleList[0].RequiresHeaderAssembly)
            {
                Messenger.Default.Send(new NotificationMessage("CheckForChangeInValue", "CheckForChangeInValueOnClose"), "ValidateUpdateAddressMap");
                // Messenger.Default.Send delivers synchronously, so this flag already reflects
                // whatever the recipients set while handling the message.
                if (Constants.bIsValueUpdated)
                {
                    e.Cancel = true;
                    // The flag is reset after cancelling, so the next close attempt is not blocked
                    // by the same value.
                    Constants.bIsValueUpdated = false;
                }
            }
        }
        }
}
