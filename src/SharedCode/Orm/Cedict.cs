using SQLite;

namespace SharedCode.Orm
{
    /// <summary>
    /// One dictionary entry; Pinyin has numeric tones and Definition '/'-separated senses.
    /// </summary>
    public class Cedict
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        [Indexed]
        public string Simplified { get; set; }
        [Indexed]
        public string Traditional { get; set; }
        public string Pinyin { get; set; }
        public string Definition { get; set; }
        public int Freq { get; set; }
        [Indexed]
        public string DictId { get; set; }
        public bool IsUser { get; set; }
        public bool IsPrimary { get; set; }
    }
}
