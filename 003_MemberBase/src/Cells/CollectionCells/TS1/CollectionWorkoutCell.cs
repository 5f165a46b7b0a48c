/*
 * Workout card for a collection row, plus an expanded variant. The base card puts the image, a
 * star button inside a LoadingStackLayout, a gradient overlay and the title in row 0, with a tags
 * line and an expand indicator in row 1. On each model update it builds the tags line and the
 * equipment tag list from the workout's tags and styles the star. Tapping the star asks the stars
 * API to flip Starred, then on success updates the model and style and logs a favourite stat. The
 * expanded cell reuses that layout, adds rows 2 to 6, and shows the equipment tags that the base
 * update collected.
 */
using Member.Base.Api.Controllers.Tags;
using Member.Base.Helpers;
using App.Platform.Api.Controllers.Stats;
using App.Platform.Forms.Controls;
using App.Platform.Forms.Helpers;
using App.Platform.Ioc;
using App.Platform.Services.ResourceService;
using App.Platform.ViewModels;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Tag = Brasalia.Core.Api.Models.Serialize.Tag.Index;
using Workout = Member.Base.Api.Models.Serialize.Workout;
using OperationNameEnum = Brasalia.Core.Api.Models.Stats.Create.Request.TickHash.OperationNameEnum;

namespace Member.Base.Cells.CollectionCells.TS1
{
    public class CollectionWorkoutCell : Cells.CollectionCells.CollectionWorkoutCell
    {
        /// <summary>
        /// Protected so the expanded subclass can add rows to the same grid and switch the
        /// indicator state.
        /// </summary>
        protected Grid RootLayout;
        protected Views.ShowExpandView ExpandIndicator;

        private LoadingStackLayout _loadingStack;
        private Button _starButton;
        private Label _workoutNameText;
        private Label _tagsText;
        private Image _workoutImage;

        /// <summary>
        /// Set by the base OnModelUpdated and read by the expanded cell right after it calls the
        /// base.
        /// </summary>
        protected List<Tag> EquipmentsTags;

        protected override void SetupUI()
        {
            RootLayout = new Grid();
            RootLayout.SetStyleClass("CollectionWorkoutCellLayout");

            var gradientBox = new BoxView();
            gradientBox.SetStyleClass("GradientBox");

            var mainColor = Resolver.Resolve<IResourceDictionaryService>().GetGlobalResource<Color>("ColorsBrasaliaMain");

            // The main color fades from fully transparent at offset 0.1 to opaque at 1.0.
            var gradientBrush = new GradientStopCollection
                {
                    new GradientStop(mainColor.MultiplyAlpha(0), 0.1f),
                    new GradientStop(mainColor, 1.0f),
                };

            // The start point (0,0) and end point (0,1) make the gradient run top to bottom.
            gradientBox.Background = new LinearGradientBrush(gradientBrush, new Point(0, 0), new Point(0, 1));

            _starButton = new Button
            {
                Command = new Command(ToggleStarred)
            };

            // The star button sits inside this stack so ToggleStarred can route its request
            // through the stack's WaitFor.
            _loadingStack = new LoadingStackLayout();
            _loadingStack.Children.Add(_starButton);

            _workoutImage = new Image();
            _workoutImage.SetStyleClass("CollectionWorkoutCategoryCellWorkoutImage");
            _workoutImage.SetBinding(Image.SourceProperty, "Model.LandingImageSource");

            _workoutNameText = new Label();
            _workoutNameText.SetStyleClass("CollectionWorkoutCellWorkoutNameText");
            _workoutNameText.SetBinding(Label.TextProperty, "Model.Title");

            _tagsText = new Label();
            _tagsText.SetStyleClass("CollectionWorkoutCategoryCellTagsText");

            var tapRecognizer = new TapGestureRecognizer();
            // Taps run ExpandCommand from the binding context, with the context itself as the
            // parameter.
            tapRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, "ExpandCommand");
            tapRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");

            // The base card starts collapsed, and the expanded subclass switches the indicator
            // with Update(true).
            ExpandIndicator = new Views.ShowExpandView(false);
            ExpandIndicator.GestureRecognizers.Add(tapRecognizer);

            // Children in the same grid cell overlap in the order they are added, with later ones
            // drawn on top.
            RootLayout.Children.Add(_workoutImage);
            RootLayout.Children.Add(_loadingStack);
            RootLayout.Children.Add(gradientBox);
            RootLayout.Children.Add(_workoutNameText);

            RootLayout.Children.Add(_tagsText, 0, 1);
            RootLayout.Children.Add(ExpandIndicator, 0, 1);

            Content = RootLayout;
        }

        public override void SetBindings(params string[] propNameBindings)
        {

        }

        protected override void OnModelUpdated(object model)
        {
            var workout = ViewModelHelper.GetModelFromObject<Workout.Index>(model);

            if(workout != null)
            {
                // Tags are split by category ids 1, 2 and 3. Only the first tag of categories 1
                // and 2 goes into the text line, while every tag of category 3 is kept for the
                // expanded cell's list.
                var equipment = TagsHelper.GetSpecificTagsByCategory(workout.Tags, 1).FirstOrDefault();
                var muscleGroup = TagsHelper.GetSpecificTagsByCategory(workout.Tags, 2).FirstOrDefault();
                EquipmentsTags = TagsHelper.GetSpecificTagsByCategory(workout.Tags, 3);
                // A missing tag interpolates as an empty string. For example, a muscle group
                // "Legs" with no equipment tag gives "Legs" followed by three spaces.
                _tagsText.Text = $"{muscleGroup?.Name}   {equipment?.Name}";
                UpdateStyles(workout.Starred);
            }
        }

        private void UpdateStyles(bool starred)
        {
            // The two style classes switch the star button between its filled and empty looks.
            _starButton.SetStyleClass(starred ? "ToolbarLayoutButtonFilledToolbarStarButton" : "ToolbarLayoutButtonEmptyToolbarStarButton");
        }

        private async void ToggleStarred()
        {
            // The model is read when the tap happens, so the request targets the workout currently
            // shown in the cell.
            var workout = ViewModelHelper.GetModelFromObject<Workout.Index>(Model);
            if(workout != null)
            {
                var controller = new StarsController();
                // The request asks for the opposite of the current Starred value and is awaited
                // through the loading stack.
                var response = await _loadingStack.WaitFor(controller.StarWorkout(workout.Id, !workout.Starred));

                // On a failed status neither the model nor the style changes.
                if (response.IsSuccessStatusCode)
                {
                    // The model takes the starred value the server returns, not the value that was
                    // requested.
                    workout.Starred = response.Star.Starred;
                    UpdateStyles(workout.Starred);

                    // Only a change to starred is tracked; unstarring records no stat.
                    if(workout.Starred)
                    {
                        StatsController.TrackWorkoutEvent(OperationNameEnum.AddFavorite, workout.Id);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Expanded card that adds a description, an equipment list and a "VIEW WORKOUT" row below the
    /// base layout.
    /// </summary>
    public class CollectionWorkoutExpandedCell : CollectionWorkoutCell
    {
        private StackLayout _equipmentsView;

        protected override void SetupUI()
        {
            // The base setup must run first so RootLayout and ExpandIndicator exist before rows
            // are added and the indicator is switched.
            base.SetupUI();
            ExpandIndicator.Update(true);
            RootLayout.SetStyleClass("CollectionWorkoutExpandedCellLayout");

            var descriptionTitle = new Label
            {
                Text = "Description"
            };
            descriptionTitle.SetStyleClass("TitleStyle");

            var descriptionText = new Label();
            descriptionText.SetStyleClass("TextStyle");
            descriptionText.AddStyleClass("DescriptionText");
            descriptionText.SetBinding(Label.TextProperty, "Model.Description");

            var equipmentLabel = new Label
            {
                Text = "Equipment required"
            };
            equipmentLabel.SetStyleClass("TitleStyle");

            _equipmentsView = new StackLayout();
            _equipmentsView.SetStyleClass("EquipmentsView");
            // Each equipment tag becomes a grid with an icon bound to TagImageUrl and a label
            // bound to Name.
            BindableLayout.SetItemTemplate(_equipmentsView, new DataTemplate(() => GetEquipmentView()));

            var rightArrowIcon = new TintImage();
            rightArrowIcon.SetStyleClass("RightArrow");
            var openWorkoutText = new Label
            {
                Text = "VIEW WORKOUT"
            };
            openWorkoutText.SetStyleClass("OpenWorkoutButton");

            RootLayout.Children.Add(descriptionTitle, 0, 2);
            RootLayout.Children.Add(descriptionText, 0, 3);
            RootLayout.Children.Add(equipmentLabel, 0, 4);
            RootLayout.Children.Add(_equipmentsView, 0, 5);
            RootLayout.Children.Add(rightArrowIcon, 0, 6);
            RootLayout.Children.Add(openWorkoutText, 0, 6);

            Content = RootLayout;
        }

        private View GetEquipmentView()
        {
            var container = new Grid();
            container.SetStyleClass("EquipmentView");

            var icon = new Image();
            icon.SetStyleClass("EquipmentViewIcon");
            icon.SetBinding(Image.SourceProperty, "TagImageUrl");

            var name = new Label();
            name.SetStyleClass("TextStyle");
            name.AddStyleClass("EquipmentViewText");
            name.SetBinding(Label.TextProperty, "Name");

            container.Children.Add(icon);
            container.Children.Add(name, 1, 0);

            return container;
        }

        public override void SetBindings(params string[] propNameBindings)
        {

        }

        protected override void OnModelUpdated(object model)
        {
            // The base runs first so EquipmentsTags is refreshed before it becomes the items
            // source. If the base found no workout, the previous list is bound again.
            base.OnModelUpdated(model);
            BindableLayout.SetItemsSource(_equipmentsView, EquipmentsTags);
        }
    }
}
