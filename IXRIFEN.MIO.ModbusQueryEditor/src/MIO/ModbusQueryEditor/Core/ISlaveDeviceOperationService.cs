/*
 * Contract for choosing the station number, ID and parameter list of the next slave device, given
 * the devices that already exist.
 */
using IXRIFEN.MIO.DataControl.Models.ModbusEditor;
using System.Collections.Generic;

namespace IXRIFEN.MIO.ModbusQueryEditor.Core
{
    public interface ISlaveDeviceOperationService
    {
        SlaveDevice GetNextSlaveDevice(IReadOnlyCollection<SlaveDevice> preExistSlaveDevices);
    }
}
