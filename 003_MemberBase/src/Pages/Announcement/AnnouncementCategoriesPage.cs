/*
 * Shows announcement categories as a searchable, starrable grid, with an empty-state view and an
 * optional registered footer. LoadPageAsync builds a request from the search text, the intent's Id
 * as club and the star toggle, then stores the result in AnnouncementCategories. OnPageLoading
 * clears the grid, and OnPageLoaded fills it from DoLocalFiltering, which reads that stored list.
 * Tapping a category opens AnnouncementCategoryPage with the tapped item as its intent.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Brasalia.Core.Api.Models.Serialize.AnnouncementCategory;
using Brasalia.Core.Api.Models.Serialize.Club;
using Brasalia.Core.Api.Models.Serialize.Tag;
using Member.Base.Api.Controllers.Media;
using Member.Base.Api.Controllers.Tags;
using Member.Base.Api.Models.AnnouncementCategories;
using Member.Base.Api.Models.Tags;
using Member.Base.Cells.CollectionCells;
using App.Platform.Commands;
using App.Platform.Extensions;
using App.Platform.Forms.Controls;
using App.Platform.Ioc;
using App.Platform.Services.SettingsService;
using App.Platform.Services.LauncherService;
using App.Platform.Forms.Helpers;
using App.Platform;

namespace Member.Base.Pages.Announcement
{
    [Provides(typeof(AnnouncementCategoriesPage))]
	public class AnnouncementCategoriesPage : AsyncBaseListViewPageWithIntent<Lookup, CollectionAnnouncementCategoryCell>
	{
		protected override bool UseCollectionView => true;
		protected override bool EnableStarButton { get => true; }
		public List<Brasalia.Core.Api.Models.Serialize.AnnouncementCategory.Index> AnnouncementCategories { get; set; }

		protected override void SetupControls()
		{
			base.SetupControls();

			// CellsInRow sets the column count; items flow row by row and the grid scrolls
			// vertically.
			CollectionList.ItemsLayout = new GridItemsLayout(CellsInRow, ItemsLayoutOrientation.Vertical);

			NothingToShowView = new StackLayout { StyleClass = new[] { "NoItemsLayout" }, Children =
			{
				new Label { StyleClass = new[] { "NoItemsLayoutCenterItem" }, Text = Device.Idiom == TargetIdiom.Phone ? Localization.NoAnnouncementCategories : Localization.NoAnnouncementCategoriesTablet },
				new Image { StyleClass = new[] { "NoItemsLayoutImage" } }
			}
			};
		}

		protected override void SetupLayout()
		{
			base.SetupLayout();

			SearchBar.Placeholder = Localization.AnnouncementCategoriesPage.SearchPlaceholder;

			// The footer is added only when an implementation is registered, so the page works
			// without one.
			if (Resolver.IsRegistered<IEscapeAnnouncementCategoriesPageFooter>())
			{
				ContentStackLayout.Children.Add(Resolver.Resolve<IEscapeAnnouncementCategoriesPageFooter>() as View);
			}
		}

		protected override void OnIntentSet()
		{
			base.OnIntentSet();
			// Falls back to the localized title when there is no intent or its Title is null.
			Title = Intent?.Title ?? Localization.AnnouncementCategoriesPage.Title;
		}

        protected override void OnPageLoading()
        {
            // Dropping the old items means a reload does not show the previous list while the new
            // request runs.
            ItemsSource = null;
            base.OnPageLoading();
        }

        protected override void OnPageLoaded()
		{
			base.OnPageLoaded();
			// DoLocalFiltering returns the list unchanged here; subclasses can override it to
			// filter after loading without a new request.
			ItemsSource = DoLocalFiltering();
		}

		protected override async Task OnItemTapped(object item)
		{
			await NavigationService.NavigateToAsync<Brasalia.Core.Api.Models.Serialize.AnnouncementCategory.Index, AnnouncementCategoryPage>(item as Brasalia.Core.Api.Models.Serialize.AnnouncementCategory.Index, true);
		}

		protected override void SetupListViewHeader()
		{
			// Index 0 puts the search bar above the list in the content stack.
			ContentStackLayout.Children.Insert(0, SearchBar);
		}

		protected override async Task LoadPageAsync()
		{
			var request = PrepareRequest();
			var response = await new AnnouncementCategoriesController().IndexAsync(request, true);
			// On failure AnnouncementCategories keeps its earlier value, which is null on a first
			// load.
			if (response.IsSuccessStatusCode)
			{
				AnnouncementCategories = response.AnnouncementCategories;
			}
		}

		protected virtual List<Brasalia.Core.Api.Models.Serialize.AnnouncementCategory.Index> DoLocalFiltering()
		{
			return AnnouncementCategories;
		}

		/// <summary>
		/// Only non-disabled, non-overall categories are requested, sorted by priority; a missing
		/// intent or a negative Id (for example -1) sends a null ClubId instead of a club filter.
		/// </summary>
		protected virtual Api.Models.AnnouncementCategories.Index.Request PrepareRequest()
		{
			return new Api.Models.AnnouncementCategories.Index.Request
			{
				UnifiedFilters = new Api.Models.AnnouncementCategories.Index.Request.UnifiedFiltersHash
				{
					Fulltext = SearchBar.Text,
					ClubId = Intent is null || Intent.Id < 0 ? null : (long?)Intent.Id,
					IsOverallCategory = false,
                    Starred = ShowStarred,
                    Disabled = false
                },
				UnifiedSorting = new Api.Models.AnnouncementCategories.Index.Request.UnifiedSortingHash
				{
					Priority = true
				},
			};
		}

	}
}
