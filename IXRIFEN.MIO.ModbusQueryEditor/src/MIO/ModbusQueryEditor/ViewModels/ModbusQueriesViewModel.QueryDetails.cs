/*
 * Builds and maintains the flat list of Modbus query parameter rows held in ModbusQueries, which
 * the editor grid shows. PopulateQueryDetails turns one query's settings into one row per entry of
 * parameterlist, giving each its editor kind, its current value and whether it can be edited.
 * DeleteGroup removes the rows of the selected group, asks for confirmation unless called from a
 * query update, then messages a new selection. DisplayOfTotalQueries broadcasts a query total, and
 * QueryDetailsWhenHeaderSelected points SelectedQueryItem at the header's row, so these methods
 * share ModbusQueries and SelectedQueryItem.
 */
using CommonServiceLocator;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using IXRIFEN.MIO.DataControl.Models.ModbusEditor;
using IXRIFEN.MIO.Infrastructure;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace IXRIFEN.MIO.ModbusQueryEditor.ViewModels
{
    public partial class ModbusQueriesViewModel : ViewModelBase
    {
        /// <summary>
        /// Appends rows for one query to ModbusQueries in parameterlist order, numbering them 1, 2,
        /// 3 and so on through IDNumber. The function code option found first is reused for the
        /// function code row, for the Quantity maximum and for enabling the byte swapping and
        /// selective mapping rows.
        /// </summary>
        public void PopulateQueryDetails(int GroupNo, int QueryNo, int AddToCyclicSelected, int SlaveDeviceSelected, string FunctionCodeSelectedID, int StartingAddress, int Quantity, int ByteSwappingIndex, int SelectiveMappingIndex, SelectiveMappingData SelectiveMappingData)
        {
            try
            {
                // FunctionCodeSelectedID must match an option Id; if none matches, selectedOption
                // is null and the next line throws, and the catch passes the exception on.
                OptionModbus selectedOption = functionCodeOptions.Where(x => x.Id == FunctionCodeSelectedID).FirstOrDefault();
                string selectedFunctionCode = selectedOption.Value;
                int paramCount = 1;
                ModbusQuery query = null;
                // Item1 becomes the row's Name, Item3 its DisplayName, and Item2 picks the editor
                // branch in the switch below.
                foreach (Tuple<string, int, string> parameter in parameterlist)
                {
                    // Every parameter gets a new row whose Rule, Options and mapping collections
                    // are created up front, so each case can fill them without null checks.
                    query = new ModbusQuery();
                    query.GroupNo = GroupNo;
                    query.QueryNo = QueryNo;
                    query.IDNumber = paramCount;
                    query.Group = string.Format(Properties.Resources.GroupNameFormat, GroupNo);
                    query.SubGroup = string.Format(Properties.Resources.QueryNameFormat, QueryNo);
                    query.EditMethod = new EditMethodModbus();
                    query.EditMethod.Rule = new RuleModbus();
                    query.EditMethod.Options = new ObservableCollection<OptionModbus>();
                    query.SelectingMappingAddress = new ObservableCollection<SelectingMapping>();
                    query.C1SubGridVisibility = false;
                    query.DisplayName = parameter.Item3;
                    query.Name = parameter.Item1;
                    // Item2 values 1 to 7 are handled; any other value leaves the row with only
                    // the shared fields set above and no editor type.
                    switch (parameter.Item2)
                    {
                        case 1: //Add to cyclic scan
                            query.EditMethod.Type = "MultiChoice";
                            // Each option is copied into a new OptionModbus tagged with this
                            // group, query and parent name, so rows of different queries do not
                            // share option objects.
                            for (int option_index = 0; option_index < cyclicScanOptions.Count; option_index++)
                            {
                                var optionitem = new OptionModbus();
                                optionitem.Id = cyclicScanOptions[option_index].Id;
                                optionitem.Value = cyclicScanOptions[option_index].Value;
                                optionitem.DisplayValue = cyclicScanOptions[option_index].DisplayValue;
                                optionitem.GroupNo = GroupNo;
                                optionitem.QueryNo = QueryNo;
                                optionitem.parentValue = "Add to cyclic scan";
                                query.EditMethod.Options.Add(optionitem);
                            }
                            query.EditMethod.ParentValue = "Add to cyclic scan";
                            query.Comment = "  Enable/disable inclusion of query in cyclic scan";
                            // The selected index is matched as a string against option Ids; if
                            // nothing matches, addCycScan is null and the next line throws.
                            OptionModbus addCycScan = cyclicScanOptions.Where(x => x.Id == AddToCyclicSelected.ToString()).FirstOrDefault();
                            query.Value = addCycScan.Value;
                            query.Id = addCycScan.Id;
                            break;
                        case 2: //SlaveDevice
                            query.EditMethod.Type = "MultiChoice";
                            for (int option_index = 0; option_index < slaveDeviceOptions.Count; option_index++)
                            {
                                var optionitem = new OptionModbus();
                                optionitem.Id = slaveDeviceOptions[option_index].Id;
                                optionitem.Value = slaveDeviceOptions[option_index].Value;
                                optionitem.DisplayValue = slaveDeviceOptions[option_index].DisplayValue;
                                optionitem.GroupNo = GroupNo;
                                optionitem.QueryNo = QueryNo;
                                optionitem.parentValue = "Slave device";
                                query.EditMethod.Options.Add(optionitem);
                            }
                            query.EditMethod.ParentValue = "Slave device";
                            query.Comment = "  Select slave device from list";
                            var SlaveDeviceOption = new OptionModbus();
                            // A value of -1 means no device is chosen, and the first option whose
                            // Id is not "0" is used instead; for Ids "0", "1" and "2" that gives
                            // "1".
                            if (SlaveDeviceSelected == -1)
                            {
                                SlaveDeviceOption = slaveDeviceOptions.Where(x => x.Id != "0").FirstOrDefault();
                            }
                            else
                            {
                                SlaveDeviceOption = slaveDeviceOptions.Where(x => x.Id == SlaveDeviceSelected.ToString()).FirstOrDefault();
                            }
                            // The null-conditional access leaves Value and Id null when no device
                            // option matched, rather than throwing as the other choice rows do.
                            query.Value = SlaveDeviceOption?.Value;
                            query.Id = SlaveDeviceOption?.Id;
                            break;
                        case 3: //FunctionCode
                            query.EditMethod.Type = "MultiChoice";
                            for (int option_index = 0; option_index < functionCodeOptions.Count; option_index++)
                            {
                                var optionitem = new OptionModbus();
                                optionitem.Id = functionCodeOptions[option_index].Id;
                                optionitem.Value = functionCodeOptions[option_index].Value;
                                optionitem.DisplayValue = functionCodeOptions[option_index].DisplayValue;
                                optionitem.GroupNo = GroupNo;
                                optionitem.QueryNo = QueryNo;
                                optionitem.parentValue = "Function code";
                                query.EditMethod.Options.Add(optionitem);
                            }
                            query.EditMethod.ParentValue = "Function code";
                            query.Comment = "  Select Modbus function code from list";
                            OptionModbus funcCode = functionCodeOptions.Where(x => x.Id == FunctionCodeSelectedID.ToString()).FirstOrDefault();
                            // Value and Id come from the option looked up at the start of the
                            // method, the same one the other cases test.
                            query.Value = selectedOption.Value;
                            query.Id = selectedOption.Id;
                            break;
                        case 4: //StartingAddress
                            // Start address is edited as a number from 0 to 65535, the full 16-bit
                            // Modbus address range.
                            query.EditMethod.Type = "Range";
                            query.EditMethod.ParentValue = "Starting address";
                            query.EditMethod.Rule.Min = 0;
                            query.EditMethod.Rule.Max = 65535;
                            query.EditMethod.Rule.GroupNo = GroupNo;
                            query.EditMethod.Rule.QueryNo = QueryNo;
                            query.EditMethod.Rule.ParentName = "Starting address";
                            query.Comment = "  Specify Modbus start address to read / write";
                            query.Value = StartingAddress.ToString();
                            query.Id = StartingAddress.ToString();
                            break;
                        case 5: //Quantity
                            query.EditMethod.Type = "Range";
                            query.EditMethod.ParentValue = "Quantity";
                            query.EditMethod.Rule.Min = 1;
                            // The upper limit depends on the selected function code's Value, so
                            // the allowed quantity changes with the function code while the
                            // minimum stays 1.
                            query.EditMethod.Rule.Max = GetMaxQuantityForQuery(selectedOption.Value);
                            query.EditMethod.Rule.GroupNo = GroupNo;
                            query.EditMethod.Rule.QueryNo = QueryNo;
                            query.EditMethod.Rule.ParentName = "Quantity";
                            query.Comment = "  Specify number of elements to read /write";
                            query.Value = Quantity.ToString();
                            query.Id = Quantity.ToString();
                            break;
                        case 6: //Byte Swapping
                            query.EditMethod.Type = "MultiChoice";
                            for (int option_index = 0; option_index < byteSwappingOptions.Count; option_index++)
                            {
                                var optionitem = new OptionModbus();
                                optionitem.Id = byteSwappingOptions[option_index].Id;
                                optionitem.Value = byteSwappingOptions[option_index].Value;
                                optionitem.DisplayValue = byteSwappingOptions[option_index].DisplayValue;
                                optionitem.GroupNo = GroupNo;
                                optionitem.QueryNo = QueryNo;
                                optionitem.parentValue = "Byte swapping";
                                query.EditMethod.Options.Add(optionitem);
                            }
                            query.EditMethod.ParentValue = "Byte swapping";
                            query.Comment = "  Enable: Byte swapping enabled. Disable: Byte swapping disabled";
                            // As with the cyclic scan row, an index with no matching option Id
                            // makes byteSwapping null and the next line throws.
                            OptionModbus byteSwapping = byteSwappingOptions.Where(x => x.Id == ByteSwappingIndex.ToString()).FirstOrDefault();
                            query.Value = byteSwapping.Value;
                            query.Id = byteSwapping.Id;
                            // Byte swapping is editable only for the four register function codes;
                            // the test compares the option's Value text exactly, so any other
                            // wording disables the row.
                            query.IsEnabled = (selectedFunctionCode == "Read Holding Registers (FC03)" || selectedFunctionCode == "Read Input Registers (FC04)"
                                || selectedFunctionCode == "Write Single Register (FC06)" || selectedFunctionCode == "Write Multiple Registers (FC16)");
                            break;
                        case 7: //Selective Mapping
                            query.EditMethod.Type = "MultiChoice";
                            for (int option_index = 0; option_index < MappingOptions.Count; option_index++)
                            {
                                var optionitem = new OptionModbus();
                                optionitem.Id = MappingOptions[option_index].Id;
                                optionitem.Value = MappingOptions[option_index].Value;
                                optionitem.DisplayValue = MappingOptions[option_index].DisplayValue;
                                optionitem.GroupNo = GroupNo;
                                optionitem.QueryNo = QueryNo;
                                optionitem.parentValue = "Selective mapping";
                                query.EditMethod.Options.Add(optionitem);
                            }
                            query.EditMethod.ParentValue = "Selective mapping";
                            query.Comment = "  Yes: Selective mapping enabled. No: Selective mapping disabled";
                            OptionModbus mappingsel = MappingOptions.Where(x => x.Id == SelectiveMappingIndex.ToString()).FirstOrDefault();
                            query.Value = mappingsel.Value;
                            query.Id = mappingsel.Id;
                            // An option Id of "1" turns on the sub-grid that lists mapped
                            // addresses; any other Id hides it.
                            query.C1SubGridVisibility = (query.Id == "1") ? true : false;
                            // Selective mapping is editable only for the two register read codes,
                            // FC03 and FC04.
                            query.IsEnabled = (selectedFunctionCode == "Read Holding Registers (FC03)" || selectedFunctionCode == "Read Input Registers (FC04)");
                            bool gridVisibility = (query.Id == "1") ? true : false;
                            // The mapping address list is rebuilt from the quantity, start address
                            // and passed mapping data, together with the same visibility flag as
                            // the sub-grid.
                            query.SelectingMappingAddress = ResetSelectiveMapping(Quantity, StartingAddress, SelectiveMappingData, gridVisibility, GroupNo, QueryNo);
                            break;
                    }

                    // Before the first real row of query 1 is added, the group's placeholder row
                    // with QueryNo 0 is removed; SingleOrDefault throws if the group has more than
                    // one such row, and when it has none, Remove gets null and removes nothing.
                    if (QueryNo == 1 && parameter.Item1 == "Add to cyclic scan")
                    {
                        ModbusQueries.Remove(ModbusQueries.Where(x => x.GroupNo == GroupNo && x.QueryNo == 0).SingleOrDefault());
                    }
                    ModbusQueries.Add(query);
                    paramCount++;
                }
                // Called once, after all of this query's rows are in ModbusQueries.
                ResetFunCode(SlaveDeviceSelected.ToString(), GroupNo, QueryNo, false, false);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Sums, for each group from 1 up to the highest group with a real query, that group's
        /// highest QueryNo. For group 1 with queries 1, 2, 3 and group 2 with query 1, the total is
        /// 3 + 1 = 4; a group holding only QueryNo 0 rows adds 0.
        /// </summary>
        private void DisplayOfTotalQueries()
        {
            try
            {
                var QueryCount = 0;
                // Max on an empty sequence throws, so when there are no rows with QueryNo above 0
                // the loop is skipped and 0 is sent.
                if (ModbusQueries.Where(x => x.QueryNo > 0).Count() > 0)
                {
                    int MaxGroupNo = ModbusQueries.Where(x => x.QueryNo > 0).Select(x => x.GroupNo).Distinct().
                       Max();
                    for (int GroupNo = 1; GroupNo <= MaxGroupNo; GroupNo++)
                    {
                        if (ModbusQueries.Where(x => x.GroupNo == GroupNo).Count() > 0)
                        {
                            int max = ModbusQueries.Where(x => x.GroupNo == GroupNo).Select(x => x.QueryNo).Distinct().ToList().
                            Max();
                            QueryCount = QueryCount + max;
                        }
                    }
                }
                // The same string is used as the message text and as the messenger token, so only
                // recipients registered with that token receive it.
                MessengerInstance.Send(new NotificationMessage<int>(QueryCount,
                                   "UpdateTotalQueriesDisplay"), "UpdateTotalQueriesDisplay");
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Sets SelectedQueryItem to the first row whose group and query match the notification's
        /// content, or to null when none does.
        /// </summary>
        public void QueryDetailsWhenHeaderSelected(NotificationMessage<ModbusQuery> query)
        {
            try
            {
                SelectedQueryItem = new ModbusQuery();
                SelectedQueryItem = ModbusQueries.Where(x => x.GroupNo == query.Content.GroupNo && x.QueryNo == query.Content.QueryNo).FirstOrDefault();
            }
            catch (Exception)
            {
                throw;
            }
        }

        public void DeleteGroup(bool isFromUpdateQuery)
        {
            try
            {
                // Only key fields (Name, GroupNo, QueryNo) are copied into a separate list, so
                // rows can later be removed from ModbusQueries without changing the sequence being
                // enumerated, which would throw.
                List<ModbusQuery> groupRowKeys = new List<ModbusQuery>();
                foreach (ModbusQuery TempQuery in ModbusQueries.Where(x => x.GroupNo == SelectedQueryItem.GroupNo))
                {
                    var rowKey = new ModbusQuery();
                    rowKey.Name = TempQuery.Name;
                    rowKey.GroupNo = TempQuery.GroupNo;
                    rowKey.QueryNo = TempQuery.QueryNo;
                    groupRowKeys.Add(rowKey);
                }

                if (groupRowKeys.Count > 0)
                {
                    // A user-started delete proceeds only when the group has a single row; with
                    // more rows a warning is shown and the method returns without removing
                    // anything or updating the total.
                    if (!isFromUpdateQuery && groupRowKeys.Count > 1)
                    {
                        customDialogService.ShowMessageBox(Properties.Resources.ErrorMessageContent_CannotDeleteGroup,
                                           Properties.Resources.Warning, MIOMessageBoxButtons.Ok);
                        return;
                    }
                    MessageBoxResult msgBoxResult = MessageBoxResult.No;

                    if (!isFromUpdateQuery)
                    {
                        // The dialog returns a nullable bool, and only an explicit true counts as
                        // Yes; false or null keeps msgBoxResult at No, so nothing is removed.
                        var result = customDialogService.ShowMessageBox(Properties.Resources.TextDeleteGroup + "" + SelectedQueryItem.GroupNo.ToString(), Properties.Resources.Warning,
                              MIOMessageBoxButtons.YesNo);

                        if (result.HasValue && result.Value)
                        {
                            msgBoxResult = MessageBoxResult.Yes;
                        }
                    }
                    else
                    {
                        msgBoxResult = MessageBoxResult.Yes;
                    }
                    if (msgBoxResult == MessageBoxResult.Yes)
                    {
                        // Each key removes the first row matching all three fields, so rows
                        // sharing the same key are removed one per matching key.
                        foreach (ModbusQuery TempQuery in groupRowKeys)
                        {
                            if (ModbusQueries.Where(i => i.GroupNo == TempQuery.GroupNo && i.QueryNo == TempQuery.QueryNo
                                 && i.Name == TempQuery.Name).FirstOrDefault() != null)
                            {
                                if (ModbusQueries.Any(i => i.GroupNo == TempQuery.GroupNo && i.QueryNo == TempQuery.QueryNo
                                 && i.Name == TempQuery.Name))
                                {
                                    ModbusQueries.Remove(ModbusQueries.Where(i => i.GroupNo == TempQuery.GroupNo
                                      && i.QueryNo == TempQuery.QueryNo && i.Name == TempQuery.Name).FirstOrDefault());

                                }
                            }
                        }
                    }
                }

                var selectionSent = false;
                // SelectedQueryItem still refers to the removed row, and its GroupNo is the
                // starting point for choosing the next selection.
                var GroupNo = SelectedQueryItem.GroupNo;
                if (!isFromUpdateQuery)
                {
                    int maxGroupNo = 1;
                    maxGroupNo = ModbusQueries.Count > 0 ? ModbusQueries.Max(x => x.GroupNo) : 1;
                    // Checks the group numbers just above the deleted one, one at a time, and
                    // selects the first row of the first group that has rows. Deleting group 2
                    // with groups 1 and 3 left selects group 3. The do-while always checks the
                    // group directly above at least once.
                    do
                    {
                        if (ModbusQueries.Where(x => x.GroupNo == GroupNo + 1).Count() > 0 && !selectionSent)
                        {
                            var NextGroup = ModbusQueries.Where(x => x.GroupNo == GroupNo + 1).FirstOrDefault();
                            MessengerInstance.Send(new NotificationMessage<ModbusQuery>(NextGroup, "Change Modbus Selection"), "Change Modbus Selection");
                            selectionSent = true;
                            break;
                        }
                        GroupNo++;
                    } while (GroupNo < maxGroupNo);

                    // If no later group was found, for example after deleting group 3 when groups
                    // 1 and 2 remain, the first row of the highest remaining group, here group 2,
                    // is selected.
                    if (!selectionSent && ModbusQueries.Count() > 0)
                    {
                        int MaxGroupNo = ModbusQueries.Where(x => x.GroupNo > 0).Select(x => x.GroupNo).Distinct().
                           Max();
                        var DefaultGroup = ModbusQueries.Where(x => x.GroupNo == MaxGroupNo).FirstOrDefault();
                        MessengerInstance.Send(new NotificationMessage<ModbusQuery>(DefaultGroup, "Change Modbus Selection"), "Change Modbus Selection");
                        selectionSent = true;
                    }
                }
                // Reached after a confirmed delete, a declined one, an update-driven delete or an
                // empty group; it refreshes the total on each of these paths.
                DisplayOfTotalQueries();
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
