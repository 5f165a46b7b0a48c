using System.Collections.Generic;
using System.Net;
using Xamarin.Forms;

namespace App.Platform.Forms.Controls
{
    /// <summary>
    /// Web view whose first load carries the given cookies (Android takes them as a list).
    /// </summary>
    public class CookieWebView : WebView
    {
        public List<Cookie> CustomCookies { get; set; }
    }
}
