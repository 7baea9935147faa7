/*
 * View model for the connect dialog, where the user picks a user type, enters a password and
 * chooses whether to remember it. Connect reads the special settings and the stored password
 * through SecurityFunctionViewModel.ReadMemoryService, then runs three checks in order: settings
 * present, admin requirement, password match. Any failed check shows a warning and returns, so the
 * dialog stays open. On success it writes the user type and remember-password choice onto
 * ProjectOrganiserViewModel.ChosenProject.Project and sets CloseSignal.
 */
using IXRIFEN.CommComponent;
using IXRIFEN.MIO.Infrastructure;
using IXRIFEN.MIO.View.ProjectOrganiser;
using IXRIFEN.MIO.View.Properties;
using IXRIFEN.MIO.View.Services;
using IXRIFEN.MIO.View.TreeView;
using System;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Input;

namespace IXRIFEN.MIO.View.SecuritySetting
{
    public class ConnectAsViewModel : GalaSoft.MvvmLight.ViewModelBase
    {
        private ICustomDialogService customDialogService;
        private bool closeSignal;

        public ConnectAsViewModel(ProjectOrganiserViewModel projectOrganiserViewModel, ICustomDialogService customDialogService)
        {
            this.customDialogService = customDialogService;
            // This overrides the field initializer of true, so the remember option always starts
            // unticked.
            IsPwdRemember = false;
            IsStandardUser = true;
            ProjectOrganiserViewModel = projectOrganiserViewModel;
            // The can-execute delegate always returns true, so Connect is never disabled by the
            // command.
            ConnectCommand = new GalaSoft.MvvmLight.Command.RelayCommand(Connect, () => true) { };
        }

        public bool CloseSignal
        {
            get { return closeSignal; }
            set
            {
                // MvvmLight's Set raises PropertyChanged only when the value actually changes.
                Set(() => CloseSignal, ref closeSignal, value);
            }
        }

        bool isStandardUser = true;

        public bool IsStandardUser
        {
            get { return isStandardUser; }
            set
            {
                Set(() => IsStandardUser, ref isStandardUser, value);
            }
        }
        bool isPwdRemember = true;

        public bool IsPwdRemember
        {
            get { return isPwdRemember; }
            set
            {
                Set(() => IsPwdRemember, ref isPwdRemember, value);
            }
        }

        string txtPassword = "";

        public string TxtPassword
        {
            get { return txtPassword; }
            set
            {
                RaisePropertyChanged("TxtPassword");
                txtPassword = value;
            }
        }

        bool isAdminUser = false;

        public bool IsAdminUser
        {
            get { return isAdminUser; }
            set
            {
                Set(() => IsAdminUser, ref isAdminUser, value);
            }
        }

        private ProjectOrganiserViewModel projectOrganiserViewModel;
        public ProjectOrganiserViewModel ProjectOrganiserViewModel
        {
            get { return projectOrganiserViewModel; }
            set
            {
                projectOrganiserViewModel = value;
                RaisePropertyChanged(() => ProjectOrganiserViewModel);
            }
        }
        /// <summary>
        /// These paths are passed to ReadMemoryService alongside the memory type and the two
        /// numeric arguments.
        /// </summary>
        private string SecurityPasswordFilePath = "D:\\SecurityPassword.txt";
        private string SpecialSettingFilePath = "D:\\SpecialSettings.txt";

        public ICommand ConnectCommand { get; set; }

        private void Connect()
        {
            try
            {
                var mUserSetting = SecurityFunctionViewModel.ReadMemoryService(Infrastructure.MemoryType.USER1, 16, 8, SpecialSettingFilePath);
                var mPassword = SecurityFunctionViewModel.ReadMemoryService(Infrastructure.MemoryType.USER1, 0, 16, SecurityPasswordFilePath);



                // An empty settings array stops the connection before any password check.
                if (mUserSetting.Length < 1)
                {
                    customDialogService.ShowMessageBox(Properties.Resources.SetSpecialSecuritySettings, Properties.Resources.Warning, MIOMessageBoxButtons.Ok, false);
                    return;
                }

                else if (mUserSetting[0] == 1 && !IsAdminUser)
                {
                    // When the first settings byte is 1, only an admin connection is allowed past
                    // this point.
                    customDialogService.ShowMessageBox(Properties.Resources.ConnectAdminUser, Properties.Resources.Warning, MIOMessageBoxButtons.Ok, false);
                    return;
                }

                else if (SecurityFunctionViewModel.GetDecryptedPassword(mPassword) != TxtPassword)
                {
                    // The stored password is decrypted with GetDecryptedPassword and compared as
                    // an exact string with the text the user typed.
                    customDialogService.ShowMessageBox(Properties.Resources.IncorrectPassword, Properties.Resources.Warning, MIOMessageBoxButtons.Ok, false);
                    return;
                }

                // Admin wins when both flags are set; every non-admin choice ends up as Standard,
                // because both remaining branches assign it.
                if (IsAdminUser)
                {
                    ProjectOrganiserViewModel.ChosenProject.Project.UserType = SecurityUserType.Admin;
                }
                else if (IsStandardUser)
                {
                    ProjectOrganiserViewModel.ChosenProject.Project.UserType = SecurityUserType.Standard;
                }
                else
                {
                    ProjectOrganiserViewModel.ChosenProject.Project.UserType = SecurityUserType.Standard;
                }

                // When remembered, the typed text is kept as InstancePassword; otherwise it is
                // cleared to an empty string.
                if (IsPwdRemember)
                {
                    ProjectOrganiserViewModel.ChosenProject.Project.RememberPassword = true;
                    ProjectOrganiserViewModel.ChosenProject.Project.InstancePassword = TxtPassword;
                }
                else
                {
                    ProjectOrganiserViewModel.ChosenProject.Project.RememberPassword = false;
                    ProjectOrganiserViewModel.ChosenProject.Project.InstancePassword = "";
                }
                // Only the success path reaches this, after all three checks have passed.
                CloseSignal = true;
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
