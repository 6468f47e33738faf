/*
 * A dialog preference that lets the user pick a colour, stores it as a "#RRGGBB" string, and shows
 * it in the summary. The dialog view wraps a colour picker whose changes are captured as a hex
 * string. Binding loads the current value into that picker. Closing with OK persists the captured
 * string if the change listener accepts it. setValue persists a value and fills the "%s"
 * placeholder of the summary text that was captured at construction.
 */
using System;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Preferences;
using Android.Util;
using Android.Views;
using Android.Widget;
using MonoDroid.ColorPickers;
using Android.Graphics;


namespace Android
{
    class ColorPickerPreference : DialogPreference
    {

        public string Value;
        /// <summary>
        /// Last colour chosen in the picker, as "#RRGGBB"; stays null until the picker reports a
        /// change.
        /// </summary>
        string hexColor;
        const string DEFAULT_COLOR = "#000000";

        ColorPickerView colorPicker;

        string unformatedSummary;
        public ColorPickerPreference(Context context) : base(context)
        {
            // Keeps the summary as first given, with its placeholder, because setValue overwrites
            // Summary on each call.
            this.unformatedSummary = this.Summary;
        }
        public ColorPickerPreference(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            this.unformatedSummary = this.Summary;
        }
        public ColorPickerPreference(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            this.unformatedSummary = this.Summary;
        }
        protected override View OnCreateDialogView()
        {
            FrameLayout layout = new FrameLayout(this.Context);
            this.colorPicker = new ColorPickerView(this.Context);

            colorPicker.ColorChanged += ColorPicker_ColorChanged;

            layout.AddView(this.colorPicker);
            return layout;
        }

        void ColorPicker_ColorChanged(object sender, ColorChangedEventArgs e)
        {
            Color color = e.Color;
            // Builds "#RRGGBB" from the red, green and blue bytes, each as two upper-case hex
            // digits, so alpha is dropped; R=255, G=0, B=16 gives "#FF0010".
            hexColor = "#" + color.R.ToString("X2") + color.G.ToString("X2") + color.B.ToString("X2");

        }

        protected override void OnBindDialogView(View view)
        {
            base.OnBindDialogView(view);
            string value = this.getValue();
            // Before any value is set, Value is null and the picker keeps its own starting colour.
            if (value != null)
            {
                Color color = Android.Graphics.Color.ParseColor(value);
                colorPicker.Color = color;
            }
        }

        protected override void OnDialogClosed(bool positiveResult)
        {

            // hexColor is set only by a colour change, so OK without moving the picker keeps the
            // colour as it was.
            if (positiveResult && hexColor != null && this.CallChangeListener(hexColor))
            {
                this.setValue(hexColor);
            }
        }

        protected override Java.Lang.Object OnGetDefaultValue(TypedArray a, int index)
        {
            return a.GetString(index);
        }


        protected override void OnSetInitialValue(bool restorePersistedValue, Java.Lang.Object defaultValue)
        {
            // When restoring, a colour never persisted falls back to "#000000"; otherwise the XML
            // default read by OnGetDefaultValue is used.
            this.setValue(restorePersistedValue ? this.GetPersistedString(DEFAULT_COLOR) : (string)defaultValue);
        }

        public void setValue(string value)
        {
            this.Value = value;
            this.PersistString(this.Value);
            string summary = unformatedSummary;
            // Turns the Java-style "%s" into a .NET "{0}" so String.Format can insert the value;
            // "Colour: %s" with "#FF0010" becomes "Colour: #FF0010".
            summary = summary.Replace("%s", "{0}");
            summary = String.Format(summary, value);

            this.Summary = summary;
        }
        public string getValue()
        {
            return this.Value;
        }
    }
}
