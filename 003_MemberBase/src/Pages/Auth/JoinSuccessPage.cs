/*
 * Shows a full-screen background image under two message labels and a button that hands control to
 * the application's login page. The navigation bar, bottom tab bar and safe area are all turned
 * off, so the layout covers the whole screen. Both layers are constrained against KeyboardHeight.
 */
using Xamarin.Forms;
using App.Platform.Commands;
using App.Platform.Extensions;
using App.Platform.Forms.Pages;
using App.Platform.Ioc;
using App.Platform.Services.LauncherService;
using App.Platform.Forms.Helpers;
using App.Platform;

namespace Member.Base.Pages.Auth
{
	[Provides(typeof(JoinSuccessPage))]
	public class JoinSuccessPage : AsyncContentPageWithIntent<EmptyIntent>
	{
		protected override bool IsBottomTabBarEnabled => false;
		protected override bool UseSafeAreaOnPage => false;

		public Image BackgroundImageControl { get; set; }

		protected override void SetupControls()
		{
			base.SetupControls();

			HideNavigationBar();

			BackgroundImageControl = new Image();
			BackgroundImageControl.SetStyleClass("BackgroundImageControl");
		}

		protected override void SetupLayout()
		{
			base.SetupLayout();
			var absoluteLayout = new RelativeLayout();

			// Moving the image up by the keyboard height while it keeps the full parent size keeps
			// it covering the screen behind the keyboard.
			absoluteLayout.Children.Add(
				BackgroundImageControl, 
				Constraint.RelativeToParent((parent) => 0),
				Constraint.RelativeToParent(parent => -KeyboardHeight),
				Constraint.RelativeToParent((parent) => parent.Width),
				Constraint.RelativeToParent((parent) => parent.Height)
			);

			var gettingStartedButton = new Button
			{
				Text = Localization.GettingStartedPage.GettingStartedButtonText,
				Command = new Command(() =>
				{
					Resolver.Resolve<App.Platform.Forms.Application>().ShowLoginPage(true);
				})
			};

			var firstPartLabel = new Label { StyleClass = new[] { "BigWhiteText" }, Text = Localization.JoinPage.MessageFirstPart };
			var secondPartLabel = new Label { StyleClass = new[] { "SmallWhiteText" }, Text = Localization.JoinPage.MessageSecondPart};
			var innerStackLayout = new StackLayout { Children = { firstPartLabel, secondPartLabel, gettingStartedButton }, VerticalOptions = LayoutOptions.CenterAndExpand }.SetStyleClass("InnerStackLayout");

			var stackLayout = new StackLayout { Children = { innerStackLayout } };

			// Shrinking the content by the keyboard height keeps the centered text and button
			// above it; a parent of 800 with a 300 keyboard leaves 500.
			absoluteLayout.Children.Add(
				stackLayout,
				Constraint.RelativeToParent(parent => 0),
				Constraint.RelativeToParent(parent => 0),
				Constraint.RelativeToParent(parent => parent.Width),
				Constraint.RelativeToParent(parent => parent.Height - KeyboardHeight)
			);

			Content = absoluteLayout;
		}
	}
}
