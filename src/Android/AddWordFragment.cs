/*
 * Shows a dialog that collects pinyin and a definition for one word and inserts them as a user
 * entry of the current dictionary. newInstance stores the word in the fragment's arguments;
 * OnCreateDialog reads it back and, on Save, fills both character forms and tells the hosting
 * activity.
 */
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using SharedCode;
using SharedCode.Orm;

namespace Android
{
    /// <summary>
    /// Asks for the pinyin and definition of a word and saves them as the user's own entry.
    /// </summary>
    public class AddWordFragment : DialogFragment
    {
        /// <summary>
        /// The word goes into Arguments rather than a field, so the platform can rebuild the
        /// fragment with it.
        /// </summary>
        public static AddWordFragment newInstance(string word)
        {
            var fragment = new AddWordFragment();
            var args = new Bundle();
            args.PutString("word", word);
            fragment.Arguments = args;
            return fragment;
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            string word = Arguments.GetString("word");
            View view = LayoutInflater.From(Activity).Inflate(Resource.Layout.add_word, null);
            return new AlertDialog.Builder(Activity)
                .SetTitle("Add a definition for " + word)
                .SetView(view)
                .SetPositiveButton("Save", (sender, e) =>
                {
                    CedictQuery cedictQuery = AndroidApp.cedictQuery;
                    // The word is taken to be in the current mode and the other form is converted,
                    // so look-ups find the entry in either mode.
                    var traditional = cedictQuery.currentCharacterMode == CedictQuery.CharacterMode.Traditional;
                    cedictQuery.insertEntry(new Cedict
                    {
                        Simplified = traditional ? Pinyin.convertTradToSimp(word) : word,
                        Traditional = traditional ? word : Pinyin.convertSimpToTrad(word),
                        Pinyin = view.FindViewById<EditText>(Resource.Id.pinyin).Text,
                        Definition = view.FindViewById<EditText>(Resource.Id.definition).Text,
                        DictId = cedictQuery.getCurrentDictionary().Code,
                        IsUser = true
                    });
                    ((IHandleDefChange)Activity).OnDefAdded(word);
                })
                .SetNegativeButton("Cancel", (sender, e) => { })
                .Create();
        }
    }
}
