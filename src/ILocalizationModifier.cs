/*
 * Contract for a store of localized text keyed by ulong ID, with per-ID metadata and a changeable
 * default language. Entry operations come in pairs: without a language they act on the default
 * language, and with one they act on the named language. Events report changes to the default
 * language, the language list and the modification permission, and each history line.
 */
using System.Data;
using System;
using System.Collections.Generic;

namespace Carbon.Localization.Core
{
    public interface ILocalizationModifier
    {
        event Action<string> DefaultLanguageChanged;

        event Action<string, string[]> SupportedLanguagesChanged;

        event Action AllowModificationsChanged;

        event Action<string> HistoryLogged;

        void Initialize();

        void Shutdown();

        ulong InsertEntry(string entry);

        ulong InsertEntry(string language, string entry);

        void UpdateEntry(ulong id, string entry);

        void UpdateEntry(string language, ulong id, string entry);

        void RemoveEntry(ulong id);

        void RemoveEntry(string language, ulong id);

        bool TryFindEntry(ulong id, out string entry);

        bool TryFindEntry(string language, ulong id, out string entry);

        /// <summary>
        /// In SingleLanguageCacheLocalizationDatabase, sourceFile only appears in the history line,
        /// and updates holds the text to apply.
        /// </summary>
        void Import(string language, string sourceFile, Dictionary<ulong, string> updates);

        void Export(string language, string destinationFile, out Dictionary<ulong, string> entries);

        void AddLanguage(string code);

        DataTable GetLanguageTable(string language);

        bool TryGetMetadata(ulong id, out LocalizationMetadata metadata);

        void RecordMetadata(LocalizationMetadata metadata);

        /// <summary>
        /// Master-entry calls report success through their bool result and hand IDs or entries back
        /// through out parameters.
        /// </summary>
        bool TryInsertMasterEntry(string content, out ulong id);
        
        bool TrySelectMasterEntry(ulong id, out LynxMasterLocEntry entry);

        void UpdateMasterEntry(LynxMasterLocEntry entry);
        
        bool SearchMasterEntries(string searchContent, out ulong id);

        bool AllowModifications { get; }

        string DefaultLanguage { get; set; }

        string[] SupportedLanguages { get; }
    }
}
