/*
 * Builds a searchable list page on top of the loading, failed and loaded page states. Items are
 * shown either in a ListView or, when UseCollectionView is overridden to true, in a
 * CollectionView, and each cell is resolved from the container as CellType. Subclasses fill the
 * list by assigning ItemsSource, which also records whether there is nothing to show. The
 * load-state overrides then switch among the activity indicator, the failure view and
 * NothingToShowView. Those three sit together in one empty view, used as the ListView footer or as
 * the CollectionView's empty view. Search text changes, the search button and the star toggle all
 * end in ReloadContent, and taps or selections reach OnItemTapped.
 */
using App.Platform.Exceptions;
using App.Platform.Extensions;
using App.Platform.Forms.Controls;
using App.Platform.Forms.Effects;
using App.Platform.Forms.Helpers;
using App.Platform.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using App.Platform.Ioc;
using Device = Xamarin.Forms.Device;

namespace App.Platform.Forms.Pages
{
    public class BaseAsyncBaseListViewPageWithIntent<TIntent, CellType> : BaseAsyncContentPageWithIntent<TIntent>
        where CellType : class
    {
        /// <summary>
        /// Backing store for ItemsCollection; the ItemsSource setter replaces it with a whole new
        /// collection rather than editing it in place.
        /// </summary>
        private ReorderedObservableCollection<object> _itemsCollection;
        /// <summary>
        /// Holds the single pending search timer; each text change disposes the one held here
        /// before storing a new one.
        /// </summary>
        private MasterTimer _searchTimer;
        /// <summary>
        /// Set while an OnItemTapped call from the ListView is being awaited, so taps that arrive
        /// before it completes are dropped.
        /// </summary>
        private bool _doubleTapGuard;

        public Controls.SearchBar SearchBar { get; private set; }

        /// <summary>
        /// 	Determines if a CollectionView is used instead of a ListView.
        /// </summary>
        protected virtual bool UseCollectionView => false;

        /// <summary>
        /// 	Determines if a Star filter toolbar button is shown.
        /// </summary>
        protected virtual bool EnableStarButton => false;

        /// <summary>
        /// 	Collection list item row bindings.
        /// </summary>
        protected string[] ListCellBindings { get; set; }

        /// <summary>
        /// 	Determines if no cells are shown.
        /// </summary>
        protected bool NothingToShow { get; set; }

        /// <summary>
        /// 	Represents the star filter state.
        /// </summary>
        protected bool? ShowStarred { get; set; }

        /// <summary>
        /// 	The number of cells-per-row to use for the collection list.
        /// </summary>
        protected int CellsInRow => Device.Idiom == TargetIdiom.Tablet ? 3 : 2;

        /// <summary>
        /// 	ListView placeholder for a vertical ListView collection list.
        /// </summary>
        protected 
            Controls.ListView ListView { get; private set; }

        /// <summary>
        /// 	CollectionView placeholder for a 1-D or 2-D CollectionView collection list.
        /// </summary>
        protected
            Xamarin.Forms.CollectionView CollectionList { get; private set; }

        /// <summary>
        /// 	Content layout placeholder.
        /// </summary>
        protected StackLayout ContentStackLayout { get; set; }

        /// <summary>
        /// 	View placeholder that is shown when the collection item count is zero.
        /// </summary>
        protected View NothingToShowView { get; set; }

        /// <summary>
        /// 	Empty view placeholder.
        /// </summary>
        protected View EmptyView { get; set; }

        /// <summary>
        /// 	Collection list item source for UseCollectionView.
        /// </summary>
        public ReorderedObservableCollection<object> ItemsCollection
        {
            get => _itemsCollection;
            private set => SetField(ref _itemsCollection, value);
        }

        /// <summary>
        /// 	Collection list item source replacement for the ItemsSource from the ListView.
        /// </summary>
        protected IEnumerable ItemsSource
        {
            // Reads from whichever control UseCollectionView selected; in CollectionView mode
            // ListView is never created, so this must agree with the mode SetupControls used.
            get => UseCollectionView ? ItemsCollection : ListView.ItemsSource;
            set
            {
                // Null and a sequence with no elements both count as nothing to show; OnPageLoaded
                // reads this flag to decide whether NothingToShowView appears.
                NothingToShow = value == null || !value.OfType<object>().Any();

                if (UseCollectionView)
                {
                    // In CollectionView mode the items are wrapped in a new collection and null
                    // becomes an empty list, so the bound CollectionView always receives a
                    // non-null source.
                    var objects = value?.OfType<object>();
                    ItemsCollection = new ReorderedObservableCollection<object>(objects ?? new List<object>());
                    return;
                }

                ListView.ItemsSource = value;
            }
        }

        #region Lifecycle events
        protected override void SetupUI()
        {
            // base.SetupUI runs SetupControls, SetupBottomBar, SetupLayout and SetupToolbar first,
            // so the list control and ActivityIndicator exist before SetupEmptyView puts them
            // together.
            base.SetupUI();

            SetupListViewHeader();
            SetupEmptyView();
        }

        protected override void SetupControls()
        {
            base.SetupControls();

            SearchBar = new Controls.SearchBar
            {
                AutomationId = "search_bar"
            };

            SearchBar.SearchButtonPressed += (sender, args) =>
            {
                OnSearchButtonPressed();
            };

            SearchBar.Focused += (sender, args) =>
            {
                // While the search bar has focus the collection view gets a DisableScrollEffect;
                // on unfocus every effect on it is cleared, not only that one.
                CollectionList?.Effects.Add(new DisableScrollEffect());
            };

            SearchBar.Unfocused += (sender, args) =>
            {
                CollectionList?.Effects.Clear();
            };

            // Each change disposes the previous timer and starts another, so a burst of keystrokes
            // leaves only the last timer, whose callback posts SearchTriggered to the main thread
            // where it can touch the UI.
            SearchBar.TextChanged += (sender, e) =>
            {
                // Kill timer if need be.
                _searchTimer?.Dispose();

                // Spawn new timer.
                _searchTimer = new MasterTimer(async t =>
                {
                    Device.BeginInvokeOnMainThread(SearchTriggered);
                }, 800, -1);
            };

            if (UseCollectionView)
            {
                // Collection item list
                CollectionList = new Xamarin.Forms.CollectionView
                {
                    SelectionMode = SelectionMode.Single,
                    RemainingItemsThreshold = 0,
                    ItemSizingStrategy = ItemSizingStrategy.MeasureAllItems,
                    ItemTemplate = new DataTemplate(() =>
                    {
                        // A new CellType is resolved for every cell the template creates;
                        // ListCellBindings must already be set by then, and a cell that is not a
                        // CollectionViewCell gets no bindings.
                        var cell = (Resolver.Resolve<CellType>());
                        (cell as CollectionViewCell)?.SetBindings(ListCellBindings);

                        return cell;
                    }).WithSelectedBackgroundColor(Color.FromHex("#C0C0C0"))
                };

                // The ItemsSource setter replaces the ItemsCollection property on each assignment,
                // so new items reach the CollectionView through this binding rather than through a
                // direct assignment.
                CollectionList.SetBinding(ItemsView.ItemsSourceProperty, nameof(ItemsCollection));

                CollectionList.SelectionChanged += CollectionListOnSelectionChanged;
            }
            else
            {
                // Collection item list
                ListView = new 
                    Controls.ListView(ListViewCachingStrategy.RecycleElement)
                    {
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        SeparatorVisibility = SeparatorVisibility.None
                    };

                ListView.ItemTapped += async (sender, e) =>
                {
                    if (!_doubleTapGuard)
                    {
                        _doubleTapGuard = true;

                        await OnItemTapped(e.Item);

                        _doubleTapGuard = false;
                    }
                };

                ListView.ItemTemplate = new DataTemplate(() =>
                {
                    // Mirrors the CollectionView template, but here the bindings are only applied
                    // when the resolved cell is a ViewCell.
                    var cell = (Resolver.Resolve<CellType>());
                    (cell as ViewCell)?.SetBindings(ListCellBindings);

                    return cell;
                });
            }
        }

        protected override void SetupLayout()
        {
            ContentStackLayout = new StackLayout
            {
                Spacing = 0,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Vertical
            };

            ContentStackLayout.SetStyleClass("ContentStackLayout");

            if (UseCollectionView)
            {
                ContentStackLayout.Children.Add(CollectionList);
            }
            else
            {
                ContentStackLayout.Children.Add(ListView);
            }

            // This is a hack needed for ListView inside StackLayout to work on iOS
            if (Device.RuntimePlatform == "iOS")
                SizeChanged += BaseContentStackLayoutOnSizeChanged;

            // The toolbar is added below the list only when something has set it; SetupUI runs
            // SetupBottomBar before SetupLayout, so a subclass override of SetupBottomBar can
            // supply it in time.
            if (BottomToolbar != null)
            {
                ContentStackLayout.Children.Add(BottomToolbar);
            }

            Content = ContentStackLayout;
        }

        protected override void SetupToolbar()
        {
            base.SetupToolbar();

            if (EnableStarButton)
            {
                ToolbarStarButton = new
                    Xamarin.Forms.Button
                    {
                        StyleClass = new[] { "ToolbarLayoutButtonEmptyToolbarStarButton" },
                        VerticalOptions = LayoutOptions.CenterAndExpand
                    };

                ToolbarStarButton.Command = new Command(x =>
                {
                    // Toggles between null and true, never false: null becomes true and shows the
                    // filled star, and true becomes null and shows the empty star, after which the
                    // list is reloaded.
                    ShowStarred = ShowStarred.HasValue ? null : (bool?)true;
                    var styleClass = ShowStarred.HasValue
                                        ? "ToolbarLayoutButtonFilledToolbarStarButton"
                                        : "ToolbarLayoutButtonEmptyToolbarStarButton";

                    ToolbarStarButton.SetStyleClass(styleClass);

                    ReloadContent();
                });

                ToolbarElements.Add(ToolbarStarButton);
            }
        }

        protected override void SetupBottomBar()
        {
        }

        protected virtual void SetupListViewHeader()
        {

        }

        protected virtual void SetupEmptyView()
        {
            // Stacks the three state views. NothingToShowView and PageLoadFailedView must be
            // assigned before this runs, for example in an overridden SetupControls or
            // SetupListViewHeader.
            EmptyView = new StackLayout
            {
                Padding = new Thickness(0, 0, 0, 1),
                Spacing = 0,
                Children =
                {
                    ActivityIndicator,
                    PageLoadFailedView,
                    NothingToShowView
                }
            };

            EmptyView.SetStyleClass("CollectionListEmptyView");

            if (UseCollectionView)
            {
                // The CollectionView shows EmptyView only when it has no items, while the ListView
                // always shows it as a footer after any rows; the visibility flags set by the
                // load-state methods decide which child is seen.
                CollectionList.EmptyView = EmptyView;
                return;
            }

            ListView.Footer = EmptyView;
        }

        #endregion

        #region XPage overrides

        protected override void SetupLoadingLayout()
        {
            // When items are already shown the loading state is skipped, so a reload keeps the
            // current rows on screen instead of blanking them.
            if (ItemsSource?.OfType<object>().Any() == true) return;
            base.SetupLoadingLayout();

            ItemsSource = null;
            // Assigning null above sets NothingToShow to true through the setter, so it is reset
            // here; the empty message then does not appear during loading.
            NothingToShow = false;
            ActivityIndicator.IsVisible = true;
            PageLoadFailedView.IsVisible = false;
            NothingToShowView.IsVisible = false;
        }

        protected override void OnPageLoaded()
        {
            // base.OnPageLoaded runs SetupLoadedLayout first, restoring any content saved by a
            // failure; the flags below use the NothingToShow value left by the last ItemsSource
            // assignment.
            base.OnPageLoaded();

            if (NothingToShow)
            {
                ActivityIndicator.IsVisible = false;
                PageLoadFailedView.IsVisible = false;
                NothingToShowView.IsVisible = true;
                return;
            }

            ActivityIndicator.IsVisible = false;
            PageLoadFailedView.IsVisible = false;
            NothingToShowView.IsVisible = false;
        }

        protected override void OnPageFailed()
        {
            // The base method is not called, so SetupFailedLayout does not run: the list stays as
            // Content, emptied, and the failure view inside the empty view is what appears.
            ItemsSource = null;
            ActivityIndicator.IsVisible = false;
            PageLoadFailedView.IsVisible = true;
            NothingToShowView.IsVisible = false;
        }

        #endregion

        #region Protected handlers
        /// <summary>
        /// 	Item tap event for the collection list.
        /// </summary>
        /// <param name="item">The item that was tapped.</param>
        protected virtual Task OnItemTapped(object item)
        {
            // The default ignores the tap and returns an already completed task.
            return Task.FromResult(false);
        }

        /// <summary>
        /// Search text has changed (on timer).
        /// </summary>
        protected virtual void SearchTriggered()
        {
            ReloadContent();
        }

        /// <summary>
        /// 	Triggered when the search button is pressed.
        /// </summary>
        protected virtual void OnSearchButtonPressed()
        {
            ReloadContent();
        }

        /// <summary>
        /// The height requirement is child-dependant so make sure to do it in this page.
        /// </summary>
        protected virtual void BaseContentStackLayoutOnSizeChanged(object sender, EventArgs e)
        {
            // Sizes the list to the height the other children leave free. For example, a layout
            // 800 high with a 60-high bottom toolbar gives the list a HeightRequest of 740.
            if (Content is Layout<View> stackLayout)
            {
                if (UseCollectionView)
                {
                    var height =
                        stackLayout.Children.Sum(x => x == CollectionList ? 0 : x.Height);

                    CollectionList.HeightRequest = stackLayout.Height - height;
                    return;
                }

                var height2 =
                    stackLayout.Children.Sum(x => x == ListView ? 0 : x.Height);

                ListView.HeightRequest = stackLayout.Height - height2;
            }
        }

        private async void CollectionListOnSelectionChanged(
            object sender,
            SelectionChangedEventArgs e)
        {
            var collection = (Xamarin.Forms.CollectionView)sender;

            switch (collection.SelectionMode)
            {
                case SelectionMode.Single:
                    // Clearing the selection afterwards lets the same item be tapped again; that
                    // clearing raises another SelectionChanged with an empty selection, which this
                    // count check ignores.
                    if (e.CurrentSelection?.Count > 0)
                    {
                        await OnItemTapped(e.CurrentSelection?.FirstOrDefault());
                        collection.SelectedItem = null;
                    }
                    break;
                case SelectionMode.Multiple:
                    // The tapped item is the one that differs between the two selections. For
                    // example, previous {A, B} and current {A} gives B, and previous {A} and
                    // current {A, C} gives C. This branch only runs if a subclass switches
                    // SelectionMode away from the Single set in SetupControls.
                    var previousSelection = e.PreviousSelection.ToList();
                    var currentSelection = e.CurrentSelection.ToList();
                    var itemsRemoved = previousSelection.Except(currentSelection);
                    var itemsAdded = currentSelection.Except(previousSelection);

                    var tappedItem = itemsRemoved.Concat(itemsAdded).ToList().FirstOrDefault();
                    await OnItemTapped(tappedItem);
                    break;
                case SelectionMode.None:
                    break;
            }
        }


        #endregion
    }
}
