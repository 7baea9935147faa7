/*
 * Turns the editor's flat list of Modbus query setting rows into per-query data and runs the query
 * commands of the Modbus query view model. Rows in ModbusQueries are keyed by GroupNo, QueryNo and
 * Name, and the methods here read or rewrite them by that key. InvokeModbusQueryFunctionalities
 * dispatches incoming notifications to the group and query actions. ApplyChangesToMdd walks each
 * group and query in number order, packs each query's rows into a space-delimited string through
 * AddSpaceDelimitedString and SelectiveMappingDataAsMappingOffsetData, and sends the result
 * through the messenger. ResetSelectiveMapping builds the per-address selection list for a query,
 * while AdjustQueryUpAndDown and CheckSelectedQueryObject work from the current selection.
 */
namespace IXRIFEN.MIO.ModbusQueryEditor.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Windows;
    using GalaSoft.MvvmLight;
    using GalaSoft.MvvmLight.Command;
    using GalaSoft.MvvmLight.Messaging;
    using IXRIFEN.MIO.DataControl.Models.ModbusEditor;
    using IXRIFEN.MIO.Infrastructure;
    using IXRIFEN.MIO.ModbusQueryEditor.Properties;
    using IXRIFEN.MIO.ModbusQueryEditor.Services;
    using IXRIFEN.MIO.ModbusQueryEditor.Utilities;
    using Constants = IXRIFEN.MIO.ModbusQueryEditor.Utilities.Constants;
    using Microsoft.Win32;

    public partial class ModbusQueriesViewModel : ViewModelBase
    {
        #region Common function
        /// <summary>
        /// Returns null when the quantity is over the limit for the function code text: 2000 for
        /// FC01/FC02, 1968 for FC15, 125 for FC03/FC04, 1 for FC05/FC06 and 123 for FC16. A
        /// function code string that matches none of these has no quantity limit. A quantity of 0
        /// or less returns an empty list, because the end address then falls below the start.
        /// </summary>
        private ObservableCollection<SelectingMapping> ResetSelectiveMapping(int quantity, int startAddress, bool isEnabled, string functionCode, int groupNo, int queryNo)
        {
            try
            {

                // for discrete input ir Coils
                if (functionCode == "Read Coils (FC01)" || functionCode == "Read Discrete Inputs (FC02)")
                {
                    if (quantity > 2000)
                    {
                        return null;
                    }
                }

                // write multiple coils
                if (functionCode == "Write Multiple Coils (FC15)" && quantity > 1968)
                {
                    return null;
                }

                // for holding register and input register
                if (functionCode == "Read Holding Registers (FC03)" || functionCode == "Read Input Registers (FC04)")
                {
                    if (quantity > 125)
                    {
                        return null;
                    }
                }

                // for write single coil 05 and write single register 06
                if (functionCode == "Write Single Coil (FC05)" || functionCode == "Write Single Register (FC06)")
                {
                    if (quantity > 1)
                    {
                        return null;
                    }
                }

                // for write multiple registers 16
                if (functionCode == "Write Multiple Registers (FC16)")
                {
                    if (quantity > 123)
                    {
                        return null;
                    }
                }

                var selectingMappingList = new ObservableCollection<SelectingMapping>();

                // The end address is inclusive, so start 100 with quantity 3 gives end 102 and
                // lists addresses 100, 101 and 102. The end is clamped to 65535, so a range near
                // the top is shortened rather than rejected: start 65530 with quantity 10 gives
                // 65539, clamped to 65535, which lists six entries.
                int endAddress = startAddress + quantity - 1;
                if (endAddress > 65535)
                {
                    endAddress = 65535;
                }

                // This check caps the list at 125 entries for register codes only. Coil codes keep
                // their full range, and the 65535 clamp above is kept.
                if (quantity > 125 && (functionCode == "Read Holding Registers (FC03)" || functionCode == "Read Input Registers (FC04)"))
                {
                    endAddress = Math.Min(endAddress, startAddress + 125 - 1);
                }

                for (int i = startAddress; i <= endAddress; i++)
                {
                    var selectingMapping = new SelectingMapping
                    {
                        Address = i,
                        IsSelected = false,
                    };

                    // A disabled query gets every address pre-selected and not selectable, so
                    // SelectiveMappingDataAsMappingOffsetData sees one run covering the whole
                    // range. An enabled query starts with nothing selected.
                    if (!isEnabled)
                    {
                        selectingMapping.IsSelected = true;
                    }

                    selectingMapping.IsSelectable = isEnabled;
                    selectingMapping.IsEnabled = isEnabled;
                    // Group and query numbers are stamped on each entry so that EditQuery can
                    // renumber them along with their row.
                    selectingMapping.GroupNo = groupNo;
                    selectingMapping.QueryNo = queryNo;
                    selectingMappingList.Add(selectingMapping);
                }

                return selectingMappingList;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Renumbers every row of query oldQueryNo in group GroupNo to QueryNo. It also updates the
        /// nested numbers held in the edit rule, the options and the selective mapping entries, so
        /// these still match their row after the change.
        /// </summary>
        public void EditQuery(int QueryNo, int GroupNo, int oldQueryNo)
        {
            try
            {
                List<ModbusQuery> newList = new List<ModbusQuery>();
                foreach (ModbusQuery queryRow in ModbusQueries)
                {
                    if (queryRow.GroupNo == GroupNo && queryRow.QueryNo == oldQueryNo)
                    {
                        queryRow.QueryNo = QueryNo;
                        // The displayed subgroup title is rebuilt from the resource format so that
                        // it shows the new number.
                        queryRow.SubGroup = String.Format(Resources.QueryNameFormat, QueryNo);
                        if (queryRow.Name == "Starting address" ||
                            queryRow.Name == "Quantity")
                        {
                            queryRow.EditMethod.Rule.QueryNo = QueryNo;
                        }
                        else if (queryRow.Name == "Add to cyclic scan" ||
                            queryRow.Name == "Slave device" ||
                            queryRow.Name == "Function code" ||
                            queryRow.Name == "Byte swapping" ||
                            queryRow.Name == "Selective mapping")
                        {
                            // Only options tagged with the old number are moved, and options
                            // carrying any other number are left alone.
                            foreach (var option in queryRow.EditMethod.Options.Where(x => x.QueryNo == oldQueryNo))
                            {
                                option.QueryNo = QueryNo;
                            }

                            if (queryRow.Name == "Selective mapping")
                            {
                                foreach (var selectiveMappingAddress in queryRow.SelectingMappingAddress)
                                {
                                    selectiveMappingAddress.QueryNo = QueryNo;
                                }
                            }
                        }

                        newList.Add(queryRow);
                    }
                }

                // Removing and re-adding the changed rows moves them to the end of ModbusQueries,
                // and the collection raises remove and add notifications for them. The lookup uses
                // the new numbers because the rows were already renumbered in the loop above.
                foreach (var mod in newList)
                {
                    var modSetting = ModbusQueries.Where(x => x.GroupNo == mod.GroupNo && x.QueryNo == mod.QueryNo && x.Name == mod.Name).FirstOrDefault();
                    ModbusQueries.Remove(modSetting);
                }

                foreach (var item in newList)
                {
                    ModbusQueries.Add(item);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Converts a selection list into the boundary values stored for selective mapping.
        /// Positions are counted from 1 in list order and are not taken from each entry's Address.
        /// The start of each selected run and the end of each run add one value and add one to the
        /// count, so a count of 8 means four runs. The list is then padded up to eight values.
        /// </summary>
        public string SelectiveMappingDataAsMappingOffsetData(ObservableCollection<SelectingMapping> selectiveMappingData, out int selectiveMappingAreaCount)
        {
            try
            {
                int address = 0;
                string selectiveMappingData1 = null;
                var startFound = false;
                int selectiveMappingAreaCount1 = 0;
                int i = 0;
                foreach (var item in selectiveMappingData)
                {
                    address += 1;
                    // A selected item that follows an unselected one, or that comes first, opens a
                    // run and writes its 1-based position.
                    if (item.IsSelected && !startFound)
                    {
                        selectiveMappingData1 = AddSpaceDelimitedString(selectiveMappingData1, address.ToString());
                        startFound = true;
                        selectiveMappingAreaCount1 += 1;
                    }

                    // The first unselected item after a run closes it at the previous position.
                    // Trace for [no, yes, yes, no, yes]: position 2 opens a run, position 4 closes
                    // it at 3, and position 5 opens another, giving "2 3 5" with a count of 3.
                    if (item.IsSelected == false)
                    {
                        if (startFound)
                        {
                            selectiveMappingData1 = AddSpaceDelimitedString(selectiveMappingData1, (address - 1).ToString());
                            startFound = false;
                            selectiveMappingAreaCount1 += 1;
                        }
                    }
                }

                // Continuing the trace, count 4 writes 5 to close the open run, then four zeros
                // bring the count to 8, so the result is "2 3 5 5 0 0 0 0". An empty list returns
                // eight zeros. When the loop ends with more than eight values, no padding happens
                // and an open run gets no end value; ApplyChangesToMdd rejects such counts.
                while (selectiveMappingAreaCount1 < 8)
                {
                    selectiveMappingAreaCount1 += 1;
                    if (startFound)
                    {
                        selectiveMappingData1 = AddSpaceDelimitedString(selectiveMappingData1, address.ToString());
                        startFound = false;
                    }
                    else
                    {
                        // i never changes, so every filler value is 0.
                        selectiveMappingData1 = AddSpaceDelimitedString(selectiveMappingData1, i.ToString());
                    }
                }

                selectiveMappingAreaCount = selectiveMappingAreaCount1;
                return selectiveMappingData1;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Builds one mddQueryData per query number, in group order and then query order, and sends
        /// the collection together with ModbusSettingParameter. Any validation failure inside the
        /// loops shows a message and returns at once, which leaves mddQueryDetails partly rebuilt
        /// and sends nothing.
        /// </summary>
        public void ApplyChangesToMdd()
        {
            try
            {
                // The offset bookkeeping is reset to the configured IW/QW start offsets with zero
                // previous memory, and CurrentGroupNo is set to 256, before the IO size and offset
                // calculations below run.
                PreviousQueryIOMemoryOffsetIW = this.StartIWoffset;
                PreviousQueryIOMemoryOffsetQW = this.StartQWoffset;
                PreviousQueryIWMemory = 0;
                PreviousQueryQWMemory = 0;
                CurrentGroupNo = 256;
                this.CalculateSizeOfIOConsumption();
                this.CalculateIOMemoryOffset();
                this.mddQueryDetails.Clear();
                // Only rows with a query number above 0 decide the highest group number. Without
                // any such rows, nothing is built and the collection is left empty when the size
                // check runs.
                if (this.ModbusQueries.Where(x => x.QueryNo > 0).Count() > 0)
                {
                    int groupCount = this.ModbusQueries.Where(x => x.QueryNo > 0).Select(x => x.GroupNo).Distinct().Max();
                    int selectiveMappingAreaCount = 0;
                    for (int GroupNo = 1; GroupNo <= groupCount; GroupNo++)
                    {
                        if (this.ModbusQueries.Where(x => x.GroupNo == GroupNo).Count() > 0)
                        {
                            // Query numbers run from 1 up to the highest number present in the
                            // group, so numbers missing in between are visited too.
                            int queryCount = this.ModbusQueries.Where(x => x.GroupNo == GroupNo).Select(x => x.QueryNo).Distinct().Max();
                            for (int QueryNo = 1; QueryNo <= queryCount; QueryNo++)
                            {
                                mddQueryData Query = new mddQueryData();
                                // The record name comes from the record's position in
                                // mddQueryDetails, not from QueryNo, so names run Query 1, Query 2
                                // and onward across all groups without gaps.
                                int genericQueryCounter = this.mddQueryDetails.Count();
                                // A missing query number still yields a record, with an empty
                                // Value. For example, a group 1 that holds queries 1 and 3 yields
                                // Query 1, an empty Query 2, and Query 3.
                                if (this.ModbusQueries.Where(x => x.GroupNo == GroupNo && x.QueryNo == QueryNo).Distinct().Count() <= 0)
                                {
                                    Query.QueryNo = $"Query {genericQueryCounter + 1}";
                                    Query.Value = string.Empty;
                                }
                                else
                                {
                                    // A query that is present starts its value with the group and
                                    // query numbers, for example "1 3" for group 1, query 3.
                                    Query.Value = this.AddSpaceDelimitedString(Query.Value, GroupNo.ToString());
                                    Query.Value = this.AddSpaceDelimitedString(Query.Value, QueryNo.ToString());
                                }

                                int startAddress = 0;
                                // Values are appended in the order the rows appear in
                                // ModbusQueries, so the field order of the string follows that
                                // collection's row order.
                                foreach (var item in this.ModbusQueries.Where(x => x.GroupNo == GroupNo && x.QueryNo == QueryNo))
                                {
                                    Query.QueryNo = $"Query {genericQueryCounter + 1}";
                                    switch (item.Name)
                                    {
                                        case "Add to cyclic scan":
                                            Query.Value = this.AddSpaceDelimitedString(Query.Value, item.Id.ToString());
                                            break;
                                        case "Slave device":
                                            Query.Value = this.AddSpaceDelimitedString(Query.Value, item.Id.ToString());
                                            break;
                                        case "Function code":
                                            Query.Value = this.AddSpaceDelimitedString(Query.Value, item.Id.ToString());
                                            break;
                                        case "Starting address":
                                            Query.Value = this.AddSpaceDelimitedString(Query.Value, item.Value);
                                            // startAddress is kept for the quantity check below,
                                            // which sees it only if the Starting address row comes
                                            // before the Quantity row; otherwise it is still 0.
                                            // Int32.Parse throws on non-numeric text, and the
                                            // catch passes the exception on.
                                            startAddress = Int32.Parse(item.Value);
                                            break;
                                        case "Quantity":
                                            Query.Value = this.AddSpaceDelimitedString(Query.Value, item.Value);
                                            // For example, start 65500 with quantity 40 sums to
                                            // 65540, which is over 65535, so the error names the
                                            // group and query and the whole apply stops.
                                            if (Int32.Parse(item.Value) + startAddress > 65535)
                                            {
                                                this.customDialogService.ShowMessageBox(string.Format(Resources.StartAddressQuantityExceeds, GroupNo, QueryNo), Resources.Error, MIOMessageBoxButtons.Ok);
                                                return;
                                            }
                                            break;
                                        case "Byte swapping":
                                            Query.Value = this.AddSpaceDelimitedString(Query.Value, item.Id.ToString());
                                            break;
                                        case "Selective mapping":
                                            // Selective mapping appends the IO memory offset, the
                                            // row Id, the boundary values and the module offset,
                                            // in that order.
                                            Query.Value = this.AddSpaceDelimitedString(Query.Value, item.IOMemoryOffset.ToString());
                                            Query.Value = this.AddSpaceDelimitedString(Query.Value, item.Id);
                                            var selectiveMap = item.SelectingMappingAddress;
                                            // Besides the boundary string, the call sets
                                            // selectiveMappingAreaCount, which the check against 8
                                            // below reads. The string is appended only after both
                                            // checks pass.
                                            var selectiveMappingData = this.SelectiveMappingDataAsMappingOffsetData(selectiveMap, out selectiveMappingAreaCount);
                                            if (selectiveMap.ToList().Where(x => x.IsSelected).ToList().Count() < 1) // If no selection, stop all save
                                            {
                                               this.customDialogService.ShowMessageBox(string.Format(Resources.SelectAtleastOneSelectiveMappingArea, GroupNo, QueryNo), Resources.Error, MIOMessageBoxButtons.Ok);
                                               return;
                                            }

                                            // Eight values allow at most four selected runs.
                                            if (selectiveMappingAreaCount > 8) // If more than 8, stop all save
                                            {
                                                this.customDialogService.ShowMessageBox(string.Format(Resources.ErrorMessageContent_M011, GroupNo, QueryNo), Resources.Error, MIOMessageBoxButtons.Ok);
                                                return;
                                            }

                                            Query.Value = this.AddSpaceDelimitedString(Query.Value, selectiveMappingData);
                                            Query.Value = this.AddSpaceDelimitedString(Query.Value, item.IOMemoryModuleOffset.ToString());
                                            break;
                                        default:
                                            // Rows with any other name append their queryIndex.
                                            Query.Value = this.AddSpaceDelimitedString(Query.Value, item.queryIndex.ToString());
                                            break;
                                    }
                                }

                                this.mddQueryDetails.Add(Query);
                            }
                        }
                    }
                }

                // The modified flag is cleared and the two messages are sent only when IO
                // consumption passes validation. Query details go first and settings second, and
                // each message reuses its notification text as the token.
                if (this.ValidateSizeofIOConsumption(this.ModbusSettingParameter))
                {
                    Constants.bIsModbusTabModified = false;
                    MessengerInstance.Send(new NotificationMessage<ObservableCollection<mddQueryData>>(this.mddQueryDetails, "Apply Modbus Changes"), "Apply Modbus Changes");
                    MessengerInstance.Send(new NotificationMessage<ObservableCollection<ModbusSetting>>(this.ModbusSettingParameter, "ApplySettingChangesToMdd"), "ApplySettingChangesToMdd");
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Joins with a single space and treats null as an empty start: null plus "3" gives "3",
        /// then "3" plus "7" gives "3 7". An empty string is not null, so it would gain a leading
        /// space.
        /// </summary>
        private string AddSpaceDelimitedString(string value, string valueToAdd)
        {
            try
            {
                if (value != null)
                {
                    value = value + " " + valueToAdd;
                }
                else
                {
                    value = valueToAdd;
                }

                return value;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Dispatches a notification by its exact text. Each editing action runs only if its
        /// validation method returns true. Group Delete and Query Add also regenerate the query
        /// parameters and send them out.
        /// </summary>
        private void InvokeModbusQueryFunctionalities(NotificationMessage notificationMessage)
        {
            try
            {
                switch (notificationMessage.Notification)
                {
                    case "Group Add":
                        if (this.ValidateAddGroup())
                        {
                            this.AddGroup();
                        }

                        break;
                    case "Group Edit":
                        if (this.ValidateEditGroup())
                        {
                            this.ResetGroupNo();
                        }

                        break;
                    case "Group Delete":
                        if (this.ValidateDeleteGroup())
                        {
                            this.DeleteGroup(false);
                            ObservableCollection<mddQueryData> queryValues = this.GenerateQueryParameter();
                            this.SendNotoficationQueryUpdate(queryValues);
                        }

                        break;
                    case "Query Add":
                        // The && operator short-circuits, so here the IO size check runs only
                        // after ValidateAddQuery passes. For PasteGroupQuery, the size check runs
                        // first.
                        if (this.ValidateAddQuery(false) && this.ValidateSizeofIOConsumptionAddandPaste(this.ModbusSettingParameter, notificationMessage))
                        {
                            this.AddQuery();
                            ObservableCollection<mddQueryData> addedQueryValues = this.GenerateQueryParameter();
                            this.SendNotoficationQueryUpdate(addedQueryValues);
                        }

                        break;
                    case "Query Delete":
                        if (this.ValidateDeleteQuery("deleted"))
                        {
                            this.DeleteQuery(this.SelectedQueryItem.GroupNo, this.SelectedQueryItem.QueryNo);
                        }

                        break;
                    case "Query Up":
                        // Moving a query up or down reuses the delete validation, passing a
                        // different verb string.
                        if (this.ValidateDeleteQuery("moved up"))
                        {
                            this.AdjustQueryUpAndDown(notificationMessage.Notification);
                        }

                        break;
                    case "Query Down":
                        if (this.ValidateDeleteQuery("moved down"))
                        {
                            this.AdjustQueryUpAndDown(notificationMessage.Notification);
                        }

                        break;
                    case "Apply Modbus Queries Changes":
                        this.ApplyChangesToMdd();
                        break;
                    case "IO Map":
                        this.LoadIoMapData();
                        break;
                    case "Save current data to file":
                        this.ExportData();
                        break;
                    case "Read exported data":
                        this.ImportData();
                        break;
                    case "CopyGroupQuery":
                        if (this.ValidateCopyData())
                        {
                            this.CopyGroupQueryData();
                        }

                        break;
                    case "PasteGroupQuery":
                        if (this.ValidateSizeofIOConsumptionAddandPaste(this.ModbusSettingParameter, notificationMessage) && this.ValidateCopyData() && this.ValidatePasteData())
                        {
                            this.PasteGroupQueryData();
                        }

                        break;
                }

                // To refresh the Grid, so that the grid row is refreshed.
                MessengerInstance.Send<string>("RefreshGrid", "RefreshGrid");
                // Both refresh messages go out after every notification, including ones that match
                // no case and ones whose validation failed.
                MessengerInstance.Send<string>("AttachGroupRowsVisibility", "AttachGroupRowsVisibility");
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Maps the current selection object to SelectedQueryItem. A ModbusQuery is used as it is.
        /// An object whose text contains Resources.IOMapGroup becomes a new ModbusQuery carrying
        /// the group number, and any other object becomes group 0, query 0. A null selection leaves
        /// SelectedQueryItem unchanged.
        /// </summary>
        private void CheckSelectedQueryObject()
        {
            try
            {
                if (this.selectedQueryObject != null)
                {
                    if (this.selectedQueryObject is ModbusQuery)
                    {
                        this.SelectedQueryItem = this.selectedQueryObject as ModbusQuery;
                    }
                    else
                    {
                        if (this.selectedQueryObject.ToString().Contains(Resources.IOMapGroup))
                        {
                            int parsedValue;
                            // The first run of digits in the text is taken as the group number.
                            // When there are no digits, or the digits are too large for an int,
                            // TryParse fails and SelectedQueryItem is left as it was.
                            if (int.TryParse(Regex.Match(this.selectedQueryObject.ToString(), @"\d+").Value, out parsedValue))
                            {
                                this.SelectedQueryItem = new ModbusQuery();
                                this.SelectedQueryItem.GroupNo = parsedValue;
                            }
                        }
                        else
                        {
                            this.SelectedQueryItem = new ModbusQuery();
                            this.SelectedQueryItem.GroupNo = 0;
                            this.SelectedQueryItem.QueryNo = 0;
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
        /// Passes the selected query number and its neighbour's number in the same group to
        /// AdjustQuery. It then sends AdjustScrollBarForQueryInGrid with {target query, group} and
        /// the direction text "Up" or "Down".
        /// </summary>
        public void AdjustQueryUpAndDown(string AdjustNotification)
        {
            try
            {
                // A selected item with no SubGroup is refused with the M010 message.
                if (this.selectedQueryItem.SubGroup != null)
                {
                    var groupNo = this.selectedQueryItem.GroupNo;
                    var queryNo = this.selectedQueryItem.QueryNo;
                    List<int> querylist = new List<int>();
                    foreach (var item in this.ModbusQueries.Where(x => x.GroupNo == groupNo))
                    {
                        if (!querylist.Contains(item.QueryNo))
                        {
                            querylist.Add(item.QueryNo);
                        }
                    }

                    // Neighbours come from the sorted, distinct query numbers in the group, so
                    // gaps are skipped: with queries {1, 2, 5}, moving 2 down targets 5.
                    querylist.Sort();
                    int count = querylist.Count();
                    int index = querylist.IndexOf(queryNo);
                    if (AdjustNotification == "Query Down")
                    {
                        // A query already in the last position gets the M015 message instead of
                        // moving.
                        if (index < count - 1)
                        {
                            int nextQueryNo = querylist[index + 1];
                            this.AdjustQuery(groupNo, queryNo, nextQueryNo);
                            MessengerInstance.Send(new NotificationMessage<int[]>(new int[] { nextQueryNo, groupNo }, "Down"), "AdjustScrollBarForQueryInGrid");
                        }
                        else if (index == count - 1)
                        {
                            this.customDialogService.ShowMessageBox(Resources.ErrorMessageContent_M015, Resources.Error, MIOMessageBoxButtons.Ok);
                        }
                    }
                    else if (AdjustNotification == "Query Up")
                    {
                        // The queryNo > 1 test also refuses to move query 1 up when a lower
                        // number, such as 0, comes before it in the list. That case and the first
                        // position both get the M016 message.
                        if (index >= 1 && queryNo > 1)
                        {
                            int previousQueryNo = querylist[index - 1];
                            this.AdjustQuery(groupNo, queryNo, previousQueryNo);
                            MessengerInstance.Send(new NotificationMessage<int[]>(new int[] { previousQueryNo, groupNo }, "Up"), "AdjustScrollBarForQueryInGrid");
                        }
                        else
                        {
                            this.customDialogService.ShowMessageBox(Resources.ErrorMessageContent_M016, Resources.Error, MIOMessageBoxButtons.Ok);
                        }
                    }
                }
                else
                {
                    this.customDialogService.ShowMessageBox(Resources.ErrorMessageContent_M010, Resources.Error, MIOMessageBoxButtons.Ok);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        #endregion Common function
    }
}
