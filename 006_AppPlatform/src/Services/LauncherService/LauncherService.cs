/*
 * Opens a URI with the platform launcher only when the string is a well-formed absolute URI.
 * Otherwise, or after a logged exception, it returns false.
 */
using System;
using System.Threading.Tasks;
using App.Platform.Ioc;
using App.Platform.Providers;
using Xamarin.Essentials;

namespace App.Platform.Services.LauncherService
{
	public class LauncherService : ILauncherService
	{
		public async Task<bool> TryOpenAsync(string uri)
		{
			try
			{
				if (Uri.IsWellFormedUriString(uri, UriKind.Absolute))
				{
					return await Launcher.TryOpenAsync(new Uri(uri));
				}
			}
			catch (Exception ex)
			{
				Resolver.Resolve<ILoggingServiceProvider>().Error(ex);
			}
			return false;
		}
	}
}
