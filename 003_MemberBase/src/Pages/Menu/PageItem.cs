/*
 * Menu rows that open a page of type T on tap by calling the navigation service's SetDetailPage
 * with the optional callback. The second form also passes intent parameters of type TIntent, which
 * default to default(TIntent).
 */
using System;
using App.Platform.Forms.Pages;
using App.Platform.Ioc;
using App.Platform.Services.Navigation;
using Xamarin.Forms;
using ContentPage = App.Platform.Forms.Pages.ContentPage;

namespace Member.Base.Pages.Menu
{
    public class PageItem<T> : Item where T : ContentPage
    {
        public PageItem(Action<T> callback = null)
        {
            // The navigation service is resolved when the command runs, not when the row is built.
            Command = new Command(() =>
            {
                Resolver
                    .Resolve<INavigationService>()
                    .SetDetailPage(callback);
            });
        }
    }
    
    public class PageItem<TIntent, T> : Item where T : ContentPage
    {
        public PageItem(Action<T> callback = null, TIntent parameters = default)
        {
            Command = new Command(() =>
            {
                Resolver
                    .Resolve<INavigationService>()
                    .SetDetailPage<TIntent, T>(callback, parameters);
            });
        }
    }
}
