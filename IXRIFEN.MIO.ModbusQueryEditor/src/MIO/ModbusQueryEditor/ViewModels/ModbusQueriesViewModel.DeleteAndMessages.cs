/*
 * Deletes Modbus queries and answers messenger notifications for the query grid, its groups,
 * settings and slave devices. All of it works on one shared row collection, ModbusQueries, where
 * each query is several rows with the same GroupNo and QueryNo. After a change to those rows, most
 * handlers rebuild the query parameters with GenerateQueryParameter, pass them to
 * SendNotoficationQueryUpdate and refresh the totals. Settings handlers keep two values per
 * setting: ParameterValue holds an edit and ActualValue the accepted value, so a rejected edit can
 * be rolled back. Every catch block rethrows, so exceptions reach the caller unchanged.
 */
#region Namespace
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using IXRIFEN.MIO.DataControl.Models.ModbusEditor;
using IXRIFEN.MIO.Infrastructure;
using IXRIFEN.MIO.ModbusQueryEditor.Properties;
using IXRIFEN.MIO.ModbusQueryEditor.Services;
using IXRIFEN.MIO.ModbusQueryEditor.Utilities;
using Constants = IXRIFEN.MIO.ModbusQueryEditor.Utilities.Constants;
using IXRIFEN.MIO.ModbusQueryEditor.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
#endregion

namespace IXRIFEN.MIO.ModbusQueryEditor.ViewModels
{
    public partial class ModbusQueriesViewModel : ViewModelBase
    {
        #region Methods
        /// <summary>
        /// Asks for confirmation, removes every row of the query, keeps an emptied group visible,
        /// renumbers the later queries, moves the selection and republishes the query data. If the
        /// user declines, nothing changes.
        /// </summary>
        public void DeleteQuery(int groupNo, int queryNo)
        {
            try
            {
                // The original number is kept because queryNo is advanced by the renumbering loop
                // below, while the selection step still needs the deleted query's number.
                int currentQueryNo = queryNo;
                if (customDialogService.ShowMessageBox(Resources.TextDeleteQuery, Resources.Warning, MIOMessageBoxButtons.YesNo) == true)
                {
                    //checking number of queries in group
                    List<ModbusQuery> queryData = new List<ModbusQuery>();
                    // count is the number of queries in the group, the deleted one included.
                    var count = ModbusQueries.Where(x => x.GroupNo == groupNo).GroupBy(q => q.QueryNo).Count();

                    // This query is lazy, so it reads ModbusQueries only when the loop below
                    // enumerates it.
                    var queries = (from modbus in ModbusQueries where modbus.GroupNo == groupNo && modbus.QueryNo == queryNo select modbus);

                    // The query's rows are copied into new objects first, because the removals
                    // below change ModbusQueries while the query over it is still being
                    // enumerated.
                    foreach (var query in queries)
                    {
                        ModbusQuery deleteQuery = new ModbusQuery();
                        deleteQuery.Name = query.Name;
                        deleteQuery.GroupNo = query.GroupNo;
                        deleteQuery.QueryNo = query.QueryNo;
                        queryData.Add(deleteQuery);
                    }

                    // Each copy only carries the group, query and name needed to find the live row
                    // again.
                    foreach (ModbusQuery query in queryData)
                    {
                        // A row is matched on group, query and name together, because every query
                        // has rows of the same names.
                        if (ModbusQueries.Any(x => x.GroupNo == query.GroupNo && x.QueryNo == query.QueryNo && x.Name == query.Name))
                        {
                            // The first live row matching the copy is removed, so one copy removes
                            // one row.
                            ModbusQuery selectedQuery = ModbusQueries.Where(x => x.GroupNo == query.GroupNo && x.QueryNo == query.QueryNo && x.Name == query.Name).FirstOrDefault();
                            ModbusQueries.Remove(selectedQuery);
                        }
                    }

                    // When the group's only query has been removed, an empty placeholder (QueryNo
                    // 0) is added back to keep the group visible in the grid.
                    if (count == 1)
                    {
                        var newQuery = new ModbusQuery();
                        newQuery.GroupNo = groupNo;
                        newQuery.QueryNo = 0;
                        newQuery.Group = String.Format(Resources.GroupNameFormat, groupNo);
                        newQuery.EditMethod = new EditMethodModbus();
                        newQuery.EditMethod.Options = new ObservableCollection<OptionModbus>();
                        modbusQueries.Add(newQuery);
                    }
                    // Runs while the group still has a row numbered above the current value,
                    // calling EditQuery for each next pair. For example, deleting query 2 from
                    // queries 1 to 4 calls EditQuery(2, g, 3), then EditQuery(3, g, 4), then
                    // checks for numbers of 5 or more.
                    while (ModbusQueries.Where(x => x.GroupNo == groupNo && x.QueryNo >= queryNo + 1).Count() > 0)
                    {
                        EditQuery(queryNo, groupNo, queryNo + 1);
                        queryNo = queryNo + 1;
                    }
                    bool isRecordFound = false;
                    ModbusQuery selectedQueryItem = new ModbusQuery();
                    // The row now holding the deleted query's number is preferred, which is
                    // normally the query that followed it.
                    if (ModbusQueries.Where(x => x.GroupNo == groupNo && x.QueryNo == currentQueryNo).Count() > 0)
                    {
                        selectedQueryItem = ModbusQueries.Where(x => x.GroupNo == groupNo && x.QueryNo == currentQueryNo).FirstOrDefault();
                        isRecordFound = true;
                    }
                    if (!isRecordFound)
                    {
                        // This counts rows, not distinct queries.
                        if (ModbusQueries.Where(x => x.GroupNo == groupNo).Count() > 1)
                        {
                            // Falls back to the group's highest query number, for example when the
                            // deleted query was the last one.
                            int MaxQueryNo = ModbusQueries.Where(x => x.GroupNo == groupNo).ToList().Select(x => x.QueryNo).Distinct().Max();
                            selectedQueryItem = ModbusQueries.Where(x => x.GroupNo == groupNo && x.QueryNo == MaxQueryNo).FirstOrDefault();
                            isRecordFound = true;
                        }
                        else
                        {
                            // Matches the group by its literal text "Group {groupNo}", not by
                            // GroupNameFormat, and picks the first such row.
                            selectedQueryItem = ModbusQueries.Where(x => x.Group == $"Group {groupNo}").FirstOrDefault();
                            isRecordFound = true;
                        }
                    }
                    if (isRecordFound)
                    {
                        // The chosen row goes out under the "Change Modbus Selection" token, used
                        // as both the notification text and the token.
                        MessengerInstance.Send(new NotificationMessage<ModbusQuery>(selectedQueryItem, "Change Modbus Selection"), "Change Modbus Selection");
                    }
                    ObservableCollection<mddQueryData> allData = GenerateQueryParameter();
                    SendNotoficationQueryUpdate(allData);
                    DisplayOfTotalQueries();
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Returns the smallest free positive number: 1 if 1 is absent, otherwise the number after
        /// the first gap in the sorted list, otherwise one past the maximum. For example, {4,1,2}
        /// gives 3, {1,2,3} gives 4, and an empty list gives 1 because it does not contain 1.
        /// </summary>
        private static int GetNextNumber(IEnumerable<int> existingNumbers)
        {
            try
            {
                // The ordering is lazy and is re-evaluated by each Count and ElementAt call below.
                // A duplicate gives a difference of 0, so it is never treated as a gap.
                existingNumbers = existingNumbers.OrderBy(o => o);
                var count = existingNumbers.Count();
                if (!existingNumbers.Contains(1))
                    return 1;

                // Finding Missing Number
                for (int i = 0; i < existingNumbers.Count() - 1; i++)
                {
                    if (existingNumbers.ElementAt(i + 1) - existingNumbers.ElementAt(i) > 1)
                    {
                        return existingNumbers.ElementAt(i) + 1;
                    }

                }
                // Reached only when no gap was found, so this is the largest number plus one.
                return existingNumbers.ElementAt(count - 1) + 1;
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Moves every row of OldGroupNo to NewGroupNo, including the rule, option and mapping
        /// entries of each row, then adds the rows back and republishes.
        /// </summary>
        private void UpdateGroupNo(NotificationMessage<EditGroup> notificationMessage)
        {
            try
            {
                EditGroup editGroup = notificationMessage.Content;
                // The list holds the same row objects whatever DeleteGroup(true) then does to the
                // collection, so they can be renumbered and added back.
                List<ModbusQuery> UpdateGroupNoInDatagrid = ModbusQueries.Where(x => x.GroupNo == editGroup.OldGroupNo).ToList();
                this.DeleteGroup(true); // Delete
                foreach (ModbusQuery query in UpdateGroupNoInDatagrid)
                {
                    query.Group = String.Format(Resources.GroupNameFormat, editGroup.NewGroupNo);
                    query.GroupNo = editGroup.NewGroupNo;
                    // Rule, Options and SelectingMappingAddress may be null and are skipped in
                    // that case. EditMethod itself is dereferenced, so every row is expected to
                    // have one.
                    if (query.EditMethod.Rule != null) { query.EditMethod.Rule.GroupNo = editGroup.NewGroupNo; }
                    if (query.EditMethod.Options != null)
                    {
                        foreach (OptionModbus option in query.EditMethod.Options)
                        {
                            option.GroupNo = editGroup.NewGroupNo;
                        }
                    }
                    if (query.SelectingMappingAddress != null)
                    {
                        foreach (SelectingMapping mapping in query.SelectingMappingAddress)
                        {
                            mapping.GroupNo = editGroup.NewGroupNo;
                        }
                    }

                    ModbusQueries.Add(query);
                    // This sets the group number on the row held in selectedQueryItem. It is
                    // repeated once per moved row with the same value.
                    selectedQueryItem.GroupNo = editGroup.NewGroupNo;
                }
                ObservableCollection<mddQueryData> allData = GenerateQueryParameter();
                SendNotoficationQueryUpdate(allData);
                DisplayOfTotalQueries();
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Replaces the whole settings collection with copies of the incoming settings. ActualValue
        /// keeps the sender's ActualValue, so no edit is committed here. EditMethod is shared by
        /// reference, not copied.
        /// </summary>
        private void LoadSettingParameter(NotificationMessage<ObservableCollection<ModbusSetting>> notificationMessage)
        {
            try
            {
                ModbusSettingParameter = new ObservableCollection<ModbusSetting>();
                foreach (var item in notificationMessage.Content)
                {
                    var setting = new ModbusSetting
                    {
                        ParameterName = item.ParameterName,
                        ParameterNameDefaultText = item.ParameterNameDefaultText,
                        ParameterValue = item.ParameterValue,
                        ActualValue = item.ActualValue,
                        Comment = item.Comment,
                        EditMethod = item.EditMethod
                    };
                    ModbusSettingParameter.Add(setting);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Runs only when ValidateEditGroup passes, and opens the group-number dialog.
        /// </summary>
        private void ResetGroupNo()
        {
            try
            {
                if(ValidateEditGroup())
                {
                    // This local service shadows the customDialogService field used by
                    // DeleteQuery.
                    ICustomDialogService customDialogService = new CustomDialogService();
                    EditGroup editGroupValues = new EditGroup();
                    editGroupValues.OldGroupNo = SelectedQueryItem.GroupNo;
                    // The dialog starts with the old number set to the selected query's group and
                    // the new number proposed as 1. ExitingGroup gets each group number in use
                    // once, so the dialog has that list as well.
                    editGroupValues.NewGroupNo = 1;
                    editGroupValues.ExitingGroup = new List<int>();
                    var uniqueExistingGroups = ModbusQueries.Select(x => x.GroupNo).Distinct();
                    foreach (var item in uniqueExistingGroups)
                    {
                        editGroupValues.ExitingGroup.Add(item);
                    }
                    customDialogService.ShowDialog(typeof(EditGroupNo), new EditGroupNoViewModel(editGroupValues, customDialogService));
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Ignores the message content and only regenerates and resends the query parameters.
        /// </summary>
        private void ValidateApplyBtnOnSelectiveMappingAreaChange(NotificationMessage<string> notificationMessage)
        {
            try
            {
                ObservableCollection<mddQueryData> allData = GenerateQueryParameter();
                SendNotoficationQueryUpdate(allData);
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Clears the stored copy data and takes the project detail from the message on every call.
        /// Queries and I/O module data are loaded only when the grid is empty, so opening the tab
        /// again keeps any edited rows.
        /// </summary>
        private void LoadModbusQueryTabData(NotificationMessage<ModbusQueryTabData> notificationMessage)
        {
            try
            {
                copyData = null;
                LoadSelectedProjectDetail(notificationMessage.Content.SelectedProjectDetail);
                if (ModbusQueries.Count <= 0)
                {
                    Mouse.OverrideCursor = Cursors.Wait;
                    // Both loading flags are set together around the load and cleared together
                    // after it.
                    Constants.bIsLoading = ModbusQuery.bIsLoading = true;
                    LoadModbusQueries(notificationMessage.Content.QueryParameter);
                    GetIOModuleData(notificationMessage.Content.IOModule);
                    ObservableCollection<mddQueryData> allData = GenerateQueryParameter();
                    SendNotoficationQueryUpdate(allData);
                    Constants.bIsLoading = ModbusQuery.bIsLoading = false;
                }
                // These run whether or not a load happened, so the totals and group-row visibility
                // are refreshed each time the tab opens.
                DisplayOfTotalQueries();
                MessengerInstance.Send("GroupAdded", "GroupAdded");
                MessengerInstance.Send("Loading", "AttachGroupRowsVisibility");
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                // Runs even when loading throws, so the wait cursor does not stay on screen.
                Mouse.OverrideCursor = null;
            }
        }
        /// <summary>
        /// Does nothing unless the Modbus tab is marked modified. The flag is cleared after either
        /// outcome, so a second message without a new edit returns at once.
        /// </summary>
        private void ValidateIOConsumption(NotificationMessage<ObservableCollection<ModbusSetting>> notificationMessage)
        {
            try
            {
                if (!Constants.bIsModbusTabModified) { return; }
                CalculateSizeOfIOConsumption();
                // If the new settings pass the size check, they are accepted. Otherwise the
                // pending edits are rolled back.
                if (ValidateSizeofIOConsumption(notificationMessage.Content))
                {
                    ModbusSettingParameter = new ObservableCollection<ModbusSetting>();
                    foreach (var item in notificationMessage.Content)
                    {
                        var setting = new ModbusSetting
                        {
                            ParameterName = item.ParameterName,
                            ParameterNameDefaultText = item.ParameterNameDefaultText,
                            ParameterValue = item.ParameterValue,
                            ActualValue = item.ParameterValue,
                            Comment = item.Comment,
                            EditMethod = item.EditMethod
                        };
                        ModbusSettingParameter.Add(setting);
                        
                    }
                    // In the basic-setting validation flow, the settings are stored but not
                    // applied to the Mdd data.
                    if(notificationMessage.Notification != "ValidationFlowForBasicSetting")
                    {
                        ApplyChangesToMdd();
                    }
                }
                else
                {
                    // Rejected edits are rolled back to the last accepted value, and the restored
                    // collection is sent to both listeners.
                    ModbusSettingParameter.ToList().ForEach(x => x.ParameterValue = x.ActualValue);
                    MessengerInstance.Send(new NotificationMessage<ObservableCollection<ModbusSetting>>(ModbusSettingParameter, "ReloadSettingParameter"), "ReloadSettingParameter");
                    MessengerInstance.Send(new NotificationMessage<ObservableCollection<ModbusSetting>>(ModbusSettingParameter, "UpdateModbusSettingAllData"), "UpdateModbusSettingAllData");
                }
                Constants.bIsModbusTabModified = false;
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Allows deletion only if no "Slave device" row uses any of the stations being deleted.
        /// The answer, true or false, goes out under "AllowToDeleteSlaveDevice" with the incoming
        /// notification text, so the sender can match it to its request.
        /// </summary>
        private void ValidateDeleteSlaveDevice(NotificationMessage<ObservableCollection<SlaveDevice>> notificationMessage)
        {
            try
            {
                bool isDeletionOfSlaveDeviceAllowed = true;
                foreach (var entry in notificationMessage.Content)
                {
                    // A single station in use blocks the whole batch.
                    if (ModbusQueries.Where(x => x.Name == "Slave device").Where(y => y.Value == entry.StationName).Count() > 0)
                    {
                        isDeletionOfSlaveDeviceAllowed = false;
                    }
                }
                if (isDeletionOfSlaveDeviceAllowed)
                {
                    foreach (var entry in notificationMessage.Content)
                    {
                        // Stations missing from SlaveDeviceOptions are skipped. When one is found,
                        // it is also removed from every "Slave device" row's option list.
                        if (SlaveDeviceOptions.Where(y => y.Value == entry.StationName).Count() > 0)
                        {
                            SlaveDeviceOptions.Remove(SlaveDeviceOptions.Where(x => x.Value == entry.StationName).Single());
                            foreach (var Item in modbusQueries.Where(x => x.Name == "Slave device"))
                            {
                                if (Item.EditMethod.Options != null)
                                {
                                    // Single requires exactly one matching option in each row's
                                    // list. If a row has none or several, Single throws and the
                                    // exception propagates.
                                    Item.EditMethod.Options.Remove(Item.EditMethod.Options.Where(x => x.Value == entry.StationName).Single());
                                }
                            }
                        }
                    }
                    MessengerInstance.Send(new NotificationMessage<bool>(true, notificationMessage.Notification), "AllowToDeleteSlaveDevice");
                }
                else
                {
                    MessengerInstance.Send(new NotificationMessage<bool>(false, notificationMessage.Notification), "AllowToDeleteSlaveDevice");
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        private void LoadSelectedProjectDetail(ProjectDetail selectedprojectDetail)
        {
            SelectedIOModule = selectedprojectDetail;
        }
        /// <summary>
        /// Changes ParameterValue on each setting with the same name, writing only when the value
        /// differs. ActualValue is left alone, so ValidateIOConsumption can still roll the edit
        /// back.
        /// </summary>
        private void UpdateModbusSettingData(NotificationMessage<ModbusSetting> notificationMessage)
        {
            try
            {
                foreach (var entry in ModbusSettingParameter.Where(x => x.ParameterName == notificationMessage.Content.ParameterName))
                {
                    if (entry.ParameterValue != notificationMessage.Content.ParameterValue)
                    {
                        entry.ParameterValue = notificationMessage.Content.ParameterValue;
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        #endregion
    }
}
