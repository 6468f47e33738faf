/*
 * Carries the chosen dictionary when DictionariesAdapter raises DictionarySelected for a
 * downloaded, current dictionary.
 */
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using System;

namespace Android
{
    public class DictionarySelectedEventArgs: EventArgs
    {
        public SharedCode.Orm.LangDictionary Dictionary { get; set; }
    }
}
