/*
 * Plain record of a master entry's content, language and descriptive fields; Clone makes a
 * memberwise copy of all of them.
 */
namespace Carbon.Localization.Core
{
    public class LynxMasterLocEntry
    {
        public ulong Id;
        public string Content;
        public string ContentLanguage;
        public string Category;
        public string ScreensPresent;
        public string OnAsset;
        public string Context;
        public string Notes;

        public LynxMasterLocEntry Clone()
        {
            return MemberwiseClone() as LynxMasterLocEntry;
        }
    }
}
