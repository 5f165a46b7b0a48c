/*
 * Replaces the base MySchedulePage through Provides and adjusts how the list behaves. During
 * control setup it sets the resolved runtime settings' current location to NullLocation. Its
 * toolbar and bottom bar are left empty, and the list uses single selection with vertical spacing.
 * A tapped occurrence opens OccurrencePage with that occurrence's ids. Before the base page loads,
 * activity categories are fetched and stored in the repository; this continues until one request
 * succeeds.
 */
using Member.Frame.Extensions;
using App.Platform.Ioc;
using App.Platform.ViewModels;
using Member.Base.Api.Controllers.Services;
using Member.Base.Api.Models.ActivityCategories;
using Member.Base.Api.Models.Serialize.Occurrence;
using Member.Base.Helpers;
using Member.Base.Pages.Schedule;
using Brasalia.Core.Api;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Member.Frame.Pages.Schedule
{
    [Provides(typeof(Member.Base.Pages.Schedule.MySchedulePage))]
    public class MySchedulePage : Member.Base.Pages.Schedule.MySchedulePage
    {

        public MySchedulePage(App.Platform.Services.SettingsService.IRuntimeSettingsService runtimeSettings)
            : base(runtimeSettings)
        {
        }

        protected override void SetupControls()
        {
            base.SetupControls();

            var settings = Resolver.Resolve<App.Platform.Services.SettingsService.IRuntimeSettingsService>();

            var locations = settings.Locations;
            locations.Current = locations.NullLocation;
        }

        /// <summary>
        /// Empty overrides replace the base toolbar and bottom-bar setup, so neither runs for this
        /// page.
        /// </summary>
        protected override void SetupToolbar()
        {
        }



        protected override void SetupBottomBar()
        {
        }

        protected override async Task OnItemTapped(object item)
        {
            var model = ViewModelHelper.GetModelFromObject<Member.Base.Api.Models.Serialize.Occurrence.Index>(item);

            await NavigationService.NavigateToAsync<Member.Base.Pages.Schedule.OccurrencePage>(page =>
            {
                // Both ids come from the tapped occurrence. OccurrencePage uses ActivityCategoryId
                // in OnIntentSet to choose its color.
                page.ModelId = model.Id;
                page.ActivityCategoryId = model.ActivityCategoryId;
            }, true);
        }

        protected override void SetupLayout()
        {
            base.SetupLayout();

            CollectionList.SelectionMode = SelectionMode.Single;

            CollectionList.ItemsLayout =
                new LinearItemsLayout(ItemsLayoutOrientation.Vertical)
                {
                    ItemSpacing = 2,
                };
        }

        protected override async Task LoadPageAsync()
        {
            // A failed response leaves IsFiltersLoaded false, so the next load tries again.
            // base.LoadPageAsync runs in every case, whether the fetch succeeded, failed or was
            // skipped.
            if (!IsFiltersLoaded)
            {
                var activityCategories = new ActivityCategoriesController();
                var response = await activityCategories.IndexAsync();
                if (response.IsSuccessStatusCode)
                {
                    // Categories are saved before the base load starts, and only responses with a
                    // success status code are stored.
                    Resolver.Resolve<App.Platform.Services.DatabaseService.IRepository>().SaveAll(response.ActivityCategories);
                    IsFiltersLoaded = true;
                }
            }
            await base.LoadPageAsync();
        }
    }
}
