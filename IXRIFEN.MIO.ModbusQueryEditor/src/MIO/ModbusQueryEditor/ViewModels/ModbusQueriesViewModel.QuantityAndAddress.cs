/*
 * Checks and corrects the quantity and starting address of Modbus queries in the query editor.
 * NumericTextValueChanged handles an edited numeric field. It clamps an out-of-range quantity or
 * starting address, rebuilds the query's selective-mapping list, then runs ValidateQuantity and
 * ValidateAddress. If both pass, it regenerates the query parameters and sends an update;
 * otherwise it shrinks the quantity by the excess or resets the starting address. ValidateQuantity
 * stores its read and write word totals in shared fields, and ValidateAddress sets the shared
 * checkForAddress flag; both steer that correction. ResetSelectiveMapping builds per-address
 * entries selected by up to four offset areas, and ResetByteSwapping resets a query's
 * byte-swapping row.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using IXRIFEN.MIO.DataControl.Models.ModbusEditor;
using IXRIFEN.MIO.ModbusQueryEditor.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using IXRIFEN.MIO.DataControl.Models;
using IXRIFEN.MIO.Infrastructure;
using GalaSoft.MvvmLight.Messaging;
using Properties = IXRIFEN.MIO.ModbusQueryEditor.Properties;
using GalaSoft.MvvmLight.Views;
using System.Text.RegularExpressions;
using System.Windows;

namespace IXRIFEN.MIO.ModbusQueryEditor.ViewModels
{
    public partial class ModbusQueriesViewModel : ViewModelBase
    {
        /// <summary>
        /// Reset Byte Swapping
        /// </summary>
        /// <param name="funCode">Function code</param>
        /// <param name="groupNo">Group number</param>
        /// <param name="queryNo">Query number</param>
        private void ResetByteSwapping(string funCode, int groupNo, int queryNo)
        {
            try
            {
                // Every "Byte swapping" row of the given group and query is reset to Disable with
                // Id "0", whatever its previous value was.
                foreach (var item in modbusQueries.Where(x => (x.GroupNo == groupNo && x.QueryNo == queryNo) &&
                        (x.Name == "Byte swapping")))
                {
                    item.Value = "Disable";
                    item.Id = "0";
                    // The row stays editable only for the register-based Modbus function codes
                    // FC03, FC04, FC06 and FC16, matched by their exact display text; coil and
                    // discrete-input codes make it read-only.
                    if (funCode == "Read Holding Registers (FC03)"
                        || funCode == "Read Input Registers (FC04)"
                        || funCode == "Write Single Register (FC06)"
                        || funCode == "Write Multiple Registers (FC16)")
                    {
                        item.IsEnabled = true;
                    }
                    else
                    {
                        item.IsEnabled = false;
                    }
                }

            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Validates quantity
        /// </summary>
        private bool ValidateQuantity(bool toVerify = false)
        {
            try
            {

                // The limits come from the "Size of read data" and "Size of write data" setting
                // rows. They are kept in fields so NumericTextValueChanged can work out how far
                // the totals overshoot them.
                readModbusSettingData = Convert.ToInt32(ModbusSettingParameter
                 .Where(x => x.ParameterNameDefaultText == "Size of read data")
                 .FirstOrDefault().ParameterValue);

                writeModbusSettingData = Convert.ToInt32(ModbusSettingParameter
                  .Where(x => x.ParameterNameDefaultText == "Size of write data")
                  .FirstOrDefault().ParameterValue);

                // The totals are fields and are zeroed on every call, so they reflect only the
                // queries summed in this call. The caller reads them after a failed check to size
                // its correction.
                totalQuantityforReadData = 0;
                totalQuantityforWriteData = 0;
                int groupNo = 0;
                int queryNo = 0;
                string funCode = string.Empty;
                List<ModbusQuery> funcCodes = null;

                if (ModbusSettingParameter.Where(x => x.ParameterNameDefaultText == "Query execution method") != null)
                {
                    // The execution method decides which queries count: 1 sums every function-code
                    // row with a query number above 0, and 2 only the rows of the currently
                    // selected group.
                    int queryExecutionMethod = Convert.ToInt32(ModbusSettingParameter
                       .Where(x => x.ParameterNameDefaultText == "Query execution method")
                       .FirstOrDefault().ParameterValue);
                    /// 1 All queries have been executed
                    if (queryExecutionMethod == 1)
                    {
                        funcCodes = ModbusQueries
                           .Where(x => (x.QueryNo > 0) &&
                           ((x.Name == "Function code"))).ToList();
                    }
                    /// 2 Execute a query once
                    else if (queryExecutionMethod == 2)
                    {
                        funcCodes = ModbusQueries
                           .Where(x => (x.GroupNo == SelectedQueryItem.GroupNo) &&
                           ((x.Name == "Function code"))).ToList();
                    }
                }


                foreach (var item in funcCodes)
                {
                    groupNo = item.GroupNo;
                    queryNo = item.QueryNo;
                    funCode = item.Value;
                    // Each query's quantity comes from its own "Quantity" row, matched by the
                    // group and query number of its function-code row.
                    int quantity = Convert.ToInt32(ModbusQueries
                     .Where(x =>
                    ((x.Name == "Quantity") &&
                    (x.GroupNo == groupNo) &&
                    x.QueryNo == queryNo)).FirstOrDefault().Value);

                    // Register reads count one word per register. With selective mapping set to
                    // "Yes", the full quantity is replaced by the number of selected addresses,
                    // e.g. quantity 10 with 4 selected addresses adds 4 instead of 10.
                    if (funCode == "Read Holding Registers (FC03)"
                        || funCode == "Read Input Registers (FC04)")
                    {
                        totalQuantityforReadData += quantity;
                        if (ModbusQueries.Where(x => (x.Name == "Selective mapping") &&
                        (x.GroupNo == groupNo && x.QueryNo == queryNo)).FirstOrDefault().Value == "Yes")
                        {
                            totalQuantityforReadData = totalQuantityforReadData - quantity +
                                (ModbusQueries.Where(x => (x.Name == "Selective mapping") &&
                                (x.GroupNo == groupNo && x.QueryNo == queryNo)).FirstOrDefault()
                                .SelectingMappingAddress.Where(i => i.IsSelected).ToList().Count());
                        }
                    }

                    // Coil and discrete-input reads are counted in 16-bit words through
                    // DivideRoundingUp, not one word per bit.
                    if (funCode == "Read Coils (FC01)" || funCode == "Read Discrete Inputs (FC02)")
                    {
                        totalQuantityforReadData += DivideRoundingUp(quantity, 16);
                    }

                    // Single writes always take one word, whatever the quantity row holds.
                    if (funCode == "Write Single Coil (FC05)" || funCode == "Write Single Register (FC06)")
                    {
                        totalQuantityforWriteData += 1;
                    }

                    // Multiple-coil writes are counted in 16-bit words, like coil reads.
                    if (funCode == "Write Multiple Coils (FC15)")
                    {
                        totalQuantityforWriteData += DivideRoundingUp(quantity, 16);
                    }

                    // Multiple-register writes take one word per register.
                    if (funCode == "Write Multiple Registers (FC16)")
                    {
                        totalQuantityforWriteData += quantity;
                    }
                }


                // When both totals overflow, one combined message M014 is shown and false
                // returned, even when toVerify is true.
                if (totalQuantityforReadData > readModbusSettingData && totalQuantityforWriteData > writeModbusSettingData)
                {
                    customDialogService.ShowMessageBox(Properties.Resources.ErrorMessageContent_M014, Properties.Resources.Error, MIOMessageBoxButtons.OK);
                    return false;
                }

                // With toVerify false an overflow is reported in a message box; with toVerify true
                // the same overflow returns false silently, so a caller can test the totals
                // without a dialog.
                if(totalQuantityforReadData > readModbusSettingData && toVerify == false)
                {
                    customDialogService.ShowMessageBox(Properties.Resources.ErrorMessageContent_M012, Properties.Resources.Error, MIOMessageBoxButtons.OK);
                    return false;
                }

                if (totalQuantityforReadData > readModbusSettingData && toVerify == true)
                {
                    return false;
                }
                
                // Read overflow is checked before write overflow, so when only one side exceeds
                // its limit, exactly one message is shown.
                if (totalQuantityforWriteData > writeModbusSettingData && toVerify == true)
                {
                    return false;
                }
                if (totalQuantityforWriteData > writeModbusSettingData)
                {
                    customDialogService.ShowMessageBox(Properties.Resources.ErrorMessageContent_M013, Properties.Resources.Error, MIOMessageBoxButtons.OK);
                    return false;
                }
                return true;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Validates address
        /// </summary>
        /// <param name="startAddress">Starting address</param>
        /// <param name="groupNo">Group number</param>
        /// <param name="queryNo">Query number</param>
        public bool ValidateAddress(int startAddress, int groupNo, int queryNo)
        {
            try
            {
                // Start plus quantity must stay within the 16-bit Modbus address range. For
                // example, start 65530 with quantity 10 gives 65540 and fails, while start 65525
                // with quantity 10 gives exactly 65535 and passes.
                if (Convert.ToInt32(ModbusQueries.Where(x => (x.GroupNo == groupNo && x.QueryNo == queryNo) &&
                        x.Name == "Quantity").FirstOrDefault().Value) + startAddress > 65535)
                {
                    // The flag is set before the message so NumericTextValueChanged can tell that
                    // the failure came from the address and not from the data size. This method
                    // only ever sets it to true.
                    checkForAddress = true;
                    customDialogService.ShowMessageBox(string.Format(Properties.Resources.StartAddressQuantityExceeds, groupNo, queryNo), Properties.Resources.Error, MIOMessageBoxButtons.OK);
                    return false;
                }
                return true;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Function to reset selective mappings
        /// </summary>
        /// <param name="quantity">Quantity</param>
        /// <param name="startAddress">Starting address</param>
        /// <param name="selectiveMappingOffsetData">Offsets of the mapping areas</param>
        /// <param name="isSelectiveMappingEnabled">Whether selective mapping is enabled</param>
        /// <param name="groupNo">Group number</param>
        /// <param name="queryNo">Query number</param>
        private ObservableCollection<SelectingMapping> ResetSelectiveMapping(int quantity, int startAddress, SelectiveMappingData selectiveMappingOffsetData,
            bool isSelectiveMappingEnabled, int groupNo, int queryNo)
        {
            try
            {
                // The offset numbers are 1-based positions within the query, tracked by count, not
                // Modbus addresses; with no offset data both stay 0.
                int startOffsetNumber = 0;
                int endOffsetNumber = 0;
                var count = 1;
                ObservableCollection<SelectingMapping> list = new ObservableCollection<SelectingMapping>();

                if (selectiveMappingOffsetData != null)
                {
                    startOffsetNumber = selectiveMappingOffsetData.StartOffsetMappingArea1;
                    endOffsetNumber = selectiveMappingOffsetData.EndOffsetMappingArea1;
                }

                // One entry is made per address from startAddress to startAddress + quantity - 1;
                // a quantity of 0 or less gives an empty list.
                for (int counter = startAddress; counter <= (startAddress + quantity) - 1; counter++)
                {
                    SelectingMapping selectingMapping = new SelectingMapping();
                    selectingMapping.Address = counter;
                    selectingMapping.IsEnabled = isSelectiveMappingEnabled;
                    selectingMapping.IsSelectable = isSelectiveMappingEnabled;
                    //if disabled select all address
                    if (isSelectiveMappingEnabled == false)
                    {
                        selectingMapping.IsSelected = true;
                    }
                    //if endoffsetnumber is 0 deselect
                    else if (endOffsetNumber == 0)
                    {
                        selectingMapping.IsSelected = false;
                    }
                    //if enable select default addresses
                    else if (count >= startOffsetNumber && count <= endOffsetNumber)
                    {
                        selectingMapping.IsSelected = true;
                    }
                    
                    // Positions outside the current area fall through without setting IsSelected,
                    // so they keep whatever value a new SelectingMapping starts with.
                    selectingMapping.GroupNo = groupNo;
                    selectingMapping.QueryNo = queryNo;
                    list.Add(selectingMapping);

                    // Once the position reaches the current area's end, the window moves to the
                    // next area, chaining areas 1 to 4. Example: areas 2–3 and 5–6 with start
                    // address 100 and quantity 6 select addresses 101, 102, 104 and 105. If area 1
                    // ends at 0, the first position already moves the window to area 2, because 0
                    // <= count.
                    if (endOffsetNumber <= count && selectiveMappingOffsetData != null)
                    {
                        if (endOffsetNumber == selectiveMappingOffsetData.EndOffsetMappingArea1)
                        {
                            startOffsetNumber = selectiveMappingOffsetData.StartOffsetMappingArea2;
                            endOffsetNumber = selectiveMappingOffsetData.EndOffsetMappingArea2;
                        }
                        else if (endOffsetNumber == selectiveMappingOffsetData.EndOffsetMappingArea2)
                        {
                            startOffsetNumber = selectiveMappingOffsetData.StartOffsetMappingArea3;
                            endOffsetNumber = selectiveMappingOffsetData.EndOffsetMappingArea3;
                        }
                        else if (endOffsetNumber == selectiveMappingOffsetData.EndOffsetMappingArea3)
                        {
                            startOffsetNumber = selectiveMappingOffsetData.StartOffsetMappingArea4;
                            endOffsetNumber = selectiveMappingOffsetData.EndOffsetMappingArea4;
                        }
                    }
                    // count advances with the address, so it always holds the 1-based position of
                    // the next entry.
                    count++;
                }

                return list;
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Numeric Text Box value changed
        /// </summary>
        /// <param name="numericTextChange">Changed numeric value message</param>

        private void NumericTextValueChanged(NotificationMessage<object> numericTextChange)
        {
            try
            {
                // The message content is cast to EditMethodModbus. Its Rule gives the group,
                // query, edited field name and the allowed Min and Max; a message whose Rule is
                // null is ignored.
                var sender = ((EditMethodModbus)numericTextChange.Content).Rule;
                if (sender != null)
                {
                    // numcount counts the handled messages that carry a rule.
                    numcount += 1;
                    // The query is only processed when it has Quantity, Starting address and
                    // Selective mapping rows; other queries are left untouched.
                    var quantityCount = ModbusQueries.Where(x => ((x.GroupNo == sender.GroupNo)
                    && (x.QueryNo == sender.QueryNo)) && x.Name == "Quantity").ToList().Count();
                    var startingAddressCount = ModbusQueries.Where(x => ((x.GroupNo == sender.GroupNo)
                    && (x.QueryNo == sender.QueryNo)) && x.Name == "Starting address").ToList().Count();
                    var selectiveMappingCount = ModbusQueries.Where(x => ((x.GroupNo == sender.GroupNo)
                    && (x.QueryNo == sender.QueryNo)) && x.Name == "Selective mapping").ToList().Count();
                    if (quantityCount > 0 && startingAddressCount > 0 && selectiveMappingCount > 0)
                    {
                        int quantity = Convert.ToInt32(ModbusQueries.Where(x => ((x.GroupNo == sender.GroupNo) && (x.QueryNo == sender.QueryNo)) && x.Name == "Quantity").First().Value);
                        int startessAddress = Convert.ToInt32(ModbusQueries.Where(x => ((x.GroupNo == sender.GroupNo) && (x.QueryNo == sender.QueryNo)) && x.Name == "Starting address").First().Value);
                        string funcCode = ModbusQueries.Where(x => ((x.GroupNo == sender.GroupNo) && (x.QueryNo == sender.QueryNo)) && x.Name == "Function code").First().Value;
                        int offsetList = Convert.ToInt32(ModbusQueries.Where(x => ((x.GroupNo == sender.GroupNo) && (x.QueryNo == sender.QueryNo)) && x.Name == "Selective mapping").First().SelectingMappingAddress.Count());


                        // Only the edited field is clamped, and an out-of-range value falls back
                        // to Min, not to the nearer bound. For example, with Min 1 and Max 125, an
                        // entered 200 becomes 1; the local is updated so later steps use the
                        // corrected value.
                        if (sender.ParentName == "Quantity")
                        {
                            if (quantity > sender.Max || quantity < sender.Min)
                            {
                                var qVal = ModbusQueries.Where(x => ((x.GroupNo == sender.GroupNo) && (x.QueryNo == sender.QueryNo)) && x.Name == "Quantity").ToList();
                                foreach (var items in qVal)
                                {
                                    items.Value = Convert.ToString(sender.Min);
                                    items.Id = Convert.ToString(sender.Min);

                                    quantity = Convert.ToInt32(sender.Min);
                                }
                            }
                        }
                        // An out-of-range starting address is likewise reset to Min, and the local
                        // startessAddress follows it.
                        if (sender.ParentName == "Starting address")
                        {
                            if (startessAddress > sender.Max || startessAddress < sender.Min)
                            {
                                var saVal = ModbusQueries.Where(x => ((x.GroupNo == sender.GroupNo) && (x.QueryNo == sender.QueryNo)) && x.Name == "Starting address").ToList();
                                foreach (var items in saVal)
                                {
                                    items.Value = Convert.ToString(sender.Min);
                                    items.Id = Convert.ToString(sender.Min);
                                    startessAddress = Convert.ToInt32(sender.Min);
                                }
                            }
                        }
                        // The selective mapping is rebuilt for the possibly clamped quantity and
                        // start before validation, with its Id set to "2". This uses the
                        // ResetSelectiveMapping overload that takes a flag and the function code;
                        // a null result keeps the old list.
                        var selective = modbusQueries.Where(x => ((x.GroupNo == sender.GroupNo) && (x.QueryNo == sender.QueryNo)) && x.Name == "Selective mapping");
                        foreach (var item in selective)
                        {
                            item.Id = "2";
                            ObservableCollection<SelectingMapping> selectingMappingAddress = ResetSelectiveMapping(quantity, startessAddress, false, funcCode, sender.GroupNo, sender.QueryNo);
                            if (selectingMappingAddress != null)
                            {
                                item.SelectingMappingAddress = selectingMappingAddress;
                            }
                        }

                        // The && operator short-circuits, so ValidateAddress runs, and may set
                        // checkForAddress, only when the data sizes pass. ValidateQuantity(false)
                        // shows its own message when a total overflows.
                        if (ValidateQuantity(false) == true && ValidateAddress(startessAddress, sender.GroupNo, sender.QueryNo) == true)
                        {
                            // Only a fully valid edit regenerates the query parameters and sends
                            // them as an update.
                            var localdata = GenerateQueryParameter();
                            SendNotoficationQueryUpdate(localdata);
                        }
                        else
                        {
                            // On failure, a quantity edit is corrected by shrinking the quantity;
                            // any other edit resets the starting address.
                            if (((EditMethodModbus)numericTextChange.Content).ParentValue.Equals("Quantity"))
                            {
                                ModbusQuery item = ModbusQueries.Where(x =>
                              ((x.GroupNo == sender.GroupNo) &&
                              (x.QueryNo == sender.QueryNo)) &&
                              x.Name == "Quantity").FirstOrDefault();
                                // Splitting the function-code text on runs of non-digits leaves
                                // the code number as element 1, e.g. "Read Coils (FC01)" gives
                                // "01" and "Write Multiple Registers (FC16)" gives "16".
                                string code = Regex.Split(ModbusQueries.Where(x => ((x.GroupNo == sender.GroupNo) && (x.QueryNo == sender.QueryNo)) && x.Name == "Function code").FirstOrDefault().Value, "\\D+")[1];
                                // An address overflow takes priority: the quantity is set to "1"
                                // and the method returns without the size correction or an update,
                                // and checkForAddress stays set.
                                if (checkForAddress==true)
                                {
                                    startessAddress = Convert.ToInt32(ModbusQueries.Where(x => ((x.GroupNo == sender.GroupNo) && (x.QueryNo == sender.QueryNo)) && x.Name == "Starting address").FirstOrDefault().Value);
                                    item.Value = "1";
                                    return;
                                }

                                // The quantity row's memory type separates read (IW) from write
                                // (QW) queries, and the excess is taken from the matching total
                                // left by ValidateQuantity.
                                if (item.MemoryType.Equals("IW"))
                                {
                                    //if function code 01 and 02
                                    if (code == "01" || code == "02")
                                    {
                                        // Coils are packed 16 per word, so the excess in words is
                                        // turned into coils before it is taken off. For
                                        // example, 320 coils is 20 words, and with 23 read words
                                        // against a limit of 20 the quantity becomes 272 coils (17 words).
                                        item.Value = (Convert.ToInt32(item.Value) - ((totalQuantityforReadData - readModbusSettingData) * 16)).ToString();
                                    }
                                    //if function code 03 and 04
                                    else
                                    {
                                        // Registers count one word each, so the excess words are
                                        // subtracted directly, e.g. quantity 50 with 60 read words
                                        // against a limit of 40 becomes 30. The mapping list is
                                        // rebuilt for the reduced quantity and stored on the
                                        // quantity row.
                                        var quantityValue = Convert.ToInt32(item.Value) - (totalQuantityforReadData - readModbusSettingData);

                                        ObservableCollection<SelectingMapping> selectingMappingAddress = ResetSelectiveMapping(quantityValue, startessAddress, false, funcCode, sender.GroupNo, sender.QueryNo);
                                        if (selectingMappingAddress != null)
                                        {
                                            item.SelectingMappingAddress = selectingMappingAddress;
                                        }

                                        item.Value = quantityValue.ToString();
                                    }
                                }
                                else if (item.MemoryType.Equals("QW"))
                                {
                                    //if function code 15
                                    if (code == "15")
                                    {
                                        // Coil writes are packed 16 per word, so the word excess
                                        // is multiplied by 16; for example, 30 write words against
                                        // a limit of 25 takes 80 coils off.
                                        item.Value = (Convert.ToInt32(item.Value) - ((totalQuantityforWriteData - writeModbusSettingData) * 16)).ToString();
                                    }
                                    // if function code 16
                                    else
                                    {
                                        // Other write codes lose exactly the excess words, e.g. 30
                                        // write words against a limit of 25 takes 5 registers off.
                                        item.Value = (Convert.ToInt32(item.Value) - (totalQuantityforWriteData - writeModbusSettingData)).ToString();
                                    }
                                }
                            }
                            else
                            {
                                // A failed edit of any field other than Quantity resets the
                                // starting address to "0", and no update is sent in this branch.
                                ModbusQueries.Where(x =>
                                       ((x.GroupNo == sender.GroupNo) &&
                                       (x.QueryNo == sender.QueryNo)) &&
                                       x.Name == "Starting address").FirstOrDefault().Value = "0";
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
    }
}
