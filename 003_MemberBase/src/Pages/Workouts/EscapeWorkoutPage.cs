/*
 * Runs a timed workout on screen. SetupControls creates every control, and SetupLayout and
 * SetupBottomLayout place them with RelativeLayout constraints below a 16:9 video area, so those
 * layout methods depend on SetupControls having run first. While the page loads, OnPageLoading
 * shows a loading overlay and OnPageLoaded fills in the workout texts. After that, the
 * WorkoutPlayer events drive the page: each phase handler restyles the bottom area and updates the
 * labels, and the tick handlers refresh the timer and the octagon progress. The page shares
 * currentExerciseVideo, fontScale and the mutable octagon SVG document across these handlers, and
 * UpdateUIVisibility derives most visibility from the player's stopped and paused state.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using App.Platform;
using App.Platform.Commands;
using App.Platform.Extensions;
using App.Platform.Forms;
using App.Platform.Forms.Controls;
using App.Platform.Forms.Helpers;
using App.Platform.Ioc;
using App.Platform.Media.Audio;
using App.Platform.Services.SettingsService;
using App.Platform.Utils;
using Member.Base.Api.Models;
using Member.Base.Views;
using Newtonsoft.Json;
using Xamarin.Forms;
using ExcerciseModel = Member.Base.Api.Models.Serialize.Excercise.Show;
using Ioc = App.Platform.Ioc;

namespace Member.Base.Pages.Workouts
{
    [Ioc.XamlRef("WorkoutPage")]
    [Ioc.Provides(typeof(WorkoutPage))]
    public class EscapeWorkoutPage : WorkoutPage
    {
        /// <summary>
        /// Horizontal inset of the big corner buttons. SetupExerciseInfoLayout declares a local
        /// padding of 3 that hides this value inside that method.
        /// </summary>
        protected const double padding = 10;
        /// <summary>
        /// Height of the strip at the very bottom that holds NextExerciseLabel. The button row and
        /// the clock are placed just above it.
        /// </summary>
        protected const double nextExerciseLabelHeight = 30;

        #region Public Properties

        /// <summary>
        /// Normally loops the current exercise's video. Its click command switches it to the
        /// preview video, pauses the workout and shows LearnTheExerciseBanner.
        /// </summary>
        public SmartVideoView VideoView { get; set; }

        public Button StartButton { get; set; }

        public Button PauseButton { get; set; }

        public Button ResumeButton { get; set; }

        public Button StopButton { get; set; }

        public Button PreviewExercisesButton { get; set; }

        public Button SelectTracksButton { get; set; }

        public Button PrevExerciseButton { get; set; }

        public Button NextExerciseButton { get; set; }

        public Label CurrentExerciseLabel { get; set; }

        public Label NextExerciseLabel { get; set; }

        public Label TimerLabel { get; set; }

        public Label ExerciseSectionLabel { get; set; }

        public StackLayout VideoViewStackLayout { get; set; }

        public StackLayout NoVideoLogoImageLayout { get; set; }

        /// <summary>
        /// A scroll view that covers the whole bottom area. ExerciseInfoButton toggles it, and it
        /// is hidden whenever the player is stopped or the exercise has no note.
        /// </summary>
        public View NotesLayout { get; set; }

        /// <summary>
        /// The RelativeLayout built by SetupBottomLayout. Its style class is swapped per phase:
        /// prepare, work, rest, pause and the default.
        /// </summary>
        public View BottomLayout { get; set; }


        public CircleImage NoVideoLogoImage { get; set; }

        public RelativeLayout ExerciseInfoLayout { get; set; }

        /// <summary>
        /// Draws an SVG whose cell fill attributes UpdateOctagonProgressbar rewrites in place to
        /// show progress.
        /// </summary>
        public SvgView OctagonProgressbar { get; set; }


        public Button ExerciseInfoButton { get; set; }

        public StackLayout LabelsLayout { get; set; }

        public EscapeTitleLabel TitleLabel { get; set; }

        public Label SubtitleLabel { get; set; }

        public Label DescriptionLabel { get; set; }

        public Label NotesLabel { get; set; }

        public Label EndLabel { get; set; }

        public Label TimeRemainingLabel { get; set; }

        public Label ClockLabel { get; set; }

        public Image ClockImage { get; set; }

        /// <summary>
        /// Sits inside VideoView and is shown only after the video is tapped. UpdateUIVisibility
        /// hides it again.
        /// </summary>
        public StackLayout LearnTheExerciseBanner { get; set; }

        /// <summary>
        /// A grey overlay with a spinner that is visible between OnPageLoading and OnPageLoaded.
        /// Because it is added last to the bottom layout, it draws over that area.
        /// </summary>
        public StackLayout LoadingStackLayout { get; set; }

        #endregion

        /// <summary>
        /// Index of the exercise whose video or fallback image is shown. -1 means none, so the next
        /// ShowVideoForExercise call always loads. OnStopWorkoutPlayer resets it to -1.
        /// </summary>
        protected int currentExerciseVideo = -1;

        protected static double buttonSize = 90;
        /// <summary>
        /// 0.6 * 90 = 54 units, the side of the previous and next exercise buttons.
        /// </summary>
        protected static double smallButtonSize = 0.6 * buttonSize;
        protected static double defaultOctagonSize = 220;
        /// <summary>
        /// 0.8 * 220 = 176 units. This is the square shared by StartButton, TimerLabel and
        /// EndLabel, which sit centred inside the octagon.
        /// </summary>
        protected double startButtonSize = 0.8 * defaultOctagonSize;
        /// <summary>
        /// Vertical space kept below the octagon for the button row and the next-exercise strip. It
        /// is subtracted both when centring and when sizing the octagon.
        /// </summary>
        protected double octagonBottomPadding = 105;
        /// <summary>
        /// Set as a side effect of every OctagonSize call during layout, and read by
        /// RescaleButtonsAccordingToOctagon. It stays 1 until the first layout pass.
        /// </summary>
        protected double fontScale = 1;
        protected double TimerLabelFontSize = 70;
        /// <summary>
        /// 0.6 * 90 = 54 units, the side of the clock image and of the label drawn over it.
        /// </summary>
        protected static double clockSize = 0.6 * buttonSize;

        #region UI Setup

        /// <summary>
        /// Builds the thin strip under the video: CurrentExerciseLabel fills the strip, and a
        /// square info button sits at its right edge. It reads CurrentExerciseLabel, so it must run
        /// after that label is created.
        /// </summary>
        protected RelativeLayout SetupExerciseInfoLayout()
        {
            var padding = 3;
            ExerciseInfoButton = new Button
            {
                StyleClass = new[] { "ExerciseInfoButton" },
                IsVisible = false,
                Command = new Command(() =>
                {
                    // Only toggles the notes overlay. OnExerciseStartWorkoutPlayer and
                    // UpdateUIVisibility decide whether the button itself is shown.
                    NotesLayout.IsVisible = !NotesLayout.IsVisible;
                }),
            };

            var relativeLayout = new RelativeLayout();
            relativeLayout.SetStyleClass("ExerciseInfo");
            relativeLayout.Children.Add(CurrentExerciseLabel,
                Constraint.RelativeToParent(parent => { return 0; }),
                Constraint.RelativeToParent(parent => { return 0; }),
                Constraint.RelativeToParent(parent => { return parent.Width; }),
                Constraint.RelativeToParent(parent => { return parent.Height; }));

            // The button is a square of side height minus 6. With the strip height of 25 set in
            // SetupLayout, it is 19 units wide at x = width - 22 and y = 3.
            relativeLayout.Children.Add(ExerciseInfoButton,
                Constraint.RelativeToParent(parent => { return parent.Width - (parent.Height - 2 * padding) - padding; }),
                Constraint.RelativeToParent(parent => { return padding; }),
                Constraint.RelativeToParent(parent => { return parent.Height - 2 * padding; }),
                Constraint.RelativeToParent(parent => { return parent.Height - 2 * padding; }));

            return relativeLayout;
        }

        /// <summary>
        /// Caps the octagon at 220 units and shrinks it when the parent is short. For example, a
        /// parent 300 tall gives min(220, 195) = 195, and with FontSizeFactor 1 that sets fontScale
        /// to 195 / 220 ≈ 0.886.
        /// </summary>
        protected double OctagonSize(View parent)
        {
            var result = Math.Min(defaultOctagonSize, parent.Height - octagonBottomPadding);
            // This runs inside the layout constraints, so fontScale follows the latest layout pass
            // and not a fixed value.
            fontScale = result / defaultOctagonSize / Resolver.Resolve<IDevice>().FontSizeFactor;
            return result;
        }

        /// <summary>
        /// Places a 90-unit square button 10 units from the left, with its bottom edge resting on
        /// the next-exercise strip. Several buttons share this slot, and visibility picks the one
        /// shown.
        /// </summary>
        protected void AddLeftButton(RelativeLayout relativeLayout, Button button)
        {
            relativeLayout.Children.Add(button,
                Constraint.RelativeToParent(parent => { return padding; }),
                Constraint.RelativeToParent(parent => { return parent.Height - nextExerciseLabelHeight - buttonSize; }),
                Constraint.RelativeToParent(parent => { return buttonSize; }),
                Constraint.RelativeToParent(parent => { return buttonSize; }));
        }

        /// <summary>
        /// Mirrors AddLeftButton: the square's right edge is 10 units from the parent's right edge,
        /// at the same height.
        /// </summary>
        protected void AddRightButton(RelativeLayout relativeLayout, Button button)
        {
            relativeLayout.Children.Add(button,
                Constraint.RelativeToParent(parent => { return parent.Width - padding - buttonSize; }),
                Constraint.RelativeToParent(parent => { return parent.Height - nextExerciseLabelHeight - buttonSize; }),
                Constraint.RelativeToParent(parent => { return buttonSize; }),
                Constraint.RelativeToParent(parent => { return buttonSize; }));
        }

        /// <summary>
        /// Builds the area under the exercise strip. Children are added in drawing order, so later
        /// ones appear over earlier ones: the clock, octagon and centre labels come first, then the
        /// notes overlay, then the buttons, and the loading overlay last. The octagon and the
        /// StartButton/TimerLabel/EndLabel square are centred horizontally and centred vertically
        /// within the height minus octagonBottomPadding.
        /// </summary>
        protected virtual View SetupBottomLayout()
        {
            var relativeLayout = new RelativeLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                StyleClass = new[] { "StackLayoutRelativeLayoutBottom" },
            };

            relativeLayout.Children.Add(NextExerciseLabel,
                Constraint.RelativeToParent(p => { return 0; }),
                Constraint.RelativeToParent(p => { return p.Height - nextExerciseLabelHeight; }),
                Constraint.RelativeToParent(p => { return p.Width; }),
                Constraint.RelativeToParent(p => { return nextExerciseLabelHeight; })
            );

            // Splits the space between the two big buttons into three equal gaps around the two
            // small buttons; the 20 is twice the padding. With width 400, the gap is (400 - 20 -
            // 180 - 108) / 3 ≈ 30.67. That puts index 0 at x ≈ 130.67 and index 1 at x ≈ 215.33,
            // which leaves the same 30.67 before the right button at x = 300.
            Func<int, Func<RelativeLayout, double>> smallButtonX = (int index) => (RelativeLayout parent) => {
                var smallPadding = (parent.Width - 20 - 2 * buttonSize - 2 * smallButtonSize) / 3;
                return padding + buttonSize + smallPadding + index * (smallPadding + smallButtonSize);
            };

            // background logo for octagon
            relativeLayout.Children.Add(ClockImage,
                Constraint.RelativeToParent(p => { return 0.5 * (p.Width - clockSize); }),
                Constraint.RelativeToParent(p => {
                    // Centres the clock vertically on the big button row, whose centre is 30 + 45
                    // units above the bottom.
                    return p.Height - nextExerciseLabelHeight - 0.5 * buttonSize - 0.5 * clockSize;
                }),
                Constraint.RelativeToParent(p => { return clockSize; }),
                Constraint.RelativeToParent(p => { return clockSize; })
            );

            // ClockLabel for octagon
            relativeLayout.Children.Add(ClockLabel,
                Constraint.RelativeToParent(p => { return 0.5 * (p.Width - clockSize); }),
                Constraint.RelativeToParent(p => {
                    // The label uses the same square as the clock image, moved 3 units lower.
                    return p.Height - nextExerciseLabelHeight - 0.5 * buttonSize - 0.5 * clockSize + 3;
                }),
                Constraint.RelativeToParent(p => { return clockSize; }),
                Constraint.RelativeToParent(p => { return clockSize; })
            );

            // Octagon progress bar
            relativeLayout.Children.Add(OctagonProgressbar,
                Constraint.RelativeToParent(p => { return 0.5 * (p.Width - OctagonSize(p)); }),
                Constraint.RelativeToParent(p => { return 0.5 * (p.Height - OctagonSize(p) - octagonBottomPadding); }),
                Constraint.RelativeToParent(p => {return OctagonSize(p); }),
                Constraint.RelativeToParent(p => {return OctagonSize(p); })
            );

            // Start Button during workout
            relativeLayout.Children.Add(TimerLabel,
                Constraint.RelativeToParent(p => { return 0.5 * (p.Width - startButtonSize); }),
                Constraint.RelativeToParent(p => { return 0.5 * (p.Height - startButtonSize - octagonBottomPadding); }),
                Constraint.RelativeToParent(p => { return startButtonSize; }),
                Constraint.RelativeToParent(p => { return startButtonSize; })
            );

            // End Label
            relativeLayout.Children.Add(EndLabel,
                Constraint.RelativeToParent(p => { return 0.5 * (p.Width - startButtonSize); }),
                Constraint.RelativeToParent(p => { return 0.5 * (p.Height - startButtonSize - octagonBottomPadding); }),
                Constraint.RelativeToParent(p => { return startButtonSize; }),
                Constraint.RelativeToParent(p => { return startButtonSize; })
            );

            // Spans the full width and fills the upper half of the centre square, starting at the
            // same top as StartButton.
            relativeLayout.Children.Add(ExerciseSectionLabel,
                Constraint.RelativeToParent(p => { return 0; }),
                Constraint.RelativeToParent(p => { return 0.5 * (p.Height - startButtonSize - octagonBottomPadding); }),
                Constraint.RelativeToParent(p => { return p.Width; }),
                Constraint.RelativeToParent(p => { return 0.5 * startButtonSize ; })
            );

            // Starts at the vertical centre of the octagon area and fills the half below it, so it
            // pairs with ExerciseSectionLabel above.
            relativeLayout.Children.Add(TimeRemainingLabel,
                Constraint.RelativeToParent(p => { return 0; }),
                Constraint.RelativeToParent(p => { return 0.5 * (p.Height - octagonBottomPadding); }),
                Constraint.RelativeToParent(p => { return p.Width; }),
                Constraint.RelativeToParent(p => { return 0.5 * startButtonSize ; })
            );

            // The notes panel has bottom padding of half the start button size (88 units) below
            // the note text.
            NotesLayout = new ScrollView
            {
                IsVisible = false,
                StyleClass = new[] { "NotesLayout" },
                Content = new StackLayout
                {
                    StyleClass = new[] { "NotesLayoutStackLayout" },
                    Padding = new Thickness(0, 0, 0, startButtonSize / 2),
                    Children =
                    {
                        new Label
                        {
                            // A localized title followed by a colon, shown above the note text.
                            StyleClass = new[] { "NotesLayoutNotesTitle" },
                            Text = $"{Localization.WorkoutPage.Note}:"
                        },
                        NotesLabel
                    }
                }
            };

            // Fills the whole bottom area. It is added after the octagon and labels, so it covers
            // them, but before the buttons, so they stay on top.
            relativeLayout.Children.Add(NotesLayout,
                Constraint.RelativeToParent(p => { return 0; }),
                Constraint.RelativeToParent(p => { return 0; }),
                Constraint.RelativeToParent(p => { return p.Width; }),
                Constraint.RelativeToParent(p => { return p.Height; }));

            // All three share the left slot. UpdateUIVisibility shows the preview button only when
            // stopped, and Pause or Resume only while running, depending on IsPaused.
            AddLeftButton(relativeLayout, PreviewExercisesButton);
            AddLeftButton(relativeLayout, PauseButton);
            AddLeftButton(relativeLayout, ResumeButton);

            // These share the right slot: track selection shows when stopped, and Stop shows while
            // running.
            AddRightButton(relativeLayout, SelectTracksButton);
            AddRightButton(relativeLayout, StopButton);

            // Uses the first of the two slots between the big buttons, centred vertically on the
            // big button row.
            relativeLayout.Children.Add(PrevExerciseButton,
                Constraint.RelativeToParent(smallButtonX(0)),
                Constraint.RelativeToParent(p => { return p.Height - nextExerciseLabelHeight - 0.5 * buttonSize - 0.5 * smallButtonSize; }),
                Constraint.RelativeToParent(p => { return smallButtonSize; }),
                Constraint.RelativeToParent(p => { return smallButtonSize; })
            );

            // Uses the second slot, to the right of PrevExerciseButton.
            relativeLayout.Children.Add(NextExerciseButton,
                Constraint.RelativeToParent(smallButtonX(1)),
                Constraint.RelativeToParent(p => { return p.Height - nextExerciseLabelHeight - 0.5 * buttonSize - 0.5 * smallButtonSize; }),
                Constraint.RelativeToParent(p => { return smallButtonSize; }),
                Constraint.RelativeToParent(p => { return smallButtonSize; })
            );

            // Occupies the same square as TimerLabel and EndLabel. UpdateUIVisibility and
            // OnDoneWorkoutPlayer keep only one of the three visible.
            relativeLayout.Children.Add(StartButton,
                Constraint.RelativeToParent(p => { return 0.5 * (p.Width - startButtonSize); }),
                Constraint.RelativeToParent(p => { return 0.5 * (p.Height - startButtonSize - octagonBottomPadding); }),
                Constraint.RelativeToParent(p => { return startButtonSize; }),
                Constraint.RelativeToParent(p => { return startButtonSize; })
            );

            // Added last so it lies over everything in this layout. Because InputTransparent is
            // false, it takes touches while it is visible.
            relativeLayout.Children.Add(LoadingStackLayout,
                Constraint.RelativeToParent(p => { return 0; }),
                Constraint.RelativeToParent(p => { return 0; }),
                Constraint.RelativeToParent(p => { return p.Width; }),
                Constraint.RelativeToParent(p => { return p.Height; })
            );

            return relativeLayout;
        }

        /// <summary>
        /// Creates every control the layout methods place. The base setup runs first, and
        /// SetupExerciseInfoLayout is called only after CurrentExerciseLabel exists.
        /// </summary>
        protected override void SetupControls()
        {
            base.SetupControls();

            StartButton = new Button
            {
                Text = Localization.WorkoutPage.StartButton,
                StyleClass = new[] { "StartWorkoutButton" },
                Command = new Command(StartWorkout)
            };

            PauseButton = new Button
            {
                Text = Localization.WorkoutPage.PauseButton,
                StyleClass = new[] { "PauseWorkoutButton" },
                Command = new Command(PauseWorkout),
            };

            ResumeButton = new Button
            {
                Text = Localization.WorkoutPage.ResumeButton,
                StyleClass = new[] { "ResumeWorkoutButton" },
                Command = new Command(ResumeWorkout),
            };

            StopButton = new Button
            {
                Text = Localization.WorkoutPage.StopButton,
                StyleClass = new[] { "StopWorkoutButton" },
                Command = new Command(StopWorkout),
            };

            PreviewExercisesButton = new Button
            {
                StyleClass = new[] { "PreviewExercisesButton" },
                Command = new AsyncCommand(async () =>
                {
                    // Opens the exercise preview page with the current workout model.
                    await NavigationService.NavigateToAsync<PreviewExercisesPage.IntentType, PreviewExercisesPage>(new PreviewExercisesPage.IntentType { Workout = Model }, true);
                }),
            };

            // The resulting selection comes back through OnTracksSelected, which updates this
            // button's text.
            SelectTracksButton = new Button
            {
                StyleClass = new[] { "SelectTracksButton" },
                Command = new Command(() => OnPickMusicTracksClicked()),
            };

            PrevExerciseButton = new Button
            {
                StyleClass = new[] { "PrevExerciseButton" },
                Text = Localization.WorkoutPage.PrevExerciseButton,
                Command = new Command(PrevExercise),
            };

            NextExerciseButton = new Button
            {
                StyleClass = new[] { "NextExerciseButton" },
                Text = Localization.WorkoutPage.NextExerciseButton,
                Command = new Command(NextExercise),
            };

            NextExerciseLabel = new Label
            {
                StyleClass = new[] { "NextExerciseLabel" },
            };

            ExerciseSectionLabel = new Label
            {
                StyleClass = new[] { "ExerciseSectionButton" },
            };

            TimerLabel = new Label
            {
                StyleClass = new[] { "TimerWorkoutLabel" },
            };

            CurrentExerciseLabel = new Label
            {
                StyleClass = new[] { "CurrentExerciseLabel" },
            };

            VideoView = new SmartVideoView
            {
                Autoplay = true,
                InputTransparent = true,
                VideoViewClickCommand = new Command(() =>
                {
                    // Uses the preview video's PlayerUrl when it has one, otherwise the loop
                    // video's. It indexes by the player's current exercise, so it needs a player
                    // to exist.
                    if (Model.Excercises[WorkoutPlayer.CurrentExerciseIndex].PreviewVideo.PlayerUrl != null)
                    {
                        VideoView.Url = Model.Excercises[WorkoutPlayer.CurrentExerciseIndex].PreviewVideo.PlayerUrl;
                    }
                    else
                    {
                        VideoView.Url = Model.Excercises[WorkoutPlayer.CurrentExerciseIndex].LoopVideo.PlayerUrl;
                    }

                    // The workout pauses so the user can watch. The banner stays visible until the
                    // next UpdateUIVisibility call, for example on resume.
                    PauseWorkout();

                    LearnTheExerciseBanner.IsVisible = true;
                }),
            };

            NoVideoLogoImage = new CircleImage();
            NoVideoLogoImage.SetStyleClass("NoVideoLogoImage");

            // A white box with 45 units of side padding that holds the exercise image. It is shown
            // when the exercise has no loop video file.
            NoVideoLogoImageLayout = new StackLayout
            {
                Padding = new Thickness(45, 0, 45, 0),
                BackgroundColor = Color.White,
                Children =
                {
                    NoVideoLogoImage
                }
            };

            // Taps run OnShowPreviewImage, whose body is empty.
            NoVideoLogoImage.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(OnShowPreviewImage),
            });

            TitleLabel = new EscapeTitleLabel();

            SubtitleLabel = new Label();
            SubtitleLabel.SetStyleClass("TextLabelSubtitle");

            DescriptionLabel = new Label();
            DescriptionLabel.SetStyleClass("TextLabelDescription");

            NotesLabel = new Label();
            NotesLabel.SetStyleClass("NotesLayoutNotesValue");

            // Title, subtitle and description of the workout. UpdateUIVisibility shows them only
            // while the player is stopped.
            LabelsLayout = new StackLayout()
            {
                StyleClass = new[] { "StackLayoutStackLayoutVideoViewStackLayoutText" },
                Children =
                {
                    TitleLabel,
                    SubtitleLabel,
                    DescriptionLabel
                }
            };

            // The video, the fallback image and the workout texts share this area, and visibility
            // settles which of them shows.
            VideoViewStackLayout = new StackLayout()
            {
                StyleClass = new[] { "StackLayoutStackLayoutVideoView" },
                Children =
                {
                    VideoView,
                    NoVideoLogoImageLayout,
                    LabelsLayout,
                }
            };

            LearnTheExerciseBanner = new StackLayout()
            {
                StyleClass = new[] { "TextLabelDescriptionLayout" },
                Children = {
                    new Label()
                    {
                        StyleClass = new[] { "LearnTheExerciseLabel" },
                        Text = Localization.WorkoutPage.LearnExercice,
                    }
                }
            };

            // Added as a child of the video view, so the banner appears over the video.
            VideoView.Children.Add(LearnTheExerciseBanner);

            ExerciseInfoLayout = SetupExerciseInfoLayout();

            // Loaded once per page. UpdateOctagonProgressbar then edits this XDocument in place
            // instead of reloading it.
            var stream = ResourceHelper.LoadStreamFromResource("OctagonProgressbar.svg");
            var sourceXml = XDocument.Load(stream);
            OctagonProgressbar = new SvgView
            {
                SourceXml = sourceXml,
                Aspect = Aspect.AspectFit,
                HasShadow = false,
            };

            EndLabel = new Label
            {
                StyleClass = new[] { "BottomLabelEnd" },
                Text = Localization.WorkoutPage.End,
            };

            TimeRemainingLabel = new Label();
            TimeRemainingLabel.SetStyleClass("TimeRemainingLabel");

            ClockLabel = new Label();
            ClockLabel.SetStyleClass("ClockLabel");

            ClockImage = new Image();
            ClockImage.SetStyleClass("ClockImage");

            LoadingStackLayout = new StackLayout
            {
                Children =
                {
                    new ActivityIndicator
                    {
                        IsEnabled = true,
                        IsRunning = true,
                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                        Margin = 100,
                        WidthRequest = 100,
                        HeightRequest = 100,
                        Scale = 3,
                    }
                },
                BackgroundColor = Color.FromRgba(200, 200, 200, 200),
                IsVisible = false,
                InputTransparent = false,
            };
        }

        /// <summary>
        /// Stacks three parts: the video area, the exercise strip (wrapped in a Grid) and the
        /// bottom area. Their heights are set on every size change.
        /// </summary>
        protected override void SetupLayout()
        {
            base.SetupLayout();

            BottomLayout = SetupBottomLayout();

            Content = new StackLayout
            {
                StyleClass = new[] { "PageStackLayout" },
                Children = {
                    VideoViewStackLayout,
                    new Grid()
                    {
                        Children =
                        {
                            ExerciseInfoLayout,
                        }
                    },
                    BottomLayout,
                },
            };

            // Example: content 360 wide and 640 tall with no padding gives a video height of 360 /
            // 16 * 9 = 202.5. The exercise strip is 25, so the bottom area gets 640 - 202.5 - 25 =
            // 412.5.
            Content.SizeChanged += (object sender, EventArgs e) => {
                var contentStackLayout = Content as StackLayout;
                // A 16:9 ratio video view
                VideoView.HeightRequest = (contentStackLayout.Width - contentStackLayout.Padding.Left - contentStackLayout.Padding.Right) / 16 * 9;
                // The container, the fallback box and the image all take the video height, so
                // switching between video and image keeps the layout the same size.
                VideoViewStackLayout.HeightRequest = VideoView.HeightRequest;
                NoVideoLogoImageLayout.HeightRequest = VideoView.HeightRequest;

                NoVideoLogoImage.HeightRequest = VideoView.HeightRequest;

                ExerciseInfoLayout.HeightRequest = 25;

                // Remainder of screen height
                BottomLayout.HeightRequest = contentStackLayout.Height - VideoViewStackLayout.HeightRequest - ExerciseInfoLayout.HeightRequest;
            };
        }

        /// <summary>
        /// Sizes the text of the centre square from fontScale. On iOS with fontScale 0.886, the
        /// button text is round(52 * 0.886) = 46, the timer is round(70 * 0.886) = 62 and the end
        /// label is 46. On other platforms the button base is 44 instead of 52.
        /// </summary>
        protected virtual void RescaleButtonsAccordingToOctagon()
        {
            // rescale button to the octagon
            var buttonFontSize = Math.Round((Device.RuntimePlatform == Device.iOS ? 52 : 44) * fontScale);
            // This scaling happens after rounding, so a Spanish size such as 46 becomes 36.8.
            if (Localization.CurrentLanguageCode == "ES")
                buttonFontSize *= 0.8; // counterbalance Spanish giving the illusion of being a bit bigger because of the support of accents
            StartButton.FontSize = buttonFontSize;
            TimerLabel.FontSize = Math.Round(TimerLabelFontSize * fontScale);
            EndLabel.FontSize = Math.Round(52 * fontScale);
        }

        #endregion

        #region Page Lifecycle

        /// <summary>
        /// Shows the loading overlay, then resets the octagon and the font sizes before any workout
        /// data is shown.
        /// </summary>
        protected override void OnPageLoading()
        {
            base.OnPageLoading();

            LoadingStackLayout.IsVisible = true;


            // This player is created with no workout only to be subscribed and stopped at once.
            WorkoutPlayer = new WorkoutPlayer(null);

            // NOTE:
            // We need this intermediate pattern because subscribing to
            // events automatically starts the workout player:

            // Since the Workout is not set yet,
            // EscapeWorkoutPage.OnExerciseStartWorkoutPlayer() would be called with
            // an inconsistent Workout and WorkoutExercise
            // (see WorkoutPlayer.OnStart)

            SubscribeToWorkoutPlayerEvents(WorkoutPlayer);
            // Stop is called while WorkoutPlayer still refers to this instance, so any handler
            // raised by it reads a non-null player. The field is then cleared, leaving the page
            // with no player, while the handlers stay attached to the discarded instance.
            WorkoutPlayer.Stop();
            WorkoutPlayer = null;

            // With isStart, the progress value is ignored and cells are highlighted by whole
            // minutes of the total time. If Model is not set yet, that count is 0.
            UpdateOctagonProgressbar(0, true);

            // Rescale button to octagon.
            RescaleButtonsAccordingToOctagon();
        }

        /// <summary>
        /// Fills the workout texts only when a model is present. The octagon reset and the hiding
        /// of the loading overlay run in either case.
        /// </summary>
        protected override void OnPageLoaded()
        {
            if (Model != null)
            {
                RescaleButtonsAccordingToOctagon();

                TitleLabel.Text = Model.Title;
                SubtitleLabel.Text = Model.SubTitle;
                DescriptionLabel.Text = Model.Description;
                // Whole minutes of the total time, for example 1800 seconds gives "30". A null
                // TotalTime gives an empty string.
                ClockLabel.Text = (Model.TotalTime / 60)
                    .ToString();
                ExerciseSectionLabel.Text = Model.Title;

                // The preview button's text is the number of exercises in the workout.
                PreviewExercisesButton.Text = Model.Excercises.Count.ToString();
            }

            UpdateOctagonProgressbar(0, true);

            LoadingStackLayout.IsVisible = false;

            base.OnPageLoaded();
        }

        /// <summary>
        /// Derives most control visibility from IsStopped and IsPaused. CurrentExercise is read
        /// only when the player is not stopped, because each &amp;&amp; stops early. WorkoutPlayer
        /// must be non-null when this runs.
        /// </summary>
        protected virtual void UpdateUIVisibility()
        {

            LabelsLayout.IsVisible = WorkoutPlayer.IsStopped;
            // While running, the video shows when the loop video has a local file URL; otherwise
            // the fallback image shows.
            VideoView.IsVisible = !WorkoutPlayer.IsStopped && WorkoutPlayer.CurrentExercise.LoopVideo.FileUrl != null;
            NoVideoLogoImageLayout.IsVisible = !WorkoutPlayer.IsStopped && WorkoutPlayer.CurrentExercise.LoopVideo.FileUrl == null;

            LearnTheExerciseBanner.IsVisible = false;
            StartButton.IsVisible = WorkoutPlayer.IsStopped;
            TimerLabel.IsVisible = !WorkoutPlayer.IsStopped;
            // Always hidden here. OnDoneWorkoutPlayer shows it again after calling this method.
            EndLabel.IsVisible = false;

            // Only the stopped case is forced here. While running, OnExerciseStartWorkoutPlayer
            // decides the info button from the exercise's note.
            if (WorkoutPlayer.IsStopped)
            {
                NotesLayout.IsVisible = false;
                ExerciseInfoButton.IsVisible = false;
            }


            PreviewExercisesButton.IsVisible = WorkoutPlayer.IsStopped;
            SelectTracksButton.IsVisible = WorkoutPlayer.IsStopped;

            ResumeButton.IsVisible = !WorkoutPlayer.IsStopped && WorkoutPlayer.IsPaused;
            PauseButton.IsVisible = !WorkoutPlayer.IsStopped && !WorkoutPlayer.IsPaused;
            StopButton.IsVisible = !WorkoutPlayer.IsStopped;
            ClockLabel.IsVisible = WorkoutPlayer.IsStopped;
            ClockImage.IsVisible = WorkoutPlayer.IsStopped;

            PrevExerciseButton.IsVisible = !WorkoutPlayer.IsStopped;
            NextExerciseButton.IsVisible = !WorkoutPlayer.IsStopped;
        }

        #endregion

        #region UI Events

        /// <summary>
        /// Attaches one handler per player event, then adds the base class's music callbacks to the
        /// same player.
        /// </summary>
        protected override void SubscribeToWorkoutPlayerEvents(WorkoutPlayer workoutPlayer)
        {
            workoutPlayer.OnStart += OnStartWorkoutPlayer;
            workoutPlayer.OnPause += OnPauseWorkoutPlayer;
            workoutPlayer.OnResume += OnResumeWorkoutPlayer;
            workoutPlayer.OnStop += OnStopWorkoutPlayer;
            workoutPlayer.OnDone += OnDoneWorkoutPlayer;
            workoutPlayer.OnExerciseStart += OnExerciseStartWorkoutPlayer;
            workoutPlayer.OnPrepare += OnPrepareWorkoutPlayer;
            workoutPlayer.OnPrepareTick += OnPrepareTickWorkoutPlayer;
            workoutPlayer.OnWork += OnWorkWorkoutPlayer;
            workoutPlayer.OnWorkTick += OnWorkTickWorkoutPlayer;
            workoutPlayer.OnRest += OnRestWorkoutPlayer;
            workoutPlayer.OnRestTick += OnRestTickWorkoutPlayer;

            SetupWorkoutMusicCallbacks(workoutPlayer);
        }

        /// <summary>
        /// Switches the upper area to the given exercise's loop video, or to its image when there
        /// is no video file. Calls for the index already shown return at once.
        /// </summary>
        protected async Task ShowVideoForExercise(int index)
        {
            if (currentExerciseVideo == index)
            {
                return;
            }

            // The index is recorded before any await, so a second call for the same index made
            // during the delay returns early. OnRestWorkoutPlayer relies on this to preload the
            // next video.
            currentExerciseVideo = index;

            var videoUrl = Model.Excercises[index].LoopVideo.FileUrl;

            if (videoUrl != null)
            {
                VideoView.IsVisible = true;

                if (NoVideoLogoImageLayout != null)
                {
                    NoVideoLogoImageLayout.IsVisible = NoVideoLogoImage.IsVisible = false;
                }

                VideoView.VideoView.Playback.Muted = true;

                // Hack:
                // Restarting the stream after a while seems to fix an issue where the player becomes black
                await Task.Delay(10);

                // Prefers a locally cached copy of the file and falls back to the remote URL.
                var videoCachedUrl = Resolver.Resolve<FileDownloader>().CheckCachedVersionOfFile(videoUrl);
                VideoView.Url = videoCachedUrl ?? videoUrl;

                VideoView.VideoView.Playback.Loop = true;

                // Autoplay would start the new video, so it is paused again if the workout is
                // paused.
                if (WorkoutPlayer.IsPaused)
                {
                    await VideoView.VideoView.PauseAsync();
                }
            }
            else
            {
                VideoView.IsVisible = false;

                if (NoVideoLogoImageLayout != null)
                {
                    NoVideoLogoImageLayout.IsVisible = NoVideoLogoImage.IsVisible = true;
                }

                // Passes the loop video's Url, or the preview video's Url when that is null,
                // together with the current club's image URL when a club is set.
                NoVideoLogoImage.SourceFromCache(Model.Excercises[index].LoopVideo?.Url ?? Model.Excercises[index].PreviewVideo?.Url,
                    Resolver.Resolve<IRuntimeSettingsService>().Session.CurrentClub?.ImageUrl, ImageResolution.Medium);

                // The video is hidden in this branch, and its playback is stopped.
                await VideoView.VideoView.StopAsync();
            }
        }

        protected virtual void LoadNoVideoImage()
        {
        }

        /// <summary>
        /// The seconds argument is the countdown of the current phase. Example: 75 seconds shows
        /// "01:15". The format shows minutes and seconds only, so 3700 seconds also shows "01:40".
        /// </summary>
        protected virtual void SetTimerTime(long seconds)
        {
            var remainingTimeSpan = TimeSpan.FromSeconds(seconds);
            TimerLabel.Text = remainingTimeSpan.ToString(@"mm\:ss", Localization.Culture);

            // Shows the time left in the whole workout, formatted the same way.
            TimeRemainingLabel.Text = string.Format(Localization.WorkoutPage.TimeRemainingPattern, TimeSpan.FromSeconds(WorkoutPlayer.TimeRemaining).ToString(@"mm\:ss", Localization.Culture));

            // Progress is the elapsed share of the total, for example (1200 - 900) / 1200 = 0.25.
            UpdateOctagonProgressbar(((double)(Model.TotalTime - WorkoutPlayer.TimeRemaining) / (double)Model.TotalTime), false);
        }

        /// <summary>
        /// Recolors the cells of the octagon SVG in place. The cells are the children of the root's
        /// first child element, and a missing view, document or element skips the whole update.
        /// </summary>
        protected void UpdateOctagonProgressbar(double progress, bool isStart = false, bool isEnd = false)
        {
            var cells = OctagonProgressbar?.SourceXml?.Root?.Elements()?.FirstOrDefault()?.Elements();
            if (cells != null)
            {
                // Example: with 40 cells and progress 0.25, floor(41 * 0.25) = 10, so cells 0 to 9
                // are highlighted.
                var nOfHighlightedCells = (int)Math.Floor((cells.Count() + 1) * progress);
                if (isStart)
                {
                    // Overrides the progress-based count with one cell per whole minute of total
                    // time, for example 1800 seconds gives 30. A null Model or TotalTime gives 0.
                    nOfHighlightedCells = (int)((Model?.TotalTime).GetValueOrDefault() / 60);
                }
                foreach (var cell in cells)
                {
                    // Cells without an id keep their current fill.
                    var attribute = cell.Attributes("id").FirstOrDefault();
                    if (attribute != null)
                    {
                        int cellNumber;
                        // Cell ids are expected to look like "cell_N". If the suffix does not
                        // parse, cellNumber stays 0, so that cell counts as the first one.
                        int.TryParse(attribute.Value.Substring("cell_".Length), out cellNumber);

                        // Cells numbered below the count get the highlighted fill, and all others
                        // get the dimmed one.
                        string value = cellNumber < nOfHighlightedCells ? "#FF000000" : "#80FFFFFF";
                        // The end state ignores progress and gives every cell the same fill.
                        if (isEnd)
                            value = "#FF979797";
                        var fillAttribute = cell.Attributes("fill").FirstOrDefault();
                        if (fillAttribute != null)
                        {
                            // Only cells that already have a fill attribute are changed. None is
                            // added.
                            fillAttribute.Value = value;
                        }
                    }
                }
                // The document was edited in place, so it is assigned back to SourceXml to pass
                // the edited tree to the view again.
                OctagonProgressbar.SourceXml = OctagonProgressbar.SourceXml;
            }
        }

        #endregion

        #region User Events

        private void OnShowPreviewImage()
        {

        }

        protected virtual void OnStartWorkoutPlayer()
        {
            UpdateUIVisibility();
        }

        /// <summary>
        /// Pauses sounds and the video, refreshes visibility, then switches the bottom area and the
        /// timer to the pause styles.
        /// </summary>
        protected virtual void OnPauseWorkoutPlayer()
        {
            Resolver.Resolve<ISoundPlayer>().PauseAllSounds();
            VideoView.VideoView.PauseAsync();
            UpdateUIVisibility();
            BottomLayout.SetStyleClass("StackLayoutRelativeLayoutBottomPause");
            TimerLabel.SetStyleClass("StackLayoutRelativeLayoutBottomPauseLabelTimer");
        }

        /// <summary>
        /// Resumes sounds and both players, then restores the work style of the bottom area and the
        /// default timer style.
        /// </summary>
        protected virtual void OnResumeWorkoutPlayer()
        {
            Resolver.Resolve<ISoundPlayer>().ResumeAllSounds();
            VideoView.ResumeNonWebViewPlayer();
            VideoView.VideoView.ResumeAsync();
            UpdateUIVisibility();
            BottomLayout.SetStyleClass("StackLayoutRelativeLayoutBottomWork");
            TimerLabel.SetStyleClass("TimerWorkoutLabel");
        }

        /// <summary>
        /// Stops all sounds and the video and returns the page to its pre-start state.
        /// </summary>
        protected virtual void OnStopWorkoutPlayer()
        {
            Resolver.Resolve<ISoundPlayer>().StopAllSounds();
            VideoView.VideoView.StopAsync();

            // Forgets the shown video, so the next start reloads the video for the first exercise.
            currentExerciseVideo = -1;
            UpdateUIVisibility();
            UpdateOctagonProgressbar(0, true);
            CurrentExerciseLabel.Text = "";
            NextExerciseLabel.Text = "";
            // Model is checked because this handler can run before a workout is loaded.
            if (Model != null)
            {
                TimeRemainingLabel.Text = string.Format(Localization.WorkoutPage.TimeRemainingPattern, TimeSpan.FromSeconds(Model.TotalTime ?? 0).ToString(@"mm\:ss", Localization.Culture));
                ExerciseSectionLabel.Text = Model.Title;
            }
            BottomLayout.SetStyleClass("StackLayoutRelativeLayoutBottom");
            TimerLabel.SetStyleClass("TimerWorkoutLabel");

        }
        /// <summary>
        /// The visible updates happen only after the awaited completion sound call and video stop
        /// return.
        /// </summary>
        protected virtual async void OnDoneWorkoutPlayer()
        {
            await Resolver.Resolve<ISoundPlayer>().PlayResourceAsync("Sounds/WorkoutDone.wav");
            await VideoView.VideoView.StopAsync();

            // UpdateUIVisibility gives the stopped layout, and the lines after it replace the
            // start button with the end label.
            UpdateUIVisibility();
            // This full highlight is followed by the isEnd call below, which recolors every cell,
            // so the octagon ends in the uniform end color.
            UpdateOctagonProgressbar(1);
            CurrentExerciseLabel.Text = "";
            NextExerciseLabel.Text = "";
            TimeRemainingLabel.Text = string.Format(Localization.WorkoutPage.TimeRemainingPattern, "00:00");
            StartButton.IsVisible = false;
            TimerLabel.IsVisible = false;
            EndLabel.IsVisible = true;
            // This replaces the empty text set a few lines above.
            NextExerciseLabel.Text = Localization.WorkoutPage.SelectAnother;
            ExerciseSectionLabel.Text = Model.Title;
            BottomLayout.SetStyleClass("StackLayoutRelativeLayoutBottom");
            UpdateOctagonProgressbar(0, false, true);
            // Reports the completed workout after all UI updates are done.
            await Resolver.Resolve<RateMe>().EventWorkoutCompleted();
        }

        /// <summary>
        /// Runs when an exercise begins. It shows that exercise's video first, then updates the
        /// note, the labels and the navigation buttons for that index.
        /// </summary>
        protected virtual async void OnExerciseStartWorkoutPlayer(int index)
        {
            await ShowVideoForExercise(index);
            var currentExercise = this.WorkoutPlayer.Workout.Excercises[index];

            // The info button is shown only for a note with non-whitespace text. Otherwise an open
            // notes panel is closed too.
            ExerciseInfoButton.IsVisible = !string.IsNullOrWhiteSpace(currentExercise.Note);
            if (!ExerciseInfoButton.IsVisible)
                NotesLayout.IsVisible = false;

            NotesLabel.Text = currentExercise.Note;

            CurrentExerciseLabel.Text = currentExercise.Name;
            TimeRemainingLabel.Text = string.Format(Localization.WorkoutPage.TimeRemainingPattern, TimeSpan.FromSeconds(WorkoutPlayer.TimeRemaining).ToString(@"mm\:ss", CultureInfo.InvariantCulture));

            // Example with 5 exercises: index 0 disables Previous; index 4 disables Next and shows
            // the last-exercise text instead of the next name.
            PrevExerciseButton.IsEnabled = index > 0;
            NextExerciseButton.IsEnabled = (index + 1) < WorkoutPlayer.Workout.Excercises.Count;

            if ((index + 1) < WorkoutPlayer.Workout.Excercises.Count)
            {
                NextExerciseLabel.Text = string.Format(Localization.WorkoutPage.NextPattern, this.WorkoutPlayer.Workout.Excercises[index + 1].Name);
            }
            else
            {
                NextExerciseLabel.Text = Localization.WorkoutPage.LastExercise;
            }
        }

        /// <summary>
        /// Passes the exercise's prepare audio URL with null as the second argument, where the work
        /// and rest handlers pass a bundled sound path.
        /// </summary>
        protected virtual void OnPrepareWorkoutPlayer(long session, long cycles)
        {
            PlayWorkoutSound(this.WorkoutPlayer.CurrentExercise.PrepareAudioFileUrl, null);
            ExerciseSectionLabel.Text = Localization.WorkoutPage.Prepare;
            BottomLayout.SetStyleClass("StackLayoutRelativeLayoutBottomPrepare");
        }

        /// <summary>
        /// Each tick first plays the countdown sound check and then refreshes the timer and the
        /// progress.
        /// </summary>
        void OnPrepareTickWorkoutPlayer(long seconds)
        {
            LastThreeSecondsSound(seconds);
            SetTimerTime(seconds);
        }

        /// <summary>
        /// Plays the work sound, then labels the phase. Sets_Reps exercises show their sets and
        /// reps, and other kinds show the generic work text.
        /// </summary>
        protected virtual void OnWorkWorkoutPlayer(long session, long cycles)
        {
            PlayWorkoutSound(this.WorkoutPlayer.CurrentExercise.WorkAudioFileUrl, "Sounds/WorkoutStart.mp3");
            var workout = this.WorkoutPlayer.CurrentExercise;

            if (this.WorkoutPlayer.CurrentExercise.Kind == ExcerciseModel.KindEnum.Sets_Reps)
            {
                // Example: Sessions 3 and Cycles 10 give "Sets 3, Reps: 10", using the localized
                // words.
                string exerciseText = $"{Localization.WorkoutPage.Sets} {workout.Sessions}, {Localization.WorkoutPage.Reps}: {workout.Cycles}";
                if (!string.IsNullOrEmpty(workout.Notes))
                {
                    // Notes go on a separate line above the sets and reps text.
                    exerciseText = $"{workout.Notes}\n{exerciseText}";
                }
                ExerciseSectionLabel.Text = exerciseText;
            }
            else
            {
                ExerciseSectionLabel.Text = Localization.WorkoutPage.Work;
            }
            BottomLayout.SetStyleClass("StackLayoutRelativeLayoutBottomWork");
        }

        /// <summary>
        /// Same tick handling as the prepare phase.
        /// </summary>
        void OnWorkTickWorkoutPlayer(long seconds)
        {
            LastThreeSecondsSound(seconds);
            SetTimerTime(seconds);
        }

        /// <summary>
        /// Besides labelling the rest, on the last rest of an exercise it loads the next exercise's
        /// video ahead of time.
        /// </summary>
        protected virtual async void OnRestWorkoutPlayer(long session, long cycles)
        {
            PlayWorkoutSound(this.WorkoutPlayer.CurrentExercise.RestAudioFileUrl, "Sounds/Rest.mp3");
            ExerciseSectionLabel.Text = Localization.WorkoutPage.Rest;
            BottomLayout.SetStyleClass("StackLayoutRelativeLayoutBottomRest");
            var currentExercise = Model.Excercises[WorkoutPlayer.CurrentExerciseIndex];

            // Matching both counters marks the final rest. For example, with Sessions 3 and Cycles
            // 10 only the call with session 3 and cycles 10 matches.
            if (currentExercise.Sessions == session && currentExercise.Cycles == cycles)
            {
                var index = WorkoutPlayer.CurrentExerciseIndex + 1;

                if (index < Model.Excercises.Count)
                {
                    // When the next exercise then starts, ShowVideoForExercise sees the same index
                    // and returns without reloading.
                    await ShowVideoForExercise(index);
                }
            }
        }

        /// <summary>
        /// Same tick handling as the prepare and work phases.
        /// </summary>
        void OnRestTickWorkoutPlayer(long seconds)
        {
            LastThreeSecondsSound(seconds);
            SetTimerTime(seconds);
        }

        /// <summary>
        /// Shows the number of selected tracks, for example "3", or a music note when none are
        /// selected.
        /// </summary>
        protected override void OnTracksSelected(string[] trackIds)
        {
            SelectTracksButton.Text = trackIds.Any() ? trackIds.Length.ToString() : "♫";
        }

        #endregion
    }
}
