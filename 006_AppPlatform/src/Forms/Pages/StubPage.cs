using System.Collections.Generic;
using App.Platform.Forms.Helpers;
using App.Platform.Ioc;
using Xamarin.Forms;

namespace App.Platform.Forms.Pages
{
    /// <summary>
    /// Full-screen placeholder: no top bar, no tab bar and no safe-area row, just a styled
    /// background image.
    /// </summary>
    [Provides(typeof(StubPage))]
    public class StubPage: ContentPage
    {
        protected Grid _pageLayout;
        private Image _stubImage1;
        protected override bool IsBottomTabBarEnabled => false;
        protected override bool UseSafeAreaOnPage => false;

        public StubPage()
        {
            StyleClass = new List<string>
            {
                "StubPageBackground"
            };

            _pageLayout = new Grid();
            _stubImage1 = new Image();
            _stubImage1.SetStyleClass("StubPageBackgroundImage");

            _pageLayout.Children.Add(_stubImage1);

            // Must come before Content is set, so the collapsed row never shows a bar.
            HideNavigationBar();
            Content = _pageLayout;
        }
    }
}
