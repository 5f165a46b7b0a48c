// Stands in for the phone's system resources (the platform's default styles).
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Stubs.Platform
{
    /// <summary>No system styles: an empty dictionary, which Application needs to exist.</summary>
    public class HeadlessSystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }
}
