/*
 * A bottom bar whose left button opens a submenu with two entries. One switches the detail page to
 * the service packages list and the other to the client's service packages.
 */
using System;
using Member.Base.Pages.ServicePackage;
using Xamarin.Forms;
using App.Platform.Ioc;
using App.Platform.Services.Navigation;

namespace Member.Base.Views
{
    public class ProductsBottomToolbar : BottomToolbar
    {
        public ProductsBottomToolbar() : base(new Command(ShowBottomMenu), null)
        {
        }


        /// <summary>
        /// Static because it is referenced in the base constructor call, where no instance members
        /// can be reached yet.
        /// </summary>
        protected static async void ShowBottomMenu()
        {
            await new Submenu
            {
                Entries =
                {
                    new Submenu.SubmenuItem
                    {
                        // Titles are read from localization each time the menu opens.
                        Title = Resolver.Resolve<Localization>().ServicePackagesPage.BottomTitle,
                        Command = new Command(() => Resolver.Resolve<INavigationService>().SetDetailPage<ServicePackagesPage>())
                    },
                    new Submenu.SubmenuItem
                    {
                        Title = Resolver.Resolve<Localization>().ClientServicePackagesPage.BottomTitle,
                        Command = new Command(() => Resolver.Resolve<INavigationService>().SetDetailPage<ClientServicePackagesPage>())
                    }
                }
            }.ShowAsync();
        }
    }
}
