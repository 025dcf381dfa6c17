/*
 * Gives each test a fresh folder under the temp path, with a GUID in its name so tests don't share
 * files. Open builds and initializes a database there, and Dispose deletes the whole tree.
 */
using System;
using System.IO;
using Carbon.Localization.Core;

namespace Carbon.Localization.Tests {
    /// <summary>
    /// Gives each test its own CSV folder, removed afterwards.
    /// </summary>
    public abstract class FolderTest : IDisposable {
        protected readonly string mRoot = Path.Combine(Path.GetTempPath(), "loc-" + Guid.NewGuid());

        protected SingleLanguageCacheLocalizationDatabase Open() {
            SingleLanguageCacheLocalizationDatabase database = new SingleLanguageCacheLocalizationDatabase(mRoot);
            database.Initialize();
            return database;
        }

        protected void WriteLanguage(string code, string csv) {
            // Seeds a folder named by the code and also a <code>.csv file in the root.
            Directory.CreateDirectory(Path.Combine(mRoot, code));
            File.WriteAllText(Path.Combine(mRoot, code + ".csv"), csv);
        }

        public void Dispose() {
            if (Directory.Exists(mRoot))
                Directory.Delete(mRoot, true);
        }
    }
}
