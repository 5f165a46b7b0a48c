/*
 * Drives the class jobs through a scripted Phone against the club server fixture, checking both
 * the screen text and the server's recorded requests and records. Tests that change club settings,
 * locales or user fields put them back in finally blocks, because the fixture's data lives on
 * across the tests of the "App" collection. SignIn starts the app afresh for a member by name, and
 * NextWeek moves the timetable to a weekday of the following week. Requests narrows the shared
 * request log to the entries recorded after a count taken earlier.
 */
using System;
using System.Linq;
using Stubs.Server;
using Xamarin.Essentials;
using Xunit;

namespace Program.Tests.Jobs
{
    /// <summary>
    /// J12 and the class jobs J14–J18, J20, J21, J54 (shared/notes/jobs.md), driven as a member drives them, from
    /// the app's start. Each test signs in a member of its own, since bookings made stay on the server.
    /// </summary>
    [Collection("App")]
    public class ClassJobsTests
    {
        /// <summary>
        /// Shared through the "App" collection, so its Data, both the records and the request log,
        /// outlives each test and sees the changes other tests make.
        /// </summary>
        readonly ClubServerFixture _server;

        public ClassJobsTests(ClubServerFixture server)
        {
            _server = server;
        }

        Phone SignIn(string name)
        {
            var phone = Phone.Start(_server);
            phone.SignIn(name + "@club.example", name + "123");
            return phone;
        }

        /// <summary>The requests of this path (its end) made since the given count of requests.</summary>
        System.Collections.Generic.List<Stubs.Server.RecordedRequest> Requests(int since, string path) =>
            _server.Data.Requests.ToList().Skip(since).Where(r => r.Path.EndsWith(path)).ToList();

        [Fact]
        public void J12_the_home_panel_cancels_the_next_booking_then_shows_the_one_after()
        {
            var phone = SignIn("nora");
            Assert.Contains("DEEP STRETCH", phone.Screen.ToString());

            // Cancels the first booking on the home panel, which is DEEP STRETCH, so the panel
            // then shows the next one, SUNRISE FLOW.
            phone.Do("tap Cancel");
            Assert.Contains(_server.Data.Requests.ToList(), r => r.Method == "DELETE" && r.Path.EndsWith("/cancel.json") && r.Status == 200);
            Assert.DoesNotContain("DEEP STRETCH", phone.Screen.ToString());
            Assert.Contains("SUNRISE FLOW", phone.Screen.ToString());

            // Opens the booking now shown on the panel as a class page, then returns to home.
            phone.Do("tap SUNRISE FLOW");
            Assert.Equal("OccurrencePage", phone.Screen.Title);
            phone.Do("back");

            // Cancelling the second booking empties the panel, which then offers the way to book.
            phone.Do("tap Cancel");
            phone.Do("tap Tap here to book");
            Assert.Equal("Timetable", phone.Screen.Title);
            // The Frame's action opened it: on the "all locations" entry, where the base view's own tap sets none.
            Assert.Equal(new[] { -1L }, Stubs.Platform.Headless.Invoke(() => ((Member.Base.Pages.Schedule.BaseSchedulePage)phone.Screen.CurrentPage).DefaultLocation));
        }

        /// <summary>From the home page's "Book a class" to a weekday of next week (so every class there is to come).</summary>
        static void NextWeek(Phone phone, string day)
        {
            // The weekday button's text ends in " /", which is how "Mo /" picks the day label
            // rather than other text that starts with the same letters.
            phone.Do("tap Book a class");
            phone.Do("tap (WeekSelectorButtonNext)");
            phone.Do("tap " + day + " /");
        }

        [Fact]
        public void J15_a_class_page_shows_the_class_and_its_type_stays_starred_and_a_past_class_offers_nothing()
        {
            var phone = SignIn("pia");
            NextWeek(phone, "Mo");
            phone.Do("tap SUNRISE FLOW");
            var page = phone.Screen.ToString();
            Assert.Contains("with Priya Shah", page);
            Assert.Contains("09:00 at Soho", page);
            Assert.Contains("60 mins", page);
            Assert.Contains("<Book>", page);

            // Starring the class sends a PUT to the stars touch route. Leaving the page and
            // opening the class again then shows the filled star, so the starred state survives a
            // fresh load of the page.
            phone.Do("tap (ToolbarLayoutButtonEmptyToolbarStarButton)");
            Assert.Contains(_server.Data.Requests.ToList(), r => r.Method == "PUT" && r.Path.EndsWith("/tags/stars/touch.json") && r.Status == 200);
            phone.Do("back");
            phone.Do("tap SUNRISE FLOW");
            Assert.Contains("(ToolbarLayoutButtonFilledToolbarStarButton)", phone.Screen.ToString());

            // Takes a class from the stub's schedule that began between three days and two hours
            // ago. It is opened by deep link because the week on screen is next week.
            var past = ScheduleApi.Classes(_server.Data, DateTime.UtcNow.AddDays(-3), DateTime.UtcNow.AddHours(-2)).First();
            phone.Do("link memberframe://app/#/home/schedule/occurrences/" + past.Id);
            Assert.Contains((string)past.Item["title"], phone.Screen.ToString());
            // A class already past offers no Book button.
            Assert.DoesNotContain("<Book>", phone.Screen.ToString());
        }

        [Fact]
        public void J16_booking_joins_a_class_refuses_a_clash_and_puts_a_full_class_on_the_wait_list()
        {
            var phone = SignIn("omar");
            NextWeek(phone, "Tu");
            phone.Do("tap DEEP STRETCH");
            // After a booking, the class page offers Cancel in place of Book.
            phone.Do("tap Book");
            Assert.Contains("<Cancel>", phone.Screen.ToString());

            phone.Do("back");
            // RIDE & RELEASE falls at the time of the class just booked, so the server refuses it
            // and the app shows the server's message in a dialog.
            phone.Do("tap RIDE & RELEASE");
            phone.Do("tap Book");
            Assert.Contains("Booking failed", phone.Screen.Dialog);
            Assert.Contains("You already have a booking at this time.", phone.Screen.Dialog);
            phone.Do("answer OK");

            phone.Do("back");
            phone.Do("tap POWER SCULPT");
            // POWER SCULPT is full, so booking puts the member on the wait list. Only the text up
            // to the member's position is checked, not the number.
            phone.Do("tap Book");
            Assert.Contains("Added to wait list", phone.Screen.Dialog);
            Assert.Contains("The class has 12 places and you are number", phone.Screen.Dialog);
            phone.Do("answer OK");
            Assert.Contains("<Leave wait list>", phone.Screen.ToString());
        }

        [Fact]
        public void J18_a_member_cancels_late_and_declines_an_invitation_from_home_and_leaves_a_wait_list_for_a_linked_client()
        {
            // The setting goes into the shared club record itself. 24 * 30 = 720 hours, so any
            // booking within the next 30 days counts as a late cancel. The finally block removes
            // the key again, so the other tests see the club without it.
            var settings = _server.Data.Find("clubs", 1)["settings"].AsObject();
            settings["late_cancel_hours"] = 24 * 30;
            try
            {
                var phone = Phone.Start(_server);
                phone.SignIn("sam@club.example", "sam123");
                phone.Do("tap Sam Rivers");
                Assert.Contains("RIDE & RELEASE", phone.Screen.ToString());
                // Cancelling inside the late window shows the warning first, and the late_cancel
                // route is called only once the dialog is answered.
                phone.Do("tap Late cancel");
                Assert.Contains("It is late to cancel this booking", phone.Screen.Dialog);
                phone.Do("answer OK");
                Assert.Contains(_server.Data.Requests.ToList(), r => r.Path.EndsWith("/late_cancel.json") && r.Status == 200);
                Assert.Contains("DEEP STRETCH", phone.Screen.ToString());

                // Declining the invitation removes the last upcoming item, so the panel shows its
                // empty text.
                phone.Do("tap Decline");
                Assert.Contains(_server.Data.Requests.ToList(), r => r.Path.EndsWith("/decline.json") && r.Status == 200);
                Assert.Contains("You have no upcoming bookings.", phone.Screen.ToString());

                // Reads user 202's booking from the server before any UI step, to get the class
                // whose wait list is left below.
                var waiting = ScheduleApi.Bookings(_server.Data).First(b => (long)b["user_id"] == 202);
                phone.Do("tap Book a class");
                phone.Do("tap SR");
                // The picker is the last line on screen, and its number is read at run time
                // because it moves with the screen's content. Picking Kim switches the client to
                // act for before the class opens.
                phone.Do($"pick #{phone.Screen.Lines.Last().Number} Kim");
                phone.Do("link memberframe://app/#/home/schedule/occurrences/" + (long)waiting["occurrence_id"]);
                phone.Do("tap Leave wait list");
                Assert.Contains("<Book>", phone.Screen.ToString());
                // Leaving the wait list removes user 202's booking record on the server, not just
                // the button.
                Assert.DoesNotContain(ScheduleApi.Bookings(_server.Data), b => (long)b["user_id"] == 202);
            }
            finally
            {
                settings.Remove("late_cancel_hours");
            }
        }

        [Fact]
        public void J21_my_schedule_lists_the_bookings_of_every_location_and_opens_one()
        {
            var phone = SignIn("anna");
            phone.Do("menu");
            phone.Do("tap Settings");
            // Anna's bookings are tomorrow and the day after: this week and the next one hold them, whatever today is.
            var list = phone.Do("tap My schedule") + phone.Do("tap (PeriodViewButtonNextPeriod)");
            Assert.Contains("SUNRISE FLOW", list);
            Assert.Contains("DEEP STRETCH", list);
            Assert.DoesNotContain("RHYTHM RIDE", list);

            // The screen now shows the later period. If DEEP STRETCH is not there, it sits in the
            // earlier one, so the test steps back before tapping it.
            if (!phone.Screen.ToString().Contains("DEEP STRETCH"))
                phone.Do("tap (PeriodViewButtonPreviousPeriod)");
            phone.Do("tap DEEP STRETCH");
            Assert.Equal("OccurrencePage", phone.Screen.Title);
            Assert.Contains("20:00 at Shoreditch", phone.Screen.ToString());
        }

        [Fact]
        public void J17_a_room_map_class_is_booked_on_the_spot_chosen()
        {
            var phone = SignIn("pia");
            NextWeek(phone, "Mo");
            phone.Do("tap RHYTHM RIDE");
            phone.Do("tap Book");
            Assert.Equal("Choose your spot", phone.Screen.Title);

            // Spot 1 is not accepted: confirming it leaves the spot page open, so a second spot is
            // chosen.
            phone.Do("tap 1");
            phone.Do("tap Confirm");
            Assert.Equal("Choose your spot", phone.Screen.Title);
            phone.Do("tap 5");
            phone.Do("tap Confirm");
            Assert.Equal("OccurrencePage", phone.Screen.Title);
            Assert.Contains("Bike 5", phone.Screen.ToString());
            Assert.Contains(_server.Data.Requests.ToList(), r => r.Path.EndsWith("/precheck.json") && r.Status == 200);
            // The join request carries the spot's id from the data, 1005 for Bike 5, after a
            // precheck call has succeeded.
            Assert.Contains(_server.Data.Requests.ToList(), r => r.Path.EndsWith("/join.json") && (long?)r.Json["room_map_spot_id"] == 1005 && r.Status == 200);

            // Tapping the booked spot reopens the spot chooser. Going back returns to the class
            // page.
            phone.Do("tap Bike 5");
            Assert.Equal("Choose your spot", phone.Screen.Title);
            phone.Do("back");
            Assert.Equal("OccurrencePage", phone.Screen.Title);
        }

        [Fact]
        public void J20_a_joined_livestream_embeds_a_youtube_video_or_opens_another_link()
        {
            var phone = SignIn("nora");
            NextWeek(phone, "We");
            phone.Do("tap LIVE RIDE");
            // The stream's page is shown only once the class is joined.
            Assert.DoesNotContain("(web page", phone.Screen.ToString());
            phone.Do("tap Book");
            // A YouTube link is embedded in the class page as a web view, while the link of LIVE
            // STRENGTH is handed to Launcher when JOIN SESSION is tapped.
            Assert.Contains("(web page: https://www.youtube.com/embed/pulseLive01", phone.Screen.ToString());

            phone.Do("back");
            phone.Do("tap LIVE STRENGTH");
            phone.Do("tap Book");
            phone.Do("tap JOIN SESSION");
            Assert.Contains("https://meet.studio.example/live-strength", Launcher.Opened);
        }

        [Fact]
        public void J54_the_third_booking_asks_for_a_rating_that_opens_the_store()
        {
            var phone = SignIn("vera");
            NextWeek(phone, "Th");
            foreach (var title in new[] { "HIIT EXPRESS", "SUNRISE FLOW", "DEEP STRETCH" })
            {
                // Checked before each booking, so the rating prompt cannot have appeared after the
                // first or the second booking.
                Assert.Null(phone.Screen.Dialog);
                phone.Do("tap " + title);
                phone.Do("tap Book");
                // After the third booking the test stays on the class page, where the prompt is
                // expected.
                if (title != "DEEP STRETCH")
                    phone.Do("back");
            }
            Assert.Contains("Enjoying the app?", phone.Screen.Dialog);

            phone.Do("answer Rate now");
            Assert.Contains("https://play.google.com/store/apps/details?id=example.pulse.studio", Launcher.Opened);
        }

        [Fact]
        public void J14_the_studios_timetable_shows_a_day_and_the_mood_filter_narrows_it()
        {
            var phone = SignIn("anna");
            phone.Do("menu");
            phone.Do("tap TIMETABLE");
            phone.Do("tap STUDIOS");
            phone.Do("tap (WeekSelectorButtonNext)");
            phone.Do("tap Mo /");
            var day = phone.Screen.ToString();
            Assert.Contains("RHYTHM RIDE", day);
            // RHYTHM RIDE is listed as Full, and LIVE RIDE, a livestream class, does not appear
            // under STUDIOS.
            Assert.Contains("Full", day);
            Assert.DoesNotContain("LIVE RIDE", day);
            // The last occurrences request is the one that loaded this day. The location ids are
            // sorted before the comparison, so the order in which the app sends them does not
            // matter.
            var filters = _server.Data.Requests.Last(r => r.Path.EndsWith("/schedule/occurrences.json")).Json["unified_filters"];
            Assert.Equal(new long[] { 1, 5, 19, 23 }, Nodes.Ids(filters["location_id"]).Order());
            Assert.Equal("[1,3,5,6]", filters["service_category_id"].ToJsonString());
            Assert.Equal("false", filters["individual"].ToJsonString());

            // Taking the request count here lets Requests look only at the loads caused by the
            // filter below.
            var before = _server.Data.Requests.Count;
            phone.Do("tap FILTER");
            phone.Do("tap MOOD");
            phone.Do("tap CALM");
            phone.Do("tap SHOW 2 CLASSES");
            var calm = phone.Screen.ToString();
            Assert.Contains("SUNRISE FLOW", calm);
            Assert.DoesNotContain("RHYTHM RIDE", calm);
            // Choosing the CALM mood sends service_tag_ids [12] in the occurrences request.
            Assert.Contains(Requests(before, "/schedule/occurrences.json"), r => r.Json["unified_filters"]?["service_tag_ids"]?.ToJsonString() == "[12]");

            phone.Do("tap FILTER");
            phone.Type("Search trainers", "Tom");
            // Waits a second after typing, before the trainer result is tapped.
            phone.Do("wait 1");
            phone.Do("tap TOM REED");
            phone.Do("tap SHOW");
            // Filtering by TOM REED sends his id, 402, and the day then has nothing scheduled.
            Assert.Equal("[402]", _server.Data.Requests.Last(r => r.Path.EndsWith("/schedule/occurrences.json")).Json["unified_filters"]["trainer_id"].ToJsonString());
            Assert.Contains("There is nothing scheduled", phone.Screen.ToString());

            phone.Do("menu");
            phone.Do("tap TIMETABLE");
            phone.Do("tap LIVESTREAM");
            phone.Do("tap (WeekSelectorButtonNext)");
            phone.Do("tap Tu /");
            Assert.Contains("There is nothing scheduled", phone.Screen.ToString());
        }

        [Fact]
        public void J14_the_timetable_opens_for_a_member_reading_japanese()
        {
            // Both the club's locales and Anna's record are changed in place. The finally block
            // removes the last locale, the "ja" appended here, and sets Anna back to "en".
            var locales = _server.Data.Find("clubs", 1)["settings"]["other_locales"].AsArray();
            var anna = _server.Data.Find("users", 101);
            try
            {
                locales.Add("ja");
                anna["locale"] = "ja";
                var phone = SignIn("anna");
                phone.Do("menu");
                phone.Do("tap TIMETABLE");
                phone.Do("tap STUDIOS");
                Assert.Equal("Timetable", phone.Screen.Title);
                // The weekday label is shown in Japanese, in the same "day /" form the English
                // tests tap.
                Assert.Contains("月 /", phone.Screen.ToString());
            }
            finally
            {
                locales.RemoveAt(locales.Count - 1);
                anna["locale"] = "en";
            }
        }
    }
}
