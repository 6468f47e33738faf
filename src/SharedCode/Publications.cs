using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Xml;

namespace SharedCode
{
    public class Publication
    {
        /// <summary>
        /// The OPF's unique identifier; its part after the last ':' names the extracted folder
        /// (FolderName).
        /// </summary>
        public string Id { get; set; }
        public string FileName { get; set; }
        public string Title { get; set; }
    }

    /// <summary>
    /// The .epub files in the book folder.
    /// </summary>
    public class Publications
    {
        /// <summary>
        /// The book folder; the app sets it at start.
        /// </summary>
        public static string BookStorage = "";

        public List<Publication> getPublications()
        {
            var publications = new List<Publication>();
            if (!Directory.Exists(BookStorage))
            {
                return publications;
            }
            var files = Directory.GetFiles(BookStorage, "*.epub");
            System.Array.Sort(files);
            foreach (string file in files)
            {
                try
                {
                    publications.Add(readPublication(file));
                }
                catch (System.Exception)
                {
                    // A file that is no readable epub is not listed.
                }
            }
            return publications;
        }

        public Publication getPubByFileName(string fileName)
        {
            return getPublications().Find(p => p.FileName == fileName);
        }

        public void DeletePublication(Publication publication)
        {
            File.Delete(Path.Combine(BookStorage, publication.FileName));
            string name = FolderName(publication.Id);
            string folder = Path.Combine(BookStorage, name ?? "");
            if (name != null && Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
        }

        /// <summary>
        /// The name of a book's extracted folder: the part of its id after the last ':', cut to its
        /// last path segment so that the folder lies inside the book folder; null where that
        /// names no folder.
        /// </summary>
        public static string FolderName(string id)
        {
            string name = Path.GetFileName(id.Substring(id.LastIndexOf(':') + 1).TrimEnd('/'));
            return name == "" || name == "." || name == ".." ? null : name;
        }

        private static Publication readPublication(string file)
        {
            using (ZipArchive zip = ZipFile.OpenRead(file))
            {
                XmlDocument container = loadXml(zip, "META-INF/container.xml");
                string opfPath = container.GetElementsByTagName("rootfile")[0].Attributes["full-path"].Value;
                XmlDocument opf = loadXml(zip, opfPath);
                string uniqueId = opf.DocumentElement.GetAttribute("unique-identifier");
                string id = null;
                foreach (XmlElement identifier in opf.GetElementsByTagName("identifier", "http://purl.org/dc/elements/1.1/"))
                {
                    if (id == null || identifier.GetAttribute("id") == uniqueId)
                    {
                        id = identifier.InnerText.Trim();
                    }
                }
                var title = opf.GetElementsByTagName("title", "http://purl.org/dc/elements/1.1/");
                return new Publication
                {
                    Id = id,
                    FileName = Path.GetFileName(file),
                    Title = title.Count > 0 ? title[0].InnerText.Trim() : Path.GetFileNameWithoutExtension(file)
                };
            }
        }

        private static XmlDocument loadXml(ZipArchive zip, string path)
        {
            var document = new XmlDocument { XmlResolver = null };
            using (var stream = zip.GetEntry(path).Open())
            {
                document.Load(stream);
            }
            return document;
        }
    }
}
