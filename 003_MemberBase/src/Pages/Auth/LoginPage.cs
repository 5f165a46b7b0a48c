/*
 * Replaces the platform login page and only changes the join button so it makes JoinPage the
 * navigation root.
 */
using Xamarin.Forms;
using App.Platform.Commands;
using App.Platform.Extensions;
using App.Platform.Forms.Pages.Auth;
using App.Platform.Ioc;
using App.Platform.Services.SettingsService;
using App.Platform;
using System;

namespace Member.Base.Pages.Auth
{
	[Provides(typeof(App.Platform.Forms.Pages.Auth.LoginPage))]
	public class LoginPage : App.Platform.Forms.Pages.Auth.LoginPage
	{
		protected override void SetupControls()
		{
			base.SetupControls();

			JoinButton.Command = new AsyncCommand(async () => {
				await NavigationService.SetRootAsync<JoinPage>();
			});
		}

	}
}
