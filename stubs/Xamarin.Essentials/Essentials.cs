// Stand-in for Xamarin.Essentials: the device APIs the app calls, for a machine with no phone.
// The served package's netstandard build throws on every one of them.
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum NetworkAccess { Unknown, None, Local, ConstrainedInternet, Internet }

    public static class Connectivity
    {
        // This machine reaches the app's servers through the host's web stand-in.
        public static NetworkAccess NetworkAccess => NetworkAccess.Internet;
    }

    public static class Clipboard
    {
        public static Task SetTextAsync(string text)
        {
            Console.WriteLine("[clipboard] " + text);
            return Task.CompletedTask;
        }
    }

    public static class Launcher
    {
        public static Task OpenAsync(string uri)
        {
            Console.WriteLine("[open] " + uri);
            return Task.CompletedTask;
        }
    }

    public static class VersionTracking
    {
        // The installed app's version; the host hands it from the app's assembly.
        public static string CurrentVersion { get; set; }
    }
}
