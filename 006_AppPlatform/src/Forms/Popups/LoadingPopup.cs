/*
 * Shows a running activity indicator centred on the dimmed overlay. Tap dismissal is turned off,
 * so the popup stays until code closes it.
 */
using Xamarin.Forms;

namespace App.Platform.Forms.Popups
{
    public class LoadingPopup : BasePopup
    {
        #region - Constructors

        public LoadingPopup()
            : base(false)
        {
            // Content is the card layout; making it transparent leaves only the indicator visible.
            Content.BackgroundColor = Color.Transparent;

            var activityIndicator = new ActivityIndicator
            {
                StyleClass = new[] { "LoadingPageActivityIndicator" },
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                IsRunning = true
            };

            ContentLayout.Add(activityIndicator);
        }

        #endregion
    }
}
