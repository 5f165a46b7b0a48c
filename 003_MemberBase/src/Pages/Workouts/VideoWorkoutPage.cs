/*
 * Plays a workout's video in a looping view above a scrollable area that holds its title, subtitle
 * and description. The page reuses PreviewExercisesPage's intent type but always fetches the
 * workout by id. LoadPageAsync stores the workout in Model, and OnPageLoaded copies Model into the
 * labels, the star button style and the video URLs. The loading, loaded and failed layouts swap
 * only the children of BottomLayout, so the video view stays in place. Playback status changes
 * send a Start stat, and they send a WorkoutEnd stat with the percentage seen once the page has
 * disappeared. Two static flags decide which toolbar buttons SetupToolbar adds.
 */
using System;
using System.Threading.Tasks;
using App.Platform.Ioc;
using Xamarin.Forms;
using App.Platform.Forms;
using App.Platform.Forms.Pages;
using App.Platform.Forms.Controls;
using App.Platform.Forms.Helpers;
using App.Platform.Utils;
using App.Platform.Api.Controllers.Stats;
using Member.Base.Api.Controllers.Media;
using Member.Base.Api.Controllers.Tags;

namespace Member.Base.Pages.Workouts
{
    [Provides(typeof(VideoWorkoutPage))]
    public class VideoWorkoutPage : AsyncContentPageWithIntent<PreviewExercisesPage.IntentType>
    {
        /// <summary>
        /// These flags are shared by every instance and are read in SetupToolbar, so they must be
        /// set before a page builds its toolbar.
        /// </summary>
        public static bool ShouldShowStarButtonInToolbar = false;
        public static bool ShouldShowReadFilterInToolbar = false;

        public SmartVideoView VideoView { get; set; } = new SmartVideoView
        {
            IsLoopEnabled = true,
        };

        public VideoWorkoutPage()
        {
            // Keeps the display awake while the workout video plays.
            ShouldKeepScreenActive = true;
        }

        public StackLayout BottomLayout { get; set; }
        public BoxView Separator { get; set; }
        public ScrollView BottomScrollView { get; set; }

        public Label TitleLabel { get; set; }
        public Label SubtitleLabel { get; set; }
        public Label DescriptionLabel { get; set; }

        /// <summary>
        /// This is only created on iOS when the star button is shown; ToggleStarred checks it for
        /// null before toggling the loading state.
        /// </summary>
        public LoadingStackLayout ToolbarStarButtonLoadingStackLayout { get; set; }

        protected Api.Models.Serialize.Workout.Show Model { get; set; }

        /// <summary>
        /// OnDisappearing sets this flag, and PlaybackStatusChanged sends WorkoutEnd only when it
        /// is true.
        /// </summary>
        private bool _isClose = false;
        protected override async void OnDisappearing()
        {
            // The flag is set before the awaited Pause, so any status change raised after this
            // point sees the page as closed.
            _isClose = true;
            await VideoView.Pause();
            base.OnDisappearing();
        }

        private void PlaybackStatusChanged(VideoNetworksStatus status)
        {
            // Each transition to Playing sends another Start event, including a resume after a
            // pause.
            if (status == VideoNetworksStatus.Playing)
            {
                StatsController.TrackWorkoutEvent(Brasalia.Core.Api.Models.Stats.Create.Request.TickHash.OperationNameEnum.Start, Model.Id);
            }
            else if (status == VideoNetworksStatus.Ended)
            {
                if (_isClose)
                {
                    // The cast truncates: a Percent of 0.734 gives 73.
                    var percentSeen = (int) (VideoView.Percent * 100);
                    StatsController.TrackWorkoutEvent(Brasalia.Core.Api.Models.Stats.Create.Request.TickHash.OperationNameEnum.WorkoutEnd, Model.Id, percentSeen);
                }
            }
        }

        protected override void SetupControls()
        {
            base.SetupControls();

            TitleLabel = new Label();
            TitleLabel.SetStyleClass("StackLayoutLabelTitleLabel");

            SubtitleLabel = new Label();

            DescriptionLabel = new Label();
            DescriptionLabel.SetStyleClass("StackLayoutLabelDescriptionLabel");

            BottomLayout = new StackLayout();
            BottomLayout.SetStyleClass("StackLayoutStackLayoutText");

            BottomScrollView = new ScrollView
            {
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            VideoView.VerticalOptions = LayoutOptions.Start;
            // The subscription is made on the single VideoView instance, so all playback tracking
            // goes through this handler.
            VideoView.StatusChanged += PlaybackStatusChanged;
        }

        protected override void SetupLayout()
        {
            base.SetupLayout();

            BottomScrollView.Content = BottomLayout;

            Separator = new BoxView();
            Separator.SetStyleClass("Separator");

            var layout = new StackLayout
            {
                Spacing = -10,
                Children = {
                    VideoView,
                    Separator,
                    BottomScrollView,
                }
            };

            Content = layout;

            if (Content is StackLayout StackLayout)
            {
                // The video height is recomputed on every layout change, so it follows width
                // changes such as a rotation.
                StackLayout.LayoutChanged += OnRootStackLayoutChanged;
            }
        }

        protected void OnRootStackLayoutChanged(object sender, EventArgs e)
        {
            if (Content is Layout<View> contentLayout)
            {
                // This keeps a 16:9 ratio of the usable width; for example, a width of 375 with no
                // padding gives 375 / 16 * 9 = 210.9375.
                VideoView.HeightRequest = (contentLayout.Width - contentLayout.Padding.Left - contentLayout.Padding.Right) / 16 * 9;
            }
        }

        protected override void OnPageLoaded()
        {
            base.OnPageLoaded();

            // Model is null when the response held no workout, and then the controls keep their
            // previous contents.
            if (Model == null) return;

            TitleLabel.Text = Model.Title;
            SubtitleLabel.Text = Model.SubTitle;
            DescriptionLabel.Text = Model.Description;

            if (ToolbarStarButton != null)
            {
                // The filled or empty style mirrors Model.Starred; ToggleStarred calls this method
                // again after a successful toggle.
                var style = Model.Starred ? "ToolbarLayoutButtonFilledToolbarStarButton" : "ToolbarLayoutButtonEmptyToolbarStarButton";
                ToolbarStarButton.StyleClass = new string[] { style };
            }

            VideoView.ThumbnailUrl = Model.LandingImageUrl;
            VideoView.Url = Model.VideoUrl;
        }

        protected override void SetupLoadingLayout()
        {
            // Only the lower area is swapped, while the video view above it stays.
            BottomLayout.Children.Clear();
            BottomLayout.Children.Add(ActivityIndicator);
        }
        protected override void SetupLoadedLayout()
        {
            BottomLayout.Children.Clear();

            BottomLayout.Children.Add(new StackLayout
            {
                Children = {
                        TitleLabel,
                        SubtitleLabel,
                    }
            });

            BottomLayout.Children.Add(new StackLayout
            {
                Children = {
                        DescriptionLabel,
                    }
            });
        }
        protected override void SetupFailedLayout()
        {
            BottomLayout.Children.Clear();
            BottomLayout.Children.Add(PageLoadFailedView);
        }

        protected override async Task LoadPageAsync()
        {
            // Model is set from the response whatever its status; OnPageLoaded returns early when
            // Model is null.
            var response = await new WorkoutsController().ShowAsync(Intent.WorkoutId);

            Model = response.Workout;
        }

        protected override void SetupToolbar()
        {
            base.SetupToolbar();

            // Each button is inserted at index 0, so the read-filter button added after it ends up
            // before the star button.
            if (ShouldShowStarButtonInToolbar)
            {
                ToolbarStarButton = new Button
                {
                    StyleClass = new string[]
                    {
                    "ToolbarLayoutButtonEmptyToolbarStarButton"
                    },
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    Command = new Command(async () =>
                    {
                        await ToggleStarred();
                    })
                };
                // On iOS the button is wrapped so that ToggleStarred can show a loading state
                // while the request runs.
                if (Device.RuntimePlatform == Device.iOS)
                {
                    ToolbarStarButtonLoadingStackLayout = new LoadingStackLayout
                    {
                        Children = {
                            ToolbarStarButton,
                        }
                    };
                    ToolbarElements.Insert(0, ToolbarStarButtonLoadingStackLayout);
                }
                else
                    ToolbarElements.Insert(0, ToolbarStarButton);
            }
            if (ShouldShowReadFilterInToolbar)
            {
                var button = new Button
                {
                    StyleClass = new string[]
                    {
                    "ToolbarLayoutButtonReadFilterReadButton"
                    }
                };
                ToolbarElements.Insert(0, button);
            }
        }

        protected async Task ToggleStarred()
        {
            if (Model == null) return;
            if (ToolbarStarButtonLoadingStackLayout != null)
                ToolbarStarButtonLoadingStackLayout.IsLoading = true;
            // The request sends the inverted state, but the local flag flips only after the
            // request succeeds.
            var request = await new StarsController().StarWorkout(Model.Id, !Model.Starred);
            if (ToolbarStarButtonLoadingStackLayout != null)
                ToolbarStarButtonLoadingStackLayout.IsLoading = false;
            if (request.IsSuccessStatusCode)
            {
                Model.Starred = !Model.Starred;
                // Calling this reapplies the star style, and it also resets the labels and the
                // video URLs from Model.
                OnPageLoaded();
            }
        }
    }
}
