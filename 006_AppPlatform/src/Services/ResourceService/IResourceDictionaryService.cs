using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace App.Platform.Services.ResourceService
{
    /// <summary>
    /// Loads the embedded style dictionaries and reads and sets app-wide resources.
    /// </summary>
    public interface IResourceDictionaryService
    {
        void ApplyStylesFromEmbedded(ResourceDictionary dictionary, IEnumerable<string> collection);

        void ApplyStylesFromEmbedded(ResourceDictionary dictionary, Type pageType);

        T GetGlobalResource<T>(string key, T defaultValue = default(T));

        void SetGlobalResource(string key, object value);
    }
}
