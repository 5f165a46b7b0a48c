/*
 * A horizontal row of stopwatch controls. A large start button is shown at first, and four smaller
 * start, reset, stop and split buttons stay hidden until SetState picks which are visible for the
 * session state. Each button's command plays a click sound and then runs the matching Action
 * property. If that property is null, the click does nothing and makes no sound. The owner assigns
 * the actions and calls SetState when the state changes.
 */
using System;
using App.Platform.Ioc;
using App.Platform.Localization;
using App.Platform.Media.Audio;
using static App.Platform.Utils.Session;
using Xamarin.Forms;

namespace App.Platform.Forms.Pages.Stopwatch
{
    public class LapButtons : StackLayout
    {
        public Button HugeStartButton { get; set; }

        public Button StartButton { get; set; }

        public Button ResetButton { get; set; }

        public Button StopButton { get; set; }

        public Button SplitButton { get; set; }

        public Action StartAction { get; set; }

        public Action StopAction { get; set; }

        public Action ResetAction { get; set; }

        public Action SplitAction { get; set; }
        
        public LapButtons()
        {
            Orientation = StackOrientation.Horizontal;

            var localization = Resolver.Resolve<ILocalization>();
            
            // This is the only button visible at first. Each state that SetState handles hides it,
            // and nothing here shows it again.
            HugeStartButton = new Button
            {
                StyleClass = new[] { "ButtonDLLVioletButton", "LapsHugeStartButton" },
                Text = localization.StopwatchPage.Start,
                Command = new Command(OnStartClick),
                IsVisible = true
            };
            StartButton = new Button
            {
                StyleClass = new[] {"ButtonDLLGrayButton", "LapButtonsButton" },
                Text = localization.StopwatchPage.Start,
                Command = new Command(OnStartClick),
                IsVisible = false
            };
            ResetButton = new Button
            {
                StyleClass = new[] { "ButtonDLLGrayButton", "LapButtonsButton" },
                Text = localization.StopwatchPage.Reset,
                Command = new Command(OnResetClick),
                IsVisible = false
            };
            StopButton = new Button
            {
                StyleClass = new[] { "ButtonDLLGrayButton", "LapButtonsButton" },
                Text = localization.StopwatchPage.Stop,
                Command = new Command(OnStopClick),
                IsVisible = false
            };

            SplitButton = new Button
            {
                StyleClass = new[] { "ButtonDLLGrayButton", "LapButtonsButton" },
                Text = localization.StopwatchPage.Split,
                Command = new Command(OnSplitClick),
                IsVisible = false
            };


            Children.Add(HugeStartButton);
            Children.Add(StartButton);
            Children.Add(ResetButton);
            Children.Add(StopButton);
            Children.Add(SplitButton);
        }

        public void SetState(StopwatchSessionState state, bool splitEnabled)
        {
            // Enabling does not depend on visibility. Running with splitEnabled false shows a
            // split button that cannot be pressed.
            SplitButton.IsEnabled = splitEnabled;

            switch (state)
            {
                // Stopped and Paused show the same pair, start and reset.
                case StopwatchSessionState.Stopped:
                    HugeStartButton.IsVisible = false;
                    StartButton.IsVisible = true;
                    ResetButton.IsVisible = true;
                    SplitButton.IsVisible = false;
                    StopButton.IsVisible = false;
                    break;

                case StopwatchSessionState.Paused:
                    HugeStartButton.IsVisible = false;
                    StartButton.IsVisible = true;
                    ResetButton.IsVisible = true;
                    SplitButton.IsVisible = false;
                    StopButton.IsVisible = false;
                    break;

                // While running, only stop and split are offered. Any state not listed leaves
                // visibility unchanged.
                case StopwatchSessionState.Running:
                    HugeStartButton.IsVisible = false;
                    StartButton.IsVisible = false;
                    ResetButton.IsVisible = false;
                    SplitButton.IsVisible = true;
                    StopButton.IsVisible = true;
                    break;
            }
        }

        private void OnStartClick()
        {
            if (StartAction != null)
            {
                // The sound task is not awaited, so the action runs without waiting for playback.
                Resolver.Resolve<ISoundPlayer>().PlayResourceAsync($"Sounds.ButtonClick.wav");
                StartAction();
            }
        }

        private void OnSplitClick()
        {
           

            if (SplitAction != null)
            {
                Resolver.Resolve<ISoundPlayer>().PlayResourceAsync($"Sounds.ButtonClick.wav");
                SplitAction();
            }
        }

        private void OnStopClick()
        {
            if (StopAction != null)
            {
                Resolver.Resolve<ISoundPlayer>().PlayResourceAsync($"Sounds.ButtonClick.wav");
                StopAction();
            }
        }

        private void OnResetClick()
        {
            if (ResetAction != null)
            {
                Resolver.Resolve<ISoundPlayer>().PlayResourceAsync($"Sounds.ButtonClick.wav");
                ResetAction();
            }
        }
    }
}
