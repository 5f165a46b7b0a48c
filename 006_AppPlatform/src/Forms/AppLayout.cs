/*
 * Defines two attached properties, a tint colour defaulting to Color.Default and a background
 * image path defaulting to null. Each has the static Get and Set pair XAML uses to read and write
 * it on any bindable object.
 */
using Xamarin.Forms;

namespace App.Platform.Forms
{
    /// <summary>
    /// Attached properties the platform reads to draw a view: a background image and its tint.
    /// </summary>
    public static class AppLayout
    {
        public static readonly BindableProperty TintColorProperty =
            BindableProperty.CreateAttached("TintColor", typeof(Color), typeof(AppLayout), Color.Default);

        public static readonly BindableProperty BackgroundImageProperty =
            BindableProperty.CreateAttached("BackgroundImage", typeof(string), typeof(AppLayout), null);

        /// <summary>
        /// The cast assumes only Color values are stored under this property.
        /// </summary>
        public static Color GetTintColor(BindableObject view) => (Color)view.GetValue(TintColorProperty);

        public static void SetTintColor(BindableObject view, Color value) => view.SetValue(TintColorProperty, value);

        public static string GetBackgroundImage(BindableObject view) => (string)view.GetValue(BackgroundImageProperty);

        public static void SetBackgroundImage(BindableObject view, string value) => view.SetValue(BackgroundImageProperty, value);
    }
}
