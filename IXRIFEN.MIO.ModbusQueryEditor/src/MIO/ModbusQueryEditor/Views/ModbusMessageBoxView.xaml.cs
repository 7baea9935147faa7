using System.Windows;
using GalaSoft.MvvmLight.Messaging;
using IXRIFEN.MIO.ModbusQueryEditor.ViewModels;

namespace IXRIFEN.MIO.ModbusQueryEditor.Views
{
    /// <summary>
    /// The editor's message box: shows the view model's title, message and buttons, and closes on the answer that
    /// the view model sends as a message.
    /// </summary>
    public partial class ModbusMessageBoxView : Window
    {
        public ModbusMessageBoxView(ModbusMessageBoxViewModel modbusMessageBoxViewModel)
        {
            DataContext = modbusMessageBoxViewModel;
            InitializeComponent();
            Messenger.Default.Register<string>(this, "OkClicked", s => CloseWith(true));
            Messenger.Default.Register<string>(this, "NoClicked", s => CloseWith(false));
            // The view model sends true only for the Cancel of a Yes/No/Cancel box: no decision. Any other Cancel is
            // the negative answer.
            Messenger.Default.Register<bool>(this, "CancelClicked", noDecision => CloseWith(noDecision ? (bool?)null : false));
            // A closed box no longer answers the messages of a later one.
            Closed += (sender, e) => Messenger.Default.Unregister(this);
        }

        /// <summary>
        /// true means OK or Yes, false means No or Cancel, and null means closed without a decision.
        /// </summary>
        public bool? MessageDialogResult { get; set; }

        private void CloseWith(bool? result)
        {
            MessageDialogResult = result;
            Close();
        }
    }
}
