/*
 * Shows a web page's fullscreen custom view by laying it over the activity's window decor view,
 * and removes it again. WebView calls OnShowCustomView with the view to display. That view is
 * wrapped in a black InterceptFrame whose touch events go to the control panel's HandleTouches,
 * the orientation switches to the app's fullscreen-video setting, and the system bars are hidden
 * in sticky immersive mode. OnHideCustomView undoes these steps, restores the saved system UI
 * flags and orientation, and raises CustomViewHidden 500 ms later.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using App.Platform.Droid.Platform;
using App.Platform.Droid.Utils;
using App.Platform.Forms;
using App.Platform.Ioc;
using Xamarin.Essentials;

namespace App.Platform.Droid.CustomRenderers
{
    public class BrasaliaChromeClient : WebChromeClient
    {
        /// <summary>
        /// Captured once at construction, so every later window change acts on the activity that
        /// was current then.
        /// </summary>
        private Activity _activity;
        private FrameLayout _mDecorView;
        /// <summary>
        /// Non-null exactly while a custom view is showing; both overrides use it as the
        /// shown/hidden flag.
        /// </summary>
        private View _mCustomView;
        private InterceptFrame _mFullscreenContainer;
        private AndroidControlPanel _controlPanelLayout;
        private readonly FrameLayout.LayoutParams COVER_SCREEN_PARAMS = new FrameLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
        /// <summary>
        /// Kept so OnHideCustomView can tell WebView that the view was dismissed.
        /// </summary>
        private Android.Webkit.WebChromeClient.ICustomViewCallback _mCustomViewCallback;
        /// <summary>
        /// The system UI flags in effect before fullscreen; OnHideCustomView writes them back.
        /// </summary>
        private StatusBarVisibility _normalSystemUiVisibility;

        public Action CustomViewShown { get; set; }

        public Action CustomViewHidden { get; set; }

        public BrasaliaChromeClient(AndroidControlPanel controlPanelLayout)
        {
            _activity = Xamarin.Essentials.Platform.CurrentActivity;
            _controlPanelLayout = controlPanelLayout;
        }

        public override void OnShowCustomView(View view, ICustomViewCallback callback)
        {
            CustomViewShown?.Invoke();

            // Only one custom view at a time: a second request is declined at once by reporting it
            // hidden, and the first stays in place.
            if (_mCustomView != null)
            {
                callback.OnCustomViewHidden();
                return;
            }

            _activity.RequestedOrientation = Ioc.Resolver.Resolve<Forms.Application>().InterfaceOrientationsForFullscreenVideoPlayback.ToNative();
            _mDecorView = _activity.Window.DecorView as FrameLayout;
            _mFullscreenContainer = new InterceptFrame(_activity);
            // The matching unsubscribe is in OnHideCustomView.
            _mFullscreenContainer.MotionAction += _controlPanelLayout.HandleTouches;
            _mFullscreenContainer.SetBackgroundColor(Color.Black);
            _mFullscreenContainer.AddView(view, COVER_SCREEN_PARAMS);
            _controlPanelLayout.StartAnimation();
            // Added to the decor view, the container sits above all of the activity's content,
            // including the WebView.
            _mDecorView.AddView(_mFullscreenContainer, COVER_SCREEN_PARAMS);
            _mCustomView = view;
            _mCustomViewCallback = callback;

            var FULLSCREEN_ANIMATION_FLAGS =
                SystemUiFlags.LayoutStable
                    | SystemUiFlags.Fullscreen
                    | SystemUiFlags.HideNavigation
                    | SystemUiFlags.LayoutHideNavigation
                    | SystemUiFlags.Immersive
                    | SystemUiFlags.ImmersiveSticky;

            // Saved before the overwrite below, so hiding can restore the bars exactly.
            _normalSystemUiVisibility = _activity.Window.DecorView.SystemUiVisibility;
            _activity.Window.DecorView.SystemUiVisibility = (StatusBarVisibility)FULLSCREEN_ANIMATION_FLAGS;
        }

        public override void OnHideCustomView()
        {
            if (_mCustomView == null)
            {
                return;
            }
            _activity.RequestedOrientation = Resolver.Resolve<Forms.Application>().SupportedIntefaceOrientations.ToNative();
            _mFullscreenContainer.RemoveAllViews();
            _mDecorView.RemoveView(_mFullscreenContainer);
            // Tells WebView the custom view is gone so it can leave its fullscreen state.
            _mCustomViewCallback.OnCustomViewHidden();
            _mFullscreenContainer.MotionAction -= _controlPanelLayout.HandleTouches;
            _mFullscreenContainer = null;
            _mCustomView = null;
            _activity.Window.DecorView.SystemUiVisibility = _normalSystemUiVisibility;

            // Posted to the current thread's looper, so CustomViewHidden runs 500 ms after the
            // orientation and bars have been restored.
            new Handler().PostDelayed(() =>
            {
                CustomViewHidden?.Invoke();
            }, 500);
        }
    }

    /// <summary>
    /// A FrameLayout that lets an observer see each touch event before its children do, without
    /// taking the event from them.
    /// </summary>
    public class InterceptFrame : FrameLayout
    {
        public Action<MotionEvent> MotionAction;

        public InterceptFrame(Context context) : base(context) { }

        public override bool OnInterceptTouchEvent(MotionEvent ev)
        {
            MotionAction?.Invoke(ev);
            // Returning false never intercepts, so the gesture still reaches the child view.
            return false;
        }
    }
}
