/*
 * Shows a title, a formatted time and an optional icon, and opens a hidden platform TimePicker
 * when the row is tapped. A tap seeds the picker from Time, and closing the picker writes the
 * chosen hours and minutes back to Time. Time's change handler then refreshes the value label and
 * raises TimeChanged. Time binds two-way by default, so a picked value flows back to the binding
 * source.
 */
using System;
using Xamarin.Forms;
using App.Platform.Ioc;
using App.Platform.Localization;
using App.Platform.Forms.Helpers;

namespace App.Platform.Forms.CollectionItems
{
    public class TimePickerView : ContentView
    {
        public static readonly BindableProperty TimeProperty = BindableProperty.Create(propertyName: "Time", returnType: typeof(TimeSpan?), declaringType: typeof(TimePickerView), defaultValue: default(TimeSpan?), defaultBindingMode: BindingMode.TwoWay,
           propertyChanged: (bindable, oldValue, newValue) =>
           {
               var view = (TimePickerView)bindable;
               var time = (TimeSpan?)newValue;
               view.Time = time;

               if (time != null)
               {
                   // With the default format, 9 h 5 min shows as 09:05; whole days are not shown,
                   // so 1 day 2 h 30 min shows as 02:30.
                   view.ValueLabel.Text = ((TimeSpan)time).ToString(view.TimeFormat, Resolver.Resolve<ILocalization>().Culture);
                   // Values that arrive through the binding raise TimeChanged too, not only user
                   // picks; a null Time leaves the label's last text in place.
                   view.TimeChanged?.Invoke((TimeSpan)time);
               }
           });

        public Action<TimeSpan> TimeChanged;

        private bool _isReadonly;
        public TimeSpan? Time 
        {
            get => (TimeSpan?)GetValue(TimeProperty);
            set => SetValue(TimeProperty, value);
        }
        public Label TitleLabel { get; set; }
        public Label ValueLabel { get; set; }
        protected Image OptionalImage { get; set; }
        public string Label
        {
            get => TitleLabel.Text;
            set => TitleLabel.Text = value;
        }
        public bool IsReadonly
        {
            get => _isReadonly;
            set
            {
                _isReadonly = value;
                // The icon is visible only while the view is editable.
                OptionalImage.IsVisible = !value;
            }
        }
        /// <summary>
        /// Read only when Time changes, so a new format shows up only after the next time value.
        /// </summary>
        public string TimeFormat { get; set; } = @"hh\:mm";

		readonly TimePicker _timePicker;
		public TimePickerView()
		{
			_timePicker = new TimePicker
			{
				IsVisible = false
			};
            TitleLabel = new Label();
            NavigableElementHelper.SetStyleClass(TitleLabel, "TimePickerCellStackLayoutLabelTitle");
            ValueLabel = new Label();
            NavigableElementHelper.SetStyleClass(ValueLabel, "TimePickerCellStackLayoutLabel");
            OptionalImage = new Image();
            NavigableElementHelper.SetStyleClass(OptionalImage, "TimePickerCellStackLayoutImage");
            var grid = new Grid();
            NavigableElementHelper.SetStyleClass(grid, "TimePickerLayout");

            grid.Children.Add(_timePicker);
            grid.Children.Add(TitleLabel, 0, 0);
            grid.Children.Add(ValueLabel, 1, 0);
            grid.Children.Add(OptionalImage, 2, 0);

            var tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += (sender, e) =>
            {
                if (!_isReadonly)
                {
                    if (Time != null)
                    {
                        // Seconds are dropped so the picker starts from the shown hours and
                        // minutes.
                        _timePicker.Time = new TimeSpan(((TimeSpan)Time).Hours, ((TimeSpan)Time).Minutes, 0);
                    }
                    _timePicker.Focus();
                }
            };
            _timePicker.Unfocused += (sender, e) =>
            {
                // Runs whenever the picker closes, so Time is written even if the user kept the
                // same value.
                Time = new TimeSpan(_timePicker.Time.Hours, _timePicker.Time.Minutes, 0);
            };

            grid.GestureRecognizers.Add(tapGestureRecognizer);

            Content = grid;
		}
	}
}
