/*
 * Drives row visibility and a few commands for a hierarchical C1DataGrid of channels. Each channel
 * row has a group row, found by the channel's Group value, and a child grid of channel bits.
 * Visibility is recomputed when MvvmLight Messenger messages arrive and again as each row loads:
 * rows named Reserved stay hidden, and a group row collapses when none of its channels is visible
 * or when an SB channel is disabled. Most handlers catch exceptions and log them through the view
 * model's Logger; if DataContext is not a ProcessDataViewModel, the exception is dropped without a
 * log entry.
 */
namespace IXRIFEN.MIO.View.Views
{
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using C1.WPF.DataGrid;
    using C1.WPF.Excel;
    using GalaSoft.MvvmLight.Messaging;
    using IXRIFEN.MIO.DataControl.Models;
    using IXRIFEN.MIO.Infrastructure;
    using IXRIFEN.MIO.View.ProcessData;
    using IXRIFEN.MIO.View.Properties;

    /// <summary>
    /// Interaction logic for ProcessDataView.xaml
    /// </summary>
    public partial class ProcessDataView : UserControl
    {
        public ProcessDataView()
        {
            this.InitializeComponent();

            // The handler runs only for ChannelModel messages sent with exactly this token.
            Messenger.Default.Register<ChannelModel>(this, "SBDisabled", this.OnSBDisabled);

            // On visibility change refresh view(mainly to refresh the merged row header)
            Messenger.Default.Register<ChannelModel>(this, "VisibilityChanged", this.OnChannelIsVisible);
            Messenger.Default.Register<string>("ApplicationLanguageChange", this.UpdateProcessDataTabUI);
        }

        /// <summary>
        /// Sets the channel row and its group row to the same visibility. It does nothing if the
        /// channel is not in the grid or is not IsVisible, so a hidden channel is never shown again
        /// through this path.
        /// </summary>
        private void OnSBDisabled(ChannelModel channel)
        {
            Visibility visibility = channel.SBDisabled ? Visibility.Collapsed : Visibility.Visible;
            if (this.grdChannels.Rows.IndexOf(channel) != -1 && channel.IsVisible)
            {
                this.grdChannels.Rows[channel].Visibility = visibility;
                // The whole group row follows this one channel, so disabling a single SB channel
                // hides its group header.
                this.grdChannels.Rows[channel.Group].Visibility = visibility;
            }
        }

        /// <summary>
        /// Sets the channel's own row first, then works out its group row from every channel in the
        /// view model, not only the one that changed.
        /// </summary>
        private void OnChannelIsVisible(ChannelModel channel)
        {
            Visibility visibility = channel.IsVisible ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            if (this.grdChannels.Rows[channel] != null)
            {
                this.grdChannels.Rows[channel].Visibility = visibility;
            }

            var dataContext = this.grdChannels.DataContext;

            if (dataContext != null && ((ProcessDataViewModel)dataContext).ProcessDataChannels != null)
            {
                var channelItems = ((ProcessDataViewModel)dataContext).ProcessDataChannels;
                // Groups are matched without regard to case. Example: in group "Inputs", channel A
                // is visible and channel B (group "INPUTS") is hidden, giving a count of 1, so the
                // group row stays visible unless the branch below applies.
                int? channelCount = channelItems?.Where(c => c.Group.ToLower() == channel.Group.ToLower() && c.IsVisible).Count();
                if (this.grdChannels.Rows.IndexOf(channel.Group) != -1)
                {
                    if (channelCount <= 0)
                    {
                        this.grdChannels.Rows[channel.Group].Visibility = Visibility.Collapsed;
                    }
                    else if (channel.Type == "SB" && channel.SBDisabled == true)
                    {
                        this.grdChannels.Rows[channel.Group].Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        this.grdChannels.Rows[channel.Group].Visibility = Visibility.Visible;
                    }
                }
            }

            // The refresh runs after both row updates, so the grid redraws them in a single pass.
            this.grdChannels.Refresh();
        }

        /// <summary>
        /// Uses the parent channel's IsVisible, not the bit's own flag, so every bit of a channel
        /// shows or hides with that channel.
        /// </summary>
        private void OnChannelBitIsVisible(ChannelBitModel channelBit)
        {
            Visibility visibility = channelBit.ParentChannel.IsVisible ? Visibility.Visible : Visibility.Collapsed;
            this.grdChannels.Rows[channelBit.ParentChannel].Visibility = visibility;
            this.grdChannels.Refresh();
        }

        private int isItemInChannelGroupVisible()
        {
            var dataContext = this.grdChannels.DataContext;

            return 0;
        }

        /// <summary>
        /// Called for every top-level row as the grid realises it. It applies the same visibility
        /// rules as the message handlers, so rows that load later still match the model.
        /// </summary>
        private void grdChannels_LoadingRow(object sender, C1.WPF.DataGrid.DataGridRowEventArgs e)
        {
            // An exception anywhere in this handler is logged at Error level; it does not
            // propagate to the grid.
            try
            {
                // Every row load expands all rows again, so a collapse made earlier with the
                // button is undone when rows reload.
                this.grdChannels.Rows.ExpandAll();
                if (e.Row.DataItem is ChannelModel)
                {
                    ChannelModel channel = (ChannelModel)e.Row.DataItem;
                    if (channel == null)
                    {
                        return;
                    }

                    Visibility visibility;
                    // Rows named "Reserved" (any case) stay hidden regardless of IsVisible; this
                    // branch collapses the row itself.
                    if (channel.Name.ToLower().Equals("Reserved".ToLower()))
                    {
                        visibility = Visibility.Collapsed;
                        e.Row.Visibility = visibility;
                    }
                    else if (channel.Type.ToLower().Equals("SB".ToLower()) && channel.SBDisabled == true)
                    {
                        visibility = channel.SBDisabled ? Visibility.Collapsed : Visibility.Visible;
                        e.Row.Visibility = visibility;
                        this.grdChannels.Rows[channel.Group].Visibility = visibility;
                    }
                    else
                    {
                        // Sets the row through the grid's indexer keyed by the channel, not
                        // through e.Row.
                        visibility = channel.IsVisible ? Visibility.Visible : Visibility.Collapsed;
                        this.grdChannels.Rows[channel].Visibility = visibility;
                        var dataContext = this.grdChannels.DataContext;
                        if (dataContext != null)
                        {
                            // Example: if this channel is the only visible one in its group and it
                            // is hidden, the count is 0 and the group row collapses.
                            int channelCount = ((ProcessDataViewModel)dataContext).ProcessDataChannels.Where(c => c.Group.ToLower() == channel.Group.ToLower() && c.IsVisible).Count();
                            if (channelCount <= 0)
                            {
                                this.grdChannels.Rows[channel.Group].Visibility = Visibility.Collapsed;
                            }
                            else
                            {
                                this.grdChannels.Rows[channel.Group].Visibility = Visibility.Visible;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                (this.DataContext as ProcessDataViewModel)?.Logger.Log(ex, ex.Message, LogLevel.Error);
            }
        }

        /// <summary>
        /// Handles rows of the nested bit grids. A bit is hidden if its DefaultText is Reserved in
        /// any case; otherwise the bit's own IsVisible decides.
        /// </summary>
        private void ChildC1Datagrid_LoadingRow(object sender, C1.WPF.DataGrid.DataGridRowEventArgs e)
        {
            try
            {
                try
                {
                    if (e.Row.DataItem is ChannelBitModel)
                    {
                        ChannelBitModel channelbitModel = (ChannelBitModel)e.Row.DataItem;
                        if (channelbitModel == null)
                        {
                            return;
                        }

                        if (channelbitModel.ChannelBit.DefaultText.ToLower().Equals("Reserved".ToLower()))
                        {
                            e.Row.Visibility = Visibility.Collapsed;
                        }
                        else
                        {
                            // Else Set the visbilitys
                            e.Row.Visibility = channelbitModel.IsVisible ? Visibility.Visible : Visibility.Collapsed;
                        }

                        // Refreshes the row so the new visibility is drawn straight away.
                        e.Row.Refresh(true);
                    }
                }
                catch (Exception ex)
                {
                    (this.DataContext as ProcessDataViewModel)?.Logger.Log(ex, ex.Message, LogLevel.Error);
                }
            }
            catch (Exception ex)
            {
                (this.DataContext as ProcessDataViewModel)?.Logger.Log(ex, ex.Message, LogLevel.Error);
            }
        }

        /// <summary>
        /// Tints rows of bit-splittable channels once their presenter exists; Presenter can be null
        /// at this point, hence the check.
        /// </summary>
        private void grdChannels_LoadedRowPresenter(object sender, C1.WPF.DataGrid.DataGridRowEventArgs e)
        {
            try
            {
                if (e.Row.DataItem is ChannelModel)
                {
                    ChannelModel channel = (ChannelModel)e.Row.DataItem;
                    if (channel == null)
                    {
                        return;
                    }

                    if (channel.BitSplitableChannel && e.Row.Presenter != null)
                    {
                        // A fixed opaque colour; other rows keep their default background.
                        Color backgroundColor = new Color { A = 255, R = 191, G = 217, B = 241 };
                        e.Row.Presenter.Background = new SolidColorBrush(backgroundColor);
                    }
                }
            }
            catch (Exception ex)
            {
                (this.DataContext as ProcessDataViewModel)?.Logger.Log(ex, ex.Message, LogLevel.Error);
            }
        }

        /// <summary>
        /// Toggles on the button's current text. Both sides are localised resource strings, so
        /// nothing happens if the text matches neither.
        /// </summary>
        private void btnCollapseAll_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.CollapseAll.Content.ToString().Equals(Properties.Resources.CollapseAll))
                {
                    // Child bit grids are collapsed before the top-level rows, while their
                    // DetailsPresenter is still reachable.
                    foreach (C1.WPF.DataGrid.DataGridRow firstLevelRow in this.grdChannels.Rows)
                    {
                        // DetailsPresenter or its content is null for rows whose details have not
                        // been created, and those rows are skipped.
                        var childGrd = firstLevelRow.DetailsPresenter?.Content as C1DataGrid;
                        childGrd?.Rows.CollapseAll();
                    }

                    this.grdChannels.Rows.CollapseAll();
                    this.CollapseAll.Content = Properties.Resources.ExpandAll;
                }
                else if (this.CollapseAll.Content.ToString().Equals(Properties.Resources.ExpandAll))
                {
                    foreach (C1.WPF.DataGrid.DataGridRow firstlevelRow in this.grdChannels.Rows)
                    {
                        var childGrd = firstlevelRow.DetailsPresenter?.Content as C1DataGrid;
                        childGrd?.Rows.ExpandAll();
                    }

                    this.grdChannels.Rows.ExpandAll();
                    this.CollapseAll.Content = Properties.Resources.CollapseAll;
                }
            }
            catch (Exception ex)
            {
                (this.DataContext as ProcessDataViewModel)?.Logger.Log(ex, ex.Message, LogLevel.Error);
            }
        }

        /// <summary>
        /// Method is used to force refresh datagrid, Putting on some force methods to get changes from viewmodel to View.
        /// </summary>
        private void grdChannels_Loaded(object sender, RoutedEventArgs e)
        {
            // Setting DataContext to null and then back makes every binding inside the grid
            // re-evaluate, and the refresh then redraws the grid.
            try
            {
                var dataContext = this.grdChannels.DataContext;
                this.grdChannels.DataContext = null;
                this.grdChannels.DataContext = dataContext;
                this.grdChannels.Refresh();
            }
            catch (Exception ex)
            {
                (this.DataContext as ProcessDataViewModel)?.Logger.Log(ex, ex.Message, LogLevel.Error);
            }
        }

        private void GrdChannels_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // Marking Delete as handled in the preview phase means the grid never receives the
                // key, so rows cannot be removed from the keyboard.
                if (e.Key == Key.Delete)
                {
                    e.Handled = true;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// This method will update process data datagrid header and button content with latest language selected.
        /// </summary>
        /// <param name="str">ApplicationLanguageChange is messenger</param>
        private void UpdateProcessDataTabUI(string str)
        {
            try
            {
                // A column's Tag holds its resource key. Columns with no Tag, or whose key has no
                // resource string, keep their current header.
                foreach (C1.WPF.DataGrid.DataGridColumn col in this.grdChannels.Columns)
                {
                    string resourceKey = col.Tag as string;
                    if (!string.IsNullOrEmpty(resourceKey))
                    {
                        string headerText = Properties.Resources.ResourceManager.GetString(resourceKey);
                        if (!string.IsNullOrEmpty(headerText))
                        {
                            col.Header = headerText;
                        }
                    }
                }

                // Each button's Name is used as its resource key. As a result the toggle's label
                // resets to the CollapseAll text whatever the grid's current expand state.
                this.ClearForcedValues.Content = Properties.Resources.ResourceManager.GetString(this.ClearForcedValues.Name);
                this.CollapseAll.Content = Properties.Resources.ResourceManager.GetString(this.CollapseAll.Name);
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
