using System.Collections.Generic;
using System.IO;
using Carbon.Localization.Core;
using Xunit;

namespace Carbon.Localization.Tests {
    public class DatabaseTests : FolderTest {
        private const string kText = "Hello, \"world\"\r\nbye";

        [Fact]
        public void DefaultLanguageEditsSurviveAReopen() {
            SingleLanguageCacheLocalizationDatabase database = Open();
            ulong kept = database.InsertEntry(kText);
            ulong updated = database.InsertEntry("old");
            ulong removed = database.InsertEntry("gone");
            database.UpdateEntry(updated, "new, \"text\"");
            database.RemoveEntry(removed);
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
            WriteLanguage("EN", "");
            SingleLanguageCacheLocalizationDatabase database = Open();
            ulong kept = database.InsertEntry("FR", kText);
            ulong removed = database.InsertEntry("FR", "gone");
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
            database.Export("EN", file, out Dictionary<ulong, string> entries);

            Assert.Equal(kText, entries[id]);
            Assert.Equal(kText, SingleLanguageCacheLocalizationDatabase.ReadLanguageCSV(file)[id]);
            database.Import("FR", file, new Dictionary<ulong, string> { { id, "Bonjour, \"monde\"" } });
            Assert.True(database.TryFindEntry("FR", id, out string text));
            Assert.Equal("Bonjour, \"monde\"", text);
        }

        [Fact]
        public void MetadataSurvivesAReopenWithTagsNormalized() {
            SingleLanguageCacheLocalizationDatabase database = Open();
            ulong id = database.InsertEntry("text");
            database.RecordMetadata(new LocalizationMetadata { ID = id, Category = "UI", Speaker = "Ann", Notes = "short", Tags = " b,A" });
            database.Shutdown();

            database = Open();
            Assert.True(database.TryGetMetadata(id, out LocalizationMetadata metadata));
            Assert.Equal(("UI", "Ann", "short", "A,b,"), (metadata.Category, metadata.Speaker, metadata.Notes, metadata.Tags));
            Assert.Equal("text", metadata.DefaultLanguageTranslation);
        }

        [Fact]
        public void ConstructStringOfMatchingKeysListsEachMatch() {
            SingleLanguageCacheLocalizationDatabase database = Open();
            ulong first = database.InsertEntry("Yes");
            ulong second = database.InsertEntry("Yes");
            database.InsertEntry("No");
            database.RecordMetadata(new LocalizationMetadata { ID = first, Category = "UI" });

            string keys = database.ConstructStringOfMatchingKeys("EN", "Yes", out int numMatches);
            Assert.Equal(2, numMatches);
            Assert.Contains("ID: " + first + "\r\nCategory: UI\r\n", keys);
            Assert.Contains("Loc String: LocID:" + first + "\r\n", keys);
            Assert.Contains("Loc String: LocID:" + second + "\r\n", keys);
        }
    }
}
