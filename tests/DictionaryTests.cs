/*
 * Tests the dictionary store end to end, and each test gets its own SQLite file from NewQuery.
 * WithEnglish saves the zh-en dictionary, makes it current and imports three rows: two for 好 and
 * one for 學習/学习. The import and lookup tests read those rows back. The two server tests set the
 * static Dictionaries.ServerUrl before they construct Dictionaries, whose constructor then fills
 * the stored dictionary list from that server.
 */
using System.IO;
using System.Linq;
using System.Text;
using SharedCode;
using SharedCode.Orm;
using Xunit;

public class DictionaryTests
{
    /// <summary>
    /// WithEnglish saves this into each fresh database, and other tests pass it as the target of an
    /// import or download.
    /// </summary>
    static readonly LangDictionary English = new LangDictionary { Code = "zh-en", Name = "Chinese - English" };

    static CedictQuery NewQuery()
    {
        // Each call makes a new temp folder, so no test sees another test's database.
        return new CedictQuery(Path.Combine(TestBooks.NewFolder(), "db.sqlite"));
    }

    static Stream Rows(params string[] rows)
    {
        // Puts a header line before the rows. Each row has five tab-separated fields: traditional,
        // simplified, pinyin, definition and a whole number.
        return new MemoryStream(Encoding.UTF8.GetBytes("header\n" + string.Join("\n", rows)));
    }

    static CedictQuery WithEnglish()
    {
        var query = NewQuery();
        query.saveDictionary(English);
        query.setCurrentDictionary("zh-en");
        new DictionaryEntriesIO(query).Import(English, Rows("好\t好\thao3\tgood\t850", "好\t好\thao4\tto be fond of\t100",
            "學習\t学习\txue2 xi2\tto study/to learn\t450"));
        return query;
    }

    [Fact]
    public void ImportReplacesTheDictionarysEntriesAndSkipsBadRows()
    {
        var query = WithEnglish();
        var io = new DictionaryEntriesIO(query);
        // The new rows replace the old set, so 好 is gone. "bad row" has no tab fields, and 看's
        // last field "many" is not a number, so only 书 is stored.
        io.Import(English, Rows("書\t书\tshu1\tbook\t650", "bad row", "看\t看\tkan4\tto look\tmany"));
        Assert.Null(query.getPrimaryEntry("好"));
        Assert.Equal("book", query.getPrimaryEntry("书").Definition);
        Assert.Null(query.getPrimaryEntry("看"));
    }

    [Fact]
    public void FailedImportRollsBack()
    {
        var query = WithEnglish();
        var unreadable = new MemoryStream(new byte[] { 1 });
        // A closed stream throws when it is read, so the import fails, and the 好 entry from before
        // must still be there.
        unreadable.Close();
        Assert.ThrowsAny<System.Exception>(() => new DictionaryEntriesIO(query).Import(English, unreadable));
        Assert.Equal("good", query.getPrimaryEntry("好").Definition);
    }

    [Fact]
    public void LookUpPutsUserThenPrimaryEntryFirstAndFollowsTheCharacterMode()
    {
        var query = WithEnglish();
        var word = query.getWord("好", true);
        Assert.Equal(new[] { "good", "to be fond of" }, word.Entries.Select(e => e.Definition));
        // Choosing the second entry's Id makes it the primary entry for 好, and the user entry
        // inserted next outranks it.
        query.setPrimary("好", word.Entries[1].Id);
        Assert.Equal("to be fond of", query.getPrimaryEntry("好").Definition);
        query.insertEntry(new Cedict { Simplified = "好", Traditional = "好", Pinyin = "hao3", Definition = "fine", DictId = "zh-en", IsUser = true });
        Assert.Equal("fine", query.getPrimaryEntry("好").Definition);
        Assert.Equal(2, query.getWord("好", false).Entries.Count);
        Assert.Single(query.getAllUserEntries());

        // Before the mode is switched, the traditional form 學習 is not matched. After the switch it
        // is found, and "xue2 xi2" becomes "xuéxí" with the space dropped.
        Assert.Null(query.getPrimaryEntry("學習"));
        query.currentCharacterMode = CedictQuery.CharacterMode.Traditional;
        Assert.Equal("xuéxí", query.getPrimaryEntry("學習").PinyinWithTone);
    }

    [Fact]
    public void PinyinMarksEachSyllableOnceAndSkipsAStrayColon()
    {
        Assert.Equal("nǐmenhǎo", new Entry { Pinyin = "ni3 men hao3" }.PinyinWithTone);
        // The colon is dropped rather than changing the vowel: "nu3: er2" gives "nǔér". The
        // toneless "men" above stays unmarked.
        Assert.Equal("nǔér", new Entry { Pinyin = "nu3: er2" }.PinyinWithTone);
    }

    [Fact]
    public void ServerOutOfReachLeavesTheListAndFailsTheDownload()
    {
        var query = NewQuery();
        // Nothing listens on port 9 of the loopback address, so the list stays empty, yet the
        // current dictionary still reports IsLatest.
        Dictionaries.ServerUrl = "http://127.0.0.1:9/";
        var dictionaries = new Dictionaries(query);
        Assert.Empty(query.getDictionaries());
        Assert.True(query.getCurrentDictionary().IsLatest);
        Assert.ThrowsAny<System.Exception>(() => dictionaries.DownloadAndInsertEntriesAsync(English).GetAwaiter().GetResult());
    
    }

    [Fact]
    public void DownloadFromTheServerRaisesProgressInsertsEntriesAndSetsTheFlags()
    {
        TestApp.EnsureServer();
        Dictionaries.ServerUrl = TestApp.ServerUrl;
        var query = NewQuery();
        var dictionaries = new Dictionaries(query);
        Assert.Equal(new[] { "Chinese - English", "Chinese - German" }, query.getDictionaries().Select(d => d.Name));
        var german = query.getDictionaries()[1];
        Assert.False(german.IsDownloaded || german.IsLatest);

        int progress = 0;
        dictionaries.DownloadProgressChange += (sender, e) => progress = e.ProgressPercentage;
        dictionaries.DownloadAndInsertEntriesAsync(german).GetAwaiter().GetResult();
        Assert.Equal(100, progress);
        german = query.getDictionaries()[1];
        Assert.True(german.IsDownloaded && german.IsLatest);
        Assert.Equal(1, german.Version);
        query.setCurrentDictionary("zh-de");
        Assert.Equal("Freund", query.getPrimaryEntry("朋友").Definition);

        // Version 0 is below the server's version 1, so a new Dictionaries clears IsLatest on this
        // selected dictionary.
        query.saveDictionary(new LangDictionary { Code = "zh-de", Name = "old", Version = 0, IsDownloaded = true, IsLatest = true, IsSelected = true });
        new Dictionaries(query);
        Assert.False(query.getCurrentDictionary().IsLatest);
    }
}
