/*
 * Builds an exercise preview screen on top of the base preview page. It moves the inherited labels
 * into a new grid and adds a one-line summary of the exercise kinds. SetupLayout creates
 * KindLabels and OnIntentSet fills it from the base's title and value labels, so SetupLayout must
 * have run first. A collapsible block starts open, and its command keeps a small indicator view in
 * step with it.
 */
using System.Threading.Tasks;
using App.Platform.Forms.Helpers;
using App.Platform.Ioc;
using Member.Base.Pages.Workouts;
using Member.Base.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Member.Base.Pages.Workouts.TS1
{
    public class PreviewExercisePage : Member.Base.Pages.Workouts.PreviewExercisePage
    {
        private ShowExpandView _showView;
        private Expandable.ExpandableView _kindsLayout;

        protected override void SetupControls()
        {
            // Set before the base call so the base setup already sees the flag turned off.
            UppercaseLabels = false;
            
            base.SetupControls();
        }

        protected override void SetupLayout()
        {
            base.SetupLayout();

            var gridLayout = new Grid();
            
            gridLayout.SetStyleClass("PageLayout");

            KindLabels = new Label();
            KindLabels.SetStyleClass("KindLabels");

            NotesTitle.Text = Localization.WorkoutPage.Note;

            var layout = new StackLayout
            {
                Spacing = 0,
                Children = {
                    SubtitleLabel,
                    DescriptionLabel,
                    NotesTitle,
                    NotesLabel
                }
            };
            
            // The indicator is created with true, the same state as the block's IsExpanded = true
            // below.
            _showView = new ShowExpandView(true);

            var secondLayout = new StackLayout
            {
                Spacing = 5,
                Children =
                {
                    _showView,
                    KindLabels
                }
            };
            
            // The primary view is the indicator plus the kinds line; the secondary view is the
            // subtitle, description and notes stack.
            _kindsLayout = new Expandable.ExpandableView
            {
                IsExpanded = true,
                Command = new Command(obj =>
                {
                    // Each time the command runs, the indicator gets the negation of the block's
                    // current IsExpanded.
                    _showView.Update(!_kindsLayout.IsExpanded);
                }),
                PrimaryView = secondLayout,
                SecondaryView = layout
            };

            var historyLabel = new Label()
            {
                Text = Localization.PreviewExercisePage.ExerciseHistory
            };
            historyLabel.SetStyleClass("HistoryLabel");

            var newExerciseButton = new Label()
            {
                Padding = new Thickness(0, 5),
                Text = Localization.PreviewExercisePage.TrackProgress
            };
            newExerciseButton.SetStyleClass("NewExerciseButton");
            newExerciseButton.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(OnNewExerciseLog)
            });

            // Row 0 holds the collapsible block across both columns. Row 1 puts the history
            // heading and the track-progress link side by side. Row 2 stacks the history layout
            // and the history indicator in the same cell.
            var detailsLayout = new Grid();
            detailsLayout.SetStyleClass("DetailsLayout");
            detailsLayout.Children.Add(_kindsLayout);
            detailsLayout.Children.Add(historyLabel, 0, 1);
            detailsLayout.Children.Add(newExerciseButton, 1, 1);
            detailsLayout.Children.Add(_historyLayout, 0, 2);
            detailsLayout.Children.Add(_historyIndicator, 0, 2);

            Grid.SetColumnSpan(_kindsLayout, 2);
            Grid.SetColumnSpan(_historyLayout, 2);
            Grid.SetColumnSpan(_historyIndicator, 2);
            
            var bottomScrollView = new ScrollView
            {
                Content = detailsLayout
            };       
            
            // Row 0 of the page grid gets no child here. The scroll view and BottomLayout share
            // row 3, and BottomLayout is added later, so it is drawn over the scroll content.
            gridLayout.Children.Add(TopGrid, 0, 1);
            gridLayout.Children.Add(NameLabel, 0, 2);
            gridLayout.Children.Add(bottomScrollView, 0, 3);
            gridLayout.Children.Add(BottomLayout, 0, 3);

            Content = gridLayout;

            // Hooked only after Content is assigned, so the handler sees the finished grid.
            gridLayout.LayoutChanged += ContentLayoutChanged;
        }

        protected override void OnIntentSet()
        {
            base.OnIntentSet();
            
            // Example: titles "Sets", "Reps" and "Rest" with values "3", "12" and " " give "Sets 3
            // Reps 12    ". Blank values are skipped and every kept pair ends with four spaces. If
            // no value is set, the text stays empty.
            var kindsText = string.Empty;
            for (var i = 0; i < NUMBER_OF_LABELS; i++)
            {
                if (!string.IsNullOrWhiteSpace(ValueLabels[i].Text))
                {
                    kindsText += $"{TitleLabels[i].Text} {ValueLabels[i].Text}    ";
                }
            }

            KindLabels.Text = kindsText;
        }
    }
}
