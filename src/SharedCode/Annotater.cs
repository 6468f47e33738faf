using System;
using System.Text;
using SharedCode.Orm;

namespace SharedCode
{
    /// <summary>
    /// Writes each Chinese word of a piece of HTML as three lines: characters, pinyin with tone
    /// marks and definition. Tags, other text and words not in the dictionary stay as they are.
    /// </summary>
    public class Annotater
    {
        const int MAX_WORD_LENGTH = 8;

        /// <summary>
        /// Set when the text already marks its words with separators: each piece between them
        /// is then one word.
        /// </summary>
        public bool usesWordSeparators;

        private CedictQuery cedict;

        public Annotater(CedictQuery query)
        {
            cedict = query;
        }

        public string Annotate(string html)
        {
            var result = new StringBuilder();
            int i = 0;
            while (i < html.Length)
            {
                int end = i + 1;
                if (html[i] == '<')
                {
                    end = html.IndexOf('>', i) + 1;
                    end = end == 0 ? html.Length : end;
                    result.Append(html, i, end - i);
                }
                else if (isChinese(html[i]))
                {
                    while (end < html.Length && isChinese(html[end]))
                    {
                        end++;
                    }
                    annotateRun(html.Substring(i, end - i), result);
                }
                else
                {
                    result.Append(html[i]);
                }
                i = end;
            }
            return result.ToString();
        }

        private static bool isChinese(char c)
        {
            return (c >= '\u4E00' && c <= '\u9FFF') || (c >= '\u3400' && c <= '\u4DBF');
        }

        /// <summary>
        /// Splits a run of Chinese characters into the longest words the dictionary holds.
        /// </summary>
        private void annotateRun(string run, StringBuilder result)
        {
            if (usesWordSeparators)
            {
                Entry word = cedict.getPrimaryEntry(run);
                result.Append(word == null ? run : formatWord(word, cedict.currentCharacterMode));
                return;
            }
            int position = 0;
            while (position < run.Length)
            {
                int length = Math.Min(MAX_WORD_LENGTH, run.Length - position);
                Entry entry = cedict.getPrimaryEntry(run.Substring(position, length));
                while (entry == null && length > 1)
                {
                    length--;
                    entry = cedict.getPrimaryEntry(run.Substring(position, length));
                }
                result.Append(entry == null ? run.Substring(position, 1) : formatWord(entry, cedict.currentCharacterMode));
                position += length;
            }
        }

        /// <summary>
        /// The three-line markup of one word; only the definition's first sense is shown.
        /// </summary>
        public string formatWord(Entry entry, CedictQuery.CharacterMode mode)
        {
            string characters = mode == CedictQuery.CharacterMode.Traditional ? entry.Traditional : entry.Simplified;
            string[] senses = (entry.Definition ?? "").Split('/', StringSplitOptions.RemoveEmptyEntries);
            return "<span class=\"ca-word\" data-word=\"" + characters + "\">"
                + "<span class=\"ca-chars\">" + characters + "</span>"
                + "<span class=\"ca-pinyin\">" + escapeHtml(entry.PinyinWithTone) + "</span>"
                + "<span class=\"ca-def\">" + escapeHtml(senses.Length > 0 ? senses[0] : "") + "</span></span>";
        }

        private static string escapeHtml(string value)
        {
            return value.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;");
        }
    }
}
