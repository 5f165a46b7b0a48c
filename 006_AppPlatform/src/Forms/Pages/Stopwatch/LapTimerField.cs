/*
 * Header panel of the stopwatch page, with a fixed height. A relative layout overlays the total
 * time, the lap time, a countdown number and a settings button. UpdateTime takes a session and
 * hides the time labels and settings button while a countdown is running. It also picks a style
 * class for the prepare or running phase and writes both times as minutes:seconds:hundredths.
 */
using App.Platform.Utils;
using Xamarin.Forms;

namespace App.Platform.Forms.Pages.Stopwatch
{
    public class LapTimerField : StackLayout
    {
        public Label TimeLabel { get; set; } = new Label
        {
            StyleClass = new[] { "LapTimerFieldTimeLabel" },
            Text = "00:00:00"
        };

        public Label LapTimeLabel { get; set; } = new Label
        {
            StyleClass = new[] { "LapTimerFieldLapTimeLabel" },
            Text = "00:00:00"
        };

        /// <summary>
        /// Stays hidden until UpdateTime sees a positive prepare time.
        /// </summary>
        public Label PrepareLabel { get; set; } = new Label
        {
            StyleClass = new[] {"LapTimerFieldPrepareLabel"},
            Text = "5",
            IsVisible = false
        };

        public Button SettingsButton { get; set; } = new Button
        {
            StyleClass = new[] {"LapTimerFieldSettingsButton"}
        };

        protected RelativeLayout RelativeLayout { get; set; }

        public LapTimerField()
        {
            RelativeLayout = new RelativeLayout();

            // TimeLabel and LapTimeLabel both sit at x = 20, at y = 30 and y = 10, so the lap time
            // appears above the total time.
            RelativeLayout.Children.Add(TimeLabel,
                Constraint.RelativeToParent(parent => 20),
                Constraint.RelativeToParent(parent => 30));

            // Centered by subtracting the label's size from the parent's and halving. For example,
            // a parent 300 wide and a label 20 wide give x = 140.
            RelativeLayout.Children.Add(PrepareLabel,
                Constraint.RelativeToParent(parent => (parent.Width - PrepareLabel.Width) / 2),
                Constraint.RelativeToParent(parent => (parent.Height - PrepareLabel.Height) / 2));

            RelativeLayout.Children.Add(LapTimeLabel,
                Constraint.RelativeToParent(parent => 20),
                Constraint.RelativeToParent(parent => 10));

            // Placed at the top, 50 units in from the right edge.
            RelativeLayout.Children.Add(SettingsButton,
                Constraint.RelativeToParent(parent => parent.Width - 50),
                Constraint.RelativeToParent(parent => 0));

            HeightRequest = 109;

            Children.Add(RelativeLayout);
        }

        /// <summary>
        /// Takes object and ignores anything that is not a StopwatchSession.
        /// </summary>
        public void UpdateTime(object model)
        {
            if (model is StopwatchSession session)
            {
                var prepareTime = session.PrepareTime;
                // Any positive prepare time counts as countdown mode; zero or negative shows the
                // normal time display.
                bool inPrepareMode = prepareTime > 0;

                SettingsButton.IsVisible = !inPrepareMode;


                LapTimeLabel.IsVisible = !inPrepareMode;
                TimeLabel.IsVisible = !inPrepareMode;
                PrepareLabel.IsVisible = inPrepareMode;

                // The style changes only in these two cases. When prepare has finished and the
                // state is not Running, the previous style class stays.
                if (!session.PrepareStateFinished)
                {
                    StyleClass = new[]
                    {
                        "LapTimerFieldPrepare"
                    };
                }
                else if (session.State == Session.StopwatchSessionState.Running)
                {
                    StyleClass = new[]
                    {
                        "LapTimerFieldRunning"
                    };
                }

                // Returns early, so the time labels keep their old text during the countdown.
                if (inPrepareMode)
                {
                    PrepareLabel.Text = $"{prepareTime}";
                    return;
                }

                var totalTime = session.TotalTime;

                // Hours are dropped and milliseconds are divided by 10 to get hundredths. For
                // example, 1 h 2 min 3.456 s shows as 02:03:45.
                var formattedTotalTime = $"{totalTime.Minutes:D2}"
                                         + $":{totalTime.Seconds:D2}"
                                         + $":{totalTime.Milliseconds / 10:D2}";
                TimeLabel.Text = formattedTotalTime;

                // The lap time uses the same format as the total time.
                var lapTime = session.LapTime;
                var formattedLapTime = $"{lapTime.Minutes:D2}"
                                       + $":{lapTime.Seconds:D2}"
                                       + $":{lapTime.Milliseconds / 10:D2}";

                LapTimeLabel.Text = formattedLapTime;
            }
        }
    }
}
