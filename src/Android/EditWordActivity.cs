/*
 * Lets the user choose among the dictionary entries of one Chinese word and hands the choice back
 * to the activity that launched it. OnCreate reads the word and an optional link from intent
 * extras, loads the word's entries from the shared CedictQuery and lists them through
 * EntriesAdapter. Every exit path builds a fresh result Intent, sets Result.Ok and finishes:
 * tapping an entry, the separate, combine and link buttons, a definition added through the dialog,
 * and Back. The caller tells these actions apart only by which extras are present.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using SharedCode.Orm;
using Android.Support.V7.App;
using SharedCode;

namespace Android
{
    /// <summary>
    /// SingleTop reuses the instance already on top of the stack instead of creating a second one
    /// when it is launched again.
    /// </summary>
    [Activity(Label = "Edit Entry", LaunchMode = Android.Content.PM.LaunchMode.SingleTop)]
    public class EditWordActivity : AppCompatActivity, IHandleDefChange
    {
        private CedictQuery cedictQuery;
        private SQLite.SQLiteConnection db;
        private Word word;
        private Annotater annotater;
        private EntriesAdapter adapter;
        private String chinese;
        private String link;
        private List<Entry> entries;
        /// <summary>
        /// Set only by OnDefAdded; once true, tapping an entry returns just the "defAdded" flag
        /// instead of the formatted word.
        /// </summary>
        private bool defAdded = false;

        /// <summary>
        /// Extra keys the launching intent must use: INPUT_WORD carries the Chinese text,
        /// INPUT_LINK an optional link that may be absent.
        /// </summary>
        public const String INPUT_WORD = "chineseWord";
        public const String INPUT_LINK = "link";

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            cedictQuery = AndroidApp.cedictQuery;
            annotater = new Annotater(cedictQuery);

            chinese = Intent.GetStringExtra(INPUT_WORD);
            link = Intent.GetStringExtra(INPUT_LINK);
            SetContentView(Resource.Layout.activity_edit_word);

            FindViewById<TextView>(Resource.Id.txtChinese).Text = chinese;
            Button txtLink = FindViewById<Button>(Resource.Id.txtBrowser);
            txtLink.Text = "Go to Link";
            // Without a link the button is hidden, so TxtLink_Click never runs with a null link.
            if(link != null)
                txtLink.Click += TxtLink_Click;
            else
                txtLink.Visibility = ViewStates.Gone;

            word = cedictQuery.getWord(chinese, true);
            entries = word.Entries;
            adapter = new EntriesAdapter(this, entries, cedictQuery);

            ListView listView = FindViewById<ListView>(Resource.Id.list);
            listView.Adapter = adapter;
            listView.ItemClick += ListView_ItemClick;

            Button btnSeparate = FindViewById<Button>(Resource.Id.btnSeparate);
            btnSeparate.Click += (object o, EventArgs e) =>
            {
                Intent returnIntent = new Intent();
                returnIntent.PutExtra("separateWord", word.Text);
                SetResult(Result.Ok, returnIntent);
                Finish();
            };

            Button btnCombine = FindViewById<Button>(Resource.Id.btnCombine);
            btnCombine.Click += (object o, EventArgs e) =>
            {
                Intent returnIntent = new Intent();
                returnIntent.PutExtra("combineWord", word.Text);
                SetResult(Result.Ok, returnIntent);
                Finish();
            };
        }

        private void ListView_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // The row's Defintion is copied onto the entry before formatting, so the returned text
            // uses the row's definition rather than the one loaded with the entry.
            AdapterRow row = (AdapterRow)adapter.GetItem(e.Position);
            Entry entry = adapter.GetEntry(e.Position);

            // Records the tapped entry as primary for its simplified headword, keyed by its Id,
            // before any result is returned.
            cedictQuery.setPrimary(entry.Simplified, entry.Id);

            Intent returnIntent = new Intent();
            if (!defAdded)
            {
                returnIntent.PutExtra("word", word.Text);
                entry.Definition = row.Defintion;
                String formattedWord = annotater.formatWord(entry, cedictQuery.currentCharacterMode);
                returnIntent.PutExtra("formattedWord", formattedWord);
                SetResult(Result.Ok, returnIntent);
                Finish();
                return;
            }
            else
            {
                returnIntent.PutExtra("defAdded", true);
                SetResult(Result.Ok, returnIntent);
                Finish();
            }
        }

        private void TxtLink_Click(object sender, EventArgs e)
        {
            Intent returnIntent = new Intent();
            returnIntent.PutExtra("goToLink", link);
            SetResult(Result.Ok, returnIntent);
            Finish();
        }

        public override bool OnPrepareOptionsMenu(IMenu menu)
        {
            // Clearing first keeps repeated preparation from adding the menu items twice.
            menu.Clear();
            MenuInflater.Inflate(Resource.Menu.edit_entry_menu, menu);
            return base.OnPrepareOptionsMenu(menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            int menu_itemId = item.ItemId;
            if(menu_itemId == Resource.Id.add_definition) {
                FragmentTransaction ft = FragmentManager.BeginTransaction();

                // An existing dialog with the same tag is removed in the same transaction, so at
                // most one add-definition dialog is shown; AddToBackStack lets Back dismiss the
                // dialog before leaving the activity.
                Fragment prev = FragmentManager.FindFragmentByTag("dialog");

                if (prev != null)
                {
                    ft.Remove(prev);
                }
                ft.AddToBackStack(null);

                AddWordFragment.newInstance(word.Text).Show(ft, "dialog");

                return true;
            }
            return base.OnOptionsItemSelected(item);
        }

        public void OnDefAdded(string headWord)
        {
            // Invoked through IHandleDefChange once a definition is added: the word is re-read and
            // the adapter refreshed, then the primary entry of headWord is formatted and returned.
            word = cedictQuery.getWord(chinese, true);
            entries = word.Entries;
            adapter.setEntries(entries);
            defAdded = true;

            Entry primary = cedictQuery.getPrimaryEntry(headWord);
            Intent returnIntent = new Intent();
            returnIntent.PutExtra("word", word.Text);
            String formattedWord = annotater.formatWord(primary, cedictQuery.currentCharacterMode);
            returnIntent.PutExtra("formattedWord", formattedWord);
            SetResult(Result.Ok, returnIntent);
            Finish();
        }

        public override void OnBackPressed()
        {
            Intent returnIntent = new Intent();
            returnIntent.PutExtra("word", word.Text);
            // Back still returns a result, with the current primary entry formatted and singleOnly
            // set; SetResult must come before base.OnBackPressed, which finishes the activity.
            Entry primary = cedictQuery.getPrimaryEntry(word.Text);
            String formattedWord = annotater.formatWord(primary, cedictQuery.currentCharacterMode);
            returnIntent.PutExtra("formattedWord", formattedWord);
            returnIntent.PutExtra("singleOnly", true);
            SetResult(Result.Ok, returnIntent);
            base.OnBackPressed();
        }
    }

    interface IHandleDefChange
    {
        void OnDefAdded(String headWord);
    }
}
