/*
 * Renders an EmbeddedVideoWebView whose page cannot be scrolled by dragging, and whose fullscreen
 * video goes through BrasaliaChromeClient. Each new element gets its own AndroidControlPanel,
 * which is shared with the chrome client. The panel's SetCurrentPercent events are forwarded to
 * the element's SetCurrentPercent.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Webkit;
using App.Platform.Forms;
using App.Platform.Forms.Controls;
using Xamarin.Forms.Platform.Android;

namespace App.Platform.Droid.CustomRenderers
{
    public class NonScrollingWebViewRenderer : WebViewRenderer, View.IOnTouchListener
    {
        private EmbeddedVideoWebView _embeddedVideo;
        private AndroidControlPanel _controlBarLayout;

        public NonScrollingWebViewRenderer(Context context) : base(context) { }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.WebView> e)
        {
            base.OnElementChanged(e);
            if (e.OldElement != null)
            {
                // Detaches from the old panel and chrome client before a new pair is created
                // below.
                _controlBarLayout.SetCurrentPercent -= SetCurrentTimeHandler;
                Control.SetWebChromeClient(null);
            }

            if (e.NewElement != null)
            {
                _controlBarLayout = new AndroidControlPanel(Context);
                _controlBarLayout.SetCurrentPercent += SetCurrentTimeHandler;
                _embeddedVideo = (EmbeddedVideoWebView)e.NewElement;

                // The chrome client gets the same panel, so touches in fullscreen reach the panel
                // whose seek events this renderer forwards.
                Control.SetWebChromeClient(new BrasaliaChromeClient(_controlBarLayout));
                Control.SetOnTouchListener(this);
            }
        }

        private void StatusChangedHandler(App.Platform.Utils.VideoNetworksStatus status)
        {
            _controlBarLayout.Update(_embeddedVideo.Seconds, _embeddedVideo.Duration, _embeddedVideo.Percent);
        }

        private void SetCurrentTimeHandler(float percent)
        {
            _embeddedVideo.SetCurrentPercent(percent);
        }
        
        public bool OnTouch(View v, MotionEvent e)
        {
            // Move events are consumed before the WebView sees them, which stops drag scrolling;
            // taps and other actions still reach the page.
            return (e.Action == MotionEventActions.Move);
        }
    }

    
}
