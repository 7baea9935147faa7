/*
 * Checks whether adding or pasting Modbus queries still fits the configured read and write data
 * sizes, before the change is applied. The method reads the size limits and execution method from
 * the setting rows, then totals the words already used by existing "Function code" rows. It adds
 * the words the pending add or paste would need and compares both totals with the limits. On a
 * failure it shows an error dialog, returns false and lowers the shared
 * Constants.bisWithinMemoryRange flag, which later code can read.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using C1.WPF.DataGrid;
using IXRIFEN.MIO.ModbusQueryEditor.Utilities;
using Constants = IXRIFEN.MIO.ModbusQueryEditor.Utilities.Constants;
using GalaSoft.MvvmLight;
using IXRIFEN.MIO.DataControl.Models.ModbusEditor;
using IXRIFEN.MIO.ModbusQueryEditor.Services;
using GalaSoft.MvvmLight.Command;
using static IXRIFEN.MIO.ModbusQueryEditor.Properties.Resources;
using IXRIFEN.MIO.ModbusQueryEditor.Properties;
using GalaSoft.MvvmLight.Messaging;
using IXRIFEN.MIO.Infrastructure;
using GalaSoft.MvvmLight.Ioc;
using IXRIFEN.MIO.DataControl.Services;

namespace IXRIFEN.MIO.ModbusQueryEditor.ViewModels
{
    public partial class ModbusQueriesViewModel : ViewModelBase
    {
        /// <summary>
        /// Validate the size of IOconsumption on add or paste query in ram map given set a size and upper limit
        /// </summary>
        private bool ValidateSizeofIOConsumptionAddandPaste(ObservableCollection<ModbusSetting> settingParameter, NotificationMessage notificationMessage)
        {
            try
            {
                // Local result flag, mirrored into Constants.bisWithinMemoryRange on every failure
                // path; the shared flag is never set back to true here.
                var bisWithinMemoryRange = true;
                int requiredReadWords = 0;
                int requiredWriteWords = 0;
                int sizeOfDataRead = 0;
                int sizeOfDataWrite = 0;
                // The limits come from the rows whose ParameterNameDefaultText matches these exact
                // English default texts, so renaming those texts breaks the lookup.
                if (settingParameter.Where(x => x.ParameterNameDefaultText == "Size of read data") != null)
                {
                    sizeOfDataRead =
                        Convert.ToInt32(settingParameter.Where(x => x.ParameterNameDefaultText == "Size of read data")
                        .FirstOrDefault().ParameterValue);
                }

                if (settingParameter.Where(x => x.ParameterNameDefaultText == "Size of write data") != null)
                {
                    sizeOfDataWrite =
                        Convert.ToInt32(settingParameter.Where(x => x.ParameterNameDefaultText == "Size of write data")
                        .FirstOrDefault().ParameterValue);
                }
                if (settingParameter.Where(x => x.ParameterNameDefaultText == "Query execution method") != null)
                {
                    // Execution method value 2 restricts the existing usage to the selected
                    // query's group; any other value counts every query in the editor.
                    if (Convert.ToInt32(settingParameter
                        .Where(x => x.ParameterNameDefaultText == "Query execution method")
                        .FirstOrDefault().ParameterValue) == 2)
                    {
                        // SelectedQueryItem must be set on this path, because its GroupNo chooses
                        // the group whose SizeOfIW and SizeOfQW values are summed.
                        var groupQueriesDetails = ModbusQueries?.Where(x => x.GroupNo == SelectedQueryItem.GroupNo).ToList();
                        requiredReadWords = groupQueriesDetails.Where(x => x.Name == "Function code").Select(y => y.SizeOfIW).Sum();
                        requiredWriteWords = groupQueriesDetails.Where(x => x.Name == "Function code").Select(y => y.SizeOfQW).Sum();
                    }
                    else if (ModbusQueries.Where(x => x.Name == "Function code") != null)
                    {
                        requiredReadWords = ModbusQueries.Where(x => x.Name == "Function code").Select(y => y.SizeOfIW).Sum();
                        requiredWriteWords = ModbusQueries.Where(x => x.Name == "Function code").Select(y => y.SizeOfQW).Sum();
                    }
                }

                // Adding one query reserves exactly one extra word: a read word when SlaveDevices
                // has more than one entry, otherwise a write word.
                if (notificationMessage.Notification.Equals("Query Add"))
                {
                    if (SlaveDevices.Count() > 1)
                    {
                        requiredReadWords++;
                    }
                    else
                    {
                        requiredWriteWords++;
                    }
                }
                else if(notificationMessage.Notification.Equals("PasteGroupQuery"))
                {
                    // Without copied data there is nothing to size, so the user is told and the
                    // paste is refused.
                    if (copyData != null)
                    {
                        // A group copy resets both totals, so only the copied queries are measured
                        // against the limits; other copies are added on top of the existing usage.
                        if (copyData.IsGroupCopy)
                        {
                            requiredReadWords = 0;
                            requiredWriteWords = 0;
                        }
                        
                        // Each copied "Function code" row is paired with the "Quantity" and
                        // "Selective mapping" rows that share its GroupNo and QueryNo.
                        foreach (var item in copyData.CopieddModbusQueries.Where(x => x.Name == "Function code").ToList())
                        {
                            int gNo = item.GroupNo, qNo = item.QueryNo;
                            string selectedFunctionCode = item.Value;
                            var quantityValue = Convert.ToInt32(copyData.CopieddModbusQueries
                                .Where(x => x.Name == "Quantity" && x.GroupNo == gNo && x.QueryNo == qNo).FirstOrDefault().Value);
                            // Register reads cost one word per register; for example, Quantity 10
                            // adds 10 read words.
                            if (selectedFunctionCode == "Read Holding Registers (FC03)" || selectedFunctionCode == "Read Input Registers (FC04)")
                            {
                                requiredReadWords += quantityValue;
                                // With selective mapping on, only the selected addresses count, so
                                // Quantity 10 with 4 selected addresses first adds 10, then takes
                                // 10 off and adds 4, for a net of 4.
                                if (copyData.CopieddModbusQueries.Where(x => x.Name == "Selective mapping" && x.GroupNo == gNo && x.QueryNo == qNo).FirstOrDefault().Value == "Yes")
                                {
                                    //subtract the unused number of registers
                                    requiredReadWords = requiredReadWords - quantityValue + (copyData.CopieddModbusQueries
                                        .Where(x => x.Name == "Selective mapping" && x.GroupNo == gNo && x.QueryNo == qNo).FirstOrDefault().SelectingMappingAddress.Where(i => i.IsSelected).ToList().Count());
                                }
                            }
                            // Coil and discrete input reads pass the quantity and 16 to
                            // DivideRoundingUp and add its result to the read words.
                            if (selectedFunctionCode == "Read Coils (FC01)" || selectedFunctionCode == "Read Discrete Inputs (FC02)")
                            {
                                requiredReadWords += DivideRoundingUp(quantityValue, 16);
                            }
                            // Single writes always take one write word, whatever their quantity.
                            if (selectedFunctionCode == "Write Single Coil (FC05)" || selectedFunctionCode == "Write Single Register (FC06)")
                            {
                                requiredWriteWords++;
                            }
                            // Multiple coil writes size their write words with the same
                            // DivideRoundingUp call as coil reads.
                            if (selectedFunctionCode == "Write Multiple Coils (FC15)")
                            {
                                requiredWriteWords += DivideRoundingUp(quantityValue, 16);
                            }
                            // Multiple register writes take one write word per register in
                            // Quantity.
                            if (selectedFunctionCode == "Write Multiple Registers (FC16)")
                            {
                                requiredWriteWords += quantityValue;
                            }
                        }
                    }
                    else
                    {
                        // The dialog is shown before returning false, so callers only have to act
                        // on the return value.
                        customDialogService.ShowMessageBox(ModbusQueryEditor.Properties.Resources.NoModbusQueryDataIsCopiedToPaste,
                                ModbusQueryEditor.Properties.Resources.Info, MIOMessageBoxButtons.Ok);
                        return false;
                    }
                }
                // Both sizes being zero is rejected before any capacity comparison, whatever the
                // totals are.
                if (sizeOfDataRead == 0 && sizeOfDataWrite == 0)
                {
                    Constants.bisWithinMemoryRange = bisWithinMemoryRange = false;
                    customDialogService.ShowMessageBox(ModbusQueryEditor.Properties.Resources.SizeOfReadAndWriteDataCannotBeZero, ModbusQueryEditor.Properties.Resources.Error, MIOMessageBoxButtons.Ok);
                    return bisWithinMemoryRange;
                }
                else if (sizeOfDataWrite == 0 && SlaveDevicelist.Count == 0)
                {
                        // A zero write size is also refused when SlaveDevicelist is empty; the
                        // dialog text for this case comes from the BtnAddSlaveDevice resource.
                        Constants.bisWithinMemoryRange = bisWithinMemoryRange = false;
                        customDialogService.ShowMessageBox(ModbusQueryEditor.Properties.Resources.BtnAddSlaveDevice, ModbusQueryEditor.Properties.Resources.Error, MIOMessageBoxButtons.Ok);
                        return bisWithinMemoryRange;
                 }
                 // The comparisons use strictly greater, so a total equal to its limit passes;
                 // with a read size of 100, a total of 100 read words is accepted and 101 is not.
                 if (requiredReadWords > sizeOfDataRead && requiredWriteWords > sizeOfDataWrite)
                {
                    Constants.bisWithinMemoryRange = bisWithinMemoryRange = false;
                    customDialogService.ShowMessageBox(ModbusQueryEditor.Properties.Resources.ErrorMessageContent_M014, ModbusQueryEditor.Properties.Resources.Error, MIOMessageBoxButtons.Ok);
                }
                else if (requiredReadWords > sizeOfDataRead)
                {
                    // Only the read side is over its limit here, because the case where both sides
                    // overflow was caught by the branch above.
                    Constants.bisWithinMemoryRange = bisWithinMemoryRange = false;
                    customDialogService.ShowMessageBox(ModbusQueryEditor.Properties.Resources.ErrorMessageContent_M012, ModbusQueryEditor.Properties.Resources.Error, MIOMessageBoxButtons.Ok);
                }
                else if (requiredWriteWords > sizeOfDataWrite)
                {
                    Constants.bisWithinMemoryRange = bisWithinMemoryRange = false;
                    customDialogService.ShowMessageBox(ModbusQueryEditor.Properties.Resources.ErrorMessageContent_M013, ModbusQueryEditor.Properties.Resources.Error, MIOMessageBoxButtons.Ok);
                }
                // True only when no branch above failed.
                return bisWithinMemoryRange;
            }
            catch(Exception )
            {
                // Rethrowing with a bare throw keeps the original stack trace, so conversion or
                // lookup errors reach the caller unchanged.
                throw;
            }
        }
    }
}
