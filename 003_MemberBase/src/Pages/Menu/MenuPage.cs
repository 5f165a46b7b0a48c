/*
 * Builds the side menu: a vertical list of rows from ItemsList, an optional version label, and
 * logout and settings buttons that subclasses place in their layout. Subclasses fill ItemsList in
 * SetupMenuItems, which runs inside SetupControls before the list is bound. They use the builders
 * here, which read runtime settings or the session and return a PageItem that opens one page, a
 * SubmenuItem that shows an overlay of entries, or null when there is nothing to show. Tapping a
 * row makes it the only selected item and runs its command.
 */
using App.Platform.Forms.Helpers;
using App.Platform.Forms.Pages;
using App.Platform.Ioc;
using App.Platform.Services;
using App.Platform.Services.Navigation;
using App.Platform.Services.SettingsService;
using Brasalia.Core.Api.Models.MobileApplications.Settings;
using Brasalia.Core.Api.Models.Serialize.Club;
using Brasalia.Core.Api.Models.Serialize.ContentProviderCategory;
using Brasalia.Core.Api.Models.Serialize.MobileApplicationSection;
using Brasalia.Core.Api.Models.Serialize.MobileApplicationWorkout;
using Member.Base.Cells;
using Member.Base.Pages.Announcement;
using Member.Base.Pages.Schedule;
using Member.Base.Pages.Settings;
using Member.Base.Pages.Shop;
using Member.Base.Pages.Workouts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Brasalia.Core.Api.Models.Serialize.ServiceCategory;
using Member.Base.Pages.ServicePackage;
using Xamarin.Forms;
using App.Platform.Forms.Pages.Stopwatch;
using Xamarin.Essentials;
using Button = Xamarin.Forms.Button;
using ContentPage = App.Platform.Forms.Pages.ContentPage;
using Index = Brasalia.Core.Api.Models.Serialize.MobileApplicationWorkout.Index;
using Section = Brasalia.Core.Api.Models.Serialize.MobileApplicationSection.Section;
using WorkoutButton = Brasalia.Core.Api.Models.Serialize.MobileApplicationWorkout.Button;

namespace Member.Base.Pages.Menu
{
    public partial class MenuPage : AsyncContentPageWithIntent<EmptyIntent>
    {
        /// <summary>
        /// Bound to MainList in SetupControls. It is a plain List, not an observable collection, so
        /// its rows should be in place before binding.
        /// </summary>
        protected List<Item> ItemsList { get; set; } = new List<Item>();
        protected override bool IsBottomTabBarEnabled => false;
        protected override bool UseSafeAreaOnPage => true;
        /// <summary>
        /// Subclasses return false to skip creating VersionLabel; SetupLayout then leaves it out
        /// too.
        /// </summary>
        protected virtual bool IsShowVersion => true;
        protected StackLayout MainList { get; set; }
        protected Label VersionLabel { get; set; }
        protected Button SettingsButton { get; set; }
        protected Button LogoutButton { get; set; }

        protected override void SetupControls()
        {
            Title = "Menu";
            HideNavigationBar();

            MainList = new StackLayout();
            MainList.SetStyleClass("MainListView");

            // Runs before the template and source are bound, so the list already holds every row
            // when the layout first builds them.
            SetupMenuItems();

            // GetItemView is called once per row. The row's Item becomes that view's binding
            // context, so Title and the tap parameter bind to it.
            DataTemplate rowTemplate = new DataTemplate(GetItemView);
            BindableLayout.SetItemTemplate(MainList, rowTemplate);
            BindableLayout.SetItemsSource(MainList, ItemsList);

            //version
            if (IsShowVersion)
            {
                // Version and build come from VersionTracking and are passed as the first and
                // second arguments of the localized format.
                var versionString = VersionTracking.CurrentVersion;
                var buildString = VersionTracking.CurrentBuild;

                VersionLabel = new Label
                {
                    StyleClass = new List<string>() { "Version" },
                    Text = String.Format(Localization.MenuPage.VersionLabelFormat, versionString, buildString)
                };

                // A base URL containing "staging" or "ngrok" gets " - DEMO" appended to the
                // version text.
                var url = Resolver.Resolve<IConfiguration>().BaseUrl;
                if (url.Contains("staging") || url.Contains("ngrok"))
                {
                    VersionLabel.Text += " - DEMO";
                }
            }

            //logout button
            LogoutButton = new Button
            {
                Text = Localization.MenuPage.LogoutButton,
                StyleClass = new List<string>() { "LogoutButton" },
                Command = new Command(() =>
                {
                    // Logout is left entirely to the user config service; the menu keeps no login
                    // state of its own.
                    Resolver.Resolve<IUserConfigService>().LogOut();
                })
            };

            SettingsButton = new Button
            {
                Text = Localization.MenuPage.SettingsButton,
                StyleClass = new List<string>() { "SettingsButton" },
                Command = new Command(() =>
                {

                    // Uses the same SetDetailPage navigation call that the menu rows use.
                    NavigationService.SetDetailPage<SettingsPage>();
                })
            };
        }

        /// <summary>
        /// Fills ItemsList; the menu pages of the apps add their rows here.
        /// </summary>
        protected virtual void SetupMenuItems()
        {
        }

        /// <summary>
        /// Builds one row view: a BoxView used only for styling, then a label bound to the item's
        /// Title, with a tap recognizer whose parameter is the whole bound Item.
        /// </summary>
        private View GetItemView()
        {
            StackLayout layout = new StackLayout();
            layout.SetStyleClass("ItemContainer");
            Label titleLabel = new Label();
            titleLabel.SetStyleClass("ItemTitle");
            titleLabel.SetBinding(Label.TextProperty, "Title");
            BoxView itemBoxView = new BoxView();
            itemBoxView.SetStyleClass("ItemBoxView");
            TapGestureRecognizer tap = new TapGestureRecognizer();
            // Binding path "." passes the row's binding context, the Item itself, as the command
            // parameter.
            tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
            tap.Command = new Command((o) =>
            {
                // Parameters that are not an Item are ignored.
                if (o is Item item)
                {
                    // Clears every selection first, so exactly one row is selected after the tap;
                    // the row's own command then runs with a null parameter.
                    foreach (Item itm in ItemsList)
                    {
                        itm.IsSelected = false;
                    }
                    item.IsSelected = true;
                    item.Command.Execute(null);
                }
            });
            layout.Children.Add(itemBoxView);
            layout.Children.Add(titleLabel);
            layout.GestureRecognizers.Add(tap);
            return layout;
        }

        /// <summary>
        /// Stacks the list and, when enabled, the version label in its own inner stack. The logout
        /// and settings buttons are created but not placed here; subclasses such as ModernMenuPage
        /// place them.
        /// </summary>
        protected override void SetupLayout()
        {
            Content = new StackLayout
            {
                Children = { MainList }
            };

            if (IsShowVersion)
            {
                ((StackLayout)Content).Children.Add(new StackLayout
                {
                    Children =
                        {
                            VersionLabel
                        }
                });
            }
        }

        /// <summary>
        /// Returns null when the app settings have no sections, or the section is absent or has no
        /// categories. With one category and useSubmenuItemOnly false, it returns a PageItem that
        /// opens TPage and makes that category current. Otherwise, for example with three
        /// categories, it returns a SubmenuItem with three entries, each opening TPage with its own
        /// category as current.
        /// </summary>
        protected Item PageItemWithServiceCategories<TPage>(Section section, string title,
            bool useSubmenuItemOnly = false) where TPage : ContentPage
        {
            Item item = null;
            List<Brasalia.Core.Api.Models.Serialize.MobileApplicationSection.Index> sections = Resolver.Resolve<IRuntimeSettingsService>().AppSettings.Sections;
            if (sections != null)
            {
                List<Brasalia.Core.Api.Models.Serialize.ServiceCategory.Index> categories = sections
                    .FirstOrDefault(x => x.Section == section)
                    ?.ServiceCategories;

                // The null-conditional comparison is false both when the section is not found and
                // when its list is null, so both cases fall through to the null return.
                if (categories?.Count > 0)
                {
                    if (categories.Count == 1 && !useSubmenuItemOnly)
                    {
                        var serviceCategory = categories.First();

                        // The category is made current through the callback handed to navigation,
                        // not when the row is built.
                        item = new PageItem<TPage>(callback: page =>
                            Resolver.Resolve<IRuntimeSettingsService>().ServiceCategories.Current = serviceCategory)
                        {
                            Title = title
                        };
                    }
                    else
                    {
                        item = new SubmenuItem(MenuCell.RestorePreviousState)
                        {
                            Title = title,
                            Entries = categories.Select(x => new Member.Base.Views.Submenu.SubmenuItem()
                            {
                                Title = x.NameInMemberApp,
                                Command = new Command(() =>
                                {
                                    // Each entry captures its own category x, so tapping an entry
                                    // sets that entry's category.
                                    NavigationService.SetDetailPage<TPage>(callback: page =>
                                        Resolver.Resolve<IRuntimeSettingsService>().ServiceCategories.Current = x);
                                })
                            }).ToList()
                        };
                    }
                }
                else
                    return null;
            }

            return item;
        }

        /// <summary>
        /// Groups workouts, announcements and stopwatch. A button is shown unless a settings entry
        /// for it exists with Visible false; a missing entry counts as visible. No visible buttons
        /// give null, one gives a row carrying that button's title and command, and two or three
        /// give a submenu.
        /// </summary>
        protected virtual SubmenuItem SetupMyDevelopmentItem()
        {
            List<Views.Submenu.SubmenuItem> items = new List<Views.Submenu.SubmenuItem>();
            Response settings = Resolver.Resolve<IRuntimeSettingsService>().AppSettings;
            Brasalia.Core.Api.Session session = Resolver.Resolve<IRuntimeSettingsService>().Session;

            // Takes the first non-null entry of each button kind; the result is null when none
            // matches or Workouts is null.
            Index workoutsButton =
                settings.Workouts?.Where(x => x != null && x.Button == WorkoutButton.Workouts).FirstOrDefault();
            Index mediaFileButton =
                settings.Workouts?.Where(x => x != null && x.Button == WorkoutButton.MediaFiles).FirstOrDefault();
            Index stopwatchButton = 
                settings.Workouts?.Where(x => x != null && x.Button == WorkoutButton.Stopwatch).FirstOrDefault();

            if (workoutsButton?.Visible ?? true)
                items.Add(new Views.Submenu.SubmenuItem()
                {
                    Title = Localization.WorkoutsPage.Title,
                    Command = new Command(() =>
                    {
                        NavigationService.SetDetailPage<Lookup, WorkoutCategoriesPage>(new Lookup()
                        {
                            Id = session.CurrentClubSettings?.Id ?? -1,
                            Title = workoutsButton?.Title
                        });
                    })
                });

            if (mediaFileButton?.Visible ?? true)
                items.Add(new Views.Submenu.SubmenuItem()
                {
                    Title = Localization.AnnouncementsPage.Title,
                    Command = new Command(() =>
                    {
                        NavigationService.SetDetailPage<Lookup, AnnouncementCategoriesPage>(new Lookup()
                        {
                            Id = -1,
                            Title = mediaFileButton?.Title
                        });
                    })
                });

            if (stopwatchButton?.Visible ?? true)
                items.Add(new Views.Submenu.SubmenuItem()
                {
                    Title = Localization.StopwatchPage.Title,
                    Command = new Command(()=> { NavigationService.SetDetailPage<StopwatchPage>(); })
                });

            if (!items.Any())
                return null;
            else if (items.Count == 1)
            {
                // The initializer replaces the overlay command set by the constructor, so tapping
                // runs the lone entry's command with no overlay.
                return new SubmenuItem(MenuCell.RestorePreviousState)
                {
                    Title = items.First().Title,
                    Command = items.First().Command
                };
            }

            SubmenuItem item = new SubmenuItem(MenuCell.RestorePreviousState)
            {
                Title = Localization.MenuPage.MyDevelopmentButton,
                Entries = items
            };

            return item;
        }

        /// <summary>
        /// Adds one entry per recognized product type in the session's order; unrecognized values
        /// are skipped and duplicate types give duplicate entries. Returns null when ProductTypes
        /// is null or yields no entries.
        /// </summary>
        protected SubmenuItem SetupShopItem()
        {
            SubmenuItem item = new SubmenuItem()
            {
                Title = Localization.ShopCategoriesPage.Title,
                Entries = new List<Views.Submenu.SubmenuItem>()
            };
            Brasalia.Core.Api.Session session = Resolver.Resolve<IRuntimeSettingsService>().Session;

            if (session.ProductTypes == null)
                return null;
            foreach (TypeEnum t in session.ProductTypes)
            {
                switch (t)
                {
                    case TypeEnum.Program:
                        item.Entries.Add(new Views.Submenu.SubmenuItem()
                        {
                            Title = Localization.ShopCategoriesPage.TitleProgram,
                            Command = GetShopNavigationCommand(Localization.ShopCategoriesPage.TitleProgram,
                                TypeEnum.Program)
                        });
                        break;
                    case TypeEnum.Workout:
                        item.Entries.Add(new Views.Submenu.SubmenuItem()
                        {
                            Title = Localization.ShopCategoriesPage.TitleWorkout,
                            Command = GetShopNavigationCommand(Localization.ShopCategoriesPage.TitleWorkout,
                                TypeEnum.Workout)
                        });
                        break;
                    case TypeEnum.Merchandise:
                        item.Entries.Add(new Views.Submenu.SubmenuItem()
                        {
                            Title = Localization.ShopCategoriesPage.TitleMerchandise,
                            Command = GetShopNavigationCommand(Localization.ShopCategoriesPage.TitleMerchandise,
                                TypeEnum.Merchandise)
                        });
                        break;
                    case TypeEnum.Service:
                        // Service products are listed under the video title.
                        item.Entries.Add(new Views.Submenu.SubmenuItem()
                        {
                            Title = Localization.ShopCategoriesPage.TitleVideo,
                            Command =
                                GetShopNavigationCommand(Localization.ShopCategoriesPage.TitleVideo, TypeEnum.Service)
                        });
                        break;
                }
            }

            if (!item.Entries.Any())
            {
                return null;
            }
            else if (item.Entries.Count == 1)
            {
                // The initializer's Command replaces the overlay command, so the row goes straight
                // to the single shop category.
                return new SubmenuItem()
                {
                    Title = item.Title,
                    Command = item.Entries.First().Command,
                };
            }
            return item;
        }

        /// <summary>
        /// With useSubmenuItemOnly true, the helper returns either null or a SubmenuItem, so the
        /// cast holds and My Schedule is appended as the last entry. Without club schedule
        /// categories, the row opens MySchedulePage directly.
        /// </summary>
        protected virtual Item SetupBookingItem()
        {
            var result = PageItemWithServiceCategories<ClubSchedulePage>(Section.ClubSchedule,
                Localization.SchedulePage.ClubScheduleTitle, true);

            if (result != null)
            {
                (result as SubmenuItem).Entries.Add(new Views.Submenu.SubmenuItem()
                {
                    Title = Localization.SchedulePage.MyScheduleTitle,
                    Command = new Command(() => { NavigationService.SetDetailPage<MySchedulePage>(); })
                });
            }
            else
            {
                result = new PageItem<MySchedulePage>()
                {
                    Title = Localization.SchedulePage.MyScheduleTitle
                };
            }
            return result;
        }

        /// <summary>
        /// Client packages are always a sub-entry, and a top-up entry named after the wallet is
        /// added when the wallet is enabled. If the helper gave a category submenu, these entries
        /// are appended to it. Otherwise, client packages alone become a direct PageItem, and
        /// client packages plus top-up become a two-entry submenu.
        /// </summary>
        protected virtual Item SetupProductItem()
        {
            var result = PageItemWithServiceCategories<ServicePackagesPage>(Section.ServicePackages,
                Localization.ServicePackagesPage.Title, true);

            WalletSettings walletSettings = Resolver.Resolve<IRuntimeSettingsService>().Session.CurrentClubSettings
                ?.WalletSettings;

            List<Views.Submenu.SubmenuItem> subpages = new List<Views.Submenu.SubmenuItem>()
            {
                new Views.Submenu.SubmenuItem()
                {
                    Title = Localization.ClientServicePackagesPage.Title,
                    Command = new Command(() => { NavigationService.SetDetailPage<ClientServicePackagesPage>(); })
                }
            };

            if (walletSettings?.WalletEnabled == true)
            {
                subpages.Add(new Views.Submenu.SubmenuItem()
                {
                    Title = string.Format(Localization.ServicePackagesPage.TopupPattern, walletSettings.WalletName),
                    Command = new Command(() =>
                    {
                        // Reuses ServicePackagesPage and switches it to top-ups through the
                        // callback.
                        NavigationService.SetDetailPage<ServicePackagesPage>(
                            callback: page => page.PageType = ServicesType.TopUps);
                    })
                });
            }

            if (result is SubmenuItem submenuItem)
            {
                submenuItem.Entries.AddRange(subpages);
            }
            else if (subpages.Count == 1)
            {
                result = new PageItem<ClientServicePackagesPage>
                {
                    Title = Localization.ClientServicePackagesPage.Title
                };
            }
            else
            {
                result = new SubmenuItem(MenuCell.RestorePreviousState)
                {
                    Title = Localization.ServicePackagesPage.Title,
                    Entries = subpages
                };
            }
            return result;
        }
        
        /// <summary>
        /// Each command captures its own title and type and sets them on ShopCategoriesPage through
        /// the callback, with BaseShopPage.ShopIntent as the intent.
        /// </summary>
        private ICommand GetShopNavigationCommand(string title, TypeEnum type)
        {
            return new Command(() =>
            {
                NavigationService.SetDetailPage<ShopIntent, ShopCategoriesPage>(p =>
                    {
                        p.Title = title;
                        p.Type = type;
                    }, BaseShopPage.ShopIntent);
            });
        }
    }
}
