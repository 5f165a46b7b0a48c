/*
 * Builds a scrolling payment-options page of four collapsible sections, each tinted by a colour
 * style class that is passed both to the section header and to the content builder. SetupLayout
 * creates every section through CreateExpandableHowToPayView, which wires the section's tap
 * command to ExpandableSectionTapped. That handler and the _currentExpandedView field work
 * together so that opening one section collapses the one opened before it. Section bodies are
 * fixed price tables in two-column grids. Their buttons open the club schedule with preset
 * location ids, open the service packages page with preset tag ids, or push a top-up popup.
 */
using System.Collections.Generic;
using System.Windows.Input;
using Member.Base.Popups;
using App.Platform.Commands;
using App.Platform.Ioc;
using Xamarin.Forms;
using App.Platform.Forms.Pages;
using App.Platform.Forms.Helpers;
using Member.Base.Pages;
using Member.Base.Pages.ServicePackage;
using Member.Frame.Views;
using Member.Base.Pages.Schedule;

namespace Member.Frame.Pages.HowToPay
{
    [Provides(typeof(HowToPayPage))]
    public class HowToPayPage : AsyncContentPageWithIntent<EmptyIntent>
    {
        /// <summary>
        /// Holds the section most recently opened through ExpandableSectionTapped, or null when
        /// none is tracked. Only that handler reads or writes it, so a section expanded by any
        /// other route is not recorded here and will not be collapsed automatically.
        /// </summary>
        ExtendedExpandableView _currentExpandedView;

        /// <summary>
        /// Rebuilds the whole view tree each time it runs and replaces Content. base.SetupLayout
        /// runs first so the base page's setup happens before the content is assigned.
        /// </summary>
        protected override void SetupLayout()
        {
            base.SetupLayout();

            var mainStack = new StackLayout()
            {
                StyleClass = new List<string>()
                {
                    "MainLayout"
                }
            };

            // Each section receives its colour style class twice: once for the expandable header,
            // and once for the content builder, so the underlines and buttons inside match the
            // header colour.
            var firstExpandableView = CreateExpandableHowToPayView("DROP IN", "FrameLightBlueColorBackground", CreateDropInSectionView("FrameLightBlueColorBackground"));

            var frameCardExpandableView = CreateExpandableHowToPayView("PULSE CARD", "FrameYellowColorBackground", CreateFrameCardSectionView("FrameYellowColorBackground"));

            // The packages button navigates with DefaultTagIds 142 and 143 and leaves PageType
            // unset. The subscriptions button sets PageType as well. Both use an awaited
            // AsyncCommand and pass isNavigationStackRoot: true, unlike the BOOK buttons, which
            // call SetDetailPage from a plain Command.
            var packagesExpandableView = CreateExpandableHowToPayView("PACKAGES", "FramePinkColorBackground", CreateTextAndButtonSectionView("Get your PULSE fix with one of our studio or online packages. Low commitment and mega savings. The dream.", "VIEW PACKAGES", "FramePinkColorBackground", new AsyncCommand(async () => 
            {
                await NavigationService.NavigateToAsync<ServicePackagesPage>(p =>
                 {
                     p.DefaultTagIds = new long[] { 142, 143 };
                 }, isNavigationStackRoot: true);
            })));

            // This section's title comes from Localization, while the other three headers are
            // literal strings.
            var subscriptionsExpandableView = CreateExpandableHowToPayView(Localization.ServicePackagesPage.SubscriptionsTitle, "FrameOrangeColorBackground", CreateTextAndButtonSectionView("Enjoy the best of PULSE by becoming a member! Choose from studio, online or a combo of both.", "VIEW MEMBERSHIPS", "FrameOrangeColorBackground", new AsyncCommand(async () =>
            {
                await NavigationService.NavigateToAsync<ServicePackagesPage>(p =>
                {
                    p.PageType = ServicesType.Subscriptions;
                    // Only tag id 144 is preselected here, against 142 and 143 for packages.
                    p.DefaultTagIds = new long[] { 144 };
                }, isNavigationStackRoot: true);
            })));

            // The order of these Add calls sets the top-to-bottom order of the sections on screen.
            mainStack.Children.Add(firstExpandableView);
            mainStack.Children.Add(frameCardExpandableView);
            mainStack.Children.Add(packagesExpandableView);
            mainStack.Children.Add(subscriptionsExpandableView);

            // Wrapping the stack in a ScrollView lets the page scroll when several expanded
            // sections are taller than the screen.
            Content = new ScrollView()
            {
                Content = mainStack
            };

            Title = "HOW TO PAY";
        }

        /// <summary>
        /// The lambda captures the local expandableSection, so each section's command hands that
        /// same instance to ExpandableSectionTapped. The command is assigned after construction
        /// because the lambda needs the instance to exist first.
        /// </summary>
        ExtendedExpandableView CreateExpandableHowToPayView(string title, string backgroundColorStyleClass, View content)
        {
            ExtendedExpandableView expandableSection = new ExtendedExpandableView(title, backgroundColorStyleClass, content);
            expandableSection.Command = new Command(() => { ExpandableSectionTapped(expandableSection); });
            return expandableSection;
        }

        void ExpandableSectionTapped(ExtendedExpandableView expandableView)
        {
            // Trace with sections A and B, none open. Tapping A while its IsExpanded is false
            // leaves nothing to collapse and records A. Tapping B then sets A.IsExpanded to false
            // and records B. Tapping B again, now expanded, clears the record. The handler never
            // sets IsExpanded on the tapped view itself; it only collapses the previously recorded
            // one.
            if (expandableView.IsExpanded)
            {
                // The equality check means an expanded view that is not the recorded one leaves
                // the record unchanged.
                if (_currentExpandedView == expandableView)
                {
                    _currentExpandedView = null;
                }
            }
            else
            {
                if (_currentExpandedView != null)
                {
                    _currentExpandedView.IsExpanded = false;
                }
                _currentExpandedView = expandableView;
            }
        }

        /// <summary>
        /// Builds two blocks in sequence, studio and then livestream. Each block has an underlined
        /// title, a price grid and a BOOK button, and every coloured element takes the given style
        /// class.
        /// </summary>
        StackLayout CreateDropInSectionView(string backgroundColorStyleClass)
        {
            var layout = new StackLayout();
            layout.SetStyleClass("DropInSectionLayout");

            var studioClassesTitle = new Label()
            {
                StyleClass = new List<string>()
                {
                    "SectionContentTitleLabel"
                },
                Text = "STUDIO CLASSES"
            };
            // The title and a BoxView are stacked together. The BoxView carries both the underline
            // style and the section colour, so the underline matches the header.
            var studioClassesStack = new StackLayout()
            {
                StyleClass = new List<string>()
                {
                    "UnderlineTitleLayout"
                },
                Children =
                {
                    studioClassesTitle,
                    new BoxView ()
                    {
                        StyleClass = new List<string>()
                        {
                            "UnderlineTitleView",
                            backgroundColorStyleClass
                        }
                    }
                }
            };

            var studioPricingGrid = new Grid();
            studioPricingGrid.SetStyleClass("DropInStudioPricingGrid");
            // Grid.Children.Add with no position puts the label at column 0, row 0. The (view,
            // left, top) overload below places each price in column 1 of the same row, so every
            // row pairs a description with its price.
            studioPricingGrid.Children.Add(new Label()
            {
                StyleClass = new List<string>()
                {
                    "SectionDescriptionPriceLabel"
                },
                Text = "Single Class"
            });
            studioPricingGrid.Children.Add(new Label()
            {
                StyleClass = new List<string>()
                {
                    "SectionPriceLabel"
                },
                Text = "£16"
            }, 1, 0);
            studioPricingGrid.Children.Add(new Label()
            {
                StyleClass = new List<string>()
                {
                    "SectionDescriptionPriceLabel"
                },
                Text = "Reformer Pilates"
            }, 0, 1);
            studioPricingGrid.Children.Add(new Label()
            {
                StyleClass = new List<string>()
                {
                    "SectionPriceLabel"
                },
                Text = "£22"
            }, 1, 1);

            // A corner radius of 27 and the SectionDescriptionButton and HorizontalMargin20
            // classes are shared by every BOOK and TOP UP button on this page.
            var studioBookButton = new Button()
            {
                StyleClass = new List<string>()
                {
                    "SectionDescriptionButton",
                    backgroundColorStyleClass,
                    "HorizontalMargin20"
                },
                Text = "BOOK",
                CornerRadius = 27,
                Command = new Command(() =>
                {
                    // SetDetailPage is called without await from a plain Command, and the callback
                    // sets DefaultLocation on the ClubSchedulePage to the eight listed ids.
                    NavigationService.SetDetailPage<ClubSchedulePage>((page) => { page.DefaultLocation = new long[] { 1, 5, 13, 19, 23, 27, 33, 45 }; });
                })
            };

            var livestreamClassesTitle = new Label()
            {
                StyleClass = new List<string>()
                {
                    "SectionContentTitleLabel"
                },
                Text = "LIVESTREAM CLASSES"
            };
            var livestreamClassesStack = new StackLayout()
            {
                StyleClass = new List<string>()
                {
                    "UnderlineTitleLayout"
                },
                Children =
                {
                    livestreamClassesTitle,
                    new BoxView ()
                    {
                        StyleClass = new List<string>()
                        {
                            "UnderlineTitleView",
                            backgroundColorStyleClass
                        }
                    }
                }
            };

            // This grid uses its own style class, DropInLivestreamPricingGrid, and holds a single
            // row, at row 0.
            var livestreamPricingGrid = new Grid();
            livestreamPricingGrid.SetStyleClass("DropInLivestreamPricingGrid");
            livestreamPricingGrid.Children.Add(new Label()
            {
                StyleClass = new List<string>()
                {
                    "SectionDescriptionPriceLabel"
                },
                Text = "Single Class"
            });
            livestreamPricingGrid.Children.Add(new Label()
            {
                StyleClass = new List<string>()
                {
                    "SectionPriceLabel"
                },
                Text = "£7"
            }, 1, 0);

            var livestreamBookButton = new Button()
            {
                StyleClass = new List<string>()
                {
                    "SectionDescriptionButton",
                    backgroundColorStyleClass,
                    "HorizontalMargin20"
                },
                Text = "BOOK",
                CornerRadius = 27,
                Command = new Command(() =>
                {
                    // The livestream BOOK button opens the same schedule page as the studio
                    // button, but with the single location id 11.
                    NavigationService.SetDetailPage<ClubSchedulePage>((page) => { page.DefaultLocation = new long[] { 11 }; });
                })
            };

            // Children are appended in display order, so each title, its grid and its button stay
            // grouped, with studio first.
            layout.Children.Add(studioClassesStack);
            layout.Children.Add(studioPricingGrid);
            layout.Children.Add(studioBookButton);
            layout.Children.Add(livestreamClassesStack);
            layout.Children.Add(livestreamPricingGrid);
            layout.Children.Add(livestreamBookButton);
            return layout;
        }

        /// <summary>
        /// Reuses the DropInSectionLayout style class for its outer stack. It adds a description
        /// label before the same title, grid and button pattern used in the drop-in section.
        /// </summary>
        StackLayout CreateFrameCardSectionView(string backgroundColorStyleClass)
        {
            var layout = new StackLayout();
            layout.SetStyleClass("DropInSectionLayout");

            var frameCardDescription = new Label()
            {
                StyleClass = new List<string>()
                {
                    "SectionDescriptionLabel"
                },
                Text = "Like a Pulse Oyster Card. Top up and get discounts."
            };
            var studioPricingTitle = new Label()
            {
                StyleClass = new List<string>()
                {
                    "SectionContentTitleLabel"
                },
                Text = "STUDIO PRICING"
            };
            var studioPricingStack = new StackLayout()
            {
                StyleClass = new List<string>()
                {
                    "UnderlineTitleLayout"
                },
                Children =
                {
                    studioPricingTitle,
                    new BoxView ()
                    {
                        StyleClass = new List<string>()
                        {
                            "UnderlineTitleView",
                            backgroundColorStyleClass
                        }
                    }
                }
            };
            // The studio grid fills rows 0 through 4, with descriptions in column 0 and prices in
            // column 1. A new row must use the next free row index, or it will overlap an existing
            // cell.
            var studioPricingGrid = new Grid();
            studioPricingGrid.SetStyleClass("FrameCardStudioPricingGrid");
            studioPricingGrid.Children.Add(new Label()
            {
                StyleClass = new List<string>()
                {
                    "SectionDescriptionPriceLabel"
                },
                Text = "30 Min Class"
            });
            studioPricingGrid.Children.Add(new Label()
            {
                StyleClass = new List<string>()
                {
                    "SectionPriceLabel"
                },
                Text = "£10"
            }, 1, 0);
            studioPricingGrid.Children.Add(new Label()
            {
                StyleClass = new List<string>()
                {
                    "SectionDescriptionPriceLabel"
                },
                Text = "45 Min Class"
            }, 0, 1);
            studioPricingGrid.Children.Add(new Label()
            {
                StyleClass = new List<string>()
                {
                    "SectionPriceLabel"
                },
                Text = "£12"
            }, 1, 1);
            // The 60-minute row sits at row 2, the two Reformer Pilates rows at rows 3 and 4.
            studioPricingGrid.Children.Add(new Label()
            {
                StyleClass = new List<string>()
                {
                    "SectionDescriptionPriceLabel"
                },
                Text = "60 Min Class"
            }, 0, 2);
            studioPricingGrid.Children.Add(new Label()
            {
                StyleClass = new List<string>()
                {
                    "SectionPriceLabel"
                },
                Text = "£14"
            }, 1, 2);
            studioPricingGrid.Children.Add(new Label()
            {
                StyleClass = new List<string>()
                {
                    "SectionDescriptionPriceLabel"
                },
                Text = "Reformer Pilates 45 Min"
            }, 0, 3);
            studioPricingGrid.Children.Add(new Label()
            {
                StyleClass = new List<string>()
                {
                    "SectionPriceLabel"
                },
                Text = "£18"
            }, 1, 3);
            studioPricingGrid.Children.Add(new Label()
            {
                StyleClass = new List<string>()
                {
                    "SectionDescriptionPriceLabel"
                },
                Text = "Reformer Pilates 60 Min"
            }, 0, 4);
            studioPricingGrid.Children.Add(new Label()
            {
                StyleClass = new List<string>()
                {
                    "SectionPriceLabel"
                },
                Text = "£20"
            }, 1, 4);

            var livestreamPricingTitle = new Label()
            {
                StyleClass = new List<string>()
                {
                    "SectionContentTitleLabel"
                },
                Text = "LIVESTREAM PRICING"
            };
            var livestreamPricingStack = new StackLayout()
            {
                StyleClass = new List<string>()
                {
                    "UnderlineTitleLayout"
                },
                Children =
                {
                    livestreamPricingTitle,
                    new BoxView ()
                    {
                        StyleClass = new List<string>()
                        {
                            "UnderlineTitleView",
                            backgroundColorStyleClass
                        }
                    }
                }
            };
            // The livestream grid holds one row, matching the single-row grid in the drop-in
            // section but with its own style class.
            var livestreamPricingGrid = new Grid();
            livestreamPricingGrid.SetStyleClass("FrameCardLivestreamPricingGrid");
            livestreamPricingGrid.Children.Add(new Label()
            {
                StyleClass = new List<string>()
                {
                    "SectionDescriptionPriceLabel"
                },
                Text = "Single Class"
            });
            livestreamPricingGrid.Children.Add(new Label()
            {
                StyleClass = new List<string>()
                {
                    "SectionPriceLabel"
                },
                Text = "£5"
            }, 1, 0);

            // The method group TopUpClicked becomes the button's parameterless command action, so
            // tapping it opens the top-up popup rather than navigating away.
            var frameCardButton = new Button()
            {
                StyleClass = new List<string>()
                {
                    "SectionDescriptionButton",
                    backgroundColorStyleClass,
                    "HorizontalMargin20"
                },
                Text = "TOP UP NOW",
                CornerRadius = 27,
                Command = new Command(TopUpClicked)
            };

            // The description goes first so it reads above both price tables. The TOP UP NOW
            // button comes last, after both tables.
            layout.Children.Add(frameCardDescription);
            layout.Children.Add(studioPricingStack);
            layout.Children.Add(studioPricingGrid);
            layout.Children.Add(livestreamPricingStack);
            layout.Children.Add(livestreamPricingGrid);
            layout.Children.Add(frameCardButton);

            return layout;
        }

        /// <summary>
        /// Creates a description label followed by a button. With the default null command, no
        /// command is bound to the button. Unlike the other section buttons, it omits the
        /// HorizontalMargin20 class.
        /// </summary>
        StackLayout CreateTextAndButtonSectionView(string subtitle, string textButton, string backgroundColorStyleClass, ICommand command = null)
        {
            var layout = new StackLayout()
            {
                StyleClass = new List<string>()
                {
                    "SimpleSectionLayout"
                }
            };

            layout.Children.Add(new Label()
            {
                StyleClass = new List<string>()
                {
                    "SectionDescriptionLabel"
                },
                Text = subtitle
            });
            // Text and Command come straight from the caller. The only colour applied is the style
            // class passed in.
            layout.Children.Add(new Button()
            {
                StyleClass = new List<string>()
                {
                    "SectionDescriptionButton",
                    backgroundColorStyleClass
                },
                Text = textButton,
                CornerRadius = 27,
                Command = command

            });

            return layout;
        }

        /// <summary>
        /// Declared async void so it fits a parameterless Command action. The command does not wait
        /// for the popup, and each tap creates a fresh TopUpPopup before pushing it.
        /// </summary>
        async void TopUpClicked()
        {
            TopUpPopup topUpPopup = new TopUpPopup();
            await DialogService.PushPopup(topUpPopup, null);
        }
    }
}
