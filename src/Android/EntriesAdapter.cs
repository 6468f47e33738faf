/*
 * Turns word entries into one list row per sense, each row pairing the entry with one
 * slash-separated part of its definition, and draws each row as its tone-marked pinyin, the sense
 * and a mark for the user's own entries.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Views;
using Android.Widget;
using SharedCode.Orm;

namespace Android
{
    /// <summary>
    /// One row for each sense of a word's entries.
    /// </summary>
    class EntriesAdapter : BaseAdapter
    {
        private Activity activity;
        private CedictQuery cedictQuery;
        private List<AdapterRow> rows = new List<AdapterRow>();

        public EntriesAdapter(Activity activity, List<Entry> entries, CedictQuery cedictQuery)
        {
            this.activity = activity;
            this.cedictQuery = cedictQuery;
            setEntries(entries);
        }

        public void setEntries(List<Entry> entries)
        {
            // The rows are rebuilt from scratch and the list view refreshed, so setEntries can
            // replace the shown word at any time.
            rows.Clear();
            foreach (Entry entry in entries)
            {
                // Empty parts are dropped: "/to eat/food/" gives two rows, and an entry with an
                // empty definition gives none.
                foreach (string sense in entry.Definition.Split('/', StringSplitOptions.RemoveEmptyEntries))
                {
                    rows.Add(new AdapterRow { Entry = entry, Defintion = sense });
                }
            }
            NotifyDataSetChanged();
        }

        public Entry GetEntry(int position)
        {
            return rows[position].Entry;
        }

        public override int Count
        {
            get { return rows.Count; }
        }

        public override Java.Lang.Object GetItem(int position)
        {
            return rows[position];
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            TextView row = convertView as TextView ?? new TextView(activity);
            AdapterRow item = rows[position];
            row.Text = item.Entry.PinyinWithTone + "  " + item.Defintion + (item.Entry.IsUser ? "  (yours)" : "");
            return row;
        }
    }

    /// <summary>
    /// A Java object, so GetItem can hand a row back through the Java-facing adapter API.
    /// </summary>
    class AdapterRow : Java.Lang.Object
    {
        public Entry Entry;
        public string Defintion;
    }
}
