/*
 * Picks the next free slave device slot out of sixteen stations. The station number is the lowest
 * of 1 to 16 not found as digits in an existing station name, and the station ID is the lowest gap
 * in the existing IDs. The parameter list number follows from the station number. When all sixteen
 * numbers are taken, null is returned.
 */
using IXRIFEN.MIO.DataControl.Models.ModbusEditor;
using IXRIFEN.MIO.ModbusQueryEditor.Core;
using IXRIFEN.MIO.ModbusQueryEditor.Properties;
using IXRIFEN.MIO.ModbusQueryEditor.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace IXRIFEN.MIO.ModbusQueryEditor.Services
{
    public class SlaveDeviceOperationService : ISlaveDeviceOperationService
    {
        /// <summary>
        /// Candidate station numbers 1 through 16.
        /// </summary>
        private readonly IList<int> AllStations;
        /// <summary>
        /// Parameter list number for station 1; station n gets this value plus n minus 1.
        /// </summary>
        private int defaultParameterlistNumber = 22;
        public SlaveDeviceOperationService()
        {
            AllStations = Enumerable.Range(1, 16).ToList();
        }

        public SlaveDevice GetNextSlaveDevice(IReadOnlyCollection<SlaveDevice> preExistSlaveDevices)
        {
            // With no collection at all, the device is station 1 with ID 1 and parameter list 22.
            if (preExistSlaveDevices == null)
                return new SlaveDevice(string.Format(Constants.StationNameFormat, 1), 1, defaultParameterlistNumber,
                    string.Format(Resources.StationNameFormat, 1));

            var stationNumbers = GetStationNumber(preExistSlaveDevices.Select(x => x.StationName));
            // FirstOrDefault gives 0 when every number from 1 to 16 is taken, and the null return
            // below relies on that.
            var firstStationNumber = AllStations.Except(stationNumbers).FirstOrDefault();

            if (firstStationNumber > 16 || firstStationNumber == 0)
                return null;

            var newStationID = GetStationID(preExistSlaveDevices.Select(x => x.StationID));

            // Example: if stations 1 and 2 exist, firstStationNumber is 3 and the parameter list
            // is 22 + 3 - 1 = 24.
            return new SlaveDevice(string.Format(Constants.StationNameFormat, firstStationNumber), newStationID,
                defaultParameterlistNumber + firstStationNumber - 1, string.Format(Resources.StationNameFormat, firstStationNumber));
        }

        private static List<int> GetStationNumber(IEnumerable<string> existingStationName)
        {
            var stationNumberList = new List<int>();
            foreach (var station in existingStationName)
            {
                // Takes the first run of digits, e.g. "Station 12" gives 12; names without digits
                // give an empty string, fail TryParse and are skipped.
                var stationNumberText = Regex.Match(station, @"\d+").Value;
                if (int.TryParse(stationNumberText, out int stationNumber))
                {
                    stationNumberList.Add(stationNumber);
                }
            }
            stationNumberList.Sort();
            return stationNumberList;
        }

        private static int GetStationID(IEnumerable<int> existingStationIDs)
        {
            existingStationIDs = existingStationIDs.OrderBy(o => o);
            var existingStationIDCount=existingStationIDs.Count();

            // Also covers an empty collection, so the ElementAt calls below always have at least
            // one element.
            if (!existingStationIDs.Contains(1))
                return 1;

            // Returns the first gap above a used ID, e.g. {1, 2, 4} gives 3; duplicates differ by
            // 0 and count as no gap, so {1, 1, 2} gives 3.
            for (var i = 0; i < existingStationIDCount - 1; i++)
            {
                if (existingStationIDs.ElementAt(i + 1) - existingStationIDs.ElementAt(i) > 1)
                    return existingStationIDs.ElementAt(i) + 1;
            }
            // With no gap the result is the largest ID plus one, e.g. {1, 2, 3} gives 4.
            return existingStationIDs.ElementAt(existingStationIDCount - 1) + 1;
        }
    }
}
