using System.Linq;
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

            phone.Do("tap Cancel");
            Assert.Contains(_server.Data.Requests.ToList(), r => r.Method == "DELETE" && r.Path.EndsWith("/cancel.json") && r.Status == 200);
            Assert.DoesNotContain("DEEP STRETCH", phone.Screen.ToString());
            Assert.Contains("SUNRISE FLOW", phone.Screen.ToString());

            phone.Do("tap SUNRISE FLOW");
            Assert.Equal("OccurrencePage", phone.Screen.Title);
            phone.Do("back");

            phone.Do("tap Cancel");
            phone.Do("tap Tap here to book");
            Assert.Equal("Timetable", phone.Screen.Title);
        }

        [Fact]
        public void J14_the_studios_timetable_shows_a_day_and_the_mood_filter_narrows_it()
        {
            var phone = SignIn("anna");
            phone.Do("menu");
            phone.Do("tap TIMETABLE");
            phone.Do("tap STUDIOS");
            phone.Do("tap (WeekSelectorButtonNext)");
            phone.Do("tap Mo");
            var day = phone.Screen.ToString();
            Assert.Contains("RHYTHM RIDE", day);
            Assert.Contains("Full", day);
            Assert.DoesNotContain("LIVE RIDE", day);

            var before = _server.Data.Requests.Count;
            phone.Do("tap FILTER");
            phone.Do("tap MOOD");
            phone.Do("tap CALM");
            phone.Do("tap SHOW 2 CLASSES");
            var calm = phone.Screen.ToString();
            Assert.Contains("SUNRISE FLOW", calm);
            Assert.DoesNotContain("RHYTHM RIDE", calm);
            Assert.Contains(Requests(before, "/schedule/occurrences.json"), r => r.Json["unified_filters"]?["service_tag_ids"]?.ToJsonString() == "[12]");

            phone.Do("menu");
            phone.Do("tap TIMETABLE");
            phone.Do("tap LIVESTREAM");
            phone.Do("tap (WeekSelectorButtonNext)");
            phone.Do("tap Tu");
            Assert.Contains("There is nothing scheduled", phone.Screen.ToString());
        }
    }
}
