/*
 * Keeps the grid of slave devices (stations) in step with messages from other parts of the editor,
 * and sends the changed collection back out over the MVVM Light messenger. An add asks the
 * operation service for the next device and inserts it at the index taken from the digits in its
 * station name. A delete is first sent out for validation and only runs when an
 * "AllowToDeleteSlaveDevice" reply arrives with true. An edit works in pairs: SlaveDeviceEditStart
 * copies the selected row, and SlaveDeviceEditEnd checks the grid value against that copy,
 * reverting duplicates or IDs outside 1–247.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using IXRIFEN.MIO.DataControl.Models.ModbusEditor;
using IXRIFEN.MIO.DataControl.Repositories;
using IXRIFEN.MIO.Infrastructure;
using IXRIFEN.MIO.ModbusQueryEditor.Commands;
using IXRIFEN.MIO.ModbusQueryEditor.Core;
using IXRIFEN.MIO.ModbusQueryEditor.Properties;
using IXRIFEN.MIO.ModbusQueryEditor.Services;
using IXRIFEN.MIO.ModbusQueryEditor.Utilities;
using Constants = IXRIFEN.MIO.ModbusQueryEditor.Utilities.Constants;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Input;

namespace IXRIFEN.MIO.ModbusQueryEditor.ViewModels
{
    public class SlaveDevicesViewModel : ViewModelBase
    {
        #region SlaveDevices Definitions

        private readonly ILogMessageRepository logMessageRepository;
        private readonly ISlaveDeviceOperationService slaveDeviceOperationService;
        private ObservableCollection<SlaveDevice> slaveDevices;
        /// <summary>
        /// Copy of the row taken when an edit starts; while it is null, SlaveDeviceEditEnd returns
        /// at once, and it is reset to null only when the list is reloaded.
        /// </summary>
        private SlaveDevice editingSlaveDevice;
        private SlaveDevice selectedSlaveDevice;
        private ICustomDialogService customDialogService;
        /// <summary>
        /// Replaced wholesale by SelectedItemsCommand; Delete and validateDeleteSlaveDevice both
        /// act on this list rather than on SelectedSlaveDevice.
        /// </summary>
        public List<SlaveDevice> SelectedItems { get; set; } = new List<SlaveDevice>();
        #endregion

        public SlaveDevicesViewModel(ISlaveDeviceOperationService slaveDeviceOperationService, ILogMessageRepository logMessageRepository, ICustomDialogService customDialogService)
        {
            this.logMessageRepository = logMessageRepository;
            this.customDialogService = customDialogService;
            this.slaveDeviceOperationService = slaveDeviceOperationService;
            SlaveDevices = new ObservableCollection<SlaveDevice>();
            CellEditStartCommand = new RelayCommand(SlaveDeviceEditStart, () => true);
            CellEditEndCommand = new RelayCommand(SlaveDeviceEditEnd, () => true);
            // Registered without a token, so it receives string notifications sent without a
            // token, and AddOrDeleteSlaveDevice picks the action by the Notification text.
            MessengerInstance.Register<NotificationMessage<string>>(this, AddOrDeleteSlaveDevice);
            MessengerInstance.Register<NotificationMessage<SlaveDevice>>(this, "DiscardChanges", DiscardSlaveDeviceChanges);
            MessengerInstance.Register<NotificationMessage<ObservableCollection<SlaveDevice>>>(this, "LoadSlaveDevices", LoadSlaveDevices);
            MessengerInstance.Register<NotificationMessage<bool>>(this, "AllowToDeleteSlaveDevice", AllowToDeleteSlaveDevice);
        }

        #region Slave Device properties
        public ICommand CellEditStartCommand { get; set; }
        public ICommand CellEditEndCommand { get; set; }

        public ObservableCollection<SlaveDevice> SlaveDevices
        {
            get { return slaveDevices; }
            set
            {
                Set(() => SlaveDevices, ref slaveDevices, value);
            }
        }

        public SlaveDevice SelectedSlaveDevice
        {
            get { return selectedSlaveDevice; }
            set { Set(() => SelectedSlaveDevice, ref selectedSlaveDevice, value); }
        }

        public ICommand SelectedItemsCommand
        {
            get
            {
                // Each get builds a new command; the callback casts the grid's selection to
                // SlaveDevice, and ToList throws InvalidCastException if any selected item is
                // another type.
                return new SelectedRows((list) => {
                    SelectedItems.Clear();
                    IEnumerable<SlaveDevice> query = ((IList)list).Cast<SlaveDevice>();
                    SelectedItems = query.ToList();
                });
            }
        }
        #endregion

        #region Slave Device Methods

        /// <summary>
        /// Load slave devices when slave ids are changed in online editing mode
        /// </summary>
        /// <param name="listSalveDevices"></param>
        private void LoadSlaveDevices(NotificationMessage<ObservableCollection<SlaveDevice>> listSalveDevices)
        {
            try
            {
                foreach (var item in listSalveDevices.Content)
                {
                    int number = 0;
                    // Takes the first run of digits in the name, so "Station 07" gives 7 and
                    // becomes "Station 7"; a name with no digits yields an empty match, TryParse
                    // fails and the name is kept.
                    if (int.TryParse(Regex.Match(item.StationName, @"\d+").Value, out number))
                    {
                        item.StationName = "Station " + number;
                        item.DisplayStationName = string.Format(Resources.StationNameFormat, number);
                    }
                }
                // Drops any pending edit so a later SlaveDeviceEditEnd does not compare against a
                // row from the replaced list.
                editingSlaveDevice = null;
                SlaveDevices = new ObservableCollection<SlaveDevice>(listSalveDevices.Content);
            }
            catch (Exception)
            {
                throw;
            }
        }

        private void AllowToDeleteSlaveDevice(NotificationMessage<bool> obj)
        {
            try
            {
                // True lets the delete go ahead, with the Notification text passed to Delete as
                // the user name for its log entries; false only shows error M004.
                if (obj.Content)
                {
                    Delete(obj.Notification);
                }
                else
                {
                    // Show error message
                    customDialogService.ShowMessageBox(Resources.ErrorMessageContent_M004, Resources.Error, MIOMessageBoxButtons.OK);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Remove or add slave device based on the discard changes
        /// </summary>
        /// <param name="obj"></param>
        private void DiscardSlaveDeviceChanges(NotificationMessage<SlaveDevice> obj)
        {
            try
            {
                // Contains, not equality, so any notification text holding "Add" restores the
                // device.
                if (obj.Notification.Contains("Add"))
                {
                    // Matched by Number: a device still in the grid only gets its StationID
                    // restored, while a missing one is recreated.
                    SlaveDevice existingDevice = SlaveDevices.FirstOrDefault(x => x.Number == obj.Content.Number);
                    if (existingDevice == null)
                    {
                        // Here StationName holds only the station number, e.g. "3" gives index 2
                        // and name "Station 3"; a non-numeric value throws FormatException, and an
                        // index past the end of the grid throws ArgumentOutOfRangeException.
                        SlaveDevices.Insert(Convert.ToInt32(obj.Content.StationName) - 1, new SlaveDevice("Station " + obj.Content.StationName, obj.Content.StationID, obj.Content.Number, obj.Content.DisplayStationName));
                    }
                    else
                    {
                        existingDevice.StationID = obj.Content.StationID;
                    }
                }
                else if (obj.Notification.Contains("Delete"))
                {
                    // Single throws if no row, or more than one row, has that Number.
                    SlaveDevices.Remove(SlaveDevices.Where(i => i.Number == obj.Content.Number).Single());
                }
                // Sent after either branch, and also when the notification matches neither.
                MessengerInstance.Send(new NotificationMessage<ObservableCollection<SlaveDevice>>(SlaveDevices, "UpdateChangesAfterDiscard"), "Update SlaveDevices for Modbus Queries");
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Apply the slave device final Changes
        /// </summary>
        public void ApplySlaveDeviceChanges()
        {
            // Commits any pending edit first, so the broadcast collection includes the edited
            // StationID.
            SlaveDeviceEditEnd();
            MessengerInstance.Send(new NotificationMessage<ObservableCollection<SlaveDevice>>(SlaveDevices, "Update SlaveDevices for Modbus Queries"), "Update SlaveDevices for Modbus Queries");
        }

        /// <summary>
        /// Add or delete slave devices
        /// </summary>
        /// <param name="notificationMessage"></param>
        private void AddOrDeleteSlaveDevice(NotificationMessage<string> notificationMessage)
        {
            try
            {
                // Exact text matches; any other notification is ignored, and Content carries the
                // user name used in log messages.
                if (notificationMessage.Notification == "Add Slave Device")
                {
                    Add(notificationMessage.Content);
                }
                else if (notificationMessage.Notification == "Delete Slave Device")
                {
                    // Does not delete here; the actual removal happens later in
                    // AllowToDeleteSlaveDevice once the reply arrives.
                    validateDeleteSlaveDevice(notificationMessage.Content);
                } else if (notificationMessage.Notification == "Apply Slave Devices Changes")
                {
                    ApplySlaveDeviceChanges();
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Add slave device to Slave Device Grid
        /// </summary>
        /// <param name="name">Logged in user name</param>
        public void Add(string name = "")
        {
            try
            {
                // Ends edit action on the existing selected row, and puts the new row at the end of the Slave Device grid
                SlaveDeviceEditEnd();
                SlaveDevice newDevice = null;
                // An empty grid passes null to the service and appends the result, so no index is
                // computed.
                if (SlaveDevices.Count == 0)
                {
                    newDevice = slaveDeviceOperationService.GetNextSlaveDevice(null);
                    SlaveDevices.Add(newDevice);
                    MessengerInstance.Send(new NotificationMessage<SlaveDevice>(newDevice, "InsertOrUpdateSlaveDeviceValues"), "InsertOrUpdateSlaveDeviceValues");
                    logMessageRepository.AddNewMessage(string.Format(Resources.SlaveDeviceAddMessage, newDevice.StationName, name), MessageTypes.Info);
                    return;
                }
                // The service gets a read-only snapshot, so it cannot change the bound collection.
                var slaveDeviceList = SlaveDevices.ToList().AsReadOnly();
                newDevice = slaveDeviceOperationService.GetNextSlaveDevice(slaveDeviceList);

                // A null result means no further device can be added, and message M001 is shown.
                if (newDevice == null)
                {
                    customDialogService.ShowMessageBox(Resources.ErrorMessageContent_M001, Resources.Error, MIOMessageBoxButtons.OK);
                    return;
                }

                int slaveDeviceIndex;
                // The position comes from the station number, e.g. "Station 4" is inserted at
                // index 3; a name without digits inserts, sends and logs nothing.
                if (int.TryParse(Regex.Match(newDevice.StationName, @"\d+").Value, out slaveDeviceIndex))
                {
                    slaveDeviceIndex = slaveDeviceIndex - 1;

                    SlaveDevices.Insert(slaveDeviceIndex, newDevice);
                    MessengerInstance.Send(new NotificationMessage<SlaveDevice>(newDevice, "InsertOrUpdateSlaveDeviceValues"), "InsertOrUpdateSlaveDeviceValues");
                    logMessageRepository.AddNewMessage(string.Format(Resources.SlaveDeviceAddMessage, newDevice.StationName, name), MessageTypes.Info);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Delete slave device from Slave Device Grid
        /// </summary>
        /// <param name="name">Logged in user name</param>
        public void Delete(string name = "")
        {
            try
            {
                List<string> deletedStationNames = new List<string>();
                string station = "";
                // With devices but no selection the user is asked to select one; the next check is
                // reached only when the grid is empty.
                if (SlaveDevices.Count > 0 && SelectedItems.Count <= 0)
                {
                    // prompt for selection
                    customDialogService.ShowMessageBox(IXRIFEN.MIO.ModbusQueryEditor.Properties.Resources.SelectTheSlaveDeviceToDelete, Resources.Warning, MIOMessageBoxButtons.OK);
                    return;
                }

                if (SelectedItems.Count <= 0)
                {
                    // prompt for selection
                    customDialogService.ShowMessageBox(Resources.NoSlaveDeviceFound, Resources.Warning, MIOMessageBoxButtons.OK);
                    return;
                }
               

                // Builds the names for the prompt, e.g. "Station 1, Station 3".
                foreach (var item in SelectedItems)  // loop through List values  
                {

                    deletedStationNames.Add(item.StationName);
                    if (station == "")
                    {
                        station = item.StationName;
                    }
                    else
                    {
                        station = station + ", " + item.StationName;
                    }
                }
                // ShowMessageBox returns a nullable bool, and both null and false leave the grid
                // unchanged.
                bool? deleteConfirm = customDialogService.ShowMessageBox(string.Format(Resources.DeleteStation, station), "Warning", MIOMessageBoxButtons.OKCancel);

                // Deletes the existing row from the grid
                if (deleteConfirm.HasValue && deleteConfirm.Value)
                {
                    // The DeleteSlaveDevice message goes out before any row is removed and carries
                    // a copy of the selection.
                    MessengerInstance.Send(new NotificationMessage<ObservableCollection<SlaveDevice>>(new ObservableCollection<SlaveDevice>(SelectedItems), "DeleteSlaveDevice"), "DeleteSlaveDevice");
                    foreach (string StationName in deletedStationNames)
                    {
                        // Rows are removed by StationName, so Single throws if no row or several
                        // rows carry that name.
                        SlaveDevices.Remove(SlaveDevices.Where(i => i.StationName == StationName).Single());
                        logMessageRepository.AddNewMessage(string.Format(Resources.SlaveDeviceDeleteMessage, StationName, name), MessageTypes.Info);
                    }
                }

            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Validate Delete Slave device
        /// </summary>
        /// <param name="name"></param>
        public void validateDeleteSlaveDevice(string name = "") {
            // Only asks for validation; the name travels as the Notification text of the message.
            MessengerInstance.Send(new NotificationMessage<ObservableCollection<SlaveDevice>>(new ObservableCollection<SlaveDevice>(SelectedItems), name), "ValidateDeleteSlaveDevice");
        }


        /// <summary>
        /// To save the orginal value of station id before edit.
        /// </summary>
        public void SlaveDeviceEditStart()
        {
            try
            {
                // With no selected row nothing is copied, so the matching SlaveDeviceEditEnd does
                // nothing.
                if (SelectedSlaveDevice != null)
                {
                    // Making a copy of the existing selected row
                    editingSlaveDevice = new SlaveDevice(selectedSlaveDevice.StationName, selectedSlaveDevice.StationID, selectedSlaveDevice.Number, selectedSlaveDevice.DisplayStationName);
                    // Marks the Modbus tab modified as soon as an edit starts, even if the value
                    // ends up unchanged.
                    Constants.bIsModbusTabModified = true;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Checks if the StationID already exists in the grid.
        /// Sets the old value if a duplicate ID is entered
        /// Logs the edit message
        /// </summary>
        public void SlaveDeviceEditEnd()
        {
            try
            {
                // Stays 0 if no row has the copied name; 0 then fails the range check, and the
                // revert finds no row to update.
                int NewStationID = 0;
                if (editingSlaveDevice == null)
                {
                    return;
                }
                // Reads the value the grid wrote into the live row with the same StationName.
                foreach (var item in slaveDevices)
                {
                    if (item.StationName == editingSlaveDevice.StationName)
                    {
                        NewStationID = item.StationID;
                        break;
                    }
                }


                // Example: Station 1 has ID 5 and Station 2 has ID 6; changing Station 2 to 5
                // finds Station 1, reverts Station 2 to 6 and shows M002.
                bool dup = (SlaveDevices.Count(x => x.StationID == NewStationID && x.StationName != editingSlaveDevice.StationName) > 0);
                // 1–247 is the Modbus range for individual slave addresses; an out-of-range ID is
                // reverted without any message.
                if (dup || NewStationID > 247 || NewStationID < 1)
                {
                    // Duplicate or out-of-range ID entered - reverting to the original value.
                    var refer = SlaveDevices.FirstOrDefault(x => x.StationName == editingSlaveDevice.StationName);
                    if(refer != null)
                    {
                        refer.StationID = editingSlaveDevice.StationID;
                    }
                    if (dup)
                    {
                        // Show error message
                        customDialogService.ShowMessageBox(Resources.ErrorMessageContent_M002, Resources.Error, MIOMessageBoxButtons.OK);
                    }
                }
                else
                {
                    // No Duplicate found
                    if (editingSlaveDevice.StationID != NewStationID)
                    {
                        editingSlaveDevice.StationID = NewStationID;
                        // Log the edit message
                        logMessageRepository.AddNewMessage(Resources.SlaveDeviceEditMessage + editingSlaveDevice.StationName, MessageTypes.Info);
                    }
                    // Sends the copy rather than the grid row, and sends it even when the ID did
                    // not change.
                    MessengerInstance.Send(new NotificationMessage<SlaveDevice>(editingSlaveDevice, "InsertOrUpdateSlaveDeviceValues"), "InsertOrUpdateSlaveDeviceValues");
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
