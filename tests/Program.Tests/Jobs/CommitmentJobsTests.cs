/*
 * Walks members through the confirmations asked for after sign-in: the terms pages, a temporary
 * password, the home club, the questionnaire and the welcome slides. Each test checks the page
 * titles shown and each confirmation's confirmed flag in the server data. Pending first marks the
 * confirmations a test uses as unconfirmed, and Confirmation reads a record by id.
 */
using System.Linq;
using System.Text.Json.Nodes;
using Xunit;

namespace Program.Tests.Jobs
{
    /// <summary>
    /// J5–J8 (shared/notes/jobs.md): the confirmations a member is asked for after sign-in, from the app's start.
    /// </summary>
    [Collection("App")]
    public class CommitmentJobsTests
    {
        /// <summary>
        /// The shared server fixture. A confirmation confirmed here stays confirmed for later tests
        /// unless Pending resets it.
        /// </summary>
        readonly ClubServerFixture _server;

        public CommitmentJobsTests(ClubServerFixture server)
        {
            _server = server;
        }

        /// <summary>Makes these confirmations pending again (an earlier test may have confirmed them).</summary>
        void Pending(params long[] ids)
        {
            foreach (var id in ids)
                Confirmation(id)["confirmed"] = false;
        }

        /// <summary>
        /// Returns the live server record, so a write goes straight into the server's data and a
        /// read sees what the app confirmed.
        /// </summary>
        JsonObject Confirmation(long id) => _server.Data.Find("confirmations", id);

        [Fact]
        public void J5_terms_and_details_are_accepted_in_the_fixed_order_and_a_decline_logs_out()
        {
            // Paula's confirmations come from the server in another order, with guidelines (no page) among them.
            Pending(601, 602, 603, 604, 605);
            var phone = Phone.Start(_server);
            phone.SignIn("paula@club.example", "paula123");
            Assert.Equal("CommitmentPage", phone.Screen.Title);
            Assert.Contains("terms of membership", phone.Screen.ToString());

            // Back does not leave a confirmation page. The member has to accept or decline.
            phone.Do("back");
            Assert.Equal("CommitmentPage", phone.Screen.Title);
            phone.Do("tap Accept");
            Assert.Equal("WebViewCommitmentPage", phone.Screen.Title);
            // Declining on the second page signs the member out. The page accepted before it, 604,
            // stays confirmed, while 605 stays pending.
            phone.Do("tap Decline");
            Assert.Equal("GettingStartedPage", phone.Screen.Title);
            Assert.Equal(true, (bool?)Confirmation(604)["confirmed"]);
            Assert.Equal(false, (bool?)Confirmation(605)["confirmed"]);

            // Signing in again skips the terms already accepted and starts at the web-view pages.
            phone.SignIn("paula@club.example", "paula123");
            Assert.Equal("WebViewCommitmentPage", phone.Screen.Title);
            phone.Do("tap Accept");
            Assert.Equal("WebViewCommitmentPage", phone.Screen.Title);
            phone.Do("tap Accept");
            Assert.Equal("MemberPinCommitmentPage", phone.Screen.Title);
            Assert.Contains("6011", phone.Screen.ToString());
            phone.Do("tap Next");
            Assert.Equal("HEY PAULA", phone.Screen.Title);
            Assert.All(new long[] { 601, 602, 605 }, id => Assert.Equal(true, (bool?)Confirmation(id)["confirmed"]));
            // Confirmation 603 is still pending after the walk through the pages. Only the four
            // confirmations whose pages were shown are marked confirmed.
            Assert.Equal(false, (bool?)Confirmation(603)["confirmed"]);
        }

        [Fact]
        public void J6_a_temporary_password_is_replaced_after_a_wrong_current_password_is_refused()
        {
            Pending(606);
            // Sets the identity's password to the temporary one, so signing in with it opens the
            // change page.
            _server.Data.Find("identities", 602)["password"] = "temp-4821";
            var phone = Phone.Start(_server);
            phone.SignIn("tom@club.example", "temp-4821");
            Assert.Equal("ChangeTemporaryPasswordCommitmentPage", phone.Screen.Title);

            // The numbers are the screen lines of the three fields: current password, new password
            // and repeat.
            phone.Do("type #3 wrong");
            phone.Do("type #6 tom-2026");
            phone.Do("type #9 tom-2026");
            phone.Do("tap Change");
            Assert.Contains("Your current password is not correct.", phone.Screen.Dialog);
            phone.Do("answer OK");

            // Only the current password is typed again. The new password and its repeat kept their
            // values after the refusal.
            phone.Do("type #3 temp-4821");
            phone.Do("tap Change");
            Assert.Equal("HEY TOM", phone.Screen.Title);

            // A fresh start proves the change reached the server: the old password now fails and
            // the new one signs in.
            phone = Phone.Start(_server);
            phone.SignIn("tom@club.example", "temp-4821");
            Assert.Contains("Sign in failed", phone.Screen.Dialog);
            phone.Do("answer OK");
            phone.Type("Password", "tom-2026");
            phone.Do("tap Sign in");
            Assert.Equal("HEY TOM", phone.Screen.Title);
        }

        [Fact]
        public void J7_a_returning_member_chooses_a_home_club()
        {
            Pending(607);
            // Clearing the member's home location makes the home club choice due at sign-in.
            _server.Data.Find("users", 603)["home_location_id"] = null;
            var phone = Phone.Start(_server);
            phone.SignIn("rita@club.example", "rita123");
            Assert.Equal("SelectHomeClubCommitmentPage", phone.Screen.Title);
            Assert.DoesNotContain("Camden", phone.Screen.ToString());

            phone.Do("tap Shoreditch");
            Assert.Equal("HEY RITA", phone.Screen.Title);
            // The chosen club, Shoreditch, is stored as home_location_id 5 on the user record.
            Assert.Equal(5, (long?)_server.Data.Find("users", 603)["home_location_id"]);
            Assert.Equal(true, (bool?)Confirmation(607)["confirmed"]);
        }

        [Fact]
        public void J8_a_new_member_answers_the_questionnaire_then_pages_through_the_welcome_slides()
        {
            Pending(608, 609);
            var phone = Phone.Start(_server);
            phone.SignIn("quinn@club.example", "quinn123");
            Assert.Equal("QuestionnaireCommitmentPage", phone.Screen.Title);

            phone.Do("tap CONTINUE");
            Assert.Contains("Question 1 of 2", phone.Screen.ToString());
            // Both choices are selected on the first question before NEXT.
            phone.Do("tap Strength");
            phone.Do("tap Mobility");
            phone.Do("tap NEXT");
            phone.Do("tap 7");
            phone.Do("tap FINISH");
            phone.Do("tap CLOSE");
            // Takes the member's newest benchmark, because earlier runs may have left others for
            // the same user.
            var benchmark = _server.Data.All("benchmarks").Last(x => (long?)x["user_id"] == 604);
            // The choices are stored in the order they were tapped.
            Assert.Equal("Strength,Mobility", string.Join(",", benchmark["benchmark_values"][0]["options"]["choices"].AsArray().Select(x => (string)x)));
            Assert.Equal(true, (bool?)Confirmation(609)["confirmed"]);

            Assert.Equal("ImageSlidesCommitmentPage", phone.Screen.Title);
            // OK appears only on the last slide. Two moves to the next slide reach it.
            Assert.DoesNotContain("<OK>", phone.Screen.ToString());
            phone.Do("pick #1 next");
            phone.Do("pick #1 next");
            phone.Do("tap OK");
            Assert.Equal("HEY QUINN", phone.Screen.Title);
            Assert.Equal(true, (bool?)Confirmation(608)["confirmed"]);
        }
    }
}
