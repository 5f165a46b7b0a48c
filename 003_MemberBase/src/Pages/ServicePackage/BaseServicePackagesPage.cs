/*
 * Lists purchasable items (service packages, bundles or top-up products, depending on PageType)
 * and turns taps and buy buttons into detail navigation or purchases. LoadPageAsync fetches the
 * first wallet and then loads one or two lists into private fields. OnPageLoaded then copies those
 * fields into ItemsSource, so both steps must run for the same PageType. The bottom-bar payment
 * option also switches modes: "TOP UP" remembers the previous PageType and reloads top-ups, and a
 * pay option restores the remembered mode. Wallet is picked as payment provider only when the club
 * setting, the profile flag and a fetched wallet all hold; subscribable packages always get the
 * other provider.
 */
#nullable enable

using App.Platform.Extensions;
using App.Platform.Forms.Pages;
using App.Platform.Ioc;
using App.Platform.Services.SettingsService;
using Member.Base.Api.Controllers.Products;
using Member.Base.Api.Controllers.Services;
using Member.Base.Api.Controllers.Users;
using Member.Base.Api.Models;
using Member.Base.Api.Models.Serialize.Order;
using Member.Base.Cells.CollectionCells;
using Member.Base.Services;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Member.Base.Pages.ServicePackage
{
    [XamlRef("ServicePackagesPage")]
    public class BaseServicePackagesPage : AsyncBaseListViewPageWithIntent<EmptyIntent, CollectionServicePackageItem>
    {
        /// <summary>
        /// Backing field for PageType; write through the property so the title follows every mode
        /// change.
        /// </summary>
        private ServicesType _pageType;
        /// <summary>
        /// Mode restored when leaving top-ups. It starts at ServicePackages so a switch back always
        /// has a target, even if the page opened in top-up mode.
        /// </summary>
        private ServicesType _pageTypeBeforeTopUps = ServicesType.ServicePackages;
        /// <summary>
        /// Filled by LoadPackages and read by OnPageLoaded in the default mode, where it is merged
        /// ahead of the bundles.
        /// </summary>
        private List<Member.Base.Api.Models.Serialize.ServicePackage.Index>? _servicePackages;
        /// <summary>
        /// Filled by LoadBundles; shown alone in Bundles mode or appended after packages otherwise.
        /// </summary>
        private List<Member.Base.Api.Models.Serialize.Bundle.Index>? _bundles;
        /// <summary>
        /// Set only by LoadTopups, so it holds data only after a load in TopUps mode.
        /// </summary>
        private List<Member.Base.Api.Models.Serialize.TopupProduct.Index> _topUps = null!;
        /// <summary>
        /// Currently selected bottom-bar label, compared against the literal strings "TOP UP", "PAY
        /// BY CC" and "WALLET".
        /// </summary>
        protected string PaymentOption;
        /// <summary>
        /// Two slots: index 0 is fixed to "TOP UP", and index 1 is the pay label chosen in
        /// SetupBottomBar.
        /// </summary>
        protected string[] PaymentOptions;

        /// <summary>
        /// First wallet from the last load; a non-null value is one of the three conditions for
        /// choosing the wallet provider.
        /// </summary>
        private Member.Base.Api.Models.Serialize.Wallet.Index? _wallet;
        private IRuntimeSettingsService? _runtimeSettings;

        protected override bool UseCollectionView => true;

        /// <summary>
        /// The setter re-runs SetTitle, so OnPaymentOptionChanged's mode switches also retitle the
        /// page.
        /// </summary>
        public ServicesType PageType { get => _pageType; set { _pageType = value; SetTitle(); } }

        /// <summary>
        /// Copied unchanged into both the package and bundle request filters.
        /// </summary>
        public long[]? DefaultTagIds { get; set; }
        /// <summary>
        /// Copied only into the bundle request as its Id filter.
        /// </summary>
        public long[]? DefaultBundleIds { get; set; }

        /// <summary>
        /// Falls back to resolving the service from the container whenever the field is null.
        /// </summary>
        protected IRuntimeSettingsService RuntimeSettings => _runtimeSettings ?? Resolver.Resolve<IRuntimeSettingsService>();

        protected override void SetupControls()
        {
            base.SetupControls();

            // Slot 1 stays null here; SetupBottomBar fills it from the wallet settings.
            PaymentOptions = new string[2]
            {
                "TOP UP",
                null
            };

            // Each cell gets its own BuyCommand, which captures that cell so only the tapped cell
            // shows its loading state.
            CollectionList.ItemTemplate = new DataTemplate(() =>
            {
                var cell = Resolver.Resolve<CollectionServicePackageItem>();

                cell.BuyCommand = new Command(async (item) =>
                {
                    // IsLoading stays set for the whole BuyServicePackage call, including any
                    // purchase flow it awaits.
                    cell.IsLoading = true;
                    await BuyServicePackage(item);
                    cell.IsLoading = false;
                });

                return cell;
            }).WithSelectedBackgroundColor(Color.FromHex("#C0C0C0"));
        }

        protected override void OnIntentSet()
        {
            base.OnIntentSet();

            SetTitle();
            SearchBar.Placeholder = Localization.ServicePackagesPage.SearchPlaceholder;
            // Clears any list left from an earlier intent before the next load fills it again.
            ItemsSource = null;
        }

        protected override async Task OnItemTapped(object? item)
        {
            if (item is Member.Base.Api.Models.Serialize.ServicePackage.Index package)
            {
                // Packages already subscribed open the client's own packages page instead of a
                // purchase detail.
                if (package.Subscribed == true)
                {
                    await NavigationService.NavigateToAsync<ClientServicePackagesPage>();
                }
                else
                {
                    var profile = RuntimeSettings.Session.CurrentUserProfile;
                    var walletSettings = RuntimeSettings.Session.CurrentClubSettings.WalletSettings;

                    await NavigationService.NavigateToAsync<ServicePackagePage>(page =>
                    {
                        page.ModelId = package.Id;
                        page.Subscribable = package.Subscribable;
                        // `== true` treats a null profile flag as false. Example: club wallet on,
                        // profile on, wallet fetched, package not subscribable gives Wallet; the
                        // same package with Subscribable set gives the other provider.
                        page.MainPaymentProvider = (!package.Subscribable && (walletSettings?.WalletEnabled ?? false) && profile.WalletEnabled == true && _wallet != null) ? PaymentProvider.Wallet : PaymentProvider.AtlanticNet;
                    });
                }

            }
            else if (item is Member.Base.Api.Models.Serialize.TopupProduct.Index topup)
            {
                await NavigationService.NavigateToAsync<ServicePackagePage>(page =>
                {
                    // Top-ups get no payment provider here; only the model is passed on.
                    page.TopupModel = topup;
                });
            }
            else if (item is Member.Base.Api.Models.Serialize.Bundle.Index bundle)
            {
                var profile = RuntimeSettings.Session.CurrentUserProfile;
                var walletSettings = RuntimeSettings.Session.CurrentClubSettings.WalletSettings;

                await NavigationService.NavigateToAsync<ServicePackagePage>(page =>
                {
                    page.BundleModel = bundle;
                    // Same wallet rule as for packages, but without the Subscribable check.
                    page.MainPaymentProvider = ((walletSettings?.WalletEnabled ?? false) && profile.WalletEnabled == true && _wallet != null) ? PaymentProvider.Wallet : PaymentProvider.AtlanticNet;
                });
            }
        }

        protected override void SetupListViewHeader()
        {
            ContentStackLayout.Children.Insert(0, SearchBar);
        }

        protected override async Task LoadPageAsync()
        {
            // The wallet is fetched on every load in every mode, because taps and purchases in any
            // mode read it later.
            var response = await new WalletsController().IndexAsync();
            _wallet = response.Wallets.FirstOrDefault();

            // Subscriptions and ServicePackages both fall to the last branch and load packages and
            // bundles one after the other.
            if (PageType == ServicesType.TopUps)
            {
                await LoadTopups();
            }
            else if (PageType == ServicesType.Bundles)
            {
                await LoadBundles();
            }
            else
            {
                await LoadPackages();
                await LoadBundles();
            }
        }

        protected override void OnPageLoaded()
        {
            base.OnPageLoaded();

            if (PageType == ServicesType.TopUps)
            {
                ItemsSource = _topUps;
                return;
            }

            if (PageType == ServicesType.Bundles)
            {
                ItemsSource = _bundles;
                return;
            }

            // An object list lets packages and bundles share one source; taps and buys tell them
            // apart by type.
            var items = new List<object>();

            // Both fields were set by the default branch of LoadPageAsync, which is why the
            // null-forgiving operators are used here.
            items.AddRange(_servicePackages!);
            items.AddRange(_bundles!);

            ItemsSource = items;
        }

        private async Task LoadPackages()
        {
            var request = PreparePackagesRequest();
            var response = await new ServicePackagesController().IndexAsync(request);

            if (PageType == ServicesType.Subscriptions)
            {
                // Subscriptions mode narrows the server response to subscribable packages on the
                // client, using the same request as ServicePackages mode.
                _servicePackages = response.ServicePackages.Where(p => p.Subscribable).ToList();
            }
            else
            {
                _servicePackages = response.ServicePackages;
            }
        }

        private async Task LoadTopups()
        {
            var request = PrepareTopupsRequest();
            var response = await new ProductsController().IndexAsync(request);
            _topUps = response.TopupProducts;
        }

        private async Task LoadBundles()
        {
            var request = PrepareBundlesRequest();
            var response = await new ServiceBundlesController().IndexAsync(request);
            _bundles = response.Bundles;
        }

        /// <summary>
        /// Filters by search text, current service category, current location and DefaultTagIds,
        /// and sorts by position; subclasses can override it.
        /// </summary>
        protected virtual Member.Base.Api.Models.ServicePackages.Index.Request PreparePackagesRequest()
        {
            return new Member.Base.Api.Models.ServicePackages.Index.Request()
            {
                UnifiedFilters = new Member.Base.Api.Models.ServicePackages.Index.Request.UnifiedFiltersHash()
                {
                    Fulltext = SearchBar.Text,
                    ServiceCategoryId = RuntimeSettings.ServiceCategories.Current?.Id,
                    LocationId = RuntimeSettings.Locations.Current.RealId,
                    TagIds = DefaultTagIds
                },
                UnifiedSorting = new Member.Base.Api.Models.ServicePackages.Index.Request.UnifiedSortingHash
                {
                    Position = true
                }
            };
        }

        /// <summary>
        /// Top-ups are filtered by search text only, with no category, location or tag filters.
        /// </summary>
        protected Member.Base.Api.Models.Serialize.Products.Index.Request PrepareTopupsRequest()
        {
            return new Member.Base.Api.Models.Serialize.Products.Index.Request()
            {
                UnifiedFilters = new Member.Base.Api.Models.Serialize.Products.Index.UnifiedFilters()
                {
                    Fulltext = SearchBar.Text
                }
            };
        }

        /// <summary>
        /// Bundles use search text, tags and DefaultBundleIds, but not location or category.
        /// </summary>
        protected virtual Member.Base.Api.Models.Bundles.Index.Request PrepareBundlesRequest()
        {
            return new Member.Base.Api.Models.Bundles.Index.Request()
            {
                UnifiedFilters = new Member.Base.Api.Models.Bundles.Index.Request.UnifiedFiltersHash
                {
                    Fulltext = SearchBar.Text,
                    TagIds = DefaultTagIds,
                    Id = DefaultBundleIds
                }
            };
        }

        protected override void SetupBottomBar()
        {
            // The label says "WALLET" only when the club and the profile both enable the wallet;
            // unlike the provider choice, it does not check _wallet.
            if ((RuntimeSettings.Session.CurrentClubSettings.WalletSettings?.WalletEnabled ?? false))
            {
                if (RuntimeSettings.Session.CurrentUserProfile.WalletEnabled == true)
                {
                    PaymentOptions[1] = "WALLET";
                }
                else
                {
                    PaymentOptions[1] = "PAY BY CC";
                }
            }
            else
            {
                PaymentOptions[1] = "PAY BY CC";
            }

            // Top-up mode preselects "TOP UP"; every other mode preselects the pay label.
            PaymentOption = PageType == ServicesType.TopUps ? PaymentOptions[0] : PaymentOptions[1];

            BottomToolbar?.Update();
        }

        protected void OnPaymentOptionChanged(string paymentOption)
        {
            PaymentOption = paymentOption;

            // Example: in Bundles, choosing "TOP UP" stores Bundles and loads top-ups; choosing
            // "WALLET" afterwards restores Bundles and reloads it.
            if (PaymentOption == "TOP UP")
            {
                // Keeps the earlier mode when already in TopUps, so picking "TOP UP" twice does
                // not overwrite it with TopUps.
                _pageTypeBeforeTopUps = PageType != ServicesType.TopUps ? PageType : _pageTypeBeforeTopUps;
                PageType = ServicesType.TopUps;

                // Cleared first so the old list's item types are not shown during the reload.
                ItemsSource = null;
                ReloadContent();
            }
            else if (PaymentOption == "PAY BY CC" || PaymentOption == "WALLET")
            {
                // Outside top-up mode, a pay option only records the selection and triggers no
                // reload.
                if (PageType == ServicesType.TopUps)
                {
                    PageType = _pageTypeBeforeTopUps;

                    ItemsSource = null;
                    ReloadContent();
                }
            }
        }

        /// <summary>
        /// Called from a cell's BuyCommand; a null item returns without resolving a purchase
        /// service.
        /// </summary>
        protected async Task BuyServicePackage(object? item)
        {
            if (item == null)
            {
                return;
            }

            var purchaseService = Resolver.Resolve<PurchaseService>();

            if (item is Member.Base.Api.Models.Serialize.TopupProduct.Index topupProduct)
            {
                purchaseService.SuccessCallback = (Purchased order) =>
                {
                    // On success, navigation pops back to the nearest page of this type.
                    NavigationService.PopToAsync(page => page is BaseServicePackagesPage, true, true);
                };

                // Top-ups are always bought with quantity 1 and no provider set.
                await purchaseService.PurchaseTopupProduct(topupProduct, 1);
            }
            else
            {
                purchaseService.SuccessCallback = (Purchased order) =>
                {
                    NavigationService.PopToAsync(page => page is BaseServicePackagesPage, true, true);
                };

                var profile = RuntimeSettings.Session.CurrentUserProfile;
                // Same three conditions as in OnItemTapped; this value applies to bundles
                // unchanged.
                purchaseService.MainPaymentProvider = (RuntimeSettings.Session.CurrentClubSettings.WalletSettings?.WalletEnabled ?? false) && profile.WalletEnabled == true && _wallet != null
                    ? PaymentProvider.Wallet : PaymentProvider.AtlanticNet;

                if (item is Member.Base.Api.Models.Serialize.ServicePackage.Index servicePackage)
                {
                    // Subscribable packages are switched away from the wallet, matching the tap
                    // path.
                    purchaseService.MainPaymentProvider =
                        purchaseService.MainPaymentProvider == PaymentProvider.Wallet && !servicePackage.Subscribable
                        ? PaymentProvider.Wallet : PaymentProvider.AtlanticNet;

                    await purchaseService.PurchaseServicePackageProduct(servicePackage);
                }
                else if (item is Member.Base.Api.Models.Serialize.Bundle.Index bundle)
                {
                    await purchaseService.PurchaseBundleProduct(bundle);
                }
            }
        }

        private void SetTitle()
        {
            // The default arm covers ServicePackages: the current category's member-app name if
            // present, otherwise the localized title.
            Title = this.PageType switch
            {
                ServicesType.Subscriptions => this.Localization.ServicePackagesPage.SubscriptionsTitle,
                ServicesType.Bundles => this.Localization.ServicePackagesPage.BundlesTitle,
                ServicesType.TopUps => this.Localization.ServicePackagesPage.TopupsTitle,
                _ => RuntimeSettings.ServiceCategories.Current?.NameInMemberApp ?? this.Localization.ServicePackagesPage.Title,
            };
        }
    }
}
