// Stand-in for Xamarin.Essentials (its netstandard build throws here): secure storage, kept apart from the
// preferences in securestorage.json in the app-data folder, readable by the user only.
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class SecureStorage
    {
        static readonly JsonStore Store = new JsonStore("securestorage.json");

        /// <summary>The stored value, or null when the key is missing.</summary>
        public static Task<string> GetAsync(string key)
        {
            return Task.FromResult((string)Store.Get(key));
        }

        public static Task SetAsync(string key, string value)
        {
            Store.Set(key, value);
            return Task.CompletedTask;
        }

        /// <summary>Removes the key; false when it was not there.</summary>
        public static bool Remove(string key)
        {
            return Store.Remove(key);
        }
    }
}
