/*
 * Runs a two-step popup for building a header assembly around the given header. First the user
 * picks a base rack whose assembly variant the header supports, and names it; the name is filled
 * in through the "BaseRackSelectionChanged" messenger token. Configure validates the name,
 * switches Title and the two visibility flags, and fills RackSlots with a default module for each
 * slot. Slot clicks then clear or swap modules. Add validates again, builds a BaseRackModel from
 * the slots, and either adds it or replaces the rack at the stored index, depending on
 * isConfiguredFlag. It then raises IsHeaderAssemblyAdded and CloseSignal.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using IXRIFEN.MIO.DataControl.Models;
using IXRIFEN.MIO.Infrastructure;
using IXRIFEN.MIO.View.Services;
using IXRIFEN.MIO.View.TreeView;
using IXRIFEN.MIO.DataControlLogic;
using IXRIFEN.MIO.DataControlLogic.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Input;

namespace IXRIFEN.MIO.View.ViewModel
{
   public class SelectHeaderAssemblyViewModel : ViewModelBase
    {
        private IProjectManagementService projectManagementService;
        private HeaderViewModel headerViewModel;
        /// <summary>
        /// Description with ordering code "M-BC", matched without regard to case. It fills slots
        /// that get no default module and slots cleared by a delete click. It is null if the
        /// repository has no such entry.
        /// </summary>
        private ModuleInfo emptyModule;
        private bool closeSignal = false;
        private ICustomDialogService customDialogService;
        private IList<HeaderViewModel> projectHeaders;
        private string buttonContent = Properties.Resources.Add;
        private readonly string titleSelectHeaderAssembly = Properties.Resources.SelectHeaderAssembly;
        private readonly string titleConfigureHeaderAssembly = Properties.Resources.ConfigureHeaderAssembly;
        /// <summary>
        /// Chooses the replace path in ExecuteAddHeaderAssemblyCommand and relaxes the
        /// duplicate-name check in ValidateData. It is cleared after a successful replace.
        /// </summary>
        private bool isConfiguredFlag = false;        
        /// <summary>
        /// Position of the existing base rack in projectHeaders. It is set only in edit mode and
        /// passed to ReplaceBaseRackService.
        /// </summary>
        private int selectedBaseRackIndex;
        private string baseRackUsername;
        private BaseRackInfo selectedRack;

        private ICommand selectBaseRackCommand;
        private ICommand slotButtonClicked;
        private ICommand changeHeaderAssemblyCommand;
        private ICommand addHeaderAssemblyCommand;
        private bool showAssemblySelection;
        private bool showConfigHeader;
        private ObservableCollection<RackSlotViewModel> rackSlots;
        private string titel;

        #region Properties
        public SelectHeaderAssemblyViewModel(HeaderViewModel headerViewModel, 
            IProjectManagementService projectManagementService, 
            ICustomDialogService customDialogService,
            IList<HeaderViewModel> projectHeaders, bool isConfigured = false)
        {
            //Register Messenger for Selected Base Rack Changed
            MessengerInstance.Register<NotificationMessage<string>>(this, "BaseRackSelectionChanged", BaseRackSelectionChanged);
            Title = titleSelectHeaderAssembly;
            this.projectManagementService = projectManagementService;
            this.customDialogService = customDialogService;
            this.headerViewModel = headerViewModel;
            // A null list becomes an empty one, so the duplicate check in ValidateData can run Any
            // without a null test.
            this.projectHeaders = projectHeaders ?? new List<HeaderViewModel>();

            ShowAssemblySelection = true;
            ShowConfigHeader = false;
                        
            // ToUpper makes "m-bc" and "M-BC" both match; FirstOrDefault takes the first such
            // description.
            emptyModule = IOModuleReposiratory.IOModulerDeviceDescriptionCollection.Where(m => m.General.OrderingCode.ToUpper().Equals("M-BC")).FirstOrDefault();
            IsHeaderAssemblyAdded = false;
            isConfiguredFlag = isConfigured;
            // In edit mode the button reads Replace and the existing rack is preselected by
            // ordering code. If no supported rack matches, SelectedRack stays null and Configure
            // stays disabled through its CanExecute.
            if (isConfigured == true)
            {
                ButtonContent = Properties.Resources.Replace;
                selectedBaseRackIndex = projectHeaders.IndexOf(headerViewModel.BaseRack);
                SelectedRack = SupportedRacks.FirstOrDefault(b => b.General.OrderingCode == headerViewModel.BaseRack.OrderingCode);
            }            
        }

        /// <summary>
        /// list of supported racks, define in BaseRackReposiratory
        /// </summary>
        public List<BaseRackInfo> SupportedRacks
        {
            // Rebuilt as a new list on every get. A rack is kept when any assembly the header
            // supports has a Name equal to the rack's AssemblyVariant.
            get
            {
                //returns list of racks whose assembly variant is supported by the selected header
                return BaseRackReposiratory.BaseRackDescriptionCollection.Where(vx => headerViewModel.Header.SupportedAssemblies.Any(c => c.Name == vx.General.AssemblyVariant)).ToList();
            }

        }

        /// <summary>
        /// Button Content that needs to display on Node when select header assembly popup is opened again for Existing Assembly Modules
        /// </summary>
        /// <remarks>
        /// When Select Header Assembly Popup is Opened form updating by Right click on base rack configuration node, button content property should be set as Save/Replace
        /// when opened form by adding new header module, content should be set as 'Add'
        /// </remarks>
        public string ButtonContent
        {
            get
            {
                return buttonContent;
            }

            set
            {
                buttonContent = value;
                RaisePropertyChanged("ButtonContent");
            }
        }

        /// <summary>
        /// Base Rack User name, when user selects new base rack user name will be set to prefix and ordering code
        /// </summary>
        public string BaseRackUsername
        {
            get
            {
                return baseRackUsername;
            }

            set
            {
                baseRackUsername = value;
                RaisePropertyChanged("BaseRackUsername");
            }
        }

        /// <summary>
        /// selected Base Rack to configure
        /// </summary>
        public BaseRackInfo SelectedRack
        {
            get { return selectedRack; }
            set
            {
                selectedRack = value;
                RaisePropertyChanged("SelectedRack");
            }
        }

        /// <summary>
        /// Command defined for Configure button
        /// </summary>
        public ICommand SelectBaseRackCommand
        {
            get
            {
                if (selectBaseRackCommand == null)
                {
                    // CanExecute keeps Configure disabled until a rack is selected.
                    selectBaseRackCommand = new RelayCommand(ExecuteSelectBaseRack, () => SelectedRack != null);
                }
                return selectBaseRackCommand;
            }
        }

        /// <summary>
        /// Command, Executes on Rack Slot Button Click
        /// </summary>
        public ICommand SlotButtonClicked
        {
            get
            {
                if (slotButtonClicked == null)
                {
                    // The command parameter is the clicked slot's view model.
                    slotButtonClicked = new RelayCommand<RackSlotViewModel>(ExecuteRackModuleChange);
                }
                return slotButtonClicked;
            }
        }

        /// <summary>
        /// Command, Executes on Rack Slot change button click
        /// </summary>
        public ICommand ChangeHeaderAssemblyCommand
        {
            get
            {
                if (changeHeaderAssemblyCommand == null)
                {
                    changeHeaderAssemblyCommand = new RelayCommand<RackSlotViewModel>(ExecuteChangeHeaderAssemblyCommand);
                }
                return changeHeaderAssemblyCommand;
            }
        }

        /// <summary>
        /// Command, Executes on Add button click
        /// </summary>
        public ICommand AddHeaderAssemblyCommand
        {
            get
            {
                if (addHeaderAssemblyCommand == null)
                {
                    addHeaderAssemblyCommand = new RelayCommand<RackSlotViewModel>(ExecuteAddHeaderAssemblyCommand);
                }
                return addHeaderAssemblyCommand;
            }
        }

        /// <summary>
        /// Set to false in the constructor and to true only after a successful add or replace.
        /// </summary>
        public bool IsHeaderAssemblyAdded { get; set; }
        
        /// <summary>
        /// The message content is the selected rack's ordering code. In edit mode the existing
        /// rack's name is kept whatever rack is chosen. Otherwise, for an ordering code "BR4" the
        /// name becomes "HeaderAssembly-BR4"; a null message gives just "HeaderAssembly-".
        /// </summary>
        private void BaseRackSelectionChanged(NotificationMessage<string> message)
        {
            string orderingcode = message?.Content;

            if (isConfiguredFlag == true)
            {                
                BaseRackUsername = headerViewModel.BaseRack.UserName;
            }
            else
            {
                BaseRackUsername = "HeaderAssembly-" + orderingcode;
            }                       
        }
        
        /// <summary>
        /// call back method for Add button event on assembly configure popup
        /// </summary>
        /// <param name="obj"></param>
        private void ExecuteAddHeaderAssemblyCommand(RackSlotViewModel obj)
        {
            try
            {
                // Validation runs again because the name can still be edited after Configure.
                if (!ValidateData())
                {
                    return;
                }

                List<ParameterModel> updatedParameter = new List<ParameterModel>();

                // Name and UserName both take the entered rack name.
                BaseRackModel baseRackModel = new BaseRackModel(selectedRack)
                { UserName = BaseRackUsername, Name = BaseRackUsername };

                // Modules are appended to AssemblyModules in slot order. Slots holding neither a
                // header nor an IO module view model are skipped.
                foreach (RackSlotViewModel slot in RackSlots)
                {
                    if (slot.InsertedModule != null)
                    {
                        if (slot.InsertedModule is HeaderViewModel)
                        {
                            HeaderViewModel header = slot.InsertedModule as HeaderViewModel;
                            // The header takes the slot's numbers, and its name is rebuilt as
                            // ordering code plus logical slot, e.g. "H1" in slot "2" becomes
                            // "H1_2".
                            header.SlotNo = slot.SlotNo;
                            header.SystemModuleSlotNo = slot.SystemModuleSlotNo;
                            header.UserName = header.OrderingCode + "_" + slot.SystemModuleSlotNo;
                            baseRackModel.AssemblyModules.Add(header.Header);
                        }
                        if (slot.InsertedModule is IOModuleViewModel)
                        {
                            IOModuleViewModel iOModuleView = slot.InsertedModule as IOModuleViewModel;
                            iOModuleView.SlotNo = slot.SlotNo;
                            iOModuleView.SystemModuleSlotNo = slot.SystemModuleSlotNo;
                            // Unlike headers, the current name is kept and the slot is appended,
                            // e.g. "M-BC" in slot "3" becomes "M-BC_3".
                            iOModuleView.UserName = iOModuleView.UserName + "_" + slot.SystemModuleSlotNo;
                            baseRackModel.AssemblyModules.Add(iOModuleView.IOModule);
                        }
                    }
                }

                baseRackModel.Description = selectedRack.General.Description.ToString();
                
                if (isConfiguredFlag == true) //Header Assembly is already added and new Assembly selection is made
                {
                    // On replace, the IO modules already attached to the old rack are carried into
                    // the new model.
                    foreach (IOModuleModel iOmodule in headerViewModel.BaseRack.BaseRackModel.IOModuleCollection)
                    {
                        baseRackModel.IOModuleCollection.Add(iOmodule);
                    }

                    // The question is asked only when some parameter of the configured header
                    // differs from its default. No resets the new primary header's parameters. A
                    // null dialog result neither resets nor copies.
                    if (headerViewModel.ParametersList.Any(p => p.IsDefaultValueChanged == true))
                    {
                        bool? result = customDialogService.ShowMessageBox(Properties.Resources.ConfigurationChangedWantToContinueWithSameParameters, Properties.Resources.Warning,
                        MIOMessageBoxButtons.YesNo);
                        if (result == false)
                        {
                            //Reset assembly parameters
                            baseRackModel.PrimaryHeader?.ResetParametersToDefault();
                        }

                        // Parameters are copied only for a five-module assembly and only after a
                        // Yes.
                        if (baseRackModel.AssemblyModules.Count == 5 && result == true)
                        {
                            //old header assembly/primary header of new selection
                            if (headerViewModel.BaseRack.BaseRackModel.AssemblyModules.Count == 5)
                            {
                                // The match is on the exact type HeaderModel, so subclasses are
                                // excluded. The first non-primary header of the old five-module
                                // assembly is taken.
                                ModuleModel module = headerViewModel.BaseRack.BaseRackModel.AssemblyModules.FirstOrDefault(asm =>
                                asm.GetType().Equals(typeof(HeaderModel)) && !asm.IsPrimaryHeader);
                                if (module != null)
                                {
                                    // From the old secondary header, parameter 10 is taken only if
                                    // changed, while 11 and 12 are taken always.
                                    updatedParameter = module.ParametersList.Where(par => (par.IsDefaultValueChanged && par.Number == 10) || par.Number == 11 || par.Number == 12).ToList();
                                }
                            }

                            //new Header added
                            ModuleModel moduleModel = baseRackModel.
                                AssemblyModules.FirstOrDefault(asm => asm.GetType().Equals(typeof(HeaderModel)) && !asm.IsPrimaryHeader);
                            // The configured header's changed parameters, other than 10, 11 and
                            // 12, are added. Each value is written into the new secondary header's
                            // parameter of the same Name. SingleOrDefault throws if a name is
                            // missing or appears twice there.
                            if (moduleModel != null)
                            {
                                //Add changed parameter of old module to new module
                                updatedParameter.AddRange(headerViewModel.ParametersList.Where(par => (par.IsDefaultValueChanged && (par.Number != 10 && par.Number != 11 && par.Number != 12))));
                                foreach (ParameterModel para in updatedParameter)
                                {
                                    moduleModel.ParametersList.SingleOrDefault(p => p.Name.Equals(para.Name)).Value = para.Value;
                                }
                            }
                        }
                    }

                    // The flag is cleared so later checks treat the popup as adding a new
                    // assembly.
                    projectManagementService.ReplaceBaseRackService(baseRackModel, selectedBaseRackIndex);
                    isConfiguredFlag = false;
                }
                else //new Header Assembly is selected
                {
                    projectManagementService.AddBaseRackService(baseRackModel);
                }               
                
                //Close signal is flag used for closing the popup
                IsHeaderAssemblyAdded = true; //This signal is used for showing Header Assembly added to browser
                // Set raises the change only when the value differs, so the view sees a single
                // true transition.
                CloseSignal = true;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Validate Select Base Rack Variant username
        /// </summary>
        /// <returns></returns>
        private bool ValidateData()
        {
            // Checks run in order (empty, length, pattern, duplicate); the first failure shows a
            // message and returns false.
            if (string.IsNullOrEmpty(BaseRackUsername))
            {
                customDialogService.ShowMessageBox(Properties.Resources.UserNameCannotBeEmpty, Properties.Resources.Error, MIOMessageBoxButtons.Ok);
                return false;
            }
            if (BaseRackUsername.Length > 32)
            {
                customDialogService.ShowMessageBox(Properties.Resources.MaxCharactersForUserName, Properties.Resources.Error, MIOMessageBoxButtons.Ok);
                return false;
            }

            // The name must start with an ASCII letter and contain only word characters, hyphens
            // and dots. It must end in a letter, digit, or underscore not directly after "-" or
            // ".". For example "Rack_1" and "A" pass, while "1Rack", "Rack-" and "Rack-_" fail.
            if (!Regex.IsMatch(BaseRackUsername, @"^(?=[a-zA-Z])[-\w.]{0,32}([a-zA-Z\d]|(?<![-.])_)$"))
            {
                customDialogService.ShowMessageBox(Properties.Resources.UserNameInvalid, Properties.Resources.Error, MIOMessageBoxButtons.Ok);
                return false;
            }

            // The comparison ignores case. In edit mode a name equal to the rack's own current
            // name is allowed. For example, editing "Line1" accepts "LINE1" but rejects another
            // rack's name. BaseRackViewModel entries are read through a cast, others through their
            // own UserName.
            if (projectHeaders.Any(header => header.GetType().Equals(typeof(BaseRackViewModel)) ?
            (isConfiguredFlag ? ((BaseRackViewModel)header).UserName.Equals(BaseRackUsername, StringComparison.InvariantCultureIgnoreCase) &&
                 !((BaseRackViewModel)header).UserName.Equals(headerViewModel.BaseRack.UserName, StringComparison.InvariantCultureIgnoreCase)
                                : ((BaseRackViewModel)header).UserName.Equals(BaseRackUsername, StringComparison.InvariantCultureIgnoreCase)) :
                  (isConfiguredFlag ? header.UserName.Equals(BaseRackUsername, StringComparison.InvariantCultureIgnoreCase) &&
                  !header.UserName.Equals(headerViewModel.BaseRack?.UserName, StringComparison.InvariantCultureIgnoreCase) : header.UserName.Equals(BaseRackUsername, StringComparison.InvariantCultureIgnoreCase))
                ))
            {
                customDialogService.ShowMessageBox(Properties.Resources.UserNameAlreadyExists, "Error", MIOMessageBoxButtons.Ok);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Command executes on click of change assemlby button in Rack View
        /// </summary>
        /// <param name="obj"></param>
        private void ExecuteChangeHeaderAssemblyCommand(RackSlotViewModel obj)
        {
            // Goes back to rack selection. The selected rack and name are kept, and only the built
            // slots are discarded.
            RackSlots?.Clear();
            ShowConfigHeader = false;
            ShowAssemblySelection = true;
            Title = titleSelectHeaderAssembly;
        }

        /// <summary>
        /// Call back method for Rack module configuration
        /// </summary>
        /// <param name="rackSlotInfo"></param>
        private void ExecuteRackModuleChange(RackSlotViewModel rackSlotInfo)
        {
            // Delete takes precedence over change. A deletable slot (a default secondary header)
            // gets the empty module, and both flags are cleared, so further clicks on it do
            // nothing.
            if (rackSlotInfo.CanDelete) 
            {
                rackSlotInfo.InsertedModule = new IOModuleViewModel(new IOModuleModel(emptyModule));
                rackSlotInfo.InsertedModule.UserName = emptyModule.General.OrderingCode;
                rackSlotInfo.CanDelete = false;
                rackSlotInfo.CanChange = false;
            }
            else if (rackSlotInfo.CanChange) 
            {
                // The dialog offers the slot's supported module type ids. The slot is updated only
                // if the dialog reports its Change button. An "M-BC" choice is renamed to its
                // ordering code, and other choices keep their name.
                AddModuleViewModel addModuleViewModel = new AddModuleViewModel(rackSlotInfo.SupportedModules);
                
                customDialogService.ShowDialog(typeof(AddModuleView), addModuleViewModel);
                if (addModuleViewModel.IsChangeButtonClicked)
                {
                    var selectedIOModule = addModuleViewModel.SelectedIOModule;
                    if (selectedIOModule.OrderingCode.Equals("M-BC"))
                    {
                        selectedIOModule.UserName = selectedIOModule.OrderingCode;
                    }
                    rackSlotInfo.InsertedModule = selectedIOModule;
                }
            }
        }

        /// <summary>
        /// Command executes on click of configure button in header assembly selection popup UI
        /// </summary>
        private void ExecuteSelectBaseRack()
        {
            // Configure rebuilds the slot list each time, discarding earlier slot edits.
            if (!ValidateData())
            {
                return;
            }

            Title = titleConfigureHeaderAssembly;
            ShowConfigHeader = true;
            ShowAssemblySelection = false;
            PopulateDefaultConfiguration();
        }
        #endregion
        public bool ShowAssemblySelection
        {
            get
            {
                return showAssemblySelection;
            }

            set
            {
                showAssemblySelection = value;
                RaisePropertyChanged("ShowAssemblySelection");
            }
        }

        public bool ShowConfigHeader
        {
            get
            {
                return showConfigHeader;
            }

            set
            {
                showConfigHeader = value;
                RaisePropertyChanged("ShowConfigHeader");
            }
        }

        public ObservableCollection<RackSlotViewModel> RackSlots
        {
            get
            {
                return rackSlots;
            }

            set
            {
                rackSlots = value;
                RaisePropertyChanged("RackSlots");
            }
        }

        public string Title
        {
            get
            {
                return titel;
            }

            set
            {
                titel = value;
                RaisePropertyChanged("Title");
            }
        }

        public bool CloseSignal
        {
            get { return closeSignal; }
            set { Set(() => CloseSignal, ref closeSignal, value); }
        }

        private void PopulateDefaultConfiguration()
        {
            // The existing collection is cleared rather than replaced, so views bound to it keep
            // the same instance.
            if (RackSlots == null)
            {
                RackSlots = new ObservableCollection<RackSlotViewModel>();
            }
            else
            {
                RackSlots.Clear();
            }

            // One slot view model is created per slot of the selected rack, in the rack's
            // configured order.
            foreach (RackSlotInfo slot in selectedRack.SlotConfig.RackSlots)
            {
                RackSlotViewModel rackSlotModel = new RackSlotViewModel()
                {
                    RackSlotIndex = slot.RackSlotIndex,
                    SlotNo = slot.SlotNo,
                    IsPrimaryHeader = slot.IsPrimaryHeader,
                    SystemModuleSlotNo = slot.SystemModuleSlotNo,
                    SupportedModules = slot.SupportedModules
                };

                //Fill the default inserted modules based on implcit, physical modules defined for the selected baserack
                if (rackSlotModel.SupportedModules.Contains(17))   //Slot supports header module
                {
                    if (slot.IsPrimaryHeader) //if slot is PH Slot
                    {
                        // The primary slot holds the header being configured itself and is locked.
                        headerViewModel.IsPrimaryHeader = slot.IsPrimaryHeader;
                        rackSlotModel.InsertedModule = headerViewModel;
                        rackSlotModel.CanChange = false;
                        rackSlotModel.CanDelete = false;
                    }
                    else //for if secondary header is suppoorted
                    {
                        // The fieldbus is found by the configured header's FieldBusId. The
                        // secondary header is built from the description matching its ordering
                        // code, version and that fieldbus's name.
                        FieldBus fieldbus = SystemSettings.SystemSetting?.FieldBuses?.FirstOrDefault(f => f.Id == headerViewModel.Header.Header.FieldBusId);
                       
                        HeaderViewModel secondaryHeader = new HeaderViewModel(new HeaderModel(HeaderReposiratory.HeaderDeviceDescriptionCollection.
                        FirstOrDefault(h => h.General.OrderingCode.Equals(headerViewModel.OrderingCode) && h.General.Version == headerViewModel.Header.Header.VersionInfo && h.General.FieldBus.Equals(fieldbus.Name))))
                        { ProcessDataChannels = null }; //Reset Process Data Channels

                        // The secondary header is given the configured header's
                        // ProcessDataChannels value and the same fieldbus id.
                        secondaryHeader.ProcessDataChannels = headerViewModel.ProcessDataChannels;
                        secondaryHeader.Header.FieldBusId = fieldbus.Id;
                        secondaryHeader.IsPrimaryHeader = slot.IsPrimaryHeader;
                        rackSlotModel.InsertedModule = secondaryHeader;
                        // A secondary header is the only default that is both changeable and
                        // deletable.
                        rackSlotModel.CanChange = true;
                        rackSlotModel.CanDelete = true;
                        rackSlotModel.InsertedModule.UserName = rackSlotModel.InsertedModule.OrderingCode;
                    }
                }
                else if (rackSlotModel.SupportedModules.Contains(18)) //If slot supports dio module
                {
                    // The first IO description of module type 18 becomes the default. It can be
                    // swapped but not deleted.
                    rackSlotModel.InsertedModule = new IOModuleViewModel(new IOModuleModel(IOModuleReposiratory.IOModulerDeviceDescriptionCollection.
                        FirstOrDefault(m => m.General.ModuleType.Equals(18))));
                    rackSlotModel.CanChange = true;
                    rackSlotModel.CanDelete = false;
                    rackSlotModel.InsertedModule.UserName = rackSlotModel.InsertedModule.OrderingCode;
                }
                else if (rackSlotModel.SupportedModules.Contains(19)) //If slot supports Ai module
                {
                    rackSlotModel.InsertedModule = new IOModuleViewModel(new IOModuleModel(IOModuleReposiratory.IOModulerDeviceDescriptionCollection.
                        FirstOrDefault(m => m.General.ModuleType.Equals(19))));
                    rackSlotModel.CanChange = true;
                    rackSlotModel.CanDelete = false;
                    rackSlotModel.InsertedModule.UserName = rackSlotModel.InsertedModule.OrderingCode;
                }
                else if (rackSlotModel.SupportedModules.Contains(20)) //If slot supports Ao module
                {
                    rackSlotModel.InsertedModule = new IOModuleViewModel(new IOModuleModel(IOModuleReposiratory.IOModulerDeviceDescriptionCollection.
                        FirstOrDefault(m => m.General.ModuleType.Equals(20))));
                    // This default is fixed: neither change nor delete is enabled.
                    rackSlotModel.CanChange = false;
                    rackSlotModel.CanDelete = false;
                    rackSlotModel.InsertedModule.UserName = rackSlotModel.InsertedModule.OrderingCode;
                }
                else //Empty M-BC module
                {
                    rackSlotModel.InsertedModule = new IOModuleViewModel(new IOModuleModel(emptyModule));
                    rackSlotModel.CanChange = false;
                    rackSlotModel.CanDelete = false;
                    rackSlotModel.InsertedModule.UserName = rackSlotModel.InsertedModule.OrderingCode;
                }
                RackSlots.Add(rackSlotModel);
            }
        }
    }
}
