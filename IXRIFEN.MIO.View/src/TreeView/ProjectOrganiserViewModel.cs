using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using IXRIFEN.MIO.DataControl.Repositories;
using IXRIFEN.MIO.DataControl.Services;
using IXRIFEN.MIO.Infrastructure;
using IXRIFEN.MIO.View.Services;
using IXRIFEN.MIO.View.ViewModel;
using IXRIFEN.MIO.DataControlLogic.Models;
using IXRIFEN.MIO.DataControl.Models;
using IXRIFEN.MIO.View.Properties;

namespace IXRIFEN.MIO.View.TreeView
{
	public sealed partial class ProjectOrganiserViewModel : ViewModelBase
	{
		#region Fields
		private string projectFilePath;
		private bool visibleSecuritySetting = false;
		private ProjectViewModel chosenProject;
		private HeaderViewModel chosenHeader;
		private IOModuleViewModel chosenIOModule;
		private BaseRackViewModel chosenBaseRack;
		private Type selectedNodeType;
		private string selectedHeaderName, selectedHeaderOrderingCode;
		private string selectedIOModuleName, selectedIOModuleOrderingConde;
		private IProjectManagementService projectManagementService;
		private ICustomDialogService customDialogService;
		private IMessageDialogService messageDialogService;
		private IProjectRepository projectRepository;
		private ILogMessageRepository messageRepository;
		private IOfflineOperationsService offlineOperationsService;
		private ILogger logger;
		private bool isProjectLocked;
		private ObservableCollection<ProjectViewModel> projects;
		private string offlineStatusText;
		private string currentSelectedTab;
		private KeyValuePair<ProductViewOptions, string> productViewOption;
		private KeyValuePair<ShowValueOptions, string> showValueOption;
		#endregion

		#region Constructors
		public ProjectOrganiserViewModel(IProjectManagementService projectManagementService, ICustomDialogService customDialogService, ILogMessageRepository messageRepository,
			IOfflineOperationsService offlineOperationsService, ILogger logger
			, IMessageDialogService messageDialogService, IProjectRepository projectRepository)
		{
			this.projectManagementService = projectManagementService;
			this.customDialogService = customDialogService;
			this.messageDialogService = messageDialogService;
			this.projectRepository = projectRepository;
			this.messageRepository = messageRepository;
			this.offlineOperationsService = offlineOperationsService;
			this.logger = logger;
			this.OfflineStatusText = "Offline";
			this.CurrentSelectedTab = "ImageTab";
			this.ProductViewOption = new KeyValuePair<ProductViewOptions, string>(ProductViewOptions.UserView, "User Name View");
			this.InitializeCommands();
			#region Messenger Registration

			// Mirrors a selection made in the image view onto the tree. Modules are matched by
			// ordering code and user name together, and only the first project is searched.
			MessengerInstance.Register<ModuleViewModel>(this, "ImageViewModuleSelected", moduleViewModel =>
			{
				Type moduleType = moduleViewModel.GetType();

				if (moduleType == typeof(HeaderViewModel))
				{
					// Like the IO module branch below, this takes the first match and ignores no
					// match.
					var headerVM = Projects[0].HeaderCollection.FirstOrDefault(
						h => h.OrderingCode == moduleViewModel.OrderingCode && h.UserName == moduleViewModel.UserName);
					if (headerVM != null)
					{
						headerVM.IsSelected = true;
					}
				}

				if (moduleType == typeof(IOModuleViewModel))
				{
					var iomoduleVM = Projects[0].HeaderCollection.SelectMany(h =>
							h.IOModuleCollection)?
						.Where(m =>
							m.OrderingCode == moduleViewModel.OrderingCode && m.UserName == moduleViewModel.UserName)?
						.FirstOrDefault();
					if (iomoduleVM != null)
					{
						iomoduleVM.IsSelected = true;
					}
				}
			});
			#endregion
		}
		#endregion

		#region Properties

		#region Commands

		/// <summary>
		/// Commands to select an IO module
		/// </summary>
		public ICommand SelectionChangedCommand { get; set; }

		/// <summary>
		/// Command to handle tree node double click
		/// </summary>
		public ICommand MouseDoubleClickCommand { get; set; }

		/// <summary>
		/// Command to handle tree node right button click
		/// </summary>
		public ICommand MouseRightButtonUpCommand { get; set; }

		/// <summary>
		/// Command to handle add headers option in tree view
		/// </summary>
		public ICommand AddHeaderCommand { get; set; }

		/// <summary>
		/// Command to handle edit headers option in tree view
		/// </summary>
		public ICommand EditHeaderCommand { get; set; }

		/// <summary>
		/// Command to handle add IO module option in tree view
		/// </summary>
		public ICommand AddIOModuleCommand { get; set; }

		/// <summary>
		/// Command to handle edit IO module option in tree view
		/// </summary>
		public ICommand EditIOModuleCommand { get; set; }

		/// <summary>
		/// Command to handle delete IO module option in tree view
		/// </summary>
		public ICommand DeleteCommand { get; set; }

		/// <summary>
		/// Move up the IO module within subdirectory
		/// </summary>
		public ICommand MoveUpCommand { get; set; }

		/// <summary>
		/// Move down the IO module within subdirectory
		/// </summary>
		public ICommand MoveDownCommand { get; set; }

		/// <summary>
		/// Command to reset an IO Module to default settings
		/// </summary>
		public ICommand ResetToDefaultCommand { get; set; }

		/// <summary>
		/// Command to invoke Communication setting dialog
		/// </summary>
		public ICommand CommSettingCommand { get; set; }

		/// <summary>
		/// Command to check consistency of the IO modules 
		/// </summary>
		public ICommand ConfigurationCheckCommand { get; set; }

		/// <summary>
		/// Command to change the version of the header
		/// </summary>
		public ICommand ChangeVersionCommand { get; set; }

		/// <summary>
		/// Command to chage the security settings for the project
		/// </summary>
		public ICommand SecuritySettingCommand { get; set; }

		/// <summary>
		/// Command to Mark current module as reserved
		/// </summary>
		public ICommand MarkAsReservedCommand { get; set; }

		/// <summary>
		/// Command to Export Current IOModule YAML
		/// </summary>
		public ICommand ExportIOModuleCommand { get; set; }

		/// <summary>
		/// Command to Import IOModule
		/// </summary>
		public ICommand ImportIOmodulesCommand { get; set; }
		#endregion

		/// <summary>
		/// Gets or sets the path of the project file
		/// </summary>
		public string ProjectFilePath
		{
			get
			{
				return this.projectFilePath;
			}
			set
			{
				// A null or empty path is ignored outright: no project is loaded and no change is
				// raised.
				if (string.IsNullOrEmpty(value))
				{
					return;
				}

				this.projectFilePath = value;

				if (LoadProject(value))
				{
					// After a successful load, a detected mismatch takes precedence and that
					// module is selected. Otherwise the first header is selected; for a base rack,
					// its primary header is selected instead.
					if (ExecuteMismatchCheckForModules(true))
					{
						ExecuteMismatchForSelectedModule(mismatchModule);
					}
					else if (this.Projects[0].HeaderCollection?.Count > 0)
					{
						if (this.Projects[0].HeaderCollection[0] is BaseRackViewModel)
						{
							(this.Projects[0].HeaderCollection[0] as BaseRackViewModel).PrimaryHeader.IsSelected = true;
						}
						else
						{
							this.Projects[0].HeaderCollection[0].IsSelected = true;
						}
					}
				}
				this.RaisePropertyChanged(() => ProjectFilePath);
			}
		}

		public bool VisibleSecuritySetting
		{
			get { return this.visibleSecuritySetting; }
			set { Set(() => VisibleSecuritySetting, ref visibleSecuritySetting, value); }
		}
		/// <summary>
		/// Active project
		/// </summary>
		public ProjectViewModel ChosenProject
		{
			get
			{
				return this.chosenProject;
			}
			set
			{
				this.chosenProject = value;
				this.RaisePropertyChanged(() => ChosenProject);
			}
		}

		/// <summary>
		/// The header chosen in project tree view
		/// </summary>
		public HeaderViewModel ChosenHeader
		{
			get
			{
				return this.chosenHeader;
			}
			set
			{
				// The IO module name and code are always cleared, so choosing a header drops the
				// IO module part of the selection. Setting null clears only those two fields and
				// keeps the old header name and code.
				this.chosenHeader = value;

				if (value != null)
				{
					this.SelectedHeaderName = value.Header.UserName;
					this.SelectedHeaderOrderingCode = value.Header.OrderingCode;
				}

				this.SelectedIOModuleName = string.Empty;
				this.SelectedIOModuleOrderingCode = string.Empty;

				this.RaisePropertyChanged(() => ChosenHeader);
			}
		}

		/// <summary>
		/// The IO Module chosen in tree view
		/// </summary>
		public IOModuleViewModel ChosenIOModule
		{
			get
			{
				return this.chosenIOModule;
			}
			set
			{
				this.chosenIOModule = value;

				if (value != null)
				{
					// For modules that require header assembly, the setter returns before the
					// selection text is updated and before the change is raised. The field is
					// already stored, but bindings are not told of the change.
					if (value.IOModule.RequiresHeaderAssembly)
					{
						return;
					}

					this.SelectedIOModuleName = value.IOModule.UserName;
					this.SelectedHeaderName = value.IOModule.Header.UserName;

					this.SelectedIOModuleOrderingCode = value.IOModule.OrderingCode;
					this.SelectedHeaderOrderingCode = value.IOModule.Header.OrderingCode;
				}

				this.RaisePropertyChanged(() => ChosenIOModule);
			}
		}

		/// <summary>
		/// The parent of IO Module chosen in tree view
		/// </summary>
		public BaseRackViewModel ChosenBaseRack
		{
			get
			{
				return this.chosenBaseRack;
			}
			set
			{
				this.chosenBaseRack = value;
			}
		}

		/// <summary>
		/// The type of the node selected by the user
		/// Usefull to keep track of the last selected node type in tree view
		/// </summary>
		public Type SelectedNodeType
		{
			get
			{
				return this.selectedNodeType;
			}
			set
			{
				this.selectedNodeType = value;
				this.RaisePropertyChanged(() => SelectedNodeType);
			}
		}

		/// <summary>
		/// Gets values of header info
		/// </summary>
		public string SelectedHeaderName
		{
			get
			{
				return this.selectedHeaderName;
			}
			set
			{
				this.selectedHeaderName = value;
				this.RaisePropertyChanged(() => SelectedHeaderName);
			}
		}
		public string SelectedHeaderOrderingCode
		{
			get
			{
				return this.selectedHeaderOrderingCode;
			}
			set
			{
				this.selectedHeaderOrderingCode = value;
				this.RaisePropertyChanged(() => SelectedHeaderOrderingCode);
			}
		}

		/// <summary>
		/// Gets values of IOModule info
		/// </summary>
		public string SelectedIOModuleName
		{
			get
			{
				return this.selectedIOModuleName;
			}
			set
			{
				this.selectedIOModuleName = value;
				this.RaisePropertyChanged(() => SelectedIOModuleName);
			}
		}
		public string SelectedIOModuleOrderingCode
		{
			get
			{
				return this.selectedIOModuleOrderingConde;
			}
			set
			{
				this.selectedIOModuleOrderingConde = value;
				this.RaisePropertyChanged(() => SelectedIOModuleOrderingCode);
			}
		}

		/// <summary>
		/// Project locked property
		/// </summary>
		public bool IsProjectLocked
		{
			get
			{
				return this.isProjectLocked;
			}
			set
			{
				// Set already raises the change when the value differs, so this second call raises
				// it again, and raises it even when the value is unchanged.
				Set(() => IsProjectLocked, ref isProjectLocked, value);
				this.RaisePropertyChanged(() => IsProjectLocked);
			}
		}

		/// <summary>
		/// Collection of projects
		/// </summary>
		public ObservableCollection<ProjectViewModel> Projects
		{
			get
			{
				if (projects == null)
				{
					projects = new ObservableCollection<ProjectViewModel>();
				}

				return projects;
			}
			set
			{
				this.projects = value;
				this.RaisePropertyChanged("Projects");

				// Hooks collection-change handlers on every project, header and base rack. Only
				// handlers on the new collection are attached, and those on a previous collection
				// are never detached, so assigning the same projects twice raises each event
				// twice.
				foreach (var item in this.Projects)
				{
					item.PropertyChanged += Project_PropertyChanged;
					item.Project.HeaderCollection.CollectionChanged += HeaderCollection_CollectionChanged;
					foreach (var header in item.HeaderCollection)
					{
						// The type test is exact, so any subclass of HeaderViewModel falls into
						// the else branch and must be a BaseRackViewModel, or the cast yields
						// null.
						if (header.GetType().Equals(typeof(HeaderViewModel)))
						{
							header.Header.IOModuleCollection.CollectionChanged += IOModuleCollection_CollectionChanged;
						}
						else
						{
							(header as BaseRackViewModel).BaseRackModel.IOModuleCollection.CollectionChanged += IOModuleCollection_CollectionChanged;
							(header as BaseRackViewModel).BaseRackModel.AssemblyModules.CollectionChanged += AssemblyModules_CollectionChanged;
						}

					}
				}
			}
		}

		/// <summary>
		/// Rebuilds the view model of an assembly module that was replaced in a base rack and
		/// selects the new one. Only Replace is handled; Add, Remove, Move and Reset are ignored.
		/// The branch is chosen by SelectedNodeType, so the replaced item must be a HeaderModel
		/// when a header node was last selected and an IOModuleModel otherwise, or the cast throws.
		/// </summary>
		private void AssemblyModules_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			switch (e?.Action)
			{
				case NotifyCollectionChangedAction.Replace:
					if (this.SelectedNodeType.Equals(typeof(HeaderViewModel)))
					{
						HeaderModel oldHdrItem = (HeaderModel)e.OldItems[0];
						// The base rack's index in the model collection is reused as an index into
						// the view-model collection, so both collections must stay in the same
						// order. If the rack is not found, IndexOf returns -1 and the lookup
						// throws.
						var baseRackInd = this.Projects[0].Project.HeaderCollection.IndexOf(oldHdrItem.BaseRack);
						var AssemblyModulesCollection = ((BaseRackViewModel)this.Projects[0].HeaderCollection[baseRackInd]).SubModulesGroups.FirstOrDefault(sm => sm.ModuleGroupName.Equals("Assembly Modules"));
						//Handle only Replcement of assembly module.
						oldHdrItem = (HeaderModel)e.OldItems[0];
						// The new header view model is built from the replacing model but keeps
						// the user name of the model it replaces, so the tree label does not
						// change on replacement.
						HeaderViewModel newHeaderVM = new HeaderViewModel((HeaderModel)e.NewItems[0], this.Projects[0]);
						newHeaderVM.UserName = oldHdrItem.UserName;
						newHeaderVM.BaseRack = this.Projects[0].HeaderCollection[baseRackInd] as BaseRackViewModel;
						// The replacement goes into the same slot as in the model
						// (NewStartingIndex), keeping the assembly group in step with
						// AssemblyModules.
						AssemblyModulesCollection.SubModules[e.NewStartingIndex] = newHeaderVM;
						AssemblyModulesCollection.SubModules[e.NewStartingIndex].IsSelected = true;
					}
					else
					{
						IOModuleModel iomodel = (IOModuleModel)e.OldItems[0];
						var baseRackInd = this.Projects[0].Project.HeaderCollection.IndexOf(iomodel.BaseRack);
						var AssemblyModulesCollection = ((BaseRackViewModel)this.Projects[0].HeaderCollection[baseRackInd]).SubModulesGroups.FirstOrDefault(sm => sm.ModuleGroupName.Equals("Assembly Modules"));
						IOModuleViewModel newIOModuleVM = new IOModuleViewModel((IOModuleModel)e.NewItems[0], this.Projects[0].HeaderCollection[baseRackInd] as BaseRackViewModel);
						AssemblyModulesCollection.SubModules[e.NewStartingIndex] = newIOModuleVM;
						AssemblyModulesCollection.SubModules[e.NewStartingIndex].IsSelected = true;
					}
					break;
				default:
					break;
			}

		}

		/// <summary>
		/// Gets the offline status text
		/// </summary>
		public string OfflineStatusText
		{
			get
			{
				return this.offlineStatusText;
			}

			private set
			{
				this.offlineStatusText = value;
				this.RaisePropertyChanged("OfflineStatusText");
			}
		}

		/// <summary>
		/// Gets the current selected tab in visualization tool
		/// To interaction between Moduleimages and Moduletextboxctrl 
		/// </summary>
		public string CurrentSelectedTab
		{
			get
			{
				return this.currentSelectedTab;
			}

			set
			{
				this.currentSelectedTab = value;
				this.RaisePropertyChanged("CurrentSelectedTab");
			}
		}

		/// <summary>
		/// Gets the selected ProductView Value.
		/// </summary>
		public KeyValuePair<ProductViewOptions, string> ProductViewOption
		{
			get
			{
				return this.productViewOption;
			}
			set
			{
				this.productViewOption = value;
				this.RaisePropertyChanged("ProductViewOption");
			}
		}

		/// <summary>
		/// Gets the selected showValue Value.
		/// </summary>
		public KeyValuePair<ShowValueOptions, string> ShowValueOption
		{
			get
			{
				return this.showValueOption;
			}
			set
			{
				this.showValueOption = value;
				this.RaisePropertyChanged("ShowValueOption");
			}
		}

		private bool isOnline;

		/// <summary>
		/// This determines if the application will connect to physical modules or not
		/// </summary>
		public bool IsOnline
		{
			get { return this.isOnline; }
			set
			{
				// Returns early when the value is unchanged, so repeated sets send no duplicate
				// messages and add no duplicate log entries.
				if (this.isOnline == value)
				{
					return;
				}
				// The field must be set before the messages below are sent, because receivers and
				// the CanExecute checks read IsOnline back.
				this.isOnline = value;    //Required line
				// Re-evaluates every command's CanExecute now that the online flag has changed.
				// Without it the tree's add, edit, delete and import commands keep their old
				// enabled state until the next input event.
				CommandManager.InvalidateRequerySuggested();    //Required line
				if (value)    //This is set from GUI
				{
					//To disable tree view items
					MessengerInstance.Send("OnlineModeActivated", "OnlineModeActivated");
					// Going online dereferences ChosenHeader without a null check, so a header
					// must already be chosen before IsOnline is set to true.
					this.messageRepository.AddNewMessage(string.Format(Resources.ConnectedToHeader, this.ChosenHeader.UserName, this.ChosenHeader.OrderingCode), MessageTypes.Info);
				}
				else
				{
					MessengerInstance.Send("OnlineModeDeactivated", "OnlineModeDeactivated");
				}
				//This notifies all modules about Online state

				MessengerInstance.Send<bool>(this.IsOnline, "NotifyOnlineStateToModules");
				if (this.ChosenIOModule != null)
				{
					MessengerInstance.Send<IOModuleViewModel>(this.ChosenIOModule, "NotifyOnlineStateToModules");
				}
				else if (this.ChosenHeader != null)
				{
					MessengerInstance.Send<HeaderViewModel>(this.ChosenHeader, "NotifyOnlineStateToModules");
				}
				// Mirrors the state into a static flag so code without a reference to this view
				// model can see it. It is written only after the notifications, so receivers still
				// read the old static value while handling them.
				Constants.bIsProjectOnline = (this.IsOnline);
				this.RaisePropertyChanged("IsOnline");
			}
		}

		private bool outputTestModeEnabled = false;
		/// <summary>
		/// Enable / Disable the Emergency modes check box
		/// </summary>
		public bool OutputTestModeEnabled
		{
			get { return this.outputTestModeEnabled; }
			set
			{
				this.outputTestModeEnabled = value;
				this.RaisePropertyChanged("OutputTestModeEnabled");

			}
		}
		private bool reservedModuleOptionEnabled;

		public bool ReservedModuleOptionEnabled
		{
			get { return this.reservedModuleOptionEnabled; }
			set
			{
				this.reservedModuleOptionEnabled = value;
				this.RaisePropertyChanged("ReservedModuleOptionEnabled");
			}
		}

		private bool reservedModuleOptionVisible;

		public bool ReservedModuleOptionVisible
		{
			get { return this.reservedModuleOptionVisible; }
			set
			{
				this.reservedModuleOptionVisible = value;
				this.RaisePropertyChanged("ReservedModuleOptionVisible");
			}
		}

		/// <summary>
		/// Gets or sets the delegate with custom action
		/// </summary>
		public Func<Task> CustomAction { get; set; }

		public Func<Task> EnableDisableOutputAction { get; set; }

		bool isDirty = false;
		public bool IsDirty
		{
			get
			{
				return isDirty;
			}
			set
			{
				isDirty = value;
				RaisePropertyChanged("IsDirty");
			}
		}

		/// <summary>
		/// Looks only at whether the argument is an IO module or a header, then checks the
		/// currently chosen IO module or header rather than the argument itself. Null returns
		/// false.
		/// </summary>
		private bool IsUnknownModule(ModuleViewModel ModelVM)
		{
			if (ModelVM != null)
			{
				if (ModelVM is IOModuleViewModel)
				{
					if (ChosenIOModule != null)
					{
						if (ChosenIOModule.IOModule.IsUnknown)
						{
							return true;
						}
					}
				}
				else if (ModelVM is HeaderViewModel)
				{
					if (ChosenHeader != null)
					{
						if (ChosenHeader.Header.IsUnknown)
						{
							return true;
						}
					}
				}
			}
			return false;
		}

		private ModuleViewModel mismatchModule;
		/// <summary>
		/// Mismatched module
		/// </summary>
		public ModuleViewModel MismatchModule
		{
			get
			{
				return mismatchModule;
			}
		}

		/// <summary>
		/// -1 means no module index has been chosen.
		/// </summary>
		private int choosenModuleIndex = -1;

		private void RegisterMessages()
		{
		}
		private string markAsReserved = "Mark as Reserved";
		public string MarkAsReserved
		{
			get { return this.markAsReserved; }
			set
			{
				this.markAsReserved = value;
				this.RaisePropertyChanged("MarkAsReserved");
			}
		}

		#endregion

		/// <summary>
		/// Creates the commands of the tree view
		/// </summary>
		private void InitializeCommands()
		{
			this.SelectionChangedCommand = new RelayCommand<System.Windows.Controls.SelectionChangedEventArgs>(this.SelectionChangedExecute);
			this.MouseDoubleClickCommand = new RelayCommand<MouseButtonEventArgs>(this.MouseDoubleClickExecute);
			this.MouseRightButtonUpCommand = new RelayCommand<MouseButtonEventArgs>(this.RightClickExecute);
			this.AddHeaderCommand = new RelayCommand<TreeNodeViewModel>(this.AddHeader, this.CanAddHeader);
			this.EditHeaderCommand = new RelayCommand<HeaderViewModel>(this.EditHeaderDetails, this.CanEditHeaderDetails);
			this.AddIOModuleCommand = new RelayCommand<TreeNodeViewModel>(this.AddIOModule, this.CanAddIOModule);
			this.EditIOModuleCommand = new RelayCommand<IOModuleViewModel>(this.EditIOModuleDetails, this.CanEditIOModuleDetails);
			this.DeleteCommand = new RelayCommand<TreeNodeViewModel>(this.DeleteIOModule, this.CanDeleteIOModule);
			this.ChangeVersionCommand = new RelayCommand<ModuleViewModel>(this.ChangeVersion, this.CanChangeVersion);
			this.MoveUpCommand = new RelayCommand<TreeNodeViewModel>(this.MoveUp, this.CanMoveUp);
			this.MoveDownCommand = new RelayCommand<TreeNodeViewModel>(this.MoveDown, this.CanMoveDown);
			this.ConfigurationCheckCommand = new RelayCommand<TreeNodeViewModel>(this.CheckHeader, this.CanCheckHeader);
			this.MarkAsReservedCommand = new RelayCommand<ModuleViewModel>(this.ToggleModuleReserve, this.CanToggleModuleReserve);
			this.SecuritySettingCommand = new RelayCommand<TreeNodeViewModel>(this.AddSecuritSetting, this.CanAddSecuritSetting);
			this.ResetToDefaultCommand = new RelayCommand<ModuleViewModel>(this.ResetToDefault, this.CanResetToDefault);
			this.CommSettingCommand = new RelayCommand<ModuleViewModel>(this.HardwareSwitchButton, this.CanOpenCommunicationDiag);
			this.ExportIOModuleCommand = new RelayCommand<ModuleViewModel>(this.DownloadIO, this.CanExportIOModuleDiag);
			this.ImportIOmodulesCommand = new RelayCommand<ModuleViewModel>(this.Import, this.CanImportIOModuleDiag);
		}

		/// <summary>
		/// Checks whether IO modules can be imported into the chosen header
		/// </summary>
		private bool CanImportIOModuleDiag(ModuleViewModel module)
		{
			// Nothing can be imported while no header has been chosen.
			if (this.Projects == null || this.Projects.Count <= 0 || Constants.IsAddModuleDialogueOpen || this.ChosenHeader == null || this.ChosenHeader.Header.MaxNumberOfIOModules == 0)
			{
				return false;
			}

			// Import is allowed only offline, on an unlocked project, with a header node selected,
			// and only when that header accepts IO modules.
			return !this.IsOnline && !this.IsProjectLocked && this.SelectedNodeType == typeof(HeaderViewModel);
		}

		/// <summary>
		/// Checks whether the IO modules of the chosen header can be exported
		/// </summary>
		private bool CanExportIOModuleDiag(ModuleViewModel module)
		{
			if (this.Projects == null || this.Projects.Count <= 0 || Constants.IsAddModuleDialogueOpen || this.ChosenHeader == null)
			{
				return false;
			}

			// A header that requires assembly keeps its IO modules in the base rack; otherwise
			// they live on the header itself. Either way, export needs at least one module.
			if (this.ChosenHeader.Header.RequiresHeaderAssembly && (this.ChosenBaseRack == null || this.ChosenBaseRack.BaseRackModel.IOModuleCollection.Count() <= 0))
			{
				return false;
			}

			if (!this.ChosenHeader.Header.RequiresHeaderAssembly && this.ChosenHeader.Header.IOModuleCollection.Count() <= 0)
			{
				return false;
			}

			return !this.IsOnline && !this.IsProjectLocked && this.SelectedNodeType == typeof(HeaderViewModel);
		}
	}
}
