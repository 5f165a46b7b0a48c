/*
 * Adds a top-up button to the base wallet page that opens a TopUpPopup through the dialog service.
 */
using System.Threading.Tasks;
using App.Platform.Commands;
using App.Platform.Ioc;
using App.Platform.Services.SettingsService;
using Member.Base.Popups;
using Member.Base.Views;
using Xamarin.Forms;

namespace Member.Frame.Pages.Settings
{
    [Provides(typeof(Base.Pages.Settings.SettingsWalletPage))]
    public class SettingsWalletPage : Base.Pages.Settings.SettingsWalletPage
    {
        private Button _topUpButton;
        
        public SettingsWalletPage(IRuntimeSettingsService runtimeSettings) : base(runtimeSettings)
        {
        }
        
        protected override void SetupControls()
        {
            base.SetupControls();

            // The button is only created here; SetupLayout places it, so it must run after this
            // method.
            _topUpButton = new Button
            {
                StyleClass = new []{"TopUpNowButton"},
                Text = "TOP UP NOW",
                CornerRadius = 25,
                Command = new AsyncCommand(TopUpClicked)
            };
        }

        private async Task TopUpClicked()
        {
            var popup = new TopUpPopup();
            await DialogService.PushPopup(popup);
        }

        protected override void SetupLayout()
        {
            base.SetupLayout();
            
            // The button is placed in column 0, row 4 only when the base content is a Grid; with
            // any other content it is never shown.
            if (Content is Grid layout)
            {
                layout.Children.Add(_topUpButton, 0, 4);
            }
        }
    }
}
