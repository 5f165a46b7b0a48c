/*
 * Shows a modal card over a dimmed overlay inside a page and returns a task that completes with
 * the PopupResult given when the card is closed. The 3x3 grid keeps the content in the centre cell
 * between two 16-unit side columns, while the overlay is stretched over every cell once a parent
 * is set. Show must run before any close, since it creates the completion source that Close
 * resolves. Subclasses fill ContentLayout and may override LoadPopupAsync, whose outcome is
 * reported on the main thread through OnPopupLoaded or OnPopupFailed.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using App.Platform.Forms.Pages;
using App.Platform.Ioc;
using App.Platform.Services.ResourceService;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Page = Xamarin.Forms.Page;

namespace App.Platform.Forms.Popups
{
    public class BasePopup : Grid
    {
        #region - Fields

        readonly StackLayout _contentLayout;

        protected BoxView _overlayView;
        /// <summary>
        /// Created anew by each Show call and completed by Close.
        /// </summary>
        private TaskCompletionSource<PopupResult> _tcs;

        #endregion

        #region - Properties

        public IList<View> ContentLayout => _contentLayout.Children;

        public View Content => _contentLayout;

        public bool IsPermanent { get; private set; }
        public bool IsShown { get; private set; }

        public PopupStyle PositionStyle { get; set; }

        #endregion

        #region - Constructors

        /// <summary>
        /// When recognizer is false the overlay gets no tap handler, so the popup is permanent and
        /// closes only when code calls Close.
        /// </summary>
        public BasePopup(bool recognizer = true)
        {
            IsPermanent = !recognizer;

            // Runs before the layout is built and passes the popup's Resources and its runtime
            // type, so a subclass's own type is what the resource service receives.
            ApplyStyleDictionary();

            BindingContext = this;

            RowDefinitions = new RowDefinitionCollection
            {
                new RowDefinition {Height = GridLength.Star},
                new RowDefinition {Height = GridLength.Auto},
                new RowDefinition {Height = GridLength.Star}
            };

            ColumnDefinitions = new ColumnDefinitionCollection
            {
                new ColumnDefinition {Width = 16},
                new ColumnDefinition {Width = GridLength.Star},
                new ColumnDefinition {Width = 16}
            };

            _contentLayout = new StackLayout
            {
                Spacing = 0,
                Margin = new Thickness(0, 16),
                BackgroundColor = Color.White
            };
            Helpers.NavigableElementHelper.SetStyleClass(_contentLayout, "PopupContentLayout");

            _overlayView = new BoxView { BackgroundColor = Color.FromUint(2684354560) };

            if (recognizer)
            {
                _overlayView.GestureRecognizers.Add(new TapGestureRecognizer
                {
                    Command = new Command(OnOverlayTapped)
                });
            }

            // The overlay is added before the content layout, so the content is drawn on top of
            // it.
            Children.Add(_overlayView);

            Children.Add(_contentLayout, 1, 1);
        }

        #endregion

        #region - Public methods

        /// <summary>
        /// Open popup with actions
        /// </summary>
        /// <param name="page">Current Content </param>
        public Task<PopupResult> Show(Page page)
        {
            IsShown = true;
            _tcs = new TaskCompletionSource<PopupResult>();

            var safeArea = page.On<iOS>().SafeAreaInsets();
            // Adds the iOS safe-area top and bottom insets to the 16-unit margins; for example, a
            // top inset of 44 gives a top margin of 60.
            _contentLayout.Margin = new Thickness(0, 16 + safeArea.Top, 0, 16 + safeArea.Bottom);

            // Only the app's own ContentPage can host the popup. For any other page it stays
            // detached, Close then finds no layout parent, and the returned task does not
            // complete.
            if (page is Pages.ContentPage current)
                current.AddView(this, PositionStyle);

            LoadPopupAsync().ContinueWith(result =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    // A canceled load matches no case, so neither callback runs.
                    switch (result.Status)
                    {
                        case TaskStatus.RanToCompletion:
                            if (!result.IsFaulted)
                                OnPopupLoaded();
                            else
                                OnPopupFailed();
                            break;
                        case TaskStatus.Faulted:
                            OnPopupFailed();
                            break;
                    }
                });
            });

            return _tcs.Task;
        }

        /// <summary>
        /// Remove Popup and hide overlay
        /// </summary>
        protected async Task Close(PopupResult result)
        {
            // Does nothing on a detached popup. Otherwise it waits 100 ms, removes the popup from
            // its parent, and completes the task returned by Show with the given result.
            if (Parent is Layout<View> parent)
            {
                await Task.Delay(100);
                parent.Children.Remove(this);
                IsShown = false;
                _tcs.TrySetResult(result);
            }
        }
        public async void Close()
        {
            await Close(PopupResult.Cancel);
        }

        #endregion

        #region - Overrides

        protected override void OnParentSet()
        {
            base.OnParentSet();

            // The overlay's default position is cell 0,0, so it is spanned over all rows and
            // columns to cover the whole grid.
            if (RowDefinitions.Count > 1)
            {
                SetRowSpan(_overlayView, RowDefinitions.Count);
            }

            if (ColumnDefinitions.Count > 1)
            {
                SetColumnSpan(_overlayView, ColumnDefinitions.Count);
            }
        }

        #endregion

        #region - Handlers

        /// <summary>
        /// Overlay taps close with None, which differs from the Cancel used by the public Close.
        /// </summary>
        async void OnOverlayTapped()
        {
            await Close(PopupResult.None);
        }

        #endregion

        #region - Helper

        void ApplyStyleDictionary()
        {
            var resourceService = Resolver.Resolve<IResourceDictionaryService>();
            resourceService.ApplyStylesFromEmbedded(Resources, GetType());
        }

        #endregion

        #region - Virtuals

        /// <summary>
        /// The default returns an already completed task, so OnPopupLoaded runs right after Show.
        /// </summary>
        protected virtual Task LoadPopupAsync()
        {
            return Task.FromResult(false);
        }

        protected virtual void OnPopupFailed()
        {
            // override here
        }

        protected virtual void OnPopupLoaded()
        {
            // override here
        }

        #endregion
    }
}
