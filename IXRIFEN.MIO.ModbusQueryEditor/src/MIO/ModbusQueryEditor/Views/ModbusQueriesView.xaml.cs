/*
 * Code-behind for a WPF control whose C1 data grid (grdQryParam) shows Modbus query parameters
 * grouped first by group header and then by query header, with nested grids for selective mapping
 * areas. Most work arrives as MvvmLight messages from the view model, keyed by tokens, that expand
 * or collapse groups, move the selection, scroll or re-read column headers. Messages go back out
 * when a header or mapping row is selected, when an editor value changes and when the
 * expand/collapse button state must change. The selected row's group headers are painted light
 * green by UpdateCurrentGroupBackground, and row presenter load and unload events keep that colour
 * as presenters come and go. The main grid and the nested grids clear each other's selection, so
 * only one of them holds a selection at a time.
 */
using C1.WPF.DataGrid;
using GalaSoft.MvvmLight.Messaging;
using IXRIFEN.MIO.DataControl.Models.ModbusEditor;
using IXRIFEN.MIO.Infrastructure;
using IXRIFEN.MIO.ModbusQueryEditor.Properties;
using IXRIFEN.MIO.ModbusQueryEditor.Services;
using IXRIFEN.MIO.ModbusQueryEditor.Utilities;
using Constants = IXRIFEN.MIO.ModbusQueryEditor.Utilities.Constants;
using IXRIFEN.MIO.ModbusQueryEditor.ViewModels;
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using DataGridRow = C1.WPF.DataGrid.DataGridRow;
using DataGridRowEventArgs = C1.WPF.DataGrid.DataGridRowEventArgs;

namespace IXRIFEN.MIO.ModbusQueryEditor.Views
{
    /// <summary>
    /// Interaction logic for ModbusQueriesView.xaml
    /// </summary>
    public partial class ModbusQueriesView : UserControl
    {
        /// <summary>
        /// Nested mapping grid whose selection changed most recently. It starts as a detached empty
        /// grid so that reading its SelectedItem works before any nested grid has been used.
        /// </summary>
        private C1.WPF.DataGrid.C1DataGrid MappingData = new C1.WPF.DataGrid.C1DataGrid();
        private C1.WPF.DataGrid.C1DataGrid MappingDataCopy = new C1.WPF.DataGrid.C1DataGrid();
        /// <summary>
        /// While true, the group-visibility handler reports to the expand/collapse button whether
        /// every top-level group is collapsed. ExpandAndCollapse sets it false while it changes all
        /// groups at once.
        /// </summary>
        private bool reportExpandCollapseState;
        /// <summary>
        /// Set when a numeric editor's value changes while it has keyboard focus. It is cleared and
        /// reported when that editor loses focus.
        /// </summary>
        private bool numberEdited;
        /// <summary>
        /// It is used to save the last data item for group.
        /// </summary>
        public static string previousDataItemForGroup { get; set; }

        /// <summary>
        /// It is used to save the last data item for query.
        /// </summary>
        public static string previousDataItemForQuery { get; set; }

        /// <summary>
        /// Default Constructor ModbusQueriesView
        /// </summary>
        public ModbusQueriesView()
        {
            InitializeComponent();
            Messenger.Default.Register<NotificationMessage<string>>(this, "Expand And Collapse", ExpandAndCollapse);
            Messenger.Default.Register<NotificationMessage<ModbusQuery>>(this, "Change Modbus Selection", ChangeSelectionWhenAdded);
            Messenger.Default.Register<NotificationMessage<object>>(this, "ComboBoxGotControl", ComboBoxGotControl);
            Messenger.Default.Register<NotificationMessage<object>>(this, "NumericBoxGotControl", NumericBoxGotControl);
            Messenger.Default.Register<NotificationMessage<object>>(this, "CheckBoxGotControl", CheckBoxGotControl);
            Messenger.Default.Register<NotificationMessage<int[]>>(this, "AdjustScrollBarForQueryInGrid", AdjustScrollBarForQueryInGrid);
            Messenger.Default.Register<NotificationMessage<int>>(this, "AdjustScrollBarForGroupInGrid", AdjustScrollBarForGroupInGrid);
            Messenger.Default.Register<string>(this, "AttachGroupRowsVisibility", AttachGroupRowsVisibility);
            Messenger.Default.Register<string>(this, "RefreshGrid", RefreshGrid);
            Messenger.Default.Register<string>("ApplicationLanguageChange", UpdateModbusQueryTabUI);
            // A group row's presenter can be unloaded and loaded again while the grid scrolls.
            // These handlers clear the background of a presenter that is unloaded and repaint the
            // highlight when the group holding the selected row is loaded again.
            this.grdQryParam.LoadedRowPresenter += Grid_LoadedRowPresenter;
            this.grdQryParam.UnloadedRowPresenter += Grid_UnloadedRowPresenter;
            previousDataItemForGroup = "";
            previousDataItemForQuery = "";
            reportExpandCollapseState = true;
        }
        /// <summary>
        /// The Tag of each column holds a resource key, and its header is read again from the
        /// resources for the current culture. A column with no tag, or whose key finds no string,
        /// keeps its current header.
        /// </summary>
        private void UpdateModbusQueryTabUI(string obj)
        {
            foreach (C1.WPF.DataGrid.DataGridColumn datagridColumn in grdQryParam.Columns)
            {
                string tag = datagridColumn.Tag as string;
                if (!string.IsNullOrEmpty(tag))
                {
                    string newHeader = Properties.Resources.ResourceManager.GetString(tag);
                    if (!string.IsNullOrEmpty(newHeader))
                    {
                        datagridColumn.Header = newHeader;
                    }
                }
            }
        }
        /// <summary>
        /// Gives each query's group back the expanded state that the visibility handler stored in
        /// ModbusQuery.IsExpanded.
        /// </summary>
        private void RefreshGrid(string obj)
        {
            for (int index = 0; index < grdQryParam.Rows.Count; index++)
            {
                if (grdQryParam.Rows[index].DataItem is ModbusQuery)
                {
                    grdQryParam.Rows[index].ParentGroup.GroupRowsVisibility = ((ModbusQuery)grdQryParam.Rows[index].DataItem).IsExpanded;
                    // After a match the index moves on by eight, seven here plus the loop step. A
                    // match at index 5 is followed by a check at index 13, and the rows in between
                    // are not examined.
                    index += 7;
                }
            }
        }
        private void AdjustScrollBarForGroupInGrid(NotificationMessage<int> obj)
        {
            // A group row is found by its text, the localized group label, a space and the number:
            // number 3 matches the label followed by " 3". Column 0 of the first matching row is
            // then scrolled into view.
            int Index = grdQryParam.Rows.Where(x => (x.DataItem != null) && (x.DataItem.Equals(Properties.Resources.IOMapGroup + " " + obj.Content.ToString()))).FirstOrDefault().Index;
            this.grdQryParam.ScrollIntoView(Index, 0);
        }
        private void AdjustScrollBarForQueryInGrid(NotificationMessage<int[]> obj)
        {
            //obj.Content[1]-Group No, 
            //obj.Content[0]-Query No, 
            int Index = grdQryParam.Rows.Where(x => x.DataItem != null && x.ParentGroup != null && x.ParentGroup.DataItem != null && x.ParentGroup.DataItem.Equals(Properties.Resources.IOMapGroup + " " + obj.Content[1].ToString()) && x.DataItem.Equals(Properties.Resources.IOMapQuery + " " + obj.Content[0].ToString())).FirstOrDefault().Index;
            // The header is matched only under the requested group, because query numbers repeat
            // from group to group. When eight more rows follow the header, a "Down" notification
            // scrolls to the row eight below it, so the rows under the header come into view. Any
            // other notification scrolls to the header itself. Example: with the header at 40 and
            // 100 rows, Down scrolls to 48. Near the end of the grid the last row is shown
            // instead.
            if (Index + 8 < grdQryParam.Rows.Count)
            {
                if (obj.Notification.Contains("Down"))
                {
                    grdQryParam.ScrollIntoView(Index + 8, 0);
                }
                else
                {
                    grdQryParam.ScrollIntoView(Index, 0);
                }
            }
            else
            {
                grdQryParam.ScrollIntoView(grdQryParam.Rows.Count - 1, 0);
            }

        }

        private void AttachGroupRowsVisibility(string obj)
        {
            System.Windows.Input.Mouse.OverrideCursor = Cursors.Wait;
            // Every group and query header row has the handler removed and then added again.
            // Sending this message more than once therefore leaves exactly one subscription per
            // row. These rows are cast to DataGridGroupRow.
            foreach (C1.WPF.DataGrid.DataGridRow dataGridRow in grdQryParam.Rows.Where(x => x.DataItem != null && (x.DataItem.ToString().Contains(Properties.Resources.IOMapGroup + " ") || x.DataItem.ToString().Contains(Properties.Resources.IOMapQuery + " "))).ToList())
            {
                ((C1.WPF.DataGrid.DataGridGroupRow)dataGridRow).GroupRowsVisibilityChanged -= ModbusQueriesView_GroupRowsVisibilityChanged;
                ((C1.WPF.DataGrid.DataGridGroupRow)dataGridRow).GroupRowsVisibilityChanged += ModbusQueriesView_GroupRowsVisibilityChanged;
            }
            System.Windows.Input.Mouse.OverrideCursor = null;
        }
        /// <summary>
        /// Sent when a parameter's check box gets focus. The parameter is matched by group number,
        /// query number and a name equal to the rule's ParentName, and Single requires exactly one
        /// such parameter. The grid's Rows indexer takes that data item and gives its row, whose
        /// index becomes the selection. Focusing an editor therefore also selects its parameter
        /// row.
        /// </summary>
        private void CheckBoxGotControl(NotificationMessage<object> obj)
        {
            if (obj.Content != null)
            {
                RuleModbus rule = (RuleModbus)obj.Content;
                var parameterRow = ((ModbusQueriesViewModel)grdQryParam.DataContext).ModbusQueries.Where(x => x.GroupNo == rule.GroupNo && x.QueryNo == rule.QueryNo && x.Name == rule.ParentName).Single();
                if (parameterRow != null)
                {
                    grdQryParam.SelectedIndex = grdQryParam.Rows[parameterRow].Index;
                }
            }
        }
        /// <summary>
        /// Same lookup as the check-box case, fed by the Rule of the focused numeric editor's
        /// EditMethod.
        /// </summary>
        private void NumericBoxGotControl(NotificationMessage<object> obj)
        {
            if (obj.Content != null)
            {
                RuleModbus rule = (RuleModbus)obj.Content;
                var parameterRow = ((ModbusQueriesViewModel)grdQryParam.DataContext).ModbusQueries.Where(x => x.GroupNo == rule.GroupNo && x.QueryNo == rule.QueryNo && x.Name == rule.ParentName).Single();
                if (parameterRow != null)
                {
                    grdQryParam.SelectedIndex = grdQryParam.Rows[parameterRow].Index;
                }
            }
        }

        /// <summary>
        /// The first option of the focused combo box identifies the parameter through its group
        /// number, query number and parentValue.
        /// </summary>
        private void ComboBoxGotControl(NotificationMessage<object> obj)
        {
            if (obj.Content != null)
            {
                OptionModbus optionModbus = (OptionModbus)obj.Content;
                var parameterRow = ((ModbusQueriesViewModel)grdQryParam.DataContext).ModbusQueries.Where(x => x.GroupNo == optionModbus.GroupNo && x.QueryNo == optionModbus.QueryNo && x.Name == optionModbus.parentValue).Single();
                if (parameterRow != null)
                {
                    grdQryParam.SelectedIndex = grdQryParam.Rows[parameterRow].Index;
                }
            }
        }
        /// <summary>
        /// A choice the user picks in a parameter's combo box goes to the view model; the selection that the
        /// binding makes when the row is shown does not.
        /// </summary>
        private void OptionEditor_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox optionBox = (ComboBox)sender;
            // User actions focus the box or open its list, and binding updates do neither, which
            // is how the two cases are told apart. A null SelectedItem, for example after the list
            // is cleared, sends nothing.
            if ((optionBox.IsKeyboardFocusWithin || optionBox.IsDropDownOpen) && optionBox.SelectedItem != null)
            {
                Messenger.Default.Send(new NotificationMessage<object>(optionBox.SelectedItem, "RowDataChanged"), "RowDataChanged");
            }
        }

        private void OptionEditor_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            ComboBox optionBox = (ComboBox)sender;
            if (optionBox.Items.Count > 0)
            {
                // Only the first item is sent, because any option carries its parameter's group,
                // query and parent name. A box with no items sends nothing.
                Messenger.Default.Send(new NotificationMessage<object>(optionBox.Items[0], "ComboBoxGotControl"), "ComboBoxGotControl");
            }
        }

        private void NumberEditor_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            Messenger.Default.Send(new NotificationMessage<object>(((ModbusQuery)((FrameworkElement)sender).DataContext).EditMethod.Rule, "NumericBoxGotControl"), "NumericBoxGotControl");
        }

        /// <summary>
        /// A number typed into a parameter's box goes to the view model once the box is left, so that the value
        /// is checked against its rule when the user has finished it.
        /// </summary>
        private void NumberEditor_ValueChanged(object sender, C1.WPF.PropertyChangedEventArgs<double> e)
        {
            // The |= keeps the flag set through every keystroke until focus leaves, and changes
            // made without keyboard focus leave it as it is. Typing "12" gives two changes but
            // only one message.
            numberEdited |= ((UIElement)sender).IsKeyboardFocusWithin;
        }

        private void NumberEditor_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (numberEdited)
            {
                // The flag is cleared before the send, so the next edit starts from false. The
                // message carries the row's EditMethod, which the view model checks against its
                // rule.
                numberEdited = false;
                Messenger.Default.Send(new NotificationMessage<object>(((ModbusQuery)((FrameworkElement)sender).DataContext).EditMethod, "NumericTextValueChanged"), "NumericTextValueChanged");
            }
        }

        void Grid_UnloadedRowPresenter(object sender, DataGridRowEventArgs e)
        {
            if (e.Row is C1.WPF.DataGrid.DataGridGroupRow)
            {
                ((DataGridGroupRow)e.Row).Presenter.Background = null;
            }
        }

        void Grid_LoadedRowPresenter(object sender, DataGridRowEventArgs e)
        {
            // Only a group row that directly holds the first selected row's data item triggers the
            // repaint, which then works upward from that group row.
            if (this.grdQryParam.Selection.SelectedRows.Count > 0 && e.Row is C1.WPF.DataGrid.DataGridGroupRow && ((DataGridGroupRow)e.Row).Rows.Any(x => x.DataItem == this.grdQryParam.Selection.SelectedRows[0].DataItem))
            {
                UpdateCurrentGroupBackground(e.Row.Index, Brushes.LightGreen);
            }
        }

        private void ExpandAndCollapse(NotificationMessage<string> msg)
        {
            string statusMessage = msg.Content;
            // The report flag is held false while every group is changed, so the visibility handler does
            // not send button-state messages for each row.
            reportExpandCollapseState = false;
            // Every row's parent group is set, so header rows, which have parents of their own,
            // also reach the top-level groups. A content that matches neither the localized
            // CollapseAll nor the ExpandAll text changes nothing. A group with many rows is set
            // once for each of them.
            for (int index = 0; index < grdQryParam.Rows.Count; index++)
            {
                DataGridGroupRow parentRow = grdQryParam.Rows[index].ParentGroup;
                if (parentRow != null)
                {
                    if (statusMessage == Properties.Resources.CollapseAll)
                    {
                        parentRow.GroupRowsVisibility = System.Windows.Visibility.Collapsed;
                    }
                    else if (statusMessage == Properties.Resources.ExpandAll)
                    {
                        parentRow.GroupRowsVisibility = System.Windows.Visibility.Visible;
                    }
                }

            }
            reportExpandCollapseState = true;
        }

        private void grdQryParam_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            try
            {
                // Nothing is done during loading. Otherwise only the first row whose type text is
                // "Group" is made selectable on each call, and exceptions are ignored.
                if (Constants.bIsLoading) { return; }
                foreach (DataGridRow data in grdQryParam.Rows)
                {
                    if (data.Type.ToString() == "Group")
                    {
                        data.IsSelectable = true;
                        return;
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        private void grdQryParam_RowDetailsVisibilityChanged(object sender, DataGridRowEventArgs e)
        {
            if (Constants.bIsLoading)
            { return; }
            if (e.Row.Index < 0)
            { return; }

            // Every row is made visible again, except rows with no data item, which stay
            // collapsed.
            for (int i = 0; i < grdQryParam.Rows.Count; i++)
            {
                C1.WPF.DataGrid.DataGridRow row = grdQryParam.Rows[i];
                row.Visibility = System.Windows.Visibility.Visible;
                if (row.DataItem == null) { row.Visibility = System.Windows.Visibility.Collapsed; }
            }
        }
        private void UserControl_KeyDown(object sender, KeyEventArgs e)
        {
            // Tab and Shift+Tab jump between rows with no parent group, which are the top-level
            // group headers. Example: with the selection at 10 and such rows at 0 and 20, Tab
            // selects 20 and Shift+Tab selects 0. With no selection, index -1, Shift+Tab does
            // nothing and Tab selects the first such row. The modifier test needs Shift alone, so
            // Ctrl+Shift+Tab takes the forward branch.
            if (Keyboard.Modifiers == ModifierKeys.Shift && e.Key == Key.Tab)
            {
                int CurrentIndex = grdQryParam.SelectedIndex;
                for (int Index = CurrentIndex; Index >= 0; Index--)
                {
                    if ((grdQryParam.Rows[Index].ParentGroup) == null && Index < CurrentIndex)
                    {
                        grdQryParam.SelectedIndex = Index;
                        break;
                    }
                }
            }
            else if (e.Key == Key.Tab)
            {
                int CurrentIndex = grdQryParam.SelectedIndex;
                for (int Index = Math.Max(CurrentIndex, 0); Index < grdQryParam.Rows.Count; Index++)
                {
                    if ((grdQryParam.Rows[Index].ParentGroup) == null && Index > CurrentIndex)
                    {
                        grdQryParam.SelectedIndex = Index;
                        break;
                    }
                }
            }
            if (e.Key == Key.Delete)
            {
                // Delete is marked handled so the grid does not act on it.
                e.Handled = true;
            }
        }
        /// <summary>
        /// Paints the nearest group row at or above index and then each enclosing header one level
        /// up. The first group row found sets Level, and every later group row at that Level is
        /// painted before Level is lowered. Example: a row at 12 under a query header at 10 (level
        /// 1) inside a group at 3 (level 0) paints rows 10 and 3. A null brush clears the colour. A
        /// row with no presenter is skipped, and Grid_LoadedRowPresenter paints it when its
        /// presenter loads.
        /// </summary>
        public void UpdateCurrentGroupBackground(int index, SolidColorBrush brush)
        {
            bool firstTime = true;
            int Level = -1;
            for (var i = index; i >= 0; i--)
            {
                if (grdQryParam.Rows[i] is C1.WPF.DataGrid.DataGridGroupRow)
                {
                    if (firstTime)
                    {
                        Level = (grdQryParam.Rows[i] as DataGridGroupRow).Level;
                        firstTime = false;
                    }

                    if (Level == ((grdQryParam.Rows[i] as DataGridGroupRow).Level))
                    {
                        if (grdQryParam.Rows[i].Presenter != null)
                            grdQryParam.Rows[i].Presenter.Background = brush;

                        Level -= 1;
                    }
                }
            }
        }
        private void grdQryParam_SelectionChanged(object sender, DataGridSelectionChangedEventArgs e)
        {
            try
            {
                if (Constants.bIsLoading)
                { return; }
                if (grdQryParam.SelectedIndex >= 0)
                {
                    int Index = grdQryParam.SelectedIndex;
                    var item = grdQryParam.Rows[Index];
                    // This applies only when the selected row has a parent group whose text does
                    // not contain the query label. The first run of digits in the row's text gives
                    // the query number, and the first run in its parent's text gives the group
                    // number. Example: the query label plus " 4" under the group label plus " 2"
                    // gives group 2, query 4. With no digits the query stays 0 and the group stays
                    // 1.
                    if (item.ParentGroup != null && !(item.ParentGroup.ToString().Contains(Properties.Resources.IOMapQuery)))
                    {
                        int QueryNo = 0;
                        var Dataitem = item.DataItem;
                        int GroupNo = 1;
                        int selectedQueryNo = 0;
                        if (int.TryParse(Regex.Match((Dataitem.ToString()), @"\d+").Value, out QueryNo))
                            selectedQueryNo = QueryNo;
                        if ((item.ParentGroup).DataItem != null && int.TryParse(Regex.Match((item.ParentGroup).DataItem.ToString(), @"\d+").Value, out QueryNo))
                        {
                            GroupNo = QueryNo;
                        }
                        ModbusQuery modbusQuery = new ModbusQuery();
                        modbusQuery.GroupNo = GroupNo;
                        modbusQuery.QueryNo = selectedQueryNo;
                        Messenger.Default.Send(new NotificationMessage<ModbusQuery>(modbusQuery, "QueryHeaderSelected"), "QueryHeaderSelected");
                    }
                }
                if (grdQryParam.SelectedItem != null)
                {
                    // A selection in the main grid clears the remembered nested grid's selection.
                    MappingData.SelectedItem = null;
                }
                // The highlight moves from the group headers of the first removed row to those of
                // the first added row. Exceptions in this handler are ignored.
                if (e.RemovedRanges.Count > 0)
                {
                    UpdateCurrentGroupBackground(e.RemovedRanges.First().Rows.First().Index, null);
                }
                if (e.AddedRanges.Count > 0)
                {
                    UpdateCurrentGroupBackground(e.AddedRanges.First().Rows.First().Index, Brushes.LightGreen);
                }
            }
            catch (Exception ex)
            {

            }
        }

        private void findParentGroupAndQuery(int GroupNo, int QueryNo)
        {
            // Selects the first row whose text is the query label plus the number and whose parent
            // group's text is the group label plus the number.
            string QueryIdx = Properties.Resources.IOMapQuery + " " + QueryNo.ToString();
            string GroupIdx = Properties.Resources.IOMapGroup + " " + GroupNo.ToString();
            for (int index = 0; index < grdQryParam.Rows.Count; index++)
            {
                var item = grdQryParam.Rows[index];
                if (item.DataItem.ToString() == QueryIdx && item.ParentGroup.DataItem.ToString() == GroupIdx)
                {
                    grdQryParam.SelectedItem = grdQryParam.Rows[index];
                    grdQryParam.SelectedIndex = index;
                    break;
                }
            }
        }

        private void ChangeSelectionWhenAdded(NotificationMessage<ModbusQuery> addedModbus)
        {
            ModbusQuery selectedmodbus = addedModbus.Content;
            string Group = selectedmodbus.Group;
            string Queries = selectedmodbus.SubGroup;
            // With no query name, the group header whose text matches is selected and recorded in
            // the static fields. The recorded query is then null.
            if (Queries == null)
            {
                for (int index = 0; index < grdQryParam.Rows.Count; index++)
                {
                    var item = grdQryParam.Rows[index];
                    if (item.DataItem?.ToString() == Group)
                    {
                        grdQryParam.SelectedItem = grdQryParam.Rows[index];
                        grdQryParam.SelectedIndex = index;
                        ModbusQueriesView.previousDataItemForGroup = selectedmodbus.Group;
                        ModbusQueriesView.previousDataItemForQuery = selectedmodbus.SubGroup;
                        break;
                    }
                }

            }
            else
            {
                for (int index = 0; index < grdQryParam.Rows.Count; index++)
                {
                    var item = grdQryParam.Rows[index];
                    if (item.DataItem?.ToString() == Queries)
                    {
                        // The query header has to sit under the named group, because query names
                        // repeat from group to group. The row after the header, its first
                        // parameter, is selected when one exists. Example: header at 30 selects
                        // row 31. Then QueryHeaderSelected is sent with the content's group and
                        // query numbers.
                        if (((DataGridRow)item.ParentGroup).DataItem?.ToString() == Group)
                        {
                            int QIndex = index;
                            if ((index + 1) < grdQryParam.Rows.Count)
                                QIndex = index + 1;
                            grdQryParam.SelectedItem = grdQryParam.Rows[QIndex];
                            grdQryParam.SelectedIndex = QIndex;
                            ModbusQuery modbusQuery = new ModbusQuery();
                            modbusQuery.GroupNo = selectedmodbus.GroupNo;
                            modbusQuery.QueryNo = selectedmodbus.QueryNo;
                            Messenger.Default.Send(new NotificationMessage<ModbusQuery>(modbusQuery, "QueryHeaderSelected"), "QueryHeaderSelected");
                            break;
                        }
                    }
                }
            }

        }

        private void ChilddC1Datagrid1_SelectionChanged(object sender, DataGridSelectionChangedEventArgs e)
        {
            if (Constants.bIsLoading)
            { return; }
            // The sending nested grid is remembered, the main grid's selection is cleared, and the
            // selected mapping area's group and query numbers are sent as a header selection.
            MappingData = (C1.WPF.DataGrid.C1DataGrid)sender;
            if (MappingData.SelectedItem != null)
            {
                grdQryParam.SelectedItem = null;
                MappingDataCopy = MappingData;
                ModbusQuery modbusQuery = new ModbusQuery();
                SelectingMapping SelectiveMappingArea = MappingData.SelectedItem as SelectingMapping;
                modbusQuery.GroupNo = SelectiveMappingArea.GroupNo;
                modbusQuery.QueryNo = SelectiveMappingArea.QueryNo;
                Messenger.Default.Send(new NotificationMessage<ModbusQuery>(modbusQuery, "QueryHeaderSelected"), "QueryHeaderSelected");
            }
        }

        /// <summary>
        /// Handles a click on a selective mapping area's check box. The area's "Selective mapping"
        /// parameter for the same group and query is found. If none of its areas is marked
        /// selected, the box is checked again and an error names the group and query, so at least
        /// one area stays selected. The query and the area are then sent. MvvmLight delivers
        /// messages synchronously, so the flag read after the send holds whatever the receivers set
        /// during it, and a false value unchecks the box.
        /// </summary>
        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            SelectingMapping selectiveMappingData = (SelectingMapping)((CheckBox)sender).DataContext;
            ModbusQuery modbusQuery = ((ModbusQueriesViewModel)grdQryParam.DataContext).ModbusQueries.Where(x => x.GroupNo == selectiveMappingData.GroupNo && x.QueryNo == selectiveMappingData.QueryNo && x.Name == "Selective mapping").FirstOrDefault();
            if (modbusQuery != null)
            {
                if (modbusQuery.SelectingMappingAddress.Where(s => s.IsSelected).Count() <= 0)
                {
                    ((CheckBox)sender).IsChecked = true;
                    new CustomDialogService().ShowMessageBox(string.Format(Properties.Resources.SelectAtleastOneSelectiveMappingArea, selectiveMappingData.GroupNo, selectiveMappingData.QueryNo), "Error", MIOMessageBoxButtons.Ok);
                }
            }
            Messenger.Default.Send(new NotificationMessage(modbusQuery, selectiveMappingData, "CheckSelectiveMappingArea"), "CheckSelectiveMappingArea");
            if (!Constants.bisCheckBoxCheckedForSelectiveMapping)
            {
                ((CheckBox)sender).IsChecked = false;
            }
            Messenger.Default.Send(new NotificationMessage<string>("SelectiveMappingAreaChanged", "SelectiveMappingAreaChanged"), "SelectiveMappingAreaChanged");
        }

        private void ChilddC1Datagrid1_SelectionChanging(object sender, DataGridSelectionChangedEventArgs e)
        {
            // Before a nested grid's selection changes, the selection in the nested grid
            // remembered last is cleared.
            if (MappingData.SelectedItem != null)
            {
                MappingData.SelectedItem = null;
            }
        }

        private void GrdQryParam_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (Constants.bIsLoading)
                { return; }

                // On first load the selection moves to index 2 when the grid has more than two
                // rows and the current selection is below 2. Example: 10 rows with no selection
                // selects row 2.
                if (grdQryParam != null && grdQryParam.Rows.Count > 2 && grdQryParam.SelectedIndex < 2)
                {
                    grdQryParam.SelectedIndex = 2;
                }
                // A pending collapse-all request collapses each top-level group, which is the
                // parent of a row whose parent has no parent. The button is told to show its
                // expand state, and the flag is reset so this happens once.
                if (Constants.bCollapsedAllModbusQuery)
                {
                    foreach (DataGridRow dataGridRow in this.grdQryParam.Rows.Where(x => x.ParentGroup != null && x.ParentGroup.ParentGroup == null).ToList())
                    {
                        dataGridRow.ParentGroup.GroupRowsVisibility = System.Windows.Visibility.Collapsed;
                    }
                    Messenger.Default.Send<string>("ExpandOrCollapseBtnContentExpandstatus", "ExpandOrCollapseBtnContentExpandstatus");
                    Constants.bCollapsedAllModbusQuery = false;
                }

            }
            catch (Exception)
            {
            }
        }
        private void ModbusQueriesView_GroupRowsVisibilityChanged(object sender, C1.WPF.PropertyChangedEventArgs<System.Windows.Visibility> e)
        {
            try
            {
                // Runs when any group or query header is expanded or collapsed. Each row whose
                // grandparent has the same data item as the changed header has its own group
                // collapsed. Both values are typed object, so == compares references. Toggling a
                // group header therefore leaves all query groups under it collapsed. For other
                // rows that hold a ModbusQuery, the parent's visibility is stored in IsExpanded,
                // which RefreshGrid later reads back.
                object QueryName = ((DataGridGroupRow)sender).DataItem;
                for (int index = 0; index < grdQryParam.Rows.Count; index++)
                {
                    var groupRow = grdQryParam.Rows[index];
                    if (groupRow.ParentGroup != null)
                    {
                        if (groupRow.ParentGroup.ParentGroup != null && ((C1.WPF.DataGrid.DataGridRow)groupRow.ParentGroup.ParentGroup).DataItem == QueryName && groupRow.ParentGroup.GroupRowsVisibility == System.Windows.Visibility.Visible)
                        {
                            groupRow.ParentGroup.GroupRowsVisibility = System.Windows.Visibility.Collapsed;
                        }
                        else if (grdQryParam.Rows[index].DataItem is ModbusQuery)
                        {
                            ((ModbusQuery)grdQryParam.Rows[index].DataItem).IsExpanded = groupRow.ParentGroup.GroupRowsVisibility;
                        }
                    }
                }

                if (reportExpandCollapseState)
                {
                    // True is sent when no top-level group is visible and false otherwise.
                    // Exceptions in this handler are ignored.
                    if (grdQryParam.Rows.Where(x => x.ParentGroup != null && x.ParentGroup.ParentGroup == null).ToList().Where(x => x.ParentGroup.GroupRowsVisibility == System.Windows.Visibility.Visible).Count() == 0)
                    {
                        Messenger.Default.Send(true, "ExpandOrCollapseBtnContentstatus");
                    }
                    else
                    {
                        Messenger.Default.Send(false, "ExpandOrCollapseBtnContentstatus");
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }
        private void grdQryParam_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                C1.WPF.DataGrid.C1DataGrid clickedGrid = (C1.WPF.DataGrid.C1DataGrid)sender;
                if (clickedGrid.CurrentRow != null)
                {
                    // The double-clicked row's data item is compared by reference with group data
                    // items. When the selected item's text starts with "Group", every visible
                    // query group under the clicked item is collapsed first.
                    var QueryName = clickedGrid.CurrentRow.DataItem;
                    for (int index = 0; index < grdQryParam.Rows.Count; index++)
                    {
                        var groupRow = grdQryParam.Rows[index];
                        if (groupRow.ParentGroup != null && groupRow.ParentGroup.ParentGroup != null && ((C1.WPF.DataGrid.DataGridRow)groupRow.ParentGroup.ParentGroup).DataItem == QueryName && groupRow.ParentGroup.GroupRowsVisibility == System.Windows.Visibility.Visible && groupRow.DataGrid.SelectedItem.ToString().Substring(0, 5).Equals("Group"))
                        {
                            groupRow.ParentGroup.GroupRowsVisibility = System.Windows.Visibility.Collapsed;
                        }
                    }
                    for (int index = 0; index < grdQryParam.Rows.Count; index++)
                    {
                        var groupRow = grdQryParam.Rows[index];
                        if (groupRow.ParentGroup != null)
                        {
                            // Toggles the clicked header. A collapsed group opens and the loop
                            // stops. A visible group collapses only when the clicked item is also
                            // the grid's selected item, so a double-click that has not selected
                            // the header does not collapse it. A group header is matched only
                            // against top-level groups. Other items collapse the query groups
                            // under them or toggle their own group. Exceptions are ignored.
                            if (QueryName.ToString().Contains(Properties.Resources.IOMapGroup) && groupRow.ParentGroup.ParentGroup == null && ((C1.WPF.DataGrid.DataGridRow)groupRow.ParentGroup).DataItem == QueryName)
                            {
                                if (groupRow.ParentGroup.GroupRowsVisibility == System.Windows.Visibility.Collapsed)
                                {
                                    groupRow.ParentGroup.GroupRowsVisibility = System.Windows.Visibility.Visible;
                                    break;
                                }
                                else if (groupRow.DataGrid.SelectedItem.ToString().Equals(QueryName))
                                {
                                    groupRow.ParentGroup.GroupRowsVisibility = System.Windows.Visibility.Collapsed;
                                    break;
                                }
                            }
                            else if (groupRow.ParentGroup.ParentGroup != null && ((C1.WPF.DataGrid.DataGridRow)groupRow.ParentGroup.ParentGroup).DataItem == QueryName && groupRow.ParentGroup.GroupRowsVisibility == System.Windows.Visibility.Visible)
                            {
                                if (groupRow.DataGrid.SelectedItem.ToString().Equals(QueryName))
                                {
                                    groupRow.ParentGroup.GroupRowsVisibility = System.Windows.Visibility.Collapsed;
                                }
                            }
                            else if (((C1.WPF.DataGrid.DataGridRow)groupRow.ParentGroup).DataItem == QueryName && groupRow.ParentGroup.GroupRowsVisibility == System.Windows.Visibility.Collapsed)
                            {
                                groupRow.ParentGroup.GroupRowsVisibility = System.Windows.Visibility.Visible;
                                break;
                            }
                            else if (((C1.WPF.DataGrid.DataGridRow)groupRow.ParentGroup).DataItem == QueryName && groupRow.ParentGroup.GroupRowsVisibility == System.Windows.Visibility.Visible && groupRow.DataGrid.SelectedItem.ToString().Equals(QueryName))
                            {
                                groupRow.ParentGroup.GroupRowsVisibility = System.Windows.Visibility.Collapsed;
                                break;
                            }

                        }
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }
    }
}
