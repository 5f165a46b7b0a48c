/*
 * Turns a chosen item (a service package, content provider products, a top-up or a bundle) into
 * purchase form lines, asks for a payment intent from the shop API and then opens the payment page
 * that matches the payment layout in use. Each public entry point builds the list of Purchase.Form
 * lines and hands it to the private Purchase method, which may first show a promocode popup, then
 * filters the intent's payment layouts and either picks the only one or lets the user choose.
 * BuyWithPaymentLayout then packs everything into a PaymentPageIntent and navigates by the
 * layout's flow. SuccessCallback, Product and MainPaymentProvider are shared state read during
 * that path, so callers set them before starting a purchase. OneClickPurchase looks up a single
 * package for a service, picks the wallet as provider when it can, and then reuses the service
 * package path.
 */
using App.Platform;
using App.Platform.Api;
using App.Platform.Exceptions;
using App.Platform.Extensions;
using App.Platform.Forms.Popups;
using App.Platform.Ioc;
using App.Platform.Providers;
using App.Platform.Services.Navigation;
using App.Platform.Services.SettingsService;
using App.Platform.Utils;
using System;
using System.Linq;
using System.Threading.Tasks;
using Brasalia.Core.Api.Fields;
using Member.Base.Api.Controllers.Services;
using Member.Base.Api.Controllers.Shop;
using Member.Base.Api.Controllers.Users;
using Member.Base.Api.Models;
using Member.Base.Api.Models.ServicePackages.Index;
using Member.Base.Api.Models.ServicePackages.Show;
using Member.Base.Api.Models.Serialize.ClientServicePackage;
using Member.Base.Api.Models.Serialize.Purchase;
using Member.Base.Api.Models.Serialize.ServicePackage;
using Member.Base.Api.Models.Shop.Purchase;
using Member.Base.Api.Models.Shop.Subscribe;
using Member.Base.Helpers;
using Member.Base.Pages.Payment;
using Member.Base.Pages.ServicePackage;
using Member.Base.Popups;
using Member.Base.Api.Models.Serialize.ContentProviderProduct;
using Member.Base.Api.Models.Serialize.Bundle;
using Member.Base.Api.Models.Serialize.Wallet;
using Member.Base.Api.Models.Serialize.TopupProduct;
using Member.Base.Pages;

namespace Member.Base.Services
{
    [Provides(typeof(PurchaseService))]
    public class PurchaseService
    {
        protected readonly IRuntimeSettingsService RuntimeSettings;
        protected readonly INavigationService NavigationService;
        protected readonly IDialogService DialogService;
        protected readonly Localization Localization;

        /// <summary>
        /// Copied into PaymentPageIntent.OnSuccess when BuyWithPaymentLayout builds the page
        /// intent, so it must be assigned before a purchase starts to take effect.
        /// </summary>
        public Action<Api.Models.Serialize.Order.Purchased> SuccessCallback { get; set; }

        /// <summary>
        /// Set by the service package and bundle paths just before Purchase runs. It is passed to
        /// the PromocodePopup and to the payment page, so the other paths carry whatever value it
        /// already holds.
        /// </summary>
        public PurchaseProduct Product { get; set; }

        /// <summary>
        /// When left at None, every valid layout may be offered. Any other value limits the layouts
        /// to that provider and picks the PaidBy text. Wallet also turns on the balance check in
        /// GetIsEnoughMoney. OneClickPurchase overwrites it.
        /// </summary>
        public PaymentProvider MainPaymentProvider { get; set; }

        public PurchaseService(IRuntimeSettingsService runtimeSettings, INavigationService navigationService, Localization localization, IDialogService dialogService)
        {
            NavigationService = navigationService;
            RuntimeSettings = runtimeSettings;
            DialogService = dialogService;
            Localization = localization;
        }

        /// <summary>
        /// A null argument, or one without a ServicePackage, passes null on, and the called
        /// overload returns at once.
        /// </summary>
        public async Task PurchaseServicePackageProduct(Api.Models.Serialize.ClientServicePackage.Show product)
        {
            await PurchaseServicePackageProduct(product?.ServicePackage);
        }

        public async Task PurchaseServicePackageProduct(Api.Models.Serialize.ServicePackage.Index product)
        {
            if (product == null)
            {
                return;
            }

            // Only these fields are carried over to the Show model; any other Show member keeps
            // its default value.
            var show = new Api.Models.Serialize.ServicePackage.Show()
            {
                Id = product.Id,
                Name = product.Name,
                CustomPrice = product.CustomPrice,
                Price = product.Price,
                Subscribable = product.Subscribable,
                SubscriptionPaymentType = product.SubscriptionPaymentType,
                ServicePackageServices = product.ServicePackageServices
            };

            await PurchaseServicePackageProduct(show);
        }

        public async Task PurchaseServicePackageProduct(Api.Models.Serialize.ServicePackage.Show product)
        {
            if (product == null)
            {
                return;
            }

            // When the check fails it has already shown its own popup, so returning here ends the
            // purchase with no further message.
            if (!await GetIsEnoughMoney(product))
            {
                return;
            }

            // Must come before Purchase, because the promocode popup and the payment page read
            // Product.
            Product = product.ToPurchaseProduct();

            var purchases = new System.Collections.Generic.List<Api.Models.Serialize.Purchase.Form>
            {
                new Api.Models.Serialize.Purchase.Form
                {
                    Quantity = 1,
                    ProductType = Api.Models.Serialize.Purchase.Form.ProductTypeEnum.ServicePackage,
                    ProductId = product.Id
                }
            };

            // Passes the package's Subscribable flag and keeps the default usePromocode of true,
            // so subscribable packages take the subscribe request branch and the promocode popup
            // is shown.
            await Purchase(purchases, product.Subscribable);
        }

        public async Task PurchaseContentProviderProduct(params Api.Models.Serialize.ContentProviderProduct.Index[] products)
        {
            // A quantity of zero or less becomes 1 (0 gives 1, 3 stays 3). No balance check and no
            // promocode popup happen on this path.
            var purchases = products.Select(x => new Api.Models.Serialize.Purchase.Form
            {
                Quantity = x.Quantity <= 0 ? 1 : x.Quantity,
                ProductType = Api.Models.Serialize.Purchase.Form.ProductTypeEnum.ContentProviderProduct,
                ProductId = x.Id
            }).ToList();

            await Purchase(purchases, false, false);
        }

        public async Task PurchaseTopupProduct(Api.Models.Serialize.TopupProduct.Index topup, int quantity = 1)
        {
            if (topup == null)
            {
                return;
            }

            var purchases = new System.Collections.Generic.List<Api.Models.Serialize.Purchase.Form>
            {
                new Api.Models.Serialize.Purchase.Form
                {
                    // Passed through unchanged; unlike the content provider path, zero or negative
                    // values are not raised to 1.
                    Quantity = quantity,
                    ProductType = Api.Models.Serialize.Purchase.Form.ProductTypeEnum.TopupProduct,
                    ProductId = topup.Id
                }
            };
            await Purchase(purchases, false, false);
        }

        public async Task PurchaseBundleProduct(Api.Models.Serialize.Bundle.Index bundle)
        {
            if (bundle == null)
            {
                return;
            }

            // The bundle's Cost is checked directly, with no price selection step in between.
            if (!await GetIsEnoughMoney(bundle.Cost))
            {
                return;
            }

            Product = bundle.ToPurchaseProduct();

            var purchases = new System.Collections.Generic.List<Api.Models.Serialize.Purchase.Form>
            {
                new Api.Models.Serialize.Purchase.Form
                {
                    Quantity = 1,
                    ProductType = Api.Models.Serialize.Purchase.Form.ProductTypeEnum.Bundle,
                    ProductId = bundle.Id
                }
            };

            await Purchase(purchases, false, false);
        }

        /// <summary>
        /// When usePromocode is true, the popup comes first and cancelling it stops here. Next
        /// comes a subscribe or purchase request for a PaymentIntent. After the layouts are
        /// filtered, one layout goes straight to payment, several prompt the user, and none is an
        /// error. Only PaymentException is caught and shown; other exceptions reach the caller.
        /// </summary>
        private async Task Purchase(System.Collections.Generic.List<Api.Models.Serialize.Purchase.Form> purchases, bool subscribable=false, bool usePromocode = true)
        {
            string promocodeText = null;
            Money moneyOff = null;

            try
            {
                if (usePromocode)
                {
                    // The popup sees the same purchases list that is later sent, plus text
                    // describing how MainPaymentProvider pays.
                    var popup = new PromocodePopup(Product)
                    {
                        Purchases = purchases,
                        PaidByText = PaidBy(MainPaymentProvider)
                    };
                    var popupResult = await DialogService.PushPopup(popup);

                    // Any result other than Positive, including a dismissed popup, cancels without
                    // an alert.
                    if (popupResult != PopupResult.Positive)
                    {
                        return;
                    }

                    // Both values come from the popup after it closes. The code sends
                    // promocodeText with the request and passes moneyOff on to the payment page.
                    promocodeText = popup.PromocodeText;
                    moneyOff = popup.MoneyOff;
                }

                PaymentIntent intent;

                if (subscribable)
                {
                    // The subscription request carries only the first form's ProductId and the
                    // promocode; no target user, location or return URLs.
                    var request = new Api.Models.Shop.Subscribe.Request
                    {
                        ServicePackageId = purchases.First().ProductId,
                        Promocode = promocodeText

                    };
                    var response = await new ShopController().SubscribeAsync(request);
                    intent = response.PaymentIntent;
                }
                else
                {
                    // Buys for the currently selected linked client at the current location. The
                    // success and failure URLs come from WebViewPaymentPage, which the redirect
                    // flow opens.
                    var request = new Api.Models.Shop.Purchase.Request
                    {
                        Purchases = purchases,
                        TargetUserId = RuntimeSettings.LinkedClients.Current.Id,
                        SuccessUrl = WebViewPaymentPage.SuccessUrl,
                        FailureUrl = WebViewPaymentPage.FailureUrl,
                        LocationId = RuntimeSettings.Locations.Current.Id,
                        Promocode = promocodeText
                    };
                    var response = await new ShopController().PurchaseAsync(request);
                    intent = response.PaymentIntent;
                }

                if (intent == null)
                {
                    // Thrown so the catch below logs it and shows the generic purchase failure
                    // alert.
                    throw new PaymentException("PaymentIntent == null");
                }

                // Offline and None layouts are always dropped. With MainPaymentProvider None, only
                // Valid layouts stay. Otherwise only layouts of that provider stay, whether Valid
                // or not. For example, with Wallet as main provider, [Stripe valid, Wallet
                // invalid] leaves just the Wallet layout.
                var orderedLayouts = intent.PaymentLayouts
                    .Where(x => x.PaymentProvider != PaymentProvider.Offline
                                && x.PaymentProvider != PaymentProvider.None
                                && (MainPaymentProvider == PaymentProvider.None
                                    ? x.Valid : x.PaymentProvider == MainPaymentProvider))
                    .ToList();

                // Keys are the display titles from PaymentLayoutTitle. They are shown in the
                // action sheet and used to find the chosen layout again.
                var paymentLayoutsDictionary = orderedLayouts.ToDictionaryEx(PaymentLayoutTitle, x => x);

                // With exactly one layout the user gets no choice and no terms prompt; the Tos
                // alert below is only reached on the multi-choice path.
                if (paymentLayoutsDictionary.Count == 1)
                {
                    // BuyWithPaymentLayout is async void and not awaited. Purchase returns while
                    // navigation may still be running, and the catch below does not cover errors
                    // raised inside it.
                    BuyWithPaymentLayout(purchases, intent, paymentLayoutsDictionary.Values.First(), subscribable, moneyOff);
                    return;
                }

                if (paymentLayoutsDictionary.Count > 1)
                {
                    // The Cancel button, or a null result from dismissing the sheet, ends the
                    // purchase without an alert.
                    var userChoice = await NavigationService.TopPage.DisplayActionSheet(Localization.CreditCardPage.ChoosePaymentProvider,
                        Localization.Cancel, null, paymentLayoutsDictionary.Keys.ToArray());
                    if (userChoice != Localization.Cancel && userChoice != null)
                    {
                        // A layout with terms needs explicit agreement. Its Tos text has HTML
                        // entities expanded before display, and declining ends the purchase.
                        if (!string.IsNullOrEmpty(paymentLayoutsDictionary[userChoice].Tos))
                        {
                            var result = await NavigationService.TopPage.DisplayAlert(string.Empty, HtmlUtility.ExpandHtmlEntities(paymentLayoutsDictionary[userChoice].Tos), "I AGREE", "Cancel");
                            if (!result)
                            {
                                return;
                            }
                        }

                        BuyWithPaymentLayout(purchases, intent, paymentLayoutsDictionary[userChoice], subscribable, moneyOff);
                    }

                    return;
                }

                // Reached only when no layout survives the filter. The filtered list goes with the
                // exception, and the handler below logs it.
                throw new PaymentException("Wrong PaymentLayouts.", orderedLayouts);
            }
            catch (PaymentException e)
            {
                // Logs the exception, then tells the user the purchase failed with localized error
                // text.
                Resolver.Resolve<ILoggingServiceProvider>().Error(e);
                await NavigationService.TopPage.DisplayAlert(Localization.SettingsEditBillingAddressPage.Error,
                    Localization.ServicePackagePage.ErrorPurchaseAsyncFailed, Localization.SettingsEditBillingAddressPage.Ok);
            }
        }

        /// <summary>
        /// Every navigation here replaces the root page. A flow or provider without a matching case
        /// navigates nowhere.
        /// </summary>
        private async void BuyWithPaymentLayout(System.Collections.Generic.List<Api.Models.Serialize.Purchase.Form> purchases,
            PaymentIntent paymentIntent,
            PaymentLayout paymentLayout, bool subscribable, Money moneyOff)
        {
            var pageIntent = new PaymentPageIntent
            {
                OnSuccess = SuccessCallback,
                Product = Product,
                MoneyOff = moneyOff,
                Purchases = purchases,
                PaymentIntent = paymentIntent,
                PaymentLayout = paymentLayout,
                Subscribable = subscribable
            };

            switch (paymentLayout.Flow)
            {
                case PaymentFlow.Api:
                    // Only Wallet and Cash have pages in the Api flow; any other provider falls
                    // through to break and nothing opens.
                    if (paymentLayout.PaymentProvider == PaymentProvider.Wallet)
                    {
                        await NavigationService.NavigateToAsync<PaymentPageIntent, WalletPaymentPage>(pageIntent, setAsRoot: true);
                    }
                    else if (paymentLayout.PaymentProvider == PaymentProvider.Cash)
                    {
                        await NavigationService.NavigateToAsync<PaymentPageIntent, CashPaymentPage>(pageIntent, setAsRoot: true);
                    }
                    break;
                case PaymentFlow.Stripe:
                    await NavigationService.NavigateToAsync<PaymentPageIntent, CreditCardPage>(pageIntent, setAsRoot: true);
                    break;
                case PaymentFlow.Redirect:
                    await NavigationService.NavigateToAsync<PaymentPageIntent, WebViewPaymentPage>(pageIntent, setAsRoot: true);
                    break;
                case PaymentFlow.Gocardless:
                    // Starts with the "create new mandate" option. If the profile has mandates,
                    // the sheet lists their non-empty titles in upper case plus that option. Union
                    // drops duplicate titles.
                    var result = Resolver.Resolve<Localization>().PurchaseHelper.CreateNewMandate;
                    var mandates = RuntimeSettings.Session.CurrentUserProfile.GocardlessMandates;
                    if (mandates.Any())
                    {
                        result = await NavigationService.TopPage
                            .DisplayActionSheet("GoCardless", null, null,
                                mandates
                                .Where(x => !string.IsNullOrEmpty(x.Title))
                                .Select(x => x.Title.ToUpper())
                                .Union(Enumerable.Repeat(result, 1))
                                .ToArray());
                    }
                    // A chosen mandate is found again by comparing upper-case titles. Its Id goes
                    // on the intent as a string. Otherwise the GoCardless page opens without one.
                    if (result != Resolver.Resolve<Localization>().PurchaseHelper.CreateNewMandate)
                    {
                        var account = mandates.FirstOrDefault(x => x.Title?.ToUpper() == result);
                        if (account != null)
                        {
                            pageIntent.PayWithMandate = account.Id.ToString();
                        }
                    }

                    await NavigationService.NavigateToAsync<PaymentPageIntent, GoCardlessPaymentPage>(pageIntent, setAsRoot: true);
                    break;
                case PaymentFlow.Spreedly:
                    await NavigationService.NavigateToAsync<PaymentPageIntent, SpreedlyPaymentPage>(pageIntent, setAsRoot: true);
                    break;

            }
        }

        /// <summary>
        /// Picks a title by flow and provider. Cases without a match leave null, as do a Spreedly
        /// provider other than the two listed, a Redirect flow, and Wallet when wallet use is
        /// disabled.
        /// </summary>
        protected string PaymentLayoutTitle(Api.Models.PaymentLayout paymentLayout)
        {
            string result = null;

            switch (paymentLayout.Flow)
            {
                case PaymentFlow.Stripe:
                    result = Localization.PayByCreditCard + " (Stripe)";
                    break;
                case PaymentFlow.Gocardless:
                    result = Localization.PayByDirectDebit;
                    break;
                case PaymentFlow.Spreedly:
                    switch (paymentLayout.PaymentProvider)
                    {
                        case PaymentProvider.SpreedlyTest:
                            result = "Spreedly Test";
                            break;
                        case PaymentProvider.SpreedlyGlobalpayments:
                            result = Localization.PayByCreditCard + " (Globalpayments)";
                            break;
                    }
                    break;
                case PaymentFlow.Api:
                    switch (paymentLayout.PaymentProvider)
                    {
                        case PaymentProvider.Cash:
                            result = Localization.PurchaseHelper.Cash;
                            break;
                        case PaymentProvider.Wallet:
                            // Both the club's wallet settings and the user's profile must enable
                            // the wallet; a null value on either side counts as disabled.
                            if ((RuntimeSettings.Session.CurrentClubSettings.WalletSettings?.WalletEnabled ?? false)
                                && (RuntimeSettings.Session.CurrentUserProfile.WalletEnabled ?? false))
                            {
                                result = Localization.PurchaseHelper.Wallet;
                            }
                            break;
                    }
                    break;
            }

            // This check runs for every flow and overrides any title chosen above. string.Contains
            // is case-sensitive, so "PayPal" in the URL would not match "paypal".
            if (!string.IsNullOrEmpty(paymentLayout.RedirectUrl))
            {
                if (paymentLayout.RedirectUrl.Contains("paypal"))
                {
                    result = "PayPal";
                }
                else if (paymentLayout.RedirectUrl.Contains("barclaycardsmartpay"))
                {
                    result = "SmartPay";
                }
            }

            return result;
        }

        /// <summary>
        /// Only Stripe and Wallet get a text; every other provider returns null. A null wallet name
        /// leaves the text with just a double space between "Paid by" and "balance".
        /// </summary>
        private string PaidBy(PaymentProvider provider)
        {
            switch (provider)
            {
                case PaymentProvider.Stripe:
                    return "Paid by stored card";
                case PaymentProvider.Wallet:
                    return "Paid by " + RuntimeSettings.Session.CurrentClubSettings.WalletSettings?.WalletName + " balance";
            }

            return null;
        }

        /// <summary>
        /// Takes the price from GetCorrectPrice and runs it through the shared balance check.
        /// </summary>
        private Task<bool> GetIsEnoughMoney(Api.Models.Serialize.ServicePackage.Show package)
        {
            var packageMoney = package.GetCorrectPrice();
            return GetIsEnoughMoney(packageMoney);
        }

        private Task<bool> GetIsEnoughMoney(Api.Models.Serialize.ServicePackage.Index package)
        {
            var packageMoney = package.GetCorrectPrice();
            return GetIsEnoughMoney(packageMoney);
        }

        /// <summary>
        /// Only a Wallet main provider triggers a network call. Any other provider returns true at
        /// once.
        /// </summary>
        private async Task<bool> GetIsEnoughMoney(Money price)
        {
            if (MainPaymentProvider == PaymentProvider.Wallet)
            {
                var walletBalance = (await new WalletsController().IndexAsync()).Wallets.FirstOrDefault();
                // The first wallet's balance must be strictly greater than the price. With a
                // balance of 10 and a price of 10, 10 - 10 = 0 and 0 > 0 is false. A missing
                // wallet gives a null difference, which also compares false.
                var isEnoughMoney = walletBalance?.Amount - price.Amount > 0f;

                if (!isEnoughMoney)
                {
                    var popupResult = await Resolver.Resolve<IDialogService>().PushConfirmationPopup(Localization.NoBalanceAlert,
                        Localization.NoBalanceAlert.CancelButton, Localization.NoBalanceAlert.ConfirmButton);

                    // Opening top-ups does not change the result: false is still returned, so the
                    // current purchase stops and must be started again.
                    if (popupResult == PopupResult.Positive)
                    {
                        await OpenTopUps();
                    }
                }

                return isEnoughMoney;
            }

            return true;
        }

        /// <summary>
        /// Asks for at most one package, sorted by position, that grants credits for serviceId.
        /// trainerId filters by trainer. When isSelfEmployed is true, it also filters by trainer as
        /// payee.
        /// </summary>
        public virtual async Task OneClickPurchase(long serviceId, long? trainerId = null, bool isSelfEmployed = false)
        {
            var request = new Api.Models.ServicePackages.Index.Request
            {
                UnifiedFilters = new Api.Models.ServicePackages.Index.Request.UnifiedFiltersHash
                {
                    CreditServiceIds = RequestHelper.NullOrArray(serviceId),
                    TrainerId = trainerId,
                    TrainerAsPayeeId = isSelfEmployed ? trainerId : null,
                },
                UnifiedSorting = new Api.Models.ServicePackages.Index.Request.UnifiedSortingHash
                {
                    Position = true
                },
                Limit = new Api.Models.ServicePackages.Index.Request.LimitHash
                {
                    Count = 1
                }
            };

            var indexResponse = await new ServicePackagesController().IndexAsync(request);

            // A non-success response ends the method silently.
            if (indexResponse.IsSuccessStatusCode)
            {
                var singlePackage = indexResponse.ServicePackages.FirstOrDefault();

                if (singlePackage != null)
                {
                    var walletBalance = (await new WalletsController().IndexAsync()).Wallets.FirstOrDefault();
                    Api.Models.PaymentProvider provider = PaymentProvider.None;

                    // Chooses the wallet only when the profile has it enabled and a wallet exists.
                    // Otherwise the provider stays None, so every valid layout may be offered
                    // later.
                    if (RuntimeSettings.Session.CurrentUserProfile.WalletEnabled == true && walletBalance != null)
                    {
                        provider = Api.Models.PaymentProvider.Wallet;
                        // Here only a negative result counts as short. With a balance of 10 and a
                        // price of 10 the purchase goes on, but GetIsEnoughMoney then requires a
                        // strictly positive remainder.
                        if (walletBalance.Amount - singlePackage.Price.Amount < 0)
                        {
                            var popup = new TopUpPopup();
                            var popupResult = await DialogService.PushPopup(popup);

                            // A positive answer reruns the whole lookup and balance check from the
                            // start. Any other answer goes on to the purchase, where
                            // GetIsEnoughMoney checks the balance again.
                            if (popupResult == PopupResult.Positive)
                            {
                                await OneClickPurchase(serviceId, trainerId, isSelfEmployed);
                                return;
                            }
                        }
                    }

                    // The index result is fetched again as a full Show model so its price and
                    // subscription details are available.
                    var showResponse = await new ServicePackagesController().ShowAsync(singlePackage.Id, null);

                    if (showResponse.ServicePackage != null)
                    {
                        // Stays set on the service after this call, so later purchases through the
                        // same instance keep this provider until it is changed.
                        MainPaymentProvider = provider;
                        await PurchaseServicePackageProduct(showResponse.ServicePackage);
                    }
                }
                else
                {
                    // Shown when the lookup succeeded but returned no package; the popup has no
                    // button texts.
                    await Resolver.Resolve<IDialogService>().PushConfirmationPopup(Resolver.Resolve<Localization>().TrainerHasNoPackagesAlert, null, null);
                }
            }
        }

        /// <summary>
        /// Switches to the service packages page showing top-ups; virtual, so subclasses can open a
        /// different screen.
        /// </summary>
        protected virtual async Task OpenTopUps()
        {
            await NavigationService.SwitchToAsync<ServicePackagesPage>(page => page.PageType = ServicesType.TopUps);
        }
    }
}
