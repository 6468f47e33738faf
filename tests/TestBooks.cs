/*
 * Makes fixture books for tests. NewFolder returns a new, uniquely named temp folder on each call.
 * Make writes a zip whose container.xml points to OEBPS/content.opf. That package holds the given
 * title, language and identifier, lists the ncx and two chapters, and sets the spine order c1 then
 * c2. The toc labels the two chapters 第一章 and 第二章.
 */
using System.IO;
using System.IO.Compression;

/// <summary>
/// Writes a small two-chapter epub, and makes empty data folders.
/// </summary>
static class TestBooks
{
    public static string NewFolder()
    {
        string folder = Path.Combine(Path.GetTempPath(), "reader-test-" + Path.GetRandomFileName());
        Directory.CreateDirectory(folder);
        return folder;
    }

    public static void Make(string path, string id, string title, string language = "zh-cn", string text = "我们今天学习中文。")
    {
        using var zip = ZipFile.Open(path, ZipArchiveMode.Create);
        void add(string name, string content)
        {
            // Each entry's writer is disposed before the next entry is created, since a zip
            // archive in Create mode allows only one open entry stream at a time.
            using var writer = new StreamWriter(zip.CreateEntry(name).Open());
            writer.Write(content);
        }
        add("mimetype", "application/epub+zip");
        add("META-INF/container.xml", "<?xml version=\"1.0\"?><container version=\"1.0\" xmlns=\"urn:oasis:names:tc:opendocument:xmlns:container\"><rootfiles><rootfile full-path=\"OEBPS/content.opf\" media-type=\"application/oebps-package+xml\"/></rootfiles></container>");
        add("OEBPS/content.opf", "<?xml version=\"1.0\"?><package xmlns=\"http://www.idpf.org/2007/opf\" unique-identifier=\"BookId\" version=\"2.0\">"
            + "<metadata xmlns:dc=\"http://purl.org/dc/elements/1.1/\"><dc:title>" + title + "</dc:title><dc:language>" + language + "</dc:language><dc:identifier id=\"BookId\">" + id + "</dc:identifier></metadata>"
            + "<manifest><item id=\"ncx\" href=\"toc.ncx\" media-type=\"application/x-dtbncx+xml\"/><item id=\"c1\" href=\"c1.xhtml\" media-type=\"application/xhtml+xml\"/><item id=\"c2\" href=\"c2.xhtml\" media-type=\"application/xhtml+xml\"/></manifest>"
            + "<spine toc=\"ncx\"><itemref idref=\"c1\"/><itemref idref=\"c2\"/></spine></package>");
        add("OEBPS/toc.ncx", "<?xml version=\"1.0\"?><ncx xmlns=\"http://www.daisy.org/z3986/2005/ncx/\" version=\"2005-1\"><navMap>"
            + "<navPoint id=\"c1\" playOrder=\"1\"><navLabel><text>第一章</text></navLabel><content src=\"c1.xhtml\"/></navPoint>"
            + "<navPoint id=\"c2\" playOrder=\"2\"><navLabel><text>第二章</text></navLabel><content src=\"c2.xhtml\"/></navPoint></navMap></ncx>");
        // The stylesheet sets a fixed colour and is linked only from the first chapter.
        add("OEBPS/style.css", "p { color: rgb(1, 2, 3); }");
        // The first chapter's paragraph is the caller's text, while the second chapter always
        // holds the same sentence.
        add("OEBPS/c1.xhtml", "<html xmlns=\"http://www.w3.org/1999/xhtml\"><head><title>c1</title><link rel=\"stylesheet\" href=\"style.css\"/></head><body><p>" + text + "</p></body></html>");
        add("OEBPS/c2.xhtml", "<html xmlns=\"http://www.w3.org/1999/xhtml\"><head><title>c2</title></head><body><p>他是我的朋友。</p></body></html>");
    }
}
