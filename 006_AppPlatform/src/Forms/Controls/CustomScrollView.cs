using Xamarin.Forms;

namespace App.Platform.Forms.Controls
{
    /// <summary>
    /// Scroll view whose scrolling can be switched off, e.g. while a child is dragged.
    /// </summary>
    public class CustomScrollView : ScrollView
    {
        public static readonly BindableProperty ScrollableProperty = BindableProperty.Create(nameof(Scrollable), typeof(bool), typeof(CustomScrollView), true);

        public bool Scrollable
        {
            get => (bool)GetValue(ScrollableProperty);
            set => SetValue(ScrollableProperty, value);
        }
    }
}
