/*
 * Shows an Overlay element in a full-screen-themed Android Dialog rather than inside the page's
 * view tree. OnElementChanged tears down any earlier dialog, then builds a new one around the
 * renderer's own view group. When the element has a RealHeight, the dialog becomes a
 * bottom-anchored, undimmed, non-modal strip that many dp tall. OnLayout lays out the Forms
 * element to match, and Dispose dismisses the dialog.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Views;
using App.Platform.Forms;
using App.Platform.Ioc;
using Xamarin.Forms.Platform.Android;

namespace App.Platform.Droid.CustomRenderers
{
    public class OverlayRenderer : ViewRenderer<Overlay, ViewGroup>
    {
        internal Dialog dialog;

        public OverlayRenderer(Context context) : base(context) { }

        protected override void OnElementChanged(ElementChangedEventArgs<Overlay> e)
        {
            base.OnElementChanged(e);
            if (dialog != null)
            {
                // The renderer's view is detached from the old dialog so SetContentView below can
                // add it to the new one, since a view can have only one parent.
                dialog.Dismiss();
                (ViewGroup.Parent as ViewGroup)?.RemoveView(ViewGroup);
                dialog = null;
            }
            if (e.NewElement == null)
            {
                return;
            }
            dialog = new Dialog(global::Xamarin.Essentials.Platform.CurrentActivity, Resource.Style.FullScreenDialogTheme);
            dialog.RequestWindowFeature((int) WindowFeatures.NoTitle);
            dialog.SetContentView(ViewGroup);

            dialog.Window.SetBackgroundDrawable(new ColorDrawable(Color.Transparent));

            if (Element.RealHeight != null)
            {
                // With a RealHeight, the page behind stays undimmed and, through NotTouchModal,
                // still receives touches outside the dialog.
                dialog.Window.ClearFlags(WindowManagerFlags.DimBehind);
                dialog.Window.AddFlags(WindowManagerFlags.NotTouchModal);
            }

            if (!Element.InterceptAndroidKeys)
            {
                // Without key interception, the back key cannot cancel the dialog.
                dialog.SetCancelable(false);
            }

            if (Element.RealHeight != null)
            {
                dialog.Window.SetGravity(GravityFlags.Bottom);
                // The width is the full screen in pixels. The height converts from dp: RealHeight
                // 200 at density 3 gives 600 px.
                dialog.Window.SetLayout(global::Xamarin.Essentials.Platform.CurrentActivity.Resources.DisplayMetrics.WidthPixels, (int) (Element.RealHeight.Value * global::Xamarin.Essentials.Platform.CurrentActivity.Resources.DisplayMetrics.Density));
                if (!Element.InterceptAndroidKeys)
                {
                    // Only for the bottom strip: it takes no key focus, so keys go to the window
                    // below.
                    dialog.Window.AddFlags(WindowManagerFlags.NotFocusable);
                    dialog.Window.AddFlags(WindowManagerFlags.AltFocusableIm);
                }
            }

            if (dialog.IsShowing == false)
            {
                dialog.Show();
            }

            _ = Resolver.Resolve<Forms.Application>().MainPage;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && dialog != null)
            {
                dialog.Dismiss();
                dialog = null;
            }
            base.Dispose(disposing);
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            base.OnLayout(changed, l, t, r, b);
            var activity = global::Xamarin.Essentials.Platform.CurrentActivity;
            if (Element.RealHeight != null)
            {
                // Bottom-anchors the element in dp. With b = 1920 px, density 3 and RealHeight
                // 200, y = 640 − 200 = 440, and the width is (r − l) / 3.
                Element.Layout(new Xamarin.Forms.Rectangle(0, b / activity.Resources.DisplayMetrics.Density - (double)Element.RealHeight, (r - l) / activity.Resources.DisplayMetrics.Density, (double)Element.RealHeight.Value));
                return;
            }
            // Otherwise the element fills the whole laid-out area, converted from pixels to dp.
            Element.Layout(new Xamarin.Forms.Rectangle(0, 0, (r - l) / activity.Resources.DisplayMetrics.Density, (b - t) / activity.Resources.DisplayMetrics.Density));
        }
    }
}
