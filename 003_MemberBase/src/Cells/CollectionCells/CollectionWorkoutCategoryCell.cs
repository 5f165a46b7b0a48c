/*
 * Shows a workout category as a tile with its logo image, escaped title and a star toggle wrapped
 * in a loading layout. All three are added to the grid without positions, so they share the first
 * cell and stack in the order they are added, with the star layout on top. Tapping the star sends
 * the opposite starred state to the server. Only on success does it flip the local flag and
 * restyle the button.
 */
using App.Platform.Forms;
using App.Platform.Forms.Controls;
using App.Platform.Forms.Helpers;
using App.Platform.Ioc;
using App.Platform.Extensions;
using Member.Base.Api.Controllers.Tags;
using Member.Base.Api.Models.Serialize.WorkoutCategory;
using Member.Base.Views;
using Xamarin.Forms;

namespace Member.Base.Cells.CollectionCells
{
    [Provides(typeof(CollectionWorkoutCategoryCell))]
    public class CollectionWorkoutCategoryCell : CollectionViewCell
    {
        protected Grid LayoutCell;
        protected LoadingStackLayout LoadingLayout { get; set; }
        private EscapeTitleLabel _title;
        protected Button StarButton { get; set; }
        protected Image WorkoutCategoryImage { get; set; }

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
                Children = {StarButton}
            };
            LoadingLayout.SetStyleClass("CollectionWorkoutCategoryCellLoadingLayout");
            LayoutCell = new Grid();
            LayoutCell.SetStyleClass("CollectionWorkoutCategoryCellContent");
            WorkoutCategoryImage = new Image();
            WorkoutCategoryImage.SetStyleClass("CollectionWorkoutCategoryCellImage");
            _title = new EscapeTitleLabel();
            LayoutCell.Children.Add(WorkoutCategoryImage);
            LayoutCell.Children.Add(_title);
            LayoutCell.Children.Add(LoadingLayout);
            Content = LayoutCell;
        }

        protected override void OnModelUpdated(object model)
        {
            var workoutCategory = model as Index;
            if (workoutCategory != null)
            {
                _title.Text = workoutCategory.Name;
                WorkoutCategoryImage.SourceFromCache(workoutCategory.LogoUrl, resolution: ImageResolution.Normal);
                // The style follows the model's Starred flag on each update, so a reused cell does
                // not keep the previous model's star look.
                UpdateStyles(workoutCategory);
            }
        }

        private async void StarButtonClick()
        {
            var workoutCategory = Model as Index;                
            if (workoutCategory == null) return;
            // The request carries the negated current state, for example false when the category
            // is already starred, and is awaited through LoadingLayout.WaitFor.
            var response = await LoadingLayout.WaitFor(new StarsController().StarWorkoutCategory(workoutCategory.Id, !workoutCategory.Starred));
            // On a failed status neither the model nor the style changes, so the star keeps its
            // previous look.
            if (response.IsSuccessStatusCode)
            {
                workoutCategory.Starred = !workoutCategory.Starred;
                UpdateStyles(workoutCategory);
            }
        }

        protected void UpdateStyles(Index workoutCategory)
        {
            // The null check lets this run without effect if it is called before SetupUI has
            // created the button.
            StarButton?.SetStyleClass(workoutCategory.Starred ? "CollectionViewButtonStarred" : "CollectionViewButtonUnStarred");
        }
    }
}
