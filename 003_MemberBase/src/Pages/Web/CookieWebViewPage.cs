/*
 * Shows a web page inside the app with cookies attached. The cookies come from the intent, or, if
 * none were set, from the application for the source URL's host. When the intent arrives,
 * OnIntentSet hands those cookies to CookieWebView. On Android they go in as a plain list; on
 * other platforms they go in as a CookieContainer. Source is assigned only after that. A centred
 * spinner covers the page until the first Navigated event hides it.
 */
using System;
using Xamarin.Forms;
using App.Platform.Forms.Controls;
using App.Platform.Ioc;
using App.Platform.Forms.Pages;
using System.Collections.Generic;
using System.Net;
using Member.Base.Api.Models.Serialize.Workout;
using App.Platform.Forms.Helpers;

namespace Member.Base.Pages.Web
{
    public sealed class CookieWebViewIntent : EmptyIntent
    {
        private List<Cookie> _cookies;
        public List<Cookie> Cookies {
            get
            {
                // SourceUrl must be set before this getter is read, because new Uri throws on a
                // null or relative string.
                var uri = new Uri(SourceUrl);
                // The lookup by host runs only while _cookies is null. After that the cached list
                // is returned, including an empty list.
                return _cookies ?? (_cookies = Resolver.Resolve<App.Platform.Forms.Application>().GetCookies(uri.Host));
            }
            set => _cookies = value;
        }
        public string SourceUrl { get; set; }
        public string Title { get; set; }
    }

    [Provides(typeof(CookieWebViewPage))]
    public class CookieWebViewPage : AsyncContentPageWithIntent<CookieWebViewIntent>
    {
        public CookieWebView WebView { get; set; }
        public ActivityIndicator Spinner { get; set; }
        protected override void SetupControls()
        {
            base.SetupControls();

            Spinner = new ActivityIndicator
            {
                IsRunning = true,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };

            WebView = new CookieWebView();
            // Nothing in this page turns the spinner back on, so later navigations run without it.
            WebView.Navigated += (sender, e) =>
            {
                Spinner.IsRunning = false;
                Spinner.IsVisible = false;
            };
        }

        protected override void SetupLayout()
        {
            base.SetupLayout();

            var layout = new AbsoluteLayout();
            // Proportional bounds (0, 0, 1, 1) with the All flag stretch the web view over the
            // whole layout.
            layout.Children.Add(WebView, new Rectangle( 0,  0, 1, 1 ),
                                          AbsoluteLayoutFlags.All);
            // Position 0.5, 0.5 centres the spinner, and -1 sizes let it measure itself. It is
            // added after the web view, so it draws on top.
            layout.Children.Add(Spinner, new Rectangle(0.5, 0.5, -1, -1),
                                          AbsoluteLayoutFlags.PositionProportional);
            Content = layout;
        }
        protected override void OnIntentSet()
        {
            base.OnIntentSet();
            Title = Intent.Title;

            if (Device.RuntimePlatform == Device.Android)
                WebView.CustomCookies = Intent.Cookies;
            else
            {
                var cookies = new CookieContainer();
                foreach (var cookie in Intent.Cookies)
                    cookies.Add(cookie);
                WebView.Cookies = cookies;
            }

            WebView.Source = Intent.SourceUrl;
        }
    }
}
