/*
 * Runs SmallBasic.dll from the test output folder under dotnet, with input and output redirected,
 * and checks that it prints its two lines and exits within 30 seconds.
 */
using System.Diagnostics;
using System.IO;
using Xunit;

public class SmallBasicTests
{
    [Fact]
    public void ProgramPrintsItsLinesAndEndsWithInputRedirected()
    {
        var start = new ProcessStartInfo("dotnet", Path.Combine(System.AppContext.BaseDirectory, "SmallBasic.dll"))
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
        };
        using var process = Process.Start(start);
        // Reads all output before waiting, so a full output pipe cannot block the child.
        string output = process.StandardOutput.ReadToEnd();
        Assert.True(process.WaitForExit(30000));
        Assert.Equal(new[] { "Welcome to Small Basic.", "", "Anyone can code!", "" }, output.Split('\n'));
    }
}
