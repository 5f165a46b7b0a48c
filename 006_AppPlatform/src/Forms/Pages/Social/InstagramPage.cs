/*
 * Instagram version of the social page. It titles the bottom bar with the localized Instagram name
 * and loads the club's Instagram URL into the web view whenever the page appears.
 */
using App.Platform.Ioc;
using App.Platform.Localization;
using App.Platform.Services.SettingsService;

namespace App.Platform.Forms.Pages.Social
{
    [Provides(typeof(InstagramPage))]
    public class InstagramPage : SocialPage
    {
        protected override void SetupBottomBar()
        {
            SocialName = Resolver.Resolve<ILocalization>().InstagramTitle;
            base.SetupBottomBar();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // There is no try/catch here, so an exception from the settings lookup propagates out
            // of OnAppearing.
            WebView.Source = Resolver.Resolve<IRuntimeSettingsService>().Session.CurrentClubSettings.InstagramUrl;
        }
    }
}
