/*
 * Hosts a grid of parameter rows and keeps each row and each group header in step with the
 * parameters' IsVisible flags. Rows are set when the grid first loads them and again whenever a
 * "ParameterValueChanged" message arrives. A group header collapses once none of its parameters is
 * visible. A parameter that becomes hidden is reset to its default unless its group is on a fixed
 * list. The view also replaces the grid's Tab navigation with its own walk over cells, swallows
 * Delete, and relabels its columns and two buttons when the application language changes.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using C1.WPF.DataGrid;

using GalaSoft.MvvmLight.Messaging;

using IXRIFEN.MIO.DataControlLogic.Models;
using IXRIFEN.MIO.Infrastructure;
using IXRIFEN.MIO.View.Parameters;
using IXRIFEN.MIO.View.Properties;
using System.Collections.Generic;

namespace IXRIFEN.MIO.View.Views
{
    
    /// <summary>
    /// Interaction logic for ParameterView.xaml
    /// </summary>
    public partial class ParameterView : UserControl
    {
        #region Construction

        public ParameterView()
        {
            this.InitializeComponent();
            // Value-change messages drive OnParameterValueChanged, which updates row and group
            // visibility after the grid has loaded.
            Messenger.Default.Register<ParameterModel>(this, "ParameterValueChanged", OnParameterValueChanged);
            // Language-change messages refresh the column headers and button labels from the
            // resources.
            Messenger.Default.Register<string>("ApplicationLanguageChange", UpdateParametersTabUI);


        }
        /// <summary>
        /// This overload narrows the view model's list to the parameters whose Category equals the
        /// filter. It only acts when a DataContext already exists after InitializeComponent, and
        /// that DataContext is expected to be a ParameterTabViewModel.
        /// </summary>
        public ParameterView(string CategoryFilter,List<ParameterModel> MainParametersList)
        {
            this.InitializeComponent();

            if (!(CategoryFilter == "") && !(this.DataContext == null))
            {
                (this.DataContext as ParameterTabViewModel).ParametersList = MainParametersList.Where(x => x.Category == CategoryFilter).ToList().ToObservableCollection();
            }
        }

        #endregion Construction

        #region Methods

        /// <summary>
        /// This event will be fired when parameter value changed.
        /// When the value of parameter changes,
        /// 1) Set visibility of parameter according to value.
        /// 2) Set visibility group according to parameters visibility.
        /// 3) If not visible, reset value of the parameter to default.
        /// </summary>
        /// <param name="parameter"></param>
        private void OnParameterValueChanged(ParameterModel parameter)
        {
            try
            {
                // Calculate visibility Group or Category
                if (grdParam.Rows[parameter] == null)
                    return;

                grdParam.Rows[parameter].Visibility
                    = parameter.IsVisible ? Visibility.Visible : Visibility.Collapsed;

                object dataContext = grdParam.DataContext;

                if (dataContext != null)
                {
                    // Group names are compared case-insensitively. For example, if group "Port 1"
                    // has three parameters and one of them is visible, the count is 1 and the
                    // header stays shown. Once that last one hides, the count is 0 and the header
                    // collapses.
                    var visibleRowCount =
                        ((ParameterTabViewModel)dataContext).ParametersList.Where(
                            p => p.Group.ToLower() == parameter.Group.ToLower() && p.IsVisible).Count();

                    // The header row is looked up by group name, and it is only changed when the
                    // grid actually holds a row for that group.
                    if (grdParam.Rows.IndexOf(parameter.Group) != -1)
                    {


                        if (visibleRowCount <= 0)
                            grdParam.Rows[parameter.Group].Visibility = Visibility.Collapsed;
                        else
                            grdParam.Rows[parameter.Group].Visibility = Visibility.Visible;
                    }
                }

                // Only a parameter that has just become hidden is reset. Groups named in this list
                // keep their values while hidden, and their names are matched case-insensitively
                // against the group's DefaultText.
                if (!parameter.IsVisible &&
                    !string.IsNullOrEmpty(parameter.Parameter.Group.DefaultText) &&

                    !parameter.Parameter.Group.DefaultText.ToLower().Equals("Mapping parameters".ToLower()) &&
                    !parameter.Parameter.Group.DefaultText.ToLower().Equals("PORT 1 Device Details".ToLower()) &&
                    !parameter.Parameter.Group.DefaultText.ToLower().Equals("PORT 2 Device Details".ToLower()) &&
                    !parameter.Parameter.Group.DefaultText.ToLower().Equals("PORT 3 Device Details".ToLower()) &&
                    !parameter.Parameter.Group.DefaultText.ToLower().Equals("PORT 4 Device Details".ToLower()) &&

                    !parameter.Parameter.Group.DefaultText.ToLower().Equals("Modbus Query".ToLower()) &&
                    !parameter.Parameter.Group.DefaultText.ToLower().Equals("Modbus Query Editor".ToLower()) &&
                    !parameter.Parameter.Group.DefaultText.ToLower().Equals("SlaveDevice".ToLower()) &&
                    !parameter.Parameter.Group.DefaultText.ToLower().Equals("Operation mode parameters".ToLower()))
                {
                    // Reset value To Default

                    Messenger.Default.Unregister<ParameterModel>(this, "ParameterValueChanged", OnParameterValueChanged);
                    // The handler is unregistered around the reset so that any
                    // "ParameterValueChanged" message sent while the value is restored does not
                    // re-enter this method. It is registered again straight afterwards.
                    parameter.ResetToDefault();
                    Messenger.Default.Register<ParameterModel>(this, "ParameterValueChanged", OnParameterValueChanged);
                }
            }
            catch (Exception ex)
            {
                // Errors are logged through the view model's Logger instead of being thrown, so a
                // failure on one parameter does not escape the messenger callback.
                if (this.DataContext != null)
                    (this.DataContext as ParameterTabViewModel)?.Logger.Log(ex, ex.Message, LogLevel.Error);
            }

        }

        private void grdParam_LoadingRow(object sender, C1.WPF.DataGrid.DataGridRowEventArgs e)
        {
            try
            {
                // Rows whose item is not a ParameterModel are skipped, so only parameter rows are
                // given a visibility here.
                if (e.Row.DataItem is ParameterModel)
                {
                    ParameterModel parameter = e.Row.DataItem as ParameterModel;

                    if (parameter == null)
                        return;

                    // Both the row being loaded and the grid's row found by the same item are set,
                    // so the visibility holds whichever of the two the grid keeps.
                    e.Row.Visibility = parameter.IsVisible ? Visibility.Visible : Visibility.Collapsed;

                    grdParam.Rows[parameter].Visibility = parameter.IsVisible ? Visibility.Visible : Visibility.Collapsed;

                    object dataContext = grdParam.DataContext;

                    if (dataContext != null)
                    {

                        // This uses the same case-insensitive count as OnParameterValueChanged, so
                        // a group header is already collapsed on first load when none of its
                        // parameters is visible.
                        var visibleRowCount =
                        ((ParameterTabViewModel)dataContext).ParametersList.Where(
                            c => c.Group.ToLower() == parameter.Group.ToLower() && c.IsVisible).Count();

                        if (visibleRowCount <= 0)
                            grdParam.Rows[parameter.Group].Visibility = Visibility.Collapsed;
                        else
                            grdParam.Rows[parameter.Group].Visibility = Visibility.Visible;
                    }
                }
            }
            catch (Exception ex)
            {
                if (this.DataContext != null)
                    (this.DataContext as ParameterTabViewModel)?.Logger.Log(ex, ex.Message, LogLevel.Error);
            }
        }

        private void grdParam_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // Delete is marked handled so the key never reaches the grid's own editing.
                if (e.Key == Key.Delete)
                {
                    e.Handled = true;
                }
                else if (e.Key == Key.Tab)
                {
                    // Marking Tab handled means the grid's built-in Tab navigation never runs, and
                    // the code below chooses the next cell itself.
                    e.Handled = true;

                    // With no cell selected, the walk starts from the first row and first column.
                    int currentRow = 0, currentColumn = 0;

                    // Get selecte Row and Column Index
                    if (this.grdParam.Selection.SelectedCells.Count > 0)
                    {
                        currentRow = this.grdParam.Selection.SelectedCells[0].Row.Index;
                        currentColumn = this.grdParam.Selection.SelectedCells[0].Column.Index;
                    }

                    // Clearing the selection first leaves exactly one selected cell after the
                    // move. Within a row, Tab moves one column right and skips a single hidden
                    // column; for example, from column 0 with column 1 collapsed, the selection
                    // lands on column 2.
                    this.grdParam.Selection.Clear();

                    // If current selected cell not last in row.
                    if (currentColumn < this.grdParam.Columns.Count - 1)
                    {
                        // Not Hide Second Column Group
                        if (this.grdParam.Columns[(currentColumn + 1)].Visibility == Visibility.Collapsed ||
                            this.grdParam.Columns[(currentColumn + 1)].Visibility == Visibility.Hidden)
                        {
                            // If Description hided, select value column.
                            this.grdParam.Selection.Add(grdParam[currentRow, (currentColumn + 2)]);
                        }
                        else
                        {
                            this.grdParam.Selection.Add(grdParam[currentRow, (currentColumn + 1)]);
                        }
                    }
                    else if (currentRow == this.grdParam.Rows.Count - 1 &&
                             currentColumn == this.grdParam.Columns.Count - 1)
                    {
                        // If current selected cell is last cell.
                        this.grdParam.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                    }
                    else if (this.grdParam.Rows[currentRow + 1].Visibility == Visibility.Collapsed ||
                             this.grdParam.Rows[currentRow + 1].Visibility == Visibility.Hidden)
                    {
                        // When the next row is hidden, the code looks ahead row by row for the
                        // first of rows +2, +3 and +4 that is not hidden and selects its first
                        // cell. For example, from row 3 with rows 4 and 5 collapsed and row 6
                        // visible, cell (6, 0) is selected.
                        if (currentRow < this.grdParam.Rows.Count - 2)
                        {
                            if (this.grdParam.Rows[currentRow + 2].Visibility == Visibility.Collapsed ||
                                this.grdParam.Rows[currentRow + 2].Visibility == Visibility.Hidden)
                            {
                                if (currentRow < this.grdParam.Rows.Count - 3)
                                {
                                    if (this.grdParam.Rows[currentRow + 3].Visibility == Visibility.Collapsed ||
                                        this.grdParam.Rows[currentRow + 3].Visibility == Visibility.Hidden)
                                    {
                                        if (currentRow < this.grdParam.Rows.Count - 4)
                                        {
                                            if (this.grdParam.Rows[currentRow + 4].Visibility == Visibility.Collapsed ||
                                                this.grdParam.Rows[currentRow + 4].Visibility == Visibility.Hidden)
                                            {
                                                if (currentRow < this.grdParam.Rows.Count - 5)
                                                {
                                                    // Row +5 is selected once rows +1 to +4 are all
                                                    // hidden, without its own visibility being checked.
                                                    this.grdParam.Selection.Add(grdParam[(currentRow + 5), 0]);
                                                }
                                                else
                                                {
                                                    // The hidden rows run to the last row, as past the last cell.
                                                    this.grdParam.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                                                }
                                            }
                                            else
                                            {
                                                this.grdParam.Selection.Add(grdParam[(currentRow + 4), 0]);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        this.grdParam.Selection.Add(grdParam[(currentRow + 3), 0]);
                                    }
                                }
                            }
                            else
                            {
                                this.grdParam.Selection.Add(grdParam[(currentRow + 2), 0]);
                            }
                        }
                    }
                    else
                    { 
                        // Move to first cell of next row.
                        this.grdParam.Selection.Add(grdParam[(currentRow + 1), 0]);
                    }

                    // Update current cell to selected cell.
                    if (this.grdParam.Selection.SelectedCells.Count > 0)
                        this.grdParam.CurrentCell = this.grdParam.Selection.SelectedCells[0];
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        private void PasswordTxt_OnTextChanged(object sender, TextChangedEventArgs e)
        {
        }
        /// <summary>
        /// Each column's Tag holds a resource key. A header is replaced only when that key has a
        /// non-empty localized string, so columns without a Tag or without a translation keep their
        /// current header.
        /// </summary>
        private void UpdateParametersTabUI(string str)
        {
            try
            {
                foreach (C1.WPF.DataGrid.DataGridColumn column in this.grdParam.Columns)
                {
                    string keyName = column.Tag as string;

                    if (!string.IsNullOrEmpty(keyName))
                    {
                        string UiString = Properties.Resources.ResourceManager.GetString(keyName);

                        if (!string.IsNullOrEmpty(UiString))
                        {
                            column.Header = UiString;
                        }
                    }
                }

                // The two buttons use their element Name as the resource key for their new
                // content.
                Default.Content = Properties.Resources.ResourceManager.GetString(Default.Name);
                ClearOnlineParameters.Content = Properties.Resources.ResourceManager.GetString(ClearOnlineParameters.Name);
            }
            catch (Exception)
            {
                throw;
            }
        }
        #endregion Methods
    }
}
