// Stand-in for Xamarin.Essentials (its netstandard build throws here): the app's folders, under
// $PROGRAM_APP_DATA when set (tests isolate with it), else under the user's local app-data folder.
using System;
using System.IO;

namespace Xamarin.Essentials
{
    public static class FileSystem
    {
        /// <summary>Where the app keeps its data: preferences, database.</summary>
        public static string AppDataDirectory => Folder("data");

        /// <summary>Where the app keeps files it can rebuild: logs, copies of picked files.</summary>
        public static string CacheDirectory => Folder("cache");

        static string Folder(string name)
        {
            var root = Environment.GetEnvironmentVariable("PROGRAM_APP_DATA");
            if (string.IsNullOrEmpty(root))
            {
                root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "Program");
            }

            return Directory.CreateDirectory(Path.Combine(root, name)).FullName;
        }
    }
}
