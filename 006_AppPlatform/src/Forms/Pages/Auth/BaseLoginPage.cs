/*
 * Base login page that, each time it appears, asks the application to check for a new version and
 * then, unless a subclass turns it off, tries to log in silently with a token saved in
 * preferences. A successful auth response with more than one user goes to a user-picker page, and
 * the chosen response is passed to the user config service. LockScreen and UnlockScreen are empty
 * virtual hooks that bracket the auto-login, and the unlock runs in a finally block. OnLoginFailed
 * tracks the failure and then shows an alert.
 */
namespace App.Platform.Forms.Pages.Auth
{
    using App.Platform.Api.Controllers.Stats;
    using App.Platform.Ioc;
    using App.Platform.Services.PreferenceService;
    using System;
    using System.Threading.Tasks;
    using Xamarin.Forms;
    using App.Platform.Api.Controllers;
    using App.Platform.Exceptions;
    using App.Platform.Services.SettingsService;
    using Brasalia.Core.Api.Models.Sessions.Auth;
    using Services.Navigation;
    using BasePage = BaseAsyncContentPageWithIntent<EmptyIntent>;
    using App.Platform.Providers;

	public partial class BaseLoginPage : BasePage, ILoginPage
	{
		protected override bool IsBottomTabBarEnabled => false;
		protected override bool UseSafeAreaOnPage => false;

		/// <summary>
		/// Static, so one value is shared by every login page instance.
		/// </summary>
		public static bool ShouldCheckInternetAvailability { get; set; } = true;
        public virtual bool ShouldTryAutoLogin => true;

		public virtual void BackdoorLoginAsUser(string email)
		{
			// Default behaviour only shows an alert; it is virtual so a subclass can replace it
			// with a real login.
			DisplayAlert("Can't login as user", "This feature doesn't support your app!", "OK");
		}

		/// <summary>
		/// Declared async void, so callers cannot await the alert; the failure is tracked before
		/// the alert is shown.
		/// </summary>
		protected virtual async void OnLoginFailed(BaseException e)
		{
            StatsController.TrackLogInEventFailed(e);

            await DisplayAlert(Localization.LoginPage.InvalidLoginAlert);
		}

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            //Check if there is a new version
            await Resolver.Resolve<Forms.Application>().CheckForNewVersion();

            // Runs only after the version check has completed, because both calls are awaited in
            // order.
            if (ShouldTryAutoLogin)
                await TryAutoLoginAsync();
        }

        protected virtual async Task TryAutoLoginAsync()
        {
            try
            {
                var preferences = Resolver.Resolve<IBasePreferences>();

                var rememberMe = preferences.RememberMe;
                // No saved remember-me entry means there is no earlier login to restore, so this
                // returns before locking; the finally block still calls UnlockScreen.
                if(rememberMe == null)
                    return;

                //Lock screen
                LockScreen();

                var authResp = await new SessionsController().AuthAsync(new Brasalia.Core.Api.Models.Sessions.Auth.Request 
                { 
                    BrasaliaToken = rememberMe.BrasaliaToken 
                });

                // A non-success status ends quietly with no alert; only SyncSettingsException is
                // caught, and any other exception propagates after the screen is unlocked.
                if(authResp.IsSuccessStatusCode)
                {
                    // Select User
                    var selectedResponse = await SelectOneUser(authResp);

                    //Login
                    await Resolver.Resolve<IUserConfigService>().OnLoginSucceeded(selectedResponse);
                }
            }
            catch(SyncSettingsException e)
            {
                //Report
                Resolver.Resolve<ILoggingServiceProvider>().Error(e);
            }
            finally
            {
                //Unlock screen
	            UnlockScreen();
            }
        }

        protected async Task<Brasalia.Core.Api.Models.Sessions.Auth.Response> SelectOneUser(Brasalia.Core.Api.Models.Sessions.Auth.Response response)
        {
            // A null Users list counts as zero, so with zero or one user the response is returned
            // unchanged; with three users the picker page is shown and its result replaces the
            // response.
            if ((response.Users?.Count ?? 0) > 1)
            {
                // Replaces the navigation root with the picker page, initialised with this
                // response, then waits for that page to set its result.
                var nextPage = await NavigationService.SetRootAsync<MultipleUserLoginPage>(
                    (p) => p.SetLogin(response), 
                    null, 
                    RootNavigationType.None);

                response = await nextPage.WaitForResult<Brasalia.Core.Api.Models.Sessions.Auth.Response>();
            }
            
            return response;
        }

        public virtual void LockScreen()
        {
        }

        public virtual void UnlockScreen()
        {
        }
    }
}
