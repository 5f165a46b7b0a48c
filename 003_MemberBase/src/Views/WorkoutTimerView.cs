/*
 * Skia canvas that draws a workout timer: a white disc, a ring of 12 arc segments with the elapsed
 * part in one color and the rest in another, the elapsed time in large text, and a remaining-time
 * line below it. Update stores the values and requests a repaint, and OnPaintSurface draws
 * everything from those fields. OnSizeAllocated sizes the view into a square once.
 */
using System;
using App.Platform;
using App.Platform.Ioc;
using App.Platform.Services.ResourceService;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;

namespace Member.Base.Views
{
    public class WorkoutTimerView : SKCanvasView
    {
        private bool _inited;

        private float _progress;
        private string _time;
        private string _timeRemaining;

        private readonly IResourceDictionaryService _resourceDictionaryService;
        
        public string FontNameLine1 { get; set; }

        public string FontNameLine2 { get; set; }
        
        public WorkoutTimerView()
        {
            _resourceDictionaryService = Resolver.Resolve<IResourceDictionaryService>();

            HorizontalOptions = LayoutOptions.FillAndExpand;
            VerticalOptions = LayoutOptions.End;
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // Runs only for the first allocation with a real size, because -1 is reported before
            // layout. Running it again would let the size request set here feed back into later
            // allocations. A width of 400 gives a 300 square; a width of 320 gives 220, which is
            // raised to 240, and the view is then centered vertically.
            if (!_inited && width > -1 && height > -1)
            {
                _inited = true;

                var min = width - 100;

                if (min <= 240)
                {
                    min = 240;

                    VerticalOptions = LayoutOptions.Center;
                }

                HeightRequest = min;
                WidthRequest = min;
                HorizontalOptions = LayoutOptions.Center;
            }
        }

        public void Update(float progress, long seconds, long remaining, string pattern)
        {
            _progress = progress;

            var ts = TimeSpan.FromSeconds(seconds);
            var tsRemaining = TimeSpan.FromSeconds(remaining);
            
            // Formatting through DateTime keeps minutes and seconds only. For example, 125 seconds
            // gives "02:05", and 3725 seconds also gives "02:05" because the hour is dropped.
            // Negative values throw, since DateTime rejects negative ticks.
            _time = new DateTime(ts.Ticks).ToString("mm:ss");
            _timeRemaining = string.Format(pattern, new DateTime(tsRemaining.Ticks).ToString("mm:ss"));

            InvalidateSurface();
        }

        protected override void OnPaintSurface(SKPaintSurfaceEventArgs args)
        {
            base.OnPaintSurface(args);

            var info = args.Info;
            var canvas = args.Surface.Canvas;

            var min = Math.Min(info.Width, info.Height);

            canvas.Clear();

            var passChart = _resourceDictionaryService.GetGlobalResource<Color>("ColorsBrasaliaLightGrayD8").ToSKColor();
            var workoutChart = _resourceDictionaryService.GetGlobalResource<Color>("ColorsBrasaliaGray32").ToSKColor();

            using (var whitePaint = new SKPaint
            {
                Color = SKColors.White,
                Style = SKPaintStyle.Fill,
                IsAntialias = true
            })
            {
                canvas.DrawCircle(
                    info.Rect.MidX,
                    info.Rect.MidY,
                    min * 0.5f,
                    whitePaint);

                var strokeWidth = min * 0.04f;
                var padding = strokeWidth * 0.75f;

                var workoutPaint = new SKPaint
                {
                    Style = SKPaintStyle.Stroke,
                    Color = workoutChart,
                    StrokeWidth = strokeWidth,
                    IsAntialias = true
                };

                var passPaint = new SKPaint
                {
                    Style = SKPaintStyle.Stroke,
                    Color = passChart,
                    StrokeWidth = strokeWidth,
                    IsAntialias = true
                };

                // diff centers the ring horizontally on a canvas wider than it is tall. For
                // 600x400 pixels, min is 400, the stroke 16, the padding 12 and diff 100. The ring
                // rect is then (112, 12, 488, 388), which keeps the stroke inside the disc.
                var diff = Math.Abs(info.Width - info.Height) * 0.5f;

                var path = new SKPath();
                var rect = new SKRect(diff + padding, padding, min - padding + diff, min - padding);

                // Skia angles run clockwise from 3 o'clock, so -90 is 12 o'clock; a progress of
                // 0.3 maps to 18 degrees.
                var progress = -90 + (360 * _progress);
                var intervalCount = 12;

                var intervalSize = 360 / (float)intervalCount;
                // Each 30-degree slot keeps 1.5 degrees free at both ends, so each arc spans 27
                // degrees.
                var intervalPadding = 1.5f;

                for (var i = 0; i < intervalCount; i++)
                {
                    var sa = -90 + (i * intervalSize);

                    // Only the slot that holds the progress angle is split. The arcs gathered so
                    // far and its elapsed part are drawn in the workout color, and a new path
                    // collects the rest for the pass color. At 0.3, m = 1.5 + 18/30 × 27 = 17.7,
                    // giving arcs of 16.2 and 10.8 degrees. At progress 1 or above, no slot
                    // matches and the whole ring is drawn in the pass color.
                    if (sa <= progress && (sa + intervalSize) > progress)
                    {
                        var m = sa + intervalPadding + ((progress - sa) / intervalSize * (intervalSize - (intervalPadding * 2)));

                        path.AddArc(rect, sa + intervalPadding, m - sa - intervalPadding);

                        canvas.DrawPath(path, workoutPaint);

                        path = new SKPath();

                        path.AddArc(rect, m, sa + intervalSize - intervalPadding - m);
                    }
                    else
                    {
                        path.AddArc(rect, sa + intervalPadding, intervalSize - (intervalPadding * 2));
                    }
                }

                canvas.DrawPath(path, passPaint);

                if (!string.IsNullOrEmpty(_time))
                {
                    using (var stream1 = ResourceHelper.LoadStreamFromResource(FontNameLine1))
                    {
                        workoutPaint.Typeface = SKTypeface.FromStream(stream1);
                        workoutPaint.IsStroke = false;
                        workoutPaint.Style = SKPaintStyle.Fill;
                        workoutPaint.TextAlign = SKTextAlign.Center;

                        var textWidth = workoutPaint.MeasureText(_time);
                        // Text width grows in proportion to text size, so this picks the size at
                        // which the time is 70% of min wide. For example, with min 400 and a width
                        // of 60 at size 12, the new size is 0.7 × 400 × 12 / 60 = 56.
                        workoutPaint.TextSize = 0.7f * min * workoutPaint.TextSize / textWidth;

                        SKRect textBounds = new SKRect();
                        workoutPaint.MeasureText(_time, ref textBounds);

                        var xText = info.Width / 2;
                        // Subtracting the bounds' middle puts the glyphs' visual center at
                        // mid-height, rather than the baseline.
                        var yText = (info.Height / 2) - textBounds.MidY;

                        canvas.DrawText(_time, xText, yText, workoutPaint);
                    }
                }

                if (!string.IsNullOrEmpty(_timeRemaining))
                {
                    using (var stream2 = ResourceHelper.LoadStreamFromResource(FontNameLine2))
                    {
                        // The same paint is reused, already set to fill and centered alignment.
                        // The scaling below is a ratio, so the size left over from the first line
                        // doesn't matter.
                        workoutPaint.Typeface = SKTypeface.FromStream(stream2);

                        var textWidth = workoutPaint.MeasureText(_timeRemaining);
                        workoutPaint.TextSize = 0.5f * min * workoutPaint.TextSize / textWidth;

                        SKRect textBounds = new SKRect();
                        workoutPaint.MeasureText(_timeRemaining, ref textBounds);

                        var xText = info.Width / 2;
                        // The remaining-time line is centered at 70% of the height, below the main
                        // time.
                        var yText = ((info.Height * 0.7f) - textBounds.MidY) * 1f;

                        canvas.DrawText(_timeRemaining, xText, yText, workoutPaint);
                    }
                }
            }
        }
    }
}
