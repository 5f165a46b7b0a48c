using System;
using App.Platform.Ioc;
using App.Platform.Localization;
using Xamarin.Forms;

namespace App.Platform.Forms.Pages.Documents
{
    /// <summary>
    /// Shows a remote document through a web viewer page rather than rendering the file itself.
    /// </summary>
    public class WebViewPreviewPage : PreviewPage
    {
        protected WebView WebView { get; set; }

        public WebViewPreviewPage()
        {
            SetupUI();
        }

        protected override void SetupUI()
        {
            WebView = new WebView()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            Content = new StackLayout
            {
                Children =
                {
                    WebView
                }
            };
        }

        protected override void OnPageLoading()
        {
            base.OnPageLoading();

            // With an empty or null Url nothing loads and the document is never marked as opened.
            if (!string.IsNullOrEmpty(Intent.Url))
            {
                // The document address is escaped so it can be passed as one query value to the
                // viewer; its own & and = are escaped too, so they do not split the viewer's query.
                WebView.Source = new UrlWebViewSource
                {
                    Url = "https://docs.google.com/viewer?url=" + Uri.EscapeUriString(Intent.Url).Replace("&", "%26").Replace("=", "%3D")
                };

                Title = Intent.Title;

                MarkAsOpened();
            }
        }
    }
}
