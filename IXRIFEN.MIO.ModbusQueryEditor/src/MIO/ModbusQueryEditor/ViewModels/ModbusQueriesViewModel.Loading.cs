/*
 * Loads Modbus query definitions into the editor, swaps the numbering of two queries inside a
 * group, and builds the I/O mapping summary dialog. Loading parses each space-separated parameter
 * record and feeds the fields to PopulateGroupDetails and PopulateQueryDetails, which fill the
 * shared ModbusQueries collection. AdjustQuery and LoadIoMapData both read and change that
 * collection. Every ModbusQuery row carries a GroupNo, a QueryNo and a Name, and each query spans
 * several rows with different names. The I/O map needs CalculateSizeOfIOConsumption and
 * CalculateIOMemoryOffset to run before its sums and addresses are read.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using IXRIFEN.MIO.DataControl.Models.ModbusEditor;
using IXRIFEN.MIO.ModbusQueryEditor.Properties;
using IXRIFEN.MIO.ModbusQueryEditor.Services;
using IXRIFEN.MIO.ModbusQueryEditor.Views;
using IXRIFEN.MIO.DataControl.Repositories;
using IXRIFEN.MIO.DataControlLogic.Models;

namespace IXRIFEN.MIO.ModbusQueryEditor.ViewModels
{
    public partial class ModbusQueriesViewModel : ViewModelBase
    {
        #region Display_Settings
        /// <summary>
        /// Swaps two queries of one group. Rows numbered queryNoToAdjust take the number
        /// queryNoTobeUpdatedApartFromSelectedQuery, and the neighbour's rows take queryNoToAdjust.
        /// For example, in group 1, adjusting query 2 against 3 turns query 2's rows into query 3
        /// and query 3's rows into query 2. Rows with a null Name are left where they are.
        /// </summary>
        private void AdjustQuery(int groupNo, int queryNoToAdjust, int queryNoTobeUpdatedApartFromSelectedQuery)
        {
            try
            {
                // The rows are gathered into lists first because ModbusQueries is changed below
                // and cannot be changed while the Where over it is being enumerated.
                List<ModbusQuery> neighbourQueryRows = new List<ModbusQuery>();
                List<ModbusQuery> selectedQueryRows = new List<ModbusQuery>();
                foreach (var query in ModbusQueries.Where(x => x.GroupNo == groupNo))
                {
                    if (query.QueryNo == queryNoToAdjust && query.Name != null)
                        selectedQueryRows.Add(query);
                    else if (query.QueryNo == queryNoTobeUpdatedApartFromSelectedQuery && query.Name != null)
                        neighbourQueryRows.Add(query);

                }
                foreach (var query in neighbourQueryRows)
                {
                    // Each row is removed by matching group, query number and name, and only the
                    // first match is taken. The removal must happen before renumbering, because
                    // the match depends on the current QueryNo.
                    if (ModbusQueries.Any(i => i.GroupNo == query.GroupNo && i.QueryNo == query.QueryNo && i.Name == query.Name))
                    {
                        var item = ModbusQueries.Where(i => i.GroupNo == query.GroupNo && i.QueryNo == query.QueryNo && i.Name == query.Name).FirstOrDefault();
                        ModbusQueries.Remove(item);
                    }
                }
                foreach (var query in selectedQueryRows)
                {
                    if (ModbusQueries.Any(i => i.GroupNo == query.GroupNo && i.QueryNo == query.QueryNo && i.Name == query.Name))
                    {
                        var item = ModbusQueries.Where(i => i.GroupNo == query.GroupNo && i.QueryNo == query.QueryNo && i.Name == query.Name).FirstOrDefault();
                        ModbusQueries.Remove(item);
                    }
                }
                // Renumbered rows are added back at the end of the collection, so their position
                // in ModbusQueries changes after a swap. QueryNo is copied into the rule, the
                // options and the selective-mapping entries so that they stay in step with the
                // row. EditMethod itself is read without a null check.
                foreach (var query in neighbourQueryRows)
                {
                    query.QueryNo = queryNoToAdjust;
                    query.SubGroup = string.Format(Resources.QueryNameFormat, queryNoToAdjust);
                    if (query.EditMethod.Rule != null)
                    {
                        query.EditMethod.Rule.QueryNo = queryNoToAdjust;
                    }
                    if (query.EditMethod.Options != null)
                    {
                        foreach (var option in query.EditMethod.Options)
                        {
                            option.QueryNo = queryNoToAdjust;
                        }
                    }
                    if (query.SelectingMappingAddress != null)
                    {
                        foreach (var option in query.SelectingMappingAddress)
                        {
                            option.QueryNo = queryNoToAdjust;
                        }
                    }
                    ModbusQueries.Add(query);
                }
                foreach (var query in selectedQueryRows)
                {
                    query.QueryNo = queryNoTobeUpdatedApartFromSelectedQuery;
                    query.SubGroup = string.Format(Resources.QueryNameFormat, queryNoTobeUpdatedApartFromSelectedQuery);
                    if (query.EditMethod.Rule != null)
                    {
                        query.EditMethod.Rule.QueryNo = queryNoTobeUpdatedApartFromSelectedQuery;
                    }
                    if (query.EditMethod.Options != null)
                    {
                        foreach (var option in query.EditMethod.Options)
                        {
                            option.QueryNo = queryNoTobeUpdatedApartFromSelectedQuery;
                        }
                    }
                    if (query.SelectingMappingAddress != null)
                    {
                        foreach (var option in query.SelectingMappingAddress)
                        {
                            option.QueryNo = queryNoTobeUpdatedApartFromSelectedQuery;
                        }
                    }
                    ModbusQueries.Add(query);
                }


                // This picks the first row that now holds the selected query's new number. It is
                // sent as the new selection and may be null if no such row exists. The query
                // parameters are then rebuilt from the reordered collection and broadcast.
                var q = ModbusQueries.Where(x => x.GroupNo == groupNo && x.QueryNo == queryNoTobeUpdatedApartFromSelectedQuery).FirstOrDefault();
                MessengerInstance.Send<NotificationMessage<ModbusQuery>>(new NotificationMessage<ModbusQuery>(q, "Change Modbus Selection"), "Change Modbus Selection");
                var QueryParameters = GenerateQueryParameter();
                SendNotoficationQueryUpdate(QueryParameters);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Empties ModbusQueries before refilling it. Without the clear, the populate calls would
        /// add rows on top of the existing ones.
        /// </summary>
        private void LoadModbusQueries(ObservableCollection<mddQueryData> queries)
        {

            try
            {
                ModbusQueries.Clear();
                LoadModbusQueriesFromParameters(queries);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Integer division halves the module offsets before the fixed amounts are added. For
        /// example, ModuleOffsetIW 20 gives StartIWoffset 15 and ModuleOffsetQW 10 gives
        /// StartQWoffset 8. LoadIoMapData subtracts the same 5 and 3 again.
        /// </summary>
        private void GetIOModuleData(IOModuleModel IOModuleData)
        {
            try
            {
                this.IOModule = new IOModuleModel();
                this.IOModule = IOModuleData;
                this.StartIWoffset = IOModuleData.ModuleOffsetIW / 2 + 5;
                this.StartQWoffset = IOModuleData.ModuleOffsetQW / 2 + 3;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Clears QueryData but not ModbusQueries, so callers wanting a fresh list go through
        /// LoadModbusQueries. Each record's Value must hold at least 18 space-separated fields. A
        /// shorter record throws IndexOutOfRangeException, and a non-numeric field that is parsed
        /// as an int throws FormatException.
        /// </summary>
        public void LoadModbusQueriesFromParameters(ObservableCollection<mddQueryData> queryDataParameters)
        {
            try
            {

                QueryData.Clear();
                int GroupNo_for_query = 1;
                foreach (var x in queryDataParameters)
                {
                    var queryData = new QueryDataParameters();
                    // Fields 0 to 9 are kept as strings, and fields 10 to 17 are parsed as the
                    // start and end offsets of four selective-mapping areas. A record beginning "1
                    // 2 ..." becomes group 1, query 2.
                    var valueSplit = x.Value.Split(' ');

                    queryData.GroupNo = valueSplit[0];
                    queryData.QueryNo = valueSplit[1];
                    queryData.AddToCyclicSelected = valueSplit[2];
                    queryData.SlaveDeviceSelected = valueSplit[3];
                    queryData.FunctionCodeSelected = valueSplit[4];
                    queryData.StartingAddress = valueSplit[5];
                    queryData.Quantity = valueSplit[6];
                    queryData.ByteSwapping = valueSplit[7];
                    // IOMemoryOffset is stored in QueryData but is not passed to
                    // PopulateQueryDetails below.
                    queryData.IOMemoryOffset = valueSplit[8];
                    queryData.SelectiveMapping = valueSplit[9];
                    queryData.SelectiveMappingData.StartOffsetMappingArea1 = int.Parse(valueSplit[10]);
                    queryData.SelectiveMappingData.EndOffsetMappingArea1 = int.Parse(valueSplit[11]);
                    queryData.SelectiveMappingData.StartOffsetMappingArea2 = int.Parse(valueSplit[12]);
                    queryData.SelectiveMappingData.EndOffsetMappingArea2 = int.Parse(valueSplit[13]);
                    queryData.SelectiveMappingData.StartOffsetMappingArea3 = int.Parse(valueSplit[14]);
                    queryData.SelectiveMappingData.EndOffsetMappingArea3 = int.Parse(valueSplit[15]);
                    queryData.SelectiveMappingData.StartOffsetMappingArea4 = int.Parse(valueSplit[16]);
                    queryData.SelectiveMappingData.EndOffsetMappingArea4 = int.Parse(valueSplit[17]);

                    QueryData.Add(queryData);
                    // The group is populated before its query, and the function code is passed as
                    // text while the other fields are parsed to int.
                    this.PopulateGroupDetails(int.Parse(queryData.GroupNo));
                    this.PopulateQueryDetails(int.Parse(queryData.GroupNo), int.Parse(queryData.QueryNo), int.Parse(queryData.AddToCyclicSelected), int.Parse(queryData.SlaveDeviceSelected), queryData.FunctionCodeSelected, int.Parse(queryData.StartingAddress), int.Parse(queryData.Quantity), int.Parse(queryData.ByteSwapping), int.Parse(queryData.SelectiveMapping), queryData.SelectiveMappingData);
                    GroupNo_for_query++;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Does the same population as LoadModbusQueriesFromParameters, but from records that are
        /// already parsed. It neither clears anything nor adds to QueryData. The total is shown
        /// once, after every record has been added.
        /// </summary>
        public void PopulateQueries(ObservableCollection<QueryDataParameters> queryDataParameters)
        {
            try
            {
                foreach (var item in queryDataParameters)
                {
                    this.PopulateGroupDetails(int.Parse(item.GroupNo));
                    this.PopulateQueryDetails(int.Parse(item.GroupNo), int.Parse(item.QueryNo), int.Parse(item.AddToCyclicSelected), int.Parse(item.SlaveDeviceSelected), item.FunctionCodeSelected, int.Parse(item.StartingAddress), int.Parse(item.Quantity), int.Parse(item.ByteSwapping), int.Parse(item.SelectiveMapping), item.SelectiveMappingData);
                }
                DisplayOfTotalQueries();
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Builds the I/O mapping summary and opens it in a dialog. The two calculations run first
        /// because the sums below read SizeOfIW and SizeOfQW and the per-query loop reads
        /// IWQWAddress.
        /// </summary>
        private void LoadIoMapData()
        {
            try
            {
                this.CalculateSizeOfIOConsumption();
                this.CalculateIOMemoryOffset();
                ModbusIOMapping modbusIOMapping = new ModbusIOMapping();


                // By default the totals add the sizes of every numbered query's "Function code"
                // row across all groups. Rows with QueryNo 0 or below are excluded here and
                // throughout the method.
                modbusIOMapping.totalIW = this.ModbusQueries.Where<ModbusQuery>(x => x.QueryNo > 0 && x.Name == "Function code").ToList<ModbusQuery>().Sum<ModbusQuery>(y => y.SizeOfIW).ToString();
                modbusIOMapping.totalQW = this.ModbusQueries.Where<ModbusQuery>(x => x.QueryNo > 0 && x.Name == "Function code").ToList<ModbusQuery>().Sum<ModbusQuery>(y => y.SizeOfQW).ToString();

                // When the "Query execution method" setting is "2", each total becomes the largest
                // single group's sum instead of the overall sum. For example, group sums of 4 and
                // 10 IW give a totalIW of 10 rather than 14.
                if (this.ModbusSettingParameter.Where<ModbusSetting>(x => x.ParameterNameDefaultText == "Query execution method").FirstOrDefault<ModbusSetting>().ParameterValue == "2")
                {
                    if (this.ModbusQueries.Where<ModbusQuery>(x => x.QueryNo > 0).Count<ModbusQuery>() > 0)
                    {
                        int maximumQueryGroupNo = this.ModbusQueries.Where<ModbusQuery>(x => x.QueryNo > 0).Select<ModbusQuery, int>(x => x.GroupNo).Distinct<int>().Max<int>();


                        // Groups are scanned from 1 up to the highest group number in use. A
                        // missing group sums to 0, and group 1 always seeds the running maximum,
                        // even when its sum is 0.
                        for (int GroupNo = 1; GroupNo <= maximumQueryGroupNo; ++GroupNo)
                        {
                            int GroupSumOfIW = this.ModbusQueries.Where<ModbusQuery>(x => x.QueryNo > 0 && x.Name == "Function code" && x.GroupNo == GroupNo).ToList<ModbusQuery>().Sum<ModbusQuery>(y => y.SizeOfIW);

                            int GroupSumOfQW = this.ModbusQueries.Where<ModbusQuery>(x => x.QueryNo > 0 && x.Name == "Function code" && x.GroupNo == GroupNo).ToList<ModbusQuery>().Sum<ModbusQuery>(y => y.SizeOfQW);

                            if (GroupNo == 1)
                            {
                                modbusIOMapping.totalIW = GroupSumOfIW.ToString();
                                modbusIOMapping.totalQW = GroupSumOfQW.ToString();
                            }
                            if (int.Parse(modbusIOMapping.totalIW) < GroupSumOfIW)
                            {
                                modbusIOMapping.totalIW = GroupSumOfIW.ToString();
                            }
                            if (int.Parse(modbusIOMapping.totalQW) < GroupSumOfQW)
                            {
                                modbusIOMapping.totalQW = GroupSumOfQW.ToString();
                            }
                        }
                    }
                }

                // First throws InvalidOperationException if either size setting is absent.
                modbusIOMapping.settingIW = this.ModbusSettingParameter.Where<ModbusSetting>(x => x.ParameterNameDefaultText == "Size of read data").ToList<ModbusSetting>().First<ModbusSetting>().ParameterValue;
                modbusIOMapping.settingQW = this.ModbusSettingParameter.Where<ModbusSetting>(x => x.ParameterNameDefaultText == "Size of write data").ToList<ModbusSetting>().First<ModbusSetting>().ParameterValue;
                // For example, totals of 10 and 4 with settings of 64 and 32 produce "IW: 10/64
                // Words,QW: 4/32 Words".
                modbusIOMapping.IOConsumption = "IW: " + modbusIOMapping.totalIW + "/" + modbusIOMapping.settingIW + " Words,QW: " + modbusIOMapping.totalQW + "/" + modbusIOMapping.settingQW + " Words";
                modbusIOMapping.SelectedIOModule = this.SelectedIOModule;
                // Removing the 5 and 3 added in GetIOModuleData gives back the halved module
                // offsets.
                modbusIOMapping.StartingIWOffset = this.StartIWoffset - 5;
                modbusIOMapping.StartingQWOffset = this.StartQWoffset - 3;


                ObservableCollection<ModbusIOMappingQuery> observableCollection = new ObservableCollection<ModbusIOMappingQuery>();
                // The query is lazy, so it is evaluated again by each Where in the loop below.
                // Grouping by group and query number yields one mapping entry per distinct query.
                var ss = this.ModbusQueries.Where(x => x.QueryNo > 0).OrderBy(x => x.MemoryType).ThenBy(y => y.GroupNo).ThenBy(z => z.QueryNo);

                foreach (var UniqueData in ss.GroupBy(x => new { x.GroupNo, x.QueryNo }).ToDictionary(x => x.Key).Keys)
                {
                    ModbusIOMappingQuery ModbusIOMappingQuery = new ModbusIOMappingQuery();
                    ModbusIOMappingQuery.GroupNo = UniqueData.GroupNo;
                    ModbusIOMappingQuery.QueryNo = UniqueData.QueryNo;
                    // SizeOfIW, SizeOfQW and IWQWAddress are overwritten on every row of the
                    // query, so the values from the last row in sort order are kept. Fields for
                    // the other names are filled only from the row that carries that name.
                    foreach (var Query in ss.Where(x => x.GroupNo == UniqueData.GroupNo && x.QueryNo == UniqueData.QueryNo))
                    {
                        ModbusIOMappingQuery.SizeOfIW = Query.SizeOfIW;
                        ModbusIOMappingQuery.SizeOfQW = Query.SizeOfQW;
                        ModbusIOMappingQuery.IWQWAddress = Query.IWQWAddress;

                        if (Query.Name == "Slave device")
                        {
                            // The displayed slave is the option whose Value equals the row's
                            // value. SingleOrDefault throws if more than one option matches, and
                            // reading DisplayValue fails when none match.
                            ModbusIOMappingQuery.SlaveDevice = (from x in Query.EditMethod.Options where x.Value == Query.Value select x).SingleOrDefault().DisplayValue;
                        }

                        if (Query.Name == "Function code")
                        {
                            // The label is built from the row's Id, not from its value. The four
                            // read function codes map to IW, and any other value maps to QW.
                            ModbusIOMappingQuery.Functioncode = "FC" + Query.Id;
                            if(Query.Value == "Read Coils (FC01)" || Query.Value == "Read Discrete Inputs (FC02)" || Query.Value == "Read Holding Registers (FC03)" || Query.Value == "Read Input Registers (FC04)")
                            {
                                ModbusIOMappingQuery.MemoryType = "IW";
                            }
                            else
                            {
                                ModbusIOMappingQuery.MemoryType = "QW";
                            }


                        }

                        if (Query.Name == "Starting address")
                        {
                            // The address is zero-padded to five characters, so "40" becomes
                            // "00040". Longer values are left unchanged.
                            ModbusIOMappingQuery.StartingAddress = Query.Value.ToString().PadLeft(5, '0');
                        }

                        if (Query.Name == "Quantity")
                        {
                            ModbusIOMappingQuery.Quanity = Query.Value;
                        }
                        if (Query.Name == "Selective mapping")
                        {
                            // The stored value "Yes" means selective mapping is on.
                            ModbusIOMappingQuery.IsMappingYes = Query.Value == "Yes" ? true : false;
                        }
                    }
                    // The entry is summarised on one line from the fields gathered above. A field
                    // whose row was absent appears empty in the text.
                    ModbusIOMappingQuery.QueryDetail = "Stn ID:" +ModbusIOMappingQuery.SlaveDevice + ",FC:" + ModbusIOMappingQuery.Functioncode +
                        ",Addr:" + ModbusIOMappingQuery.StartingAddress + ",Qty:" + ModbusIOMappingQuery.Quanity;
                    observableCollection.Add(ModbusIOMappingQuery);
                }
                modbusIOMapping.IOMappingQueryDetail = observableCollection;
                // The finished summary is handed to a ModbusIOMappingViewModel together with the
                // log repository, and shown through CustomDialogService with the IOMappingModbus
                // view.
                new CustomDialogService().ShowDialog(typeof(IOMappingModbus), new ModbusIOMappingViewModel(modbusIOMapping, this.logMessageRepository));

            }
            catch (Exception)
            {
                throw;
            }
        }


        #endregion


    }
}
