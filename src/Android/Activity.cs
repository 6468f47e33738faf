/*
 * Shows the stored publications as a grid of covers, opens a selected book or pasted clipboard
 * text in the Viewer activity, and lets the user delete covers through multi-select, switch
 * dictionaries and download a dictionary update. The Viewer hosts a WebView that loads an EPUB
 * spine page, a URL or pasted text that has already been annotated, and swaps in a cached copy of
 * a page whenever one exists. CustomWebViewClient injects the chineseAnno script and styles once
 * for each distinct page and then applies the viewer settings. The Viewer then drives annotation
 * through EvaluateJavascript, and page script calls back through the "NativeBridge" interface.
 * AndroidApp.cedictQuery is shared by both activities: its current dictionary and character mode
 * are set here and read by the Annotater. The Viewer's isCached and loadedURL are set by the web
 * client and read when the page reports back.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.Content;
using Android.Widget;
using Android.App;
using Android.Views;
using Android.OS;
using Android.Webkit;
using Android.Graphics;
using System.IO;
using System.Diagnostics;
using Android.Content.PM;
using Android.Runtime;
using Android.Content.Res;
using Android.Preferences;
using Android.Support.V4.Widget;
using Android.Support.V7.App;
using Android.Support.V4.App;
using Android.Support.Design.Widget;
using Newtonsoft.Json.Linq;
using SharedCode;
using Android.Util;
using Java.Lang;
using Exception = System.Exception;
using AlertDialog = Android.App.AlertDialog;
using System.Net.Http;
using SharedCode.Orm;
using System.Net.Http.Headers;
using Android.Print;

namespace Android
{
	//Main activity with search box, loads wordlist viewer, logic for thai to r
	[Activity(Label = "3lines.org", MainLauncher = true, Icon = "@mipmap/ic_launcher")]
	public class MainActivity : AppCompatActivity
	{
		/// <summary>
		/// Filled from Publications in OnCreate and passed to the cover grid adapter when it is
		/// built.
		/// </summary>
		private List<Publication> publications;
		/// <summary>
		/// Request code compared in OnActivityResult to recognise the result of an import request.
		/// </summary>
		const int REQUEST_CODE_IMPORT = 100;
		/// <summary>
		/// Holds the dialog returned by builder.Show so the DictionarySelected handler can close
		/// the picker after a choice.
		/// </summary>
		private AlertDialog dictionariesDialog;

		protected override void OnCreate(Bundle bundle)
		{
			
			base.OnCreate (bundle);

			// The Covers layout must be set before the FindViewById calls below, or they return
			// null.
			SetContentView(Resource.Layout.Covers);

            Publications pubs = new Publications();
			publications = pubs.getPublications();

            TextView textViewNone = (TextView)FindViewById(Resource.Id.textViewNone);
            // The "none" text is visible only when the list is empty; for example, Count 0 shows
            // it and Count 3 hides it.
            if (publications.Count > 0)
            {
                textViewNone.Visibility = ViewStates.Gone;
            }
            else
            {
                textViewNone.Visibility = ViewStates.Visible;
            }

            // The adapter receives the loaded list; later deletions replace the adapter's list and
            // leave this field unchanged.
            CoverAdapter gridAdapter = new CoverAdapter(this, publications);
			GridView gridview = (GridView)FindViewById(Resource.Id.gridView1);

            if (gridview != null)
            {
                gridview.Adapter = gridAdapter;

                // Tapping a cover opens the Viewer with fileName and bookId extras; a non-empty
                // fileName makes the Viewer take its EPUB branch.
                gridview.ItemClick += (object sender, AdapterView.ItemClickEventArgs args) =>
                {

                    try
                    {
                        // Indexes the adapter's current list rather than the field, because
                        // deleting covers replaces only the adapter's list.
                        var selectedDoc = gridAdapter.publications[(int)args.Position];

                        var activity2 = new Intent(this, typeof(Viewer));
                        activity2.PutExtra("fileName", selectedDoc.FileName);
                        activity2.PutExtra("bookId", selectedDoc.Id);
                        StartActivity(activity2);
                    }
                    catch (Exception ex)
                    {
                        // Any failure here, such as a position outside the list, is shown as a
                        // toast instead of ending the activity.
                        Toast.MakeText(this, ex.Message, ToastLength.Long).Show();
                    }
                };
                multiChoiceListener multiChoiceListener = new multiChoiceListener(gridAdapter);
                // MultipleModal starts an action mode on long press, and the listener mirrors the
                // checked positions into the adapter.
                gridview.ChoiceMode = ChoiceMode.MultipleModal;
                gridview.SetMultiChoiceModeListener(multiChoiceListener);
            }

            ISharedPreferences prefs = PreferenceManager.GetDefaultSharedPreferences(this);
            // The default of true means a missing preference counts as the first launch; the flag
            // is then stored as false so later launches skip the terms dialog.
            if (prefs.GetBoolean("firstRun", true))
            {
                // Do first run stuff here then set 'firstrun' as false 
                ShowToS();
                prefs.Edit().PutBoolean("firstRun", false).Commit();
            }
            // Runs on every creation of this activity, so the update prompt reappears each time
            // while the current dictionary is not the latest.
            CheckForDictionaryUpdate();
		}

        /// <summary>
        /// Asks only whether the current dictionary is the latest; if it is not, a Yes/No dialog is
        /// shown, and Yes starts downloadDictionaryUpdate.
        /// </summary>
        private void CheckForDictionaryUpdate()
        {

            SharedCode.Orm.CedictQuery cedictQuery = AndroidApp.cedictQuery;
            Dictionaries downloader = new Dictionaries(cedictQuery);
            bool latest = cedictQuery.getCurrentDictionary().IsLatest;
            
            if (!latest)
            {
                LayoutInflater inflater = LayoutInflater.From(this);

                AlertDialog.Builder builder = new AlertDialog.Builder(this);
                builder.SetTitle("Dictionary Update");
                builder.SetMessage("There is an update available for your selected dictionary. Would you like to download it now?");
                builder.SetPositiveButton("Yes",
                    async (object sender, DialogClickEventArgs args) =>
                    {
                        // downloadDictionaryUpdate is async void, so the click handler returns at
                        // once while the download continues in the background.
                        downloadDictionaryUpdate();
                    });
                builder.SetNegativeButton("No",
                delegate (object sender, DialogClickEventArgs args)
                {
                    ((AlertDialog)sender).Dismiss();
                   
                });
                builder.Show();
            }
        }
        /// <summary>
        /// Downloads and inserts entries for the current dictionary and reports progress in the bar
        /// on the covers layout. The bar is reset to 0 and shown before the download starts, and
        /// hidden only after the awaited call returns.
        /// </summary>
        private async void downloadDictionaryUpdate()
        {
            SharedCode.Orm.CedictQuery cedictQuery = AndroidApp.cedictQuery;
            LangDictionary curDictionary = cedictQuery.getCurrentDictionary();
            Dictionaries downloader = new Dictionaries(cedictQuery);
            ProgressBar progress = FindViewById<ProgressBar>(Resource.Id.downloadDictionaryProgress);
            progress.Progress = 0;
            progress.Visibility = ViewStates.Visible;
            downloader.DownloadProgressChange += (s, downloadProgArg) => {
                // At 100 percent the awaited call has not yet returned, so the bar switches to
                // indeterminate for the remaining wait instead of sitting full.
                if (downloadProgArg.ProgressPercentage == 100)
                {
                    progress.Indeterminate = true;
                }
                else
                {
                    progress.Progress = downloadProgArg.ProgressPercentage;
                    System.Console.WriteLine("Download percent: " + downloadProgArg.ProgressPercentage);
                }
                };
            await downloader.DownloadAndInsertEntriesAsync(curDictionary);
            progress.Visibility = ViewStates.Gone;
            // Reached only after DownloadAndInsertEntriesAsync has finished, so this toast marks
            // the end of both the download and the insert.
            Toast.MakeText(this, "Dictionary has been updated", ToastLength.Long).Show();
        }
        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.covers_menu, menu);

            return base.OnCreateOptionsMenu(menu);
        }
        // sets paste option to disabled if there is no viable content in the clipboard
        public override bool OnPrepareOptionsMenu(IMenu menu)
        {
            ClipboardManager Clipboard = (ClipboardManager)GetSystemService(ClipboardService);
            IMenuItem miPaste = menu.FindItem(Resource.Id.MenuPaste);
            if (Clipboard.HasPrimaryClip == false)
            {
                miPaste.SetEnabled(false);
            }
            else if ((Clipboard.PrimaryClipDescription.HasMimeType(ClipDescription.MimetypeTextPlain)) || (Clipboard.PrimaryClipDescription.HasMimeType(ClipDescription.MimetypeTextHtml)))
            {
                miPaste.SetEnabled(true);
            }
            else
            {
                miPaste.SetEnabled(false);
            }
            return base.OnPrepareOptionsMenu(menu);
        }
        // handles clicks of the menu item
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // Each handled id returns true to consume the click; any other id is passed to the
            // base class.
            switch (item.ItemId)
            {


                case Resource.Id.MenuPaste:
                    pasteData();
                    return true;
                case Resource.Id.Language:
                    ShowDictionaryPickerAsync();
                    return true;
                case Resource.Id.TermsOfService:
                    ShowToS();
                    return true;
            }
            return base.OnOptionsItemSelected(item);
        }
        /// <summary>
        /// Shows the Terms of Services
        /// </summary>
        private void ShowToS() {
            AlertDialog.Builder builder = new AlertDialog.Builder(this);
            builder.SetTitle("Terms of Use");
            // The body text comes from the license string resource, not from a literal.
            builder.SetMessage(Resource.String.license);
            builder.SetPositiveButton("Done",
            delegate (object sender, DialogClickEventArgs args)
            {
                ((AlertDialog)sender).Dismiss();
            });
            builder.Show();
        }
        /// <summary>
        /// Shows the list of available dictionaries
        /// </summary>
        async Task ShowDictionaryPickerAsync()
        {
            SharedCode.Orm.CedictQuery cedictQuery = AndroidApp.cedictQuery;
            
            var dictionaries = cedictQuery.getDictionaries();
           
            AlertDialog.Builder builder = new AlertDialog.Builder(this);
            builder.SetTitle("Dictionaries");
            DictionariesAdapter dictAdapter = new DictionariesAdapter(this, dictionaries);
            builder.SetAdapter(dictAdapter, delegate (object sender, DialogClickEventArgs args)
            {
                // if tapping the dialog, do nothing
            }
            );
            // The handler sets the chosen dictionary by its code and closes the dialog that is
            // stored in dictionariesDialog below.
            dictAdapter.DictionarySelected += this.DictAdapter_DictionarySelectedAsync;
            builder.SetPositiveButton("Done",
                delegate (object sender, DialogClickEventArgs args)
                {

                    ((AlertDialog)sender).Dismiss();




                });
            // The dialog becomes visible only at Show, so this field is assigned before any
            // selection can raise the handler that dismisses it.
            dictionariesDialog = builder.Show();
            
        }
        private  void DictAdapter_DictionarySelectedAsync(object sender, DictionarySelectedEventArgs e)
        {
            // Only the dictionary code is passed on; CedictQuery keeps the selection from here on.
            AndroidApp.cedictQuery.setCurrentDictionary(e.Dictionary.Code);
            dictionariesDialog.Dismiss();
        }
        /// <summary>
        /// Pastes an actual web page or text from the clipboard
        /// </summary>
        private void pasteData()
        {
            ClipboardManager Clipboard = (ClipboardManager)GetSystemService(ClipboardService);
            
            string text = "";
            text = Clipboard.PrimaryClip.GetItemAt(0).Text;
            if (text == null)
            {
                Toast.MakeText(this, "Could not paste data.", ToastLength.Short).Show();
                
                return;
            }
            var activity2 = new Intent(this, typeof(Viewer));
            // The Viewer's pasted-text branch detects the script, HTML-escapes the text and
            // annotates it before display.
            activity2.PutExtra("text", text);
            StartActivity(activity2);
        }

		/// <summary>
		/// Only the import request code is acted on, and only when the result is Ok, in which case
		/// data.Data holds the chosen content URI.
		/// </summary>
		protected async override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
		{
            
            // new file Import
            if (requestCode == REQUEST_CODE_IMPORT)
            {
                base.OnActivityResult(requestCode, resultCode, data);

                if ((int)resultCode == (int)Result.Ok)
                {
                    ContentResolver.OpenInputStream(data.Data);
                }
            }
		}
	}

    /// <summary>
    /// Handles show / hide of the context menu for multi-selection
    /// </summary>
    class multiChoiceListener : Java.Lang.Object, AbsListView.IMultiChoiceModeListener
    {
        /// <summary>
        /// The same adapter the grid shows, so selection changes made here are visible to the grid
        /// and to the delete action.
        /// </summary>
        private CoverAdapter adapter;

        public multiChoiceListener(CoverAdapter a)
        {
            adapter = a;
        }

        /// <summary>
        /// Delete removes every selected publication from storage, reloads the list into the
        /// adapter, clears the selection, and finishes the action mode, which ends multi-select.
        /// The method returns true for every item, so the click always counts as handled.
        /// </summary>
        public bool OnActionItemClicked(ActionMode mode, IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Resource.Id.action_delete_cover:

                    var selectedPublications = adapter.getSelectedPublications();
                    var pubs = new Publications();
                    foreach (Publication pub in selectedPublications)
                    {
                        pubs.DeletePublication(pub);
                    }
                    adapter.publications = pubs.getPublications();
                    adapter.clearSelection();
                    mode.Finish();
                    break;
                default:
                    break;
            }

            return true;
        }

        public bool OnCreateActionMode(ActionMode mode, IMenu menu)
        {
            // Returning true lets the action mode start with the delete menu.
            mode.MenuInflater.Inflate(Resource.Menu.covers_delete_menu, menu);

            return true;
        }

        /// <summary>
        /// Selection is cleared only in the delete branch; leaving the mode by other means does not
        /// clear the adapter's selection.
        /// </summary>
        public void OnDestroyActionMode(ActionMode mode)
        {

        }

        public void OnItemCheckedStateChanged(ActionMode mode, int position, long id, bool @checked)
        {
            // Checked positions are added to the adapter's selection and unchecked ones removed;
            // for example, checking 2 and then 5 and unchecking 2 leaves only 5.
            if (@checked)
            {
                adapter.addSelection(position);
            }
            else
            {
                adapter.removeSelection(position);
            }
        }

        public bool OnPrepareActionMode(ActionMode mode, IMenu menu)
        {
            // The delete menu does not change with the selection, so nothing needs updating here.
            return true;
        }
    }
    
    /// <summary>
    /// Orientation and screen-size changes do not recreate this activity, so the WebView keeps its
    /// page and OnCreate does not run again on rotation.
    /// </summary>
    [Activity(Label = "Viewer", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class Viewer : AppCompatActivity, AdapterView.IOnItemClickListener, SwipeListener
    {
        /// <summary>
        /// Set only by openEpub; it stays null for URLs and pasted text, and the web client checks
        /// it before applying book-specific styles.
        /// </summary>
        public EpubParser epub;
        private WebView wv;
        CedictQuery cedictQuery;
        Annotater annotater;

        DrawerLayout mDrawerLayout;
        ListView mDrawerList;
        NavigationView navigationView;

        /// <summary>
        /// Index into the EPUB spine of the page shown; it is -1 for pasted text and URLs. In those
        /// modes epub is null, so the swipe handlers throw inside their try blocks and do nothing.
        /// </summary>
        int spinePosition = -1;

        /// <summary>
        /// Request codes that OnActivityResult branches on; WORDLIST_RESULT and EDITWORD_RESULT are
        /// public so other classes can start activities with them.
        /// </summary>
        public const int WORDLIST_RESULT = 1;
        public const int EDITWORD_RESULT = 2;
        public const int SETTINGS_RESULT = 3;
        /// <summary>
        /// Bundle key under which isCached survives activity re-creation.
        /// </summary>
        const string STATE_CACHED = "isCached";
        public Cache cache;
        public string mFileName;
        /// <summary>
        /// Set by CustomWebViewClient.OnPageStarted, including any fragment, and read by
        /// hideProgress to scroll to that anchor.
        /// </summary>
        public string loadedURL = "";

        private ProgressDialog progress;
        private JsInterface JsInt;
        private ViewerSettings settings;

        public bool isEpub;
        public bool isUrl;
        public bool isCached;
        /// <summary>
        /// True only for pasted text, which is annotated in C# before display, so page-load
        /// auto-annotation is skipped.
        /// </summary>
        bool isPasted;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.Viewer);
            settings = new ViewerSettings(this);
            cedictQuery = AndroidApp.cedictQuery;
            // The home button shows a menu icon; OnOptionsItemSelected opens the chapter drawer
            // when it is tapped.
            SupportActionBar.SetHomeAsUpIndicator(Resource.Drawable.ic_menu_white_24dp);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);

            mDrawerLayout = FindViewById<DrawerLayout>(Resource.Id.drawer_layout);
            navigationView = FindViewById<NavigationView>(Resource.Id.nav_view);
            navigationView.NavigationItemSelected += delegate (object sender, NavigationView.NavigationItemSelectedEventArgs e)
            {
                mDrawerLayout.CloseDrawers();

            };

            // The extras decide the mode, with precedence fileName first, then url, then pasted
            // text.
            var fileName = Intent.GetStringExtra("fileName") ?? null;
            var bookId = Intent.GetStringExtra("bookId");
            var pastedText = Intent.GetStringExtra("text") ?? null;
            var url = Intent.GetStringExtra("url") ?? null;
            // A single dialog is created here and reused by showProgress, updateProgress and
            // hideProgress.
            progress = new ProgressDialog(this);

            wv = (WebView) FindViewById(Resource.Id.webkit);
			// JavaScript must be enabled for the injected chineseAnno script and for calls through
			// NativeBridge.
			wv.Settings.JavaScriptEnabled = true;
			wv.Settings.DomStorageEnabled = true;
			wv.Settings.BuiltInZoomControls = true;
            wv.Settings.DisplayZoomControls = false;
			
			//works for api level 19 and up, since its a newer function
			
			if ((int)Android.OS.Build.VERSION.SdkInt >= 19)
			{
				WebView.SetWebContentsDebuggingEnabled(true);
			}
			
            annotater = new Annotater(cedictQuery);
			JsInt = new JsInterface(this, wv, annotater);
			// JsInterface is exposed to page script as "NativeBridge" and holds this viewer and
			// the annotater.
			wv.AddJavascriptInterface((Java.Lang.Object)JsInt, "NativeBridge");
			wv.SetWebChromeClient(new CustomChrome());
			wv.SetWebViewClient(new CustomWebViewClient(this));
            // The swipe listener calls onSwipeLeft and onSwipeRight through the SwipeListener
            // interface.
            wv.SetOnTouchListener(new OnSwipeTouchListener(this));


			if (!string.IsNullOrEmpty(fileName))
			{
                isEpub = true;
                // The first page is loaded only on a fresh start; after re-creation, the WebView
                // state saved in OnSaveInstanceState is restored in OnRestoreInstanceState
                // instead.
                if (savedInstanceState == null)
                {
                    openEpub(fileName);
                }
		    }
			else if (!string.IsNullOrEmpty(url))
			{
								
				isUrl = true;
				openUrl(url);
            }
			else if (!string.IsNullOrEmpty(pastedText))
			{
					// Sets the character mode before annotating so the lookup uses the detected
					// script.
					cedictQuery.currentCharacterMode = Pinyin.IsTraditional(pastedText) ? SharedCode.Orm.CedictQuery.CharacterMode.Traditional : SharedCode.Orm.CedictQuery.CharacterMode.Simplified;
					// Escaping happens before newlines become paragraph tags, or the inserted tags
					// would be escaped too. For example, "a<b\nc" becomes "a&lt;b</p><p
					// class='ca-annotation'>c", which openText then wraps in the opening and
					// closing paragraph tags.
					pastedText = escapeHtml(pastedText).Replace(System.Environment.NewLine, "</p><p class='ca-annotation'>");
                    var result = annotater.Annotate(pastedText);
                    openText(result);
			}


           			
        }

        /// <summary>
        /// Parses the book from BookStorage, applies the book's language as the character mode,
        /// fills the drawer with its chapters, and loads spine item 0. Any failure is shown as a
        /// toast, and no page is loaded.
        /// </summary>
        private void openEpub(string fileName = "") {
            try
            {
                epub = new EpubParser(AndroidApp.BookStorage, fileName);
                 
                var lang = epub.getLanguage();
                cedictQuery.currentCharacterMode = lang;

                mDrawerLayout = FindViewById<DrawerLayout>(Resource.Id.drawer_layout);
                mDrawerList = FindViewById<ListView>(Resource.Id.left_drawer);
                mDrawerList.OnItemClickListener = this;

                ChapterAdapter chapterAdapter = new ChapterAdapter(epub.chapters);
                mDrawerList.Adapter = chapterAdapter;

                string val = epub.GetHrefFromSpine(0);
                this.spinePosition = 0;
                loadContent(val);
            }
            catch (Exception ex)
            {
                Toast.MakeText(this, ex.Message, ToastLength.Long).Show();
            }
        }
        
        /// <summary>
        /// isPasted is set before loading so that OnBookPageLoaded skips auto-annotation of the
        /// text, which has already been annotated.
        /// </summary>
        private void openText(string text)
        {
            isPasted = true;
            string html = "<html><head></head><body><p  class='ca-annotation'>" + text + "</p></body></html>";

			wv.LoadDataWithBaseURL(null, html, "text/html", "UTF-8", null);
            this.spinePosition = -1;
        }

        private void openUrl(string url) {
            isPasted = false;
            // When a cached copy exists, it is loaded in place of the original URL and isCached is
            // set, which also suppresses auto-annotation.
            if (Cache.hasCachedPage(url))
            {
                isCached = true;
                url = Cache.getCachedPageUrl(url);
            }
            else
            {
                isCached = false;
            }

			wv.LoadUrl(url);
            this.spinePosition = -1;
        }


        protected override void OnPause()
		{
			base.OnPause();
		}
        // called by JS after DOM Loading has finished. Decides whether to annotate or not
		public void OnBookPageLoaded(string html)
		{
            annotater.usesWordSeparators = StringUtil.ContainsWordSeparater(html);
           
            if (isUrl)
            {
                // The cast maps a traditional result to enum value 1 and any other result to 0.
                cedictQuery.currentCharacterMode = (SharedCode.Orm.CedictQuery.CharacterMode)(Pinyin.IsTraditional(html) ? 1 : 0);
            }
			if (settings.GetAutoAnnotate() && !isCached && !isPasted)
			{
				wv.EvaluateJavascript("chineseAnno.annotateAll()", null);
			}
		}

		/// <summary>
		/// Stores isCached and the WebView's back/forward state so a re-created activity can
		/// restore the page without reloading the first spine item.
		/// </summary>
		protected override void OnSaveInstanceState(Bundle outState)
		{
			base.OnSaveInstanceState(outState);
			outState.PutBoolean(STATE_CACHED, this.isCached);
			wv.SaveState(outState);
		}

		protected override void OnRestoreInstanceState(Bundle savedInstanceState)
		{
			// Restore failures are shown as a toast instead of ending the activity.
			try
			{
				base.OnRestoreInstanceState(savedInstanceState);
				this.isCached = savedInstanceState.GetBoolean(STATE_CACHED);
				wv.RestoreState(savedInstanceState);
			}
			catch (Exception ex)
			{
				Toast.MakeText(this, ex.Message, ToastLength.Short).Show();
			}

		}

		// load Href and check for cache, then load the content
		public void loadContent(string fileName)
        {
			mFileName = fileName;
			string tempPath = epub.getPath();
			string docRoot = epub.getDocRoot();

			string pageUrl = "file://" + System.IO.Path.Combine(tempPath, docRoot, fileName);
            if (Cache.hasCachedPage(pageUrl))
            {
                isCached = true;
                pageUrl = Cache.getCachedPageUrl(pageUrl);

            } else {
                isCached = false;
            }

            wv.LoadUrl(pageUrl);
        }


        public override bool OnPrepareOptionsMenu(IMenu menu)
		{
			// The menu is cleared before inflating because this runs on every menu preparation;
			// without the clear, items would be added again each time.
			menu.Clear();

			MenuInflater.Inflate(Resource.Menu.viewer_menu, menu);

			return base.OnPrepareOptionsMenu(menu);
		}
        // handles clicks of the menu item
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            int id = item.ItemId;
            switch (id)
            {
                case Android.Resource.Id.Home:
                    // The home button opens the chapter drawer from the start edge.
                    mDrawerLayout.OpenDrawer(Android.Support.V4.View.GravityCompat.Start);
                    return true;
                case Resource.Id.MenuViewCovers:
                    var activity2 = new Intent(this, typeof(MainActivity));
                    // ClearTask with NewTask empties the task, so the covers screen becomes its
                    // only activity and Back does not return to the viewer.
                    activity2.SetFlags(ActivityFlags.ClearTask | ActivityFlags.NewTask);
                    StartActivity(activity2);
                    return true;
                case Resource.Id.MenuAnnotate:
                    AnnotateAll();
                    return true;
                case Resource.Id.MenuReload:
                    ReloadPage();
                    return true;
				case Resource.Id.MenuPrint:
                    Print();
					return true;
				case Resource.Id.Settings:
					showSettings();
					return true;
            }


            return base.OnOptionsItemSelected(item);
		}

        /// <summary>
        /// Prints the current WebView content with default print attributes. On API 21 and above,
        /// the document adapter is created with the job name; older levels use the overload without
        /// one.
        /// </summary>
        private bool Print()
        {
            PrintManager printManager = (PrintManager)GetSystemService(Android.Content.Context.PrintService);
            string jobName = Resources.GetString(Resource.String.app_name) + " Document";
            PrintDocumentAdapter adapter;
            if ((int)Android.OS.Build.VERSION.SdkInt >= 21)
            {
                adapter = wv.CreatePrintDocumentAdapter(jobName);
            }
            else {
                adapter = wv.CreatePrintDocumentAdapter();
            }

            printManager.Print(jobName, adapter,
                        new PrintAttributes.Builder().Build());
            return true;

        }
		private void showSettings()
		{
			var activity2 = new Intent(this, typeof(ViewerSettingsActivity));

			// OnActivityResult calls OnSettingsChange for this request code, whatever the result.
			StartActivityForResult(activity2, SETTINGS_RESULT);
		}
		/// <summary>
		/// Runs the settings script in the page; OnPageFinished also calls this after creating the
		/// empty ca-customStyles element the settings are applied through.
		/// </summary>
		public void OnSettingsChange()
		{
			string js = settings.GetAsJs();
			wv.EvaluateJavascript(js, null);
		}
        // escapes plain text for use as html element content
        private static string escapeHtml(string value)
        {
            if (value == null)
            {
                return null;
            }
            return value.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;").Replace("'", "&#39;");
        }
        // escapes a value for use inside a single-quoted javascript string
        private static string escapeJs(string value)
        {
            if (value == null)
            {
                return null;
            }
            return value.Replace("\\", "\\\\").Replace("'", "\\'").Replace("\r", "\\r").Replace("\n", "\\n");
        }
        /// <summary>
        /// Each request code is checked independently. For EDITWORD_RESULT, each extra in the
        /// returned intent triggers its own script call in the page.
        /// </summary>
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            //if from the wordlist viewer, redo the annotations
            if (requestCode == WORDLIST_RESULT)
            {
                // After returning from the word list, the page is re-annotated so any changes made
                // there are shown.
                wv.EvaluateJavascript("chineseAnno.reannotate();", null);
            }


            if (requestCode == EDITWORD_RESULT)
            {
                if (data != null)
                {
                    var chineseWord = data.GetStringExtra("word");
                    if (chineseWord != null)
                    {
                        var formattedWord = data.GetStringExtra("formattedWord");
                        // Unless the result says singleOnly, the user chooses whether
                        // changeWord3Line applies to every occurrence (true) or only to the word
                        // being edited (false).
                        if (!data.GetBooleanExtra("singleOnly", false))
                        {
                            AlertDialog.Builder builder = new AlertDialog.Builder(this);
                            builder.SetTitle("Apply to All?");
                            builder.SetMessage("Do you want to apply this definition to all occurances of this word in the current article? Or Just this one?");
                            builder.SetPositiveButton("Apply to All",
                                (object dlgInt, DialogClickEventArgs which) =>
                                {
                                    wv.EvaluateJavascript(
                                        "chineseAnno.changeWord3Line('" + escapeJs(chineseWord) + "', '" +
                                                          escapeJs(formattedWord) + "', true);",
                                        null);
                                });
                            builder.SetNegativeButton("Just This One",
                                (object dlgInt, DialogClickEventArgs which) =>
                                {
                                    wv.EvaluateJavascript(
                                     "chineseAnno.changeWord3Line('" + escapeJs(chineseWord) + "', '" +
                                                       escapeJs(formattedWord) + "', false);",
                                     null);
                                });
                            builder.Show();
                        }
                        else
                        {
                            wv.EvaluateJavascript(
                                "chineseAnno.changeWord3Line('" + escapeJs(chineseWord) + "', '" + escapeJs(formattedWord) + "', false);",
                                null);
                        }
                    }

                    // Only whether these extras are present matters; their values are not read.
                    if (data.GetStringExtra("separateWord") != null)
                    {
                        wv.EvaluateJavascript("chineseAnno.splitLastCharacter();", null);
                    }

                    if (data.GetStringExtra("combineWord") != null)
                    {
                        wv.EvaluateJavascript("chineseAnno.combineWithNextCharacter();", null);
                    }

                    if (data.GetBooleanExtra("defAdded", false))
                    {
                        wv.EvaluateJavascript("chineseAnno.reannotateEditingWordParent();", null);
                    }

                    // A returned link is loaded directly; OnPageStarted still redirects it to a
                    // cached copy if one exists.
                    var goToLink = data.GetStringExtra("goToLink");
                    if (goToLink != null)
                    {
                        wv.LoadUrl(goToLink);
                    }
                }
            }

            if (requestCode == SETTINGS_RESULT)
            {
                // Settings are reapplied whatever result the settings activity returned.
                OnSettingsChange();
            }
            
        }
        // annotates the page using JS
        private void AnnotateAll()
        {
            wv.EvaluateJavascript("chineseAnno.annotateAll();", null);
        }
        // asks the user whether to reload the page. if yes, deletes the cache and fetches a new copy
        private void ReloadPage()
        {
            new AlertDialog.Builder(this).SetTitle("Reload Document")
                                            .SetMessage("This will remove any custom word separations you have done and reload the document. Are you sure?")
                                            .SetPositiveButton("Yes",
                                                (object sender, DialogClickEventArgs e) =>
                                                {
                                                    string cacheUrl = wv.Url;
                                                    string actualUrl = Cache.getNonCachedPageUrl(cacheUrl);
                                                    Cache.deleteCachedPage(cacheUrl);
                                                    wv.LoadUrl(actualUrl);
                                                })
                                            .SetNegativeButton("No",
                                                (object sender, DialogClickEventArgs e) =>
                                                {

                                                })
                                            .Show();
        }
       
        /// <summary>
        /// Called by JS to show the file annotation progress on a webview
        /// </summary>
        /// <param name="Max"></param>
		public void showProgress(int Max)
		{
			progress.SetProgressStyle(ProgressDialogStyle.Horizontal);
			progress.Max = Max;
			progress.SetTitle("Annotating");
			progress.SetCancelable(false);
			progress.SetMessage("Converting to 3 Line document...");

            progress.SetButton("Cancel", (object sender, DialogClickEventArgs e) => 
            {
								this.JsInt.CancelAnnotate();
            });
			progress.Show();
		}
        /// <summary>
        /// Called by JS to increase progress bar
        /// </summary>
		public void updateProgress(int numComplete)
		{
			// numComplete is an absolute count against the Max given to showProgress, not an
			// increment.
			progress.Progress = numComplete;
		}
        /// <summary>
        /// Called by js to hide progress bar
        /// once page is loaded, check for an anchor link and go to it.
        /// </summary>
		public void hideProgress()
		{
			progress.Hide();
			if ((loadedURL != "") && loadedURL.Contains("#"))
			{
				string anchor = loadedURL.Substring(loadedURL.IndexOf("#")+1);
				wv.EvaluateJavascript("document.getElementById('" + escapeJs(anchor) + "').scrollIntoView();", null);
			}
		}
		/// <summary>
		/// Helper function that allows animatibg the visibility and fade.
		/// Used for page nav and headers
		/// </summary>
		/// 
		public static void animateView(Android.Views.View view, Android.Views.ViewStates toVisibility, float toAlpha, int duration)
		{
			bool show = toVisibility == Android.Views.ViewStates.Visible;
			if (show)
			{
				view.Alpha = 0;
			}
			view.Visibility = Android.Views.ViewStates.Visible;
			view.Animate()
					.SetDuration((long)duration)
					.Alpha(show ? toAlpha : 0)
					.WithEndAction(new Java.Lang.Runnable(() => view.Visibility = toVisibility));
		}

		#region SwipeListener
		/// <summary>
		/// The position is incremented only after GetHrefFromSpine succeeds, so a swipe past the
		/// last spine item throws, leaves the position unchanged, and the exception is ignored.
		/// </summary>
		public void onSwipeLeft()
		{
			try
			{
				string val = epub.GetHrefFromSpine(spinePosition + 1);
				spinePosition++;
				loadContent(val);
			}
			catch (Exception)
			{ }
		}

		public void onSwipeRight()
		{
			try
			{
				// Position 0 is the first spine item, so a right swipe there does nothing.
				if (spinePosition > 0)
				{
					string val = epub.GetHrefFromSpine(spinePosition - 1);
					spinePosition--;
					loadContent(val);
				}
			}
			catch (Exception)
			{ }
		}

        /// <summary>
        /// The drawer lists chapters, not spine items, so the chapter id is mapped back to its
        /// spine position; later swipes then continue from that chapter.
        /// </summary>
        public void OnItemClick(AdapterView parent, View view, int position, long id)
        {
            var chapter = epub.chapters[(int)position];
            this.spinePosition = epub.GetPositionFromSpine(chapter.Id);
            loadContent(chapter.Src);

            mDrawerLayout.CloseDrawers();
        }

		#endregion
	}

    /// <summary>
    /// The custom webview handler for the webviewer
    /// </summary>
	class CustomWebViewClient : WebViewClient
    {
        /// <summary>
        /// The owning Viewer, used to open assets and to set its isCached, loadedURL and settings
        /// state.
        /// </summary>
        Viewer context;
        WebView webview;

        bool shouldInjectScript;
        bool cacheRedirected;
        /// <summary>
        /// Anchor-stripped URL of the last finished page. Injection runs only when this changes, so
        /// jumping to an anchor in the same page does not inject again; RefreshScripts resets it to
        /// "" to force injection on the next finished load.
        /// </summary>
        string currentUrl;

        public CustomWebViewClient(Viewer c)
        {
            context = c;
        }

        // needed since this is a new webview (reload) each time
        public void RefreshScripts()
        {
            currentUrl = "";
        }

        // injects java script into the webpage. Java is used since we cannot eval code before a webpage has loaded
        private void injectScript(WebView view, string source, string id)
        {
			string script;
			var stream = context.Assets.Open(source);
			using (var memoryStream = new MemoryStream())
			{
				stream.CopyTo(memoryStream);
				var bytes = memoryStream.ToArray();
				stream.Close();
				script = Android.Util.Base64.EncodeToString(bytes, Android.Util.Base64Flags.NoWrap);
			}
            view.LoadUrl("javascript:(function() {" +
                                    "var exscript = document.getElementById('" + id + "');" +
                                    "if (exscript) { exscript.parentElement.removeChild(exscript); }" + 
                                    "var parent = document.getElementsByTagName('head').item(0);" +
                                    "var script = document.createElement('script');" +
                                    "script.type = 'text/javascript';" +
                                    "script.id = '" + id + "';" +
                                    "script.innerHTML = decodeURIComponent(escape(window.atob('" + script + "')));" +
                                    "parent.appendChild(script)" +
                                    "})()");
		}

        // injects Css styles, similar to leayer.js from readium
        // id's are used so only one copy of the style is ever injected
        private void injectStyle(WebView view, string source, string id)
        {
			string style;
			var stream = context.Assets.Open(source);
			using (var memoryStream = new MemoryStream())
			{
				stream.CopyTo(memoryStream);
				var bytes = memoryStream.ToArray();
				stream.Close();
				style = Android.Util.Base64.EncodeToString(bytes, Android.Util.Base64Flags.NoWrap);
			}
			view.LoadUrl("javascript:(function() {" +
                                    "var parent = document.getElementsByTagName('head').item(0);" +
                                    "var exscript = document.getElementById('" + id + "');" +
                                    "if (!exscript) { var style = document.createElement('style');" +
                                    "style.id = '" + id + "';" +
                                    "style.type = 'text/css';" +
                                    "style.innerHTML = decodeURIComponent(escape(window.atob('" + style + "')));" +
                                    "parent.appendChild(style);}" +
                                    "})()");
		}

        
        /// <summary>
        /// A URL that is already a cached copy returns early, which stops the redirect below from
        /// repeating on its own load. Otherwise, when a cached copy exists, the fragment is kept
        /// and appended; for example, "x.html#n3" loads the cached URL plus "#n3", and loadedURL
        /// records that combined URL.
        /// </summary>
        override public void OnPageStarted(WebView view, string url, Bitmap favicon)
        {
            if (Cache.isCachedPage(url)) { return; }
            // Check if it's cached
            if (Cache.hasCachedPage(url))
            {
                context.isCached = true;
                string fragment = "";

                if (url.Contains("#")) {
                    // remove the anchor and reload the original url;
                    fragment = url.Substring(url.IndexOf("#"));
                }
                url = Cache.getCachedPageUrl(url);
				view.LoadUrl(url + fragment);
                context.loadedURL = url + fragment;
            }
            else
            {
                context.isCached = false;
                base.OnPageStarted(view, url, favicon);
                context.loadedURL = url;
			}
        }

        // Once the page is done loading, injects the basic css styles, js, annotates the page and removes the progress bar
        override public void OnPageFinished(WebView view, string url)
        {
            base.OnPageFinished(view, url);


            if (URLUtil.StripAnchor(url) != currentUrl)
            {
                injectScript(view, "injectedJs.js", "ca-script");
                injectStyle(view, "viewer.css", "ca-style");
                view.LoadUrl("javascript:chineseAnno.init();");

                // add style changes for bible css if needed
                if (context.epub != null)
                {
                    // The extra stylesheet is added only for the book whose identifier matches
                    // this fixed value.
                    if (context.epub.getId() == "urn:uuid:D86EC1BA-DCA2-4A6C-8680-D760CCF913D8")
                    {
                        injectStyle(view, "bi.css", "ca-bible");
                    }
                }

				// remove customstyle, since this is injected after original styles
				view.LoadUrl("javascript:(function() {var style = document.getElementById('ca-customStyles');" +
												"if (style) { style.parentElement.removeChild(style); }" +
                                                "var parent = document.getElementsByTagName('head').item(0);" +
												   "var style2 = document.createElement('style');" +
												   "style2.id = 'ca-customStyles';" +
												   "style2.type = 'text/css';" + 
                                                     "parent.appendChild(style2)})()");
                context.OnSettingsChange();

            }
            // Updated after every finished load, whether or not injection ran.
            currentUrl = URLUtil.StripAnchor(url);
        }
    }
    /// <summary>
    /// Handles Console.log from javascript, for debugging
    /// </summary>
    class CustomChrome : WebChromeClient
    {
        public override bool OnConsoleMessage(ConsoleMessage consoleMessage)
        {
            string message = "Log Message in file " + consoleMessage.SourceId() + " on line " + consoleMessage.LineNumber() + ":" + consoleMessage.Message();
            Log.Debug("WebView JS", message);
            return base.OnConsoleMessage(consoleMessage);
        }
    }
    /// <summary>
    /// Allows js to call into C#
    /// </summary>
    partial class JavascriptResult : Java.Lang.Object, IValueCallback
    {
        /// <summary>
        /// JsResult exposes this source's Task, which completes only when the source is given a
        /// result.
        /// </summary>
        private TaskCompletionSource<string> source;


        /// <summary>
        /// The JavaScript callback result.
        /// </summary>
        public Task<string> JsResult
        {
            get
            {
                return this.source.Task;
            }
        }

        /// <summary>
        /// Each instance creates its own completion source, so one instance yields at most one
        /// result.
        /// </summary>
        public JavascriptResult()
        {
            this.source = new TaskCompletionSource<string>();
        }
    }
}
