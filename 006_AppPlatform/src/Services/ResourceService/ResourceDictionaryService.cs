/*
 * Loads XAML resource dictionaries embedded as manifest resources and merges them into a target
 * ResourceDictionary. For each name it reads the matching file from the base assembly first and
 * then from the app assembly, so app entries override base entries with the same key. Merging
 * first flattens any nested merged dictionaries into the source. Styles under an existing key keep
 * the old setters the new style does not redefine, and the same carry-over is applied against
 * styles already in the Application resources.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using App.Platform.Forms;
using App.Platform.Ioc;
using App.Platform.Providers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace App.Platform.Services.ResourceService
{
    /// <summary>
    /// Resource service for manage shared resources in entire application.
    /// </summary>
    public class ResourceDictionaryService : IResourceDictionaryService
    {
        /// <summary>
        /// Supplies the two assemblies searched: BaseAssembly is merged first and AppAssembly
        /// second.
        /// </summary>
        private readonly Forms.AppDomain _appDomain;

        /// <summary>
        /// Initializes a new instance of the <see cref="ResourceDictionaryService"/> class.
        /// </summary>
        public ResourceDictionaryService(Forms.AppDomain appDomain)
        {
            _appDomain = appDomain;
        }

        /// <summary>
        /// Apply styles from embedded resources.
        /// </summary>
        public void ApplyStylesFromEmbedded(ResourceDictionary dictionary, IEnumerable<string> collection)
        {
            foreach (var name in collection)
            {
                ApplyStylesFromEmbedded(dictionary, name);
            }
        }

        /// <summary>
        /// Apply styles from embedded resources.
        /// </summary>
        public void ApplyStylesFromEmbedded(ResourceDictionary dictionary, string embeddedName)
        {
            // Matching is by substring on the manifest name, and the first match wins. For
            // example, "Colors" matches "Lib.Styles.Colors.xaml" but not "Lib.DarkColors.xaml".
            var baseName = _appDomain.BaseAssembly.GetManifestResourceNames().FirstOrDefault(x => x.Contains("." + embeddedName + ".xaml"));
            var clientName = _appDomain.AppAssembly.GetManifestResourceNames().FirstOrDefault(x => x.Contains("." + embeddedName + ".xaml"));

            try
            {
                // Base is merged before client, so for duplicate keys the client dictionary's
                // value ends up in the target.
                if (!string.IsNullOrEmpty(baseName))
                {
                    var dictionaryFromXaml = ReadXaml(_appDomain.BaseAssembly, baseName);
                    MergeDictionares(dictionary, dictionaryFromXaml);
                }

                if (!string.IsNullOrEmpty(clientName))
                {
                    var dictionaryFromXaml = ReadXaml(_appDomain.AppAssembly, clientName);
                    MergeDictionares(dictionary, dictionaryFromXaml);
                }
            }
            catch (Exception exc)
            {
                // Any failure while reading or merging is only logged at debug level. If the base
                // merge throws, the client merge for that name is skipped.
                Resolver.Resolve<ILoggingServiceProvider>().Debug(exc);
            }
        }

        /// <summary>
        /// Apply styles from embedded resources.
        /// </summary>
        public void ApplyStylesFromEmbedded(ResourceDictionary dictionary, Type pageType)
        {
            // The page type's name is the resource name unless a XamlRefAttribute supplies a
            // different XAML name.
            var xamlName = pageType.Name;
            var attrib = pageType.GetCustomAttribute<XamlRefAttribute>();
            if (attrib != null)
            {
                xamlName = attrib.XamlName;
            }

            ApplyStylesFromEmbedded(dictionary, xamlName);
        }

        /// <summary>
        /// Return global resources.
        /// </summary>
        public T GetGlobalResource<T>(string key, T defaultValue = default(T))
        {
            // Returns the default both when the key is missing and when the stored value is not a
            // T.
            Forms.Application.Instanse.Resources.TryGetValue(key, out object result);
            if (result is T value)
            {
                defaultValue = value;
            }

            return defaultValue;
        }

        /// <summary>
        /// Set the global resource.
        /// </summary>
        public void SetGlobalResource(string key, object value)
        {
            try
            {
                Forms.Application.Instanse.Resources[key] = value;
            }
            catch
            {
                // ignored
            }
        }

        private ResourceDictionary ReadXaml(Assembly assembly, string xamlName)
        {
            // If no stream exists for the name, an empty dictionary is returned, so merging it
            // adds nothing.
            var dict = new ResourceDictionary();
            using (var stream = assembly.GetManifestResourceStream(xamlName))
            {
                if (stream != null)
                {
                    using (var sr = new StreamReader(stream))
                    {
                        dict.LoadFromXaml(sr.ReadToEnd());
                    }
                }

                return dict;
            }
        }

        /// <summary>
        /// Folds several styles into the first one, which is mutated and returned. Setters are
        /// applied in list order, with later values overwriting earlier ones for the same property.
        /// For example, [A{Text=red}, B{Text=blue, Font=12}] gives A{Text=blue, Font=12}. An empty
        /// list returns null.
        /// </summary>
        private Style MergeStyles(List<Style> styles)
        {
            var collection = styles.SelectMany(x => x.Setters);
            var style = styles.ToList().FirstOrDefault();
            foreach (var setter in collection)
            {
                var defaultSetter = style.Setters.FirstOrDefault(x => x.Property == setter.Property);
                if (defaultSetter == null)
                {
                    style.Setters.Add(setter);
                }
                else
                {
                    defaultSetter.Value = setter.Value;
                }
            }

            return style;
        }

        /// <summary>
        /// Merge XAML dictionaries & and currently assigned resources in views.
        /// </summary>
        private void MergeDictionares(ResourceDictionary target, ResourceDictionary source)
        {
            if (source.MergedDictionaries.Any())
            {
                // Nested merged dictionaries are read through the non-public MergedResources
                // property and first flattened into source itself, so the loop below also
                // sees their keys.
                var propertyInfo = typeof(ResourceDictionary).GetProperty("MergedResources", BindingFlags.NonPublic | BindingFlags.Instance);
                var collectionValue = (IEnumerable<KeyValuePair<string, object>>)propertyInfo.GetValue(source);
                // TryAdd keeps the first value seen for each key among the nested dictionaries.
                var flatted = new ResourceDictionary();
                foreach (var (key, value) in collectionValue)
                {
                    flatted.TryAdd(key, value);
                }

                // The flattened dictionary has no merged dictionaries of its own, so this
                // recursion goes only one level deep.
                MergeDictionares(source, flatted);
            }

            // The first part is responsible for merging resources from XAML resource dictionaries.
            foreach (var key in source.Keys)
            {
                var resource = source[key];

                // Merge resource styles if there are more than one for specific element
                if (resource is List<Style> styles)
                {
                    // A list of styles under one key is collapsed in place to a single merged
                    // style.
                    var styleOut = MergeStyles(styles);
                    styles.Clear();
                    styles.Add(styleOut);
                }

                Style newStyle = null;
                Style baseStyle = null;
                if (!target.ContainsKey(key))
                {
                    // New keys are added unchanged; the style carry-over below applies only to
                    // keys the target already has.
                    target.Add(key, resource);
                }
                else
                {
                    // For an existing key, setters from the old target style whose property the
                    // new style lacks are copied into the new style. For example, old
                    // Button{Bg=red, Font=12} and new Button{Bg=blue} give Button{Bg=blue,
                    // Font=12}.
                    if (resource is Style style)
                    {
                        newStyle = style;
                        baseStyle = (Style)target[key];
                    }

                    if (resource is List<Style> list)
                    {
                        newStyle = list.FirstOrDefault();
                        // If the existing value is not a List<Style>, the base stays null and
                        // nothing is carried over.
                        var firstList = target[key] as List<Style>;
                        baseStyle = firstList?.FirstOrDefault();
                    }

                    // Update style setters if style already exist
                    if (baseStyle != null)
                    {
                        var setterCollection = new List<Setter>();
                        foreach (var setter in baseStyle.Setters)
                        {
                            var existingSet = newStyle?.Setters.FirstOrDefault(x => x.Property == setter.Property);
                            if (existingSet == null)
                            {
                                setterCollection.Add(setter);
                            }
                        }

                        foreach (var setter in setterCollection)
                        {
                            newStyle?.Setters.Add(setter);
                        }
                    }

                    // The target entry is always replaced by the source value, for non-style
                    // resources too.
                    target[key] = resource;
                }

                // Both variables are reset so the second pass does not reuse the target's base
                // style.
                newStyle = null;
                baseStyle = null;

                // The second part is responsible for merging resources that are already assigned to any view.
                if (resource is Style style2)
                {
                    newStyle = style2;
                    // The second pass uses the style already registered in Application resources
                    // as the base. It only enriches the new style's setters and does not write
                    // anything back to Application resources.
                    baseStyle = GetGlobalResource<Style>(key);
                }

                if (resource is List<Style> list2)
                {
                    newStyle = list2.FirstOrDefault();
                    var value = GetGlobalResource<List<Style>>(key)?.FirstOrDefault();
                    baseStyle = value;
                }

                if (baseStyle != null)
                {
                    // Only setters for properties the new style does not define are collected;
                    // these are then added to the new style.
                    var setterCollection = new List<Setter>();
                    foreach (var setter in baseStyle.Setters)
                    {
                        var existingSet = newStyle?.Setters.FirstOrDefault(x => x.Property == setter.Property);
                        if (existingSet == null)
                        {
                            setterCollection.Add(setter);
                        }
                    }

                    foreach (var setter in setterCollection)
                    {
                        newStyle?.Setters.Add(setter);
                    }
                }
            }
        }
    }
}
