/*
 * Metro-styled message box window whose bindings all come from the MessageBoxViewModel passed to
 * the constructor.
 */
using IXRIFEN.MIO.View.ViewModel;
using System.Windows;
using System.Windows.Controls;

namespace IXRIFEN.MIO.View.SecuritySetting
{
    /// <summary>
    /// Interaction logic for MessageBoxViewNew.xaml
    /// </summary>
    public partial class MessageBoxViewNew : MahApps.Metro.Controls.MetroWindow
    {

        public MessageBoxViewNew(MessageBoxViewModel messageBoxViewModel)
        {
            // Assigned before InitializeComponent, so the XAML bindings resolve against the view
            // model from the start.
            DataContext = messageBoxViewModel;
            InitializeComponent();
        }
    }
}
