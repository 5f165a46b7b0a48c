/*
 * Extends the platform's async list page with a Localization that is resolved once and cached,
 * and, after base setup, installs a resolved empty-list view and a load-failure view whose command
 * calls ReloadContent.
 */
using App.Platform.Forms.Pages;
using App.Platform.Ioc;
using Member.Base.Views;
using Xamarin.Forms;

namespace Member.Base.Pages
{
    public class AsyncBaseListViewPageWithIntent<TIntent, CellType> : BaseAsyncBaseListViewPageWithIntent<TIntent, CellType> 
        where  CellType : class
    {
        private Localization _localization;
        public Localization Localization
        {
            // The first read resolves the instance and stores it in the field, so every later read
            // returns that same instance.
            get { return _localization ?? (_localization = Resolver.Resolve<Localization>()); }
        }

        protected override void SetupControls()
        {
            base.SetupControls();

            NothingToShowView = Resolver.Resolve<NothingToShowView>(); ;
            PageLoadFailedView = new PageLoadFailedView(new Command(ReloadContent));
        }
    }
}
