/*
 * Writes a word list to a tab-separated text file that overwrites any existing file. The first
 * line is a title: the category name when one is given, otherwise a fixed list title. The method
 * returns the path it was given.
 */
using SharedCode.Orm;
using System.Collections.Generic;
using System.IO;

namespace SharedCode
{
    class FlashCards
    {
        public FlashCards()
        {

        }

        public string Export(string output, List<Entry> words, string CategoryName = null)
        {
            string line;
            using (var fileStream = new System.IO.StreamWriter(output, false))
            {
                if (CategoryName != null)
                {
                    fileStream.WriteLine("// " + CategoryName);
                }
                else
                {
                    fileStream.WriteLine("// 3lines Word List");
                }
                foreach (var word in words)
                {
                    // Each word becomes three tab-separated fields: simplified form, toned pinyin
                    // and definition.
                    line = word.Simplified + "\t" + word.PinyinWithTone + "\t" + word.Definition ;
                    fileStream.WriteLine(line);
                }
                fileStream.Close();
            }
            return output;

        }
    }
}
