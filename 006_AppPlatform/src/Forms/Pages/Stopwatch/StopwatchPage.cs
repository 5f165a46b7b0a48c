/*
 * Stopwatch screen that wires the lap buttons to a StopwatchSession and shows the session's
 * callbacks on the main thread. SetupControls creates the controls and button actions. SetupLayout
 * stacks them, then creates the session and attaches its three callbacks, so the actions reach
 * _session only after layout has run. Session changes update the timer field, play a sound near
 * the end of a countdown and refresh the lap list on splits; state changes update the buttons and
 * the lap list. Whether a countdown runs first comes from the preference saved by the settings
 * page.
 */
using System;
using System.Linq;
using App.Platform.Commands;
using App.Platform.Forms.Controls;
using App.Platform.Ioc;
using App.Platform.Localization;
using App.Platform.Media.Audio;
using App.Platform.Services.PreferenceService;
using App.Platform.Utils;
using Xamarin.Forms;

namespace App.Platform.Forms.Pages.Stopwatch
{
    [Provides(typeof(StopwatchPage))]
    public class StopwatchPage : BaseAsyncContentPageWithIntent<EmptyIntent>
    {
        /// <summary>
        /// Resolved on every access rather than cached.
        /// </summary>
        private ILocalization _localization => Resolver.Resolve<ILocalization>();

        /// <summary>
        /// Created in SetupLayout, not SetupControls; the button actions and Destroy dereference
        /// it.
        /// </summary>
        private StopwatchSession _session;

        public LapTimerField LapTimerField { get; set; }
        public LapButtons LapButtons { get; set; }
        public Label DescriptionLabel { get; set; }
        public Xamarin.Forms.ListView LapList { get; set; }

        protected override void SetupControls()
        {
            Title = _localization.StopwatchPage.Title;

            base.SetupControls();

            LapTimerField = new LapTimerField();

            DescriptionLabel = new Label
            {
                StyleClass = new[] {"DescriptionLabel"},
                Text = _localization.StopwatchPage.Description,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center
            };

            LapButtons = new LapButtons
            {
                VerticalOptions = LayoutOptions.End
            };

            // Swaps the intro description for the lap list and hides the large start button before
            // starting.
            LapButtons.StartAction = () =>
            {
                DescriptionLabel.IsVisible = false;
                LapList.IsVisible = true;
                LapButtons.HugeStartButton.IsVisible = false;


                // The countdown applies only from a reset session: with the preference on and
                // IsReseted true, Prepare runs; otherwise Start is called directly.
                var isCountdown =
                    Resolver.Resolve<IPreferencesService>()
                        .Get(AppPrefs.STOPWATCH_COUNTDOWN,
                            false);

                if (isCountdown && _session.IsReseted) _session.Prepare();
                else _session.Start();
            };

            // Restores the initial screen: the description and large start button are shown, and
            // the list plus the small start and reset buttons are hidden.
            LapButtons.ResetAction = () =>
            {
                DescriptionLabel.IsVisible = true;
                LapList.IsVisible = false;
                LapButtons.HugeStartButton.IsVisible = true;
                LapButtons.StartButton.IsVisible = false;
                LapButtons.ResetButton.IsVisible = false;
            
                _session.Reset();
            };

            LapButtons.StopAction = () => { _session.Stop(); };

            LapButtons.SplitAction = () => { _session.Split(); };

            // LapList is assigned after the lambdas above that use it, which is fine because they
            // read it only when invoked. It is declared as Xamarin.Forms.ListView but created from
            // the app's Controls.ListView, which is assignable to it.
            LapList = new Controls.ListView
            {
                IsVisible = false,
                SeparatorVisibility = SeparatorVisibility.None,                
                ItemTemplate = new DataTemplate(typeof (LapCell))
            };
        }

        protected override void SetupLayout()
        {
            base.SetupLayout();

            Content = new StackLayout
            {
                StyleClass = new []{ "PageLayout" },
                Children =
                {
                    LapTimerField,
                    DescriptionLabel, 
                    LapList,
                    LapButtons
                }
            };

            // The session is created here, after all controls exist, because its callbacks touch
            // LapTimerField, LapButtons and LapList.
            _session = new StopwatchSession();

            _session.ChangedWithSplit = SessionChanged;
            _session.StateChanged = SessionStatusChanged;
            _session.OnPrepareDone = SessionPrepareDone;

            LapTimerField.SettingsButton.Command = new AsyncCommand(() => NavigationService.NavigateToAsync<StopwatchSettingsPage>());
        }

        /// <summary>
        /// withSplit tells whether a split happened. BeginInvokeOnMainThread posts the work, so UI
        /// changes run on the main thread and the session's caller is not blocked.
        /// </summary>
        protected void SessionChanged(Session session, bool withSplit)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                // Same prepare/running style rule as LapTimerField, applied to the page, with
                // lists instead of arrays.
                if (!session.PrepareStateFinished)
                {
                    StyleClass = new System.Collections.Generic.List<string> { "PrepareState" };
                }
                else if (session.State == Session.StopwatchSessionState.Running)
                {
                    StyleClass = new System.Collections.Generic.List<string> { "RunningState" };
                }

                // (4 - p) * p is positive only when p is strictly between 0 and 4. For example, p
                // = 3 gives 3, while p = 4 or p = 0 gives 0, so the sound plays only late in a
                // running countdown. It reads _session, not the session argument.
                if (session.State == Session.StopwatchSessionState.Running
                    && (4 - _session.PrepareTime)*_session.PrepareTime > 0)
                {
                    Resolver.Resolve<ISoundPlayer>().PlayResourceAsync("Sounds.Seconds.mp3");
                }

                LapTimerField.UpdateTime(_session);

                // The list is rebuilt only on splits: a snapshot array is assigned, then the view
                // scrolls to the newest lap if there is one.
                if (withSplit)
                {
                    LapList.ItemsSource = _session.Laps.ToArray();
                    if (_session.Laps.Count > 0)
                    {
                        LapList.ScrollTo(_session.Laps.Last(), ScrollToPosition.End, true);
                    }
                }
            });
        }

        /// <summary>
        /// The as cast expects a StopwatchSession; any other Session type gives null, which the
        /// next call dereferences.
        /// </summary>
        protected void SessionStatusChanged(Session session)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                var stopwatchSession = session as StopwatchSession;

                LapButtons.SetState(stopwatchSession.State,
                    stopwatchSession.PrepareStateFinished);

                // Refreshes the lap list with a new snapshot on every state change.
                LapList.ItemsSource = stopwatchSession.Laps.ToArray();
            });
        }

        /// <summary>
        /// Called by the session when the prepare phase is done; plays the start sound.
        /// </summary>
        protected void SessionPrepareDone()
        {
            Resolver.Resolve<ISoundPlayer>().PlayResourceAsync("Sounds.Start.mp3");
        }

        /// <summary>
        /// Runs base.Destroy first, then Stop before Reset on the session, and plays a click sound
        /// last.
        /// </summary>
        public override void Destroy()
        {

            base.Destroy();
            _session.Stop();
            _session.Reset();

            Resolver.Resolve<ISoundPlayer>().PlayResourceAsync("Sounds.ButtonClick.wav");
        }
    }
}
