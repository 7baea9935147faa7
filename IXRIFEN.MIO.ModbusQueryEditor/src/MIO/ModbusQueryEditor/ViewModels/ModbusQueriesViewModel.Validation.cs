/*
 * Validation checks for the Modbus query editor view model. Each method inspects the query list,
 * the selected item or the held copy data. When a check fails it shows one error dialog through
 * customDialogService and returns false; otherwise it returns true. ValidateSizeofIOConsumption
 * also compares the IW and QW sizes of queries named "Function code" against the read and write
 * sizes in a settings collection. On failure it clears the shared bisWithinMemoryRange flags and
 * sends a revert notification carrying ModbusSettingParameter.
 */
using GalaSoft.MvvmLight;
using IXRIFEN.MIO.DataControl.Models.ModbusEditor;
using IXRIFEN.MIO.Infrastructure;
using IXRIFEN.MIO.ModbusQueryEditor.Services;
using IXRIFEN.MIO.ModbusQueryEditor.Utilities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using GalaSoft.MvvmLight.Messaging;

namespace IXRIFEN.MIO.ModbusQueryEditor.ViewModels
{
    public partial class ModbusQueriesViewModel : ViewModelBase
    {
        /// <summary>
        /// Returns false when the query IW or QW demand exceeds the configured "Size of read data"
        /// or "Size of write data". Only queries whose Name is "Function code" are counted. The
        /// demand is the largest per-group sum when "Query execution method" is 2, and the sum over
        /// all queries for any other method.
        /// </summary>
        public bool ValidateSizeofIOConsumption(ObservableCollection<ModbusSetting> settingparameter)
        {
            try
            {
                bool retValue = true;
                int maxSizeOfIW = 0;
                int maxSizeOfQW = 0;
                int inputValue = 0;
                int outputValue = 0;
                if (settingparameter.Where(x => x.ParameterNameDefaultText == "Size of read data") != null)
                {
                    // inputValue is the read-side limit compared against IW and outputValue is the
                    // write-side limit compared against QW, both converted with Convert.ToInt32
                    // from ParameterValue.
                    inputValue = Convert.ToInt32(settingparameter.Where(x => x.ParameterNameDefaultText == "Size of read data").FirstOrDefault().ParameterValue);
                }
                if (settingparameter.Where(x => x.ParameterNameDefaultText == "Size of write data") != null)
                {
                    outputValue = Convert.ToInt32(settingparameter.Where(x => x.ParameterNameDefaultText == "Size of write data").FirstOrDefault().ParameterValue);
                }

                if (settingparameter.Where(x => x.ParameterNameDefaultText == "Query execution method") != null)
                {
                    // Method 2 budgets per group, so only the heaviest group must fit. For
                    // example, with group A at IW 4 + 6 = 10 and group B at IW 7, method 2 gives
                    // 10 while any other method gives 17.
                    if (Convert.ToInt32(settingparameter.Where(x => x.ParameterNameDefaultText == "Query execution method").FirstOrDefault().ParameterValue) == 2)
                    {
                        // Queries are grouped by their Group string, and each group's sums are
                        // computed separately below.
                        List<IGrouping<string, ModbusQuery>> groupModbusQueries = ModbusQueries?.GroupBy(m => m.Group).ToList();

                        foreach (var groupModbusQueryItem in groupModbusQueries)
                        {

                            int groupSizeOfIW = 0;
                            int groupSizeOfQW = 0;
                            if (groupModbusQueryItem.Where(x => x.Name == "Function code") != null)
                            {
                                // SizeOfIW and SizeOfQW are summed only over queries named
                                // "Function code" within this group; a group with none sums to 0.
                                groupSizeOfIW = groupModbusQueryItem.Where(x => x.Name == "Function code").Select(y => y.SizeOfIW).Sum();
                                groupSizeOfQW = groupModbusQueryItem.Where(x => x.Name == "Function code").Select(y => y.SizeOfQW).Sum();
                            }
                            // The IW and QW maxima are tracked independently, so they may come
                            // from different groups.
                            if (groupSizeOfIW > maxSizeOfIW)
                                maxSizeOfIW = groupSizeOfIW;
                            if (groupSizeOfQW > maxSizeOfQW)
                                maxSizeOfQW = groupSizeOfQW;
                        }
                    }
                    else
                    {
                        if (ModbusQueries.Where(x => x.Name == "Function code") != null)
                        {
                            // For methods other than 2, every "Function code" query in the whole
                            // list counts toward one total.
                            maxSizeOfIW = ModbusQueries.Where(x => x.Name == "Function code").Select(y => y.SizeOfIW).Sum();
                            maxSizeOfQW = ModbusQueries.Where(x => x.Name == "Function code").Select(y => y.SizeOfQW).Sum();
                        }
                    }

                }
                // Branch order picks one message. M014 is shown when both limits are exceeded,
                // M012 for IW only, and M013 for QW only. For example, with read size 10, write
                // size 8, IW 12 and QW 4, only the second branch fires. Equal values pass.
                if (maxSizeOfIW > inputValue && maxSizeOfQW > outputValue)
                {
                    retValue = false;
                    // The chained assignment sets the Utilities and Infrastructure copies of
                    // bisWithinMemoryRange to false together.
                    IXRIFEN.MIO.ModbusQueryEditor.Utilities.Constants.bisWithinMemoryRange =
                        IXRIFEN.MIO.Infrastructure.Constants.bisWithinMemoryRange = false;
                    // The message carries the ModbusSettingParameter property rather than the
                    // settingparameter argument. It is sent under the "UpdateModbusSettingAllData"
                    // token with the notification text "RevertModbusSettingAllData".
                    MessengerInstance.Send(
                        new GalaSoft.MvvmLight.Messaging.NotificationMessage<ObservableCollection<ModbusSetting>>(ModbusSettingParameter, "RevertModbusSettingAllData"),
                        "UpdateModbusSettingAllData");
                    customDialogService.ShowMessageBox(Properties.Resources.ErrorMessageContent_M014, Properties.Resources.Error, MIOMessageBoxButtons.Ok);
                }
                else if (maxSizeOfIW > inputValue)
                {
                    retValue = false;
                    IXRIFEN.MIO.ModbusQueryEditor.Utilities.Constants.bisWithinMemoryRange =
                        IXRIFEN.MIO.Infrastructure.Constants.bisWithinMemoryRange = false;
                    MessengerInstance.Send(
                        new GalaSoft.MvvmLight.Messaging.NotificationMessage<ObservableCollection<ModbusSetting>>(ModbusSettingParameter, "RevertModbusSettingAllData"),
                        "UpdateModbusSettingAllData");
                    customDialogService.ShowMessageBox(Properties.Resources.ErrorMessageContent_M012, Properties.Resources.Error, MIOMessageBoxButtons.Ok);
                }
                else if (maxSizeOfQW > outputValue)
                {
                    retValue = false;
                    IXRIFEN.MIO.ModbusQueryEditor.Utilities.Constants.bisWithinMemoryRange =
                        IXRIFEN.MIO.Infrastructure.Constants.bisWithinMemoryRange = false;
                    MessengerInstance.Send(
                        new GalaSoft.MvvmLight.Messaging.NotificationMessage<ObservableCollection<ModbusSetting>>(ModbusSettingParameter, "RevertModbusSettingAllData"),
                        "UpdateModbusSettingAllData");
                    customDialogService.ShowMessageBox(Properties.Resources.ErrorMessageContent_M013, Properties.Resources.Error, MIOMessageBoxButtons.Ok);
                }

                // Whatever the outcome, the Infrastructure flag ends as true here, while the
                // Utilities flag keeps any false set above.
                IXRIFEN.MIO.Infrastructure.Constants.bisWithinMemoryRange = true;
                return retValue;
            }
            catch (Exception)
            {
                throw;
            }
        }


        #region Common Validations

        /// <summary>
        /// Checks run in order and only the first failure is reported. An empty or null list gives
        /// M008. A missing selection, or one without a SubGroup, gives M010, or gives
        /// NoQueriesHaveBeenAdded when no query has a nonzero IDNumber. A selection with both
        /// GroupNo and QueryNo zero gives M010.
        /// </summary>
        private bool ValidateDeleteQuery(string queryflag = "")
        {
            try
            {
                bool retValue = true;
                if (this.ModbusQueries == null || this.ModbusQueries.Count == 0)
                {
                    customDialogService.ShowMessageBox(Properties.Resources.ErrorMessageContent_M008, Properties.Resources.Error, MIOMessageBoxButtons.Ok);
                    retValue = false;
                }
                else if (this.SelectedQueryItem == null || this.SelectedQueryItem.SubGroup == null)
                {
                    if (ModbusQueries != null && !modbusQueries.Any(m => m.IDNumber != 0))
                    {
                        // queryflag is inserted into the NoQueriesHaveBeenAdded text through
                        // string.Format and defaults to an empty string.
                        customDialogService.ShowMessageBox(string.Format(Properties.Resources.NoQueriesHaveBeenAdded, queryflag), Properties.Resources.Error, MIOMessageBoxButtons.Ok);
                    }
                    else
                        customDialogService.ShowMessageBox(Properties.Resources.ErrorMessageContent_M010, Properties.Resources.Error, MIOMessageBoxButtons.Ok);

                    retValue = false;
                }
                else if (this.SelectedQueryItem.GroupNo == 0 && this.SelectedQueryItem.QueryNo == 0)
                {
                    customDialogService.ShowMessageBox(Properties.Resources.ErrorMessageContent_M010, Properties.Resources.Error, MIOMessageBoxButtons.Ok);
                    retValue = false;
                }

                return retValue;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Same checks as ValidateDeleteQuery, except that a selection without a SubGroup is
        /// accepted. No NoQueriesHaveBeenAdded message is used here; a missing selection always
        /// reports M010.
        /// </summary>
        private bool ValidateDeleteGroup()
        {
            try
            {
                bool retValue = true;
                if (this.ModbusQueries == null || this.ModbusQueries.Count == 0)
                {
                    customDialogService.ShowMessageBox(Properties.Resources.ErrorMessageContent_M008, Properties.Resources.Error, MIOMessageBoxButtons.Ok);
                    retValue = false;
                }
                else if (this.SelectedQueryItem == null)
                {
                    customDialogService.ShowMessageBox(Properties.Resources.ErrorMessageContent_M010, Properties.Resources.Error, MIOMessageBoxButtons.Ok);
                    retValue = false;
                }
                else if (this.SelectedQueryItem.GroupNo == 0 && this.SelectedQueryItem.QueryNo == 0)
                {
                    customDialogService.ShowMessageBox(Properties.Resources.ErrorMessageContent_M010, Properties.Resources.Error, MIOMessageBoxButtons.Ok);
                    retValue = false;
                }

                return retValue;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Uses the same list and selection checks as group deletion, but reports every selection
        /// failure with M018.
        /// </summary>
        private bool ValidateCopyData()
        {
            try
            {
                bool retValue = true;
                if (this.ModbusQueries == null || this.ModbusQueries.Count == 0)
                {
                    customDialogService.ShowMessageBox(Properties.Resources.ErrorMessageContent_M008, Properties.Resources.Error, MIOMessageBoxButtons.Ok);
                    retValue = false;
                }
                else if (this.SelectedQueryItem == null)
                {
                    customDialogService.ShowMessageBox(Properties.Resources.ErrorMessageContent_M018, Properties.Resources.Error, MIOMessageBoxButtons.Ok);
                    retValue = false;
                }
                else if (this.SelectedQueryItem.GroupNo == 0 && this.SelectedQueryItem.QueryNo == 0)
                {
                    customDialogService.ShowMessageBox(Properties.Resources.ErrorMessageContent_M018, Properties.Resources.Error, MIOMessageBoxButtons.Ok);
                    retValue = false;
                }

                return retValue;
            }
            catch (Exception)
            {
                throw;
            }
        }


        /// <summary>
        /// Looks only at the copyData field, not the current list or selection. It rejects with
        /// M019 when nothing is held or when the held item has both GroupNo and QueryNo equal to
        /// zero.
        /// </summary>
        private bool ValidatePasteData()
        {
            try
            {
                bool retValue = true;

                if (this.copyData == null)
                {
                    customDialogService.ShowMessageBox(Properties.Resources.ErrorMessageContent_M019, Properties.Resources.Error, MIOMessageBoxButtons.Ok);
                    retValue = false;
                }
                else if (this.copyData.GroupNo == 0 && this.copyData.QueryNo == 0)
                {
                    customDialogService.ShowMessageBox(Properties.Resources.ErrorMessageContent_M019, Properties.Resources.Error, MIOMessageBoxButtons.Ok);
                    retValue = false;
                }

                return retValue;
            }
            catch (Exception)
            {
                throw;
            }
        }

        #endregion
    }
}
