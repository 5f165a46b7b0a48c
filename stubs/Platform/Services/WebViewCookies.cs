// Stands in for the phone's web-view cookie store.
using System;
using System.Net;
using App.Platform.Utils;
using Xamarin.Forms;

namespace Stubs.Platform.Services
{
    /// <summary>Hands the cookies to the web view, which sends them with its requests.</summary>
    public class WebViewCookies : ICookieManager
    {
        public void UpdateCookies(WebView webView, Uri baseUri, CookieContainer cookies) => webView.Cookies = cookies;
    }
}
