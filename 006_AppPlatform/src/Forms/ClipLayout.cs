/*
 * Attached properties that round a view's corners and can draw an outline, with an optional
 * V-shaped notch in the top edge. A change to CornerRadius, StrokeThickness or Stroke runs
 * CornerRadiusPropertyChanged. If the view already has a positive size, UpdateLayout draws at
 * once; otherwise the view is registered in the shared _controls map with a MasterTimer and
 * SizeChanged is watched until that timer's callback draws. UpdateLayout builds a clip from corner
 * circles plus a cut-corner polygon made by GetSegments, using a BorderEffect through EffectLayout
 * on Android instead of Clip. A positive stroke adds an input-transparent Path child to layouts,
 * or a BorderEffect on iOS for other views.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using App.Platform.Forms.Effects;
using App.Platform.Utils;
using Xamarin.Forms;
using Xamarin.Forms.Shapes;

namespace App.Platform.Forms
{
    /// <summary>
    /// Clip layout.
    /// Fix bug clip in listview/collectionview
    /// https://github.com/xamarin/Xamarin.Forms/issues/12295
    /// https://stackoverflow.com/a/65734925/10961440
    /// </summary>
    public class ClipLayout
    {
        /// <summary>
        /// Radii for each corner; a corner with zero stays square, since no circle or arc is added
        /// for it.
        /// </summary>
        public static readonly BindableProperty CornerRadiusProperty =
            BindableProperty.CreateAttached(
                "CornerRadius",
                typeof(CornerRadius),
                typeof(ClipLayout),
                new CornerRadius(),
                BindingMode.TwoWay,
                propertyChanged: CornerRadiusPropertyChanged);

        /// <summary>
        /// Outline width; the default -1, like any value not above zero, draws no outline and
        /// removes an earlier one from layouts.
        /// </summary>
        public static readonly BindableProperty StrokeThicknessProperty =
           BindableProperty.CreateAttached(
               "StrokeThickness",
               typeof(float),
               typeof(ClipLayout),
               -1f,
               BindingMode.TwoWay,
               propertyChanged: CornerRadiusPropertyChanged);

        /// <summary>
        /// Outline colour, read both for the BorderEffect and for the stroke Path brush.
        /// </summary>
        public static readonly BindableProperty StrokeProperty =
            BindableProperty.CreateAttached(
               "Stroke",
               typeof(Color),
               typeof(ClipLayout),
               null,
               BindingMode.TwoWay,
               propertyChanged: CornerRadiusPropertyChanged);

        /// <summary>
        /// Adds the top-edge notch; it has no change callback, so changing it alone does not redraw
        /// until one of the other three properties changes.
        /// </summary>
        public static readonly BindableProperty UseTriangleProperty =
            BindableProperty.CreateAttached(
                "UseTriangle",
                typeof(bool),
                typeof(ClipLayout),
                false,
                BindingMode.TwoWay);

        /// <summary>
        /// Views whose size was not yet positive when a property changed, each mapped to the timer
        /// that will draw them; an entry lives from registration until its timer callback removes
        /// it.
        /// </summary>
        static Dictionary<View, MasterTimer> _controls = new Dictionary<View, MasterTimer>();
        public static CornerRadius GetCornerRadius(BindableObject view) => (CornerRadius)view.GetValue(CornerRadiusProperty);

        public static void SetCornerRadius(BindableObject view, object value) => view.SetValue(CornerRadiusProperty, value);

        public static float GetStrokeThickness(BindableObject view) => (float)view.GetValue(StrokeThicknessProperty);

        public static void SetStrokeThickness(BindableObject view, object value) => view.SetValue(StrokeThicknessProperty, value);

        public static Color GetStroke(BindableObject view) => (Color)view.GetValue(StrokeProperty);

        public static void SetStroke(BindableObject view, object value) => view.SetValue(StrokeProperty, value);

        public static bool GetUseTriangle(BindableObject view) => (bool)view.GetValue(UseTriangleProperty);

        public static void SetUseTriangle(BindableObject view, object value) => view.SetValue(UseTriangleProperty, value);

        private static void CornerRadiusPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (!(bindable is View control))
                return;
            // A negative request (the default is -1) means none was set, so the measured size is
            // used: with WidthRequest -1 and Width 120, width is 120.
            double width = control.WidthRequest < 0 ? control.Width : control.WidthRequest;
            double height = control.HeightRequest < 0 ? control.Height : control.HeightRequest;
            // Only a view with a positive size on both axes can be drawn now; others are deferred.
            if (width > 0 && height > 0)
            {
                UpdateLayout(control);
            }
            else
            {
                // A view already waiting keeps its first timer, so repeated property changes do
                // not stack timers or SizeChanged handlers.
                if (!_controls.ContainsKey(control))
                {
                    _controls.Add(control, new MasterTimer((t) =>
                    {
                        /// -> Very important need to do that on main thread or wil crash !!!....
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            // The entry is unhooked and removed before drawing because
                            // UpdateLayout returns early while the view is still in _controls;
                            // removing it first is what lets the call below draw.
                            control.SizeChanged -= Control_SizeChanged; ;
                            _controls.TryGetValue(control, out var timer);
                            timer?.Stop();
                            timer?.Dispose();
                            _controls.Remove(control);

                            UpdateLayout(control);
                        });
                    }, control.Id.ToString()));
                    // Until the timer callback runs, each size change goes through UpdateLayout,
                    // which defers to the timer again while the entry exists. After the callback
                    // unsubscribes, later resizes redraw only when one of the properties changes
                    // again.
                    control.SizeChanged += Control_SizeChanged;
                }
            }
        }

        private static void Control_SizeChanged(object sender, EventArgs e)
        {
            UpdateLayout(sender as View);
        }

        /// <summary>
        /// Rebuilds the clip and the outline from the current attached values and size; it returns
        /// without changes when either size is not positive.
        /// </summary>
        private static void UpdateLayout(View control)
        {
            double width = control.WidthRequest < 0 ? control.Width : control.WidthRequest;
            double height = control.HeightRequest < 0 ? control.Height : control.HeightRequest;
            if (width <= 0 || height <= 0)
                return;
            // A view still pending is not drawn here; its timer gets Change(50, -1) and the
            // drawing stays with the timer callback.
            if (_controls.ContainsKey(control))
            {
                _controls[control].Change(50, -1);
                return;
            }

            var radius = GetCornerRadius(control);
            var useTriangle = GetUseTriangle(control);
            var rect = new Rect(0, 0, width, height);
            var strokeWidth = GetStrokeThickness(control);

            // Nonzero fill makes the union of all children the clip area: the polygon cuts each
            // rounded corner diagonally and the circle at that corner fills the cut back as a
            // quarter round. For 200x100 with radius 10 everywhere, the circles sit at (10,10),
            // (190,10), (190,90) and (10,90), and the polygon runs (10,0), (190,0), (200,10),
            // (200,90), (190,100), (10,100), (0,90), (0,10).
            var gg = new GeometryGroup { FillRule = FillRule.Nonzero };

            if (radius.TopLeft > 0)
                gg.Children.Add(new EllipseGeometry { Center = new Point(rect.Location.X + radius.TopLeft, rect.Location.Y + radius.TopLeft), RadiusX = radius.TopLeft, RadiusY = radius.TopLeft });
            if (radius.TopRight > 0)
                gg.Children.Add(new EllipseGeometry { Center = new Point(rect.Location.X + rect.Width - radius.TopRight, rect.Location.Y + radius.TopRight), RadiusX = radius.TopRight, RadiusY = radius.TopRight });
            if (radius.BottomRight > 0)
                gg.Children.Add(new EllipseGeometry { Center = new Point(rect.Location.X + rect.Width - radius.BottomRight, rect.Location.Y + rect.Height - radius.BottomRight), RadiusX = radius.BottomRight, RadiusY = radius.BottomRight });
            if (radius.BottomLeft > 0)
                gg.Children.Add(new EllipseGeometry { Center = new Point(rect.Location.X + radius.BottomLeft, rect.Location.Y + rect.Height - radius.BottomLeft), RadiusX = radius.BottomLeft, RadiusY = radius.BottomLeft });

            // The figure starts just right of the top-left radius, where GetSegments expects the
            // path to begin; IsClosed joins the last point (0, TopLeft) back to it.
            var pathFigure = new PathFigure
            {
                IsClosed = true,
                StartPoint = new Point(rect.Location.X + radius.TopLeft, rect.Location.Y),
                Segments = GetSegments(radius, rect, useTriangle),
            };

            var pathFigures = new PathFigureCollection
            {
                pathFigure,
            };

            gg.Children.Add(new PathGeometry(pathFigures, FillRule.Nonzero));

            // On Android the built geometry is not assigned. Instead, a BorderEffect that gets
            // only the TopLeft radius, the stroke width and the colour is set through
            // EffectLayout, replacing any earlier BorderEffect.
            if (Device.RuntimePlatform == Device.Android)
            {
                var effect = new BorderEffect
                {
                    BorderRadius = (float)radius.TopLeft,
                    BorderWidth = strokeWidth,
                    BorderColor = GetStroke(control),
                };
                EffectLayout.SetCustomEffect(control, effect);
            }
            else
            {
                control.Clip = gg;
            }

            // The outline follows the same figure but uses arcs at rounded corners instead of
            // diagonal cuts; it is left open, and the final arc ends at the start point.
            if (strokeWidth > 0)
            {
                var strokeRect = new Rect(0, 0, width, height);
                var strokePathFigure = new PathFigure
                {
                    StartPoint = new Point(strokeRect.Location.X + radius.TopLeft, strokeRect.Location.Y),
                    Segments = GetSegments(radius, strokeRect, useTriangle, true),
                };

                var strokePath = new Path
                {
                    AutomationId = "path_stroke",
                    InputTransparent = true,
                    StrokeThickness = strokeWidth,
                    Stroke = new SolidColorBrush(GetStroke(control)),
                    Data = new PathGeometry(new PathFigureCollection
                    {
                        strokePathFigure,
                    }),
                };
                // Layouts get the outline as a child; the earlier outline, found by its
                // AutomationId, is removed first so a redraw replaces it rather than adding
                // another.
                if (control is Layout<View> layoutParent)
                {
                    var pathStroke = layoutParent.Children.FirstOrDefault(x => x.AutomationId == "path_stroke");
                    if (pathStroke != null)
                        layoutParent.Children.Remove(pathStroke);

                    //clip view should ~ same parent size
                    strokePath.Margin = new Thickness(-layoutParent.Padding.Left, -layoutParent.Padding.Top, -layoutParent.Padding.Right, -layoutParent.Padding.Bottom);
                    // Negative margins equal to the padding stretch the Path over the layout's
                    // full area, and RaiseChild puts it above the content; InputTransparent lets
                    // touches reach the views beneath it.
                    layoutParent.Children.Add(strokePath);
                    layoutParent.RaiseChild(strokePath);
                }
                else
                {
                    // Non-layout views cannot hold a child Path, so on iOS the outline comes from
                    // a BorderEffect; Android already got its effect above, and other platforms
                    // get no outline here.
                    if (Device.RuntimePlatform == Device.iOS)
                    {
                        var effect = new BorderEffect
                        {
                            BorderRadius = (float)radius.TopLeft,
                            BorderWidth = strokeWidth,
                            BorderColor = GetStroke(control),
                        };
                        EffectLayout.SetCustomEffect(control, effect);
                    }
                }


            }
            else if (control is Layout<View> layoutNoStroke)
            {
                // With no positive stroke, an outline left by an earlier draw is removed.
                var oldStroke = layoutNoStroke.Children.FirstOrDefault(x => x.AutomationId == "path_stroke");
                if (oldStroke != null)
                    layoutNoStroke.Children.Remove(oldStroke);
            }
        }

        /// <summary>
        /// Builds segments clockwise from the top edge: optional notch, then the top, right, bottom
        /// and left edges. Without isStroke each rounded corner is a straight diagonal that the
        /// clip's circles fill; with isStroke an ArcSegment draws the round, and the following
        /// LineSegment to the same point adds nothing.
        /// </summary>
        static PathSegmentCollection GetSegments(CornerRadius cornerRadius, Rect rect, bool useTriangle, bool isStroke = false)
        {
            var pathCollections = new PathSegmentCollection();
            // The notch spans 40 units centred on the top edge. For width 200 it goes (80,0), down
            // to (97.5,17.5), curves via control point (100,20) to (102.5,17.5), then back up to
            // (120,0). Its points ignore rect.Location, which is (0,0) for both callers.
            if (useTriangle)
            {
                // Flèche
                pathCollections.Add(new LineSegment { Point = new Point(rect.Width * 0.5 - 20, 0) });
                pathCollections.Add(new LineSegment { Point = new Point(rect.Width * 0.5 - 2.5, 17.5) });
                pathCollections.Add(new QuadraticBezierSegment
                {
                    Point1 = new Point(rect.Width * 0.5, 20),
                    Point2 = new Point(rect.Width * 0.5 + 2.5, 17.5)
                });
                pathCollections.Add(new LineSegment { Point = new Point(rect.Width * 0.5 + 20, 0) });
            }
            pathCollections.Add(new LineSegment { Point = new Point(rect.Location.X + rect.Width - cornerRadius.TopRight, rect.Location.Y) });
            if (isStroke && cornerRadius.TopRight > 0)
                pathCollections.Add(new ArcSegment(new Point(rect.Width, cornerRadius.TopRight), new Size(cornerRadius.TopRight, cornerRadius.TopRight), 0, SweepDirection.Clockwise, false));
            pathCollections.Add(new LineSegment { Point = new Point(rect.Location.X + rect.Width, rect.Location.Y + cornerRadius.TopRight) });
            pathCollections.Add(new LineSegment { Point = new Point(rect.Location.X + rect.Width, rect.Location.Y + rect.Height - cornerRadius.BottomRight) });
            if (isStroke && cornerRadius.BottomRight > 0)
                pathCollections.Add(new ArcSegment(new Point(rect.Width - cornerRadius.BottomRight, rect.Height), new Size(cornerRadius.BottomRight, cornerRadius.BottomRight), 0, SweepDirection.Clockwise, false));
            pathCollections.Add(new LineSegment { Point = new Point(rect.Location.X + rect.Width - cornerRadius.BottomRight, rect.Location.Y + rect.Height) });
            pathCollections.Add(new LineSegment { Point = new Point(rect.Location.X + cornerRadius.BottomLeft, rect.Location.Y + rect.Height) });
            if (isStroke && cornerRadius.BottomLeft > 0)
                pathCollections.Add(new ArcSegment(new Point(rect.Location.X, rect.Height - cornerRadius.BottomLeft), new Size(cornerRadius.BottomLeft, cornerRadius.BottomLeft), 0, SweepDirection.Clockwise, false));
            pathCollections.Add(new LineSegment { Point = new Point(rect.Location.X, rect.Location.Y + rect.Height - cornerRadius.BottomLeft) });
            pathCollections.Add(new LineSegment { Point = new Point(rect.Location.X, rect.Location.Y + cornerRadius.TopLeft) });
            if (isStroke && cornerRadius.TopLeft > 0)
                pathCollections.Add(new ArcSegment(new Point(rect.Location.X + cornerRadius.TopLeft, rect.Location.Y), new Size(cornerRadius.TopLeft, cornerRadius.TopLeft), 0, SweepDirection.Clockwise, false));

            return pathCollections;
        }
    }
}
