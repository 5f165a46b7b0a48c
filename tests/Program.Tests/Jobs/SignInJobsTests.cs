/*
 * Checks sign-in, account choice, automatic re-sign-in, password reset, update offers and logging
 * out by driving the app from its start against the shared club server. Most tests begin with a
 * new install. The tests of a remembered session start a second phone that keeps the first one's
 * data. Tests that change the shared club data restore it in finally.
 */
using System.Linq;
using Xamarin.Essentials;
using Xunit;

namespace Program.Tests.Jobs
{
    /// <summary>
    /// J1–J4, J9 and J10 (shared/notes/jobs.md), driven as a member drives them, from the app's start.
    /// </summary>
    [Collection("App")]
    public class SignInJobsTests
    {
        readonly ClubServerFixture _server;

        public SignInJobsTests(ClubServerFixture server)
        {
            _server = server;
        }

        [Fact]
        public void J2_a_member_signs_in_with_email_and_password_and_sees_the_home_page()
        {
            var phone = Phone.Start(_server);
            Assert.Equal("GettingStartedPage", phone.Screen.Title);

            // The wrong password leaves a dialog, and answering it keeps the form so only the
            // password is retyped.
            phone.SignIn("anna@club.example", "wrong");
            Assert.Contains("Sign in failed", phone.Screen.Dialog);
            phone.Do("answer OK");

            phone.Type("Password", "anna123");
            phone.Do("tap Sign in");
            Assert.Equal("HEY ANNA", phone.Screen.Title);
        }

        [Fact]
        public void J3_a_member_with_two_accounts_chooses_one()
        {
            var phone = Phone.Start(_server);
            phone.SignIn("sam@club.example", "sam123");
            // An email with two accounts lands on the account chooser instead of the home page.
            Assert.Equal("MultipleUserLoginPage", phone.Screen.Title);

            phone.Do("tap Kim Rivers");
            Assert.Equal("HEY KIM", phone.Screen.Title);
            // ToList copies the request log before searching it, since the running server may add
            // to it meanwhile.
            Assert.Contains(_server.Data.Requests.ToList(), r => r.Path.EndsWith("/sessions/switch_account.json") && r.Status == 200);
        }

        [Fact]
        public void J1_the_next_start_signs_in_again_by_itself()
        {
            Phone.Start(_server).SignIn("anna@club.example", "anna123");

            // newInstall false keeps the first phone's stored data, which is what lets it sign in
            // again by itself.
            var phone = Phone.Start(_server, newInstall: false);
            Assert.Equal("HEY ANNA", phone.Screen.Title);
        }

        [Fact]
        public void J1_a_club_without_a_time_zone_still_signs_in_again_by_itself()
        {
            var club = _server.Data.Find("clubs", 1);
            var zone = (string)club["time_zone"];
            // Restored in finally so the shared club keeps its time zone for later tests.
            club["time_zone"] = null;
            try
            {
                Phone.Start(_server).SignIn("anna@club.example", "anna123");

                var phone = Phone.Start(_server, newInstall: false);
                Assert.Equal("HEY ANNA", phone.Screen.Title);
            }
            finally
            {
                club["time_zone"] = zone;
            }
        }

        [Fact]
        public void J4_a_forgotten_password_is_reset_for_a_known_email_only()
        {
            var phone = Phone.Start(_server);
            phone.Do("tap Get started");

            phone.Do("tap Forgot password");
            // With the email field empty, the app asks for an email before any reset.
            Assert.Contains("Email needed", phone.Screen.Dialog);
            phone.Do("answer OK");

            phone.Type("Email", "anna@club.example");
            phone.Do("tap Forgot password");
            Assert.Contains("Check your email", phone.Screen.Dialog);
            phone.Do("answer OK");

            phone.Type("Email", "nobody@club.example");
            phone.Do("tap Forgot password");
            Assert.Contains("Password reset failed", phone.Screen.Dialog);
        }

        [Fact]
        public void J9_a_newer_version_on_the_server_offers_the_update()
        {
            var android = _server.Data.Root["versions"].AsArray().First(v => (string)v["platform"] == "android");
            // A server version above the app's own makes the update offer appear.
            android["version"] = "9.0.0";
            try
            {
                var phone = Phone.Start(_server);
                phone.Do("tap Get started");
                Assert.Contains("Update available", phone.Screen.ToString());

                phone.Do("tap Update");
                // The Update button must open the Android version's URL from the server data.
                Assert.Contains((string)android["url"], Launcher.Opened);
            }
            finally
            {
                android["version"] = "1.0.0";
            }
        }

        [Fact]
        public void J10_logging_out_forgets_the_session()
        {
            var phone = Phone.Start(_server);
            phone.SignIn("anna@club.example", "anna123");

            phone.Do("menu");
            phone.Do("tap Log out");
            Assert.Equal("GettingStartedPage", phone.Screen.Title);
            // Logging out must send a DELETE to the sessions endpoint.
            Assert.Contains(_server.Data.Requests.ToList(), r => r.Method == "DELETE" && r.Path.EndsWith("/sessions.json"));

            // A restart that keeps the app's data still lands on the getting-started page, so the
            // stored session is gone too.
            Assert.Equal("GettingStartedPage", Phone.Start(_server, newInstall: false).Screen.Title);
        }
    }
}
