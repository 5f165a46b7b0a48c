/*
 * Shows a searchable list of services that can be filtered by star, for the current service
 * category and location and an optional activity category; tapping a service opens ServicePage
 * with its id. SetupControls first makes sure a current location is set, using the user's home
 * location when the current one is the null location. LoadPageAsync builds the request from these
 * filters and fills the list, or reports failure. The bottom toolbar's location picker reloads the
 * list on change.
 */
using App.Platform.Forms.Pages;
using App.Platform.Ioc;
using App.Platform.Services.SettingsService;
using Member.Base.Api.Controllers.Services;
using Member.Base.Api.Models.Services.Index;
using Member.Base.Cells;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Member.Base.Pages.Services
{
    [Provides(typeof(ServicesPage))]
    public class ServicesPage : AsyncBaseListViewPageWithIntent<EmptyIntent, CollectionServiceItem>
    {
        protected override bool EnableStarButton => true;
        protected override bool UseCollectionView => true;

        public Member.Base.Api.Models.Serialize.ActivityCategory.Index ActivityCategory { get; set; }

        protected override void SetupControls()
        {
            base.SetupControls();
            SearchBar.Placeholder = Localization.ServicesPage.SearchPlaceholder;

            // Fallback for when for some reason the location is not correctly set -> map is otherwise empty
            var runtimeLocations = Resolver.Resolve<IRuntimeSettingsService>().Locations;
            // Runs only when no real location is selected. It looks up the user's home location by
            // Id and keeps the null location if none matches or All is null.
            if (runtimeLocations.Current == runtimeLocations.NullLocation)
            {
                var homeLocation = runtimeLocations.All?
                    .FirstOrDefault(location => location.Id == Resolver.Resolve<IRuntimeSettingsService>().Session.CurrentUser.HomeLocationId);

                Resolver.Resolve<IRuntimeSettingsService>().Locations.Current = homeLocation ?? runtimeLocations.NullLocation;
            }
        }

        protected override void OnIntentSet()
        {
            base.OnIntentSet();

            // The current category's member-app name takes precedence over the localized page
            // title.
            Title = Resolver.Resolve<IRuntimeSettingsService>().ServiceCategories.Current?.NameInMemberApp ?? Localization.ServicesPage.Title;
        }

        protected override void SetupBottomBar()
        {
            // The location picker is unlocked, and any change triggers ReloadContent with the new
            // location.
            BottomToolbar = new Views.BottomToolbars.RollersBottomToolbar()
                .WithLocations(isLocked: false, onUpdate: ReloadContent, null)
                .WithLinkedClients().Build();
        }

        protected override async Task OnItemTapped(object item)
        {
            if (item is Member.Base.Api.Models.Serialize.Service.Index service)
            {
                await NavigationService.NavigateToAsync<ServicePage>((page) =>
                {
                    page.ModelId = service.Id;
                });
            }
        }

        protected override void SetupListViewHeader()
        {
            ContentStackLayout.Children.Insert(0, SearchBar);
        }

        protected override async Task LoadPageAsync()
        {
            var request = PrepareRequest();
            var response = await new ServicesController().IndexAsync(request);
            // On a failed response ItemsSource keeps its previous value and OnPageFailed handles
            // the page state.
            if (response.IsSuccessStatusCode)
            {
                ItemsSource = response.Services;
            }
            else
            {
                OnPageFailed();
            }
        }

        /// <summary>
        /// A null ActivityCategory or category leaves that filter value null; results are sorted by
        /// name.
        /// </summary>
        protected virtual Request PrepareRequest()
        {
            return new Request
            {
                UnifiedFilters = new Request.UnifiedFiltersHash
                {
                    Starred = ShowStarred,
                    ActivityCategoryId = ActivityCategory?.Id,
                    ServiceCategoryId = Resolver.Resolve<IRuntimeSettingsService>().ServiceCategories.Current?.Id,
                    Fulltext = SearchBar.Text,
                    LocationId = Resolver.Resolve<IRuntimeSettingsService>().Locations.Current?.RealId
                },
                UnifiedSorting = new Request.UnifiedSortingHash
                {
                    Name = true
                }
            };
        }
    }
}
