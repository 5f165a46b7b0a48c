/*
 * Shows a searchable list of activity categories for picking one as a filter, and hands the choice
 * back through Callback. Each time the page appears it reloads, sending the search bar text as a
 * full-text filter to the categories index. Tapping a row, or the Clear toolbar button, invokes
 * Callback with the tapped category (or null) and then pops the page. When Callback is unset, a
 * tap only closes the page.
 */
using System;
using System.Threading.Tasks;
using App.Platform;
using App.Platform.Forms.Pages;
using App.Platform.Ioc;
using App.Platform.Services.SettingsService;
using Member.Base.Api.Controllers.Services;
using Member.Base.Api.Models.ActivityCategories.Index;
using Member.Base.Api.Models.Serialize.ActivityCategory;
using Member.Base.Cells;
using Member.Base.Pages.Schedule;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Index = Member.Base.Api.Models.Serialize.ActivityCategory.Index;

namespace Member.Base.Pages.Services
{
    [Provides(typeof(ActivityCategoriesFilterPage))]
    public class ActivityCategoriesFilterPage : AsyncBaseListViewPageWithIntent<EmptyIntent, ActivityCategoryCell>
    {
        /// <summary>
        /// Receives the chosen category, or null when Clear is pressed or the tapped item is not an
        /// Index.
        /// </summary>
        public Action<Index> Callback { get; set; }
        protected override void SetupToolbar()
        {
            Title = Localization.ActivityCategoriesPage.Title;
            SearchBar.Placeholder = Localization.ActivityCategoriesPage.SearchPlaceholder;
            // The Clear button reuses the tap path with null, so Callback sees null and the page
            // closes just as it does on a real selection.
            ToolbarElements.Add(new Button
            {
                StyleClass = new[] { "ToolbarLayoutButtonToolbarRectangleButton" },
                ClassId = "ToolbarRectangleButton",
                Text = Localization.FeedbackPage.Clear,
                Command = new Command(() => OnItemTapped(null))
            });
            base.SetupToolbar();
        }
        
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Reloading on every appearance refetches the list with whatever text the search bar
            // holds at that moment.
            ReloadContent();
        }
        protected override Task OnItemTapped(object item)
        {
            Callback?.Invoke(item as Index);
            // The pop is started but not awaited, so the returned task completes before navigation
            // finishes.
            Navigation.PopAsync();
            return Task.FromResult(false);
        }

        protected override async Task LoadPageAsync()
        {
            Member.Base.Api.Models.ActivityCategories.Index.Request request = new Member.Base.Api.Models.ActivityCategories.Index.Request
            {
                UnifiedFilters = new Request.UnifiedFiltersHash
                {
                    Fulltext = SearchBar.Text
                }
            };
            Member.Base.Api.Models.ActivityCategories.Index.Response response = await new ActivityCategoriesController().IndexAsync(request);
            if (!response.IsSuccessStatusCode)
            {
                // On a failed response ItemsSource is left untouched and the page switches to its
                // failure handling.
                OnPageFailed();
                return;
            }
            ItemsSource = response.ActivityCategories;
        }
    }
}
