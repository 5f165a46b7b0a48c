/*
 * Lists trainer activities that can be filtered by star, optionally narrowed to one Trainer, for
 * the current location and service category, ordered by service title. Tapping an activity opens
 * TimeslotsPage when its service has a group size of 1, and otherwise opens ClubSchedulePage with
 * the service and trainer. When Trainer is set, OnIntentSet replaces the generic title with one
 * that includes the trainer's first name. Changing the linked client in the bottom toolbar reloads
 * the list.
 */
using App.Platform.Forms.Pages;
using App.Platform.Ioc;
using App.Platform.Services.SettingsService;
using Member.Base.Api.Controllers.Services;
using Member.Base.Api.Models.Serialize.Trainer;
using Member.Base.Api.Models.TrainerActivities.Index;
using Member.Base.Cells.CollectionCells;
using Member.Base.Pages.Schedule;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Member.Base.Pages.Services
{
    [Provides(typeof(TrainerActivitiesPage))]
    public class TrainerActivitiesPage : AsyncBaseListViewPageWithIntent<EmptyIntent, CollectionTrainerActivityItem>
    {
        protected override bool EnableStarButton => true;
        protected override bool UseCollectionView => true;

        /// <summary>
        /// Set by the caller before the intent; null gives no trainer filter and keeps the generic
        /// title.
        /// </summary>
        public Show Trainer { get; set; }

        /// <summary>
        /// Passed to IndexAsync beside the request rather than inside its filters; defaults to
        /// true.
        /// </summary>
        protected bool ShowNonBookable { get; set; } = true;

        protected override void SetupLayout()
        {
            base.SetupLayout();

            // OnIntentSet may later replace this title with the personal one.
            Title = Localization.TrainerActivitiesPage.Title;
            SearchBar.Placeholder = Localization.TrainerActivitiesPage.SearchPlaceholder;
            base.SetupLayout();
        }

        protected override void SetupBottomBar()
        {
            // The linked-client picker reloads the list; the location picker has no reload
            // callback here.
            BottomToolbar = new Views.BottomToolbars.RollersBottomToolbar()
                .WithLocations(false)
                .WithLinkedClients(ReloadContent).Build();
        }

        protected void SwitchScheduleToLinkedClient(Brasalia.Core.Api.Models.Serialize.Client.Index client)
        {
        }

        protected override async Task OnItemTapped(object item)
        {
            var trainerActivity = item as Member.Base.Api.Models.Serialize.TrainerActivity.Index;

            // A group size of exactly 1 goes to timeslot booking; any other size goes to the club
            // schedule.
            if (trainerActivity.Service.GroupSize == 1)
            {
                await NavigationService.NavigateToAsync<TimeslotsPage>((page) =>
                {
                    page.TrainerActivity = trainerActivity;
                });
            }
            else
            {
                await NavigationService.NavigateToAsync<ClubSchedulePage>((page) =>
                {
                    page.Service = trainerActivity.Service;
                    page.Trainer = trainerActivity.Trainer;
                });
            }
        }

        protected override void SetupListViewHeader()
        {
            ContentStackLayout.Children.Insert(0, SearchBar);
        }

        protected virtual Request PrepareRequest()
        {
            return new Request()
            {
                UnifiedFilters = new Request.UnifiedFiltersHash
                {
                    TrainerId = Trainer?.Id,
                    LocationId = Resolver.Resolve<IRuntimeSettingsService>().Locations.Current?.RealId,
                    ServiceCategoryId = Resolver.Resolve<IRuntimeSettingsService>().ServiceCategories.Current?.Id,
                    Starred = ShowStarred
                }
            };
        }

        protected override async Task LoadPageAsync()
        {
            var request = PrepareRequest();
            var response = await new TrainerActivitiesController().IndexAsync(request, ShowNonBookable);
            if (response.IsSuccessStatusCode)
            {
                // Sorted on the client by service title; on a failed response the list is left
                // unchanged.
                ItemsSource = response.TrainerActivities.OrderBy(x => x.Service.ServiceTitle).ToList();
            }
        }

        protected override void OnIntentSet()
        {
            base.OnIntentSet();

            if (Trainer != null)
            {
                // The localized format string receives the trainer's first name as its only
                // argument.
                Title = string.Format(Localization.TrainerActivitiesPage.PersonalTitle, Trainer.FirstName);
            }
        }
    }
}
