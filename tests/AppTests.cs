/*
 * Drives the whole app through AndroidHost, which starts AndroidApp with MainActivity on a folder
 * made by TestApp, takes text commands such as "row 0", "menu X", "button Y", "click word",
 * "type", "clip", "swipe" and "back", and returns the screen as text. Each test checks that text,
 * the host's activity stack, dialogs and printer, and static app state such as
 * AndroidApp.cedictQuery and Cache.Folder. That state is shared between tests, and the assembly
 * attribute in BookTests turns off parallel test runs.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android;
using Android.App;
using Android.Views;
using Android.Webkit;
using SharedCode;
using Xunit;

public class AppTests
{
    /// <summary>
    /// Chapter text for the test books: its link leads to the second chapter, and 学习 appears twice,
    /// so changing one occurrence gives a different page from changing both.
    /// </summary>
    const string Text = "<a href=\"c2.xhtml\">学习</a>看书，学习。";

    /// <summary>
    /// The page view of whichever activity is on top, read for the elements the viewer adds to the
    /// document.
    /// </summary>
    static WebView Page(AndroidHost host) => host.Top.FindViewById<WebView>(Resource.Id.webkit);

    [Fact]
    public void StartsOnAnEmptyFolderWithTheNoneNoticeAndTheTermsOnce()
    {
        TestApp.EnsureServer();
        string folder = TestApp.Folder();
        var host = new AndroidHost(folder);
        string screen = host.Start(typeof(AndroidApp), typeof(MainActivity));
        // On a first start with no books, the library shows the none notice under the Dictionary
        // Update dialog; declining it brings up the Terms of Use, and after Done no dialog is
        // left.
        Assert.Contains("#textViewNone No books yet.", screen);
        Assert.Contains("-- dialog: Dictionary Update --", screen);
        Assert.Contains("-- dialog: Terms of Use --", host.Command("button No"));
        Assert.DoesNotContain("dialog", host.Command("button Done"));
        Assert.Contains("This app and its dictionaries are provided", host.Command("menu TermsOfService"));
        host.Command("button Done");
        Assert.Equal("(the app has closed)\n", host.Command("back"));

        // A new host on the same folder no longer shows the terms, so their acceptance is kept in
        // the folder; a folder holding a book hides the none notice.
        screen = new AndroidHost(folder).Start(typeof(AndroidApp), typeof(MainActivity));
        Assert.DoesNotContain("Terms of Use", screen);
        Assert.DoesNotContain("textViewNone", new AndroidHost(TestApp.Folder("", ("书", Text))).Start(typeof(AndroidApp), typeof(MainActivity)));
    }

    [Fact]
    public void UpdateAtStartDownloadsTheDictionaryAndTheLibraryListsTheBooks()
    {
        var host = TestApp.Start(("书一", Text), ("书二", Text));
        // After TestApp.Start, the current dictionary counts as downloaded and the grid lists the
        // books in the order given.
        Assert.True(AndroidApp.cedictQuery.getCurrentDictionary().IsDownloaded);
        Assert.Contains("#gridView1 \n  0: 书一\n  1: 书二\n", host.Screen());
    }

    [Fact]
    public void BookOpensAnnotatedWithChaptersInTheDrawerAndSwipesPage()
    {
        var host = TestApp.Start(("书", Text));
        string screen = host.Command("row 0");
        // A book opens on its first chapter, annotated, with script and style elements added and
        // the chapter drawer closed.
        Assert.Contains("#webkit 学习 xuéxí to study 看书 kànshū to read (a book)", screen);
        Assert.NotNull(Page(host).Document.GetElementById("ca-script"));
        Assert.Contains(".ca-word", Page(host).Document.GetElementById("ca-style").TextContent);
        Assert.DoesNotContain("#left_drawer", screen);

        Assert.Contains("#left_drawer \n  0: 第一章\n  1: 第二章", host.Command("menu home"));
        screen = host.Command("row 1");
        Assert.Contains("他 tā he 是 shì to be 我 wǒ I 的", screen);
        Assert.DoesNotContain("#left_drawer", screen);
        // Swiping right goes back a chapter and left goes forward; a second left swipe on the last
        // chapter stays there.
        Assert.Contains("学习 xuéxí", host.Command("swipe right"));
        Assert.Contains("他 tā he", host.Command("swipe left"));
        Assert.Contains("他 tā he", host.Command("swipe left"));
    }

    [Fact]
    public void CheckedBooksAreDeletedAndTheRestStillOpen()
    {
        var host = TestApp.Start(("a", Text), ("b", "他是我的朋友。"));
        // Checking a cover starts selection mode with its delete action; deleting removes the
        // file, ends the mode and leaves the other book openable.
        Assert.Contains("selection menu: action_delete_cover", host.Command("check 0"));
        string screen = host.Command("menu action_delete_cover");
        Assert.Contains("#gridView1 \n  0: b\n", screen);
        Assert.DoesNotContain("selection menu", screen);
        Assert.False(File.Exists(Path.Combine(AndroidApp.BookStorage, "a.epub")));
        Assert.Contains("#webkit 他 tā he", host.Command("row 0"));
    }

    [Fact]
    public void PastedTextIsShownAnnotated()
    {
        var host = TestApp.Start();
        // Paste stays disabled until the clipboard holds text; punctuation and brackets pass
        // through unannotated, and 猛 gets no reading.
        Assert.Contains("MenuPaste(disabled)", host.Screen());
        Assert.Contains("menu: MenuPaste Language", host.Command("clip 你好，<世界>"));
        Assert.Contains("#webkit 你好 nǐhǎo hello ，< 世界 shìjiè world >", host.Command("menu MenuPaste"));
        host.Command("back");
        host.Command("clip 我们很猛");
        Assert.Contains("#webkit 我们 wǒmen we 很 hěn very 猛", host.Command("menu MenuPaste"));
    }

    [Fact]
    public void SharedTextIsShownAnnotatedAndEmptyTextDoesNothing()
    {
        var host = TestApp.Start();
        // Shared text opens an annotated page; sharing empty text opens nothing, so the library
        // stays the only activity.
        Assert.Contains("#webkit 他 tā he 喜欢 xǐhuan to like", host.Command("share 他喜欢"));
        Assert.Contains("#textViewNone", host.Command("back"));
        Assert.Contains("#textViewNone", host.Command("share "));
        Assert.IsType<MainActivity>(Assert.Single(host.Stack));
    }

    [Fact]
    public void DictionaryPickerDownloadsAndMakesCurrent()
    {
        var host = TestApp.Start();
        // The picker marks the current dictionary and puts an arrow on one not yet downloaded;
        // picking it downloads it and makes it current, and picking it again closes the picker.
        Assert.Contains("  0: (x)  Chinese - English\n  1: ( )  Chinese - German <arrow>\n", host.Command("menu Language"));
        Assert.Contains("  1: (x)  Chinese - German\n", host.Command("row 1"));
        Assert.DoesNotContain("Dictionaries", host.Command("row 1"));
        Assert.Equal("zh-de", AndroidApp.cedictQuery.getCurrentDictionary().Code);
        host.Command("clip 朋友");
        Assert.Contains("péngyou Freund", host.Command("menu MenuPaste"));
    }

    [Fact]
    public void FailedDownloadShowsItsMessage()
    {
        var host = TestApp.Start();
        // The server is set to port 9 on the local machine, so the download fails: its message
        // appears as a toast and the dictionary keeps its arrow.
        Dictionaries.ServerUrl = "http://127.0.0.1:9/";
        host.Command("menu Language");
        string screen = host.Command("row 1");
        Assert.Contains("toast: The dictionary server could not be reached.", screen);
        Assert.Contains("Chinese - German <arrow>", screen);
    }

    [Fact]
    public void AnnotationCanBeCancelledIsCachedAndReloadDropsTheCache()
    {
        var host = TestApp.Start(TestApp.Folder("autoAnnotate=b:False", ("书", "学习</p><p>中文</p><p>朋友")));
        Assert.Contains("#webkit 学习 中文 朋友", host.Command("row 0"));
        // Passing false and then running one Step lets Cancel be pressed on the Annotating dialog
        // before annotation completes; only 学习 ends up annotated and the cache stays empty.
        host.Command("menu MenuAnnotate", false);
        host.Step();
        Assert.Equal("Annotating", host.TopDialog.Title);
        Assert.Contains("#webkit 学习 xuéxí to study 中文 朋友", host.Command("button Cancel"));
        Assert.Null(host.TopDialog);
        Assert.Empty(Directory.GetFiles(Cache.Folder));

        // A full annotation is cached, so reopening the book loads the cached page; confirming
        // Reload drops the cache and shows the plain chapter.
        Assert.Contains("#webkit 学习 xuéxí to study 中文 Zhōngwén Chinese language 朋友 péngyou friend", host.Command("menu MenuAnnotate"));
        host.Command("back");
        Assert.Contains("朋友 péngyou friend", host.Command("row 0"));
        Assert.True(((Viewer)host.Top).isCached);
        host.Command("menu MenuReload");
        Assert.Contains("#webkit 学习 中文 朋友", host.Command("button Yes"));
        Assert.Empty(Directory.GetFiles(Cache.Folder));
    }

    [Fact]
    public void TappedWordIsEditedSplitCombinedAndFollowed()
    {
        var host = TestApp.Start(("书", Text));
        host.Command("row 0");
        string screen = host.Command("click 学习");
        // The word dialog lists each entry's pinyin and definition; choosing the second entry with
        // Just This One changes only the clicked 学习, while Apply to All changes both.
        Assert.Contains("#txtChinese 学习\n#txtBrowser [Go to Link]\n#list \n  0: xuéxí  to study\n  1: xuéxí  to learn\n", screen);
        host.Command("row 1");
        Assert.Contains("学习 xuéxí to learn 看书 kànshū to read (a book) ， 学习 xuéxí to study", host.Command("button Just This One"));
        host.Command("click 学习");
        host.Command("row 0");
        Assert.Contains("学习 xuéxí to study 看书 kànshū to read (a book) ， 学习 xuéxí to study", host.Command("button Apply to All"));

        host.Command("click 看书");
        // Separate splits 看书 into single annotated characters; Combine on 看 joins them back into
        // 看书.
        Assert.Contains("看 kàn to look 书 shū book ，", host.Command("tap btnSeparate"));
        host.Command("click 看");
        Assert.Contains("学习 xuéxí to study 看书 kànshū to read (a book) ，", host.Command("tap btnCombine"));
        host.Command("click 看书");
        Assert.DoesNotContain("#txtBrowser", host.Screen());
        Assert.Contains("看书 kànshū to read (a book)", host.Command("back"));
        Assert.Null(host.TopDialog);
        host.Command("click 学习");
        Assert.Contains("他 tā he", host.Command("tap txtBrowser"));
    }

    [Fact]
    public void AddedDefinitionIsStoredAndShown()
    {
        var host = TestApp.Start();
        host.Command("clip 我们是朋友");
        host.Command("menu MenuPaste");
        host.Command("click 我们");
        host.Command("menu add_definition");
        host.Command("type pinyin wo3 men5");
        host.Command("type definition us two");
        Assert.Contains("Apply to All?", host.Command("button Save"));
        Assert.Contains("#webkit 我们 wǒmen us two 是", host.Command("button Apply to All"));
        // The stored user entry gets the traditional form 我們, though only the simplified word was
        // given.
        var entry = Assert.Single(AndroidApp.cedictQuery.getAllUserEntries());
        Assert.Equal("我們", entry.Traditional);
    }

    [Fact]
    public void SettingsChangeThePageStyles()
    {
        var host = TestApp.Start(("书", Text));
        host.Command("row 0");
        host.Command("menu Settings");
        // The first row turns auto-annotation off; the second opens a picker at 100 that takes
        // 150; confirming the untouched colour picker gives #808080, and touching it at 0,0 gives
        // #FF0000.
        Assert.Contains("  0: ( ) Annotate", host.Command("row 0"));
        Assert.Contains("< 100 >", host.Command("row 1"));
        host.Command("type 150");
        Assert.Contains("  1: Text size: 150%", host.Command("button OK"));
        host.Command("row 2");
        host.Command("button OK");
        Assert.Contains("  2: Pinyin colour: #808080", host.Screen());
        host.Command("row 2");
        host.Command("touch 0 0");
        Assert.Contains("  2: Pinyin colour: #FF0000", host.Command("button OK"));
        host.Command("back");
        string styles = Page(host).Document.GetElementById("ca-customStyles").TextContent;
        Assert.Equal(".ca-word { font-size: 150%; } .ca-pinyin { color: #FF0000; }", styles);
        Assert.False(new ViewerSettings(host.Top).GetAutoAnnotate());
    }

    [Fact]
    public void PrintRecordsAJobAndCoversReturnToTheLibrary()
    {
        var host = TestApp.Start(("书", Text));
        host.Command("row 0");
        // Printing shows a toast and records one job named 3 Line Document; the covers menu
        // returns to the library with nothing else on the stack.
        Assert.Contains("toast: printing: 3 Line Document", host.Command("menu MenuPrint"));
        Assert.Equal(new[] { "3 Line Document" }, host.Printer.Jobs);
        host.Command("menu MenuViewCovers");
        Assert.IsType<MainActivity>(Assert.Single(host.Stack));
    }

    class Swipes : List<string>, SwipeListener
    {
        public void onSwipeLeft() => Add("left");
        public void onSwipeRight() => Add("right");
    }

    [Fact]
    public void OnlyLongFastLevelFlingsTurnThePage()
    {
        var swipes = new Swipes();
        var listener = new OnSwipeTouchListener(swipes);
        bool fling(float x1, float y1, float x2, float y2, long ms)
        {
            listener.OnTouch(null, new MotionEvent(MotionEventActions.Down, x1, y1, 0));
            return listener.OnTouch(null, new MotionEvent(MotionEventActions.Up, x2, y2, ms));
        }
        // Three gestures are refused: an 80-pixel move in 10 ms, a 200-pixel move that drifts 200
        // vertically, and one that takes a full second.
        Assert.False(fling(300, 0, 220, 0, 10));
        Assert.False(fling(300, 0, 100, 200, 50));
        Assert.False(fling(300, 0, 100, 0, 1000));
        // A 200-pixel move drifting 199 in 100 ms counts as a left swipe, and its mirror image
        // counts as a right swipe; only these two reach Swipes.
        Assert.True(fling(300, 0, 100, 199, 100));
        Assert.True(fling(100, 0, 300, 0, 100));
        Assert.Equal(new[] { "left", "right" }, swipes);
    }
}
