/*
 * Wraps one SingleLanguageCacheLocalizationDatabase, opened and initialized in the constructor, to
 * turn numeric ID strings into text. Lookups without a language go to the in-memory default
 * language, and lookups with one read that language's file. TryChangeLanguage switches the
 * database's default language and raises LanguageChanged. After Dispose, every method returns its
 * fallback.
 */
using System;
using Carbon.Localization;
namespace Carbon.Localization.Core {
    public sealed class LocalizationService {
        private const string kUnlocalizedMark = "*";
        public bool GetLocId;
        private SingleLanguageCacheLocalizationDatabase mLocalizationDatabase;

        public bool MarkUnlocalizedStrings;

        /// <summary>
        /// Opens the CSV database in csvPath, the folder named by UserSettingConstants.kCSVPathKey.
        /// </summary>
        public LocalizationService(string csvPath) {
            mLocalizationDatabase = new SingleLanguageCacheLocalizationDatabase(csvPath);
            mLocalizationDatabase.Initialize();
        }

        public event Action<string> LanguageChanged;

        private void OnLanguageChanged(string newLanguage) {
            if (LanguageChanged != null)
                LanguageChanged(newLanguage);
        }

        /// <summary>
        /// numMatches is set first because an out parameter must be assigned even when the database
        /// is gone; the search runs over the active language.
        /// </summary>
        public string ConstructStringOfMatchingKeys(string value, out int numMatches) {
            numMatches = 0;
            return (mLocalizationDatabase == null) ? null : mLocalizationDatabase.ConstructStringOfMatchingKeys(mLocalizationDatabase.DefaultLanguage, value, out numMatches);
        }

        /// <summary>
        /// A given language is read from its file; otherwise the loaded language is used. A
        /// non-numeric locID makes Convert.ToInt64 throw, and a negative one wraps to a large ulong.
        /// </summary>
        public string Localize(string locID, string language = null) {
            if (mLocalizationDatabase != null) {
                string entry;
                ulong id = (ulong) Convert.ToInt64(locID);
                bool found = language == null ? mLocalizationDatabase.TryFindEntry(id, out entry) : mLocalizationDatabase.TryFindEntry(language, id, out entry);
                // Example: locID 42 with no entry returns *42* when MarkUnlocalizedStrings is set,
                // and 42 otherwise; the same fallback applies after Dispose.
                return !found ? ((!MarkUnlocalizedStrings) ? locID : kUnlocalizedMark + locID + kUnlocalizedMark) : entry;
            }
            return !MarkUnlocalizedStrings ? locID : kUnlocalizedMark + locID + kUnlocalizedMark;
        }

        /// <summary>
        /// Always searches the loaded language. While the database is open, a non-numeric locID
        /// throws as in Localize. A miss gives an empty string rather than the ID unless
        /// MarkUnlocalizedStrings is set.
        /// </summary>
        public bool TryLocalize(string locID, out string localizedString) {
            string entry = null;
            bool flag = mLocalizationDatabase != null && mLocalizationDatabase.TryFindEntry((ulong) Convert.ToInt64(locID), out entry);
            localizedString = !flag ? ((!MarkUnlocalizedStrings) ? string.Empty : kUnlocalizedMark + locID + kUnlocalizedMark) : entry;
            return flag;
        }

        /// <summary>
        /// Checks the code against the language folders, loads that language into the database and
        /// raises LanguageChanged.
        /// </summary>
        public bool TryChangeLanguage(string languageCode) {
            // Returns false once no database or no loaded language remains.
            if (mLocalizationDatabase == null || mLocalizationDatabase.DefaultLanguage == null)
                return false;

            bool flag = false;
            string[] supportedLanguages = mLocalizationDatabase.SupportedLanguages;

            // The code must match a folder name exactly, by ordinal case-sensitive comparison, so
            // fr does not match FR.
            foreach (var language in supportedLanguages) {
                if (languageCode == language) {
                    flag = true;
                    break;
                }
            }
            if (flag) {
                // Choosing the current language leaves the database untouched but still raises
                // LanguageChanged.
                mLocalizationDatabase.DefaultLanguage = languageCode;
                OnLanguageChanged(languageCode);
            }

            return flag;
        }

        /// <summary>
        /// Later calls return at once, and every method then gives its no-database fallback.
        /// </summary>
        public void Dispose() {
            if (mLocalizationDatabase == null)
                return;

            mLocalizationDatabase.Shutdown();
            mLocalizationDatabase = null;
        }

        /// <summary>
        /// Lists the language folders on disk on each call.
        /// </summary>
        public string[] GetSupportedLanguages() {
            return (mLocalizationDatabase == null) ? (new string[0]) : mLocalizationDatabase.SupportedLanguages;
        }

        public string GetActiveLanguage() {
            return (mLocalizationDatabase == null) ? null : mLocalizationDatabase.DefaultLanguage;
        }
    }
}
