/*
 * Lists activity categories that match the search bar text and opens the services list for the
 * category that is tapped. LoadPageAsync queries the categories index with the search text as a
 * full-text filter. A tap navigates to ServicesPage and hands it the tapped category. The search
 * bar sits in the list header, above a description label.
 */
using System.Threading.Tasks;
using Member.Base.Api.Models;
using Member.Base.Api.Models.ActivityCategories.Index;
using Member.Base.Api.Models.Serialize.ActivityCategory;
using App.Platform.Ioc;
using App.Platform.Forms.Pages;
using Member.Base.Api.Controllers.Services;
using App.Platform.Forms.Controls;
using App.Platform;
using App.Platform.Services.SettingsService;
using Member.Base.Cells;
using Member.Base.Pages.Schedule;
using Xamarin.Forms;

namespace Member.Base.Pages.Services
{
    [Provides(typeof(ActivityCategoriesPage))]
    public class ActivityCategoriesPage : AsyncBaseListViewPageWithIntent<EmptyIntent, ActivityCategoryCell>
    {
        protected override void SetupUI()
        {
            base.SetupUI();
            Title = Localization.ActivityCategoriesPage.Title;
            SearchBar.Placeholder = Localization.ActivityCategoriesPage.SearchPlaceholder;
        }
        protected override async Task OnItemTapped(object item)
        {
            await NavigationService.NavigateToAsync<ServicesPage>(page =>
            {
                // The as cast gives null for any item that is not an Index, so ServicesPage then
                // receives no category.
                page.ActivityCategory = item as Index;
            });
        }

        protected override void SetupListViewHeader()
        {
            App.Platform.Forms.Controls.ListView parent = ListView;
            // The header stacks the shared SearchBar above a localized description label, so the
            // description stays directly under the search field.
            parent.Header = new StackLayout
            {
                Children =
                {
                    SearchBar,
                    new Label
                    {
                        Text = Localization.ActivityCategoriesPage.SearchDescription,
                        ClassId = "HeaderLabel"
                    }
                }
            };
        }

        protected override async Task LoadPageAsync()
        {
            Request request = new Request
            {
                UnifiedFilters = new Request.UnifiedFiltersHash
                {
                    Fulltext = SearchBar.Text
                }
            };
            Response response = await new ActivityCategoriesController().IndexAsync(request);
            // Unlike the filter page, a failed response is ignored here: the list keeps its
            // previous items and OnPageFailed is not called.
            if (response.IsSuccessStatusCode)
            {
                ItemsSource = response.ActivityCategories;
            }
        }
    }
}
