using SQLite;

namespace SharedCode.Orm
{
    /// <summary>
    /// A dictionary the server offers; Version is the one downloaded, IsLatest whether it is the
    /// server's.
    /// </summary>
    public class LangDictionary
    {
        [PrimaryKey]
        public string Code { get; set; }
        public string Name { get; set; }
        public int Version { get; set; }
        public bool IsSelected { get; set; }
        public bool IsDownloaded { get; set; }
        public bool IsLatest { get; set; }
    }
}
