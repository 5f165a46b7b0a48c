/*
 * Lists workout categories in a grid, filtered by search text, an optional club from the intent
 * and the starred toggle. LoadPageAsync sends the filter built by PrepareRequest and keeps the
 * returned data, and OnPageLoaded binds that data as the items. Tapping a category opens
 * WorkoutsPage for it. The search bar sits at the top of the content, and a footer is added when
 * one is registered.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using App.Platform.Ioc;
using App.Platform.Forms.Pages;
using Brasalia.Core.Api.Models.Serialize.Club;
using Member.Base.Api.Controllers.Media;
using Member.Base.Api.Models.WorkoutCategories.Index;
using Member.Base.Cells.CollectionCells;
using Xamarin.Forms;

namespace Member.Base.Pages.Workouts
{
    [Provides(typeof(WorkoutCategoriesPage))]
    public class WorkoutCategoriesPage : AsyncBaseListViewPageWithIntent<Lookup, CollectionWorkoutCategoryCell>
    {
        protected override bool UseCollectionView => true;

        /// <summary>
        /// This turns on the base star filter, whose ShowStarred value PrepareRequest sends.
        /// </summary>
        protected override bool EnableStarButton => true;

        public List<Api.Models.Serialize.WorkoutCategory.Index> WorkoutCategories { get; set; }

        protected override void SetupControls()
        {
            base.SetupControls();
            // The grid has CellsInRow columns and scrolls vertically.
            CollectionList.ItemsLayout = new GridItemsLayout(CellsInRow, ItemsLayoutOrientation.Vertical);
        }

        protected override void SetupLayout()
        {
            base.SetupLayout();
            // The footer is optional and is resolved only when registered, so the page works
            // without it.
            if (Resolver.IsRegistered<IEscapeWorkoutCategoriesPageFooter>())
            {
                ContentStackLayout.Children.Add(Resolver.Resolve<IEscapeWorkoutCategoriesPageFooter>() as View);
            }
        }

        protected override void OnPageLoading()
        {
            base.OnPageLoading();
            // The title comes from the intent when one is given, and otherwise from the localized
            // default.
            Title = Intent != null ? Intent.Title : Localization.WorkoutCategoriesPage.Title;
            SearchBar.Placeholder = Localization.WorkoutCategoriesPage.SearchPlaceholder;
        }

        protected override async Task OnItemTapped(object item)
        {
            // The cast expects each item to be a WorkoutCategory.Index, which is what OnPageLoaded
            // binds.
            await NavigationService.NavigateToAsync<Api.Models.Serialize.WorkoutCategory.Index, WorkoutsPage>((Api.Models.Serialize.WorkoutCategory.Index) item, true);
        }
        protected override void SetupListViewHeader()
        {
            // The search bar goes above the list in the content stack rather than into a list
            // header.
            ContentStackLayout.Children.Insert(0, SearchBar);
        }

        protected override async Task LoadPageAsync()
        {
            var request = PrepareRequest();
            var response = await new WorkoutCategoriesController().IndexAsync(request);

            // On failure WorkoutCategories keeps its earlier value, which is null on the first
            // load.
            if (response.IsSuccessStatusCode)
            {
                WorkoutCategories = response.Data;
            }
        }


        protected override void OnPageLoaded()
        {
            base.OnPageLoaded();

            ItemsSource = WorkoutCategories;
        }

        protected Request PrepareRequest()
        {
            // ClubId is null without an intent, and hidden categories are always excluded.
            return new Request
            {
                UnifiedFilters = new Request.UnifiedFiltersHash
                {
                    Fulltext = SearchBar.Text,
                    ClubId = Intent?.Id,
                    Starred = ShowStarred,
                    Hidden = false
                }
            };
        }
    }
}
