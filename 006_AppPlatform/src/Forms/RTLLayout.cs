/*
 * Attached FlowDirection property that, when changed, mirrors images or sets the direction on
 * pages. Images get RotationY 180 for right-to-left and 0 otherwise. ContentPage, NavigationPage
 * and FlyoutPage take the value as their own FlowDirection, and other elements are ignored.
 */
using Xamarin.Forms;

namespace App.Platform.Forms
{
#pragma warning disable 618
    /// <summary>
    /// Flow direction layout.
    /// https://bugzilla.xamarin.com/show_bug.cgi?id=44713
    /// </summary>
    public class RTLLayout
    {
        /// <summary>
        /// Typed as object with a MatchParent default; the change handler casts the new value, so
        /// anything other than a FlowDirection value fails that cast.
        /// </summary>
        public static readonly BindableProperty FlowDirectionProperty =
            BindableProperty.CreateAttached(
                "FlowDirection",
                typeof(object),
                typeof(VisualElement),
                FlowDirection.MatchParent,
                BindingMode.TwoWay,
                propertyChanged: FlowDirectionPropertyChanged);

        public static object GetFlowDirection(BindableObject view) => view.GetValue(FlowDirectionProperty);

        public static void SetFlowDirection(BindableObject view, object value) => view.SetValue(FlowDirectionProperty, value);

        private static void FlowDirectionPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (!(bindable is VisualElement control))
                return;

            var direction = (FlowDirection)newValue;

            if (control is Image image)
            {
                // Mirrors the image by turning it 180 degrees around its vertical axis; both
                // MatchParent and LeftToRight reset it to 0.
                image.RotationY = direction == FlowDirection.RightToLeft ? 180 : 0;
            }
            else if (control is ContentPage page)
            {
                page.FlowDirection = direction;
            }
            else if (control is NavigationPage navPage)
            {
                navPage.FlowDirection = direction;
            }
            else if (control is FlyoutPage flyoutPage)
            {
                flyoutPage.FlowDirection = direction;
            }
        }
    }
#pragma warning restore 618
}
