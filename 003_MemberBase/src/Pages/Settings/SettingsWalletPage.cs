/*
 * Shows the user's first wallet, with its balance, expiry date and an on/off switch, and writes
 * switch changes to the profile. SetupControls creates the labels with generic wallet wording, and
 * SetupLayout places them in a grid. LoadPageAsync fetches the wallets and fills the labels from
 * the first one. The switch state lives in the session's current user profile from the injected
 * runtime settings. LoadPageAsync and the toggle handler share that state; the handler updates it
 * at once and reverts it if the profile update fails.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Member.Base.Api.Controllers.Users;
using Member.Base.Api.Models.Serialize.Wallet;
using Member.Base.Api.Models.Serialize.Users.Wallets;
using App.Platform.Forms.Controls;
using App.Platform.Forms.Pages;
using App.Platform.Ioc;
using App.Platform.Services.SettingsService;
using App.Platform.Utils;
using Brasalia.Core.Api.Models.Profile.Update;
using Xamarin.Forms;
using App.Platform.Api.Controllers.Users;
using App.Platform.Forms.Helpers;
using App.Platform.Forms;
using Brasalia.Core.Api;
using ProfileController = App.Platform.Api.Controllers.Users.ProfileController;

namespace Member.Base.Pages.Settings
{
    [Provides(typeof(SettingsWalletPage))]
    public class SettingsWalletPage : AsyncContentPageWithIntent<EmptyIntent>
    {
        #region Controls
        private Label _balanceLabel;
        private Label _balanceValueLabel;
        private Label _balanceExpireLabel;
        private Label _balanceExpireValueLabel;
        private Label _walletNameLabel;
        private ExtendedSwitch _walletStatus;
        #endregion

        #region Properties
        protected override bool UseSafeAreaOnPage => true;

        #endregion

        #region Private fields
        private Member.Base.Api.Models.Serialize.Wallet.Index _wallet;
        /// <summary>
        /// Belongs to the latest profile update still in flight; each new toggle cancels the
        /// previous request before starting another.
        /// </summary>
        private CancellationTokenSource _cts;
        private IRuntimeSettingsService _runtimeSettings;
        #endregion

        public SettingsWalletPage(IRuntimeSettingsService runtimeSettings)
        {
            _runtimeSettings = runtimeSettings;
        }

        protected override void SetupControls()
        {
            // sanity
            base.SetupControls();

            // Title and subtitle
            Title = string.Format(Localization.SettingsWalletPage.TitleTemplate, Localization.SettingsWalletPage.Wallet).ToUpper();

            _balanceLabel = new Label
            {
                Text = string.Format(Localization.SettingsWalletPage.BalanceTemplate, Localization.SettingsWalletPage.Wallet)
            };
            _balanceLabel.SetStyleClass("LeftLabel");

            _balanceValueLabel = new Label();
            _balanceValueLabel.SetStyleClass("RightLabel");

            _balanceExpireLabel = new Label
            {
                Text = Localization.SettingsWalletPage.BalanceWillExpireOn
            };
            _balanceExpireLabel.SetStyleClass("LeftLabel");

            _balanceExpireValueLabel = new Label();
            _balanceExpireValueLabel.SetStyleClass("RightLabel");

            _walletNameLabel = new Label {
                Text = string.Format(Localization.SettingsWalletPage.DefaultWalletTemplate, Localization.SettingsWalletPage.Wallet)
            };
            _walletNameLabel.SetStyleClass("LeftLabel");

            _walletStatus = new ExtendedSwitch { HorizontalOptions = LayoutOptions.End };
            // Switch changes go to the same handler that LoadPageAsync calls directly for disabled
            // wallets.
            _walletStatus.Toggled += WalletStatusSwitchOnToggled;
        }

        protected override void SetupLayout()
        {
            base.SetupLayout();
            Grid gridLayout = new Grid();
            gridLayout.SetStyleClass("PageLayout");

            // Added without a position, so it sits in row 0, column 0; it is hidden when the
            // header template text is empty.
            gridLayout.Children.Add(new Label
            {
                StyleClass = new []
                {
                    "WalletHeaderLabel"
                },
                IsVisible = !string.IsNullOrEmpty(Localization.SettingsWalletPage.HeaderTemplate),
                Text = Localization.SettingsWalletPage.HeaderTemplate
            });

            // Each label shares a cell in column 0, rows 1 to 3, with its value or the switch. The
            // two in a pair differ only in style class, or for the switch in its End alignment.
            gridLayout.Children.Add(_balanceLabel, 0, 1);
            gridLayout.Children.Add(_balanceValueLabel, 0, 1);

            gridLayout.Children.Add(_balanceExpireLabel, 0, 2);
            gridLayout.Children.Add(_balanceExpireValueLabel, 0, 2);

            gridLayout.Children.Add(_walletNameLabel, 0, 3);
            gridLayout.Children.Add(_walletStatus, 0, 3);

            Content = gridLayout;
        }
        protected override async Task LoadPageAsync()
        {

            var response = await new WalletsController().IndexAsync();
            if (response.IsSuccessStatusCode)
            {
                // Only the first wallet is shown. On a failed response or an empty list, _wallet
                // stays null and the labels keep their generic text.
                _wallet = response.Wallets.FirstOrDefault();
            }

            if (_wallet != null)
            {
                Title = string.Format(Localization.SettingsWalletPage.TitleTemplate, _wallet.Name).ToUpper();
                _balanceLabel.Text = string.Format(Localization.SettingsWalletPage.BalanceTemplate, _wallet.Name);
                _balanceValueLabel.Text = MoneyHelper.GetPrettyPrice(_wallet.WalletBalance);
                // A null expiry leaves the value label empty.
                _balanceExpireValueLabel.Text = _wallet.ExpiresAt?.ToString("dd MMMM yyyy");
                _walletNameLabel.Text = string.Format(Localization.SettingsWalletPage.DefaultWalletTemplate, _wallet.Name.ToUpper());

                // Switch handling reads and writes WalletEnabled on the session profile, so it is
                // skipped when there is no profile.
                if (_runtimeSettings.Session.CurrentUserProfile != null)
                {
                    if (_wallet.Disabled)
                    {
                        // A disabled wallet locks the switch and forces WalletEnabled off through
                        // the handler, which sends an update only if the stored value was not
                        // already false.
                        _walletStatus.IsEnabled = false;
                        WalletStatusSwitchOnToggled(false);
                    }
                    
                    // Only an explicit true turns the switch on.
                    _walletStatus.IsToggled = _runtimeSettings.Session.CurrentUserProfile.WalletEnabled == true;
                }
            }
        }
        /// <summary>
        /// Stores the new value in the session profile at once, sends the whole profile as an
        /// update, and restores the opposite value if the response is not successful. The early
        /// return skips the request when the switch reports the value already stored.
        /// </summary>
        private async void WalletStatusSwitchOnToggled(bool value)
        {
            if (_runtimeSettings.Session.CurrentUserProfile.WalletEnabled == value)
                return;
            
            _runtimeSettings.Session.CurrentUserProfile.WalletEnabled = value;

            // Cancels an update still running from an earlier toggle, so that only the newest
            // request is pending.
            _cts?.Cancel();
            _cts = new CancellationTokenSource();
            var request = new Request
            {
                User = _runtimeSettings.Session.CurrentUserProfile
            };
            var responce = await new ProfileController().UpdateAsync(request, _cts);
            // The opposite of the requested value is the value before this toggle, because the
            // early return guaranteed the two differed.
            if (responce.IsSuccessStatusCode == false)
                _runtimeSettings.Session.CurrentUserProfile.WalletEnabled = !value;
        }
    }
}
