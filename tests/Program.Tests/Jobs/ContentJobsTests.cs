using System.Linq;
using System.Text.Json.Nodes;
using Xunit;

namespace Program.Tests.Jobs
{
    /// <summary>
    /// J36–J41 (shared/notes/jobs.md): on-demand media, workouts, the exercise log and the stopwatch, from the app's start.
    /// </summary>
    [Collection("App")]
    public class ContentJobsTests
    {
        readonly ClubServerFixture _server;

        public ContentJobsTests(ClubServerFixture server)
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
        public void J41_the_stopwatch_splits_and_resets_and_the_next_start_counts_down_when_set()
        {
            var shortcut = _server.Data.Root["clubs"][0]["mobile_application"]["buttons"][1].AsObject();
            var saved = shortcut.DeepClone();
            shortcut["name"] = "area";
            shortcut["section"] = "area";
            shortcut["area_section"] = "stopwatch";
            shortcut["title"] = "Stopwatch";
            try
            {
                var phone = SignedIn();
                phone.Do("tap Stopwatch");
                Assert.Equal("Stopwatch", phone.Screen.Title);

                phone.Do("tap Start");
                phone.Do("wait 0.2");
                phone.Do("tap Split");
                Assert.Contains(phone.Screen.Lines, l => l.Text == "1" && l.Indent == "- ");
                phone.Do("tap Stop");
                Assert.NotEqual("00:00:00", phone.Screen.Lines[2].Text);
                phone.Do("tap Reset");
                Assert.Equal("00:00:00", phone.Screen.Lines[2].Text);
                Assert.DoesNotContain(phone.Screen.Lines, l => l.Text == "1" && l.Indent == "- ");

                phone.Do("tap LapTimerFieldSettingsButton");
                Assert.Equal("Stopwatch settings", phone.Screen.Title);
                phone.Do("pick #" + phone.Screen.Lines.First(l => l.Text.StartsWith("Switch")).Number + " on");
                phone.Do("back");
                phone.Do("tap Start");
                Assert.Contains(phone.Screen.Lines, l => l.Text.Trim() == "5");
                phone.Do("tap Stop");
            }
            finally
            {
                _server.Data.Root["clubs"][0]["mobile_application"]["buttons"][1] = saved;
            }
        }

        [Fact]
        public void J38_a_member_browses_workouts_by_category_searches_and_sees_only_their_private_ones()
        {
            var phone = SignedIn();
            phone.Do("menu");
            phone.Do("tap My development");
            phone.Do("tap Workouts");
            Assert.Equal("Workouts", phone.Screen.Title);
            Assert.DoesNotContain("Old plans", phone.Screen.ToString());

            phone.Do("tap Strength");
            Assert.Contains("Anna's core plan", phone.Screen.ToString());
            Assert.Contains("Full body strength", phone.Screen.ToString());
            Assert.DoesNotContain("Kim's mobility plan", phone.Screen.ToString());

            phone.Do("tap All");
            Assert.Contains("Anna's core plan", phone.Screen.ToString());
            Assert.DoesNotContain("Full body strength", phone.Screen.ToString());

            phone.Do("tap Mine");
            phone.Type("Search workouts", "full\\n");
            Assert.Contains("Full body strength", phone.Screen.ToString());
            Assert.DoesNotContain("Anna's core plan", phone.Screen.ToString());
        }
    }
}
