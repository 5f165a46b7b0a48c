using System.Linq;
using System.Text.Json.Nodes;
using Stubs.Server;
using Xunit;

namespace Program.Tests.Jobs
{
    /// <summary>
    /// J46, J47, J48, J51 and J52 (shared/notes/jobs.md): the member's settings, from the app's start through the menu.
    /// </summary>
    [Collection("App")]
    public class SettingsJobsTests
    {
        /// <summary>
        /// One server for the whole collection, so data a test changes is still there for the next
        /// test.
        /// </summary>
        readonly ClubServerFixture _server;

        public SettingsJobsTests(ClubServerFixture server)
        {
            _server = server;
        }

        /// <summary>
        /// The tests read the server's answers from this record and also write to it to restore a
        /// user's fields.
        /// </summary>
        JsonObject User(long id) => _server.Data.Find("users", id);

        /// <summary>Signs in and opens this entry of the menu's Settings.</summary>
        Phone OpenSettings(string email, string password, string account, string entry)
        {
            // Starts as a new install, with an empty app-data folder and emptied tables, so no
            // earlier test's member or cache carries over.
            var phone = Phone.Start(_server);
            phone.SignIn(email, password);
            // For a member linked to another client, signing in can end on the account page, and
            // this tap chooses whose settings are opened.
            if (account != null)
                phone.Do("tap " + account);
            phone.Do("menu");
            phone.Do("tap Settings");
            phone.Do("tap " + entry);
            return phone;
        }

        /// <summary>Sam and Kim as data.json has them: no permissions, no notification settings, Shoreditch.</summary>
        void ResetSamAndKim()
        {
            User(201).Remove("hashed_permissions");
            User(202).Remove("hashed_permissions");
            User(201)["default_location_id"] = 5;
            var sets = _server.Data.Root["notification_settings_sets"].AsArray();
            // The matches are copied with ToList first, so the array is not changed while Where is
            // still walking it.
            foreach (var set in sets.Where(x => (long)x["user_id"] is 201 or 202).ToList())
                sets.Remove(set);
        }

        [Fact]
        public void J46_a_member_edits_the_profile_and_a_new_language_resets_the_app()
        {
            // The finally block restores Anna's locale and town, so later tests still see her in
            // English and with no town.
            try
            {
                var phone = OpenSettings("anna@club.example", "anna123", null, "PROFILE");
                Assert.Equal("Profile", phone.Screen.Title);

                // An empty name is rejected with a dialog before anything is saved.
                phone.Type("Your name", "");
                phone.Do("tap Save");
                Assert.Contains("Please enter your name.", phone.Screen.Dialog);
                phone.Do("answer OK");

                phone.Type("Your name", "Anna Berg");
                phone.Type("Your town", "London");
                phone.Do("tap Language");
                phone.Do("tap Deutsche");
                phone.Do("tap Done");
                // Only requests sent after this Save count, which shows that the new language
                // caused the account switch.
                var before = _server.Data.Requests.Count;
                phone.Do("tap Save");
                Assert.Contains("Your profile has been saved.", phone.Screen.Dialog);
                phone.Do("answer OK");
                // After the language reset the app is back on the home page.
                Assert.Equal("HEY ANNA", phone.Screen.Title);
                Assert.Equal("London", (string)User(101)["town"]);
                Assert.Equal("de", (string)User(101)["locale"]);
                Assert.Contains(_server.Data.Requests.Skip(before).ToList(), r => r.Path.EndsWith("/sessions/switch_account.json"));
            }
            finally
            {
                User(101)["locale"] = "en";
                User(101).Remove("town");
            }
        }

        [Fact]
        public void J47_a_member_changes_the_password_after_a_wrong_current_one_is_refused()
        {
            try
            {
                var phone = OpenSettings("anna@club.example", "anna123", null, "CHANGE PASSWORD");
                // Entries are addressed by their line number on the change-password screen.
                phone.Do("type #5 wrong");
                phone.Do("type #8 anna-2026");
                phone.Do("type #11 anna-2026");
                phone.Do("tap Save");
                Assert.Contains("Your current password is not correct.", phone.Screen.Dialog);
                phone.Do("answer OK");

                phone.Do("type #5 anna123");
                phone.Do("tap Save");
                Assert.Contains("Your password has been changed.", phone.Screen.Dialog);

                // A new install has to sign in again, which proves the server now accepts the new
                // password.
                phone = Phone.Start(_server);
                phone.SignIn("anna@club.example", "anna-2026");
                Assert.Equal("HEY ANNA", phone.Screen.Title);
            }
            finally
            {
                // Puts the identity's password back for the other tests that sign in as Anna.
                _server.Data.Find("identities", 1)["password"] = "anna123";
            }
        }

        [Fact]
        public void J48_a_member_saves_the_billing_address_as_shipping_and_a_declined_card_shows_the_error()
        {
            try
            {
                var phone = OpenSettings("anna@club.example", "anna123", null, "BILLING");
                phone.Do("tap Billing address");
                phone.Type("Street and number", "1 High Street");
                phone.Do("tap Country");
                phone.Do("tap Ireland");
                phone.Do("tap Done");
                phone.Do("tap Save");
                Assert.Contains("Your address has been saved.", phone.Screen.Dialog);
                phone.Do("answer OK");
                phone.Do("back");
                phone.Do("tap Shipping address");
                // Turns on the switch on the shipping page, found by its "Switch:" line.
                phone.Do($"pick #{phone.Screen.Lines.First(l => l.Text.Contains("Switch:")).Number} on");
                phone.Do("tap Save");
                phone.Do("answer OK");
                Assert.Equal(true, (bool?)User(101)["is_billing_as_shipping"]);
                Assert.Equal("1 High Street", (string)User(101)["delivery_address"]["address1"]);
                Assert.Equal(602, (long?)User(101)["delivery_address"]["country_id"]);

                phone.Do("back");
                // The billing page now shows the street twice, as billing and as shipping address.
                Assert.Equal(2, phone.Screen.Lines.Count(l => l.Text.Contains("1 High Street")));
                // Fills the card entries by their screen line numbers.
                foreach (var (line, text) in new[] { (5, "4242"), (6, "4242"), (7, "4242"), (8, "4242"), (10, "12"), (11, "30"), (12, "123") })
                    phone.Do($"type #{line} {text}");
                phone.Do("tap Save");
                Assert.Contains("Your card could not be updated.", phone.Screen.Dialog);
                phone.Do("answer OK");
                Assert.Null(User(101)["credit_card"]);

                StripeStandIn.AcceptCards = true;
                phone.Do("tap Save");
                Assert.Contains("Your card has been updated.", phone.Screen.Dialog);
                phone.Do("answer OK");
                Assert.NotNull(User(101)["credit_card"]);

                phone.Do("type #11");
                phone.Do("tap Save");
                Assert.Contains("Your card could not be updated.", phone.Screen.Dialog);
            }
            finally
            {
                // Restores declining, which the first Save above relies on.
                StripeStandIn.AcceptCards = false;
                foreach (var key in new[] { "address1", "country_id", "delivery_address", "is_billing_as_shipping", "credit_card" })
                    User(101).Remove(key);
            }
        }

        [Fact]
        public void J51_a_member_saves_notifications_email_redirection_and_default_location()
        {
            // Called at the start as well as the end, so the test begins from the data.json state
            // whatever ran before it.
            ResetSamAndKim();
            var phone = OpenSettings("sam@club.example", "sam123", "Sam Rivers", "PREFERENCES");
            Assert.Contains("Kim Rivers's emails", phone.Screen.ToString());

            phone.Do("pick #4 off");
            phone.Do("pick #8 on");
            // The wait lets the switches' saves reach the server before its data is read.
            phone.Do("wait 2.5");
            var set = _server.Data.All("notification_settings_sets").Single(x => (long)x["user_id"] == 201);
            Assert.Equal(false, (bool?)set["notification_settings"].AsArray().Single(x => (string)x["key"] == "global_notifications_enabled")["to_client"]);
            // Sam's redirection list holds Kim's id, matching the "Kim Rivers's emails" switch
            // turned on above.
            Assert.Equal(new long[] { 202 }, User(201)["hashed_permissions"]["email_redirection_for"].AsArray().Select(x => (long)x));

            phone.Do("tap Default location");
            phone.Do("tap Soho");
            phone.Do("tap Done");
            Assert.Contains("Soho (SOH)", phone.Screen.ToString());
            Assert.Equal(1, (long?)User(201)["default_location_id"]);

            // Opens the same page for Kim's account, which shows the redirection from her side.
            phone = OpenSettings("sam@club.example", "sam123", "Kim Rivers", "PREFERENCES");
            Assert.Contains("Redirected to Sam Rivers", phone.Screen.ToString());
            ResetSamAndKim();
        }

        [Fact]
        public void The_last_notification_switch_on_cannot_be_turned_off()
        {
            ResetSamAndKim();
            var phone = OpenSettings("sam@club.example", "sam123", "Sam Rivers", "PREFERENCES");
            // The set is looked up once and read again at the end, after the refused change.
            var set = _server.Data.All("notification_settings_sets").Single(x => (long)x["user_id"] == 201);
            // Turning this switch off leaves the push switch as the only one still on.
            phone.Do("pick #4 off");
            phone.Do("wait 2.5");

            // Requests from here on must not include a notification-settings update, because the
            // refused switch sends nothing.
            var before = _server.Data.Requests.Count;
            phone.Do("pick #6 off");
            Assert.Contains("At least one way of notifying you must stay on.", phone.Screen.Dialog);
            phone.Do("answer OK");
            phone.Do("wait 2.5");
            // After the dialog the switch shows as on again.
            Assert.Equal("Switch: on", phone.Screen[6].Text.Trim());
            Assert.DoesNotContain(_server.Data.Requests.Skip(before).ToList(), r => r.Path.Contains("notification_settings_sets"));
            Assert.Equal(true, (bool?)set["notification_settings"].AsArray().Single(x => (string)x["key"] == "global_notifications_by_pushes_enabled")["to_client"]);
            ResetSamAndKim();
        }

        [Fact]
        public void J52_a_member_lets_a_linked_client_book_for_them_and_the_other_way()
        {
            ResetSamAndKim();
            var phone = OpenSettings("sam@club.example", "sam123", "Sam Rivers", "PERMISSIONS");
            Assert.Contains("Who can Kim Rivers book for?", phone.Screen.ToString());

            // Sets the booking permission in both directions between Sam and Kim.
            phone.Do("pick #5 on");
            phone.Do("pick #8 on");
            phone.Do("wait 2.5");
            Assert.Equal(new long[] { 202 }, User(201)["hashed_permissions"]["book_for"].AsArray().Select(x => (long)x));
            Assert.Equal(new long[] { 201 }, User(202)["hashed_permissions"]["book_for"].AsArray().Select(x => (long)x));

            // Going back and reopening the page shows the saved state, so the switch is still on.
            phone.Do("back");
            phone.Do("tap PERMISSIONS");
            Assert.Equal("Switch: on", phone.Screen[8].Text.Trim());

            // The session has expired: the refused update is told, not shown as saved.
            lock (_server.Data.Sync)
                foreach (var token in _server.Data.Sessions.Where(x => x.Value.UserId is 201 or 202).Select(x => x.Key).ToList())
                    _server.Data.Sessions.Remove(token);
            // With every session of Sam and Kim removed, the server refuses this update, and the
            // app shows an error instead of saving.
            phone.Do("pick #8 off");
            phone.Do("wait 2.5");
            Assert.Contains("Something went wrong", phone.Screen.ToString());
            ResetSamAndKim();
        }
    }
}
