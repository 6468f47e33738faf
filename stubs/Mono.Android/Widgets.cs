// Stand-in for Android.Widget: the widgets, adapters and list views the app uses, each telling
// the host's screen what it shows.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Views;

namespace Android.Widget
{
    public class TextView : View
    {
        public TextView(Context context) : base(context)
        {
        }

        public string Text { get; set; } = "";
        public string Hint { get; set; }
        internal override string Show() => Text;
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context)
        {
        }

        internal override string Show() => "[" + Text + "]";
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context)
        {
        }

        internal override string Show() => "_" + (Text == "" ? Hint : Text) + "_";
    }

    public class CompoundButton : Button
    {
        public CompoundButton(Context context) : base(context)
        {
        }

        public bool Checked { get; set; }

        internal override bool PerformClick()
        {
            Checked = !Checked;
            return base.PerformClick();
        }

        internal override string Show() => (Checked ? "(x) " : "( ) ") + Text;
    }

    public class CheckBox : CompoundButton
    {
        public CheckBox(Context context) : base(context)
        {
        }
    }

    public class RadioButton : CompoundButton
    {
        public RadioButton(Context context) : base(context)
        {
        }
    }

    public class ImageView : View
    {
        private int resource;

        public ImageView(Context context) : base(context)
        {
        }

        public void SetImageResource(int resId) => resource = resId;
        internal override string Show() => resource == 0 ? null : "<" + AndroidHost.Current.ResourceName("Drawable", resource) + ">";
    }

    public class ProgressBar : View
    {
        public ProgressBar(Context context) : base(context)
        {
        }

        public int Progress { get; set; }
        public int Max { get; set; } = 100;
        public bool Indeterminate { get; set; }
        internal override string Show() => Indeterminate ? "[working...]" : "[progress " + Progress + "/" + Max + "]";
    }

    public class NumberPicker : View
    {
        private string[] displayedValues;

        public NumberPicker(Context context) : base(context)
        {
        }

        public int MinValue { get; set; }
        public int MaxValue { get; set; }
        public int Value { get; set; }
        public bool WrapSelectorWheel { get; set; }
        public void SetDisplayedValues(string[] values) => displayedValues = values;
        public void ClearFocus()
        {
        }

        /// <summary>
        /// Typing a shown value picks it; a value the picker does not show is refused.
        /// </summary>
        internal void Type(string text)
        {
            int index = Array.IndexOf(displayedValues, text);
            Value = index >= 0 ? index : throw new ArgumentException("the picker does not show " + text);
        }
        internal override string Show() => "< " + displayedValues[Value] + " >";
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context)
        {
        }
    }

    public class FrameLayout : ViewGroup
    {
        public new class LayoutParams : ViewGroup.LayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height)
            {
            }

            public GravityFlags Gravity { get; set; }
        }

        public FrameLayout(Context context) : base(context)
        {
        }
    }

    public enum ToastLength
    {
        Short = 0,
        Long = 1
    }

    public class Toast : Java.Lang.Object
    {
        private string text;

        /// <summary>
        /// This stub ignores the context and the duration, and Show only appends the text to the
        /// host's Toasts list; Android's Toast shows the message on screen for a short or long
        /// time.
        /// </summary>
        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast { text = text };
        public void Show() => AndroidHost.Current.Toasts.Add(text);
    }

    public interface IListAdapter
    {
        int Count { get; }
        View GetView(int position, View convertView, ViewGroup parent);
    }

    public abstract class BaseAdapter : Java.Lang.Object, IListAdapter
    {
        internal event Action Changed;

        public abstract int Count { get; }
        public abstract Java.Lang.Object GetItem(int position);
        public abstract long GetItemId(int position);
        public abstract View GetView(int position, View convertView, ViewGroup parent);
        public void NotifyDataSetChanged() => Changed?.Invoke();
    }

    /// <summary>
    /// Only None and MultipleModal exist in this stub; Android's ChoiceMode also has Single (1) and
    /// Multiple (2).
    /// </summary>
    public enum ChoiceMode
    {
        None = 0,
        MultipleModal = 3
    }

    public class AdapterView : ViewGroup
    {
        public class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(int position)
            {
                Position = position;
            }

            public int Position { get; }
        }

        public interface IOnItemClickListener
        {
            void OnItemClick(AdapterView parent, View view, int position, long id);
        }

        private IListAdapter adapter;
        private List<View> rows;

        public AdapterView(Context context) : base(context)
        {
        }

        public event EventHandler<ItemClickEventArgs> ItemClick;
        public IOnItemClickListener OnItemClickListener { get; set; }

        public IListAdapter Adapter
        {
            get => adapter;
            set
            {
                adapter = value;
                rows = null;
                if (value is BaseAdapter b)
                {
                    b.Changed += () => rows = null;
                }
            }
        }

        /// <summary>
        /// The row views, kept until the adapter's data change.
        /// </summary>
        internal List<View> Rows
        {
            get
            {
                if (rows == null && adapter != null)
                {
                    rows = new List<View>();
                    for (int i = 0; i < adapter.Count; i++)
                    {
                        // Every row view is made at once with a null convertView and then kept;
                        // Android's list views make only the rows on screen and pass recycled
                        // views as convertView.
                        rows.Add(adapter.GetView(i, null, this));
                        rows[i].Parent = this;
                    }
                }
                return rows ?? new List<View>();
            }
        }

        internal virtual void TapRow(int position)
        {
            View row = Rows[position];
            if (!row.PerformClick())
            {
                ItemClick?.Invoke(this, new ItemClickEventArgs(position));
                // This stub passes the position as the id, while Android passes the adapter's
                // GetItemId for that position.
                OnItemClickListener?.OnItemClick(this, row, position, position);
            }
        }

        internal virtual string RowMark(int position) => "";

        internal override string Show()
        {
            return string.Concat(Rows.Select((row, i) => "\n  " + i + ": " + RowMark(i)
                + string.Join(" ", row.Visible().Select(v => v.Show()).Where(s => !string.IsNullOrEmpty(s)))));
        }
    }

    public class AbsListView : AdapterView
    {
        public interface IMultiChoiceModeListener
        {
            bool OnActionItemClicked(ActionMode mode, IMenuItem item);
            bool OnCreateActionMode(ActionMode mode, IMenu menu);
            void OnDestroyActionMode(ActionMode mode);
            void OnItemCheckedStateChanged(ActionMode mode, int position, long id, bool @checked);
            bool OnPrepareActionMode(ActionMode mode, IMenu menu);
        }

        private IMultiChoiceModeListener multiChoiceListener;

        internal void ClickActionItem(IMenuItem item) => multiChoiceListener.OnActionItemClicked(ActionMode, item);
        private readonly HashSet<int> checkedRows = new HashSet<int>();

        public AbsListView(Context context) : base(context)
        {
        }

        /// <summary>
        /// Nothing reads this value: CheckRow starts the action mode whatever it holds, while
        /// Android starts the multi-choice action mode on a long press only under MultipleModal.
        /// </summary>
        public ChoiceMode ChoiceMode { get; set; }
        internal ActionMode ActionMode { get; private set; }

        public void SetMultiChoiceModeListener(IMultiChoiceModeListener listener) => multiChoiceListener = listener;

        /// <summary>
        /// A long press: checks or unchecks a row, starting the action mode with the first.
        /// </summary>
        internal void CheckRow(int position)
        {
            if (ActionMode == null)
            {
                ActionMode = new ActionMode();
                ActionMode.Finished = () =>
                {
                    multiChoiceListener.OnDestroyActionMode(ActionMode);
                    ActionMode = null;
                    checkedRows.Clear();
                };
                multiChoiceListener.OnCreateActionMode(ActionMode, ActionMode.Menu);
            }
            bool isChecked = checkedRows.Add(position) || !checkedRows.Remove(position);
            // The id given is again the position, not the adapter's GetItemId as in Android.
            multiChoiceListener.OnItemCheckedStateChanged(ActionMode, position, position, isChecked);
            if (checkedRows.Count == 0)
            {
                ActionMode.Finish();
            }
        }

        internal override void TapRow(int position)
        {
            if (ActionMode != null)
            {
                CheckRow(position);
            }
            else
            {
                base.TapRow(position);
            }
        }

        internal override string RowMark(int position) => ActionMode == null ? "" : checkedRows.Contains(position) ? "[x] " : "[ ] ";
    }

    public class ListView : AbsListView
    {
        public ListView(Context context) : base(context)
        {
        }
    }

    public class GridView : AbsListView
    {
        public GridView(Context context) : base(context)
        {
        }
    }
}
