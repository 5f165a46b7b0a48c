using System;
using App.Platform;
using App.Platform.Forms;
using Xamarin.Forms;
using App.Platform.Ioc;
using App.Platform.Services.SettingsService;
using Brasalia.Core.Api;
using Member.Base.Api.Models.Occurrences.Index;
using Member.Base.Views.BottomToolbars;

namespace Member.Base.Pages.Schedule
{
    [Provides(typeof(MySchedulePage))]
    public class MySchedulePage : BaseSchedulePage
    {
        /// <inheritdoc />
        public MySchedulePage(IRuntimeSettingsService runtimeSettings) : base(runtimeSettings) 
        {
        }

        protected override void SetupControls()
        {
            base.SetupControls();
            Title = Localization.SchedulePage.MyScheduleTitle;
        }

        protected override void SetupLayout()
        {
            base.SetupLayout();

            var locations = Resolver.Resolve<IRuntimeSettingsService>().Locations;

            // If there are more than one locations available, we force
            // the user to select their current location because there are
            // potentially too many items in the schedule, otherwise irrelevant.
            if (locations.All?.Count > 1 && BottomToolbar is RollersBottomToolbar)
            {
                // Runs only when the bottom bar is a RollersBottomToolbar, so the member can pick
                // a location from it; without that bar the current location is left as it is.
                locations.Current = locations.NullLocation;
            }
        }

        protected override void SetupBottomBar()
        {
            // Setup the bottom toolbar
            var toolbar = new RollersBottomToolbar();
            // Both pickers call ReloadContent when moved, so each change requests the schedule
            // again.
            toolbar.WithLocations(false, onUpdate: ReloadContent, isNullLocationAllowed: true);
            toolbar.WithLinkedClients(onUpdate: ReloadContent);

            // Build runs after both pickers are added and before the toolbar is assigned.
            toolbar.Build();
            BottomToolbar = toolbar;
        }

        protected override Member.Base.Api.Models.Occurrences.Index.Request PrepareRequestMessageAsync()
        {
            var request = base.PrepareRequestMessageAsync();
            request.UnifiedFilters.ServiceCategoryId = null;
            // ClientId follows the linked-client picker; when no linked client is current, it is
            // null.
            request.UnifiedFilters.ClientId = RuntimeSettings.LinkedClients.Current?.Id;
            request.UnifiedFilters.Individual = null;
            request.UnifiedFilters.ActivityCategoryId = null;
            request.UnifiedFilters.TrainerId = null;
            request.UnifiedFilters.ServiceId = null;
            // LocationId keeps the base request's value, which follows the location picker and
            // is left out for all locations.
            return request;
        }
    }

}
