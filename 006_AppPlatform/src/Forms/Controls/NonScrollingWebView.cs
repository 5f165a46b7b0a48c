/*
 * A WebView subclass that adds no members of its own.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace App.Platform.Forms.Controls
{
    public class NonScrollingWebView : WebView
    {
        public NonScrollingWebView()
        {
        }
    }
}
