/*
 * Lists the client's service packages under date headers, filtered to active or expired ones, and
 * opens the detail page for a tapped package. LoadPageAsync builds its request from the current
 * status filter through PrepareRequest. OnPageLoaded flattens the result into one list mixing
 * header strings and ElementViewModel entries, and TemplateSelector picks a cell by item type. The
 * toolbar toggle flips the shared status field and reloads, so each load reflects the latest
 * choice.
 */
using System;
using App.Platform.Ioc;
using App.Platform.Forms.Pages;
using App.Platform.Services;
using App.Platform.ViewModels;
using Xamarin.Forms;
using Member.Base.Api.Controllers.Services;
using Member.Base.Cells.CollectionCells;
using App.Platform.Forms.Helpers;
using System.Collections.Generic;
using System.Threading.Tasks;
using Member.Base.Headers;

namespace Member.Base.Pages.ServicePackage
{
    [Provides(typeof(ClientServicePackagesPage))]
    public class ClientServicePackagesPage : AsyncBaseListViewPageWithIntent<EmptyIntent, CollectionClientServicePackageItem>
    {
        protected override bool UseCollectionView { get => true; }
        protected List<Api.Models.Serialize.ClientServicePackage.Index> ClientServicePackages { get; set; }
        /// <summary>
        /// Status filter sent with every load; it starts at Active and is flipped by the toolbar
        /// button.
        /// </summary>
        private Api.Models.ClientServicePackages.Index.Request.UnifiedFiltersHash.StatusEnum _statuses = Api.Models.ClientServicePackages.Index.Request.UnifiedFiltersHash.StatusEnum.Active;

        protected override void SetupUI()
        {
            base.SetupUI();
            Title = Localization.ClientServicePackagesPage.Title;
        }

        protected override void SetupControls()
        {
            base.SetupControls();
            // The package template resolves a new cell from the container each time; header
            // strings are handled inside the selector.
            CollectionList.ItemTemplate = new TemplateSelector(new DataTemplate(Resolver.Resolve<CollectionClientServicePackageItem>));
        }

        protected override async Task OnItemTapped(object item)
        {
            // Header strings and any other non-model items yield null and are ignored.
            var model = ViewModelHelper.GetModelFromObject<Api.Models.Serialize.ClientServicePackage.Index>(item);
            if (model != null)
                await NavigationService.NavigateToAsync<ClientServicePackagePage>(page =>
                {
                    // The detail page fetches its package using this id when it loads.
                    page.ModelId = model.Id;
                }, true);
        }

        protected override async Task LoadPageAsync()
        {
            var req = PrepareRequest();
            ClientServicePackages = (await new ClientServicePackagesController().IndexAsync(req)).ClientServicePackages;
        }

        /// <summary>
        /// Can be overridden to change the query. Refunded is fixed to false, so refunded packages
        /// are excluded under either status.
        /// </summary>
        protected virtual Api.Models.ClientServicePackages.Index.Request PrepareRequest() 
        {
            return new Api.Models.ClientServicePackages.Index.Request() {
                UnifiedFilters = new Api.Models.ClientServicePackages.Index.Request.UnifiedFiltersHash()
                {
                    Status = _statuses,
                    Refunded = false,
                }
            };
        }

        protected override void SetupToolbar()
        {
            base.SetupToolbar();

            var activeInactiveFilterButton = new Button
            {
                Text = "✓",
                FontAttributes = FontAttributes.Bold
            };
            activeInactiveFilterButton.SetStyleClass("ToolbarLayoutButtonToolbarCircleButton");
            activeInactiveFilterButton.Command = new Command(x => 
            {
                // Only Active and Expired are toggled; any other value leaves the filter and the
                // text unchanged but still reloads.
                switch (_statuses) 
                {
                    case Api.Models.ClientServicePackages.Index.Request.UnifiedFiltersHash.StatusEnum.Active:
                        _statuses = Api.Models.ClientServicePackages.Index.Request.UnifiedFiltersHash.StatusEnum.Expired;
                        // The button text shows the current filter: a check mark for active and a
                        // cross for expired.
                        activeInactiveFilterButton.Text = "×";
                    break;

                    case Api.Models.ClientServicePackages.Index.Request.UnifiedFiltersHash.StatusEnum.Expired:
                        _statuses = Api.Models.ClientServicePackages.Index.Request.UnifiedFiltersHash.StatusEnum.Active;
                        activeInactiveFilterButton.Text = "✓";
                    break;
                }

                // Reloading sends the new status through PrepareRequest on the next load.
                ReloadContent();
            });
            ToolbarElements.Add(activeInactiveFilterButton);
        }

        protected override void OnPageLoaded()
        {
            base.OnPageLoaded();

            string lastItemHeaderTitle = null;
            var items = new List<object>();
            // A header is inserted whenever an item's formatted AssignedAt differs from the
            // previous item's. Titles A, A, B give [A, p1, p2, B, p3]. Only neighbouring items
            // merge, so the grouping depends on the order the server returns.
            foreach (var clientServicePackage in ClientServicePackages)
            {
                var headerTitle = clientServicePackage.AssignedAt.ToString(Localization.SchedulePage.HeaderFormat, Localization.Culture);
                if (lastItemHeaderTitle != headerTitle)
                {
                    items.Add(headerTitle);
                    lastItemHeaderTitle = headerTitle;
                }

                items.Add(new ElementViewModel(clientServicePackage));
            }

            ItemsSource = items;
        }

        public class TemplateSelector : DataTemplateSelector
        {
            private DataTemplate ClientServicePackageTemplate { get; }
            private DataTemplate HeaderTemplate { get; } = new DataTemplate(typeof(CollectionTextHeader));

            public TemplateSelector(DataTemplate clientServicePackageTemplate) => ClientServicePackageTemplate = clientServicePackageTemplate;

            /// <summary>
            /// Any string item is a header; every other item gets the package cell.
            /// </summary>
            protected override DataTemplate OnSelectTemplate(object item, BindableObject container) =>
                item is string ?
                HeaderTemplate : ClientServicePackageTemplate;
        }
    }
}
