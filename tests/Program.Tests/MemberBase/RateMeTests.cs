/*
 * Runs the rate-me prompt through fifteen successful bookings and checks after which bookings it
 * asks and what it opens. Alert answers come from a queue, Later then Rate now, and the alert
 * handler records the booking count at the time of each prompt. Preferences return one
 * RateMeSettings object for every read, so state kept there carries over between bookings.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using App.Platform.Localization;
using App.Platform.Models.Settings;
using App.Platform.Services.LauncherService;
using App.Platform.Services.PreferenceService;
using App.Platform.Services.SettingsService;
using App.Platform.Utils;
using Xunit;

namespace Program.Tests.MemberBase
{
    /// <summary>
    /// Member.Frame's RateMe: after which successful bookings it asks, what Later and Rate now do.
    /// </summary>
    [Collection("Resolver")]
    public class RateMeTests : IDisposable
    {
        private readonly IDisposable _container;
        private readonly List<int> _asked = new List<int>();
        private readonly List<string> _opened = new List<string>();
        private readonly Queue<string> _answers = new Queue<string>();
        private int _bookings;

        public RateMeTests()
        {
            // Installs a minimal Xamarin.Forms platform unless one is already set.
            Platform.TestPlatformServices.Ensure();
            var localization = new Member.Base.Localization
            {
                RateMe = new RateMeLocalization { Title = "T", Text = "X", YesButton = "Rate now", LaterButton = "Later", NoButton = "No" }
            };
            var settings = new RateMeSettings();
            _container = TestRegistrator.Use(c =>
            {
                c.RegisterSingle<ILocalization>(localization);
                c.RegisterSingle(Fake<IBasePreferences>.Create(("get_RateMeSettings", _ => settings)));
                c.RegisterSingle(Fake<IRuntimeSettingsService>.Create(("get_StoreUrl", _ => "https://store.example/app")));
                c.RegisterSingle(Fake<IExtendedAlert>.Create(("DisplayAlert", _ =>
                {
                    _asked.Add(_bookings);
                    // A third prompt would find the queue empty and Dequeue would throw, so the
                    // test also fails if it asks more than twice.
                    return Task.FromResult(_answers.Dequeue());
                })));
                c.RegisterSingle(Fake<ILauncherService>.Create(("TryOpenAsync", args =>
                {
                    _opened.Add((string)args[0]);
                    return Task.FromResult(true);
                })));
            });
        }

        [Fact]
        public async Task It_asks_every_third_booking_then_every_fifth_after_later_and_never_after_rating()
        {
            var rateMe = new Member.Frame.RateMe();
            _answers.Enqueue("Later");
            _answers.Enqueue("Rate now");

            for (_bookings = 1; _bookings <= 15; _bookings++)
            {
                await rateMe.EventSuccessfullBooking();
            }

            // Asked at booking 3 and answered Later; asked again at 8, five bookings on, and
            // answered Rate now; never asked through booking 15.
            Assert.Equal(new[] { 3, 8 }, _asked);
            Assert.Equal(new[] { "https://store.example/app" }, _opened);
        }

        public void Dispose() => _container.Dispose();
    }
}
