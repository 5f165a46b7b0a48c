/*
 * Facebook version of the social page. It labels the bottom bar with the localized Facebook title
 * and loads the current club's Facebook URL into the shared web view each time the page appears.
 */
using App.Platform.Forms.Controls.BottomToolbars;
using App.Platform.Ioc;
using App.Platform.Localization;
using App.Platform.Services.SettingsService;
using App.Platform.Utils;
using Brasalia.Core.Api.Models.Serialize.Club;
using Xamarin.Forms;

namespace App.Platform.Forms.Pages.Social
{
    [Provides(typeof(FacebookPage))]
    public class FacebookPage : SocialPage
    {
        protected override void SetupBottomBar()
        {
            // SocialName is set before the base call, which builds the toolbar that reads its
            // current value from SocialName.
            SocialName = Resolver.Resolve<ILocalization>().FacebookTitle;
            base.SetupBottomBar();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Any exception from the settings lookup is swallowed, and the web view keeps whatever
            // source it had.
            try
            {
                WebView.Source = Resolver.Resolve<IRuntimeSettingsService>().Session.CurrentClubSettings.FacebookUrl;
            }
            catch
            {
                // ignored
            }
        }
    }
}
