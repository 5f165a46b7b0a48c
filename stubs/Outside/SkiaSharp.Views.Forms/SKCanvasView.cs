// Stand-in for SkiaSharp.Views.Forms (not served here): a Xamarin.Forms view that paints through SkiaSharp.
using System;
using SkiaSharp;
using Xamarin.Forms;

namespace SkiaSharp.Views.Forms
{
    /// <summary>
    /// A view whose content is drawn by OnPaintSurface onto a SkiaSharp surface of the view's size.
    /// </summary>
    public class SKCanvasView : View
    {
        /// <summary>Whether Touch is raised for touches sent to the view.</summary>
        public bool EnableTouchEvents { get; set; }

        /// <summary>The size in pixels of the last painted surface.</summary>
        public SKSize CanvasSize { get; private set; }

        /// <summary>What the last paint drew, as the phone's screen would show it.</summary>
        public SKImage Snapshot { get; private set; }

        public event EventHandler<SKTouchEventArgs> Touch;

        /// <summary>
        /// Paints now: creates a surface of the view's size and calls OnPaintSurface. Does nothing while the view has no size.
        /// </summary>
        public void InvalidateSurface()
        {
            var width = (int)Math.Ceiling(Width);
            var height = (int)Math.Ceiling(Height);
            if (width <= 0 || height <= 0)
            {
                return;
            }

            var info = new SKImageInfo(width, height);
            using (var surface = SKSurface.Create(info))
            {
                CanvasSize = new SKSize(width, height);
                OnPaintSurface(new SKPaintSurfaceEventArgs(surface, info));
                Snapshot?.Dispose();
                Snapshot = surface.Snapshot();
            }
        }

        protected virtual void OnPaintSurface(SKPaintSurfaceEventArgs e)
        {
        }

        protected virtual void OnTouch(SKTouchEventArgs e)
        {
            Touch?.Invoke(this, e);
        }

        /// <summary>Like the platform's view, it takes all the room it is offered.</summary>
        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            return new SizeRequest(new Size(double.IsInfinity(widthConstraint) ? 0 : widthConstraint, double.IsInfinity(heightConstraint) ? 0 : heightConstraint));
        }

        /// <summary>A new size repaints the surface, as the platform's view does.</summary>
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            InvalidateSurface();
        }
    }
}
