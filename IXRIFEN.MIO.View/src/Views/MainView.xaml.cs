/*
 * Builds and maintains the window's dynamic tabs in response to messenger messages. When a header
 * or IO module arrives, every tab whose Tag starts with Constants.DynamicTab is removed, and one
 * tab is then inserted from index 3 for each TabSetting visible in the module's online or offline
 * state; calibration and query editor views are cached in fields and reused across rebuilds.
 * Selecting a tab records its Tag so that SelectTab can restore it after each rebuild, and
 * bClearingTabs stops removals from overwriting that record. A language change drops the cached
 * calibration views and applies the new culture.
 */
using GalaSoft.MvvmLight.Messaging;
using MahApps.Metro.Controls;

using Microsoft.Win32;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Shapes;

using static IXRIFEN.MIO.DataControlLogic.Models.ParameterModel;
using IXRIFEN.MIO.DataControlLogic.Models;
using IXRIFEN.MIO.DataControl.Models;
using IXRIFEN.MIO.Infrastructure;
using IXRIFEN.MIO.ModbusQueryEditor.ViewModels;
using IXRIFEN.MIO.ModbusQueryEditor.Views;
using IXRIFEN.MIO.View.Localization;
using IXRIFEN.MIO.View.ProjectOrganiser;
using IXRIFEN.MIO.View.SecuritySetting;
using IXRIFEN.MIO.View.ViewModel;
using System.Windows.Threading;
using Microsoft.SqlServer.Server;
using System.Security.Principal;
using System.Management;
using System.DirectoryServices;
using IXRIFEN.MIO.View.Views;
using System.Security;

namespace IXRIFEN.MIO.View.Views
{
	/// <summary>
	/// Interaction logic for MainView.xaml
	/// </summary>
	public partial class MainView : MetroWindow
	{
		/// <summary>
		/// Created on the first "Modbus Query Editor" tab and reused by every later rebuild.
		/// </summary>
		ModbusQueryEditorView objModbusQueryEditorView;
		/// <summary>
		/// The calibration views are cached like the editor; UpdateMainViewUI sets them to null so
		/// the next rebuild constructs new instances.
		/// </summary>
		LoadCellUserCalibration loadCellUserCalibration;
		LoadCellFactoryCalibration loadCellFactoryCalibration;
		LoadCellHardwareCalibration loadCellHardwareCalibration;
		LoadCellInputModuleCalibration loadCellInputModuleCalibration;

		/// <summary>
		/// Constructor for MainView
		/// </summary>
		public MainView()
		{
			var splashScreen = new SplashScreen();
			splashScreen.Show();
			InitializeComponent();
			// Together with the handler below, this marks every exception that reaches the
			// dispatcher as handled, including those rethrown by the handlers in this window.
			Application.Current.DispatcherUnhandledException += Current_DispatcherUnhandledException;
			Thread.Sleep(5000);

			Messenger.Default.Register<string>(this, "Token_ClearTabs", ClearDynamicTabs);
			splashScreen.Close();
			// The messenger matches on message type and token: a string on Token_AddTabs rebuilds
			// for a project, while a HeaderViewModel or IOModuleViewModel rebuilds from its tab
			// settings.
			Messenger.Default.Register<string>(this, "Token_AddTabs", AddDynamicTabsForProject);
			Messenger.Default.Register<HeaderViewModel>(this, "Token_AddTabs", AddDynamicTabsForHeaderAndIOModule);
			Messenger.Default.Register<IOModuleViewModel>(this, "Token_AddTabs", AddDynamicTabsForHeaderAndIOModule);
			Messenger.Default.Register<string>(this, "Token_ClearTabs", ClearDynamicTabs);
			// An online-state change rebuilds the module's tabs, because visibility and
			// editability depend on IsOnline.
			Messenger.Default.Register<IOModuleViewModel>(this, "NotifyOnlineStateToModules", AddDynamicTabsForHeaderAndIOModule);
			Messenger.Default.Register<string>("ApplicationLanguageChange", UpdateMainViewUI);
		}

		private void UpdateMainViewUI(string obj)
		{
			// Destroy tabs from language perspective
			if(loadCellFactoryCalibration != null)
			{
				var loadCellUserCalibrationViewModel = CommonServiceLocator.ServiceLocator.Current.GetInstance<LoadCellUserCalibrationViewModel>();
				loadCellHardwareCalibration = null;
				loadCellFactoryCalibration = null;
				loadCellUserCalibration = null;
			}
			if (loadCellInputModuleCalibration != null)
			{
				loadCellInputModuleCalibration = null;
			}
			// The code goes to both CurrentCulture and CurrentUICulture of the calling thread, and
			// to the window's Language, which WPF uses for formatting in bindings.
			var regLanguage = LanguageHandler.GetAppCurrentLanguage();
			System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo(regLanguage.LanguageCode, true);
			System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(regLanguage.LanguageCode, true);
			this.Language = System.Windows.Markup.XmlLanguage.GetLanguage(regLanguage.LanguageCode);
		}

		/// <summary>
		/// Only dynamic tabs are removed; SelectTab then falls back to index 2 if the remembered
		/// tab was a dynamic one.
		/// </summary>
		private void AddDynamicTabsForProject(string obj)
		{
			try
			{
				ClearDynamicTabs("");
				this.SelectTab();
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

		/// <summary>
		/// Holds the Tag of the tab the user last selected. While it is empty, StartsWith matches
		/// any Tag, so SelectTab picks the first tab.
		/// </summary>
		private string selectedTab = String.Empty;
		private bool bClearingTabs;

		/// <summary>
		/// This method adds the tabs based of selected header and IOModule
		/// </summary>
		/// <param name="obj">Selected Header or IOModule</param>
		private void AddDynamicTabsForHeaderAndIOModule(ModuleViewModel obj)
		{
			try
			{
				string sFilePath = "D:\\SpecialSettings.txt";
				byte[] specialSettingData;
				ClearDynamicTabs("");
				RegistryKey currentConfig = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
				// Stays null for other module types or a null inner model; in that case no tabs
				// are added, but SelectTab still runs.
				List<TabSetting> objTabSettings = null;
				if (obj is IOModuleViewModel)
					objTabSettings = ((IOModuleViewModel)obj).IOModule?.TabSettings;
				else if (obj is HeaderViewModel)
					objTabSettings = ((HeaderViewModel)obj).Header?.TabSettings;
				#region Read Custom's Special Setting

				specialSettingData = SecurityFunctionViewModel.ReadMemoryService(MemoryType.ApplicationDefinedSpecification, 16, 8, sFilePath); //Read File

				if (objTabSettings != null && objTabSettings.Count > 0)
				{
					// The wait cursor is reset after the loop, and also if an exception leaves the
					// loop early.
					System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
					// Dynamic tabs go in after the three fixed tabs, in TabSettings order; a
					// hidden tab at 206 restarts insertion at 3.
					int tab = 3;
					bool bVisible = false;
					bool hasNonEditableTab = false;

					var paramList = obj.ParametersList.ToList();

					var HardwareCalibrationConfigPath = string.Concat(System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "IXRIFEN", "IOConfigurator"), "\\HardwareConfig.config");

					foreach (TabSetting tabSetting in objTabSettings)
					{
						object tabContent = null;
						// Cases match TabName.DefaultText, while the inserted tab's header shows
						// TabName.text; unknown names get null content but can still be added.
						switch (tabSetting.TabName.DefaultText)
						{
							case "Modbus Query Editor":
								if (objModbusQueryEditorView == null)
									objModbusQueryEditorView = new ModbusQueryEditor.Views.ModbusQueryEditorView();
								tabContent = objModbusQueryEditorView;
								((ModbusQueryEditorViewModel)objModbusQueryEditorView.DataContext).SetToolTip();
								break;

							case "Hardware Calibration":
								if (loadCellHardwareCalibration == null)
								{
									// The file holds Base64 text; if it is missing, the exception
									// resets the cursor at 257 and is rethrown.
									StreamReader readText = new StreamReader(HardwareCalibrationConfigPath);
									string hardwareconfigReaderContent = readText.ReadToEnd();
									byte[] bytes = Convert.FromBase64String(hardwareconfigReaderContent);
									string HardwareCalibrationConfigContentVisibility = System.Text.Encoding.ASCII.GetString(bytes);
									// Anything but the exact ASCII text "Enable" skips this
									// setting entirely, including its visibility and editability
									// checks. Once the view is created, the file is not read again
									// until the field is cleared.
									if (!HardwareCalibrationConfigContentVisibility.Equals("Enable"))
									{
										readText.Close();
										continue;
									}
									else
									{
										loadCellHardwareCalibration = new LoadCellHardwareCalibration();
										readText.Close();
									}
								}
								tabContent = loadCellHardwareCalibration;
								break;

							case "Factory Calibration":

								if (loadCellFactoryCalibration == null)
									loadCellFactoryCalibration = new LoadCellFactoryCalibration();
								tabContent = loadCellFactoryCalibration;
								break;

							case "User Calibration":
								if (loadCellUserCalibration == null)
									loadCellUserCalibration = new LoadCellUserCalibration();
								tabContent = loadCellUserCalibration;
								break;

							case "Calibration":
								if (loadCellInputModuleCalibration == null)
									loadCellInputModuleCalibration = new LoadCellInputModuleCalibration();
								tabContent = loadCellInputModuleCalibration;
								break;
							default:
								tabContent = null;
								break;
						}
						// bVisible is reset for each setting, but hasNonEditableTab is not, so
						// once set it stays true for the remaining settings.
						bVisible = false;

						if (tabSetting.Visible != null)
						{
							// Messenger.Default.Send delivers synchronously, so any recipient that
							// updates Constants.bIsTabVisible has already done so before the check
							// below.
							Messenger.Default.Send(new NotificationMessage<TabSetting>(tabSetting, "EnableDisableTab"), "EnableDisableTab");
							if (!Constants.bIsTabVisible)
							{
								// Every dynamic tab added so far in this pass is removed, and the
								// loop continues with the next setting.
								this.ClearDynamicTabs("");
								tab = 3;
								continue;
							}
						}
						if (!obj.IsOnline)
						{
							if (tabSetting.OfflineVisible)
								bVisible = true;
							// hasNonEditableTab is set when the tab is not editable in the current
							// online or offline state. It is what triggers DisableTab below.
							if (!tabSetting.OfflineEditable)
								hasNonEditableTab = true;
						}
						else
						{
							if (tabSetting.OnlineVisible)
								bVisible = true;
							if (!tabSetting.OnlineEditable)
								hasNonEditableTab = true;
						}
						if (bVisible)
						{
							// The new tab borrows the first tab's style. Its Tag prefix is what
							// ClearDynamicTabs, SelectTab and DisableTab use to find it.
							C1.WPF.C1TabItem Item = new C1.WPF.C1TabItem()
							{
								Header = tabSetting.TabName.text.ToString(),
								Tag = Constants.DynamicTab + tabSetting.TabName.text.ToString(),
								Style = (this.c1TabControl.Items[0] as C1.WPF.C1TabItem).Style,
								Content = tabContent
							};
							if (!this.c1TabControl.Items.Contains(Item))
							{
								this.c1TabControl.Items.Insert(tab, Item);
								tab++;
							}
						}
						// Access is restricted only for headers whose project user type is Ixrifen,
						// and only when the special-settings data is not empty.
						if (hasNonEditableTab && obj.GetType().Equals(typeof(HeaderViewModel)) && specialSettingData.Length > 0)
						{
							if (((HeaderViewModel)obj).Header?.Project.UserType == SecurityUserType.Ixrifen)
								DisableTab(specialSettingData);
						}
					}
					System.Windows.Input.Mouse.OverrideCursor = null;
				}
				// The remembered selection is restored after the tabs are rebuilt, whether or not
				// any tab was added.
				SelectTab();
				#endregion Read Custom's Special Setting
			}
			catch (Exception ex)
			{
				System.Windows.Input.Mouse.OverrideCursor = null;
				throw ex;
			}
		}

		/// <summary>
		/// Select selected Dynamic Tab On Language change
		/// </summary>
		private void SelectTab()
		{
			if (selectedTab.ToString().StartsWith(Constants.DynamicTab, StringComparison.CurrentCulture))
			{
				bool isExists = false;
				// The search starts at 3, where dynamic tabs begin, and stops before the last
				// item. For example, with Tag DynamicTab+"User Calibration", the rebuilt tab with
				// the same Tag is selected; if no such tab exists, index 2 is selected.
				for (int i = 3; i < c1TabControl.Items.Count - 1; i++)
				{
					if (selectedTab.ToString() == ((C1.WPF.C1TabItem)this.c1TabControl.Items[i]).Tag.ToString())
					{
						isExists = true;
						((C1.WPF.C1TabItem)this.c1TabControl.Items[i]).IsSelected = true;
						break;
					}
				}
				if (!isExists)
					((C1.WPF.C1TabItem)this.c1TabControl.Items[2]).IsSelected = true;
			}
			else
			{
				// A non-dynamic remembered tab is restored by choosing the first item whose Tag
				// starts with it.
				for (int i = 0; i < c1TabControl.Items.Count; i++)
				{
					if (((C1.WPF.C1TabItem)this.c1TabControl.Items[i]).Tag.ToString().StartsWith(selectedTab, StringComparison.CurrentCulture))
					{
						((C1.WPF.C1TabItem)this.c1TabControl.Items[i]).IsSelected = true;
						break;
					}
				}
			}
		}

		/// <summary>
		/// Disable tab based on Special Setting as Read From file
		/// </summary>
		/// <param name="specialSettingData"></param>
		private void DisableTab(byte[] specialSettingData)
		{
			try
			{
				// Only the first header description with SecuritySettings is used. If there is
				// none, indexing throws and the empty catch leaves every tab as it is.
				var specialSettingsPerHeader = IXRIFEN.MIO.DataControlLogic.Models.HeaderReposiratory.HeaderDeviceDescriptionCollection.Where(h => h.General.SecuritySettings != null)?.Select(hInfo => hInfo.General.SecuritySettings.SpecialSettings).ToList();
				int i = 0;

				foreach (var specialSetting in specialSettingsPerHeader[0])
				{
					// Byte i belongs to the i-th special setting, and only the value 1 disables
					// it. For example, data {0,1} with settings A and B disables only the tabs
					// matching B. If the data is shorter than the list, the loop ends at the catch
					// and earlier disables stay in place.
					if (specialSettingData[i] == 1)
					{
						foreach (var item in c1TabControl.Items)
						{
							// The match is a substring match on the Tag, so fixed tabs whose Tag
							// contains the FunctionName are affected as well.
							if ((item as C1.WPF.C1TabItem).Tag.ToString().Contains(specialSetting.FunctionName))
							{
								var tabContent = (item as C1.WPF.C1TabItem).Content as UserControl;
								// Only content whose DataContext implements IHitTestVisible is
								// blocked; other content is left unchanged.
								var hitTestVisible = tabContent?.DataContext as IHitTestVisible;
								if (hitTestVisible != null)
									hitTestVisible.IsHitTestVisible = false;
							}
						}
					}
					i++;
				}
			}
			catch (System.Exception) { }
		}

		/// <summary>
		/// To Clear Dynamic tabs
		/// </summary>
		public void ClearDynamicTabs(string filter = "")
		{
			try
			{
				bClearingTabs = true;
				bool anyTabRemoved = false;
				// The handler is detached and the flag set so that removals do not replace
				// selectedTab.
				c1TabControl.SelectionChanged -= C1TabControl_SelectionChanged;
				for (int i = 0; i < c1TabControl.Items.Count; i++)
				{
					if (((C1.WPF.C1TabItem)this.c1TabControl.Items[i]).Tag.ToString().StartsWith(Constants.DynamicTab, StringComparison.CurrentCulture))
					{
						this.c1TabControl.Items.Remove((C1.WPF.C1TabItem)this.c1TabControl.Items[i]);
						anyTabRemoved = true;
						// Removing item i shifts the next item down to i, so i is stepped back to
						// check that item too. For example, with dynamic tabs at 3 and 4, both are
						// removed.
						i--;
					}
				}
				// Only the "Close" filter, and only after a removal, selects fixed tab 2; callers
				// passing "" leave selection to SelectTab.
				if (anyTabRemoved && filter == "Close")
				{
					((C1.WPF.C1TabItem)this.c1TabControl.Items[2]).IsSelected = true;
				}
				c1TabControl.SelectionChanged += C1TabControl_SelectionChanged;

				bClearingTabs = false;
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

		private void Current_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
		{
			e.Handled = true;
		}

		/// <summary>
		/// Occurs when tab is selected
		/// </summary>
		private void C1TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			try
			{
				if (!bClearingTabs)
				{
					// Selection is recorded only when a tab is not being cleared, so SelectTab can
					// restore the user's choice.
					selectedTab = ((C1.WPF.C1TabItem)this.c1TabControl.SelectedItem).Tag.ToString();
					selectedIndex = c1TabControl.SelectedIndex;
				}

				// The specs panel is docked only when the Tag is "imagetab" in any case; for every
				// other Tag it floats.
				if (selectedTab.ToLower() == "imagetab")
					dpSpecs.DockMode = C1.WPF.Docking.DockMode.Docked;
				else
					dpSpecs.DockMode = C1.WPF.Docking.DockMode.Floating;
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

		int selectedIndex = 0;

		/// <summary>
		/// Occurs when preview key is pressed
		/// </summary>
		private void C1DockTabControl_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			try
			{
				// Arrow keys are handled in the tunnelling preview, so they never reach the tab
				// control or its content.
				if (e.Key == Key.Left || e.Key == Key.Right || e.Key == Key.Up || e.Key == Key.Down)
				{
					e.Handled = true;
				}
			}
			catch (Exception)
			{
				throw;
			}
		}
	}
}
