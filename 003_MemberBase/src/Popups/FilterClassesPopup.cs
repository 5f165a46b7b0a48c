/*
 * Builds a bottom-anchored filter sheet with a header, a clear button, a scrollable list of
 * expandable filter rows, and a show button that closes with an Ok result. SetupLayout must run
 * first because it creates the views that the other methods and the FilterChanged handler use.
 * Update(entryCreators) then builds the rows. Current and default items are matched by index, both
 * when counting applied filters and when clearing, so the defaults must come in the order the
 * items sort into.
 */
using System.Collections.Generic;
using System.Linq;
using App.Platform.Forms.Controls;
using App.Platform.Forms.Controls.BottomToolbars;
using App.Platform.Forms.Effects;
using App.Platform.Forms.Helpers;
using App.Platform.Forms.Popups;
using App.Platform.Ioc;
using Expandable;
using Member.Base.ViewModels.Views;
using Xamarin.Forms;

namespace Member.Base.Popups
{
    [Provides(typeof(FilterClassesPopup))]
    public class FilterClassesPopup : BasePopup
    {
        protected Button ShowAllButton;
        protected Button ClearButton;
        protected StackLayout FiltersView;
        protected LoadingStackLayout ShowButtonWithLoading;
            
        private List<ExpandableView> _filterItemViews;
        private System.Action _changedCallback;
        private RollerEntryItem[] _items; 
        private RollerEntryItem[] _defaultItems;
        
        /// <summary>
        /// Number of items whose current value differs from its default, recomputed by
        /// CheckFilters.
        /// </summary>
        public int AppliedFilters { get; private set; }
        public System.Action FilterChanged { get; set; }

        public FilterClassesPopup() : base(false)
        {
            // Raising FilterChanged shows the loading indicator until the next Update(count) turns
            // it off. Raising it before SetupLayout would dereference a null layout.
            FilterChanged+= () =>
            {
                ShowButtonWithLoading.IsLoading = true;
            };
        }
        
        public virtual void SetupLayout(System.Action changedCallback, RollerEntryItem[] defaultItems)
        {
            _changedCallback = changedCallback;
            _defaultItems = defaultItems;
            
            PositionStyle = PopupStyle.Bottom;
            // Replaces the base rows, columns and children with a 100-unit header row and a row
            // that takes the remaining space.
            RowDefinitions.Clear();
            ColumnDefinitions.Clear();
            Children.Clear();
            RowDefinitions = new RowDefinitionCollection
            {
                new RowDefinition {Height = 100},
                new RowDefinition {Height = GridLength.Star},
            };
            
            FiltersView = new StackLayout();
            FiltersView.SetStyleClass("FiltersView");
            
            var filterLabel = new Label
            {
                Text = "FILTER"
            };
            filterLabel.SetStyleClass("FilterLabel");
            ClearButton = new Button
            {
                IsVisible = false,
                Text = "CLEAR ALL",
                Command = new Command(ClearHandler)
            };
            ClearButton.SetStyleClass("ClearButton");
            
            ShowAllButton = new Button
            {
                Command = new Command(OnCompleated),
                
            };
            ShowAllButton.SetStyleClass("ShowAllButton");

            ShowButtonWithLoading = new LoadingStackLayout()
            {
                Children =
                {
                    ShowAllButton
                }
            };
            
            ShowButtonWithLoading.Effects.Add(new BorderEffect {BorderRadius = 20});
            ShowButtonWithLoading.SetStyleClass("ShowAllButtonWithLoading");

            // The filter label and clear button share row 0. The scroll view and show button share
            // row 1, and the 40-unit bottom padding adds space below the last filter.
            Children.Add(filterLabel);
            Children.Add(ClearButton);
            Children.Add(new ScrollView {Content = FiltersView, Padding = new Thickness(0, 0, 0, 40)}, 0, 1);
            Children.Add(ShowButtonWithLoading, 0, 1);
        }
        
        public virtual void Update(List<System.Func<RollerEntryItem>> entryCreators)
        {
            // Each creator is invoked once per call, so every Update yields fresh items sorted by
            // SortPosition, replacing any selections held in the earlier _items.
            _items = entryCreators.Select((i)=>i.Invoke()).OrderBy(i=>i.SortPosition).ToArray();
            _filterItemViews = new List<ExpandableView>();
            
            FiltersView.Children.Clear();
            foreach (var item in _items)
            {
                var headerLayout = item.ItemHeaderLayout?.Invoke();
                var expandable = new ExpandableView
                {
                    PrimaryView = headerLayout,
                };

                // Boolean filters get no expandable body and cannot be tapped open. Other filters
                // build their body lazily through ItemLayout, which receives the owning expandable
                // view.
                if (item.IsBoolValue)
                {
                    expandable.IsTouchToExpandEnabled = false;
                }
                else
                {
                    expandable.SecondaryViewTemplate =
                        new DataTemplate(() => item.ItemLayout?.Invoke(expandable));
                }

                _filterItemViews.Add(expandable);
                FiltersView.Children.Add(expandable);
            }
            
            this.Update(-1);
        }

        public void Update(int count = -1)
        {
            // A negative count means no count is known: -1 gives "SHOW ALL CLASSES", while 12
            // gives "SHOW 12 CLASSES".
            var countString = count > -1 ? count.ToString() : "ALL";
            ShowAllButton.Text = "SHOW "+countString+" CLASSES";
            CheckFilters();
            ClearButton.IsVisible = AppliedFilters > 0;
            ShowButtonWithLoading.IsLoading = false;
        }
        
        private void ClearHandler()
        {
            // Resets each item to its default, refreshes its header, and deselects every value
            // view model for multi-selection items. It then reports the selection through
            // UpdateAction, and the change callback runs once after the loop. _items and
            // _defaultItems must be at least as long as _filterItemViews.
            for (var index = 0; index < _filterItemViews.Count; index++)
            {
                _items[index].SelectedValue = _defaultItems[index].SelectedValue;
                _items[index].HeaderLayoutUpdateRequested?.Invoke();
                if (_items[index].IsMultiSelection)
                {
                    _items[index]?.ItemsSource?.ForEach(element =>
                    {
                        if (element is RollerEntryItemValueViewModel vm)
                            vm.IsSelected = false;
                    });
                }
                _items[index]?.UpdateAction?.Invoke(_items[index].SelectedValues);
            }

            _changedCallback?.Invoke();
        }

        private async void OnCompleated()
        {
            CheckFilters();
            await Close(PopupResult.Ok);
        } 
        
        private void CheckFilters()
        {
            AppliedFilters = 0;
            // With either array missing, the count stays 0. Otherwise the loop indexes _items with
            // each default's index, so _items must be at least as long as the defaults.
            if (_defaultItems == null || _items == null) return;
            for (int i = 0; i < _defaultItems.Length; i++)
            {
                var defItem = _defaultItems[i];
                var currentItem = _items[i];
                // Boolean items unbox SelectedValue as bool on both sides. Other items compare the
                // names returned by NamesSelector or NameSelector, so a default name "Any" against
                // a current "Yoga" counts one filter.
                if (defItem.IsBoolValue)
                {
                    var defVal = (bool)defItem.SelectedValue;
                    var crVal = (bool)currentItem.SelectedValue;
                    if (defVal != crVal) AppliedFilters++;
                }
                else if (defItem.IsMultiSelection)
                {
                    var defStr = defItem.NamesSelector?.Invoke(defItem.SelectedValues);
                    var crStr = currentItem.NamesSelector?.Invoke(currentItem.SelectedValues);
                    if (defStr != crStr) AppliedFilters++;
                }
                else
                {
                    var defStr = defItem.NameSelector?.Invoke(defItem.SelectedValue);
                    var crStr = currentItem.NameSelector?.Invoke(currentItem.SelectedValue);
                    if (defStr != crStr) AppliedFilters++;
                }
            }
        }
    }
}
