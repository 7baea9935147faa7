/*
 * Drives a custom message box whose title, text, button captions and button visibility are fixed
 * when it is constructed. The first constructor takes a title and message. The second sets the
 * title from resources and flags a mismatch error instead. Both map MIOMessageBoxButtons to
 * captions and visibility through SetButtonTextAndVisibility. Each button command does not return
 * a result. It broadcasts through the messenger: OK and No send strings under the "OkClicked" and
 * "NoClicked" tokens, and Cancel sends a bool under "CancelClicked". A listener registered for
 * those tokens is what reacts to the click.
 */
using System;
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using IXRIFEN.MIO.Infrastructure;
using IXRIFEN.MIO.ModbusQueryEditor.Properties;

namespace IXRIFEN.MIO.ModbusQueryEditor.ViewModels
{
    /// <summary>
    /// Modbus Message Box View Model 
    /// </summary>
    public class ModbusMessageBoxViewModel : ViewModelBase
    {
        #region Private variable
        /// <summary>
        /// This is the bool sent with the cancel message. The first constructor sets it true only
        /// for YesNoCancel, and the second only for OkCancel.
        /// </summary>
        bool cancelFlag;
        private bool? dialogResult;
        private bool closeSignal;
        #endregion

        #region Properties

        /// <summary>
        /// These auto-properties raise no change notification, so values assigned after the view
        /// binds will not show up in it.
        /// </summary>
        public string Title { get; set; }

        public string Message { get; set; }

        public string OkButtonText { get; set; }

        public string CancelButtonText { get; set; }

        public string NoButtonText { get; set; }

        /// <summary>
        /// Collapsed removes the button from layout rather than just hiding it.
        /// </summary>
        public Visibility CancelButtonVisibility { get; set; }

        public Visibility NoButtonVisibility { get; set; }

        /// <summary>
        /// Only the second constructor sets this to true; the first leaves it false.
        /// </summary>
        public bool ShowMismatchErrorMessage { get; set; }

        /// <summary>
        /// Signals the close window.
        /// </summary>
        public bool CloseSignal
        {
            get => closeSignal;
            set => Set(() => CloseSignal, ref closeSignal, value);
        }

        /// <summary>
        /// Signals the dialog window.
        /// </summary>
        public bool? DialogResult
        {
            get => dialogResult;
            // Unlike CloseSignal, which uses Set, this setter raises PropertyChanged on every
            // assignment, even when the value is the same.
            set
            {
                dialogResult = value;
                RaisePropertyChanged(() => DialogResult);
            }
        }

        #endregion

        #region Commands

        public ICommand OkCommand { get; set; }

        public ICommand NoCommand { get; set; }

        public ICommand CancelCommand { get; set; }

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor of ModbusMessageBoxViewModel
        /// </summary>
        /// <param name="title"></param>
        /// <param name="message"></param>
        /// <param name="messageBoxButtons"></param>
        public ModbusMessageBoxViewModel(string title, string message, MIOMessageBoxButtons messageBoxButtons)
        {
            Title = title;
            Message = message;
            SetButtonTextAndVisibility(messageBoxButtons);
            // For example, YesNoCancel gives true here, while OkCancel passed to this constructor
            // gives false.
            cancelFlag = messageBoxButtons == MIOMessageBoxButtons.YesNoCancel ? true : false;

            // Each token equals its payload string. A receiver must register for string messages
            // with the matching token.
            OkCommand = new RelayCommand(() => MessengerInstance.Send("OkClicked", "OkClicked"));
            NoCommand = new RelayCommand(() => MessengerInstance.Send("NoClicked", "NoClicked"));
            // The lambda reads the cancelFlag field at click time, not its value at construction.
            CancelCommand = new RelayCommand(() => MessengerInstance.Send(cancelFlag , "CancelClicked"));
        }

        /// <summary>
        /// Constructor of ModbusMessageBoxViewModel
        /// </summary>
        /// <param name="messageBoxButtons"></param>
        /// <param name="isMismatchErrorMessage"></param>
        public ModbusMessageBoxViewModel(MIOMessageBoxButtons messageBoxButtons, bool isMismatchErrorMessage)
        {
            // In this constructor Message is never assigned and stays null.
            ShowMismatchErrorMessage = true;
            Title = Resources.Error;

            SetButtonTextAndVisibility(messageBoxButtons);
            // Here the flag is true for OkCancel, the reverse of the first constructor's
            // YesNoCancel rule.
            cancelFlag = messageBoxButtons == MIOMessageBoxButtons.OkCancel ? true : false;
            OkCommand = new RelayCommand(() => MessengerInstance.Send("OkClicked", "OkClicked"));
            NoCommand = new RelayCommand(() => MessengerInstance.Send("NoClicked", "NoClicked"));
            CancelCommand = new RelayCommand(() => MessengerInstance.Send(cancelFlag, "CancelClicked"));
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Sets the button text and visibility.
        /// </summary>
        /// <param name="messageBoxButtons">The mio builder message box button.</param>
        private void SetButtonTextAndVisibility(MIOMessageBoxButtons messageBoxButtons)
        {
            try
            {
                // In YesNo, the No caption goes on the Cancel button, so clicking No sends
                // "CancelClicked", not "NoClicked". Only YesNoCancel shows the separate No button.
                // A value with no matching case leaves both visibilities at their default,
                // Visible, and the captions null.
                switch (messageBoxButtons)
                {
                    case MIOMessageBoxButtons.OK:
                        // With OK alone, CancelButtonText and NoButtonText stay null.
                        CancelButtonVisibility = Visibility.Collapsed;
                        NoButtonVisibility = Visibility.Collapsed;
                        OkButtonText = Properties.Resources.OK;
                        break;
                    case MIOMessageBoxButtons.OkCancel:
                        CancelButtonVisibility = Visibility.Visible;
                        NoButtonVisibility = Visibility.Collapsed;
                        OkButtonText = Properties.Resources.OK;
                        CancelButtonText = Properties.Resources.Cancel;
                        break;
                    case MIOMessageBoxButtons.YesNo:
                        CancelButtonVisibility = Visibility.Visible;
                        NoButtonVisibility = Visibility.Collapsed;
                        OkButtonText = Properties.Resources.Yes;
                        CancelButtonText = Properties.Resources.No;
                        break;
                    case MIOMessageBoxButtons.YesCancel:
                        CancelButtonVisibility = Visibility.Visible;
                        NoButtonVisibility = Visibility.Collapsed;
                        OkButtonText = Properties.Resources.Yes;
                        CancelButtonText = Properties.Resources.Cancel;
                        break;
                    case MIOMessageBoxButtons.YesNoCancel:
                        CancelButtonVisibility = Visibility.Visible;
                        NoButtonVisibility = Visibility.Visible;
                        OkButtonText = Properties.Resources.Yes;
                        CancelButtonText = Properties.Resources.Cancel;
                        NoButtonText = Properties.Resources.No;
                        break;
                }

            }
            catch (Exception)
            {
                throw;
            }
        }

        #endregion
    }
}
