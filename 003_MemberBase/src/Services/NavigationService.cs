/*
 * Builds the bottom tab bar from the primary custom buttons in the runtime settings and maps each
 * button's section to a page type. Tapping a tab sets the shared current service category, builds
 * a Lookup intent for workout pages, and shows the page as the detail page. Back handling is
 * overridden: commitment pages swallow the back press, and a lone root page inside a flyout goes
 * back to Home. The class also supplies the flyout menu page.
 */
using Member.Base.Pages.Home;
using Member.Base.Pages.Menu;
using Xamarin.Forms;
using App.Platform;
using App.Platform.Forms.Pages;
using App.Platform.Models;
using App.Platform.Services.Navigation;
using System.Threading.Tasks;
using System;
using Brasalia.Core.Api.Models.Serialize.Club;
using App.Platform.Ioc;
using App.Platform.Services.PreferenceService;
using App.Platform.Forms.Pages.Commitment;
using App.Platform.Forms.Pages.Stopwatch;
using App.Platform.Services.SettingsService;
using System.Linq;
using Member.Base.Pages.Services;
using Member.Base.Pages.Workouts;
using Brasalia.Core.Api.Models.Serialize.MobileApplicationSection;
using Member.Base.Pages.Trainers;
using Member.Base.Pages.Announcement;
using Member.Base.Pages.Schedule;
using Member.Base.Pages.ServicePackage;
using Brasalia.Core.Api.Models.Serialize.MobileApplicationButton;

namespace Member.Base.Services
{
    public class NavigationService : App.Platform.Services.Navigation.NavigationService
    {

        /// <summary>
        /// Completes at once; this override does no startup work.
        /// </summary>
        public override async Task InitializeAsync()
        {
        }

        public override void InitializeBottomTabs()
        {
            var appSettings = Resolver.Resolve<IRuntimeSettingsService>();

            // Keeps only Primary buttons, sorted by Position in ascending order. The result is
            // null when the settings service, its AppSettings or CustomButtons is null.
            var buttons = appSettings?.AppSettings?.CustomButtons?
                .Where(x => x.Button == Brasalia.Core.Api.Models.Serialize.MobileApplicationSection.Button.Primary)?.OrderBy(x => x.Position)?.ToArray();

            
            // No tabs are built when the global flag turns the bar off or there are no primary
            // buttons, so Tabs keeps whatever value it already had.
            if (!GlobalConfig.EnableTabsBar || buttons == null || buttons.Length < 1)
                return;

            Tabs = new TabItemModel[buttons.Length];

            for (int i = 0; i < buttons.Length; i++)
            {
                var button = buttons[i];

                // Resolved once per button while the tabs are built, not on each tap. It can be
                // null for sections that GetTabPage does not map.
                var tabPageType = GetTabPage(button.Section, button.AreaSection);

                TabItemModel item = new TabItemModel()
                {
                    Title = button.Title,
                    Icon = button.ButtonIconUrl,
                    Command = new Command(obj =>
                    {
                        Object intent = null;

                        // Each tap overwrites the shared current service category with this
                        // button's category before navigating.
                        appSettings.ServiceCategories.Current = button.ServiceCategory;

                        if (tabPageType == typeof(WorkoutCategoriesPage))
                        {
                            // Workout pages get a Lookup whose Id is the current club settings id,
                            // or -1 when there are no club settings, and whose Title is the button
                            // title. Every other page gets a null intent.
                            intent = new Lookup
                            {
                                Id = appSettings.Session.CurrentClubSettings?.Id ?? -1,
                                Title = button.Title
                            };
                        }

                        // The command parameter is looked up in Tabs. If it is not one of the tab
                        // items, IndexOf returns -1.
                        CurrentTabIndex = Array.IndexOf(Tabs, obj);
                        SetDetailPage<object, App.Platform.Forms.Pages.ContentPage>(tabPageType, null, intent);
                        // Reset to -1 once SetDetailPage returns, so the index holds the tapped
                        // tab only during that call.
                        CurrentTabIndex = -1;
                    })
                };

                Tabs[i] = item;
            }
        }



        /// <summary>
        /// Maps a section to a page type. Area picks Stopwatch, Workout or Announcement from the
        /// sub-section. Area with no sub-section or an unlisted sub-section gives null, and so does
        /// any section not listed in the switch.
        /// </summary>
        private Type GetTabPage(Section section, AreaSection? areaSection)
        {
            Type type = null;

            switch (section)
            {
                case Section.Services:
                    type = typeof(ServicesPage);
                    break;
                case Section.ServicePackages:
                    type = typeof(ServicePackagesPage);
                    break;
                case Section.Schedule:
                    type = typeof(ClubSchedulePage);
                    break;
                case Section.Trainers:
                    type = typeof(TrainersPage);
                    break;
                case Section.Area:

                    if (areaSection.HasValue)
                    {
                        switch (areaSection)
                        {
                            case AreaSection.Stopwatch:
                                type = typeof(StopwatchPage);
                                break;
                            case AreaSection.Workout:
                                type = typeof(WorkoutCategoriesPage);
                                break;
                            case AreaSection.Announcement:
                                type = typeof(AnnouncementCategoriesPage);
                                break;
                        }
                    }
                   
                    break;
                case Section.Home:
                    type = typeof(HomePage);
                    break;
                case Section.MySchedule:
                    type = typeof(MySchedulePage);
                    break;
            }

            return type;
        }

        public override bool OnBackButtonPressed()
        {
            // Returning true consumes the back press, so the back button cannot leave a commitment
            // page.
            if (TopPage is BaseCommitmentPage)
                return true; 

            // With a flyout root, no modal and only one page on the stack, back returns to Home
            // instead of leaving the app.
            if (Application.Current.MainPage is FlyoutPage && MainNavigation.ModalStack.Count == 0 &&
                MainNavigation.NavigationStack.Count == 1 && !(TopPage is HomePage))
            {
                SetDetailPage<HomePage>();
                return true;
            }

            return base.OnBackButtonPressed();
        }

        protected override Page GetMenuPage()
        {
            var page =  Resolver.Resolve<MenuPage>();
            // The resolved menu page is given a null intent before it is returned.
            page.SetIntent(null);

            return page;
        }

    }
}
