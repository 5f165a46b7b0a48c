/*
 * Replaces the platform login page through the Provides registration. It reuses the member base
 * login page, but supplies a fixed test account, skips the start animation and hides the
 * powered-by logo.
 */
using App.Platform.Ioc;
using Member.Base.Pages.Auth;

namespace Member.Frame.Pages.Auth
{
    [Provides(typeof(App.Platform.Forms.Pages.Auth.LoginPage))]
    public class LoginPage : Member.Base.Pages.Auth.LoginPage
    {
        protected override string TestUserAccount => "testuser@studio.example";

        protected override void SetupControls()
        {
            base.SetupControls();
        }


        protected override void ApplyStartAnimation()
        {
            // Returning without calling the base skips whatever start animation the base page
            // would run.
            return; //Disable
        }

        protected override bool ShowPoweredByBrasaliaLogo => false;
    }
}
