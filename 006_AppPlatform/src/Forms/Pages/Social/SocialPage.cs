/*
 * Base page for the social web views: a full-size WebView sits above a roller bottom toolbar that
 * lists only the networks whose club URL is set. Subclasses set SocialName before calling the base
 * SetupBottomBar and assign the web view source in OnAppearing. Picking an entry in the toolbar
 * maps the chosen title back to a page type. It then either replaces the detail page or switches
 * navigation, depending on a global layout flag. SetupLayout needs WebView and BottomToolbar to
 * exist already, so both setup steps must run before it.
 */
using System;
using System.Collections.Generic;
using App.Platform.Forms.Controls.BottomToolbars;
using App.Platform.Ioc;
using App.Platform.Localization;
using App.Platform.Services.SettingsService;
using Xamarin.Forms;

namespace App.Platform.Forms.Pages.Social
{
    public class SocialPage : BaseAsyncContentPageWithIntent<EmptyIntent>
    {
        public WebView WebView { get; set; }
        protected string SocialName { get; set; }

        protected override void SetupControls()
        {
            base.SetupControls();
            WebView = new WebView
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
        }

        protected override void SetupBottomBar()
        {
            // A network is added only when its URL is non-blank, and the order stays Facebook,
            // Instagram, Twitter. For example, a club with only Facebook and Twitter URLs gets two
            // entries, in that order.
            var currentClubSettings = Resolver.Resolve<IRuntimeSettingsService>().Session.CurrentClubSettings;
            var localization = Resolver.Resolve<ILocalization>();
            var sites = new List<string>();

            if (!string.IsNullOrWhiteSpace(currentClubSettings.FacebookUrl))
            {
                sites.Add(localization.FacebookTitle);
            }

            if (!string.IsNullOrWhiteSpace(currentClubSettings.InstagramUrl))
            {
                sites.Add(localization.InstagramTitle);
            }

            if (!string.IsNullOrWhiteSpace(currentClubSettings.TwitterUrl))
            {
                sites.Add(localization.TwitterTitle);
            }
            // The list and the current value are passed as lambdas, so the toolbar reads sites and
            // SocialName when it evaluates them, not at this call. OnUpdateSocial receives the
            // chosen title.
            BottomToolbar = new RollersBottomToolbar()
                .WithValues(() => sites,
                    () => SocialName,
                    "--",
                    OnUpdateSocial)
                .Build();

        }

        protected override void SetupLayout()
        {
            base.SetupLayout();

            var grid = new Grid
                {
                    RowDefinitions = new RowDefinitionCollection
                    {
                        new RowDefinition()
                        {
                            // The star row gives the web view all the height left over after the
                            // auto-sized toolbar row.
                            Height = GridLength.Star
                        },
                        new RowDefinition()
                        {
                            Height = GridLength.Auto
                        }
                    }
                }
            ;


            // Indexing the first child requires the built toolbar to have at least one child; that
            // child is centered horizontally.
            BottomToolbar.Children[0].HorizontalOptions = LayoutOptions.CenterAndExpand;

            grid.Children.Add(WebView, 0, 0);
            grid.Children.Add(BottomToolbar, 0, 1);

            Content = grid;
        }

        /// <summary>
        /// The selected string is compared with the localized titles, so a value equal to none of
        /// them does nothing. The mapping works only if the three titles differ from each other.
        /// </summary>
        private void OnUpdateSocial(string obj)
        {
            var localization = Resolver.Resolve<ILocalization>();

            if (obj == localization.FacebookTitle)
            {
                GetNavigationCommand<FacebookPage>();
            }
            else if (obj == localization.InstagramTitle)
            {
                GetNavigationCommand<InstagramPage>();
            }
            else if (obj == localization.TwitterTitle)
            {
                GetNavigationCommand<TwitterPage>();
            }
        }

        /// <summary>
        /// Fire-and-forget: OnUpdateSocial returns before SwitchToAsync completes.
        /// </summary>
        private async void GetNavigationCommand<TPage>() where TPage: ContentPage
        {
            // On the menu layout the target becomes the detail page; otherwise navigation switches
            // to it asynchronously.
            if (GlobalConfig.IsSocialsOnMenuLayout)
            {
                NavigationService.SetDetailPage<TPage>();
            }
            else
            {
                await NavigationService.SwitchToAsync<TPage>();    
            }
            
        }      
    }
}
