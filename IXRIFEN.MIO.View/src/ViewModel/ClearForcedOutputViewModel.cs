/*
 * Backs a confirmation dialog for clearing forced outputs: the view binds the chosen
 * ClearForceOutputOption, and the command marks the dialog as accepted and asks it to close
 * through DialogResult and CloseSignal.
 */
using IXRIFEN.MIO.Infrastructure;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using System.Windows.Input;

namespace IXRIFEN.MIO.View.ViewModel
{
    public class ClearForcedOutputViewModel : ViewModelBase
    {
        public ClearForcedOutputViewModel()
        {
            ClearForceOutputCommand = new RelayCommand(ClearForceOutput);
        }
        #region Variable
        /// <summary>
        /// Null until the command runs; only the command sets it, and only to true.
        /// </summary>
        private bool? dialogResult;
        private bool closeSignal;
        /// <summary>
        /// Starts at the enum's default value, since no constructor code assigns it.
        /// </summary>
        private ClearForceOutputOption clearForceOutputOption;
        #endregion

        #region Properties
        public bool? DialogResult
        {
            get { return dialogResult; }
            set { Set(() => DialogResult, ref dialogResult, value); }
        }

        public bool CloseSignal
        {
            get { return closeSignal; }
            set { Set(() => CloseSignal, ref closeSignal, value); }
        }

        public ClearForceOutputOption ClearForceOutputOption
        {
            get { return clearForceOutputOption; }
            set
            {
                clearForceOutputOption = value;
                RaisePropertyChanged("ClearForceOutputOption");
            }
        }
        public ICommand ClearForceOutputCommand { get; set; }
        #endregion

        private void ClearForceOutput()
        {
            // DialogResult is set before CloseSignal so the accepted result is already in place
            // when the close request is raised.
            DialogResult = true;
            CloseSignal = true;
        }
    }
}
