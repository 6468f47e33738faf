/*
 * Saves user-added entries to a comma-separated file and loads a tab-separated dictionary download
 * into the database through the CedictQuery given at construction. Import works inside one
 * transaction opened on that query. It first deletes every entry for the dictionary's code, then
 * inserts one row per line and commits. If reading the stream fails, it rolls back and rethrows.
 * ImportAsync runs Import on a thread-pool task.
 */
using SharedCode.Orm;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace SharedCode
{
    class DictionaryEntriesIO
    {
        /// <summary>
        /// Each import line is split on tabs and read by these column positions, so a usable line
        /// needs at least five fields.
        /// </summary>
        private const char WORD_DELIMETER = '\t';
        private const int TRADITIONAL_HANJA_COLUMN = 0;
        private const int SIMPLIFIED_HANJA_COLUMN = 1;
        private const int PRONUNCIATION_COLUMN = 2;
        private const int DEFINITION_COLUMN = 3;
        private const int FREQ_COLUMN = 4;

        private CedictQuery cedict;
        public DictionaryEntriesIO(CedictQuery query)
        {
            cedict = query;
        }

        public string Export(string output)
        {

            string line;
            using (var fileStream = new System.IO.StreamWriter(output, false))
            {
                List<Entry> userEntries = cedict.getAllUserEntries();
                // The marker line is written only when there is at least one user entry, so an
                // empty export leaves an empty file.
                if (userEntries.Count > 0)
                {
                    fileStream.WriteLine("#USER ENTRIES#");
                }
                foreach (var entry in userEntries)
                {
                    String[] words = new String[] {
                        entry.Simplified,
                        entry.Definition,
                        entry.Pinyin,
                        entry.IsPrimary? "true" : "false"
                    };
                    // Fields are written in the order simplified, definition, pinyin, primary
                    // flag, which is not the import column order.
                    line = String.Join(",", words);
                    fileStream.WriteLine(line);
                }
                fileStream.Close();
            }
            return output;

        }

        public Task ImportAsync(LangDictionary downloadedDict, Stream file)
        {
            return Task.Run(() => Import(downloadedDict, file));
        }

        public void Import(LangDictionary downloadedDict, Stream file)
        {
            int lineNum = 1;
            cedict.BeginTransaction();
            // This runs after BeginTransaction, so it belongs to the same transaction that Commit
            // or Rollback ends.
            cedict.DeleteAllEntries(downloadedDict.Code);
            try
            {
                using (StreamReader sr = new StreamReader(file, false))
                {

                    // This discards the first line of the stream.
                    sr.ReadLine();
                    String[] pullEntries;
                    while (sr.Peek() >= 0)
                    {
                        try
                        {
                            // A failing line is skipped and the loop continues with the next line,
                            // for example one with fewer than five tab-separated fields or a
                            // frequency that is not an integer.
                            pullEntries = sr.ReadLine().Split(WORD_DELIMETER);
                            ImportDownloadedEntry(downloadedDict.Code, pullEntries);
                        }
                        catch (Exception)
                        {

                        }
                        ++lineNum;
                    }

                    sr.Close();
                }
                cedict.Commit();
            }
            catch (Exception ex)
            {
                cedict.Rollback();
                throw ex;
            }
        }

        /// <summary>
        /// Builds a non-user Cedict row tagged with the dictionary code and inserts it. Index or
        /// parse errors go up to Import's per-line catch.
        /// </summary>
        private void ImportDownloadedEntry(string DictId, string[] values)
        {
            var Traditional = values[TRADITIONAL_HANJA_COLUMN];
            var Simplified = values[SIMPLIFIED_HANJA_COLUMN];
            var Pinyin = values[PRONUNCIATION_COLUMN];
            var Definition = values[DEFINITION_COLUMN];
            var Freq = values[FREQ_COLUMN];
            if (Simplified != null && 
                Pinyin != null && 
                Definition != null)
            {
                Cedict entry = new Cedict();
                entry.Simplified = Simplified;
                entry.Traditional = Traditional;
                entry.Pinyin = Pinyin;
                entry.Definition = Definition;
                entry.Freq = int.Parse(Freq);
                entry.DictId = DictId;
                entry.IsUser = false;
                cedict.insertEntry(entry);
            }
        }

    }
}
