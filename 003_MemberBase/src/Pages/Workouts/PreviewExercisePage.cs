/*
 * Shows one exercise of a workout (the page's `Intent`) and lets the member log their own results
 * for it. `SetupControls` creates the controls and `SetupLayout` arranges them, so `SetupControls`
 * must run first because the layout uses `WebView`, `ImagePreview` and `LabelsLayout`.
 * `OnIntentSet` fills the video or image, the stat labels, the notes and the next-exercise bar
 * from `Intent` and `Workout`, and `LoadPageAsync` reports a preview event and loads the history.
 * Adding a log entry or deleting one sends a request to `DiariesController` and then calls
 * `LoadDiaries` again to rebuild the list. The `_isNext` flag is shared between the next-exercise
 * tap and `OnDisappearing`, so moving to the next exercise does not report the workout as ended.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using App.Platform;
using App.Platform.Api.Controllers.Stats;
using App.Platform.Commands;
using App.Platform.Extensions;
using App.Platform.Forms.Controls;
using App.Platform.Forms.Helpers;
using App.Platform.Forms.Pages;
using App.Platform.Forms.Pages.Common;
using App.Platform.Forms.Popups;
using App.Platform.Ioc;
using App.Platform.Services.Navigation;
using App.Platform.Utils;
using Brasalia.Core.Api.Models.Diaries.Show;
using Brasalia.Core.Api.Models.Serialize.Diary;
using static Brasalia.Core.Api.Models.Stats.Create.Request;
using Member.Base.Api.Controllers.Media;
using Member.Base.Api.Models.Serialize.Excercise;
using Member.Base.Api.Models.Serialize.Workout;
using Member.Base.Popups;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Payload = Brasalia.Core.Api.Models.Serialize.Diary;
using Show = Member.Base.Api.Models.Serialize.Excercise.Show;

namespace Member.Base.Pages.Workouts
{
    /// <summary>
    /// `Intent` is the exercise being shown. `Workout` must be assigned before `OnIntentSet` and
    /// `LoadPageAsync` run, because both dereference it without a null check.
    /// </summary>
    [Provides(typeof(PreviewExercisePage))]
    public class PreviewExercisePage : AsyncContentPageWithIntent<Show>
    {
        /// <summary>
        /// Set to true only by the next-exercise tap and never reset on this instance, so after
        /// that tap this page's `OnDisappearing` no longer sends `WorkoutEnd`.
        /// </summary>
        protected bool _isNext;
        /// <summary>
        /// The exercise after `Intent` in `Workout.Excercises`, or null when `Intent` is the last
        /// one; the next-exercise tap passes it as the new page's intent.
        /// </summary>
        protected Show _nextExercise;

        /// <summary>
        /// Holds `WebView` and `ImagePreview` in the same cell; `ContentLayoutChanged` keeps its
        /// height at 16:9 of the content width.
        /// </summary>
        protected Grid TopGrid;

        protected Label NotesTitle;
        protected Label KindLabels;

        protected StackLayout _historyLayout;
        protected ActivityIndicator _historyIndicator;

        /// <summary>
        /// Passed on unchanged to the next exercise page so that every page in the chain refers to
        /// the same workout.
        /// </summary>
        public Api.Models.Serialize.Workout.Show Workout { get; set; }

        public EmbeddedVideoWebView WebView { get; set; }

        public Image ImagePreview { get; set; }

        public StackLayout LabelsLayout { get; set; }

        public Label NameLabel { get; set; }

        public Label SubtitleLabel { get; set; }

        public Label DescriptionLabel { get; set; }

        public View NotesSeparator { get; set; }

        public Label NotesLabel { get; set; }

        public StackLayout NotesLayout { get; set; }

        public Grid BottomLayout { get; set; }

        # region Controls

        /// <summary>
        /// Reports the end of the workout whenever the page disappears, unless the next-exercise
        /// tap is what caused it.
        /// </summary>
        protected override void OnDisappearing()
        {
            if (!_isNext)
                StatsController.TrackWorkoutEvent(TickHash.OperationNameEnum.WorkoutEnd, Workout.Id);

            base.OnDisappearing();
        }

        /// <summary>
        /// Six title/value slots, which is the most any kind fills (Tabata uses all six).
        /// </summary>
        protected const int NUMBER_OF_LABELS = 6;

        public Label[] TitleLabels = new Label[NUMBER_OF_LABELS];
        public Label[] ValueLabels = new Label[NUMBER_OF_LABELS];

        /// <summary>
        /// When true, `ApplyUpper` turns every stat title to upper case.
        /// </summary>
        protected bool UppercaseLabels = true;

        protected override void SetupControls()
        {
            base.SetupControls();

            // Create controls:

            WebView = new EmbeddedVideoWebView();
            NavigableElementHelper.SetStyleClass(WebView, "StackLayoutVideoView");
            WebView.StatusChanged += PlaybackStatusChanged;

            NameLabel = new Label();
            NavigableElementHelper.SetStyleClass(NameLabel, "StackLayoutStackLayoutLabelsLayoutLabelNameLabel");

            SubtitleLabel = new Label();
            NavigableElementHelper.SetStyleClass(SubtitleLabel, "StackLayoutStackLayoutBottomSectionLabelSubtitle");

            DescriptionLabel = new Label();
            NavigableElementHelper.SetStyleClass(DescriptionLabel, "StackLayoutStackLayoutBottomSectionLabelDescription");

            NotesLabel = new Label();
            NavigableElementHelper.SetStyleClass(NotesLabel, "StackLayoutStackLayoutBottomSectionLabelDescription");

            // The exercise's history (the member's diary entries), rendered by GetExerciseLogView, and its loading
            // indicator.
            _historyLayout = new StackLayout();
            _historyLayout.SetStyleClass("LogHistoryLayout");
            // The template calls `GetExerciseLogView` to build one row for each diary item, and
            // the item becomes that row's binding context.
            BindableLayout.SetItemTemplate(_historyLayout, new DataTemplate(GetExerciseLogView));

            // Starts out running; only its visibility is switched afterwards, by `LoadDiaries` and
            // `OnNewExerciseLog`.
            _historyIndicator = new ActivityIndicator()
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Start,
                IsRunning = true
            };
            _historyIndicator.SetStyleClass("LoadingPageActivityIndicator");

            // Create custom controls:

            LabelsLayout = new StackLayout
            {
                StyleClass = new[] { "StackLayoutStackLayoutLabelsLayout" },
                Children = { NameLabel }
            };
            // Hidden until `OnIntentSet` finds a video entry whose kind is "image".
            ImagePreview = new Image
            {
                BackgroundColor = Color.Transparent,
                Aspect = Aspect.AspectFit,
                IsVisible = false
            };
            NavigableElementHelper.SetStyleClass(ImagePreview, "ImagePreview");
            // Tapping the image opens it full screen through `OnShowPreviewImage`.
            ImagePreview.GestureRecognizers.Add(new TapGestureRecognizer { Command = new AsyncCommand(OnShowPreviewImage) });
        }

        private void PlaybackStatusChanged(VideoNetworksStatus status)
        {
        }

        protected override void SetupLayout()
        {
            base.SetupLayout();

            TopGrid = new Grid();
            TopGrid.Children.Add(WebView);
            TopGrid.Children.Add(ImagePreview);

            // Each pass creates one title/value pair and appends it after `NameLabel` in
            // `LabelsLayout`.
            for (int i = 0; i < NUMBER_OF_LABELS; i++)
            {
                TitleLabels[i] = new Label();
                NavigableElementHelper.SetStyleClass(TitleLabels[i], "StackLayoutStackLayoutsLayoutStackLayoutLabelTitleLabel");

                ValueLabels[i] = new Label();
                NavigableElementHelper.SetStyleClass(ValueLabels[i], "StackLayoutStackLayoutLabelsLayoutStackLayoutLabel");

                // Each pair sits in its own `StackLayout`, and `OnIntentSet` hides both labels of
                // any pair whose value is blank.
                LabelsLayout.Children.Add(new StackLayout {
                    StyleClass = new[] { "StackLayoutStackLayoutLabelsLayoutStackLayout" },
                    Children = { TitleLabels[i], ValueLabels[i] }
                });
            }

            // `NotesTitle`, `NotesLayout` and `NotesSeparator` start hidden and are shown together
            // by `OnIntentSet` only when the exercise has a non-blank note.
            NotesTitle = new Label
            {
                IsVisible = false,
                StyleClass = new[] { "StackLayoutStackLayoutBottomSectionLabelSubtitle" },
                Text = Localization.WorkoutPage.Note + ":"
            };

            NotesLayout = new StackLayout
            {
                IsVisible = false,
                StyleClass = new[] { "StackLayoutStackLayoutBottomSection" },
                Children = { NotesTitle, NotesLabel }
            };

            NotesSeparator = new StackLayout
            {
                IsVisible = false,
                StyleClass = new[] { "StackLayoutStackLayoutSeparator2" }
            };

            // The order from top to bottom is stats, details, notes, the history header with its
            // "track progress" link, the history rows, and then the loading indicator.
            var mainLayout = new StackLayout
            {
                Spacing = 0,
                Children =
                {
                    LabelsLayout,
                    new StackLayout { StyleClass = new[] { "StackLayoutStackLayoutSeparator2" } },
                    new StackLayout
                    {
                        StyleClass = new[] { "StackLayoutStackLayoutBottomSection" },
                        Children = { SubtitleLabel, DescriptionLabel }
                    },
                    NotesSeparator,
                    NotesLayout,
                    new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        Children =
                        {
                            new Label { Text = Localization.PreviewExercisePage.ExerciseHistory, StyleClass = new[] { "HistoryLabel" } },
                            new Label
                            {
                                Text = Localization.PreviewExercisePage.TrackProgress,
                                StyleClass = new[] { "NewExerciseButton" },
                                GestureRecognizers = { new TapGestureRecognizer { Command = new Command(OnNewExerciseLog) } }
                            }
                        }
                    },
                    _historyLayout,
                    _historyIndicator
                }
            };

            // Hidden until `OnIntentSet` finds an exercise that follows this one.
            BottomLayout = new Grid { IsVisible = false };
            NavigableElementHelper.SetStyleClass(BottomLayout, "NextExerciseLayout");
            // The label goes in column 1 and the arrow in column 2; column 0 stays empty.
            BottomLayout.Children.Add(
                new Label
                {
                    StyleClass = new[] { "NextExerciseLabel" },
                    Text = Resolver.Resolve<Localization>().PreviewExercisesPage.NextExercise
                }, 1, 0);

            BottomLayout.Children.Add(new Image
            {
                StyleClass = new[] { "ArrowImage" }
            }, 2, 0);
            BottomLayout.GestureRecognizers.Add(
                new TapGestureRecognizer
                {
                    Command = new AsyncCommand(async () =>
                    {
                        // Set before switching pages, because the switch triggers `OnDisappearing`
                        // on this page.
                        _isNext = true;
                        // Opens the next exercise as the new intent, handing it the same `Workout`
                        // in the setup callback.
                        await NavigationService.SwitchToAsync<Show, PreviewExercisePage>(page =>
                        {
                            page.Workout = Workout;
                        }, _nextExercise);
                    })
                });

            Content = new StackLayout
            {
                Children =
                {
                    TopGrid,
                    new StackLayout{StyleClass=new []{"StackLayoutStackLayoutSeparator"}},
                    new ScrollView
                    {
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        Content = mainLayout
                    },
                    BottomLayout
                }
            };

            // `Content` was just built as a `StackLayout` that already contains `BottomLayout`, so
            // the add is skipped here; the part that takes effect is subscribing to layout
            // changes.
            if (Content is Layout<View> layout)
            {
                layout.LayoutChanged += ContentLayoutChanged;
                if (!layout.Children.Contains(BottomLayout))
                    layout.Children.Add(BottomLayout);
            }
        }

        protected void ContentLayoutChanged(object sender, EventArgs e)
        {
            if (Content is Layout<View> layout)
            {
                // Keeps a 16:9 video box inside the padding. For example, a width of 400 with
                // padding of 10 on each side gives (400 − 20) / 16 × 9 = 213.75.
                WebView.HeightRequest = (Content.Width - layout.Padding.Left - layout.Padding.Right) / 16 * 9;
                TopGrid.HeightRequest = WebView.HeightRequest;
            }
        }

        #endregion

        /// <summary>
        /// Loads page.
        /// </summary>
        protected override async Task LoadPageAsync()
        {
            // The reported position is one-based, so the first exercise is reported as 1.
            // `IndexOf` compares by the type's equality, unlike the Id match in `OnIntentSet`, and
            // when nothing matches it returns −1, so 0 is reported.
            var exerciseIndex = Workout.Excercises.IndexOf(Intent);
            StatsController.TrackWorkoutEvent(TickHash.OperationNameEnum.PreviewExercise, Workout.Id, exerciseIndex + 1);      

            // The history loads after the base data, so it fills in after the exercise details.
            await base.LoadPageAsync();
            // Runs after the base load, so the history fills in after the exercise details.
            await LoadDiaries();
        }

        /// <summary>
        /// Fetches the non-deleted diary entries for this exercise within this workout and binds
        /// them, newest first, as the history rows. When the request fails, the rows already shown
        /// are left as they are.
        /// </summary>
        protected async Task LoadDiaries()
        {
            _historyIndicator.IsVisible = true;

            var request = new Brasalia.Core.Api.Models.Diaries.Index.Request
            {
                UnifiedFilters = new Brasalia.Core.Api.Models.Diaries.Index.UnifiedFiltersHash
                {
                    Deleted = false,
                    ExerciseId = Intent.Id,
                    WorkoutId = Workout.Id,
                }
            };

            var response = await new DiariesController().IndexAsync(request);

            if (response.IsSuccessStatusCode)
            {
                // `CreatedAt` is nullable; in a descending sort a null counts as the smallest
                // value, so entries without a date end up last.
                BindableLayout.SetItemsSource(_historyLayout, response.Diaries.OrderByDescending(x => x.CreatedAt));
            }

            _historyIndicator.IsVisible = false;
        }

        protected override void OnIntentSet()
        {
            base.OnIntentSet();

            // Cleared so that the page title shows nothing; the exercise name goes into
            // `NameLabel` instead.
            Title = string.Empty;

            NameLabel.Text = Intent.Name;

            if (!string.IsNullOrWhiteSpace(Intent.Note))
            {
                NotesLabel.Text = Intent.Note;
                NotesSeparator.IsVisible = true;
                NotesLayout.IsVisible = true;
                NotesTitle.IsVisible = true;
            }

            // The image is shown when either video entry has the kind "image". The URL is taken
            // from `LoopVideo` whenever it has one and only otherwise from `PreviewVideo`,
            // whichever entry is the image.
            if (Intent.LoopVideo?.Kind == "image" || Intent.PreviewVideo?.Kind == "image")
            {
                ImagePreview.IsVisible = true;
                ImagePreview.SourceFromCache(Intent.LoopVideo?.Url ?? Intent.PreviewVideo?.Url);
            }

            // The non-short-circuit `&` evaluates both sides, which has no side effects here; the
            // player is hidden only when neither entry has a player URL.
            if (string.IsNullOrEmpty(Intent.LoopVideo?.PlayerUrl) & string.IsNullOrEmpty(Intent.PreviewVideo?.PlayerUrl))
            {
                WebView.IsVisible = false;
            }
            else
            {
                WebView.IsVisible = true;
                // This branch runs only when at least one player URL is non-empty. `PreviewVideo`
                // is reached without `?.` only when `LoopVideo` or its `PlayerUrl` is null, and
                // then `PreviewVideo`'s URL was the non-empty one, so `PreviewVideo` is not null.
                WebView.Source = new HtmlWebViewSource
                {
                    Html = VideoNetworks.EmbedVideoCode(
                        Intent.LoopVideo?.PlayerUrl ?? (Intent.PreviewVideo.PlayerUrl ?? string.Empty)
                    ),
                    BaseUrl = Intent.LoopVideo?.PlayerUrl ?? Intent.PreviewVideo.PlayerUrl
                };
            }

            // Clears all six slots first, because the kinds fill different numbers of them and
            // values from an earlier intent must not linger.
            for (int i = 0; i < NUMBER_OF_LABELS; i++)
            {
                TitleLabels[i].Text = string.Empty;
                ValueLabels[i].Text = string.Empty;
            }

            if (Intent.Kind == Show.KindEnum.Time)
            {
                TitleLabels[0].Text = ApplyUpper(Localization.PreviewExercisesPage.Time);
                // The "mm\:ss" format shows only the minutes part of the `TimeSpan`. A work time
                // of 90 seconds shows "01:30", while 3725 seconds shows "02:05" and drops the
                // hour.
                ValueLabels[0].Text = TimeSpan.FromSeconds(Intent.Work).ToString("mm\\:ss", Localization.Culture);

                TitleLabels[1].Text = ApplyUpper(Localization.PreviewExercisesPage.Kcals);
                // Zero or negative calories become an empty string, so the pass that follows hides
                // this slot.
                ValueLabels[1].Text = Intent.Kcals <= 0 ? "" : Intent.Kcals.ToString();
            }
            else if (Intent.Kind == Show.KindEnum.Tabata)
            {
                TitleLabels[0].Text = ApplyUpper(Localization.PreviewExercisesPage.PrepTime);
                ValueLabels[0].Text = TimeSpan.FromSeconds(Intent.Prepare).ToString("mm\\:ss", Localization.Culture);

                TitleLabels[1].Text = ApplyUpper(Localization.PreviewExercisesPage.WorkTime);
                ValueLabels[1].Text = TimeSpan.FromSeconds(Intent.Work).ToString("mm\\:ss", Localization.Culture);

                TitleLabels[2].Text = ApplyUpper(Localization.PreviewExercisesPage.RestTime);
                ValueLabels[2].Text = TimeSpan.FromSeconds(Intent.Rest).ToString("mm\\:ss", Localization.Culture);

                TitleLabels[3].Text = ApplyUpper(Localization.PreviewExercisesPage.Sessions);
                ValueLabels[3].Text = Intent.Sessions.ToString();

                TitleLabels[4].Text = ApplyUpper(Localization.PreviewExercisesPage.Cycles);
                ValueLabels[4].Text = Intent.Cycles.ToString();

                TitleLabels[5].Text = ApplyUpper(Localization.PreviewExercisesPage.Kcals);
                ValueLabels[5].Text = Intent.Kcals <= 0 ? "" : Intent.Kcals.ToString();
            }
            else if (Intent.Kind == Show.KindEnum.Sets_Reps)
            {
                // For sets/reps exercises, `Sessions` is shown as sets, `Cycles` as reps and the
                // `Notes` text as weight.
                TitleLabels[0].Text = ApplyUpper(Localization.PreviewExercisesPage.Sets);
                ValueLabels[0].Text = Intent.Sessions.ToString();

                TitleLabels[1].Text = ApplyUpper(Localization.PreviewExercisesPage.Reps);
                ValueLabels[1].Text = Intent.Cycles.ToString();

                TitleLabels[2].Text = ApplyUpper(Localization.PreviewExercisesPage.Weight);
                ValueLabels[2].Text = Intent.Notes;

                TitleLabels[3].Text = ApplyUpper(Localization.PreviewExercisesPage.Kcals);
                ValueLabels[3].Text = Intent.Kcals <= 0 ? "" : Intent.Kcals.ToString();
            }

            // Hides each pair whose value is blank. For example, a Time exercise with 0 kcal shows
            // only the time pair.
            for (int i = 0; i < NUMBER_OF_LABELS; i++)
            {
                ValueLabels[i].IsVisible = TitleLabels[i].IsVisible =
                    !string.IsNullOrWhiteSpace(ValueLabels[i].Text);
            }

            SubtitleLabel.Text = Intent.SubTitle;
            DescriptionLabel.Text = Intent.Description;

            // Looks the exercise up by Id; a null `Excercises` list or a missing Id gives null.
            var current = Workout.Excercises?.FirstOrDefault(x => x.Id == Intent?.Id);

            // When nothing is found, `_nextExercise` and the bar's visibility keep whatever state
            // they had before.
            if (current != null)
            {
                var index = Workout.Excercises.IndexOf(current);
                // For example, with three exercises and the current one at index 2, 3 < 3 is
                // false, so there is no next exercise and the bar stays hidden.
                _nextExercise = index + 1 < Workout.Excercises.Count ? Workout.Excercises[index + 1] : null;

                BottomLayout.IsVisible = _nextExercise != null;
            }
        }

        /// <summary>
        /// Returns the text unchanged when `UppercaseLabels` is off; otherwise upper-cases it using
        /// the current culture's rules.
        /// </summary>
        private string ApplyUpper(string text)
        {
            if (!UppercaseLabels) return text;

            return text.ToUpper();
        }

        protected async Task OnShowPreviewImage()
        {
            // Picks the URL by the same `LoopVideo`-first rule that loads `ImagePreview`, so the
            // full-screen view shows the same picture.
            string url = Intent.LoopVideo?.Url ?? Intent.PreviewVideo?.Url;
            await NavigationService.NavigateToAsync<object, FullScreenImagePage>(parameter: url, animated: false);
        }

        /// <summary>
        /// Opens the log popup and, only when it returns `Success`, creates an exercise diary entry
        /// for this workout and exercise from the popup's sets, reps and weight. When the entry is
        /// saved the history is reloaded; otherwise an alert is shown.
        /// </summary>
        protected async void OnNewExerciseLog(object obj)
        {
            var popup = new ExerciseLogPopup();
            var exercisePopupResult = await DialogService.PushPopup(popup);

            if (exercisePopupResult == PopupResult.Success)
            {
                var request = new Request
                {
                    Diary = new Diary
                    {
                        Category = DiaryCategory.Excercise,
                        ExcerciseDiaryAttributes = new ExcerciseDiaryAttributes
                        {
                            WorkoutId = Workout.Id,
                            ExcerciseId = Intent.Id,
                            Sets = popup.Sets,
                            Reps = popup.Reps,
                            Weight = popup.Weight,
                        }
                    }
                };

                // Shows the indicator while the entry is being created; hiding it at the end
                // covers the failure path as well, since only the success path runs `LoadDiaries`.
                _historyIndicator.IsVisible = true;

                var response = await new DiariesController().CreateIndexAsync(request);

                if (response.IsSuccessStatusCode)
                {
                    await LoadDiaries();
                }
                else
                {
                    await DisplayAlert("Error", "Please try again.", "OK");
                }

                _historyIndicator.IsVisible = false;
            }
        }

        /// <summary>
        /// `obj` is the row's diary item, supplied through the button's `CommandParameter`. After
        /// the member confirms, the entry is deleted and the history reloaded; a failed delete
        /// leaves the list unchanged and shows no message.
        /// </summary>
        private async void OnExerciseLogRemove(object obj)
        {
            if (obj is Payload.Index diary)
            {
                var title = Localization.DiaryRecordDeleteAlert.Title;
                // The confirmation text gets the entry's date in day/month/year form, or an empty
                // value when the date is null.
                var msg = string.Format(Localization.DiaryRecordDeleteAlert.Text, diary.CreatedAt?.ToString("dd/MM/yyyy"));
                var confirm = Localization.DiaryRecordDeleteAlert.ConfirmButton;
                var cancel = Localization.DiaryRecordDeleteAlert.CancelButton;

                // `DisplayAlert` with two buttons returns true only when the confirm button is
                // pressed.
                if (await DisplayAlert(title, GlobalConfig.ToUpperPopUpIfConfigured(msg), confirm, cancel))
                {
                    var response = await new DiariesController().DeleteIndexAsync(diary.Id);
                    if (response.IsSuccessStatusCode)
                    {
                        await LoadDiaries();
                    }
                }
            }
        }

        /// <summary>
        /// Called by the history template once for each row; every binding path below is resolved
        /// against that row's diary item.
        /// </summary>
        protected virtual View GetExerciseLogView()
        {
            var layout = new Grid();
            NavigableElementHelper.SetStyleClass(layout, "ExerciseLogItemView");

            var createdAt = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
            };
            NavigableElementHelper.SetStyleClass(createdAt, "LogText");
            // Formats the date as day/month/year, matching the format used in the delete
            // confirmation.
            createdAt.SetBinding(Label.TextProperty, nameof(Payload.Index.CreatedAt), stringFormat: "{0:dd/MM/yyyy}");

            var sets = new Label();
            NavigableElementHelper.SetStyleClass(sets, "LogText");
            sets.SetBinding(Label.TextProperty, nameof(Payload.Index.ExerciseSets), stringFormat: "{0} sets");

            var reps = new Label();
            NavigableElementHelper.SetStyleClass(reps, "LogText");
            reps.SetBinding(Label.TextProperty, nameof(Payload.Index.ExerciseReps), stringFormat: "{0} reps");

            var weight = new Label();
            NavigableElementHelper.SetStyleClass(weight, "LogText");
            weight.SetBinding(Label.TextProperty, nameof(Payload.Index.ExerciseWeight), stringFormat: "{0} kg");

            var button = new Button();
            NavigableElementHelper.SetStyleClass(button, "LogСrossButton");
            // The path "." binds the whole diary item, so the remove command receives the entry it
            // belongs to.
            button.SetBinding(Button.CommandParameterProperty, ".");
            button.Command = new Command(OnExerciseLogRemove);

            // The row places the date, sets, reps, weight and remove button in grid columns 0 to
            // 4, all in row 0.
            layout.Children.Add(createdAt);
            layout.Children.Add(sets, 1, 0);
            layout.Children.Add(reps, 2, 0);
            layout.Children.Add(weight, 3, 0);
            layout.Children.Add(button, 4, 0);

            return layout;
        }
    }
}
