/*
 * Drives the media, workout, exercise-log and stopwatch jobs as Anna (user 101) on a new install.
 * SignedInAt opens an item of the menu's My development section after sign-in. Each test checks
 * the screen's lines and then the server records it should have changed (stars, diaries,
 * announcements), or the download cache under the folder named by PROGRAM_APP_DATA. Tests that
 * edit server data restore it in finally blocks, because the fixture is shared across the "App"
 * collection.
 */
using System;
using System.IO;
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
        /// <summary>
        /// The shared server fixture. Its records are read and edited directly by these tests.
        /// </summary>
        readonly ClubServerFixture _server;

        public ContentJobsTests(ClubServerFixture server)
        {
            _server = server;
        }

        /// <summary>
        /// True when any stars record links user 101 to the given starrable type and id.
        /// </summary>
        bool StarredByAnna(string type, long id) => _server.Data.All("stars").Any(s =>
            (long)s["user_id"] == 101 && (string)s["starrable_type"] == type && (long)s["starrable_id"] == id);

        /// <summary>Anna signed in on a new install, then the menu's My development item opened.</summary>
        Phone SignedInAt(string item)
        {
            var phone = Phone.Start(_server);
            phone.SignIn("anna@club.example", "anna123");
            phone.Do("menu");
            phone.Do("tap My development");
            phone.Do("tap " + item);
            return phone;
        }

        [Fact]
        public void J41_the_stopwatch_splits_and_resets_and_the_next_start_counts_down_when_set()
        {
            // Turns the club's second home shortcut into a stopwatch area button. A deep copy is
            // taken first so the finally block can put the whole original node back.
            var shortcut = _server.Data.Root["clubs"][0]["mobile_application"]["buttons"][1].AsObject();
            var saved = shortcut.DeepClone();
            shortcut["name"] = "area";
            shortcut["section"] = "area";
            shortcut["area_section"] = "stopwatch";
            shortcut["title"] = "Stopwatch";
            try
            {
                var phone = Phone.Start(_server);
                phone.SignIn("anna@club.example", "anna123");
                phone.Do("tap Stopwatch");
                Assert.Equal("Stopwatch", phone.Screen.Title);

                phone.Do("tap Start");
                phone.Do("wait 0.2");
                phone.Do("tap Split");
                // Each split adds a numbered line indented with "- ". Reset then clears both the
                // split lines and the time.
                Assert.Contains(phone.Screen.Lines, l => l.Text == "1" && l.Indent == "- ");
                phone.Do("tap Stop");
                Assert.NotEqual("00:00:00", phone.Screen.Lines[2].Text);
                phone.Do("tap Reset");
                Assert.Equal("00:00:00", phone.Screen.Lines[2].Text);
                Assert.DoesNotContain(phone.Screen.Lines, l => l.Text == "1" && l.Indent == "- ");

                phone.Do("tap LapTimerFieldSettingsButton");
                Assert.Equal("Stopwatch settings", phone.Screen.Title);
                // Turns on the setting on the line that starts with "Switch", after which Start
                // counts down instead of counting up.
                phone.Do("pick #" + phone.Screen.Lines.First(l => l.Text.StartsWith("Switch")).Number + " on");
                phone.Do("back");
                phone.Do("tap Start");
                // The countdown ticks once a second from 5; a loaded machine may read it after a tick.
                Assert.Matches("^[1-5]$", phone.Screen.Lines[2].Text.Trim());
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
            var phone = SignedInAt("Workouts");
            Assert.Equal("Workouts", phone.Screen.Title);
            // The "Old plans" category is not offered in the list.
            Assert.DoesNotContain("Old plans", phone.Screen.ToString());

            phone.Do("tap Strength");
            Assert.Contains("Anna's core plan", phone.Screen.ToString());
            Assert.Contains("Full body strength", phone.Screen.ToString());
            // Kim's plan belongs to another member, so it does not show for Anna even in the
            // matching category.
            Assert.DoesNotContain("Kim's mobility plan", phone.Screen.ToString());

            phone.Do("tap All");
            Assert.Contains("Anna's core plan", phone.Screen.ToString());
            Assert.DoesNotContain("Full body strength", phone.Screen.ToString());

            // Searching from the Mine tab for "full" narrows the list to Full body strength.
            phone.Do("tap Mine");
            phone.Type("Search workouts", "full\\n");
            Assert.Contains("Full body strength", phone.Screen.ToString());
            Assert.DoesNotContain("Anna's core plan", phone.Screen.ToString());

            phone.Type("Search workouts", "\\n");
            // The star control of a workout row sits two lines after the row's title.
            var star = phone.Screen.Lines.First(l => l.Text == "Full body strength").Number + 2;
            phone.Do("tap #" + star);
            Assert.True(StarredByAnna("workout", 2));
            // With the toolbar star on, the list shows only starred workouts, so the workout just
            // starred is listed and Anna's core plan is not.
            phone.Do("tap ToolbarLayoutButtonEmptyToolbarStarButton");
            Assert.Contains("Full body strength", phone.Screen.ToString());
            Assert.DoesNotContain("Anna's core plan", phone.Screen.ToString());
        }

        [Fact]
        public void J39_a_member_opens_a_timed_workout_its_sounds_download_and_the_timer_runs()
        {
            var phone = SignedInAt("Workouts");
            phone.Do("tap Cardio");
            phone.Do("tap Tabata burner");
            Assert.Contains("<Start workout>", phone.Screen.ToString());
            // A new install starts with an empty cache, so opening the workout must have
            // downloaded exactly its three sounds.
            var downloads = Path.Combine(Environment.GetEnvironmentVariable("PROGRAM_APP_DATA"), "cache", "downloads");
            Assert.Equal(3, Directory.GetFiles(downloads, "*.wav").Length);

            phone.Do("tap ToolbarLayoutButtonEmptyToolbarStarButton");
            // The toolbar star on the workout page stores a stars record on the server for workout
            // 1.
            Assert.True(StarredByAnna("workout", 1));

            phone.Do("tap Start workout");
            phone.Do("tap Start");
            Assert.Contains("Get ready", phone.Screen.ToString());
            Assert.Contains("(video playing: https://videos.pulse.example/jacks-loop.mp4, looped)", phone.Screen.ToString());
            // Getting ready lasts eight seconds, longer than a loaded machine takes to show it, and ends on the timer's
            // ticks, which such a machine runs late.
            for (var i = 0; i < 40 && !phone.Screen.Lines.Any(l => l.Text == "Work"); i++)
                phone.Do("wait 0.5");
            Assert.Contains("Work", phone.Screen.Lines.Select(l => l.Text));
            phone.Do("tap Stop");
        }

        [Fact]
        public void J40_a_member_logs_an_exercise_result_sees_it_in_the_history_and_deletes_it()
        {
            var phone = SignedInAt("Workouts");
            phone.Do("tap Strength");
            phone.Do("tap Full body strength");
            phone.Do("tap Start workout");
            phone.Do("tap Push-up");
            Assert.Contains("Exercise history", phone.Screen.ToString());

            phone.Do("tap Track progress");
            phone.Do("tap Submit");
            Assert.Contains("New Exercise Log", phone.Screen.ToString());
            // The input fields show as "[: ]" lines. The first takes the sets and the third the
            // weight, which come back as "3 sets" and "5 kg".
            var fields = phone.Screen.Lines.Where(l => l.Text == "[: ]").Select(l => l.Number).ToList();
            phone.Do($"type #{fields[0]} 3");
            phone.Do($"type #{fields[2]} 5");
            phone.Do("tap Submit");
            Assert.DoesNotContain("New Exercise Log", phone.Screen.ToString());
            Assert.Contains("3 sets", phone.Screen.Lines.Select(l => l.Text));
            Assert.Contains("5 kg", phone.Screen.Lines.Select(l => l.Text));
            // Exactly one record for exercise 22 is not deleted, and it belongs to Anna. Holding
            // the live record lets the test see the delete below.
            var kept = _server.Data.All("diaries").Single(d => (long)d["excercise_id"] == 22 && (bool)d["deleted"] == false);
            Assert.Equal(101, (long)kept["user_id"]);

            phone.Do("tap LogСrossButton");
            Assert.Contains("Delete the record", phone.Screen.Dialog);
            phone.Do("answer Delete");
            Assert.DoesNotContain("3 sets", phone.Screen.Lines.Select(l => l.Text));
            // Deleting the log sets the record's deleted flag rather than removing the record.
            Assert.True((bool)kept["deleted"]);
        }

        [Fact]
        public void J36_a_member_browses_on_demand_media_filters_it_and_expands_and_stars_a_row()
        {
            var phone = SignedInAt("News");
            // The top-level rows are the lines indented "- ", and they appear in this order.
            Assert.Equal(new[] { "FEATURED", "Yoga flows", "HOW TO", "WORKOUT WEEKS", "Studio news" },
                phone.Screen.Lines.Where(l => l.Indent == "- ").Select(l => l.Text));

            phone.Do("tap HOW TO");
            Assert.Equal("HOW TO", phone.Screen.Title);
            phone.Do("tap Legs");
            Assert.Contains("How to squat", phone.Screen.ToString());
            Assert.DoesNotContain("How to hold a plank", phone.Screen.ToString());
            phone.Do("back");
            phone.Do("back");

            phone.Do("tap Yoga flows");
            var sunrise = phone.Screen.Lines.First(l => l.Text == "Sunrise yoga").Number;
            // Tapping the line just after the title expands the row to show its trainer, length
            // and description.
            phone.Do("tap #" + (sunrise + 1));
            Assert.Contains("with Maya Lind", phone.Screen.Lines.Select(l => l.Text));
            Assert.Contains("15 min", phone.Screen.Lines.Select(l => l.Text));
            Assert.Contains("A slow flow to open the hips and shoulders.", phone.Screen.Lines.Select(l => l.Text));
            phone.Do("tap CollectionViewButtonUnStarred");
            Assert.True(StarredByAnna("announcement", 701));
            Assert.Contains("<(CollectionViewButtonStarred)>", phone.Screen.ToString());
            phone.Do("back");

            phone.Do("tap FILTER");
            phone.Do("tap INSTRUCTOR");
            phone.Do("tap MAYA LIND");
            // Filtering by MAYA LIND leaves 2 classes. Adding UPLIFTING gives 0, and adding
            // RELAXED as well gives 2 again, so the filter groups narrow one another while choices
            // within the mood group widen the match.
            Assert.Contains("<SHOW 2 CLASSES>", phone.Screen.ToString());
            phone.Do("tap MOOD");
            phone.Do("tap UPLIFTING");
            Assert.Contains("<SHOW 0 CLASSES>", phone.Screen.ToString());
            phone.Do("tap RELAXED");
            phone.Do("tap SHOW 2 CLASSES");
            Assert.Equal(new[] { "Evening stretch", "Sunrise yoga" }, phone.Screen.Lines.Where(l => l.Text.Contains(" yoga") || l.Text.Contains(" stretch")).Select(l => l.Text));
        }

        [Fact]
        public void J37_a_member_opens_a_video_stars_it_for_good_and_opens_a_picture_and_a_document()
        {
            var phone = SignedInAt("News");
            phone.Do("tap Yoga flows");
            phone.Do("tap Power vinyasa");
            Assert.Equal("AnnouncementPage", phone.Screen.Title);
            // The video loads paused and set to loop.
            Assert.Contains("(video paused: https://videos.pulse.example/power-vinyasa.mp4, looped)", phone.Screen.ToString());
            phone.Do("tap ToolbarLayoutButtonEmptyToolbarStarButton");
            Assert.True(StarredByAnna("announcement", 702));
            phone.Do("back");
            // Opening the video again shows the filled star, read back from the server.
            phone.Do("tap Power vinyasa");
            Assert.Contains("<(ToolbarLayoutButtonFilledToolbarStarButton)>", phone.Screen.ToString());
            phone.Do("back");
            phone.Do("back");

            phone.Do("tap HOW TO");
            phone.Do("tap Core");
            // Do returns the output of the step. Having no "still busy" in it means the tap
            // finished, picture included.
            Assert.DoesNotContain("still busy", phone.Do("tap How to hold a plank"));
            Assert.Contains("(image button: AnnouncementImage)", phone.Screen.ToString());
            var downloads = Path.Combine(Environment.GetEnvironmentVariable("PROGRAM_APP_DATA"), "cache", "downloads");
            Assert.Equal(2, Directory.GetFiles(downloads, "*.bmp").Length); // the club's cover and the plank's picture
            phone.Do("back");
            phone.Do("back");
            phone.Do("back");

            phone.Do("tap WORKOUT WEEKS");
            phone.Do("tap Week 1");
            phone.Do("tap Week 1 plan");
            Assert.Equal("Week 1 plan", phone.Screen.Title);
            // The plan document opens in a page titled after it, showing the PDF's address.
            Assert.Contains("week-1-plan.pdf)", phone.Screen.ToString());
        }

        [Fact]
        public void J37_an_announcement_removed_after_the_list_was_shown_opens_without_a_crash()
        {
            var announcements = _server.Data.Root["announcements"].AsArray();
            var vinyasa = announcements.Single(a => (long)a["id"] == 702);
            var plan = announcements.Single(a => (long)a["id"] == 707);
            var phone = SignedInAt("News");
            try
            {
                phone.Do("tap Yoga flows");
                // The record is removed only after the list was shown, so the tap opens an item
                // that the server no longer holds.
                announcements.Remove(vinyasa);
                Assert.DoesNotContain("Exception:", phone.Do("tap Power vinyasa"));
                Assert.Equal("AnnouncementPage", phone.Screen.Title);
                phone.Do("back");
                phone.Do("back");

                phone.Do("tap WORKOUT WEEKS");
                phone.Do("tap Week 2");
                announcements.Remove(plan);
                Assert.DoesNotContain("Exception:", phone.Do("tap Week 2 plan"));
                // The removed plan still opens, in the preview page.
                Assert.Equal("WebViewPreviewPage", phone.Screen.Title);
            }
            finally
            {
                // Puts each record back only if it is missing, at indexes 1 and 6, so an early
                // failure cannot leave a duplicate and later tests see the list again.
                if (!announcements.Contains(vinyasa))
                    announcements.Insert(1, vinyasa);
                if (!announcements.Contains(plan))
                    announcements.Insert(6, plan);
            }
        }

        [Fact]
        public void J37_a_picture_that_cannot_be_downloaded_is_given_up()
        {
            var plank = _server.Data.All("announcements").Single(a => (long)a["id"] == 704);
            var saved = (string)plank["content_url"];
            // Points the picture at a path the server does not have, so its download fails.
            plank["content_url"] = "/missing/plank-guide.png";
            try
            {
                var phone = SignedInAt("News");
                phone.Do("tap HOW TO");
                phone.Do("tap Core");
                // The tap still completes, the text of the item shows without its picture, and
                // going back returns to the list.
                Assert.DoesNotContain("still busy", phone.Do("tap How to hold a plank"));
                Assert.Contains("Elbows under shoulders, hips level.", phone.Screen.Lines.Select(l => l.Text));
                phone.Do("back");
                Assert.Contains("How to hold a plank", phone.Screen.ToString());
            }
            finally
            {
                plank["content_url"] = saved;
            }
        }
    }
}
