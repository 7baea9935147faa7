/*
 * Holds the list of Modbus setting parameters shown on the settings tab and reacts to messenger
 * traffic rather than direct calls. Load and reload messages replace the list. An apply
 * notification first asks other recipients to validate the memory range through a shared static
 * flag. It then either forwards the list for IO consumption checks or rolls rejected values back
 * to their actual values. Commit and revert messages copy between ParameterValue and ActualValue
 * across the whole list.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using IXRIFEN.MIO.DataControl.Models.ModbusEditor;
using IXRIFEN.MIO.DataControl.Repositories;
using IXRIFEN.MIO.ModbusQueryEditor.Utilities;
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace IXRIFEN.MIO.ModbusQueryEditor.ViewModels
{
    public class SettingViewModel : ViewModelBase
    {
        #region "Constructor"
        /// <summary>
        /// Load and reload use the same handler, so both simply replace the list; the apply
        /// registration has no token and so receives every plain NotificationMessage, filtered by
        /// its text inside the handler.
        /// </summary>
        public SettingViewModel(ILogMessageRepository logMessageRepository)
        {
            ModbusSettingParameter = new ObservableCollection<ModbusSetting>();
            MessengerInstance.Register<NotificationMessage<ObservableCollection<ModbusSetting>>>(this, Constants.LoadSettingParameter, LoadSettingParameter);
            MessengerInstance.Register<NotificationMessage<ObservableCollection<ModbusSetting>>>(this, Constants.ReloadSettingParameter, LoadSettingParameter);
            MessengerInstance.Register<NotificationMessage>(this, ApplySettingChanges);
            MessengerInstance.Register<NotificationMessage<ObservableCollection<ModbusSetting>>>(this, Constants.UpdateModbusSettingAllData, UpdateModbusSettingAllData);
        }
        #endregion

        #region "Properties"
        /// <summary>
        /// To Save Setting Parameter data 
        /// </summary>
        public ObservableCollection<ModbusSetting> ModbusSettingParameter
        {
            get { return modbusSettingParameter; }
            set
            {
                Set(() => ModbusSettingParameter, ref modbusSettingParameter, value);
            }
        }

        public ModbusSetting SelectedSettingParameter
        {
            get { return selectedSettingParameter; }
            set
            {
                Set(() => SelectedSettingParameter, ref selectedSettingParameter, value);
            }
        }
        #endregion

        #region "Method"
        /// <summary>
        /// To Load the saved parameters
        /// </summary>
        /// <param name="obj"></param>
        private void LoadSettingParameter(NotificationMessage<ObservableCollection<ModbusSetting>> obj)
        {
            // Builds a new collection from the message content, so later adds or removes by the
            // sender do not change this list; the ModbusSetting items are the same objects in
            // both.
            ModbusSettingParameter = new ObservableCollection<ModbusSetting>(obj.Content);            
        }

        /// <summary>
        /// To Apply Setting Parameter changes 
        /// </summary>
        /// <param name="obj"></param>
        private void ApplySettingChanges(NotificationMessage obj)
        {
            try
            {
                // Matches only when the notification text equals ApplySettingChanges; all other
                // plain notifications are ignored.
                if (obj.Notification is Constants.ApplySettingChanges)
                {
                    // Cleared first because the result of the validation comes back only through
                    // this static flag, set by whichever recipient handles ValidateMemoryRange
                    // during the send.
                    Constants.bisWithinMemoryRange = false;
                    MessengerInstance.Send(new NotificationMessage<ObservableCollection<ModbusSetting>>(ModbusSettingParameter, Constants.ValidateMemoryRange), Constants.ValidateMemoryRange);
                    // Within range, the IO consumption check runs only when the sender is not the
                    // empty string; an empty sender in range does nothing further.
                    if (Constants.bisWithinMemoryRange && (string)obj.Sender != "")
                    {
                        MessengerInstance.Send(new NotificationMessage<ObservableCollection<ModbusSetting>>(ModbusSettingParameter, Constants.ValidateIOConsumption), Constants.ValidateIOConsumption);
                    }
                    else if (!Constants.bisWithinMemoryRange)
                    {
                        // Out of range: a size parameter whose own out-of-range flag is clear
                        // accepts its new value, and every other changed parameter is reset to its
                        // actual value. Example: Size of read data with ParameterValue 40 and
                        // ActualValue 32 keeps 40 if the read flag is clear, but goes back to 32
                        // if it is set.
                        foreach (ModbusSetting item in ModbusSettingParameter)
                        {
                            if (!Constants.bIsSizeOfReadMomoryOutOfRange && item.ParameterName == Constants.SizeofReadData)
                            {
                                item.ActualValue = item.ParameterValue;
                            }
                            else if (!Constants.bIsSizeOfWriteMomoryOutOfRange && item.ParameterName == Constants.SizeofWriteData)
                            {
                                item.ActualValue = item.ParameterValue;
                            }
                            if (item.ParameterValue != item.ActualValue)
                                item.ParameterValue = item.ActualValue;
                        }
                        // Both flags are cleared after each rollback so they do not affect the
                        // next apply.
                        Constants.bIsSizeOfReadMomoryOutOfRange = false;
                        Constants.bIsSizeOfWriteMomoryOutOfRange = false;
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Works on the current list and ignores the message content; the handler is registered
        /// under the UpdateModbusSettingAllData token, and the notification text chooses commit or
        /// revert.
        /// </summary>
        private void UpdateModbusSettingAllData(NotificationMessage<ObservableCollection<ModbusSetting>> obj)
        {
            try
            {
                if (obj.Notification is Constants.UpdateModbusSettingAllData)
                {
                    // Commit: the edited value becomes the actual value for every parameter.
                    ModbusSettingParameter.ToList().ForEach(x => { x.ActualValue = x.ParameterValue; });
                }
                else if (obj.Notification is "RevertModbusSettingAllData")
                {
                    // Revert: every edited value goes back to the actual value, and the list is
                    // then sent on under the revert token so other recipients can refresh.
                    ModbusSettingParameter.ToList().ForEach(x => { x.ParameterValue = x.ActualValue; });

                    MessengerInstance.Send(new NotificationMessage<ObservableCollection<ModbusSetting>>(ModbusSettingParameter, "RevertModbusSettingAllData"), "RevertModbusSettingAllData");
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        #endregion

        #region "Data Members"
        /// <summary>
        /// Backing fields for the two bindable properties, set through Set so that property change
        /// notifications are raised.
        /// </summary>
        ObservableCollection<ModbusSetting> modbusSettingParameter;
        ModbusSetting selectedSettingParameter;
        #endregion
    }
}
