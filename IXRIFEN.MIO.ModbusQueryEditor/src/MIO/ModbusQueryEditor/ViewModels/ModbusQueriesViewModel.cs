/*
 * Keeps the Modbus query grid's rows in ModbusQueries, where each group is one header row with
 * QueryNo 0 followed by its query rows. The constructor registers handlers for named messenger
 * notifications and builds the default parameter list, which is rebuilt when the application
 * language changes. AddGroup takes a new group number from GetNextNumber, adds its header through
 * PopulateGroupDetails, then tells the grid to select and scroll to it. AddQuery adds a row to the
 * group of SelectedQueryItem, so a row must be selected before it is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Windows;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using IXRIFEN.MIO.DataControl.Models.ModbusEditor;
using IXRIFEN.MIO.DataControl.Repositories;
using IXRIFEN.MIO.ModbusQueryEditor.Properties;
using IXRIFEN.MIO.ModbusQueryEditor.Utilities;
using Constants = IXRIFEN.MIO.ModbusQueryEditor.Utilities.Constants;
using IXRIFEN.MIO.DataControlLogic.Models;
using C1.WPF;
using C1.WPF.DataGrid;
using System.Data;
using IXRIFEN.MIO.ModbusQueryEditor.Services;
using IXRIFEN.MIO.Infrastructure;
using MahApps.Metro.Controls;
using System.Windows.Controls;

namespace IXRIFEN.MIO.ModbusQueryEditor.ViewModels
{
    public partial class ModbusQueriesViewModel : ViewModelBase
    {
        /// <summary>
        /// Holds both group header rows and query rows; the ModbusQueries property wraps it and
        /// raises change notification.
        /// </summary>
        private ObservableCollection<ModbusQuery> modbusQueries;
        readonly public ILogMessageRepository logMessageRepository;
        private ObservableCollection<OptionModbus> cyclicScanOptions;

        private string tmpImportFileName = "TmpImport.mioexp";
        private string tmpExportFileName = "\\TmpExport.mioexp";
        private ObservableCollection<OptionModbus> functionCodeOptions;
        private ObservableCollection<OptionModbus> MappingOptions;
        /// <summary>
        /// Filled by SetDefaultParameter and emptied in UpdateDefaultParameter, so its contents
        /// follow the current language resources.
        /// </summary>
        private List<Tuple<string, int, string>> parameterlist;
        private ICustomDialogService customDialogService;
        /// <summary>
        /// This field backs the lower-case slaveDeviceOptions property. Writing the field directly
        /// raises no change notification; AddQuery reads its Count to choose default arguments.
        /// </summary>
        private ObservableCollection<OptionModbus> SlaveDeviceOptions;
        private ObservableCollection<OptionModbus> byteSwappingOptions;
        private bool checkForChange = true;
        private bool checkForAddress = true;
        private int selectedQueryIndex;
        private object selectedQueryObject;
        private ModbusQuery selectedQueryItem;
        private ObservableCollection<ModbusSetting> modbusSettingParameter;
        private ProjectDetail SelectedIOModule;
        public ObservableCollection<mddQueryData> mddQueryDetails;
        public ObservableCollection<QueryDataParameters> QueryData;
        public ObservableCollection<ImportSlaveDevices> SlaveDevices;
        public ObservableCollection<SlaveDevice> SlaveDevicelist;
        public IOModuleModel IOModule;
        public ObservableCollection<ModbusIOStatusControl> IOStatusControlParameter;
        private CopyModbusGroupQuery copyData;
        private bool checkForImportStatus;

        private int totalQuantityforReadData;
        private int totalQuantityforWriteData;
        private int readModbusSettingData;
        private int writeModbusSettingData;
        private int numcount;
        private int CopiedQueryGroupNo;

        /// <summary>
        /// Both services are stored before any handler is registered, because every registered
        /// handler may run as soon as a matching message is sent.
        /// </summary>
        public ModbusQueriesViewModel(ILogMessageRepository logMessageRepository, ICustomDialogService customDialogService)
        {
            this.logMessageRepository = logMessageRepository;
            this.customDialogService = customDialogService;

            ModbusQueries = new ObservableCollection<ModbusQuery>();
            SlaveDevices = new ObservableCollection<ImportSlaveDevices>();
            slaveDeviceOptions = new ObservableCollection<OptionModbus>();
            ByteSwappingOptions = new ObservableCollection<OptionModbus>();
            QueryData = new ObservableCollection<QueryDataParameters>();
            parameterlist = new List<Tuple<string, int, string>>();
            mddQueryDetails = new ObservableCollection<mddQueryData>();
            copyData = new CopyModbusGroupQuery();
            // This registration has no token, so in MVVM Light it receives only plain
            // NotificationMessage instances sent without a token.
            MessengerInstance.Register<NotificationMessage>(this, InvokeModbusQueryFunctionalities);
            MessengerInstance.Register<NotificationMessage<object>>(this, "RowDataChanged", RowDataChanged);
            MessengerInstance.Register<NotificationMessage<object>>(this, "NumericTextValueChanged", NumericTextValueChanged);
            MessengerInstance.Register<NotificationMessage<ObservableCollection<SlaveDevice>>>(this, "LoadSlaveDevices", LoadSlaveDevicesOptions);
            MessengerInstance.Register<NotificationMessage<ObservableCollection<SlaveDevice>>>(this, "Update SlaveDevices for Modbus Queries", UpdateSlaveDevicesOptions);
            MessengerInstance.Register<NotificationMessage<EditGroup>>(this, "UpdateGroupNo", UpdateGroupNo);
            MessengerInstance.Register<NotificationMessage<ObservableCollection<ModbusSetting>>>(this, "LoadSettingParameter", LoadSettingParameter);
            MessengerInstance.Register<NotificationMessage<ObservableCollection<ModbusSetting>>>(this, "ValidateIOConsumption", ValidateIOConsumption);
            MessengerInstance.Register<NotificationMessage<ObservableCollection<SlaveDevice>>>(this, "ValidateDeleteSlaveDevice", ValidateDeleteSlaveDevice);
            MessengerInstance.Register<NotificationMessage<ModbusSetting>>(this, "UpdateModbusSettingData", UpdateModbusSettingData);
            MessengerInstance.Register<NotificationMessage<ModbusQuery>>(this, "QueryHeaderSelected", QueryDetailsWhenHeaderSelected);
            MessengerInstance.Register<NotificationMessage<ModbusQueryTabData>>(this, "LoadModbusQueryTabData", LoadModbusQueryTabData);
            MessengerInstance.Register<NotificationMessage<string>>(this, "SelectiveMappingAreaChanged", ValidateApplyBtnOnSelectiveMappingAreaChange);
            // Uses Messenger.Default directly. ViewModelBase's MessengerInstance falls back to the
            // same default messenger when no messenger is passed to the base constructor.
            Messenger.Default.Register<NotificationMessage>(this, "CheckSelectiveMappingArea", CheckSelectiveMappingArea);
            // The first argument here is the recipient object, not a token, so the handler runs
            // for any string message sent without a token.
            Messenger.Default.Register<string>("ApplicationLanguageChange", UpdateDefaultParameter);
            SetDefaultParameter();
        }

        private void UpdateDefaultParameter(string obj)
        {
            // Clearing first means the list holds only what the following SetDefaultParameter call
            // adds.
            parameterlist.Clear();
            SetDefaultParameter();
        }

        /// <summary>
        /// The sender must be the ModbusQuery and the target the SelectingMapping item; any other
        /// types make the casts throw InvalidCastException. The global checkbox flag is set true
        /// only when quantities are valid and at most 8 core variables are mapped. It is set false
        /// when quantities fail, and left unchanged when the limit is exceeded.
        /// </summary>
        private void CheckSelectiveMappingArea(NotificationMessage notificationMessage)
        {
            int coreVarCount = 0;
            ModbusQuery data = (ModbusQuery)notificationMessage.Sender;
            SelectingMapping selectedItem = (SelectingMapping)notificationMessage.Target;
            if (ValidateQuantity(false))
            {
                SelectiveMappingDataAsMappingOffsetData(data.SelectingMappingAddress, out coreVarCount);
                // For example, a count of 9 shows error M011 with the group and query numbers and
                // then flips IsSelected back. A count of 8 is accepted.
                if (coreVarCount > 8)
                {
                    customDialogService.ShowMessageBox(string.Format(Resources.ErrorMessageContent_M011, data.GroupNo, data.QueryNo), Resources.Error, MIOMessageBoxButtons.OK);
                    // Inverting IsSelected undoes whichever change the user just made, whether it
                    // was a check or an uncheck.
                    if (selectedItem.IsSelected)
                    {
                        selectedItem.IsSelected = false;
                    }
                    else
                    {
                        selectedItem.IsSelected = true;
                    }
                }
                else
                    Constants.bisCheckBoxCheckedForSelectiveMapping = true;
            }
            else
                Constants.bisCheckBoxCheckedForSelectiveMapping = false;
        }

        /// <summary>
        /// Get and set the Modbus Queries
        /// </summary>
        public ObservableCollection<ModbusQuery> ModbusQueries
        {
            get
            {
                return modbusQueries;
            }
            set
            {
                // MVVM Light's Set assigns the value and raises PropertyChanged only when it
                // differs from the current one.
                Set(() => ModbusQueries, ref modbusQueries, value);
            }
        }

        /// <summary>
        /// Get and set the slaveDevice Options
        /// </summary>
        public ObservableCollection<OptionModbus> slaveDeviceOptions
        {
            get
            {
                return SlaveDeviceOptions;
            }
            set
            {
                // The property and field names differ only in case. Binding must go through this
                // property to get PropertyChanged.
                Set(() => slaveDeviceOptions, ref SlaveDeviceOptions, value);
            }
        }

        /// <summary>
        /// Get and set the Byte Swapping Options
        /// </summary>
        public ObservableCollection<OptionModbus> ByteSwappingOptions
        {
            get
            {
                return byteSwappingOptions;
            }
            set
            {
                Set(() => ByteSwappingOptions, ref byteSwappingOptions, value);
            }
        }

        /// <summary>
        /// Get and Set the Selected Query Index
        /// </summary>
        public int SelectedQueryIndex { get => selectedQueryIndex; set => selectedQueryIndex = value; }
        public object SelectedQueryObject
        {
            get
            {
                // Each read runs CheckSelectedQueryObject first, so the value returned can differ
                // from the one last assigned. The setter raises no notification.
                CheckSelectedQueryObject();
                return selectedQueryObject;
            }
            set => selectedQueryObject = value;
        }

        /// <summary>
        /// Get and Set the Selected Query Item
        /// </summary>
        public ModbusQuery SelectedQueryItem { get => selectedQueryItem; set => Set(() => SelectedQueryItem, ref selectedQueryItem, value); }

        /// <summary>
        /// Get and Set the Modbus Seting Parameter
        /// </summary>
        public ObservableCollection<ModbusSetting> ModbusSettingParameter
        {
            get
            {
                return modbusSettingParameter;
            }
            set
            {
                // Replacing the whole collection notifies bindings. Changes made inside the
                // existing collection go only through its own collection events.
                Set<ObservableCollection<ModbusSetting>>(() => ModbusSettingParameter, ref modbusSettingParameter, value);
            }
        }

        /// <summary>
        /// Get and set the Start IW offset
        /// </summary>
        public int StartIWoffset { get; set; }
        /// <summary>
        /// Get and set the Start QW offset
        /// </summary>

        public int StartQWoffset { get; set; }

        /// <summary>
        /// Get and set the Previous Query IO Memory Offset IW
        /// </summary>
        public int PreviousQueryIOMemoryOffsetIW { get; set; }


        /// <summary>
        /// Get and set the Previous Query IO Memory Offset QW
        /// </summary>
        public int PreviousQueryIOMemoryOffsetQW { get; set; }

        /// <summary>
        /// Get and set the Previous Query IW memory offset
        /// </summary>
        public int PreviousQueryIWMemory { get; set; }


        /// <summary>
        /// Get and set the Previous Query QW memory offset
        /// </summary>
        public int PreviousQueryQWMemory { get; set; }

        /// <summary>
        /// Get and set the Selected Group Number
        /// </summary>
        public int CurrentGroupNo { get; set; }

        /// <summary>
        /// Gets and sets the selected IO module
        /// </summary>
        public IOModuleModel IOModuleModel { get; set; }

        /// <summary>
        /// Method to Add Group
        /// </summary>
        public void AddGroup()
        {
            try
            {
                // groupCount counts distinct group numbers, since each group holds one header row with
                // QueryNo 0 plus its queries.
                int groupCount = ModbusQueries.GroupBy(y => y.GroupNo).Count();
                // GetNextNumber receives each group number once, because Distinct removes the
                // repeats that come from the query rows.
                int groupNo = GetNextNumber(ModbusQueries.Select(x => x.GroupNo).Distinct().ToList());
                // At most 255 groups are kept. When the limit is reached no header is added, yet
                // the selection and scroll messages below are still sent, with groupHeader null if
                // that group number has no rows.
                if (groupCount < 255)
                {
                    PopulateGroupDetails(groupNo);
                }
                ModbusQuery groupHeader = ModbusQueries.Where(x => x.GroupNo == groupNo).FirstOrDefault();
                // The header row, or null, is sent so the grid can select the group.
                MessengerInstance.Send<NotificationMessage<ModbusQuery>>(new NotificationMessage<ModbusQuery>(groupHeader, "Change Modbus Selection"), "Change Modbus Selection");
                // The scroll message carries only the group number, so the grid must locate the
                // row itself.
                MessengerInstance.Send<NotificationMessage<int>>(new NotificationMessage<int>(groupNo, "AdjustScrollBarForGroupInGrid"), "AdjustScrollBarForGroupInGrid");
            }
            catch (Exception)
            {
                // A bare throw rethrows with the original stack trace, so this catch only passes
                // the exception on.
                throw;
            }
        }

        /// <summary>
        /// Method to populate and add group
        /// </summary>
        /// <param name="groupNo"></param>
        public void PopulateGroupDetails(int groupNo)
        {
            try
            {
                // A header is added only when no row at all uses this group number, so repeated
                // calls with the same number add nothing.
                var existingRowCount = ModbusQueries.Where(x => x.GroupNo == groupNo).Count();
                if (existingRowCount < 1)
                {
                    ModbusQuery addGroup = new ModbusQuery();
                    addGroup.GroupNo = groupNo;
                    // QueryNo 0 marks the header row. AddQuery's numbering includes this 0, so it
                    // is never handed out to a query.
                    addGroup.QueryNo = 0;
                    addGroup.Group = string.Format(Resources.GroupNameFormat, groupNo);
                    // The header gets an empty option list rather than null, and its sub-grid is
                    // hidden.
                    addGroup.EditMethod = new EditMethodModbus();
                    addGroup.EditMethod.Options = new ObservableCollection<OptionModbus>();
                    addGroup.C1SubGridVisibility = false;
                    this.ModbusQueries.Add(addGroup);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Method add Query
        /// </summary>
        public void AddQuery()
        {
            try
            {
                // Numbers are collected only from rows of the selected row's group, including its
                // header. If SelectedQueryItem is null, a NullReferenceException is raised and
                // rethrown below.
                int queryNo = GetNextNumber(ModbusQueries.ToList().Where(x => x.GroupNo == SelectedQueryItem.GroupNo).Select(x => x.QueryNo).Distinct().ToList());
                int grpNo = SelectedQueryItem.GroupNo;

                // With exactly one slave device option the new row gets 0 and "6" as its fourth
                // and fifth arguments. With any other count, including zero, it gets -1 and "3".
                // All other defaults are the same.
                if (SlaveDeviceOptions.Count == 1)
                {
                    PopulateQueryDetails(grpNo, queryNo, 1, 0, "6", 0, 1, 0, 2, null);
                }
                else
                {
                    PopulateQueryDetails(grpNo, queryNo, 1, -1, "3", 0, 1, 0, 2, null);
                }

                // Runs after the row is added so the displayed total includes it.
                DisplayOfTotalQueries();
                // The array order is query number first, then group number; the grid handler must
                // read it in that order.
                MessengerInstance.Send<NotificationMessage<int[]>>(new NotificationMessage<int[]>(new int[] { queryNo, grpNo }, "Down"), "AdjustScrollBarForQueryInGrid");
                // The same GroupAdded string serves as both message and token, so only recipients
                // registered with that token receive it.
                MessengerInstance.Send<string>("GroupAdded", "GroupAdded");
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
