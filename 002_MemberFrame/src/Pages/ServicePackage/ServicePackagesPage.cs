/*
 * Stands in for the base package list page and overrides the bottom-bar and list-header setup
 * hooks with empty bodies, so neither is built.
 */
using Member.Base.Pages.ServicePackage;
using App.Platform.Ioc;
using Xamarin.Forms;


namespace Member.Frame.Pages.ServicePackage
{
    [Provides(typeof(Base.Pages.ServicePackage.ServicePackagesPage))]
    public class ServicePackagesPage : Base.Pages.ServicePackage.ServicePackagesPage
    {
        protected override void SetupBottomBar()
        {
        }

        protected override void SetupListViewHeader()
        {
        }

    }

}
