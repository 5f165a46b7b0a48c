/*
 * Lists the trainers who have time slots for the service, location and time range of a chosen
 * slot, and opens the booking page for a tapped trainer. LoadPageAsync fetches the slots for
 * TimeSlot, keeps them in TimeSlots and shows one entry per trainer. OnItemTapped then looks up
 * that trainer's slot in TimeSlots. TimeSlot must be set before the page appears, because
 * OnAppearing reloads the content each time.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using App.Platform.Api;
using App.Platform.Forms.Pages;
using App.Platform.Ioc;
using App.Platform.Services.SettingsService;
using Member.Base.Api.Controllers.Schedule;
using Member.Base.Api.Controllers.Users;
using Member.Base.Api.Models.Appointments.TimeSlots;
using Member.Base.Cells.CollectionCells;
using Member.Base.Views.BottomToolbars;
using TimeSlotIndex = Member.Base.Api.Models.Serialize.TimeSlot.Index;
using TrainerIndex = Member.Base.Api.Models.Serialize.Trainer.Index;

namespace Member.Base.Pages.Trainers
{
    [Provides(typeof(BookingTrainersPage))]
    public class BookingTrainersPage : AsyncBaseListViewPageWithIntent<EmptyIntent, CollectionTrainerCell>
    {
        #region Fields, Events, Properties

        protected override bool UseCollectionView => true;

        public TimeSlotIndex TimeSlot { get; set; }

        public List<TimeSlotIndex> TimeSlots { get; set; }

        #endregion

        #region Methods

        protected override void SetupControls()
        {
            base.SetupControls();

            SearchBar.Placeholder = Localization.TrainersPage.SearchPlaceholder;
        }

        protected override void SetupBottomBar()
        {
            BottomToolbar = new RollersBottomToolbar()
                .WithLocations(true, onUpdate: null, labelSelector:null)
                .WithLinkedClients(null)
                .Build();
        }

        protected override async Task OnItemTapped(object item)
        {
            if (item is TrainerIndex model)
            {
                // page.TimeSlot is the same object as this page's TimeSlot, so replacing its
                // TrainerActivity also changes it here. First throws if no slot in TimeSlots has
                // both the tapped trainer's id and the chosen slot's service id.
                await NavigationService.NavigateToAsync<BookingTrainerPage>(delegate (BookingTrainerPage page)
                {
                    page.ModelId = model.Id;
                    page.TimeSlot = TimeSlot;
                    page.TimeSlot.TrainerActivity = TimeSlots.First(x => x.TrainerActivity.Trainer.Id == model.Id
                    && x.TrainerActivity.Service.Id == TimeSlot.TrainerActivity.Service.Id).TrainerActivity;
                }, true);
            }
        }

        protected override void SetupListViewHeader()
        {
            // Index 0 puts the search bar above the list inside the content stack.
            ContentStackLayout.Children.Insert(0, SearchBar);
        }

        protected override async Task LoadPageAsync()
        {
            // The request reuses the chosen slot's service, location and time range. ClientId is
            // null when no linked client is selected.
            var request = new Request()
            {
                ServiceId = TimeSlot.TrainerActivity.Service.Id,
                LocationId = TimeSlot.TrainerActivity.Location.RealId,
                Since = TimeSlot.Since,
                Till = TimeSlot.Till,
                ClientId = Resolver.Resolve<IRuntimeSettingsService>().LinkedClients.Current?.Id
            };
            var response = await new AppointmentsController().TimeSlotsAsync(request);
            if (response.IsSuccessStatusCode)
            {
                TimeSlots = response.TimeSlots;
                // Removes duplicate trainers by Id, keeping the first occurrence: slots for
                // trainers 5, 7, 5 give trainers 5 and 7. A null slot list leaves ItemsSource
                // null. A failed response leaves both properties unchanged.
                ItemsSource = TimeSlots?.Select(x => x.TrainerActivity.Trainer).GroupBy(trainer => trainer.Id).Select(group => group.FirstOrDefault());
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            ReloadContent();
        }

        #endregion
    }
}
