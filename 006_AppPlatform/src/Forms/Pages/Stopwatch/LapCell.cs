/*
 * Fills a number label and a right-aligned time label whenever the cell is bound to a
 * StopwatchSession.Lap.
 */
using App.Platform.Utils;
using Xamarin.Forms;

namespace App.Platform.Forms.Pages.Stopwatch
{
    /// <summary>
    /// Row of the lap list: lap number and lap time, timed like LapTimerField.
    /// </summary>
    public class LapCell : Xamarin.Forms.ViewCell
    {
        private readonly Label _numberLabel = new Label { StyleClass = new[] { "LapCellNumberLabel" } };
        private readonly Label _timeLabel = new Label { StyleClass = new[] { "LapCellTimeLabel" }, HorizontalOptions = LayoutOptions.EndAndExpand };

        public LapCell()
        {
            View = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { _numberLabel, _timeLabel }
            };
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // Any other binding context leaves the labels as they were.
            if (BindingContext is StopwatchSession.Lap lap)
            {
                _numberLabel.Text = $"{lap.Number}";
                // Shows minutes, seconds and hundredths, two digits each: 1 min 5.437 s gives
                // 01:05:43, and hours are dropped.
                _timeLabel.Text = $"{lap.Time.Minutes:D2}:{lap.Time.Seconds:D2}:{lap.Time.Milliseconds / 10:D2}";
            }
        }
    }
}
