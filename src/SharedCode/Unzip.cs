/*
 * Extracts every entry of a zip archive into a folder, overwriting files already there.
 */
using System.IO.Compression;

namespace SharedCode
{
    public static class Unzip
    {
        public static void unzipFile(string zipPath, string folder)
        {
            ZipFile.ExtractToDirectory(zipPath, folder, true);
        }
    }
}
