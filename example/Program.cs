// Starts the app on the Android host stand-in: dotnet run --project example -- DATA_FOLDER
static class Program
{
    static void Main(string[] args)
    {
        Android.App.AndroidHost.Run(typeof(Android.AndroidApp), typeof(Android.MainActivity), args.Length > 0 ? args[0] : "app-data");
    }
}
