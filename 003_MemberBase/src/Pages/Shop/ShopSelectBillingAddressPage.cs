/*
 * Turns the billing-address editor into a checkout step by adding a proceed button under its form.
 * On a Billing intent the button switches to this same page for the Shipping address. On a
 * Shipping intent it switches to FinalCartPage with the shared ShopIntent.
 */
using App.Platform.Commands;
using App.Platform.Forms.Pages;
using App.Platform.Ioc;
using App.Platform.Utils;
using Member.Base.Api.Controllers.Shop;
using Member.Base.Pages.Settings;
using Stripe;
using Xamarin.Forms;

namespace Member.Base.Pages.Shop {
	[Provides(typeof(ShopSelectBillingAddressPage))]
	public class ShopSelectBillingAddressPage : SettingsEditBillingAddressPage
	{
		protected Button ProceedPurchaseButton { get; set; }

		protected override void SetupControls() {
			base.SetupControls();

			ProceedPurchaseButton = new Button {
				Text = Localization.CartPage.ProceedAndPurchase,
				StyleClass = new[] { "ProceedPurchaseButton" },
				Command = new AsyncCommand(async () => {
					// The two checks handle the two step types, and a tap does nothing for any
					// other type.
					if (Intent.Type == EditBillingAddressIntentType.Billing)
						await NavigationService.SwitchToAsync<EditBillingAddressIntent, ShopSelectBillingAddressPage>(
							new EditBillingAddressIntent
							{
								Type = EditBillingAddressIntentType.Shipping
							}
						);
					if (Intent.Type == EditBillingAddressIntentType.Shipping)
						await NavigationService.SwitchToAsync<ShopIntent, FinalCartPage>(BaseShopPage.ShopIntent);
				})
			};
		}

		protected override void SetupLayout()
		{
			// The cast on the next line needs the base layout to set Content to a StackLayout;
			// with any other type it throws InvalidCastException.
			base.SetupLayout();
			((StackLayout)Content).Children.Add(ProceedPurchaseButton);
		}
	}
}
