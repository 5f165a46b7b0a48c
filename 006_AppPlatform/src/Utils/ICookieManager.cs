using System;
using System.Net;
using Xamarin.Forms;

namespace App.Platform.Utils
{
    /// <summary>
    /// The platform's cookie store for web views.
    /// </summary>
    public interface ICookieManager
    {
        /// <summary>
        /// Gives the web view the cookies held for the base address.
        /// </summary>
        void UpdateCookies(WebView webView, Uri baseUri, CookieContainer cookies);
    }
}
