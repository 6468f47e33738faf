/*
 * A looked-up text and its entries, in the order getWord returns them.
 */
using System.Collections.Generic;

namespace SharedCode.Orm
{
    public class Word
    {
        public string Text { get; set; }
        public List<Entry> Entries { get; set; }
    }
}
