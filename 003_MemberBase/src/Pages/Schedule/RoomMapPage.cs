/*
 * Shows a room's spot map for one occurrence and lets the user pick a free spot. The picked spot
 * is handed back through a callback. Controls are built in SetupControls and arranged in
 * SetupLayout. OnPageLoaded fills them from Model, which the caller must assign first.
 * GenerateSide turns the per-row spot counts of each side into stacks of round buttons. Tapping a
 * free button recolours it and records it as the choice. Confirm passes the recorded id to
 * SpotSelectedAction and sets the page result. ShowRoomMapPage reuses the same drawing as a
 * read-only view with one spot highlighted.
 */
using App.Platform.Commands;
using App.Platform.Extensions;
using App.Platform.Forms.Controls;
using App.Platform.Forms.Pages;
using App.Platform.Ioc;
using App.Platform.Utils;
using Member.Base.Api.Models.Serialize.Occurrence;
using Member.Base.Api.Models.Serialize.OccurrenceClientSpot;
using Member.Base.Api.Models.Serialize.RoomMap;
using Member.Base.Api.Models.Serialize.RoomMapSpot;
using Member.Base.Pages.Schedule;
using Member.Base.Pages.Trainers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Member.Base.Pages.Schedule
{
    [Provides(typeof(RoomMapPage))]
    [XamlRef("RoomMapPage")]
    public class RoomMapPage : AsyncContentPageWithIntent<EmptyIntent>
    {
        public string ServiceTitle { get; set; }

        /// <summary>
        /// Called with the chosen spot's id when Confirm is pressed. It must be assigned before
        /// then, because it is invoked without a null check.
        /// </summary>
        public Action<long> SpotSelectedAction { get; set; }

        public RoomMap Model { get; set; }

        public DateTime OccursAt { get; set; }
        
        /// <summary>
        /// Id of the spot last tapped. It stays null until a free spot is tapped, and Confirm does
        /// nothing while it is null.
        /// </summary>
        public long? ChosenId { get; set; }

        /// <summary>
        /// Static, so it is shared by every instance of this page and its subclass and outlives a
        /// closed page. When a new selection is made, the previous button is recoloured with the
        /// current page's Model colours.
        /// </summary>
        public static Button ChosenButton { get; set; }
        
        public CircleImage TrainerPhoto { get; set; }
        
        public Button ConfirmButton { get; set; }
        
        public StackLayout LeftSpots { get; set; }
        
        public StackLayout RightSpots { get; set; }
        
        public StackLayout CenterSpots { get; set; }
       
        public ExtendedLabel StartDateTimeLabel { get; set; }
     
        public Label DescriptionLabel { get; set; }
        
        protected StackLayout PageLayout { get; set; }

        protected override void SetupControls()
        {
            base.SetupControls();
            
            this.DescriptionLabel = new Label { Margin = new Thickness(16, 16, 16, 2), FontSize = 22, HorizontalOptions = LayoutOptions.Center, WidthRequest = 300, HorizontalTextAlignment = TextAlignment.Center };
            this.StartDateTimeLabel = new ExtendedLabel { HorizontalOptions = LayoutOptions.Center, TextColor = Color.Gray, FontSize = 14};
            this.CenterSpots = new StackLayout { Orientation = StackOrientation.Horizontal };
            this.RightSpots = new StackLayout { HorizontalOptions = LayoutOptions.EndAndExpand };
            this.LeftSpots = new StackLayout { HorizontalOptions = LayoutOptions.StartAndExpand };
            this.TrainerPhoto = new CircleImage { WidthRequest = 100, HeightRequest = 100, VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.End, BorderColor = Color.Black, Aspect = Aspect.AspectFill, BorderWidth = 0.5 };
            // The command ignores taps until a spot has been chosen.
            this.ConfirmButton = new Button
            {
                StyleClass = new[] { "BackgroundWithMainColorClass" },
                Text = Localization.RoomMapPage.Confirm,
                Command = new AsyncCommand(async () =>
                {
                    if (ChosenId != null)
                    {
                        await this.ChooseSpot((long)ChosenId);
                    }
                })
            };

        }

        /// <summary>
        /// Places the controls created in SetupControls, so those must already exist when this
        /// runs.
        /// </summary>
        protected override void SetupLayout()
        {
            base.SetupLayout();

            this.PageLayout = new StackLayout
            {
                Spacing = 8,
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Children =
                {
                    this.DescriptionLabel,
                    this.StartDateTimeLabel,
                    new BoxView { HeightRequest = 40 },
                    new ScrollView
                    {
                        Margin = 8,
                        Orientation = ScrollOrientation.Horizontal,
                        VerticalOptions = LayoutOptions.Center,
                        HorizontalOptions = LayoutOptions.Center,
                        Content = new StackLayout
                        {
                            Orientation = StackOrientation.Vertical,
                            HorizontalOptions = LayoutOptions.Center,
                            Children =
                            {
                                this.CenterSpots,
                                new StackLayout
                                {
                                    VerticalOptions = LayoutOptions.CenterAndExpand,
                                    Children =
                                    {
                                        this.RightSpots,
                                        this.TrainerPhoto,
                                        this.LeftSpots
                                    }
                                }
                            }
                        }
                    },
                    this.ConfirmButton
                }
            };

            this.Content = this.PageLayout;
        }

        protected override void OnIntentSet()
        {
            base.OnIntentSet();

            this.Title = this.Localization.RoomMapPage.Title;
        }

        /// <summary>
        /// Populates the page once loaded. With no Model the labels and spot areas stay empty.
        /// </summary>
        protected override void OnPageLoaded()
        {
            base.OnPageLoaded();

            if (Model == null)
            {
                return;
            }

            // Trainer is null-checked here as on the next line. A null Trainer leaves its name
            // empty.
            DescriptionLabel.Text = ServiceTitle + " " + this.Localization.RoomMapPage.At + " " + this.Model.NewRoomMap.Title + " " + this.Localization.RoomMapPage.With + " " + this.Model.Trainer?.Title;
            // Converts the occurrence time with ToClubTime before formatting it with the localized
            // pattern and culture.
            StartDateTimeLabel.Text = OccursAt.ToClubTime().ToString(this.Localization.OccurrencePage.TimeLabelFormat, this.Localization.Culture);
            // Falls back to the named placeholder image when there is no trainer or no image URL.
            TrainerPhoto.SourceFromCache(Model.Trainer?.ImageUrl, "trainer_profile_image_placeholder");
            // The centre side uses reversed rows and vertical inner stacks. Each map row therefore
            // becomes a column, and the columns sit side by side in the horizontal CenterSpots.
            this.GenerateSide("center", LayoutOptions.Center, StackOrientation.Vertical, row => { return row.Center; }, true, false).ForEach(layout => { this.CenterSpots.Children.Add(layout); });
            // The left side keeps map order: one horizontal stack per row, spots left to right.
            this.GenerateSide("left", LayoutOptions.End, StackOrientation.Horizontal, row => { return row.Left; }, false, false).ForEach(layout => { this.LeftSpots.Children.Add(layout); });
            // The right side reverses both rows and spots within each row.
            this.GenerateSide("right", LayoutOptions.End, StackOrientation.Horizontal, row => { return row.Right; }, true, true).ForEach(layout => { this.RightSpots.Children.Add(layout); });

        }

        /// <summary>
        /// Lazily yields one stack per map row for the given side. rowPredicate picks that side's
        /// spot count from each row, and the side's spots fill the stacks in the order Model lists
        /// them.
        /// </summary>
        IEnumerable<StackLayout> GenerateSide(string sideName, LayoutOptions innerStackLayoutHorizontalOptions, StackOrientation innerStackLayoutOrientation, Func<Row, long?> rowPredicate, bool shouldReverseRows = false, bool shouldReverseColumns = false)
        {
            // Spots are matched to sides by exact string, so only the values "center", "left" and
            // "right" passed above are found.
            var spots = this.Model.NewRoomMap.Spots.Where(index => index.Side == sideName);
            var rows = this.Model.NewRoomMap.Rows.Select(rowPredicate).ToList();

            if (shouldReverseRows)
            {
                // Reversing only reorders the counts. The filter below maps each index back to the
                // 1-based Row number it now holds.
                rows.Reverse();
            }

            for (var index = 0; index <= rows.Count - 1; index++)
            {
                var row = rows[index];

                var layout = new StackLayout
                {
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = innerStackLayoutHorizontalOptions,
                    Orientation = innerStackLayoutOrientation
                };

                // Row numbers on spots are 1-based. Example with three rows and counts [2,3,1]
                // reversed to [1,3,2]: index 0 selects Row 3 and takes 1 spot, index 1 selects Row
                // 2 (3 spots), index 2 selects Row 1 (2 spots).
                var indexes = spots.Where(i => shouldReverseRows ? i.Row == rows.Count - index : i.Row == index + 1).ToList();

                if (shouldReverseColumns)
                {
                    // Walks the row's spots from last to first. A null count becomes 0, which
                    // starts at -1 and adds nothing. The side must list at least as many spots for
                    // the row as its count, or the indexing throws.
                    for (var i = (int)row.GetValueOrDefault() - 1; i > -1; i--)
                    {
                        layout.Children.Add(this.GenerateSpotButton(indexes[i].Number, indexes[i].Id, indexes[i].Disabled));
                    }
                }
                else
                {
                    // A null count makes the comparison false, so no buttons are added for that
                    // row.
                    for (var i = 0; i < row; i++)
                    {
                        layout.Children.Add(this.GenerateSpotButton(indexes[i].Number, indexes[i].Id, indexes[i].Disabled));
                    }
                }
                yield return layout;
            }
        }

        /// <summary>
        /// Builds one round spot button coloured from the map's hex colours and wires the tap
        /// behaviour for a taken or a free spot.
        /// </summary>
        protected virtual Button GenerateSpotButton(long spotNumber, long spotId, bool isDisabled)
        {
            // A corner radius of half the 34-unit size makes the button a circle.
            var button = new Button
            {
                WidthRequest = 34,
                HeightRequest = 34,
                CornerRadius = 17,
                Text = spotNumber.ToString(),
                TextColor = Color.FromHex(this.Model.NewRoomMap.Colours.AvailableText),
                BackgroundColor = Color.FromHex(this.Model.NewRoomMap.Colours.AvailableFill),
                BorderColor = Color.FromHex(this.Model.NewRoomMap.Colours.AvailableBorder),
                BorderWidth = 1,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            // A spot is blocked when any client already holds it for this occurrence or the map
            // marks it disabled.
            if (this.Model.OccurrenceClientSpots.Any(spot => spot.RoomMapSpot.Id == spotId) || isDisabled)
            {
                this.SetButtonDisabled(button);
                button.Command = new Command(() =>
                {
                    const string animationName = "shakeAnimation";
                    // A blocked spot only shakes when tapped: X is offset by -sin over one full
                    // cycle, 0 to 2π, at most 5 units, over 250 ms.
                    button.Animate(animationName, d => button.TranslationX = -Math.Sin(d) * 5, 0, Math.PI * 2, length: 250, rate: 16, easing: Easing.SinInOut);
                });
            }
            else
            {
                button.Command = new Command(() =>
                {
                    const string animationName = "opacityAnimation";
                    // A free spot fades in from 0.1 to full opacity over 600 ms as tap feedback.
                    button.Animate(animationName, d => button.Opacity = d, 0.1, 1, length: 600, rate: 16, easing: Easing.SinOut);
                    // Restores the previously chosen button so that only one spot looks selected
                    // at a time. Re-tapping the same button skips this.
                    if (ChosenButton != null && ChosenButton != button)
                    {
                        this.SetButtonAvailable(ChosenButton);
                    }

                    this.SetButtonSelected(button);

                    // Button and id are recorded together. Confirm reads only ChosenId.
                    ChosenButton = button;
                    ChosenId = spotId;
                });
            }
            return button;
        }

        private void SetButtonDisabled(Button button)
        {
            button.BackgroundColor = Color.FromHex(this.Model.NewRoomMap.Colours.UnavailableFill);
            button.TextColor = Color.FromHex(this.Model.NewRoomMap.Colours.UnavailableText);
            button.BorderColor = Color.FromHex(this.Model.NewRoomMap.Colours.UnavailableBorder);
        }

        protected void SetButtonAvailable(Button button)
        {
            button.BackgroundColor = Color.FromHex(this.Model.NewRoomMap.Colours.AvailableFill);
            button.TextColor = Color.FromHex(this.Model.NewRoomMap.Colours.AvailableText);
            button.BorderColor = Color.FromHex(this.Model.NewRoomMap.Colours.AvailableBorder);
        }

        protected void SetButtonSelected(Button button)
        {
            button.BackgroundColor = Color.FromHex(this.Model.NewRoomMap.Colours.SelectFill);
            button.TextColor = Color.FromHex(this.Model.NewRoomMap.Colours.SelectText);
            button.BorderColor = Color.FromHex(this.Model.NewRoomMap.Colours.SelectedBorder);
        }

        /// <summary>
        /// Invokes the callback before setting the result, so the caller receives the id before the
        /// page's result is set. The returned task is already complete.
        /// </summary>
        private Task ChooseSpot(long id)
        {
            this.SpotSelectedAction.Invoke(id);
            this.SetForResult(true);
            return Task.FromResult(false);
        }

        /// <summary>
        /// Replaces a null result with false, so the base never receives null from this page.
        /// </summary>
        protected override void SetForResult(object result = null, bool isPopBack = true)
        {
            base.SetForResult(result ?? false, isPopBack);
        }
    }

    /// <summary>
    /// Read-only variant: its buttons ignore input, and the spot in SelectedSpotId is drawn as
    /// selected.
    /// </summary>
    [Provides(typeof(ShowRoomMapPage))]
    public class ShowRoomMapPage : RoomMapPage
    {
        /// <summary>
        /// Spot to highlight. While null, no button matches it.
        /// </summary>
        public long? SelectedSpotId { get; set; }

        protected override void SetupControls()
        {
            base.SetupControls();

            Title = "ROOM MAP";
        }

        protected override void OnIntentSet()
        {
            base.OnIntentSet();

            // Confirm is hidden only if Model was already assigned when the intent was set.
            if (Model != null)
            {
                ConfirmButton.IsVisible = false;
            }
        }

        protected override Button GenerateSpotButton(long spotNumber, long spotId, bool isDisabled)
        {
            var button = base.GenerateSpotButton(spotNumber, spotId, isDisabled);
            // Input transparency stops taps, so neither the shake nor the selection command can
            // run.
            button.InputTransparent = true;

            // Applied after the base colours, so a highlighted spot shows as selected even when it
            // is taken or disabled.
            if (spotId == SelectedSpotId)
            {
                SetButtonSelected(button);
            }

            return button;
        }
    }
}
