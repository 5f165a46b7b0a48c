/*
 * A bottom bar whose left button opens a submenu of social pages, built from the current club's
 * settings. Each entry gets a command that either replaces the detail page or switches to the
 * page, depending on GlobalConfig.IsSocialsOnMenuLayout.
 */
using System;
using System.Windows.Input;
using App.Platform;
using App.Platform.Commands;
using App.Platform.Forms;
using App.Platform.Forms.Pages;
using App.Platform.Forms.Pages.Social;
using App.Platform.Ioc;
using App.Platform.Services.Navigation;
using App.Platform.Services.SettingsService;
using Member.Base.Pages.ServicePackage;
using Xamarin.Forms;

namespace Member.Base.Views
{
    public class SocialBottomToolbar : BottomToolbar
    {
        public INavigation navigation;

        /// <summary>
        /// Both base commands are null, which hides both buttons. The left button is then given the
        /// menu command and shown again.
        /// </summary>
        public SocialBottomToolbar(INavigation navigation) : base(null, null)
        {
            this.navigation = navigation;
            LeftButton.Command = new Command(ShowBottomMenu);
            LeftButton.IsVisible = true;
        }

        protected async void ShowBottomMenu()
        {

            // Entries are rebuilt on every tap, so changes to club settings show up the next time
            // the menu opens.
            var submenu = new Submenu();

            var clubDetails = Resolver.Resolve<IRuntimeSettingsService>().Session.CurrentClubSettings;

            // The Facebook entry is added only when the club has a non-blank Facebook URL.
            if (!string.IsNullOrWhiteSpace(clubDetails.FacebookUrl))
            {
                submenu.Entries.Add(new Submenu.SubmenuItem
                    {
                        Title = Resolver.Resolve<Localization>().FacebookPage.Title,
                        Command = GetNavigationCommand<FacebookPage>(),
                        StyleClass = "SubmenuItemsButton"
                    });
            }

            // The same rule applies to Instagram, using the Instagram URL.
            if (!string.IsNullOrWhiteSpace(clubDetails.InstagramUrl))
            {
                submenu.Entries.Add(new Submenu.SubmenuItem
                {
                    Title = Resolver.Resolve<Localization>().InstagramPage.Title,
                    Command = GetNavigationCommand<InstagramPage>(),
                    StyleClass = "SubmenuItemsButton"
                });
            }

            if (!string.IsNullOrWhiteSpace(clubDetails.InstagramUrl))
            {
                submenu.Entries.Add(new Submenu.SubmenuItem
                {
                    Title = Resolver.Resolve<Localization>().TwitterPage.Title,
                    Command = GetNavigationCommand<TwitterPage>(),
                    StyleClass = "SubmenuItemsButton"
                });
            }

            // If no condition matched, the submenu is shown with no entries.
            await submenu.ShowAsync();
        }

        /// <summary>
        /// The layout flag is read when the command runs, not when the menu is built.
        /// </summary>
        private ICommand GetNavigationCommand<TPage>() where TPage : App.Platform.Forms.Pages.ContentPage
        {
            return new AsyncCommand(
                async () =>
                {
                    var navigationService = Resolver.Resolve<INavigationService>();
                    if (GlobalConfig.IsSocialsOnMenuLayout)
                    {
                        navigationService.SetDetailPage<TPage>();
                    }
                    else
                    {
                        await navigationService.SwitchToAsync<TPage>();
                    }
                });
        }
    }
}
