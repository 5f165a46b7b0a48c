/*
 * Renders GestureView, a Frame, so that a fling on it calls TriggerSwiped and a confirmed single
 * tap calls TriggerTapped. Every touch event goes to one GestureDetector created once per
 * renderer, and the detector's listener points at the current element.
 */
using Android.Content;
using Android.Views;
using App.Platform.Forms;
using Xamarin.Forms.Platform.Android;

namespace App.Platform.Droid.CustomRenderers
{
    public class GestureViewRenderer : FrameRenderer
    {
        protected FlingListener gestureListener;
        protected GestureDetector gestureDetector;

        public override bool OnTouchEvent(MotionEvent e)
        {
            gestureDetector.OnTouchEvent(e);
            // Returning true consumes each event, so the detector keeps receiving the rest of the
            // gesture it needs to recognise a fling or a tap.
            return true;
        }

        public GestureViewRenderer(Context context) : base(context) { }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Frame> e)
        {
            base.OnElementChanged(e);

            if (gestureListener == null)
            {
                gestureListener = new FlingListener();
                gestureDetector = new GestureDetector(gestureListener);
            }
            // Re-pointed on every element change, so a reused renderer reports to the element it
            // now shows.
            gestureListener.GestureView = e.NewElement as GestureView;
        }

        public class FlingListener : GestureDetector.SimpleOnGestureListener
        {
            public GestureView GestureView { get; set; }

            public override bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY)
            {
                GestureView.TriggerSwiped();
                return true;
            }

            public override bool OnSingleTapConfirmed(MotionEvent e)
            {
                GestureView.TriggerTapped();
                return true;
            }

            public FlingListener() { }
        }
    }
}
