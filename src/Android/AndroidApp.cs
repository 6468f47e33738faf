/*
 * Creates the app-wide dictionary database and folders when the process starts, and passes their
 * paths to the SharedCode statics.
 */
using System;
using System.IO;
using Android.App;
using Android.Runtime;
using SharedCode;
using SharedCode.Orm;

namespace Android
{
    /// <summary>
    /// Opens the dictionary database and hands SharedCode the app's folders and the dictionary
    /// server's address.
    /// </summary>
    [Application]
    public class AndroidApp : Application
    {
        /// <summary>
        /// Shared by AddWordFragment and the page bridge through AndroidApp; it is set in OnCreate,
        /// so it is null before that runs.
        /// </summary>
        public static CedictQuery cedictQuery;
        public static string BookStorage;

        public AndroidApp(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        public override void OnCreate()
        {
            base.OnCreate();
            cedictQuery = new CedictQuery(Path.Combine(FilesDir.AbsolutePath, "cedict.db"));
            BookStorage = Path.Combine(FilesDir.AbsolutePath, "books");
            // The folder is made before Publications gets the path; CreateDirectory does nothing
            // when it already exists.
            Directory.CreateDirectory(BookStorage);
            Publications.BookStorage = BookStorage;
            Cache.Folder = CacheDir.AbsolutePath;
            Dictionaries.ServerUrl = Resources.GetString(Resource.String.dictionary_server);
        }
    }
}
