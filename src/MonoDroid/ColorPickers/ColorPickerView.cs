using Android.Content;
using Android.Views;
using Android.Util;
using Android.OS;
using Android.Graphics;
using Android.Runtime;


namespace MonoDroid.ColorPickers
{
    /// <summary>
    /// Signature for handlers of a colour picker's colour-change event.
    /// </summary>
    public delegate void ColorChangedEventHandler(object sender, ColorChangedEventArgs e);
}
