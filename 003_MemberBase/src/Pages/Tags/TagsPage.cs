/*
 * Loads tags from the server, filtered by the entity type and category ids the caller sets, with
 * sorting by name requested. The tags are shown in a grid with the search bar placed above it.
 * Searching filters the loaded list locally with a case-insensitive name match, with no new
 * request. Tapping a tag opens TrainersPage, passing the tag, its name as the title and this
 * page's search placeholder.
 */
using Brasalia.Core.Api.Models.Serialize.Tag;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using App.Platform.Forms.Pages;
using App.Platform.Ioc;
using App.Platform.Services.SettingsService;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using App.Platform.Api;
using App.Platform.Forms.Controls;
using Member.Base.Api.Controllers.Tags;
using Member.Base.Api.Models.Tags.Index;
using Member.Base.Cells.CollectionCells;
using Member.Base.Pages.Trainers;
using Brasalia.Core.Api.Models.Serialize.AnnouncementCategory;
using AnnouncementCategory = Brasalia.Core.Api.Models.Serialize.AnnouncementCategory;

namespace Member.Base.Pages.Tags
{
    [Provides(typeof(TagsPage))]
    public class TagsPage : AsyncBaseListViewPageWithIntent<EmptyIntent, CollectionTagCell>
    {
        /// <summary>
        /// Starts empty, and each load replaces it with the server result; the search filters work
        /// from this list.
        /// </summary>
        protected List<Brasalia.Core.Api.Models.Serialize.Tag.Index> Tags;

        /// <summary>
        /// Sent to the server as the TagCategories filter.
        /// </summary>
        public List<string> DefaultTagIds { get; set; }
        public TagEntityType EntityType { get; set; }
        public string TagCategory { get; set; }
        public AnnouncementCategory.Index AnnouncementCategory { get; set; }

        protected override bool UseCollectionView { get => true; }

        protected override void SetupControls()
        {
            base.SetupControls();

            Tags = new List<Brasalia.Core.Api.Models.Serialize.Tag.Index>();

            // CellsInRow comes from the base page and sets the number of grid columns.
            CollectionList.ItemsLayout = new GridItemsLayout(CellsInRow, ItemsLayoutOrientation.Vertical);
        }

        protected override void SetupListViewHeader()
        {
            // The search bar is inserted as the first child above the list, in place of a list
            // header.
            ContentStackLayout.Children.Insert(0, SearchBar);
        }

        protected virtual Member.Base.Api.Models.Tags.Index.Request PrepareRequest()
        {
            // The filter limits tags to EntityType and the given categories, and sorting by name
            // is requested.
            return new Member.Base.Api.Models.Tags.Index.Request
            {
                UnifiedFilters = new Member.Base.Api.Models.Tags.Index.Request.UnifiedFiltersHash
                {
                    EntityType = EntityType,
                    TagCategories = RequestHelper.NullOrArray(DefaultTagIds),
                },
                UnifiedSorting = new Member.Base.Api.Models.Tags.Index.Request.UnifiedSortingHash
                {
                    Name = true
                }
            };
        }

        protected override async Task LoadPageAsync()
        {
            var request = PrepareRequest();

            var result = await new TagsController().IndexAsync(request, GenerateCts());
            Tags = result.Tags;
        }

        protected override void OnPageLoaded()
        {
            base.OnPageLoaded();

            // Reapplies the current search text after each load. For example, the text "yo" keeps
            // "Yoga" and "Power Yoga".
            ItemsSource = string.IsNullOrWhiteSpace(SearchBar.Text) ? Tags : Tags?.Where(x => x.Name.Contains(SearchBar.Text, StringComparison.OrdinalIgnoreCase)).ToList();
        }

        protected override async Task OnItemTapped(object item)
        {
            if (item is Brasalia.Core.Api.Models.Serialize.Tag.Index tag)
            {
                // The target page is configured in the callback, and the tag it receives goes into
                // that page's request filter.
                await NavigationService.NavigateToAsync<TrainersPage>(page =>
                {
                    page.SearchBar.Placeholder = SearchBar.Placeholder;
                    page.Title = tag.Name;
                    page.Tag = tag;
                }, true);
            }
        }

        protected override void SearchTriggered()
        {
            // If no tags are loaded, a search leaves the displayed items unchanged.
            if (Tags.Count > 0)
            {
                if (string.IsNullOrWhiteSpace(SearchBar.Text))
                {
                    ItemsSource = Tags;
                }
                else
                {
                    ItemsSource = Tags.Where(x => x.Name.Contains(SearchBar.Text, StringComparison.OrdinalIgnoreCase));
                }
            }
        }
    }
}
