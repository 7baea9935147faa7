/*
 * Code-behind for a project tree control. On construction it subscribes to a messenger channel so
 * a view model can ask for a save dialog; the chosen .mio name is checked before the dialog
 * closes, and the accepted path is passed back through the message's callback. A right-click on an
 * item's text or icon copies the clicked item and its project, base rack and header into the
 * organiser view model's chosen-* properties. For I/O modules it also sets the visibility, enabled
 * state and caption of the reserved-module option. Mouse wheel events in the tree are re-raised on
 * its parent, and a template selector picks data templates by the item's type name.
 */
using C1.WPF;
using GalaSoft.MvvmLight.Messaging;
using IXRIFEN.MIO.DataControlLogic.Models;
using IXRIFEN.MIO.View.ViewModel;
using System;
using System.ComponentModel;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using wpf = System.Windows;
using forms = System.Windows.Forms;
using IXRIFEN.MIO.View.Properties;

namespace IXRIFEN.MIO.View.TreeView
{
    /// <summary>
    /// Interaction logic for ProjectOrganiserView.xaml
    /// </summary>
    public partial class ProjectOrganiserView : UserControl
    {

        public ProjectOrganiserView()
        {
            InitializeComponent();
            // Listens only for messages sent with the "OpenSaveFileDialog" token, with this
            // control as the recipient; the message's notification text becomes the suggested file
            // name.
            Messenger.Default.Register<NotificationMessageAction<string>>(this, "OpenSaveFileDialog", message => OpenSaveFileDialog(message));

        }

        #region Message Processors

        /// <summary>
        /// Shows a Windows Forms save dialog limited to .mio files. The message callback runs only
        /// when the user confirms with OK and the returned name is non-empty, so after a cancel the
        /// sender never hears back.
        /// </summary>
        private void OpenSaveFileDialog(NotificationMessageAction<string> message)
        {
            forms.SaveFileDialog sfd = new forms.SaveFileDialog();

            sfd.Filter = Properties.Resources.ProjectFiles + " (*.mio)|*.mio";
            sfd.Title = Properties.Resources.SaveTheProjectAs;
            // FileOk fires before the dialog closes, so ValidateFileName can cancel it and keep
            // the dialog open for another try.
            sfd.FileOk += new CancelEventHandler(ValidateFileName);
            sfd.ValidateNames = true;
            sfd.AddExtension = true;
            sfd.OverwritePrompt = true;
            sfd.DefaultExt = "*.mio";
            sfd.FileName = message.Notification;

            var dialogResult = sfd.ShowDialog();

            if (dialogResult == forms.DialogResult.OK &&
                !string.IsNullOrEmpty(sfd.FileName))
            {
                message.Execute(sfd.FileName);
            }
        }

        #endregion

        #region File Name Validation Handler

        /// <summary>
        /// Accepts the name only if all four checks pass: no character from the first pattern
        /// appears in the base name, the extension is exactly ".mio" (ordinal, case-sensitive), the
        /// full name including its extension is at most 32 characters, and the base name matches
        /// the second pattern. Otherwise it shows an error box and sets e.Cancel, which keeps the
        /// dialog open.
        /// </summary>
        private void ValidateFileName(object sender, CancelEventArgs e)
        {
            // A single match from this character class anywhere in the base name fails validation;
            // '.' is in the class, so a base name that contains a dot is rejected here even though
            // the later pattern allows dots.
            Regex r = new Regex("[\\\\:*\"<>|!@#$%^&()-+=}{\\[\\]';>.<,?/~`]");

            FileInfo fileInfo = new FileInfo((sender as forms.SaveFileDialog).FileName);
            string ext = Path.GetExtension(fileInfo.Name);
            string filename = Path.GetFileNameWithoutExtension(fileInfo.Name);

            // Worked cases: "Rack_1.mio" gives base "Rack_1", extension ".mio" and length 10, then
            // matches the pattern (letter first, ends in a digit), so it is accepted. "1Rack.mio"
            // fails because the pattern's lookahead needs a leading letter, and "Rack.MIO" fails
            // the case-sensitive extension check. The 32-character limit counts ".mio", so the
            // base name can be at most 28 characters.
            if (r.IsMatch(filename)
                || !ext.Equals(".mio")
                || fileInfo.Name.Length > 32
                || !Regex.IsMatch(filename, @"^(?=[a-zA-Z])[-\w.]{0,32}([a-zA-Z\d]|(?<![-.])_)$"))
            {
                wpf.MessageBox.Show(string.Format(Properties.Resources.PleaseProvideAValidName),
                                    Properties.Resources.Error,
                                    wpf.MessageBoxButton.OK,
                                    wpf.MessageBoxImage.Hand);

                e.Cancel = true;
            }
        }

        #endregion

        /// <summary>
        /// Works from e.OriginalSource, the element actually hit, rather than the sender. Only
        /// exact TextBlock or Image hits are handled, and a hit with no DataContext returns at
        /// once. The type of the clicked item's view model decides which chosen-* properties are
        /// set, and the ones below it in the tree are set to null.
        /// </summary>
        private void C1TreeView_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            var originalSource = e.OriginalSource;
            var type = originalSource.GetType();

            if (type == typeof(TextBlock))
            {
                var texBlock = (TextBlock)e.OriginalSource;

                if (texBlock.DataContext == null)
                {
                    return;
                }

                var dataContextType = texBlock.DataContext.GetType();
                // Assumes the control's DataContext is a ProjectOrganiserViewModel; any other type
                // throws an invalid cast exception here.
                var viewModel = (ProjectOrganiserViewModel)DataContext;

                if (dataContextType.Equals(typeof(ProjectViewModel)))
                {
                    viewModel.ChosenProject = (ProjectViewModel)texBlock.DataContext;
                    viewModel.ChosenProject.IsSelected = true;
                    viewModel.ChosenHeader = null;
                    viewModel.ChosenBaseRack = null;
                    viewModel.ChosenIOModule = null;
                }
                else if (dataContextType.Equals(typeof(BaseRackViewModel)))
                {
                    viewModel.ChosenBaseRack = (BaseRackViewModel)texBlock.DataContext;
                    viewModel.ChosenProject = viewModel.ChosenBaseRack.Project;
                    // The clicked rack view model is stored as ChosenHeader as well as
                    // ChosenBaseRack.
                    viewModel.ChosenHeader = (BaseRackViewModel)texBlock.DataContext;
                    viewModel.ChosenIOModule = null;
                    viewModel.ChosenBaseRack.IsSelected = true;
                }
                else if (dataContextType.Equals(typeof(HeaderViewModel)))
                {
                    viewModel.ChosenHeader = (HeaderViewModel)texBlock.DataContext;
                    viewModel.ChosenHeader.IsSelected = true;

                    // A header that does not require header assembly takes its project directly
                    // and clears the rack. Otherwise the rack comes from the header and the
                    // project from that rack.
                    if (!viewModel.ChosenHeader.Header.RequiresHeaderAssembly)
                    {
                        viewModel.ChosenProject = viewModel.ChosenHeader?.Project;
                        viewModel.ChosenBaseRack = null;
                    }
                    else
                    {
                        viewModel.ChosenBaseRack = viewModel.ChosenHeader.BaseRack;
                        viewModel.ChosenProject = viewModel.ChosenBaseRack?.Project;
                    }

                    viewModel.ChosenIOModule = null;
                }
                else if (dataContextType.Equals(typeof(IOModuleViewModel)))
                {
                    viewModel.ChosenIOModule = (IOModuleViewModel)texBlock.DataContext;
                    viewModel.ChosenIOModule.IsSelected = true;
                    viewModel.ChosenIOModule = viewModel.ChosenIOModule;
                    // The header is taken from the module before the branch below, so ChosenHeader
                    // is set on both paths.
                    viewModel.ChosenHeader = viewModel.ChosenIOModule?.Header;

                    // Same split as for headers: without header assembly the project is found
                    // through the module's header, otherwise through the module's base rack.
                    if (!viewModel.ChosenIOModule.IOModule.RequiresHeaderAssembly)
                    {
                        viewModel.ChosenProject = viewModel.ChosenIOModule?.Header?.Project;
                        viewModel.ChosenBaseRack = viewModel.ChosenIOModule?.BaseRack;
                    }
                    else
                    {
                        viewModel.ChosenBaseRack = viewModel.ChosenIOModule.BaseRack;
                        viewModel.ChosenProject = viewModel.ChosenBaseRack.Project;
                    }

                    // The reserved option is shown for any module on a base rack. Otherwise it is
                    // shown only when the header's ReservedModuleSupported compares equal to true.
                    if (viewModel.ChosenIOModule.BaseRack != null)
                    {
                        viewModel.ReservedModuleOptionVisible = true;
                    }
                    else
                    {
                        viewModel.ReservedModuleOptionVisible = viewModel.ChosenIOModule.Header.Header.ReservedModuleSupported == true;
                    }

                    // The option is enabled only for a module that does not require header
                    // assembly, has an ID and is not version mismatched; every other case disables
                    // it.
                    if (!viewModel.ChosenIOModule.IOModule.RequiresHeaderAssembly)
                    {
                        if (viewModel.ChosenIOModule.IOModule.HasID &&
                            !viewModel.ChosenIOModule.IOModule.IsVersionMismatched)
                        {
                            viewModel.ReservedModuleOptionEnabled = true;
                        }
                        else
                        {
                            viewModel.ReservedModuleOptionEnabled = false;
                        }
                    }
                    else
                    {
                        viewModel.ReservedModuleOptionEnabled = false;
                    }

                    // The menu caption offers to unreserve only an identified module that is
                    // already reserved; in every other case it offers to reserve.
                    if (viewModel.ChosenIOModule.IOModule.HasID &&
                        viewModel.ChosenIOModule.IOModule.IsReserved)
                    {
                        viewModel.MarkAsReserved = Properties.Resources.MarkAsUnreserved;
                    }
                    else
                    {
                        viewModel.MarkAsReserved = Properties.Resources.MarkAsReserved;
                    }
                }
            }
            else if (type == typeof(System.Windows.Controls.Image))
            {
                var image = (System.Windows.Controls.Image)e.OriginalSource;
                if (image.DataContext == null)
                {
                    return;
                }

                var dataContextType = image.DataContext.GetType();
                var viewModel = (ProjectOrganiserViewModel)DataContext;

                if (dataContextType.Equals(typeof(ProjectViewModel)))
                {
                    viewModel.ChosenProject = (ProjectViewModel)image.DataContext;
                    viewModel.ChosenProject.IsSelected = true;
                    viewModel.ChosenHeader = null;
                    viewModel.ChosenBaseRack = null;
                    viewModel.ChosenIOModule = null;
                }
                else if (dataContextType.Equals(typeof(BaseRackViewModel)))
                {
                    viewModel.ChosenBaseRack = (BaseRackViewModel)image.DataContext;
                    viewModel.ChosenProject = viewModel.ChosenBaseRack.Project;
                    viewModel.ChosenBaseRack.IsSelected = true;
                    viewModel.ChosenHeader = (BaseRackViewModel)image.DataContext;
                    viewModel.ChosenIOModule = null;
                }
                else if (dataContextType.Equals(typeof(HeaderViewModel)))
                {
                    viewModel.ChosenHeader = (HeaderViewModel)image.DataContext;
                    viewModel.ChosenHeader.IsSelected = true;

                    if (!viewModel.ChosenHeader.Header.RequiresHeaderAssembly)
                    {
                        viewModel.ChosenProject = viewModel.ChosenHeader?.Project;
                        viewModel.ChosenBaseRack = null;
                    }
                    else
                    {
                        viewModel.ChosenBaseRack = viewModel.ChosenHeader.BaseRack;
                        viewModel.ChosenProject = viewModel.ChosenBaseRack?.Project;
                    }

                    viewModel.ChosenIOModule = null;
                }
                else if (dataContextType.Equals(typeof(IOModuleViewModel)))
                {
                    viewModel.ChosenIOModule = (IOModuleViewModel)image.DataContext;
                    viewModel.ChosenIOModule.IsSelected = true;
                    viewModel.ChosenIOModule = viewModel.ChosenIOModule;
                    viewModel.ChosenHeader = viewModel.ChosenIOModule?.Header;

                    if (!viewModel.ChosenIOModule.IOModule.RequiresHeaderAssembly)
                    {
                        viewModel.ChosenProject = viewModel.ChosenIOModule?.Header?.Project;
                        viewModel.ChosenBaseRack = viewModel.ChosenIOModule?.BaseRack;
                    }
                    else
                    {
                        viewModel.ChosenBaseRack = viewModel.ChosenIOModule.BaseRack;
                        viewModel.ChosenProject = viewModel.ChosenBaseRack.Project;
                    }

                    // Same rules as the text branch: visible on a base rack or when the header
                    // reports support, enabled only for an identified module without header
                    // assembly and with matching version.
                    viewModel.ReservedModuleOptionVisible = viewModel.ChosenIOModule.BaseRack != null ||
                        viewModel.ChosenIOModule.Header.Header.ReservedModuleSupported == true;
                    viewModel.ReservedModuleOptionEnabled = !viewModel.ChosenIOModule.IOModule.RequiresHeaderAssembly &&
                        viewModel.ChosenIOModule.IOModule.HasID &&
                        !viewModel.ChosenIOModule.IOModule.IsVersionMismatched;
                    viewModel.MarkAsReserved = viewModel.ChosenIOModule.IOModule.HasID &&
                        viewModel.ChosenIOModule.IOModule.IsReserved
                        ? Properties.Resources.MarkAsUnreserved
                        : Properties.Resources.MarkAsReserved;
                }
            }
        }

        /// <summary>
        /// Marks the wheel event handled so the tree does not scroll itself, then raises a copy as
        /// MouseWheelEvent on the sender's logical parent so an enclosing element can scroll. If
        /// the parent is not a UIElement, the event is swallowed. The guard skips events that an
        /// inner element has already handled.
        /// </summary>
        private void treeView_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (!e.Handled)
            {
                e.Handled = true;
                var eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
                eventArg.RoutedEvent = MouseWheelEvent;
                eventArg.Source = sender;
                (((Control)sender).Parent as UIElement)?.RaiseEvent(eventArg);
            }
        }
    }

    /// <summary>
    /// Picks a template from the selector's Resources, keyed by the item's runtime type name
    /// without namespace. For example, an item of type ProjectViewModel uses the key
    /// "ProjectViewModel". It returns null when no entry has that key.
    /// </summary>
    public class CustomTemplateSelector : C1DataTemplateSelector
    {
        public override wpf.DataTemplate SelectTemplate(object item, wpf.DependencyObject container)
        {            
            var DynamicKey = item.GetType().Name;
            if (!string.IsNullOrEmpty(DynamicKey) && Resources.Contains(DynamicKey))
            {                
                return Resources[DynamicKey] as wpf.DataTemplate;
            }
            return null;
        }
    }
}
