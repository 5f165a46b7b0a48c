/*
 * Shows a landing screen for one workout held in Model and lets the user star it or start it.
 * SetupControls creates the controls and SetupLayout stacks them into one Grid, so SetupLayout
 * relies on SetupControls having run first. Once the page has loaded, the controls are filled in
 * only if Model is an Index. Timer workouts keep the background hidden and the start button off
 * until their content is downloaded; a progress bar follows the download, then the background
 * fades in. Pressing start opens a preview, video or player page depending on the workout's item
 * type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Brasalia.Core.Api.Models.Serialize.User;
using Member.Base.Api.Controllers.Media;
using Member.Base.Api.Controllers.Shop;
using Member.Base.Api.Controllers.Tags;
using Member.Base.Api.Models.Serialize.Workout;
using Member.Base.Views;
using App.Platform.Commands;
using App.Platform.Extensions;
using App.Platform.Forms;
using App.Platform.Forms.Pages;
using App.Platform.Ioc;
using App.Platform.Providers;
using App.Platform.Services.SettingsService;
using App.Platform.Utils;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static Brasalia.Core.Api.Models.Stats.Create.Request;
using App.Platform.Api.Controllers.Stats;
using App.Platform.Forms.Helpers;
using Index = Member.Base.Api.Models.Serialize.Workout.Index;

namespace Member.Base.Pages.Workouts
{
    [Provides(typeof(WorkoutLandingPage)), XamlRef("WorkoutLandingPage")]
    public class WorkoutLandingPage : AsyncContentPageWithIntent<EmptyIntent>
    {
        protected Grid PageLayout;
        /// <summary>
        /// Null whenever Model holds anything other than an Index, which is why OnPageLoaded and
        /// UpdateToolbar check the model before using it.
        /// </summary>
        public Index Workout => Model as Index;
        public object Model { get; set; }
        public Image BackgroundImageControl { get; set; }
        public EscapeTitleLabel EscapeTitleLabel { get; set; }
        public Label SubtitleLabel { get; set; }
        public Label SummaryLabel { get; set; }
        public Label DescriptionLabel { get; set; }
        public Label PriceLabel { get; set; }
        public Button StartButton { get; set; }
        public BoxView ProgressBar { get; set; }
        public Image ProgressBarBackground { get; set; }

        protected override void SetupControls()
        {
            base.SetupControls();

            Title = Localization.WorkoutLandingPage.Title;

            PageLayout = new Grid();
            PageLayout.SetStyleClass("PageLayout");

            BackgroundImageControl = new Image();
            BackgroundImageControl.SetStyleClass("BackgroundImageControl");

            EscapeTitleLabel = new EscapeTitleLabel();
            EscapeTitleLabel.SetStyleClass("StackLayoutTextLabelEscapeTitle");

            SubtitleLabel = new Label();
            SubtitleLabel.SetStyleClass("StackLayoutTextLabelSubtitle");

            SummaryLabel = new Label();
            SummaryLabel.SetStyleClass("StackLayoutTextLabelSummary");

            DescriptionLabel = new Label();
            DescriptionLabel.SetStyleClass("StackLayoutTextLabelDescription");

            PriceLabel = new Label();
            PriceLabel.SetStyleClass("LabelPrice");

            // Both progress controls start hidden and are shown only for a Timer workout whose
            // content is not yet on the device.
            ProgressBar = new BoxView { IsVisible = false };
            ProgressBar.SetStyleClass("StackLayoutProgressBar");

            ProgressBarBackground = new Image { IsVisible = false };
            ProgressBarBackground.SetStyleClass("StackLayoutBackgroundPrgrs");

            // The command's parameter is set to Model in PageLoadedForWorkout, so OnStartClicked
            // receives the loaded Index.
            StartButton = new Button { Text = Localization.WorkoutLandingPage.StartButton, Command = new AsyncCommand<Index>(OnStartClicked) };
            StartButton.SetStyleClass("ButtonStart");
        }

        /// <summary>
        /// Runs the action at once if the image has finished loading; otherwise it runs it on the
        /// image's next IsLoading change. The handler stays attached, so any later IsLoading change
        /// runs the action again.
        /// </summary>
        protected void WaitForBackgroundImage(Action lambda)
        {
            if(BackgroundImageControl.IsLoading)
            {
                BackgroundImageControl.PropertyChanged += (sender, e) =>
                {
                    if(e.PropertyName == "IsLoading")
                        lambda();
                };
            }
            else
            {
                lambda();
            }
        }

        /// <summary>
        /// Virtual so subclasses can change which labels form the text block; SetupLayout places
        /// whatever stack this returns.
        /// </summary>
        protected virtual StackLayout SetupLabelsLayout()
        {
            StackLayout stackLayoutText = new StackLayout();
            stackLayoutText.StyleClass = new List<string> { "StackLayoutText" };

            stackLayoutText.Children.Add(EscapeTitleLabel);
            stackLayoutText.Children.Add(SubtitleLabel);
            stackLayoutText.Children.Add(SummaryLabel);
            stackLayoutText.Children.Add(DescriptionLabel);

            return stackLayoutText;
        }

        protected override void SetupLayout()
        {
            StackLayout stackLayoutText = SetupLabelsLayout();

            // Children are added back to front, background first, so the text, price, progress bar
            // and button are drawn over the image wherever they share a cell.
            PageLayout.Children.Add(BackgroundImageControl);
            PageLayout.Children.Add(stackLayoutText);
            PageLayout.Children.Add(PriceLabel);
            PageLayout.Children.Add(ProgressBarBackground);
            PageLayout.Children.Add(ProgressBar);
            PageLayout.Children.Add(StartButton);

            Content = PageLayout;
        }

        protected override void SetupToolbar()
        {
            base.SetupToolbar();

            // The star toggle flips Starred locally before the server call. If the server refuses
            // it, the local flag is flipped back and the toolbar is refreshed.
            ToolbarStarButton = new Button
            {
                Command = new Command( async x =>
                {
                    Workout.Starred = !Workout.Starred;
                    var response = await new StarsController().StarWorkout(Workout.Id, Workout.Starred);
                    if (!response.IsSuccessStatusCode)
                        Workout.Starred = !Workout.Starred;
                    // Runs after both success and rollback so the star icon always matches the
                    // flag's final value.
                    UpdateToolbar();
                })
            };
            ToolbarElements.Add(ToolbarStarButton);
        }

        /// <summary>
        /// Animate feeds values from 0 to 1 into the background's opacity, fading it in from the 0
        /// set for Timer workouts; the start button becomes visible only when the animation
        /// finishes.
        /// </summary>
        protected virtual void SplashAnimation()
        {
            WaitForBackgroundImage(() =>
            {
                BackgroundImageControl.Animate("PurchaseAnimation", t => BackgroundImageControl.Opacity = t,
                    finished: (x, y) => StartButton.IsVisible = true);
            });
        }

        protected void UpdateToolbar()
        {
            // The toolbar button may not exist yet and Model may not be an Index, so either case
            // leaves the style unchanged.
            if(ToolbarStarButton != null && Workout != null)
                ToolbarStarButton.StyleClass = new List<String>
                {
                    Workout.Starred ? "ToolbarLayoutButtonFilledToolbarStarButton" : "ToolbarLayoutButtonEmptyToolbarStarButton"
                };
        }

        protected override void OnPageLoaded()
        {
            base.OnPageLoaded();

            // Any other model leaves the labels empty and only refreshes the toolbar.
            if (Model is Index)
                PageLoadedForWorkout();

            UpdateToolbar();
        }

        protected virtual async void PageLoadedForWorkout()
        {
            EscapeTitleLabel.Text = Workout.Title;

            SubtitleLabel.Text = Workout.SubTitle;
            DescriptionLabel.Text = Workout.Description;

            // Default visibility for every workout type; the Timer branch below then hides the
            // start button again.
            StartButton.IsVisible = true;
            PriceLabel.IsVisible = false;
            SummaryLabel.IsVisible = false;

            BackgroundImageControl.SourceFromCache(Workout.LandingImageUrl, "workout_landing_placeholder");
            StartButton.CommandParameter = Model;

            // A Timer workout hides the image and button. If its content is already downloaded,
            // the splash runs now. Otherwise the progress bar is shown and the download reports
            // progress to UpdateProgressBar, which starts the splash once progress reaches 1.
            if (Workout.ItemType == Index.ItemTypeEnum.Timer)
            {
                BackgroundImageControl.Opacity = 0;
                StartButton.IsVisible = false;

                if(!await Workout.ContentDownloaded())
                {
                    ProgressBar.IsVisible = true;
                    ProgressBarBackground.IsVisible = true;
                    // The download is not awaited, so the page finishes loading while progress
                    // callbacks keep arriving.
                    Workout.DownloadContent((progress) => UpdateProgressBar(progress));
                }
                else
                    SplashAnimation();
            }

            UpdateToolbar();

            // Views are tracked only when this page is the top of the navigation stack, so a page
            // that loads while covered is not counted.
            if (Navigation?.NavigationStack?.LastOrDefault() == this)
            {
                var user = Resolver.Resolve<IRuntimeSettingsService>().Session.CurrentUser;
                StatsController.TrackWorkoutEvent(TickHash.OperationNameEnum.View , Workout.Id);
                // The runtime type name is used as the event name, so subclasses report under
                // their own names.
                Resolver.Resolve<IAnalyticsServiceProvider>().TrackEvent(GetType().Name, ToEventDictionary(user.Id, Workout.Id, Workout.CategoryName, Workout.Title));
            }
        }

        /// <summary>
        /// Preview and Video workouts open their pages by workout id only. Every other type, Timer
        /// included, passes the whole Index to WorkoutPage.
        /// </summary>
        protected virtual async Task OnStartClicked(Index workout)
        {
            switch (workout.ItemType)
            {
                case Index.ItemTypeEnum.Preview:
                    await NavigationService.NavigateToAsync<PreviewExercisesPage.IntentType, PreviewExercisesPage>(new PreviewExercisesPage.IntentType { WorkoutId = workout.Id }, true);
                    break;
                case Index.ItemTypeEnum.Video:
                    await NavigationService.NavigateToAsync<PreviewExercisesPage.IntentType, VideoWorkoutPage>(new PreviewExercisesPage.IntentType { WorkoutId = workout.Id }, true);
                    break;
                default:
                    await NavigationService.NavigateToAsync<Index, WorkoutPage>(workout, true);
                    break;
            }
        }

        protected virtual void UpdateProgressBar(double progress)
        {
            // Progress is a fraction from 0 to 1 of the page width less 60. For example, a width
            // of 360 and progress 0.5 give 0.5 × 300 = 150.
            ProgressBar.WidthRequest = progress * (Width - 60);

            // At completion both progress controls are hidden and the splash fades the image in,
            // which then reveals the start button.
            if (progress >= 1)
            {
                ProgressBar.IsVisible = false;
                ProgressBarBackground.IsVisible = false;
                SplashAnimation();
            }
        }

        /// <summary>
        /// Builds the analytics payload with ids turned into strings; category name and title are
        /// stored as given, even if null.
        /// </summary>
        public IDictionary<string, string> ToEventDictionary(long userId, long workoutId, string workoutCategoryName, string workoutTitle)
        {
            var result = new Dictionary<string, string>();
            result["workout_id"] = workoutId.ToString();
            result["workout_category_name"] = workoutCategoryName;
            result["workout_title"] = workoutTitle;
            result["user_id"] = userId.ToString();
            return result;
        }
    }
}
