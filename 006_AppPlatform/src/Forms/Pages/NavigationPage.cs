/*
 * Puts a custom ContentPage on a navigation stack and sets its bar's left button, which defaults
 * to none.
 */
using Xamarin.Forms;

namespace App.Platform.Forms.Pages
{
    public class NavigationPage: Xamarin.Forms.NavigationPage
    {
        public static bool IOSUseLightStatusBar { get; set; }

        public NavigationPage(ContentPage page, NavigationBarLeftButton leftButton = NavigationBarLeftButton.None): base(page)
        {
            page.UpdateNavigationBar(leftButton);
        }
    }
}
