/*
 * Shows the product held in the shared ShopIntent.SelectedItem, with its name, formatted price,
 * description, an image carousel of its logo URLs, an add-to-cart button and a toolbar star
 * toggle. SetupControls creates the controls that SetupLayout places into a two-row page grid.
 * LoadPageAsync fills them from the intent, and OnPageLoaded then styles the star from the item's
 * Starred flag. Adding to the cart appends the item to ShopIntent.Goods at most once, matching on
 * Id. Starring sends the inverted flag to the stars API and changes the local flag and icon only
 * when the call succeeds.
 */
using System;
using App.Platform.Ioc;
using Xamarin.Forms;
using App.Platform.Forms.Helpers;
using System.Linq;
using Member.Base.Api.Controllers.Tags;
using Member.Base.Api.Models.Serialize.ContentProviderProduct;
using System.Threading.Tasks;
using App.Platform.Utils;
using Index = Member.Base.Api.Models.Serialize.ContentProviderProduct.Index;

namespace Member.Base.Pages.Shop {
	[Provides(typeof(ShopProductDetailPage))]
	public class ShopProductDetailPage : BaseShopPage {
		protected Label NameLabel { get; set; }
		protected Label PriceLabel { get; set; }
		private Label _descriptionLabel;
		protected Label DescriptionValueLabel { get; set; }
		protected Button AddToCartButton { get; set; }
		protected IndicatorView CarouselIndicatorView { get; set; }
		protected CarouselView Carousel { get; set; }

		protected override void SetupControls() {
			base.SetupControls();

			NameLabel = new Label {
				StyleClass = new[] {
					"MainContentCenterLabelNameLabel",
					"MainContentCenterLabel"
				}
			};
			PriceLabel = new Label {
				StyleClass = new[] {
					"MainContentCenterLabelPriceLabel",
					"MainContentCenterLabel"
				}
			};

			_descriptionLabel = new Label().SetStyleClass("MainContentDescriptionLabel");
			DescriptionValueLabel = new Label().SetStyleClass("MainContentDescriptionValueLabel");

			AddToCartButton = new Button().SetStyleClass("ButtonLayoutExtendedButton");

			_descriptionLabel.Text = Localization.ShopProductDetailPage.DescriptionLabel;
			AddToCartButton.Text = Localization.ShopProductDetailPage.AddToCartButton;
			AddToCartButton.Command = new Command(OnAddToCartClicked);

			CarouselIndicatorView = new IndicatorView().SetStyleClass("IndicatorView");

			// Linking the carousel to CarouselIndicatorView lets the indicator follow the visible
			// image, and each item is drawn by GetCarouselTemplate.
			Carousel = new CarouselView {
				ItemTemplate = new DataTemplate(GetCarouselTemplate),
				HorizontalScrollBarVisibility = ScrollBarVisibility.Never,
				IndicatorView = CarouselIndicatorView
			};
		}

		protected override void SetupLayout() {
			var pageLayout = new Grid().SetStyleClass("PageLayout");
			// The carousel and its indicator share this grid's single cell, so the indicator is
			// drawn over the images.
			var innerVigGrid = new Grid();
			innerVigGrid.Children.Add(Carousel);
			innerVigGrid.Children.Add(CarouselIndicatorView);

			var content = new Grid().SetStyleClass("MainContent");
			content.Children.Add(NameLabel, 0, 0);
			content.Children.Add(PriceLabel, 0, 1);
			content.Children.Add(innerVigGrid, 0, 2);

			content.Children.Add(_descriptionLabel, 0, 3);
			// Only the description value sits in a ScrollView, so long text can scroll inside row
			// 4.
			content.Children.Add(new ScrollView {
				Content = DescriptionValueLabel
			}, 0, 4);
			pageLayout.Children.Add(content, 0, 0);
			pageLayout.Children.Add(AddToCartButton, 0, 1);
			Content = pageLayout;
		}

		protected override void SetupToolbar() {
			base.SetupToolbar();
			ToolbarStarButton.Command = new Command(OnStarClicked);
		}

		protected virtual View GetCarouselTemplate() {
			var image = new Image {
				Aspect = Aspect.AspectFill
			};
			// The binding path "." uses the whole item, which here is one entry of LogoUrls.
			image.SetBinding(Image.SourceProperty, ".");
			return image;
		}

		protected override Task LoadPageAsync() {
			Title = ShopIntent.SelectedCategory.Name;
			NameLabel.Text = ShopIntent.SelectedItem.Name;
			PriceLabel.Text = MoneyHelper.GetPrettyPrice(
				ShopIntent.SelectedItem.Price
			);
			DescriptionValueLabel.Text = ShopIntent.SelectedItem.Description;
			var logoUrls = ShopIntent.SelectedItem.LogoUrls;
			Carousel.ItemsSource = logoUrls;
			// Looping is enabled only when there are at least two images, so a single logo does
			// not wrap around to itself.
			Carousel.Loop = logoUrls.Count > 1;


			// An item already in the cart, found by Id rather than by reference, opens in the
			// added state so it cannot be added twice.
			if (ShopIntent.Goods.Any(x => x.Id == ShopIntent.SelectedItem.Id)) {
				AddToCartButton.Text = Localization.ShopProductDetailPage.AddedToCart;
				// InputTransparent makes the button ignore taps without setting IsEnabled.
				AddToCartButton.InputTransparent = true;
			}

			return base.LoadPageAsync();
		}

		protected override void OnPageLoaded() {
			base.OnPageLoaded();
			ToolbarStarButton.SetStyleClass(
				ShopIntent.SelectedItem.Starred
					? "ToolbarLayoutButtonFilledToolbarStarButton"
					: "ToolbarLayoutButtonEmptyToolbarStarButton"
			);
		}

		private void OnAddToCartClicked() {
			// This repeats the Id check from LoadPageAsync, so a second tap never adds a
			// duplicate.
			if (ShopIntent.Goods.Any(x => x.Id == ShopIntent.SelectedItem.Id)) {
				return;
			}
			ShopIntent.Goods.Add(ShopIntent.SelectedItem);
			// This call runs after the item is added to Goods, so it already sees the new item.
			UpdateCartLabel();
			AddToCartButton.Text = Localization.ShopProductDetailPage.AddedToCart;
			AddToCartButton.InputTransparent = true;
		}

		private async void OnStarClicked() {
			Index model = ShopIntent.SelectedItem;
			// The request carries the desired new state, which is the inverse of the current flag,
			// while the local flag stays unchanged until a success status comes back.
			var result = await new StarsController().StarContentProviderProduct(
				model.Id, !model.Starred
			);
			if (result.IsSuccessStatusCode) {
				model.Starred = !model.Starred;
				ToolbarStarButton.SetStyleClass(
					model.Starred
						? "ToolbarLayoutButtonFilledToolbarStarButton"
						: "ToolbarLayoutButtonEmptyToolbarStarButton"
				);
			}
		}
	}
}
