/*
 * Computes an IW (read) or QW (write) memory area and a running offset for each Modbus query, then
 * flattens every group's queries into value strings collected in mddQueryDetails.
 * GenerateQueryParameter drives the flow: it calls CalculateSizeOfIOConsumption and then
 * CalculateIOMemoryOffset, so the sizes and offsets written onto the ModbusQueries rows are in
 * place before its strings read them. A copy step stores clones of one group's or one query's rows
 * in copyData. A paste helper rebuilds a query from a given set of rows through
 * PopulateQueryDetails, and SendNotoficationQueryUpdate publishes a collection through the MVVM
 * Light messenger.
 */
using CommonServiceLocator;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using IXRIFEN.MIO.DataControl.Models;
using IXRIFEN.MIO.DataControl.Models.ModbusEditor;
using IXRIFEN.MIO.DataControlLogic.Models;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace IXRIFEN.MIO.ModbusQueryEditor.ViewModels
{
    public partial class ModbusQueriesViewModel : ViewModelBase
    {
        /// <summary>
        /// Assigns IOMemoryOffset, IWQWAddress, MemoryType and IOMemoryModuleOffset to every row of
        /// every query whose QueryNo is above zero. It reads SizeOfIW and SizeOfQW from the rows,
        /// so the sizes must already be calculated. IW and QW keep separate running offsets, so
        /// read and write queries are packed independently of each other.
        /// </summary>
        public void CalculateIOMemoryOffset()
        {
            try
            {
                int GroupNo;
                int QueryNo;
                string Value;
                int parameterOffset = 0;

                // Resets both running offsets to their start values and both previous sizes to
                // zero. 256 is only a starting value, so the first query enters the per-group
                // reset below whenever its group number is not 256.
                PreviousQueryIOMemoryOffsetIW = StartIWoffset;
                PreviousQueryIOMemoryOffsetQW = StartQWoffset;
                PreviousQueryIWMemory = 0;
                PreviousQueryQWMemory = 0;
                CurrentGroupNo = 256;

                string iwqwAddress = string.Empty;
                // The setting is matched by its default display text, and its ParameterValue
                // decides below whether offsets restart for each group.
                var executionMethodSetting = ModbusSettingParameter.FirstOrDefault(x => x.ParameterNameDefaultText == "Query execution method");
                CurrentGroupNo = 256;

                // Tags every row of a query with its memory area, based on that query's function
                // code. FC01 to FC04 are reads and map to IW. Any other value maps to QW, and the
                // ordering in the next loop depends on this tag.
                foreach (var FunctionCodeItem in ModbusQueries.Where(x => x.QueryNo > 0 && x.Name == "Function code").ToList())
                {
                    if (FunctionCodeItem.Value == "Read Coils (FC01)" || FunctionCodeItem.Value == "Read Discrete Inputs (FC02)" || FunctionCodeItem.Value == "Read Holding Registers (FC03)" || FunctionCodeItem.Value == "Read Input Registers (FC04)")
                    {
                        ModbusQueries.Where(x => x.GroupNo == FunctionCodeItem.GroupNo && x.QueryNo == FunctionCodeItem.QueryNo).ToList().ForEach(x => x.MemoryType = "IW");
                    }
                    else
                    {
                        ModbusQueries.Where(x => x.GroupNo == FunctionCodeItem.GroupNo && x.QueryNo == FunctionCodeItem.QueryNo).ToList().ForEach(x => x.MemoryType = "QW");
                    }
                }

                // Ordering by MemoryType puts all IW queries before all QW queries. Within each
                // area, queries follow group and then query number, so each query's offset depends
                // only on the earlier queries of the same area.
                foreach (var queryData in ModbusQueries.Where(x => x.QueryNo > 0 && x.Name == "Function code").OrderBy(x => x.MemoryType).ThenBy(x => x.GroupNo).ThenBy(x => x.QueryNo).Where(x => x.Name == "Function code" && x.QueryNo > 0))
                {
                    GroupNo = queryData.GroupNo;
                    QueryNo = queryData.QueryNo;
                    Value = queryData.Value;

                    // With execution method "2", each new group restarts both areas at their start
                    // offsets, so every group maps into the same address range instead of
                    // following the previous group.
                    if (executionMethodSetting.ParameterValue == "2")
                    {
                        if (CurrentGroupNo != GroupNo)
                        {
                            CurrentGroupNo = GroupNo;
                            PreviousQueryIOMemoryOffsetIW = StartIWoffset;
                            PreviousQueryIOMemoryOffsetQW = StartQWoffset;
                            PreviousQueryIWMemory = 0;
                            PreviousQueryQWMemory = 0;
                        }
                    }

                    var querydatafc = ModbusQueries.Where(x => x.GroupNo == GroupNo && x.QueryNo == QueryNo).FirstOrDefault();
                    if (querydatafc != null)
                    {
                        if (Value == "Read Coils (FC01)" || Value == "Read Discrete Inputs (FC02)" || Value == "Read Holding Registers (FC03)" || Value == "Read Input Registers (FC04)")
                        {
                            // A previous size of zero is read as "no earlier query in this area",
                            // so the offset returns to StartIWoffset. Otherwise the new offset is
                            // the previous offset plus the previous size. Example: with
                            // StartIWoffset 0, a first query of size 4 gets 0 and a second query
                            // gets 0 + 4 = 4.
                            if (PreviousQueryIWMemory == 0)
                            {
                                parameterOffset = StartIWoffset;
                                PreviousQueryIOMemoryOffsetIW = StartIWoffset;
                            }
                            else
                            {
                                parameterOffset = PreviousQueryIOMemoryOffsetIW + PreviousQueryIWMemory;
                                PreviousQueryIOMemoryOffsetIW = PreviousQueryIOMemoryOffsetIW + PreviousQueryIWMemory;
                            }
                            PreviousQueryIWMemory = querydatafc.SizeOfIW;
                            // The range is inclusive of both ends. Continuing the example, offset
                            // 4 with SizeOfIW 2 gives "IW4 - IW5".
                            iwqwAddress = "IW" + parameterOffset.ToString() + " - IW" + (parameterOffset + querydatafc.SizeOfIW - 1).ToString();
                        }
                        else if (Value == "Write Single Coil (FC05)" || Value == "Write Single Register (FC06)" || Value == "Write Multiple Coils (FC15)" || Value == "Write Multiple Registers (FC16)")
                        {
                            // Same accumulation as the IW branch, using the QW counters and
                            // StartQWoffset. The write function codes listed here are FC05, FC06,
                            // FC15 and FC16.
                            if (PreviousQueryQWMemory == 0)
                            {
                                parameterOffset = StartQWoffset;
                                PreviousQueryIOMemoryOffsetQW = StartQWoffset;
                            }
                            else
                            {
                                parameterOffset = PreviousQueryIOMemoryOffsetQW + PreviousQueryQWMemory;
                                PreviousQueryIOMemoryOffsetQW = PreviousQueryIOMemoryOffsetQW + PreviousQueryQWMemory;
                            }
                            PreviousQueryQWMemory = querydatafc.SizeOfQW;
                            iwqwAddress = "QW" + parameterOffset.ToString() + " - QW" + (parameterOffset + querydatafc.SizeOfQW - 1).ToString();
                        }
                    }

                    // Every parameter row of the query receives the same offset and address text,
                    // so any row can later supply them, as the "Selective mapping" row does in
                    // GenerateQueryParameter.
                    foreach (var queryParameterData in ModbusQueries.Where(x => x.GroupNo == GroupNo && x.QueryNo == QueryNo).ToList())
                    {
                        queryParameterData.IOMemoryOffset = parameterOffset;
                        queryParameterData.IWQWAddress = iwqwAddress;

                        if (queryParameterData.MemoryType == "IW")
                        {
                            // The module offset is the area offset minus half the module's IW
                            // offset, using integer division. Example: offset 10 with
                            // ModuleOffsetIW 8 gives 10 - 4 = 6.
                            queryParameterData.IOMemoryModuleOffset = parameterOffset - IOModule.ModuleOffsetIW / 2;
                        }
                        else
                        {
                            queryParameterData.IOMemoryModuleOffset = parameterOffset - IOModule.ModuleOffsetQW / 2;
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Rethrows unchanged, so callers receive the original exception and stack trace.
                throw;
            }
        }

        /// <summary>
        /// Rebuilds mddQueryDetails with one entry per query number from 1 up to each group's
        /// highest number, across groups 1 up to the highest group that has an "Add to cyclic scan"
        /// row. Each entry is named "Query N" and carries the group number, the query number and
        /// the parameter tokens in its Value.
        /// </summary>
        private ObservableCollection<mddQueryData> GenerateQueryParameter()
        {
            try
            {
                // The same collection instance is cleared, refilled and returned. Anything already
                // holding a reference to it sees the new contents.
                mddQueryDetails.Clear();

                if (ModbusQueries.Where(x => x.GroupNo > 0 && x.Name == "Add to cyclic scan").Count() > 0)
                {
                    // The size calculation must run first, because the offset calculation reads
                    // the sizes it produces. The "Selective mapping" case below then reads the
                    // resulting offsets.
                    CalculateSizeOfIOConsumption();
                    CalculateIOMemoryOffset();
                    int selectiveMappingAreaCount = 0;

                    // The highest group number bounds the outer loop. Group numbers that are
                    // skipped in that range are passed over by the check below.
                    int totalGroupIteration = ModbusQueries.Where(x => x.GroupNo > 0 && x.Name == "Add to cyclic scan").Select(x => x.GroupNo).Distinct().Max();

                    if (totalGroupIteration > 0)
                    {
                        for (int GroupCount = 1; GroupCount <= totalGroupIteration; GroupCount++)
                        {
                            if (ModbusQueries.Where(x => x.GroupNo == GroupCount).Count() > 0)
                            {
                                // The highest query number in the group bounds the inner loop, and
                                // every number up to it produces an entry, even when it has no
                                // rows.
                                int totalQueryIteration = ModbusQueries.Where(x => x.GroupNo == GroupCount).ToList().Select(x => x.QueryNo).Distinct().Max();

                                for (int QueryCount = 1; QueryCount <= totalQueryIteration; QueryCount++)
                                {
                                    var data = new mddQueryData();

                                    // N continues counting across groups rather than restarting
                                    // for each group. Example: if group 1 produced two entries,
                                    // the first query of group 2 becomes "Query 3".
                                    var totalGenerateDataCount = mddQueryDetails.Count();

                                    // A query number with no rows still adds an entry with an
                                    // empty Value, which keeps the "Query N" numbering contiguous.
                                    if (ModbusQueries.Where(x => x.GroupNo == GroupCount && x.QueryNo == QueryCount).Distinct().Count() <= 0)
                                    {
                                        data.QueryNo = string.Format("Query {0}", totalGenerateDataCount + 1);
                                        data.Value = "";
                                    }
                                    else
                                    {
                                        // Rows that exist start their Value with the group number
                                        // and then the query number, before any parameter tokens.
                                        data.Value = AddSpaceDelimitedString(data.Value, GroupCount.ToString());
                                        data.Value = AddSpaceDelimitedString(data.Value, QueryCount.ToString());
                                    }

                                    var querylist = ModbusQueries.Where(x => x.GroupNo == GroupCount && x.QueryNo == QueryCount).ToList();
                                    // Tokens are appended in the order the rows appear in
                                    // ModbusQueries, not in the order of the cases below. Rows
                                    // with any other name add nothing.
                                    foreach (var query in querylist)
                                    {
                                        data.QueryNo = string.Format("Query {0}", totalGenerateDataCount + 1);
                                        switch (query.Name)
                                        {
                                            case "Add to cyclic scan":
                                                data.Value = AddSpaceDelimitedString(data.Value, query.Id.ToString());
                                                break;

                                            case "Slave device":
                                                // The null-conditional passes null on when the slave
                                                // device Id is null, instead of throwing at this
                                                // point.
                                                data.Value = AddSpaceDelimitedString(data.Value, query.Id?.ToString());
                                                break;
                                            case "Function code":

                                                data.Value = AddSpaceDelimitedString(data.Value, query.Id.ToString());
                                                break;
                                            case "Starting address":
                                                data.Value = AddSpaceDelimitedString(data.Value, query.Value);
                                                break;
                                            case "Quantity":
                                                data.Value = AddSpaceDelimitedString(data.Value, query.Value);
                                                break;
                                            case "Byte swapping":
                                                data.Value = AddSpaceDelimitedString(data.Value, query.Id.ToString());
                                                break;
                                            case "Selective mapping":
                                                // Selective mapping adds four tokens in this order:
                                                // the query's IW/QW offset, the selection Id, the
                                                // mapping-area data built from
                                                // SelectingMappingAddress, and the module offset.
                                                data.Value = AddSpaceDelimitedString(data.Value, query.IOMemoryOffset.ToString());
                                                data.Value = AddSpaceDelimitedString(data.Value, query.Id.ToString());
                                                var selectiveMappingData = SelectiveMappingDataAsMappingOffsetData(query.SelectingMappingAddress, out selectiveMappingAreaCount);
                                                data.Value = AddSpaceDelimitedString(data.Value, selectiveMappingData);
                                                data.Value = AddSpaceDelimitedString(data.Value, query.IOMemoryModuleOffset.ToString());
                                                break;
                                        }
                                    }
                                    mddQueryDetails.Add(data);
                                }
                            }
                        }
                    }
                }

                return mddQueryDetails;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Sends the collection with the token "UpdateModbusQueryData". Only recipients registered
        /// for this message type with that same token receive it.
        /// </summary>
        private void SendNotoficationQueryUpdate(ObservableCollection<mddQueryData> QueryParameter)
        {
            MessengerInstance.Send<NotificationMessage<ObservableCollection<mddQueryData>>>(new NotificationMessage<ObservableCollection<mddQueryData>>(QueryParameter, "UpdateModbusQueryData"), "UpdateModbusQueryData");
        }

        private void CopyGroupQueryData()
        {
            try
            {
                copyData = new CopyModbusGroupQuery();
                // A selected row with QueryNo 0 stands for a whole group, so the entire group is
                // copied. Any other row copies just its own query.
                copyData.IsGroupCopy = SelectedQueryItem.QueryNo == 0 ? true : false;
                copyData.GroupNo = SelectedQueryItem.GroupNo;
                copyData.QueryNo = SelectedQueryItem.QueryNo;

                if (copyData.IsGroupCopy)
                {
                    copyData.CopieddModbusQueries = new ObservableCollection<ModbusQuery>();

                    // Stores the results of each row's Clone rather than the live rows, which
                    // copyData keeps until the next copy replaces it.
                    foreach (var item in ModbusQueries.Where(x => x.GroupNo == copyData.GroupNo).ToList().ConvertAll(x => (ModbusQuery)x.Clone()))
                    {
                        copyData.CopieddModbusQueries.Add(item);
                    }
                }
                else
                {
                    copyData.CopieddModbusQueries = new ObservableCollection<ModbusQuery>();

                    foreach (var item in ModbusQueries.Where(x => x.GroupNo == copyData.GroupNo && x.QueryNo == copyData.QueryNo).ToList().ConvertAll(x => (ModbusQuery)x.Clone()))
                    {
                        copyData.CopieddModbusQueries.Add(item);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Collects one query's parameters from the given rows into a QueryDataParameters and
        /// passes them to PopulateQueryDetails as the target groupNo and queryNo.
        /// </summary>
        private void SupportPasteQuery(ObservableCollection<ModbusQuery> finaldata, int groupNo, int queryNo)
        {
            try
            {
                var pastedataPramaeters = new QueryDataParameters();
                pastedataPramaeters.GroupNo = groupNo.ToString();
                pastedataPramaeters.QueryNo = queryNo.ToString();

                foreach (var item in finaldata)
                {
                    // Rows are matched on EditMethod.ParentValue, not on Name as in
                    // GenerateQueryParameter.
                    string ParameterName = item.EditMethod.ParentValue;
                    switch (ParameterName)
                    {
                        case "Add to cyclic scan":
                            {
                                pastedataPramaeters.AddToCyclicSelected = item.Id;
                                break;
                            }
                        case "Slave device":
                            {
                                pastedataPramaeters.SlaveDeviceSelected = item.Id;
                                break;
                            }
                        case "Function code":
                            {
                                pastedataPramaeters.FunctionCodeSelected = item.Id;
                                break;
                            }
                        case "Starting address":
                            {
                                pastedataPramaeters.StartingAddress = item.Value;
                                break;
                            }
                        case "Quantity":
                            {
                                pastedataPramaeters.Quantity = item.Value;
                                break;
                            }
                        case "Byte swapping":
                            {
                                pastedataPramaeters.ByteSwapping = item.Id;
                                break;
                            }
                        case "Selective mapping":
                            {
                                pastedataPramaeters.SelectiveMapping = item.Id;
                                var selectiveMappingAreaCount = 0;
                                var selectiveMappingData = SelectiveMappingDataAsMappingOffsetData(item.SelectingMappingAddress, out selectiveMappingAreaCount);
                                // The mapping data is split on single spaces and must yield at
                                // least eight integer tokens: start and end offsets for four areas
                                // in turn. Fewer tokens throw an IndexOutOfRangeException, and
                                // non-numeric tokens throw a FormatException.
                                var arraySelectiveMappingData = selectiveMappingData.Split(' ');
                                pastedataPramaeters.SelectiveMappingData.StartOffsetMappingArea1 = int.Parse(arraySelectiveMappingData[0]);
                                pastedataPramaeters.SelectiveMappingData.EndOffsetMappingArea1 = int.Parse(arraySelectiveMappingData[1]);
                                pastedataPramaeters.SelectiveMappingData.StartOffsetMappingArea2 = int.Parse(arraySelectiveMappingData[2]);
                                pastedataPramaeters.SelectiveMappingData.EndOffsetMappingArea2 = int.Parse(arraySelectiveMappingData[3]);
                                pastedataPramaeters.SelectiveMappingData.StartOffsetMappingArea3 = int.Parse(arraySelectiveMappingData[4]);
                                pastedataPramaeters.SelectiveMappingData.EndOffsetMappingArea3 = int.Parse(arraySelectiveMappingData[5]);
                                pastedataPramaeters.SelectiveMappingData.StartOffsetMappingArea4 = int.Parse(arraySelectiveMappingData[6]);
                                pastedataPramaeters.SelectiveMappingData.EndOffsetMappingArea4 = int.Parse(arraySelectiveMappingData[7]);
                                break;
                            }
                    }
                }
                // Every field parsed here must hold integer text by now, filled from a matching
                // row, or int.Parse throws and the exception leaves through the rethrowing catch.
                // FunctionCodeSelected is passed on as text.
                PopulateQueryDetails(int.Parse(pastedataPramaeters.GroupNo), int.Parse(pastedataPramaeters.QueryNo), int.Parse(pastedataPramaeters.AddToCyclicSelected), int.Parse(pastedataPramaeters.SlaveDeviceSelected), pastedataPramaeters.FunctionCodeSelected, int.Parse(pastedataPramaeters.StartingAddress), int.Parse(pastedataPramaeters.Quantity), int.Parse(pastedataPramaeters.ByteSwapping), int.Parse(pastedataPramaeters.SelectiveMapping), pastedataPramaeters.SelectiveMappingData);
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
