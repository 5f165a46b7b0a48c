/*
 * Holds the app's in-memory runtime state: app settings, session, locations and regions, linked
 * clients, content providers, tags and service categories. The constructor calls Reset, so the
 * reset properties never start out null. LoadSavedData fills locations and linked clients from the
 * local repository. The Initialize methods fetch from API controllers, replace the lists, and
 * write locations and linked clients back to the repository. UpdateCurrentLocation and
 * UpdateLinkedClients pick a Current entry using the session's user and profile, so they only find
 * a match after Session has been filled.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using App.Platform.Services.SettingsService;
using Brasalia.Core.Api;
using App.Platform.Api.Controllers.Clubs;
using Brasalia.Core.Api.Models.Serialize.Location;
using App.Platform.Ioc;
using App.Platform.Services.DatabaseService;
using Brasalia.Core.Api.Models.Locations.Index;
using Member.Base.Api.Controllers.Clubs;
using Member.Base.Api.Controllers.Users;

namespace Member.Base.Services
{
    public class RuntimeSettingsService : IRuntimeSettingsService
    {
        public Brasalia.Core.Api.Models.MobileApplications.Settings.Response AppSettings
        {
            get;
            set;
        }

        public LinkedClients LinkedClients
        {
            get;
            private set;
        }

        public Permissions Permissions
        {
            get;
            set;
        }

        public Locations Locations
        {
            get;
            private set;
        }

        public string StoreUrl
        {
            get;
            set;
        }

        public ContentProviders ContentProviders
        {
            get;
            set;
        }

        public Session Session
        {
            get;
            private set;
        }

        public Tags Tags
        {
            get;
            private set;
        }

        public ServiceCategories ServiceCategories
        {
            get;
            private set;
        }

        public RuntimeSettingsService()
        {
            Reset();
        }

        public void Reset()
        {
            // Permissions and StoreUrl are not touched here, so they keep whatever values they had
            // before.
            AppSettings = new Brasalia.Core.Api.Models.MobileApplications.Settings.Response();

            Session = new Session();
            Tags = new Tags();
            ServiceCategories = new ServiceCategories();
            ContentProviders = new ContentProviders();
            LinkedClients = new LinkedClients();
            Locations = new Locations();
        }

        public void LoadSavedData()
        {
            List<Index> locations = Resolver.Resolve<IRepository>().GetAll<Index>(null, true);
            // Saved entries are appended to whatever the list already holds; they do not replace
            // it.
            Locations.All.AddRange(locations);
            UpdateCurrentLocation();

            List<Brasalia.Core.Api.Models.Serialize.Client.Index> linkedClients = Resolver.Resolve<IRepository>().GetAll<Brasalia.Core.Api.Models.Serialize.Client.Index>(null, true);
            LinkedClients.All.AddRange(linkedClients);
            UpdateLinkedClients();
        }

        public async Task InitializeLocation()
        {
            // Gives the placeholder "no location" entry its localized long and short labels.
            Locations.NullLocation.Name = Resolver.Resolve<Localization>().SchedulePage.AllLocations;
            Locations.NullLocation.ShortCode = Resolver.Resolve<Localization>().SchedulePage.AllButton;

            Request request = new Request
            {
                UnifiedFilters = new Request.UnifiedFiltersHash
                {
                    Hidden = false,
                    TagIds = Locations.DefaultTagIds
                },
                UnifiedSorting = new Request.UnifiedSortingHash
                {
                    Name = true
                }
            };

            Response response = await new LocationsController().IndexAsync(request);
            // If the call returns nothing, the current list is kept, and it is still saved to the
            // repository at the end.
            if (response?.Locations != null)
            {
                // Filter for only Parent Locations
                var locs = response.Locations.Where(x => x.ParentId == null)
                .OrderBy(x => x.Name).ToList();

                Locations.All.Clear();
                Locations.All.AddRange(locs);
            }

            // Regions
            var regionResponse = await new RegionsController()
                .IndexAsync(new()
                {
                    UnifiedFilters = new Member.Base.Api.Models.Regions.Index.Request.UnifiedFiltersHash
                    {
                        Disabled = false
                    },
                });
            // If the response has no region list, this is null and the ?? below turns it into an
            // empty list.
            var regions = regionResponse.Regions?.OrderBy(x => x.Name).ToList();

            Locations.Regions.Clear();
            Locations.Regions.AddRange(regions ?? new());

            // If regions has no items that have assigned locations, remove regions
            if (Locations.All.All(x => x.RegionId == null))
            {
                Locations.Regions?.Clear();
            }

            Resolver.Resolve<IRepository>().SaveAll<Index>(Locations.All, true);
        }

        public void UpdateCurrentLocation()
        {
            long? defaultId = Session.CurrentUserProfile?.DefaultLocationId;
            long? homeId = Session.CurrentUser?.HomeLocationId;
            // Priority is the profile's default location, then the user's home location, then the
            // first location that is not hidden. For example, with no default and homeId 7,
            // location 7 is chosen if it is in the list; otherwise the first visible one is used,
            // and Current is null if there is none.
            Locations.Current = Locations.All?.FirstOrDefault(x => x.Id == defaultId)
                ?? Locations.All?.FirstOrDefault(x => x.Id == homeId)
                ?? Locations.All?.FirstOrDefault(x => x.Hidden == false);
        }

        public async Task InitializeContentProvider()
        {
            var response = await new ContentProviderClubsController().LookupAsync();
            // A null Data becomes an empty collection through the target-typed new().
            ContentProviders.All = response.Data ?? new();
        }

        public void UpdateLinkedClients()
        {
            List<Brasalia.Core.Api.Models.Serialize.Client.Index> clients = LinkedClients.All;
            // The user id is read from the resolved IRuntimeSettingsService's Session, not from
            // this instance's own property. Current is null when no user is set or no linked
            // client matches that id.
            LinkedClients.Current = clients?.FirstOrDefault(client => client.Id == Resolver.Resolve<IRuntimeSettingsService>().Session.CurrentUser?.Id);
        }

        public async Task InitializeLinkedClients()
        {
            var response = await new ClientsController().LinkedAsync(new Member.Base.Api.Models.Clients.Linked.Request { IncludeSelf = true });

            // On a failed response the old list is kept, but it is still written back to the
            // repository below.
            if (response.IsSuccessStatusCode == true)
            {
                LinkedClients.All.Clear();
                LinkedClients.All.AddRange(response.Clients ?? new());
            }

            Resolver.Resolve<IRepository>().SaveAll<Brasalia.Core.Api.Models.Serialize.Client.Index>(LinkedClients.All, true);
        }
    }
}
