/*
 * Code-behind for the tabbed query editor. It restores the last selected tab from the shared
 * Constants, and goes back to the first tab when a "SelectionChanged" message arrives. It also
 * re-reads tab headers and button captions from resources on a language change, and copies its
 * keyboard bindings to the host window on load. Constants.bIsLoading keeps the tab handlers from
 * acting while the view is being built.
 */
using GalaSoft.MvvmLight.Messaging;
using IXRIFEN.MIO.ModbusQueryEditor.Utilities;
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using C1.WPF;
using IXRIFEN.MIO.ModbusQueryEditor.Properties;
 
namespace IXRIFEN.MIO.ModbusQueryEditor.Views
{
    /// <summary>
    /// Interaction logic for ModbusQueryEditorView.xaml
    /// </summary>
    public partial class ModbusQueryEditorView : UserControl
    {
        /// <summary>
        /// Constructor : ModbusquryEditorView
        /// Purpose : Used to initialize the ModbusQueryEditorView
        /// </summary>
        public ModbusQueryEditorView()
        {
            // While this flag is set, selection events raised as the XAML builds the tab control
            // do not overwrite the saved Constants.selectedTabIndex.
            Constants.bIsLoading = true;
            this.InitializeComponent();
            this.Loaded += new RoutedEventHandler(ModubusQueryEditorLoaded);
            Constants.bIsLoading = false;
            // The flag is already cleared, so this restore passes through
            // C1TabControl_SelectionChanged and stores the same index back.
            grdModbusQueryEditor.SelectedIndex = Constants.selectedTabIndex;
            Messenger.Default.Register<string>(this, "SelectionChanged",
                SelectionChanged);
            Messenger.Default.Register<string>("ApplicationLanguageChange",UpdateModbusEditorUI);
        }

        private void UpdateModbusEditorUI(string obj)
        {
            try
            {
                // Each tab's Tag holds a resource key. An empty key, or a key with no resource
                // string, leaves that header unchanged.
                foreach (C1TabItem item in grdModbusQueryEditor.Items)
                {
                    string headerResourceKey = item.Tag.ToString();
                    if (!string.IsNullOrEmpty(headerResourceKey))
                    {
                        string resourceStringValue = Properties.Resources.ResourceManager.GetString(headerResourceKey);
                        if (!string.IsNullOrEmpty(resourceStringValue))
                        {
                            item.Header = resourceStringValue;
                        }
                    }
                }
                // ResourceManager.GetString returns null for a missing key, which would leave the
                // button with empty content.
                btnExport.Content = Properties.Resources.ResourceManager.GetString("Export");
                btnImport.Content = Properties.Resources.ResourceManager.GetString("Import");
                btnIOMap.Content = Properties.Resources.ResourceManager.GetString("IOMap");
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Method : SelectionChanged
        /// Purpose : This method is used to Set the Modbus Tab Click
        /// </summary>
        private void SelectionChanged(string obj)
        {
            // Any "SelectionChanged" message received after construction jumps to tab 0. Its
            // payload is ignored.
            if (!Constants.bIsLoading)
            {
                grdModbusQueryEditor.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Method : ModubusQueryEditorLoaded
        /// Purpose : This method is used to set Input binding for parent window
        /// </summary>
        void ModubusQueryEditorLoaded(object sender, RoutedEventArgs e)
        {
            // Copying the bindings lets the shortcuts work wherever focus is in the window. The
            // Contains check stops duplicates when Loaded fires again.
            Window parentWindow = Window.GetWindow(this);
            foreach (InputBinding parentInputBinding in this.InputBindings)
            {
                if (!parentWindow.InputBindings.Contains(parentInputBinding))
                {
                    parentWindow.InputBindings.Add(parentInputBinding);
                }
            }
        }
        private void C1TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!Constants.bIsLoading)
            {
                // The index is kept in shared static state, so a newly created view can reopen on
                // the same tab.
                Constants.selectedTabIndex = ((C1TabControl)sender).SelectedIndex;
            }
        }
    }
}
