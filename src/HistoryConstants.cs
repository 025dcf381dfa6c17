/*
 * Composite format strings for history lines. Each puts an action tag and the time (argument 0, as
 * MM/dd/yy H:mm:ss) in angle brackets, then the action's details.
 */
namespace Carbon.Localization.Core
{
    public static class HistoryConstants
    {
        public const string kInsert = "<INSERT@{0:MM/dd/yy H:mm:ss}>ID {1} as {2}";
        /// <summary>
        /// Old and new text are split by CRLF, so the line breaks in two. For example, ID 7 going
        /// from Hi to Hello ends with From: Hi, then To: Hello on the next line.
        /// </summary>
        public const string kUpdate = "<UPDATE@{0:MM/dd/yy H:mm:ss}>ID {1} From: {2}\r\nTo: {3}";
        public const string kRemove = "<REMOVE@{0:MM/dd/yy H:mm:ss}>ID {1} ({2})";
        public const string kImport = "<IMPORT@{0:MM/dd/yy H:mm:ss}>{1} Imported into {2}";
        public const string kExport = "<EXPORT@{0:MM/dd/yy H:mm:ss}>{1} Exported to {2}";
        public const string kAddLanguage = "<ADDLANGUAGE@{0:MM/dd/yy H:mm:ss}>Language {1} Added";
        public const string kEditMetadata = "<METADATAMODIFIED@{0:MM/dd/yy H:mm:ss}>ID {1}";
        public const string kConnected = "<DBCONNECTED@{0:MM/dd/yy H:mm:ss}>User {1} Connected";
        public const string kDisconnected = "<DBDISCONNECTED@{0:MM/dd/yy H:mm:ss}>User {1} Disconnected";
    }
}
