/*
 * Pushes a page after recording its type name as an analytics event and a debug log line.
 */
using App.Platform.Forms.Pages;
using App.Platform.Ioc;
using App.Platform.Providers;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace App.Platform.Forms.Helpers
{
	public static class NavigationHelper
	{
		public static Task PushWithActionAsync(this INavigation navigation, Pages.ContentPage page, bool animate = true)
		{
			Resolver.Resolve<IAnalyticsServiceProvider>().TrackEvent(page.GetType().Name);
			Resolver.Resolve<ILoggingServiceProvider>().Debug(page.GetType().Name);

			return navigation.PushAsync(page, animate);
		}
	}
}
