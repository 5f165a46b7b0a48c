/*
 * Declares moving between pages: pushing, popping, modals, setting the root, switching and setting
 * the detail page, plus the bar color, the bottom tabs and the top page. Most generic TPage
 * parameters are constrained to the ContentPage alias, which is
 * App.Platform.Forms.Pages.ContentPage and not Xamarin.Forms' own class. Only PushModalAsync with
 * a page object accepts any Xamarin Page. TIntent sets the type of the parameter a caller passes
 * along, and the Action<TPage> lambdas take a page of the call's TPage type.
 */
using System;
using System.Threading.Tasks;
using App.Platform.Forms;
using App.Platform.Models;
using Xamarin.Forms;
using ContentPage = App.Platform.Forms.Pages.ContentPage;

namespace App.Platform.Services.Navigation
{
    /// <summary>
    /// Moves between the app's pages.
    /// </summary>
    public interface INavigationService
    {
        Color BarColor { get; set; }

        TabItemModel[] Tabs { get; set; }

        int CurrentTabIndex { get; set; }

        Page TopPage { get; }

        Task InitializeAsync();

        void InitializeBottomTabs();

        bool OnBackButtonPressed();

        Task PopToRootAsync(bool forceReload = false, bool animated = true);

        Task PopAsync(bool forceReload = false, bool animated = true, bool isModal = false);

        Task PopToAsync(Func<Page, bool> callback, bool forceReload = false, bool animated = true);

        Task PushModalAsync<TPage>(TPage page, bool animated = true) where TPage : Page;

        /// <summary>
        /// Takes no page object, only a TIntent parameter, and hands back a TPage as its result.
        /// </summary>
        Task<TPage> PushModalAsync<TIntent, TPage>(TIntent parameter = default, bool animated = true) where TPage : ContentPage;

        Task PopModalAsync(bool animated = true);

        Task<TPage> NavigateToAsync<TPage>(bool animated = true) where TPage : ContentPage;

        Task<TPage> NavigateToAsync<TPage>(Action<TPage> lambda, bool animated = true, bool isModal = false, bool isNavigationStackRoot = false) where TPage : ContentPage;

        Task<TPage> NavigateToAsync<TIntent, TPage>(Action<TPage> lambda = null, TIntent parameter = default, bool animated = true) where TPage : ContentPage;

        Task<TPage> NavigateToAsync<TIntent, TPage>(TIntent parameter = default, bool animated = true) where TPage : ContentPage;

        /// <summary>
        /// Here parameter has no default because setAsRoot, which is required, follows it. A call
        /// such as NavigateToAsync&lt;TIntent, TPage&gt;(x, true) binds to the overload above, with
        /// true as animated, because C# prefers the overload that needs no default arguments. Pass
        /// setAsRoot by name to reach this one.
        /// </summary>
        Task<TPage> NavigateToAsync<TIntent, TPage>(TIntent parameter, bool setAsRoot, bool animated = true) where TPage : ContentPage;

        Task<TPage> SetRootAsync<TPage>(Action<TPage> lambda = null, object parameter = null, RootNavigationType type = RootNavigationType.None) where TPage : ContentPage;

        Task<TPage> SetRootAsync<TPage>(Type pageType, Action<TPage> lambda = null, object parameter = null, RootNavigationType type = RootNavigationType.None) where TPage : ContentPage;

        Task<TPage> SwitchToAsync<TPage>(Action<TPage> lambda = null) where TPage : ContentPage;

        Task<TPage> SwitchToAsync<TIntent, TPage>(TIntent parameter) where TPage : ContentPage;

        Task<TPage> SwitchToAsync<TIntent, TPage>(Action<TPage> lambda, TIntent parameter) where TPage : ContentPage;

        /// <summary>
        /// Unlike the navigation methods above, the SetDetailPage overloads return void, so a
        /// caller cannot await the change.
        /// </summary>
        void SetDetailPage<TIntent, TPage>() where TPage : ContentPage;

        void SetDetailPage<TIntent, TPage>(TIntent parameter) where TPage : ContentPage;

        void SetDetailPage<TPage>() where TPage : ContentPage;

        void SetDetailPage<TPage>(Action<TPage> callback) where TPage : ContentPage;

        void SetDetailPage<TPage>(Type pageType, Action<TPage> callback) where TPage : ContentPage;

        void SetDetailPage<TIntent, TPage>(Action<TPage> callback, TIntent parameter) where TPage : ContentPage;

        void SetDetailPage<TIntent, TPage>(Type pageType, Action<TPage> callback, TIntent parameter) where TPage : ContentPage;
    }
}
