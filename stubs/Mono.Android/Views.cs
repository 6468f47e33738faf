// Stand-in for Android.Views: the view tree, menus, layout inflation from the app's XML, and
// touches turned into gestures.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;

namespace Android.Views
{
    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8
    }

    [Flags]
    public enum GravityFlags
    {
        Center = 17
    }

    public interface IViewParent
    {
        IViewParent Parent { get; }
    }

    public class ViewPropertyAnimator : Java.Lang.Object
    {
        private readonly View view;

        internal ViewPropertyAnimator(View view)
        {
            this.view = view;
        }

        /// <summary>
        /// The duration is ignored, since nothing is animated and property changes take effect at
        /// once.
        /// </summary>
        public ViewPropertyAnimator SetDuration(long duration) => this;

        public ViewPropertyAnimator Alpha(float value)
        {
            view.Alpha = value;
            return this;
        }

        /// <summary>
        /// Nothing is drawn, so the animation ends at once and its end action runs.
        /// </summary>
        public ViewPropertyAnimator WithEndAction(Java.Lang.Runnable action)
        {
            action.Run();
            return this;
        }
    }

    public class View : Java.Lang.Object
    {
        public interface IOnTouchListener
        {
            bool OnTouch(View v, MotionEvent e);
        }

        internal IOnTouchListener touchListener;

        public View(Context context)
        {
            Context = context;
        }

        public Context Context { get; }
        public int Id { get; set; }
        public ViewStates Visibility { get; set; }
        public Java.Lang.Object Tag { get; set; }
        public float Alpha { get; set; } = 1;
        /// <summary>
        /// Width and height are fixed at 360, unlike Android, where they give the view's size after
        /// layout.
        /// </summary>
        public int Width => 360;
        public int Height => 360;
        public ViewGroup.LayoutParams LayoutParameters { get; set; }
        public IViewParent Parent { get; internal set; }
        public event EventHandler Click;

        public virtual View FindViewById(int id) => Id == id ? this : null;
        public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);
        public ViewPropertyAnimator Animate() => new ViewPropertyAnimator(this);
        public void SetOnTouchListener(IOnTouchListener listener) => touchListener = listener;
        protected virtual void OnDraw(Canvas canvas)
        {
        }

        public virtual bool OnTouchEvent(MotionEvent e) => false;

        internal virtual bool PerformClick()
        {
            Click?.Invoke(this, EventArgs.Empty);
            return Click != null;
        }

        internal virtual IEnumerable<View> Children => Enumerable.Empty<View>();

        internal IEnumerable<View> Visible()
        {
            return Visibility != ViewStates.Visible ? Enumerable.Empty<View>() : new[] { this }.Concat(Children.SelectMany(c => c.Visible()));
        }

        /// <summary>
        /// What the screen shows of this view alone, or null.
        /// </summary>
        internal virtual string Show() => GetType().Assembly == typeof(View).Assembly ? null : "(" + GetType().Name + ")";
    }

    public class ViewGroup : View, IViewParent
    {
        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int WrapContent = -2;

            /// <summary>
            /// The width and height are dropped, unlike Android, which keeps them in the Width and
            /// Height fields.
            /// </summary>
            public LayoutParams(int width, int height)
            {
            }
        }

        private readonly List<View> children = new List<View>();

        public ViewGroup(Context context) : base(context)
        {
        }

        public void AddView(View child)
        {
            children.Add(child);
            child.Parent = this;
        }

        internal override IEnumerable<View> Children => children;

        public override View FindViewById(int id) => base.FindViewById(id) ?? children.Select(c => c.FindViewById(id)).FirstOrDefault(v => v != null);
    }

    public enum MotionEventActions
    {
        Down = 0,
        Up = 1
    }

    public class MotionEvent : Java.Lang.Object
    {
        private readonly float x, y;

        internal MotionEvent(MotionEventActions action, float x, float y, long eventTime)
        {
            Action = action;
            this.x = x;
            this.y = y;
            EventTime = eventTime;
        }

        public MotionEventActions Action { get; }
        public long EventTime { get; }
        /// <summary>
        /// This is fixed at 1, unlike Android, where it counts the fingers down in the event.
        /// </summary>
        public int PointerCount => 1;
        public float GetX() => x;
        public float GetY() => y;
    }

    public class GestureDetector : Java.Lang.Object
    {
        public interface IOnGestureListener
        {
            bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY);
        }

        public class SimpleOnGestureListener : Java.Lang.Object, IOnGestureListener
        {
            public virtual bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY) => false;
        }

        private readonly IOnGestureListener listener;
        private MotionEvent down;

        public GestureDetector(IOnGestureListener listener)
        {
            this.listener = listener;
        }

        /// <summary>
        /// A down then an up make a fling, its velocity in pixels a second.
        /// </summary>
        public bool OnTouchEvent(MotionEvent e)
        {
            if (e.Action == MotionEventActions.Down)
            {
                down = e;
                return true;
            }
            // Any up after a down calls OnFling, unlike Android, which reports a fling only past a
            // minimum speed and distance; the elapsed time is at least 1 ms, so 100 pixels in 50
            // ms gives 2000 pixels a second.
            float seconds = Math.Max(1, e.EventTime - down.EventTime) / 1000f;
            return listener.OnFling(down, e, (e.GetX() - down.GetX()) / seconds, (e.GetY() - down.GetY()) / seconds);
        }
    }

    public interface IMenuItem
    {
        int ItemId { get; }
        bool IsEnabled { get; }
        IMenuItem SetEnabled(bool enabled);
    }

    public interface IMenu
    {
        void Clear();
        IMenuItem FindItem(int id);
    }

    class MenuItem : IMenuItem
    {
        public int ItemId { get; set; }
        public bool IsEnabled { get; set; } = true;

        public IMenuItem SetEnabled(bool enabled)
        {
            IsEnabled = enabled;
            return this;
        }
    }

    class Menu : IMenu
    {
        public readonly List<MenuItem> Items = new List<MenuItem>();

        public void Clear() => Items.Clear();
        public IMenuItem FindItem(int id) => Items.FirstOrDefault(i => i.ItemId == id);
    }

    public class MenuInflater : Java.Lang.Object
    {
        public void Inflate(int menuRes, IMenu menu)
        {
            var host = AndroidHost.Current;
            foreach (var item in host.LoadXml("menu", menuRes).Root.Elements("item"))
            {
                ((Menu)menu).Items.Add(new MenuItem { ItemId = host.ResourceId("Id", Attr(item, "id")) });
            }
        }

        /// <summary>
        /// An android: attribute with its "@+id/" or "@string/" reference resolved to a name or text.
        /// </summary>
        internal static string Attr(XElement element, string name)
        {
            string value = (string)element.Attribute(XName.Get(name, "http://schemas.android.com/apk/res/android"));
            if (value != null && value.StartsWith("@string/"))
            {
                return AndroidHost.Current.Resources.GetString(AndroidHost.Current.ResourceId("String", value.Substring(8)));
            }
            return value?.Substring(value.StartsWith("@+id/") ? 5 : 0);
        }
    }

    public class ActionMode : Java.Lang.Object
    {
        internal readonly Menu Menu = new Menu();
        internal Action Finished;

        public MenuInflater MenuInflater { get; } = new MenuInflater();
        public void Finish() => Finished();
    }

    public class LayoutInflater : Java.Lang.Object
    {
        private readonly Context context;

        private LayoutInflater(Context context)
        {
            this.context = context;
        }

        public static LayoutInflater From(Context context) => new LayoutInflater(context);

        public View Inflate(int resource, ViewGroup root)
        {
            // The root is ignored and the view is never added to it, unlike Android, where a
            // non-null root gets the inflated view attached.
            return build(AndroidHost.Current.LoadXml("layout", resource).Root);
        }

        private View build(XElement element)
        {
            string name = element.Name.LocalName.Split('.').Last();
            Type type = typeof(View).Assembly.GetTypes().First(t => t.Name == name && typeof(View).IsAssignableFrom(t));
            var view = (View)Activator.CreateInstance(type, context);
            string id = MenuInflater.Attr(element, "id");
            view.Id = id == null ? 0 : AndroidHost.Current.ResourceId("Id", id);
            view.Visibility = Enum.Parse<ViewStates>(MenuInflater.Attr(element, "visibility") ?? "visible", true);
            if (view is Widget.TextView text)
            {
                text.Text = MenuInflater.Attr(element, "text") ?? "";
                text.Hint = MenuInflater.Attr(element, "hint");
            }
            foreach (var child in element.Elements())
            {
                ((ViewGroup)view).AddView(build(child));
            }
            return view;
        }
    }
}
