using System.Linq;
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
        readonly ClubServerFixture _server;

        public TrainersJobsTests(ClubServerFixture server)
        {
            _server = server;
        }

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

            phone.Type("", "pri");
            phone.Do("wait 1");
            Assert.Equal("TrainerPage", phone.Screen.Title);
            Assert.Contains("Priya mixes rides", phone.Do("screen"));

            phone.Do("tap Book");
            Assert.Equal("Timetable", phone.Screen.Title);
            var asked = _server.Data.Requests.ToList().Last(r => r.Path.Contains("/schedule/occurrences"));
            Assert.Equal(403L, (long)asked.Json["unified_filters"]["trainer_id"][0]);
        }
    }
}
