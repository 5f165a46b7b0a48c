/*
 * Stopwatch settings screen with one switch that stores the countdown preference the stopwatch
 * page reads on each start. SetupControls loads the switch from preferences before attaching the
 * Toggled handler, and every later toggle saves the new value immediately.
 */
using App.Platform.Ioc;
using App.Platform.Localization;
using App.Platform.Services.PreferenceService;
using Xamarin.Forms;

namespace App.Platform.Forms.Pages.Stopwatch
{
    [Provides(typeof(StopwatchSettingsPage))]
    public class StopwatchSettingsPage : BaseAsyncContentPageWithIntent<EmptyIntent>
    {
        public Label CaptionLabel { get; set; }
        /// <summary>
        /// Unlike the labels, the switch is created at construction, so SetupControls only sets its
        /// state.
        /// </summary>
        public Switch Switch { get; set; } = new Switch { HorizontalOptions = LayoutOptions.EndAndExpand };
        public Label DescriptionLabel { get; set; }

        private ILocalization _localization => Resolver.Resolve<ILocalization>();

        protected override void SetupUI()
        {
            base.SetupUI();
            Title = _localization.StopwatchSettingsPage.Title;
        }
        protected override void SetupControls()
        {
            base.SetupControls();
            DescriptionLabel = new Label
            {
                StyleClass = new[] {"DescriptionLabel"},
                Text = _localization.StopwatchSettingsPage.Description,
                HorizontalTextAlignment = TextAlignment.Center
            };
            CaptionLabel = new Label
            {
                Text = _localization.StopwatchSettingsPage.Caption,
                VerticalOptions = LayoutOptions.Center
            };

            // Defaults to off when nothing is stored. The value is set before subscribing, so
            // loading it does not trigger a save.
            Switch.IsToggled = Resolver.Resolve<IPreferencesService>().Get(AppPrefs.STOPWATCH_COUNTDOWN, false);
            Switch.Toggled += OnSwitchToggled;
        }
        protected override void SetupLayout()
        {
            base.SetupLayout();
            // A horizontal row with the caption and switch comes first, then the description below
            // it with 20 units of top padding.
            Content = new StackLayout
            {
                Children =
                {
                    new StackLayout
                    {
                        StyleClass = new[]{ "StackLayoutInnerStackLayout" },
                        Orientation = StackOrientation.Horizontal,
                        Children =
                        {
                            CaptionLabel,
                            Switch
                        }

                    },
                    new StackLayout
                    {
                        Padding = new Thickness(0,20,0,0),
                        Children =
                        {
                            DescriptionLabel
                        }
                    } 
                }
            };
        }
        /// <summary>
        /// Saves on every toggle with no confirm step, so the stopwatch page sees the new value the
        /// next time Start is pressed.
        /// </summary>
        private void OnSwitchToggled(object sender, ToggledEventArgs e)
        {
            Resolver.Resolve<IPreferencesService>().Save(AppPrefs.STOPWATCH_COUNTDOWN,
                e.Value);
        }
    }
}
