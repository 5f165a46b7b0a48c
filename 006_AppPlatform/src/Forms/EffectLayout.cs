/*
 * Attached CustomEffect property that puts an effect on a view when set: a new effect replaces the
 * first existing effect of the same runtime type, and null clears the view's effects. ClipLayout
 * uses it to apply its BorderEffect.
 */
using System.Linq;
using Xamarin.Forms;

namespace App.Platform.Forms
{
    /// <summary>
    /// Set Effect
    /// </summary>
    public class EffectLayout
    {
        public static readonly BindableProperty CustomEffectProperty =
            BindableProperty.CreateAttached(
                "CustomEffect",
                typeof(Effect),
                typeof(AppLayout),
                null,
                BindingMode.TwoWay,
                propertyChanged: CustomEffectPropertyChanged);
        public static Effect GetCustomEffect(BindableObject view) => (Effect)view.GetValue(CustomEffectProperty);

        public static void SetCustomEffect(BindableObject view, object value) => view.SetValue(CustomEffectProperty, value);

        static void CustomEffectPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = bindable as View;

            if (control is null)
                return;

            UpdateEffect(control);
        }

        private static void UpdateEffect(View control)
        {
            var newEffect = GetCustomEffect(control);

            // Null clears every effect on the view, including effects not added through this
            // property.
            if (newEffect is null)
            {
                // Remove old effects, if there are any.
                control.Effects.Clear();
                return;
            }

            // Matching is by exact runtime type, so an instance of a subclass does not replace its
            // base type and both remain.
            var oldEffect = control.Effects.FirstOrDefault(x => x.GetType() == newEffect.GetType());

            if (oldEffect is not null)
                control.Effects.Remove(oldEffect);

            control.Effects.Add(newEffect);
        }
    }
}
