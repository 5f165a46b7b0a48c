/*
 * Gives the platform's async content page a Localization that is resolved on first use and then
 * cached, and, once the base controls exist, a load-failure view whose command calls
 * ReloadContent.
 */
using App.Platform.Forms.Pages;
using App.Platform.Ioc;
using Member.Base.Views;
using Xamarin.Forms;

namespace Member.Base.Pages
{
    public class AsyncContentPageWithIntent<TIntent> : BaseAsyncContentPageWithIntent<TIntent>
    {
        private Localization _localization;
        protected Localization Localization
        {
            get { return _localization ?? (_localization = Resolver.Resolve<Localization>()); }
        }

        protected override void SetupControls()
        {
            base.SetupControls();
            PageLoadFailedView = new PageLoadFailedView(new Command(ReloadContent));
        }
    }
}
