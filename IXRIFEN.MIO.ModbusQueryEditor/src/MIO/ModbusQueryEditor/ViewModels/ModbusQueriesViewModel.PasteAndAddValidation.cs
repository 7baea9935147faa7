/*
 * Pastes copied Modbus queries into the grid, either a whole copied group as a new group or copied
 * query rows into the selected group, and holds the checks that gate adding and editing groups and
 * queries. PasteGroupQueryData asks the user to confirm, works out the target group and query
 * numbers, runs ValidateAddGroup and ValidateAddQuery, then hands rows to SupportPasteQuery and
 * sends messenger notifications so the grid scrolls and attaches group rows. All of these share
 * ModbusQueries, SelectedQueryItem, copyData and CopiedQueryGroupNo, and CopiedQueryGroupNo has to
 * be set before ValidateAddQuery(true) reads it, which the paste method does first.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using IXRIFEN.MIO.DataControl.Models;
using IXRIFEN.MIO.DataControl.Models.ModbusEditor;
using IXRIFEN.MIO.Infrastructure;
using IXRIFEN.MIO.ModbusQueryEditor.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace IXRIFEN.MIO.ModbusQueryEditor.ViewModels
{
    public partial class ModbusQueriesViewModel : ViewModelBase
    {
        #region Methods
        /// <summary>
        /// To Paste all data of copied Modbus Group
        /// </summary>
        private void PasteGroupQueryData()
        {
            try
            {
                // Nothing happens when no copy has been made.
                if (copyData != null)
                {
                    int nextGroupNo;
                    // Stays 0 on a group paste, where the loop further down supplies the query
                    // numbers instead.
                    int QueryNo = 0;
                    bool? dialogStatus = false;
                    bool isQueryValid = false;
                    // The predicate compares a value with itself, so this is simply the group
                    // number of the first copied row; the group paste below only takes copied rows
                    // carrying this number.
                    CopiedQueryGroupNo = copyData.CopieddModbusQueries.FirstOrDefault(x => x.GroupNo == x.GroupNo).GroupNo;
                    if (copyData.IsGroupCopy)
                    {
                        dialogStatus = customDialogService.ShowMessageBox(
                        String.Format(Properties.Resources.ErrorMessageContent_M020, copyData.GroupNo),
                        Properties.Resources.Warning,
                        MIOMessageBoxButtons.YesNo);
                    }
                    else
                    {
                        // With nothing selected there is no target group, so ValidateAddQuery is
                        // called only to show the user the matching error, and the paste stops.
                        if (SelectedQueryItem == null)
                        {
                            ValidateAddQuery(false);
                            return;
                        }
                        dialogStatus = customDialogService.ShowMessageBox(
                        String.Format(Properties.Resources.ErrorMessageContent_M021, copyData.GroupNo, copyData.QueryNo, SelectedQueryItem.GroupNo),
                        Properties.Resources.Warning,
                        MIOMessageBoxButtons.YesNo);
                    }
                    // Only an explicit No stops the paste; a null result from the dialog lets it
                    // go on.
                    if (dialogStatus.HasValue && !dialogStatus.Value)
                    {
                        return;
                    }
                    Mouse.OverrideCursor = Cursors.Wait;
                    ObservableCollection<ModbusQuery> CopiedQueries = new ObservableCollection<ModbusQuery>();
                    if (copyData.IsGroupCopy)
                    {
                        // A pasted group always becomes a new group, numbered by GetNextNumber
                        // from the group numbers already in use.
                        nextGroupNo = GetNextNumber(ModbusQueries.Select(x => x.GroupNo).Distinct());
                        CopiedQueries = copyData.CopieddModbusQueries;
                    }
                    else
                    {
                        nextGroupNo = SelectedQueryItem.GroupNo;
                        // The pasted query is numbered from the query numbers already in the
                        // selected group.
                        QueryNo = GetNextNumber(ModbusQueries.Where(x => x.GroupNo == SelectedQueryItem.GroupNo).ToList().Select(x => x.QueryNo).Distinct());
                        CopiedQueries = copyData.CopieddModbusQueries;
                        var groupRowCount = ModbusQueries.Where(x => x.GroupNo == nextGroupNo).ToList().Count;
                        // ValidateAddQuery clears the wait cursor set above, whatever it returns.
                        isQueryValid = ValidateAddQuery(false);
                        // When the target group holds 2 to 5 rows and the paste is allowed, the
                        // group's row with query number 0 is removed before the new rows go in.
                        if (isQueryValid && groupRowCount > 1 && groupRowCount < 6)
                        {
                            var check = ModbusQueries.Where(i => i.GroupNo == nextGroupNo && i.QueryNo == 0).FirstOrDefault();

                            if (check != null)
                            {
                                if (ModbusQueries.Any(i => i.GroupNo == nextGroupNo && i.QueryNo == 0))
                                {
                                    var tmpRemove = ModbusQueries.Where(i => i.GroupNo == nextGroupNo && i.QueryNo == 0).FirstOrDefault();
                                    ModbusQueries.Remove(tmpRemove);
                                }
                            }
                        }
                    }
                    if (!copyData.IsGroupCopy)
                    {
                        // If the check failed, nothing is pasted, but the totals refresh and
                        // notifications below still run.
                        if (isQueryValid)
                        {
                            SupportPasteQuery(CopiedQueries, nextGroupNo, QueryNo);
                            // To auto display the rows
                            MessengerInstance.Send(new NotificationMessage<int[]>(new int[] { QueryNo, nextGroupNo }, "Down"), "AdjustScrollBarForQueryInGrid");
                        }

                    }
                    else
                    {
                        // A group paste needs room both for one more group and for its queries; if
                        // either check fails, the wait cursor is cleared and nothing is added.
                        if (ValidateAddGroup())
                        {
                            if (ValidateAddQuery(true))
                            {
                                // The new group's details are set up before any of its queries are
                                // pasted into it.
                                PopulateGroupDetails(nextGroupNo);
                            }
                            else
                            {
                                Mouse.OverrideCursor = null;
                                return;
                            }

                        }
                        else
                        {
                            Mouse.OverrideCursor = null;
                            return;
                        }
                        // Example: copied rows with query numbers 0, 1, 2 and 3 give 3, so queries
                        // 1 to 3 are pasted and rows numbered 0 are not.
                        int maxCopiedQueryNo = CopiedQueries.Where(x => x.GroupNo == CopiedQueryGroupNo).ToList().Select(x => x.QueryNo).Distinct().Max();
                        for (int copiedQueryNo = 1; copiedQueryNo <= maxCopiedQueryNo; copiedQueryNo++)
                        {
                            // Each copied query number keeps its number in the new group; a number
                            // missing from the copy gives an empty collection for that pass.
                            ObservableCollection<ModbusQuery> currQueries = new ObservableCollection<ModbusQuery>(CopiedQueries.Where(x => x.GroupNo == CopiedQueryGroupNo && x.QueryNo == copiedQueryNo).ToList());
                            SupportPasteQuery(currQueries, nextGroupNo, copiedQueryNo);
                            MessengerInstance.Send(new NotificationMessage<int>(nextGroupNo, "AdjustScrollBarForGroupInGrid"), "AdjustScrollBarForGroupInGrid");
                        }

                    }
                    // Runs after either paste path, so the totals and the query update reflect the
                    // rows just added.
                    DisplayOfTotalQueries();
                    SendNotoficationQueryUpdate(GenerateQueryParameter());
                    Mouse.OverrideCursor = null;
                    // Called to auto attach the groups rows
                    MessengerInstance.Send("PasteGroupQuery", "AttachGroupRowsVisibility");
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// To Check if new group is acceptable 
        /// </summary>
        public Boolean ValidateAddGroup()
        {
            try
            {
                Boolean IS_OK = true;
                // Counts every distinct group number, so a group 0 counts too.
                int ModbusGroupCount = modbusQueries.GroupBy(y => y.GroupNo).Count();
                // A new group is refused once 255 groups exist.
                if (ModbusGroupCount >= 255)
                {
                    customDialogService.ShowMessageBox(
                    Properties.Resources.ErrorMessageContent_M005,
                    Properties.Resources.Error,
                    MIOMessageBoxButtons.OK);
                    IS_OK = false;
                }
                return IS_OK;
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// To Check for new query is acceptable
        /// </summary>
        public Boolean ValidateAddQuery(Boolean isCopyPaste = false)
        {
            try
            {
                var totalNoOfQueries = 0;
                // Rows with query number 0 are left out when finding the highest group, so a group
                // holding only such rows adds nothing to the total.
                if (ModbusQueries.Where(x => x.QueryNo > 0).Count() > 0)
                {
                    var maxGroupNumber = ModbusQueries.Where(x => x.QueryNo > 0).Select(x => x.GroupNo).Distinct().Max();
                    // Adds each group's highest query number, taken as its query count. Example:
                    // group 1 with queries 0 to 3 and group 3 with queries 0 to 2 give 3 + 2 = 5;
                    // a missing group 2 is skipped.
                    for (var GroupNo = 1; GroupNo <= maxGroupNumber; GroupNo++)
                    {
                        if (ModbusQueries.Where(x => x.GroupNo == GroupNo).Count() > 0)
                        {
                            int CurrentGroupQueriesNo = ModbusQueries.Where(x => x.GroupNo == GroupNo).ToList().Select(x => x.QueryNo).Distinct().Max();
                            totalNoOfQueries = totalNoOfQueries + CurrentGroupQueriesNo;
                        }
                    }
                }
                // With exactly one row and a selection in group 0, the selection moves to the
                // first row with a positive group number, or to null if there is none.
                if (SelectedQueryItem?.GroupNo == 0 && (ModbusQueries.Count()) == 1)
                {
                    SelectedQueryItem = ModbusQueries.Where(x => x.GroupNo > 0).FirstOrDefault();
                }
                bool IS_OK = true;
                // Clears any wait cursor the caller set, so error dialogs show with the normal
                // cursor.
                Mouse.OverrideCursor = null;
                // The checks run in this order and only the first failing one shows its message.
                if (ModbusQueries == null || ModbusQueries.Count == 0)
                {
                    customDialogService.ShowMessageBox(
                        Properties.Resources.ErrorMessageContent_M008,
                        Properties.Resources.Error,
                        MIOMessageBoxButtons.OK);
                    IS_OK = false;
                }
                else if (totalNoOfQueries >= 255)
                {
                    customDialogService.ShowMessageBox(
                        Properties.Resources.ErrorMessageContent_M009,
                        Properties.Resources.Error,
                        MIOMessageBoxButtons.OK);
                    IS_OK = false;
                }
                else if (SelectedQueryItem == null)
                {
                    customDialogService.ShowMessageBox(
                        Properties.Resources.ErrorMessageContent_M010,
                    Properties.Resources.Error,
                        MIOMessageBoxButtons.OK);
                    IS_OK = false;
                }
                else if (isCopyPaste)
                {
                    if (copyData.IsGroupCopy)
                    {
                        // Integer division: 14 rows in the copied group give 2, and with 254
                        // queries already counted that makes 256, which is over the limit and
                        // refused.
                        if (ModbusQueries.Where(x => x.GroupNo == CopiedQueryGroupNo).Count() / 7 + totalNoOfQueries > 255)
                        {
                            customDialogService.ShowMessageBox(
                            Properties.Resources.ErrorMessageContent_M0022,
                            Properties.Resources.Error,
                            MIOMessageBoxButtons.OK);
                            IS_OK = false;
                        }
                    }
                }
                else if (SelectedQueryItem.QueryNo == 0 && SelectedQueryItem.GroupNo == 0)
                {
                    customDialogService.ShowMessageBox(
                        Properties.Resources.ErrorMessageContent_M010,
                    Properties.Resources.Error,
                        MIOMessageBoxButtons.OK);
                    IS_OK = false;
                }
                if (!IS_OK)
                {
                    Mouse.OverrideCursor = null;
                }
                return IS_OK;
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// To Validate if Group is editable or not
        /// </summary>
        private Boolean ValidateEditGroup()
        {
            try
            {
                Boolean IS_OK = true;
                // Editing needs at least one row and a selection outside group 0, query 0; each
                // failure shows its message and returns false.
                if (ModbusQueries == null || ModbusQueries.Count == 0)
                {
                    customDialogService.ShowMessageBox(
                                Properties.Resources.ErrorMessageContent_M008,
                                Properties.Resources.Error,
                                MIOMessageBoxButtons.OK);
                    IS_OK = false;
                }
                else if (SelectedQueryItem == null)
                {
                    customDialogService.ShowMessageBox(
                                Properties.Resources.ErrorMessageContent_M017,
                                Properties.Resources.Error,
                                MIOMessageBoxButtons.OK);
                    IS_OK = false;
                }
                else if (SelectedQueryItem.GroupNo == 0 && SelectedQueryItem.QueryNo == 0)
                {
                    customDialogService.ShowMessageBox(
                                Properties.Resources.ErrorMessageContent_M017,
                                Properties.Resources.Error,
                                MIOMessageBoxButtons.OK);
                    IS_OK = false;
                }
                return IS_OK;
            }
            catch (Exception)
            {
                throw;
            }
        }
        #endregion Methods
    }
}
