/*
 * Shows a workout as a tile with a background image, escaped title, a duration in minutes with a
 * clock icon, a star toggle inside a loading layout, and a download progress bar over a background
 * track. All children are added to the grid's first cell, and later ones are drawn above earlier
 * ones. Each model update fills the texts and image and restyles the star. For timer workouts it
 * also starts a content download whose progress drives the bar. Starring works as in the category
 * tile, but it also records an AddFavorite stats event when a workout becomes starred.
 */
using App.Platform.Api.Controllers.Stats;
using App.Platform.Forms;
using App.Platform.Forms.Controls;
using App.Platform.Forms.Helpers;
using App.Platform.Ioc;
using App.Platform.Extensions;
using Member.Base.Api.Controllers.Tags;
using static Brasalia.Core.Api.Models.Stats.Create.Request.TickHash;
using Member.Base.Api.Models.Serialize.Workout;
using Member.Base.Api.Models.Stars.Touch;
using Member.Base.Views;
using Xamarin.Forms;

namespace Member.Base.Cells.CollectionCells
{
    [Provides(typeof(CollectionWorkoutCell))]
    public class CollectionWorkoutCell : CollectionViewCell
    {
        protected Grid LayoutCell;
        protected Image BackgroundImage;
        protected EscapeTitleLabel _title;

        protected LoadingStackLayout LoadingLayout { get; set; }
        protected Button StarButton { get; set; }
        protected Image ClockImage { get; set; }
        protected Label ClockLabel { get; set; }


        protected BoxView BackgroundProgress { get; set; }
        protected BoxView ProgressBar { get; set; }

        protected override void SetupUI()
        {
            base.SetupUI();
            StarButton = new Button
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Command = new Command(StarButtonClick),
            };

            LoadingLayout = new LoadingStackLayout
            {
                Children = { StarButton }
            };
            LoadingLayout.SetStyleClass("CollectionWorkoutCellLoadingLayout");
            LayoutCell = new Grid();
            LayoutCell.SetStyleClass("CollectionWorkoutCellContent");
            BackgroundImage = new Image();
            BackgroundImage.SetStyleClass("CollectionWorkoutCellImage");
            ClockImage = new Image();
            ClockImage.SetStyleClass("CollectionWorkoutCellClockImage");
            ClockLabel = new Label();
            ClockLabel.SetStyleClass("CollectionWorkoutCellClockLabel");
            _title = new EscapeTitleLabel();
            BackgroundProgress = new BoxView();
            BackgroundProgress.SetStyleClass("BackgroundProgressBarLine");
            ProgressBar = new BoxView();
            ProgressBar.SetStyleClass("ProgressBarLine");
            LayoutCell.Children.Add(BackgroundImage);
            LayoutCell.Children.Add(_title);
            LayoutCell.Children.Add(ClockLabel);
            LayoutCell.Children.Add(ClockImage);
            LayoutCell.Children.Add(LoadingLayout);
            LayoutCell.Children.Add(BackgroundProgress);
            LayoutCell.Children.Add(ProgressBar);
            Content = LayoutCell;
        }

        protected override void OnModelUpdated(object model)
        {
            var workout = model as Index;
            if (workout != null)
            {
                _title.Text = workout.Title;
                // TotalTime is divided by 60 to show minutes, and a missing value counts as 0; for
                // example, 1800 shows "30".
                ClockLabel.Text = (workout.TotalTime.GetValueOrDefault()/60).ToString();
                // The landing image is preferred and the logo is used when it is null; the
                // placeholder name is passed as well.
                BackgroundImage.SourceFromCache(workout.LandingImageUrl ?? workout.LogoUrl, "workout_landing_placeholder", ImageResolution.Normal);
                UpdateStyles(workout);

                if (workout.ItemType == Index.ItemTypeEnum.Timer)
                {
                    // This runs on every model update for a timer workout, so the download check
                    // repeats each time the cell is bound.
                    DownloadWorkoutContent();
                }               
            }
        }

        private async void StarButtonClick()
        {
            var workout = Model as Index;

            if (workout == null) return;
            var response = await LoadingLayout.WaitFor(new StarsController().StarWorkout(workout.Id, !workout.Starred));
            if (response.IsSuccessStatusCode)
            {
                workout.Starred = !workout.Starred;
                UpdateStyles(workout);
                // The stats event is sent only when a workout is starred, not when it is
                // unstarred, and only after the server accepts the change.
                if (workout.Starred)
                {
                    StatsController.TrackWorkoutEvent(OperationNameEnum.AddFavorite, workout.Id);
                }
            }
        }

        private void UpdateStyles(Index workout)
        {
            StarButton?.SetStyleClass(workout.Starred ? "CollectionViewButtonStarred" : "CollectionViewButtonUnStarred");
        }

        private void DownloadWorkoutContent()
        {
            var workout = Model as Index;
            if (workout != null)
            {
                // The check and the download start from the main thread, and the download begins
                // only when ContentDownloaded reports false.
                Device.BeginInvokeOnMainThread(async () => 
                {
                    if (!await workout.ContentDownloaded()) 
                        workout.DownloadContent(UpdateProgressBar);
                });
            }
        }

        void UpdateProgressBar(double progress)
        {
            // The bar and its track show only while progress is strictly between 0 and 1, so both
            // are hidden at 0 and at completion.
            BackgroundProgress.IsVisible = ProgressBar.IsVisible = (progress > 0) && (progress < 1);
            // The bar width scales with the cell's current width; for example, progress 0.25 on a
            // 320-wide cell requests 80.
            ProgressBar.WidthRequest = progress * Width;
        }
    }
}
