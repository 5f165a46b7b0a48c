/*
 * Login screen: email and password entries, a login button wrapped in a loading layout, a
 * forgot-password button and an optional join button, all layered in a grid over a background
 * image. Logging in clears the stored account, calls the sessions auth API, and hands the
 * successful response through SelectOneUser to the user config service. Subclasses tune the page
 * through virtual flags and hooks. An email typed with a leading "@" switches the configured base
 * URL before the request is sent.
 */
using Brasalia.Core;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using App.Platform.Commands;
using App.Platform.Exceptions;
using App.Platform.Services;
using App.Platform.Ioc;
using App.Platform.Api.Controllers;
using App.Platform.Forms.Controls;
using App.Platform.Forms.Helpers;
using App.Platform.Services.SettingsService;
using Brasalia.Core.Api.Models.Sessions.Auth;

namespace App.Platform.Forms.Pages.Auth
{
	[Provides(typeof(LoginPage))]
	public class LoginPage : BaseLoginPage
	{
		protected Grid _pageLayout;

		protected virtual string TestUserAccount { get { return "member@demo.example"; } }

		protected virtual bool ShowPoweredByBrasaliaLogo { get { return true; } }

		protected virtual bool ShowJoinNowButton { get { return false; } }
		
		public StackLayout InnerStackLayout { get; set; }

		public Image BackgroundImageControl { get; set; }

		public Image BlurredBackgroundImageControl { get; set; }

		public Image ClubLogoImage { get; set; }
		
		public Image LogoImage { get; set; }

		public ExtendedEntry LoginEntry { get; set; }

		public PasswordEntry PasswordEntry { get; set; }

		public Button LoginButton { get; set; }

		public LoadingStackLayout LoginButtonLoadingStackLayout { get; set; }

		public Button ForgotPasswordButton { get; set; }

		public Button JoinButton { get; set; }

		public Image PoweredByBrasaliaImage { get; set; }
		
		public LoginPage()
		{
			this.ApplyStartAnimation();
		}

		protected override void SetupControls()
		{
			this.LoginEntry = new ExtendedEntry()
			{
				AutomationId = "LoginEntryId",
				StyleClass = new string[] { "RelativeLayoutStackLayoutStackLayoutExtendedEntry" },
				Placeholder = this.Localization.LoginPage.UsernamePlaceholder,
				Keyboard = Keyboard.Email,
				IOSReturnKey = ExtendedEntry.IOSReturnKeyEnum.Next
			};

			// Pressing return in the email box moves focus to the password box, and completing the
			// password runs the login command, so the keyboard alone can submit. The lambda reads
			// LoginButton when it fires, by which time it has been created below.
			this.LoginEntry.Completed += (sender, e) => this.PasswordEntry.Focus();

			this.PasswordEntry = new PasswordEntry()
			{
				AutomationId = "PassEntryId",
				Entry =
				{
					Placeholder = this.Localization.LoginPage.PasswordPlaceholder,
					StyleClass = new string[] { "RelativeLayoutStackLayoutStackLayoutExtendedEntry", "PasswordEntry" }
				}
			};

			this.PasswordEntry.Entry.Completed += (sender, e) => this.LoginButton.Command.Execute(null);

			this.LoginButton = new Button()
			{
				AutomationId = "LoginButtonId",
				StyleClass = new string[] { "RelativeLayoutStackLayoutStackLayoutLoadingStackLayoutLoginButton" },
				Text = this.Localization.LoginPage.LoginButtonText,
				Command = new AsyncCommand(() => this.LogIn())
			};

			this.LoginButtonLoadingStackLayout = new LoadingStackLayout()
			{
				Children = { this.LoginButton }
			};

			this.ForgotPasswordButton = new Button()
			{
				StyleClass = new string[] { "RelativeLayoutStackLayoutStackLayoutButtonForgotButton" },
				Text = this.Localization.LoginPage.ForgotPasswordButtonText,
				Command = new AsyncCommand(() => this.ForgotPassword())
			};

			this.JoinButton = new Button()
			{
				StyleClass = new string[] { "RelativeLayoutStackLayoutStackLayoutButtonJoinButton" },
				Text = this.Localization.LoginPage.JoinButtonText
			};

			this.BackgroundImageControl = new Image();
			this.BackgroundImageControl.SetStyleClass("BackgroundImageControl");

			this.BlurredBackgroundImageControl = new Image();
			this.BlurredBackgroundImageControl.SetStyleClass("BlurredBackgroundImage");

			this.ClubLogoImage = new Image();
			this.ClubLogoImage.SetStyleClass("ClubLogo");

			this.PoweredByBrasaliaImage = new Image();
			this.PoweredByBrasaliaImage.SetStyleClass("ImagePoweredByBrasalia");

			// Both focus and unfocus on either entry go to one virtual hook, which is empty here.
			this.LoginEntry.Focused += OnEntryFocusChanged;
			this.PasswordEntry.Focused += OnEntryFocusChanged;
			this.LoginEntry.Unfocused += OnEntryFocusChanged;
			this.PasswordEntry.Unfocused += OnEntryFocusChanged;
		}

		protected override void SetupLayout()
		{
			NavigationPage.SetHasNavigationBar(this, false);
			this.HideNavigationBar();

			StackLayout buttons = new StackLayout() { Children = { this.ForgotPasswordButton } };
			buttons.SetStyleClass("ButtonsStackLayout");

			if (this.ShowJoinNowButton)
			{
				buttons.Children.Add(this.JoinButton);
			}

			this.InnerStackLayout = new StackLayout()
			{
				StyleClass = new string[] { "RelativeLayoutStackLayoutStackLayout" },
				Children =
				{
					this.LoginEntry,
					this.PasswordEntry,
					this.LoginButtonLoadingStackLayout,
					buttons
				}
			};

			// Grid children with no row or column share one cell, so later children draw on top of
			// the background image. BlurredBackgroundImageControl and ClubLogoImage are not added
			// to this layout.
			this._pageLayout = new Grid()
			{
				Children =
				{
					this.BackgroundImageControl,
					this.InnerStackLayout
				}
			};

			// LogoImage is not assigned in this class, so it appears only if a subclass sets it
			// before SetupLayout runs.
			if (this.LogoImage != null)
			{
				this._pageLayout.Children.Add(this.LogoImage);
			}

			if (this.ShowPoweredByBrasaliaLogo)
			{
				this._pageLayout.Children.Add(this.PoweredByBrasaliaImage);
			}

			this.Content = this._pageLayout;
		}

		protected virtual void ApplyStartAnimation()
		{
			// Animate passes t from 0 to 1, so the blurred image fades in over 1000 ms with a
			// frame every 16 ms.
			this.BlurredBackgroundImageControl.Animate("StartAnimation", t => { this.BlurredBackgroundImageControl.Opacity = t; }, 16, 1000);
		}

		protected virtual Request PrepareRequest()
		{
			IConfiguration configuration = Resolver.Resolve<IConfiguration>();

			string email = this.LoginEntry.Text;

			string password = this.PasswordEntry.Entry.Text;

			if (!string.IsNullOrEmpty(this.LoginEntry.Text) && email.StartsWith("@"))
			{
				configuration.BaseUrl = "https://staging.demo.example";
				email = email[1..];
			}

			return new Request()
			{
				Email = email,
				Password = password,
				Roles = new List<string>()
				{
					"client"
				}
			};
		}

		/// <summary>
		/// Returns a request with only the client role set; email and password stay unset and the
		/// identifier is not stored in it.
		/// </summary>
		protected virtual Request PrepareBackdoorRequest(string identifier)
		{
			return new Request()
			{
				Roles = new List<string>()
				{
					"client"
				}
			};
		}

		protected async Task LogIn(string backdoorIdentifier = null)
		{
			try
			{
				// Building the request inside the try means a failure there still reaches finally.
				// LockScreen runs only after the request is built.
				Request request = String.IsNullOrEmpty(backdoorIdentifier) ? this.PrepareRequest() : this.PrepareBackdoorRequest(backdoorIdentifier);

				this.LockScreen();

				IUserConfigService userConfig = Resolver.Resolve<IUserConfigService>();

				// The stored account is cleaned before the auth call, so a failed login also
				// leaves no previous account.
				await userConfig.CleanAccountAsync();

				Response authResponse = await new SessionsController().AuthAsync(request);

				if (authResponse.IsSuccessStatusCode)
				{
					Response loginModel = await this.SelectOneUser(authResponse);

					await userConfig.OnLoginSucceeded(loginModel);
				}
				else
				{
					// A non-success response becomes a LoginException so both failure kinds share
					// OnLoginFailed. Other exception types propagate after finally unlocks the
					// screen.
					throw new LoginException(authResponse);
				}
			}
			catch (LoginException e)
			{
				this.OnLoginFailed(e);
			}
			catch (SyncSettingsException e)
			{
				this.OnLoginFailed(e);
			}
			finally
			{
				this.UnlockScreen();
			}
		}

		protected virtual async Task ForgotPassword()
		{
			// A blank or whitespace-only email stops the reset and shows an alert instead of
			// calling the API.
			if (string.IsNullOrWhiteSpace(this.LoginEntry.Text))
			{
				await this.DisplayAlert(this.Localization.LoginPage.NoEmailForPasswordResetAlert);

				return;
			}

			Brasalia.Core.Api.Models.Sessions.ForgotPassword.Request request = new Brasalia.Core.Api.Models.Sessions.ForgotPassword.Request()
			{
				User = new Brasalia.Core.Api.Models.Sessions.ForgotPassword.Request.UserHash()
				{
					Email = this.LoginEntry.Text
				}
			};

			var response = await new SessionsController().ForgotPasswordAsync(request);

			if (response.IsSuccessStatusCode)
			{
				await this.DisplayAlert(this.Localization.LoginPage.SuccessfullPasswordResetAlert);
			}
			else
			{
				await this.DisplayAlert(this.Localization.LoginPage.FailedForPasswordResetAlert);
			}
		}

		protected virtual void OnEntryFocusChanged(object sender, FocusEventArgs args)
		{
		}

		/// <summary>
		/// Locking and unlocking only toggle the loading state of the layout that wraps the login
		/// button.
		/// </summary>
		public override void LockScreen()
		{
			this.LoginButtonLoadingStackLayout.IsLoading = true;
		}

		public override void UnlockScreen()
		{
			this.LoginButtonLoadingStackLayout.IsLoading = false;
		}
	}
}
