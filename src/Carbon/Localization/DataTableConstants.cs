/*
 * Names the six DataTable columns of a language table and lists them, in that same order, in
 * kMetadataColumns.
 */
namespace Carbon.Localization
{
    public static class DataTableConstants
    {
        public const string COLUMN_ID = "Id";
        public const string COLUMN_CONTENT = "Content";
        public const string COLUMN_CATEGORY = "Category";
        public const string COLUMN_SPEAKER = "Speaker";
        public const string COLUMN_NOTES = "Notes";
        public const string COLUMN_TAGS = "Tags";
        public static readonly string[] kMetadataColumns;

        static DataTableConstants()
        {
            // Same order in which GetLanguageTable adds its columns; Id and Content are included
            // although the LocalizationMetadata indexer ignores them.
            kMetadataColumns = new string[]
            {
                "Id",
                "Content",
                "Category",
                "Speaker",
                "Notes",
                "Tags"
            };
        }
    }
}
