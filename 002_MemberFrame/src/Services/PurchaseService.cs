/*
 * Opens top-ups as a TopUpPopup pushed through the dialog service, the same popup
 * SettingsWalletPage shows; the constructor only passes its dependencies to the base.
 */
using System.Threading.Tasks;
using App.Platform.Ioc;
using App.Platform.Services.DatabaseService;
using App.Platform.Services.Navigation;
using App.Platform.Services.SettingsService;
using Member.Base;
using Member.Base.Api.Controllers.Settings;
using Member.Base.Popups;
using Member.Base.Services;
using Xamarin.Forms;

namespace Member.Frame.Services
{
    [Provides(typeof(Base.Services.PurchaseService))]
    public class PurchaseService : Base.Services.PurchaseService
    {
        public PurchaseService(IRuntimeSettingsService runtimeSettings, INavigationService navigationService, Base.Localization localization, IDialogService dialogService) : base(runtimeSettings, navigationService, localization, dialogService)
        {
            
        }

        protected override async Task OpenTopUps()
        {
            // A new popup is created on each call, so no popup state carries over between
            // openings.
            var popup = new TopUpPopup();
            await DialogService.PushPopup(popup);
        }
    }
}
