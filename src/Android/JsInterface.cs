using Android.Content;
using Android.Webkit;
using Java.Interop;
using SharedCode;

namespace Android
{
    /// <summary>
    /// The page script's way into the app, added to the web view as NativeBridge.
    /// </summary>
    class JsInterface : Java.Lang.Object
    {
        private Viewer viewer;
        private WebView webView;
        private Annotater annotater;
        private bool cancelled;

        public JsInterface(Viewer viewer, WebView webView, Annotater annotater)
        {
            this.viewer = viewer;
            this.webView = webView;
            this.annotater = annotater;
        }

        /// <summary>
        /// Makes the running annotation stop before its next piece.
        /// </summary>
        public void CancelAnnotate()
        {
            cancelled = true;
        }

        [JavascriptInterface]
        [Export("pageLoaded")]
        public void pageLoaded(string html)
        {
            viewer.OnBookPageLoaded(html);
        }

        [JavascriptInterface]
        [Export("showProgress")]
        public void showProgress(int max)
        {
            cancelled = false;
            viewer.showProgress(max);
        }

        [JavascriptInterface]
        [Export("updateProgress")]
        public void updateProgress(int numComplete)
        {
            viewer.updateProgress(numComplete);
        }

        [JavascriptInterface]
        [Export("hideProgress")]
        public void hideProgress()
        {
            viewer.hideProgress();
        }

        /// <summary>
        /// The piece annotated, or null once the annotation was cancelled.
        /// </summary>
        [JavascriptInterface]
        [Export("annotate")]
        public string annotate(string html)
        {
            return cancelled ? null : annotater.Annotate(html);
        }

        /// <summary>
        /// The text annotated as one word, or the text itself when the dictionary lacks it.
        /// </summary>
        [JavascriptInterface]
        [Export("annotateWord")]
        public string annotateWord(string text)
        {
            var entry = AndroidApp.cedictQuery.getPrimaryEntry(text);
            return entry == null ? text : annotater.formatWord(entry, AndroidApp.cedictQuery.currentCharacterMode);
        }

        [JavascriptInterface]
        [Export("editWord")]
        public void editWord(string word, string link)
        {
            var intent = new Intent(viewer, typeof(EditWordActivity));
            intent.PutExtra(EditWordActivity.INPUT_WORD, word);
            if (link != null)
            {
                intent.PutExtra(EditWordActivity.INPUT_LINK, link);
            }
            viewer.StartActivityForResult(intent, Viewer.EDITWORD_RESULT);
        }

        /// <summary>
        /// Keeps the annotated page of a book or web page, so it reopens annotated.
        /// </summary>
        [JavascriptInterface]
        [Export("savePage")]
        public void savePage(string html)
        {
            if (viewer.isEpub || viewer.isUrl)
            {
                Cache.savePage(webView.Url, html);
            }
        }
    }
}
