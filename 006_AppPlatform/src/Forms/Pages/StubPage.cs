/*
 * Shows a placeholder page with one styled image in a grid and the navigation bar hidden. Both
 * overrides return false, so UpdateSafeArea adds neither a tab bar nor a bottom filler.
 */
using System.Collections.Generic;
using App.Platform.Forms.Helpers;
using App.Platform.Ioc;
using Xamarin.Forms;

namespace App.Platform.Forms.Pages
{
    [Provides(typeof(StubPage))]
    public class StubPage: ContentPage
    {
        protected Grid _pageLayout;
        private Image _stubImage;
        /// <summary>
        /// These are constants, so they are safe to read from the base constructor.
        /// </summary>
        protected override bool IsBottomTabBarEnabled => false;
        protected override bool UseSafeAreaOnPage => false;

        public StubPage()
        {
            StyleClass = new List<string>
            {
                "StubPageBackground"
            };

            _pageLayout = new Grid();
            _stubImage = new Image();
            _stubImage.SetStyleClass("StubPageBackgroundImage");

            _pageLayout.Children.Add(_stubImage);

            HideNavigationBar();
            Content = _pageLayout;
        }
    }
}
