/*
 * Builds the side menu as a scrolling column of tappable titles, collapsible submenus, and
 * settings and logout rows, plus optional social icons, a logo and a version label. SetupControls
 * creates the social buttons from the current club settings. SetupMenuItems assembles and orders
 * ItemsList, and SetupLayout turns that list into views, so it needs both to have run first. Every
 * tap goes through ResetSelectedView, which keeps one selected row in _selectedItem. It moves the
 * underline from the old row to the new one and collapses a submenu that was open before.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using App.Platform;
using App.Platform.Commands;
using App.Platform.Forms.Controls;
using App.Platform.Ioc;
using App.Platform.Services.SettingsService;
using App.Platform.ViewModels;
using Expandable;
using Brasalia.Core.Api.Models.Serialize.Club;
using Brasalia.Core.Api.Models.Serialize.Location;
using Brasalia.Core.Api.Models.Serialize.Region;
using Member.Base.Pages.Club;
using Member.Base.Pages.Feedback;
using Member.Base.Pages.Home;
using Member.Base.Pages.Services;
using Member.Base.Pages.Trainers;
using static Member.Base.Views.Submenu;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Member.Base.Pages.Menu
{
    [Provides(typeof (MenuPage))]
    public class ExpandableMenuPage : MenuPage
    {
        /// <summary>
        /// Row height in device units for every menu label; it also sizes an open submenu and is
        /// the top padding on platforms other than iOS.
        /// </summary>
        private const int ItemHeight = 40;
        
        /// <summary>
        /// The row that is underlined now: a TitleLabelStack, an ExpandableView, a separator
        /// wrapper, or null after a social icon tap.
        /// </summary>
        private View _selectedItem;

        /// <summary>
        /// Static, so the setting applies to every instance; it is read only when SetupLayout
        /// builds submenus.
        /// </summary>
        public static bool IsSectionSeparatorsEnabled { get; set; }

        protected TintImage FacebookButton { get; set; }

        protected TintImage InstagramButton { get; set; }

        protected TintImage TwitterButton { get; set; }

        protected TintImage PoweredByBrasaliaLogo { get; set; }

        protected override void SetupControls ()
        {
            base.SetupControls ();
        
            // Settings may be null; the null-conditional checks below then hide all three social
            // buttons.
            Brasalia.Core.Api.Models.Serialize.Club.Settings settings = Resolver.Resolve<IRuntimeSettingsService> ().Session.CurrentClubSettings;

            PoweredByBrasaliaLogo = new TintImage { StyleClass = new[] {"PoweredByBrasalia"} };
            FacebookButton = new TintImage
            {
                StyleClass = new[] {"FacebookImage"},
                IsVisible = !string.IsNullOrWhiteSpace(settings?.FacebookUrl)
            };
            // Passing null to ResetSelectedView clears the underline, because a social page
            // matches no menu row.
            FacebookButton.GestureRecognizers.Add (new TapGestureRecognizer
            {
                Command = new Command (() =>
                {
                    NavigationService.SetDetailPage<App.Platform.Forms.Pages.Social.FacebookPage> ();
                    ResetSelectedView (null);
                })
            });
        	
            InstagramButton = new TintImage
            {
                StyleClass = new[] {"InstagramImage"},
                IsVisible = !string.IsNullOrWhiteSpace(settings?.InstagramUrl)
            };
            InstagramButton.GestureRecognizers.Add (new TapGestureRecognizer
            {
                Command = new Command (() =>
                {
                    NavigationService.SetDetailPage<App.Platform.Forms.Pages.Social.InstagramPage> ();
                    ResetSelectedView (null);
                })
            });
        	
            TwitterButton = new TintImage
            {
                StyleClass = new[] {"TwitterImage"},
                IsVisible = !string.IsNullOrWhiteSpace(settings?.TwitterUrl)
            };
            TwitterButton.GestureRecognizers.Add (new TapGestureRecognizer
            {
                Command = new Command (() =>
                {
                    NavigationService.SetDetailPage<App.Platform.Forms.Pages.Social.TwitterPage> ();
                    ResetSelectedView (null);
                })
            });
        }

        protected override void SetupMenuItems ()
        {
            List<Item> itemsList = new List<Item>();
            itemsList.Add(new PageItem<HomePage>(null) 
            { 
                Title = Localization.HomePage.Title 
            });
            
            itemsList.Add(SetupBookingItem());
            
            itemsList.Add(PageItemWithServiceCategories<TrainersPage>(Brasalia.Core.Api.Models.Serialize.MobileApplicationSection.Section.Trainers,
                Localization.TrainersPage.Title, false));
            
            itemsList.Add(PageItemWithServiceCategories<ServicesPage>(Brasalia.Core.Api.Models.Serialize.MobileApplicationSection.Section.Services,
                Localization.ServicesPage.Title, false));
            
            itemsList.Add(SetupClubDirectory());
            itemsList.Add(SetupProductItem());
            itemsList.Add(SetupShopItem());
            itemsList.Add(SetupMyDevelopmentItem());
            itemsList.Add(new PageItem<FeedbackPage>(null) 
            { 
                Title = Localization.FeedbackPage.Title 
            });

            // The setup helpers return null when their entry should not appear, so nulls are
            // dropped before sorting. OrderBy is stable, so items that share a Position keep the
            // order in which they were added.
            ItemsList = itemsList.Where(x => x != null).OrderBy(x => x.Position).ToList();
        }
        
        protected virtual Item SetupClubDirectory()
        {
            var locations = Resolver.Resolve<IRuntimeSettingsService>().Locations;

            var regions = locations.Regions;
            var allLocations = locations.All;
            
            // A region qualifies when it is not disabled and the first location with its RegionId
            // has the directory enabled. Later locations in the same region are not checked.
            var regionsWithLocationsAvailable = regions?.Where(r => !r.Disabled && (allLocations
                ?.FirstOrDefault(l => l.RegionId == r.Id)?.DirectoryIsEnabled ?? false));

            // If any region qualifies, the menu opens the region-level directory; otherwise it
            // falls back to a flat club list.
            if (regionsWithLocationsAvailable != null && regionsWithLocationsAvailable.Any())
            {
                return new PageItem<DirectoryRegionsPage> (null)
                {
                    Title =  Localization.ClubDirectory.ClubsTitle
                };
            }
            
            if (allLocations != null)
            {
                // The flat list is offered when at least one location in any region has the
                // directory enabled.
                if (allLocations.Any(l => l.DirectoryIsEnabled))
                {
                    return new PageItem<DirectoryClubsPage>(null) 
                    {
                        Title = Localization.ClubDirectory.ClubsTitle
                    };
                }
            }
        
            // Returning null leaves the directory out of the menu, because SetupMenuItems filters
            // out nulls.
            return null;
        }

        protected override void SetupLayout ()
        {
            base.SetupLayout ();

            StackLayout stackLayout = new StackLayout {StyleClass = new[] {"ContentScrollerStackLayout"}, VerticalOptions = LayoutOptions.StartAndExpand};

            foreach (var item in ItemsList)
            {
                // Only submenus with at least one entry become expandable. A SubmenuItem with null
                // or empty Entries falls through and is drawn as a plain row.
                if (item is SubmenuItem submenu && (submenu.Entries?.Any() ?? false))
                {
                    // The open height is one row per entry plus 2 units between neighbouring rows;
                    // for example, three entries give 3 * 40 + 2 * 2 = 124.
                    var expandable = new ExpandableView
                    {
                        PrimaryView = new TitleLabelStack(new ExtendedLabel
                        {
                            AutomationId = item.Title.Replace(" ", "_").ToLower() + "_id",
                            Text = item.Title,
                            HeightRequest = ItemHeight
                        }),
                        SecondaryViewHeightRequest = submenu.Entries.Count * ItemHeight + (submenu.Entries.Count - 1) * 2
                    };
                    expandable.SecondaryViewTemplate = new DataTemplate(() =>
                    {
                        var stack = new StackLayout {StyleClass = new[] {"ContentScrollerSecondaryView"}};
                        foreach (var entry in submenu.Entries)
                        {
                            stack.Children.Add (new Label
                            {
                                AutomationId = entry.Title.Replace(" ", "_").ToLower() + "_id",
                                Text = entry.Title,
                                HeightRequest = ItemHeight,
                                GestureRecognizers =
                                {
                                    new TapGestureRecognizer
                                    {
                                        // Closing the submenu fires the IsExpanded handler below,
                                        // which passes this expandable to ResetSelectedView. The
                                        // expandable was selected when it opened, so that call
                                        // changes nothing. The entry's command runs after the
                                        // submenu closes.
                                        Command = new Command (() =>
                                        {
                                            // Collapse the Expandable instance
                                            expandable.IsExpanded = false;
                                            entry.Command?.Execute(null);
                                        })
                                    }
                                }
                            });
                        }
                        return stack;
                    });

                    // Both opening and closing select the submenu; closing one that is already
                    // selected returns early in ResetSelectedView.
                    expandable.PropertyChanged += (sender, e) =>
                    {
                        if (e.PropertyName == ExpandableView.IsExpandedProperty.PropertyName)
                        {
                            ResetSelectedView (expandable);
                        }
                    };

                    // With separators on, the expandable is wrapped with a hidden line one unit
                    // high above it and another below it, and both fade in while it is open. The
                    // wrapper, not the expandable, then becomes the child of the menu stack.
                    if (IsSectionSeparatorsEnabled)
                    {
                        var stackLayoutForSeparators = new StackLayout {Margin = 0, Spacing = 0};

                        var upperSeparator = new ContentView
                        {
                            HeightRequest = 1, WidthRequest = -1, Margin = new Thickness(20, 0), IsVisible = false,
                            Opacity = 0
                        };
                        stackLayoutForSeparators.Children.Add(upperSeparator);

                        stackLayoutForSeparators.Children.Add(expandable);

                        var bottomSeparator = new ContentView
                        {
                            HeightRequest = 1, WidthRequest = -1, Margin = new Thickness(20, 0), IsVisible = false,
                            Opacity = 0
                        };
                        stackLayoutForSeparators.Children.Add(bottomSeparator);

                        expandable.PropertyChanged += (sender, e) =>
                        {
                            if (e.PropertyName == ExpandableView.IsExpandedProperty.PropertyName)
                            {
                                upperSeparator.FadeTo(expandable.IsExpanded ? 1 : 0);
                                bottomSeparator.FadeTo(expandable.IsExpanded ? 1 : 0);
                                upperSeparator.IsVisible = expandable.IsExpanded;
                                bottomSeparator.IsVisible = expandable.IsExpanded;
                            }
                        };

                        stackLayout.Children.Add(stackLayoutForSeparators);
                    }
					else
                        stackLayout.Children.Add (expandable);
                    continue;
                }

                // The automation id replaces spaces with underscores and lowercases the title, so
                // "Club Directory" becomes "club_directory_id".
                TitleLabelStack titleLabelStack = new TitleLabelStack(new ExtendedLabel
                {
                    AutomationId = item.Title.Replace(" ", "_").ToLower() + "_id",
                    Text = item.Title,
                    HeightRequest = ItemHeight
                }, new Command<object> (p => 
                {
                    // TitleLabelStack passes itself as the tap parameter, so p is the row that was
                    // tapped.
                    ResetSelectedView (p as View);
                    item.Command?.Execute (null);
                }));

                // An image makes the row horizontal, puts a 23 by 23 icon before the label and
                // centres the row.
                if (!String.IsNullOrWhiteSpace(item.Image))
                {
                    titleLabelStack.Orientation = StackOrientation.Horizontal;

                    titleLabelStack.Children.Insert(0, new Image
                    {
                        StyleClass = new[] {"ItemImage"},
                        Source = item.Image,
                        WidthRequest = 23,
                        HeightRequest = 23
                    });

                    titleLabelStack.HorizontalOptions = LayoutOptions.Center;
                }

                stackLayout.Children.Add(titleLabelStack);
            }
            
            // The settings and logout rows are always added after the listed items, and they
            // select themselves like the other rows.
            stackLayout.Children.Add (new TitleLabelStack(new ExtendedLabel {Text = SettingsButton.Text, HeightRequest = ItemHeight}, new Command<object> (p =>
            {
                ResetSelectedView (p as View);
                SettingsButton.Command.Execute (null);
            })));
            stackLayout.Children.Add (new TitleLabelStack(new ExtendedLabel {StyleClass = new[] {"ContentScrollerTitleLabelStackSpecialLabel"}, Text = LogoutButton.Text, HeightRequest = ItemHeight}, new Command<object> (p =>
            {
                ResetSelectedView(p as View);
                LogoutButton.Command.Execute(null);
            })));
            
            // The first child starts underlined if it is a plain row or an expandable. A separator
            // wrapper matches no case in ResetSelectedView, so it is stored but nothing is
            // underlined.
            ResetSelectedView (stackLayout.Children.First ());
        
            // Top padding is 60 on iOS and ItemHeight (40) elsewhere; bottom padding is 15.
            Content = new StackLayout
            {
                Padding = new Thickness(0, Device.RuntimePlatform == Device.iOS ? 60 : ItemHeight, 0, 15),
                Children =
                {
                    new ScrollView
                    {
                        StyleClass = new[] {"ContentScroller"},
                        Content = stackLayout
                    },
                    PoweredByBrasaliaLogo,
                    VersionLabel
                }
            };

            // Index 1 puts the social row between the scroller and the logo.
            if (GlobalConfig.IsSocialsOnMenuLayout)
                (Content as StackLayout)?.Children.Insert(1, SetupSocialLayout());
        }

        /// <summary>
        /// Returns at once when the same view is chosen again. Collapsing an old expandable fires
        /// its IsExpanded handler, which calls back here with that expandable. Since _selectedItem
        /// has not changed yet, that call returns at the first check.
        /// </summary>
        private void ResetSelectedView(View selected)
        {
            if (_selectedItem == selected) return;

            switch (_selectedItem)
            {
                case null:
                    break;
                case TitleLabelStack titleLabelStack:
                    titleLabelStack.Label.TextDecorations = TextDecorations.None;
                    break;
                case ExpandableView expandableView:
                    expandableView.IsExpanded = false;
                    ((_selectedItem as ExpandableView).PrimaryView as TitleLabelStack).Label.TextDecorations = TextDecorations.None;
                    break;
            }

            _selectedItem = selected;

            // Underlines the new selection; for an expandable, this is the label inside its
            // PrimaryView.
            switch (selected)
            {
                case null:
                    break;
                case TitleLabelStack titleLabelStack:
                    titleLabelStack.Label.TextDecorations = TextDecorations.Underline;
                    break;
                case ExpandableView expandableView:
                    ((selected as ExpandableView).PrimaryView as TitleLabelStack).Label.TextDecorations =
                        TextDecorations.Underline;
                    break;
            }
        }

        /// <summary>
        /// Adds the buttons in the order Instagram, Facebook, Twitter; buttons without a URL stay
        /// in the layout but are hidden.
        /// </summary>
        private StackLayout SetupSocialLayout()
        {
            StackLayout socialLayout = new StackLayout() {StyleClass = new []{"Social"}};
            socialLayout.Children.Add(InstagramButton);
            socialLayout.Children.Add(FacebookButton);
            socialLayout.Children.Add(TwitterButton);
            return socialLayout;
        }
    }
}
