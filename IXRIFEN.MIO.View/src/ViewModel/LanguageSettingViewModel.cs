/*
 * Backs a language settings dialog. It starts with the application's current language as both the
 * saved and the selected language, enables its button only when a different language is picked,
 * and on command reloads the device repositories, switches the application language and broadcasts
 * the change. The constructor also refreshes the display names of the supported languages from the
 * strings in SystemSettings.xml.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using IXRIFEN.MIO.DataControl.Repositories;
using IXRIFEN.MIO.DataControlLogic;
using IXRIFEN.MIO.DataControlLogic.Models;
using static IXRIFEN.MIO.DataControlLogic.SystemSettings;
using IXRIFEN.MIO.Infrastructure;
using IXRIFEN.MIO.View.Localization;
using IXRIFEN.MIO.View.Properties;
using IXRIFEN.MIO.View.Services;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Windows.Input;

namespace IXRIFEN.MIO.View.ViewModel
{
    public class LanguageSettingViewModel : ViewModelBase
    {
        private ILogMessageRepository messageRepository;
        ICustomDialogService customDialogService;
        Language selectedlanguage;

        bool isButtonEnabled;

        LanguageHandler languageHandler = new LanguageHandler();

        public LanguageSettingViewModel(ICustomDialogService customDialogService, ILogMessageRepository messageRepository)
        {
            InitializeCommand();
            this.customDialogService = customDialogService;
            this.messageRepository = messageRepository;
            // The chained assignment sets SavedLanguage first and then runs the SelectedLanguage
            // setter, whose comparison reads SavedLanguage. Because both hold the same language,
            // the button starts disabled.
            this.SelectedLanguage = this.SavedLanguage = LanguageHandler.GetAppCurrentLanguage();
            this.SupportedLanguages = SystemSetting.SupportedLanguages;
            ChangeDisplayName();
        }

        public void InitializeCommand()
        {
            // The second argument makes the command keep a strong reference to the lambda's
            // target, instead of the weak reference MvvmLight holds by default.
            this.ChangeLanguageCommand = new RelayCommand(() => ChangeLanguage(), true);
        }

        private void ChangeDisplayName()
        {
            try
            {
                var localizesString = AppLanguage.GetLanguageStringForModule("SystemSettings.xml", string.Empty);
                SystemSettings.UpdateSupportedLanguageName(this.SelectedLanguage, localizesString);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public ICommand ChangeLanguageCommand { get; set; }

        public Language SavedLanguage { get; set; }

        public Language SelectedLanguage
        {
            get
            {
                return selectedlanguage;
            }

            set
            {
                selectedlanguage = value;
                RaisePropertyChanged("SelectedLanguage");

                // Compares by LanguageName rather than by reference, so selecting an entry with
                // the saved name disables the button again.
                if (!this.SavedLanguage.LanguageName.Equals(SelectedLanguage.LanguageName))
                {
                    IsButtonEnabled = true;
                }
                else
                {
                    IsButtonEnabled = false;
                }
            }
        }

        public Language[] SupportedLanguages { get; set; }

        public bool IsButtonEnabled
        {
            get
            {
                return isButtonEnabled;
            }

            set
            {
                isButtonEnabled = value;
                RaisePropertyChanged("IsButtonEnabled");
            }
        }

        public void ChangeLanguage()
        {
            try
            {
                // The wait cursor covers the repository reloads and the language switch, and it is
                // removed after the broadcast.
                System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
                HeaderReposiratory.LoadReposiratory();
                IOModuleReposiratory.LoadReposiratory();
                BaseRackReposiratory.LoadReposiratory();
                LanguageHandler.ChangeApplicationLangauge(SelectedLanguage);
                // Receivers registered on MvvmLight's default Messenger for strings get this exact
                // text. It is sent only after the repositories have been reloaded and the language
                // has been changed.
                Messenger.Default.Send<string>("ApplicationLanguageChange");
                System.Windows.Input.Mouse.OverrideCursor = null;
                customDialogService.CloseDialog();
                // The log is cleared first, so afterwards it holds only the confirmation message.
                this.messageRepository.ClearMessageLog();
                this.messageRepository.AddNewMessage(Resources.ApplicationLanguageHasBeenChanged, MessageTypes.Information);
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
