// Stands in for the Android system that runs the app: it creates the [Application] class, starts
// the launcher activity, keeps the activity stack, runs posted work and async continuations on
// its one UI thread, and shows the screen on the console, where typed commands drive the app.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Print;
using Android.Runtime;
using Android.Views;
using Android.Webkit;
using Android.Widget;

namespace Android.App
{
    public class AndroidHost
    {
        public const string Commands = "tap ID | row N | check N | menu ID|home | button TEXT | swipe left|right | type ID TEXT | touch X Y | click TEXT | clip TEXT | share TEXT | back | quit";

        private class Looper : SynchronizationContext
        {
            private readonly Queue<(SendOrPostCallback callback, object state)> queue = new Queue<(SendOrPostCallback, object)>();
            private int operations;

            public override void Post(SendOrPostCallback d, object state)
            {
                lock (queue)
                {
                    queue.Enqueue((d, state));
                    Monitor.PulseAll(queue);
                }
            }

            /// <summary>
            /// Send only queues the callback and returns before it runs, unlike
            /// SynchronizationContext.Send in .NET, which runs it and returns afterwards.
            /// </summary>
            public override void Send(SendOrPostCallback d, object state) => Post(d, state);
            /// <summary>
            /// Every copy is this same context and shares its queue, whereas the base
            /// SynchronizationContext.CreateCopy returns a new context.
            /// </summary>
            public override SynchronizationContext CreateCopy() => this;
            public override void OperationStarted() => Interlocked.Increment(ref operations);

            public override void OperationCompleted()
            {
                lock (queue)
                {
                    operations--;
                    Monitor.PulseAll(queue);
                }
            }

            /// <summary>
            /// Runs the next posted piece of work; while async work is under way, waits for it.
            /// </summary>
            public bool RunOne(bool wait)
            {
                (SendOrPostCallback callback, object state) item;
                lock (queue)
                {
                    while (queue.Count == 0)
                    {
                        if (!wait || operations <= 0)
                        {
                            return false;
                        }
                        // Waiting 60 seconds for posted work while operations are still counted
                        // ends in a TimeoutException; Android's looper waits without limit.
                        if (!Monitor.Wait(queue, 60000))
                        {
                            throw new TimeoutException("The app's work did not end.");
                        }
                    }
                    item = queue.Dequeue();
                }
                item.callback(item.state);
                return true;
            }
        }

        public static AndroidHost Current;

        private readonly Looper looper = new Looper();
        private Assembly app;
        private Type resource;

        public AndroidHost(string dataFolder)
        {
            Current = this;
            DataFolder = Path.GetFullPath(dataFolder);
            Directory.CreateDirectory(DataFolder);
            Preferences = new SharedPreferences(Path.Combine(DataFolder, "shared_prefs.txt"));
        }

        public string DataFolder { get; }
        public List<Activity> Stack { get; } = new List<Activity>();
        public List<Dialog> Dialogs { get; } = new List<Dialog>();
        public List<string> Toasts { get; } = new List<string>();
        public ClipboardManager Clipboard { get; } = new ClipboardManager();
        public PrintManager Printer { get; } = new PrintManager();
        public ISharedPreferences Preferences { get; }
        public Resources Resources { get; } = new Resources();
        public AssetManager Assets { get; } = new AssetManager();
        public Activity Top => Stack.LastOrDefault();
        public Dialog TopDialog => Dialogs.LastOrDefault(d => d.Context == Top);

        /// <summary>
        /// Runs the app on the console until it closes or "quit" is typed.
        /// </summary>
        public static void Run(Type application, Type launcher, string dataFolder)
        {
            var host = new AndroidHost(dataFolder);
            Console.Write(host.Start(application, launcher));
            Console.WriteLine("commands: " + Commands);
            string line;
            while (host.Stack.Count > 0 && (line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                try
                {
                    Console.Write(host.Command(line));
                }
                catch (ArgumentException e)
                {
                    Console.WriteLine("? " + e.Message + " - commands: " + Commands);
                }
            }
        }

        public string Start(Type application, Type launcher)
        {
            app = launcher.Assembly;
            resource = app.GetType(launcher.Namespace + ".Resource");
            onUiThread(() =>
            {
                var instance = (Application)Activator.CreateInstance(application, IntPtr.Zero, JniHandleOwnership.DoNotTransfer);
                instance.OnCreate();
                StartActivity(new Intent(instance, launcher), null, -1);
            });
            return Screen();
        }

        public void Post(Action action) => looper.Post(_ => action(), null);

        /// <summary>
        /// Runs one piece of posted work, if there is one.
        /// </summary>
        public bool Step()
        {
            bool ran = false;
            onUiThread(() => ran = looper.RunOne(false), false);
            return ran;
        }

        private void onUiThread(Action action, bool untilIdle = true)
        {
            var previous = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(looper);
            try
            {
                action();
                while (untilIdle && looper.RunOne(true))
                {
                }
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(previous);
            }
        }

        internal string AppFile(string path) => Path.Combine(Path.GetDirectoryName(app.Location), path);
        internal Type AppType(string name) => app.GetType(name);
        internal int ResourceId(string kind, string name) => (int)resource.GetNestedType(kind).GetField(name).GetRawConstantValue();

        internal string ResourceName(string kind, int id)
        {
            return resource.GetNestedType(kind).GetFields().FirstOrDefault(f => f.IsLiteral && (int)f.GetRawConstantValue() == id)?.Name ?? id.ToString();
        }

        internal XDocument LoadXml(string folder, int id)
        {
            return XDocument.Load(AppFile("Resources/" + folder + "/" + ResourceName(char.ToUpper(folder[0]) + folder.Substring(1), id) + ".xml"));
        }

        internal void StartActivity(Intent intent, Activity caller, int requestCode)
        {
            // An implicit intent goes to the first app type whose IntentFilter lists its action,
            // and categories and data type are ignored; Android also matches categories and data,
            // and offers a chooser when several activities match.
            Type type = intent.Component ?? app.GetTypes().First(t => t.GetCustomAttributes<IntentFilterAttribute>().Any(f => f.Actions.Contains(intent.Action)));
            // ClearTask empties the whole stack on its own, while in Android
            // FLAG_ACTIVITY_CLEAR_TASK takes effect only together with FLAG_ACTIVITY_NEW_TASK.
            if (intent.Flags.HasFlag(ActivityFlags.ClearTask))
            {
                Stack.Clear();
            }
            var previous = Top;
            var activity = (Activity)Activator.CreateInstance(type);
            activity.Intent = intent;
            activity.Caller = caller;
            activity.RequestCode = requestCode;
            Stack.Add(activity);
            if (previous != null && previous.GetType().GetCustomAttribute<ActivityAttribute>().NoHistory)
            {
                Stack.Remove(previous);
            }
            // Only OnCreate runs, with a null bundle; Android would also pause the previous
            // activity and then start and resume the new one.
            activity.OnCreate(null);
        }

        internal void Finish(Activity activity)
        {
            Stack.Remove(activity);
            Dialogs.RemoveAll(d => d.Context == activity);
            if (activity.RequestCode >= 0 && Stack.Contains(activity.Caller))
            {
                Post(() => activity.Caller.OnActivityResult(activity.RequestCode, activity.ResultCode, activity.ResultData));
            }
        }

        private IEnumerable<View> visibleViews()
        {
            var dialog = TopDialog;
            var roots = dialog == null ? new[] { Top?.ContentView } : new[] { dialog.View, dialog.List };
            return roots.Where(r => r != null).SelectMany(r => r.Visible());
        }

        private T find<T>(Func<T, bool> test = null) where T : View
        {
            return visibleViews().OfType<T>().FirstOrDefault(test ?? (v => true)) ?? throw new ArgumentException("nothing to do that with on the screen");
        }

        private View findById(string name)
        {
            int id = resource.GetNestedType("Id").GetField(name) == null ? throw new ArgumentException("no view " + name) : ResourceId("Id", name);
            return find<View>(v => v.Id == id);
        }

        private static int rowOf(AdapterView list, string arg)
        {
            return int.TryParse(arg, out int row) && row >= 0 && row < list.Rows.Count ? row : throw new ArgumentException("no row " + arg);
        }

        private Menu optionsMenu()
        {
            var menu = new Menu();
            Top.OnCreateOptionsMenu(menu);
            Top.OnPrepareOptionsMenu(menu);
            return menu;
        }

        private AbsListView selecting() => Top?.ContentView?.Visible().OfType<AbsListView>().FirstOrDefault(l => l.ActionMode != null);

        /// <summary>
        /// Carries out one typed command, lets the app finish what it started, and gives the screen.
        /// </summary>
        public string Command(string line, bool untilIdle = true)
        {
            string[] words = line.Trim().Split(' ', 2);
            string arg = words.Length > 1 ? words[1] : "";
            onUiThread(() =>
            {
                switch (words[0])
                {
                    case "tap":
                        findById(arg).PerformClick();
                        break;
                    case "row":
                        var rows = find<AdapterView>();
                        rows.TapRow(rowOf(rows, arg));
                        break;
                    case "check":
                        var grid = find<AbsListView>();
                        grid.CheckRow(rowOf(grid, arg));
                        break;
                    case "menu":
                        var list = selecting();
                        if (list != null)
                        {
                            list.ClickActionItem(list.ActionMode.Menu.Items.First(i => i.ItemId == ResourceId("Id", arg)));
                            break;
                        }
                        var item = arg == "home" ? new MenuItem { ItemId = 16908332 } : optionsMenu().Items.FirstOrDefault(i => ResourceName("Id", i.ItemId) == arg);
                        if (item == null || !item.IsEnabled)
                        {
                            throw new ArgumentException("menu item " + arg + " is not there or not enabled");
                        }
                        Top.OnOptionsItemSelected(item);
                        break;
                    case "button":
                        var dialog = TopDialog ?? throw new ArgumentException("no dialog");
                        var button = dialog.Buttons.FirstOrDefault(b => b.Value.text == arg);
                        if (button.Value.text == null)
                        {
                            throw new ArgumentException("no button " + arg);
                        }
                        button.Value.handler?.Invoke(dialog, new DialogClickEventArgs(button.Key));
                        dialog.Dismiss();
                        break;
                    case "swipe":
                        var touched = find<View>(v => v.touchListener != null);
                        float from = arg == "left" ? 300 : 60;
                        touched.touchListener.OnTouch(touched, new MotionEvent(MotionEventActions.Down, from, 200, 0));
                        touched.touchListener.OnTouch(touched, new MotionEvent(MotionEventActions.Up, 360 - from, 200, 100));
                        break;
                    case "type":
                        string[] field = arg.Split(' ', 2);
                        if (field.Length == 2 && resource.GetNestedType("Id").GetField(field[0]) != null)
                        {
                            ((TextView)findById(field[0])).Text = field[1];
                        }
                        else
                        {
                            find<NumberPicker>().Type(arg);
                        }
                        break;
                    case "touch":
                        string[] point = arg.Split(' ');
                        find<View>(v => v.Show()?.StartsWith("(") == true && v is not CompoundButton)
                            .OnTouchEvent(new MotionEvent(MotionEventActions.Up, float.Parse(point[0]), float.Parse(point[1]), 0));
                        break;
                    case "click":
                        find<WebView>().Click(arg);
                        break;
                    case "clip":
                        Clipboard.PrimaryClip = ClipData.NewPlainText("text", arg);
                        break;
                    case "share":
                        StartActivity(new Intent(Intent.ActionProcessText).PutExtra(Intent.ExtraProcessText, arg), null, -1);
                        break;
                    case "back":
                        if (TopDialog != null)
                        {
                            TopDialog.Dismiss();
                        }
                        else if (selecting() != null)
                        {
                            selecting().ActionMode.Finish();
                        }
                        else
                        {
                            Top.OnBackPressed();
                        }
                        break;
                    default:
                        throw new ArgumentException("unknown command " + words[0]);
                }
            }, untilIdle);
            return Screen();
        }

        /// <summary>
        /// The top activity's visible views, menu, open dialog and new toasts, a line each.
        /// </summary>
        public string Screen()
        {
            var screen = new StringBuilder();
            if (Top == null)
            {
                return "(the app has closed)\n";
            }
            screen.Append("== " + (Top.GetType().GetCustomAttribute<ActivityAttribute>().Label ?? Top.GetType().Name) + " ==\n");
            void show(View root)
            {
                foreach (var view in root?.Visible() ?? Enumerable.Empty<View>())
                {
                    string shown = view.Show();
                    if (!string.IsNullOrEmpty(shown))
                    {
                        screen.Append(((view.Id == 0 ? "" : "#" + ResourceName("Id", view.Id) + " ") + shown).TrimStart('\n') + "\n");
                    }
                }
            }
            show(Top.ContentView);
            var list = selecting();
            var items = list != null ? list.ActionMode.Menu.Items : optionsMenu().Items;
            if (items.Count > 0)
            {
                screen.Append(list != null ? "selection menu:" : "menu:");
                screen.Append(string.Concat(items.Select(i => " " + ResourceName("Id", i.ItemId) + (i.IsEnabled ? "" : "(disabled)"))) + "\n");
            }
            var dialog = TopDialog;
            if (dialog != null)
            {
                screen.Append("-- dialog: " + dialog.Title + " --\n" + (dialog.Message == null ? "" : dialog.Message + "\n"));
                show(dialog.View);
                show(dialog.List);
                screen.Append(dialog.Show(string.Concat(dialog.Buttons.Reverse().Select(b => b.Value).Select(b => "[" + b.text + "] ")) + "\n"));
            }
            screen.Append(string.Concat(Toasts.Select(t => "toast: " + t + "\n")));
            Toasts.Clear();
            return screen.ToString();
        }
    }
}
