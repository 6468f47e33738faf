// Stand-in for the Java bridge types of Mono.Android: a Java.Lang.Object wraps the plain values
// the app converts to and from it.
using System;

namespace Java.Lang
{
    public class Object : IDisposable
    {
        internal object Value;

        public Object()
        {
        }

        internal Object(object value)
        {
            Value = value;
        }

        public static implicit operator Object(int value) => new Object(value);
        public static implicit operator Object(string value) => new Object(value);
        public static implicit operator Object(bool value) => new Object(value);
        public static explicit operator int(Object value) => (int)value.Value;
        public static explicit operator string(Object value) => (string)value?.Value;
        public static explicit operator bool(Object value) => (bool)value.Value;

        public override string ToString()
        {
            return Value?.ToString() ?? base.ToString();
        }

        public void Dispose()
        {
        }
    }

    public class Runnable : Object
    {
        internal readonly Action Run;

        public Runnable(Action run)
        {
            Run = run;
        }
    }
}

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        public File(string path)
        {
            AbsolutePath = System.IO.Path.GetFullPath(path);
            // Creating the directory is done here, unlike Java, where constructing a File never
            // touches the file system.
            System.IO.Directory.CreateDirectory(AbsolutePath);
        }

        public string AbsolutePath { get; }
    }
}

namespace Java.Interop
{
    /// <summary>
    /// Names a method that a web page can call on an object added with AddJavascriptInterface.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class ExportAttribute : Attribute
    {
        public ExportAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }
}

namespace Android.Runtime
{
    public enum JniHandleOwnership
    {
        DoNotTransfer = 0
    }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public class GeneratedEnumAttribute : Attribute
    {
    }
}

namespace Android.OS
{
    public class Bundle : Java.Lang.Object
    {
        internal readonly System.Collections.Generic.Dictionary<string, object> values = new System.Collections.Generic.Dictionary<string, object>();

        public void PutString(string key, string value) => values[key] = value;
        public void PutBoolean(string key, bool value) => values[key] = value;
        public string GetString(string key) => values.TryGetValue(key, out var value) ? value as string : null;
        public bool GetBoolean(string key, bool defaultValue = false) => values.TryGetValue(key, out var value) && value is bool b ? b : defaultValue;
    }

    public enum BuildVersionCodes
    {
        P = 28
    }

    public static class Build
    {
        public static class VERSION
        {
            /// <summary>
            /// This is fixed at P, unlike Android, where it gives the API level of the device the
            /// app runs on.
            /// </summary>
            public static BuildVersionCodes SdkInt => BuildVersionCodes.P;
        }
    }
}

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
    }
}

namespace Android.Util
{
    public interface IAttributeSet
    {
        string GetAttributeValue(string namespaceUri, string name);
    }

    public static class Log
    {
        /// <summary>
        /// Messages go to standard error as "tag: message", unlike Android, which writes them to
        /// the system log.
        /// </summary>
        public static void Debug(string tag, string message) => Console.Error.WriteLine(tag + ": " + message);
    }

    [Flags]
    public enum Base64Flags
    {
        Default = 0,
        NoWrap = 2
    }

    public static class Base64
    {
        /// <summary>
        /// The flags are ignored and the result never has line breaks, unlike Android, where
        /// Default wraps the output every 76 characters and ends it with a newline, and only NoWrap
        /// leaves them out.
        /// </summary>
        public static string EncodeToString(byte[] input, Base64Flags flags) => Convert.ToBase64String(input);
    }
}

namespace Android.Content.PM
{
    public enum LaunchMode
    {
        Multiple = 0,
        SingleTop = 1
    }

    [Flags]
    public enum ConfigChanges
    {
        Orientation = 128,
        ScreenSize = 1024
    }
}

namespace Android.Support.V4.App
{
    // The namespace the app names; the app uses none of its types.
    internal static class Namespace
    {
    }
}

namespace Android.Support.V4.View
{
    public static class GravityCompat
    {
        public const int Start = 8388611;
    }
}

namespace Android.Print
{
    public class PrintDocumentAdapter : Java.Lang.Object
    {
    }

    public class PrintAttributes : Java.Lang.Object
    {
        public class Builder
        {
            public PrintAttributes Build() => new PrintAttributes();
        }
    }

    /// <summary>
    /// Keeps each print job's name; the host shows it.
    /// </summary>
    public class PrintManager : Java.Lang.Object
    {
        public readonly System.Collections.Generic.List<string> Jobs = new System.Collections.Generic.List<string>();

        public void Print(string printJobName, PrintDocumentAdapter documentAdapter, PrintAttributes attributes)
        {
            Jobs.Add(printJobName);
            Android.App.AndroidHost.Current.Toasts.Add("printing: " + printJobName);
        }
    }
}

namespace Android.Graphics
{
    public class Bitmap : Java.Lang.Object
    {
    }

    public struct Color
    {
        public byte A, R, G, B;

        public Color(int argb)
        {
            A = (byte)(argb >> 24);
            R = (byte)(argb >> 16);
            G = (byte)(argb >> 8);
            B = (byte)argb;
        }

        public static Color ParseColor(string colorString)
        {
            // Only the "#RRGGBB" form is accepted, unlike Android, which also takes "#AARRGGBB"
            // and colour names such as "red".
            if (colorString == null || colorString.Length != 7 || colorString[0] != '#')
            {
                throw new ArgumentException("Unknown color");
            }
            return new Color(unchecked((int)0xFF000000) | Convert.ToInt32(colorString.Substring(1), 16));
        }

        public static int HSVToColor(float[] hsv)
        {
            float c = hsv[2] * hsv[1], h = hsv[0] / 60f, x = c * (1 - Math.Abs(h % 2 - 1)), m = hsv[2] - c;
            float[] rgb = h < 1 ? new[] { c, x, 0 } : h < 2 ? new[] { x, c, 0 } : h < 3 ? new[] { 0, c, x }
                : h < 4 ? new[] { 0, x, c } : h < 5 ? new[] { x, 0, c } : new[] { c, 0, x };
            int channel(float v) => (int)Math.Round((v + m) * 255);
            return unchecked((int)0xFF000000) | channel(rgb[0]) << 16 | channel(rgb[1]) << 8 | channel(rgb[2]);
        }
    }

    public class Paint : Java.Lang.Object
    {
        public Color Color { get; set; }
    }

    /// <summary>
    /// No drawing happens on the host; a canvas takes the calls.
    /// </summary>
    public class Canvas : Java.Lang.Object
    {
        public void DrawRect(float left, float top, float right, float bottom, Paint paint)
        {
        }
    }
}
