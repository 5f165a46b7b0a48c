/*
 * Club-wide schedule page on top of BaseSchedulePage. It titles itself after the current service
 * category, picks a starting location from the user's settings, and narrows the base request to
 * non-individual occurrences that start no earlier than now.
 */
using System.Linq;
using Member.Base.Api.Models.Occurrences.Index;
using Member.Base.Api.Controllers.Services;
using Member.Base.Api;
using App.Platform.Ioc;
using App.Platform.Forms.Controls;
using App.Platform.Localization;
using App.Platform.Services.SettingsService;
using App.Platform.Utils;
using Brasalia.Core.Api;

namespace Member.Base.Pages.Schedule
{
    [Provides(typeof(ClubSchedulePage))]
    public class ClubSchedulePage : BaseSchedulePage
    {
        /// <summary>
        /// One-shot flag shared by all instances. When it is true, the next SetupLayout keeps the
        /// current location; SetupLayout then resets it to false.
        /// </summary>
        public static bool PreserveLocation { get; set; }
        public ClubSchedulePage(IRuntimeSettingsService runtimeSettings) : base(runtimeSettings) { }

        protected override void OnIntentSet()
        {
            base.OnIntentSet();
            Title = Resolver.Resolve<IRuntimeSettingsService>().ServiceCategories.Current?.NameInMemberApp ?? Localization.SchedulePage.ClubScheduleTitle;
        }

        protected override void SetupLayout()
        {
            base.SetupLayout();

            var locations = Resolver.Resolve<IRuntimeSettingsService>().Locations;

            if (!PreserveLocation)
            {
                var defaultId = Resolver.Resolve<IRuntimeSettingsService>().Session.CurrentUserProfile?.DefaultLocationId;
                var homeId = Resolver.Resolve<IRuntimeSettingsService>().Session.CurrentUser?.HomeLocationId;

                // Fallback order is the profile's default location, then the user's home location,
                // then NullLocation. A null All list also ends at NullLocation.
                locations.Current = locations.All?.FirstOrDefault(x => x.Id == defaultId) ?? 
                                    locations.All?.FirstOrDefault(x => x.Id == homeId) ??
                                    locations.NullLocation;
            }

            PreserveLocation = false;
        }

        protected override Request PrepareRequestMessageAsync()
        {
            var request = base.PrepareRequestMessageAsync();
            request.UnifiedFilters.Individual = false;

            // Past start times are clamped to the clock. For example, a request starting at
            // midnight made at 14:00 only asks for occurrences from 14:00 on.
            if (request.UnifiedFilters.Since < Resolver.Resolve<Clock>().Now)
            {
                request.UnifiedFilters.Since = Resolver.Resolve<Clock>().Now;
            }

            return request;
        }

        /// <summary>
        /// Returns true in every case, whatever filters are set.
        /// </summary>
        protected override bool ShouldShowNoOccurrencesLabel()
        {
            return true;
        }
    }
}
