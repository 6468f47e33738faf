using System;
using Android.Widget;

namespace Android
{
    //// View Holder used when re-using views.
    class ChapterViewHolder : Java.Lang.Object
    {


        /// <summary>
        /// Held as a view's tag so a recycled row can reach its text views without searching again.
        /// </summary>
        public TextView Title { get; set; }

        public TextView Pinyin { get; set; }
    }
}
