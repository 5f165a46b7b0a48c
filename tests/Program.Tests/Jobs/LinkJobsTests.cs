using System;
using System.Linq;
using App.Platform.Ioc;
using App.Platform.Services.SettingsService;
using Member.Base.Api.Controllers.Schedule;
using Member.Base.Pages.Shop;
using TimeSlots = Member.Base.Api.Models.Appointments.TimeSlots;
using Stubs.Platform;
using Xunit;

namespace Program.Tests.Jobs
{
    /// <summary>
    /// J53 (shared/notes/jobs.md): deep links and push notifications handed in as the phone hands them over.
    /// </summary>
    [Collection("App")]
    public class LinkJobsTests
    {
        const string App = "memberframe://app/";

        readonly ClubServerFixture _server;

        public LinkJobsTests(ClubServerFixture server)
        {
            _server = server;
        }

        /// <summary>The id the server stand-in gives a timetable entry's class on a day (its id, then the day since 2020).</summary>
        static long OccurrenceId(long timetableId, DateTime day) => timetableId * 100000 + (long)(day.Date - new DateTime(2020, 1, 1)).TotalDays;

        [Fact]
        public void J53_links_and_pushes_open_their_pages_once_the_member_is_signed_in()
        {
            Phone.Start(_server).SignIn("anna@club.example", "anna123");

            // The link that opens the app arrives while the remembered member is being signed in: it opens after.
            var phone = Phone.Start(_server, newInstall: false, link: App + "#/home/schedule/my_schedule");
            Assert.Equal("My schedule", phone.Screen.Title);
            phone.Do("menu");
            Assert.Contains("Log out", phone.Screen.ToString());
            phone.Do("menu");

            var tomorrow = DateTime.UtcNow.AddDays(1);
            phone.Do($"link {App}#/home/schedule/occurrences/{OccurrenceId(1, tomorrow)}");
            Assert.Contains("RHYTHM RIDE", phone.Screen.ToString());

            phone.Do($"link {App}#/home/service-categories/overview/2/trainer/401/packages");
            Assert.Contains("Maya", phone.Screen.ToString());

            // A time slot link opens the slot the server still offers at that time.
            var slot = Headless.Run(() => new AppointmentsController().TimeSlotsAsync(new TimeSlots.Request
            {
                TrainerActivityId = 411, Since = DateTime.UtcNow.Date.AddDays(1), Till = DateTime.UtcNow.Date.AddDays(8)
            })).TimeSlots.First();
            phone.Do($"link {App}#/home/schedule/timeslot?trainer_activity_id=411&since={slot.Since.ToUniversalTime():yyyy-MM-ddTHH:mm:ssZ}");
            Assert.Contains("Book with", phone.Screen.ToString());

            // The query's list parameters set the timetable's location and class type (the first of a repeated one).
            phone.Do($"link {App}#/home/schedule?location_ids[]=5&location_ids[]=1&service_category_ids[]=2");
            Assert.Equal("Timetable", phone.Screen.Title);
            var settings = Headless.Invoke(() => Resolver.Resolve<IRuntimeSettingsService>());
            Assert.Equal(5, settings.Locations.Current.Id);
            Assert.Equal(2, settings.ServiceCategories.Current.Id);

            // A link's studio, class type and instructor limit the classes: on a Monday, Tom's at Shoreditch only.
            phone.Do($"link {App}#/home/schedule?location_ids[]=5&service_category_ids[]=1&trainer_ids[]=402");
            phone.Do("tap (WeekSelectorButtonNext)");
            phone.Do("tap Mo /");
            var classes = phone.Screen.ToString();
            Assert.Contains("POWER SCULPT", classes);
            Assert.DoesNotContain("HIIT EXPRESS", classes);
            Assert.DoesNotContain("DEEP STRETCH", classes);

            // An unknown fragment leaves the app where it is.
            phone.Do($"link {App}#/promotions/summer");
            Assert.Equal("Timetable", phone.Screen.Title);

            phone.Do("push Your class moved to Studio 2");
            Assert.Contains("Notification", phone.Screen.ToString());
            Assert.Contains("Your class moved to Studio 2", phone.Screen.ToString());
            phone.Do("tap OK");

            phone.Do($"push Time to stretch {App}#/home/stopwatch");
            Assert.Equal("Stopwatch", phone.Screen.Title);

            // The product link, as on a fresh start (no shop category chosen before), and the member's own workouts.
            Headless.Invoke(() => { BaseShopPage.ShopIntent.SelectedCategory = null; });
            phone.Do($"link {App}#/home/service-categories/overview/561/products/show/572");
            Assert.Contains("Pulse Hoodie", phone.Screen.ToString());
            Assert.Contains("£45.00", phone.Screen.ToString());
            phone.Do($"link {App}#/home/my-development/workouts/index/my");
            Assert.Equal("Workouts", phone.Screen.Title);
            Assert.Contains("Anna's core plan", phone.Screen.ToString());

            phone.Do($"link {App}apps?identifier=kim@club.example");
            Assert.Contains("Can't login as user", phone.Screen.ToString());
        }
    }
}
