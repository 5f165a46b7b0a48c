/*
 * Each test starts a Phone against the shared club server, signs in as a seeded member and taps
 * through the app's buying paths: how to pay, packages, memberships, promo codes, top-ups, pauses,
 * bookings and the merchandise cart. It then checks the screen text and the server's data, such as
 * wallets, orders, held packages and recorded requests. The server's data is shared by the tests
 * in the App collection, so tests read balances and request counts before acting and compare
 * against those. StripeStandIn.AcceptCards is static, so the one test that turns it on turns it
 * off again in a finally block.
 */
using System.Linq;
using Member.Base.Pages.Payment;
using Stubs.Platform;
using Stubs.Server;
using Xamarin.Forms;
using Xunit;

namespace Program.Tests.Jobs
{
    /// <summary>
    /// J28–J35 (shared/notes/jobs.md): how to pay, buying packages and memberships, promo codes, paying, top-ups,
    /// my packages and pauses, driven as a member drives them, from the app's start.
    /// </summary>
    [Collection("App")]
    public class BuyingJobsTests
    {
        /// <summary>
        /// Injected by xUnit for the App collection; its Data is what the assertions read and what
        /// earlier tests may already have changed.
        /// </summary>
        readonly ClubServerFixture _server;

        public BuyingJobsTests(ClubServerFixture server)
        {
            _server = server;
        }

        /// <summary>
        /// anna, lena and max each sign in with an email and password built from their name. Any
        /// other name signs in as sam and then picks an account: "sam" taps Sam Rivers, and
        /// anything else taps Kim Rivers (for example "kim" lands on Kim Rivers).
        /// </summary>
        Phone SignedIn(string who)
        {
            var phone = Phone.Start(_server);
            if (who == "anna" || who == "lena" || who == "max")
                phone.SignIn(who + "@club.example", who + "123");
            else
            {
                phone.SignIn("sam@club.example", "sam123");
                phone.Do(who == "sam" ? "tap Sam Rivers" : "tap Kim Rivers");
            }
            return phone;
        }

        /// <summary>
        /// Opens HOW TO PAY from the menu, then a section and one of its buttons, such as PACKAGES
        /// then VIEW PACKAGES.
        /// </summary>
        static void OpenHowToPay(Phone phone, string section, string button)
        {
            phone.Do("menu");
            phone.Do("tap HOW TO PAY");
            phone.Do("tap " + section);
            phone.Do("tap " + button);
        }

        /// <summary>From HOW TO PAY's packages to the package's page and its BUY, up to the promo code popup.</summary>
        static void BuyFromPackages(Phone phone, string package)
        {
            OpenHowToPay(phone, "PACKAGES", "VIEW PACKAGES");
            phone.Do("tap " + package);
            phone.Do("tap Buy");
            // Reaching the promo code popup is the precondition every caller builds on.
            Assert.Contains("popup PromocodePopup", phone.Screen.ToString());
        }

        /// <summary>
        /// Reads the amount of the first wallet whose user_id matches. First throws when the user
        /// has no wallet, so it is only called for users that have one.
        /// </summary>
        long WalletOf(long userId) => (long)_server.Data.All("wallets").First(w => (long)w["user_id"] == userId)["amount"];

        /// <summary>
        /// Counts recorded requests whose path ends with pathEnd, over a ToList snapshot of
        /// Requests. Because earlier tests also make requests, callers compare counts before and
        /// after an action rather than checking fixed totals.
        /// </summary>
        int Requests(string pathEnd) => _server.Data.Requests.ToList().Count(r => r.Path.EndsWith(pathEnd));

        /// <summary>
        /// Card fields are the screen lines starting with "[: ", in screen order, and values fill
        /// them in that order. Passing more values than there are fields throws on fields[i].
        /// </summary>
        static void TypeCard(Phone phone, params string[] values)
        {
            var fields = phone.Screen.Lines.Where(l => l.Text.StartsWith("[: ")).Select(l => l.Number).ToList();
            for (var i = 0; i < values.Length; i++)
                phone.Do($"type #{fields[i]} {values[i]}");
        }

        [Fact]
        public void J28_how_to_pay_lists_the_packages_and_the_memberships_apart()
        {
            var phone = SignedIn("sam");
            OpenHowToPay(phone, "PACKAGES", "VIEW PACKAGES");
            var packages = phone.Screen.ToString();
            Assert.Contains("5 Class Pack", packages);
            Assert.Contains("£70.00", packages);
            Assert.Contains("Studio + Livestream Bundle", packages);
            Assert.DoesNotContain("Studio Membership", packages);

            OpenHowToPay(phone, "Subscriptions", "VIEW MEMBERSHIPS");
            Assert.Contains("Studio Membership", phone.Screen.ToString());
            Assert.DoesNotContain("5 Class Pack", phone.Screen.ToString());
        }

        [Fact]
        public void J29_J31_J32_J34_a_package_paid_from_the_wallet_less_its_promo_code_shows_in_my_packages()
        {
            var phone = SignedIn("sam");
            // The balance is read first because earlier tests may already have spent from this
            // wallet.
            var balance = WalletOf(201);
            BuyFromPackages(phone, "5 Class Pack");
            phone.Type("Got a promo code", "WELCOME5");
            phone.Do("tap APPLY");
            phone.Do("tap CONFIRM");
            Assert.StartsWith("WalletPaymentPage", phone.Screen.Title);
            // The £70.00 pack less the £5.00 from WELCOME5 is shown as a subtraction.
            Assert.Contains("£70.00 - £5.00", phone.Screen.ToString());

            phone.Do("tap Pay");
            phone.Do("wait 1");
            Assert.Contains("Your payment was successful", phone.Screen.Dialog);
            // Amounts are in minor units: £70.00 − £5.00 = £65.00 = 6500 taken from the wallet.
            Assert.Equal(balance - 6500, WalletOf(201));
            phone.Do("answer OK");

            phone.Do("menu");
            phone.Do("tap Settings");
            phone.Do("tap My packages");
            Assert.Contains("5 Class Pack", phone.Screen.ToString());
            // A newly bought 5 Class Pack shows no credits used.
            Assert.Contains("0/5 used", phone.Screen.ToString());
        }

        [Fact]
        public void J32_a_declined_card_buys_nothing()
        {
            var phone = SignedIn("sam");
            var balance = WalletOf(201);
            OpenHowToPay(phone, "PULSE CARD", "TOP UP NOW");
            phone.Type("Top up amount", "50");
            phone.Do("tap CONFIRM");
            phone.Do("answer Credit card (Stripe)");
            Assert.StartsWith("CreditCardPage", phone.Screen.Title);

            TypeCard(phone, "4242", "4242", "4242", "4242", "12", "30", "123");
            phone.Do("tap Pay");
            phone.Do("wait 1");
            Assert.Contains("Your card was declined.", phone.Screen.Dialog);
            // The count is absolute: after a decline, no request to the checkout path is made by
            // any test.
            Assert.Equal(0, Requests("/stripe/checkout.json"));
            Assert.Equal(balance, WalletOf(201));
        }

        [Fact]
        public void J30_a_membership_paid_by_an_accepted_card_is_held()
        {
            var phone = SignedIn("kim");
            OpenHowToPay(phone, "Subscriptions", "VIEW MEMBERSHIPS");
            phone.Do("tap Studio Membership");
            phone.Do("tap Subscribe");
            phone.Do("tap CONFIRM");
            Assert.StartsWith("CreditCardPage", phone.Screen.Title);
            // The subscribe request must already have succeeded before the card page is shown.
            Assert.Contains(_server.Data.Requests.ToList(), r => r.Path.EndsWith("/shop/shop/subscribe.json") && r.Status == 200);

            TypeCard(phone, "4000", "0566", "5566", "5556", "11", "29", "321");
            StripeStandIn.AcceptCards = true;
            try
            {
                phone.Do("tap Pay");
                phone.Do("wait 1");
            }
            finally
            {
                StripeStandIn.AcceptCards = false;
            }
            Assert.Contains("Your payment was successful", phone.Screen.Dialog);
            // User 202 (Kim) now holds a package of service package 504.
            Assert.Contains(ShopApi.Held(_server.Data, 202), p => (long)p["service_package_id"] == 504);
        }

        [Fact]
        public void J31_a_promo_code_is_ignored_when_empty_refused_when_unknown_or_expired_and_locked_once_applied()
        {
            var phone = SignedIn("sam");
            var purchases = Requests("/shop/shop/purchase.json");
            BuyFromPackages(phone, "5 Class Pack");
            var applies = Requests("/promocodes/apply.json");

            // With an empty code field, APPLY sends no apply request, so the count taken just
            // before stays unchanged.
            phone.Do("tap APPLY");
            Assert.Equal(applies, Requests("/promocodes/apply.json"));

            // Both codes get the same refusal text.
            foreach (var code in new[] { "NOPE", "SUMMER25" })
            {
                phone.Type("Got a promo code", code);
                phone.Do("tap APPLY");
                Assert.Contains("Promo code invalid or has expired", phone.Screen.ToString());
            }

            // The code is typed in lower case and is still accepted; the £70.00 pack then shows
            // £63.00.
            phone.Type("Got a promo code", "pulse10");
            phone.Do("tap APPLY");
            Assert.Contains("Promo code applied!", phone.Screen.ToString());
            Assert.Contains("£63.00", phone.Screen.ToString());
            applies = Requests("/promocodes/apply.json");
            // Once a code is applied, a second APPLY sends no request.
            phone.Do("tap APPLY");
            Assert.Equal(applies, Requests("/promocodes/apply.json"));

            phone.Do("tap #1");
            Assert.DoesNotContain("PromocodePopup", phone.Screen.ToString());
            Assert.Equal(purchases, Requests("/shop/shop/purchase.json"));
        }

        [Fact]
        public void J33_a_top_up_needs_a_whole_amount_of_at_least_the_minimum_and_is_paid_by_card_or_online()
        {
            var phone = SignedIn("sam");
            OpenHowToPay(phone, "PULSE CARD", "TOP UP NOW");
            // 29 is below the minimum and 30.5 is not whole; both get the same message.
            foreach (var amount in new[] { "29", "30.5" })
            {
                phone.Type("Top up amount", amount);
                phone.Do("tap CONFIRM");
                Assert.Contains("Amount below minimum", phone.Screen.ToString());
            }

            // 30 passes the checks. A top-up can then be paid only by card or PayPal, not from the
            // wallet or in cash.
            phone.Type("Top up amount", "30");
            phone.Do("tap CONFIRM");
            Assert.Contains("Credit card (Stripe)", phone.Screen.Dialog);
            Assert.Contains("PayPal", phone.Screen.Dialog);
            Assert.DoesNotContain("Wallet", phone.Screen.Dialog);
            Assert.DoesNotContain("Cash", phone.Screen.Dialog);
        }

        [Fact]
        public void J29_a_member_without_a_wallet_pays_a_package_by_card_and_my_packages_hides_unlimited_ones()
        {
            var phone = SignedIn("anna");
            BuyFromPackages(phone, "10 Class Pack");
            phone.Do("tap CONFIRM");
            Assert.StartsWith("CreditCardPage", phone.Screen.Title);
            // No dialog means no choice of how to pay was offered: the card page opens directly.
            Assert.Null(phone.Screen.Dialog);

            phone.Do("back");
            phone.Do("menu");
            phone.Do("tap Settings");
            phone.Do("tap My packages");
            // The list shows a held package with 3 of 10 credits used, while the unlimited one is
            // left out.
            Assert.Contains("3/10 used", phone.Screen.ToString());
            Assert.DoesNotContain("Livestream Unlimited", phone.Screen.ToString());
        }

        [Fact]
        public void J35_a_package_is_paused_from_its_own_page_and_resumed()
        {
            var phone = SignedIn("sam");
            // The deep link opens held package 552 directly instead of going through the menus.
            phone.Do("link memberframe://app/#/home/settings/packages/552");
            phone.Do("tap PAUSE");
            phone.Do("tap Change");
            // The last line starting with "{" is the pause-length picker. Choosing 2 makes
            // pause_allowance_used 2, and resuming resets it to 0.
            var length = phone.Screen.Lines.Last(l => l.Text.StartsWith("{")).Number;
            phone.Do($"pick #{length} 2");
            phone.Do("tap UPDATE");
            phone.Do("tap CONFIRM PAUSE");
            Assert.Contains("Package successfully paused", phone.Screen.Dialog);
            var held = _server.Data.Find("client_service_packages", 552);
            Assert.Equal(2, (long)held["pause_allowance_used"]);
            phone.Do("answer Ok");

            phone.Do("tap RESUME");
            Assert.Contains("Package successfully resumed", phone.Screen.Dialog);
            Assert.Null(held["pause_start_on"]);
            Assert.Equal(0, (long)held["pause_allowance_used"]);
        }

        [Fact]
        public void J35_the_proposed_pause_length_stays_chosen_when_the_dates_are_opened_and_updated()
        {
            var phone = SignedIn("sam");
            phone.Do("link memberframe://app/#/home/settings/packages/552");
            phone.Do("tap PAUSE");
            phone.Do("tap Change");
            // Updating without touching the picker keeps the proposed length, which uses 1 of the
            // allowance.
            phone.Do("tap UPDATE");
            phone.Do("tap CONFIRM PAUSE");
            Assert.Contains("Package successfully paused", phone.Screen.Dialog);
            var held = _server.Data.Find("client_service_packages", 552);
            Assert.Equal(1, (long)held["pause_allowance_used"]);
            phone.Do("answer Ok");

            phone.Do("tap RESUME");
            Assert.Null(held["pause_start_on"]);
        }

        [Fact]
        public void J35_a_package_with_no_allowance_left_has_no_dates_to_pause()
        {
            var phone = SignedIn("anna");
            phone.Do("link memberframe://app/#/home/settings/packages/553");
            phone.Do("tap PAUSE");
            // Package 553 has no pause allowance left, so the pause screen offers no dates.
            Assert.Contains("There are no dates for using the pause", phone.Screen.ToString());
        }
    
        /// <summary>Next Monday's SUNRISE FLOW from the studios' timetable, and its Book.</summary>
        Phone BookNextMondaysClass(string who)
        {
            var phone = SignedIn(who);
            phone.Do("menu");
            phone.Do("tap TIMETABLE");
            phone.Do("tap STUDIOS");
            // Moving to the next week and then picking its Monday line makes the class date lie in
            // the future whenever the test runs.
            phone.Do("tap #" + phone.Screen.Lines.First(l => l.Text.Contains("WeekSelectorButtonNext")).Number);
            phone.Do("tap #" + phone.Screen.Lines.First(l => l.Text.StartsWith("<Mo /")).Number);
            phone.Do("tap SUNRISE FLOW");
            phone.Do("tap Book");
            return phone;
        }

        [Fact]
        public void J19_J32_without_a_wallet_the_member_chooses_how_to_pay_and_a_cash_order_waits_for_the_desk()
        {
            var phone = BookNextMondaysClass("max");
            phone.Do("tap CONFIRM");
            Assert.Contains("Cash", phone.Screen.Dialog);
            Assert.DoesNotContain("Wallet", phone.Screen.Dialog);

            // Choosing cash needs the agreement before the cash payment page opens.
            phone.Do("answer Cash");
            phone.Do("answer I AGREE");
            Assert.StartsWith("CashPaymentPage", phone.Screen.Title);
            phone.Do("tap Pay");
            phone.Do("wait 1");
            Assert.Contains("Your payment was successful", phone.Screen.Dialog);
            // The cash order stays awaiting_cash and gives user 522 no held package until the desk
            // settles it.
            Assert.Equal("awaiting_cash", (string)_server.Data.All("orders").Last(o => (long)o["user_id"] == 522)["status"]);
            Assert.Empty(ShopApi.Held(_server.Data, 522));
        }

        [Fact]
        public void J19_booking_without_credit_buys_the_first_package_from_the_wallet_then_books()
        {
            var phone = BookNextMondaysClass("lena");
            // Lena has no credit for the class, so booking proposes buying the 5 Class Pack first.
            Assert.Contains("5 Class Pack", phone.Screen.ToString());

            phone.Do("tap CONFIRM");
            phone.Do("tap Pay");
            phone.Do("wait 1");
            Assert.Contains("Your payment was successful", phone.Screen.Dialog);
            phone.Do("answer OK");
            Assert.Contains(_server.Data.Requests.ToList(), r => r.Path.EndsWith("/join.json") && r.UserId == 521 && r.Status == 200);
            Assert.Equal(1, (long)ShopApi.Held(_server.Data, 521).Single()["credits_used"]);
        }
    
        [Fact]
        public void J45_the_cart_totals_prices_and_shipping_per_unit_and_the_checkout_shows_each_unit_price()
        {
            var phone = SignedIn("sam");
            phone.Do("link memberframe://app/#/home/shop/merchandise");
            phone.Do("tap Apparel");
            phone.Do("tap Pulse Tee");
            phone.Do("tap #" + phone.Screen.Lines.First(l => l.Text.Contains("StarButton")).Number);
            // Tapping the star records a star for product 571 on the server.
            Assert.Contains(_server.Data.All("stars"), s => (string)s["starrable_type"] == "content_provider_product" && (long)s["starrable_id"] == 571);
            phone.Do("tap Add to cart");
            phone.Do("back");
            phone.Do("tap Pulse Hoodie");
            phone.Do("tap Add to cart");
            // The line reading "2" is the cart count after two products; tapping it opens the
            // cart.
            phone.Do("tap #" + phone.Screen.Lines.First(l => l.Text == "2").Number);
            Assert.Equal("Cart", phone.Screen.Title);

            phone.Do("tap Edit");
            // The first line ending in "<+>" adds a unit of that cart item.
            phone.Do("tap #" + phone.Screen.Lines.First(l => l.Text.EndsWith("<+>")).Number);
            phone.Do("tap Done");
            // Proceed to purchase is tapped three times to get from the cart to the checkout.
            for (var step = 0; step < 3; step++)
                phone.Do("tap Proceed to purchase");
            var checkout = phone.Screen.ToString();
            // The value line right under "Unit price" shows a single unit's price, not the line
            // total.
            Assert.Equal("£25.00", phone.Screen[phone.Screen.Lines.First(l => l.Text == "Unit price").Number + 1].Text);
            Assert.Contains("Subtotal", checkout);
            Assert.Contains("£95.00", checkout);
            Assert.Contains("£10.50", checkout);
            // The £95.00 subtotal plus £10.50 gives the £105.50 total, which the order stores as
            // 10550 minor units.
            Assert.Contains("£105.50", checkout);

            phone.Do("tap Buy");
            Assert.Contains("Credit card (Stripe)", phone.Screen.Dialog);
            Assert.DoesNotContain("Cash", phone.Screen.Dialog);
            // Taking the last order assumes that tapping Buy created it.
            var order = _server.Data.All("orders").Last();
            Assert.Equal(10550, (long)order["total"]["amount"]);

            phone.Do("answer PayPal");
            // The PayPal web page's address carries the order id.
            Assert.Contains($"/pay/paypal/{order["id"]})", phone.Screen.ToString());
            phone.Do("back");
            // Leaving the PayPal page unpaid keeps the order pending.
            Assert.Equal("pending", (string)order["status"]);

            // PayPal declines and sends the web view to the failure address: the member is told and is back at the checkout.
            phone.Do("tap Buy");
            phone.Do("answer PayPal");
            // The web view is found, and its navigation event is raised, through Headless.Invoke
            // rather than directly.
            var web = Headless.Invoke(() => phone.Screen.CurrentPage.Descendants().OfType<WebView>().Single());
            // Raising the web view's navigation to FailureUrl is what the payment page treats as a
            // declined payment.
            Headless.Invoke(() => ((IWebViewController)web).SendNavigating(new WebNavigatingEventArgs(WebNavigationEvent.NewPage, web.Source, WebViewPaymentPage.FailureUrl)));
            // The screen command is issued before Dialog is read.
            phone.Do("screen");
            Assert.Contains("Payment failed", phone.Screen.Dialog);
            phone.Do("answer OK");
            Assert.Equal("Checkout", phone.Screen.Title);
        }
    }
}
