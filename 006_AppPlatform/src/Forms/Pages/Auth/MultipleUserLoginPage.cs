/*
 * Account picker shown when a login returns several users. SetLogin rebuilds one bordered row per
 * user, each with a cached avatar, the name, the club name and a tint image. Tapping a row shows
 * the activity indicator, calls the switch-account API with that user's Id, and returns the API
 * response as the page result through SetForResult. The page hides the navigation and bottom tab
 * bars and skips the safe area.
 */
using Brasalia.Core;
using System;
using App.Platform.Api.Controllers;
using App.Platform.Commands;
using App.Platform.Forms.Controls;
using App.Platform.Forms.Effects;
using App.Platform.Ioc;
using App.Platform.Extensions;
using App.Platform.Forms.Helpers;
using Xamarin.Forms;
using Brasalia.Core.Api.Models.Sessions.Auth;
using Brasalia.Core.Api.Models.Serialize.User;

namespace App.Platform.Forms.Pages.Auth
{
	[Provides(typeof(MultipleUserLoginPage))]
	public class MultipleUserLoginPage : BaseAsyncContentPageWithIntent<EmptyIntent>
	{
		protected StackLayout AccountsLayout { get; set; }
		
		protected Image BlurredBackgroundImage { get; set; }

		protected override bool IsBottomTabBarEnabled { get { return false; } }

		protected override bool UseSafeAreaOnPage { get { return false; } }
		
		protected override void SetupControls()
		{
			base.SetupControls();

			this.AccountsLayout = new StackLayout()
			{
				StyleClass = new string[] { "StackLayoutAccountsLayout" },
				VerticalOptions = LayoutOptions.CenterAndExpand
			};

			this.BlurredBackgroundImage = new Image();
			this.BlurredBackgroundImage.SetStyleClass("BlurredBackgroundImage");

			// The indicator starts hidden and is shown only once an account row is tapped.
			this.ActivityIndicator.IsVisible = false;

			this.HideNavigationBar();
		}

		protected override void SetupLayout()
		{
			base.SetupLayout();

			// All three children share the grid's single cell, so the indicator draws above the
			// scrollable account list, and the list draws above the blurred background.
			Grid grid = new Grid()
			{
				Children =
				{
					this.BlurredBackgroundImage,
					new ScrollView()
					{
						Content = this.AccountsLayout
					},
					this.ActivityIndicator
				}
			};

			this.Content = grid;
		}

		/// <summary>
		/// Clearing first means a repeated call replaces the rows instead of adding to them.
		/// </summary>
		public virtual void SetLogin(Response login)
		{
			this.AccountsLayout.Children.Clear();

			foreach (Brasalia.Core.Api.Models.Serialize.User.Auth user in login.Users)
			{
				CircleImage image = new CircleImage();
				image.SetStyleClass("StackLayoutAccountsLayoutStackLayoutCachedImage");
				// Falls back to the named placeholder image and asks for the 256 resolution.
				image.SourceFromCache(user.ImageUrl, "trainer_profile_image_placeholder", ImageResolution.R256);

				StackLayout layout = new StackLayout()
				{
					StyleClass = new string[] { "StackLayoutAccountsLayoutStackLayout" },
					Orientation = StackOrientation.Horizontal,
					Children =
					{
						image,
						new StackLayout()
						{
							Spacing = 0,
							Orientation = StackOrientation.Vertical,
							VerticalOptions = LayoutOptions.CenterAndExpand,
							HorizontalOptions = LayoutOptions.StartAndExpand,
							Children =
							{
								new Label()
								{
									Text = user.Name,
									VerticalOptions = LayoutOptions.CenterAndExpand
								},
								new Label()
								{
									Text = user.ClubName,
									VerticalOptions = LayoutOptions.CenterAndExpand
								}
							}
						},
						new TintImage()
						{
							StyleClass = new string[] { "StackLayoutAccountsLayoutStackLayoutTintImage" }
						}
					},
					Effects =
					{
						new BorderEffect()
						{
							BorderColor = Color.FromHex("#939393"),
							BorderRadius = 10f,
							BorderWidth = 1f
						}
					},
					GestureRecognizers =
					{
						new TapGestureRecognizer()
						{
							// The foreach variable is fresh on each pass, so each row's command
							// sends its own user's Id. Passing false to SetForResult is left as
							// the page's own flag.
							Command = new AsyncCommand(async () =>
							{
								this.ActivityIndicator.IsVisible = true;

								var switchAccountResponse = await new SessionsController().SwitchAccountAsync(new Brasalia.Core.Api.Models.Sessions.SwitchAccount.Request() { UserId = user.Id });

								this.SetForResult(switchAccountResponse, false);
							})
						}
					}
				};

				this.AccountsLayout.Children.Add(layout);
			}
		}
	}
}
