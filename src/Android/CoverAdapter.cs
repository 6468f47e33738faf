/*
 * Shows each publication's title in a grid cell and records which positions are selected, so the
 * chosen books can be fetched together.
 */
using System.Collections.Generic;
using Android.App;
using Android.Views;
using Android.Widget;
using SharedCode;

namespace Android
{
    /// <summary>
    /// One grid cell per book, showing its title; keeps the cells checked for delete.
    /// </summary>
    public class CoverAdapter : BaseAdapter
    {
        private Activity activity;
        public List<Publication> publications;
        /// <summary>
        /// Positions in publications, not ids; they match the right books only while that list
        /// keeps its order.
        /// </summary>
        private List<int> selected = new List<int>();

        public CoverAdapter(Activity a, List<Publication> pubs)
        {
            activity = a;
            publications = pubs;
        }

        public override int Count
        {
            get { return publications.Count; }
        }

        public override Java.Lang.Object GetItem(int position)
        {
            return null;
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            TextView cell = convertView as TextView ?? new TextView(activity);
            cell.Text = publications[position].Title;
            return cell;
        }

        public List<Publication> getSelectedPublications()
        {
            // Maps each recorded position to its book in the order selected: with positions 2 and
            // 0, the result is the third book, then the first.
            return selected.ConvertAll(position => publications[position]);
        }

        public void addSelection(int position)
        {
            selected.Add(position);
        }

        public void removeSelection(int position)
        {
            // List<int>.Remove takes a value, so this drops the first matching position, not the
            // item at that index.
            selected.Remove(position);
        }

        public void clearSelection()
        {
            selected.Clear();
            NotifyDataSetChanged();
        }
    }
}
