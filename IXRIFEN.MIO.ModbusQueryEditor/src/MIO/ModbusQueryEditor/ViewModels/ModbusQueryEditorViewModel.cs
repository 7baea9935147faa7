/*
 * Drives the toolbar and tabs of an editor for Modbus slave devices and queries, turning button
 * clicks into MVVM Light messages for other receivers to act on rather than editing data itself.
 * The tab selection setter decides which buttons are enabled and which add/delete tooltips show,
 * and its getter records the selected tab that Add, Delete and ExpandAndCollapse later branch on.
 * Incoming messages supply the parameter list and module name, the lock and online flags that gate
 * every command except expand/collapse, and the query count and expand state.
 * SendNotificationToMakeChanges inspects the last received parameter list to decide which apply
 * messages to broadcast; it runs from the Apply button, from a tab switch with pending Modbus
 * changes, or from an auto-save request.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using IXRIFEN.MIO.DataControl.Repositories;
using IXRIFEN.MIO.DataControlLogic.Models;
using IXRIFEN.MIO.Infrastructure;
using IXRIFEN.MIO.ModbusQueryEditor.Properties;
using IXRIFEN.MIO.ModbusQueryEditor.Services;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;

namespace IXRIFEN.MIO.ModbusQueryEditor.ViewModels
{
    public class ModbusQueryEditorViewModel : ViewModelBase, INotifyPropertyChanged
    {

        #region Private Fields

        /// <summary>
        /// The tooltips start with device and group wording; the tab setter later swaps the Add and
        /// Delete tooltips to query wording on the Modbus queries tab.
        /// </summary>
        private string addBtnTooltip = Resources.ToolTip_AddDevice;
        private string deleteBtnTooltip = Resources.ToolTip_DeleteDevice;
        private string addGroupBtnTooltip = Resources.GroupAdd;
        private string editGroupBtnTooltip = Resources.GroupEdit;
        private string deleteGroupBtnTooltip = Resources.GroupDelete;
        private string queryUpBtnTooltip = Resources.QueryUp;
        private string queryDownBtnTooltip = Resources.QueryDown;
        private string copyBtnTooltip = Resources.Copy;
        private string pasteGroupBtnTooltip = Resources.Paste;
        private readonly ILogMessageRepository logMessageRepository;

        /// <summary>
        /// Holds whatever object the tab control binds as its selection; only a C1TabItem value
        /// changes button state.
        /// </summary>
        private object selectedTabIndex;

        private bool isModbusBtnEnable;

        private bool isAddDeleteBtnEnable;

        private bool isModbusQueryTabEnabled = true;

        /// <summary>
        /// A copy of the parameter list last received with the "Get ParameterCollection" token; it
        /// starts empty, so SendNotificationToMakeChanges sends nothing before the first such
        /// message arrives.
        /// </summary>
        private ObservableCollection<ParameterModel> ParameterCollection;

        private ICustomDialogService customDialogService;
        private ILogger logger;
        /// <summary>
        /// Read by every command predicate except expand/collapse; SetProjectLoacked writes it
        /// directly, without raising a property change.
        /// </summary>
        private bool isProjectLoacked;
        private bool isProjectOnline;

        /// <summary>
        /// The last count received on the UpdateTotalQueriesDisplay token; a value of zero makes
        /// ExpandOrCollapseBtnContentExpandstatus force the label back to CollapseAll.
        /// </summary>
        private int totalQueriesAdded;
        /// <summary>
        /// The module name taken from the parameter-collection message; it is the payload of the
        /// slave-device add, delete and apply messages.
        /// </summary>
        private string selectedModuleUsername = "";
        private bool isApplyBtnEnable;

        // State tracking fields
        private string expandOrCollapseBtnContent;
        private string totalQueriesDisplay;
        private bool isExpandCollapseBtnVisible;

        #endregion Private Fields

        #region Constructors

        public ModbusQueryEditorViewModel(ILogMessageRepository logMessageRepository, ICustomDialogService customDialogService,
            ILogger logger)
        {
            this.logMessageRepository = logMessageRepository;
            this.customDialogService = customDialogService;
            this.logger = logger;

            // Each predicate reads the fields when the command's availability is queried, so flags
            // changed by the message handlers take effect on the next query. Add and Delete follow
            // IsAddDeleteBtnEnable; the group, move, copy and paste commands follow
            // IsModbusBtnEnable; Apply follows IsApplyBtnEnable.
            AddCommand = new RelayCommand(Add, () => !isProjectLoacked && IsAddDeleteBtnEnable && !isProjectOnline);
            DeleteCommand = new RelayCommand(Delete, () => !isProjectLoacked && IsAddDeleteBtnEnable && !isProjectOnline);
            GroupAddCommand = new RelayCommand(GroupAdd, () => !isProjectLoacked && IsModbusBtnEnable && !isProjectOnline);
            GroupEditCommand = new RelayCommand(GroupEdit, () => !isProjectLoacked && IsModbusBtnEnable && !isProjectOnline);
            GroupDeleteCommand = new RelayCommand(GroupDelete, () => !isProjectLoacked && IsModbusBtnEnable && !isProjectOnline);
            QueryUpCommand = new RelayCommand(QueryUp, () => !isProjectLoacked && IsModbusBtnEnable && !isProjectOnline);
            QueryDownCommand = new RelayCommand(QueryDown, () => !isProjectLoacked && IsModbusBtnEnable && !isProjectOnline);
            ApplyCommand = new RelayCommand(ApplyChanges, () => !isProjectLoacked && IsApplyBtnEnable && !isProjectOnline);
            IOMapCommand = new RelayCommand(IOMapClick, () => !isProjectLoacked && !isProjectOnline);
            ImportCommand = new RelayCommand(Import, () => !isProjectLoacked && !isProjectOnline);
            ExportCommand = new RelayCommand(Export, () => !isProjectLoacked && !isProjectOnline);
            ExpandAndCollapseCommand = new RelayCommand(ExpandAndCollapse, () => true);
            CopyCommand = new RelayCommand(ModbusCopyCommand, () => !isProjectLoacked && IsModbusBtnEnable && !isProjectOnline);
            PasteCommand = new RelayCommand(ModbusPasteCommand, () => !isProjectLoacked && IsModbusBtnEnable && !isProjectOnline);

            // This reflects a dialog that is already open at construction time; the
            // NonModelDialogOpen message recomputes the same flag later.
            if (Constants.IsAddModuleDialogueOpen)
            {
                IsModbusQueryTabEnabled = false;
            }

            ParameterCollection = new ObservableCollection<ParameterModel>();
            // The message's Notification string carries the module name and its Content carries
            // the parameter list; see GetParameterCollection.
            MessengerInstance.Register<NotificationMessage<ObservableCollection<ParameterModel>>>(this, "Get ParameterCollection", GetParameterCollection);

            // Initialize state tracking fields
            ExpandOrCollapseBtnContent = Resources.CollapseAll;
            // Each registration pairs a payload type with a string token, so only sends that use
            // the same type and token reach these handlers.
            MessengerInstance.Register<NotificationMessage<int>>(this, "UpdateTotalQueriesDisplay", UpdateTotalQueriesDisplay);
            MessengerInstance.Register<bool>(this, "ProjectLockedStatusChanged", SetProjectLoacked);
            Messenger.Default.Register<bool>(this, "NotifyOnlineStateToModules", SetOnlineFlag);
            Messenger.Default.Register<bool>(this, "ExpandOrCollapseBtnContentstatus", ExpandOrCollapseBtnContentstatus);
            Messenger.Default.Register<string>(this, "ExpandOrCollapseBtnContentExpandstatus", ExpandOrCollapseBtnContentExpandstatus);
            // IOMapClick sends this token through the same messenger, so clicking IO Map applies
            // pending changes before the IO Map message goes out.
            MessengerInstance.Register<NotificationMessage<string>>(this, "CallForAutoSave", SendNotificationToMakeChanges);
            Messenger.Default.Register<string>(this, "NonModelDialogOpen", EnableDisableModbusQueryEditorTab);


        }

        #endregion Constructors

        #region Public Properties

        /// <summary>
        /// Reassigns every tooltip from the resources and raises change notifications, so bindings
        /// pick up the current resource text. It also resets the Add and Delete tooltips that the
        /// tab setter may have switched to query wording.
        /// </summary>
        public void SetToolTip()
        {
            AddBtnTooltip = Resources.ToolTip_AddDevice;
            DeleteBtnTooltip = Resources.ToolTip_DeleteDevice;
            AddGroupBtnTooltip = Resources.GroupAdd;
            EditGroupBtnTooltip = Resources.GroupEdit;
            DeleteGroupBtnTooltip = Resources.GroupDelete;
            QueryUpBtnTooltip = Resources.QueryUp;
            QueryDownBtnTooltip = Resources.QueryDown;
            CopyBtnTooltip = Resources.Copy;
            PasteGroupBtnTooltip = Resources.Paste;
        }
        /// <summary>
        /// Ignores its argument. A CollapseAll label becomes ExpandAll, but when no queries are
        /// counted the label ends as CollapseAll either way. For example, with totalQueriesAdded 0
        /// and the label at CollapseAll, it briefly becomes ExpandAll and then returns to
        /// CollapseAll, raising two changes.
        /// </summary>
        private void ExpandOrCollapseBtnContentExpandstatus(string obj)
        {
            if (ExpandOrCollapseBtnContent == Resources.CollapseAll)
            {

                ExpandOrCollapseBtnContent = Resources.ExpandAll;

            }
            if (totalQueriesAdded == 0)
                ExpandOrCollapseBtnContent = Resources.CollapseAll;

        }
        /// <summary>
        /// Acts only while the Modbus queries tab is selected, and needs SelectedTab to be set.
        /// Only the pair of a CollapseAll label and true gives ExpandAll; every other combination,
        /// including ExpandAll with true, sets CollapseAll.
        /// </summary>
        private void ExpandOrCollapseBtnContentstatus(bool obj)
        {
            if (SelectedTab.Header.ToString() == Resources.ModbusQueries)
            {

                if (ExpandOrCollapseBtnContent == Resources.CollapseAll & obj == true)
                {
                    ExpandOrCollapseBtnContent = Resources.ExpandAll;

                }
                else
                {

                    ExpandOrCollapseBtnContent = Resources.CollapseAll;
                }

            }
        }
        private void SetOnlineFlag(bool projectOnline)
        {
            isProjectOnline = projectOnline;
        }

        #endregion Public Properties

        #region Button Commands

        public ICommand AddCommand { get; set; }

        public ICommand DeleteCommand { get; set; }

        public ICommand GroupAddCommand { get; set; }

        public ICommand GroupEditCommand { get; set; }

        public ICommand GroupDeleteCommand { get; set; }

        public ICommand QueryUpCommand { get; set; }

        public ICommand QueryDownCommand { get; set; }

        public ICommand ApplyCommand { get; set; }

        public ICommand ExpandAndCollapseCommand { get; set; }

        public ICommand IOMapCommand { get; set; }

        public ICommand ExportCommand { get; set; }

        public ICommand ImportCommand { get; set; }

        public ICommand CopyCommand { get; set; }

        public ICommand PasteCommand { get; set; }

        /// <summary>
        /// Setting through this property raises a change, unlike SetProjectLoacked, which writes
        /// the field directly; both feed the same command predicates.
        /// </summary>
        public bool IsProjectLoacked
        {
            get { return isProjectLoacked; }
            set { Set(() => IsProjectLoacked, ref isProjectLoacked, value); }
        }

        public bool IsModbusBtnEnable
        {
            get { return isModbusBtnEnable; }
            set
            {
                Set(() => IsModbusBtnEnable, ref isModbusBtnEnable, value);
            }
        }
        public bool IsApplyBtnEnable
        {
            get { return isApplyBtnEnable; }
            set
            {
                Set(() => IsApplyBtnEnable, ref isApplyBtnEnable, value);
            }
        }

        /// <summary>
        /// Always holds one of two resource labels, CollapseAll or ExpandAll; the handlers compare
        /// against those strings, so the label doubles as the expand state.
        /// </summary>
        public string ExpandOrCollapseBtnContent
        {
            get { return expandOrCollapseBtnContent; }
            set { Set(() => ExpandOrCollapseBtnContent, ref expandOrCollapseBtnContent, value); }
        }

        public string TotalQueriesDisplay
        {
            get { return totalQueriesDisplay; }
            set { Set(() => TotalQueriesDisplay, ref totalQueriesDisplay, value); }
        }

        public bool IsAddDeleteBtnEnable
        {
            get { return isAddDeleteBtnEnable; }
            set
            {
                Set(() => IsAddDeleteBtnEnable, ref isAddDeleteBtnEnable, value);
            }
        }

        public string AddBtnTooltip
        {
            get { return addBtnTooltip; }
            set { Set(() => AddBtnTooltip, ref addBtnTooltip, value); }
        }

        public string DeleteBtnTooltip
        {
            get { return deleteBtnTooltip; }
            set { Set(() => DeleteBtnTooltip, ref deleteBtnTooltip, value); }
        }

        public string AddGroupBtnTooltip
        {
            get { return addGroupBtnTooltip; }
            set { Set(() => AddGroupBtnTooltip, ref addGroupBtnTooltip, value); }
        }

        public string EditGroupBtnTooltip
        {
            get { return editGroupBtnTooltip; }
            set { Set(() => EditGroupBtnTooltip, ref editGroupBtnTooltip, value); }
        }

        public string DeleteGroupBtnTooltip
        {
            get { return deleteGroupBtnTooltip; }
            set { Set(() => DeleteGroupBtnTooltip, ref deleteGroupBtnTooltip, value); }
        }

        public string QueryUpBtnTooltip
        {
            get { return queryUpBtnTooltip; }
            set { Set(() => QueryUpBtnTooltip, ref queryUpBtnTooltip, value); }
        }

        public string QueryDownBtnTooltip
        {
            get { return queryDownBtnTooltip; }
            set { Set(() => QueryDownBtnTooltip, ref queryDownBtnTooltip, value); }
        }

        public string CopyBtnTooltip
        {
            get { return copyBtnTooltip; }
            set { Set(() => CopyBtnTooltip, ref copyBtnTooltip, value); }
        }

        public string PasteGroupBtnTooltip
        {
            get { return pasteGroupBtnTooltip; }
            set { Set(() => PasteGroupBtnTooltip, ref pasteGroupBtnTooltip, value); }
        }

        public bool IsExpandCollapseBtnVisible
        {
            get { return isExpandCollapseBtnVisible; }
            set { Set(() => IsExpandCollapseBtnVisible, ref isExpandCollapseBtnVisible, value); }
        }

        /// <summary>
        /// Raises the change on every assignment, even when the value is unchanged.
        /// </summary>
        public bool IsModbusQueryTabEnabled
        {
            get => isModbusQueryTabEnabled;
            set
            {
                isModbusQueryTabEnabled = value;
                RaisePropertyChanged("IsModbusQueryTabEnabled");
            }
        }

        /// <summary>
        /// The getter, not the setter, copies a C1TabItem into SelectedTab, so SelectedTab updates
        /// only once something reads this property after a change.
        /// </summary>
        public object SelectedTabIndex
        {
            get
            {
                if (selectedTabIndex is C1.WPF.C1TabItem tabItem)
                {
                    SelectedTab = tabItem;
                }
                return selectedTabIndex;
            }

            set
            {
                // The raw value is always stored, but anything other than a C1TabItem leaves all
                // button state as it was.
                selectedTabIndex = value;
                if (selectedTabIndex is C1.WPF.C1TabItem)
                {
                    C1.WPF.C1TabItem tab = (C1.WPF.C1TabItem)selectedTabIndex;
                    // Apply is enabled for every tab item and is never cleared here.
                    IsApplyBtnEnable = true;
                    // Tabs are told apart by comparing header text with resource strings, so a
                    // header that matches neither string falls to the last branch.
                    if (tab.Header.ToString() == Resources.SlaveDevices)
                    {
                        IsModbusBtnEnable = false;
                        IsAddDeleteBtnEnable = true;
                        AddBtnTooltip = Resources.ToolTip_AddDevice;
                        DeleteBtnTooltip = Resources.ToolTip_DeleteDevice;
                        IsExpandCollapseBtnVisible = false; // Hide expand/collapse button for Slave Devices
                        // When the Modbus tab has pending modifications, switching to any tab
                        // applies them through the same path as the Apply button, but without its
                        // confirmation prompt.
                        if (Utilities.Constants.bIsModbusTabModified)
                        {
                            SendNotificationToMakeChanges();
                        }
                    }
                    else if (tab.Header.ToString() == Resources.ModbusQueries)
                    {
                        // Only this tab enables the group, move, copy and paste commands and swaps
                        // Add and Delete to the query tooltips.
                        IsModbusBtnEnable = true;
                        IsAddDeleteBtnEnable = true;
                        AddBtnTooltip = Resources.QueryAdd;
                        DeleteBtnTooltip = Resources.QueryDelete;
                        IsExpandCollapseBtnVisible = true; // Show expand/collapse button for Modbus Queries
                        if (Utilities.Constants.bIsModbusTabModified)
                        {
                            SendNotificationToMakeChanges();
                        }
                    }
                    else
                    {
                        // Other tabs disable add, delete and every IsModbusBtnEnable command,
                        // leaving IO map, import, export and apply governed only by the lock and
                        // online state.
                        IsAddDeleteBtnEnable = false;
                        IsModbusBtnEnable = false;
                        AddBtnTooltip = Resources.ToolTip_AddDevice;
                        DeleteBtnTooltip = Resources.ToolTip_DeleteDevice;
                        IsExpandCollapseBtnVisible = false; // Hide expand/collapse button for other tabs
                        if (Utilities.Constants.bIsModbusTabModified)
                        {
                            SendNotificationToMakeChanges();
                        }
                    }
                }
            }
        }

        #endregion

        #region ButtonMethods
        /// <summary>
        /// Null until the SelectedTabIndex getter sees a tab item; Add, Delete, ExpandAndCollapse
        /// and ExpandOrCollapseBtnContentstatus all dereference it.
        /// </summary>
        C1.WPF.C1TabItem SelectedTab { get; set; }
        private void SetProjectLoacked(bool projectLocked)
        {
            isProjectLoacked = projectLocked;
        }
        private void EnableDisableModbusQueryEditorTab(string obj)
        {
            try
            {
                // Re-reads the global dialog flag rather than the message text, which is ignored.
                IsModbusQueryTabEnabled = !Constants.IsAddModuleDialogueOpen;
            }
            catch
            {
                throw;
            }
        }

        public void ApplyChanges()
        {
            try
            {
                // Only a result of true applies the changes; any other result sends nothing.
                var result = customDialogService.ShowMessageBox(Resources.ApplyChangesContent, "Warning", MIOMessageBoxButtons.OKCancel);
                if (result == true)
                {
                    SendNotificationToMakeChanges();
                }
            }
            catch (Exception exception)
            {
                logger.Log(exception, exception.Message, LogLevel.Error);
            }
        }

        /// <summary>
        /// The optional parameter lets this method serve both as the CallForAutoSave handler and as
        /// a plain call. Each check scans the last received list on its own, so one call can send
        /// up to three messages, in this order: slave devices, settings, Modbus queries.
        /// </summary>
        private void SendNotificationToMakeChanges(NotificationMessage<string> obj = null)
        {
            try
            {
                // Any parameter whose group text is SlaveDevice triggers the slave-device apply,
                // addressed with the stored module name. A null parameter or group throws instead;
                // the catch logs it, and the remaining checks are skipped.
                if (ParameterCollection.Where(x => x.Parameter.Group.DefaultText != null && x.Parameter.Group.DefaultText == "SlaveDevice").Count() > 0)
                {
                    Messenger.Default.Send(new NotificationMessage<string>(selectedModuleUsername, "Apply Slave Devices Changes"));
                }

                // Only operation-mode parameters numbered 16 to 18 inclusive count. For example,
                // number 17 in that group sends ApplySettingChanges, while 15 or 19 alone do not.
                if (ParameterCollection.Where(x => x.Parameter.Group.DefaultText != null && x.Parameter.Group.DefaultText == "Operation mode parameters" && (x.Number >= 16 && x.Number <= 18)).Count() > 0)
                {
                    MessengerInstance.Send(new NotificationMessage("ApplySettingChanges"));
                }

                if (ParameterCollection.Where(x => x.Parameter.Group.DefaultText != null && x.Parameter.Group.DefaultText == "Modbus Query").Count() > 0)
                {
                   MessengerInstance.Send(new NotificationMessage("Apply Modbus Queries Changes"));
                }
            }
            catch (Exception exception)
            {
                logger.Log(exception, exception.Message, LogLevel.Error);
            }
            finally
            {
                // Runs on both success and failure, clearing any cursor override so the pointer
                // returns to normal.
                Mouse.OverrideCursor = null;
            }
        }
        public void Add()
        {
            try
            {
                // Slave devices are handled by whichever receiver listens for the module-name
                // message, and queries go through QueryAdd. Other tabs do nothing, and a null
                // SelectedTab throws into the logging catch.
                if (SelectedTab.Header.ToString() == Resources.SlaveDevices)
                {
                    Messenger.Default.Send(new NotificationMessage<string>(selectedModuleUsername, "Add Slave Device")); 
                }
                else if (SelectedTab.Header.ToString() == Resources.ModbusQueries)
                {
                    QueryAdd();
                }
            }
            catch (Exception exception)
            {
                logger.Log(exception, exception.Message, LogLevel.Error);
            }
        }

        public void ExpandAndCollapse()
        {
            try
            {
                // Unlike in Add and Delete, exceptions here are rethrown rather than logged.
                if (SelectedTab.Header.ToString() == Resources.ModbusQueries)
                {
                    // Send the current button content state
                    Messenger.Default.Send(new NotificationMessage<string>(ExpandOrCollapseBtnContent, "Expand And Collapse"), "Expand And Collapse");

                    // Update the viewmodel button content state
                    if (ExpandOrCollapseBtnContent == Resources.ExpandAll)
                    {
                        // The label sent is the one shown before the toggle, so receivers act on
                        // what the button said when clicked. The label then flips; for example,
                        // ExpandAll is sent and the label becomes CollapseAll.
                        ExpandOrCollapseBtnContent = Resources.CollapseAll;
                    }
                    else
                    {
                        ExpandOrCollapseBtnContent = Resources.ExpandAll;
                    }
                }
                else
                {
                    // Do nothing if the selected tab is not ModbusQueries
                    return;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        private void UpdateTotalQueriesDisplay(NotificationMessage<int> queryInfo)
        {
            try
            {
                // The count is stored for ExpandOrCollapseBtnContentExpandstatus and passed as
                // argument 0 to the resource format; for example, 5 fills a {0} placeholder in
                // that format.
                totalQueriesAdded = queryInfo.Content;
                // Update the tracking field
                TotalQueriesDisplay = string.Format(Resources.TotalQueriesDisplayFormat, totalQueriesAdded);
            }
            catch (Exception)
            {
                throw;
            }
        }

        private void GetParameterCollection(NotificationMessage<ObservableCollection<ParameterModel>> parameterCollection)
        {
            try
            {
                // A null list is ignored entirely, which keeps both the previous module name and
                // the previous list.
                if (parameterCollection.Content != null)
                {
                    selectedModuleUsername = parameterCollection.Notification;
                    // Copies the items into a new collection, so later additions or removals on
                    // the sender's collection are not seen here until the next message.
                    ParameterCollection = new ObservableCollection<ParameterModel>(parameterCollection.Content);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Branches on the selected tab the same way Add does, with the same logging of a null
        /// SelectedTab.
        /// </summary>
        public void Delete()
        {
            try
            {
                if (SelectedTab.Header.ToString() == Resources.SlaveDevices)
                {
                    Messenger.Default.Send(new NotificationMessage<string>(selectedModuleUsername, "Delete Slave Device"));
                }
                else if (SelectedTab.Header.ToString() == Resources.ModbusQueries)
                {
                    QueryDelete();
                }
            }
            catch (Exception exception)
            {
                logger.Log(exception, exception.Message, LogLevel.Error);
            }
        }

        public void QueryAdd()
        {
            // Sent without a token, so it reaches only receivers registered for a plain
            // NotificationMessage with no token.
            MessengerInstance.Send(new NotificationMessage("Query Add"));

        }

        public void QueryDelete()
        {
            MessengerInstance.Send(new NotificationMessage("Query Delete"));
        }

        public void GroupAdd()
        {
            try
            {
                MessengerInstance.Send(new NotificationMessage("Group Add"));
            }
            catch (Exception exception)
            {
                logger.Log(exception, exception.Message, LogLevel.Error);
            }
        }

        public void GroupEdit()
        {
            try
            {
                MessengerInstance.Send(new NotificationMessage("Group Edit"));
            }
            catch (Exception exception)
            {
                logger.Log(exception, exception.Message, LogLevel.Error);
            }
        }

        public void GroupDelete()
        {
            try
            {
                MessengerInstance.Send(new NotificationMessage("Group Delete"));
            }
            catch (Exception exception)
            {
                logger.Log(exception, exception.Message, LogLevel.Error);
            }
        }

        public void QueryUp()
        {
            try
            {
                MessengerInstance.Send(new NotificationMessage("Query Up"));
                // After the move request itself, a second string message on the
                // AttachGroupRowsVisibility token names the direction.
                MessengerInstance.Send<string>("QueryUp", "AttachGroupRowsVisibility");
            }
            catch (Exception exception)
            {
                logger.Log(exception, exception.Message, LogLevel.Error);
            }
        }

        public void QueryDown()
        {
            try
            {
                MessengerInstance.Send(new NotificationMessage("Query Down"));
                MessengerInstance.Send<string>("QueryDown", "AttachGroupRowsVisibility");
            }
            catch (Exception exception)
            {
                logger.Log(exception, exception.Message, LogLevel.Error);
            }
        }

        public void IOMapClick()
        {
            try
            {
                // The order matters: MVVM Light delivers sends synchronously, so
                // SendNotificationToMakeChanges runs here and its apply messages go out before the
                // IO Map request.
                MessengerInstance.Send(new NotificationMessage<string>("CallForAutoSave", "CallForAutoSave"), "CallForAutoSave");
                MessengerInstance.Send(new NotificationMessage("IO Map"));
            }
            catch (Exception exception)
            {
                logger.Log(exception, exception.Message, LogLevel.Error);
            }
        }

        public void Export()
        {
            // Export and import only broadcast a request; this view model does no file handling of
            // its own.
            MessengerInstance.Send(new NotificationMessage("Save current data to file"));
        }

        public void Import()
        {
            MessengerInstance.Send(new NotificationMessage("Read exported data"));
        }

        public void ModbusCopyCommand()
        {
            // Copy and paste only broadcast; they are enabled through IsModbusBtnEnable, which
            // only the Modbus queries tab sets.
            MessengerInstance.Send(new NotificationMessage("CopyGroupQuery"));
        }

        public void ModbusPasteCommand()
        {
            MessengerInstance.Send(new NotificationMessage("PasteGroupQuery"));
        }

        #endregion
    }
}
