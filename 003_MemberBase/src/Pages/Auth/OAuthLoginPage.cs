/*
 * Login page with a single button that opens the configured OAuth URL through the launcher
 * service. The button sits inside a LoadingStackLayout, so LockScreen and UnlockScreen show and
 * hide its loading state instead of disabling the whole page.
 */
using Xamarin.Forms;
using App.Platform.Commands;
using App.Platform.Extensions;
using App.Platform.Forms.Controls;
using App.Platform.Forms.Pages.Auth;
using App.Platform.Ioc;
using App.Platform.Services;
using App.Platform.Services.LauncherService;
using App.Platform.Services.SettingsService;
using App.Platform;

namespace Member.Base.Pages.Auth
{
	[Provides(typeof(OAuthLoginPage))]
	public class OAuthLoginPage : BaseLoginPage
	{
		protected override bool IsBottomTabBarEnabled => false;

		public Button LoginButton { get; set; }
		public LoadingStackLayout LoginButtonLoadingStackLayout { get; set; }

		public OAuthLoginPage() : base() { }

		protected override void SetupControls()
		{
			LoginButton = new Button()
			{
				Text = Localization.GettingStartedPage.GettingStartedButtonText,
				Command = new Command(LogIn)
			};
			LoginButtonLoadingStackLayout = new LoadingStackLayout()
			{
				Children = {
					LoginButton
				}
			};
		}

		protected override void SetupLayout()
		{
			var layout = new RelativeLayout();
			var buttonStackLayout = new StackLayout { Children = { LoginButtonLoadingStackLayout } };

			// An empty image fills the page behind the button layer.
			layout.Children.Add(
				new Image(),
				Constraint.RelativeToParent(p => 0),
				Constraint.RelativeToParent(p => 0),
				Constraint.RelativeToParent(p => p.Width),
				Constraint.RelativeToParent(p => p.Height)
			);
			layout.Children.Add(
				buttonStackLayout,
				Constraint.RelativeToParent(p => 0),
				Constraint.RelativeToParent(p => 0),
				Constraint.RelativeToParent(p => p.Width),
				Constraint.RelativeToParent(p => p.Height)
            );

			Content = layout;
		}

		/// <summary>
		/// async void so it fits the parameterless Command action; the launcher result is not
		/// checked.
		/// </summary>
		protected async void LogIn()
		{
			await Resolver.Resolve<ILauncherService>().TryOpenAsync(Resolver.Resolve<IConfiguration>().OAuthURL);
		}

        public override void LockScreen()
        {
            // Switches the wrapper around the login button into its loading state; UnlockScreen
            // reverses it.
            LoginButtonLoadingStackLayout.IsLoading = true;
        }

        public override void UnlockScreen()
        {
            LoginButtonLoadingStackLayout.IsLoading = false;
        }
    }
}
