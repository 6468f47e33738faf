// Stand-in for Android.App and the support libraries' activity, drawer and navigation view:
// activities with extras and results, dialogs and dialog fragments as the host shows them.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ApplicationAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
        public Android.Content.PM.LaunchMode LaunchMode { get; set; }
        public Android.Content.PM.ConfigChanges ConfigurationChanges { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions)
        {
            Actions = actions;
        }

        public string[] Actions { get; }
        public string[] Categories { get; set; }
        public string DataMimeType { get; set; }
    }

    public enum Result
    {
        Canceled = 0,
        Ok = -1
    }

    public class Application : Context
    {
        public Application(IntPtr javaReference, JniHandleOwnership transfer)
        {
        }

        public virtual void OnCreate()
        {
        }
    }

    public class Activity : Context
    {
        internal View ContentView;
        internal Activity Caller;
        internal int RequestCode = -1;
        internal Result ResultCode = Result.Canceled;
        internal Intent ResultData;

        public Intent Intent { get; internal set; }
        public MenuInflater MenuInflater { get; } = new MenuInflater();
        public LayoutInflater LayoutInflater => LayoutInflater.From(this);
        public FragmentManager FragmentManager { get; } = new FragmentManager();

        protected internal virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected internal virtual void OnPause()
        {
        }

        protected internal virtual void OnSaveInstanceState(Bundle outState)
        {
        }

        protected internal virtual void OnRestoreInstanceState(Bundle savedInstanceState)
        {
        }

        protected internal virtual void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
        }

        public virtual bool OnCreateOptionsMenu(IMenu menu) => true;
        public virtual bool OnPrepareOptionsMenu(IMenu menu) => true;
        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;
        public virtual void OnBackPressed() => Finish();

        public void SetContentView(int layoutResID) => ContentView = LayoutInflater.Inflate(layoutResID, null);
        public View FindViewById(int id) => ContentView?.FindViewById(id);
        public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);
        public void StartActivityForResult(Intent intent, int requestCode) => AndroidHost.Current.StartActivity(intent, this, requestCode);
        /// <summary>
        /// Always queues the action, even on the UI thread, where Android would run it at once.
        /// </summary>
        public void RunOnUiThread(Action action) => AndroidHost.Current.Post(action);
        public void Finish() => AndroidHost.Current.Finish(this);

        public void SetResult(Result resultCode, Intent data)
        {
            ResultCode = resultCode;
            ResultData = data;
        }
    }

    public class Dialog : Java.Lang.Object
    {
        internal string Title, Message;
        internal View View;
        internal ListView List;
        internal readonly SortedDictionary<int, (string text, EventHandler<DialogClickEventArgs> handler)> Buttons = new SortedDictionary<int, (string, EventHandler<DialogClickEventArgs>)>();
        internal Action Dismissed;

        public Dialog(Context context)
        {
            Context = context;
        }

        public Context Context { get; }
        public bool IsShowing => AndroidHost.Current.Dialogs.Contains(this);

        public void SetTitle(string title) => Title = title;
        public void SetMessage(string message) => Message = message;
        /// <summary>
        /// Ignored here; in Android a dialog that is not cancelable stays open on back.
        /// </summary>
        public void SetCancelable(bool flag)
        {
        }

        public void Show()
        {
            if (!IsShowing)
            {
                AndroidHost.Current.Dialogs.Add(this);
            }
        }

        public void Hide() => AndroidHost.Current.Dialogs.Remove(this);

        public void Dismiss()
        {
            Hide();
            Dismissed?.Invoke();
        }

        internal virtual string Show(string screen) => screen;
    }

    public class AlertDialog : Dialog
    {
        public AlertDialog(Context context) : base(context)
        {
        }

        public void SetButton(string text, EventHandler<DialogClickEventArgs> handler) => Buttons[-1] = (text, handler);

        public class Builder : Java.Lang.Object
        {
            private readonly AlertDialog dialog;
            private readonly Context context;

            public Builder(Context context)
            {
                dialog = new AlertDialog(context);
                this.context = context;
            }

            public Builder SetTitle(string title)
            {
                dialog.Title = title;
                return this;
            }

            public Builder SetMessage(string message)
            {
                dialog.Message = message;
                return this;
            }

            public Builder SetMessage(int messageId) => SetMessage(dialog.Context.Resources.GetString(messageId));

            public Builder SetView(View view)
            {
                dialog.View = view;
                return this;
            }

            public Builder SetAdapter(IListAdapter adapter, EventHandler<DialogClickEventArgs> handler)
            {
                dialog.List = new ListView(context) { Adapter = adapter };
                dialog.List.ItemClick += (sender, e) =>
                {
                    handler?.Invoke(dialog, new DialogClickEventArgs(e.Position));
                    dialog.Dismiss();
                };
                return this;
            }

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                dialog.Buttons[-1] = (text, handler);
                return this;
            }

            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                dialog.Buttons[-2] = (text, handler);
                return this;
            }

            /// <summary>
            /// Gives the same dialog on every call; Android builds a new one each time.
            /// </summary>
            public AlertDialog Create() => dialog;

            public AlertDialog Show()
            {
                dialog.Show();
                return dialog;
            }
        }
    }

    public enum ProgressDialogStyle
    {
        Spinner = 0,
        Horizontal = 1
    }

    public class ProgressDialog : AlertDialog
    {
        public ProgressDialog(Context context) : base(context)
        {
        }

        public int Max { get; set; }
        public int Progress { get; set; }
        /// <summary>
        /// Ignored here: the screen shows Progress/Max either way, where Android draws a spinner or
        /// a bar.
        /// </summary>
        public void SetProgressStyle(ProgressDialogStyle style)
        {
        }

        internal override string Show(string screen) => screen + "[progress " + Progress + "/" + Max + "]\n";
    }

    public class Fragment : Java.Lang.Object
    {
        public Bundle Arguments { get; set; }
        public Activity Activity { get; internal set; }
    }

    public class DialogFragment : Fragment
    {
        internal Dialog Dialog;

        /// <summary>
        /// Gives null, unlike Android's DialogFragment, whose default builds a plain Dialog.
        /// </summary>
        public virtual Dialog OnCreateDialog(Bundle savedInstanceState) => null;

        /// <summary>
        /// Shows the dialog at once, while Android adds the fragment by committing the transaction
        /// and shows it after the call returns.
        /// </summary>
        public void Show(FragmentTransaction transaction, string tag)
        {
            Activity = transaction.Activity;
            Dialog = OnCreateDialog(null);
            Dialog.Dismissed = () => transaction.Manager.Fragments.Remove(tag);
            transaction.Manager.Fragments[tag] = this;
            Dialog.Show();
        }
    }

    public class FragmentManager : Java.Lang.Object
    {
        internal readonly Dictionary<string, Fragment> Fragments = new Dictionary<string, Fragment>();
        internal Activity Activity => AndroidHost.Current.Stack.First(a => a.FragmentManager == this);

        public FragmentTransaction BeginTransaction() => new FragmentTransaction { Manager = this, Activity = Activity };
        public Fragment FindFragmentByTag(string tag) => Fragments.TryGetValue(tag, out var fragment) ? fragment : null;
    }

    public class FragmentTransaction : Java.Lang.Object
    {
        internal FragmentManager Manager;
        internal Activity Activity;

        public FragmentTransaction Remove(Fragment fragment)
        {
            (fragment as DialogFragment)?.Dialog.Dismiss();
            return this;
        }

        /// <summary>
        /// Records nothing, so back does not undo the transaction as it would in Android.
        /// </summary>
        public FragmentTransaction AddToBackStack(string name) => this;
    }
}

namespace Android.Support.V7.App
{
    public class ActionBar : Java.Lang.Object
    {
        /// <summary>
        /// Ignored here; Android sets the icon of the up button.
        /// </summary>
        public void SetHomeAsUpIndicator(int resId)
        {
        }

        /// <summary>
        /// Ignored here; Android shows or hides the up button on the action bar.
        /// </summary>
        public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp)
        {
        }
    }

    public class AppCompatActivity : Android.App.Activity
    {
        public ActionBar SupportActionBar { get; } = new ActionBar();
    }
}

namespace Android.Support.V4.Widget
{
    public class DrawerLayout : ViewGroup
    {
        internal bool IsOpen;

        public DrawerLayout(Context context) : base(context)
        {
        }

        /// <summary>
        /// The gravity is ignored; Android opens the drawer that matches it.
        /// </summary>
        public void OpenDrawer(int gravity) => IsOpen = true;
        public void CloseDrawers() => IsOpen = false;

        // The drawer, the last child, shows only while open.
        internal override IEnumerable<Android.Views.View> Children => IsOpen ? base.Children : base.Children.SkipLast(1);
    }
}

namespace Android.Support.Design.Widget
{
    public class NavigationView : FrameLayout
    {
        public class NavigationItemSelectedEventArgs : EventArgs
        {
        }

        public NavigationView(Context context) : base(context)
        {
        }

        public event EventHandler<NavigationItemSelectedEventArgs> NavigationItemSelected;
    }
}
