/*
 * Backs a custom message box dialog. A constructor picks which buttons show and their localized
 * text from MIOMessageBoxButtons. It then builds three commands that close nothing themselves;
 * each sends an MVVM Light messenger message under a fixed token for a registered recipient to act
 * on. The cancel message carries cancelFlag, whose meaning is set differently by each constructor.
 * CloseSignal and DialogResult raise change notifications for the view. The other properties are
 * plain auto-properties filled during construction without notification.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using IXRIFEN.MIO.Infrastructure;
using System;
using System.Windows;
using System.Windows.Input;

namespace IXRIFEN.MIO.View.ViewModel
{
    public class MessageBoxViewModel : ViewModelBase
    {
        #region Private Member

        /// <summary>
        /// Set once per constructor and sent as the payload of "CancelClicked", so the recipient
        /// can tell which button layout the cancel came from.
        /// </summary>
        readonly bool cancelFlag;

        private bool closeSignal;

        private bool? dialogResult;

        #endregion

        #region ctor

        /// <summary>
        /// General-purpose dialog with a title, a message and an optional "do not show again"
        /// checkbox.
        /// </summary>
        public MessageBoxViewModel(string title, string message, MIOMessageBoxButtons messageBoxButtons, bool bDoNotShowCheckbox = false)
        {
            Title = title;
            Message = message;

            SetButtonTextAndVisibility(messageBoxButtons);
            SetCheckboxVisibility(bDoNotShowCheckbox);

            // True only for the three-button Yes/No/Cancel layout.
            cancelFlag = messageBoxButtons == MIOMessageBoxButtons.YesNoCancel;

            OkCommand = new RelayCommand(() =>
            {
                // Sends the string "OkClicked" under the token "OkClicked". A recipient must
                // register for string messages with that token to receive it.
                MessengerInstance.Send("OkClicked", "OkClicked");

            });

            NoCommand = new RelayCommand(() =>
            {
                MessengerInstance.Send("NoClicked", "NoClicked");

            });

            CancelCommand = new RelayCommand(() =>
            {
                // The payload here is a bool, so a recipient on "CancelClicked" must register for
                // bool messages, not strings.
                MessengerInstance.Send(this.cancelFlag, "CancelClicked");
            });
        }

        /// <summary>
        /// Error dialog with a fixed "Error" title. ShowMismatchErrorMessage is set to true and no
        /// Message is assigned.
        /// </summary>
        public MessageBoxViewModel(MIOMessageBoxButtons messageBoxButtons, bool isMismatchErrorMessage)
        {
            ShowMismatchErrorMessage = true;
            Title = "Error";
            SetButtonTextAndVisibility(messageBoxButtons);

            // In this constructor the flag is true only for OK/Cancel, not Yes/No/Cancel.
            cancelFlag = messageBoxButtons == MIOMessageBoxButtons.OKCancel;

            OkCommand = new RelayCommand(() =>
            {
                MessengerInstance.Send("OkClicked", "OkClicked");

            });

            NoCommand = new RelayCommand(() =>
            {
                MessengerInstance.Send("NoClicked", "NoClicked");

            });

            CancelCommand = new RelayCommand(() =>
            {
                MessengerInstance.Send(this.cancelFlag, "CancelClicked");
            });
        }

        private void SetCheckboxVisibility(bool bDoNotShowCheckbox)
        {
            if(bDoNotShowCheckbox)
            {
                CheckboxVisibility = Visibility.Visible;
            }
            else
            {
                CheckboxVisibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// The OK button has no visibility property, so it is shown in every layout. For YesNo, the
        /// "No" label goes on the Cancel button and fires CancelCommand. The separate No button is
        /// shown only for YesNoCancel. A value not listed leaves the texts null and the
        /// visibilities at their default, Visible.
        /// </summary>
        private void SetButtonTextAndVisibility(MIOMessageBoxButtons messageBoxButtons)
        {
            try
            {
                switch (messageBoxButtons)
                {
                    case MIOMessageBoxButtons.OK:
                        CancelButtonVisibility = Visibility.Collapsed;
                        NoButtonVisibility = Visibility.Collapsed;
                        OkButtonText = IXRIFEN.MIO.View.Properties.Resources.OK;
                        break;
                    
                    case MIOMessageBoxButtons.OKCancel:
                        CancelButtonVisibility = Visibility.Visible;
                        NoButtonVisibility = Visibility.Collapsed;
                        OkButtonText = IXRIFEN.MIO.View.Properties.Resources.OK;
                        CancelButtonText = IXRIFEN.MIO.View.Properties.Resources.Cancel;
                        break;
                    
                    case MIOMessageBoxButtons.YesNo:
                        CancelButtonVisibility = Visibility.Visible;
                        NoButtonVisibility = Visibility.Collapsed;
                        OkButtonText = IXRIFEN.MIO.View.Properties.Resources.Yes;
                        CancelButtonText = IXRIFEN.MIO.View.Properties.Resources.No;
                        break;                      
                    
                    case MIOMessageBoxButtons.YesCancel:
                        CancelButtonVisibility = Visibility.Visible;
                        NoButtonVisibility = Visibility.Collapsed;
                        OkButtonText = IXRIFEN.MIO.View.Properties.Resources.Yes;
                        CancelButtonText = IXRIFEN.MIO.View.Properties.Resources.Cancel;
                        break;
                    
                    case MIOMessageBoxButtons.YesNoCancel:
                        CancelButtonVisibility = Visibility.Visible;
                        NoButtonVisibility = Visibility.Visible;
                        OkButtonText = IXRIFEN.MIO.View.Properties.Resources.Yes;
                        CancelButtonText = IXRIFEN.MIO.View.Properties.Resources.Cancel;
                        NoButtonText = IXRIFEN.MIO.View.Properties.Resources.No;
                        break;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Plain auto-properties raise no notification, so they must be set before the view binds.
        /// </summary>
        public string Title { get; set; }

        public string Message { get; set; }

        public string OkButtonText { get; set; }

        public string CancelButtonText { get; set; }

        public string NoButtonText { get; set; }

        public ICommand OkCommand { get; set; }

        public ICommand NoCommand { get; set; }

        public ICommand CancelCommand { get; set; }

        public Visibility CancelButtonVisibility { get; set; }

        public Visibility NoButtonVisibility { get; set; }

        public bool ShowMismatchErrorMessage { get; set; }

        public Visibility CheckboxVisibility { get; set; }

        /// <summary>
        /// Holds the checkbox state; this class only stores it.
        /// </summary>
        public bool DoNotShowMsgValue { get; set; }

        public bool CloseSignal
        {
            get
            {
                return this.closeSignal;
            }
            set
            {
                // Set raises "CloseSignal" only when the value actually changes.
                Set(() => CloseSignal, ref this.closeSignal, value);
            }
        }

        public bool? DialogResult
        {
            get
            {
                return this.dialogResult;
            }
            set
            {
                this.dialogResult = value;
                // Raised on every assignment, even when the value is unchanged.
                RaisePropertyChanged("DialogResult");
            }
        }

        #endregion
    }
}
