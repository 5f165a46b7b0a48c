/*
 * Walks the member app from its start to web pages, social links, the club directory, transactions
 * and the wallet. Outside links are checked in the list of URLs the Launcher opened, and in-app
 * pages are checked in the screen text. Each web view must also carry the right cookies:
 * AssertCookiesOf ties its token cookie to a server session of the expected user. The wallet test
 * changes a stored user record and puts the value back in a finally block.
 */
using System.Linq;
using App.Platform.Forms.Pages.Documents;
using Member.Base.Pages.Schedule;
using Xamarin.Essentials;
using Xunit;

namespace Program.Tests.Jobs
{
    /// <summary>
    /// J42–J44, J49 and J50 (shared/notes/jobs.md): the web pages, social feeds, club directory, wallet and transactions,
    /// from the app's start.
    /// </summary>
    [Collection("App")]
    public class WebJobsTests
    {
        /// <summary>
        /// This is the fixture shared through the "App" collection, so any data a test changes here
        /// must be restored.
        /// </summary>
        readonly ClubServerFixture _server;

        public WebJobsTests(ClubServerFixture server)
        {
            _server = server;
        }

        [Fact]
        public void J42_the_shop_opens_the_browser_the_blog_and_membership_info_open_with_the_members_cookies()
        {
            var phone = Phone.Start(_server);
            phone.SignIn("anna@club.example", "anna123");

            phone.Do("menu");
            phone.Do("tap SHOP");
            // The shop leaves the app: its URL shows up in the Launcher's list of opened URLs, not
            // as a web view on screen.
            Assert.Contains("https://studio-shop.example", Launcher.Opened);

            phone.Do("tap BLOG");
            Assert.Equal("BLOG", phone.Screen.Title);
            // The screen text shows an embedded web view as a "(web page: ...)" line carrying its
            // address.
            Assert.Contains("(web page: https://studio.example/blog)", phone.Screen.ToString());
            AssertCookiesOf(phone, 101, "studio.example");

            phone.Do("menu");
            phone.Do("tap Settings");
            phone.Do("tap Membership info");
            Assert.Contains("(web page: https://members.example/billing-app/)", phone.Screen.ToString());
            AssertCookiesOf(phone, 101, "members.example");
        }

        /// <summary>
        /// After a log out and a second sign-in, the web view must carry the cookies of the member
        /// chosen then (user 202), not those of the earlier one.
        /// </summary>
        [Fact]
        public void J42_the_blog_carries_the_cookies_of_the_member_signed_in_now()
        {
            var phone = Phone.Start(_server);
            phone.SignIn("anna@club.example", "anna123");
            phone.Do("menu");
            phone.Do("tap BLOG");
            phone.Do("menu");
            phone.Do("tap Log out");

            phone.SignIn("sam@club.example", "sam123");
            // Tapping this name chooses which member profile the second sign-in continues as.
            phone.Do("tap Kim Rivers");
            phone.Do("menu");
            phone.Do("tap BLOG");
            AssertCookiesOf(phone, 202, "studio.example");
        }

        [Fact]
        public void J43_the_menus_icons_open_the_clubs_social_pages()
        {
            var phone = Phone.Start(_server);
            phone.SignIn("anna@club.example", "anna123");

            // Select is lazy, so ToList runs the icons one after another; each reopens the menu,
            // taps the icon and keeps the first web-page line shown.
            var shown = new[] { "FacebookImage", "InstagramImage", "TwitterImage" }.Select(icon =>
            {
                phone.Do("menu");
                phone.Do("tap " + icon);
                return phone.Screen.Lines.First(l => l.Text.StartsWith("(web page")).Text;
            }).ToList();

            // The third icon loads its page as HTML that contains a link, rather than loading an
            // address directly.
            Assert.Equal(new[]
            {
                "(web page: https://facebook.com/pulsestudio.example)",
                "(web page: https://instagram.com/pulsestudio.example)",
                "(web page: html, link https://twitter.com/pulsestudio_example)"
            }, shown);
        }

        [Fact]
        public void J44_the_directory_leads_from_a_region_to_a_clubs_hours_phone_and_timetable()
        {
            var phone = Phone.Start(_server);
            phone.SignIn("anna@club.example", "anna123");

            phone.Do("link memberframe://app/#/home/directories/regions");
            Assert.Equal("Regions", phone.Screen.Title);
            phone.Do("tap London");
            // Choosing a region lists only the clubs in that region.
            Assert.DoesNotContain("Manchester", phone.Screen.ToString());
            phone.Do("tap Pulse Soho");
            Assert.Contains("Mon-Fri 06:30-21:30 / Sat-Sun 08:00-18:00", phone.Screen.ToString());

            phone.Do("tap (020) 7946 0101");
            // The tapped phone number goes to the Launcher as a tel link with its spaces and
            // brackets removed.
            Assert.Contains(Launcher.Opened, t => t.StartsWith("tel://02079460101"));

            phone.Do("tap View timetable");
            Assert.IsAssignableFrom<ClubSchedulePage>(phone.Screen.CurrentPage);
            // The timetable moves to the next week, and then Monday is tapped.
            phone.Do("tap (WeekSelectorButtonNext)");
            phone.Do("tap Mo /");
            Assert.Contains("RHYTHM RIDE", phone.Screen.ToString());
            // The timetable shows only this club's classes and leaves out the other clubs.
            Assert.DoesNotContain("Shoreditch", phone.Screen.ToString());
            Assert.DoesNotContain("Clapham", phone.Screen.ToString());
        }

        [Fact]
        public void J50_transactions_list_the_last_years_payments_and_open_a_receipt()
        {
            var phone = Phone.Start(_server);
            phone.SignIn("anna@club.example", "anna123");
            phone.Do("menu");
            phone.Do("tap Settings");

            phone.Do("tap Transactions");
            var shown = phone.Screen.ToString();
            Assert.Contains("#9001", shown);
            Assert.Contains("£120.00", shown);
            // Older transactions are left out of the list.
            Assert.DoesNotContain("#9004", shown);
            Assert.DoesNotContain("#9005", shown);

            // The row is found by its "#9001" ending, and its line number is used in the tap.
            phone.Do($"tap #{phone.Screen.Lines.First(l => l.Text.EndsWith("#9001")).Number}");
            Assert.IsAssignableFrom<PreviewPage>(phone.Screen.CurrentPage);
            Assert.Contains("receipts/9001.pdf", phone.Screen.ToString());
        }

        [Fact]
        public void J49_the_wallet_shows_balance_and_expiry_keeps_the_default_switch_in_the_profile_and_tops_up()
        {
            // Find returns the stored record itself, so the change the app makes shows up on this
            // object, and writing to it restores the data.
            var sam = _server.Data.Find("users", 201);
            try
            {
                var phone = Phone.Start(_server);
                phone.SignIn("sam@club.example", "sam123");
                phone.Do("tap Sam Rivers");
                phone.Do("menu");
                phone.Do("tap Settings");

                phone.Do("tap MY PULSE CARD");
                var shown = phone.Screen.ToString();
                Assert.Contains("£200.00", shown);
                Assert.Contains("30 June 2027", shown);
                // The default-wallet switch is found by its rendered text, and its line number is
                // what the pick command uses.
                var toggle = phone.Screen.Lines.First(l => l.Text == "Switch: on");

                phone.Do($"pick #{toggle.Number} off");
                // Turning the switch off writes false to the user's stored record.
                Assert.False((bool)sam["wallet_enabled"]);

                phone.Do("tap TOP UP NOW");
                Assert.Contains("popup TopUpPopup", phone.Screen.ToString());
            }
            finally
            {
                // Later tests expect the wallet switch to be on again.
                sam["wallet_enabled"] = true;
            }
        }

        /// <summary>The web view's cookies: the token cookie under the app's name, of a session of this user, and the user.</summary>
        void AssertCookiesOf(Phone phone, long userId, string domain)
        {
            var cookies = phone.Screen.Lines.Where(l => l.Text.StartsWith("cookie ")).Select(l => l.Text).ToList();
            // Single requires exactly one token cookie. Splitting "cookie brasalia_app_token=T
            // ..." on '=' and ' ' gives ["cookie", "brasalia_app_token", "T", ...], so element 2
            // is the token.
            var token = cookies.Single(c => c.StartsWith("cookie brasalia_app_token=")).Split('=', ' ')[2];
            // The token must be a key of a server session, and that session must belong to the
            // expected user.
            Assert.Equal(userId, _server.Data.Sessions[token].UserId);
            // The user cookie must hold JSON that starts with the expected id, and it must be set
            // for the given domain's root path.
            Assert.Contains(cookies, c => c.StartsWith($"cookie brasalia_user={{\"id\":{userId},") && c.EndsWith($"({domain}/)"));
        }
    }
}
