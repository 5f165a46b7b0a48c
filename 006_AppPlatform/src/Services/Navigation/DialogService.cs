/*
 * Shows popups, alerts, action sheets and a loading overlay on whatever page the navigation
 * service currently reports as its top page, resolving that page again on each access. Popup and
 * alert work is posted to the main thread, and a TaskCompletionSource hands the result back to the
 * caller once the dialog closes. GlobalConfig.UseCustomPopUp decides whether confirmations use a
 * custom ConfirmationPopUp or the page's native DisplayAlert. Permanent popups block swipe-back
 * while shown, and OnBackButtonPressed reports them so a back press can be consumed while one is
 * topmost.
 */
using App.Platform.Forms.Pages;
using App.Platform.Forms.Popups;
using App.Platform.Ioc;
using App.Platform.Localization;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using View = Xamarin.Forms.View;

namespace App.Platform.Services.Navigation
{
	/// <summary>
	/// DialogService.
	/// </summary>
	public class DialogService : IDialogService
	{
		/// <summary>
		/// Component top page.
		/// </summary>
		private Forms.Pages.ContentPage TopPage => Resolver.Resolve<INavigationService>().TopPage as Forms.Pages.ContentPage;

		public Task<PopupResult> PushPopup(BasePopup popup, object parameter = null)
		{
			var tcs = new TaskCompletionSource<PopupResult>();

			Device.BeginInvokeOnMainThread(async () =>
			{
				var result = PopupResult.None;
				// TopPage is resolved again on every read; when there is no ContentPage on top,
				// the task completes with PopupResult.None.
				if (TopPage != null)
				{
                    // A permanent popup disables swipe-back for as long as it is shown; after it
                    // closes, swipe-back is set back to true whatever it was before.
                    TopPage.IsSwipeBackAllowed = !popup.IsPermanent;
                    result = await popup.Show(TopPage);
					TopPage.IsSwipeBackAllowed = true;
				}

				tcs.TrySetResult(result);
			});

			return tcs.Task;
		}

		public Task<PopupResult> PushConfirmationPopup(
			AlertLocalization alertLocalization, string okButtonText = null, string cancelButtonText = null)
		{
			if (GlobalConfig.UseCustomPopUp)
			{
				return PushPopup(new ConfirmationPopUp(
					alertLocalization, okButtonText, cancelButtonText));
			}

			var tcs = new TaskCompletionSource<PopupResult>();

			Device.BeginInvokeOnMainThread(async () =>
			{
				var result = false;

				if (TopPage != null)
				{
					// Missing button texts fall back to the localized confirm and cancel labels.
					okButtonText ??= alertLocalization.ConfirmButton;
					cancelButtonText ??= alertLocalization.CancelButton;

					// With no cancel text, the single button is passed as the cancel argument, so
					// pressing it yields false and completes as Cancel. For example, ok "OK" and
					// cancel null become DisplayAlert(title, text, null, "OK").
					if (string.IsNullOrEmpty(cancelButtonText))
					{
						cancelButtonText = okButtonText;
						okButtonText = null;
					}

					result = await TopPage.DisplayAlert(
						alertLocalization.Title, alertLocalization.Text, okButtonText, cancelButtonText);
				}

				// A false result from the alert and the no-page case both map to Cancel; only an
				// accepted alert gives Ok.
				tcs.TrySetResult(result ? PopupResult.Ok : PopupResult.Cancel);
			});

			return tcs.Task;
		}

		public Task<PopupResult> PushConfirmationPopup(
			string title, string description, string okButtonText = null, string cancelButtonText = null)
		{
			if (GlobalConfig.UseCustomPopUp)
			{
				return PushPopup(new ConfirmationPopUp(title, description, okButtonText, cancelButtonText));
			}

			var tcs = new TaskCompletionSource<PopupResult>();
			Device.BeginInvokeOnMainThread(async () =>
			{
				var result = false;

				if (TopPage != null)
				{
					// Same single-button swap as the localized overload, but without any fallback
					// texts.
					if (string.IsNullOrEmpty(cancelButtonText))
					{
						cancelButtonText = okButtonText;
						okButtonText = null;
					}

					result = await TopPage.DisplayAlert(title, description, okButtonText, cancelButtonText);
				}

				tcs.TrySetResult(result ? PopupResult.Ok : PopupResult.Cancel);
			});

			return tcs.Task;
		}

		public Task<string> PushActionSheet(string title, string cancel, string destruction, params string[] buttons)
		{
			return TopPage?.DisplayActionSheet(title, cancel, destruction, buttons);
		}

		public async void ShowLoadingPopup()
		{
			if (TopPage?.BaseContent is Xamarin.Forms.Layout<View> layout)
			{
                // An existing LoadingPopup child is reused, so repeated calls do not stack several
                // overlays.
                var popup = layout.Children.FirstOrDefault(x => x is LoadingPopup) ?? new LoadingPopup();

                await ((LoadingPopup)popup).Show(TopPage);
			}
		}

		public void HideLoadingPopup()
		{
			// Hiding closes the first LoadingPopup found among the layout's children and does
			// nothing if there is none.
			if (TopPage?.BaseContent is Xamarin.Forms.Layout<View> layout)
			{
                ((LoadingPopup)layout.Children.FirstOrDefault(x => x is LoadingPopup))?.Close();
			}
		}

		public bool OnBackButtonPressed()
		{
			// The topmost popup is taken to be the last BasePopup child of the page's root grid;
			// the method returns true only when that popup is permanent.
			if (TopPage?.InternalChildren[0] is Grid rootGrid)
			{
				if (rootGrid.Children.LastOrDefault(x => x is BasePopup) is BasePopup popup)
				{
					if (popup.IsPermanent)
					{
						return true;
					}
				}
			}

			return false;
		}
	}
}
