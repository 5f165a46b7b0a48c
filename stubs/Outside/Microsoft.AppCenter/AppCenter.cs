// Stand-in for Microsoft.AppCenter (not served here): nothing goes over the network; everything is written
// to appcenter.log in the app's cache folder.
using System;
using System.IO;
using System.Linq;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        static readonly object Sync = new object();

        /// <summary>The user id written with each later record.</summary>
        internal static string UserId { get; private set; }

        /// <summary>Starts the given services (Analytics, Crashes).</summary>
        public static void Start(string appSecret, params Type[] services)
        {
            Write($"start services={string.Join(",", services.Select(s => s.Name))}");
            if (services.Contains(typeof(Crashes.Crashes)))
            {
                Crashes.Crashes.Watch();
            }
        }

        public static void SetUserId(string userId)
        {
            UserId = userId;
            Write($"user {userId}");
        }

        /// <summary>Appends one line to the log.</summary>
        internal static void Write(string line)
        {
            var path = Path.Combine(Xamarin.Essentials.FileSystem.CacheDirectory, "appcenter.log");
            lock (Sync)
            {
                File.AppendAllText(path, $"{DateTime.UtcNow:O} {line}{Environment.NewLine}");
            }
        }
    }
}
