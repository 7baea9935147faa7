/*
 * Switches the application language and writes translated strings into the device descriptions
 * held by the header, base rack and IO module repositories. ChangeApplicationLangauge stores the
 * choice through SystemSettings and sets the resource and thread cultures from that stored value.
 * For languages other than English, it then loads the language file and walks every device. For
 * each device the walk first replaces AppLanguage.LocalisedResourceList with that device's
 * strings. Every nested update then resolves identifiers against that shared list through the two
 * GetLocalisedString overloads, so the list must be set before a device's fields are touched.
 */
#region USING DIRECTIVES

using IXRIFEN.MIO.DataControlLogic;
using IXRIFEN.MIO.DataControlLogic.Models;
using IXRIFEN.MIO.View.Properties;
using System;
using System.Collections.Generic;
using System.Linq;

using System.Threading;
using System.Globalization;
using IXRIFEN.MIO.DataControl.Models;
#endregion

namespace IXRIFEN.MIO.View.Localization
{
    public class LanguageHandler
    {
        /// <summary>
        /// Holds the last language passed to ChangeApplicationLangauge. UpdateDisplayLanguageName
        /// and UpdateApplicationCultureInfo each declare a parameter or local of the same name, so
        /// neither of them reads this field.
        /// </summary>
        private static Language selectedLanguage;

        /// <summary>
        /// Reads the language from SystemSettings rather than from the static field, so it returns
        /// whatever was last stored there.
        /// </summary>
        public static Language GetAppCurrentLanguage()
        {
            // The catch only rethrows with a bare throw, keeping the original stack, so every
            // exception reaches the caller unchanged; the same holds for each try block below.
            try
            {
                return SystemSettings.GetAppLanguage();
            }
            catch (Exception)
            {
                throw;
            }

        }

        /// <summary>
        /// Changes the application language
        /// </summary>
        /// <param name="language">Language name</param>
        public static void ChangeApplicationLangauge(Language language)
        {
            try
            {
                // First, change the language
                selectedLanguage = language;
                // The language must be stored before UpdateApplicationCultureInfo runs, because
                // that method takes no argument and reads the language back from SystemSettings.
                SystemSettings.SetAppLanguage(selectedLanguage);
                // Second, update the application localization
                
                UpdateApplicationCultureInfo();
                // English has no language file: the catalogues' own texts are English, so the
                // caller reloads them, and only the language names are set back here.
                if(language.LanguageName != "English")
                {
                    // The file is read before the module walk, which draws every device's strings
                    // from AppLanguage.
                    AppLanguage.ReadLanguageFile(selectedLanguage);
                    UpdateAllModulesLangauge();
                }
                // Runs for every language, English included, so the names shown in the language
                // list are refreshed on each change.
                UpdateDisplayLanguageName(selectedLanguage);
                                
            }
            catch (Exception)
            {
                throw;
            }
        }
        
        public static void UpdateDisplayLanguageName(Language selectedLanguage)
        {
            // Uses the strings filed under the SystemSettings.xml module with an empty field bus,
            // and hands them to SystemSettings to rename the supported languages.
            var languageStringList = AppLanguage.GetLanguageStringForModule("SystemSettings.xml","");
            SystemSettings.UpdateSupportedLanguageName(selectedLanguage, languageStringList);

        }

        /// <summary>
        /// Updates the application culture information
        /// </summary>
        public static void UpdateApplicationCultureInfo()
        {
            try
            {
                //Update Resource manager to bring Common resource strings to applications
                Language selectedLanguage = SystemSettings.GetAppLanguage();
                // The resource manager culture is switched first, then both thread cultures.
                // LanguageCode must be a culture name that CultureInfo accepts; otherwise this
                // constructor throws CultureNotFoundException before any culture has changed.
                CultureResources.ChangeCulture(new CultureInfo(selectedLanguage.LanguageCode));

                //Update Thread Culture
                Thread.CurrentThread.CurrentCulture = new CultureInfo(selectedLanguage.LanguageCode, true);
                // The true flag lets the user's regional overrides in the operating system apply.
                // Both cultures are set on the current thread only, so other threads keep their
                // own.
                Thread.CurrentThread.CurrentUICulture = new CultureInfo(selectedLanguage.LanguageCode, true);
            }
            catch (Exception)
            {
                throw;
            }
        }

		/// <summary>
		/// Updates the localization strings for all modules
		/// </summary>
		private static void UpdateAllModulesLangauge()
        {
            try
            {
                // Without a loaded repository the device texts stay as they are. Otherwise the
                // three collections are updated in turn: headers, then base racks, then IO
                // modules.
                if (AppLanguage.LocalisedResourceRespository != null)
                {
                    

                    UpdateHeaderLangauge();
                    UpdateBaseRackLangauge();
                    UpdateIOModuleLangauge();
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        private static void UpdateSystemSettingLangauge()
        {
            
        }

        /// <summary>
		/// Updates the header langauge.
		/// </summary>
		private static void UpdateHeaderLangauge()
        {
            try
            {
                if (HeaderReposiratory.HeaderDeviceDescriptionCollection != null)
                {
                    foreach (var header in HeaderReposiratory.HeaderDeviceDescriptionCollection)
                    {
                        // Replaces the shared list that every GetLocalisedString call reads, so
                        // all lookups below resolve against this header's strings. Headers pass
                        // their field bus into the lookup, while base racks and IO modules pass an
                        // empty one.
                        AppLanguage.LocalisedResourceList = AppLanguage.GetLanguageStringForModule(header.General.OrderingCode, header.General.FieldBus);

                        // Each assignment writes back either the looked-up text or, when the
                        // identifier has no usable match, the text the field already had.
                        header.General.Description.text = GetLocalisedString(header.General.Description);
                        header.General.Group.text = GetLocalisedString(header.General.Group);

                        UpdateTabSettingsLanguage(header.General.TabSettings);

                        
                        UpdateTabSettingsLanguage(header.General.TabSettings);

                        UpdateSpecificationsLanguage(header.Specifications);

                        UpdateProcessDataChannelLanguage(header.ProcessDataChannels);
                        UpdateParametersLanguage(header.Parameters);

                        // Header and slot diagnostics share one routine. IO modules have no
                        // diagnostic step.
                        UpdateDiagnosticParametersLanguage(header.HeaderDiagnosticParameters);
                        UpdateDiagnosticParametersLanguage(header.SlotDiagnosticParameters);
                        UpdateErrorCodesLanguage(header.ErrorCodes);

                        
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        private static void UpdateBaseRackLangauge()
        {
            try
            {
                if (BaseRackReposiratory.BaseRackDescriptionCollection != null)
                {
                    foreach (var baserack in BaseRackReposiratory.BaseRackDescriptionCollection)
                    {
                        // Only the description of a base rack is translated, using the strings
                        // filed under its ordering code.
                        AppLanguage.LocalisedResourceList = AppLanguage.GetLanguageStringForModule(baserack.General.OrderingCode, "");

                        baserack.General.Description.text = GetLocalisedString(baserack.General.Description);

                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

		/// <summary>
		/// Updates the io module langauge.
		/// </summary>
		private static void UpdateIOModuleLangauge()
        {
            try
            {
                if (IOModuleReposiratory.IOModulerDeviceDescriptionCollection != null)
                {
                    foreach (var moduleIo in IOModuleReposiratory.IOModulerDeviceDescriptionCollection)
                    {
                        AppLanguage.LocalisedResourceList = AppLanguage.GetLanguageStringForModule(moduleIo.General.OrderingCode, "");

                        moduleIo.General.Description.text = GetLocalisedString(moduleIo.General.Description);
                        moduleIo.General.Group.text = GetLocalisedString(moduleIo.General.Group);

                        UpdateTabSettingsLanguage(moduleIo.General.TabSettings);
                        UpdateSpecificationsLanguage(moduleIo.Specifications);
                        // The channel routine takes an array, so the module's channel collection
                        // is converted here.
                        UpdateProcessDataChannelLanguage(moduleIo.ProcessDataChannels.ToArray());
                        UpdateParametersLanguage(moduleIo.Parameters);
                        UpdateErrorCodesLanguage(moduleIo.ErrorCodes);
                        
                    }
                    
                }
            }
            catch (Exception)
            {
                throw;
            }
            
        }

        /// <summary>
        /// Updates the tab settings language.
        /// </summary>
        /// <param name="tabSettings">The tab settings.</param>
        private static void UpdateTabSettingsLanguage(List<TabSetting> tabSettings)
        {
            try
            {
                // A null list is skipped; each Update routine that receives a collection checks it
                // for null the same way.
                if (tabSettings != null)
                {
                    foreach (var tabSetting in tabSettings)
                    {
                        // The identifier is passed directly, so the string overload applies and
                        // the tab name keeps its text when there is no match.
                        tabSetting.TabName.text = GetLocalisedString(tabSetting.TabName.identifier) ?? tabSetting.TabName.text;
                    }
                }

            }
            catch (Exception)
            {
                throw;
            }
        }

		/// <summary>
		/// Updates the specifications language.
		/// </summary>
		/// <param name="specifications">The specifications.</param>
		private static void UpdateSpecificationsLanguage(Specification[] specifications)
        {
            try
            {
                if (specifications != null)
                {
                    foreach (var specification in specifications)
                    {
                        // Both the title and the value of each specification are looked up. An
                        // untranslated one keeps its text, because the LocalizedString overload
                        // falls back to it.
                        specification.Title.text = GetLocalisedString(specification.Title);
                        specification.Value.text = GetLocalisedString(specification.Value);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

		/// <summary>
		/// Updates the process data channels language.
		/// </summary>
		/// <param name="processDataChannels">The process data channels.</param>
		private static void UpdateProcessDataChannelLanguage(Channel[] processDataChannels)
        {
            try
            {
                if (processDataChannels != null)
                {
                    foreach (var channel in processDataChannels)
                    {
                        channel.Name.text = GetLocalisedString(channel.Name);
                        channel.Group.text = GetLocalisedString(channel.Group);

                        if (channel.ChannelBits != null)
                        {
                            foreach (var channelBits in channel.ChannelBits)
                            {
                                // Bits with a null or empty identifier are skipped and keep their
                                // text. The other bits go through the string overload.
                                if (!string.IsNullOrEmpty(channelBits.identifier))
                                    channelBits.text = GetLocalisedString(channelBits.identifier);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

		/// <summary>
		/// Updates the parameters language.
		/// </summary>
		/// <param name="parameters">The parameters.</param>
		private static void UpdateParametersLanguage(List<Parameter> parameters)
        {
            try
            {
                if (parameters != null)
                {
                    foreach (var param in parameters)
                    {
                        param.Name.text = GetLocalisedString(param.Name);
                        param.Group.text = GetLocalisedString(param.Group);
                        param.Description.text = GetLocalisedString(param.Description);

                        // Only options of a MultiChoice edit method are translated. The comparison
                        // is ordinal and case-sensitive, so a type spelled "multichoice" keeps its
                        // options' text.
                        if(param.EditMethod.Type == "MultiChoice")
                        {
                            foreach (var option in param.EditMethod.Options)
                            {
                                if(!string.IsNullOrEmpty(option.identifier))
                                    option.text = GetLocalisedString(option.identifier);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

		/// <summary>
		/// Updates the diagnostic parameters language.
		/// </summary>
		/// <param name="diagnosticParameters">The diagnostic parameters.</param>
		private static void UpdateDiagnosticParametersLanguage(DiagnosticParameter[] diagnosticParameters)
        {
            try
            {
                if (diagnosticParameters != null)
                {
                    foreach (var diagnosticParameter in diagnosticParameters)
                    {
                        // The name, group and description of each diagnostic parameter are looked
                        // up, then the name and description of each of its DiagBits when that
                        // array is present.
                        diagnosticParameter.Name.text = GetLocalisedString(diagnosticParameter.Name);
                        diagnosticParameter.Group.text = GetLocalisedString(diagnosticParameter.Group);
                        diagnosticParameter.Description.text = GetLocalisedString(diagnosticParameter.Description);
                        if (diagnosticParameter.DiagBits != null)
                        {
                            foreach (var diagBit in diagnosticParameter.DiagBits)
                            {
                                diagBit.Name.text = GetLocalisedString(diagBit.Name);
                                diagBit.Description.text = GetLocalisedString(diagBit.Description);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

		/// <summary>
		/// Updates the error codes language.
		/// </summary>
		/// <param name="errorCodes">The error codes.</param>
		private static void UpdateErrorCodesLanguage(ErrorCode[] errorCodes)
        {
            try
            {
                if (errorCodes != null)
                {
                    foreach (var errorCode in errorCodes)
                    {
                        // Each error code has a single Text entry to translate.
                        errorCode.Text.text = GetLocalisedString(errorCode.Text);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

		/// <summary>
		/// Gets the localised string.
		/// </summary>
		/// <param name="lString">The l string.</param>
		/// <returns></returns>
		private static string GetLocalisedString(DataControl.Models.LocalizedString lString)
        {
            try
            {
                // A null or empty identifier marks a string that is not looked up, so its current
                // text is returned as is.
                if (!string.IsNullOrEmpty(lString.identifier))
                {
                    // SingleOrDefault throws InvalidOperationException if two entries share this
                    // identifier, and ArgumentNullException if the list itself is null. When
                    // nothing matches it returns null, and the ?. turns that into a null text. For
                    // example, identifier "CH1" with a list entry of text "Kanal 1" returns "Kanal
                    // 1". No entry, or an entry with empty text, returns lString.text, so the
                    // caller's assignment leaves the field unchanged.
                    var queryResult = IXRIFEN.MIO.DataControlLogic.Models.AppLanguage.LocalisedResourceList.SingleOrDefault(g => g.identifier == lString.identifier)?.text;
                    if(!string.IsNullOrEmpty(queryResult))
                        return queryResult; 
                    else
                        return lString.text;
                }
                else
                    return lString.text;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Gets the localised string.
        /// </summary>
        /// <param name="identifier">The identifier</param>
        /// <returns></returns>
        private static string GetLocalisedString(string identifier)
        {
            try
            { 
                // Unlike the overload taking a LocalizedString, this returns null when the
                // identifier is not in the list, so callers must keep their text themselves.
                // SingleOrDefault throws on duplicate identifiers here too.
                return IXRIFEN.MIO.DataControlLogic.Models.AppLanguage.LocalisedResourceList.SingleOrDefault(g => g.identifier == identifier)?.text;

            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
