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
            }
        }

        /// <summary>Sends a touch to the view, as the platform does when a finger meets it.</summary>
        public void SendTouch(SKTouchEventArgs e)
        {
            if (EnableTouchEvents)
            {
                OnTouch(e);
            }
        }

        protected virtual void OnPaintSurface(SKPaintSurfaceEventArgs e)
        {
        }

        protected virtual void OnTouch(SKTouchEventArgs e)
        {
            Touch?.Invoke(this, e);
        }

        /// <summary>A new size repaints the surface, as the platform's view does.</summary>
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            InvalidateSurface();
        }
    }
}
