/*
 * Receives text from other apps and hands it to the Viewer activity as the "text" extra. OnCreate
 * reads the process-text extra. Non-empty text starts Viewer; otherwise this activity simply
 * finishes. Any exception is shown as a toast, and MainActivity is opened instead. NoHistory keeps
 * this activity off the back stack.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using SharedCode.Orm;

namespace Android
{
    [Activity(Label = "3 Line", Icon = "@mipmap/ic_launcher", NoHistory = true)]
    [IntentFilter(new[] { Intent.ActionView, Intent.ActionProcessText }, Categories = new[] { Intent.CategoryDefault, Intent.CategoryDefault }, DataMimeType = @"text/plain")]
    public class HandleProcessTextIntent : Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            try
            {
                determineIntent();
            }
            catch (Exception e)
            {
                Toast t = Toast.MakeText(this, "Could not annotate text: " + e.Message, ToastLength.Long);
                t.Show();
                this.StartActivity(typeof(MainActivity));
            }
        }

        void determineIntent()
        {
            string action = this.Intent.Action;
            Bundle extras = this.Intent.Extras;

            // Only the process-text extra is read, whichever of the two filtered actions started
            // the activity.
            var text = this.Intent.GetCharSequenceExtra(Intent.ExtraProcessText);
            // Null or empty text does nothing, and the activity closes without a screen of its own.
            if (!String.IsNullOrEmpty(text))
            {
                this.handleText(text);
            }
            else
            {
                this.Finish();
            }

        }
        void handleText(String text)
        {
            // Viewer reads the text back from the "text" extra.
            Intent intent = new Intent(this, typeof(Viewer));
            intent.PutExtra("text", text);
            this.StartActivity(intent);
        }
    }
}
