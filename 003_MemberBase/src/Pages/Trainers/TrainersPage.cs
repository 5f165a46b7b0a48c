/*
 * Lists trainers from the server, filtered by the search text, the current location, the current
 * service category and an optional tag, and shows them sorted by name. When exactly one trainer is
 * returned and ShouldRedirectIfSingle is set, that trainer's page opens instead of the list. The
 * bottom toolbar's location and linked-client selectors both reload the content. The title comes
 * from the current service category's member-app name, with a localized title as the fallback.
 */
using App.Platform.Api;
using App.Platform.Commands;
using App.Platform.Forms.Controls;
using App.Platform.Forms.Helpers;
using App.Platform.Forms.Pages;
using App.Platform.Ioc;
using App.Platform.Services.SettingsService;
using Member.Base.Api.Controllers.Users;
using Member.Base.Api.Models.Serialize.Trainer;
using Member.Base.Api.Models.Trainers.Index;
using Member.Base.Cells.CollectionCells;
using Member.Base.Pages.Trainers;
using Member.Base.Views.BottomToolbars;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Member.Base.Pages.Trainers
{
    [Provides(typeof(TrainersPage))]
    public class TrainersPage : AsyncBaseListViewPageWithIntent<EmptyIntent, CollectionTrainerCell>
    {
        /// <summary>
        /// Static, so turning it off affects every trainers page until it is turned on again.
        /// </summary>
        public static bool ShouldRedirectIfSingle { get; set; } = true;
        protected override bool UseCollectionView { get => true; }

        /// <summary>
        /// Set by TagsPage to limit the list to trainers carrying this tag; if it is null, no tag
        /// filter is sent.
        /// </summary>
        public Brasalia.Core.Api.Models.Serialize.Tag.Index Tag { get; set; }

        protected override void SetupControls()
        {
            base.SetupControls();

            SearchBar.Placeholder = Localization.TrainersPage.SearchPlaceholder;
        }

        protected override void OnIntentSet()
        {
            base.OnIntentSet();

            // Falls back to the localized title when there is no current category or its name is
            // null.
            Title = Resolver.Resolve<IRuntimeSettingsService>().ServiceCategories.Current?.NameInMemberApp ?? Localization.TrainersPage.Title;
        }

        protected override void SetupBottomBar()
        {
            BottomToolbar = new RollersBottomToolbar().WithLocations(false, ReloadContent).WithLinkedClients(ReloadContent).Build();
        }

        protected override async Task OnItemTapped(object item)
        {
            if (item is Member.Base.Api.Models.Serialize.Trainer.Index trainer)
            {
                await NavigationService.NavigateToAsync<TrainerPage>(page =>
                 {
                     // Passes both the list item and its id to the trainer page.
                     page.ModelIndex = trainer;
                     page.ModelId = trainer.Id;
                 }, true);
            }
        }

        protected override void SetupListViewHeader()
        {
            ContentStackLayout.Children.Insert(0, SearchBar);
        }

        protected override async Task LoadPageAsync()
        {
            var request = PrepareRequest();
            Member.Base.Api.Models.Trainers.Index.Response result = await new Member.Base.Api.Controllers.Users.TrainersController().IndexAsync(request);
            // A failed response leaves the displayed items as they were.
            if (result.IsSuccessStatusCode)
            {
                if (ShouldRedirectIfSingle && result.Trainers.Count == 1)
                {
                    // If this page is the only one on the stack, the trainer page is pushed on top
                    // of it; otherwise SwitchToAsync is used.
                    if (Navigation.NavigationStack.Count == 1)
                    {
                        await NavigationService.NavigateToAsync<TrainerPage>(page =>
                        {
                            page.ModelId = result.Trainers.First().Id;
                        }, true);
                    }
                    else
                    {
                        await NavigationService.SwitchToAsync<TrainerPage>(page =>
                        {
                            page.ModelId = result.Trainers.First().Id;
                        });
                    }
                }
                else
                {
                    // Sorted by name on the client. For example, "Mia", "Anna" and "Leo" are shown
                    // as Anna, Leo and Mia.
                    ItemsSource = result.Trainers.OrderBy(x => x.Name).ToList();
                }
            }
        }

        /// <summary>
        /// Disabled trainers are always excluded. The location, category and tag filters take
        /// whatever the runtime settings and the Tag property hold at the moment of each load.
        /// </summary>
        protected virtual Member.Base.Api.Models.Trainers.Index.Request PrepareRequest()
        {
            return new Member.Base.Api.Models.Trainers.Index.Request
            {
                UnifiedFilters = new Member.Base.Api.Models.Trainers.Index.Request.UnifiedFiltersHash
                {
                    Fulltext = SearchBar.Text,
                    TrainerActivityLocationIds = Resolver.Resolve<IRuntimeSettingsService>().Locations.Current?.RealId,
                    Disabled = false,
                    ServiceCategoryId = RequestHelper.NullOrArray(Resolver.Resolve<IRuntimeSettingsService>().ServiceCategories.Current?.Id),
                    TagIds = RequestHelper.NullOrArray( (Tag)?.Id)
                }
            };
        }
    }
}
