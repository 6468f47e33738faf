/*
 * Unpacks an EPUB archive into a folder under the storage path and reads its package data. The
 * constructor picks the folder, unzips only if that folder is missing, then runs parseContainer,
 * parseRootFile and parseToc in that order. That chain fills the chapters list and caches the OPF
 * metadata, manifest, spine and namespace manager. The lookup and getter methods all read those
 * cached nodes. Book-relative paths mostly go through GetBookFilePath, which refuses any path that
 * resolves outside the book folder.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;

namespace SharedCode
{
    public class EpubParser
    {
        /// <summary>
        /// Storage root: the archive is read from here, and the Bible's replacement TOC and chapter
        /// file are taken from here too.
        /// </summary>
        private string bookStorage;
        /// <summary>
        /// Folder holding the extracted book; it begins as the storage path and becomes a subfolder
        /// of it, renamed after parsing when the publication was unknown.
        /// </summary>
        private string tempPath;
        private string rootFile;
        /// <summary>
        /// Directory of the OPF inside the book folder, e.g. "OEBPS/content.opf" gives "OEBPS"; an
        /// OPF at the archive root gives an empty string.
        /// </summary>
        private string rootPath;
        /// <summary>
        /// OPF namespace manager with the "epub" prefix, used by manifest, spine and metadata
        /// queries; parseContainer and parseToc declare their own local managers instead.
        /// </summary>
        private XmlNamespaceManager nsmgr;
        private XmlNode metadataNode;
        private XmlNode manifest;
        private XmlNode spine;
        private bool bible;

        public List<Chapter> chapters { get; set; }
        
        public EpubParser(string storagePath, string FileName)
        {
            bookStorage = storagePath;
            tempPath = storagePath;

            Publications publications = new Publications();
            Publication publication = publications.getPubByFileName(FileName);

            // Stays null for a known publication; a non-null value marks the folder as temporary
            // and to be renamed after parsing.
            string path = null;
            if (publication != null)
            {
                // Extract to a directory that matches the titleId
                string title = publication.Id;

                title = Publications.FolderName(title) ?? throw new IOException("The book's identifier names no folder.");

                tempPath = Path.Combine(tempPath, title);
            }
            else
            {
                // The current tick count gives a temporary folder name until the book's own
                // identifier is known.
                path = string.Format("{0}", DateTime.Now.Ticks);
                tempPath = Path.Combine(tempPath, path);
            }

            string fullPath = Path.Combine(storagePath, FileName);
            if (!File.Exists(fullPath))
            {
                throw new Exception("Could not find file for publication.");
            }

            // An existing folder is taken as already extracted and reused as is, without unzipping
            // again.
            if (!Directory.Exists(tempPath))
            {
                Directory.CreateDirectory(tempPath);
                Unzip.unzipFile(fullPath, tempPath);
            }

            chapters = new List<Chapter>();
            try
            {
                parseContainer();

                if (path != null)
                {
                    string newName = getId();

                    newName = Publications.FolderName(newName) ?? throw new IOException("The book's identifier names no folder.");

                    string newPath = Path.Combine(Directory.GetParent(tempPath).FullName, newName);

                    // Directory.Move throws if the destination exists, so an earlier folder with
                    // the same name is removed first.
                    if (Directory.Exists(newPath))
                    {
                        Directory.Delete(newPath, true);
                    }
                    Directory.Move(tempPath, newPath);
                    tempPath = newPath;
                }
            }
            catch (Exception)
            {
                // A book without a readable root file can't be read; one whose toc alone fails, as
                // one without an NCX toc, still opens, with no chapters.
                if (spine == null)
                {
                    // spine is assigned in parseRootFile before parseToc runs. Any failure after
                    // that point, including in the folder rename, is swallowed, and the parser
                    // keeps whatever chapters were already added.
                    throw new Exception("Unable to parse the ePub file");
                }
            }
        }

        public string getPath()
        {
            return tempPath;
        }

        public string getDocRoot()
        {
            return rootPath;
        }

        /// <summary>
        /// Joins the parts under the book folder, normalises the result and throws unless it stays
        /// inside. The trailing separator on the prefix keeps a sibling such as "/s/abc2" from
        /// matching base "/s/abc". The check is ordinal and so case-sensitive. Example: base
        /// "/s/abc" with "OEBPS" and "../../x" gives "/s/x", which throws.
        /// </summary>
        private string GetBookFilePath(params string[] parts)
        {
            string basePath = Path.GetFullPath(string.IsNullOrEmpty(tempPath) ? "." : tempPath);
            string candidate = Path.GetFullPath(Path.Combine(basePath, Path.Combine(parts)));
            string prefix = basePath.EndsWith(Path.DirectorySeparatorChar.ToString()) ? basePath : basePath + Path.DirectorySeparatorChar;
            if (!candidate.StartsWith(prefix, StringComparison.Ordinal))
            {
                throw new IOException("Path lies outside the book folder.");
            }
            return candidate;
        }

        private void parseContainer()
        {
            // 1) Find the root file in the container file
            XmlDocument container = new XmlDocument();
            using XmlTextReader textReader = new XmlTextReader(Path.Combine(tempPath, "META-INF/container.xml"));
            textReader.DtdProcessing = DtdProcessing.Ignore;
            container.Load(textReader);
            XmlNamespaceManager nsmgr = new XmlNamespaceManager(container.NameTable);
            // The container's default namespace is read from its xmlns attribute; without one,
            // this throws and the constructor reports the file as unparseable.
            nsmgr.AddNamespace("epub", container.DocumentElement.Attributes["xmlns"].Value);

            // Only the first rootfile entry is used.
            XmlNode rootfile_node = container.DocumentElement.SelectSingleNode("epub:rootfiles/epub:rootfile", nsmgr);
            rootFile = rootfile_node.Attributes["full-path"].Value;
            rootPath = Path.GetDirectoryName(rootFile);

            parseRootFile();
        }

        /// <summary>
        /// The local XmlDocument shadows the rootFile field, so the field holding the OPF path is
        /// reached as this.rootFile.
        /// </summary>
        private void parseRootFile()
        {
            // 2) Parse the root file
            XmlDocument rootFile = new XmlDocument();
            using XmlTextReader textReader = new XmlTextReader(GetBookFilePath(this.rootFile));
            textReader.DtdProcessing = DtdProcessing.Ignore;
            rootFile.Load(textReader);
            nsmgr = new XmlNamespaceManager(rootFile.NameTable);
            nsmgr.AddNamespace("epub", rootFile.DocumentElement.Attributes["xmlns"].Value);
            metadataNode = rootFile.DocumentElement.SelectSingleNode("epub:metadata", nsmgr);
            manifest = rootFile.DocumentElement.SelectSingleNode("epub:manifest", nsmgr);
            // spine must be set before parseToc runs; the constructor's catch uses it to tell a
            // readable book from a broken one.
            spine = rootFile.DocumentElement.SelectSingleNode("epub:spine", nsmgr);

            // The spine's toc attribute names the NCX manifest item; without it, this throws and
            // the book opens with no chapters.
            string itemId = spine.Attributes["toc"].Value;
            parseToc(itemId);
        }

        /// <summary>
        /// Empties the book folder of every file and subfolder but leaves the folder itself.
        /// </summary>
        private void deleteTempFiles()
        {
            DirectoryInfo dir = new DirectoryInfo(tempPath);
            foreach (FileInfo file in dir.GetFiles())
            {
                file.Delete();
            }
            foreach (DirectoryInfo subDirectory in dir.GetDirectories())
            {
                subDirectory.Delete(true);
            }
        }

        public void parseToc(string itemId)
        {
            // 3) From the manifest find the file that contains the toc
            XmlNode tocItem = manifest.SelectSingleNode("epub:item[@id='" + itemId + "']", this.nsmgr);
            // An id with no matching manifest item makes tocItem null and this line throw.
            string tocHref = tocItem.Attributes["href"].Value;

            // Only an exact match with the fixed identifier counts as the Bible. That book's TOC
            // is then read from bibletoc.ncx in the storage root instead of from the archive.
            string bibleId = this.getId();
            bible = false;
            if (bibleId == "urn:uuid:D86EC1BA-DCA2-4A6C-8680-D760CCF913D8") {
                bible = true;
            } 

            string fullPath = "";
            if (bible)
            {
                var location = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments);
                // When bookStorage is absolute, the Path.Combine with tempPath below returns this
                // path unchanged.
                fullPath = Path.Combine(bookStorage, "bibletoc.ncx");
            }
            else
            {
                // GetBookFilePath returns an absolute path, so combining it with tempPath below
                // leaves it as is.
                fullPath = GetBookFilePath(rootPath, tocHref);
            }
            // 4) Parse the toc file
            XmlDocument tocFile = new XmlDocument();

            using XmlTextReader textReader = new XmlTextReader(Path.Combine(tempPath, fullPath));
            textReader.DtdProcessing = DtdProcessing.Ignore;
            tocFile.Load(textReader);
            XmlNamespaceManager nsmgr = new XmlNamespaceManager(tocFile.NameTable);
            // NCX nodes are queried under the "toc" prefix bound to the document's default
            // namespace.
            nsmgr.AddNamespace("toc", tocFile.DocumentElement.Attributes["xmlns"].Value);

            // 5) Create a list of chapters for the toc and place in a list
            foreach (XmlNode node in tocFile.DocumentElement.SelectNodes("toc:navMap/toc:navPoint", nsmgr))
            {
                // Only top-level navPoints under navMap become chapters; nested ones are not read.
                // Each call appends to chapters without clearing it.
                Chapter chapter = new Chapter();
                // The id attribute, the navLabel text and the content element are required; any
                // missing one throws.
                chapter.Id = node.Attributes["id"].Value;
                if (node.Attributes["class"] != null)
                {
                    chapter.ClassName = node.Attributes["class"].Value;
                }
                chapter.Title = node.SelectSingleNode("toc:navLabel/toc:text", nsmgr).InnerText;
                // backgroundColor and textColor are optional child elements of navLabel; when
                // absent, the colour stays null.
                if (node.SelectSingleNode("toc:navLabel/toc:backgroundColor", nsmgr) != null)
                {
                    chapter.LabelColor = node.SelectSingleNode("toc:navLabel/toc:backgroundColor", nsmgr).InnerText;
                }
                else
                {
                    chapter.LabelColor = null;
                }
                if (node.SelectSingleNode("toc:navLabel/toc:textColor", nsmgr) != null)
                {
                    chapter.TextColor = node.SelectSingleNode("toc:navLabel/toc:textColor", nsmgr).InnerText;
                }
                else
                {
                    chapter.TextColor = null;
                }
                
                // src is kept exactly as written in the NCX.
                chapter.Src = node.SelectSingleNode("toc:content", nsmgr).Attributes["src"].Value;

                chapters.Add(chapter);
            }
        }

        /// <summary>
        /// Overwrites the book's BIBLE_01.xhtml in the OPF directory with the copy from the storage
        /// root; FileMode.Create truncates any existing file.
        /// </summary>
        public void replaceChapterFilesForBible()
        {   
            FileStream readStream = new FileStream(Path.Combine(bookStorage,"BIBLE_01.xhtml"), FileMode.Open, FileAccess.Read);
            FileStream writeStream = new FileStream(GetBookFilePath(rootPath, "BIBLE_01.xhtml"), FileMode.Create, FileAccess.Write);
            ReadWriteStream(readStream, writeStream);
        }

        /// <summary>
        /// Copies in 256-byte chunks until Read returns 0, then closes both streams, so callers
        /// must not use them afterwards.
        /// </summary>
        private void ReadWriteStream(Stream readStream, Stream writeStream)
        {

            int Length = 256;
            Byte[] buffer = new Byte[Length];
            int bytesRead = readStream.Read(buffer, 0, Length);
            // write the required bytes
            while (bytesRead > 0)
            {
                writeStream.Write(buffer, 0, bytesRead);
                bytesRead = readStream.Read(buffer, 0, Length);
            }
            readStream.Close();
            writeStream.Close();
        } 

        public Orm.CedictQuery.CharacterMode getLanguage() { 

            XmlNamespaceManager nsmgr = new XmlNamespaceManager(metadataNode.OwnerDocument.NameTable);
            // The dc prefix comes from an xmlns:dc attribute on the metadata element itself; if it
            // is not declared there, the lookup yields null and this throws.
            nsmgr.AddNamespace("dc", metadataNode.Attributes["xmlns:dc"].Value);
            XmlNode ch_node = metadataNode.SelectSingleNode("dc:language", nsmgr);
            string language;
            if (ch_node != null)
            {
                language = ch_node.InnerText;
            }
            else
            {
                language = "";
            }

            List<string> SimplifiedCodes = new List<string>();
            SimplifiedCodes.Add("zh-cn");

            // Matching is exact and case-sensitive. "zh-TW" gives Traditional, but "zh-tw" or
            // "zh-hant" fall through to Simplified, as does a missing language.
            if (SimplifiedCodes.Contains(language))
            {
                return Orm.CedictQuery.CharacterMode.Simplified;
            }

            List<string> TraditionalCodes = new List<string>();
            TraditionalCodes.Add("zh-Hant");
            TraditionalCodes.Add("zh-TW");
            TraditionalCodes.Add("yue-hant");

            if (TraditionalCodes.Contains(language))
            {
                return Orm.CedictQuery.CharacterMode.Traditional;
            }

            return Orm.CedictQuery.CharacterMode.Simplified;
        }

        public string getTitle()
        {
            XmlNamespaceManager nsmgr = new XmlNamespaceManager(metadataNode.OwnerDocument.NameTable);
            nsmgr.AddNamespace("dc", metadataNode.Attributes["xmlns:dc"].Value);
            // The first dc:title is returned; a book without one throws.
            XmlNode titleNode = metadataNode.SelectSingleNode("dc:title", nsmgr);

            return titleNode.InnerText;
        }

        public string getId()
        {
            XmlNamespaceManager nsmgr = new XmlNamespaceManager(metadataNode.OwnerDocument.NameTable);
            nsmgr.AddNamespace("dc", metadataNode.Attributes["xmlns:dc"].Value);
            // The first dc:identifier is returned. The constructor uses it to name the renamed
            // folder, and parseToc uses it to detect the Bible.
            XmlNode idNode = metadataNode.SelectSingleNode("dc:identifier", nsmgr);

            return idNode.InnerText;
        }

        public String getImage()
        {
            // Get the image id
            XmlNode metaCover = metadataNode.SelectSingleNode("epub:meta[@name='cover']", nsmgr);
            if (metaCover != null)
            {
                string imageId = metaCover.Attributes["content"].Value;

                // Get the path to the image
                string imageHref = GetHrefFromManifest(imageId);

                // Load the image into memory
                return System.Convert.ToBase64String(File.ReadAllBytes(GetBookFilePath(rootPath, imageHref)));
            }
            return null;
        }

        /// <summary>
        /// Walks the spine's child nodes in order and returns the first whose idref equals Id, or
        /// -1. The index is what GetPageFromSpine and GetHrefFromSpine accept.
        /// </summary>
        public int GetPositionFromSpine(string Id)
        {
            for (int i = 0; i < spine.ChildNodes.Count; i++)
            {
                if (spine.ChildNodes[i].Attributes["idref"].Value == Id)
                {
                    return i;
                }
            }

            return -1;
        }

        public int GetPositionFromSpineBySrc(string src)
        {
            // src must equal a manifest href exactly, so "Text/ch1.xhtml#p3" finds no item and
            // gives -1.
            string id = GetIdFromManifest(src);
            if (id != null)
            {
                return GetPositionFromSpine(id);
            }
            return -1;
        }

        public string GetPageFromSpine(int index)
        {
            // There is no bounds check: an index past the end makes Item return null and this line
            // throw.
            string id = spine.ChildNodes.Item(index).Attributes["idref"].Value;

            return GetPageFromManifest(id);
        }

        public string GetHrefFromSpine(int index)
        {
            // An index at or past the spine's end returns null instead of throwing.
            if (spine.ChildNodes.Count > index)
            {
                string id = spine.ChildNodes.Item(index).Attributes["idref"].Value;

                return GetHrefFromManifest(id);
            }
            return null;
        }

        public string GetPageFromManifest(string id)
        {
            // The id is placed inside single quotes in the XPath, so an id containing an
            // apostrophe makes the query invalid.
            string chapterHref = manifest.SelectSingleNode("epub:item[@id='" + id + "']", nsmgr).Attributes["href"].Value;

            return GetPageAsHtml(Path.Combine(rootPath, chapterHref));
        }

        public string GetHrefFromManifest(string id)
        {
            return manifest.SelectSingleNode("epub:item[@id='" + id + "']", nsmgr).Attributes["href"].Value;
        }

        public string GetIdFromManifest(string href)
        {
            // Returns null when no item has this exact href, unlike GetHrefFromManifest, which
            // throws on a missing id.
            XmlNode node = manifest.SelectSingleNode("epub:item[@href='" + href + "']", nsmgr);
            if (node != null)
            {
                return node.Attributes["id"].Value;
            }
            return null;
        }

        /// <summary>
        /// relativePath is resolved against the book folder, not the OPF directory, so callers must
        /// include rootPath.
        /// </summary>
        public string GetPageAsHtml(string relativePath)
        {

            XmlDocument doc = new XmlDocument();
            using XmlTextReader textReader = new XmlTextReader(GetBookFilePath(relativePath));
            textReader.DtdProcessing = DtdProcessing.Ignore;
            doc.Load(textReader);

            // Only the root element's markup is returned, which drops the XML declaration and any
            // doctype.
            return doc.DocumentElement.OuterXml;
        }

        /// <summary>
        /// Returns the file's raw text, with the path again relative to the book folder.
        /// </summary>
        public string GetPage(string relativePath)
        {
            StreamReader file = new StreamReader(GetBookFilePath(relativePath));
            string content = file.ReadToEnd();
            file.Close();

            return content;
        }

        /// <summary>
        /// The flag is set only in parseToc and stays false if parsing stopped before the
        /// identifier check.
        /// </summary>
        public bool IsBible() {
            return bible;
        }
    }
}
