namespace SharedCode
{
    public static class StringUtil
    {
        /// <summary>
        /// Text whose words are already split carries zero-width spaces between them.
        /// </summary>
        public const char WORD_SEPARATER = '\u200B';

        public static bool ContainsWordSeparater(string text)
        {
            return text != null && text.IndexOf(WORD_SEPARATER) >= 0;
        }
    }
}
