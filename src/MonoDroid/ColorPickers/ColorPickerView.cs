/*
 * Provides a touch colour picker. ColorPickerView paints a grid of hue and brightness samples, and
 * each touch converts its position to a colour, stores it in the public Color field and raises
 * ColorChanged with it.
 */
using Android.Content;
using Android.Views;
using Android.Util;
using Android.OS;
using Android.Graphics;
using Android.Runtime;


namespace MonoDroid.ColorPickers
{
    public delegate void ColorChangedEventHandler(object sender, ColorChangedEventArgs e);

    public class ColorChangedEventArgs : System.EventArgs
    {
        public ColorChangedEventArgs(Color color)
        {
            Color = color;
        }

        public Color Color { get; private set; }
    }

    /// <summary>
    /// Draws the hues from left to right, bright at the top and dark at the bottom; a touch
    /// picks the colour under it.
    /// </summary>
    public class ColorPickerView : View
    {
        const int STEPS = 36;
        public Color Color;
        public event ColorChangedEventHandler ColorChanged;

        public ColorPickerView(Context context) : base(context)
        {
        }

        private Color colorAt(float x, float y)
        {
            // Position maps linearly to HSV with full saturation and is clamped so drags past the
            // edges stay valid: on a 360×200 view, x=180 and y=50 give hue 179.5 and value 0.75.
            float hue = System.Math.Clamp(x / Width, 0f, 1f) * 359f;
            float value = 1f - System.Math.Clamp(y / Height, 0f, 1f);
            return new Color(Color.HSVToColor(new float[] { hue, 1f, value }));
        }

        protected override void OnDraw(Canvas canvas)
        {
            var paint = new Paint();
            // Draws 36×36 cells, each filled with the colour at its top-left corner.
            float w = (float)Width / STEPS, h = (float)Height / STEPS;
            for (int i = 0; i < STEPS; i++)
            {
                for (int j = 0; j < STEPS; j++)
                {
                    paint.Color = colorAt(i * w, j * h);
                    canvas.DrawRect(i * w, j * h, (i + 1) * w, (j + 1) * h, paint);
                }
            }
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            Color = colorAt(e.GetX(), e.GetY());
            ColorChanged?.Invoke(this, new ColorChangedEventArgs(Color));
            // Returning true claims the gesture, so move events keep updating the colour during a
            // drag.
            return true;
        }
    }
}
