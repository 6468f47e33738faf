/*
 * Adapts a list of chapters to drawer rows, reusing each recycled row's text views through a
 * holder kept in the view's Tag.
 */
using System.Collections.Generic;
using Android.Views;
using Android.Widget;
using SharedCode;

namespace Android
{
    /// <summary>
    /// The drawer's chapter rows.
    /// </summary>
    class ChapterAdapter : BaseAdapter
    {
        /// <summary>
        /// Held, not copied: Count and GetView read the caller's list.
        /// </summary>
        private List<Chapter> chapters;

        public ChapterAdapter(List<Chapter> chapters)
        {
            this.chapters = chapters;
        }

        public override int Count
        {
            get { return chapters.Count; }
        }

        public override Java.Lang.Object GetItem(int position)
        {
            return null;
        }

        /// <summary>
        /// The row's position serves as its id.
        /// </summary>
        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            ChapterViewHolder holder;
            // A null convertView means there is no row to recycle, so one is inflated and its
            // views cached in a holder; otherwise the holder saved in Tag avoids the FindViewById
            // calls.
            if (convertView == null)
            {
                convertView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.ChapterRow, null);
                holder = new ChapterViewHolder();
                holder.Title = convertView.FindViewById<TextView>(Resource.Id.chapterTitle);
                holder.Pinyin = convertView.FindViewById<TextView>(Resource.Id.chapterPinyin);
                convertView.Tag = holder;
            }
            else
            {
                holder = (ChapterViewHolder)convertView.Tag;
            }
            holder.Title.Text = chapters[position].Title;
            return convertView;
        }
    }
}
