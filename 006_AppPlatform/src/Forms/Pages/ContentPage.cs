/*
 * Wraps every page's content in a three-row grid: row 0 holds the page's own navigation bar, sized
 * 50 plus the top safe-area inset, row 1 takes the remaining height for the content, and row 2
 * starts at zero height. The constructor resolves the services and builds the bars. OnParentSet
 * then sets the bar's left button and fills row 2 with either the tab bar or a safe-area filler. A
 * caller can await WaitForResult, which shares ResultTcs with SetForResult; back navigation or an
 * explicit result completes that task once and normally pops the page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using App.Platform.Forms.Helpers;
using App.Platform.Ioc;
using App.Platform.Localization;
using App.Platform.Services.Navigation;
using App.Platform.Services.ResourceService;
using App.Platform.Utils;
using App.Platform.Forms.Popups;
using Xamarin.Forms;
using Thickness = Xamarin.Forms.Thickness;
using View = Xamarin.Forms.View;

namespace App.Platform.Forms.Pages
{
    public class ContentPage : Xamarin.Forms.ContentPage
    {
        /// <summary>
        /// Becomes base.Content when Content is set; it also holds popups added through AddView.
        /// </summary>
        private readonly Grid _mainGrid;
        private BrasaliaNavigationBar _navigationBar;
        private BrasaliaNavigationTabBar _navigationTabBar;
        private View _content;

        protected readonly INavigationService NavigationService;
        protected readonly IDialogService DialogService;
        public static readonly BindableProperty IsSwipeBackAllowedProperty = BindableProperty.Create(nameof(IsSwipeBackAllowed), typeof(bool), typeof(ContentPage), true, BindingMode.TwoWay);

        public bool IsSwipeBackAllowed
        {
            get => (bool)GetValue(IsSwipeBackAllowedProperty);
            set => SetValue(IsSwipeBackAllowedProperty, value);
        }

        /// <summary>
        /// Forwards to the navigation bar, so subclasses add toolbar buttons straight into the bar.
        /// </summary>
        public IList<View> ToolbarElements => _navigationBar.ToolbarElements;

        public View Content
        {
            get => _content;
            // Removes every grid child except the two bars, including views added by AddView and
            // the safe-area box, then puts the new content in row 1. The children are copied to a
            // list first because removing while enumerating Children would change the collection
            // during the loop.
            set
            {
                _content = value;

                var lst = new List<View>();

                foreach (View child in _mainGrid.Children)
                    if (child != _navigationBar && child != _navigationTabBar)
                        lst.Add(child);

                foreach (View child in lst)
                    _mainGrid.Children.Remove(child);

                _mainGrid.Children.Add(_content, 0, 1);
                base.Content = _mainGrid;
            }
        }

        /// <summary>
        /// Hides the base Title so a write updates both the page title and the custom bar's title.
        /// </summary>
        public new string Title
        {
            get => _navigationBar.Title;
            set
            {
                base.Title = value;
                _navigationBar.Title = base.Title;
            }
        }

        /// <summary>
        /// Returns the wrapping grid once Content has been set, not the subclass's own view.
        /// </summary>
        public View BaseContent => base.Content;
        protected TaskCompletionSource<object> ResultTcs { get; set; }

        /// <summary>
        /// Read inside the base constructor, so an override runs before the derived constructor
        /// body and must not depend on fields that body sets.
        /// </summary>
        protected virtual bool IsBottomTabBarEnabled => GlobalConfig.EnableTabsBar;

        protected virtual bool UseSafeAreaOnPage => GlobalConfig.UseSafeArea;

        protected virtual NavigationBarLeftButton LeftButton => NavigationBarLeftButton.Back;

        /// <summary>
        /// No-op defaults mean invoking these never hits a null delegate when nothing has been
        /// assigned.
        /// </summary>
        public Action<Action> IOSAnimate = x => { };

        public Action IOSHideKeyboard = () => { };

        public ContentPage()
        {
            // Bindings declared on a subclass resolve against the page's own properties.
            BindingContext = this;

            NavigationService = Resolver.Resolve<INavigationService>();
            DialogService = Resolver.Resolve<IDialogService>();

            NavigationPage.SetBackButtonTitle(this, "");
            // The native bar is hidden because the page draws its own bar in row 0.
            NavigationPage.SetHasNavigationBar(this, false);
            // Merges the styles embedded for the concrete page type, found through GetType(), into
            // this page's Resources.
            AddStyleDictionary();

            // With a top inset of 44, row 0 becomes 94 high and the bar is padded 44 from the top.
            var safeArea = Resolver.Resolve<IDevice>().SafeArea;

            _mainGrid = new Grid
            {
                RowSpacing = 0,
                RowDefinitions =
                {
                    new RowDefinition { Height = 50 + safeArea.Top },
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = 0 },
                }
            };

            // A tap on the bar's back button goes through OnBack, so subclass overrides apply.
            _navigationBar = new BrasaliaNavigationBar(anim => { OnBack(anim); })
            {
                Padding = new Thickness(0, safeArea.Top, 0, 0)
            };

            // The bar keeps its styled color unless the navigation service supplies a non-default
            // one.
            if (!NavigationService.BarColor.IsDefault)
                _navigationBar.BackgroundColor = NavigationService.BarColor;

            _mainGrid.Children.Add(_navigationBar);


            // The tab bar is only created here; UpdateSafeArea places it into row 2.
            if (IsBottomTabBarEnabled)
            {
                _navigationTabBar = new BrasaliaNavigationTabBar
                {
                    Padding = new Thickness(0, 0, 0, safeArea.Bottom) 
                };

                _navigationTabBar.SetButtons();
            }
        }

        public float KeyboardHeight { get; set; }

        public static bool ShouldKeepScreenActive { get; set; }

        public virtual void OnKeyboardShown()
        {
        }

        public void UpdateNavigationBar(NavigationBarLeftButton leftButton)
        {
            _navigationBar.UpdateIcon(leftButton);

            if (!NavigationService.BarColor.IsDefault)
                _navigationBar.BackgroundColor = NavigationService.BarColor;
        }

        /// <summary>
        /// OnBackButtonPressed treats a HeightRequest of zero as the signal that the bar is hidden.
        /// </summary>
        protected void HideNavigationBar()
        {
            var r = _mainGrid.RowDefinitions.FirstOrDefault();
            if (r != null)
                r.Height = 0;
            _navigationBar.HeightRequest = 0;

        }

        /// <summary>
        /// Collapses row 2 only when the tab bar is enabled; otherwise the row keeps the height
        /// UpdateSafeArea gave it.
        /// </summary>
        public void HideTabsBar()
        {
            if (IsBottomTabBarEnabled)
            {
                var s = _mainGrid.RowDefinitions.LastOrDefault();
                if (s != null)
                    s.Height = 0;
            }
        }

        public void UpdateNavigationBarStyle(bool isActive = false)
        {
            _navigationBar.UpdateStyle(isActive);
        }

        public void UpdateTabBar()
        {
            _navigationTabBar?.SelectTabIndex();
        }

        /// <summary>
        /// With a bottom inset of 34, row 2 becomes 84 with the tab bar or 34 with the filler box.
        /// If neither option applies, the row stays at zero.
        /// </summary>
        public void UpdateSafeArea()
        {
            var safeArea = Resolver.Resolve<IDevice>().SafeArea;

            if (IsBottomTabBarEnabled)
            {
                _mainGrid.RowDefinitions[2].Height = 50 + safeArea.Bottom;
                _mainGrid.Children.Add(_navigationTabBar, 0, 2);
            }

            else if (!IsBottomTabBarEnabled && UseSafeAreaOnPage)
            {
                var safeAreaBox = new BoxView();
                safeAreaBox.SetStyleClass("SafeAreaBox");

                _mainGrid.RowDefinitions[2].Height = safeArea.Bottom;
                _mainGrid.Children.Add(safeAreaBox, 0, 2);
            }
        }

        /// <summary>
        /// Replaces ResultTcs on each call, so only the latest waiter receives a result. A null
        /// result or one of another type yields default(TResult).
        /// </summary>
        public virtual async Task<TResult> WaitForResult<TResult>()
        {
            ResultTcs = new TaskCompletionSource<object>();
            var result = await ResultTcs.Task;

            if (result is TResult r)
                return r;

            return default(TResult);
        }

        /// <summary>
        /// The default back action completes the pending result with null and pops the page.
        /// </summary>
        protected virtual Task OnBack(bool animation = true)
        {
            SetForResult();
            return Task.FromResult(false);
        }

        /// <summary>
        /// Returning true handles the hardware back button when the bar is hidden. Otherwise the
        /// result is completed without a pop, because the navigation service's own handling returns
        /// the outcome.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            if (_navigationBar.HeightRequest == 0)
                return true;

            SetForResult(null, false);
            return NavigationService.OnBackButtonPressed();
        }

        protected virtual void SetForResult(object result = null, bool isPopBack = true)
        {
            // A second call after completion does nothing, so neither the pop nor the result is
            // repeated.
            if (ResultTcs?.Task.IsCompleted == true)
                return;

            // This pops without animation even when no one is waiting on ResultTcs.
            if (isPopBack)
                NavigationService.PopAsync(animated: false);

            ResultTcs?.SetResult(result);
        }

        /// <summary>
        /// Center and UnderNavigationBar start at row 1, and OverTabBar starts at row 0. OverTabBar
        /// spans two rows and covers the bar and content. UnderNavigationBar spans the content row
        /// plus row 2 only when a tab bar exists.
        /// </summary>
        public void AddView(View view, PopupStyle style)
        {
            if (_mainGrid.RowDefinitions != null && _mainGrid.RowDefinitions.Count > 1)
            {
                int rowCount = _mainGrid.RowDefinitions.Count;

                switch (style)
                {
                    case PopupStyle.Center:
                        rowCount = 1;
                        break;
                    case PopupStyle.OverTabBar:
                        rowCount = 2;
                        break;
                    case PopupStyle.UnderNavigationBar:
                        rowCount = _navigationTabBar == null ? 1 : 2;
                        break;
                    default:
                        _mainGrid.Children.Add(view);
                        break;
                }

                Grid.SetRowSpan(view, rowCount);
            }

            if (_mainGrid.ColumnDefinitions != null && _mainGrid.ColumnDefinitions.Count > 1)
                Grid.SetColumnSpan(view, _mainGrid.ColumnDefinitions.Count);

            // The negative margin cancels grid and page padding so the view reaches the edges. For
            // example, a page padding of 10 gives a margin of -10 on each side.
            view.Margin = new Thickness(-_mainGrid.Padding.Left - Padding.Left, -_mainGrid.Padding.Top - Padding.Top, -_mainGrid.Padding.Right - Padding.Right, -_mainGrid.Padding.Bottom - Padding.Bottom);

            switch (style)
            {
                case PopupStyle.Center:
                    _mainGrid.Children.Add(view, 0, 1);
                    break;
                case PopupStyle.OverTabBar:
                    _mainGrid.Children.Add(view);
                    break;
                case PopupStyle.UnderNavigationBar:
                    _mainGrid.Children.Add(view, 0, 1);
                    break;
                default:
                    _mainGrid.Children.Add(view);
                    break;
            }
        }

        private void AddStyleDictionary()
        {
            var dictionaryService = Resolver.Resolve<IResourceDictionaryService>();
            dictionaryService.ApplyStylesFromEmbedded(Resources, GetType());
        }

        protected bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            // Returns false and raises no notification when the value is unchanged under the
            // default equality comparer.
            if (EqualityComparer<T>.Default.Equals(field, value))
                return false;

            field = value;
            OnPropertyChanged(propertyName);

            return true;
        }

        /// <summary>Method that is called when this element is assigned to a parent element.</summary>
        /// <remarks>Classes overriding this method should call this method FIRST, to make sure the parent element is assigned.</remarks>
        protected override void OnParentSet()
        {
            base.OnParentSet();
            // Runs each time a parent is set, applying the left-button icon and the bottom row
            // after the page joins a parent.
            UpdateNavigationBar(LeftButton);
            UpdateSafeArea();
        }

        protected Task DisplayAlert(AlertLocalization alertLocalization)
        {
            // The text may be upper-cased according to GlobalConfig; DisplayConfirmation passes
            // its text unchanged.
            return DisplayAlert(alertLocalization.Title, GlobalConfig.ToUpperPopUpIfConfigured(alertLocalization.Text), alertLocalization.ConfirmButton);
        }

        protected Task<bool> DisplayConfirmation(AlertLocalization alertLocalization)
        {
            return DisplayAlert(alertLocalization.Title, alertLocalization.Text, alertLocalization.ConfirmButton,
                alertLocalization.CancelButton);
        }
    }
}
