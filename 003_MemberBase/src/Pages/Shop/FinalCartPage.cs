/*
 * Builds the checkout review page: a carousel of the cart goods with its indicator, subtotal,
 * shipping and total figures worked out from the shared cart, and the profile's billing and
 * shipping addresses, each of which opens the address editor when tapped. SetupControls must
 * create the carousel before SetupLayout places it and LoadPageAsync fills it. The labels are
 * created as field initialisers, so layout and loading refer to the same instances, and a reload
 * only changes their text. The buy button passes the goods to the purchase service, whose success
 * callback empties the shared cart and returns to the root page.
 */
using App.Platform;
using App.Platform.Api.Controllers.Users;
using App.Platform.Commands;
using App.Platform.Forms.Helpers;
using App.Platform.Forms.Pages;
using App.Platform.Ioc;
using App.Platform.Services.Navigation;
using App.Platform.Utils;
using Brasalia.Core.Api.Models.Serialize.Profile;
using Member.Base.Api.Controllers.Lookups;
using Member.Base.Cells;
using Member.Base.Pages.Settings;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Grid = Xamarin.Forms.Grid;

namespace Member.Base.Pages.Shop
{
	/// <summary>
	/// Registered with the IoC container under its own type.
	/// </summary>
	[Provides(typeof(FinalCartPage))]
	public class FinalCartPage : BaseShopPage
	{
		/// <summary>
		/// Profile returned by the profile request; the billing and shipping labels are filled from
		/// it.
		/// </summary>
		public Form Model { get; set; }
		public CarouselView Carousel { get; set; }
		public IndicatorView CarouselIndicatorView { get; set; }

		public Label BillingName { get; set; } = new Label();
		public Label BillingStreet { get; set; } = new Label();
		public Label BillingCity { get; set; } = new Label();
		public Label BillingCode { get; set; } = new Label();
		public Label BillingCountry { get; set; } = new Label();

		public Label ShippingName { get; set; } = new Label();
		public Label ShippingStreet { get; set; } = new Label();
		public Label ShippingCity { get; set; } = new Label();
		public Label ShippingCode { get; set; } = new Label();
		public Label ShippingCountry { get; set; } = new Label();

		public Label SubTotalValue { get; set; } = new Label();
		public Label ShippingValue { get; set; } = new Label();
		public Label TotalValue { get; set; } = new Label();

		protected override void SetupControls()
		{
			base.SetupControls();
			CarouselIndicatorView = new IndicatorView();
			(CarouselIndicatorView as NavigableElement).SetStyleClass(nameof(IndicatorView));
			// Height is the screen width converted to device-independent units, then halved. For
			// example, 1080 px at density 3 gives 360 units and a height of 180.
			Carousel =
				new CarouselView
				{
					ItemTemplate = new DataTemplate(typeof(CartItemView)),
					HeightRequest = DeviceDisplay.MainDisplayInfo.Width / DeviceDisplay.MainDisplayInfo.Density / 2,
					HorizontalScrollBarVisibility = ScrollBarVisibility.Always,
					IndicatorView = CarouselIndicatorView,
					Loop = false
				};

		}

		protected override async Task LoadPageAsync()
		{
			Title = Localization.FinalCartPage.Title;
			Carousel.ItemsSource = ShopIntent.Goods;
			// Subtotal is the sum of price times quantity in the first good's currency. For
			// example, 5.00 × 2 plus 3.00 × 1 gives 13.00. An empty cart gives 0 with a null
			// currency code.
			var sub = new Brasalia.Core.Api.Fields.Money
			{
				Amount = ShopIntent.Goods.Sum(x => x.Price.Amount * x.Quantity),
				CurrencyCode = ShopIntent.Goods.FirstOrDefault()?.Price.CurrencyCode
			};
			SubTotalValue.Text = MoneyHelper.GetPrettyPrice(sub);

			// Shipping fees are multiplied by quantity too, so a 1.00 fee on each of those three
			// units adds 3.00. The amount takes the subtotal's currency.
			var ship = new Brasalia.Core.Api.Fields.Money
			{
				CurrencyCode = sub.CurrencyCode,
				Amount = ShopIntent.Goods.Sum(x => x.ShippingFee.Amount * x.Quantity)
			};
			ShippingValue.Text = MoneyHelper.GetPrettyPrice(ship);

			// Total adds the two computed amounts, 13.00 + 3.00 = 16.00 in the example above.
			TotalValue.Text = MoneyHelper.GetPrettyPrice(new Brasalia.Core.Api.Fields.Money
			{
				Amount = ship.Amount + sub.Amount,
				CurrencyCode = sub.CurrencyCode
			});

			var response = await new ProfileController().ShowAsync();
			// On a failed profile request the address labels keep their previous text, while the
			// money labels have already been updated.
			if(!response.IsSuccessStatusCode)
			{
				OnPageFailed();
				return;
			}
			Model = response.User;

			var countriesResponse = await new CountriesController().IndexAsync(null);
			var countries = countriesResponse.Countries;

			BillingName.Text = Model.Title + " " + Model.Name;
			// The parts are joined with single spaces and only the outer spaces are trimmed, so an
			// empty middle part leaves a double space.
			BillingStreet.Text = (Model.Address1 + " " + Model.Address2 + " " + Model.Address3).Trim();
			BillingCity.Text = Model.Town;
			BillingCode.Text = Model.Postcode;
			// The country id is resolved to a name from the country list. If the list is null or
			// has no match, the label gets null.
			BillingCountry.Text = countries?.FirstOrDefault(c => c.Id == Model.CountryId)?.Name;

			// Called before ShippingAddress is read, so the shipping labels use the model after
			// this step.
			Model.PopulateShippingAddress();
			var shAddress = Model.ShippingAddress;

			ShippingName.Text = shAddress.Title + " " + shAddress.Name;
			ShippingStreet.Text = (shAddress.Address1 + " " + shAddress.Address2 + " " + shAddress.Address3).Trim();
			ShippingCity.Text = shAddress.Town;
			ShippingCode.Text = shAddress.Postcode;
			ShippingCountry.Text = countries?.FirstOrDefault(c => c.Id == shAddress.CountryId)?.Name;
		}

		/// <summary>
		/// Each time the page reappears, everything is reloaded, including the totals, profile and
		/// countries. Returning from the address editor therefore shows the current addresses.
		/// </summary>
		protected override async void OnPageReappearing()
		{
			base.OnPageReappearing();
			await LoadPageAsync().ConfigureAwait(false);
		}

		protected override void SetupLayout()
		{
			base.SetupLayout();

			var indicatorGrid = new Grid();
			indicatorGrid.Children.Add(Carousel);
			indicatorGrid.Children.Add(CarouselIndicatorView);

			var contentStackLayout = new StackLayout();

			// The carousel grid, the money summary and then the address scroll are all stacked
			// inside this padded layout. The buy button sits below it in the outer layout.
			var topStackLayout = new StackLayout { Padding = 10 }
				.Invoke(x => x.Children.Add(indicatorGrid))
				.Invoke(x =>
				x.Children.Add(new StackLayout
				{
					StyleClass = new[] { "InfoStack" },
					Children =
				{
					new StackLayout
					{
						StyleClass = new[] { "InfoStackStackLayout" },
						Children =
						{
							new Label{ Text = Localization.FinalCartPage.SubTotal },
							SubTotalValue
						}
					},
					new StackLayout
					{
						StyleClass = new[] { "InfoStackStackLayout" },
						Children =
						{
							new Label{ Text = Localization.FinalCartPage.Shipping },
							ShippingValue
						}
					},
					new StackLayout
					{
						StyleClass = new[] { "InfoStackStackLayout" },
						Children =
						{
							new Label{ Text = Localization.FinalCartPage.Total, FontAttributes = FontAttributes.Bold },
							TotalValue
						}
					}
				}
				})
				);
			contentStackLayout.Children.Add(topStackLayout);

			topStackLayout.Children.Add(GetAddressItemsScroll());

			contentStackLayout.Children.Add(new Button
			{
				StyleClass = new[] { "BuyButton" },
				Text = Localization.FinalCartPage.BuyButton,
				Command = new Command(OnBuyClicked)
			});

			Content = contentStackLayout;
		}

		/// <summary>
		/// Billing comes first and shipping second, each paired with an edit command for its own
		/// address type.
		/// </summary>
		protected virtual View GetAddressItemsScroll()
		{
			var itemsScroll = new ScrollView();
			var scrollStack = new StackLayout
				{
					Children =
					{
						GetAddressView(Localization.SettingsBillingPage.BillingAddress, GetGoToEditAddressPageCommand(EditBillingAddressIntentType.Billing),
						BillingName, BillingStreet, BillingCity, BillingCode, BillingCountry),

						GetAddressView(Localization.SettingsBillingPage.ShippingAddress, GetGoToEditAddressPageCommand(EditBillingAddressIntentType.Shipping),
						ShippingName, ShippingStreet, ShippingCity, ShippingCode, ShippingCountry)
					}
				}
			;
			itemsScroll.Content = scrollStack;
			return itemsScroll;
		}

		private async void OnBuyClicked()
		{
			var purchaseService = Resolver.Resolve<Base.Services.PurchaseService>();
			var navigation = Resolver.Resolve<INavigationService>();
			// The callback is set before the purchase starts, so it is in place when the purchase
			// succeeds. It clears the static cart that the other shop pages share.
			purchaseService.SuccessCallback = async order =>
			{
				BaseShopPage.ShopIntent.Goods.Clear();
				await navigation.PopToRootAsync(false, true);
			};
			await purchaseService.PurchaseContentProviderProduct(ShopIntent.Goods.ToArray());
		}

		/// <summary>
		/// Empty override, so this page adds no toolbar setup of its own.
		/// </summary>
		protected override void SetupToolbar() { }

		/// <summary>
		/// The title is shown bold at the top, with the given labels below it in order. Each
		/// label's style class is replaced with BorderViewLabel. The whole bordered view, not just
		/// the labels, carries the tap command.
		/// </summary>
		protected View GetAddressView(string title, ICommand command, params Label[] labels)
		{
			var labelsStack = new StackLayout { StyleClass = new[] { "ContentLayoutBorderViewStackLayoutStackLayout" } }
				.Invoke(x =>
					x.Children.Add(new Label
					{
						StyleClass = new[] { "BorderViewLabel" },
						Text = title,
						FontAttributes = FontAttributes.Bold
					})
				);

			labels.ForEach(x =>
			{
				x.StyleClass = new[] { "BorderViewLabel" };
				labelsStack.Children.Add(x);
			});

			return new ContentView
			{
				StyleClass = new[] { "ContentLayoutBorderView" },
				Content = new StackLayout
				{
					StyleClass = new[] { "ContentLayoutBorderViewStackLayout" },
					Children =
					{
						labelsStack,
						new Image { StyleClass = new[] { "ContentLayoutBorderViewImage" } }
					}
				}
			}.Invoke(x => x.GestureRecognizers.Add(new TapGestureRecognizer { Command = command }));
		}

		/// <summary>
		/// The address type is carried in the intent, so one edit page serves both billing and
		/// shipping.
		/// </summary>
		protected ICommand GetGoToEditAddressPageCommand(EditBillingAddressIntentType type)
		{
			return new AsyncCommand(async () =>
			{
				await NavigationService.NavigateToAsync<EditBillingAddressIntent, SettingsEditBillingAddressPage>(
					new EditBillingAddressIntent
					{
						Type = type
					}, animated: true);
			});
		}
	}
}
