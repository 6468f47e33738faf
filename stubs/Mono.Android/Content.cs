// Stand-in for Android.Content and Android.Content.Res: contexts, intents, preferences kept in a
// file in the data folder, the clipboard, and the app's string resources and assets.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.App;
using Android.OS;

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public const string ClipboardService = "clipboard";
        public const string PrintService = "print";

        public Res.Resources Resources => AndroidHost.Current.Resources;
        public Res.AssetManager Assets => AndroidHost.Current.Assets;
        public ContentResolver ContentResolver => new ContentResolver();
        public Java.IO.File FilesDir => new Java.IO.File(Path.Combine(AndroidHost.Current.DataFolder, "files"));
        public Java.IO.File CacheDir => new Java.IO.File(Path.Combine(AndroidHost.Current.DataFolder, "cache"));

        public Java.Lang.Object GetSystemService(string name)
        {
            // Any name other than the clipboard gives the PrintManager; Android returns null for a
            // name that is not a system service.
            return name == ClipboardService ? AndroidHost.Current.Clipboard : AndroidHost.Current.Printer;
        }

        public void StartActivity(Intent intent)
        {
            AndroidHost.Current.StartActivity(intent, null, -1);
        }

        public void StartActivity(Type type)
        {
            StartActivity(new Intent(this, type));
        }
    }

    public class ContentResolver
    {
        /// <summary>
        /// Every URI fails with FileNotFoundException here; Android opens the content the URI
        /// names.
        /// </summary>
        public Stream OpenInputStream(Android.Net.Uri uri) => throw new FileNotFoundException();
    }

    [Flags]
    public enum ActivityFlags
    {
        NewTask = 0x10000000,
        ClearTask = 0x8000
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionProcessText = "android.intent.action.PROCESS_TEXT";
        public const string CategoryDefault = "android.intent.category.DEFAULT";
        public const string ExtraProcessText = "android.intent.extra.PROCESS_TEXT";

        internal Type Component;
        internal ActivityFlags Flags;

        public Intent()
        {
        }

        public Intent(string action)
        {
            Action = action;
        }

        public Intent(Context context, Type type)
        {
            Component = type;
        }

        public string Action { get; set; }
        public Bundle Extras { get; } = new Bundle();
        public Android.Net.Uri Data { get; set; }

        public Intent PutExtra(string name, string value)
        {
            Extras.PutString(name, value);
            return this;
        }

        public Intent PutExtra(string name, bool value)
        {
            Extras.PutBoolean(name, value);
            return this;
        }

        public Intent SetFlags(ActivityFlags flags)
        {
            Flags = flags;
            return this;
        }

        public string GetStringExtra(string name) => Extras.GetString(name);
        public string GetCharSequenceExtra(string name) => Extras.GetString(name);
        public bool GetBooleanExtra(string name, bool defaultValue) => Extras.GetBoolean(name, defaultValue);
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which)
        {
            Which = which;
        }

        public int Which { get; }
    }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutBoolean(string key, bool value);
        ISharedPreferencesEditor PutInt(string key, int value);
        ISharedPreferencesEditor PutString(string key, string value);
        bool Commit();
    }

    public interface ISharedPreferences
    {
        bool Contains(string key);
        bool GetBoolean(string key, bool defValue);
        int GetInt(string key, int defValue);
        string GetString(string key, string defValue);
        ISharedPreferencesEditor Edit();
    }

    /// <summary>
    /// The preferences, one "key=type:value" line each in shared_prefs.txt in the data folder.
    /// </summary>
    class SharedPreferences : ISharedPreferences, ISharedPreferencesEditor
    {
        private readonly string file;
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public SharedPreferences(string file)
        {
            this.file = file;
            foreach (string line in File.Exists(file) ? File.ReadAllLines(file) : new string[0])
            {
                string key = line.Substring(0, line.IndexOf('=')), value = line.Substring(key.Length + 3);
                values[key] = line[key.Length + 1] == 'b' ? bool.Parse(value) : line[key.Length + 1] == 'i' ? int.Parse(value) : value;
            }
        }

        public bool Contains(string key) => values.ContainsKey(key);
        public bool GetBoolean(string key, bool defValue) => values.TryGetValue(key, out var v) ? (bool)v : defValue;
        public int GetInt(string key, int defValue) => values.TryGetValue(key, out var v) ? (int)v : defValue;
        public string GetString(string key, string defValue) => values.TryGetValue(key, out var v) ? (string)v : defValue;
        /// <summary>
        /// Edits go straight into the live values and the same object serves as editor, so reads
        /// see a put before Commit, unlike Android, where edits wait for commit.
        /// </summary>
        public ISharedPreferencesEditor Edit() => this;

        private ISharedPreferencesEditor put(string key, object value)
        {
            if (value == null)
            {
                values.Remove(key);
            }
            else
            {
                values[key] = value;
            }
            return this;
        }

        public ISharedPreferencesEditor PutBoolean(string key, bool value) => put(key, value);
        public ISharedPreferencesEditor PutInt(string key, int value) => put(key, value);
        public ISharedPreferencesEditor PutString(string key, string value) => put(key, value);

        public bool Commit()
        {
            File.WriteAllLines(file, values.Select(v => v.Key + "=" + v.Value.GetType().Name.ToLowerInvariant()[0] + ":" + v.Value));
            return true;
        }
    }

    public class ClipDescription : Java.Lang.Object
    {
        public const string MimetypeTextPlain = "text/plain";
        public const string MimetypeTextHtml = "text/html";

        /// <summary>
        /// True only for text/plain, whatever the clip holds; Android checks the clip's own MIME
        /// types.
        /// </summary>
        public bool HasMimeType(string mimeType) => mimeType == MimetypeTextPlain;
    }

    public class ClipData : Java.Lang.Object
    {
        public class Item : Java.Lang.Object
        {
            public string Text { get; internal set; }
        }

        private readonly Item item = new Item();

        public static ClipData NewPlainText(string label, string text)
        {
            var clip = new ClipData();
            clip.item.Text = text;
            return clip;
        }

        /// <summary>
        /// The index is ignored; every clip has exactly one item.
        /// </summary>
        public Item GetItemAt(int index) => item;
    }

    public class ClipboardManager : Java.Lang.Object
    {
        public ClipData PrimaryClip { get; set; }
        public bool HasPrimaryClip => PrimaryClip != null;
        public ClipDescription PrimaryClipDescription => PrimaryClip == null ? null : new ClipDescription();
    }
}

namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
        /// <summary>
        /// Reads only values/strings.xml on each call, with no locale or other qualified folders,
        /// and a missing name throws InvalidOperationException rather than
        /// Resources.NotFoundException.
        /// </summary>
        public string GetString(int id)
        {
            string name = AndroidHost.Current.ResourceName("String", id);
            var strings = XDocument.Load(AndroidHost.Current.AppFile("Resources/values/strings.xml"));
            return strings.Root.Elements("string").First(s => (string)s.Attribute("name") == name).Value;
        }
    }

    public class AssetManager : Java.Lang.Object
    {
        public Stream Open(string fileName) => File.OpenRead(AndroidHost.Current.AppFile("Assets/" + fileName));
    }

    /// <summary>
    /// The attribute values of one preference element.
    /// </summary>
    public class TypedArray : Java.Lang.Object
    {
        internal string Value;

        /// <summary>
        /// The index is ignored: every attribute read gives the same value.
        /// </summary>
        public string GetString(int index) => Value;
        public int GetInt(int index, int defValue) => Value == null ? defValue : int.Parse(Value);
    }
}
