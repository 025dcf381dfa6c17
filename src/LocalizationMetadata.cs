/*
 * Mutable record of one ID's metadata, with the default-language text alongside. CopyFrom
 * overwrites every field from another instance, and the string indexer reaches four of the fields
 * by DataTable column name.
 */
namespace Carbon.Localization.Core
{
    public class LocalizationMetadata
    {
        public ulong ID;
        /// <summary>
        /// Not stored in metadata.csv; LoadDefaultLanguage fills it from the loaded entries when
        /// the ID has one.
        /// </summary>
        public string DefaultLanguageTranslation;
        public string Category;
        public string Speaker;
        public string Notes;
        public string Tags;

        /// <summary>
        /// Copies ID and DefaultLanguageTranslation too; copy must not be null.
        /// </summary>
        public void CopyFrom(LocalizationMetadata copy)
        {
            ID = copy.ID;
            DefaultLanguageTranslation = copy.DefaultLanguageTranslation;
            Category = copy.Category;
            Speaker = copy.Speaker;
            Notes = copy.Notes;
            Tags = copy.Tags;
        }

        /// <summary>
        /// Only Category, Notes, Speaker and Tags match, by exact case-sensitive name. Id, Content
        /// or any other name reads null and writes nothing.
        /// </summary>
        public string this[string column]
        {
            get
            {
                switch (column)
                {
                    case DataTableConstants.COLUMN_CATEGORY:
                        return Category;
                    case DataTableConstants.COLUMN_NOTES:
                        return Notes;
                    case DataTableConstants.COLUMN_SPEAKER:
                        return Speaker;
                    case DataTableConstants.COLUMN_TAGS:
                        return Tags;
                }
                return null;
            }
            set
            {
                switch (column)
                {
                    case DataTableConstants.COLUMN_CATEGORY:
                        Category = value;
                        break;
                    case DataTableConstants.COLUMN_NOTES:
                        Notes = value;
                        break;
                    case DataTableConstants.COLUMN_SPEAKER:
                        Speaker = value;
                        break;
                    case DataTableConstants.COLUMN_TAGS:
                        Tags = value;
                        break;
                }
            }
        }
    }
}
