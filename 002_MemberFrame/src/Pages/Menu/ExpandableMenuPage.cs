/*
 * Builds the side-menu entries for this app and is registered through Provides as the MenuPage in
 * place of the base expandable menu. SetupMenuItems puts together home, booking, development,
 * payment, shop, blog and trainers items in a single list and then assigns it to ItemsList.
 * SetupBookingItem supplies the timetable submenu. Its two entries both open ClubSchedulePage as
 * the detail page and differ only in the default location ids they pass.
 */
using System.Collections.Generic;
using System.Linq;
using App.Platform.Extensions;
using App.Platform.Ioc;
using App.Platform.Localization;
using App.Platform.Services.AnalyticsService;
using App.Platform.Services.SettingsService;
using Member.Base.Api.Models;
using Member.Base.Pages;
using Member.Base.Pages.Menu;
using Member.Base.Services;
using Brasalia.Core.Api;
using Xamarin.Forms;


using Member.Base.Pages.Web;
using static Member.Base.Views.Submenu;

using Member.Base.Pages.Schedule;
using Member.Base.Cells;
using App.Platform.Forms.Pages;

using Member.Frame.Pages.HowToPay;
using Member.Base.Pages.Home;
using Member.Base.Api.Models.Trainers;
using Member.Base.Pages.Trainers;

namespace Member.Frame.Pages.Menu
{
    [Provides(typeof(MenuPage))]
    public class ExpandableMenuPage : Member.Base.Pages.Menu.ExpandableMenuPage
    {

        protected override void  SetupMenuItems()
        {
            List<Item> items = new List<Item>()
            {
                new PageItem<HomePage>()
                {
                    Title = Localization.HomePage.Title,
                },

                SetupBookingItem(),
                (Item)SetupMyDevelopmentItem(),

                new PageItem<HowToPayPage>()
                {
                    Title = "HOW TO PAY",
                },

                new ExternalBrowserMenuItem("https://studio-shop.example")
                {
                    Title = "SHOP",
                },

                new PageItem<CookieWebViewIntent,CookieWebViewPage>(null, new CookieWebViewIntent()
                {
                    Title = "BLOG",
                    SourceUrl = "https://studio.example/blog",
                })
                {
                    Title = "BLOG",
                },
                new PageItem<TrainersPage>()
                {
                    Title = Localization.TrainersPage.Title,
                },

            };
            // Null entries are removed here, so any setup helper that returns null simply leaves
            // its item out of the menu.
            ItemsList = items.Where(x => x != null).ToList();
        }

        protected  override Item SetupBookingItem() 
        {


            // The submenu item takes MenuCell.RestorePreviousState in its constructor, and its
            // Entries collection holds the child rows added below.
            var schedule = new Member.Base.Pages.Menu.SubmenuItem(MenuCell.RestorePreviousState)
            {
                Title = "TIMETABLE",
            };

            schedule.Entries.Add(new Member.Base.Views.Submenu.SubmenuItem()
            {
                Title = "STUDIOS",
 
                Command = new Command(() =>
                {
                    // The setup callback is handed the ClubSchedulePage instance, so
                    // DefaultLocation is set on the page being shown.
                    NavigationService.SetDetailPage<ClubSchedulePage>((page) =>
                    {
                        page.DefaultLocation = new long[] { 1, 5, 13, 19, 23, 27, 33, 45 };
                        //set default search filter
                    });
                })
            });

            schedule.Entries.Add(new Member.Base.Views.Submenu.SubmenuItem()
            {
                Title = "LIVESTREAM",
                Command = new Command(() =>
                {
                    NavigationService.SetDetailPage<ClubSchedulePage>((page) =>
                    {
                        // This is the same page as STUDIOS, configured with a single location id
                        // instead of the list.
                        page.DefaultLocation = new long[] { 11,  };
                        //set default search filter
                    });
                })
            });
            return schedule;

        }

    }
}
