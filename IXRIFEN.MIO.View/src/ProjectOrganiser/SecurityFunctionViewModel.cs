/*
 * Backs a WPF view that unlocks, edits and stores special security settings behind a password.
 * ValidatePassword reads an encrypted password blob from a local file, decrypts it with a fixed
 * Rijndael key and IV, and compares it with what the user typed. On a match it enables the
 * settings group and reloads the switch states from a second file; until then the switch defaults
 * come from the device description headers. Apply packs the switches into bytes, and
 * ChangePassword encrypts a validated new password; both save through WriteMemoryService to the
 * file path they are given. Each command handler catches and logs its own exceptions.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using IXRIFEN.MIO.View.Services;
using IXRIFEN.MIO.View.TreeView;
using System;
using System.Windows.Input;
using IXRIFEN.MIO.DataControl.Repositories;
using GalaSoft.MvvmLight.Messaging;
using System.IO;
using System.Text.RegularExpressions;
using System.Text;
using System.Security.Cryptography;
using System.Collections.Generic;
using IXRIFEN.MIO.Infrastructure;
using IXRIFEN.MIO.View.Properties;
using IXRIFEN.MIO.View.SecuritySetting.Views;
using IXRIFEN.MIO.DataControlLogic.Models;
using IXRIFEN.MIO.View.ViewModel;
using System.Linq;
using System.Collections.ObjectModel;
using System.Windows.Media.Animation;

using System.Runtime.CompilerServices;
using System.CodeDom;


using System.Windows.Controls;
using IXRIFEN.MIO.DataControl.Services;

using IXRIFEN.CommComponent;

namespace IXRIFEN.MIO.View.ProjectOrganiser
{
    public class SecurityFunctionViewModel : ViewModelBase
    {
        #region private member variable

        /// <summary>
        /// Parent tree view model, held through the ProjectOrganiserViewModel property;
        /// ValidatePassword reads its first project's header collection.
        /// </summary>
        private TreeView.ProjectOrganiserViewModel projectOrganiserViewModel;
        private IMessageDialogService messageDialogService;
        private ICustomDialogService customDialogService;
        /// <summary>
        /// Injected services are stored here by the constructor; customDialogService shows every
        /// message box and the recover-password dialog, and the logger receives each caught
        /// exception.
        /// </summary>
        private IProjectManagementService projectManegementService;
        private IProjectRepository projectRepository;
        private readonly IOfflineOperationsService offlineOperationsService;


        private readonly ILogger logger;

        /// <summary>
        /// The UTF-8 bytes of these two constants form the Rijndael IV and key for both
        /// GetEncryptedPassword and GetDecryptedPassword. Changing either one makes password blobs
        /// already stored in the password file undecryptable, so ValidatePassword would then reject
        /// every password.
        /// </summary>
        const string PasswordIV = "PLACEHOLDER_IV16";
        const string PasswordKEY = "PLACEHOLDER_KEY_0123456789ABCDEF";

        /// <summary>
        /// Plain-text box visibility flags; each pairs with a Show...Passbox flag, and the
        /// Show/Hide handlers always set the two flags of a pair to opposite values.
        /// </summary>
        private bool showConfirmNewTexbox;
        private bool showNewTexbox;
        private bool showTexbox;
        #endregion
        
        #region public member variable
        /// <summary>
        /// Target files for the special-setting bytes and the encrypted password. ReadHardwarePwd
        /// is static and reads its own path literal, so reassigning SecurityPasswordFilePath
        /// changes where passwords are written but not where they are read.
        /// </summary>
        public string SpecialSettingFilePath = @"D:\SpecialSettings.txt";
        public string SecurityPasswordFilePath = @"D:\SecurityPassword.txt";

        /// <summary>
        /// Masked password boxes start visible and their plain-text twins start hidden, so each of
        /// the three pairs shows exactly one box at first.
        /// </summary>
        private bool showConfirmNewPassbox = true;
        private bool showNewPassbox = true;
        private bool showPassbox = true;
        /// <summary>
        /// The password strings start empty rather than null. LoadSpecialSetting and
        /// ValidatePassword compare CurrentPassword against "" to decide whether the user has
        /// entered anything yet.
        /// </summary>
        private string currentPassword = string.Empty;
        private string newPassword = string.Empty;
        private string confirmNewPassword = string.Empty;
        #endregion
        #region Constructor
        /// <summary>
        /// Dependencies come from the caller. Nothing is read from the device or password file here
        /// except through LoadSpecialSetting.
        /// </summary>
        public SecurityFunctionViewModel(TreeView.ProjectOrganiserViewModel projectOrganiserViewModel, IMessageDialogService messageDialogService,
            ICustomDialogService customDialogService, IProjectManagementService projectManegementService, IProjectRepository projectRepository, ILogger logger, IOfflineOperationsService offlineOperationsService)
        {
            this.ProjectOrganiserViewModel = projectOrganiserViewModel;
            this.projectManegementService = projectManegementService;
            this.customDialogService = customDialogService;
            this.messageDialogService = messageDialogService;
            this.projectRepository = projectRepository;
            this.logger = logger;
            this.offlineOperationsService = offlineOperationsService;

            // The settings group stays disabled until ValidatePassword matches the stored
            // password.
            this.EnableGroupBox = false;
            this.ShowPassbox = true;
            this.ShowTexbox = false;
            // CurrentPassword is still empty at this point, so LoadSpecialSetting takes its
            // default branch and fills the list from the header descriptions rather than the
            // settings file.
            LoadSpecialSetting();
            // Every command's CanExecute returns true, so the buttons are never disabled by the
            // commands themselves; ValidatePassword and ChangePassword do their checks inside the
            // handler instead.
            ValidateCommand = new RelayCommand(ValidatePassword, () => true);
            ShowPasswordCommand = new RelayCommand(ShowTextPassword, () => true);
            HidePasswordCommand = new RelayCommand(HideTextPassword, () => true);
            ShowNewPwdCommand = new RelayCommand(ShowNewTextPassword, () => true);
            HideNewPwdCommand = new RelayCommand(HideNewTextPassword, () => true);
            ShowConfirmNewPwdCommand = new RelayCommand(ShowConfirmNewTextPassword, () => true);
            HideConfirmNewPwdCommand = new RelayCommand(HideConfirmNewTextPassword, () => true);
            ChangePasswordCommand = new RelayCommand(ChangePassword, () => true);
            ForgotPasswordCommand = new RelayCommand(ForgetPassword, () => true);
            ApplyCommand = new RelayCommand(Apply, () => true);
        }
        #endregion

        #region Public Properties
        public TreeView.ProjectOrganiserViewModel ProjectOrganiserViewModel
        {
            get { return projectOrganiserViewModel; }
            // Unlike the Set-based properties below, this setter raises PropertyChanged even when
            // the new value equals the old one.
            set
            {
                projectOrganiserViewModel = value;
                RaisePropertyChanged(() => ProjectOrganiserViewModel);
            }
        }
        #endregion
    

        public bool ShowConfirmNewPassbox { get => showConfirmNewPassbox; set => Set(() => ShowConfirmNewPassbox, ref showConfirmNewPassbox, value); }
        public bool ShowConfirmNewTexbox { get => showConfirmNewTexbox; set => Set(() => ShowConfirmNewTexbox, ref showConfirmNewTexbox, value); }
        public bool ShowNewPassbox { get => showNewPassbox; set => Set(() => ShowNewPassbox, ref showNewPassbox, value); }
        public bool ShowNewTexbox { get => showNewTexbox; set => Set(() => ShowNewTexbox, ref showNewTexbox, value); }
        public bool ShowPassbox { get => showPassbox; set => Set(() => ShowPassbox, ref showPassbox, value); }
        public bool ShowTexbox { get => showTexbox; set => Set(() => ShowTexbox, ref showTexbox, value); }
        /// <summary>
        /// Rows bound to the settings list; Apply writes them out by index, so row i maps to byte i
        /// of the settings file.
        /// </summary>
        private ObservableCollection<SpecialSetting> itemCollectionViewSource;
        private bool enableGroupBox;

        public ObservableCollection<SpecialSetting> ItemCollectionViewSource
        {
            get { return itemCollectionViewSource; }
            set { Set(() => ItemCollectionViewSource, ref itemCollectionViewSource, value); }
        }
        public string CurrentPassword
        {
            get { return currentPassword; }
            set { Set(() => CurrentPassword, ref currentPassword, value); }
        }
        public string NewPassword
        {
            get { return newPassword; }
            set { Set(() => NewPassword, ref newPassword, value); }
        }
        public string ConfirmNewPassword
        {
            get { return confirmNewPassword; }
            set { Set(() => ConfirmNewPassword, ref confirmNewPassword, value); }
        }
        public bool EnableGroupBox
        {
            get { return enableGroupBox; }
            set { Set(() => EnableGroupBox, ref enableGroupBox, value); }
        }

        public ICommand ShowPasswordCommand { get; set; }
        public ICommand HidePasswordCommand { get; set; }
        public ICommand ShowNewPwdCommand { get; set; }
        public ICommand HideNewPwdCommand { get; set; }
        public ICommand ShowConfirmNewPwdCommand { get; set; }
        public ICommand HideConfirmNewPwdCommand { get; set; }
        public ICommand SelectionChangedCommand { get; set; }
        public ICommand ValidateCommand { get; set; }
        public ICommand ForgotPasswordCommand { get; set; }
        public ICommand ChangePasswordCommand { get; set; }
        public ICommand ApplyCommand { get; set; }
        /// <summary>
        /// Opens the recover-password dialog with a fresh view model. Any failure while showing the
        /// dialog is logged, and no message is shown to the user.
        /// </summary>
        private void ForgetPassword()
        {
            try
            {
                this.customDialogService.ShowDialog(typeof(RecoverPasswordView), new ViewModel.RecoverPasswordViewModel(customDialogService));
            }
            catch (Exception ex)
            {
                this.logger.Log(ex, ex.Message, LogLevel.Error);
            }
        }
        /// <summary>
        /// Rebuilds ItemCollectionViewSource from scratch on every call. The function names always
        /// come from the first header that has SecuritySettings. Enable states come from the
        /// settings file only when a password has been entered and the file holds at least two
        /// bytes; otherwise they are the header defaults. If no header has SecuritySettings,
        /// indexing [0] throws, the exception is logged, and the list stays empty.
        /// </summary>
        private void LoadSpecialSetting()
        {
            try
            {
                ItemCollectionViewSource = new ObservableCollection<SpecialSetting>();
                var specialSettingFromSettingFile = HeaderReposiratory.HeaderDeviceDescriptionCollection
                    .Where(h => h.General.SecuritySettings != null)
                    .Select(hInfo => hInfo.General.SecuritySettings.SpecialSettings)
                .ToList();

                // Only the file contents matter for the result. A missing file yields an empty
                // array, which sends control to the default branch.
                var fileData = ReadMemoryService(Infrastructure.MemoryType.EEPROM, 16, 8, SpecialSettingFilePath);
                if (CurrentPassword != "" && fileData.Length > 1)
                {
                    int i = 0;
                    // The bytes are matched to settings by position: byte 0 gives the first
                    // function, byte 1 the second, and so on. Convert.ToBoolean turns any nonzero
                    // byte into true. If there are more settings than bytes, the index runs past
                    // the end and the exception is logged. Rows added before that point stay in
                    // the list.
                    foreach (var item in specialSettingFromSettingFile[0])
                    {
                        SpecialSetting specialSetting = new SpecialSetting();
                        specialSetting.FunctionName = item.FunctionName;
                        specialSetting.Enable = Convert.ToBoolean(fileData[i]);
                        ItemCollectionViewSource.Add(specialSetting);

                        i++;
                    }
                }
                else
                {
                    foreach (var item in specialSettingFromSettingFile[0])
                    {
                        SpecialSetting specialSetting = new SpecialSetting();
                        specialSetting.FunctionName = item.FunctionName;
                        specialSetting.Enable = item.Enable;
                        ItemCollectionViewSource.Add(specialSetting);
                    }
                }
            }
            catch (Exception ex)
            {
                this.logger.Log(ex, ex.Message, LogLevel.Error);
            }
        }
        /// <summary>
        /// Packs the switch states into a fixed 8-byte buffer, one byte per row: 1 for enabled and
        /// 0 for disabled. Example: with three rows set to on, off and on, the buffer becomes 01 00
        /// 01 00 00 00 00 00. With more than eight rows, the ninth index throws, nothing is
        /// written, and the exception is logged.
        /// </summary>
        private void Apply()
        {
            try
            {
                var fileData = new byte[8];
                for (int i = 0; i < ItemCollectionViewSource.Count; i++)
                {
                    fileData[i] = Convert.ToByte(ItemCollectionViewSource[i].Enable);
                }

                // If the write fails, WriteMemoryService shows the communication warning and
                // rethrows. The catch below then logs the error and skips the success message.
                WriteMemoryService(Infrastructure.MemoryType.EEPROM, 15, 8, fileData, SpecialSettingFilePath);

                customDialogService.ShowMessageBox(
                 IXRIFEN.MIO.View.Properties.Resources.SpecialSecuritySettingsChangedSuccessfully,
                 Properties.Resources.Warning,
                 IXRIFEN.MIO.Infrastructure.MIOMessageBoxButtons.OK);
            }
            catch (Exception ex)
            {
                this.logger.Log(ex, ex.Message, LogLevel.Error);
            }
        }
        /// <summary>
        /// Checks run in order and only the first failing one is reported: confirmation mismatch,
        /// then reuse of the current password, then a length below 6, then the regex. A 5-character
        /// password is rejected, while a 6-character one passes the length check.
        /// </summary>
        private void ChangePassword()
        {
            try
            {
                if (NewPassword != ConfirmNewPassword)
                {
                    customDialogService.ShowMessageBox(
                  IXRIFEN.MIO.View.Properties.Resources.NewPasswordAndConfirmNewPasswordNotMatching,
                  Properties.Resources.Warning,
                  IXRIFEN.MIO.Infrastructure.MIOMessageBoxButtons.OK);
                }
                else if (CurrentPassword == NewPassword)
                {
                    customDialogService.ShowMessageBox(
                 IXRIFEN.MIO.View.Properties.Resources.CurrentPasswordAndNewPasswordShouldNotBeSame,
                 Properties.Resources.Warning,
                 IXRIFEN.MIO.Infrastructure.MIOMessageBoxButtons.OK);
                }
                else if (NewPassword.Length < 6)
                {
                    customDialogService.ShowMessageBox(
                  IXRIFEN.MIO.View.Properties.Resources.LengthOfPassword,
                 Properties.Resources.Warning,
                 IXRIFEN.MIO.Infrastructure.MIOMessageBoxButtons.OK);
                }
                else if (Regex.IsMatch(newPassword, @"^[a-zA-Z0-9!“#$%&()*+,-./:<=>=?@[]^_’{|}~-]*$") == true)
                {
                    customDialogService.ShowMessageBox(
                Properties.Resources.InvalidPassword,
                 Properties.Resources.Warning,
                 IXRIFEN.MIO.Infrastructure.MIOMessageBoxButtons.OK);

                }
                else
                {
                    // The whole ciphertext is saved, whatever its size. Rijndael with PKCS7
                    // padding gives 16 bytes for passwords of up to 15 UTF-8 bytes and 32 bytes
                    // for 16 to 31 bytes.
                    byte[] encryptedPassword = GetEncryptedPassword(NewPassword);

                    WriteMemoryService(Infrastructure.MemoryType.EEPROM, 0, 16, encryptedPassword, SecurityPasswordFilePath);

                    customDialogService.ShowMessageBox(
                  Properties.Resources.PasswordIsChangedSuccessfully,
                      Properties.Resources.Info,
                      IXRIFEN.MIO.Infrastructure.MIOMessageBoxButtons.OK);
                }
            }
            catch (Exception ex)
            {
                this.logger.Log(ex, ex.Message, LogLevel.Error);
            }
        }
        /// <summary>
        /// The six Show/Hide handlers swap one masked/plain box pair each, keeping exactly one box
        /// of the pair visible. They only set bound flags, so the try/catch guards against
        /// change-notification handlers.
        /// </summary>
        private void ShowTextPassword()
        {
            try
            {
                ShowPassbox = false;
                ShowTexbox = true;
            }
            catch (Exception ex)
            {
                this.logger.Log(ex, ex.Message, LogLevel.Error);
            }
        }
        private void HideTextPassword()
        {
            try
            {
                ShowPassbox = true;
                ShowTexbox = false;
            }
            catch (Exception ex)
            {
                this.logger.Log(ex, ex.Message, LogLevel.Error);
            }
        }
        private void ShowNewTextPassword()
        {
            try
            {
                ShowNewPassbox = false;
                ShowNewTexbox = true;
            }
            catch (Exception ex)
            {
                this.logger.Log(ex, ex.Message, LogLevel.Error);
            }
        }
        private void HideNewTextPassword()
        {
            try
            {
                ShowNewPassbox = true;
                ShowNewTexbox = false;
            }
            catch (Exception ex)
            {
                this.logger.Log(ex, ex.Message, LogLevel.Error);
            }
        }
        private void ShowConfirmNewTextPassword()
        {
            try
            {
                ShowConfirmNewPassbox = false;
                ShowConfirmNewTexbox = true;
            }
            catch (Exception ex)
            {
                this.logger.Log(ex, ex.Message, LogLevel.Error);
            }
        }
        private void HideConfirmNewTextPassword()
        {
            try
            {
                ShowConfirmNewPassbox = true;
                ShowConfirmNewTexbox = false;
            }
            catch (Exception ex)
            {
                this.logger.Log(ex, ex.Message, LogLevel.Error);
            }
        }
        /// <summary>
        /// An empty entry is rejected before any file read. Otherwise the stored blob is decrypted
        /// and compared exactly, case included, with what the user typed. A decryption error, such
        /// as a blob written with a different key, throws; the catch logs it and leaves
        /// EnableGroupBox as it was.
        /// </summary>
        private void ValidatePassword()
        {
            try
            {

                if (CurrentPassword == string.Empty)
                {
                    customDialogService.ShowMessageBox(
                 IXRIFEN.MIO.View.Properties.Resources.CurrentPasswordCannotBeBlank,
                 Properties.Resources.Warning,
                 IXRIFEN.MIO.Infrastructure.MIOMessageBoxButtons.OK);
                    return;
                }

                var onlineHeader = ProjectOrganiserViewModel.Projects[0].HeaderCollection.FirstOrDefault(h => h.IsOnline == true);

                // If the password file is missing or empty, the literal passed here is encrypted
                // and used instead, so that literal is the accepted password until ChangePassword
                // saves a new one.
                var receivedPassword = ReadHardwarePwd("123456");
                var result = GetDecryptedPassword(receivedPassword);

                if (CurrentPassword == result)
                {
                    EnableGroupBox = true;

                    // CurrentPassword is now non-empty, so this reload takes the settings file
                    // branch whenever the file has at least two bytes.
                    LoadSpecialSetting();
                    customDialogService.ShowMessageBox(
                  IXRIFEN.MIO.View.Properties.Resources.SecuritySettingsReadSuccessful,
                  Properties.Resources.Info,
                  IXRIFEN.MIO.Infrastructure.MIOMessageBoxButtons.OK);
                }
                else
                {
                    EnableGroupBox = false;
                    customDialogService.ShowMessageBox(
                 IXRIFEN.MIO.View.Properties.Resources.IncorrectPassword,
                 Properties.Resources.Warning,
                 IXRIFEN.MIO.Infrastructure.MIOMessageBoxButtons.OK);
                }
            }
            catch (Exception ex)
            {
                this.logger.Log(ex, ex.Message, LogLevel.Error);
            }
        }

        /// <summary>
        /// Returns the raw password blob without decrypting it. Exceptions are not handled here;
        /// they go to the caller, and ValidatePassword logs them.
        /// </summary>
        public static byte[] ReadHardwarePwd(string defaultPwd)
        {
            try
            {
                var resultBytes = new byte[0];
                var receivedPassword = ReadMemoryService(Infrastructure.MemoryType.EEPROM, 0, 16, @"D:\SecurityPassword.txt");
                if (receivedPassword.Length < 1)
                {
                    receivedPassword = GetEncryptedPassword(defaultPwd);
                }

                return receivedPassword;
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        /// <summary>
        /// Saves an already-encrypted blob to the instance's password path. On failure,
        /// WriteMemoryService shows the warning and this method logs the rethrown exception.
        /// </summary>
        private void WriteHardwarePwd(byte[] Password)
        {
            try
            {
                WriteMemoryService(Infrastructure.MemoryType.EEPROM, 0, 16, Password, SecurityPasswordFilePath);
            }
            catch (Exception ex)
            {
                this.logger.Log(ex, ex.Message, LogLevel.Error);
            }
        }
        /// <summary>
        /// Null or empty input returns an empty string without any cryptography. This can only
        /// equal CurrentPassword if it is empty, and ValidatePassword has already rejected that
        /// case.
        /// </summary>
        public static string GetDecryptedPassword(byte[] signaturePassword)
        {
            try
            {
                string resultText = string.Empty;
                if (signaturePassword != null && signaturePassword.Length > 0)
                {
                    UTF8Encoding encoding = new UTF8Encoding();

                    string key = PasswordKEY;
                    byte[] myKeyArray = encoding.GetBytes(key);

                    string IV = PasswordIV;
                    byte[] myIVArray = encoding.GetBytes(IV);

                    resultText = MIO.View.ProjectOrganiser.SecurityFunctionViewModel.DecryptStringFromBytes(signaturePassword, myKeyArray, myIVArray);
                }
                return resultText;
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        /// <summary>
        /// Mirror of GetDecryptedPassword: it uses the same constants, so a blob made here decrypts
        /// there back to the same text. Because the key and IV are fixed, the same password always
        /// produces identical bytes. Null or empty input skips encryption entirely.
        /// </summary>
        public static byte[] GetEncryptedPassword(string signaturePassword)
        {
            try
            {
                byte[] resultBytes = Convert.FromBase64String(string.Empty);
                if (signaturePassword != null && signaturePassword.Length > 0)
                {
                    UTF8Encoding encoding = new UTF8Encoding();

                    string key = PasswordKEY;
                    byte[] myKeyArray = encoding.GetBytes(key);

                    string IV = PasswordIV;
                    byte[] myIVArray = encoding.GetBytes(IV);

                    resultBytes = MIO.View.ProjectOrganiser.SecurityFunctionViewModel.EncryptStringToBytes(signaturePassword, myKeyArray, myIVArray);
                }
                return resultBytes;
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Uses Rijndael.Create() with its defaults: a 128-bit block, CBC mode and PKCS7 padding.
        /// Key and IV lengths must suit those settings, or assigning them throws a
        /// CryptographicException, which is rethrown to the caller.
        /// </summary>
        public static byte[] EncryptStringToBytes(string plainText, byte[] Key, byte[] IV)
        {
            byte[] encrypted;
            // Check arguments.
            try
            {
                if (plainText == null || plainText.Length <= 0)
                    throw new ArgumentNullException("plainText");
                if (Key == null || Key.Length == 0)
                    throw new ArgumentNullException("Key");
                if (IV == null || IV.Length == 0)
                    throw new ArgumentNullException("IV");

                // Create a Rijndael object
                // with the specified key and IV.
                using (Rijndael aesAlg = Rijndael.Create())
                {
                    aesAlg.Key = Key;
                    aesAlg.IV = IV;

                    // Create an encryptor to perform the stream transform.
                    ICryptoTransform encryptor = aesAlg.CreateEncryptor(aesAlg.Key, aesAlg.IV);

                    // Create the streams used for encryption.
                    using (MemoryStream msEncrypt = new MemoryStream())
                    {
                        // Disposing the StreamWriter also closes the CryptoStream, which writes
                        // the final padded block. ToArray must therefore run after the inner using
                        // block ends. MemoryStream.ToArray still works after the stream is closed.
                        using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                        {
                            //Write all data to the stream.
                            using (StreamWriter swEncrypt = new StreamWriter(csEncrypt))
                            {
                                swEncrypt.Write(plainText);
                            }
                            encrypted = msEncrypt.ToArray();
                        }
                    }
                    encryptor.Dispose();
                }
                // Return the encrypted bytes from the memory stream.
                return encrypted;
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Reverses EncryptStringToBytes using the same Rijndael defaults. A blob produced with a
        /// different key, or truncated so it is no longer a multiple of 16 bytes, usually fails
        /// with a CryptographicException while padding is removed. That exception is rethrown to
        /// the caller.
        /// </summary>
        public static string DecryptStringFromBytes(byte[] cipherText, byte[] Key, byte[] IV)
        {
            try
            {
                // Check arguments.
                if (cipherText == null || cipherText.Length == 0)
                    throw new ArgumentNullException("cipherText");
                if (Key == null || Key.Length == 0)
                    throw new ArgumentNullException("Key");
                if (IV == null || IV.Length == 0)
                    throw new ArgumentNullException("IV");

                // Declare the string used to hold
                // the decrypted text.
                string plaintext = null;

                // Create a Rijndael object
                // with the specified key and IV.
                using (Rijndael aesAlg = Rijndael.Create())
                {
                    aesAlg.Key = Key;
                    aesAlg.IV = IV;

                    // Create a decryptor to perform the stream transform.
                    ICryptoTransform decryptor = aesAlg.CreateDecryptor(aesAlg.Key, aesAlg.IV);

                    // Create the streams used for decryption.
                    using (MemoryStream msDecrypt = new MemoryStream(cipherText))
                    {
                        using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                        {
                            // StreamReader decodes as UTF-8 by default, which matches the BOM-less
                            // UTF-8 written by StreamWriter during encryption.
                            using (StreamReader srDecrypt = new StreamReader(csDecrypt))
                            {
                                // Read the decrypted bytes from the decrypting stream
                                // and place them in a string.
                                plaintext = srDecrypt.ReadToEnd();
                            }
                        }
                    }
                    decryptor.Dispose();
                }
                return plaintext;
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Returns the entire file as-is, or an empty array when the file does not exist. The
        /// method is static so the static ReadHardwarePwd can call it.
        /// </summary>
        public static byte[] ReadMemoryService(Infrastructure.MemoryType memoryType, int offset, short length, string FilePath)
        {
            try
            {

                List<byte> modbusData = new List<byte>();
                if (!File.Exists(FilePath)) return new byte[0];
                byte[] filedata = File.ReadAllBytes(FilePath);

                return filedata;
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        /// <summary>
        /// Builds a big-endian frame: the byte for the character '1', the memory type, a 4-byte
        /// offset, a 2-byte length, then the data. For example, offset 15 and length 8 encode as 00
        /// 00 00 0F and 00 08. Only serviceData itself is saved to Filepath. Because the status
        /// bytes start with two zeros, the method returns the three bytes after them.
        /// </summary>
        public byte[] WriteMemoryService(Infrastructure.MemoryType memoryType, int offset, short length, byte[] serviceData, string Filepath)
        {
            try
            {
                List<byte> messageData = new List<byte>();


                messageData.Add(Convert.ToByte('1'));
                messageData.Add((byte)memoryType);

                byte[] offsetBytes = BitConverter.GetBytes(offset);
                byte[] lengthBytes = BitConverter.GetBytes(length);

                // BitConverter produces bytes in machine order, so on little-endian hosts both
                // arrays are reversed to put the most significant byte first.
                if (BitConverter.IsLittleEndian)
                {
                    Array.Reverse(offsetBytes);
                    Array.Reverse(lengthBytes);
                }

                messageData.AddRange(offsetBytes);
                messageData.AddRange(lengthBytes);
                messageData.AddRange(serviceData);
                SaveByteArrayToFileWithBinaryWriter(serviceData, Filepath);

                var modbusData = new byte[] { 0x00, 0x00, 0x00, 0x00, 0xFF };

                if (modbusData == null || modbusData.Length == 0)
                    return new byte[0];


                if (modbusData[0] == 0 && modbusData[1] == 0)
                    return modbusData.Skip(2).ToArray();

                return new byte[0];
            }
            catch (Exception ex)
            {
                // Every failure, including a file write error, is reported as a device
                // communication problem. The exception is then rethrown so the calling handler can
                // log it and skip its success message.
                customDialogService.ShowMessageBox(
                               IXRIFEN.MIO.View.Properties.Resources.CannotCommunicateWithDevice,
                               Properties.Resources.Warning,
                               IXRIFEN.MIO.Infrastructure.MIOMessageBoxButtons.OK);
                throw;
            }
        }
        /// <summary>
        /// File.WriteAllBytes creates the file or overwrites it completely, so a shorter array
        /// leaves no trailing bytes from an earlier write.
        /// </summary>
        public static void SaveByteArrayToFileWithBinaryWriter(byte[] data, string filePath)
        {
            try
            {
                // Write the byte array to the file
                File.WriteAllBytes(filePath, data);
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
