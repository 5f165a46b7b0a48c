/*
 * Base page that builds its UI in a fixed order and swaps its content to follow the loading,
 * loaded and failed states raised by AsyncPage. SetupUI calls SetupControls, SetupBottomBar,
 * SetupLayout and SetupToolbar in that order, so later steps can use what earlier ones created. On
 * failure the current Content is set aside behind a grid holding PageLoadFailedView, and
 * SetupLoadedLayout puts it back once a load succeeds.
 */
using App.Platform.Exceptions;
using App.Platform.Forms.Helpers;
using App.Platform.Ioc;
using App.Platform.Localization;
using Xamarin.Forms;
using Device = Xamarin.Forms.Device;

namespace App.Platform.Forms.Pages
{
    public class BaseAsyncContentPageWithIntent<TIntent> : AsyncPage<TIntent>
    {
        /// <summary>
        /// False until the first OnAppearing has run, so the first appearance can be told apart
        /// from later returns to the page.
        /// </summary>
        private bool _isInited;
        private View _originalContent;

        protected ActivityIndicator ActivityIndicator { get; set; }
        protected BaseBottomToolbar BottomToolbar { get; set; }

        protected Button ToolbarStarButton { get; set; }

        /// <summary>
        /// View shown when the page fails to load.
        /// </summary>
        protected View PageLoadFailedView { get; set; }

        private ILocalization _localization;

        /// <summary>
        /// Resolved from the container on first use and cached for later calls.
        /// </summary>
        protected ILocalization Localization =>
            _localization ?? (_localization = Resolver.Resolve<ILocalization>());

        #region Lifecycle events
        protected override void SetupUI()
        {
            SetupControls();
            SetupBottomBar();
            SetupLayout();
            SetupToolbar();
        }

        protected virtual void SetupControls()
        {
            ActivityIndicator = new ActivityIndicator
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                IsRunning = true 
            };

            ActivityIndicator.SetStyleClass("LoadingPageActivityIndicator");
        }

        protected virtual void SetupLayout()
        {
        }

        protected virtual void SetupToolbar() { }
        protected virtual void SetupBottomBar() { }
        #endregion

        #region XPage overrides
        protected override void OnPageLoading()
        {
            base.OnPageLoading();

            SetupLoadingLayout();
        }

        protected virtual void SetupLoadingLayout()
        {

        }

        protected override void OnPageLoaded()
        {
            base.OnPageLoaded();

            SetupLoadedLayout();
        }

        protected virtual void SetupLoadedLayout()
        {
            // Only SetupFailedLayout saves content here; after a load with no earlier failure
            // nothing changes.
            if (_originalContent != null)
            {
                Content = _originalContent;
                _originalContent = null;
            }
        }

        protected override void OnPageFailed()
        {
            base.OnPageFailed();

            SetupFailedLayout();
        }

        protected virtual void SetupFailedLayout()
        {
            // The current content is kept so that a later successful load can put it back. A
            // second failure in a row keeps the content saved by the first.
            if (_originalContent == null)
                _originalContent = Content;

            var grid = new Grid();

            if (PageLoadFailedView != null)
            {
                grid.Children.Add(PageLoadFailedView);
            }

            Content = grid;
        }


        #endregion

        #region Lifecycle events

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // On every appearance after the first, the bottom toolbar, if one is set, is updated.
            if (_isInited)
                OnRealReappearing();

            _isInited = true;
        }

        private void OnRealReappearing()
            => BottomToolbar?.Update();
        #endregion

        #region UI

        protected void DefaultLoadingLayout()
        {
            // Relies on the ActivityIndicator created in SetupControls and replaces the whole
            // Content with a layout that holds only it.
            Content = new StackLayout
            {
                Children = { ActivityIndicator }
            };
        }
        #endregion
    }
}
