/*
 * Extends TimePicker with three bindable settings: a minute step, a lower time bound and an upper
 * time bound. This class only stores them and does not check Time against them.
 */
using System;
using Xamarin.Forms;

namespace App.Platform.Forms.Controls
{
    /// <summary>
    /// Time picker shown inline, with a minute step and a time range.
    /// </summary>
    public class EmbeddedTimePicker : TimePicker
    {
        /// <summary>
        /// The step defaults to 1, so every minute can be picked.
        /// </summary>
        public static readonly BindableProperty MinuteIntervalProperty = BindableProperty.Create(nameof(MinuteInterval), typeof(int), typeof(EmbeddedTimePicker), 1);

        public static readonly BindableProperty MinimumTimeProperty = BindableProperty.Create(nameof(MinimumTime), typeof(TimeSpan), typeof(EmbeddedTimePicker), TimeSpan.Zero);

        /// <summary>
        /// The upper bound defaults to 23:59:59, the last second of a day, and the lower bound to
        /// TimeSpan.Zero, which is midnight.
        /// </summary>
        public static readonly BindableProperty MaximumTimeProperty = BindableProperty.Create(nameof(MaximumTime), typeof(TimeSpan), typeof(EmbeddedTimePicker), new TimeSpan(23, 59, 59));

        public int MinuteInterval
        {
            get => (int)GetValue(MinuteIntervalProperty);
            set => SetValue(MinuteIntervalProperty, value);
        }

        public TimeSpan MinimumTime
        {
            get => (TimeSpan)GetValue(MinimumTimeProperty);
            set => SetValue(MinimumTimeProperty, value);
        }

        public TimeSpan MaximumTime
        {
            get => (TimeSpan)GetValue(MaximumTimeProperty);
            set => SetValue(MaximumTimeProperty, value);
        }
    }
}
