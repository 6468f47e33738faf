/*
 * Lists dictionaries as rows with a radio button and a download or update icon. Tapping a row or
 * its button runs one of two paths. If the dictionary is missing or outdated, it is downloaded
 * with progress shown in that row, and the list is then reloaded from AndroidApp.cedictQuery. If
 * it is downloaded and current, the list is redrawn and DictionarySelected is raised.
 * selectedPosition, first taken from the dictionaries' IsSelected flags, decides which radio
 * button each redraw checks.
 */
using System;
using System.Collections.Generic;
using System.Net;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using SharedCode;
using SharedCode.Orm;

namespace Android
{
    public class DictionariesAdapter: BaseAdapter

    {
        Context context;
        private Activity activity;

        public List<LangDictionary> mDictionaries;
        public event EventHandler<DictionarySelectedEventArgs> DictionarySelected;

        /// <summary>
        /// Row whose radio button is checked; in the constructor the last dictionary flagged
        /// IsSelected wins, and it stays 0 if none is flagged.
        /// </summary>
        int selectedPosition = 0;

        public DictionariesAdapter(Activity a, List<LangDictionary> dictionaries)
        {
            activity = a;
            mDictionaries = dictionaries;
            int i = 0;
            foreach (LangDictionary d in mDictionaries)
            {
                if (d.IsSelected)
                {
                    selectedPosition = i;
                }
                i++;
            }
        }

        public void UpdateList(List<LangDictionary> dictionaries)
        {
            mDictionaries = dictionaries;

            this.NotifyDataSetChanged();
        }

        protected virtual void OnDictionarySelected(DictionarySelectedEventArgs e)
        {
            this.DictionarySelected?.Invoke(this, e);
        }

        public override int Count
        {
            get
            {
                return mDictionaries.Count;
            }
        }
        public override Java.Lang.Object GetItem(int position)
        {
            return null;
        }

        public override long GetItemId(int position)
        {
            return 0;
        }


        public void UpdateDownloadingDictionaryProgress(int progress)
        {

        }
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            LayoutInflater inflater = activity.LayoutInflater;

            // A position past the list returns convertView unchanged.
            if (position < mDictionaries.Count)
            {
                string name = mDictionaries[position].Name;
                // A new row is inflated on every call, so convertView is not reused and the Click
                // handlers below are attached to a fresh view each time.
                convertView = inflater.Inflate(Resource.Layout.DictionaryRow, null);
                TextView tv = (TextView)convertView.FindViewById(Resource.Id.tv_txt);
                RadioButton radioButton = (RadioButton)convertView.FindViewById(Resource.Id.rb_btn);
                var downloadImage = (ImageView)convertView.FindViewById(Resource.Id.download_image);
                radioButton.Checked = position == selectedPosition;

                // A dictionary that is downloaded but not latest gets the sync icon, and one not
                // downloaded gets the arrow. The icon is hidden only when the dictionary is both
                // downloaded and latest.
                if (mDictionaries[position].IsDownloaded && !mDictionaries[position].IsLatest)
                {
                    downloadImage.SetImageResource(Resource.Drawable.baseline_sync_black_18);
                }
                if (!mDictionaries[position].IsDownloaded)
                {
                    downloadImage.SetImageResource(Resource.Drawable.arrow);
                }
                if (!mDictionaries[position].IsDownloaded || !mDictionaries[position].IsLatest)
                {
                    downloadImage.Visibility = Android.Views.ViewStates.Visible;
                }
                else
                {
                    downloadImage.Visibility = Android.Views.ViewStates.Invisible;
                }

                tv.Text = name;
                // Both the button and the row carry the position as Tag, so the click handlers can
                // look the dictionary up in mDictionaries.
                radioButton.Tag = position;
                convertView.Tag = position;
                radioButton.Click += R_Click;
                convertView.Click += ConvertView_Click;

            }

            return convertView;
        }

        private void ConvertView_Click(object sender, EventArgs e)
        {
            View v1 = (View)sender;
            // The row's root view is passed on so OnRowSelectedAsync can find the progress bar
            // inside it.
            var MainLayout = (LinearLayout)v1;
            int tag = (int)(v1.Tag);
            LangDictionary D = this.mDictionaries[tag];
            this.OnRowSelectedAsync(MainLayout, D);
            // OnRowSelectedAsync runs synchronously only up to its first await, so on the download
            // path this line runs before the download finishes.
            selectedPosition = (int)v1.Tag;
        }

        void R_Click(object sender, System.EventArgs e)
        {
            View v1 = (View)sender;
            // The radio button sits two levels below the row's root, so Parent.Parent reaches the
            // same layout that a row click passes.
            var MainLayout = (LinearLayout)v1.Parent.Parent;
            int tag = (int)(v1.Tag);
            LangDictionary D = this.mDictionaries[tag];
            this.OnRowSelectedAsync(MainLayout, D);
            selectedPosition = (int)v1.Tag;
        }

        async void OnRowSelectedAsync(View mainLayout, LangDictionary dict)
        {

            // On this path the download runs, but DictionarySelected is not raised; only the list
            // is reloaded afterwards.
            if (!dict.IsDownloaded || !dict.IsLatest)
            {
                ProgressBar progress = mainLayout.FindViewById<ProgressBar>(Resource.Id.progressBar);
                progress.Visibility = Android.Views.ViewStates.Visible;
                SharedCode.Dictionaries d = new Dictionaries(AndroidApp.cedictQuery);
                d.DownloadProgressChange += (object s, DownloadProgressChangedEventArgs downloadProgArg) =>
                {
                    progress.Progress = downloadProgArg.ProgressPercentage;
                    // Once the reported percentage reaches 100, the bar switches to indeterminate
                    // while the awaited call has not yet returned.
                    if (progress.Progress == 100)
                    {
                        progress.Indeterminate = true;
                    }
                };
                try
                {
                    await d.DownloadAndInsertEntriesAsync(dict);
                    progress.Visibility = Android.Views.ViewStates.Invisible;
                }
                catch (Exception ex)
                {
                    // On failure the exception message is shown as a toast, and the list is still
                    // reloaded below.
                    Toast t = Android.Widget.Toast.MakeText(this.activity, ex.Message, ToastLength.Long);
                    t.Show();
                }
                // Reloads from the query so the rows pick up the new IsDownloaded and IsLatest
                // state.
                List<LangDictionary> nowDicts = AndroidApp.cedictQuery.getDictionaries();
                this.UpdateList(nowDicts);
            }
            else
            {
                this.NotifyDataSetChanged();

                DictionarySelectedEventArgs a = new DictionarySelectedEventArgs();
                a.Dictionary = dict;
                this.OnDictionarySelected(a);
            }
        }
    }
}
