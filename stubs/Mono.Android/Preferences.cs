// Stand-in for Android.Preferences: preference screens read from the app's XML, shown as a list
// whose rows open a preference's dialog or toggle its check box.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Android.Preferences
{
    public static class PreferenceManager
    {
        /// <summary>
        /// The context is ignored and every caller gets the host's one shared store.
        /// </summary>
        public static ISharedPreferences GetDefaultSharedPreferences(Context context) => AndroidHost.Current.Preferences;
    }

    class XmlAttributes : IAttributeSet
    {
        internal XElement Element;

        public string GetAttributeValue(string namespaceUri, string name) => MenuInflater.Attr(Element, name);
    }

    public class Preference : Java.Lang.Object
    {
        private ISharedPreferences prefs => AndroidHost.Current.Preferences;

        public Preference(Context context) : this(context, null)
        {
        }

        public Preference(Context context, IAttributeSet attrs)
        {
            Context = context;
            Key = attrs?.GetAttributeValue(null, "key");
            Title = attrs?.GetAttributeValue(null, "title");
            Summary = attrs?.GetAttributeValue(null, "summary");
        }

        public Preference(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs)
        {
        }

        public Context Context { get; }
        public string Key { get; set; }
        public string Title { get; set; }
        public string Summary { get; set; }

        /// <summary>
        /// No listener is called and the change is always accepted, unlike Android, which returns
        /// what a registered change listener returns.
        /// </summary>
        protected bool CallChangeListener(Java.Lang.Object newValue) => true;
        protected bool PersistString(string value) => prefs.Edit().PutString(Key, value).Commit();
        protected bool PersistInt(int value) => prefs.Edit().PutInt(Key, value).Commit();
        protected string GetPersistedString(string defaultReturnValue) => prefs.GetString(Key, defaultReturnValue);
        protected int GetPersistedInt(int defaultReturnValue) => prefs.GetInt(Key, defaultReturnValue);

        protected virtual Java.Lang.Object OnGetDefaultValue(TypedArray a, int index) => null;

        protected virtual void OnSetInitialValue(bool restorePersistedValue, Java.Lang.Object defaultValue)
        {
        }

        internal void Initialise(string defaultValue)
        {
            // Only the preference's own defaultValue attribute is passed on, as the single value
            // of a typed array at index 0.
            OnSetInitialValue(prefs.Contains(Key), OnGetDefaultValue(new TypedArray { Value = defaultValue }, 0));
        }

        internal Action Changed;

        internal virtual void Click()
        {
        }
    }

    public class CheckBoxPreference : Preference
    {
        public CheckBoxPreference(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public bool Checked { get; private set; }

        protected override Java.Lang.Object OnGetDefaultValue(TypedArray a, int index) => a.GetString(index) == "true";

        protected override void OnSetInitialValue(bool restorePersistedValue, Java.Lang.Object defaultValue)
        {
            Checked = restorePersistedValue ? AndroidHost.Current.Preferences.GetBoolean(Key, false) : (bool)defaultValue;
        }

        internal override void Click()
        {
            Checked = !Checked;
            AndroidHost.Current.Preferences.Edit().PutBoolean(Key, Checked).Commit();
        }
    }

    public class DialogPreference : Preference
    {
        public DialogPreference(Context context) : base(context)
        {
        }

        public DialogPreference(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public DialogPreference(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected virtual View OnCreateDialogView() => null;

        protected virtual void OnBindDialogView(View view)
        {
        }

        protected virtual void OnDialogClosed(bool positiveResult)
        {
        }

        internal override void Click()
        {
            var dialog = new AlertDialog.Builder(Context).SetTitle(Title)
                .SetPositiveButton("OK", (s, e) => { OnDialogClosed(true); Changed(); })
                .SetNegativeButton("Cancel", (s, e) => OnDialogClosed(false)).Create();
            dialog.View = OnCreateDialogView();
            OnBindDialogView(dialog.View);
            dialog.Show();
        }
    }

    public class PreferenceActivity : Activity
    {
        private class PreferencesAdapter : BaseAdapter
        {
            internal readonly List<Preference> Preferences = new List<Preference>();

            public override int Count => Preferences.Count;
            public override Java.Lang.Object GetItem(int position) => Preferences[position];
            public override long GetItemId(int position) => position;

            public override View GetView(int position, View convertView, ViewGroup parent)
            {
                var preference = Preferences[position];
                string text = preference.Title + (preference.Summary == null ? "" : ": " + preference.Summary);
                return preference is CheckBoxPreference box ? new CheckBox(parent.Context) { Text = text, Checked = box.Checked } : new TextView(parent.Context) { Text = text };
            }
        }

        public void AddPreferencesFromResource(int preferencesResId)
        {
            var adapter = new PreferencesAdapter();
            // Only the root's direct child elements become rows, each turned into one preference
            // in order.
            foreach (var element in AndroidHost.Current.LoadXml("xml", preferencesResId).Root.Elements())
            {
                string name = element.Name.LocalName;
                Type type = name.Contains('.') ? AndroidHost.Current.AppType(name) : typeof(Preference).Assembly.GetType("Android.Preferences." + name);
                var preference = (Preference)Activator.CreateInstance(type, this, new XmlAttributes { Element = element });
                preference.Initialise(MenuInflater.Attr(element, "defaultValue"));
                preference.Changed = adapter.NotifyDataSetChanged;
                adapter.Preferences.Add(preference);
            }
            var list = new ListView(this) { Adapter = adapter };
            list.ItemClick += (s, e) =>
            {
                adapter.Preferences[e.Position].Click();
                adapter.NotifyDataSetChanged();
            };
            ContentView = list;
        }
    }
}
