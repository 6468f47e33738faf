/*
 * A dialog preference for an integer chosen from a stepped range, 20 to 300 in steps of 10 by
 * default, stored as an int and shown in the summary. The picker itself works on indexes from 0 to
 * count, and the real numbers are supplied as display strings in Values. Binding rebuilds that
 * list and selects the index of the current value. Closing with OK parses the chosen string back
 * into the int and persists it if the change listener accepts it.
 */
using System;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Preferences;
using Android.Util;
using Android.Views;
using Android.Widget;
using System.Collections.Generic;
using Android.Runtime;



namespace Android
{
    class NumberPickerPreference : DialogPreference
    {
        private NumberPicker picker;

        public int Value;
        private List<string> Values;

        string unformatedSummary;
        public int StepSize = 10;
        /// <summary>
        /// These limits are static, so changing them affects the next dialog of every instance.
        /// </summary>
        public static int MAX_VALUE = 300;
        public static int MIN_VALUE = 20;
        public static bool WRAP_SELECTOR_WHEEL = true;
        public NumberPickerPreference(Context context) : base(context)
        {
            this.unformatedSummary = this.Summary;
        }
        public NumberPickerPreference(Context context, IAttributeSet attrs) :base(context, attrs)
        {
            this.unformatedSummary = this.Summary;
        }
        public NumberPickerPreference(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            this.unformatedSummary = this.Summary;
        }
        protected override View OnCreateDialogView()
        {
            FrameLayout.LayoutParams layoutParams = new FrameLayout.LayoutParams(
                ViewGroup.LayoutParams.WrapContent,
                ViewGroup.LayoutParams.WrapContent
            );
            layoutParams.Gravity = GravityFlags.Center;

            this.picker = new NumberPicker(this.Context);
            this.Values = new List<string>();

            this.picker.LayoutParameters = layoutParams;

            FrameLayout dialogView = new FrameLayout(this.Context);
            dialogView.AddView(this.picker);

            return dialogView;
        }

        protected override void OnBindDialogView(View view)
        {
            base.OnBindDialogView(view);

            // (300 - 20) / 10 = 28, so the indexes 0 to 28 map to the 29 strings "20" through
            // "300".
            int count = (MAX_VALUE - MIN_VALUE) / StepSize;

            this.picker.MinValue = 0;
            this.picker.MaxValue = count;

            this.Values.Clear();
            // The loop yields (MAX_VALUE - MIN_VALUE) / StepSize + 1 strings, one for each picker
            // index.
            for (int i = MIN_VALUE; i <= MAX_VALUE; i += StepSize)
            {
                this.Values.Add(i + "");
                
            }
            this.picker.SetDisplayedValues(Values.ToArray());
            this.picker.WrapSelectorWheel = WRAP_SELECTOR_WHEEL;

            // A stored value that is not on the step grid, such as 25, is not in Values and gives
            // -1 here.
            int value = this.Values.IndexOf(getValue().ToString());
            this.picker.Value = value;
        }
        protected override void OnDialogClosed(bool positiveResult)
        {
            if (positiveResult)
            {
                // Clearing focus commits any number still being typed into the picker before its
                // Value is read.
                this.picker.ClearFocus();
                // Maps the picked index back through Values; index 3 gives "50" and then 50.
                int newValue = int.Parse(Values[picker.Value]);
                if (this.CallChangeListener(newValue))
                {
                    this.setValue(newValue);
                }
            }
        }
        protected override Java.Lang.Object OnGetDefaultValue(TypedArray a, int index)
        {
            // A missing XML default falls back to MIN_VALUE.
            return a.GetInt(index, MIN_VALUE);
        }
        protected override void OnSetInitialValue(bool restorePersistedValue, Java.Lang.Object defaultValue)
        {
            this.setValue(restorePersistedValue ? this.GetPersistedInt(MIN_VALUE) : (int)defaultValue);
        }

        public void setValue(int value)
        {
            this.Value = value;
            this.PersistInt(this.Value);

            string summary = unformatedSummary;
            // Same placeholder conversion as for the colour preference; "Size: %s" with 50 becomes
            // "Size: 50".
            summary = summary.Replace("%s", "{0}");
            summary = String.Format(summary, value);

            this.Summary = summary;
        }
        public int getValue()
        {
            return this.Value;
        }
    }

}
