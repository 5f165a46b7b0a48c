using System;
using System.Threading.Tasks;
using System.Windows.Input;
using App.Platform.Extensions;
using App.Platform.Forms.Controls;
using App.Platform.Utils;
using Xamarin.Forms;

namespace App.Platform.Forms
{
    /// <summary>
    /// Plays a video URL: Vimeo and YouTube links in an embedded web player, any other link in the
    /// native VideoView, over a thumbnail image.
    /// </summary>
    public class SmartVideoView : Grid
    {
        private string _url;
        private string _thumbnailUrl;

        public VideoView VideoView { get; }

        protected EmbeddedVideoWebView WebView { get; }

        protected Image ThumbnailImage { get; }

        public event Action<VideoNetworksStatus> StatusChanged;

        /// <summary>
        /// Plays as soon as the URL is set; without it the player loads the video paused and shows its controls.
        /// </summary>
        public bool Autoplay
        {
            get => !VideoView.ShowControls;
            set => VideoView.ShowControls = !value;
        }

        public bool IsLoopEnabled { get; set; }

        public ICommand VideoViewClickCommand { get; set; }

        /// <summary>
        /// Fraction of the web video seen, 0 to 1.
        /// </summary>
        public double Percent => WebView.Percent;

        public string ThumbnailUrl
        {
            get => _thumbnailUrl;
            set
            {
                _thumbnailUrl = value;
                ThumbnailImage.SourceFromCache(value);
            }
        }

        public string Url
        {
            get => _url;
            set
            {
                _url = value;
                LoadUrl();
            }
        }

        public SmartVideoView()
        {
            ThumbnailImage = new Image { Aspect = Aspect.AspectFill };
            VideoView = new VideoView { IsVisible = false, ShowControls = true };
            WebView = new EmbeddedVideoWebView { IsVisible = false };
            WebView.StatusChanged += status => StatusChanged?.Invoke(status);

            Children.Add(ThumbnailImage);
            Children.Add(VideoView);
            Children.Add(WebView);

            GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() => VideoViewClickCommand?.Execute(null))
            });
        }

        /// <summary>
        /// Stops the web player, reporting Ended with the share seen so far, or pauses the native
        /// player.
        /// </summary>
        public async Task Pause()
        {
            if (WebView.IsVisible)
            {
                WebView.Source = null;
                StatusChanged?.Invoke(VideoNetworksStatus.Ended);
                return;
            }

            await VideoView.PauseAsync();
        }

        /// <summary>
        /// Drops the web player and shows the native VideoView again.
        /// </summary>
        public void ResumeNonWebViewPlayer()
        {
            WebView.IsVisible = false;
            WebView.Source = null;
            VideoView.IsVisible = true;
        }

        private void LoadUrl()
        {
            if (string.IsNullOrEmpty(_url))
            {
                WebView.IsVisible = VideoView.IsVisible = false;
                return;
            }

            if (_url.Contains("vimeo.com/") || _url.Contains("youtube.com/"))
            {
                WebView.Source = new HtmlWebViewSource { Html = VideoNetworks.EmbedVideoCode(_url, -1, -1, IsLoopEnabled) };
                VideoView.IsVisible = false;
                WebView.IsVisible = true;
                return;
            }

            WebView.IsVisible = false;
            VideoView.IsVisible = true;

            _ = LoadNativeAsync(_url);
        }

        private async Task LoadNativeAsync(string url)
        {
            await VideoView.ConfigureAsync(IsLoopEnabled);
            await VideoView.PlayAsync(url);
            if (!Autoplay)
            {
                await VideoView.PauseAsync();
            }
        }
    }
}
