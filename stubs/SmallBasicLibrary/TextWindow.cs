// Stand-in for the Small Basic library: the text window is the console. It holds only the
// members that src/_SmallBasicProgram.cs calls.
using System;

namespace Microsoft.SmallBasic.Library
{
    public static class TextWindow
    {
        // The window counts as showing once something was written to it.
        static bool shown;

        public static void WriteLine(object data)
        {
            shown = true;
            Console.WriteLine(data);
        }

        // Waits for a key only while the window shows and the console takes keys.
        public static void PauseIfVisible()
        {
            if (shown && !Console.IsInputRedirected)
            {
                Console.ReadKey(true);
            }
        }
    }
}

namespace Microsoft.SmallBasic.Library.Internal
{
    public static class SmallBasicApplication
    {
        public static void BeginProgram()
        {
        }

        public static void EndProgram()
        {
            Console.Out.Flush();
        }
    }
}
