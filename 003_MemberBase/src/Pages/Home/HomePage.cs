/*
 * Shows the home screen: it sets the localized title and an empty back-button title for pages
 * pushed on top of it. Each time the page appears, it reloads the next occurrence if an occurrence
 * view is set. On the first appearance in the process, it asks the resolved application to check
 * for a new version.
 */
using App.Platform.Forms.Pages;
using App.Platform.Ioc;
using Member.Base.Views;
using Brasalia.Core.Api.Models;
using Version = System.Version;
using App.Platform.Forms;
using Brasalia.Core.Api.Models.Serialize.Club;
using Member.Base.Pages.Settings;
using Xamarin.Forms;
using NavigationPage = Xamarin.Forms.NavigationPage;

namespace Member.Base.Pages.Home
{
    [XamlRef("HomePage"), Provides(typeof(HomePage))]
    public class HomePage : AsyncContentPageWithIntent<EmptyIntent>
    {
        protected HomePageOccurrenceView OccurrenceView { get; set; }

        /// <summary>
        /// Static, so one check covers every HomePage instance for the life of the process.
        /// </summary>
        private static bool _versionChecked;
        
        protected override void SetupUI()
        {
            Title = Localization.HomePage.Title;
            NavigationPage.SetBackButtonTitle(this, "");
            base.SetupUI();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            if (OccurrenceView != null)
            {
                await OccurrenceView.LoadNextOccurrence();
            }
            if (!_versionChecked)
            {
                // The flag is set before the await, so an appearance during a slow check does not
                // start a second one.
                _versionChecked = true;
                await ((Application) Resolver.Resolve<App.Platform.Forms.Application>()).CheckForNewVersion();
            }
        }
    }
}
