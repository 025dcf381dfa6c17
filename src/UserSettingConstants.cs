/*
 * String keys for user settings, two connection-kind names and default values for the server,
 * database, user and CSV folder.
 */
namespace Carbon.Localization.Core
{
    public static class UserSettingConstants
    {
        public const string kCategoryOrder = "categoryOrder";
        public const string kCategorySnapshot = "categorySnap";
        public const string kUserNameKey = "userName";
        public const string kPasswordKey = "passWord";
        public const string kDatabaseKey = "databaseName";
        public const string kServerNameKey = "sqlServerName";
        public const string kUseConnectionKey = "useConnection";
        public const string kUseSQL = "SQL";
        public const string kUseCSV = "CSV";
        public const string kCSVPathKey = "CSVPath";
        /// <summary>
        /// The defaults from here down pair with the keys above: server name, database name, user
        /// name and CSV folder. The password key has no default.
        /// </summary>
        public const string kSqlServerDefault = "sql-host1.example";
        public const string kDatabaseNameDefault = "orca";
        public const string kUserNameDefault = "loc-user";
        /// <summary>
        /// Relative path with a trailing backslash; the CSV database joins file paths with
        /// Path.Combine.
        /// </summary>
        public const string kCSVPathDefault = "LocDB\\";
    }
}
