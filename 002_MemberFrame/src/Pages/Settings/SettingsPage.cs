/*
 * Extends the base settings menu with four entries, inserted after base.SetupLayout builds the
 * list: my schedule, client service packages, membership info in a cookie web view, and
 * transactions history.
 */
using App.Platform.Commands;
using App.Platform.Forms.CollectionItems;
using App.Platform.Ioc;
using Member.Base.Pages.ServicePackage;
using Member.Base.Pages.Settings;
using Member.Base.Pages.Web;
using Xamarin.Forms;

namespace Member.Frame.Pages.Settings
{
    [Provides(typeof(Base.Pages.Settings.SettingsPage))]
    public class SettingsPage : Base.Pages.Settings.SettingsPage
    {
        protected override void SetupLayout()
        {
            base.SetupLayout();
            
            // The inserts run in order from index 1 to 4, each landing right after the previous
            // one. The base's first entry stays on top, and the base entries from index 1 onward
            // shift down by four. The list needs at least one child, or Insert at index 1 throws.
            SelectionList.Children.Insert(1, new CollectionCommandItem
            {
                Label = Localization.SchedulePage.MyScheduleTitle,
                Command = new AsyncCommand(async() =>
                {
                    await NavigationService.NavigateToAsync<Base.Pages.Schedule.MySchedulePage>(true);
                })
            });
            
            SelectionList.Children.Insert(2, new CollectionCommandItem
            {
                Label = Localization.ClientServicePackagesPage.Title,
                Command = new Command(() =>
                {
                    // This Command starts the navigation without awaiting it, unlike the
                    // AsyncCommand entries.
                    NavigationService.NavigateToAsync<ClientServicePackagesPage>(true);
                })
            });
            SelectionList.Children.Insert(3, new CollectionCommandItem
            {
                Label = Localization.SettingsPage.MembershipInfo,
                Command = new Command(() =>
                {
                    // CookieWebViewPage gets its title and target address through the intent.
                    NavigationService.NavigateToAsync<CookieWebViewIntent, CookieWebViewPage>(new CookieWebViewIntent
                    {
                        Title = Localization.SettingsPage.MembershipInfo,
                        SourceUrl = "https://members.example/billing-app/"
                    }, true);
                })
            });
            
            SelectionList.Children.Insert(4, new CollectionCommandItem
            {
                Label = Localization.TransactionsHistoryPage.Title,
                Command = new AsyncCommand(async () => await NavigationService.NavigateToAsync<Base.Pages.Settings.TransactionsHistoryPage>(true))
            });
        }
    }
}
