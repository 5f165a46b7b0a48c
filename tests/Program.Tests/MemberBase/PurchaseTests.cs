/*
 * Checks one-click purchase of a service package: which package search is sent, whether the wallet
 * balance allows buying, which purchase request goes out and which payment page opens. The
 * constructor wires a localization with short marker texts and a server object that answers each
 * request path from _replies and stores each request body in _requests. It also wires a dialog
 * service that answers confirmation popups with Cancel while recording their titles, and a
 * navigation object that records page types. Each test sets replies with Offer, calls
 * OneClickPurchase, then inspects the recorded requests, confirmations and pages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using App.Platform.Api.Network;
using App.Platform.Forms.Popups;
using App.Platform.Services;
using App.Platform.Services.Navigation;
using App.Platform.Services.ResourceService;
using App.Platform.Services.SettingsService;
using App.Platform.Utils;
using Brasalia.Core.Api;
using Brasalia.Core.Api.Fields;
using Brasalia.Core.Api.Models.Serialize.Club;
using Brasalia.Core.Api.Models.Serialize.Profile;
using Member.Base;
using Member.Base.Api.Models;
using Member.Base.Pages.Payment;
using Member.Base.Services;
using Xunit;

using ClientIndex = Brasalia.Core.Api.Models.Serialize.Client.Index;
using LocationIndex = Brasalia.Core.Api.Models.Serialize.Location.Index;
using PackageIndex = Member.Base.Api.Models.Serialize.ServicePackage.Index;
using PackageShow = Member.Base.Api.Models.Serialize.ServicePackage.Show;
using WalletIndex = Member.Base.Api.Models.Serialize.Wallet.Index;
using Session = Brasalia.Core.Api.Session;

namespace Program.Tests.MemberBase
{
    /// <summary>
    /// PurchaseService.OneClickPurchase: the package it picks for a class that lacks credit, and
    /// the payment page it opens for the payment layouts the club offers.
    /// </summary>
    [Collection("Resolver")]
    public class PurchaseTests : IDisposable
    {
        /// <summary>
        /// Handle from TestRegistrator.Use; Dispose restores the previous registrator.
        /// </summary>
        private readonly IDisposable _container;

        /// <summary>
        /// Reply per request path; a path with no entry gets a new, empty instance of the awaited
        /// response type from ServerFake.
        /// </summary>
        private readonly Dictionary<string, object> _replies = new Dictionary<string, object>();
        /// <summary>
        /// Last request body per path (the call's third argument, or null); a second call to the
        /// same path overwrites the first.
        /// </summary>
        private readonly Dictionary<string, object> _requests = new Dictionary<string, object>();
        private readonly List<Type> _paymentPages = new List<Type>();
        /// <summary>
        /// Titles of confirmation popups in order, matched against the NO BALANCE and NO PACKAGES
        /// alert titles.
        /// </summary>
        private readonly List<string> _confirmations = new List<string>();
        /// <summary>
        /// Wallet enabled for both the club and the profile; one test turns the profile flag off,
        /// which stays local to it because this field is rebuilt for each test.
        /// </summary>
        private readonly Session _session = new Session
        {
            CurrentClubSettings = new Settings { WalletSettings = new WalletSettings { WalletEnabled = true, WalletName = "Pulse" } },
            CurrentUserProfile = new Form { WalletEnabled = true }
        };
        private readonly PurchaseService _service;

        public PurchaseTests()
        {
            // Only the texts these paths read are set, each to a short marker so a shown alert is
            // recognized by its title.
            var localization = new Localization
            {
                PayByCreditCard = "CARD",
                PurchaseHelper = new Localization.PurchaseHelperLocalization { Cash = "CASH", Wallet = "WALLET" },
                TrainerHasNoPackagesAlert = new App.Platform.Localization.AlertLocalization { Title = "NO PACKAGES" },
                NoBalanceAlert = new App.Platform.Localization.AlertLocalization { Title = "NO BALANCE" }
            };
            // Client 21 and location 4 are the values the purchase request is expected to carry as
            // TargetUserId and LocationId.
            var linkedClients = new LinkedClients { Current = new ClientIndex { Id = 21 } };
            var locations = new Locations { Current = new LocationIndex { Id = 4 } };

            var server = ServerFake.Create(_replies, _requests);
            // PushPopup answers Positive; PushConfirmationPopup records the title of the alert
            // passed as its first argument and answers Cancel.
            var dialogs = Fake<IDialogService>.Create(
                ("PushPopup", _ => Task.FromResult(PopupResult.Positive)),
                ("PushConfirmationPopup", args =>
                {
                    _confirmations.Add((args[0] as App.Platform.Localization.AlertLocalization)?.Title);
                    return Task.FromResult(PopupResult.Cancel);
                }));
            // Handlers are keyed by getter name, so these three properties return the session,
            // client and location set above.
            var runtimeSettings = Fake<IRuntimeSettingsService>.Create(
                ("get_Session", _ => _session),
                ("get_LinkedClients", _ => linkedClients),
                ("get_Locations", _ => locations));

            _container = TestRegistrator.Use(c =>
            {
                c.RegisterSingle(localization);
                // Registered twice, under its own type and under the platform's ILocalization, so
                // code resolving either gets the same object.
                c.RegisterSingle<App.Platform.Localization.ILocalization>(localization);
                c.RegisterSingle(server);
                c.RegisterSingle(dialogs);
                c.RegisterSingle(Fake<IDevice>.Create());
                c.RegisterSingle(Fake<IResourceDictionaryService>.Create());
            });

            _service = new PurchaseService(runtimeSettings, NavigationFake.Create(_paymentPages), localization, dialogs);
        }

        /// <summary>
        /// Sets the replies for one purchase: package 5 priced 50 EUR, its detail, one wallet with
        /// the given balance, and a purchase reply offering the given payment layouts.
        /// </summary>
        private void Offer(long walletAmount, params PaymentLayout[] layouts)
        {
            var package = new PackageIndex { Id = 5, Name = "5 CLASSES", Price = new Money { Amount = 50, CurrencyCode = "EUR" } };
            _replies["/api/unified/services/service_packages.json"] = Ok(new Member.Base.Api.Models.ServicePackages.Index.Response { ServicePackages = new List<PackageIndex> { package } });
            _replies["/api/unified/services/service_packages/5.json"] = Ok(new Member.Base.Api.Models.ServicePackages.Show.Response
            {
                ServicePackage = new PackageShow { Id = 5, Name = "5 CLASSES", Price = package.Price }
            });
            _replies["/api/unified/users/wallets.json"] = Ok(new Member.Base.Api.Models.Serialize.Users.Wallets.Response { Wallets = new List<WalletIndex> { new WalletIndex { Amount = walletAmount } } });
            _replies["/api/unified/shop/shop/purchase.json"] = Ok(new Member.Base.Api.Models.Shop.Purchase.Response
            {
                PaymentIntent = new PaymentIntent { PaymentLayouts = layouts.ToList() }
            });
        }

        /// <summary>
        /// Sets status OK on a reply and returns it, so replies can be built inline.
        /// </summary>
        private static T Ok<T>(T reply) where T : ResponseMessage
        {
            reply.HttpStatusCode = System.Net.HttpStatusCode.OK;
            return reply;
        }

        /// <summary>
        /// The cash layout is marked not valid, so in the no-wallet test the card layout is the
        /// only valid one.
        /// </summary>
        private static readonly PaymentLayout WalletLayout = new PaymentLayout { Flow = PaymentFlow.Api, PaymentProvider = PaymentProvider.Wallet, Valid = true };
        private static readonly PaymentLayout CardLayout = new PaymentLayout { Flow = PaymentFlow.Stripe, PaymentProvider = PaymentProvider.Stripe, Valid = true };
        private static readonly PaymentLayout CashLayout = new PaymentLayout { Flow = PaymentFlow.Api, PaymentProvider = PaymentProvider.Cash, Valid = false };

        [Fact]
        public async Task The_first_package_crediting_the_service_is_paid_from_a_wallet_that_covers_it()
        {
            // A balance of 100 is above the price of 50, so the wallet check passes.
            Offer(100, WalletLayout, CardLayout);

            await _service.OneClickPurchase(serviceId: 12, trainerId: 3);

            var search = (Member.Base.Api.Models.ServicePackages.Index.Request)_requests["/api/unified/services/service_packages.json"];
            // The search is expected to ask for packages crediting service 12 with trainer 3,
            // limited to one result.
            Assert.Equal(new long[] { 12 }, search.UnifiedFilters.CreditServiceIds);
            Assert.Equal(3, search.UnifiedFilters.TrainerId);
            Assert.Equal(1, search.Limit.Count);

            Assert.Equal(PaymentProvider.Wallet, _service.MainPaymentProvider);
            var purchase = (Member.Base.Api.Models.Shop.Purchase.Request)_requests["/api/unified/shop/shop/purchase.json"];
            Assert.Equal(5, Assert.Single(purchase.Purchases).ProductId);
            Assert.Equal(21, purchase.TargetUserId);
            Assert.Equal(4, purchase.LocationId);
            // With the wallet as main provider, the wallet payment page is the one opened.
            Assert.Equal(new[] { typeof(WalletPaymentPage) }, _paymentPages);
        }

        [Fact]
        public async Task Without_a_wallet_the_only_valid_layout_is_used()
        {
            // With the profile's wallet flag off, no main provider is expected even though the
            // club enables wallets.
            _session.CurrentUserProfile.WalletEnabled = false;
            Offer(0, CashLayout, CardLayout);

            await _service.OneClickPurchase(serviceId: 12);

            Assert.Equal(PaymentProvider.None, _service.MainPaymentProvider);
            // Card is the only valid layout offered, so the credit card page opens.
            Assert.Equal(new[] { typeof(CreditCardPage) }, _paymentPages);
        }

        [Fact]
        public async Task A_wallet_that_does_not_cover_the_price_stops_before_buying()
        {
            // A balance of 50 equals the price of 50.
            Offer(50, WalletLayout);

            await _service.OneClickPurchase(serviceId: 12);

            // A balance equal to the price is not enough: it must stay above it.
            Assert.Equal(new[] { "NO BALANCE" }, _confirmations);
            // After the cancelled alert no purchase request is sent and no page opens.
            Assert.False(_requests.ContainsKey("/api/unified/shop/shop/purchase.json"));
            Assert.Empty(_paymentPages);
        }

        [Fact]
        public async Task With_no_package_for_the_service_the_member_is_told_so()
        {
            // Only the package search gets a reply; with an empty list no later path should be
            // reached.
            _replies["/api/unified/services/service_packages.json"] = Ok(new Member.Base.Api.Models.ServicePackages.Index.Response { ServicePackages = new List<PackageIndex>() });

            await _service.OneClickPurchase(serviceId: 12);

            Assert.Equal(new[] { "NO PACKAGES" }, _confirmations);
            Assert.Empty(_paymentPages);
        }

        /// <summary>
        /// The club's server: each request path gets the reply set for it, and the request is kept.
        /// </summary>
        private class ServerFake : System.Reflection.DispatchProxy
        {
            /// <summary>
            /// Set once in Create and shared with the test class; DispatchProxy builds the instance
            /// with no constructor arguments, so fields cannot be passed in.
            /// </summary>
            private Dictionary<string, object> _replies;
            private Dictionary<string, object> _requests;

            public static IServiceClient Create(Dictionary<string, object> replies, Dictionary<string, object> requests)
            {
                var fake = Create<IServiceClient, ServerFake>();
                ((ServerFake)(object)fake)._replies = replies;
                ((ServerFake)(object)fake)._requests = requests;
                return fake;
            }

            protected override object Invoke(System.Reflection.MethodInfo method, object[] args)
            {
                // Takes the path from the first argument and the request body from the third, when
                // there is one.
                var path = (string)args[0];
                _requests[path] = args.Length > 2 ? args[2] : null;
                // Every client method is taken to return Task<T>; T is the response type.
                var result = method.ReturnType.GenericTypeArguments[0];
                var reply = _replies.TryGetValue(path, out var r) ? r : Activator.CreateInstance(result);
                // FromResult is built by reflection because T is only known at run time.
                return typeof(Task).GetMethod(nameof(Task.FromResult)).MakeGenericMethod(result).Invoke(null, new[] { reply });
            }
        }

        /// <summary>
        /// Records the page type of each NavigateToAsync&lt;TIntent, TPage&gt; call.
        /// </summary>
        private class NavigationFake : System.Reflection.DispatchProxy
        {
            private List<Type> _pages;

            public static INavigationService Create(List<Type> pages)
            {
                var fake = Create<INavigationService, NavigationFake>();
                ((NavigationFake)(object)fake)._pages = pages;
                return fake;
            }

            protected override object Invoke(System.Reflection.MethodInfo method, object[] args)
            {
                // Only the generic overload is recorded; its last type argument is the page type,
                // e.g. WalletPaymentPage.
                if (method.Name == nameof(INavigationService.NavigateToAsync) && method.IsGenericMethod)
                {
                    _pages.Add(method.GetGenericArguments().Last());
                }

                // Other members get a Task<T> with the default T, a completed Task, or null.
                var type = method.ReturnType;
                if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Task<>))
                {
                    var result = type.GenericTypeArguments[0];
                    return typeof(Task).GetMethod(nameof(Task.FromResult)).MakeGenericMethod(result)
                        .Invoke(null, new[] { result.IsValueType ? Activator.CreateInstance(result) : null });
                }
                return type == typeof(Task) ? Task.CompletedTask : null;
            }
        }

        public void Dispose()
        {
            _container.Dispose();
        }
    }
}
