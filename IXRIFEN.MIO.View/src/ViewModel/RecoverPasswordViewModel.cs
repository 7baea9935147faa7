/*
 * Reads a password from the device, shows it as dash-separated byte values and lets the user copy
 * it to the clipboard. Two status flags gate the two commands through their can-execute checks:
 * generating starts enabled and copying starts disabled. A successful read swaps them, so
 * generation happens once per view model. A failed read shows a warning through the dialog service
 * and rethrows to whoever invoked the command.
 */
using System;
using GalaSoft.MvvmLight;
using System.Windows.Input;
using System.Windows;
using System.Text;
using IXRIFEN.MIO.View.ProjectOrganiser;
using IXRIFEN.MIO.View.Services;
using GalaSoft.MvvmLight.CommandWpf;
using IXRIFEN.MIO.Infrastructure;
using IXRIFEN.MIO.View.Properties;

namespace IXRIFEN.MIO.View.ViewModel
{
    public class RecoverPasswordViewModel : ViewModelBase
    {
        #region Field
        private ICustomDialogService customDialogService;
        private bool showHardwarePassword;
        private bool generatePasswordStatus;
        private bool copyPasswordStatus;
        private string encryptedPassword = "";
        #endregion Field

        /// <summary>
        /// Constructor of RecoverPassword
        /// </summary>
        public RecoverPasswordViewModel(ICustomDialogService customDialogService)
        {
            this.customDialogService = customDialogService;
            this.ShowHardwarePassword = false;
            CopyPasswordStatus = false;
            GeneratePasswordStatus = true;
            // CanExecute reads the status property on each query, so changing a status flag is
            // what enables or disables the matching command.
            CopyPasswordCommand = new RelayCommand(CopyPassword, () => CopyPasswordStatus);
            GeneratePasswordCommand = new RelayCommand(GeneratePassword, () => GeneratePasswordStatus);
        }

        #region Properties

        public bool ShowHardwarePassword
        {
            get { return showHardwarePassword; }
            set
            {
                // Set raises PropertyChanged only when the value actually changes.
                Set(() => ShowHardwarePassword, ref showHardwarePassword, value);
            }
        }

        public bool GeneratePasswordStatus
        {
            get { return generatePasswordStatus; }
            set
            {
                Set(() => GeneratePasswordStatus, ref generatePasswordStatus, value);
            }
        }

        public bool CopyPasswordStatus
        {
            get { return copyPasswordStatus; }
            set
            {
                Set(() => CopyPasswordStatus, ref copyPasswordStatus, value);
            }
        }

        public string EncryptedPassword
        {
            get { return encryptedPassword; }
            set
            {
                Set(() => EncryptedPassword, ref encryptedPassword, value);
            }
        }

        public ICommand CopyPasswordCommand { get; set; }
        public ICommand GeneratePasswordCommand { get; set; }

        #endregion Properties

        #region Method
        private string ReadHardwarePwd()
        {
            string encryptedPassword = "";
            try
            {
                byte[] hardPwd = SecurityFunctionViewModel.ReadHardwarePwd("123456");
                StringBuilder stringBuilder = new StringBuilder();
                foreach (var item in hardPwd)
                {
                    // Each byte is written in decimal with a leading dash. For example, bytes {12,
                    // 0, 255} build "-12-0-255", and removing the first character leaves
                    // "12-0-255".
                    stringBuilder.AppendFormat("-{0}", item);

                }
                // With an empty array the builder is empty and Remove throws, which takes the same
                // warning-and-rethrow path as a device error.
                stringBuilder.Remove(0, 1);
                encryptedPassword = stringBuilder.ToString();
            }
            catch (Exception)
            {
                customDialogService.ShowMessageBox(Resources.CannotCommunicateWithDevice, Resources.Warning,
                    MIOMessageBoxButtons.OK, false);
                // The exception still propagates, so GeneratePassword skips all of its state
                // updates after a failed read.
                throw;
            }

            return encryptedPassword;
        }

        private void CopyPassword()
        {
            // Copies whatever password is currently shown. The command is only enabled after a
            // successful generate.
            Clipboard.SetText(EncryptedPassword);
        }


        private void GeneratePassword()
        {
            try
            {
                string hardwarePassword = ReadHardwarePwd();
                // State changes happen only after the read succeeds. Leaving
                // GeneratePasswordStatus true on failure keeps the generate command available for
                // another attempt.
                EncryptedPassword = hardwarePassword;
                ShowHardwarePassword = true;
                CopyPasswordStatus = true;
                GeneratePasswordStatus = false;
            }
            catch (Exception)
            {
                throw;
            }

        }


        #endregion Method

    }






}
