/*
 * Commitment page that shows the confirmation text as HTML in a web view, above accept and decline
 * buttons whose order depends on SwapButtons. The web view is created in SetupControls, and its
 * HTML is built only when the intent is set, because the text comes from Confirmation.
 */
namespace App.Platform.Forms.Pages.Commitment
{
    using Ioc;
    using Xamarin.Forms;
    using App.Platform.Forms.Helpers;

    [Provides(typeof(WebViewCommitmentPage))]
    public class WebViewCommitmentPage : BaseCommitmentPage
    {
        protected WebView WebView { get; set; }

        protected override void SetupControls()
        {
            base.SetupControls();

            WebView = new WebView
            {
                StyleClass = new[] { "StackLayoutWebViewText" },
            };
        }

        protected override void SetupLayout()
        {
            // Replaces the base layout without calling base.SetupLayout; when SwapButtons is true,
            // Decline comes first.
            Content = new StackLayout
            {
                StyleClass = new[] { "StackLayout" },
                Children =
                {
                    LogoImage,
                    WebView,
                    new StackLayout
                    {
                        StyleClass = new[] { "StackLayoutStackLayoutButtons" },
                        Children =
                        {
                            SwapButtons ? DeclineButton : AcceptButton,
                            SwapButtons ? AcceptButton : DeclineButton,
                        }
                    }
                }
            };
        }

        protected override void OnIntentSet()
        {
            base.OnIntentSet();

            // Doubled braces are literal braces in the interpolated verbatim string; the style
            // sets the default font for the body.
            var baseFont = $@"<style type=""text/css"" rel=""stylesheet"">
body {{ 
font-family: ""Helvetica""
}}
</style>";

            // Confirmation.Text is placed in the body, so any markup it contains is rendered; the
            // viewport lets the user zoom from 0.01 up to 10.
            WebView.Source = new HtmlWebViewSource
            {
                Html = $@"<!DOCTYPE html>
<html>
<head>
  <meta name=""viewport"" content=""user-scalable=yes, maximum-scale=10, minimum-scale=0.01"">
{baseFont}</head>

<body>
{Confirmation.Text}
</body>

</html>"
            };
        }
    }
}
