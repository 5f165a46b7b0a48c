/*
 * Lets the client choose a pause start date and a length in weeks for a service package passed in
 * as the intent. OnIntentSet fills the pickers built in SetupControls: start dates come from
 * PossiblePauseDates, lengths are capped by the remaining pause allowance, and any existing pause
 * is preselected. Tapping the bottom bar writes PauseStartOn and PauseEndOn back onto that same
 * intent object, calls OnPeriodChosen so the caller can react, and pops the page.
 */
using System;
using System.Linq;
using App.Platform.Forms.Controls;
using App.Platform.Forms.Pages;
using App.Platform.Ioc;
using Xamarin.Forms;

namespace Member.Base.Pages.ServicePackage
{
    [Provides(typeof(ClientServicePackagePausePage))]
    public class ClientServicePackagePausePage : AsyncContentPageWithIntent<Api.Models.Serialize.ClientServicePackage.Show>
    {
        /// <summary>
        /// Called after the chosen period is written to the intent and before the page pops. It is
        /// invoked directly, so it must be assigned before the bar is tapped.
        /// </summary>
        public Action OnPeriodChosen { get; set; }

        protected override void SetupControls()
        {
            base.SetupControls();

            StartDatePicker = new EmbeddedPicker
            {
                FontSize = 24
            };

            LengthInWeeksPicker = new EmbeddedPicker
            {
                FontSize = 24
            };
        }

        public EmbeddedPicker StartDatePicker { get; set; }
        public EmbeddedPicker LengthInWeeksPicker { get; set; }

        protected override void OnIntentSet()
        {
            base.OnIntentSet();

            // Each date is shown in the long date pattern, and the list keeps its order, so picker
            // index i stands for PossiblePauseDates[i].
            StartDatePicker.ItemsSource = Intent.PossiblePauseDates.Select(x => x.ToString("D")).ToList();

            if (Intent.PauseStartOn.HasValue && Intent.PauseEndOn.HasValue)
            {
                // The start is preselected only when both ends exist. IndexOf yields -1 when the
                // stored start is not among the possible dates.
                StartDatePicker.SelectedIndex = Intent.PossiblePauseDates.IndexOf(Intent.PauseStartOn.Value);
            }

            // Sets how many week options are offered. With a limit of 10 and 4 used, 6 remain,
            // giving options 1 to 6; use beyond the limit clamps to 0. With no limit, Endless
            // gives 1000 and any other type gives 0.
            var limit = 0;
            if (Intent.ServicePackage.PauseAllowanceLimit.HasValue)
            {
                var totalLimit = Intent.ServicePackage.PauseAllowanceLimit;
                var used = Intent.PauseAllowanceUsed;
                var availableLimit = totalLimit - used;
                limit = (int)Math.Max(availableLimit!.Value, 0);
            }
            else if (Intent.ServicePackage.PauseAllowanceType == Api.Models.Serialize.ServicePackage.PauseAllowanceType.Endless) limit = 1000;

            // With no allowance left, the length picker gets no items at all.
            if (limit > 0) LengthInWeeksPicker.ItemsSource = Enumerable.Range(1, limit).ToList();

            if (Intent.PauseStartOn.HasValue && Intent.PauseEndOn.HasValue)
            {
                // Turns an existing pause back into a picker index: 14 days gives 2 weeks, index
                // 1. This runs after the length items are set above.
                LengthInWeeksPicker.SelectedIndex = (Math.Abs((Intent.PauseEndOn.Value.Date - Intent.PauseStartOn.Value.Date).Days) / 7) - 1;
            }
        }

        protected override void SetupLayout()
        {
            base.SetupLayout();

            Content = new StackLayout {
                Padding = 15,
                Children =
                {
                    new Label { Text = "Starts:" },
                    StartDatePicker,
                    new Label { Text = "Length (weeks):" },
                    LengthInWeeksPicker,

                    new StackLayout
                    {
                        VerticalOptions = LayoutOptions.EndAndExpand,
                        BackgroundColor = Color.FromHex("9D9D9D"),
                        HorizontalOptions = LayoutOptions.Fill,
                        HeightRequest = 80,
                        Margin = -15,
                        Children = 
                        {
                            new Button { 
                                // Input transparency passes taps through the label-like button to
                                // the tap recognizer on the surrounding bar.
                                Text = "UPDATE", 
                                FontSize = 15, 
                                FontAttributes = FontAttributes.Bold,
                                BackgroundColor = Color.Transparent,
                                HorizontalOptions = LayoutOptions.CenterAndExpand,
                                VerticalOptions = LayoutOptions.CenterAndExpand,
                                TextColor = Color.White,
                                InputTransparent = true,
                            },
                        },
                        GestureRecognizers =
                        {
                            new TapGestureRecognizer {
                                Command = new Command(() => {
                                    // Nothing is saved until a start date has been selected.
                                    if (StartDatePicker.SelectedIndex < 0) return;
                                    var start = Intent.PossiblePauseDates[StartDatePicker.SelectedIndex];
                                    Intent.PauseStartOn = start;
                                    // The length index counts from zero, so index 2 means 3 weeks
                                    // and the end date falls 21 days after the start.
                                    Intent.PauseEndOn = start.AddDays((LengthInWeeksPicker.SelectedIndex + 1) * 7);
                                    OnPeriodChosen();
                                    Navigation.PopAsync(true);
                                })
                            }
                        }
                    }
                } 
            };
        }
    }
}
