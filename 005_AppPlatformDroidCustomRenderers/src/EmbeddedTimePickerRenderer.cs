/*
 * Renders EmbeddedTimePicker as an inline Android TimePicker in 24-hour mode and keeps the two in
 * sync in both directions. Changes to the Forms Time property are pushed into the picker by
 * UpdateTime. Picker changes come back through OnTimeChanged, which writes a new TimeSpan with
 * zero seconds into Element.Time.
 */
using System.ComponentModel;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using App.Platform.Forms.Controls;
using Java.Interop;
using Xamarin.Forms.Platform.Android;

namespace App.Platform.Droid.CustomRenderers
{
    public class EmbeddedTimePickerRenderer : ViewRenderer<EmbeddedTimePicker, TimePicker>, TimePicker.IOnTimeChangedListener
    {
        public EmbeddedTimePickerRenderer(Context context) : base(context) {}

        protected override void OnElementChanged(ElementChangedEventArgs<EmbeddedTimePicker> e)
        {
            base.OnElementChanged(e);

            if (Control == null)
            {
                SetNativeControl(new TimePicker(Context));
            }

            if (e.NewElement != null)
            {
                Control.SetIs24HourView(Java.Lang.Boolean.True);
                Control.SetOnTimeChangedListener(this);
                // The platform's view id is looked up by name and searched for under this
                // renderer; when the platform has no such view, themeToggle is null and nothing is
                // hidden.
                var themeToggleId = Resources.GetIdentifier("toggle_mode", "id", "android");
                var themeToggle = FindViewById(themeToggleId);
                if (themeToggle != null)
                {
                    themeToggle.Visibility = ViewStates.Gone;
                }
                // Pushes the element's initial time into the new picker.
                UpdateTime();
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged (sender, e);

            if (e.PropertyName == EmbeddedTimePicker.TimeProperty.PropertyName)
            {
                UpdateTime();
            }
        }

        public void OnTimeChanged(TimePicker view, int hourOfDay, int minute)
        {
            if (Element == null || Control == null)
            {
                return;
            }

            // Seconds are dropped, so picking 14:05 stores 14:05:00. The resulting TimeProperty
            // change calls UpdateTime, which writes the same hour and minute back.
            Element.Time = new System.TimeSpan(hourOfDay, minute, 0);
        }

        private void UpdateTime()
        {
            if (Element == null || Control == null)
            {
                return;
            }
#pragma warning disable CS0618 // Type or member is obsolete
            // Only the Hours and Minutes components are used, so a span of 1 day 2:30 shows as
            // 02:30.
            var time = Element.Time;
            Control.Hour = time.Hours;
            Control.Minute = time.Minutes;
#pragma warning restore CS0618 // Type or member is obsolete
        }
    }
}
