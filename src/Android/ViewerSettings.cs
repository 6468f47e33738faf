/*
 * Reads the page settings from the default shared preferences, where the settings screen built
 * from Resource.Xml.preferences stores them, and turns them into a script that restyles the page.
 */
using Android.Content;
using Android.Preferences;

namespace Android
{
    /// <summary>
    /// The page settings that ViewerSettingsActivity shows.
    /// </summary>
    class ViewerSettings
    {
        private ISharedPreferences prefs;

        public ViewerSettings(Context context)
        {
            prefs = PreferenceManager.GetDefaultSharedPreferences(context);
        }

        public bool GetAutoAnnotate()
        {
            // True when the user has never set it.
            return prefs.GetBoolean("autoAnnotate", true);
        }

        /// <summary>
        /// JS that puts the text size and pinyin colour into the page's custom style element.
        /// </summary>
        public string GetAsJs()
        {
            // With nothing set, this gives font-size 100% and colour #808080; the CSS is placed
            // inside a single-quoted script string.
            string css = ".ca-word { font-size: " + prefs.GetInt("textSize", 100) + "%; } "
                + ".ca-pinyin { color: " + prefs.GetString("pinyinColor", "#808080") + "; }";
            // The script changes nothing when the page has no ca-customStyles element.
            return "(function() { var style = document.getElementById('ca-customStyles');"
                + " if (style) { style.innerHTML = '" + css + "'; } })();";
        }
    }

    [Android.App.Activity(Label = "Settings")]
    public class ViewerSettingsActivity : PreferenceActivity
    {
        protected override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            AddPreferencesFromResource(Resource.Xml.preferences);
        }
    }
}
