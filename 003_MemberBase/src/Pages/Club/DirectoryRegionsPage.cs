/*
 * Lists regions from the runtime settings and filters them locally by the search text, without any
 * network call. Tapping a region opens the clubs page with a new intent that holds that region.
 */
using System;
using System.Threading.Tasks;
using Brasalia.Core.Api.Models.Serialize.Region;
using App.Platform.Forms.Pages;
using Xamarin.Forms;
using Member.Base.Api.Models.Serialize.Directory;
using Member.Base.Cells.CollectionCells;
using System.Linq;
using App.Platform.Ioc;
using App.Platform.Services.SettingsService;
using Xamarin.Forms.Xaml;

namespace Member.Base.Pages.Club
{
    [Provides(typeof(DirectoryRegionsPage))]
    public class DirectoryRegionsPage : AsyncBaseListViewPageWithIntent<EmptyIntent, CollectionArrowItem>
    {
        protected override bool UseCollectionView
        {
            get { return true; }
        }

        protected override bool EnableStarButton
        {
            get { return true; }
        }

        protected override void SetupLayout()
        {
            base.SetupLayout();

            Title = Localization.ClubDirectory.RegionsTitle;
            SearchBar.Placeholder = Localization.ClubDirectory.SearchRegions;
        }

        protected override void SetupControls()
        {
            // Bindings are assigned before the base call, so they are already set while base setup
            // runs.
            ListCellBindings = new[] {"Name"};

            base.SetupControls();
        }

        protected override async Task OnItemTapped(object item)
        {
            // If the item is not a region Index, SelectedRegion is null and the clubs page shows
            // all clubs with its region bar hidden.
            await NavigationService.NavigateToAsync<ClubDirectoryIntent, DirectoryClubsPage>(new ClubDirectoryIntent
            {
                SelectedRegion = item as Brasalia.Core.Api.Models.Serialize.Region.Index
            }, true);
        }

        protected override void SetupListViewHeader()
        {
            ContentStackLayout.Children.Insert(0, SearchBar);
        }

        protected override Task LoadPageAsync()
        {
            var locations = Resolver.Resolve<IRuntimeSettingsService>().Locations;
            var allLocations = locations.All;

            // A region is kept only if it is not disabled, the first location with its Id has
            // DirectoryIsEnabled set, and its name starts with the trimmed search text, ignoring
            // case. A missing location or location list excludes it, and empty search text matches
            // every name, so " nor " keeps "North". The query is deferred, so the search text is
            // read when the list enumerates it. A null region list gives a null source.
            var filteredRegions = locations.Regions?.Where(r =>
                !r.Disabled && (allLocations?.FirstOrDefault(l => l.RegionId == r.Id)?.DirectoryIsEnabled ?? false) &&
                r.Name.StartsWith(SearchBar.Text?.Trim() ?? string.Empty, StringComparison.CurrentCultureIgnoreCase));

            ItemsSource = filteredRegions;
            // The work is done synchronously, so an already finished task is returned.
            return Task.FromResult(true);
        }
    }
}
