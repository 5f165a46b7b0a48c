/*
 * Adds a service-category switcher to the linked-clients toolbar. The constructor reads the
 * categories configured for the given app section, and the left button opens a submenu of them.
 * Picking one stores it as the current service category in the runtime settings and raises
 * OnServiceCategoryChanged.
 */
using System.Linq;
using App.Platform.Forms.Controls;
using App.Platform.Ioc;
using App.Platform.Services.Navigation;
using App.Platform.Services.SettingsService;
using Section = Brasalia.Core.Api.Models.Serialize.MobileApplicationSection.Section;
using Brasalia.Core.Api.Models.Serialize.ServiceCategory;
using Member.Base.Pages.Schedule;
using Member.Base.Pages.ServicePackage;
using Member.Base.Views;
using Xamarin.Forms;

namespace Member.Base.Views.BottomToolbars
{
    public class ServiceCategoryAndLinkedClientsBottomToolbar : LinkedClientsBottomToolbar
    {
        protected System.Collections.Generic.List<Index> serviceCategories;
        protected Section section;

        public System.Action OnServiceCategoryChanged;

        public ServiceCategoryAndLinkedClientsBottomToolbar(Section section)
            :base()
        {
            this.section = section;
            // The list is null when no section list exists or none matches. The button is then
            // hidden, because the null count comparison is false, as it is for zero or one
            // category.
            serviceCategories = Resolver.Resolve<IRuntimeSettingsService>().AppSettings.Sections?.FirstOrDefault(x => x.Section == section)?.ServiceCategories;

            LeftButton.Command = new Command(ShowServiceCategoriesPopup);
            LeftButton.IsVisible = serviceCategories?.Count > 1;
            LeftButton.StyleId = "Service Category BottomToolbar Button";
        }

        protected async void ShowServiceCategoriesPopup()
        {
            var submenuItems = serviceCategories.Select(x => new Submenu.SubmenuItem { Title = x.NameInMemberApp, Command = new Command(() => ServiceCategoryChanged(x)) }).ToList();

            // The Schedule and ServicePackages sections add one entry after the categories. It
            // opens the user's own schedule or packages page instead of changing the category.
            if (section == Section.Schedule)
            {
                submenuItems.Add(new Submenu.SubmenuItem { Title = Resolver.Resolve<Localization>().SchedulePage.MyScheduleTitle, Command = new Command(() => { Resolver.Resolve<INavigationService>().SetDetailPage<MySchedulePage>(); }) });
            }

            if (section == Section.ServicePackages)
            {
                submenuItems.Add(new Submenu.SubmenuItem { Title = Resolver.Resolve<Localization>().ClientServicePackagesPage.Title, Command = new Command(() => { Resolver.Resolve<INavigationService>().SetDetailPage<ClientServicePackagesPage>(); }) });
            }

            await new Submenu { Title = "", Entries = submenuItems }.ShowAsync();
        }

        protected void ServiceCategoryChanged(Index serviceCategory)
        {
            Resolver.Resolve<IRuntimeSettingsService>().ServiceCategories.Current = serviceCategory;
            OnServiceCategoryChanged?.Invoke();
        }
    }
}
