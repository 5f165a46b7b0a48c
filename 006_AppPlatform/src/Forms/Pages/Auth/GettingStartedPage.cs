/*
 * Welcome page with a background image and one button; pressing the button completes the page's
 * pending result with true. When a caller waits for the result and preferences hold a remembered
 * login, the page completes itself at once, so the welcome step is skipped. Controls are built in
 * SetupControls and placed in SetupLayout, so the layout step depends on them already existing.
 */
namespace App.Platform.Forms.Pages.Auth
{
    using App.Platform.Ioc;
    using Xamarin.Forms;
    using App.Platform.Services.PreferenceService;
    using App.Platform.Forms.Helpers;
	using BasePage = Pages.BaseAsyncContentPageWithIntent<EmptyIntent>;

    [Provides(typeof(GettingStartedPage))]
    public class GettingStartedPage : BasePage
    {
        protected Image ClubLogoImage;
        protected Grid PageLayout;

        protected override bool IsBottomTabBarEnabled => false;
        protected override bool UseSafeAreaOnPage => false;

        public Image BackgroundImageControl { get; set; }
        public Button GettingStartedButton { get; set; }
        public Button JoinButton { get; set; }
        public Image PoweredByBrasaliaImage { get; set; }
        
        protected override void SetupControls()
        {
            ClubLogoImage = new Image();
            NavigableElementHelper.SetStyleClass(ClubLogoImage, nameof(ClubLogoImage));

            BackgroundImageControl = new Image();
            NavigableElementHelper.SetStyleClass(BackgroundImageControl, "ImageBackgroundImage");

            GettingStartedButton = new Button
            {
                AutomationId = "StartedId",
                Text = Localization.GettingStartedPage.GettingStartedButtonText,
                StyleClass = new[] { "ButtonGettingStarted" },
                Command = new Command(GettingStartedButtonClick)
            };

            HideNavigationBar();
        }

        protected override void SetupLayout()
        {
            PageLayout = new Grid();
            NavigableElementHelper.SetStyleClass(PageLayout, nameof(PageLayout));
            PageLayout.Children.Add(BackgroundImageControl);
            PageLayout.Children.Add(GettingStartedButton);

            // The grid has no rows or columns, so both children share one cell and the button is
            // drawn over the background image.
            Content = PageLayout;
        }

        public override System.Threading.Tasks.Task<TResult> WaitForResult<TResult>()
        {
            // Taken before the remembered-login check, so the simulated click below completes the
            // same task that is returned.
            var tcs = base.WaitForResult<TResult>();
            
            if(Resolver.Resolve<IBasePreferences>().RememberMe != null)
                GettingStartedButtonClick();

            return tcs;
        }

        /// <summary>
        /// Shared by the button command and the automatic skip in WaitForResult; both report true.
        /// </summary>
        protected void GettingStartedButtonClick()
        {
            SetForResult(true);
        }
    }
}
