/*
 * Checks the shared book code without the app host: annotation against a small imported
 * dictionary, listing, parsing and deleting EPUB files, keeping extraction inside the book folder,
 * and the page cache. Each test makes a fresh folder with TestBooks.NewFolder and points static
 * paths such as Publications.BookStorage and Cache.Folder at it. The assembly attribute turns off
 * parallel runs for every test class, since these statics are shared.
 */
using System.IO;
using System.IO.Compression;
using SharedCode;
using SharedCode.Orm;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class BookTests
{
    /// <summary>
    /// Builds a query on a new SQLite file with one zh-en dictionary. The rows are tab-separated
    /// traditional form, simplified form, numbered pinyin, slash-separated definitions and a last
    /// field, after a first line "h".
    /// </summary>
    static Annotater NewAnnotater(out CedictQuery query)
    {
        query = new CedictQuery(Path.Combine(TestBooks.NewFolder(), "db.sqlite"));
        var english = new LangDictionary { Code = "zh-en" };
        query.saveDictionary(english);
        var rows = "h\n學習\t学习\txue2 xi2\tto study/to learn\t1\n學\t学\txue2\tto learn\t1\n習\t习\txi2\tto practise\t1\n中文\t中文\tZhong1 wen2\tChinese\t1\n";
        new DictionaryEntriesIO(query).Import(english, new MemoryStream(System.Text.Encoding.UTF8.GetBytes(rows)));
        return new Annotater(query);
    }

    [Fact]
    public void AnnotationTakesTheLongestWordsAndLeavesTheRestAlone()
    {
        var annotater = NewAnnotater(out var query);
        // The title attribute keeps its 学, the longest entry 学习 wins over 学 plus 习, and 吗 and the
        // Latin text stay as they are; the pinyin gets tone marks and the first definition is
        // shown.
        string html = annotater.Annotate("<p title=\"学\">I 学习中文 & 吗</p>");
        string study = annotater.formatWord(query.getPrimaryEntry("学习"), CedictQuery.CharacterMode.Simplified);
        Assert.Contains(">xuéxí<", study);
        Assert.Contains(">to study<", study);
        Assert.Equal("<p title=\"学\">I " + study + annotater.formatWord(query.getPrimaryEntry("中文"), 0) + " & 吗</p>", html);

        annotater.usesWordSeparators = true;
        // With word separators on, the segment 学习中 stays plain even though 学习 is an entry, while 学
        // after the zero-width space U+200B is annotated.
        Assert.Equal("学习中\u200B" + annotater.formatWord(query.getPrimaryEntry("学"), 0), annotater.Annotate("学习中\u200B学"));
        Assert.True(StringUtil.ContainsWordSeparater("学\u200B习"));

        annotater.usesWordSeparators = false;
        query.currentCharacterMode = CedictQuery.CharacterMode.Traditional;
        Assert.Contains("data-word=\"學習\"><span class=\"ca-chars\">學習</span>", annotater.Annotate("學習"));
    }

    [Fact]
    public void PublicationsAreListedLookedUpOpenedAndDeleted()
    {
        Publications.BookStorage = TestBooks.NewFolder();
        TestBooks.Make(Path.Combine(Publications.BookStorage, "a.epub"), "urn:uuid:a1", "书一");
        TestBooks.Make(Path.Combine(Publications.BookStorage, "b.epub"), "urn:uuid:b2", "書二", "zh-TW");
        var publications = new Publications();
        Assert.Equal(new[] { "书一", "書二" }, publications.getPublications().ConvertAll(p => p.Title));

        var book = publications.getPubByFileName("b.epub");
        Assert.Equal("urn:uuid:b2", book.Id);
        var epub = new EpubParser(Publications.BookStorage, "b.epub");
        // The extraction folder is b2, named from the id urn:uuid:b2, and the zh-TW language tag
        // gives traditional characters.
        Assert.Equal(Path.Combine(Publications.BookStorage, "b2"), epub.getPath());
        Assert.Equal(CedictQuery.CharacterMode.Traditional, epub.getLanguage());
        Assert.Equal(new[] { "第一章", "第二章" }, epub.chapters.ConvertAll(c => c.Title));
        Assert.Equal("c2.xhtml", epub.GetHrefFromSpine(1));

        publications.DeletePublication(book);
        Assert.False(Directory.Exists(epub.getPath()));
        Assert.Equal("a.epub", Assert.Single(publications.getPublications()).FileName);
    }

    [Fact]
    public void BooksAreExtractedAndDeletedInsideTheBookFolderAndUnreadableOnesFail()
    {
        string outer = TestBooks.NewFolder();
        Publications.BookStorage = Directory.CreateDirectory(Path.Combine(outer, "books")).FullName;
        string other = Directory.CreateDirectory(Path.Combine(outer, "other")).FullName;
        string book(string folder, string name, string id, string drop = null)
        {
            TestBooks.Make(Path.Combine(folder, name), id, name);
            if (drop != null)
            {
                using var zip = ZipFile.Open(Path.Combine(folder, name), ZipArchiveMode.Update);
                zip.GetEntry(drop).Delete();
            }
            return name;
        }
        // Ids with ../ in them still extract inside the folder passed in, a1 under books and b2
        // under other; the id urn:.. is refused with an IOException, and deleting that book leaves
        // a1 in place.
        Assert.Equal(Path.Combine(Publications.BookStorage, "a1"), new EpubParser(Publications.BookStorage, book(Publications.BookStorage, "a.epub", "urn:../a1")).getPath());
        Assert.Equal(Path.Combine(other, "b2"), new EpubParser(other, book(other, "b.epub", "urn:../b2")).getPath());

        book(Publications.BookStorage, "c.epub", "urn:..");
        Assert.Throws<IOException>(() => new EpubParser(Publications.BookStorage, "c.epub"));
        var publications = new Publications();
        publications.DeletePublication(publications.getPubByFileName("c.epub"));
        Assert.True(Directory.Exists(Path.Combine(Publications.BookStorage, "a1")));

        // A book without content.opf cannot be opened, while one without toc.ncx opens with no
        // chapters.
        Assert.ThrowsAny<System.Exception>(() => new EpubParser(other, book(other, "d.epub", "urn:d", "OEBPS/content.opf")));
        Assert.Empty(new EpubParser(other, book(other, "e.epub", "urn:e", "OEBPS/toc.ncx")).chapters);
    }

    [Fact]
    public void CachedPagesAreSavedFoundAndDeleted()
    {
        Cache.Folder = TestBooks.NewFolder();
        string page = "file:///books/b2/OEBPS/c1.xhtml";
        Assert.False(Cache.hasCachedPage(page));
        // The #top fragment is dropped when saving; the cached URL maps back to the page, and a
        // base element pointing at the page is put first in the head.
        Cache.savePage(page + "#top", "<html><head><title>t</title></head><body>x</body></html>");
        Assert.True(Cache.hasCachedPage(page));
        string cached = Cache.getCachedPageUrl(page);
        Assert.True(Cache.isCachedPage(cached));
        Assert.False(Cache.isCachedPage(page));
        Assert.Equal(page, Cache.getNonCachedPageUrl(cached + "#top"));
        string saved = File.ReadAllText(cached.Substring("file://".Length));
        Assert.Equal("<html><head><base href=\"" + page + "\"><title>t</title></head><body>x</body></html>", saved);

        // Saving again under the cached URL rewrites the same file and does not add a second base
        // element.
        Cache.savePage(cached, saved.Replace("x", "y"));
        Assert.Single(Directory.GetFiles(Cache.Folder));
        Assert.Contains("<head><base href=\"" + page + "\"><title>", File.ReadAllText(cached.Substring(7)));
        Cache.deleteCachedPage(cached);
        Assert.False(Cache.hasCachedPage(page));
    }
}
