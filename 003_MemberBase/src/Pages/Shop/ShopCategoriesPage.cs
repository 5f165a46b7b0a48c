/*
 * Lists the shop categories of the given Type, keeping only those with at least one product. They
 * are fetched once and cached in _categories, and later loads only filter the cached list again by
 * search text and the starred flag. Tapping a category stores it on the shared ShopIntent and
 * opens the products page.
 */
using App.Platform.Forms.Pages;
using App.Platform.Ioc;
using Brasalia.Core.Api.Models.Serialize.ContentProviderCategory;
using Member.Base.Api.Controllers.Shop.Products;
using Member.Base.Api.Models.ContentProviderCategories.Index;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Member.Base.Pages.Shop
{
	[Provides(typeof(ShopCategoriesPage))]
	public class ShopCategoriesPage : BaseShopPage
	{
		public TypeEnum Type { get; set; }
		List<Index> _categories;

		protected override void SetupListViewHeader()
		{
			SearchBar.Placeholder = Localization.ShopCategoriesPage.SearhPlaceholder;

			// Inserted at index 0, so the search bar sits above the rest of the content.
			ContentStackLayout.Children.Insert(0, SearchBar);
		}

		protected override async Task LoadPageAsync()
		{
			if(_categories != null)
			{
				SetItemsSource();
				return;
			}

			var response = await new ContentProviderCategoriesController()
									.IndexAsync(new Request { UnifiedFilters = new Request.UnifiedFiltersHash { Type = Type } });

			if(!response.IsSuccessStatusCode)
			{
				OnPageFailed();
				return;
			}

			// A response with null Data leaves _categories null, so the next load requests the
			// categories again.
			_categories = response.Data?.Where(x => x.ProductsCount > 0)?.ToList();

			SetItemsSource();
		}

		protected override async Task OnItemTapped(object item)
		{
			BaseShopPage.ShopIntent.SelectedCategory = item as Index;
			await NavigationService.NavigateToAsync<ShopIntent, ShopProductsPage>(BaseShopPage.ShopIntent, animated: true);
		}

		void SetItemsSource()
		{
			var filter = SearchBar.Text?.Trim();

			// A category matches when any space-separated word of its name starts with the filter,
			// ignoring case. "fru" matches "Fresh Fruit" but "uit" does not.
			var source = string.IsNullOrWhiteSpace(filter) ? _categories :
							_categories?.Where(x => x.Name.Split(' ').Any(y => y.StartsWith(filter, System.StringComparison.OrdinalIgnoreCase)))
								.ToList();

			// Applied after the text filter, so both conditions must hold.
			if(ShowStarred.GetValueOrDefault())
			{
				source = source?.Where(x => x.Starred).ToList();
			}

			ItemsSource = source;
		}
	}
}
