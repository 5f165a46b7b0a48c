/*
 * Adds a bindable border colour and border width to Image; the colour defaults to Color.Default
 * and the width to 0.
 */
using Xamarin.Forms;

namespace App.Platform.Forms.Controls
{
    /// <summary>
    /// Image drawn as a circle, with an optional border.
    /// </summary>
    public class CircleImage : Image
    {
        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(CircleImage), Color.Default);

        /// <summary>
        /// The default is written 0d so it is a double; an int default would fail the property's
        /// type check when it is created.
        /// </summary>
        public static readonly BindableProperty BorderWidthProperty = BindableProperty.Create(nameof(BorderWidth), typeof(double), typeof(CircleImage), 0d);

        public Color BorderColor
        {
            get => (Color)GetValue(BorderColorProperty);
            set => SetValue(BorderColorProperty, value);
        }

        public double BorderWidth
        {
            get => (double)GetValue(BorderWidthProperty);
            set => SetValue(BorderWidthProperty, value);
        }
    }
}
