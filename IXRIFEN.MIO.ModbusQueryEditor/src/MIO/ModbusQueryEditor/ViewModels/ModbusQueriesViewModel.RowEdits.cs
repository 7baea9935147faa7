/*
 * Keeps the option lists and per-row values behind a grid of Modbus query parameters, where each
 * query is a set of ModbusQuery rows that share a GroupNo and QueryNo and differ by Name.
 * SetDefaultParameter fills the fixed option collections. The slave-device handlers rebuild the
 * Broadcast-first device lists from a notification message and copy them into each row's editor.
 * RowDataChanged receives the OptionModbus a user picked and finds its row through GroupNo,
 * QueryNo and parentValue. It then calls the Reset helpers to return dependent rows of the same
 * query to defaults, and most accepted changes end by passing GenerateQueryParameter's result to
 * SendNotoficationQueryUpdate. The checkForChange field carries state between calls, so a refused
 * function-code change alters how the next one is handled.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using IXRIFEN.MIO.DataControl.Models.ModbusEditor;
using IXRIFEN.MIO.Infrastructure;
using IXRIFEN.MIO.ModbusQueryEditor.Properties;
using IXRIFEN.MIO.ModbusQueryEditor.Services;
using System.Text.RegularExpressions;

namespace IXRIFEN.MIO.ModbusQueryEditor.ViewModels
{
    /// <summary>
    /// ModbusQueriesViewModel
    /// </summary>
    public partial class ModbusQueriesViewModel : ViewModelBase
    {
        #region Methods

        /// <summary>
        /// Setting Default value for Option View Models
        /// </summary>
        public void SetDefaultParameter()
        {
            // Each method here wraps its body in a try whose catch only rethrows, which keeps the
            // original stack, so exceptions reach the caller unchanged.
            try
            {
                // Add cyclic scan
                parameterlist.Add(new Tuple<string, int, string>("Add to cyclic scan", 1, Resources.QueryParameterCyclicScan));
                // The first tuple item repeats the row names that the methods below compare with
                // ModbusQuery.Name, such as "Function code". These calls append, so another call
                // adds seven more entries, while the option collections below are replaced rather
                // than extended.
                parameterlist.Add(new Tuple<string, int, string>("Slave device", 2, Resources.QueryParameterSlaveDevice));
                parameterlist.Add(new Tuple<string, int, string>("Function code", 3, Resources.QueryParameterFunCode));
                parameterlist.Add(new Tuple<string, int, string>("Starting address", 4, Resources.QueryParameterStartingAddress));
                parameterlist.Add(new Tuple<string, int, string>("Quantity", 5, Resources.QueryParameterQuantity));
                parameterlist.Add(new Tuple<string, int, string>("Byte swapping", 6, Resources.QueryParameterByteSwapping));
                parameterlist.Add(new Tuple<string, int, string>("Selective mapping", 7, Resources.QueryParameterMapping));
                cyclicScanOptions = new ObservableCollection<OptionModbus>
                {
                    new OptionModbus() { Id = "1", Value = "Yes", parentValue = "Add to cyclic scan", DisplayValue = Resources.Yes },
                    new OptionModbus() { Id = "2", Value = "No", parentValue = "Add to cyclic scan", DisplayValue = Resources.No }
                };

                // Each Id equals the function code number. RowDataChanged's read and write Id
                // lists depend on this, and so does the number it parses from a Value such as
                // "(FC06)".
                functionCodeOptions = new ObservableCollection<OptionModbus>
                {
                    new OptionModbus() { Id = "1", Value = "Read Coils (FC01)", parentValue = "Function code", DisplayValue = Resources.FC01 },
                    new OptionModbus() { Id = "2", Value = "Read Discrete Inputs (FC02)", parentValue = "Function code", DisplayValue = Resources.FC02 },
                    new OptionModbus() { Id = "3", Value = "Read Holding Registers (FC03)", parentValue = "Function code", DisplayValue = Resources.FC03 },
                    new OptionModbus() { Id = "4", Value = "Read Input Registers (FC04)", parentValue = "Function code", DisplayValue = Resources.FC04 },
                    new OptionModbus() { Id = "5", Value = "Write Single Coil (FC05)", parentValue = "Function code", DisplayValue = Resources.FC05 },
                    new OptionModbus() { Id = "6", Value = "Write Single Register (FC06)", parentValue = "Function code", DisplayValue = Resources.FC06 },
                    new OptionModbus() { Id = "15", Value = "Write Multiple Coils (FC15)", parentValue = "Function code", DisplayValue = Resources.FC15 },
                    new OptionModbus() { Id = "16", Value = "Write Multiple Registers (FC16)", parentValue = "Function code", DisplayValue = Resources.FC16 }
                };

                // Yes has Id "1". RowDataChanged shows the mapping sub-grid only when a Selective
                // mapping row's Id is "1", and ResetMapping writes "No" with Id "2".
                MappingOptions = new ObservableCollection<OptionModbus>
                {
                    new OptionModbus() { Id = "1", Value = "Yes", parentValue = "Selective mapping", DisplayValue = Resources.Yes },
                    new OptionModbus() { Id = "2", Value = "No", parentValue = "Selective mapping", DisplayValue = Resources.No }
                };

                // Unlike the Yes/No lists, byte swapping uses Id "0" for Disable and "1" for
                // Enable.
                byteSwappingOptions = new ObservableCollection<OptionModbus>
                {
                    new OptionModbus() { Id = "0", Value = "Disable", parentValue = "Byte swapping", DisplayValue = Resources.Disable },
                    new OptionModbus() { Id = "1", Value = "Enable", parentValue = "Byte swapping", DisplayValue = Resources.Enable }
                };
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Load Slave Device Options
        /// </summary>
        /// <param name="slaveDeviceList">Slave Devices</param>
        private void LoadSlaveDevicesOptions(NotificationMessage<ObservableCollection<SlaveDevice>> slaveDeviceList)
        {
            try
            {
                // During an import the existing query rows are kept; otherwise a new device list
                // starts from an empty query grid.
                if (!checkForImportStatus)
                {
                    ModbusQueries.Clear();
                }

                // Broadcast always goes first, with station 0 and option Id "0". ResetFunCode
                // tests for that Id to limit a row to write function codes.
                SlaveDevices.Clear();
                SlaveDevices.Add(new ImportSlaveDevices() { StationName = "Broadcast", StationID = 0, Number = 0, DisplayStationName = Resources.Broadcast });
                slaveDeviceOptions.Clear();
                slaveDeviceOptions.Add(new OptionModbus() { Id = "0", Value = "Broadcast", parentValue = "Slave device", DisplayValue = Resources.Broadcast });
                // The raw list is kept for RowDataChanged, which looks up a station's ID by name
                // when it reverts a Broadcast selection.
                SlaveDevicelist = slaveDeviceList.Content;
                foreach (var item in slaveDeviceList.Content)
                {
                    // The option Id is the station ID as text and Value is the station name;
                    // ModbusQuery rows store the name in Value and this Id in Id.
                    var deviceOption = new OptionModbus
                    {
                        Id = item.StationID.ToString(),
                        Value = item.StationName,
                        parentValue = "Slave device",
                        DisplayValue = item.DisplayStationName
                    };
                    slaveDeviceOptions.Add(deviceOption);

                    // A parallel list built from the same devices, also led by Broadcast with
                    // StationID 0.
                    ImportSlaveDevices slaveDevice = new ImportSlaveDevices
                    {
                        StationName = item.StationName,
                        StationID = item.StationID,
                        Number = item.Number,
                        DisplayStationName = item.DisplayStationName
                    };
                    SlaveDevices.Add(slaveDevice);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Update Slave Devices Options
        /// </summary>
        /// <param name="slaveDeviceList">Slave Devices</param>
        public void UpdateSlaveDevicesOptions(NotificationMessage<ObservableCollection<SlaveDevice>> slaveDeviceList)
        {
            try
            {
                // Builds the same Broadcast-first lists as LoadSlaveDevicesOptions but never
                // clears ModbusQueries, so the existing rows are matched again to the new devices
                // below.
                SlaveDevices.Clear();
                SlaveDevices.Add(new ImportSlaveDevices() { StationName = "Broadcast", StationID = 0, Number = 0, DisplayStationName = Resources.Broadcast });

                slaveDeviceOptions.Clear();
                slaveDeviceOptions.Add(new OptionModbus() { Id = "0", Value = "Broadcast", parentValue = "Slave device", DisplayValue = Resources.Broadcast });
                SlaveDevicelist = slaveDeviceList.Content;
                foreach (var item in slaveDeviceList.Content)
                {
                    var deviceOption = new OptionModbus
                    {
                        Id = item.StationID.ToString(),
                        Value = item.StationName,
                        parentValue = "Slave device",
                        DisplayValue = item.DisplayStationName
                    };
                    slaveDeviceOptions.Add(deviceOption);

                    ImportSlaveDevices slaveDevice = new ImportSlaveDevices
                    {
                        StationName = item.StationName,
                        StationID = item.StationID,
                        Number = item.Number,
                        DisplayStationName = item.DisplayStationName
                    };
                    SlaveDevices.Add(slaveDevice);
                }

                bool updated = false;
                foreach (var mod in ModbusQueries)
                {
                    // Each Slave device row is matched by station name, not by ID, so a device
                    // whose ID changed keeps its selection. For example, a row holding a station
                    // with Id "3" becomes Id "5" if that name now carries StationID 5.
                    if (mod.Name == "Slave device")
                    {
                        // A scratch ModbusQuery holds the resolved Value and Id, so they are
                        // written back to the row only after its option list has been rebuilt.
                        ModbusQuery modbusQuery = new ModbusQuery();
                        modbusQuery.Value = mod.Value;
                        var selectedDeviceOption = slaveDeviceOptions.Where(x => x.Value == mod.Value).FirstOrDefault();
                        if (selectedDeviceOption != null)
                        {
                            modbusQuery.Id = selectedDeviceOption.Id;
                        }
                        else
                        {
                            // If no option carries the row's name, the old Id is kept.
                            modbusQuery.Id = mod.Id;
                        }

                        // updated is set when the matched Id differs. It is also set when no
                        // option matched, since the null Id then differs from a non-null row Id.
                        if (selectedDeviceOption?.Id != mod.Id)
                        {
                            updated = true;
                        }

                        // Each row gets its own copies stamped with its GroupNo and QueryNo,
                        // because RowDataChanged finds the edited row from those fields of the
                        // picked option.
                        mod.EditMethod.Options = new ObservableCollection<OptionModbus>();
                        foreach (var option in slaveDeviceOptions)
                        {
                            OptionModbus deviceOption = new OptionModbus();
                            deviceOption.Id = option.Id;
                            deviceOption.Value = option.Value;
                            deviceOption.DisplayValue = option.DisplayValue;
                            deviceOption.GroupNo = mod.GroupNo;
                            deviceOption.QueryNo = mod.QueryNo;
                            deviceOption.parentValue = "Slave device";
                            mod.EditMethod.Options.Add(deviceOption);
                        }

                        mod.Value = modbusQuery.Value;
                        mod.Id = modbusQuery.Id;
                    }
                }

                // The query notification goes out once for the whole pass, and only if some row's
                // Id changed.
                if (updated)
                {
                    var queryList = this.GenerateQueryParameter();
                    this.SendNotoficationQueryUpdate(queryList);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Row Data Changed
        /// </summary>
        /// <param name="changedRowData">Row Data</param>
        private void RowDataChanged(NotificationMessage<object> changedRowData)
        {
            try
            {
                // These Ids follow functionCodeOptions, where the Id is the function code number:
                // 1–4 are reads and 5, 6, 15 and 16 are writes.
                List<string> readFunctionCodeIds = new List<string>() { "1", "2", "3", "4" };
                List<string> writeFunctionCodeIds = new List<string>() { "5", "6", "15", "16" };
                // The content is the option the user picked in some row's editor.
                var args = (OptionModbus)changedRowData.Content;
                if (args == null || this.ModbusQueries.Count <= 0) return;

                // The picked option names its row: the same query (GroupNo, QueryNo) and a row
                // Name equal to the option's parentValue.
                var item = this.ModbusQueries.ToList().Where(x => x.GroupNo == args.GroupNo && x.QueryNo == args.QueryNo && x.Name == args.parentValue).First();
                string previousSelectedRowValue = item.Value;
                // The function code number is parsed from the old Value. Splitting "Write Single
                // Register (FC06)" on runs of non-digits gives "", "06" and "", so element 1 is
                // "06", and trimming zeros leaves "6", which is in the write list. A Value such as
                // "Broadcast" yields "".
                string previousSelectedRowId = Regex.Split(previousSelectedRowValue, @"\D+")[1].TrimStart(new Char[] { '0' });
                if (item != null)
                {
                    // The new selection is written first; the branches below may revert it or
                    // adjust other rows of the same query.
                    item.Id = args.Id;
                    item.Value = args.Value;

                    if (item.Name == "Function code")
                    {
                        // A switch between the read group and the write group is refused when
                        // ValidateQuantity(false) fails. Id goes back to the number parsed from
                        // the previous Value and checkForChange is cleared. A change within one
                        // group never calls ValidateQuantity here.
                        if (readFunctionCodeIds.Contains(((OptionModbus)changedRowData.Content).Id) && writeFunctionCodeIds.Contains(previousSelectedRowId) && !ValidateQuantity(false))
                        {
                            checkForChange = false;
                            item.Id = Regex.Split(previousSelectedRowValue, @"\D+")[1].TrimStart(new Char[] { '0' });
                        }
                        else if (writeFunctionCodeIds.Contains(((OptionModbus)changedRowData.Content).Id) && readFunctionCodeIds.Contains(previousSelectedRowId) && !ValidateQuantity(false))
                        {
                            checkForChange = false;
                            item.Id = Regex.Split(previousSelectedRowValue, @"\D+")[1].TrimStart(new Char[] { '0' });
                        }
                        else if (!checkForChange)
                        {
                            checkForChange = true;
                            var queryList = this.GenerateQueryParameter();
                            this.SendNotoficationQueryUpdate(queryList);
                        }
                        else
                        {
                            // A normal change resets the dependent rows to the new code's
                            // defaults. For example, FC03 gives Quantity 1 with range 1–125,
                            // Starting address 0 with range 0–65535, and Selective mapping "No"
                            // but enabled.
                            ResetQuantity(item.Value, item.GroupNo, item.QueryNo);
                            ResetStartingAddress(item.GroupNo, item.QueryNo);
                            ResetMapping(item.Value, item.GroupNo, item.QueryNo);
                            ResetByteSwapping(item.Value, item.GroupNo, item.QueryNo);
                            var queryList = this.GenerateQueryParameter();
                            this.SendNotoficationQueryUpdate(queryList);
                        }
                    }
                    else if (item.Name == "Add to cyclic scan")
                    {
                        // Cyclic scan and byte swapping rows affect no other row, so a change to
                        // them only republishes the query.
                        var queryList = this.GenerateQueryParameter();
                        this.SendNotoficationQueryUpdate(queryList);
                    }
                    else if (item.Name == "Byte swapping")
                    {
                        var queryList = this.GenerateQueryParameter();
                        this.SendNotoficationQueryUpdate(queryList);
                    }
                    else if (item.Name == "Slave device")
                    {
                        string functionCode = string.Empty;
                        // The Value of this query's Function code row decides whether a move to
                        // Broadcast needs a new code.
                        functionCode = this.ModbusQueries.Where(x => x.GroupNo == args.GroupNo && x.QueryNo == args.QueryNo && x.Name == "Function code").FirstOrDefault().Value;
                        // A previous value containing "Station" always leads to a republish, but
                        // codes are adjusted only when the new value is Broadcast. A previous name
                        // without "Station" that is not "Broadcast" republishes nothing.
                        if (previousSelectedRowValue.Contains("Station"))
                        {
                            if (item.Value.Equals("Broadcast"))
                            {
                                // Broadcast was chosen while the query uses a read code, so the
                                // code must become a write code.
                                if (functionCode != "Write Single Coil (FC05)" && functionCode != "Write Single Register (FC06)" && functionCode != "Write Multiple Coils (FC15)" && functionCode != "Write Multiple Registers (FC16)")
                                {
                                    bool isValid = ValidateQuantity(true);
                                    if (isValid)
                                    {
                                        // When the quantity is valid but totalQuantityforWriteData
                                        // equals writeModbusSettingData, the user gets message
                                        // M013. The row then returns to the previous station,
                                        // whose Id is found by name in SlaveDevicelist.
                                        if ((totalQuantityforWriteData - writeModbusSettingData) == 0)
                                        {
                                            this.customDialogService.ShowMessageBox(Resources.ErrorMessageContent_M013, Resources.Error, MIOMessageBoxButtons.OK);
                                            item.Id = SlaveDevicelist.Where(s => s.StationName.Equals(previousSelectedRowValue)).FirstOrDefault().StationID.ToString();
                                            item.Value = previousSelectedRowValue;
                                        }
                                        else
                                        {
                                            // args.Id is "0" here, so ResetFunCode keeps only
                                            // write codes and selects FC06 (Id "6"). The new code
                                            // is read back before the dependent rows are reset for
                                            // it, so Quantity, for example, gets the range 1–1.
                                            ResetFunCode(args.Id, args.GroupNo, args.QueryNo, true);
                                            functionCode = this.ModbusQueries.Where(x => x.GroupNo == args.GroupNo && x.QueryNo == args.QueryNo && x.Name == "Function code").FirstOrDefault().Value;
                                            ResetQuantity(functionCode, args.GroupNo, args.QueryNo);
                                            ResetMapping(functionCode, args.GroupNo, args.QueryNo);
                                            ResetByteSwapping(functionCode, args.GroupNo, args.QueryNo);
                                        }
                                    }
                                }
                                else
                                {
                                    // The query already uses a write code, so only the option list
                                    // is narrowed to write codes and Id is resolved again from the
                                    // unchanged Value.
                                    ResetFunCode(args.Id, args.GroupNo, args.QueryNo, false, true);
                                }
                            }

                            var queryList = this.GenerateQueryParameter();
                            this.SendNotoficationQueryUpdate(queryList);
                        }

                        if (previousSelectedRowValue.Equals("Broadcast"))
                        {
                            // A return from Broadcast to a station restores the full code list
                            // without changing the selected code.
                            if (item.Value.Contains("Station"))
                            {
                                ResetFunCode(args.Id, args.GroupNo, args.QueryNo, false, true);
                            }

                            var queryList = this.GenerateQueryParameter();
                            this.SendNotoficationQueryUpdate(queryList);
                        }
                    }
                    else if (item.Name == "Selective mapping")
                    {
                        // Id "1" (Yes) shows the sub-grid and enables each address. Any other Id
                        // hides the sub-grid, makes each address unselectable and marks it
                        // selected.
                        foreach (var query in this.modbusQueries.Where(x => x.GroupNo == args.GroupNo && x.QueryNo == args.QueryNo && x.Name == "Selective mapping"))
                        {
                            query.C1SubGridVisibility = query.Id == "1" ? true : false;
                            foreach (SelectingMapping address in query.SelectingMappingAddress)
                            {
                                address.IsEnabled = query.Id == "1" ? true : false;
                                if (!address.IsEnabled)
                                {
                                    address.IsSelectable = false;
                                    address.IsSelected = true;
                                }
                                else
                                {
                                    address.IsSelectable = true;
                                }
                            }
                        }

                        var queryList = this.GenerateQueryParameter();
                        this.SendNotoficationQueryUpdate(queryList);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Reset Quantity Property
        /// </summary>
        /// <param name="functionCode">Function code</param>
        /// <param name="groupNo">No. of Device</param>
        /// <param name="queryNo">No. of Row</param>
        private void ResetQuantity(string functionCode, int groupNo, int queryNo)
        {
            try
            {
                // A new rule object replaces the old one, with a range from 1 to the code's limit,
                // and Value and Id are reset to the minimum "1".
                RuleModbus rule = new RuleModbus()
                {
                    GroupNo = groupNo,
                    QueryNo = queryNo,
                    ParentName = "Quantity",
                    Min = 1,
                    Max = GetMaxQuantityForQuery(functionCode),
                };

                foreach (var item in ModbusQueries.Where(x => x.GroupNo == groupNo && x.QueryNo == queryNo && x.Name == "Quantity"))
                {
                    item.EditMethod.Type = "Range";
                    item.EditMethod.Rule = rule;
                    item.Value = "1";
                    item.Id = "1";
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Get Max Quantity for Query
        /// </summary>
        /// <param name="functionCode">Function code</param>
        /// <returns>Max Quantity</returns>
        private int GetMaxQuantityForQuery(string functionCode)
        {
            try
            {
                // A code not listed below, including an empty or unknown string, keeps the default
                // of 1.
                int maxQuantity = 1;
                // For example, "Read Holding Registers (FC03)" returns 125, "Write Multiple Coils
                // (FC15)" returns 1968 and "Write Single Coil (FC05)" returns 1.
                if (functionCode == "Read Coils (FC01)" || functionCode == "Read Discrete Inputs (FC02)")
                {
                    maxQuantity = 2000;
                }
                else if (functionCode == "Write Multiple Coils (FC15)")
                {
                    maxQuantity = 1968;
                }
                else if (functionCode == "Read Holding Registers (FC03)" || functionCode == "Read Input Registers (FC04)")
                {
                    maxQuantity = 125;
                }
                else if (functionCode == "Write Single Coil (FC05)" || functionCode == "Write Single Register (FC06)")
                {
                    maxQuantity = 1;
                }
                else if (functionCode == "Write Multiple Registers (FC16)")
                {
                    maxQuantity = 123;
                }

                return maxQuantity;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Reset Starting Address Property
        /// </summary>
        /// <param name="groupNo">No. of Device</param>
        /// <param name="queryNo">No. of Row</param>
        private void ResetStartingAddress(int groupNo, int queryNo)
        {
            try
            {
                // Value and Id go back to "0", and the existing rule's bounds are set to 0–65535
                // rather than the rule being replaced.
                foreach (var item in this.modbusQueries.Where(x => x.GroupNo == groupNo && x.QueryNo == queryNo && x.Name == "Starting address").ToList())
                {
                    item.Value = "0";
                    item.Id = "0";
                    item.EditMethod.Rule.Min = 0;
                    item.EditMethod.Rule.Max = 65535;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// ResetFunCode
        /// </summary>
        /// <param name="slaveDevice">Slave Device</param>
        /// <param name="groupNo">No. of Device</param>
        /// <param name="queryNo">No. of Row</param>
        /// <param name="isUpdateFunCodeValue">bool isUpdateFunCodeValue</param>
        /// <param name="defValue">bool defValue</param>
        private void ResetFunCode(string slaveDevice, int groupNo, int queryNo, bool isUpdateFunCodeValue, bool defValue = false)
        {
            try
            {
                // This query's Function code rows each get a fresh option list below, so any
                // earlier options, including a narrowed list, are discarded.
                List<ModbusQuery> functionCodeRows = this.modbusQueries.Where(x => x.GroupNo == groupNo && x.QueryNo == queryNo && x.Name == "Function code").ToList();
                List<OptionModbus> functionCodeOptionsList = this.functionCodeOptions.Where(x => x.Value != "Read Coils (FC01)" || x.Value != "Read Discrete Inputs (FC02)" || x.Value != "Read Holding Registers (FC03)" || x.Value != "Read Input Registers (FC04)").ToList();
                foreach (var updatedvalue in functionCodeRows)
                {
                    updatedvalue.EditMethod.Options = new ObservableCollection<OptionModbus>();
                    foreach (var option in functionCodeOptionsList)
                    {
                        OptionModbus optionModbus = new OptionModbus();
                        optionModbus.Id = option.Id;
                        optionModbus.Value = option.Value;
                        optionModbus.DisplayValue = option.DisplayValue;
                        optionModbus.GroupNo = groupNo;
                        optionModbus.QueryNo = queryNo;
                        optionModbus.parentValue = "Function code";
                        // slaveDevice is the selected device option Id, and "0" means Broadcast.
                        // For Broadcast the four read codes FC01–FC04 are left out, so only FC05,
                        // FC06, FC15 and FC16 are offered.
                        if (slaveDevice == "0")
                        {
                            if (option.Value != "Read Coils (FC01)" && option.Value != "Read Discrete Inputs (FC02)" && option.Value != "Read Holding Registers (FC03)" && option.Value != "Read Input Registers (FC04)")
                            {
                                updatedvalue.EditMethod.Options.Add(optionModbus);
                            }
                        }
                        else
                        {
                            updatedvalue.EditMethod.Options.Add(optionModbus);
                        }
                    }

                    updatedvalue.EditMethod.ParentValue = "Function code";
                    // With isUpdateFunCodeValue the selection is forced: FC06 for Broadcast and
                    // FC03 for a station.
                    if (isUpdateFunCodeValue)
                    {
                        if (slaveDevice == "0")
                        {
                            updatedvalue.Value = "Write Single Register (FC06)";
                            updatedvalue.Id = "6";
                        }
                        else
                        {
                            updatedvalue.Value = "Read Holding Registers (FC03)";
                            updatedvalue.Id = "3";
                        }
                    }

                    // With defValue the Value stays as it is, and Id is looked up by that Value in
                    // the option list just built.
                    if (defValue)
                    {
                        updatedvalue.Value = updatedvalue.Value;
                        updatedvalue.Id = updatedvalue.EditMethod.Options.Where(v => v.Value == updatedvalue.Value).FirstOrDefault().Id;
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// ResetMapping
        /// </summary>
        /// <param name="funCode">Function Code</param>
        /// <param name="groupNo">No. of Device</param>
        /// <param name="queryNo">No. of Row</param>
        private void ResetMapping(string funCode, int groupNo, int queryNo)
        {
            try
            {
                foreach (var updatedvalue in this.modbusQueries.Where(x => x.GroupNo == groupNo && x.QueryNo == queryNo && x.Name == "Selective mapping"))
                {
                    // When ResetSelectiveMapping(1, 0, false, ...) returns a list, it replaces the
                    // row's addresses; otherwise the old list stays.
                    var selectingMapping = ResetSelectiveMapping(1, 0, false, funCode, groupNo, queryNo);
                    if (selectingMapping != null)
                    {
                        updatedvalue.SelectingMappingAddress = selectingMapping;
                    }

                    // The row is always reset to "No" (Id "2"), so C1SubGridVisibility ends false.
                    // The row stays enabled only for FC03 or FC04; FC06, for example, disables it.
                    updatedvalue.Value = "No";
                    updatedvalue.Id = "2";

                    if (funCode == "Read Holding Registers (FC03)" || funCode == "Read Input Registers (FC04)")
                    {
                        updatedvalue.IsEnabled = true;
                    }
                    else
                    {
                        updatedvalue.IsEnabled = false;
                    }

                    updatedvalue.C1SubGridVisibility = updatedvalue.Value == "No" ? false : true;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        #endregion Methods
    }
}
