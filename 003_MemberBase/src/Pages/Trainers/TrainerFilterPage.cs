/*
 * Lets the user pick a trainer, or clear the choice, and hands the result back through Callback
 * before closing. Trainers are fetched by search text, current location and current service
 * category, sorted by name, and reloaded each time the page appears. The toolbar's clear button
 * goes through the same tap handler with a null item.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using App.Platform.Api;
using App.Platform.Commands;
using App.Platform.Forms.Pages;
using App.Platform.Ioc;
using App.Platform.Services.SettingsService;
using Member.Base.Api.Controllers.Users;
using Member.Base.Api.Models.Serialize.Trainer;
using Member.Base.Api.Models.Trainers.Index;
using Member.Base.Cells;
using Member.Base.Views.BottomToolbars;
using Xamarin.Forms;
using Index = Member.Base.Api.Models.Serialize.Trainer.Index;

namespace Member.Base.Pages.Trainers
{
    [Provides(typeof(TrainerFilterPage))]
    public class TrainerFilterPage : AsyncBaseListViewPageWithIntent<EmptyIntent, TrainerFilterCell>
    {
        /// <summary>
        /// Receives the chosen trainer. It gets null when the choice is cleared or when the tapped
        /// item is not a trainer.
        /// </summary>
        public Action<Index> Callback { get; set; }

        protected override void SetupControls()
        {
            base.SetupControls();

            SearchBar.Placeholder = Localization.TrainersPage.SearchPlaceholder;
        }

        protected override void OnIntentSet()
        {
            base.OnIntentSet();

            // Uses the current service category's member-app name as the title, and falls back to
            // the localized trainers title when there is no category or no name.
            Title = Resolver.Resolve<IRuntimeSettingsService>().ServiceCategories.Current?.NameInMemberApp ?? Localization.TrainersPage.Title;
        }

        protected override Task OnItemTapped(object item)
        {
            // The as cast turns anything other than a trainer into null, including the null sent
            // by the clear button. The pop is not awaited, and the returned task completes at
            // once.
            Callback?.Invoke(item as Index);
            Navigation.PopAsync();
            return Task.FromResult(false);
        }

        protected override void SetupListViewHeader()
        {
            ListView.Header = SearchBar;
        }

        protected override void SetupToolbar()
        {
            ToolbarElements.Add(new Button
            {
                StyleClass = new []{"ToolbarLayoutButtonToolbarRectangleButton"},
                ClassId = "ToolbarRectangleButton",
                Text = Localization.FeedbackPage.Clear,
                Command = new Command(() => OnItemTapped(null))
            });

            base.SetupToolbar();
        }

        protected override async Task LoadPageAsync()
        {
            var request = PrepareRequest();
            var response = await new TrainersController().IndexAsync(request);
            if (response.IsSuccessStatusCode)
            {
                // Sorted by name. On a failed response the list keeps its previous items.
                ItemsSource = response.Trainers.OrderBy(x => x.Name).ToList();
            }
        }

        protected override void SetupBottomBar()
        {
            BottomToolbar = new RollersBottomToolbar()
                .WithLocations(true, onUpdate: null, labelSelector: null)
                .Build();
        }

        /// <summary>
        /// Virtual so subclasses can change the filters. Locations.Current is read without a null
        /// check, so a current location must exist.
        /// </summary>
        protected virtual Request PrepareRequest()
        {
            var request = new Request
            {
                UnifiedFilters = new Request.UnifiedFiltersHash
                {
                    Fulltext = SearchBar.Text,
                    LocationIds = Resolver.Resolve<IRuntimeSettingsService>().Locations.Current.RealId,
                    Disabled = false,
                    ServiceCategoryId = RequestHelper.NullOrArray(Resolver.Resolve<IRuntimeSettingsService>().ServiceCategories.Current?.Id)
                }
            };
            return request;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            ReloadContent();
        }
    }
}
