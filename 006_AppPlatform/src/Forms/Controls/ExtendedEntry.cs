/*
 * Adds two bindable settings to Entry: whether a border is drawn, which defaults to true, and
 * which return key iOS shows, which defaults to Default.
 */
using Xamarin.Forms;

namespace App.Platform.Forms.Controls
{
    /// <summary>
    /// Entry with an optional border and the iOS return key to show.
    /// </summary>
    public class ExtendedEntry : Entry
    {
        /// <summary>
        /// These are the only four return-key choices; this class just stores the one chosen.
        /// </summary>
        public enum IOSReturnKeyEnum
        {
            Default,
            Go,
            Join,
            Next
        }

        public static readonly BindableProperty HasBorderProperty = BindableProperty.Create(nameof(HasBorder), typeof(bool), typeof(ExtendedEntry), true);

        public static readonly BindableProperty IOSReturnKeyProperty = BindableProperty.Create(nameof(IOSReturnKey), typeof(IOSReturnKeyEnum), typeof(ExtendedEntry), IOSReturnKeyEnum.Default);

        public bool HasBorder
        {
            get => (bool)GetValue(HasBorderProperty);
            set => SetValue(HasBorderProperty, value);
        }

        public IOSReturnKeyEnum IOSReturnKey
        {
            get => (IOSReturnKeyEnum)GetValue(IOSReturnKeyProperty);
            set => SetValue(IOSReturnKeyProperty, value);
        }
    }
}
