/*
 * Lists workouts in a vertical collection view with 15 units between items. The header shows the
 * category name taken from the intent. Each workout is wrapped in a WorkoutViewModel whose
 * ExpandCommand toggles its IsExpand flag, and WorkoutTemplateSelector uses that flag to choose
 * the cell. Tapping an item whose model is an Index opens the workout landing page for it, and the
 * base tap handling then runs as well.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Brasalia.Core.Api.Models.Serialize.Tag;
using Member.Base.Api.Models.Serialize.Workout;
using Xamarin.Forms;
using App.Platform.Forms.Pages;
using Member.Base.ViewModels.Cells;
using App.Platform.Ioc;
using Member.Base.Cells.CollectionCells;
using Member.Base.Cells.CollectionCells.TS1;
using Member.Base.Helpers;
using App.Platform.Utils;
using App.Platform.Forms.Helpers;

namespace Member.Base.Pages.Workouts.TS1
{
    public class WorkoutsPage : Pages.Workouts.WorkoutsPage
    {
        private Label _categoryLabel;
        protected List<WorkoutViewModel> WorkoutViewModels { get; set; }
        protected Grid PageLayout { get; set; }

        protected override bool UseCollectionView => true;

        protected override void SetupControls()
        {
            base.SetupControls();

            _categoryLabel = new Label();

            CollectionList.ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Vertical)
            {
                ItemSpacing = 15
            };

            CollectionList.ItemTemplate = new WorkoutTemplateSelector();
        }

        /// <summary>
        /// Left empty, so base.SetupToolbar is not called from this override.
        /// </summary>
        protected override void SetupToolbar()
        {

        }

        protected override void SetupLayout()
        {
            // Replaces the base layout with a grid that contains only the collection list.
            PageLayout = new Grid();
            PageLayout.Children.Add(CollectionList);
            Content = PageLayout;
        }

        protected override void SetupListViewHeader()
        {
            var layout = new Grid();
            layout.SetStyleClass("HeaderLayout");
            _categoryLabel.SetStyleClass("CategoryText");
            layout.Children.Add(_categoryLabel);
            CollectionList.Header = layout;
        }

        protected override void OnIntentSet()
        {
            base.OnIntentSet();

            _categoryLabel.Text = Intent?.Name;
        }

        protected override void OnPageLoaded()
        {
            base.OnPageLoaded();

            // When there are no workouts the method returns early, so ItemsSource keeps whatever
            // it held before.
            if (Workouts == null || !Workouts.Any())
            {
                return;
            }
            WorkoutViewModels = Workouts.Select(x => new WorkoutViewModel(x)
            {
                ExpandCommand = new Command(UpdateItemSource)
            }).ToList();

            ItemsSource = WorkoutViewModels;
        }

        protected override async Task OnItemTapped(object item)
        {
            if (item is WorkoutViewModel viewModel && viewModel.Model is Member.Base.Api.Models.Serialize.Workout.Index model)
            {
                await NavigationService.NavigateToAsync<Pages.Workouts.WorkoutLandingPage>(page => { page.Model = model; });
            }

            // Runs for every tap, whether or not the navigation above happened.
            await base.OnItemTapped(item);
        }

        /// <summary>
        /// Flips IsExpand and then passes the same object to ReplaceItem. Because
        /// WorkoutTemplateSelector reads IsExpand, the item switches between the collapsed and
        /// expanded cells when it is re-templated.
        /// </summary>
        protected void UpdateItemSource(object obj)
        {
            if (obj is WorkoutViewModel viewModel)
            {
                viewModel.IsExpand = !viewModel.IsExpand;
            }
            ItemsCollection.ReplaceItem(obj);
        }
    }
}
