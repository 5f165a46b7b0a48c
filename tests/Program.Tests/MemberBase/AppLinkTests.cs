/*
 * Checks which page AppLinkService picks for a link arriving from outside the app. Preferences,
 * navigation and configuration are fakes in a test container, and the runtime settings and dialog
 * service are fakes handed to the constructor. The chosen page type is captured when the service
 * hides its loading popup, and each test expects that to happen once, or not at all. Dispose
 * removes the test registrations for the next test in the "Resolver" collection.
 */
using System;
using System.Collections.Generic;

using App.Platform.Models.Settings;
using App.Platform.Services;
using App.Platform.Services.AppLinkService;
using App.Platform.Services.Navigation;
using App.Platform.Services.PreferenceService;
using App.Platform.Services.SettingsService;
using Brasalia.Core.Api;
using Member.Base.Pages.Feedback;
using Member.Base.Pages.Home;
using Member.Base.Pages.Schedule;
using Member.Base.Pages.ServicePackage;
using Member.Base.Pages.Settings;
using Member.Base.Pages.Trainers;
using Xunit;

using AppLinkService = Member.Base.Services.AppLinkService.AppLinkService;

namespace Program.Tests.MemberBase
{
    /// <summary>
    /// AppLinkService: the page a link from a push message or an e-mail opens.
    /// </summary>
    [Collection("Resolver")]
    public class AppLinkTests : IDisposable
    {
        /// <summary>
        /// Disposing this handle removes the test registrations from the resolver.
        /// </summary>
        private readonly IDisposable _container;

        private readonly List<Type> _opened = new List<Type>();
        private readonly ServiceCategories _serviceCategories = new ServiceCategories();
        /// <summary>
        /// This field is not readonly so a test can clear it; the fake reads the field on each
        /// call.
        /// </summary>
        private RememberMe _rememberMe = new RememberMe { Login = "member@club.example" };
        private readonly AppLinkService _service;

        public AppLinkTests()
        {
            _container = TestRegistrator.Use(c =>
            {
                // The fake returns whatever _rememberMe holds when it is called, so clearing the
                // field later in a test takes effect.
                c.RegisterSingle(Fake<IBasePreferences>.Create(("get_RememberMe", _ => _rememberMe)));
                c.RegisterSingle(Fake<INavigationService>.Create());
                c.RegisterSingle(Fake<IConfiguration>.Create(("get_UrlScheme", _ => "clubapp")));
            });

            var runtimeSettings = Fake<IRuntimeSettingsService>.Create(("get_ServiceCategories", _ => _serviceCategories));
            // The page is chosen while the loading popup shows; it is read as the popup hides.
            var dialogs = Fake<IDialogService>.Create(("HideLoadingPopup", _ =>
            {
                // At this point the service has already set Model, so this records the page it
                // chose.
                _opened.Add(_service.Model);
                return null;
            }));
            _service = new AppLinkService(runtimeSettings, dialogs);
        }

        private Type Open(string link)
        {
            _service.OpenLink(new AppLinkData { Link = new Uri(link) });
            // Assert.Single fails if the popup was hidden more than once or not at all.
            return Assert.Single(_opened);
        }

        [Theory]
        [InlineData("https://club.example/#/home/schedule/occurrences/42", typeof(OccurrencePage))]
        [InlineData("https://club.example/#/home/schedule/my_schedule", typeof(MySchedulePage))]
        [InlineData("https://club.example/#/home/schedule/index?date=2026-01-05", typeof(ClubSchedulePage))]
        [InlineData("https://club.example/#/home/service-categories/overview/7/trainer/9", typeof(TrainerPage))]
        [InlineData("https://club.example/#/home/settings/packages", typeof(ClientServicePackagesPage))]
        [InlineData("https://club.example/#/home/settings/packages/5", typeof(ClientServicePackagePage))]
        [InlineData("https://club.example/#/home/settings/permissions", typeof(SettingsPermissionsPage))]
        [InlineData("https://club.example/#/home/settings/profile/password", typeof(SettingsChangePasswordPage))]
        [InlineData("https://club.example/#/home/settings", typeof(SettingsPage))]
        [InlineData("https://club.example/#/home/feedback", typeof(FeedbackPage))]
        [InlineData("https://club.example/#/home", typeof(HomePage))]
        [InlineData("https://club.example/#/promotions/summer", null)]
        public void A_link_opens_its_page(string link, Type page)
        {
            // A link outside the home routes picks no page, so Model is null when the popup hides.
            Assert.Equal(page, Open(link));
        }

        [Fact]
        public void A_service_category_link_selects_that_category()
        {
            Assert.Equal(typeof(TrainersPage), Open("https://club.example/#/home/service-categories/overview/7/trainers"));
            // The category id in the link becomes the current service category.
            Assert.Equal(7, _serviceCategories.Current.Id);
        }

        [Fact]
        public void Without_a_remembered_member_a_link_opens_nothing()
        {
            // With no remembered member, the service neither shows nor hides the popup, and Model
            // stays null.
            _rememberMe = null;

            _service.OpenLink(new AppLinkData { Link = new Uri("https://club.example/#/home/feedback") });

            Assert.Empty(_opened);
            Assert.Null(_service.Model);
        }

        public void Dispose()
        {
            _container.Dispose();
        }
    }
}
