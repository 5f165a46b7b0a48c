/*
 * Builds the settings menu as a vertical list of command rows, each opening one settings page or
 * flow. SetupControls creates the empty list. SetupLayout then appends a row for each feature
 * whose availability check passes, in a fixed order, and makes the list the page content. The
 * checks are read once while the layout is built, so a later change in session settings does not
 * add or remove rows.
 */
using App.Platform;
using App.Platform.Commands;
using App.Platform.Forms;
using App.Platform.Forms.CollectionItems;
using App.Platform.Forms.Helpers;
using App.Platform.Forms.Pages;
using App.Platform.Forms.Pages.Commitment;
using App.Platform.Ioc;
using App.Platform.Services.Navigation;
using App.Platform.Services.SettingsService;
using Brasalia.Core.Api.Models.Serialize.Club;
using Brasalia.Core.Api.Models.Serialize.Profile;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Member.Base.Pages.Settings
{
    [Provides(typeof(SettingsPage))]
    public class SettingsPage : AsyncContentPageWithIntent<EmptyIntent>
    {
        protected StackLayout SelectionList { get; set; }

        public SettingsPage()
        {
            Title = Localization.SettingsPage.Title;
        }

        protected override void SetupControls()
        {
            base.SetupControls();
            // SetupLayout adds every row to this list, so SetupControls has to run before it.
            SelectionList = new StackLayout();
            NavigableElementHelper.SetStyleClass(SelectionList, "SelectionList");
        }

        protected override void SetupLayout()
        {
            // Rows appear in the order of these checks: profile, billing, wallet, change password,
            // tutorial, preferences, permissions. Each sub-page is pushed with NavigateToAsync,
            // passing true.
            if (SettingsProfilePage.IsAvailable)
            {
                SelectionList.Children.Add(new CollectionCommandItem
                {
                    Label = Localization.SettingsPage.Profile.ToUpper(),
                    Command = new AsyncCommand((Func<Task>)(() => NavigationService.NavigateToAsync<SettingsProfilePage>(true)))
                });
            }
            if (SettingsBillingPage.IsAvailable)
            {
                SelectionList.Children.Add(new CollectionCommandItem
                {
                    Label = Localization.SettingsPage.Billing.ToUpper(),
                    Command = new AsyncCommand((Func<Task>)async delegate
                    {
                        await NavigationService.NavigateToAsync<SettingsBillingPage>(true);
                    })
                });
            }
            // Wallet settings come from the current club in the session. A missing club settings
            // object yields null, and the comparison below with true then skips the wallet row.
            WalletSettings walletSettings = Resolver.Resolve<IRuntimeSettingsService>().Session.CurrentClubSettings?.WalletSettings;
            if (walletSettings?.WalletEnabled == true)
            {
                SelectionList.Children.Add(new CollectionCommandItem
                {
                    Label = string.Format(Localization.SettingsWalletPage.TitleTemplate, walletSettings.WalletName).ToUpper(),
                    Command = new AsyncCommand((Func<Task>)async delegate
                    {
                        await NavigationService.NavigateToAsync<SettingsWalletPage>(true);
                    })
                });
            }
            if (SettingsChangePasswordPage.IsAvalaible)
            {
                SelectionList.Children.Add(new CollectionCommandItem
                {
                    Label = Localization.SettingsPage.ChangePassword.ToUpper(),
                    Command = new AsyncCommand((Func<Task>)async delegate
                    {
                        await NavigationService.NavigateToAsync<SettingsChangePasswordPage>(true);
                    })
                });
            }
            if (GlobalConfig.TutorialAssets != null)
            {
                SelectionList.Children.Add(new CollectionCommandItem
                {
                    Label = Localization.AppTutorial,
                    Command = new AsyncCommand((Func<Task>)async delegate
                    {
                        // The tutorial replaces the navigation root instead of being pushed. Once
                        // it reports its bool result, ShowRootPage brings back the application's
                        // normal root page.
                        Application app = Resolver.Resolve<App.Platform.Forms.Application>() as Application;
                        TutorialCommitmentPage tutorialCommitment = await NavigationService.SetRootAsync<TutorialCommitmentPage>();
                        await tutorialCommitment.WaitForResult<bool>();
                        app.ShowRootPage();
                    })
                });
            }
            if (SettingsPreferencesPage.IsAvailable)
            {
                SelectionList.Children.Add(new CollectionCommandItem
                {
                    Label = Localization.SettingsPage.Preferences.ToUpper(),
                    Command = new AsyncCommand((Func<Task>)async delegate
                    {
                        await NavigationService.NavigateToAsync<SettingsPreferencesPage>(true);
                    })
                });
            }
            // Permissions need both an available page and at least one linked client. A missing
            // profile or list makes the lifted comparison false, so no row is added.
            if (SettingsPermissionsPage.IsAvailable && Resolver.Resolve<IRuntimeSettingsService>().Session.CurrentUserProfile?.LinkedClients?.Count > 0)
            {
                SelectionList.Children.Add(new CollectionCommandItem
                {
                    Label = Localization.SettingsPage.Permissions.ToUpper(),
                    Command = new AsyncCommand((Func<Task>)async delegate
                    {
                        await NavigationService.NavigateToAsync<SettingsPermissionsPage>(true);
                    })
                });
            }
            base.Content = SelectionList;
        }

        /// <summary>
        /// Ends the user's session through the resolved user configuration service.
        /// </summary>
        protected void LogOut()
        {
            Resolver.Resolve<IUserConfigService>().LogOut();
        }
    }
}
