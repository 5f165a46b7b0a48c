/*
 * Drives Xamarin.Forms navigation on Application.Current.MainPage, which may be a NavigationPage,
 * a FlyoutPage whose Detail is one, or a bare page. Pages are created through Resolver, configured
 * by an optional callback and given their intent through IAsyncPage.SetIntent before they are
 * shown. Pages leaving a stack are destroyed. Push and pop paths go through MainNavigation and so
 * need a navigation page to exist; only InternalNavigateToAsync builds one when there is none.
 * Pops funnel into InternalPopToAsync or PopModalAsync, and root changes into InternalSetMainPage.
 */
using App.Platform.Exceptions;
using App.Platform.Forms;
using App.Platform.Forms.Helpers;
using App.Platform.Forms.Pages;
using App.Platform.Ioc;
using App.Platform.Models;
using App.Platform.Providers;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using ContentPage = App.Platform.Forms.Pages.ContentPage;
using NavigationPage = App.Platform.Forms.Pages.NavigationPage;
using Application = Xamarin.Forms.Application;

namespace App.Platform.Services.Navigation
{
	public class NavigationService : INavigationService
	{
		public Color BarColor { get; set; }

		public TabItemModel[] Tabs { get; set; } = new TabItemModel[0];
		public int CurrentTabIndex { get; set; } = -1;

		/// <summary>
		/// An open modal comes first (a modal navigation page gives its current page). Falls back to
		/// the main page itself when there is no navigation page, for example after a root set with
		/// RootNavigationType.None.
		/// </summary>
		public Page TopPage => Application.Current.MainPage?.Navigation.ModalStack.LastOrDefault() is Page modal
			? (modal as NavigationPage)?.CurrentPage ?? modal
			: NavigationPage?.CurrentPage ?? Application.Current.MainPage;
		/// <summary>
		/// Null when MainPage holds no navigation page. PushModalAsync, PopModalAsync,
		/// SwitchToAsync and the pop methods dereference it and so require one.
		/// </summary>
		protected INavigation MainNavigation => NavigationPage?.Navigation;

		private NavigationPage NavigationPage
		{
			get
			{
				var currentMainPage = Application.Current.MainPage;
				// A flyout's Detail is cast directly, so a Detail that is not this library's
				// NavigationPage throws InvalidCastException rather than yielding null.
				var mainPage = currentMainPage is FlyoutPage flyout
					? (NavigationPage)flyout.Detail
					: currentMainPage as NavigationPage;

				return mainPage;
			}
		}

		#region NavigationService Overrides

		public virtual Task InitializeAsync()
		{
			return Task.FromResult(false);
		}

		public virtual void InitializeBottomTabs()
		{
		}

		/// <summary>
		/// Every path returns true, so the back press is always reported as handled. A
		/// SelectOptionPage on top swallows it and an open dialog may consume it. Otherwise the top
		/// modal or page is popped without waiting for the pop to finish.
		/// </summary>
		public virtual bool OnBackButtonPressed()
		{
			if (TopPage is SelectOptionPage)
			{
				return true;
			}

			var dialogService = Resolver.Resolve<IDialogService>();
			if (dialogService.OnBackButtonPressed())
			{
				return true;
			}

			PopAsync();
			return true;
		}

		#endregion

		#region PopXXX Methods

		public Task PopToRootAsync(bool forceReload = false, bool animated = true)
		{
			return InternalPopToAsync(toRoot: true, forceReload: forceReload, animated: animated);
		}

		/// <summary>
		/// isModal pops only the top modal; otherwise a modal, if any, still goes first.
		/// </summary>
		public Task PopAsync(bool forceReload = false, bool animated = true, bool isModal = false)
		{
			return isModal ? PopModalAsync(animated) : InternalPopToAsync(forceReload: forceReload, animated: animated);
		}

		#endregion

		#region PopToAsync Methods

		public Task PopToAsync(Func<Page, bool> callback, bool forceReload = false, bool animated = true)
		{
			return InternalPopToAsync(callback, forceReload: forceReload, animated: animated);
		}

		#endregion

		#region ModalAsync Methods

		/// <summary>
		/// The page gets a null intent, and a ContentPage has its tab bar hidden before the push.
		/// </summary>
		public virtual async Task PushModalAsync<TPage>(TPage page, bool animated = true) where TPage : Page
		{
			if (page is ContentPage viewController)
			{
				viewController.HideTabsBar();
			}

			(page as IAsyncPage)?.SetIntent(null);
			await MainNavigation.PushModalAsync(page, animated);
		}

		public virtual async Task<TPage> PushModalAsync<TIntent, TPage>(TIntent parameter = default, bool animated = true) where TPage : ContentPage
		{
			var page = Resolver.Resolve<TPage>();
			page.HideTabsBar();
			(page as IAsyncPage)?.SetIntent(parameter);
			await MainNavigation.PushModalAsync(page, animated);
			return page;
		}

		/// <summary>
		/// The top modal is read before popping so it can be destroyed once it is off the stack.
		/// With no modal open, nothing happens.
		/// </summary>
		public async Task PopModalAsync(bool animated = true)
		{
			if (MainNavigation.ModalStack.Count > 0)
			{
				var poppedPage = MainNavigation.ModalStack.LastOrDefault();
				await MainNavigation.PopModalAsync(animated);
				(poppedPage as IAsyncPage)?.Destroy();
			}
		}

		#endregion

		#region NavigateToAsync Methods

		public Task<TPage> NavigateToAsync<TPage>(bool animated = true) where TPage : ContentPage
		{
			return InternalNavigateToAsync<EmptyIntent, TPage>(typeof(TPage), animated: animated);
		}

		public Task<TPage> NavigateToAsync<TPage>(Action<TPage> lambda, bool animated = true, bool isModal = false, bool isNavigationStackRoot = false) where TPage : ContentPage
		{
			return InternalNavigateToAsync<EmptyIntent, TPage>(typeof(TPage), lambda, animated: animated, isModal: isModal, isNavigationStackRoot: isNavigationStackRoot);
		}

		public Task<TPage> NavigateToAsync<TIntent, TPage>(Action<TPage> lambda = null, TIntent parameter = default, bool animated = true) where TPage : ContentPage
		{
			return InternalNavigateToAsync(typeof(TPage), lambda, parameter, animated);
		}

		public Task<TPage> NavigateToAsync<TIntent, TPage>(TIntent parameter = default, bool animated = true) where TPage : ContentPage
		{
			return InternalNavigateToAsync<TIntent, TPage>(typeof(TPage), parameter: parameter, animated: animated);
		}

		public Task<TPage> NavigateToAsync<TIntent, TPage>(TIntent parameter, bool setAsRoot, bool animated = true) where TPage : ContentPage
		{
			return InternalNavigateToAsync<TIntent, TPage>(typeof(TPage), parameter: parameter, animated: animated, setAsRoot: setAsRoot);
		}

		#endregion

		#region SetRootAsync Methods

		public Task<TPage> SetRootAsync<TPage>(Action<TPage> lambda = null, object parameter = null, RootNavigationType type = RootNavigationType.None) where TPage : ContentPage
		{
			return SetRootAsync(typeof(TPage), lambda, parameter, type);
		}

		/// <summary>
		/// The page is built and given its intent before the root is replaced. A flyout root takes
		/// its menu from GetMenuPage and wraps the page in a navigation page with a menu button.
		/// Its PropertyChanged hook keeps the top page's bar style in step with the menu. The
		/// returned task is already complete.
		/// </summary>
		public Task<TPage> SetRootAsync<TPage>(Type pageType, Action<TPage> lambda = null, object parameter = null, RootNavigationType type = RootNavigationType.None) where TPage : ContentPage
		{
			// Initialize the page
			var page = (TPage)Resolver.Resolve(pageType);
			lambda?.Invoke(page);
			(page as IAsyncPage)?.SetIntent(parameter);

			Page newRootPage;
			switch (type)
			{
				case RootNavigationType.NavigationPage:
					newRootPage = new NavigationPage(page);
					break;
				case RootNavigationType.FlyoutPage:
					newRootPage = new FlyoutPage
					{
						Flyout = GetMenuPage(),
						Detail = new NavigationPage(page, NavigationBarLeftButton.Menu)
					};
					newRootPage.PropertyChanged += MasterPageOnPropertyChanged;
					break;
				case RootNavigationType.None:
					newRootPage = page;
					break;
				default:
					newRootPage = page;
					break;
			}

			InternalSetMainPage(newRootPage);
			return Task.FromResult(page);
		}

		#endregion

		#region SwitchToAsync Methods

		public Task<TPage> SwitchToAsync<TPage>(Action<TPage> lambda) where TPage : ContentPage
		{
			return SwitchToAsync<EmptyIntent, TPage>(lambda, null);
		}

		public Task<TPage> SwitchToAsync<TIntent, TPage>(TIntent parameter) where TPage : ContentPage
		{
			return SwitchToAsync<TIntent, TPage>(null, parameter);
		}

		/// <summary>
		/// Replaces the top page without a push: the new page is inserted under the old one, the
		/// old one is removed and then destroyed. An empty stack makes Last throw.
		/// </summary>
		public async Task<TPage> SwitchToAsync<TIntent, TPage>(Action<TPage> lambda, TIntent parameter) where TPage : ContentPage
		{
			var page = Resolver.Resolve<TPage>();
			lambda?.Invoke(page);
			(page as IAsyncPage)?.SetIntent(parameter);

			var oldPage = MainNavigation.NavigationStack.Last();
			MainNavigation.InsertPageBefore(page, oldPage);
			MainNavigation.RemovePage(oldPage);

			(oldPage as IAsyncPage)?.Destroy();
			return page;
		}

		#endregion

		#region SetDetailPage Methods

		public void SetDetailPage<TIntent, TPage>() where TPage : ContentPage
		{
			SetDetailPage<TIntent, TPage>(typeof(TPage), null, default(TIntent));
		}

		public void SetDetailPage<TIntent, TPage>(TIntent parameter) where TPage : ContentPage
		{
			SetDetailPage<TIntent, TPage>(typeof(TPage), null, parameter);
		}

		public void SetDetailPage<TPage>() where TPage : ContentPage
		{
			SetDetailPage<EmptyIntent, TPage>(typeof(TPage), null, null);
		}

		public void SetDetailPage<TPage>(Action<TPage> callback) where TPage : ContentPage
		{
			SetDetailPage<EmptyIntent, TPage>(typeof(TPage), callback, null);
		}

		public void SetDetailPage<TPage>(Type pageType, Action<TPage> callback) where TPage : ContentPage
		{
			SetDetailPage<EmptyIntent, TPage>(pageType, callback, null);
		}

		public void SetDetailPage<TIntent, TPage>(Action<TPage> callback, TIntent parameter) where TPage : ContentPage
		{
			SetDetailPage(typeof(TPage), callback, parameter);
		}

		/// <summary>
		/// BarColor is reset first. Outside a flyout the page is still built, configured and given
		/// its intent, but it is never shown. Inside one, every page of the old detail stack is
		/// destroyed, the new page becomes the detail in a fresh navigation page with a menu
		/// button, and the menu closes.
		/// </summary>
		public void SetDetailPage<TIntent, TPage>(Type pageType, Action<TPage> callback, TIntent parameter) where TPage : ContentPage
		{
			BarColor = default(Color);
			var page = (TPage)Resolver.Resolve(pageType);
			callback?.Invoke(page);
			(page as IAsyncPage)?.SetIntent(parameter);

			var flyout = Application.Current.MainPage as FlyoutPage;
			if (flyout != null)
			{
				foreach (var item in flyout.Detail.Navigation.NavigationStack)
				{
					if (item is IAsyncPage asyncPage)
					{
						asyncPage.Destroy();
					}
				}

				flyout.Detail = new NavigationPage(page, NavigationBarLeftButton.Menu);
				flyout.IsPresented = false;

				// Analytics and the debug log both record the new detail page by its type name.
				Resolver.Resolve<IAnalyticsServiceProvider>().TrackEvent(page.GetType().Name);
				Resolver.Resolve<ILoggingServiceProvider>().Debug(page.GetType().Name);
			}
		}

		#endregion

		#region Internal Methods

		/// <summary>
		/// For a flyout root, the visible detail page is given the menu button here. That page is
		/// either the navigation page's current page or a bare ContentPage detail.
		/// </summary>
		void InternalSetMainPage(Page page)
		{
			Application.Current.MainPage = page;
			if (page is FlyoutPage flyout)
			{
				switch (flyout.Detail)
				{
					case NavigationPage navigation:
						if (navigation.CurrentPage is ContentPage newPage)
						{
							newPage.UpdateNavigationBar(NavigationBarLeftButton.Menu);
						}
						break;
					case ContentPage contentPage:
						contentPage.UpdateNavigationBar(NavigationBarLeftButton.Menu);
						break;
				}
			}
		}

		/// <summary>
		/// isModal shows the page as a modal; setAsRoot shows it as the root of its own navigation
		/// over the current pages, which stay beneath; isNavigationStackRoot removes the pages beneath it.
		/// </summary>
		async Task<TPage> InternalNavigateToAsync<TIntent, TPage>(
			Type pageType, Action<TPage> lambda = null, TIntent parameter = default, bool animated = true,
			bool isModal = false, bool setAsRoot = false, bool isNavigationStackRoot = false) where TPage : ContentPage
		{
			// Create page
			var page = (TPage)Resolver.Resolve(pageType);
			lambda?.Invoke(page);

			// Send intent
			(page as IAsyncPage)?.SetIntent(parameter);

			// Open page
			if (MainNavigation != null && (isModal || setAsRoot))
			{
				// isModal pushes the page itself. setAsRoot pushes it wrapped in a new navigation
				// page with a back button, which gives it its own stack.
				await MainNavigation.PushModalAsync(isModal ? page : new NavigationPage(page, NavigationBarLeftButton.Back), animated);
			}
			else if (MainNavigation != null)
			{
				await NavigationHelper.PushWithActionAsync(MainNavigation, page, animated);
				if (isNavigationStackRoot)
				{
					// ToArray copies the stack first because RemovePage changes NavigationStack
					// while it is being walked. The pushed page itself is kept.
					foreach (var beneath in MainNavigation.NavigationStack.Where(x => x != page).ToArray())
					{
						MainNavigation.RemovePage(beneath);
						(beneath as IAsyncPage)?.Destroy();
					}
				}
			}
			else
			{
				// With no navigation page at all, the page becomes the root of a new one, which
				// replaces MainPage.
				var navigationPage = new NavigationPage(page);
				InternalSetMainPage(navigationPage);
			}

			return page;
		}

		async Task InternalPopToAsync(
			Func<Page, bool> callback = null, bool toRoot = false, bool forceReload = false, bool animated = true)
		{
			// One action per call. An open modal is popped and the stack is left alone. Otherwise,
			// with two or more pages, the stack is cut back to a target page, and a single page
			// stays.
			var navigationStack = MainNavigation.NavigationStack;
			if (MainNavigation.ModalStack.Count > 0)
			{
				await PopModalAsync(animated);
			}
			else if (navigationStack.Count > 1)
			{
				Page targetPage = null;
				var targetPageIndex = 0;
				if (toRoot)
				{
					targetPage = navigationStack.First();
					targetPageIndex = 0;
				}
				else if (callback != null)
				{
					targetPage = navigationStack.LastOrDefault(callback);
					targetPageIndex = navigationStack.IndexOf(targetPage);
				}

				// Without toRoot or a matching callback, the target is the page below the top. For
				// [A, B, C, D], a callback matching B gives index 1, so poppedPages is the last 4
				// - 1 - 1 = 2 pages, C and D. No match gives index 2 and pops only D. A match on D
				// pops nothing.
				if (targetPage is null)
				{
					targetPageIndex = navigationStack.Count - 2;
					targetPage = navigationStack[targetPageIndex];
				}

				var poppedPages = navigationStack.TakeLast(navigationStack.Count - 1 - targetPageIndex).ToArray();

				// The animated path removes the pages between the target and the top directly,
				// then pops the top page (or pops to the root).
				if (animated)
				{
					// Removing the hidden pages first lets a single PopAsync animate from the top
					// page straight to the target.
					if (toRoot)
					{
						await MainNavigation.PopToRootAsync();
					}
					else if (poppedPages.Length > 0)
					{
						foreach (var page in poppedPages.Take(poppedPages.Length - 1))
						{
							MainNavigation.RemovePage(page);
						}
						await MainNavigation.PopAsync();
					}
				}
				else
				{
					// Without animation, every popped page, the visible one included, is removed
					// directly.
					foreach (var page in poppedPages)
					{
						MainNavigation.RemovePage(page);
					}
				}

				// Destroy runs only after the pages are off the stack; forceReload then asks the
				// page now on top to reload.
				foreach (var page in poppedPages)
				{
					if (page is IAsyncPage asyncPage)
					{
						asyncPage.Destroy();
					}
				}

				if (forceReload)
				{
					(targetPage as IAsyncPage)?.ForceReload();
				}
			}
		}

		#endregion

		/// <summary>
		/// Supplies the flyout menu for a FlyoutPage root, and returns null unless a derived class
		/// overrides it.
		/// </summary>
		protected virtual Page GetMenuPage()
		{
			return null;
		}

		/// <summary>
		/// Passes the flyout's new IsPresented value to the top ContentPage, so its bar style
		/// follows the menu opening and closing.
		/// </summary>
		private void MasterPageOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			if (e.PropertyName == nameof(FlyoutPage.IsPresented))
			{
				if (TopPage is ContentPage viewController)
				{
					viewController.UpdateNavigationBarStyle(((FlyoutPage)sender).IsPresented);
				}
			}
		}
	}
}
