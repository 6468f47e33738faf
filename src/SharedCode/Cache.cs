using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace SharedCode
{
    /// <summary>
    /// Annotated copies of pages in the cache folder. A copy's file name encodes the page's URL,
    /// and a base element in the copy keeps the page's relative links pointing at the original.
    /// </summary>
    public class Cache
    {
        /// <summary>
        /// The cache folder; the app sets it at start.
        /// </summary>
        public static string Folder = "";

        private static string stripAnchor(string url)
        {
            return url.Split('#')[0];
        }

        private static string cachePath(string url)
        {
            string name = Convert.ToBase64String(Encoding.UTF8.GetBytes(stripAnchor(url))).Replace('/', '_');
            return Path.Combine(Folder, name + ".html");
        }

        public static bool hasCachedPage(string url)
        {
            return File.Exists(cachePath(url));
        }

        public static string getCachedPageUrl(string url)
        {
            return "file://" + cachePath(url);
        }

        public static bool isCachedPage(string url)
        {
            return url != null && url.StartsWith("file://" + Path.Combine(Folder, ""), StringComparison.Ordinal);
        }

        public static string getNonCachedPageUrl(string cachedUrl)
        {
            string name = Path.GetFileNameWithoutExtension(stripAnchor(cachedUrl));
            return Encoding.UTF8.GetString(Convert.FromBase64String(name.Replace('_', '/')));
        }

        public static void deleteCachedPage(string cachedUrl)
        {
            File.Delete(stripAnchor(cachedUrl).Substring("file://".Length));
        }

        /// <summary>
        /// Keeps an annotated page; url may be the page's own or its cached copy's.
        /// </summary>
        public static void savePage(string url, string html)
        {
            if (isCachedPage(url))
            {
                url = getNonCachedPageUrl(url);
            }
            html = Regex.Replace(html, "<base [^>]*>", "");
            html = new Regex("<head[^>]*>").Replace(html, "$0<base href=\"" + stripAnchor(url) + "\">", 1);
            Directory.CreateDirectory(Folder);
            File.WriteAllText(cachePath(url), html);
        }
    }
}
