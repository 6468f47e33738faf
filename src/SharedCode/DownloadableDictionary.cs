/*
 * A plain record of public fields naming a dictionary file and its integer version.
 */
using System;

namespace SharedCode
{
    public class DownloadableDictionary
    {
        public string Code;
        public string Name;
        public string Filename;
        public int Version;
        public string Pronunciation;
    }
}
