using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;

namespace IXRIFEN.MIO.DataControlLogic
{
    /// <summary> 
    /// System settings model class
    /// </summary>
    [DataContractAttribute(Name = "SystemSettings", Namespace = "")]
    public class SystemSettings
    {
        /// <summary>
        /// File path of the settings file, set only by LoadSystemSettings; SaveSystemSettings
        /// writes to it, so saving before a load has run passes a null path.
        /// </summary>
        static string path;

        /// <summary>
        /// Gets or sets system setting
        /// </summary>
        public static SystemSettings SystemSetting { get; set; }

        /// <summary>
        /// Gets or sets field buses
        /// </summary>
        [DataMember(Name = "FieldBuses", Order = 1)]
        public FieldBus[] FieldBuses { get; set; }

        /// <summary>
        /// Gets or sets product series
        /// </summary>
        [DataMember(Name = "ProductSeries", Order = 2)]
        public Series[] ProductSeries { get; set; }

        /// <summary>
        /// Gets or sets general rules
        /// </summary>
        public General General { get; set; }

        /// <summary>
        /// Gets or sets the file path of the last opened project
        /// </summary>
        [DataMember(Name = "LastProjectFilePath", Order = 3)]
        public string LastProjectFilePath { get; set; }

        /// <summary>
        /// Gets or sets current application language
        /// </summary>
        [DataMember(Name = "CurrentAppLanguage", Order = 4)]
        public string CurrentAppLanguage { get; set; }

        /// <summary>
        /// Gets or sets supported languages
        /// </summary>
        [DataMember(Name = "SupportedLanguages", Order = 6)]
        public Language[]SupportedLanguages { get; set; }

        #region Methods
        /// <summary>
        /// Reads SystemSettings.xml from the shared application data folder into the static
        /// SystemSetting instance, and records the path so later saves go back to the same file.
        /// </summary>
        public static void LoadSystemSettings()
        {
            try
            {
                path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "IXRIFEN", "IOConfigurator", "SystemSettings.xml");
                // Replaces SystemSetting as a whole, so references taken from an earlier instance
                // no longer follow later changes.
                SystemSetting = Model.SerializeExtensions.DeSerialize<SystemSettings>(path);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns the supported language whose LanguageName equals CurrentAppLanguage, or null
        /// when none matches; the match is exact and case-sensitive.
        /// </summary>
        public static Language GetAppLanguage()
        {
            return SystemSetting.SupportedLanguages.Where(x => x.LanguageName == SystemSetting.CurrentAppLanguage).FirstOrDefault();
        }

        /// <summary>
        /// Stores the language's name as the current language and writes the whole settings file at
        /// once.
        /// </summary>
        public static void SetAppLanguage(Language language)
        {
            SystemSetting.CurrentAppLanguage = language.LanguageName.ToString();
            SaveSystemSettings();
        }

        /// <summary>
        /// Sets DisplayLanguageName for every supported language from the localised texts whose
        /// identifier equals the language name.
        /// </summary>
        public static void UpdateSupportedLanguageName(Language selectedLanguage, IXRIFEN.MIO.DataControlLogic.Models.LocalisedString[] filteredResourceList)
        {
            try
            {
                foreach (var language in SystemSetting.SupportedLanguages)
                {
                    if (filteredResourceList != null)
                    {
                        foreach (var localized in filteredResourceList)
                        {
                            // While the selected language is not English, the localised text is
                            // shown; under English, or when the list is null, the plain
                            // LanguageName is shown.
                            if (selectedLanguage.LanguageName != "English" && language.LanguageName.Equals(localized.identifier))
                            {
                                language.DisplayLanguageName = localized.text;
                            }
                            else if (language.LanguageName.Equals(localized.identifier))
                            {
                                language.DisplayLanguageName = language.LanguageName;
                            }
                        }
                    }
                    else
                    {
                        language.DisplayLanguageName = language.LanguageName;
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public static void SaveSystemSettings()
        {
            try
            {
                Model.SerializeExtensions.Serialize(SystemSetting, path);
            }
            catch (Exception)
            {
                throw;
            }
        }
        #endregion
    }

    /// <summary>
    /// FieldBus model class
    /// </summary>
    [DataContractAttribute(Name = "FieldBus", Namespace = "")]
    public class FieldBus
    {
        /// <summary>
        /// Gets or sets id of the field bus
        /// </summary>
        [DataMember(Name = "Id", Order = 1)]
        public int Id { get; set; }

        /// <summary>
        /// Gets or sets name of the field bus
        /// </summary>
        [DataMember(Name = "Name", Order = 2)]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets maximum header limit
        /// </summary>
        [DataMember(Name = "MaximumHeaderLimit", Order = 3)]
        public int MaximumHeaderLimit { get; set; }
    }

    /// <summary>
    /// Series model class
    /// </summary>
    [DataContractAttribute(Name = "Series", Namespace = "")]
    public class Series
    {
        /// <summary>
        /// Gets or sets id of the series
        /// </summary>
        [DataMember(Name = "Id", Order = 1)]
        public int Id { get; set; }

        /// <summary>
        /// Gets or sets name of the series
        /// </summary>
        [DataMember(Name = "Name", Order = 2)]
        public string Name { get; set; }
    }

    [DataContractAttribute(Name = "General", Namespace = "")]
    public class General
    {
        public int BaudRate { get; set; }
        public int CommunicationTimeout { get; set; }
    }

    /// <summary>
    /// Language model class
    /// </summary>
    [DataContractAttribute(Name = "Language", Namespace = "")]
    public class Language
    {
        [DataMember(Name = "LanguageCode", Order = 1)]
        public string LanguageCode { get; set; }
        [DataMember(Name = "LanguageName", Order = 2)]
        public string LanguageName { get; set; }
        /// <summary>
        /// Not a data member, so it is never read from or written to the settings file and starts
        /// empty after each load.
        /// </summary>
        public string DisplayLanguageName { get; set; } = string.Empty;
    }
}
