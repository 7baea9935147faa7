/*
 * Holds the choice of when parameter values are cleared, starting at OnEveryStartup, and its OK
 * command sets DialogResult to true and then raises CloseSignal so the view closes with the result
 * already set.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using System.Windows.Input;

namespace IXRIFEN.MIO.View.ViewModel
{
    public sealed class ClearParameterValueViewModel : ViewModelBase
    {        
        #region Variable
        /// <summary>
        /// Assigned through the property in the constructor, so the default also raises a change
        /// notification.
        /// </summary>
        private Infrastructure.ClearParameterOption clearParameterOption;
        private bool closeSignal;
        private bool? dialogResult;
        #endregion

        #region Constructor       
        public ClearParameterValueViewModel()
        {
            this.ClearParameterOption = Infrastructure.ClearParameterOption.OnEveryStartup;
            // The command has no validation: any selected option is accepted.
            OkCommand = new RelayCommand(() =>
            {
                this.DialogResult = true;
                this.CloseSignal = true;
            });
        }
        #endregion

        #region Properties
        public bool CloseSignal
        {
            get { return closeSignal; }
            // Set raises PropertyChanged only when the value differs, so setting CloseSignal to
            // true twice notifies once.
            set { Set(() => CloseSignal, ref closeSignal, value); }
        }

        public bool? DialogResult
        {
            get { return dialogResult; }
            set { Set(() => DialogResult, ref dialogResult, value); }
        }

        public Infrastructure.ClearParameterOption ClearParameterOption
        {
            get { return clearParameterOption; }
            set
            {
                clearParameterOption = value;
                RaisePropertyChanged("ClearParameterOption");
            }
        }

        public ICommand OkCommand { get; set; }
        #endregion

    }
}
