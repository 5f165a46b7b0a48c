/*
 * Draws a workout tile on an absolute layout. The clock icon with a minutes label, a buy icon and
 * two bottom bars sit over the base cell's children. OnModelUpdated picks the look from the model
 * type. A workout Index gets its title, minutes, star styling and, for timer workouts, a content
 * download check. A product Index hides the clock and loading layout and shows the buy icon. A tap
 * reads Model at tap time: video workouts open VideoWorkoutPage, and anything else opens
 * WorkoutLandingPage.
 */
using System;
using System.Collections.Generic;
using Member.Base.Api.Controllers.Tags;
using Member.Base.Api.Models.Serialize.ContentProviderProduct;
using Member.Base.Api.Models.Serialize.Workout;
using Brasalia.Core.Api.Models.Stats.Create;
using Member.Base.Pages.Services;
using Member.Base.Pages.Workouts;
using static Member.Base.Pages.Workouts.PreviewExercisesPage;
using Xamarin.Forms;
using App.Platform.Api.Controllers.Stats;
using App.Platform.Commands;
using App.Platform.Extensions;
using App.Platform.Ioc;
using App.Platform.Services.Navigation;
using Index = Member.Base.Api.Models.Serialize.Workout.Index;

namespace Member.Base.Views
{
    [Obsolete("Doesn't use, replaced by CollectionWorkoutCell")]
    [Provides(typeof(EscapeWorkoutCell))]
    public class EscapeWorkoutCell : EscapeCell
    {
        public object Model { get; set; }

        public Image ClockImage { get; set; }
        public Label ClockLabel { get; set; }
        public Image BuyImage { get; set; }
        public StackLayout ProgressBar { get; set; }
        public StackLayout ProgressBarBackground { get; set; }
        public WorkoutsPage WorkoutsPage { get; set; }

        protected override void AddChildrenAndLayout(double width, double height)
        {
            base.AddChildrenAndLayout(width, height);
            // Bars are 4 units tall at height - 4, flush with the bottom edge; a height of 120
            // puts them at y 116.
            var progressBarHeight = 4;
            Children.Add(ClockImage, new Rectangle(10, 10, 40, 40));
            // Same 40x40 box as the clock image but 2 units lower, so the minutes text overlays
            // the icon.
            Children.Add(ClockLabel,new Rectangle(10,12,40,40));
            // width - 45 leaves a 5-unit right margin for the 40-wide icon.
            Children.Add(BuyImage, new Rectangle(width - 45, 5, 40, 40));
            Children.Add(ProgressBarBackground, new Rectangle(0, height - progressBarHeight, width, progressBarHeight));
            // Added after the background bar so it draws on top of it.
            Children.Add(ProgressBar, new Rectangle(0, height - progressBarHeight, width, progressBarHeight));
        }

        protected override void SetupUI()
        {
            base.SetupUI();

            ClockImage = new Image { StyleClass = new[] { "EscapeWorkoutCellImageClockImage" }, ClassId = "ClockImage" };
            ClockLabel = new Label { StyleClass = new[] { "EscapeWorkoutCellLabelClockLabel" }, ClassId = "ClockLabel" };
            BuyImage = new Image { StyleClass = new[] { "EscapeWorkoutCellImageBuyImage" }, ClassId = "BuyImage", StyleId = "BUY", IsVisible = false };
            ProgressBarBackground = new StackLayout
            {
                StyleClass = new[] { "EscapeWorkoutCellStackLayoutProgressBar" },
                ClassId = "ProgressBarBackground",
                IsVisible = false
            };
            ProgressBar = new StackLayout
            {
                StyleClass = new[] { "EscapeWorkoutCellStackLayoutProgressBarBackground" },
                ClassId = "ProgressBar",
                IsVisible = false
            };

            GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new AsyncCommand<Index>(async o =>
                {
                    var workout = Model as Index;
                    // Null models, products and non-video workouts all take the else branch and
                    // land on WorkoutLandingPage with Model assigned.
                    if (workout != null && workout.ItemType == Index.ItemTypeEnum.Video)
                    {
                        await Resolver.Resolve<INavigationService>().NavigateToAsync<IntentType, VideoWorkoutPage>
                            (new IntentType {WorkoutId = workout.Id});
                    }
                    else
                    {
                        await Resolver.Resolve<INavigationService>().NavigateToAsync<WorkoutLandingPage>(page =>
                        {
                            page.Model = Model;
                        });
                    }
                })
            });
            
        }

        protected override async void StarButtonClick()
        {
            if (Model is Index)
            {
                var workout = Model as Index;
                // Flipped before the request so the request sends the new value. Styles update
                // after the wait.
                workout.Starred = !workout.Starred;

                await LoadingLayout.WaitFor(new StarsController().StarWorkout(workout.Id, workout.Starred));
                UpdateStyles(workout);

                if (workout.Starred)
                {
                    // Tracked only when a favorite is added, not when one is removed.
                    StatsController.TrackWorkoutEvent(Brasalia.Core.Api.Models.Stats.Create.Request.TickHash.OperationNameEnum.AddFavorite, workout.Id);
                }
            }
        }

        protected void UpdateProgressBar(double progress)
        {
            // Keeps position and height and sets the width to progress times the cell width; 0.25
            // on a 200-wide cell gives 50.
            AbsoluteLayout.SetLayoutBounds(ProgressBar, new Rectangle(ProgressBar.X, ProgressBar.Y, progress * Width, ProgressBar.Height));
        }
        
        protected void DownloadWorkoutContent()
        {
            var workout = Model as Index;
            Device.BeginInvokeOnMainThread(async () =>
            {
                // Bars are reset to zero and shown only when the content is not yet downloaded.
                if(!await workout.ContentDownloaded())
                {
                    //the workout is NOT loaded
                    UpdateProgressBar(0);
                    ProgressBar.IsVisible = true;
                    ProgressBarBackground.IsVisible = true;
                    // UpdateProgressBar is handed over as the progress callback.
                    workout.DownloadContent(UpdateProgressBar);

                    ProgressBar.IsVisible = false;
                    ProgressBarBackground.IsVisible = false;
                }
            });
        }

        public virtual void OnModelUpdated(object model)
        {
            Model = model;

            var workout = Model as Index;
            if (workout != null)
            {
                TitleLabel.Text = workout.Title;
                // A missing TotalTime shows as 0. Otherwise the value is divided by 60 before
                // display, so 600 shows as 10.
                ClockLabel.Text = (workout.TotalTime.GetValueOrDefault() / 60).ToString();
                BackgroundImage.SourceFromCache(workout.LogoUrl, "workout_landing_placeholder");

                UpdateStyles(workout);
                if(workout.ItemType == Index.ItemTypeEnum.Timer)
                {
                    DownloadWorkoutContent();
                }
            }

            // Checked separately from the workout branch, so a product model gets only this
            // styling.
            var product = Model as Api.Models.Serialize.ContentProviderProduct.Index;
            if(product != null)
            {
               
                LoadingLayout.IsVisible = false;
                ClockImage.IsVisible = false;
                ClockLabel.IsVisible = false;
                BuyImage.IsVisible = true;
                BackgroundImage.SourceFromCache(product.LogoUrl);
                TitleLabel.Text = product.Name;
                // Replaces any star or privacy classes with just "Product".
                ClassId = "Product";
            }
        }

        protected void UpdateStyles(Index workout)
        {
            // Each class is appended with a leading space, so a starred private workout ends up as
            // " Starred Private".
            ClassId = "";
            if (workout.Starred) ClassId += " Starred";
            if (workout.Visibility == Index.VisibilityEnum.Private) ClassId += " Private";

            if (StarButton != null)
            {
                StarButton.StyleId = (workout.Starred) ? "Filled Star Button" : "Empty Star Button";
                StarButton.StyleClass = new[] { (workout.Starred) ? "EscapeCellStarredLoadingStackLayoutButton" : "EscapeCellLoadingStackLayoutButton" };
            }
        }

    }
}
