/*
 * Prints a welcome message to the Small Basic text window, bracketed by the library's program
 * begin and end calls.
 */
using Microsoft.SmallBasic.Library; // 添加 SmallBasicLibrary 的命名空间

internal sealed class _SmallBasicProgram
{
    internal static void _Main()
    {
        Microsoft.SmallBasic.Library.Internal.SmallBasicApplication.BeginProgram();
        TextWindow.WriteLine("Welcome to Small Basic.");
        // An empty string writes a blank line between the two messages.
        TextWindow.WriteLine("");
        TextWindow.WriteLine("Anyone can code!");
        // Holds the window open only while it is visible.
        TextWindow.PauseIfVisible();
        Microsoft.SmallBasic.Library.Internal.SmallBasicApplication.EndProgram();
    }
    public _SmallBasicProgram()
    {
    }
}
