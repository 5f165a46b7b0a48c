/*
 * Wraps an EmbeddedVideoWebView that fills the layout, with a 44-unit button in the top-left
 * corner shown only on Android. Pressing the button moves the web view out of this layout into a
 * new Overlay set to fill and expand.
 */
using Xamarin.Forms;
using App.Platform.Forms.Controls;

namespace App.Platform.Forms
{
	public class ExtendedWebView : RelativeLayout
	{
		protected EmbeddedVideoWebView WebView { get; set; }
		protected Button FullscreenButton { get; set; }

		/// <summary>
		/// Write-only: the source goes straight to the inner web view.
		/// </summary>
		public WebViewSource Source
		{
			set
			{
				WebView.Source = value;
			}
		}

		public ExtendedWebView ()
		{
			WebView = new EmbeddedVideoWebView ();
			FullscreenButton = new Button { WidthRequest = 44, HeightRequest = 44, Command = new Command(OnFullscreenButtonClicked) };
			FullscreenButton.IsVisible = Device.RuntimePlatform == Device.Android;

			SetupLayout ();
		}

		protected void SetupLayout()
		{
			Children.Add (WebView,
				Constraint.RelativeToParent (p => 0),
				Constraint.RelativeToParent (p => 0),
				Constraint.RelativeToParent (p => p.Width),
				Constraint.RelativeToParent (p => p.Height));
			Children.Add (FullscreenButton, Constraint.Constant (0), Constraint.Constant (0));
		}

		protected void OnFullscreenButtonClicked()
		{
			Children.Remove (WebView);

			WebView.VerticalOptions = LayoutOptions.FillAndExpand;
			WebView.HorizontalOptions = LayoutOptions.FillAndExpand;
			// A value of -1 clears the earlier size requests, so the fill options set above decide
			// the size inside the overlay.
			WebView.WidthRequest = -1;
			WebView.HeightRequest = -1;
			WebView.BackgroundColor = Color.Green;

			var overlay = new Overlay
			{ 
				Children = { WebView },
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				BackgroundColor = Color.Black
			};
			overlay.Show ();
		}
	}
}
