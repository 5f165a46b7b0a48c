/*
 * Lets the user reorder the item views in a BindableGrid by long-pressing one and dragging it
 * vertically. A long touch picks the item view, and StartEdit snapshots all children sorted by
 * their on-screen Y (layout Y plus TranslationY). Each Moved touch then shifts the dragged view,
 * and OnMove/GetIndex slide whichever neighbour it now overlaps by one item height. On release or
 * cancel, CancelEdit reads the binding contexts in their new visual order, rebinds them as the
 * items source and reports them through Reordered. The enclosing CustomScrollView is switched off
 * for the length of the drag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using App.Platform.Extensions;
using Newtonsoft.Json;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using Point = Xamarin.Forms.Point;

namespace App.Platform.Forms.Controls
{
    public class MovableGrid : Grid
    {
        public BindableGrid Content { get; set; }

        /// <summary>
        /// Starts with an empty handler, so raising it with no subscribers does not throw.
        /// </summary>
        public event Action<object> ActionViewTapped = a => { };
        public Func<object, View> ActionViewForModel;
        public Action<object> EditAction;
        public Action<object> Reordered;

        /// <summary>
        /// The item view being dragged; null when no drag is in progress, which makes CancelEdit do
        /// nothing.
        /// </summary>
        private View _itemView;
        /// <summary>
        /// Children sorted by visual Y; rebuilt after every index change so that IndexOf matches
        /// the on-screen order.
        /// </summary>
        List<View> _itemSource;
        private CustomScrollView _scroll;
        private int _currentIndex;
        public MovableGrid()
        {
            Content = new BindableGrid();
            Children.Add(Content);
        }

        private void StartEdit(Point startPoint)
        {
            // Scrolling is turned off so the pan moves the item rather than the list.
            _scroll = GetScroll(this);
            if (_scroll != null)
                _scroll.Scrollable = false;
            _itemView.Scale = 0.9;
            // Sorting by Y + TranslationY gives the visual order, not the order in which the
            // children were added.
            _itemSource = Content.Children.OrderBy(x => x.Y + x.TranslationY).ToList();
            _currentIndex = _itemSource.IndexOf(_itemView);
            // Raising the child makes it draw above the neighbours it slides over.
            Content.RaiseChild(_itemView);
        }

        public virtual void TriggerActionViewTapped(object model)
        {
            ActionViewTapped(model);
        }

        private void CancelEdit()
        {
            if (_itemView is null)
                return;
            // The binding contexts, taken in their visual order, become the new items source, and
            // BindableLayout rebuilds the children from them in that order.
            var models = Content.Children.OrderBy(x => x.Y + x.TranslationY).Select(x => x.BindingContext).ToList();

            BindableLayout.SetItemsSource(Content, new System.Collections.ObjectModel.ObservableCollection<object>(models));
            _itemView = null;
            _currentIndex = -1;
            if (_scroll != null)
                _scroll.Scrollable = true;
            Reordered?.Invoke(models);
        }

        private bool _isLongPressInvoked;
        public void OnTouchedView(object sender, TouchActionEventArgs e)
        {
            // The flag is stored before OnMove runs, so movement only takes effect after a long
            // press has fired.
            _isLongPressInvoked = e.IsLongPressInvoked;
            if (e.ActionType == SKTouchAction.Moved)
            {
                OnMove(e.Offset);
            }
            switch (e.ActionType)
            {
                case SKTouchAction.Cancelled:
                case SKTouchAction.Released:
                {
                    CancelEdit();
                    break;
                }
            }

        }

        public void OnLongTouch(object sender, LongPressEventArgs e)
        {
            // Expects the touched view to sit two parent levels below the item view that gets
            // dragged.
            if (sender is View view)
                _itemView = view.Parent.Parent as View;

            StartEdit(e.Location);
        }

        private void OnMove(Point offset)
        {
            if (_isLongPressInvoked && _itemView != null)
            {
                // The offset is added on every Moved event, so each event's offset acts as a step.
                _itemView.TranslationY += offset.Y;
                int newIndex = GetIndex(_itemView);
                if (_currentIndex != newIndex)
                {
                    double itemViewY = _itemView.Y + _itemView.TranslationY;
                    foreach (View view in _itemSource)
                    {
                        if (view != _itemView)
                        {
                            double viewY = view.Y + view.TranslationY;
                            // Example: three 50-high items at Y 0, 50 and 100, with item 0 dragged
                            // by 55. Its top, at 55, falls inside item 1's band [50, 100). Item 1
                            // moves up 50 to Y 0, and after re-sorting the dragged item is at
                            // index 1.
                            if (itemViewY >= viewY && itemViewY < viewY + view.Height)
                            {
                                view.TranslationY = _currentIndex > newIndex
                                    ? view.TranslationY + _itemView.Height
                                    : view.TranslationY - _itemView.Height;
                            }
                        }
                    }
                    _itemSource = Content.Children.OrderBy(x => x.Y + x.TranslationY).ToList();
                    _currentIndex = newIndex;
                }
            }
        }

        private int GetIndex(View view)
        {
            double itemViewY = view.Y + view.TranslationY;
            foreach (var itemViewAtIndex in _itemSource)
            {
                if (itemViewAtIndex != view)
                {
                    double viewAtIndexY = itemViewAtIndex.Y + itemViewAtIndex.TranslationY;
                    // Uses the smaller of the two heights, so a tall dragged item does not match a
                    // short neighbour too early.
                    var height = view.Height < itemViewAtIndex.Height ? view.Height : itemViewAtIndex.Height;
                    if (itemViewY >= viewAtIndexY && itemViewY < viewAtIndexY + height)
                    {
                        return _itemSource.IndexOf(itemViewAtIndex);
                    }
                }
            }
            // No neighbour's band contains the dragged top, so the index stays the same.
            return _itemSource.IndexOf(view);
        }

        private CustomScrollView GetScroll(Element view)
        {
            if (_scroll != null)
                return _scroll;

            if (view is null)
                return null;

            // Walks up the parent chain to the first CustomScrollView and caches it; null if the
            // root is reached.
            _scroll = view as CustomScrollView ?? GetScroll(view.Parent);
            return _scroll;
        }

    }
}
