/*
 * Shows the clubs of the directory in a grid, filtered by the search text and by the region
 * carried in the intent. Tapping a club passes that same intent on to the details page with the
 * chosen club set. SetupControls must run before SetupLayout, which wraps BottomLabel in a hidden
 * bar container. OnIntentSet then shows that bar only when a region was chosen. LoadPageAsync asks
 * the directories controller for entries sorted by name and uses the reply as the items.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Brasalia.Core.Api.Models.Serialize.Region;
using App.Platform.Forms.Pages;
using App.Platform.Forms.Helpers;
using Xamarin.Forms;
using Member.Base.Api.Models.Serialize.Directory;
using Member.Base.Cells.CollectionCells;
using App.Platform.Ioc;
using Xamarin.Forms.Xaml;
using Member.Base.Api.Controllers;
using Member.Base.Api.Models.Directories.Index;

namespace Member.Base.Pages.Club
{
    [Provides(typeof(DirectoryClubsPage))]
    public class DirectoryClubsPage : AsyncBaseListViewPageWithIntent<ClubDirectoryIntent, CollectionClubDirectoryItem>
    {
        protected override bool UseCollectionView
        {
            get { return true; }
        }

        protected virtual int ItemsInRow
        {
            get
            {
                // Tablets get three columns; every other idiom, phones included, gets two.
                if (Device.Idiom != TargetIdiom.Tablet)
                {
                    return 2;
                }

                return 3;
            }
        }

        protected Label BottomLabel { get; set; }

        protected override void SetupControls()
        {
            base.SetupControls();

            // The column count is read once here, so an override of ItemsInRow takes effect only
            // at setup.
            CollectionList.ItemsLayout = new GridItemsLayout(ItemsInRow, ItemsLayoutOrientation.Vertical);

            Title = Localization.ClubDirectory.ClubsTitle;

            BottomLabel = new Label();
            NavigableElementHelper.SetStyleClass(BottomLabel, "BottomRegionBarLabel");
        }

        protected override void SetupLayout()
        {
            base.SetupLayout();

            var collectionChildren = ContentStackLayout.Children;

            var bottomLabelContainer = new ContentView();
            bottomLabelContainer.StyleClass = new[] {"BottomRegionBar"};
            // The bar stays hidden unless OnIntentSet finds a selected region.
            bottomLabelContainer.IsVisible = false;
            bottomLabelContainer.Content = BottomLabel;
            collectionChildren.Add(bottomLabelContainer);
        }

        protected override void SetupListViewHeader()
        {
            SearchBar.Placeholder = Localization.ClubDirectory.SearchClubs;
            // The search bar is placed first in the stack, above the collection.
            ContentStackLayout.Children.Insert(0, SearchBar);
        }

        protected override void OnIntentSet()
        {
            base.OnIntentSet();

            // A null intent is replaced by an empty one, so LoadPageAsync and OnItemTapped can
            // read Intent without a null check.
            if (Intent == null)
            {
                Intent = new ClubDirectoryIntent();
            }

            // BottomLabel's parent is the container added in SetupLayout, so that container is the
            // element made visible here.
            if (Intent.SelectedRegion != null)
            {
                ((View) BottomLabel.Parent).IsVisible = true;
                BottomLabel.Text = Intent.SelectedRegion.Name;
            }
        }

        protected override async Task LoadPageAsync()
        {
            var directoriesController = new DirectoriesController();
            // The search text is trimmed, and it is null when the bar has no text; with a region
            // whose Id is 7, RegionIds becomes a one-item list holding "7", otherwise the region
            // filter is null.
            var response = await directoriesController.IndexAsync(new Request
            {
                UnifiedSorting = new Request.UnifiedSortingHash
                {
                    Name = true
                },
                UnifiedFilters = new Request.UnifiedFiltersHash
                {
                    Fulltext = SearchBar.Text?.Trim(),
                    RegionIds = Intent.SelectedRegion == null
                        ? null
                        : new List<string> {Intent.SelectedRegion.Id.ToString()}
                }
            });

            ItemsSource = response.Directories;
        }

        protected override async Task OnItemTapped(object item)
        {
            // If the tapped item is not a Show, SelectedClub becomes null.
            Intent.SelectedClub = item as Show;
            // The same intent instance is passed on, so the selected region travels with the club.
            await NavigationService.NavigateToAsync<ClubDirectoryIntent, DirectoryClubDetails>(Intent, true);
        }
    }
}
