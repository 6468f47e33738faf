// Stand-in for Android.Webkit's WebView on AngleSharp and AngleSharp.Js: pages are parsed and
// their scripts run, but nothing is drawn. Loads, javascript: URLs and EvaluateJavascript run in
// turn on the host's UI thread, as on a device.
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using AngleSharp;
using AngleSharp.Dom;
using AngleSharp.Dom.Events;
using AngleSharp.Io;
using AngleSharp.Scripting;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Print;
using Android.Views;
using Jint;
using Jint.Native;

namespace Android.Webkit
{
    [AttributeUsage(AttributeTargets.Method)]
    public class JavascriptInterfaceAttribute : Attribute
    {
    }

    public interface IValueCallback
    {
        void OnReceiveValue(Java.Lang.Object value);
    }

    public static class URLUtil
    {
        public static string StripAnchor(string url) => url?.Split('#')[0];
    }

    public class ConsoleMessage : Java.Lang.Object
    {
        private readonly string message, sourceId;
        private readonly int lineNumber;

        internal ConsoleMessage(string message, string sourceId, int lineNumber)
        {
            this.message = message;
            this.sourceId = sourceId;
            this.lineNumber = lineNumber;
        }

        public string Message() => message;
        public string SourceId() => sourceId;
        public int LineNumber() => lineNumber;
    }

    public class WebChromeClient : Java.Lang.Object
    {
        public virtual bool OnConsoleMessage(ConsoleMessage consoleMessage) => false;
    }

    public class WebViewClient : Java.Lang.Object
    {
        public virtual void OnPageStarted(WebView view, string url, Bitmap favicon)
        {
        }

        public virtual void OnPageFinished(WebView view, string url)
        {
        }
    }

    /// <summary>
    /// AngleSharp.Js runs a script element that a page script inserts by itself, so once the
    /// page has loaded the scripting service passes on nothing more and each script runs once.
    /// </summary>
    class PageScripts : IScriptingService
    {
        internal readonly JsScriptingService Js = new JsScriptingService();
        internal bool Loaded;

        public bool SupportsType(string mimeType) => ((IScriptingService)Js).SupportsType(mimeType);

        public Task EvaluateScriptAsync(IResponse response, ScriptOptions options, CancellationToken cancel)
        {
            return Loaded ? Task.CompletedTask : Js.EvaluateScriptAsync(response, options, cancel);
        }
    }

    public class WebSettings : Java.Lang.Object
    {
        /// <summary>
        /// Scripts run whatever this is set to, unlike Android, where page scripts run only when it
        /// is true.
        /// </summary>
        public bool JavaScriptEnabled { get; set; }
        public bool DomStorageEnabled { get; set; }
        public bool BuiltInZoomControls { get; set; }
        public bool DisplayZoomControls { get; set; }
    }

    public class WebView : View
    {
        private readonly Dictionary<string, Java.Lang.Object> interfaces = new Dictionary<string, Java.Lang.Object>();
        private WebViewClient client = new WebViewClient();
        private WebChromeClient chrome = new WebChromeClient();
        private int loads;
        private Jint.Engine engine;

        public WebView(Context context) : base(context)
        {
        }

        public WebSettings Settings { get; } = new WebSettings();
        public string Url { get; private set; }
        internal IDocument Document { get; private set; }

        public static void SetWebContentsDebuggingEnabled(bool enabled)
        {
        }

        public void AddJavascriptInterface(Java.Lang.Object obj, string interfaceName) => interfaces[interfaceName] = obj;
        public void SetWebViewClient(WebViewClient client) => this.client = client;
        public void SetWebChromeClient(WebChromeClient client) => chrome = client;
        /// <summary>
        /// Only the URL is kept here, unlike Android, which also saves the back and forward
        /// history.
        /// </summary>
        public void SaveState(Bundle outState) => outState.PutString("url", Url);
        public void RestoreState(Bundle inState) => LoadUrl(inState.GetString("url"));
        /// <summary>
        /// The document name is ignored and the adapter prints nothing.
        /// </summary>
        public PrintDocumentAdapter CreatePrintDocumentAdapter(string documentName) => new PrintDocumentAdapter();
        public PrintDocumentAdapter CreatePrintDocumentAdapter() => new PrintDocumentAdapter();

        public void LoadUrl(string url)
        {
            if (url.StartsWith("javascript:"))
            {
                AndroidHost.Current.Post(() => run(url.Substring("javascript:".Length)));
                return;
            }
            int load = ++loads;
            AndroidHost.Current.Post(() => this.load(load, url, null));
        }

        public void LoadDataWithBaseURL(string baseUrl, string data, string mimeType, string encoding, string historyUrl)
        {
            int load = ++loads;
            AndroidHost.Current.Post(() => this.load(load, baseUrl ?? "about:blank", data));
        }

        public void EvaluateJavascript(string script, IValueCallback resultCallback)
        {
            AndroidHost.Current.Post(() =>
            {
                string result = run(script);
                resultCallback?.OnReceiveValue(result);
            });
        }

        private void load(int load, string url, string html)
        {
            Url = url;
            client.OnPageStarted(this, url, null);
            if (load != loads)
            {
                // OnPageStarted loaded another page instead.
                return;
            }
            html ??= File.ReadAllText(new Uri(URLUtil.StripAnchor(url)).LocalPath);
            var scripting = new PageScripts();
            var context = BrowsingContext.New(Configuration.Default.With(scripting.Js).With(scripting));
            var ui = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(null);
            Document = context.OpenAsync(request => request.Content(html).Address(url)).Result;
            SynchronizationContext.SetSynchronizationContext(ui);
            scripting.Loaded = true;
            engine = scripting.Js.GetOrCreateJint(Document);
            engine.SetValue("setTimeout", new Func<JsValue, JsValue, int>((callback, delay) =>
            {
                var page = engine;
                // The delay is ignored and the callback is only queued on the UI thread, and the
                // returned id is always 0, unlike a browser, which waits the delay and returns a
                // distinct id.
                AndroidHost.Current.Post(() => page.Invoke(callback));
                return 0;
            }));
            foreach (var bridge in interfaces)
            {
                IDictionary<string, object> exposed = new ExpandoObject();
                foreach (var method in bridge.Value.GetType().GetMethods())
                {
                    var export = method.GetCustomAttribute<Java.Interop.ExportAttribute>();
                    if (export != null)
                    {
                        var types = method.GetParameters().Select(p => p.ParameterType).Append(method.ReturnType).ToArray();
                        exposed[export.Name] = method.CreateDelegate(Expression.GetDelegateType(types), bridge.Value);
                    }
                }
                engine.SetValue(bridge.Key, exposed);
            }
            client.OnPageFinished(this, url);
        }

        /// <summary>
        /// Runs a script in the page and gives its value as JSON; an error goes to the console.
        /// </summary>
        private string run(string script)
        {
            if (engine == null)
            {
                return "null";
            }
            try
            {
                var value = engine.Evaluate(script);
                var json = new Jint.Native.Json.JsonSerializer(engine).Serialize(value, JsValue.Undefined, JsValue.Undefined);
                return json.IsUndefined() ? "null" : json.ToString();
            }
            catch (Exception e)
            {
                // Errors are reported with line number 0 and the page URL as source.
                chrome.OnConsoleMessage(new ConsoleMessage(e.Message, Url, 0));
                return "null";
            }
        }

        /// <summary>
        /// A tap on the innermost element showing just this text.
        /// </summary>
        internal void Click(string text)
        {
            var element = Document.Body.QuerySelectorAll("*").FirstOrDefault(e => e.TextContent.Trim() == text && !e.Children.Any(c => c.TextContent.Trim() == text))
                ?? throw new ArgumentException("no " + text + " on the page");
            element.Dispatch(new Event("click", true, true));
        }

        internal override string Show()
        {
            if (Document?.Body == null)
            {
                return null;
            }
            var texts = Document.Body.GetDescendants().OfType<IText>().Where(t => t.ParentElement?.LocalName is not ("script" or "style"));
            return Regex.Replace(string.Join(" ", texts.Select(t => t.Data.Trim())), @"\s+", " ").Trim();
        }
    }
}
