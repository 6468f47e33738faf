using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Xml.Linq;
using Android;
using Android.App;

/// <summary>
/// Starts the app on the host with a new data folder, with the dictionary server stand-in up at
/// the address the app's settings name.
/// </summary>
static class TestApp
{
    static Process server;

    public static string ServerUrl => XDocument.Load(Path.Combine(AppContext.BaseDirectory, "Resources/values/strings.xml"))
        .Root.Elements().First(e => (string)e.Attribute("name") == "dictionary_server").Value;

    static bool listening(Uri address)
    {
        try
        {
            using var client = new TcpClient(address.Host, address.Port);
            return true;
        }
        catch (SocketException)
        {
            return false;
        }
    }

    public static void EnsureServer()
    {
        var address = new Uri(ServerUrl);
        if (server != null || listening(address))
        {
            return;
        }
        server = Process.Start(new ProcessStartInfo("python3", $"-m http.server {address.Port} --bind {address.Host} --directory dictionary-server")
        {
            WorkingDirectory = AppContext.BaseDirectory,
            RedirectStandardError = true,
            RedirectStandardOutput = true,
        });
        AppDomain.CurrentDomain.ProcessExit += (s, e) => server.Kill();
        for (int i = 0; i < 100 && !listening(address); i++)
        {
            System.Threading.Thread.Sleep(100);
        }
    }

    /// <summary>
    /// A data folder with the given books (file name, text of the first chapter) and preferences.
    /// </summary>
    public static string Folder(string prefs = "", params (string name, string text)[] books)
    {
        string folder = TestBooks.NewFolder();
        Directory.CreateDirectory(Path.Combine(folder, "files", "books"));
        foreach (var (name, text) in books)
        {
            TestBooks.Make(Path.Combine(folder, "files", "books", name + ".epub"), "urn:uuid:" + name, name, text: text);
        }
        File.WriteAllText(Path.Combine(folder, "shared_prefs.txt"), prefs);
        return folder;
    }

    /// <summary>
    /// Starts as a new user does, agreeing to download the offered dictionary.
    /// </summary>
    public static AndroidHost Start(string folder)
    {
        EnsureServer();
        var host = new AndroidHost(folder);
        host.Start(typeof(AndroidApp), typeof(MainActivity));
        host.Command("button Yes");
        host.Command("button Done");
        return host;
    }

    public static AndroidHost Start(params (string name, string text)[] books) => Start(Folder("", books));
}
