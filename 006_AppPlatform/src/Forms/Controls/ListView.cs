/*
 * Subclasses the Forms ListView under the same name and passes a chosen caching strategy to the
 * base constructor.
 */
using Xamarin.Forms;

namespace App.Platform.Forms.Controls
{
    public class ListView : Xamarin.Forms.ListView
    {
        public ListView()
        {
        }

        public ListView(ListViewCachingStrategy cachingStrategy) : base(cachingStrategy)
        {
        }
    }
}
