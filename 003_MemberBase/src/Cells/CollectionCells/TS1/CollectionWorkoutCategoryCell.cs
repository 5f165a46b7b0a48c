/*
 * Row for a workout category. It has a header with the bound category name, a fixed "ALL" label
 * and an arrow, above a horizontal CollectionView bound to WorkoutsItems. An empty-state view
 * shares the same grid cell as the carousel. SetupUI builds this tree once. OnModelUpdated runs
 * for each new model: it resets the scroll position and the empty state, then decides whether a
 * "SEE ALL" footer is shown and whether the empty message appears. Workout items are resolved from
 * the IoC container, and tapping one invokes SeeWorkoutCommand from the item's binding context,
 * with that context as the parameter.
 */
using System;
using Member.Base.Api.Models.Serialize.WorkoutCategory;
using Member.Base.Helpers;
using Member.Base.ViewModels.Cells;
using App.Platform.Forms.Controls;
using App.Platform.Forms.Helpers;
using App.Platform.Ioc;
using App.Platform.ViewModels;
using Xamarin.Forms;
using Index = Member.Base.Api.Models.Serialize.WorkoutCategory.Index;

namespace Member.Base.Cells.CollectionCells.TS1
{
    public class CollectionWorkoutCategoryCell : Cells.CollectionCells.CollectionWorkoutCategoryCell
    {
        private Grid _cellLayout;
        private Label _categoryNameText;
        private View _emptyView;
        private CollectionView _carouselView;

        protected override void SetupUI()
        {
            _cellLayout = new Grid();
            _cellLayout.SetStyleClass("CollectionWorkoutCategoryCellLayout");

            _categoryNameText = new Label();
            _categoryNameText.SetStyleClass("CollectionWorkoutCategoryCellName");
            // The path is relative to the cell's binding context, so the name follows that
            // context's Model.
            _categoryNameText.SetBinding(Label.TextProperty, "Model.Name");

            var allText = new Label
            {
                Text = "ALL"
            };
            allText.SetStyleClass("CollectionWorkoutCategoryCellAllText");

            var arrowIcon = new TintImage();
            arrowIcon.SetStyleClass("CollectionWorkoutCategoryCellArrow");

            // The empty view starts hidden and is shown only by OnModelUpdated.
            _emptyView = GetEmptyView();
            _emptyView.IsVisible = false;

            _carouselView = new CollectionView
            {
                ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Horizontal)
            };
            _carouselView.SetStyleClass("CollectionWorkoutCategoryCellCarouselView");
            _carouselView.SetBinding(ItemsView.ItemsSourceProperty, "WorkoutsItems");

            _carouselView.ItemTemplate = GetWorkoutTemplate();
            // A non-null Footer object is set so a FooterTemplate assigned later in OnModelUpdated
            // has a footer to render.
            _carouselView.Footer = " ";

            _cellLayout.Children.Add(_categoryNameText);
            _cellLayout.Children.Add(arrowIcon);
            _cellLayout.Children.Add(allText);
            // The carousel and the empty view both sit at column 0, row 1 and overlap, so toggling
            // the empty view's visibility decides which one is seen.
            _cellLayout.Children.Add(_carouselView, 0, 1);
            _cellLayout.Children.Add(_emptyView, 0, 1);

            Content = _cellLayout;
        }

        /// <summary>
        /// Overridden with an empty body that does not call the base implementation.
        /// </summary>
        public override void SetBindings(params string[] propNameBindings)
        {

        }

        protected override void OnModelUpdated(object model)
        {
            // Scrolls back to the first item without animation, so a reused cell does not keep the
            // previous model's scroll offset.
            _carouselView.ScrollTo(0, -1, ScrollToPosition.Start, false);
            // The empty view is hidden first, so it only reappears when the check below matches
            // again.
            _emptyView.IsVisible = false;

            if(model is WorkoutCategoryViewModel data)
            {
                // The "SEE ALL" footer exists only while SeeAll is true. Otherwise the template is
                // cleared, so the reused cell drops any earlier footer.
                _carouselView.FooterTemplate = data.SeeAll ? new DataTemplate(() => GetLastView()) : null;
                              
                var workoutCategory = ViewModelHelper.GetModelFromObject<Index>(model);
                // The empty message shows only when there are no items and the category name
                // equals exactly "Saved Workouts". Any other empty category shows a blank row.
                if(workoutCategory != null && data.WorkoutsItems.Count == 0 && workoutCategory.Name == "Saved Workouts")
                {
                    _emptyView.IsVisible = true;
                }
            }
        }

        private DataTemplate GetWorkoutTemplate()
        {
            return new DataTemplate(() =>
            {
                // The concrete workout cell comes from the IoC container, so whatever is
                // registered for the base CollectionWorkoutCell type is what appears here.
                var view = Resolver.Resolve<Cells.CollectionCells.CollectionWorkoutCell>();

                var binding = new TapGestureRecognizer();
                binding.SetBinding(TapGestureRecognizer.CommandProperty, "SeeWorkoutCommand");
                binding.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");

                view.GestureRecognizers.Add(binding);

                return view;
            });
        }

        private View GetEmptyView()
        {
            var emptyLayout = new Grid();
            emptyLayout.SetStyleClass("EmptyLayout");

            var image = new Image();
            image.SetStyleClass("EmptyLayoutImageStar");

            var label = new Label
            {
                Text = "To save your favourite workouts click on the star icon.\nYour favourites will appear here."
            };
            label.SetStyleClass("EmptyLayoutTitle");

            emptyLayout.Children.Add(image);
            emptyLayout.Children.Add(label, 0, 1);

            return emptyLayout;
        }

        private View GetLastView()
        {
            var tapGestureRecognizer = new TapGestureRecognizer();
            // The binding source is the BindingContext captured when the footer view is built. The
            // tap therefore runs OpenCategoryCommand from the row's context, not from the footer's
            // own context.
            tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("OpenCategoryCommand", source: this.BindingContext));

            var layout = new Grid();
            layout.SetStyleClass("EmptyLayout");
            layout.GestureRecognizers.Add(tapGestureRecognizer);

            var label = new Label
            {
                Text = "SEE ALL"
            };
            label.SetStyleClass("EmptyLayoutTitle");

            // The label goes in row 1 of the grid, following the same row placement as the empty
            // view's title.
            layout.Children.Add(label, 0, 1);

            return layout;
        }
    }
}
