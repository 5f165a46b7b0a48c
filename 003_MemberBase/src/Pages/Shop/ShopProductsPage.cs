/*
 * Lists the products of ShopIntent.SelectedCategory. They are fetched from the products API once,
 * limited to active products in that category, and kept in _products. Later loads only filter that
 * cached list again by the search text and the starred setting in SetItemsSource. Tapping a
 * product stores it in ShopIntent.SelectedItem and opens ShopProductDetailPage.
 */
using System;
using System.Collections.Generic;
using App.Platform.Forms.Pages;
using App.Platform.Ioc;
using Member.Base.Api.Controllers.Shop.Products;
using Member.Base.Api.Models.ContentProviderProducts.Index;
using Member.Base.Api.Models.Serialize.ContentProviderProduct;
using Member.Base.Cells.CollectionCells;
using Xamarin.Forms;
using System.Linq;
using System.Threading.Tasks;
using Index = Member.Base.Api.Models.Serialize.ContentProviderProduct.Index;

namespace Member.Base.Pages.Shop {
	[Provides(typeof(ShopProductsPage))]
	public class ShopProductsPage : BaseShopPage {
		private List<Index> _products;

		protected override void SetupControls() {
			base.SetupControls();
			CollectionList.ItemTemplate = new DataTemplate(
				Resolver.Resolve<CollectionShopProductItem>
			);
		}

		protected override void SetupListViewHeader() {
			SearchBar.Placeholder = Localization.ShopProductsPage.SearhPlaceholder;
			ContentStackLayout.Children.Insert(0, SearchBar);
		}

		protected override async Task LoadPageAsync()
		{
			// The fetch runs only while nothing is cached, so reloading this page instance reuses
			// the first result.
			if (_products == null)
			{
				Title = ShopIntent.SelectedCategory.Name;
				var response = await new ContentProviderProductsController().IndexAsync(new Request
				{
					UnifiedFilters = new Request.UnifiedFiltersHash
					{
						Inactive = false,
						CategoryIds = new[]{ ShopIntent.SelectedCategory.Id.ToString() }
					}
				});
				if (!response.IsSuccessStatusCode)
				{
					// _products stays null here, so the next load tries the request again.
					OnPageFailed();
					return;
				}
				_products = response.ContentProviderProducts;
			}
			SetItemsSource();
		}

		protected override async Task OnItemTapped(object item) {
			// The "as" cast yields null for any item that is not an Index.
			ShopIntent.SelectedItem = item as Index;
			await NavigationService.NavigateToAsync<ShopIntent, ShopProductDetailPage>(
				Intent, true
			);
		}

		private void SetItemsSource() {
			var pattern = SearchBar.Text?.Trim();
			// The match is by word prefix and ignores case. For example, "bl" matches "Dark Blue
			// Shirt" through "Blue" but does not match "Sublime".
			var products = string.IsNullOrWhiteSpace(pattern)
				? _products
				: _products
					?.Where(x => x.Name
						.Split(' ')
						.Any(y => y.StartsWith(pattern, StringComparison.OrdinalIgnoreCase))
					)
					.ToList();
			// The starred filter applies only when ShowStarred is exactly true.
			if (ShowStarred == true) {
				products = products?.Where(x => x.Starred).ToList();
			}
			ItemsSource = products;
		}
	}
}
