using App.Platform.Forms.Popups;
using App.Platform.Ioc;
using App.Platform.Services.Navigation;
using Xamarin.Forms;

namespace App.Platform.Forms
{
    /// <summary>
    /// Layout shown over the top page, covering its bars, until hidden.
    /// </summary>
    public class Overlay : Grid
    {
        public void Show()
        {
            if (Resolver.Resolve<INavigationService>().TopPage is Pages.ContentPage page)
            {
                page.AddView(this, PopupStyle.OverTabBar);
            }
        }

        public void Hide()
        {
            (Parent as Layout<View>)?.Children.Remove(this);
        }
    }
}
