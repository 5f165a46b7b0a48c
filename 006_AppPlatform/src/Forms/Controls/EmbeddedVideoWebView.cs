using System;
using System.Globalization;
using System.Web;
using Xamarin.Forms;

namespace App.Platform.Forms.Controls
{
    /// <summary>
    /// Web view for an embedded video page; the page's player:// links become StatusChanged.
    /// </summary>
    public class EmbeddedVideoWebView : WebView
    {
        public event Action<VideoNetworksStatus> StatusChanged;

        /// <summary>
        /// Fraction of the video seen, 0 to 1, as last reported by the page.
        /// </summary>
        public double Percent { get; private set; }

        public EmbeddedVideoWebView()
        {
            Navigating += OnNavigating;
        }

        private void OnNavigating(object sender, WebNavigatingEventArgs e)
        {
            if (e.Url == null || !e.Url.StartsWith("player://"))
            {
                return;
            }

            // Cancelling keeps the custom scheme from loading as a page.
            e.Cancel = true;

            var uri = new Uri(e.Url);
            var percent = HttpUtility.ParseQueryString(uri.Query)["percent"];
            // Invariant culture parses 0.5 the same way on every device locale; a missing or
            // unreadable percent keeps the last value.
            if (double.TryParse(percent, NumberStyles.Float, CultureInfo.InvariantCulture, out var value))
            {
                Percent = value;
            }

            switch (uri.Host)
            {
                case "loaded":
                    StatusChanged?.Invoke(VideoNetworksStatus.Loaded);
                    break;
                case "start":
                case "play":
                    StatusChanged?.Invoke(VideoNetworksStatus.Playing);
                    break;
                case "pause":
                    StatusChanged?.Invoke(VideoNetworksStatus.Paused);
                    break;
                case "ended":
                    StatusChanged?.Invoke(VideoNetworksStatus.Ended);
                    break;
            }
        }
    }
}
