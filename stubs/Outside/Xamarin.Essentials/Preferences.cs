// Stand-in for Xamarin.Essentials (its netstandard build throws here): the app's preferences, kept in
// preferences.json in the app-data folder.
using Newtonsoft.Json.Linq;

namespace Xamarin.Essentials
{
    public static class Preferences
    {
        static readonly JsonStore Store = new JsonStore("preferences.json");

        /// <summary>The stored string, or defaultValue when the key is missing or holds another type.</summary>
        public static string Get(string key, string defaultValue)
        {
            var value = Store.Get(key);
            return value?.Type == JTokenType.String ? (string)value : defaultValue;
        }

        /// <summary>The stored boolean, or defaultValue when the key is missing or holds another type.</summary>
        public static bool Get(string key, bool defaultValue)
        {
            var value = Store.Get(key);
            return value?.Type == JTokenType.Boolean ? (bool)value : defaultValue;
        }

        /// <summary>Stores the string; null removes the key.</summary>
        public static void Set(string key, string value)
        {
            if (value == null)
            {
                Store.Remove(key);
                return;
            }

            Store.Set(key, value);
        }

        public static void Set(string key, bool value) => Store.Set(key, value);

        public static void Set(string key, int value) => Store.Set(key, value);

        public static void Set(string key, float value) => Store.Set(key, value);

        public static void Set(string key, double value) => Store.Set(key, value);

        public static void Remove(string key) => Store.Remove(key);

        public static void Clear() => Store.Clear();
    }
}
