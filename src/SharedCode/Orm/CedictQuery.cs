using System.Collections.Generic;
using System.Linq;
using SQLite;

namespace SharedCode.Orm
{
    /// <summary>
    /// The dictionaries and their entries in one SQLite file. Look-ups read the current
    /// dictionary in the current character mode.
    /// </summary>
    public class CedictQuery
    {
        public enum CharacterMode
        {
            Simplified = 0,
            Traditional = 1
        }

        public CharacterMode currentCharacterMode = CharacterMode.Simplified;
        private SQLiteConnection db;

        // User entries first, then the primary entry, then the most frequent.
        const string ENTRY_ORDER = " order by IsUser desc, IsPrimary desc, Freq desc, Id";

        // The selected dictionary, else the first one by name.
        const string CURRENT_DICTIONARY = " from LangDictionary order by IsSelected desc, Name limit 1";

        public CedictQuery(string databasePath)
        {
            db = new SQLiteConnection(databasePath);
            db.CreateTable<Cedict>();
            db.CreateTable<LangDictionary>();
        }

        public List<LangDictionary> getDictionaries()
        {
            return db.Query<LangDictionary>("select * from LangDictionary order by Name");
        }

        /// <summary>
        /// The selected dictionary, else the first one, else an empty one that needs no update.
        /// </summary>
        public LangDictionary getCurrentDictionary()
        {
            return db.Query<LangDictionary>("select *" + CURRENT_DICTIONARY).FirstOrDefault()
                ?? new LangDictionary { Code = "", Name = "", IsLatest = true };
        }

        public void setCurrentDictionary(string code)
        {
            db.Execute("update LangDictionary set IsSelected = (Code = ?)", code);
        }

        public void saveDictionary(LangDictionary dictionary)
        {
            db.InsertOrReplace(dictionary);
        }

        private string headColumn()
        {
            return currentCharacterMode == CharacterMode.Traditional ? "Traditional" : "Simplified";
        }

        public Word getWord(string text, bool includeUserEntries)
        {
            string sql = "select * from Cedict where " + headColumn() + " = ? and DictId = coalesce((select Code"
                + CURRENT_DICTIONARY + "), '')" + (includeUserEntries ? "" : " and IsUser = 0") + ENTRY_ORDER;
            return new Word { Text = text, Entries = db.Query<Entry>(sql, text) };
        }

        /// <summary>
        /// The entry a word is annotated with, or null when the word is not in the dictionary.
        /// </summary>
        public Entry getPrimaryEntry(string headWord)
        {
            return getWord(headWord, true).Entries.FirstOrDefault();
        }

        public void setPrimary(string simplified, int id)
        {
            db.Execute("update Cedict set IsPrimary = (Id = ?) where Simplified = ? and DictId = ?",
                id, simplified, getCurrentDictionary().Code);
        }

        public List<Entry> getAllUserEntries()
        {
            return db.Query<Entry>("select * from Cedict where IsUser = 1 order by Id");
        }

        public void BeginTransaction()
        {
            db.BeginTransaction();
        }

        public void Commit()
        {
            db.Commit();
        }

        public void Rollback()
        {
            db.Rollback();
        }

        /// <summary>
        /// Removes a dictionary's downloaded entries; the user's own entries stay.
        /// </summary>
        public void DeleteAllEntries(string code)
        {
            db.Execute("delete from Cedict where DictId = ? and IsUser = 0", code);
        }

        public void insertEntry(Cedict entry)
        {
            db.Insert(entry);
        }
    }
}
