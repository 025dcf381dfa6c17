/*
 * Runs SingleLanguageCacheLocalizationDatabase against a real CSV folder that FolderTest makes
 * fresh for each test. Most tests edit entries, call Shutdown, then Open a second instance on the
 * same folder, so they pass only if the edits were written to disk and parsed back. Other tests
 * check derived data: metadata tag normalization, the language DataTable, the matching-key report
 * and the history lines raised through HistoryLogged.
 */
using System.Collections.Generic;
using System.Data;
using System.IO;
using Carbon.Localization.Core;
using Xunit;

namespace Carbon.Localization.Tests {
    public class DatabaseTests : FolderTest {
        /// <summary>
        /// Holds a comma, double quotes and a CRLF break, so it comes back unchanged only if the
        /// cell is written quoted and the reader keeps quotes and line breaks inside it.
        /// </summary>
        private const string kText = "Hello, \"world\"\r\nbye";

        [Fact]
        public void DefaultLanguageEditsSurviveAReopen() {
            // Nothing is written to the folder first, yet after the reopen the default language is
            // expected to be EN.
            SingleLanguageCacheLocalizationDatabase database = Open();
            ulong kept = database.InsertEntry(kText);
            ulong updated = database.InsertEntry("old");
            ulong removed = database.InsertEntry("gone");
            // The new text also carries a comma and quotes, so updates must quote cells the same
            // way inserts do.
            database.UpdateEntry(updated, "new, \"text\"");
            database.RemoveEntry(removed);
            // Shutdown comes before the reopen because the second instance sees only what the
            // first left in the folder.
            database.Shutdown();

            database = Open();
            Assert.Equal("EN", database.DefaultLanguage);
            Assert.True(database.TryFindEntry(kept, out string text));
            Assert.Equal(kText, text);
            Assert.True(database.TryFindEntry(updated, out text));
            Assert.Equal("new, \"text\"", text);
            Assert.False(database.TryFindEntry(removed, out text));
        }

        [Fact]
        public void OtherLanguageEditsByCodeSurviveAReopen() {
            // An empty EN file is written first, so the folder already has a language before FR
            // entries are added by code.
            WriteLanguage("EN", "");
            SingleLanguageCacheLocalizationDatabase database = Open();
            ulong kept = database.InsertEntry("FR", kText);
            ulong removed = database.InsertEntry("FR", "gone");
            // ID 7 was never inserted, and the reopen still expects an FR entry for it.
            database.UpdateEntry("FR", 7, "sept");
            database.RemoveEntry("FR", removed);
            database.Shutdown();

            database = Open();
            Assert.True(database.TryFindEntry("FR", kept, out string text));
            Assert.Equal(kText, text);
            Assert.True(database.TryFindEntry("FR", 7, out text));
            Assert.Equal("sept", text);
            Assert.False(database.TryFindEntry("FR", removed, out text));
        }

        [Fact]
        public void AddLanguageSeedsACopyOfTheDefaultText() {
            SingleLanguageCacheLocalizationDatabase database = Open();
            ulong id = database.InsertEntry(kText);
            // DE starts as a copy of the default language's entries, so the ID inserted in EN can
            // already be read in DE.
            database.AddLanguage("DE");

            Assert.True(database.TryFindEntry("DE", id, out string text));
            Assert.Equal(kText, text);
            Assert.Contains("DE", database.SupportedLanguages);
        }

        [Fact]
        public void ExportThenImport() {
            SingleLanguageCacheLocalizationDatabase database = Open();
            ulong id = database.InsertEntry(kText);
            string file = Path.Combine(mRoot, "export.csv");
            // Export writes the file and also returns its entries keyed by ID, and ReadLanguageCSV
            // parses that file back to the same text.
            database.Export("EN", file, out Dictionary<ulong, string> entries);

            Assert.Equal(kText, entries[id]);
            Assert.Equal(kText, SingleLanguageCacheLocalizationDatabase.ReadLanguageCSV(file)[id]);
            // Import takes its text from the dictionary; EveryEditLogsHistory passes a path that
            // is never created.
            database.Import("FR", file, new Dictionary<ulong, string> { { id, "Bonjour, \"monde\"" } });
            Assert.True(database.TryFindEntry("FR", id, out string text));
            Assert.Equal("Bonjour, \"monde\"", text);
        }

        [Fact]
        public void MetadataSurvivesAReopenWithTagsNormalized() {
            SingleLanguageCacheLocalizationDatabase database = Open();
            ulong id = database.InsertEntry("text");
            // Tags " b,A" is expected back as "A,b,": the space is dropped, the tags are sorted
            // with A first and each ends with a comma. The pipe in Category and the CRLF in Notes
            // must survive the reopen unchanged.
            database.RecordMetadata(new LocalizationMetadata { ID = id, Category = "UI|menu", Speaker = "Ann", Notes = "short\r\nnote", Tags = " b,A" });
            database.Shutdown();

            database = Open();
            Assert.True(database.TryGetMetadata(id, out LocalizationMetadata metadata));
            Assert.Equal(("UI|menu", "Ann", "short\r\nnote", "A,b,"), (metadata.Category, metadata.Speaker, metadata.Notes, metadata.Tags));
            // DefaultLanguageTranslation is filled from the EN text of the same ID, not from
            // anything in the recorded metadata.
            Assert.Equal("text", metadata.DefaultLanguageTranslation);
        }

        [Fact]
        public void ConstructStringOfMatchingKeysListsEachMatch() {
            SingleLanguageCacheLocalizationDatabase database = Open();
            ulong first = database.InsertEntry("Yes");
            // This ID lies above 32 bits and gets its text through UpdateEntry, with no insert
            // before it.
            ulong second = 1uL << 32;
            database.UpdateEntry(second, "Yes");
            database.InsertEntry("No");
            database.RecordMetadata(new LocalizationMetadata { ID = first, Category = "UI" });

            // Worked case: "Yes" is stored under two IDs and "No" under one, so numMatches is 2.
            // Only first has metadata, so only its block carries the "ID: … Category: UI" lines,
            // while both IDs get a "Loc String: LocID:" line.
            string keys = database.ConstructStringOfMatchingKeys("EN", "Yes", out int numMatches);
            Assert.Equal(2, numMatches);
            Assert.Contains("ID: " + first + "\r\nCategory: UI\r\n", keys);
            Assert.Contains("Loc String: LocID:" + first + "\r\n", keys);
            Assert.Contains("Loc String: LocID:" + second + "\r\n", keys);
        }

        [Fact]
        public void LanguageTableHasMetadataCellsEmptyWhereThereIsNone() {
            SingleLanguageCacheLocalizationDatabase database = Open();
            ulong described = database.InsertEntry("one");
            ulong bare = database.InsertEntry("two");
            database.RecordMetadata(new LocalizationMetadata { ID = described, Category = "UI", Speaker = "Ann", Notes = "short", Tags = "x" });

            DataTable table = database.GetLanguageTable("EN");
            DataRow row = table.Select("Id = " + described)[0];
            // The columns run Id, Content, Category, Speaker, Notes, Tags, and the Tags value "x"
            // is stored normalized as "x,".
            Assert.Equal(new object[] { described, "one", "UI", "Ann", "short", "x," }, row.ItemArray);
            row = table.Select("Id = " + bare)[0];
            Assert.Equal("two", row["Content"]);
            // An entry with no metadata gets DBNull in all four metadata cells, not empty strings.
            Assert.True(row.IsNull("Category") && row.IsNull("Speaker") && row.IsNull("Notes") && row.IsNull("Tags"));
        }

        [Fact]
        public void EveryEditLogsHistory() {
            SingleLanguageCacheLocalizationDatabase database = Open();
            List<string> history = new List<string>();
            database.HistoryLogged += history.Add;
            ulong id = database.InsertEntry("old");
            database.UpdateEntry(id, "new");
            database.UpdateEntry("FR", id, "neuf");
            database.RemoveEntry(id);
            database.Import("FR", "in.csv", new Dictionary<ulong, string> { { id, "encore" } });
            database.Export("FR", Path.Combine(mRoot, "out.csv"), out _);
            database.AddLanguage("DE");
            database.RecordMetadata(new LocalizationMetadata { ID = id });
            database.AddLanguage("EN");

            // Ten calls give nine lines. Import is expected to log an UPDATE for its entry before
            // its IMPORT line, and adding EN, which already exists, logs nothing. Only the text up
            // to the first @ is compared.
            string[] kinds = { "<INSERT@", "<UPDATE@", "<UPDATE@", "<REMOVE@", "<UPDATE@", "<IMPORT@", "<EXPORT@", "<ADDLANGUAGE@", "<METADATAMODIFIED@" };
            Assert.Equal(kinds, history.ConvertAll(line => line.Substring(0, line.IndexOf('@') + 1)));
            Assert.EndsWith("ID " + id + " From: old\r\nTo: new", history[1]);
            // FR had no text for this ID before the update, so the From part is empty.
            Assert.EndsWith("From: \r\nTo: neuf", history[2]);
        }

        [Fact]
        public void RemoveEntryIgnoresUnknownIDsAndRemovesTheDefaultLanguageByCode() {
            SingleLanguageCacheLocalizationDatabase database = Open();
            ulong id = database.InsertEntry("text");
            // Removing an ID that was never inserted raises no error.
            database.RemoveEntry(id + 1);
            database.RemoveEntry("EN", id);

            Assert.False(database.TryFindEntry(id, out _));
            // Another insert comes between the removal and the by-code lookup, so the lookup
            // checks that the removal still holds after a further edit to EN.
            database.InsertEntry("other");
            Assert.False(database.TryFindEntry("EN", id, out _));
        }

        [Fact]
        public void NormalizedTagsStayTheSameWhenRecordedAgain() {
            SingleLanguageCacheLocalizationDatabase database = Open();
            // Besides the sorting, the empty tag between the two commas is dropped, which gives
            // "A,b,".
            database.RecordMetadata(new LocalizationMetadata { ID = 1, Tags = "b,,A" });
            Assert.True(database.TryGetMetadata(1, out LocalizationMetadata read));
            Assert.Equal("A,b,", read.Tags);
            // Recording the already normalized string again must leave the Tags of the object
            // passed in as "A,b,".
            database.RecordMetadata(new LocalizationMetadata { ID = 1, Tags = read.Tags });
            Assert.Equal("A,b,", read.Tags);
        }

        [Fact]
        public void SettingDefaultLanguageLoadsIt() {
            WriteLanguage("EN", "5,\"Hello\"\n");
            WriteLanguage("FR", "5,\"Bonjour\"\n6,\"Merci\"\n");
            SingleLanguageCacheLocalizationDatabase database = Open();
            // Setting DefaultLanguage loads that language. After the switch to FR, calls without a
            // code read and write FR, so FR's entry 5 becomes "Salut" while EN's stays "Hello".
            database.DefaultLanguage = "EN";
            database.DefaultLanguage = "FR";
            database.UpdateEntry(5, "Salut");

            Assert.True(database.TryFindEntry(5, out string text));
            Assert.Equal("Salut", text);
            Assert.True(database.TryFindEntry("FR", 6, out text));
            Assert.Equal("Merci", text);
            Assert.True(database.TryFindEntry("EN", 5, out text));
            Assert.Equal("Hello", text);
        }
    }
}
