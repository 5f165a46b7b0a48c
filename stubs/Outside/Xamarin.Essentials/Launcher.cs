// Stand-in for Xamarin.Essentials (its netstandard build throws here): opening other apps. Nothing is opened;
// each target is recorded in Opened and printed, so the host and tests can see it.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Launcher
    {
        /// <summary>Every target opened so far (Launcher, Browser, Email and Share), oldest first.</summary>
        public static List<string> Opened { get; } = new List<string>();

        public static Task<bool> TryOpenAsync(Uri uri)
        {
            Open("launcher", uri.ToString());
            return Task.FromResult(true);
        }

        /// <summary>Records and prints one opened target.</summary>
        internal static void Open(string by, string target)
        {
            lock (Opened)
            {
                Opened.Add(target);
            }

            Console.WriteLine($"[{by}] opened {target}");
        }
    }
}
