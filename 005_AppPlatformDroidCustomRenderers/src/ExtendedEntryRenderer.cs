/*
 * Extends the standard Entry renderer for ExtendedEntry with a rounded background that can have a
 * border, plus padding, horizontal text alignment and cursor colour. Initial setup in
 * OnElementChanged and later property changes both go through the same SetPadding, SetBorder,
 * ApplyTextAlignment and SetCursorColor helpers. The background colour is kept in fillColor and
 * painted into a GradientDrawable, while the Forms BackgroundColor itself is reset to transparent.
 * The clearingBackground flag stops that reset from overwriting the stored colour.
 */
using System.ComponentModel;
using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using App.Platform.Forms.Controls;
using Java.Interop;
using Xamarin.Forms.Platform.Android;
using Color = Xamarin.Forms.Color;

namespace App.Platform.Droid.CustomRenderers
{
    public class ExtendedEntryRenderer : EntryRenderer
    {
        public ExtendedEntryRenderer(Context context) : base(context) { }

        /// <summary>
        /// The colour painted inside the rounded shape. It keeps the element's real background,
        /// because SetBorder sets BackgroundColor itself to transparent.
        /// </summary>
        Color fillColor = Color.Transparent;
        /// <summary>
        /// True only while SetBorder writes Transparent into BackgroundColor, so the property
        /// change this raises is not taken as a new fill colour.
        /// </summary>
        bool clearingBackground;

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Entry> e)
        {
            base.OnElementChanged(e);

            if (e.NewElement == null)
            {
                return;
            }

            if (Control != null)
            {
                Control.Gravity = GravityFlags.CenterVertical;
                // Captured before SetBorder clears the element's background.
                fillColor = e.NewElement.BackgroundColor;
                SetPadding();
                SetBorder();
                ApplyTextAlignment();
                SetCursorColor();
            }
        }

        protected void ApplyTextAlignment()
        {
            if (Element is ExtendedEntry e)
            {
                // Maps Forms alignment to Android: End to TextEnd, Center to Center, and anything
                // else (Start) to TextStart.
                var nativeTextAlign = e.XAlign == Xamarin.Forms.TextAlignment.End ? TextAlignment.TextEnd
                    : e.XAlign == Xamarin.Forms.TextAlignment.Center ? TextAlignment.Center : TextAlignment.TextStart;
                Control.TextAlignment = nativeTextAlign;
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (e.PropertyName == ExtendedEntry.XAlignProperty.PropertyName)
            {
                ApplyTextAlignment();
            }

            // Skipped while SetBorder clears the background; otherwise fillColor would become
            // Transparent and the shape would lose its fill.
            if (e.PropertyName == ExtendedEntry.BackgroundColorProperty.PropertyName && !clearingBackground)
            {
                fillColor = Element.BackgroundColor;
            }

            // A background change also rebuilds the shape, so the new fillColor is painted.
            if (e.PropertyName == ExtendedEntry.CornerRadiusProperty.PropertyName
                || e.PropertyName == ExtendedEntry.HasBorderProperty.PropertyName
                || e.PropertyName == ExtendedEntry.BorderColorProperty.PropertyName
                || e.PropertyName == ExtendedEntry.BackgroundColorProperty.PropertyName)
            {
                SetBorder();
            }

            if (e.PropertyName == ExtendedEntry.PaddingProperty.PropertyName)
            {
                SetPadding();
            }

            if (e.PropertyName == ExtendedEntry.CursorColorProperty.PropertyName)
            {
                SetCursorColor();
            }
        }

        void SetBorder()
        {
            if (Element is ExtendedEntry xFrame)
            {
                // Density converts dp to pixels: at density 2.0 a CornerRadius of 8 gives a 16 px
                // radius.
                var density = Context.Resources.DisplayMetrics.Density;
                GradientDrawable shape = new GradientDrawable();

                if (xFrame.HasBorder)
                {
                    // The stroke is one dp wide, truncated to whole pixels, so density 2.625 gives
                    // 2 px.
                    shape.SetStroke((int)density, xFrame.BorderColor.GetValueOrDefault().ToAndroid());
                }

                shape.SetColor(fillColor.ToAndroid());
                shape.SetCornerRadius(xFrame.CornerRadius * density);

                // Clearing the Forms background keeps the renderer from painting a square fill
                // over the rounded shape. This raises a property change that calls SetBorder
                // again, and on that pass the shape keeps the stored fill colour.
                clearingBackground = true;
                xFrame.BackgroundColor = Color.Transparent;
                clearingBackground = false;
                // The shape replaces the native EditText background drawable, together with its
                // default underline.
                Control.Background = shape;
            }
        }

        void SetPadding()
        {
            if (Control == null || Element == null)
            {
                return;
            }
            var element = (ExtendedEntry)Element;
            var density = Context.Resources.DisplayMetrics.Density;
                // Each dp value is scaled and then truncated: Left 10 at density 2.75 becomes 27
                // px.
                int padLeft = (int)(element.Padding.Left * density),
                    padTop = (int)(element.Padding.Top * density),
                    padRight = (int)(element.Padding.Right * density),
                    padBottom = (int)(element.Padding.Bottom * density);

            Control.SetPadding(padLeft, padTop, padRight, padBottom);
        }

        void SetBackground()
        {
            Control?.SetBackgroundColor(Element.BackgroundColor.ToAndroid());
        }

        void SetCursorColor()
        {
            if (Element is ExtendedEntry xFrame)
            {
                // A default CursorColor leaves the platform cursor untouched.
                if (!xFrame.CursorColor.IsDefault)
                {
                    var cursorColor = xFrame.CursorColor.ToAndroid();
                    try
                    {
                        var density = Context.Resources.DisplayMetrics.Density;
                        var cursorDrawable = (GradientDrawable)Context.Resources.GetDrawable(Resource.Drawable.cursor, Context.Theme);
                        // Mutate gives this drawable its own state, so the colour and size set
                        // next don't change other drawables loaded from the same resource.
                        cursorDrawable.Mutate();
                        cursorDrawable.SetColor(cursorColor);
                        // The cursor is 2 dp wide and as tall as the text size in pixels.
                        cursorDrawable.SetSize((int)(2f * density), (int)Control.TextSize);

                        // From Android 10 (API 29) the cursor and selection handles can be set
                        // directly, so no reflection is needed.
                        if (Build.VERSION.SdkInt >= BuildVersionCodes.Q)
                        {
                            Control.TextCursorDrawable = cursorDrawable;
                            Control.TextSelectHandleLeft?.SetTint(cursorColor);
                            Control.TextSelectHandleRight?.SetTint(cursorColor);
                            Control.TextSelectHandle?.SetTint(cursorColor);
                            return;
                        }

                        // Below API 29 the cursor lives in TextView's private Editor object,
                        // reached by reflection through its mEditor field.
                        var editorField = Java.Lang.Class.FromType(typeof(TextView)).GetDeclaredField("mEditor");
                        editorField.Accessible = true;
                        var editor = editorField.Get(Control);
                        var editorClass = editor.Class;

                        // Nothing is written on Android 9. On older versions mCursorDrawable holds
                        // an array of two drawables, and both slots get the same one.
                        if (Build.VERSION.SdkInt != BuildVersionCodes.P)
                        {
                            Java.Lang.Object[] drawables = new GradientDrawable[] { cursorDrawable, cursorDrawable };
                            var cursorField = editorClass.GetDeclaredField("mCursorDrawable");
                            cursorField.Accessible = true;
                            cursorField.Set(editor, drawables);
                        }
                    }
                    catch (Java.Lang.ReflectiveOperationException)
                    {
                    }
                    catch (Java.Lang.Exception)
                    {
                    }
                }
            }
        }
    }
}
