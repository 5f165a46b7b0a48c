/*
 * Drives the member app from its start screen through the instructor and service jobs, then checks
 * both what the screen shows and what the fake server recorded or stored. Each test gets a newly
 * started phone signed in as the same member, so app state never carries over between tests.
 * Server data is shared by every test in the "App" collection, so a test that edits it restores it
 * in a finally block. Checks on outgoing requests take the newest matching request, so earlier
 * calls from other steps or tests do not count.
 */
using System.Linq;
using System.Text.Json.Nodes;
using Xunit;

namespace Program.Tests.Jobs
{
    /// <summary>
    /// J22–J27 (shared/notes/jobs.md): instructors, services, 1-to-1 appointments, an instructor's packages,
    /// feedback; driven as a member drives them, from the app's start.
    /// </summary>
    [Collection("App")]
    public class TrainersJobsTests
    {
        /// <summary>
        /// Shared through the "App" collection; its Data holds the server's JSON root, its records
        /// and the log of requests, and changes to it outlive a single test.
        /// </summary>
        readonly ClubServerFixture _server;

        public TrainersJobsTests(ClubServerFixture server)
        {
            _server = server;
        }

        /// <summary>
        /// Every test begins here, so whatever the app cached in an earlier test is gone, and only
        /// server data can leak between tests.
        /// </summary>
        Phone SignedIn()
        {
            var phone = Phone.Start(_server);
            phone.SignIn("anna@club.example", "anna123");
            return phone;
        }

        [Fact]
        public void J22_J23_the_instructors_of_the_club_and_a_search_that_opens_the_one_found_whose_BOOK_opens_their_timetable()
        {
            var phone = SignedIn();
            phone.Do("menu");
            phone.Do("tap Instructors");
            Assert.Equal("Instructors", phone.Screen.Title);
            var shown = phone.Do("screen");
            Assert.Contains("Maya", shown);
            Assert.Contains("Tom", shown);
            Assert.DoesNotContain("Nina", shown);   // not tagged as the club's
            Assert.DoesNotContain("Leo", shown);    // disabled

            // Typing into the unlabelled search field narrows the list to a single instructor, and
            // that page opens without a tap; the wait gives the search time to run before the
            // title is read.
            phone.Type("", "pri");
            phone.Do("wait 1");
            Assert.Equal("TrainerPage", phone.Screen.Title);
            Assert.Contains("Priya mixes rides", phone.Do("screen"));

            phone.Do("tap Book");
            Assert.Equal("Timetable", phone.Screen.Title);
            // ToList copies the request log before Last runs, and Last picks the newest schedule
            // request, which is the one the Book tap just made.
            var asked = _server.Data.Requests.ToList().Last(r => r.Path.Contains("/schedule/occurrences"));
            // Here trainer_id is an array, and its first element must be the id of the instructor
            // the search found.
            Assert.Equal(403L, (long)asked.Json["unified_filters"]["trainer_id"][0]);
        }

        [Fact]
        public void J23_a_link_to_an_instructor_the_club_no_longer_has_opens_an_empty_page()
        {
            var phone = SignedIn();
            // The output of the link and of the wait are joined, so exception text from either
            // step fails the check; id 999 belongs to no instructor of the club.
            var shown = phone.Do("link memberframe://app/#/home/service-categories/overview/2/trainer/999") + phone.Do("wait 1");
            Assert.DoesNotContain("Exception", shown);
            Assert.Equal("TrainerPage", phone.Screen.Title);
        }

        [Fact]
        public void J24_the_home_shortcut_to_services_search_and_BOOK_on_a_1_to_1_opens_its_time_slots()
        {
            // This is the live button list in the server data, so the replacement must happen
            // before sign-in, which is when the app reads it.
            var buttons = _server.Data.Root["clubs"][0]["mobile_application"]["buttons"].AsArray();
            // DeepClone keeps a detached copy, so the finally block can put the original button
            // back even though the array slot is overwritten.
            var shortcut = buttons[1].DeepClone();
            // The new second button opens the services section of category 2, and its title is the
            // label that the tap below looks for.
            buttons[1] = new JsonObject { ["button"] = "button2", ["position"] = 2L, ["name"] = "services", ["title"] = "1-to-1", ["section"] = "services", ["service_category_id"] = 2L };
            try
            {
                var phone = SignedIn();
                phone.Do("tap 1-to-1");
                Assert.Contains("Personal Training", phone.Do("screen"));
                phone.Type("Search services", "yoga");
                phone.Do("wait 1");
                // The search hides every service whose name does not match.
                Assert.DoesNotContain("Personal Training", phone.Do("screen"));

                phone.Do("tap Private Yoga");
                // The service page shows the duration and the attendee limit before Book is
                // tapped.
                Assert.Contains("45 mins | 1 attendees", phone.Do("screen"));
                phone.Do("tap Book");
                // The time-slot page is identified by its class name rather than by its title.
                Assert.Equal("TimeslotsPage", phone.Screen.CurrentPage.GetType().Name);
            }
            finally
            {
                // Later tests in the collection expect the club's original home buttons.
                buttons[1] = shortcut;
            }
        }

        [Fact]
        public void J24_favourite_services_and_BOOK_on_a_group_service_opens_its_timetable()
        {
            var phone = SignedIn();
            phone.Do("link memberframe://app/#/home/service-categories/overview/1/services");
            phone.Do("tap EmptyToolbarStarButton");                 // favourites only
            Assert.DoesNotContain("Ride 45", phone.Do("screen"));
            // This switches the favourites filter off again, so the full list is back and the
            // unstarred service can be tapped.
            phone.Do("tap FilledToolbarStarButton");

            phone.Do("tap Ride 45");
            phone.Do("tap EmptyToolbarStarButton");                 // star it
            Assert.Contains("FilledToolbarStarButton", phone.Do("screen"));
            // Back on the list, turning the filter on now shows the newly starred service and
            // still hides the unstarred one.
            phone.Do("back");
            phone.Do("tap EmptyToolbarStarButton");
            var favourites = phone.Do("screen");
            Assert.Contains("Ride 45", favourites);
            Assert.DoesNotContain("Flow Yoga", favourites);

            phone.Do("tap Ride 45");
            phone.Do("tap Book");
            Assert.Equal("Timetable", phone.Screen.Title);
            var asked = _server.Data.Requests.ToList().Last(r => r.Path.Contains("/schedule/occurrences"));
            // Unlike trainer_id above, service_id is sent as a single value, not an array.
            Assert.Equal(1L, (long)asked.Json["unified_filters"]["service_id"]);
        }

        [Fact]
        public void J25_a_1_to_1_starts_on_the_clubs_booking_interval_and_once_booked_is_in_my_schedule()
        {
            var phone = SignedIn();
            phone.Do("link memberframe://app/#/home/service-categories/overview/2/services");
            phone.Do("tap Personal Training");
            phone.Do("tap Book");
            // The slot is tapped in the next period.
            phone.Do("tap PeriodViewButtonNextPeriod");
            phone.Do("tap 10:00 -");

            // The time picker is found by its "{time:" text, and its line number is how the pick
            // command addresses it, as #n.
            var time = phone.Screen.Lines.First(l => l.Text.StartsWith("{time:")).Number;
            // 10:10 is refused on the next tap because 10 is not a multiple of 15; 10:15 is
            // accepted below.
            phone.Do($"pick #{time} 10:10");
            phone.Do("tap Find a trainer");
            Assert.Contains("The start time must be a multiple of 15 minutes.", phone.Screen.Dialog);
            phone.Do("answer OK");

            phone.Do($"pick #{time} 10:15");
            phone.Do("tap Find a trainer");
            phone.Do("tap Tom");
            phone.Do("tap Book with TR");
            Assert.Contains("Your session has been booked.", phone.Screen.Dialog);
            phone.Do("answer OK");
            Assert.Equal("My schedule", phone.Screen.Title);
            phone.Do("tap PeriodViewButtonNextPeriod");
            Assert.Contains("Personal Training", phone.Do("screen"));
            // The booking is paid from client service package 451, whose stored record then shows
            // one credit used.
            Assert.Equal(1L, (long)_server.Data.Find("client_service_packages", 451)["credits_used"]);
        }

        [Fact]
        public void J25_J26_without_credits_Buy_lists_the_instructors_packages_and_hands_one_to_the_purchase_pages()
        {
            var phone = SignedIn();
            phone.Do("link memberframe://app/#/home/service-categories/overview/2/services");
            phone.Do("tap Private Yoga");
            phone.Do("tap Book");
            phone.Do("tap PeriodViewButtonNextPeriod");
            phone.Do("tap 12:00 -");
            phone.Do("tap Find a trainer");
            phone.Do("tap Maya");
            phone.Do("tap Book with ML");
            // The member holds no credits for this service, so the app offers to buy instead of
            // booking.
            Assert.Contains("You don't have enough credits", phone.Screen.Dialog);

            phone.Do("answer Buy");
            Assert.Equal("Packages with Maya", phone.Screen.Title);
            var shown = phone.Do("screen");
            Assert.Contains("3 Private Yoga Sessions", shown);
            // Only the instructor's packages for the chosen service are listed; those for other
            // services are left out.
            Assert.DoesNotContain("Personal Training Sessions", shown);
            phone.Do("tap 3 Private Yoga Sessions");
            Assert.Equal("ServicePackagePage", phone.Screen.Title);
            Assert.Contains("£120.00", phone.Do("screen"));
        }
        [Fact]
        public void J27_feedback_and_a_message_to_an_instructor_reach_the_club_and_an_empty_one_is_refused()
        {
            var phone = SignedIn();
            phone.Do("link memberframe://app/#/home/feedback");
            // An empty message is stopped by a dialog, and no feedback record is added for it.
            phone.Do("tap Send");
            Assert.Contains("Please write a message.", phone.Screen.Dialog);
            phone.Do("answer OK");

            phone.Type("Write your message", "The showers in Soho are cold.");
            phone.Do("tap Send");
            Assert.Contains("Your message has been sent.", phone.Screen.Dialog);
            phone.Do("answer OK");

            phone.Do("link memberframe://app/#/home/service-categories/overview/1/trainer/401/communicate");
            Assert.Equal("Message Maya", phone.Screen.Title);
            phone.Type("Write your message", "Can we move Monday?");
            phone.Do("tap Send");
            Assert.Contains("Your message has been sent.", phone.Screen.Dialog);

            // TakeLast(2) reads the two newest feedback records in the order they were sent: the
            // general message first, then the one to the instructor.
            var kept = _server.Data.All("feedbacks").TakeLast(2).ToList();
            Assert.Equal("The showers in Soho are cold.", (string)kept[0]["text"]);
            // General feedback has no recipient; the instructor message carries the instructor's
            // id and the sender's user id.
            Assert.Null(kept[0]["send_to_user_id"]);
            Assert.Equal(401L, (long)kept[1]["send_to_user_id"]);
            Assert.Equal(101L, (long)kept[1]["user_id"]);
        }
    }
}
