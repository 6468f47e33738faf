/*
 * Holds the columns the app reads from a Cedict row; query results map onto it by property name.
 */
namespace SharedCode.Orm
{
    /// <summary>
    /// A Cedict row as the app reads it.
    /// </summary>
    public class Entry
    {
        public int Id { get; set; }
        public string Simplified { get; set; }
        public string Traditional { get; set; }
        public string Definition { get; set; }
        public string Pinyin { get; set; }
        public bool IsPrimary { get; set; }
        public bool IsUser { get; set; }

        public string PinyinWithTone
        {
            // Computed on each read from the numeric-tone Pinyin.
            get { return SharedCode.Pinyin.ConvertNumericalPinYinToAccented(Pinyin); }
        }
    }
}
