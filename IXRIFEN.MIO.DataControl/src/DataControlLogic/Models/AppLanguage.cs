/*
 * Loads one language file into a static set of per-module string lists and looks up the strings
 * for a single module. ReadLanguageFile must run before GetLanguageStringForModule; until then the
 * repository is null and every lookup returns null. Each LocalisedList is keyed by its
 * orderingcode and fieldBus attributes and carries LocalisedString identifier/text pairs.
 */
using IXRIFEN.MIO.DataControlLogic;
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace IXRIFEN.MIO.DataControlLogic.Models
{
    /// <summary>
    /// Model class for Localised Resources
    /// </summary>
    [DataContractAttribute(Name = "AppLanguage", Namespace = "")]
    public class AppLanguage
    {
        /// <summary>
        /// Set by ReadLanguageFile, which replaces it on each call; null until the first read.
        /// </summary>
        public static LocalisedList[] LocalisedResourceRespository;
        public static LocalisedString[] LocalisedResourceList;

        /// <summary>
        /// Gets or sets localised
        /// </summary>
        [DataMember(Name = "LocalisedLists", Order = 1)]
        public LocalisedList[] LocalisedLists { get; set; }

        #region Method
        /// <summary>
        /// Path is the common application data folder plus IXRIFEN\IOConfigurator and the language
        /// name with a .lang extension, e.g. "English.lang" for LanguageName "English"; any
        /// exception is rethrown unchanged.
        /// </summary>
        public static void ReadLanguageFile(Language langauge)
        {
            try
            {
                LocalisedResourceRespository = Model.SerializeExtensions.DeSerialize<AppLanguage>(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "IXRIFEN", "IOConfigurator", langauge.LanguageName.ToString() + ".lang")).LocalisedLists;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// An empty fieldBus (the default) matches on ordering code alone and returns the first
        /// list found, whatever its fieldBus. Null is not the same as empty: it takes the second
        /// branch and matches only lists whose fieldBus is null. Returns null when nothing matches.
        /// </summary>
        public static LocalisedString[] GetLanguageStringForModule(string orderingcode, string fieldBus = "")
        {
            try
            {
                if (fieldBus == string.Empty)
                {
                    return LocalisedResourceRespository?.Where(x => x.orderingcode == orderingcode).Select(y => y.LocalisedStrings).FirstOrDefault();
                }
                else
                {
                    return LocalisedResourceRespository?.Where(x => x.orderingcode == orderingcode && x.fieldBus == fieldBus).Select(y => y.LocalisedStrings).FirstOrDefault();
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        #endregion
    }

    /// <summary>
    /// Model class for Localised Resources List
    /// </summary>
    [DataContractAttribute(Name = "LocalisedList", Namespace = "")]
    public class LocalisedList
    {
        #region Properties

        /// <summary>
        /// Compared by the lookup with ordinal, case-sensitive string equality.
        /// </summary>
        [DataMember]
        [XmlAttribute]
        public string orderingcode { get; set; }

        [DataMember]
        [XmlAttribute]
        public string fieldBus { get; set; }

        /// <summary>
        /// Gets or sets localised strings
        /// </summary>
        [DataMember(Name = "LocalisedStrings", Order = 1)]
        public LocalisedString[] LocalisedStrings { get; set; }

        #endregion
    }

    /// <summary>
    /// Model class for Localised Resources Strings
    /// </summary>
    [DataContractAttribute(Name = "LocalisedString", Namespace = "")]
    public class LocalisedString
    {
        #region Properties

        [DataMember]
        [XmlAttribute]
        public string identifier { get; set; }

        [DataMember]
        [XmlAttribute]
        public string text { get; set; }

        #endregion
    }
}
