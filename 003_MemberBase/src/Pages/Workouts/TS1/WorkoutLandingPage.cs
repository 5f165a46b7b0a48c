/*
 * Lays out the landing screen for one workout in the TS1 style. SetupLayout builds a scrolling
 * single-column grid. Its first row overlays the background image, a vertical colour gradient, the
 * subtitle and the title. The rows below hold the trainer text, the description and the equipment
 * list, with divider lines sharing the title rows. The progress bar and start button sit in the
 * outer grid above the scroll view. Once the workout loads, its tags are split by category number:
 * the first tag of category 1 fills the subtitle, the first of category 2 the trainer text, and
 * all of category 3 the equipment list.
 */
using Xamarin.Forms;
using App.Platform.Forms.Controls;
using App.Platform.Forms.Helpers;
using App.Platform.Ioc;
using App.Platform.Services.ResourceService;
using App.Platform.Utils;
using Brasalia.Core.Api.Models.Serialize.User;
using Brasalia.Core.Api.Models.Serialize.Tag;
using System.Linq;
using Member.Base.Helpers;

namespace Member.Base.Pages.Workouts.TS1
{
    public class WorkoutLandingPage : Pages.Workouts.WorkoutLandingPage
    {
        private Grid _pageLayout;
        private Label _trainerText;
        private StackLayout _equipmentsView;
        private ExtendedLabel _titleLabel;

        protected override void SetupControls()
        {
            base.SetupControls();

            _titleLabel = new ExtendedLabel();
            _titleLabel.SetStyleClass("StackLayoutTextLabelTitle");

            StartButton.CornerRadius = 20;
        }

        /// <summary>
        /// Replaces the base layout entirely, since base.SetupLayout is not called. The base
        /// controls used here must therefore already exist from SetupControls.
        /// </summary>
        protected override void SetupLayout()
        {
            _pageLayout = new Grid();
            _pageLayout.SetStyleClass("PageLayout");

            var descriptionTitle = new Label
            {
                Text = "Description"
            };
            descriptionTitle.SetStyleClass("TitleStyle");

            DescriptionLabel.SetStyleClass("TextStyle");

            var equipmentTitle = new Label
            {
                Text = "Equipment required",
            };
            equipmentTitle.SetStyleClass("TitleStyle");

            var trainerTitle = new Label { Text = "Trainer notes" };
            trainerTitle.SetStyleClass("TitleStyle");

            _trainerText = new Label();
            _trainerText.SetStyleClass("TrainerText");

            var gradientLayer = new BoxView();
            gradientLayer.SetStyleClass("GradientBox");
            // Falls back to default(Color) when the global resource is missing, which gives a
            // transparent gradient.
            var gradientSource = Resolver.Resolve<IResourceDictionaryService>().GetGlobalResource("ColorsBrasaliaMain", default(Color));
            // The gradient starts as the same colour with zero alpha at offset 0.1 and reaches
            // full opacity at offset 1. Running from Point(0, 0) to Point(0, 1), it fades in
            // toward the bottom.
            var gradientStops = new GradientStopCollection
            {
                new GradientStop(gradientSource.MultiplyAlpha(0), 0.1f),
                new GradientStop(gradientSource, 1)
            };
            gradientLayer.Background = new LinearGradientBrush(gradientStops, new Point(0, 0), new Point(0, 1));

            _equipmentsView = new StackLayout();
            _equipmentsView.SetStyleClass("EquipmentsView");
            // Each equipment tag gets its own row, built by GetEquipmentView.
            BindableLayout.SetItemTemplate(_equipmentsView, new DataTemplate(GetEquipmentView));

            var horizontalLine1 = new BoxView();
            horizontalLine1.SetStyleClass("HorizontalLine");
            var horizontalLine2 = new BoxView();
            horizontalLine2.SetStyleClass("HorizontalLine");
            var horizontalLine3 = new BoxView();
            horizontalLine3.SetStyleClass("HorizontalLine");

            ProgressBar = new BoxView();
            ProgressBar.SetStyleClass("ProgressBarLine");

            var contentGrid = new Grid();
            contentGrid.SetStyleClass("ScrollContent");
            // The first four children have no row or column, so they share cell (0, 0) and stack
            // in the order added.
            contentGrid.Children.Add(BackgroundImageControl);
            contentGrid.Children.Add(gradientLayer);
            contentGrid.Children.Add(SubtitleLabel);
            contentGrid.Children.Add(_titleLabel);
            contentGrid.Children.Add(_trainerText, 0, 1);
            contentGrid.Children.Add(descriptionTitle, 0, 2);
            // The divider lines share rows with their section titles, and each is drawn over its
            // title.
            contentGrid.Children.Add(horizontalLine1, 0, 2);
            contentGrid.Children.Add(DescriptionLabel, 0, 3);
            contentGrid.Children.Add(equipmentTitle, 0, 4);
            contentGrid.Children.Add(horizontalLine2, 0, 4);
            contentGrid.Children.Add(_equipmentsView, 0, 5);
            contentGrid.Children.Add(horizontalLine3, 0, 6);

            var scrollView = new ScrollView
            {
                Content = contentGrid
            };

            // The scroll view, progress bar and start button share the single outer cell. Later
            // children draw on top.
            _pageLayout.Children.Add(scrollView);
            _pageLayout.Children.Add(ProgressBar);
            _pageLayout.Children.Add(StartButton);
            Content = _pageLayout;
        }

        protected override void SetupToolbar()
        {
            base.SetupToolbar();
            // Assumes SetupLayout has already created _pageLayout; otherwise this Add call throws
            // a NullReferenceException.
            _pageLayout.Children.Add(ToolbarStarButton);
        }

        protected override void PageLoadedForWorkout()
        {
            base.PageLoadedForWorkout();

            // FirstOrDefault returns null when no tag has the category, and the null-conditional
            // reads below then leave the labels empty.
            var subcategory = TagsHelper.GetSpecificTagsByCategory(Workout.Tags, 1).FirstOrDefault();
            var trainer = TagsHelper.GetSpecificTagsByCategory(Workout.Tags, 2).FirstOrDefault();
            var equipments = TagsHelper.GetSpecificTagsByCategory(Workout.Tags, 3);

            _titleLabel.Text = Workout.Title;
            SubtitleLabel.Text = subcategory?.Name;

            _trainerText.Text = trainer?.Name;

            BindableLayout.SetItemsSource(_equipmentsView, equipments);
        }

        /// <summary>
        /// Row template for one equipment tag, with the icon in column 0 and the name in column 1.
        /// Both are bound by property name to the tag item.
        /// </summary>
        private View GetEquipmentView()
        {
            var layout = new Grid();
            layout.SetStyleClass("EquipmentView");

            var iconImage = new Image();
            iconImage.SetStyleClass("EquipmentViewIcon");

            var nameLabel = new Label();
            nameLabel.SetStyleClass("TextStyle");
            nameLabel.AddStyleClass("EquipmentViewText");

            iconImage.SetBinding(Image.SourceProperty, "TagImageUrl");
            nameLabel.SetBinding(Label.TextProperty, "Name");

            layout.Children.Add(iconImage);
            layout.Children.Add(nameLabel, 1, 0);

            return layout;
        }

        protected override void UpdateProgressBar(double progress)
        {
            // The width is a fraction of the page width plus 30. With a 360-wide page and progress
            // 0.5, the request is 0.5 × 390 = 195.
            ProgressBar.WidthRequest = progress * (_pageLayout.Width + 30);
            // Any value of 1 or more counts as finished: the bar is hidden and the splash
            // animation runs.
            if (progress >= 1)
            {
                ProgressBar.IsVisible = false;
                SplashAnimation();
            }
        }
    }
}
