/*
 * Keeps one language's entries and metadata in memory and reads or rewrites CSV files under a root
 * folder for everything else. Each language has a file <root>/<code>.csv of ID and quoted-text
 * rows, and a folder <root>/<code> holding a pipe-separated metadata.csv; the folder names form
 * SupportedLanguages. Initialize must run before any cache-based call, since it picks the default
 * language and fills mEntries and mMetadata. Edits to the default language change the cache and
 * then rewrite both of its files. Edits to other languages load, change and rewrite only that
 * language's file. Each change is reported through LogHistory as a HistoryConstants line.
 */
using Carbon.Localization;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;

namespace Carbon.Localization.Core {
    public class SingleLanguageCacheLocalizationDatabase : ILocalizationModifier {
        public const string kMetadataFile = "metadata";
        /// <summary>
        /// Row layout: the ID, a comma, then the escaped text in double quotes; WriteLanguageCSV
        /// fills it.
        /// </summary>
        private const string kLanguageCSVRowFormat = "{0},\"{1}\"";
        private const char kMetadataSeparator = '|';
        /// <summary>
        /// Stand for '|' and line breaks inside a metadata field, which would split its line.
        /// </summary>
        private const string kMetadataSeparatorEscapeCode = "\u0001P\u0001";
        private const string kCarriageReturnEscapeCode = "\u0001CR\u0001";
        private const string kLineFeedEscapeCode = "\u0001LF\u0001";
        /// <summary>
        /// NormalizeTags splits on this and also ends its output with it.
        /// </summary>
        private const char kTagSeparator = ',';
        private static readonly Dictionary<int, string> kMetadataColumnIndices;
        private string mDefaultLanguage;
        private string mRootPath;
        /// <summary>
        /// Default language's entries, ID to text. Null before Initialize and after Shutdown, so
        /// the cache-based members need Initialize first.
        /// </summary>
        private Dictionary<ulong, string> mEntries;
        /// <summary>
        /// Read only from the default language's folder, yet GetLanguageTable and
        /// ConstructStringOfMatchingKeys apply it to whichever language they handle.
        /// </summary>
        private Dictionary<ulong, LocalizationMetadata> mMetadata;

        /// <summary>
        /// rootPath is the CSV folder, the setting named by UserSettingConstants.kCSVPathKey.
        /// </summary>
        public SingleLanguageCacheLocalizationDatabase(string rootPath) {
            mRootPath = rootPath;
        }

        public bool AllowModifications => true;

        public string DefaultLanguage {
            get { return mDefaultLanguage;}
            // Setting the current value returns early, with no reload and no
            // DefaultLanguageChanged. Any other value reloads both files from disk before the
            // event fires.
            set {
                if (mDefaultLanguage == value)
                    return;

                mDefaultLanguage = value;
                LoadDefaultLanguage();
                if (DefaultLanguageChanged != null)
                    DefaultLanguageChanged(mDefaultLanguage);
            }
        }

        public string[] SupportedLanguages {
            get {
                // Reads the disk on each get and returns full paths, which the loop trims to
                // folder names; for example, a folder FR under the root gives FR.
                string[] directories = Directory.GetDirectories(mRootPath, "*.*");
                for (int index = 0; index < directories.Length; ++index)
                    directories[index] = Path.GetFileName(directories[index]);

                return directories;
            }
        }

        public event Action<string> DefaultLanguageChanged;
        public event Action<string> HistoryLogged;
        public event Action<string, string[]> SupportedLanguagesChanged;
        public event Action AllowModificationsChanged;

        public void Initialize() {
            // Falls back to EN when the root folder is missing or has no subfolders; otherwise
            // takes the first folder that GetDirectories returns.
            mDefaultLanguage = !Directory.Exists(mRootPath) ? "EN" : ((Directory.GetDirectories(mRootPath).Length <= 0) ? "EN" : Path.GetFileName(Directory.GetDirectories(mRootPath)[0]));
            LoadDefaultLanguage();
        }

        /// <summary>
        /// Loads the default language's entries and metadata into memory.
        /// </summary>
        private void LoadDefaultLanguage() {
            // Entries come from <root>/<code>.csv, while metadata comes from metadata.csv inside
            // the <root>/<code> folder.
            mEntries = GetLanguage(mDefaultLanguage);
            mMetadata = new Dictionary<ulong, LocalizationMetadata>();
            Dictionary<ulong, LocalizationMetadata> metadata = ReadMetadataCSV(Path.Combine(Path.Combine(mRootPath, mDefaultLanguage), kMetadataFile + ".csv"));
            // Each metadata item gets its text when the ID has an entry. Items without an entry
            // are still kept, and entries without metadata get none.
            foreach (KeyValuePair<ulong, LocalizationMetadata> keyValuePair in metadata) {
                if (mEntries.TryGetValue(keyValuePair.Key, out string str))
                    keyValuePair.Value.DefaultLanguageTranslation = str;

                mMetadata.Add(keyValuePair.Key, keyValuePair.Value);
            }
        }

        /// <summary>
        /// Events keep their handlers; Initialize must run again before the cache is used.
        /// </summary>
        public void Shutdown() {
            mDefaultLanguage = null;
            mEntries = null;
            mMetadata = null;
        }

        /// <summary>
        /// Handlers see the line first; the Debug output only appears in builds with DEBUG defined.
        /// </summary>
        private void LogHistory(string s) {
            if (HistoryLogged != null)
                HistoryLogged(s);

            Debug.WriteLine(s);
        }

        /// <summary>
        /// Each line is ID|Category|Speaker|Notes with an optional |Tags, and a missing file gives
        /// an empty dictionary. A non-numeric or empty ID, fewer than four fields or a repeated ID
        /// throws from ulong.Parse, the array index or Dictionary.Add.
        /// </summary>
        public static Dictionary<ulong, LocalizationMetadata> ReadMetadataCSV(string path) {
            Dictionary<ulong, LocalizationMetadata> dictionary = new Dictionary<ulong, LocalizationMetadata>();
            if (File.Exists(path)) {
                using (StreamReader streamReader = File.OpenText(path)) {
                    string line;
                    while ((line = streamReader.ReadLine()) != null) {
                        string[] strArray = line.Split(kMetadataSeparator);
                        // Unescaping runs after Split, so an escaped pipe inside a field comes
                        // back without splitting the line into extra fields.
                        for (int index = 0; index < strArray.Length; ++index)
                            strArray[index] = strArray[index].Replace(kMetadataSeparatorEscapeCode, kMetadataSeparator.ToString()).Replace(kCarriageReturnEscapeCode, "\r").Replace(kLineFeedEscapeCode, "\n");
                        ulong key = ulong.Parse(strArray[0]);
                        LocalizationMetadata localizationMetadata = new LocalizationMetadata {
                            ID = key,
                            Category = strArray[1],
                            Speaker = strArray[2],
                            Notes = strArray[3],
                        };

                        // A four-field line leaves Tags null.
                        if (strArray.Length > 4)
                            localizationMetadata.Tags = strArray[4];

                        dictionary.Add(key, localizationMetadata);
                    }
                }
            }
            return dictionary;
        }

        /// <summary>
        /// Overwrites the file and always writes five fields. A null field escapes to null and
        /// joins as an empty string, so a null Tags reads back as an empty string.
        /// </summary>
        public static void WriteMetadataCSV(Dictionary<ulong, LocalizationMetadata> metadata, string path) {
            using (StreamWriter streamWriter = File.CreateText(path)) {
                foreach (KeyValuePair<ulong, LocalizationMetadata> keyValuePair in metadata) {
                    LocalizationMetadata localizationMetadata = keyValuePair.Value;
                    streamWriter.WriteLine(localizationMetadata.ID.ToString() + kMetadataSeparator + EscapeMetadataField(localizationMetadata.Category) + kMetadataSeparator + EscapeMetadataField(localizationMetadata.Speaker) + kMetadataSeparator + EscapeMetadataField(localizationMetadata.Notes) + kMetadataSeparator + EscapeMetadataField(localizationMetadata.Tags));
                }
            }
        }

        /// <summary>
        /// Null stays null; otherwise pipe, CR and LF are replaced, in that order, by the escape
        /// codes that ReadMetadataCSV turns back.
        /// </summary>
        private static string EscapeMetadataField(string field) {
            if (field == null)
                return null;
            return field.Replace(kMetadataSeparator.ToString(), kMetadataSeparatorEscapeCode).Replace("\r", kCarriageReturnEscapeCode).Replace("\n", kLineFeedEscapeCode);
        }

        /// <summary>
        /// Cells are taken in pairs: an ID at each even index and its text in the next cell. A
        /// missing file gives an empty dictionary, and a repeated ID keeps its last text, unlike
        /// the metadata reader.
        /// </summary>
        public static Dictionary<ulong, string> ReadLanguageCSV(string path) {
            Dictionary<ulong, string> entries = new Dictionary<ulong, string>();
            if (File.Exists(path)) {
                using (TextReader textReader = File.OpenText(path)) {
                    string[] cells = CSVUtility.ReadAllColumns(textReader);
                    for (int index = 0; index < cells.Length; index += 2) {
                        ulong key = ulong.Parse(cells[index]);
                        // The literal four characters \r\n become a CRLF, then
                        // CSVUtility.kDoubleQuotesEscapeCode becomes a double quote.
                        entries[key] = new Regex(CSVUtility.kDoubleQuotesEscapeCode).Replace(new Regex(@"\\r\\n").Replace(cells[index + 1], "\r\n"), "\"");
                    }
                }
            }
            return entries;
        }

        public static void WriteLanguageCSV(Dictionary<ulong, string> entries, string path) {
            using (StreamWriter streamWriter = File.CreateText(path)) {
                // Each CRLF pair becomes the literal text \r\n, which ReadLanguageCSV turns back,
                // and inner double quotes are doubled.
                foreach (ulong key in entries.Keys) {
                    // The escape runs over the text alone, which is written quoted so that it may
                    // hold commas.
                    string text = new Regex("\"").Replace(new Regex("\r\n").Replace(entries[key], @"\r\n"), "\"\"");
                    // Example: ID 42 with the text Say "hi" is written as the row 42,"Say ""hi""".
                    streamWriter.WriteLine(string.Format(kLanguageCSVRowFormat, key, text));
                }
            }
        }
        /// <summary>
        /// Metadata comes from the default language only; an ID without metadata gets empty
        /// metadata cells.
        /// </summary>
        public DataTable GetLanguageTable(string language) {

            // Reads the language's file from disk rather than from the cache; columns follow the
            // order of DataTableConstants.kMetadataColumns.
            Dictionary<ulong, string> language1 = GetLanguage(language);
            DataTable dataTable = new DataTable(language + " Language");
            dataTable.Columns.Add(DataTableConstants.COLUMN_ID, typeof(ulong));
            dataTable.Columns.Add(DataTableConstants.COLUMN_CONTENT, typeof(string));
            dataTable.Columns.Add(DataTableConstants.COLUMN_CATEGORY, typeof(string));
            dataTable.Columns.Add(DataTableConstants.COLUMN_SPEAKER, typeof(string));
            dataTable.Columns.Add(DataTableConstants.COLUMN_NOTES, typeof(string));
            dataTable.Columns.Add(DataTableConstants.COLUMN_TAGS, typeof(string));
            foreach (KeyValuePair<ulong, string> keyValuePair in language1) {
                ulong key = keyValuePair.Key;
                string str = keyValuePair.Value;
                if (!mMetadata.TryGetValue(key, out LocalizationMetadata localizationMetadata))
                    localizationMetadata = new LocalizationMetadata();
                dataTable.Rows.Add(key, str, localizationMetadata.Category, localizationMetadata.Speaker, localizationMetadata.Notes, localizationMetadata.Tags);
            }
            return dataTable;
        }

        /// <summary>
        /// No caching: each call reads &lt;root&gt;/&lt;code&gt;.csv afresh and gives an empty
        /// dictionary when the file is missing.
        /// </summary>
        private Dictionary<ulong, string> GetLanguage(string languageCode) {
            return ReadLanguageCSV(Path.Combine(mRootPath, languageCode + ".csv"));
        }

        /// <summary>
        /// Rewrites both default-language files from the cache. The entry write comes first because
        /// it creates the folder that the metadata file goes into.
        /// </summary>
        private void WriteLanguage() {
            WriteLanguage(mEntries, mDefaultLanguage);
            string path = Path.Combine(Path.Combine(mRootPath, mDefaultLanguage), kMetadataFile + ".csv");
            WriteMetadataCSV(mMetadata, path);
        }

        /// <summary>
        /// Creates the language's folder first, so a new database can be written.
        /// </summary>
        private void WriteLanguage(Dictionary<ulong, string> entries, string languageCode) {
            Directory.CreateDirectory(Path.Combine(mRootPath, languageCode));
            WriteLanguageCSV(entries, Path.Combine(mRootPath, languageCode + ".csv"));
        }
        /// <summary>
        /// Draws random IDs until one is unused and not 0, which means no ID.
        /// </summary>
        private ulong DoInsertEntry(Dictionary<ulong, string> entries, string entry) {
            ulong key;
            for (key = RandomIDGenerator.Generate(); entries.ContainsKey(key) || key == 0uL; key = RandomIDGenerator.Generate()) { }
            // Only the dictionary changes here; each caller writes the file afterwards.
            entries[key] = entry;
            LogHistory(HistoryConstants.kInsert.FormatWith(DateTime.Now, key, entry));
            return key;
        }

        /// <summary>
        /// If the language file exists, nothing is done or logged. Otherwise the new file copies
        /// the default language's entries from disk, without metadata, and the folder created for
        /// it makes the code appear in SupportedLanguages.
        /// </summary>
        public void AddLanguage(string languageCode) {
            string str = Path.Combine(mRootPath, languageCode + ".csv");
            if (File.Exists(str))
                return;

            Dictionary<ulong, string> entries = GetLanguage(mDefaultLanguage);
            WriteLanguage(entries, languageCode);
            LogHistory(HistoryConstants.kAddLanguage.FormatWith(DateTime.Now, languageCode));
        }

        /// <summary>
        /// Reads the language from disk, overwrites destinationFile in the same row format and
        /// hands the entries back through the out parameter.
        /// </summary>
        public void Export(string language, string destinationFile, out Dictionary<ulong, string> entries) {
            entries = GetLanguage(language);
            WriteLanguageCSV(entries, destinationFile);
            LogHistory(HistoryConstants.kExport.FormatWith(DateTime.Now, language, destinationFile));
        }

        /// <summary>
        /// Each update goes through UpdateEntry, so N updates mean N full file rewrites and N
        /// update lines before the single import line.
        /// </summary>
        public void Import(string language, string sourceFile, Dictionary<ulong, string> updates) {
            foreach (KeyValuePair<ulong, string> update in updates)
                UpdateEntry(language, update.Key, update.Value);
            LogHistory(HistoryConstants.kImport.FormatWith(DateTime.Now, sourceFile, language));
        }

        public ulong InsertEntry(string entry) {
            ulong key = DoInsertEntry(mEntries, entry);
            WriteLanguage();
            return key;
        }

        /// <summary>
        /// For another language, the new ID is checked for clashes only against that language's
        /// file.
        /// </summary>
        public ulong InsertEntry(string language, string entry) {
            if (language == mDefaultLanguage)
                return InsertEntry(entry);

            Dictionary<ulong, string> entries = GetLanguage(language);
            ulong key = DoInsertEntry(entries, entry);
            WriteLanguage(entries, language);
            return key;
        }

        /// <summary>
        /// An unknown ID does nothing; metadata for the ID is kept.
        /// </summary>
        public void RemoveEntry(ulong id) {
            // The text is fetched before Remove so that the history line can show what was
            // removed.
            mEntries.TryGetValue(id, out string str);
            if (!mEntries.Remove(id))
                return;
            WriteLanguage();
            LogHistory(string.Format(HistoryConstants.kRemove, DateTime.Now, id, str));
        }

        /// <summary>
        /// Reads, edits and rewrites the whole file; an unknown ID throws before anything is
        /// written. The default language goes to RemoveEntry(id).
        /// </summary>
        public void RemoveEntry(string language, ulong id) {
            if (language == mDefaultLanguage) {
                RemoveEntry(id);
                return;
            }
            Dictionary<ulong, string> language1 = GetLanguage(language);
            string str = language1[id];
            language1.Remove(id);
            WriteLanguage(language1, language);
            LogHistory(string.Format(HistoryConstants.kRemove, DateTime.Now, id, str));
        }

        /// <summary>
        /// Looks only in the cached default language.
        /// </summary>
        public bool TryFindEntry(ulong id, out string entry) {
            return mEntries.TryGetValue(id, out entry);
        }

        /// <summary>
        /// Reads the file on each call, even for the default language.
        /// </summary>
        public bool TryFindEntry(string language, ulong id, out string entry) {
            return GetLanguage(language).TryGetValue(id, out entry);
        }

        /// <summary>
        /// Compares whole texts exactly. Example: IDs 5 and 9 both hold OK, and only 5 has
        /// metadata, with Category UI. The result is numMatches 2 and a block of separator, ID: 5,
        /// Category: UI and Loc String: LocID:5, then just Loc String: LocID:9 for the second.
        /// </summary>
        public string ConstructStringOfMatchingKeys(string language, string value, out int numMatches) {
            string str = "";
            numMatches = 0;
            Dictionary<ulong, string> language1 = GetLanguage(language);
            foreach (KeyValuePair<ulong, string> keyValuePair in language1) {
                if (keyValuePair.Value == value) {
                    ++numMatches;
                    // Metadata is looked up in the default language's set, whatever language was
                    // searched.
                    if (mMetadata.TryGetValue(keyValuePair.Key, out LocalizationMetadata localizationMetadata)) {
                        str += "\r\n------\r\nID: ";
                        str += keyValuePair.Key;
                        str += "\r\n";
                        if (!string.IsNullOrEmpty(localizationMetadata.Category)) {
                            str += "Category: ";
                            str += localizationMetadata.Category;
                            str += "\r\n";
                        }
                        if (!string.IsNullOrEmpty(localizationMetadata.Speaker)) {
                            str += "Speaker: ";
                            str += localizationMetadata.Speaker;
                            str += "\r\n";
                        }
                        if (!string.IsNullOrEmpty(localizationMetadata.Notes)) {
                            str += " Notes: ";
                            str += localizationMetadata.Notes;
                            str += "\r\n";
                        }
                        if (!string.IsNullOrEmpty(localizationMetadata.Tags)) {
                            str += " Tags: ";
                            str += localizationMetadata.Tags;
                            str += "\r\n";
                        }
                    }
                    // ID 0 gets no Loc String line.
                    if (keyValuePair.Key != 0uL)
                        str += string.Format("Loc String: LocID:{0}\r\n", keyValuePair.Key);
                }
            }
            return str;
        }

        /// <summary>
        /// Adds the ID when missing; the history line holds the old text and the new.
        /// </summary>
        public void UpdateEntry(ulong id, string entry) {
            // old stays null for a new ID.
            mEntries.TryGetValue(id, out string old);
            mEntries[id] = entry;
            WriteLanguage();
            LogHistory(HistoryConstants.kUpdate.FormatWith(DateTime.Now, id, old, entry));
        }

        /// <summary>
        /// Other languages are loaded, changed and written back in full; their metadata is not
        /// touched.
        /// </summary>
        public void UpdateEntry(string language, ulong id, string entry) {
            if (language == mDefaultLanguage) {
                UpdateEntry(id, entry);
            }
            else {
                Dictionary<ulong, string> language1 = GetLanguage(language);
                language1.TryGetValue(id, out string old);
                language1[id] = entry;
                WriteLanguage(language1, language);
                LogHistory(HistoryConstants.kUpdate.FormatWith(DateTime.Now, id, old, entry));
            }
        }

        public bool TryGetMetadata(ulong id, out LocalizationMetadata metadata) {
            // Returns the cached instance itself, so changing it changes the cache without writing
            // anything.
            return mMetadata.TryGetValue(id, out metadata);
        }

        /// <summary>
        /// Reuses an existing instance and copies into it, so references from TryGetMetadata see
        /// the change. Tags are normalized after CopyFrom, replacing the copied value, and both
        /// default-language files are rewritten. The ID need not have an entry.
        /// </summary>
        public void RecordMetadata(LocalizationMetadata metadata) {
            if (!mMetadata.ContainsKey(metadata.ID))
                mMetadata.Add(metadata.ID, new LocalizationMetadata());
            LocalizationMetadata localizationMetadata = mMetadata[metadata.ID];
            localizationMetadata.CopyFrom(metadata);
            localizationMetadata.Tags = NormalizeTags(metadata.Tags);
            WriteLanguage();
            LogHistory(HistoryConstants.kEditMetadata.FormatWith(DateTime.Now, metadata.ID));
        }

        /// <summary>
        /// Splits on commas, trims, drops blank items, sorts with CurrentCultureIgnoreCase and
        /// rejoins with a comma after each item; duplicates are kept. Example: " b, A " gives
        /// "A,b,", and an all-blank string gives an empty string.
        /// </summary>
        private string NormalizeTags(string tags) {
            if (tags == null)
                return null;
            List<string> stringList = new List<string>();
            // Empty items are skipped, so "a,,b" becomes "a,b,".
            foreach (string str in tags.Split(kTagSeparator))
                if (str.Trim().Length > 0)
                    stringList.Add(str.Trim());
            stringList.Sort(StringComparer.CurrentCultureIgnoreCase);
            string str1 = "";
            foreach (string str2 in stringList) {
                str1 += str2;
                str1 += kTagSeparator;
            }
            return str1;
        }

        /// <summary>
        /// The master-entry members find, store and change nothing: the Try and Search calls return
        /// false with a zero ID or a null entry, and UpdateMasterEntry returns at once.
        /// </summary>
        public bool TryInsertMasterEntry(string content, out ulong id) {
            id = 0;
            return false;
        }

        public bool TrySelectMasterEntry(ulong id, out LynxMasterLocEntry entry) {
            entry = null;
            return false;
        }

        public void UpdateMasterEntry(LynxMasterLocEntry entry) {
        }

        public bool SearchMasterEntries(string searchContent, out ulong id) {
            id = 0uL;
            return false;
        }
    }
}
