// Stand-in for Xamarin.Essentials: a key/value file in the app-data folder, shared by Preferences and SecureStorage.
using System;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Keys and values in a JSON file, read and written whole on every call so that every instance of the app sees
    /// the same values.
    /// </summary>
    internal class JsonStore
    {
        static readonly object Sync = new object();
        readonly string _fileName;

        public JsonStore(string fileName)
        {
            _fileName = fileName;
        }

        string FilePath => Path.Combine(FileSystem.AppDataDirectory, _fileName);

        public JToken Get(string key)
        {
            lock (Sync)
            {
                return Load()[key];
            }
        }

        public void Set(string key, JToken value)
        {
            Change(values => values[key] = value);
        }

        public bool Remove(string key)
        {
            var removed = false;
            Change(values => removed = values.Remove(key));
            return removed;
        }

        public void Clear()
        {
            Change(values => values.RemoveAll());
        }

        void Change(Action<JObject> change)
        {
            lock (Sync)
            {
                var values = Load();
                change(values);
                var path = FilePath;
                File.WriteAllText(path + ".tmp", values.ToString(Formatting.Indented));
                if (!OperatingSystem.IsWindows())
                {
                    File.SetUnixFileMode(path + ".tmp", UnixFileMode.UserRead | UnixFileMode.UserWrite);
                }

                File.Move(path + ".tmp", path, true);
            }
        }

        JObject Load()
        {
            var path = FilePath;
            return File.Exists(path) ? JObject.Parse(File.ReadAllText(path)) : new JObject();
        }
    }
}
