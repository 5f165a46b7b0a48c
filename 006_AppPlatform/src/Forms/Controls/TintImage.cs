/*
 * Image with a bindable TintColor that defaults to Color.Default. The class only stores the
 * colour, and TabItemButton sets it to show selection.
 */
using Xamarin.Forms;

namespace App.Platform.Forms.Controls
{
    public class TintImage : Image
    {
        public static readonly BindableProperty TintColorProperty = BindableProperty.Create(nameof(TintColor), typeof(Color), typeof(TintImage), Color.Default, BindingMode.OneWay);

        public Color TintColor
        {
            get => (Color)GetValue(TintColorProperty);
            set => SetValue(TintColorProperty, value);
        }
    }
}
