/*
 * Lists workout categories, each with up to five of its workouts, followed by a Favourites group
 * of starred workouts. LoadPageAsync runs after the base has loaded WorkoutCategories and fetches
 * the workouts for all their ids into _workouts. OnPageLoaded then groups that list by category
 * name, in the order of WorkoutCategories. Tapping a workout opens its landing page. The search
 * button filters the workouts already loaded by title and opens a results page without querying
 * again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using App.Platform.Api;
using App.Platform.Ioc;
using App.Platform.Utils;
using Member.Base.Api.Controllers.Media;
using Workout = Member.Base.Api.Models.Serialize.Workout;
using WorkoutCategory = Member.Base.Api.Models.Serialize.WorkoutCategory;
using Member.Base.Api.Models.Workouts.Index;
using Member.Base.Cells;
using Member.Base.ViewModels.Cells;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using Index = Member.Base.Api.Models.Workouts.Index;

namespace Member.Base.Pages.Workouts.TS1
{
    public class WorkoutCategoriesPage : Member.Base.Pages.Workouts.WorkoutCategoriesPage
    {
        /// <summary>
        /// Set by LoadPageAsync and read by OnPageLoaded and OnSearchButtonPressed; it is null
        /// before the first load.
        /// </summary>
        List<Workout.Index> _workouts;
        
        protected override bool UseCollectionView => true;
        
        protected override void OnPageLoading()
        {
            base.OnPageLoading();

            SearchBar.Placeholder = Localization.WorkoutsPage.SearchPlaceholder;
        }
        
        protected override void SetupControls()
        {
            base.SetupControls();
            
            // A vertical single-column list with 30 units between category rows.
            CollectionList.ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Vertical)
            {
                ItemSpacing = 30
            };
        }

        protected override void SetupListViewHeader()
        {
        }

        protected override async Task LoadPageAsync()
        {
            await base.LoadPageAsync();

            // Relies on base.LoadPageAsync having filled WorkoutCategories; every category id goes
            // into one request.
            var ids = WorkoutCategories.Select(x => x.Id).ToList();
            
            var request = new Index.Request
            {
                UnifiedFilters = new Index.Request.UnifiedFiltersHash
                {
                    CategoryIds = RequestHelper.NullOrArray(ids)
                },
                UnifiedSorting = new Index.Request.UnifiedSortingHash()
            };
            
            var controller = new WorkoutsController();
            
            var response = await controller.IndexAsync(request, true);

            _workouts = response.Workouts;
        }

        protected override void SetupLoadedLayout()
        {
            base.SetupLoadedLayout();
            
            // The check stops repeated loads from inserting the search bar a second time.
            if (!ContentStackLayout.Children.Contains(SearchBar))
            {
                ContentStackLayout.Children.Insert(0, SearchBar);
            }
        }

        protected override void OnPageLoaded()
        {
            base.OnPageLoaded();

            // Nothing is bound if no workouts were loaded.
            if (_workouts == null)
            {
                return;
            }

            var items = new List<WorkoutCategoryViewModel>();
            var categoryNames = WorkoutCategories.Select(x => x.Name).ToList();

            // Workouts with an empty category name are dropped, and groups are ordered by the
            // index of their name in WorkoutCategories. Example: categories [Strength, Cardio] and
            // workouts Cardio×7, Strength×2, Yoga×1 sort as Yoga (-1), Strength (0), Cardio (1).
            // Yoga is then skipped because no category matches it.
            foreach (var category in _workouts.Where(x=>!string.IsNullOrEmpty(x.CategoryName)).GroupToDictionary(key => key.CategoryName).OrderBy(x => categoryNames.IndexOf(x.Key)))
            {
                var categoryIndex = WorkoutCategories.FirstOrDefault(x => x.Name == category.Key);

                if (categoryIndex != null)
                {
                    // Take(5) caps each row, so in the example Cardio shows 5 of its 7 workouts
                    // and Strength shows both of its 2.
                    var workoutVms = category.Value.Take(5).Select(x => new WorkoutViewModel(x)
                    {
                        SeeWorkoutCommand = new Command(OnItemWorkoutTapped)
                    }).ToList();

                    if (workoutVms.Count > 0)
                    {
                        var categoryVm = new WorkoutCategoryViewModel
                        {
                            Model = categoryIndex,
                            WorkoutsItems = workoutVms
                        };
                    
                        // SeeAll and the open command are set only when Take(5) cut some workouts
                        // off, which is Cardio in the example.
                        if (category.Value.Count > 5)
                        {
                            categoryVm.SeeAll = true;
                            categoryVm.OpenCategoryCommand = new Command(obj => OnItemTapped(categoryVm));
                        }
                        
                        items.Add(categoryVm);
                    }
                }
            }

            // Favourites is always added last, even when no workout is starred, in which case its
            // list is empty. Its IsAll is false, so OnItemTapped never navigates for it.
            var all = new WorkoutCategoryViewModel
            {
                IsAll = false,
                Model = new WorkoutCategory.Index
                {
                    Name = "Favourites"
                },
                WorkoutsItems = _workouts.Where(x=>x.Starred).Select(x => new WorkoutViewModel(x)
                {
                    SeeWorkoutCommand = new Command(OnItemWorkoutTapped)
                }).ToList()
            };
            
            items.Add(all);
            
            ItemsSource = items;
        }

        protected override void SetupToolbar()
        {
        }

        protected override async Task OnItemTapped(object item)
        {
            // Navigates only for category models whose IsAll is true, passing the category model
            // as the intent of WorkoutsPage.
            if (item is WorkoutCategoryViewModel model && model.IsAll)
            {
                await NavigationService.NavigateToAsync<WorkoutCategory.Index, WorkoutsPage>((WorkoutCategory.Index) model.Model);
            }
        }

        /// <summary>
        /// async void because it runs as a Command action, which cannot await a Task.
        /// </summary>
        async void OnItemWorkoutTapped(object item)
        {
            if (item is WorkoutViewModel model)
            {
                if (model.Model is Workout.Index index)
                {
                    await NavigationService.NavigateToAsync<WorkoutLandingPage>(page => page.Model = index);
                }
            }
        }

        /// <summary>
        /// Overridden with no body, so this page searches only from OnSearchButtonPressed.
        /// </summary>
        protected override void SearchTriggered()
        {
        }

        protected override async void OnSearchButtonPressed()
        {
            var text = SearchBar.Text;

            if (!string.IsNullOrWhiteSpace(text))
            {
                // Matches anywhere in the title and ignores case, so "run" finds "Morning Run". If
                // _workouts is null, the results page gets an empty list. Blank text opens
                // nothing.
                var workoutsResult = _workouts?.Where(x => x.Title.Contains(text, StringComparison.InvariantCultureIgnoreCase)).ToList();
                
                await NavigationService.NavigateToAsync<WorkoutCategory.Index, WorkoutsResultPage>(page => page.Workouts = workoutsResult ?? new List<Workout.Index>(), null);
            }
        }
    }
}
